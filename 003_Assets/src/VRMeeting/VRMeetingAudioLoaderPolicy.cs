/*
 * Loads, indexes and unloads groups of audio objects keyed by AudioSourceType. Loading picks the
 * group's AudioObjectInfo and instantiates its prefab from Resources or from an asset bundle under
 * StreamingAssets, adding a language suffix for localized groups. It keeps the instance across
 * scenes, loads each child VRMeetingAudioComponent's clip in turn and registers it in
 * audioObjectLUT, typeLUT and loadedAudioAssetPrefabLUT. Lookups follow audio ID to type to group
 * to object, unloading removes the same entries and destroys the objects, and a language change
 * unloads and reloads each localized group in sequence.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CommonComponent;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Networking;

using Debug = UnityEngine.Debug;

namespace VRMeeting
{
    public class VRMeetingAudioLoaderPolicy
    {
        private AudioComponentLoading loadingSetting;
        private AudioObjectInfo[] audioObjectInfo;

        // Asset prefab loaded
        private Dictionary<AudioSourceType, GameObject> loadedAudioAssetPrefabLUT = new Dictionary<AudioSourceType, GameObject>();
        // {AudioSourceType, {AudioId, GameObject}}
        private Dictionary<AudioSourceType, Dictionary<string, GameObject>> audioObjectLUT = new Dictionary<AudioSourceType, Dictionary<string, GameObject>>();
        // {AudioID, AudioSourceType}
        private Dictionary<string, AudioSourceType> typeLUT = new Dictionary<string, AudioSourceType>();
        // {AudioID, {path}}
        private Dictionary<string, string> clipPathLUT = new Dictionary<string, string>();

        public VRMeetingAudioLoaderPolicy(AudioComponentLoading loadingSetting,AudioObjectInfo[] audioObjectInfo)
        {
            this.loadingSetting = loadingSetting;
            this.audioObjectInfo = audioObjectInfo;

            Debug.Log("[VRMeetingAudioLoaderPolicy] " + this.loadingSetting.ToString());
        } 

        /// <summary>
        /// An ID appears in typeLUT only after its own clip has loaded, so it can report true while
        /// later members of the same group are still loading.
        /// </summary>
        public bool isLoaded(string audioID)
        {
            return typeLUT.ContainsKey(audioID);
        }

        public GameObject GetAudioObject(string audioID)
        {
            GameObject result = null;
            // Resolves in two steps: the ID gives the group type, and the type's group then gives
            // the GameObject stored under the same ID.
            if (isLoaded(audioID))
            {
                AudioSourceType type = typeLUT[audioID];
                 Dictionary<string, GameObject> audioGroup = null;
                bool isSuccess = audioObjectLUT.TryGetValue(type, out audioGroup);
                if (isSuccess)
                {
                    isSuccess = audioGroup.TryGetValue(audioID, out result);
                    if(isSuccess)
                        return result;
                    else
                        Debug.LogError("No audio Id " + audioID + " in dictionary");
                }
                else
                {
                    Debug.LogError("No audio type " + type.ToString() + " in dictionary");
                }
            }
            else
            {
                Debug.LogWarning("The audio with id " + audioID + "is not loaded yet");
            }

            return null;
        }

        /// <summary>
        /// Does nothing for a type that is not in audioObjectLUT; otherwise it clears each member's
        /// ID entry, stops playing instances, unloads the clip and destroys the object, then
        /// removes the group and destroys the prefab instance.
        /// </summary>
        public void UnloadAudioSource(AudioSourceType type)
        {
            if (audioObjectLUT.ContainsKey(type))
            {
                Dictionary<string, GameObject> audioGroup;
                if (audioObjectLUT.TryGetValue(type, out audioGroup))
                {
                    foreach (KeyValuePair<string, GameObject> audioInfo in audioGroup)
                    {
                        // Remove type lookup dictionary entry
                        typeLUT.Remove(audioInfo.Key);
                        // The GameObject name is the same string as the audio ID key, because
                        // loading registers each component under audio.name.
                        if(AudioManager.instance.InAudioDictionarylist(audioInfo.Value.name))
                        {
                            AudioManager.instance.StopAllAudiosOfName(audioInfo.Value.name);
                        }
                            
                        audioInfo.Value.GetComponent<VRMeetingAudioComponent>().AudioClipResource.UnloadResource();
                        // Destroy game object
                        UnityEngine.Object.Destroy(audioInfo.Value);
                    }
					audioGroup = null;
                }

                // Dictionary clear

                audioObjectLUT.Remove(type);

                // Destroy Asset Prefab
                UnityEngine.Object.Destroy(loadedAudioAssetPrefabLUT[type]);
                // loadedAudioAssetPrefabLUT only gets this entry at the end of a load, so the
                // indexer above expects the group's load to have completed.
                loadedAudioAssetPrefabLUT.Remove(type);
            }
        }

        /// <summary>
        /// Matches only these three exact, case-sensitive codes; anything else, e.g. "ja-JP" or
        /// "en-GB", falls back to "en-US".
        /// </summary>
        private string GetSupportedLanguageCode(string languageCode)
        {
            if (languageCode == "en-US" || languageCode == "zh-TW" || languageCode == "zh-CN")
            {
                return languageCode;
            }
            return "en-US";
        }

        public IEnumerator LoadAudioSourceCoroutine(AudioSourceType type)
        { 
            // When no AudioObjectInfo has this type, the coroutine ends without loading or logging
            // anything.
            AudioObjectInfo audioObject =  audioObjectInfo.Where(s => s.sourceType == type).FirstOrDefault();

            if (audioObject != null)
            {
                // An already registered type is never reloaded, so a language change has to unload
                // a group before loading it again.
                if (audioObjectLUT.ContainsKey(type))
                    yield break;

                GameObject audioComponetsGo = null;


                if (loadingSetting == AudioComponentLoading.FromResource)
                {

                    string prefabPath = audioObject.audioComponentsResourcePath;
                    if (audioObject.localized)
                    {
                        // For example a path "Audio/Intro" with culture "zh-CN" becomes
                        // "Audio/Intro-zh-CN", and with "fr-FR" becomes "Audio/Intro-en-US".
                        prefabPath += "-" + GetSupportedLanguageCode(SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
                    }

                    var request = Resources.LoadAsync(prefabPath, typeof(GameObject));

                    yield return request;

                    GameObject loadedPrefab = request.asset as GameObject;

                    audioComponetsGo = UnityEngine.Object.Instantiate(loadedPrefab);
                }
                else if(loadingSetting == AudioComponentLoading.FromAssetBundle)
                {
                    // The bundle path in AudioObjectInfo is relative to StreamingAssets.
                    var bundleLoadRequest = AssetBundle.LoadFromFileAsync(Path.Combine(Application.streamingAssetsPath, audioObject.audioComponentAssetBundlePath));

                    yield return bundleLoadRequest;

                    AssetBundle assetBundle = bundleLoadRequest.assetBundle;
                    string audioComponentAssetPrefabName = audioObject.audioComponentAssetPrefabName;
                    if (audioObject.localized)
                    {
                        audioComponentAssetPrefabName += "-" + GetSupportedLanguageCode(SmartLocalization.LanguageManager.Instance.CurrentlyLoadedCulture.languageCode);
                    }

                    if (assetBundle != null)
                    {
                        GameObject loadedAudioComponentsPrefab = assetBundle.LoadAsset<GameObject>(audioComponentAssetPrefabName);

                        audioComponetsGo = UnityEngine.Object.Instantiate(loadedAudioComponentsPrefab);

                        // Unload(false) releases the bundle but keeps the assets already loaded
                        // from it, so the instantiated object stays intact.
                        assetBundle.Unload(false);
                    }
                    else
                    {
                        Debug.LogError("[VRMeetingAudioLoaderPolicy::LoadAudioSourceCoroutine] Load audio asset bundle fail: " + type.ToString());
                        // Nothing is registered on this path, so the type remains unloaded and a
                        // later call tries again.
                        yield break;
                    }
                }

                // Keeps the group alive across scene loads; only UnloadAudioSource destroys it.
                UnityEngine.Object.DontDestroyOnLoad(audioComponetsGo);

                // The group is registered before any clip loads, so a second load of the same type
                // that starts meanwhile exits at the ContainsKey check instead of loading it
                // twice.
                audioObjectLUT.Add(type, new Dictionary<string, GameObject>());

                foreach (VRMeetingAudioComponent audio in audioComponetsGo.GetComponentsInChildren<VRMeetingAudioComponent>())
                {
                    // Clips load one after another, and each one finishes before it is registered.
                    yield return audio.AudioClipResource.LoadAsyncCoroutine(null);

                    // Keys are GameObject names, so a name that already appears in any loaded
                    // group makes Dictionary.Add throw.
                    typeLUT.Add(audio.name, type);
                    audioObjectLUT[type].Add(audio.name, audio.gameObject);
                }

                // Recorded last, after every clip in the group has been registered.
                loadedAudioAssetPrefabLUT.Add(type, audioComponetsGo);
            }
        }

        public IEnumerator OnChangeLocalizationCoroutine(System.Action callback)
        {
            // The keys are copied first because UnloadAudioSource removes entries from
            // audioObjectLUT while this loop runs.
            AudioSourceType[] types = audioObjectLUT.Keys.ToArray();

            foreach (AudioSourceType type in types)
            {
                // check audio object have localization

                AudioObjectInfo audioObject = audioObjectInfo.Where(s => s.sourceType == type).First();
                // Non-localized groups stay loaded as they are; localized ones are reloaded under
                // the current language suffix, one group at a time.
                if (audioObject.localized)
                {
                    
                    UnloadAudioSource(type);

                    yield return LoadAudioSourceCoroutine(type);
                }
            }

            // A null callback is allowed here and is simply skipped.
            if(callback != null)
            {
                callback();
            }

        }

        /// <summary>
        /// Writes both lookup tables to the log at error level, listing groups with their members
        /// first and then every ID-to-type entry.
        /// </summary>
        public void DebugLog()
        {
            Debug.LogError("-----AudioDictionary-----");

            foreach (KeyValuePair<AudioSourceType, Dictionary<string, GameObject>> type_audioGroup in audioObjectLUT)
            {
                Debug.LogError("Type: " + type_audioGroup.Key.ToString());

                foreach (KeyValuePair<string, GameObject> audioInfo in type_audioGroup.Value)
                {
                    Debug.LogError("[" + type_audioGroup.Key.ToString() + "] [" + audioInfo.Key + "] [" + audioInfo.Value.name + "]");
                }
            }

            Debug.LogError("-----TypeLookupDictionary-----");

            foreach (KeyValuePair<string, AudioSourceType> type_name in typeLUT)
            {
                Debug.LogError("[" + type_name.Key + "] [" + type_name.Value.ToString() + "]");
            }
        }
    }
}
