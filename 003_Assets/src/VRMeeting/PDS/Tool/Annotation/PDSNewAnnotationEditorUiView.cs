using UnityEngine;
using TMPro;
using CommonComponent;

namespace VRMeeting.PDS.Tool.Annotation
{
    public class PDSNewAnnotationEditorUiView : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI contentText;
        [SerializeField]
        private TextMeshProUGUI userNameText;
        /// <summary>
        /// Metres in front of the head where the editor is placed.
        /// </summary>
        [SerializeField]
        private float distanceToHmd = 0.6f;

        public void SetContentTexts(string inContent)
        {
            if (null != contentText)
            {
                contentText.text = inContent;
            }
        }

        /// <summary>
        /// Never returns null, so callers can read Length directly.
        /// </summary>
        public string GetContentTexts()
        {
            if (null != contentText && null != contentText.text)
            {
                return contentText.text;
            }
            return string.Empty;
        }

        public void SetUserName(string inName)
        {
            if (null != userNameText)
            {
                userNameText.text = inName;
            }
        }

        /// <summary>
        /// Places the panel distanceToHmd along the head's full forward, pitch included, so looking
        /// down places it lower. Its rotation matches the head's forward.
        /// </summary>
        public void ShowInFrontOfHmd()
        {
            Debug.Log("[PDSNewAnnotationEditorUiView][ShowInFrontOfHmd][Enter]");
            Transform hmdTransform = VRSystem.instance.HmdManager.CameraHeadObj.transform;
            Vector3 tempForward = hmdTransform.forward;
            this.transform.position = hmdTransform.position + tempForward * distanceToHmd;
            this.transform.rotation = Quaternion.LookRotation(tempForward);
            Debug.Log("[PDSNewAnnotationEditorUiView][ShowInFrontOfHmd][Leave]");
        }
    }
}
