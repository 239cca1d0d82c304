/*
 * Drives one servo axis that sits behind the EtherCAT master card. Each base-class Card* request
 * becomes one EtherCAT_DLL call on card 0, addressed by a slave node and a slot. Open copies
 * Station and AxisNo into these before anything else, so Initial must run before any motion call.
 * Positions and speeds come from the base already in pulses and pulses per second and are rounded
 * to int here; Tacc and Tdec pass through as seconds. Success means a zero return code, and where
 * a call's result is not returned it is dropped.
 */
using EtherCAT_DLL;
using System;

namespace CALLERIA
{
    /// <summary>
    /// An axis of a servo drive on a Delta EtherCAT master card's network, through Delta's EtherCAT
    /// library. Port: two characters for the slave node, one for the slot (0 to 3).
    /// </summary>
    internal class EcNaviMotor : MotorBaseInterface
    {
        /// <summary>
        /// All axes are taken from master card 0; Station selects a slave node on that card.
        /// </summary>
        private const ushort CardNo = 0;

        /// <summary>
        /// Set from Station in Open; it is 0 before then.
        /// </summary>
        private ushort NodeID;

        /// <summary>
        /// Set from AxisNo in Open; for example, Port "120" gives node 12, slot 0.
        /// </summary>
        private ushort SlotNo;

        protected override bool Open()
        {
            short cards = 0;
            int command = 0;
            this.NodeID = (ushort)this.Station;
            this.SlotNo = (ushort)this.AxisNo;
            // The && chain stops at the first nonzero code: the master must open and report at
            // least one card, then initialise. After that, a command-position read on this node
            // and slot must succeed, which is how a missing slave or slot is caught; the value
            // read is discarded.
            return CEtherCAT_DLL._ECAT_Master_Open(ref cards) == 0 && cards > 0 && CEtherCAT_DLL._ECAT_Master_Initial(CardNo) == 0
                && CEtherCAT_DLL._ECAT_Slave_Motion_Get_Command(CardNo, this.NodeID, this.SlotNo, ref command) == 0;
        }

        protected override void CardParams(double SoftP, double SoftN)
        {
            CEtherCAT_DLL._ECAT_Slave_Motion_Set_Soft_Limit(CardNo, this.NodeID, this.SlotNo, Convert.ToInt32(SoftP), Convert.ToInt32(SoftN));
        }

        protected override void CardServo(bool On)
        {
            CEtherCAT_DLL._ECAT_Slave_Motion_Set_Svon(CardNo, this.NodeID, this.SlotNo, (ushort)(On ? 1 : 0));
        }

        protected override bool CardMove(double Target, MotorSPDPara Spd)
        {
            // The move runs in cyclic synchronous position mode with an absolute pulse target.
            // Convert.ToInt32 rounds half to even and throws when the value does not fit an int.
            return CEtherCAT_DLL._ECAT_Slave_CSP_Start_Move(CardNo, this.NodeID, this.SlotNo, Convert.ToInt32(Target), Convert.ToInt32(Spd.Spd), Convert.ToInt32(Spd.SpdRate), this.Tacc, this.Tdec) == 0;
        }

        protected override bool CardLinear(MotorBaseInterface Slave, double Target, double SlaveTarget, MotorSPDPara Spd)
        {
            // Node and slot of the slave are needed for the pair, so a slave of any other class
            // gets false and no motion.
            EcNaviMotor slave = Slave as EcNaviMotor;
            if (slave == null)
            {
                return false;
            }
            // Master values come first in each array and slave values second; SlaveTarget was
            // scaled by the slave's own Pulse in the base.
            return CEtherCAT_DLL._ECAT_Slave_CSP_Start_Line2_Move(CardNo, new ushort[] { this.NodeID, slave.NodeID }, new ushort[] { this.SlotNo, slave.SlotNo }, Convert.ToInt32(Target), Convert.ToInt32(SlaveTarget), Convert.ToInt32(Spd.Spd), Convert.ToInt32(Spd.SpdRate), this.Tacc, this.Tdec) == 0;
        }

