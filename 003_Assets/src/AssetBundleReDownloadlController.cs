/*
 * Shows a localized warning dialog when asset-bundle downloads fail and lets the user retry or
 * quit. OnEnable checks the download manager's stored error flag, so an error raised while this
 * object was inactive still shows the dialog. Later errors arrive through
 * AssetBundleShowDownloadErrorEvent. Retry hides the dialog and publishes
 * AssetBundleConfirmReDownloadCommonResEvent for the download side to act on. Quit hands control
 * to the error-handling manager.
 */
using CommonComponent;
using TMPro;
using UnityEngine;
using SmartLocalization;
using VRMeeting;
using VRMeeting.Events.UI;
using VRMeeting.sceneAssetBundle;

public class AssetBundleReDownloadlController : MonoBehaviour
{
    [SerializeField] private GameObject DownloadAssetsWarningDialog;
    [SerializeField] private TextMeshProUGUI contentText;

    private void OnEnable()
    {
        EventBus.StartListeningEvent<AssetBundleShowDownloadErrorEvent>(OnAssetBundleShowDownloadError);

        if(ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.IsDownloadResError)
        {
            Debug.Log($"[AssetBundleReDownloadlController]:[OnEnable]: VRMeetingScenesAssetBundleManager.Instance.IsDownloadError : {ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.DownloadErrorStringKey}");
            DownloadAssetsWarningDialog.SetActive(true);
            // The stored key is resolved through LanguageManager, so the text follows the current
            // language.
            contentText.text = LanguageManager.Instance.GetTextValue(ManagerComponent<VRMeetingScenesAssetBundleManager>.Instance.DownloadErrorStringKey);
        }

    }

    private void OnDisable()
    {
        EventBus.StopListeningEvent<AssetBundleShowDownloadErrorEvent>(OnAssetBundleShowDownloadError);
    }

    private void OnAssetBundleShowDownloadError(AssetBundleShowDownloadErrorEvent theEvent)
    {
        Debug.Log($"[AssetBundleReDownloadlController]:[OnAssetBundleShowDownloadError]: {theEvent.enablePanel} : {theEvent.contentKey}");
        DownloadAssetsWarningDialog.SetActive(theEvent.enablePanel);
        // The text is looked up even when enablePanel is false, so a hide event still needs a
        // contentKey.
        contentText.text = LanguageManager.Instance.GetTextValue(theEvent.contentKey);

    }

    public void OnClickReDownload()
    {
        Debug.Log($"[AssetBundleReDownloadlController][OnClickReDownload]");
        DownloadAssetsWarningDialog.SetActive(false);
        // The dialog is hidden before the retry event goes out, so a new failure raised during
        // that event can show it again.
        EventBus.TriggerEvent(new AssetBundleConfirmReDownloadCommonResEvent());
    }

    public void OnClickQuitAPP()
    {
        Debug.Log($"[AssetBundleReDownloadlController][OnClickQuitAPP]");
        VRMeetingErrorHandlingManager.instance.StopApplication();
    }

}
