/*
 * Extends the launch button with a pair of alternative objects, switched after the base Awake has
 * done its setup. The deciding flag is a local false, so goForEyra is deactivated and goForNonEyra
 * is activated, each only when its current state differs.
 */
using UnityEngine;

namespace VRMeeting.Altatro.UI
{
    public class AltatroLaunchVrsUiHelperForStore : AltatroLaunchVrsUiHelper
    {
        [SerializeField] private GameObject goForEyra;
        [SerializeField] private GameObject goForNonEyra;

        protected override void Awake()
        {
            base.Awake();

            var tempIsEyraHomeDefine = false;
            Debug.Log($"[{nameof(AltatroLaunchVrsUiHelperForStore)}][{nameof(Awake)}] tempIsEyraHomeDefine : {tempIsEyraHomeDefine.ToString()}");

            if (null != goForEyra && goForEyra.gameObject.activeSelf != tempIsEyraHomeDefine)
            {
                goForEyra.gameObject.SetActive(tempIsEyraHomeDefine);
            }
            if (null != goForNonEyra && goForNonEyra.gameObject.activeSelf == tempIsEyraHomeDefine)
            {
                goForNonEyra.gameObject.SetActive(!tempIsEyraHomeDefine);
            }
        }
    }
}
