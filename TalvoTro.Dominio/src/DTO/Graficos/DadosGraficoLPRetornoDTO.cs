/*
 * Matches DadosGraficoIDRetornoDTO without Hora: assigning Data fills DataFormatada via
 * FormatarDateTimeParaString, and JSON output writes that string as data in place of the DateTime.
 */
using System.Text.Json.Serialization;
using static TalvoTro.Dominio.MetodosCompartilhados.MetodosGeral;

namespace TalvoTro.Dominio.DTO.Graficos;

public record DadosGraficoLPRetornoDTO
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
        // Since Data is always ignored by JSON and DataFormatada's setter is private,
        // deserializing leaves both unset; only this setter fills DataFormatada.
        set
        {
            _data = value;
            DataFormatada = _data.FormatarDateTimeParaString();
        }
    }
    private DateTime _data;

    [JsonPropertyName("data")]
    public string DataFormatada { get; private set; }
}
