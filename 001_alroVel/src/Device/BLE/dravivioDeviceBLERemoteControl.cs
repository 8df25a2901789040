/*
 * Turns button reports from a BLE remote into events. ReceiveData first passes every packet to the
 * parent controller. Then, only for the remote's RX characteristic, it reads the first byte as a
 * bit mask and raises onRemoteControlAction once for each recognized set bit.
 */
using alroVel.Device.Command;
using alroVel.Device.Controller;
using System;

namespace alroVel.Device.BLE
{
    /// <summary>
    /// Implementuje podporu tlacitek
    /// </summary>  
    public class dravivioDeviceBLERemoteControl : dravivioDeviceBLEController, dravivioIDeviceRemoteControl
    {
        public dravivioDeviceBLERemoteControl(writeAction writeMethod, FinishCommandWithResultDelegate commandMethod, dravivioIBleDevice controlledDevice, recordAction recMethod, settingsChangeDelagate settingChange = null) : base(writeMethod, commandMethod, controlledDevice, recMethod, settingChange)
        {

        }



        #region dravivioIDeviceRemoteControl Members

        public event RemoteControlAction onRemoteControlAction;

        #endregion

        /// <summary>
        /// Zpracuje data z ovladace a vyvola akce stisknutych tlacitek
        /// </summary>
        /// <param name="characteristic"></param>
        /// <param name="data"></param>
        public override void ReceiveData(Guid characteristic, byte[] data)
        {
            base.ReceiveData(characteristic, data);
            if (characteristic == BleApi.GUID_CHAR_REMOTECONTROL_RX)
            {

                // Bits 0x01, 0x02 and 0x04 map to Right, Middle and Left, and 0x10, 0x20 and 0x40
                // map to RightLong, MiddleLong and LeftLong; bits 0x08 and 0x80 are ignored.
                // Several set bits raise several events in this order, so 0x21 gives Right, then
                // MiddleLong.
                if ((data[0] & 0x01) > 0)
                {
                    onRemoteControlAction(this, RemoteControlActionType.Right);
                }

                if ((data[0] & 0x02) > 0)
                {
                    onRemoteControlAction(this, RemoteControlActionType.Middle);
                }

                if ((data[0] & 0x04) > 0)
                {
                    onRemoteControlAction(this, RemoteControlActionType.Left);
                }
                if ((data[0] & 0x10) > 0)
                {
                    onRemoteControlAction(this, RemoteControlActionType.RightLong);
                }

                if ((data[0] & 0x20) > 0)
                {
                    onRemoteControlAction(this, RemoteControlActionType.MiddleLong);
                }

                if ((data[0] & 0x40) > 0)
                {
                    onRemoteControlAction(this, RemoteControlActionType.LeftLong);
                }
            }
        }




    }
}
