/*
 * Payload of set_gear from the viewer: the new gear for rider ID.
 */
using System;

namespace EvriNia.AR.Shared.Data
{
    [Serializable]
    public class SetGearData
    {
        public int gear;
        public int ID;
    }
}
