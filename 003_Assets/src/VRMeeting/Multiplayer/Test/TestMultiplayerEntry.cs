/*
 * A test harness driven by an IMGUI window that connects to a named room and runs one
 * inspector-assigned test case in step on every client. Start creates a random local user and
 * lists the case names. Connect subscribes to the bus and the network, then joins the room.
 * Prepare attaches OnTestResult to the selected case. Start and Stop testing broadcast a network
 * message, and each client that receives it runs or stops its own selected case. A finished test
 * updates the status text and disconnects five seconds later.
 */
using CommonComponent;
using System;
using UnityEngine;
using VRMeeting.Events.Multiplayer;
using VRMeeting.Users;

namespace VRMeeting.Multiplayer.Test
{
	/// <summary>
	/// `options` is filled index-for-index from `testCases`, so a grid selection is a direct index
	/// into `testCases`. `selectedTestCase` stays -1 until a case is picked.
	/// </summary>
	public class TestMultiplayerEntry : MonoBehaviour
	{
		private string[] options;
		public string testRoomName = "test";

		private Rect statsRect = new Rect(20, 20, 400, 50);
		private int WindowId = 101;
		private int selectedTestCase = -1;

		private bool isInit = false;
		private string currentTestStatusText = "Idle";

		public IVRMeetingMultiplayerTestCase[] testCases;
		/// <summary>
		/// Registers a GUID-named user as Myself, because later code reads
		/// `UsersData.Me.Profile.Id` for the local id. This must happen before connecting.
		/// </summary>
		void Start()
		{
			string id = System.Guid.NewGuid().ToString();
			VRMeetingDataManager.instance.UsersData.AddUser(id, "Test client " + id, string.Empty, UserStatus.Online, UserRelationship.Myself, VRHeadSetDevice.NotDefined, UserDeviceTrackingMethod.Unknown, VRAvatar.AvatarPoseState.NotStart, null, 0, 0, 0, false, false, false, ESyncPaidType.Unkown, true, false, false, false, false, "", 0, false, false, false, 0);

			// `testCases` must be assigned in the inspector before Start runs, since its length
			// sizes the options array.
			options = new string[testCases.Length];
			for (int i = 0; i < testCases.Length; i++)
			{
				options[i] = testCases[i].GetTestCaseName();
			}
		}

		void OnDestroy()
		{
			DeInit();
		}

		/// <summary>
		/// `isInit` makes Init idempotent, so pressing Connect again does not subscribe the
		/// handlers twice.
		/// </summary>
		private void Init()
		{
			if (!isInit)
			{
				NetworkManager.instance.SetNetworkType(NetworkType.Internet);
				VoiceChatManager.instance.StartListeningNetworkManagerEvent();
				StartListeningMultiplayerEvent();
				isInit = true;
			}
		}

		/// <summary>
		/// Not guarded by `isInit`, so it also runs from OnDestroy when Connect was never pressed.
		/// </summary>
		private void DeInit()
		{
			VoiceChatManager.instance.StopListeningNetworkManagerEvent();
			StopListeningMultiplayerEvent();
			isInit = false;
		}

