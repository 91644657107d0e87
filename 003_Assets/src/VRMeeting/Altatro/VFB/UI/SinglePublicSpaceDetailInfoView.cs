/*
 * Fills a detail panel for one public meeting space from a PublicMeetingRoomData record and keeps
 * it current while the panel is active. ShowDetailsByData stores the record in the data field and
 * sets the label, enter button and time text at once. It then starts separate asynchronous
 * requests for the org, building and space names, the cover and thumbnail images, the user's liked
 * state and the occupancy counts; each callback writes only its own widgets, so they can finish in
 * any order. Downloaded images are routed back to their RawImage targets through a dictionary
 * keyed by S3 key, and occupancy is fetched in two stages, capacity first and then the current
 * count. Update repeats the label, button and occupancy logic once a minute, and a language-change
 * event re-renders the localized texts.
 */
using CommonComponent;
using CommonComponent.Utils;
using RestSharp;
using TMPro;
using UnityEngine;
using VRMeeting.TimeUtils;
using VRMeeting.Menu.Filter;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Altatro.VFB.OMC;
using SmartLocalization;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.PublicMeetingRoom;
using System.Collections.Generic;
using VRMeeting.Altatro.VFB.UI;
using VRMeeting.Events.PDS;

namespace VRMeeting.Altatro.VFB.UI
{
    /// <summary>
    /// Many serialized references are used without null checks (topic, desc, orgName,
    /// thumbnailImages, the caption texts, coverImgCollider, ccuIsFullHintGo and others), so they
    /// must be assigned in the inspector. Only the loading overlay, the buttons, the overlay root
    /// and coverImage in the fallback path are guarded.
    /// </summary>
    public class SinglePublicSpaceDetailInfoView : MonoBehaviour
    {
        /// <summary>
        /// Shown only while the liked-state request runs. If it is left unassigned,
        /// ShowLoadingOverlay and HideLoadingOverlay do nothing.
        /// </summary>
        [SerializeField] private GameObject loadingOverlayGo;

        [SerializeField] private TextMeshProUGUI topic;
        [SerializeField] private TextMeshProUGUI desc;
        [SerializeField] private TextMeshProUGUI startAndEndTimeText;

        // Org
        [SerializeField] private TextMeshProUGUI orgName;
        
        // Building
        [SerializeField] private TextMeshProUGUI buildingName;
        
        // Space
        [SerializeField] private TextMeshProUGUI spaceName;
        
        // Visited
        [SerializeField] private TextMeshProUGUI visitedNumText;
        
        // Public label
        [SerializeField] private TextMeshProUGUI publicLabelText;
        
        // Current CCU
        [SerializeField] private TextMeshProUGUI currentCcuText;

        /// <summary>
        /// Both strings are compared with the record's orgMeetingType in ShowDetailsByData to
        /// choose which building and space lookups run. Any other value only logs an error and
        /// leaves those names as they were.
        /// </summary>
        private readonly string CONTAINER = "container";
        private readonly string PERSISTENT = "persistent";
        /// <summary>
        /// Maps each S3 key requested for the current record to the RawImages that should receive
        /// its texture. The download callback looks the key up when the texture arrives, so an
        /// entry removed by Clear or replaced by a later registration changes where, or whether,
        /// that texture is applied.
        /// </summary>
        private Dictionary<string, UnityEngine.UI.RawImage[]> s3KeyVsRawImgs = new Dictionary<string, UnityEngine.UI.RawImage[]>();
        
        /// <summary>
        /// Records which menu opened the panel. It defaults to NONE, and only BULLETIN changes
        /// behaviour, by forcing the enter button on in SetEnterRoomBtnEnabled.
        /// </summary>
        private VFB.Events.PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI fromUi = VFB.Events.PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.NONE;

        /// <summary>
        /// ShowCurCcu toggles this with the same ratio test that picks the count colour, so the
        /// hint and the highlighted colour appear together.
        /// </summary>
        [SerializeField] private GameObject ccuIsFullHintGo;

        [SerializeField] private UnityEngine.UI.RawImage coverImage;
        /// <summary>
        /// Set inactive at the start of each ShowDetailsByData. It is activated when a texture
        /// arrives, either from the scene preview fallback or from any S3 download that still has
        /// its key mapped.
        /// </summary>
        [SerializeField] private GameObject coverImgCollider;
        /// <summary>
        /// Indices 0 through 3 are read directly in ShowDetailsByData, so this array needs at least
        /// four entries.
        /// </summary>
        [SerializeField] private UnityEngine.UI.RawImage[] thumbnailImages;

        [SerializeField] private InteractButton enterRoomBtn;
        [SerializeField] private InteractButton likeBtn;
        [SerializeField] private InteractButton unlikeBtn;
        [SerializeField] private InteractButton copylinkBtn;
        [SerializeField] private InteractButton settingsBtn;
        [SerializeField] private InteractButton closeBtn;
        [SerializeField] private InteractButton closeBtnForMobileViewer;

        [SerializeField] private TextMeshProUGUI publicTimeCaptionText;
        [SerializeField] private TextMeshProUGUI orgCaptionText;
        [SerializeField] private TextMeshProUGUI buildingCaptionText;
        [SerializeField] private TextMeshProUGUI spaceCaptionText;
        [SerializeField] private TextMeshProUGUI visitTimesCaptionText;
        [SerializeField] private TextMeshProUGUI currentCcuCaptionText;

        // Cover image overlay
        [SerializeField] private GameObject coverImgOverlayGo;
        /// <summary>
        /// Both cover paths give this the same texture as coverImage, so the overlay opened by
        /// ShowCoverImgOverlay shows the current cover.
        /// </summary>
        [SerializeField] private UnityEngine.UI.RawImage coverImgOverlay;

