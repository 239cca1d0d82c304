using System;

namespace CALLERIA
{
    /// <summary>
    /// What every motion card shares: the settings Motor copies before Initial, the Set* methods it
    /// calls after it, positions in mm turned into card pulses and counts, the speed, the home
    /// sequence driven from Refresh and the trigger positions. A card class adds only its card's
    /// calls (the Card* members), in pulses, encoder counts and pulses per second.
    /// </summary>
    public abstract class MotorBaseInterface
    {
        /// <summary>Command pulses per mm.</summary>
        public double GearRatio = 1.0;
        /// <summary>Encoder counts per mm.</summary>
        public double EncGearRatio = 1.0;
        public bool InvertEL;
        public bool InvertORG;
        /// <summary>Flips the sign of the command position read (and so of every target).</summary>
        public bool InvertComPos;
        /// <summary>Flips the sign of the encoder position read.</summary>
        public bool InvertEncPos;
        /// <summary>A step motor has no encoder: its encoder position is the command position.</summary>
        public bool IsStepMotor;
        /// <summary>Acceleration and deceleration time, in seconds.</summary>
        public double Tacc = 0.2;
        public double Tdec = 0.2;
        /// <summary>mm/s, taken at SpeedRatio % and at most MaxSpeed.</summary>
        public double WorkSpeed;
        public double SpeedRatio = 100.0;
        public double MaxSpeed;
        public bool HomeDir;
        public bool MoveDir;
        /// <summary>Home search speeds in mm/s: first to the sensor, then off it.</summary>
        public double HomeHighSpd;
        public double HomeLowSpd;
        /// <summary>Where the axis goes after the search (mm); after HomeDelay ms there becomes 0.</summary>
        public double HomePos;
        public int HomeDelay;
        /// <summary>Home on the ORG sensor when true, else on the limit sensor.</summary>
        public bool UseHomeSensor;
        public PulseModeType PulseMode;
        public double TriggerStartPos;
        public double TriggerDis;
        public double TriggerEndPos;
        /// <summary>The soft limits, in mm, in force only while SoftLimitP > SoftLimitN.</summary>
        public double SoftLimitP;
        public double SoftLimitN;

        protected string Port;
        /// <summary>The first two characters of Port.</summary>
        protected int Station;
        /// <summary>The last character of Port.</summary>
        protected int AxisNo;

        /// <summary>0: not homing; 1: home search; 2: moving to HomePos; 3: waiting HomeDelay.</summary>
        private int homeStep = 0;
        private JTimer homeTimer = new JTimer();
        private MotionState lastMotion = MotionState.Stop;

        /// <summary>Opens the card and checks that Station and AxisNo are there.</summary>
        protected abstract bool Open();
        /// <summary>Hands the card what it holds: pulse mode, EL/ORG logic, direction, soft limits (pulses, off when not P > N).</summary>
        protected abstract void CardParams(double SoftP, double SoftN);
        protected abstract void CardServo(bool On);
        protected abstract bool CardMove(double Target, MotorSPDPara Spd);
        /// <summary>False when Slave is not an axis of the same card.</summary>
        protected abstract bool CardLinear(MotorBaseInterface Slave, double Target, double SlaveTarget, MotorSPDPara Spd);
        protected abstract bool CardJog(bool Positive, MotorSPDPara Spd);
        protected abstract void CardStop(bool Fast);
        /// <summary>Starts the card's home search; the card makes the sensor's spot 0.</summary>
        protected abstract bool CardHome(double HighSpd, double LowSpd);
        protected abstract bool CardBusy();
        /// <summary>The axis's signals: bit 0 ALM, 1 PEL, 2 MEL, 3 ORG, 7 SVON.</summary>
        protected abstract int CardIOBits();
        protected abstract double CardCommand();
        protected abstract double CardEncoder();
        protected abstract void CardSetCommand(double Command);
        protected abstract void CardSetEncoder(double Encoder);
        protected abstract void CardAlarmReset();
        /// <summary>Count pulses from Start, every Dis, as the axis passes; a Count of 0 turns it off.</summary>
        protected abstract void CardTrigger(double Start, double Dis, int Count);
        protected abstract void CardTriggerManual();
        public abstract void Dispose();

