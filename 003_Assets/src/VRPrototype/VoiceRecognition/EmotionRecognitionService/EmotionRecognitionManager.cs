using UnityEngine;

using System.Linq;

using System.Collections.Generic;

using VRPrototype.VoiceRecognition.Definitions;

using VRPrototype.VoiceRecognition.SpeechToTextService;

using VRPrototype.VoiceRecognition.Utilities;

namespace VRPrototype.VoiceRecognition.EmotionRecognitionService
{
    /// <summary>
    ///
    /// Manager class to manage emotion recognition service.
    /// This class implement and manage "emotionRecognition" service.
    ///
    /// </summary>
    public class EmotionRecognitionManager : SceneMonoSingleton<EmotionRecognitionManager>
    {
        /// <summary>
        /// This is read only in Awake, so changing it later neither creates nor removes the default
        /// machine.
        /// </summary>
        [SerializeField]
        private bool createDefaultMachine = false;

        [SerializeField]
        private EmotionRecognitionMethod defaultEmotionRecognitionMethod;

        [SerializeField]
        private SpeechToTextRecognitionMethod defaultSpeechToTextMethod;


        // registered machine dictionary
        // we use string as key for flexible 
        private Dictionary<string, EmotionRecognition> registeredMachines = new Dictionary<string, EmotionRecognition>();

        // non-instance handler dictionary
        private Dictionary<string, EmotionRecognitionHandler> nonInstanceHandlers = new Dictionary<string, EmotionRecognitionHandler>();


        // default machine, make sure this object is an singleton
        private string defaultMachineID;

        private EmotionRecognition _defaultRecognition;

        /// <summary>
        /// This is null until Awake has run. It stays null when createDefaultMachine is off or the
        /// default registration fails.
        /// </summary>
        public EmotionRecognition DefaultRecognition
        {
            get
            {
                return _defaultRecognition;
            }
        }

        /// <summary>
        /// The default machine is keyed by this object's instance ID string and registered in
        /// Awake, so DefaultRecognition is set before any Start runs in the same scene load.
        /// </summary>
        private void Awake()
        {
            // create a defautl machine for other classes to access
            defaultMachineID = GetInstanceID().ToString();
            InitDefaultHandler();
        }

        private void InitDefaultHandler()
        {
            if (createDefaultMachine)
            {
                // No audio source is given, so the default handler recognizes its speech to text's
                // own recording, and that speech to text handler is kept without an instance.
                RegisterMachine(defaultMachineID, defaultEmotionRecognitionMethod, out _defaultRecognition, true, 
                    null, defaultSpeechToTextMethod,  false);
                Debug.Log("[EmotionRecognitionManager::InitDefaultHandler] init default recognition machine");
            }
        }

        /// <summary>
        ///
        /// Setup a emotion recognition handler machine, abstract implementation section
        ///
        /// </summary>
        /// <param name="id">
        /// The handler machine id, use for management purpose
        /// </param>
        /// <param name="emotionRecognitionMethod">
        /// The method which machine could implement
        /// </param>
        /// <param name="emotionRecognition">
        /// Return instance category public interface      
        /// </param>
        /// <param name="audioRingBuffer">
        /// The ring buffer which will be use for recognition handler component for ringbuffer recognition method      
        /// </param>
        /// <param name="useEmotionHandlerInstance">
        /// By default it is true, user can assign false to let the manager not keep instance recording this recognition handler.
        /// This pattern could be useful for some precise platform, e.g. android, which doesn't support multiple emotion detection.
        /// Since this setup is not able to uses for store identified instance component, 
        /// also it could be necessary to design non-hashable emotion recognition method
        /// <b>
        /// Warning: if the manager using instanceless emotion recognition handler, 
        /// the manager is not allow to unregistered the machine while the emotion recognition is turned on,
        /// because we are not able to identify which component to disable while unregistering invoked and it rely on hash 
        /// </b>
        /// </param>
        /// <param name="defineSampleStep">
        /// By default it is false, let speech to text services to decide sampling step size, otherwise user could define sample step size here
        /// </param>
        /// <param name="sampleSteps">
        /// The steps to sampling pcm data from times of audioSource
        /// For example, a 44.1k audioSource with a 160 size sampling steps, the actual sampling rate will be 1k
        /// The pcm double format accept range -1 to 1
        /// </param>
        /// <return>
        /// Return the register is success, if id is duplicated or audioRingBuffer is not available return false
        /// </return>
        public bool RegisterMachine(string id, EmotionRecognitionMethod emotionRecognitionMethod, out EmotionRecognition emotionRecognition, AudioRingBuffer audioRingBuffer, bool useEmotionHandlerInstance = true, bool defineSampleStep = false, int sampleSteps = 25600)
        {
            // exception handling


            if (registeredMachines.ContainsKey(id))
            {
                // A duplicate id is rejected before anything is created, so the machine already
                // under that id is left untouched. A null id makes ContainsKey throw.
                emotionRecognition = null;
                Debug.LogWarningFormat("[EmotionRecognitionManager::RegisterMachine] id: {0} has been registered, abort...", id);
                return false;
            }

            if (audioRingBuffer == null)
            {
                emotionRecognition = null;
                Debug.LogWarningFormat("[EmotionRecognitionManager::RegisterMachine] audioRingBuffer is null, abort...");
                return false;
            }

            // Speech to text is fixed to GoogleNonStreaming with its own instance here. The step
            // is 0 unless defineSampleStep is set, so with the defaults 0 is passed, not 25600.
            bool isSucceed = false;
            emotionRecognition = null;
            // register emotion 
            isSucceed = CreateHandler(id, emotionRecognitionMethod, out emotionRecognition, useEmotionHandlerInstance,
                SpeechToTextRecognitionMethod.GoogleNonStreaming, true, audioRingBuffer, defineSampleStep ? sampleSteps : 0);

            if (!isSucceed)
            {
                Debug.LogErrorFormat("[EmotionRecognitionManager::RegisterMachine] id: {0} unexpected exceptions, abort...", id);
            }


            // The id is recorded only after the handler exists, so a failed registration leaves no
            // entry and the same id can be tried again.
            if (isSucceed)
            {
                registeredMachines.Add(id, emotionRecognition);
            } // end if

            return isSucceed;
        } // end RegisterMachine


