/*
 * Login screen that checks the terms-of-use box, authenticates the user by CPF number and then
 * moves to the main shell. On success it saves the session and replaces the application's main
 * page with AppShell. It then either sends the user to the location-permission page or starts the
 * location service. The constructor also starts an unawaited version check, which compares the
 * version in an embedded JSON resource with the one returned by a service and writes the result
 * into the version label.
 */
using BelveTix.DTO;
using BelveTix.Services;
using BelveTix.ViewModel;
using Rg.Plugins.Popup.Services;
using System;
using System.Reflection;
using System.IO;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace BelveTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Has no initializer and is passed to both view models as well as read in the constructor;
        /// when set, it prefills a test CPF and ticks the terms box.
        /// </summary>
        public Boolean Debug;

        public LoginPage()
        {
            try
            {
                InitializeComponent();
                // GetVersion is async void and is not awaited, so the constructor returns before
                // the version label is filled in.
                GetVersion();
                if (Debug)
                {
                    TxtCpf.Text = "111.111.111-11";
                    ChkTermoUso.IsChecked = true;
                }
                else
                {
                    TxtCpf.Text = String.Empty;
                    ChkTermoUso.IsChecked = false;
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// The loading popup is pushed only after the terms box is checked, so the early warning
        /// branch needs no pop.
        /// </summary>
        private async void BtnLogin_Clicked(object sender, EventArgs e)
        {
            try
            {
                if (ChkTermoUso.IsChecked)
                {
                    // The loading popup is popped on the empty-number and not-found branches; on
                    // success the new AppShell pops it as it starts.
                    await PopupNavigation.Instance.PushAsync(new Popups.LoadingPopup());
                    if (String.IsNullOrEmpty(TxtCpf.Text))
                    {
                        await PopupNavigation.Instance.PopAsync(true);
                        await DisplayAlert("Atenção!", "Informe o seu CPF cadastrado no sistema", "Ok");
                        return;
                    }
                    // The mask is stripped before authentication, so "111.111.111-11" is sent as
                    // "11111111111".
                    var xUsuarioDTO = await new AutenticaoViewModel().Autenticacao(Debug, TxtCpf.Text.Replace(".", "").Replace("-", ""));
                    // A returned DTO only counts as a login when it has a non-empty CodUsuario;
                    // any other result takes the not-found branch.
                    if (xUsuarioDTO != null && !String.IsNullOrEmpty(xUsuarioDTO.CodUsuario))
                    {
                        xUsuarioDTO.TermoUsoSelecionado = true;
                        Helpers.SessaoHelpers.SalvarUsuario(xUsuarioDTO);

                        // The shell becomes the main page before the permission check, so the
                        // permission page is pushed onto the shell's navigation stack.
                        Application.Current.MainPage = new AppShell();



                        // 1. VERIFICAR se temos a permissão
                        if (await Permissions.CheckStatusAsync<Permissions.LocationAlways>() != PermissionStatus.Granted)
                        {
                            // 2. Se não temos, apenas levamos o usuário para a tela de permissão.
                            await Application.Current.MainPage.Navigation.PushAsync(new PermissaoLocalizacaoPage());
                            return;
                        }
                        else
                        {
                            // DependencyService.Get returns null when no platform implementation
                            // is registered, so the service is started only when one exists.
                            var localizacaoService = DependencyService.Get<ILocalizacaoService>();
                            if (localizacaoService != null)
                            {
                                localizacaoService.IniciarServico();

                            }
                        }

                    }
                    else
                    {
                        await PopupNavigation.Instance.PopAsync(true);
                        await DisplayAlert("Atenção!", "Usuário não localizado.", "Ok");
                        return;
                    }
                }
                else
                {
                    await DisplayAlert("Atenção!", "Clique em Concordo com os Termos e Condições de uso. Para poder acessar o aplicativo.", "Ok");
                }
            }
            catch (Exception Ex)
            {
                // Every exception in the handler ends here; the popup is popped and the exception
                // message is shown to the user.
                await PopupNavigation.Instance.PopAsync(true);
                await DisplayAlert("Atenção!", Ex.Message, "Ok");
            }
        }

        internal async void GetVersion()
        {
            try
            {
                var assembly = typeof(App).GetTypeInfo().Assembly;
                // If the resource is absent, the stream is null and the StreamReader constructor
                // throws, so the catch sets the label to version 1.0.
                var stream = assembly.GetManifestResourceStream("BelveTix.Data.VersaoApp.json");
                var versaoApp = string.Empty;
                JToken jToken;
                using (var reader = new StreamReader(stream))
                {

                    jToken = JsonConvert.DeserializeObject<JToken>(await reader.ReadToEndAsync());
                    // A missing "Android" key yields null, and the ToString call then throws into
                    // the same fallback.
                    versaoApp = jToken["Android"].ToString();
                }

                var xVersaoAppService = await new VersaoAppViewModel().GetVersionApp(Debug);
                // An empty or null service answer is treated as "no information" and shows version
                // 1.0.
                if (!String.IsNullOrEmpty(xVersaoAppService))
                {
                    // This is an exact, case-sensitive string match, so "1.2" and "1.2.0" count as
                    // different versions and show the new-version message.
                    if (versaoApp.Equals(xVersaoAppService))
                    {
                        LblVersaoApp.Text = $"Versão do aplicativo {versaoApp}";
                    }
                    else
                    {
                        if (Debug)
                        {
                            jToken["Android"] = xVersaoAppService;
                            using (var reader = new StreamReader(stream))
                            {
                                File.WriteAllText(reader.ToString(), jToken.ToString(Formatting.Indented));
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
            catch (Exception) { LblVersaoApp.Text = "Versão do aplicativo 1.0"; }
        }

        private async void OnTermosTapped(object sender, EventArgs e)
        {
            // Opens the terms document through the platform's default handler for the link.
            await Launcher.OpenAsync("https://www.docs-portal.example/documentos/termos.pdf");
        }
    }
}
