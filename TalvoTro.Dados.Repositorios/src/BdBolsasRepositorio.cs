/*
 * Generic Dapper data access for the database at StringConexãoBdBolsas, mapping rows to TEntity.
 * Every method builds a new SqlConnection from the injected configuration, runs one command, and
 * disposes the connection when the method returns. Calls therefore share no connection or
 * transaction, and a write spread over several calls is not atomic. Text queries and stored
 * procedures differ only in the commandType passed to Dapper. No commandTimeout is given, so the
 * provider default applies.
 */
using TalvoTro.Dominio.DTO.VariaveisAmbiente;
using TalvoTro.Dominio.Interfaces.Repositorio;
using Dapper;
using Microsoft.Data.SqlClient;
using System.Data;

namespace TalvoTro.Dados.Repositorios;

/// <summary>
/// TEntity must be a reference type, so the first-or-default methods can return null when no row
/// comes back.
/// </summary>
public class BdBolsasRepositorio<TEntity> : IBdBolsasRepositorio<TEntity> where TEntity : class
{
    private readonly VariaveisAmbienteConfiguracaoDTO _VariaveisAmbienteConfiguracaoDTO;
    public BdBolsasRepositorio(VariaveisAmbienteConfiguracaoDTO variaveisAmbienteConfiguracaoDTO)
    {
        _VariaveisAmbienteConfiguracaoDTO = variaveisAmbienteConfiguracaoDTO;
    }

    public async Task ExecutarQuery(string sqlQuery)
    {
        using IDbConnection conexaoBolsasDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdBolsas);
        await conexaoBolsasDados.ExecuteAsync(sqlQuery);
    }

    /// <summary>
    /// parameters are bound by name to the placeholders in sqlQuery, and the affected-row count
    /// that Dapper returns is dropped.
    /// </summary>
    public async Task ExecutarQuery(string sqlQuery, DynamicParameters parameters)
    {
        using IDbConnection conexaoBolsasDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdBolsas);
        await conexaoBolsasDados.ExecuteAsync(sqlQuery, parameters);
    }
    public async Task ExecutarStoredProcedure(string nomeProcedure, DynamicParameters parameters)
    {
        using IDbConnection conexaoBolsasDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdBolsas);
        await conexaoBolsasDados.ExecuteAsync(nomeProcedure, parameters, commandType: CommandType.StoredProcedure);
    }
    public async Task<IEnumerable<TEntity>> ObterTodosPorQuery(string sqlQuery)
    {
        using IDbConnection conexaoBolsasDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdBolsas);
        return await conexaoBolsasDados.QueryAsync<TEntity>(sqlQuery);
    }
    public async Task<TEntity> ObterPrimeiroPorQuery(string sqlQuery, DynamicParameters parametros)
    {
        using IDbConnection conexaoBolsasDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdBolsas);
        return await conexaoBolsasDados.QueryFirstOrDefaultAsync<TEntity>(sqlQuery, parametros);
    }
    public async Task<IEnumerable<TEntity>> ObterTodosPorProcedure(string nomeProcedure, object parametros)
    {
        using IDbConnection conexaoBolsasDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdBolsas);
        return await conexaoBolsasDados.QueryAsync<TEntity>(nomeProcedure, parametros, commandType: CommandType.StoredProcedure);
    }
    /// <summary>
    /// Only the first row is mapped; extra rows are ignored, and an empty result gives null.
    /// </summary>
    public async Task<TEntity> ObterPrimeiroPorProcedure(string nomeProcedure, object parametros)
    {
        using IDbConnection conexaoBolsasDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdBolsas);
        return await conexaoBolsasDados.QueryFirstOrDefaultAsync<TEntity>(nomeProcedure, parametros, commandType: CommandType.StoredProcedure);
    }
    /// <summary>
    /// The first column of the first row is read as a bool, and an empty result gives false, so a
    /// query that selects a row only when a match exists works as a check.
    /// </summary>
    public async Task<bool> ExisteRegistro(string sqlQuery, DynamicParameters parametros)
    {
        using IDbConnection conexaoBolsasDados = new SqlConnection(_VariaveisAmbienteConfiguracaoDTO.StringConexãoBdBolsas);
        return await conexaoBolsasDados.QueryFirstOrDefaultAsync<bool>(sqlQuery, parametros);
    }
}
