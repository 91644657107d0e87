/*
 * Fills one list entry for a public meeting space and turns a tap on it into opening that space's
 * detail view. SetData stores the room data and source UI, writes the topic and time range at
 * once, then starts separate async requests for the organization name, the space or building name,
 * and the cover image; each callback writes only its own result, so they may finish in any order.
 * The org and space names are kept in fields so IsMatchSearchText can filter on them once they
 * arrive. While enabled, a language change rebuilds the time text from the stored data.
 */
using System;
using CommonComponent;
using SmartLocalization;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.PDS;
using VRMeeting.TimeUtils;
using VRMeeting.Altatro.PublicMeetingRoom;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.OMC;

namespace VRMeeting.Altatro.VFB.UI {
  public class SinglePublicSpaceItemController : MonoBehaviour {

    /// <summary>
    /// Must be assigned; SetData logs an error and returns before storing anything when it is
    /// missing.
    /// </summary>
    [SerializeField] SinglePublicSpaceItemView view;

    PublicMeetingRoomData data;
    PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI fromUi;
    /// <summary>
    /// Start empty and stay empty until the matching callback succeeds, so searches on org or space
    /// name find nothing until then.
    /// </summary>
    private string orgName = "";
    private string spaceName = ""; 

    /// <summary>
    /// Open end times at or above this value are shown as permanent instead of as a second date.
    /// </summary>
    const long PERMANENT_TIME = 9999999999; 

    #region size enlargement animation
    /// <summary>
    /// Set on press and checked on click to tell a tap from a press during which the item moved.
    /// </summary>
    private bool isBtnPressedDown;
    private float btnPressedDownYPos;
    public const float PRESS_DOWN_THEN_UP_GAP = 0.01f;
    #endregion

    #region unity function
    /// <summary>
    /// The subscription lives only while enabled, so a disabled item does not redraw its time text
    /// on language changes.
    /// </summary>
    private void OnEnable() {
      EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
    }

    private void OnDisable() {
      EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
    }
    #endregion

    #region API
    /// <summary>
    /// Call before the item is shown or searched; inData must not be null because its fields are
    /// read right away.
    /// </summary>
    public void SetData(PublicMeetingRoomData inData, PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI inFromUi) {
      Debug.Log("[SinglePublicSpaceItemController][SetData][Enter]");

      if (null == view) {
        Debug.LogError("[SinglePublicSpaceItemController][SetData] view is null");
        return;
      }

      data = inData;
      fromUi = inFromUi;

      view.SetTopicText(data.topic);
      // Reads data, so it must follow the assignment above.
      ShowStartEndTime();

      // org name
      VRMeetingVFBOMCManager.Instance.GetOrgInfo(
                  data.orgId,
                  OnGetOrgInfoComplete,
                  OnGetOrgInfoFailed
                );

      // space name
      if (string.IsNullOrEmpty(data.belongToContainer)) {
        // A room with no container gets its searchable name from building info; a room inside a
        // container gets it from space info.
        VRMeetingVFBOMCManager.Instance.GetBuildingInfo(
                  data.roomToken,
                  OnGetBuildingInfoComplete,
                  OnGetBuildingInfoFailed,
                  true
                );
      } else {
        VRMeetingVFBOMCManager.Instance.GetSpaceInfo(
                  data.roomToken,
                  OnGetSpaceInfoComplete,
                  OnGetSpaceInfoFailed,
                  true
                );
      }

      // cover image
      view.ShowDefaultImg(true);
      // The placeholder was just shown and is hidden only when a texture arrives, so a failure
      // anywhere along either image path leaves the placeholder visible.
      if (!string.IsNullOrEmpty(data.coverImgS3Key)) {
        RetrieveDeepLinkImageUrlByS3KeyInputData tempInputData = new RetrieveDeepLinkImageUrlByS3KeyInputData();
        tempInputData.s3Key = data.coverImgS3Key;

        VrMeetingWebServiceHelperForVfbOrgDeepLink tempWebHelper = new VrMeetingWebServiceHelperForVfbOrgDeepLink();
        tempWebHelper.RetrieveDeepLinkImageUrlByS3KeyRequest(
          tempInputData,
          OnRetrieveImageUrlByS3KeyComplete,
          OnRetrieveImageUrlByS3KeyFailed
        );
      } else {
        // If there is no cover image, we use room's image instead
        Debug.Log("[SinglePublicSpaceItemController][SetData] There is no S3 key for public space cover image, try to use meeting room's image instead");
        // Without a cover key the room's scene preview is used: org meeting data is fetched by
        // room token, then read back from the manager by the same token inside the callback.
        VRMeetingViverseForBusinessManager.Instance.RetrieveOrgMeetingTypeByRoomToken(
          data.roomToken,
          () => {
            Debug.Log("[SinglePublicSpaceItemController][SetData] Got org meeting room data complete");
            OrgMeetingAndTypeModel tempOrgMeetingRoomData = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(data.roomToken);
            if (null != tempOrgMeetingRoomData) {
              string tempSceneName = tempOrgMeetingRoomData.customScene;
              // A non-negative ugcSceneId wins over customScene; for example ugcSceneId 42
              // requests the preview named "42".
              if (0 <= tempOrgMeetingRoomData.ugcSceneId) {
                tempSceneName = tempOrgMeetingRoomData.ugcSceneId.ToString();
              }

              VRMeetingSceneImgManager.Instance.GetPreviewImgByCustomSceneOrUgcId(
                tempSceneName,
                (Texture2D inTex, string inSceneName) => {
                  Debug.Log("[SinglePublicSpaceItemController][SetData] Download org meeting room image complete");
                  view.SetCoverImg(inTex);
                  view.ShowDefaultImg(false);
                }
              );
            } else {
              Debug.LogError("[SinglePublicSpaceItemController][SetData] tempOrgMeetingRoomData is null");
            }
          }
        );
      }

      Debug.Log("[SinglePublicSpaceItemController][SetData][Leave]");
    }

