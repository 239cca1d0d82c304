/*
 * Drives one axis through the APS168 library, which addresses it by a single axis ID that Open
 * computes from Port's module and axis digits. Open, with AxisThere, must run first because every
 * later call uses AxisID. Targets, speeds and soft limits arrive from the base in pulses.
 * Acceleration and deceleration are written as axis parameters just before each move, since the
 * move calls take only a speed. _204CMotor keeps every call here and changes only how Open
 * computes AxisID.
 */
using APS168_W32;
using System;

namespace CALLERIA
{
    /// <summary>
    /// An axis on an ADLINK MNET-4XMO-C module of the PCI-7856's MNET ring, through ADLINK's APS
    /// library. Port: two characters for the module, one for its axis (0 to 3).
    /// </summary>
    internal class _4XMOMotor : MotorBaseInterface
    {
        /// <summary>The axis ID of the ring's first module's first axis.</summary>
        private const int StartAxisID = 1000;

        /// <summary>
        /// Set by Open and used by every later call; protected so _204CMotor can set its own.
        /// </summary>
        protected int AxisID;

        protected override bool Open()
        {
            int boards = 0;
            // Each module has four IDs, so Port "021" gives 1000 + 2 * 4 + 1 = 1009.
            this.AxisID = StartAxisID + this.Station * 4 + this.AxisNo;
            // Initialisation and field-bus start must both return 0 before the axis is checked; if
            // either fails, AxisThere is not called.
            return APS168.APS_initial(ref boards, 0) == 0 && APS168.APS_start_field_bus(0, 0, StartAxisID) == 0 && this.AxisThere();
        }

        protected bool AxisThere()
        {
            int command = 0;
            // AxisNo is one digit, so without the limit of 4 an axis such as module 1, axis 5
            // would give 1009, the same ID as module 2, axis 1; the command read then confirms the
            // ID answers.
            return this.AxisNo < 4 && APS168.APS_get_command(this.AxisID, ref command) == 0;
        }

        protected override void CardParams(double SoftP, double SoftN)
        {
            // The return codes are ignored. SoftP and SoftN are already in pulses, and the base
            // sends 0 for both when the limits are not in force.
            APS168.APS_set_axis_param(this.AxisID, APS168.PRA_PLS_OUT_MODE, (int)this.PulseMode);
            // MoveDir true writes 0 and false writes 1; the axis's direction parameter is flipped
            // only here.
            APS168.APS_set_axis_param(this.AxisID, APS168.PRA_PLS_DIR, this.MoveDir ? 0 : 1);
            APS168.APS_set_axis_param(this.AxisID, APS168.PRA_EL_LOGIC, this.InvertEL ? 1 : 0);
            APS168.APS_set_axis_param(this.AxisID, APS168.PRA_ORG_LOGIC, this.InvertORG ? 1 : 0);
            APS168.APS_set_axis_param(this.AxisID, APS168.PRA_SPEL_POS, Convert.ToInt32(SoftP));
            APS168.APS_set_axis_param(this.AxisID, APS168.PRA_SMEL_POS, Convert.ToInt32(SoftN));
        }

        private void SetAccDec(MotorSPDPara Spd)
        {
            // Acc and Dec come from Speed() as SpdRate over Tacc and Tdec: 50000 pulses/s over 0.2
            // s gives 250000.
            APS168.APS_set_axis_param(this.AxisID, APS168.PRA_ACC, Convert.ToInt32(Spd.Acc));
            APS168.APS_set_axis_param(this.AxisID, APS168.PRA_DEC, Convert.ToInt32(Spd.Dec));
        }

        protected override void CardServo(bool On)
        {
            APS168.APS_set_servo_on(this.AxisID, On ? 1 : 0);
        }

        protected override bool CardMove(double Target, MotorSPDPara Spd)
        {
            // The move call takes only a speed, so the ramps must be written first; they stay set
            // on the axis for later moves.
            this.SetAccDec(Spd);
            return APS168.APS_absolute_move(this.AxisID, Convert.ToInt32(Target), Convert.ToInt32(Spd.SpdRate)) == 0;
        }

