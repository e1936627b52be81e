/*
 * Validation message templates for data annotation attributes, where {0} becomes the field name
 * and {1} the length limit.
 */
namespace TalvoTro.Dominio.Constantes;

public static class ConstantesValidacao
{
    public const string CAMPO_BASE64 = "O campo {0} deve ser preenchido em formato base64";

    public const string CAMPO_OBRIGATORIO = "O campo {0} é obrigatório e deve ser preenchido";

    public const string CAMPO_VALORES_PERMITIDOS = "O campo {0} preenchido não é permitido";

    public const string CAMPO_TAMANHO_MAX = "O campo {0} deve ter no máximo {1} caracteres";
}
