namespace alroVel.Device.BLE
{
    /// <summary>
    /// Kinetic Smart Control trainer: the Kinetic driver on the Smart Control power service.
    /// </summary>
    public class dravivioDeviceBLEKineticSmart : dravivioDeviceBLEKinetic
    {
        public dravivioDeviceBLEKineticSmart(writeAction writeMethod, FinishCommandWithResultDelegate commandMethod, dravivioIBleDevice controlledDevice, recordAction recordMethod)
            : base(writeMethod, commandMethod, controlledDevice, recordMethod)
        {
        }
    }
}
