// Stand-in (substituto) do SQL Server para executar e testar esta API nesta máquina, onde não há
// SQL Server. Fala apenas o necessário do protocolo TDS 7.4 (MS-TDS) para que o
// Microsoft.Data.SqlClient real se conecte sem TLS (Encrypt=False) e chame as stored procedures
// que os repositórios usam. As tabelas ficam em memória, carregadas de um arquivo JSON.
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace TalvoTro.Stubs.SqlServer;

public static class ServidorSqlServer
{
    private static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
    private static readonly object Trava = new();
    private static DadosStandIn _dados = new();
    private static readonly Dictionary<(string, int), UsuarioTokenLinha> _tokens = new();
    private static readonly List<Dictionary<string, object?>> _logs = new();

    // Uso: SqlServer [porta] [arquivo de dados]
    public static void Main(string[] args)
    {
        int porta = Iniciar(args.Length > 0 ? int.Parse(args[0]) : 14330,
                            args.Length > 1 ? args[1] : Path.Combine(AppContext.BaseDirectory, "dados.json"));
        Console.WriteLine($"Stand-in do SQL Server ouvindo em 127.0.0.1:{porta}");
        Thread.Sleep(Timeout.Infinite);
    }

    /// <summary>
    /// Carrega o arquivo de dados e passa a aceitar conexões em 127.0.0.1; a porta 0 escolhe uma
    /// porta livre. Retorna a porta em uso.
    /// </summary>
    public static int Iniciar(int porta, string arquivoDados)
    {
        _dados = JsonSerializer.Deserialize<DadosStandIn>(File.ReadAllText(arquivoDados),
            new JsonSerializerOptions { PropertyNameCaseInsensitive = true })!;
        var ouvinte = new TcpListener(IPAddress.Loopback, porta);
        ouvinte.Start();
        _ = Task.Run(async () =>
        {
            while (true)
            {
                var cliente = await ouvinte.AcceptTcpClientAsync();
                _ = Task.Run(() => AtenderCliente(cliente));
            }
        });
        return ((IPEndPoint)ouvinte.LocalEndpoint).Port;
    }

    private static void AtenderCliente(TcpClient cliente)
    {
        using var fluxo = cliente.GetStream();
        try
        {
            while (true)
            {
                var (tipo, mensagem) = LerMensagem(fluxo);
                var resposta = new MemoryStream();
                var escritor = new BinaryWriter(resposta);
                switch (tipo)
                {
                    case 0x12: EscreverPreLogin(escritor); break;
                    // Any LOGIN7 message is accepted without being read, so user, password and the
                    // Database of the connection string are ignored and every database name
                    // reaches the same tables. SQL Server checks the credentials and switches to
                    // the requested database.
                    case 0x10: EscreverLoginAck(escritor); break;
                    case 0x03: ExecutarRpc(mensagem, escritor); break;
                    case 0x06: EscreverDone(escritor, 0xFD, 0x0020, 0); break;
                    // Packet types other than prelogin, login, RPC and attention, such as SQL
                    // batches (0x01), get this error, whereas SQL Server runs batches.
                    default: EscreverErro(escritor, "Somente chamadas RPC de stored procedures são aceitas"); break;
                }
                EnviarMensagem(fluxo, resposta.ToArray());
            }
        }
        catch (Exception e) when (e is EndOfStreamException or IOException) { }
    }

    #region Pacotes

    private static (byte, byte[]) LerMensagem(Stream fluxo)
    {
        var mensagem = new MemoryStream();
        byte tipo;
        byte status;
        do
        {
            byte[] cabecalho = LerExato(fluxo, 8);
            tipo = cabecalho[0];
            status = cabecalho[1];
            int tamanho = (cabecalho[2] << 8) | cabecalho[3];
            mensagem.Write(LerExato(fluxo, tamanho - 8));
        } while ((status & 0x01) == 0);
        return (tipo, mensagem.ToArray());
    }

