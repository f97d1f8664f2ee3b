// Stand-in for Mapsui.Forms 2's MapView (assembly Mapsui.UI.Forms), a renderer that draws
// nothing: it keeps the map, the centre, the zoom and the location mark so that they can be read.
using Point = Mapsui.Geometries.Point;
using Mapsui.UI.Forms;
using Xamarin.Forms;

namespace Mapsui.UI.Forms
{
    public struct Position
    {
        public Position(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public double Latitude { get; }
        public double Longitude { get; }
    }

    public class Navigator
    {
        public Point Center { get; private set; }
        public double Resolution { get; private set; }

        public void NavigateTo(Point center, double resolution)
        {
            Center = center;
            Resolution = resolution;
        }

        public void CenterOn(double x, double y) => Center = new Point(x, y);

        public void ZoomTo(double resolution) => Resolution = resolution;
    }

    public class MapView : View
    {
        public MapView()
        {
            MyLocationLayer = new Objects.MyLocationLayer(this);
        }

        public Map Map { get; set; }
        public Objects.MyLocationLayer MyLocationLayer { get; }
        public bool MyLocationEnabled { get; set; }
        public bool MyLocationFollow { get; set; }
        public Navigator Navigator { get; } = new Navigator();
    }
}

namespace Mapsui.UI.Objects
{
    public class MyLocationLayer : Layers.Layer
    {
        public MyLocationLayer(MapView mapView)
        {
            MapView = mapView;
        }

        public MapView MapView { get; }

        /// <summary>The location mark: where the device stands, or null before the first fix.</summary>
        public Position? MyLocation { get; private set; }

        public void UpdateMyLocation(Position newLocation, bool animated = true) => MyLocation = newLocation;
    }
}