        protected override bool CardJog(bool Positive, MotorSPDPara Spd)
        {
            // A direction flag of 0 runs positive and 1 negative; because the base already swaps
            // Positive for an inverted axis, JogN on such an axis sends 0.
            return CEtherCAT_DLL._ECAT_Slave_CSP_Start_V_Move(CardNo, this.NodeID, this.SlotNo, Convert.ToInt32(Spd.Spd), Convert.ToInt32(Spd.SpdRate), this.Tacc, (ushort)(Positive ? 0 : 1)) == 0;
        }

        protected override void CardStop(bool Fast)
        {
            // The emergency stop is given no deceleration time; the slow-down stop ramps down over
            // Tdec seconds.
            if (Fast)
            {
                CEtherCAT_DLL._ECAT_Slave_Motion_Emg_Stop(CardNo, this.NodeID, this.SlotNo);
            }
            else
            {
                CEtherCAT_DLL._ECAT_Slave_Motion_Sd_Stop(CardNo, this.NodeID, this.SlotNo, this.Tdec);
            }
        }

        protected override bool CardHome(double HighSpd, double LowSpd)
        {
            // CiA 402 homing methods: 19/21 on the home switch, 18/17 on the positive/negative limit.
            ushort mode = (ushort)(this.UseHomeSensor ? (this.HomeDir ? 19 : 21) : (this.HomeDir ? 18 : 17));
            // Home_Move is reached only when Home_Config returned 0; the speeds are passed low
            // first, then high.
            return CEtherCAT_DLL._ECAT_Slave_Home_Config(CardNo, this.NodeID, this.SlotNo, mode, 0, Convert.ToInt32(LowSpd), Convert.ToInt32(HighSpd), this.Tacc) == 0
                && CEtherCAT_DLL._ECAT_Slave_Home_Move(CardNo, this.NodeID, this.SlotNo) == 0;
        }

        protected override bool CardBusy()
        {
            ushort done = 0;
            CEtherCAT_DLL._ECAT_Slave_Motion_Get_Mdone(CardNo, this.NodeID, this.SlotNo, ref done);
            return done != 0;
        }

        protected override int CardIOBits()
        {
            ushort status = 0;
            // The status is a ushort widened to int, and the base maps bits 0 to 3 and 7 onto
            // AxisIOState; a failed read is not checked and leaves 0.
            CEtherCAT_DLL._ECAT_Slave_Motion_Get_IO_Status(CardNo, this.NodeID, this.SlotNo, ref status);
            return status;
        }

        protected override double CardCommand()
        {
            int command = 0;
            CEtherCAT_DLL._ECAT_Slave_Motion_Get_Command(CardNo, this.NodeID, this.SlotNo, ref command);
            // Pulses as the slave reports them; the base turns them into mm through Pulse(1.0),
            // including its sign.
            return command;
        }

        protected override double CardEncoder()
        {
            int position = 0;
            CEtherCAT_DLL._ECAT_Slave_Motion_Get_Position(CardNo, this.NodeID, this.SlotNo, ref position);
            return position;
        }

        protected override void CardSetCommand(double Command)
        {
            // Besides SetPos, the home sequence calls this with 0 once HomeDelay has passed.
            CEtherCAT_DLL._ECAT_Slave_Motion_Set_Command(CardNo, this.NodeID, this.SlotNo, Convert.ToInt32(Command));
        }

        protected override void CardSetEncoder(double Encoder)
        {
            CEtherCAT_DLL._ECAT_Slave_Motion_Set_Position(CardNo, this.NodeID, this.SlotNo, Convert.ToInt32(Encoder));
        }

        protected override void CardAlarmReset()
        {
            CEtherCAT_DLL._ECAT_Slave_Motion_Ralm(CardNo, this.NodeID, this.SlotNo);
        }

        protected override void CardTrigger(double Start, double Dis, int Count)
        {
            // The linear trigger takes Start and Dis in pulses, and a Count of 0 is what
            // TriggerAuto sends to switch it off.
            CEtherCAT_DLL._ECAT_Slave_Trigger_Set_Linear(CardNo, this.NodeID, this.SlotNo, Convert.ToInt32(Start), Convert.ToInt32(Dis), Count);
        }

        protected override void CardTriggerManual()
        {
            CEtherCAT_DLL._ECAT_Slave_Trigger_Manual(CardNo, this.NodeID, this.SlotNo);
        }

        public override void Dispose()
        {
            // The master close takes no card, node or slot argument, so it does not act on this
            // axis alone.
            CEtherCAT_DLL._ECAT_Master_Close();
        }
    }
}