    private static byte[] LerExato(Stream fluxo, int tamanho)
    {
        byte[] buffer = new byte[tamanho];
        fluxo.ReadExactly(buffer);
        return buffer;
    }

    private static void EnviarMensagem(Stream fluxo, byte[] dados)
    {
        // Responses are always cut into 4096-byte packets, whatever packet size the client asked
        // for at login, while SQL Server uses the negotiated size.
        const int tamanhoPacote = 4096;
        int posicao = 0;
        byte idPacote = 1;
        do
        {
            int parte = Math.Min(tamanhoPacote - 8, dados.Length - posicao);
            bool ultimo = posicao + parte >= dados.Length;
            int tamanho = parte + 8;
            fluxo.Write(new byte[] { 0x04, (byte)(ultimo ? 0x01 : 0x00), (byte)(tamanho >> 8), (byte)tamanho, 0, 0, idPacote++, 0 });
            fluxo.Write(dados, posicao, parte);
            posicao += parte;
        } while (posicao < dados.Length);
        fluxo.Flush();
    }

    #endregion

    #region Login

    private static void EscreverPreLogin(BinaryWriter escritor)
    {
        // Opções: VERSION (6 bytes), ENCRYPTION = 0x02 (não suportada), INSTOPT, MARS; depois 0xFF.
        byte[][] valores = { new byte[] { 16, 0, 0x10, 0x00, 0, 0 }, new byte[] { 0x02 }, new byte[] { 0x00 }, new byte[] { 0x00 } };
        byte[] opcoes = { 0x00, 0x01, 0x02, 0x04 };
        int deslocamento = opcoes.Length * 5 + 1;
        for (int i = 0; i < opcoes.Length; i++)
        {
            escritor.Write(opcoes[i]);
            escritor.Write(new byte[] { (byte)(deslocamento >> 8), (byte)deslocamento, 0, (byte)valores[i].Length });
            deslocamento += valores[i].Length;
        }
        escritor.Write((byte)0xFF);
        foreach (var valor in valores) escritor.Write(valor);
    }

    private static void EscreverLoginAck(BinaryWriter escritor)
    {
        // ENVCHANGE tipo 7 (collation SQL), exigido pelo cliente para parâmetros de texto.
        escritor.Write((byte)0xE3);
        escritor.Write((ushort)(3 + Collation.Length));
        escritor.Write((byte)7);
        escritor.Write((byte)Collation.Length);
        escritor.Write(Collation);
        escritor.Write((byte)0);

        byte[] nome = Encoding.Unicode.GetBytes("SQL Server");
        escritor.Write((byte)0xAD);
        escritor.Write((ushort)(1 + 4 + 1 + nome.Length + 4));
        escritor.Write((byte)1);
        escritor.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        escritor.Write((byte)(nome.Length / 2));
        escritor.Write(nome);
        escritor.Write(new byte[] { 16, 0, 0x10, 0x00 });
        EscreverDone(escritor, 0xFD, 0, 0);
    }

    #endregion

    #region RPC

