using Microsoft.Extensions.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TalvoTro.Dominio.DTO.VariaveisAmbiente
{
    /// <summary>
    /// Filled from the JSON value of the token environment variable, matched by property name.
    /// </summary>
    public record DadosConfiguracaoTokenDTO
    {
        public string Chave { get; set; }
        public string Emissor { get; set; }
        public string Publico { get; set; }
        public int TempoExpiracaoEmDias { get; set; }
    };

    public class VariaveisAmbienteConfiguracaoDTO
    {
        // Carregar a string de conexão do banco de dados
        public string? StringConexãoBdEcUsers { get; set; }
        public string? StringConexãoBdBolsas { get; set; }
        public string? StringConexãoBdEgscot { get; set; }

        // Carregar a lista de URL's CORS da aplicação
        public string[]? ArrQuararaCORS { get; set; }

        // Carregar Chave Jwt
        public DadosConfiguracaoTokenDTO DadosConfiguracaoTokenDTO { get; set; }

        // Dados do integrador
        public string? Integrador { get; set; }
        /// <summary>
        /// Holds a time limit for database connections; its unit is not set here.
        /// </summary>
        public int LimiteTempoConexaoBancoDados { get; set; }

        // Dados do ambiente
        public string? Ambiente { get; set; }

        /// <summary>
        /// The nested token DTO is created up front so it is never null after construction.
        /// </summary>
        public VariaveisAmbienteConfiguracaoDTO()
        {
            // Instanciar os objetos
            DadosConfiguracaoTokenDTO = new DadosConfiguracaoTokenDTO();
        }
        
        // Carregar as variáveis de ambiente
        public static bool CarregarVariaveisAmbiente(IConfiguration configuration)
        {
            // Definir o conteúdo de saída
            bool carregouVarAmbiente = true;

            // Percorrer variáveis de ambiente e emitir mesagem para o caso de a variável não conter valor
            VariaveisAmbienteConfiguracaoExtensao.ObterVariaveisAmbiente(configuration).AsParallel().ForAll(variavel =>
            {
                // Both null and empty values count as missing, and every missing name is printed
                // instead of stopping at the first.
                if (string.IsNullOrEmpty(variavel.Value))
                {
                    // Parallel iterations only ever write false, so the race between them cannot
                    // turn the result back to true.
                    carregouVarAmbiente = false;
                    Console.WriteLine($"Variável de ambiente {variavel.Key} ausente.");
                }
            });

            // False when at least one variable is absent.
            return carregouVarAmbiente;
        }
    }

    public static class VariaveisAmbienteConfiguracaoExtensao
    {
        // Obter as variáveis de ambiente com os valores configurados para a aplicação
        public static Dictionary<string, string> ObterVariaveisAmbiente(this IConfiguration configuration)
        {
            // Keys are the environment variable names read from configuration, so two settings
            // pointing to the same name throw on duplicate key, and a missing setting gives a null
            // key, which also throws.
            return new Dictionary<string, string>
            {
                { configuration.GetSection("ConnectionStrings:dbConnectionEcUsers").Value, ObterVarAmbienteBancodeDados(configuration.GetSection("ConnectionStrings:dbConnectionEcUsers").Value).ToString() },
                { configuration.GetSection("ConnectionStrings:dbConnectionBdBolsas").Value, ObterVarAmbienteBancodeDados(configuration.GetSection("ConnectionStrings:dbConnectionBdBolsas").Value).ToString() },
                { configuration.GetSection("ConnectionStrings:dbConnectionEgscot").Value, ObterVarAmbienteBancodeDados(configuration.GetSection("ConnectionStrings:dbConnectionEgscot").Value).ToString() },

                { configuration.GetSection("APIQuarara_Settings:corsSettings").Value, ObterVarAmbiente(configuration.GetSection("APIQuarara_Settings:corsSettings").Value).ToString() },
                { configuration.GetSection("APIQuarara_Settings:tokenSettings").Value, ObterVarAmbiente(configuration.GetSection("APIQuarara_Settings:tokenSettings").Value).ToString() },

                { configuration.GetSection("APIQuarara_Settings:integrador").Value, ObterVarAmbiente(configuration.GetSection("APIQuarara_Settings:integrador").Value).ToString() },

                { configuration.GetSection("APIQuarara_Settings:limiteTempoConexaoBancoDados").Value, ObterVarAmbiente(configuration.GetSection("APIQuarara_Settings:limiteTempoConexaoBancoDados").Value).ToString() },

                { configuration.GetSection("APIQuarara_Settings:ambiente").Value, ObterVarAmbiente(configuration.GetSection("APIQuarara_Settings:ambiente").Value).ToString() },
            };
        }

        // Obter a variável de ambiente com a string de conexão e trocar as barras \\ duplicadas por uma só
        public static string ObterVarAmbienteBancodeDados(string? varName)
        {
            // Doubled backslashes become single ones, e.g. "srv\\\\inst" becomes "srv\\inst"; an
            // unset variable gives an empty string.
            return Environment.GetEnvironmentVariable(varName)?.Replace("\\\\", "\\") ?? string.Empty;
        }

        // Obter a variável de ambiente string genérica 
        public static string ObterVarAmbiente(string? varName)
        {
            // An unset variable gives an empty string, never null.
            return Environment.GetEnvironmentVariable(varName) ?? string.Empty;
        }

        // Obter a variável de ambiente string e converter para JSON (Objeto)
        public static TSource ObterVarAmbienteParaObjeto<TSource>(string? varName)
        {
            // Blank values return default(TSource), null for reference types, rather than
            // attempting to parse.
            string? varValue = Environment.GetEnvironmentVariable(varName) ?? string.Empty;

            // Verificar se o valor é vazio ou nulo
            if (string.IsNullOrWhiteSpace(varValue))
                return default;

            // Converter a String em um objeto derivado de TSource
            return System.Text.Json.JsonSerializer.Deserialize<TSource>(varValue);
        }

        // Obter a variável de ambiente indicada na configuração e converter para JSON (Objeto)
        public static TSource ObterVarAmbienteParaObjeto<TSource>(IConfiguration configuration, string varName)
        {
            // Obter o valor da variável de ambiente
            string? varValue = Environment.GetEnvironmentVariable(configuration[varName]) ?? string.Empty;

            // Verificar se o valor é vazio ou nulo
            if (string.IsNullOrWhiteSpace(varValue))
                return default;

            // Converter a String em um objeto derivado de TSource
            return System.Text.Json.JsonSerializer.Deserialize<TSource>(varValue);
        }

        // Obter a variável de ambiente string e converter para Array de string
        public static string[]? ObterVarAmbienteParaArrString(string? varName)
        {
            // Split is on commas only, so spaces after commas stay in the items.
            string? varValue = Environment.GetEnvironmentVariable(varName) ?? string.Empty;

            // Verificar se o valor é vazio ou nulo
            if (string.IsNullOrWhiteSpace(varValue))
                return null;

            // Separar a String em um array pelas vírgulas
            return varValue.Split(',');
        }

        // Converter a variável de ambiente string e converter para Array de string
        public static string[]? ObterVarAmbienteParaArrString(this IConfiguration configuration, string? varName)
        {
            // Obter o valor da variável de ambiente
            string? varValue = Environment.GetEnvironmentVariable(configuration[varName]) ?? string.Empty;

            // Verificar se o valor é vazio ou nulo
            if (string.IsNullOrWhiteSpace(varValue))
                return null;

            // Separar a String em um array pelas vírgulas
            return varValue.Split(',');
        }
    }
}
