/*
 * Checks a login and password, then loads the user data used to build a token.
 */
using TalvoTro.Dominio.DTO.Autenticacao;

namespace TalvoTro.Dominio.Interfaces.Servicos.Autenticacao;

public interface IUsuarioServico
{
    /// <summary>
    /// Validation runs synchronously; only loading the token data is asynchronous.
    /// </summary>
    public bool ValidarUsuarioPorLoginSenha(DadosAutenticacaoDTO dadosAutenticacaoDTO);

    public Task<DadosParametrosTokenDTO> ObterDadosUsuarioParaToken(DadosAutenticacaoDTO dadosAutenticacaoDTO);
}
