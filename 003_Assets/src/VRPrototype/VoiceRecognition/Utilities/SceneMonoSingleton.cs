using UnityEngine;

namespace VRPrototype.VoiceRecognition.Utilities
{
    /// <summary>
    /// Singleton that lives in the current scene: the instance in the scene, or a new object created on first use.
    /// It is not kept across scene loads.
    /// </summary>
    public class SceneMonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                // Unity reports a destroyed object as null, so after a scene unload the next
                // access looks up or creates a new one.
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        GameObject singletonObj = new GameObject(typeof(T).Name);
                        instance = singletonObj.AddComponent<T>();
                    }
                }
                return instance;
            }
        }

        /// <summary>
        /// Unlike Instance, never creates one.
        /// </summary>
        public static bool HasInstance
        {
            get { return instance != null; }
        }
    }
}
