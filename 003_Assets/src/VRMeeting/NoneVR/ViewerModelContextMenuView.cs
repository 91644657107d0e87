/*
 * Wraps a model context menu made of seven toggles (title expand, move, rotate, scale, local
 * space, ruler, auto-rotate) plus X/Y/Z input fields for move and rotate. StartListenUiChange
 * subscribes private handlers to the UI events, and each handler forwards to a public Action
 * field; outside code reacts by assigning those Actions and detaches the handlers with
 * StopListenUiChange. A handler for one axis passes that axis's text in its own argument slot and
 * string.Empty in the other two. Methods that push values into the UI use no-notify setters by
 * default, so programmatic updates do not loop back through the callbacks.
 */
using UnityEngine;
using UnityEngine.UI; // 用來啟用 Toggle 監聽
using System;
using VRMeeting.Menu;
using TMPro;

namespace VRMeeting.NoneVR
{
    /// <summary>
    /// Unassigned toggles or fields are tolerated, because every helper below checks for null
    /// before touching a control.
    /// </summary>
    public class ViewerModelContextMenuView : MenuView
    {
        [SerializeField] private Toggle titleExpandToggle = null; // 用來顯示 Model outliner 選單
        [SerializeField] private Toggle moveModeToggle = null; // 平移 model
        [SerializeField] private Toggle rotateModeToggle = null; // 旋轉 model
        [SerializeField] private Toggle scaleModeToggle = null; // 等比縮放 model 
        [SerializeField] private Toggle localSpaceToggle = null; // 是否啟用區域座標
        [SerializeField] private Toggle rulerToggle = null; // 量測長度工具
        [SerializeField] private Toggle autoRotateToggle = null;
        /// <summary>
        /// Shows the scale as the percentage string written by SetModelScaleRatioText. No listeners
        /// are attached to it in this class, so edits made in it reach none of the Actions here.
        /// </summary>
        [SerializeField] private TMP_InputField modelScaleRatioInputField = null;
        /// <summary>
        /// Roots of the per-mode parameter panels. The Set...InputParamsVisible methods show or
        /// hide them separately from the mode toggles.
        /// </summary>
        [SerializeField] private GameObject moveInputParamsRoot = null;
        [SerializeField] private GameObject rotateInputParamsRoot = null;
        [SerializeField] private GameObject scaleInputParamsRoot = null;

        /// <summary>
        /// Per-axis text fields for position and rotation. SetMoveParamsText and
        /// SetRotateParamsText fill them with two-decimal text, and edits are reported through the
        /// move and rotate Actions. Scale has no per-axis fields.
        /// </summary>
        [SerializeField] private TMP_InputField moveParamsInputFieldX = null;
        [SerializeField] private TMP_InputField moveParamsInputFieldY = null;
        [SerializeField] private TMP_InputField moveParamsInputFieldZ = null;
        [SerializeField] private TMP_InputField rotateParamsInputFieldX = null;
        [SerializeField] private TMP_InputField rotateParamsInputFieldY = null;
        [SerializeField] private TMP_InputField rotateParamsInputFieldZ = null;