        /// <summary>
        /// Null until the first ShowDetailsByData; Update and both CCU methods return early while
        /// it is null. Callbacks read this field when they run, not when they were started, so a
        /// callback that finishes after a newer record was shown reads the newer record's values.
        /// </summary>
        private VRMeeting.Altatro.PublicMeetingRoom.PublicMeetingRoomData data;

        /// <summary>
        /// An openEndTime at or above this value makes ShowStartEndTime show only the start time
        /// with the "Access Starts" caption, instead of a start-end range with the "Access Period"
        /// caption.
        /// </summary>
        private const long PERMANENT_TIME = 9999999999;

        /// <summary>
        /// The normal colour is used below the threshold, when the maximum is 0 or unknown, and
        /// when the current count could not be fetched. The filling-up colour is used only at or
        /// above curCcuFillingUpRatio.
        /// </summary>
        private readonly UnityEngine.Color curCcuNormalColor = new Color(0.7109375f, 0.76171875f, 0.8359375f);
        private readonly UnityEngine.Color curCcuFillingUpColor = new Color(1.0f, 0.51953125f, 0.34375f);

        /// <summary>
        /// Compared with current / max computed in float. For example, 17 of 20 gives 0.85 and
        /// switches to the filling-up style, while 16 of 20 gives 0.8 and stays normal.
        /// </summary>
        private const float curCcuFillingUpRatio = 0.85f; // 85%

        /// <summary>
        /// The subscription is paired with the removal in OnDisable, so language changes are
        /// handled only while the panel is active. The copy-link button is shown only when VRSystem
        /// reports non-VR mode, and this is checked again on every enable.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            copylinkBtn.gameObject.SetActive(VRSystem.instance.IsNonVRMode);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        /// <summary>
        /// ShowDetailsByData calls this just before the liked-state request, and both outcomes of
        /// that request call HideLoadingOverlay. The overlay therefore covers only that request and
        /// does not wait for the name, image or CCU lookups.
        /// </summary>
        public void ShowLoadingOverlay()
        {
            Debug.Log("[SinglePublicSpaceDetailInfoView][ShowLoadingOverlay][Enter]");

            if (null != loadingOverlayGo)
            {
                loadingOverlayGo.gameObject.SetActive(true);
            }

            Debug.Log("[SinglePublicSpaceDetailInfoView][ShowLoadingOverlay][Leave]");
        }

        public void HideLoadingOverlay()
        {
            Debug.Log("[SinglePublicSpaceDetailInfoView][HideLoadingOverlay][Enter]");

            if (null != loadingOverlayGo)
            {
                loadingOverlayGo.gameObject.SetActive(false);
            }

            Debug.Log("[SinglePublicSpaceDetailInfoView][HideLoadingOverlay][Leave]");
        }

        /// <summary>
        /// This only stores the value. It takes effect the next time SetEnterRoomBtnEnabled runs,
        /// from ShowDetailsByData or from the periodic check in Update, so call it before
        /// ShowDetailsByData if it must apply on first display.
        /// </summary>
        public void SetFromUi(VFB.Events.PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI fromUi)
        {
            Debug.Log("[SinglePublicSpaceDetailInfoView][SetFromUi][Enter] fromUi : " + fromUi.ToString());

            this.fromUi = fromUi;
        }

