using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting.Altatro.CustomScene
{
    // Keeps the chair style of each region of a custom scene.
    public class AvatarChairStyleDevice : MonoBehaviour
    {
        /// <summary>
        /// Region id whose chair style GetChairStyle falls back to when the asked region has none.
        /// </summary>
        public const string DefaultRegionId = "DefaultRegion";

        private readonly Dictionary<string, string> chairStyles = new Dictionary<string, string>();

        public void AddChairStyle(IEnumerable<CustomSceneAvatarChairStyleData> inDatas)
        {
            if (null == inDatas)
            {
                return;
            }

            foreach (var data in inDatas)
            {
                // Entries without a region id cannot be looked up, so they are skipped rather than
                // stored under an empty key.
                if (null == data || string.IsNullOrEmpty(data.regionId))
                {
                    continue;
                }
                Debug.Log("[AvatarChairStyleDevice][AddChairStyle] region: " + data.regionId + " chair: " + data.chairId);
                // A repeated region id overwrites the earlier chair id, so the last entry in the
                // input wins.
                chairStyles[data.regionId] = data.chairId;
            }
        }

        // Chair style of the region, or of the default region when the region has none.
        public string GetChairStyle(string inRegionId)
        {
            string chairId;
            if (!string.IsNullOrEmpty(inRegionId) && chairStyles.TryGetValue(inRegionId, out chairId))
            {
                return chairId;
            }
            // Returns an empty string, never null, when neither the region nor the default region
            // has a style.
            return chairStyles.TryGetValue(DefaultRegionId, out chairId) ? chairId : string.Empty;
        }
    }
}
