/*
 * Shows a tutorial card in world space that follows a stacked UI object each frame and shows one
 * input-specific board. When the card should not be seen, it is moved far below the scene.
 * OnEnable picks the board, parks the card, localizes the close text and subscribes to settings
 * changes; OnDisable stops coroutines and unsubscribes. FollowUi sets the target and, when the
 * target changes, flashes the background images after a short delay. Update copies the target's
 * pose unless casting, big-screen size or a pending text refresh hides the card. With no target,
 * Update deactivates the card.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using DG.Tweening;
using VRMeeting.PDS.UI.Common;
using VRMeeting.Events.PDS;

namespace VRMeeting.PDS.UI
{
    public class PDSTutorialCard : MonoBehaviour
    {
        /// <summary>
        /// After SwitchBoardByDevice runs, at most one of these eight boards is active. All eight
        /// must be assigned, because that method calls SetActive on each of them without a null
        /// check.
        /// </summary>
        [SerializeField] protected GameObject boardForVive;
        [SerializeField] protected GameObject boardForJoystick;
        [SerializeField] protected GameObject boardForOculusQuest;
        [SerializeField] protected GameObject boardForFocus6Dof;
        [SerializeField] protected GameObject boardForFocus3Dof;
        [SerializeField] protected GameObject boardForSunrise;
        [SerializeField] protected GameObject boardForPac;
        [SerializeField] protected GameObject boardForHandTracking;

        [SerializeField] protected GameObject pivot; // UI board content need to copy this pivot, because we use flat visual body now
        [SerializeField] protected GameObject backboard;
        [SerializeField] Vector3 BackBoardPosFor05Scale; //backboard.transform.localPosition
        [SerializeField] Vector3 BackBoardPosFor1Scale; //backboard.transform.localPosition
        [SerializeField] protected Vector3 BackBoardPosFor2Scale; //backboard.transform.localPosition
        [SerializeField] Vector3 BackBoardPosFor4Scale; //backboard.transform.localPosition
        [SerializeField] Vector3 BackBoardPosFor8Scale; //backboard.transform.localPosition

        [SerializeField] TextMeshProUGUI closeBtnText;
        [SerializeField] UnityEngine.UI.Image[] bgImgs;
        [SerializeField] Color bgImgInitColor;
        [SerializeField] Color bgImgEndColor;

        /// <summary>
        /// Set in Awake, which Unity runs before the first OnEnable, so OnEnable and Update can use
        /// it directly.
        /// </summary>
        protected Transform cachedTrans;

        /// <summary>
        /// A null followUi makes Update deactivate the card. followWindow is the same object cast
        /// to a content window, and is null when the target is not one. isPanel is set to true in
        /// FollowUi when the target is a panel controller.
        /// </summary>
        protected PDSUiStackObj followUi;
        protected ContentWindow.PDSContentWindowBaseController followWindow;
        protected bool isPanel;

        /// <summary>
        /// Set by SetupL10nString and cleared when a DelayUpdateText run reaches its end. While it
        /// is true, Update keeps the card parked out of sight.
        /// </summary>
        bool isSettingUpL10nStrings = false;
        /// <summary>
        /// These handles let ChangeBgColor and OnDestroy stop a pending or running background
        /// flash.
        /// </summary>
        Coroutine changeBgColorCoroutine;

        Sequence changeColorSeq;

        protected virtual void Awake()
        {
            cachedTrans = this.transform;
        }

        protected virtual void Start()
        {
        }

        protected virtual void OnEnable()
        {
            // The board is chosen first. The card is then parked at y = -1000 so it is not seen in
            // a stale place; the next Update either copies the target's pose or, with no target,
            // deactivates the card.
            SwitchBoardByDevice();

            cachedTrans.position = new Vector3(0f, -1000f, 0f);

            SetupL10N();

            // Paired with the unsubscribe in OnDisable, so a disabled card does not react to
            // settings changes.
            CommonComponent.EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        protected virtual void OnDisable()
        {
            // This also stops DelayUpdateText runs part-way. Their final step that clears
            // isSettingUpL10nStrings then does not run, so the flag stays as it was until another
            // run finishes. DOTween sequences that have already started are not stopped here.
            StopAllCoroutines();

            CommonComponent.EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        protected virtual void OnDestroy()
        {
            // Killing the sequence keeps it from tweening images after this component is
            // destroyed.
            if(null != changeColorSeq)
            {
                changeColorSeq.Kill();
                changeColorSeq = null;
            }

            if(null != changeBgColorCoroutine)
            {
                StopCoroutine(changeBgColorCoroutine);
                changeBgColorCoroutine = null;
            }
        }

        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            if (null != inEvent)
            {
                // Only a Language change matters here. It re-localizes the close text; any other
                // setting id is ignored.
                switch (inEvent.settingItemId)
                {
                    case SettingsItemId.Language:
                        Debug.Log("[PDSTutorialCard][OnPDSSettingsChangedEvent] Language changed to lang : " + (string)inEvent.newSettingValue);
                        SetupL10N();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// The text component is disabled while the string is swapped. ForceMeshUpdate's first
        /// argument makes TextMeshPro rebuild the mesh even though the component is disabled, so
        /// the new string's mesh is ready before the component is enabled again.
        /// </summary>
        protected virtual void SetupL10N()
        {
            if (null != closeBtnText)
            {
                closeBtnText.enabled = false;

                closeBtnText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_MessageMenu_Btn_Close");
                closeBtnText.ForceMeshUpdate(true, false);

                closeBtnText.enabled = true;
            }
        }

        /// <summary>
        /// Pairs each text with the string at the same index. A null or empty string becomes a
        /// single space. A non-empty string is applied only when the text's third ancestor exists
        /// and is activeSelf; otherwise that text is left unchanged. For example, with targets [A,
        /// B] and strings ["", "Hi"], A gets " " and B gets "Hi" only if its great-grandparent is
        /// active.
        /// </summary>
        protected void SetupL10nString(TextMeshProUGUI[] inTargetStrings, string[] inStrs)
        {
            if (null != inTargetStrings)
            {
                isSettingUpL10nStrings = true;

                for (int i = 0; i < inTargetStrings.Length; i++)
                {
                    if (string.IsNullOrEmpty(inStrs[i]))
                    {
                        Debug.Log("[PDSTutorialCard][SetupL10nString] inStr is null or empty, no need to delay update, set empty text to : " + inTargetStrings[i].gameObject.name);
                        StartCoroutine(DelayUpdateText(inTargetStrings[i], " "));
                    }
                    else
                    {
                        if(null != inTargetStrings[i].transform.parent &&
                            null != inTargetStrings[i].transform.parent.parent &&
                            null != inTargetStrings[i].transform.parent.parent.parent &&
                            inTargetStrings[i].transform.parent.parent.parent.gameObject.activeSelf)
                        {
                            StartCoroutine(DelayUpdateText(inTargetStrings[i], inStrs[i]));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// If the text is inactive, it waits one frame, assigns the string and activates the
        /// object. If the text is active, it goes through three frame waits: clear the text and
        /// deactivate, then force a mesh rebuild and reactivate, then assign the string. During
        /// this time Update keeps the card parked.
        /// </summary>
        IEnumerator DelayUpdateText(TextMeshProUGUI inTargetString, string inStr)
        {
            if (null != inTargetString)
            {
                if (!inTargetString.gameObject.activeSelf)
                {
                    yield return null;
                    inTargetString.text = inStr;
                    inTargetString.gameObject.SetActive(true);
                    Debug.Log("[PDSTutorialCard][DelayUpdateText] Text GO : " + inTargetString.gameObject.name + " was inactive, active it, and assign string : " + inTargetString.text);
                }
                else
                {
                    // Passing true also finds inactive sub-meshes. DestroyImmediate removes them
                    // at once, before the next frame, so TextMeshPro builds fresh sub-meshes for
                    // the new string.
                    foreach (TMP_SubMeshUI subMesh in inTargetString.GetComponentsInChildren<TMP_SubMeshUI>(true))
                    {
                        DestroyImmediate(subMesh.gameObject);
                    }

                    yield return null;
                    inTargetString.text = null;
                    inTargetString.gameObject.SetActive(false);
                    Debug.Log("[PDSTutorialCard][DelayUpdateText] Deactive GO : " + inTargetString.gameObject.name);

                    yield return null;
                    inTargetString.ForceMeshUpdate(true, false);
                    inTargetString.gameObject.SetActive(true);
                    Debug.Log("[PDSTutorialCard][DelayUpdateText] Forced update text meshes and active GO : " + inTargetString.gameObject.name);

                    yield return null;
                    inTargetString.text = inStr;
                    Debug.Log("[PDSTutorialCard][DelayUpdateText] Reassign string : " + inTargetString.text);
                }
            }
            
            // Reached even when the target is null, and cleared by whichever run finishes first.
            isSettingUpL10nStrings = false;
        }

        /// <summary>
        /// First turns off all eight boards. Detected hand tracking takes priority and shows the
        /// hand-tracking board. Otherwise the board is chosen by headset. The right controller
        /// manager is used if it reports the dominant hand, otherwise the left one. Its render type
        /// stays NotDefined when the chosen manager is null. A headset not listed in the switch
        /// leaves every board inactive.
        /// </summary>
        protected virtual void SwitchBoardByDevice()
        {
            boardForVive.SetActive(false);
            boardForJoystick.SetActive(false);
            boardForOculusQuest.SetActive(false);
            boardForFocus6Dof.SetActive(false);
            boardForFocus3Dof.SetActive(false);
            boardForSunrise.SetActive(false);
            boardForPac.SetActive(false);
            boardForHandTracking.SetActive(false);

            if(CommonComponent.HandTracking.HandTrackingSystem.instance.IsDetectedHandTracking)
            {
                Debug.Log("[PDSTutorialCard][SwitchBoardByDevice] hand tracking is on");
                boardForHandTracking.SetActive(true);
                return;
            }
            
            Debug.Log("[PDSTutorialCard][SwitchBoardByDevice] device : " + CommonComponent.VRSystem.instance.CurrentHeadSetDevice.ToString());

            var tempControllerManager = CommonComponent.VRSystem.instance.RightControllerManager.isDominantHand ? CommonComponent.VRSystem.instance.RightControllerManager : CommonComponent.VRSystem.instance.LeftControllerManager;
            var tempDominantControllerRenderType = CommonComponent.VRControllerRenderModelType.NotDefined;
            
            if (null != tempControllerManager)
            {
                tempDominantControllerRenderType = tempControllerManager.GetRenderModelType();
            }
            Debug.Log("[PDSTutorialCard][SwitchBoardByDevice] tempDominantControllerRenderType : " + tempDominantControllerRenderType.ToString());
            //special case: focus3dof and somehow the controller is phone
            switch (CommonComponent.VRSystem.instance.CurrentHeadSetDevice)
            {
                case CommonComponent.VRHeadSetDevice.Focus:
                case CommonComponent.VRHeadSetDevice.Hubble:
                    // The 6DoF board is the default, and is also used when there is no controller
                    // manager. A 3DoF controller shows the 3DoF board, unless its render model is
                    // Phone, which shows boardForPac instead. For example, tracking Dof3 with
                    // render type Phone shows boardForPac.
                    bool isSwitchBy6Dof = true;

                    if (null != tempControllerManager)
                    {
                        if (tempControllerManager.TrackingType() == CommonComponent.ControllerTrackingType.Dof3)
                        {
                            isSwitchBy6Dof = false;
                        }
                    }
                    if (isSwitchBy6Dof)
                    {
                        boardForFocus6Dof.SetActive(true);
                        break;
                    }
                    else
                    {
                        if (CommonComponent.VRControllerRenderModelType.Phone == tempDominantControllerRenderType)
                        {
                            boardForPac.SetActive(true);
                            break;
                        }
                        else
                        {
                            boardForFocus3Dof.SetActive(true);
                        }
                    }
                    break;
                case CommonComponent.VRHeadSetDevice.Vive:
                case CommonComponent.VRHeadSetDevice.VivePro:
                case CommonComponent.VRHeadSetDevice.VivePro2:
                    boardForVive.SetActive(true);
                    break;
                case CommonComponent.VRHeadSetDevice.Horus:
                case CommonComponent.VRHeadSetDevice.Oculus:
                case CommonComponent.VRHeadSetDevice.Index:
                    boardForJoystick.SetActive(true);
                    break;
                case CommonComponent.VRHeadSetDevice.OculusQuest:
                    boardForOculusQuest.SetActive(true);
                    break;
                case CommonComponent.VRHeadSetDevice.Sunrise:
                case CommonComponent.VRHeadSetDevice.Eyra:
                case CommonComponent.VRHeadSetDevice.Sunrise15:
                    boardForSunrise.SetActive(true);
                    break;
            }
        }

        /// <summary>
        /// The flash runs only when a non-null target differs from the current one. Passing null
        /// clears the target, and Update then deactivates the card. followWindow and isPanel are
        /// updated only when the new target is non-null. The pivot scale is reset to one on every
        /// non-null call.
        /// </summary>
        public virtual void FollowUi(PDSUiStackObj inUi)
        {
            if(null != inUi && followUi != inUi)
            {
                ChangeBgColor();
            }

            followUi = inUi;

            if(null != followUi)
            {
                followWindow = followUi as ContentWindow.PDSContentWindowBaseController;

                if(null != pivot)
                {
                    pivot.transform.localScale = Vector3.one;
                }
                Debug.Log("[PDSTutorialCard][FollowUi] follow UI : " + followUi.gameObject.GetInstanceID());

                if(followUi is Panel.PDSPanelBaseController)
                {
                    isPanel = true;
                    Debug.Log("[PDSTutorialCard][FollowUi] UI is panel");
                }
            }
        }

        /// <summary>
        /// The checks run in this order. Each hiding case parks the card at y = -1000 instead of
        /// deactivating it, so the card starts following again once the condition clears.
        /// Deactivating the card when there is no target triggers OnDisable.
        /// </summary>
        protected virtual void Update()
        {
            if(null == followUi)
            {
                if(this.gameObject.activeSelf)
                {
                    this.gameObject.SetActive(false);
                }
                return;
            }

            // If tutorial is casted to another big screen, move it out of sight right away.
            if(null != followWindow && followWindow.IsCastingToAnyBigScreen())
            {
                cachedTrans.position = new Vector3(0f, -1000f, 0f);
                return;
            }

            if(followUi.IsSizeAsBigScreen())
            {
                cachedTrans.position = new Vector3(0f, -1000f, 0f);
                return;
            }

            if(isSettingUpL10nStrings)
            {
                cachedTrans.position = new Vector3(0f, -1000f, 0f);
                return;
            }

            // Position and rotation are world values, but scale copies the target's localScale,
            // not its world scale.
            cachedTrans.position = followUi.transform.position;
            cachedTrans.rotation = followUi.transform.rotation;
            cachedTrans.localScale = followUi.transform.localScale;
        }

        /// <summary>
        /// Only re-shows the status bar's open-tutorial button; this method does not hide or
        /// deactivate the card itself.
        /// </summary>
        public virtual void OnCloseBtnClick()
        {
            if(null != followUi &&
            null != followUi.StatusBar &&
            null != followUi.StatusBar.StatusBarView)
            {
                followUi.StatusBar.ShowOpenTutorialCardBtn(true);
            }
        }

        /// <summary>
        /// Kills the running sequence and restarts the coroutine, so repeated calls restart the
        /// one-second delay.
        /// </summary>
        public void ChangeBgColor()
        {
            Debug.Log("[PDSTutorialCard][ChangeBgColor][Enter]");
            
            if(null != changeColorSeq)
            {
                changeColorSeq.Kill();
            }

            if(null != changeBgColorCoroutine)
            {
                StopCoroutine(changeBgColorCoroutine);
                changeBgColorCoroutine = null;
            }

            changeBgColorCoroutine = StartCoroutine(ChangeBgColorCoroutine());

            Debug.Log("[PDSTutorialCard][ChangeBgColor][Leave]");
        }

        /// <summary>
        /// Waits one second of unscaled time, so time scaling does not stretch the delay. It then
        /// sets each active image to its start colour and builds a sequence for it: 0.2 s to the
        /// end colour, a 1 s hold, then 0.2 s back, 1.4 s in all. changeColorSeq ends up holding
        /// the last sequence built.
        /// </summary>
        IEnumerator ChangeBgColorCoroutine()
        {
            Debug.Log("[PDSTutorialCard][ChangeBgColorCoroutine][Enter]");

            float tempTimer = 0f;

            while(tempTimer < 1.0f)
            {
                tempTimer += Time.unscaledDeltaTime;
                yield return null;
            }

            if (null != bgImgs)
            {
                for (int i = 0; i < bgImgs.Length; i++)
                {
                    if (bgImgs[i].gameObject.activeSelf)
                    {
                        bgImgs[i].color = bgImgInitColor;

                        changeColorSeq = DOTween.Sequence();
                        changeColorSeq.Append(bgImgs[i].DOColor(bgImgEndColor, 0.2f));
                        changeColorSeq.AppendInterval(1.0f);
                        changeColorSeq.Append(bgImgs[i].DOColor(bgImgInitColor, 0.2f));
                    }
                }
            }

            Debug.Log("[PDSTutorialCard][ChangeBgColorCoroutine][Leave]");
        }

        /// <summary>
        /// Returns 0 with no target. Otherwise it returns the instance ID of the target's
        /// GameObject, the same ID FollowUi logs.
        /// </summary>
        public int GetFollowUiId()
        {
            if(null == followUi)
            {
                return 0;
            }

            return followUi.gameObject.GetInstanceID();
        }
    }
}
