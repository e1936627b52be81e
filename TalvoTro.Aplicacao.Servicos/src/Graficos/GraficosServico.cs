/*
 * Base for chart data services: subclasses validate request parameters and fetch the chart rows,
 * while this class supplies shared checks and logging. The checks read the current request through
 * IHttpContextAccessor: the integrator against configuration, the asset's page number against the
 * user's "Permissoes" claim, and the chart type against a yes/no claim. Each failing check
 * registers a notification and returns false, leaving the caller to stop; the class does not fix
 * an order between them. GravarLogSucesso and GravarLogErro record the caller's IP, the serialized
 * request and the procedure name.
 */
using TalvoTro.Dominio.DTO.Graficos;
using TalvoTro.Dominio.DTO.VariaveisAmbiente;
using TalvoTro.Dominio.Entidade;
using TalvoTro.Dominio.Enums;
using TalvoTro.Dominio.Interfaces.Servicos.Graficos;
using TalvoTro.Dominio.Interfaces.Repositorio.Graficos;
using Microsoft.AspNetCore.Http;
using TalvoTro.Dominio.Interfaces.Servicos.Notificacoes;
using TalvoTro.Dominio.MetodosCompartilhados;
using System.Security.Claims;
using TalvoTro.Dominio.DTO.Permissoes;
using System.Text.Json;
using TalvoTro.Dominio.Interfaces.Servicos.LogDados;
using Dapper;
using TalvoTro.Dominio.DTO.Autenticacao;

namespace TalvoTro.Aplicacao.Servicos.Graficos
{
    public abstract class GraficosServico : BaseServico
    {
        /// <summary>
        /// Supplies the configured integrator name compared in ValidarIntegrador.
        /// </summary>
        protected VariaveisAmbienteConfiguracaoDTO _VariaveisAmbienteConfiguracaoDTO { get; }

        protected readonly IHttpContextAccessor _iHttpContextAccessor;
        protected readonly ILogHistoricoDadosServico _iLogHistoricoDadosServico;
        protected readonly IGraficoAtivoRepositorio _iGraficoAtivoRepositorio;

        public GraficosServico(VariaveisAmbienteConfiguracaoDTO variaveisAmbienteConfiguracaoDTO,
                IHttpContextAccessor iHttpContextAccessor,
                ILogHistoricoDadosServico iLogHistoricoDadosServico,
                INotificacaoServico notificacaoServico,
                IGraficoAtivoRepositorio iGraficoAtivoRepositorio) : base(notificacaoServico)
        {
            _VariaveisAmbienteConfiguracaoDTO = variaveisAmbienteConfiguracaoDTO;
            _iHttpContextAccessor = iHttpContextAccessor;
            _iLogHistoricoDadosServico = iLogHistoricoDadosServico;
            _iGraficoAtivoRepositorio = iGraficoAtivoRepositorio;
        }

        public abstract bool ValidarParametrosGrafico(DadosGraficoRequisicaoDTO dadosGraficoIdLpRequisicao);
        public abstract Task<IEnumerable<object>> ObterDadosGrafico(DadosGraficoRequisicaoDTO dadosGraficoIdLpRequisicao);

        /// <summary>
        /// Same trimmed, case-insensitive comparison as UsuarioServico, but a mismatch also
        /// registers the HTTP 403 description.
        /// </summary>
        public virtual bool ValidarIntegrador(string integrador)
        {
            bool integradorValido = _VariaveisAmbienteConfiguracaoDTO.Integrador.Equals(MetodosGeral.AplicarComandoTrim(integrador), StringComparison.OrdinalIgnoreCase);

            if (integradorValido)
                return integradorValido;

            RegistrarNotificacao(MetodosEnum.ObterDescricaoEnum(EnumHttpStatusCodigo.CODIGO_403));
            return integradorValido;
        }

