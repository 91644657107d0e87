/*
 * Provides thumbnail-capture setup for a content window, keeping the capture camera size in step
 * with a scale root and caching a sprite for the captured texture. Awake snapshots the serialized
 * object references and the camera position anchor, so ResumeToOrignalObjectRefsAndCamPivot can
 * restore them after other code swaps them. It then starts a per-frame subscription that sets
 * camSize from the root's x scale.
 */
using UnityEngine;
using UniRx;
using VRMeeting.ObjectThumbnail;

namespace VRMeeting.PDS.UI
{
	public class PDSContentWindowThumbnailCaptureHelper : MonoBehaviour, IThumbnailCapturable
	{
		public Texture2D Thumbnail { get; set; }
		[field: SerializeField] public GameObject PrimaryObject { get; set; }
		[field: SerializeField] public GameObject[] AccessoryObjects { get; set; }
		[field: SerializeField] public ThumbnailCamSetup ThumbnailCamSetup { get; set; }

		/// <summary>
		/// This is the camera size at x scale 1; at scale 2 camSize becomes 0.48.
		/// </summary>
		private float camSizeScaleFactor = 0.24f;
		private Transform camSizeScaleRootRef;
		private Sprite thumbnailSpriteCache;
		private GameObject originalPrimaryObject;
		private GameObject[] originalAccessoryObjects;
		private Transform originalCamWorldPositionRef;

		private void Awake() {
			CacheInitSetup();
			TrackingCamSizeReact();
		}

		private void CacheInitSetup()
		{
			originalPrimaryObject = PrimaryObject;
			originalAccessoryObjects = AccessoryObjects;
			originalCamWorldPositionRef = ThumbnailCamSetup.camWorldPositionRef;
		}

		private void TrackingCamSizeReact()
		{
			// Do change camSize reactively by localScale from camSizeScaleRootRef
			Observable
				.EveryUpdate()
				.Select(
					_ => (camSizeScaleRootRef != null ? camSizeScaleRootRef : transform).localScale
						.x
				)
				.DistinctUntilChanged()
				.Subscribe(
					scaleMutiplier =>
					{
						ThumbnailCamSetup.camSize = camSizeScaleFactor * scaleMutiplier;
					})
				.AddTo(this);
		}

		public Sprite GetThumbnailSprite() {
			// The cached sprite is reused only while it wraps the same texture. A new Thumbnail
			// gets a full-texture sprite with a centred pivot, and a null Thumbnail yields null.
			if (Thumbnail != null && thumbnailSpriteCache != null && thumbnailSpriteCache.texture == Thumbnail) {
				return thumbnailSpriteCache;
			}
			thumbnailSpriteCache = Thumbnail
				? Sprite.Create(
					Thumbnail,
					new Rect(0f, 0f, Thumbnail.width, Thumbnail.height),
					new Vector2(0.5f, 0.5f)
				)
				: null;
			return thumbnailSpriteCache;
		}

		public void BindScaleRoot(Transform scaleRoot) {
			camSizeScaleRootRef = scaleRoot;
		}
		
		/// <summary>
		/// Only snapshots that were non-null in Awake are restored.
		/// </summary>
		public void ResumeToOrignalObjectRefsAndCamPivot() {
			if (originalPrimaryObject != null) {
				PrimaryObject = originalPrimaryObject;
			}

			if (originalAccessoryObjects != null) {
				AccessoryObjects = originalAccessoryObjects;
			}

			if (originalCamWorldPositionRef != null) {
				ThumbnailCamSetup.camWorldPositionRef = originalCamWorldPositionRef;
			}
		}
	}
}
