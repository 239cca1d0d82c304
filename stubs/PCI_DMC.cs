// Stand-in for Delta's PCI-DMC-A01 library (DMCNET), which can't be had here: only what DMCMotor
// calls, on the simulated axes of SimAxis.cs. One card, number 0; a node is a station, a slot an
// axis. Codes: 0 done, below 0 an error.
using Stubs;

namespace PCI_DMC
{
    public static class CPCI_DMC
    {
        private static SimAxis Axis(ushort CardNo, ushort NodeID, ushort SlotID)
        {
            return CardNo != 0 ? null : SimAxis.Get("DMC", NodeID, SlotID);
        }

        private static short Run(ushort CardNo, ushort NodeID, ushort SlotID, System.Func<SimAxis, int> Call)
        {
            return (short)SimAxis.Run(Axis(CardNo, NodeID, SlotID), Call);
        }

        public static short _DMC_01_open(ref short existCard)
        {
            existCard = 1;
            return 0;
        }

        public static short _DMC_01_initial_bus(ushort CardNo)
        {
            return (short)(CardNo != 0 ? SimAxis.NoAxis : 0);
        }

        public static short _DMC_01_close()
        {
            return 0;
        }

        public static short _DMC_01_set_servo(ushort CardNo, ushort NodeID, ushort SlotID, ushort on_off)
        {
            return Run(CardNo, NodeID, SlotID, a => a.SetServo(on_off != 0));
        }

        /// <summary>Soft limits in pulses, in force while PEL > MEL.</summary>
        public static short _DMC_01_set_soft_limit(ushort CardNo, ushort NodeID, ushort SlotID, int PEL, int MEL)
        {
            return Run(CardNo, NodeID, SlotID, a => { a.SoftP = PEL; a.SoftN = MEL; return 0; });
        }

        /// <summary>An absolute move to Pos; Tacc and Tdec in seconds.</summary>
        public static short _DMC_01_start_ta_move(ushort CardNo, ushort NodeID, ushort SlotID, int Pos, int StrVel, int MaxVel, double Tacc, double Tdec)
        {
            // The stub ignores StrVel, MaxVel, Tacc and Tdec and lands on Pos at once, while the
            // real card runs a move that takes time, with those speeds and ramp times.
            return Run(CardNo, NodeID, SlotID, a => a.Move(Pos));
        }

        public static short _DMC_01_start_ta_line2(ushort CardNo, ushort[] NodeID, ushort[] SlotID, int PosX, int PosY, int StrVel, int MaxVel, double Tacc, double Tdec)
        {
            return (short)SimAxis.MoveLine(Axis(CardNo, NodeID[0], SlotID[0]), PosX, Axis(CardNo, NodeID[1], SlotID[1]), PosY);
        }

        /// <summary>Runs until stopped; Dir 0 forward, 1 backward.</summary>
        public static short _DMC_01_tv_move(ushort CardNo, ushort NodeID, ushort SlotID, int StrVel, int MaxVel, double Tacc, ushort Dir)
        {
            return Run(CardNo, NodeID, SlotID, a => a.Jog(Dir == 0 ? MaxVel : -MaxVel));
        }

        public static short _DMC_01_sd_stop(ushort CardNo, ushort NodeID, ushort SlotID, double Tdec)
        {
            // The stub ignores Tdec and halts the jog at once, while the real card slows the axis
            // to a stop over Tdec.
            return Run(CardNo, NodeID, SlotID, a => a.Stop());
        }

        public static short _DMC_01_emg_stop(ushort CardNo, ushort NodeID, ushort SlotID)
        {
            return Run(CardNo, NodeID, SlotID, a => a.Stop());
        }

        /// <summary>Mode is the CiA 402 homing method; speeds in pulses per second.</summary>
        public static short _DMC_01_set_home_config(ushort CardNo, ushort NodeID, ushort SlotID, ushort Mode, int Offset, int LowSpeed, int HighSpeed, double Acc)
        {
            // Every homing setting is dropped here, so a later home move always ends at once on
            // the sensor, at 0. The real card keeps these settings for the next home move.
            return Run(CardNo, NodeID, SlotID, a => 0);
        }

        public static short _DMC_01_set_home_move(ushort CardNo, ushort NodeID, ushort SlotID)
        {
            return Run(CardNo, NodeID, SlotID, a => a.Home());
        }

        public static short _DMC_01_get_command(ushort CardNo, ushort NodeID, ushort SlotID, ref int Cmd)
        {
            return (short)SimAxis.Read(Axis(CardNo, NodeID, SlotID), a => a.GetCommand(), out Cmd);
        }

        public static short _DMC_01_set_command(ushort CardNo, ushort NodeID, ushort SlotID, int Cmd)
        {
            return Run(CardNo, NodeID, SlotID, a => a.SetCommand(Cmd));
        }

        public static short _DMC_01_get_position(ushort CardNo, ushort NodeID, ushort SlotID, ref int Pos)
        {
            return (short)SimAxis.Read(Axis(CardNo, NodeID, SlotID), a => a.GetEncoder(), out Pos);
        }

        public static short _DMC_01_set_position(ushort CardNo, ushort NodeID, ushort SlotID, int Pos)
        {
            return Run(CardNo, NodeID, SlotID, a => a.SetEncoder(Pos));
        }

        /// <summary>MC_done is 0 once the motion is done.</summary>
        public static short _DMC_01_motion_done(ushort CardNo, ushort NodeID, ushort SlotID, ref ushort MC_done)
        {
            int value;
            short code = (short)SimAxis.Read(Axis(CardNo, NodeID, SlotID), a => (a.Busy ? 1 : 0), out value);
            MC_done = (ushort)value;
            return code;
        }

        /// <summary>Bit 0 ALM, 1 PEL, 2 MEL, 3 ORG, 7 SVON.</summary>
        public static short _DMC_01_get_io_status(ushort CardNo, ushort NodeID, ushort SlotID, ref ushort Status)
        {
            int value;
            short code = (short)SimAxis.Read(Axis(CardNo, NodeID, SlotID), a => a.IOBits(), out value);
            Status = (ushort)value;
            return code;
        }

        public static short _DMC_01_ralm(ushort CardNo, ushort NodeID, ushort SlotID)
        {
            return Run(CardNo, NodeID, SlotID, a => a.ResetAlarm());
        }

        /// <summary>A pulse at Start, then every Interval, Count in all; a Count of 0: off.</summary>
        public static short _DMC_01_set_trigger(ushort CardNo, ushort NodeID, ushort SlotID, int Start, int Interval, int Count)
        {
            return Run(CardNo, NodeID, SlotID, a => a.SetTrigger(Start, Interval, Count));
        }

        public static short _DMC_01_manual_trigger(ushort CardNo, ushort NodeID, ushort SlotID)
        {
            return Run(CardNo, NodeID, SlotID, a => a.Trigger());
        }
    }
}
