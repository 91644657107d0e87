/*
 * Shows the closing congratulations step of the non-VR viewer tutorial, using the lessons in
 * ViewerVfbTutorialUtils.TutorialCompleteLessons. SessionEnter loads the list and calls
 * NextLesson; SessionUpdate then calls LessonUpdate until it returns true and waits on
 * HandleNextLessonDelayTime before moving on. Only Complete_Start has setup and handling here. The
 * panel callbacks set lastAction, and LessonUpdate acts on it on the next poll.
 */
namespace VRMeeting.NoneVR.Tutorial
{
    using VRMeeting.Tutorial;
    using VRMeeting.Tutorial.Event;
    using VRMeeting.Altatro.Calendar;
    using VRMeeting.Events.Minimap;
    using CommonComponent;
    using UnityEngine;
    using UnityEngine.SceneManagement;

    /// <summary>
    /// @ingroup HTCSDK_VFB_GRP_NoneVRTutorial
    /// @brief Viewer NoneVR 模式下的 Complete教學
    /// </summary>
    public class ViewerVfbTutorialCompleteSection : IViewerVfbTutorialSection
    {
        // ==================================================
        #region Protected / Private EDITOR Variables

        [SerializeField] private Transform panelSpawnTrans;
        /// <summary>
        /// General panel, fetched in every LessonStart and cleared in SessionExit.
        /// </summary>
        private ViewerVfbTutorialPanelGeneralController theGeneralPanel = null;

        #endregion
        // ==================================================

        public override void SessionEnter()
        {
            lessonList = ViewerVfbTutorialUtils.TutorialCompleteLessons;

            // With an empty list b_totalLessonFinish keeps its prior value; NextLesson is still
            // called.
            if (lessonList.Length > 0)
            {
                b_totalLessonFinish = false;
            }

            // 一開始呼叫
            NextLesson();
        }

        /// <summary>
        /// Releases the panel reference only; the panel is not hidden here.
        /// </summary>
        public override void SessionExit()
        {
            theGeneralPanel = null;
        }

        /// <summary>
        /// Waits for Confirm or Skip to finish the lesson, then for HandleNextLessonDelayTime
        /// before NextLesson runs.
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
        /// Unlike the other sections, this one fetches and reparents the panel before the switch
        /// for every lesson value, with no null check.
        /// </summary>
        protected override void LessonStart()
        {
            Debug.Log($"[ViewerVfbTutorial::{curLessonName.ToString()}] LessonStart");

            // 顯示 General UI - Start
            theGeneralPanel = tutorialService.GetPanel(ViewerVfbTutorialPanelEnum.General) as ViewerVfbTutorialPanelGeneralController;
            theGeneralPanel.SetParentTransform(panelSpawnTrans);

            // 依課程種類
            switch (curLessonName)
            {
                case ViewerVfbTutorialLesson.Complete_Start:
                    theGeneralPanel.SetContentTitle(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Title_Congratulations"));
                    theGeneralPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_Congratulations"));
                    // Sets only a confirm (Done) label; the cancel callback is still wired, but
                    // this case sets no cancel text.
                    theGeneralPanel.SetConfirmButtonText("STRING_MessageMenu_Btn_Done");
                    theGeneralPanel.SetPanelItemVisible(true, false, false, false);
                    theGeneralPanel.SetBackgroundImageArrow(ViewerPanelArrowAnchor.None);
                    theGeneralPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, OnPanelCancelCallback);
                    theGeneralPanel.SetUiVisible(true);
                    break;
            }

            // Stamped after setup, in seconds since play started.
            curLessonStartTime = Time.time;
        }

        /// <summary>
        /// 課程更新
        /// </summary>
        /// <returns>完成課程回傳 True</returns>
        protected override bool LessonUpdate()
        {
            // Confirm hides the panel and finishes the lesson. Skip also hides it and stops the
            // tutorial through the service. Any other value returns false, so polling continues.
            switch (curLessonName)
            {
                case ViewerVfbTutorialLesson.Complete_Start:
                    if (lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                    {
                        theGeneralPanel.SetUiVisible(false);
                        return true;
                    }
                    else if (lastAction == ViewerVfbTutorialPanelActionEnum.Skip)
                    {
                        theGeneralPanel.SetUiVisible(false);
                        tutorialService.ForceStopTutorial();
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
            // Records the click only for Complete_Start; for any other lesson value lastAction
            // stays as it was.
            Debug.Log($"[ViewerVfbTutorial::{curLessonName.ToString()}] Confirm click");

            switch (curLessonName)
            {
                case ViewerVfbTutorialLesson.Complete_Start:
                    lastAction = ViewerVfbTutorialPanelActionEnum.Confirm;
                    break;
            }
        }

        private void OnPanelCancelCallback()
        {
            // Records Skip for Complete_Start, which LessonUpdate turns into ForceStopTutorial.
            Debug.Log($"[ViewerVfbTutorial::{curLessonName.ToString()}] Cancel click");

            switch (curLessonName)
            {
                case ViewerVfbTutorialLesson.Complete_Start:
                    lastAction = ViewerVfbTutorialPanelActionEnum.Skip;
                    break;
            }
        }

        #endregion
        //=============================================================================================================
    }
}
