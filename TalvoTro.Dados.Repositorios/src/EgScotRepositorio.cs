/*
 * Generic Dapper data access for the database at StringConexãoBdEgscot, backing the chart
 * repositories in this project. Like the other two generic repositories, each call opens and
 * disposes its own SqlConnection. Unlike them, every command here also passes
 * LimiteTempoConexaoBancoDados as Dapper's commandTimeout, which is measured in seconds. A long
 * chart query is therefore cut off at that configured limit rather than at the provider default.
 */
using TalvoTro.Dominio.DTO.VariaveisAmbiente;
using TalvoTro.Dominio.Interfaces.Repositorio;
using Dapper;
using Microsoft.Data.SqlClient;
using System.Data;

namespace TalvoTro.Dados.Repositorios;

public class EgScotRepositorio<TEntity> : IEgScotRepositorio<TEntity> where TEntity : class
{
    private readonly VariaveisAmbienteConfiguracaoDTO _VariaveisAmbienteConfiguracaoDTO;
    public EgScotRepositorio(VariaveisAmbienteConfiguracaoDTO variaveisAmbienteConfiguracaoDTO)
    {
        _VariaveisAmbienteConfiguracaoDTO = variaveisAmbienteConfiguracaoDTO;
    }
    public async Task ExecutarQuery(string sqlQuery)
    {
        using IDbConnection conexaoEgscotDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdEgscot);
        // null is passed for the parameters only so that the commandTimeout argument can be given.
        await conexaoEgscotDados.ExecuteAsync(sqlQuery, null, commandTimeout: _VariaveisAmbienteConfiguracaoDTO.LimiteTempoConexaoBancoDados);
    }

    public async Task ExecutarQuery(string sqlQuery, DynamicParameters parameters)
    {
        using IDbConnection conexaoEgscotDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdEgscot);
        await conexaoEgscotDados.ExecuteAsync(sqlQuery, parameters, commandTimeout: _VariaveisAmbienteConfiguracaoDTO.LimiteTempoConexaoBancoDados);
    }
    public async Task ExecutarStoredProcedure(string nomeProcedure, DynamicParameters parameters)
    {
        using IDbConnection conexaoEgscotDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdEgscot);
        // A procedure that runs past the limit makes the call throw, and the using declaration
        // still disposes the connection.
        await conexaoEgscotDados.ExecuteAsync(nomeProcedure, parameters, commandType: CommandType.StoredProcedure, commandTimeout: _VariaveisAmbienteConfiguracaoDTO.LimiteTempoConexaoBancoDados);
    }
    public async Task<IEnumerable<TEntity>> ObterTodosPorQuery(string sqlQuery)
    {
        using IDbConnection conexaoEgscotDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdEgscot);
        return await conexaoEgscotDados.QueryAsync<TEntity>(sqlQuery, null, commandTimeout: _VariaveisAmbienteConfiguracaoDTO.LimiteTempoConexaoBancoDados);
    }
    public async Task<TEntity> ObterPrimeiroPorQuery(string sqlQuery, DynamicParameters parametros)
    {
        using IDbConnection conexaoEgscotDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdEgscot);
        return await conexaoEgscotDados.QueryFirstOrDefaultAsync<TEntity>(sqlQuery, parametros, commandTimeout: _VariaveisAmbienteConfiguracaoDTO.LimiteTempoConexaoBancoDados);
    }
    /// <summary>
    /// Used by the intraday and long-term chart repositories; every row is mapped to TEntity, and
    /// an empty result gives an empty sequence, not null.
    /// </summary>
    public async Task<IEnumerable<TEntity>> ObterTodosPorProcedure(string nomeProcedure, object parametros)
    {
        using IDbConnection conexaoEgscotDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdEgscot);
        return await conexaoEgscotDados.QueryAsync<TEntity>(nomeProcedure, parametros, commandType: CommandType.StoredProcedure, commandTimeout: _VariaveisAmbienteConfiguracaoDTO.LimiteTempoConexaoBancoDados);
    }
    /// <summary>
    /// Used by GraficoAtivoRepositorio; only the first row is mapped, and no rows gives null.
    /// </summary>
    public async Task<TEntity> ObterPrimeiroPorProcedure(string nomeProcedure, object parametros)
    {
        using IDbConnection conexaoEgscotDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdEgscot);
        return await conexaoEgscotDados.QueryFirstOrDefaultAsync<TEntity>(nomeProcedure, parametros, commandType: CommandType.StoredProcedure, commandTimeout: _VariaveisAmbienteConfiguracaoDTO.LimiteTempoConexaoBancoDados);
    }
    /// <summary>
    /// The rule is the same as in the other repositories: no row gives false, and otherwise the
    /// first column of the first row is read as a bool, within the same time limit.
    /// </summary>
    public async Task<bool> ExisteRegistro(string sqlQuery, DynamicParameters parametros)
    {
        using IDbConnection conexaoEgscotDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdEgscot);
        return await conexaoEgscotDados.QueryFirstOrDefaultAsync<bool>(sqlQuery, parametros, commandTimeout: _VariaveisAmbienteConfiguracaoDTO.LimiteTempoConexaoBancoDados);
    }
}
