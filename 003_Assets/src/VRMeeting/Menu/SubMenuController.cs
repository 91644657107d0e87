namespace VRMeeting.Menu
{
    /// <summary>
    /// A menu that lives inside another menu (a tab or layer of it): the owner calls Init when the sub menu becomes
    /// the shown one and UnInit when it is left.
    /// </summary>
    public class SubMenuController : MenuController
    {
        private bool isInitialized = false;

        /// <summary> Called when the sub menu is destroyed. </summary>
        public System.Action OnDestroyCallback;

        /// <summary> The hand whose controller opened the sub menu. </summary>
        public CommonComponent.Hand Hand { get; set; } = CommonComponent.Hand.RIGHT;

        public bool IsInitialized
        {
            get { return isInitialized; }
        }

        public virtual void Init()
        {
            isInitialized = true;
        }

        public virtual void UnInit()
        {
            isInitialized = false;
        }

        /// <summary>
        /// UnInit runs only if the sub menu is still initialized, so overrides are not run twice
        /// when the owner already left it. The destroy callback fires in every case.
        /// </summary>
        protected virtual void OnDestroy()
        {
            if (isInitialized)
            {
                UnInit();
            }
            OnDestroyCallback?.Invoke();
        }
    }
}
