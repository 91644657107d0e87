/*
 * Runs the map part of the non-VR viewer tutorial: an opening lesson, Map_Start, and two guided
 * steps, Map_MapView and Map_GridView, in the order given by
 * ViewerVfbTutorialUtils.TutorialMapLessons. SessionEnter loads the list and calls NextLesson;
 * SessionUpdate then polls LessonUpdate until it returns true and waits on
 * HandleNextLessonDelayTime before moving on. LessonStart takes a shared panel from
 * tutorialService, places and fills it, and raises minimap events through EventBus. The panel
 * callbacks only set lastAction, which LessonUpdate reads on the next poll. The minimap opens in
 * Map_MapView and closes when Map_GridView is confirmed.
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
    /// @brief Viewer NoneVR 模式下的 Map教學
    /// </summary>
    public class ViewerVfbTutorialMapSection : IViewerVfbTutorialSection
    {
        // ==================================================
        #region Protected / Private EDITOR Variables

        [SerializeField] private Transform panelSpawnTrans;
        /// <summary>
        /// Parent transforms for Map_MapView and Map_GridView. Each is passed as both the first and
        /// second argument of SetPanelParentWithPlatform.
        /// </summary>
        [SerializeField] private Transform panelSpawnMapViewTrans;
        [SerializeField] private Transform panelSpawnGridViewTrans;

        /// <summary>
        /// Ipad counterparts, passed as the third argument of SetPanelParentWithPlatform.
        /// </summary>
        [SerializeField] private Transform panelSpawnIpadMapViewTrans;
        [SerializeField] private Transform panelSpawnIpadGridViewTrans;

        /// <summary>
        /// The General panel serves Map_Start only, and the top-anchored panel serves both later
        /// lessons. SessionExit clears both fields.
        /// </summary>
        private ViewerVfbTutorialPanelGeneralController theGeneralPanel = null;
        private ViewerVfbTutorialPanelGeneralController theGeneralTopAnchorPanel = null;

        #endregion
        // ==================================================

        public override void SessionEnter()
        {
            lessonList = ViewerVfbTutorialUtils.TutorialMapLessons;

            // With an empty list b_totalLessonFinish keeps its prior value, and NextLesson is
            // still called.
            if (lessonList.Length > 0)
            {
                b_totalLessonFinish = false;
            }

            // 一開始呼叫
            NextLesson();
        }

        /// <summary>
        /// Drops the panel references without hiding the panels.
        /// </summary>
        public override void SessionExit()
        {
            theGeneralPanel = null;
            theGeneralTopAnchorPanel = null;
        }

        /// <summary>
        /// Example: in Map_MapView the user presses Next and the callback stores Confirm. On the
        /// next call LessonUpdate hides the panel and returns true. Later calls wait on
        /// HandleNextLessonDelayTime, and then NextLesson moves to the following lesson.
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

        protected override void LessonStart()
        {
            Debug.Log($"[ViewerVfbTutorial::{curLessonName.ToString()}] LessonStart");

            // 依課程種類
            switch (curLessonName)
            {
                // The opening lesson is the only one that sets skip text and passes a cancel
                // callback.
                case ViewerVfbTutorialLesson.Map_Start:
                    // 顯示 General UI - Start
                    theGeneralPanel = tutorialService.GetPanel(ViewerVfbTutorialPanelEnum.General) as ViewerVfbTutorialPanelGeneralController;
                    if (theGeneralPanel != null)
                    {
                        theGeneralPanel.SetParentTransform(panelSpawnTrans);
                        theGeneralPanel.SetContentTitle(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Title_Map_OpenUi"));
                        theGeneralPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_Map_ViewerOpenUi"));
                        theGeneralPanel.SetConfirmButtonText("STRING_BtnHint_Start");
                        theGeneralPanel.SetCancelButtonText("STRING_MessageMenu_Btn_Skip");
                        theGeneralPanel.SetPanelItemVisible(true, false, false, true);
                        theGeneralPanel.SetBackgroundImageArrow(ViewerPanelArrowAnchor.None);
                        theGeneralPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, OnPanelCancelCallback);
                        theGeneralPanel.SetUiVisible(true);
                    }
                    break;

                // The General panel is not reused here; it was hidden when Map_Start was
                // confirmed, and the top-anchored panel takes over.
                case ViewerVfbTutorialLesson.Map_MapView:
                    theGeneralTopAnchorPanel = tutorialService.GetPanel(ViewerVfbTutorialPanelEnum.General_TopAnchor) as ViewerVfbTutorialPanelGeneralController;
                    if (theGeneralTopAnchorPanel != null)
                    {
                        SetPanelParentWithPlatform(theGeneralTopAnchorPanel, panelSpawnMapViewTrans, panelSpawnMapViewTrans, panelSpawnIpadMapViewTrans);
                        theGeneralTopAnchorPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_Map_UiIntro"));
                        // The series values are (1, 2) here and (2, 2) in Map_GridView, numbering
                        // the two steps after the start lesson.
                        theGeneralTopAnchorPanel.SetSeriesInfoValue(1, 2);
                        theGeneralTopAnchorPanel.SetPanelItemVisible(false, false, true, false);
                        theGeneralTopAnchorPanel.SetConfirmButtonText("STRING_BtnHint_Next");
                        // Chooses the arrow anchor by platform; the second and third choices are
                        // both Up_Center_R2.
                        SetPanelAnchorWithPlatform(theGeneralTopAnchorPanel, ViewerPanelArrowAnchor.Up_Center, ViewerPanelArrowAnchor.Up_Center_R2, ViewerPanelArrowAnchor.Up_Center_R2);
                        theGeneralTopAnchorPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, null);
                        theGeneralTopAnchorPanel.SetUiVisible(true);

                        // General
                        EventBus.TriggerEvent<OpenMinimapEvent>(new OpenMinimapEvent(true));
                    }
                    break;

                case ViewerVfbTutorialLesson.Map_GridView:
                    theGeneralTopAnchorPanel = tutorialService.GetPanel(ViewerVfbTutorialPanelEnum.General_TopAnchor) as ViewerVfbTutorialPanelGeneralController;
                    if (theGeneralTopAnchorPanel != null)
                    {
                        SetPanelParentWithPlatform(theGeneralTopAnchorPanel, panelSpawnGridViewTrans, panelSpawnGridViewTrans, panelSpawnIpadGridViewTrans);
                        theGeneralTopAnchorPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_Map_GridViewSearch"));
                        theGeneralTopAnchorPanel.SetSeriesInfoValue(2, 2);
                        theGeneralTopAnchorPanel.SetPanelItemVisible(false, false, true, false);
                        theGeneralTopAnchorPanel.SetConfirmButtonText("STRING_BtnHint_Next");
                        SetPanelAnchorWithPlatform(theGeneralTopAnchorPanel, ViewerPanelArrowAnchor.Up_Center, ViewerPanelArrowAnchor.Up_Center_R2, ViewerPanelArrowAnchor.Up_Center_R2);
                        theGeneralTopAnchorPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, null);
                        theGeneralTopAnchorPanel.SetUiVisible(true);
                        // Raised after the panel is shown, only when the top-anchored panel was
                        // found.
                        EventBus.TriggerEvent< ShowGridViewMapTutorialEvent>(new ShowGridViewMapTutorialEvent());
                    }
                    break;
            }

            // Seconds since play started, stamped after setup.
            curLessonStartTime = Time.time;
        }

        /// <summary>
        /// 課程更新
        /// </summary>
        /// <returns>完成課程回傳 True</returns>
        protected override bool LessonUpdate()
        {
            // A Skip can only reach this switch in Map_Start, because the later lessons pass null
            // as the cancel callback.
            switch (curLessonName)
            {
                case ViewerVfbTutorialLesson.Map_Start:
                    if (lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        theGeneralPanel.SetUiVisible(false);

                        return true;
                    }
                    else if (lastAction == ViewerVfbTutorialPanelActionEnum.Skip)
                    {
                        theGeneralPanel.SetUiVisible(false);
                        // Stops the whole tutorial through the service; returning true still lets
                        // this section advance.
                        tutorialService.ForceStopTutorial();
                        return true;
                    }
                    break;

                case ViewerVfbTutorialLesson.Map_MapView:
                    if (lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        theGeneralTopAnchorPanel.SetUiVisible(false);

                        return true;
                    }
                    break;

                case ViewerVfbTutorialLesson.Map_GridView:
                    if (lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        theGeneralTopAnchorPanel.SetUiVisible(false);
                        // Closes the minimap opened in Map_MapView, since this is the last map
                        // lesson.
                        EventBus.TriggerEvent<CloseMinimapEvent>(new CloseMinimapEvent());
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
            // Only records the action. The next LessonUpdate poll hides the panel and finishes the
            // lesson.
            Debug.Log($"[ViewerVfbTutorial::{curLessonName.ToString()}] Confirm click");

            switch (curLessonName)
            {
                case ViewerVfbTutorialLesson.Map_Start:
                case ViewerVfbTutorialLesson.Map_MapView:
                case ViewerVfbTutorialLesson.Map_GridView:
                    lastAction = ViewerVfbTutorialPanelActionEnum.Confirm;
                    break;
            }
        }

        /// <summary>
        /// Records Skip for any map lesson, though only Map_Start wires this callback.
        /// </summary>
        private void OnPanelCancelCallback()
        {
            Debug.Log($"[ViewerVfbTutorial::{curLessonName.ToString()}] Cancel click");

            switch (curLessonName)
            {
                case ViewerVfbTutorialLesson.Map_Start:
                case ViewerVfbTutorialLesson.Map_MapView:
                case ViewerVfbTutorialLesson.Map_GridView:
                    lastAction = ViewerVfbTutorialPanelActionEnum.Skip;
                    break;
            }
        }

        #endregion
        //=============================================================================================================
    }
}
