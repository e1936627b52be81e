/*
 * Chart service: checks the integrator, asset and chart permissions and the request parameters,
 * then loads the chart data.
 */
using TalvoTro.Dominio.DTO.Graficos;

namespace TalvoTro.Dominio.Interfaces.Servicos.Graficos;

public interface IGraficoServico
{
    public bool ValidarIntegrador(string integrador);
    /// <summary>
    /// Only the asset permission check is asynchronous.
    /// </summary>
    public Task<bool> ValidarPermissaoAtivo(string codigo, string tipoGrafico);
    public bool ValidarPermissaoGrafico(string tipoGrafico);
    public bool ValidarParametrosGrafico(DadosGraficoRequisicaoDTO dadosGraficoIdLpRequisicao);
    /// <summary>
    /// Rows come back as object, so intraday and long-term row types both fit one signature.
    /// </summary>
    Task<IEnumerable<object>> ObterDadosGrafico(DadosGraficoRequisicaoDTO dadosGraficoIdLpRequisicao);
}
