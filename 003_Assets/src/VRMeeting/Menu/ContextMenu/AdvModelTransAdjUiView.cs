/*
 * Shows and hides a model transform-adjust panel and lays out its position, rotation and scale
 * rows; it holds no transform values of its own. The panel opens when an
 * OpenModelTransformMenuEvent arrives on the EventBus while this component is enabled, and closes
 * through the close button. The three toggles decide which input rows and drag rows are visible,
 * and the layout is recomputed whenever a toggle changes or the panel opens. Callers push values
 * in through the Set*Text methods, which reformat numbers to three decimals. Callers also set the
 * lock-button state and switch the controls' interactable flags on and off.
 */
using UnityEngine;
using UnityEngine.UI;
using CommonComponent;
using TMPro;
using VRMeeting.Events.ContextMenu;

namespace VRMeeting.Menu.ContextMenu
{
    // This view doesn't handle value limits and snap restrictions
    // For simplicity, please consider this is a dump view
    public class AdvModelTransAdjUiView : MonoBehaviour
    {
        /// <summary>
        /// Only their isOn states are read here, by ShowInputBasedOnToggles; this class never sets
        /// them.
        /// </summary>
        [SerializeField]
        private Toggle positionToggle;
        [SerializeField]
        private Toggle rotationToggle;
        [SerializeField]
        private Toggle scaleToggle;

        /// <summary>
        /// EnableInteractionExcpLock and the Set*Text methods use these nine fields without a null
        /// check, so all of them must be assigned in the inspector.
        /// </summary>
        [SerializeField]
        private TMP_InputField positionXInput;
        [SerializeField]
        private TMP_InputField positionYInput;
        [SerializeField]
        private TMP_InputField positionZInput;
        [SerializeField]
        private TMP_InputField rotationXInput;
        [SerializeField]
        private TMP_InputField rotationYInput;
        [SerializeField]
        private TMP_InputField rotationZInput;
        [SerializeField]
        private TMP_InputField scaleXInput;
        [SerializeField]
        private TMP_InputField scaleYInput;
        [SerializeField]
        private TMP_InputField scaleZInput;
        
        /// <summary>
        /// Its activeSelf is the "showing" flag that IsUiShowing reports, and that is false when
        /// this field is null.
        /// </summary>
        [SerializeField]
        private GameObject uiRoot;

        /// <summary>
        /// Each input root is paired with the dragging root of the same axis group, and both follow
        /// one toggle.
        /// </summary>
        [SerializeField]
        private GameObject positionInputRoot;
        [SerializeField]
        private GameObject rotationInputRoot;
        [SerializeField]
        private GameObject scaleInputRoot;

        [SerializeField]
        private GameObject positionDraggingAdjRoot;
        [SerializeField]
        private GameObject rotationDraggingAdjRoot;
        [SerializeField]
        private GameObject scaleDraggingAdjRoot;

        /// <summary>
        /// This class only sets the interactable flag of these buttons.
        /// </summary>
        [SerializeField]
        private Button positionDraggingAdjXBtn;
        [SerializeField]
        private Button positionDraggingAdjYBtn;
        [SerializeField]
        private Button positionDraggingAdjZBtn;
        [SerializeField]
        private Button rotationDraggingAdjXBtn;
        [SerializeField]
        private Button rotationDraggingAdjYBtn;
        [SerializeField]
        private Button rotationDraggingAdjZBtn;
        [SerializeField]
        private Button scaleDraggingAdjBtn;

        /// <summary>
        /// SetLockToggle keeps exactly one of these two visible.
        /// </summary>
        [SerializeField]
        private Button lockBtn;
        [SerializeField]
        private Button unLockBtn;

        [SerializeField]
        private Button resetBtn;
        [SerializeField]
        private Button deleteBtn;

        [SerializeField]
        private TextMeshProUGUI modelNameText;


