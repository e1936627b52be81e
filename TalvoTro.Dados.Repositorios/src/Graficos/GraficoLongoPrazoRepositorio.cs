/*
 * Fetches long-term chart rows as DadosGraficoLPRetornoDTO by running the caller's stored
 * procedure through the injected IEgScotRepositorio.
 */
using TalvoTro.Dominio.DTO.Graficos;
using TalvoTro.Dominio.Interfaces.Repositorio;
using TalvoTro.Dominio.Interfaces.Repositorio.Graficos;
using Dapper;

namespace TalvoTro.Dados.Repositorios.Graficos;

public class GraficoLongoPrazoRepositorio : IGraficoLongoPrazoRepositorio
{
    private readonly IEgScotRepositorio<DadosGraficoLPRetornoDTO> _iRepositorio;

    public GraficoLongoPrazoRepositorio(IEgScotRepositorio<DadosGraficoLPRetornoDTO> repositorio)
    {
        _iRepositorio = repositorio;
    }
    
    /// <summary>
    /// Returns all rows; when EgScotRepositorio is the implementation, the configured command
    /// timeout applies to the procedure.
    /// </summary>
    public async Task<IEnumerable<DadosGraficoLPRetornoDTO>> ObterDadosGraficoLongoPrazo(string nomeProcedure, DynamicParameters parametros)
    {
        return await _iRepositorio.ObterTodosPorProcedure(nomeProcedure, parametros);
    }
}
