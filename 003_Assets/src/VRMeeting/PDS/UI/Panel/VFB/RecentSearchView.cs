/*
 * Creates recent-search items by instantiating a prefab under a list root and makes sure each new
 * item is active.
 */
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel.VFB
{

    public class RecentSearchView : MonoBehaviour
    {
        [SerializeField]
        private GameObject recentSearchListRoot;

        [SerializeField]
        private GameObject recentSearchItemPrefab;


        public GameObject AddRecentSearchItem()
        {
            // The new item is parented under the list root. Activating it makes it visible even if
            // the prefab is stored inactive.
            GameObject obj = GameObject.Instantiate(recentSearchItemPrefab, recentSearchListRoot.transform);

            SetGameObjectActive(obj, true);


            return obj;
        }



        void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
