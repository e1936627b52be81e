/*
 * Generic data access contract for one database, with the same members as IBdBolsasRepositorio and
 * IEcUsersRepositorio.
 */
using Dapper;

namespace TalvoTro.Dominio.Interfaces.Repositorio;

public interface IEgScotRepositorio<TEntity> where TEntity : class
{
    /// <summary>
    /// Commands that return nothing, as raw SQL with or without parameters, or as a stored
    /// procedure.
    /// </summary>
    public Task ExecutarQuery(string sqlQuery);
    public Task ExecutarQuery(string sqlQuery, DynamicParameters parameters);
    public Task ExecutarStoredProcedure(string nomeProcedure, DynamicParameters parameters);

    public Task<IEnumerable<TEntity>> ObterTodosPorQuery(string sqlQuery);

    public Task<TEntity> ObterPrimeiroPorQuery(string sqlQuery, DynamicParameters parametros);

    /// <summary>
    /// Procedure reads take a plain object, so an anonymous object or DynamicParameters can supply
    /// the arguments.
    /// </summary>
    public Task<IEnumerable<TEntity>> ObterTodosPorProcedure(string nomeProcedure, object parametros);

    public Task<TEntity> ObterPrimeiroPorProcedure(string nomeProcedure, object parametros);

    /// <summary>
    /// Answers whether the query finds any record, without returning rows.
    /// </summary>
    public Task<bool> ExisteRegistro(string sqlQuery, DynamicParameters parametros);
}
