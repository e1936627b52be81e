/*
 * Login request body: the integrator and Base64 credentials, both checked by data annotations
 * during model validation.
 */
using TalvoTro.Dominio.Constantes;
using TalvoTro.Dominio.MetodosCompartilhados;
using Microsoft.Extensions.Primitives;
using System.ComponentModel.DataAnnotations;

namespace TalvoTro.Dominio.DTO.Autenticacao;

public record DadosAutenticacaoRequisicaoDTO
{
    private string _integrador;

    [Required(ErrorMessage = ConstantesValidacao.CAMPO_OBRIGATORIO)]
    public string Integrador
    {
        get { return _integrador; }
        set
        {
            // When MetodosGeral.CampoPreenchido rejects the value, an empty string is stored, and
            // [Required] rejects empty strings by default, so the request fails validation.
            _integrador = MetodosGeral.CampoPreenchido(value) ? MetodosGeral.AplicarComandoTrim(value) : string.Empty;
        }
    }

    /// <summary>
    /// Unlike Integrador, Credenciais is stored without trimming, so surrounding whitespace reaches
    /// the Base64 check.
    /// </summary>
    [Base64String(ErrorMessage = ConstantesValidacao.CAMPO_BASE64)]
    [Required(ErrorMessage = ConstantesValidacao.CAMPO_OBRIGATORIO)]
    public string Credenciais { get; set; }
}
