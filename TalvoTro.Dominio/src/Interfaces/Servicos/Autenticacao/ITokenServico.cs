/*
 * Issues tokens from user data, validates a token string, extracts its data and checks that data
 * on its own or against another copy.
 */
using TalvoTro.Dominio.DTO.Autenticacao;
using TalvoTro.Dominio.Entidade;

namespace TalvoTro.Dominio.Interfaces.Servicos.Autenticacao;

public interface ITokenServico
{
    /// <summary>
    /// Generation is the only asynchronous member.
    /// </summary>
    public Task<DadosAutenticacaoRespostaDTO> GerarTokenAutenticacao(DadosParametrosTokenDTO dadosAutenticacaoTokenDTO);

    public bool ValidarTokenAutenticacao(string token);

    public DadosParametrosTokenDTO ExtrairDadosToken(string token);

    /// <summary>
    /// Returns the outcome together with a message, so callers can report the reason.
    /// </summary>
    public (bool tokenValido, string mensagem) ValidarDadosToken(DadosParametrosTokenDTO dadosAutenticacaoTokenDTO);

    /// <summary>
    /// Compares the data from the API token with the original copy.
    /// </summary>
    public bool ValidarDadosTokens(
        DadosParametrosTokenDTO tokenAPI,
        DadosParametrosTokenDTO tokenOriginal
    );
}
