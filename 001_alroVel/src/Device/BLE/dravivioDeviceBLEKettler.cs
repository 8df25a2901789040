/*
 * Drives a trainer through a session-keyed protocol and turns its button notifications into
 * remote-control events. ReceiveData drives everything: it reads the session key, sends an
 * AES-encrypted initial command built from that key and a random nonce, and once that write
 * succeeds, alternates target-power and display-speed writes at most once per second. Every 10 s
 * it re-reads the key and restarts the handshake if the key changed. StartCommand only stores
 * targetPower and displaySpeed, and DeviceDisconnected clears the session so the handshake repeats
 * on reconnect. Recorded values drop all speed and any power below 10.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using alroVel.Device.BLE;
using alroVel.Device.Command;
using alroVel.Device.Trainer;

namespace alroVel.Device.BLE
{
    public class dravivioDeviceBLEKettler : dravivioDeviceBLEController, dravivioIDeviceRemoteControl
    {
        /// <summary>
        /// Raised once for each button step decoded in ReceiveData.
        /// </summary>
        public event RemoteControlAction onRemoteControlAction;

        public dravivioDeviceBLEKettler(dravivioTrainerType trainerType, writeAction writeMethod, FinishCommandWithResultDelegate commandMethod, dravivioIBleDevice controlledDevice, recordAction recMethod)
            : base(writeMethod, commandMethod, controlledDevice, recMethod)
        {
        }

        protected override void RecordData(dravivioAttributeValue[] values, ReaderSource source)
        {
            // Removes every Speed value and any Power below 10 before passing the rest on; for
            // example, power 8 is dropped, 10 is kept, and cadence always passes.
            base.RecordData(values.Where(x => x.Attribute != dravivioAttribute.Speed && (x.Attribute != dravivioAttribute.Power || x.Value >= 10)).ToArray(), source);
        }

        public override dravivioDeviceCommandType[] GetSupportedCommands()
        {
            var supported = new List<dravivioDeviceCommandType>();
            supported.AddRange(base.GetSupportedCommands());
            // SetSlope is not listed, and StartCommand refuses it.
            supported.AddRange(new dravivioDeviceCommandType[] { dravivioDeviceCommandType.SetPower, dravivioDeviceCommandType.GetResistanceControlType, dravivioDeviceCommandType.SupportGearing, dravivioDeviceCommandType.SetDislaySpeed });

            return supported.ToArray();
        }

        public override bool StartCommand(dravivioDeviceCommand cmd)
        {
            if (!base.StartCommand(cmd))
                return false;

            switch (cmd.CommandType)
            {
                case dravivioDeviceCommandType.SetPower:
                    if (cmd.Parameter == null)
                        return false;

                    // The value is only stored; SendTargetPower writes it on a later eligible
                    // packet.
                    if (targetPower != (int)cmd.Parameter)
                    {
                        targetPower = (int)cmd.Parameter;
                    }
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult(true));
                    break;
                case dravivioDeviceCommandType.SetDislaySpeed:
                    if (cmd.Parameter == null)
                        return false;

                    // Unboxed as float and sent later by SendSpeedValue on alternate writes.
                    displaySpeed = (float)cmd.Parameter;
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult(true));
                    break;
                case dravivioDeviceCommandType.SetSlope: return false;
                case dravivioDeviceCommandType.GetResistanceControlType:
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult<dravivioDeviceTrainerControlMode>(true, dravivioDeviceTrainerControlMode.PowerControl));
                    break;
                case dravivioDeviceCommandType.SetResistanceControlType:
                    if (cmd.Parameter == null)
                        return false;

                    // Succeeds only when PowerControl is requested; no mode is changed.
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult((dravivioDeviceTrainerControlMode)cmd.Parameter == dravivioDeviceTrainerControlMode.PowerControl));
                    break;
                case dravivioDeviceCommandType.SupportGearing:
                    FinishCommandWithResult(cmd, new dravivioDeviceCommandResult<bool>(true, true));
                    break;
            }

            return true;
        }

        public override void DeviceDisconnected()
        {
            base.DeviceDisconnected();

            // Clearing the key and the handshake flag makes the next packets read a fresh key and
            // resend the initial command.
            initialCommand = false;
            session_key = null;
            session_clear = true;

            this.lastSecretSet = DateTime.MinValue;
            this.lastSecretSet = DateTime.MinValue;
        }

        public override void ReceiveData(Guid characteristic, byte[] data)
        {
            // The base handler runs first, then the buttons, then the session logic.
            base.ReceiveData(characteristic, data);

            if (characteristic == BleApi.GUID_CHAR_KETTLER_Buttons && onRemoteControlAction != null)
            {
                // Byte 0 is a signed step count. Below 127 it raises that many Right events;
                // otherwise it raises a Left event for each value from 255 down to data[0], which
                // is 256 - data[0] events. Example: 3 gives 3 Right and 254 gives 2 Left.
                if (data[0] < 127)
                {
                    for (int i = 0; i < data[0]; i++)
                    {
                        onRemoteControlAction(this, RemoteControlActionType.Right);
                    }
                }
                else
                {
                    for (int i = 255; i >= data[0]; i--)
                    {
                        onRemoteControlAction(this, RemoteControlActionType.Left);
                    }
                }

                // Bytes 1 to 3 are counts of Middle, LeftLong and RightLong presses.
                for (int i = 0; i < data[1]; i++)
                {
                    onRemoteControlAction(this, RemoteControlActionType.Middle);
                }

                for (int i = 0; i < data[2]; i++)
                {
                    onRemoteControlAction(this, RemoteControlActionType.LeftLong);
                }

                for (int i = 0; i < data[3]; i++)
                {
                    onRemoteControlAction(this, RemoteControlActionType.RightLong);
                }

                // Bytes 4 and 5 each add at most one step: Right below 127, Left otherwise.
                if (data[4] != 0)
                {
                    if (data[4] < 127)
                        onRemoteControlAction(this, RemoteControlActionType.Right);
                    else
                        onRemoteControlAction(this, RemoteControlActionType.Left);
                }

                if (data[5] != 0)
                {
                    if (data[5] < 127)
                        onRemoteControlAction(this, RemoteControlActionType.Right);
                    else
                        onRemoteControlAction(this, RemoteControlActionType.Left);
                }

                // Clearing lastTargetSend lets the next SendTargetPower write without waiting out
                // the 1 s gap.
                lastTargetSend = DateTime.MinValue;
            }


            // session_clear follows the outcome of each read: it becomes false after a failed read
            // and true after a successful one, and it is passed to the next read.
            if (session_key == null)
            {
                session_key = WaitForCharacteristicData(BleApi.GUID_CHAR_KETTLER_Session_Key, session_clear);
                if (session_key != null)
                {
                    // Setting lastSecretSet here makes SendInitialCommand wait 5 s after the key
                    // is obtained.
                    this.lastSecretSet = DateTime.Now;
                    this.lastSessionCheck = DateTime.Now;
                    session_clear = true;
                }
                else
                {
                    session_clear = false;
                }
            }

            if (!initialCommand && session_key != null)
            {
                SendInitialCommand();
            }

            // The key is read again 10 s after the last successful check. On such packets no
            // target power is written, and while reads fail lastSessionCheck is not updated, so
            // every packet retries.
            if ((DateTime.Now - lastSessionCheck).TotalSeconds > 10)
            {

                var newsession = WaitForCharacteristicData(BleApi.GUID_CHAR_KETTLER_Session_Key, session_clear);
                session_clear = false;
                if (newsession != null)
                {
                    this.lastSessionCheck = DateTime.Now;
                    session_clear = true;
                    // Only the first two key bytes are compared, the same two used by the initial
                    // command; a change restarts the handshake and returns early.
                    if (session_key == null || session_key[0] != newsession[0] || session_key[1] != newsession[1])
                    {
                        this.session_key = newsession;
                        this.initialCommand = false;
                        return;
                    }
                }
            }
            else if (initialCommand)
            {
                // Power and speed are written only after the initial command has succeeded.
                SendTargetPower();
            }

        }

        #region encryption
        /// <summary>
        /// Uses AES with a 128-bit key in ECB mode and PKCS7 padding, so the 6-byte command pads to
        /// one 16-byte block. ECB ignores the IV passed to CreateEncryptor. The key must be 16
        /// bytes.
        /// </summary>
        byte[] encrypt(byte[] input, byte[] key)
        {
            using AesManaged provider = new AesManaged();
            provider.KeySize = 128;
            provider.Key = key;
            provider.BlockSize = 128;
            provider.Mode = CipherMode.ECB;
            provider.Padding = PaddingMode.PKCS7;

            using ICryptoTransform encryptor = provider.CreateEncryptor(provider.Key, provider.IV);
            return encryptor.TransformFinalBlock(input, 0, input.Length);
        }
        #endregion

        private void SendInitialCommand()
        {
            // At most one attempt every 5 s.
            if ((DateTime.Now - this.lastSecretSet).TotalSeconds < 5)
                return;

            // The lock makes the check and set of commandRunning atomic, so only one initial write
            // is in flight.
            lock (this)
            {
                if (commandRunning)
                    return;

                commandRunning = true;
            }

            this.lastSecretSet = DateTime.Now;

            byte[] nonce = new byte[2];
            random.GetBytes(nonce);

            // Two fixed bytes, then the first two key bytes in swapped order, then the two random
            // nonce bytes.
            var command = new Byte[]{
                    0,1,
                    session_key[1],session_key[0],
                    nonce[0],nonce[1]
                };

            var crypted_command = encrypt(command, KETTLER_SECRET);

            // The write waits for a result, so it runs on a background task. initialCommand is set
            // only on success, and commandRunning is cleared either way so a retry can start.
            Task.Run(() =>
                {
                    if (writeMethod(BleApi.GUID_KETTLER_Service, BleApi.GUID_CHAR_KETTLER_Secured_Command, crypted_command, waitForResult: true, completeIfNoResult: true))
                    {
                        this.commandRunning = false;
                        this.initialCommand = true;
                    }
                    else
                    {
                        this.commandRunning = false;
                    }
                }
            );
        }

        private void SendSpeedValue()
        {
            // displaySpeed times 36, little-endian. Example: 10.0 gives 360 = 0x0168, sent as
            // 0x68, 0x01.
            int speed = (int)(displaySpeed * 36);
            byte[] speedValue = new byte[2];
            speedValue[0] = (byte)(speed & 0xFF);
            speedValue[1] = (byte)((speed >> 8) & 0xFF);

            this.writeMethod(BleApi.GUID_KETTLER_Service, BleApi.GUID_CHAR_KETTLER_Speed, speedValue, waitForResult: true, completeIfNoResult: false);
        }

        private void SendTargetPower()
        {
            // At most one write per second, counting power and speed writes together.
            if ((DateTime.Now - this.lastTargetSend).TotalSeconds < 1)
                return;

            this.lastTargetSend = DateTime.Now;
            // sendType alternates the writes: odd values send power and even values send speed, so
            // each goes out at most every 2 s. The first call, with sendType 1, sends power.
            sendType++;

            if (sendType % 2 == 0)
            {
                SendSpeedValue();
                return;
            }

            byte[] targetPowerValue = new byte[2];
            // Watts, little-endian: 250 gives 0xFA, 0x00.
            targetPowerValue[0] = (byte)(targetPower & 0xFF);
            targetPowerValue[1] = (byte)((targetPower >> 8) & 0xFF);

            this.writeMethod(BleApi.GUID_KETTLER_Service, BleApi.GUID_CHAR_KETTLER_Target_Power, targetPowerValue, waitForResult: true, completeIfNoResult: false);
        }


        /// <summary>
        /// null until read from the session key characteristic; only bytes 0 and 1 are used.
        /// </summary>
        private byte[] session_key = null;
        private bool session_clear = true;
        /// <summary>
        /// Cryptographic generator for the two nonce bytes.
        /// </summary>
        private RandomNumberGenerator random = RandomNumberGenerator.Create();

        // Placeholder: supply the device's 16-byte shared secret.
        private readonly Byte[] KETTLER_SECRET = new Byte[] { 
                0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00,
                0x00,0x00,0x00,0x00,0x00,0x00,0x00,0x00
            };

        /// <summary>
        /// true after the encrypted initial command write succeeds; it gates SendTargetPower.
        /// </summary>
        private bool initialCommand = false;
        /// <summary>
        /// Default target of 100 until SetPower changes it.
        /// </summary>
        private int targetPower = 100;
        private DateTime lastSecretSet = DateTime.MinValue;
        private DateTime lastTargetSend = DateTime.MinValue;
        private DateTime lastSessionCheck = DateTime.MinValue;

        /// <summary>
        /// Checked and set under the lock in SendInitialCommand.
        /// </summary>
        private bool commandRunning = false;
        private float displaySpeed = 0;
        private int sendType = 0;
    }
}
