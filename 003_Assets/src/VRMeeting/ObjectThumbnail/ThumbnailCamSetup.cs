/*
 * Serializable per-object camera settings for a thumbnail capture.
 */
using UnityEngine;

namespace VRMeeting.ObjectThumbnail {

	[System.Serializable]
	public class ThumbnailCamSetup {
		public Transform camWorldPositionRef;
		/// <summary>
		/// With no reference set, the camera sits at the world origin.
		/// </summary>
		public Vector3 camWorldPosition => camWorldPositionRef == null ? default : camWorldPositionRef.position;
		public string layerName = "2DBigScreen";
		public float camSize = 1f;
		public float frustumThickness = 30f;
		/// <summary>
		/// Matches the device's built-in default size.
		/// </summary>
		public Vector2Int resolution = new Vector2Int(384, 216);
	}
}
