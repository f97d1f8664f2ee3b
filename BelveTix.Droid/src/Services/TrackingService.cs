/*
 * Runs a foreground service that keeps one timer, which fires at once and then every minute. Each
 * tick reads the session user and a location, first the last known one and otherwise a fresh fix
 * with a 30-second limit. It then passes both to LocalizacaoHelpers.SaveLocation. Destroying the
 * service disposes the timer and removes its notification.
 */
using Android.App;
using Android.Content;
using Android.OS;
using BelveTix.DTO;
using BelveTix.Helpers;
using System;
using System.Globalization;
using System.Threading;
using Xamarin.Essentials;

namespace BelveTix.Droid.Services
{
    /// <summary>
    /// Foreground service started by LocalizacaoService: sends the signed-in courier's position at once and then
    /// every minute, until it is stopped.
    /// </summary>
    [Service(Name = "com.belvetix.droid.TrackingService")]
    public class TrackingService : Service
    {
        private const int IdNotificacao = 1001;
        private const string IdCanal = "rastreamento";
        private bool Debug = false;
        private Timer timer;

        public override IBinder OnBind(Intent intent)
        {
            return null;
        }

        public override StartCommandResult OnStartCommand(Intent intent, StartCommandFlags flags, int startId)
        {
            // Android stops a service started with StartForegroundService that does not call StartForeground.
            StartForeground(IdNotificacao, CriarNotificacao());

            // A repeated start command reuses the running timer, so sends are not doubled.
            if (timer == null)
                timer = new Timer(_ => EnviarLocalizacao(), null, TimeSpan.Zero, TimeSpan.FromMinutes(1));

            // Sticky lets Android recreate the service after its process is killed. In that case
            // the intent may be null, and this method never reads it.
            return StartCommandResult.Sticky;
        }

        public override void OnDestroy()
        {
            timer?.Dispose();
            timer = null;
            StopForeground(true);
            base.OnDestroy();
        }

        /// <summary>
        /// On API 26 and later a notification needs an existing channel. Creating the same channel
        /// again on each start does no harm.
        /// </summary>
        private Notification CriarNotificacao()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                var manager = (NotificationManager)GetSystemService(NotificationService);
                manager.CreateNotificationChannel(new NotificationChannel(IdCanal, "Rastreamento", NotificationImportance.Low));
            }

            return new Notification.Builder(this, IdCanal)
                .SetContentTitle("BelveTix")
                .SetContentText("Enviando sua localização")
                .SetSmallIcon(Android.Resource.Drawable.IcMenuMylocation)
                .SetOngoing(true)
                .Build();
        }

        /// <summary>
        /// The method is async void because the timer callback cannot await it. The empty catch
        /// keeps exceptions from escaping on a thread-pool thread, where they would end the
        /// process.
        /// </summary>
        private async void EnviarLocalizacao()
        {
            try
            {
                var usuario = SessaoHelpers.UsuarioLogado;
                var location = await Geolocation.GetLastKnownLocationAsync()
                    ?? await Geolocation.GetLocationAsync(new GeolocationRequest { DesiredAccuracy = GeolocationAccuracy.Best, Timeout = TimeSpan.FromSeconds(30) });

                // If there is no session or no fix, only this tick is skipped and the timer keeps
                // running.
                if (usuario == null || location == null)
                    return;

                new LocalizacaoHelpers().SaveLocation(Debug, new LocalizacaoDTO
                {
                    CodOrganizacao = usuario.CodOrganizacao,
                    CodEmpresa = usuario.CodEmpresa,
                    SenhaUsuario = usuario.LoginUsuario,
                    Latitude = location.Latitude.ToString(CultureInfo.InvariantCulture),
                    Longitude = location.Longitude.ToString(CultureInfo.InvariantCulture)
                });
            }
            catch (Exception)
            {
            }
        }
    }
}