        /// <summary>
        /// The synchronous part sets the buttons, label, texts, visit count and time range, and
        /// clears the image map. The remaining work is requests whose callbacks fill the widgets
        /// later. Calling it again for another record reuses the same widgets, and a field whose
        /// callback has not yet returned keeps the previous record's value until it does.
        /// </summary>
        public void ShowDetailsByData(VRMeeting.Altatro.PublicMeetingRoom.PublicMeetingRoomData inData)
        {
            Debug.Log("[SinglePublicSpaceDetailInfoView][ShowDetailsByData][Enter]");

            // This must be assigned first, because every later step and every callback reads the
            // field rather than the parameter.
            data = inData;

            // In the signed-in user's own personal office the settings button replaces the close
            // button; anywhere else only the close button shows. The mobile-viewer close button is
            // hidden in both cases.
            if (IsInSelfPersonalOffice())
            {
                settingsBtn?.gameObject.SetActive(true);
                closeBtn?.gameObject.SetActive(false);
                closeBtnForMobileViewer?.gameObject.SetActive(false);
            }
            else
            {
                settingsBtn?.gameObject.SetActive(false);
                closeBtn?.gameObject.SetActive(true);
                closeBtnForMobileViewer?.gameObject.SetActive(false);
            }

            // The room counts as open once the current timestamp reaches openStartTime. For
            // example, if now is 1000 and the start is 1500, the label reads "coming soon" and
            // entry is disabled; at 1500 or later it reads "public" and entry is enabled. The
            // BULLETIN case in SetEnterRoomBtnEnabled can override the disable.
            if (TimeUtility.GetCurTimeStamp() < data.openStartTime)
            {
                SetLabelToComingSoon();
                SetEnterRoomBtnEnabled(false);
            }
            else
            {
                SetLabelToPublic();
                SetEnterRoomBtnEnabled(true);
            }

            topic.text = data.topic;
            desc.text = data.desc;

            ShowStartEndTime();

            // An empty orgId clears the name without a request. Otherwise the name arrives in
            // OnGetOrgInfoComplete, and until then the previous text stays.
            if (string.IsNullOrEmpty(data.orgId))
            {
                orgName.text = "";
            }
            else
            {
                VRMeetingVFBOMCManager.Instance.GetOrgInfo(data.orgId, OnGetOrgInfoComplete, OnGetOrgInfoFailed);
            }

            // A container record is itself a building, so its room token is used for the building
            // lookup and the space shows "-". A persistent record is a space, so the building
            // comes from belongToContainer and the space from its own token. The last argument
            // passed as true to both lookups applies equally in these calls.
            if (CONTAINER == inData.orgMeetingType)
            {
                spaceName.text = "-";

                VRMeetingVFBOMCManager.Instance.GetBuildingInfo(data.roomToken, OnGetBuildingInfoComplete, OnGetBuildingInfoFailed, true);
            }
            else if (PERSISTENT == inData.orgMeetingType)
            {
                VRMeetingVFBOMCManager.Instance.GetBuildingInfo(data.belongToContainer, OnGetBuildingInfoComplete, OnGetBuildingInfoFailed, true);
                VRMeetingVFBOMCManager.Instance.GetSpaceInfo(data.roomToken, OnGetSpaceInfoComplete, OnGetSpaceInfoFailed, true);
            }
            else
            {
                Debug.LogError("[SinglePublicSpaceDetailInfoView][ShowDetailsByData] unknown org meeting type : " + inData.orgMeetingType);
            }

            // Shown as a plain integer, with no localization or grouping.
            visitedNumText.text = data.visited.ToString();
            // Clearing before registering this record's keys means a download still in flight for
            // the previous record is ignored on arrival, unless the new record registers the same
            // key.
            s3KeyVsRawImgs.Clear();

            // Kept hidden until one of the image paths below delivers a texture.
            coverImgCollider.SetActive(false);

            if (string.IsNullOrEmpty(data.coverImgS3Key))
            {
                // The cover image S3 key didn't exist, try to use its meeting room's image instead.

                Debug.Log("[SinglePublicSpaceDetailInfoView][ShowDetailsByData] There is no S3 key for public space cover image, try to use meeting room's image instead");

                // With no cover key, the room's meeting data is fetched by room token first,
                // because the preview image is looked up by scene name. If the data still cannot
                // be found after the fetch, only an error is logged and the cover keeps its
                // previous texture.
                VRMeetingViverseForBusinessManager.Instance.RetrieveOrgMeetingTypeByRoomToken(data.roomToken,
                                                                                              delegate ()
                                                                                              {
                                                                                                  Debug.Log("[SinglePublicSpaceDetailInfoView][ShowDetailsByData] Got org meeting room data complete");

                                                                                                  VRMeeting.Data.OrgMeetingAndTypeModel tempOrgMeetingRoomData = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(data.roomToken);

                                                                                                  if (null != tempOrgMeetingRoomData)
                                                                                                  {
                                                                                                      string tempMeetingRoomSceneName = tempOrgMeetingRoomData.customScene;

                                                                                                      // A non-negative ugcSceneId replaces the custom
                                                                                                      // scene name with its digits. For example, an id of
                                                                                                      // 42 looks up "42", while -1 keeps customScene.
                                                                                                      if (tempOrgMeetingRoomData.ugcSceneId >= 0)
                                                                                                      {
                                                                                                          tempMeetingRoomSceneName = tempOrgMeetingRoomData.ugcSceneId.ToString();
                                                                                                      }

                                                                                                      VRMeetingSceneImgManager.Instance.GetPreviewImgByCustomSceneOrUgcId(tempMeetingRoomSceneName,
                                                                                                                                                                          delegate (Texture2D inTex, string inSceneName)
                                                                                                                                                                          {
                                                                                                                                                                              Debug.Log("[SinglePublicSpaceDetailInfoView][ShowDetailsByData] Download org meeting room image complete");

                                                                                                                                                                              // Only coverImage is null-checked here.
                                                                                                                                                                              // coverImgOverlay and coverImgCollider are used
                                                                                                                                                                              // directly once coverImage exists.
                                                                                                                                                                              if (null != coverImage)
                                                                                                                                                                              {
                                                                                                                                                                                  coverImage.texture = inTex;
                                                                                                                                                                                  coverImgOverlay.texture = inTex;

                                                                                                                                                                                  coverImgCollider.SetActive(true);
                                                                                                                                                                              }
                                                                                                                                                                          });
                                                                                                  }
                                                                                                  else
                                                                                                  {
                                                                                                      Debug.LogError("[SinglePublicSpaceDetailInfoView][ShowDetailsByData] tempOrgMeetingRoomData is null");
                                                                                                  }
                                                                                              });
            }
            else
            {
                // Cover and overlay share one dictionary entry, so a single download sets both
                // images.
                LoadImageByS3Key(data.coverImgS3Key, new[] { coverImage, coverImgOverlay });
            }
            
            // Each thumbnail gets its own entry. An empty key skips the request, so that RawImage
            // keeps whatever texture it showed before.
            LoadImageByS3Key(data.thumbnailImg0S3Key, new[] { thumbnailImages[0] });
            LoadImageByS3Key(data.thumbnailImg1S3Key, new[] { thumbnailImages[1] });
            LoadImageByS3Key(data.thumbnailImg2S3Key, new[] { thumbnailImages[2] });
            LoadImageByS3Key(data.thumbnailImg3S3Key, new[] { thumbnailImages[3] });

            ShowLoadingOverlay();

            // A new helper object is created for this one request. Its success callback switches
            // the like buttons and its error callback leaves them as they were; both hide the
            // loading overlay.
            var tempVrMeetingWebServiceHelperForPublicSpace = new VrMeetingWebServiceHelperForPublicSpace();

            tempVrMeetingWebServiceHelperForPublicSpace.RetrieveUserLikedPublicSpaceRequest((string inStr) =>
                                                                                            {
                                                                                                Debug.Log("[SinglePublicSpaceDetailInfoView][ShowDetailsByData] RetrieveUserLikedPublicSpaceRequest complete");

                                                                                                // The match is a plain substring search over the raw
                                                                                                // response text, without parsing it. A null or empty
                                                                                                // response is treated as "not liked".
                                                                                                if (!string.IsNullOrEmpty(inStr) && inStr.Contains(data.roomToken))
                                                                                                {
                                                                                                    Debug.Log("[SinglePublicSpaceDetailInfoView][ShowDetailsByData] User like this room");

                                                                                                    SwitchToUnlikeBtn();
                                                                                                }
                                                                                                else
                                                                                                {
                                                                                                    Debug.Log("[SinglePublicSpaceDetailInfoView][ShowDetailsByData] User didn't like this room");

                                                                                                    SwitchToLikeBtn();
                                                                                                }

                                                                                                HideLoadingOverlay();
                                                                                            },
                                                                                            (string inErr) =>
                                                                                            {
                                                                                                Debug.LogError("[SinglePublicSpaceDetailInfoView][ShowDetailsByData] RetrieveUserLikedPublicSpaceRequest err : " + inErr);

                                                                                                HideLoadingOverlay();
                                                                                            });

            // Started last, independently of the liked-state request. It updates only the CCU text
            // and the full hint.
            RetrieveThenShowCurCcu();

            Debug.Log("[SinglePublicSpaceDetailInfoView][ShowDetailsByData][Leave]");
        }

