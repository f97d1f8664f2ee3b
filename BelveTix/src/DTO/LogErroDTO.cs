/*
 * Error log record: the user, when it happened, the operation and screen, and the exception text,
 * with the inherited organization and company codes.
 */
using System;

namespace BelveTix.DTO
{
    public class LogErroDTO : BaseDTO
    {
        public string CodUsuarioLogErro { get; set; }
        public DateTime DataLogErro { get; set; }
        public string CRUDLogErro { get; set; }
        public string TelaSistemaLogErro { get; set; }
        public string ExceptionLogErro { get; set; }
    }
}
