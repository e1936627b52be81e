namespace TalvoTro.Dominio.Interfaces.Servicos.Graficos;

/// <summary>
/// Serviço do gráfico longo prazo (tipo "LP").
/// </summary>
public interface IGraficoLongoPrazoServico : IGraficoServico
{
}
