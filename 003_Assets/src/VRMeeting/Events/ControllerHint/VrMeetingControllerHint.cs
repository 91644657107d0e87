using System.Collections.Generic;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Events.ControllerHint
{
    /// <summary> The callout hints of one controller: a text pointing at each button that has one. </summary>
    public class VrMeetingControllerHint : IControllerCalloutHint
    {
        const string HintPrefabPath = "VRSystem/ControllerHint/CalloutHint";

        /// <summary>
        /// One per button that has a hint; visible mirrors whether obj is active.
        /// </summary>
        class Callout
        {
            public string text;
            public bool visible = true;
            public GameObject obj;
        }

        readonly Dictionary<ButtonId, Callout> callouts = new Dictionary<ButtonId, Callout>();
        /// <summary>
        /// Remembers SetHintVisible(false) even before a callout exists, and survives
        /// DestroyCalloutHint, so a recreated callout starts hidden.
        /// </summary>
        readonly Dictionary<ButtonId, bool> hiddenButtons = new Dictionary<ButtonId, bool>();
        VRHeadSetDevice device;
        bool is6Dof;
        Transform lookAtTransform;
        string paramsTableName;

        /// <summary>
        /// Loaded from Resources on each access; null when the prefab is missing.
        /// </summary>
        protected override GameObject HintPrefab => Resources.Load<GameObject>(HintPrefabPath);

        public VRHeadSetDevice Device => device;

        public override void Init(VRHeadSetDevice inDevice, bool is6Dof, Transform inLookAtTransform)
        {
            device = inDevice;
            this.is6Dof = is6Dof;
            lookAtTransform = inLookAtTransform;
        }

        /// <summary> The text pointing at a button now, or null. </summary>
        public string GetHintText(ButtonId inBtnId)
        {
            Callout callout;
            return callouts.TryGetValue(inBtnId, out callout) && callout.visible ? callout.text : null;
        }

        public override void ShowCalloutHint(ButtonId inBtnId, string inText)
        {
            Callout callout;
            if (!callouts.TryGetValue(inBtnId, out callout))
            {
                callout = new Callout();
                GameObject prefab = HintPrefab;
                // Without the prefab, an empty object named after the button is created instead,
                // so the entry still exists.
                callout.obj = prefab != null ? Instantiate(prefab, transform) : new GameObject("CalloutHint " + inBtnId);
                // false keeps the object's local position, rotation and scale rather than its
                // world ones.
                callout.obj.transform.SetParent(transform, false);
                callouts[inBtnId] = callout;
            }
            callout.text = inText;
            bool hidden;
            // A hidden button stays hidden when its text is replaced.
            callout.visible = !(hiddenButtons.TryGetValue(inBtnId, out hidden) && hidden);
            callout.obj.SetActive(callout.visible);
        }

        public override void DestroyCalloutHint(ButtonId inBtnId)
        {
            Callout callout;
            if (callouts.TryGetValue(inBtnId, out callout))
            {
                callouts.Remove(inBtnId);
                if (callout.obj != null)
                {
                    Destroy(callout.obj);
                }
            }
        }

        public override void DestroyAllCalloutHint()
        {
            // Keys are copied first: DestroyCalloutHint removes from callouts, and changing a
            // Dictionary while enumerating it throws.
            foreach (ButtonId id in new List<ButtonId>(callouts.Keys))
            {
                DestroyCalloutHint(id);
            }
        }

        public override void LoadCalloutHintParamsTable(string inTableName)
        {
            paramsTableName = inTableName;
        }

        public override void SetHintVisible(ButtonId inBtnId, bool visible)
        {
            // Stored before the lookup so the setting also applies to callouts made later.
            hiddenButtons[inBtnId] = !visible;
            Callout callout;
            if (callouts.TryGetValue(inBtnId, out callout))
            {
                callout.visible = visible;
                if (callout.obj != null)
                {
                    callout.obj.SetActive(visible);
                }
            }
        }

        void LateUpdate()
        {
            // No look target: callouts keep their current facing.
            if (lookAtTransform == null)
            {
                return;
            }
            foreach (Callout callout in callouts.Values)
            {
                if (callout.obj != null && callout.visible)
                {
                    // Done in LateUpdate so the facing is set after this frame's Update movement.
                    callout.obj.transform.LookAt(lookAtTransform);
                }
            }
        }
    }
}
