/*
 * Carries a table shape, size and owner identifier plus an autoShare flag, all readonly.
 */
#region Namespaces

    using UnityEngine;
    using VRMeeting.Table;

#endregion // Namespaces

namespace VRMeeting.Events.TableEvents
{
    #region Classes

    public class RequestShareTableEvent
    {
        #region Members

        public readonly TableShape tableShape;
        public readonly TableSize tableSize;
        public readonly string ownerId;
        public readonly bool autoShare;

        #endregion // Members

        #region Constructors

        /// <summary>
        /// autoShare is optional and defaults to false, so a three-argument call such as new
        /// RequestShareTableEvent(shape, size, owner) yields a request with autoShare false.
        /// </summary>
        public RequestShareTableEvent(TableShape tableShape, TableSize tableSize, string ownerId, bool autoShare = false)
        {
            this.tableShape = tableShape;
            this.tableSize = tableSize;
            this.ownerId = ownerId;
            this.autoShare = autoShare;
        }

        #endregion // Constructors
    }

    #endregion // Classes
}
