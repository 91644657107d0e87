/*
 * Frames a model for thumbnail capture. Setup creates an aim-target object and a camera-position
 * reference under this object, then collects every active mesh and skinned-mesh renderer object
 * beneath it as accessories. It then subscribes to the model's bounds centre and radius so that
 * both references follow the bounds. When a StreamingModel child exists, the accessory list is
 * rebuilt whenever that model's child count changes. GetThumbnailSprite wraps the assigned
 * Thumbnail texture in a cached sprite. Subscriptions are tied to this component's lifetime
 * through AddTo.
 */
using System;
using System.Linq;
using UniRx;
using UnityEngine;
using VRMeeting.Gizmo3D;
using VRMeeting.ObjectThumbnail;


namespace VRMeeting.Menu {
    public class ModelThumbnailCaptureHelper : MonoBehaviour, IThumbnailCapturable {
        public Texture2D Thumbnail { get; set; }
        /// <summary>
        /// Reused only while its texture is still the current Thumbnail, so a new sprite is built
        /// only after Thumbnail is replaced.
        /// </summary>
        private Sprite thumbnailSpriteCache;

        [field: SerializeField]
        public GameObject PrimaryObject { get; set; }
        [field: SerializeField]
        public GameObject[] AccessoryObjects { get; set; }
        [field: SerializeField]
        public ThumbnailCamSetup ThumbnailCamSetup { get; set; }


        private ModelControl modelControl;


        /// <summary>
        /// Each call creates new reference objects and new subscriptions rather than replacing
        /// earlier ones, so it is meant to run once per helper.
        /// </summary>
        public void Setup(ModelControl modelControl) {
            print("[ModelThumbnailCaptureHelper][Setup]");
            this.modelControl = modelControl;

            // Replaces any serialized PrimaryObject. The bounds subscription sets its world
            // position, so its local placement here does not matter.
            PrimaryObject = new GameObject("ThumbnailCamAimTargetRef");
            PrimaryObject.transform.SetParent(transform);

            RetrieveAccessoryObjects();

            ThumbnailCamSetup = new ThumbnailCamSetup();
            ThumbnailCamSetup.camWorldPositionRef = new GameObject("ThumbnailCamPositionRef").transform;
            ThumbnailCamSetup.camWorldPositionRef.transform.SetParent(transform);

            // Runs after PrimaryObject and camWorldPositionRef exist, because the subscription
            // writes to both.
            BindCamPositionAndSizeReacts();
            HandlePolygonStreamingModelSubobjects();
        }

        private void RetrieveAccessoryObjects() {
            print("[ModelThumbnailCaptureHelper][RetrieveAccessoryObjects]");
            // Without includeInactive, only active objects are collected, and renderers on this
            // object itself are included.
            var meshRenderers = transform.GetComponentsInChildren<MeshRenderer>().AsEnumerable();
            var skinnedMeshRenderers = transform.GetComponentsInChildren<SkinnedMeshRenderer>().AsEnumerable();
            AccessoryObjects = meshRenderers.Select(x => x.gameObject).Concat(skinnedMeshRenderers.Select(x => x.gameObject)).ToArray();
        }

        private void BindCamPositionAndSizeReacts() {
            // CombineLatest emits only once both centre and radius have produced a value, then
            // again whenever either one changes.
            modelControl.ObserveEveryValueChanged(x => x.CenterOfObjectBounds)
                .CombineLatest(modelControl.ObserveEveryValueChanged(x => x.RadiusOfObjectBounds), (latestCenter, latestRadius) => new { latestCenter, latestRadius })
                .Subscribe(x => {
                    Vector3 primaryObjPos = modelControl.transform.TransformPoint(x.latestCenter);
                    // TransformVector applies the model's rotation and scale but not its position.
                    // For example, radius 2 on a model scaled 0.5 gives a vector of length 1 along
                    // the model's forward axis, so camSize is 1 and frustumThickness is 2.
                    Vector3 camWorldRelativePos = modelControl.transform.TransformVector(Vector3.forward * x.latestRadius);
                    float camSize = camWorldRelativePos.magnitude;

                    PrimaryObject.transform.position = primaryObjPos;
                    ThumbnailCamSetup.camWorldPositionRef.position = primaryObjPos + camWorldRelativePos;
                    ThumbnailCamSetup.camSize = camSize;
					ThumbnailCamSetup.frustumThickness = camSize * 2;
                })
                .AddTo(this);
        }

        private void HandlePolygonStreamingModelSubobjects() {
            // Only the first StreamingModel found below this object is watched.
            Transform streamingModelRoot = GetComponentInChildren<StreamingModel>()?.transform;

            if (streamingModelRoot == null) {
                return;
            }

            print("[ModelThumbnailCaptureHelper][HandlePolygonStreamingModelSubobjects] Start tracing, streamingModelRoot found");

            // Polls every two seconds. DistinctUntilChanged lets the first count through, so
            // accessories are rebuilt on the first tick. After that they are rebuilt only when the
            // count differs, and swapping children without changing the count triggers nothing.
            Observable
                .Interval(TimeSpan.FromSeconds(2d))
                .Select(_ => streamingModelRoot.childCount)
                .DistinctUntilChanged()
                .Subscribe(_ => {
                    RetrieveAccessoryObjects();
                })
                .AddTo(this);
        }

        public Sprite GetThumbnailSprite() {
            if (Thumbnail != null && thumbnailSpriteCache != null && thumbnailSpriteCache.texture == Thumbnail) {
                return thumbnailSpriteCache;
            }

            // Unity's bool conversion treats a destroyed or null texture as false and yields a
            // null sprite. Otherwise the sprite covers the whole texture with a centred pivot.
            thumbnailSpriteCache = Thumbnail ? Sprite.Create(Thumbnail, new Rect(0.0f, 0.0f, Thumbnail.width, Thumbnail.height), new Vector2(0.5f, 0.5f)) : null;

            return thumbnailSpriteCache;
        }
    }
}
