/*
 * Status codes used in API responses.
 */
using System.ComponentModel;

namespace TalvoTro.Dominio.Enums;

/// <summary>
/// Each member's value equals its HTTP status number, so casting to int yields the code to send
/// without a lookup table.
/// </summary>
public enum EnumHttpStatusCodigo
{
    [Description(description: "Código HTTP 200")]
    CODIGO_200 = 200,
    [Description(description: "Código HTTP 201")]
    CODIGO_201 = 201,
    [Description(description: "Código HTTP 204")]
    CODIGO_204 = 204,
    [Description(description: "Requisição inválida. O pedido não pôde ser entregue devido à sintaxe incorreta")]
    CODIGO_400 = 400,
    [Description(description: "Acesso não autorizado. Necessário Autenticação")]
    CODIGO_401 = 401,
    [Description(description: "Acesso proibido. Sem permissão de acesso")]
    CODIGO_403 = 403,
    [Description(description: "Código HTTP 404")]
    CODIGO_404 = 404,
    [Description(description: "Código HTTP 405")]
    CODIGO_405 = 405,
    /// <summary>
    /// 412 is described here as invalid parameters.
    /// </summary>
    [Description(description: "Parâmetros inválidos")]
    CODIGO_412 = 412,
    [Description(description: "Erro interno no servidor. Verifique logs do sistema")]
    CODIGO_500 = 500,
    /// <summary>
    /// 511 is described here as an expired token that needs a new login.
    /// </summary>
    [Description(description: "O token expirou. Por favor, faça uma nova autenticação para que seja gerado um novo token")]
    CODIGO_511 = 511
}
