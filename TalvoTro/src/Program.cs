/*
 * Configures and starts the web host: registers controllers, Swagger and the services and settings
 * from the Container helpers, then builds the pipeline with HTTPS redirection, CORS,
 * authentication, authorization, controller endpoints and the token validation middleware; the
 * Swagger UI is exposed only in the Development environment.
 */
using TalvoTro.InfraEstrutura.Dependencias;
using TalvoTro.InfraEstrutura.Servicos;
using TalvoTro.Middleware;

internal class Program {
    private static void Main(string[] args) {
        var builder = WebApplication.CreateBuilder(args);

        builder.Services.AddControllers();
        builder.Services.AddEndpointsApiExplorer();

        ContainerSwagger.RegistrarServicoSwagger(builder.Services);
        ContainerPersistencia.RegistrarServicos(builder.Services);
        ContainerPersistencia.RegistrarVariaveisAmbiente(builder.Services, builder.Configuration);
        ContainerCors.RegistrarServicoCORS(builder.Services, builder.Configuration);
        ContainerSwagger.RegistrarAutenticacaoSwagger(builder.Services);

        builder.Services.AddHttpContextAccessor();

        var app = builder.Build();

        if (app.Environment.IsDevelopment()) {
            app.UseSwagger();
            app.UseSwaggerUI(c => {
                c.SwaggerEndpoint("/swagger/V1/swagger.json", "V1");
            });
        }

        app.UseHttpsRedirection();
        // The policy name must match the EnableCors attribute on BaseController.
        app.UseCors("QuararaCORS");

        app.UseAuthentication();
        app.UseAuthorization();

        app.MapControllers();
        app.UseMiddleware<ValidadorTokenMiddleware>();

        app.Run();
    }
}