        /// <summary>
        /// Allows the asset when its Pagbc value from SP_ValidarPermissaoAtivo_API falls inside any
        /// inclusive range of the "Permissoes" claim. With a claim of "1:10, 20:30" and Pagbc 25
        /// the first range fails, the second passes and the loop stops. No asset record, or a claim
        /// with neither ',' nor ':', leaves the result false and registers the 403 description.
        /// </summary>
        public virtual async Task<bool> ValidarPermissaoAtivo(string codigo, string tipoGrafico)
        {
            bool permissaoAtivoValido = false;

            // A missing claim gives null, and the asset is denied without calling the procedure.
            var permissoesUsuarioLogado = _iHttpContextAccessor.HttpContext.User.FindFirst(x => x.Type == "Permissoes")?.Value;

            if (MetodosGeral.CampoPreenchido(permissoesUsuarioLogado))
            {
                var dynamicParameters = new DynamicParameters();
                dynamicParameters.Add("@codigo", codigo);

                var dadosAtivo = await _iGraficoAtivoRepositorio.ObterDadosPermissaoPorCodigo("SP_ValidarPermissaoAtivo_API", dynamicParameters);

                if (dadosAtivo != null)
                {
                    // A comma means several ranges; otherwise a single "ini:fim" pair is tried.
                    // short.Parse accepts the space left after each ", " separator.
                    if (permissoesUsuarioLogado.IndexOf(',') != -1)
                    {
                        foreach (var permissao in permissoesUsuarioLogado.Split(','))
                        {
                            var permissoesArr = permissao?.Split(':')?.Select(x => short.Parse(x))?.ToArray();

                            // Both ends are inclusive, so Pagbc equal to PagIni or PagFim passes.
                            permissaoAtivoValido = dadosAtivo.Pagbc >= permissoesArr[0]  && dadosAtivo.Pagbc <= permissoesArr[1];

                            if (permissaoAtivoValido)
                                break;
                        }
                    }
                    else if (permissoesUsuarioLogado.IndexOf(':') != -1)
                    {
                        var permissoesArr = permissoesUsuarioLogado?.Split(':')?.Select(x => short.Parse(x))?.ToArray();

                        permissaoAtivoValido = dadosAtivo.Pagbc >= permissoesArr[0] && dadosAtivo.Pagbc <= permissoesArr[1];
                    }
                        
                }
                    
            }

            if (permissaoAtivoValido)
                return permissaoAtivoValido;

            RegistrarNotificacao(MetodosEnum.ObterDescricaoEnum(EnumHttpStatusCodigo.CODIGO_403) ?? "");

            return permissaoAtivoValido;
        }

        public virtual bool ValidarPermissaoGrafico(string tipoGrafico)
        {
            // "ID" selects the intra-day permission claim; any other type selects DownloadLP.
            var permissaoGrafico = tipoGrafico.Equals("ID", StringComparison.OrdinalIgnoreCase) ? "PermissaoDownloadDeSIDs" : "DownloadLP";
            // The claim must equal "SIM", ignoring case; an absent claim counts as not allowed.
            var permissaoGraficoValido = _iHttpContextAccessor.HttpContext.User.FindFirst(x => x.Type == permissaoGrafico)?.Value?.Equals("SIM", StringComparison.OrdinalIgnoreCase) == true;

            if (permissaoGraficoValido)
                return permissaoGraficoValido;

            // The message follows the same "ID" test as the claim choice above.
            var mensagemGrafico = tipoGrafico.Equals("ID", StringComparison.OrdinalIgnoreCase) ? "Gráfico intra day indisponível para o ativo solicitado" : "Gráfico longo prazo indisponível para o ativo solicitado";

            RegistrarNotificacao(mensagemGrafico);

            return permissaoGraficoValido;
        }

        /// <summary>
        /// Writes a success entry with the client IP (null when the connection has none), the
        /// procedure name and the request serialized with the shared JSON options; it differs from
        /// GravarLogErro only in the action recorded.
        /// </summary>
        protected virtual async Task GravarLogSucesso(DadosGraficoRequisicaoDTO dadosGraficoIdLpRequisicao, string nomeProcedure)
        {
            var dadosLog = new LogHistoricoDados()
            {
                IpUsuario = _iHttpContextAccessor.HttpContext.Connection.RemoteIpAddress?.ToString(),
                Acao = MetodosEnum.ObterDescricaoEnum(EnumAcoes.EXECUCAO_PROCEDURE_SUCESSO),
                Descricao = _iLogHistoricoDadosServico.ObterAcaoSistema(EnumAcoes.EXECUCAO_PROCEDURE_SUCESSO),
                ComponenteAfetado = nomeProcedure,
                Parametros = JsonSerializer.Serialize(dadosGraficoIdLpRequisicao, MetodosGeral.ObterConfiguracaoJson()),
                DataCriacao = MetodosGeral.ObterDataHoraAtual()
            };

            await _iLogHistoricoDadosServico.GravarLog(dadosLog);
        }

        /// <summary>
        /// Same entry as GravarLogSucesso, but tagged with EXECUCAO_PROCEDURE_ERRO.
        /// </summary>
        protected virtual async Task GravarLogErro(DadosGraficoRequisicaoDTO dadosGraficoIdLpRequisicao, string nomeProcedure)
        {
            var dadosLog = new LogHistoricoDados()
            {
                IpUsuario = _iHttpContextAccessor.HttpContext.Connection.RemoteIpAddress?.ToString(),
                Acao = MetodosEnum.ObterDescricaoEnum(EnumAcoes.EXECUCAO_PROCEDURE_ERRO),
                Descricao = _iLogHistoricoDadosServico.ObterAcaoSistema(EnumAcoes.EXECUCAO_PROCEDURE_ERRO),
                ComponenteAfetado = nomeProcedure,
                Parametros = JsonSerializer.Serialize(dadosGraficoIdLpRequisicao, MetodosGeral.ObterConfiguracaoJson()),
                DataCriacao = MetodosGeral.ObterDataHoraAtual()
            };

            await _iLogHistoricoDadosServico.GravarLog(dadosLog);
        }
    }
}
