/*
 * Turns a press and release on a recent-search item into a selection, but only when the release
 * comes soon after the press. The selection is reported through selectedCallback.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace VRMeeting.PDS.UI.Panel.VFB
{

    public class RecentSearchItemController : MonoBehaviour
    {

        [SerializeField]
        private RecentSearchItemView recentSearchItemView;

        string keyword;

        public System.Action<string> selectedCallback;

        float downClickTime;
        /// <summary>
        /// Time limit in seconds between press and release.
        /// </summary>
        const float clickDeltaTime = 0.2f;

        public void SetSearchText(string keyword)
        {
            recentSearchItemView.SetSearchText(keyword);
            this.keyword = keyword;
        }



        public void OnItemPressedDown()
        {
            downClickTime = Time.time;
        }

        public void OnItemPressedUp()
        {
            // Pressed at 5.00 and released at 5.15 gives 0.15 < 0.2, which selects the item. A
            // release at 5.30 is ignored.
            if ((Time.time - downClickTime) < clickDeltaTime)
            {
                Debug.Log("[RecentSearchItemController][OnKeywordPressed] keyword: " + keyword);
                if (selectedCallback != null)
                {
                    selectedCallback(keyword);
                }
                
            }
        }
    }
}
