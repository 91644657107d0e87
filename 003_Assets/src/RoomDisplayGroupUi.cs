/*
 * Shows which display groups the current room uses by toggling one icon per group every frame, and
 * briefly fades the panel in. At start the fade runs only when the BETA feature config is on and
 * the room type is neither empty nor the org meeting container. After that, every room
 * display-group change event and every Ctrl+L press replays it. ShowUi stops the running fade
 * before starting a new one, so repeated triggers restart the ten-second hold.
 */
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting;
using VRMeeting.PlacedObjects;

public class RoomDisplayGroupUi : MonoBehaviour
{
    [SerializeField] private GameObject[] selectedIcon = null;
    [SerializeField] private CanvasGroup canvasGroup = null;

    IEnumerator showUiCoroutine;
    IEnumerator hideUiCoroutine;

    void Start()
    {
        if (PDSSettingsUtils.ForceBETAFeatureConfig)
        {
            var meetingRoomType = GetMeetingRoomType();
            Debug.Log($"[RoomDisplayGroupUi::Start] Current space roomType: {meetingRoomType}");
            if (string.IsNullOrEmpty(meetingRoomType))
            {
                Debug.Log($"[RoomDisplayGroupUi::Start] Meeting room type empty, do not show layer information.");
                return;
            }
        
            // The room type comes from the org meeting type of the current room token.
            if (meetingRoomType != ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_CONTAINER)
            {
                Debug.Log($"[RoomDisplayGroupUi::Start] Meeting room type is not open space, show layer information.");
                ShowUi();
            }
            else
            {
                Debug.Log($"[RoomDisplayGroupUi::Start] Meeting room type is open space, do not show layer information.");
            }
        }
        else
        {
            Debug.Log($"[RoomDisplayGroupUi::Start] ForceBETAFeatureConfig is false, do not show layer information.");
        }
    }

    private void OnEnable()
    {
        EventBus.StartListeningEvent<VRMeetingMultiplayerChangeRoomDisplayGroupEvent>(OnRoomDisplayGroupChanged);
    }

    private void OnDisable()
    {
        EventBus.StopListeningEvent<VRMeetingMultiplayerChangeRoomDisplayGroupEvent>(OnRoomDisplayGroupChanged);
    }

    void OnRoomDisplayGroupChanged (VRMeetingMultiplayerChangeRoomDisplayGroupEvent theEvent)
    {
        Debug.Log($"[RoomDisplayGroupUi::OnRoomDisplayGroupChanged] DisplayGroup: {theEvent.displayGroup}");
        ShowUi();
    }

    string GetMeetingRoomType()
    {
        var token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
        var meetingRoomType = ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.GetOrgMeetingType(token);
        return meetingRoomType;
    }
    
    void ShowUi()
    {
        Debug.Log("[RoomDisplayGroupUi::ShowUi] Show display group ui!!!");
        if(hideUiCoroutine != null)
            StopCoroutine(hideUiCoroutine);
        // Stopping the previous fade first keeps two coroutines from writing alpha at once.
        if(showUiCoroutine != null)
            StopCoroutine(showUiCoroutine);
        showUiCoroutine = ShowUiCoroutine();
        StartCoroutine(showUiCoroutine);
    }

    IEnumerator ShowUiCoroutine()
    {
        // Fades in over ten frames with alpha 0, 1/9 … 1; Max keeps an already visible panel from
        // dipping.
        for (int i = 0; i < 10; i++)
        {
            canvasGroup.alpha = Mathf.Max(canvasGroup.alpha, i / 9f);
            yield return null;
        }
        
        // The hide runs inline, so stopping showUiCoroutine also cancels the pending fade-out.
        yield return HideUiCoroutine(10f);
    }
    
    IEnumerator HideUiCoroutine(float delaySecond)
    {
        yield return new WaitForSeconds(delaySecond);
        
        // i from 9 to 0 gives alpha 1 down to 0; Min keeps a partly faded panel from jumping back
        // up.
        for (int i = 9; i >= 0; i--)
        {
            canvasGroup.alpha = Mathf.Min(canvasGroup.alpha, i / 9f);
            yield return null;
        }
    }

    void Update()
    {
        // enter this room
        if (VRMeetingDataManager.instance.SessionData == null
            || VRMeetingDataManager.instance.SessionData.CurrentFileRoomData == null)
        {
            return;
        }
        // The room string is parsed every frame; an empty string lights every icon, following
        // GetDisplayGroupDataFromString.
        var roomdisplayGroupdata = DisplayGroupUtil.GetDisplayGroupDataFromString(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.displayGroup);
        UpdateVisibleGroupUi(roomdisplayGroupdata);
        if (Input.GetKey (KeyCode.LeftControl) || Input.GetKey (KeyCode.RightControl))
        {
            if (Input.GetKeyDown (KeyCode.L))
            {
                ShowUi();
            }
        }
    }
    
    void UpdateVisibleGroupUi(Dictionary<VisibleGroup, bool> groupDict)
    {
        // Icon i stands for VisibleGroup value i + 1, so the array order must follow the enum
        // order. Nine groups light every icon and zero groups clear them.
        for (int i = 0 ; i < selectedIcon.Length ; i++)
        {
            if (groupDict.Count == 9)
            {
                selectedIcon[i].SetActive(true);
            }
            else if (groupDict.Count == 0)
            {
                selectedIcon[i].SetActive(false);
            }
            else
            {
                if (groupDict.ContainsKey((VisibleGroup)(i + 1)))
                {
                    selectedIcon[i].SetActive(true);
                }
                else
                {
                    selectedIcon[i].SetActive(false);
                }
            }
        }
    }
}
