using alroVel.Activity;

namespace EvriNia.Routes.Messages
{
    /// <summary>
    /// Shows a lap the rider has just ridden, with its number.
    /// </summary>
    public class SetLapViewMessage
    {
        public SetLapViewMessage(int lapNumber, dravivioActivityLap lap)
        {
            LapNumber = lapNumber;
            Lap = lap;
        }

        public int LapNumber { get; private set; }

        public dravivioActivityLap Lap { get; private set; }
    }
}
