/*
 * Implements IVad as a component whose initialize, dispose and detection steps do nothing;
 * IsSpeaking always returns false and GetInputDataLength returns -1.
 */
using UnityEngine;

namespace VRPrototype.VoiceRecognition.Utilities
{
    public class BraribexVad : MonoBehaviour, IVad
    {
        public void Initialize(IAudioResource audioResource, IMultiThreadDataBase<float[]> multiThreadQueue)
        {
            
        }

        public void Dispose()
        {
        }

        public bool IsSpeaking()
        {
            return false;
        }

        private void DoVad() 
        {
            
        }   

        public int GetInputDataLength()
        {
            return -1;
        }     
    }
}
