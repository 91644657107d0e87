/*
 * Drives an agenda panel for one space, opened through either of two Open overloads that each
 * store a bulletin controller. Every accessor in the property region reads portals, index, token,
 * room id, version name and space type from the public-space controller first, and otherwise from
 * the other controller's view model. SetupView resets the view and then asks the business manager,
 * asynchronously, whether the room is locked and whether the user may create sessions. For dynamic
 * spaces it also requests today's sessions and builds one sorted agenda row per session. The
 * buttons page between portal versions, list space owners, open the create-session UI, or enter
 * the space after a validation check and an optional confirmation remembered under a
 * don't-show-again key. While the panel is enabled, language changes arriving through EventBus
 * re-apply the localized labels.
 */
#region

using CommonComponent;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Dialog;
using VRMeeting.Events.PDS;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Notification;
using VRMeeting.TimeUtils;
using VRMeeting.UI;
using VRMeeting.Altatro;
using VRMeeting.Altatro.Bulletin;
using VRMeeting.Altatro.Calendar;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.Altatro.Events;
using VRMeeting.Altatro.Portal;
using VRMeeting.Altatro.PublicSpaceBulletin;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Altatro.VFB.UI;

#endregion
namespace VRMeeting.Altatro.Bulletin
{
    /// <summary>
    /// OnClickCloseBtn destroys the GameObject this component sits on, so all of the state below
    /// ends with the panel.
    /// </summary>
    public class AltatroBulletinAgendaController : MonoBehaviour
    {
        #region private param

        /// <summary>
        /// Template row cloned once per dynamic session. Clones are placed under the template's
        /// parent, and the template itself is never activated by this class.
        /// </summary>
        [SerializeField] private GameObject agendaItem;
        /// <summary>
        /// Rows cloned from agendaItem for the current listing. InitView and SetupView destroy and
        /// clear them before a new listing is built, so a refresh does not stack rows.
        /// </summary>
        private List<GameObject> listMeetingItem = new List<GameObject>();

        /// <summary>
        /// When the dynamic-space validation reports the user as not valid, its
        /// AltatroCalendarInputJoinSessionController component is opened with the current portal.
        /// </summary>
        [SerializeField] private GameObject joinSessionInputDialog;
        /// <summary>
        /// Confirmation dialog shown before entering. OpenCheckingEnterSpaceDialogue fills its
        /// labels, and UpdateLocalization refreshes them only while the dialog is active.
        /// </summary>
        [SerializeField] private GameObject askSessionEnterDialog;
        
        /// <summary>
        /// Opened and closed by OnClickOwnerBtn. Its rows are clones of ownerItem.
        /// </summary>
        [SerializeField] private GameObject ownersDialog;
        [SerializeField] private GameObject ownerItem;
        /// <summary>
        /// Owner rows that are currently shown. Its Count is the number in brackets after the
        /// owners title, so UpdateOwners destroys the rows and clears the list together.
        /// </summary>
        private List<GameObject> listOwnerItem = new List<GameObject>();

        /// <summary>
        /// InitView disables it, and only an unlocked result from the lock check enables it again.
        /// </summary>
        [SerializeField] private InteractButton enterBtn;
        [SerializeField] private GameObject preBtn;
        [SerializeField] private GameObject nextBtn;
        [SerializeField] private GameObject createSessionBtn;
        [SerializeField] private GameObject bottomPage;
        [SerializeField] private GameObject itemPage;
        /// <summary>
        /// One page dot per portal version, indexed by portal index in SetPageIndex. InitView keeps
        /// the first two entries and adds one clone of itemPage for each portal beyond two.
        /// </summary>
        [SerializeField] private List<GameObject> listPageIcon = new List<GameObject>();
        /// <summary>
        /// InitView shows exactly one of the two close buttons, chosen by the UI platform.
        /// </summary>
        [SerializeField] private GameObject closeBtnVR;
        [SerializeField] private GameObject closeBtnMobile;
        
        [SerializeField] private TextMeshProUGUI roomName;
        [SerializeField] private TextMeshProUGUI roomType;
        [SerializeField] private TextMeshProUGUI roomVersion;
        [SerializeField] private TextMeshProUGUI titleDate;
        [SerializeField] private TextMeshProUGUI titleToday;
        [SerializeField] private TextMeshProUGUI titleEmpty;
        [SerializeField] private TextMeshProUGUI btnOwnerText;
        [SerializeField] private TextMeshProUGUI btnEnterText;
        [SerializeField] private TextMeshProUGUI ownerTitleText;

        [SerializeField] private TextMeshProUGUI titleCheckingEnterSpaceDialogue;
        [SerializeField] private TextMeshProUGUI contentCheckingEnterSpaceDialogue;
        [SerializeField] private TextMeshProUGUI checkingEnterSpaceDialogue;
        [SerializeField] private TextMeshProUGUI cancelEnterSpaceDialogue;
        [SerializeField] private TextMeshProUGUI confirmEnterSpaceDialogue;
        
        /// <summary>
        /// Set by the first InitView call. Later SetupView calls, including refreshes, skip
        /// InitView's body entirely.
        /// </summary>
        private bool bInit;
        /// <summary>
        /// Last answer from the lock check, false until the first answer arrives.
        /// UpdateLocalization reads it to pick the enter-button text and the persistent status
        /// text.
        /// </summary>
        private bool isRoomLocked;
        /// <summary>
        /// True while a dynamic-space validation started by OnClickEnterBtn is pending, so repeated
        /// clicks do not send a second request. Both callbacks clear it.
        /// </summary>
        private bool isCheckingEnterSpace;
        /// <summary>
        /// Checkbox state of the confirmation dialog. It is saved only when the user confirms, and
        /// cancelling resets it.
        /// </summary>
        private bool isDontShowAgain;
        /// <summary>
        /// Set by Open(AltatroBulletinController). It is consulted only when
        /// publicSpaceBulletinController is null.
        /// </summary>
        private AltatroBulletinController bulletinController;
        /// <summary>
        /// True while today's dynamic sessions are being requested, and OnClickRefresh ignores
        /// clicks while it is set. SetupView clears it, so for non-dynamic spaces the guard is
        /// released as soon as setup ends.
        /// </summary>
        private bool isRefreshing;
        /// <summary>
        /// Set by Open(ViversePublicSpaceBulletinController). When it is non-null it takes priority
        /// in every accessor below.
        /// </summary>
        private ViversePublicSpaceBulletinController publicSpaceBulletinController;
        #endregion
        #region property

