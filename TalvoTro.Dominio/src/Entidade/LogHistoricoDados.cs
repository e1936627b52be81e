/*
 * Holds an integer id, five nullable strings and a DateTime, all settable.
 */
using System;

namespace TalvoTro.Dominio.Entidade
{
    public class LogHistoricoDados
    {
        public int IdLogHistorico { get; set; }
        public string? IpUsuario { get; set; }
        public string? Acao { get; set; }
        public string? Descricao { get; set; }
        public string? ComponenteAfetado { get; set; }
        public string? Parametros { get; set; }
        /// <summary>
        /// Not nullable, so unset it stays DateTime.MinValue.
        /// </summary>
        public DateTime DataCriacao { get; set; }
    }
}
