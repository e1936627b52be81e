/*
 * Chooses the chart service that matches a chart type code.
 */
using TalvoTro.Dominio.Interfaces.Servicos.Graficos;

namespace TalvoTro.Aplicacao.Fabrica;

public interface IGraficoFabricaServico
{
    public IGraficoServico ObterGraficoServicoPorTipo(string tipoGrafico);
}
