using CommonComponent;
using SmartLocalization;

namespace VRMeeting.Events.ControllerHint
{
    /// <summary>
    /// Shows the callout hint of one controller button: the name of what the button does now
    /// (the hint of the command bound to it), next to the button on the controller model.
    /// </summary>
    public abstract class VRMeetingHintDisplayer
    {
        /// <summary> Whether the hint may be shown (false while it is turned off, e.g. while grabbing). </summary>
        public bool isHintOn = true;

        bool shouldDetect = true;

        // The text shown now, per hand (null: none shown).
        readonly string[] shownText = new string[2];

        public bool ShouldDetect => shouldDetect;

        /// <summary>
        /// Subclasses call this from their constructors, e.g. to turn detection off for a button
        /// the headset lacks.
        /// </summary>
        public void SetShouldDetect(bool detect)
        {
            shouldDetect = detect;
        }

        public abstract ButtonId GetButtonId();

        /// <summary> The localization key of the hint for the hand's button now (empty: no hint). </summary>
        protected abstract string GetHintNameKey(Hand hand);

        /// <summary>
        /// Every hand other than LEFT maps to slot 1, so shownText only ever needs two entries.
        /// </summary>
        protected static int IndexOf(Hand hand)
        {
            return hand == Hand.LEFT ? 0 : 1;
        }

        /// <summary> The text shown at the hand's button now, or null. </summary>
        public string GetShownText(Hand hand)
        {
            return shownText[IndexOf(hand)];
        }

        /// <summary>
        /// null when there is no key or enableDefaultHint is false. A key without localized text,
        /// or with no LanguageManager, is shown as the key itself.
        /// </summary>
        protected string GetHintText(Hand hand, bool enableDefaultHint)
        {
            string key = GetHintNameKey(hand);
            if (string.IsNullOrEmpty(key) || !enableDefaultHint)
            {
                return null;
            }
            string text = LanguageManager.Instance != null ? LanguageManager.Instance.GetTextValue(key) : null;
            return string.IsNullOrEmpty(text) ? key : text;
        }

        public virtual void ShowButtonHint(IControllerManager controllerManager, Hand hand, bool enableDefaultHint)
        {
            // Without a callout owner nothing changes, and shownText keeps its previous value.
            if (controllerManager == null || controllerManager.CalloutHint == null)
            {
                return;
            }

            // isHintOn false is treated like no text: the callout is destroyed, not hidden.
            string text = isHintOn ? GetHintText(hand, enableDefaultHint) : null;
            if (text == null)
            {
                DestroyCalloutHint(controllerManager, hand);
                return;
            }
            controllerManager.CalloutHint.ShowCalloutHint(GetButtonId(), text);
            // Recorded after showing so UpdateHint compares against the text really on the
            // controller.
            shownText[IndexOf(hand)] = text;
        }

        /// <summary> Shows the hint again when what the button does has changed. </summary>
        public virtual void UpdateHint(IControllerManager controllerManager, Hand hand, bool enableDefaultHint)
        {
            string text = isHintOn ? GetHintText(hand, enableDefaultHint) : null;
            // String != compares by value, so unchanged text costs no rebuild; null against null
            // also skips.
            if (text != shownText[IndexOf(hand)])
            {
                ShowButtonHint(controllerManager, hand, enableDefaultHint);
            }
        }

        public void DestroyCalloutHint(IControllerManager controllerManager)
        {
            if (controllerManager == null)
            {
                return;
            }
            // Clears only the slot of the manager's own hand.
            DestroyCalloutHint(controllerManager, controllerManager.controllerHand);
        }

        void DestroyCalloutHint(IControllerManager controllerManager, Hand hand)
        {
            if (controllerManager.CalloutHint != null)
            {
                controllerManager.CalloutHint.DestroyCalloutHint(GetButtonId());
            }
            // Cleared even with no callout owner, so the next UpdateHint sees a change and shows
            // the hint again.
            shownText[IndexOf(hand)] = null;
        }

        /// <summary>
        /// Empty hooks for subclasses that change their hint while the hand grabs.
        /// </summary>
        public virtual void OnGrabStart(IControllerManager controllerManager, Hand hand)
        {
        }

        public virtual void OnGrabEnd(IControllerManager controllerManager, Hand hand)
        {
        }
    }
}
