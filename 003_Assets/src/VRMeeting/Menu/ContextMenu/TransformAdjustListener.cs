/*
 * Hides the snap adjuster object each time this component is enabled and when its close button is
 * clicked. It logs an error and does nothing else if the adjuster isn't assigned. A static
 * Instance exposes the component that awoke last. While enabled, it also subscribes to
 * OpenModelTransformMenuEvent.
 */
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.ContextMenu;

namespace VRMeeting.Menu.ContextMenu
{
    public class TransformAdjustListener : MonoBehaviour
    {
        /// <summary>
        /// Awake overwrites this field and nothing clears it, so with several copies the last one
        /// to awake wins.
        /// </summary>
        private static TransformAdjustListener instance = null;
        [SerializeField]
        private ModelTransformSnapAdjuster modelTransformSnapAdjuster;

        public static TransformAdjustListener Instance
        {
            get
            {
                return instance;
            }
        }

        private void Awake()
        {
            instance = this;
        }

        private void OnEnable()
        {
            EventBus.StartListeningEvent<OpenModelTransformMenuEvent>(OnOpenModelTransformMenu);

            // The subscription above runs before this check, so it happens even when the adjuster
            // is missing.
            if (modelTransformSnapAdjuster == null)
            {
                Debug.LogError("[TransformAdjustListener][OnOpenModelTransformMenu] modelTransformAdjuster is null");
                return;
            }

            modelTransformSnapAdjuster.gameObject.SetActive(false);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<OpenModelTransformMenuEvent>(OnOpenModelTransformMenu);
        }

        private void OnOpenModelTransformMenu(OpenModelTransformMenuEvent theEvent)
        {
        }

        // Used by prefab
        public void OnCloseButtonClick()
        {
            if (modelTransformSnapAdjuster == null)
            {
                Debug.LogError("[TransformAdjustListener][OnCloseButtonClick] modelTransformAdjuster is null");
                return;
            }
            modelTransformSnapAdjuster.gameObject.SetActive(false);
        }
    }
}
