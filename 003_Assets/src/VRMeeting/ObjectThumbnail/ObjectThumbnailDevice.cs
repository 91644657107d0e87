/*
 * Captures orthographic snapshots of scene objects into textures when asked over the event bus,
 * and keeps each texture keyed by the object it was taken for. Start builds a hidden camera and a
 * render-texture pool, then subscribes to generate, batch-generate, fetch and dispose events. A
 * capture aims the camera from the target's setup and picks a pooled render texture by resolution.
 * It briefly moves the target's objects onto the setup's layer, renders, copies the pixels into a
 * new Texture2D and puts the old layers back. Stored textures and pooled render textures are
 * destroyed with this component.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;
using CommonComponent;
using VRMeeting.Events.ObjectThumbnail;

namespace VRMeeting.ObjectThumbnail {
	public class ObjectThumbnailDevice : MonoBehaviour {

		/// <summary>
		/// Used both to seed the pool and whenever a setup asks for the zero resolution.
		/// </summary>
		private static readonly Vector2Int k_DefaultThumbnailReslution = new Vector2Int(384, 216);

		// binding resources
		private Dictionary<IThumbnailCapturable, Texture2D> thumbnails = new Dictionary<IThumbnailCapturable, Texture2D>();

		// staging varibales
		private Dictionary<Vector2Int, RenderTexture> thumbnailRenderTexturePool = new Dictionary<Vector2Int, RenderTexture>();
		/// <summary>
		/// Created in Init and kept disabled, so it draws only when CaptureTexture2DFrom calls
		/// Render.
		/// </summary>
		private Camera thumbnailCam;

		// event buses
		private IObservable<GenerateObjectThumbnailEvent> onGenerateObjectThumbnail = Observable.FromEvent<Callback<GenerateObjectThumbnailEvent>, GenerateObjectThumbnailEvent>(h => new Callback<GenerateObjectThumbnailEvent>(h), EventBus.StartListeningEvent, EventBus.StopListeningEvent);
		/// <summary>
		/// Each stream adds its handler to the EventBus on subscribe and removes it on dispose;
		/// AddTo(this) ends the subscriptions when this component is destroyed.
		/// </summary>
		private IObservable<GenerateObjectThumbnailsEvent> onGenerateObjectThumbnails = Observable.FromEvent<Callback<GenerateObjectThumbnailsEvent>, GenerateObjectThumbnailsEvent>(h => new Callback<GenerateObjectThumbnailsEvent>(h), EventBus.StartListeningEvent, EventBus.StopListeningEvent);
		private IObservable<FetchObjectThumbnailsEvent> onFetchObjectThumbnails = Observable.FromEvent<Callback<FetchObjectThumbnailsEvent>, FetchObjectThumbnailsEvent>(h => new Callback<FetchObjectThumbnailsEvent>(h), EventBus.StartListeningEvent, EventBus.StopListeningEvent);
		private IObservable<DisposeObjectThumbnailsEvent> onDisposeObjectThumbnails = Observable.FromEvent<Callback<DisposeObjectThumbnailsEvent>, DisposeObjectThumbnailsEvent>(h => new Callback<DisposeObjectThumbnailsEvent>(h), EventBus.StartListeningEvent, EventBus.StopListeningEvent);

		/// <summary>
		/// Init must come first so the camera and pool exist before any event handler can reach
		/// CaptureThumbnail.
		/// </summary>
		void Start()
		{
			Init();
			BindReacts();
		}

		void Init()
		{
			// initialize thumbnail rendertexture pool

			RenderTexture thumbnailRT = new RenderTexture(k_DefaultThumbnailReslution.x, k_DefaultThumbnailReslution.y, 16);
			thumbnailRenderTexturePool.Add(k_DefaultThumbnailReslution, thumbnailRT);

			// initialize camera
			thumbnailCam = new GameObject("ThumbnailCam", typeof(Camera)).GetComponent<Camera>();
			thumbnailCam.transform.SetParent(transform);
			thumbnailCam.clearFlags = CameraClearFlags.SolidColor;
			thumbnailCam.backgroundColor = Color.black;
			thumbnailCam.orthographic = true;
			thumbnailCam.nearClipPlane = 0.01f;
			thumbnailCam.targetTexture = thumbnailRT;
			thumbnailCam.stereoTargetEye = StereoTargetEyeMask.None;
			thumbnailCam.enabled = false;
		}

		void BindReacts()
		{
			onGenerateObjectThumbnail.Subscribe(e => {
				print($"[{nameof(ObjectThumbnailDevice)}][onGenerateObjectThumbnail]");
				CaptureThumbnail(e.target);
				// Thumbnail is null here when the target had no primary object or no camera setup.
				e.onTextureGenerated?.Invoke(e.target.Thumbnail);
			}).AddTo(this);
			onGenerateObjectThumbnails.Subscribe(e => {
				print($"[{nameof(ObjectThumbnailDevice)}][onGenerateObjectThumbnails]");
				// Targets are captured in list order, and the per-item callback runs right after
				// each capture.
				e.targets.ForEach(x => {
					CaptureThumbnail(x);
					e.onSingleGenerated?.Invoke(x);
				});
			}).AddTo(this);
			onFetchObjectThumbnails.Subscribe(e => {
				print($"[{nameof(ObjectThumbnailDevice)}][onFetchObjectThumbnails]");
				var textures = new List<Texture2D>();
				// Every stored texture whose key passes the predicate is added; a predicate that
				// always returns true collects all of them.
				thumbnails.ToObservable()
					.Where(x => e.predicate(x.Key))
					.Select(x => x.Value)
					.Subscribe(x => textures.Add(x));
				e.onResultsCollected?.Invoke(textures);
			}).AddTo(this);
			onDisposeObjectThumbnails.Subscribe(e => {
				print($"[{nameof(ObjectThumbnailDevice)}][onDisposeObjectThumbnails]");
				e.targets.ForEach(x => DisposeThumbnailTexture(x));
			}).AddTo(this);
		}

		void CaptureThumbnail(IThumbnailCapturable target)
		{
			print($"[{nameof(ObjectThumbnailDevice)}][{nameof(CaptureThumbnail)}]");
			var sampleTarget = target.PrimaryObject;
			var camSetup = target.ThumbnailCamSetup;

			// if target have no PrimaryObject, quit process
			if(sampleTarget == null || camSetup == null)
			{
				target.Thumbnail = null;
				return;
			}

			// Setup thumbnail camera
			SetupThumbnailCamera(camSetup);
			RenderTexture transferRT = SetupThumbnailRenderTexture(camSetup.resolution);
			Texture2D thumbnailTxr = null;
			// The layer swap has to wrap the render, or the culling mask set below would not see
			// the target's objects.
			MutateThumbnailCaptureContext(() => thumbnailTxr = CaptureTexture2DFrom(transferRT));

			// Storage thumbnail texture and appoint to target
			DisposeThumbnailTexture(target);
			thumbnails.Add(target, thumbnailTxr);
			target.Thumbnail = thumbnailTxr;

			#region Reusable methods

			void SetupThumbnailCamera(ThumbnailCamSetup setup)
			{
				// Camera position
				thumbnailCam.transform.position = setup.camWorldPosition;

				// Camera looktarget
				thumbnailCam.transform.LookAt(sampleTarget.transform);

				// Thumbnail shotting range settings
				thumbnailCam.orthographicSize = setup.camSize;
				// Depth runs from the 0.01 near plane to frustumThickness; the culling mask is 1
				// shifted by the layer index, so layer 8 gives 256 and only that layer is drawn.
				thumbnailCam.farClipPlane = setup.frustumThickness;

				// Matching culling mask
				thumbnailCam.cullingMask = 0b00000000_00000000_00000000_00000001 << LayerMask.NameToLayer(setup.layerName);
			}

			// A default Vector2Int is (0,0), so an unset resolution falls back to 384x216.
			RenderTexture SetupThumbnailRenderTexture(Vector2Int reslution)
			{
				// Reslution check
				var textureSize = reslution == default ? k_DefaultThumbnailReslution : reslution;

				// Get Texture
				thumbnailRenderTexturePool.TryGetValue(textureSize, out var result);

				// Pool check
				if(result == null)
				{
					// Render textures are created lazily, one per size, and reused by every later
					// capture of that size.
					thumbnailRenderTexturePool[textureSize] = (result = new RenderTexture(textureSize.x, textureSize.y, 16));
				}

				// Setup camera target
				thumbnailCam.targetTexture = result;

				return result;
			}

			void MutateThumbnailCaptureContext(Action onThumbnailCaptureLayer)
			{
				// The old layers have to be recorded before they are overwritten, so they can be
				// restored afterwards.
				var layerRecords = GetLayerActionMemoryUnit();
				SetTargetLayersToCaptureDesire();
				onThumbnailCaptureLayer();
				ResetLayersFromMemory(layerRecords);
			}

			/** Layer pickup implement **/
			Dictionary<GameObject, int> GetLayerActionMemoryUnit()
			{
				// Only the primary object itself is recorded, not its children; accessories are
				// walked with their full hierarchies.
				var layerRecords = new Dictionary<GameObject, int>();

				// PrimaryObject
				layerRecords.Add(target.PrimaryObject, target.PrimaryObject.layer);

				// AccessoryObjects
				MapTargetsLayerRecords(x =>
				{
					// An object already recorded, such as a primary object inside an accessory's
					// hierarchy, keeps its first recorded layer.
					if(!layerRecords.ContainsKey(x))
					{
						layerRecords.Add(x, x.layer);
					}
				},
				/* iteration option */ true);
				
				return layerRecords;
			}

			void SetTargetLayersToCaptureDesire()
			{
				// Every collected object goes onto this layer, the same one the camera's culling
				// mask selects.
				var targetLayer = LayerMask.NameToLayer(camSetup.layerName);

				// PrimaryObject
				target.PrimaryObject.layer = targetLayer;

				// AccessoryObjects
				MapTargetsLayerRecords(x => x.layer = targetLayer, /* iteration option */ true);
			}

			void ResetLayersFromMemory(Dictionary<GameObject, int> records)
			{
				// PrimaryObject
				target.PrimaryObject.layer = records[target.PrimaryObject];

				// AccessoryObjects
				MapTargetsLayerRecords(x => x.layer = records[x], /* iteration option */ true);
			}
			/** **/

			void MapTargetsLayerRecords(Action<GameObject> action, bool iterateAllChildTransform = false)
			{
				// With no accessories, only the primary object is moved between layers.
				if(target.AccessoryObjects == null)
				{
					return;
				}

				var temp = new List<GameObject>(); // Passive memory block
				foreach(var obj in target.AccessoryObjects)
				{
					if(obj == null)
					{
						continue;
					}

					if(iterateAllChildTransform)
					{
						// Motion design: A + B
						var layerTypes = obj.GetComponentsInChildren<Transform>().Select(x => x.gameObject);
						// GetComponentsInChildren includes obj itself but skips inactive children.
						temp.AddRange(layerTypes);
					}
					else
					{
						// Motion design: None
						temp.Add(obj);
					}
				}

				// Colecting target layers from memory
				temp.Distinct().ToList().ForEach(action);
			}

			Texture2D CaptureTexture2DFrom(RenderTexture rTex)
			{
				// RGB24 keeps no alpha channel, and no mipmaps are built.
				var captureTxr = new Texture2D(rTex.width, rTex.height, TextureFormat.RGB24, false);

				var tempGather = RenderTexture.active;
				// Render draws into thumbnailCam.targetTexture, which SetupThumbnailRenderTexture
				// set to rTex.
				thumbnailCam.Render();

				RenderTexture.active = rTex;
				// ReadPixels copies from RenderTexture.active, which is why rTex was made active
				// first; Apply then uploads the pixels.
				captureTxr.ReadPixels(new Rect(0, 0, rTex.width, rTex.height), 0, 0);
				captureTxr.Apply();

				// Restores whatever render texture was active before the capture.
				RenderTexture.active = tempGather;

				return captureTxr;
			}

			#endregion
		}

		void DisposeThumbnailTexture(IThumbnailCapturable target)
		{
			// Targets without a stored texture are ignored.
			if(thumbnails.ContainsKey(target))
			{
				Destroy(thumbnails[target]);
				thumbnails.Remove(target);
			}
		}

		void OnDestroy()
		{
			Dispose();
		}

		/// <summary>
		/// Runs from OnDestroy and destroys every pooled render texture and every stored thumbnail.
		/// </summary>
		void Dispose()
		{
			thumbnailRenderTexturePool.Values.ToObservable()
				.Subscribe(Destroy);

			thumbnails.Values.ToObservable()
				.Subscribe(Destroy);
		}
	}
}
