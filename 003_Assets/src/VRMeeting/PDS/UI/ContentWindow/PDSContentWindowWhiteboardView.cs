/*
 * Drives the whiteboard content window's buttons: pen and option-menu toggles, control-bar and
 * canvas roots, and a save-result icon that hides itself after one second. The blocker works like
 * a reference count keyed by WhiteboardCommand: it goes up when any command activates it and comes
 * down only when no command is left pending. The generic SetBlockerActive override sends all other
 * callers through the single Others slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Whiteboard;

namespace VRMeeting.PDS.UI.ContentWindow
{
    public class PDSContentWindowWhiteboardView : PDSContentWindowBaseMenuView
    {
        [SerializeField] private InteractButton penBtn = null;
        [SerializeField] private InteractButton menuBtn = null;
        [SerializeField] private GameObject boardObj = null;
        public GameObject BoardObj { get { return boardObj; } }

        [SerializeField] private GameObject canvasBtnRoot = null;

        [SerializeField] private GameObject savedRoot = null;
        [SerializeField] private GameObject savedSuccObj = null;
        [SerializeField] private GameObject savedFailObj = null;

        [SerializeField] private GameObject controlBarObj = null;
        [SerializeField] private GameObject controlBarBtnRoot = null;

        /// <summary>
        /// Commands that currently hold the blocker up, each listed at most once.
        /// </summary>
        private List<PDSContentWindowWhiteboardController.WhiteboardCommand> waitRequestList = new List<PDSContentWindowWhiteboardController.WhiteboardCommand>();

        /// <summary>
        /// Starts with the save icon hidden and the option-menu button disabled until the pen is
        /// toggled on; the pen button is disabled when WhiteboardDevice.IsFuncEnable is false.
        /// </summary>
        private void Awake()
        {
            if (savedRoot != null && savedRoot.activeSelf)
            {
                savedRoot.SetActive(false);
            }

            if (menuBtn != null)
            {
                menuBtn.SetBtnEnable(false);
            }

            if (!WhiteboardDevice.IsFuncEnable)
            {
                penBtn.SetBtnEnable(false);
            }
        }

        public void SetControlBarRootEnable(bool inEnable)
        {
            if (null != controlBarObj)
            {
                controlBarObj.SetActive(inEnable);
            }

            if (null != controlBarBtnRoot)
            {
                controlBarBtnRoot.SetActive(inEnable);
            }
        }

        public void SetCanvasBtnRootEnable(bool inEnable)
        {
            if (null != canvasBtnRoot)
            {
                canvasBtnRoot.SetActive(inEnable);
            }
        }

        /// <summary>
        /// Shows exactly one of the success and fail objects, changing each only when its state
        /// differs. Each call starts its own one-second hide coroutine.
        /// </summary>
        public void SetSavedResult(bool isSucc)
        {
            if (null != savedRoot && !savedRoot.activeSelf)
            {
                savedRoot.SetActive(true);
            }

            if (null != savedSuccObj && savedSuccObj.activeSelf != isSucc)
            {
                savedSuccObj.SetActive(isSucc);
            }

            if (null != savedFailObj && savedFailObj.activeSelf == isSucc)
            {
                savedFailObj.SetActive(!isSucc);
            }

            StartCoroutine(autoHideSaveIconCoroutine());
        }

        private IEnumerator autoHideSaveIconCoroutine()
        {
            yield return new WaitForSeconds(1f);

            if (null != savedRoot && savedRoot.activeSelf)
            {
                savedRoot.SetActive(false);
            }
        }

        /// <summary>
        /// inWithLoadingCircle is ignored, and the base blocker is always driven with the loading
        /// circle on.
        /// </summary>
        public override void SetBlockerActive(bool inActive, bool inWithLoadingCircle = true)
        {
            SetBlockerActive(PDSContentWindowWhiteboardController.WhiteboardCommand.Others, inActive);
        }

        /// <summary>
        /// The option-menu button is usable only while the pen is pressed.
        /// </summary>
        public void TogglePenToolButton(bool isToggleOn)
        {
            penBtn.ForceBtnStateToPressed(isToggleOn);

            if (menuBtn != null)
            {
                menuBtn.SetBtnEnable(isToggleOn);
            }
        }

        public void ToggleOptionMenuButton(bool isToggleOn)
        {
            if (menuBtn != null)
            {
                menuBtn.ForceBtnStateToPressed(isToggleOn);
            }
        }

        /// <summary>
        /// Example: activating Others, then another command, leaves two pending; deactivating one
        /// keeps the blocker; deactivating Others empties the list and lowers it. Deactivating a
        /// command that is not pending still lowers the blocker if the list is empty.
        /// </summary>
        public void SetBlockerActive(PDSContentWindowWhiteboardController.WhiteboardCommand command, bool isActive)
        {
            Debug.Log($"[PDSContentWindowWhiteboardView::SetBlockerActive] WhiteboardCommand: {command} isActive: {isActive}");
            if (isActive)
            {
                if (!waitRequestList.Contains(command))
                {
                    waitRequestList.Add(command);
                }
                base.SetBlockerActive(true, true);
            }
            else
            {
                if (waitRequestList.Contains(command))
                {
                    waitRequestList.Remove(command);
                }

                if (waitRequestList.Count <= 0)
                {
                    base.SetBlockerActive(false, true);
                }
            }
        }
    }
}
