using System.Collections.Generic;
using UnityEngine;

namespace CommonComponent
{
    /// <summary>
    /// Keeps the reliable messages sent until each target player acks them, and sends a message again
    /// (with the same ack id) to the players who have not acked it in time.
    /// </summary>
    public class ResendMessageHandler : MonoBehaviour
    {
        /// <summary>
        /// One reliable message and the players that still owe an ack for it.
        /// </summary>
        class PendingMessage
        {
            public MessageInfo messageInfo;
            public SendOptions sendOptions;
            public bool encrypt;
            public HashSet<int> waitingActorIds;
            public float sentTime;
            public int resentCount;
        }

        [SerializeField] float resendIntervalSec = 3.0f;
        [SerializeField] int maxResendCount = 5;

        readonly Dictionary<int, PendingMessage> pendingMessages = new Dictionary<int, PendingMessage>();

        public int PendingCount => pendingMessages.Count;

        /// <summary>
        /// A known ack id only restarts the wait; its targets and options stay those of the first
        /// registration. With no targets, acks can never complete the message, so it is dropped
        /// only when the resends run out.
        /// </summary>
        public void RegisterResentMessage(int ackId, MessageInfo messageInfo, SendOptions sendOptions, int[] targetActorIds, bool encrypt)
        {
            PendingMessage pending;
            if (pendingMessages.TryGetValue(ackId, out pending))
            {
                // Sent again: wait again from now.
                pending.sentTime = Time.realtimeSinceStartup;
                return;
            }
            pendingMessages[ackId] = new PendingMessage
            {
                messageInfo = messageInfo,
                sendOptions = sendOptions ?? new SendOptions(),
                encrypt = encrypt,
                waitingActorIds = new HashSet<int>(targetActorIds ?? new int[0]),
                sentTime = Time.realtimeSinceStartup,
            };
        }

        /// <summary>
        /// Unknown ack ids and acks from players not waited on change nothing. The message is
        /// dropped once its last target acks.
        /// </summary>
        public void SetReceivedAck(int ackId, int senderActorId)
        {
            PendingMessage pending;
            if (!pendingMessages.TryGetValue(ackId, out pending))
            {
                return;
            }
            pending.waitingActorIds.Remove(senderActorId);
            if (pending.waitingActorIds.Count == 0)
            {
                pendingMessages.Remove(ackId);
            }
        }

        void Update()
        {
            if (pendingMessages.Count == 0)
            {
                return;
            }

            // The network manager must sit on the same GameObject. Without one, every due message
            // is given up.
            INetworkManager networkManager = GetComponent<INetworkManager>();
            float now = Time.realtimeSinceStartup;
            // Iterates a copy, because entries are removed inside the loop.
            foreach (KeyValuePair<int, PendingMessage> pair in new List<KeyValuePair<int, PendingMessage>>(pendingMessages))
            {
                PendingMessage pending = pair.Value;
                if (now - pending.sentTime < resendIntervalSec)
                {
                    continue;
                }
                // Example with the defaults: sent at 0 s, resent near 3, 6, 9, 12 and 15 s, given
                // up near 18 s. Each step lands on the first frame past the interval.
                if (pending.resentCount >= maxResendCount || networkManager == null)
                {
                    Debug.LogWarning("[ResendMessageHandler] Message " + pending.messageInfo.messageId + " (ack " + pair.Key + ") not acked, give up.");
                    pendingMessages.Remove(pair.Key);
                    continue;
                }

                pending.resentCount++;
                pending.sentTime = now;
                // The resend keeps the ack id, so the receiver's ack still matches this entry.
                SendOptions resendOptions = new SendOptions { isResentMessage = true, resentMessageAckId = pair.Key };
                // Iterates a copy, so the set can change during the sends without breaking the
                // loop.
                foreach (int actorId in new List<int>(pending.waitingActorIds))
                {
                    MessageInfo resent = new MessageInfo(NetworkTargets.SPECIFIC_PLAYER, pending.messageInfo.messageId, pending.messageInfo.data, string.Empty, actorId);
                    networkManager.SendMessage(resent, resendOptions, pending.encrypt);
                }
            }
        }
    }
}
