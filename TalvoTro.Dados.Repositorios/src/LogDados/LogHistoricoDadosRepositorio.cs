/*
 * Writes a history log entry by running the caller's stored procedure through the injected
 * IEcUsersRepositorio<LogHistoricoDados>; nothing is read back.
 */
using TalvoTro.Dominio.Entidade;
using TalvoTro.Dominio.Interfaces.Repositorio;
using TalvoTro.Dominio.Interfaces.Repositorio.LogDados;
using Dapper;

namespace TalvoTro.Dados.Repositorios.LogDados;
public class LogHistoricoDadosRepositorio : ILogHistoricoDadosRepositorio
{
    private readonly IEcUsersRepositorio<LogHistoricoDados>? _iRepositorio;

    public LogHistoricoDadosRepositorio(IEcUsersRepositorio<LogHistoricoDados> repositorio)
    {
        _iRepositorio = repositorio;
    }
    
    /// <summary>
    /// The call is awaited, so a database error reaches the caller instead of being lost.
    /// </summary>
    public async Task GravarLog(string nomeProcedure, DynamicParameters parametros)
    {
        await _iRepositorio.ExecutarStoredProcedure(nomeProcedure, parametros);
    }
}
