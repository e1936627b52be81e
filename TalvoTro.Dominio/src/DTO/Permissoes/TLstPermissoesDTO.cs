/*
 * Fixed binary layout for a permission list, used for interop marshalling.
 */
using System.Runtime.InteropServices;

namespace TalvoTro.Dominio.DTO.Permissoes;

/// <summary>
/// With Pack = 1 there is no padding: 2 bytes for NPerm plus 255 × 4 bytes of entries gives 1022
/// bytes.
/// </summary>
[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TLstPermissoes
{
    public short NPerm;

    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 255)]
    public TPermissao[] Permissoes;
}

[StructLayout(LayoutKind.Sequential, Pack = 1)]
public struct TPermissao
{
    public short PagIni;
    public short PagFim;
}
