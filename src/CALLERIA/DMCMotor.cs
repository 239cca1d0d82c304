/*
 * Drives one servo axis through the PCI_DMC library by turning each Card* request from the base
 * class into a call addressed by card 0 plus a node and slot. Open fills the node and slot from
 * Port before anything else, so every later call depends on Initial having run it. Targets and
 * speeds arrive already in pulses and pulses per second; this class only rounds them to int and
 * passes Tacc and Tdec through as seconds. A zero return code counts as success, and calls that
 * return nothing ignore the code.
 */
using PCI_DMC;
using System;

namespace CALLERIA
{
    /// <summary>
    /// An axis of a servo drive on a Delta PCI-DMC-A01 card's DMCNET, through Delta's PCI-DMC
    /// library. Port: two characters for the node, one for the slot (0 to 3).
    /// </summary>
    internal class DMCMotor : MotorBaseInterface
    {
        /// <summary>
        /// Every call goes to card 0, whatever Port holds; Station picks the node on that card, not
        /// the card.
        /// </summary>
        private const ushort CardNo = 0;

        /// <summary>
        /// Copied from Station by Open; until then it is 0.
        /// </summary>
        private ushort NodeID;

        /// <summary>
        /// Copied from AxisNo by Open, so Port "051" gives node 5, slot 1.
        /// </summary>
        private ushort SlotID;

        protected override bool Open()
        {
            short cards = 0;
            int command = 0;
            this.NodeID = (ushort)this.Station;
            this.SlotID = (ushort)this.AxisNo;
            // The chain stops at the first failure: the card must open and report at least one
            // card, the bus must start, and reading this node and slot's command position must
            // succeed. That read is the only check that the axis exists, and its value is thrown
            // away.
            return CPCI_DMC._DMC_01_open(ref cards) == 0 && cards > 0 && CPCI_DMC._DMC_01_initial_bus(CardNo) == 0
                && CPCI_DMC._DMC_01_get_command(CardNo, this.NodeID, this.SlotID, ref command) == 0;
        }

        protected override void CardParams(double SoftP, double SoftN)
        {
            CPCI_DMC._DMC_01_set_soft_limit(CardNo, this.NodeID, this.SlotID, Convert.ToInt32(SoftP), Convert.ToInt32(SoftN));
        }

        protected override void CardServo(bool On)
        {
            CPCI_DMC._DMC_01_set_servo(CardNo, this.NodeID, this.SlotID, (ushort)(On ? 1 : 0));
        }

        protected override bool CardMove(double Target, MotorSPDPara Spd)
        {
            // Convert.ToInt32 rounds half to even and throws on values outside int; a 10 mm target
            // at 1000 pulses/mm arrives here as 10000.
            return CPCI_DMC._DMC_01_start_ta_move(CardNo, this.NodeID, this.SlotID, Convert.ToInt32(Target), Convert.ToInt32(Spd.Spd), Convert.ToInt32(Spd.SpdRate), this.Tacc, this.Tdec) == 0;
        }

        protected override bool CardLinear(MotorBaseInterface Slave, double Target, double SlaveTarget, MotorSPDPara Spd)
        {
            // Pairing needs the slave's node and slot, so it must be of this class; any other
            // slave returns false with nothing sent.
            DMCMotor slave = Slave as DMCMotor;
            if (slave == null)
            {
                return false;
            }
            // Both arrays list the master first and the slave second, and SlaveTarget has already
            // been scaled by the slave's own gear ratio.
            return CPCI_DMC._DMC_01_start_ta_line2(CardNo, new ushort[] { this.NodeID, slave.NodeID }, new ushort[] { this.SlotID, slave.SlotID }, Convert.ToInt32(Target), Convert.ToInt32(SlaveTarget), Convert.ToInt32(Spd.Spd), Convert.ToInt32(Spd.SpdRate), this.Tacc, this.Tdec) == 0;
        }

