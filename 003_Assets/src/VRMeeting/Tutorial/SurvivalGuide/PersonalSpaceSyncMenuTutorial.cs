/*
 * Walks the user through the personal-space sync menu: it highlights the right wedge, then the
 * browser icon, and finishes when the web panel button is selected. StartTutorial subscribes to
 * five sync-menu events and spawns a highlight object whose first three children serve as the
 * wedge and browser highlights. UpdateTutorial keeps that object on the sync menu's current pose.
 * The event handlers switch the highlights and two instruction menus, which are parented under the
 * highlight, according to the isSyncMenuOpen, isRightWedgeOpen and syncMenuReopened flags.
 * StopTutorial tears this down, records progress and resumes personal music four seconds later.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Events;
using VRMeeting.Events.PersonalMusic;
using VRMeeting.Events.SurvivalGuide;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Menu;
using VRMeeting.SyncMenu;
using VRMeeting.SyncMenu.Panel;

namespace VRMeeting.Tutorial.SurvivalGuide
{
    public class PersonalSpaceSyncMenuTutorial : ITutorial
    {
        /// <summary>
        /// Completion flag, set by the first selection of the web panel button and returned by
        /// IsTutorialDone.
        /// </summary>
        private bool isPanelOpened = false;

        [SerializeField] private GameObject syncMenuHighlightPrefab;
        [SerializeField] private GameObject centerTutorialMenuPrefab;
        [SerializeField] private GameObject rightTutorialMenuPrefab;
        /// <summary>
        /// The menu offsets and Euler rotations (in degrees) are local to the highlight object, so
        /// the menus move with the sync menu.
        /// </summary>
        [SerializeField] private Vector3 centerMenuLocalPosition = new Vector3(0.4f, 0.35f, 0.123f);
        [SerializeField] private Vector3 rightMenuLocalPosition = new Vector3(0.4f, 0.35f, 0.123f);
        [SerializeField] private Vector3 centerMenuLocalRotation = new Vector3(0, 25, 0);
        [SerializeField] private Vector3 rightMenuLocalRotation = new Vector3(0, 25, 0);
        /// <summary>
        /// Menus are kept at least this far above the camera rig root in world Y.
        /// </summary>
        [SerializeField] private float minMenuHeight = 1.38f;

        [SerializeField] private GameObject celebrateVfxPrefab;

        private GameObject centerTutorialMenuObj;
        private GameObject rightTutorialMenuObj;
        private GameObject syncMenuHighlightObj;
        /// <summary>
        /// These three point at children of syncMenuHighlightObj, looked up by index in
        /// CreateSyncMenuHighlightObject.
        /// </summary>
        private GameObject leftWedgeHighlightObj;
        private GameObject rightWedgeHighlightObj;
        private GameObject browserHighlightObj;
        private bool isRightWedgeOpen = false;
        /// <summary>
        /// StartTutorial sets this to true, so the sync menu counts as open from the start.
        /// </summary>
        private bool isSyncMenuOpen = false;
        /// <summary>
        /// Becomes true on the first sync-menu open event after the start. From then on, closing
        /// the right wedge no longer brings back the center menu.
        /// </summary>
        private bool syncMenuReopened = false;

        /// <summary>
        /// Runs when the object is destroyed. It stops voice-over and removes the subscriptions
        /// only if the tutorial is unfinished. Once isPanelOpened is set, it does nothing.
        /// </summary>
        private void OnDestroy()
        {
            if (!IsTutorialDone())
            {
                EventBus.TriggerEvent(new TutorialVoiceOverStopEvent());
                EventBus.StopListeningEvent<PDSSyncMenuIsOpenedEvent>(OnOpenSyncMenu);
                EventBus.StopListeningEvent<PDSSyncMenuIsClosedEvent>(OnCloseSyncMenu);
                EventBus.StopListeningEvent<PDSOpenRightWedgeEvent>(OnOpenRightWedge);
                EventBus.StopListeningEvent<PDSCloseRightWedgeEvent>(OnCloseRightWedge);
                EventBus.StopListeningEvent<PDSPanelButtonSelectedEvent>(OnPanelButtonSelected);
            }
        }

        public override string TutorialName()
        {
            return "Survival Guide - Personal Space Sync Menu Tutorial";
        }

        public override string[] GetVoiceName()
        {
            return new string[] { "VO_Tutorial_Sync_Menu_Music" };
        }

        public override float GetVoiceDelay()
        {
            return 1f;
        }

        /// <summary>
        /// Only the web panel selection counts. OnDestroy also uses this value to decide whether to
        /// unsubscribe.
        /// </summary>
        public override bool IsTutorialDone()
        {
            return isPanelOpened;
        }

        public override void StartTutorial()
        {
            // Resets all flags so a restarted tutorial begins in the "menu open, wedge closed"
            // state.
            isPanelOpened = false;
            isRightWedgeOpen = false;
            isSyncMenuOpen = true;
            syncMenuReopened = false;

            EventBus.StartListeningEvent<PDSSyncMenuIsOpenedEvent>(OnOpenSyncMenu);
            EventBus.StartListeningEvent<PDSSyncMenuIsClosedEvent>(OnCloseSyncMenu);
            EventBus.StartListeningEvent<PDSOpenRightWedgeEvent>(OnOpenRightWedge);
            EventBus.StartListeningEvent<PDSCloseRightWedgeEvent>(OnCloseRightWedge);
            EventBus.StartListeningEvent<PDSPanelButtonSelectedEvent>(OnPanelButtonSelected);

            // The highlight must exist first: the next calls position it, switch its children and
            // parent the center menu under it. If it were missing, the menu would be created
            // unparented.
            CreateSyncMenuHighlightObject();
            UpdateTutorialTransform();
            HideLeftWedgeHighlight();
            HideRightWedgeHighlight();
            ShowSyncMenuTutorial();
        }

        /// <summary>
        /// Re-syncs the highlight pose on each call, because the sync menu can move.
        /// </summary>
        public override void UpdateTutorial()
        {
            UpdateTutorialTransform();
        }

        public override void StopTutorial()
        {
            EventBus.TriggerEvent(new TutorialVoiceOverStopEvent());
            // Menus go first, then the highlight they are parented to. Progress is saved before
            // the listeners are removed.
            DestroyTutorialMenu(centerTutorialMenuObj);
            DestroyTutorialMenu(rightTutorialMenuObj);
            DestroySyncMenuHighlightObject();
            SaveSurvivalGuideProgress();
            EventBus.StopListeningEvent<PDSSyncMenuIsOpenedEvent>(OnOpenSyncMenu);
            EventBus.StopListeningEvent<PDSSyncMenuIsClosedEvent>(OnCloseSyncMenu);
            EventBus.StopListeningEvent<PDSOpenRightWedgeEvent>(OnOpenRightWedge);
            EventBus.StopListeningEvent<PDSCloseRightWedgeEvent>(OnCloseRightWedge);
            EventBus.StopListeningEvent<PDSPanelButtonSelectedEvent>(OnPanelButtonSelected);
            // Resumes the music key that the teleport tutorial pauses. The coroutine runs on this
            // object, so it only fires if the object is still alive after four seconds.
            StartCoroutine(PlayerPreviousMusic());

            static System.Collections.IEnumerator PlayerPreviousMusic()
            {
                yield return new WaitForSeconds(4f);
                EventBus.TriggerEvent(new PersonalMusicPlayEvent("SyncMenuSurvivalGuide"));
            }
        }

        /// <summary>
        /// Sets the personal-space flag when the current room is personal and the general flag
        /// otherwise, then uploads. The completion callback only logs whether the upload succeeded.
        /// </summary>
        private void SaveSurvivalGuideProgress()
        {
            Debug.LogError("[PersonalSpaceSyncMenuTutorial::SaveSurvivalGuideProgress]");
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
            Debug.LogError("[PersonalSpaceSyncMenuTutorial::OnSaveProgressDataComplete] successful: " + successful);
        }

        /// <summary>
        /// On the first call it instantiates the prefab into menuObj (hence ref), places it under
        /// the highlight and lifts it to the minimum height. For example, with the rig at y=0 a
        /// menu landing at y=1.2 is raised to 1.38. Later calls only reactivate it, so the first
        /// placement stays. The panel-appear event fires on every call.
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
                    var minHeight = VRSystem.instance.CameraRigRoot.transform.position.y + minMenuHeight;
                    // The clamp works in world space after the local offset is applied, so only
                    // height changes. The local rotation is then set separately.
                    if (menuObj.transform.position.y < minHeight)
                    {
                        menuObj.transform.position = new Vector3(menuObj.transform.position.x, minHeight, menuObj.transform.position.z);
                    }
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
            if (menuObj != null)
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

        private void UpdateTutorialTransform()
        {
            if (syncMenuHighlightObj != null)
            {
                // Copies the static pose published by PDSSyncMenuController, including scale, so
                // the local menu offsets scale with it.
                syncMenuHighlightObj.transform.position = PDSSyncMenuController.SyncMenuPosition;
                syncMenuHighlightObj.transform.rotation = PDSSyncMenuController.SyncMenuRotation;
                syncMenuHighlightObj.transform.localScale = PDSSyncMenuController.SyncMenuScale;
            }
        }

        private void OnPanelButtonSelected(PDSPanelButtonSelectedEvent theEvent)
        {
            if (!isPanelOpened)
            {
                // Compares exact runtime types, so only PDSWebPanelButtonMenuController itself
                // counts and not a subclass. The isPanelOpened guard makes completion and the VFX
                // happen once.
                var currentButton = theEvent.selectedPanelButton.GetType();
                if (currentButton == typeof(PDSWebPanelButtonMenuController))
                {
                    EventBus.TriggerEvent(new SurvivalGuideStepCompletionEvent());
                    StartCoroutine(CreateCelebrateVfx());
                    isPanelOpened = true;
                }
            }
        }

        private void OnOpenSyncMenu(PDSSyncMenuIsOpenedEvent theEvent)
        {
            // Marks a reopen, so later right-wedge closes no longer re-show the center menu.
            syncMenuReopened = true;
            isSyncMenuOpen = true;
            ShowSyncMenuTutorial();
        }

        private void ShowSyncMenuTutorial()
        {
            // The right wedge is highlighted only while it is closed. The center menu is shown
            // either way.
            if (!isRightWedgeOpen)
            {
                ShowRightWedgeHighlight();
            }
            ShowTutorialMenu(centerTutorialMenuPrefab, ref centerTutorialMenuObj, centerMenuLocalPosition, centerMenuLocalRotation);
        }

        /// <summary>
        /// Hides both wedge highlights and both menus. The browser highlight is left as it is.
        /// </summary>
        private void OnCloseSyncMenu(PDSSyncMenuIsClosedEvent theEvent)
        {
            isSyncMenuOpen = false;
            HideLeftWedgeHighlight();
            HideRightWedgeHighlight();
            HideTutorialMenu(centerTutorialMenuObj);
            HideTutorialMenu(rightTutorialMenuObj);
        }

        /// <summary>
        /// Swaps the wedge highlights for the browser highlight and replaces the center menu with
        /// the right menu. The right menu appears only while the sync menu is open and the panel is
        /// not yet opened. The browser voice-over plays on each open.
        /// </summary>
        private void OnOpenRightWedge(PDSOpenRightWedgeEvent theEvent)
        {
            isRightWedgeOpen = true;
            HideLeftWedgeHighlight();
            HideRightWedgeHighlight();
            ShowBrowserIconHighlight();

            HideTutorialMenu(centerTutorialMenuObj);
            if (isSyncMenuOpen && !isPanelOpened)
            {
                ShowTutorialMenu(rightTutorialMenuPrefab, ref rightTutorialMenuObj, rightMenuLocalPosition, rightMenuLocalRotation);
            }
            EventBus.TriggerEvent(new TutorialVoiceOverPlayEvent("VO_Tutorial_Sync_Menu_Browser"));
        }

        private void OnCloseRightWedge(PDSCloseRightWedgeEvent theEvent)
        {
            // Voice-over is stopped only if an open had been recorded, so a close without a
            // matching open leaves other audio alone.
            if (isRightWedgeOpen)
            {
                EventBus.TriggerEvent(new TutorialVoiceOverStopEvent());
            }
            isRightWedgeOpen = false;
            if (isSyncMenuOpen)
            {
                ShowRightWedgeHighlight();
            }
            HideBrowserIconHighlight();

            HideTutorialMenu(rightTutorialMenuObj);
            // Example: right after start the center menu returns on close. After any sync-menu
            // reopen it stays hidden.
            if (isSyncMenuOpen && !syncMenuReopened)
            {
                ShowTutorialMenu(centerTutorialMenuPrefab, ref centerTutorialMenuObj, centerMenuLocalPosition, centerMenuLocalRotation);
            }
        }

        private void CreateSyncMenuHighlightObject()
        {
            // The prefab's child order is relied on: 0 is the right wedge, 1 the left wedge, 2 the
            // browser icon. The guard reuses an existing instance on restart.
            if (syncMenuHighlightObj == null)
            {
                syncMenuHighlightObj = Instantiate(syncMenuHighlightPrefab);
                rightWedgeHighlightObj = syncMenuHighlightObj.transform.GetChild(0).gameObject;
                leftWedgeHighlightObj = syncMenuHighlightObj.transform.GetChild(1).gameObject;
                browserHighlightObj = syncMenuHighlightObj.transform.GetChild(2).gameObject;
            }
        }

        private void DestroySyncMenuHighlightObject()
        {
            if (syncMenuHighlightObj != null)
            {
                Destroy(syncMenuHighlightObj);
            }
        }

        /// <summary>
        /// These helpers do nothing until CreateSyncMenuHighlightObject has assigned the children.
        /// </summary>
        private void HideLeftWedgeHighlight()
        {
            leftWedgeHighlightObj?.SetActive(false);
        }

        private void ShowRightWedgeHighlight()
        {
            rightWedgeHighlightObj?.SetActive(true);
        }

        private void HideRightWedgeHighlight()
        {
            rightWedgeHighlightObj?.SetActive(false);
        }

        private void ShowBrowserIconHighlight()
        {
            browserHighlightObj?.SetActive(true);
        }

        private void HideBrowserIconHighlight()
        {
            browserHighlightObj?.SetActive(false);
        }

        /// <summary>
        /// Parenting, zeroing the local position and unparenting drops the VFX at the highlight's
        /// origin without making it follow the highlight. It is destroyed two seconds later.
        /// </summary>
        private System.Collections.IEnumerator CreateCelebrateVfx()
        {
            GameObject vfx = Instantiate(celebrateVfxPrefab);
            vfx.transform.SetParent(syncMenuHighlightObj.transform);
            vfx.transform.localPosition = Vector3.zero;
            vfx.transform.SetParent(null);
            yield return new WaitForSeconds(2f);
            Destroy(vfx);
        }
    }
}
