/*
 * Drives a VR menu button's look by switching sets of GameObjects on and off for the normal,
 * hover, pressed and disabled states, playing optional animation clips and recoloring its text, on
 * top of the IVRButton base. Input callbacks for hover enter, hover exit, press down and press up
 * feed ChangeButtonAppearance. It applies the forced-pressed and hover-suppression flags, then
 * picks SetNormal, SetHover or SetPress and records the state. SetBtnEnable sets the enabled flag
 * and object visibility directly; while disabled, appearance requests and presses are ignored.
 * When a hint key is set, Start creates a localized hint object, which is shown on hover and
 * relabeled when the language setting changes.
 */
using UnityEngine;
using CommonComponent;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Events.PDS;
using TMPro;
using SmartLocalization;

namespace VRMeeting.Menu.InteractionMenu
{
    public class InteractButton : IVRButton
    {
        /// <summary>
        /// Objects shown only in the normal state; SetNormal activates them, and SetHover and
        /// SetPress hide them.
        /// </summary>
        [SerializeField]
        protected GameObject[] normalStateObjs;

        /// <summary>
        /// Objects shown only while hovered; other state changes and SetBtnEnable hide them.
        /// </summary>
        [SerializeField]
        protected GameObject[] hoverStateObjs;

        /// <summary>
        /// Objects shown in the pressed state, and by SetBtnEnable when the button is enabled and
        /// forced pressed.
        /// </summary>
        [SerializeField]
        protected GameObject[] clickedStateObjs;

        /// <summary>
        /// Objects shown only while disabled; SetBtnEnable is the only method here that toggles
        /// them.
        /// </summary>
        [SerializeField]
        protected GameObject[] disableStateObjs;
        /// <summary>
        /// Hint shown on hover while the button is disabled, gated by enableHintWhenDisabled.
        /// </summary>
        [SerializeField]
        private GameObject hintObjWhenDisabled;

        [SerializeField]
        private TextMeshProUGUI hintTextWhenDisabled;


        /// <summary>
        /// Collider toggled by SetColliderEnable; if it is null, that toggle does nothing.
        /// </summary>
        [SerializeField]
        protected Collider btnCollider = null;

        /// <summary>
        /// Optional Animation; a clip below plays only when this is set and the clip name is
        /// non-empty.
        /// </summary>
        [SerializeField]
        protected Animation actionAnimation;

        /// <summary>
        /// Clip queued by SetNormal unless it is already playing.
        /// </summary>
        [SerializeField]
        protected string normalAnimationClipName;
        [SerializeField]
        protected string normalHoverInAnimationClipName;
        [SerializeField]
        protected string normalHoverOutAnimationClipName;

        /// <summary>
        /// Clip queued by SetPress every time it runs.
        /// </summary>
        [SerializeField]
        protected string pressedAnimationClipName;
        [SerializeField]
        protected string pressedHoverInAnimationClipName;
        [SerializeField]
        protected string pressedHoverOutAnimationClipName;

        [SerializeField]
        protected Color disabledTextColor = Color.gray;

        /// <summary>
        /// Enabled flag; while false, ChangeButtonAppearance, OnPressDown and OnPressUp do nothing,
        /// and hover shows the disabled hint instead of the normal one.
        /// </summary>
        [SerializeField]
        protected bool isEnable = true;

        /// <summary>
        /// Localization key for the hover hint; when set, Start builds the hint object and
        /// UpdateHintText fills it.
        /// </summary>
        [SerializeField]
        protected string hintStringKey = string.Empty;

        /// <summary>
        /// Local Y position of the created hint relative to the button.
        /// </summary>
        [SerializeField]
        protected float hintHeightOffset = 60f;


        /// <summary>
        /// When true, ChangeButtonAppearance also applies the normal or pressed text color to match
        /// the chosen state; a hovered state leaves the color as it is.
        /// </summary>
        private bool bForceTextColorFollowBtnState = false;



        /// <summary>
        /// Latched pressed look: while true, Normal requests become Pressed, and SetBtnEnable shows
        /// the clicked objects instead of the normal ones.
        /// </summary>
        private bool bForcePressed = false;

