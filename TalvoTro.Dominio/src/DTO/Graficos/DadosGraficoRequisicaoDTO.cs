using TalvoTro.Dominio.Constantes;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;
using static TalvoTro.Dominio.MetodosCompartilhados.MetodosGeral;

namespace TalvoTro.Dominio.DTO.Graficos;

/// <summary>
/// Classe representando os dados da requisição ID
/// </summary>
public record DadosGraficoRequisicaoDTO
{
    /// <summary>
    /// Nome do banco de dados / integrador
    /// </summary>
    [Description("Integrador")]
    [Required(ErrorMessage = "O campo {0} é obrigatório e deve ser preenchido")]
    public string Integrador
    {
        get => _integrador;
        // Empty input is stored as an empty string, which Required then rejects as missing.
        set => _integrador = CampoPreenchido(value) ? value.AplicarComandoTrim(): string.Empty;
    }
    private string _integrador;


    /// <summary>
    /// Tipo a ser consultado para pesquisa
    /// </summary>
    [Description("Tipo a ser consultado para pesquisa LP (Longo Prazo) ou ID (Intra Day)")]
    [Required(ErrorMessage = "O campo {0} é obrigatório e deve ser preenchido")]
    [MaxLength(2, ErrorMessage = "O campo {0} deve ter no máximo {1} caracteres")]
    public string Tipo
    {
        get => _tipo;
        // Stored upper-cased so later comparisons with "ID" and "LP" match input such as "id".
        set => _tipo = CampoPreenchido(value) ? value.AplicarComandoTrim()?.ToUpper() : string.Empty;
    }
    private string _tipo;


    /// <summary>
    /// Código do ativo solicitado
    /// </summary>
    [Description("Código do ativo solicitado")]
    [Required(ErrorMessage = "O campo {0} é obrigatório e deve ser preenchido")]    
    public string Codigo
    {
        get => _codigo;
        set => _codigo = CampoPreenchido(value) ? value.AplicarComandoTrim() : string.Empty;
    }
    private string _codigo;


    /// <summary>
    /// Período a ser consultado para pesquisa
    /// </summary>
    [Description("Período a ser consultado para pesquisa. Periodos (Diario, Semanal ou Mensal) ou minutos")]
    [Required(ErrorMessage = "O campo {0} é obrigatório e deve ser preenchido")]
    [MaxLength(4, ErrorMessage = "O campo {0} deve ter no máximo {1} caracteres")]
    public string Periodo
    {
        get => _periodo;
        set
        {
            if (CampoPreenchido(value))
            {
                var campoValidado = value.AplicarComandoTrim();

                // Numeric periods are rewritten in canonical form, so " 05 " becomes "5"; other
                // text such as "d" becomes "D".
                if (int.TryParse(campoValidado, out int convertePeriodo))
                    _periodo = convertePeriodo.ToString();
                else
                    _periodo = campoValidado.ToUpper();
            }
            else
                _periodo = "0";
        }
    }
    private string _periodo;



    /// <summary>
    /// Ajustado a base de dados em função de proventos.
    /// </summary>
    [Description("Ajustado a base de dados em função de proventos.")]
    [Required(ErrorMessage = "O campo {0} é obrigatório e deve ser preenchido")]
    [MaxLength(2, ErrorMessage = "O campo {0} deve ter no máximo {1} caracteres")]
    public string Provento
    {
        get => _provento;
        set => _provento = CampoPreenchido(value) ? value.AplicarComandoTrim().ToUpper() : string.Empty;
    }
    private string _provento;


    /// <summary>
    /// Últimos registros referentes ao período filtrado
    /// </summary>
    [Description("Últimos registros referentes ao período filtrado")]
    public int? NumBarras 
    {
        get => _numBarras;
        // Null or anything above 16000 becomes 16000, and an absent field keeps the initial 16000,
        // so the value read back is never null; zero and negatives pass through unchanged.
        set => _numBarras = value is null || value > ConstantesGrafico.GRAFICO_MAX_NUMBARRAS
                            ? ConstantesGrafico.GRAFICO_MAX_NUMBARRAS
                            : value;
    }
    private int? _numBarras = ConstantesGrafico.GRAFICO_MAX_NUMBARRAS;


    /// <summary>
    /// Data inicial da pesquisa
    /// </summary>
    [Description("Data inicial da pesquisa")]
    [DataType(DataType.Date, ErrorMessage = "O campo {0} não está no formato de uma data valida. Formato permitido é yyyy-MM-dd")]
    public DateOnly? DataInicial
    {
        get
        {
            // The default is applied on read, since the field may be absent from the body or come
            // before Tipo; with a Tipo other than "ID" or "LP", a missing date stays null.
            var dataReferencia = DateTime.Now.AddMonths(-12);
            return
                !_dataInicial.HasValue && Tipo == "ID"
                ? new DateOnly(dataReferencia.Year, dataReferencia.Month, dataReferencia.Day)
                : !_dataInicial.HasValue && Tipo == "LP"
                ? new DateOnly(year: 1900, month: 01, day: 01)
                : _dataInicial;
        }
        set => _dataInicial = value;
    }
    private DateOnly? _dataInicial;


    /// <summary>
    /// Código do indexador para o ativo solicitado
    /// </summary>
    [Description("Código do indexador para o ativo solicitado")]
    public string? IndexadorCodigo
    {
        get => _indexadorCodigo;
        // An absent indexer code is stored as an empty string, not null.
        set => _indexadorCodigo = CampoPreenchido(value) ? value.AplicarComandoTrim().ToUpper() : string.Empty;
    }
    private string? _indexadorCodigo;


    /// <summary>
    /// Tipo de indexação do gráfico
    /// </summary>
    [Description("Tipo de indexação solicitada ao gráfico")]
    public int? Indexacaotipo 
    {
        get => _indexacaotipo;
        // Null and values are stored as given, without normalisation.
        set => _indexacaotipo = value;
    }
    private int? _indexacaotipo;
}