        public bool Initial(string Port)
        {
            this.Port = Port;
            this.Station = Convert.ToInt32(Port.Substring(0, 2));
            this.AxisNo = Convert.ToInt32(Port.Substring(2, 1));
            if (!this.Open())
            {
                return false;
            }
            this.ApplyParams();
            return true;
        }

        private void ApplyParams()
        {
            double p = this.Pulse(this.SoftLimitP), n = this.Pulse(this.SoftLimitN);
            if (this.SoftLimitP <= this.SoftLimitN)
            {
                p = n = 0.0;
            }
            this.CardParams(Math.Max(p, n), Math.Min(p, n));
        }

        /// <summary>mm to command pulses.</summary>
        protected double Pulse(double Pos)
        {
            return Pos * (this.InvertComPos ? -this.GearRatio : this.GearRatio);
        }

        /// <summary>mm to encoder counts.</summary>
        private double Count(double Pos)
        {
            return Pos * (this.InvertEncPos ? -this.EncGearRatio : this.EncGearRatio);
        }

        protected MotorSPDPara Speed()
        {
            MotorSPDPara spd = new MotorSPDPara();
            spd.Port = this.Port;
            spd.SpdRate = this.GetWorkSpeed() * this.GearRatio;
            spd.Acc = spd.SpdRate / this.Tacc;
            spd.Dec = spd.SpdRate / this.Tdec;
            return spd;
        }

        /// <summary>Moves the home sequence on; the program calls it on its scan.</summary>
        public void Refresh()
        {
            if (this.homeStep == 1 && !this.CardBusy())
            {
                this.homeStep = this.CardMove(this.Pulse(this.HomePos), this.Speed()) ? 2 : 0;
            }
            else if (this.homeStep == 2 && !this.CardBusy())
            {
                this.homeTimer.Restart();
                this.homeStep = 3;
            }
            else if (this.homeStep == 3 && this.homeTimer.On(this.HomeDelay))
            {
                this.CardSetCommand(0.0);
                this.CardSetEncoder(0.0);
                this.homeStep = 0;
            }
        }

        public bool Home()
        {
            this.homeStep = 0;
            if (!this.CardHome(this.HomeHighSpd * this.GearRatio, this.HomeLowSpd * this.GearRatio))
            {
                return false;
            }
            this.homeStep = 1;
            return true;
        }

        public void HomeReset()
        {
            this.CardStop(false);
            this.homeStep = 0;
        }

        public bool GetHomeing()
        {
            return this.homeStep != 0;
        }

        public bool Goto(double Pos)
        {
            this.lastMotion = MotionState.Move;
            return this.CardMove(this.Pulse(Pos), this.Speed());
        }

        public bool LinearMove(MotorBaseInterface Slave, double TargetPos, double SlaveTargetPos)
        {
            this.lastMotion = MotionState.Move;
            return this.CardLinear(Slave, this.Pulse(TargetPos), Slave.Pulse(SlaveTargetPos), this.Speed());
        }

        public void JogP()
        {
            this.lastMotion = MotionState.Jog;
            this.CardJog(!this.InvertComPos, this.Speed());
        }

        public void JogN()
        {
            this.lastMotion = MotionState.Jog;
            this.CardJog(this.InvertComPos, this.Speed());
        }

        public void Stop()
        {
            this.CardStop(false);
        }

        public void FastStop()
        {
            this.CardStop(true);
        }

        public double GetPos()
        {
            return this.CardCommand() / this.Pulse(1.0);
        }

        public void SetPos(double Pos)
        {
            this.CardSetCommand(this.Pulse(Pos));
        }

        public double GetEncPos()
        {
            if (this.IsStepMotor)
            {
                return this.GetPos();
            }
            return this.CardEncoder() / this.Count(1.0);
        }

        public void SetEncPos(double EncPos)
        {
            this.CardSetEncoder(this.Count(EncPos));
        }

        public double GetWorkSpeed()
        {
            return Math.Min(this.WorkSpeed * this.SpeedRatio / 100.0, this.MaxSpeed);
        }

