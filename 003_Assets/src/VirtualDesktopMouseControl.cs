/*
 * Turns a VR laser pointer resting on a desktop-display surface into mouse input, either for a
 * local monitor through PDSVirtualDesktopManager (chosen by monitorId) or for a remote desktop
 * session through RemoteDesktopManager. Laser-pointer and controller callbacks decide which hand
 * owns the cursor. OnLaserPointerStay maps the hit's texture coordinate through the letterbox
 * offset from CalculateUVOffset to screen pixels, moves the cursor, and turns the analog trigger
 * into left press and release; grip gives the right button and touchpad commands give the wheel.
 * The shared flags isSetControlHand, isEnableUpdateCursor, pauseMouseTracker, isMouseClicked and
 * KeepControlMouse link these paths. Update watches whether the real mouse has moved away from the
 * position set here, and either drops control or resumes tracking.
 */
using CommonComponent;
using CommonComponent.HandTracking;
using UnityEngine;
using VRMeeting;
using VRMeeting.Commands;
using VRMeeting.RemoteDesktop;
using VRMeeting.Util;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.PDS.UI.Common;
using static CommonComponent.LaserPointer;

public class VirtualDesktopMouseControl : MonoBehaviour
{
    /// <summary>
    /// Hand that drives the cursor; it is only acted on while isSetControlHand is true.
    /// </summary>
    private Hand currentControlHand = Hand.RIGHT;
    /// <summary>
    /// Last pixel position pushed to the cursor; -1 means none, and CheckComputerMouseMove does
    /// nothing while either coordinate is -1.
    /// </summary>
    private int mouseX = -1;
    private int mouseY = -1;

    [SerializeField]
    private Collider targetCollider;
    [SerializeField]
    private VirtualDesktopKeyboardControl virtualDesktopKeyBoardControl;
    /// <summary>
    /// Picks the local monitor for every PDSVirtualDesktopManager call; remote mode sizes come from
    /// RemoteDesktopManager instead.
    /// </summary>
    public int monitorId;


    [SerializeField]
    private PDSContentWindowVirtualDesktopMenuController stackObj;

    /// <summary>
    /// Its width-to-height ratio is compared with the screen's ratio in CalculateUVOffset to find
    /// the empty bands around the picture.
    /// </summary>
    [SerializeField]   // stack content size   this value is (width, height)
    private Vector2 referenceParentRect;

    /// <summary>
    /// Seconds that Update keeps cursor movement frozen after a trigger click, unless the real
    /// mouse drifts far enough first.
    /// </summary>
    [SerializeField]
    private float mouseClickedInterval = 0.5f;

    /// <summary>
    /// Latch for the analog trigger, so one pull sends one left press and one release.
    /// </summary>
    private bool isMouseClicked;
    private bool isSetControlHand;
    private bool isEnableUpdateCursor;
    /// <summary>
    /// Set by a click; while true, Update counts time or checks drift to decide when cursor
    /// movement resumes.
    /// </summary>
    private bool pauseMouseTracker;

    //hand scroll feature definitions
    private bool isMouseLeftDown;
    private bool isMouserRightDown;
    private bool isRegisteredScrollCommandForRightHand;
    private bool isRegisteredScrollCommandForLeftHand;

    /// <summary>
    /// Set when the laser leaves while the window has focus; UpdateWindowsCursor skips local cursor
    /// updates while it is true, and each stay event clears it.
    /// </summary>
    bool KeepControlMouse = false;
    /// <summary>
    /// Pixel under the laser, refreshed on every cursor update even while the cursor itself is
    /// frozen; Update measures drift against it.
    /// </summary>
    private int raycastPosX;
    private int raycastPosY;

    private float mousePausedTimer;
    private Vector2 curPos;
    private Vector2 uvOffset = Vector2.zero;

    private RaycastHit[] raycastHits;

