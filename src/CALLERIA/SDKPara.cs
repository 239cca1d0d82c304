namespace CALLERIA
{
    /// <summary>
    /// What the controls share: the alarm table, and the Contec DIO object that ContecInput creates.
    /// </summary>
    public static class SDKPara
    {
        public static Alarm Arm = new Alarm();
        public static Cdio dio;
    }
}
