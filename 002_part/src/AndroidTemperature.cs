using UnityEngine;

public class AndroidTemperature
{
    public static float Get()
    {
        // The battery's temperature, in tenths of a degree Celsius, from the sticky battery-changed broadcast.
        AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject unityActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        AndroidJavaObject filter = new AndroidJavaObject("android.content.IntentFilter", "android.intent.action.BATTERY_CHANGED");
        // A null receiver only returns the current sticky intent; nothing stays registered.
        AndroidJavaObject batteryStatus = unityActivity.Call<AndroidJavaObject>("registerReceiver", null, filter);

        // A missing extra gives 0; a reading of 315 becomes 31.5.
        return batteryStatus.Call<int>("getIntExtra", "temperature", 0) / 10f;
    }
}
