using alroVel.Device.Trainer;

namespace alroVel.Device.BLE
{
    /// <summary>
    /// Elite trainers: Elite publishes no control protocol, so the driver reads the standard
    /// cycling power and speed/cadence measurements and takes no resistance commands.
    /// </summary>
    public class dravivioDeviceBLEElite : dravivioDeviceBLEController
    {
        public dravivioDeviceBLEElite(dravivioTrainerType trainerType, writeAction writeMethod, FinishCommandWithResultDelegate commandMethod, dravivioIBleDevice controlledDevice, recordAction recordMethod)
            : base(writeMethod, commandMethod, controlledDevice, recordMethod)
        {
        }
    }
}
