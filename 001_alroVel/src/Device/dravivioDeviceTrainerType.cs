/*
 * Lists trainer models as enum members with explicit integer values from 0 to 69, so each member's
 * number does not depend on declaration order. Members can be reordered freely, but their numbers
 * must stay as they are.
 */
namespace alroVel.Device
{
    /// <summary>
    /// Available trainers, not need to be sorted
    /// @old4.2.1
    /// </summary>
    [OldCode("4.2.1")]
    public enum dravivioDeviceTrainerType
    {
        /// <summary>
        /// Zero is what an uninitialized field or default(dravivioDeviceTrainerType) holds, so an
        /// unset value reads as Disabled.
        /// </summary>
        Disabled = 0,
        PowerBeamPro=1,
        PowerSync=2,
        Phantom5=3,
        Phantom3=4,
        Hammer=5,
        Magnus=6,
        IC400=7,
        IC300=8,
        WahooKickr=9,
        Kickr_SNAP=10,
        PowerMeter=11,

        ANT_FE_C=12,
        ANT_FE_C_TACX=13,
        ANT_FE_C_ELITE=14,
        ANT_FE_C_BCOOL=15,

        KETTLER=16,


        SRM_TRAINER = 17,
        Cyclus2=18,

        CycleOps_Magneto = 19,
        CycleOps_Fluid2 = 20,
        CycleOps_Wind = 21,
        Cycleops_MAG_L1=22 ,
        Cycleops_MAG_L2=23 ,
        Cycleops_MAG_L3=24 ,
        Cycleops_MAG_L4=25 ,
        Cycleops_MAG_L5=26 ,
        Cycleops_JetFluid=27,
        Cycleops_SuperMagneto_Spin=28,
        Cycleops_SuperMagneto_Road=29,
        Cycleops_SuperMagneto_Interval=30,
        Cycleops_SuperMagneto_Mountain=31,

        Kinetic_Cyclone=32,
        Kinetic_Road_Machine=33,
        Kinetic_RockAndRoll=34,
        Kinetic_Magnetic_Resistance_5=35,
        Kinetic_InRide=36,

        UP_1_USA = 37,
        Travel_Track_Mag = 38,
	    Travel_Track_Comp_Fluid = 39,

	    Tacx_Sirius_4_10 = 40,
	    Tacx_Sirius_8_10 = 41,
	    Tacx_Satory_4_10 = 42,
	    Tacx_Satory_8_10 = 43,
	    Tacx_Mag_CycleTrack_4_7 = 44,
	    Tacx_Mag_CycleTrack_7_7 = 45,
	    Tacx_Flow_Level_3 = 46,
	    Tacx_Flow_Level_7 = 47,
	    Tacx_Mag_blue_twist_3_7 = 48,
	    Tacx_Mag_blue_twist_6_7 = 49,
	    Tacx_Blue_Matic_4_10 = 50,
	    Tacx_Blue_Matic_8_10 = 51,
        Beta_Air_Flow_Turbo_Trainer = 52,

	    Elite_Travel_Fluid_yellow = 53,
	    Elite_Power_Fluid = 54,
	    Elite_Real_Trainer = 55,
	    Elite_Qubo_Fluid = 56,
	    Elite_fluid_elastogel = 57,
	    Elite_fluid_crono_mag_elastogel = 58,

	    Ascent_Fluid = 59,
	    Ascent_Magnetic_3_3 = 60,

	    Lemond_Pro_Wind = 61,
	    Giant_Cycletron_fluid_comp = 62,
	    Minoura_B60_Non_remote_2_3 = 63,
	    Minoura_B60_Non_remote_3_3 = 64,

	    Blackbourne_trackStand_3_3 = 65,
	    JetBlack_Mag_Turbo_3_3 = 66,

	    Graber_Mag_5_5 = 67,
	    Schwinn_Mag_5_5 = 68,

        /// <summary>
        /// Highest value. The numbers 0 to 69 are all used with no gaps, so a new member needs an
        /// unused number such as 70 rather than a renumbering of existing members.
        /// </summary>
        Mock = 69
    }
}