        /// <summary>
        /// Label whose text is set only by ChangeLanguage.
        /// </summary>
        [SerializeField] private TextMeshProUGUI quickScaleText = null;
        /// <summary>
        /// Each Action is invoked with the toggle's new isOn value. A null Action turns the event
        /// into a no-op.
        /// </summary>
        public Action<bool> titleExpandToggleCallback; // 用來顯示 Model outliner 選單
        public Action<bool> moveModeToggleCallback; // 平移 model
        public Action<bool> rotateModeToggleCallback; // 旋轉 model
        public Action<bool> scaleModeToggleCallback; // 等比縮放 model 
        public Action<bool> localSpaceToggleCallback; // 是否啟用區域座標
        public Action<bool> rulerToggleCallback; // 量測長度工具
        public Action<bool> autoRotateToggleCallback;
        /// <summary>
        /// Each receives (x, y, z) strings in which only the axis that raised the event is filled
        /// and the others are string.Empty. An emptied field also sends string.Empty, so all three
        /// arguments can be empty, and that case alone does not identify the axis.
        /// </summary>
        public Action<string, string, string> moveInputParamsValueChangeCallback;
        public Action<string, string, string> moveInputParamsSubmitCallback;
        public Action<string, string, string> moveInputParamsEndEditCallback;
        public Action<string, string, string> moveInputParamsDeselectCallback;
        public Action<string, string, string> rotateInputParamsValueChangeCallback;
        public Action<string, string, string> rotateInputParamsSubmitCallback;
        public Action<string, string, string> rotateInputParamsEndEditCallback;
        public Action<string, string, string> rotateInputParamsDeselectCallback;
        /// <summary>
        /// Toggle handlers pass the value on unchanged. They are the only delegates this class
        /// registers on the toggles, so the Actions are reached only after StartListenUiChange.
        /// </summary>
        private void TitleExpandToggleValueChange(bool value)
        {
            if (titleExpandToggleCallback != null) {titleExpandToggleCallback(value);}
        }
        private void MoveModeToggleValueChange(bool value)
        {
            if (moveModeToggleCallback != null) {moveModeToggleCallback(value);}
        }
        private void RotateModeToggleValueChange(bool value)
        {
            if (rotateModeToggleCallback != null) {rotateModeToggleCallback(value);}
        }
        private void ScaleModeToggleValueChange(bool value)
        {
            if (scaleModeToggleCallback != null) {scaleModeToggleCallback(value);}
        }
        private void LocalSpaceToggleValueChange(bool value)
        {
            if (localSpaceToggleCallback != null) {localSpaceToggleCallback(value);}
        }
        private void RulerToggleValueChange(bool value)
        {
            if (rulerToggleCallback != null) {rulerToggleCallback(value);}
        }
        private void AutoRotateToggleValueChange(bool value)
        {
            if (autoRotateToggleCallback != null) {autoRotateToggleCallback(value);}
        }
        /// <summary>
        /// Example: typing "1.5" into the X move field calls
        /// moveInputParamsValueChangeCallback("1.5", string.Empty, string.Empty). TMP_InputField
        /// raises value-change on every text edit, unlike the submit and end-edit events handled
        /// below.
        /// </summary>
        private void MoveInputParamsValueChangeX(string value)
        {
            if (moveInputParamsValueChangeCallback != null) {moveInputParamsValueChangeCallback(value, string.Empty, string.Empty);}
        }
        private void MoveInputParamsValueChangeY(string value)
        {
            if (moveInputParamsValueChangeCallback != null) {moveInputParamsValueChangeCallback(string.Empty, value, string.Empty);}
        }
        private void MoveInputParamsValueChangeZ(string value)
        {
            if (moveInputParamsValueChangeCallback != null) {moveInputParamsValueChangeCallback(string.Empty, string.Empty, value);}
        }
        /// <summary>
        /// The submit, end-edit and deselect handlers follow the same slot pattern. TMP_InputField
        /// raises these events when input is confirmed, when editing finishes or when focus is
        /// lost, so a single edit can reach more than one of these Actions.
        /// </summary>
        private void MoveInputParamsSubmitX(string value)
        {
            if (moveInputParamsSubmitCallback != null) {moveInputParamsSubmitCallback(value, string.Empty, string.Empty);}
        }
        private void MoveInputParamsSubmitY(string value)
        {
            if (moveInputParamsSubmitCallback != null) {moveInputParamsSubmitCallback(string.Empty, value, string.Empty);}
        }
        private void MoveInputParamsSubmitZ(string value)
        {
            if (moveInputParamsSubmitCallback != null) {moveInputParamsSubmitCallback(string.Empty, string.Empty, value);}
        }
        private void MoveInputParamsEndEditX(string value)
        {
            if (moveInputParamsEndEditCallback != null) {moveInputParamsEndEditCallback(value, string.Empty, string.Empty);}
        }
        private void MoveInputParamsEndEditY(string value)
        {
            if (moveInputParamsEndEditCallback != null) {moveInputParamsEndEditCallback(string.Empty, value, string.Empty);}
        }
        private void MoveInputParamsEndEditZ(string value)
        {
            if (moveInputParamsEndEditCallback != null) {moveInputParamsEndEditCallback(string.Empty, string.Empty, value);}
        }
        /// <summary>
        /// Deselect carries the field's current text, as the other events do.
        /// </summary>
        private void MoveInputParamsDeselectX(string value)
        {
            if (moveInputParamsDeselectCallback != null) {moveInputParamsDeselectCallback(value, string.Empty, string.Empty);}
        }
        private void MoveInputParamsDeselectY(string value)
        {
            if (moveInputParamsDeselectCallback != null) {moveInputParamsDeselectCallback(string.Empty, value, string.Empty);}
        }
        private void MoveInputParamsDeselectZ(string value)
        {
            if (moveInputParamsDeselectCallback != null) {moveInputParamsDeselectCallback(string.Empty, string.Empty, value);}
        }
        /// <summary>
        /// Rotate handlers mirror the move handlers exactly and only route to the rotate Actions.
        /// </summary>
        private void RotateInputParamsValueChangeX(string value)
        {
            if (rotateInputParamsValueChangeCallback != null) {rotateInputParamsValueChangeCallback(value, string.Empty, string.Empty);}
        }
        private void RotateInputParamsValueChangeY(string value)
        {
            if (rotateInputParamsValueChangeCallback != null) {rotateInputParamsValueChangeCallback(string.Empty, value, string.Empty);}
        }
        private void RotateInputParamsValueChangeZ(string value)
        {
            if (rotateInputParamsValueChangeCallback != null) {rotateInputParamsValueChangeCallback(string.Empty, string.Empty, value);}
        }
        private void RotateInputParamsSubmitX(string value)
        {
            if (rotateInputParamsSubmitCallback != null) {rotateInputParamsSubmitCallback(value, string.Empty, string.Empty);}
        }
        private void RotateInputParamsSubmitY(string value)
        {
            if (rotateInputParamsSubmitCallback != null) {rotateInputParamsSubmitCallback(string.Empty, value, string.Empty);}
        }
        private void RotateInputParamsSubmitZ(string value)
        {
            if (rotateInputParamsSubmitCallback != null) {rotateInputParamsSubmitCallback(string.Empty, string.Empty, value);}
        }
        private void RotateInputParamsEndEditX(string value)
        {
            if (rotateInputParamsEndEditCallback != null) {rotateInputParamsEndEditCallback(value, string.Empty, string.Empty);}
        }
        private void RotateInputParamsEndEditY(string value)
        {
            if (rotateInputParamsEndEditCallback != null) {rotateInputParamsEndEditCallback(string.Empty, value, string.Empty);}
        }
        private void RotateInputParamsEndEditZ(string value)
        {
            if (rotateInputParamsEndEditCallback != null) {rotateInputParamsEndEditCallback(string.Empty, string.Empty, value);}
        }
        private void RotateInputParamsDeselectX(string value)
        {
            if (rotateInputParamsDeselectCallback != null) {rotateInputParamsDeselectCallback(value, string.Empty, string.Empty);}
        }
        private void RotateInputParamsDeselectY(string value)
        {
            if (rotateInputParamsDeselectCallback != null) {rotateInputParamsDeselectCallback(string.Empty, value, string.Empty);}
        }
        private void RotateInputParamsDeselectZ(string value)
        {
            if (rotateInputParamsDeselectCallback != null) {rotateInputParamsDeselectCallback(string.Empty, string.Empty, value);}
        }
        /// <summary>
        /// Writes a fixed English literal rather than a localized lookup, so this label stays the
        /// same in every language.
        /// </summary>
        public void ChangeLanguage()
        {
            SetText(quickScaleText, "quick scale");
        }
        /// <summary>
        /// Registers one handler per toggle and four per input field. Calling this twice without
        /// StopListenUiChange in between adds the handlers again, and each UI change is then
        /// forwarded more than once.
        /// </summary>
        public void StartListenUiChange()
        {
            AddToggleValueListener(titleExpandToggle, TitleExpandToggleValueChange);
            AddToggleValueListener(moveModeToggle, MoveModeToggleValueChange);
            AddToggleValueListener(rotateModeToggle, RotateModeToggleValueChange);
            AddToggleValueListener(scaleModeToggle, ScaleModeToggleValueChange);
            AddToggleValueListener(localSpaceToggle, LocalSpaceToggleValueChange);
            AddToggleValueListener(rulerToggle, RulerToggleValueChange);
            AddToggleValueListener(autoRotateToggle, AutoRotateToggleValueChange);
            AddInputFieldListeners(moveParamsInputFieldX, MoveInputParamsValueChangeX, MoveInputParamsSubmitX, MoveInputParamsEndEditX, MoveInputParamsDeselectX);
            AddInputFieldListeners(moveParamsInputFieldY, MoveInputParamsValueChangeY, MoveInputParamsSubmitY, MoveInputParamsEndEditY, MoveInputParamsDeselectY);
            AddInputFieldListeners(moveParamsInputFieldZ, MoveInputParamsValueChangeZ, MoveInputParamsSubmitZ, MoveInputParamsEndEditZ, MoveInputParamsDeselectZ);
            AddInputFieldListeners(rotateParamsInputFieldX, RotateInputParamsValueChangeX, RotateInputParamsSubmitX, RotateInputParamsEndEditX, RotateInputParamsDeselectX);
            AddInputFieldListeners(rotateParamsInputFieldY, RotateInputParamsValueChangeY, RotateInputParamsSubmitY, RotateInputParamsEndEditY, RotateInputParamsDeselectY);
            AddInputFieldListeners(rotateParamsInputFieldZ, RotateInputParamsValueChangeZ, RotateInputParamsSubmitZ, RotateInputParamsEndEditZ, RotateInputParamsDeselectZ);
        }
        /// <summary>
        /// Removes the same method-group handlers added in StartListenUiChange. They match because
        /// delegate equality compares target and method, not the delegate instance.
        /// </summary>
        public void StopListenUiChange()
        {
            RemoveToggleValueListener(titleExpandToggle, TitleExpandToggleValueChange);
            RemoveToggleValueListener(moveModeToggle, MoveModeToggleValueChange);
            RemoveToggleValueListener(rotateModeToggle, RotateModeToggleValueChange);
            RemoveToggleValueListener(scaleModeToggle, ScaleModeToggleValueChange);
            RemoveToggleValueListener(localSpaceToggle, LocalSpaceToggleValueChange);
            RemoveToggleValueListener(rulerToggle, RulerToggleValueChange);
            RemoveToggleValueListener(autoRotateToggle, AutoRotateToggleValueChange);
            RemoveInputFieldListeners(moveParamsInputFieldX, MoveInputParamsValueChangeX, MoveInputParamsSubmitX, MoveInputParamsEndEditX, MoveInputParamsDeselectX);
            RemoveInputFieldListeners(moveParamsInputFieldY, MoveInputParamsValueChangeY, MoveInputParamsSubmitY, MoveInputParamsEndEditY, MoveInputParamsDeselectY);
            RemoveInputFieldListeners(moveParamsInputFieldZ, MoveInputParamsValueChangeZ, MoveInputParamsSubmitZ, MoveInputParamsEndEditZ, MoveInputParamsDeselectZ);
            RemoveInputFieldListeners(rotateParamsInputFieldX, RotateInputParamsValueChangeX, RotateInputParamsSubmitX, RotateInputParamsEndEditX, RotateInputParamsDeselectX);
            RemoveInputFieldListeners(rotateParamsInputFieldY, RotateInputParamsValueChangeY, RotateInputParamsSubmitY, RotateInputParamsEndEditY, RotateInputParamsDeselectY);
            RemoveInputFieldListeners(rotateParamsInputFieldZ, RotateInputParamsValueChangeZ, RotateInputParamsSubmitZ, RotateInputParamsEndEditZ, RotateInputParamsDeselectZ);
        }
        /// <summary>
        /// Turns every toggle off without raising onValueChanged, so no callback fires. Input field
        /// text and panel visibility are left as they were.
        /// </summary>
        public void Reset()
        {
            SetToggleValueWithoutNotify(titleExpandToggle, false);
            SetToggleValueWithoutNotify(moveModeToggle, false);
            SetToggleValueWithoutNotify(rotateModeToggle, false);
            SetToggleValueWithoutNotify(scaleModeToggle, false);
            SetToggleValueWithoutNotify(localSpaceToggle, false);
            SetToggleValueWithoutNotify(rulerToggle, false);
            SetToggleValueWithoutNotify(autoRotateToggle,false);
        }
        /// <summary>
        /// Updates silently by default. Passing isWithouNotify as false assigns isOn, which raises
        /// onValueChanged when the value actually changes and so reaches localSpaceToggleCallback
        /// if listening has started.
        /// </summary>
        public void SetLocalSpaceToggleOnOff(bool value, bool isWithouNotify = true)
        {
            if (isWithouNotify)
            {
                SetToggleValueWithoutNotify(localSpaceToggle, value);
            } else {
                SetToggleValue(localSpaceToggle, value);
            }
        }
        /// <summary>
        /// Offers the same choice between a silent and a notifying update as
        /// SetLocalSpaceToggleOnOff, applied to the auto-rotate toggle.
        /// </summary>
        public void SetAutoRotateToggleOnOff(bool value, bool isWithouNotify = true)
        {
            if (isWithouNotify)
            {
                SetToggleValueWithoutNotify(autoRotateToggle, value);
            } else {
                SetToggleValue(autoRotateToggle, value);
            }
        }
        /// <summary>
        /// Changes only visibility; the fields inside the panel keep their text.
        /// </summary>
        public void SetMoveInputParamsVisible(bool value)
        {
            SetGameObjectActive(moveInputParamsRoot, value);
        }
        public void SetRotateInputParamsVisible(bool value)
        {
            SetGameObjectActive(rotateInputParamsRoot, value);
        }
        public void SetScaleInputParamsVisible(bool value)
        {
            SetGameObjectActive(scaleInputParamsRoot, value);
        }
        /// <summary>
        /// Formats each component with "f2" and writes it silently, so no value-change callback
        /// fires. Example: (1.234, -0.5, 10) becomes "1.23", "-0.50" and "10.00". The decimal
        /// separator follows the current culture.
        /// </summary>
        public void SetMoveParamsText(Vector3 theValue)
        {
            SetInpuFieldText(moveParamsInputFieldX, theValue.x.ToString("f2"));
            SetInpuFieldText(moveParamsInputFieldY, theValue.y.ToString("f2"));
            SetInpuFieldText(moveParamsInputFieldZ, theValue.z.ToString("f2"));
        }
        /// <summary>
        /// Applies the same silent two-decimal write to the rotation fields. Values are shown as
        /// given, with no wrapping of angles.
        /// </summary>
        public void SetRotateParamsText(Vector3 theValue)
        {
            SetInpuFieldText(rotateParamsInputFieldX, theValue.x.ToString("f2"));
            SetInpuFieldText(rotateParamsInputFieldY, theValue.y.ToString("f2"));
            SetInpuFieldText(rotateParamsInputFieldZ, theValue.z.ToString("f2"));
        }
        /// <summary>
        /// Converts a scale factor into percent text, with more decimals as the value gets smaller.
        /// Does nothing if the field is unassigned.
        /// </summary>
        public void SetModelScaleRatioText(float ratio)
        {
            if (modelScaleRatioInputField != null)
            {
                string valueText = string.Empty;
                // The exact matches come first because 1 would otherwise fall through to the final
                // branch as "100.00", and 0.5 to the one-decimal branch as "50.0". For 2, the next
                // branch would also print "200".
                if (2f == ratio)
                {
                    valueText = "200";
                }
                else if (1f == ratio)
                {
                    valueText = "100";
                }
                else if (0.5f == ratio)
                {
                    valueText = "50";
                }
                else if (ratio > 1f)
                {
                    // The cast truncates toward zero: 1.257 gives 125.7 and prints "125".
                    valueText = ((int)(ratio * 100)).ToString();
                }
                else if (ratio < 1f && ratio >= 0.1f)
                {
                    // Ratios from 0.1 up to just below 1 keep one decimal, so 0.25 prints "25.0".
                    valueText = string.Format("{0:0.0}", ratio * 100f);
                }
                else
                {
                    // Reached for ratios below 0.1, including zero and negatives: 0.05 prints
                    // "5.00" and 0 prints "0.00".
                    valueText = string.Format("{0:0.00}", ratio * 100f);
                }
                // Appends the percent sign, so 0.25 ends as "25.0%", and writes the text without
                // notification.
                SetInpuFieldText(modelScaleRatioInputField, string.Format("{0}%", valueText));
            }
        }
        /// <summary>
        /// A null target is skipped silently, so a missing toggle never reports.
        /// </summary>
        private void AddToggleValueListener(Toggle targetUi, UnityEngine.Events.UnityAction<bool> callback)
        {
            if (targetUi != null)
            {
                targetUi.onValueChanged.AddListener(callback);
            }
        }

