/*
 * Carries two settable short values, PagIni and PagFim, unvalidated.
 */
namespace TalvoTro.Dominio.DTO.Permissoes
{
    public class DadosPermissaoDTO
    {
        public short PagIni { get; set; }
        public short PagFim { get; set; }
    }
}
