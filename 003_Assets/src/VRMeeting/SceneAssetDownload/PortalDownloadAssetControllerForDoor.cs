/*
 * A portal download controller whose scene key comes from SetSceneCustom rather than from the
 * portal; until that is called, the key is empty and matching falls back to the UGC id.
 */
using UnityEngine;
using VRMeeting.Altatro.Portal;
using VRMeeting.sceneAssetBundle;

namespace VRMeeting.SceneAssetDownload
{
    public class PortalDownloadAssetControllerForDoor : PortalDownloadAssetController
    {
        private string customScene = "";

        public void SetSceneCustom(string inCustomScene)
        {
            customScene = inCustomScene;
        }

        protected override string GetSceneKey()
        {
            return customScene;
        }
    }
}