        /// <summary>
        /// Detaches a handler only if that same method was added earlier; a null toggle is skipped.
        /// </summary>
        private void RemoveToggleValueListener(Toggle targetUi, UnityEngine.Events.UnityAction<bool> callback)
        {
            if (targetUi != null)
            {
                targetUi.onValueChanged.RemoveListener(callback);
            }
        }

        /// <summary>
        /// SetIsOnWithoutNotify changes the displayed state without raising onValueChanged.
        /// </summary>
        private void SetToggleValueWithoutNotify(Toggle targetUi, bool value)
        {
            if (targetUi != null)
            {
                targetUi.SetIsOnWithoutNotify(value);
            }
        }
        /// <summary>
        /// Assigning isOn raises onValueChanged when the new value differs from the current one.
        /// </summary>
        private void SetToggleValue(Toggle targetUi, bool value)
        {
            if (targetUi != null)
            {
                targetUi.isOn = value;
            }
        }

        /// <summary>
        /// Attaches all four handlers for one axis to one field. RemoveInputFieldListeners must be
        /// given the same four methods to detach them.
        /// </summary>
        private void AddInputFieldListeners(TMP_InputField targetUi, 
            UnityEngine.Events.UnityAction<string> valueChangeCb,
            UnityEngine.Events.UnityAction<string> submitCb,
            UnityEngine.Events.UnityAction<string> endEditCb,
            UnityEngine.Events.UnityAction<string> deselectCb)
        {
            if (targetUi != null)
            {
                targetUi.onValueChanged.AddListener(valueChangeCb);
                targetUi.onSubmit.AddListener(submitCb);
                targetUi.onEndEdit.AddListener(endEditCb);
                targetUi.onDeselect.AddListener(deselectCb);
            }
        }

