using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.Menu
{
    /// <summary>
    /// The board that stands under a 3D model while it is placed or downloaded: progress, who asked for it, and whether the spot is valid.
    /// </summary>
    public class ModelLoadingBoardMenuView : MenuView
    {
        // height of the board above the floor point; the model is placed this much higher
        public const float MenuHeight = 0.6f;

        [SerializeField] private Text requestByText;
        [SerializeField] private Image progressBar;
        [SerializeField] private GameObject loadingAnimationObj;
        [SerializeField] private GameObject validStateObj;
        [SerializeField] private GameObject invalidStateObj;

        /// <summary>
        /// A serialized reference left unassigned makes its setter a no-op instead of throwing.
        /// </summary>
        public void SetRequestByName(string inName)
        {
            if (null != requestByText)
            {
                requestByText.text = inName;
            }
        }

        public void SetProgress(float inProgress)
        {
            if (null != progressBar)
            {
                // Progress is a fraction. For example, 1.2 shows a full bar and -0.1 an empty one.
                progressBar.fillAmount = Mathf.Clamp01(inProgress);
            }
        }

        /// <summary>
        /// When both are assigned, exactly one of the valid and invalid indicators is active
        /// afterwards.
        /// </summary>
        public void SetPositionValid(bool inIsValid)
        {
            if (null != validStateObj)
            {
                validStateObj.SetActive(inIsValid);
            }
            if (null != invalidStateObj)
            {
                invalidStateObj.SetActive(!inIsValid);
            }
        }

        public void SetLoadingAnimation(bool inPlay)
        {
            if (null != loadingAnimationObj)
            {
                loadingAnimationObj.SetActive(inPlay);
            }
        }
    }
}
