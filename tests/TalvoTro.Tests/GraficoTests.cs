/*
 * Exercises the chart endpoint through the shared fixture, with bars served from the test data. It
 * checks grouping, request defaults, the 401 paths, a database failure after a valid token, asset
 * and chart-type permissions, and parameter validation. Requests are built as dictionaries so
 * single fields can be removed or sent as null. Barras flattens the returned bars into one string
 * so a whole result is compared in one assertion.
 */
using System.IdentityModel.Tokens.Jwt;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using Microsoft.AspNetCore.Http;
using Microsoft.IdentityModel.Tokens;
using TalvoTro.Aplicacao.Servicos.Graficos;
using TalvoTro.Aplicacao.Servicos.Notificacoes;
using TalvoTro.Dominio.DTO.VariaveisAmbiente;
using TalvoTro.Dominio.MetodosCompartilhados;
using Xunit;

namespace TalvoTro.Tests;

[Collection("Api")]
public class GraficoTests
{
    private readonly AmbienteApi _ambiente;

    public GraficoTests(AmbienteApi ambiente) => _ambiente = ambiente;

    /// <summary>
    /// Defaults to 100 bars and a fixed start date. An indexacaotipo left null is still sent as a
    /// JSON null key, unlike the keys that LongoPrazoRetornaBarras removes.
    /// </summary>
    private static Dictionary<string, object?> Requisicao(string tipo, string codigo, string periodo, int? indexacaotipo = null, string provento = "A") => new()
    {
        ["integrador"] = AmbienteApi.Integrador, ["tipo"] = tipo, ["codigo"] = codigo, ["periodo"] = periodo,
        ["provento"] = provento, ["numBarras"] = 100, ["dataInicial"] = "2026-01-01", ["indexacaotipo"] = indexacaotipo
    };

    /// <summary>
    /// Each bar becomes its date followed by abe, max, min, fec, neg, qtot and volf with at most
    /// two decimals, so 11.50 prints as 11.5; bars are joined with " | ".
    /// </summary>
    private static string Barras(JsonElement corpo) =>
        string.Join(" | ", corpo.GetProperty("data").EnumerateArray().Select(b =>
            $"{b.GetProperty("data").GetString()} {b.GetProperty("abe").GetDecimal():0.##} {b.GetProperty("max").GetDecimal():0.##} " +
            $"{b.GetProperty("min").GetDecimal():0.##} {b.GetProperty("fec").GetDecimal():0.##} {b.GetProperty("neg").GetDecimal():0.##} " +
            $"{b.GetProperty("qtot").GetDecimal():0.##} {b.GetProperty("volf").GetDecimal():0.##}"));

    [Fact]
    public async Task IntraDayRetornaBarrasAgrupadas()
    {
        var (status, corpo) = await _ambiente.ObterGrafico(await _ambiente.ObterToken(), Requisicao("ID", "PETR4", "5"));

        Assert.Equal(200, status);
        // Period 5 buckets bars by minute of the day, rounded down to a multiple of 5: a bar at
        // 10:07 gives 607 / 5 * 5 = 605, which is the 10:05 bucket.
        Assert.Equal("2026-12-01 10:00:00.000 10 12 9 11 3 300 3000 | 2026-12-01 10:05:00.000 11 11.5 8 9 3 300 3000", Barras(corpo));
        Assert.Equal(new[] { "10:00", "10:05" }, corpo.GetProperty("data").EnumerateArray().Select(b => b.GetProperty("hora").GetString()));
    }

    [Fact]
    public async Task LongoPrazoRetornaBarras()
    {
        var (status, corpo) = await _ambiente.ObterGrafico(await _ambiente.ObterToken(), Requisicao("LP", "PETR4", "M", 0));

        Assert.Equal(200, status);
        // With period M, bars are grouped by calendar month, but each row carries its first bar's
        // own date, so the rows do not fall on the 1st.
        Assert.Equal("2026-10-30 00:00:00.000 20 21 19 20.5 10 1000 20000 | 2026-11-02 00:00:00.000 20.5 23 18 19 50 5000 101000", Barras(corpo));

        // Sem dataInicial nem numBarras no corpo valem os padrões (1900-01-01 para LP, 16000 barras).
        var semPadroes = Requisicao("LP", "PETR4", "M", 0);
        semPadroes.Remove("dataInicial");
        semPadroes.Remove("numBarras");
        var (statusPadrao, corpoPadrao) = await _ambiente.ObterGrafico(await _ambiente.ObterToken(), semPadroes);
        Assert.Equal(200, statusPadrao);
        Assert.Equal(Barras(corpo), Barras(corpoPadrao));
    }

    [Fact]
    public async Task SemTokenRetorna401Completo()
    {
        var (status, corpo) = await _ambiente.ObterGrafico(null, Requisicao("LP", "PETR4", "D", 0));

        Assert.Equal(401, status);
        Assert.False(corpo.GetProperty("sucesso").GetBoolean());
        Assert.Equal("Acesso não autorizado. Necessário Autenticação", corpo.GetProperty("mensagem").GetString());

        // Sem [Authorize] no endpoint (aqui, método errado), quem responde é o ValidadorTokenMiddleware.
        Assert.Equal(401, (int)(await _ambiente.Cliente.GetAsync("/Grafico/obterDadosGraficoIdLp")).StatusCode);
    }

