/*
 * Carries the user's identity, permissions, server and download flags, plus validity dates, used
 * to build and check an authentication token.
 */
using System.ComponentModel;

namespace TalvoTro.Dominio.DTO.Autenticacao;

public record DadosParametrosTokenDTO
{
    /// <summary>
    /// The token ID is kept as a string, not a Guid, so its format is not checked here.
    /// </summary>
    [Description(description: "Identificador Guid do token")]
    public string Id { get; set; }

    [Description(description: "Número de login usuário solicitante")]
    public int? UserNum { get; set; }

    [Description(description: "Login do usuário")]
    public string Nome { get; set; }

    /// <summary>
    /// Permissions come both as raw bytes and as a string; nothing here keeps the two in step.
    /// </summary>
    [Description(description: "Permissões do usuário")]
    public byte[] Permissoes { get; set; }

    [Description(description: "Permissões do usuário detalhada em string")]
    public string PermissoesDetalhada { get; set; }

    [Description(description: "Número do servidor")]
    public int? Servidor { get; set; }

    [Description(description: "Se o usuário possui permissões para download de séries intraday")]
    public bool? PermissaoDownloadDeSIDs { get; set; }

    [Description(description: "Se o usuário possui permissões para download de séries longo prazo")]
    public bool? DownloadLP { get; set; }
    
    /// <summary>
    /// DataValidade is not nullable, so it reads as DateTime.MinValue when never set, whereas
    /// DataVencimento stays null.
    /// </summary>
    [Description(description: "Data de validade do token, deverá ser valido por um “1” dia após autenticação")]
    public DateTime DataValidade { get; set; }

    [Description(description: "Data de vencimento do token, deverá ser expirado no dia seguinte após autenticação")]
    public DateTime? DataVencimento { get; set; }
}
