/*
 * Opens the settings menu at a fixed spawn point and picks the account-creation page when no user
 * is logged in. It also reports menu focus on enable and loss of focus on disable.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting.Menu;

public class SettingButtonController : MonoBehaviour
{
    [SerializeField] private Transform SendLogMenuSpawnPostion;

    public void OnSettingBtnClicked()
    {
        bool newUser = true;
        // If SocialManager is missing, the user counts as a new guest.
        if (SocialManager.instance != null)
        {
            newUser = !(SocialManager.instance.HasLoggedUser());
        }

        PDSSettingsMenuHelper.OpenSettingsMenu(
            newUser ? PDSSettingsMenuHelper.SettingsPage.CreateUserAccount : PDSSettingsMenuHelper.SettingsPage.GeneralSettings,
            LaunchSettingsMenuMethod.Manually,
            PDSGlobalSettingsMenuController.SpawnPosType.FixedPos,
            spawnTrans: SendLogMenuSpawnPostion,
            isGuest: newUser);
    }

    private void OnEnable()
    {
        // The class name is the focus key, so every instance shares the same key.
        EventBus.TriggerEvent(new VRMeeting.Events.UI.MenuFocusEvent(nameof(SettingButtonController)));
    }

    private void OnDisable()
    {
        EventBus.TriggerEvent(new VRMeeting.Events.UI.MenuLeaveFocusEvent(nameof(SettingButtonController)));
    }
}
