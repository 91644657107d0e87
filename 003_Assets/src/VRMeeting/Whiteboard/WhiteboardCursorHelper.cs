/*
 * Shows the pen position as an outline plus an inner cursor, both coloured through their
 * materials' `_Color`. `Awake` records the starting x scales of the two parts as the upper and
 * lower bounds, so the outline can shrink to the inner cursor's size but no further.
 */
using UnityEngine;

namespace VRMeeting.Whiteboard
{
    public class WhiteboardCursorHelper : MonoBehaviour
    {
        [SerializeField]
        private GameObject outlineObj;
        [SerializeField]
        private GameObject cursorObj;

        [SerializeField]
        private float pointMaxScale;
        [SerializeField]
        private float pointMinScale;

        void Awake()
        {
            // Overwrites any serialized values, so the prefab scales define the range.
            pointMaxScale = outlineObj.transform.localScale.x;
            pointMinScale = cursorObj.transform.localScale.x;
        }

        /// <summary>
        /// Sets render queue 3005 and sorting order 5; reading `.material` creates a per-renderer
        /// material instance.
        /// </summary>
        void InitialRender(GameObject obj)
        {
            Renderer rend = obj.GetComponent<Renderer>();
            if (null != rend)
            {
                if (null != rend.material)
                {
                    rend.material.renderQueue = 3005;
                }
                rend.sortingOrder = 5;
            }
            else
            {
                Debug.LogError("Object " + obj.name + " has no render, please check it");
            }
        }

        void SetColor(GameObject obj, Color color)
        {
            Renderer rend = obj.GetComponent<Renderer>();
            if (null != rend)
            {
                if (null != rend.material)
                {
                    rend.material.SetColor("_Color", color);
                }
            }
        }

        /// <summary>
        /// Toggles the whole cursor object, and only when its state differs.
        /// </summary>
        public void SetCursorActive(bool isActive)
        {
            if (gameObject.activeSelf != isActive)
            {
                gameObject.SetActive(isActive);
            }
        }

        public void SetCursorColor(Color color)
        {
            SetColor(outlineObj, color);
            SetColor(cursorObj, color);
        }

        public void SetOutlineScale(float scale)
        {
            // Example: bounds 0.02 and 0.05 with an input of 0.5 gives 0.05 on every axis.
            scale = Mathf.Clamp(scale, pointMinScale, pointMaxScale);
            outlineObj.transform.localScale = new Vector3(scale, scale, scale);
        }

    }
}
