using System.Collections.Generic;

namespace VRMeeting
{
    // What the app flow remembers between states.
    public static class VRMeetingAppFlowSupportingData
    {
        /// <summary>
        /// Static, so visited states outlive scene changes until ClearVisitedStates is called.
        /// Marking the same state twice has no further effect.
        /// </summary>
        private static readonly HashSet<VRMeetingStateEnum> visitedStates = new HashSet<VRMeetingStateEnum>();

        // Leave the room and go straight to the personal office.
        public static bool IsDirectlyPersonalOffice = false;

        // Back to the lobby because of an error.
        public static bool IsErrorBackToLobby = false;

        public static bool IsBackToOfflineHome = false;

        public static bool IsRegisterCurrentDevice = false;

        public static void SetStateVisited(VRMeetingStateEnum state)
        {
            visitedStates.Add(state);
        }

        public static bool IsStateVisited(VRMeetingStateEnum state)
        {
            return visitedStates.Contains(state);
        }

        public static void ClearVisitedStates()
        {
            visitedStates.Clear();
        }
    }
}