        /// <summary>
        ///
        /// Setup a emotion recognition handler machine, web service implementation section
        ///
        /// </summary>
        /// <param name="id">
        /// The handler machine id, use for management purpose
        /// </param>
        /// <param name="emotionRecognitionMethod">
        /// The method which machine could implement     
        /// </param>
        /// <param name="emotionRecognition">
        /// Return instance category public interface      
        /// </param>
        /// <param name="useEmotionHandlerInstance">
        /// By default it is true, user can assign false to let the manager not keep instance recording this recognition handler.
        /// This pattern could be useful for some precise platform, e.g. android, which doesn't support multiple emotion detection.
        /// Since this setup is not able to uses for store identified instance component, 
        /// also it could be necessary to design non-hashable emotion recognition method
        /// <b>
        /// Warning: if the manager using instanceless emotion recognition handler, 
        /// the manager is not allow to unregistered the machine while the emotion recognition is turned on,
        /// because we are not able to identify which component to disable while unregistering invoked and it rely on hash 
        /// </b>
        /// </param>
        /// <param name="audioSource">
        /// The audio source which will be use for recognition handler component      
        /// </param>
        /// <param name="speechToTextMethod">
        /// The method for doing speech to text i.e. utilize emotion service      
        /// </param>
        /// <param name="useSpeechToTextHandlerInstance">
        /// By default it is true, user can assign false to let the manager not keep instance recording this recognition handler.
        /// This pattern could be useful for some precise platform, e.g. android, which doesn't support multiple emotion detection.
        /// Since this setup is not able to uses for store identified instance component, 
        /// also it could be necessary to design non-hashable speech to text method
        /// <b>
        /// Warning: if the manager using instanceless emotion recognition handler, 
        /// the manager is not allow to unregistered the machine while the emotion recognition is turned on,
        /// because we are not able to identify which component to disable while unregistering invoked and it rely on hash 
        /// </b>
        /// </param>
        /// <return>
        /// Return the register is success, if id is duplicated return false
        /// </return>
        public bool RegisterMachine(string id, EmotionRecognitionMethod emotionRecognitionMethod, out EmotionRecognition emotionRecognition, 
            bool useEmotionHandlerInstance = true, AudioSource audioSource = null, 
            SpeechToTextRecognitionMethod speechToTextMethod = SpeechToTextRecognitionMethod.GoogleNonStreaming, bool useSpeechToTextHandlerInstance = true)
        {
            // exception handling
            if (registeredMachines.ContainsKey(id))
            {
                emotionRecognition = null;
                Debug.LogWarningFormat("[EmotionRecognitionManager::RegisterMachine] id: {0} has been registered, abort...", id);
                return false;
            }

            // This is only a warning, and registration goes on with the non-instance setting as
            // asked.
            if(!useEmotionHandlerInstance && emotionRecognitionMethod == EmotionRecognitionMethod.GoogleNonStreaming)
            {
                Debug.LogWarningFormat("[EmotionRecognitionManager::RegisterMachine] Method {0} does not support non-instance handler, continue...", emotionRecognitionMethod);
            }


            // A null audio source passes no resource, so the handler falls back to its speech to
            // text's recording. The step here is always 0.
            bool isSucceed = false;
            emotionRecognition = null;
            // register emotion 
            isSucceed = CreateHandler(id, emotionRecognitionMethod, out emotionRecognition, useEmotionHandlerInstance,
                speechToTextMethod, useSpeechToTextHandlerInstance, audioSource != null ? new AudioSourceResource(audioSource) : null, 0);

            if (!isSucceed)
            {
                Debug.LogErrorFormat("[EmotionRecognitionManager::RegisterMachine] id: {0} unexpected exceptions, abort...", id);
            }


            if (isSucceed)
            {
                registeredMachines.Add(id, emotionRecognition);
            } // end if

            return isSucceed;
        } // end RegisterMachine