		private void StartListeningMultiplayerEvent()
		{
			EventBus.StartListeningEvent<PlayerJoinedRoomEvent>(OnTestPlayerJoinedRoom);
			EventBus.StartListeningEvent<PlayerLeftRoomEvent>(OnTestPlayerLeftRoom);
			EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnTestOtherPlayerJoinedRoom);
			EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnTestOtherPlayerLeftRoom);
			EventBus.StartListeningEvent<DisconnectedToServerEvent>(OnTestPlayerDisconnected);
			NetworkManager.instance.StartListenOnReceivedMessageEvent(OnReceivedNetworkMessage);
		}

		private void StopListeningMultiplayerEvent()
		{
			EventBus.StopListeningEvent<PlayerJoinedRoomEvent>(OnTestPlayerJoinedRoom);
			EventBus.StopListeningEvent<PlayerLeftRoomEvent>(OnTestPlayerLeftRoom);
			EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnTestOtherPlayerJoinedRoom);
			EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnTestOtherPlayerLeftRoom);
			EventBus.StopListeningEvent<DisconnectedToServerEvent>(OnTestPlayerDisconnected);
			// The network manager may already be destroyed during scene teardown; Unity's bool
			// test skips the unsubscribe in that case.
			if (NetworkManager.instance)
			{
				NetworkManager.instance.StopListenOnReceivedMessageEvent(OnReceivedNetworkMessage);
			}
		}

		public void OnTestPlayerJoinedRoom(PlayerJoinedRoomEvent eventArg)
		{
			currentTestStatusText = "In room";
		}

		public void OnTestPlayerLeftRoom(PlayerLeftRoomEvent eventArg)
		{
			currentTestStatusText = "Idle";
		}

		public void OnTestPlayerDisconnected(DisconnectedToServerEvent eventArg)
		{

		}

		public void OnTestOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent eventArg)
		{

		}

		public void OnTestOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent eventArg)
		{

		}

		/// <summary>
		/// Casts the raw id to the testing enum. Ids for the other two cases are ignored. The start
		/// message runs this client's own selection, so every client needs a case chosen and
		/// prepared first.
		/// </summary>
		public void OnReceivedNetworkMessage(MessageInfo message)
		{
			VRMeetingMultiplayerTestingMessageId messageId = (VRMeetingMultiplayerTestingMessageId)message.messageId;
			switch (messageId)
			{
				case VRMeetingMultiplayerTestingMessageId.VRMeetingMultiplayerMessageStartTesting:
					Debug.Log("[TestMultiplayerEntry][OnReceivedNetworkMessage] Requested to start to test: " + (selectedTestCase != -1 ? testCases[selectedTestCase].GetTestCaseName() : string.Empty));
					StartTesting();
					break;
				case VRMeetingMultiplayerTestingMessageId.VRMeetingMultiplayerMessageStopTesting:
					Debug.Log("[TestMultiplayerEntry][OnReceivedNetworkMessage] Requested to Stop to test.");
					StopTesting();
					break;
			}
		}

		/// <summary>
		/// Invoke calls Disconnect by its method name, so renaming Disconnect would silently stop
		/// the delayed disconnect.
		/// </summary>
		private void OnTestResult(TestResult result)
		{			
			currentTestStatusText = "Test finished: " + result.ToString();
			Invoke("Disconnect", 5);
		}

		public void OnGUI()
		{
			// GUILayout.Window returns the rectangle after dragging or resizing. Storing it back
			// keeps the window where the user left it on the next frame.
			statsRect = GUILayout.Window(WindowId, statsRect, OperationWindow, "Operation");
		}

		public void OperationWindow(int windowID)
		{

			GUILayout.BeginHorizontal();
			GUILayout.Label("Test room name:");
			// The room name input is capped at 25 characters.
			testRoomName = GUILayout.TextField(testRoomName, 25);
			
			if (GUILayout.Button("Connect"))
			{
				Connect();
			}

			if (GUILayout.Button("Disonnect"))
			{
				Disconnect();
			}

			GUILayout.EndHorizontal();
			selectedTestCase = GUILayout.SelectionGrid(selectedTestCase, options, 1, GUI.skin.toggle);

			if (GUILayout.Button("Prepare testing"))
			{
				PrepareTesting();
			}

			if (GUILayout.Button("Start testing"))
			{
				SendStartTesting();
			}

			if (GUILayout.Button("Stop testing"))
			{
				SendStopTesting();
			}
			GUILayout.BeginHorizontal();
			GUILayout.Label("Testing status: ");
			// While the selected case is running, its progress text replaces the status text on
			// every GUI pass.
			if (selectedTestCase != -1 && testCases[selectedTestCase].isTesting)
			{
				currentTestStatusText = testCases[selectedTestCase].GetTestProgress();
			}
			GUILayout.Label(currentTestStatusText);
			GUILayout.EndHorizontal();
		}

		private void Connect()
		{
			Init();
			Debug.Log("[TestMultiplayerEntry][Connect] Join room: " + testRoomName );
			// The room is joined or created by the name typed in the window. The status text
			// changes when PlayerJoinedRoomEvent arrives.
			VRMeetingMultiplayerManager.instance.JoinOrCreateRoom(testRoomName, false, 32, 2, null);
			currentTestStatusText = "Joining room - " + testRoomName;
		}

		private void Disconnect()
		{
			VRMeetingMultiplayerManager.instance.DisconnectToServer(false);
		}

		/// <summary>
		/// Requires both a selection and room membership; otherwise nothing happens and no message
		/// is shown. OnTestResult is attached here so the case can report back to this window.
		/// </summary>
		private void PrepareTesting()
		{
			if (selectedTestCase != -1 && VRMeetingMultiplayerManager.instance.IsInRoom())
			{
				Debug.Log("[TestMultiplayerEntry][PrepareTesting] Prepare testing: " + testCases[selectedTestCase].GetTestCaseName());
				currentTestStatusText = "Preparing " + testCases[selectedTestCase].GetTestCaseName();
				testCases[selectedTestCase].PrepareTestCase(OnTestResult);
			}
		}

		private void StartTesting()
		{
			if (selectedTestCase != -1)
			{
				if (VRMeetingMultiplayerManager.instance.IsInRoom())
				{
					Debug.Log("[TestMultiplayerEntry][StartTesting] Start to test: " + testCases[selectedTestCase].GetTestCaseName());
					currentTestStatusText = "Testing";
					testCases[selectedTestCase].StartTestCase();
				}
				else
				{
					Debug.Log("[TestMultiplayerEntry][StartTesting] Not in a room");
					currentTestStatusText = "Not in a room";
				}
			}			
		}

		/// <summary>
		/// Unlike StartTesting, this does not check room membership.
		/// </summary>
		private void StopTesting()
		{
			if (selectedTestCase != -1)
			{
				Debug.Log("[TestMultiplayerEntry][StopTesting] Stop to test.");
				testCases[selectedTestCase].StopTestCase();
			}
		}

		/// <summary>
		/// The message carries the sender's id and goes to NetworkTargets.ALL. Only the receive
		/// handler on each client starts the test.
		/// </summary>
		private void SendStartTesting()
		{
			if (selectedTestCase != -1 && VRMeetingMultiplayerManager.instance.IsInRoom())
			{
				VRMeetingMultiplayerStartTestingMessage testingMessage = new VRMeetingMultiplayerStartTestingMessage(VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
				Debug.Log("[TestMultiplayerEntry][SendStartingTesting] Sender: " + VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
				MessageInfo message = new MessageInfo(NetworkTargets.ALL, 1206, SerializationHelper<VRMeetingMultiplayerStartTestingMessage>.SerializeToBytes(testingMessage), "", -1);
				NetworkManager.instance.SendMessage(message, false);
			}
		}

		private void SendStopTesting()
		{
			if (selectedTestCase != -1 && VRMeetingMultiplayerManager.instance.IsInRoom())
			{
				VRMeetingMultiplayerStopTestingMessage testingMessage = new VRMeetingMultiplayerStopTestingMessage(VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
				Debug.Log("[TestMultiplayerEntry][SendStopTesting] Sender: " + VRMeetingDataManager.instance.UsersData.Me.Profile.Id);
				MessageInfo message = new MessageInfo(NetworkTargets.ALL, 1207, SerializationHelper<VRMeetingMultiplayerStopTestingMessage>.SerializeToBytes(testingMessage), "", -1);
				NetworkManager.instance.SendMessage(message, false);
			}
		}
	}
	/// <summary>
	/// The contract the entry window drives: name, prepare with a result callback, start, stop,
	/// result and progress text. The window reads `isTesting` to decide whether to show progress.
	/// </summary>
	public abstract class IVRMeetingMultiplayerTestCase : MonoBehaviour
	{
		public bool isTesting = false;
		public TestResult testResult;

		public abstract string GetTestCaseName();
		public abstract void PrepareTestCase(System.Action<TestResult> callback);
		public abstract void StartTestCase();
		public abstract void StopTestCase();
		public abstract TestResult GetTestResult();
		public abstract string GetTestProgress();
	}
}
