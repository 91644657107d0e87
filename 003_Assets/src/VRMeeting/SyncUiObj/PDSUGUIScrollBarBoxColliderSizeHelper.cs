/*
 * Sizes this object's BoxCollider to its own RectTransform, adding boxColliderXPadding in x, one
 * second after enable or after UpdateBoxColliderSize. The last non-zero width and height are kept,
 * so a collapsed rect doesn't shrink the collider to nothing. Only the latest coroutine is
 * tracked, and both UpdateBoxColliderSize and SetBoxSize stop it but do nothing unless
 * UpdateBoxSize is set. VRMeetingUGUIScrollBarHandleColliderHandler enlarges the collider through
 * SetBoxSize while dragging and restores it through UpdateBoxColliderSize.
 */
using CommonComponent;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.SyncUiObj
{
    public class PDSUGUIScrollBarBoxColliderSizeHelper : MonoBehaviour
    {
        [SerializeField]
        bool AutoUpdateBoxColliderSize = true;
        [SerializeField]
        bool UpdateBoxSize;
        [SerializeField]
        float boxColliderXPadding;

        Coroutine coroutine;

        float width;
        float height;
        RectTransform targetRect;
        BoxCollider boxCollider;

        /// <summary>
        /// Reads the live rect when one is available; the cached width is used only when no
        /// RectTransform was found in Awake.
        /// </summary>
        public float Width
        {
            get
            {
                if (targetRect != null)
                {
                    return targetRect.rect.width;
                }
                else
                {
                    return width;
                }
            }
        }

        public float Height
        {
            get
            {
                if (targetRect != null)
                {
                    return targetRect.rect.height;
                }
                else
                {
                    return height;
                }
            }
        }
        private void Awake()
        {
            boxCollider = GetComponent<BoxCollider>();
            targetRect = GetComponent<RectTransform>();
        }

        private void OnEnable()
        {
            if (AutoUpdateBoxColliderSize)
            {
                coroutine = StartCoroutine(UpdateColliderSizeCoroutine());
            }
        }

        public void UpdateBoxColliderSize()
        {
            if (UpdateBoxSize)
            {
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }

                coroutine = StartCoroutine(UpdateColliderSizeCoroutine());
            }
        }

        IEnumerator UpdateColliderSizeCoroutine()
        {
            yield return new WaitForSeconds(1f);

            if (targetRect != null)
            {
                if (targetRect.rect.width != 0)
                {
                    width = targetRect.rect.width;
                }
                if (targetRect.rect.height != 0)
                {
                    height = targetRect.rect.height;
                }
            }

            if (boxCollider != null)
            {
                // E.g. a 20 × 300 rect with padding 10 gives a size of (30, 300) with z unchanged.
                boxCollider.size = new Vector3(width + boxColliderXPadding, height, boxCollider.size.z);
            }
        }

        public Vector3 GetBoxSize()
        {
            return boxCollider.size;
        }

        public void SetBoxSize(Vector3 newSize)
        {
            if (UpdateBoxSize)
            {
                // Stopping the pending resize keeps it from replacing the size set here when its
                // one-second wait ends.
                if (coroutine != null)
                {
                    StopCoroutine(coroutine);
                }

                boxCollider.size = newSize;
            }
        }
    }
}
