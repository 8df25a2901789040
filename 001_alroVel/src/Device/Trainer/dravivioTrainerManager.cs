using System;
using System.Collections.Generic;
using System.Linq;

namespace alroVel.Device.Trainer
{
    /// <summary>
    /// The trainer catalog: one entry for each model of the older trainer list that has a catalog
    /// id, named after it and put in the family its driver serves, and one for each family that
    /// list has no model of.
    /// </summary>
    public class dravivioTrainerManager
    {
        /// <summary>
        /// Underscores become spaces, so Kickr_SNAP is named "Kickr SNAP". Models without a
        /// positive id are dropped. The fixed ids 140–144 must stay distinct from the converter's
        /// ids.
        /// </summary>
        private readonly dravivioTrainerType[] trainerTypes = Enum.GetValues(typeof(dravivioDeviceTrainerType)).Cast<dravivioDeviceTrainerType>()
            .Select(t => new dravivioTrainerType() { Id = dravivioDeviceTrainerTypeConverter.ConvertToId(t), Name = t.ToString().Replace('_', ' '), TrainerClass = ClassOf(t) })
            .Where(t => t.Id > 0)
            .Concat(new[]
            {
                new dravivioTrainerType() { Id = 140, Name = "Elite Smart", TrainerClass = dravivioTrainerTypeClass.ELITE_SMART1 },
                new dravivioTrainerType() { Id = 141, Name = "Elite Power", TrainerClass = dravivioTrainerTypeClass.ELITE_POWER1 },
                new dravivioTrainerType() { Id = 142, Name = "Kinetic Smart", TrainerClass = dravivioTrainerTypeClass.KINETIC_SMART },
                new dravivioTrainerType() { Id = 143, Name = "Tacx Smart", TrainerClass = dravivioTrainerTypeClass.TACX_SMART1 },
                new dravivioTrainerType() { Id = 144, Name = "Power meter", TrainerClass = dravivioTrainerTypeClass.POWERMETER_GENERAL }
            }).ToArray();

        public IEnumerable<dravivioTrainerType> AllAvailableTrainerTypes
        {
            get { return trainerTypes; }
        }

        private static dravivioTrainerTypeClass ClassOf(dravivioDeviceTrainerType type)
        {
            // Models not listed here fall into CLASSIC_GENERAL.
            switch (type)
            {
                case dravivioDeviceTrainerType.PowerBeamPro:
                case dravivioDeviceTrainerType.PowerSync: return dravivioTrainerTypeClass.CYCLEOPS_POWERBEAM;
                case dravivioDeviceTrainerType.Hammer:
                case dravivioDeviceTrainerType.Magnus: return dravivioTrainerTypeClass.CYCLEOPS_HAMMERMAGNUS;
                case dravivioDeviceTrainerType.Phantom5:
                case dravivioDeviceTrainerType.Phantom3:
                case dravivioDeviceTrainerType.IC400:
                case dravivioDeviceTrainerType.IC300: return dravivioTrainerTypeClass.CYCLEOPS_PHANTOM5;
                case dravivioDeviceTrainerType.WahooKickr:
                case dravivioDeviceTrainerType.Kickr_SNAP: return dravivioTrainerTypeClass.WAHOO_SMART1;
                case dravivioDeviceTrainerType.ANT_FE_C_BCOOL: return dravivioTrainerTypeClass.BKOOL_SMART;
                case dravivioDeviceTrainerType.KETTLER: return dravivioTrainerTypeClass.KETTLER_BLE;
                case dravivioDeviceTrainerType.Kinetic_InRide: return dravivioTrainerTypeClass.KINETIC_INRIDE;
                default: return dravivioTrainerTypeClass.CLASSIC_GENERAL;
            }
        }
    }
}
