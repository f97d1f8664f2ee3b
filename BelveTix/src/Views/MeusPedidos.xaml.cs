/*
 * Shows the logged-in user's delivery orders as cards and moves each order through the delivery
 * steps. Each time the page appears, GetPedidos fetches the orders for the session's organization
 * and company. It turns each order with a code into a display PedidoDTO whose flags and colours
 * decide which fields and buttons the card shows, then binds the list to PedidosCollection. The
 * card buttons call PedidoViewModel to start the delivery, mark that the courier is waiting, or
 * confirm delivery, and reload the list on success; two more buttons open the address in a
 * navigation app. Every method swallows its exceptions, so a failure leaves the page as it was.
 */
using BelveTix.DTO;
using BelveTix.ViewModel;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Rg.Plugins.Popup.Services;
using BelveTix.Popups;
using BelveTix.Helpers;

namespace BelveTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MeusPedidos : ContentPage
    {
        /// <summary>
        /// Readonly and assigned nowhere, so it stays false in every PedidoViewModel call made
        /// here.
        /// </summary>
        private readonly bool Debug;
        /// <summary>
        /// Starts in the empty state: the "no orders" label is shown, the total label is hidden and
        /// its text is blank until GetPedidos finds a valid order.
        /// </summary>
        public MeusPedidos()
        {
            try
            {
                InitializeComponent();
                IsFieldsVisibleFalse();
                CleanFields();
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Reloads the orders every time the page comes into view, resetting the labels first so a
        /// failed or empty load still shows the "no orders" state.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                IsFieldsVisibleFalse();
                GetPedidos();

            }
            catch (Exception) { }
        }
        /// <summary>
        /// Async void, so callers cannot await it; the list and labels change whenever the server
        /// answer arrives. A fresh PedidoDTO is built per order, so visibility flags not set below
        /// keep their default values.
        /// </summary>
        internal async void GetPedidos()
        {
            try
            {
                // The same session fields are sent with every request on this page.
                AcessoDTO acessoDTO = new AcessoDTO
                {
                    CodOrganizacao = SessaoHelpers.UsuarioLogado.CodOrganizacao,
                    CodEmpresa = SessaoHelpers.UsuarioLogado.CodEmpresa,
                    SenhaUsuario = SessaoHelpers.UsuarioLogado.LoginUsuario
                };
                List<PedidoDTO> _listaPedidos = await new PedidoViewModel().Pedido(Debug, acessoDTO);
                // Orders whose delivery has started come first; the rest keep their server order,
                // since OrderByDescending is a stable sort.
                _listaPedidos = _listaPedidos.OrderByDescending(x => x.IniciouEntrega == true).ToList();
                // An empty result shows the "no orders" state and clears the bound list.
                if (_listaPedidos != null && _listaPedidos.Count > 0)
                {
                    List<PedidoDTO> _listaTratada = new List<PedidoDTO>();
                    foreach (var item in _listaPedidos)
                    {
                        // Orders without a code get no card.
                        if (!string.IsNullOrEmpty(item.CodPedido))
                        {
                            // A valid order shows the total label and hides the "no orders" label.
                            // An item without CodPedido reverses this only while no card was built.
                            IsFieldsVisibleTrue();
                            PedidoDTO _dto = new PedidoDTO();
                            // Overwritten for every valid order, so the label shows CountPedido
                            // from the last card built.
                            LblTotalPedidos.Text = $"Total de pedido(s): {item.CountPedido}";
                            _dto.CodPedido = item.CodPedido;
                            _dto.NomeCliente = item.NomeCliente;
                            // Phone, external id, observation, distance and arrival estimate each
                            // get their label and value only when the source field is non-empty.
                            if (!string.IsNullOrEmpty(item.TelefoneCliente))
                            {
                                _dto.IsVisibleTelefoneLegenda = true;
                                _dto.IsVisibleTelefone = true;
                                _dto.TelefoneCliente = item.TelefoneCliente;
                            }
                            if (!string.IsNullOrEmpty(item.IdExterno))
                            {
                                _dto.IsVisibleIdPedidoExternoLegenda = true;
                                _dto.IsVisibleIdPedidoExterno = true;
                                _dto.IdExterno = item.IdExterno;
                            }
                            // Only the time of day is kept: the value is printed as "HH:mm:ss" and
                            // parsed again, which gives that time on the current date, e.g.
                            // 14:30:00 on any day becomes today at 14:30:00.
                            _dto.DataCombinada = Convert.ToDateTime(Convert.ToDateTime(item.DataCombinada).ToString("HH:mm:ss"));
                            _dto.EnderecoCliente = item.EnderecoCliente;
                            //Detalhes do pedido
                            if (item.DescricaoPedido.Contains("|"))
                            {
                                // Pipe-separated item parts are each followed by a space, as on
                                // the checklist, e.g. "2x A|1x B|" becomes "2x A 1x B ". Empty parts,
                                // such as the one after a trailing pipe, are dropped. A null
                                // DescricaoPedido throws here and aborts the whole refresh.
                                List<string> list_dp = item.DescricaoPedido.Split('|').Where(x => !string.IsNullOrEmpty(x)).ToList();
                                foreach (var item_dp in list_dp)
                                {
                                    _dto.DescricaoPedido += item_dp + " ";
                                }
                            }
                            else
                            {
                                _dto.DescricaoPedido = item.DescricaoPedido;
                            }
                            //Forma de pagamento
                            if (!string.IsNullOrEmpty(item.FormaPagamento))
                            {
                                // Payment in cash shows the amount to collect with the method in
                                // red. Any other method shows "Pedido já foi pago." in lawn green
                                // with the method in dark orange.
                                _dto.FormaPagamento = item.FormaPagamento;
                                //Forma de pagamento = DINHEIRO
                                if (item.FormaPagamento.Equals("DINHEIRO", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    _dto.ColorFormaPagamento = Color.Red;
                                    _dto.IsVisibleValorReceberLegenda = true;
                                    _dto.IsVisibleValorReceber = true;
                                    // Receber is a string: the dot becomes a comma behind the
                                    // currency symbol, e.g. "12.50" is shown as "R$ 12,50".
                                    _dto.Receber = string.Format("R$ {0}", item.Receber.Replace(".", ","));
                                }
                                if (!item.FormaPagamento.Equals("DINHEIRO", StringComparison.InvariantCultureIgnoreCase))
                                {
                                    _dto.ColorFormaPagamento = Color.DarkOrange;
                                    _dto.IsVisibleValorReceberLegenda = true;
                                    _dto.IsVisibleValorReceber = true;
                                    _dto.Receber = "Pedido já foi pago.";
                                    _dto.ColorValorReceber = Color.LawnGreen;
                                }
                            }
                            else
                            {
                                // With no payment method the card shows "NÃO INFORMADO" in red and
                                // the amount to collect, as for cash.
                                _dto.FormaPagamento = "NÃO INFORMADO";
                                _dto.ColorFormaPagamento = Color.Red;

                                _dto.IsVisibleValorReceberLegenda = true;
                                _dto.IsVisibleValorReceber = true;
                                _dto.Receber = string.Format("R$ {0}", item.Receber.Replace(".", ","));
                            }
                            //Valor a receber (an order already paid keeps its message)
                            if (_dto.Receber != "Pedido já foi pago." && Convert.ToDecimal(item.Receber) > 0)
                            {
                                // Reached only when the order is not marked as paid and Receber is
                                // above zero, e.g. "0" skips this branch and hides the amount.
                                _dto.IsVisibleValorReceberLegenda = true;
                                _dto.IsVisibleValorReceber = true;
                                _dto.Receber = string.Format("R$ {0}", item.Receber.Replace(".", ","));
                            }
                            else if (_dto.Receber != "Pedido já foi pago.")
                            {
                                // A zero or negative amount hides the line even though it was set
                                // visible above.
                                _dto.IsVisibleValorReceberLegenda = false;
                                _dto.IsVisibleValorReceber = false;
                            }
                            //Valor do troco
                            if (Convert.ToDecimal(item.Troco) > 0)
                            {
                                // Change is shown only for a positive Troco, formatted the same
                                // way as Receber.
                                _dto.IsVisibleValorTrocoLegenda = true;
                                _dto.IsVisibleValorTroco = true;
                                _dto.Troco = string.Format("R$ {0}", item.Troco.Replace(".", ","));
                            }
                            else
                            {
                                _dto.IsVisibleValorTrocoLegenda = false;
                                _dto.IsVisibleValorTroco = false;
                            }
                            //Observação
                            if (!string.IsNullOrEmpty(item.Observacao))
                            {
                                _dto.IsVisibleObservacaoLegenda = true;
                                _dto.IsVisibleObservacao = true;
                                _dto.Observacao = item.Observacao;
                            }

                            //Distancia
                            if (!string.IsNullOrEmpty(item.Distancia))
                            {
                                _dto.IsVisibleIdDistanciaLegenda = true;
                                _dto.IsVisibleIdDistancia = true;
                                _dto.Distancia = item.Distancia;
                            }

                            //Previsão de chegada
                            if (!string.IsNullOrEmpty(item.PrevisaoChegada))
                            {
                                _dto.IsVisiblePrevisaoChegadaLegenda = true;
                                _dto.IsVisiblePrevisaoChegada = true;
                                _dto.PrevisaoChegada = item.PrevisaoChegada;
                            }
                            //Se entrega não foi iniciada [Exibe botão para iniciar entrega]
                            if (!item.IniciouEntrega)
                            {
                                // Not started: only the start button shows. The address shows only
                                // when the user may select orders.
                                _dto.IsVisibleBtnIniciarEntrega = true;
                                _dto.IsVisibleBtnAguardandoCliente = false;
                                _dto.IsVisibleBtnConfirmarEntrega = false;
                                if (SessaoHelpers.UsuarioLogado.PermiteSelecaoPedido)
                                {
                                    _dto.IsVisibleEnderecoEntregaLegenda = true;
                                    _dto.IsVisibleEnderecoEntrega = true;
                                }
                            }
                            //Se entrega foi iniciada
                            if (item.IniciouEntrega)
                            {
                                // Started orders show one button at a time: "waiting for customer"
                                // until DataProcAguardandoCliente is set, then "confirm delivery".
                                _dto.EnderecoCliente = item.EnderecoCliente;
                                //Se não está aguardando o cliente [Exibe botão informando que está aguardando o cliente]
                                if (item.DataProcAguardandoCliente == null)
                                {
                                    // The navigation buttons show only while driving, between
                                    // starting the delivery and marking the wait.
                                    _dto.IsVisibleBtnIniciarEntrega = false;
                                    _dto.IsVisibleBtnAguardandoCliente = true;
                                    _dto.IsVisibleBtnConfirmarEntrega = false;
                                    _dto.IsVisibleEnderecoEntregaLegenda = true;
                                    _dto.IsVisibleEnderecoEntrega = true;
                                    _dto.IsVisibleBtnWaze = true;
                                    _dto.IsVisibleBtnGoogleMaps = true;
                                }
                                else //Se já está aguardando o cliente, exibe botão para confirmar a entrega
                                {
                                    // Once waiting is recorded the navigation buttons are hidden
                                    // and only confirmation remains.
                                    _dto.IsVisibleBtnIniciarEntrega = false;
                                    _dto.IsVisibleBtnAguardandoCliente = false;
                                    _dto.IsVisibleBtnConfirmarEntrega = true;
                                    _dto.IsVisibleEnderecoEntregaLegenda = true;
                                    _dto.IsVisibleEnderecoEntrega = true;
                                    _dto.IsVisibleBtnWaze = false;
                                    _dto.IsVisibleBtnGoogleMaps = false;
                                }
                            }
                            _listaTratada.Add(_dto);
                        }
                        else if (_listaTratada.Count == 0)
                        {
                            // A codeless order hides the total only while no card has been built
                            // yet, so one appearing after valid orders leaves the total shown.
                            IsFieldsVisibleFalse();
                        }
                        // Without order selection the loop stops after the first order, so at most
                        // one card is shown, which is a started delivery whenever one exists given
                        // the sort above.
                        if (!SessaoHelpers.UsuarioLogado.PermiteSelecaoPedido)
                        {
                            break;
                        }
                    }
                    // Replaces the whole source, so cards from the previous load do not remain.
                    PedidosCollection.ItemsSource = _listaTratada;

                }
                else
                {
                    IsFieldsVisibleFalse();
                    PedidosCollection.ItemsSource = null;
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Clears only the total label's text; visibility is handled by the two methods below.
        /// </summary>
        internal void CleanFields()
        {
            try
            {
                LblTotalPedidos.Text = string.Empty;
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Empty state: hides the total and shows the "no orders" label.
        /// </summary>
        internal void IsFieldsVisibleFalse()
        {
            try
            {
                LblTotalPedidos.IsVisible = false;
                LblNaoHaPedidos.IsVisible = true;
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Opposite of IsFieldsVisibleFalse: shows the total and hides the "no orders" label.
        /// </summary>
        internal void IsFieldsVisibleTrue()
        {
            try
            {
                LblTotalPedidos.IsVisible = true;
                LblNaoHaPedidos.IsVisible = false;
            }
            catch (Exception) { }
        }
        /// <summary>
        /// The clicked button's BindingContext is the PedidoDTO of its card, which gives the order
        /// code.
        /// </summary>
        private async void BtnIniciarEntrega_Clicked(object sender, EventArgs e)
        {
            try
            {
                await PopupNavigation.Instance.PushAsync(new LoadingPopup());
                var pedidoDTO = (sender as Button).BindingContext as PedidoDTO;
                // Unlike the other two step handlers, the order code goes inside AcessoDTO as the
                // value Criptografar returns for CodPedido, not as an int argument.
                var dto = new AcessoDTO
                {
                    CodOrganizacao = SessaoHelpers.UsuarioLogado.CodOrganizacao,
                    CodEmpresa = SessaoHelpers.UsuarioLogado.CodEmpresa,
                    SenhaUsuario = SessaoHelpers.UsuarioLogado.LoginUsuario,
                    CodigoPedido = new DalveZo.Security().Criptografar(pedidoDTO.CodPedido)
                };
                // Only a true result reloads the list; a false result leaves the card as it was.
                if (await new PedidoViewModel().IniciarEntrega(Debug, dto))
                {
                    CleanFields();
                    GetPedidos();
                }
                // GetPedidos is not awaited, so the loading popup closes before the reloaded list
                // arrives.
                await PopupNavigation.Instance.PopAsync();
            }
            catch (Exception) { await PopupNavigation.Instance.PopAsync(); }
        }
        private async void BtnAguardandoCliente_Clicked(object sender, EventArgs e)
        {
            try
            {
                await PopupNavigation.Instance.PushAsync(new LoadingPopup());
                var pedidoDTO = (sender as Button).BindingContext as PedidoDTO;
                // CodPedido must hold an integer; otherwise the conversion throws and the catch
                // only closes the popup.
                int codigoPedido = Convert.ToInt32(pedidoDTO.CodPedido);
                var dto = new AcessoDTO
                {
                    CodOrganizacao = SessaoHelpers.UsuarioLogado.CodOrganizacao,
                    CodEmpresa = SessaoHelpers.UsuarioLogado.CodEmpresa,
                    SenhaUsuario = SessaoHelpers.UsuarioLogado.LoginUsuario
                };
                // Same flow as starting the delivery: the loading popup shows during the call, and
                // the list reloads only when the server answers true.
                if (await new PedidoViewModel().AguardandoCliente(Debug, dto, codigoPedido))
                {
                    CleanFields();
                    GetPedidos();
                }
                await PopupNavigation.Instance.PopAsync();
            }
            catch (Exception) { await PopupNavigation.Instance.PopAsync(); }
        }
        private async void BtnConfirmarEntrega_Clicked(object sender, EventArgs e)
        {
            try
            {
                await PopupNavigation.Instance.PushAsync(new LoadingPopup());
                var pedidoDTO = (sender as Button).BindingContext as PedidoDTO;
                int codigoPedido = Convert.ToInt32(pedidoDTO.CodPedido);
                var dto = new AcessoDTO
                {
                    CodOrganizacao = SessaoHelpers.UsuarioLogado.CodOrganizacao,
                    CodEmpresa = SessaoHelpers.UsuarioLogado.CodEmpresa,
                    SenhaUsuario = SessaoHelpers.UsuarioLogado.LoginUsuario
                };


                // On success the reloaded list drives the card state: GetPedidos rebuilds every
                // card from the server data.
                if (await new PedidoViewModel().ConfirmarEntrega(Debug, dto, codigoPedido))
                {
                    CleanFields();
                    GetPedidos();
                }
                await PopupNavigation.Instance.PopAsync();
            }
            catch (Exception)
            {
                // Closes the loading popup pushed at the start whenever the request or the
                // conversion fails.
                await PopupNavigation.Instance.PopAsync();
            }
        }
        private void BtnWaze_Clicked(object sender, EventArgs e)
        {
            try
            {
                var pedidoDTO = (sender as Button).BindingContext as PedidoDTO;
                // The address is escaped so spaces and commas survive as one query value; a null
                // address throws and nothing opens.
                string encodedAddress = Uri.EscapeDataString(pedidoDTO.EnderecoCliente);
                Device.OpenUri(new Uri($"waze://?q={encodedAddress}&navigate=yes"));
            }
            catch (Exception) { }
        }
        private void BtnGoogleMaps_Clicked(object sender, EventArgs e)
        {
            try
            {
                var pedidoDTO = (sender as Button).BindingContext as PedidoDTO;
                var address = Uri.EscapeDataString(pedidoDTO.EnderecoCliente);
                // Uses the geo: scheme with 0,0 coordinates and the address as the search query,
                // leaving it to whichever installed app handles geo links.
                Device.OpenUri(new Uri("geo:0,0?q=" + address));
            }
            catch (Exception) { }
        }
    }
}
