using UnityEngine;
using TMPro;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// The null checks let either serialized field stay unassigned in the prefab without throwing
    /// when the controller updates the view.
    /// </summary>
    public class NewLobbyNameEditorMenuView : MenuView
    {
        [SerializeField] private TMP_Text userNameText = default;
        [SerializeField] private InteractButton checkBtn = default;

        public void SetUserName(string userName)
        {
            if (userNameText != null)
            {
                userNameText.text = userName;
            }
        }

        public void SetCheckBtnEnabled(bool enabled)
        {
            if (checkBtn != null)
            {
                checkBtn.SetBtnEnable(enabled);
            }
        }
    }
}