    //VDI support variable
    bool isRemoteDesktop = false;
    /// <summary>
    /// Switches all mouse output between the local monitor and the remote session, and hands the
    /// same flag to the keyboard control so both send to the same place.
    /// </summary>
    public void SetUseRemoteDesktop(bool isRemoteDesktop)
    {
        Debug.Log(string.Format("[PDSVirtualDesktopMouseControl][SetUseRemoteDesktop] {0}", isRemoteDesktop));
        this.isRemoteDesktop = isRemoteDesktop;
        virtualDesktopKeyBoardControl.SetIsUseRemoteDesktop(this.isRemoteDesktop);
    }

    /// <summary>
    /// Claims control when a different hand presses or no hand holds it. Buttons still held are
    /// released first at the old coordinates. isMouseClicked starts true so the pull that claimed
    /// control is not sent as a click; the next release below 0.2 only clears the latch, since no
    /// left press was recorded.
    /// </summary>
    public void OnTriggerPressed(Hand hand, InputInfo inputInfo)
    {
        if (!this.enabled)
            return;
        if (currentControlHand != hand || !isSetControlHand)
        {
            TriggerMouseLeftUp();
            TriggerMouseRightUp();
            currentControlHand = hand;
            isSetControlHand = true;
            isMouseClicked = true;
            isEnableUpdateCursor = true;
            pauseMouseTracker = false;
            CalculateUVOffset();
        }
    }

    /// <summary>
    /// Worked example: a 1600x900 surface (ratio 1.778) showing a 1280x1024 screen (ratio 1.25)
    /// gives side bands; the picture is 1280*(900/1024)=1125 wide, so
    /// uvOffset.x=(1600-1125)/1600/2=0.1484. A 1200x900 surface showing 1920x1080 gives top and
    /// bottom bands: the height is 1080*(1200/1920)=675, so uvOffset.y=(900-675)/900/2=0.125.
    /// </summary>
    public void CalculateUVOffset()
    {
        Debug.Log("[PDSVirtualDesktopMouseControl][CalculateUVOffset]");

        float contentRatio = referenceParentRect.x / referenceParentRect.y;

        float referenceRatio = 0f;
        if (isRemoteDesktop)
        {
            RemoteDesktopManager rdManager = RemoteDesktopManager.instance;
            // Returning here leaves the previous uvOffset in place.
            if(rdManager == null)
            {
                Debug.LogError("[PDSVirtualDesktopMouseControl][CalculateUVOffset] RemoteDesktopManager.instance NULL, return");
                return;
            }
            referenceRatio = rdManager.ScreenWidth / (float)rdManager.ScreenHeight;
        }
        else
        {
            referenceRatio = PDSVirtualDesktopManager.instance.GetMonitorWidth(monitorId) / (float)PDSVirtualDesktopManager.instance.GetMonitorHeight(monitorId);
        }



        if (contentRatio > referenceRatio)
        { // 좌우여백
            float realContentWidth = 0f;
            if (isRemoteDesktop)
            {
                RemoteDesktopManager rdManager = RemoteDesktopManager.instance;
                if (rdManager == null)
                {
                    Debug.LogError("[PDSVirtualDesktopMouseControl][CalculateUVOffset] RemoteDesktopManager.instance NULL, return");
                    return;
                }
                realContentWidth = rdManager.ScreenWidth * (referenceParentRect.y / rdManager.ScreenHeight);
            }
            else
            {
                realContentWidth = PDSVirtualDesktopManager.instance.GetMonitorWidth(monitorId) * (referenceParentRect.y / PDSVirtualDesktopManager.instance.GetMonitorHeight(monitorId));
            }

            uvOffset = new Vector2((referenceParentRect.x - realContentWidth) / referenceParentRect.x / 2, 0f);
        }
        else if (contentRatio < referenceRatio)
        { // 상하여백

            float realContentHeight = 0f;
            if (isRemoteDesktop)
            {
                realContentHeight = RemoteDesktopManager.instance.ScreenHeight * (referenceParentRect.x / RemoteDesktopManager.instance.ScreenWidth);
            }
            else
            {
                realContentHeight = PDSVirtualDesktopManager.instance.GetMonitorHeight(monitorId) * (referenceParentRect.x / PDSVirtualDesktopManager.instance.GetMonitorWidth(monitorId));
            }

            uvOffset = new Vector2(0f, (referenceParentRect.y - realContentHeight) / referenceParentRect.y / 2);
        }
        else
        {
            // Equal ratios mean the picture fills the surface, so no band is trimmed.
            uvOffset = Vector2.zero;
        }
    }


