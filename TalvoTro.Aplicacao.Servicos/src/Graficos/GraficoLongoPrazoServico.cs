/*
 * Validates long-term chart requests and reads their rows from the long-term repository. Unlike
 * the intraday path, an indexation type is mandatory here and the request's Provento is forwarded
 * to the procedure as the continuity flag. Validation failures register a 412 notification and
 * return false. Read failures register a 400 notification, log an error and return the current
 * result instead of throwing, so callers must check notifications.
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
    public sealed class GraficoLongoPrazoServico : GraficosServico, IGraficoLongoPrazoServico
    {
        private readonly IGraficoLongoPrazoRepositorio _iGraficoLongoPrazoRepositorio;
      
        public GraficoLongoPrazoServico(VariaveisAmbienteConfiguracaoDTO variaveisAmbienteConfiguracaoDTO,
                                        IHttpContextAccessor iHttpContextAccessor,        
                                        ILogHistoricoDadosServico iLogHistoricoDadosServico,
                                        IGraficoLongoPrazoRepositorio iGraficoLongoPrazoRepositorio,
                                        INotificacaoServico iNotificacaoServico,
                                        IGraficoAtivoRepositorio iGraficoAtivoRepositorio)
                                        : base(variaveisAmbienteConfiguracaoDTO,
                                               iHttpContextAccessor,                                               
                                               iLogHistoricoDadosServico,
                                               iNotificacaoServico,
                                               iGraficoAtivoRepositorio) => _iGraficoLongoPrazoRepositorio = iGraficoLongoPrazoRepositorio;

        /// <summary>
        /// Accepts exactly two shapes: type 0 with no indexer code, or type 1 to 3 with a code;
        /// both also need a valid period, provento and bar count. Example: Indexacaotipo 2 with an
        /// empty IndexadorCodigo skips both true branches and returns false with a notification.
        /// </summary>
        public override bool ValidarParametrosGrafico(DadosGraficoRequisicaoDTO dadosGraficoIdLpRequisicao)
        {
            // The period must be one of the literal codes "D", "S" or "M"; numeric minute periods
            // are rejected, so requests are not interchangeable with the intraday service.
            bool ehValidoPeriodo = new string[] { "D", "S", "M" }.Any(valor => valor == dadosGraficoIdLpRequisicao.Periodo);

            // A null NumBarras makes the lifted comparisons false, so this check fails; a count
            // above 50000 fails too.
            bool ehValidoProvento = new string[] { "A", "GD", "VN" }.Any(valor => valor == dadosGraficoIdLpRequisicao.Provento)
                                && dadosGraficoIdLpRequisicao.NumBarras >= ConstantesGrafico.GRAFICO_MIN_NUMBARRAS && dadosGraficoIdLpRequisicao.NumBarras <= 50000;

            // Type 0 is not in this set; it is accepted only through the branch below, which still
            // requires a valid period, provento and bar count.
            bool ehValidoIndexacao = new int[] { 1, 2, 3 }.Any(valor => valor == dadosGraficoIdLpRequisicao.Indexacaotipo);

            // A missing indexation type is rejected at once, whatever the other checks found.
            if (dadosGraficoIdLpRequisicao.Indexacaotipo is null)
            {
                RegistrarNotificacao(MetodosEnum.ObterDescricaoEnum(EnumHttpStatusCodigo.CODIGO_412));
                return false;
            }
            else if (dadosGraficoIdLpRequisicao.Indexacaotipo.Value.Equals(0) && MetodosGeral.CampoVazioOuNulo(dadosGraficoIdLpRequisicao.IndexadorCodigo)
                     && ehValidoPeriodo && ehValidoProvento)
            {
                return true;
            }
            else if (ehValidoPeriodo && ehValidoProvento && ehValidoIndexacao && MetodosGeral.CampoPreenchido(dadosGraficoIdLpRequisicao.IndexadorCodigo))
            {
                return true;
            }

            // Also reached for type 0 with a code supplied or with invalid parameters.
            RegistrarNotificacao(MetodosEnum.ObterDescricaoEnum(EnumHttpStatusCodigo.CODIGO_412));
            return false;
        }

        /// <summary>
        /// On success it logs success and returns the repository rows. Any exception registers a
        /// 400 notification, logs an error and returns the variable as it stands, which still holds
        /// the rows if only the success log threw.
        /// </summary>
        public override async Task<IEnumerable<object>> ObterDadosGrafico(DadosGraficoRequisicaoDTO dadosGraficoIdLpRequisicao)
        {
            IEnumerable<DadosGraficoLPRetornoDTO> dadosGraficoRetorno = Enumerable.Empty<DadosGraficoLPRetornoDTO>();
            try
            {
                var dynamicParameters = new DynamicParameters();
                dynamicParameters.Add("@codigo", dadosGraficoIdLpRequisicao.Codigo);
                // NumBarras and DataInicial are never null here: both get a default when absent.
                dynamicParameters.Add("@numbarras", dadosGraficoIdLpRequisicao.NumBarras.Value);
                // Drops the time of day so the range starts at 00:00 of the requested date.
                dynamicParameters.Add("@dataini", new DateTime(dadosGraficoIdLpRequisicao.DataInicial.Value.Year, dadosGraficoIdLpRequisicao.DataInicial.Value.Month, dadosGraficoIdLpRequisicao.DataInicial.Value.Day));
                dynamicParameters.Add("@datafim", MetodosGeral.ObterDataHoraAtual());
                dynamicParameters.Add("@periodo", dadosGraficoIdLpRequisicao.Periodo);
                // Here the continuity flag carries the request's Provento, so the validated "A",
                // "GD" or "VN" reaches the procedure.
                dynamicParameters.Add("@continuos", dadosGraficoIdLpRequisicao.Provento);

                dadosGraficoRetorno = await _iGraficoLongoPrazoRepositorio.ObterDadosGraficoLongoPrazo("SP_EVLENOR_DIARIO_v2", dynamicParameters);
                await GravarLogSucesso(dadosGraficoIdLpRequisicao, "SP_EVLENOR_DIARIO_v2");

                return dadosGraficoRetorno;
            }
            catch (Exception)
            {
                RegistrarNotificacao(MetodosEnum.ObterDescricaoEnum(EnumHttpStatusCodigo.CODIGO_400));
                await GravarLogErro(dadosGraficoIdLpRequisicao, "SP_EVLENOR_DIARIO_v2");
                return dadosGraficoRetorno;
            }

        }
    }
}
