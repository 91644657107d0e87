/*
 * Tracks the room's tutorial instruction cards and keeps each one shown or hidden according to
 * saved per-card settings. OnEnable fills homeInstructions, which maps every card in use to its
 * settings id, then subscribes to events and refreshes. RefreshRoomInstructions resets a card only
 * when its flag is enabled, the current room was created by the signed-in account and the survival
 * guide is not running; otherwise the card is uninitialised. Completing a card or leaving its
 * teleport point writes that card's flag, or its "_ICON" flag, as false. Hiding a card schedules a
 * voice stop after 3 s, and showing a card cancels that pending stop.
 */
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS;
using VRMeeting.Tutorial.Event;
using VRMeeting.Altatro.Tutorial;

namespace VRMeeting.Tutorial
{
    public class RoomInstructionDevice : MonoBehaviour
    {
        /// <summary>
        /// Maps each card in use to its settings id. Only cards added in InitHomeInstructions are
        /// refreshed, reset or saved. Add throws on a repeated key, so each Inspector field must
        /// hold a distinct helper. The map is cleared in OnDisable so the next OnEnable can rebuild
        /// it.
        /// </summary>
        Dictionary<RoomInstructionHelper, string> homeInstructions = new Dictionary<RoomInstructionHelper, string>();

        public const float RoomInstructionCardTiltDegree = 20;
        /// <summary>
        /// The same tilt as the degree constant, in radians: 20 × π / 180 ≈ 0.349.
        /// </summary>
        public const float RoomInstructionCardTiltRadian = 0.34906584f;

        [SerializeField] private VoiceOverController voiceOverController;
        /// <summary>
        /// Holds the pending stop started by OnInstructionCardHide so that a later show or
        /// ResetVoiceOver can cancel it.
        /// </summary>
        private Coroutine delayStopVoiceOverCoroutine = null;
        /// <summary>
        /// Name of the voice last started through StartPlayVoice. It is cleared when a delayed stop
        /// runs or when the voice-over is reset.
        /// </summary>
        private string curVoiceName = null;

        // room instruction card setting ids

        public const string roomInstructionWorldGalleryTutorialCardSettingsId = "ROOM_INSTRUCTION_WORLD_GALLERY_TUTORIAL";

        [SerializeField] private RoomInstructionHelper instruction_WorldGallery = null;

        public const string roomInstructionPersonalOfficeTutorialCardSettingsId = "ROOM_INSTRUCTION_PERSONAL_OFFICE_TUTORIAL";
        [SerializeField] private RoomInstructionHelper instruction_PersonalOffice = null;

        public const string roomInstructionMiniGamesTutorialCardSettingsId = "ROOM_INSTRUCTION_MINI_GAMES_TUTORIAL";
        [SerializeField] private RoomInstructionHelper instruction_MiniGames = null;

        public const string roomInstructionShelfTutorialCardSettingsId = "ROOM_INSTRUCTION_SHELF_TUTORIAL";
        [SerializeField] private RoomInstructionHelper instruction_Shelf = null;

        public const string roomInstructionDressingRoomTutorialCardSettingsId = "ROOM_INSTRUCTION_DRESSING_ROOM_TUTORIAL";
        [SerializeField] private RoomInstructionHelper instruction_DressingRoom = null;

        public const string roomInstructionTellemexLibraryTutorialCardSettingsId = "ROOM_INSTRUCTION_TELLEMEX_LIB_TUTORIAL";
        [SerializeField] private RoomInstructionHelper instruction_TellemexLibrary = null;

        public const string roomInstructionPhoneModeTutorialCardSettingsId = "ROOM_INSTRUCTION_PHONE_MODE_TUTORIAL";
        [SerializeField] private RoomInstructionHelper instruction_PhoneMode = null;

        public const string roomInstructionMemoryWallTutorialCardSettingsId = "ROOM_INSTRUCTION_MEMORY_WALL_TUTORIAL";
        [SerializeField] private RoomInstructionHelper instruction_MemoryWall = null;

