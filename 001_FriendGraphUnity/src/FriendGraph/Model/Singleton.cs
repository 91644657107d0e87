using UnityEngine;

namespace FriendGraph.Model
{
    /// <summary>One instance of T in the scene: the one found, or a new object holding it.</summary>
    public class Singleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // Unity's == null is also true for a destroyed object, so a destroyed instance is
                // looked up or created again.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        _instance = go.AddComponent<T>();
                        // Only a created instance survives scene loads; a found one keeps its own
                        // lifetime.
                        DontDestroyOnLoad(go);
                    }
                }
                return _instance;
            }
        }

        /// <summary>
        /// Unlike Instance, this never searches for or creates anything.
        /// </summary>
        public static bool HasInstance => _instance != null;
    }
}
