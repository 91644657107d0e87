/*
 * Drives a panel that shows one session's details: topic, description, version, times, reminder,
 * ID and code, space name and image, participants, and the join, edit, remove and copy buttons. It
 * holds no session data of its own. A caller pushes values in through the setters and toggles
 * parts on or off with the Show and Enable methods; the last call made for a given element decides
 * its state. Reminder values are counts of seconds, turned into localized labels through a map
 * built in Awake. While the component is enabled, a language change rebuilds that map and redraws
 * the reminder and guest-access labels from the state stored in this view.
 */
using CommonComponent;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting;
using VRMeeting.Events.PDS;
using VRMeeting.Menu.InteractionMenu;
using SmartLocalization;

namespace VRMeeting.Altatro.VFB.UI
{
    public class VfbDynamicSessionInfoUiView : MonoBehaviour
    {
        [SerializeField] TextMeshProUGUI topicText;
        [SerializeField] TextMeshProUGUI descText;
        [SerializeField] GameObject descRoot;
        [SerializeField] InteractButton viewMoreBtn;
        [SerializeField] InteractButton viewLessBtn;
        [SerializeField] TextMeshProUGUI versionInfoText;
        [SerializeField] TextMeshProUGUI startTimeText;
        [SerializeField] TextMeshProUGUI endTimeText;
        [SerializeField] TextMeshProUGUI reminderTimeText;
        [SerializeField] GameObject sessionIdGo;
        [SerializeField] GameObject sessionCodeGo;
        [SerializeField] TextMeshProUGUI sessionIdText;
        [SerializeField] TextMeshProUGUI sessionCodeText;
        [SerializeField] TextMeshProUGUI spaceNameText;
        [SerializeField] TextMeshProUGUI participantText;
        [SerializeField] RawImage img;
        [SerializeField] InteractButton joinSessionBtn;
        [SerializeField] GameObject joinSessionBtnCollider;
        [SerializeField] InteractButton editSessionBtn;
        [SerializeField] InteractButton removeSessionBtn;
        [SerializeField] GameObject webrequestCheckingBlockerGo;
        [SerializeField] GameObject participantListItemPrefab;
        [SerializeField] GameObject participantListRoot;
        [SerializeField] RectTransform participantListViewportRectTransform;
        [SerializeField] RectTransform participantListContentRectTransform;
        [SerializeField] GameObject participantListTopMask;
        [SerializeField] GameObject participantListBottomMask;
        [SerializeField] GameObject errMsgBoard;
        [SerializeField] GameObject closeBtn;
        [SerializeField] GameObject closeBtnForMobile;
        [SerializeField] GameObject copySessionInfoBtn;
        [SerializeField] GameObject copySessionInfoIcon;
        [SerializeField] GameObject allowIconGo;
        [SerializeField] GameObject denyIconGo;
        [SerializeField] TextMeshProUGUI allowGuestBackToContainerText;
        [SerializeField] GameObject reminderRoot;
        [SerializeField] GameObject idCodeRoot;
        [SerializeField] GameObject warningRoot;

        [SerializeField] TextMeshProUGUI warningText;

        [SerializeField] TextMeshProUGUI joinSessionBtnText;

        private int participantCount = 0;
        /// <summary>
        /// Reminder choices in seconds: -1, 0, 900, 1800, 3600 and 7200. The map is built from
        /// these values, so each value must be distinct or Dictionary.Add throws. Index 0 is the
        /// fallback in SetReminderTime.
        /// </summary>
        long[] selections = new long[] { -1, 0, 60 * 15, 60 * 30, 60 * 60, 60 * 60 * 2 };
        /// <summary>
        /// Holds one localized label per entry in selections. It is filled by BuildTimeVsDescMap
        /// and cleared before each rebuild.
        /// </summary>
        Dictionary<long, string> reminderTimeVsDesc = new Dictionary<long, string>();
        /// <summary>
        /// Holds the last raw value passed to SetReminderTime, even one that is not a key in the
        /// map. OnPDSSettingsChangedEvent uses it to redraw the label after a language change.
        /// </summary>
        long reminderTime = 0;

        /// <summary>
        /// The map is filled here so that SetReminderTime has entries to read. On an empty map even
        /// the fallback lookup would throw KeyNotFoundException.
        /// </summary>
        void Awake()
        {
            BuildTimeVsDescMap();
        }

