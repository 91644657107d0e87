using System;
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// A countdown that its owner advances from Update (UpdateTimer): OnTimerTick gets the seconds left
    /// on every update, OnTimerFinished is raised once when the time runs out.
    /// </summary>
    public class CountdownTimer
    {
        public event Action<float> OnTimerTick;
        public event Action OnTimerFinished;

        private readonly float duration;
        private float timeRemaining;
        private bool isRunning;

        public CountdownTimer(float inDurationInSeconds)
        {
            // A negative duration becomes zero, and a zero timer finishes on the first update
            // after StartTimer.
            duration = Mathf.Max(0.0f, inDurationInSeconds);
            timeRemaining = duration;
        }

        public float TimeRemaining => timeRemaining;

        public void StartTimer()
        {
            // A restart always begins again at the full duration, not at the time left.
            timeRemaining = duration;
            isRunning = true;
            OnTimerTick?.Invoke(timeRemaining);
        }

        public void StopTimer()
        {
            isRunning = false;
        }

        public bool IsTimerRunning()
        {
            return isRunning;
        }

        public void UpdateTimer()
        {
            if (!isRunning)
            {
                return;
            }

            // Uses scaled time, so the timer stops while Time.timeScale is zero.
            timeRemaining -= Time.deltaTime;
            if (timeRemaining <= 0.0f)
            {
                timeRemaining = 0.0f;
                isRunning = false;
                // The zero tick comes before OnTimerFinished. isRunning is already false, so a
                // handler may call StartTimer again.
                OnTimerTick?.Invoke(timeRemaining);
                OnTimerFinished?.Invoke();
                return;
            }

            OnTimerTick?.Invoke(timeRemaining);
        }
    }
}