    private static void ExecutarRpc(byte[] mensagem, BinaryWriter escritor)
    {
        var leitor = new BinaryReader(new MemoryStream(mensagem));
        leitor.ReadBytes((int)leitor.ReadUInt32() - 4);
        string procedure = Encoding.Unicode.GetString(leitor.ReadBytes(leitor.ReadUInt16() * 2));
        leitor.ReadUInt16();

        var parametros = new Dictionary<string, object?>(StringComparer.OrdinalIgnoreCase);
        while (leitor.BaseStream.Position < leitor.BaseStream.Length)
        {
            string nome = Encoding.Unicode.GetString(leitor.ReadBytes(leitor.ReadByte() * 2));
            // The parameter status flags are read and dropped, so output parameters never get a
            // value back, whereas SQL Server returns them in RETURNVALUE tokens.
            leitor.ReadByte();
            parametros[nome.TrimStart('@')] = LerValor(leitor);
        }

        lock (Trava)
        {
            switch (procedure.ToLowerInvariant())
            {
                case "sp_checaloginsenha_teste": ChecarLoginSenha(parametros, escritor); break;
                case "sp_gravaratualizartoken_api": GravarToken(parametros, escritor); break;
                case "sp_obterautenticacao_api": ObterToken(parametros, escritor); break;
                case "sp_gravarloghistorico_api": GravarLog(parametros, escritor); break;
                case "sp_validarpermissaoativo_api": ValidarPermissaoAtivo(parametros, escritor); break;
                case "sp_evlenor_intraday_v2": ObterBarras(parametros, escritor, _dados.Intraday, true); break;
                case "sp_evlenor_diario_v2": ObterBarras(parametros, escritor, _dados.Diario, false); break;
                default: EscreverErro(escritor, $"Could not find stored procedure '{procedure}'."); break;
            }
        }
    }