        public const string roomInstructionStairsTutorialCardSettingsId = "ROOM_INSTRUCTION_STAIRS_TUTORIAL";
        [SerializeField] private RoomInstructionHelper instruction_Stairs = null;

        // info ICON settings Ids
        const string infoIconId = "_ICON";
        public const string roomInstructionDressingRoomInfoIconettingsId = "ROOM_INSTRUCTION_DRESSING_ROOM_TUTORIAL_ICON";
        public const string roomInstructionMiniGamesInfoIconSettingsId = "ROOM_INSTRUCTION_MINI_GAMES_TUTORIAL_ICON";
        public const string roomInstructionPersonalOfficeInfoIconSettingsId = "ROOM_INSTRUCTION_PERSONAL_OFFICE_TUTORIAL_ICON";
        public const string roomInstructionShelfInfoIconSettingsId = "ROOM_INSTRUCTION_SHELF_TUTORIAL_ICON";
        public const string roomInstructionTellemexLibraryInfoIconSettingsId = "ROOM_INSTRUCTION_TELLEMEX_LIB_TUTORIAL_ICON";
        public const string roomInstructionWorldGalleryInfoIconSettingsId = "ROOM_INSTRUCTION_WORLD_GALLERY_TUTORIAL_ICON";
        public const string roomInstructionPhoneModeInfoIconSettingsId = "ROOM_INSTRUCTION_PHONE_MODE_TUTORIAL_ICON";
        public const string roomInstructionStairsInfoIconSettingsId = "ROOM_INSTRUCTION_STAIRS_TUTORIAL_ICON";
        public const string roomInstructionMemoryWallIconSettingsId = "ROOM_INSTRUCTION_MEMORY_WALL_TUTORIAL_ICON";
        #region External Interacting
        /// <summary>
        /// Cancelling the pending delayed stop means that briefly hiding and reshowing a card,
        /// within 3 s, does not cut off voice-over that is already playing. The name comparison
        /// only logs.
        /// </summary>
        public void OnInstructionCardShow(RoomInstructionHelper roomInstructionHelper)
        {
            Debug.Log("[RoomInstructionDevice][OnInstructionCardShow][Enter] " + roomInstructionHelper.VoiceName + " curVoiceName " + curVoiceName);
            if (delayStopVoiceOverCoroutine != null)
            {
                StopCoroutine(delayStopVoiceOverCoroutine);
                delayStopVoiceOverCoroutine = null;
            }
            if (curVoiceName == roomInstructionHelper.VoiceName)
            {
                Debug.Log("[RoomInstructionDevice][ShowInstructionCard] continue previous voice over");
            }
            Debug.Log("[RoomInstructionDevice][OnInstructionCardShow][Leave]");
        }

        /// <summary>
        /// Starts a 3-second delayed stop. A show within that window cancels the stop through the
        /// stored coroutine handle.
        /// </summary>
        public void OnInstructionCardHide(RoomInstructionHelper roomInstructionHelper)
        {
            Debug.Log("[RoomInstructionDevice][OnInstructionCardHide][Enter]");
            delayStopVoiceOverCoroutine = StartCoroutine(DelayStopVoiceOverCoroutine(3.0f));
            Debug.Log("[RoomInstructionDevice][OnInstructionCardHide][Leave]");
        }

        /// <summary>
        /// Looks the card up in homeInstructions and saves its first-time flag as false. A card
        /// that was never added, such as the library card, only logs an error.
        /// </summary>
        public void OnInstructionCardComplete(RoomInstructionHelper roomInstructionHelper)
        {
            Debug.Log("[RoomInstructionDevice][OnInstructionCardComplete][Enter]");
            if (homeInstructions.TryGetValue(roomInstructionHelper, out var firstTimeTutorialCardScriptId))
            {
                PDSSettingsUtils.SaveFirstTimeTutorialCardEnable(firstTimeTutorialCardScriptId, false, true);
            }
            else
            {
                Debug.LogError("[RoomInstructionDevice][OnInstructionCardComplete] roomInstructionHelper not found!");
            }
            Debug.Log("[RoomInstructionDevice][OnInstructionCardComplete][Leave]");
        }

