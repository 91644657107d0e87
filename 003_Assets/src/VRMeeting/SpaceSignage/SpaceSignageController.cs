/*
 * Runs one space signage board. A click opens a file browser panel beside the board. A chosen
 * image is shown on the board's preview Image and saved to the server through SpaceSignageDevice,
 * keyed by the PeresistentUniqueID. SpaceSignageUpdateEvents for this room and this board's ID
 * download the image URL and show it the same way. SetImage keeps one copied texture and sprite
 * alive at a time and destroys the previous pair. A video path requests HLS data for a chosen
 * file, and SetVideoAndPlay attaches a MovieTexture player to the video preview object.
 */
using CommonComponent;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using VRMeeting.Data;
using VRMeeting.Events;
using VRMeeting.Events.UI;
using VRMeeting.PDS.UI.ContentWindow;
using VRMeeting.WebRequest;

namespace VRMeeting.SpaceSignage
{
    public class SpaceSignageController : MonoBehaviour
    {
        [SerializeField]
        private PeresistentUniqueID idController = null;

        [SerializeField]
        private GameObject preViewImageObj = null;

        [SerializeField]
        private GameObject preViewVideoObj = null;

        [SerializeField]
        private GameObject fileBrowserPanelPrefab = null;

        /// <summary>
        /// File categories handed to the file browser through GetCategoryList.
        /// </summary>
        [SerializeField]
        private List<FileCategory> listFileCategory = new List<FileCategory>();

        private SpaceSignageDevice spaceSignageDevice = null;

        /// <summary>
        /// Preview size captured in Start; every new sprite resets the Image to this size, whatever
        /// the texture's dimensions.
        /// </summary>
        private Vector2 initImageBoardSize = Vector2.zero;

        /// <summary>
        /// Created once on the first click and reused, so later clicks only move it and
        /// reinitialise it.
        /// </summary>
        private GameObject  fileBrowserPanel = null;
        private Texture2D tempTexture = null;
        private Sprite tempSprite = null;

        private JalveVik.MovieTexture movieTexture = null;

        // Start is called before the first frame update
        void Start()
        {
            if (preViewImageObj != null)
            {
                preViewImageObj.SetActive(false);
                // Read before any sprite is assigned, so it is the size the Image has in the
                // scene.
                initImageBoardSize = preViewImageObj.GetComponent<Image>().rectTransform.sizeDelta;
            }

            if (preViewVideoObj != null)
            {
                preViewVideoObj.SetActive(false);
            }
        }

