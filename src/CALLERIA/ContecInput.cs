/*
 * Reads one digital input bit through the Cdio driver, sharing one driver object in SDKPara.dio
 * across instances. Initial parses a five-character port such as 00112 into device name DIO001 and
 * bit 12, opens the device and keeps its id for GetState; On and Off only report the bit's level.
 */
using System;

namespace CALLERIA
{
    internal class ContecInput : IOBaseInterface
    {

        private short s_Id = 0;
        private short s_BitNo;

        public override void Dispose()
        {
            SDKPara.dio.Exit(s_Id);
        }
        public override bool GetState()
        {
            byte State = 0;
            SDKPara.dio.InpBit(s_Id, s_BitNo, out State);
            if (State == 0)
                return false;
            else
                return true;
        }

        public override bool Initial(string Port)
        {
            if (SDKPara.dio == null)
            {
                SDKPara.dio = new Cdio();
            }
            try
            {
                if (Port.Length == 5)
                {
                    string s = Port.Substring(0, 3);
                    s_BitNo = Convert.ToInt16(Port.Substring(3,2));
                    int lRet = SDKPara.dio.Init("DIO" + s, out s_Id);
                    string buf;
                    SDKPara.dio.GetErrorString(lRet, out buf);
                    // Success is judged by the driver's error text, not by lRet itself; any
                    // exception or other port length returns false.
                    if (buf == "Normality completion")
                    {
                        return true;
                    }
                }
            }
            catch (Exception e)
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
