// Stand-in for Mapsui 2's map model (Map, layers, widgets, geometry, projection): only the
// members that BelveTix's map page calls. It draws nothing; it keeps what the page sets so that
// it can be read.
using System;
using System.Collections.Generic;
using BruTile;
using Mapsui.Geometries;
using Mapsui.Layers;
using Mapsui.Projection;
using Mapsui.Widgets;

namespace Mapsui
{
    public class Map
    {
        public string CRS { get; set; }
        public MinimalTransformation Transformation { get; set; }
        public List<Layer> Layers { get; } = new List<Layer>();
        public List<Widget> Widgets { get; } = new List<Widget>();
    }
}

namespace Mapsui.Geometries
{
    public class Point
    {
        public Point(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }
        public double Y { get; }
    }
}

namespace Mapsui.Utilities
{
    public static class PointExtensions
    {
        public static Point AsPoint(this Point point) => new Point(point.X, point.Y);
    }
}

namespace Mapsui.Projection
{
    /// <summary>
    /// Empty in this stub, so setting it on a Map converts nothing; Mapsui's MinimalTransformation
    /// converts coordinates between EPSG:4326 and EPSG:3857.
    /// </summary>
    public class MinimalTransformation
    {
    }

    /// <summary>WGS84 longitude/latitude to spherical Mercator (EPSG:3857) metres.</summary>
    public static class SphericalMercator
    {
        const double Radius = 6378137;

        public static Point FromLonLat(double lon, double lat)
        {
            double x = Radius * lon * Math.PI / 180;
            double y = Radius * Math.Log(Math.Tan(Math.PI / 4 + lat * Math.PI / 360));
            return new Point(x, y);
        }
    }
}

namespace Mapsui.Layers
{
    public class Layer
    {
        public string Name { get; set; }
    }

    public class TileLayer : Layer
    {
        public TileLayer(ITileSource tileSource)
        {
            TileSource = tileSource;
        }

        public ITileSource TileSource { get; }
    }
}

namespace Mapsui.Widgets
{
    public enum Alignment { Left, Center, Right }
    public enum HorizontalAlignment { Left, Center, Right, Absolute }
    public enum VerticalAlignment { Top, Center, Bottom, Absolute }

    public class Widget
    {
        public HorizontalAlignment HorizontalAlignment { get; set; }
        public VerticalAlignment VerticalAlignment { get; set; }
    }
}

namespace Mapsui.Widgets.ScaleBar
{
    public class ScaleBarWidget : Widget
    {
        public ScaleBarWidget(Map map)
        {
            Map = map;
        }

        public Map Map { get; }
        public Alignment TextAlignment { get; set; }
    }
}
