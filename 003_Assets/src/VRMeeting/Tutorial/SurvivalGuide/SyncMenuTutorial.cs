/*
 * Walks the user through the sync menu by reacting to menu events on the EventBus. Highlight
 * objects mark the left and right wedges the user has not yet opened, and instruction boards sit
 * at fixed local offsets under a highlight root that follows the live sync menu pose on each
 * update. StartTutorial resets every flag, subscribes the handlers and builds the highlight root
 * before showing the first hints; the wedge and menu open/close handlers then switch which boards
 * and highlights are visible. Selecting a tool and a panel, or closing the menu through the app
 * menu button, completes the tutorial. StopTutorial destroys the created objects, records the pass
 * in saved data and unsubscribes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using CommonComponent;
using VRMeeting.VRLog;
using VRMeeting.SyncMenu;
using VRMeeting.Events;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.SurvivalGuide;

namespace VRMeeting.Tutorial.SurvivalGuide
{
    public class SyncMenuTutorial : ITutorial
    {
        /// <summary>
        /// Set when a tool button is selected and cleared only by StartTutorial; it is one half of
        /// the completion test and stops the left board from reappearing.
        /// </summary>
        private bool isToolOpened;
        private bool isPanelOpened;
        /// <summary>
        /// Alone enough to complete the tutorial; it also suppresses the per-side voice guidance
        /// when a wedge opens.
        /// </summary>
        private bool isSyncMenuClosedByAppMenuButton;
        /// <summary>
        /// "Ever" flags persist across wedge closes, unlike isLeftWedgeOpen/isRightWedgeOpen, and
        /// decide both the highlights shown and which center board appears.
        /// </summary>
        private bool isLeftWedgeEverOpened;
        private bool isRightWedgeEverOpened;

        /// <summary>
        /// Local poses relative to the highlight root; Unity serializes these private fields, so
        /// inspector values replace these defaults. The side boards mirror each other at x ±0.3 and
        /// yaw ±25 degrees, and sit 0.1 nearer than the center board.
        /// </summary>
        [SerializeField]
        private Vector3 centerMenuLocalPosition = new Vector3(0.0f, 0.3f, 0.3f);

        [SerializeField]
        private Vector3 leftMenuLocalPosition = new Vector3(-0.3f, 0.3f, 0.2f);

        [SerializeField]
        private Vector3 rightMenuLocalPosition = new Vector3(0.3f, 0.3f, 0.2f);

        [SerializeField]
        private Vector3 centerMenuLocalRotation = new Vector3(0.0f, 0.0f, 0.0f);

        [SerializeField]
        private Vector3 leftMenuLocalRotation = new Vector3(0.0f, -25.0f, 0.0f);

        [SerializeField]
        private Vector3 rightMenuLocalRotation = new Vector3(0.0f, 25.0f, 0.0f);

        /// <summary>
        /// The prefab needs at least two children: CreateSyncMenuHighlightObject takes child 0 as
        /// the right wedge highlight and child 1 as the left.
        /// </summary>
        [SerializeField]
        private GameObject syncMenuHighlightPrefab;

        [SerializeField]
        private GameObject centerTutorialMenuPrefab;

        [SerializeField]
        private GameObject leftTutorialMenuPrefab;

        [SerializeField]
        private GameObject rightTutorialMenuPrefab;

        [SerializeField]
        private GameObject closeSyncMenuBoardPrefab;

        [SerializeField]
        private GameObject celebrateVfxPrefab;

        /// <summary>
        /// Board instances are created lazily by ShowTutorialMenu and then only toggled active
        /// until StopTutorial destroys them.
        /// </summary>
        private GameObject centerTutorialMenuObj;
        private GameObject leftTutorialMenuObj;
        private GameObject rightTutorialMenuObj;
        private GameObject closeSyncMenuBoardObj;
        private GameObject syncMenuHighlightObj;
        private GameObject rightWedgeHighlightObj;
        private GameObject leftWedgeHighlightObj;

        private bool isLeftWedgeOpen;
        private bool isRightWedgeOpen;
        /// <summary>
        /// StartTutorial sets this to true, so the tutorial treats the menu as open when it begins.
        /// </summary>
        private bool isSyncMenuOpen;
        /// <summary>
        /// Once set by a reopen, the center and close boards are never shown again until the next
        /// StartTutorial; only the wedge highlights return.
        /// </summary>
        private bool syncMenuReopened;

        // 用來判斷用戶是否有依照語音導覽操作過兩側的sync menu
        private bool voiceOverHoldMenuConditionRight;
        /// <summary>
        /// Set only when the side's voice guidance actually played; both must be true before the
        /// close-menu voice prompt can play.
        /// </summary>
        private bool voiceOverHoldMenuConditionLeft;

        /// <summary>
        /// Once IsTutorialDone is true the handlers are not removed here; the voice stop event is
        /// sent in either case.
        /// </summary>
        private void OnDestroy()
        {
            if (!IsTutorialDone())
            {
                EventBus.StopListeningEvent<PDSSyncMenuIsOpenedEvent>(OnOpenSyncMenu);
                EventBus.StopListeningEvent<PDSSyncMenuIsClosedEvent>(OnCloseSyncMenu);
                EventBus.StopListeningEvent<PDSOpenLeftWedgeEvent>(OnOpenLeftWedge);
                EventBus.StopListeningEvent<PDSCloseLeftWedgeEvent>(OnCloseLeftWedge);
                EventBus.StopListeningEvent<PDSOpenRightWedgeEvent>(OnOpenRightWedge);
                EventBus.StopListeningEvent<PDSCloseRightWedgeEvent>(OnCloseRightWedge);
                EventBus.StopListeningEvent<PDSToolButtonSelectedEvent>(OnToolButtonSelected);
                EventBus.StopListeningEvent<PDSPanelButtonSelectedEvent>(OnPanelButtonSelected);
                EventBus.StopListeningEvent<PDSCloseSyncMenuByAppMenuBtnEvent>(OnSyncMenuClosedByAppMenuButton);
            }
            EventBus.TriggerEvent(new TutorialVoiceOverStopEvent()); //避免語音導覽繼續撥放
        }

        public override string TutorialName()
        {
            return "Survival Guide - Sync Menu Tutorial";
        }

        public override string[] GetVoiceName()
        {
            return new[] { "VO_Tutorial_Sync_Menu" };
        }
        
        public override float GetVoiceDelay()
        {
            return 1.0f;
        }

        /// <summary>
        /// Operator precedence makes this (tool &amp;&amp; panel) || closedByAppMenu. For example,
        /// tool=true, panel=false, closed=false gives false, while closed=true gives true whatever
        /// the other two are.
        /// </summary>
        public override bool IsTutorialDone()
        {
            return (isToolOpened && isPanelOpened || isSyncMenuClosedByAppMenuButton);
        }  

        /// <summary>
        /// Flags are reset before subscribing so handlers start from a clean state. The highlight
        /// root is created before UpdateTutorialTransform so it is posed before any board is
        /// parented to it. Both highlights are hidden and then ShowSyncMenuTutorial re-shows them
        /// from the flags; on a fresh start that means both highlights and the center board.
        /// </summary>
        public override void StartTutorial()
        {
            isToolOpened = false;
            isPanelOpened = false;
            isSyncMenuClosedByAppMenuButton = false;
            isLeftWedgeOpen = false;
            isRightWedgeOpen = false;
            isLeftWedgeEverOpened = false;
            isRightWedgeEverOpened = false;
            isSyncMenuOpen = true;
            syncMenuReopened = false;
            voiceOverHoldMenuConditionRight = false;
            voiceOverHoldMenuConditionLeft = false;

            EventBus.StartListeningEvent<PDSSyncMenuIsOpenedEvent>(OnOpenSyncMenu);
            EventBus.StartListeningEvent<PDSSyncMenuIsClosedEvent>(OnCloseSyncMenu);
            EventBus.StartListeningEvent<PDSOpenLeftWedgeEvent>(OnOpenLeftWedge);
            EventBus.StartListeningEvent<PDSCloseLeftWedgeEvent>(OnCloseLeftWedge);
            EventBus.StartListeningEvent<PDSOpenRightWedgeEvent>(OnOpenRightWedge);
            EventBus.StartListeningEvent<PDSCloseRightWedgeEvent>(OnCloseRightWedge);
            EventBus.StartListeningEvent<PDSToolButtonSelectedEvent>(OnToolButtonSelected);
            EventBus.StartListeningEvent<PDSPanelButtonSelectedEvent>(OnPanelButtonSelected);
            EventBus.StartListeningEvent<PDSCloseSyncMenuByAppMenuBtnEvent>(OnSyncMenuClosedByAppMenuButton);

            CreateSyncMenuHighlightObject();
            UpdateTutorialTransform();
            HideLeftWedgeHighlight();
            HideRightWedgeHighlight();

            ShowSyncMenuTutorial();
        }

        /// <summary>
        /// Runs each tick so the highlight root, and every board parented to it, tracks the current
        /// sync menu position, rotation and scale.
        /// </summary>
        public override void UpdateTutorial()
        {
            UpdateTutorialTransform();
        }

        public override void StopTutorial()
        {
            EventBus.TriggerEvent(new TutorialVoiceOverStopEvent()); //避免語音導覽繼續撥放
            
            // closeSyncMenuBoardObj is not destroyed by name; when it was parented to the
            // highlight root, destroying the root in the next call removes it together with the
            // other children.
            DestroyTutorialMenu(centerTutorialMenuObj);
            DestroyTutorialMenu(leftTutorialMenuObj);
            DestroyTutorialMenu(rightTutorialMenuObj);
            DestroySyncMenuHighlightObject();

            //Save file data
            SaveSurvivalGuideProgress();

            EventBus.StopListeningEvent<PDSSyncMenuIsOpenedEvent>(OnOpenSyncMenu);
            EventBus.StopListeningEvent<PDSSyncMenuIsClosedEvent>(OnCloseSyncMenu);
            EventBus.StopListeningEvent<PDSOpenLeftWedgeEvent>(OnOpenLeftWedge);
            EventBus.StopListeningEvent<PDSCloseLeftWedgeEvent>(OnCloseLeftWedge);
            EventBus.StopListeningEvent<PDSOpenRightWedgeEvent>(OnOpenRightWedge);
            EventBus.StopListeningEvent<PDSCloseRightWedgeEvent>(OnCloseRightWedge);
            EventBus.StopListeningEvent<PDSToolButtonSelectedEvent>(OnToolButtonSelected);
            EventBus.StopListeningEvent<PDSPanelButtonSelectedEvent>(OnPanelButtonSelected);
            EventBus.StopListeningEvent<PDSCloseSyncMenuByAppMenuBtnEvent>(OnSyncMenuClosedByAppMenuButton);
        }

        /// <summary>
        /// Chooses the pass flag by room type (personal or not), then saves asynchronously; the
        /// callback only logs the result.
        /// </summary>
        private void SaveSurvivalGuideProgress()
        {
            Debug.Log("[SyncMenuTutorial::SaveSurvivalGuideProgress]");
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.isPersonal)
            {
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialForPersonalSpacePassed = true;
            }
            else
            {
                VRMeetingDataManager.instance.PersonalSavedData.TotalData.SurvivalGuideTutorialPassed = true;
            }
            VRMeetingDataManager.instance.PersonalSavedData.SaveDataToServer(OnSaveProgressDataComplete);
        }

        private void OnSaveProgressDataComplete(bool successful)
        {
            Debug.Log("[SyncMenuTutorial::OnSaveProgressDataComplete] successful: " + successful);
        }

        /// <summary>
        /// menuObj is passed by ref so that a newly created instance is stored in the caller's
        /// field. On first use the board is created and parented at the given local pose; later
        /// calls only reactivate it without re-posing. If the highlight root is null, the board
        /// stays unparented at its prefab pose. The panel-appear event fires on every call,
        /// including reactivations.
        /// </summary>
        private void ShowTutorialMenu(GameObject menuPrefab, ref GameObject menuObj, Vector3 localPosition, Vector3 localRotation)
        {
            if (menuObj == null)
            {
                menuObj = Instantiate(menuPrefab);

                if (syncMenuHighlightObj != null)
                {
                    menuObj.transform.SetParent(syncMenuHighlightObj.transform);
                    menuObj.transform.localPosition = localPosition;
                    menuObj.transform.localRotation = Quaternion.Euler(localRotation);
                }
            }
            else
            {
                menuObj.SetActive(true);
            }
            EventBus.TriggerEvent(new SurvivalGuidePanelAppearEvent());
        }

        private void HideTutorialMenu(GameObject menuObj)
        {
            if(menuObj != null)
            {
                menuObj.SetActive(false);
            }
        }

        private void DestroyTutorialMenu(GameObject menuObj)
        {
            if (menuObj != null)
            {
                Destroy(menuObj);
            }
        }

        /// <summary>
        /// World pose and scale are copied from static properties on PDSSyncMenuController; does
        /// nothing until the highlight root exists.
        /// </summary>
        private void UpdateTutorialTransform()
        {
            if(syncMenuHighlightObj != null)
            {
                syncMenuHighlightObj.transform.position = PDSSyncMenuController.SyncMenuPosition;
                syncMenuHighlightObj.transform.rotation = PDSSyncMenuController.SyncMenuRotation;
                syncMenuHighlightObj.transform.localScale = PDSSyncMenuController.SyncMenuScale;
            }
        }

        /// <summary>
        /// The check comes before the assignment, so the step event and celebration fire only on
        /// the first selection; the voice stop is sent on every selection.
        /// </summary>
        private void OnToolButtonSelected(PDSToolButtonSelectedEvent theEvent)
        {
            if(!isToolOpened)
            {
                EventBus.TriggerEvent(new SurvivalGuideStepCompletionEvent());
                StartCoroutine(CreateCelebrateVfx());
            }
            isToolOpened = true;

            EventBus.TriggerEvent(new TutorialVoiceOverStopEvent()); //使用者完成此步驟，停止語音導覽
        }

        /// <summary>
        /// Same pattern as OnToolButtonSelected: the step event and effect fire once, and the voice
        /// stop fires on every selection.
        /// </summary>
        private void OnPanelButtonSelected(PDSPanelButtonSelectedEvent theEvent)
        {
            if (!isPanelOpened)
            {
                EventBus.TriggerEvent(new SurvivalGuideStepCompletionEvent());
                StartCoroutine(CreateCelebrateVfx());
            }
            isPanelOpened = true;

            EventBus.TriggerEvent(new TutorialVoiceOverStopEvent()); //使用者完成此步驟，停止語音導覽
        }

        /// <summary>
        /// There is no first-time guard, so each such event fires the step completion and a new
        /// celebration effect.
        /// </summary>
        private void OnSyncMenuClosedByAppMenuButton(PDSCloseSyncMenuByAppMenuBtnEvent theEvent)
        {
            Debug.Log("[SyncMenuTutorial::OnSyncMenuClosedByAppMenuButton]");
            isSyncMenuClosedByAppMenuButton = true;
            EventBus.TriggerEvent(new SurvivalGuideStepCompletionEvent());
            StartCoroutine(CreateCelebrateVfx());
        }

        /// <summary>
        /// Marks the menu as reopened before showing hints, so ShowSyncMenuTutorial restores the
        /// highlights of unvisited wedges but skips the center board.
        /// </summary>
        private void OnOpenSyncMenu(PDSSyncMenuIsOpenedEvent theEvent)
        {
            syncMenuReopened = true;
            isSyncMenuOpen = true;
            ShowSyncMenuTutorial();
        }

        /// <summary>
        /// A wedge highlight is shown only if that wedge was never opened and is not open now. The
        /// center board needs both wedges closed and no reopen. For example, after the left wedge
        /// was visited and the menu reopened, only the right highlight appears.
        /// </summary>
        private void ShowSyncMenuTutorial()
        {
            if(!isLeftWedgeEverOpened && !isLeftWedgeOpen)
            {
                ShowLeftWedgeHighlight();
            }
            if(!isRightWedgeEverOpened && !isRightWedgeOpen)
            {
                ShowRightWedgeHighlight();
            }
            if (!isLeftWedgeOpen && !isRightWedgeOpen && !syncMenuReopened)
            {
                ShowTutorialMenu(centerTutorialMenuPrefab, ref centerTutorialMenuObj, centerMenuLocalPosition, centerMenuLocalRotation);
            }
        }

        /// <summary>
        /// Hides every hint but leaves the "ever opened" and completion flags alone, so a later
        /// reopen resumes where the user left off.
        /// </summary>
        private void OnCloseSyncMenu(PDSSyncMenuIsClosedEvent theEvent)
        {
            isSyncMenuOpen = false;
            HideLeftWedgeHighlight();
            HideRightWedgeHighlight();
            HideTutorialMenu(centerTutorialMenuObj);
            HideTutorialMenu(closeSyncMenuBoardObj);
            HideTutorialMenu(leftTutorialMenuObj);
            HideTutorialMenu(rightTutorialMenuObj);          
        }

        /// <summary>
        /// Every other hint is hidden first so that only the left board can be visible while this
        /// wedge is open. The board appears only while the menu is open and no tool has been
        /// selected yet.
        /// </summary>
        private void OnOpenLeftWedge(PDSOpenLeftWedgeEvent theEvent)
        {
            isLeftWedgeOpen = true;
            isLeftWedgeEverOpened = true;
            HideLeftWedgeHighlight();
            HideRightWedgeHighlight();
            HideTutorialMenu(centerTutorialMenuObj);
            HideTutorialMenu(closeSyncMenuBoardObj);
            HideTutorialMenu(rightTutorialMenuObj);

            if(isSyncMenuOpen && !isToolOpened)
            {
                ShowTutorialMenu(leftTutorialMenuPrefab, ref leftTutorialMenuObj, leftMenuLocalPosition, leftMenuLocalRotation);

                // 如果是用OVR Sync Menu開啟Sync Menu，語音導覽一律不在此環節撥放
                if (!isSyncMenuClosedByAppMenuButton)
                {
                    EventBus.TriggerEvent(new TutorialVoiceOverPlayEvent("VO_Tutorial_Sync_Menu_Left_Side"));
                    voiceOverHoldMenuConditionLeft = true;
                }
            }
        }

        /// <summary>
        /// The voice stop and close-menu prompt run only when the wedge was recorded as open, so a
        /// close without a matching open stays silent. The prompt needs voice guidance to have
        /// played on both sides and no tool selected yet.
        /// </summary>
        private void OnCloseLeftWedge(PDSCloseLeftWedgeEvent theEvent)
        {
            if (isLeftWedgeOpen)
            {
                // 只要使用者在sync tool page就關閉Sync Menu，就會停止語音導覽
                EventBus.TriggerEvent(new TutorialVoiceOverStopEvent());

                // 使用者需要操作過左右兩側menu，且沒有完成側邊menu的docus（需要提示使用者關閉Sync Menu的語音導覽）
                if (voiceOverHoldMenuConditionLeft && voiceOverHoldMenuConditionRight && !isToolOpened)
                {
                    EventBus.TriggerEvent(new TutorialVoiceOverPlayEvent("VO_Tutorial_Close_Menu"));
                }
            }

            // After the close, highlights return only for wedges never opened. For example, if the
            // left was visited and the right was not, only the right highlight shows and the
            // center board reappears; once both have been visited, the close board is shown
            // instead.
            isLeftWedgeOpen = false;
            if (isSyncMenuOpen && !isLeftWedgeEverOpened)
            {
                ShowLeftWedgeHighlight();
            }
            if(isSyncMenuOpen && !isRightWedgeEverOpened)
            {
                ShowRightWedgeHighlight();
            }
            HideTutorialMenu(leftTutorialMenuObj);

            if (isSyncMenuOpen && !syncMenuReopened)
            {
                if (isLeftWedgeEverOpened && isRightWedgeEverOpened)
                {
                    ShowTutorialMenu(closeSyncMenuBoardPrefab, ref closeSyncMenuBoardObj, centerMenuLocalPosition, centerMenuLocalRotation);
                }
                else
                {
                    ShowTutorialMenu(centerTutorialMenuPrefab, ref centerTutorialMenuObj, centerMenuLocalPosition, centerMenuLocalRotation);
                }
            }           
        }

        /// <summary>
        /// Mirror of OnOpenLeftWedge, gated on isPanelOpened instead of isToolOpened.
        /// </summary>
        private void OnOpenRightWedge(PDSOpenRightWedgeEvent theEvent)
        {
            isRightWedgeOpen = true;
            isRightWedgeEverOpened = true;
            HideLeftWedgeHighlight();
            HideRightWedgeHighlight();
            HideTutorialMenu(centerTutorialMenuObj);
            HideTutorialMenu(closeSyncMenuBoardObj);
            HideTutorialMenu(leftTutorialMenuObj);

            if (isSyncMenuOpen && !isPanelOpened)
            {
                ShowTutorialMenu(rightTutorialMenuPrefab, ref rightTutorialMenuObj, rightMenuLocalPosition, rightMenuLocalRotation);

                // 如果是用OVR Sync Menu開啟Sync Menu，語音導覽一律不在此環節撥放
                if (!isSyncMenuClosedByAppMenuButton)
                {
                    EventBus.TriggerEvent(new TutorialVoiceOverPlayEvent("VO_Tutorial_Sync_Menu_Right_Side"));
                    voiceOverHoldMenuConditionRight = true;
                }
            }
        }

        /// <summary>
        /// Mirror of OnCloseLeftWedge; the close-menu prompt here is withheld once a panel has been
        /// selected rather than a tool.
        /// </summary>
        private void OnCloseRightWedge(PDSCloseRightWedgeEvent theEvent)
        {
            if (isRightWedgeOpen)
            {
                // 只要使用者在sync panel page就關閉Sync Menu，就會停止語音導覽
                EventBus.TriggerEvent(new TutorialVoiceOverStopEvent());

                // 使用者需要操作過左右兩側menu，且沒有完成側邊menu的docus（需要提示使用者關閉Sync Menu的語音導覽）
                if (voiceOverHoldMenuConditionLeft && voiceOverHoldMenuConditionRight && !isPanelOpened)
                {
                    EventBus.TriggerEvent(new TutorialVoiceOverPlayEvent("VO_Tutorial_Close_Menu"));
                }
            }

            isRightWedgeOpen = false;
            if (isSyncMenuOpen && !isLeftWedgeEverOpened)
            {
                ShowLeftWedgeHighlight();
            }
            if (isSyncMenuOpen && !isRightWedgeEverOpened)
            {
                ShowRightWedgeHighlight();
            }
            HideTutorialMenu(rightTutorialMenuObj);

            if (isSyncMenuOpen && !syncMenuReopened)
            {
                if (isLeftWedgeEverOpened && isRightWedgeEverOpened)
                {
                    ShowTutorialMenu(closeSyncMenuBoardPrefab, ref closeSyncMenuBoardObj, centerMenuLocalPosition, centerMenuLocalRotation);
                }
                else
                {
                    ShowTutorialMenu(centerTutorialMenuPrefab, ref centerTutorialMenuObj, centerMenuLocalPosition, centerMenuLocalRotation);
                }
            }
        }

        /// <summary>
        /// Runs only once per root; the wedge highlight references come from fixed child indices,
        /// so the prefab's child order decides which side each one controls.
        /// </summary>
        private void CreateSyncMenuHighlightObject()
        {
            if(syncMenuHighlightObj == null)
            {
                syncMenuHighlightObj = Instantiate(syncMenuHighlightPrefab);
                rightWedgeHighlightObj = syncMenuHighlightObj.transform.GetChild(0).gameObject;
                leftWedgeHighlightObj = syncMenuHighlightObj.transform.GetChild(1).gameObject;
            }
        }

        private void DestroySyncMenuHighlightObject()
        {
            if(syncMenuHighlightObj != null)
            {
                Destroy(syncMenuHighlightObj);
            }
        }

        private void ShowLeftWedgeHighlight()
        {
            if(leftWedgeHighlightObj != null)
            {
                leftWedgeHighlightObj.SetActive(true);
            }
        }

        private void HideLeftWedgeHighlight()
        {
            if(leftWedgeHighlightObj != null)
            {
                leftWedgeHighlightObj.SetActive(false);
            }
        }

        private void ShowRightWedgeHighlight()
        {
            if(rightWedgeHighlightObj != null)
            {
                rightWedgeHighlightObj.SetActive(true);
            }
        }

        private void HideRightWedgeHighlight()
        {
            if (rightWedgeHighlightObj != null)
            {
                rightWedgeHighlightObj.SetActive(false);
            }
        }

        /// <summary>
        /// The effect is parented to the highlight root only to place it at the root's origin via a
        /// zero local position. It is then detached, keeping its world position, so it lives on its
        /// own for two seconds and is destroyed even if the root goes away first.
        /// </summary>
        private IEnumerator CreateCelebrateVfx()
        {
            var vfx = Instantiate(celebrateVfxPrefab);
            vfx.transform.SetParent(syncMenuHighlightObj.transform);
            vfx.transform.localPosition = Vector3.zero;

            //Detach from parent so that vfx broken won't affect the progress of this tutorial.
            vfx.transform.SetParent(null);

            yield return new WaitForSeconds(2.0f); //Wait for the vfx animation to finish

            Destroy(vfx);
        }
    }
}
