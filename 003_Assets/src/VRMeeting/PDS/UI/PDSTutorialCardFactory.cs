/*
 * Picks a tutorial card prefab from the prefab manager by matching the requested card type's name.
 * It instantiates that prefab and returns the card component of type T from the new instance.
 */
using UnityEngine;

namespace VRMeeting.PDS.UI
{
    public class PDSTutorialCardFactory
    {
        private const string PDSInnerContentZoomTutorialTypeName = "PDSInnerContentZoomTutorial";
        private const string PDSGenericStackUiOperationTutorialTypeName = "PDSGenericStackUiOperationTutorial";
        private const string PDSWebBrowserPanelTutorialCardTypeName = "PDSWebBrowserPanelTutorialCard";
        private const string PDSWhiteboardWindowTutorialCardTypeName = "PDSWhiteboardWindowTutorialCard";

        /// <summary>
        /// The type name and each constant are lowercased and compared with Contains, checked in
        /// order so the first match wins. For example, a type named PDSWebBrowserPanelTutorialCard
        /// selects the web browser prefab. No match, or an unassigned prefab, logs an error and
        /// returns null. If the instance has no T component, null is returned and the instance
        /// stays in the scene.
        /// </summary>
        public T CreateTutorialCard<T>() where T : PDSTutorialCard
        {
            string tempTypeName = typeof(T).ToString().ToLower();
            Debug.Log("[PDSTutorialCardFactory][CreateTutorialCard] tempTypeName : " + tempTypeName);

            GameObject tempTargetGo = null;

            if (tempTypeName.Contains(PDSInnerContentZoomTutorialTypeName.ToLower()))
            {
                tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsInnerContentTutorialCard;
            }
            else if (tempTypeName.Contains(PDSGenericStackUiOperationTutorialTypeName.ToLower()))
            {
                tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsGenericOperationTutorialCard;
            }
            else if (tempTypeName.Contains(PDSWebBrowserPanelTutorialCardTypeName.ToLower()))
            {
                tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsWebBrowserPanelTutorialCard;
            }
            else if (tempTypeName.Contains(PDSWhiteboardWindowTutorialCardTypeName.ToLower()))
            {
                tempTargetGo = VRMeetingPrefabManager.instance.PDSStackUiPrefabsCategory.pdsWhiteboardWindowTutorialCard;
            }
            
            if(null != tempTargetGo)
            {
                var tempTutorialCardGo = GameObject.Instantiate(tempTargetGo);

                if(null != tempTutorialCardGo)
                {
                    return tempTutorialCardGo.GetComponent<T>();
                }
            }
            else
            {
                Debug.LogError("[PDSTutorialCardFactory][CreateTutorialCard] tempTargetGo is null");
            }

            return null;
        }
    }
}
