/*
 * Animates a sub-menu panel open and closed with iTween. Opening slides the panel from its
 * inactive local position to its active one and then scales it up from a flattened depth. Closing
 * scales it down first, slides it back and then deactivates it. While sliding, every child
 * renderer is switched to a clip shader, and each frame its _Min vector is updated, offset by the
 * panel's local position. SubMenuOpenEvent and SubMenuCloseEvent go out on the EventBus at the
 * start of each slide. The hologram and top-panel prefabs are instantiated in Awake only while
 * playing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using CommonComponent;

namespace VRMeeting
{
    namespace Menu
    {
        /// <summary>
        /// ExecuteInEditMode makes Awake run in the editor too, which is why Awake checks
        /// Application.isPlaying.
        /// </summary>
        [ExecuteInEditMode]
        public class SubLayerMenuView : MenuView
        {
            private Vector3 inactivePosition = new Vector3(-0.14f, 0f, 0f);
            private Vector3 activePosition = Vector3.zero;
            /// <summary>
            /// The clip bound passed to the shader, shifted by the panel's local position in
            /// UpdateShaderProperty; w is passed through unchanged.
            /// </summary>
            private Vector4 min = new Vector4(-0.093f, -500f, -500f, 0f);
            [SerializeField]
            protected float scaleTime = 0.15f;
            [SerializeField]
            protected Vector3 localDownScale = new Vector3(1, 1, 0.01f);
            [SerializeField]
            protected Vector3 localUpScale = new Vector3(1, 1, 1);
            [SerializeField]
            protected float translateTime = 0.15f;
            [SerializeField]
            GameObject hologramPrefab = null;
            [SerializeField]
            GameObject topPanelPrefab = null;
            [SerializeField]
            Transform topPanelRoot = null;
            [SerializeField]
            Shader clipShader = null;
            /// <summary>
            /// Filled by AssignShader. UpdateShaderProperty reads it, so the shader-update calls
            /// only run after an AssignShader call in the same coroutine.
            /// </summary>
            Renderer[] renderers;

            public Vector3 InactivePosition
            {
                get { return inactivePosition; }
                set { inactivePosition = value; }
            }

            public Vector3 ActivePosition
            {
                get { return activePosition; }
                set { activePosition = value; }
            }

            // when the popup window shows up
            protected override IEnumerator ShowMenuCoroutine(System.Action openCompleteCallback)
            {
                // If no tween is running, the panel snaps to its inactive position and flattened
                // scale. If one is running, such as a close in progress, the tween is stopped and
                // the open continues from the current pose.
                Debug.Log("SubLayerMenu::ShowMenuCoroutine");

                if (iTween.Count(this.gameObject) == 0)
                {
                    this.transform.localPosition = InactivePosition;
                    this.transform.localScale = localDownScale;
                }
                else
                {
                    iTween.Stop(this.gameObject);
                }

                EventBus.TriggerEvent(new VRMeeting.Events.UI.SubMenuOpenEvent());
                MoveTo(translateTime, ActivePosition);
                AssignShader();
                // Updates _Min on every frame of the slide. The extra call after the loop makes
                // sure the final resting position is also applied.
                while (iTween.Count(this.gameObject) != 0)
                {
                    UpdateShaderProperty();
                    yield return null;
                }
                UpdateShaderProperty();
                Debug.Log("[SubLayerMenu::ShowMenuCoroutine][ScaleUp]");
                ScaleTo(scaleTime, localUpScale);
                // Waits a fixed scaleTime rather than polling the scale tween before reporting
                // that the open has finished.
                yield return new WaitForSeconds(scaleTime);
                // open
                Debug.Log("[SubLayerMenu::ShowMenuCoroutine][openComplete]");
                if (openCompleteCallback != null)
                    openCompleteCallback();
            }
            // when the popup window closes
            protected override IEnumerator HideMenuCoroutine(System.Action closeCompleteCallback)
            {
                // Any running tween is stopped first, so a half-finished open is cut short. The
                // scale-down finishes before the slide back begins.
                Debug.Log("SubLayerMenu::HideMenuCoroutine");

                iTween.Stop(this.gameObject);
                ScaleTo(scaleTime, localDownScale);
                yield return new WaitForSeconds(scaleTime);
                Debug.Log("[SubLayerMenu::HideMenuCoroutine][translate]");
                EventBus.TriggerEvent(new VRMeeting.Events.UI.SubMenuCloseEvent());
                MoveTo(translateTime, InactivePosition);
                AssignShader();
                while (iTween.Count(this.gameObject) != 0)
                {
                    UpdateShaderProperty();
                    yield return null;
                }
                UpdateShaderProperty();

                // hide
                Debug.Log("[SubLayerMenu::HideMenuCoroutine][closeComplete]");
                // The object is deactivated before the callback runs; the callback still runs in
                // the same step because there is no yield between the two.
                gameObject.SetActive(false);
                if (closeCompleteCallback != null)
                    closeCompleteCallback();
            }

            /// <summary>
            /// Starts a one-shot, local-space position tween with easeOutExpo. The coroutines wait
            /// on it through iTween.Count.
            /// </summary>
            protected void MoveTo(float time, Vector3 moveTarget)
            {
                Hashtable hashtable = new Hashtable();
                hashtable.Add("easeType", iTween.EaseType.easeOutExpo);
                hashtable.Add("time", time);
                hashtable.Add("loopType", "none");
                hashtable.Add("islocal", true);
                hashtable.Add("position", moveTarget);
                iTween.MoveTo(this.gameObject, hashtable);
            }

            /// <summary>
            /// The scale counterpart of MoveTo, using the same easing, timing and local-space
            /// settings.
            /// </summary>
            protected void ScaleTo(float time, Vector3 scaleTarget)
            {
                Hashtable hashtable = new Hashtable();
                hashtable.Add("easeType", iTween.EaseType.easeOutExpo);
                hashtable.Add("time", time);
                hashtable.Add("loopType", "none");
                hashtable.Add("islocal", true);
                hashtable.Add("scale", scaleTarget);
                iTween.ScaleTo(this.gameObject, hashtable);
            }
            
            /// <summary>
            /// Without this guard, edit mode would spawn prefab copies into the scene every time
            /// Awake runs in the editor.
            /// </summary>
            private void Awake()
            {
                if (!Application.isPlaying)
                    return;
                GameObject.Instantiate(hologramPrefab, transform, false);
                GameObject.Instantiate(topPanelPrefab, topPanelRoot, false);
            }

            /// <summary>
            /// Children are queried again on each call, so renderers added since the last open or
            /// close are included. Each renderer's render queue is read before the shader swap and
            /// written back afterward, so draw order stays the same. Going through .material gives
            /// every renderer its own material instance.
            /// </summary>
            private void AssignShader()
            {
                renderers = this.gameObject.GetComponentsInChildren<Renderer>();
                for (int i = 0; i < renderers.Length; i++)
                {
                    if (renderers[i].material != null)
                    {
                        int renderQueue = renderers[i].material.renderQueue;
                        renderers[i].material.shader = clipShader;
                        renderers[i].material.renderQueue = renderQueue;
                    }
                }
            }

            /// <summary>
            /// Example: at the inactive x of -0.14, _Min.x = -0.093 - (-0.14) = 0.047. At the
            /// active x of 0, _Min.x stays -0.093. Renderers destroyed since AssignShader are
            /// skipped.
            /// </summary>
            private void UpdateShaderProperty()
            {
                Vector4 _min = min;
                _min.x -= this.transform.localPosition.x;
                _min.y -= this.transform.localPosition.y;
                _min.z -= this.transform.localPosition.z;
                for (int i = 0; i < renderers.Length; i++)
                {
                    if (renderers[i] != null && renderers[i].material != null)
                    {
                        renderers[i].material.SetVector("_Min", _min);
                    }
                }
            }
        }
    }
}
