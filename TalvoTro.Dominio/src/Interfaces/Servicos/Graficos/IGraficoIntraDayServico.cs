namespace TalvoTro.Dominio.Interfaces.Servicos.Graficos;

/// <summary>
/// Serviço do gráfico intra day (tipo "ID").
/// </summary>
public interface IGraficoIntraDayServico : IGraficoServico
{
}