        // Creates the handler component of the method (its speech to text settings set before it wakes), on its own object kept by
        // the manager, or, without a handler instance, one the manager recycles at unregistering; the audio it recognizes is the
        // resource given (sampled in steps of that size when one is given), else its speech to text's own recording (the microphone).
        private bool CreateHandler(string id, EmotionRecognitionMethod method, out EmotionRecognition emotionRecognition, bool useEmotionHandlerInstance,
            SpeechToTextRecognitionMethod speechToTextMethod, bool useSpeechToTextHandlerInstance, IAudioResource audioResource, int sampleStep)
        {
            emotionRecognition = null;
            // Only GoogleNaturalLanguageProcessing can be built, so every other method,
            // GoogleNonStreaming included, fails registration here.
            if (method != EmotionRecognitionMethod.GoogleNaturalLanguageProcessing)
            {
                Debug.LogErrorFormat("[EmotionRecognitionManager::CreateHandler] method {0} is not available in this build", method);
                return false;
            }

            GameObject handlerObject = new GameObject("EmotionRecognitionHandler_" + id);
            // The object starts inactive so the component's Awake is deferred until
            // SetActive(true), after its speech to text settings are assigned. Reordering these
            // lines would wake it with the default settings.
            handlerObject.SetActive(false);
            // It is parented under the manager without keeping world position, so it is destroyed
            // along with the manager.
            handlerObject.transform.SetParent(transform, false);
            var handler = handlerObject.AddComponent<GoogleNaturalLanguageEmotionRecognitionHandler>();
            handler.SpeechRecognitionMethod = speechToTextMethod;
            handler.UseSpeechToTextInstance = useSpeechToTextHandlerInstance;
            handlerObject.SetActive(true);
            // Setup runs only when a resource is given. On failure the whole object is destroyed
            // at frame end and nothing is recorded, so the id stays free.
            if (audioResource != null && !handler.Setup(audioResource, sampleStep))
            {
                Destroy(handlerObject);
                return false;
            }

            // Instance handlers are reached only through the returned EmotionRecognition, and only
            // non-instance ones are kept here for unregistering. The id cannot already be present,
            // since registeredMachines was checked and both maps drop the id together.
            if (!useEmotionHandlerInstance)
            {
                nonInstanceHandlers.Add(id, handler);
            }
            emotionRecognition = new EmotionRecognition(handler);
            return true;
        }

        /// <summary>
        ///
        /// Unregistered the specific emotion recognition handler machine
        ///
        /// </summary>
        /// <param name="id">
        /// The handler machine id, use for management purpose
        /// </param>
        /// <return>
        /// Return the unregister is success
        /// </return>
        public bool UnregisterMachine(string id)
        {
            // exception handling
            if (!registeredMachines.ContainsKey(id))
            {
                // An unknown id changes nothing and returns false.
                Debug.LogWarningFormat("[EmotionRecognitionManager::UnregisterMachine] id: {0} has already been unregistered, abort...", id);
                return false;
            }

            // destroy instance object manager
            registeredMachines[id].Destroy();

            // The wrapper has been destroyed at this point. Next the non-instance handler is
            // recycled, then the id is dropped from both maps.
            if (nonInstanceHandlers.ContainsKey(id))
            {
                // The whole object is destroyed only when it is not the manager's own object.
                // Otherwise only the component is removed, so the manager itself survives.
                if (nonInstanceHandlers[id] != null && nonInstanceHandlers[id].gameObject != gameObject)
                {
                    Destroy(nonInstanceHandlers[id].gameObject);
                }
                else
                {
                    Destroy(nonInstanceHandlers[id]);
                }

                nonInstanceHandlers.Remove(id);
                Debug.LogFormat("[EmotionRecognitionManager::UnregisterMachine] id: {0}, using non-instance handler, recycle handler ", id);
            }


            // de-register the registered machine object
            registeredMachines.Remove(id);

            return true;
        } // end UnregisterMachine

    } // end EmotionRecognitionManager class
} // end VRPrototype.VoiceRecognition.EmotionRecognitionService namespace
