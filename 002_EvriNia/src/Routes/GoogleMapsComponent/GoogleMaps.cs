// Stand-in for the route map of a ride: Google's map service can't be had here, so the map draws
// the route's track from its own points and marks each rider's place on it (README).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using alroVel.Route;
using alroVel.Route.RoutePoint;

namespace EvriNia.Routes.GoogleMapsComponent
{
    /// <summary>
    /// The route's track seen from above, with a numbered mark for each rider at the distance he
    /// has ridden.
    /// </summary>
    public class GoogleMaps : FrameworkElement
    {
        private readonly List<dravivioRouteGeometryPoint> _points;
        private readonly Dictionary<int, double> _riders = new Dictionary<int, double>();

        public GoogleMaps(dravivioRoute route)
        {
            _points = route.GeometryPoints;
            MinHeight = 150;
            MinWidth = 150;
        }

        /// <summary>
        /// A mark for the rider of the race number, at the start.
        /// </summary>
        public void AddPartner(int raceNumber)
        {
            SetPosition(raceNumber, 0);
        }

        /// <summary>
        /// Moves the rider's mark to the point of the track at the distance (m).
        /// </summary>
        public void SetPosition(int raceNumber, double distance)
        {
            _riders[raceNumber] = distance;
            Dispatcher.BeginInvoke(new Action(InvalidateVisual));
        }

        protected override void OnRender(DrawingContext context)
        {
            if (_points.Count < 2)
                return;
            double minLat = _points.Min(p => p.Latitude), maxLat = _points.Max(p => p.Latitude);
            double minLon = _points.Min(p => p.Longitude), maxLon = _points.Max(p => p.Longitude);
            double scale = Math.Min(ActualWidth / Math.Max(maxLon - minLon, 1e-9), ActualHeight / Math.Max(maxLat - minLat, 1e-9));
            Func<double, double, Point> project = (lat, lon) => new Point((lon - minLon) * scale, (maxLat - lat) * scale);

            StreamGeometry track = new StreamGeometry();
            using (StreamGeometryContext geometry = track.Open())
            {
                geometry.BeginFigure(project(_points[0].Latitude, _points[0].Longitude), false, false);
                geometry.PolyLineTo(_points.Skip(1).Select(p => project(p.Latitude, p.Longitude)).ToList(), true, false);
            }
            context.DrawGeometry(null, new Pen(Brushes.SteelBlue, 3), track);

            foreach (KeyValuePair<int, double> rider in _riders)
            {
                // The place between the two track points around the rider's distance.
                int i = Math.Max(1, _points.FindIndex(p => p.Distance >= rider.Value));
                if (_points[_points.Count - 1].Distance < rider.Value)
                    i = _points.Count - 1;
                dravivioRouteGeometryPoint a = _points[i - 1], b = _points[i];
                double t = b.Distance > a.Distance ? Math.Min(1, Math.Max(0, (rider.Value - a.Distance) / (b.Distance - a.Distance))) : 0;
                Point place = project(a.Latitude + t * (b.Latitude - a.Latitude), a.Longitude + t * (b.Longitude - a.Longitude));
                context.DrawEllipse(Brushes.OrangeRed, null, place, 7, 7);
                context.DrawText(new FormattedText(rider.Key.ToString(), CultureInfo.CurrentCulture, FlowDirection.LeftToRight,
                    new Typeface("Segoe UI"), 10, Brushes.White, VisualTreeHelper.GetDpi(this).PixelsPerDip), new Point(place.X - 3, place.Y - 7));
            }
        }
    }
}
