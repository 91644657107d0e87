/*
 * Renders one space entry and lets a VR pointer both select it and drag-scroll the list. Setters
 * fill the picture, name, version, capacity and region and show the checking and unavailable
 * blockers. A hand-aware OnPressDown casts the controller or hand ray onto the content plane and
 * records the hit. Update then recasts each frame while the trigger or pinch is held, moves the
 * content plane by the vertical change, and stops on release. OnPressUp turns a press into a click
 * on the controller only when the stored vertical change is small, so a drag never selects.
 */
using System;
using UnityEngine.UI;
using UnityEngine;
using TMPro;
using CommonComponent;
using CommonComponent.HandTracking;

#pragma warning disable 618

namespace VRMeeting.Altatro.VFB.UI
{
    public class VfbSingleSpaceItemView : MonoBehaviour
    {
        /// <summary>
        /// Receives clicks from OnPressUp; may be unassigned, which the null-conditional call there
        /// tolerates.
        /// </summary>
        [SerializeField] VfbSingleSpaceItemController controller;
        [SerializeField] Toggle toggle;
        [SerializeField] RawImage img;
        [SerializeField] TextMeshProUGUI spaceName;
        [SerializeField] TextMeshProUGUI versionInfo;
        [SerializeField] TextMeshProUGUI capacity;
        [SerializeField] TextMeshProUGUI regionInfoText;
        [SerializeField] GameObject selectedIcon;
        [SerializeField] GameObject selectedOverlayGo;
        [SerializeField] GameObject checkingBlockerGo;
        [SerializeField] GameObject unavailableBlockerGo;
        [SerializeField] Transform contentPlane;
        /// <summary>
        /// Set in OnDestroy so SetImage ignores textures delivered after destruction.
        /// </summary>
        bool isDestroyed;
        int maxCcu;
        /// <summary>
        /// At most one of the two hand flags is set at a time: a press with one hand is ignored
        /// while the other is holding.
        /// </summary>
        bool isRightHandPressedDown;
        bool isLeftHandPressedDown;
        /// <summary>
        /// Records which ray source started the drag so Update and CalcControllerScrollDiffValue
        /// keep reading the same one.
        /// </summary>
        bool isUseHandTracking;
        /// <summary>
        /// World-space hit point on the content plane at press time; later hits are measured
        /// against its y.
        /// </summary>
        Vector3 startToScrollPoint;
        /// <summary>
        /// Local position of the content plane at press time, the base that every drag offset is
        /// added to.
        /// </summary>
        Vector3 contentPlaneInitPos;
        /// <summary>
        /// Vertical world distance the ray hit has moved since the drag began. It is reset to 0
        /// only when a hand press starts, and OnPressUp reads it.
        /// </summary>
        public float pressAndScrollDiffValue;
        /// <summary>
        /// Set by the parameterless OnPressDown and cleared by OnPressUp, pairing a press with its
        /// release.
        /// </summary>
        bool isPressedDown;

        public void SetImage(Texture inTex)
        {
            if (this.isDestroyed)
            {
                Debug.LogError("[VfbSingleSpaceItemView][SetImage] Obj destroyed");
                return;
            }
            
            if (null != inTex)
            {
                this.img.texture = inTex;
            }
            else
            {
                Debug.LogError("[VfbSingleSpaceItemView][SetImage] Input texture is null");
            }
        }

        public void SetName(string inName)
        {
            this.spaceName.text = inName;
        }

        public void SetVersionInfo(string inVersion)
        {
            // An empty version is shown as "Version 1", matching the controller's own default.
            if (string.IsNullOrEmpty(inVersion))
            {
                Debug.LogError("[VfbSingleSpaceItemView][SetVersionInfo] Set empty string to version info, set it to version 1");
                this.versionInfo.text = "Version 1";
                return;
            }
            this.versionInfo.text = inVersion;
        }

