namespace Braribex.Magnet.Apis.Event
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;

    using Braribex.Magnet.Apis.Log;

    /// <summary>
    /// Creates the usage events of one app (client id and version). The type that makes them is chosen with
    /// Register; by default it is DefaultUserEventFactory, which sends them to the service base uri.
    /// </summary>
    public abstract class UserEventFactory
    {
        /// <summary>
        /// The default sender is looked up by name in this assembly. If the type is not there,
        /// GetInstance falls back to the unsent factory.
        /// </summary>
        private const string DefaultFactoryTypeName = "Braribex.Magnet.Apis.Event.DefaultUserEventFactory";

        private static readonly object InstancesLock = new object();
        /// <summary>
        /// Cached factories, keyed by factory type name, client id and client version. All static
        /// state is read and written under InstancesLock.
        /// </summary>
        private static readonly Dictionary<string, UserEventFactory> Instances = new Dictionary<string, UserEventFactory>();
        private static Type _registeredType;
        private static Uri _serviceBaseUri;

        /// <summary>
        /// Initializes a new instance of UserEventFactory class
        /// </summary>
        /// <param name="clientId">clientId</param>
        /// <param name="clientVersion">clientVersion</param>
        protected UserEventFactory(string clientId, string clientVersion)
        {
            this.ClientId = clientId ?? string.Empty;
            this.ClientVersion = clientVersion ?? string.Empty;
        }

        public string ClientId { get; }

        public string ClientVersion { get; }

        public static void Register<T>() where T : UserEventFactory
        {
            lock (InstancesLock)
            {
                _registeredType = typeof(T);
                // Clearing the cache makes later GetInstance calls build the newly registered
                // type. Factories already handed out stay with their holders.
                Instances.Clear();
            }
        }

        /// <summary>
        /// Sets the base uri of the usage event service.
        /// </summary>
        public static void RegisterServiceBaseUri(Uri serviceBaseUri)
        {
            // A null uri is ignored, and the uri registered before stays.
            if (serviceBaseUri == null)
            {
                return;
            }

            lock (InstancesLock)
            {
                _serviceBaseUri = serviceBaseUri;
            }
        }

        /// <summary>
        /// The base uri of the usage event service, or null if none was registered.
        /// </summary>
        public static Uri GetServiceBaseUri()
        {
            lock (InstancesLock)
            {
                return _serviceBaseUri;
            }
        }

        public static UserEventFactory GetInstance(string clientId, string clientVersion)
        {
            lock (InstancesLock)
            {
                // A registered type always wins. Otherwise this is the default type, or null when
                // that name is not in the assembly.
                Type type = _registeredType ?? typeof(UserEventFactory).Assembly.GetType(DefaultFactoryTypeName, false);
                // For example, "Braribex.Magnet.Apis.Event.DefaultUserEventFactory_app_1.0". A
                // null id or version joins as empty text, so it shares the key of an empty one.
                string key = (type == null ? "unsent" : type.FullName) + "_" + clientId + "_" + clientVersion;

                UserEventFactory instance;
                if (Instances.TryGetValue(key, out instance))
                {
                    return instance;
                }

                // Creation runs inside the lock, so each key gets built only once even with
                // concurrent callers.
                instance = Create(type, clientId, clientVersion);
                Instances.Add(key, instance);
                return instance;
            }
        }

        public UserEvent CreateUserEvent(string category)
        {
            // A null category reaches the subclass as empty.
            return this.OnCreateUserEvent(category ?? string.Empty);
        }

        protected abstract UserEvent OnCreateUserEvent(string category);

        private static UserEventFactory Create(Type type, string clientId, string clientVersion)
        {
            // The type needs a public constructor taking (clientId, clientVersion). A missing
            // constructor or a throwing one falls through to the unsent factory.
            if (type != null && typeof(UserEventFactory).IsAssignableFrom(type))
            {
                try
                {
                    ConstructorInfo constructor = type.GetConstructor(new[] { typeof(string), typeof(string) });
                    if (constructor != null)
                    {
                        return (UserEventFactory)constructor.Invoke(new object[] { clientId, clientVersion });
                    }
                }
                catch (Exception e)
                {
                    Logger.GetInstance(typeof(UserEventFactory)).Error(e.ToString(), "GetInstance");
                }
            }

            Logger.GetInstance(typeof(UserEventFactory)).Info("No usage event sender, events are not sent.", "GetInstance");
            // The fallback is cached under the key like any factory, so this line is logged once
            // per key.
            return new UnsentUserEventFactory(clientId, clientVersion);
        }

        // Used when no sender factory is there: events keep their properties and are not sent.
        private sealed class UnsentUserEventFactory : UserEventFactory
        {
            public UnsentUserEventFactory(string clientId, string clientVersion) : base(clientId, clientVersion)
            {
            }

            protected override UserEvent OnCreateUserEvent(string category)
            {
                return new UnsentUserEvent(category);
            }
        }

        /// <summary>
        /// Properties stay in memory only. Commit always returns false, so callers can tell nothing
        /// was sent.
        /// </summary>
        private sealed class UnsentUserEvent : UserEvent
        {
            private readonly Dictionary<string, object> _properties = new Dictionary<string, object>();

            public UnsentUserEvent(string category) : base(category)
            {
            }

            protected override ICollection<string> OnAllKeys()
            {
                // A copy, so the caller's list does not change with later puts.
                return new List<string>(this._properties.Keys);
            }

            protected override bool OnHasKey(string key)
            {
                return this._properties.ContainsKey(key);
            }

            protected override bool OnIsReservedKey(string key)
            {
                return false;
            }

            protected override UserEvent OnPutBool(string key, bool value)
            {
                this._properties[key] = value;
                return this;
            }

            protected override UserEvent OnPutDouble(string key, double value)
            {
                this._properties[key] = value;
                return this;
            }

            protected override UserEvent OnPutFloat(string key, float value)
            {
                this._properties[key] = value;
                return this;
            }

            protected override UserEvent OnPutInt(string key, int value)
            {
                this._properties[key] = value;
                return this;
            }

            protected override UserEvent OnPutLong(string key, long value)
            {
                this._properties[key] = value;
                return this;
            }

            protected override UserEvent OnPutString(string key, string value)
            {
                this._properties[key] = value;
                return this;
            }

            protected override bool OnCommit()
            {
                return false;
            }
        }
    }
}
