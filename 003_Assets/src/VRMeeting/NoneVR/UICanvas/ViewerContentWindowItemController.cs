/*
 * Controls one entry in the viewer's list of content windows. Init stores the item's id, type
 * string, owner name and id, description, cast flag and open/close callbacks, and then marks the
 * entry dirty. Update redraws the entry at most once per frame while it is dirty, and UpdateInfos
 * marks it dirty only when a shown value changed. Type strings such as "ppt", "pic" and "mov" are
 * mapped to ContentItemType and to localized labels. Clicks become openCallback calls with General
 * or Open360, or closeCallback calls. For pictures, 360 support comes from the JSON in
 * SetContentWindowGenericData, and for videos from the linked PDSContentWindowMovMenuController.
 */
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Menu;
using VRMeeting.PDS.UI;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.VirtualDesktop;

using Newtonsoft.Json;
using CommonComponent;

namespace VRMeeting.NoneVR.UICanvas
{
    public class ViewerContentWindowItemController : MenuController
    {
        public string ItemId => itemId;
        public string ItemType => itemType;
        public string ItemOwner => itemOwner;
        public string ItemOwnerId => itemOwnerId;
        public bool ItemCasting => itemCasting;
        public string ItemDescription => itemDescription;

        /// <summary>
        /// Assigned in the inspector; SetMenuView ignores the view the base class passes in, so
        /// every drawing call goes through this field.
        /// </summary>
        [SerializeField] private ViewerContentWindowItemView viewerContentWindowView; // instead of view

        private bool itemCasting = false;
        /// <summary>
        /// Decides whether the flat and 360 buttons replace the single view button in
        /// UpdateViewButtonsVisible.
        /// </summary>
        private bool isSupport360Mode = false;
		
        public System.Action<string, ContentItemCallbackEnum> openCallback;
        public System.Action<string> closeCallback;
        /// <summary>
        /// Read only for "mov" items, where a PDSContentWindowMovMenuController supplies
        /// Is360Video.
        /// </summary>
        public PDSUiStackObj ContentWindowUiController;

        /// <summary>
        /// Dirty flag, set by Init and by UpdateInfos on change and cleared by Update after
        /// redrawing.
        /// </summary>
        private bool isNeedUpdateUi;

        protected override void CreateMenuModel()
        {
        }

        protected override void SetMenuView(MenuView view)
        {
        }

        private void OnEnable()
        {
            if (viewerContentWindowView != null)
            {
                viewerContentWindowView.OnLanguageChange();
                viewerContentWindowView.SetOverlayUiObjectVisible(false);
            }
        }

        /// <summary>
        /// Resets the 360 flag to false, so SetContentWindowGenericData must be called after Init.
        /// That order also matters because the generic data is only parsed once itemType is
        /// non-empty.
        /// </summary>
        public void Init(string itemId, string type, string name, string ownerId, string description, bool isCast, System.Action<string, ContentItemCallbackEnum> openCb, System.Action<string> closeCb)
        {
            this.itemId = itemId;
            this.itemType = type;
            this.itemOwner = name;
            this.itemOwnerId = ownerId;
            this.itemDescription = description;
            this.itemCasting = isCast;
            this.openCallback = openCb;
            this.closeCallback = closeCb;
            isNeedUpdateUi = true;
            isSupport360Mode = false;
        }

        /// <summary>
        /// The JSON is parsed only for "pic" items, and only when both the type and the data are
        /// non-empty. A 360 image sets the flag to true, but nothing here ever clears it again.
        /// </summary>
        public void SetContentWindowGenericData(string value)
        {
            contentWindowGenericData = value;
            if (!string.IsNullOrEmpty(itemType) && !string.IsNullOrEmpty(contentWindowGenericData))
            {
                if (itemType == "pic")
                {
                    FileOpUiEvents.SingleFileData data = JsonUtility.FromJson<FileOpUiEvents.SingleFileData>(contentWindowGenericData);
                    if (data != null && data.blobData != null && data.blobData.is360Img)
                        isSupport360Mode = true;
                }
            }
        }

        /// <summary>
        /// Compares type, owner name, description and cast flag, then overwrites them whatever the
        /// result; itemId and itemOwnerId are never changed. For example, the same texts with
        /// isCast going from false to true returns true, and the entry is redrawn on the next
        /// frame.
        /// </summary>
        public bool UpdateInfos(string type, string name, string description, bool isCast)
        {
            bool ret = false;
            if (!itemType.Equals(type) ||
               !itemOwner.Equals(name) ||
               !itemDescription.Equals(description) ||
               itemCasting != isCast)
            {
                ret = true;
                isNeedUpdateUi = true;
            }

            itemType = type;
            itemOwner = name;
            itemDescription = description;
            itemCasting = isCast;
            return ret;
        }

