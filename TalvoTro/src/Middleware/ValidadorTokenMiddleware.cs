/*
 * Guards each endpoint not marked AllowAnonymous by checking the Authorization token before the
 * request continues. The incoming token is decrypted with the configured key, parsed and
 * validated, then the token stored for the same Id and UserNum is loaded, decrypted and parsed so
 * both can be compared. Only when every check passes is a success entry logged and the rest of the
 * pipeline invoked; each failure logs an error entry and writes a 401 or 500 JSON body itself,
 * ending the request.
 */
using TalvoTro.Dominio.DTO.Autenticacao;
using TalvoTro.Dominio.DTO.Respostas;
using TalvoTro.Dominio.DTO.VariaveisAmbiente;
using TalvoTro.Dominio.Entidade;
using TalvoTro.Dominio.Enums;
using TalvoTro.Dominio.Interfaces.Servicos.Autenticacao;
using TalvoTro.Dominio.Interfaces.Servicos.LogDados;
using TalvoTro.Dominio.MetodosCompartilhados;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http.Features;
using System.Text.Json;

namespace TalvoTro.Middleware {
    public sealed class ValidadorTokenMiddleware {
        private readonly RequestDelegate _next;

        /// <summary>
        /// Conventional middleware is created once for the application, so request-scoped services
        /// are not injected here but resolved from RequestServices on each call.
        /// </summary>
        public ValidadorTokenMiddleware(RequestDelegate next) {
            _next = next;
        }

        public async Task InvokeAsync(HttpContext context) {
            var endpoint = context.Features.Get<IEndpointFeature>()?.Endpoint;
            // Endpoints carrying AllowAnonymous metadata, such as AutenticaUsuario, skip every
            // token check; this depends on routing having selected the endpoint before this
            // middleware runs.
            if (endpoint?.Metadata.GetMetadata<IAllowAnonymous>() != null) {
                await _next(context);
                return;
            }

            if (context.Request.Headers.TryGetValue("Authorization", out var authHeader)) {
                var dadosContextoResposta_401 = new DadosContextoRespostaDTO(false, EnumHttpStatusCodigo.CODIGO_401);
                var dadosContextoResposta_500 = new DadosContextoRespostaDTO(false, EnumHttpStatusCodigo.CODIGO_500);

                // The header value is passed to SubstituirString with "Bearer " and an empty
                // replacement, and that result is what gets decrypted below.
                var token = MetodosGeral.SubstituirString(authHeader.ToString(), "Bearer ", "");
                var variaveisAmbienteConfiguracaoDTO = context.RequestServices.GetRequiredService<VariaveisAmbienteConfiguracaoDTO>();

                var tokenServico = context.RequestServices.GetRequiredService<ITokenServico>();
                var logHistoricoDadosServico = context.RequestServices.GetRequiredService<ILogHistoricoDadosServico>();
                var usuarioTokenServico = context.RequestServices.GetRequiredService<IUsuarioTokenServico>();
                // Set just before calling the next middleware so the exception filter below only
                // catches failures of the token checks; exceptions thrown further down the
                // pipeline propagate instead of becoming a 500 here.
                var tokenValidado = false;

                try {
                    // Descriptografa o token
                    token = MetodosToken.DescriptografarToken(token, variaveisAmbienteConfiguracaoDTO.DadosConfiguracaoTokenDTO.Chave);
                    var dadosParametroTokenAPI = tokenServico.ExtrairDadosToken(token);

                    // Valida o token informado
                    var (sucesso, _) = tokenServico.ValidarDadosToken(dadosParametroTokenAPI);
                    if (sucesso) {
                        // Obtem o token do usuário
                        var tokenUsuario = await usuarioTokenServico.ObterTokenAutenticacaoPorChaveComposta(
                            dadosParametroTokenAPI.Id, dadosParametroTokenAPI.UserNum.Value);

                        if (tokenUsuario != null) {
                            // Descriptografa o token
                            tokenUsuario = MetodosToken.DescriptografarToken(tokenUsuario, variaveisAmbienteConfiguracaoDTO.DadosConfiguracaoTokenDTO.Chave);
                            var dadosParametroTokenSalvoBanco = tokenServico.ExtrairDadosToken(tokenUsuario);

                            // Valida os tokens
                            var validarDadosTokens = tokenServico.ValidarDadosTokens(dadosParametroTokenAPI, dadosParametroTokenSalvoBanco);
                            if (validarDadosTokens) {
                                // Grava dados
                                await GravarLogSucesso(context, logHistoricoDadosServico, dadosParametroTokenAPI.UserNum);

                                // Um erro daqui em diante não é do token e segue adiante
                                tokenValidado = true;
                                await _next(context);
                                return;
                            }
                            else {
                                // Grava log de erro
                                await GravarLogErro(context, logHistoricoDadosServico, dadosParametroTokenAPI.UserNum, dadosContextoResposta_401);
                                return;
                            }
                        }
                        else {
                            // Grava log de erro
                            await GravarLogErro(context, logHistoricoDadosServico, dadosParametroTokenAPI.UserNum, dadosContextoResposta_401);
                            return;
                        }
                    }
                    else {
                        // Grava log de erro
                        await GravarLogErro(context, logHistoricoDadosServico, dadosParametroTokenAPI.UserNum, dadosContextoResposta_401);
                        return;
                    }
                }
                catch (Exception) when (!tokenValidado) {
                    // The user number is unknown here, so 0 is logged; the answer is 500 even when
                    // the cause is a malformed or undecryptable token.
                    await GravarLogErro(context, logHistoricoDadosServico, 0, dadosContextoResposta_500);
                    return;
                }
            }
            else {
                // Sem o cabeçalho Authorization a requisição não é autorizada
                await GravarLogErro(context, context.RequestServices.GetRequiredService<ILogHistoricoDadosServico>(), 0,
                    new DadosContextoRespostaDTO(false, EnumHttpStatusCodigo.CODIGO_401));
            }
        }

