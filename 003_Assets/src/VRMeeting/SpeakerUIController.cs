/*
 * Drives one speaker panel, which shows a loading image until either a live camera RenderTexture
 * or a still avatar snapshot is enabled. Its name label gets a background resized to fit the text.
 * On release with SetInUse(false) the panel hides its images, returns to its original parent and
 * deactivates. It destroys the snapshot texture it was given when it is destroyed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace VRMeeting
{
    public class SpeakerUIController : MonoBehaviour
    {
        private static readonly string TAG = "SpeakerUIController";
        [SerializeField] private RawImage loadingImage;
        [SerializeField] private RawImage camImage;
        [SerializeField] private RawImage snapshotImage;
        [SerializeField] private Button btn;
        [SerializeField] private TextMeshProUGUI nameText;
        [SerializeField] private Image nameImage;

        /// <summary>
        /// Parent captured in Awake and restored on release, so a pooled panel leaves the layout it
        /// was anchored to.
        /// </summary>
        private Transform defaultRoot;
        private RenderTexture camTex;
        private Texture2D avatarSnapshot;

        private void OnDestroy()
        {
            if (avatarSnapshot != null)
            {
                // The snapshot Texture2D is treated as owned by this panel and destroyed with it.
                Destroy(avatarSnapshot);
            }
        }

        private void Awake()
        {
            Debug.Log($"[{TAG}::Awake]");
            defaultRoot = transform.parent;
            loadingImage.gameObject.SetActive(true);
            camImage.gameObject.SetActive(false);
            snapshotImage.gameObject.SetActive(false);
        }

        public void SetRendererTexture(RenderTexture camTex) => this.camTex = camTex;
        public void AddClickEventHandler(UnityEngine.Events.UnityAction OnClick)
        {
            if (btn == null) { return; }
            btn.onClick.AddListener(OnClick);
        }

        /// <summary>
        /// Reparents under uiAnchor and resets local position, rotation and scale, so the layout
        /// under the anchor fully controls placement.
        /// </summary>
        public void SetCameraAnchor(Transform uiAnchor)
        {
            Debug.Log($"[{TAG}::SetCameraAnchor]");
            transform.SetParent(uiAnchor);
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
            transform.localScale = Vector3.one;
        }

        public void SetSnapshot(Texture2D snapshot)
        {
            Debug.Log($"[{TAG}::SetSnapshot]");
            avatarSnapshot = snapshot;
        }

        public void EnableCameraTexture()
        {
            Debug.Log($"[{TAG}::EnableCameraTexture] camera render texture is null: {camTex == null}");
            // Without a texture only the loading image is turned on; the other images keep their
            // current state.
            if (camTex == null)
            {
                loadingImage.gameObject.SetActive(true);
                return;
            }
            loadingImage.gameObject.SetActive(false);
            snapshotImage.gameObject.SetActive(false);
            camImage.gameObject.SetActive(true);
            camImage.texture = camTex;
        }

        public void EnableSnapshot()
        {
            Debug.Log($"[{TAG}::EnableSnapshot] avatar snapshot texture is null: {avatarSnapshot == null}");
            // Same as the camera case: with no snapshot only the loading image is switched on.
            if (avatarSnapshot == null)
            {
                loadingImage.gameObject.SetActive(true);
                return;
            }
            loadingImage.gameObject.SetActive(false);
            camImage.gameObject.SetActive(false);
            snapshotImage.gameObject.SetActive(true);

            RectTransform rectTransform = snapshotImage.gameObject.GetComponent<RectTransform>();
            // The factor divides the rect's height by the snapshot's width and scales both sides
            // by it, keeping the aspect ratio. Example: rect height 150 and a 300 by 600 snapshot
            // give ratio 0.5 and size 150 by 300.
            float ratio = rectTransform.rect.height / avatarSnapshot.width;
            rectTransform.sizeDelta = new Vector2(avatarSnapshot.width * ratio, avatarSnapshot.height * ratio);
            snapshotImage.texture = avatarSnapshot;
        }

        /// <summary>
        /// Activating clears the name label; releasing hides all three images, returns to
        /// defaultRoot and deactivates the panel.
        /// </summary>
        public void SetInUse(bool inUse)
        {
            if (inUse)
            {
                gameObject.SetActive(true);
                SetUsername(string.Empty);
            }
            else
            {
                loadingImage.gameObject.SetActive(false);
                camImage.gameObject.SetActive(false);
                snapshotImage.gameObject.SetActive(false);
                transform.SetParent(defaultRoot);
                gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// An empty or whitespace name hides the label and its background. Any other name is shown,
        /// and its background width is adjusted one frame later.
        /// </summary>
        public void SetUsername(string name)
        {
            if (string.IsNullOrWhiteSpace(name) || string.IsNullOrEmpty(name))
            {
                SetNameTextActive(false);
            }
            else
            {
                nameText.text = name;
                SetNameTextActive(true);
                StartCoroutine(DelayUpdateNameText(name));
            }
        }

        /// <summary>
        /// Tolerates missing references and calls SetActive only when the state actually changes.
        /// </summary>
        private void SetNameTextActive(bool isActive)
        {
            if (nameText != null && nameText.gameObject.activeSelf != isActive)
            {
                nameText.gameObject.SetActive(isActive);
            }

            if (nameImage != null && nameImage.gameObject.activeSelf != isActive)
            {
                nameImage.gameObject.SetActive(isActive);
            }
        }

        /// <summary>
        /// Waits one frame so TextMeshPro has laid out the new text before it is measured. It then
        /// sets the background width to the rendered text width plus 10, keeping its height.
        /// Example: text rendered 80 units wide gives a 90-unit background.
        /// </summary>
        private IEnumerator DelayUpdateNameText(string name)
        {
            yield return null;

            float width = nameText.GetRenderedValues().x + 10.0f;
            Debug.Log($"[{TAG}::DelayUpdateNameText] name: {name} width: {width}");

            nameImage.rectTransform.sizeDelta = new Vector2(width, nameImage.rectTransform.sizeDelta.y);
        }
    }
}
