/*
 * Fetches intraday chart rows by running the caller's stored procedure through the injected
 * IEgScotRepositorio and returning every row as DadosGraficoIDRetornoDTO.
 */
using TalvoTro.Dominio.DTO.Graficos;
using TalvoTro.Dominio.Interfaces.Repositorio;
using TalvoTro.Dominio.Interfaces.Repositorio.Graficos;
using Dapper;

namespace TalvoTro.Dados.Repositorios.Graficos;
public class GraficoIntraDayRepositorio : IGraficoIntraDayRepositorio
{
    private readonly IEgScotRepositorio<DadosGraficoIDRetornoDTO> _iRepositorio;

    public GraficoIntraDayRepositorio(IEgScotRepositorio<DadosGraficoIDRetornoDTO> repositorio)
    {
        _iRepositorio = repositorio;
    }

    /// <summary>
    /// Rows come back in the order the procedure yields them, and no rows gives an empty sequence.
    /// </summary>
    public async Task<IEnumerable<DadosGraficoIDRetornoDTO>> ObterDadosGraficoIntraDay(string nomeProcedure, DynamicParameters parametros)
    {
        return await _iRepositorio.ObterTodosPorProcedure(nomeProcedure, parametros);
    }
}
