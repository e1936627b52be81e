/*
 * Configures the Swagger document and JWT bearer authentication for the API.
 * RegistrarServicoSwagger describes the V1 document and declares a Bearer scheme required by every
 * operation. RegistrarAutenticacaoSwagger makes JWT bearer the default scheme and hooks two
 * events: OnMessageReceived takes the Authorization header, decrypts it with the configured key
 * and hands the result to the handler only when ITokenServico accepts it, and OnChallenge logs the
 * failure and writes a 511 or 401 JSON response. Both events resolve their services from the
 * request scope, so the registrations in ContainerPersistencia must be in place.
 */
using TalvoTro.Dominio.DTO.Respostas;
using TalvoTro.Dominio.DTO.VariaveisAmbiente;
using TalvoTro.Dominio.Entidade;
using TalvoTro.Dominio.Enums;
using TalvoTro.Dominio.Interfaces.Servicos.Autenticacao;
using TalvoTro.Dominio.Interfaces.Servicos.LogDados;
using TalvoTro.Dominio.MetodosCompartilhados;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using Microsoft.IdentityModel.Tokens;
using Microsoft.OpenApi.Models;
using Swashbuckle.AspNetCore.SwaggerGen;
using System.Buffers.Text;
using System.Text;
using System.Text.Json;

namespace TalvoTro.InfraEstrutura.Servicos;

/// <summary>
/// Classe responsável por configurar o serviço Swagger.
/// </summary>
public static class ContainerSwagger
{
    /// <summary>
    /// Adiciona as configurações referente ao Swagger na aplicação.
    /// </summary>
    public static void RegistrarServicoSwagger(this IServiceCollection services) =>
        services.AddSwaggerGen(x =>
        {
            // The document name "V1" becomes part of Swashbuckle's default JSON route,
            // swagger/V1/swagger.json.
            x.SwaggerDoc("V1", new OpenApiInfo()
            {
                Title = "API COTAÇÕES NORTEVALOR",
                Version = "V1",
                Description = "Lista de endpoints disponíveis da API COTAÇÕES NORTEVALOR",
                Contact = new OpenApiContact()
                {
                    Name = "Nortevalor",
                    Email = "admin@nortevalor.example"
                },
                License = new OpenApiLicense()
                {
                    Name = "MIT",
                    Url = new Uri("https://opensource.org/licenses/MIT"),
                }
            });

            // Type ApiKey makes the Swagger UI send the typed text verbatim in the Authorization
            // header, which is why the user must include the "Bearer " prefix.
            x.AddSecurityDefinition("Bearer", new OpenApiSecurityScheme()
            {
                In = ParameterLocation.Header,
                Description = "Insira o token JWT desta maneira: Bearer {seu token}",
                Scheme = "Bearer",
                Name = "Authorization",
                Type = SecuritySchemeType.ApiKey,
                BearerFormat = "JWT"
            });

            // The reference Id must equal the definition name "Bearer"; the empty list means no
            // scopes, and the requirement applies to every operation.
            x.AddSecurityRequirement(new OpenApiSecurityRequirement
            {
                {
                    new OpenApiSecurityScheme
                    {
                        Reference = new OpenApiReference
                        {
                            Type = ReferenceType.SecurityScheme,
                            Id = "Bearer"
                        }
                    },
                    new List<string>()
                }
            });

            // The startup fails if TalvoTro.xml is not in the output folder.
            x.IncludeXmlComments(Path.Combine(AppContext.BaseDirectory, "TalvoTro.xml"), includeControllerXmlComments: false);
        });

