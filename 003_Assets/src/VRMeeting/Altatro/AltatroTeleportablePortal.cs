/*
 * Teleport target on a portal that sends the player to another room instead of moving them
 * locally. The landing point is found lazily: the first hover casts a ray down to the nearest
 * floor on the Teleport layer and caches it. When the teleport completes, OnTeleportEnter calls
 * the container door button if no super-app portal is linked. It shows a leave dialog for dynamic
 * meeting rooms, or asks the super-app portal to check capacity and transit. In non-VR mode the
 * object disables itself at Start.
 */
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Teleport;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.VFB;

namespace VRMeeting.Altatro
{
    public class AltatroTeleportablePortal : TeleportableTarget
    {
        #region Editor variables
        [SerializeField] private AltatroSuperAppPortalController superAppPortal;
        [SerializeField] private VfbContainerDoorEntryBtnController containerEntry;
        [SerializeField] private Vector3 teleportTargetPositionOnGround;
        #endregion

        #region internal variables

        /// <summary>
        /// Makes the floor search run only once, on the first hover.
        /// </summary>
        private bool hasFoundTeleportTargetPos;
        #endregion Internal variables

        #region Unity methods
        void Start()
        {
            if(CommonComponent.VRSystem.instance.IsNonVRMode)
            {
                Debug.Log("[AltatroTeleportablePortal][Start] It's non VR, not support teleport to portal");
                gameObject.SetActive(false);
            }
        }

        #endregion Unity methods

        #region Inherit: Teleport collider O\ncanvas control handler(Animation)

        public override Vector3 TeleportTargetPosition
        {
            // Until the first hover this is the serialized value, not a floor point.
            get { return teleportTargetPositionOnGround; }
        }

        protected override void OnHoverEnter()
        {
            if(!hasFoundTeleportTargetPos)
            {
                FindNearestFloorAsTeleportTargetPosition();
                hasFoundTeleportTargetPos = true;
            }
        }

        protected override void OnTeleportEnter()
        {
            Debug.Log("[AltatroTeleportablePortal][OnTeleportEnter] " + gameObject.name);

            if(null == superAppPortal)
            {
                Debug.LogError("[AltatroTeleportablePortal][OnTeleportEnter] superAppPortal is null");
                // When only containerEntry is set, control carries on past its click into the
                // checks below, and the final branch logs the missing portal.
                if(null != containerEntry)
                {
                    containerEntry.OnDoorBtnClick();
                }
                else
                {
                    Debug.LogError("[AltatroTeleportablePortal][OnTeleportEnter] containerEntry and superAppPortal is null");
                    return;
                }
            }

            // Dynamic-organisation meetings go through the leave dialog instead of a direct
            // transit.
            if(null != VRMeetingDataManager.instance.SessionData && VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null &&
                CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.IsMeetingOrgTypeDynamic(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token))
            {
                Debug.Log("[AltatroSuperAppParabolaPointer][TransitToOtherRoom] It's dynamic meeting room, need to ask user to clear published windows");
                DialogUtils.ShowLeaveSessionDialogVFB(superAppPortal);
                return;
            }

            if(null != superAppPortal)
                superAppPortal.CheckCcuThenTransitToOtherRoom();
            else
                Debug.LogError("[AltatroSuperAppParabolaPointer][TransitToOtherRoom] superAppPortal is null, please check the prefab link");
        }
        #endregion Inherit: Teleport collider O\ncanvas control handler(Animation)

        #region Internal methods
        private void FindNearestFloorAsTeleportTargetPosition()
        {
            Debug.Log("[AltatroTeleportablePortal][FindNearestFloorAsTeleportTargetPosition][Enter]");
            List<string> teleportableLayer = new List<string>()
            {
                "Teleport"
            };

            int teleportableLayerMask = 0;
            foreach (string layer in teleportableLayer)
            {
                // Each name adds its layer's bit; a layer at index 8 would give the mask 256.
                teleportableLayerMask |= (1 << LayerMask.NameToLayer(layer));
            }

            RaycastHit[] hitBuffer = new RaycastHit[10];
            // Casts straight down at most 25 units and records up to 10 hits.
            int hitNum = Physics.RaycastNonAlloc(new Ray(transform.position, -Vector3.up), hitBuffer, 25.0f, teleportableLayerMask);

            Vector3 hitPoint = Vector3.zero;
            // Starting above the 25-unit cast range means any hit beats the initial value.
            float hitDist = 100.0f;
            int indexOfNearest = 0;
            if (hitNum > 0)
            {
                // RaycastNonAlloc results come unordered, so the loop looks for the smallest
                // distance itself.
                for(int i = 0; i < hitNum; i++)
                {
                    if (hitBuffer[i].collider.gameObject != null && hitBuffer[i].distance < hitDist)
                    {
                        indexOfNearest = i;
                        hitDist = hitBuffer[i].distance;
                    }
                }
                hitPoint = hitBuffer[indexOfNearest].point;
                hitDist = hitBuffer[indexOfNearest].distance;
            }

            // A hit exactly at the world origin cannot be told apart from no hit, and also takes
            // the fallback below.
            if(hitPoint != Vector3.zero)
            {
                teleportTargetPositionOnGround = hitPoint;
                Debug.Log("[AltatroTeleportablePortal][FindNearestFloorAsTeleportTargetPosition] Found nearest teleport target pos : " + teleportTargetPositionOnGround);
            }
            else
            {
                teleportTargetPositionOnGround = transform.position;
                Debug.Log("[AltatroTeleportablePortal][FindNearestFloorAsTeleportTargetPosition] Not found nearest teleport target pos, use this obj's pos : " + teleportTargetPositionOnGround);
            }
            Debug.Log("[AltatroTeleportablePortal][FindNearestFloorAsTeleportTargetPosition][Leave]");
        }
        #endregion Internal methods
    }
}
