/*
 * Separates an update check made at startup from an explicitly requested one.
 */
namespace EvriNia.Updater
{
    public enum UpdateMode
    {
        StartupCheck,
        ExplicitCheck
    }
}