        /// <summary>
        /// Mirrors AddInputFieldListeners event for event, so the callback arguments must be passed
        /// in the same order to remove the right handlers.
        /// </summary>
        private void RemoveInputFieldListeners(TMP_InputField targetUi, 
            UnityEngine.Events.UnityAction<string> valueChangeCb,
            UnityEngine.Events.UnityAction<string> submitCb,
            UnityEngine.Events.UnityAction<string> endEditCb,
            UnityEngine.Events.UnityAction<string> deselectCb)
        {
            if (targetUi != null)
            {
                targetUi.onValueChanged.RemoveListener(valueChangeCb);
                targetUi.onSubmit.RemoveListener(submitCb);
                targetUi.onEndEdit.RemoveListener(endEditCb);
                targetUi.onDeselect.RemoveListener(deselectCb);
            }
        }

        /// <summary>
        /// Calls SetActive only when activeSelf differs from value.
        /// </summary>
        private void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
        /// <summary>
        /// Writes without raising onValueChanged, so values pushed into a field do not come back
        /// through the value-change Actions.
        /// </summary>
        private void SetInpuFieldText(TMP_InputField theInput, string value)
        {
            if (theInput != null)
            {
                theInput.SetTextWithoutNotify(value);
            }
        }
        /// <summary>
        /// Null-tolerant TMP text write used only for the quick scale label.
        /// </summary>
        private void SetText(TextMeshProUGUI textPro, string value)
        {
            if (textPro != null)
            {
                textPro.SetText(value);
            }
        }
    }
}
