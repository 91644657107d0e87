/*
 * Binds one music-player panel to the shared MusicInPersonalSpaceController. After Init it mirrors
 * the controller's play state and volume in the view and forwards button and slider input back to
 * the controller. Until Init receives a controller, every command logs an error and returns, and
 * OnDestroy skips unsubscribing. OnEnable and OnDisable raise paired focus and leave-focus events
 * tagged with this GameObject's instance id.
 */
using UnityEngine;
using VRMeeting.Events.UI;
using VRMeeting.SyncUiObj;

namespace VRMeeting.Lofi
{
    public class LofiMusicPlayerHandler : MonoBehaviour
    {
        [SerializeField] protected LofiMusicPlayerView view;
        [SerializeField] protected VRMeetingUGUICurvedSliderColliderHandler sliderColliderHandler;

        protected MusicInPersonalSpaceController musicInPersonalSpaceController;

        /// <summary>
        /// Becomes true only after Init gets a non-null controller. It gates every command and the
        /// unsubscription in OnDestroy.
        /// </summary>
        protected bool isInitialze;

        /// <summary>
        /// A null controller leaves the handler uninitialised. After subscribing, the view is
        /// synced by hand because changes made before subscription were never delivered.
        /// </summary>
        public void Init(MusicInPersonalSpaceController musicInPersonalSpaceController)
        {
            if(musicInPersonalSpaceController == null)
            {
                Debug.LogError(string.Format("[{0}][Init] musicInPersonalSpaceController is null", GetType().Name));
                return;
            }

            this.musicInPersonalSpaceController = musicInPersonalSpaceController;
            musicInPersonalSpaceController.OnMusicStatusChanged += OnMusicStatusChanged;
            musicInPersonalSpaceController.OnMusicVolumeChanged += OnMusicVolumeChanged;

            sliderColliderHandler.SliderValueChanged += OnSelfSliderValueChanged;

            view.SetAudioVolume(musicInPersonalSpaceController.GetVolume());
            // True means paused, the same meaning OnMusicStatusChanged uses.
            view.SetPlayPause(!musicInPersonalSpaceController.IsPlay());

            isInitialze = true;
        }

        /// <summary>
        /// Refreshes the view once Init has stored a controller. The focus tag must be built
        /// exactly as in OnDisable so the leave event pairs with it.
        /// </summary>
        protected virtual void OnEnable()
        {
            Debug.Log(string.Format("[{0}][OnEnable]", GetType().Name));
            if (musicInPersonalSpaceController != null)
            {
                view.SetAudioVolume(musicInPersonalSpaceController.GetVolume());
                view.SetPlayPause(!musicInPersonalSpaceController.IsPlay());
            }
            CommonComponent.EventBus.TriggerEvent(new MenuFocusEvent("LofiMusicPlayerHandler -- "+gameObject.GetInstanceID().ToString()));
        }

        protected void OnDisable()
        {
            Debug.Log(string.Format("[{0}][OnDisable]", GetType().Name));
            CommonComponent.EventBus.TriggerEvent(new MenuLeaveFocusEvent("LofiMusicPlayerHandler -- " + gameObject.GetInstanceID().ToString()));
        }

        private void OnDestroy()
        {
            if (!isInitialze)
                return;

            musicInPersonalSpaceController.OnMusicStatusChanged -= OnMusicStatusChanged;
            musicInPersonalSpaceController.OnMusicVolumeChanged -= OnMusicVolumeChanged;

            sliderColliderHandler.SliderValueChanged -= OnSelfSliderValueChanged;
        }

        /// <summary>
        /// Play shows false and Pause shows true. Any other status turns on the loading indicator,
        /// which this method never turns off.
        /// </summary>
        private void OnMusicStatusChanged(object sender, MusicInPersonalSpaceController.Status status)
        {
            Debug.Log(string.Format("[{0}][OnMusicStatusChanged] status:{1}", GetType().Name, status.ToString()));
            switch (status)
            {
                case MusicInPersonalSpaceController.Status.Play:
                    view.SetPlayPause(false);
                    break;

                case MusicInPersonalSpaceController.Status.Pause:
                    view.SetPlayPause(true);
                    break;

                default:
                    view.SetIsLoading(true);
                    break;
            }
        }

        private void OnMusicVolumeChanged(object sender, int nowVolume)
        {
            Debug.Log(string.Format("[{0}][OnMusicVolumeChanged] nowVolume:{1}", GetType().Name, nowVolume));
            view.SetAudioVolume(nowVolume);
        }

        /// <summary>
        /// Changes only the view's mute state, not the controller's. The cast truncates: a slider
        /// value of 0.7 gives 0 and mutes, while 1.2 gives 1 and unmutes.
        /// </summary>
        public void OnVolumeChanged()
        {
            if ((int)view.GetAudioVolume() == 0)
            {
                view.SetMute(true);
                return;
            }

            view.SetMute(false);
        }

        /// <summary>
        /// The cast truncates the slider value, so 45.9 is sent to the controller as volume 45.
        /// </summary>
        private void OnSelfSliderValueChanged(object obj, VRMeetingUGUICurvedSliderColliderHandler.SliderValueChangedEventArgs args)
        {
            Debug.Log(string.Format("[{0}][OnMusicVolumeChanged] nowVolume:{1}", GetType().Name, args.sliderValue));
            if (!isInitialze)
            {
                Debug.LogError(string.Format("[{0}][OnMusicVolumeChanged] isInitialze false return", GetType().Name));
                return;
            }
            musicInPersonalSpaceController.SetVolume((int)args.sliderValue, true);
        }

        public void Play()
        {
            if (!isInitialze)
            {
                Debug.LogError(string.Format("[{0}][Play] isInitialze false return", GetType().Name));
                return;
            }
            musicInPersonalSpaceController.Play(true);
        }

        public void Pause()
        {
            if (!isInitialze)
            {
                Debug.LogError(string.Format("[{0}][Pause] isInitialze false return", GetType().Name));
                return;
            }
            musicInPersonalSpaceController.Pause(true);
        }

        public void Previous()
        {
            if (!isInitialze)
            {
                Debug.LogError(string.Format("[{0}][Previous] isInitialze false return", GetType().Name));
                return;
            }
            musicInPersonalSpaceController.Previous();
        }

        public void Next()
        {
            if (!isInitialze)
            {
                Debug.LogError(string.Format("[{0}][Next] isInitialze false return", GetType().Name));
                return;
            }
            musicInPersonalSpaceController.Next();
        }


        /// <summary>
        /// Guards against calls before Init, then mutes through the controller.
        /// </summary>
        public void SetMute()
        {
            if (!isInitialze)
            {
                Debug.LogError(string.Format("[{0}][SetMute] isInitialze false return", GetType().Name));
                return;
            }
            musicInPersonalSpaceController.SetMute(true);
        }

        public void SetUnMute()
        {
            if (!isInitialze)
            {
                Debug.LogError(string.Format("[{0}][SetUnMute] isInitialze false return", GetType().Name));
                return;
            }
            musicInPersonalSpaceController.SetMute(false);
        }
    }
}