        /// <summary>
        /// A null result clears the name. A non-null result is read through inData.info without
        /// further checks, so the info object is expected to be present.
        /// </summary>
        private void OnGetOrgInfoComplete(VFB.OMC.VfbOrgInfo inData)
        {
            Debug.Log("[SinglePublicSpaceDetailInfoView][OnGetOrgInfoComplete][Enter]");

            if (null == inData)
            {
                Debug.LogError("[SinglePublicSpaceDetailInfoView][OnGetOrgInfoComplete][Leave] inData is null");

                orgName.text = "";
                return;
            }

            orgName.text = inData.info.name;

            Debug.Log("[SinglePublicSpaceDetailInfoView][OnGetOrgInfoComplete][Leave]");
        }

        /// <summary>
        /// A failure clears the org name, so no stale name stays after an error.
        /// </summary>
        private void OnGetOrgInfoFailed(VFB.OMC.ErrorResponse inErr)
        {
            Debug.LogError("[SinglePublicSpaceDetailInfoView][OnGetOrgInfoFailed] inErr : " + inErr.Msg);

            orgName.text = "";
        }

        /// <summary>
        /// A null result leaves the building name unchanged, while a failure in
        /// OnGetBuildingInfoFailed sets "-". The two outcomes therefore display differently.
        /// </summary>
        private void OnGetBuildingInfoComplete(VRMeeting.Altatro.VFB.OMC.VfbBuildingInfo inVfbUserInfos)
        {
            Debug.Log("[SinglePublicSpaceDetailInfoView][OnGetBuildingInfoComplete][Enter]");

            if (null == inVfbUserInfos)
            {
                Debug.LogError("[SinglePublicSpaceDetailInfoView][OnGetBuildingInfoComplete][Leave] inVfbUserInfos is null");

                return;
            }
            
            buildingName.text = inVfbUserInfos.building_info.name;

            Debug.Log("[SinglePublicSpaceDetailInfoView][OnGetBuildingInfoComplete][Leave]");
        }

        private void OnGetBuildingInfoFailed(VFB.OMC.ErrorResponse inErr)
        {
            Debug.LogError("[SinglePublicSpaceDetailInfoView][OnGetBuildingInfoFailed][Enter] Err : " + inErr.Msg);

            buildingName.text = "-";

            Debug.Log("[SinglePublicSpaceDetailInfoView][OnGetBuildingInfoFailed][Leave]");
        }

        /// <summary>
        /// A null result or a failure (OnGetSpaceInfoFailed only logs) leaves spaceName unchanged.
        /// A container record keeps the "-" set earlier, and a persistent record keeps whatever
        /// text was there before.
        /// </summary>
        private void OnGetSpaceInfoComplete(VFB.OMC.VfbSpaceInfo inVfbUserInfos)
        {
            Debug.Log("[SinglePublicSpaceDetailInfoView][OnGetSpaceInfoComplete][Enter]");

            if (null == inVfbUserInfos)
            {
                Debug.LogError("[SinglePublicSpaceDetailInfoView][OnGetSpaceInfoComplete][Leave] vfbOrgInfos is null");

                return;
            }

            spaceName.text = inVfbUserInfos.space.name;

            Debug.Log("[SinglePublicSpaceDetailInfoView][OnGetSpaceInfoComplete][Leave]");
        }

        private void OnGetSpaceInfoFailed(VFB.OMC.ErrorResponse inErr)
        {
            Debug.LogError("[SinglePublicSpaceDetailInfoView][OnGetSpaceInfoFailed] Err : " + inErr.Msg);
        }

