// Stand-in for ADLINK's APS motion library (APS168), which can't be had here: only what the PCI-7856
// (MNET-4XMO-C) and AMP-204C card classes call, on the simulated axes of SimAxis.cs. An AMP-204C
// board's axes have the IDs board * 4 + axis; the MNET ring's modules follow the start axis ID that
// APS_start_field_bus is given, four axes a module. Codes: 0 done, below 0 an error.
using Stubs;

namespace APS168_W32
{
    public static class APS168
    {
        public const int PRA_EL_LOGIC = 0x04, PRA_ORG_LOGIC = 0x05, PRA_PLS_OUT_MODE = 0x10, PRA_PLS_DIR = 0x11;
        public const int PRA_SPEL_POS = 0x14, PRA_SMEL_POS = 0x15, PRA_ACC = 0x22, PRA_DEC = 0x23;
        public const int PRA_HOME_MODE = 0x40, PRA_HOME_DIR = 0x41, PRA_HOME_VM = 0x42, PRA_HOME_VO = 0x43;
        /// <summary>Bit of APS_motion_status: the motion is done.</summary>
        public const int MTS_MDN = 5;

        private static int fieldBusStart = -1;

        private static bool OnRing(int Axis_ID)
        {
            return fieldBusStart >= 0 && Axis_ID >= fieldBusStart;
        }

        private static string Board(int Axis_ID)
        {
            return OnRing(Axis_ID) ? "MNET" : "AMP-204C " + Axis_ID / 4;
        }

        private static SimAxis Axis(int Axis_ID)
        {
            if (OnRing(Axis_ID))
                return SimAxis.Get("MNET", (Axis_ID - fieldBusStart) / 4, (Axis_ID - fieldBusStart) % 4);
            return SimAxis.Get("AMP-204C", Axis_ID / 4, Axis_ID % 4);
        }

        private static int Run(int Axis_ID, System.Func<SimAxis, int> Call)
        {
            return SimAxis.Run(Axis(Axis_ID), Call);
        }

        public static int APS_initial(ref int BoardID_InBits, int Mode)
        {
            BoardID_InBits = (1 << SimAxis.Stations) - 1;
            return 0;
        }

        public static int APS_start_field_bus(int Board_ID, int BUS_No, int Start_Axis_ID)
        {
            fieldBusStart = Start_Axis_ID;
            return 0;
        }

        public static int APS_close()
        {
            return 0;
        }

        public static int APS_set_axis_param(int Axis_ID, int AxisPara, int Value)
        {
            return Run(Axis_ID, a =>
            {
                if (AxisPara == PRA_EL_LOGIC) a.InvertEL = Value != 0;
                if (AxisPara == PRA_ORG_LOGIC) a.InvertORG = Value != 0;
                if (AxisPara == PRA_SPEL_POS) a.SoftP = Value;
                if (AxisPara == PRA_SMEL_POS) a.SoftN = Value;
                return 0;
            });
        }

        public static int APS_set_servo_on(int Axis_ID, int Servo_On)
        {
            return Run(Axis_ID, a => a.SetServo(Servo_On != 0));
        }

        public static int APS_absolute_move(int Axis_ID, int Position, int Max_Speed)
        {
            return Run(Axis_ID, a => a.Move(Position));
        }

        public static int APS_absolute_linear_move(int Dimension, int[] Axis_ID_Array, int[] Position_Array, int Max_Linear_Speed)
        {
            // Interpolation stays on one board: the MNET ring, or one AMP-204C.
            if (Dimension != 2 || Board(Axis_ID_Array[0]) != Board(Axis_ID_Array[1]))
                return SimAxis.NoAxis;
            return SimAxis.MoveLine(Axis(Axis_ID_Array[0]), Position_Array[0], Axis(Axis_ID_Array[1]), Position_Array[1]);
        }

        /// <summary>Runs until stopped; the sign of Max_Speed gives the direction.</summary>
        public static int APS_velocity_move(int Axis_ID, int Max_Speed)
        {
            return Run(Axis_ID, a => a.Jog(Max_Speed));
        }

        public static int APS_stop_move(int Axis_ID)
        {
            return Run(Axis_ID, a => a.Stop());
        }

        public static int APS_emg_stop(int Axis_ID)
        {
            return Run(Axis_ID, a => a.Stop());
        }

        public static int APS_home_move(int Axis_ID)
        {
            return Run(Axis_ID, a => a.Home());
        }

        public static int APS_get_command(int Axis_ID, ref int Command)
        {
            return SimAxis.Read(Axis(Axis_ID), a => a.GetCommand(), out Command);
        }

        public static int APS_set_command(int Axis_ID, int Command)
        {
            return Run(Axis_ID, a => a.SetCommand(Command));
        }

        public static int APS_get_position(int Axis_ID, ref int Position)
        {
            return SimAxis.Read(Axis(Axis_ID), a => a.GetEncoder(), out Position);
        }

        public static int APS_set_position(int Axis_ID, int Position)
        {
            return Run(Axis_ID, a => a.SetEncoder(Position));
        }

        public static int APS_motion_io_status(int Axis_ID)
        {
            return Run(Axis_ID, a => a.IOBits());
        }

        public static int APS_motion_status(int Axis_ID)
        {
            return Run(Axis_ID, a => a.Busy ? 0 : 1 << MTS_MDN);
        }

        public static int APS_reset_alarm(int Axis_ID)
        {
            return Run(Axis_ID, a => a.ResetAlarm());
        }

        /// <summary>A pulse at StartPoint, then every Interval, RepeatTimes in all; 0 times: off.</summary>
        public static int APS_set_trigger_linear(int Axis_ID, int StartPoint, int RepeatTimes, int Interval)
        {
            return Run(Axis_ID, a => a.SetTrigger(StartPoint, Interval, RepeatTimes));
        }

        public static int APS_set_trigger_manual(int Axis_ID)
        {
            return Run(Axis_ID, a => a.Trigger());
        }
    }
}
