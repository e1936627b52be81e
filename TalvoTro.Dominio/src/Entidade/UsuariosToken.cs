/*
 * Holds strings IdUserToken and Token, an integer UserNum and two nullable DateTimes, all
 * settable.
 */
using System;

namespace TalvoTro.Dominio.Entidade
{
    public class UsuariosToken
    {
        public string IdUserToken { get; set; }
        public int UserNum { get; set; }
        public string Token { get; set; }
        public DateTime? DataCriacao { get; set; }
        public DateTime? DataAlteracao { get; set; }
    }
}
