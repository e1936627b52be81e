/*
 * Short codes and limits used to choose and bound chart requests: chart type, period, dividend
 * treatment, bar count and the stored procedure for each type.
 */
namespace TalvoTro.Dominio.Constantes;

public static class ConstantesGrafico
{
    public const string GRAFICO_TIPO_INTRADAY = "ID";

    public const string GRAFICO_TIPO_LONGOPRAZO = "LP";

    public const string GRAFICO_PERIODO_DIARIO = "D";

    public const string GRAFICO_PERIODO_SEMANAL = "S";

    public const string GRAFICO_PERIODO_MENSAL = "M";

    public const string GRAFICO_PROVENTO_AJUSTADO = "A";

    public const string GRAFICO_PROVENTO_NOMINAL_GRUPAMENTO = "GD";

    public const string GRAFICO_PROVENTO_VALORES_NOMINAIS = "VN";

    /// <summary>
    /// Interval bounds in minutes; 1440 is 24 × 60, so one bar can span at most a whole day.
    /// </summary>
    public const int GRAFICO_MIN_PERIODO_MINUTOS = 1;

    public const int GRAFICO_MAX_PERIODO_MINUTOS = 1440;

    /// <summary>
    /// Bar count bounds for one request.
    /// </summary>
    public const int GRAFICO_MIN_NUMBARRAS = 1;

    public const int GRAFICO_MAX_NUMBARRAS = 16000;

    /// <summary>
    /// The intraday ("ID") and long-term ("LP") chart types each have their own stored procedure
    /// here.
    /// </summary>
    public const string SP_GRAFICO_ID = "SP_EVLENOR_INTRADAY_v2";

    public const string SP_GRAFICO_LP = "SP_EVLENOR_DIARIO_v2";
}