        private void OnEnable()
        {
            // Subscription lasts only while the component is enabled, so a disabled board ignores
            // updates.
            EventBus.StartListeningEvent<SpaceSignageUpdateEvent>(OnSpaceSignageUpdateEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<SpaceSignageUpdateEvent>(OnSpaceSignageUpdateEvent);
        }

        private void OnSpaceSignageUpdateEvent(SpaceSignageUpdateEvent theEvent)
        {
            // Updates from a room other than the current file room are ignored, and within the
            // room only the one whose objID equals this board's ID is applied.
            if (VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token != theEvent.roomToken) { return; }

            if (theEvent.objID == idController.ID)
            {
                Debug.Log("[SpaceSignageController]:[OnSpaceSignageUpdateEvent]");
                StartCoroutine(RequestTexture(theEvent.imageURL));
            }
        }

        private IEnumerator RequestTexture(string sURL)
        {
            UnityWebRequest www = UnityWebRequestTexture.GetTexture(sURL);
            yield return www.SendWebRequest();

            if (www.result != UnityWebRequest.Result.Success)
            {
                Debug.LogError("[SpaceSignageController]:[RequestTexture]:" + www.error);
            }
            else
            {
                Debug.LogError("[SpaceSignageController]:[RequestTexture]: Success");
                // The downloaded texture is handed to SetImage, which displays a copy of it rather
                // than this texture itself.
                tempTexture = DownloadHandlerTexture.GetContent(www);
                SetImage(tempTexture);
            }
        }

        public List<FileCategory> GetCategoryList()
        {
            return listFileCategory;
        }

        public void OnClickSpaceSignageBtn()
        {
            Debug.Log("[SpaceSignageController]:[OnClickSpaceSignageBtn]");
            CreateFileBrowser();
        }

        private void CreateFileBrowser()
        {
            Debug.Log("[SpaceSignageController]:[CreateFileBrowser]");
            if (fileBrowserPanelPrefab == null)
            {
                Debug.LogError("[SpaceSignageController]:[CreateFileBrowser]: The UI prefab is null");
                return;
            }

            float panelHeight = 0.5f;
            float distanceToController = 0.25f;

            // dir is not renormalised after y is zeroed, so a tilted board gives a shorter
            // horizontal offset.
            Vector3 dir = -transform.forward;   // forward is toward the screen UI, so backward is toward the controller
            dir.y = 0f;

            Vector3 pos = transform.position;
            pos = new Vector3(pos.x, pos.y + panelHeight, pos.z);
            // The offset is applied here and again below, so the panel sits 0.5 units out in
            // total. For example, a board at (0,1,0) facing +z puts the panel at (0,1.5,-0.5).
            pos += dir * distanceToController;

            if (fileBrowserPanel == null)
            {
                fileBrowserPanel = GameObject.Instantiate(fileBrowserPanelPrefab);
            }
            fileBrowserPanel.transform.position = pos + dir * distanceToController;
            // Looks at a point one step back along -dir, so the panel's forward matches the
            // board's horizontal forward.
            fileBrowserPanel.transform.LookAt(fileBrowserPanel.transform.position - dir);

            SpaceSignageFileBrowserController spaceSignageFileBrowserController = fileBrowserPanel.GetComponent<SpaceSignageFileBrowserController>();
            if (spaceSignageFileBrowserController != null)
            {
                spaceSignageFileBrowserController.InitBrowserControllerAndCreateFileObjs(this);
            }
            else
            {
                Debug.LogWarning("[SpaceSignageController]:[CreateFileBrowser]: The SpaceSignageFileBrowserController is null");
            }
        }

        /// <summary>
        /// The image is shown locally first, from the given texture or by downloading sURL when the
        /// texture is null. The server save then needs a non-empty ID and a SpaceSignageDevice,
        /// found once by scene search and cached; if either is missing, the image stays shown but
        /// is not saved.
        /// </summary>
        public void SetImageAndSaveToServer(string sURL, Texture2D theTexture)
        {
            Debug.Log("[SpaceSignageController]:[SetImageAndSaveToServer]");
            if (theTexture != null)
            {
                SetImage(theTexture);
            }
            else
            {
                StartCoroutine(RequestTexture(sURL));
            }

            if (idController == null)
            {
                Debug.LogError("[SpaceSignageController]:[SetImageAndSaveToServer]: idController == null");
                return;
            }

            if (string.IsNullOrEmpty(idController.ID))
            {
                Debug.LogError("[SpaceSignageController]:[SetImageAndSaveToServer]: string.IsNullOrEmpty(idController.ID)");
                return;
            }

            if (spaceSignageDevice == null)
            {
                spaceSignageDevice = GameObject.FindObjectOfType<SpaceSignageDevice>();
            }

            if (spaceSignageDevice == null)
            {
                Debug.LogError("[SpaceSignageController]:[SetImageAndSaveToServer]: Error: spaceSignageDevice == null");
                return;
            }

            Debug.Log("[SpaceSignageController]:[SetImageAndSaveToServer]: save to server");
            spaceSignageDevice.SendSpaceSignageImageToServer(idController.ID, sURL, "", null);
        }

        private void SetImage(Texture2D theTexture)
        {
            Image tempImage = preViewImageObj.GetComponent<Image>();
            if (tempImage != null)
            {
                Debug.Log("[SpaceSignageController]:[SetImage]: from Image");
                // Destroys the previous sprite and its texture copy, unless that texture is the
                // one being shown now, so only one copy and sprite stay alive.
                if (tempSprite != null)
                {
                    Texture2D oldTexture = tempSprite.texture;
                    Destroy(tempSprite);
                    if (oldTexture != null && oldTexture != theTexture)
                    {
                        Destroy(oldTexture);
                    }
                    tempSprite = null;
                }
                // Copies the pixels into a new texture of the same size and format without
                // mipmaps, and the sprite is built on this copy.
                tempTexture = new Texture2D(theTexture.width, theTexture.height, theTexture.format, false);
                tempTexture.LoadRawTextureData(theTexture.GetRawTextureData());
                tempTexture.Apply();

                tempSprite = Sprite.Create(tempTexture, new Rect(0, 0, theTexture.width, theTexture.height), new Vector2(0.5f, 0.5f), 100.0f);
                tempImage.sprite = tempSprite;
                tempImage.rectTransform.sizeDelta = initImageBoardSize;
                preViewImageObj.SetActive(true);
                return;
            }

            Debug.LogWarning("[SpaceSignageController]:[SetImage]:from Image: There is no image component");
        }

        /// <summary>
        /// Wraps the file data and asks for the movie's HLS data by file name and folder; the
        /// result comes back through the two callbacks below.
        /// </summary>
        public void SetVideoAndSaveToServer(FileOpUiEvents.SingleFileData theFileData)
        {
            // Get hls URL
            PDSMovDataPackage pdsMovDataPackage = new PDSMovDataPackage(theFileData);
            WebRequestPersonalVideoHelper personalHelper = new WebRequestPersonalVideoHelper();
            personalHelper.RequestMovieFileHlsData(pdsMovDataPackage.fileData.name, pdsMovDataPackage.fileData.underFolder,
                OnRequestMovieHlsComplete, OnRequestMovieHlsError);
        }

        private void OnRequestMovieHlsError(string inStr)
        {
            Debug.LogError("[SpaceSignageController]:[OnRequestMovieHlsError]: " + inStr);
        }

        private void OnRequestMovieHlsComplete(MovieHlsData movieHlsData)
        {
            Debug.Log("[SpaceSignageController]:[OnRequestMovieHlsComplete]");
        }

        /// <summary>
        /// Replaces any earlier player component with a fresh MovieTexture set up for local and HLS
        /// streams. It shows the video object, keeps only this controller's error handler and plays
        /// the HLS URL for the asset.
        /// </summary>
        private void SetVideoAndPlay(MovieHlsData movieHlsData)
        {
            Debug.Log("[SpaceSignageController]:[SetVideoAndPlay]");
            if (movieHlsData == null)
            {
                Debug.LogError("[SpaceSignageController]:[SetVideoAndPlay]: Error: movieHlsData == null");
                return;
            }

            if (preViewVideoObj == null)
            {
                Debug.LogWarning("[SpaceSignageController]:[SetVideoAndPlay]: Warning: preViewVideoObj == null");
                return;
            }

            if (movieTexture != null)
            {
                Destroy(movieTexture);
                movieTexture = null;
            }

            movieTexture = preViewVideoObj.AddComponent<JalveVik.MovieTexture>();
            movieTexture.Init(JalveVik.IMediaPlayer.StreamProtocol.LocalAndHLS);

            if (movieTexture == null)
            {
                Debug.LogWarning("[SpaceSignageController]:[SetVideoAndPlay]: Warning: movieTexture == null");
                return;
            }

            preViewVideoObj.SetActive(true);

            movieTexture.RemoveAllErrorEvent();
            movieTexture.AddErrorEvent(OnMediaPlayerError);
            movieTexture.SetVideoUrl(movieHlsData.GetHlsFullUrl(), true, movieHlsData.assetInfoId, false);
            movieTexture.Play();
        }

        public void OnMediaPlayerError(object sender, JalveVik.IMediaPlayer.ErrorCode errorCode)
        {

        }
    }
}
