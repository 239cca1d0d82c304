/*
 * Reads one digital input bit on a PCI-1750 card through the BDaq InstantDiCtrl class. Controllers
 * live in a static list shared by all instances and are matched by device description, so pins on
 * the same card reuse one controller. Initial parses the port string into board id, port group and
 * bit. GetState finds the card's controller, reads the whole port byte and extracts the bit, while
 * On and Off just report that level.
 */
using Automation.BDaq;
using System;
using System.Collections.Generic;

namespace CALLERIA
{
    internal class PCI1750_Input : IOBaseInterface
    {
        /// <summary>
        /// Nothing in this class removes or disposes entries; Dispose below releases nothing.
        /// </summary>
        public static  List<InstantDiCtrl> ADVENTECH_DiCtrl = new List<InstantDiCtrl>();
        private int s_BitGroupNo;//P00
        private int s_BitNo;
        private int s_CardNo = 0;
        private string s_DeviceName;

        public override void Dispose()
        {            
        }

        public override bool GetState()
        {
            for (int i = 0; i < ADVENTECH_DiCtrl.Count; i++)
            {
                if (ADVENTECH_DiCtrl[i].SelectedDevice.Description == s_DeviceName)
                {
                    {
                        byte data = 0;
                        if (s_BitGroupNo < ADVENTECH_DiCtrl[i].Features.PortCount)
                        {
                            if (ADVENTECH_DiCtrl[i].Read(s_BitGroupNo, out data) == ErrorCode.Success)
                            {
                                // Shifts the port byte right by the bit index and keeps the low
                                // bit, e.g. data 0x24 with bit 5 gives true.
                                return Convert.ToBoolean((data >> s_BitNo) & 0x01);
                            }
                        }
                    }
                }
            }
            // No matching controller, a group beyond PortCount or a failed read all return false,
            // the same as a low input.
            return false;
        }

        public override bool Initial(string Port)
        {
            try
            {
                if (Port.Length == 5)
                {
                    // Port 00112 gives board 1, device PCI-1750,BID#1 and bit 12, hence group 1
                    // and bit 4 within it.
                    s_CardNo = Convert.ToUInt16(Port.Substring(0, 3));
                    s_DeviceName = "PCI-1750,BID#" + s_CardNo.ToString();
                    int BitNo = Convert.ToUInt16(Port.Substring(3, 2));
                    s_BitGroupNo = BitNo / 8;
                    s_BitNo = BitNo % 8;
                    if(ADVENTECH_DiCtrl==null)
                    {
                        ADVENTECH_DiCtrl = new List<InstantDiCtrl>();
                    }
                    for (int i = 0; i < ADVENTECH_DiCtrl.Count; i++)//卡的配置相同，不要重复创建，导致GPIO状态控制出了问题.
                    {
                        if (ADVENTECH_DiCtrl[i].SelectedDevice.Description == s_DeviceName)
                        {
                            return true;
                        }
                    }
                    InstantDiCtrl diCtrl = new InstantDiCtrl
                    {
                        SelectedDevice = new DeviceInformation(s_DeviceName)
                    };
                    if (!diCtrl.Initialized)
                    {
                        diCtrl.Dispose();
                        return false;
                    }
                    ADVENTECH_DiCtrl.Add(diCtrl);
                    return true;
                }
            }
            catch (Exception  e)
            {
            }
            return false;
        }

        public override bool Off()
        {
            return !GetState();
        }

        public override bool On()
        {
            return GetState();
        }
    }
}