    /// <summary>
    /// A null result and a failed request both clear the org name, so the label and the search
    /// agree.
    /// </summary>
    private void OnGetOrgInfoComplete(VfbOrgInfo inData) {
      Debug.Log("[SinglePublicSpaceItemController][OnGetOrgInfoComplete][Enter]");
      if (null == inData) {
        Debug.LogError("[SinglePublicSpaceItemController][OnGetOrgInfoComplete][Leave] inData is null");
        view.SetOrgName("");
        orgName = "";
        return;
      }
      orgName = inData.info.name;
      view.SetOrgName(inData.info.name);
      Debug.Log("[SinglePublicSpaceItemController][OnGetOrgInfoComplete][Leave]");
    }

    private void OnGetOrgInfoFailed(ErrorResponse inErr) {
      Debug.LogError("[SinglePublicSpaceItemController][OnGetOrgInfoFailed] inErr : " + inErr.Msg);
      orgName = "";
      view.SetOrgName("");
    }

    /// <summary>
    /// Stores the name for search only; it is never written to the view.
    /// </summary>
    private void OnGetBuildingInfoComplete(VfbBuildingInfo inData) {
      Debug.Log("[SinglePublicSpaceItemController][OnGetBuildingInfoComplete][Enter]");
      if (null == inData) {
        Debug.LogError("[SinglePublicSpaceItemController][OnGetBuildingInfoComplete] inData is null");
        spaceName = "";
        return;
      }
      spaceName = inData.building_info.name;
      Debug.Log("[SinglePublicSpaceItemController][OnGetBuildingInfoComplete][Leave]");
    }

    private void OnGetBuildingInfoFailed(ErrorResponse inErr) {
      Debug.LogError("[SinglePublicSpaceItemController][OnGetBuildingInfoFailed] inErr : " + inErr.Msg);
    }

    private void OnGetSpaceInfoComplete(VfbSpaceInfo inData) {
      Debug.Log("[SinglePublicSpaceItemController][OnGetSpaceInfoComplete][Enter]");
      if (null == inData) {
        Debug.LogError("[SinglePublicSpaceItemController][OnGetSpaceInfoComplete] inData is null");
        spaceName = "";
        return;
      }
      spaceName = inData.space.name;
      Debug.Log("[SinglePublicSpaceItemController][OnGetSpaceInfoComplete][Leave]");
    }

    private void OnGetSpaceInfoFailed(ErrorResponse inErr) {
      Debug.LogError("[SinglePublicSpaceItemController][OnGetSpaceInfoFailed] inErr : " + inErr.Msg);
      spaceName = "";
    }

