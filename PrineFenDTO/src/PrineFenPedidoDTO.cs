/*
 * Standalone PrineFenPedidoDTO record that does not derive from BaseDTO. It keeps both CodPedidoPM
 * and CodPedido, and stores the client coordinates in a single LatLngCliente string.
 */
using System;

namespace PrineFen.DTO
{
    public class PrineFenPedidoDTO
    {
        public string CodOrganizacao { get; set; }
        public string CodEmpresa { get; set; }
        public string CodCliente { get; set; }
        public string CodPedidoPM { get; set; }
        public string CodPedido { get; set; }
        public string NomeCliente { get; set; }
        public string EnderecoCliente { get; set; }
        public string LatLngCliente { get; set; }
        public string Observacao { get; set; }
        public string TelefoneCliente { get; set; }
        public string DescricaoPedido { get; set; }
        public string Receber { get; set; }
        public string Troco { get; set; }
        public string FormaPagamento { get; set; }
        public DateTime DataPedido { get; set; }
        public string TelefoneColaborador { get; set; }
        public string CodColaborador { get; set; }
        public string NomeColaborador { get; set; }
        public bool StatusEntrega { get; set; }
        /// <summary>
        /// DataConclusaoPedido is a plain DateTime here, so an unfinished record shows
        /// DateTime.MinValue rather than null as in PedidoDTO.
        /// </summary>
        public DateTime DataConclusaoPedido { get; set; }
        /// <summary>
        /// Lido and UsaEtiqueta default to false when not set.
        /// </summary>
        public bool Lido { get; set; }
        public bool UsaEtiqueta { get; set; }
        public string ArquivoPmConfig { get; set; }

    }
}
