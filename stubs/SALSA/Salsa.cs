// Stand-in for Crazy Minnow SALSA LipSync (SALSA 1 Salsa3D/RandomEyes3D and SALSA 2 Salsa/Emoter): settings and expression lists are kept; no audio is analysed, so the mouth stays at rest.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CrazyMinnow.SALSA
{
    public static class LerpEasings
    {
        public enum EasingType { Linear, EaseInQuad, EaseOutQuad, EaseInOutQuad, EaseInCubic, EaseOutCubic, EaseInOutCubic }
    }

    [Serializable]
    public class InspectorControllerHelperData
    {
        public SkinnedMeshRenderer smr;
        public int blendIndex;
        public float minShape;
        public float maxShape = 1f;
    }

    [Serializable]
    public class ExpressionComponent
    {
        public string name = "";
        public float durationOn = 0.08f;
        public float durationHold;
        public float durationOff = 0.06f;
        public LerpEasings.EasingType easing = LerpEasings.EasingType.EaseInOutQuad;
    }

    [Serializable]
    public class Expression
    {
        public string name;
        public List<InspectorControllerHelperData> controllerVars = new List<InspectorControllerHelperData>();
        public List<ExpressionComponent> components = new List<ExpressionComponent>();

        public Expression(string name, InspectorControllerHelperData firstController)
        {
            this.name = name;
            controllerVars.Add(firstController ?? new InspectorControllerHelperData());
            components.Add(new ExpressionComponent { name = name });
        }
    }

    [Serializable]
    public class LipsyncExpression
    {
        public Expression expData;
        public float trigger;
        public bool enabled;

        public LipsyncExpression(string name, InspectorControllerHelperData controller, float trigger, bool enabled = true)
        {
            expData = new Expression(name, controller);
            this.trigger = trigger;
            this.enabled = enabled;
        }
    }

    [Serializable]
    public class EmoteExpression
    {
        public Expression expData;
        public bool isRandomEmote;
        public bool isLipsyncEmphasisEmote;
        public bool isRepeaterEmote;
        public float frac;
        public int repeaterCount;
        public bool isPersistent;
        public float delay;

        public EmoteExpression(string name, InspectorControllerHelperData controller, bool isRandomEmote, bool isLipsyncEmphasisEmote,
            bool isRepeaterEmote, float frac, int repeaterCount, bool isPersistent, float delay)
        {
            expData = new Expression(name, controller);
            this.isRandomEmote = isRandomEmote;
            this.isLipsyncEmphasisEmote = isLipsyncEmphasisEmote;
            this.isRepeaterEmote = isRepeaterEmote;
            this.frac = frac;
            this.repeaterCount = repeaterCount;
            this.isPersistent = isPersistent;
            this.delay = delay;
        }
    }

    /// <summary>Applies the queued expression changes; the inspector switches are kept.</summary>
    public class QueueProcessor : MonoBehaviour
    {
        public bool inspShowLipsync = true;
        public bool inspShowEmote = true;
        public bool inspShowEyes = true;
    }

    public class Emoter : MonoBehaviour
    {
        public QueueProcessor queueProcessor;
        public List<EmoteExpression> emotes = new List<EmoteExpression>();

        public List<EmoteExpression> RandomEmotes { get; } = new List<EmoteExpression>();
        public List<EmoteExpression> RepeaterEmotes { get; } = new List<EmoteExpression>();
        public List<EmoteExpression> LipsyncEmphasisEmotes { get; } = new List<EmoteExpression>();

        public void UpdateExpressionControllers() { }

        /// <summary>Sorts the emotes into the random, repeater and emphasis lists.</summary>
        public void UpdateEmoteLists()
        {
            RandomEmotes.Clear();
            RepeaterEmotes.Clear();
            LipsyncEmphasisEmotes.Clear();
            foreach (var e in emotes)
            {
                if (e == null) continue;
                if (e.isRandomEmote) RandomEmotes.Add(e);
                if (e.isRepeaterEmote) RepeaterEmotes.Add(e);
                if (e.isLipsyncEmphasisEmote) LipsyncEmphasisEmotes.Add(e);
            }
        }
    }

    /// <summary>SALSA 2 lip sync: analysis settings and visemes are kept; the audio is not analysed.</summary>
    public class Salsa : MonoBehaviour
    {
        public AudioSource audioSrc;
        public QueueProcessor queueProcessor;
        public Emoter emoter;
        public List<LipsyncExpression> visemes = new List<LipsyncExpression>();
        public float audioUpdateDelay = 0.08f;
        public bool autoAdjustAnalysis = true;
        public bool autoAdjustMicrophone;
        public int silencePulseThreshold = 3;
        public float loCutoff = 0.015f;
        public float hiCutoff = 0.75f;
        public bool useAdvDyn = true;
        public float advDynPrimaryBias = 0.5f;
        public bool useAdvDynJitter;
        public float advDynJitterAmount = 0.1f;
        public float advDynJitterProb = 0.2f;
        public bool useAdvDynSecondaryMix;
        public float advDynSecondaryMix;

        public bool IsSALSAing { get; private set; }

        public void UpdateExpressionControllers() { }
    }

    /// <summary>SALSA 1 lip sync amounts (0..100) for the small, medium and large mouth shapes.</summary>
    public struct SayAmount
    {
        public float saySmall;
        public float sayMedium;
        public float sayLarge;
    }

    public class Salsa3D : MonoBehaviour
    {
        public SkinnedMeshRenderer skinnedMeshRenderer;
        public AudioSource audioSrc;
        public int saySmallIndex;
        public int sayMediumIndex = 1;
        public int sayLargeIndex = 2;
        public float saySmallTrigger = 0.0001f;
        public float sayMediumTrigger = 0.002f;
        public float sayLargeTrigger = 0.004f;
        public float audioUpdateDelay = 0.08f;
        public float blendSpeed = 10f;
        public float rangeOfMotion = 100f;
        public bool broadcast;
        public SayAmount sayAmount;

        public bool IsPlaying { get; private set; }

        public void Play()
        {
            if (audioSrc != null && !audioSrc.isPlaying) audioSrc.Play();
            IsPlaying = true;
        }

        public void Stop()
        {
            if (audioSrc != null) audioSrc.Stop();
            IsPlaying = false;
            sayAmount = new SayAmount();
        }
    }

    /// <summary>SALSA 1 eye movement and blinking; the settings are kept.</summary>
    public class RandomEyes3D : MonoBehaviour
    {
        public SkinnedMeshRenderer skinnedMeshRenderer;
        public int lookUpIndex;
        public int lookDownIndex = 1;
        public int lookLeftIndex = 2;
        public int lookRightIndex = 3;
        public int blinkIndex = 4;
        public float rangeOfMotion = 100f;
        public float blendSpeed = 10f;
        public float blinkDuration = 0.05f;
        public float blinkSpeed = 20f;

        public float OpenMax { get; private set; }
        public float CloseMax { get; private set; } = 100f;
        public bool Blinking { get; private set; } = true;
        public bool RandomEyesOn { get; private set; } = true;

        public void SetOpenMax(float openMax) { OpenMax = openMax; }
        public void SetCloseMax(float closeMax) { CloseMax = closeMax; }
        public void SetBlink(bool status) { Blinking = status; }
        public void SetRandomEyes(bool status) { RandomEyesOn = status; }
    }
}
