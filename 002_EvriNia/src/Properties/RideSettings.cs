using System.Configuration;

namespace EvriNia.Properties
{
    /// <summary>
    /// The user's ride settings; the AR viewer's own settings (AR*) come back from the viewer.
    /// </summary>
    public sealed class RideSettings : ApplicationSettingsBase
    {
        public static RideSettings Default { get; } = (RideSettings)Synchronized(new RideSettings());

        /// <summary>
        /// Rides a route in the AR viewer where the route has an AR version.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UseNewUI
        {
            get { return (bool)this["UseNewUI"]; }
            set { this["UseNewUI"] = value; }
        }

        /// <summary>
        /// Rides every route in the AR viewer, with or without an AR version.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool UseNewUIAll
        {
            get { return (bool)this["UseNewUIAll"]; }
            set { this["UseNewUIAll"] = value; }
        }

        /// <summary>
        /// The AR viewer fills its screen.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool Fullscreen
        {
            get { return (bool)this["Fullscreen"]; }
            set { this["Fullscreen"] = value; }
        }

        /// <summary>
        /// The ride's video plays without sound.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool MuteVideo
        {
            get { return (bool)this["MuteVideo"]; }
            set { this["MuteVideo"] = value; }
        }

        /// <summary>
        /// The AR viewer shows the other riders' streams.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool EnableMultiRideStream
        {
            get { return (bool)this["EnableMultiRideStream"]; }
            set { this["EnableMultiRideStream"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int ARMapType
        {
            get { return (int)this["ARMapType"]; }
            set { this["ARMapType"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int ARCameraDistance
        {
            get { return (int)this["ARCameraDistance"]; }
            set { this["ARCameraDistance"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("0")]
        public int ARGraphicsQuality
        {
            get { return (int)this["ARGraphicsQuality"]; }
            set { this["ARGraphicsQuality"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("75")]
        public float ARMapCameraDistance
        {
            get { return (float)this["ARMapCameraDistance"]; }
            set { this["ARMapCameraDistance"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("40")]
        public float ARMapCameraAngle
        {
            get { return (float)this["ARMapCameraAngle"]; }
            set { this["ARMapCameraAngle"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ARMapTerrain
        {
            get { return (bool)this["ARMapTerrain"]; }
            set { this["ARMapTerrain"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ARVideoSmooth
        {
            get { return (bool)this["ARVideoSmooth"]; }
            set { this["ARVideoSmooth"] = value; }
        }

        /// <summary>
        /// The ride pauses while the rider stops pedalling.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool AutoPause
        {
            get { return (bool)this["AutoPause"]; }
            set { this["AutoPause"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool DetailAltitudeChart
        {
            get { return (bool)this["DetailAltitudeChart"]; }
            set { this["DetailAltitudeChart"] = value; }
        }

        /// <summary>
        /// The ride starts the route again at its end.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool EnableTrainingLoop
        {
            get { return (bool)this["EnableTrainingLoop"]; }
            set { this["EnableTrainingLoop"] = value; }
        }

        /// <summary>
        /// A ride begins with a warm-up.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool WarmUp
        {
            get { return (bool)this["WarmUp"]; }
            set { this["WarmUp"] = value; }
        }

        /// <summary>
        /// A ride ends with a cool-down.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool CoolDown
        {
            get { return (bool)this["CoolDown"]; }
            set { this["CoolDown"] = value; }
        }

        [UserScopedSetting]
        [DefaultSettingValue("True")]
        public bool ShowSecondaryView
        {
            get { return (bool)this["ShowSecondaryView"]; }
            set { this["ShowSecondaryView"] = value; }
        }
    }
}
