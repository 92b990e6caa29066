using System;

namespace CommonUtil;

public static class TimeUtil
{
    /// <summary>
    /// A public mutable field; reassigning it shifts every conversion.
    /// </summary>
    public static DateTime Epoch = new(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static long GetTimeStamp()
    {
        // Milliseconds since the Unix epoch in UTC.
        return Convert.ToInt64((DateTime.UtcNow - Epoch).TotalMilliseconds);
    }

    public static long GetTimeStamp(DateTime dateTime)
    {
        // Unspecified-kind values are treated as local time when converted to UTC.
        return Convert.ToInt64((TimeZoneInfo.ConvertTimeToUtc(dateTime) - Epoch).TotalMilliseconds);
    }

    /// <summary>
    /// Treats the stamp as milliseconds, the unit GetTimeStamp returns, and turns it into 100-ns
    /// ticks. The result is in local time, so 86400000 gives midnight, 2 January 1970, UTC shown in
    /// local time.
    /// </summary>
    public static DateTime GetDateTime(long timeStamp)
    {
        long ticks = timeStamp * TimeSpan.TicksPerMillisecond;
        var toNow = new TimeSpan(ticks);
        return TimeZoneInfo.ConvertTime(Epoch.Add(toNow), TimeZoneInfo.Local);
    }
}
