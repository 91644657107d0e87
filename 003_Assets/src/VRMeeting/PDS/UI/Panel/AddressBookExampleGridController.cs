using UnityEngine;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Grid of the address book's example tab.
    /// </summary>
    public class AddressBookExampleGridController : MonoBehaviour
    {
        [SerializeField]
        private GameObject exampleGridRoot;

        public void EnableExampleGrid()
        {
            Debug.Log("[AddressBookExampleGridController][EnableExampleGrid]");
            SetGridActive(true);
        }

        public void DisableExampleGrid()
        {
            SetGridActive(false);
        }

        private void SetGridActive(bool inActive)
        {
            // When no root is assigned, this component's own object is shown or hidden.
            GameObject root = (null != exampleGridRoot) ? exampleGridRoot : gameObject;
            // SetActive is only called when the state actually changes.
            if (root.activeSelf != inActive)
            {
                root.SetActive(inActive);
            }
        }
    }
}
