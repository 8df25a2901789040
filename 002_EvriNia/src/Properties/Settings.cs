using System.Configuration;

namespace EvriNia.Properties
{
    /// <summary>
    /// The user's settings of the program, kept in the user's configuration file.
    /// </summary>
    public sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>
        /// Address of the backend; by default the stand-in on this machine (stubs/Backend).
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("http://127.0.0.1:5080")]
        public string ServerUrl
        {
            get { return (string)this["ServerUrl"]; }
            set { this["ServerUrl"] = value; }
        }

        /// <summary>
        /// The user name of the last sign-in.
        /// </summary>
        [UserScopedSetting]
        public string UserName
        {
            get { return (string)this["UserName"]; }
            set { this["UserName"] = value; }
        }

        /// <summary>
        /// The session of the last sign-in, with which the start signs in again; null after a
        /// sign-out.
        /// </summary>
        [UserScopedSetting]
        public string Session
        {
            get { return (string)this["Session"]; }
            set { this["Session"] = value; }
        }

        /// <summary>
        /// The activity detail doesn't offer to rate the route.
        /// </summary>
        [UserScopedSetting]
        [DefaultSettingValue("False")]
        public bool DoNotShowRouteRating
        {
            get { return (bool)this["DoNotShowRouteRating"]; }
            set { this["DoNotShowRouteRating"] = value; }
        }
    }
}
