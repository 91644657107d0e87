/*
 * Gives lazy access to the LIVManager in the scene: the first read searches for an active instance
 * and caches it, and if none exists it logs an error and returns null.
 */
namespace CommonComponent
{
    using UnityEngine;

    public class LIVManager : MonoBehaviour
    {
        private static LIVManager livManager;

        public static LIVManager instance
        {
            get
            {
                if (!livManager)
                {
                    livManager = FindObjectOfType(typeof(LIVManager)) as LIVManager;

                    if (!livManager)
                    {
                        Debug.LogError("There need to be one active LIVManager script on a GameObject in your scene.");
                    }
                }

                return livManager;
            }
        }
    }

}
