/*
 * Indexation modes, byte-backed with values 0 to 3.
 */
using System.ComponentModel;

namespace TalvoTro.Dominio.Enums;

/// <summary>
/// The byte values may be stored or sent, so renumbering members changes their meaning.
/// </summary>
public enum EnumIndexacaoTipo : byte
{
    [Description(description: "Não idexada")]
    NAO_INDEXADA = 0,
    [Description(description: "Divide pelo Indexador")]
    DIVIDE_INDEXADOR = 1,
    [Description(description: " Inflaciona o Passado")]
    INFLACIONA_PASSADO = 2,
    [Description(description: "Sistema")]
    SPREAD_ATIVO_INDEXADOR = 3,
}
