using System;
using Braribex.Magnet.Apis.Log;

namespace Braribex.Magnet.Apis
{
    /// <summary>
    /// Base for saving, loading and indexing tracking events. Unlike the other managers, its public
    /// methods reject null or blank input before the hook runs. Exceptions are logged and replaced
    /// by a default result, so callers always get a non-null result.
    /// </summary>
    public abstract class TrackingEventManager : IIdentifiable
    {
        /// <summary>
        /// A default instance has the default status and a null index. Callers receive one after an
        /// exception or when the hook returns null.
        /// </summary>
        public class GetTrackingEventIndexResult
        {
            public string TrackingEventIndex { get; set; }
            public GenericStatus Status { get; set; }
        }

        /// <summary>
        /// A default instance has the default status and a null event.
        /// </summary>
        public class LoadTrackingEventResult
        {
            public GenericStatus Status { get; set; }
            public TrackingEventInfo TrackingEvent { get; set; }
        }

        public class SaveTrackingEventResult
        {
            public string TrackingEventIndex { get; set; }
            public GenericStatus Status { get; set; }
        }

        protected abstract GetTrackingEventIndexResult OnGetTrackingEventIndex(TrackingEventInfo trackingEventInfo);

        /// <summary>
        ///     Load <see cref="TrackingEventInfo"/> based on the specified tracking event info.
        /// </summary>
        /// <param name="trackingKey">Inclued rootClient, triggerClient, entryPoint and sessionId.</param>
        /// <returns>A <see cref="LoadTrackingEventResult"/> with the found tracking event info.</returns>
        protected abstract LoadTrackingEventResult OnLoadTrackingEvent(string trackingKey);

        /// <summary>
        ///     Save tracking event based on the specified distinct ID and tracking event info.
        /// </summary>
        /// <param name="trackingEventInfo">Inclued distinctID, rootClient, triggerClient, entryPoint and sessionId.</param>
        /// <returns>A <see cref="SaveTrackingEventResult"/> with the result status.</returns>
        protected abstract SaveTrackingEventResult OnSaveTrackingEvent(TrackingEventInfo trackingEventInfo);

        /// <summary>
        /// Set a client identity. See <see cref="SetClientIdentity"/>.
        /// </summary>
        /// <remarks>
        ///     <para>
        ///         A client usually needs to call this method to set a client identity before calling any other
        ///         methods to ensure the correct behavior in runtime such as prompting dialog to user.
        ///     </para>
        /// </remarks>
        /// <param name="clientIdentity">A valid client identity.</param>
        /// <returns>A <see cref="TrackingEventManager"/>.</returns>
        protected abstract TrackingEventManager OnSetClientIdentity(ClientIdentityInfo clientIdentity);

        /// <summary>
        ///  Get the tracking event index based on the specified tracking event info.
        /// </summary>
        /// <param name="trackingEventInfo">Inclued rootClient, triggerClient, entryPoint and sessionId.</param>
        /// <returns>A <see cref="GetTrackingEventIndexResult"/> with the tracking event index.</returns>
        public GetTrackingEventIndexResult GetTrackingEventIndex(TrackingEventInfo trackingEventInfo)
        {
            // Null input returns InvalidData without calling the hook.
            if (trackingEventInfo == null)
            {
                return new GetTrackingEventIndexResult {Status = GenericStatus.InvalidData};
            }

            GetTrackingEventIndexResult result = null;
            try
            {
                result = OnGetTrackingEventIndex(trackingEventInfo);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(TrackingEventManager)).Error(ex.ToString(), "GetTrackingEventIndex");
            }

            // A null from the hook and an exception both give a fresh result with the default
            // status.
            return result ?? new GetTrackingEventIndexResult();
        }

        /// <summary>
        ///     Load <see cref="TrackingEventInfo"/> based on the specified tracking event info.
        /// </summary>
        /// <param name="trackingEventIndex">Inclued rootClient, triggerClient, entryPoint and sessionId.</param>
        /// <returns>A <see cref="LoadTrackingEventResult"/> with the found tracking event info.</returns>
        public LoadTrackingEventResult LoadTrackingEvent(string trackingEventIndex)
        {
            // Whitespace-only keys are rejected here as well as null or empty ones.
            if (string.IsNullOrWhiteSpace(trackingEventIndex))
            {
                return new LoadTrackingEventResult {Status = GenericStatus.InvalidData};
            }

            LoadTrackingEventResult result = null;
            try
            {
                result = OnLoadTrackingEvent(trackingEventIndex);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(TrackingEventManager)).Error(ex.ToString(), "LoadTrackingEvent");
            }

            return result ?? new LoadTrackingEventResult();
        }

        /// <summary>
        ///     Save tracking event based on the specified distinct ID and tracking event info.
        /// </summary>
        /// <param name="trackingEventInfo">Inclued distinctID, rootClient, triggerClient, entryPoint and sessionId.</param>
        /// <returns>A <see cref="SaveTrackingEventResult"/> with the result status.</returns>
        public SaveTrackingEventResult SaveTrackingEvent(TrackingEventInfo trackingEventInfo)
        {
            // Null input returns InvalidData without calling the hook.
            if (trackingEventInfo == null)
            {
                return new SaveTrackingEventResult {Status = GenericStatus.InvalidData};
            }

            SaveTrackingEventResult result = null;
            try
            {
                result = OnSaveTrackingEvent(trackingEventInfo);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(TrackingEventManager)).Error(ex.ToString(), "SaveTrackingEvent");
            }

            return result ?? new SaveTrackingEventResult();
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
        /// <returns>A <see cref="TrackingEventManager"/>.</returns>
        public IIdentifiable SetClientIdentity(ClientIdentityInfo clientIdentity)
        {
            if (clientIdentity == null)
                return this;

            // Starts as this so a throwing hook still returns this manager. A null from the hook
            // is passed through.
            TrackingEventManager result = this;
            try
            {
                result = OnSetClientIdentity(clientIdentity);
            }
            catch (Exception ex)
            {
                Logger.GetInstance(typeof(TrackingEventManager)).Error(ex.ToString(), "SetClientIdentity");
            }

            return result;
        }
    }
}
