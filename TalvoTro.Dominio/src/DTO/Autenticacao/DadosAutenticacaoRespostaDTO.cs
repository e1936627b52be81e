/*
 * Authentication response holding the issued token and its expiry as text.
 */
using System.Text.Json.Serialization;

namespace TalvoTro.Dominio.DTO.Autenticacao;

public record DadosAutenticacaoRespostaDTO
{
    public string Token { get; set; }

    /// <summary>
    /// Serialized as "data_validade" whatever the serializer's naming policy.
    /// </summary>
    [JsonPropertyName(name: "data_validade")]
    public string Data_Validade { get; set; }
}
