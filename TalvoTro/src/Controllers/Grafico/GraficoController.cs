using TalvoTro.Aplicacao.Fabrica;
using TalvoTro.Dominio.DTO.Graficos;
using TalvoTro.Dominio.Enums;
using TalvoTro.Dominio.Interfaces.Servicos.Notificacoes;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;

namespace TalvoTro.Controllers.Grafico {
    [Authorize]
    public class GraficoController : BaseController {
        private readonly IGraficoFabricaServico _iGraficoFabricaServico;

        public GraficoController(IGraficoFabricaServico iGraficoFabricaServico, INotificacaoServico iNotificacaoServico) : base(iNotificacaoServico) {
            _iGraficoFabricaServico = iGraficoFabricaServico;
        }

        /// <summary>
        /// Obtém dados de um gráfico
        /// </summary>
        /// <param name="dadosGraficoIdLpRequisicao">Dados para consulta do gráfico</param>
        /// <returns>Lista de dados do gráfico</returns>
        /// <response code="200">Requisição processada com sucesso</response>
        /// <response code="400">Requisição processada com sucesso, contendo informação de erro</response>
        /// <response code="403">Erro na validação dos dados do Integrador</response>
        /// <response code="412">Erro nas informações da requisição</response>
        /// <response code="500">Erro não tratado da API</response>
        [HttpPost("obterDadosGraficoIdLp")]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(403)]
        [ProducesResponseType(412)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> ObterDadosGraficoIdLp([FromBody] DadosGraficoRequisicaoDTO dadosGraficoIdLpRequisicao) {
            var enumHttpStatusCodigo = EnumHttpStatusCodigo.CODIGO_500;

            // Obtém serviço do gráfico conforme o tipo informado na requisição
            var iGraficoServico = _iGraficoFabricaServico.ObterGraficoServicoPorTipo(dadosGraficoIdLpRequisicao.Tipo);
            if (OperacaoValida()) {
                enumHttpStatusCodigo = await ValidarDadosGraficos(iGraficoServico, dadosGraficoIdLpRequisicao);
                if (enumHttpStatusCodigo.Equals(EnumHttpStatusCodigo.CODIGO_200)) {
                    var dadosGrafico = await iGraficoServico.ObterDadosGrafico(dadosGraficoIdLpRequisicao);
                    if (OperacaoValida()) {
                        return CustomResponse(enumHttpStatusCodigo, dadosGrafico, "Consulta realizada com sucesso");
                    }
                    else {
                        return CustomResponse(EnumHttpStatusCodigo.CODIGO_400);
                    }
                }
            }
            else {
                return CustomResponse(EnumHttpStatusCodigo.CODIGO_412);
            }

            return CustomResponse(enumHttpStatusCodigo);
        }

        private async Task<EnumHttpStatusCodigo> ValidarDadosGraficos(Dominio.Interfaces.Servicos.Graficos.IGraficoServico iGraficoServico,
            DadosGraficoRequisicaoDTO dadosGraficoIdLpRequisicao) {
            // Valida o integrador do gráfico
            var integradorValido = iGraficoServico.ValidarIntegrador(dadosGraficoIdLpRequisicao.Integrador);
            if (!integradorValido) {
                return EnumHttpStatusCodigo.CODIGO_403;
            }

            // Verifica se o gráfico está ativo para o código e o tipo informados
            var temGraficoAtivo = await iGraficoServico.ValidarPermissaoAtivo(
                dadosGraficoIdLpRequisicao.Codigo, dadosGraficoIdLpRequisicao.Tipo);
            if (!temGraficoAtivo) {
                return EnumHttpStatusCodigo.CODIGO_403;
            }

            // Valida se o integrador tem permissão para obter os dados do gráfico informado
            var temPermissaoGrafico = iGraficoServico.ValidarPermissaoGrafico(dadosGraficoIdLpRequisicao.Tipo);
            if (!temPermissaoGrafico) {
                return EnumHttpStatusCodigo.CODIGO_403;
            }

            // Valida os parâmetros do gráfico
            var parametrosGraficoValidos = iGraficoServico.ValidarParametrosGrafico(dadosGraficoIdLpRequisicao);
            if (!parametrosGraficoValidos) {
                return EnumHttpStatusCodigo.CODIGO_412;
            }

            return EnumHttpStatusCodigo.CODIGO_200;
        }
    }
}
