/*
 * Creates and caches factory instances, one per pair of factory type and client identity, and
 * hands out managers from them. GetInstance resolves either the registered default type or an
 * explicit type through DoGetInstance. DoGetInstance builds a cache key from the type name and a
 * SHA-1 hex digest of "ClientId_ClientSecret". It reuses a cached instance or invokes the type's
 * public constructor that takes a ClientIdentityInfo. It falls back to
 * DefaultPlatformManagerFactory when no such constructor exists. If resolution throws, GetInstance
 * returns an uncached DefaultPlatformManagerFactory instead. The lock guards only the cache, not
 * construction.
 */
using System;
using System.Collections.Generic;
using Braribex.Magnet.Apis.Crypto;
using Braribex.Magnet.Apis.Log;

namespace Braribex.Magnet.Apis
{
    public abstract class PlatformManagerFactory
    {
        private static readonly object InstancesLock = new object();
        /// <summary>
        /// Starts as the abstract base type. Type.GetConstructor finds only public constructors,
        /// and this type's one constructor is protected, so until Register runs, DoGetInstance
        /// falls back to DefaultPlatformManagerFactory.
        /// </summary>
        private static Type _defaultType = typeof(PlatformManagerFactory);

        protected ClientIdentityInfo ClientIdentity { get; }

        protected PlatformManagerFactory(ClientIdentityInfo clientIdentity)
        {
            // A null identity leaves ClientIdentity null.
            if (clientIdentity != null) ClientIdentity = clientIdentity;
        }

        public static void Register<T>() where T : PlatformManagerFactory
        {
            // Affects only later GetInstance calls. Instances already cached under the previous
            // type name stay in the cache.
            _defaultType = typeof(T);
            Logger.GetInstance(typeof(PlatformManagerFactory))
                .Info($"Registered default {nameof(PlatformManagerFactory)} type to {_defaultType}", "Register");
        }

        public static PlatformManagerFactory GetInstance(ClientIdentityInfo clientIdentity)
        {
            try
            {
                return DoGetInstance(_defaultType, clientIdentity);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(PlatformManagerFactory)).Fatal($"Instance initialization error: {e}", "GetInstance");
                Logger.GetInstance(typeof(PlatformManagerFactory)).Info($"Initializing {typeof(DefaultPlatformManagerFactory).FullName}...", "GetInstance");
                return new DefaultPlatformManagerFactory(clientIdentity);
            }
        }

        public static PlatformManagerFactory GetInstance<T>(ClientIdentityInfo clientIdentity)
            where T : PlatformManagerFactory
        {
            try
            {
                return DoGetInstance(typeof(T), clientIdentity);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(PlatformManagerFactory)).Fatal($"Instance initialization error: {e}", "GetInstance");
                Logger.GetInstance(typeof(PlatformManagerFactory)).Info($"Initializing {typeof(DefaultPlatformManagerFactory).FullName}...", "GetInstance");
                return new DefaultPlatformManagerFactory(clientIdentity);
            }
        }

        private static PlatformManagerFactory DoGetInstance(Type type, ClientIdentityInfo clientIdentity)
        {
            // A null identity throws here, so GetInstance catches it and returns a new
            // DefaultPlatformManagerFactory(null) that is never cached.
            if (type == null || clientIdentity == null)
                throw new ArgumentException($"Invalid arguments to get {nameof(PlatformManagerFactory)} instance");

            // Equal id and secret pairs give the same key. For example, the id "a" and the secret
            // "b" hash the string "a_b".
            var id = type.FullName + "_" +
                     Sha1.GetInstance().GenerateInHex(clientIdentity.ClientId + "_" + clientIdentity.ClientSecret);

            PlatformManagerFactory instance = null;
            // The lock is released while the instance is built, so concurrent callers with the
            // same key may each build one. Only the first is stored, but each caller returns its
            // own.
            lock (InstancesLock)
            {
                if (Instances.ContainsKey(id)) instance = Instances[id];
            }

            if (instance == null)
            {
                Logger.GetInstance(typeof(PlatformManagerFactory)).Info("Initializing " + id + "...", "DoGetInstance");
                var instanceCtor = type.GetConstructor(new[] {typeof(ClientIdentityInfo)});
                if (instanceCtor != null) instance = (PlatformManagerFactory) instanceCtor.Invoke(new object[] {clientIdentity});
            }

            if (instance == null)
            {
                Logger.GetInstance(typeof(PlatformManagerFactory)).Info("Initializing " + typeof(DefaultPlatformManagerFactory).FullName + "...", "DoGetInstance");
                instance = new DefaultPlatformManagerFactory(clientIdentity);
            }

            lock (InstancesLock)
            {
                if (!Instances.ContainsKey(id)) Instances.Add(id, instance);
            }

            return instance;
        }

        private static Dictionary<string, PlatformManagerFactory> Instances { get; } =
            new Dictionary<string, PlatformManagerFactory>();

        public T GetPlatformManager<T>() where T : IIdentifiable
        {
            var result = default(T);
            try
            {
                result = OnGetPlatformManager<T>();
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(PlatformManagerFactory)).Error(e.ToString(), "GetPlatformManager");
            }

            return result;
        }

        /// <summary>
        /// GetPlatformManager wraps this hook and returns default(T), null for reference types,
        /// when it throws.
        /// </summary>
        protected abstract T OnGetPlatformManager<T>() where T : IIdentifiable;
    }
}
