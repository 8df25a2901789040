using System.Configuration;

namespace EvriNia.Properties
{
    /// <summary>
    /// The user's settings of the free ride.
    /// </summary>
    public sealed class FreeRideSettings : ApplicationSettingsBase
    {
        public static FreeRideSettings Default { get; } = (FreeRideSettings)Synchronized(new FreeRideSettings());

        /// <summary>
        /// The video played during a free ride; none when empty.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("")]
        public string VideoPath
        {
            get { return (string)this["VideoPath"]; }
            set { this["VideoPath"] = value; }
        }

        /// <summary>
        /// The step of one resistance change: % of slope in slope mode, W in power mode.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("1")]
        public float ChangeOffset
        {
            get { return (float)this["ChangeOffset"]; }
            set { this["ChangeOffset"] = value; }
        }

        /// <summary>
        /// The free ride sets the slope instead of the power.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool SlopeMode
        {
            get { return (bool)this["SlopeMode"]; }
            set { this["SlopeMode"] = value; }
        }
    }
}
