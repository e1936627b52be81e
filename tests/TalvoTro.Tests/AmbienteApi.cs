/*
 * Test fixture that starts the local SQL Server protocol server on a free port with the test data
 * file, points the API's three database connection strings at it through process environment
 * variables, and builds the API in memory with WebApplicationFactory. The "Api" collection shares
 * one instance across test classes. Test parallelization is turned off because environment
 * variables are global to the process and one test swaps one of them. The helpers post credentials
 * or chart requests and return the status code with the parsed JSON body.
 */
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using TalvoTro.Stubs.SqlServer;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalvoTro.Tests;

/// <summary>
/// Sobe o stand-in do SQL Server numa porta livre com o arquivo de dados dos testes, define as
/// variáveis de ambiente que a API lê e cria a API pelo Program.
/// </summary>
public sealed class AmbienteApi : IDisposable
{
    public const string Chave = "0123456789abcdef0123456789abcdef";
    public const string Integrador = "QUARARA";

    private readonly WebApplicationFactory<Program> _fabrica;
    public HttpClient Cliente { get; }

    public AmbienteApi()
    {
        // Port 0 lets the listener take any free port, and the chosen one goes into the connection
        // strings below.
        int porta = ServidorSqlServer.Iniciar(0, Path.Combine(AppContext.BaseDirectory, "dados-teste.json"));
        // Only the Database name differs among the three strings; the server behind this port
        // never reads the login, so all three reach the same in-memory tables.
        string conexao = $"Server=127.0.0.1,{porta};User Id=sa;Password=x;Encrypt=False;Database=";
        Environment.SetEnvironmentVariable("Quarara_dbEcUsers", conexao + "EcUsers");
        Environment.SetEnvironmentVariable("Quarara_dbBdBolsas", conexao + "BdBolsas");
        Environment.SetEnvironmentVariable("Quarara_dbEgscot", conexao + "Egscot");
        Environment.SetEnvironmentVariable("Quarara_cors", "http://localhost:3000");
        Environment.SetEnvironmentVariable("Quarara_token", $$"""{"Chave":"{{Chave}}","Emissor":"TalvoTro","Publico":"Integradores","TempoExpiracaoEmDias":1}""");
        Environment.SetEnvironmentVariable("Quarara_integrador", Integrador);
        Environment.SetEnvironmentVariable("Quarara_limiteTempoConexaoBancoDados", "30");
        Environment.SetEnvironmentVariable("Quarara_ambiente", "DEV");

        _fabrica = CriarFabrica();
        Cliente = _fabrica.CreateClient();
    }

    internal static WebApplicationFactory<Program> CriarFabrica() =>
        new WebApplicationFactory<Program>().WithWebHostBuilder(b => b.UseEnvironment("Development"));

    public async Task<(int Status, JsonElement Corpo)> Autenticar(string login, string senha, string integrador = Integrador)
    {
        // Credentials travel as Base64 of UTF-8 JSON holding Login and Senha, inside a JSON body
        // next to integrador.
        string credenciais = Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonSerializer.Serialize(new { Login = login, Senha = senha })));
        return await Ler(await Cliente.PostAsJsonAsync("/Autenticacao/AutenticaUsuario", new { integrador, credenciais }));
    }

    public async Task<string> ObterToken(string login = "analista", string senha = "senha123") =>
        (await Autenticar(login, senha)).Corpo.GetProperty("data").GetProperty("token").GetString()!;

    public async Task<(int Status, JsonElement Corpo)> ObterGrafico(string? token, object requisicao)
    {
        var mensagem = new HttpRequestMessage(HttpMethod.Post, "/Grafico/obterDadosGraficoIdLp") { Content = JsonContent.Create(requisicao) };
        if (token != null)
            mensagem.Headers.Add("Authorization", "Bearer " + token);
        return await Ler(await Cliente.SendAsync(mensagem));
    }

    /// <summary>
    /// The body must be JSON because JsonDocument.Parse throws otherwise, so an empty or non-JSON
    /// response cannot go through this helper.
    /// </summary>
    private static async Task<(int, JsonElement)> Ler(HttpResponseMessage resposta) =>
        ((int)resposta.StatusCode, JsonDocument.Parse(await resposta.Content.ReadAsStringAsync()).RootElement);

    public void Dispose()
    {
        Cliente.Dispose();
        _fabrica.Dispose();
    }
}

[CollectionDefinition("Api")]
public class ColecaoApi : ICollectionFixture<AmbienteApi> { }
