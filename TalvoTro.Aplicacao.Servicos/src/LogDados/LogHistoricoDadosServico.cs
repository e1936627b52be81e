/*
 * Stores audit entries and supplies standard action descriptions for them. GravarLog copies five
 * fields of a log entity into named parameters and runs the history stored procedure through the
 * repository. ObterAcaoSistema maps an action enum to its fixed Portuguese description, or to a
 * caller-supplied text for system actions.
 */
using TalvoTro.Dominio.Entidade;
using TalvoTro.Dominio.Enums;
using TalvoTro.Dominio.Interfaces.Repositorio.LogDados;
using TalvoTro.Dominio.Interfaces.Servicos.LogDados;
using TalvoTro.Dominio.Interfaces.Servicos.Notificacoes;
using TalvoTro.Dominio.MetodosCompartilhados;
using Dapper;

namespace TalvoTro.Aplicacao.Servicos.LogDados
{
    public class LogHistoricoDadosServico : BaseServico, ILogHistoricoDadosServico
    {
        private readonly ILogHistoricoDadosRepositorio _iLogHistoricoDadosRepositorio;

        public LogHistoricoDadosServico(ILogHistoricoDadosRepositorio iLogHistoricoDadosRepositorio,
                                        INotificacaoServico iNotificacaoServico) : base(iNotificacaoServico)
        {
            _iLogHistoricoDadosRepositorio = iLogHistoricoDadosRepositorio;
        }

        public async Task GravarLog(LogHistoricoDados logHistoricoDados)
        {
            var paramLog = new DynamicParameters();
            paramLog.Add("@IpUsuario", logHistoricoDados.IpUsuario);
            paramLog.Add("@Acao", logHistoricoDados.Acao);
            paramLog.Add("@Descricao", logHistoricoDados.Descricao);
            paramLog.Add("@ComponenteAfetado", logHistoricoDados.ComponenteAfetado);
            paramLog.Add("@Parametros", logHistoricoDados.Parametros);

            // Completion depends only on the repository call; nothing is returned or checked here.
            await _iLogHistoricoDadosRepositorio.GravarLog("SP_GravarLogHistorico_API", paramLog);
        }

        /// <summary>
        /// The map is rebuilt on each call so the SISTEMA entry can carry this call's
        /// mensagemPersonalizada; with the default argument SISTEMA yields an empty string. An enum
        /// value without an entry makes the indexer throw KeyNotFoundException.
        /// </summary>
        public string ObterAcaoSistema(EnumAcoes enumAcoes, string mensagemPersonalizada = "")
        {
            Dictionary<EnumAcoes, string> acoes = new Dictionary<EnumAcoes, string>()
            {
                { EnumAcoes.SISTEMA, mensagemPersonalizada },
                { EnumAcoes.CRIAR, "Um registro foi criado no sistema" },
                { EnumAcoes.EDITAR, "Um registro foi editado no sistema" },
                { EnumAcoes.PESQUISAR, "Um registro foi consultado no sistema" },
                { EnumAcoes.EXCLUSAO_LOGICA, "Um registro foi excluído de forma lógica no sistema" },
                { EnumAcoes.EXCLUSAO_FISICA, "Um registro foi excluído de forma física no sistema" },
                { EnumAcoes.EXECUCAO_PROCEDURE_SUCESSO, "A procedure foi executada pelo sistema com sucesso" },
                { EnumAcoes.EXECUCAO_PROCEDURE_ERRO, "Ocorreu um erro interno durante a execução da procedure" }
            };

            return acoes[enumAcoes];
        }
    }
}