        public AxisIOState GetAxisIOState()
        {
            int bits = this.CardIOBits();
            AxisIOState state = new AxisIOState();
            state.ALM = (bits & 0x01) != 0;
            state.PEL = (bits & 0x02) != 0;
            state.MEL = (bits & 0x04) != 0;
            state.ORG = (bits & 0x08) != 0;
            state.SVON = (bits & 0x80) != 0;
            return state;
        }

        public MotionState GetMotionState()
        {
            if (this.homeStep != 0)
            {
                return MotionState.Home;
            }
            return this.CardBusy() ? this.lastMotion : MotionState.Stop;
        }

        public bool GetBusy()
        {
            return this.homeStep != 0 || this.CardBusy();
        }

        public void ServoOn()
        {
            this.CardServo(true);
        }

        public void ServoOff()
        {
            this.CardServo(false);
        }

        public void AlarmReset()
        {
            this.CardAlarmReset();
        }

        public void TriggerManual()
        {
            this.CardTriggerManual();
        }

        /// <summary>
        /// On: a pulse at TriggerStartPos, then every TriggerDis up to TriggerEndPos, as the axis
        /// passes. Off: no more pulses.
        /// </summary>
        public void TriggerAuto(bool bOn)
        {
            int count = 0;
            if (bOn && this.TriggerDis > 0.0 && this.TriggerEndPos >= this.TriggerStartPos)
            {
                count = (int)Math.Floor((this.TriggerEndPos - this.TriggerStartPos) / this.TriggerDis + 1e-9) + 1;
            }
            this.CardTrigger(this.Pulse(this.TriggerStartPos), this.Pulse(this.TriggerDis), count);
        }

        public void SetSpeedRatio(double SpeedRatio) { this.SpeedRatio = SpeedRatio; }
        public void SetMaxSpeed(double MaxSpeed) { this.MaxSpeed = MaxSpeed; }
        public void SetSpeed(double WorkSpeed) { this.WorkSpeed = WorkSpeed; }
        public void SetAcceleration(double Tacc) { this.Tacc = Tacc; }
        public void SetDeceleration(double Tdec) { this.Tdec = Tdec; }
        public void SetHomeDir(bool HomeDir) { this.HomeDir = HomeDir; }
        public void SetGearRatio(double GearRatio) { this.GearRatio = GearRatio; }
        public void SetEncoderGearRatio(double EncGearRatio) { this.EncGearRatio = EncGearRatio; }
        public void SetInvertComPos(bool InvertComPos) { this.InvertComPos = InvertComPos; }
        public void SetInvertEncPos(bool InvertEncPos) { this.InvertEncPos = InvertEncPos; }
        public void SetHomeHighSpd(double HomeHighSpd) { this.HomeHighSpd = HomeHighSpd; }
        public void SetHomeLowSpd(double HomeLowSpd) { this.HomeLowSpd = HomeLowSpd; }
        public void SetHomePos(double HomePos) { this.HomePos = HomePos; }
        public void SetHomeDelay(int HomeDelay) { this.HomeDelay = HomeDelay; }
        public void SetUseHomeSensor(bool UseHomeSensor) { this.UseHomeSensor = UseHomeSensor; }
        public void SetTriggerStartPos(double TriggerStartPos) { this.TriggerStartPos = TriggerStartPos; }
        public void SetTriggerDis(double TriggerDis) { this.TriggerDis = TriggerDis; }
        public void SetTriggerEndPos(double TriggerEndPos) { this.TriggerEndPos = TriggerEndPos; }

        // What the card itself holds is handed to it at once.
        public void SetMoveDir(bool MoveDir) { this.MoveDir = MoveDir; this.ApplyParams(); }
        public void SetPulseMode(PulseModeType PulseMode) { this.PulseMode = PulseMode; this.ApplyParams(); }
        public void SetInvertEL(bool InvertEL) { this.InvertEL = InvertEL; this.ApplyParams(); }
        public void SetInvertORG(bool InvertORG) { this.InvertORG = InvertORG; this.ApplyParams(); }
        public void SetSoftLimit(double SoftLimitP, double SoftLimitN)
        {
            this.SoftLimitP = SoftLimitP;
            this.SoftLimitN = SoftLimitN;
            this.ApplyParams();
        }
    }
}
