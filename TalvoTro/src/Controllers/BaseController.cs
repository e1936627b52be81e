/*
 * Common base for the API controllers. It fixes JSON output, the CORS policy and a route built
 * from the controller name, and wraps the notification service whose pending notifications decide
 * whether an operation is valid and what an error response says.
 */
using TalvoTro.Dominio.DTO.Notificacoes;
using TalvoTro.Dominio.DTO.Respostas;
using TalvoTro.Dominio.Enums;
using TalvoTro.Dominio.Interfaces.Servicos.Notificacoes;
using TalvoTro.Dominio.MetodosCompartilhados;
using Microsoft.AspNetCore.Cors;
using Microsoft.AspNetCore.Mvc;

namespace TalvoTro.Controllers {
    [EnableCors("QuararaCORS")]
    [Produces("application/json")]
    [ApiController]
    [Route("[controller]")]
    public abstract class BaseController : ControllerBase {
        private readonly INotificacaoServico _iNotificacaoServico;

        public BaseController(INotificacaoServico iNotificacaoServico) {
            _iNotificacaoServico = iNotificacaoServico;
        }

        protected void RegistrarNotificacao(string mensagem) => _iNotificacaoServico.RegistrarNotificacao(new NotificacaoDTO(mensagem));

        protected bool OperacaoValida() => !_iNotificacaoServico.TemNotificacao();

        /// <summary>
        /// A success envelope with data is built only when no notification is pending and the code
        /// is 200; otherwise a DadosRespostaDTO with success false is sent under the given code, so
        /// a 200 with notifications still gets a failure body.
        /// </summary>
        protected IActionResult CustomResponse(EnumHttpStatusCodigo enumHttpStatusCodigo = EnumHttpStatusCodigo.CODIGO_200, object result = null, string mensagemResposta = "") {
            if (OperacaoValida() && enumHttpStatusCodigo.Equals(EnumHttpStatusCodigo.CODIGO_200)) {
                return StatusCode((int)enumHttpStatusCodigo, new {
                    sucesso = true,
                    data = result,
                    mensagem = mensagemResposta
                });
            }

            // Message precedence: all notification messages joined with ", ", then the caller's
            // non-empty message, then the default text for the code; e.g.
            // CustomResponse(CODIGO_412) with nothing pending gets the default text for 412.
            mensagemResposta = _iNotificacaoServico.TemNotificacao()
                ? string.Join(", ", _iNotificacaoServico.ObterNotificacoes()
                    .Select(n => n.Message))
                : MetodosGeral.CampoPreenchido(mensagemResposta)
                    ? mensagemResposta
                    : DadosRespostaDTO.ObterMensagemRespostaPorEnumHttpStatusCodigo(enumHttpStatusCodigo);

            return StatusCode((int)enumHttpStatusCodigo, new DadosRespostaDTO(false, mensagemResposta));
        }
    }
}
