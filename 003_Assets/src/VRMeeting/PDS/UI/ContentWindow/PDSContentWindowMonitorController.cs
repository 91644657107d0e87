using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.PDS.UI.ContentWindow
{
    // One monitor of the virtual desktop in the monitor picker: a live preview of the monitor's capture.
    public class PDSContentWindowMonitorController : MonoBehaviour
    {
        [SerializeField] protected RawImage previewImage = null;
        [SerializeField] protected AspectRatioFitter aspectRatioFitter = null;
        [SerializeField] protected GameObject hoverHintObject = null;

        [HideInInspector]
        public GameObject parentRoot = null;

        /// <summary>
        /// -1 until SetMonitorId is called; the viewer-mode subclass treats any negative id as not
        /// displaying.
        /// </summary>
        protected int monitorId = -1;
        /// <summary>
        /// 16:9, about 1.778, stays in effect until SetAspectRatio gets a usable value.
        /// </summary>
        protected float aspectRatio = 16f / 9f;
        protected bool isHovering = false;

        public void SetRawTexture(Texture texture)
        {
            if (previewImage != null)
            {
                previewImage.texture = texture;
            }
        }

        public void SetAspectRatio(float ratio)
        {
            // Rejects NaN, infinities, zero and negatives and keeps the previous ratio; for
            // example a width over a zero height gives infinity or NaN and is ignored.
            if (float.IsNaN(ratio) || float.IsInfinity(ratio) || ratio <= 0f)
            {
                return;
            }
            aspectRatio = ratio;
            if (aspectRatioFitter != null)
            {
                aspectRatioFitter.aspectRatio = ratio;
            }
        }

        public float GetAspectRatio()
        {
            return aspectRatio;
        }

        public void SetMonitorId(int id)
        {
            monitorId = id;
        }

        public int GetMonitorId()
        {
            return monitorId;
        }

        /// <summary>
        /// Each Init starts with the hover hint hidden.
        /// </summary>
        public virtual void Init()
        {
            SetHovering(false);
        }

        public void OnPointerEnter()
        {
            SetHovering(true);
        }

        public void OnPointerExit()
        {
            SetHovering(false);
        }

        // The pointer moved onto the picker's background, so no monitor is hovered any more.
        public void OnBackgroundHovered()
        {
            SetHovering(false);
        }

        /// <summary>
        /// Virtual so the viewer-mode item can also drive its overlay from hover.
        /// </summary>
        protected virtual void SetHovering(bool hovering)
        {
            isHovering = hovering;
            if (hoverHintObject != null)
            {
                hoverHintObject.SetActive(hovering);
            }
        }
    }
}
