/*
 * Detects a basketball passing down through a hoop using two trigger checkers assigned in the
 * editor. Awake subscribes to both checkers. A touch on the upper checker records the real time
 * for that ball's GameObject. A later lower touch by the same object within two seconds plays the
 * swish sound and spawns a celebration effect. The record is removed on any lower touch, so each
 * upper touch can score at most once. The spawned effect sits under the hoop and is destroyed
 * after five seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Telemetry = VRMeeting.Telemetry.VRMeetingTelemetryDefinition;
using VRMeeting.Events.TelemetryEvents;

namespace VRMeeting.BasketballHoop
{
    public class BasketballHoopHandler : MonoBehaviour
    {
        [SerializeField]
        private GameObject celebrateVfxPrefab; // Prefab bind to BasketballHoop

        [SerializeField]
        private BasketballHoopColliderChecker upperColliderChecker; // Have to set BasketballHoopColliderChecker manually in the Unity editor
        [SerializeField]
        private BasketballHoopColliderChecker lowerColliderChecker; // Have to set by BasketballHoopColliderChecker manually in the Unity editor

        private float checkTimeIntervalInSecond = 2.0f;

        /// <summary>
        /// Keyed by GameObject, so each ball is tracked separately; an entry stays until that
        /// object touches the lower checker.
        /// </summary>
        private Dictionary<GameObject, float> ballTouchUpperCheckerTimeDict = new Dictionary<GameObject, float>();

        void Awake()
        {
            // Both checker fields must be assigned before Awake runs, because these lines
            // dereference them.
            upperColliderChecker.OnTriggerEnterCallback += OnUpperCheckerTouched;
            lowerColliderChecker.OnTriggerEnterCallback += OnLowerCheckerTouched;
        }

        // Called by BasketballHoopColliderChecker callback when basketball touches UPPER checker
        private void OnUpperCheckerTouched(GameObject otherObject)
        {
            if (otherObject == null)
            {
                Debug.LogError($"[BasketballHoopHandler::OnUpperCheckerTouched] Object is null, ignore.");
                return;
            }

            ObjectInteraction.Basketball keyBasketball = otherObject.GetComponent<ObjectInteraction.Basketball>();
            if (keyBasketball == null)
            {
                // Because only check for the basketball, if the component is no basketball then ignore it.
                return;
            }

            // Update timestamp that the basketball has touched upper checker.
            float currTimePoint = Time.realtimeSinceStartup;
            Debug.Log($"[BasketballHoopHandler::OnUpperCheckerTouched] Object: {otherObject.name}-{otherObject.GetInstanceID()} touches upper checker at: {currTimePoint}");
            // A repeat upper touch overwrites the earlier time, so the window starts from the
            // latest touch. Real time is used, so changing Time.timeScale does not stretch the
            // window.
            if (ballTouchUpperCheckerTimeDict.ContainsKey(otherObject))
            {
                ballTouchUpperCheckerTimeDict[otherObject] = currTimePoint;
            }
            else
            {
                ballTouchUpperCheckerTimeDict.Add(otherObject, currTimePoint);
            }
        }

        // Called by BasketballHoopColliderChecker callback when basketball touches LOWER checker
        private void OnLowerCheckerTouched(GameObject otherObject)
        {
            if (otherObject == null)
            {
                Debug.LogError($"[BasketballHoopHandler::OnLowerCheckerTouched] Object is null, ignore.");
                return;
            }

            // Check if the basketball has touched the upper checker.
            float currTimePoint = Time.realtimeSinceStartup;
            // No Basketball check is needed here, because only objects that passed that check in
            // OnUpperCheckerTouched are in the dictionary.
            if (ballTouchUpperCheckerTimeDict.ContainsKey(otherObject))
            {
                Debug.Log($"[BasketballHoopHandler::OnLowerCheckerTouched] Object: {otherObject.name}-{otherObject.GetInstanceID()} touches lower checker at: {currTimePoint}");
                float touchUpperCheckerTimepoint = ballTouchUpperCheckerTimeDict[otherObject];
                float timeDiffInSecond = currTimePoint - touchUpperCheckerTimepoint;
                // The window is open at both ends. For example, upper at 10.0 and lower at 11.5
                // gives 1.5 and plays. A gap of exactly 2.0 does not, and neither does 0 when both
                // touches share a timestamp.
                if (timeDiffInSecond > 0 && timeDiffInSecond < 2.0f)
                {
                    // Play sound and vfx
                    PlaySwishNetSound();
                    PlayVfx();
                }

                // Remove from dict
                ballTouchUpperCheckerTimeDict.Remove(otherObject);
            }
            else
            {
                Debug.Log($"[BasketballHoopHandler::OnLowerCheckerTouched] Object: {otherObject.name}-{otherObject.GetInstanceID()} touches lower checker at: {currTimePoint}, but never touched upper checker so ignore.");
            }
        }

        private void PlaySwishNetSound()
        {
            VRMeetingSfxAudioPlayer.PlayBasketballSwishNetSound(gameObject);
        }

        // Spawn VFX
        private void PlayVfx()
        {
            Debug.Log("[BasketballHoopHandler::PlayVfx]");
            // The effect is instantiated without a parent and then reparented. Copying the
            // prefab's local position, rotation and scale afterwards places it relative to the
            // hoop as the prefab was authored.
            GameObject spawned = Instantiate(celebrateVfxPrefab);
            spawned.transform.parent = transform;
            spawned.transform.localPosition = celebrateVfxPrefab.transform.localPosition;
            spawned.transform.localRotation = celebrateVfxPrefab.transform.localRotation;
            spawned.transform.localScale = celebrateVfxPrefab.transform.localScale;
            spawned.SetActive(true);
            StartCoroutine(DelayDeleteVfxCoroutine(spawned));
        }

        private IEnumerator DelayDeleteVfxCoroutine(GameObject vfxObj)
        {
            // The null check covers an effect already destroyed, for example together with the
            // hoop it is parented to.
            yield return new WaitForSeconds(5.0f);
            if (vfxObj != null)
            {
                Destroy(vfxObj);
            }
        }
    }
}
