/*
 * Reads an asset's permission data through a named stored procedure.
 */
using TalvoTro.Dominio.Entidade;
using Dapper;

namespace TalvoTro.Dominio.Interfaces.Repositorio.Graficos;

public interface IGraficoAtivoRepositorio
{
    public Task<AtivoDados> ObterDadosPermissaoPorCodigo(string nomeProcedure, DynamicParameters parametros);
}
