using System;
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.SyncMenu
{
    /// <summary>
    /// The central function icons of the sync menu; shows the icons that the strategy allows where the user is.
    /// </summary>
    public class PDSSyncMenuIconsView : MonoBehaviour
    {
        [Serializable]
        public class IconEntry
        {
            public IconTypeSO.IconType iconType;
            public GameObject iconObject;
        }

        [SerializeField]
        private List<IconEntry> icons = new List<IconEntry>();

        /// <summary>
        /// All five entry points do the same thing. The icons shown depend on the strategy's
        /// current location, not on which method is called.
        /// </summary>
        public void ShowMyARPersonal(PDSSyncMenuIconsStrategy strategy)
        {
            ShowIcons(strategy);
        }

        public void ShowMyPersonalOfficeEyra(PDSSyncMenuIconsStrategy strategy)
        {
            ShowIcons(strategy);
        }

        public void ShowMyPersonalOfficeNonEyra(PDSSyncMenuIconsStrategy strategy)
        {
            ShowIcons(strategy);
        }

        public void ShowOtherPersonalOffice(PDSSyncMenuIconsStrategy strategy)
        {
            ShowIcons(strategy);
        }

        public void ShowSyncMeeting(PDSSyncMenuIconsStrategy strategy)
        {
            ShowIcons(strategy);
        }

        /// <summary>
        /// A null strategy leaves every icon as it was. Entries without an object are skipped.
        /// Every other icon is set active or inactive, so an icon hidden earlier shows again once
        /// allowed.
        /// </summary>
        private void ShowIcons(PDSSyncMenuIconsStrategy strategy)
        {
            if (null == strategy)
            {
                return;
            }

            for (int i = 0; i < icons.Count; ++i)
            {
                if (null != icons[i] && null != icons[i].iconObject)
                {
                    icons[i].iconObject.SetActive(strategy.isNeedShow(icons[i].iconType));
                }
            }
        }
    }
}
