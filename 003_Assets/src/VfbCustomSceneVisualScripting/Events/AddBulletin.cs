using UnityEngine;

namespace VfbCustomSceneVisualScripting.Events
{
    // A bulletin board with its tag.
    public class AddBulletin
    {
        public GameObject theGameobject;
        public string bulletinTag;
        /// <summary>
        /// Given to the helper as its uiTransform. The bulletin object itself is a child of
        /// theGameobject.
        /// </summary>
        public Transform bulletinTransform;
    }
}
