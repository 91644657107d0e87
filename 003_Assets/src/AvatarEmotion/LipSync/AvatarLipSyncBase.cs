/*
 * Template for lip-sync components: subclasses set up in Init, called from Awake, and apply mouth
 * weights in DoUpdate, called from LateUpdate after every Update of the frame.
 */
using UnityEngine;

namespace AvatarEmotion.LipSync
{
    public abstract class AvatarLipSyncBase : MonoBehaviour
    {
        private void Awake()
        {
            Init();
        }

        private void LateUpdate()
        {
            DoUpdate();
        }

        protected abstract void Init();

        protected abstract void DoUpdate();
    }
}
