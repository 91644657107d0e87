/*
 * Declares an empty VRMeeting class with no fields or methods.
 */
using CommonComponent;
using ViverseVR.Domain;

namespace VRMeeting
{
    public class ViverseHomeVersionDialogEvent
    {
    }
}
