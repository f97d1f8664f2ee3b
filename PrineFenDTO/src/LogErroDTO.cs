/*
 * Holds one LogErroDTO entry: a user code, a DateTime, and the strings CRUDLogErro,
 * TelaSistemaLogErro and ExceptionLogErro.
 */
using System;

namespace PrineFen.DTO
{
    public class LogErroDTO
    {
        public string CodUsuarioLogErro { get; set; }
        public DateTime DataLogErro { get; set; }
        public string CRUDLogErro { get; set; }
        public string TelaSistemaLogErro { get; set; }
        public string ExceptionLogErro { get; set; }
    }
}
