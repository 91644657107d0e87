using System.Collections;
using CommonComponent;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events.TeleportEvents;
using VRMeeting.Menu.InteractionMenu;

namespace VRMeeting.Altatro.CustomScene
{
    // Transfer button of a custom scene: teleports the local user to the destination of its data when clicked.
    public class ViverseCustomSceneTransferUiHelper : ViverseCustomSceneInteractButtonUiHelper
    {
        private CustomSceneTransferData transferData;
        private bool isListening = false;
        private bool isTransferring = false;

        public CustomSceneTransferData TransferData
        {
            get { return transferData; }
        }

        public void Setup(CustomSceneTransferData inData)
        {
            Debug.Log("[ViverseCustomSceneTransferUiHelper][Setup][Enter]");
            transferData = inData;

            if (null == interactBtn)
            {
                interactBtn = gameObject.GetComponent<InteractButton>();
            }

            if (null == interactBtn)
            {
                Debug.LogError("[ViverseCustomSceneTransferUiHelper][Setup][Leave] No interactBtn found");
                return;
            }

            // Repeated Setup calls only replace the data; isListening keeps the click listener
            // from being added a second time.
            if (!isListening)
            {
                interactBtn.OnPressedUpEvent.AddListener(OnTransferBtnClicked);
                isListening = true;
            }
            Debug.Log("[ViverseCustomSceneTransferUiHelper][Setup][Leave]");
        }

        private void OnDestroy()
        {
            // Removes the listener only if Setup added it, and only while the button still exists.
            if (isListening && null != interactBtn)
            {
                interactBtn.OnPressedUpEvent.RemoveListener(OnTransferBtnClicked);
            }
        }

        private void OnTransferBtnClicked()
        {
            // Clicks are ignored until Setup has given data, and while a transfer is still waiting
            // out its delay.
            if (null == transferData || isTransferring)
            {
                return;
            }
            StartCoroutine(Transfer());
        }

        private IEnumerator Transfer()
        {
            // Set before the delay so that clicks during the wait cannot start a second coroutine.
            isTransferring = true;
            if (DelayTime > 0f)
            {
                yield return new WaitForSeconds(DelayTime);
            }

            Vector3 destPosition;
            Vector3 destDirection;
            // A destination object found by name wins over the stored coordinates; GameObject.Find
            // only returns active objects, so an inactive one falls back to the coordinates.
            GameObject destGo = string.IsNullOrEmpty(transferData.destName) ? null : GameObject.Find(transferData.destName);
            if (null != destGo)
            {
                destPosition = destGo.transform.position;
                destDirection = destGo.transform.forward;
            }
            else
            {
                destPosition = new Vector3(transferData.destPositionX, transferData.destPositionY, transferData.destPositionZ);
                // The stored Euler angles turn world forward into the facing direction; rotation
                // (0, 90, 0) gives (1, 0, 0).
                destDirection = Quaternion.Euler(transferData.destRotationX, transferData.destRotationY, transferData.destRotationZ) * Vector3.forward;
            }

            Debug.Log("[ViverseCustomSceneTransferUiHelper][Transfer] index: " + transferData.index + " position: " + destPosition);
            EventBus.TriggerEvent(new StartTeleportingEvent(destPosition, destDirection, true));
            // Cleared right after the teleport event is raised, so the next click is accepted at
            // once.
            isTransferring = false;
        }
    }
}
