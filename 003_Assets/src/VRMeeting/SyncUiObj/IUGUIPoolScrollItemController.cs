using UnityEngine;

namespace VRMeeting.SyncUiObj
{
    // One slot of a pooled scroll list. The slot is reused for other items while the list scrolls.
    public abstract class IUGUIPoolScrollItemController : MonoBehaviour
    {
        protected IUGUIPoolScrollHelperDataProvider dataProvider;
        protected IUGUIPoolScrollItemData itemData;

        public IUGUIPoolScrollItemData ItemData { get { return itemData; } }

        public void SetDataProvider(IUGUIPoolScrollHelperDataProvider inProvider)
        {
            dataProvider = inProvider;
        }

        public void SetItemData(IUGUIPoolScrollItemData inData)
        {
            // The slot is reused, so each call replaces the previous item; subclasses redraw in
            // OnItemDataChanged.
            itemData = inData;
            OnItemDataChanged(inData);
        }

        // Shows the check state without telling the data provider.
        public void SetChecked(bool inChecked)
        {
            // With no item only the display changes.
            if (itemData != null)
            {
                itemData.IsChecked = inChecked;
            }
            ShowChecked(inChecked);
        }

        // Called by the slot's own check box: keeps the state and tells the data provider.
        protected void OnCheckedByUser(bool inChecked)
        {
            // Always-checked items ignore the user's clicks, and the provider hears nothing;
            // SetChecked from code still applies.
            if (itemData == null || itemData.IsAlwaysChecked)
            {
                return;
            }

            SetChecked(inChecked);
            // With no data provider the state changes silently.
            if (dataProvider != null)
            {
                if (inChecked)
                {
                    dataProvider.OnItemChecked(itemData);
                }
                else
                {
                    dataProvider.OnItemUnchecked(itemData);
                }
            }
        }

        protected abstract void OnItemDataChanged(IUGUIPoolScrollItemData inData);

        protected abstract void ShowChecked(bool inChecked);
    }
}
