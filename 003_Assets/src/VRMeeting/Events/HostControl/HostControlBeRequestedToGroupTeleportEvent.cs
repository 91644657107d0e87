/*
 * Carries a group teleport target as seven readonly values: a position split into x, y and z
 * floats, a rotation as three floats, and a region name. It holds no Vector3 or Quaternion, so a
 * receiver rebuilds any vector from the separate parts.
 */
#region

using VRMeeting.Events.GroupTeleport;

#endregion


namespace VRMeeting.Events.HostControl
{
    public class HostControlBeRequestedToGroupTeleportEvent
    {
        public readonly float posX;
        public readonly float posY;
        public readonly float posZ;
        /// <summary>
        /// Rotation arrives as three separate floats with no w component, in the same x, y, z order
        /// as the constructor's parameters.
        /// </summary>
        public readonly float rotX;
        public readonly float rotY;
        public readonly float rotZ;
        public readonly string regionName;

        public HostControlBeRequestedToGroupTeleportEvent(float inPosX, float inPosY, float inPosZ, float inRotX,
            float inRotY, float inRotZ, string inRegionName)
        {
            this.posX = inPosX;
            this.posY = inPosY;
            this.posZ = inPosZ;
            this.rotX = inRotX;
            this.rotY = inRotY;
            this.rotZ = inRotZ;
            this.regionName = inRegionName;
        }
    }
}
