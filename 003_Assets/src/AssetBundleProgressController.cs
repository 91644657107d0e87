/*
 * Shows asset-bundle download progress on two panels, one for agenda resources and one for room
 * resources, driven entirely by EventBus events. A show event toggles both panels together. Each
 * progress event writes a percentage label and a scrollbar size to whichever panels are active at
 * that moment. Subscriptions exist only between OnEnable and OnDisable, so an inactive object
 * misses updates sent while it was off.
 */
using CommonComponent;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using VRMeeting.Events.UI;
using VRMeeting.sceneAssetBundle;

public class AssetBundleProgressController : MonoBehaviour
{
    /// <summary>
    /// 議程的資源
    /// </summary>
    [SerializeField] private GameObject agendaResDownloadRoot;
    [SerializeField] private TextMeshProUGUI ProgressValue;
    [SerializeField] private Scrollbar ProgressBar;

    /// <summary>
    /// 房間的資源
    /// </summary>
    [SerializeField] private GameObject roomResDownloadRoot;
    [SerializeField] private TextMeshProUGUI roomProgressValue;
    [SerializeField] private Scrollbar roomProgressBar;

    private void OnEnable()
    {
        EventBus.StartListeningEvent<AssetBundleShowResDownloadEvent>(OnAssetBundleShowResDownload);
        EventBus.StartListeningEvent<AssetBundleResDownloadProgressEvent>(OnAssetBundleResDownloadProgress);
    }

    private void OnDisable()
    {
        EventBus.StopListeningEvent<AssetBundleShowResDownloadEvent>(OnAssetBundleShowResDownload);
        EventBus.StopListeningEvent<AssetBundleResDownloadProgressEvent>(OnAssetBundleResDownloadProgress);
    }

    private void OnAssetBundleShowResDownload(AssetBundleShowResDownloadEvent theEvent)
    {
        agendaResDownloadRoot.SetActive(theEvent.enablePanel);
        roomResDownloadRoot.SetActive(theEvent.enablePanel);
    }

    private void OnAssetBundleResDownloadProgress(AssetBundleResDownloadProgressEvent theEvent)
    {
        // Progress is taken as a 0..1 fraction and truncated, so 0.999 shows 99 and 1.2 becomes
        // 120, which is clamped to 100 below; values under zero are not clamped.
        int data = (int)(theEvent.progress * 100);
        if(data > 100)
        {
            data = 100;
        }

        if (agendaResDownloadRoot.activeSelf)
        {
            ProgressValue.text = data.ToString() + " %";
            // The bar gets the raw fraction rather than the clamped integer; Unity's Scrollbar
            // clamps size to 0..1 itself.
            ProgressBar.size = theEvent.progress;
        }
        if (roomResDownloadRoot.activeSelf)
        {
            roomProgressValue.text = data.ToString() + " %";
            roomProgressBar.size = theEvent.progress;
        }
    }
}
