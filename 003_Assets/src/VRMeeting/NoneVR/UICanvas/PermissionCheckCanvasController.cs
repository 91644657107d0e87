/*
 * Controller for the permission-check canvas. It keeps a typed view reference and forwards the
 * close-app button to OnCloseAppCallback, doing nothing when no callback is assigned.
 */
using UnityEngine;
using VRMeeting.Menu;
using System;

namespace VRMeeting.NoneVR.UICanvas
{
    public class PermissionCheckCanvasController : MenuController
    {
        private PermissionCheckCanvasView permissionCheckView;
        public Action OnCloseAppCallback { get; set; }

        protected override void SetMenuView(MenuView view)
        {
            permissionCheckView = view as PermissionCheckCanvasView;
        }
        protected override void CreateMenuModel()
        {
        }
        public void OnCloseAppButtonClick()
        {
            OnCloseAppCallback?.Invoke();
        }
    }
}
