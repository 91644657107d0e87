/*
 * Plays one fixed facial expression as a timed state of the random facial controller. The
 * constructor builds, for every blend shape whose index in the shared table is not -1, a target
 * weight (0 when the expression omits it) and a slot for a starting weight. EnterState snapshots
 * the mesh's current weights and draws random fade-in, hold and fade-out durations. Each
 * UpdateState call then blends from the snapshot to the targets, holds, snapshots again and blends
 * toward zero, handing control back once speech starts or the fade-out is half done.
 */
using UnityEngine;
using System.Collections.Generic;

namespace VRAvatar
{
    /// <summary>
    /// VRAvatar靜態表情狀態類
    /// 用於VRAvatar角色的表情控制，並在進入狀態時隨機產生淡入、維持與淡出時間
    /// </summary>
    public class VRAvatarStaticFacialState : VRAvatarFacialBaseState
    {
        private enum ActiveStateEnum { FadeIn = 0, Active, FadeOut }

        private Dictionary<string, int> allBlendShapeIndexTable;
        private Dictionary<string, float> allBlendShapeWeights;

        private Dictionary<string, float> lastBlendShapeWeights;

        private float fadeInTime;
        private float activeTime;
        private float fadeOutTime;

        private float enterTime;

        private float lerpFactor;

        private ActiveStateEnum curActiveState;

        public VRAvatarStaticFacialState(VRAvatarRandomFacialController facialController, int stateIndex, Dictionary<string, float> blendShapeWeights, Dictionary<string, int> allBlendShapeIndexTable) : base(facialController, stateIndex)
        {
            this.allBlendShapeIndexTable = allBlendShapeIndexTable;
            allBlendShapeWeights = new Dictionary<string, float>();
            lastBlendShapeWeights = new Dictionary<string, float>();
            foreach (var blendShape in allBlendShapeIndexTable)
            {
                // Shapes whose index is -1 are left out of both dictionaries, so later lookups
                // never pass that index to the mesh.
                if (blendShape.Value != -1)
                {
                    if (blendShapeWeights.ContainsKey(blendShape.Key))
                    {
                        allBlendShapeWeights.Add(blendShape.Key, blendShapeWeights[blendShape.Key]);
                    }
                    else
                    {
                        allBlendShapeWeights.Add(blendShape.Key, 0.0f);
                    }
                    lastBlendShapeWeights.Add(blendShape.Key, 0.0f);
                }
            }
        }

        public override void EnterState()
        {
            // The snapshot is the fade-in starting point, so an expression still on the face from
            // a previous state blends instead of jumping.
            SaveBlendShapeWeights();
            fadeInTime = Random.Range(2.0f, 4.0f);
            activeTime = Random.Range(0.5f, 1.0f);
            fadeOutTime = Random.Range(2.0f, 3.0f);
            // Every phase boundary below is measured from this Time.time stamp, e.g. with a 3 s
            // fade-in and 0.8 s hold the fade-out starts 3.8 s after entry.
            enterTime = Time.time;
            lerpFactor = 0.0f;
            
            curActiveState = ActiveStateEnum.FadeIn;
        }

        public override void ExitState()
        {
            // Nothing to do.
        }

        public override void UpdateState()
        {
            if (facialController.IsSpeaking)
            {
                GoToNoFacialState();
                return;
            }

            if (curActiveState == ActiveStateEnum.FadeIn)
            {
                // Mathf.Lerp clamps its third argument to 0..1, so this is the elapsed fraction of
                // the fade-in, e.g. 1.5 s into a 3 s fade gives 0.5 and a target of 80 from a
                // start of 0 is set to 40.
                lerpFactor = Mathf.Lerp(0.0f, 1.0f, (Time.time - enterTime) / fadeInTime);
                UpdateBlendShapeWeights(true);
                if (Time.time - enterTime > fadeInTime)
                {
                    curActiveState = ActiveStateEnum.Active;
                    // Re-snapshotting makes the fade-out start from the weights actually reached
                    // rather than the pre-fade values.
                    SaveBlendShapeWeights();
                }
            }
            else if (curActiveState == ActiveStateEnum.Active)
            {
                if (Time.time - enterTime > fadeInTime + activeTime)
                {
                    curActiveState = ActiveStateEnum.FadeOut;
                }
            }
            else if (curActiveState == ActiveStateEnum.FadeOut)
            {
                lerpFactor = Mathf.Lerp(0.0f, 1.0f, (Time.time - enterTime - fadeInTime - activeTime) / fadeOutTime);
                UpdateBlendShapeWeights(false);
                // Switches state once half of fadeOutTime has passed, e.g. after 1.2 s of a 2.4 s
                // fade-out, when lerpFactor is near 0.5 and an 80 weight is near 40.
                if (Time.time - enterTime - fadeInTime - activeTime > fadeOutTime / 2.0f)
                {
                    GoToRandomFacialState();
                }
            }
        }

        private void SaveBlendShapeWeights()
        {
            foreach (var blendShape in allBlendShapeWeights)
            {
                // Reads the live mesh weights, so changes made to these shapes by anything else
                // since the last call are captured.
                lastBlendShapeWeights[blendShape.Key] = facialController.HeadSkinnedMesh.GetBlendShapeWeight(allBlendShapeIndexTable[blendShape.Key]);
            }
        }

        private void UpdateBlendShapeWeights(bool fadeIn)
        {
            foreach (var blendShape in allBlendShapeWeights)
            {
                int index = allBlendShapeIndexTable[blendShape.Key];
                float fromValue = lastBlendShapeWeights[blendShape.Key];
                float toValue = fadeIn ? blendShape.Value : 0.0f;
                facialController.HeadSkinnedMesh.SetBlendShapeWeight(index, Mathf.Lerp(fromValue, toValue, lerpFactor));
            }
        }
    }
}
