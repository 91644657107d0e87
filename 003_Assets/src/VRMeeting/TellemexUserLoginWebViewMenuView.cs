using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting
{
    /// <summary>
    /// View of the sign-in web page menu: the page ui for signing in or for creating the first avatar, and
    /// the back and create account buttons.
    /// </summary>
    public class TellemexUserLoginWebViewMenuView : MenuView
    {
        // Items shown only while the sign-in page is open.
        [SerializeField]
        private GameObject[] loginPageUiObjs = new GameObject[0];

        // Items shown only while the avatar creation (first time) page is open.
        [SerializeField]
        private GameObject[] avatarFTUEPageUiObjs = new GameObject[0];

        [SerializeField]
        private GameObject backBtn = null;

        [SerializeField]
        private GameObject createAccountBtn = null;

        /// <summary>
        /// Leaves the back and create account buttons unchanged. After the avatar page has hidden
        /// them, call ShowBackBtn and ShowCreateAccountBtn to bring them back.
        /// </summary>
        public void ShowLoginPageUI()
        {
            SetActive(avatarFTUEPageUiObjs, false);
            SetActive(loginPageUiObjs, true);
        }

        /// <summary>
        /// Also hides the back and create account buttons, so the avatar page shows neither.
        /// </summary>
        public void ShowOpenAvatarFTUEPageUI()
        {
            SetActive(loginPageUiObjs, false);
            SetActive(avatarFTUEPageUiObjs, true);
            ShowBackBtn(false);
            ShowCreateAccountBtn(false);
        }

        public void ShowBackBtn(bool isShow)
        {
            SetActive(backBtn, isShow);
        }

        public void ShowCreateAccountBtn(bool isShow)
        {
            SetActive(createAccountBtn, isShow);
        }

        private static void SetActive(GameObject[] objs, bool value)
        {
            // An array left unassigned is ignored rather than throwing.
            if (objs == null)
            {
                return;
            }
            for (int i = 0; i < objs.Length; i++)
            {
                SetActive(objs[i], value);
            }
        }

        private static void SetActive(GameObject obj, bool value)
        {
            // Unassigned slots are skipped, and SetActive is called only when the state actually
            // changes.
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
