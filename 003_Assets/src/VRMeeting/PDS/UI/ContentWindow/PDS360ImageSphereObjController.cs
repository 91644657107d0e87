/*
 * Drives the 360-degree picture sphere opened from a picture content window. It downloads the
 * picture onto this object's renderer, shows a floating status bar with publish, unpublish and
 * exit buttons, and shows the publish state in the bar color. The owning window passes itself in
 * through SetParentPicWinRef and its scale through RecordParentPicWinScale, then supplies the
 * picture through SetPictureData, which may download a thumbnail before the full image. OnEnable
 * and OnDisable pair up the event subscriptions, the local player's 360-image flag, the teleport
 * lock and the app menu button, so destroying the sphere undoes what enabling it set. Update hides
 * the bar after idle time, and a trigger release brings it back.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using CommonComponent;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.HostControl;
using VRMeeting.Events.PDS;
using VRMeeting.Events.PDS.UI;
using VRMeeting.Events.UI;
using static VRMeeting.Events.UI.FileOpUiEvents;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Multiplayer;
using VRMeeting.PDS.UI.Panel;
using VRMeeting.UI;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDS360ImageSphereObjController : MonoBehaviour
    {
        /// <summary>
        /// Fetches and decodes the picture; its CurrentTexture is what goes onto this sphere's
        /// material after each download.
        /// </summary>
        [SerializeField]
        private PDSFileDisplayerForPic displayer;
        /// <summary>
        /// Floating bar that ShowInFrontOfUserHead repositions and Update shows or hides; the
        /// loading circle is placed to match it.
        /// </summary>
        [SerializeField]
        private GameObject statusBarGo;
        [SerializeField]
        private InteractButton publishBtn;
        [SerializeField]
        private InteractButton unpublishBtn;
        [SerializeField]
        private TextMeshProUGUI publishBtnHint;
        [SerializeField]
        private TextMeshProUGUI unpublishBtnHint;
        [SerializeField]
        private TextMeshProUGUI exit360ModeBtnHint;
        [SerializeField]
        private TextMeshProUGUI filenameText;
        [SerializeField]
        private MeshRenderer barMesh;
        [SerializeField]
        private GameObject loadingCircleGo;
        /// <summary>
        /// Bar color while the parent window is private, written to the '_BarColor' property of the
        /// bar's first material.
        /// </summary>
        [SerializeField]
        private Color privateBgColor = new Color(0.21176471f, 0.23529412f, 0.2627451f, 1f);
        /// <summary>
        /// Bar color once the parent window has a published guid or a publish completes.
        /// </summary>
        [SerializeField]
        private Color publishedBgColor = new Color(0f, 0.7058824f, 0.88235295f, 1f);

        /// <summary>
        /// Window this sphere was opened from; the publish, unpublish and delayed-message paths
        /// need it, and exit clears it.
        /// </summary>
        private PDSContentWindowPicMenuController parentPicWinRef;
        private PDSPicDataPackage pictureData;

        /// <summary>
        /// Scale to restore on the parent window; stays Vector3.one unless RecordParentPicWinScale
        /// is called first.
        /// </summary>
        private Vector3 parentWinOriginalScale = Vector3.one;

        /// <summary>
        /// Byte size at or above which a self-owned picture first tries for a thumbnail; 2097152 is
        /// 2 × 1024 × 1024 bytes.
        /// </summary>
        private const long BIG_PIC_SIZE = 2097152;
        /// <summary>
        /// Appended to the full file name to find its thumbnail, e.g. 'room.jpg' is matched to
        /// 'room.jpg_tmbnl'.
        /// </summary>
        private const string THUMBNAIL_POSTFIX = "_tmbnl";

        /// <summary>
        /// Seconds since the bar was last hovered or a trigger was released; held at 0 while the
        /// bar is hovered.
        /// </summary>
        private float userHoverTimer = 0f;
        /// <summary>
        /// Set by the first-hand hover enter and cleared by the last-hand hover exit, so it stays
        /// true while either hand is on the bar.
        /// </summary>
        private bool userHoverBar = false;
        /// <summary>
        /// Idle seconds after which Update hides the status bar.
        /// </summary>
        private const float NOT_HOVER_TIMEOUT = 5f;


        /// <summary>
        /// Claims overlay focus, localizes the hints and subscribes to settings and
        /// published-window events. It then marks the local player as viewing a 360 image and not a
        /// 360 video, pushes the updated player info to the network, locks teleport, disables the
        /// app menu button and announces entry. Each of these steps is paired with a step in
        /// OnDisable.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log("[PDS360ImageSphereObjController][OnEnable][Enter]");

            EventBus.TriggerEvent(new OverlayMenuFocusEvent(gameObject.name));
            SetupL10NTexts();
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StartListeningEvent<PDSCreatePublishedWindowFromOtherEvent>(OnPDSCreatePublishedWindowFromOtherEvent);
            EventBus.StartListeningEvent<PDSDestroyPublishedWindowEvent>(OnPDSDestroyPublishedWindowEvent);
            VRMeetingDataManager.instance.UsersData.SetMyIsPlaying360Image(true);
            VRMeetingDataManager.instance.UsersData.SetMyIsPlaying360Video(false);
            PlayerInfo myInfo = VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
            NetworkManager.instance.SetPlayerInfo(myInfo);
            EventBus.TriggerEvent(new HostControlBeRequestedToLockTeleportEvent(true, "360VideoSphere"));
            VRMeetingControllerHotKeyManager.instance.DisableAppMenuButton();
            EventBus.TriggerEvent(new PDSEnter360ImageEvent());

            Debug.Log("[PDS360ImageSphereObjController][OnEnable][Leave]");
        }
        private void OnDisable()
        {
            Debug.Log("[PDS360ImageSphereObjController][OnDisable][Enter]");

            // Also runs when Destroy removes the sphere, so exiting releases the subscriptions,
            // the teleport lock, the menu button and the overlay focus.
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
            EventBus.StopListeningEvent<PDSCreatePublishedWindowFromOtherEvent>(OnPDSCreatePublishedWindowFromOtherEvent);
            EventBus.StopListeningEvent<PDSDestroyPublishedWindowEvent>(OnPDSDestroyPublishedWindowEvent);
            VRMeetingDataManager.instance.UsersData.SetMyIsPlaying360Image(false);
            // Re-sent after the flag is cleared so the network player info reflects it.
            PlayerInfo myInfo = VRMeetingMultiplayerManager.instance.GetLocalPlayerInfo();
            NetworkManager.instance.SetPlayerInfo(myInfo);
            EventBus.TriggerEvent(new HostControlBeRequestedToLockTeleportEvent(false, "360VideoSphere"));
            VRMeetingControllerHotKeyManager.instance.EnableAppMenuButton();
            EventBus.TriggerEvent(new OverlayMenuLeaveFocusEvent(gameObject.name));
            EventBus.TriggerEvent(new PDSExit360ImageEvent());
            Debug.Log("[PDS360ImageSphereObjController][OnDisable][Leave]");
        }

        /// <summary>
        /// Treats the window as published when its published data exists with a non-empty guid. In
        /// that case the bar takes the published color and shows the unpublish button. Owners or
        /// co-owners, matched by profile Id, also schedule the enter-360 message to others, and
        /// anyone else has both buttons hidden. Otherwise the bar takes the private color and shows
        /// the publish button. Both branches refresh button enablement against the window-number
        /// limits.
        /// </summary>
        public void SetParentPicWinRef(PDSContentWindowPicMenuController inWin)
        {
            Debug.Log("[PDS360ImageSphereObjController][SetParentPicWinRef][Enter]");

            parentPicWinRef = inWin;
            if (parentPicWinRef.MyPublishedContentWindowData != null
                && !string.IsNullOrEmpty(parentPicWinRef.MyPublishedContentWindowData.guid)
                )
            {
                CheckCanEnablePublishBtn();
                Debug.Log("[PDS360ImageSphereObjController][SetParentPicWinRef] Window has GUID, should be published, change status bar color");
                barMesh.materials[0].SetColor("_BarColor", publishedBgColor);
                // The unpublish button is switched on first and then hidden below for non-owners,
                // so a non-owner ends with no publish control.
                SwitchToUnPublishBtn();

                if (parentPicWinRef.MyPublishedContentWindowData.ownerId == VRMeetingDataManager.instance.UsersData.Me.Profile.Id
                    || parentPicWinRef.MyPublishedContentWindowData.HasCoOwnerId(VRMeetingDataManager.instance.UsersData.Me.Profile.Id)
                    ) 
                {
                    Debug.Log("[PDS360ImageSphereObjController][SetParentPicWinRef] User is owner or co-owner, can show the publish button");
                    StartCoroutine(DelaySendMessageToOthers());
                }
                else
                {
                    HidePublishBtn();
                }
            }
            else
            {
                CheckCanEnablePublishBtn();
                Debug.Log("[PDS360ImageSphereObjController][SetParentPicWinRef] Window has no GUID, should be private, change status bar color");
                barMesh.materials[0].SetColor("_BarColor", privateBgColor);
                SwitchToPublishBtn();
            }

            Debug.Log("[PDS360ImageSphereObjController][SetParentPicWinRef][Leave]");
        }

        /// <summary>
        /// Must be called with the window's normal scale before exit or publish, because both
        /// restore the scale from here.
        /// </summary>
        public void RecordParentPicWinScale(Vector3 inScale)
        {
            Debug.Log("[PDS360ImageSphereObjController][RecordParentPicWinScale][Enter]");

            parentWinOriginalScale = inScale;

            Debug.Log("[PDS360ImageSphereObjController][RecordParentPicWinScale][Leave]");
        }

        /// <summary>
        /// Places the bar at the position GetCurrentInFrontOfPlayerPosition gives for 0.6, faces it
        /// toward the head and lowers it by 0.4 on Y. The loading circle then copies the bar's
        /// final position and rotation.
        /// </summary>
        public void ShowInFrontOfUserHead()
        {
            Debug.Log("[PDS360ImageSphereObjController][ShowInFrontOfUserHead][Enter]");

            statusBarGo.transform.position = VRMeetingFrontMenuManager.instance.GetCurrentInFrontOfPlayerPosition(0.6f);
            statusBarGo.transform.LookAt(VRSystem.instance.HmdManager.CameraHeadObj.transform);
            // LookAt can tilt the bar up or down. Rebuilding the angles from yaw alone zeroes
            // pitch and roll, and the added 180 degrees turns the bar around on its vertical axis.
            statusBarGo.transform.eulerAngles = new Vector3(0f, statusBarGo.transform.rotation.eulerAngles.y + 180f, 0f);
            statusBarGo.transform.position = new Vector3(statusBarGo.transform.position.x, statusBarGo.transform.position.y - 0.4f, statusBarGo.transform.position.z);

            loadingCircleGo.transform.position = statusBarGo.transform.position;
            loadingCircleGo.transform.rotation = statusBarGo.transform.rotation;

            Debug.Log("[PDS360ImageSphereObjController][ShowInFrontOfUserHead][Leave]");
        }

        /// <summary>
        /// Shows the file name and starts the download with the loading circle on. A self-owned
        /// picture of at least BIG_PIC_SIZE bytes first lists the user's files in the current file
        /// room to look for a thumbnail. If one is found, the thumbnail goes onto the sphere first
        /// and the full image is downloaded over it, and the circle hides only after the full
        /// image. A missing thumbnail, a failed listing, a smaller picture or one the user doesn't
        /// own downloads the full image directly. When displayer or the data is null, the method
        /// only logs.
        /// </summary>
        public void SetPictureData(PDSPicDataPackage inData, bool isSelfOwned)
        {
            Debug.Log("[PDS360ImageSphereObjController][SetPictureData][Enter]");

            pictureData = inData;

            if (null != displayer && pictureData != null)
            {
                filenameText.text = pictureData.fileData.name;

                // Example: a self-owned 3,000,000-byte file takes the thumbnail path; a
                // 2,000,000-byte file, or anyone else's picture, goes straight to the else branch.
                if (isSelfOwned && pictureData.fileData.size >= BIG_PIC_SIZE)
                {
                    Debug.Log("[PDS360ImageSphereObjController][SetPictureData] The image is big and owned by self, try to download thumbnail first.");
                    FileAndTokenData tmpWebServiceData = new FileAndTokenData();
                    tmpWebServiceData.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                    tmpWebServiceData.filepath = "";
                    tmpWebServiceData.tellemexId = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;

                    VrMeetingWebServiceHelper webServiceHelper = new VrMeetingWebServiceHelper();
                    webServiceHelper.GetFileListRequest(tmpWebServiceData,
                        // Get file list succeed;
                        delegate (ShowFileListEvent inFileData) {
                            Debug.Log("[PDS360ImageSphereObjController][SetPictureData] Get self file list complete, try to find relative thumbnail.");

                            bool foundTmbnl = false;
                            for (int i = 0; i < inFileData.files.Length; i++)
                            {
                                if (inFileData.files[i].name == pictureData.fileData.name + THUMBNAIL_POSTFIX)
                                {
                                    Debug.Log("[PDS360ImageSphereObjController][SetPictureData] Got thumbnail, try to download it.");
                                    foundTmbnl = true;
                                    // Wraps the listed thumbnail entry as picture data so it goes
                                    // through the same download path as the full image.
                                    PDSPicDataPackage newData = new PDSPicDataPackage(inFileData.files[i], null, true);

                                    loadingCircleGo?.SetActive(true);
                                    // The full-image download starts only from the thumbnail's
                                    // completion callback, so the two downloads never overlap and
                                    // the full texture replaces the thumbnail.
                                    DownloadImgThenAssignToSphere(newData, delegate
                                    {
                                        DownloadImgThenAssignToSphere(pictureData, delegate
                                        {
                                            loadingCircleGo?.SetActive(false);
                                        });
                                    });
                                    // Stops at the first matching name.
                                    break;
                                }
                            }

                            if (!foundTmbnl)
                            {
                                Debug.Log("[PDS360ImageSphereObjController][SetPictureData] No thumbnail, download original image directly");
                                loadingCircleGo?.SetActive(true);
                                DownloadImgThenAssignToSphere(pictureData, delegate 
                                {
                                    loadingCircleGo?.SetActive(false);
                                });
                            }
                        },
                        //Get file list failed
                        delegate (string inErr) {
                            // A failed listing still shows the picture, because the code falls
                            // back to downloading the full image.
                            Debug.LogError("[PDS360ImageSphereObjController][SetPictureData] Get self file list failed, err : " + inErr);
                            loadingCircleGo?.SetActive(true);
                            DownloadImgThenAssignToSphere(pictureData, delegate 
                            {
                                loadingCircleGo?.SetActive(false);
                            });
                        }
                    );
                }
                else
                {
                    loadingCircleGo?.SetActive(true);
                    DownloadImgThenAssignToSphere(pictureData, delegate 
                    {
                        loadingCircleGo?.SetActive(false);
                    });
                }
            }
            else
            {
                Debug.LogError("[PDS360ImageSphereObjController][SetPictureData] displayer or pictureData is null");
            }

            Debug.Log("[PDS360ImageSphereObjController][SetPictureData][Leave]");
        }

        /// <summary>
        /// Picks the source by the file's s3Key: an empty key requests the picture by name, folder
        /// and blob data, and any other key requests it by the key. Both completions run the same
        /// steps: hand the bytes to the displayer, copy its CurrentTexture to this object's
        /// renderer material, then run inCb. If the displayer is gone when the download finishes,
        /// the sphere destroys itself and inCb is not called.
        /// </summary>
        private void DownloadImgThenAssignToSphere(PDSPicDataPackage inData, CallbackDefs.VoidDelegate inCb)
        {
            Debug.Log("[PDS360ImageSphereObjController][DownloadImgThenAssignToSphere][Enter]");

            if (string.IsNullOrEmpty(inData.fileData.s3Key))
            {
                Debug.Log("[PDS360ImageSphereObjController][DownloadImgThenAssignToSphere] No S3 key, should use blob");
                displayer.RequestOpenPicFile(inData.fileData.name,
                          inData.fileData.underFolder,
                          inData.fileData.blobData,
                          new WebRequestDownloadComplete(
                              delegate (byte[] inRawData, string inPath) {
                                  Debug.Log("[PDS360ImageSphereObjController][DownloadImgThenAssignToSphere] Download image complete");
                                  if (null == displayer)
                                  {
                                      Debug.LogError("[PDS360ImageSphereObjController][DownloadImgThenAssignToSphere] Download image failed");
                                      if (null != gameObject)
                                      {
                                          Destroy(gameObject);
                                      }
                                  }
                                  else
                                  {
                                      displayer.OnDownloadPicComplete(inRawData, inPath);

                                      Renderer myRenderer = GetComponent<Renderer>();
                                      if (null != myRenderer)
                                      {
                                          // Reading .material gives this renderer its own material
                                          // instance, so the texture change stays on this object.
                                          myRenderer.material.mainTexture = displayer.CurrentTexture;
                                      }
                                      else
                                      {
                                          Debug.LogError("[PDS360ImageSphereObjController][DownloadImgThenAssignToSphere] Unable to get renderer");
                                      }

                                      if (inCb != null)
                                      {
                                          Debug.Log("[PDS360ImageSphereObjController][DownloadImgThenAssignToSphere] Execute callback");
                                          inCb();
                                      }
                                  }
                              }),
                          false);
            }
            else
            {
                Debug.Log("[PDS360ImageSphereObjController][DownloadImgThenAssignToSphere] Use S3 key");
                displayer.RequestPicByS3Key(inData.fileData.name,
                          inData.fileData.s3Key,
                          new WebRequestDownloadComplete(
                              delegate (byte[] inRawData, string inPath) {
                                  Debug.Log("[PDS360ImageSphereObjController][DownloadImgThenAssignToSphere] Download image complete");
                                  if (null == displayer)
                                  {
                                      Debug.LogError("[PDS360ImageSphereObjController][DownloadImgThenAssignToSphere] Download image failed");
                                      if (null != gameObject)
                                      {
                                          Destroy(gameObject);
                                      }
                                  }
                                  else
                                  {
                                      displayer.OnDownloadPicComplete(inRawData, inPath);

                                      Renderer myRenderer = GetComponent<Renderer>();
                                      if (null != myRenderer)
                                      {
                                          myRenderer.material.mainTexture = displayer.CurrentTexture;
                                      }
                                      else
                                      {
                                          Debug.LogError("[PDS360ImageSphereObjController][DownloadImgThenAssignToSphere] Unable to get renderer");
                                      }

                                      if (inCb != null)
                                      {
                                          Debug.Log("[PDS360ImageSphereObjController][DownloadImgThenAssignToSphere] Execute callback");
                                          inCb();
                                      }
                                  }
                              }));
            }

            Debug.Log("[PDS360ImageSphereObjController][DownloadImgThenAssignToSphere][Leave]");
        }

        /// <summary>
        /// Restores the parent window to its recorded scale and re-enables the owner name and title
        /// on its status bar. It then drops the reference and destroys the sphere, which triggers
        /// the cleanup in OnDisable. Requires parentPicWinRef to be set.
        /// </summary>
        public void OnExit360ModeBtnClick()
        {
            Debug.Log("[PDS360ImageSphereObjController][OnExit360ModeBtnClick][Enter]");

            parentPicWinRef.transform.localScale = parentWinOriginalScale;
            parentPicWinRef.StatusBar.StatusBarView.ReEnableOwnerName();
            parentPicWinRef.StatusBar.StatusBarView.ReEnableTitleText();
            parentPicWinRef = null;
            Destroy(gameObject);

            Debug.Log("[PDS360ImageSphereObjController][OnExit360ModeBtnClick][Leave]");
        }

        /// <summary>
        /// Runs only when the parent's status bar is a PDSStatusBarForPicWindowController. The
        /// parent returns to its recorded scale while publishing. When the publish callback fires,
        /// the parent shrinks to 0.0001 on every axis, the bar switches to the published color and
        /// the unpublish button, the loading circle hides and the delayed enter-360 message starts.
        /// </summary>
        public void OnPublishBtnClick()
        {
            Debug.Log("[PDS360ImageSphereObjController][OnPublishBtnClick][Enter]");

            PDSStatusBarForPicWindowController statusBarForPicWin = parentPicWinRef.StatusBar as PDSStatusBarForPicWindowController;
            if (null != statusBarForPicWin)
            {
                loadingCircleGo?.SetActive(true);

                parentPicWinRef.gameObject.transform.localScale = parentWinOriginalScale;
                statusBarForPicWin.StatusBarView.OnPublishBtnClick();
                statusBarForPicWin.OnPublishBtnClickIn360ModeWithCb(delegate 
                {
                    // Shrinks the parent window to near zero so it stays out of view while the
                    // sphere is open; OnExit360ModeBtnClick restores it.
                    parentPicWinRef.gameObject.transform.localScale = new Vector3(0.0001f, 0.0001f, 0.0001f);
                    barMesh.materials[0].SetColor("_BarColor", publishedBgColor);
                    SwitchToUnPublishBtn();

                    loadingCircleGo?.SetActive(false);

                    StartCoroutine(DelaySendMessageToOthers());
                });
            }

            Debug.Log("[PDS360ImageSphereObjController][OnPublishBtnClick][Leave]");
        }

        /// <summary>
        /// Uses the same status-bar type check as publishing but leaves the parent's scale alone.
        /// On completion the bar returns to the private color and the publish button.
        /// </summary>
        public void OnUnPublishBtnClick()
        {
            Debug.Log("[PDS360ImageSphereObjController][OnUnPublishBtnClick][Enter]");

            PDSStatusBarForPicWindowController statusBarForPicWin = parentPicWinRef.StatusBar as PDSStatusBarForPicWindowController;
            if (null != statusBarForPicWin)
            {
                loadingCircleGo?.SetActive(true);
                statusBarForPicWin.StatusBarView.OnUnPublishBtnClick();
                statusBarForPicWin.OnUnPublishBtnClickWithCb(delegate 
                {
                    barMesh.materials[0].SetColor("_BarColor", privateBgColor);
                    SwitchToPublishBtn();

                    loadingCircleGo?.SetActive(false);
                });
            }

            Debug.Log("[PDS360ImageSphereObjController][OnUnPublishBtnClick][Leave]");
        }

        /// <summary>
        /// Waits 2 seconds of real time, unaffected by Time.timeScale, then sends the parent
        /// window's published guid to ask others about entering 360 image mode. Does nothing if
        /// there is no parent window when it starts.
        /// </summary>
        private IEnumerator DelaySendMessageToOthers()
        {
            Debug.Log("[PDS360ImageSphereObjController][DelaySendMessageToOthers] User publish the pic window in 360 mode, send message to ask others to enter 360 mode or note");
            if (null != parentPicWinRef)
            {
                yield return new WaitForSecondsRealtime(2f);
                VRMeetingMultiplayerManager.instance.SendOwnerEnter360ImageMessage(parentPicWinRef.MyPublishedContentWindowData.guid);
            }
        }




        /// <summary>
        /// Runs the bar's auto-hide. While the bar is hovered the idle timer stays 0; otherwise it
        /// grows by frame time and hides the bar once it passes NOT_HOVER_TIMEOUT. A trigger
        /// release on either hand re-shows a hidden bar in front of the user and resets the timer.
        /// Example: at 60 frames per second, about 300 idle frames pass before the bar hides.
        /// </summary>
        private void Update()
        {
            if (userHoverBar)
            {
                userHoverTimer = 0f;
                // Returning early also skips the trigger check while the bar is hovered.
                return;
            }

            userHoverTimer += Time.deltaTime;
            if (userHoverTimer > NOT_HOVER_TIMEOUT && statusBarGo.activeSelf)
            {
                statusBarGo.SetActive(false);
            }

            if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT) ||
                VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT))
            {
                if (!statusBarGo.activeSelf)
                {
                    // Repositioned before activation so the bar appears at the new spot rather
                    // than its old one.
                    ShowInFrontOfUserHead();
                    statusBarGo.SetActive(true);
                }
                userHoverTimer = 0f;
            }
        }

        /// <summary>
        /// Only the first hover enter and the last hover exit are reported, so userHoverBar tells
        /// whether any hand is on the bar.
        /// </summary>
        public void OnFirstHandHoverEnterBar(Hand hand, InputInfo info)
        {
            userHoverBar = true;
        }

        public void OnLastHandHoverExitBar(Hand hand, InputInfo info)
        {
            userHoverBar = false;
        }

        /// <summary>
        /// Shows publish and hides unpublish; the null-conditional calls skip a missing button
        /// reference.
        /// </summary>
        private void SwitchToPublishBtn()
        {
            unpublishBtn?.gameObject.SetActive(false);
            publishBtn?.gameObject.SetActive(true);
        }
        private void SwitchToUnPublishBtn()
        {
            publishBtn?.gameObject.SetActive(false);
            unpublishBtn?.gameObject.SetActive(true);
        }

        /// <summary>
        /// Used for non-owners of a published window, who may neither publish nor unpublish it.
        /// </summary>
        private void HidePublishBtn()
        {
            unpublishBtn?.gameObject.SetActive(false);
            publishBtn?.gameObject.SetActive(false);
        }

        /// <summary>
        /// Reads the three hint strings for the current language; called on enable and when the
        /// language setting changes.
        /// </summary>
        private void SetupL10NTexts()
        {
            publishBtnHint.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_PublishBtn_HintText");
            unpublishBtnHint.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_UnPublishBtn_HintText");
            exit360ModeBtnHint.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_ContentWindow_WebViPlayer_Exit360ModeBtn_Hint");
        }

        /// <summary>
        /// Ignores null events and any setting other than Language.
        /// </summary>
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            if (null != inEvent)
            {
                switch (inEvent.settingItemId)
                {
                    case SettingsItemId.Language:
                        SetupL10NTexts();
                        break;
                }
            }
        }

        /// <summary>
        /// Creating or destroying another published window can change the counts the limits depend
        /// on, so button enablement is checked again.
        /// </summary>
        private void OnPDSCreatePublishedWindowFromOtherEvent(PDSCreatePublishedWindowFromOtherEvent inEvent)
        {
            CheckCanEnablePublishBtn();
        }

        private void OnPDSDestroyPublishedWindowEvent(PDSDestroyPublishedWindowEvent inEvent)
        {
            CheckCanEnablePublishBtn();
        }

        /// <summary>
        /// Enables both buttons, then disables publish when the published-picture count is over its
        /// limit. It disables unpublish when the private-picture count is over its limit, because
        /// unpublishing turns the window private. Disabled buttons stay visible; the Switch and
        /// Hide methods handle visibility.
        /// </summary>
        private void CheckCanEnablePublishBtn()
        {
            publishBtn?.SetBtnEnable(true);
            unpublishBtn?.SetBtnEnable(true);

            if (ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPublishedPicNumberLimit())
            {
                Debug.Log("[PDS360ImageSphereObjController][CheckCanEnablePublishBtn] Published Pic window number is over limit, disable PublishBtn");
                publishBtn?.SetBtnEnable(false);
            }
            else
            {
                Debug.Log("[PDS360ImageSphereObjController][CheckCanEnablePublishBtn] Published Pic window number is not over limit, endable PublishBtn");
                publishBtn?.SetBtnEnable(true);
            }

            if (ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPrivatePicNumberLimit())
            {
                Debug.Log("[PDS360ImageSphereObjController][CheckCanEnablePublishBtn] Private Pic window number is over limit, disable UnpublishBtn");
                unpublishBtn?.SetBtnEnable(false);
            }
            else
            {
                Debug.Log("[PDS360ImageSphereObjController][CheckCanEnablePublishBtn] Private Pic window number is NOT over limit, enable UnpublishBtn");
                unpublishBtn?.SetBtnEnable(true);
            }
        }
    }
}
