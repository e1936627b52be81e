/*
 * Success messages returned after a token is issued or a query completes.
 */
namespace TalvoTro.Dominio.Constantes;

public static class ConstantesSucesso
{
    public const string TOKEN_GERADO = "Token de autenticação gerado com sucesso";

    public const string CONSULTA_OK = "Consulta realizada com sucesso";
}
