/*
 * Handles one item of a dropdown list on 3D UI. Its collider is enabled only while it overlaps a
 * boundary collider, and the item whose name matches the current selection gets selectedColor as
 * its background. A short press selects its toggle. The parent PDSUGUIDropDownHelper is looked up
 * on enable and, if that fails, retried from Update about once per second until found. A release
 * counts as a click only within 0.2 seconds of the press.
 */
using CommonComponent;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Hand = CommonComponent.Hand;

namespace VRMeeting.SyncUiObj
{
    public class PDSUGUIDropDownItemHelper : MonoBehaviour
    {
        public BoxCollider boundaryCollider;
        public BoxCollider itemCollider;

        /// <summary>
        /// dropItem的toggle選中時發出OnValueChanged事件，會自動通知唯一dropDown Toogle Group改變Toogle選項狀態到此Toogle，並自動關閉整個TMP_DropDown
        /// </summary>
        public Toggle toggle;
        PDSUGUIDropDownHelper dropDown;

        public Image bgImage;
        public Color selectedColor;

        private float downClickTime;
        private float upClickTime;

        private float clickDeltaTime = 0.2f;

        private float nextUpdate = 0.5f;

        private void OnEnable()
        {
            Debug.Log("PDSUGUIDropDownItemHelper::OnEnable");
            dropDown = GetComponentInParent<PDSUGUIDropDownHelper>(true);
            if(dropDown != null)
            {
                Debug.Log("PDSUGUIDropDownItemHelper::OnEnable gameObject.name:" + gameObject.name + ", selectItem:" + dropDown.GetSelectedItem() + " value:" + dropDown.GetSelectedItemString());
                // Matches when the name merely contains the index digits, e.g. index 1 matches
                // both "Item 1: ..." and "Item 10: ...". The retry in Update looks for the fuller
                // "Item 1:" form instead.
                if (gameObject.name.Contains(dropDown.GetSelectedItem().ToString()) && bgImage)
                {
                    bgImage.color = selectedColor;
                }
            }
        }

        private void Update()
        {
            if (boundaryCollider == null || itemCollider == null)
            {
                return;
            }
            // Items scrolled outside the boundary stop receiving ray hits because their collider
            // is switched off.
            if (itemCollider.bounds.Intersects(boundaryCollider.bounds))
            {
                if (itemCollider.enabled == false)
                {
                    itemCollider.enabled = true;
                }
            }
            else
            {
                if (itemCollider.enabled)
                {
                    itemCollider.enabled = false;
                }
            }


            if (dropDown == null)
            {
                if (Time.time >= nextUpdate)
                {
                    // The next retry falls at the following whole second, e.g. a check at 2.3 s
                    // schedules 3.0 s. The starting value of 0.5 allows the first retry after half
                    // a second of play.
                    Debug.Log(Time.time + ">=" + nextUpdate);
                    // Change the next update (current second+1)
                        nextUpdate=Mathf.FloorToInt(Time.time)+1;

                    dropDown = GetComponentInParent<PDSUGUIDropDownHelper>(true);
                    if (dropDown != null)
                    {
                        Debug.Log("PDSUGUIDropDownItemHelper::Update gameObject.name:" + gameObject.name + ", selectItem:" + dropDown.GetSelectedItem() + " value:" + dropDown.GetSelectedItemString());
                        if (gameObject.name.Contains("Item " + dropDown.GetSelectedItem().ToString() + ":") && bgImage)
                        {
                            bgImage.color = selectedColor;
                        }
                    }
                }
            }
        }

        public void OnDropDownItemSelected()
        {
            if (toggle == null)
            {
                return;
            }

            toggle.isOn = true;
        }

        public void OnPressDown()
        {
            downClickTime = Time.time;
        }

        public void OnPressUp()
        {
            upClickTime = Time.time;
            OnDropDownItemDelaySelected();
        }

        public void OnDropDownItemDelaySelected()
        {
            // E.g. a press at 10.00 s and release at 10.15 s gives 0.15 < 0.2 and selects the
            // item, while a release at 10.25 s does nothing.
            float delatTime = Time.time - downClickTime;
            if (delatTime < clickDeltaTime)
            {
                OnDropDownItemSelected();
            }
        }
    }
}
