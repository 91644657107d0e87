/*
 * Runs the welcome tutorial section with a per-frame loop. SessionEnter loads
 * TutorialWelcomeLessons and calls NextLesson. SessionUpdate polls LessonUpdate until it returns
 * true, then waits on HandleNextLessonDelayTime before calling NextLesson. Only Welcome_Start has
 * UI: a General panel with Start and Skip buttons whose callbacks record lastAction. LessonUpdate
 * then acts on that choice: Confirm finishes the lesson, and Skip hides the panel and asks the
 * service to stop the whole tutorial.
 */
using UnityEngine;

namespace VRMeeting.NoneVR.Tutorial
{
    public class ViewerVfbTutorialWelcomeSection : IViewerVfbTutorialSection
    {
        [SerializeField]
        private Transform panelSpawnTrans;

        /// <summary>
        /// Fetched again by every LessonStart and cleared by SessionExit.
        /// </summary>
        private ViewerVfbTutorialPanelGeneralController theGeneralPanel = null;


        public override void SessionEnter()
        {
            lessonList = ViewerVfbTutorialUtils.TutorialWelcomeLessons;
            // An empty list leaves b_totalLessonFinish unchanged; lessonList must be non-null
            // here.
            if(lessonList.Length != 0)
            {
                b_totalLessonFinish = false;
            }
            NextLesson();
        }

        public override void SessionExit()
        {
            theGeneralPanel = null;
        }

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
        /// The panel is re-parented for every lesson, but only Welcome_Start fills it in and makes
        /// it visible.
        /// </summary>
        protected override void LessonStart()
        {
            UnityEngine.Debug.Log("[ViewerVfbTutorial::" + curLessonName + "] LessonStart");

            theGeneralPanel = tutorialService.GetPanel(ViewerVfbTutorialPanelEnum.General) as ViewerVfbTutorialPanelGeneralController;
            theGeneralPanel.SetParentTransform(panelSpawnTrans);
            
            if (curLessonName == ViewerVfbTutorialLesson.Welcome_Start)
            {
                theGeneralPanel.SetContentTitle(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Title_Intro"));
                theGeneralPanel.SetContentMessage(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Viewer_Tutorial_Message_Intro"));
                theGeneralPanel.SetConfirmButtonText("STRING_BtnHint_Start");
                theGeneralPanel.SetCancelButtonText("STRING_MessageMenu_Btn_Skip");
                theGeneralPanel.SetPanelItemVisible(true, false, false, true);
                theGeneralPanel.SetConfirmCancelCallback(OnPanelConfirmCallback, OnPanelCancelCallback);
                theGeneralPanel.SetUiVisible(true);
            }
            
            curLessonStartTime = Time.time;
        }

        /// <summary>
        /// Only Welcome_Start can finish. Any other lesson returns false on every poll, so the
        /// section never moves past it.
        /// </summary>
        protected override bool LessonUpdate()
        {
            bool ret = false;
            if (curLessonName == ViewerVfbTutorialLesson.Welcome_Start)
            {
                if(lastAction == ViewerVfbTutorialPanelActionEnum.Confirm)
                {
                    theGeneralPanel.SetUiVisible(false);
                    ret = true;
                }
                else if(lastAction == ViewerVfbTutorialPanelActionEnum.Skip)
                {
                    // Skip hides the panel and asks the service to stop the tutorial, and still
                    // returns true, so the lesson counts as done.
                    theGeneralPanel.SetUiVisible(false);
                    this.tutorialService.ForceStopTutorial();
                    ret = true;
                }
            }
            return ret;
        }

        /// <summary>
        /// Records Confirm only during Welcome_Start; the click takes effect at LessonUpdate's next
        /// poll.
        /// </summary>
        private void OnPanelConfirmCallback()
        {
            UnityEngine.Debug.Log("[ViewerVfbTutorial::" + curLessonName + "] Confirm click");
            if (curLessonName == ViewerVfbTutorialLesson.Welcome_Start)
            {
                lastAction = ViewerVfbTutorialPanelActionEnum.Confirm;
            }
        }

        /// <summary>
        /// Records Skip only during Welcome_Start; LessonUpdate then stops the whole tutorial.
        /// </summary>
        private void OnPanelCancelCallback()
        {
            UnityEngine.Debug.Log("[ViewerVfbTutorial::" + curLessonName + "] Cancel click");
            if(curLessonName == ViewerVfbTutorialLesson.Welcome_Start)
            {
                lastAction = ViewerVfbTutorialPanelActionEnum.Skip;
            }
        }
    }
}
