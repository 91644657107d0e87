/*
 * Previews a 3D model file. Show marks files whose first blob URL points at a polygon streaming
 * service, and OnEnable limits opening for non-Enterprise users who already own a model. Opening
 * starts model placement with the pressing hand, raises a file browser panel event with the right
 * hand and this object, closes the file browser panel and sends open-file telemetry.
 */
using UnityEngine;
using TMPro;
using VRMeeting;
using VRMeeting.Events.PDS.UI.Panel;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using static VRMeeting.Events.UI.FileOpUiEvents;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.UI;
using VrMeeting.WebService;
using VRMeeting.Events.ModelPlacing;
using VRMeeting.Events.SyncMenu;
using CommonComponent;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSFileDisplayerForModel : PDSFileDisplayerBase
    {
        [SerializeField] private GameObject polygonStreamingLabelGo = null;

        protected override string NumberLimitWarningMsgKey => "STRING_ContentWin_ModelNumberLimit_Warning_Msg";

        protected override void OnEnable()
        {
            base.OnEnable();
            bool enabled = true;
            // Enterprise users can always open. Other users can open only while MyOwnedModelNumber
            // is below 1, that is, while they own no model. The check runs again on each enable.
            if (VRMeetingDataManager.instance.UsersData.Me.UserPaidType != ESyncPaidType.Enterprise)
            {
                enabled = ModelViewingDevice.instance.MyOwnedModelNumber < 1;
            }
            openBtn.GetComponent<InteractButton>().SetBtnEnable(enabled);
        }

        public void OnOpenBtnClick()
        {
            Debug.Log("[PDSFileDisplayerForModel][OnOpenBtnClick]");
            // Placement starts with the hand that pressed the button and this file's data.
            EventBus.TriggerEvent(
                new BeginPlaceModelEvent(openBtn.GetComponent<InteractButton>().PressHand, fileData));
            EventBus.TriggerEvent(new PDSOpenFileBrowserPanelEvent(CommonComponent.Hand.RIGHT, this.gameObject));

            // Close the panel
            EventBus.TriggerEvent(new PDSClosePanelEvent(PDSClosePanelEvent.PanelType.FileBrowser));

            Debug.Log("[PDSFileDisplayerForModel][OnOpenBtnClick] Send telemetry");
            EventBus.TriggerEvent(new TelemetryOpenFileRequestEvent(FileType.Any3DModel));
        }

        public override void Show(SingleFileData inFileData,
            object inOtherParam, CallbackDefs.ObjDelegate inCb = null, CallbackDefs.StringDelegate inErrCb = null, bool inUseThumbnail = false)
        {
            Debug.Log("[PDSFileDisplayerForModel][Show][Enter]");
            base.Show(inFileData, inOtherParam, inCb, inErrCb, inUseThumbnail);

            if (null != polygonStreamingLabelGo)
            {
                // The label is hidden first so a previous file's state does not carry over. It is
                // shown only when the first blob URL passes IsPolygonStreamingUrl; null or empty
                // URL lists leave it hidden.
                polygonStreamingLabelGo.SetActive(false);
                if (null != fileData
                    && null != fileData.blobData
                    && null != fileData.blobData.blobServiceURL
                    && fileData.blobData.blobServiceURL.Length > 0
                    && IsPolygonStreamingUrl(fileData.blobData.blobServiceURL[0].url))
                {
                    polygonStreamingLabelGo.SetActive(true);
                }
            }

            Debug.Log("[PDSFileDisplayerForModel][Show][Leave]");
        }

        bool IsPolygonStreamingUrl(string inUrl)
        {
            // A plain substring test; null or empty URLs return false.
            if (!string.IsNullOrEmpty(inUrl) && inUrl.Contains("polygon-streaming-service"))
            {
                return true;
            }
            return false;
        }
    }
}
