using TMPro;
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary> Small helpers shared by the address book panels. </summary>
    public static partial class AddressBookCommonUtils
    {
        /// <summary> Sets the object active only when it changes (and when it is there). </summary>
        public static void SetGameObjectActive(GameObject inGameObject, bool inActive)
        {
            // A null object is ignored; SetActive is only called when activeSelf differs.
            if (null != inGameObject && inGameObject.activeSelf != inActive)
            {
                inGameObject.SetActive(inActive);
            }
        }

        /// <summary>
        /// A missing text component is ignored, so panels with optional labels can call this
        /// without checks.
        /// </summary>
        public static void SetText(TMP_Text inText, string inValue)
        {
            if (null != inText)
            {
                inText.text = inValue;
            }
        }
    }
}
