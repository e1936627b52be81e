/*
 * Picks the chart service that matches a type code, returning one of the two injected
 * implementations through the shared IGraficoServico interface.
 */
using TalvoTro.Aplicacao.Servicos;
using TalvoTro.Dominio.Enums;
using TalvoTro.Dominio.Interfaces.Servicos.Graficos;
using TalvoTro.Dominio.Interfaces.Servicos.Notificacoes;
using TalvoTro.Dominio.MetodosCompartilhados;

namespace TalvoTro.Aplicacao.Fabrica
{
    public class GraficoFabricaServico : BaseServico, IGraficoFabricaServico
    {
        private readonly IGraficoIntraDayServico _iGraficoIntraDayServico;
        private readonly IGraficoLongoPrazoServico _iGraficoLongoPrazoServico;

        public GraficoFabricaServico(IGraficoIntraDayServico iGraficoIntraDayServico, IGraficoLongoPrazoServico iGraficoLongoPrazoServico,
                                     INotificacaoServico iNotificacaoServico) : base(iNotificacaoServico)
        {
            _iGraficoIntraDayServico = iGraficoIntraDayServico;
            _iGraficoLongoPrazoServico = iGraficoLongoPrazoServico;
        }

        public IGraficoServico ObterGraficoServicoPorTipo(string tipoGrafico)
        {
            IGraficoServico graficoServico = null;

            // Matching is exact and case-sensitive: "ID" returns _iGraficoIntraDayServico, "LP"
            // returns _iGraficoLongoPrazoServico, and "id" falls to the default case.
            switch (tipoGrafico)
            {
                case "ID":
                    graficoServico = _iGraficoIntraDayServico;
                    break;

                case "LP":
                    graficoServico = _iGraficoLongoPrazoServico;
                    break;

                // An unknown code registers the 412 description as a notification and returns
                // null, so callers must check for null or the notification before using the
                // result.
                default:
                    RegistrarNotificacao(EnumHttpStatusCodigo.CODIGO_412.ObterDescricaoEnum());
                    break;
            }
            return graficoServico;
        }
    }
}