    private void OnRetrieveImageUrlByS3KeyComplete(string inStr) {
      Debug.Log("[SinglePublicSpaceItemController][OnRetrieveImageUrlByS3KeyComplete][Enter]");

      UrlsData tempData = null;
      try {
        // A parse exception is logged and leaves tempData null, which skips the download below.
        tempData = JsonUtility.FromJson<UrlsData>(inStr);
      } catch (Exception e) {
        Debug.LogError("[SinglePublicSpaceItemController][OnRetrieveImageUrlByS3KeyComplete] Exception : " + e.Message + ", raw data : " + inStr);
      }

      if (null != tempData && null != tempData.Urls && 0 < tempData.Urls.Length) {
        // Only the first URL is used; its key becomes a flat file name, so "covers/a.png" lands as
        // "covers_a.png".
        string tempLandingPath = tempData.Urls[0].Key.Replace(@"/", "_");
        VrMeetingWebServiceHelper tempWebHelper = new VrMeetingWebServiceHelper();
        tempWebHelper.DownloadFromUrl(
          tempData.Urls[0].Url,
          (Texture2D inTexture, string inLandingPath) => {
            view.SetCoverImg(inTexture);
            view.ShowDefaultImg(false);
          },
          (string inErr) => {
            Debug.LogError("[SinglePublicSpaceItemController][OnRetrieveImageUrlByS3KeyComplete] download failed : " + inErr);
          },
          tempLandingPath
        );
      }

      Debug.Log("[SinglePublicSpaceItemController][OnRetrieveImageUrlByS3KeyComplete][Leave]");
    }

    private void OnRetrieveImageUrlByS3KeyFailed(string inErr) {
      Debug.LogError("[SinglePublicSpaceItemController][OnRetrieveImageUrlByS3KeyFailed] inErr : " + inErr);
    }

    /// <summary>
    /// Records the item's world y at press time for OnButtonClick to compare against.
    /// </summary>
    public void OnButtonPressDown() {
      isBtnPressedDown = true;
      btnPressedDownYPos = transform.position.y;
    }

    public void OnButtonClick() {
      Debug.Log("[SinglePublicSpaceItemController][OnButtonClick][Enter]");

      // Opens details only after a press on this item that moved it less than
      // PRESS_DOWN_THEN_UP_GAP in y; pressed at 1.200 and released at 1.215, the 0.015 move
      // cancels the click.
      if (isBtnPressedDown && Mathf.Abs(transform.position.y - btnPressedDownYPos) < PRESS_DOWN_THEN_UP_GAP) {
        EventBus.TriggerEvent(new VfbShowSinglePublicSpaceDetailInifoUiEvent(
          data,
          fromUi,
          true
        ));

        // close list
        EventBus.TriggerEvent(new VfbClosePublicSpaceListUiEvent());
      }

      // Reset on every click, matched or not, so the next click needs a fresh press.
      isBtnPressedDown = false;
      btnPressedDownYPos = 0.0f;

      Debug.Log("[SinglePublicSpaceItemController][OnButtonClick][Leave]");
    }

    /// <summary>
    /// Case-insensitive substring match on topic, description, org name and space name; null data
    /// never matches, and an empty search matches any item that has data.
    /// </summary>
    public bool IsMatchSearchText(string inSearchText) {
      if (null == data) {
        return false;
      }

      // if search empty, consider it as match
      if (string.IsNullOrEmpty(inSearchText)) {
        return true;
      }

      if (data.topic.ToLower().Contains(inSearchText.ToLower()) ||
          data.desc.ToLower().Contains(inSearchText.ToLower()) ||
          orgName.ToLower().Contains(inSearchText.ToLower()) ||
          spaceName.ToLower().Contains(inSearchText.ToLower())
          ) {
        return true;
      }

      return false;
    }

    #endregion

    #region event
    private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent) {
      if (SettingsItemId.Language == inEvent.settingItemId) {
        ShowStartEndTime();
      }
    }
    #endregion

    private void ShowStartEndTime() {
      // Local offset from UTC in hours at the current instant, for example 8 for UTC+8, applied to
      // both timestamps.
      double tempTimeZone = TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalHours;
      string tempTimeStr = "";
      if (PERMANENT_TIME <= data.openEndTime) {
        // if endless, only show start time 
        tempTimeStr = TimeUtility.GetDateTimeFromTimeStamp(data.openStartTime, tempTimeZone).ToString("yyyy/MM/dd HH:mm tt") + " - " + LanguageManager.Instance.GetTextValue("STRING_PublicSpaceShareUi_Permanently");
      } else {
        tempTimeStr = TimeUtility.GetDateTimeFromTimeStamp(data.openStartTime, tempTimeZone).ToString("yyyy/MM/dd HH:mm tt") + " - " + TimeUtility.GetDateTimeFromTimeStamp(data.openEndTime, tempTimeZone).ToString("yyyy/MM/dd HH:mm tt");
      }

      view.SetOpenAndEndTime(tempTimeStr);
    }
  }
}
