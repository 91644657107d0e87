/*
 * Presentation side of one selectable row: setters for the picture and label that skip missing
 * references or a null texture, and a pair of methods that keep the toggle state and the selected
 * icon in step.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
#pragma warning disable 618

namespace VRMeeting.Altatro.VFB.UI {
    public class VfbSingleSelectItemView : MonoBehaviour
    {
        [SerializeField] 
        RawImage img;
        [SerializeField]
        TextMeshProUGUI displayName;
        [SerializeField]
        Toggle toggle;
        [SerializeField]
        GameObject selectedIcon;

        public void SetImg(Texture inTex)
        {
            if (null != this.img && null != inTex)
            {
                this.img.texture = inTex;
            }
        }

        public void SetDisplayName(string inStr)
        {
            if (null != this.displayName)
            {
                this.displayName.text = inStr;
            }
        }
        
        /// <summary>
        /// Unlike the setters above, these assume toggle and selectedIcon are assigned.
        /// </summary>
        public void SetToggleOn()
        {
            this.toggle.isOn = true;
            this.selectedIcon.gameObject.SetActive(true);
        }

        public void SetToggleOff()
        {
            this.toggle.isOn = false;
            this.selectedIcon.gameObject.SetActive(false);
        }
	
	
    }
}
