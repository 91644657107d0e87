/*
 * Shows a web-game canvas under uiRoot. Showing builds the web view object from a prefab, and
 * hiding destroys it. The canvasWebGameObject field keeps the count to one instance at a time. The
 * camera given to SetCanvasRenderCamera is only stored and is read at the next build, so it must
 * be set before SetUiVisible(true) to reach that instance. Language refresh follows the same
 * enable and disable pattern as the other viewer controllers.
 */
using UnityEngine;

namespace VRMeeting.NoneVR
{
    public class ViewerCommonCanvasWebGameController : MonoBehaviour
    {
        [SerializeField] VRMeeting.NoneVR.UICanvas.ViewerCommonCanvasWebGameView canvasWebGameView;

        [SerializeField] GameObject uiRoot;
        [SerializeField] GameObject canvasWebGameControllerPrefab;
        /// <summary>
        /// Only read when the web view is built, so changing it leaves an existing instance on its
        /// old camera.
        /// </summary>
        Camera canvasCamera;
        /// <summary>
        /// Null while hidden. It guards against building a second instance.
        /// </summary>
        GameObject canvasWebGameObject;

        #region unity callback
        void Awake()
        {
        }
        void OnEnable()
        {
            // Refreshing on enable covers changes missed while unsubscribed.
            ChangeLanguage();
            CommonComponent.EventBus.StartListeningEvent<Events.PDS.PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }
        void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<Events.PDS.PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
        }
        #endregion

        GameObject GenerateCanvasWebGameObject()
        {
            // The builder parents the new object under uiRoot and wires in the stored camera and
            // the prefab before Build.
            return new Altatro.GameCanvasWebView.GameCanvasWebView.Builder().WithUICam(canvasCamera).WithRoot(uiRoot.transform).WithPrefab(canvasWebGameControllerPrefab).Build();
        }
        void ChangeLanguage()
        {
            if (canvasWebGameView != null)
            {
                canvasWebGameView.ChangeLanguage();
            }
        }
        void OnLanguageSettingsChanged(Events.PDS.PDSSettingsChangedEvent theEvent)
        {
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                ChangeLanguage();
            }
        }
        public void SetUiVisible(bool value)
        {
            SetGameObjectActive(uiRoot, value);
            if (value == true)
            {
                // A repeated show reuses the live instance rather than building another.
                if (canvasWebGameObject == null)
                {
                    canvasWebGameObject = GenerateCanvasWebGameObject();
                }
            }
            else
            {
                // Object here is UnityEngine.Object. Unity defers destruction to the end of the
                // frame, and clearing the field lets the next show build a fresh instance.
                Object.Destroy(canvasWebGameObject);
                canvasWebGameObject = null;
            }
        }

        public bool IsUiVisible()
        {
            if (uiRoot != null)
                return uiRoot.activeSelf;

            return false;
        }

        public void SetCanvasRenderCamera(Camera theCamera)
        {
            canvasCamera = theCamera;
        }
        void SetGameObjectActive(GameObject obj, bool value)
        {
            if (obj != null && obj.activeSelf != value)
            {
                obj.SetActive(value);
            }
        }
    }
}