        /// <summary>
        /// When true, hover requests are dropped, the hover enter and exit callbacks return early,
        /// SetHover does nothing, and text color changes through the override are skipped.
        /// </summary>
        private bool disableSateToHover = false;

        /// <summary>
        /// Hint instance created at runtime; it stays null when no hint key is set.
        /// </summary>
        private GameObject hintObj;

        /// <summary>
        /// Lets callers suppress the disabled hint on hover; hiding it on hover exit is not
        /// affected.
        /// </summary>
        private bool enableHintWhenDisabled = true;

        public bool IsEnable
        {
            get
            {
                return isEnable;
            }            
        }


        public bool IsForcePressed
        {
            get
            {
                return bForcePressed;
            }
        }

        /// <summary>
        /// Last state applied by ChangeButtonAppearance or SetBtnEnable; the hover animations use
        /// it to choose between the pressed and normal clips.
        /// </summary>
        private ButtonState state;
        public ButtonState State
        {
            get
            {
                return state;
            }
        }


        

        /// <summary>
        /// Creates the hint from the shared prefab as a child and fills its text while it is still
        /// active, because the child-component lookups skip inactive objects. It then hides the
        /// hint until hover.
        /// </summary>
        protected override void Start()
        {
            base.Start();

            if (string.Empty != hintStringKey)
            {
                hintObj = GameObject.Instantiate<GameObject>(VRMeetingPrefabManager.instance.CommonPrefab.BtnPrefabsCategory.btnHintPrefab, this.transform);
                hintObj.transform.localScale = Vector3.one;
                hintObj.transform.localPosition = new Vector3(0, hintHeightOffset, 0);
                UpdateHintText();
                hintObj.SetActive(false);
            }

        }

        /// <summary>
        /// Writes the localized hint text into a UI text component and rebuilds its layout groups
        /// so sizing follows the new length. A world-space TextMeshPro is used only when no UI text
        /// is found, and it gets no layout rebuild.
        /// </summary>
        private void UpdateHintText()
        {
            if (null != hintObj)
            {
                string content = LanguageManager.Instance.GetTextValue(hintStringKey);
                TextMeshProUGUI tmp = hintObj.GetComponentInChildren<TextMeshProUGUI>();
                if (null != tmp)
                {
                    tmp.text = content;
                    Refresh(hintObj);
                }
                else
                {
                    TextMeshPro tmpPro = hintObj.GetComponentInChildren<TextMeshPro>();
                    if (null != tmpPro)
                    {
                        tmpPro.text = content;
                    }
                }
            }
        }


        /// <summary>
        /// Replaces a state's objects at runtime; the new array is used from the next state change,
        /// and nothing is toggled now.
        /// </summary>
        public void AssignNormalStateObjs(GameObject[] inNormalStateObjs)
        {
            normalStateObjs = inNormalStateObjs;
        }

        public void AssignHoverStateObjs(GameObject[] inHoverStateObjs)
        {
            hoverStateObjs = inHoverStateObjs;
        }

        public void AssignClickedStateObjs(GameObject[] inClickedStateObjs)
        {
            clickedStateObjs = inClickedStateObjs;
        }

        /// <summary>
        /// Forces an immediate layout pass on each LayoutGroup under the object, so sizes are
        /// current in the same frame instead of waiting for Unity's deferred rebuild.
        /// </summary>
        public void Refresh(GameObject refreshObj)
        {
            RefreshLayoutGroupsImmediateAndRecursive(refreshObj);
        }

        private void RefreshLayoutGroupsImmediateAndRecursive(GameObject refreshObj)
        {
            // GetComponentsInChildren without includeInactive skips inactive objects, so only
            // active layout groups are rebuilt and callers activate the object first.
            foreach (LayoutGroup each in refreshObj.GetComponentsInChildren<LayoutGroup>())
            {
                LayoutRebuilder.ForceRebuildLayoutImmediate(each.GetComponent<RectTransform>());
            }
        }


        /// <summary>
        /// Listens only while enabled, so a language change relabels the hint.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChanged);
            // Resets the look on disable so the button does not come back showing hover or
            // pressed. With force pressed on, this still resolves to Pressed, and while the button
            // is disabled the call changes nothing.
            ChangeButtonAppearance(ButtonState.Normal);
        }

