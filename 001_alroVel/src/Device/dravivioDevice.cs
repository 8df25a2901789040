using System.Collections.Generic;
using System.Linq;
using alroVel.Device.Trainer;

namespace alroVel.Device
{
    /// <summary>
    /// Base of every device: its info, connection status, the values it measured and the commands
    /// it supports.
    /// </summary>
    public abstract class dravivioDevice : dravivioEventRaiser, dravivioIDevice
    {
        public delegate void dravivioDeviceAction(dravivioDevice device);

        private dravivioWeakEvent<dravivioDeviceAction> _ConnectionStatusChanged;
        private dravivioWeakEvent<dravivioDeviceAttributeValue.dravivioDeviceAttributeValueAction> _NewValue;
        private readonly Dictionary<dravivioAttribute, dravivioDeviceAttributeValue> values = new Dictionary<dravivioAttribute, dravivioDeviceAttributeValue>();
        private dravivioDeviceConnectionStatus connectionStatus = dravivioDeviceConnectionStatus.Disconnected;
        private string name;

        /// <summary>
        /// Commands the device's driver handles.
        /// </summary>
        protected dravivioDeviceCommandType[] supportedCommands = new dravivioDeviceCommandType[0];

        public event dravivioDeviceAction ConnectionStatusChanged
        {
            add { _ConnectionStatusChanged += value; }
            remove { _ConnectionStatusChanged -= value; }
        }

        public event dravivioDeviceAttributeValue.dravivioDeviceAttributeValueAction NewValue
        {
            add { _NewValue += value; }
            remove { _NewValue -= value; }
        }

        public dravivioDeviceInfo DeviceInfo { get; set; }

        public virtual dravivioDeviceConnectionStatus ConnectionStatus
        {
            get { return connectionStatus; }
        }

        /// <summary>
        /// The name given to the device, else the name it reported.
        /// </summary>
        public string Name
        {
            get { return name ?? (DeviceInfo == null ? null : DeviceInfo.Name); }
            set { name = value; }
        }

        /// <summary>
        /// Environment of the ride (rider and bike) handed over by the device manager.
        /// </summary>
        public object Settings { get; set; }

        public dravivioDeviceMainType MainType
        {
            get
            {
                if (DeviceInfo != null && DeviceInfo.IsTrainer)
                    return dravivioDeviceMainType.Trainer;
                return RemoteControl != null ? dravivioDeviceMainType.RemoteControl : dravivioDeviceMainType.Sensor;
            }
        }

        public dravivioIDeviceRemoteControl RemoteControl
        {
            get { return this as dravivioIDeviceRemoteControl; }
        }

        public dravivioDeviceAttributeValue[] CurrentValues
        {
            get { lock (values) return values.Values.ToArray(); }
        }

        public dravivioDeviceAttributeValue GetCurrentValueByAttribute(dravivioAttribute attributeType)
        {
            dravivioDeviceAttributeValue value;
            lock (values)
                return values.TryGetValue(attributeType, out value) ? value : null;
        }

        public bool SupportCommandType(dravivioDeviceCommandType commandType)
        {
            return supportedCommands.Contains(commandType);
        }

        /// <summary>
        /// Runs the command; a device that cannot run it finishes it as failed and returns false.
        /// </summary>
        public virtual bool StartCommand(dravivioDeviceCommand cmd)
        {
            FinishCommandWithResult(cmd, new dravivioDeviceCommandResult(false));
            return false;
        }

        public void FinishCommandWithResult(dravivioDeviceCommand cmd, dravivioDeviceCommandResult result)
        {
            cmd.Result = result;
        }

        /// <summary>
        /// Stores a measured value and raises NewValue.
        /// </summary>
        protected virtual void RecordValue(dravivioAttribute attribute, double value, int priority)
        {
            RaiseNewValue(StoreValue(attribute, value));
        }

        /// <summary>
        /// Stores a measured value as the current one; RaiseNewValue tells of it.
        /// </summary>
        protected dravivioDeviceAttributeValue StoreValue(dravivioAttribute attribute, double value)
        {
            dravivioDeviceAttributeValue attributeValue = new dravivioDeviceAttributeValue(attribute, value);
            lock (values)
                values[attribute] = attributeValue;
            return attributeValue;
        }

        protected void RaiseNewValue(dravivioDeviceAttributeValue value)
        {
            CallEvent(_NewValue, value);
        }

        protected void SetConnectionStatus(dravivioDeviceConnectionStatus status)
        {
            if (connectionStatus == status)
                return;
            connectionStatus = status;
            CallEvent(_ConnectionStatusChanged, this);
        }

        public override string ToString()
        {
            dravivioTrainerType trainer = DeviceInfo == null ? null : DeviceInfo.RepresentedTrainerInfo;
            return trainer != null ? trainer.GetFullName() : Name;
        }
    }
}