        private void Start()
        {
            // For these headset device types the copy button is hidden at start. A later
            // ShowCopyIdCode(true) can still show it again.
            if (VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Eyra ||
                VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise ||
                VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Sunrise15 ||
                VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Focus ||
                VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.Hubble ||
                VRSystem.instance.CurrentHeadSetDevice == VRHeadSetDevice.OculusQuest)
            {
                Debug.Log("[VfbDynamicSessionInfoUiView][Start] AIO, no need to show copy info button");
                copySessionInfoBtn?.gameObject.SetActive(false);
            }
        }

        void OnEnable()
        {
            // The subscription lasts only between OnEnable and OnDisable. A language change made
            // while the panel is disabled is not seen, and the labels keep their old text until
            // they are set again.
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        /// <summary>
        /// True hides join and edit, disables the copy button and its collider, and greys its icon;
        /// false restores all of them. Join visibility is shared with ShowJoinBtn, so whichever of
        /// the two runs last wins.
        /// </summary>
        public void SetExpired(bool isExpired)
        {
            Debug.Log("[VfbDynamicSessionInfoUiView][SetExpired] : " + isExpired.ToString());

            if (isExpired)
            {
                joinSessionBtn.gameObject.SetActive(false);
                editSessionBtn.gameObject.SetActive(false);
                copySessionInfoBtn.GetComponent<InteractButton>().SetBtnEnable(false);
                copySessionInfoBtn.GetComponent<InteractButton>().SetColliderEnable(false);
                copySessionInfoIcon.GetComponent<UnityEngine.UI.Image>().color = Color.gray;
            }
            else
            {
                joinSessionBtn.gameObject.SetActive(true);
                editSessionBtn.gameObject.SetActive(true);
                copySessionInfoBtn.GetComponent<InteractButton>().SetBtnEnable(true);
                copySessionInfoBtn.GetComponent<InteractButton>().SetColliderEnable(true);
                copySessionInfoIcon.GetComponent<UnityEngine.UI.Image>().color = Color.white;
            }
        }

        public void SetTopic(string inStr)
        {
            topicText.text = inStr;
        }

        public void SetTopicWithStrikethrough()
        {
            // Reads the text already shown, so it must follow SetTopic. It wraps that text in
            // TextMeshPro rich-text tags, and calling it twice nests the tags.
            string str = topicText.text;
            topicText.text = "<u>" + str + "</u>";
        }

        public void SetDescription(string inDesc)
        {
            descText.text = inDesc;

            // Hides the whole description block when the text is null or empty.
            descRoot.SetActive(!string.IsNullOrEmpty(descText.text));
        }

        public void SetVersionInfo(string inVersion)
        {
            string formattedStr = inVersion;
            // Null or empty input is shown as it is. Otherwise only the first run of digits is
            // kept: "v2.10" becomes "Ver. 2", and input without digits becomes "Ver. ".
            if (!string.IsNullOrEmpty(inVersion))
            {
                formattedStr = "Ver. " + Regex.Match(inVersion, @"\d+").Value;
            }
            versionInfoText.text = formattedStr;
        }

        public void SetStartTimeText(string inStr)
        {
            startTimeText.text = inStr;
        }

        public void SetEndTimeText(string inStr)
        {
            endTimeText.text = inStr;
        }

        /// <summary>
        /// The raw value is stored before lookup, so a value that is not in the map still survives
        /// a language change. For example, 600 is not a key, so the label for selections[0] (-1) is
        /// shown.
        /// </summary>
        public void SetReminderTime(long inTime)
        {
            reminderTime = inTime;
            if (reminderTimeVsDesc.ContainsKey(inTime))
            {
                reminderTimeText.text = reminderTimeVsDesc[inTime];
            }
            else
            {
                reminderTimeText.text = reminderTimeVsDesc[selections[0]];
            }
        }

        public void SetSessionId(string inStr)
        {
            sessionIdText.text = inStr;
        }

        public void SetSessionCode(string inStr)
        {
            sessionCodeText.text = inStr;
        }

        public void ShowSessionId(bool inShow)
        {
            sessionIdGo?.SetActive(inShow);
        }

        public void ShowSessionCode(bool inShow)
        {
            sessionCodeGo?.SetActive(inShow);
        }

        public void SetSpaceName(string inStr)
        {
            spaceNameText.text = inStr;
        }

        public void SetSpaceImg(string inCustomSceneName)
        {
            // The texture is set later, inside the callback. The scene name passed back to the
            // callback is not used.
            ManagerComponent<VRMeetingSceneImgManager>.Instance.GetPreviewImgByCustomSceneOrUgcId(inCustomSceneName, (Texture2D inTex, string inSceneName) =>
            {
                img.texture = inTex;
            });
        }

        public void ShowWarning(bool inShow)
        {
            if (null != warningRoot)
            {
                warningRoot.SetActive(inShow);
            }
        }

        public void ShowReminder(bool inShow)
        {
            if (null != reminderRoot)
            {
                reminderRoot.SetActive(inShow);
            }
        }

        public void ShowIdCode(bool inShow)
        {
            if (null != idCodeRoot)
            {
                idCodeRoot.SetActive(inShow);
            }
        }

        public void ShowCopyIdCode(bool inShow)
        {
            if (null != copySessionInfoBtn)
            {
                copySessionInfoBtn.SetActive(inShow);
            }
        }

        public void ShowJoinBtn(bool inShow)
        {
            if (null != joinSessionBtn)
            {
                joinSessionBtn.gameObject.SetActive(inShow);
            }
        }

        public void SetCopySessionInfoBtnEnable(bool inEnable)
        {
            if(null != copySessionInfoBtn)
            {
                copySessionInfoBtn.GetComponent<InteractButton>().SetBtnEnable(inEnable);
            }
        }

        public void SetJoinSessionBtnEnable(bool inEnable)
        {
            if(null != joinSessionBtn)
            {
                joinSessionBtn.SetBtnEnable(inEnable);
            }
            if (null != joinSessionBtnCollider)
            {
                joinSessionBtnCollider.SetActive(inEnable);
            }
        }

        public void ShowWebRequestCheckingBlocker(bool inShow)
        {
            // Only calls SetActive when the requested state differs from the current one.
            if (null != webrequestCheckingBlockerGo && inShow != webrequestCheckingBlockerGo.activeSelf)
            {
                webrequestCheckingBlockerGo.SetActive(inShow);
            }
        }

        public void SetParticipantsCount(int count)
        {
            // The count is stored even when there is no text field to show it.
            participantCount = count;
            if (participantText != null)
            {
                // The localized format must contain {0}; if the key yields nothing, the English
                // fallback is used. A count of 3 gives "Participants (3)".
                string strFormat = LanguageManager.Instance.GetTextValue("STRING_VFB_InviteMenu_SelectedParticipantsListTitle");
                if (string.IsNullOrEmpty(strFormat))
                {
                    strFormat = "Participants ({0})";
                }
                participantText.text = string.Format(strFormat, count);
            }
        }

        public GameObject CreateParticipantObject()
        {
            // Each call adds a new child under the list root. Filling in and destroying the item
            // are left to the caller.
            return GameObject.Instantiate(participantListItemPrefab, participantListRoot.transform);
        }

        public bool IsParticipantListOverViewport()
        {
            // When either rect is not assigned, the list is reported as overflowing so that
            // callers act as if it scrolls.
            if (participantListContentRectTransform == null || participantListViewportRectTransform == null)
            {
                return true;
            }

            return participantListContentRectTransform.rect.height > participantListViewportRectTransform.rect.height;
        }

        public void EnableParticipantListTopMask(bool enable)
        {
            if (participantListTopMask != null)
            {
                participantListTopMask.SetActive(enable);
            }
        }

        public void EnableParticipantListBottomMask(bool enable)
        {
            if (participantListBottomMask != null)
            {
                participantListBottomMask.SetActive(enable);
            }
        }

        public void CopySessionInfoToClipBoard()
        {
            // Builds the summary from the text currently shown in each field, so it reflects the
            // last setters called, including any rich-text tags added to the topic.
            GUIUtility.systemCopyBuffer = "Session : " + this.topicText.text + "\n" + "Start Time : " + this.startTimeText.text + "\n" + "End Time : " + this.endTimeText.text + "\n" + 
                "Sesion ID : " + this.sessionIdText.text + "\n" + "Sesion Code : " + this.sessionCodeText.text + "\n" + "Space name : " + this.spaceNameText.text;
        }

        public void ShowRemoveBtn(bool inShow)
        {
            if (null != removeSessionBtn)
            {
                removeSessionBtn.gameObject.SetActive(inShow);
            }
        }

        public void ShowEditBtn(bool inShow)
        {
            if (null != editSessionBtn)
            {
                editSessionBtn.gameObject.SetActive(inShow);
            }
        }

        public void ShowErrMsgBoard(bool inShow)
        {
            if (null != errMsgBoard)
            {
                errMsgBoard.gameObject.SetActive(inShow);
            }
        }

        public void ShowAllowOrDenyGuestBackToContainer(bool inAllow)
        {
            Debug.Log("[VfbDynamicSessionInfoUiView][ShowAllowOrDenyGuestBackToContainer] inAllow : " + inAllow.ToString());
            allowIconGo?.SetActive(inAllow);
            denyIconGo?.SetActive(!inAllow);
            if (inAllow)
            {
                // The icons use null-conditional access, but the label is always written, so the
                // text field must be assigned.
                allowGuestBackToContainerText.text = LanguageManager.Instance.GetTextValue("STRING_SessionUi_SessionInfo_Allow_Container_Access_Permission");
            }
            else
            {
                allowGuestBackToContainerText.text = LanguageManager.Instance.GetTextValue("STRING_SessionUi_SessionInfo_Deny_Container_Access_Permission");
            }
        }

        public void OnViewMoreBtnClick()
        {
            Debug.Log("[VfbDynamicSessionInfoUiView][OnViewMoreBtnClick][Enter]");
            // Word wrap with Overflow lets the full description grow vertically. View less
            // reverses this to a single line cut off with an ellipsis. The two buttons swap, so
            // only one is visible at a time.
            descText.enableWordWrapping = true;
            descText.overflowMode = TextOverflowModes.Overflow;
            viewMoreBtn.gameObject.SetActive(false);
            viewLessBtn.gameObject.SetActive(true);
            Debug.Log("[VfbDynamicSessionInfoUiView][OnViewMoreBtnClick][Leave]");
        }

        public void OnViewLessBtnClick()
        {
            Debug.Log("[VfbDynamicSessionInfoUiView][OnViewLessBtnClick][Enter]");
            descText.enableWordWrapping = false;
            descText.overflowMode = TextOverflowModes.Ellipsis;
            viewMoreBtn.gameObject.SetActive(true);
            viewLessBtn.gameObject.SetActive(false);
            Debug.Log("[VfbDynamicSessionInfoUiView][OnViewLessBtnClick][Leave]");
        }

        public void SetJoinSessionBtnText(string inTex)
        {
            if (null != joinSessionBtnText)
            {
                joinSessionBtnText.text = inTex;
            }
        }

        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            // Only the language setting is handled. The map must be rebuilt before
            // SetReminderTime, or the old-language label would be reapplied. The allow icon's
            // active state serves as the record of the last guest-access choice.
            if (inEvent.settingItemId == SettingsItemId.Language)
            {
                BuildTimeVsDescMap();
                SetReminderTime(this.reminderTime);
                ShowAllowOrDenyGuestBackToContainer(allowIconGo.activeSelf);
            }
        }

