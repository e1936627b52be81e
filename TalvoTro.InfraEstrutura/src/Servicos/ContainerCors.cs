using TalvoTro.Dominio.DTO.VariaveisAmbiente;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;

namespace TalvoTro.InfraEstrutura.Servicos;

/// <summary>
/// Classe responsável por configurar o serviço CORS.
/// </summary>
public static class ContainerCors
{
    /// <summary>
    /// Adiciona as configurações referente ao CORS na aplicação.
    /// </summary>
    public static void RegistrarServicoCORS(this IServiceCollection services, IConfiguration configuration)
    {
        // The origin list is read from configuration once, at registration, so a change to it
        // takes effect only after a restart.
        string[] origins = configuration.ObterVarAmbienteParaArrString("APIQuarara_Settings:corsSettings");
        services.AddCors(options =>
            options.AddPolicy("QuararaCORS",
            builder =>
            {
                // The policy only applies where it is enabled by the name "QuararaCORS"; these
                // four methods are the only ones allowed, and any header is accepted.
                builder.WithOrigins(origins)
                .WithMethods(new[] { "GET", "POST", "PUT", "DELETE" })
                .AllowAnyHeader();
            }));

    }
}
