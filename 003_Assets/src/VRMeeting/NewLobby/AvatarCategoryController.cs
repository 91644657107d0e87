using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// Base of the avatar category menus: a grid of icons made from one prefab, one of them selected.
    /// </summary>
    public class AvatarCategoryController : MenuController
    {
        [SerializeField]
        protected GameObject iconItemPrefab = default;

        [SerializeField]
        protected Transform iconItemRoot = default;

        [SerializeField]
        protected SingleContentRectScrollBarHelper contentRectScrollBarHelper = default;

        /// <summary>
        /// Created empty, so derived classes can add icons without a null check.
        /// </summary>
        protected List<AvatarIconController> avatarIconControllerList = new List<AvatarIconController>();

        /// <summary>
        /// Starts null, meaning no icon is selected yet.
        /// </summary>
        protected AvatarIconController selectedIconController;
    }
}
