/*
 * Drives one digital output bit on a PCI-1750 card through the BDaq InstantDoCtrl class, with
 * controllers kept in a static list shared by all instances and matched by device description.
 * Initial parses the port string the same way as the input class and creates a controller only for
 * a card not yet in the list. GetState reads the whole port byte into portData. On and Off call it
 * first, then change just their bit in that byte and write it back, so other pins on the port keep
 * their levels.
 */
using System;
using Automation.BDaq;
using System.Collections;
using System.Collections.Generic;

namespace CALLERIA
{
    internal class PCI1750_Output : IOBaseInterface
    {
        public static  List<InstantDoCtrl> ADVENTECH_DoCtrl = new List<InstantDoCtrl>();
        /// <summary>
        /// Holds the last byte read from this instance's port group; On and Off depend on GetState
        /// having just refreshed it.
        /// </summary>
        private byte portData = 0;
        private int s_BitGroupNo;
        private int s_BitNo;
        private int s_CardNo = 0;
        private string s_DeviceName;

        public override void Dispose()
        {
        }

        public override bool GetState()
        {
            for (int i = 0; i < ADVENTECH_DoCtrl.Count; i++)
            {
                if (ADVENTECH_DoCtrl[i].SelectedDevice.Description == s_DeviceName)
                {
                        if (s_BitGroupNo < ADVENTECH_DoCtrl[i].Features.PortCount)
                        {
                            if (ADVENTECH_DoCtrl[i].Read(s_BitGroupNo, out portData) == ErrorCode.Success)
                            {
                                return Convert.ToBoolean((portData >> s_BitNo) & 0x01);
                            }
                        }
                }
            }
            return false;
        }

        public override bool Initial(string Port)
        {
            try
            {
                if (Port.Length == 5)
                {
                    s_CardNo = Convert.ToUInt16(Port.Substring(0, 3));
                    s_DeviceName = "PCI-1750,BID#" + s_CardNo.ToString();
                    int BitNo = Convert.ToUInt16(Port.Substring(3, 2));
                    // Each port group has eight bits, e.g. bit 12 is group 1, bit 4.
                    s_BitGroupNo = BitNo / 8;
                    s_BitNo = BitNo % 8;
                    for (int i = 0; i < ADVENTECH_DoCtrl.Count; i++)//卡的配置相同，不要重复创建，导致GPIO状态控制出了问题.
                    {
                        if (ADVENTECH_DoCtrl[i].SelectedDevice.Description == s_DeviceName)
                        {
                            return true;
                        }
                    }
                    InstantDoCtrl doCtrl = new InstantDoCtrl
                    {
                        SelectedDevice = new DeviceInformation(s_DeviceName)
                    };
                    if (!doCtrl.Initialized)
                    {
                        doCtrl.Dispose();
                        return false;
                    }
                    ADVENTECH_DoCtrl.Add(doCtrl);
                    return true;
                }
            }
            catch (Exception ex)
            {
            }
            return false;
        }

        public override bool Off()
        {
            for (int i = 0; i < ADVENTECH_DoCtrl.Count; i++)
            {
                if (ADVENTECH_DoCtrl[i].SelectedDevice.Description == s_DeviceName)
                {
                    // Writes only when the bit is currently on; if it is already off, or the read
                    // fails, the method returns false without writing.
                    if (GetState())
                    {
                        // The byte becomes eight bits, bit 0 first; after one is cleared, CopyTo
                        // packs them back into the low bits of an int, e.g. 0x07 with bit 1
                        // cleared gives 0x05.
                        BitArray ba = new BitArray(new byte[] { portData });
                        ba[s_BitNo] = false;
                        int[] values = new int[1];
                        ba.CopyTo(values, 0);
                        if (ADVENTECH_DoCtrl[i].Write(s_BitGroupNo, (byte)values[0]) == ErrorCode.Success)
                        {                            
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        public override bool On()
        {
            for (int i = 0; i < ADVENTECH_DoCtrl.Count; i++)
            {
                if (ADVENTECH_DoCtrl[i].SelectedDevice.Description == s_DeviceName)
                {
                    // Mirrors Off: writes only when the bit reads low, and returns false if it is
                    // already on.
                    if (!(GetState()))
                    {
                        BitArray ba = new BitArray(new byte[] { portData });
                        ba[s_BitNo] = true;
                        int[] values = new int[1];
                        ba.CopyTo(values, 0);
                        if (ADVENTECH_DoCtrl[i].Write(s_BitGroupNo, (byte)values[0]) == ErrorCode.Success)
                        {                            
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
