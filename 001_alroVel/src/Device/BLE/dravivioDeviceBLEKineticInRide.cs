namespace alroVel.Device.BLE
{
    /// <summary>
    /// Kinetic inRide sensor: the Kinetic driver on the inRide power service.
    /// </summary>
    public class dravivioDeviceBLEKineticInRide : dravivioDeviceBLEKinetic
    {
        public dravivioDeviceBLEKineticInRide(writeAction writeMethod, FinishCommandWithResultDelegate commandMethod, dravivioIBleDevice controlledDevice, recordAction recordMethod)
            : base(writeMethod, commandMethod, controlledDevice, recordMethod)
        {
        }
    }
}
