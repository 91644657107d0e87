/*
 * Runs the calendar part of the non-VR viewer tutorial through four lesson values: Calendar_Start,
 * Calendar_SessionView, Calendar_JoinSession and Calendar_CreateSession. SessionEnter loads the
 * lesson list and calls NextLesson. SessionUpdate is then polled: it calls LessonUpdate until that
 * returns true, then waits on HandleNextLessonDelayTime before moving on. LessonStart fetches a
 * shared panel from tutorialService, then places and fills it for the current lesson and wires the
 * confirm and cancel callbacks. Those callbacks only write lastAction, and LessonUpdate reads it
 * on the next poll to hide the panel and finish the lesson.
 */
namespace VRMeeting.NoneVR.Tutorial
{
    using VRMeeting.Tutorial;
    using VRMeeting.Tutorial.Event;
    using VRMeeting.Altatro.Calendar;
    using VRMeeting.Events.Minimap;
    using CommonComponent;
    using UnityEngine;

    /// <summary>
    /// @ingroup HTCSDK_VFB_GRP_NoneVRTutorial
    /// @brief Viewer NoneVR 模式下的 Calendar教學
    /// </summary>
    public class ViewerVfbTutorialCalendarSection : IViewerVfbTutorialSection
    {
        // ==================================================
        #region Protected / Private EDITOR Variables

        [SerializeField] private Transform panelSpawnTrans;
        /// <summary>
        /// Panel fetched as ViewerVfbTutorialPanelEnum.General and used by Calendar_Start and
        /// Calendar_SessionView. LessonUpdate hides it when either of those lessons is confirmed.
        /// </summary>
        private ViewerVfbTutorialPanelGeneralController theGeneralPanel = null;
        /// <summary>
        /// Panel fetched as General_TopAnchor and used by Calendar_JoinSession and
        /// Calendar_CreateSession. SessionExit clears both panel fields.
        /// </summary>
        private ViewerVfbTutorialPanelGeneralController theGeneralTopAnchorPanel = null;
        /// <summary>
        /// Parent transforms for the three lessons after Calendar_Start. Each is passed as both the
        /// first and second argument of SetPanelParentWithPlatform.
        /// </summary>
        [SerializeField] private Transform panelSpawnSessionViewTrans;
        [SerializeField] private Transform panelSpawnJoinSessionTrans;
        [SerializeField] private Transform panelSpawnCreateSessionTrans;

        /// <summary>
        /// Ipad counterparts of the transforms above, passed as the third argument of
        /// SetPanelParentWithPlatform in the same lessons.
        /// </summary>
        [SerializeField] private Transform panelSpawnIpadSessionViewTrans;
        [SerializeField] private Transform panelSpawnIpadJoinSessionTrans;
        [SerializeField] private Transform panelSpawnIpadCreateSessionTrans;

        #endregion
        // ==================================================

        public override void SessionEnter()
        {
            // The lesson order comes from ViewerVfbTutorialUtils, not from this class; the switch
            // statements below only react to the four Calendar_ values.
            lessonList = ViewerVfbTutorialUtils.TutorialCalendarLessons;

            // An empty list leaves b_totalLessonFinish untouched, so whatever value it already
            // holds decides whether SessionUpdate does any work; NextLesson is still called either
            // way.
            if (lessonList.Length > 0)
            {
                b_totalLessonFinish = false;
            }

            // 一開始呼叫
            NextLesson();
        }

        /// <summary>
        /// Drops the panel references so that later LessonUpdate calls do not act on panels from
        /// this run. The panels themselves are not hidden here.
        /// </summary>
        public override void SessionExit()
        {
            theGeneralPanel = null;
            theGeneralTopAnchorPanel = null;
        }

        /// <summary>
        /// Runs as a two-phase poll for each lesson. Example: the user presses Next, the callback
        /// sets lastAction to Confirm, and the next call's LessonUpdate hides the panel and returns
        /// true. Later calls then only wait on HandleNextLessonDelayTime before NextLesson runs.
        /// </summary>
        public override void SessionUpdate()
        {
            if (b_totalLessonFinish)
            {
                return;
            }

            // 課程都完成了
            if (isCurrentLessonUpdateAchieve)
            {
                // 等待課程結束
                if (HandleNextLessonDelayTime())
                {
                    Debug.Log($"[ViewerVfbTutorial::{curLessonName.ToString()}] End");
                    // 要換下一個課程了
                    NextLesson();
                }
            }
            else
            {
                // 課程更新
                isCurrentLessonUpdateAchieve = LessonUpdate();
            }
        }

