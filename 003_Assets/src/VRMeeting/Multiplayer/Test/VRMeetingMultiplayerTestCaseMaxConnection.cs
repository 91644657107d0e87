/*
 * A test case that passes when the room held at least `targetPlayerNum` players by the time the
 * local client disconnects. Start seeds the count from the manager's player number and listens for
 * other players joining and leaving. The disconnect handler compares the count and reports Pass or
 * Fail, and Stop reports the stored result and unsubscribes.
 */
using System;
using UnityEngine;
using VRMeeting.Events.Multiplayer;

namespace VRMeeting.Multiplayer.Test
{
	public class VRMeetingMultiplayerTestCaseMaxConnection : IVRMeetingMultiplayerTestCase
	{
		private int currentPlayerNum = 0;
		public int targetPlayerNum = 30;
		public System.Action<TestResult> resultCallback;
		public override string GetTestCaseName()
		{
			return "Test Max Connection Number";
		}

		public override void PrepareTestCase(Action<TestResult> callback)
		{
			// Callbacks are added with +=, so repeated Prepare calls stack until StopTestCase
			// clears them. The result resets to Unknown.
			resultCallback += callback;
			testResult = TestResult.Unknown;
			currentPlayerNum = 0;
		}

		public override void StartTestCase()
		{
			// The count is taken at start, so players already in the room are included.
			currentPlayerNum = VRMeetingMultiplayerManager.instance.GetPlayerNumber();
			CommonComponent.EventBus.StartListeningEvent<DisconnectedToServerEvent>(OnLocalPlayerDisconnected);
			CommonComponent.EventBus.StartListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
			CommonComponent.EventBus.StartListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
		}

		public override void StopTestCase()
		{
			if (resultCallback != null)
			{
				resultCallback(testResult);
			}
			resultCallback = null;
			CommonComponent.EventBus.StopListeningEvent<DisconnectedToServerEvent>(OnLocalPlayerDisconnected);
			CommonComponent.EventBus.StopListeningEvent<OtherPlayerJoinedRoomEvent>(OnOtherPlayerJoinedRoom);
			CommonComponent.EventBus.StopListeningEvent<OtherPlayerLeftRoomEvent>(OnOtherPlayerLeftRoom);
		}

		public override TestResult GetTestResult()
		{
			return testResult;
		}

		public override string GetTestProgress()
		{
			return "Current player number: " + VRMeetingMultiplayerManager.instance.GetPlayerNumber().ToString();
		}

		/// <summary>
		/// The count is compared with the target, for example 5 at start + 26 joins - 1 leave = 30
		/// ≥ 30 → Pass, while 29 → Fail. The callback is not cleared here, so a later StopTestCase
		/// reports again.
		/// </summary>
		public void OnLocalPlayerDisconnected(DisconnectedToServerEvent eventArg)
		{
			if (currentPlayerNum >= targetPlayerNum)
			{
				testResult = TestResult.Pass;
			}
			else
			{
				testResult = TestResult.Fail;
			}
			if (resultCallback != null)
			{
				resultCallback(testResult);
			}
		}

		public void OnOtherPlayerJoinedRoom(OtherPlayerJoinedRoomEvent eventArg)
		{
			currentPlayerNum++;
		}

		public void OnOtherPlayerLeftRoom(OtherPlayerLeftRoomEvent eventArg)
		{
			currentPlayerNum--;
		}
	}
}
