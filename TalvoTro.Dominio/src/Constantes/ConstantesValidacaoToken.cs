/*
 * Token validation messages; TOKEN_GERADO takes four placeholders: user name, userNum, request
 * time and new token ID.
 */
namespace TalvoTro.Dominio.Constantes;

public static class ConstantesValidacaoToken
{
    public const string TOKEN_VALIDO = "O token fornecido foi validado com sucesso";

    public const string TOKEN_INVALIDO = "O token fornecido para validação está incorreto ou expirado";

    public const string TOKEN_GERADO =
        "O usuário {0} de código userNum {1} solicitou a geração de um novo token as {2}, cujo seu novo ID é o {3}";
}
