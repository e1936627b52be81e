using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace TalvoTro.Dominio.MetodosCompartilhados
{
    public static class MetodosGeral
    {
        // Métodos converter string Base64 em string
        public static string TransformarBase64ParaString(string inputBase64)
        {
            // Throws FormatException when the input is not valid Base64.
            byte[] bytes = Convert.FromBase64String(inputBase64);
            return System.Text.Encoding.UTF8.GetString(bytes);
        }
        
        // Obter DateTime personalizado
        public static DateTime ObterDataHoraPersonalizado(DateOnly dateOnly, TimeSpan timeSpan)
        {
            // Milliseconds are dropped and the result is labelled UTC without any conversion of
            // the given values.
            return new DateTime(dateOnly.Year, dateOnly.Month, dateOnly.Day, timeSpan.Hours, timeSpan.Minutes, timeSpan.Seconds, DateTimeKind.Utc);
        }

        // Verificar se um campo é vazio
        public static bool CampoVazioOuNulo(this string input)
        {
            return string.IsNullOrWhiteSpace(input);
        }

        // Verificar se um campo está preenchido
        public static bool CampoPreenchido(string input)
        {
            return !string.IsNullOrWhiteSpace(input);
        }

        // Obter a descrição do campo booleano
        public static string ObterDescricaoCampoBooleano(this bool? input)
        {
            // Null counts as false, so only true gives "SIM".
            return input is null ? "NÃO" : !input.Value ? "NÃO" : "SIM";
        }
        
        // Obter o valor para armazenar no campo booleano
        public static bool ObterValorCampoBooleano(this string input)
        {
            // Any non-blank text counts as true, including "false" or "0".
            return CampoPreenchido(input);
        }
        
        // Obter o valor para armazenar no campo data
        public static DateTime ObterValorCampoDataHora(this string input)
        {
            // Verificar se as condições são para o campo preenchido
            if (DateTime.TryParse(input, out DateTime result))
            {
                // Atender a exigência do campo ser UTC e salvar no banco de dados
                return DateTime.SpecifyKind(result, DateTimeKind.Utc);
            }
            
            // Para o caso de o campo não estar preenchido, calcular a data do dia anterior
            // Obter o fuso horário do Brasil
            TimeZoneInfo brasilTimeZone = TimeZoneInfo.FindSystemTimeZoneById("E. South America Standard Time"); // Brasil - UTC-3h
            
            // Obter data e hora atual, subtrair um dia e converter para o horário do Brasil
            DateTime dataHoraUtc = DateTime.UtcNow;
            // The day is subtracted in UTC before converting, so the result is the current Brazil
            // time minus 24 hours, not midnight.
            dataHoraUtc = dataHoraUtc.AddDays(-1);
            // Marked Utc, like the parsed branch.
            return DateTime.SpecifyKind(TimeZoneInfo.ConvertTimeFromUtc(dataHoraUtc, brasilTimeZone), DateTimeKind.Utc);
        }
        
        // Obter o valor para armazenar no integer
        public static int? ObterValorCampoInteiro(this string input)
        {
            // Verificar se as condições são para o campo preenchido
            if (int.TryParse(input, out int result))
            {
                return result;
            }
            
            // Caso contrário, retornar NULL
            return null;
        }
        
        // Obter data e hora atual
        public static DateTime ObterDataHoraAtual()
        {
            // Obter o fuso horário do Brasil
            TimeZoneInfo brasilTimeZone = TimeZoneInfo.FindSystemTimeZoneById("E. South America Standard Time"); // Brasil - UTC-3h
            
            // Obter a data e hora atual
            DateTime dataHoraUtc = DateTime.UtcNow;
        
            // Obter a data e hora correta para o ambiente informado (BRASIL)
            return TimeZoneInfo.ConvertTimeFromUtc(dataHoraUtc, brasilTimeZone);
        }
        
        // Obter configurações para trabalhar com arquivo Json
        public static JsonSerializerOptions ObterConfiguracaoJson()
        {
            return new JsonSerializerOptions
            {
                Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping
            };
        }

        // Obter ID Aleatório
        public static string GerarIdAleatorio()
        {
            // Gerar um Guid aleatório e converter para uma representação de string
            return Guid.NewGuid().ToString("N");
        }

        // Converter array de bytes para um objeto derivado de TipoStruct
        public static T ByteArrayToStructure<T>(byte[] data) where T : struct
        {
            // Pinning stops the GC moving the array while its address is read; the data must be at
            // least the size of T.
            GCHandle handle = GCHandle.Alloc(data, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure<T>(handle.AddrOfPinnedObject());
            }
            finally
            {
                // Freed in finally so the pin is released even if marshalling throws.
                handle.Free();
            }
        }

        // Aplicar Trim no objeto string
        public static string AplicarComandoTrim(this string input)
        {
            // Null input returns null instead of throwing.
            return input?.Trim();
        }

        // Formatar DateTime para string
        public static string FormatarDateTimeParaString(this DateTime? date)
        {
            if (date is null)
                return string.Empty;
            else
                return date.Value.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }
        public static string FormatarDateTimeParaString(this DateTime date)
        {
            return date.ToString("yyyy-MM-dd HH:mm:ss.fff");
        }

        // Converter string para DateTime
        public static DateTime ConverterStringParaDateTime(string data, string formatacao)
        {
            // Throws FormatException when the text does not match the format exactly.
            return DateTime.ParseExact(data, formatacao, CultureInfo.InvariantCulture);
        }

        // Substituir texto
        public static string SubstituirString(this string texto, string textoParaTrocar, string textoNovo)
        {
            // The text to replace is escaped, so characters like "." or "(" are taken literally.
            return Regex.Replace(texto, Regex.Escape(textoParaTrocar), textoNovo, RegexOptions.IgnoreCase);
        }
    }
}
