using APS168_W32;

namespace CALLERIA
{
    /// <summary>
    /// An axis on an ADLINK AMP-204C pulse card. The card takes the same APS library calls as the
    /// MNET modules; only its axis IDs differ. Port: two characters for the card number, one for its
    /// axis (0 to 3).
    /// </summary>
    internal class _204CMotor : _4XMOMotor
    {
        protected override bool Open()
        {
            int boards = 0;
            this.AxisID = this.Station * 4 + this.AxisNo;
            return APS168.APS_initial(ref boards, 0) == 0 && this.AxisThere();
        }
    }
}
