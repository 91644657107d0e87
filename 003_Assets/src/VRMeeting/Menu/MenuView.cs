using System;
using System.Collections;
using UnityEngine;

namespace VRMeeting.Menu
{
    public class MenuView : MonoBehaviour
    {
        #region PrivateField
        private Coroutine menuCoroutine;
        #endregion

        #region PublicMethod
        //----------------------------------------------
        public void ShowMenu(Action openCompleteCallback = null)
        {
            gameObject.SetActive(true);
            // A running show or hide is stopped first, so a hide started earlier cannot deactivate
            // the menu after it shows.
            StopMenuCoroutine();
            menuCoroutine = StartCoroutine(ShowMenuCoroutine(openCompleteCallback));
        }

        public void HideMenu(Action closeCompleteCallback = null)
        {
            Action onHidden = () =>
            {
                // Assets are released before the caller's callback, on both paths.
                ClearNonReusedAsset();
                closeCompleteCallback?.Invoke();
            };

            StopMenuCoroutine();
            // A coroutine cannot start on an inactive object, so a menu that is already hidden
            // completes at once, and the callback still runs.
            if (!gameObject.activeInHierarchy)
            {
                gameObject.SetActive(false);
                onHidden();
                return;
            }
            menuCoroutine = StartCoroutine(HideMenuCoroutine(onHidden));
        }

        // Release what this view loaded for one opening (textures and the like).
        public virtual void ClearNonReusedAsset()
        {
        }
        #endregion

        #region PrivateMethod
        //----------------------------------------------
        protected virtual IEnumerator ShowMenuCoroutine(Action openCompleteCallback)
        {
            // Waits one frame, so the callback never runs inside ShowMenu itself.
            yield return null;
            openCompleteCallback?.Invoke();
        }

        protected virtual IEnumerator HideMenuCoroutine(Action closeCompleteCallback)
        {
            yield return null;
            gameObject.SetActive(false);
            closeCompleteCallback?.Invoke();
        }

        private void StopMenuCoroutine()
        {
            if (menuCoroutine != null)
            {
                StopCoroutine(menuCoroutine);
                menuCoroutine = null;
            }
        }
        #endregion
    }
}