    /// <summary>
    /// Only when hand tracking is detected does a press event send a left press directly; with
    /// controllers the left click comes from the analog trigger value in CheckMouseBehavior.
    /// </summary>
    public void OnTriggerPressDown(Hand hand, InputInfo inputInfo)
    {
        if (!this.enabled)
            return;
        if (currentControlHand == hand && HandTrackingSystem.instance.IsDetectedHandTracking)
        {
            Debug.Log("PDSVirtualDesktopMouseControl::OnTriggerPressDown IsDetectedHandTracking");
            TriggerMouseLeftDown();
        }
    }
    public void OnTriggerPresseUp(Hand hand, InputInfo inputInfo)
    {
        if (!this.enabled)
            return;
        if (currentControlHand == hand && HandTrackingSystem.instance.IsDetectedHandTracking)
        {
            Debug.Log("PDSVirtualDesktopMouseControl::OnTriggerPressUp IsDetectedHandTracking");
            TriggerMouseLeftUp();
        }
    }



    /// <summary>
    /// Grip maps to the right button only on controllers, and any hand-tracking detection ignores
    /// it.
    /// </summary>
    public void OnGripPressDown(Hand hand, InputInfo inputInfo)
    {
        if (!this.enabled)
            return;
        if (HandTrackingSystem.instance.IsDetectedHandTracking)
        {
            return;
        }
        if (currentControlHand == hand)
        {
            TriggerMouseRightDown();
        }
    }

    public void OnGripPresseUp(Hand hand, InputInfo inputInfo)
    {
        if (!this.enabled)
            return;
        if (HandTrackingSystem.instance.IsDetectedHandTracking)
        {
            return;
        }

        // Unlike the press, the release also needs a hand to hold control.
        if (currentControlHand == hand && isSetControlHand)
        {
            TriggerMouseRightUp();
        }
    }



    /// <summary>
    /// The leaving hand's scroll commands are always removed. If the desktop window has focus,
    /// control is kept and only the buttons are released. Otherwise, if the leaving hand owned
    /// control, every flag resets and mouseX/mouseY return to -1 so drift checks stop.
    /// </summary>
    public void OnLaserPointerLeave(Hand hand, InputInfo inputInfo)
    {
        if (!this.enabled)
            return;

        UnregisterScrollCommand(hand);

        if (stackObj.IsFocus)
        {
            KeepControlMouse = true;
            isMouseClicked = false;
            TriggerMouseLeftUp();
            TriggerMouseRightUp();
            return;
        }

        if (currentControlHand == hand)
        {
            KeepControlMouse = false;
            isMouseClicked = false;
            isSetControlHand = false;
            isEnableUpdateCursor = false;
            pauseMouseTracker = false;
            TriggerMouseLeftUp();
            TriggerMouseRightUp();
            mouseX = -1;
            mouseY = -1;
        }
    }

    //------ hand scroll trigger events 
    public void OnLaserPointerEnter(Hand hand, InputInfo inputInfo)
    {
        if (!this.enabled)
            return;

        // Scroll commands are registered only for the hand that owns control at the moment of
        // entering.
        if (currentControlHand == hand)
        {
            RegisterScrollCommand(hand);
        }
    }

    /// <summary>
    /// Runs per frame while the laser rests on the surface. Remote updates are throttled to one
    /// every 0.05 s: at 90 fps, about 0.0111 s per frame, the timer passes 0.05 on the fifth frame.
    /// Local updates run every frame and reset the timer, so switching to remote starts counting
    /// from zero.
    /// </summary>
    public void OnLaserPointerStay(Hand hand, InputInfo inputInfo)
    {

        if (!this.enabled)
            return;

        // Stay events from a hand without control, or before any trigger press has claimed
        // control, are ignored.
        if (!isSetControlHand || currentControlHand != hand)
            return;

        if (currentControlHand == hand)
        {
            if (isRemoteDesktop)
            {
                mouseMoveTimer += Time.deltaTime;
                if (mouseMoveTimer >= 0.05f)
                {
                    KeepControlMouse = false;
                    UpdateWindowsCursor(inputInfo);
                    CheckMouseBehavior();
                    mouseMoveTimer = 0f;
                }
            }
            else
            {
                KeepControlMouse = false;
                UpdateWindowsCursor(inputInfo);
                CheckMouseBehavior();
                mouseMoveTimer = 0f;
            }
        }

    }