        private void OnPDSSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                UpdateHintText();
            }
        }


        public void ForceTextColorFollowBtnState(bool bForce)
        {
            bForceTextColorFollowBtnState = bForce;
        }

        /// <summary>
        /// Latches or releases the pressed look and applies it at once; releasing goes to Normal
        /// even if a hand is still hovering.
        /// </summary>
        public void ForceBtnStateToPressed(bool bForce)
        {
            bForcePressed = bForce;
            ChangeButtonAppearance(bForce ? ButtonState.Pressed : ButtonState.Normal);
        }

        /// <summary>
        /// The parameter shadows the field, hence the this qualifier.
        /// </summary>
        public void DisableBtnStateToHover(bool disableSateToHover)
        {
            this.disableSateToHover = disableSateToHover;
        }

        /// <summary>
        /// Hover suppression is checked before the enabled test, and forced pressed rewrites Normal
        /// to Pressed before colors and objects are chosen. Example: with bForcePressed true, a
        /// hover exit that asks for Normal ends in SetPress with state Pressed.
        /// </summary>
        protected override void ChangeButtonAppearance(ButtonState buttonState)
        {
            if (disableSateToHover)
            {
                if (buttonState == ButtonState.Hovered)
                {
                    return;
                }
            }
            // While disabled nothing runs, and state keeps the value SetBtnEnable gave it.
            if (IsEnable)
            {
                if (bForcePressed)
                {
                    if (buttonState == IVRButton.ButtonState.Normal)
                    {
                        buttonState = IVRButton.ButtonState.Pressed;
                    }
                }


                if (bForceTextColorFollowBtnState)
                {                        
                    if (buttonState == ButtonState.Normal)
                    {
                        ChangeTextColor(normalTextColor);
                    }
                    else if (buttonState == ButtonState.Pressed)
                    {
                        ChangeTextColor(pressedTextColor);
                    }
                }

                switch (buttonState)
                {
                    case ButtonState.Normal:
                        SetNormal();
                        break;

                    case ButtonState.Hovered:
                        SetHover();
                        break;

                    case ButtonState.Pressed:
                        SetPress();
                        break;
                }
                // A Disabled request matches no case above but is still stored here.
                state = buttonState;
            }                

        }

        /// <summary>
        /// The suppression covers every caller of this override, including OnPressDown and
        /// SetBtnEnable. ChangeNormalTextColorAndSetColor avoids it by calling the base directly.
        /// </summary>
        protected override void ChangeTextColor(Color newColor)
        {
            if (disableSateToHover)
            {
                return;
            }

            base.ChangeTextColor(newColor);
        }

        /// <summary>
        /// When hover is suppressed, the base handler is skipped as well. The hover-in clip is
        /// chosen from the stored state before the base runs, so a pressed button plays the pressed
        /// variant. StopSameLayer stops other clips on the same layer.
        /// </summary>
        public override void OnFirstHandHoverEnter(Hand hand, InputInfo info)
        {
            if(disableSateToHover)
            {
                return;
            }
            
            if (null != actionAnimation)
            {

                if (ButtonState.Pressed == State)
                {
                    if (!string.IsNullOrEmpty(pressedHoverInAnimationClipName))
                    {
                        actionAnimation.Play(pressedHoverInAnimationClipName, PlayMode.StopSameLayer);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(normalHoverInAnimationClipName))
                    {
                        actionAnimation.Play(normalHoverInAnimationClipName, PlayMode.StopSameLayer);
                    }
                }
            }
            base.OnFirstHandHoverEnter(hand, info);
        }

        /// <summary>
        /// Mirrors hover enter, but also requires the clip to exist in the Animation before playing
        /// it.
        /// </summary>
        public override void OnLastHandHoverExit(Hand hand, InputInfo info)
        {
            if (disableSateToHover)
            {
                return;
            }

            if (null != actionAnimation)
            {
                if (ButtonState.Pressed == State)
                {
                    if (!string.IsNullOrEmpty(pressedHoverOutAnimationClipName) && null != actionAnimation.GetClip(pressedHoverOutAnimationClipName))
                    {
                        actionAnimation.Play(pressedHoverOutAnimationClipName, PlayMode.StopSameLayer);
                    }
                }
                else
                {
                    if (!string.IsNullOrEmpty(normalHoverOutAnimationClipName) && null != actionAnimation.GetClip(normalHoverOutAnimationClipName))
                    {
                        actionAnimation.Play(normalHoverOutAnimationClipName, PlayMode.StopSameLayer);
                    }
                }
            }

            base.OnLastHandHoverExit(hand, info);
        }

        /// <summary>
        /// Replaces the base press handling entirely. It records the pressing hand, switches to the
        /// pressed color and look, and raises a back event for a back button or an item-select
        /// event otherwise. It then invokes pressedEvent. A disabled button ignores the press.
        /// </summary>
        public override void OnPressDown(Hand hand, InputInfo info)
        {
            if (IsEnable)
            {
                
                pressHand = hand;
                ChangeTextColor(pressedTextColor);
                ChangeButtonAppearance(ButtonState.Pressed);

                if (isBackButton)
                {
                    EventBus.TriggerEvent(new CommonComponent.Events.MenuBackEvent(gameObject));
                }
                else
                {
                    EventBus.TriggerEvent(new CommonComponent.Events.ItemSelectEvent(gameObject));
                }
                pressedEvent.Invoke();
            }
        }

        /// <summary>
        /// The release is passed to the base only while the button is enabled.
        /// </summary>
        public override void OnPressUp(Hand hand, InputInfo info)
        {
            if (!IsEnable)
            {
                return;
            }
            base.OnPressUp(hand, info);
        }

        /// <summary>
        /// Only the hover array is null-checked, so the clicked and normal arrays must be assigned.
        /// Hover and clicked objects are hidden before normal ones are shown. The normal clip is
        /// then queued behind current clips unless it is already playing, so repeated resets do not
        /// stack it.
        /// </summary>
        protected void SetNormal()
        {
            if (null == hoverStateObjs)
            {
                return;
            }

            for (int i = 0; i < hoverStateObjs.Length; i++)
            {
                if (null != hoverStateObjs[i])
                {
                    hoverStateObjs[i].SetActive(false);
                }
            }

            for (int i = 0; i < clickedStateObjs.Length; i++)
            {
                if (null != clickedStateObjs[i])
                {
                    clickedStateObjs[i].SetActive(false);
                }
            }

            for (int i = 0; i < normalStateObjs.Length; i++)
            {
                if (null != normalStateObjs[i])
                {
                    normalStateObjs[i].SetActive(true);
                }
            }

            //Play Normal animation
            if (null != actionAnimation)
            {
                if (!string.IsNullOrEmpty(normalAnimationClipName))
                {
                    if (!actionAnimation.IsPlaying(normalAnimationClipName))
                    {
                        actionAnimation.PlayQueued(normalAnimationClipName);
                    }
                }
            }
        }

        /// <summary>
        /// Returns when hover is suppressed or the normal array is null. Each hover object is shown
        /// and then laid out at once, because activation alone leaves layout to the next rebuild.
        /// </summary>
        protected void SetHover()
        {
            if(disableSateToHover)
            {
                return;
            }

            if(null == normalStateObjs)
            {
                return;
            }

            for (int i = 0; i < normalStateObjs.Length; i++)
            {
                if (null != normalStateObjs[i])
                {
                    normalStateObjs[i].SetActive(false);
                }
            }

            for (int i = 0; i < clickedStateObjs.Length; i++)
            {
                if (null != clickedStateObjs[i])
                {
                    clickedStateObjs[i].SetActive(false);
                }
            }

            for (int i = 0; i < hoverStateObjs.Length; i++)
            {
                if (null != hoverStateObjs[i])
                {
                    hoverStateObjs[i].SetActive(true);
                    Refresh(hoverStateObjs[i]);
                }
            }
        }

        /// <summary>
        /// Shows the clicked objects and queues the pressed clip after whatever is playing; unlike
        /// SetNormal, it does not check whether the clip is already running.
        /// </summary>
        protected void SetPress()
        {
            if (null == normalStateObjs)
            {
                return;
            }

            for (int i = 0; i < normalStateObjs.Length; i++)
            {
                if (null != normalStateObjs[i])
                {
                    normalStateObjs[i].SetActive(false);
                }
            }

            for (int i = 0; i < hoverStateObjs.Length; i++)
            {
                if (null != hoverStateObjs[i])
                {
                    hoverStateObjs[i].SetActive(false);
                }
            }

            for (int i = 0; i < clickedStateObjs.Length; i++)
            {
                if (null != clickedStateObjs[i])
                {
                    clickedStateObjs[i].SetActive(true);
                }
            }


            if (null != actionAnimation)
            {
                if (!string.IsNullOrEmpty(pressedAnimationClipName))
                {
                    actionAnimation.PlayQueued(pressedAnimationClipName);
                }
            }

        }

       

        /// <summary>
        /// Sets visibility directly instead of going through ChangeButtonAppearance, which would
        /// ignore a disabled button, and plays no animations. Hover objects always turn off.
        /// Example: enabling with bForcePressed true hides normal objects, shows clicked ones,
        /// hides disabled ones, and sets pressedTextColor and state Pressed. Disabling hides the
        /// normal and clicked objects, shows the disabled ones, and sets disabledTextColor and
        /// state Disabled.
        /// </summary>
        public void SetBtnEnable(bool isEnable)
        {
            this.isEnable = isEnable;
            if (normalStateObjs.Length != 0)
            {
                for (int i = 0; i < normalStateObjs.Length; i++)
                {
                    if (null != normalStateObjs[i])
                    {
                        normalStateObjs[i].SetActive(isEnable && !bForcePressed);
                    }
                }
            }
           
            if (hoverStateObjs.Length != 0)
            {
                for (int i = 0; i < hoverStateObjs.Length; i++)
                {
                    if (null != hoverStateObjs[i])
                    {
                        hoverStateObjs[i].SetActive(false);
                    }
                }
            }
           

            if (clickedStateObjs.Length != 0)
            {
                for (int i = 0; i < clickedStateObjs.Length; i++)
                {
                    if (null != clickedStateObjs[i])
                    {
                        clickedStateObjs[i].SetActive(isEnable && bForcePressed);
                    }
                }
            }
          

            if (disableStateObjs.Length != 0)
            {
                for(int i = 0; i < disableStateObjs.Length; i++)
                {
                    if(null != disableStateObjs[i])
                    {
                        disableStateObjs[i].SetActive(!isEnable);
                    }
                }

                // The disabled hint is hidden on enable only here, inside the branch for a
                // non-empty disabled array.
                if(null != hintObjWhenDisabled & isEnable)
                {
                    hintObjWhenDisabled.SetActive(false);
                }
            }


            // A disabled button uses disabledTextColor; an enabled one uses pressedTextColor when
            // forced pressed, otherwise normalTextColor.
            Color btnColor = isEnable ? normalTextColor : disabledTextColor;
            btnColor = isEnable ? (bForcePressed ? pressedTextColor : btnColor) : btnColor;

            ChangeTextColor(btnColor);


            if (isEnable)
            {
                state = bForcePressed ? ButtonState.Pressed : ButtonState.Normal;
            }
            else
            {
                state = ButtonState.Disabled;
            }

        }

        /// <summary>
        /// Resolves the base's text component on first use; if none is found, the type stays None
        /// and the text is dropped.
        /// </summary>
        public void SetText(string text)
        {
            if (textMeshType == TextMeshType.None)
            {
                GetTextMeshComponent();
            }

            switch (textMeshType)
            {
                case TextMeshType.TextMeshPro:
                    if (buttonTextMeshPro != null)
                    {
                        buttonTextMeshPro.text = text;
                    }
                    break;

                case TextMeshType.TextMeshProUGUI:
                    if (buttonTextMeshProUGUI != null)
                    {
                        buttonTextMeshProUGUI.text = text;
                    }
                    break;

                case TextMeshType.TextMesh:
                    if (buttonTextMesh != null)
                    {
                        buttonTextMesh.text = text;
                    }
                    break;
            }
        }

        /// <summary>
        /// When enabled, runs the base hover handling and then shows the localized hint. When
        /// disabled, skips the base and shows only the disabled hint, if it is allowed.
        /// </summary>
        protected override void CustomHoverEnter(Hand hand, InputInfo info)
        {
            if(IsEnable)
            {
                base.CustomHoverEnter(hand, info);
                if (null != hintObj && !hintObj.activeSelf)
                {
                    hintObj.SetActive(true);
                }
            }
            else
            {
                if (null != hintObjWhenDisabled && !hintObjWhenDisabled.activeSelf && enableHintWhenDisabled)
                {
                    hintObjWhenDisabled.SetActive(true);
                }
            }
        }

        /// <summary>
        /// Hides the hint that matches the current enabled flag; the disabled hint is hidden here
        /// even when enableHintWhenDisabled is false.
        /// </summary>
        protected override void CustomHoverExit(Hand hand, InputInfo info)
        {          
            if(IsEnable)
            {
                base.CustomHoverExit(hand, info);
                if (null != hintObj)
                {
                    if (hintObj.activeSelf)
                    {
                        hintObj.SetActive(false);
                    }
                }
            }
            else
            {
                if (null != hintObjWhenDisabled)
                {
                    if (hintObjWhenDisabled.activeSelf)
                    {
                        hintObjWhenDisabled.SetActive(false);
                    }
                }
            }
        }

        /// <summary>
        /// Updates the disabled hint label; does nothing without a text reference.
        /// </summary>
        public void SetHintTextWhenDisabled(string inStr)
        {
            if(null != hintTextWhenDisabled)
            {
                hintTextWhenDisabled.text = inStr;
            }
        }

        public void SetColliderEnable(bool isEnable)
        {
            if(btnCollider != null)
            {
                btnCollider.enabled = isEnable;
            }
        }

        public void SetColliderBtn(Collider theCollider)
        {
            btnCollider = theCollider;
        }

        /// <summary>
        /// Programmatic hover look that also shows the hint but leaves the state field and
        /// animations untouched; ignored while disabled.
        /// </summary>
        public void SetBtnToHover()
        {
            if(!isEnable)
            {
                return;
            }

            SetHover();
            if (null != hintObj && !hintObj.activeSelf)
            {
                hintObj.SetActive(true);
            }

        }

        /// <summary>
        /// Programmatic reset to the normal objects that hides the hint; it ignores bForcePressed
        /// and does not change the state field.
        /// </summary>
        public void SetBtnToNormal()
        {
            if (!isEnable)
            {
                return;
            }

            SetNormal();
            if (null != hintObj && hintObj.activeSelf)
            {
                hintObj.SetActive(false);
            }


        }

        public void SetEnableHintWhenDisabled(bool enableHintWhenDisabled)
        {
            this.enableHintWhenDisabled = enableHintWhenDisabled;
        }

        public void SetNormalHoverInAnimationClipName(string inName)
        {
            normalHoverInAnimationClipName = inName;
        }

        public void SetNormalHoverOutAnimationClipName(string inName)
        {
            normalHoverOutAnimationClipName = inName;
        }

        public void SetPressedAnimationClipName(string inName)
        {

            pressedAnimationClipName = inName;
        }

        /// <summary>
        /// Calls the base directly, so the color applies even while the override suppresses text
        /// changes.
        /// </summary>
        public void ChangeNormalTextColorAndSetColor(Color color)
        {
            normalTextColor = color;
            base.ChangeTextColor(normalTextColor);
        }

        /// <summary>
        /// Only stores the color; it takes effect the next time that state's color is applied.
        /// </summary>
        public void SetStateTextColor(ButtonState buttonState, Color color)
        {
            switch(buttonState)
            {
                case ButtonState.Normal:
                    normalTextColor = color;
                    break;
                case ButtonState.Hovered:
                    hoveredTextColor = color;
                    break;
                case ButtonState.Pressed:
                    pressedTextColor = color;
                    break;
                case ButtonState.Disabled:
                    disabledTextColor = color;
                    break;
            }
        }
       
    }
}
