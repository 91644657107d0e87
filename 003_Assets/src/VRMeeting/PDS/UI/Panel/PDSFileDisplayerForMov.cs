/*
 * Shows a movie file's details and opens it as a 2D or 360 movie window. Show locks the parent
 * file browser and disables both open buttons, then asks the web service for the movie's HLS data.
 * The reply decides whether the 360 button is shown, re-enables the buttons when the movie window
 * limit allows, and unlocks the browser. A click builds a PDSMovDataPackage from the shown file,
 * raises a window-creation event, closes the browser and raises a telemetry event. The file
 * browser is looked up from parentPanelGameObject on first use and cached, and one pending reply
 * callback is kept in a field.
 */
using CommonComponent;
using TMPro;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.PDS.UI.ContentWindow;
using VRMeeting.Events.TelemetryEvents;
using VRMeeting.Events.UI;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.PDS.UI.ContentWindow;
using static VRMeeting.Events.UI.FileOpUiEvents;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSFileDisplayerForMov : PDSFileDisplayerBase
    {
        [SerializeField]
        private InteractButton openAs360VideoBtn;

        [SerializeField]
        private TextMeshProUGUI openAs360BtnText;

        /// <summary>
        /// Receives the parsed HLS reply, or null when the request failed.
        /// </summary>
        private delegate void OnGetHlsData(MovieHlsData movHlsData);

        /// <summary>
        /// Holds the single pending reply callback. A new request overwrites it, and whichever
        /// reply comes first invokes and clears it, so later replies find nothing to call.
        /// </summary>
        private OnGetHlsData onGetMovieFileHlsDataCb = null;

        // parentPanelGameObject and this gameObject can be not the same
        private PDSPanelFileBrowserController fileBrowser = null;


        /// <summary>
        /// Passes no callbacks to the base Show. inCb, inErrCb and inUseThumbnail are not used
        /// here, and the final button state is set later inside the HLS reply callback.
        /// </summary>
        public override void Show(SingleFileData inFileData, object inOtherParam, CallbackDefs.ObjDelegate inCb = null, CallbackDefs.StringDelegate inErrCb = null, bool inUseThumbnail = false)
        {
            Debug.Log("[PDSFileDisplayerForMov][Show]");
            // Call the base show function to update the base UI texts
            base.Show(inFileData, inOtherParam, null, null, false);

            // Disable the button before show the data
            EnableOpenBtn(false);

            // 2D/360 Video: Disable the button before show the data
            EnableOpenAs360VideoBtn(false);

            // To prevent user click open button directly after chaning the file on the file displayer, then confuse the user
            if (null == fileBrowser)
            {
                // The controller is read from parentPanelGameObject once and cached in fileBrowser
                // for later calls, including from OpenMovieWindow.
                if (null != parentPanelGameObject)
                {
                    fileBrowser = parentPanelGameObject.GetComponent<PDSPanelFileBrowserController>();
                }
                else
                {
                    Debug.LogError("[PDSFileDisplayerForMov][Show] No parentPanelGameObject");
                }
            }
            if (null != fileBrowser)
            {
                // Blocks the file browser until the HLS reply arrives. The callback below unblocks
                // it on both success and error, because the error handler also invokes the
                // callback, passing null.
                fileBrowser.SetBlockerActive(true, true);
            }

            // 2D/360 Video: Get if the movie is a 360 video
            GetMovieFileHlsData(inFileData.name, inFileData.underFolder, (MovieHlsData inData) =>
            {
                // Example: is360Video false with Force360Video set gives true. A null reply gives
                // false whatever Force360Video is, so the 360 button stays hidden.
                bool tempIs360Video = false;
                if (null != inData)
                {
                    tempIs360Video = inData.is360Video;

                    // Force all movies to 360 mode
                    if (PDSContentWindowMovMenuController.Force360Video)
                    {
                        tempIs360Video = true;
                    }
                }
                Debug.Log("[PDSFileDisplayerForMov][Show] tempIs360Video : " + tempIs360Video);

                // 2D/360 Video: Enable/Disable the 360 video button after get the result from Server
                ShowOpenAs360VideoBtn(tempIs360Video);

                // Both buttons follow the window limit, not the 360 flag, so a hidden 360 button
                // is still enabled or disabled here.
                if (VRMeetingPDSContentWindowNumManager.Instance.IsOverPrivateAndPublishedMovNumberLimit())
                {
                    Debug.Log("[PDSFileDisplayerForMov][Show] Over limit, disable the open button");
                    EnableOpenBtn(false);
                    EnableOpenAs360VideoBtn(false);
                }
                else
                {
                    Debug.Log("[PDSFileDisplayerForMov][Show] Not over limit, enable the open button");
                    EnableOpenBtn(true);
                    EnableOpenAs360VideoBtn(true);
                }

                // After get the 360 response, allow the user to operate the file browser
                if (null != fileBrowser)
                {
                    fileBrowser.SetBlockerActive(false, true);
                }

                // 2D/360: Reset the text
                if (tempIs360Video && null != openBtnText)
                {
                    // Runs after EnableOpenAs360VideoBtn, which reruns SetupL10NTexts, so for 360
                    // movies this 2D label is the last text written to the open button in this
                    // callback.
                    openBtnText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_FileBrowser_Btn_Open_2DView");
                }
            });
        }

        private void GetMovieFileHlsData(string inFilename, string inUnderFolder, OnGetHlsData inCb)
        {
            Debug.Log("[PDSFileDisplayerForMov][GetMovieFileHlsData][Enter]");

            // Builds the request from the file name, folder, current file room token and the
            // user's profile id, falling back to the id "1" when no local user is set.
            FileNameTokenUid data = new FileNameTokenUid();
            data.filepath = inFilename;
            // 2D Mov: Need to add the underfolder data back
            data.underFolder = inUnderFolder;
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            if (null != VRMeetingDataManager.instance.UsersData.Me)
            {
                data.Uid = VRMeetingDataManager.instance.UsersData.Me.Profile.Id;
            }
            else
            {
                Debug.LogError("[PDSFileDisplayerForMov][GetMovieFileHlsData] Unable to get user ID");
                data.Uid = "1";
            }
            data.PageIndex = 1;

            // Stored before the request is sent, so either reply handler can find it.
            onGetMovieFileHlsDataCb = inCb;

            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            helper.OpenHlsMovieFileRequest(data, OnGetMovieFileHlsDataComplete, OnGetMovieFileHlsDataError);

            Debug.Log("[PDSFileDisplayerForMov][GetMovieFileHlsData][Leave]");
        }

        private void OnGetMovieFileHlsDataComplete(string inStr)
        {
            Debug.Log("[PDSFileDisplayerForMov][OnMovieHlsComplete]");
            // The parsed result goes to the callback whether or not parsing produced an object,
            // and the callback is then cleared.
            MovieHlsData tempHlsData = JsonUtility.FromJson<MovieHlsData>(inStr);
            if (null == tempHlsData)
            {
                Debug.LogError("[PDSFileDisplayerForMov][OnMovieHlsComplete] Unable to parse data, raw return str : " + inStr);
            }

            if (null != onGetMovieFileHlsDataCb)
            {
                onGetMovieFileHlsDataCb.Invoke(tempHlsData);
                onGetMovieFileHlsDataCb = null;
            }
        }

        private void OnGetMovieFileHlsDataError(string inErr)
        {
            // Reports failure by invoking the pending callback with null, which makes Show treat
            // the movie as 2D.
            Debug.LogError("[PDSFileDisplayerForMov][OnGetMovieFileHlsDataError] inErr : " + inErr);

            if (null != onGetMovieFileHlsDataCb)
            {
                onGetMovieFileHlsDataCb.Invoke(null);
                onGetMovieFileHlsDataCb = null;
            }
        }

        public void OnOpenBtnClick()
        {
            Debug.Log("[PDSFileDisplayerForMov][OnOpenBtnClick]");
            OpenMovieWindow(false);
        }

        public void OnOpenAs360BtnClick()
        {
            Debug.Log("[PDSFileDisplayerForMov][OnOpenAs360BtnClick]");
            OpenMovieWindow(true);
        }

        private void OpenMovieWindow(bool inOpenAs360Video)
        {
            // Creates the window for fileData; inOpenAs360Video only sets isOpenWith360Mode on the
            // package.
            Debug.Log("[PDSFileDisplayerForMov][OpenMovieWindow] inOpenAs360Video : " + inOpenAs360Video);
            // Request to create movie
            PDSMovDataPackage package = new PDSMovDataPackage(fileData);

            // For Open Mode only
            package.isOpenWith360Mode = inOpenAs360Video;

            if (null == fileBrowser)
            {
                if (null != parentPanelGameObject)
                {
                    fileBrowser = parentPanelGameObject.GetComponent<PDSPanelFileBrowserController>();
                }
                else
                {
                    Debug.LogError("[PDSFileDisplayerForMov][OpenMovieWindow] No parentPanelGameObject");
                }
            }
            // If the file browser is dragging, make it stop then the file browser will be put into a stack and will not be closed
            if (null != fileBrowser && fileBrowser.StatusBar.IsDragging())
            {
                Debug.Log("[PDSFileDisplayerForMov][OpenMovieWindow] The file browser is dragging, need to stop drag to put it in a new stack then create new content window");
                fileBrowser.StatusBar.StopDragging();
            }

            // Viewer Mode: Create content window in specific transform depends on where viewer camera looks at, instead of follow the file browser
            if (VRSystem.instance.IsNonVRMode && parentPanelGameObject != null)
            {
                Debug.Log("[PDSFileDisplayerForMov][OnOpenBtnClick] Create content window in specific transform in viewer mode.");
                // In non-VR mode a temporary GameObject is moved 1 unit in front of the view
                // camera, and its position and rotation are passed to the event. Otherwise the
                // event is given parentPanelGameObject to place the window from.
                GameObject tempObj = new GameObject();
                NoneVRPlayerUtils.MoveInFrontOfViewCameraImmediately(tempObj.transform, 1f);
                EventBus.TriggerEvent(new PDSCreateMovFileWindowEvent(CommonComponent.Hand.RIGHT, package, tempObj.transform.position, tempObj.transform.rotation, false, null));
            }
            else
            {
                EventBus.TriggerEvent(new PDSCreateMovFileWindowEvent(CommonComponent.Hand.RIGHT, parentPanelGameObject, package));
            }

            // If it's over the limit, don't enable the last button
            if (VRMeetingPDSContentWindowNumManager.Instance.IsOverPrivateAndPublishedMovNumberLimit())
            {
                Debug.Log("[PDSFileDisplayerForMov][OpenMovieWindow] Over limit, disable the open button");
                // Only the 2D open button is updated after opening; the 360 button keeps the state
                // set in Show.
                EnableOpenBtn(false);
            }
            else
            {
                Debug.Log("[PDSFileDisplayerForMov][OpenMovieWindow] Not over limit, enable the open button");
                EnableOpenBtn(true);
            }

            // Close the file browser after open the movie file
            if (null != fileBrowser)
            {
                Debug.Log("[PDSFileDisplayerForMov][OpenMovieWindow] Try to close file browser when open a content window");
                // The browser is closed on every open, whether 2D or 360.
                fileBrowser.OnCloseBtnPressUp();
            }
            else
            {
                Debug.LogError("[PDSFileDisplayerForMov][OpenMovieWindow] parentPanelGameObject is not a file browser");
            }

            // Send telemetry
            Debug.Log("[PDSFileDisplayerForMov][OpenMovieWindow] Send telemetry");
            // Telemetry is sent for every open, after the window event is raised, whether or not a
            // browser was found.
            EventBus.TriggerEvent(new TelemetryOpenFileRequestEvent(FileType.Movie));
        }

        private void ShowOpenAs360VideoBtn(bool inShow)
        {
            // Update UI
            if (null != openAs360VideoBtn)
            {
                // SetActive is called only when the requested state differs from activeSelf.
                if (inShow != openAs360VideoBtn.gameObject.activeSelf)
                {
                    openAs360VideoBtn.gameObject.SetActive(inShow);
                }
            }
        }

        private void EnableOpenAs360VideoBtn(bool inEnable)
        {
            // Update UI
            if (null != openAs360VideoBtn)
            {
                // Each enable change also reruns SetupL10NTexts, rewriting the button labels.
                openAs360VideoBtn.SetBtnEnable(inEnable);
            }

            SetupL10NTexts();
        }

        protected override void SetupL10NTexts()
        {
            base.SetupL10NTexts();

            if (null != openAs360BtnText)
            {
                // The text object is deactivated, given the localized 360 label, then reactivated.
                openAs360BtnText.gameObject.SetActive(false);
                openAs360BtnText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_FileBrowser_Btn_Open_360video");
                openAs360BtnText.gameObject.SetActive(true);
            }
        }

        private void OnDestroy()
        {
            // With the callback cleared, a reply arriving after destruction finds nothing to
            // invoke.
            onGetMovieFileHlsDataCb = null;
        }
    }
}
