/*
 * Previews a selected file in the file browser by picking a displayer from the file name's
 * extension and hiding the rest. ShowFilePreview tests the lowercased name against extension lists
 * in a fixed order. It hands the file to each configured displayer of the matching type and tells
 * it whether a thumbnail is available. SetFileBrowserRef passes the browser's GameObject to each
 * displayer. While the slot is enabled, a content window count change turns each picture, PDF,
 * slide and movie displayer's open button on or off against its limit. A name with no matching
 * extension, or no name at all, hides all displayers.
 */
using System;
using CommonComponent;
using UnityEngine;
using VRMeeting.Events.PDS.UI;
using static VRMeeting.Events.UI.FileOpUiEvents;

namespace VRMeeting.PDS.UI.Panel
{
     public class PDSPanelFileBrowserPreviewSlot : MonoBehaviour
    {
        /// <summary>
        /// Displayers are matched by runtime type, so the array can hold them in any order;
        /// ShowFileDisplayer skips null entries.
        /// </summary>
        [SerializeField]
        private PDSFileDisplayerBase[] fileDisplayers;

        /// <summary>
        /// Extensions are compared with EndsWith against the lowercased file name, so matching
        /// ignores case.
        /// </summary>
        private readonly String[] picFilenameExtensions = new string[] { ".jpg", ".jpeg", ".png", ".bmp", ".tif", ".tiff" };

        private readonly String[] pptFilenameExtensions = new string[] { ".ppt", "pptx" };

        /// <summary>
        /// Used instead of the HLS list when the debug manager's UseRtspStreaming is on; both lists
        /// contain ".ts" and ".264".
        /// </summary>
        private readonly String[] rtspFilenameExtensions = new string[] { ".ts", ".264" };

        /// <summary>
        /// Under HLS these eight extensions count as movies, including ".m3u8" playlists.
        /// </summary>
        private readonly String[] hlsFilenameExtensions = new string[] { ".ts", ".264", ".avi", ".mp4", ".mpg", ".mov", ".wmv", ".m3u8" };

        private readonly string[] pdfFilenameExtensions = new string[] { ".pdf" };

        private readonly string[] modelFilenameExtensions = new string[] { ".zip", ".ab", ".fbx", ".obj", ".glb", ".gltf" };

        private readonly string[] annotationFilenameExtensions = new string[] { ".txt" };

        private PDSPanelFileBrowserController fileBrowserRef;

        private void OnEnable()
        {
           // Subscribed only while enabled, so limit changes made while the slot is disabled are
           // not reflected until the next event after it is enabled again.
           EventBus.StartListeningEvent<PDSContentWindowNumChangedEvent>(OnPDSContentWindowNumChangedEvent);
        }

        private void OnDisable()
        {
           EventBus.StopListeningEvent<PDSContentWindowNumChangedEvent>(OnPDSContentWindowNumChangedEvent);
        }

