using UnityEngine;
using System.Runtime.InteropServices;
using System;

public static class WindowSizeUtil
{
	private const string UnityWindowClassName = "UnityWndClass";

#if UNITY_STANDALONE_WIN
	[DllImport("user32.dll", SetLastError = true)]
	private static extern IntPtr FindWindow(string sClassName, string sAppName);

	[DllImport("user32.dll")]
	private static extern IntPtr GetActiveWindow();

	[DllImport("user32.dll", SetLastError = true, CharSet = CharSet.Auto)]
	private static extern bool SetWindowText(IntPtr hwnd, String lpString);

	[DllImport("user32.dll")]
	private static extern bool SetWindowPos(int hWnd, int hWndInsertAfter, int x, int y, int cx, int cy, int uFlags);
#endif

	public static nint syncWindowHandle = IntPtr.Zero;
	public static void InitWindowHandle()
	{
#if UNITY_STANDALONE_WIN
		if(syncWindowHandle == IntPtr.Zero)
		{
			IntPtr windowHandle1 = FindWindow(UnityWindowClassName, Application.productName);
			syncWindowHandle = windowHandle1;

			Debug.Log("windowHandle1=" + windowHandle1);
		}
#endif
	}

	public static void Set(int minWidth, int minHeight)
	{
	}

	public static void SetWindowName(string newName)
	{
#if UNITY_STANDALONE_WIN
		var windowHandle = GetActiveWindow();
		IntPtr windowHandle1 = FindWindow(null, Application.productName);
        IntPtr windowHandle2 = FindWindow(UnityWindowClassName, Application.productName);
		IntPtr windowHandle3 = FindWindow(UnityWindowClassName, null);

        Debug.Log("windowHandle=" + windowHandle+"="+windowHandle1+"="+windowHandle2+"="+windowHandle3);

        windowHandle = windowHandle2;

        SetWindowText(windowHandle, newName);
#endif
	}

	public static void SetPosition(int x, int y, int resX = 0, int resY = 0)
	{
#if UNITY_STANDALONE_WIN
		GetActiveWindow();
		IntPtr windowHandle1 = FindWindow(null, Application.productName);
        IntPtr windowHandle2 = FindWindow(UnityWindowClassName, Application.productName);
		IntPtr windowHandle3 = FindWindow(UnityWindowClassName, null);

		IntPtr windowHandle = windowHandle2;
		
		bool b = SetWindowPos((int)windowHandle, 0, x, y, resX, resY, 0x0001 | 0x0040);
		Debug.Log("b=" + b);
#endif
	}

	public static void Reset()
	{
	}
}
