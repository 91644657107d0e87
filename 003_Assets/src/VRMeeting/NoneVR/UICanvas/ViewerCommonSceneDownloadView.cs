using UnityEngine;
using VRMeeting.Events.ViewerMode;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    /// <summary>
    /// View of the viewer mode scene download: where the progress ui is placed for each screen orientation.
    /// </summary>
    public class ViewerCommonSceneDownloadView : MenuView
    {
        [SerializeField]
        private Transform defaultSpawnRoot = null;

        [SerializeField]
        private Transform portraitSpawnRoot = null;

        [SerializeField]
        private Transform landscapeSpawnRoot = null;

        /// <summary> The root for the given orientation; the default root when that one isn't set (or Unknown). </summary>
        public Transform GetUiSpawnRoot(ViewerModeUiOrientation orientation)
        {
            // Portrait picks the portrait root, any other known orientation picks the landscape
            // root, and Unknown leaves it null so it goes straight to the fallback.
            Transform root = null;
            if (orientation == ViewerModeUiOrientation.Portrait)
            {
                root = portraitSpawnRoot;
            }
            else if (orientation != ViewerModeUiOrientation.Unknown)
            {
                root = landscapeSpawnRoot;
            }
            // Fallback when the chosen root is unassigned: the default root first, then this
            // view's own transform. The result is never null.
            if (root == null)
            {
                root = defaultSpawnRoot != null ? defaultSpawnRoot : transform;
            }
            return root;
        }
    }
}
