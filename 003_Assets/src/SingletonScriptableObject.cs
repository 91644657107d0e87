using UnityEngine;

/// <summary>
/// Base class for ScriptableObject singletons loaded lazily from Resources. The asset file name
/// must equal the subclass name, so a class Foo needs Resources/Foo. Instance is null outside play
/// mode, while quitting, or when the asset is missing.
/// </summary>
public class SingletonScriptableObject<T> : ScriptableObject where T : SingletonScriptableObject<T>
{
    /// <summary>
    /// Singleton object instance
    /// </summary>
    public static T Instance
    {
        get
        {
            Initialize();
            return s_instance;
        }
    }

    /// <summary>
    /// The loaded singleton instance
    /// </summary>
    private static T s_instance = null;
    /// <summary>
    /// To check if the application is quiting
    /// </summary>
    private static bool s_isApplicationQuitting = false;
    /// <summary>
    /// Lock obj for thread
    /// </summary>
    private static System.Object s_lock = new System.Object();

    /// <summary>
    /// To initialize the class
    /// </summary>
    private static void Initialize()
    {
        // Skip when already loaded, when not playing, or when the game is quitting.
        if (s_instance != null || !Application.isPlaying || s_isApplicationQuitting)
            return;

        lock (s_lock)
        {
            T localInstance = Resources.Load<T>(typeof(T).Name);
            if (localInstance != null)
            {
                s_instance = localInstance;
            }
            else
            {
                // s_instance stays null, so every later Instance access retries the load and logs
                // again.
                Debug.LogWarning("Failed to load " + typeof(T).Name + ". The file name should be the same as the class name.");
            }
        }
    }

    /// <summary>
    /// If singleton is going to destory, allow it to be created again.
    /// </summary>
    protected virtual void OnDestroy()
    {
        if (s_isApplicationQuitting)
            return;
        // Only the registered instance clears the static. Destroying any other copy leaves the
        // singleton in place.
        if (s_instance == this)
        {
            s_instance = default(T);
        }
    }
}
