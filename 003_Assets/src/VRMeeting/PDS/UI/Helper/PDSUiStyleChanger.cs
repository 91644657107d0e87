using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace VRMeeting.PDS.UI.Helper
{
    /// <summary>
    /// Switches the colors of a set of ui graphics and renderers between named color groups
    /// (e.g. the published and private looks of a window's buttons).
    /// </summary>
    public class PDSUiStyleChanger : MonoBehaviour
    {
        [Serializable]
        public class ColorGroup
        {
            public string groupName;
            public Color color = Color.white;
        }

        [SerializeField]
        private List<ColorGroup> colorGroups = new List<ColorGroup>();
        [SerializeField]
        private List<Graphic> targetGraphics = new List<Graphic>();
        [SerializeField]
        private List<Renderer> targetRenderers = new List<Renderer>();

        public string CurrentColorGroup { get; private set; }

        public void SwitchColorGroup(string inGroupName)
        {
            // The match is exact and case-sensitive, and the first group with that name wins.
            ColorGroup group = colorGroups.Find(g => null != g && g.groupName == inGroupName);
            if (null == group)
            {
                Debug.LogError("[PDSUiStyleChanger][SwitchColorGroup] No color group : " + inGroupName + " on " + gameObject.name);
                return;
            }

            // Only set after a match, so an unknown name leaves both the colors and
            // CurrentColorGroup unchanged.
            CurrentColorGroup = inGroupName;

            for (int i = 0; i < targetGraphics.Count; ++i)
            {
                if (null != targetGraphics[i])
                {
                    targetGraphics[i].color = group.color;
                }
            }

            for (int i = 0; i < targetRenderers.Count; ++i)
            {
                // Renderer.material gives this renderer its own material instance, so the shared
                // material asset is not recolored.
                if (null != targetRenderers[i] && null != targetRenderers[i].material)
                {
                    targetRenderers[i].material.color = group.color;
                }
            }
        }
    }
}
