// Stand-in for the Sos streaming package's StreamingModel component: one streamed model. Nothing is downloaded or drawn;
// on Start it reports loaded when it has a source url and failed when it has none.
using System;
using UnityEngine;

public class StreamingModel : MonoBehaviour
{
    [Serializable]
    public class RuntimeOptions
    {
        public int qualityPriority;
    }

    public string sourceUrl;
    public StreamController streamController;
    public Sos.NormalsMode normals = Sos.NormalsMode.Import;
    public bool lightProbeUsage;
    public RuntimeOptions StreamingRuntimeOptionsSettings = new RuntimeOptions();

    private Action loadedCallback;
    private Action<Exception> loadFailedCallback;

    public bool IsLoaded { get; private set; }

    public void SetLoadedCallback(Action inCallback) { loadedCallback = inCallback; }
    public void SetLoadFailedCallback(Action<Exception> inCallback) { loadFailedCallback = inCallback; }

    private void Start()
    {
        if (string.IsNullOrEmpty(sourceUrl))
        {
            loadFailedCallback?.Invoke(new Exception("No source url"));
            return;
        }
        IsLoaded = true;
        loadedCallback?.Invoke();
    }
}
