/*
 * Runs the menu part of a viewer tutorial as a lesson state machine that is advanced once per
 * frame. SessionEnter chooses the lesson list by whether the local user is a guest. SessionUpdate
 * then polls LessonUpdate until the current lesson reports done, waits on
 * HandleNextLessonDelayTime and calls NextLesson. LessonStart moves the shared General panel under
 * the spawn transform for the current lesson, fills in its localized text, points its arrow and
 * shows that lesson's highlight mask. The panel's button callbacks only record lastAction, and
 * LessonUpdate reads it on a later poll to hide the panel and finish the lesson, or, on the
 * intro's skip, to stop the whole tutorial.
 */
using UnityEngine;

namespace VRMeeting.NoneVR.Tutorial
{
    /// <summary>
    /// Lesson state such as lessonList, curLessonName, lastAction and the finish flags is declared
    /// by IViewerVfbTutorialSection; this class only fills it in and reads it.
    /// </summary>
    public class ViewerVfbTutorialMenuSection : IViewerVfbTutorialSection
    {
        [SerializeField]
        private RectTransform[] overlayRectTrans;
        [SerializeField]
        private Transform panelSpawnStartTrans;
        [SerializeField]
        private Transform panelSpawnProfileTrans;
        [SerializeField]
        private Transform panelSpawnPerspectiveSwitchTrans;
        [SerializeField]
        private Transform panelSpawnParticipantTrans;
        [SerializeField]
        private Transform panelSpawnMapTrans;
        [SerializeField]
        private Transform panelSpawnCalendarTrans;
        [SerializeField]
        private Transform panelSpawnTextChatTrans;
        [SerializeField]
        private Transform panelSpawnMicTrans;
        [SerializeField]
        private Transform panelSpawnReactTrans;
        [SerializeField]
        private Transform panelSpawnToolsTrans;
        [SerializeField]
        private Transform panelSpawnLeaveTrans;
        [SerializeField]
        private GameObject startLessonMask;
        [SerializeField]
        private GameObject profileLessonMask;
        [SerializeField]
        private GameObject perspectiveLessonMask;
        [SerializeField]
        private GameObject participantLessonMask;
        [SerializeField]
        private GameObject mapLessonMask;
        [SerializeField]
        private GameObject calendarLessonMask;
        [SerializeField]
        private GameObject textChatLessonMask;
        [SerializeField]
        private GameObject micLessonMask;
        [SerializeField]
        private GameObject reactLessonMask;
        [SerializeField]
        private GameObject toolsLessonMask;
        [SerializeField]
        private GameObject leaveLessonMask;
        [SerializeField]
        private GameObject textChatBtnRoot;

        /// <summary>
        /// LessonStart fetches this again for every lesson, so a reference dropped by SessionExit
        /// is restored when the next lesson starts.
        /// </summary>
        private ViewerVfbTutorialPanelGeneralController theGeneralPanel = null;

        /// <summary>
        /// Total passed to the panel's series info: list length minus one, because
        /// GetLessonIndexInList never counts entry 0. An 11-entry list gives 10, and an empty list
        /// gives -1.
        /// </summary>
        private int lessonListLength = 0;

        /// <summary>
        /// Prepares the lesson list, the count, the flags and the text-chat button, and calls
        /// NextLesson last so that all of these are ready before any lesson begins.
        /// </summary>
        public override void SessionEnter()
        {
            // A guest gets the guest lesson list; a missing data manager or a non-guest user gets
            // the organization member list.
            if(VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData.Me.IsGuest)
            {
                lessonList = ViewerVfbTutorialUtils.TutorialMenuRegisteredGuestLessons;
            }
            else
            {
                lessonList = ViewerVfbTutorialUtils.TutorialMenuOrgMemberLessons;
            }
            // b_totalLessonFinish is cleared only for a non-empty list; with an empty list it
            // keeps whatever value it had. lessonList must be non-null here, since Length is read
            // without a check.
            if(lessonList.Length != 0)
            {
                b_totalLessonFinish = false;
            }

            // Refreshes the service's tutorial UI rect before the first lesson is shown; skipped
            // when no service is assigned.
            if(tutorialService != null)
            {
                tutorialService.UpdateTutorialUiRect();
            }

            SetGameObjectActive(textChatBtnRoot, AddressBookUtils.IsSupportBusinessCommunity);

            // Computed before NextLesson so that the first lesson's series info already has the
            // total.
            lessonListLength = (lessonList.Length - 1);

            NextLesson();
        }

