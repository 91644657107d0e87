using System.Collections;
using TMPro;
using UnityEngine;

namespace VRMeeting.Altatro.OmniInputCursor
{
    // A blinking text cursor shown after the text of an input box while the user types into it.
    public class TextInputCursor : MonoBehaviour
    {
        [SerializeField]
        private GameObject cursorObj;
        [SerializeField]
        private TMP_Text measureText;
        [SerializeField]
        private float blinkInterval = 0.5f;
        [SerializeField]
        private float startX = 0f;

        private Coroutine blinkCoroutine = null;

        public void EnableCursor(string inCurrentText)
        {
            GameObject tempCursor = GetCursorObj();
            PlaceAfterText(tempCursor, inCurrentText);
            if (null != blinkCoroutine)
            {
                // Stops the old blink so two loops don't toggle the cursor against each other.
                StopCoroutine(blinkCoroutine);
            }
            tempCursor.SetActive(true);
            // Coroutines cannot start on an inactive object. When the cursor is this object,
            // blinking would deactivate it and end the loop, so it stays lit instead.
            if (gameObject.activeInHierarchy && tempCursor != gameObject)
            {
                blinkCoroutine = StartCoroutine(Blink(tempCursor));
            }
        }

        public void DisableCursor()
        {
            if (null != blinkCoroutine)
            {
                StopCoroutine(blinkCoroutine);
                blinkCoroutine = null;
            }
            GetCursorObj().SetActive(false);
        }

        private void OnDisable()
        {
            // Deactivating the object stops its coroutines, so the handle is dropped rather than
            // kept stale.
            blinkCoroutine = null;
        }

        private GameObject GetCursorObj()
        {
            // Without a cursorObj this object serves as cursor. It is then shown or hidden but
            // never moved or blinked.
            return null == cursorObj ? gameObject : cursorObj;
        }

        private void PlaceAfterText(GameObject inCursor, string inText)
        {
            if (null == measureText || inCursor == gameObject)
            {
                return;
            }
            // x = startX + text width, e.g. startX 10 and a text 42 wide gives 52. Null or empty
            // text puts the cursor at startX.
            float tempWidth = string.IsNullOrEmpty(inText) ? 0f : measureText.GetPreferredValues(inText).x;
            Vector3 tempPos = inCursor.transform.localPosition;
            tempPos.x = startX + tempWidth;
            inCursor.transform.localPosition = tempPos;
        }

        private IEnumerator Blink(GameObject inCursor)
        {
            while (true)
            {
                // Each wait flips visibility once, so a full on-off cycle takes twice
                // blinkInterval (1 s at the default 0.5).
                yield return new WaitForSeconds(blinkInterval);
                inCursor.SetActive(!inCursor.activeSelf);
            }
        }
    }
}
