/*
 * Fixed Portuguese error messages returned when integrator, credentials, login, chart type or
 * per-asset chart permission checks fail.
 */
namespace TalvoTro.Dominio.Constantes;

public static class ConstantesErro
{
    public const string INTEGRADOR_INVALIDO = "Integrador não autorizado";

    public const string CREDENCIAIS_INVALIDAS = "Autenticação de usuário inválidado";

    public const string LOGINSENHA_INVALIDOS = "Login ou senha incorretos para obter dados para gráficos";

    /// <summary>
    /// Takes three string.Format arguments: the requested chart type, then the two available types,
    /// for example "XX", "ID" and "LP".
    /// </summary>
    public const string GRAFICO_TIPO_INVALIDO =
        "O tipo de grafico {0} não existe. os graficos disponiveis para obtenção dos dados é {1} ou {2}";

    public const string GRAFICO_INTRADAY_PERMISSAO = "Gráfico intra day indisponível para o ativo solicitado";

    public const string GRAFICO_LONGOPRAZO_PERMISSAO = "Gráfico longo prazo indisponível para o ativo solicitado";

    /// <summary>
    /// Unlike the shorter permission messages above, this and the next message blame a missing
    /// permission on the asset's code itself.
    /// </summary>
    public const string GRAFICO_INTRADAY_ATIVO_PERMISSAO =
        "Gráfico intra day indisponível para o ativo solicitado, pois o ativo não possui a permissão do código";

    public const string GRAFICO_LONGOPRAZO_ATIVO_PERMISSAO =
        "Gráfico longo prazo indisponível para o ativo solicitado, pois o ativo não possui a permissão do código";
}
