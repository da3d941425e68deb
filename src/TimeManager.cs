using System;
using QuabeRex;
using QuabeRex.Utils;
using UnityEngine;

/// <summary>
/// Day boundaries for daily refreshes (local days start at HourOfCossDay), the server time and
/// whether the network is reachable; raises LocalCrossDayEvent when a local day ends while the
/// game runs.
/// </summary>
public class TimeManager : Singleton<TimeManager>
{
    public const string LocalCrossDayEvent = "TimeManager.LocalCrossDayEvent";

    /// <summary>The local hour at which a new day begins for daily refreshes.</summary>
    public static int HourOfCossDay = 0;

    private long _lastCheckTime;
    private bool _inited;

    private long _serverTimeOffset;

    /// <summary>The game server's time: the device's UTC time moved by how far the server's last given time
    /// (SetServerTime) was from it; the device's UTC time until the server has answered.</summary>
    public long ServerTime
    {
        get { return TimeUtil.GetUTCTimestamp() + _serverTimeOffset; }
    }

    /// <summary>Takes the time (UTC epoch seconds) that a server answer carried; 0 (none given) is ignored.</summary>
    public void SetServerTime(long serverTime)
    {
        if (serverTime > 0)
        {
            _serverTimeOffset = serverTime - TimeUtil.GetUTCTimestamp();
        }
    }

    public bool IsConnectActive
    {
        get { return Application.internetReachability != NetworkReachability.NotReachable; }
    }

    public void Init()
    {
        _lastCheckTime = TimeUtil.GetUTCTimestamp(true);
        _inited = true;
    }

    private void Update()
    {
        if (!_inited)
        {
            return;
        }
        long now = TimeUtil.GetUTCTimestamp();
        if (IsCrossDay(now, _lastCheckTime))
        {
            _lastCheckTime = now;
            EventManager.ExecuteEvent(LocalCrossDayEvent);
        }
    }

    public static bool IsCrossDay(long now, long last)
    {
        return IsCrossDay(now, last, HourOfCossDay);
    }

    public static bool IsCrossDay(long now, long last, int hour)
    {
        int days;
        return IsCrossDay(now, last, hour, out days);
    }

    /// <summary>
    /// days is how many day boundaries (at hour, local time) lie from last to now. Strict
    /// mode counts only a now later than last; otherwise a now on an earlier day (the clock
    /// set back) counts as crossing too.
    /// </summary>
    public static bool IsCrossDay(long now, long last, int hour, out int days, bool strictMode = true)
    {
        DateTime nowTime = TimeUtil.FromUTCTimestamp(now).ToLocalTime();
        DateTime lastTime = TimeUtil.FromUTCTimestamp(last).ToLocalTime();
        return IsCrossDay(nowTime, lastTime, hour, out days, strictMode);
    }

    public static bool IsCrossDay(DateTime now, DateTime last, int hour, out int days, bool strictMode = true)
    {
        days = (int)(now.AddHours(-hour).Date - last.AddHours(-hour).Date).TotalDays;
        return strictMode ? days > 0 : days != 0;
    }

    public static bool IsCrossDayLocal(long last, bool strictMode = true)
    {
        int days;
        return IsCrossDay(TimeUtil.GetUTCTimestamp(), last, HourOfCossDay, out days, strictMode);
    }

    public static bool IsCrossDayServer(long last, bool strictMode = true)
    {
        int days;
        return IsCrossDay(Instance.ServerTime, last, HourOfCossDay, out days, strictMode);
    }
}
