/*
 * Declares a contract for collecting notification DTOs, reading them back as a list, and checking
 * whether any were registered.
 */
using System.Collections.Generic;
using TalvoTro.Dominio.DTO.Notificacoes;

namespace TalvoTro.Dominio.Interfaces.Servicos.Notificacoes
{
    public interface INotificacaoServico
    {
        void RegistrarNotificacao(NotificacaoDTO notificacao);
        List<NotificacaoDTO> ObterNotificacoes();
        bool TemNotificacao();
    }
}
