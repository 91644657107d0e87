/*
 * A ScriptableObject asset that holds UI sound settings for each button type and plays them
 * through the shared PDSSyncMenuSFX source. Play looks up the ButtonAudioInfo for a button type
 * and picks the clip data for the pointer event. It then copies clip, pitch, volume, spatial blend
 * and mixer group onto that single source and plays it after a delay. Because every call reuses
 * the same source, each call overwrites the settings left by the previous one.
 */
using CommonComponent;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using VRMeeting.SyncMenu;

[CreateAssetMenu(menuName = "Audio UI Controller Settings")]
public class AudioUiController : SingletonScriptableObject<AudioUiController>
{
    [Serializable]
    public class UiSFXData
    {
        /// <summary>
        /// A null clip makes Play return without sound.
        /// </summary>
        public AudioClip AudioClip;

        public bool IsPitched;
        public bool RandomPitch;

        [Range(0f, 1f)]
        public float Volume = 1;
        [Range(-3f, 3f)]
        public float Pitch = 1;
        [Range(-3f, 3f)]
        public float MinPitch = 1;
        [Range(-3f, 3f)]

        public float MaxPitch = 1;
        [Range(0f, 1f)]
        public float SpatialBlend;
        [Range(0f, 1f)]
        public float ReverbZoneMix;

        public AudioMixerGroup MixerGroup;
        public float Delay;
    }

    [Serializable]
    public class ButtonAudioInfo
    {
        public ButtonAudioType Type;
        public UiSFXData PointerEnter;
        public UiSFXData PointerClick;
        public UiSFXData PointerExit;
        public UiSFXData PointerClickUp;
    }

    [Serializable]
    public enum ButtonAudioType
    {
        SummonPDS,
        Wedge,
        WedgeDetailButton
    }

    [Serializable]
    public enum PointerType
    {
        Click,
        Enter,
        Exit,
        ClickUp
    }

    public ButtonAudioInfo[] ButtonInfo;

    public ButtonAudioInfo GetAudioInfo(ButtonAudioType type)
    {
        // Returns the first entry whose Type matches, or null if there is none; later entries with
        // the same Type are ignored.
        return ButtonInfo.FirstOrDefault(i => i.Type == type);
    }

    public UiSFXData GetUiSFXData(ButtonAudioInfo info, PointerType eventType)
    {
        // Returns null for an empty slot or an undefined enum value, and Play treats both as
        // silence.
        switch (eventType)
        {
            case PointerType.Click:
                return info.PointerClick;
            case PointerType.Enter:
                return info.PointerEnter;
            case PointerType.Exit:
                return info.PointerExit;
            case PointerType.ClickUp:
                return info.PointerClickUp;
            default:
                return null;
        }
    }

    public void Play(ButtonAudioType type, PointerType eventType)
    {
        // With no shared source, nothing plays and nothing is logged; only a missing info entry
        // logs a warning.
        if (PDSSyncMenuSFX.Instance == null)
        {
            return;
        }

        var source = PDSSyncMenuSFX.Instance.Source;

        if (source == null)
        {
            return;
        }

        var info = GetAudioInfo(type);
        if (info == null)
        {
            Debug.LogWarning("Could not find audio info for " + type);
            return;
        }

        var uiSFXData = GetUiSFXData(info, eventType);
        if (uiSFXData == null || uiSFXData.AudioClip == null)
        {
            return;
        }

        source.clip = uiSFXData.AudioClip;
        // When IsPitched is false, pitch is reset to 1 so that a random pitch from an earlier call
        // does not carry over.
        if (uiSFXData.IsPitched)
        {
            if (uiSFXData.RandomPitch)
            {
                // Float Random.Range can return any value from MinPitch to MaxPitch, e.g. 0.9 to
                // 1.1.
                source.pitch = UnityEngine.Random.Range(uiSFXData.MinPitch, uiSFXData.MaxPitch);
            }
            else
            {
                source.pitch = uiSFXData.Pitch;
            }
        }
        else
        {
            source.pitch = 1;
        }
        source.volume = uiSFXData.Volume;
        /*
         * 如果選用的音效是 3D 音效，對於後續在專案中檔案的附加 3D 的設定，也就是說rolloffMode，minDistance的設定都能正常工作，
         * 且可以衰減，表現正確。
         * 就只差於最早選用選的是 2D的音效檔，後續附到的才都不會是正確的3D。
         */
        source.spatialBlend = uiSFXData.SpatialBlend;
        // Clearing the group to null when none is set keeps an earlier call's mixer group from
        // carrying over.
        if (uiSFXData.MixerGroup != null)
        {
            source.outputAudioMixerGroup = uiSFXData.MixerGroup;
        }
        else
        {
            source.outputAudioMixerGroup = null;
        }

        // Delay is in seconds.
        source.PlayDelayed(uiSFXData.Delay);
    }
}
