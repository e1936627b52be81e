/*
 * Records history entries and builds action descriptions.
 */
using TalvoTro.Dominio.Entidade;
using TalvoTro.Dominio.Enums;

namespace TalvoTro.Dominio.Interfaces.Servicos.LogDados;

public interface ILogHistoricoDadosServico
{
    public Task GravarLog(LogHistoricoDados logHistoricoDados);

    /// <summary>
    /// The result may be null; the custom message is optional.
    /// </summary>
    public string? ObterAcaoSistema(EnumAcoes enumAcoes, string mensagemPersonalizada = "");
}
