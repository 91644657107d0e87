/*
 * Sets up one custom-scene portal button from code and keeps its portal model in the first entry
 * of the data list inherited from the base helper. SetupAltatroSuperAppPortalModel fills that
 * entry, or creates it when the list is empty, and marks the portal as openable.
 * AssignMeetingDataToButton later overwrites the room fields, but only when exactly one entry
 * exists, so it must run after the model setup. SetupInteractBtn puts three state objects under
 * the InteractButton and copies box colliders from a source transform onto it. OpenedByUiTag reads
 * the tag back from that same first entry.
 */
using UnityEngine;
using VRMeeting.AltatroOpenSuperApp;
using VRMeeting.Menu.InteractionMenu;
using System;
using VRMeeting.Altatro.Events;
using CommonComponent;

namespace VRMeeting.Altatro.Portal
{
    public class AltatroCustomSceneOpenPortalUiHelper : AltatroOpenSuperAppPortalUiHelper
    {
        /// <summary>
        /// Stays -1 until SetIndex is called, which also stores the text form for telemetry (3
        /// becomes "3").
        /// </summary>
        private int index = -1;
        public string OpenedByUiTag
        {
            get
            {
                // A null or empty list gives an empty string. A list with more than one entry is
                // only logged, and the tag still comes from the first entry.
                if(null == data)
                {
                    Debug.LogError("[AltatroCustomSceneOpenPortalUiHelper][OpenedByUiTag] data is null");
                    return "";
                }

                if(0 == data.Count)
                {
                    Debug.LogError("[AltatroCustomSceneOpenPortalUiHelper][OpenedByUiTag] data.Count == 0");
                    return "";
                }

                if(1 != data.Count)
                {
                    Debug.LogError("[AltatroCustomSceneOpenPortalUiHelper][OpenedByUiTag] data.Count != 1 is unexpected");
                }

                return data[0].OpenByUi;
            }
        }

        public void SetIndex(int inIndex)
        {
            index = inIndex;
            telemetryIndex = index.ToString();
        }

        public void SetupInteractBtn(GameObject inNormalGo, GameObject inHoverGo, GameObject inPressedGo
            , Transform sourceTrans)
        {
            Debug.Log("[AltatroCustomSceneOpenPortalUiHelper][SetupInteractBtn][Enter]");

            // Looks up the InteractButton on this same GameObject only when no button is set yet.
            // If there is still none, the state objects are neither assigned nor reparented.
            if(null == interactBtn)
            {
                interactBtn = gameObject.GetComponent<InteractButton>();
            }

            if(null == interactBtn)
            {
                Debug.LogError("[AltatroCustomSceneOpenPortalUiHelper][SetupInteractBtn][Leave] No interactBtn found");
                return;
            }

            // Each state gets a one-element array that holds only the object passed in for it.
            interactBtn.AssignNormalStateObjs(new GameObject[] { inNormalGo });
            interactBtn.AssignHoverStateObjs(new GameObject[] { inHoverGo });
            interactBtn.AssignClickedStateObjs(new GameObject[] { inPressedGo });

            // With worldPositionStays false the objects keep their local position, rotation and
            // scale, so they sit relative to the button.
            inNormalGo.transform.SetParent(interactBtn.transform, false);
            inHoverGo.transform.SetParent(interactBtn.transform, false);
            inPressedGo.transform.SetParent(interactBtn.transform, false);

            // Colliders are added, not replaced, so each call adds new ones next to any already on
            // the button.
            AssignBoxColliderValues(sourceTrans, interactBtn.gameObject);

            Debug.Log("[AltatroCustomSceneOpenPortalUiHelper][SetupInteractBtn][Leave]");
        }

        public void SetupAltatroSuperAppPortalModel(string inRoomId, string inPswd, Vector3 inOpenPortalPos, Vector3 inOpenPortalRot, string tag)
        {
            Debug.Log("[AltatroCustomSceneOpenPortalUiHelper][SetupAltatroSuperAppPortalModel][Enter]");

            // Reuses the first entry when it exists and is non-null; otherwise a new model with
            // the same five values is appended.
            if (0 < data.Count && null != data[0])
            {
                data[0].RoomId = inRoomId;
                data[0].Password = inPswd;
                data[0].OpenOnPosition = inOpenPortalPos;
                data[0].OpenOnRotation = inOpenPortalRot;
                data[0].OpenByUi = tag;
            }
            else
            {
                AltatroSuperAppPortalModel item = new AltatroSuperAppPortalModel();
                item.RoomId = inRoomId;
                item.Password = inPswd;
                item.OpenOnPosition = inOpenPortalPos;
                item.OpenOnRotation = inOpenPortalRot;
                item.OpenByUi = tag;
                data.Add(item);
            }

            // Set in both branches, so the portal counts as openable once any model is stored.
            CanOpenPortal = true;

            Debug.Log("[AltatroCustomSceneOpenPortalUiHelper][SetupAltatroSuperAppPortalModel][Leave]");
        }

        public void AssignMeetingDataToButton(string roomId, string roomToken, string partCode, string customScene)
        {
            Debug.Log("[AltatroCustomSceneOpenPortalUiHelper][AssignMeetingDataToButton][Enter]");

            // Needs exactly one entry; with zero or several it logs and changes nothing.
            if(null == data || 1 != data.Count)
            {
                Debug.LogError("[AltatroCustomSceneOpenPortalUiHelper][AssignMeetingDataToButton] data.Count!=1 is unexpected");
                return;
            }

            // Only these four fields change; the position, rotation and UI tag set by
            // SetupAltatroSuperAppPortalModel are kept.
            data[0].RoomId = roomId;
            data[0].RoomToken = roomToken;
            // The participant code is stored in the Password field.
            data[0].Password = partCode;
            data[0].sceneKey = customScene;

            Debug.Log("[AltatroCustomSceneOpenPortalUiHelper][AssignMeetingDataToButton][Leave]");
        }

        /// <summary>
        /// Copies only enabled, size and center from each BoxCollider on sourceTrans itself, not
        /// its children. Other collider settings on the new components keep their defaults.
        /// </summary>
        private static void AssignBoxColliderValues(Transform sourceTrans
            , GameObject destGameObject)
        {
            BoxCollider[] equipItemBoxColliders = sourceTrans.GetComponents<BoxCollider>();
            foreach (BoxCollider column in equipItemBoxColliders)
            {
                BoxCollider addedCollider = destGameObject.gameObject.AddComponent<BoxCollider>();

                addedCollider.enabled = column.enabled;
                addedCollider.size = column.size;
                addedCollider.center = column.center;

            }
        }
    }
}
