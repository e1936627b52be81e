/*
 * Stores and reads authentication tokens through named stored procedures with Dapper parameters.
 */
using TalvoTro.Dominio.Entidade;
using Dapper;

namespace TalvoTro.Dominio.Interfaces.Repositorio.Autenticacao;

public interface IUsuarioTokenRepositorio
{
    public Task GravarAtualizarTokenAutenticacao(string nomeProcedure, DynamicParameters parametros);
    /// <summary>
    /// Looks a token up by a key made of more than one value, all passed in parametros.
    /// </summary>
    public Task<UsuariosToken> ObterTokenAutenticacaoPorChaveComposta(string nomeProcedure, DynamicParameters parametros);
}
