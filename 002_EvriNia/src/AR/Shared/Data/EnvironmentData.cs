/*
 * Settings that travel both ways as set_environment. ProcessConnected sends the converter's data
 * when the viewer connects, and a set_environment message from the viewer is deserialized into
 * this type and passed back to the converter. Initializers set the defaults of a fresh instance.
 */
using System;

namespace EvriNia.AR.Shared.Data
{
    [Serializable]
    public class EnvironmentData
    {
        public int unitSystem;
        public int mapType;
        public int cameraDistance;
        public float mapCameraDistance = 75;
        public float mapCameraAngle = 40;
        public bool mapTerrain = true;
        public bool videoSmooth = true;
        public string appVersion = string.Empty;
        public bool autoPause = true;
        public bool altitudeDetail = true;
        public bool warmUp = true;
        public bool coolDown = true;
        public int simulatorPower = -2;
        public bool saveActivity = true;
        public int graphicsQualityLevel;
        public bool secondaryView = true;
        public string mpServer;
        public string language = "en";
        public bool autoLoop;
        public bool multiRideStream;
    }
}
