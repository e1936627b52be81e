/*
 * Checks the authentication flow end to end through the shared API fixture, and some helpers
 * directly. A valid login must yield an encrypted JWT that the chart endpoint accepts, and a bad
 * integrator or login must be refused. The permission block parser, token encryption, the Base64
 * helpers and the token comparison are tested without HTTP.
 */
using System.IdentityModel.Tokens.Jwt;
using TalvoTro.Aplicacao.Servicos.Autenticacao;
using TalvoTro.Aplicacao.Servicos.Notificacoes;
using TalvoTro.Dominio.DTO.Autenticacao;
using TalvoTro.Dominio.DTO.VariaveisAmbiente;
using TalvoTro.Dominio.MetodosCompartilhados;
using Xunit;

namespace TalvoTro.Tests;

[Collection("Api")]
public class AutenticacaoTests
{
    private readonly AmbienteApi _ambiente;

    public AutenticacaoTests(AmbienteApi ambiente) => _ambiente = ambiente;

    [Fact]
    public async Task AutenticacaoGeraTokenAceitoPeloGrafico()
    {
        var (status, corpo) = await _ambiente.Autenticar("analista", "senha123");

        Assert.Equal(200, status);
        Assert.True(corpo.GetProperty("sucesso").GetBoolean());
        string token = corpo.GetProperty("data").GetProperty("token").GetString()!;
        Assert.False(string.IsNullOrEmpty(corpo.GetProperty("data").GetProperty("data_validade").GetString()));

        // O token vence à meia-noite de Brasília (UTC-3) do dia seguinte.
        var jwt = new JwtSecurityTokenHandler().ReadJwtToken(token.DescriptografarToken(AmbienteApi.Chave));
        var vencimentoBrasilia = MetodosGeral.ObterDataHoraAtual().Date.AddDays(1);
        // Worked case: if the current Brasília date is day D, the expected expiry is D+1 at 00:00
        // Brasília, which ValidTo reports in UTC as 03:00 of D+1.
        Assert.Equal(vencimentoBrasilia.AddHours(3), jwt.ValidTo);

        var (statusGrafico, _) = await _ambiente.ObterGrafico(token, new
        {
            integrador = AmbienteApi.Integrador, tipo = "LP", codigo = "PETR4", periodo = "D", provento = "A",
            numBarras = 10, dataInicial = "2026-01-01", indexacaotipo = 0
        });
        Assert.Equal(200, statusGrafico);
    }

    /// <summary>
    /// Expected codes: an unknown integrator or a blank login gives 412, while a well-formed login
    /// that matches no user gives 400.
    /// </summary>
    [Theory]
    [InlineData("OUTRO", "analista", "senha123", 412)]
    [InlineData(AmbienteApi.Integrador, " ", "senha123", 412)]
    [InlineData(AmbienteApi.Integrador, "desconhecido", "senha123", 400)]
    public async Task AutenticacaoRecusada(string integrador, string login, string senha, int statusEsperado)
    {
        var (status, corpo) = await _ambiente.Autenticar(login, senha, integrador);

        Assert.Equal(statusEsperado, status);
        Assert.False(corpo.GetProperty("sucesso").GetBoolean());
    }

    [Fact]
    public void ObterPermissoesUsuarioLeBlocoTLstPermissoes()
    {
        byte[] bloco = new byte[1022];
        // Builds the 1022-byte block (2 bytes plus 255 pairs of 4 bytes). It holds NPerm 2, the
        // pairs 10:20 and 30:40, and then a pair 99:99 that lies beyond the count and must not
        // appear in the result.
        new short[] { 2, 10, 20, 30, 40, 99, 99 }.Select(BitConverter.GetBytes).SelectMany(b => b).ToArray().CopyTo(bloco, 0);

        var servico = new UsuarioServico(new VariaveisAmbienteConfiguracaoDTO(), null!, new NotificacaoServico());

        Assert.Equal("10:20, 30:40", servico.ObterPermissoesUsuario(bloco));
    }

    [Fact]
    public void TokenCriptografadoVoltaAoOriginal()
    {
        string criptografado = MetodosToken.CriptografarToken("cabecalho.corpo.assinatura", AmbienteApi.Chave);

        // Encrypting the same text twice must give different output, yet each result decrypts back
        // to the original.
        Assert.NotEqual(criptografado, MetodosToken.CriptografarToken("cabecalho.corpo.assinatura", AmbienteApi.Chave));
        Assert.Equal("cabecalho.corpo.assinatura", criptografado.DescriptografarToken(AmbienteApi.Chave));
    }

    [Fact]
    public void Base64ComTextoUtf8()
    {
        string texto = "Olá, ação €";
        string base64 = Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes(texto));

        Assert.Equal(base64, MetodosBase64.EncodeToBase64(texto));
        Assert.Equal(texto, MetodosBase64.DecodeBase64ToString(base64));
    }

    [Fact]
    public void ValidarDadosTokensComparaOsDoisTokens()
    {
        var servico = new TokenServico(new VariaveisAmbienteConfiguracaoDTO(), null!, null!, null!, new NotificacaoServico());
        var original = new DadosParametrosTokenDTO
        {
            Id = "abc", UserNum = 101, Nome = "Analista", PermissoesDetalhada = "10:20, 30:40", Servidor = 1,
            PermissaoDownloadDeSIDs = true, DownloadLP = true, DataValidade = MetodosGeral.ObterDataHoraAtual()
        };

        // Expected rules: Nome compares without regard to case, the permission string must keep
        // its order, and Id must match exactly.
        Assert.True(servico.ValidarDadosTokens(original with { Nome = "ANALISTA" }, original));
        Assert.False(servico.ValidarDadosTokens(original with { PermissoesDetalhada = "30:40, 10:20" }, original));
        Assert.False(servico.ValidarDadosTokens(original with { Id = "outro" }, original));
        // When the second argument's DataValidade is one day before the first's, the check must
        // fail; one day after, it must pass.
        Assert.False(servico.ValidarDadosTokens(original, original with { DataValidade = original.DataValidade.AddDays(-1) }));
        Assert.True(servico.ValidarDadosTokens(original, original with { DataValidade = original.DataValidade.AddDays(1) }));
    }
}
