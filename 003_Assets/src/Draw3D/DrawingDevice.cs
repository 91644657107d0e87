using CommonComponent;
using UnityEngine;
using VRMeeting;
using VRMeeting.Commands;

namespace Draw3D
{
    /// <summary>
    /// The base of the drawing devices (3D drawing in the room, whiteboards): switches the pen or eraser onto the
    /// controller of the active hand, binds its trigger, and each frame draws while the trigger is held
    /// (Draw/Stop of the device) or erases the lines the eraser touches (EraseLine of the device).
    /// </summary>
    public abstract class DrawingDevice : MonoBehaviour
    {
        [SerializeField] protected Color initColor = Color.white;
        [SerializeField] protected DrawingDeviceHelper deviceHelper = new DrawingDeviceHelper();
        [SerializeField] protected AudioSource drawingAudioSource;

        // Drawing: a point is taken when the pen moved fecthPointDistanceStep or drawingFetchTime passed;
        // the line drawn so far is sent every flushDrawingLineInterval seconds.
        [SerializeField] protected float fecthPointDistanceStep = 0.005f;
        [SerializeField] protected float drawingFetchTime = 0.1f;
        [SerializeField] protected float flushDrawingLineInterval = 0.2f;
        /// <summary>
        /// The point step and fetch time decide when AddPoint runs. The tolerance and segment
        /// length are passed to each AddPoint and to OnLineCreated.
        /// </summary>
        [SerializeField] protected float simplifiedTolerence = 0.001f;
        [SerializeField] protected float smoothPointSegmentLength = 0.01f;

        /// <summary>
        /// Layers of the menus. When one is within 0.05 in front of the pen tip, no point is taken.
        /// Zero turns the check off.
        /// </summary>
        protected int pointingUIMask;
        protected Color currentColor = Color.white;
        protected bool isTriggerOn;
        /// <summary>
        /// isClearing holds back reloads while a clear is on its way. A reload asked for meanwhile
        /// sets isGettingWhenClearing and runs once the clear completes.
        /// </summary>
        protected bool isClearing;
        protected bool isGettingWhenClearing;
        protected bool isEraserModeOn;
        protected bool isHostControlLockDraw;
        protected Hand currentActivedHand = Hand.RIGHT;
        protected float drawingFetchStunElapse;
        protected float flushDrawingLineTime;
        /// <summary>
        /// The last point taken for the line. It is null before the first point, so the first point
        /// is always taken.
        /// </summary>
        protected Vector3? prePosition;

        private PDSDrawTool drawTool;
        private bool isDrawModeOn;
        private bool isDrawing;
        /// <summary>
        /// Starts true so the first Update looks up the tools.
        /// </summary>
        private bool isDrawToolsDirty = true;

        /// <summary>
        /// Created on first use. The trigger callback is hooked only here, once per PDSDrawTool.
        /// </summary>
        protected PDSDrawTool myDrawTool
        {
            get
            {
                if (drawTool == null)
                {
                    drawTool = new PDSDrawTool();
                    drawTool.draw3DTriggerCommand.TriggerCallback += OnTriggerButton;
                }
                return drawTool;
            }
        }

        public Color PenColor
        {
            get { return currentColor; }
            set
            {
                currentColor = value;
                if (myDrawTool.Pen != null)
                {
                    myDrawTool.Pen.penColor = value;
                }
                // Others hear of the color only while draw mode is on. Otherwise it goes out with
                // the next pen state message.
                if (isDrawModeOn)
                {
                    SendPenStateMessage(isDrawModeOn, isEraserModeOn);
                }
            }
        }

        public bool IsDrawModeOn
        {
            get { return isDrawModeOn; }
            set
            {
                // Returning on an unchanged value keeps the model switch and the pen state message
                // from repeating.
                if (isDrawModeOn == value)
                {
                    return;
                }
                isDrawModeOn = value;
                SwitchModelInternal(value, isEraserModeOn, true);
            }
        }

        public bool IsEraserModeOn
        {
            get { return isEraserModeOn; }
            set
            {
                if (isEraserModeOn == value)
                {
                    return;
                }
                // The old tool is switched off before the flag changes, so the matching model mode
                // is turned off. Then the new one is switched on. The last argument false leaves
                // the trigger binding alone. The off step also releases the trigger, so the user
                // presses again after the switch.
                if (isDrawModeOn)
                {
                    SwitchModelInternal(false, isEraserModeOn, false);
                }
                isEraserModeOn = value;
                myDrawTool.draw3DTriggerCommand.isEraserModeOn = value;
                if (isDrawModeOn)
                {
                    SwitchModelInternal(true, isEraserModeOn, false);
                }
            }
        }

