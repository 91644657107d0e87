/*
 * Gives a space signage object a persistent unique ID in the editor only. Each time the component
 * starts or is enabled outside Play mode, it assigns a new ID, renames the GameObject and then
 * disables itself.
 */
using System;
using UnityEngine;

namespace VRMeeting.SpaceSignage
{
    [ExecuteInEditMode]
    public class PeresistentUniqueID : MonoBehaviour
    {
        [SerializeField, HideInInspector]
        private string id = null;
        public string ID
        {
            get { return id; }
        }

        private void Start()
        {
            if (Application.isPlaying)
            {
                return;
            }
            SetID();
            this.enabled = false;
        }

        private void OnEnable()
        {
            if (Application.isPlaying)
            {
                return;
            }
            SetID();
            this.enabled = false;
        }

        private void SetID()
        {
            // The ID is 32 hex digits of a GUID followed by a 17-digit local timestamp down to
            // milliseconds, 49 characters in all.
            id = Guid.NewGuid().ToString("N") + DateTime.Now.ToString("yyyyMMddHHmmssfff");
            gameObject.name = "SpaceSignage_" + id;
        }
    }
}
