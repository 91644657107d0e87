using UnityEngine;

namespace VRMeeting.ScrollList
{
    /// <summary>
    /// One item of a ListManager list: shows the data it is given. isCalculator is true when the item only measures
    /// the size the data needs (the hidden calculator item), so it must not start downloads or the like.
    /// </summary>
    public abstract class ListItem<T> : MonoBehaviour
    {
        /// <summary>
        /// Called on every placement and on reuse of a recycled item, so it must overwrite
        /// everything left from earlier data.
        /// </summary>
        public abstract void UpdateContent(T data, bool isCalculator);
    }
}