        public bool IsDrawing
        {
            get { return isDrawing; }
            protected set
            {
                isDrawing = value;
                if (myDrawTool.Pen != null)
                {
                    myDrawTool.Pen.isDrawing = value;
                }
            }
        }

        protected abstract void SendPenStateMessage(bool isOn, bool useEraser);
        protected abstract bool IsAllowDrawing();
        protected abstract bool IsAllowErasing();
        protected abstract void OnPause(bool pauseState);
        protected abstract void EraseLine(Draw3DLine line);
        protected abstract void Draw();
        protected abstract void Stop();

        /// <summary>
        /// The tool lookup runs first, so Draw and EraseTouchedLines see the current pen and
        /// eraser. Every state that can't draw ends a line in progress through Stop.
        /// </summary>
        protected virtual void Update()
        {
            if (isDrawToolsDirty)
            {
                RefreshDrawTools();
            }

            // A host lock acts like draw mode off: an open line is ended, but the tools stay
            // shown.
            if (!isDrawModeOn || isHostControlLockDraw)
            {
                if (isDrawing)
                {
                    Stop();
                }
                return;
            }

            if (isEraserModeOn)
            {
                // Switching to the eraser in mid-stroke ends the stroke first.
                if (isDrawing)
                {
                    Stop();
                }
                if (IsAllowErasing())
                {
                    EraseTouchedLines();
                }
            }
            else if (IsAllowDrawing())
            {
                Draw();
            }
            else if (isDrawing)
            {
                Stop();
            }
        }

        protected void RegisterCallback(VRMeetingAppLifeCyclePriority priority)
        {
            if (VRMeetingAppLifeCycleManager.instance != null)
            {
                VRMeetingAppLifeCycleManager.instance.RegisterApplicationPauseCallback(priority, OnPause);
            }
        }

        protected void UnregisterCallback(VRMeetingAppLifeCyclePriority priority)
        {
            if (VRMeetingAppLifeCycleManager.instance != null)
            {
                VRMeetingAppLifeCycleManager.instance.UnregisterApplicationPauseCallback(priority, OnPause);
            }
        }

        /// <summary> The tools on the controller model are to be looked up again (the model may have changed). </summary>
        protected void DirtyDrawTools()
        {
            isDrawToolsDirty = true;
        }

        protected void PlayDrawingSound()
        {
            if (drawingAudioSource != null && !drawingAudioSource.isPlaying)
            {
                drawingAudioSource.Play();
            }
        }

        protected void StopDrawingSound()
        {
            if (drawingAudioSource != null && drawingAudioSource.isPlaying)
            {
                drawingAudioSource.Stop();
            }
        }

        /// <summary> Where the pen draws now (world space), or null when it can't (no pen, pointing at a menu). </summary>
        protected Vector3? GetCurrentPoint()
        {
            Draw3DPenVRMeetingControllerModel pen = myDrawTool.Pen;
            if (pen == null)
            {
                return null;
            }
            // A short ray along the tip finds a menu just ahead of it. Then no point is taken, so
            // pressing a menu button doesn't draw.
            if (pointingUIMask != 0 && Physics.Raycast(pen.NibPosition, pen.NibDirection, 0.05f, pointingUIMask))
            {
                return null;
            }
            return pen.NibPosition;
        }

        /// <summary> Ends a press of the trigger (the tool was put away). </summary>
        protected void PressUpTriggerButton(Hand hand)
        {
            isTriggerOn = false;
            if (isDrawing)
            {
                Stop();
            }
        }

