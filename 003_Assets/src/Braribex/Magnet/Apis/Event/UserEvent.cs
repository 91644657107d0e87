namespace Braribex.Magnet.Apis.Event
{
    using System;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    using Braribex.Magnet.Apis.Log;

    /// <summary>
    /// A usage event of one category with its key/value properties; a factory's subclass keeps and sends it.
    /// </summary>
    public abstract class UserEvent
    {
        /// <summary>
        /// Initializes a new instance of UserEvent class
        /// </summary>
        /// <param name="category">category</param>
        protected UserEvent(string category)
        {
            // A null category is kept as empty, so Category is never null.
            this.Category = category ?? string.Empty;
        }

        /// <summary>
        /// The event category
        /// </summary>
        public string Category { get; }

        /// <summary>
        /// The result is never null. A subclass that returns null gives an empty list instead.
        /// </summary>
        public ICollection<string> AllKeys()
        {
            return this.OnAllKeys() ?? new List<string>();
        }

        /// <summary>
        /// A null or empty key is false without asking the subclass.
        /// </summary>
        public bool HasKey(string key)
        {
            return !string.IsNullOrEmpty(key) && this.OnHasKey(key);
        }

        public bool IsReservedKey(string key)
        {
            return !string.IsNullOrEmpty(key) && this.OnIsReservedKey(key);
        }

        /// <summary>
        /// A null or empty key is ignored in every Put. The same event comes back so chained puts
        /// go on.
        /// </summary>
        public UserEvent Put(string key, bool value)
        {
            return string.IsNullOrEmpty(key) ? this : this.OnPutBool(key, value);
        }

        public UserEvent Put(string key, double value)
        {
            return string.IsNullOrEmpty(key) ? this : this.OnPutDouble(key, value);
        }

        public UserEvent Put(string key, float value)
        {
            return string.IsNullOrEmpty(key) ? this : this.OnPutFloat(key, value);
        }

        public UserEvent Put(string key, int value)
        {
            return string.IsNullOrEmpty(key) ? this : this.OnPutInt(key, value);
        }

        public UserEvent Put(string key, long value)
        {
            return string.IsNullOrEmpty(key) ? this : this.OnPutLong(key, value);
        }

        public UserEvent Put(string key, string value)
        {
            return string.IsNullOrEmpty(key) ? this : this.OnPutString(key, value);
        }

        /// <summary>
        /// Keeps the event to be sent; false if it could not be kept.
        /// </summary>
        public bool Commit()
        {
            // Exceptions from the subclass are logged and turned into false, so callers never get
            // an exception from Commit.
            try
            {
                return this.OnCommit();
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(UserEvent)).Error(e.ToString(), "Commit");
                return false;
            }
        }

        /// <summary>
        /// Commits the event on a worker thread.
        /// </summary>
        public void CommitInBackground()
        {
            // The task is not awaited and its false result is dropped. A failure shows only as the
            // log line from Commit.
            Task.Run(() => this.Commit());
        }

        protected abstract ICollection<string> OnAllKeys();

        protected abstract bool OnHasKey(string key);

        protected abstract bool OnIsReservedKey(string key);

        protected abstract UserEvent OnPutBool(string key, bool value);

        protected abstract UserEvent OnPutDouble(string key, double value);

        protected abstract UserEvent OnPutFloat(string key, float value);

        protected abstract UserEvent OnPutInt(string key, int value);

        protected abstract UserEvent OnPutLong(string key, long value);

        protected abstract UserEvent OnPutString(string key, string value);

        protected abstract bool OnCommit();
    }
}
