/*
 * Connects the theme view and the model found on the same GameObject. Orb clicks become a request
 * for the next theme index, and the model's index and host hour are copied into the view whenever
 * either changes.
 */
using UnityEngine;
using UniRx;
using VRMeeting.SavedData;
using VRMeeting.SavedData.Data;

namespace VRMeeting.EnvironmentTheme
{
    public class EnvironmentThemePresenter : MonoBehaviour
    {
        EnvironmentThemeModel modelCache;
        EnvironmentThemeModel model => modelCache ??= GetComponent<EnvironmentThemeModel>();
        EnvironmentThemeView viewCache;
        EnvironmentThemeView view => viewCache ??= GetComponent<EnvironmentThemeView>();

        // Start is called before the first frame update
        void Start()
        {
            BindReacts();
            BindPresents();
        }

        void BindReacts()
        {
            // The next index wraps over the preset count with Mathf.Repeat: with 3 settings and
            // index 2, Repeat(3, 3) gives 0. Clicks with null or empty settings are filtered
            // first.
            view.onOrbButtonClickedAsObservable
                .Where(_ => view.settings != null && view.settings.Length > 0)
                .Select(_ => (int)(Mathf.Repeat(model.currentThemeIndex.Value + 1, view.settings.Length)))
                .Subscribe(model.CheckHostAuthToChangeTheme);

            view.lastClickedOrbBtnIndex
                .Subscribe(model.CacheLastClickedOrbBtnIndex);
        }

        void BindPresents()
        {
            model.currentThemeIndex.CombineLatest(model.currentHostHour, (idx, hr) => new{idx, hr})
                .Subscribe(x =>
                {
                    view.currentPresetIndex.Value = x.idx;
                    view.currentHostHour.Value = x.hr;
                });
        }
    }
}
