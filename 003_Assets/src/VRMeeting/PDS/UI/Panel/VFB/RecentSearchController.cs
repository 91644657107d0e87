/*
 * Loads up to ten recent search keywords from PlayerPrefs when enabled and builds one list item
 * per keyword, adding one item each frame from a coroutine. The static insert method and the
 * item-press handler both reorder the stored list so the newest keyword is at index 0. Pressing an
 * item reports its keyword through recentSearchSelectedCallback. Disabling destroys the built
 * items and clears the in-memory list, so each enable rebuilds the list from PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.SyncUiObj;


namespace VRMeeting.PDS.UI.Panel.VFB
{
    /// <summary>
    ///  Class to handle recent search
    /// </summary>
    public class RecentSearchController : MonoBehaviour
    {
        [SerializeField]
        private RecentSearchView recentSearchView = null;

        [SerializeField]
        private PDSUGUIScrollBarBoxColliderSizeHelper recentSearchScrollBarBoxColliderSizeHelper;

        public System.Action<string> recentSearchSelectedCallback;

        public const string RECENT_SEARCH_OWNER = "VFB_Chat_RecentSearch_Owner";

        public const int MAX_RECENT_SEARCH = 10;
        /// <summary>
        /// Keys are this prefix plus an index from 0 to 9, for example "VFB_Chat_RecentSearch_3",
        /// and index 0 holds the newest keyword.
        /// </summary>
        public const string RECENT_SEARCH_KEY = "VFB_Chat_RecentSearch_";

        /// <summary>
        /// In-memory copy of the stored keywords, filled in OnEnable and emptied in OnDisable.
        /// </summary>
        List<string> recentSearch = new List<string>();
        List<RecentSearchItemController> recentSearchItemControllerList = new List<RecentSearchItemController>();

        /// <summary>
        /// Kept so that OnDisable can stop a list build that is still running.
        /// </summary>
        IEnumerator generateRecentSearchCoroutine = null;

        /// <summary>
        /// Indices with no stored key are skipped, so the list holds only the keys that exist, in
        /// index order.
        /// </summary>
        private void OnEnable()
        {
            // get recent search from playerprefs
            for (int i = 0; i < MAX_RECENT_SEARCH; i++)
            {
                string key = RECENT_SEARCH_KEY + i.ToString();
                if (PlayerPrefs.HasKey(key))
                {
                    recentSearch.Add(PlayerPrefs.GetString(key));
                }
            }


            GenerateRecentSearchList();

        }

        /// <summary>
        /// Static, so it works without an enabled instance. It reads the stored keywords, moves the
        /// keyword to the front and writes the list back.
        /// </summary>
        public static void InsertKeywordToRecentSearch(string keyword)
        {
            List<string> _recentSearch = new List<string>();
            // get recent search from playerprefs
            for (int i = 0; i < MAX_RECENT_SEARCH; i++)
            {
                string key = RECENT_SEARCH_KEY + i.ToString();
                if (PlayerPrefs.HasKey(key))
                {
                    _recentSearch.Add(PlayerPrefs.GetString(key));
                }
            }

            // The match ignores case. If "Sales" is stored and "sales" is inserted, the old entry
            // is removed, so the keyword moves to the front instead of being listed twice.
            _recentSearch.RemoveAll(k => string.Equals(k, keyword, System.StringComparison.OrdinalIgnoreCase));

            _recentSearch.Insert(0, keyword);

            // At most ten keywords are read and one is added, so removing one entry is enough.
            // With ten stored and a new keyword, the count becomes 11 and the entry at index 10 is
            // dropped.
            if (_recentSearch.Count > MAX_RECENT_SEARCH)
            {
                _recentSearch.RemoveAt(_recentSearch.Count - 1);
            }

            // For example, stored [a,b,c] plus "d" becomes [d,a,b,c], which is written to keys 0
            // through 3.
            for (int i = 0; i < _recentSearch.Count; i++)
            {
                PlayerPrefs.SetString(RECENT_SEARCH_KEY + i.ToString(), _recentSearch[i]);
            }
        }


        void GenerateRecentSearchList()
        {
            // With no keywords, no coroutine starts and generateRecentSearchCoroutine stays null.
            if (recentSearch.Count <= 0)
            {
                Debug.Log("[RecentSearchController][GenerateRecentSearchList] recentSearch is empty");
                return;
            }

            Debug.Log("[RecentSearchController][GenerateRecentSearchList] recentSearch.Count: " + recentSearch.Count);
            generateRecentSearchCoroutine = DoGenerateRecentSearchCoroutine(recentSearch);
            StartCoroutine(generateRecentSearchCoroutine);
        }


        IEnumerator DoGenerateRecentSearchCoroutine(List<string> keywords)
        {
            for (int i = 0; i < keywords.Count; i++)
            {
                // Yielding before each item adds the items one per frame rather than all in one
                // frame.
                yield return null;

                var obj = recentSearchView.AddRecentSearchItem();
                if (obj != null)
                {
                    obj.name = keywords[i];

                    RecentSearchItemController recentSearchItemController = obj.GetComponent<RecentSearchItemController>();
                    if (recentSearchItemController != null)
                    {
                        recentSearchItemController.SetSearchText(keywords[i]);
                        // A press on the item calls back into RecentSearchItemPressed with that
                        // item's keyword.
                        recentSearchItemController.selectedCallback = this.RecentSearchItemPressed;

                        recentSearchItemControllerList.Add(recentSearchItemController);
                    }
                    else
                    {
                        Debug.LogError("[RecentSearchController][DoGenerateRecentSearchCoroutine] recentSearchItemController is null");
                    }
                }
                else
                {
                    Debug.LogError("[RecentSearchController][DoGenerateRecentSearchCoroutine] obj is null");
                }
            }

            // The collider is resized only once, after all items exist, and only if the helper is
            // active in the hierarchy.
            if (recentSearchScrollBarBoxColliderSizeHelper != null && recentSearchScrollBarBoxColliderSizeHelper.gameObject.activeInHierarchy)
            {
                recentSearchScrollBarBoxColliderSizeHelper.UpdateBoxColliderSize();
            }
        }

        void RecentSearchItemPressed(string keyword)
        {
            Debug.Log("[RecentSearchController][RecentSearchItemPressed] keyword: " + keyword);
            
            for(int i = 0; i < recentSearch.Count; i++)
            {
                // This match is exact and case-sensitive. A hit moves the keyword to index 0 and
                // rewrites every stored key. The items on screen keep their order until the list
                // is rebuilt on the next enable.
                if (recentSearch[i] == keyword)
                {
                    recentSearch.RemoveAt(i);
                    recentSearch.Insert(0, keyword);
                    for (int j = 0; j < recentSearch.Count; j++)
                    {
                        PlayerPrefs.SetString(RECENT_SEARCH_KEY + j.ToString(), recentSearch[j]);
                    }
                    break;
                }    
            }

            // The callback runs even when the keyword was not found in the list.
            if(recentSearchSelectedCallback != null)
            {
                recentSearchSelectedCallback(keyword);
            }
        }


        void OnDisable()
        {
            // Destroying the items and clearing both lists here means the next OnEnable rebuilds
            // the list without duplicates.
            foreach(var item in recentSearchItemControllerList)
            {
                GameObject.Destroy(item.gameObject);
            }
            recentSearchItemControllerList.Clear();
            recentSearch.Clear();
            
            // This stops a build that has not finished. Otherwise it would keep adding items after
            // the list was cleared.
            if(generateRecentSearchCoroutine != null)
            {
                StopCoroutine(generateRecentSearchCoroutine);
                generateRecentSearchCoroutine = null;
            }
        }

    }
}
