// Stand-in for Advantech's DAQNavi library (Automation.BDaq), which can't be had here: only what
// PCI1750_* and PCI1758_* call. A device is chosen by its description ("PCI-1750,BID#1"); a model it
// does not know does not initialise. Inputs read what a test sets in InstantDiCtrl.Inputs; outputs
// read back what was written.
using System.Collections.Generic;

namespace Automation.BDaq
{
    public enum ErrorCode
    {
        Success = 0,
        ErrorDeviceNotExist = 1,
        ErrorParamOutOfRange = 2
    }

    public class DeviceInformation
    {
        public string Description;

        public DeviceInformation(string description)
        {
            Description = description;
        }
    }

    public class DioFeatures
    {
        public int PortCount;
    }

    public class InstantDiCtrl
    {
        /// <summary>Ports of each model, by the model's part of the description.</summary>
        private static readonly Dictionary<string, int> Models = new Dictionary<string, int> { { "PCI-1750", 2 }, { "PCI-1758UDIO", 16 } };

        /// <summary>The input ports of each board, by description; a test sets them here.</summary>
        public static readonly Dictionary<string, byte[]> Inputs = new Dictionary<string, byte[]>();

        private DeviceInformation device;

        public DioFeatures Features = new DioFeatures();

        public bool Initialized { get; private set; }

        public DeviceInformation SelectedDevice
        {
            get { return device; }
            set
            {
                device = value;
                Initialized = Models.TryGetValue(value.Description.Split(',')[0], out Features.PortCount);
            }
        }

        protected virtual Dictionary<string, byte[]> States
        {
            get { return Inputs; }
        }

        protected ErrorCode Port(int port, out byte[] states)
        {
            states = null;
            if (!Initialized)
                return ErrorCode.ErrorDeviceNotExist;
            if (port < 0 || port >= Features.PortCount)
                return ErrorCode.ErrorParamOutOfRange;
            if (!States.TryGetValue(device.Description, out states))
                States[device.Description] = states = new byte[Features.PortCount];
            return ErrorCode.Success;
        }

        /// <summary>Lets the device go.</summary>
        public void Dispose()
        {
            Initialized = false;
        }

        public ErrorCode Read(int port, out byte data)
        {
            byte[] states;
            ErrorCode code = Port(port, out states);
            data = code == ErrorCode.Success ? states[port] : (byte)0;
            return code;
        }
    }

    public class InstantDoCtrl : InstantDiCtrl
    {
        /// <summary>The output ports of each board, by description, as last written.</summary>
        public static readonly Dictionary<string, byte[]> Outputs = new Dictionary<string, byte[]>();

        protected override Dictionary<string, byte[]> States
        {
            get { return Outputs; }
        }

        public ErrorCode Write(int port, byte data)
        {
            byte[] states;
            ErrorCode code = Port(port, out states);
            if (code == ErrorCode.Success)
                states[port] = data;
            return code;
        }
    }
}