        /// <summary>
        /// Sets up the panel for curLessonName. A lesson value that matches no case shows nothing
        /// but still records the start time.
        /// </summary>
        protected override void LessonStart()
        {
            Debug.Log($"[ViewerVfbTutorial::{curLessonName.ToString()}] LessonStart");

            // 依課程種類
            switch (curLessonName)
            {
                // Only the opening lesson offers a skip: it is the only case that sets cancel text
                // and passes OnPanelCancelCallback.
                case ViewerVfbTutorialLesson.Calendar_Start:
                    // 顯示 General UI - Start
                    theGeneralPanel = tutorialService.GetPanel(ViewerVfbTutorialPanelEnum.General) as ViewerVfbTutorialPanelGeneralController;
                    // If the panel is missing or the cast fails, all setup for this lesson is
                    // skipped.
                    if (theGeneralPanel != null)
                    {
                        theGeneralPanel.SetParentTransform(panelSpawnTrans);
                        theGeneralPanel.SetContentTitle(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Title_Calendar_OpenUi"));
                        theGeneralPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_Calendar_ViewerOpenUi"));
                        theGeneralPanel.SetConfirmButtonText("STRING_BtnHint_Start");
                        theGeneralPanel.SetCancelButtonText("STRING_MessageMenu_Btn_Skip");
                        theGeneralPanel.SetPanelItemVisible(true, false, false, true);
                        theGeneralPanel.SetBackgroundImageArrow(ViewerPanelArrowAnchor.None);
                        theGeneralPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, OnPanelCancelCallback);
                        theGeneralPanel.SetUiVisible(true);
                    }
                    break;

                // Fetches the General panel again, as in Calendar_Start, but reparents it and
                // gives it a downward arrow.
                case ViewerVfbTutorialLesson.Calendar_SessionView:
                    theGeneralPanel = tutorialService.GetPanel(ViewerVfbTutorialPanelEnum.General) as ViewerVfbTutorialPanelGeneralController;
                    if (theGeneralPanel != null)
                    {
                        SetPanelParentWithPlatform(theGeneralPanel, panelSpawnSessionViewTrans, panelSpawnSessionViewTrans, panelSpawnIpadSessionViewTrans);
                        theGeneralPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_Calendar_SelectSession"));
                        // The series values go (1, 3) here, then (2, 3) and (3, 3) in the next two
                        // lessons, numbering the three steps after the start lesson.
                        theGeneralPanel.SetSeriesInfoValue(1, 3);
                        theGeneralPanel.SetPanelItemVisible(false, false, true, false);
                        theGeneralPanel.SetConfirmButtonText("STRING_BtnHint_Next");
                        theGeneralPanel.SetBackgroundImageArrow(ViewerPanelArrowAnchor.Down_Center);
                        // Chooses the arrow anchor by platform; the Ipad variant uses
                        // Down_Left_Max instead of Down_Center.
                        SetPanelAnchorWithPlatform(theGeneralPanel, ViewerPanelArrowAnchor.Down_Center, ViewerPanelArrowAnchor.Down_Center, ViewerPanelArrowAnchor.Down_Left_Max);
                        // No cancel callback is passed, so from this lesson on LessonUpdate only
                        // needs to handle Confirm.
                        theGeneralPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, null);
                        theGeneralPanel.SetUiVisible(true);
                        // Opens the calendar for the tutorial. It stays open until
                        // Calendar_CreateSession is confirmed, which sends the same event with
                        // false.
                        EventBus.TriggerEvent<ShowCalendarForTutorialEvent>(new ShowCalendarForTutorialEvent(true));
                        EventBus.TriggerEvent<ShowTutorialSessionItemLightEvent>(new ShowTutorialSessionItemLightEvent(false));
                    }
                    break;

                // Switches to the top-anchored panel; the General panel was already hidden when
                // Calendar_SessionView was confirmed.
                case ViewerVfbTutorialLesson.Calendar_JoinSession:
                    theGeneralTopAnchorPanel = tutorialService.GetPanel(ViewerVfbTutorialPanelEnum.General_TopAnchor) as ViewerVfbTutorialPanelGeneralController;
                    if (theGeneralTopAnchorPanel != null)
                    {
                        SetPanelParentWithPlatform(theGeneralTopAnchorPanel, panelSpawnJoinSessionTrans, panelSpawnJoinSessionTrans, panelSpawnIpadJoinSessionTrans);
                        theGeneralTopAnchorPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_Calendar_InputSession"));
                        theGeneralTopAnchorPanel.SetSeriesInfoValue(2, 3);
                        theGeneralTopAnchorPanel.SetPanelItemVisible(false, false, true, false);
                        theGeneralTopAnchorPanel.SetConfirmButtonText("STRING_BtnHint_Next");
                        SetPanelAnchorWithPlatform(theGeneralTopAnchorPanel, ViewerPanelArrowAnchor.Up_Center, ViewerPanelArrowAnchor.Up_Center_R2, ViewerPanelArrowAnchor.Up_Center_R2);
                        theGeneralTopAnchorPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, null);
                        theGeneralTopAnchorPanel.SetUiVisible(true);
                    }
                    break;

