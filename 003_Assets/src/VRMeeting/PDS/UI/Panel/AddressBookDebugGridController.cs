using UnityEngine;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Grid of the address book's debug tab.
    /// </summary>
    public class AddressBookDebugGridController : MonoBehaviour
    {
        [SerializeField]
        private GameObject debugGridRoot;

        public void EnableDebugGrid()
        {
            Debug.Log("[AddressBookDebugGridController][EnableDebugGrid]");
            SetGridActive(true);
        }

        public void DisableDebugGrid()
        {
            SetGridActive(false);
        }

        /// <summary>
        /// Falls back to this component's own GameObject when no root is assigned. It only calls
        /// SetActive when the state actually changes.
        /// </summary>
        private void SetGridActive(bool inActive)
        {
            GameObject root = (null != debugGridRoot) ? debugGridRoot : gameObject;
            if (root.activeSelf != inActive)
            {
                root.SetActive(inActive);
            }
        }
    }
}
