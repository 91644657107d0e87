/*
 * Holds an integer id for a list item through a getter and setter; it starts at zero.
 */
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class RsrListItem : IRsrItem
    {
        int _id;
        public int GetId()
        {
            return _id;
        }
        public void SetId(int id)
        {
            _id = id;
        }
    }
}
