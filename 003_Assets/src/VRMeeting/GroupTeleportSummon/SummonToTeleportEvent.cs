/*
 * Carries a teleport target as a position and an Euler rotation in six floats;
 * GroupTeleportSummonDevice raises it after its wait, and GroupTeleportScreenFadingDevice listens
 * for it.
 */
namespace VRMeeting.GroupTeleportSummon
{
    public class SummonToTeleportEvent
    {
        public readonly float posX;
        public readonly float posY;
        public readonly float posZ;
        public readonly float rotX;
        public readonly float rotY;
        public readonly float rotZ;

        public SummonToTeleportEvent(float inPosX, float inPosY, float inPosZ, float inRotX, float inRotY, float inRotZ)
        {
            posX = inPosX;
            posY = inPosY;
            posZ = inPosZ;
            rotX = inRotX;
            rotY = inRotY;
            rotZ = inRotZ;
        }
    }
}