    // Lê TYPE_INFO e o valor de um parâmetro (tipos que o SqlClient envia para string, int, DateTime e afins).
    private static object? LerValor(BinaryReader leitor)
    {
        byte tipo = leitor.ReadByte();
        switch (tipo)
        {
            case 0xE7: case 0xA7: case 0xEF: case 0xAF: case 0xA5: case 0xAD:
                ushort maximo = leitor.ReadUInt16();
                bool texto = tipo is 0xE7 or 0xA7 or 0xEF or 0xAF;
                if (texto) leitor.ReadBytes(5);
                byte[]? bytes;
                if (maximo == 0xFFFF)
                {
                    if (leitor.ReadUInt64() == ulong.MaxValue) return null;
                    var partes = new MemoryStream();
                    for (uint parte = leitor.ReadUInt32(); parte > 0; parte = leitor.ReadUInt32())
                        partes.Write(leitor.ReadBytes((int)parte));
                    bytes = partes.ToArray();
                }
                else
                {
                    ushort tamanho = leitor.ReadUInt16();
                    bytes = tamanho == 0xFFFF ? null : leitor.ReadBytes(tamanho);
                }
                if (bytes == null || !texto) return bytes;
                return tipo is 0xE7 or 0xEF ? Encoding.Unicode.GetString(bytes) : Encoding.Latin1.GetString(bytes);
            case 0x6A: case 0x6C:
                leitor.ReadByte();
                leitor.ReadByte();
                byte escala = leitor.ReadByte();
                byte tamanhoDecimal = leitor.ReadByte();
                if (tamanhoDecimal == 0) return null;
                bool positivo = leitor.ReadByte() == 1;
                var magnitude = new BigInteger(leitor.ReadBytes(tamanhoDecimal - 1), isUnsigned: true);
                return (positivo ? 1 : -1) * (decimal)magnitude / (decimal)BigInteger.Pow(10, escala);
            // Any other nullable type, such as float (0x6D) or a 4-byte smalldatetime, is read as
            // an integer of its byte length, whereas SQL Server reads each by its declared type.
            default:
                leitor.ReadByte();
                byte tamanhoValor = leitor.ReadByte();
                if (tamanhoValor == 0) return null;
                byte[] valor = leitor.ReadBytes(tamanhoValor);
                return tipo switch
                {
                    0x6F when tamanhoValor == 8 => new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(valor, 0)).AddMilliseconds(BitConverter.ToUInt32(valor, 4) * 10 / 3.0),
                    0x68 => valor[0] != 0,
                    _ => tamanhoValor switch { 1 => valor[0], 2 => BitConverter.ToInt16(valor), 4 => BitConverter.ToInt32(valor), _ => BitConverter.ToInt64(valor) }
                };
        }
    }

    #endregion

    #region Procedures

    private static void ChecarLoginSenha(Dictionary<string, object?> parametros, BinaryWriter escritor)
    {
        var usuario = _dados.Usuarios.FirstOrDefault(u => u.Login == (string?)parametros["login"] && u.Senha == (string?)parametros["senha"]);
        var linhas = new List<object?[]>();
        if (usuario != null)
        {
            // Bloco TLstPermissoes: NPerm e 255 pares PagIni, PagFim, todos short little-endian.
            var permissoes = new BinaryWriter(new MemoryStream(new byte[1022]));
            permissoes.Write((short)usuario.Permissoes.Count);
            foreach (var faixa in usuario.Permissoes)
            {
                permissoes.Write(faixa[0]);
                permissoes.Write(faixa[1]);
            }
            linhas.Add(new object?[] { usuario.UserNum, usuario.Nome, ((MemoryStream)permissoes.BaseStream).ToArray(), usuario.Servidor,
                                       usuario.PermissaoDownloadDeSIDs, usuario.DownloadLP });
        }
        EscreverResultado(escritor, new[] { ("UserNum", 0x26), ("Nome", 0xE7), ("Permissoes", 0xA5), ("Servidor", 0x26),
                                            ("PermissaoDownloadDeSIDs", 0x68), ("DownloadLP", 0x68) }, linhas);
    }

    private static void GravarToken(Dictionary<string, object?> parametros, BinaryWriter escritor)
    {
        var chave = ((string)parametros["IdUserToken"]!, Convert.ToInt32(parametros["UserNum"]));
        var agora = DateTime.Now;
        _tokens[chave] = new UsuarioTokenLinha(chave.Item1, chave.Item2, (string?)parametros["Token"],
            _tokens.TryGetValue(chave, out var anterior) ? anterior.DataCriacao : agora, agora);
        Console.WriteLine($"[token] IdUserToken={chave.Item1} UserNum={chave.Item2} gravado");
        EscreverSemResultado(escritor, 1);
    }

    private static void ObterToken(Dictionary<string, object?> parametros, BinaryWriter escritor)
    {
        var linhas = new List<object?[]>();
        if (_tokens.TryGetValue(((string)parametros["IdUserToken"]!, Convert.ToInt32(parametros["UserNum"])), out var linha))
            linhas.Add(new object?[] { linha.IdUserToken, linha.UserNum, linha.Token, linha.DataCriacao, linha.DataAlteracao });
        EscreverResultado(escritor, new[] { ("IdUserToken", 0xE7), ("UserNum", 0x26), ("Token", 0xE7), ("DataCriacao", 0x6F), ("DataAlteracao", 0x6F) }, linhas);
    }

    private static void GravarLog(Dictionary<string, object?> parametros, BinaryWriter escritor)
    {
        _logs.Add(parametros);
        Console.WriteLine($"[log] {JsonSerializer.Serialize(parametros, new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping })}");
        EscreverSemResultado(escritor, 1);
    }

    private static void ValidarPermissaoAtivo(Dictionary<string, object?> parametros, BinaryWriter escritor)
    {
        var ativo = _dados.Ativos.FirstOrDefault(a => a.Codativo.Equals((string?)parametros["codigo"], StringComparison.OrdinalIgnoreCase));
        var linhas = ativo == null ? new List<object?[]>() : new List<object?[]> { new object?[] { ativo.Codativo, ativo.Pagbc } };
        EscreverResultado(escritor, new[] { ("Codativo", 0xE7), ("Pagbc", 0x26) }, linhas);
    }

    /// <summary>
    /// Agrupa as barras do ativo entre @dataini e @datafim em barras de @periodo (minutos no intraday;
    /// D, S ou M no diário) e devolve as últimas @numbarras em ordem de data.
    /// </summary>
    private static void ObterBarras(Dictionary<string, object?> parametros, BinaryWriter escritor, List<BarraDados> barras, bool intraday)
    {
        string codigo = (string)parametros["codigo"]!;
        var inicio = (DateTime)parametros["dataini"]!;
        var fim = (DateTime)parametros["datafim"]!;
        string periodo = (string)parametros["periodo"]!;

        var grupos = barras
            .Where(b => b.Codigo.Equals(codigo, StringComparison.OrdinalIgnoreCase) && b.Data >= inicio && b.Data <= fim)
            .OrderBy(b => b.Data)
            .GroupBy(b => intraday
                ? b.Data.Date.AddMinutes((int)b.Data.TimeOfDay.TotalMinutes / int.Parse(periodo) * int.Parse(periodo))
                : periodo == "S" ? b.Data.Date.AddDays(-(((int)b.Data.DayOfWeek + 6) % 7))
                : periodo == "M" ? new DateTime(b.Data.Year, b.Data.Month, 1)
                : b.Data.Date)
            .TakeLast(Convert.ToInt32(parametros["numbarras"]));

        var linhas = grupos.Select(g =>
        {
            var linha = new List<object?> { g.First().Codigo, g.First().Abe, g.Max(b => b.Max), g.Min(b => b.Min), g.Last().Fec,
                                            g.Sum(b => b.Neg), g.Sum(b => b.Qtot), g.Sum(b => b.Volf), intraday ? g.Key : g.First().Data.Date };
            if (intraday) linha.Add(g.Key.ToString("HH:mm"));
            return linha.ToArray();
        }).ToList();

        var colunas = new List<(string, int)> { ("Codigo", 0xE7), ("Abe", 0x6A), ("Max", 0x6A), ("Min", 0x6A), ("Fec", 0x6A),
                                                ("Neg", 0x6A), ("Qtot", 0x6A), ("Volf", 0x6A), ("Data", 0x6F) };
        if (intraday) colunas.Add(("Hora", 0xE7));
        EscreverResultado(escritor, colunas, linhas);
    }

    #endregion

    #region Tokens de resposta

    private static void EscreverResultado(BinaryWriter escritor, IReadOnlyList<(string Nome, int Tipo)> colunas, List<object?[]> linhas)
    {
        escritor.Write((byte)0x81);
        escritor.Write((ushort)colunas.Count);
        foreach (var (nome, tipo) in colunas)
        {
            escritor.Write(0u);
            escritor.Write((ushort)0x0001);
            escritor.Write((byte)tipo);
            switch (tipo)
            {
                case 0xE7: escritor.Write((ushort)8000); escritor.Write(Collation); break;
                case 0xA5: escritor.Write((ushort)8000); break;
                case 0x26: escritor.Write((byte)4); break;
                case 0x68: escritor.Write((byte)1); break;
                case 0x6A: escritor.Write(new byte[] { 17, 38, 4 }); break;
                case 0x6F: escritor.Write((byte)8); break;
            }
            escritor.Write((byte)nome.Length);
            escritor.Write(Encoding.Unicode.GetBytes(nome));
        }

        foreach (var linha in linhas)
        {
            escritor.Write((byte)0xD1);
            for (int i = 0; i < colunas.Count; i++)
                EscreverValor(escritor, colunas[i].Tipo, linha[i]);
        }

        EscreverDone(escritor, 0xFF, 0x0011, linhas.Count);
        escritor.Write((byte)0x79);
        escritor.Write(0);
        EscreverDone(escritor, 0xFE, 0x0000, 0);
    }

    private static void EscreverValor(BinaryWriter escritor, int tipo, object? valor)
    {
        if (valor == null)
        {
            if (tipo is 0xE7 or 0xA5) escritor.Write((ushort)0xFFFF);
            else escritor.Write((byte)0);
            return;
        }
        switch (tipo)
        {
            case 0xE7:
                byte[] texto = Encoding.Unicode.GetBytes((string)valor);
                escritor.Write((ushort)texto.Length);
                escritor.Write(texto);
                break;
            case 0xA5:
                escritor.Write((ushort)((byte[])valor).Length);
                escritor.Write((byte[])valor);
                break;
            case 0x26:
                escritor.Write((byte)4);
                escritor.Write(Convert.ToInt32(valor));
                break;
            case 0x68:
                escritor.Write((byte)1);
                escritor.Write((bool)valor ? (byte)1 : (byte)0);
                break;
            case 0x6A:
                decimal numero = Convert.ToDecimal(valor);
                byte[] magnitude = new BigInteger(decimal.Round(Math.Abs(numero), 4) * 10000m).ToByteArray(isUnsigned: true);
                escritor.Write((byte)17);
                escritor.Write(numero >= 0 ? (byte)1 : (byte)0);
                escritor.Write(magnitude);
                escritor.Write(new byte[16 - magnitude.Length]);
                break;
            case 0x6F:
                var data = (DateTime)valor;
                escritor.Write((byte)8);
                escritor.Write((data.Date - new DateTime(1900, 1, 1)).Days);
                escritor.Write((uint)Math.Round(data.TimeOfDay.TotalMilliseconds * 3 / 10));
                break;
        }
    }

    private static void EscreverSemResultado(BinaryWriter escritor, int linhasAfetadas)
    {
        EscreverDone(escritor, 0xFF, 0x0011, linhasAfetadas);
        escritor.Write((byte)0x79);
        escritor.Write(0);
        EscreverDone(escritor, 0xFE, 0x0000, 0);
    }

    private static void EscreverErro(BinaryWriter escritor, string mensagem)
    {
        byte[] texto = Encoding.Unicode.GetBytes(mensagem);
        byte[] servidor = Encoding.Unicode.GetBytes("standin");
        escritor.Write((byte)0xAA);
        escritor.Write((ushort)(4 + 1 + 1 + 2 + texto.Length + 1 + servidor.Length + 1 + 4));
        escritor.Write(2812);
        escritor.Write((byte)1);
        escritor.Write((byte)16);
        escritor.Write((ushort)(texto.Length / 2));
        escritor.Write(texto);
        escritor.Write((byte)(servidor.Length / 2));
        escritor.Write(servidor);
        escritor.Write((byte)0);
        escritor.Write(1);
        EscreverDone(escritor, 0xFE, 0x0002, 0);
    }

    private static void EscreverDone(BinaryWriter escritor, byte token, ushort status, long linhas)
    {
        escritor.Write(token);
        escritor.Write(status);
        escritor.Write((ushort)0);
        escritor.Write(linhas);
    }

    #endregion
}