                case ViewerVfbTutorialLesson.Calendar_CreateSession:
                    theGeneralTopAnchorPanel = tutorialService.GetPanel(ViewerVfbTutorialPanelEnum.General_TopAnchor) as ViewerVfbTutorialPanelGeneralController;
                    if (theGeneralTopAnchorPanel != null)
                    {
                        SetPanelParentWithPlatform(theGeneralTopAnchorPanel, panelSpawnCreateSessionTrans, panelSpawnCreateSessionTrans, panelSpawnIpadCreateSessionTrans);
                        theGeneralTopAnchorPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_Calendar_CreateSession"));
                        theGeneralTopAnchorPanel.SetSeriesInfoValue(3, 3);
                        theGeneralTopAnchorPanel.SetPanelItemVisible(false, false, true, false);
                        theGeneralTopAnchorPanel.SetConfirmButtonText("STRING_BtnHint_Next");
                        SetPanelAnchorWithPlatform(theGeneralTopAnchorPanel, ViewerPanelArrowAnchor.Up_Center, ViewerPanelArrowAnchor.Up_Center_R2, ViewerPanelArrowAnchor.Up_Center_R2);
                        theGeneralTopAnchorPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, null);
                        theGeneralTopAnchorPanel.SetUiVisible(true);
                    }
                    break;
            }

            // Time.time is seconds since play started; it is stamped after the panel has been set
            // up.
            curLessonStartTime = Time.time;
        }

        /// <summary>
        /// 課程更新
        /// </summary>
        /// <returns>完成課程回傳 True</returns>
        protected override bool LessonUpdate()
        {
            // Finishes a lesson only when lastAction matches what that lesson accepts. In every
            // other case it returns false, and SessionUpdate keeps polling.
            switch (curLessonName)
            {
                case ViewerVfbTutorialLesson.Calendar_Start:
                    if (lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        theGeneralPanel.SetUiVisible(false);
                        return true;
                    }
                    else if (lastAction == ViewerVfbTutorialPanelActionEnum.Skip)
                    {
                        theGeneralPanel.SetUiVisible(false);
                        // Skip hides the panel and stops the whole tutorial through the service,
                        // yet still returns true, so this section's own flow also advances.
                        tutorialService.ForceStopTutorial();
                        return true;
                    }
                    break;

                case ViewerVfbTutorialLesson.Calendar_SessionView: 
                    if (lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        theGeneralPanel.SetUiVisible(false);
                        return true;
                    }
                    break;

                case ViewerVfbTutorialLesson.Calendar_JoinSession:
                    if (lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        theGeneralTopAnchorPanel.SetUiVisible(false);
                        return true;
                    }
                    break;

                case ViewerVfbTutorialLesson.Calendar_CreateSession:
                    if (lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        theGeneralTopAnchorPanel.SetUiVisible(false);
                        // Closes the calendar opened in Calendar_SessionView, since this is the
                        // last calendar lesson.
                        EventBus.TriggerEvent<ShowCalendarForTutorialEvent>(new ShowCalendarForTutorialEvent(false));
                        return true;
                    }
                    break;
            }

            return false;
        }

        //=============================================================================================================
        #region Panel Callbacks
        private void OnPanelConfirmCallback()
        {
            // Called from a panel button. It only records the action and leaves hiding the panel
            // and advancing to the next LessonUpdate poll.
            Debug.Log($"[ViewerVfbTutorial::{curLessonName.ToString()}] Confirm click");

            switch (curLessonName)
            {
                case ViewerVfbTutorialLesson.Calendar_Start:
                case ViewerVfbTutorialLesson.Calendar_SessionView:
                case ViewerVfbTutorialLesson.Calendar_JoinSession:
                case ViewerVfbTutorialLesson.Calendar_CreateSession:
                    lastAction = ViewerVfbTutorialPanelActionEnum.Confirm;
                    break;
            }
        }

        /// <summary>
        /// Records Skip. Only Calendar_Start wires this callback, and only Calendar_Start's case in
        /// LessonUpdate reacts to Skip.
        /// </summary>
        private void OnPanelCancelCallback()
        {
            Debug.Log($"[ViewerVfbTutorial::{curLessonName.ToString()}] Cancel click");

            switch (curLessonName)
            {
                case ViewerVfbTutorialLesson.Calendar_Start:
                case ViewerVfbTutorialLesson.Calendar_SessionView:
                case ViewerVfbTutorialLesson.Calendar_JoinSession:
                case ViewerVfbTutorialLesson.Calendar_CreateSession:
                    lastAction = ViewerVfbTutorialPanelActionEnum.Skip;
                    break;
            }
        }

        #endregion
        //=============================================================================================================
    }
}
