/*
 * Integration tests for the API host: startup without Quarara_integrador must fail and name only
 * that variable on the console, and the Swagger document must list both endpoints.
 */
using Xunit;

namespace TalvoTro.Tests;

[Collection("Api")]
public class PartidaTests
{
    private readonly AmbienteApi _ambiente;

    public PartidaTests(AmbienteApi ambiente) => _ambiente = ambiente;

    [Fact]
    public void PartidaRecusadaNomeiaVariavelAusente()
    {
        string? valor = Environment.GetEnvironmentVariable("Quarara_integrador");
        var saidaOriginal = Console.Out;
        var saida = new StringWriter();
        // Cleared and redirected before the factory builds the client, so startup sees the missing
        // variable and its console output lands in saida.
        Environment.SetEnvironmentVariable("Quarara_integrador", null);
        Console.SetOut(saida);
        try
        {
            using var fabrica = AmbienteApi.CriarFabrica();
            var erro = Assert.ThrowsAny<Exception>(() => fabrica.CreateClient());
            Assert.Contains("Váriaveis de ambiente ausentes", erro.ToString());
            Assert.Contains("Variável de ambiente Quarara_integrador ausente.", saida.ToString());
            Assert.DoesNotContain("Quarara_token ausente", saida.ToString());
        }
        finally
        {
            // Restores the console and the saved variable so later tests see the original
            // environment.
            Console.SetOut(saidaOriginal);
            Environment.SetEnvironmentVariable("Quarara_integrador", valor);
        }
    }

    [Fact]
    public async Task SwaggerListaOsDoisEndpoints()
    {
        string documento = await _ambiente.Cliente.GetStringAsync("/swagger/V1/swagger.json");

        // The quotes make each match a whole path rather than a prefix of a longer route.
        Assert.Contains("\"/Autenticacao/AutenticaUsuario\"", documento);
        Assert.Contains("\"/Grafico/obterDadosGraficoIdLp\"", documento);
    }
}