        public void SetMaxCcuText(int inMaxCcu)
        {
            // A max of 0 or less hides the capacity label, while the text is still written;
            // example: 12 shows the localized label followed by ": 12".
            this.maxCcu = inMaxCcu;
            this.capacity.gameObject.SetActive(this.maxCcu > 0);
            
            if (null != this.capacity)
            {
                this.capacity.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Dynamic_Session_Space_Capacity") + ": " +  this.maxCcu;
            }
        }

        public void ShowVersionInfo(bool inShow)
        {
            this.versionInfo?.gameObject.SetActive(inShow);
        }
        
        public void SetRegionInfo(string inRegion)
        {
            this.regionInfoText.text = inRegion;
        }

        void Start()
        {
            // Keeps the selected overlay in step with the toggle for any change, including ones
            // the user makes directly.
            this.toggle.onValueChanged.AddListener((isOnline) =>
            {
                this.selectedOverlayGo.SetActive(this.toggle.isOn);
            });

        }

        void OnDestroy()
        {
            // Removing the listener added in Start keeps it from running against a destroyed
            // object.
            this.toggle.onValueChanged.RemoveAllListeners();
            this.isDestroyed = true;
        }

        public void SetToggleOn()
        {
            this.toggle.isOn = true;
            this.selectedIcon.gameObject.SetActive(true);
            this.selectedOverlayGo.gameObject.SetActive(true);
        }

        public void SetToggleOff()
        {
            this.toggle.isOn = false;
            this.selectedIcon.gameObject.SetActive(false);
            this.selectedOverlayGo.gameObject.SetActive(false);
        }

        public bool GetToggle()
        {
            return this.toggle.isOn;
        }

        public void ShowCheckingBlocker(bool inShow)
        {
            // SetActive is called only when the state really changes.
            if (null != this.checkingBlockerGo && this.checkingBlockerGo.gameObject.activeSelf != inShow)
            {
                this.checkingBlockerGo.gameObject.SetActive(inShow);
            }
        }

        public void ShowUnavailableBlocker(bool inShow)
        {
            if (null != this.unavailableBlockerGo && this.unavailableBlockerGo.gameObject.activeSelf != inShow)
            {
                this.unavailableBlockerGo.gameObject.SetActive(inShow);
            }
        }

        public void OnPressDown()
        {
            this.isPressedDown = true;
        }

