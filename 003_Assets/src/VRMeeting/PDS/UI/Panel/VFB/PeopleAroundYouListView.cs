/*
 * Owns the Inspector objects of the people-around-you section: it spawns item instances from a
 * prefab under the list root and updates the count label and the empty-state icon. The controller
 * wires up and tracks the items it returns.
 */
using FriendGraph;
using FriendGraph.Business;
using SmartLocalization;
using TMPro;
using UnityEngine;

namespace VRMeeting.PDS.UI.Panel.VFB
{
    public class
        PeopleAroundYouListView : MonoBehaviour
    {
        [SerializeField] private GameObject peopleAroundYouUiRoot;
        [SerializeField] private TextMeshProUGUI peopleAroundYouText;
        [SerializeField] private GameObject peopleAroundYouListRoot;
        [SerializeField] private GameObject userContactItemPrefab;
        [SerializeField] private GameObject noPeopleAroundYouIcon;

        public void EnablePeopleAroundYouUi(bool show)
        {
            SetGameObjectActive(peopleAroundYouUiRoot, show);
        }

        /// <summary>
        /// Fills the localized count format with count and shows the empty-state icon only for zero
        /// or less; neither changes while peopleAroundYouText is unassigned.
        /// </summary>
        public void RefreshPeopleAroundYouCount(int count)
        {
            if (null != peopleAroundYouText)
            {
                peopleAroundYouText.text = string.Format(LanguageManager.Instance.GetTextValue("STRING_AddressBook_PeopleAroundYou_Title"), count);
                SetGameObjectActive(noPeopleAroundYouIcon, count <= 0);
            }
        }

        /// <summary>
        /// Returns null if the prefab, list root or user is missing. The item is created blank as
        /// the last child of the list root, and the controller passes the user to it afterwards
        /// through SetUser.
        /// </summary>
        public GameObject AddPeopleAroundYouItem(IUser user)
        {
            if (null == userContactItemPrefab || null == peopleAroundYouListRoot || null == user)
            {
                return null;
            }
            GameObject itemObj = GameObject.Instantiate(userContactItemPrefab, peopleAroundYouListRoot.transform);
            SetGameObjectActive(itemObj, true);
            return itemObj;
        }

        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