        private void BuildTimeVsDescMap()
        {
            Debug.Log("[VfbDynamicSessionInfoUiView][BuildTimeVsDescMap][Enter]");
            // Clearing first is required because Add throws on a key that already exists when the
            // map is rebuilt.
            reminderTimeVsDesc.Clear();
            for (int i = 0; i < selections.Length; i++)
            {
                // A negative value maps to the "none" label; the only one in selections is -1.
                if (selections[i] < 0)
                {
                    string none = LanguageManager.Instance.GetTextValue("STRING_Dynamic_Session_Reminder_Selection_None");
                    reminderTimeVsDesc.Add(selections[i], none);
                }
                else if (selections[i] == 0)
                {
                    string zeroMins = string.Format(LanguageManager.Instance.GetTextValue("STRING_Dynamic_Session_Reminder_Minutes"), "0");
                    reminderTimeVsDesc.Add(selections[i], zeroMins);
                }
                else if (selections[i] >= 60 * 60)
                {
                    // Integer division gives whole hours: 3600 gives 1 and uses the singular key,
                    // while 7200 gives 2 and uses the plural key. A value such as 5400 would be
                    // shown as 1 hour.
                    long hour = selections[i] / 60 / 60;
                    string formattedStr = "";
                    if (hour > 1)
                    {
                        formattedStr = string.Format(LanguageManager.Instance.GetTextValue("STRING_Dynamic_Session_Reminder_Hours"), hour.ToString());
                    }
                    else
                    {
                        formattedStr = string.Format(LanguageManager.Instance.GetTextValue("STRING_Dynamic_Session_Reminder_Hour"), hour.ToString());
                    }
                    reminderTimeVsDesc.Add(selections[i], formattedStr);
                }
                else
                {
                    // Values under one hour are shown as whole minutes: 900 gives 15 and 1800
                    // gives 30.
                    long mins = selections[i] / 60;
                    string formattedStr = string.Format(LanguageManager.Instance.GetTextValue("STRING_Dynamic_Session_Reminder_Minutes"), mins.ToString());
                    reminderTimeVsDesc.Add(selections[i], formattedStr);
                }
            }
            Debug.Log("[VfbDynamicSessionInfoUiView][BuildTimeVsDescMap][Leave]");
        }

    }
}