        /// <summary>
        /// Skips drawing until Init has given a non-empty id. When the signed-in user's profile id
        /// matches itemOwnerId, the name becomes the owner name followed by the localized "me"
        /// suffix in parentheses.
        /// </summary>
        private void UpdateVisual()
        {
            if (itemId != "" && viewerContentWindowView != null)
            {
                ContentItemType fireContentType = ConvertContentTypeFromString(itemType);
                if (VRMeetingDataManager.instance != null ? VRMeetingDataManager.instance.UsersData.Me.Profile.Id == itemOwnerId : false)
                {
                    string newName = itemOwner + " (" + SmartLocalization
                        .LanguageManager.Instance.GetTextValue("STRING_Viewer_MessageMenu_Suffix_Me") + ")";
                    viewerContentWindowView.SetContentWindowName(newName);
                }
                else
                {
                    viewerContentWindowView.SetContentWindowName(itemOwner);
                }

                viewerContentWindowView.SetCastHintIconVisible(itemCasting);
                viewerContentWindowView.SetContentWindowType(fireContentType);
                // Update Descrition Content
                viewerContentWindowView.SetContentWindowDescription(GetViewerCustomizeItemDescription());
            }
        }

        /// <summary>
        /// Writes the name directly without using the dirty flag, so the next UpdateVisual,
        /// triggered by Init or a changed UpdateInfos, replaces it with the owner name.
        /// </summary>
        public void SetName(string name)
        {
            viewerContentWindowView.SetContentWindowName(name);
        }

        public void SetThumbnail(Texture2D tex)
        {
            viewerContentWindowView.SetThumbnail(tex);
        }

        /// <summary>
        /// The entry click, the share button and the flat-mode button all report General; only
        /// OnView360ModeClick reports Open360.
        /// </summary>
        public void OnItemClick()
        {
            Debug.Log("[ViewerContentWindowItemController::OnItemClick] itemId:" + itemId);
            openCallback?.Invoke(itemId, ContentItemCallbackEnum.General);
        }

        public void OnViewShareButtonClick()
        {
            Debug.Log("[ViewerContentWindowItemController::OnViewShareButtonClick] itemId:" + itemId);
            openCallback?.Invoke(itemId, ContentItemCallbackEnum.General);
        }

        public void OnViewFlatModeClick()
        {
            Debug.Log("[ViewerContentWindowItemController::OnViewFlatModeClick] itemId:" + itemId);
            openCallback?.Invoke(itemId, ContentItemCallbackEnum.General);
        }

        public void OnView360ModeClick()
        {
            Debug.Log("[ViewerContentWindowItemController::OnView360ModeClick] itemId:" + itemId);
            openCallback?.Invoke(itemId, ContentItemCallbackEnum.Open360);
        }

        public void OnCloseShareButtonClick()
        {
            Debug.Log("[ViewerContentWindowItemController::OnCloseShareButtonClick] itemId:" + itemId);
            closeCallback?.Invoke(itemId);
        }

        public void OnItemHoverEnter()
        {
            SetOverlayUiObjectVisible(true);
        }

        public void OnItemHoverExit()
        {
            SetOverlayUiObjectVisible(false);
        }

        public void SetOverlayUiObjectVisible(bool value)
        {
            if (viewerContentWindowView == null)
                return;
            viewerContentWindowView.SetOverlayUiObjectVisible(value);
        }

        public void SetUnShareButtonVisible(bool value)
        {
            if (viewerContentWindowView == null)
                return;
            viewerContentWindowView.SetCloseShareButtonVisible(value);
        }

