/*
 * Retries a connection at a fixed interval, up to a limit. StartReconnect creates a
 * System.Threading.Timer whose callback, DoReconnect, runs on a thread-pool thread and calls
 * Reconnect on the IReconnect instance on each tick until maxRetryCount is reached; the tick after
 * that disposes the timer. For example, with maxRetryCount 3 and retryInterval 1000, attempts 1, 2
 * and 3 fire about 1, 2 and 3 seconds after the start, and the tick near 4 seconds stops the
 * timer.
 */
namespace CommonComponent
{
    using System.Threading;

    public class ReconnectHandler
    {
        #region Public Variables
        /// <summary>
        /// In milliseconds; it is used as both the timer's first delay and its period.
        /// </summary>
        public int retryInterval;
        public int maxRetryCount;
        #endregion

        #region Private Variables
        //reconnect timer for stream test
        private Timer timer;
        //connection instance ref
        private IReconnect connectionInstance;
        //Currnet retry count
        private int currentRetryCount;
        #endregion

        #region Initialize Method 
        public ReconnectHandler(IReconnect connectionInstance, int maxRetryCount, int retryInterval)
        {
            // Connection Instance
            this.connectionInstance = connectionInstance;
            // Reconnect Setting Variable
            this.maxRetryCount = maxRetryCount;
            this.retryInterval = retryInterval;
            // Initialize variables
            currentRetryCount = 0;
            timer = null;
        }
        #endregion

        #region Public Methods
        public void StopReconnect()
        {
            currentRetryCount = 0;
            this.StopTimer();
        }
        public void StartReconnect()
        {
            // If reconnection Timer already has been started, Stop the timer and restart...
            if (this.IsTimerStart())
            {
                StopReconnect();
            }

            if (currentRetryCount < maxRetryCount)
            {
                this.StartTimer();
            }
            else
            {
                UnityEngine.Debug.Log("[ReconnectHandler][StartReconnect] Reach max retry count. Stop reconnecting. Current: " + currentRetryCount + ", max: " + maxRetryCount);
            }
        }
        #endregion

        #region Private Methods

        private void DoReconnect(System.Object obj)
        {
            if (currentRetryCount < maxRetryCount)
            {
                // The count rises before the notification, so the first attempt reports 1.
                currentRetryCount++;
                if (connectionInstance != null)
                {
                    UnityEngine.Debug.Log("[ReconnectHandler][DoReconnect] Start reconnecting, count = " + currentRetryCount);
                    connectionInstance.NotifyReconnectProgress(currentRetryCount);
                    connectionInstance.Reconnect();
                }
            }
            else
            {
                UnityEngine.Debug.Log("[ReconnectHandler][DoReconnect] Reach max retry count. Stop reconnecting. Current: " + currentRetryCount + ", max: " + maxRetryCount);
                //Stop Timer
                this.StopTimer();
            }
        }

        private bool IsTimerStart()
        {
            if (timer != null)
                return true;

            return false;
        }

        /// <summary>
        /// Stop & Dispose Manager Timer
        /// </summary>
        private void StopTimer()
        {
            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }
        }
        /// <summary>
        /// Start Manager Timer ( Do reconnectiong )
        /// </summary>
        private void StartTimer()
        {
            // The timer stays idle until Change sets its due time and period; DoReconnect ignores
            // its argument.
            timer = new Timer(new TimerCallback(this.DoReconnect));
            timer.Change(retryInterval, retryInterval);
        }
        #endregion
    }
}
