using System.Collections.Generic;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Menu
{
    // Moves a panel by an offset while the in-room keyboard is shown, so the keyboard does not cover it,
    // and moves it back when the keyboard is hidden. Disabled in non VR mode, where there is no 3D keyboard.
    public class MultiKeyboardTransHandler : MonoBehaviour
    {
        [SerializeField] private Transform target;
        [SerializeField] private Vector3 localOffsetWhenKeyboardShown = new Vector3(0f, 0.15f, 0f);

        /// <summary>
        /// Holds all enabled handlers so Reset can reach every one. OnEnable avoids adding
        /// duplicates, and OnDisable removes the handler.
        /// </summary>
        private static readonly List<MultiKeyboardTransHandler> handlers = new List<MultiKeyboardTransHandler>();

        private Vector3 originalLocalPosition;
        private bool isMoved = false;

        // Puts every moved panel back, e.g. before another panel opens the keyboard.
        public static void Reset()
        {
            for (int i = 0; i < handlers.Count; i++)
            {
                // Unity's null check also skips handlers whose object was destroyed but is still
                // in the list.
                if (handlers[i] != null)
                {
                    handlers[i].MoveBack();
                }
            }
        }

        private Transform Target
        {
            // Falls back to this object's own transform when no target is assigned.
            get { return target != null ? target : transform; }
        }

        private void OnEnable()
        {
            if (!handlers.Contains(this))
            {
                handlers.Add(this);
            }
        }

        private void OnDisable()
        {
            // The panel is restored before it leaves the list, so a disabled panel is never left
            // at its shifted position.
            MoveBack();
            handlers.Remove(this);
        }

        private void Update()
        {
            MultiLanguageKeyboardManager tempKeyboardManager = ManagerComponent<MultiLanguageKeyboardManager>.Instance;
            bool tempKeyboardShown = tempKeyboardManager != null && tempKeyboardManager.IsCurrentKeyboardVisible();
            if (tempKeyboardShown && !isMoved)
            {
                // The position is captured when the keyboard appears. Any move made while the
                // keyboard is shown is overwritten by MoveBack.
                originalLocalPosition = Target.localPosition;
                Target.localPosition = originalLocalPosition + localOffsetWhenKeyboardShown;
                isMoved = true;
            }
            else if (!tempKeyboardShown && isMoved)
            {
                MoveBack();
            }
        }

        private void MoveBack()
        {
            if (isMoved)
            {
                Target.localPosition = originalLocalPosition;
                isMoved = false;
            }
        }
    }
}
