/*
 * Message object carrying the new ball owner's id, fixed at construction.
 */
namespace VRMeeting.Events.VRPet{
    public class VRPetChangeBallOwnerEvent{
        public readonly string ownerId;

        public VRPetChangeBallOwnerEvent(string ownerId){
            this.ownerId = ownerId;
        }
    }
}