        /// <summary>
        /// Handles the response of the S3-key lookup. The raw string is parsed as UrlsData, and the
        /// first URL is downloaded as a texture and applied to every RawImage still mapped to
        /// inS3Key.
        /// </summary>
        private void OnRetrieveImageUrlByS3KeyComplete(string inStr, string inS3Key)
        {
            Debug.Log("[SinglePublicSpaceDetailInfoView][OnRetrieveImageUrlByS3KeyComplete][Enter]");

            VRMeeting.Data.UrlsData tempUrlsData = null;

            // A parse failure is caught and logged, leaving tempUrlsData null, so the check below
            // skips the download instead of throwing.
            try
            {
                tempUrlsData = JsonUtility.FromJson<VRMeeting.Data.UrlsData>(inStr);
            }
            catch (System.Exception e)
            {
                Debug.LogError("[SinglePublicSpaceDetailInfoView][OnRetrieveImageUrlByS3KeyComplete] Exception : " + e.Message + ", raw data : " + inStr);
            }


            // Only the first entry of Urls is used; any further URLs in the response are ignored.
            // An empty array or a missing field results in no download.
            if (null != tempUrlsData && null != tempUrlsData.Urls && tempUrlsData.Urls.Length > 0)
            {
                // Slashes in the returned key become underscores before the key is passed as the
                // final argument of DownloadFromUrl. For example, "a/b/c.png" becomes "a_b_c.png".
                string tempImgFileName = tempUrlsData.Urls[0].Key.Replace("/", "_");

                var tempVrMeetingWebServiceHelper = new VrMeetingWebServiceHelper();
                tempVrMeetingWebServiceHelper.DownloadFromUrl(tempUrlsData.Urls[0].Url,
                                                              delegate (Texture2D inTexture, string inLandingPath)
                                                              {
                                                                  // The key is checked when the texture arrives, not
                                                                  // when the request started. A map cleared by a newer
                                                                  // ShowDetailsByData therefore drops this texture
                                                                  // unless the newer record registered the same key.
                                                                  if (s3KeyVsRawImgs.ContainsKey(inS3Key))
                                                                  {
                                                                      for (int i = 0; i < s3KeyVsRawImgs[inS3Key].Length; ++i)
                                                                      {
                                                                          s3KeyVsRawImgs[inS3Key][i].texture = inTexture;
                                                                      }

                                                                      // Activated on any successful mapped download,
                                                                      // whether it is the cover or a thumbnail.
                                                                      coverImgCollider.SetActive(true);
                                                                  }
                                                              },
                                                              delegate (string inErr)
                                                              {
                                                                  Debug.LogError("[SinglePublicSpaceDetailInfoView][OnRetrieveImageUrlByS3KeyComplete] download failed : " + inErr);
                                                              },
                                                              tempImgFileName);
            }

            Debug.Log("[SinglePublicSpaceDetailInfoView][OnRetrieveImageUrlByS3KeyComplete][Leave]");
        }

        /// <summary>
        /// Only logs. The target images keep their current textures.
        /// </summary>
        private void OnRetrieveImageUrlByS3KeyFailed(string inErr)
        {
            Debug.LogError("[SinglePublicSpaceDetailInfoView][OnRetrieveImageUrlByS3KeyFailed] inErr : " + inErr);
        }

        /// <summary>
        /// Registers inImgs under inS3Key and requests a downloadable URL for that key. An empty
        /// key does nothing. If two calls use the same key, the later array replaces the earlier
        /// one, so when the response arrives only the later images receive the texture.
        /// </summary>
        private void LoadImageByS3Key(string inS3Key, UnityEngine.UI.RawImage[] inImgs)
        {
            Debug.Log("[SinglePublicSpaceDetailInfoView][LoadImageByS3Key][Enter]");

            if (!string.IsNullOrEmpty(inS3Key))
            {
                if (s3KeyVsRawImgs.ContainsKey(inS3Key))
                {
                    s3KeyVsRawImgs.Remove(inS3Key);
                }

                s3KeyVsRawImgs.Add(inS3Key, inImgs);

                VRMeeting.Data.RetrieveDeepLinkImageUrlByS3KeyInputData tempRetrieveDeepLinkUrlByS3KeyInputData = new VRMeeting.Data.RetrieveDeepLinkImageUrlByS3KeyInputData();
                tempRetrieveDeepLinkUrlByS3KeyInputData.s3Key = inS3Key;

                var tempVrMeetingWebServiceHelper = new VrMeetingWebServiceHelperForVfbOrgDeepLink();
                // The anonymous delegate captures inS3Key so the shared completion handler knows
                // which dictionary entry to fill; the response string itself is not used for that.
                tempVrMeetingWebServiceHelper.RetrieveDeepLinkImageUrlByS3KeyRequest(tempRetrieveDeepLinkUrlByS3KeyInputData,
                                                                                     delegate (string inStr)
                                                                                     {
                                                                                         OnRetrieveImageUrlByS3KeyComplete(inStr, inS3Key);
                                                                                     },
                                                                                     OnRetrieveImageUrlByS3KeyFailed);
            }

            Debug.Log("[SinglePublicSpaceDetailInfoView][LoadImageByS3Key][Leave]");
        }

        /// <summary>
        /// Exactly one of the two like buttons is visible after each switch. A missing button is
        /// skipped through the null-conditional, so the other is still updated.
        /// </summary>
        public void SwitchToLikeBtn()
        {
            Debug.Log("[SinglePublicSpaceDetailInfoView][SwitchToLikeBtn][Enter]");

            likeBtn?.gameObject.SetActive(true);
            unlikeBtn?.gameObject.SetActive(false);

            Debug.Log("[SinglePublicSpaceDetailInfoView][SwitchToLikeBtn][Leave]");
        }

        public void SwitchToUnlikeBtn()
        {
            Debug.Log("[SinglePublicSpaceDetailInfoView][SwitchToUnlikeBtn][Enter]");

            unlikeBtn?.gameObject.SetActive(true);
            likeBtn?.gameObject.SetActive(false);

            Debug.Log("[SinglePublicSpaceDetailInfoView][SwitchToUnlikeBtn][Leave]");
        }

