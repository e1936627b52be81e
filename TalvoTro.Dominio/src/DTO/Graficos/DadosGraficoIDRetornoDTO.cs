/*
 * Holds one returned chart row: a code, seven decimal fields, a date and a Hora string. Assigning
 * Data fills DataFormatada via FormatarDateTimeParaString, and JSON output writes only that
 * string, named data, never the raw DateTime.
 */
using System.Text.Json.Serialization;
using static TalvoTro.Dominio.MetodosCompartilhados.MetodosGeral;

namespace TalvoTro.Dominio.DTO.Graficos;

public record DadosGraficoIDRetornoDTO
{
    public string Codigo { get; set; }
    public decimal Abe { get; set; }
    public decimal Max { get; set; }
    public decimal Min { get; set; }
    public decimal Fec { get; set; }
    public decimal Neg { get; set; }
    public decimal Qtot { get; set; }
    public decimal Volf { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.Always)]
    public DateTime Data
    {
        get => _data;
        // DataFormatada's setter is private, so this assignment is what fills it; until Data is
        // set it stays null.
        set
        {
            _data = value;
            DataFormatada = _data.FormatarDateTimeParaString();
        }
    }
    private DateTime _data;

    [JsonPropertyName("data")]
    public string DataFormatada { get; private set; }

    public string Hora { get; set; }
}
