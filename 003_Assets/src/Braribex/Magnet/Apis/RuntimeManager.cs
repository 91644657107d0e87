using System;
using Braribex.Magnet.Apis.Log;

namespace Braribex.Magnet.Apis
{
    /// <summary>
    ///     For managing magnet runtimes.
    /// </summary>
    public abstract class RuntimeManager : IIdentifiable
    {
        /// <summary>
        ///     Get a list of <see cref="RuntimeInfo"/>. See <see cref="GetRuntimeList"/>.
        /// </summary>
        /// <returns>A list of <see cref="RuntimeInfo"/>.</returns>
        protected abstract System.Collections.Generic.List<RuntimeInfo> OnGetRuntimeList();

        /// <summary>
        ///     Check if the specified runtime is running. See <see cref="IsRuntimeRunning"/>.
        /// </summary>
        /// <param name="runtimeInfo">A <see cref="RuntimeInfo"/>.</param>
        /// <returns>The indicator to present whether the runtime is running or not.</returns>
        protected abstract bool OnIsRuntimeRunning(RuntimeInfo runtimeInfo);

        /// <summary>
        ///     Kill the specified runtime. See <see cref="KillRuntime"/>.
        /// </summary>
        /// <param name="runtimeInfo">A <see cref="RuntimeInfo"/>.</param>
        /// <returns>True if succeeded, otherwise false.</returns>
        protected abstract bool OnKillRuntime(RuntimeInfo runtimeInfo);

        /// <summary>
        ///     Launch the specified runtime. See <see cref="LaunchRuntime"/>.
        /// </summary>
        /// <param name="runtimeInfo">A <see cref="RuntimeInfo"/>.</param>
        /// <returns>True if succeeded, otherwise false.</returns>
        protected abstract bool OnLaunchRuntime(RuntimeInfo runtimeInfo);

        /// <summary>
        ///     Set a client identity. See <see cref="SetClientIdentity"/>.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         A client usually needs to call this method to set a client identity before calling any other
        ///         methods to ensure the correct behavior in runtime such as prompting dialog to user.
        ///     </para>
        /// </remarks>
        /// <param name="clientIdentity">A valid client identity.</param>
        /// <returns>A <see cref="RuntimeManager"/>.</returns>
        protected abstract RuntimeManager OnSetClientIdentity(ClientIdentityInfo clientIdentity);

        /// <summary>
        ///     This is an overload method of the <see cref="LaunchRuntime(Braribex.Magnet.Apis.RuntimeInfo)"/> method.
        ///     <para>
        ///         The <paramref name="uriLaunchRuntimeOption"/> could be used to modify the way of launching
        ///         the designated device runtime URI.
        ///     </para>
        /// </summary>
        /// <param name="runtimeInfo">Information about the designated runtime to be initiated.</param>
        /// <param name="uriLaunchRuntimeOption">Options for launching the designated device runtime URI.</param>
        /// <returns>
        ///     True if the request is made successfully to the device runtime, otherwise false.
        /// </returns>
        protected abstract bool OnLaunchRuntimeByUriOption(RuntimeInfo runtimeInfo,
            UriLaunchRuntimeOption uriLaunchRuntimeOption);

        /// <summary>
        ///     Show the designated type of page. See <see cref="ShowPageByUriOption"/>.
        ///     <para>
        ///         The <paramref name="uriShowPageOption"/> could be used to modify the way of showing the
        ///         designated type of page.
        ///     </para>
        /// </summary>
        /// <param name="runtimeInfo">Information about the designated runtime to be initiated.</param>
        /// <param name="uriShowPageOption">Options for showing the designated type of page.</param>
        /// <returns>
        ///     True if the request is made successfully to the device runtime, otherwise false.
        /// </returns>
        protected abstract bool OnShowPageByUriOption(RuntimeInfo runtimeInfo, UriShowPageOption uriShowPageOption);

        /// <summary>
        /// Gets a list of <see cref="RuntimeInfo"/>.
        /// </summary>
        /// <returns>A list of <see cref="RuntimeInfo"/>.</returns>
        public System.Collections.Generic.List<RuntimeInfo> GetRuntimeList()
        {
            // Every public method in this class follows one pattern: call the protected hook, log
            // any exception tagged with the method name, and return a fallback instead of
            // throwing.
            System.Collections.Generic.List<RuntimeInfo> result = null;
            try
            {
                result = OnGetRuntimeList();
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(RuntimeManager)).Error(ex.ToString(), "GetRuntimeList");
            }

            // A null list from the hook and an exception both give a new empty list. Callers never
            // receive null, but they also cannot tell a failure from having no runtimes.
            return result ?? new System.Collections.Generic.List<RuntimeInfo>();
        }

