using UnityEngine;

namespace VRMeeting.Altatro
{
    // Switches an interactable button between its normal and its pressed look.
    public class AltatroInteractBtnSwitcher : MonoBehaviour
    {
        public Transform normalBtn;
        public Transform pressedBtn;

        protected virtual void OnEnable()
        {
        }

        protected virtual void OnDisable()
        {
        }

        /// <summary>
        /// Hides the normal look and shows the pressed one; either reference may be left unset and
        /// is then skipped rather than throwing.
        /// </summary>
        public virtual void OnNormalBtnClicked()
        {
            if (null != normalBtn)
            {
                normalBtn.gameObject.SetActive(false);
            }
            if (null != pressedBtn)
            {
                pressedBtn.gameObject.SetActive(true);
            }
        }

        /// <summary>
        /// Reverse of OnNormalBtnClicked, with the same null handling.
        /// </summary>
        public virtual void OnPressedBtnClicked()
        {
            if (null != pressedBtn)
            {
                pressedBtn.gameObject.SetActive(false);
            }
            if (null != normalBtn)
            {
                normalBtn.gameObject.SetActive(true);
            }
        }
    }
}
