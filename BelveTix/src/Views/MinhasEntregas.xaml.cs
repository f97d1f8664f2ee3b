/*
 * Loads the logged-in user's order history through HistoricoViewModel each time the page appears
 * and shows it in a collection view with a total count, or shows an empty-state label instead.
 * Each returned item becomes a display DTO with money and times formatted as text. Every method
 * swallows its exceptions, so a failure leaves the screen as it was.
 */
using BelveTix.DTO;
using BelveTix.Helpers;
using BelveTix.ViewModel;
using System;
using System.Collections.Generic;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MinhasEntregas : ContentPage
    {
        /// <summary>
        /// Passed unchanged as the first argument to HistoricoPedido on every fetch.
        /// </summary>
        private bool Debug = false;

        public MinhasEntregas()
        {
            try
            {
                InitializeComponent();
                CleanFields();
            }
            catch (Exception)
            { }
        }

        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // Runs on every appearance, so the list refreshes on return; being async void,
                // OnAppearing returns before the data arrives.
                GetHistoricoPedidos();
            }
            catch (Exception)
            { }
        }

        internal async void GetHistoricoPedidos()
        {
            try
            {
                // Needs SessaoHelpers.UsuarioLogado set beforehand; otherwise the exception is
                // swallowed and nothing changes.
                AcessoDTO usuario = new BelveTix.DTO.AcessoDTO
                {
                    CodOrganizacao = SessaoHelpers.UsuarioLogado.CodOrganizacao,
                    CodEmpresa = SessaoHelpers.UsuarioLogado.CodEmpresa,
                    SenhaUsuario = SessaoHelpers.UsuarioLogado.LoginUsuario
                };
                var obj = await new HistoricoViewModel().HistoricoPedido(Debug, usuario);

                if (obj != null && obj.Count > 0)
                {
                    LblNaoHaPedidos.IsVisible = false;
                    // For example, three items give "Total de pedido(s): 3".
                    LblTotalPedidos.Text = "Total de pedido(s): " + obj.Count;

                    List<PedidoDTO> listaPedidos = new List<PedidoDTO>();
                    foreach (var item in obj)
                    {
                        // Money swaps "." for ",", so Receber "12.50" shows as "R$ 12,50"; only
                        // the time of day is kept, and a missing agreed date shows "00:00:00".
                        PedidoDTO pedidoDTO = new PedidoDTO()
                        {
                            CodPedido = item.CodPedido,
                            NomeCliente = item.NomeCliente,
                            FormaPagamento = item.FormaPagamento,
                            Receber = "R$ " + item.Receber.Replace(".", ","),
                            Troco = "R$ " + item.Troco.Replace(".", ","),
                            DataCombinadaString = item.DataCombinada != null ? item.DataCombinada.Value.ToString("HH:mm:ss") : "00:00:00",
                            DataConclusaoPedidoString = item.DataConclusaoPedido.Value.ToString("HH:mm:ss")
                        };

                        listaPedidos.Add(pedidoDTO);
                    }

                    // Assigning a new list replaces the previous items rather than appending.
                    PedidosCollection.ItemsSource = listaPedidos;
                }
                else
                {
                    LblNaoHaPedidos.IsVisible = true;
                    // Clears the count so an earlier total doesn't stay on screen.
                    CleanFields();
                    PedidosCollection.ItemsSource = null;
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Resets only the total label; the list and the empty-state label are left to the caller.
        /// </summary>
        internal void CleanFields()
        {
            try
            {
                LblTotalPedidos.Text = string.Empty;
            }
            catch (Exception)
            { }
        }
    }
}
