/*
 * Shows one file's name, size and modification time in a preview panel and manages its open
 * button, and is the base class that the annotation and model displayers extend. Show stores the
 * file data, fills the labels, activates the object and toggles the filename label over two frames
 * to refresh it. The localized button text and the disabled-button hint are set in Start, and set
 * again when a PDSSettingsChangedEvent reports a language change; that event is listened for only
 * while the object is enabled. Start also picks two page counts by headset type, and ResizeTexture
 * gives derived classes a GPU rescale of a texture.
 */
using UnityEngine;
using System.Collections;
using TMPro;
using System;
using CommonComponent;
using VRMeeting;
using VRMeeting.Events.PDS;
using static VRMeeting.Events.UI.FileOpUiEvents;
using VRMeeting.Menu;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.UI;
using VrMeeting.WebService;

namespace VRMeeting.PDS.UI.Panel
{
    public class PDSFileDisplayerBase : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI filename = null;
        [SerializeField] TextMeshProUGUI fileSize = null;
        [SerializeField]  TextMeshProUGUI fileTime = null; 
        [SerializeField] protected InteractButton openBtn = null;
        [SerializeField] protected TextMeshProUGUI openBtnText = null;

        /// <summary>
        /// Set by Show and read by derived classes, for example for the file name when opening.
        /// </summary>
        protected SingleFileData fileData = null;
        /// <summary>
        /// Set through SetParentPanelGameObject. OnBtnClickToMakeFocus and derived classes look up
        /// components on it.
        /// </summary>
        protected GameObject parentPanelGameObject = null;

        /// <summary>
        /// Localization key for the hint shown on the disabled open button; derived classes
        /// override it with their own key.
        /// </summary>
        protected virtual string NumberLimitWarningMsgKey => "STRING_ContentWin_NumberLimit_Warning_Msg";

        /// <summary>
        /// Defaults that match the lower-end case; Start replaces them with 10 and 30 on high-end
        /// headsets.
        /// </summary>
        protected int gcForEvery4kPages = 1;
        protected int gcForEveryNon4kPages = 5;
        protected bool isHighEndDevice = true;

        /// <summary>
        /// Start runs after the first OnEnable, so the texts and page counts are set up only once
        /// the object has been enabled.
        /// </summary>
        private void Start()
        {
            SetupL10NTexts();
            // Check High-end devices
            isHighEndDevice = CheckHighEndDevices();
            if (isHighEndDevice)
            {
                gcForEvery4kPages = 10;
                gcForEveryNon4kPages = 30;
            }
            else
            {
                gcForEvery4kPages = 1;
                gcForEveryNon4kPages = 5;
            }
        }

        protected virtual void OnEnable()
        {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        protected virtual void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        public virtual void Show(SingleFileData inFileData, 
            object inOtherParam, CallbackDefs.ObjDelegate inCb = null, CallbackDefs.StringDelegate inErrCb = null, bool inUseThumbnail = false)
        {
            // The base uses only the file data; inOtherParam, the callbacks and inUseThumbnail are
            // not read here.
            fileData = inFileData;
            
            // Set file info text
            SetFileInfoText(fileData.name, fileData.lastWriteTimeStamp, fileData.size);

            // Enable
            this.gameObject.SetActive(true);

            // Enforce refreshing
            StartCoroutine(RefreshText(filename));
        }

        public virtual void Hide()
        {
            this.gameObject.SetActive(false);
        }

        public virtual void SetParentPanelGameObject(GameObject inParentPanel)
        {
            parentPanelGameObject = inParentPanel;
        }

        public virtual void SetFileInfoText(string inFilename, long inTimestamp, long inSize)
        {
            // display filename
            if (filename != null)
            {
                // Names longer than 40 characters are cut to their first 40 characters plus "...",
                // so a 50-character name shows as 43 characters.
                if (inFilename.Length > 40)
                {
                    filename.text = inFilename.Substring(0, 40) + "...";
                }
                else
                {
                    filename.text = inFilename;
                }
            }

            // display filesize
            if (fileSize != null)
            {
                // A zero or negative size hides the size label; a positive size reactivates the
                // label if it was hidden.
                if (inSize <= 0)
                {
                    // File size is 0 => no need to show it
                    Debug.Log("[PDSFileDisplayerBase][SetFileInfoText] File size is 0, no need to show it");
                    if (fileSize.gameObject.activeSelf == true)
                    {
                        fileSize.gameObject.SetActive(false);
                    }
                }
                else
                {
                    // Activate
                    if (fileSize.gameObject.activeSelf == false)
                    {
                        fileSize.gameObject.SetActive(true);
                    }
                    // For example, 1536 bytes is shown as "1.5k Bytes".
                    fileSize.text = ProcessFileSize(inSize) + " Bytes";
                }
            }

            // display file timestamp
            if (fileTime != null)
            {
                // The timestamp is taken as seconds since the Unix epoch and shifted by the local
                // offset in effect now, not the offset at that time. With a +1 hour offset, a
                // timestamp of 3600 shows 02:00:00 on the epoch day.
                TimeSpan span=TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow);
                DateTime time = new DateTime(1970, 1, 1, 0, 0, 0).AddSeconds(inTimestamp+span.TotalSeconds);
                fileTime.text = time.ToString("yyyy-MMM-dd HH:mm:ss");
            }
        }

