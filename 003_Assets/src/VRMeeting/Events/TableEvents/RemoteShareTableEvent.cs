/*
 * Carries a table shape and size from VRMeeting.Table plus an owner identifier, all readonly after
 * construction.
 */
#region Namespaces

    using VRMeeting.Table;

#endregion // Namespaces

namespace VRMeeting.Events.TableEvents
{
    #region Classes

    public class RemoteShareTableEvent
    {
        #region Members

        public readonly TableShape tableShape;
        public readonly TableSize tableSize;
        /// <summary>
        /// The owner identifier is stored unchecked, so null or empty values pass through unchanged
        /// to receivers.
        /// </summary>
        public readonly string ownerId;

        #endregion // Members

        #region Constructors

        public RemoteShareTableEvent(TableShape tableShape, TableSize tableSize, string ownerId)
        {
            this.tableShape = tableShape;
            this.tableSize = tableSize;
            this.ownerId = ownerId;
        }

        #endregion // Constructors
    }

    #endregion // Classes
}
