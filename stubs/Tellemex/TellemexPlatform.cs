// Stand-in for the Tellemex platform SDK (namespace Tellemex): Api (start/stop), User (the signed-in user) and UserStats,
// and for the platform's console service beside the app, which hands the signed-in account (its id, e-mail, public name
// and an access token with its lifetime) to the app's console client. No platform service runs here: the host signs
// an account in through User.SignIn; stats are kept in memory.
using System;
using System.Collections.Generic;

namespace Tellemex;

/// <summary> Result callback of the platform calls: 0 is success. </summary>
public delegate void StatusCallback(int nResult);

public static class Api
{
    public static bool IsInitialized { get; private set; }
    public static string AppId { get; private set; } = string.Empty;

    /// <summary> Starts the platform for an app; 1 if the call was accepted. The callback gets 0 when a user is signed in. </summary>
    public static int Init(StatusCallback callback, string appId)
    {
        AppId = appId ?? string.Empty;
        IsInitialized = true;
        callback?.Invoke(User.IsSignedIn ? 0 : -1);
        return 1;
    }

    public static int Shutdown(StatusCallback callback)
    {
        IsInitialized = false;
        callback?.Invoke(0);
        return 1;
    }
}

public static class User
{
    static string s_Id = string.Empty;
    static string s_Name = string.Empty;
    static string s_Email = string.Empty;
    static string s_AccessToken = string.Empty;

    /// <summary> How long an access token that the platform issues is valid. </summary>
    public const int AccessTokenLifetimeSeconds = 3600;

    public static bool IsSignedIn => !string.IsNullOrEmpty(s_Id);

    /// <summary> The host signs in the account it is given (what the headset's system account would be); the platform
    /// issues the account a new access token. </summary>
    public static void SignIn(string userId, string userName, string email = null)
    {
        s_Id = userId ?? string.Empty;
        s_Name = userName ?? string.Empty;
        s_Email = email ?? string.Empty;
        s_AccessToken = IsSignedIn ? "tellemex-" + Guid.NewGuid().ToString("N") : string.Empty;
    }

    public static void SignOut() => SignIn(null, null);

    /// <summary> 1 if the call was accepted; the callback gets 0 when the signed-in user is ready. </summary>
    public static int IsReady(StatusCallback callback)
    {
        if (!Api.IsInitialized) return 0;
        callback?.Invoke(IsSignedIn ? 0 : -1);
        return 1;
    }

    public static string GetUserId() => s_Id;
    public static string GetUserName() => s_Name;
    public static string GetEmail() => s_Email;
    public static string GetAccessToken() => s_AccessToken;
}

public static class UserStats
{
    static readonly Dictionary<string, object> s_Stats = new Dictionary<string, object>();
    static bool s_Ready;

    public static int IsReady(StatusCallback callback)
    {
        if (!Api.IsInitialized || !User.IsSignedIn) return 0;
        s_Ready = true;
        callback?.Invoke(0);
        return 1;
    }

    public static int DownloadStats(StatusCallback callback)
    {
        if (!s_Ready) return 0;
        callback?.Invoke(0);
        return 1;
    }

    public static int UploadStats(StatusCallback callback)
    {
        if (!s_Ready) return 0;
        callback?.Invoke(0);
        return 1;
    }

    public static int GetStat(string name, int defaultValue)
    {
        lock (s_Stats) return name != null && s_Stats.TryGetValue(name, out var v) && v is int i ? i : defaultValue;
    }

    public static float GetStat(string name, float defaultValue)
    {
        lock (s_Stats) return name != null && s_Stats.TryGetValue(name, out var v) && v is float f ? f : defaultValue;
    }

    public static void SetStat(string name, int value)
    {
        if (name == null) return;
        lock (s_Stats) s_Stats[name] = value;
    }

    public static void SetStat(string name, float value)
    {
        if (name == null) return;
        lock (s_Stats) s_Stats[name] = value;
    }
}
