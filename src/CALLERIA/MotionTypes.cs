namespace CALLERIA
{
    /// <summary>
    /// The motion cards Motor can drive; the numbers match DefaultValue(0) on Motor.CardType.
    /// </summary>
    public enum MotionCardType
    {
        PCI7856 = 0,
        DELTA_EcNaviMotor,
        DELTA_DMCMotor,
        AMP204C
    }

    /// <summary>
    /// What the axis does now.
    /// </summary>
    public enum MotionState
    {
        Stop = 0,
        Move,
        Jog,
        Home
    }

    /// <summary>
    /// The axis's signals: servo alarm, positive and negative limit, origin sensor, servo on.
    /// </summary>
    public struct AxisIOState
    {
        public bool ALM;
        public bool PEL;
        public bool MEL;
        public bool ORG;
        public bool SVON;
    }
}
