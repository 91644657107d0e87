using System;
using System.Collections.Generic;
using UnityEngine;
using VRPrototype.VoiceRecognition.Utilities;

namespace VRPrototype.VoiceRecognition.SpeechToTextService
{
    /// <summary>
    /// Creates and keeps the speech to text machines (a handler of the chosen service and its recognition interface) by id
    /// </summary>
    public class SpeechToTextRecognitionManager : SceneMonoSingleton<SpeechToTextRecognitionManager>
    {
        [SerializeField]
        private bool createDefaultMachine = false;

        [SerializeField]
        private SpeechToTextRecognitionMethod defaultSpeechToTextMethod = SpeechToTextRecognitionMethod.GoogleNonStreaming;

        /// <summary>
        /// At most one machine per id; RegisterMachine refuses a taken id.
        /// </summary>
        private readonly Dictionary<string, SpeechToTextRecognition> registeredMachines = new Dictionary<string, SpeechToTextRecognition>();
        /// <summary>
        /// Handlers created for machines with their own instance, by machine id; UnregisterMachine
        /// destroys their objects.
        /// </summary>
        private readonly Dictionary<string, SpeechToTextHandler> instanceHandlers = new Dictionary<string, SpeechToTextHandler>();

        // handlers shared by the machines registered without an own instance, one per method
        private readonly Dictionary<SpeechToTextRecognitionMethod, SpeechToTextHandler> sharedHandlers = new Dictionary<SpeechToTextRecognitionMethod, SpeechToTextHandler>();

        private string defaultMachineID;
        private SpeechToTextRecognition _defaultRecognition;

        public SpeechToTextRecognition DefaultRecognition { get { return _defaultRecognition; } }

        public Dictionary<string, SpeechToTextRecognition> RegisteredMachines { get { return registeredMachines; } }

        private void Awake()
        {
            // Instance ids are unique among live objects, so this id cannot clash with the ids
            // proxy components take from their own instance ids.
            defaultMachineID = GetInstanceID().ToString();
            if (createDefaultMachine)
            {
                // The default machine uses the method's shared handler, as do other machines
                // registered with useHandlerInstance false.
                RegisterMachine(defaultMachineID, defaultSpeechToTextMethod, out _defaultRecognition, false);
                Debug.Log("[SpeechToTextRecognitionManager::Awake] init default recognition machine");
            }
        }

        /// <summary>
        /// Set up a speech to text machine of the method.
        /// With useHandlerInstance false the machines of one method share one handler (for platforms that record one microphone only);
        /// such a machine must not be unregistered while it recognizes.
        /// </summary>
        public bool RegisterMachine(string id, SpeechToTextRecognitionMethod method, out SpeechToTextRecognition recognition, bool useHandlerInstance = true)
        {
            recognition = null;
            // Empty or taken ids fail before anything is created, and recognition stays null.
            if (string.IsNullOrEmpty(id) || registeredMachines.ContainsKey(id))
            {
                Debug.LogWarningFormat("[SpeechToTextRecognitionManager::RegisterMachine] id: {0} is empty or registered, abort...", id);
                return false;
            }

            SpeechToTextHandler handler;
            if (useHandlerInstance)
            {
                // Each own handler lives on its own child object, so destroying that object
                // removes only this machine's handler.
                GameObject handlerObj = new GameObject("SpeechToTextHandler_" + id);
                handlerObj.transform.SetParent(transform, false);
                handler = AddHandler(handlerObj, method);
                if (handler == null)
                {
                    // The empty child object is dropped when the method's handler type is not
                    // available.
                    Destroy(handlerObj);
                    return false;
                }
                instanceHandlers.Add(id, handler);
            }
            else
            {
                // The method's shared handler is created once on the manager's own object and
                // reused; the null check also catches a destroyed component, which Unity compares
                // equal to null.
                if (!sharedHandlers.TryGetValue(method, out handler) || handler == null)
                {
                    handler = AddHandler(gameObject, method);
                    if (handler == null)
                    {
                        return false;
                    }
                    // UnregisterMachine never removes shared handlers; they live as long as the
                    // manager.
                    sharedHandlers[method] = handler;
                }
            }

            recognition = new SpeechToTextRecognition(handler);
            registeredMachines.Add(id, recognition);
            return true;
        }

        public bool UnregisterMachine(string id)
        {
            SpeechToTextRecognition recognition;
            if (id == null || !registeredMachines.TryGetValue(id, out recognition))
            {
                Debug.LogWarningFormat("[SpeechToTextRecognitionManager::UnregisterMachine] id: {0} has already been unregistered, abort...", id);
                return false;
            }

            // Destroy stops the handler, so unregistering a machine on a shared handler stops
            // recognition for every machine sharing it.
            recognition.Destroy();

            SpeechToTextHandler handler;
            if (instanceHandlers.TryGetValue(id, out handler))
            {
                if (handler != null)
                {
                    Destroy(handler.gameObject);
                }
                instanceHandlers.Remove(id);
            }

            registeredMachines.Remove(id);
            // Keeps DefaultRecognition from returning an unregistered machine.
            if (id == defaultMachineID)
            {
                _defaultRecognition = null;
            }
            return true;
        }

        // handler class of each method
        private static readonly Dictionary<SpeechToTextRecognitionMethod, string> HandlerTypeNames = new Dictionary<SpeechToTextRecognitionMethod, string>
        {
            { SpeechToTextRecognitionMethod.GoogleNonStreaming, "VRPrototype.VoiceRecognition.SpeechToTextService.GoogleNonStreamingSpeechToTextHandler" },
            { SpeechToTextRecognitionMethod.IBMWatsonStreaming, "VRPrototype.VoiceRecognition.SpeechToTextService.WatsonStreamingSpeechToTextHandler" },
            { SpeechToTextRecognitionMethod.IBMWatsonNonStreaming, "VRPrototype.VoiceRecognition.SpeechToTextService.WatsonNonStreamingSpeechToTextHandler" },
        };

        private static SpeechToTextHandler AddHandler(GameObject target, SpeechToTextRecognitionMethod method)
        {
            string typeName;
            // Looked up by name, so a handler class absent from the build gives null at run time
            // rather than a compile error; Type.GetType with a name lacking an assembly searches
            // only the calling assembly and mscorlib.
            Type handlerType = HandlerTypeNames.TryGetValue(method, out typeName) ? Type.GetType(typeName) : null;
            // A type that exists but does not derive from SpeechToTextHandler is rejected too.
            if (handlerType == null || !typeof(SpeechToTextHandler).IsAssignableFrom(handlerType))
            {
                Debug.LogErrorFormat("[SpeechToTextRecognitionManager::AddHandler] method {0} is not available in this build", method);
                return null;
            }
            return target.AddComponent(handlerType) as SpeechToTextHandler;
        }
    }
}
