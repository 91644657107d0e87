/*
 * Builds the reminder-time dropdown, which offers a fixed set of lead times in seconds and shows a
 * localized label for each. Awake fills a seconds-to-label map. GenerateListItems reads that map
 * to create one item per option, and the set and default methods read it to show the current
 * choice's label. The map, selectedSecs and the inherited item list are shared across these calls.
 * While the component is enabled, a language-change settings event rebuilds the map, closes any
 * open menu, recreates the items and relabels the current choice.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Altatro.VFB.UI
{
    public class VfbDropDownItemListControllerForReminder : VfbDropDownItemListController
    {
        [SerializeField]
        private GameObject dropdownMenuGo;

        /// <summary>
        /// 900 seconds, or 15 minutes. SetSelectedTime falls back to this value, and SetDefaultTime
        /// restores it.
        /// </summary>
        readonly private long defaultSelectedSecs = 15 * 60;
        private long selectedSecs = 15 * 60;

        /// <summary>
        /// Options are in seconds. A negative entry is the "none" option, 0 is zero minutes, and
        /// every other entry becomes a minute or hour label. Entries must be distinct, because
        /// Dictionary.Add throws on a repeated key when the map is built.
        /// </summary>
        private long[] selections = new long[] { -1, 0, 15 * 60, 30 * 60, 60 * 60, 120 * 60 };

        /// <summary>
        /// The keys are exactly the values in selections. SetSelectedTime uses this map both to
        /// check that a value is valid and to find its label.
        /// </summary>
        private Dictionary<long, string> reminderTimeVsDesc = new Dictionary<long, string>();

        public long SelectedSecs
        {
            get
            {
                return selectedSecs;
            }
        }

        /// <summary>
        /// The map is built here so it is filled before any label lookup by SetSelectedTime or
        /// GenerateListItems.
        /// </summary>
        private void Awake()
        {
            BuildTimeVsDescMap();
        }

        /// <summary>
        /// The handler is registered only while the component is enabled. OnDisable removes it, so
        /// a disabled dropdown does not react to language changes.
        /// </summary>
        private void OnEnable()
        {
            CommonComponent.EventBus.StartListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        private void OnDisable()
        {
            CommonComponent.EventBus.StopListeningEvent<VRMeeting.Events.PDS.PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        public override void GenerateListItems()
        {
            Debug.Log("[VfbDropDownItemListControllerForReminder][GenerateListItems][Enter] selections count : " + selections.Length.ToString());
            for (int i = 0; i < selections.Length; i++)
            {
                // Each option clones the inherited template under the item root. The local
                // transform is then reset so the clone sits at the root's origin with no leftover
                // offset, rotation or scale.
                GameObject tempGo = GameObject.Instantiate(dropDownItemTemplete.gameObject, dropDownItemsRoot.transform);
                if (null != tempGo)
                {
                    tempGo.transform.localPosition = Vector3.zero;
                    tempGo.transform.localRotation = Quaternion.identity;
                    tempGo.transform.localScale = Vector3.one;

                    VfbDropDownItemView tempDropDownItemView = tempGo.GetComponent<VfbDropDownItemView>();
                    if (null != tempDropDownItemView)
                    {
                        // Each item carries both the seconds and the label. An option with no map
                        // entry gets its seconds but no label or text.
                        VfbDynamicSessionReminderTimeAndStrData tempData = new VfbDynamicSessionReminderTimeAndStrData();
                        tempData.time = selections[i];
                        if (reminderTimeVsDesc.ContainsKey(selections[i]))
                        {
                            tempData.desc = reminderTimeVsDesc[selections[i]];
                            tempDropDownItemView.SetText(reminderTimeVsDesc[selections[i]]);
                        }
                        tempDropDownItemView.SetData(tempData);

                        tempGo.gameObject.SetActive(true);
                        dropDownListItems.Add(tempDropDownItemView);
                    }
                }
            }
            Debug.Log("[VfbDropDownItemListControllerForReminder][GenerateListItems][Leave] selections count : " + selections.Length.ToString());
        }

        public void SetSelectedTime(long inTime)
        {
            Debug.Log("[VfbDropDownItemListControllerForReminder][SetSelectedTime] inTime : " + inTime.ToString());
            selectedSecs = inTime;
            // A value that is not an option falls back to the default. For example, 2700 (45
            // minutes) is not in selections, so an error is logged and the 15-minute label is
            // shown.
            if (!reminderTimeVsDesc.ContainsKey(selectedSecs))
            {
                Debug.LogError("[VfbDropDownItemListControllerForReminder][SetSelectedTime] input time is invalid, use default");
                selectedSecs = defaultSelectedSecs;
            }

            // This lookup needs the map to be filled already, which Awake's build provides.
            string tempStr = reminderTimeVsDesc[selectedSecs];
            SetText(tempStr);
        }

        public void SetDefaultTime()
        {
            Debug.Log("[VfbDropDownItemListControllerForReminder][SetDefaultTime]");
            // The map is rebuilt first so the default label uses the language that is currently
            // loaded.
            BuildTimeVsDescMap();
            selectedSecs = defaultSelectedSecs;
            string tempStr = reminderTimeVsDesc[selectedSecs];
            SetText(tempStr);
        }

        private void BuildTimeVsDescMap()
        {
            Debug.Log("[VfbDropDownItemListControllerForReminder][BuildTimeVsDescMap][Enter]");
            reminderTimeVsDesc.Clear();
            for (int i = 0; i < selections.Length; i++)
            {
                // Traces through the branches: -1 gives the "none" text, 0 gives the minutes text
                // with "0", 3600 gives 1 and the singular hour text, 7200 gives 2 and the plural
                // text, and 900 gives 15 with the minutes text.
                if (selections[i] < 0)
                {
                    string tempReminderStr_None = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Dynamic_Session_Reminder_Selection_None");
                    reminderTimeVsDesc.Add(selections[i], tempReminderStr_None);
                }
                else if (selections[i] == 0)
                {
                    string tempReminderStr = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Dynamic_Session_Reminder_Minutes"), "0");
                    reminderTimeVsDesc.Add(selections[i], tempReminderStr);
                }
                else if (selections[i] >= 3600)
                {
                    // Integer division keeps only whole hours, so a value of 5400 would be labeled
                    // as 1 hour.
                    long tempHours = selections[i] / 3600;
                    string tempReminderStr = "";
                    if (tempHours > 1)
                    {
                        tempReminderStr = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Dynamic_Session_Reminder_Hours"), tempHours.ToString());
                    }
                    else
                    {
                        tempReminderStr = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Dynamic_Session_Reminder_Hour"), tempHours.ToString());
                    }
                    reminderTimeVsDesc.Add(selections[i], tempReminderStr);
                }
                else
                {
                    long tempMinutes = selections[i] / 60;
                    string tempReminderStr = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Dynamic_Session_Reminder_Minutes"), tempMinutes.ToString());
                    reminderTimeVsDesc.Add(selections[i], tempReminderStr);
                }
            }
            Debug.Log("[VfbDropDownItemListControllerForReminder][BuildTimeVsDescMap][Leave]");
        }

        private void OnPDSSettingsChangedEvent(VRMeeting.Events.PDS.PDSSettingsChangedEvent inEvent)
        {
            Debug.Log("[VfbDropDownItemListControllerForReminder][OnPDSSettingsChangedEvent][Enter]");
            // Only language changes are handled, because the labels are the only localized state
            // here.
            if (SettingsItemId.Language == inEvent.settingItemId)
            {
                // The map must be rebuilt before GenerateListItems, because the new items take
                // their text from it.
                BuildTimeVsDescMap();
                if (IsDropDownMenuShowing())
                {
                    HideDropDownMenu();
                }
                ClearDropDownList();
                // The items are recreated so their texts use the new language. selectedSecs is not
                // changed, so the label set next names the same option in the new language.
                GenerateListItems();

                //select text on end of OnPDSSettingsChangedEvent 
                string tempStr = reminderTimeVsDesc[selectedSecs];
                SetText(tempStr);
            }
            Debug.Log("[VfbDropDownItemListControllerForReminder][OnPDSSettingsChangedEvent][Leave]");
        }

        public bool IsDropDownMenuShowing()
        {
            // The menu counts as open when its own active flag is set, whatever the state of its
            // parents.
            return dropdownMenuGo.activeSelf;
        }

        public void HideDropDownMenu()
        {
            dropdownMenuGo.SetActive(false);
        }
    }
}
