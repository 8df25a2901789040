/*
 * Translates the legacy trainer enum into the current trainer-type objects by way of an integer
 * ID. ConvertToId holds a fixed table from enum member to ID. Convert then picks the trainer type
 * whose Id matches from the list supplied to the constructor, or, if none was supplied, from the
 * application backend. Any ID of zero or below means "cannot convert" and yields null with a
 * warning. An ID that is absent from the list yields null with an error. Only a found type is
 * logged at Info.
 */
using System;
using System.Linq;
using alroVel.Device.Trainer;
using System.Reflection;
using log4net;

namespace alroVel.Device
{
    [OldCode("4.2.1")]
    public class dravivioDeviceTrainerTypeConverter
    {
        static ILog log = dravivioLogger.GetLogger(MethodInfo.GetCurrentMethod());
        dravivioTrainerType[] trainerTypes;
        /// <summary>
        /// With no argument, the list is read from dravivioApplicationBackend.LastInstance, so that
        /// instance and its TrainerManager must exist before a converter is created this way.
        /// </summary>
        public dravivioDeviceTrainerTypeConverter(dravivioTrainerType[] trainerTypes = null)
        {
            if (trainerTypes == null)
            {
                trainerTypes = dravivioApplicationBackend.LastInstance.TrainerManager.AllAvailableTrainerTypes.ToArray();
            }
            this.trainerTypes = trainerTypes;
            
        }

        /// <summary>
        /// Returns null instead of throwing in both failure cases. For example, PowerBeamPro maps
        /// to 22 and returns the first type with Id 22; if the list has no such entry, an error is
        /// logged and the result is null.
        /// </summary>
        public dravivioTrainerType Convert(dravivioDeviceTrainerType oldType)
        {
            dravivioTrainerType t = null;
            int trainerId = ConvertToId(oldType);
            if (trainerId <= 0)
            {
                log.Warn(string.Format("Cannot convert old type: {0}", oldType));
                return null;
            }

            // If several types share an Id, the first one in list order wins.
            t = trainerTypes.Where(t1 => t1.Id == trainerId).FirstOrDefault();
            if (t == null)
            {
                log.Error(string.Format("Cannot find TrainerType by id: {0}", trainerId));
                return null;
            }

            log.Info(string.Format("Converted old type: {0} to trainer id: {1}", oldType, t?.Id));
            return t;
        }

