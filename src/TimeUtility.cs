/*
 * Converts dates to Unix seconds and formats time spans as clock strings.
 */
using System;

public class TimeUtility
{
    public static DateTime baseTime = new DateTime(1970, 1, 1, 0, 0, 0);

    public static long UnixTimeNow()
    {
        return (long)(DateTime.UtcNow - baseTime).TotalSeconds;
    }

    /// <summary>
    /// The date is subtracted without any conversion, so it is treated as if it were already UTC.
    /// </summary>
    public static long UnixTime(DateTime date)
    {
        return (long)(date - baseTime).TotalSeconds;
    }

    /// <summary>
    /// Only the minute component is shown, so 1 h 5 min 3 s gives 05:03.
    /// </summary>
    public static string GetMinuteFormat(TimeSpan ts)
    {
        return string.Format("{0:00}:{1:00}", ts.Minutes, ts.Seconds);
    }

    /// <summary>
    /// Whole days are dropped, so 26 h gives 02:00:00.
    /// </summary>
    public static string GetHourFormat(TimeSpan ts)
    {
        return string.Format("{0:00}:{1:00}:{2:00}", ts.Hours, ts.Minutes, ts.Seconds);
    }
}
