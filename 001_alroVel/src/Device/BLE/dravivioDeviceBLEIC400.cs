namespace alroVel.Device.BLE
{
    /// <summary>
    /// CycleOps indoor cycles (IC400, Phantom): the CycleOps trainer protocol.
    /// </summary>
    public class dravivioDeviceBLEIC400 : dravivioDeviceBLECycleopsTrainer
    {
        public dravivioDeviceBLEIC400(writeAction writeMethod, FinishCommandWithResultDelegate commandMethod, dravivioIBleDevice controlledDevice, recordAction recordMethod)
            : base(writeMethod, commandMethod, controlledDevice, recordMethod)
        {
        }
    }
}
