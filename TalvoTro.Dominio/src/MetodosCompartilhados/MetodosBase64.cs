using System;
using System.Text;

namespace TalvoTro.Dominio.MetodosCompartilhados
{
    public class MetodosBase64
    {
        // Codifica uma string para Base64
        public static string EncodeToBase64(string s)
        {
            // The text is encoded as UTF-8 first, one char per byte, so each group of 3 bytes
            // becomes 4 output symbols: "abc" yields 4 chars and "abcd" yields 8.
            s = Encoding.Latin1.GetString(Encoding.UTF8.GetBytes(s));
            int length = s.Length;
            string result = "";
            int i = 0;

            while (length > 0)
            {
                byte b0, b1, b2;

                if (length >= 3)
                {
                    // Each char holds one UTF-8 byte, so it fits its 8-bit slot.
                    ulong value = ((ulong)s[i] << 16) | ((ulong)s[i + 1] << 8) | ((ulong)s[i + 2]);
                    b0 = (byte)((value >> 18) & 0x3F);
                    result += Base64Char(b0);
                    b1 = (byte)((value >> 12) & 0x3F);
                    result += Base64Char(b1);
                    b2 = (byte)((value >> 6) & 0x3F);
                    result += Base64Char(b2);
                    b0 = (byte)(value & 0x3F);
                    result += Base64Char(b0);
                }
                else
                {
                    // A trailing group of 1 or 2 chars is zero-filled on the right before the
                    // 6-bit slices are taken.
                    long value = (long)s[i] << 16;
                    if (length == 2)
                        value |= (long)s[i + 1] << 8;

                    b0 = (byte)((value >> 18) & 0x3F);
                    result += Base64Char(b0);
                    b1 = (byte)((value >> 12) & 0x3F);
                    result += Base64Char(b1);

                    // One leftover char gives two symbols plus "==", two leftover chars give three
                    // symbols plus "=", keeping output length a multiple of 4.
                    if (length == 1)
                        result += "=";
                    else
                    {
                        b2 = (byte)((value >> 6) & 0x3F);
                        result += Base64Char(b2);
                    }
                    result += "=";
                }

                // Length can go negative on the last pass, which ends the loop.
                length -= 3;
                i += 3;
            }

            return result;
        }

        // Decodifica uma string Base64 para utf8
        public static string DecodeBase64ToString(string input)
        {
            // Input is read in blocks of 4, so its length must be a multiple of 4 or indexing past
            // the end throws.
            int length = input.Length;
            StringBuilder resultado = new StringBuilder();
            int i = 0;

            while (length > 0)
            {
                int b0 = Base64Byte(input[i]);
                int b1 = Base64Byte(input[i + 1]);
                int b2 = Base64Byte(input[i + 2]);
                int b3 = Base64Byte(input[i + 3]);

                // Four 6-bit values rebuild 24 bits, which split back into up to three bytes,
                // kept one per char until the UTF-8 decoding below.
                int value = (b0 << 18) | (b1 << 12) | (b2 << 6) | b3;

                resultado.Append((char)((value >> 16) & 0xFF));

                // A "=" in the third or fourth position marks padding, so that byte is not
                // emitted.
                if (input[i + 2] != '=')
                    resultado.Append((char)((value >> 8) & 0xFF));

                if (input[i + 3] != '=')
                    resultado.Append((char)(value & 0xFF));

                length -= 4;
                i += 4;
            }

            return Encoding.UTF8.GetString(Encoding.Latin1.GetBytes(resultado.ToString()));
        }

        // Obtém o valor correspondente ao caractere Base64
        private static int Base64Byte(char c)
        {
            // Any char outside the alphabet, "=" included, maps to 0 rather than failing.
            if (c >= 'A' && c <= 'Z')
                return c - 'A';
            else if (c >= 'a' && c <= 'z')
                return c - 'a' + 26;
            else if (c >= '0' && c <= '9')
                return c - '0' + 52;
            else if (c == '+')
                return 62;
            else if (c == '/')
                return 63;
            else
                return 0;
        }

        // Converte um valor de byte no caractere Base64 correspondente
        private static char Base64Char(byte b)
        {
            // Only the low 6 bits are ever passed in, since every caller masks with 0x3F.
            if (b < 64)
            {
                string base64Chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789+/";
                return base64Chars[b];
            }

            throw new ArgumentOutOfRangeException(nameof(b), "Valor fora do intervalo Base64.");
        }
    }
}
