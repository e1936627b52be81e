/*
 * Validates intraday chart requests and reads their rows from the intraday repository.
 * ValidarParametrosGrafico checks the period in minutes, the provento code, the bar count and the
 * optional indexation pair. ObterDadosGrafico turns the request into stored-procedure parameters,
 * runs the query and then writes a success or error log entry. Failures are reported through
 * notifications and a returned result rather than thrown, so callers must check notifications as
 * well as the rows.
 */
using TalvoTro.Dominio.Constantes;
using TalvoTro.Dominio.DTO.Graficos;
using TalvoTro.Dominio.DTO.VariaveisAmbiente;
using TalvoTro.Dominio.Enums;
using TalvoTro.Dominio.Interfaces.Repositorio.Graficos;
using TalvoTro.Dominio.Interfaces.Servicos.Graficos;
using TalvoTro.Dominio.Interfaces.Servicos.LogDados;
using TalvoTro.Dominio.Interfaces.Servicos.Notificacoes;
using TalvoTro.Dominio.MetodosCompartilhados;
using Dapper;
using Microsoft.AspNetCore.Http;

namespace TalvoTro.Aplicacao.Servicos.Graficos
{
    public sealed class GraficoIntraDayServico : GraficosServico, IGraficoIntraDayServico
    {
        private readonly IGraficoIntraDayRepositorio _iGraficoIntraDayRepositorio;

        public GraficoIntraDayServico(VariaveisAmbienteConfiguracaoDTO variaveisAmbienteConfiguracaoDTO,
                                      IHttpContextAccessor iHttpContextAccessor,
                                      ILogHistoricoDadosServico iLogHistoricoDadosServico,
                                      IGraficoIntraDayRepositorio iGraficoIntraDayRepositorio,
                                      INotificacaoServico iNotificacaoServico,
                                      IGraficoAtivoRepositorio iGraficoAtivoRepositorio)
                                      : base(variaveisAmbienteConfiguracaoDTO,
                                             iHttpContextAccessor, 
                                             iLogHistoricoDadosServico,
                                             iNotificacaoServico,
                                             iGraficoAtivoRepositorio) => _iGraficoIntraDayRepositorio = iGraficoIntraDayRepositorio;

        /// <summary>
        /// Returns true only when every check passes; each false result comes with a 412
        /// notification. Example: an in-range period and bar count, Provento "GD", Indexacaotipo 2
        /// and an empty IndexadorCodigo pass the first three checks, then fail the code check and
        /// return false.
        /// </summary>
        public override bool ValidarParametrosGrafico(DadosGraficoRequisicaoDTO dadosGraficoIdLpRequisicao)
        {
            bool ehValidoPeriodo = false;
            // A non-numeric period such as "D" fails TryParse and stays invalid; numeric text is
            // then bounded by the minute constants.
            if (int.TryParse(dadosGraficoIdLpRequisicao.Periodo, out int periodo))
            {
               
                ehValidoPeriodo = periodo >= ConstantesGrafico.GRAFICO_MIN_PERIODO_MINUTOS && periodo <= ConstantesGrafico.GRAFICO_MAX_PERIODO_MINUTOS;
            }

            // A null NumBarras makes both lifted comparisons false, so it counts as invalid; the
            // upper bound is fixed at 50000 bars.
            bool ehValidoProvento = new string[] { "A", "GD", "VN" }.Any(valor => valor == dadosGraficoIdLpRequisicao.Provento)
                                && dadosGraficoIdLpRequisicao.NumBarras >= ConstantesGrafico.GRAFICO_MIN_NUMBARRAS && dadosGraficoIdLpRequisicao.NumBarras <= 50000;

            // A missing indexation type is allowed here; when present it must be 0 through 3, so 4
            // or -1 fails.
            bool ehValidoIndexacao = dadosGraficoIdLpRequisicao.Indexacaotipo is null
                                || new int[] { 0, 1, 2, 3 }.Any(valor => valor == dadosGraficoIdLpRequisicao.Indexacaotipo.Value);

            if (ehValidoPeriodo && ehValidoProvento 
                && ehValidoIndexacao)
            {
                if (dadosGraficoIdLpRequisicao.Indexacaotipo is null)
                {
                    return true;
                }

                // Any indexation type, including 0, needs an indexer code; when the code is
                // missing, control reaches the shared false return after the notification.
                var ehValidoCodigoIndexador = MetodosGeral.CampoPreenchido(dadosGraficoIdLpRequisicao.IndexadorCodigo);

                if (!ehValidoCodigoIndexador)
                {
                    RegistrarNotificacao(MetodosEnum.ObterDescricaoEnum(EnumHttpStatusCodigo.CODIGO_412));
                }
                else
                {
                    return ehValidoCodigoIndexador;
                }               
            }
            else
            {
                RegistrarNotificacao(MetodosEnum.ObterDescricaoEnum(EnumHttpStatusCodigo.CODIGO_412));
            }

            return false;
        }

        /// <summary>
        /// Returns the repository rows on success. On any exception it registers a 400
        /// notification, logs an error and returns the variable as it stands: empty if the read
        /// failed, but the fetched rows if only the success log threw.
        /// </summary>
        public override async Task<IEnumerable<object>> ObterDadosGrafico(DadosGraficoRequisicaoDTO dadosGraficoIdLpRequisicao)
        {
            IEnumerable<DadosGraficoIDRetornoDTO> dadosGraficoIDRetornoDTO = Enumerable.Empty<DadosGraficoIDRetornoDTO>();
            try
            {
                var dynamicParameters = new DynamicParameters();
                dynamicParameters.Add("@codigo", dadosGraficoIdLpRequisicao.Codigo);
                // NumBarras and DataInicial are never null here: both get a default when absent.
                dynamicParameters.Add("@numbarras", dadosGraficoIdLpRequisicao.NumBarras.Value);
                // Drops the time of day so the range starts at midnight, e.g. 14:30 on any day
                // becomes 00:00 of that day.
                dynamicParameters.Add("@dataini", new DateTime(dadosGraficoIdLpRequisicao.DataInicial.Value.Year, dadosGraficoIdLpRequisicao.DataInicial.Value.Month, dadosGraficoIdLpRequisicao.DataInicial.Value.Day));
                dynamicParameters.Add("@datafim", MetodosGeral.ObterDataHoraAtual());
                dynamicParameters.Add("@periodo", dadosGraficoIdLpRequisicao.Periodo);
                // The continuity flag is always sent as "A" here, whatever Provento the request
                // carried.
                dynamicParameters.Add("@continuos", "A");

                // The same procedure name goes to the log calls so each log entry names the
                // procedure that ran.
                dadosGraficoIDRetornoDTO = await _iGraficoIntraDayRepositorio.ObterDadosGraficoIntraDay("SP_EVLENOR_INTRADAY_v2", dynamicParameters);
                await GravarLogSucesso(dadosGraficoIdLpRequisicao, "SP_EVLENOR_INTRADAY_v2");

                return dadosGraficoIDRetornoDTO;
            }
            catch (Exception)
            {
                RegistrarNotificacao(MetodosEnum.ObterDescricaoEnum(EnumHttpStatusCodigo.CODIGO_400));
                await GravarLogErro(dadosGraficoIdLpRequisicao, "SP_EVLENOR_INTRADAY_v2");
                return dadosGraficoIDRetornoDTO;
            }

        }
    }
}
