using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// New lobby landing view; the upsell panel opens and closes with the upsell button.
    /// </summary>
    public class NewLobbyLandingView : MenuView
    {
        [SerializeField] private GameObject upsellPanel = null;

        /// <param name="currentBtnStatus">The button's state when clicked: true when the panel is shown (so it closes).</param>
        public void OnReceiveUpsellBtnClicked(bool currentBtnStatus)
        {
            // The panel only changes when its shown state matches the reported status. A click
            // that disagrees with what is on screen does nothing. Example: status true with the
            // panel shown hides it.
            if (upsellPanel != null && upsellPanel.activeSelf == currentBtnStatus)
            {
                upsellPanel.SetActive(!currentBtnStatus);
            }
        }
    }
}
