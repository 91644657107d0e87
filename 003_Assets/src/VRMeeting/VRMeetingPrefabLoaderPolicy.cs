using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using VRMeeting.CommonPrefabs;
using VRMeeting.InitPrefabs;
using VRMeeting.LobbyPrefabs;
using VRMeeting.InMeetingPrefabs;



namespace VRMeeting
{
	/// <summary>
	/// VRMeetingPrefabLoader perform prefab loading policy.
	/// </summary>
	public class VRMeetingPrefabLoaderPolicy
	{
		private PrefabObjectInfo[] prefabObjectInfo;
		/// <summary>
		/// Holds one entry per source type, storing whatever the loader returned without a cast.
		/// </summary>
		private Dictionary<PrefabSourceType, object> loadedPrefabAssetPrefabLUT = new Dictionary<PrefabSourceType, object>();

		/// <summary>
		/// VRMeetingPrefabLoaderPolicy constructor.
		/// </summary>
		/// <param name="prefabObjectInfo">PrefabObjectInfo.</param>
		public VRMeetingPrefabLoaderPolicy(PrefabObjectInfo[] prefabObjectInfo)
		{
			this.prefabObjectInfo = prefabObjectInfo;
		}

		/// <summary>
		/// Gets the prefab asset object.
		/// </summary>
		/// <returns>The prefab asset object.</returns>
		/// <param name="type">Source type.</param>
		public object GetPrefabAssets(PrefabSourceType type)
		{
			// Null means either the type is not loaded or the load stored null.
			if (isLoaded(type)) {
				return loadedPrefabAssetPrefabLUT[type];
			}
			return null;
		}

		/// <summary>
		/// Whether the source type has alread loaded.
		/// </summary>
		/// <param name="type">Source type.</param>
		public bool isLoaded(PrefabSourceType type)
		{
			return loadedPrefabAssetPrefabLUT.ContainsKey(type);
		}

		/// <summary>
		/// Unloads the prefab asset object.
		/// </summary>
		/// <param name="type">Type.</param>
		public void UnloadPrefabSource(PrefabSourceType type)
		{
			if (loadedPrefabAssetPrefabLUT.ContainsKey(type)) {
				switch (type) {	
				case PrefabSourceType.InitPrefab:	
					Resources.UnloadAsset(loadedPrefabAssetPrefabLUT[type] as InitPrefabSettings);
					break;
				case PrefabSourceType.CommonPrefab:
					Resources.UnloadAsset(loadedPrefabAssetPrefabLUT[type] as CommonPrefabSettings);
					break;
				case PrefabSourceType.LobbyPrefab:
					Resources.UnloadAsset(loadedPrefabAssetPrefabLUT[type] as LobbyPrefabSettings);
					break;
				case PrefabSourceType.InMeetingPrefab:
					Resources.UnloadAsset(loadedPrefabAssetPrefabLUT[type] as InMeetingPrefabSettings);
					break;
				}
				// The entry is removed even when type matches no case, so the table entry is
				// always dropped.
				loadedPrefabAssetPrefabLUT.Remove(type);
			}
		}

		/// <summary>
		/// Load the prefab source and store it in loadedPrefabAssetPrefabLUT
		/// </summary>
		/// <returns>Coroutine</returns>
		/// <param name="type">Source type.</param>
		public IEnumerator LoadPrefabSourceCoroutine(PrefabSourceType type)
		{
			// First throws if prefabObjectInfo has no entry for type, and only the first matching
			// entry is used.
			var go = prefabObjectInfo.Where(s => s.sourceType == type).First();

			ResourceRequest request;
			AsyncOperationHandle<object> handle;
			string fullpath;

			if (go != null) {
				if (loadedPrefabAssetPrefabLUT.ContainsKey(type)) {
					//already loaded, do nothing
					yield break;
				}

				if (go.loadingSetting == PrefabComponentLoading.FromResources) {
					fullpath = go.prefabComponentsResourcePath;

					// InMeetingPrefab is loaded synchronously, so its entry exists before this
					// coroutine first yields.
					if (type == PrefabSourceType.InMeetingPrefab) {
						UnityEngine.Object ms = Resources.Load<UnityEngine.Object>(fullpath);
						loadedPrefabAssetPrefabLUT.Add(type, ms);
					} else {
						request = Resources.LoadAsync(fullpath);
						yield return request;
						// The entry is added only after the request completes, so isLoaded reports
						// false while loading is in progress.
						loadedPrefabAssetPrefabLUT.Add(type, request.asset);
					}
				} else if (go.loadingSetting == PrefabComponentLoading.FromAddressableAssets) {
					var addressable = go.prefabComponentAssets;
					handle = addressable.LoadAssetAsync<object>();

					yield return handle;

					loadedPrefabAssetPrefabLUT.Add(type, handle.Result);
				}
			}
		}
	}
}
