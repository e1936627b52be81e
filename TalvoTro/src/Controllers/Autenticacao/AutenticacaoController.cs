/*
 * Exchanges login credentials for an authentication token: the body carries Base64-encoded JSON
 * credentials plus an integrator value, which are decoded, validated, trimmed and handed to the
 * user service and then the token service. Failures inside those services are reported through the
 * notification service shared with BaseController, so each service call is followed by an
 * OperacaoValida check that turns any pending notification into a 400.
 */
using TalvoTro.Dominio.DTO.Autenticacao;
using TalvoTro.Dominio.Enums;
using TalvoTro.Dominio.Interfaces.Servicos.Autenticacao;
using TalvoTro.Dominio.Interfaces.Servicos.Notificacoes;
using TalvoTro.Dominio.MetodosCompartilhados;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using System;
using System.Text.Json;
using System.Threading.Tasks;

namespace TalvoTro.Controllers.Autenticacao {
    public class AutenticacaoController : BaseController {
        private readonly ITokenServico _iTokenServico;
        private readonly IUsuarioServico _iUsuarioServico;

        public AutenticacaoController(ITokenServico iTokenServico, IUsuarioServico iUsuarioServico,
            INotificacaoServico iNotificacaoServico) : base(iNotificacaoServico) {
            _iTokenServico = iTokenServico;
            _iUsuarioServico = iUsuarioServico;
        }

        /// <summary>
        /// Marked AllowAnonymous so ValidadorTokenMiddleware lets it through without an
        /// Authorization header; with the base route this answers POST
        /// Autenticacao/AutenticaUsuario.
        /// </summary>
        [HttpPost("AutenticaUsuario")]
        [AllowAnonymous]
        [ProducesResponseType(200)]
        [ProducesResponseType(400)]
        [ProducesResponseType(412)]
        [ProducesResponseType(500)]
        public async Task<IActionResult> AutenticaUsuario([FromBody] DadosAutenticacaoRequisicaoDTO dadosAcessoRequest) {
            // Stays false until validation succeeds, so the catch block can tell a failure in
            // decoding or validation (500) from a later failure in the user or token services
            // (400).
            var dadosRequisicaoValido = false;

            try {
                // Invalid Base64 or JSON throws here, before validation, and ends in the 500 path;
                // a JSON null deserializes to null and then fails on the next line the same way.
                var dadosAutenticacaoDTO = JsonSerializer.Deserialize<DadosAutenticacaoDTO>(
                    MetodosGeral.TransformarBase64ParaString(dadosAcessoRequest.Credenciais));
                dadosAutenticacaoDTO.Integrador = dadosAcessoRequest.Integrador;

                // Valida os dados de login e senha informados
                dadosRequisicaoValido = _iUsuarioServico.ValidarUsuarioPorLoginSenha(dadosAutenticacaoDTO);
                if (dadosRequisicaoValido) {
                    // Aplica trim no login e na senha
                    dadosAutenticacaoDTO.Login = MetodosGeral.AplicarComandoTrim(dadosAutenticacaoDTO.Login);
                    dadosAutenticacaoDTO.Senha = MetodosGeral.AplicarComandoTrim(dadosAutenticacaoDTO.Senha);

                    // Obtem os dados do usuário para o token
                    var dadosUsuarioParaToken = await _iUsuarioServico.ObterDadosUsuarioParaToken(dadosAutenticacaoDTO);
                    if (OperacaoValida()) {
                        // Gera o token de autenticação e retorna
                        var dadosAutenticacaoRespostaDTO = await _iTokenServico.GerarTokenAutenticacao(dadosUsuarioParaToken);
                        if (OperacaoValida()) {
                            return CustomResponse(EnumHttpStatusCodigo.CODIGO_200, dadosAutenticacaoRespostaDTO, "Token de autenticação gerado com sucesso");
                        }
                        else {
                            return CustomResponse(EnumHttpStatusCodigo.CODIGO_400);
                        }
                    }

                    // Retorna erro
                    return CustomResponse(EnumHttpStatusCodigo.CODIGO_400);
                }
                else {
                    return CustomResponse(EnumHttpStatusCodigo.CODIGO_412);
                }
            }
            catch {
                if (dadosRequisicaoValido) {
                    return CustomResponse(EnumHttpStatusCodigo.CODIGO_400);
                }

                // This notification becomes the message of the 500 response below, because
                // CustomResponse joins pending notifications into the body.
                RegistrarNotificacao("Autenticação de usuário inválidado");
            }

            return CustomResponse(EnumHttpStatusCodigo.CODIGO_500);
        }
    }
}
