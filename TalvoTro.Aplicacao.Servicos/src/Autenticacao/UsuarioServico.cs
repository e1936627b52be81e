/*
 * Authenticates a user for chart data access and builds the data that goes into the user's token.
 * ValidarUsuarioPorLoginSenha checks the integrator and that login and password are filled.
 * ObterDadosUsuarioParaToken then sends them to a stored procedure, validates the returned record,
 * and stamps it with a random Id, validity and due dates, and a text form of the permission ranges
 * built by ObterPermissoesUsuario. Failures are reported through RegistrarNotificacao and returned
 * as false or null, so callers read the notifications rather than catch exceptions.
 */
using TalvoTro.Dominio.DTO.Autenticacao;
using TalvoTro.Dominio.DTO.VariaveisAmbiente;
using TalvoTro.Dominio.Interfaces.Repositorio.Autenticacao;
using TalvoTro.Dominio.Interfaces.Servicos.Autenticacao;
using Dapper;
using TalvoTro.Dominio.Interfaces.Servicos.Notificacoes;
using TalvoTro.Dominio.MetodosCompartilhados;
using TalvoTro.Dominio.DTO.Permissoes;
using TalvoTro.Dominio.Enums;

namespace TalvoTro.Aplicacao.Servicos.Autenticacao
{
    public class UsuarioServico : BaseServico, IUsuarioServico
    {
        private readonly IUsuarioRepositorio _iUsuarioRepositorio;
        /// <summary>
        /// Configuration read by ValidarIntegrador for the accepted integrator and by the due-date
        /// calculation for TempoExpiracaoEmDias.
        /// </summary>
        private VariaveisAmbienteConfiguracaoDTO _VariaveisAmbienteConfiguracaoDTO { get; }

        public UsuarioServico(VariaveisAmbienteConfiguracaoDTO variaveisAmbienteConfiguracaoDTO,
                            IUsuarioRepositorio iUsuarioRepositorio,
                            INotificacaoServico iNotificacaoServico) : base(iNotificacaoServico)
        {
            _VariaveisAmbienteConfiguracaoDTO = variaveisAmbienteConfiguracaoDTO;
            _iUsuarioRepositorio = iUsuarioRepositorio;
        }

        /// <summary>
        /// Checks each required field of the record returned by the login procedure. Only a null
        /// record stops early; otherwise each missing field adds its own notification, so a record
        /// lacking both Nome and Servidor yields two messages and false. Permissoes must be
        /// non-null and non-empty because ObterPermissoesUsuario decodes it next.
        /// </summary>
        private bool ValidarDadosUsuarioToken(DadosParametrosTokenDTO dadosAutenticacaoTokenDTO)
        {
            bool dadosValidos = true;

            if (dadosAutenticacaoTokenDTO == null)
            {
                RegistrarNotificacao("Login ou senha incorretos para obter dados para gráficos");
                dadosValidos = false;
                return dadosValidos;
            }

            if (dadosAutenticacaoTokenDTO.UserNum == null)
            {
                RegistrarNotificacao("UserNum inválido ou inexistente");
                dadosValidos = false;
            }

            if (MetodosGeral.CampoVazioOuNulo(dadosAutenticacaoTokenDTO.Nome))
            {
                RegistrarNotificacao("Nome inválido ou inexistente");
                dadosValidos = false;
            }

            if (dadosAutenticacaoTokenDTO.Permissoes == null || dadosAutenticacaoTokenDTO.Permissoes?.Length == 0)
            {
                RegistrarNotificacao("Permissão inválida ou inexistente");
                dadosValidos = false;
            }

            if (dadosAutenticacaoTokenDTO.Servidor == null)
            {
                RegistrarNotificacao("Servidor inválido ou inexistente");
                dadosValidos = false;
            }

            if (dadosAutenticacaoTokenDTO.PermissaoDownloadDeSIDs == null)
            {
                RegistrarNotificacao("Permissão Download Serie Intra Day inválido ou inexistente");
                dadosValidos = false;
            }

            if (dadosAutenticacaoTokenDTO.DownloadLP == null)
            {
                RegistrarNotificacao("Download Longo Prazo inválido ou inexistente");
                dadosValidos = false;
            }

            return dadosValidos;
        }


