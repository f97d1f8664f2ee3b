/*
 * Page with a button whose handler asks the platform's registered IPermissaoLocalizacao
 * implementation to open its settings, discarding any exception.
 */
using BelveTix.Services;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BelveTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class PermissaoLocalizacaoPage : ContentPage
    {
        public PermissaoLocalizacaoPage()
        {
            InitializeComponent();
        }

        private void OnAbrirConfiguracoesClicked(object sender, EventArgs e)
        {
            try
            {
                // DependencyService.Get returns null when no implementation is registered for the
                // running platform.
                var permissaoService = DependencyService.Get<IPermissaoLocalizacao>();

                // The null-conditional call skips opening settings in that case.
                permissaoService?.AbrirConfiguracoes();
            }
            catch (Exception)
            {
            }
        }
    }
}
