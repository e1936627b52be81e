/*
 * Registers the repository and service implementations in the dependency injection container and
 * binds environment settings to VariaveisAmbienteConfiguracaoDTO. RegistrarServicos maps each
 * interface to its implementation with a scoped lifetime. RegistrarVariaveisAmbiente first checks
 * that the settings exist, then copies them into the options object and exposes that object as a
 * singleton, which the JWT bearer events in ContainerSwagger resolve per request.
 */
using TalvoTro.Aplicacao.Fabrica;
using TalvoTro.Aplicacao.Servicos.Autenticacao;
using TalvoTro.Aplicacao.Servicos.Graficos;
using TalvoTro.Aplicacao.Servicos.LogDados;
using TalvoTro.Aplicacao.Servicos.Notificacoes;
using TalvoTro.Dados.Repositorios;
using TalvoTro.Dados.Repositorios.Autenticacao;
using TalvoTro.Dados.Repositorios.Graficos;
using TalvoTro.Dados.Repositorios.LogDados;
using TalvoTro.Dominio.DTO.VariaveisAmbiente;
using TalvoTro.Dominio.Interfaces.Repositorio;
using TalvoTro.Dominio.Interfaces.Repositorio.Autenticacao;
using TalvoTro.Dominio.Interfaces.Repositorio.Graficos;
using TalvoTro.Dominio.Interfaces.Repositorio.LogDados;
using TalvoTro.Dominio.Interfaces.Servicos.Autenticacao;
using TalvoTro.Dominio.Interfaces.Servicos.Graficos;
using TalvoTro.Dominio.Interfaces.Servicos.LogDados;
using TalvoTro.Dominio.Interfaces.Servicos.Notificacoes;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using System.Text.Json;

namespace TalvoTro.InfraEstrutura.Dependencias;

public static class ContainerPersistencia
{
    public static void RegistrarServicos(this IServiceCollection services)
    {
        // The typeof(...<>) entries are open generic registrations: asking for
        // IBdBolsasRepositorio<X> resolves BdBolsasRepositorio<X> for any X, so no per-entity
        // registration is needed; everything here is scoped, one instance per request scope.
        services
            .AddScoped(typeof(IBdBolsasRepositorio<>), typeof(BdBolsasRepositorio<>))
            .AddScoped(typeof(IEcUsersRepositorio<>), typeof(EcUsersRepositorio<>))
            .AddScoped(typeof(IEgScotRepositorio<>), typeof(EgScotRepositorio<>))
            .AddScoped<IGraficoAtivoRepositorio, GraficoAtivoRepositorio>()
            .AddScoped<ILogHistoricoDadosRepositorio, LogHistoricoDadosRepositorio>()
            .AddScoped<IUsuarioTokenRepositorio, UsuarioTokenRepositorio>()
            .AddScoped<IGraficoLongoPrazoRepositorio, GraficoLongoPrazoRepositorio>()
            .AddScoped<IGraficoIntraDayRepositorio, GraficoIntraDayRepositorio>()
            .AddScoped<IGraficoFabricaServico, GraficoFabricaServico>()
            .AddScoped<IUsuarioRepositorio, UsuarioRepositorio>()
            .AddScoped<IUsuarioTokenServico, UsuarioTokenServico>()
            .AddScoped<IGraficoLongoPrazoServico, GraficoLongoPrazoServico>()
            .AddScoped<IGraficoIntraDayServico, GraficoIntraDayServico>()
            .AddScoped<ILogHistoricoDadosServico, LogHistoricoDadosServico>()
            .AddScoped<INotificacaoServico, NotificacaoServico>()
            .AddScoped<IUsuarioServico, UsuarioServico>()
            .AddScoped<ITokenServico, TokenServico>();
    }

    /// <summary>
    ///  Método responsável por carregar as informações de acessos aos repositorios
    /// </summary>
    /// <param name="services"></param> Propriedade da Startup.cs que obtem as informações de acesso
    /// <param name="configuration"></param> Propriedade do Adicionar as váriaveis de ambiente
    public static void RegistrarVariaveisAmbiente(this IServiceCollection services, IConfiguration configuration)
    {
        // When CarregarVariaveisAmbiente returns false, startup stops here with an
        // ApplicationException, so the host never runs without its settings.
        if (!VariaveisAmbienteConfiguracaoDTO.CarregarVariaveisAmbiente(configuration))
        {
            throw new ApplicationException("API interrompida. Erro: Váriaveis de ambiente ausentes.");
        }

        Dictionary<string, string> dataEnvironment = configuration.ObterVariaveisAmbiente();

        // The Configure delegate does not run now but when
        // IOptions<VariaveisAmbienteConfiguracaoDTO>.Value is first read, so a missing key
        // (KeyNotFoundException from the dictionary indexer) or malformed token JSON surfaces at
        // that first resolution.
        services.Configure<VariaveisAmbienteConfiguracaoDTO>(opt =>
        {
            opt.StringConexãoBdEcUsers = dataEnvironment["Quarara_dbEcUsers"];
            opt.StringConexãoBdBolsas = dataEnvironment["Quarara_dbBdBolsas"];
            opt.StringConexãoBdEgscot = dataEnvironment["Quarara_dbEgscot"];
            // Origins are split on commas without trimming: "a,b" yields two entries, while "a, b"
            // keeps the leading space in " b".
            opt.ArrQuararaCORS = dataEnvironment["Quarara_cors"].Split(",");
            opt.DadosConfiguracaoTokenDTO = JsonSerializer.Deserialize<DadosConfiguracaoTokenDTO>(dataEnvironment["Quarara_token"]);
            opt.Integrador = dataEnvironment["Quarara_integrador"];
            // Any text that is not an integer falls back to 180: "60" gives 60, while "abc" or ""
            // gives 180.
            opt.LimiteTempoConexaoBancoDados = int.TryParse(dataEnvironment["Quarara_limiteTempoConexaoBancoDados"], out var limite) ? limite : 180;
            opt.Ambiente = dataEnvironment["Quarara_ambiente"];
        });

        // Exposes the bound DTO itself so consumers can inject VariaveisAmbienteConfiguracaoDTO
        // without IOptions; every consumer shares this one instance.
        services.AddSingleton(resolver => resolver.GetRequiredService<IOptions<VariaveisAmbienteConfiguracaoDTO>>().Value);
    }
}
