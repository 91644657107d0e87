/*
 * Wraps a TMP_Dropdown so that a VR InteractButton can open and close it, keeping the button's
 * pressed look matched to whether the list is expanded. Callers fill and clear options, read the
 * selection as an index or as text, and can request a layout rebuild under
 * refreshTargetRectTransform once the frame finishes. Most members fall back to a default when
 * dropDown is unassigned. HideDropDown and SetValueWithoutNotify require dropDown, and every path
 * that touches effectButton requires that field too.
 */
using CommonComponent;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.SyncUiObj
{
    public class PDSUGUIDropDownHelper : MonoBehaviour
    {
        public RectTransform refreshTargetRectTransform = null;

        public TMP_Dropdown dropDown;
        public VRMeeting.Menu.InteractionMenu.InteractButton effectButton;

        public bool IsExpanded()
        {
            if (dropDown != null)
            {
                return dropDown.IsExpanded;
            }

            return false;
        }


        public void OnDropDownPressed()
        {
            if (dropDown == null)
            {
                return;
            }

            // Acts as a toggle: an open list is hidden and the button released, while a closed
            // list first gets the button shown as pressed and then opens.
            if (dropDown.IsExpanded)
            {
                dropDown.Hide();

                effectButton.ForceBtnStateToPressed(false);
            }
            else
            {
                effectButton.ForceBtnStateToPressed(true);

                dropDown.Show();
            }
        }

        /// <summary>
        /// Picking an option closes the list, so only the button's pressed look needs clearing; the
        /// index is not used.
        /// </summary>
        public void OnDropDownValueChanged(int index)
        {
            effectButton.ForceBtnStateToPressed(false);
        }

        /// <summary>
        /// 代表是選項選擇被改變了
        /// </summary>
        /// <param name="index"></param>
        public void SetValueWithoutNotify(int index)
        {
            dropDown.SetValueWithoutNotify(index);
        }


        public void HideDropDown()
        {
            dropDown.Hide();
            effectButton.ForceBtnStateToPressed(false);
        }

        public void AddOptions(List<string> options)
        {
            if (dropDown != null)
            {
                dropDown.AddOptions(options);
            }
        }

        public void ClearOptions()
        {
            if (dropDown != null)
            {
                dropDown.ClearOptions();
            }
        }

        public int GetSelectedItem()
        {
            if (dropDown == null)
            {
                // -1 marks a missing dropdown and is never a valid option index.
                return -1;
            }
            return dropDown.value;
        }

        public string GetSelectedItemString()
        {
            if (dropDown == null)
            {
                return string.Empty;
            }
            // Requires at least one option, since value is used directly as an index into options.
            return dropDown.options[dropDown.value].text;
        }


        public void RefreshUI()
        {
            if (refreshTargetRectTransform != null)
            {
                Debug.Log("[PDSUGUIDropDownHelper][RefreshUI]");

                base.StartCoroutine(TestEnumerator());
            }
        }

        IEnumerator TestEnumerator()
        {
            // Waits until the frame has rendered so the rebuild sees sizes set during this frame.
            // Child layout groups, inactive ones included, are rebuilt first, then the target's
            // own group.
            yield return new WaitForEndOfFrame();

            // get LayoutGroup 
            UnityEngine.UI.LayoutGroup[] allLayoutGroup = refreshTargetRectTransform.GetComponentsInChildren<UnityEngine.UI.LayoutGroup>(true);
            if (allLayoutGroup != null)
            {
                foreach (UnityEngine.UI.LayoutGroup _layout in allLayoutGroup)
                {
                    UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(_layout.GetComponent<RectTransform>());
                }
            }

            UnityEngine.UI.LayoutGroup ownLayoutGroup = refreshTargetRectTransform.GetComponent<UnityEngine.UI.LayoutGroup>();
            if (ownLayoutGroup != null)
            {
                UnityEngine.UI.LayoutRebuilder.ForceRebuildLayoutImmediate(ownLayoutGroup.GetComponent<RectTransform>());
            }
        }
    }
}