        /// <summary>
        /// Deactivates and reactivates the label on later frames so it is redrawn with its new
        /// text; a null label ends the coroutine at once.
        /// </summary>
        private IEnumerator RefreshText(TextMeshProUGUI inText)
        {
            if(null != inText)
            {
                yield return null;
                inText.gameObject.SetActive(false);
                yield return null;
                inText.gameObject.SetActive(true);
            }            
        }

        /// <summary>
        /// Picks the unit by range: below 1024 the raw byte count, then k, M and G in powers of
        /// 1024. The ##.## format keeps at most two decimals and drops trailing zeros, so 1536
        /// gives "1.5k", 5000 gives "4.88k" and 1048576 gives "1M". Negative values fall through to
        /// the G branch.
        /// </summary>
        private string ProcessFileSize(long inSizeInByte)
        {
            string result;
            if (inSizeInByte >= 0 && inSizeInByte < 1024)
            {
                result = inSizeInByte.ToString();
            }
            else if (inSizeInByte >= 1024 && inSizeInByte < (1024 * 1024))
            {
                result = string.Format("{0:##.##}", inSizeInByte / (double)1024.0) + "k";
            }
            else if (inSizeInByte >= (1024 * 1024) && inSizeInByte < (1024 * 1024 * 1024))
            {
                result = string.Format("{0:##.##}", inSizeInByte / (double)(1024 * 1024)) + "M";
            }
            else
            {
                result = string.Format("{0:##.##}", inSizeInByte / (double)(1024 * 1024 * 1024)) + "G";
            }
            return result;
        }

        public virtual void EnableOpenBtn(bool inEnable)
        {
            if (null != openBtn)
            {
                openBtn.SetBtnEnable(inEnable);
            }
        }

        private void SetupNumberLimitWarningMsg()
        {
            if (null != openBtn)
            {
                // Sets the text the open button shows while disabled, looked up with the possibly
                // overridden key.
                string warningMsg = SmartLocalization.LanguageManager.Instance.GetTextValue(NumberLimitWarningMsgKey);
                openBtn.SetHintTextWhenDisabled(warningMsg);
            }
        }

        public virtual void OnBtnClickToMakeFocus()
        {
            // Marks the parent panel's PDSUiStackObj as focused. Nothing happens if no parent is
            // set or the parent has no such component.
            if (null != parentPanelGameObject)
            {
                PDSUiStackObj uiObj = parentPanelGameObject.GetComponent<PDSUiStackObj>();
                if (null != uiObj)
                {
                    uiObj.IsFocus = true;
                }
            }
        }

        /// <summary>
        /// Called from Start and on each language change, so the button texts follow the current
        /// language.
        /// </summary>
        protected virtual void SetupL10NTexts()
        {
            if (null != openBtnText)
            {
                openBtnText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_FileBrowser_Btn_Open");
            }

            SetupNumberLimitWarningMsg();
        }
        
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            if (null != inEvent)
            {
                // Only language changes are handled; other settings are ignored.
                switch (inEvent.settingItemId)
                {
                    case SettingsItemId.Language:
                        SetupL10NTexts();
                        break;
                    default:
                        break;
                }
            }
        }

        private bool CheckHighEndDevices() 
        {
            Debug.Log("[PDSFileDisplayerBase][CheckHighEndDevices] CurrentHeadSetDevice : " + VRSystem.instance.CurrentHeadSetDevice);
            // The headsets listed here count as high-end; any other value returns false.
            switch (VRSystem.instance.CurrentHeadSetDevice)
            {
                case VRHeadSetDevice.Oculus:
                case VRHeadSetDevice.OculusQuest:
                case VRHeadSetDevice.Index:
                case VRHeadSetDevice.PurePc:
                case VRHeadSetDevice.Vive:
                case VRHeadSetDevice.VivePro:
                case VRHeadSetDevice.VivePro2:
                case VRHeadSetDevice.Sunrise:
                case VRHeadSetDevice.Sunrise15:
                case VRHeadSetDevice.Eyra:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Scales a texture on the GPU. Blit draws the source into a temporary render texture of
        /// the new size, ReadPixels copies that active render texture into a new Texture2D, and
        /// Apply uploads the result. The render texture is destroyed afterwards, while the returned
        /// texture belongs to the caller.
        /// </summary>
        protected Texture2D ResizeTexture(Texture2D inTex2D, int inNewWidth, int inNewHeight, string inTextureName)
        {
            RenderTexture rt = new RenderTexture(inNewWidth, inNewHeight, 32);
            rt.name = inTextureName;

            RenderTexture.active = rt;
            Graphics.Blit(inTex2D, rt);
            Texture2D result = new Texture2D(inNewWidth, inNewHeight);
            result.ReadPixels(new Rect(0, 0, inNewWidth, inNewHeight), 0, 0);
            result.Apply();

            UnityEngine.Object.Destroy(rt);

            return result;
        }
    }
}