    /// <summary>
    /// Cursor updates are frozen before the press is sent, so the position stays where it was
    /// pressed while Update waits for mouseClickedInterval or real mouse drift.
    /// </summary>
    private void SendMouseClicked()
    {
        mousePausedTimer = 0f;
        pauseMouseTracker = true;
        isEnableUpdateCursor = false;
        TriggerMouseLeftDown();
    }

    /// <summary>
    /// Worked example on 1920x1080, cursor set to (960,540) and now read at (1100,600):
    /// 140*100/1920=7.29 plus 60*100/1080=5.56 makes 12.85, which is at least 10, so control is
    /// dropped. The reset matches the one in OnLaserPointerLeave, except that KeepControlMouse and
    /// the scroll registrations stay as they are.
    /// </summary>
    private void CheckComputerMouseMove()
    {
        if (mouseX == -1 || mouseY == -1)
            return;

        Vector2 curPos = PDSVirtualDesktopManager.instance.GetCursorPositionByMonitorId(monitorId);

        // A reading with either coordinate at zero is treated as no reading, which also skips a
        // real cursor sitting on the left or top edge.
        if (curPos.x == 0 || curPos.y == 0)
            return;

        // check computer mouse is moved.
        if (((
                Mathf.Abs(mouseX - curPos.x) * 100f / PDSVirtualDesktopManager.instance.GetMonitorWidth(monitorId)) +
                    Mathf.Abs(mouseY - curPos.y) * 100f / PDSVirtualDesktopManager.instance.GetMonitorHeight(monitorId)) >= 10f)
        {
            Debug.Log("Detect computer mouse move!!!");
            pauseMouseTracker = false;
            isEnableUpdateCursor = true;

            isMouseClicked = false;  
            isSetControlHand = false;
            isEnableUpdateCursor = false;
            pauseMouseTracker = false;
            TriggerMouseLeftUp();
            TriggerMouseRightUp();
            mouseX = -1;
            mouseY = -1;
        }
    }

