/*
 * Looks up one AtivoDados record by running the caller's stored procedure through the injected
 * IEgScotRepositorio and returning its first row.
 */
using TalvoTro.Dominio.Entidade;
using TalvoTro.Dominio.Interfaces.Repositorio.Graficos;
using TalvoTro.Dominio.Interfaces.Repositorio;
using Dapper;
using System.Threading.Tasks;

namespace TalvoTro.Dados.Repositorios.Graficos;

public class GraficoAtivoRepositorio : IGraficoAtivoRepositorio
{
    private readonly IEgScotRepositorio<AtivoDados> _iRepositorio;

    public GraficoAtivoRepositorio(IEgScotRepositorio<AtivoDados> repositorio)
    {
        _iRepositorio = repositorio;
    }

    /// <summary>
    /// A null result means the procedure returned no rows.
    /// </summary>
    public async Task<AtivoDados> ObterDadosPermissaoPorCodigo(string nomeProcedure, DynamicParameters parametros)
    {
        return await _iRepositorio.ObterPrimeiroPorProcedure(nomeProcedure, parametros);
    }
}
