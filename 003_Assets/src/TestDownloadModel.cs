/*
 * A test harness that draws one button for each configured model item. A click starts a coroutine
 * that places a loading board at the item's location, raises an open-file event, waits 1.5
 * seconds, then raises a multiplayer play event with a fresh id and marks the item loaded. Start
 * registers a debug local player id and name with ModelViewingDevice, and OnEnable and OnDisable
 * start and stop in-room error handling around the object's active time. A separate button raises
 * a stop-all-sharing event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Events.UI;
using VRMeeting.Events.VRMeetingPC;
using VRMeeting.Menu;
using CommonComponent;
using VRMeeting;

public class TestDownloadModel : MonoBehaviour
{
    [System.Serializable]
    public class ModelItem
    {
        public string fileId = string.Empty;
        public string url = string.Empty;
        public bool isOriginalModel = true;
        public Transform location;
        /// <summary>
        /// NonSerialized, so this flag is not stored with the inspector data and starts false;
        /// DownloadModel sets it only after the play event has been raised.
        /// </summary>
        [NonSerialized]
        public bool isLoaded = false;
    }

    [SerializeField] private ModelItem[] modelItems = new ModelItem[0];

    /// <summary>
    /// The same constant is both the debug local player id set in Start and the owner of every play
    /// event, so the events carry the local player's id.
    /// </summary>
    private const string ownerId = "11111111-2222-4333-8444-555555555555";
    /// <summary>
    /// Shared by all items and incremented before each play event, so the first click sends 1, the
    /// second 2, and so on.
    /// </summary>
    private int id;


    private void Start()
    {
        ModelViewingDevice.SetDebugLocalPlayerID(ownerId);
        ModelViewingDevice.SetDebugLocalPlayerName("Tester");
    }

    private void OnEnable()
    {
        VRMeeting.VRMeetingErrorHandlingManager.instance.StartInRoomErrorHandling();
    }

    private void OnDisable()
    {
        VRMeeting.VRMeetingErrorHandlingManager.instance.StopInRoomErrorHandling();
    }

    private void Update()
    {
    }

    private IEnumerator DownloadModel(ModelItem item)
    {
        GameObject loadingBoard = Instantiate(VRMeetingPrefabManager.instance.CommonPrefab.TBDPrefabsCategory.modelLoadingMenuPrefab);
        if (null != loadingBoard)
        {
            // Puts the board's floor MenuHeight below the item's location: a location at y = 2
            // gives a floor at 2 - MenuHeight, with x and z unchanged.
            loadingBoard.GetComponent<ModelLoadingBoardMenuController>().SetFloorPosition(new Vector3(item.location.position.x, item.location.position.y - ModelLoadingBoardMenuView.MenuHeight, item.location.position.z));
        }

        EventBus.TriggerEvent<Open3DModelFileEvent>(new Open3DModelFileEvent(item.fileId, "7e1selx042k4l08xsqfq1waw505k8mznbywdcj7xs22zvltu7n", null, item.location.position, Int64.MaxValue, loadingBoard, "", 0L));

        // A fixed delay between the open and play events; the coroutine does not wait for any
        // completion signal.
        yield return new WaitForSeconds(1.5f);

        string modelFileName = item.fileId;
        // Only names ending in ".ab", in any letter case, have the platform suffix removed, and
        // the name is changed in place through ref.
        if (modelFileName.ToLower().EndsWith(".ab"))
        {
            ModelViewingDevice.RemoveAssetbundlePlatformSuffix(ref modelFileName);
        }

        ++id;
        EventBus.TriggerEvent(new VRMeetingMultiplayerPlay3DModelEvent(ownerId, modelFileName, "7e1selx042k4l08xsqfq1waw505k8mznbywdcj7xs22zvltu7n", string.Empty, item.isOriginalModel, null, false, item.location.position, item.location.rotation, Vector3.one, null, null, item.url, string.Empty, true, false, false, 456L, "DownloadModelTester", Int64.MaxValue, id, "", 0L, null));

        item.isLoaded = true;
        yield return null;
    }

    private void OnGUI()
    {
        // Download Buttons
        for (int i = 0; i < modelItems.Length; ++i)
        {
            var item = modelItems[i];
            string buttonTitle = "Download " + item.fileId;

            // Buttons are stacked 80 px apart (item 0 at y = 10, item 1 at y = 90). Each click
            // starts a new coroutine, so clicking again repeats the sequence with a new id.
            if (GUI.Button(new Rect(10, 10 + 80 * i, 300, 50), buttonTitle))
            {
                StartCoroutine(DownloadModel(item));
            }
        }

        // Dump Button
        GUI.Button(new Rect(350, 10, 300, 50), "Dump Status");
        if (GUI.Button(new Rect(350, 170, 300, 50), "Stop All My Sharing"))
        {
            // Raised with false each time the button is pressed.
            EventBus.TriggerEvent<StopAllMySharingEvent>(new StopAllMySharingEvent(false));
        }
    }
}
