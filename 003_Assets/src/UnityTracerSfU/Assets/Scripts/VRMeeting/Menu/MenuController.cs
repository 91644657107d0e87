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

        #region PrivateMethod
        //----------------------------------------------
        protected virtual void CreateMenuModel()
        {

        }

        protected virtual void SetMenuView(MenuView view)
        {

        }
        #endregion
    }
}