        /// <summary>
        /// An unlisted enum member falls through to 0. Members mapped explicitly to 0, or Mock
        /// mapped to -1, are rejected by Convert's "&lt;= 0" test in the same way.
        /// </summary>
        internal static int ConvertToId(dravivioDeviceTrainerType oldType)
        {
            switch (oldType)
            {
                case dravivioDeviceTrainerType.PowerBeamPro: return 22;
                case dravivioDeviceTrainerType.PowerSync: return 75;
                case dravivioDeviceTrainerType.Phantom5: return 70;
                case dravivioDeviceTrainerType.Phantom3: return 72;
                case dravivioDeviceTrainerType.Hammer: return 73;
                case dravivioDeviceTrainerType.Magnus: return 74;
                case dravivioDeviceTrainerType.IC400: return 23;
                case dravivioDeviceTrainerType.IC300: return 71;
                case dravivioDeviceTrainerType.WahooKickr: return 76;
                case dravivioDeviceTrainerType.Kickr_SNAP: return 77;
                // These members deliberately share the 0 result with unlisted members, so Convert
                // reports them as not convertible.
                case dravivioDeviceTrainerType.PowerMeter: return 0;
                case dravivioDeviceTrainerType.ANT_FE_C: return 0;
                case dravivioDeviceTrainerType.ANT_FE_C_TACX: return 0;
                case dravivioDeviceTrainerType.ANT_FE_C_ELITE: return 0;
                case dravivioDeviceTrainerType.ANT_FE_C_BCOOL: return 139;
                case dravivioDeviceTrainerType.KETTLER: return 80;
                case dravivioDeviceTrainerType.SRM_TRAINER: return 78;
                case dravivioDeviceTrainerType.Cyclus2: return 15;
                case dravivioDeviceTrainerType.CycleOps_Magneto: return 50;
                case dravivioDeviceTrainerType.CycleOps_Fluid2: return 49;
                case dravivioDeviceTrainerType.CycleOps_Wind: return 48;
                case dravivioDeviceTrainerType.Cycleops_MAG_L1: return 59;
                case dravivioDeviceTrainerType.Cycleops_MAG_L2: return 60;
                case dravivioDeviceTrainerType.Cycleops_MAG_L3: return 61;
                case dravivioDeviceTrainerType.Cycleops_MAG_L4: return 62;
                case dravivioDeviceTrainerType.Cycleops_MAG_L5: return 63;
                case dravivioDeviceTrainerType.Cycleops_JetFluid: return 64;
                case dravivioDeviceTrainerType.Cycleops_SuperMagneto_Spin: return 69;
                case dravivioDeviceTrainerType.Cycleops_SuperMagneto_Road: return 68;
                case dravivioDeviceTrainerType.Cycleops_SuperMagneto_Interval: return 66;
                case dravivioDeviceTrainerType.Cycleops_SuperMagneto_Mountain: return 67;
                case dravivioDeviceTrainerType.Kinetic_Cyclone: return 21;
                case dravivioDeviceTrainerType.Kinetic_Road_Machine: return 29;
                case dravivioDeviceTrainerType.Kinetic_RockAndRoll: return 30;
                case dravivioDeviceTrainerType.Kinetic_Magnetic_Resistance_5: return 47;
                case dravivioDeviceTrainerType.Kinetic_InRide: return 128;
                case dravivioDeviceTrainerType.UP_1_USA: return 46;
                case dravivioDeviceTrainerType.Travel_Track_Mag: return 45;
                case dravivioDeviceTrainerType.Travel_Track_Comp_Fluid: return 44;
                case dravivioDeviceTrainerType.Tacx_Sirius_4_10: return 42;
                case dravivioDeviceTrainerType.Tacx_Sirius_8_10: return 43;
                case dravivioDeviceTrainerType.Tacx_Satory_4_10: return 40;
                case dravivioDeviceTrainerType.Tacx_Satory_8_10: return 41;
                case dravivioDeviceTrainerType.Tacx_Mag_CycleTrack_4_7: return 38;
                case dravivioDeviceTrainerType.Tacx_Mag_CycleTrack_7_7: return 39;
                case dravivioDeviceTrainerType.Tacx_Flow_Level_3: return 34;
                case dravivioDeviceTrainerType.Tacx_Flow_Level_7: return 35;
                case dravivioDeviceTrainerType.Tacx_Mag_blue_twist_3_7: return 36;
                case dravivioDeviceTrainerType.Tacx_Mag_blue_twist_6_7: return 37;
                case dravivioDeviceTrainerType.Tacx_Blue_Matic_4_10: return 85;
                case dravivioDeviceTrainerType.Tacx_Blue_Matic_8_10: return 89;
                case dravivioDeviceTrainerType.Beta_Air_Flow_Turbo_Trainer: return 10;
                case dravivioDeviceTrainerType.Elite_Travel_Fluid_yellow: return 16;
                case dravivioDeviceTrainerType.Elite_Power_Fluid: return 17;
                case dravivioDeviceTrainerType.Elite_Real_Trainer: return 0;
                case dravivioDeviceTrainerType.Elite_Qubo_Fluid: return 14;
                case dravivioDeviceTrainerType.Elite_fluid_elastogel: return 13;
                case dravivioDeviceTrainerType.Elite_fluid_crono_mag_elastogel: return 12;
                case dravivioDeviceTrainerType.Ascent_Fluid: return 8;
                case dravivioDeviceTrainerType.Ascent_Magnetic_3_3: return 9;
                case dravivioDeviceTrainerType.Lemond_Pro_Wind: return 26;
                case dravivioDeviceTrainerType.Giant_Cycletron_fluid_comp: return 18;
                case dravivioDeviceTrainerType.Minoura_B60_Non_remote_2_3: return 27;
                case dravivioDeviceTrainerType.Minoura_B60_Non_remote_3_3: return 28;
                case dravivioDeviceTrainerType.Blackbourne_trackStand_3_3: return 11;
                case dravivioDeviceTrainerType.JetBlack_Mag_Turbo_3_3: return 20;
                case dravivioDeviceTrainerType.Graber_Mag_5_5: return 19;
                case dravivioDeviceTrainerType.Schwinn_Mag_5_5: return 31;
                case dravivioDeviceTrainerType.Mock: return -1;

            }
            return 0;
        }
    }
}