        /// <summary> Shows the pen or eraser on the controller model of the active hand (or hides it) and binds the trigger. </summary>
        protected virtual void SwitchModelInternal(bool isOn, bool useEraserObj, bool updateRegisterCommand)
        {
            // The hand is read once, so both models and the trigger binding use the same side.
            Hand inHand = currentActivedHand;
            bool isRight = inHand == Hand.RIGHT;
            StopDrawingSound();

            if (VRMeetingControllerModelManager.instance != null)
            {
                VRMeetingControllerModelManager.instance.SwitchModelModeStatus(isRight, ControllerModel.Mode.DrawingPen, isOn && !useEraserObj);
                VRMeetingControllerModelManager.instance.SwitchModelModeStatus(isRight, ControllerModel.Mode.DrawingEraser, isOn && useEraserObj);
            }
            // Off maps to Default. On maps to the eraser or the pen by useEraserObj.
            myDrawTool.Mode = !isOn ? ControllerModel.Mode.Default : (useEraserObj ? ControllerModel.Mode.DrawingEraser : ControllerModel.Mode.DrawingPen);
            // the hand holds the tools at once (a whiteboard in edit mode reaches for the pen straight away)
            DirtyDrawTools();
            RefreshDrawTools();

            // Turning off also releases the trigger, so an open line is ended and the next Update
            // won't draw.
            if (!isOn)
            {
                PressUpTriggerButton(inHand);
            }

            if (updateRegisterCommand && VRMeetingControllerHotKeyManager.instance != null)
            {
                Command.TriggerHand inTriggerHand = isRight ? Command.TriggerHand.HAND_RIGHT : Command.TriggerHand.HAND_LEFT;
                // cmdRegistered keeps the command from being registered twice, or unregistered
                // when it never was.
                if (isOn && !myDrawTool.cmdRegistered)
                {
                    VRMeetingControllerHotKeyManager.instance.RegisterTriggerButtonCommand(myDrawTool.draw3DTriggerCommand, inTriggerHand);
                    myDrawTool.draw3DTriggerCommand.CurrentTriggerHand = inTriggerHand;
                    myDrawTool.cmdRegistered = true;
                }
                else if (!isOn && myDrawTool.cmdRegistered)
                {
                    VRMeetingControllerHotKeyManager.instance.UnregisterTriggerButtonCommand(myDrawTool.draw3DTriggerCommand, inTriggerHand);
                    myDrawTool.cmdRegistered = false;
                }
            }

            // Others are told of every switch, including the off step of an eraser toggle.
            SendPenStateMessage(isOn, useEraserObj);
        }

        /// <summary>
        /// A release ends an open line at once. A press only sets the flag, and drawing starts in
        /// the next Update.
        /// </summary>
        private void OnTriggerButton(Hand hand, bool isDown)
        {
            isTriggerOn = isDown;
            if (!isDown && isDrawing)
            {
                Stop();
            }
        }

        // In VR the tools are parts of the controller model of the active hand.
        private void RefreshDrawTools()
        {
            // Outside VR, or without the managers, there is nothing to look up. The flag is
            // cleared so the lookup isn't retried every frame.
            if (VRSystem.instance == null || VRSystem.instance.IsNonVRMode || VRMeetingControllerModelManager.instance == null)
            {
                isDrawToolsDirty = false;
                return;
            }
            ControllerModel controllerModel = VRMeetingControllerModelManager.instance.GetUserControllerModel(currentActivedHand == Hand.RIGHT);
            // No model yet: the flag stays set, so the lookup is tried again next frame.
            if (controllerModel == null)
            {
                return;
            }
            // true includes inactive children, since the pen or eraser may be hidden at lookup.
            Draw3DPenVRMeetingControllerModel pen = controllerModel.GetComponentInChildren<Draw3DPenVRMeetingControllerModel>(true);
            Draw3DEraserVRMeetingControllerModel eraser = controllerModel.GetComponentInChildren<Draw3DEraserVRMeetingControllerModel>(true);
            myDrawTool.SetTool(true, pen, eraser);
            myDrawTool.activeHand = currentActivedHand;
            if (pen != null)
            {
                // The model may be a new one, so it is given the current color.
                pen.penColor = currentColor;
            }
            isDrawToolsDirty = false;
        }

        private void EraseTouchedLines()
        {
            Draw3DEraserVRMeetingControllerModel eraser = myDrawTool.Eraser;
            if (eraser == null)
            {
                return;
            }
            // Only colliders on the line layer are tested.
            Collider[] colliders = Physics.OverlapSphere(eraser.NibPosition, eraser.eraseRadius, LayerMask.GetMask(Draw3DGlobalSetting.LineLayerName));
            foreach (Collider collider in colliders)
            {
                Draw3DLineObject lineObject = collider != null ? collider.GetComponent<Draw3DLineObject>() : null;
                // IsDeleting is set before EraseLine, so a line still touched in later frames is
                // erased only once.
                if (lineObject == null || lineObject.line == null || lineObject.line.IsDeleting)
                {
                    continue;
                }
                lineObject.line.IsDeleting = true;
                EraseLine(lineObject.line);
            }
        }
    }
}
