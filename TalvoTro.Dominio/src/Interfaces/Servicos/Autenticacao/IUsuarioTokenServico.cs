/*
 * Saves a user's token and reads it back by the token ID and userNum.
 */
using TalvoTro.Dominio.DTO.Autenticacao;

namespace TalvoTro.Dominio.Interfaces.Servicos.Autenticacao;

public interface IUsuarioTokenServico
{
    public Task GravarTokenAutenticacao(DadosParametrosTokenDTO dadosParametrosTokenDTO, string token);

    /// <summary>
    /// Both values are needed to find the token.
    /// </summary>
    public Task<string> ObterTokenAutenticacaoPorChaveComposta(string idUserToken, int userNum);
}
