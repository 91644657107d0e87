/*
 * Teaches the user to open the sync menu with the application-menu button. StartTutorial resets
 * state, highlights that button on both controller models, spawns an instruction menu in front of
 * the headset, and subscribes to PDSSyncMenuIsOpenedEvent. While the step runs, UpdateTutorial
 * pulses both controllers every two seconds. When the event arrives, the handler marks the step
 * done and raises a step-completion event. StopTutorial then unsubscribes, plays a short
 * celebration effect where the menu stood, destroys the menu and removes the highlights. If the
 * object is destroyed before completion, OnDestroy stops the voice-over and drops the
 * subscription.
 */
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using VRMeeting.Tutorial;
using VRMeeting.Menu;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.SurvivalGuide;
using VRMeeting.Events;
using UnityEngine;

namespace VRMeeting.Tutorial.SurvivalGuide
{
    public class SyncMenuButtonTutorial : ITutorial
    {
        [SerializeField]
        private GameObject tutorialMenuPrefab;

        [SerializeField]
        private GameObject celebrateVfxPrefab;

        [SerializeField]
        private float menuDistanceToUser = 1f;

        [SerializeField]
        private float minMenuHeight;

        private GameObject tutorialMenuObj;
        private bool isSyncMenuOpened = false;

        private float hapticPulseTimePeriod = 2f;
        private float hapticPulseKeepTime = 0.5f;
        private float currentTime = 0f;
        
        private void OnDestroy()
        {
            // Cleanup runs only when the sync menu was never opened, so the voice-over is cut off
            // and the handler is not left registered on the event bus.
            if (!IsTutorialDone())
            {
                CommonComponent.EventBus.TriggerEvent(new TutorialVoiceOverStopEvent());
                EventBus.StopListeningEvent<PDSSyncMenuIsOpenedEvent>(OnOpenSyncMenu);
            }
        }

        public override string TutorialName()
        {
            return "Survival Guide - Sync Menu Button Tutorial";
        }

        /// <summary>
        /// Voice clip names for this step.
        /// </summary>
        public override string[] GetVoiceName()
        {
            return new string[] { "VO_Tutorial_Sync_Button" };
        }

        public override bool IsTutorialDone()
        {
            return isSyncMenuOpened;
        }

        public override void StartTutorial()
        {
            isSyncMenuOpened = false;
            currentTime = 0f;

            ShowSyncMenuButtonHighlight();
            CreateTutorialMenu();
            EventBus.StartListeningEvent<PDSSyncMenuIsOpenedEvent>(OnOpenSyncMenu);
        }

        public override void UpdateTutorial()
        {
            UpdateHapticPulse();
        }

        public override void StopTutorial()
        {
            EventBus.StopListeningEvent<PDSSyncMenuIsOpenedEvent>(OnOpenSyncMenu);
            StartCoroutine(CreateCelebrateVfx());
            DestroyTutorialMenu();
            HideSyncMenuButtonHighlight();
        }

        private void UpdateHapticPulse()
        {
            // Accumulates frame time; at 90 fps (about 0.011 s per frame) it crosses 2 s after
            // roughly 182 frames.
            currentTime += Time.deltaTime;

            if (currentTime >= hapticPulseTimePeriod)
            {
                // Reset to zero rather than decremented, so any overshoot past 2 s is dropped and
                // the period drifts slightly longer.
                currentTime = 0f;
                VRSystem.instance.LeftControllerManager?.HapticPulse(hapticPulseKeepTime);
                VRSystem.instance.RightControllerManager?.HapticPulse(hapticPulseKeepTime);
            }
        }

