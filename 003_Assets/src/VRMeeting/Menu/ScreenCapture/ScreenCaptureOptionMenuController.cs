/*
 * Runs the screen capture options menu. It shows the field of view as a magnification label and
 * the saved screenshot resolution, and handles back, settings and camera-mode presses. FOV changes
 * go through the event bus: plus and minus send ChangeScreenCaptureFovEvent with the next preset.
 * This controller's own listener writes that value into a reactive property whose subscription
 * updates the view. InitFovConfig must run before Start, because Start registers and subscribes
 * that property.
 */
using System;
using CommonComponent;
using System.Linq;
using UnityEngine;
using UniRx;
using VRMeeting.Events;
using VRMeeting.Events.PDS;
using VRMeeting.Events.ScreenCapture;
using VRMeeting.ScreenCapture;
using VRMeeting.Events.SyncMenu;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu.ScreenCapture
{
    public class ScreenCaptureOptionMenuController : MenuController
    {
        private ScreenCaptureOptionMenuView screenCaptureOptionMenuView;

        //Model
        private ScreenCaptureDevice screenCaptureDevice;

        #region Private Properties
        /// <summary>
        /// Preset FOV steps in ascending order; GetFovUserText maps them to 2.00x, 1.50x, 1.00x,
        /// 0.75x and 0.50x.
        /// </summary>
        private int[] fovDegrees = {30, 40, 60, 75, 98};
        /// <summary>
        /// Static, so the last chosen index is shared by every instance; it starts at the 60-degree
        /// preset.
        /// </summary>
        private static int currentFovIndex = 2;
        private IntReactiveProperty currentFovDegree;
        #endregion

        #region Unity Life Cycle
        void Start()
        {
            screenCaptureDevice = FindObjectOfType<ScreenCaptureDevice>();
            // Ties disposal of the property to this component's lifetime.
            currentFovDegree.AddTo(this);

            BindFovReacts();
        }

        void OnEnable()
        {          
            EventBus.TriggerEvent(new MenuFocusEvent(gameObject.name));
            screenCaptureOptionMenuView.ChangeLanguage();
            InitCaptureModeButtonSelection();
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<ChangeScreenCaptureFovEvent>(OnScreenCaptureFovChanged);
        }

        void OnDisable()
        {          
            EventBus.TriggerEvent(new MenuLeaveFocusEvent(gameObject.name));
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<ChangeScreenCaptureFovEvent>(OnScreenCaptureFovChanged);
        }

        /// <summary>
        /// Reads the saved resolution every frame, so the label follows changes made elsewhere.
        /// </summary>
        void Update()
        {
            UpdateResolutionText();
        }
        #endregion

        #region MenuController Implementation
        protected override void CreateMenuModel()
        {
        }

        protected override void SetMenuView(MenuView view)
        {
            // A view of any other type leaves this field null.
            screenCaptureOptionMenuView = view as ScreenCaptureOptionMenuView;
        }
        #endregion

        #region Update View
        private void UpdateResolutionText()
        {
            // A resolution value not listed leaves the label unchanged.
            switch (PDSSettingsUtils.GetScreenshotResolution())
            {
                case SavedData.ScreenshotResolutionType._1080P:
                    screenCaptureOptionMenuView.SetResolutionText("1080P");
                    break;
                case SavedData.ScreenshotResolutionType._2K:
                    screenCaptureOptionMenuView.SetResolutionText("1440P");
                    break;
                case SavedData.ScreenshotResolutionType._4K:
                    screenCaptureOptionMenuView.SetResolutionText("2160P (4K)");
                    break;
            }
        }

        private void InitCaptureModeButtonSelection()
        {
            // OnEnable runs before Start, so the device may first be found here; once set, the
            // lookup is skipped.
            if (screenCaptureDevice == null)
            {
                screenCaptureDevice = FindObjectOfType<ScreenCaptureDevice>();
            }
        }
        #endregion

        public void InitFovConfig(int degree)
        {
            currentFovDegree = new IntReactiveProperty(degree);
        }

        private void BindFovReacts()
        {
            // A ReactiveProperty pushes its current value on subscribe, so the label is set at
            // once and again on every change.
            currentFovDegree.Subscribe(fov =>
            {
                screenCaptureOptionMenuView.SetFovDegreeText(GetFovUserText(fov));
            });
        }

        private void OnScreenCaptureFovChanged(ChangeScreenCaptureFovEvent theEvent)
        {
            currentFovDegree.Value = (int)theEvent.degree;
        }

        #region Callbacks

        /// <summary>
        /// Plus zooms in by picking the largest preset below the current FOV. Example: 60 gives 40,
        /// whose normalized position (40-30)/(98-30) ≈ 0.147 times 4 is 0.59 and rounds to index 1,
        /// which is 40. The value is sent as an event rather than set directly.
        /// </summary>
        private void OnFovPlusButtonPress()
        {
            int degree = currentFovDegree.Value;
            int minUp = (from x in fovDegrees
                where x < degree
                select x).Max();
            currentFovIndex = Mathf.RoundToInt(GetFovNormalFromDegree(minUp) * (fovDegrees.Length - 1));
            SendChangeFovEvent(fovDegrees[currentFovIndex]);
        }

        /// <summary>
        /// Minus zooms out by picking the smallest preset above the current FOV. Example: 60 gives
        /// 75, normalized 45/68 ≈ 0.662, times 4 ≈ 2.65, which rounds to index 3.
        /// </summary>
        private void OnFovMinusButtonPress()
        {
            int degree = currentFovDegree.Value;
            int minDown = (from x in fovDegrees
                where x > degree
                select x).Min();
            currentFovIndex = Mathf.RoundToInt(GetFovNormalFromDegree(minDown) * (fovDegrees.Length - 1));
            SendChangeFovEvent(fovDegrees[currentFovIndex]);
        }

        /// <summary>
        /// Maps degrees to magnification piecewise linearly inside each preset span. The last span
        /// includes 98, and anything outside 30–98 shows n/a. Example: 50 is halfway through 40–60,
        /// giving 1.25x.
        /// </summary>
        private string GetFovUserText(int degree)
        {
            string text;
            if (degree >= fovDegrees[0] && degree < fovDegrees[1])
            {
                text = GetFovTextRange(fovDegrees[0], fovDegrees[1], degree, 2, 1.5f);
            }
            else if (degree >= fovDegrees[1] && degree < fovDegrees[2])
            {
                text = GetFovTextRange(fovDegrees[1], fovDegrees[2], degree, 1.5f, 1);
            }
            else if (degree >= fovDegrees[2] && degree < fovDegrees[3])
            {
                text = GetFovTextRange(fovDegrees[2], fovDegrees[3], degree, 1, 0.75f);
            }
            else if (degree >= fovDegrees[3] && degree <= fovDegrees[4])
            {
                text = GetFovTextRange(fovDegrees[3], fovDegrees[4], degree, 0.75f, 0.50f);
            }
            else
            {
                text = "n/a";
            }

            return text;
        }

        /// <summary>
        /// InverseLerp clamps to 0–1, and the result gets two decimals and an x suffix. Example:
        /// a=30, b=40, degree 35, numbers 2 and 1.5 give 1.75x.
        /// </summary>
        internal static string GetFovTextRange(int a, int b, int degree, float aNumber, float bNumber)
        {
            return Mathf.Lerp(aNumber, bNumber, Mathf.InverseLerp(a, b, degree)).ToString("0.00") + "x";
        }

        /// <summary>
        /// Position of a degree between the smallest and largest preset, 0 at 30 and 1 at 98.
        /// </summary>
        private float GetFovNormalFromDegree(float degree)
        {
            return Mathf.InverseLerp(fovDegrees.Min(), fovDegrees.Max(), degree);
        }

        private void SendChangeFovEvent(int degree)
        {
            EventBus.TriggerEvent(new ChangeScreenCaptureFovEvent(degree));
        }

        
        #endregion

        #region Event Callbacks

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                screenCaptureOptionMenuView.ChangeLanguage();
            }
        }
        #endregion

        /// <summary>
        /// Asks for the right-hand option menu to be destroyed and then for the camera option menu
        /// to close.
        /// </summary>
        public void OnBackButtonPress()
        {
            Debug.Log("[ScreenCaptureOptionMenuController::OnBackButtonPress]");
            EventBus.TriggerEvent(new DestroyScreenCaptureOptionMenuEvent(Hand.RIGHT));
            EventBus.TriggerEvent(new PDSCloseOptionMenuEvent(PDSCloseOptionMenuEvent.CameraOptionMenuName));
        }

        /// <summary>
        /// Only logs the press.
        /// </summary>
        public void OnCameraModeButtonPress()
        {
            Debug.Log("[ScreenCaptureOptionMenuController::OnCameraModeButtonPress]");
        }

        /// <summary>
        /// Opens the settings menu at the screenshot resolution section, marked as launched from
        /// the shortcut.
        /// </summary>
        public void OnSettingsMenuButtonPress()
        {
            Debug.Log("[ScreenCaptureOptionMenuController::OnSettingsMenuButtonPress]");
            PDSSettingsMenuHelper.OpenSettingsMenuSection(
                PDSSettingsMenuHelper.SettingsSection.ScreenshotResolution,
                LaunchSettingsMenuMethod.ShortcutScreenshotResolution
            );
        }
    }
}
