using System.Collections.Generic;
using alroVel.Device;

namespace alroVel.OnlineRace
{
    public static class dravivioOnlineRaceDeviceFilterHelper
    {
        /// <summary>
        /// True when the race admits the trainer: every trainer, else one whose device measures
        /// the power and the speed the filter asks for.
        /// </summary>
        public static bool CheckTrainer(dravivioDeviceTrainer trainer, dravivioOnlineRaceDeviceFilter filter)
        {
            if (filter.HasFlag(dravivioOnlineRaceDeviceFilter.AllTrainers))
                return true;
            List<dravivioAttribute> measured = trainer?.ResistanceControllerDevice?.DeviceInfo?.SupportedAttributes ?? new List<dravivioAttribute>();
            return (!filter.HasFlag(dravivioOnlineRaceDeviceFilter.HasPower) || measured.Contains(dravivioAttribute.Power))
                && (!filter.HasFlag(dravivioOnlineRaceDeviceFilter.HasSpeed) || measured.Contains(dravivioAttribute.Speed));
        }
    }
}
