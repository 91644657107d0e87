/*
 * Greets the signed-in user by showing their profile name and, when an avatar snapshot exists, a
 * cropped avatar icon. Labels are relocalized each time the screen is enabled, while the name and
 * icon are set once in Start from the user data manager. The icon is drawn by a material whose
 * shader properties receive the snapshot texture, a head centre chosen by the avatar's gender, and
 * a head scale shared by both genders.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR.UICanvas
{
    public class WelcomeStateCanvasController : MenuController
    {
        public TextMeshProUGUI userName;
        public Image userImage;

        private WelcomeStateCanvasView welcomeStateCanvasView;

        protected override void SetMenuView(MenuView view)
        {
            welcomeStateCanvasView = view as WelcomeStateCanvasView;
        }

        protected override void CreateMenuModel()
        {

        }


        private void OnEnable()
        {
            // Needs SetMenuView to have stored a WelcomeStateCanvasView before this runs.
            welcomeStateCanvasView.OnLanguageChange();
        }

        private void Start()
        {
            Debug.Log($"[WelcomeStateCanvasController::Start]");
            SetUserNameAndImage();          
        }

        private void SetUserNameAndImage()
        {
            // Needs the data manager and the current user's profile to be loaded by the time Start
            // runs.
            userName.text = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;

            // Without snapshot data, the image keeps whatever its material already shows.
            if (VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshotStatus == VRMeeting.Users.UserAvatarInfo.AvatarDataStatus.HasData)
            {
                Debug.Log($"[WelcomeStateCanvasController::SetUserNameAndImage] AvatarDataStatus.HasData is true");
                SetAvatarIcon(VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.AvatarSnapshot, 
                VRMeetingDataManager.instance.UsersData.Me.AvatarInfo.CustomizedAvatarData.gender == (uint)AvatarMirroring.DataModel.CustomizeInfo.Gender.MALE);
            }
        }

        private void OnDestroy()
        {
            Debug.Log("[WelcomeStateCanvasController::OnDestroy]");
        }

        private void SetAvatarIcon(Texture2D iconTexture, bool isMale)
        {
            userImage.material.SetTexture("_TiledTex", iconTexture);

            // Any gender value other than MALE uses the female head centre.
            if(isMale)
            {
                userImage.material.SetFloat("_RoiU", AvatarSnapshotUtils.MaleSnapshotHeadCenterU);
                userImage.material.SetFloat("_RoiV", AvatarSnapshotUtils.MaleSnapshotHeadCenterV);
            }
            else
            {
                userImage.material.SetFloat("_RoiU", AvatarSnapshotUtils.FemaleSnapshotHeadCenterU);
                userImage.material.SetFloat("_RoiV", AvatarSnapshotUtils.FemaleSnapshotHeadCenterV);
            }

            userImage.material.SetFloat("_RoiScaleU", AvatarSnapshotUtils.SnapshotHeadScaleU);
            userImage.material.SetFloat("_RoiScaleV", AvatarSnapshotUtils.SnapshotHeadScaleV);
        }
    }
}