        /// <summary>
        /// Listening only while enabled means a disabled view ignores open events, and OnDisable
        /// removes the handler again.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log("[AdvModelTransAdjUiView][OnEnable]");
            EventBus.StartListeningEvent<OpenModelTransformMenuEvent>(OnOpenModelTransformMenuEvent);
        }

        private void OnDisable()
        {
            Debug.Log("[AdvModelTransAdjUiView][OnDisable]");
            EventBus.StopListeningEvent<OpenModelTransformMenuEvent>(OnOpenModelTransformMenuEvent);
        }

        // Used by Prefab
        public void OnPositionButtonValueChange(bool inToggle)
        {
            Debug.Log("[AdvModelTransAdjUiView][OnPositionButtonValueChange] inToggle : " + inToggle);
            ShowInputBasedOnToggles();
        }

        // Used by Prefab
        public void OnRotationButtonValueChange(bool inToggle)
        {
            Debug.Log("[AdvModelTransAdjUiView][OnRotationButtonValueChange] inToggle : " + inToggle);
            ShowInputBasedOnToggles();
        }

        // Used by Prefab
        public void OnScaleButtonValueChange(bool inToggle)
        {
            Debug.Log("[AdvModelTransAdjUiView][OnScaleButtonValueChange] inToggle : " + inToggle);
            ShowInputBasedOnToggles();
        }

        /// <summary>
        /// Example: position on, rotation off, scale on gives visible position input and drag
        /// roots, hidden rotation roots and visible scale roots. The toggles are read without null
        /// checks, while the roots are null-checked.
        /// </summary>
        private void ShowInputBasedOnToggles()
        {
            Debug.Log("[AdvModelTransAdjUiView][ShowInputBasedOnToggles]" +
                      " positionToggle.isOn : " + positionToggle.isOn +
                      ", rotationToggle.isOn : " + rotationToggle.isOn +
                      ", scaleToggle.isOn : " + scaleToggle.isOn);

            positionInputRoot?.SetActive(positionToggle.isOn);
            rotationInputRoot?.SetActive(rotationToggle.isOn);
            scaleInputRoot?.SetActive(scaleToggle.isOn);

            positionDraggingAdjRoot?.SetActive(positionToggle.isOn);
            rotationDraggingAdjRoot?.SetActive(rotationToggle.isOn);
            scaleDraggingAdjRoot?.SetActive(scaleToggle.isOn);
        }

        private void OnOpenModelTransformMenuEvent(OpenModelTransformMenuEvent inEvent)
        {
            Debug.Log("[AdvModelTransAdjUiView][OnOpenModelTransformMenuEvent]");
            // The early return leaves the existing layout untouched when the event repeats while
            // the panel is open.
            if (IsUiShowing())
            {
                Debug.Log("[AdvModelTransAdjUiView][OnOpenModelTransformMenuEvent][Leave] UI is already showing, no need to show again");
                return;
            }

            ShowUiVisual(true);
            // Syncing on every open makes the rows match the toggles even if nothing changed them
            // since the last open.
            ShowInputBasedOnToggles();
        }

        // Used by Prefab
        public void OnCloseBtnClick()
        {
            // Only the visual is hidden; the event subscription stays, so the next open event
            // shows the panel again.
            ShowUiVisual(false);
        }

        public void ShowUiVisual(bool inShow)
        {
            uiRoot?.SetActive(inShow);
        }

        public bool IsUiShowing()
        {
            return (null != uiRoot && uiRoot.activeSelf);
        }

        /// <summary>
        /// Text that isn't a number, such as "abc" or an empty string, leaves the field unchanged,
        /// as does an axis outside X, Y and Z. "1.23456" becomes "1.235". Parsing and formatting
        /// use the current culture.
        /// </summary>
        public void SetPositionText(string inText, AxisType inType)
        {
            float posVal = 0f;
            if (float.TryParse(inText, out posVal))
            {
                switch (inType)
                {
                    case AxisType.X:
                        positionXInput.text = posVal.ToString("F3");
                        break;
                    case AxisType.Y:
                        positionYInput.text = posVal.ToString("F3");
                        break;
                    case AxisType.Z:
                        positionZInput.text = posVal.ToString("F3");
                        break;
                }
            }
        }

