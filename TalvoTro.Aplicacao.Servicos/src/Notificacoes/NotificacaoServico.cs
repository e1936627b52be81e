/*
 * Collects notifications in a list that callers can read back or test for emptiness;
 * ObterNotificacoes returns the list itself, so changes made through it affect later calls.
 */
using TalvoTro.Dominio.DTO.Notificacoes;
using TalvoTro.Dominio.Interfaces.Servicos.Notificacoes;

namespace TalvoTro.Aplicacao.Servicos.Notificacoes
{
    public class NotificacaoServico : INotificacaoServico
    {
        private List<NotificacaoDTO> _notificacoes;

        public NotificacaoServico()
        {
            _notificacoes = [];
        }

        public void RegistrarNotificacao(NotificacaoDTO notificacao)
        {
            _notificacoes.Add(notificacao);
        }

        public List<NotificacaoDTO> ObterNotificacoes()
        {
            return _notificacoes;
        }

        public bool TemNotificacao()
        {
            return _notificacoes?.Count() > 0;
        }
    }
}
