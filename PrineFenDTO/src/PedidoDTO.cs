/*
 * Extends BaseDTO with fields of its own and redeclares CodCliente, CodPedido and TelefoneCliente,
 * which hides the base versions. A PedidoDTO read through a BaseDTO reference therefore sees
 * separate values, which stay null unless set separately.
 */
using System;

namespace PrineFen.DTO
{
    public class PedidoDTO : BaseDTO
    {
        public int ID { get; set; }

        public string IdExterno { get; set; }
        public string CodCliente { get; set; }
        public string CodPedido { get; set; }
        public string NomeCliente { get; set; }

        public string EnderecoCliente { get; set; }
        public string Observacao { get; set; }
        public string TelefoneCliente { get; set; }
        public string DescricaoPedido { get; set; }
        public string Receber { get; set; }
        public string Troco { get; set; }
        /// <summary>
        /// DataPedido is non-nullable and defaults to DateTime.MinValue, whereas DataCombinada and
        /// the completion dates below are nullable.
        /// </summary>
        public DateTime DataPedido { get; set; }
        public DateTime? DataCombinada { get; set; }
        public string TelefoneColaborador { get; set; }
        public string CodColaborador { get; set; }
        public string NomeColaborador { get; set; }
        public bool StatusEntrega { get; set; }
        public DateTime? DataConclusaoPedido { get; set; }
        public DateTime? DataProcAguardandoCliente { get; set; }
        public int CountPedido { get; set; }
        /// <summary>
        /// Distancia and PrevisaoChegada are text, so callers format or parse them themselves.
        /// </summary>
        public string Distancia { get; set; }
        public string PrevisaoChegada { get; set; }
        public bool IniciouEntrega { get; set; }
        public string FormaPagamento { get; set; }
        public bool Ocorrencia { get; set; }
    }
}