        /// <summary>
        /// Writes the info-icon flag, whose id is the card id plus "_ICON". For example,
        /// "ROOM_INSTRUCTION_SHELF_TUTORIAL" becomes "ROOM_INSTRUCTION_SHELF_TUTORIAL_ICON", which
        /// matches roomInstructionShelfInfoIconSettingsId.
        /// </summary>
        public void OnInstructionTeleportExit(RoomInstructionHelper roomInstructionHelper)
        {
            Debug.Log("[RoomInstructionDevice][OnInstructionTeleportExit][Enter]");
            if (homeInstructions.TryGetValue(roomInstructionHelper, out var firstTimeTutorialCardId))
            {
                PDSSettingsUtils.SaveFirstTimeTutorialCardEnable(firstTimeTutorialCardId + infoIconId, false, true);
            }
            else
            {
                Debug.LogError("[RoomInstructionDevice][OnInstructionTeleportExit] roomInstructionHelper not found!");
            }
            Debug.Log("[RoomInstructionDevice][OnInstructionTeleportExit][Leave]");
        }
        #endregion External Interacting

        #region MonoBehaviour

        /// <summary>
        /// InitHomeInstructions must run before RefreshRoomInstructions, because the refresh only
        /// visits cards already in the map. The refresh at the end applies the saved settings right
        /// away. Later events and personal-data loads repeat the refresh.
        /// </summary>
        private void OnEnable()
        {
            Debug.Log("[RoomInstructionDevice][OnEnable][Enter]");
            InitHomeInstructions();
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnSettingsChanged);
            EventBus.StartListeningEvent<TutorialStartEvent>(OnTutorialStart);
            EventBus.StartListeningEvent<TutorialDoneEvent>(OnTutorialDone);
            EventBus.StartListeningEvent<TutorialSkipEvent>(OnTutorialSkip);
            EventBus.StartListeningEvent<Events.Multiplayer.PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);

            var personalSavedData = VRMeetingDataManager.instance.PersonalSavedData;
            personalSavedData.LoadDataCallback += OnLoadPersonalData;

            RefreshRoomInstructions();