        /// <summary>
        /// Begins a drag for one hand. The press is dropped if the other hand is already dragging
        /// or this hand already is. The ray comes from the controller pointer when a controller is
        /// present, otherwise from the hand ray. The drag starts only when that ray hits the
        /// content plane; on a miss no hand flag is set and Update does nothing.
        /// </summary>
        public void OnPressDown(Hand inHand, InputInfo inInfo)
        {
            if (Hand.RIGHT == inHand)
            {
                if (true == this.isLeftHandPressedDown)
                {
                    return;
                }
                
                if (false == this.isRightHandPressedDown)
                {
                    this.pressAndScrollDiffValue = 0;
                    Vector3 tempRayOrigin = Vector3.zero;
                    Vector3 tempRayDirection = Vector3.zero;
                    // Presence of inInfo's controlManager decides the source, but the ray itself
                    // is read from VRSystem's right pointer.
                    if (null != inInfo.RightControl.controlManager)
                    {
                        tempRayOrigin = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.position;
                        tempRayDirection = VRSystem.instance.RightControllerManager.Pointer.pointer.transform.forward;
                        this.isUseHandTracking = false;
                    }
                    else if (null != inInfo.RightControl.handManager)
                    {
                        tempRayOrigin = inInfo.RightControl.handManager.HandRayObj.transform.position;
                        tempRayDirection = inInfo.RightControl.handManager.HandRayObj.transform.forward;
                        this.isUseHandTracking = true;
                    }
                    else
                    {
                        Debug.LogError("[VfbSingleSpaceItemView][OnPressDown] Both controlManager and handManager are null");
                        this.isUseHandTracking = false;
                        return;
                    }
                    Vector3 tempIntersectPoint;
                    // The plane passes through the content plane's position with normal -forward,
                    // i.e. the surface the list lies on.
                    if (IsRayIntersectWithPlane(tempRayOrigin, tempRayDirection, this.contentPlane.transform.position,
                        -this.contentPlane.transform.forward, out tempIntersectPoint))
                    {
                        this.startToScrollPoint = tempIntersectPoint;
                        this.contentPlaneInitPos = contentPlane.transform.localPosition;
                        this.isRightHandPressedDown = true;
                    }
                }
            }
            
            // Mirrors the right-hand branch for the left hand.
            if (Hand.LEFT == inHand)
            {
                if (true == this.isRightHandPressedDown)
                {
                    return;
                }
                
                if (false == this.isLeftHandPressedDown)
                {
                    this.pressAndScrollDiffValue = 0;
                    Vector3 tempRayOrigin = Vector3.zero;
                    Vector3 tempRayDirection = Vector3.zero;
                    if (null != inInfo.LeftControl.controlManager)
                    {
                        tempRayOrigin = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.position;
                        tempRayDirection = VRSystem.instance.LeftControllerManager.Pointer.pointer.transform.forward;
                        this.isUseHandTracking = false;
                    }
                    else if (null != inInfo.LeftControl.handManager)
                    {
                        tempRayOrigin = inInfo.LeftControl.handManager.HandRayObj.transform.position;
                        tempRayDirection = inInfo.LeftControl.handManager.HandRayObj.transform.forward;
                        this.isUseHandTracking = true;
                    }
                    else
                    {
                        Debug.LogError("[VfbSingleSpaceItemView][OnPressDown] Both controlManager and handManager are null");
                        this.isUseHandTracking = false;
                        return;
                    }
                    Vector3 tempIntersectPoint;
                    if (IsRayIntersectWithPlane(tempRayOrigin, tempRayDirection, this.contentPlane.transform.position,
                        -this.contentPlane.transform.forward, out tempIntersectPoint))
                    {
                        this.startToScrollPoint = tempIntersectPoint;
                        this.contentPlaneInitPos = contentPlane.transform.localPosition;
                        this.isLeftHandPressedDown = true;
                    }
                }
            }
        }

        /// <summary>
        /// Decides click versus scroll. Example: a drag of 0.03 world units ends as a click if
        /// OnPressDown was seen, while 0.08 or -0.08 counts as a scroll and only clears
        /// isPressedDown.
        /// </summary>
        public void OnPressUp()
        {
            if (Mathf.Abs(this.pressAndScrollDiffValue) > 0.05f)
            {
                Debug.Log("[VfbSingleSpaceItemView][OnPressUp] User srolled, so no need to select");
                this.isPressedDown = false;
                return;
            }

            // A release without a matching press does not click.
            if (false == this.isPressedDown)
            {
                Debug.Log("[VfbSingleSpaceItemView][OnPressUp] Not press down but got press up");
                return;
            }
            
            this.isPressedDown = false;
            this.controller?.OnSingleSpaceItemClick();
        }

        /// <summary>
        /// The right hand has priority through the else-if; the left is read only when the right
        /// flag is off.
        /// </summary>
        void Update()
        {
            if (this.isRightHandPressedDown)
            {
                this.pressAndScrollDiffValue = this.CalcControllerScrollDiffValue(Hand.RIGHT, this.isUseHandTracking);
                
                // Check if need to stop hold
                if (this.isUseHandTracking)
                {
                    // Hand-tracked drags end on pinch release and controller drags on trigger
                    // release, matching the source recorded at press.
                    if (HandTrackingSystem.instance.Input.GetPinchUp(Hand.RIGHT))
                    {
                        this.isRightHandPressedDown = false;
                    }
                }
                else
                {
                    if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.RIGHT))
                    {
                        this.isRightHandPressedDown = false;
                    }
                }
                
                // Applied even on the frame the release is detected, so the list stays where the
                // last drag value left it. Example: a ray hit 0.02 higher than at press moves the
                // content 20 local units up from its starting position.
                this.contentPlane.transform.localPosition = 
                    new Vector3(this.contentPlaneInitPos.x, this.contentPlaneInitPos.y + this.pressAndScrollDiffValue * 1000, this.contentPlaneInitPos.z);
                
            }
            
