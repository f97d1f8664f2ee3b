/*
 * Request payload for the order endpoints: PedidoViewModel serializes it as the JSON body of each
 * call. It carries the login, password and token, the user, network and resource scope, plus the
 * organization and company codes inherited from BaseDTO.
 */
using System;
using System.Collections.Generic;

namespace BelveTix.DTO
{
    public class AcessoDTO : BaseDTO
    {
        public string LoginUsuario { get; set; }
        public string SenhaUsuario { get; set; }
        public string TokenAcesso { get; set; }

        public string CodUsuario { get; set; }
        /// <summary>
        /// Nullable, so the network code can be left absent in the serialized body, not sent as
        /// zero.
        /// </summary>
        public int? CodRede { get; set; }
        /// <summary>
        /// Several resource codes per request, so this is a list; it may be null when unset.
        /// </summary>
        public List<string> CodRecurso { get; set; }

        public DateTime DataProcAcesso { get; set; }

        public string CodigoPedido { get; set; }

        public string TelefoneEmergencia { get; set; }

        public bool PermiteSelecaoPedido { get; set; }
    }
}