        /// <summary>
        /// Writes the log entry first and then the response; the request is never passed on, so it
        /// ends with this body. A null userNum is recorded as 0.
        /// </summary>
        private async Task GravarLogErro(HttpContext context, ILogHistoricoDadosServico iLogHistoricoDadosServico, int? userNum,
             DadosContextoRespostaDTO dadosContextoRespostaDTO) {
            // Grava log
            var logHistoricoDados = new LogHistoricoDados {
                IpUsuario = context.Connection.RemoteIpAddress?.ToString(),
                Acao = EnumAcoes.SISTEMA.ObterDescricaoEnum(),
                Descricao = iLogHistoricoDadosServico.ObterAcaoSistema(EnumAcoes.SISTEMA, "O token fornecido para validação está incorreto ou expirado"),
                ComponenteAfetado = "USERSTOKEN",
                Parametros = JsonSerializer.Serialize(new { userNum = userNum.GetValueOrDefault() }, MetodosGeral.ObterConfiguracaoJson()),
                DataCriacao = MetodosGeral.ObterDataHoraAtual()
            };
            await iLogHistoricoDadosServico.GravarLog(logHistoricoDados);

            // Status code and content type are set before the body is written, since headers can
            // no longer change once writing has started.
            context.Response.StatusCode = (int)dadosContextoRespostaDTO.HttpStatusCodigo;
            context.Response.ContentType = dadosContextoRespostaDTO.ContentType;

            await context.Response.WriteAsync(JsonSerializer.Serialize(dadosContextoRespostaDTO.DadosRespostaDTO, MetodosGeral.ObterConfiguracaoJson()));
        }

        /// <summary>
        /// Same log entry as GravarLogErro but with a success description; the response is left
        /// untouched so later middleware and the controller can write it.
        /// </summary>
        private async Task GravarLogSucesso(HttpContext context, ILogHistoricoDadosServico iLogHistoricoDadosServico, int? userNum) {
            // Grava log
            var logHistoricoDados = new LogHistoricoDados {
                IpUsuario = context.Connection.RemoteIpAddress?.ToString(),
                Acao = EnumAcoes.SISTEMA.ObterDescricaoEnum(),
                Descricao = iLogHistoricoDadosServico.ObterAcaoSistema(EnumAcoes.SISTEMA, "O token fornecido foi validado com sucesso"),
                ComponenteAfetado = "USERSTOKEN",
                Parametros = JsonSerializer.Serialize(new { userNum = userNum.GetValueOrDefault() }, MetodosGeral.ObterConfiguracaoJson()),
                DataCriacao = MetodosGeral.ObterDataHoraAtual()
            };
            await iLogHistoricoDadosServico.GravarLog(logHistoricoDados);
        }
    }
}
