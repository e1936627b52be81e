/*
 * Wraps one message string, fixed at construction because the property has no setter.
 */
namespace TalvoTro.Dominio.DTO.Notificacoes
{
    public class NotificacaoDTO
    {
        // Atributos
        public string Message { get; }

        // Construtor da classe
        public NotificacaoDTO(string message)
        {
            Message = message;
        }
    }
}
