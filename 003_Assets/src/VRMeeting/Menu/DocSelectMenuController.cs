using System;
using CommonComponent;
using SmartLocalization;
using UnityEngine;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Lists the legal documents (EULA, privacy policy, third-party notices ...); picking one shows its pages.
    /// </summary>
    public class DocSelectMenuController : MenuController
    {
        [Serializable]
        public class LegalDoc
        {
            public string titleKey = "";
            public string pageTextureResourcePath = "";
        }

        [SerializeField] private LegalDoc[] docs = new LegalDoc[0];
        [SerializeField] private ThirdPartyLegalInfoMenuController legalInfoMenuController = null;

        public Action CloseCompleteCallback;

        // Hooked to the document buttons.
        public void OnDocSelected(int index)
        {
            // An invalid index or an unset viewer ignores the click and fires no select event.
            if (index < 0 || index >= docs.Length || legalInfoMenuController == null)
            {
                return;
            }

            EventBus.TriggerEvent(new MenuItemSelectEvent());
            legalInfoMenuController.SetTitleText(LanguageManager.Instance.GetTextValue(docs[index].titleKey));
            legalInfoMenuController.SetPageTexturesByResourcePath(docs[index].pageTextureResourcePath);
            legalInfoMenuController.Open();
        }

        public void OnCloseBtnClicked()
        {
            EventBus.TriggerEvent(new MenuItemSelectEvent());
            Close();
        }

        public override void Close(Action closeCompleteCallback = null)
        {
            // The page viewer is closed first so it does not stay open after the list closes.
            if (legalInfoMenuController != null && legalInfoMenuController.isActiveAndEnabled)
            {
                legalInfoMenuController.Close();
            }

            base.Close(() =>
            {
                closeCompleteCallback?.Invoke();
                // The field is cleared before the call, so it fires once per assignment and runs
                // after the caller's callback.
                Action callback = CloseCompleteCallback;
                CloseCompleteCallback = null;
                callback?.Invoke();
            });
        }
    }
}