public record UsuarioTokenLinha(string IdUserToken, int UserNum, string? Token, DateTime DataCriacao, DateTime DataAlteracao);

public class DadosStandIn
{
    public List<UsuarioDados> Usuarios { get; set; } = new();
    public List<AtivoStandIn> Ativos { get; set; } = new();
    public List<BarraDados> Intraday { get; set; } = new();
    public List<BarraDados> Diario { get; set; } = new();
}

public class UsuarioDados
{
    public string Login { get; set; } = "";
    public string Senha { get; set; } = "";
    public int UserNum { get; set; }
    public string Nome { get; set; } = "";
    public int Servidor { get; set; }
    public bool PermissaoDownloadDeSIDs { get; set; }
    public bool DownloadLP { get; set; }
    public List<short[]> Permissoes { get; set; } = new();
}

public class AtivoStandIn
{
    public string Codativo { get; set; } = "";
    public int Pagbc { get; set; }
}

public class BarraDados
{
    public string Codigo { get; set; } = "";
    public DateTime Data { get; set; }
    public decimal Abe { get; set; }
    public decimal Max { get; set; }
    public decimal Min { get; set; }
    public decimal Fec { get; set; }
    public decimal Neg { get; set; }
    public decimal Qtot { get; set; }
    public decimal Volf { get; set; }
}
