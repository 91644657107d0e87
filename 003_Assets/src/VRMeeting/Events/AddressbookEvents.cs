/*
 * Event payload classes for address book and friend invitation flows. One carries a chat IRI, a
 * note and a request time; the other four have no fields, so listeners react to their type alone.
 */
using CommonComponent;
using FriendGraph;

namespace VRMeeting.Events
{
    public class AddressbookReadNoteCompleteEvent
    {
        /// <summary>
        /// The "" initializer never survives construction, because the only constructor always
        /// overwrites it with the argument, which may be null.
        /// </summary>
        public readonly string chatIri = "";
        public readonly INote note;
        public readonly long requestTime;

        public AddressbookReadNoteCompleteEvent(string chatIri, INote note, long requestTime)
        {
            this.chatIri = chatIri;
            this.note = note;
            this.requestTime = requestTime;
        }
    }

    public class FriendRequestToJoinAndAcceptEvent 
    {
        public FriendRequestToJoinAndAcceptEvent() { }
    }

    public class FriendRequestToJoinAndRejectEvent
    {
        public FriendRequestToJoinAndRejectEvent() { }
    }

    public class InviteFriendFromAddressbookBeRejectedEvent
    {
        public InviteFriendFromAddressbookBeRejectedEvent(){}
    }
    
    public class InviteFriendFromAddressbookEvent
    {
        public InviteFriendFromAddressbookEvent(){ }
    }
}
