// Stand-in for Contec's DIO library class (Cdio), which can't be had here: only what ContecInput
// calls. Any device named "DIO" and three digits opens; its input bits are what a test sets in
// Cdio.Inputs.
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace CALLERIA
{
    public class Cdio
    {
        public const int DIO_ERR_SUCCESS = 0;
        public const int DIO_ERR_DLL_INVALID_ID = 10001;
        public const int DIO_ERR_INFO_INVALID_DEVICE = 10050;

        /// <summary>The input bits of each device, by name; a test sets them here.</summary>
        public static readonly Dictionary<string, uint> Inputs = new Dictionary<string, uint>();

        private readonly Dictionary<short, string> opened = new Dictionary<short, string>();

        private short nextId = 0;

        public int Init(string DeviceName, out short Id)
        {
            Id = -1;
            if (!Regex.IsMatch(DeviceName, "^DIO[0-9]{3}$"))
                return DIO_ERR_INFO_INVALID_DEVICE;
            Id = nextId++;
            opened[Id] = DeviceName;
            return DIO_ERR_SUCCESS;
        }

        public int Exit(short Id)
        {
            return opened.Remove(Id) ? DIO_ERR_SUCCESS : DIO_ERR_DLL_INVALID_ID;
        }

        public int InpBit(short Id, short BitNo, out byte Data)
        {
            string name;
            uint bits;
            Data = 0;
            if (!opened.TryGetValue(Id, out name))
                return DIO_ERR_DLL_INVALID_ID;
            Inputs.TryGetValue(name, out bits);
            Data = (byte)((bits >> BitNo) & 1);
            return DIO_ERR_SUCCESS;
        }

        public int GetErrorString(int ErrorCode, out string ErrorString)
        {
            switch (ErrorCode)
            {
                case DIO_ERR_SUCCESS: ErrorString = "Normality completion"; break;
                case DIO_ERR_DLL_INVALID_ID: ErrorString = "Invalid ID was specified"; break;
                case DIO_ERR_INFO_INVALID_DEVICE: ErrorString = "Specified device name was not found"; break;
                default: ErrorString = "Unknown error"; break;
            }
            return DIO_ERR_SUCCESS;
        }
    }
}
