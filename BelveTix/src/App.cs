using BelveTix.Helpers;
using Xamarin.Forms;

namespace BelveTix
{
    public class App : Application
    {
        public App()
        {
            // The saved session decides the first page: the shell when signed in, else the login.
            SessaoHelpers.CarregarUsuario();

            if (SessaoHelpers.EstaLogado())
                MainPage = new AppShell();
            else
                MainPage = new Views.LoginPage();
        }
    }
}
