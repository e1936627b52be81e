/*
 * Returns intraday chart rows from a named stored procedure with Dapper parameters.
 */
using TalvoTro.Dominio.DTO.Graficos;
using Dapper;

namespace TalvoTro.Dominio.Interfaces.Repositorio.Graficos;

public interface IGraficoIntraDayRepositorio
{
    public Task<IEnumerable<DadosGraficoIDRetornoDTO>> ObterDadosGraficoIntraDay(string nomeProcedure, DynamicParameters parametros);
}
