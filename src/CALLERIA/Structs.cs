namespace CALLERIA
{
    /// <param name="MaxSpd">最大速度(PLUSE/S)</param>
    public struct MotorMaxSPDPara
    {
        /// <summary>
        /// Names the motor port that this speed limit applies to.
        /// </summary>
        public string Port;
        public double MaxSpd;
    }

    /// <param name="Spd">初始速度(脉冲/s)</param>
    /// <param name="SpdRate">运行速度(脉冲/s)</param>
    /// <param name="Acc">加速度(m/s2)</param>
    /// <param name="Dec">减速度(m/s2)</param>
    public struct MotorSPDPara
    {
        /// <summary>
        /// Names the motor port that these speed settings apply to.
        /// </summary>
        public string Port;
        /// <summary>
        /// Initial speed in pulses per second, before acceleration toward SpdRate.
        /// </summary>
        public double Spd;
        public double SpdRate;
        public double Acc;
        public double Dec;
    }

}
