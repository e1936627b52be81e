/*
 * Carries a string Codativo and an integer Pagbc, both settable.
 */
namespace TalvoTro.Dominio.Entidade
{
    public class AtivoDados
    {
        public string Codativo { get; set; }
        public int Pagbc { get; set; }
    }
}
