/*
 * A component that provides a thumbnail capture target through serialized primary and accessory
 * objects plus camera settings. The device fills in Thumbnail, and a sprite of it is built on
 * request and cached. When the object is selected in the editor, gizmos sketch roughly how the
 * camera will frame the primary object.
 */
using UnityEngine;

namespace VRMeeting.ObjectThumbnail {

	public class ThumbnailCapturable : MonoBehaviour, IThumbnailCapturable
	{
		public Texture2D Thumbnail { get; set; }
		[field: SerializeField] public GameObject PrimaryObject	{ get; set; }
		[field: SerializeField, Tooltip("Optional")] public GameObject[] AccessoryObjects { get; set; }
		[field: SerializeField] public ThumbnailCamSetup ThumbnailCamSetup { get; set; }

		private Sprite thumbnailSpriteCache;

		public Sprite GetThumbnailSprite()
		{
			// The cached sprite is reused only while it still wraps the current Thumbnail; a
			// replaced texture forces a new sprite.
			if(Thumbnail != null && thumbnailSpriteCache != null && thumbnailSpriteCache.texture == Thumbnail)
			{
				return thumbnailSpriteCache;
			}

			// Unity's bool test on Thumbnail also treats a destroyed texture as absent, and the
			// sprite covers the whole texture with a centred pivot.
			thumbnailSpriteCache = Thumbnail
				? Sprite.Create(Thumbnail, new Rect(0f, 0f, Thumbnail.width, Thumbnail.height), new Vector2(.5f, .5f))
				: null;
			return thumbnailSpriteCache;
		}
		
		
		// Thumbnail visualization
		private void OnDrawGizmosSelected() {
			void DrawApproxSetupShotline() {
				var camOdigin = ThumbnailCamSetup.camWorldPosition;
				var target = PrimaryObject.transform.position;
				var downline = target - camOdigin;
				Gizmos.DrawLine(camOdigin, target);

				var downlineP = downline;
				// Right is taken from the horizontal part of the view line; if the camera is
				// straight above or below the target, this and offsetUp collapse to zero and the
				// crossbars shrink to points.
				var offsetRight = Vector3.Cross(Vector3.ProjectOnPlane(downlineP, Vector3.up), Vector3.up).normalized;
				var rightBase = camOdigin + offsetRight * ThumbnailCamSetup.camSize;
				var leftBase = camOdigin - offsetRight * ThumbnailCamSetup.camSize;
				Gizmos.DrawLine(rightBase, leftBase);

				var offsetUp = Vector3.Cross(downline, offsetRight).normalized;
				var upBase = camOdigin + offsetUp * ThumbnailCamSetup.camSize;
				var downBase = camOdigin - offsetUp * ThumbnailCamSetup.camSize;
				Gizmos.DrawLine(upBase, downBase);

				// Each crossbar is copied frustumThickness along the view line, marking the far
				// end of what the camera renders.
				var offsetForward = downline.normalized * ThumbnailCamSetup.frustumThickness;
				var rightFar = rightBase + offsetForward;
				var leftFar = leftBase + offsetForward;
				Gizmos.DrawLine(rightFar, leftFar);

				var upFar = upBase + offsetForward;
				var downFar = downBase + offsetForward;
				Gizmos.DrawLine(upFar, downFar);
			}
			
			DrawApproxSetupShotline();
		}
	}
}