            else if (this.isLeftHandPressedDown)
            {
                this.pressAndScrollDiffValue = this.CalcControllerScrollDiffValue(Hand.LEFT, this.isUseHandTracking);
                
                // Check if need to stop hold
                if (this.isUseHandTracking)
                {
                    if (HandTrackingSystem.instance.Input.GetPinchUp(Hand.LEFT))
                    {
                        this.isLeftHandPressedDown = false;
                    }
                }
                else
                {
                    if (VRSystem.instance.Input.GetPressUp(ButtonId.TRIGGER, Hand.LEFT))
                    {
                        this.isLeftHandPressedDown = false;
                    }
                }
                
                this.contentPlane.transform.localPosition = 
                    new Vector3(this.contentPlaneInitPos.x, this.contentPlaneInitPos.y + this.pressAndScrollDiffValue * 1000, this.contentPlaneInitPos.z);
            }
        }

        /// <summary>
        /// Uses Unity's Plane.Raycast, which fails when the ray is parallel to the plane or points
        /// away from it; the out point is then zero and false is returned.
        /// </summary>
        bool IsRayIntersectWithPlane(Vector3 inRayOrigin, Vector3 inRayDir, Vector3 inPlanePoint, Vector3 inPlaneNormal, out Vector3 outIntersectPoint)
        {
            var tempPlane = new Plane(inPlaneNormal, inPlanePoint);
            Ray tempRay = new Ray(inRayOrigin, inRayDir);
            var enter = 0.0f;
 
            if (tempPlane.Raycast(tempRay, out enter)) {
                //Get the point that is clicked
                outIntersectPoint = tempRay.GetPoint (enter);
                return true;
            }

            outIntersectPoint = Vector3.zero;
            return false;
        }

        /// <summary>
        /// Recasts the ray of the given hand from the source chosen at press time and returns the
        /// world y of the hit minus the press point's y. Only the vertical difference counts, and a
        /// ray that misses gives 0, which snaps the content back to its start position in Update.
        /// </summary>
        float CalcControllerScrollDiffValue(Hand inHand, bool inIsUseHandTracking)
        {
            Vector3 tempRayOrigin = Vector3.zero;
            Vector3 tempRayDirection = Vector3.zero;
            
            if (Hand.RIGHT == inHand)
            {
                if (inIsUseHandTracking)
                {
                    tempRayOrigin = CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager
                        .HandRayObj.transform.position;
                    tempRayDirection = CommonComponent.HandTracking.HandTrackingSystem.instance.RightHandManager
                        .HandRayObj.transform.forward;
                }
                else
                {
                    tempRayOrigin = VRSystem.instance.RightControllerManager
                        .Pointer.pointer.transform.position;
                    tempRayDirection = VRSystem.instance.RightControllerManager
                        .Pointer.pointer.transform.forward;
                }
            }
            else if (Hand.LEFT == inHand)
            {
                if (inIsUseHandTracking)
                {
                    tempRayOrigin = CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager
                        .HandRayObj.transform.position;
                    tempRayDirection = CommonComponent.HandTracking.HandTrackingSystem.instance.LeftHandManager
                        .HandRayObj.transform.forward;
                }
                else
                {
                    tempRayOrigin = VRSystem.instance.LeftControllerManager
                        .Pointer.pointer.transform.position;
                    tempRayDirection = VRSystem.instance.LeftControllerManager
                        .Pointer.pointer.transform.forward;
                }
            }
            
            Vector3 tempIntersectPoint;
            float tempScrollDiffValue = 0;
            if (IsRayIntersectWithPlane(tempRayOrigin, tempRayDirection, this.contentPlane.transform.position,
                -this.contentPlane.transform.forward, out tempIntersectPoint))
            {
                tempScrollDiffValue = tempIntersectPoint.y - this.startToScrollPoint.y;
            }

            return tempScrollDiffValue;
        }
    }
}
