using System;
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel
{
	// Casting time left to an XR Suite account. Casting counts it down; at zero the listeners are told and casting stops.
	// Until the remaining time is known, the limit counts as reached.
	public class CastDataLimited : MonoBehaviour
	{
		private static CastDataLimited instance;
		/// <summary>
		/// Created on first access, on a new object that survives scene loads, so no instance has
		/// to exist beforehand.
		/// </summary>
		public static CastDataLimited Instance
		{
			get
			{
				if (instance == null)
				{
					GameObject obj = new GameObject("CastDataLimited");
					DontDestroyOnLoad(obj);
					instance = obj.AddComponent<CastDataLimited>();
				}
				return instance;
			}
		}

		private bool hasRemainingTime = false;
		private float remainingSeconds = 0f;
		private event EventHandler onReachLimited;

		public float RemainingSeconds => remainingSeconds;
		/// <summary>
		/// The count runs while any handler is registered. Removing the last handler pauses it.
		/// </summary>
		public bool IsCountingDown => onReachLimited != null;

		public void SetRemainingTime(float seconds)
		{
			hasRemainingTime = true;
			// Negative values clamp to zero, which counts as reached.
			remainingSeconds = Mathf.Max(0f, seconds);
		}

		public bool IsReachLimited()
		{
			return !hasRemainingTime || remainingSeconds <= 0f;
		}

		// Returns true when the limit is already reached (nothing starts); else counts down and calls inReachLimited at zero.
		public bool CheckReachDataLimitedAndStartCountDown(EventHandler inReachLimited)
		{
			if (IsReachLimited())
			{
				return true;
			}
			if (inReachLimited != null)
			{
				// Registering the same handler twice gets it called twice at zero, and it then
				// needs StopCountDown twice.
				onReachLimited += inReachLimited;
			}
			return false;
		}

		public void StopCountDown(EventHandler inReachLimited)
		{
			if (inReachLimited == null)
			{
				return;
			}
			onReachLimited -= inReachLimited;
		}

		private void Update()
		{
			if (onReachLimited == null)
			{
				return;
			}

			// Uses unscaled time, so a paused or slowed time scale never stretches the allowance.
			remainingSeconds = Mathf.Max(0f, remainingSeconds - Time.unscaledDeltaTime);
			if (remainingSeconds <= 0f)
			{
				// Handlers are cleared before they run, so each runs once. A check made from
				// inside a handler returns true, since the time is now zero.
				EventHandler handlers = onReachLimited;
				onReachLimited = null;
				handlers?.Invoke(this, EventArgs.Empty);
			}
		}
	}
}