        /// <summary>
        /// Angles are neither wrapped nor clamped, so "370" is shown as "370.000".
        /// </summary>
        public void SetRotationText(string inText, AxisType inType)
        {
            float rotVal = 0f;
            if (float.TryParse(inText, out rotVal))
            {
                switch (inType)
                {
                    case AxisType.X:
                        rotationXInput.text = rotVal.ToString("F3");
                        break;
                    case AxisType.Y:
                        rotationYInput.text = rotVal.ToString("F3");
                        break;
                    case AxisType.Z:
                        rotationZInput.text = rotVal.ToString("F3");
                        break;
                }
            }
        }

        /// <summary>
        /// There is no lower bound, so "-2" is shown as "-2.000".
        /// </summary>
        public void SetScaleText(string inText, AxisType inType)
        {
            float scaleVal = 0f;
            if (float.TryParse(inText, out scaleVal))
            {
                switch (inType)
                {
                    case AxisType.X:
                        scaleXInput.text = scaleVal.ToString("F3");
                        break;
                    case AxisType.Y:
                        scaleYInput.text = scaleVal.ToString("F3");
                        break;
                    case AxisType.Z:
                        scaleZInput.text = scaleVal.ToString("F3");
                        break;
                }
            }
        }

        /// <summary>
        /// Locked shows only unLockBtn; unlocked shows only lockBtn.
        /// </summary>
        public void SetLockToggle(bool inIsLocked)
        {
            lockBtn?.gameObject.SetActive(!inIsLocked);
            unLockBtn?.gameObject.SetActive(inIsLocked);
        }

        /// <summary>
        /// The text is copied as given, including null or empty, and the call is skipped when no
        /// label is assigned.
        /// </summary>
        public void SetModelName(string inText)
        {
            if (null != modelNameText)
            {
                modelNameText.text = inText;
            }
        }

        /// <summary>
        /// The three toggles and the lock and unlock buttons are left as they are, so a disabled
        /// panel can still switch rows and change the lock. Every field used here must be assigned,
        /// because none is null-checked.
        /// </summary>
        public void EnableInteractionExcpLock(bool inEnable)
        {
            Debug.Log("[AdvModelTransAdjUiView][EnableInteractionExcpLock] inEnable : " + inEnable);
            positionXInput.interactable = inEnable;
            positionYInput.interactable = inEnable;
            positionZInput.interactable = inEnable;
            rotationXInput.interactable = inEnable;
            rotationYInput.interactable = inEnable;
            rotationZInput.interactable = inEnable;
            scaleXInput.interactable = inEnable;
            scaleYInput.interactable = inEnable;
            scaleZInput.interactable = inEnable;
            positionDraggingAdjXBtn.interactable = inEnable;
            positionDraggingAdjYBtn.interactable = inEnable;
            positionDraggingAdjZBtn.interactable = inEnable;
            rotationDraggingAdjXBtn.interactable = inEnable;
            rotationDraggingAdjYBtn.interactable = inEnable;
            rotationDraggingAdjZBtn.interactable = inEnable;
            scaleDraggingAdjBtn.interactable = inEnable;
            resetBtn.interactable = inEnable;
            deleteBtn.interactable = inEnable;
        }

        /// <summary>
        /// Both buttons always get the same value, independent of EnableInteractionExcpLock.
        /// </summary>
        public void EnableLockInteraction(bool inEnable)
        {
            Debug.Log("[AdvModelTransAdjUiView][EnableLockInteraction] inEnable : " + inEnable);
            lockBtn.interactable = inEnable;
            unLockBtn.interactable = inEnable;
        }
    }
}
