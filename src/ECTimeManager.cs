using System;

/// <summary>
/// The server's clock: the last PRO_TIMESTAMP against the local time it arrived, and the server's
/// time zone for dates.
/// </summary>
public class ECTimeManager
{
    static readonly DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>Sequence number of the host's move stamps (one byte, wraps).</summary>
    public static byte MoveStampSn;

    /// <summary>Server GMT milliseconds since 1970 sent with the last time stamp.</summary>
    public long ServerSendTime { get; private set; }

    /// <summary>ServerSendTime minus the local clock when it arrived, in milliseconds.</summary>
    public long DeltaTime { get; private set; }

    /// <summary>The server zone in minutes, local = GMT - bias; null is the device's zone.</summary>
    public int? TimeZoneBias;

    /// <summary>The local clock: milliseconds since 1970 GMT.</summary>
    public static long GetMillisecondsFromEpoch()
    {
        return DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
    }

    public void OnCmd_ServerTimeStamp(long recvTime, int gmtLow, int gmtHigh)
    {
        ServerSendTime = (long)gmtHigh << 32 | (uint)gmtLow;
        DeltaTime = ServerSendTime - recvTime;
    }

    /// <summary>The server's GMT seconds since 1970 now.</summary>
    public int GetServerGMTTime()
    {
        return (int)((GetMillisecondsFromEpoch() + DeltaTime) / 1000);
    }

    /// <summary>The server clock minus the local one, in milliseconds.</summary>
    public int GetTimeError()
    {
        return (int)DeltaTime;
    }

    /// <summary>The server-zone date and time of GMT seconds since 1970.</summary>
    public DateTime GetTimeStampDateTime(int timeStamp)
    {
        DateTime gmt = epoch.AddSeconds(timeStamp);
        double bias = TimeZoneBias.HasValue ? TimeZoneBias.Value : -TimeZoneInfo.Local.GetUtcOffset(gmt).TotalMinutes;
        return DateTime.SpecifyKind(gmt.AddMinutes(-bias), DateTimeKind.Unspecified);
    }

    /// <summary>
    /// GMT seconds of weekday (1 Monday ... 7 Sunday) hour:minute in the current server week; a week
    /// later if nextIfPassed and that moment has passed.
    /// </summary>
    public int GetServerTimeThisWeek(int weekday, int hour, int minute, bool nextIfPassed)
    {
        int now = GetServerGMTTime();
        DateTime local = GetTimeStampDateTime(now);
        int today = local.DayOfWeek == DayOfWeek.Sunday ? 7 : (int)local.DayOfWeek;
        DateTime target = local.Date.AddDays(weekday - today).AddHours(hour).AddMinutes(minute);
        int time = now + (int)(target - local).TotalSeconds;
        if (nextIfPassed && time < now) time += 7 * 24 * 3600;
        return time;
    }
}
