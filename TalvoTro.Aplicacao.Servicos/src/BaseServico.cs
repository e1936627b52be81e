/*
 * Gives derived services one way to report a failure message: each call wraps the text in a
 * notification object and hands it to the injected notification service.
 */
using TalvoTro.Dominio.DTO.Notificacoes;
using TalvoTro.Dominio.Interfaces.Servicos.Notificacoes;

namespace TalvoTro.Aplicacao.Servicos
{
    public abstract class BaseServico
    {
        private readonly INotificacaoServico _iNotificacaoServico;

        protected BaseServico(INotificacaoServico iNotificacaoServico)
        {
             _iNotificacaoServico = iNotificacaoServico;
        }

        protected void RegistrarNotificacao(string mensagem)
        {
            _iNotificacaoServico.RegistrarNotificacao(new NotificacaoDTO(mensagem));
        }


    }
}
