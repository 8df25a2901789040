/*
 * Payload of set_slope from the viewer: the slope for rider ID.
 */
namespace EvriNia.AR.Shared.Data
{
    public class SetSlopeData
    {
        public int ID;
        public float Slope;
    }
}
