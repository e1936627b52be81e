/*
 * Issues, checks and unpacks the HMAC-SHA256 signed JWTs used for authentication.
 * GerarTokenAutenticacao builds a token from the user's data with the configured key, issuer and
 * audience, encrypts the written string with the same key, stores it through the user-token
 * service and then writes a history log. ValidarTokenAutenticacao checks a token string's
 * signature and lifetime. ExtrairDadosToken reads the claims back into a DTO by position,
 * ValidarDadosToken checks that the required fields are present, and ValidarDadosTokens compares a
 * request's token data with a stored copy field by field. Failures during generation become
 * notifications in the base class and are not thrown.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using TalvoTro.Dominio.DTO.Autenticacao;
using TalvoTro.Dominio.DTO.VariaveisAmbiente;
using TalvoTro.Dominio.Entidade;
using TalvoTro.Dominio.Enums;
using TalvoTro.Dominio.Interfaces.Servicos.Autenticacao;
using TalvoTro.Dominio.Interfaces.Servicos.LogDados;
using TalvoTro.Dominio.Interfaces.Servicos.Notificacoes;
using TalvoTro.Dominio.MetodosCompartilhados;
using Microsoft.AspNetCore.Http;
using Microsoft.IdentityModel.Tokens;

namespace TalvoTro.Aplicacao.Servicos.Autenticacao
{
    public class TokenServico : BaseServico, ITokenServico
    {
        private readonly IUsuarioTokenServico _iUsuarioTokenServico;
        private readonly ILogHistoricoDadosServico _iLogHistoricoDadosServico;
        protected readonly IHttpContextAccessor _iHttpContextAccessor;
        /// <summary>
        /// Holds the token key, issuer and audience; the same key signs the JWT, encrypts its
        /// string form and rebuilds the verification key in ValidarTokenAutenticacao.
        /// </summary>
        private VariaveisAmbienteConfiguracaoDTO _VariaveisAmbienteConfiguracaoDTO { get; }

        public TokenServico(VariaveisAmbienteConfiguracaoDTO variaveisAmbienteConfiguracaoDTO, IUsuarioTokenServico iUsuarioTokenServico,
                            ILogHistoricoDadosServico iLogHistoricoDadosServico, IHttpContextAccessor iHttpContextAccessor,
                            INotificacaoServico iNotificacaoServico) : base(iNotificacaoServico)
        {
            _VariaveisAmbienteConfiguracaoDTO = variaveisAmbienteConfiguracaoDTO;
            _iUsuarioTokenServico = iUsuarioTokenServico;
            _iLogHistoricoDadosServico = iLogHistoricoDadosServico;
            _iHttpContextAccessor = iHttpContextAccessor;
        }

        #region Métodos Privados

        /// <summary>
        /// Método privado responsável por gravar informações da criação de autenticação de token
        /// </summary>
        /// <param name="dadosAutenticacaoTokenDTO">Dados do usuário da autenticação token que será utilizado como parâmetro para o serviço de log</param>
        private async Task GravarLogToken(DadosParametrosTokenDTO dadosAutenticacaoTokenDTO)
        {
            // Needs an active HTTP request, since HttpContext is dereferenced directly; the IP
            // stays null when the connection has no remote address. Parameters wraps the DTO in an
            // anonymous object, so the JSON holds a single dadosAutenticacaoTokenDTO property
            // containing all of its fields.
            LogHistoricoDados logHistoricoDados = new LogHistoricoDados
            {
                IpUsuario = _iHttpContextAccessor.HttpContext.Connection.RemoteIpAddress?.ToString(),
                Acao = EnumAcoes.SISTEMA.ObterDescricaoEnum(),
                Descricao = _iLogHistoricoDadosServico.ObterAcaoSistema(EnumAcoes.SISTEMA, string.Format("O usuário {0} de código userNum {1} solicitou a geração de um novo token as {2}, cujo seu novo ID é o {3}", dadosAutenticacaoTokenDTO.Nome, dadosAutenticacaoTokenDTO.UserNum, MetodosGeral.FormatarDateTimeParaString(MetodosGeral.ObterDataHoraAtual()), dadosAutenticacaoTokenDTO.Id, _VariaveisAmbienteConfiguracaoDTO.Ambiente)),
                ComponenteAfetado = "USERSTOKEN",
                Parametros = System.Text.Json.JsonSerializer.Serialize(new { dadosAutenticacaoTokenDTO }, MetodosGeral.ObterConfiguracaoJson()),
                DataCriacao = MetodosGeral.ObterDataHoraAtual()
            };

            await _iLogHistoricoDadosServico.GravarLog(logHistoricoDados);
        }
        #endregion
        #region Métodos Públicos
        public async Task<DadosAutenticacaoRespostaDTO> GerarTokenAutenticacao(DadosParametrosTokenDTO dadosAutenticacaoTokenDTO)
        {
            // Created before the try so the catch path still has an object to return; after a
            // failure it keeps whatever fields were set before the exception, possibly none.
            DadosAutenticacaoRespostaDTO dadosAutenticacaoRespostaDTO = new ();
            try
            {
                //Identificação da tag handler conforme MS Token
                JwtSecurityTokenHandler tokenHandler = new ();

                //Chave simétrica utilizada na assinatura do token
                byte[] chave = Encoding.ASCII.GetBytes(_VariaveisAmbienteConfiguracaoDTO.DadosConfiguracaoTokenDTO.Chave);

                //Criando configuração de token baseado na MS JSON WEB TOKEN
                SecurityTokenDescriptor securityTokenDescriptor = new()
                {
                    Issuer = _VariaveisAmbienteConfiguracaoDTO.DadosConfiguracaoTokenDTO.Emissor,
                    Audience = _VariaveisAmbienteConfiguracaoDTO.DadosConfiguracaoTokenDTO.Publico,
                    //Informações anexadas no token para utilização em todo o sistema com base nos dados do usuário
                    Subject = new ClaimsIdentity(new[]
                    {
                        new Claim("Id", dadosAutenticacaoTokenDTO.Id),
                        new Claim("UserNum", dadosAutenticacaoTokenDTO.UserNum.ToString()),
                        new Claim("Nome", dadosAutenticacaoTokenDTO.Nome),
                        new Claim("Permissoes", dadosAutenticacaoTokenDTO.PermissoesDetalhada),
                        new Claim("Servidor", dadosAutenticacaoTokenDTO.Servidor.ToString()),
                        new Claim("PermissaoDownloadDeSIDs", dadosAutenticacaoTokenDTO.PermissaoDownloadDeSIDs.ObterDescricaoCampoBooleano()),
                        new Claim("DownloadLP", dadosAutenticacaoTokenDTO.DownloadLP.ObterDescricaoCampoBooleano()),
                        new Claim("DataValidade", dadosAutenticacaoTokenDTO.DataValidade.ToShortDateString()),
                        new Claim("DataGeracaoToken", MetodosGeral.FormatarDateTimeParaString(MetodosGeral.ObterDataHoraAtual())),
                        new Claim("DataExpiracaoToken", MetodosGeral.FormatarDateTimeParaString(dadosAutenticacaoTokenDTO.DataVencimento)),
                    }),
                    //DataVencimento é hora de Brasília; o token vence no instante UTC correspondente
                    Expires = TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(dadosAutenticacaoTokenDTO.DataVencimento.Value, DateTimeKind.Unspecified), TimeZoneInfo.FindSystemTimeZoneById("E. South America Standard Time")),
                    SigningCredentials = new(new SymmetricSecurityKey(chave), SecurityAlgorithms.HmacSha256Signature),
                };

                //Criando token com base nas informações de parametrização para tempo de vida e informações do usuário anexadas
                SecurityToken token = tokenHandler.CreateToken(securityTokenDescriptor);

                //Convertendo Token para String
                string tokenString = tokenHandler.WriteToken(token);

                //Gravando token na DTO de resposta
                dadosAutenticacaoRespostaDTO.Token = MetodosToken.CriptografarToken(tokenString, _VariaveisAmbienteConfiguracaoDTO.DadosConfiguracaoTokenDTO.Chave);

                // This is the user's DataValidade as a short date string, not the token's expiry,
                // which comes from DataVencimento.
                dadosAutenticacaoRespostaDTO.Data_Validade = dadosAutenticacaoTokenDTO.DataValidade.ToShortDateString();

                // The stored value is the encrypted token that is also returned to the caller.
                // Storing comes before logging, so if storing throws, no log is written and the
                // error goes to notifications instead.
                await _iUsuarioTokenServico.GravarTokenAutenticacao(dadosAutenticacaoTokenDTO, dadosAutenticacaoRespostaDTO.Token);
                await GravarLogToken(dadosAutenticacaoTokenDTO);

                //Retorno Token
                return dadosAutenticacaoRespostaDTO;
            }
            catch (Exception excecao)
            {
                // The exception is turned into a notification, so the returned DTO alone does not
                // show that generation failed; callers must check the notifications.
                RegistrarNotificacao(excecao.Message);
            }
            return dadosAutenticacaoRespostaDTO;
        }

        public bool ValidarTokenAutenticacao(string token)
        {
            JwtSecurityTokenHandler tokenHandler = new();

            // ClockSkew of zero makes the expiry exact: a token whose exp is 18:00:00 UTC is
            // rejected from that second on, instead of getting the library's default five-minute
            // grace period.
            TokenValidationParameters tokenValidacao = new()
            {
                //Validando apenas assinatura do token e tempo de vida definido
                ValidateIssuer = false,
                ValidateAudience = false,
                ValidateLifetime = true,
                ValidateIssuerSigningKey = true,
                ClockSkew = TimeSpan.Zero,
                ValidIssuer = _VariaveisAmbienteConfiguracaoDTO.DadosConfiguracaoTokenDTO.Emissor,
                ValidAudience = _VariaveisAmbienteConfiguracaoDTO.DadosConfiguracaoTokenDTO.Publico,
                IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(_VariaveisAmbienteConfiguracaoDTO.DadosConfiguracaoTokenDTO.Chave))
            };

            // Null or empty input returns false without any parsing.
            if (token.CampoVazioOuNulo())
            {
                return false;
            }
            else
            {
                // ValidateToken throws, rather than returning, on a bad signature, an expired
                // token or a malformed string, so false comes only from the empty check or from an
                // identity that is not a ClaimsIdentity; callers must catch those exceptions.
                return tokenHandler.ValidateToken(token, tokenValidacao, out _).Identity is ClaimsIdentity;
            }
        }

        public DadosParametrosTokenDTO ExtrairDadosToken(string token)
        {
            // ReadJwtToken only decodes the token and checks neither its signature nor its expiry,
            // so this call belongs after ValidarTokenAutenticacao. Claims are read by index, in
            // the order GerarTokenAutenticacao adds them, so reordering the claims there shifts
            // every field here.
            List<Claim> informacoesToken = new JwtSecurityTokenHandler().ReadJwtToken(token).Claims.ToList();

            // Indexes 0 to 7 run from Id to DataValidade. DataGeracaoToken and DataExpiracaoToken
            // are not read back, and DataVencimento is left unset.
            DadosParametrosTokenDTO dadosAutenticacaoTokenDTO = new()
            {
                Id = informacoesToken[0]?.Value?.AplicarComandoTrim(),
                UserNum = (informacoesToken[1]?.Value?.AplicarComandoTrim()).ObterValorCampoInteiro(),
                Nome = informacoesToken[2]?.Value?.AplicarComandoTrim(),
                PermissoesDetalhada = informacoesToken[3]?.Value?.AplicarComandoTrim(),
                Servidor = (informacoesToken[4]?.Value?.AplicarComandoTrim()).ObterValorCampoInteiro(),
                PermissaoDownloadDeSIDs = (informacoesToken[5]?.Value?.AplicarComandoTrim()).ObterValorCampoBooleano(),
                DownloadLP = (informacoesToken[6]?.Value?.AplicarComandoTrim()).ObterValorCampoBooleano(),
                DataValidade = (informacoesToken[7]?.Value?.AplicarComandoTrim()).ObterValorCampoDataHora()
            };

            return dadosAutenticacaoTokenDTO;
        }

        public (bool, string) ValidarDadosToken(DadosParametrosTokenDTO dadosAutenticacaoTokenDTO)
        {
            StringBuilder builder = new();

            // The else-if chain reports only the first missing field: with UserNum null and Nome
            // empty, only the Usernum message comes back. Id and DataValidade are not checked
            // here.
            if(!dadosAutenticacaoTokenDTO.UserNum.HasValue) builder.AppendLine("O dado de [Usernum] do token de autenticação fornecido é inválido ou inexistente");
            else if(dadosAutenticacaoTokenDTO.Nome.CampoVazioOuNulo()) builder.AppendLine("O dado de [Nome] do token de autenticação fornecido é inválido ou inexistente");
            else if(dadosAutenticacaoTokenDTO.PermissoesDetalhada.CampoVazioOuNulo()) builder.AppendLine("Os dados de [Permissão] do token de autenticação fornecido é inválido ou inexistente");
            else if(!dadosAutenticacaoTokenDTO.Servidor.HasValue) builder.AppendLine("O dado de [Servidor] do token de autenticação fornecido é inválido ou inexistente");
            else if(!dadosAutenticacaoTokenDTO.PermissaoDownloadDeSIDs.HasValue) builder.AppendLine("O dado de [PermissaoDownloadDeSIDs] do token de autenticação fornecido é inválido ou inexistente");
            else if(!dadosAutenticacaoTokenDTO.DownloadLP.HasValue) builder.AppendLine("O dado de [DownloadLP] do token de autenticação fornecido é inválido ou inexistente");

            // The flag is true when no message was added, so (true, "") means valid, while (false,
            // text) carries one message line.
            return (builder.ToString().CampoVazioOuNulo(), builder.ToString());
        }

        /// <summary>
        /// Returns true only when every field matches. Run ValidarDadosToken on both DTOs first,
        /// because UserNum and Servidor are read with .Value, which throws when they are empty.
        /// </summary>
        public bool ValidarDadosTokens(DadosParametrosTokenDTO tokenAPI, DadosParametrosTokenDTO tokenOriginal)
        {
            bool resultadoAPI = true;
            bool identificador = tokenAPI.Id.Equals(tokenOriginal.Id);
            bool usernum = tokenAPI.UserNum.Value.Equals(tokenOriginal.UserNum.Value);
            // Nome ignores case, so "Ana" and "ANA" match, while Id is compared exactly.
            bool nome = tokenAPI.Nome.Equals(tokenOriginal.Nome, StringComparison.OrdinalIgnoreCase);
            //Testando se as permissões do token original tem a mesma quantidade e se as permissões são as mesmas do token enviado em requisição
            string[] permissoesTokenApi = tokenAPI.PermissoesDetalhada?.Split(',');
            string[] permissoesTokenOriginal = tokenOriginal.PermissoesDetalhada.Split(',');
            // Permissions must match in count and position, compared case-sensitively: "A,B"
            // against "B,A" gives false even though both hold the same items.
            if (permissoesTokenApi.Length < permissoesTokenOriginal.Length)
            {
                resultadoAPI = false;
            }
            else if (permissoesTokenApi.Length > permissoesTokenOriginal.Length)
            {
                resultadoAPI = false;
            }
            else
            {
                // The loop keeps going after a mismatch; resultadoAPI can only change from true to
                // false.
                for (int i = 0; i <= permissoesTokenApi.Length - 1; i++)
                {
                    if (!permissoesTokenApi[i].Equals(permissoesTokenOriginal[i]))
                    {
                        resultadoAPI = false;
                    }
                }
            }

            bool servidor = tokenAPI.Servidor.Value.Equals(tokenOriginal.Servidor.Value);
            // These nullable bools compare by value, and null equals only null.
            bool permitirDownload = tokenAPI.PermissaoDownloadDeSIDs.Equals(tokenOriginal.PermissaoDownloadDeSIDs);
            bool downloadLP = tokenAPI.DownloadLP.Equals(tokenOriginal.DownloadLP);
            // Only the original's DataValidade is checked, and it must not be before today's date.
            bool dataValidade = tokenOriginal.DataValidade.Date >= MetodosGeral.ObterDataHoraAtual().Date;

            return identificador && usernum && nome && resultadoAPI && servidor && permitirDownload && downloadLP && dataValidade;
        }
        #endregion
    }
}
