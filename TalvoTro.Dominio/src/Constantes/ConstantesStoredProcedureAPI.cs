/*
 * Names of the database stored procedures for login checks, token storage and lookup, asset
 * permission checks and history logging.
 */
namespace TalvoTro.Dominio.Constantes;

public static class ConstantesStoredProcedureAPI
{
    public const string CHECALOGINSENHA = "sp_checaLoginSenha_teste";

    public const string GRAVARATUALIZARTOKEN = "SP_GravarAtualizarToken_API";

    public const string OBTERAUTENTICACAO = "SP_ObterAutenticacao_API";

    public const string VALIDARPERMISSAOATIVO = "SP_ValidarPermissaoAtivo_API";

    public const string GRAVARLOGHISTORICO = "SP_GravarLogHistorico_API";
}
