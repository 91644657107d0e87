using UnityEngine;

namespace VRMeeting.SyncUiObj
{
    // Gives the items of a pooled scroll list their data and hears when an item is checked, unchecked or moved to another slot.
    public abstract class IUGUIPoolScrollHelperDataProvider : MonoBehaviour
    {
        public abstract IUGUIPoolScrollItemData GetItemData(int itemIndex);

        public abstract void OnItemChecked(IUGUIPoolScrollItemData item);

        public abstract void OnItemUnchecked(IUGUIPoolScrollItemData item);

        /// <summary>
        /// slotIndex is the slot's place in the pool; itemIndex is the item it now shows.
        /// </summary>
        public abstract void OnItemShift(int slotIndex, int itemIndex);
    }
}
