using System;
using System.Security.Cryptography;
using System.Text;

namespace TalvoTro.Dominio.MetodosCompartilhados
{
    public static class MetodosToken
    {
        // Método para criptografar um token usando AES com a chave informada
        public static string CriptografarToken(string token, string chave)
        {
            // Converte a chave para array de bytes
            byte[] chaveBytes = Encoding.UTF8.GetBytes(chave);

            // Cria um objeto Aes com a chave fornecida (AES gera IV aleatório por padrão)
            using (Aes aes = Aes.Create())
            {
                // Define a chave
                aes.Key = chaveBytes;
                // Gera um IV aleatório
                aes.GenerateIV();

                // A fresh IV per call means the same token encrypts differently each time.
                byte[] iv = aes.IV;

                // Cria um objeto para criptografar
                using (var encryptor = aes.CreateEncryptor())
                {
                    // Converte o token para um array de bytes
                    byte[] tokenBytes = Encoding.UTF8.GetBytes(token);

                    // Criptografa o token
                    byte[] tokenCriptografadoBytes = encryptor.TransformFinalBlock(tokenBytes, 0, tokenBytes.Length);

                    // Combina o IV e o token criptografado
                    byte[] combinedBytes = new byte[iv.Length + tokenCriptografadoBytes.Length];
                    // Output layout is IV first (16 bytes) then ciphertext; DescriptografarToken
                    // relies on this order.
                    Buffer.BlockCopy(iv, 0, combinedBytes, 0, iv.Length);
                    Buffer.BlockCopy(tokenCriptografadoBytes, 0, combinedBytes, iv.Length, tokenCriptografadoBytes.Length);

                    // Converte o resultado para uma string Base64
                    return Convert.ToBase64String(combinedBytes);
                }
            }
        }

        // Método para descriptografar um token criptografado em AES
        public static string DescriptografarToken(this string tokenCriptografado, string chave)
        {
            // Converte a chave para array de bytes
            byte[] chaveBytes = Encoding.UTF8.GetBytes(chave);
            // Converte o token criptografado para array de bytes
            byte[] combinedBytes = Convert.FromBase64String(tokenCriptografado);

            // Cria um objeto Aes com a chave fornecida
            using (Aes aes = Aes.Create())
            {
                // The same key string used for encryption is needed here.
                aes.Key = chaveBytes;

                // Obtém o tamanho do IV
                byte[] iv = new byte[aes.BlockSize / 8];

                // Calcula o tamanho do token criptografado
                byte[] tokenCriptografadoBytes = new byte[combinedBytes.Length - iv.Length];

                // Extrai o IV e os bytes do token criptografado
                Buffer.BlockCopy(combinedBytes, 0, iv, 0, iv.Length);
                // Input shorter than one IV (16 bytes) makes the array size negative and throws.
                Buffer.BlockCopy(combinedBytes, iv.Length, tokenCriptografadoBytes, 0, tokenCriptografadoBytes.Length);

                // Define o IV
                aes.IV = iv;

                // Cria um objeto para descriptografar
                using (var decryptor = aes.CreateDecryptor())
                {
                    // Descriptografa o token
                    byte[] tokenBytes = decryptor.TransformFinalBlock(tokenCriptografadoBytes, 0, tokenCriptografadoBytes.Length);

                    // Converte o resultado para uma string UTF8
                    return Encoding.UTF8.GetString(tokenBytes);
                }
            }
        }
    }
}
