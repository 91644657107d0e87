using System;
using UniRx;
using UnityEngine;

namespace VRMeeting.EnvironmentTheme
{
    /// <summary>
    /// The environment theme of the room: one preset of scene objects a theme, shown for the current preset index,
    /// and the orb buttons that ask for the next theme.
    /// </summary>
    public class EnvironmentThemeView : MonoBehaviour
    {
        /// <summary>
        /// Unity serializes this class so each theme's name and objects can be set in the
        /// Inspector.
        /// </summary>
        [Serializable]
        public class ThemeSetting
        {
            public string themeName;
            public GameObject[] themeObjects = new GameObject[0];
        }

        public ThemeSetting[] settings = new ThemeSetting[0];

        [SerializeField]
        private GameObject[] orbButtons = new GameObject[0];

        /// <summary>
        /// -1 matches no preset. Because Awake replays this value, every theme object is hidden
        /// until an index is set.
        /// </summary>
        internal IntReactiveProperty currentPresetIndex = new IntReactiveProperty(-1);
        internal IntReactiveProperty currentHostHour = new IntReactiveProperty();
        internal IntReactiveProperty lastClickedOrbBtnIndex = new IntReactiveProperty(-1);

        private readonly Subject<Unit> onOrbButtonClicked = new Subject<Unit>();

        public IObservable<Unit> onOrbButtonClickedAsObservable => onOrbButtonClicked;

        private void Awake()
        {
            // Subscribing replays the current value, so ApplyPreset runs once in Awake. AddTo ends
            // the subscription when this object is destroyed.
            currentPresetIndex.Subscribe(ApplyPreset).AddTo(this);
        }

        private void OnDestroy()
        {
            // Completes the stream so that subscribers end when the view is destroyed.
            onOrbButtonClicked.OnCompleted();
        }

        /// <summary> Called by the orb button of the given index. </summary>
        public void OnOrbButtonClicked(int orbButtonIndex)
        {
            // The click signal carries no index, so the index is stored first. Subscribers then
            // read the clicked button from lastClickedOrbBtnIndex.
            lastClickedOrbBtnIndex.Value = orbButtonIndex;
            onOrbButtonClicked.OnNext(Unit.Default);
        }

        public int OrbButtonCount => orbButtons.Length;

        private void ApplyPreset(int presetIndex)
        {
            if (settings == null)
            {
                return;
            }
            // Objects of preset i are shown only when i equals presetIndex. An index out of range,
            // such as -1, hides them all. A null setting or array is skipped.
            for (int i = 0; i < settings.Length; i++)
            {
                if (settings[i] == null || settings[i].themeObjects == null)
                {
                    continue;
                }
                foreach (GameObject themeObject in settings[i].themeObjects)
                {
                    // Only objects whose state differs are touched.
                    if (themeObject != null && themeObject.activeSelf != (i == presetIndex))
                    {
                        themeObject.SetActive(i == presetIndex);
                    }
                }
            }
        }
    }
}
