using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;
using VRMeeting.NewLobby;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// View of the viewer mode notifications: the root the notification items are stacked under.
    /// </summary>
    public class ViewerCommonNotificationView : MenuView
    {
        [SerializeField]
        private SmartLocalizationTextHelper.SmartLocalizationData[] localizedTexts = new SmartLocalizationTextHelper.SmartLocalizationData[0];

        [SerializeField]
        private RectTransform itemRootRectTrans = null;

        [SerializeField]
        private CanvasScaler canvasScaler = null;

        public void OnLanguageChange()
        {
            // Without a language manager the texts stay as they are. Entries with no text or an
            // empty key are skipped.
            if (LanguageManager.Instance == null || localizedTexts == null)
            {
                return;
            }
            foreach (var data in localizedTexts)
            {
                if (data != null && data.textMesh != null && !string.IsNullOrEmpty(data.key))
                {
                    data.textMesh.text = LanguageManager.Instance.GetTextValue(data.key);
                }
            }
        }

        /// <summary>
        /// Only the y of the anchored position changes. X is kept as it is.
        /// </summary>
        public void SetItemRootRectTransPosY(float posY)
        {
            if (itemRootRectTrans != null)
            {
                Vector2 pos = itemRootRectTrans.anchoredPosition;
                itemRootRectTrans.anchoredPosition = new Vector2(pos.x, posY);
            }
        }

        /// <summary>
        /// With the scaler in Scale With Screen Size mode, this changes how large the notification
        /// canvas appears on screen.
        /// </summary>
        public void SetTargetCavnasScaler(Vector2 referenceResolution)
        {
            if (canvasScaler != null)
            {
                canvasScaler.referenceResolution = referenceResolution;
            }
        }
    }
}
