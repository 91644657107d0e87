using UnityEngine;

namespace VRMeeting.PDS.UI.Panel
{
    /// <summary>
    /// Carries no state or logic; both Unity callbacks have empty bodies.
    /// </summary>
    public class PDSPanelFileBrowserSourceSlot : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {

        }
    }
}