        /// <summary>
        /// Only drops the panel reference; the masks, the overlay rects and the panel's visibility
        /// are left as they are.
        /// </summary>
        public override void SessionExit()
        {
            theGeneralPanel = null;
        }

        /// <summary>
        /// Called each frame. While isCurrentLessonUpdateAchieve is false, LessonUpdate is polled
        /// and its result is stored. Once it is true, LessonUpdate is not called, and the section
        /// waits until HandleNextLessonDelayTime returns true, then logs the end and calls
        /// NextLesson. A finished section does nothing.
        /// </summary>
        public override void SessionUpdate()
        {
            if(b_totalLessonFinish)
            {
                return;
            }

            if(isCurrentLessonUpdateAchieve)
            {
                if(HandleNextLessonDelayTime())
                {
                    UnityEngine.Debug.Log("[ViewerVfbTutorial::" + curLessonName + "] End");
                    NextLesson();
                }
            }
            else
            {
                isCurrentLessonUpdateAchieve = LessonUpdate();
            }

        }

        /// <summary>
        /// Sets up the UI for curLessonName in a fixed order: fetch the shared panel, show only
        /// this lesson's mask, resize the overlays, fill and show the panel for the matching case,
        /// and finally record the start time.
        /// </summary>
        protected override void LessonStart()
        {
            UnityEngine.Debug.Log("[ViewerVfbTutorial::" + curLessonName + "] LessonStart");

            // The General panel is shared through the service, so it is fetched and re-parented
            // for each lesson rather than kept for the whole section.
            theGeneralPanel = tutorialService.GetPanel(ViewerVfbTutorialPanelEnum.General) as ViewerVfbTutorialPanelGeneralController;
            SetTargetMaskVisible(curLessonName);
            UpdateOverlaySize();

            //update ui
            int curLessonIdx = GetLessonIndexInList(curLessonName);
            switch (curLessonName)
            {
                // The intro is the only case with a Skip button and a cancel callback, no series
                // info, no arrow, and its own SetPanelItemVisible pattern. Titles and messages are
                // resolved to text here, while the button labels are passed as localization keys.
                case ViewerVfbTutorialLesson.Menu_Start:
                    theGeneralPanel.SetParentTransform(panelSpawnStartTrans);
                    theGeneralPanel.SetContentTitle(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Title_MenuIntro"));
                    theGeneralPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_MenuIntro"));
                    theGeneralPanel.SetConfirmButtonText("STRING_BtnHint_Next");
                    theGeneralPanel.SetCancelButtonText("STRING_MessageMenu_Btn_Skip");
                    theGeneralPanel.SetPanelItemVisible(true, false, false, true);
                    theGeneralPanel.SetBackgroundImageArrow(ViewerPanelArrowAnchor.None);
                    theGeneralPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, OnPanelCancelCallback);
                    theGeneralPanel.SetUiVisible(true);
                    break;
                // The remaining cases share one shape and differ only in spawn transform, string
                // keys and arrow anchor. Their cancel callback is null, so only Confirm can finish
                // them.
                case ViewerVfbTutorialLesson.Menu_UserProfile:
                    theGeneralPanel.SetParentTransform(panelSpawnProfileTrans);
                    theGeneralPanel.SetContentTitle(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Title_UserProfile"));
                    theGeneralPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_UserProfile"));
                    theGeneralPanel.SetConfirmButtonText("STRING_BtnHint_Next");
                    theGeneralPanel.SetSeriesInfoValue(curLessonIdx, lessonListLength);
                    theGeneralPanel.SetPanelItemVisible(true, false, true, false);
                    theGeneralPanel.SetBackgroundImageArrow(ViewerPanelArrowAnchor.Down_Left_Max);
                    theGeneralPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, null);
                    theGeneralPanel.SetUiVisible(true);
                    break;
                case ViewerVfbTutorialLesson.Menu_Participants:
                    theGeneralPanel.SetParentTransform(panelSpawnParticipantTrans);
                    theGeneralPanel.SetContentTitle(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Title_RolesPermissionButton"));
                    theGeneralPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_RolesPermissionButton"));
                    theGeneralPanel.SetConfirmButtonText("STRING_BtnHint_Next");
                    theGeneralPanel.SetSeriesInfoValue(curLessonIdx, lessonListLength);
                    theGeneralPanel.SetPanelItemVisible(true, false, true, false);
                    theGeneralPanel.SetBackgroundImageArrow(ViewerPanelArrowAnchor.Down_Center);
                    theGeneralPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, null);
                    theGeneralPanel.SetUiVisible(true);
                    break;
                case ViewerVfbTutorialLesson.Menu_TextChat:
                    theGeneralPanel.SetParentTransform(panelSpawnTextChatTrans);
                    theGeneralPanel.SetContentTitle(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Title_TextChat"));
                    theGeneralPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_TextChat"));
                    theGeneralPanel.SetConfirmButtonText("STRING_BtnHint_Next");
                    theGeneralPanel.SetSeriesInfoValue(curLessonIdx, lessonListLength);
                    theGeneralPanel.SetPanelItemVisible(true, false, true, false);
                    theGeneralPanel.SetBackgroundImageArrow(ViewerPanelArrowAnchor.Down_Center);
                    theGeneralPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, null);
                    theGeneralPanel.SetUiVisible(true);
                    break;
                case ViewerVfbTutorialLesson.Menu_Perspective:
                    theGeneralPanel.SetParentTransform(panelSpawnPerspectiveSwitchTrans);
                    theGeneralPanel.SetContentTitle(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Title_PerspectiveButton"));
                    theGeneralPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_PerspectiveButton"));
                    theGeneralPanel.SetConfirmButtonText("STRING_BtnHint_Next");
                    theGeneralPanel.SetSeriesInfoValue(curLessonIdx, lessonListLength);
                    theGeneralPanel.SetPanelItemVisible(true, false, true, false);
                    theGeneralPanel.SetBackgroundImageArrow(ViewerPanelArrowAnchor.Down_Left_R1);
                    theGeneralPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, null);
                    theGeneralPanel.SetUiVisible(true);
                    break;
                case ViewerVfbTutorialLesson.Menu_Map:
                    theGeneralPanel.SetParentTransform(panelSpawnMapTrans);
                    theGeneralPanel.SetContentTitle(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Title_MapButton"));
                    theGeneralPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_Map_OpenUi"));
                    theGeneralPanel.SetConfirmButtonText("STRING_BtnHint_Next");
                    theGeneralPanel.SetSeriesInfoValue(curLessonIdx, lessonListLength);
                    theGeneralPanel.SetPanelItemVisible(true, false, true, false);
                    theGeneralPanel.SetBackgroundImageArrow(ViewerPanelArrowAnchor.Down_Center);
                    theGeneralPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, null);
                    theGeneralPanel.SetUiVisible(true);
                    break;
                case ViewerVfbTutorialLesson.Menu_Calendar:
                    theGeneralPanel.SetParentTransform(panelSpawnCalendarTrans);
                    theGeneralPanel.SetContentTitle(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Title_CalendarButton"));
                    theGeneralPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_CalendarButton"));
                    theGeneralPanel.SetConfirmButtonText("STRING_BtnHint_Next");
                    theGeneralPanel.SetSeriesInfoValue(curLessonIdx, lessonListLength);
                    theGeneralPanel.SetPanelItemVisible(true, false, true, false);
                    theGeneralPanel.SetBackgroundImageArrow(ViewerPanelArrowAnchor.Down_Center);
                    theGeneralPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, null);
                    theGeneralPanel.SetUiVisible(true);
                    break;
                case ViewerVfbTutorialLesson.Menu_Microphone:
                    theGeneralPanel.SetParentTransform(panelSpawnMicTrans);
                    theGeneralPanel.SetContentTitle(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Title_MicrophoneButton"));
                    theGeneralPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_MicrophoneButton"));
                    theGeneralPanel.SetConfirmButtonText("STRING_BtnHint_Next");
                    theGeneralPanel.SetSeriesInfoValue(curLessonIdx, lessonListLength);
                    theGeneralPanel.SetPanelItemVisible(true, false, true, false);
                    theGeneralPanel.SetBackgroundImageArrow(ViewerPanelArrowAnchor.Down_Center);
                    theGeneralPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, null);
                    theGeneralPanel.SetUiVisible(true);
                    break;
                case ViewerVfbTutorialLesson.Menu_React:
                    theGeneralPanel.SetParentTransform(panelSpawnReactTrans);
                    theGeneralPanel.SetContentTitle(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Title_ReactButton"));
                    theGeneralPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_ReactButton"));
                    theGeneralPanel.SetConfirmButtonText("STRING_BtnHint_Next");
                    theGeneralPanel.SetSeriesInfoValue(curLessonIdx, lessonListLength);
                    theGeneralPanel.SetPanelItemVisible(true, false, true, false);
                    theGeneralPanel.SetBackgroundImageArrow(ViewerPanelArrowAnchor.Down_Center);
                    theGeneralPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, null);
                    theGeneralPanel.SetUiVisible(true);
                    break;
                case ViewerVfbTutorialLesson.Menu_Tools:
                    theGeneralPanel.SetParentTransform(panelSpawnToolsTrans);
                    theGeneralPanel.SetContentTitle(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Title_ToolsPanelButton"));
                    theGeneralPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_ToolsPanelButton"));
                    theGeneralPanel.SetConfirmButtonText("STRING_BtnHint_Next");
                    theGeneralPanel.SetSeriesInfoValue(curLessonIdx, lessonListLength);
                    theGeneralPanel.SetPanelItemVisible(true, false, true, false);
                    theGeneralPanel.SetBackgroundImageArrow(ViewerPanelArrowAnchor.Down_Center);
                    theGeneralPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, null);
                    theGeneralPanel.SetUiVisible(true);
                    break;
                case ViewerVfbTutorialLesson.Menu_Leave:
                    theGeneralPanel.SetParentTransform(panelSpawnLeaveTrans);
                    theGeneralPanel.SetContentTitle(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Title_LeaveButton"));
                    theGeneralPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_LeaveButton"));
                    theGeneralPanel.SetConfirmButtonText("STRING_BtnHint_Next");
                    theGeneralPanel.SetSeriesInfoValue(curLessonIdx, lessonListLength);
                    theGeneralPanel.SetPanelItemVisible(true, false, true, false);
                    theGeneralPanel.SetBackgroundImageArrow(ViewerPanelArrowAnchor.Down_Right_Max);
                    theGeneralPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, null);
                    theGeneralPanel.SetUiVisible(true);
                    break;
                // A lesson without a case gets no panel, but SetTargetMaskVisible has already
                // hidden all masks and its start time is still recorded.
                default:
                    break;
            }
            // Set after the panel is configured; this file never reads it.
            curLessonStartTime = Time.time;

        }