        protected override bool CardJog(bool Positive, MotorSPDPara Spd)
        {
            // Flag 0 runs positive and 1 negative; the base flips Positive when InvertComPos is
            // set, so JogP on an inverted axis sends 1.
            return CPCI_DMC._DMC_01_tv_move(CardNo, this.NodeID, this.SlotID, Convert.ToInt32(Spd.Spd), Convert.ToInt32(Spd.SpdRate), this.Tacc, (ushort)(Positive ? 0 : 1)) == 0;
        }

        protected override void CardStop(bool Fast)
        {
            // The emergency stop takes no deceleration time; the normal stop ramps down over Tdec
            // seconds.
            if (Fast)
            {
                CPCI_DMC._DMC_01_emg_stop(CardNo, this.NodeID, this.SlotID);
            }
            else
            {
                CPCI_DMC._DMC_01_sd_stop(CardNo, this.NodeID, this.SlotID, this.Tdec);
            }
        }

        protected override bool CardHome(double HighSpd, double LowSpd)
        {
            // CiA 402 homing methods: 19/21 on the home switch, 18/17 on the positive/negative limit.
            ushort mode = (ushort)(this.UseHomeSensor ? (this.HomeDir ? 19 : 21) : (this.HomeDir ? 18 : 17));
            // The home move starts only if the configuration call returned 0; note that this call
            // takes the low speed before the high one.
            return CPCI_DMC._DMC_01_set_home_config(CardNo, this.NodeID, this.SlotID, mode, 0, Convert.ToInt32(LowSpd), Convert.ToInt32(HighSpd), this.Tacc) == 0
                && CPCI_DMC._DMC_01_set_home_move(CardNo, this.NodeID, this.SlotID) == 0;
        }

        protected override bool CardBusy()
        {
            ushort done = 0;
            CPCI_DMC._DMC_01_motion_done(CardNo, this.NodeID, this.SlotID, ref done);
            return done != 0;
        }

        protected override int CardIOBits()
        {
            ushort status = 0;
            // The 16-bit status widens to int, and the base reads bits 0 to 3 and 7 from it; the
            // return code is ignored, so a failed read leaves 0 and every signal reads off.
            CPCI_DMC._DMC_01_get_io_status(CardNo, this.NodeID, this.SlotID, ref status);
            return status;
        }

        protected override double CardCommand()
        {
            int command = 0;
            CPCI_DMC._DMC_01_get_command(CardNo, this.NodeID, this.SlotID, ref command);
            // Raw pulses; GetPos divides by Pulse(1.0), so 10000 at 1000 pulses/mm reads as 10 mm.
            return command;
        }

        protected override double CardEncoder()
        {
            int position = 0;
            CPCI_DMC._DMC_01_get_position(CardNo, this.NodeID, this.SlotID, ref position);
            return position;
        }

        protected override void CardSetCommand(double Command)
        {
            // The home sequence writes 0 here after HomeDelay, which makes the spot where the axis
            // stands the new origin.
            CPCI_DMC._DMC_01_set_command(CardNo, this.NodeID, this.SlotID, Convert.ToInt32(Command));
        }

        protected override void CardSetEncoder(double Encoder)
        {
            CPCI_DMC._DMC_01_set_position(CardNo, this.NodeID, this.SlotID, Convert.ToInt32(Encoder));
        }

        protected override void CardAlarmReset()
        {
            CPCI_DMC._DMC_01_ralm(CardNo, this.NodeID, this.SlotID);
        }

        protected override void CardTrigger(double Start, double Dis, int Count)
        {
            // Start and Dis arrive in pulses, and a Count of 0 is how the base turns the trigger
            // off.
            CPCI_DMC._DMC_01_set_trigger(CardNo, this.NodeID, this.SlotID, Convert.ToInt32(Start), Convert.ToInt32(Dis), Count);
        }

        protected override void CardTriggerManual()
        {
            CPCI_DMC._DMC_01_manual_trigger(CardNo, this.NodeID, this.SlotID);
        }

        public override void Dispose()
        {
            // The close call names no card, node or slot, so its effect is not limited to this
            // axis.
            CPCI_DMC._DMC_01_close();
        }
    }
}