        /// <summary>
        /// The event's contents are not read; each call queries the window number manager again.
        /// Pictures, PDFs and slides check their own private limits, movies a combined private and
        /// published limit, and other displayers such as model or annotation ones keep their button
        /// state.
        /// </summary>
        private void OnPDSContentWindowNumChangedEvent(PDSContentWindowNumChangedEvent inEvent)
        {
            // Disable the open button when the number limit is over
            for (int i = 0; i < fileDisplayers.Length; ++i)
            {
                // 1. images
                if (fileDisplayers[i] is PDSFileDisplayerForPic)
                {
                    if (CommonComponent.ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPrivatePicNumberLimit())
                    {
                        UnityEngine.Debug.Log("[PDSPanelFileBrowserPreviewSlot][OnPDSContentWindowNumChangedEvent] Over limit, disable the open button");
                        fileDisplayers[i].EnableOpenBtn(false);
                    }
                    else
                    {
                        UnityEngine.Debug.Log("[PDSPanelFileBrowserPreviewSlot][OnPDSContentWindowNumChangedEvent] Not over limit, enable the open button");
                        fileDisplayers[i].EnableOpenBtn(true);
                    }
                }

                // 2. pdfs
                else if (fileDisplayers[i] is PDSFileDisplayerForPdf)
                {
                    if (CommonComponent.ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPrivatePdfNumberLimit())
                    {
                        UnityEngine.Debug.Log("[PDSPanelFileBrowserPreviewSlot][OnPDSContentWindowNumChangedEvent] Over limit, disable the open button");
                        fileDisplayers[i].EnableOpenBtn(false);
                    }
                    else
                    {
                        UnityEngine.Debug.Log("[PDSPanelFileBrowserPreviewSlot][OnPDSContentWindowNumChangedEvent] Not over limit, enable the open button");
                        fileDisplayers[i].EnableOpenBtn(true);
                    }
                }

                // 3. ppts
                else if (fileDisplayers[i] is PDSFileDisplayerForPpt)
                {
                    if (CommonComponent.ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPrivatePptNumberLimit())
                    {
                        UnityEngine.Debug.Log("[PDSPanelFileBrowserPreviewSlot][OnPDSContentWindowNumChangedEvent] Over limit, disable the open button");
                        fileDisplayers[i].EnableOpenBtn(false);
                    }
                    else
                    {
                        UnityEngine.Debug.Log("[PDSPanelFileBrowserPreviewSlot][OnPDSContentWindowNumChangedEvent] Not over limit, enable the open button");
                        fileDisplayers[i].EnableOpenBtn(true);
                    }
                }

                // 4. movies
                else if (fileDisplayers[i] is PDSFileDisplayerForMov)
                {
                    if (CommonComponent.ManagerComponent<VRMeetingPDSContentWindowNumManager>.Instance.IsOverPrivateAndPublishedMovNumberLimit())
                    {
                        UnityEngine.Debug.Log("[PDSPanelFileBrowserPreviewSlot][OnPDSContentWindowNumChangedEvent] Over limit, disable the open button");
                        fileDisplayers[i].EnableOpenBtn(false);
                    }
                    else
                    {
                        UnityEngine.Debug.Log("[PDSPanelFileBrowserPreviewSlot][OnPDSContentWindowNumChangedEvent] Not over limit, enable the open button");
                        fileDisplayers[i].EnableOpenBtn(true);
                    }
                }
            }
        }

        /// <summary>
        /// Call this before showing previews; each displayer gets the browser's GameObject as its
        /// parent panel.
        /// </summary>
        public void SetFileBrowserRef(PDSPanelFileBrowserController inFileBrowser)
        {
            fileBrowserRef = inFileBrowser;

            for(int i=0; i<fileDisplayers.Length; ++i)
            {
                fileDisplayers[i].SetParentPanelGameObject(fileBrowserRef.gameObject);
            }
        }

        public PDSPanelFileBrowserController GetFileBrowserRef()
        {
            return fileBrowserRef;
        }

        /// <summary>
        /// The first matching check wins, in the order slides, models, movies, pictures, PDFs,
        /// annotations; for example "Report.PDF" fails the first four checks and reaches the PDF
        /// displayer.
        /// </summary>
        public void ShowFilePreview(SingleFileData inData)
        {
            UnityEngine.Debug.Log("[PDSPanelFileBrowserPreviewSlot][ShowFilePreview]");

            string name = inData.name;

            // A null or empty name hides every displayer and logs an error instead of choosing
            // one.
            if (!string.IsNullOrEmpty(name))
            {
                if(IsPptExtFilename(name))
                {
                    ShowFileDisplayer<PDSFileDisplayerForPpt>(inData);
                    return;
                }


                if (Is3DModelExtFilename(name))
                {
                    ShowFileDisplayer<PDSFileDisplayerForModel>(inData);
                    return;
                }

                // Which extensions count as movies depends on the streaming mode: "clip.mp4" is a
                // movie under HLS, but with RTSP on it matches none of the lists and ends in
                // HideAllFileDisplayer.
                if (IsMovieExtFilename(name))
                {
                    ShowFileDisplayer<PDSFileDisplayerForMov>(inData);
                    return;
                }

                if (IsPictureExtensionFilename(name))
                {
                    ShowFileDisplayer<PDSFileDisplayerForPic>(inData);
                    return;
                }

                if (IsPdfExtFilename(name))
                {
                    ShowFileDisplayer<PDSFileDisplayerForPdf>(inData);
                    return;
                }

                // Annotations are tried last; only names ending in ".txt" reach this displayer.
                if(IsAnnotationExtFilename(name))
                {
                    ShowFileDisplayer<PDSFileDisplayerForAnnotation>(inData);
                    return;
                }

                // An unknown extension leaves nothing visible rather than keeping the previous
                // preview.
                HideAllFileDisplayer();
                UnityEngine.Debug.LogError("[PDSPanelFileBrowserPreviewSlot][ShowFilePreview] The file format is still not handled");
            }
            else
            {
                HideAllFileDisplayer();
                UnityEngine.Debug.LogError("[PDSPanelFileBrowserPreviewSlot][ShowFilePreview] File name is null or empty");
            }
        }

        public void StopLoadingPreview()
        {

        }

