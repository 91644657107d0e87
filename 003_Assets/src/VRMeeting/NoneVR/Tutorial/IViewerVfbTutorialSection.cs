using UnityEngine;

namespace VRMeeting.NoneVR.Tutorial
{
    /// <summary>
    /// One section of the viewer tutorial: a list of lessons run one after another. The service calls SessionEnter,
    /// then SessionUpdate every frame until IsSessionFinished, then SessionExit.
    /// </summary>
    public abstract class IViewerVfbTutorialSection : MonoBehaviour
    {
        [SerializeField]
        protected float nextLessonDelayTime = 0.5f;

        protected ViewerVfbTutorialService tutorialService = null;
        protected ViewerVfbTutorialLesson[] lessonList = new ViewerVfbTutorialLesson[0];
        /// <summary>
        /// Starts at -1 so the first NextLesson call selects index 0.
        /// </summary>
        protected int curLessonIdx = -1;
        protected ViewerVfbTutorialLesson curLessonName = ViewerVfbTutorialLesson.None;
        protected float curLessonStartTime = 0f;
        /// <summary>
        /// Set to true by Init and by running past the last lesson. IsSessionFinished reads it.
        /// </summary>
        protected bool b_totalLessonFinish = true;
        protected bool isCurrentLessonUpdateAchieve = false;
        protected ViewerVfbTutorialPanelActionEnum lastAction = ViewerVfbTutorialPanelActionEnum.None;

        private float lessonAchievedTime = -1f;

        public ViewerVfbTutorialLesson CurrentLesson
        {
            get { return curLessonName; }
        }

        public bool IsSessionFinished
        {
            get { return b_totalLessonFinish; }
        }

        public void Init(ViewerVfbTutorialService service)
        {
            tutorialService = service;
            curLessonIdx = -1;
            curLessonName = ViewerVfbTutorialLesson.None;
            b_totalLessonFinish = true;
            isCurrentLessonUpdateAchieve = false;
            lastAction = ViewerVfbTutorialPanelActionEnum.None;
        }

        public abstract void SessionEnter();

        public abstract void SessionExit();

        public abstract void SessionUpdate();

        protected abstract void LessonStart();

        // Returns true when the current lesson is achieved.
        protected abstract bool LessonUpdate();

        // Goes to the next lesson of the list, or ends the section after the last one.
        protected void NextLesson()
        {
            curLessonIdx++;
            isCurrentLessonUpdateAchieve = false;
            lastAction = ViewerVfbTutorialPanelActionEnum.None;
            // Reset so the next lesson's delay wait starts from that lesson's own achievement
            // time.
            lessonAchievedTime = -1f;

            // A null or empty list ends the section on the first call, without calling
            // LessonStart.
            if (null == lessonList || curLessonIdx >= lessonList.Length)
            {
                curLessonName = ViewerVfbTutorialLesson.None;
                b_totalLessonFinish = true;
                return;
            }

            // Set before LessonStart so the override sees the new lesson.
            curLessonName = lessonList[curLessonIdx];
            LessonStart();
        }

        // After a lesson is achieved, waits nextLessonDelayTime before the next one; true when the wait is over.
        protected bool HandleNextLessonDelayTime()
        {
            // -1 means the lesson is not yet achieved; the first call after achievement records
            // when the wait starts.
            if (lessonAchievedTime < 0f)
            {
                lessonAchievedTime = Time.time;
            }
            // Example: with a delay of 0.5 and the first call at 10.0, this returns false until
            // Time.time reaches 10.5. A delay of 0 or less returns true on the first call.
            return Time.time - lessonAchievedTime >= nextLessonDelayTime;
        }

        // Puts the panel at the spawn point of the current viewer platform (PC, phone, tablet).
        protected void SetPanelParentWithPlatform(ViewerVfbTutorialPanelGeneralController panel, Transform pcTrans, Transform mobileTrans, Transform ipadTrans)
        {
            if (null == panel)
            {
                return;
            }
            switch (VRMeeting2DMenuManager.UiPlatform)
            {
                case ViewerModeUiPlatform.MobilePhone:
                    // Phone and iPad fall back to the PC transform when their own transform is
                    // null.
                    panel.SetParentTransform(null != mobileTrans ? mobileTrans : pcTrans);
                    break;
                case ViewerModeUiPlatform.Ipad:
                    panel.SetParentTransform(null != ipadTrans ? ipadTrans : pcTrans);
                    break;
                default:
                    panel.SetParentTransform(pcTrans);
                    break;
            }
        }

        /// <summary>
        /// Sets the arrow anchor by platform. Unlike the parent transform, a phone or iPad anchor
        /// does not fall back to the PC value.
        /// </summary>
        protected void SetPanelAnchorWithPlatform(ViewerVfbTutorialPanelGeneralController panel, ViewerPanelArrowAnchor pcAnchor, ViewerPanelArrowAnchor mobileAnchor, ViewerPanelArrowAnchor ipadAnchor)
        {
            if (null == panel)
            {
                return;
            }
            switch (VRMeeting2DMenuManager.UiPlatform)
            {
                case ViewerModeUiPlatform.MobilePhone:
                    panel.SetBackgroundImageArrow(mobileAnchor);
                    break;
                case ViewerModeUiPlatform.Ipad:
                    panel.SetBackgroundImageArrow(ipadAnchor);
                    break;
                default:
                    panel.SetBackgroundImageArrow(pcAnchor);
                    break;
            }
        }
    }
}
