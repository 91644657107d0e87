using System;
using UnityEngine;

namespace VRMeeting.NoneVR.Tutorial
{
    /// <summary>
    /// Runs the viewer (desktop/mobile) tutorial: its sections one after another, with the shared tutorial panels.
    /// While it runs, the avatar moves only in the avatar control lessons.
    /// </summary>
    public class ViewerVfbTutorialService : MonoBehaviour
    {
        [SerializeField] private GameObject uiRoot = null;
        [SerializeField] private RectTransform backgroundOverlayRectTrans = null;
        [SerializeField] private ViewerVfbTutorialPanelGeneralController generalPanel = null;
        [SerializeField] private ViewerVfbTutorialPanelGeneralController generalTopAnchorPanel = null;
        [SerializeField] private IViewerVfbTutorialSection[] sections = new IViewerVfbTutorialSection[0];

        /// <summary>
        /// -1 means no section has been entered. CurrentSection is null both here and at
        /// sections.Length, so either end of the range reads as "no current section".
        /// </summary>
        private int currentSectionIdx = -1;
        private bool isInTutorial = false;
        private Action onTutorialFinish;

        public RectTransform BackgroundOverlayRectTrans
        {
            get { return backgroundOverlayRectTrans; }
        }

        private IViewerVfbTutorialSection CurrentSection
        {
            get { return (currentSectionIdx >= 0 && currentSectionIdx < sections.Length) ? sections[currentSectionIdx] : null; }
        }

        private ViewerVfbTutorialLesson CurrentLesson
        {
            get { return null != CurrentSection ? CurrentSection.CurrentLesson : ViewerVfbTutorialLesson.None; }
        }

        public void SetUiVisible(bool visible)
        {
            // Falls back to this component's own GameObject when no separate UI root is assigned.
            GameObject root = null != uiRoot ? uiRoot : gameObject;
            if (root.activeSelf != visible)
            {
                root.SetActive(visible);
            }
        }

        /// <summary>
        /// The index is reset to -1 so that the increment in EnterNextSection lands on the first
        /// section. A callback from an earlier run is replaced without being called.
        /// </summary>
        public void StartTutorial(Action finishCallback)
        {
            onTutorialFinish = finishCallback;
            isInTutorial = true;
            currentSectionIdx = -1;
            UpdateTutorialUiRect();
            // With an empty or all-null section list, this finishes at once and calls
            // finishCallback before StartTutorial returns.
            EnterNextSection();
        }

        public void ForceStopTutorial()
        {
            if (!isInTutorial)
            {
                return;
            }
            if (null != CurrentSection)
            {
                CurrentSection.SessionExit();
            }
            // The index is moved past the end so that CurrentSection and CurrentLesson read null
            // and None while FinishTutorial runs its callback.
            currentSectionIdx = sections.Length;
            FinishTutorial();
        }

        public bool IsInTutorial()
        {
            return isInTutorial;
        }

        public bool IsAllowMove()
        {
            // Blocked for the whole tutorial except the avatar control lessons. Always allowed
            // once the tutorial has finished.
            return !isInTutorial || ViewerVfbTutorialUtils.IsAvatarControlLesson(CurrentLesson);
        }

        public bool IsAllowTeleport()
        {
            return !isInTutorial || ViewerVfbTutorialUtils.IsAvatarControlLesson(CurrentLesson);
        }

        // The control bar stays shown while a lesson points at one of its buttons.
        public bool IsNeedDisplayControlBar()
        {
            ViewerVfbTutorialLesson lesson = CurrentLesson;
            // Relies on the lesson enum order. Only lessons strictly between Menu_Start and
            // Map_Start count, so the menu start page itself is excluded.
            return isInTutorial && lesson > ViewerVfbTutorialLesson.Menu_Start && lesson < ViewerVfbTutorialLesson.Map_Start;
        }

        // The welcome and closing pages are shown without the control bar.
        public bool IsNeedHideControlBar()
        {
            ViewerVfbTutorialLesson lesson = CurrentLesson;
            return isInTutorial && (lesson == ViewerVfbTutorialLesson.Welcome_Start || lesson == ViewerVfbTutorialLesson.Complete_Start);
        }

        public MonoBehaviour GetPanel(ViewerVfbTutorialPanelEnum panelType)
        {
            switch (panelType)
            {
                case ViewerVfbTutorialPanelEnum.General_TopAnchor:
                    return generalTopAnchorPanel;
                default:
                    return generalPanel;
            }
        }

        // Makes the dark overlay cover the whole canvas it lives in.
        public void UpdateTutorialUiRect()
        {
            if (null == backgroundOverlayRectTrans)
            {
                return;
            }
            RectTransform parentRect = backgroundOverlayRectTrans.parent as RectTransform;
            if (null != parentRect)
            {
                // With the anchors at one point, sizeDelta is the rect's size, so this matches the
                // parent's size and recentres the overlay.
                backgroundOverlayRectTrans.sizeDelta = parentRect.rect.size;
                backgroundOverlayRectTrans.anchoredPosition = Vector2.zero;
            }
        }

        private void Update()
        {
            if (!isInTutorial || null == CurrentSection)
            {
                return;
            }

            CurrentSection.SessionUpdate();
            // State is checked again after SessionUpdate because the section holds this service
            // and the tutorial may have been stopped during the update. Without the check,
            // SessionExit could run a second time.
            if (isInTutorial && null != CurrentSection && CurrentSection.IsSessionFinished)
            {
                CurrentSection.SessionExit();
                EnterNextSection();
            }
        }

        private void EnterNextSection()
        {
            currentSectionIdx++;
            // Null slots in the serialized array are skipped. If only nulls remain, the tutorial
            // finishes.
            while (currentSectionIdx < sections.Length && null == sections[currentSectionIdx])
            {
                currentSectionIdx++;
            }
            if (currentSectionIdx >= sections.Length)
            {
                FinishTutorial();
                return;
            }

            IViewerVfbTutorialSection section = sections[currentSectionIdx];
            // Init runs each time a section is entered, always before SessionEnter.
            section.Init(this);
            section.SessionEnter();
        }

        private void FinishTutorial()
        {
            isInTutorial = false;
            if (null != generalPanel)
            {
                generalPanel.SetUiVisible(false);
            }
            if (null != generalTopAnchorPanel)
            {
                generalTopAnchorPanel.SetUiVisible(false);
            }
            SetUiVisible(false);

            // The field is cleared before the call, so the callback fires once, and a
            // StartTutorial made inside it keeps its own new callback.
            Action callback = onTutorialFinish;
            onTutorialFinish = null;
            if (null != callback)
            {
                callback();
            }
        }
    }
}
