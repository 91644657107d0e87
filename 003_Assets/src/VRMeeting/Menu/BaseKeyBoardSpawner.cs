using System;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Opens the shared in-room keyboard for one menu, at this object's spawn point, and tells the menu when it closes.
    /// </summary>
    public class BaseKeyBoardSpawner : MonoBehaviour
    {
        [SerializeField]
        protected Transform keyboardSpawnPoint = null;

        [SerializeField]
        protected Vector3 keyboardLocalScale = Vector3.one;

        [SerializeField]
        protected Vector3 keyboardLocalRotateAngle = Vector3.zero;

        [SerializeField]
        protected bool autoClearInput = true;

        public event EventHandler keyboardClosed;

        private Action onCloseBtnClickedCallback;

        /// <summary>
        /// The instance ID keys this spawner's keyboard in the shared manager. It is unique among
        /// loaded objects.
        /// </summary>
        protected int KeyboardId
        {
            get { return gameObject.GetInstanceID(); }
        }

        public virtual void CreateOrReOpenInRoomKeyboard(Action<MultiLanguageKeyboardBaseController.KeyType, string> onKeyPress = null,
            CurrentKeyboardPlace place = CurrentKeyboardPlace.Room)
        {
            MultiLanguageKeyboardManager keyboardManager = ManagerComponent<MultiLanguageKeyboardManager>.Instance;
            if (null == keyboardManager)
            {
                Debug.LogError("[BaseKeyBoardSpawner][CreateOrReOpenInRoomKeyboard] no keyboard manager");
                return;
            }

            // Falls back to this object's own position when no spawn point is assigned.
            Transform spawnPoint = null != keyboardSpawnPoint ? keyboardSpawnPoint : transform;
            keyboardManager.CreateOrReOpenKeyboard(KeyboardId, spawnPoint.position, keyboardLocalScale, keyboardLocalRotateAngle, place, autoClearInput,
                OnCloseBtnClicked, onKeyPress, null, null, OnKeyboardClosed);
            // The key-press callback is also set on the manager directly, replacing whatever
            // another spawner set.
            keyboardManager.SetKeyPressedCallback(onKeyPress);
        }

        public virtual void CloseInRoomKeyboard()
        {
            MultiLanguageKeyboardManager keyboardManager = ManagerComponent<MultiLanguageKeyboardManager>.Instance;
            if (null != keyboardManager)
            {
                keyboardManager.CloseKeyboard(KeyboardId);
            }
        }

        // Whether the shared keyboard is currently assigned to this spawner.
        public bool IsCurrentKeyboardUsed()
        {
            MultiLanguageKeyboardManager keyboardManager = ManagerComponent<MultiLanguageKeyboardManager>.Instance;
            return null != keyboardManager && keyboardManager.GetCurrentKeyboardID() == KeyboardId;
        }

        // Whether the keyboard of this spawner is open.
        public bool IsKeyboardEnabled()
        {
            MultiLanguageKeyboardManager keyboardManager = ManagerComponent<MultiLanguageKeyboardManager>.Instance;
            // The short-circuit means keyboardManager is only used when IsCurrentKeyboardUsed has
            // already found it non-null.
            return IsCurrentKeyboardUsed() && keyboardManager.IsCurrentKeyboardVisible();
        }

        public void AddOnCloseBtnClickedCallback(Action callback)
        {
            // Removing first means adding the same callback twice still registers it once.
            onCloseBtnClickedCallback -= callback;
            onCloseBtnClickedCallback += callback;
        }

        public void RemoveOnCloseBtnClickedCallback(Action callback)
        {
            onCloseBtnClickedCallback -= callback;
        }

        /// <summary>
        /// Unregisters this id so the manager does not keep a keyboard for a destroyed object.
        /// </summary>
        protected virtual void OnDestroy()
        {
            MultiLanguageKeyboardManager keyboardManager = ManagerComponent<MultiLanguageKeyboardManager>.Instance;
            if (null != keyboardManager)
            {
                keyboardManager.RemoveRegisteredKeyboard(KeyboardId);
            }
        }

        private void OnCloseBtnClicked()
        {
            // The keyboard is closed before the menu's callback runs.
            CloseInRoomKeyboard();
            if (null != onCloseBtnClickedCallback)
            {
                onCloseBtnClickedCallback();
            }
        }

        private void OnKeyboardClosed(object sender, EventArgs args)
        {
            if (null != keyboardClosed)
            {
                keyboardClosed(this, args);
            }
        }
    }
}
