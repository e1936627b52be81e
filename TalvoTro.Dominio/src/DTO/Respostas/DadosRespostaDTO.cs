using TalvoTro.Dominio.Enums;
using TalvoTro.Dominio.MetodosCompartilhados;
using System.Collections.Generic;

namespace TalvoTro.Dominio.DTO.Respostas
{
    /// <summary>
    /// Mensagem can only be set through the constructor.
    /// </summary>
    public class DadosRespostaDTO
    {
        // Armazenar os dados matrizes de resposta
        public bool Sucesso { get; set; }
        public string? Mensagem { get; private set; }

        // Resposta Construtor
        public DadosRespostaDTO(bool sucesso, string mensagem)
        {
            Sucesso = sucesso;
            Mensagem = mensagem;
        }

        // Obter a mensagem para exibir no HTTP Response
        public static string ObterMensagemRespostaPorEnumHttpStatusCodigo(EnumHttpStatusCodigo enumHttpStatusCodigo)
        {
            // Definir as mensagens de retorno para cada HTTP Status Code
            Dictionary<EnumHttpStatusCodigo, string> comportamentosMensagens = new Dictionary<EnumHttpStatusCodigo, string>
            {
                { EnumHttpStatusCodigo.CODIGO_200, EnumHttpStatusCodigo.CODIGO_200.ObterDescricaoEnum() },
                { EnumHttpStatusCodigo.CODIGO_400, EnumHttpStatusCodigo.CODIGO_400.ObterDescricaoEnum() },
                { EnumHttpStatusCodigo.CODIGO_401, EnumHttpStatusCodigo.CODIGO_401.ObterDescricaoEnum() },
                { EnumHttpStatusCodigo.CODIGO_403, EnumHttpStatusCodigo.CODIGO_403.ObterDescricaoEnum() },
                { EnumHttpStatusCodigo.CODIGO_412, EnumHttpStatusCodigo.CODIGO_412.ObterDescricaoEnum() },
                { EnumHttpStatusCodigo.CODIGO_500, EnumHttpStatusCodigo.CODIGO_500.ObterDescricaoEnum() },
                { EnumHttpStatusCodigo.CODIGO_511, EnumHttpStatusCodigo.CODIGO_511.ObterDescricaoEnum() },
            };

            // Obter a mensagem de retorno para o HTTP Status Code
            return comportamentosMensagens[enumHttpStatusCodigo];
        }
    }
}