        private bool ValidarIntegrador(string integrador)
        {
            // Trims the input and ignores case, so " abc " matches a configured "ABC".
            return _VariaveisAmbienteConfiguracaoDTO.Integrador.Equals(MetodosGeral.AplicarComandoTrim(integrador), StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checks only that the integrator matches and that login and password are filled; it does
        /// not look them up. A missing or wrong integrator gives "Integrador não autorizado", while
        /// a valid integrator with an empty login or password falls through to the incorrect-login
        /// message.
        /// </summary>
        public bool ValidarUsuarioPorLoginSenha(DadosAutenticacaoDTO dadosAutenticacaoDTO)
        {
            if (MetodosGeral.CampoPreenchido(dadosAutenticacaoDTO.Integrador) && ValidarIntegrador(dadosAutenticacaoDTO.Integrador))
            {
                if (MetodosGeral.CampoPreenchido(dadosAutenticacaoDTO.Login) &&
                    MetodosGeral.CampoPreenchido(dadosAutenticacaoDTO.Senha))
                    return true;
            }
            else
            {
                RegistrarNotificacao("Integrador não autorizado");
                return false;
            }

            RegistrarNotificacao("Login ou senha incorretos para obter dados para gráficos");
            return false;
        }

        public async Task<DadosParametrosTokenDTO> ObterDadosUsuarioParaToken(DadosAutenticacaoDTO dadosAutenticacaoDTO)
        {
            try
            {
                var dynamicParameters = new DynamicParameters();
                dynamicParameters.Add("@login", dadosAutenticacaoDTO.Login);
                dynamicParameters.Add("@senha", dadosAutenticacaoDTO.Senha);

                // A null result fails ValidarDadosUsuarioToken, is reported as an incorrect login,
                // and makes this method return null.
                var dadosAutenticacaoTokenDTO = await _iUsuarioRepositorio.ObterDadosAutenticacaoTokenPorProcedure("sp_checaLoginSenha_teste", dynamicParameters);

                if (ValidarDadosUsuarioToken(dadosAutenticacaoTokenDTO))
                {
                    dadosAutenticacaoTokenDTO.Id = MetodosGeral.GerarIdAleatorio();
                    dadosAutenticacaoTokenDTO.Nome = dadosAutenticacaoTokenDTO.Nome?.AplicarComandoTrim();
                    // The validity date is today at 23:59:59. The due date is midnight of today
                    // plus TempoExpiracaoEmDias, both in Brasília time, so with 1 day a login at
                    // 10:00 gets tomorrow 00:00 there; TokenServico turns it into the UTC instant.
                    dadosAutenticacaoTokenDTO.DataValidade = MetodosGeral.ObterDataHoraPersonalizado(DateOnly.FromDateTime(MetodosGeral.ObterDataHoraAtual()), new TimeSpan(23, 59, 59));
                    dadosAutenticacaoTokenDTO.DataVencimento = MetodosGeral.ObterDataHoraPersonalizado(DateOnly.FromDateTime(MetodosGeral.ObterDataHoraAtual().AddDays(_VariaveisAmbienteConfiguracaoDTO.DadosConfiguracaoTokenDTO.TempoExpiracaoEmDias)), new TimeSpan(00, 00, 00));
                    // Needs Permissoes non-empty, which the validation just ensured.
                    dadosAutenticacaoTokenDTO.PermissoesDetalhada = ObterPermissoesUsuario(dadosAutenticacaoTokenDTO.Permissoes);

                    return dadosAutenticacaoTokenDTO;
                }

                return null;
            }
            catch(Exception)
            {
                // Any exception from the procedure call or the permission decoding becomes the
                // HTTP 500 description plus a null result, which callers can tell from a
                // validation failure only by the message.
                RegistrarNotificacao(MetodosEnum.ObterDescricaoEnum(EnumHttpStatusCodigo.CODIGO_500));
                return null;
            }
        }

        /// <summary>
        /// Marshals the bytes into a TLstPermissoes structure, reads its first NPerm entries and
        /// joins each page range as "PagIni:PagFim" with ", ". For NPerm 2 with ranges 1-10 and
        /// 20-30 the result is "1:10, 20:30"; NPerm 0 gives an empty string.
        /// GraficosServico.ValidarPermissaoAtivo parses a claim of this shape.
        /// </summary>
        public string ObterPermissoesUsuario(byte[] arrPermissoes)
        {
            TLstPermissoes permissoes = MetodosGeral.ByteArrayToStructure<TLstPermissoes>(arrPermissoes);

            var listaPermissoesUsuario = new List<DadosPermissaoDTO>();

            for (int i = 0; i < permissoes.NPerm; i++)
            {
                var permissao = permissoes.Permissoes[i];

                DadosPermissaoDTO dadosPermissaoDTO = new DadosPermissaoDTO()
                {
                    PagIni = permissao.PagIni,
                    PagFim = permissao.PagFim
                };

                listaPermissoesUsuario.Add(dadosPermissaoDTO);
            }

            return string.Join(", ", listaPermissoesUsuario.Select(x => $"{x.PagIni}:{x.PagFim}"));
        }
    }
}