            Debug.Log("[RoomInstructionDevice][OnEnable][Leave]");
        }

        /// <summary>
        /// Builds the card map from the Inspector references. Most cards are added only when their
        /// GameObject is active itself. The personal office and dressing room cards are added
        /// without that check.
        /// </summary>
        private void InitHomeInstructions()
        {
            Debug.Log("[RoomInstructionDevice][InitHomeInstructions][Enter]");
            if (instruction_WorldGallery.gameObject.activeSelf)
            {
                homeInstructions.Add(instruction_WorldGallery, roomInstructionWorldGalleryTutorialCardSettingsId);
            }

            homeInstructions.Add(instruction_PersonalOffice, roomInstructionPersonalOfficeTutorialCardSettingsId);

            // The shelf card is offered only on the headset types listed here.
            var isDeviceSupportedForShelfsAndDresserTutorial = CommonComponent.VRSystem.instance.CurrentHeadSetDevice == CommonComponent.VRHeadSetDevice.Focus ||
                                                         CommonComponent.VRSystem.instance.CurrentHeadSetDevice == CommonComponent.VRHeadSetDevice.Sunrise ||
                                                         CommonComponent.VRSystem.instance.CurrentHeadSetDevice == CommonComponent.VRHeadSetDevice.Sunrise15 ||
                                                         CommonComponent.VRSystem.instance.CurrentHeadSetDevice == CommonComponent.VRHeadSetDevice.Hubble ||
                                                         CommonComponent.VRSystem.instance.CurrentHeadSetDevice == CommonComponent.VRHeadSetDevice.Eyra;

            // A shelf card that is not added is explicitly disabled, and no later refresh touches
            // it.
            if (instruction_Shelf.gameObject.activeSelf && isDeviceSupportedForShelfsAndDresserTutorial)
            {
                instruction_Shelf.SetInstructionEnable(true);
                homeInstructions.Add(instruction_Shelf, roomInstructionShelfTutorialCardSettingsId);
            }
            else
            {
                instruction_Shelf.SetInstructionEnable(false);
            }

            homeInstructions.Add(instruction_DressingRoom, roomInstructionDressingRoomTutorialCardSettingsId);

            Debug.Log("[RoomInstructionDevice][InitHomeInstructions] instruction_TellemexLibrary.SetInstructionEnable(false)");
            // The library card is always disabled and never added to the map, so no setting change
            // can bring it back.
            instruction_TellemexLibrary.SetInstructionEnable(false);

            if (instruction_MiniGames.gameObject.activeSelf)
            {
                homeInstructions.Add(instruction_MiniGames, roomInstructionMiniGamesTutorialCardSettingsId);
            }

            if (instruction_PhoneMode.gameObject.activeSelf)
            {
                homeInstructions.Add(instruction_PhoneMode, roomInstructionPhoneModeTutorialCardSettingsId);
            }

            // The implicit Unity object check lets this field stay unassigned. The other fields
            // are dereferenced directly.
            if (instruction_Stairs && instruction_Stairs.gameObject.activeSelf)
            {
                homeInstructions.Add(instruction_Stairs, roomInstructionStairsTutorialCardSettingsId);
            }

            if (instruction_MemoryWall.gameObject.activeSelf)
            {
                homeInstructions.Add(instruction_MemoryWall, roomInstructionMemoryWallTutorialCardSettingsId);
            }
            Debug.Log("[RoomInstructionDevice][InitHomeInstructions][Leave]");
        }

        private void UnInitHomeInstructions()
        {
            homeInstructions.Clear();
        }

        /// <summary>
        /// Unsubscribes the same handlers that OnEnable added and detaches the load callback. It
        /// then clears the map so that re-enabling does not hit duplicate-key errors in Add.
        /// </summary>
        private void OnDisable()
        {
            Debug.Log("[RoomInstructionDevice][OnDisable][Enter]");
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnSettingsChanged);
            EventBus.StopListeningEvent<TutorialStartEvent>(OnTutorialStart);
            EventBus.StopListeningEvent<TutorialDoneEvent>(OnTutorialDone);
            EventBus.StopListeningEvent<TutorialSkipEvent>(OnTutorialSkip);
            EventBus.StopListeningEvent<Events.Multiplayer.PlayerJoinedRoomEvent>(OnPlayerJoinedRoom);

            var personalSavedData = VRMeetingDataManager.instance.PersonalSavedData;
            personalSavedData.LoadDataCallback -= OnLoadPersonalData;

            UnInitHomeInstructions();
            Debug.Log("[RoomInstructionDevice][OnDisable][Leave]");
        }
        #endregion MonoBehaviour

        #region Event Call Back

        /// <summary>
        /// The success flag is ignored, and the cards are re-evaluated after every load.
        /// </summary>
        private void OnLoadPersonalData(bool success)
        {
            Debug.Log("[RoomInstructionDevice][OnLoadPersonalData][Enter]");
            RefreshRoomInstructions();
            Debug.Log("[RoomInstructionDevice][OnLoadPersonalData][Leave]");
        }

        private void OnTutorialDone(TutorialDoneEvent theEvent)
        {
            Debug.Log("[RoomInstructionDevice][OnTutorialDone][Enter]");
            RefreshRoomInstructions();
            Debug.Log("[RoomInstructionDevice][OnTutorialDone][Leave]");
        }

        private void OnTutorialSkip(TutorialSkipEvent theEvent)
        {
            Debug.Log("[RoomInstructionDevice][OnTutorialSkip][Enter]");
            RefreshRoomInstructions();
            Debug.Log("[RoomInstructionDevice][OnTutorialSkip][Leave]");
        }

        /// <summary>
        /// Besides refreshing, this cancels any pending voice stop and forgets the current voice
        /// name.
        /// </summary>
        private void OnTutorialStart(TutorialStartEvent theEvent)
        {
            Debug.Log("[RoomInstructionDevice][OnTutorialStart][Enter]");
            RefreshRoomInstructions();
            ResetVoiceOver();
            Debug.Log("[RoomInstructionDevice][OnTutorialStart][Leave]");
        }

        private void OnSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            Debug.Log("[RoomInstructionDevice][OnSettingsChanged][Enter]");
            // For this setting, the new value carries a card id and is cast to string. A card is
            // reset only if it is in the map and its saved flag now reads enabled. A flag turned
            // off here does not hide the card.
            if (theEvent.settingItemId == SettingsItemId.FirstTimeTutorialCard)
            {
                Debug.Log("[RoomInstructionDevice][OnSettingsChanged] FirstTimeTutorialCard");
                string firstTimeTutorialCardId = (string)theEvent.newSettingValue;
                Debug.Log("[RoomInstructionDevice][OnSettingsChanged] FirstTimeTutorialCard id: " + firstTimeTutorialCardId);
                if (homeInstructions.ContainsValue(firstTimeTutorialCardId) && PDSSettingsUtils.GetFirstTimeTutorialCardEnable(firstTimeTutorialCardId))
                {
                    ResetInstruction(firstTimeTutorialCardId);
                    ResetVoiceOver();
                }
            }
            // Handle instruction card enable or disable when survival guide tutorial passed
            else if (theEvent.settingItemId == SettingsItemId.SurvivalGuideTutorialPassed)
            {
                // A change in survival guide progress can change the IsSurvivalGuideStart
                // condition, so every card is re-evaluated.
                RefreshRoomInstructions();
            }
            Debug.Log("[RoomInstructionDevice][OnSettingsChanged][Leave]");
        }

        private void OnPlayerJoinedRoom(Events.Multiplayer.PlayerJoinedRoomEvent theEvent)
        {
            Debug.Log("[RoomInstructionDevice][OnPlayerJoinedRoom][Enter]");
            RefreshRoomInstructions();
            Debug.Log("[RoomInstructionDevice][OnPlayerJoinedRoom][Leave]");
        }
        #endregion

        #region Behaviour

        /// <summary>
        /// For each mapped card, all three conditions must hold for a reset, and any single failure
        /// uninitialises the card. For example, an enabled flag in a room created by another
        /// account gives UnInit. The room check is false when there is no current room data.
        /// </summary>
        private void RefreshRoomInstructions()
        {
            Debug.Log("[RoomInstructionDevice][RefreshRoomInstructions][Enter] IsSurvivalGuideStart: " + TutorialFundation.IsSurvivalGuideStart);
            var isMyRoom = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null && SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator);
            Debug.Log("[RoomInstructionDevice][RefreshRoomInstructions] isMyRoom " + isMyRoom);
            foreach (var kvp in homeInstructions)
            {
                var enabled = PDSSettingsUtils.GetFirstTimeTutorialCardEnable(kvp.Value);
                Debug.Log("[RoomInstructionDevice][RefreshRoomInstructions] " + kvp.Value + " : " + enabled);
                if (enabled && isMyRoom && !TutorialFundation.IsSurvivalGuideStart)
                {
                    kvp.Key.ResetInstruction();
                }
                else
                {
                    Debug.Log("[RoomInstructionDevice][RefreshRoomInstructions] UnInit room instruction");
                    kvp.Key.UnInit();
                }
                // The info icon is refreshed for every card, whichever branch was taken, using its
                // own "_ICON" flag.
                RefreshInfoIcon(kvp);
            }
            Debug.Log("[RoomInstructionDevice][RefreshRoomInstructions][Leave]");
        }

        /// <summary>
        /// Reads the "_ICON" flag built from the card id and passes it to the card, so the icon
        /// follows its own setting and not the card's.
        /// </summary>
        private void RefreshInfoIcon(KeyValuePair<RoomInstructionHelper, string> p)
        {
            var infoIconEnabled = PDSSettingsUtils.GetFirstTimeTutorialCardEnable(p.Value + infoIconId);
            p.Key.RefreshInfoIcon(infoIconEnabled);
        }

        /// <summary>
        /// Resets only the first card whose id matches, using the same room and survival guide
        /// checks as the refresh. Without a match, or if the checks fail, it only logs.
        /// </summary>
        private void ResetInstruction(string firstTimeTutorialCardId)
        {
            Debug.Log("[RoomInstructionDevice][ResetInstruction][Enter] IsSurvivalGuideStart: " + TutorialFundation.IsSurvivalGuideStart);
            var isMyRoom = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null && SocialManager.instance.IsSignInAccount(VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.creator);
            Debug.Log("[RoomInstructionDevice][ResetInstruction] isMyRoom " + isMyRoom);
            if (isMyRoom && !TutorialFundation.IsSurvivalGuideStart)
            {
                foreach (var kvp in homeInstructions)
                {
                    if (kvp.Value == firstTimeTutorialCardId)
                    {
                        kvp.Key.ResetInstruction();
                        Debug.Log("[RoomInstructionDevice][ResetInstruction][Leave]");
                        return;
                    }
                }
            }
            Debug.Log("[RoomInstructionDevice][ResetInstruction][Leave] not found");
        }

        /// <summary>
        /// Stops the voice after the delay. curVoiceName is cleared only when a controller is
        /// assigned.
        /// </summary>
        private IEnumerator DelayStopVoiceOverCoroutine(float delayTime)
        {
            yield return new WaitForSeconds(delayTime);
            Debug.Log("[RoomInstructionDevice][DelayStopVoiceOverCoroutine] voiceOver.StopVoice()");
            if (voiceOverController != null)
            {
                voiceOverController.StopVoice();
                curVoiceName = null;
            }
        }

        /// <summary>
        /// Moves the controller to the card's position before playing, so the voice comes from the
        /// card. Null or empty names are ignored, and the current name is left unchanged.
        /// </summary>
        private void StartPlayVoice(string voiceName, Vector3 instructionCardPosition)
        {
            Debug.Log("[RoomInstructionDevice][StartPlayVoice][Enter] " + voiceName);
            if (voiceOverController != null)
            {
                if (!string.IsNullOrEmpty(voiceName))
                {
                    Debug.Log("[RoomInstructionDevice][StartPlayVoice] " + voiceName);
                    curVoiceName = voiceName;
                    voiceOverController.transform.position = instructionCardPosition;
                    voiceOverController.PlayVoice(voiceName, 0.5f, true, "");
                }
            }
            Debug.Log("[RoomInstructionDevice][StartPlayVoice][Leave]");
        }

        /// <summary>
        /// Cancels any pending delayed stop and forgets the current name. It does not stop a voice
        /// that is already playing.
        /// </summary>
        private void ResetVoiceOver()
        {
            Debug.Log("[RoomInstructionDevice][ResetVoiceOver][Enter]");
            if (delayStopVoiceOverCoroutine != null)
            {
                StopCoroutine(delayStopVoiceOverCoroutine);
                delayStopVoiceOverCoroutine = null;
            }
            curVoiceName = null;
            Debug.Log("[RoomInstructionDevice][StartPlayVoice][Leave]");
        }
        #endregion
    }
}
