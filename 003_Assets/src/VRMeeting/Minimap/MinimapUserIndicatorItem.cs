/*
 * Shows one user's name on the minimap and rotates a child element to a given local rotation.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;


namespace VRMeeting.Minimap
{
    public class MinimapUserIndicatorItem : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI userNameText;
        [SerializeField] GameObject rotationRoot;
        RectTransform rectTransform;

        public void SetUserName(string userName)
        {
            userNameText.text = userName;
        }

        public void SetRotation(Quaternion localRotationQuaternion)
        {
            // Looks up the rotation root's RectTransform on first use and reuses it after that.
            if (rectTransform == null)
            {
                rectTransform = rotationRoot.GetComponent<RectTransform>();
            }
            rectTransform.localRotation = localRotationQuaternion;
        }
    }
}
