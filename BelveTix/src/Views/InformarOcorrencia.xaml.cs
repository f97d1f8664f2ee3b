/*
 * A page that lists the courier's current orders and lets them ask for help through WhatsApp. Each
 * time the page appears, GetPedidos loads the orders from PedidoViewModel, builds display rows
 * from them, binds the rows to PedidosCollection and toggles the "no orders" label. When a row's
 * button is pressed, the handler records an occurrence for that order through
 * InformarOcorrenciaViewModel. It then opens a wa.me link with a prefilled message to the
 * emergency phone and reloads the list. The label's visibility, set by GetPedidos, later decides
 * which message text is sent.
 */
using BelveTix.DTO;
using BelveTix.Helpers;
using BelveTix.ViewModel;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using DalveZo;
using Rg.Plugins.Popup.Services;

namespace BelveTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class InformarOcorrencia : ContentPage
    {
        /// <summary>
        /// Passed to both view models; it is set to false and never changed in this class.
        /// </summary>
        private bool Debug = false;

        /// <summary>
        /// Exceptions from InitializeComponent are swallowed, so a failed layout load leaves an
        /// empty page instead of crashing.
        /// </summary>
        public InformarOcorrencia()
        {
            try
            {
                InitializeComponent();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Reloads the orders every time the page is shown, including when returning from the
        /// opened WhatsApp link.
        /// </summary>
        protected override void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                GetPedidos();
            }
            catch (Exception)
            {
            }
        }

        internal async void GetPedidos()
        {
            try
            {
                // Access data for the view model call, taken from the logged-in user's session.
                AcessoDTO Acesso = new AcessoDTO()
                {
                    CodOrganizacao = SessaoHelpers.UsuarioLogado.CodOrganizacao,
                    CodEmpresa = SessaoHelpers.UsuarioLogado.CodEmpresa,
                    SenhaUsuario = SessaoHelpers.UsuarioLogado.LoginUsuario
                };

                // Sorting by IniciouEntrega in descending order puts the delivery started last at
                // the top.
                var ListaPedidos = (await new PedidoViewModel().Pedido(Debug, Acesso)).OrderByDescending(x => x.IniciouEntrega).ToList();

                // When there are no orders, the else branch binds a single placeholder row with
                // every field hidden.
                if (ListaPedidos != null && ListaPedidos.Count > 0)
                {
                    var ListaPedidosSelecionado = new List<PedidoDTO>();
                    foreach (var item in ListaPedidos)
                    {
                        // Only orders with a CodPedido become rows; the first such order hides the
                        // "no orders" label.
                        if (!String.IsNullOrEmpty(item.CodPedido))
                        {
                            IsFieldsVisibleTrue();
                            var PedidosModel = new PedidoDTO()
                            {
                                CodPedido = item.CodPedido,
                                IsVisibleNumeroPedidoLegenda = true,
                                IsVisibleNumeroPedido = true,
                                NomeCliente = item.NomeCliente,
                                IsVisibleNomeClienteLegenda = true,
                                IsVisibleNomeCliente = true
                            };

                            if (!String.IsNullOrEmpty(item.TelefoneCliente))
                            {
                                PedidosModel.IsVisibleTelefoneLegenda = true;
                                PedidosModel.IsVisibleTelefone = true;
                                PedidosModel.TelefoneCliente = item.TelefoneCliente;
                            }
                            // The agreed date is cut to its time of day and parsed back, so
                            // 14:30:00 on any day becomes 14:30:00 on the current date.
                            PedidosModel.DataCombinada = Convert.ToDateTime(Convert.ToDateTime(item.DataCombinada).ToString("HH:mm:ss"));
                            PedidosModel.IsVisibleDataCombinadaLegenda = true;
                            PedidosModel.IsVisibleFrameDataCombinada = true;
                            PedidosModel.IsVisibleDataCombinada = true;
                            PedidosModel.EnderecoCliente = item.EnderecoCliente;
                            ListaPedidosSelecionado.Add(PedidosModel);
                        }
                        else if (ListaPedidosSelecionado.Count == 0)
                        {
                            IsFieldsVisibleFalse();
                        }
                        // Without order selection permission, only the first order in sort order
                        // is considered. If that order has no CodPedido, an empty list is bound
                        // and the label stays visible.
                        if (!SessaoHelpers.UsuarioLogado.PermiteSelecaoPedido)
                        {
                            break;
                        }
                    }
                    PedidosCollection.ItemsSource = ListaPedidosSelecionado;
                }
                else
                {
                    IsFieldsVisibleFalse();
                    var Model = new List<PedidoDTO>();
                    // The placeholder row has a null CodPedido. Pressing its button converts that
                    // to 0, skips recording the occurrence and sends the short message.
                    Model.Add(new PedidoDTO()
                    {
                        IsVisibleNumeroPedidoLegenda = false,
                        IsVisibleNumeroPedido = false,
                        IsVisibleNomeClienteLegenda = false,
                        IsVisibleNomeCliente = false,
                        IsVisibleTelefoneLegenda = false,
                        IsVisibleTelefone = false,
                        IsVisibleDataCombinadaLegenda = false,
                        IsVisibleFrameDataCombinada = false,
                        IsVisibleDataCombinada = false
                    });
                    PedidosCollection.ItemsSource = Model;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Shows the "no orders" label; the name refers to the order fields being hidden.
        /// </summary>
        internal void IsFieldsVisibleFalse()
        {
            try
            {
                LblNaoHaPedidos.IsVisible = true;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Hides the "no orders" label.
        /// </summary>
        internal void IsFieldsVisibleTrue()
        {
            try
            {
                LblNaoHaPedidos.IsVisible = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Any failure in this sequence closes the loading popup and reports that WhatsApp could
        /// not be opened, including a failure to record the occurrence.
        /// </summary>
        private async void BtnInformarOcorrencia_Clicked(object sender, EventArgs e)
        {
            try
            {
                await PopupNavigation.Instance.PushAsync(new Popups.LoadingPopup(), true);
                var item = sender as Button;
                // The order is the BindingContext of the pressed button, so the row determines
                // which order is reported.
                var Pedido = item?.BindingContext as PedidoDTO;
                var NrPedido = Convert.ToInt32(Pedido.CodPedido);
                string NomeEntregador = new Security().Descriptografar(SessaoHelpers.UsuarioLogado.NomeUsuario);
                // The decrypted emergency number is prefixed with +55 and becomes the path of the
                // wa.me link.
                string TelefoneEmergencia = "+55" + new Security().Descriptografar(SessaoHelpers.UsuarioLogado.TelefoneEmergencia);
                string Texto = string.Empty;

                AcessoDTO Acesso = new AcessoDTO()
                {
                    CodOrganizacao = SessaoHelpers.UsuarioLogado.CodOrganizacao,
                    CodEmpresa = SessaoHelpers.UsuarioLogado.CodEmpresa,
                    SenhaUsuario = SessaoHelpers.UsuarioLogado.LoginUsuario
                };

                // The occurrence is recorded before the message is built, and only for a real
                // order.
                if (!String.IsNullOrEmpty(Pedido.CodPedido)) await new InformarOcorrenciaViewModel().Ocorrencia(Debug, Acesso, NrPedido);

                // The label is visible when no order with a CodPedido was read. Then the message
                // leaves out the order, customer and address.
                if (LblNaoHaPedidos.IsVisible)
                {
                    Texto = "*!!! ATENÇÃO !!!* O entregador "
                            + NomeEntregador
                            + " está solicitando ajuda. Entre em contato o mais rápido possível para resolver a situação.";
                }
                else
                {
                    // Pairs of asterisks mark bold spans in WhatsApp's message formatting.
                    Texto = "*!!! ATENÇÃO !!!* O entregador "
                            + NomeEntregador
                            + " está solicitando ajuda."
                            + " Ele está com o *pedido número "
                            + Pedido.CodPedido
                            + "*, referente ao *cliente "
                            + Pedido.NomeCliente
                            + "*, localizado no *endereço "
                            + Pedido.EnderecoCliente
                            + "*. Entre em contato o mais rápido possível para resolver a situação.";
                }

                // EscapeDataString percent-encodes spaces, accented letters and punctuation so the
                // whole message fits in the text query parameter.
                Uri uri = new Uri("https://wa.me/" + TelefoneEmergencia + "?text=" + Uri.EscapeDataString(Texto));

                Device.OpenUri(uri);

                // GetPedidos is async void and not awaited, so the list refresh runs while the
                // alert is shown and the popup is closed.
                GetPedidos();

                DisplayAlert("Aviso", "Verifique se a mensagem foi enviada para o número de WhatsApp do restaurante. Caso tenha sido envida, por favor aguarde que entraremos em contato o mais rápido possível.", "OK");

                // Closes the loading popup pushed at the start of the handler.
                await PopupNavigation.Instance.PopAsync(true);
            }
            catch (Exception)
            {
                await PopupNavigation.Instance.PopAsync(true);

                DisplayAlert("Erro", "Não foi possível abrir o WhatsApp.", "OK");
            }
        }
    }
}
