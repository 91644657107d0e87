/*
 * Tests command reliability in rounds. PrepareTestCase resets the counters and subscribes to alive
 * and acknowledgement events. StartTestCase sends the first alive message and schedules CheckAck
 * every 2 seconds. While subscribed, this client answers each incoming alive message with an ack
 * to its sender, and counts acks that carry its current serial and its own id. Each CheckAck fails
 * the run if the count differs from the number of other players, passes it once totalTestCount
 * rounds are done, or starts the next round. StopTestCase reports the result and unsubscribes.
 */
using System;
using UnityEngine;
using CommonComponent;
using VRMeeting.Events.Multiplayer;

namespace VRMeeting.Multiplayer.Test
{
    // Check that an alive message is answered by an acknowledgement message from every other player.
    public class VRMeetingMultiplayerTestCaseReliableCommand : IVRMeetingMultiplayerTestCase
    {
        // Total test times
        public int totalTestCount = 9000;

        // Used to check result
        private int aliveSerial = 0;
        /// <summary>
        /// Acks matched to the current round, reset at each send.
        /// </summary>
        private int countOfAck = 0;

        // Testing parameter
        private int currentTestCount = 0;

        /// <summary>
        /// Built with +=, so each PrepareTestCase adds a listener; StopTestCase invokes them all
        /// and then clears the list.
        /// </summary>
        public System.Action<TestResult> resultCallback;

        public override string GetTestCaseName() { return "Test Command Reliability"; }

        public override void PrepareTestCase(Action<TestResult> callback)
        {
            this.testResult = TestResult.Unknown;
            this.aliveSerial = 0;
            this.countOfAck = 0;
            this.currentTestCount = 0;
            this.resultCallback += callback;

            StartListeningTestMessageEvent();
        }

        public override void StartTestCase() 
        {
            // Repeated starts do nothing while a run is active.
            if(false == isTesting)
            {
                SendAliveMessage();

                // CheckAck is named by a string here and in CancelInvoke, so renaming the method
                // means changing both strings. At one round per 2 seconds, the default 9000 rounds
                // take about 5 hours.
                this.InvokeRepeating("CheckAck", 2.0f, 2.0f);
                this.isTesting = true;
            }
        }

        public override void StopTestCase() 
        {
            if(true == isTesting)
            {
                // Cleared first, so a second StopTestCase call does nothing.
                this.isTesting = false;

                if (null != resultCallback)
                {
                    // Reports what CheckAck set; a stop before any check reports the Unknown set
                    // in PrepareTestCase.
                    resultCallback.Invoke(testResult);
                }
                this.CancelInvoke("CheckAck");
                this.resultCallback = null;
                StopListeningTestMessageEvent();
            }
        }

        public override TestResult GetTestResult() 
        { 
            return this.testResult; 
        }

        public override string GetTestProgress()
        {
            return "Test count: " + currentTestCount.ToString() + "/" + totalTestCount.ToString();
        }

        private void StartListeningTestMessageEvent()
        {
            EventBus.StartListeningEvent<VRMeetingMultiplayerAliveEvent>(OnReceiveAliveMessage);
            EventBus.StartListeningEvent<VRMeetingMultiplayerAckEvent>(OnReceiveAckMessage);
        }

        private void StopListeningTestMessageEvent()
        {
            EventBus.StopListeningEvent<VRMeetingMultiplayerAliveEvent>(OnReceiveAliveMessage);
            EventBus.StopListeningEvent<VRMeetingMultiplayerAckEvent>(OnReceiveAckMessage);
        }

        public void SendAliveMessage()
        {
            currentTestCount++;
            this.countOfAck = 0;

            // The serial returned by the manager identifies this round, and incoming acks are
            // matched against it.
            aliveSerial = VRMeetingMultiplayerManager.instance.SendAliveMessage();

            Debug.Log("[VRMeetingMultiplayerTestCaseReliableCommand][SendAliveMessage] aliveSerial: " + aliveSerial.ToString());
        }

        private void OnReceiveAliveMessage(VRMeetingMultiplayerAliveEvent eventArg)
        {
            Debug.Log("[VRMeetingMultiplayerTestCaseReliableCommand][OnReceiveAliveMessage] Sender: " + eventArg.senderPlayerId + ", serial num: " + eventArg.serialNum.ToString());
            // Runs for alive messages from any sender, so this client acknowledges other players'
            // rounds while it runs its own.
            VRMeetingMultiplayerManager.instance.SendAckMessage(eventArg.senderPlayerId, eventArg.serialNum);
            
        }

        private void OnReceiveAckMessage(VRMeetingMultiplayerAckEvent eventArg)
        {
            Debug.Log("[VRMeetingMultiplayerTestCaseReliableCommand][OnReceiveAckMessage] Original sender: " + eventArg.originalSenderId + ", original serial num: " + eventArg.originalSerialNum.ToString() + ", aliveSerial: " + aliveSerial.ToString());
            // Both the serial and the original sender must match, so acks for another player's
            // round, or for an earlier serial that arrives late, are ignored.
            if (aliveSerial == eventArg.originalSerialNum && VRMeetingDataManager.instance.UsersData.Me.Profile.Id == eventArg.originalSenderId)
            {
                this.countOfAck++;
            }
        }

        private void CheckAck()
        {
            // The count must match exactly: with 4 players, 3 acks are needed, and a duplicate ack
            // also fails. A lone player needs 0 acks, so every round passes.
            Debug.Log("[VRMeetingMultiplayerTestCaseReliableCommand][CheckAck] Count of ack: " + this.countOfAck.ToString() + ", other player num: " + (VRMeetingMultiplayerManager.instance.GetPlayerNumber() - 1).ToString());

            // Check that all other player has already sent ack back
            if (this.countOfAck != VRMeetingMultiplayerManager.instance.GetPlayerNumber() - 1)
            {
                Debug.Log("[VRMeetingMultiplayerTestCaseReliableCommand][CheckAck] Lost Ack, stop test case.");
                this.testResult = TestResult.Fail;
                this.StopTestCase();
                return;
            }

            // currentTestCount was raised by the send for the round just checked, so with a total
            // of 9000 the run passes once the 9000th round's acks are confirmed.
            if (currentTestCount >= this.totalTestCount)
            {
                Debug.Log("[VRMeetingMultiplayerTestCaseReliableCommand][CheckAck] Finish testing, stop test case.");
                this.testResult = TestResult.Pass;
                this.StopTestCase();
                return;

            }
            SendAliveMessage();
        }
    }
}
