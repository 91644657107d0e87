/*
 * Fills one selectable list row with an organization's name and logo. SetData lets the base class
 * store the data, reads it as VfbOrgInfoBasic and sets the display name. When an image URL is
 * present, it starts a download whose bytes are decoded into a texture and handed to the view.
 * Without a URL the view is asked to clear the image, but its SetImg ignores null, so any earlier
 * texture stays.
 */
using CommonComponent;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;
using TMPro;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events.UI;
using VRMeeting.Altatro.DynamicSession.UI.Events;
using VRMeeting.Altatro.VFB.OMC;
#pragma warning disable 618

namespace VRMeeting.Altatro.VFB.UI {
    public class VfbSingleSelectItemForOrgController : VfbSingleSelectItemController {
        [SerializeField]
        RawImage iconImg;
        
        public override void SetData(object inData)
        {
            Debug.Log("[VfbSingleSelectItemForOrgController][SetData][Enter]");
            base.SetData(inData);

            // The cast gives null when the base stored something other than VfbOrgInfoBasic, and
            // both branches below then take their fallback path.
            VfbOrgInfoBasic tempOrgInfo = this.data as VfbOrgInfoBasic;
            if (tempOrgInfo != null && !string.IsNullOrEmpty(tempOrgInfo.image))
            {
                Debug.Log("[VfbSingleSelectItemForOrgController][SetData] Try to download image, url length : " + tempOrgInfo.image.Length);
                DownloadImage(tempOrgInfo.image);
            }
            else
            {
                Debug.Log("[VfbSingleSelectItemForOrgController][SetData] No image");
                this.view.SetImg(null);
            }

            if (tempOrgInfo != null)
            {
                this.view.SetDisplayName(tempOrgInfo.name);
            }
            else
            {
                Debug.LogError("[VfbSingleSelectItemForOrgController][SetData] tempOrgInfo is null");
            }
            
            Debug.Log("[VfbSingleSelectItemForOrgController][SetData][Leave]");
        }

        void DownloadImage(string inUrl)
        {
            Debug.Log("[VfbSingleSelectItemForOrgController][DownloadImage][Enter]");
            var tempWebServiceHelper = new VrMeetingWebServiceHelper();
            // Both completion overloads are passed, but only the byte overload builds the texture;
            // the string one just logs. The error handler only logs, so a failed download leaves
            // the image unchanged.
            tempWebServiceHelper.DownloadFromUrl(inUrl, null, OnDownloadFromUrlComplete, OnDownloadFromUrlComplete,
                OnDownloadPosterTextureError, inTimeout: 60);
            Debug.Log("[VfbSingleSelectItemForOrgController][DownloadImage][Leave]");
        }

        void OnDownloadFromUrlComplete(string inStr)
        {
            Debug.Log("[VfbSingleSelectItemForOrgController][OnDownloadFromUrlComplete] inStr : " + inStr);
        }
        
        void OnDownloadFromUrlComplete(byte[] inBytes, string inPath)
        {
            Debug.Log("[VfbSingleSelectItemForOrgController][OnDownloadFromUrlComplete] bytes : " + (null == inBytes ? 0 : inBytes.Length));
            // An empty or missing payload is logged and ignored, so the row keeps whatever texture
            // it already had.
            if (null == inBytes || inBytes.Length == 0)
            {
                Debug.LogError("[VfbSingleSelectItemForOrgController][OnDownloadFromUrlComplete] Downloaded image is corrupted");
                return;
            }
            
            // The 2x2 size is only a starting value: LoadImage resizes the texture to the decoded
            // image, and passing true marks it non-readable so the CPU copy is released after
            // upload.
            var tempTexture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
            tempTexture.LoadImage(inBytes, true);
            this.view.SetImg(tempTexture);
         }

        void OnDownloadPosterTextureError(string inErr)
        {
            Debug.LogError("[VfbSingleSelectItemForOrgController][OnDownloadFromUrlComplete] inErr : " + inErr);
        }
        
    }
}