        /// <summary>
        /// Returns whatever is currently displayed. Before the org callback finishes this may be
        /// empty or the previous record's name, and it is empty after a failure.
        /// </summary>
        public string GetOrgName()
        {
            return orgName.text;
        }

        /// <summary>
        /// Returns the displayed text, which is "-" for container records, may be an earlier
        /// record's name for persistent records, and is unchanged when the space lookup fails.
        /// </summary>
        public string GetSpaceName()
        {
            return spaceName.text;
        }

        /// <summary>
        /// All three conditions must hold: the current room is flagged as a personal office, its
        /// customScene equals the join manager's personal-office scene, and its creator is the
        /// signed-in account. Missing session or room data counts as not in the office.
        /// </summary>
        private bool IsInSelfPersonalOffice()
        {
            if (null != VRMeetingDataManager.instance.SessionData
                && null != VRMeetingDataManager.instance.SessionData.CurrentFileRoomData)
            {
                return VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonalOffice
                       && ManagerComponent<VRMeetingJoinRoomManager>.Instance.PersonalOfficeCustomScene == VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.customScene
                       && SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator);
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Renders the time range and refreshes the four field captions through LanguageManager.
        /// Because of this it is also called on a language change, not only when a record is shown.
        /// </summary>
        private void ShowStartEndTime()
        {
            // The local UTC offset is taken in hours, using the current instant so daylight saving
            // is included. For example, UTC+8 gives 8.0 and a half-hour zone such as UTC+5:30
            // gives 5.5.
            double tempTimeZoneOffset = System.TimeZoneInfo.Local.GetUtcOffset(System.DateTime.UtcNow).TotalHours;

            string tempContent = "";
            if (data.openEndTime >= PERMANENT_TIME)
            {
                // The format pairs a 24-hour HH with the tt AM/PM designator, so 14:30 appears as
                // "14:30 PM". Both ends of a range use the same format and offset.
                tempContent = TimeUtility.GetDateTimeFromTimeStamp(data.openStartTime, tempTimeZoneOffset).ToString("yyyy/MM/dd HH:mm tt");

                publicTimeCaptionText.text = LanguageManager.Instance.GetTextValue("STRING_PublicSpace_Access_Starts");
            }
            else
            {
                tempContent = TimeUtility.GetDateTimeFromTimeStamp(data.openStartTime, tempTimeZoneOffset).ToString("yyyy/MM/dd HH:mm tt")
                              + " - "
                              + TimeUtility.GetDateTimeFromTimeStamp(data.openEndTime, tempTimeZoneOffset).ToString("yyyy/MM/dd HH:mm tt");

                publicTimeCaptionText.text = LanguageManager.Instance.GetTextValue("STRING_PublicSpace_Access_Period");
            }

            startAndEndTimeText.text = tempContent;

            orgCaptionText.text = LanguageManager.Instance.GetTextValue("STRING_UserProfileMenu_Org_Title");

            buildingCaptionText.text = LanguageManager.Instance.GetTextValue("STRING_VFB_Common_Building");

            spaceCaptionText.text = LanguageManager.Instance.GetTextValue("STRING_SessionUi_Space");

            visitTimesCaptionText.text = LanguageManager.Instance.GetTextValue("STRING_PublicSpaceListUi_Filter_Visits");
        }

        /// <summary>
        /// Only the Language setting is handled. The localized time captions and the public label
        /// are re-rendered, while the enter button is left alone because its state depends on time,
        /// not language.
        /// </summary>
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            if (inEvent.settingItemId == SettingsItemId.Language)
            {
                ShowStartEndTime();

                // This repeats the start-time test from ShowDetailsByData, so the label is re-read
                // in the new language in whichever state applies now.
                if (TimeUtility.GetCurTimeStamp() < data.openStartTime)
                {
                    SetLabelToComingSoon();
                }
                else
                {
                    SetLabelToPublic();
                }
            }
        }


        /// <summary>
        /// The requested state is applied first. For a panel opened from BULLETIN it is then forced
        /// to enabled, so a room that has not started yet can still be entered from there.
        /// </summary>
        private void SetEnterRoomBtnEnabled(bool inEnable)
        {
            enterRoomBtn?.SetBtnEnable(inEnable);

            if (fromUi == VFB.Events.PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.BULLETIN)
            {
                enterRoomBtn?.SetBtnEnable(true);
            }
        }
        
        private void SetLabelToPublic()
        {
            publicLabelText.text = LanguageManager.Instance.GetTextValue("STRING_PublicSpace_Detailed_Ui_Label_Public");
        }

        private void SetLabelToComingSoon()
        {
            publicLabelText.text = LanguageManager.Instance.GetTextValue("STRING_PublicSpace_Detailed_Ui_Label_PublicSoon");
        }

        /// <summary>
        /// Toggles the enlarged cover overlay. Its image already has the cover texture from
        /// ShowDetailsByData, so showing it needs no reload.
        /// </summary>
        public void ShowCoverImgOverlay(bool inShow)
        {
            Debug.Log("[SinglePublicSpaceDetailInfoView][ShowCoverImgOverlay][Enter] inShow : " + inShow);

            if (null != coverImgOverlayGo)
            {
                coverImgOverlayGo.SetActive(inShow);
            }

            Debug.Log("[SinglePublicSpaceDetailInfoView][ShowCoverImgOverlay][Leave]");
        }

