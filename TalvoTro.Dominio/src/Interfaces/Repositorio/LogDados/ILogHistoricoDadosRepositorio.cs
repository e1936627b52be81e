/*
 * Writes a history log entry by running a named stored procedure.
 */
using Dapper;

namespace TalvoTro.Dominio.Interfaces.Repositorio.LogDados;

public interface ILogHistoricoDadosRepositorio
{
    public Task GravarLog(string nomeProcedure, DynamicParameters parametros);
}
