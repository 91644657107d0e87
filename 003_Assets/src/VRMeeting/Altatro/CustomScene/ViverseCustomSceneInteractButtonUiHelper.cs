using UnityEngine;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Altatro.CustomScene
{
    // Puts the normal / hover / pressed objects of a custom scene button onto its InteractButton.
    public class ViverseCustomSceneInteractButtonUiHelper : MonoBehaviour
    {
        [SerializeField]
        protected InteractButton interactBtn;

        // Seconds to wait after the click before the button's action runs.
        private float delayTime = 0f;

        /// <summary>
        /// Read by subclasses before running the click action; zero or less means no wait.
        /// </summary>
        public float DelayTime
        {
            get { return delayTime; }
            set { delayTime = value; }
        }

        public InteractButton InteractBtn
        {
            get { return interactBtn; }
        }

        public void SetupInteractBtn(GameObject inNormalGo, GameObject inHoverGo, GameObject inPressedGo)
        {
            Debug.Log("[ViverseCustomSceneInteractButtonUiHelper][SetupInteractBtn][Enter]");

            // Falls back to an InteractButton on the same GameObject when none was assigned in the
            // Inspector.
            if (null == interactBtn)
            {
                interactBtn = gameObject.GetComponent<InteractButton>();
            }

            if (null == interactBtn)
            {
                Debug.LogError("[ViverseCustomSceneInteractButtonUiHelper][SetupInteractBtn][Leave] No interactBtn found");
                return;
            }

            // Each state gets exactly one object, replacing any objects the button had before.
            interactBtn.AssignNormalStateObjs(new GameObject[] { inNormalGo });
            interactBtn.AssignHoverStateObjs(new GameObject[] { inHoverGo });
            interactBtn.AssignClickedStateObjs(new GameObject[] { inPressedGo });

            Debug.Log("[ViverseCustomSceneInteractButtonUiHelper][SetupInteractBtn][Leave]");
        }
    }
}
