/*
 * Wraps a scene-wide Unity AudioMixer and a second, optional environment-sound mixer behind named
 * groups, and maps 0–1 volume values to decibels and back with formulas that differ by group
 * family. InitializeMixer must run first: it caches every group, applies the starting levels and
 * persisted environment settings, and then sets IsInitialized, which gates the per-frame pitch
 * update. SetVolume, GetVolume and LerpVolume share the same dB mapping, capped by the static
 * SoundGroupVolume and MusicGroupVolume. LerpVolume and LerpPitch read the current value, then
 * step toward the target in a coroutine. The environment mixer has its own logarithmic 0–100
 * scale, with volume and mute persisted in PlayerPrefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using CommonComponent;

namespace VRMeeting{
    public class VRMeetingAudioMixerManager : AudioMixerManager
    {
        /// <summary>
        /// When true, Update drives the pitch of the TimeDependent group from Time.timeScale every
        /// frame.
        /// </summary>
        public bool UpdatePitchByTimeScale = true;
        /// <summary>
        /// How strongly slow motion lowers pitch: 0 keeps pitch at 1, 1 makes pitch equal to the
        /// time scale.
        /// </summary>
        [Range(0f, 1f)]
        public float SlowPitchRatio = 1f;

        /// <summary>
        /// Separate mixer for environment sound; every environment method returns early or returns
        /// null/empty when it is not assigned.
        /// </summary>
        [SerializeField]
        UnityEngine.Audio.AudioMixer EnvironmentSoundAudioMxr = null;

        // Constants ==================================================
        // audio mixers
        public const string DefaultGroupName = "Default";
        /// <summary>
        /// Searched for inside the environment mixer when GetMixerGroup is asked for
        /// EnvironmentSoundGroupName.
        /// </summary>
        public const string MasterGroupName = "Master";
        /// <summary>
        /// Prefix of the pitch parameter written by UpdatePitch; the parameter must be exposed on
        /// AudioMxr.
        /// </summary>
        public const string TimeDependentGroupName = "TimeDependent";
        // 2D
        public const string Music2DGroupName = "Music2D";
        public const string Music2D1GroupName = "Music2D-1";
        public const string Music2D2GroupName = "Music2D-2";
        public const string Sound2DGroupName = "Sound2D";
        public const string Sound2D1GroupName = "Sound2D-1";
        public const string Sound2D2GroupName = "Sound2D-2";
        public const string VoiceOver2DGroupName = "VoiceOver2D";
        public const string VoiceOver2D1GroupName = "VoiceOver2D-1";
        // 3D w/o Spatializer
        public const string Audio3DGroupName = "Audio3D";
        public const string Sound3DGroupName = "Sound3D";
        public const string Sound3D1GroupName = "Sound3D-1";
        public const string Sound3D2GroupName = "Sound3D-2";
        public const string VoiceOver3DGroupName = "VoiceOver3D";
        public const string VoiceOver3D1GroupName = "VoiceOver3D-1";
        // 通话3D w/o Spatializer
        public const string Speech3DGroupName = "Speech3D";
        public const string Speech3D1GroupName = "Speech3D-1";
        public const string Speech3D2GroupName = "Speech3D-2";
        // 3D w/ Spatializer
        public const string Audio3DSPGroupName = "Audio3DSP";
        public const string Sound3DSPGroupName = "Sound3DSP";
        public const string Sound3DSP1GroupName = "Sound3DSP-1";
        public const string Sound3DSP2GroupName = "Sound3DSP-2";
        public const string VoiceOver3DSPGroupName = "VoiceOver3DSP";
        public const string VoiceOver3DSP1GroupName = "VoiceOver3DSP-1";
        // 通话3D w/ Spatializer
        public const string Speech3DSPGroupName = "Speech3DSP";
        public const string Speech3DSP1GroupName = "Speech3DSP-1";
        public const string Speech3DSP2GroupName = "Speech3DSP-2";
        // EnvironmentSound
        public const string EnvironmentSoundGroupName = "AudioPcGarden-Master";

        // private member ==================================================
        private bool IsInitialized = false;

        // expose audio groups
        public AudioMixerGroup Music2DGroup { get; private set; }
        /// <summary>
        /// Cached by InitializeMixer and null until then, so GetMixerGroup returns null for every
        /// group before initialization.
        /// </summary>
        public AudioMixerGroup Music2D1Group { get; private set; }
        public AudioMixerGroup Music2D2Group { get; private set; }
        public AudioMixerGroup Sound2DGroup { get; private set; }
        public AudioMixerGroup Sound2D1Group { get; private set; }
        public AudioMixerGroup Sound2D2Group { get; private set; }
        public AudioMixerGroup Audio3DGroup { get; private set; }
        public AudioMixerGroup Sound3DGroup { get; private set; }
        public AudioMixerGroup Sound3D1Group { get; private set; }
        public AudioMixerGroup Sound3D2Group { get; private set; }
        public AudioMixerGroup VoiceOver2DGroup { get; private set; }
        public AudioMixerGroup VoiceOver2D1Group { get; private set; }
        public AudioMixerGroup VoiceOver3DGroup { get; private set; }
        public AudioMixerGroup VoiceOver3D1Group { get; private set; }
        public AudioMixerGroup Speech3DGroup { get; private set; }
        public AudioMixerGroup Speech3D1Group { get; private set; }
        public AudioMixerGroup Speech3D2Group { get; private set; }
        public AudioMixerGroup Audio3DSPGroup { get; private set; }
        public AudioMixerGroup Sound3DSPGroup { get; private set; }
        public AudioMixerGroup Sound3DSP1Group { get; private set; }
        public AudioMixerGroup Sound3DSP2Group { get; private set; }
        public AudioMixerGroup VoiceOver3DSPGroup { get; private set; }
        public AudioMixerGroup VoiceOver3DSP1Group { get; private set; }
        public AudioMixerGroup Speech3DSPGroup { get; private set; }
        public AudioMixerGroup Speech3DSP1Group { get; private set; }
        public AudioMixerGroup Speech3DSP2Group { get; private set; }

        // EnvironmentSound
        const string PlayerPrefsEnvironmentSoundVolumeKey = "EnvironmentSoundVolume";
        /// <summary>
        /// Stored as 1 for muted and 0 for unmuted; a missing key leaves the mute state untouched
        /// at startup.
        /// </summary>
        const string PlayerPrefsEnvironmentSoundMuteKey = "EnvironmentSoundMute";
        /// <summary>
        /// Floor in dB, also used as the "silent" value by SetVolume, LerpVolume and GetVolume for
        /// every group, not only environment sound.
        /// </summary>
        const float EnvironmentSoundMinimumVolume = -80f;
        public const string EnvironmentSoundMasterGroupName = "EnvironmentSoundMaster";
        /// <summary>
        /// Last non-muted environment level in dB, restored when mute is turned off; 0 dB until a
        /// volume is set.
        /// </summary>
        float currentEnvironmentSoundVolumeDB = 0;
        bool isEnvironmentSoundMute = false;
        /// <summary>
        /// Interval between coroutine steps in LerpParameter; lerps shorter than this jump straight
        /// to the target.
        /// </summary>
        float LerpTimeStep = 0.05f;     // in sec
        /// <summary>
        /// Time scales below this are ignored by UpdatePitch, so the pitch stays at its last value
        /// rather than sinking toward 0.
        /// </summary>
        float IgnoreSlowPitchThreshold = 0.02f;

        /// <summary>
        /// Static caps shared by all instances: SetVolume clamps a music or sound value to these
        /// before converting it to dB.
        /// </summary>
        private static float MusicGroupVolume = 1.0f;
        private static float SoundGroupVolume = 1.0f;
        const string SoundValueGameStatName = "COMMON_GAMESTAT_GLOBAL_SOUND_VOLUME";
        const string MusicValueGameStatName = "COMMON_GAMESTAT_GLOBAL_MUSIC_VOLUME";
        /// <summary>
        /// Sound, voice-over and music map 0–1 linearly onto this -30..0 dB window, e.g. 0.5
        /// becomes -15 dB.
        /// </summary>
        const float MaximumVolume = 0; // Maximum volume is 0db
        const float MinimumVolume = -30; // Minimum volume is -30db
        const float VolumeRange = MaximumVolume - MinimumVolume;
        /// <summary>
        /// Added in dB to voice-over groups for any non-zero volume, then clamped back to at most 0
        /// dB.
        /// </summary>
        const float VoiceOverVolumeOffset = 3; // default offset: 2 ~ 5 db higher than sound
        // singleton instance ==================================================
        private static VRMeetingAudioMixerManager vrMeetingAudioMixerManager = null;
        /// <summary>
        /// Lazily finds the manager in the scene on first use and caches it; Unity's overloaded
        /// bool check also re-searches after the cached object is destroyed. Returns null after
        /// logging an error if none exists.
        /// </summary>
        public static VRMeetingAudioMixerManager instance
        {
            get
            {
                if (!vrMeetingAudioMixerManager)
                {
                    vrMeetingAudioMixerManager = FindObjectOfType(typeof(VRMeetingAudioMixerManager)) as VRMeetingAudioMixerManager;
                    if (!vrMeetingAudioMixerManager)
                    {
                        Debug.LogError("There need to be one active AudioManager script on a GameObject in your scene.");
                    }
                }
                return vrMeetingAudioMixerManager;
            }
        }

        /// <summary>
        /// FindMatchingGroups returns an array and [0] takes its first match; if a group name is
        /// absent from the mixer, the indexing throws and the remaining groups, initial values and
        /// IsInitialized are never set.
        /// </summary>
        public override void InitializeMixer()
        {
            // Initialize AudioMixerGroup cache ----------
            Music2DGroup = AudioMxr.FindMatchingGroups(Music2DGroupName)[0];
            Music2D1Group = AudioMxr.FindMatchingGroups(Music2D1GroupName)[0];
            Music2D2Group = AudioMxr.FindMatchingGroups(Music2D2GroupName)[0];

            Sound2DGroup = AudioMxr.FindMatchingGroups(Sound2DGroupName)[0];
            Sound2D1Group = AudioMxr.FindMatchingGroups(Sound2D1GroupName)[0];
            Sound2D2Group = AudioMxr.FindMatchingGroups(Sound2D2GroupName)[0];

            Audio3DGroup = AudioMxr.FindMatchingGroups(Audio3DGroupName)[0];
            Sound3DGroup = AudioMxr.FindMatchingGroups(Sound3DGroupName)[0];
            Sound3D1Group = AudioMxr.FindMatchingGroups(Sound3D1GroupName)[0];
            Sound3D2Group = AudioMxr.FindMatchingGroups(Sound3D2GroupName)[0];

            VoiceOver2DGroup = AudioMxr.FindMatchingGroups(VoiceOver2DGroupName)[0];
            VoiceOver2D1Group = AudioMxr.FindMatchingGroups(VoiceOver2D1GroupName)[0];
            VoiceOver3DGroup = AudioMxr.FindMatchingGroups(VoiceOver3DGroupName)[0];
            VoiceOver3D1Group = AudioMxr.FindMatchingGroups(VoiceOver3D1GroupName)[0];

            Speech3DGroup = AudioMxr.FindMatchingGroups(Speech3DGroupName)[0];
            Speech3D1Group = AudioMxr.FindMatchingGroups(Speech3D1GroupName)[0];
            Speech3D2Group = AudioMxr.FindMatchingGroups(Speech3D2GroupName)[0];

            Audio3DSPGroup = AudioMxr.FindMatchingGroups(Audio3DSPGroupName)[0];
            Sound3DSPGroup = AudioMxr.FindMatchingGroups(Sound3DSPGroupName)[0];
            Sound3DSP1Group = AudioMxr.FindMatchingGroups(Sound3DSP1GroupName)[0];
            Sound3DSP2Group = AudioMxr.FindMatchingGroups(Sound3DSP2GroupName)[0];

            VoiceOver3DSPGroup = AudioMxr.FindMatchingGroups(VoiceOver3DSPGroupName)[0];
            VoiceOver3DSP1Group = AudioMxr.FindMatchingGroups(VoiceOver3DSP1GroupName)[0];

            Speech3DSPGroup = AudioMxr.FindMatchingGroups(Speech3DSPGroupName)[0];
            Speech3DSP1Group = AudioMxr.FindMatchingGroups(Speech3DSP1GroupName)[0];
            Speech3DSP2Group = AudioMxr.FindMatchingGroups(Speech3DSP2GroupName)[0];

            // set mixer initial values ----------
            SetInitialValues();

            // Set last so that UpdatePitch starts writing pitch only after the groups are cached
            // and the starting levels are applied.
            IsInitialized = true;
        }

        /// <summary>
        /// Applies the starting mixer levels; the 0–1 values go through SetVolume, so they depend
        /// on the current static caps and the group's mapping.
        /// </summary>
        private void SetInitialValues()
        {
            // Sound2D-2 to be even softer ----------
            SetVolumeInDecibel(Sound2D2GroupName, -35f);

            // Fixed volume for speech takes ----------
            float volumeInDb = 0;
            // Only reads and logs the Speech3D-1 level; nothing is written to that group here.
            if (GetVolumeInDecibel(Speech3D1GroupName, out volumeInDb))
            {
                Debug.LogFormat("[VRMeetingAudioMixerManager::InitializeMixer] speech volume set at: {0}dB", volumeInDb);
            }
            else
            {
                Debug.LogWarning("[VRMeetingAudioMixerManager::InitializeMixer] fail to get speech volume, mixer group not exist ?");
            }

            // With default caps of 1, 0.3 on Sound3D gives 0.3*30-30 = -21 dB, while Sound2D-1
            // falls into the generic branch and gets 0.7*100-80 = -10 dB.
            SetVolume(Sound3DGroupName, 0.3f);
            SetVolume(Sound2D1GroupName, 0.7f);
            SetVolume(Sound3DSPGroupName, 0.3f);

            // EnvironmentSound
            if (PlayerPrefs.HasKey(PlayerPrefsEnvironmentSoundVolumeKey))
            {
                // The value is a 0–100 UI level; a stored value outside that range is skipped,
                // leaving the environment mixer at whatever level it already has.
                var EnvironmentSoundVolume = PlayerPrefs.GetFloat(PlayerPrefsEnvironmentSoundVolumeKey, -1);
                Debug.LogFormat("[VRMeetingAudioMixerManager::SetInitialValues] Read env sound volume from prefs: {0}", EnvironmentSoundVolume);
                if (EnvironmentSoundVolume >= 0f && EnvironmentSoundVolume <= 100f)
                {
                    SetEnvironmentSoundVolume(EnvironmentSoundVolume);
                }
            }
            else
            {
                Debug.LogFormat("[VRMeetingAudioMixerManager::SetInitialValues] Env sound volume pref not found. Set to default 50.");
                // 50 becomes log10(0.5)*20, about -6 dB, in SetEnvironmentSoundVolume.
                SetEnvironmentSoundVolume(50f);
            }
            // Handled after the volume so that unmuting later restores the level just loaded into
            // currentEnvironmentSoundVolumeDB.
            if (PlayerPrefs.HasKey(PlayerPrefsEnvironmentSoundMuteKey))
            {
                // A stored 1 is passed as isMute = true and mutes the environment mixer.
                bool isTurnOnEnvSound = PlayerPrefs.GetInt(PlayerPrefsEnvironmentSoundMuteKey, 0) == 1 ? true : false;
                Debug.LogFormat("[VRMeetingAudioMixerManager::SetInitialValues] Read env sound mute setting from prefs: {0}", isTurnOnEnvSound);
                SetEnvironmentSoundMute(isTurnOnEnvSound);
            }

            // Logging only; both null checks keep this from throwing when no AudioManager or
            // spatializer setting exists.
            if (AudioManager.instance != null && AudioManager.instance.SpatializerSetting != null)
            {
                Debug.Log($"[VRMeetingAudioMixerManager::SetInitialValues] current spatializer:{AudioManager.instance.SpatializerSetting.CurrentSpatializer}");
            }
        }

        /// <summary>
        /// Writes a raw dB value with no 0–1 mapping, which lets a group sit below the -30 dB
        /// window, as Sound2D-2 does at -35 dB.
        /// </summary>
        private bool SetVolumeInDecibel(string groupName, float volumeInDecibel)
        {
            if (AudioMxr == null)
            {
                return false;
            }
            AudioMxr.SetFloat(groupName + VolumePostFix, volumeInDecibel);
            return true;
        }

        /// <summary>
        /// Returns false with -80 dB when there is no mixer; otherwise the result of
        /// AudioMixer.GetFloat, which is false when the parameter isn't exposed.
        /// </summary>
        private bool GetVolumeInDecibel(string groupName, out float value)
        {
            if (AudioMxr == null)
            {
                value = EnvironmentSoundMinimumVolume;
                return false;
            }
            // The parameter name is the group name plus the base class's VolumePostFix, so each
            // group's volume must be exposed under that name.
            return AudioMxr.GetFloat(groupName + VolumePostFix, out value);
        }

        /// <summary>
        /// Stores the clamped cap first, so the SetVolume calls that follow clamp against the new
        /// value; here the cap and the requested value are equal, so they set each group to exactly
        /// the cap.
        /// </summary>
        public override void SetGlobalSoundVolume(float _volume)
        {
            SoundGroupVolume = Mathf.Clamp(_volume, 0, 1);
            SetVolume(Sound3DGroupName, SoundGroupVolume);
            SetVolume(Sound2DGroupName, SoundGroupVolume);
            SetVolume(VoiceOver3DGroupName, SoundGroupVolume);
            SetVolume(VoiceOver2DGroupName, SoundGroupVolume);
            SetVolume(Sound3DSPGroupName, SoundGroupVolume);
            SetVolume(VoiceOver3DSPGroupName, SoundGroupVolume);
        }

        /// <summary>
        /// Only Music2D uses the music cap; the Music2D-1 and -2 subgroups keep their own levels.
        /// </summary>
        public override void SetGlobalMusicVolume(float _volume)
        {
            MusicGroupVolume = Mathf.Clamp(_volume, 0, 1);
            SetVolume(Music2DGroupName, MusicGroupVolume);
        }

        /// <summary>
        /// Maps a name constant to its cached group; unknown names give null.
        /// </summary>
        public override AudioMixerGroup GetMixerGroup(string groupName)
        {
            switch (groupName)
            {
                case Music2DGroupName:
                    return Music2DGroup;
                case Music2D1GroupName:
                    return Music2D1Group;
                case Music2D2GroupName:
                    return Music2D2Group;
                case Sound2DGroupName:
                    return Sound2DGroup;
                case Sound2D1GroupName:
                    return Sound2D1Group;
                case Sound2D2GroupName:
                    return Sound2D2Group;
                case VoiceOver2DGroupName:
                    return VoiceOver2DGroup;
                case VoiceOver2D1GroupName:
                    return VoiceOver2D1Group;
                case Audio3DGroupName:
                    return Audio3DGroup;
                case Sound3DGroupName:
                    return Sound3DGroup;
                case Sound3D1GroupName:
                    return Sound3D1Group;
                case Sound3D2GroupName:
                    return Sound3D2Group;
                case VoiceOver3DGroupName:
                    return VoiceOver3DGroup;
                case VoiceOver3D1GroupName:
                    return VoiceOver3D1Group;
                case Speech3DGroupName:
                    return Speech3DGroup;
                case Speech3D1GroupName:
                    return Speech3D1Group;
                case Speech3D2GroupName:
                    return Speech3D2Group;
                case Audio3DSPGroupName:
                    return Audio3DSPGroup;
                case Sound3DSPGroupName:
                    return Sound3DSPGroup;
                case Sound3DSP1GroupName:
                    return Sound3DSP1Group;
                case Sound3DSP2GroupName:
                    return Sound3DSP2Group;
                case VoiceOver3DSPGroupName:
                    return VoiceOver3DSPGroup;
                case VoiceOver3DSP1GroupName:
                    return VoiceOver3DSP1Group;
                case Speech3DSPGroupName:
                    return Speech3DSPGroup;
                case Speech3DSP1GroupName:
                    return Speech3DSP1Group;
                case Speech3DSP2GroupName:
                    return Speech3DSP2Group;
                case EnvironmentSoundGroupName:
                    // Goes through the singleton rather than this object and looks up the Master
                    // group in the environment mixer, returning null when that mixer is
                    // unassigned.
                    UnityEngine.Audio.AudioMixerGroup masterGroup = instance.EnvironmentSoundFindMatchingGroups(MasterGroupName);
                    if (masterGroup != null)
                    {
                        return masterGroup;
                    }
                    return null;
                default:
                    return null;
            }
        }

        // For slow-motion
        private bool AvailableToPitch()
        {
            // Pitch is updated only when a mixer exists, InitializeMixer has finished, the feature
            // is on and the time scale is at least 0.02.
            return AudioMxr != null && IsInitialized && UpdatePitchByTimeScale && Time.timeScale >= IgnoreSlowPitchThreshold;
        }

        private void UpdatePitch()
        {
            if (AvailableToPitch())
            {
                // Linear blend from full pitch: timeScale 0.5 with SlowPitchRatio 1 gives 0.5,
                // with 0.5 gives 1 - 0.5*0.5 = 0.75.
                AudioMxr.SetFloat(TimeDependentGroupName + PitchPostFix, 1f - (1f - Time.timeScale) * SlowPitchRatio);
            }
        }

        // For general operation
        public override bool SetPitch(string groupName, float newPitch)
        {
            // Returns false when there is no mixer; otherwise whatever AudioMixer.SetFloat reports
            // for the exposed pitch parameter.
            if (AudioMxr == null)
            {
                return false;
            }

            return AudioMxr.SetFloat(groupName + PitchPostFix, newPitch);
        }

        /// <summary>
        /// Converts a 0–1 value to dB by group family and writes it; returns false without a mixer
        /// or when the parameter isn't exposed.
        /// </summary>
        public override bool SetVolume(string groupName, float newVolume)
        {
            if (AudioMxr == null)
            {
                return false;
            }
            float targetVolume = 0;
            // Sound groups: the value is capped at SoundGroupVolume, so with a cap of 0.5 a
            // request of 0.8 gives 0.5*30-30 = -15 dB.
            if (groupName == Sound2DGroupName || groupName == Sound3DGroupName || groupName == Sound3DSPGroupName)
            {
                targetVolume = Mathf.Clamp(newVolume, 0, SoundGroupVolume) * VolumeRange + MinimumVolume;
            }
            else if (groupName == VoiceOver2DGroupName || groupName == VoiceOver3DGroupName || groupName == VoiceOver3DSPGroupName)
            {
    			// Voice-over uses the sound cap and mapping, then adds 3 dB: 0.5 with a cap of 1
    			// gives -15 + 3 = -12 dB, and a full 1 stays clamped at 0 dB.
    			targetVolume = Mathf.Clamp(newVolume, 0f, SoundGroupVolume) * VolumeRange + MinimumVolume;
    			if (newVolume > 0f)
				{
					targetVolume = Mathf.Clamp(targetVolume + VoiceOverVolumeOffset, MinimumVolume, 0f);	
				}
            }
            else if (groupName == Music2DGroupName)
            {
                // Music is capped by MusicGroupVolume, not by the sound cap.
                targetVolume = Mathf.Clamp(newVolume, 0, MusicGroupVolume) * VolumeRange + MinimumVolume;
            }
            else
            {
                // Every other group uses value*100-80 clamped to -80..0 dB, so 0.5 gives -30 dB
                // and any value of 0.8 or more gives 0 dB.
                targetVolume = Mathf.Clamp(newVolume * 100f - 80f, EnvironmentSoundMinimumVolume, 0f);
            }

            // Zero is special-cased for every family to -80 dB, below the -30 dB floor of the
            // linear window, so the group is fully silent.
            if (newVolume == 0)
            {
                return AudioMxr.SetFloat(groupName + VolumePostFix, EnvironmentSoundMinimumVolume);
            }
            return AudioMxr.SetFloat(groupName + VolumePostFix, targetVolume);
        }

        /// <summary>
        /// Returns 0 when there is no mixer; a failed GetFloat also leaves 0 or whatever the call
        /// wrote.
        /// </summary>
        public override float GetPitch(string groupName)
        {
            float currentValue = 0;
            if (AudioMxr == null)
            {
                return currentValue;
            }
            // The GetFloat result is ignored, so an unexposed parameter is not distinguished from
            // a real value.
            AudioMxr.GetFloat(groupName + PitchPostFix, out currentValue);
            return currentValue;
        }

        /// <summary>
        /// Inverts SetVolume's dB mapping per group family, returning 0 for -80 dB.
        /// </summary>
        public override float GetVolume(string groupName)
        {
            float currentDB = 0;
            if (AudioMxr == null)
            {
                return currentDB;
            }
            AudioMxr.GetFloat(groupName + VolumePostFix, out currentDB);
            // A group silenced by SetVolume(…, 0) reads back as 0, not as the negative value the
            // family formulas would give.
            if (currentDB == EnvironmentSoundMinimumVolume)
            {
                return 0;
            }
            // Sound reverses the linear window: -21 dB gives (-21 + 30)/30 = 0.3. The cap applied
            // on write is not undone, so a clamped request reads back as the cap.
            if (groupName == Sound2DGroupName || groupName == Sound3DGroupName || groupName == Sound3DSPGroupName)
            {
                currentDB = (currentDB - MinimumVolume) / VolumeRange;
            }
            else if (groupName == VoiceOver2DGroupName || groupName == VoiceOver3DGroupName || groupName == VoiceOver3DSPGroupName)
            {
                // Removes the 3 dB boost before reversing the mapping, except at exactly -30 dB,
                // where SetVolume's clamp may have absorbed it: -12 dB gives -15, then 0.5.
                if (currentDB != MinimumVolume)
                {
                    currentDB -= VoiceOverVolumeOffset;
                }

                currentDB = (currentDB - MinimumVolume) / VolumeRange;
            }
            else if (groupName == Music2DGroupName)
            {
                currentDB = (currentDB - MinimumVolume) / VolumeRange;
            }
            else
            {
                // Reverse of the generic value*100-80 mapping: -30 dB gives 0.5 and 0 dB gives
                // 0.8, so values above 0.8 do not round-trip.
                currentDB = (currentDB + 80) / 100;
            }
            // Compares the already-converted 0–1 result against -80, the same constant used on the
            // raw dB value earlier.
            if (currentDB == EnvironmentSoundMinimumVolume)
            {
                currentDB = 0;
            }
            return currentDB;
        }

        /// <summary>
        /// Fails without a mixer or when the pitch parameter can't be read; otherwise it starts a
        /// coroutine and returns true at once, before the pitch has changed.
        /// </summary>
        public override bool LerpPitch(string groupName, float newPitch, float lerpTime)
        {
            if (AudioMxr == null)
            {
                return false;
            }
            float currentValue = 0;
            // The current pitch is the start of the interpolation, so the fade begins from the
            // live value rather than from any cached one.
            if (!AudioMxr.GetFloat(groupName + PitchPostFix, out currentValue))
            {
                return false;
            }
            // Each call starts its own coroutine; an earlier one on the same parameter keeps
            // running alongside it.
            StartCoroutine(LerpParameter(groupName + PitchPostFix, currentValue, newPitch, lerpTime));
            return true;
        }

        /// <summary>
        /// Works like SetVolume but fades from the current dB to the computed target; the target
        /// uses the same per-family mapping, caps and voice-over offset.
        /// </summary>
        public override bool LerpVolume(string groupName, float newVolume, float lerpTime)
        {
            if (AudioMxr == null)
            {
                return false;
            }
            float currentDB = 0;
            // Fails when the volume parameter isn't exposed, before any coroutine is started.
            if (!AudioMxr.GetFloat(groupName + VolumePostFix, out currentDB))
            {
                return false;
            }

            float targetVolume = 0;
            if (groupName == Sound2DGroupName || groupName == Sound3DGroupName || groupName == Sound3DSPGroupName)
            {
                targetVolume = Mathf.Clamp(newVolume, 0, SoundGroupVolume) * VolumeRange + MinimumVolume;
            }
            else if (groupName == VoiceOver2DGroupName || groupName == VoiceOver3DGroupName || groupName == VoiceOver3DSPGroupName)
            {
    			targetVolume = Mathf.Clamp(newVolume, 0f, SoundGroupVolume) * VolumeRange + MinimumVolume;
    			if (newVolume > 0f)
				{
					targetVolume = Mathf.Clamp(targetVolume + VoiceOverVolumeOffset, MinimumVolume, 0f);	
				}
            }
            else if (groupName == Music2DGroupName)
            {
                targetVolume = Mathf.Clamp(newVolume, 0, MusicGroupVolume) * VolumeRange + MinimumVolume;
            }
            else
            {
                targetVolume = Mathf.Clamp(newVolume * 100f - 80f, EnvironmentSoundMinimumVolume, 0f);
            }
            // A zero request fades all the way down to -80 dB instead of the family's -30 dB
            // floor.
            if (newVolume == 0)
            {
                targetVolume = EnvironmentSoundMinimumVolume;
            }

            // The start value is read in raw dB, so interpolation is linear in dB rather than in
            // the 0–1 scale.
            StartCoroutine(LerpParameter(groupName + VolumePostFix, currentDB, targetVolume, lerpTime));

            return true;
        }

        /// <summary>
        /// Steps a mixer parameter linearly over about lerpTime seconds, then always writes the
        /// exact target at the end.
        /// </summary>
        private IEnumerator LerpParameter(string parameterName, float startValue, float targetValue, float lerpTime)
        {
            // A lerpTime under 0.05 s, including zero or a negative value, skips the steps and
            // sets the target immediately.
            if (lerpTime >= LerpTimeStep)
            {
                // Truncated to a whole number of steps, so the fade can end slightly sooner than
                // lerpTime.
                int LerpTimes = (int)(lerpTime / LerpTimeStep);
                // Per-step increment; e.g. with 4 steps from -30 to 0 dB it is 7.5, writing -30,
                // -22.5, -15, -7.5, and then 0.
                float LerpValue = (float)(targetValue - startValue) / LerpTimes;
                for (int i = 0; i < LerpTimes; ++i)
                {
                    // Step i writes start + i*increment, so the first write repeats the start
                    // value and the last loop write stops one increment short of the target.
                    AudioMxr.SetFloat(parameterName, startValue + LerpValue * i);
                    yield return new WaitForSeconds(LerpTimeStep);
                }
            }
            // Ensures the parameter lands exactly on the target, whatever rounding the steps had.
            AudioMxr.SetFloat(parameterName, targetValue);
        }

        /// <summary>
        /// Runs every frame so the TimeDependent pitch follows Time.timeScale changes such as slow
        /// motion.
        /// </summary>
        void Update()
        {
            // For slow-motion
            UpdatePitch();
        }

        /// <summary>
        /// Applies the 0–100 level and then persists it, so it is restored by SetInitialValues on
        /// the next start.
        /// </summary>
        public void SetEnvironmentSoundVolumeAndSavePlayerPrefs(float newVolume)
        {
            SetEnvironmentSoundVolume(newVolume);
            PlayerPrefs.SetFloat(PlayerPrefsEnvironmentSoundVolumeKey, newVolume);
        }

        /// <summary>
        /// Expects a 0–100 UI level and does nothing when the environment mixer is unassigned.
        /// </summary>
        public void SetEnvironmentSoundVolume(float newVolume)
        {
            if (EnvironmentSoundAudioMxr == null)
            {
                return;
            }
            Debug.Log("[VRMeetingAudioMixerManager::SetEnvironmentSoundVolume] newVolume:" + newVolume);
            // Logarithmic mapping: 100 gives 0 dB, 50 about -6 dB, 10 gives -20 dB, and 0 is
            // clamped to 0.0001, giving -80 dB.
            float uiVolumeToDB = Mathf.Log10(Mathf.Clamp(newVolume / 100f, 0.0001f, 1)) * 20;
            // Remembered so that SetEnvironmentSoundMute(false) can restore this level after a
            // mute.
            currentEnvironmentSoundVolumeDB = uiVolumeToDB;
            EnvironmentSoundAudioMxr.SetFloat($"{EnvironmentSoundMasterGroupName}_Volume", uiVolumeToDB);
        }

        /// <summary>
        /// Applies the mute and persists it as 1 or 0, which SetInitialValues reads back on the
        /// next start.
        /// </summary>
        public void SetEnvironmentSoundMuteAndSavePlayerPrefs(bool isMute)
        {
            SetEnvironmentSoundMute(isMute);
            PlayerPrefs.SetInt(PlayerPrefsEnvironmentSoundMuteKey, isMute ? 1 : 0);
        }

        /// <summary>
        /// Muting writes -80 dB but keeps currentEnvironmentSoundVolumeDB, so unmuting restores the
        /// last level. With no environment mixer, the mute flag is not updated either.
        /// </summary>
        public void SetEnvironmentSoundMute(bool isMute)
        {
            if (EnvironmentSoundAudioMxr == null)
            {
                return;
            }
            if (isMute)
            {
                EnvironmentSoundAudioMxr.SetFloat($"{EnvironmentSoundMasterGroupName}_Volume", EnvironmentSoundMinimumVolume);
            }
            else
            {
                // Restores the level from the last SetEnvironmentSoundVolume call, or 0 dB if none
                // has been made.
                EnvironmentSoundAudioMxr.SetFloat($"{EnvironmentSoundMasterGroupName}_Volume", currentEnvironmentSoundVolumeDB);
            }
            isEnvironmentSoundMute = isMute;
        }

        /// <summary>
        /// Reports the in-memory mute state from the last SetEnvironmentSoundMute that reached the
        /// mixer.
        /// </summary>
        public bool IsEnvironmentSoundMute()
        {
            return isEnvironmentSoundMute;
        }

        /// <summary>
        /// Reads the persisted setting instead of the live state; any non-zero stored value, or the
        /// default 0 when the key is missing, decides the result.
        /// </summary>
        public bool IsEnvironmentSoundSettingsMute()
        {
            if (PlayerPrefs.GetInt(PlayerPrefsEnvironmentSoundMuteKey, 0) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Returns an empty string when no environment mixer is assigned.
        /// </summary>
        public string GetEnvironmentSoundAudioMxrName()
        {
            return EnvironmentSoundAudioMxr == null ? "" : EnvironmentSoundAudioMxr.name;
        }

        /// <summary>
        /// Returns null without an environment mixer; with one, a name that matches nothing makes
        /// the [0] index throw.
        /// </summary>
        public AudioMixerGroup EnvironmentSoundFindMatchingGroups(string groupName)
        {
            if (EnvironmentSoundAudioMxr == null)
            {
                return null;
            }
            return EnvironmentSoundAudioMxr.FindMatchingGroups(groupName)[0];
        }

        /// <summary>
        /// Returns null without an environment mixer; otherwise whatever AudioMixer.FindSnapshot
        /// returns for the name.
        /// </summary>
        public AudioMixerSnapshot EnvironmentSoundFindSnapshot(string snapshotName)
        {
            if (EnvironmentSoundAudioMxr == null)
            {
                return null;
            }
            return EnvironmentSoundAudioMxr.FindSnapshot(snapshotName);
        }
    }
}