        /// <summary>
        /// Only switches buttons on and never hides any of them. For "mov", the 360 flag is re-read
        /// from the linked controller when it is a PDSContentWindowMovMenuController, overwriting
        /// the value from earlier calls. Any type other than "pic" or "mov" gets the single view
        /// button.
        /// </summary>
        public void UpdateViewButtonsVisible()
        {
            if (viewerContentWindowView == null)
                return;
            if (!string.IsNullOrEmpty(itemType) && itemType == "pic")
            {
                if (isSupport360Mode)
                {
                    viewerContentWindowView.SetViewFlatButtonVisible(true);
                    viewerContentWindowView.SetView360ButtonVisible(true);
                }
                else
                {
                    viewerContentWindowView.SetViewShareButtonVisible(true);
                }
                
            }
            else if (!string.IsNullOrEmpty(itemType) && itemType == "mov")
            {
                if (ContentWindowUiController != null)
                {
                    PDSContentWindowMovMenuController controller = ContentWindowUiController as PDSContentWindowMovMenuController;
                    if (controller != null)
                        isSupport360Mode = controller.Is360Video;
                }
                if (isSupport360Mode)
                {
                    viewerContentWindowView.SetViewFlatButtonVisible(true);
                    viewerContentWindowView.SetView360ButtonVisible(true);
                }
                else
                {
                    viewerContentWindowView.SetViewShareButtonVisible(true);
                }
            }
            else
            {
                viewerContentWindowView.SetViewShareButtonVisible(true);
            }
        }
        
        public void Destroy()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Maps the type string to a localized label. Unknown types fall through with the raw
        /// string, so "doc" would be returned as "doc".
        /// </summary>
        public string GetItemDescription()
        {
            string description = itemType;

            switch (itemType)
            {
                case "ppt":
                    {
                        description = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ViewerMode_ContentType_PPT");
                    }
                    break;
                case "pdf":
                    {
                        description = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ViewerMode_ContentType_PDF");
                    }
                    break;
                case "pic":
                    {
                        description = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ViewerMode_ContentType_Image");
                    }
                    break;
                case "mov":
                    {
                        description = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ViewerMode_ContentType_Video");
                    }
                    break;
                case "webpage":
                    {
                        description = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ViewerMode_ContentType_WebView");
                    }
                    break;
                case "virtualdesktop":
                    {
                        description = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ViewerMode_ContentType_DesktopView");
                    }
                    break;
                case "whiteboard":
                    {
                        description = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ViewerMode_ContentType_Whiteboard");
                    }
                    break;
            }

            return description;
        }
        
        private void Update()
        {
            if (isNeedUpdateUi)
            {
                UpdateVisual();
                isNeedUpdateUi = false;
            }
        }

        /// <summary>
        /// Unknown or empty strings log an error and map to ContentItemType.None.
        /// </summary>
        private ContentItemType ConvertContentTypeFromString(string value)
        {
            ContentItemType retType = ContentItemType.None;

            switch (value)
            {
                case "ppt":
                    {
                        retType = ContentItemType.PowerPoint;
                    }
                    break;
                case "pdf":
                    {
                        retType = ContentItemType.Pdf;
                    }
                    break;
                case "pic":
                    {
                        retType = ContentItemType.Picture;
                    }
                    break;
                case "mov":
                    {
                        retType = ContentItemType.Movie;
                    }
                    break;
                case "webpage":
                    {
                        retType = ContentItemType.Web;
                    }
                    break;
                case "virtualdesktop":
                    {
                        retType = ContentItemType.DesktopView;
                    }
                    break;
                case "whiteboard":
                    {
                        retType = ContentItemType.WhiteBoard;
                    }
                    break;
                default:
                    Debug.LogError("[ViewerContentWindowItemController::ConvertContentTypeFromString] Unknown content type : " + value);
                    break;
            }
            return retType;
        }

        /// <summary>
        /// Screen-sharing and web items show a localized hint instead of the stored description;
        /// every other type shows itemDescription as given. Because this goes through
        /// ConvertContentTypeFromString, an unknown type also logs an error here.
        /// </summary>
        public string GetViewerCustomizeItemDescription()
        {
            string rslt = itemDescription; 
            ContentItemType type = ConvertContentTypeFromString(itemType);
            if (type == ContentItemType.DesktopView || type == ContentItemType.Web)
            {
                string webBrowserStr = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_WebBrowser");
                string screenShareStr = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_InRoom_BtnHint_ScreenSharing");
                rslt = type == ContentItemType.DesktopView ? screenShareStr : webBrowserStr;
            }
            return rslt;
        }

        /// <summary>
        /// The defaults are empty strings rather than null, so the Equals calls in UpdateInfos work
        /// before Init and UpdateVisual can detect an entry that was never initialized.
        /// </summary>
        private string itemId = "";
        private string itemType = "";
        private string itemOwner = "";
        private string itemOwnerId = "";
        private string itemDescription = "";

        /// <summary>
        /// Last JSON string passed to SetContentWindowGenericData.
        /// </summary>
        private string contentWindowGenericData = string.Empty;
    }
}
