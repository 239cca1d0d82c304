/// <summary>
/// Measures the milliseconds elapsed since Restart, and On reports whether a given duration has
/// passed.
/// </summary>
public class JTimer
{
    private GetTickCountEx tick = new GetTickCountEx();
    private long StartTM;
    public long GetValue()
    {
        return tick.Value - this.StartTM;
    }
    public bool On(long millisecond)
    {
        return GetValue() >= millisecond;
    }

    public void Restart()
    {
        this.StartTM = tick.Value;
    }
}
