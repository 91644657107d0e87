using UnityEngine;

namespace VRMeeting.NewLobby
{
    /// <summary>
    /// Where the lobby puts its login dialog and its common menus. The lobby scene sets them from its spawn point
    /// when it loads; until then they hold the place of the classic lobby's login menu (in front of the spawn,
    /// turned to it), with the common menus 0.3 m nearer the user.
    /// </summary>
    public static class UiGlobal
    {
        /// <summary>
        /// The common menus sit 0.3 m nearer the user than the login dialog: -2.827 + 0.3 = -2.527
        /// on z.
        /// </summary>
        public static Vector3 LoginDialoguePos = new Vector3(0f, 0f, -2.827f);
        public static Vector3 LoginDialogueEulerAngle = new Vector3(0f, 180f, 0f);
        public static Vector3 LobbyCommonMenuPos = new Vector3(0f, 0f, -2.527f);
        public static Vector3 LobbyCommonMenuEulerAngle = new Vector3(0f, 180f, 0f);
    }
}
