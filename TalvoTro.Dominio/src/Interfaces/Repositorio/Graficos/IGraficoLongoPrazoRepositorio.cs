/*
 * Returns long-term chart rows from a named stored procedure with Dapper parameters.
 */
using TalvoTro.Dominio.DTO.Graficos;
using Dapper;

namespace TalvoTro.Dominio.Interfaces.Repositorio.Graficos;

public interface IGraficoLongoPrazoRepositorio
{
    public Task<IEnumerable<DadosGraficoLPRetornoDTO>> ObterDadosGraficoLongoPrazo(string nomeProcedure, DynamicParameters parametros);
}