        /// <summary>
        /// Portal list of whichever controller opened the panel. It is null when neither
        /// controller, nor the old controller's viewModel, is available.
        /// </summary>
        private List<AltatroSuperAppPortalModel> portals
        {
            get
            {
                if (publicSpaceBulletinController != null)
                {
                    return publicSpaceBulletinController.Portals;
                }

                if (bulletinController != null && bulletinController.viewModel != null)
                {
                    return bulletinController.viewModel.portals;
                }

                return null;
            }
        }
        /// <summary>
        /// Index of the shown portal version, which belongs to the controller. ShowNext and
        /// ShowPrev on that controller change it, and this class only reads it. Falls back to 0.
        /// </summary>
        private int nowIndex
        {
            get
            {
                if (publicSpaceBulletinController != null)
                {
                    return publicSpaceBulletinController.NowPortalIndex;
                }

                if (bulletinController != null && bulletinController.viewModel != null)
                {
                    return bulletinController.viewModel.index;
                }

                return 0;
            }
        }
        /// <summary>
        /// Portal at nowIndex in the same list that portals returns, or null when no controller is
        /// set.
        /// </summary>
        private AltatroSuperAppPortalModel nowPortal
        {
            get
            {
                if (publicSpaceBulletinController != null)
                {
                    return publicSpaceBulletinController.Portals[nowIndex];
                }

                if (bulletinController != null && bulletinController.viewModel != null)
                {
                    return bulletinController.viewModel.portals[nowIndex];
                }
                
                return null;
            }
        }
        /// <summary>
        /// For the public-space controller the token comes from its GetRoomToken call, otherwise
        /// from the portal at nowIndex, and it is an empty string when neither applies. It keys the
        /// lock check, validation, persistent owner lookup, session fetch and org meeting lookup.
        /// </summary>
        private string currentRoomToken
        {
            get
            {
                if (publicSpaceBulletinController != null)
                {
                    return publicSpaceBulletinController.GetRoomToken();
                }

                if (bulletinController != null && bulletinController.viewModel != null && bulletinController.viewModel.portals != null)
                {
                    return bulletinController.viewModel.portals[nowIndex].RoomToken;
                }

                return "";
            }
        }        
        /// <summary>
        /// RoomId of the portal at nowIndex, used only to fill the create-session model.
        /// </summary>
        private string currentRoomId
        {
            get
            {
                if (publicSpaceBulletinController != null && publicSpaceBulletinController.Portals != null)
                {
                    return publicSpaceBulletinController.Portals[nowIndex].RoomId;
                }

                if (bulletinController != null && bulletinController.viewModel != null)
                {
                    return bulletinController.viewModel.portals[nowIndex].RoomId;
                }

                return "";
            }
        }
        /// <summary>
        /// Text shown in roomVersion. It is read again after each page change, so it follows the
        /// selected version.
        /// </summary>
        private string currentVersionName
        {
            get
            {
                if (publicSpaceBulletinController != null)
                {
                    return publicSpaceBulletinController.GetBulletinVersionName();
                }

                if (bulletinController != null && bulletinController.viewModel != null)
                {
                    return bulletinController.viewModel.GetFirstBulletinVersionName();
                }

                return "";
            }
        }

        /// <summary>
        /// Dynamic and persistent are asked separately, and every caller tests dynamic first. A
        /// space reporting both is therefore treated as dynamic, and one reporting neither falls to
        /// the unknown-type branches.
        /// </summary>
        private bool IsDynamicMeetingType()
        {
            if (publicSpaceBulletinController != null)
            {
                return publicSpaceBulletinController.IsDynamicRoom();
            }

            if (bulletinController != null)
            {
                return bulletinController.IsDynamicMeetingType();
            }
            
            return false;
        }
        private bool IsPersistentMeetingType()
        {
            if (publicSpaceBulletinController != null)
            {
                return publicSpaceBulletinController.IsPersistentRoom();
            }

            if (bulletinController != null)
            {
                return bulletinController.IsPersistentMeetingType();
            }
            
            return false;
        }
        /// <summary>
        /// Used for the room name label, as the format argument of the confirmation dialog title
        /// and content, and as the name of a new session.
        /// </summary>
        private string GetSpaceName()
        {
            if (publicSpaceBulletinController != null)
            {
                return publicSpaceBulletinController.GetSpaceName();
            }

            if (bulletinController != null)
            {
                return bulletinController.GetSpaceName();
            }

            return "";
        }
        
        #endregion
        /// <summary>
        /// OnEnable and OnDisable pair the listener, so language changes are handled only while the
        /// panel is enabled. The handler is detached before OnClickCloseBtn's Destroy completes.
        /// </summary>
        private void OnEnable()
        {
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnPDSSettingsChangedEvent);
        }

