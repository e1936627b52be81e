/*
 * Generic Dapper data access for the database at StringConexãoBdEcUsers, used by the
 * authentication and log repositories here. Each call opens its own SqlConnection from the
 * injected configuration and disposes it when the method ends, so calls share nothing except the
 * configuration reference. Apart from the connection string, it behaves like BdBolsasRepositorio,
 * including the provider's default command timeout.
 */
using TalvoTro.Dominio.DTO.VariaveisAmbiente;
using TalvoTro.Dominio.Interfaces.Repositorio;
using Dapper;
using Microsoft.Data.SqlClient;
using System.Data;

namespace TalvoTro.Dados.Repositorios;

public class EcUsersRepositorio<TEntity> : IEcUsersRepositorio<TEntity> where TEntity : class
{
    private readonly VariaveisAmbienteConfiguracaoDTO _VariaveisAmbienteConfiguracaoDTO;
    public EcUsersRepositorio(VariaveisAmbienteConfiguracaoDTO variaveisAmbienteConfiguracaoDTO)
    {
        _VariaveisAmbienteConfiguracaoDTO = variaveisAmbienteConfiguracaoDTO;
    }
    /// <summary>
    /// No parameters are bound, so any values must already be part of the SQL text.
    /// </summary>
    public async Task ExecutarQuery(string sqlQuery)
    {
        using IDbConnection conexaoEcUsersDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdEcUsers);
        await conexaoEcUsersDados.ExecuteAsync(sqlQuery);
    }

    public async Task ExecutarQuery(string sqlQuery, DynamicParameters parameters)
    {
        using IDbConnection conexaoEcUsersDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdEcUsers);
        await conexaoEcUsersDados.ExecuteAsync(sqlQuery, parameters);
    }
    /// <summary>
    /// nomeProcedure is a procedure name, not SQL text; because of CommandType.StoredProcedure,
    /// Dapper sends the parameters as procedure arguments.
    /// </summary>
    public async Task ExecutarStoredProcedure(string nomeProcedure, DynamicParameters parameters)
    {
        using IDbConnection conexaoEcUsersDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdEcUsers);
        await conexaoEcUsersDados.ExecuteAsync(nomeProcedure, parameters, commandType: CommandType.StoredProcedure);
    }
    public async Task<IEnumerable<TEntity>> ObterTodosPorQuery(string sqlQuery)
    {
        using IDbConnection conexaoEcUsersDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdEcUsers);
        return await conexaoEcUsersDados.QueryAsync<TEntity>(sqlQuery);
    }
    public async Task<TEntity> ObterPrimeiroPorQuery(string sqlQuery, DynamicParameters parametros)
    {
        using IDbConnection conexaoEcUsersDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdEcUsers);
        return await conexaoEcUsersDados.QueryFirstOrDefaultAsync<TEntity>(sqlQuery, parametros);
    }
    /// <summary>
    /// parametros is typed object, so callers can pass either DynamicParameters or an anonymous
    /// object, whose properties Dapper reads as procedure arguments.
    /// </summary>
    public async Task<IEnumerable<TEntity>> ObterTodosPorProcedure(string nomeProcedure, object parametros)
    {
        using IDbConnection conexaoEcUsersDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdEcUsers);
        return await conexaoEcUsersDados.QueryAsync<TEntity>(nomeProcedure, parametros, commandType: CommandType.StoredProcedure);
    }
    /// <summary>
    /// Used by UsuarioRepositorio and UsuarioTokenRepositorio; a procedure that returns no rows
    /// gives null, and those callers pass it on unchanged.
    /// </summary>
    public async Task<TEntity> ObterPrimeiroPorProcedure(string nomeProcedure, object parametros)
    {
        using IDbConnection conexaoEcUsersDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdEcUsers);
        return await conexaoEcUsersDados.QueryFirstOrDefaultAsync<TEntity>(nomeProcedure, parametros, commandType: CommandType.StoredProcedure);
    }
    /// <summary>
    /// An empty result gives false; otherwise the first column of the first row decides the value.
    /// </summary>
    public async Task<bool> ExisteRegistro(string sqlQuery, DynamicParameters parametros)
    {
        using IDbConnection conexaoEcUsersDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdEcUsers);
        return await conexaoEcUsersDados.QueryFirstOrDefaultAsync<bool>(sqlQuery, parametros);
    }
}