        /// <summary>
        /// Shows inCurCcu as text and picks its colour and the full hint from the ratio to
        /// inMaxCcu. A maximum of 0 or less, which means capacity could not be fetched, always
        /// gives the normal style without dividing.
        /// </summary>
        private void ShowCurCcu(int inCurCcu, int inMaxCcu)
        {
            Debug.Log("[SinglePublicSpaceDetailInfoView][ShowCurCcu][Enter] inCurCcu : " + inCurCcu + ", inMaxCcu : " + inMaxCcu);

            currentCcuText.text = inCurCcu.ToString();

            if (inMaxCcu > 0)
            {
                // The cast to float keeps the fraction. Integer division would make 17 / 20 equal
                // 0 and never reach the threshold. For example, 18 of 20 gives 0.9, so the
                // filling-up colour and hint appear.
                if (((float)inCurCcu / inMaxCcu) >= curCcuFillingUpRatio)
                {
                    // If the current ccu is almost full (Default : 85% or greater), 
                    // we'd like to make the current ccu text appear filling up style.

                    currentCcuText.color = curCcuFillingUpColor;

                    // The CCU is full, show a hint "CCU Full" to user
                    ccuIsFullHintGo.SetActive(true);
                }
                else
                {
                    currentCcuText.color = curCcuNormalColor;

                    ccuIsFullHintGo.SetActive(false);
                }
            }
            else
            {
                currentCcuText.color = curCcuNormalColor;

                ccuIsFullHintGo.SetActive(false);
            }

            Debug.Log("[SinglePublicSpaceDetailInfoView][ShowCurCcu][Leave]");
        }

        /// <summary>
        /// Runs in two stages: RetrieveBasicInfoThenGetCcu supplies the capacity, and only then is
        /// the current count requested. The count comes from the building endpoint for containers
        /// and from the space endpoint otherwise. A null count or a failure shows "-" in the normal
        /// colour.
        /// </summary>
        private void RetrieveThenShowCurCcu()
        {
            Debug.Log("[SinglePublicSpaceDetailInfoView][RetrieveThenShowCurCcu][Enter]");

            if (null == data)
            {
                Debug.LogError("[SinglePublicSpaceDetailInfoView][RetrieveThenShowCurCcu][Leave] data is null");

                return;
            }


            RetrieveBasicInfoThenGetCcu((int inMaxCcu) =>
                                        {
                                            // Retrieve basic info (to get CCU) complete, then retrieve current ccu

                                            if (VRMeetingViverseForBusinessManager.Instance.IsMeetingOrgTypeContainer(data.roomToken))
                                            {
                                                // The container check runs inside the capacity
                                                // callback, after RetrieveOrgMeetingTypeByRoomToken
                                                // has completed. By then the type lookup for this
                                                // room token has been fetched.
                                                VRMeetingVFBOMCManager.Instance.GetBuildingCurrentCCU(data.roomToken,
                                                                                                      (VFB.OMC.BuildingCurrentCCUResponse inBuildingCcuData) =>
                                                                                                      {
                                                                                                          if (null != inBuildingCcuData)
                                                                                                          {
                                                                                                              ShowCurCcu(inBuildingCcuData.current_ccu, inMaxCcu);
                                                                                                          }
                                                                                                          else
                                                                                                          {
                                                                                                              // A null response shows "-" instead of a number, but
                                                                                                              // the full hint is not touched here, so it keeps its
                                                                                                              // previous state.
                                                                                                              currentCcuText.color = curCcuNormalColor;
                                                                                                              currentCcuText.text = "-";
                                                                                                          }
                                                                                                      },
                                                                                                      (ErrorResponse inErr) =>
                                                                                                      {
                                                                                                          Debug.LogError("[SinglePublicSpaceDetailInfoView][RetrieveThenShowCurCcu] Retrieve CCU data failed : " + inErr.Msg);

                                                                                                          currentCcuText.color = curCcuNormalColor;
                                                                                                          currentCcuText.text = "-";
                                                                                                      },
                                                                                                      true);
                                            }
                                            else
                                            {
                                                // Non-container rooms are treated as spaces and use
                                                // the space endpoint. The capacity from the previous
                                                // stage is the space's photon_ccu value.
                                                VRMeetingVFBOMCManager.Instance.GetSpaceCurrentCCU(data.roomToken,
                                                                                                   (VFB.OMC.SpaceCurrentCCUResponse inSpaceCcuData) =>
                                                                                                   {
                                                                                                       if (null != inSpaceCcuData)
                                                                                                       {
                                                                                                           ShowCurCcu(inSpaceCcuData.current_ccu, inMaxCcu);
                                                                                                       }
                                                                                                       else
                                                                                                       {
                                                                                                           currentCcuText.color = curCcuNormalColor;
                                                                                                           currentCcuText.text = "-";
                                                                                                       }
                                                                                                   },
                                                                                                   (ErrorResponse inErr) =>
                                                                                                   {
                                                                                                       Debug.LogError("[SinglePublicSpaceDetailInfoView][RetrieveThenShowCurCcu] Retrieve CCU data failed : " + inErr.Msg);

                                                                                                       currentCcuText.color = curCcuNormalColor;
                                                                                                       currentCcuText.text = "-";
                                                                                                   },
                                                                                                   true);
                                            }
                                        });

            Debug.Log("[SinglePublicSpaceDetailInfoView][RetrieveThenShowCurCcu][Leave]");
        }

