/*
 * Keeps a separately instantiated gizmo object lined up with a target transform, and writes the
 * gizmo's drag results back onto that target. Enabling the component creates the gizmo from a
 * prefab on first use and shows it. Disabling hides it, and destroying the component removes it.
 * Setting TargetTransform snaps the gizmo to the target and passes the target on to the gizmo's
 * manager. The OnDragging handler, subscribed when the gizmo is created, moves the target to
 * follow the gizmo. The two directions apply PositionForwardOffset along a forward vector with
 * opposite signs.
 */
using UnityEngine;
namespace VRMeeting.Gizmo3D
{
    public class ContentWindowGizmoControl : MonoBehaviour
    {
        private Transform targetTransform;

        /// <summary>
        /// Null until CreateGizmo instantiates the prefab. It stays null if the prefab lacks
        /// GizmoManagerForNonVrWindow, and then activation, mode changes and positioning all do
        /// nothing.
        /// </summary>
        private GizmoManagerForNonVrWindow gizmoManagerForNonVrWindow;
        /// <summary>
        /// Distance along the forward axis between target and gizmo. At -0.0 the gizmo sits exactly
        /// on the target's position in both SetGizmoPosRot and OnDragging.
        /// </summary>
        public const float PositionForwardOffset = -0.0f;
        public Transform TargetTransform
        {
            get
            {
                return targetTransform;
            }
            // If the gizmo already exists it is moved at once. Before creation the value is only
            // stored, and CreateGizmo applies it later.
            set
            {
                targetTransform = value;
                // Once the gizmo exists the value must not be null, because SetGizmoPosRot reads
                // its position and rotation.
                SetGizmoPosRot(targetTransform);
                if (null != gizmoManagerForNonVrWindow)
                {
                    this.gizmoManagerForNonVrWindow.TargetTransform = value;
                }
            }
        }

        /// <summary>
        /// Has no effect before the gizmo exists, and CreateGizmo always starts a new gizmo in None
        /// mode, so callers must set the mode after enabling.
        /// </summary>
        public void SetGizmoMode(ContentWindowGizmoMode contentWindowGizmoMode)
        {
            this.gizmoManagerForNonVrWindow?.SetGizmoMode(contentWindowGizmoMode);
        }

        public void SetGizmoActive(bool bActive)
        {
            // Activation creates the gizmo first so the show below has an object to act on.
            // Deactivation never creates one.
            if(bActive)
            {
                CreateGizmo();
            }

            if (null != gizmoManagerForNonVrWindow)
            {
                Debug.Log("[ContentWindowGizmoControl][SetGizmoActive] gizmoObject.SetActive(" + bActive + ")");
                // Toggles only the gizmo's own GameObject, so the gizmo's visibility follows this
                // component's enable state through OnEnable and OnDisable.
                gizmoManagerForNonVrWindow.gameObject.SetActive(bActive);
            }
        }

        private void OnEnable()
        {
            Debug.Log("[ContentWindowGizmoControl][OnEnable][Enter]");
            SetGizmoActive(true);
            Debug.Log("[ContentWindowGizmoControl][OnEnable][Leave]");
        }

        private void OnDisable()
        {
            Debug.Log("[ContentWindowGizmoControl][OnDisable][Enter]");
            this.SetGizmoActive(false);
            Debug.Log("[ContentWindowGizmoControl][OnDisable][Leave]");
        }

        private void OnDestroy()
        {
            Debug.Log("[ContentWindowGizmoControl][OnDestroy][Enter]");
            // Instantiate gives the gizmo no parent, so it would outlive this component unless
            // destroyed here.
            this.DestroyGizmo();
            Debug.Log("[ContentWindowGizmoControl][OnDestroy][Leave]");
        }

        private void DestroyGizmo()
        {
            Debug.Log("[ContentWindowGizmoControl][DestroyGizmo][Enter]");
            if (null != gizmoManagerForNonVrWindow)
            {
                UnityEngine.GameObject.Destroy(gizmoManagerForNonVrWindow.gameObject);
            }
            Debug.Log("[ContentWindowGizmoControl][DestroyGizmo][Leave]");
        }

        private void CreateGizmo()
        {
            Debug.Log("[ContentWindowGizmoControl][CreateGizmo][Enter]");
            // The null check makes later calls no-ops while the gizmo exists, so at most one gizmo
            // is created per component.
            if (null == gizmoManagerForNonVrWindow)
            {
                GameObject gizmoObject = Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.PDSStackUiPrefabsCategory.gizmoForNonVrWindow);
                // The prefab must carry a GizmoManager; otherwise GetComponent returns null and
                // this line throws before the manager field is assigned.
                gizmoObject.GetComponent<GizmoManager>().OnDragging += OnDragging;
                gizmoManagerForNonVrWindow = gizmoObject.GetComponent<GizmoManagerForNonVrWindow>();
                if (null != targetTransform)
                {
                    // Places the new gizmo at the target instead of leaving it at the prefab's
                    // stored pose.
                    SetGizmoPosRot(targetTransform);
                }
                if (null == gizmoManagerForNonVrWindow)
                {
                    Debug.LogError("[ContentWindowGizmoControl][CreateGizmo] gizmoManagerForNonVrWindow not found");
                }
                else
                {
                    // Every new gizmo starts with no active mode.
                    this.gizmoManagerForNonVrWindow.SetGizmoMode(ContentWindowGizmoMode.None);
                    if (null != targetTransform)
                    {
                        this.gizmoManagerForNonVrWindow.TargetTransform = targetTransform;
                    }
                }
            }
            Debug.Log("[ContentWindowGizmoControl][CreateGizmo][Leave]");
        }

        private void SetGizmoPosRot(Transform inTransform)
        {
            if (null != gizmoManagerForNonVrWindow)
            {
                // With the offset at zero, the gizmo's position equals the target's position; only
                // the rotation is copied as is.
                gizmoManagerForNonVrWindow.transform.position = inTransform.position + inTransform.forward * ContentWindowGizmoControl.PositionForwardOffset;
                gizmoManagerForNonVrWindow.transform.rotation = inTransform.rotation;
            }
        }

        /// <summary>
        /// Reverse of SetGizmoPosRot: turns the gizmo's reported pose back into the target's pose,
        /// subtracting the offset along the gizmo's world-space object forward instead of the
        /// target's own forward.
        /// </summary>
        private void OnDragging(GizmoManager _gm)
        {
            // A drag with no target is logged and ignored instead of moving anything.
            if (targetTransform == null)
            {
                Debug.LogError("[ContentWindowGizmoControl][OnDragging] targetTransform is null");
                return;
            }
            targetTransform.position = _gm.ObjectPosition - _gm.objectTransformForWorldSpace.forward * ContentWindowGizmoControl.PositionForwardOffset;
            targetTransform.rotation = _gm.ObjectRotation;
        }
    }
}
