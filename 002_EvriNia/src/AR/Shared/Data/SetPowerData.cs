/*
 * Payload of set_power; power is truncated to int before use.
 */
namespace EvriNia.AR.Shared.Data
{
    public class SetPowerData
    {
        public float power;

        public int ID { get; set; }
    }
}