        /// <summary>
        /// Checks if the specified runtime is running.
        /// </summary>
        /// <param name="runtimeInfo">A <see cref="RuntimeInfo"/>.</param>
        /// <returns>The indicator to present whether the runtime is running or not.</returns>
        public bool IsRuntimeRunning(RuntimeInfo runtimeInfo)
        {
            // Starts false so that an exception is reported as not running.
            var result = false;
            try
            {
                result = OnIsRuntimeRunning(runtimeInfo);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(RuntimeManager)).Error(ex.ToString(), "IsRuntimeRunning");
            }

            return result;
        }

        /// <summary>
        /// Kills the specified runtime.
        /// </summary>
        /// <param name="runtimeInfo">A <see cref="RuntimeInfo"/>.</param>
        /// <returns>True if succeeded, otherwise false.</returns>
        public bool KillRuntime(RuntimeInfo runtimeInfo)
        {
            // False covers both a failure reported by the hook and an exception it throws.
            var result = false;
            try
            {
                result = OnKillRuntime(runtimeInfo);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(RuntimeManager)).Error(ex.ToString(), "KillRuntime");
            }

            return result;
        }

        /// <summary>
        /// Launches the specified runtime.
        /// </summary>
        /// <param name="runtimeInfo">A <see cref="RuntimeInfo"/>.</param>
        /// <returns>True if succeeded, otherwise false.</returns>
        public bool LaunchRuntime(RuntimeInfo runtimeInfo)
        {
            // False covers both a failure reported by the hook and an exception it throws.
            var result = false;
            try
            {
                result = OnLaunchRuntime(runtimeInfo);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(RuntimeManager)).Error(ex.ToString(), "LaunchRuntime");
            }

            return result;
        }

        /// <summary>
        /// Sets a client identity.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         A client usually needs to call this method to set a client identity before calling any other
        ///         methods to ensure the correct behavior in runtime such as prompting dialog to user.
        ///     </para>
        /// </remarks>
        /// <param name="clientIdentity">A valid client identity.</param>
        /// <returns>A <see cref="RuntimeManager"/>.</returns>
        public IIdentifiable SetClientIdentity(ClientIdentityInfo clientIdentity)
        {
            // A null identity returns this instance without reaching the hook.
            if (clientIdentity == null)
                return this;

            // Starts as this so a throwing hook still returns this manager. A null returned by the
            // hook is passed through unchanged.
            RuntimeManager result = this;
            try
            {
                result = OnSetClientIdentity(clientIdentity);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(RuntimeManager)).Error(ex.ToString(), "SetClientIdentity");
            }

            return result;
        }

        /// <summary>
        ///     This is an overload method of the <see cref="LaunchRuntime(Braribex.Magnet.Apis.RuntimeInfo)"/> method.
        ///     <para>
        ///         The <paramref name="uriLaunchRuntimeOption"/> could be used to modify the way of launching
        ///         the designated device runtime URI.
        ///     </para>
        /// </summary>
        /// <param name="runtimeInfo">Information about the designated runtime to be initiated.</param>
        /// <param name="uriLaunchRuntimeOption">Options for launching the designated device runtime URI.</param>
        /// <returns>
        ///     True if the request is made successfully to the device runtime, otherwise false.
        /// </returns>
        public bool LaunchRuntimeByUriOption(RuntimeInfo runtimeInfo, UriLaunchRuntimeOption uriLaunchRuntimeOption)
        {
            // Both arguments reach the hook unchecked, so null handling is left to the derived
            // class. An exception gives false.
            var result = false;
            try
            {
                result = OnLaunchRuntimeByUriOption(runtimeInfo, uriLaunchRuntimeOption);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(RuntimeManager)).Error(ex.ToString(), "LaunchRuntimeByUriOption");
            }

            return result;
        }

        /// <summary>
        ///     Shows the designated type of page in the device runtime.
        ///     <para>
        ///         The <paramref name="uriShowPageOption"/> could be used to modify the way of showing the
        ///         designated type of page.
        ///     </para>
        /// </summary>
        /// <param name="runtimeInfo">Information about the designated runtime to be initiated.</param>
        /// <param name="uriShowPageOption">Options for showing the designated type of page.</param>
        /// <returns>
        ///     True if the request is made successfully to the device runtime, otherwise false.
        /// </returns>
        public bool ShowPageByUriOption(RuntimeInfo runtimeInfo, UriShowPageOption uriShowPageOption)
        {
            // Both arguments reach the hook unchecked, so null handling is left to the derived
            // class. An exception gives false, the same value as a rejected request.
            var result = false;
            try
            {
                result = OnShowPageByUriOption(runtimeInfo, uriShowPageOption);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(RuntimeManager)).Error(ex.ToString(), "ShowPageByUriOption");
            }

            return result;
        }
    }
}
