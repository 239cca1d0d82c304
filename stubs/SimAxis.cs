// Stand-in for the motion cards and their axes, which can't be had here: one small simulated axis
// that the stand-ins of the makers' libraries (APS168.cs, PCI_DMC.cs, EtherCAT.cs) share. Stations
// 0 to Stations - 1 are there, each with axes 0 to 3. A move or a home search ends at once; a jog
// runs until stopped. A test may set the inputs (ALM, PEL, MEL, ORG) and read TriggerCount directly.
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace Stubs
{
    public class SimAxis
    {
        public const int Done = 0, NoAxis = -1, ServoOff = -2, InAlarm = -3, OverLimit = -4;

        /// <summary>How many stations (modules, boards or nodes) each card has.</summary>
        public static int Stations = 2;

        private static readonly Dictionary<string, SimAxis> axes = new Dictionary<string, SimAxis>();

        /// <summary>Command pulses and encoder counts.</summary>
        public double Command, Encoder;
        /// <summary>Encoder counts per command pulse, as the mechanics give them.</summary>
        public double EncoderRatio = 1.0;
        public bool Servo, ALM, PEL, MEL, ORG, InvertEL, InvertORG;
        /// <summary>Soft limits in pulses, in force while SoftP > SoftN.</summary>
        public double SoftP, SoftN;
        public int TriggerCount;

        private double triggerStart, triggerDis;
        private int triggerPoints;
        private double jogSpeed;
        private readonly Stopwatch jogTime = new Stopwatch();

        /// <summary>The axis, or null when the station or axis is not there.</summary>
        public static SimAxis Get(string Card, int Station, int Axis)
        {
            if (Station < 0 || Station >= Stations || Axis < 0 || Axis > 3)
                return null;
            string key = Card + ":" + Station + ":" + Axis;
            SimAxis axis;
            if (!axes.TryGetValue(key, out axis))
                axes[key] = axis = new SimAxis();
            return axis;
        }

        /// <summary>Runs Call on Axis, or gives NoAxis when it is null.</summary>
        public static int Run(SimAxis Axis, Func<SimAxis, int> Call)
        {
            return Axis == null ? NoAxis : Call(Axis);
        }

        /// <summary>Reads a value of Axis, or gives NoAxis when it is null.</summary>
        public static int Read(SimAxis Axis, Func<SimAxis, double> Value, out int Result)
        {
            Result = Axis == null ? 0 : (int)Value(Axis);
            return Axis == null ? NoAxis : Done;
        }

        public bool Busy
        {
            get { return jogSpeed != 0.0; }
        }

        public double GetCommand()
        {
            Update();
            return Command;
        }

        public double GetEncoder()
        {
            Update();
            return Encoder;
        }

        public int SetCommand(double Value)
        {
            Update();
            Command = Value;
            return Done;
        }

        public int SetEncoder(double Value)
        {
            Update();
            Encoder = Value;
            return Done;
        }

        /// <summary>Bit 0 ALM, 1 PEL, 2 MEL, 3 ORG (limit and ORG as the card's logic reads them), 7 SVON.</summary>
        public int IOBits()
        {
            return (ALM ? 1 : 0) | (PEL != InvertEL ? 2 : 0) | (MEL != InvertEL ? 4 : 0) | (ORG != InvertORG ? 8 : 0) | (Servo ? 0x80 : 0);
        }

        public int SetServo(bool On)
        {
            Stop();
            Servo = On;
            return Done;
        }

        public int ResetAlarm()
        {
            ALM = false;
            return Done;
        }

        /// <summary>Done when the axis may go to Target now, else the error.</summary>
        public int Check(double Target)
        {
            Update();
            if (!Servo)
                return ServoOff;
            if (ALM)
                return InAlarm;
            return SoftP > SoftN && (Target > SoftP || Target < SoftN) ? OverLimit : Done;
        }

        public int Move(double Target)
        {
            int code = Check(Target);
            if (code == Done)
            {
                jogSpeed = 0.0;
                Pass(Target);
            }
            return code;
        }

        /// <summary>Moves both axes at once, or neither.</summary>
        public static int MoveLine(SimAxis A, double TargetA, SimAxis B, double TargetB)
        {
            if (A == null || B == null)
                return NoAxis;
            int code = A.Check(TargetA);
            if (code == Done)
                code = B.Check(TargetB);
            if (code == Done)
            {
                A.Move(TargetA);
                B.Move(TargetB);
            }
            return code;
        }

        /// <summary>Pulses per second, the sign giving the direction.</summary>
        public int Jog(double Speed)
        {
            int code = Check(Command);
            if (code == Done)
            {
                jogSpeed = Speed;
                jogTime.Restart();
            }
            return code;
        }

        public int Stop()
        {
            Update();
            jogSpeed = 0.0;
            return Done;
        }

        /// <summary>The search ends at once on the sensor, which becomes 0.</summary>
        public int Home()
        {
            int code = Check(Command);
            if (code == Done)
            {
                jogSpeed = 0.0;
                Command = Encoder = 0.0;
            }
            return code;
        }

        /// <summary>A pulse at Start, then every Dis, Points in all, as the axis passes; 0 points: off.</summary>
        public int SetTrigger(double Start, double Dis, int Points)
        {
            triggerStart = Start;
            triggerDis = Dis;
            triggerPoints = Points;
            return Done;
        }

        public int Trigger()
        {
            TriggerCount++;
            return Done;
        }

        private void Update()
        {
            if (jogSpeed != 0.0)
            {
                Pass(Command + jogSpeed * jogTime.Elapsed.TotalSeconds);
                jogTime.Restart();
            }
        }

        /// <summary>The axis goes from Command to Target, counting the trigger points it passes.</summary>
        private void Pass(double Target)
        {
            for (int k = 0; k < triggerPoints; k++)
            {
                double point = triggerStart + k * triggerDis;
                if (point != Command && point >= Math.Min(Command, Target) && point <= Math.Max(Command, Target))
                    TriggerCount++;
            }
            Encoder += (Target - Command) * EncoderRatio;
            Command = Target;
        }
    }
}
