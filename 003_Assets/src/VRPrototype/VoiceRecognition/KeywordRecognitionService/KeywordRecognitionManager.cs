/*
 * A scene singleton component through SceneMonoSingleton, adding no members itself.
 */
using UnityEngine;

namespace VRPrototype.VoiceRecognition.KeywordRecognitionService
{
    public class KeywordRecognitionManager : Utilities.SceneMonoSingleton<KeywordRecognitionManager>
    {

    }
}
