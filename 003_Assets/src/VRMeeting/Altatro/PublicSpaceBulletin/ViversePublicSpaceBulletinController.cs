/*
 * Drives a world-space bulletin board that describes the room behind one of several portals and
 * lets the user open an agenda or a detail panel. A host should call SetupAllPublicSpaceData and
 * SetupBulletinTag before SetupPortals, because SetupPortals calls SetupBulletin (directly or
 * after polling for portal data), and SetupBulletin checks those inputs. RefreshView then routes
 * to a display: a public-space card when the current room token is in the public room list, a
 * persistent-room card, or a dynamic-room card built from today's sessions, which are fetched from
 * a web service and fetched again after 900 seconds. nowPortalIndex is shared state: the room
 * token, space name, page dots and enter-room flow all read the portal at that index, and ShowPrev
 * and ShowNext change it. Most data arrives through callbacks, so labels and the view button fill
 * in after the initial reset.
 */
using System;
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using System.Collections.Generic;
using SmartLocalization;
using CommonComponent;

using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.PublicMeetingRoom;
using VRMeeting.Altatro.Bulletin;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Calendar;
using VRMeeting.TimeUtils;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Altatro.PublicSpaceBulletin
{
    public class ViversePublicSpaceBulletinController : MonoBehaviour
    {
        /// <summary>
        /// Sentinel end timestamp. When a room's end equals it, SetPublicSpaceTime prints only the
        /// start time and SetPublicSpaceDesc picks the open-ended text instead of the period text.
        /// </summary>
        private const long unlimitedTime = 9999999999L;

        /// <summary>
        /// Must be non-empty before SetupBulletin runs. An empty tag makes SetupBulletin log an
        /// error and treat the board as not ready, though it still calls RefreshView(true).
        /// </summary>
        private string bulletinUiTag = "";
        /// <summary>
        /// Pose applied to this object's local transform on every RefreshView. These defaults hold
        /// only until SetupTransform is called, which either copies a given transform or
        /// substitutes a fixed fallback pose.
        /// </summary>
        private Vector3 bulletinLocalPosition = Vector3.zero;
        private Quaternion bulletinLocalRotation = Quaternion.identity;
        private Vector3 bulletinLocalScale = Vector3.one;

        public string BulletinUiTag { get { return bulletinUiTag; } }



        /// <summary>
        /// Filled from the portal helper's data in SetupPortals. Each entry is one version of the
        /// room, and nowPortalIndex selects which one the bulletin shows.
        /// </summary>
        private List<AltatroSuperAppPortalModel> portals = new List<AltatroSuperAppPortalModel>();
        public List<AltatroSuperAppPortalModel> Portals { get { return portals; } }
        public int NowPortalIndex { get { return nowPortalIndex; } }

        /// <summary>
        /// Set by SetupAllPublicSpaceData. IsPublicSpace and GetPublicMeetingRooms scan its
        /// publicMeetingRooms array for entries whose roomToken matches the current portal's token.
        /// </summary>
        private PublicMeetingRoomsData allPublicMeetingRoomsData;
        /// <summary>
        /// The public room chosen by ShowPublicSpace. OnViewPublicSpaceDetail sends it in the
        /// detail event, and it stays null until a public space has been shown.
        /// </summary>
        private PublicMeetingRoomData thePublicMeetingRoomData;
        private AltatroOpenSuperAppPortalUiHelper portalHelper;

        /// <summary>
        /// Counts the one-second polls made by WaitForPortalData. SetupPortals resets it to zero
        /// before polling begins.
        /// </summary>
        private uint waitForPortalCount = 0;

        /// <summary>
        /// Index into portals, shared by GetRoomToken, GetSpaceName, GetBulletinVersionName, the
        /// page dots and the enter-room flow. Only ShowPrev and ShowNext change it.
        /// </summary>
        private int nowPortalIndex = 0;
        /// <summary>
        /// Today's sessions, parsed in OnRetrieveDynamicSessionSuccess. Set to null at the start of
        /// each RetrieveDynamicSession, so a new request never starts with an earlier fetch's
        /// sessions in place.
        /// </summary>
        private DynamicSessionDataArray dynamicSessionDataArray;

        private AltatroBulletinService bulletinService = new AltatroBulletinService();

        /// <summary>
        /// Page-dot objects created by SetupMultiVersionButton, one per portal. Both
        /// DisableMultiVersionBtn and SetupMultiVersionButton destroy and clear them before
        /// anything is rebuilt.
        /// </summary>
        private List<GameObject> listPageItem = new List<GameObject>();

        /// <summary>
        /// The single agenda instance opened by OnViewAgenda. ShowPrev and ShowNext reopen it for
        /// the new portal, and OnViewAgenda destroys any earlier one first.
        /// </summary>
        private AltatroBulletinAgendaController agendaController;
        /// <summary>
        /// Set to true once AddEvtToViewButton has registered a listener, so later calls and
        /// OnDestroy know to remove listeners from the button.
        /// </summary>
        private bool isViewButtonAddedEvent = false;

        // Refresh Space Data
        private List<IAltatroBulletingData> roomBulletins = new List<IAltatroBulletingData>();

        #region UI
        /// <summary>
        /// Each display method shows one of publicSpaceRoot and privateSpaceRoot and hides the
        /// other. SetupBulletin hides both until data arrives.
        /// </summary>
        [SerializeField] private GameObject publicSpaceRoot;
        [SerializeField] private GameObject privateSpaceRoot;

        [SerializeField] private TextMeshProUGUI textTitle;
        [SerializeField] private TextMeshProUGUI textToday;
        [SerializeField] private TextMeshProUGUI textViewBtn;

        /// <summary>
        /// Expected to carry an InteractButton. Its collider and enabled state are switched off
        /// whenever a new display starts, and only AddEvtToViewButton switches them back on.
        /// </summary>
        [SerializeField] private GameObject viewButton;
        /// <summary>
        /// Both arrow objects need children named Normal, Hover, Click, Disable and Collider. The
        /// enable and disable helpers look these up by name, and Transform.Find returns null for a
        /// missing child.
        /// </summary>
        [SerializeField] private GameObject prevButton;
        [SerializeField] private GameObject nextButton;
        [SerializeField] private GameObject pageNavi;
        /// <summary>
        /// Template cloned once per portal under pageNavi. Each clone needs Normal and Highlight
        /// children.
        /// </summary>
        [SerializeField] private GameObject pageItem;

        // Private space
        [SerializeField] private GameObject privateSpaceContent;
        [SerializeField] private GameObject privateSpaceEmpty;
        [SerializeField] private TextMeshProUGUI textPrivateSpaceEmptyTitle;
        [SerializeField] private TextMeshProUGUI textPrivateSpaceEmptyContent;
        [SerializeField] private TextMeshProUGUI textPrivateSpaceContentType;
        [SerializeField] private TextMeshProUGUI textPrivateSpaceContentTime;
        [SerializeField] private TextMeshProUGUI textPrivateSpaceContentTitle;
        [SerializeField] private TextMeshProUGUI textPrivateSpaceContentName;

        // Public Space
        [SerializeField] private GameObject publicSpaceTagIcon;
        [SerializeField] private RawImage publicSpacePhoto;
        [SerializeField] private TextMeshProUGUI publicSpaceRoom;
        [SerializeField] private TextMeshProUGUI publicSpaceTitle;
        [SerializeField] private TextMeshProUGUI publicSpaceDesc;
        [SerializeField] private TextMeshProUGUI publicSpaceTime;

        // Enter space
        [SerializeField] private GameObject enterSpaceDialog;
        /// <summary>
        /// Paired visuals for the dialog's don't-show-again toggle. OnEnterRoom resets them to the
        /// off state each time the dialog opens.
        /// </summary>
        [SerializeField] private GameObject enterSpaceDontShowAgainOn;
        [SerializeField] private GameObject enterSpaceDontShowAgainOff;

        [SerializeField] private TextMeshProUGUI enterSpaceDialogTitle;
        [SerializeField] private TextMeshProUGUI enterSpaceDialogContent;
        [SerializeField] private TextMeshProUGUI enterSpaceDialogDontShowAgain;
        [SerializeField] private TextMeshProUGUI enterSpaceDialogCancel;
        [SerializeField] private TextMeshProUGUI enterSpaceDialogEnter;
        #endregion

        #region UnityEvents
        /// <summary>
        /// Paired with OnDisable, so a disabled bulletin stops reacting to settings changes.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        /// <summary>
        /// Listeners are removed only if AddEvtToViewButton ever added one, as recorded by the flag
        /// it sets.
        /// </summary>
        private void OnDestroy()
        {
            if (isViewButtonAddedEvent)
            {
                viewButton.GetComponent<InteractButton>().OnPressedUpEvent.RemoveAllListeners();
            }
        }

        /// <summary>
        /// Only a language change is acted on. RefreshView(false) redraws the current display so
        /// localized labels use the new language, without fetching bulletin data again.
        /// </summary>
        private void OnPDSSettingsChangedEvent(VRMeeting.Events.PDS.PDSSettingsChangedEvent inEvent)
        {
            Debug.Log("[ViversePublicSpaceBulletinController]:[OnPDSSettingsChangedEvent]");

            if (inEvent != null && inEvent.settingItemId == SettingsItemId.Language)
            {
                // language changed

                RefreshView(false);
            }
        }
        #endregion

        #region Setup

        /// <summary>
        /// Stores the public room list that IsPublicSpace reads later. It is not validated here;
        /// SetupBulletin treats a null value as not ready.
        /// </summary>
        public void SetupAllPublicSpaceData(PublicMeetingRoomsData data)
        {
            Debug.Log("[ViversePublicSpaceBulletinController][SetupPublicSpaceData]");
            allPublicMeetingRoomsData = data;
        }

        /// <summary>
        /// Only stores the tag. SetupBulletin checks it for emptiness, and BulletinUiTag exposes
        /// it.
        /// </summary>
        public void SetupBulletinTag(string bulletinUiTag)
        {
            Debug.Log("[ViversePublicSpaceBulletinController][SetupBulletinTag] ui tag: " + bulletinUiTag);
            this.bulletinUiTag = bulletinUiTag;
        }

        /// <summary>
        /// Entry point that starts the bulletin. A null helper stops here and nothing is displayed.
        /// If the helper has no portal data yet, polling starts through WaitForPortalData, which
        /// calls this method again once data appears. Otherwise the portal list is taken from the
        /// helper and SetupBulletin runs, which checks the tag and public room data, so set those
        /// first.
        /// </summary>
        public void SetupPortals(AltatroOpenSuperAppPortalUiHelper portalHelper)
        {
            Debug.Log("[ViversePublicSpaceBulletinController][SetupPortals]");

            if(portalHelper == null)
            {
                Debug.LogError("[ViversePublicSpaceBulletinController][SetupPortals]: portal helper is null");
                return;
            }

            this.portalHelper = portalHelper;

            if (portalHelper.Data == null || portalHelper.Data.Count == 0)
            {
                Debug.Log("[ViversePublicSpaceBulletinController][SetupPortals]: portal helper data is null or empty, wait for portal data");
                waitForPortalCount = 0;
                StartCoroutine(WaitForPortalData());
            }
            else
            {
                portals = portalHelper.Data;
                SetupBulletin();

                Debug.Log("[ViversePublicSpaceBulletinController][SetupPortals]: room token: " + GetRoomToken());
            }
        }

        /// <summary>
        /// Polls once per second. Each run waits, increments waitForPortalCount and deactivates the
        /// GameObject once the count passes 10; otherwise it starts a fresh copy of itself or hands
        /// back to SetupPortals. Starting from zero, runs one to ten find no data and restart; the
        /// eleventh raises the count to 11 and gives up, about eleven seconds after setup.
        /// Deactivating the GameObject also stops the coroutines running on this behaviour.
        /// </summary>
        private System.Collections.IEnumerator WaitForPortalData()
        {
            Debug.Log("[ViversePublicSpaceBulletinController][WaitForPortalData]: bulletinUiTag: " + bulletinUiTag);

            yield return new WaitForSeconds(1.0f);

            waitForPortalCount++;
            if (waitForPortalCount > 10)
            {
                Debug.LogError("[ViversePublicSpaceBulletinController][WaitForPortalData]: wait for portal data timeout");
                gameObject.SetActive(false);
                yield break;
            }

            if (portalHelper.Data == null || portalHelper.Data.Count == 0)
            {
                Debug.Log("[ViversePublicSpaceBulletinController][WaitForPortalData]: wait for portal data");
                StartCoroutine(WaitForPortalData());
            }
            else
            {
                Debug.Log("[ViversePublicSpaceBulletinController][WaitForPortalData]: got portal data");
                SetupPortals(portalHelper);
            }
        }

        /// <summary>
        /// Captures the pose that RefreshView reapplies. A given transform has its local position,
        /// rotation and scale copied at this moment. With null, a fixed fallback is used: position
        /// (0, 1.575, 0.125), a 180 degree turn about Y and unit scale.
        /// </summary>
        public void SetupTransform(Transform trans)
        {
            if (trans != null)
            {
                Debug.Log("[ViversePublicSpaceBulletinController][SetTransform]");

                bulletinLocalPosition = trans.localPosition;
                bulletinLocalRotation = trans.localRotation;
                bulletinLocalScale = trans.localScale;
            }
            else
            {
                Debug.Log("[ViversePublicSpaceBulletinController][SetTransform]: transform is null");

                bulletinLocalPosition = new Vector3(0, 1.575f, 0.125f);
                bulletinLocalRotation = Quaternion.Euler(0, 180, 0);
                bulletinLocalScale = Vector3.one;
            }
        }

        /// <summary>
        /// Resets the board to a blank, non-interactive state, then works out how to get the room
        /// type. Missing tag, portals or public room data counts as not ready, but
        /// RefreshView(true) still runs. If GetRoomType finds a type, RefreshView runs at once. An
        /// empty type is treated as a guest: the meeting type is fetched by room token into
        /// tempRoomData first. Every branch ends in RefreshView(true), either directly or inside a
        /// callback.
        /// </summary>
        private void SetupBulletin()
        {
            publicSpaceRoot.SetActive(false);
            privateSpaceRoot.SetActive(false);

            viewButton.GetComponent<InteractButton>().SetColliderEnable(false);
            viewButton.GetComponent<InteractButton>().SetBtnEnable(false);
            // Blanking the title, date label and button text keeps text from a previous room from
            // showing while new data loads.
            textTitle.text = "";
            textToday.text = "";
            textViewBtn.text = "";

            enterSpaceDialog.SetActive(false);

            // Clears page dots left from a previous setup, so multi-version navigation starts
            // hidden.
            DisableMultiVersionBtn();

            // Prepare data
            bool bPrepareData = true;

            if (string.IsNullOrEmpty(bulletinUiTag))
            {
                Debug.LogError("[ViversePublicSpaceBulletinController][SetupBulletin]: need to setup bulletin tag first");
                bPrepareData = false;
            }

            if (portals == null)
            {
                Debug.LogError("[ViversePublicSpaceBulletinController][SetupBulletin]: need to setup portals first");
                bPrepareData = false;
            }

            if (allPublicMeetingRoomsData == null)
            {
                Debug.LogError("[ViversePublicSpaceBulletinController][SetupBulletin]: need to setup public meeting room data first");
                bPrepareData = false;
            }

            if (!bPrepareData)
            {
                Debug.LogError("[ViversePublicSpaceBulletinController][SetupBulletin]: not ready");
                RefreshView(true);
                return;
            }

            // Cleared before GetRoomType is asked, so its third fallback cannot answer from a
            // previous setup's fetched data.
            tempRoomData = null;
            if (string.IsNullOrEmpty(GetRoomType()))
            {
                // handle situation that user is guest

                Debug.Log("[ViversePublicSpaceBulletinController][SetupBulletin]: user is guest");

                string roomToken = GetRoomToken();
                if (!string.IsNullOrEmpty(roomToken))
                {
                    Debug.Log("[ViversePublicSpaceBulletinController][SetupBulletin]: try to retrieve room data");

                    // request web service to retrieve room data
                    RetrieveOrgMeetingTypeByRoomTokenInputData inData = new RetrieveOrgMeetingTypeByRoomTokenInputData();
                    inData.roomToken = roomToken;

                    // The success callback parses the JSON into tempRoomData. A parse exception is
                    // logged with the raw text and the view is refreshed anyway. GetRoomType may
                    // then come back empty, and SetRoomView deactivates the board for a non-public
                    // room unless the bulletin data supplies a type.
                    VrMeetingWebServiceHelperForCustomScene vWss = new VrMeetingWebServiceHelperForCustomScene();
                    vWss.RetrieveOrgMeetingTypeByRoomTokenRequest(
                        inData,

                        // Success callback
                        delegate (string inStr)
                        {
                            try
                            {
                                Debug.Log("[ViversePublicSpaceBulletinController][SetupBulletin]: retrive room data complete");
                                tempRoomData = JsonUtility.FromJson<OrgMeetingAndTypeModel>(inStr);
                                RefreshView(true);
                            }
                            catch (System.Exception e)
                            {
                                Debug.LogError("[ViversePublicSpaceBulletinController][SetupBulletin][Exception] e : " + e.Message + ", raw :  " + inStr);
                                RefreshView(true);
                            }
                        },

                        // Fail callback
                        delegate (string inErr)
                        {
                            Debug.LogError("[ViversePublicSpaceBulletinController][SetupBulletin]: fail to retrieve room data");
                            RefreshView(true);
                        });
                }
                else
                {
                    Debug.LogError("[ViversePublicSpaceBulletinController][SetupBulletin]: have no room token");
                    RefreshView(true);
                }
            }
            else
            {
                Debug.Log("[ViversePublicSpaceBulletinController][SetupBulletin]: user is member");
                RefreshView(true);
            }
        }

        /// <summary>
        /// Reapplies the stored pose and hides the enter dialog, then picks a display. A public
        /// space is shown whatever the flag says. Otherwise, true fetches the bulletin list again
        /// before SetRoomView, and false reuses roomBulletins as loaded; language changes and page
        /// switching rely on the false path.
        /// </summary>
        private void RefreshView(bool bRetriveBulletinData)
        {
            Debug.Log("[ViversePublicSpaceBulletinController][RefreshView]");

            transform.localPosition = bulletinLocalPosition;
            transform.localRotation = bulletinLocalRotation;
            transform.localScale = bulletinLocalScale;

            enterSpaceDialog.SetActive(false);

            if (IsPublicSpace())
            {
                Debug.Log("[ViversePublicSpaceBulletinController][RefreshView]: Public Space");
                ShowPublicSpace();
            }
            else if (bRetriveBulletinData)
            {
                Debug.Log("[ViversePublicSpaceBulletinController][RefreshView]: Retrive Bulletin Data");
                GetRoomBulletinData();
            }
            else
            {
                Debug.Log("[ViversePublicSpaceBulletinController][RefreshView]: Set Room View");
                SetRoomView();
            }
        }

        #endregion


        #region Room display
        // Public Space
        private void ShowPublicSpace()
        {
            // Shows the public card for the first matching room whose open window contains the
            // current local time, falling back to the first room after sorting. Example: of two
            // matching rooms, the first has closed and the second is open now, so the second is
            // shown with the Today label and tag icon. If neither were open, the first sorted room
            // would show with the Upcoming label and no icon. An empty match list switches to the
            // persistent-room display.
            Debug.Log("[ViversePublicSpaceBulletinController][ShowPublicSpace]");

            publicSpaceRoot.SetActive(true);
            privateSpaceRoot.SetActive(false);

            DisableMultiVersionBtn();

            // check space name
            textTitle.text = GetSpaceName();

            List<PublicMeetingRoomData> allPublicRooms = GetPublicMeetingRooms();
            if (allPublicRooms == null || allPublicRooms.Count == 0)
            {
                Debug.Log("[ViversePublicSpaceBulletinController][ShowPublicSpace]: No public meeting room");
                ShowPersistentRoom();
                return;
            }

            // sort public meeting rooms by starting time
            allPublicRooms.Sort(new ComparePublicMeetingByStartingTime());

            thePublicMeetingRoomData = null;

            // check public room clock is ok
            double iTimeZone = 0;
            // The local UTC offset in hours, passed to TimeUtility with each timestamp. For
            // example, 8 for UTC+8, -5 for UTC-5, and 5.5 for a half-hour zone such as UTC+5:30.
            iTimeZone = TimeZoneInfo.Local.GetUtcOffset(System.DateTime.UtcNow).TotalHours;
            foreach (PublicMeetingRoomData room in allPublicRooms)
            {
                // check open time
                System.DateTime start = TimeUtility.GetDateTimeFromTimeStamp(room.openStartTime, iTimeZone);
                System.DateTime end = TimeUtility.GetDateTimeFromTimeStamp(room.openEndTime, iTimeZone);
                // The window is half-open: a room whose end equals the current time no longer
                // counts as open.
                if (DateTime.Now >= start && DateTime.Now < end)
                {
                    thePublicMeetingRoomData = room;
                    break;
                }
            }

            if (thePublicMeetingRoomData != null)
            {
                textToday.text = LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Today");
                publicSpaceTagIcon.SetActive(true);
            }
            else
            {
                // rooms are not ongoing 
                // use first one
                thePublicMeetingRoomData = allPublicRooms[0];

                textToday.text = LanguageManager.Instance.GetTextValue("STRING_Dashboard_Upcoming");
                publicSpaceTagIcon.SetActive(false);
            }

            if (thePublicMeetingRoomData == null)
            {
                Debug.LogError("[ViversePublicSpaceBulletinController][ShowPublicSpace]: thePublicMeetingRoomData is null");
                return;
            }

            // The room label uses the persistent room-type string whichever public room was
            // chosen.
            publicSpaceRoom.text = LanguageManager.Instance.GetTextValue("STRING_Map_GridView_RoomType_Persistent");
            textViewBtn.text = LanguageManager.Instance.GetTextValue("STRING_PublicSpace_Bulletin_ViewDetail");
            publicSpaceTitle.text = thePublicMeetingRoomData.topic;

            // Photo, description and time are filled independently. The photo can arrive later
            // through web callbacks, after the text is already shown.
            SetPublicSpacePhoto(thePublicMeetingRoomData.coverImgS3Key);
            SetPublicSpaceDesc(thePublicMeetingRoomData.openStartTime, thePublicMeetingRoomData.openEndTime);
            SetPublicSpaceTime(thePublicMeetingRoomData.openStartTime, thePublicMeetingRoomData.openEndTime);

            Debug.Log("[ViversePublicSpaceBulletinController][ShowPublicSpace]: set view public space detail");
            AddEvtToViewButton(OnViewPublicSpaceDetail);
        }


        /// <summary>
        /// Loads the card image by one of two paths. With no stored key, the org meeting data is
        /// fetched by room token and a preview image is requested by scene identifier. With a key,
        /// the key is resolved to download URLs and the first URL is downloaded. Either way the
        /// photo object is activated only when a texture arrives. Failures are only logged, and any
        /// texture shown before stays in place.
        /// </summary>
        private void SetPublicSpacePhoto(string sPhoto)
        {
            string roomToken = GetRoomToken();

            if(string.IsNullOrEmpty(roomToken))
            {
                Debug.LogError("[ViversePublicSpaceBulletinController][SetPublicSpacePhoto]: roomToken is null or empty");
                return;
            }

            if (string.IsNullOrEmpty(sPhoto))
            {
                VRMeetingViverseForBusinessManager.Instance.RetrieveOrgMeetingTypeByRoomToken(roomToken,
                    delegate ()
                    {
                        Debug.Log("[ViversePublicSpaceBulletinController][SetPublicSpacePhoto] Got org meeting room data complete");
                        OrgMeetingAndTypeModel org = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(roomToken);
                        if (org != null)
                        {
                            string sceneNameOrUgcId = org.customScene;
                            // The UGC scene id is used as text when it is zero or more. For
                            // example, 42 requests the preview for "42", while -1 keeps the
                            // customScene name.
                            if (org.ugcSceneId >= 0)
                            {
                                sceneNameOrUgcId = org.ugcSceneId.ToString();
                            }
                            
                            VRMeetingSceneImgManager.Instance.GetPreviewImgByCustomSceneOrUgcId(sceneNameOrUgcId,
                                 delegate (Texture2D inTex, string inSceneName)
                                 {
                                     Debug.Log("[ViversePublicSpaceBulletinController][SetPublicSpacePhoto] Download org meeting room image complete");
                                     if (publicSpacePhoto != null)
                                     {
                                         publicSpacePhoto.texture = inTex;
                                         publicSpacePhoto.gameObject.SetActive(true);
                                     }
                                     else
                                     {
                                         Debug.LogError("[ViversePublicSpaceBulletinController][SetPublicSpacePhoto] publicSpacePhoto is null");
                                     }
                                 });
                        }
                        else
                        {
                            Debug.LogError("[ViversePublicSpaceBulletinController][SetPublicSpacePhoto] tempOrgMeetingRoomData is null");
                        }
                    });
            }
            else
            {
                Debug.Log("[ViversePublicSpaceBulletinController]:[SetPublicSpacePhoto]");

                RetrieveDeepLinkImageUrlByS3KeyInputData inData = new RetrieveDeepLinkImageUrlByS3KeyInputData();
                inData.s3Key = sPhoto;

                VrMeetingWebServiceHelperForVfbOrgDeepLink dwss = new VrMeetingWebServiceHelperForVfbOrgDeepLink();
                dwss.RetrieveDeepLinkImageUrlByS3KeyRequest(inData,
                    delegate (string inJson)
                    {
                        Debug.Log("[ViversePublicSpaceBulletinController][SetPublicSpacePhoto][OnRetrieveImageUrlByS3KeyComplete]");

                        UrlsData urlsData = null;
                        try
                        {
                            urlsData = JsonUtility.FromJson<UrlsData>(inJson);
                        }
                        catch (System.Exception e)
                        {
                            Debug.LogError("[ViversePublicSpaceBulletinController][SetPublicSpacePhoto][OnRetrieveImageUrlByS3KeyComplete] Exception : " + e.Message + ", raw data : " + inJson);
                        }

                        // A failed parse leaves urlsData null, so no download starts and nothing
                        // beyond the logged exception follows.
                        if (urlsData != null && urlsData.Urls != null && urlsData.Urls.Length > 0)
                        {
                            // Slashes in the returned key become underscores so the key works as a
                            // flat local save name. For example, covers/room/a.png becomes
                            // covers_room_a.png.
                            string landingPath = urlsData.Urls[0].Key.Replace("/", "_");

                            VrMeetingWebServiceHelper web = new VrMeetingWebServiceHelper();
                            web.DownloadFromUrl(
                                urlsData.Urls[0].Url,

                                // completed
                                delegate (Texture2D inTexture, string inLandingPath)
                                {
                                    if (publicSpacePhoto != null)
                                    {
                                        publicSpacePhoto.texture = inTexture;
                                        publicSpacePhoto.gameObject.SetActive(true);
                                    } 
                                    else
                                    {
                                        Debug.LogError("[ViversePublicSpaceBulletinController][SetPublicSpacePhoto][OnRetrieveImageUrlByS3KeyComplete] publicSpacePhoto is null");
                                    }
                                },

                                // failed
                                delegate (string inErr)
                                {
                                    Debug.LogError("[ViversePublicSpaceBulletinController][SetPublicSpacePhoto][OnRetrieveImageUrlByS3KeyComplete] download failed : " + inErr);
                                },

                                //save path
                                landingPath);
                        }
                    },
                    delegate (string inErr)
                    {
                        Debug.LogError("[ViversePublicSpaceBulletinController][SetPublicSpacePhoto][OnRetrieveImageUrlByS3KeyFailed] inErr : " + inErr);
                    });
            }
        }

        /// <summary>
        /// Overload that takes an organization id. It looks up the organization's info and writes
        /// its name into the description label. An empty id, a null response or a failed request
        /// each clear the label instead.
        /// </summary>
        private void SetPublicSpaceDesc(string sOrgId)
        {
            Debug.Log("[ViversePublicSpaceBulletinController]:[SetPublicSpaceDesc]");

            if(string.IsNullOrEmpty(sOrgId))
            {
                Debug.LogError("[ViversePublicSpaceBulletinController]:[SetPublicSpaceDesc]: sDesc is null or empty");
                publicSpaceDesc.text = "";
                return;
            }

            VRMeetingVFBOMCManager.Instance.GetOrgInfo(sOrgId,

                // success
                delegate (VfbOrgInfo inData)
                {
                    Debug.Log("[ViversePublicSpaceBulletinController]:[SetPublicSpaceDesc][OnGetOrgInfoComplete]");
                    if(inData == null)
                    {
                        Debug.LogError("[ViversePublicSpaceBulletinController]:[SetPublicSpaceDesc][OnGetOrgInfoComplete] inData is null");

                        publicSpaceDesc.text = "";
                        return;
                    }

                    Debug.Log("[ViversePublicSpaceBulletinController]:[SetPublicSpaceDesc][OnGetOrgInfoComplete]: " + inData.info.name);
                    publicSpaceDesc.text = inData.info.name;
                },

                // failed
                delegate (ErrorResponse inErr)
                {
                    Debug.LogError("[ViversePublicSpaceBulletinController]:[SetPublicSpaceDesc][OnGetOrgInfoFailed]: " + inErr.Msg);
                    publicSpaceDesc.text = "";
                });
        }

        /// <summary>
        /// Formats the open window in local time as yyyy/MM/dd HH:mm tt, with the end on a second
        /// line after a dash. HH is the 24-hour hour, so an afternoon start shows as 14:30 followed
        /// by the PM designator. A start of zero or less blanks the label, and an end equal to
        /// unlimitedTime prints the start alone.
        /// </summary>
        private void SetPublicSpaceTime(long startTime, long endTime)
        {
            Debug.Log("[ViversePublicSpaceBulletinController]:[SetPublicSpaceTime]");

            if (startTime <= 0)
            {
                Debug.LogError("[ViversePublicSpaceBulletinController]:[SetPublicSpaceTime]: startTime is invalid");
                publicSpaceTime.text = "";
                return;
            }

            double iTimeZone = 0;
            iTimeZone = TimeZoneInfo.Local.GetUtcOffset(System.DateTime.UtcNow).TotalHours;
            string sTime = "";
            if (endTime == unlimitedTime)
            {
                sTime = TimeUtility.GetDateTimeFromTimeStamp(startTime, iTimeZone).ToString("yyyy/MM/dd HH:mm tt");
            }
            else
            {
                sTime = TimeUtility.GetDateTimeFromTimeStamp(startTime, iTimeZone).ToString("yyyy/MM/dd HH:mm tt") + " - \n" +
                    TimeUtility.GetDateTimeFromTimeStamp(endTime, iTimeZone).ToString("yyyy/MM/dd HH:mm tt");
            }
            publicSpaceTime.text = sTime;
        }

        /// <summary>
        /// Picks one of two localized description strings by whether the room has an end: the
        /// open-ended text for unlimitedTime, the period text otherwise. A start of zero or less
        /// clears the label. ShowPublicSpace's two long arguments select this overload over the
        /// string one.
        /// </summary>
        private void SetPublicSpaceDesc(long startTime, long endTime)
        {
            Debug.Log("[ViversePublicSpaceBulletinController]:[SetPublicSpaceDesc]");

            if (startTime <= 0)
            {
                Debug.LogError("[ViversePublicSpaceBulletinController]:[SetPublicSpaceDesc]: startTime is invalid");
                publicSpaceDesc.text = "";
                return;
            }

            if (endTime == unlimitedTime)
            {
                Debug.Log("[ViversePublicSpaceBulletinController]:[SetPublicSpaceDesc]: have no endTime");
                publicSpaceDesc.text = LanguageManager.Instance.GetTextValue("STRING_PublicSpace_Bulletin_Public_Starts");
            }
            else
            {
                Debug.Log("[ViversePublicSpaceBulletinController]:[SetPublicSpaceDesc]: have endTime");
                publicSpaceDesc.text = LanguageManager.Instance.GetTextValue("STRING_PublicSpace_Bulletin_Public_Period");
            }
        }

        // Private Space
        private async void GetRoomBulletinData()
        {
            // Loads one bulletin entry per portal through the bulletin service, and only then
            // builds the room view. The order matters because GetRoomType and GetSpaceName fall
            // back to these entries when no org meeting data is cached. The method is async void,
            // so RefreshView returns before the data arrives. With no portals it returns without
            // drawing anything.
            Debug.Log("[ViversePublicSpaceBulletinController][GetBulletinsData]");

            if (portals == null || portals.Count == 0)
            {
                Debug.LogError("[ViversePublicSpaceBulletinController][GetBulletinsData]: portals is null or empty");
                return;
            }

            roomBulletins = await bulletinService.GetBulletinsByPortalsDataAsync(portals);
            SetRoomView();
        }

        private void SetRoomView()
        {
            // Routes by room type. Persistent rooms get the static card. Dynamic rooms get page
            // navigation when there is more than one portal, then fetch today's sessions. Any
            // other type, including an empty one, deactivates the whole bulletin object.
            Debug.Log("[ViversePublicSpaceBulletinController][SetupRoomView]");

            if (IsPersistentRoom())
            {
                ShowPersistentRoom();
            }
            else if (IsDynamicRoom())
            {
                // For example, three portals produce three page dots with active arrows, while a
                // single portal hides the navigation.
                if (portals.Count > 1)
                {
                    Debug.Log("[ViversePublicSpaceBulletinController][SetupRoomView]: multi-version dynamic room");
                    SetupMultiVersionButton();
                }
                else
                {
                    DisableMultiVersionBtn();
                }

                RetrieveDynamicSession();
            }
            else
            {
                Debug.LogError("[ViversePublicSpaceBulletinController][SetupRoomView]: Not persistent or dynamic room");
                gameObject.SetActive(false);
            }
        }

        private void ShowPersistentRoom()
        {
            // Draws the persistent-room card in its empty state. The view button stays disabled
            // until an asynchronous membership check on the room token reports a member; only then
            // is OnViewAgenda attached. A non-member result or a failed check leaves the button
            // disabled.
            Debug.Log("[ViversePublicSpaceBulletinController][ShowPersistentRoom]");

            publicSpaceRoot.SetActive(false);
            privateSpaceRoot.SetActive(true);

            DisableMultiVersionBtn();

            // check space name
            textTitle.text = GetSpaceName();

            textToday.text = LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Today");
            textViewBtn.text = LanguageManager.Instance.GetTextValue("STRING_Viverse_Bulletin_Viewagenda");

            // for empty case
            privateSpaceContent.SetActive(false);
            privateSpaceEmpty.SetActive(true);

            textPrivateSpaceEmptyTitle.text = LanguageManager.Instance.GetTextValue("STRING_Map_GridView_RoomType_Persistent");
            textPrivateSpaceEmptyContent.text = LanguageManager.Instance.GetTextValue("STRING_Viverse_Bulletin_Available");

            // reset view button
            viewButton.GetComponent<InteractButton>().SetColliderEnable(false);
            viewButton.GetComponent<InteractButton>().SetBtnEnable(false);

            if (string.IsNullOrEmpty(GetRoomToken()))
            {
                Debug.LogError("[ViversePublicSpaceBulletinController][ShowPersistentRoom]: roomToken is null or empty");
                return;
            }

            VRMeetingViverseForBusinessManager.Instance.CheckUserValidationOfContainerOrPersistentSpace(GetRoomToken(),
                delegate (bool inIsMember)
                {
                    Debug.Log("[ViversePublicSpaceBulletinController][ShowPersistentRoom][OnCheckValidationComplete] inIsMember : " + inIsMember);

                    if (inIsMember)
                    {
                        AddEvtToViewButton(OnViewAgenda);
                    }
                },
                delegate (string inErr)
                {
                    Debug.LogError("[ViversePublicSpaceBulletinController][ShowPersistentRoom][OnCheckValidationFailed] Err : " + inErr);
                });
        }

        private void ShowEmptyDynamicRoom()
        {
            // Empty state for dynamic rooms. It is used when sessions are missing, all filtered
            // out, or the fetch failed; the agenda button still goes through the membership check.
            Debug.Log("[ViversePublicSpaceBulletinController][ShowEmptyDynamicRoom]");

            publicSpaceRoot.SetActive(false);
            privateSpaceRoot.SetActive(true);
            textTitle.text = GetSpaceName();

            textToday.text = LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Today");
            textViewBtn.text = LanguageManager.Instance.GetTextValue("STRING_Viverse_Bulletin_Viewagenda");

            // for empty case
            privateSpaceContent.SetActive(false);
            privateSpaceEmpty.SetActive(true);

            textPrivateSpaceEmptyTitle.text = LanguageManager.Instance.GetTextValue("STRING_Map_GridView_RoomType_Dynamic");
            textPrivateSpaceEmptyContent.text = LanguageManager.Instance.GetTextValue("STRING_Viverse_Bulletin_NoSessions");

            SetViewAgendaButton();
        }

        private void ShowDynamicRoom()
        {
            // Wraps each session in CalendarItemData so its expiry and removal flags can be read,
            // keeps the rest, sorts them with CompareByDataStartingTime and shows the first. For
            // example, of three sessions with one expired, two remain and the first after sorting
            // fills the card. If every session is expired or removed, the empty dynamic view is
            // shown.
            Debug.Log("[ViversePublicSpaceBulletinController][ShowDynamicRoom]");

            if (dynamicSessionDataArray == null || dynamicSessionDataArray.sessions == null || dynamicSessionDataArray.sessions.Length == 0)
            {
                Debug.LogError("[ViversePublicSpaceBulletinController]:[ShowDynamicRoon]: dynamicSessionDataArray is null or empty");
                ShowEmptyDynamicRoom();
                return;
            }

            List<CalendarItemData> listSession = new List<CalendarItemData>();

            // remove expired and removed sessions
            foreach (DynamicSessionData v in dynamicSessionDataArray.sessions)
            {
                CalendarItemData data = new CalendarItemData();
                data.dynamicSessionData = v;

                if (!data.IsExpired && !data.IsRemoved)
                {
                    listSession.Add(data);
                }
            }

            if (listSession.Count == 0)
            {
                Debug.Log("[ViversePublicSpaceBulletinController]:[ShowDynamicRoon]: listSession is empty");

                ShowEmptyDynamicRoom();
                return;
            }

            // sort session by starting time
            listSession.Sort(new CompareByDataStartingTime());

            publicSpaceRoot.SetActive(false);
            privateSpaceRoot.SetActive(true);

            textTitle.text = GetSpaceName();
            textToday.text = LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Today");
            textViewBtn.text = LanguageManager.Instance.GetTextValue("STRING_Viverse_Bulletin_Viewagenda");

            privateSpaceContent.SetActive(true);
            privateSpaceEmpty.SetActive(false);

            textPrivateSpaceContentType.text = LanguageManager.Instance.GetTextValue("STRING_Map_GridView_RoomType_Dynamic");
            // Start and end are formatted as HH:mm tt, so a session from nine to ten in the
            // morning reads 09:00 AM - 10:00 AM.
            textPrivateSpaceContentTime.text = listSession[0].sessionStartTime.ToString("HH:mm tt") + " - " + listSession[0].sessionEndTime.ToString("HH:mm tt");
            textPrivateSpaceContentTitle.text = listSession[0].dynamicSessionData.topic;
            textPrivateSpaceContentName.text = listSession[0].dynamicSessionData.creatorName;

            SetViewAgendaButton();
        }

        /// <summary>
        /// Disables the button first, then attaches OnViewAgenda only if the logged-in account id
        /// appears among the members of the room's container. With no room token, or no cached org
        /// meeting data for it, the button stays disabled. The member list is fetched
        /// asynchronously, and the loop stops at the first match.
        /// </summary>
        private void SetViewAgendaButton()
        {
            Debug.Log("[ViversePublicSpaceBulletinController][SetViewAgendaButton]");

            viewButton.GetComponent<InteractButton>().SetColliderEnable(false);
            viewButton.GetComponent<InteractButton>().SetBtnEnable(false);

            string roomToken = GetRoomToken();
            if (string.IsNullOrEmpty(roomToken))
            {
                Debug.LogError("[ViversePublicSpaceBulletinController][SetViewAgendaButton]: roomToken is null or empty");
                return;
            }

            OrgMeetingAndTypeModel org = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(roomToken);
            if (org == null)
            {
                Debug.Log("[ViversePublicSpaceBulletinController][SetViewAgendaButton] meeting data is null");
                return;
            }

            VRMeetingVFBOMCManager.Instance.GetBuildingMembers(org.belongToContainer,
                delegate (VfbBuildingMembers buildingMembers)
                {
                    // success
                    foreach (VfbBuildingMember v in buildingMembers.building_members)
                    {
                        if (v.acc_id == SocialManager.instance.GetLoggedAccountId())
                        {
                            Debug.Log("[ViversePublicSpaceBulletinController][SetViewAgendaButton][CheckUserIsMemberForDynamicSpace]: is member");
                            AddEvtToViewButton(OnViewAgenda);
                            break;
                        }
                    }
                },
                delegate (ErrorResponse errorRes)
                {
                    //error
                    Debug.LogError("[ViversePublicSpaceBulletinController][SetViewAgendaButton][CheckUserIsMemberForDynamicSpace] check member error : " + errorRes.Msg);
                });
        }

        /// <summary>
        /// Tears down multi-version navigation: destroys every page dot, hides the dot container
        /// and turns off all five state children of both arrows. Turning off the Collider children
        /// also stops the arrows from being pressed.
        /// </summary>
        private void DisableMultiVersionBtn()
        {
            for (int i = 0; i < listPageItem.Count; i++)
            {
                Destroy(listPageItem[i]);
            }
            listPageItem.Clear();

            pageNavi.SetActive(false);

            prevButton.transform.Find("Normal").gameObject.SetActive(false);
            prevButton.transform.Find("Hover").gameObject.SetActive(false);
            prevButton.transform.Find("Click").gameObject.SetActive(false);
            prevButton.transform.Find("Disable").gameObject.SetActive(false);
            prevButton.transform.Find("Collider").gameObject.SetActive(false);

            nextButton.transform.Find("Normal").gameObject.SetActive(false);
            nextButton.transform.Find("Hover").gameObject.SetActive(false);
            nextButton.transform.Find("Click").gameObject.SetActive(false);
            nextButton.transform.Find("Disable").gameObject.SetActive(false);
            nextButton.transform.Find("Collider").gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the navigation with each arrow in its Normal state and its collider active; the
        /// Hover, Click and Disable visuals start hidden.
        /// </summary>
        private void EnableMultiVersionBtn()
        {
            pageNavi.SetActive(true);

            prevButton.transform.Find("Normal").gameObject.SetActive(true);
            prevButton.transform.Find("Hover").gameObject.SetActive(false);
            prevButton.transform.Find("Click").gameObject.SetActive(false);
            prevButton.transform.Find("Disable").gameObject.SetActive(false);
            prevButton.transform.Find("Collider").gameObject.SetActive(true);

            nextButton.transform.Find("Normal").gameObject.SetActive(true);
            nextButton.transform.Find("Hover").gameObject.SetActive(false);
            nextButton.transform.Find("Click").gameObject.SetActive(false);
            nextButton.transform.Find("Disable").gameObject.SetActive(false);
            nextButton.transform.Find("Collider").gameObject.SetActive(true);
        }

        /// <summary>
        /// Rebuilds the page dots from scratch, one per portal, with only the dot at nowPortalIndex
        /// showing its Highlight child. For example, with three portals and nowPortalIndex 1, the
        /// middle dot is highlighted and the other two show Normal. Earlier dots are destroyed
        /// first, so repeated calls do not pile them up.
        /// </summary>
        private void SetupMultiVersionButton()
        {
            EnableMultiVersionBtn();

            for (int i = 0; i < listPageItem.Count; i++)
            {
                Destroy(listPageItem[i]);
            }
            listPageItem.Clear();

            for (int i = 0; i < portals.Count; i++)
            {
                GameObject vItemPage = GameObject.Instantiate(pageItem);
                // SetParent keeps the world pose by default, so scale and rotation are reset
                // afterwards to make the dot sit flat inside its container.
                vItemPage.transform.SetParent(pageNavi.transform);
                vItemPage.transform.localScale = Vector3.one;
                vItemPage.transform.localRotation = Quaternion.identity;
                vItemPage.SetActive(true);

                if (i == nowPortalIndex)
                {
                    vItemPage.transform.Find("Normal").gameObject.SetActive(false);
                    vItemPage.transform.Find("Highlight").gameObject.SetActive(true);
                }
                else
                {
                    vItemPage.transform.Find("Normal").gameObject.SetActive(true);
                    vItemPage.transform.Find("Highlight").gameObject.SetActive(false);
                }

                listPageItem.Add(vItemPage);
            }
        }

        /// <summary>
        /// Requests today's sessions for the current room token. The window is the local day from
        /// 00:00:00 to 23:59:59, converted with TimeUtility.DateTimeToTimestamp. Without a token
        /// the failure handler runs directly, which shows the empty view and still schedules the
        /// next refresh.
        /// </summary>
        private void RetrieveDynamicSession()
        {
            dynamicSessionDataArray = null;

            string roomToken = GetRoomToken();
            if (!string.IsNullOrEmpty(roomToken))
            {
                Debug.Log("[ViversePublicSpaceBulletinController]:[RetrieveDynamicSession]");

                RetrieveDynamicSessionTimePreiodInputModel inData = new RetrieveDynamicSessionTimePreiodInputModel();

                System.DateTime start = new System.DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                System.DateTime end = new System.DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);
                inData.startTimestamp = TimeUtility.DateTimeToTimestamp(start);
                inData.endTimestamp = TimeUtility.DateTimeToTimestamp(end);
                inData.token = roomToken;

                VrMeetingWebServiceHelperForVfbDynamicSession wss = new VrMeetingWebServiceHelperForVfbDynamicSession();
                wss.RetrieveDynamicSessionTimePeriodRequest(inData, OnRetrieveDynamicSessionSuccess, OnRetrieveDynamicSessionFail);
            }
            else
            {
                Debug.LogError("[ViversePublicSpaceBulletinController]:[RetrieveDynamicSession]: meetingData is null");
                OnRetrieveDynamicSessionFail("meetingData is null");
            }
        }

        /// <summary>
        /// A failed fetch still schedules RefreshDynamicMeetingperiodically, so the board tries
        /// again after the usual interval.
        /// </summary>
        private void OnRetrieveDynamicSessionFail(string msg)
        {
            Debug.LogError("[ViversePublicSpaceBulletinController]:[OnRetrieveDynamicSessionFail]: " + msg);
            ShowEmptyDynamicRoom();

            StartCoroutine(RefreshDynamicMeetingperiodically());
        }

        /// <summary>
        /// Parses the session list and shows either the first current session or the empty view,
        /// then schedules the next fetch. An empty or missing message is treated as no sessions.
        /// </summary>
        private void OnRetrieveDynamicSessionSuccess(string msg)
        {
            Debug.Log("[ViversePublicSpaceBulletinController]:[OnRetrieveDynamicSessionSuccess]");

            if (!string.IsNullOrEmpty(msg))
            {
                dynamicSessionDataArray = JsonUtility.FromJson<DynamicSessionDataArray>(msg);

                if (dynamicSessionDataArray == null || dynamicSessionDataArray.sessions.Length == 0)
                {
                    Debug.Log("[ViversePublicSpaceBulletinController]:[OnRetrieveDynamicSessionSuccess]: sessions.Length == 0");
                    ShowEmptyDynamicRoom();
                }
                else
                {
                    Debug.Log("[ViversePublicSpaceBulletinController]:[OnRetrieveDynamicSessionSuccess]: show dynamic room");
                    ShowDynamicRoom();
                }
            }
            else
            {
                Debug.LogError("[ViversePublicSpaceBulletinController]:[OnRetrieveDynamicSessionSuccess]: msg is null or empty");
                ShowEmptyDynamicRoom();
            }

            // refresh agenda every 15 mins
            StartCoroutine(RefreshDynamicMeetingperiodically());
        }

        /// <summary>
        /// Waits 900 seconds (15 minutes) and fetches again. The fetch's handler starts the next
        /// wait, so refreshes follow one after another while this behaviour keeps running
        /// coroutines.
        /// </summary>
        private System.Collections.IEnumerator RefreshDynamicMeetingperiodically()
        {
            yield return new WaitForSeconds(900);
            RetrieveDynamicSession();
            StopCoroutine(RefreshDynamicMeetingperiodically());
        }

        /// <summary>
        /// Compares the resolved room type with the manager's dynamic constant. An empty type from
        /// GetRoomType counts as neither dynamic nor persistent.
        /// </summary>
        public bool IsDynamicRoom()
        {
            string roomType = GetRoomType();
            if (roomType == VRMeetingViverseForBusinessManager.Instance.ORG_MEETING_DYNAMIC)
                return true;
            return false;
        }

        public bool IsPersistentRoom()
        {
            string roomType = GetRoomType();
            if (roomType == VRMeetingViverseForBusinessManager.Instance.ORG_MEETING_PERSISTENT)
                return true;
            return false;
        }

        /// <summary>
        /// Resolves the meeting type from three sources in order, and the first available one wins:
        /// org meeting data cached for the current token, then the first bulletin entry, then the
        /// type fetched for guests in SetupBulletin. Unlike GetSpaceName, the bulletin fallback
        /// always reads entry 0. An empty result makes SetupBulletin treat the user as a guest and
        /// makes SetRoomView deactivate the board.
        /// </summary>
        private string GetRoomType()
        {
            // 1. try to use member's data
            if (!string.IsNullOrEmpty(GetRoomToken()))
            {
                OrgMeetingAndTypeModel org = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(GetRoomToken());
                if (org != null)
                {
                    Debug.Log("[ViversePublicSpaceBulletinController][GetRoomType]: meeting data: " + org.orgMeetingType);
                    return org.orgMeetingType;
                }
            }

            // 2. try to use bulletin data
            if (roomBulletins != null && roomBulletins.Count > 0)
            {
                try
                {
                    // If the first entry is not an AltatroBulletinData, the cast yields null and
                    // the lookup moves on to tempRoomData.
                    AltatroBulletinData data = roomBulletins[0] as AltatroBulletinData;
                    if(data != null)
                    {
                        Debug.Log("[ViversePublicSpaceBulletinController][GetRoomType]: bulletin data: " + data.meetingType);
                        return data.meetingType;
                    }
                }
                catch (System.SystemException e)
                {
                    Debug.LogError("[ViversePublicSpaceBulletinController][GetRoomType][ERROR] " + e.Message);
                    return "";
                }    
            }

            // 3. try to use temp retrieved data
            if (tempRoomData != null)
            {
                Debug.Log("[ViversePublicSpaceBulletinController][GetRoomType]: temp room data: " + tempRoomData.orgMeetingType);
                return tempRoomData.orgMeetingType;
            }

            Debug.Log("[ViversePublicSpaceBulletinController][GetRoomType]: no data");
            return "";
        }

        /// <summary>
        /// Returns the token of the portal at nowPortalIndex, or an empty string when there are no
        /// portals. Most lookups in this class key off this value.
        /// </summary>
        public string GetRoomToken()
        {
            if(portals == null || portals.Count == 0)
            {
                Debug.Log("[ViversePublicSpaceBulletinController][GetRoomToken]: No portal");
                return "";
            }

            Debug.Log("[ViversePublicSpaceBulletinController][GetRoomToken]: " + portals[nowPortalIndex].RoomToken);
            return portals[nowPortalIndex].RoomToken;
        }

        /// <summary>
        /// Returns a label for the current version only when there are several bulletins. With
        /// several, it returns the entry's version, or "version 1" when that is empty; with exactly
        /// one, it returns empty. An empty list is neither null nor of count one, so indexing it
        /// throws and the catch returns empty. The catch does the same when the entry is not an
        /// AltatroBulletinData.
        /// </summary>
        public string GetBulletinVersionName()
        {
            if(roomBulletins == null)
            {
                return "";
            }

            if (roomBulletins.Count == 1)
            {
                return "";
            }

            try
            {
                AltatroBulletinData bulletinData = roomBulletins[nowPortalIndex] as AltatroBulletinData;
                return string.IsNullOrEmpty(bulletinData.version) ? "version 1" : bulletinData.version;
            }
            catch (System.SystemException e)
            {
                Debug.Log("[ViversePublicSpaceBulletinController][GetBulletinVersionName][ERROR] " + e.Message);
                return "";
            }
        }

        /// <summary>
        /// Room data fetched for guests in SetupBulletin. It is the last fallback for GetRoomType
        /// and GetSpaceName.
        /// </summary>
        private OrgMeetingAndTypeModel tempRoomData = null;
        /// <summary>
        /// Resolves the display name in the same three-source order as GetRoomType. The bulletin
        /// fallback here reads the entry at nowPortalIndex rather than the first, so the name
        /// follows page switching.
        /// </summary>
        public string GetSpaceName()
        {
            // 1. try to use member's data
            if (!string.IsNullOrEmpty(GetRoomToken()))
            {
                OrgMeetingAndTypeModel org = VRMeetingViverseForBusinessManager.Instance.GetOrgMeetingData(GetRoomToken());
                if (org != null)
                {
                    Debug.Log("[ViversePublicSpaceBulletinController][GetSpaceName]: meeting data: " + org.name);
                    return org.name;
                }
            }
            
            // 2. try to use bulletin data
            if (roomBulletins != null && roomBulletins.Count > 0)
            {
                try
                {
                    AltatroBulletinData data = roomBulletins[nowPortalIndex] as AltatroBulletinData;
                    if(data != null)
                    {
                        Debug.Log("[ViversePublicSpaceBulletinController][GetSpaceName]: bulletin data: " + data.spaceName);
                        return data.spaceName;
                    }
                }
                catch (System.SystemException e)
                {
                    Debug.LogError("[ViversePublicSpaceBulletinController][GetSpaceName][ERROR] " + e.Message);
                    return "";
                }    
            }

            // 3. try to use temp retrieved data
            if (tempRoomData != null)
            {
                Debug.Log("[ViversePublicSpaceBulletinController][GetSpaceName]: temp room data: " + tempRoomData.name);
                return tempRoomData.name;
            }

            Debug.Log("[ViversePublicSpaceBulletinController][GetSpaceName]: no data");
            return "";
        }

        #endregion

        #region query public space from meeting center

        /// <summary>
        /// True when any entry in the public room list has the current portal's token. RefreshView
        /// runs this check before looking at the room type, so a token listed here always gets the
        /// public card.
        /// </summary>
        private bool IsPublicSpace()
        {
            if (allPublicMeetingRoomsData == null)
            {
                Debug.Log("[ViversePublicSpaceBulletinController][IsPublicSpace]: public meeting room data is null");
                return false;
            }

            if (allPublicMeetingRoomsData.publicMeetingRooms == null)
            {
                Debug.Log("[ViversePublicSpaceBulletinController][IsPublicSpace]: public meeting rooms is null");
                return false;
            }

            if (allPublicMeetingRoomsData.publicMeetingRooms.Length == 0)
            {
                Debug.Log("[ViversePublicSpaceBulletinController][IsPublicSpace]: No public meeting room");
                return false;
            }

            foreach (PublicMeetingRoomData d in allPublicMeetingRoomsData.publicMeetingRooms)
            {
                if (d.roomToken == GetRoomToken())
                {
                    Debug.Log("[ViversePublicSpaceBulletinController][IsPublicSpace]: public space");
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Collects every public room entry that shares the current token; one token can have
        /// several entries, and ShowPublicSpace chooses between them by open window. It assumes the
        /// public room data is present, which IsPublicSpace has already checked before
        /// ShowPublicSpace runs.
        /// </summary>
        private List<PublicMeetingRoomData> GetPublicMeetingRooms()
        {
            List<PublicMeetingRoomData> rooms = new List<PublicMeetingRoomData>();

            foreach (PublicMeetingRoomData data in allPublicMeetingRoomsData.publicMeetingRooms)
            {
                if (data.roomToken == GetRoomToken())
                {
                    rooms.Add(data);
                }
            }

            return rooms;
        }

        #endregion

        #region view button

        /// <summary>
        /// Enables the button and makes the given action its only handler. If a handler was added
        /// earlier, all listeners are cleared first, so switching from the detail view to the
        /// agenda never fires both.
        /// </summary>
        private void AddEvtToViewButton(UnityEngine.Events.UnityAction call)
        {
            viewButton.GetComponent<InteractButton>().SetColliderEnable(true);
            viewButton.GetComponent<InteractButton>().SetBtnEnable(true);
            if(isViewButtonAddedEvent)
            {
                viewButton.GetComponent<InteractButton>().OnPressedUpEvent.RemoveAllListeners();
            }
            viewButton.GetComponent<InteractButton>().OnPressedUpEvent.AddListener(call);
            isViewButtonAddedEvent = true;
        }

        /// <summary>
        /// Raises the event that opens the detail panel for the public room chosen in
        /// ShowPublicSpace, marking the bulletin as the panel's source.
        /// </summary>
        private void OnViewPublicSpaceDetail()
        {
            Debug.Log("[ViversePublicSpaceBulletinController][OnViewPublicSpaceDetail]");

            if (thePublicMeetingRoomData == null)
            {
                Debug.LogError("[ViversePublicSpaceBulletinController][OnViewPublicSpaceDetail]: thePublicMeetingRoomData is null");
                return;
            }

            EventBus.TriggerEvent(new VfbShowSinglePublicSpaceDetailInifoUiEvent(thePublicMeetingRoomData, PUBLIC_SPACE_LIST_MENU_OPEN_FROM_UI.BULLETIN, true));
        }

        /// <summary>
        /// Leaves through the current portal. Unless the stored preference is 1, a confirmation
        /// dialog is filled with the space name, placed at the portal's open position and rotation,
        /// and shown with don't-show-again off. Otherwise the transit event fires at once.
        /// </summary>
        private void OnEnterRoom()
        {
            Debug.Log("[ViversePublicSpaceBulletinController][OnEnterRoom]");

            if (portals == null)
            {
                Debug.LogError("[ViversePublicSpaceBulletinController][OnEnterRoom]: portals is null");
                return;
            }

            if (portals.Count == 0)
            {
                Debug.LogError("[ViversePublicSpaceBulletinController][OnEnterRoom]: portals is empty");
                return;
            }

            if (portals[nowPortalIndex] == null)
            {
                Debug.LogError("[ViversePublicSpaceBulletinController][OnEnterRoom]: portals[nowPortalIndex] is null");
                return;
            }

            // A stored 1 means the user once confirmed with the checkbox ticked. Any other value,
            // including the default 0 when the key is absent, shows the dialog.
            if (PlayerPrefs.GetInt("DontShowAgainJoinSpaceBulletinVFB", 0) != 1)
            {
                Debug.Log("[ViversePublicSpaceBulletinController][OnEnterRoom]: show dialog");

                enterSpaceDialogTitle.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_Title"),GetSpaceName());
                enterSpaceDialogContent.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_Content"),GetSpaceName());
                enterSpaceDialogDontShowAgain.text = LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_DontShow");
                enterSpaceDialogCancel.text = LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_CancelButton");
                enterSpaceDialogEnter.text = LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_EnterButton");

                enterSpaceDialog.transform.position = portals[nowPortalIndex].OpenOnPosition;
                enterSpaceDialog.transform.eulerAngles = portals[nowPortalIndex].OpenOnRotation;

                bTempDontShowEnterSpaceDialogAgain = false;
                enterSpaceDontShowAgainOn.SetActive(false);
                enterSpaceDontShowAgainOff.SetActive(true);
                enterSpaceDialog.SetActive(true);
            }
            else
            {
                Debug.Log("[ViversePublicSpaceBulletinController][OnEnterRoom]: enter room");
                EventBus.TriggerEvent(new VRMeeting.Altatro.Events.AltatroUseSuperAppPortalTransitToOtherRoomEvent(portals[nowPortalIndex], null));
            }
        }

        /// <summary>
        /// Pending choice from the dialog's checkbox. It is written to PlayerPrefs only when the
        /// user confirms, so cancelling discards it.
        /// </summary>
        private bool bTempDontShowEnterSpaceDialogAgain = false;
        public void OnClickCheckDontShowEnterSpaceAgain()
        {
            Debug.Log("[ViversePublicSpaceBulletinController][OnClickCheckDontShowEnterSpaceAgain]");
            bTempDontShowEnterSpaceDialogAgain = true;
        }

        public void OnClickUnCheckDontShowEnterSpaceAgain()
        {
            Debug.Log("[ViversePublicSpaceBulletinController][OnClickUnCheckDontShowEnterSpaceAgain]");
            bTempDontShowEnterSpaceDialogAgain = false;
        }

        public void OnClickCancelEnterSpace()
        {
            Debug.Log("[ViversePublicSpaceBulletinController][OnClickCancelEnterSpace]");
            bTempDontShowEnterSpaceDialogAgain = false;
            enterSpaceDialog.SetActive(false);
        }

        /// <summary>
        /// Saves the don't-show-again choice if ticked, hides the dialog and raises the transit
        /// event for the portal at nowPortalIndex.
        /// </summary>
        public void OnClickConfirmEnterSpace()
        {
            Debug.Log("[ViversePublicSpaceBulletinController][OnClickConfirmEnterSpace]");

            if (bTempDontShowEnterSpaceDialogAgain)
            {
                Debug.Log("[ViversePublicSpaceBulletinController][OnClickConfirmEnterSpace]: set PlayerPrefs value");
                PlayerPrefs.SetInt("DontShowAgainJoinSpaceBulletinVFB", 1);
            }

            enterSpaceDialog.SetActive(false);
            EventBus.TriggerEvent(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(portals[nowPortalIndex], null));
        }

        /// <summary>
        /// Opens a fresh agenda panel beside the bulletin; any earlier panel is destroyed first, so
        /// at most one exists. The new panel is parented to this object's parent and given this
        /// object's world pose. It is then moved 0.5 local units along z and scaled to (2, 2, 1)
        /// before Open receives this controller as its data source.
        /// </summary>
        private void OnViewAgenda()
        {
            Debug.Log("[ViversePublicSpaceBulletinController][OnViewAgenda]");

            // clear old one
            if(agendaController != null)
            {
                // Destroying the GameObject removes the whole earlier panel, not just its
                // controller component.
                Destroy(agendaController.gameObject);
                agendaController = null;
            }

            GameObject agendaGo = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.ViverserelatedPrefabsCategory.viverseBulletinAgendaTemplate);
            agendaGo.transform.SetParent(transform.parent);
            agendaGo.transform.position = transform.position;
            agendaGo.transform.rotation = transform.rotation;
            agendaGo.transform.localPosition = new Vector3(agendaGo.transform.localPosition.x, agendaGo.transform.localPosition.y, agendaGo.transform.localPosition.z + 0.5f);
            agendaGo.transform.localScale = new Vector3(2, 2, 1);
            agendaController = agendaGo.GetComponent<AltatroBulletinAgendaController>();
            agendaController.Open(this);
        }

        #endregion

        #region multi version event

        /// <summary>
        /// Steps back to the previous version when one exists, redraws without fetching bulletins
        /// again, and reopens an open agenda so it shows the new portal. At index 0 nothing
        /// happens.
        /// </summary>
        public void ShowPrev()
        {
            if (nowPortalIndex > 0)
            {
                Debug.Log("[ViversePublicSpaceBulletinController][ShowPrevious]");
                nowPortalIndex--;

                RefreshView(false);

                if(agendaController != null)
                {
                    agendaController.Open(this);
                }
            }
        }

        /// <summary>
        /// Steps forward while the index is below the last bulletin entry. The bound comes from
        /// roomBulletins, not portals: with three bulletins, index 2 does not advance, and with no
        /// bulletins loaded no step occurs.
        /// </summary>
        public void ShowNext()
        {
            if (nowPortalIndex < roomBulletins.Count - 1)
            {
                Debug.Log("[ViversePublicSpaceBulletinController][ShowNext]");
                nowPortalIndex++;

                RefreshView(false);

                if(agendaController != null)
                {
                    agendaController.Open(this);
                }
            }
        }

        #endregion
    }
}
