using UnityEngine;

namespace VRMeeting.Menu
{
    /// <summary>
    /// Shows a shared PDF page on the big screen. With the scaled viewer, the page is panned and zoomed as the presenter did.
    /// </summary>
    public class PdfMenuController : DisplayScreenMenuController
    {
        private PdfMenuModel pdfMenuModel;
        private PdfMenuView pdfMenuView;
        /// <summary>
        /// Callback of the latest download ShowPdf. A newer call replaces it, and it is cleared
        /// once run, so it fires at most once.
        /// </summary>
        private CallbackDefs.VoidDelegate showPdfCallback;

        /// <summary> Whether the page is shown through the scaled viewer (pan and zoom). </summary>
        public bool SetupWithScaleViewer { get; set; }

        /// <summary>
        /// Reuses a PdfMenuModel already on the object, otherwise adds one.
        /// </summary>
        protected override void CreateMenuModel()
        {
            pdfMenuModel = GetComponent<PdfMenuModel>();
            if (null == pdfMenuModel)
            {
                pdfMenuModel = gameObject.AddComponent<PdfMenuModel>();
            }
        }

        protected override void SetMenuView(MenuView view)
        {
            base.SetMenuView(view);
            // This is null when the view is not a PdfMenuView, so every use checks it.
            pdfMenuView = view as PdfMenuView;
        }

        public override Texture GetTexture()
        {
            // With the scaled viewer the screen shows the viewer's output instead of the base
            // texture.
            if (SetupWithScaleViewer && null != ScaledViewer.instance)
            {
                return ScaledViewer.instance.GetOutputTexture();
            }
            return base.GetTexture();
        }

        /// <summary> Downloads the page and shows it at the given pan and zoom. </summary>
        public void ShowPdf(string filename, string underFolder, int pageIndex, float moveX, float moveY, float scale,
            CallbackDefs.VoidDelegate inCb = null, string otherShareBlobUrl = null)
        {
            showPdfCallback = inCb;
            pdfMenuModel.ShowPdf(filename, underFolder, pageIndex, moveX, moveY, scale, OnPdfPageDownloaded, otherShareBlobUrl);
        }

        /// <summary> Shows a page already at hand at the given pan and zoom. </summary>
        public void ShowPdf(Texture texture, float moveX, float moveY, float scale)
        {
            pdfMenuModel.MoveX = moveX;
            pdfMenuModel.MoveY = moveY;
            pdfMenuModel.Scale = scale;
            if (null != pdfMenuView)
            {
                pdfMenuView.SetTexture(texture);
            }
            ApplyScaledViewer();
        }

        public void StopPdf()
        {
            if (null != pdfMenuView)
            {
                pdfMenuView.StopPdf();
            }
        }

        private void OnPdfPageDownloaded(byte[] data, string landingPath)
        {
            // Unity null check: the download can finish after this component was destroyed. Then
            // nothing is shown and the callback is dropped.
            if (this == null)
            {
                return;
            }
            if (null != pdfMenuView)
            {
                pdfMenuView.SetDisplayTexture(data);
            }
            ApplyScaledViewer();
            // Cleared before invoking, so a ShowPdf made from inside the callback keeps its own
            // callback.
            CallbackDefs.VoidDelegate cb = showPdfCallback;
            showPdfCallback = null;
            cb?.Invoke();
        }

        private void ApplyScaledViewer()
        {
            // Copies the model's pan and zoom to the viewer, then refreshes its mini maps.
            if (SetupWithScaleViewer && null != ScaledViewer.instance)
            {
                ScaledViewer.instance.SetCameraStatus(new ScaledViewer.CamStatus(pdfMenuModel.MoveX, pdfMenuModel.MoveY, pdfMenuModel.Scale));
                ScaledViewer.instance.UpdateMinMaps();
            }
        }
    }
}
