/*
 * Payload of set_route, built by RouteDataFactory from the route, video type selection and race
 * flag. points carry position, altitude and distance along the route, and videoPoints pair
 * distance with time.
 */
using System;

namespace EvriNia.AR.Shared.Data
{
    public class SetRouteData
    {
        public bool race;
        public string videoUrl;
        public bool useOpticalFlow;
        public string routeAssetFilePath;
        public int routeID;
        public string routeName;
        public float maxSlope;
        public float avgSlope;
        public RoutePoint[] points;
        public VideoPoint[] videoPoints;
    }

    public class RoutePoint
    {
        public double latitude;
        public double longitude;
        public double altitude;
        public double distance;      
    }

    [Serializable]
    public class VideoPoint
    {
        public double distance;
        public double time;
    }
}
