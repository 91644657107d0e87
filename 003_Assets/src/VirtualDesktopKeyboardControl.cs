/*
 * Runs the in-room keyboard for a virtual desktop window. A button click resets the keyboard
 * translation handler, marks input as not private, opens or reopens the keyboard with OnKeyPress
 * as its key handler, and asks the menu controller for focus. On the first successful open it
 * registers a focus callback, so losing desktop focus closes the keyboard. When remote desktop use
 * is switched on, key presses are forwarded to the remote desktop manager, either as typed strings
 * or as named key clicks. Destroying this component or disabling its button closes the keyboard.
 */
using CommonComponent;
using UnityEngine;
using UnityEngine.Events;
using VRMeeting.Menu;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.RemoteDesktop;

public class VirtualDesktopKeyboardControl : MonoBehaviour
{
    [SerializeField] VRMeeting.Menu.InteractionMenu.InteractButton keyboardBtn = null;
    [SerializeField] BaseKeyBoardSpawner keyboardSpawner = null;
    [SerializeField] PDSContentWindowVirtualDesktopMenuController virtualDesktopMenuController = null;

    /// <summary>
    /// Stops OnFocusCallback from being registered again on later opens. It is never reset, so
    /// registration happens at most once per component.
    /// </summary>
    bool isRegisterCallback = false;
    /// <summary>
    /// Set only through SetIsUseRemoteDesktop. While it is false, OnKeyPress ignores every key.
    /// </summary>
    bool isUseRemoteDesktop = false;

    public void SetIsUseRemoteDesktop(bool isUseRemoteDesktop)
    {
        Debug.Log(string.Format("[VirtualDesktopKeyboardControl::SetIsUseRemoteDesktop] {0}", isUseRemoteDesktop));
        this.isUseRemoteDesktop = isUseRemoteDesktop;
    }

    private void Awake()
    {
        // In non-VR mode the keyboard button is hidden from the start.
        if (VRSystem.instance.IsNonVRMode && keyboardBtn != null)
        {
            keyboardBtn.gameObject.SetActive(false);
        }
    }

    private void OnDestroy() { keyboardSpawner.CloseInRoomKeyboard(); }

    public void DisableKeyboardBtn()
    {
        keyboardSpawner.CloseInRoomKeyboard();
        // Closes any open keyboard as well as disabling the button.
        keyboardBtn.SetBtnEnable(false);
    }

    public void OnKeyBoardBtnClicked()
    {
        Debug.Log("[VirtualDesktopKeyboardControl::OnKeyboardBtnClicked]");
        CreatOrOpenKeyboard();
        // Focus is requested after the keyboard has been opened and, on first use, after the focus
        // callback has been registered.
        virtualDesktopMenuController.OnBtnClickToMakeFocus();
    }

    private void CreatOrOpenKeyboard()
    {
        MultiKeyboardTransHandler.Reset();

        MultiLanguageKeyboardManager keyboardManager = ManagerComponent<MultiLanguageKeyboardManager>.Instance;
        // If the manager is missing, nothing opens and the focus callback stays unregistered, so a
        // later click tries again.
        if (keyboardManager == null)
        {
            Debug.Log("[VirtualDesktopKeyboardControl][CreatOrOpenKeyboard] keyboardManager NULL, return");
            return;
        }

        keyboardManager.SetPrivate(false);
        keyboardSpawner.CreateOrReOpenInRoomKeyboard(OnKeyPress, CurrentKeyboardPlace.VirtualDesktop);

        // keyboard disable when desktop is not focus
        if (!isRegisterCallback)
        {
            virtualDesktopMenuController.RegisterSetFocusCallback(OnFocusCallback);
            isRegisterCallback = true;
        }
    }

    private void OnFocusCallback(bool isFocus)
    {
        // Only loss of focus acts here. Regaining focus never reopens the keyboard; the button
        // must be clicked again.
        if (keyboardSpawner.IsKeyboardEnabled() && !isFocus)
        {
            keyboardSpawner.CloseInRoomKeyboard();
        }
    }

    public void ClearInputString()
    {
        MultiLanguageKeyboardManager keyboardManager = ManagerComponent<MultiLanguageKeyboardManager>.Instance;
        if (keyboardManager == null)
        {
            Debug.Log("[VirtualDesktopKeyboardControl][ClearInputString] keyboardManager NULL, return");
            return;
        }

        // The shared input buffer is cleared only while the spawner reports the current keyboard
        // as in use.
        if (keyboardSpawner.IsCurrentKeyboardUsed())
        {
            keyboardManager.ClearInputString();
        }
    }

    // For remote desktop
    private void OnKeyPress(MultiLanguageKeyboardBaseController.KeyType type, string text)
    {
        if (isUseRemoteDesktop)
        {
            RemoteDesktopManager remoteDesktopManager = RemoteDesktopManager.instance;
            if (remoteDesktopManager == null)
            {
                Debug.LogError("[VirtualDesktopKeyboardControl][OnKeyPress] RemoteDesktopManager.instance NULL, return");
                return;
            }

            // OUTPUT carries composed text, which is typed remotely as a whole string. The local
            // buffer is then cleared so the next output does not resend it.
            if (type == MultiLanguageKeyboardBaseController.KeyType.OUTPUT)
            {
                remoteDesktopManager.TypeStringAction(text);
                ClearInputString();
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.DELETE)
            {
                // Each remaining handled type becomes one named key sent with a "click" action.
                // Key types not listed below are dropped.
                remoteDesktopManager.KeyboardAction("backspace", "click");
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.ENTER)
            {
                remoteDesktopManager.KeyboardAction("enter", "click");
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.LEFTARROW)
            {
                remoteDesktopManager.KeyboardAction("left", "click");
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.RIGHTARROW)
            {
                remoteDesktopManager.KeyboardAction("right", "click");
            }
            else if (type == MultiLanguageKeyboardBaseController.KeyType.ESC)
            {
                remoteDesktopManager.KeyboardAction("escape", "click");
            }
        }
    }
}