        /// <summary>
        /// Polled by SessionUpdate; returns true once the current lesson is done. It only reads
        /// lastAction, which the panel callbacks set, so a click takes effect on the next poll
        /// rather than inside the callback. A lesson without a case returns false on every poll, so
        /// the section never advances past it.
        /// </summary>
        protected override bool LessonUpdate()
        {
            bool ret = false;
            switch (curLessonName)
            {
                case ViewerVfbTutorialLesson.Menu_Start:
                    if(lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        theGeneralPanel.SetUiVisible(false);
                        ret = true;
                    }
                    else if(lastAction == ViewerVfbTutorialPanelActionEnum.Skip)
                    {
                        theGeneralPanel.SetUiVisible(false);
                        SetTargetMaskVisible(ViewerVfbTutorialLesson.None);
                        this.tutorialService.ForceStopTutorial();
                        ret = true;
                    }
                    break;
                case ViewerVfbTutorialLesson.Menu_UserProfile:
                    if(lastAction == ViewerVfbTutorialPanelActionEnum.Confirm) 
                    {
                        theGeneralPanel.SetUiVisible(false);
                        ret = true;
                    }
                    break;
                case ViewerVfbTutorialLesson.Menu_Participants:
                    if(lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        theGeneralPanel.SetUiVisible(false);
                        ret = true;
                    }
                    break;
                case ViewerVfbTutorialLesson.Menu_TextChat:
                    if(lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        // This is the only lesson that persists a setting, and it does so only on
                        // Confirm, before the panel is hidden.
                        PDSSettingsUtils.SetVFBTextChatTutorialPassed(true, true);
                        theGeneralPanel.SetUiVisible(false);
                        ret = true;
                    }
                    break;
                case ViewerVfbTutorialLesson.Menu_Perspective:
                    if(lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        theGeneralPanel.SetUiVisible(false);
                        ret = true;
                    }
                    break;
                case ViewerVfbTutorialLesson.Menu_Map:
                    if(lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        theGeneralPanel.SetUiVisible(false);
                        ret = true;
                    }
                    break;
                case ViewerVfbTutorialLesson.Menu_Calendar:
                    if(lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        theGeneralPanel.SetUiVisible(false);
                        ret = true;
                    }
                    break;
                case ViewerVfbTutorialLesson.Menu_Microphone:
                    if(lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        theGeneralPanel.SetUiVisible(false);
                        ret = true;
                    }
                    break;
                case ViewerVfbTutorialLesson.Menu_React:
                    if(lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        theGeneralPanel.SetUiVisible(false);
                        ret = true;
                    }
                    break;
                case ViewerVfbTutorialLesson.Menu_Tools:
                    if(lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        theGeneralPanel.SetUiVisible(false);
                        ret = true;
                    }
                    break;
                case ViewerVfbTutorialLesson.Menu_Leave:
                    if(lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        // Clears every mask on confirm, as the intro's skip branch does, so no
                        // highlight remains after the panel closes. The other lessons leave their
                        // mask for the next LessonStart to replace.
                        SetTargetMaskVisible(ViewerVfbTutorialLesson.None);
                        theGeneralPanel.SetUiVisible(false);
                        ret = true;
                    }
                    break;
                default:
                    break;
                }
            return ret;
        }

