using Mapsui.Utilities;
using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Diagnostics;
using Xamarin.Essentials;
using System.Threading;
using System.Threading.Tasks;
using Position = Mapsui.UI.Forms.Position;
using BruTile.Web;
using BruTile;
using Mapsui.Layers;
using Mapsui.Projection;
using Mapsui.UI.Objects;
using Mapsui.Widgets;
using Mapsui.Widgets.ScaleBar;
using Point = Mapsui.Geometries.Point;
using Mapsui;
using Mapsui.Geometries;
using BruTile.Predefined;

namespace BelveTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MapaInicial : ContentPage
    {
        private MyLocationLayer myLocationLayer;
        private CancellationTokenSource locationUpdaterToken;
        private bool Debug = false;
        private bool IsLocationLoopRunning = false;
        private bool LocationRequestInProgress = false;
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the MapaInicial class.
        /// </summary>
        public MapaInicial()
        {
            try
            {
                InitializeComponent();

                this.InitMap();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handle the appearing event.
        /// </summary>
        protected override async void OnAppearing()
        {
            try
            {
                base.OnAppearing();
                // On the first appearance the position is set once immediately, so the map does
                // not wait a full minute for the first timer tick.
                if (!IsLocationLoopRunning)
                {
                    await InitPosition();
                }
                // When the loop already runs this only triggers one extra update instead of
                // starting a second timer.
                await StartLocationLoop();
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Handle the disappearing event.
        /// </summary>
        protected override void OnDisappearing()
        {
            try
            {
                base.OnDisappearing();
                // Cancels the timer so no location updates reach a page that is no longer shown;
                // OnAppearing starts a new one.
                StopLocationLoop();
            }
            catch (Exception)
            {
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Initialize the map.
        /// </summary>
        internal void InitMap()
        {
            try
            {
                // Attribution.
                Attribution attribution = new Attribution(
                    "Evrolin Softwares",
                    "http://www.openstreetmap.org/copyright");

                // Layer.
                TileLayer tileLayer = new TileLayer(
                new HttpTileSource(new GlobalSphericalMercator(),
                "https://tile.openstreetmap.org/{z}/{x}/{y}.png",
                new[] { "a", "b", "c" },
                name: "OpenStreetMap",
                attribution: attribution)
                )
                { Name = "Pizza Manager" };

                // Map.
                var map = new Mapsui.Map()
                {
                    CRS = "EPSG:3857",
                    Transformation = new MinimalTransformation(),
                };
                map.Layers.Add(tileLayer);

                // Scale bar widget.
                map.Widgets.Add(new ScaleBarWidget(map) { TextAlignment = Alignment.Center, HorizontalAlignment = Mapsui.Widgets.HorizontalAlignment.Left, VerticalAlignment = Mapsui.Widgets.VerticalAlignment.Bottom });

                // Assign the map to the MapView.
                mapView.Map = map;

                // Held in a field so later updates can check whether this exact layer is still in
                // the map and add it back if not.
                myLocationLayer = new MyLocationLayer(mapView);

                // Add the MyLocationLayer to the map
                map.Layers.Add(myLocationLayer);
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Initialize the position.
        /// </summary>
        internal async Task InitPosition()
        {
            try
            {
                // When the loop is already running the shared update path is used instead of the
                // inline copy below.
                if (IsLocationLoopRunning)
                {
                    await UpdateLocation();
                }
                else
                {
                    // Get the last known location.
                    var location = await Geolocation.GetLastKnownLocationAsync();

                    if (location != null)
                    {
                        // Convert to spherical mercator coordinate system.
                        var sphericalMercatorCoordinate = SphericalMercator.FromLonLat(location.Longitude, location.Latitude).AsPoint();

                        // Map position.
                        var mapPosition = new Position(location.Latitude, location.Longitude);

                        // Update location.
                        mapView.MyLocationLayer.UpdateMyLocation(mapPosition, true);

                        // Set location enabled to true.
                        mapView.MyLocationEnabled = true;

                        // Set follow my location to true.
                        mapView.MyLocationFollow = true;

                        // Check if the MyLocationLayer is added to the map
                        if (!mapView.Map.Layers.Contains(myLocationLayer))
                        {
                            // Re-added only when missing, so repeated updates never stack
                            // duplicate location layers.
                            mapView.Map.Layers.Add(myLocationLayer);
                        }

                        // Navigate to the spherical mercator coordinate system.
                        mapView.Navigator.NavigateTo(sphericalMercatorCoordinate, 5000);

                        // Center the mapview to the spherical mercator point.
                        mapView.Navigator.CenterOn(sphericalMercatorCoordinate.X, sphericalMercatorCoordinate.Y);

                        // Refresh the mapview to zoom 5.
                        mapView.Navigator.ZoomTo(5);

                        // After a successful fix this stays true, so later null readings skip the
                        // fresh GetLocationAsync request.
                        LocationRequestInProgress = true;

                    }
                    else if (location == null && !LocationRequestInProgress)
                    {
                        // Set before the await so a timer tick arriving during the up-to-30-second
                        // request does not start a second request.
                        LocationRequestInProgress = true;

                        // The fix returned here is stored only in the local and not drawn; the
                        // marker moves on a later tick that reads the last known location.
                        try
                        {
                            location = await Geolocation.GetLocationAsync(new GeolocationRequest
                            {
                                DesiredAccuracy = GeolocationAccuracy.Best,
                                Timeout = TimeSpan.FromSeconds(30)
                            });
                        }
                        finally
                        {
                            // Reset also after a timeout or permission exception, so a later tick
                            // can request again.
                            LocationRequestInProgress = false;
                        }
                    }
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                // Feature-not-supported, not-enabled and permission failures are only logged, so
                // the map keeps its previous view.
                Console.WriteLine(fnsEx.Message);
            }
            catch (FeatureNotEnabledException fneEx)
            {
                Console.WriteLine(fneEx.Message);
            }
            catch (PermissionException pEx)
            {
                Console.WriteLine(pEx.Message);
            }
            catch (Exception)
            {
                // Any other failure goes to SnackBarMessageError, whose body is empty, so nothing
                // reaches the user.
                this.SnackBarMessageError("Não foi possível obter a localização.");
            }
        }

        /// <summary>
        /// Start the location loop.
        /// </summary>
        private async Task StartLocationLoop()
        {
            try
            {
                if (IsLocationLoopRunning)
                {
                    // Same rule as OnAppearing: an already running loop gets one immediate update
                    // and no new timer.
                    await UpdateLocation();
                }
                else
                {
                    // Marked running before the timer starts so a re-entrant call takes the update
                    // branch instead.
                    IsLocationLoopRunning = true;
                    locationUpdaterToken = new CancellationTokenSource();
                    // Captured locally so an old timer checks its own source; a later restart
                    // replaces the field without reviving or cancelling earlier timers.
                    var token = locationUpdaterToken;

                    // The timer only ends when the callback returns false, so cancelling the token
                    // stops it at the next tick, up to a minute later.
                    Device.StartTimer(TimeSpan.FromMinutes(1), () =>
                    {
                        if (token.IsCancellationRequested)
                            return false;

                        // Device.StartTimer callbacks may run off the UI thread, so map updates
                        // are marshalled to the main thread.
                        Device.BeginInvokeOnMainThread(async () => await UpdateLocation());

                        return true;
                    });
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Update the location.
        /// </summary>
        private async Task UpdateLocation()
        {
            try
            {
                // Update your own location mark on the map within the timing loop.
                var location = await Geolocation.GetLastKnownLocationAsync();

                if (location != null)
                {
                    // Convert to spherical mercator coordinate system.
                    var sphericalMercatorCoordinate = SphericalMercator.FromLonLat(location.Longitude, location.Latitude).AsPoint();

                    // Map position.
                    var mapPosition = new Position(location.Latitude, location.Longitude);

                    // Update location.
                    mapView.MyLocationLayer.UpdateMyLocation(mapPosition, true);

                    // Set location enabled to true.
                    mapView.MyLocationEnabled = true;

                    // Set follow my location to true.
                    mapView.MyLocationFollow = true;

                    // Check if the MyLocationLayer is added to the map
                    if (!mapView.Map.Layers.Contains(myLocationLayer))
                    {
                        mapView.Map.Layers.Add(myLocationLayer);
                    }

                    // Navigate to the spherical mercator coordinate system.
                    mapView.Navigator.NavigateTo(sphericalMercatorCoordinate, 5000);

                    // Center the mapview to the spherical mercator point.
                    mapView.Navigator.CenterOn(sphericalMercatorCoordinate.X, sphericalMercatorCoordinate.Y);

                    // Refresh the mapview to zoom 5.
                    mapView.Navigator.ZoomTo(5);

                    // Same rule as in InitPosition: once a fix has been shown, null readings no
                    // longer trigger a fresh request.
                    LocationRequestInProgress = true;
                }
                else if (location == null && !LocationRequestInProgress)
                {
                    // Guards the 30-second request against overlapping with the next timer tick or
                    // with InitPosition.
                    LocationRequestInProgress = true;

                    try
                    {
                        location = await Geolocation.GetLocationAsync(new GeolocationRequest
                        {
                            DesiredAccuracy = GeolocationAccuracy.Best,
                            Timeout = TimeSpan.FromSeconds(30)
                        });
                    }
                    finally
                    {
                        // Also reset when GetLocationAsync throws, so the next tick can try again.
                        LocationRequestInProgress = false;
                    }
                }
            }
            catch (FeatureNotSupportedException fnsEx)
            {
                Console.WriteLine(fnsEx.Message);
            }
            catch (FeatureNotEnabledException fneEx)
            {
                Console.WriteLine(fneEx.Message);
            }
            catch (PermissionException pEx)
            {
                Console.WriteLine(pEx.Message);
            }
            catch (Exception)
            {
                this.SnackBarMessageError("Não foi possível obter a localização.");
            }
        }

        /// <summary>
        /// Stop the location loop.
        /// </summary>
        private void StopLocationLoop()
        {
            try
            {
                // Null-conditional because the page can disappear before the loop has ever
                // started.
                locationUpdaterToken?.Cancel();
                // Cleared so the next OnAppearing runs InitPosition and starts a new timer with a
                // new token source.
                IsLocationLoopRunning = false;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// SnackBar message error.
        /// </summary>
        /// <param name="Mensagem">The message.</param>
        internal void SnackBarMessageError(string Mensagem)
        {
        }
        #endregion
    }
}
