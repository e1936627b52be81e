/*
 * Holds three settable strings, Integrador, Login and Senha, without validation.
 */
namespace TalvoTro.Dominio.DTO.Autenticacao;

public record DadosAutenticacaoDTO
{
    public string Integrador { get; set; }
    public string Login { get; set; }
    public string Senha { get; set; }
}
