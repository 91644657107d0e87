using UnityEngine;

namespace VfbCustomSceneVisualScripting.Events
{
    // The object (with PolygonStreamingModelData) gets a streamed model.
    public class AddPolygonStreamModel
    {
        /// <summary>
        /// Ignored unless it has PolygonStreamingModelData. The stream objects become its children.
        /// </summary>
        public GameObject theGameobject;
    }
}