    /// <summary>
    /// Reads the raycast hit of the controlling hand's side of inputInfo. Example with
    /// uvOffset.x=0.1484 on a 1280-wide screen: u=0.5 gives (0.5-0.1484)/0.7031=0.5, which is pixel
    /// 640, and u=0.1 falls in the left band and clamps to 0.
    /// </summary>
    private void UpdateWindowsCursor(InputInfo inputInfo)
    {
        // Only local updates honour KeepControlMouse; remote updates always go through.
        if (KeepControlMouse && !isRemoteDesktop)
            return;

        RaycastHit hit;

        if (Hand.LEFT == currentControlHand)
        {
            hit = inputInfo.LeftControl.raycastHit.Value;
        }
        else
        {
            hit = inputInfo.RightControl.raycastHit.Value;
        }


        Vector2 textureCoord = hit.textureCoord;
        float normalizeTextureCoordX = 0f;

        if (textureCoord.x >= uvOffset.x && textureCoord.x <= (1f - uvOffset.x))
        { //content 영역 내부
            normalizeTextureCoordX = (textureCoord.x - uvOffset.x) / (1f - 2f * uvOffset.x);
        }
        else if (textureCoord.x < uvOffset.x)
        { //content 영역 외부(left)
            normalizeTextureCoordX = 0f;
        }
        else if (textureCoord.x > (1f - uvOffset.x))
        { //content 영역 외부(right)
            normalizeTextureCoordX = 1f;
        }

        float normalizeTextureCoordY = 0f;
        if(textureCoord.y >= uvOffset.y && textureCoord.y <= (1f - uvOffset.y))
        { //content 영역 내부
            normalizeTextureCoordY = (textureCoord.y - uvOffset.y) / (1f - 2f * uvOffset.y);
        }
        else if (textureCoord.y < uvOffset.y)
        { //content 영역 외부(top)
            normalizeTextureCoordY = 0f;
        }
        else if (textureCoord.y > (1f - uvOffset.y))
        { //content 영역 외부(bottom)
            normalizeTextureCoordY = 1f;
        }

        // The vertical coordinate is flipped because texture v grows upward while screen rows grow
        // downward: v=0.25 on 1080 rows gives floor(1080*0.75)=810.
        if (isRemoteDesktop)
        {
            RemoteDesktopManager rdManager = RemoteDesktopManager.instance;
            if (rdManager == null)
            {
                Debug.LogError("[PDSVirtualDesktopMouseControl][UpdateWindowsCursor] RemoteDesktopManager.instance NULL, return");
                return;
            }
            raycastPosX = Mathf.FloorToInt(rdManager.ScreenWidth * normalizeTextureCoordX);
            raycastPosY = Mathf.FloorToInt(rdManager.ScreenHeight * (1f - normalizeTextureCoordY));
        }
        else
        {
            raycastPosX = Mathf.FloorToInt(PDSVirtualDesktopManager.instance.GetMonitorWidth(monitorId) * normalizeTextureCoordX);
            raycastPosY = Mathf.FloorToInt(PDSVirtualDesktopManager.instance.GetMonitorHeight(monitorId) * (1f - normalizeTextureCoordY));
        }

        // When frozen after a click, only raycastPosX/Y change; mouseX/mouseY and the real cursor
        // keep the press position.
        if (isEnableUpdateCursor)
        {
            mouseX = raycastPosX;
            mouseY = raycastPosY;

            if (isRemoteDesktop)
            {
                RemoteDesktopManager rdManager = RemoteDesktopManager.instance;
                if (rdManager == null)
                {
                    Debug.LogError("[PDSVirtualDesktopMouseControl][UpdateWindowsCursor] RemoteDesktopManager.instance NULL, return");
                    return;
                }
                // The remote cursor takes fractions of the screen size, not pixels: 640 on a
                // 1280-wide screen is sent as 0.5.
                RemoteDesktopManager.instance.SetMousePos(mouseX / (float)RemoteDesktopManager.instance.ScreenWidth, mouseY / (float)RemoteDesktopManager.instance.ScreenHeight);
                return;
            }

            PDSVirtualDesktopManager.instance.SetCursorPositionByMonitorId(monitorId, mouseX, mouseY);
        }
    }

    //---- trigger keys

    private void TriggerMouseLeftDown()
    {
        // The flag is set before sending, so a later TriggerMouseLeftUp sends a release even when
        // the remote manager was missing and no press went out.
        isMouseLeftDown = true;
        if (!isRemoteDesktop)
        {
            PDSVirtualDesktopManager.instance.SetMouseLeftDownByMonitorId(monitorId, mouseX, mouseY);
        }
        else
        {
            RemoteDesktopManager rdManager = RemoteDesktopManager.instance;
            if (rdManager == null)
            {
                Debug.LogError("[PDSVirtualDesktopMouseControl][TriggerMouseLeftDown] RemoteDesktopManager.instance NULL, return");
                return;
            }
            rdManager.MouseAction("Left", "Down", mouseX / (float)rdManager.ScreenWidth, mouseY / (float)rdManager.ScreenHeight);
        }
    }

    /// <summary>
    /// Sends only when a press is on record, so reset paths can call it freely. If the remote
    /// manager is missing, the flag stays set and the next call tries the release again.
    /// </summary>
    private void TriggerMouseLeftUp()
    {
        if (isMouseLeftDown)
        {
            if (!isRemoteDesktop)
            {
                PDSVirtualDesktopManager.instance.SetMouseLeftUpByMonitorId(monitorId, mouseX, mouseY);
            }
            else
            {
                RemoteDesktopManager rdManager = RemoteDesktopManager.instance;
                if (rdManager == null)
                {
                    Debug.LogError("[PDSVirtualDesktopMouseControl][TriggerMouseLeftUp] RemoteDesktopManager.instance NULL, return");
                    return;
                }
                rdManager.MouseAction("Left", "Up", mouseX / (float)rdManager.ScreenWidth, mouseY / (float)rdManager.ScreenHeight);
            }
            isMouseLeftDown = false;
        }
    }