        /// <summary>
        /// Fetches the room's org meeting type first, then the capacity from the matching endpoint:
        /// building_info.building_ccu for containers and space.photon_ccu otherwise. inCb always
        /// receives a number, falling back to 0 on a null result or an error, and is not invoked at
        /// all when data is null.
        /// </summary>
        private void RetrieveBasicInfoThenGetCcu(System.Action<int> inCb)
        {
            Debug.Log("[SinglePublicSpaceDetailInfoView][RetrieveBasicInfoThenGetCcu][Enter]");

            if (null == data)
            {
                Debug.LogError("[SinglePublicSpaceDetailInfoView][RetrieveBasicInfoThenGetCcu][Leave] data is null");

                return;
            }

            VRMeetingViverseForBusinessManager.Instance.RetrieveOrgMeetingTypeByRoomToken(data.roomToken,
                                                                                          delegate ()
                                                                                          {
                                                                                              // The type check depends on the retrieval that just
                                                                                              // completed, which is why the branch sits inside
                                                                                              // this callback and not before the call.
                                                                                              if (VRMeetingViverseForBusinessManager.Instance.IsMeetingOrgTypeContainer(data.roomToken))
                                                                                              {
                                                                                                  VRMeetingVFBOMCManager.Instance.GetBuildingInfo(data.roomToken,
                                                                                                                                                  (VFB.OMC.VfbBuildingInfo inBuildingInfo) =>
                                                                                                                                                  {
                                                                                                                                                      // Stays 0 when the response is null, which
                                                                                                                                                      // ShowCurCcu treats as unknown capacity.
                                                                                                                                                      int tempMaxCcu = 0;

                                                                                                                                                      if (null != inBuildingInfo)
                                                                                                                                                      {
                                                                                                                                                          tempMaxCcu = inBuildingInfo.building_info.building_ccu;
                                                                                                                                                      }

                                                                                                                                                      Debug.Log("[SinglePublicSpaceDetailInfoView][RetrieveBasicInfoThenGetCcu] Got building max CCU : " + tempMaxCcu);

                                                                                                                                                      if (null != inCb)
                                                                                                                                                      {
                                                                                                                                                          inCb(tempMaxCcu);
                                                                                                                                                      }
                                                                                                                                                  },
                                                                                                                                                  (ErrorResponse inErr) =>
                                                                                                                                                  {
                                                                                                                                                      Debug.LogError("[SinglePublicSpaceDetailInfoView][RetrieveBasicInfoThenGetCcu] Retrieve building info failed, err : " + inErr.Msg);

                                                                                                                                                      if (null != inCb)
                                                                                                                                                      {
                                                                                                                                                          inCb(0);
                                                                                                                                                      }
                                                                                                                                                  },
                                                                                                                                                  true);
                                                                                              }
                                                                                              else
                                                                                              {
                                                                                                  VRMeetingVFBOMCManager.Instance.GetSpaceInfo(data.roomToken,
                                                                                                                                               (VFB.OMC.VfbSpaceInfo inSpaceInfo) =>
                                                                                                                                               {
                                                                                                                                                   int tempMaxCcu = 0;

                                                                                                                                                   if (null != inSpaceInfo)
                                                                                                                                                   {
                                                                                                                                                       tempMaxCcu = inSpaceInfo.space.photon_ccu;
                                                                                                                                                   }

                                                                                                                                                   Debug.Log("[SinglePublicSpaceDetailInfoView][RetrieveBasicInfoThenGetCcu] Got space max CCU : " + tempMaxCcu);

                                                                                                                                                   if (null != inCb)
                                                                                                                                                   {
                                                                                                                                                       inCb(tempMaxCcu);
                                                                                                                                                   }
                                                                                                                                               },
                                                                                                                                               (ErrorResponse inErr) =>
                                                                                                                                               {
                                                                                                                                                   Debug.LogError("[SinglePublicSpaceDetailInfoView][RetrieveBasicInfoThenGetCcu] Retrieve space info failed, err : " + inErr.Msg);

                                                                                                                                                   if (null != inCb)
                                                                                                                                                   {
                                                                                                                                                       inCb(0);
                                                                                                                                                   }
                                                                                                                                               },
                                                                                                                                               true);
                                                                                              }

                                                                                          });

            Debug.Log("[SinglePublicSpaceDetailInfoView][RetrieveBasicInfoThenGetCcu][Leave]");
        }

        /// <summary>
        /// Accumulates frame time for the periodic check in Update. It is not reset when a new
        /// record is shown, so the first check after ShowDetailsByData can come sooner than 60
        /// seconds.
        /// </summary>
        private float timer = 0;
        private const float CHECK_PUBLIC_LABEL_PERIOD = 60.0f;

        /// <summary>
        /// While a record is loaded, this re-evaluates the label and enter button against the
        /// current time once per period and re-fetches occupancy. As a result, a room whose start
        /// time passes while the panel is open switches to "public" within about a minute.
        /// </summary>
        private void Update()
        {
            // Update the public label periodically (Starts/Passed) 
            if (data == null)
            {
                return;
            }
            timer += Time.deltaTime;
            
            // The strict comparison fires only after more than 60 seconds of accumulated frame
            // time. Resetting to 0 below discards the overshoot, so the periods drift slightly
            // later than exact minutes.
            if (timer > CHECK_PUBLIC_LABEL_PERIOD)
            {
                Debug.Log("[SinglePublicSpaceDetailInfoView][Update] Update the public label periodically");
                
                if (TimeUtility.GetCurTimeStamp() < data.openStartTime)
                {
                    SetLabelToComingSoon();
                    SetEnterRoomBtnEnabled(false);
                }
                else
                {
                    SetLabelToPublic();
                    SetEnterRoomBtnEnabled(true);
                }
                // Each period starts a new two-stage CCU fetch, so the count and the full hint
                // follow the room's occupancy while the panel stays open.
                RetrieveThenShowCurCcu();
                timer = 0;
            }
        }
    }
}
