/*
 * Reads device memory figures on Android through a Java class named MemoryStatus, reached with
 * Unity's current activity. AvailMemSize creates and caches the Java handles in static fields on
 * its first read, then calls into Java. The three Ex methods query nothing: they log an error and
 * return -1.
 */
using System;							// IntPtr
using System.Runtime.InteropServices;	// DllImport
using System.Text;						// StringBuilder
using UnityEngine;

public static class MemoryStatusWrapper
{

	static private AndroidJavaClass unityPlayerClass = null;
	static private AndroidJavaObject unityActivity = null;
	static private AndroidJavaClass systemUtilsClass = null;
	static private AndroidJavaObject memInfoExInstance = null;

	static private void OneTimeInitialize()
	{
		unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		unityActivity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
		systemUtilsClass = new AndroidJavaClass("MemoryStatus");
	}

	public static int AvailMemSize{
		get{
			// Initialization is keyed on systemUtilsClass alone, so it runs again on each read
			// until that field is set.
			if(systemUtilsClass == null){
				OneTimeInitialize();
			}

			if(systemUtilsClass != null){
				// The Java value is a long in megabytes; the cast to int keeps only its low 32
				// bits.
				return (int)systemUtilsClass.CallStatic<long>("getAvailMemSizeInMB", unityActivity);
			}
			return 0;
		}
	}

	public static long GetMemAvailableEx()
	{
		Debug.LogError("[MemoryStatusWrapper][GetMemAvailableEx] Failed to get available memory info." );
		// -1 marks failure to callers, unlike AvailMemSize, which reports 0.
		return -1;
	}

	public static long GetMemTotalEx()
	{
		Debug.LogError("[MemoryStatusWrapper][GetMemTotalEx] Failed to get total memory info." );
		return -1;
	}

	public static long GetMemFreeEx()
	{
		Debug.LogError("[MemoryStatusWrapper][GetMemFreeEx] Failed to get free memory info." );
		return -1;
	}
}
