using TalvoTro.Dominio.Enums;
using TalvoTro.Dominio.MetodosCompartilhados;

namespace TalvoTro.Dominio.DTO.Respostas
{
    public class DadosContextoRespostaDTO
    {
        // Armazenar os dados de controle da resposta HTTP
        public EnumHttpStatusCodigo HttpStatusCodigo { get; set; }
        public string? ContentType { get; private set; }

        // Armazenar os dados de resposta serializados no JSON
        public DadosRespostaDTO? DadosRespostaDTO { get; set; }

        // Contexto de resposta HTTP
        public DadosContextoRespostaDTO(bool sucesso, EnumHttpStatusCodigo httpStatusCodigo)
        {
            // Dados de controle
            HttpStatusCodigo = httpStatusCodigo;
            // The message is the status code's Description text, or its enum name when there is
            // none.
            DadosRespostaDTO = new DadosRespostaDTO(sucesso, mensagem: MetodosEnum.ObterDescricaoEnum(HttpStatusCodigo));
            // ContentType is fixed here and can only be set inside the class.
            ContentType = "application/json";
        }
    }
}
