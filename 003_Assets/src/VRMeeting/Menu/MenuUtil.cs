using System;
using CommonComponent;
using UnityEngine;
using UnityEngine.Events;

namespace VRMeeting.Menu
{
    public static partial class MenuUtil
    {
        private const float DefaultDistanceFromCamera = 1.5f;

        private static Transform GetHeadTransform()
        {
            // Null when the VR system or its head camera is missing; callers then do nothing or
            // fall back.
            if (null == VRSystem.instance || null == VRSystem.instance.HmdManager || null == VRSystem.instance.HmdManager.CameraHeadObj)
            {
                return null;
            }
            return VRSystem.instance.HmdManager.CameraHeadObj.transform;
        }

        // Turns the menu so that its front faces the user (its forward points from the head to the menu).
        public static void FaceHmd(Transform target, Vector3 up)
        {
            Transform head = GetHeadTransform();
            if (null == target || null == head)
            {
                return;
            }

            Vector3 direction = target.position - head.position;
            // Projected onto the plane of up, so the menu turns only around up and stays upright.
            direction = Vector3.ProjectOnPlane(direction, up);
            // With the menu straight above, below or at the head, the head's view direction is
            // used instead. If that is vertical too, the rotation is left unchanged.
            if (direction.sqrMagnitude < 0.0001f)
            {
                direction = Vector3.ProjectOnPlane(head.forward, up);
            }
            if (direction.sqrMagnitude < 0.0001f)
            {
                return;
            }
            target.rotation = Quaternion.LookRotation(direction.normalized, up);
        }

        // The offset from the head to the point at the given distance in front of the user, on the horizontal plane.
        public static Vector3 GetPlayerFrontRelativePosition(float distance)
        {
            Transform head = GetHeadTransform();
            if (null == head)
            {
                // Without a head, the point lies straight ahead along the world forward.
                return Vector3.forward * distance;
            }

            Vector3 forward = Vector3.ProjectOnPlane(head.forward, Vector3.up);
            if (forward.sqrMagnitude < 0.0001f)
            {
                // Looking straight down or up leaves no horizontal part of forward, so the head's
                // up vector gives the horizontal direction instead.
                forward = Vector3.ProjectOnPlane(head.up, Vector3.up);
            }
            if (forward.sqrMagnitude < 0.0001f)
            {
                forward = Vector3.forward;
            }
            // The offset is horizontal only, so the menu stays at head height. A distance of 1.5
            // gives an offset of length 1.5 with y = 0.
            return forward.normalized * distance;
        }

        // Places the menu in front of the user at head height and turns it to the user.
        public static void MoveInFrontOfPlayer(Transform target, float defaultDistanceFromCamera = DefaultDistanceFromCamera)
        {
            Transform head = GetHeadTransform();
            if (null == target || null == head)
            {
                return;
            }
            target.position = head.position + GetPlayerFrontRelativePosition(defaultDistanceFromCamera);
            FaceHmd(target, Vector3.up);
        }

        public static ControllerInfo GetControlOfHand(Hand hand, InputInfo info)
        {
            if (null == info)
            {
                return null;
            }
            return hand == Hand.LEFT ? info.LeftControl : info.RightControl;
        }

        public static IControllerManager GetControllerManagerOfHand(Hand hand)
        {
            if (null == VRSystem.instance)
            {
                return null;
            }
            return hand == Hand.LEFT ? VRSystem.instance.LeftControllerManager : VRSystem.instance.RightControllerManager;
        }

        // Intersects a ray with a sphere; returns how many hits lie in front of the ray origin
        // (0, 1 or 2) and their distances along the ray (the nearest first).
        public static int GetRaySphereCollision(Vector3 sphereCenter, float radius, Vector3 rayOrigin, Vector3 rayDirection, out float distance1, out float distance2)
        {
            distance1 = 0f;
            distance2 = 0f;

            // Normalized so the quadratic's leading term is 1 and t is a distance along the ray.
            // For a unit sphere at the origin and a ray from (0,0,-3) along +z: b = -3, c = 8,
            // discriminant 1, so hits at 2 and 4.
            Vector3 dir = rayDirection.normalized;
            Vector3 oc = rayOrigin - sphereCenter;
            float b = Vector3.Dot(oc, dir);
            float c = Vector3.Dot(oc, oc) - radius * radius;
            float discriminant = b * b - c;
            if (discriminant < 0f)
            {
                return 0;
            }

            float root = Mathf.Sqrt(discriminant);
            float t1 = -b - root;
            float t2 = -b + root;
            // Both hits lie behind the origin.
            if (t2 < 0f)
            {
                return 0;
            }
            // The origin is inside the sphere, so only the far hit lies ahead; it is returned in
            // distance1.
            if (t1 < 0f)
            {
                distance1 = t2;
                return 1;
            }
            distance1 = t1;
            distance2 = t2;
            // A zero discriminant is a tangent hit: the count is 1, and both outputs hold the same
            // distance.
            return discriminant > 0f ? 2 : 1;
        }

        // Creates one 3D button from its template under the given root.
        public static void CreateBtn(GameObject btnTemplatePrefab, UnityAction pressedEvent, Transform btnRoot, Mesh btnMesh,
            BtnBounceType bounceType, string hintKey, out VRMeetingButtonController btnController, out VRMeetingButton btn)
        {
            btnController = null;
            btn = null;
            if (null == btnTemplatePrefab || null == btnRoot)
            {
                Debug.LogError("[MenuUtil][CreateBtn] template or root is null");
                return;
            }

            GameObject btnObj = UnityEngine.Object.Instantiate(btnTemplatePrefab, btnRoot);
            // Reset so the button sits exactly at the root, whatever transform the template has.
            btnObj.transform.localPosition = Vector3.zero;
            btnObj.transform.localRotation = Quaternion.identity;
            btnObj.transform.localScale = Vector3.one;

            if (null != btnMesh)
            {
                MeshFilter meshFilter = btnObj.GetComponentInChildren<MeshFilter>(true);
                if (null != meshFilter)
                {
                    meshFilter.sharedMesh = btnMesh;
                }
            }

            GenieButtonMenuView btnView = btnObj.GetComponentInChildren<GenieButtonMenuView>(true);
            if (null != btnView)
            {
                btnView.HintKey = hintKey;
            }

            // btn stays null when the template has no VRMeetingButton.
            btn = btnObj.GetComponentInChildren<VRMeetingButton>(true);
            // Only the root is searched for the controller, and one is added when it is missing.
            btnController = btnObj.GetComponent<VRMeetingButtonController>();
            if (null == btnController)
            {
                btnController = btnObj.AddComponent<VRMeetingButtonController>();
            }
            btnController.BtnBounceType = bounceType;
            btnController.SetPressedEventListener(pressedEvent);
        }
    }
}