    private void TriggerMouseRightDown()
    {
        // Same bookkeeping as the left button: the flag is set first and cleared only after a
        // release is sent.
        isMouserRightDown = true;
        if (!isRemoteDesktop)
        {
            PDSVirtualDesktopManager.instance.SetMouseRightDownByMonitorId(monitorId, mouseX, mouseY);
        }
        else
        {
            RemoteDesktopManager rdManager = RemoteDesktopManager.instance;
            if (rdManager == null)
            {
                Debug.LogError("[PDSVirtualDesktopMouseControl][TriggerMouseRightDown] RemoteDesktopManager.instance NULL, return");
                return;
            }
            rdManager.MouseAction("Right", "Down", mouseX / (float)rdManager.ScreenWidth, mouseY / (float)rdManager.ScreenHeight);
        }
    }

    private void TriggerMouseRightUp()
    {
        if (isMouserRightDown)
        {
            if (!isRemoteDesktop)
            {
                PDSVirtualDesktopManager.instance.SetMouseRightUpByMonitorId(monitorId, mouseX, mouseY);
            }
            else
            {
                RemoteDesktopManager rdManager = RemoteDesktopManager.instance;
                if (rdManager == null)
                {
                    Debug.LogError("[PDSVirtualDesktopMouseControl][TriggerMouseRightUp] RemoteDesktopManager.instance NULL, return");
                    return;
                }
                rdManager.MouseAction("Right", "Up", mouseX / (float)rdManager.ScreenWidth, mouseY / (float)rdManager.ScreenHeight);
            }
            isMouserRightDown = false;
        }
    }




    /// <summary>
    /// The local wheel event uses the cursor position. The remote call passes 0 and 10 in the two
    /// slots that carry cursor fractions elsewhere; scrolling down passes -10.
    /// </summary>
    private void TriggerMouseScrollUp()
    {
        if (isSetControlHand)
        {
            if (!isRemoteDesktop)
            {
                PDSVirtualDesktopManager.instance.SetMouseWheelUpByMonitorId(monitorId, mouseX, mouseY);
            }
            else
            {
                RemoteDesktopManager rdManager = RemoteDesktopManager.instance;
                if (rdManager == null)
                {
                    Debug.LogError("[PDSVirtualDesktopMouseControl][TriggerMouseScrollUp] RemoteDesktopManager.instance NULL, return");
                    return;
                }
                rdManager.MouseAction("Middle", "Scroll", 0, 10);
            }
        }

    }

    private void TriggerMouseScrollDown()
    {

        // Nothing is sent unless some hand holds control.
        if (isSetControlHand)
        {
            if (!isRemoteDesktop)
            {
                PDSVirtualDesktopManager.instance.SetMouseWheelDownByMonitorId(monitorId, mouseX, mouseY);
            }
            else
            {
                RemoteDesktopManager rdManager = RemoteDesktopManager.instance;
                if (rdManager == null)
                {
                    Debug.LogError("[PDSVirtualDesktopMouseControl][TriggerMouseScrollDown] RemoteDesktopManager.instance NULL, return");
                    return;
                }
                rdManager.MouseAction("Middle", "Scroll", 0, -10);
            }
        }
    }

    ////// -------- hand scroll event hooks





    private ScrollBarScrollUpByControllerButtonCommand scrollBarScrollUpByRightHandControllerButtonCommand;
    /// <summary>
    /// One up/down pair per hand, so each pair can be registered and removed with its own
    /// TriggerHand filter.
    /// </summary>
    private ScrollBarScrollDownByControllerButtonCommand scrollBarScrollDownByRightHandControllerButtonCommand;
    private ScrollBarScrollUpByControllerButtonCommand scrollBarScrollUpByLeftHandControllerButtonCommand;
    private ScrollBarScrollDownByControllerButtonCommand scrollBarScrollDownByLeftHandControllerButtonCommand;

