// Stand-in for Delta's EtherCAT master library, which can't be had here: only what EcNaviMotor
// calls, on the simulated axes of SimAxis.cs. One card, number 0; a slave node is a station, a slot an
// axis. Codes: 0 done, below 0 an error.
using Stubs;

namespace EtherCAT_DLL
{
    public static class CEtherCAT_DLL
    {
        private static SimAxis Axis(ushort CardNo, ushort NodeID, ushort SlotNo)
        {
            return CardNo != 0 ? null : SimAxis.Get("ECAT", NodeID, SlotNo);
        }

        private static short Run(ushort CardNo, ushort NodeID, ushort SlotNo, System.Func<SimAxis, int> Call)
        {
            return (short)SimAxis.Run(Axis(CardNo, NodeID, SlotNo), Call);
        }

        public static short _ECAT_Master_Open(ref short existCard)
        {
            existCard = 1;
            return 0;
        }

        public static short _ECAT_Master_Initial(ushort CardNo)
        {
            return (short)(CardNo != 0 ? SimAxis.NoAxis : 0);
        }

        public static short _ECAT_Master_Close()
        {
            return 0;
        }

        public static short _ECAT_Slave_Motion_Set_Svon(ushort CardNo, ushort NodeID, ushort SlotNo, ushort on_off)
        {
            return Run(CardNo, NodeID, SlotNo, a => a.SetServo(on_off != 0));
        }

        /// <summary>Soft limits in pulses, in force while PEL > MEL.</summary>
        public static short _ECAT_Slave_Motion_Set_Soft_Limit(ushort CardNo, ushort NodeID, ushort SlotNo, int PEL, int MEL)
        {
            return Run(CardNo, NodeID, SlotNo, a => { a.SoftP = PEL; a.SoftN = MEL; return 0; });
        }

        /// <summary>An absolute move to Pos; Tacc and Tdec in seconds.</summary>
        public static short _ECAT_Slave_CSP_Start_Move(ushort CardNo, ushort NodeID, ushort SlotNo, int Pos, int StrVel, int MaxVel, double Tacc, double Tdec)
        {
            // The stub ignores StrVel, MaxVel, Tacc and Tdec and lands on Pos at once, while the
            // real card runs a move that takes time, with those speeds and ramp times.
            return Run(CardNo, NodeID, SlotNo, a => a.Move(Pos));
        }

        public static short _ECAT_Slave_CSP_Start_Line2_Move(ushort CardNo, ushort[] NodeID, ushort[] SlotNo, int PosX, int PosY, int StrVel, int MaxVel, double Tacc, double Tdec)
        {
            return (short)SimAxis.MoveLine(Axis(CardNo, NodeID[0], SlotNo[0]), PosX, Axis(CardNo, NodeID[1], SlotNo[1]), PosY);
        }

        /// <summary>Runs until stopped; Dir 0 forward, 1 backward.</summary>
        public static short _ECAT_Slave_CSP_Start_V_Move(ushort CardNo, ushort NodeID, ushort SlotNo, int StrVel, int MaxVel, double Tacc, ushort Dir)
        {
            return Run(CardNo, NodeID, SlotNo, a => a.Jog(Dir == 0 ? MaxVel : -MaxVel));
        }

        public static short _ECAT_Slave_Motion_Sd_Stop(ushort CardNo, ushort NodeID, ushort SlotNo, double Tdec)
        {
            // The stub ignores Tdec and halts the jog at once, while the real card slows the axis
            // to a stop over Tdec.
            return Run(CardNo, NodeID, SlotNo, a => a.Stop());
        }

        public static short _ECAT_Slave_Motion_Emg_Stop(ushort CardNo, ushort NodeID, ushort SlotNo)
        {
            return Run(CardNo, NodeID, SlotNo, a => a.Stop());
        }

        /// <summary>Mode is the CiA 402 homing method; speeds in pulses per second.</summary>
        public static short _ECAT_Slave_Home_Config(ushort CardNo, ushort NodeID, ushort SlotNo, ushort Mode, int Offset, int LowSpeed, int HighSpeed, double Acc)
        {
            // Every homing setting is dropped here, so a later home move always ends at once on
            // the sensor, at 0. The real card keeps these settings for the next home move.
            return Run(CardNo, NodeID, SlotNo, a => 0);
        }

        public static short _ECAT_Slave_Home_Move(ushort CardNo, ushort NodeID, ushort SlotNo)
        {
            return Run(CardNo, NodeID, SlotNo, a => a.Home());
        }

        public static short _ECAT_Slave_Motion_Get_Command(ushort CardNo, ushort NodeID, ushort SlotNo, ref int Cmd)
        {
            return (short)SimAxis.Read(Axis(CardNo, NodeID, SlotNo), a => a.GetCommand(), out Cmd);
        }

        public static short _ECAT_Slave_Motion_Set_Command(ushort CardNo, ushort NodeID, ushort SlotNo, int Cmd)
        {
            return Run(CardNo, NodeID, SlotNo, a => a.SetCommand(Cmd));
        }

        public static short _ECAT_Slave_Motion_Get_Position(ushort CardNo, ushort NodeID, ushort SlotNo, ref int Pos)
        {
            return (short)SimAxis.Read(Axis(CardNo, NodeID, SlotNo), a => a.GetEncoder(), out Pos);
        }

        public static short _ECAT_Slave_Motion_Set_Position(ushort CardNo, ushort NodeID, ushort SlotNo, int Pos)
        {
            return Run(CardNo, NodeID, SlotNo, a => a.SetEncoder(Pos));
        }

        /// <summary>Mdone is 0 once the motion is done.</summary>
        public static short _ECAT_Slave_Motion_Get_Mdone(ushort CardNo, ushort NodeID, ushort SlotNo, ref ushort Mdone)
        {
            int value;
            short code = (short)SimAxis.Read(Axis(CardNo, NodeID, SlotNo), a => (a.Busy ? 1 : 0), out value);
            Mdone = (ushort)value;
            return code;
        }

        /// <summary>Bit 0 ALM, 1 PEL, 2 MEL, 3 ORG, 7 SVON.</summary>
        public static short _ECAT_Slave_Motion_Get_IO_Status(ushort CardNo, ushort NodeID, ushort SlotNo, ref ushort Status)
        {
            int value;
            short code = (short)SimAxis.Read(Axis(CardNo, NodeID, SlotNo), a => a.IOBits(), out value);
            Status = (ushort)value;
            return code;
        }

        public static short _ECAT_Slave_Motion_Ralm(ushort CardNo, ushort NodeID, ushort SlotNo)
        {
            return Run(CardNo, NodeID, SlotNo, a => a.ResetAlarm());
        }

        /// <summary>A pulse at Start, then every Interval, Count in all; a Count of 0: off.</summary>
        public static short _ECAT_Slave_Trigger_Set_Linear(ushort CardNo, ushort NodeID, ushort SlotNo, int Start, int Interval, int Count)
        {
            return Run(CardNo, NodeID, SlotNo, a => a.SetTrigger(Start, Interval, Count));
        }

        public static short _ECAT_Slave_Trigger_Manual(ushort CardNo, ushort NodeID, ushort SlotNo)
        {
            return Run(CardNo, NodeID, SlotNo, a => a.Trigger());
        }
    }
}