        /// <summary>
        /// Shows each non-null displayer that is a T, including subclasses of T, and hides every
        /// other non-null one.
        /// </summary>
        private void ShowFileDisplayer<T>(SingleFileData inFileData) where T : PDSFileDisplayerBase
        {
            UnityEngine.Debug.Log("[PDSPanelFileBrowserPreviewSlot][ShowFileDisplayer] Try to show file displayer : "+ typeof(T).ToString());

            for (int i=0;i < fileDisplayers.Length;++i)
            {
                if(null != fileDisplayers[i])
                {
                    if(fileDisplayers[i] is T)
                    {
                        // The flag is set when a thumbnail blob service URL is present or a
                        // non-empty S3 key is given; either is enough, and with no URL and a null
                        // or empty key the displayer is told not to use a thumbnail.
                        bool containThumbnailFlag = false;

                        if (inFileData.blobData.thumbnailBlobServiceURL != null)
                        {
                            UnityEngine.Debug.Log("[PDSPanelFileBrowserPreviewSlot][ShowFileDisplayer] The file has thumbnail url, use it");
                            containThumbnailFlag = true;
                        }

                        if (!string.IsNullOrEmpty(inFileData.thumbnailS3Key))
                        {
                            UnityEngine.Debug.Log("[PDSPanelFileBrowserPreviewSlot][ShowFileDisplayer] The file has thumbnail s3 key, use it");
                            containThumbnailFlag = true;
                        }

                        // The second argument is always passed as null here.
                        fileDisplayers[i].Show(inFileData, null, inUseThumbnail : containThumbnailFlag);
                    }
                    else
                    {
                        fileDisplayers[i].Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Used when no displayer fits the file; it calls Hide on every entry of the array.
        /// </summary>
        public void HideAllFileDisplayer()
        {
            UnityEngine.Debug.Log("[PDSPanelFileBrowserPreviewSlot][HideAllFileDisplayer]");

            for (int i = 0; i < fileDisplayers.Length; ++i)
           {
                fileDisplayers[i].Hide();
            }
        }

        /// <summary>
        /// Reads the debug flag on each call, so switching the streaming mode affects the next
        /// preview.
        /// </summary>
        private bool IsMovieExtFilename(String inFilename)
        {
            if(VRMeetingDebugManager.instance.UseRtspStreaming)
            {
                return IsRtspMovieExtFilename(inFilename);
            }
            else
            {
                return IsHlsMovieExtFilename(inFilename);
            }
        }

        /// <summary>
        /// Each extension check lowercases the name for every entry and returns true at the first
        /// entry the name ends with, or false when none matches.
        /// </summary>
        private bool IsRtspMovieExtFilename(String inFilename)
        {
            for (int i = 0; i < rtspFilenameExtensions.Length; i++)
            {
                if (inFilename.ToLower().EndsWith(rtspFilenameExtensions[i]))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsHlsMovieExtFilename(String inFilename)
        {
            for (int i = 0; i < hlsFilenameExtensions.Length; i++)
            {
                if (inFilename.ToLower().EndsWith(hlsFilenameExtensions[i]))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsPictureExtensionFilename(string inFilename)
        {
            for (int i = 0; i < picFilenameExtensions.Length; i++)
            {
                if (inFilename.ToLower().EndsWith(picFilenameExtensions[i]))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsPdfExtFilename(string inFilename)
        {
            for (int i = 0; i < pdfFilenameExtensions.Length; i++)
            {
                if (inFilename.ToLower().EndsWith(pdfFilenameExtensions[i]))
                {
                    return true;
                }
            }

            return false;
        }

        private bool IsAnnotationExtFilename(string inFilename)
        {
            for (int i = 0; i < annotationFilenameExtensions.Length; i++)
            {
                if (inFilename.ToLower().EndsWith(annotationFilenameExtensions[i]))
                {
                    return true;
                }
            }

            return false;
        }

        private bool Is3DModelExtFilename(string inFilename)
        {
            for (int i = 0; i < modelFilenameExtensions.Length; i++)
            {
                if (inFilename.ToLower().EndsWith(modelFilenameExtensions[i]))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The slide list holds ".ppt" and "pptx", so "Deck.PPTX" lowercases to "deck.pptx" and
        /// matches the second entry.
        /// </summary>
        private bool IsPptExtFilename(string inFilename)
        {
            for (int i = 0; i < pptFilenameExtensions.Length; i++)
            {
                if (inFilename.ToLower().EndsWith(pptFilenameExtensions[i]))
                {
                    return true;
                }
            }

            return false;
        }
    }
}