    /// <summary>
    /// The per-hand flags make repeated enter events register each pair only once.
    /// </summary>
    private void RegisterScrollCommand(Hand inHand)
    {
        if (Hand.RIGHT == inHand)
        {
            if (isRegisteredScrollCommandForRightHand == false)
            {
                VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByRightHandControllerButtonCommand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByRightHandControllerButtonCommand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                isRegisteredScrollCommandForRightHand = true;
            }
        }
        else if (Hand.LEFT == inHand)
        {
            if (isRegisteredScrollCommandForLeftHand == false)
            {
                VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByLeftHandControllerButtonCommand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                VRMeetingControllerHotKeyManager.instance.RegisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByLeftHandControllerButtonCommand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                isRegisteredScrollCommandForLeftHand = true;
            }
        }
        else
        {
            Debug.LogError("[PDSVirtualDesktopMouseControl][RegisterScrollCommand] Unknown hand : " + inHand.ToString());
        }
    }

    /// <summary>
    /// Does nothing for a hand that is not registered, so OnDestroy can call it for both hands.
    /// </summary>
    private void UnregisterScrollCommand(Hand inHand)
    {
        if (Hand.RIGHT == inHand)
        {
            if (isRegisteredScrollCommandForRightHand == true)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByRightHandControllerButtonCommand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByRightHandControllerButtonCommand, VRMeeting.Commands.Command.TriggerHand.RightOnly);
                isRegisteredScrollCommandForRightHand = false;
            }
        }
        else if (Hand.LEFT == inHand)
        {
            if (isRegisteredScrollCommandForLeftHand == true)
            {
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayUpButtonCommand(scrollBarScrollUpByLeftHandControllerButtonCommand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                VRMeetingControllerHotKeyManager.instance.UnregisterTouchPad2WayDownButtonCommand(scrollBarScrollDownByLeftHandControllerButtonCommand, VRMeeting.Commands.Command.TriggerHand.LeftOnly);
                isRegisteredScrollCommandForLeftHand = false;
            }
        }
        else
        {
            Debug.LogError("[PDSVirtualDesktopMouseControl][RegisterScrollCommand] Unknown hand : " + inHand.ToString());
        }
    }




    /// <summary>
    /// Builds the command objects and wires their callbacks before any enter event can register
    /// them.
    /// </summary>
    private void Awake()
    {
        raycastHits = new RaycastHit[5];

        scrollBarScrollUpByRightHandControllerButtonCommand = new ScrollBarScrollUpByControllerButtonCommand();
        scrollBarScrollDownByRightHandControllerButtonCommand = new ScrollBarScrollDownByControllerButtonCommand();
        scrollBarScrollUpByRightHandControllerButtonCommand.Callback += RightHandScrollUp;
        scrollBarScrollDownByRightHandControllerButtonCommand.Callback += RightHandScrollDown;

        scrollBarScrollUpByLeftHandControllerButtonCommand = new ScrollBarScrollUpByControllerButtonCommand();
        scrollBarScrollDownByLeftHandControllerButtonCommand = new ScrollBarScrollDownByControllerButtonCommand();
        scrollBarScrollUpByLeftHandControllerButtonCommand.Callback += LeftHandScrollUp;
        scrollBarScrollDownByLeftHandControllerButtonCommand.Callback += LeftHandScrollDown;
    }

    private void RightHandScrollUp()
    {
        // A hand's pair can still be registered after the other hand has taken control without a
        // leave event, so each callback checks ownership again.
        if (isSetControlHand)
        {
            if (currentControlHand == Hand.RIGHT)
            {
                TriggerMouseScrollUp();
            }
        }
    }

    private void RightHandScrollDown()
    {
        if (isSetControlHand)
        {
            if (currentControlHand == Hand.RIGHT)
            {
                TriggerMouseScrollDown();
            }
        }
    }

    private void LeftHandScrollUp()
    {
        if (isSetControlHand)
        {
            if (currentControlHand == Hand.LEFT)
            {
                TriggerMouseScrollUp();
            }
        }
    }

    private void LeftHandScrollDown()
    {
        if (isSetControlHand)
        {
            if (currentControlHand == Hand.LEFT)
            {
                TriggerMouseScrollDown();
            }
        }
    }

    /// <summary>
    /// Hysteresis: a press fires at 0.3 or above and the release at 0.2 or below; a value such as
    /// 0.25 keeps the current state, so a trigger hovering near one threshold does not chatter.
    /// </summary>
    private void CheckMouseBehavior()
    {
        if (isSetControlHand)
        {
            if (VRSystem.instance.Input.GetTriggerValue(currentControlHand) >= 0.3f)
            {
                if (isMouseClicked == false)
                {
                    isMouseClicked = true;
                    SendMouseClicked();
                }
            }
            if (VRSystem.instance.Input.GetTriggerValue(currentControlHand) <= 0.2f)
            {
                if (isMouseClicked == true)
                {
                    isMouseClicked = false;
                    TriggerMouseLeftUp();
                }
            }
        }
    }

    void OnDestroy()
    {
        // Removal from the hotkey manager comes first, then the callbacks are detached and the
        // references dropped.
        UnregisterScrollCommand(Hand.RIGHT);
        UnregisterScrollCommand(Hand.LEFT);
        if (scrollBarScrollUpByRightHandControllerButtonCommand != null)
        {
            scrollBarScrollUpByRightHandControllerButtonCommand.Callback -= RightHandScrollUp;
            scrollBarScrollUpByRightHandControllerButtonCommand = null;
        }
        if (scrollBarScrollDownByRightHandControllerButtonCommand != null)
        {
            scrollBarScrollDownByRightHandControllerButtonCommand.Callback -= RightHandScrollDown;
            scrollBarScrollDownByRightHandControllerButtonCommand = null;
        }
        if (scrollBarScrollUpByLeftHandControllerButtonCommand != null)
        {
            scrollBarScrollUpByLeftHandControllerButtonCommand.Callback -= LeftHandScrollUp;
            scrollBarScrollUpByLeftHandControllerButtonCommand = null;
        }
        if (scrollBarScrollDownByLeftHandControllerButtonCommand != null)
        {
            scrollBarScrollDownByLeftHandControllerButtonCommand.Callback -= LeftHandScrollDown;
            scrollBarScrollDownByLeftHandControllerButtonCommand = null;
        }
    }

    void Update()
    {
        if(this.enabled == false)
        {
            return;
        }

        // In remote mode cursor updates are re-enabled every frame, so the post-click freeze and
        // drift checks apply only to local monitors.
        if (isRemoteDesktop)
        {
            isEnableUpdateCursor = true;
            return;
        }


        if (isSetControlHand)
        {
            CheckComputerMouseMove();
        }
        if (pauseMouseTracker)
        {
            // Drift is measured against the laser pixel with the same 10-point sum as
            // CheckComputerMouseMove. Enough drift resumes tracking at once; otherwise tracking
            // resumes once the pause reaches mouseClickedInterval (0.5 s by default).
            curPos = PDSVirtualDesktopManager.instance.GetCursorPositionByMonitorId(monitorId);

            // check computer mouse is moved.
            if (((Mathf.Abs(raycastPosX - curPos.x) * 100f / PDSVirtualDesktopManager.instance.GetMonitorWidth(monitorId)) +
                    (Mathf.Abs(raycastPosY - curPos.y) * 100f / PDSVirtualDesktopManager.instance.GetMonitorHeight(monitorId))) >= 10f)
            {
                pauseMouseTracker = false;
                isEnableUpdateCursor = true;
                mousePausedTimer = 0f;
            }
            else
            {
                mousePausedTimer += Time.deltaTime;
                if (mousePausedTimer >= mouseClickedInterval)
                {
                    pauseMouseTracker = false;
                    isEnableUpdateCursor = true;
                }
            }
        }
    }

    /// <summary>
    /// Accumulates only on remote stay events, for the 0.05 s throttle.
    /// </summary>
    float mouseMoveTimer = 0f;
}
