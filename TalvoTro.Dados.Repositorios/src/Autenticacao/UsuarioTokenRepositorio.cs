/*
 * Writes and reads user authentication tokens through stored procedures on the injected
 * IEcUsersRepositorio<UsuariosToken>: one method runs a procedure only for its effect, and the
 * other returns the first row as UsuariosToken.
 */
using TalvoTro.Dominio.Entidade;
using TalvoTro.Dominio.Interfaces.Repositorio;
using TalvoTro.Dominio.Interfaces.Repositorio.Autenticacao;
using Dapper;

namespace TalvoTro.Dados.Repositorios.Autenticacao;

public class UsuarioTokenRepositorio : IUsuarioTokenRepositorio
{
    private readonly IEcUsersRepositorio<UsuariosToken> _iRepositorioEcUsers;

    public UsuarioTokenRepositorio(IEcUsersRepositorio<UsuariosToken> iRepositorioEcUsers)
    {
        _iRepositorioEcUsers = iRepositorioEcUsers;
    }

    /// <summary>
    /// Any result rows and the affected-row count are discarded, so the caller sees only completion
    /// or an exception.
    /// </summary>
    public async Task GravarAtualizarTokenAutenticacao(string nomeProcedure, DynamicParameters parametros)
    {
        await _iRepositorioEcUsers.ExecutarStoredProcedure(nomeProcedure, parametros);
    }

    public async Task<UsuariosToken> ObterTokenAutenticacaoPorChaveComposta(string nomeProcedure, DynamicParameters parametros)
    {
        return await _iRepositorioEcUsers.ObterPrimeiroPorProcedure(nomeProcedure, parametros);
    }
}
