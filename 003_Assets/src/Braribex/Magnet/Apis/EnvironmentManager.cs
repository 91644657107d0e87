/*
 * Base class for environment queries: locales, platform version, update checks and service config.
 * Each public method calls its abstract OnX hook inside a try block and logs any exception with
 * the method's name. If the hook throws or returns null, a fallback replaces the result. The two
 * locale getters fall back to DefaultLocale, and the other methods fall back to a newly built
 * result or config object. The class is partial, so other members may be declared alongside these.
 */
using System;
using Braribex.Magnet.Apis.Log;

namespace Braribex.Magnet.Apis
{
    public abstract partial class EnvironmentManager : IIdentifiable
    {
        public class GetPlatformVersionResult
        {
            /// <summary>
            /// Id and Version default to empty strings, so a fallback result made after a failure
            /// never exposes null for either.
            /// </summary>
            public string Id { get; set; } = string.Empty;
            public string Version { get; set; } = string.Empty;
            public GenericStatus Status { get; set; }
        }

        public class CheckPlatformUpdateResult
        {
            public GenericStatus Status { get; set; }
            public HostUpdateStatus UpdateStatus { get; set; }
        }

        public class UpdatePlatformResult
        {
            public GenericStatus Status { get; set; }
            public HostUpdateStatus UpdateStatus { get; set; }
        }

        /// <summary>
        /// Fallback for both locale getters whenever their hook returns null or throws.
        /// </summary>
        private const string DefaultLocale = "en_US";

        protected abstract string OnGetPlatformLocale();
        protected abstract GetPlatformVersionResult OnGetPlatformVersion();
        protected abstract string OnGetSystemLocale();
        protected abstract EnvironmentManager OnSetClientIdentity(ClientIdentityInfo clientIdentity);

        public string GetPlatformLocale()
        {
            string result = null;
            try
            {
                result = OnGetPlatformLocale();
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(EnvironmentManager)).Error(e.ToString(), "GetPlatformLocale");
            }

            // Only null is replaced. An empty string from the hook is returned as is, not swapped
            // for "en_US".
            return result ?? DefaultLocale;
        }

        public GetPlatformVersionResult GetPlatformVersion()
        {
            GetPlatformVersionResult result = null;
            try
            {
                result = OnGetPlatformVersion();
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(EnvironmentManager)).Error(e.ToString(), "GetPlatformVersion");
            }

            return result ?? new GetPlatformVersionResult();
        }

        public string GetSystemLocale()
        {
            string result = null;
            try
            {
                result = OnGetSystemLocale();
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(EnvironmentManager)).Error(e.ToString(), "GetSystemLocale");
            }

            // Same rule as GetPlatformLocale: only a null or a thrown hook yields "en_US".
            return result ?? DefaultLocale;
        }

        public IIdentifiable SetClientIdentity(ClientIdentityInfo clientIdentity)
        {
            // A null identity is ignored and returns this. A hook exception also leaves this as
            // the result, after it is logged.
            if (clientIdentity == null) return this;

            EnvironmentManager result = this;
            try
            {
                result = OnSetClientIdentity(clientIdentity);
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(EnvironmentManager)).Error(e.ToString(), "SetClientIdentity");
            }

            return result;
        }

        /// <summary>
        /// These hooks follow the same wrapping as the ones above. They are only grouped
        /// separately.
        /// </summary>
        protected abstract CheckPlatformUpdateResult OnCheckPlatformUpdate();
        protected abstract ServiceConfig OnGetPlatformServiceConfig();
        protected abstract UpdatePlatformResult OnUpdatePlatform();

        public CheckPlatformUpdateResult CheckPlatformUpdate()
        {
            CheckPlatformUpdateResult result = null;
            try
            {
                result = OnCheckPlatformUpdate();
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(EnvironmentManager)).Error(e.ToString(), "CheckPlatformUpdate");
            }

            // A newly built result carries default Status and UpdateStatus values, so callers must
            // read Status to tell a failure from a real answer.
            return result ?? new CheckPlatformUpdateResult();
        }

        public ServiceConfig GetPlatformServiceConfig()
        {
            ServiceConfig result = null;
            try
            {
                result = OnGetPlatformServiceConfig();
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(EnvironmentManager)).Error(e.ToString(), "GetPlatformServiceConfig");
            }

            // A new ServiceConfig is returned in place of null, so callers never have to handle a
            // missing config.
            return result ?? new ServiceConfig();
        }

        public UpdatePlatformResult UpdatePlatform()
        {
            UpdatePlatformResult result = null;
            try
            {
                result = OnUpdatePlatform();
            }
            catch (Exception e)
            {
                Logger.GetInstance(typeof(EnvironmentManager)).Error(e.ToString(), "UpdatePlatform");
            }

            // On failure, callers get the same kind of default object as from CheckPlatformUpdate.
            return result ?? new UpdatePlatformResult();
        }
    }
}
