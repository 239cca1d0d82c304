/*
 * Gives a millisecond timestamp, taken from the high-resolution performance counter when it is
 * available and from Environment.TickCount otherwise; the constructor chooses the source once.
 */
using System;
using System.Runtime.InteropServices;

public class GetTickCountEx
{
    private const string lib = "kernel32.dll";
    [DllImport(lib)]
    private static extern int QueryPerformanceCounter(ref long count);
    [DllImport(lib)]
    private static extern int QueryPerformanceFrequency(ref long frequency);
    private bool isPerfCounterSupported = false;
    public long frequency = 0;
    public GetTickCountEx()
    {
        //确定CPU 是否支持高精度计数器  
        if (QueryPerformanceFrequency(ref frequency) != 0 && this.frequency != 1000)
        {
            this.isPerfCounterSupported = true;
        }
        else
        {
            //不支持高精度计数器，则使用系统毫秒计数  
            this.frequency = 1000;
        }
    }

    public long Value
    {
        get
        {
            long value = 0;

            if (this.isPerfCounterSupported)
            {
                QueryPerformanceCounter(ref value);
            }
            else
            {
                value = Environment.TickCount;
            }
            // Counts are scaled by frequency: with a frequency of 10,000,000, a count of
            // 25,000,000 gives 2500 ms, and with the fallback of 1000 the TickCount value is
            // returned unchanged.
            return (long)((double)value * 1000 / this.frequency);
        }
    }
}
