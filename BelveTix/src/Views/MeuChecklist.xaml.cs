/*
 * Lists the session user's orders with payment details and totals. Each time the page appears it
 * clears the total labels, fetches payments from PagamentoViewModel using the session user's
 * codes, and converts each item into a display PedidoDTO. It sums the change amounts as it goes,
 * then fills the count and change labels and the list. A null or empty result shows the no-orders
 * label and empties the list instead.
 */
using BelveTix.DTO;
using BelveTix.Helpers;
using BelveTix.ViewModel;
using System;
using System.Collections.Generic;
using System.Globalization;
using Xamarin.Forms;

namespace BelveTix.Views
{
    public partial class MeuChecklist : ContentPage
    {
        /// <summary>
        /// Never assigned here, so it keeps its default of false and is passed as false to the
        /// payment lookup.
        /// </summary>
        private bool Debug;

        #region Construtor

        public MeuChecklist()
        {
            try
            {
                InitializeComponent();
                // Labels are cleared as soon as the page is built, before any data has loaded.
                CleanFields();

            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Métodos

        /// <summary>
        /// Carrega a informação na tela de pagamento
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();

                // Runs on every appearance, so returning to the page reloads the list.
                GetPagamentos();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Busca a informação dos pagamento(s)
        /// </summary>
        internal async void GetPagamentos()
        {
            try
            {
                //Limpa os campos
                CleanFields();

                AcessoDTO acesso = new AcessoDTO()
                {
                    CodOrganizacao = SessaoHelpers.UsuarioLogado.CodOrganizacao,
                    CodEmpresa = SessaoHelpers.UsuarioLogado.CodEmpresa,
                    SenhaUsuario = SessaoHelpers.UsuarioLogado.LoginUsuario
                };

                // The method is async void, so its caller cannot await it and this method's own
                // catch is the only one that sees errors raised after this await.
                var retorno = await new PagamentoViewModel().Pagamento(Debug, acesso);

                //Valida se existe pedido(s)
                if (retorno != null && retorno.Count > 0)
                {
                    //Esconde a Legenda
                    LblNaoHaPedidos.IsVisible = false;

                    List<PedidoDTO> pedidos = new List<PedidoDTO>();

                    decimal troco = 0;

                    //Adiciona dentro da lista de pedido
                    foreach (var item in retorno)
                    {
                        // Pipe-separated items become space-separated, for example "Queijo|Bacon"
                        // becomes "Queijo Bacon".
                        var ingredientes = string.Join(" ", item.DescricaoPedido.Split('|'));

                        // The amount arrives with a dot as its decimal separator, so it is parsed
                        // the same way whatever the device's culture; the running total stays in
                        // decimal to avoid rounding.
                        troco = troco + Convert.ToDecimal(item.Troco, CultureInfo.InvariantCulture);

                        pedidos.Add(new PedidoDTO
                        {
                            CodPedido = item.CodPedido,
                            NomeCliente = item.NomeCliente,
                            FormaPagamento = item.FormaPagamento,
                            Receber = "R$ " + item.Receber.Replace(".", ","),
                            Troco = "R$ " + item.Troco.Replace(".", ","),
                            DescricaoPedido = ingredientes
                        });
                    }

                    LblTotalPedidos.Text = "Total de pedido(s): " + retorno.Count.ToString();

                    // Unlike the per-item strings, the total is formatted with the device's
                    // current culture and has no "R$ " prefix.
                    LblTotalTroco.Text = "Total de troco: " +troco.ToString();

                    PedidosCollection.ItemsSource = pedidos;

                }
                else
                {
                    //Exibi a Legenda
                    LblNaoHaPedidos.IsVisible = true;
                    // Without this reset, the previous order list would stay visible after a
                    // refresh returns nothing.
                    PedidosCollection.ItemsSource = null;
                }


            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Also runs at the start of every fetch, so earlier totals do not stay visible while the
        /// request is in progress.
        /// </summary>
        internal void CleanFields()
        {
            try
            {
                LblTotalPedidos.Text = string.Empty;

                LblTotalTroco.Text = string.Empty;
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