    /// <summary>
    /// Autenticação a API.
    /// </summary>
    public static void RegistrarAutenticacaoSwagger(this IServiceCollection services)
    {
        // This reads "Quarara_token" directly from the environment before DI exists; a missing or
        // malformed value fails here at startup.
        DadosConfiguracaoTokenDTO jwtConfig = JsonSerializer.Deserialize<DadosConfiguracaoTokenDTO>(VariaveisAmbienteConfiguracaoExtensao.ObterVarAmbiente("Quarara_token"));

        // Setting both defaults lets [Authorize] without a named scheme authenticate and challenge
        // through JWT bearer.
        services.AddAuthentication(x =>
        {
            x.DefaultAuthenticateScheme = JwtBearerDefaults.AuthenticationScheme;
            x.DefaultChallengeScheme = JwtBearerDefaults.AuthenticationScheme;
        }).AddJwtBearer(options =>
            {
                options.RequireHttpsMetadata = false;
                options.SaveToken = true;

                // Lifetime is checked with zero clock skew, so a token is rejected from the exact
                // second it expires; the signature is checked with the UTF-8 bytes of Chave, while
                // issuer and audience are not validated, so ValidIssuer and ValidAudience are not
                // compared.
                options.TokenValidationParameters = new TokenValidationParameters()
                {
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    ValidateLifetime = true,
                    ValidateIssuerSigningKey = true,
                    ClockSkew = TimeSpan.Zero,
                    ValidIssuer = jwtConfig.Emissor,
                    ValidAudience = jwtConfig.Publico,
                    IssuerSigningKey = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(jwtConfig.Chave))
                };

                options.Events = new JwtBearerEvents
                {
                    // Metodo Chamado em Todas as rotas
                    OnMessageReceived = async context =>
                    {
                        // The endpoint is null when no route matched, in which case the anonymous
                        // check is skipped and the header is processed.
                        Endpoint? endpoint = context.HttpContext.Features.Get<IEndpointFeature>()?.Endpoint;

                        // Verifica se o AllowAnonymous está presente
                        if (endpoint is not null && endpoint.Metadata.GetMetadata<IAllowAnonymous>() is not null)
                        {
                            return;
                        }

                        // Every early return leaves context.Token unset, and the handler then
                        // reads the Authorization header itself, validating the raw value instead
                        // of the decrypted one.
                        if (context.Request.Headers.TryGetValue("Authorization", out StringValues authorization))
                        {
                            VariaveisAmbienteConfiguracaoDTO variaveisAmbienteConfiguracaoDTO = context.HttpContext.RequestServices.GetRequiredService<VariaveisAmbienteConfiguracaoDTO>();
                            ITokenServico tokenServico = context.HttpContext.RequestServices.GetRequiredService<ITokenServico>();

                            string auth = authorization.ToString().SubstituirString("Bearer ", "");

                            if (auth.CampoVazioOuNulo())
                            {
                                return;
                            }

                            // Values that are not valid Base64 skip decryption altogether.
                            bool tokenAutenticacaoValido = Base64.IsValid(auth);
                            if (tokenAutenticacaoValido)
                            {
                                // Any exception from decryption or ValidarTokenAutenticacao is
                                // swallowed, leaving the token unset.
                                try
                                {
                                    string token = auth.DescriptografarToken(variaveisAmbienteConfiguracaoDTO.DadosConfiguracaoTokenDTO.Chave);
                                    if (tokenServico.ValidarTokenAutenticacao(token))
                                    {
                                        // From here the handler validates this decrypted string
                                        // against TokenValidationParameters rather than the header
                                        // text.
                                        context.Token = token;
                                    }
                                }
                                catch
                                {
                                    return;
                                }
                            }
                        }
                        await Task.CompletedTask;
                    },

                    // Método chamado quando o desafio de autenticação falha
                    OnChallenge = async context =>
                    {
                        // A resposta escrita abaixo é a última palavra: o handler não define o status de novo.
                        context.HandleResponse();

                        // The event lambdas are not built by DI, so the log service is taken from
                        // the current request's scope.
                        ILogHistoricoDadosServico logHistoricoDadosServico = context.HttpContext.RequestServices.GetRequiredService<ILogHistoricoDadosServico>();

                        DadosContextoRespostaDTO dadosContextoResposta_401 = new(false, EnumHttpStatusCodigo.CODIGO_401);
                        DadosContextoRespostaDTO dadosContextoResposta_511 = new(false, EnumHttpStatusCodigo.CODIGO_511);

                        // The same log entry is written on both branches below; IpUsuario is null
                        // when the remote address is unknown.
                        LogHistoricoDados logHistoricoDados = new()
                        {
                            IpUsuario = context.HttpContext.Connection.RemoteIpAddress?.ToString(),
                            Acao = EnumAcoes.SISTEMA.ObterDescricaoEnum(),
                            Descricao = logHistoricoDadosServico.ObterAcaoSistema(EnumAcoes.SISTEMA, "O token fornecido para validação está incorreto ou expirado"),
                            ComponenteAfetado = "USERSTOKEN",
                            Parametros = JsonSerializer.Serialize(new { ExceçãoOcorrida = 0 }, MetodosGeral.ObterConfiguracaoJson()),
                            DataCriacao = MetodosGeral.ObterDataHoraAtual()
                        };

                        // With no Authorization header the handler leaves Error null, so that case
                        // falls through to 401; only an Error equal to "invalid_token" or
                        // "missing_token" produces 511.
                        if (context.Error == "invalid_token" || context.Error == "missing_token")
                        {
                            await logHistoricoDadosServico.GravarLog(logHistoricoDados);
                            context.Response.StatusCode = (int)dadosContextoResposta_511.HttpStatusCodigo;
                            context.Response.ContentType = dadosContextoResposta_511.ContentType;
                            await context.Response.WriteAsJsonAsync(dadosContextoResposta_511.DadosRespostaDTO);
                            return;
                        }

                        await logHistoricoDadosServico.GravarLog(logHistoricoDados);
                        context.Response.StatusCode = (int)dadosContextoResposta_401.HttpStatusCodigo;
                        context.Response.ContentType = dadosContextoResposta_401.ContentType;
                        await context.Response.WriteAsJsonAsync(dadosContextoResposta_401.DadosRespostaDTO);
                    }
                };
            });

    }

}
