/*
 * Shell page that shows the app version, polls for new delivery orders and handles logout. On
 * construction it loads the version label, pops a popup, polls once at once and then every minute
 * on a timer. When the order poll reports pending orders, it plays a sound and shows one alert at
 * a time (guarded by IsAlertVisible), then ends the sound notice and stops the sound. Logout
 * clears the session, stops the location service and replaces the main page with LoginPage. The
 * Debug flag is passed to every version and order call, and failures while constructing or polling
 * clear the session.
 */
using BelveTix.DTO;
using BelveTix.Helpers;
using BelveTix.Services;
using BelveTix.ViewModel;
using BelveTix.Views;
using Rg.Plugins.Popup.Services;
using System;
using System.IO;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveTix
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AppShell : Shell
    {
        /// <summary>
        /// When true and the remote version differs from the embedded one, GetVersion rewrites the
        /// JSON instead of showing the update message.
        /// </summary>
        bool Debug = false;
        /// <summary>
        /// Set while the new-order alert is awaited, so a timer tick during that time neither opens
        /// a second alert nor ends the notice or stops the sound.
        /// </summary>
        bool IsAlertVisible = false;

        public AppShell()
        {
            try
            {
                InitializeComponent();
                GetVersion();

                // Not awaited, so construction continues while the top popup is popped with
                // animation.
                PopupNavigation.Instance.PopAsync(true);
                GetPedido().ConfigureAwait(false);
                // Device.StartTimer repeats while the callback returns true, so polling never
                // stops; the returned task is discarded.
                Device.StartTimer(TimeSpan.FromMinutes(1), () =>
                {
                    GetPedido();

                    return true;
                });
            }
            catch (Exception)
            {
                // Any exception here clears the session and leaves the shell with whatever was
                // already initialized.
                SessaoHelpers.LimparSessao();
                return;
            }
        }

        private async void OnMenuItemClicked(object sender, EventArgs e)
        {
            try
            {
                // Order is: clear session, stop the location service if one is registered, pause,
                // fade out over 250 ms, then swap in LoginPage on the main thread.
                SessaoHelpers.LimparSessao();
                var localizacaoService = DependencyService.Get<ILocalizacaoService>();
                localizacaoService?.PararServico();
                await Task.Delay(100); // Delay de 100ms

                await this.FadeTo(0, 250);

                Device.BeginInvokeOnMainThread(new Action(() =>
                {
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    App.Current.MainPage = new Views.LoginPage();
                }));
            }
            catch (Exception) { }
        }

        internal async void GetVersion()
        {
            try
            {
                // If the embedded resource is missing the stream is null, StreamReader throws and
                // the catch shows the 1.0 text.
                var assembly = typeof(App).GetTypeInfo().Assembly;
                Stream stream = assembly.GetManifestResourceStream("BelveTix.Data.VersaoApp.json");
                string Versao;
                Newtonsoft.Json.Linq.JToken Json;

                using (var reader = new StreamReader(stream))
                {
                    var result = await reader.ReadToEndAsync();
                    Json = Newtonsoft.Json.JsonConvert.DeserializeObject<Newtonsoft.Json.Linq.JToken>(result);
                    Versao = Json["Android"].ToString();
                }

                VersaoAppViewModel vwmVersao = new VersaoAppViewModel();
                // Example: local "2.3" and remote "2.3" shows "Versão do aplicativo 2.3"; remote
                // "2.4" with Debug false shows the new-version message; empty remote shows 1.0.
                var VersaoApp = await vwmVersao.GetVersionApp(Debug);
                if (!string.IsNullOrEmpty(VersaoApp))
                {
                    if (Versao.Equals(VersaoApp))
                    {
                        LblVersaoApp.Text = $"Versão do aplicativo {Versao}";
                    }
                    else
                    {
                        if (Debug)
                        {
                            // In this branch the label text is left unchanged.
                            Json["Android"] = VersaoApp;
                            using (var reader = new StreamReader(stream))
                            {
                                File.WriteAllText(reader.ToString(), Json.ToString(Newtonsoft.Json.Formatting.Indented));
                            }
                        }
                        else
                        {
                            LblVersaoApp.Text = "Há uma nova versão disponível.";
                        }
                    }
                }
                else
                {
                    LblVersaoApp.Text = "Versão do aplicativo 1.0";
                }
            }
            catch (Exception)
            {
                LblVersaoApp.Text = "Versão do aplicativo 1.0";
                return;
            }
        }

        internal async void GetClima()
        {
            try
            {
                // Returns null when no location is cached; reading Latitude then throws and the
                // catch returns quietly.
                Location Localizacao = await Geolocation.GetLastKnownLocationAsync();

                double Lat = Localizacao.Latitude;
                double Lng = Localizacao.Longitude;

                var EstacoesVwm = new ClimaViewModel();
                var Estacoes = await EstacoesVwm.BuscarTodasEstacoesAsync();

                // Picks the station closest to the last known coordinates, then fetches that
                // station's data.
                var EstacaoMaisProxima = EstacoesVwm.EncontrarEstacaoMaisProxima(Estacoes, Lat, Lng);
                var Dados = await EstacoesVwm.BuscarDadosEstacaoAsync(EstacaoMaisProxima);
            }
            catch (Exception)
            {
                return;
            }
        }

        internal async Task GetPedido()
        {
            try
            {
                // If UsuarioLogado is null this throws and the catch clears the session.
                AcessoDTO Dados = new AcessoDTO
                {
                    CodOrganizacao = SessaoHelpers.UsuarioLogado.CodOrganizacao,
                    CodEmpresa = SessaoHelpers.UsuarioLogado.CodEmpresa,
                    SenhaUsuario = SessaoHelpers.UsuarioLogado.LoginUsuario
                };

                // True when there are orders that should be signalled by sound.
                var Pedidos = await new PedidoHelpers().AvisoSonoroNovoPedido(Debug, Dados);
                if (Pedidos)
                {
                    var _IPlaySoundService = DependencyService.Get<IPlaySoundService>();

                    // Tocar o som caso tenha o pedido
                    _IPlaySoundService?.PlaySoundNovoPedido();
                    // A tick arriving while the alert is open still plays the sound but leaves
                    // ending the notice to the tick that owns the alert.
                    if (!IsAlertVisible)
                    {
                        IsAlertVisible = true;
                        await DisplayAlert("OBA!!!", "Existe(m) pedido(s) para você realizar a entrega!", "Vamos lá!");
                        IsAlertVisible = false;
                    }

                    // Encerrar o aviso sonoro
                    if (!IsAlertVisible)
                    {
                        // Reached only after the alert was dismissed, before the sound is stopped.
                        await new PedidoHelpers().EncerrarAvisoSonoroNovoPedido(Debug, Dados);
                    }

                    // Parar o som
                    if (!IsAlertVisible)
                    {
                        _IPlaySoundService?.StopSoundNovoPedido();
                    }
                }
            }
            catch (Exception)
            {
                // The timer keeps firing after this, since it ignores the task.
                SessaoHelpers.LimparSessao();
                return;
            }
        }
    }
}
