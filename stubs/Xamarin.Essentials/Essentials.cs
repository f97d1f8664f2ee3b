// Stand-in for the Xamarin.Essentials package's Android build: the members the app calls, with the package's
// namespaces, names, signatures and enum values, answering from the Android stand-in's device (Android.Aparelho).
using System;
using System.Linq;
using System.Threading.Tasks;
using Android;
using Android.Content;

namespace Xamarin.Essentials
{
    public enum PermissionStatus { Unknown, Denied, Disabled, Granted, Restricted }

    public static class Permissions
    {
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new() =>
            new TPermission().CheckStatusAsync();

        public abstract class BasePermission
        {
            public abstract Task<PermissionStatus> CheckStatusAsync();
        }

        /// <summary>Granted when the device has granted every Android permission it needs.</summary>
        public class BasePlatformPermission : BasePermission
        {
            internal virtual string[] Necessarias => new string[0];

            public override Task<PermissionStatus> CheckStatusAsync() =>
                Task.FromResult(Necessarias.All(Aparelho.Atual.Permissoes.Contains) ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        public class LocationAlways : BasePlatformPermission
        {
            internal override string[] Necessarias =>
                Aparelho.Atual.Sdk >= 29 ? new[] { Aparelho.Fina, Aparelho.SegundoPlano } : new[] { Aparelho.Fina };
        }
    }

    public enum GeolocationAccuracy { Default, Lowest, Low, Medium, High, Best }

    public class GeolocationRequest
    {
        public TimeSpan Timeout { get; set; }
        public GeolocationAccuracy DesiredAccuracy { get; set; }
    }

    public class Location
    {
        public Location(double latitude, double longitude) { Latitude = latitude; Longitude = longitude; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    /// <summary>Reads the device's GPS fix; needs a location permission, and location on (a fix) for a new reading, which the device logs.</summary>
    public static class Geolocation
    {
        public static Task<Location> GetLastKnownLocationAsync() => Task.FromResult(Ler(false));

        public static Task<Location> GetLocationAsync(GeolocationRequest request)
        {
            Aparelho.Atual.Registrar("localização pedida");
            return Task.FromResult(Ler(true));
        }

        static Location Ler(bool nova)
        {
            var aparelho = Aparelho.Atual;
            if (!aparelho.Permissoes.Contains(Aparelho.Fina) && !aparelho.Permissoes.Contains(Aparelho.Aproximada))
                throw new PermissionException("LocationWhenInUse permission was not granted: Denied");
            var p = aparelho.Posicao;
            if (p == null && nova)
                throw new FeatureNotEnabledException("Location services are not enabled on device.");
            return p == null ? null : new Location(p.Value.Latitude, p.Value.Longitude);
        }
    }

    public static class Launcher
    {
        /// <summary>Opens the address in the app that handles it: an ACTION_VIEW intent, as on Android.</summary>
        public static Task OpenAsync(string uri)
        {
            Android.App.Application.Context.StartActivity(new Intent(Intent.ActionView, Android.Net.Uri.Parse(uri)).AddFlags(ActivityFlags.NewTask));
            return Task.CompletedTask;
        }
    }

    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException(string message) : base(message) { }
    }

    public class FeatureNotEnabledException : InvalidOperationException
    {
        public FeatureNotEnabledException(string message) : base(message) { }
    }

    public class PermissionException : UnauthorizedAccessException
    {
        public PermissionException(string message) : base(message) { }
    }
}