    [Fact]
    public async Task FalhaDepoisDoTokenValidadoNaoViraErroDeToken()
    {
        string token = await _ambiente.ObterToken();
        string? conexao = Environment.GetEnvironmentVariable("Quarara_dbEgscot");
        // Port 1 with a 2-second Connect Timeout makes the quote database fail quickly. The token
        // was already obtained through the shared factory before the variable changed.
        Environment.SetEnvironmentVariable("Quarara_dbEgscot", "Server=127.0.0.1,1;User Id=sa;Password=x;Encrypt=False;Connect Timeout=2");
        try
        {
            // A new factory is built so the API starts up with the changed variable. The finally
            // block restores the variable because every test in the process sees it.
            using var fabrica = AmbienteApi.CriarFabrica();
            var mensagem = new HttpRequestMessage(HttpMethod.Post, "/Grafico/obterDadosGraficoIdLp") { Content = JsonContent.Create(Requisicao("LP", "PETR4", "D", 0)) };
            mensagem.Headers.Add("Authorization", "Bearer " + token);
            var resposta = await fabrica.CreateClient().SendAsync(mensagem);

            // O erro do banco de cotações chega como ele é, não como token inválido.
            Assert.Equal(500, (int)resposta.StatusCode);
            Assert.Contains("SqlException", await resposta.Content.ReadAsStringAsync());
        }
        finally
        {
            Environment.SetEnvironmentVariable("Quarara_dbEgscot", conexao);
        }
    }

    [Fact]
    public async Task TokenAusenteNoBancoRetorna401DoMiddleware()
    {
        // Token bem assinado, mas com um Id que o banco não guarda.
        var jwt = new JwtSecurityTokenHandler().ReadJwtToken((await _ambiente.ObterToken()).DescriptografarToken(AmbienteApi.Chave));
        jwt.Payload["Id"] = "naoexiste";
        var credenciais = new SigningCredentials(new SymmetricSecurityKey(Encoding.ASCII.GetBytes(AmbienteApi.Chave)), SecurityAlgorithms.HmacSha256);
        // The altered payload is re-signed with HMAC-SHA256 over the ASCII bytes of the test key
        // and then encrypted again, so only the lookup of the Id can refuse it.
        string forjado = new JwtSecurityTokenHandler().WriteToken(new JwtSecurityToken(new JwtHeader(credenciais), jwt.Payload));

        var (status, corpo) = await _ambiente.ObterGrafico(MetodosToken.CriptografarToken(forjado, AmbienteApi.Chave), Requisicao("LP", "PETR4", "D", 0));

        Assert.Equal(401, status);
        // GetProperty is case-sensitive, so this response must carry Sucesso with a capital S,
        // unlike the lowercase sucesso of the other responses.
        Assert.False(corpo.GetProperty("Sucesso").GetBoolean());
    }

    /// <summary>
    /// analista is refused ITUB4 and VALE3 on LP; somentelp, which has another password, gets ITUB4
    /// on LP but not on ID.
    /// </summary>
    [Theory]
    [InlineData("analista", "ITUB4", "LP", 403)]
    [InlineData("analista", "VALE3", "LP", 403)]
    [InlineData("somentelp", "ITUB4", "LP", 200)]
    [InlineData("somentelp", "ITUB4", "ID", 403)]
    public async Task PermissaoDoAtivoEDoTipoDeGrafico(string login, string codigo, string tipo, int statusEsperado)
    {
        string senha = login == "analista" ? "senha123" : "senha456";
        var requisicao = tipo == "ID" ? Requisicao("ID", codigo, "5") : Requisicao("LP", codigo, "D", 0);

        var (status, _) = await _ambiente.ObterGrafico(await _ambiente.ObterToken(login, senha), requisicao);

        Assert.Equal(statusEsperado, status);
    }

    [Fact]
    public void PermissaoGraficoSemClaimRecusaComNotificacao()
    {
        var notificacoes = new NotificacaoServico();
        var servico = new GraficoIntraDayServico(new VariaveisAmbienteConfiguracaoDTO(),
            new HttpContextAccessor { HttpContext = new DefaultHttpContext() }, null!, null!, notificacoes, null!);

        // A bare DefaultHttpContext carries no user claims, so permission must be refused and a
        // notification recorded.
        Assert.False(servico.ValidarPermissaoGrafico("ID"));
        Assert.True(notificacoes.TemNotificacao());
    }

    /// <summary>
    /// Each row is one invalid combination. For ID: a period of D or 1441, an unknown provento, or
    /// an indexacaotipo. For LP: no indexacaotipo, an unknown period, or indexadorCodigo with
    /// indexacaotipo 0. Last, an unknown tipo.
    /// </summary>
    [Theory]
    [InlineData("ID", "D", null, "A", null)]
    [InlineData("ID", "1441", null, "A", null)]
    [InlineData("ID", "5", null, "X", null)]
    [InlineData("ID", "5", 1, "A", null)]
    [InlineData("LP", "D", null, "A", null)]
    [InlineData("LP", "X", 1, "A", "IPCA")]
    [InlineData("LP", "D", 0, "A", "IPCA")]
    [InlineData("LP", "X", 0, "A", null)]
    [InlineData("XX", "D", 0, "A", null)]
    public async Task ParametrosInvalidosRetornam412(string tipo, string periodo, int? indexacaotipo, string provento, string? indexadorCodigo)
    {
        var requisicao = Requisicao(tipo, "PETR4", periodo, indexacaotipo, provento);
        // The key is set even when null, so it is always present in the JSON body.
        requisicao["indexadorCodigo"] = indexadorCodigo;

        var (status, corpo) = await _ambiente.ObterGrafico(await _ambiente.ObterToken(), requisicao);

        Assert.Equal(412, status);
        Assert.False(corpo.GetProperty("sucesso").GetBoolean());
    }
}
