/*
 * Base menu component that shows and hides its GameObject, passing the completion callback to a
 * MenuView when one exists. Awake looks up that view, then calls CreateMenuModel and then
 * SetMenuView, which subclasses override to build their own state.
 */
using System;

namespace VRMeeting.Menu
{
    public class MenuController : UnityEngine.MonoBehaviour
    {
        #region EditorProperty
        //----------------------------------------------
        #endregion

        #region EditorField
        //----------------------------------------------
        #endregion

        #region PrivateField
        private MenuModel model;
        private MenuView view;
        #endregion

        #region PublicMethod
        //----------------------------------------------
        public virtual void Open(Action openCompleteCallback = null)
        {
            // The object is activated before ShowMenu runs, so the view always starts from an
            // active hierarchy.
            gameObject.SetActive(true);
            if (view != null)
            {
                view.ShowMenu(openCompleteCallback);
            }
            else
            {
                openCompleteCallback?.Invoke();
            }
        }

        public virtual void Close(Action closeCompleteCallback = null)
        {
            if (view != null)
            {
                // Only the branch with no view deactivates the GameObject here; with a view,
                // closing and the callback go entirely through HideMenu.
                view.HideMenu(closeCompleteCallback);
            }
            else
            {
                gameObject.SetActive(false);
                closeCompleteCallback?.Invoke();
            }
        }
        #endregion

        #region PrivateMethod
        //----------------------------------------------
        protected virtual void Awake()
        {
            if (view == null)
            {
                // Passing true also finds a view under inactive children, and a view that is
                // already set is kept.
                view = GetComponentInChildren<MenuView>(true);
            }
            CreateMenuModel();
            SetMenuView(view);
        }

        protected virtual void CreateMenuModel()
        {

        }

        protected virtual void SetMenuView(MenuView view)
        {

        }
        #endregion
    }
}