        protected override bool CardLinear(MotorBaseInterface Slave, double Target, double SlaveTarget, MotorSPDPara Spd)
        {
            _4XMOMotor slave = Slave as _4XMOMotor;
            // The exact-type test keeps a _204CMotor and a _4XMOMotor from being paired, which the
            // as cast alone would allow since one derives from the other.
            if (slave == null || slave.GetType() != this.GetType())
            {
                return false;
            }
            this.SetAccDec(Spd);
            return APS168.APS_absolute_linear_move(2, new int[] { this.AxisID, slave.AxisID }, new int[] { Convert.ToInt32(Target), Convert.ToInt32(SlaveTarget) }, Convert.ToInt32(Spd.SpdRate)) == 0;
        }

        protected override bool CardJog(bool Positive, MotorSPDPara Spd)
        {
            this.SetAccDec(Spd);
            int speed = Convert.ToInt32(Spd.SpdRate);
            // Direction is carried by the sign of the velocity, taken after the speed is rounded
            // to int.
            return APS168.APS_velocity_move(this.AxisID, Positive ? speed : -speed) == 0;
        }

        protected override void CardStop(bool Fast)
        {
            if (Fast)
            {
                APS168.APS_emg_stop(this.AxisID);
            }
            else
            {
                APS168.APS_stop_move(this.AxisID);
            }
        }

        protected override bool CardHome(double HighSpd, double LowSpd)
        {
            // Home mode 0 searches the ORG sensor, 1 the limit sensor in the home direction.
            APS168.APS_set_axis_param(this.AxisID, APS168.PRA_HOME_MODE, this.UseHomeSensor ? 0 : 1);
            // HomeDir true writes 0 and false writes 1; HOME_VM takes the search speed and HOME_VO
            // the slower one, both in pulses per second.
            APS168.APS_set_axis_param(this.AxisID, APS168.PRA_HOME_DIR, this.HomeDir ? 0 : 1);
            APS168.APS_set_axis_param(this.AxisID, APS168.PRA_HOME_VM, Convert.ToInt32(HighSpd));
            APS168.APS_set_axis_param(this.AxisID, APS168.PRA_HOME_VO, Convert.ToInt32(LowSpd));
            return APS168.APS_home_move(this.AxisID) == 0;
        }

        protected override bool CardBusy()
        {
            // The axis counts as busy while the MTS_MDN bit of the motion status is 0.
            return ((APS168.APS_motion_status(this.AxisID) >> APS168.MTS_MDN) & 1) == 0;
        }

        protected override int CardIOBits()
        {
            int bits = APS168.APS_motion_io_status(this.AxisID);
            // A negative return is treated as no signals at all, so every AxisIOState field reads
            // false; otherwise the raw bits go to the base.
            return bits < 0 ? 0 : bits;
        }

        protected override double CardCommand()
        {
            int command = 0;
            APS168.APS_get_command(this.AxisID, ref command);
            return command;
        }

        protected override double CardEncoder()
        {
            int position = 0;
            APS168.APS_get_position(this.AxisID, ref position);
            return position;
        }

        protected override void CardSetCommand(double Command)
        {
            APS168.APS_set_command(this.AxisID, Convert.ToInt32(Command));
        }

        protected override void CardSetEncoder(double Encoder)
        {
            APS168.APS_set_position(this.AxisID, Convert.ToInt32(Encoder));
        }

        protected override void CardAlarmReset()
        {
            APS168.APS_reset_alarm(this.AxisID);
        }

        protected override void CardTrigger(double Start, double Dis, int Count)
        {
            // This call takes Count before Dis, the reverse of the order CardTrigger receives them
            // in.
            APS168.APS_set_trigger_linear(this.AxisID, Convert.ToInt32(Start), Count, Convert.ToInt32(Dis));
        }

        protected override void CardTriggerManual()
        {
            APS168.APS_set_trigger_manual(this.AxisID);
        }

        public override void Dispose()
        {
            // The close call takes no axis ID, so it is not limited to this axis.
            APS168.APS_close();
        }
    }
}
