/*
 * Opens the system app-details settings screen for this package and silently ignores any failure.
 */
using Android.Content;
using BelveTix.Services;

namespace BelveTix.Droid.Services
{
    public class  PermissaoLocalizacaoService : IPermissaoLocalizacao
    {
        public void AbrirConfiguracoes()
        {
            try
            {
                var intent = new Intent(Android.Provider.Settings.ActionApplicationDetailsSettings);
                intent.SetData(Android.Net.Uri.Parse("package:" + Android.App.Application.Context.PackageName));
                // NewTask is needed because the activity is started from the application context
                // rather than from an Activity.
                intent.AddFlags(ActivityFlags.NewTask);
                Android.App.Application.Context.StartActivity(intent);

            }
            catch (System.Exception){}  
        }
    }
}
