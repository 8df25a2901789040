/*
 * Wraps a trainer driven through Kinetic.KineticSDK. The constructor launches the SDK unless
 * status already reads initialized. ReceiveData fetches and caches the system ID. StartCommand
 * answers two of the roll-down calibration queries that GetSupportedCommands advertises.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Kinetic;

namespace alroVel.Device.BLE
{
    public class dravivioDeviceBLEKinetic : dravivioDeviceBLEController
    {
        public dravivioDeviceBLEKinetic(dravivioDeviceBLEController.writeAction writeMethod, FinishCommandWithResultDelegate commandMethod, dravivioIBleDevice controlledDevice, recordAction recMethod, settingsChangeDelagate settingChange = null)
            : base(writeMethod, commandMethod, controlledDevice, recMethod, settingChange)
        {
            // The launch result is kept in status.
            if (this.status != Kinetic.KineticSDK.APIStatus.APISTATUS_INITIALIZED)
                this.status = Kinetic.KineticSDK.launch("KINETIC_API_KEY_PLACEHOLDER");
        }
        Kinetic.KineticSDK.APIStatus status;

        protected byte[] systemID;

        public override void ReceiveData(Guid characteristic, byte[] data)
        {
            // Base handling runs before the system ID logic.
            base.ReceiveData(characteristic, data);
            // Once systemID is set, no further read is made, but a notification on the system ID
            // characteristic still replaces it.
            if (systemID == null)
            {
                systemID = WaitForCharacteristicData(BleApi.GUID_CHAR_MODEL_SYSTEMID, false);
            }
            if (characteristic == BleApi.GUID_CHAR_MODEL_SYSTEMID)
            {
                systemID = data;
            }
        }

        protected const float KINETIC_CALIBRATION_REQUIRED_SPEED_KPH = 32.2f;

        public override dravivioDeviceCommandType[] GetSupportedCommands()
        {
            var supported = new List<dravivioDeviceCommandType>();
            supported.AddRange(base.GetSupportedCommands());
            // Advertises ten roll-down calibration commands, of which this class's StartCommand
            // finishes two.
            supported.AddRange(new dravivioDeviceCommandType[] {
                                    dravivioDeviceCommandType.StartRollDownCalibration,
                                    dravivioDeviceCommandType.StopRollDownCalibration,
                                    dravivioDeviceCommandType.GetRollDownCalibrationTimeToFinish,
                                    dravivioDeviceCommandType.GetRollDownCalibrationStatus,
                                    dravivioDeviceCommandType.GetRollDownCalibrationRequiredSpeed,
                                    dravivioDeviceCommandType.GetRollDownCalibrationSpeed,
                                    dravivioDeviceCommandType.GetRollDownCalibrationRequiredTime,
                                    dravivioDeviceCommandType.GetRollDownCalibrationFailInstruction,
                                    dravivioDeviceCommandType.GetRollDownCalibrationType,
                                    dravivioDeviceCommandType.GetRollDownCalibrationRollDownTime,
                            });

            return supported.ToArray();
        }

        protected float rollDownTime;

        public override bool StartCommand(dravivioDeviceCommand cmd)
        {
            // Anything the base rejects is rejected here. Every other accepted command returns
            // true, including listed calibration commands this method does not finish.
            if (!base.StartCommand(cmd))
                return false;

            switch (cmd.CommandType)
            {
                case dravivioDeviceCommandType.GetRollDownCalibrationTimeToFinish:
                    // The time to finish is always reported as 5.
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult<float>(true, 5f));
                    break;
                case dravivioDeviceCommandType.GetRollDownCalibrationRollDownTime:
                    // Returns rollDownTime as currently stored.
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult<float>(true, rollDownTime));
                    break;
            }
            return true;
        }
    }
}
