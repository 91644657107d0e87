using TMPro;
using UnityEngine;

namespace VRMeeting.Menu
{
    // Cursor mirrored on a display screen from another user's laser pen; shows that user's name facing the viewer.
    public class MirrorCursorController : MonoBehaviour
    {
        [SerializeField]
        private TMP_Text userNameText = null;
        [SerializeField]
        private Transform userNameRoot = null;

        private string userName = string.Empty;
        private GameObject viewCamera = null;

        public string UserName
        {
            get { return userName; }
        }

        public void SetUserName(string inUserName)
        {
            // Null is stored as empty, so UserName never returns null.
            userName = inUserName ?? string.Empty;
            if (userNameText != null)
            {
                userNameText.text = userName;
            }
        }

        public void SetUserNameAlpha(float inAlpha)
        {
            if (userNameText != null)
            {
                userNameText.alpha = Mathf.Clamp01(inAlpha);
            }
        }

        public void SetViewCamera(GameObject inViewCamera)
        {
            viewCamera = inViewCamera;
            FaceViewCamera();
        }

        private void LateUpdate()
        {
            // LateUpdate runs after all Updates, so the name is turned after the cursor has moved
            // for the frame.
            FaceViewCamera();
        }

        private void FaceViewCamera()
        {
            if (viewCamera == null)
            {
                return;
            }

            // The root is turned if it is set; otherwise the text itself is turned.
            Transform nameTrans = userNameRoot != null ? userNameRoot : (userNameText != null ? userNameText.transform : null);
            if (nameTrans == null)
            {
                return;
            }

            Vector3 lookDir = nameTrans.position - viewCamera.transform.position;
            // Skipped when the camera sits at the name, where LookRotation has no direction to
            // use.
            if (lookDir.sqrMagnitude > 0.0001f)
            {
                // The forward points away from the camera, which turns the text's readable side
                // toward the viewer.
                nameTrans.rotation = Quaternion.LookRotation(lookDir, viewCamera.transform.up);
            }
        }
    }
}
