using CommonComponent;
using UnityEngine;

namespace VRMeeting.SpaceInteract
{
    /// <summary>
    /// Links one interactive item to an external web page. It counts as executing from OpenWeb
    /// until CloseWeb, which runs through the controller action or a CloseWebEvent.
    /// </summary>
    public class SpaceInteractWebController : SpaceInteractObjectBase
    {
        private string url = "";
        private Vector3 sourcePos;
        private Vector3 sourceRot;
        private Vector3 sourceSca;
        private bool isExecuting = false;

        private void OnEnable()
        {
            // Only enabled controllers hear CloseWebEvent. A disabled one keeps its isExecuting
            // value until it is enabled again.
            EventBus.StartListeningEvent<CloseWebEvent>(OnCloseWebEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<CloseWebEvent>(OnCloseWebEvent);
        }

        protected override bool IsExecuting()
        {
            return isExecuting;
        }

        /// <summary>
        /// Opening a page has no timeline, so the playing time is always zero.
        /// </summary>
        protected override double GetPlayingTime()
        {
            return 0.0;
        }

        private void OnCloseWebEvent(CloseWebEvent evt)
        {
            CloseWeb();
        }

        public void SetSource(int nId, Transform parent, GameObject goBtn, string sourceUrl, Vector3 pos, Vector3 ro, Vector3 sca)
        {
            Debug.Log("[SpaceInteractWebController]:[SetSource]: " + sourceUrl);
            // OpenWeb is the execute action and CloseWeb is the stop action.
            SetControllerActions(nId.ToString(), OpenWeb, null, CloseWeb);
            SetBtnClickListener(goBtn);
            transform.SetParent(parent);
            transform.localPosition = Vector3.zero;
            transform.localEulerAngles = Vector3.zero;
            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

            url = sourceUrl;
            sourcePos = pos;
            sourceRot = ro;
            sourceSca = sca;
        }

        public void OpenWeb()
        {
            // A missing URL leaves isExecuting unchanged.
            if (string.IsNullOrEmpty(url))
            {
                Debug.LogError("[SpaceInteractWebController]:[OpenWeb]: url is null or empty");
                return;
            }

            Debug.Log("[SpaceInteractWebController]:[OpenWeb]: " + url);
            // Application.OpenURL gives the URL to the platform and returns at once. Nothing
            // reports the page closing, so this flag stays true until CloseWeb.
            isExecuting = true;
            Application.OpenURL(url);
        }

        public void CloseWeb()
        {
            isExecuting = false;
        }
    }
}