        /// <summary>
        /// Only a change of the Language setting triggers relabeling. Other PDS settings changes
        /// are logged and ignored.
        /// </summary>
        private void OnPDSSettingsChangedEvent(PDSSettingsChangedEvent inEvent)
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnPDSSettingsChangedEvent]");
            if (inEvent != null && inEvent.settingItemId == SettingsItemId.Language)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnPDSSettingsChangedEvent]: UpdateLocalization");
                UpdateLocalization();
            }
        }

        /// <summary>
        /// Re-reads the localized strings for the current language. The status texts depend on
        /// isRoomLocked and on the space type at call time, and roomType is left untouched for an
        /// unknown type.
        /// </summary>
        private void UpdateLocalization()
        {
            titleToday.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Today"); 
            btnOwnerText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_SpaceOwners");
            if (isRoomLocked)
            {
                btnEnterText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomLocked");
            }
            else
            {
                btnEnterText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_Enterspace");
            }

            roomVersion.text = currentVersionName;
            
            if (IsDynamicMeetingType())
            {
                roomType.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_GridView_RoomType_Dynamic");
                // For dynamic spaces the empty-state text is replaced only when it already shows
                // something. A listing that has sessions has it cleared to "", so it stays blank
                // instead of gaining a no-sessions message.
                if (titleEmpty.text != "")
                {
                    titleEmpty.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_NoSessions");
                }
            }
            else if (IsPersistentMeetingType())
            {
                roomType.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_GridView_RoomType_Persistent");
                if (isRoomLocked)
                {
                    titleEmpty.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomLocked");
                }
                else
                {
                    titleEmpty.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_Available");
                }
            }

            // Dialog labels are rewritten only while the dialog is open.
            // OpenCheckingEnterSpaceDialogue fills them again each time it opens.
            if (askSessionEnterDialog.activeSelf)
            {
                checkingEnterSpaceDialogue.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_DontShow"); 
                cancelEnterSpaceDialogue.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_CancelButton"); 
                confirmEnterSpaceDialogue.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_EnterButton"); 
                titleCheckingEnterSpaceDialogue.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_Title"), GetSpaceName()); 
                contentCheckingEnterSpaceDialogue.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_Content"), GetSpaceName()); 
            }
            
            // The count reflects owner rows already built. For example, three owner rows give the
            // owners title followed by "(3)".
            ownerTitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_SpaceOwners") + "(" + listOwnerItem.Count + ")";

        }
        #region private function

        /// <summary>
        /// Puts the panel into its starting state. Enter is disabled with the locked text until
        /// CheckRoomLocked answers, create stays hidden until validation answers, paging is hidden,
        /// dialogs are closed and the date reads as yyyy/MM/dd of the local clock. Because of bInit
        /// this runs once per component.
        /// </summary>
        private void InitView()
        {
            if (bInit)
            {
                return;
            }

            Debug.Log("[AltatroBulletinAgendaController]:[InitView]");
            bInit = true;
            titleToday.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_LobbyUI_MeetingList_Today");
            titleEmpty.text = "";
            btnOwnerText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_SpaceOwners");
            btnEnterText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomLocked");
            enterBtn.SetBtnEnable(false);
            createSessionBtn.SetActive(false);
            roomVersion.text = currentVersionName;
            titleDate.text = DateTime.Now.ToString("yyyy/MM/dd");
            preBtn.SetActive(false);
            nextBtn.SetActive(false);
            bottomPage.SetActive(false);
            joinSessionInputDialog.SetActive(false);
            askSessionEnterDialog.SetActive(false);
            // Destroys any rows left from an earlier listing before the list is emptied.
            for (int i = 0; i < listMeetingItem.Count; i++)
            {
                Destroy(listMeetingItem[i]);
            }
            listMeetingItem.Clear();

            // The mobile-phone UI gets the mobile close button, and every other platform gets the
            // VR one.
            if (VRMeeting2DMenuManager.UiPlatform == ViewerModeUiPlatform.MobilePhone)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[InitView]: Enable mobile close button");
                closeBtnMobile.SetActive(true);
                closeBtnVR.SetActive(false);
            }
            else
            {
                Debug.Log("[AltatroBulletinAgendaController]:[InitView]: Enable VR close button");
                closeBtnMobile.SetActive(false);
                closeBtnVR.SetActive(true);
            }
            preBtn.SetActive(false);
            nextBtn.SetActive(false);
            bottomPage.SetActive(false);

            //clear listPageIcon
            for (int j = 2; j < listPageIcon.Count; j++)
            {
                // Entries from index 2 on are destroyed, and the first two are kept as the base
                // page dots.
                Destroy(listPageIcon[j]);
            }
            // Removes list entries that compare equal to null. j steps back after RemoveAt so that
            // the element shifted into slot j is still checked.
            for (int j = 0; j < listPageIcon.Count; j++)
            {
                if (listPageIcon[j] == null)
                {
                    listPageIcon.RemoveAt(j);
                    j--;
                }
            }
            // With one portal no paging controls are shown. With four portals, two kept dots plus
            // 4 - 2 = 2 clones give four dots, one per portal index, which SetPageIndex relies on
            // when it indexes by nowIndex.
            if (portals.Count > 1)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[InitView]: Have multiple versions: " + portals.Count);
                preBtn.SetActive(true);
                nextBtn.SetActive(true);
                bottomPage.SetActive(true);
                var minusTwo = portals.Count - 2;
                for (int i = 0; i < minusTwo; i++)
                {
                    // Each clone goes under the same parent as itemPage and gets the same local
                    // transform values as the other clones built here.
                    GameObject clone = Instantiate(itemPage);
                    clone.transform.SetParent(itemPage.transform.parent);
                    clone.transform.localScale = new Vector3(1, 1, 1);
                    clone.transform.localPosition = new Vector3(1, 1, -1);
                    clone.transform.localRotation = Quaternion.identity;
                    listPageIcon.Add(clone);
                }
                // Highlights the dot of the current version and sets the arrow visibility for it.
                SetPageIndex();
            }
        }
        /// <summary>
        /// The answer arrives asynchronously in CheckMeetingRoomLockedSuccess. On error only a log
        /// is written, and the enter button keeps its previous state, which is disabled after the
        /// first InitView.
        /// </summary>
        private void CheckRoomLocked()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[CheckRoomLocked]");
            ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckMeetingRoomLocked(currentRoomToken,
                CheckMeetingRoomLockedSuccess, CheckMeetingRoomLockedError);
        }

        private void CheckMeetingRoomLockedError(string msg)
        {
            Debug.LogError("[AltatroBulletinAgendaController]:[CheckMeetingRoomLockedError]: " + msg);
        }

        /// <summary>
        /// Stores the result for later relabeling and sets the enter button and its label. For
        /// persistent spaces the empty-state text doubles as a locked or available status, while
        /// dynamic spaces keep their session message.
        /// </summary>
        private void CheckMeetingRoomLockedSuccess(bool bLock)
        {
            Debug.Log("[AltatroBulletinAgendaController]:[CheckMeetingRoomLockedSuccess]: is Lock: " + bLock);
            isRoomLocked = bLock;
            if (bLock)
            {
                btnEnterText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomLocked");
                enterBtn.SetBtnEnable(false);
                if (IsPersistentMeetingType())
                {
                    titleEmpty.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_RoomInfoPanel_RoomLocked");
                }
            }
            else
            {
                btnEnterText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_Enterspace");
                enterBtn.SetBtnEnable(true);
                if (IsPersistentMeetingType())
                {
                    titleEmpty.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_Available");
                }
            }
        }

        /// <summary>
        /// The create-session button is shown only for a dynamic space whose validation call
        /// returns true. Persistent spaces, unknown types and validation errors all hide it.
        /// </summary>
        private void CheckUserVaildForCreatingSession()
        {
            if (IsDynamicMeetingType())
            {
                Debug.Log("[AltatroBulletinAgendaController]:[CheckUserVaildForRoom]: Dynamic space");
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckUserValidationOfCurrentDynamicSpace(currentRoomToken, (bVaild) =>
                {
                    Debug.Log("[AltatroBulletinAgendaController]:[OnCheckValidationSuccess]: bVaild: " + bVaild);
                    createSessionBtn.SetActive(bVaild);
                }, (msg) =>
                {
                    Debug.Log("[AltatroBulletinAgendaController]:[OnCheckValidationError]: error: " + msg);
                    createSessionBtn.SetActive(false);
                });
            }
            else if (IsPersistentMeetingType())
            {
                Debug.Log("[AltatroBulletinAgendaController]:[CheckUserVaildForRoom]: Persistent space");
                createSessionBtn.SetActive(false);
            }
            else
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[CheckUserVaildForRoom]: unknow space");
                createSessionBtn.SetActive(false);
            }
        }

        /// <summary>
        /// Requests the sessions of today in local time, from 00:00:00 to 23:59:59 of
        /// DateTime.Now's date, with both converted by TimeUtility.DateTimeToTimestamp. For
        /// example, a request at 14:20 still covers the whole day from midnight.
        /// </summary>
        private void RetrieveDynamicSession(string roomToken)
        {
            if (!string.IsNullOrEmpty(roomToken))
            {
                Debug.Log("[AltatroBulletinAgendaController]:[RetrieveDynamicSession]");
                // Stays true until one of the two callbacks runs.
                isRefreshing = true;
                var model = new RetrieveDynamicSessionTimePreiodInputModel();

                DateTime startDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 0, 0, 0);
                DateTime endDateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day, 23, 59, 59);

                model.startTimestamp = TimeUtility.DateTimeToTimestamp(startDateTime);
                model.endTimestamp = TimeUtility.DateTimeToTimestamp(endDateTime);
                model.token = roomToken;
                
                var obj = new VrMeetingWebServiceHelperForVfbDynamicSession();
                obj.RetrieveDynamicSessionTimePeriodRequest(model, OnRetrieveDynamicSessionSuccess, OnRetrieveDynamicSessionFail);
            }
            else
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[RetrieveDynamicSession]: roomToken is null or empty");
                // An empty token goes straight to the failure handler, so isRefreshing is still
                // reset.
                OnRetrieveDynamicSessionFail("meetingData is null");
            }
        }

        private void OnRetrieveDynamicSessionFail(string msg)
        {
            Debug.LogError("[AltatroBulletinAgendaController]:[OnRetrieveDynamicSessionFail]: " + msg);
            isRefreshing = false;
        }
        /// <summary>
        /// Parses the JSON text into DynamicSessionDataArray. An empty message or an empty sessions
        /// array shows the no-sessions text, and otherwise one row is built per session.
        /// </summary>
        private void OnRetrieveDynamicSessionSuccess(string msg)
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnRetrieveDynamicSessionSuccess]: " + msg);

            if (!string.IsNullOrEmpty(msg))
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnRetrieveDynamicSessionSuccess]: DynamicSessionDataArray");
                DynamicSessionDataArray data = JsonUtility.FromJson<DynamicSessionDataArray>(msg);
                if (data.sessions.Length == 0)
                {
                    Debug.Log("[AltatroBulletinAgendaController]:[OnRetrieveDynamicSessionSuccess]: sessions.Length == 0");
                    titleEmpty.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_NoSessions");
                    isRefreshing = false;
                    return;
                }
                else
                {
                    // Clearing the empty-state text here is what keeps UpdateLocalization from
                    // writing a no-sessions message over a filled list.
                    titleEmpty.text = "";
                    roomVersion.text = currentVersionName;
                }

                foreach (var data1 in data.sessions)
                {
                    GameObject clone = Instantiate(agendaItem);
                    // Each clone gets a CalendarItemData component holding its session, and SetUi
                    // receives that component below.
                    clone.AddComponent<CalendarItemData>();
                    clone.GetComponent<CalendarItemData>().dynamicSessionData = data1;
                    listMeetingItem.Add(clone);
                }
                
                // Sorting happens before any row is reparented. SetParent adds each row as the
                // last child of the template's parent, so the on-screen order follows the sorted
                // order.
                listMeetingItem.Sort(new CompareByStartingTime());
                for (var i = 0; i < listMeetingItem.Count; i++)
                {
                    listMeetingItem[i].transform.SetParent(agendaItem.transform.parent);
                    listMeetingItem[i].transform.localScale = new Vector3(1, 1, 1);
                    listMeetingItem[i].transform.localPosition = new Vector3(1, 1, -1);
                    listMeetingItem[i].transform.localRotation = Quaternion.identity;
                    CalendarItemData itemData = listMeetingItem[i].GetComponent<CalendarItemData>();
                    // SetUi gets this controller and the row's data, and only afterwards is the
                    // row activated.
                    listMeetingItem[i].GetComponent<AltatroBulletinAgendaItemView>().SetUi(this, itemData);

                    GameObject clone = listMeetingItem[i];
                    clone.SetActive(true);
                }

                isRefreshing = false;
            }
            else
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[OnRetrieveDynamicSessionSuccess]: msg is null or empty");
                titleEmpty.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_NoSessions");
                isRefreshing = false;
            }
        }

        #endregion
        #region view life cycle

        /// <summary>
        /// Entry point for the public-space bulletin. A null argument clears the field and only
        /// logs. Because the accessors prefer this controller, it wins over any bulletinController
        /// stored by an earlier Open.
        /// </summary>
        public void Open(ViversePublicSpaceBulletinController controller)
        {
            Debug.Log("[AltatroBulletinAgendaController]:[Open]: open by public space bulletin");
            
            publicSpaceBulletinController = controller;
            if (publicSpaceBulletinController == null)
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[Open]: publicSpaceBulletinController == null");
                return;
            }
            
            SetupView();
        }
        /// <summary>
        /// Entry point for the older bulletin controller. The accessors use it only when
        /// publicSpaceBulletinController is null.
        /// </summary>
        public void Open(AltatroBulletinController controller)
        {
            Debug.Log("[AltatroBulletinAgendaController]:[Open]: open by old bulletin");

            bulletinController = controller;
            if (bulletinController == null)
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[Open]: bulletinController == null");
                return;
            }
            
            SetupView();
        }

        /// <summary>
        /// Order: InitView (first time only), then the asynchronous lock and create-permission
        /// checks, then the room name, then the row clearing and, for dynamic spaces, the session
        /// fetch. The visibility event is raised last.
        /// </summary>
        private void SetupView()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[SetupView]");

            isRefreshing = false;
            InitView();
            CheckRoomLocked();
            CheckUserVaildForCreatingSession();
            
            roomName.text = GetSpaceName();
            Debug.Log("[AltatroBulletinAgendaController]:[SetupView]: Room name: " + roomName.text);
            // Rows are cleared here as well because InitView clears them only on its first run,
            // and refreshes rely on this.
            for (int i = 0; i < listMeetingItem.Count; i++)
            {
                Destroy(listMeetingItem[i]);
            }
            listMeetingItem.Clear();
            // Dynamic spaces fetch sessions only when the portal list is non-empty. Persistent
            // spaces build no rows and show only the status text set by the lock check.
            if (IsDynamicMeetingType())
            {
                Debug.Log("[AltatroBulletinAgendaController]:[SetupView]: Dynamic Meeting Type");
                roomType.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_GridView_RoomType_Dynamic");
                if (portals != null)
                {
                    if (portals.Count > 0)
                    {
                        Debug.Log("[AltatroBulletinAgendaController]:[SetupView]: Retrieve Dynamic Session");
                        RetrieveDynamicSession(currentRoomToken);
                    }
                    else
                    {
                        Debug.LogError("[AltatroBulletinAgendaController]:[SetupView]: portals.Count <= 0");
                    }
                }
                else
                {
                    Debug.LogError("[AltatroBulletinAgendaController]:[SetupView]: There is no portal data");
                }
            }
            else if (IsPersistentMeetingType())
            {
                Debug.Log("[AltatroBulletinAgendaController]:[SetupView]: Persistent Meeting Type");
                roomType.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_GridView_RoomType_Persistent");
            }
            else
            {
                Debug.Log("[AltatroBulletinAgendaController]:[SetupView]: UnknowType");
                roomType.text = "";
            }

            Debug.Log("[AltatroBulletinAgendaController]:[SetupView]: VfbBulletinAgendaUiVisibleEvent");
            // Announces the panel as visible together with its GameObject. OnClickCloseBtn sends
            // the matching false event.
            EventBus.TriggerEvent(new VfbBulletinAgendaUiVisibleEvent(gameObject, true));
        }

        /// <summary>
        /// Also called after a create-session request and after entering a space. The false
        /// visibility event is raised before the GameObject is destroyed.
        /// </summary>
        public void OnClickCloseBtn()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCloseBtn]");
            EventBus.TriggerEvent(new VfbBulletinAgendaUiVisibleEvent(gameObject, false));
            Destroy(gameObject);
        }

        /// <summary>
        /// Builds a create-session model from the org meeting data for the current room token and
        /// hands it to the create-session UI through VfbShowCreateSessionUiEvent, then closes this
        /// panel. Missing org data aborts with only a log.
        /// </summary>
        public void OnClickCreateSession()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCreateSession]");
            var orgMeetingData = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingData(currentRoomToken);
            if (orgMeetingData == null)
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[OnClickCreateSession]: can not get room data");
                return;
            }
            var uiModel = new VfbDynamicSessionUiModel();
            uiModel.SelectedOrgMeetingData = new OrgMeetingAndTypeModel();
            uiModel.SelectedOrgMeetingData.orgId = orgMeetingData.orgId;
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCreateSession]: orgId: " + orgMeetingData.orgId);
            uiModel.SelectedOrgMeetingData.hostCode = orgMeetingData.hostCode;
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCreateSession]: hostCode set");
            uiModel.SelectedOrgMeetingData.partCode = orgMeetingData.partCode;
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCreateSession]: partCode set");
            uiModel.SelectedOrgMeetingData.roomId = currentRoomId;
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCreateSession]: roomId: " + currentRoomId);
            uiModel.SelectedOrgMeetingData.roomToken = currentRoomToken;
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCreateSession]: currentRoomToken set");
            AltatroSuperAppPortalModel portal = nowPortal;
            // customScene is set only when both the portal and its sceneKey are non-null.
            // Otherwise the model keeps its own default.
            if (portal != null && portal.sceneKey != null)
            {
                uiModel.SelectedOrgMeetingData.customScene = portal.sceneKey;
            }

            uiModel.SelectedOrgMeetingData.name = GetSpaceName();
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCreateSession]: spaceName: " + GetSpaceName());
            // If the space is neither type, orgMeetingType is left unset.
            if (IsDynamicMeetingType())
            {
                uiModel.SelectedOrgMeetingData.orgMeetingType = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC;
            }
            else if (IsPersistentMeetingType())
            {
                uiModel.SelectedOrgMeetingData.orgMeetingType = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT;
            }

            // More than one portal marks the request as multi-version.
            if (portals.Count > 1)
            {
                uiModel.isMultiVersion = true;
            }
            else
            {
                uiModel.isMultiVersion = false;
            }
            
            // Use currentTime
            var currentTime = DateTime.Now;

            // if Current time.minute < 30 round to *:00
            if (currentTime.Minute < 30)
            {
                // Seconds are dropped and the start is floored to the half hour. For example,
                // 10:17:42 becomes 10:00:00 with the end at 10:30:00, and 10:45:10 becomes
                // 10:30:00 with the end at 11:00:00.
                currentTime = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, currentTime.Hour, 0, 0);
            }
            else // if Current time.minute >= 30 round to *:30
            {
                currentTime = new DateTime(currentTime.Year, currentTime.Month, currentTime.Day, currentTime.Hour, 30, 0);
            }

            // endtime is starttime add 30 mins
            DateTime endTime = currentTime.AddMinutes(30);

            // The rounded start and the end fill both the date fields and the time fields of the
            // model.
            uiModel.MultiDaySelectedDate = currentTime;
            uiModel.MultiDaySelectedEndDate = endTime;
            uiModel.MultiDaySelectedStartTime = currentTime;
            uiModel.MultiDaySelectedEndTime = endTime;
            
            // The description is the current user's profile name followed by "'s session".
            uiModel.description = $"{VRMeetingDataManager.instance.UsersData.Me.Profile.Name}'s session";
            // 15L * 60 gives 900.
            uiModel.ReminderTime = 15L * 60;
            uiModel.NeedShowSessionCode = true;
            uiModel.AllowGuestToContainer = true;
            uiModel.isFromSpaceAgenda = true;
            
            // Places the UI at GetCurrentInFrontOfPlayerPosition(1f). The rotation keeps only the
            // head's yaw, so pitch and roll are zero.
            Vector3 showPos = VRMeetingFrontMenuManager.instance.GetCurrentInFrontOfPlayerPosition(1f);
            Vector3 rotation = new Vector3(0f, VRSystem.instance.HmdManager.CameraHeadObj.transform.rotation.eulerAngles.y, 0f);
            EventBus.TriggerEvent(new VfbShowCreateSessionUiEvent(showPos, rotation, uiModel, false));
            // The agenda panel is closed once the create-session event has been raised.
            OnClickCloseBtn();
        }

        /// <summary>
        /// Refresh reruns Open with the stored controller, preferring the public-space one. The
        /// flag set here is reset by SetupView and set again only if a dynamic fetch starts.
        /// </summary>
        public void OnClickRefresh()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickRefresh]");
            if (isRefreshing)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickRefresh]: Refreshing, return");
                return;
            }

            isRefreshing = true;
            if (publicSpaceBulletinController != null)
            {
                Open(publicSpaceBulletinController);
            }
            else if (bulletinController != null)
            {
                Open(bulletinController);
            }
            else
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[OnClickRefresh]: controller == null");
                isRefreshing = false;
            }
        }

        /// <summary>
        /// Toggles the owners dialog. Opening shows the title without a count until a member
        /// callback appends it.
        /// </summary>
        public void OnClickOwnerBtn()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickOwnerBtn]");
            if (!ownersDialog.activeSelf)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickOwnerBtn]: Open");
                ownersDialog.SetActive(true);
                ownerTitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_SpaceOwners");
                UpdateOwners();
            }
            else
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickOwnerBtn]: Close");
                ownersDialog.SetActive(false);
            }
        }

        /// <summary>
        /// Destroys earlier owner rows first. Dynamic spaces query building members with the token
        /// from VRMeetingDataManager's current file room data rather than currentRoomToken, and
        /// persistent spaces query space members for currentRoomToken.
        /// </summary>
        private void UpdateOwners()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[UpdateOwners]");

            for (int i = 0; i < listOwnerItem.Count; i++)
            {
                Destroy(listOwnerItem[i]);
            }
            
            listOwnerItem.Clear();
            
            if (IsDynamicMeetingType())
            {
                Debug.Log("[AltatroBulletinAgendaController]:[UpdateOwners]: DynamicMeetingType");
                string token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetBuildingMembers(token, GetBuildingMemberComplete,
                    GetBuildingMemberFailed);
            }
            else if (IsPersistentMeetingType())
            {
                Debug.Log("[AltatroBulletinAgendaController]:[UpdateOwners]: PersistentMeetingType");
                ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceMembers(currentRoomToken, GetSpaceMemberComplete,
                    GetSpaceMemberFailed);
            }
            else
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[UpdateOwners]: UnknowType");
            }
        }

        /// <summary>
        /// Failure only logs, so the dialog keeps its title without a count and shows no rows.
        /// </summary>
        private void GetBuildingMemberFailed(ErrorResponse errorRes)
        {
            Debug.LogError($"[AltatroBulletinAgendaController]:[OnGetBuildingMemberFailed] : {errorRes.Msg}");
        }
        
        /// <summary>
        /// Only members holding the "building_owner" role with a non-empty acc_id become rows. For
        /// example, five members of whom two qualify give "(2)".
        /// </summary>
        private void GetBuildingMemberComplete(VfbBuildingMembers buildingMembers)
        {
            if (buildingMembers == null || buildingMembers.building_members == null)
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[GetBuildingMemberComplete]: buildingMembers is null");
                return;
            }
            
            foreach (VfbBuildingMember buildingMember in buildingMembers.building_members)
            {
                if ( buildingMember.roles.Contains("building_owner")  && !string.IsNullOrEmpty(buildingMember.acc_id) )
                {
                    CloneOwners(buildingMember.name, buildingMember.email,buildingMember.headIconDataUrl);
                }
            }
            Debug.Log("[AltatroBulletinAgendaController]:[GetBuildingMemberComplete]: owners: " + listOwnerItem.Count);
            ownerTitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_SpaceOwners") + "(" + listOwnerItem.Count + ")";
        }

        private void GetSpaceMemberFailed(ErrorResponse errorRes)
        {
            Debug.LogError($"[AltatroBulletinAgendaController]:[GetSpaceMemberFailed] : {errorRes.Msg}");
        }

        /// <summary>
        /// Same flow as the building case, with the "space_owner" role and the space member list.
        /// </summary>
        private void GetSpaceMemberComplete(VfbSpaceMembers vfbMembers)
        {
            Debug.Log("[AltatroBulletinAgendaController]:[GetSpaceMemberComplete]");
            
            if (vfbMembers == null || vfbMembers.space_members == null)
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[GetSpaceMemberComplete]: vfbMembers is null");
                return;
            }
            foreach (VfbSpaceMember vfbMember in vfbMembers.space_members)
            {
                if ( vfbMember.roles.Contains("space_owner") && !string.IsNullOrEmpty(vfbMember.acc_id) ) 
                {
                    CloneOwners(vfbMember.name, vfbMember.email, vfbMember.headIconDataUrl);
                }
                
            }
            Debug.Log("[AltatroBulletinAgendaController]:[GetSpaceMemberComplete]: owners: " + listOwnerItem.Count);
            ownerTitleText.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Altatro_Bulletin_SpaceOwners") + "(" + listOwnerItem.Count + ")";
        }

        /// <summary>
        /// Adds AltatroBulletinAgendaOwnerView at runtime, passes it the member data, activates the
        /// clone and tracks it so the next UpdateOwners can destroy it.
        /// </summary>
        private void CloneOwners(string name, string email, string urlImage)
        {
            GameObject clone = Instantiate(ownerItem);
            clone.transform.SetParent(ownerItem.transform.parent);
            clone.transform.localScale = new Vector3(1, 1, 1);
            clone.transform.localPosition = new Vector3(1, 1, -1);
            clone.transform.localRotation = Quaternion.identity;
            
            clone.AddComponent<AltatroBulletinAgendaOwnerView>();
            clone.GetComponent<AltatroBulletinAgendaOwnerView>().SetData(name, email, urlImage);
            clone.SetActive(true);
            
            listOwnerItem.Add(clone);

        }

        /// <summary>
        /// Validates the user for the space type, then either opens the join-session input, asks
        /// for confirmation, or transits at once when don't-show-again is stored.
        /// isCheckingEnterSpace is set only on the dynamic path.
        /// </summary>
        public void OnClickEnterBtn()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickEnterBtn]");
            if (isCheckingEnterSpace)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickEnterBtn]: Checking Enter Space");
                return;
            }
            
            if (IsDynamicMeetingType())
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickEnterBtn]: Dynamic space");
                isCheckingEnterSpace = true;
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckUserValidationOfCurrentDynamicSpace(currentRoomToken, CheckValidationOfDynamicSpaceSuccess, CheckValidationOfDynamicSpaceError);
            }
            else if (IsPersistentMeetingType())
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickEnterBtn]: Persistent space");
                ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.CheckUserValidationOfContainerOrPersistentSpace(currentRoomToken, OnRetrieveUserValidationInOrgMeetingComplete, OnRetrieveUserValidationInOrgMeetingFailed);
            }
            else
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[OnClickEnterBtn]: Un know space type");
            }
        }

        private void CheckValidationOfDynamicSpaceError(string msg)
        {
            Debug.LogError("[AltatroBulletinAgendaController]:[CheckValidationOfDynamicSpaceError]: " + msg);
            isCheckingEnterSpace = false;
        }

        /// <summary>
        /// Clears the pending flag first, so a later click can start a new check whichever branch
        /// runs.
        /// </summary>
        private void CheckValidationOfDynamicSpaceSuccess(bool bValid)
        {
            Debug.Log("[AltatroBulletinAgendaController]:[CheckValidationOfDynamicSpaceSuccess]: " + bValid);
            isCheckingEnterSpace = false;
            if (!bValid)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[CheckValidationOfDynamicSpaceSuccess]: open input dialogue");
                // The keyboard scale of 0.001f is set before OpenPanel receives nowPortal.
                joinSessionInputDialog.GetComponent<AltatroCalendarInputJoinSessionController>().SetKeyBoardScale(0.001f);
                joinSessionInputDialog.GetComponent<AltatroCalendarInputJoinSessionController>().OpenPanel(nowPortal);
            }
            else
            {
                Debug.Log("[AltatroBulletinAgendaController]:[CheckValidationOfDynamicSpaceSuccess]: open door portal");
                // When GetDontShowAgain returns true for "VfbJoinSpaceBulletinAgenda", the key
                // OnClickConfirmEnterSpaceDialogue saves, the transit event fires directly and the
                // panel closes. The out value is not read.
                if (VRMeetingDialogManager.instance.GetDontShowAgain("VfbJoinSpaceBulletinAgenda", out var pref))
                {
                    Debug.Log("[AltatroBulletinAgendaController]:[CheckValidationOfDynamicSpaceSuccess]: Don't show dialogue again");
                    EventBus.TriggerEvent(
                        new AltatroUseSuperAppPortalTransitToOtherRoomEvent(this.nowPortal, null));
                    OnClickCloseBtn();
                }
                else
                {
                    OpenCheckingEnterSpaceDialogue();
                }
            }
        }

        /// <summary>
        /// A valid persistent-space user follows the same don't-show-again or confirm flow as the
        /// dynamic path, and an invalid one gets the access-invalid notification.
        /// </summary>
        private void OnRetrieveUserValidationInOrgMeetingComplete(bool inValid)
        {
            Debug.Log($"[AltatroBulletinAgendaController][OnRetrieveUserValidationInOrgMeetingComplete][Enter] inValid : {inValid}");
            if (inValid)
            {
                if (VRMeetingDialogManager.instance.GetDontShowAgain("VfbJoinSpaceBulletinAgenda", out var pref))
                {
                    Debug.Log("[AltatroBulletinAgendaController]:[CheckValidationOfDynamicSpaceSuccess]: Don't show dialogue again");
                    EventBus.TriggerEvent(
                        new AltatroUseSuperAppPortalTransitToOtherRoomEvent(this.nowPortal, null));
                    OnClickCloseBtn();
                }
                else
                {
                    OpenCheckingEnterSpaceDialogue();
                }
            }
            else
            {
                Debug.LogError(
                    $"[AltatroBulletinAgendaController][OnRetrieveUserValidationInOrgMeetingComplete] This account is not valid");
                VRMeetingNotificationManager.instance.ShowAccessInvalidNotification();
            }
        }
        /// <summary>
        /// A failed request shows the same access-invalid notification as an invalid result.
        /// </summary>
        private void OnRetrieveUserValidationInOrgMeetingFailed(string inErr)
        {
            Debug.LogError($"[AltatroBulletinAgendaController][OnRetrieveUserValidationInOrgMeetingFailed] Err : {inErr}");
            VRMeetingNotificationManager.instance.ShowAccessInvalidNotification();
        }
        /// <summary>
        /// Fills every label in the current language, with the space name as the format argument of
        /// the title and content, and only then shows the dialog.
        /// </summary>
        private void OpenCheckingEnterSpaceDialogue()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OpenCheckingEnterSpaceDialogue]");
            checkingEnterSpaceDialogue.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_DontShow"); 
            cancelEnterSpaceDialogue.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_CancelButton"); 
            confirmEnterSpaceDialogue.text = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_EnterButton"); 
            titleCheckingEnterSpaceDialogue.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_Title"), GetSpaceName()); 
            contentCheckingEnterSpaceDialogue.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_Map_EnterRoomConfirmDialog_Content"), GetSpaceName()); 
            askSessionEnterDialog.SetActive(true);
        }
        /// <summary>
        /// Records the checkbox state only. Nothing is saved until the user confirms.
        /// </summary>
        public void OnClickDontAskAgain(bool bCheck)
        {
            Debug.Log("[AltatroDashboardController]:[OnClickDontAskAgain]: " + bCheck);
            isDontShowAgain = bCheck;
        }
        /// <summary>
        /// Resets the flag, so a later confirm saves the preference only if the checkbox is set
        /// again.
        /// </summary>
        public void OnClickCancelEnterSpaceDialogue()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickCancelEnterSpaceDialogue]");
            askSessionEnterDialog.SetActive(false);
            isDontShowAgain = false;
        }

        /// <summary>
        /// Saves the don't-show-again preference under the same key that the validation callbacks
        /// check, then raises the transit event for nowPortal and closes. A null portal only logs
        /// and leaves the dialog open.
        /// </summary>
        public void OnClickConfirmEnterSpaceDialogue()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickConfirmEnterSpaceDialogue]");
            if (nowPortal != null)
            {
                if (isDontShowAgain)
                {
                    Debug.Log("[AltatroBulletinAgendaController]:[OnClickConfirmEnterSpaceDialogue]: save dont show again");
                    VRMeetingDialogManager.instance.SaveDontShowAgain("VfbJoinSpaceBulletinAgenda", true, "DialogOptionOk", null);
                }
                EventBus.TriggerEvent(new AltatroUseSuperAppPortalTransitToOtherRoomEvent(this.nowPortal, null));
                OnClickCloseBtn();
            }
            else
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickConfirmEnterSpaceDialogue]: Error: Portal is null");
            }
        }

        /// <summary>
        /// Bounds-checks before asking the controller to advance. With three portals at index 2, 2
        /// + 1 &lt; 3 fails and nothing happens. After ShowNext, SetPageIndex reads the updated
        /// index back from the controller.
        /// </summary>
        public void OnClickNextBtn()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickNextBtn]");
            if (publicSpaceBulletinController != null)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickNextBtn]: public Space bulletin controller");
                if (nowIndex + 1 < portals.Count)
                {
                    Debug.Log("[AltatroBulletinAgendaController]:[OnClickNextBtn]: Pre version: " + (nowIndex - 1));
                    publicSpaceBulletinController.ShowNext();
                    SetPageIndex();
                }
            }
            else if (bulletinController != null)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickNextBtn]: bulletin controller");
                if (nowIndex + 1 < portals.Count)
                {
                    Debug.Log("[AltatroBulletinAgendaController]:[OnClickNextBtn]: Next version: " + (nowIndex + 1));
                    bulletinController.ShowNext();
                    SetPageIndex();
                }
            }
            else
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[OnClickNextBtn]: Controller == null");

            }
        }
        
        /// <summary>
        /// Mirror of OnClickNextBtn: at index 0 the check 0 - 1 &gt;= 0 fails and nothing happens.
        /// </summary>
        public void OnClickPreBtn()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[OnClickPreBtn]");
            if (publicSpaceBulletinController != null)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickPreBtn]: public Space bulletin controller");
                if (nowIndex - 1 >= 0)
                {
                    Debug.Log("[AltatroBulletinAgendaController]:[OnClickNextBtn]: Pre version: " + (nowIndex - 1));
                    publicSpaceBulletinController.ShowPrev();
                    SetPageIndex();
                }
            }
            else if (bulletinController != null)
            {
                Debug.Log("[AltatroBulletinAgendaController]:[OnClickNextBtn]: bulletin controller");
                if (nowIndex - 1 >= 0)
                {
                    Debug.Log("[AltatroBulletinAgendaController]:[OnClickNextBtn]: Pre version: " + (nowIndex - 1));
                    bulletinController.ShowPrev();
                    SetPageIndex();
                }
            }
            else
            {
                Debug.LogError("[AltatroBulletinAgendaController]:[OnClickPreBtn]: Controller == null");

            }
        }
        
        /// <summary>
        /// Resets every dot to its "Normal" child and then switches the dot at nowIndex to
        /// "Highlight". The previous arrow is hidden on the first version and the next arrow on the
        /// last. With three portals, index 1 shows both arrows.
        /// </summary>
        private void SetPageIndex()
        {
            Debug.Log("[AltatroBulletinAgendaController]:[SetPageIndex]");
            for (int i = 0; i < listPageIcon.Count; i++)
            {
                listPageIcon[i].transform.Find("Normal").gameObject.SetActive(true);
                listPageIcon[i].transform.Find("Highlight").gameObject.SetActive(false);
            }
            
            listPageIcon[nowIndex].transform.Find("Normal").gameObject.SetActive(false);
            listPageIcon[nowIndex].transform.Find("Highlight").gameObject.SetActive(true);
            Debug.Log("[AltatroBulletinAgendaController]:[SetPageIndex]: nowIndex: " + nowIndex);
            if ( nowIndex == 0)
            {
                preBtn.SetActive(false);
                nextBtn.SetActive(true);
            } 
            else if ( nowIndex == portals.Count - 1 )
            {
                preBtn.SetActive(true);
                nextBtn.SetActive(false);
            } 
            else
            {
                preBtn.SetActive(true);
                nextBtn.SetActive(true);
            }
            // Refreshes the version label, since the selected version has changed.
            roomVersion.text = currentVersionName;
        }
        #endregion
    }
}