        /// <summary>
        /// Hooked to the panel's confirm button. It only records Confirm during a menu lesson, and
        /// LessonUpdate acts on it later. A click during any other lesson is logged and ignored.
        /// </summary>
        private void OnPanelConfirmCallback()
        {
            UnityEngine.Debug.Log("[ViewerVfbTutorial::" + curLessonName + "] Confirm click");
            switch (curLessonName)
            {
                case ViewerVfbTutorialLesson.Menu_Start:
                case ViewerVfbTutorialLesson.Menu_UserProfile:
                case ViewerVfbTutorialLesson.Menu_Participants:
                case ViewerVfbTutorialLesson.Menu_TextChat:
                case ViewerVfbTutorialLesson.Menu_Perspective:
                case ViewerVfbTutorialLesson.Menu_Map:
                case ViewerVfbTutorialLesson.Menu_Calendar:
                case ViewerVfbTutorialLesson.Menu_Microphone:
                case ViewerVfbTutorialLesson.Menu_React:
                case ViewerVfbTutorialLesson.Menu_Tools:
                case ViewerVfbTutorialLesson.Menu_Leave:
                    lastAction = ViewerVfbTutorialPanelActionEnum.Confirm;
                    break;
                default:
                    break;
            }
        }
        
        /// <summary>
        /// Registered only for Menu_Start, but it accepts every menu lesson. It records Skip, and
        /// in LessonUpdate only Menu_Start acts on it.
        /// </summary>
        private void OnPanelCancelCallback()
        {
            UnityEngine.Debug.Log("[ViewerVfbTutorial::" + curLessonName + "] Cancel click");
            switch (curLessonName)
            {
                case ViewerVfbTutorialLesson.Menu_Start:
                case ViewerVfbTutorialLesson.Menu_UserProfile:
                case ViewerVfbTutorialLesson.Menu_Participants:
                case ViewerVfbTutorialLesson.Menu_TextChat:
                case ViewerVfbTutorialLesson.Menu_Perspective:
                case ViewerVfbTutorialLesson.Menu_Map:
                case ViewerVfbTutorialLesson.Menu_Calendar:
                case ViewerVfbTutorialLesson.Menu_Microphone:
                case ViewerVfbTutorialLesson.Menu_React:
                case ViewerVfbTutorialLesson.Menu_Tools:
                case ViewerVfbTutorialLesson.Menu_Leave:
                    lastAction = ViewerVfbTutorialPanelActionEnum.Skip;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Activates the mask whose lesson equals theLesson and deactivates the rest; None, or any
        /// lesson without a mask, hides them all.
        /// </summary>
        private void SetTargetMaskVisible(ViewerVfbTutorialLesson theLesson)
        {
            SetGameObjectActive(startLessonMask, (theLesson == ViewerVfbTutorialLesson.Menu_Start));
            SetGameObjectActive(profileLessonMask, (theLesson == ViewerVfbTutorialLesson.Menu_UserProfile));
            SetGameObjectActive(perspectiveLessonMask, (theLesson == ViewerVfbTutorialLesson.Menu_Perspective));
            SetGameObjectActive(participantLessonMask, (theLesson == ViewerVfbTutorialLesson.Menu_Participants));
            SetGameObjectActive(textChatLessonMask, (theLesson == ViewerVfbTutorialLesson.Menu_TextChat));
            SetGameObjectActive(mapLessonMask, (theLesson == ViewerVfbTutorialLesson.Menu_Map));
            SetGameObjectActive(calendarLessonMask, (theLesson == ViewerVfbTutorialLesson.Menu_Calendar));
            SetGameObjectActive(micLessonMask, (theLesson == ViewerVfbTutorialLesson.Menu_Microphone));
            SetGameObjectActive(reactLessonMask, (theLesson == ViewerVfbTutorialLesson.Menu_React));
            SetGameObjectActive(toolsLessonMask, (theLesson == ViewerVfbTutorialLesson.Menu_Tools));
            SetGameObjectActive(leaveLessonMask, (theLesson == ViewerVfbTutorialLesson.Menu_Leave));
        }

        /// <summary>
        /// Fits each overlay rect to the service's background overlay without changing the rect's
        /// place in the hierarchy. Each rect is moved under the background, given the background's
        /// anchoredPosition and 1.3 times its sizeDelta there (for example, 800 by 600 becomes 1040
        /// by 780), and then moved back. SetParent keeps world placement by default, so the rect
        /// keeps the world rect it got under the background, and its local values are recomputed
        /// for the old parent.
        /// </summary>
        private void UpdateOverlaySize()
        {
            // Does nothing if the service or its background overlay is missing.
            if(tutorialService != null && tutorialService.BackgroundOverlayRectTrans != null)
            {
                Transform curParent;
                int curSiblingIdx;

                foreach (RectTransform obj in overlayRectTrans)
                {
                    curParent = obj.parent;
                    // Parent and sibling index are saved first, because the temporary move changes
                    // both.
                    curSiblingIdx = obj.GetSiblingIndex();

                    obj.SetParent(tutorialService.BackgroundOverlayRectTrans);
                    obj.anchoredPosition = tutorialService.BackgroundOverlayRectTrans.anchoredPosition;
                    Vector2 newSizeDelta = (tutorialService.BackgroundOverlayRectTrans.sizeDelta * 1.3f);
                    obj.sizeDelta = newSizeDelta;
                    obj.SetParent(curParent);
                    // Restores the saved index; SetParent appends the rect as the last child,
                    // which would otherwise change its draw order among its siblings.
                    obj.SetSiblingIndex(curSiblingIdx);
                }
            }
        }

        /// <summary>
        /// Returns the index of targetLesson, searching from entry 1, so entry 0 is never matched.
        /// A null list, a lesson not in the list, or a lesson at entry 0 all give 1. With entries
        /// [X, Y, Z], Z gives 2 and X gives 1.
        /// </summary>
        private int GetLessonIndexInList(ViewerVfbTutorialLesson targetLesson)
        {
            if(lessonList != null)
            {
                for(int i = 1; i < lessonList.Length; ++i)
                {
                    if(targetLesson == lessonList[i])
                    {
                       return i;
                    }
                }
            }

            return 1;
        }
        /// <summary>
        /// Calls SetActive only when activeSelf differs from value; a null object, such as an
        /// unassigned mask, is skipped.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if(obj != null)
            {
                if(obj.activeSelf != value)
                {
                    obj.SetActive(value);
                }
            }
        }
    }
}