        private void CreateTutorialMenu()
        {
            // After DestroyTutorialMenu, Unity's overloaded == makes the destroyed object compare
            // equal to null, so a later start builds a fresh menu.
            if (tutorialMenuObj == null)
            {
                tutorialMenuObj = GameObject.Instantiate(tutorialMenuPrefab);
            }

            CommonComponent.EventBus.TriggerEvent(new SurvivalGuidePanelAppearEvent());

            Vector3 userFrontRelatedPos = MenuUtil.GetPlayerFrontRelativePosition(menuDistanceToUser);

            Vector3 hmdPosInWorld = VRSystem.instance.HmdManager.CameraHeadObj.transform.position;
            // Keeps the menu from sitting too low. With the rig at y 0 and minMenuHeight 1.2, a
            // head at 0.9 gives 1.2, while a head at 1.6 stays 1.6.
            hmdPosInWorld.y = Mathf.Max(VRSystem.instance.CameraRigRoot.transform.position.y + minMenuHeight, hmdPosInWorld.y);

            // The clamped head position plus the front offset gives the world point the menu is
            // pinned to.
            AlwaysFollowUser(true, hmdPosInWorld + userFrontRelatedPos);
        }

        private void DestroyTutorialMenu()
        {
            if (tutorialMenuObj != null)
            {
                GameObject.Destroy(tutorialMenuObj);
            }
        }

        private void AlwaysFollowUser(bool isFollow, Vector3 worldPos)
        {
            var cameraRigTracker = tutorialMenuObj.GetComponent<CameraRigTracker>();
            // Adds the tracker only when it is missing, so repeated calls reuse one component.
            if (cameraRigTracker == null)
            {
                cameraRigTracker = tutorialMenuObj.AddComponent<CameraRigTracker>();
            }

            // Every shown call passes true, so tracking is switched on each time the menu is
            // created.
            cameraRigTracker.enabled = isFollow;
            cameraRigTracker.SetTargetTransform(tutorialMenuObj.transform);
            cameraRigTracker.SetWorldPosition(worldPos);

            // Turns the menu to face the headset, with world up as its up axis.
            MenuUtil.FaceHmd(tutorialMenuObj.transform, Vector3.up);
        }

        private void OnOpenSyncMenu(PDSSyncMenuIsOpenedEvent theEvent)
        {
            Debug.Log("[SyncMenuButtonTutorial::OnOpenSyncMenu]");
            // This is the flag IsTutorialDone reports; the completion event follows so listeners
            // learn the step finished.
            isSyncMenuOpened = true;
            EventBus.TriggerEvent(new SurvivalGuideStepCompletionEvent());
        }

        private void ShowSyncMenuButtonHighlight()
        {
            ControllerModel leftControllerModel = VRMeetingControllerModelManager.instance.GetUserControllerModel(true);
            ControllerModel rightControllerModel = VRMeetingControllerModelManager.instance.GetUserControllerModel(false);
            // Null-conditional calls skip a controller whose model is not available.
            leftControllerModel?.SetButtonHighlightVisible(ButtonId.APPLICATION_MENU, true);
            rightControllerModel?.SetButtonHighlightVisible(ButtonId.APPLICATION_MENU, true);
        }

        private void HideSyncMenuButtonHighlight()
        {
            ControllerModel leftControllerModel = VRMeetingControllerModelManager.instance.GetUserControllerModel(true);
            ControllerModel rightControllerModel = VRMeetingControllerModelManager.instance.GetUserControllerModel(false);
            leftControllerModel?.SetButtonHighlightVisible(ButtonId.APPLICATION_MENU, false);
            rightControllerModel?.SetButtonHighlightVisible(ButtonId.APPLICATION_MENU, false);
        }

        /// <summary>
        /// StopTutorial starts this before destroying the menu. A coroutine runs synchronously up
        /// to its first yield, so the menu's position is read while the menu still exists.
        /// </summary>
        IEnumerator CreateCelebrateVfx()
        {
            GameObject vfx = GameObject.Instantiate(celebrateVfxPrefab, tutorialMenuObj.transform.position, Quaternion.identity);

            // The effect lives for 2 seconds and is then destroyed.
            yield return new WaitForSeconds(2f);

            GameObject.Destroy(vfx);
        }
    }
}
