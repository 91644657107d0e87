/*
 * Message carrying a user's id, name and snapshot Material, all readonly; the constructor's mat
 * parameter fills userSnapshotMat.
 */
using UnityEngine;

namespace VRMeeting.Events.ViewerMode{
    public class ViewerModeOpenUserActionMenuEvent{
        public readonly string userId, userName;

        public readonly Material userSnapshotMat;

        public ViewerModeOpenUserActionMenuEvent(string userId, string userName, Material mat){
            this.userId = userId;
            this.userName = userName;
            userSnapshotMat = mat;
        }
    }
}
