/*
 * One order as the order list endpoint returns it, deserialized by PedidoViewModel.Pedido into a
 * list. Besides customer, address, payment and courier data, it holds per-field visibility flags
 * and two colors, so a view can decide what to show for each order without more logic.
 */
using System;
using System.Drawing;

namespace BelveTix.DTO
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
        /// <summary>
        /// Amount to collect and change are strings, not numbers, so any formatting comes from the
        /// server.
        /// </summary>
        public string Receber { get; set; }
        public string Troco { get; set; }


        public DateTime DataPedido { get; set; }
        /// <summary>
        /// Nullable dates mean the event has not happened yet. Each one that is shown also has a
        /// string twin holding ready-made text.
        /// </summary>
        public DateTime? DataCombinada { get; set; }
        public string DataCombinadaString { get; set; }
        public string DataConclusaoPedidoString { get; set; }

        public string TelefoneColaborador { get; set; }
        public string CodColaborador { get; set; }
        public string NomeColaborador { get; set; }
        /// <summary>
        /// StatusEntrega, IniciouEntrega and Ocorrencia are independent flags. No code in this
        /// class keeps them consistent with each other or with DataConclusaoPedido.
        /// </summary>
        public bool StatusEntrega { get; set; }
        public DateTime? DataConclusaoPedido { get; set; }
        public DateTime? DataProcAguardandoCliente { get; set; }
        /// <summary>
        /// An integer count that travels with each order. Nothing here ties it to the length of the
        /// returned list.
        /// </summary>
        public int CountPedido { get; set; }

        public string Distancia { get; set; }
        public string PrevisaoChegada { get; set; }

        public bool IniciouEntrega { get; set; }

        public string FormaPagamento { get; set; }

        public bool Ocorrencia { get; set; }

        /// <summary>
        /// The flags come in pairs for each displayed field. The Legenda flag controls the caption,
        /// the other controls the value, so a field can show one without the other.
        /// </summary>
        public bool IsVisibleNumeroPedidoLegenda { get; set; }
        public bool IsVisibleNumeroPedido { get; set; }

        public bool IsVisibleNomeClienteLegenda { get; set; }
        public bool IsVisibleNomeCliente { get; set; }

        public bool IsVisibleTelefoneLegenda { get; set; }
        public bool IsVisibleTelefone { get; set; }

        public bool IsVisibleIdPedidoExternoLegenda { get; set; }
        public bool IsVisibleIdPedidoExterno { get; set; }

        public bool IsVisibleDataCombinadaLegenda { get; set; }
        public bool IsVisibleDataCombinada { get; set; }

        public bool IsVisibleEnderecoEntregaLegenda { get; set; }
        public bool IsVisibleEnderecoEntrega { get; set; }

        public bool IsVisibleObservacaoLegenda { get; set; }
        public bool IsVisibleObservacao { get; set; }

        public bool IsVisibleIdDistanciaLegenda { get; set; }
        public bool IsVisibleIdDistancia { get; set; }

        public bool IsVisiblePrevisaoChegadaLegenda { get; set; }
        public bool IsVisiblePrevisaoChegada { get; set; }

        public bool IsVisibleDetalhesPedidoLegenda { get; set; }
        public bool IsVisibleDetalhesPedido { get; set; }

        public bool IsVisibleFormaPagamentoLegenda { get; set; }
        public bool IsVisibleFormaPagamento { get; set; }

        public bool IsVisibleValorReceberLegenda { get; set; }
        public bool IsVisibleValorReceber { get; set; }

        public bool IsVisibleValorTrocoLegenda { get; set; }
        public bool IsVisibleValorTroco { get; set; }

        /// <summary>
        /// Visibility of the main frame and of the agreed-date frame, as a whole.
        /// </summary>
        public bool IsVisibleFramePrincipal { get; set; }
        public bool IsVisibleFrameDataCombinada{ get; set; }

        /// <summary>
        /// Turn on each action button for the order: start delivery, waiting for customer, confirm,
        /// and the two navigation apps.
        /// </summary>
        public bool IsVisibleBtnIniciarEntrega { get; set; }
        public bool IsVisibleBtnAguardandoCliente { get; set; }
        public bool IsVisibleBtnConfirmarEntrega { get; set; }
        public bool IsVisibleBtnWaze { get; set; }
        public bool IsVisibleBtnGoogleMaps { get; set; }


        /// <summary>
        /// System.Drawing colors that let each order set how its payment method and amount are
        /// shown.
        /// </summary>
        public Color ColorFormaPagamento { get; set; }
        public Color ColorValorReceber { get; set; }
    }
}
