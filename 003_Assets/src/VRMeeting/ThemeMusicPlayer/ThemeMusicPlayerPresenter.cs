/*
 * Connects the view and the model on the same GameObject: button clicks ask the model to move to
 * the next preset, the view's time changes go into the model, and model changes switch or seek the
 * view's clip.
 */
using System.Linq;
using UniRx;
using UnityEngine;

namespace VRMeeting.ThemeMusicPlayer
{
    public class ThemeMusicPlayerPresenter : MonoBehaviour
    {
        #region Cache
        private ThemeMusicPlayerModel modelCache;
        private ThemeMusicPlayerView viewCache;

        private ThemeMusicPlayerModel model => modelCache ??= GetComponent<ThemeMusicPlayerModel>();
        private ThemeMusicPlayerView view => viewCache ??= GetComponent<ThemeMusicPlayerView>();
        #endregion

        private void Start()
        {
            BindReacts();
            BindPresents();
        }

        private void BindReacts()
        {
            // The next preset is computed from the model's current index; the model may reject it
            // if the user is not in their own office.
            view.onPlayerButtonClicked
                .Select(_ => view.GetNextMusicPresetIndex(model.currentAssetIndex.Value))
                .Subscribe(model.CheckHostAuthToChangeTheme);
            view.onNormalTimeChanged.Subscribe(x => model.currentNormalTime.Value = x);
        }

        private void BindPresents()
        {
            model.currentAssetIndex.Subscribe(x => view.SwitchClipByIndex(x));
            model.currentNormalTime.Subscribe(x => view.SeekToNormalTimeApprox(x));
        }
    }
}
