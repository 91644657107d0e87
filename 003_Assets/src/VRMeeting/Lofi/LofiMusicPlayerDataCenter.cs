/*
 * Chooses, loads and edits the song list of one MusicInPersonalSpaceController, which it creates
 * from a prefab and keeps in a static field. On Awake it gives that controller to the player
 * handlers and then picks a source. One source is a file-list request whose matching files turn
 * default songs into media-player tracks. The other is a playlist request whose parsed,
 * newest-first result becomes userMusics. Playlist fetch, add and remove share one busy flag, so
 * while one of them waits for a response, later calls return without sending anything. Server
 * re-checks are parked in updatedMusics and reach the player only when ApplyNewMusicIfUpdated is
 * called.
 */
using SelteRen;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using VRMeeting.Data;
using VRMeeting.Session;
using VRMeeting.Events.UI;
using Debug = UnityEngine.Debug;

namespace VRMeeting.Lofi
{
    public class LofiMusicPlayerDataCenter : MonoBehaviour
    {
        /// <summary>
        /// Set in Awake. The instance getter falls back to a scene search only while this is unset.
        /// </summary>
        private static LofiMusicPlayerDataCenter musicPlayerDataCenter;
        /// <summary>
        /// Static, so a controller created by one instance is reused by later ones. OnDestroy
        /// clears it, which makes the next Awake build a fresh one.
        /// </summary>
        private static MusicInPersonalSpaceController musicInPersonalSpaceController;

        /// <summary>
        /// When true, SetMusicByRegion takes the file-list path whatever the region checks say. It
        /// only matters if set before Awake runs.
        /// </summary>
        public static bool ForceUseAzure = false;

        [SerializeField] private GameObject musicPrefab;
        [SerializeField] private LofiMusicPlayerHandler[] handlers;

        /// <summary>
        /// Starting track, used only when every fetched playlist entry matches a default song.
        /// </summary>
        [SerializeField] private string defaultMusicYouTubeId;

        /// <summary>
        /// Its entries are changed in place by SetMusicByDefault and OnGetFileListRequestComplete,
        /// so those changes persist on the shared Music objects.
        /// </summary>
        [SerializeField] public List<Music> defaultMusics;
        [SerializeField] private int defaultVolume = 20;

        /// <summary>
        /// Returns the Awake-assigned object or searches the scene for one. If no active component
        /// exists it logs an error and returns null.
        /// </summary>
        public static LofiMusicPlayerDataCenter instance
        {
            get
            {
                if (!musicPlayerDataCenter)
                {
                    musicPlayerDataCenter = FindObjectOfType(typeof(LofiMusicPlayerDataCenter)) as LofiMusicPlayerDataCenter;
                    if (!musicPlayerDataCenter)
                    {
                        Debug.LogError("There need to be one active LofiMusicPlayerDataCenter script on a GameObject in your scene.");
                    }
                }

                return musicPlayerDataCenter;
            }
        }

        private GameObject musicObj;

        public static EventHandler OnInited;

        /// <summary>
        /// The list last pushed to the player. SetMusicByPlaylist replaces it with a copy each
        /// time.
        /// </summary>
        public List<Music> userMusics;
        /// <summary>
        /// Scratch list reused by every playlist and add response and cleared before each parse. A
        /// callback that receives it must copy it before the next response arrives.
        /// </summary>
        private List<Music> tmpMusics;
        /// <summary>
        /// Non-null means a re-fetched playlist that differs from userMusics is waiting to be
        /// applied.
        /// </summary>
        private List<Music> updatedMusics;

        /// <summary>
        /// Set when the file-list path is chosen. After that, ReGetAndCheckPlaylistInfo sends
        /// nothing.
        /// </summary>
        private bool isGetFromAzureFile;
        /// <summary>
        /// Set after a successful add or remove and cleared by ApplyNewMusicIfUpdated.
        /// </summary>
        private bool isAddorRemoveMusic;

        /// <summary>
        /// Callbacks of the pending request. A new request overwrites them, which the busy flag
        /// prevents while one is in flight.
        /// </summary>
        private Action<List<Music>> getPlaylistCallback = null;
        private Action getPlaylistFailCallback = null;
        /// <summary>
        /// Busy flag shared by playlist fetch, add and remove. Only the response or error handlers
        /// clear it.
        /// </summary>
        private bool isGettingPlaylist = false;

        private Action<Music> addPlaylistCallback = null;
        private Action addPlaylistFailCallback = null;

        private Action removePlaylistCallback = null;
        private Action removePlaylistFailCallback = null;

        /// <summary>
        /// Returns null before any Awake has created the controller and after OnDestroy has cleared
        /// it.
        /// </summary>
        public static MusicInPersonalSpaceController GetMusicInPersonalSpaceInstance()
        {
            if (musicInPersonalSpaceController != null)
            {
                return musicInPersonalSpaceController;
            }

            return null;
        }


        /// <summary>
        /// True while a differing re-fetched list waits or an add or remove has happened since the
        /// last apply.
        /// </summary>
        public bool IsMusicUpdated
        {
            get
            {
                return (updatedMusics != null || isAddorRemoveMusic);
            }
        }

        private void Awake()
        {
            // Assigned first so the instance getter returns this object without a scene search
            // from here on.
            musicPlayerDataCenter = this;

            // The service address comes from the current room data and must be set before the web
            // requests started below.
            GrpcServiceUtils.WebViewHttpServiceAddress = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.webViewStreamingUrl;

            userMusics = new List<Music>();
            tmpMusics = new List<Music>();

            // The prefab is instantiated only when no controller survives from an earlier
            // instance. It is spawned at a fixed far-off position.
            if (musicInPersonalSpaceController == null)
            {
                musicObj = Instantiate(musicPrefab, new Vector3(-99f, -99f, -99f), Quaternion.identity);
                musicInPersonalSpaceController = musicObj.GetComponent<MusicInPersonalSpaceController>();
                musicObj.SetActive(true);
            }

            // Applied on every Awake, even when the controller is reused.
            musicInPersonalSpaceController.SetVolume(defaultVolume, true);

            // Handlers must subscribe to controller events before SetMusicByRegion starts
            // playback, or they would miss the first status change.
            Init();

            SetMusicByRegion();
        }

        /// <summary>
        /// Gives the shared controller to each handler, then raises the static OnInited with this
        /// object as sender.
        /// </summary>
        public void Init()
        {
            foreach (LofiMusicPlayerHandler item in handlers)
            {
                item.Init(musicInPersonalSpaceController);
            }

            OnInited?.Invoke(this, EventArgs.Empty);
        }


        /// <summary>
        /// Without forceReGetFromServer it returns the controller's current list at once. With it,
        /// a successful fetch replaces the playlist and is passed on, and a failure passes on the
        /// current list. If another request is in flight, the send returns early and neither
        /// callback runs.
        /// </summary>
        public void GetMusics(Action<List<Music>> callback, bool forceReGetFromServer = false)
        {
            if (!forceReGetFromServer)
            {
                callback?.Invoke(musicInPersonalSpaceController.GetMusics());
                return;
            }

            SendGetPlaylistInfoWebRequest((playlist) => {
                SetMusicByPlaylist(playlist);
                callback?.Invoke(playlist);
            }, ()=> {
                callback?.Invoke(musicInPersonalSpaceController.GetMusics());
            });
        }

        /// <summary>
        /// Takes the file-list path when IsChina is reported or ForceUseAzure is set. It also takes
        /// it when the country code is invalid and the profile location is China. Example: IsChina
        /// false, invalid code, profile in China gives the file-list path. Otherwise it fetches the
        /// playlist and falls back to SetMusicByDefault on failure.
        /// </summary>
        private void SetMusicByRegion()
        {
            Debug.Log(string.Format("[{0}][SetMusicByRegion] ForceUseAzure: {1}", this.GetType().Name, ForceUseAzure));
            if (VRMeetingDataManager.instance.IPData.IsChina() || ForceUseAzure)
            {
                Debug.Log(string.Format("[{0}][SetMusicByRegion] IPData IsChina, use azure", this.GetType().Name));
                isGetFromAzureFile = true;
                SendGetFileListInfoWebRequest();
                return;
            }
            else if (!VRMeetingDataManager.instance.IPData.IsContryCodeValid() && VRMeetingDataManager.instance.UsersData.Me.Profile.IsLocationChina())
            {
                Debug.Log(string.Format("[{0}][SetMusicByRegion] IsContryCodeValid false and IsLocationChina, use azure", this.GetType().Name));
                isGetFromAzureFile = true;
                SendGetFileListInfoWebRequest();
                return;
            }

            Debug.Log(string.Format("[{0}][SetMusicByRegion] is global, get playlist", this.GetType().Name));
            SendGetPlaylistInfoWebRequest((playlist) =>
            {
                SetMusicByPlaylist(playlist);
                // Example: if every fetched song matches a default, play starts at
                // defaultMusicYouTubeId with looping and random seek. A list with any custom song
                // starts at index 0 with both off.
                bool isAllDefaultMusics = IsAllDefaultMusic(playlist);
                int playIdx = 0;
                if (isAllDefaultMusics)
                {
                    // Must come after SetMusicByPlaylist, because the index is looked up in
                    // userMusics.
                    playIdx = GetPlayIdxByYouTubeId(defaultMusicYouTubeId);
                }
                SetPlayRules(isAllDefaultMusics);
                musicInPersonalSpaceController.PlayMusic(playIdx);
            }, SetMusicByDefault);
        }

        /// <summary>
        /// Fallback when the playlist request fails or cannot be parsed.
        /// </summary>
        private void SetMusicByDefault()
        {
            Debug.Log(string.Format("[{0}][SetMusicByDefault]", this.GetType().Name));
            foreach (Music nowDefaultMusic in defaultMusics)
            {
                // Auto entries become YouTube. Entries already set to another type keep it.
                if (nowDefaultMusic.Type == Music.MusicType.Auto)
                {
                    nowDefaultMusic.Type = Music.MusicType.YouTube;
                }
            }
            musicInPersonalSpaceController.SetIsRandomSeek(true);
            musicInPersonalSpaceController.SetIsLoop(true);
            musicInPersonalSpaceController.SetMusics(defaultMusics);
            musicInPersonalSpaceController.PlayMusic(0);
        }


        /// <summary>
        /// Destroys only the object this instance created, because musicObj stays null on an
        /// instance that reused an existing controller. Clearing the static makes the next Awake
        /// create a new one.
        /// </summary>
        private void OnDestroy()
        {
            Destroy(musicObj);
            musicObj = null;
            musicInPersonalSpaceController = null;
        }


        /// <summary>
        /// Pushes a pending re-fetched list to the player and clears both update markers. It
        /// returns early when nothing changed.
        /// </summary>
        public void ApplyNewMusicIfUpdated()
        {
            Debug.Log(string.Format("[{0}][ApplyNewMusicIfUpdated]", this.GetType().Name));
            if (!IsMusicUpdated)
            {
                Debug.Log(string.Format("[{0}][ApplyNewMusicIfUpdated] IsMusicUpdated false return", this.GetType().Name));
                return;
            }

            if(updatedMusics != null)
            {
                SetMusicByPlaylist(updatedMusics);
                updatedMusics = null;
            }
            isAddorRemoveMusic = false;

            Debug.Log(string.Format("[{0}][ApplyNewMusicIfUpdated] success apply new playlist", this.GetType().Name));
        }

        /// <summary>
        /// Drops any earlier pending list before re-fetching. The result is only stored by
        /// AfterReGetPlaylistInfo and does not play until ApplyNewMusicIfUpdated.
        /// </summary>
        public void ReGetAndCheckPlaylistInfo()
        {
            Debug.Log(string.Format("[{0}][ReGetAndCheckPlaylistInfo]", this.GetType().Name));
            updatedMusics = null;
            if (!isGetFromAzureFile)
            {
                Debug.Log(string.Format("[{0}][ReGetAndCheckPlaylistInfo] SendGetPlaylistInfoWebRequest", this.GetType().Name));
                SendGetPlaylistInfoWebRequest(AfterReGetPlaylistInfo, ReGetAndCheckPlaylistInfoFail);
            }
        }

        /// <summary>
        /// Exact, case-sensitive match on url against the current list.
        /// </summary>
        public bool IsMusicExist(string url)
        {
            return userMusics.Exists(x => x.url.Equals(url));
        }

        /// <summary>
        /// Compares with userMusics, and an identical list leaves updatedMusics null. The copy is
        /// needed because newMusics is the reused tmpMusics.
        /// </summary>
        private void AfterReGetPlaylistInfo(List<Music> newMusics)
        {
            Debug.Log(string.Format("[{0}][AfterReGetPlaylistInfo] set isGettingPlaylist true", this.GetType().Name));

            if (!IsMusicChanged(newMusics, userMusics))
            {
                Debug.Log(string.Format("[{0}::AfterReGetPlaylistInfo] IsMusicChanged false return", this.GetType().Name));
                return;
            }

            updatedMusics = new List<Music>(newMusics);
            Debug.Log(string.Format("[{0}::AfterReGetPlaylistInfo] updated music count:{1}", this.GetType().Name, updatedMusics.Count));
        }

        private void ReGetAndCheckPlaylistInfoFail()
        {
            Debug.LogError(string.Format("[{0}][ReGetAndCheckPlaylistInfoFail]", this.GetType().Name));
        }


        /// <summary>
        /// Returns silently while the busy flag is set. Otherwise it stores both callbacks and
        /// requests the playlist with an empty category.
        /// </summary>
        private void SendGetPlaylistInfoWebRequest(Action<List<Music>> callback, Action failCallback)
        {
            Debug.Log(string.Format("[{0}][SendGetPlaylistInfoWebRequest]", this.GetType().Name));
            if (isGettingPlaylist)
            {
                Debug.Log(string.Format("[{0}][SendGetPlaylistInfoWebRequest] already send, dont send it until it gets response", this.GetType().Name));
                return;
            }

            isGettingPlaylist = true;
            getPlaylistCallback = callback;
            getPlaylistFailCallback = failCallback;

            RetrieveUserPlaylistInputData input = new RetrieveUserPlaylistInputData();
            input.category = "";

            var helper = new VrMeetingWebServiceHelper();
            helper.GetMusicPlaylistDataByCategoryRequest(input,
                                                         OnGetPlaylistRequestComplete,
                                                         OnGetPlaylistDataError);
        }

        /// <summary>
        /// JsonUtility cannot read a top-level array, so the response is wrapped. Example:
        /// "[{...},{...}]" becomes "{"data":[{...},{...}]}". The busy flag is cleared before any
        /// callback, so a callback may start a new request.
        /// </summary>
        private void OnGetPlaylistRequestComplete(string str)
        {
            Debug.Log(string.Format("[{0}::OnGetPlaylistRequestComplete] str:{1}", this.GetType().Name, str));
            isGettingPlaylist = false;

            string nowInputJson = "{\"data\":" + str + "}";

            tmpMusics.Clear();
            if(ParseAddToPlaylist(nowInputJson, tmpMusics))
            {
                getPlaylistCallback?.Invoke(tmpMusics);
            }
            else
            {
                getPlaylistFailCallback?.Invoke();
            }
        }

        /// <summary>
        /// Clears the busy flag and reports failure through the stored fail callback.
        /// </summary>
        private void OnGetPlaylistDataError(string str)
        {
            Debug.LogError(string.Format("[{0}::OnGetPlaylistDataError] Error:{1}", this.GetType().Name, str));
            isGettingPlaylist = false;
            getPlaylistFailCallback?.Invoke();
        }

        /// <summary>
        /// The copy keeps the player's list independent of the caller's list, such as tmpMusics,
        /// which is cleared on the next response.
        /// </summary>
        private void SetMusicByPlaylist(List<Music> nowGetMusics)
        {
            Debug.Log(string.Format("[{0}::SetMusicByPlaylist]", this.GetType().Name));

            userMusics = new List<Music>(nowGetMusics);
            musicInPersonalSpaceController.SetMusics(userMusics);
        }

        /// <summary>
        /// An empty list returns false, and the first non-matching song ends the loop with false. A
        /// match means the fetched id contains a default's id as a substring. Example: defaults A
        /// and B, fetched [A, B] gives true and fetched [A, C] gives false.
        /// </summary>
        private bool IsAllDefaultMusic(List<Music> musicForCheck)
        {
            bool isAllDefault = false;
            foreach (Music nowMusic in musicForCheck)
            {
                if (defaultMusics.FirstOrDefault(music => nowMusic.YouTubeVId.Contains(music.YouTubeVId)) != null)
                {
                    isAllDefault = true;
                }
                else
                {
                    isAllDefault = false;
                    break;
                }
            }
            return isAllDefault;
        }

        /// <summary>
        /// Default-only playlists loop with random seek. Any custom song turns both off.
        /// </summary>
        private void SetPlayRules(bool isAllDefaultMusics)
        {
            if (!isAllDefaultMusics)
            {
                musicInPersonalSpaceController.SetIsRandomSeek(false);
                musicInPersonalSpaceController.SetIsLoop(false);
                return;
            }

            musicInPersonalSpaceController.SetIsRandomSeek(true);
            musicInPersonalSpaceController.SetIsLoop(true);
        }

        /// <summary>
        /// Returns 0 when no entry in userMusics has exactly this id.
        /// </summary>
        private int GetPlayIdxByYouTubeId(string defaultMusicYouTubeId)
        {
            int defaultIdx = 0;

            Debug.Log(string.Format("[{0}::GetPlayIdxByYouTubeId] id: " + defaultMusicYouTubeId, this.GetType().Name));
            var findIdx = userMusics.FindIndex(music => music.YouTubeVId == defaultMusicYouTubeId);
            if (findIdx != -1)
            {
                defaultIdx = findIdx;
                Debug.Log(string.Format("[{0}::GetPlayIdxByYouTubeId] findIdx:{1}, id: {2}", this.GetType().Name, findIdx, defaultMusicYouTubeId));
            }

            return defaultIdx;
        }

        /// <summary>
        /// A parse exception is logged and treated like a null result. The method returns true even
        /// when every entry is skipped, so callers can get an empty list.
        /// </summary>
        private bool ParseAddToPlaylist(string nowInputJson, List<Music> resultMusics)
        {
            PlaylistInfoListData tempData = null;
            try
            {
                tempData = UnityEngine.JsonUtility.FromJson<PlaylistInfoListData>(nowInputJson);
            }
            catch (Exception ex)
            {
                Debug.LogError(string.Format("[{0}::ParseAddToPlaylist] exception: " + ex, this.GetType().Name));
            }

            if (tempData == null)
            {
                Debug.LogError(string.Format("[{0}::ParseAddToPlaylist] current PlayistInfoListData is null", this.GetType().Name));
                return false;
            }

            if (tempData.data == null)
            {
                Debug.LogError(string.Format("[{0}::ParseAddToPlaylist] current PlayistInfoListData data is null", this.GetType().Name));
                return false;
            }

            Debug.Log(string.Format("[{0}::ParseAddToPlaylist] tempData count:{1}", this.GetType().Name, tempData.data.Count));

            // Newest first by createdTime. Ties keep server order because OrderByDescending is a
            // stable sort.
            var queryOrder = tempData.data.OrderByDescending(e => e.createdTime);  //新的賣前面
            Debug.Log(string.Format("[{0}::ParseAddToPlaylist] queryOrder count:{1}", this.GetType().Name, queryOrder.ToList().Count));

            foreach (var data in queryOrder)
            {
                Music nowMusic = PlaylistInfoDataToMusicData(data);
                if (nowMusic != null)
                {
                    resultMusics.Add(nowMusic);
                }
            }

            return true;
        }

        /// <summary>
        /// A null old list, or a different count, counts as changed without comparing items.
        /// </summary>
        private bool IsMusicChanged(List<Music> newList, List<Music> oldList)
        {
            if(oldList == null)
            {
                Debug.Log(string.Format("[{0}::IsMusicChanged] not exist old list return true", this.GetType().Name));
                return true;
            }

            if (oldList.Count != newList.Count)
            {
                Debug.Log(string.Format("[{0}::IsMusicChanged] Count not equal return true", this.GetType().Name));
                return true;
            }
            else
            {
                // SequenceEqual compares in order, so the same songs in a new order also count as
                // changed.
                MusicEqualityComparer comparer = new MusicEqualityComparer();
                bool isEqual = oldList.SequenceEqual(newList, comparer);
                Debug.Log(string.Format("[{0}::IsMusicChanged] isEqual:{1}, return {2}", this.GetType().Name, isEqual, !isEqual));
                return !isEqual;
            }
        }

        /// <summary>
        /// Only entries of type "youtube" in any case, or with an empty type, whose url passes
        /// IsYouTubeVideoPath become Music. Any other entry returns null and is skipped by the
        /// parser.
        /// </summary>
        private Music PlaylistInfoDataToMusicData(PlaylistInfoData nowData)
        {
            var debugInfo = string.Format("[{0}::PlaylistInfoDataToMusicData]", this.GetType().Name);
            Debug.Log(debugInfo);
            if (nowData.playListType.ToLower().Equals("youtube") || string.IsNullOrEmpty(nowData.playListType))
            {
                if (!YoutubeWebViewActionHandler.IsYouTubeVideoPath(nowData.url))
                {
                    Debug.LogError(string.Format("[{0}::PlaylistInfoDataToMusicData] nowData is not YouTube uri: " + nowData.url + ", playListType: " + nowData.playListType, this.GetType().Name));
                    return null;
                }

                Music nowMusic = new Music();
                nowMusic.id = nowData.id;
                nowMusic.Type = Music.MusicType.YouTube;
                nowMusic.title = nowData.title;
                nowMusic.YouTubeVId = YoutubeWebViewActionHandler.ExtractYouTubeVideoIdFromUri(new System.Uri(nowData.url));
                nowMusic.url = nowData.url;
                Debug.Log(string.Format("[{0}::PlaylistInfoDataToMusicData] url: " + nowMusic.url, this.GetType().Name));
                return nowMusic;
            }

            Debug.LogError(string.Format("[{0}::PlaylistInfoDataToMusicData] nowData isn't fit type: " + nowData.ToString(), this.GetType().Name));
            return null;
        }


        /// <summary>
        /// Requests the file list with the room token, the user's TellemexId and an empty file
        /// path.
        /// </summary>
        private void SendGetFileListInfoWebRequest()
        {
            Debug.Log(string.Format("[{0}][SendGetFileListInfoWebRequest]", this.GetType().Name));
            FileAndTokenData data = new FileAndTokenData();
            data.token = VRMeetingDataManager.instance.SessionData.CurrentFileRoomData.token;
            data.filepath = "";
            data.tellemexId = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexId;

            var helper = new VrMeetingWebServiceHelper();
            helper.GetFileListRequest(data,
                                      OnGetFileListRequestComplete,
                                      OnGetFileListRequestError);
        }

        /// <summary>
        /// Each file whose name holds the marker is matched to the first default song whose
        /// identify occurs in the lowercased file name. That default is switched to MediaPlayer
        /// with the file's name and folder. Unmatched files are ignored, and the defaults play from
        /// index 0 either way.
        /// </summary>
        private void OnGetFileListRequestComplete(Events.UI.FileOpUiEvents.ShowFileListEvent inEvent)
        {
            Debug.Log(string.Format("[{0}][OnGetFileListRequestComplete]", this.GetType().Name));

            for (int i = 0; i < inEvent.files.Length; i++)
            {
                Debug.Log(string.Format("[{0}][OnGetFileListRequestComplete] name:" + inEvent.files[i].name + " under:" + inEvent.files[i].underFolder, this.GetType().Name));
                if (inEvent.files[i].name.Contains("x2498"))
                {
                    var nowFileName = inEvent.files[i].name;
                    // The name is lowercased but identify is not, so an identify value containing
                    // capitals can never match.
                    var nowMusic = defaultMusics.FirstOrDefault(music => nowFileName.ToLower().Contains(music.identify));
                    if (nowMusic != null)
                    {
                        Debug.Log(string.Format("[{0}][OnGetFileListRequestComplete] find azure info nowMusic:" + nowMusic.title + ", under:" + inEvent.files[i].underFolder, this.GetType().Name));
                        nowMusic.Type = Music.MusicType.MediaPlayer;
                        nowMusic.azureFileName = nowFileName;
                        nowMusic.underFolder = inEvent.files[i].underFolder;
                    }
                }
            }

            musicInPersonalSpaceController.SetMusics(defaultMusics);
            musicInPersonalSpaceController.PlayMusic(0);
        }

        /// <summary>
        /// Only logs, so nothing is set or played on the file-list path after an error.
        /// </summary>
        private void OnGetFileListRequestError(string inErr)
        {
            Debug.LogError(string.Format("[{0}][OnGetFileListRequestError] inErr : " + inErr, this.GetType().Name));
        }

        /// <summary>
        /// Asks the server to restore its default playlist. No failure handler is passed, and the
        /// local lists stay as they are until a later fetch.
        /// </summary>
        public void ResetPlaylist()
        {
            Debug.Log(string.Format("[{0}][ResetPlaylist]", this.GetType().Name));
            var helper = new VrMeetingWebServiceHelper();
            helper.ResetDefaultMusicPlaylistDataRequest(OnResetPlaylist, null);
        }

        private void OnResetPlaylist(string str)
        {
            Debug.Log(string.Format("[{0}][OnResetPlaylist] str: " + str, this.GetType().Name));
        }

        /// <summary>
        /// Uses the same busy flag as fetch and remove, so while it is busy the call returns
        /// without invoking either callback. The entry is always sent as type YouTube.
        /// </summary>
        public void AddToPlaylist(Music music, Action<Music> successCallback = null, Action failCallback = null)
        {
            Debug.Log(string.Format("[{0}][AddToPlaylist]", this.GetType().Name));
            if(isGettingPlaylist)
            {
                Debug.Log(string.Format("[{0}][AddToPlaylist] isGettingPlaylist:{1}, don't send it", this.GetType().Name, isGettingPlaylist));
                return;
            }

            isGettingPlaylist = true;

            this.addPlaylistCallback = successCallback;
            this.addPlaylistFailCallback = failCallback;

            AddUserPlaylistInputData input = new AddUserPlaylistInputData();
            input.playListType = "YouTube";
            input.category = "";
            input.title = music.title;
            // The video id is taken from the url, so music.url must be an absolute URI.
            input.youtubeVId = YoutubeWebViewActionHandler.ExtractYouTubeVideoIdFromUri(new System.Uri(music.url));
            input.url = music.url;
           
            var helper = new VrMeetingWebServiceHelper();
            helper.AddMusicPlaylistDataRequest(input,
                                               OnAddPlaylistRequestComplete,
                                               OnAddPlaylistDataError);
        }

        private void OnAddPlaylistRequestComplete(string str)
        {
            Debug.Log(string.Format("[{0}][OnAddPlaylistRequestComplete] result: {1}", this.GetType().Name, str));
            isGettingPlaylist = false;
            // The single-object response is wrapped in a one-element array so ParseAddToPlaylist
            // can be reused.
            string nowInputJson = "{\"data\":[" + str + "]}";

            tmpMusics.Clear();
            var isParseSuccess = ParseAddToPlaylist(nowInputJson, tmpMusics);
            Debug.Log(string.Format("[{0}][OnAddPlaylistRequestComplete] isSuccess: {1} count:{2}", this.GetType().Name, isParseSuccess, tmpMusics.Count));


            if (isParseSuccess && tmpMusics.Count > 0)
            {
                // Inserting at 0 keeps the newest-first order that the parser produces. The player
                // gets the new list at once, and isAddorRemoveMusic makes IsMusicUpdated true.
                userMusics.Insert(0, tmpMusics[0]);
                SetMusicByPlaylist(userMusics);
                isAddorRemoveMusic = true;
                addPlaylistCallback?.Invoke(tmpMusics[0]);
            }
            else
            {
                addPlaylistFailCallback?.Invoke();
            }
        }

        /// <summary>
        /// Clears the busy flag and reports failure.
        /// </summary>
        private void OnAddPlaylistDataError(string str)
        {
            Debug.Log(string.Format("[{0}][OnAddPlaylistDataError] result: {1}", this.GetType().Name, str));
            isGettingPlaylist = false;
            addPlaylistFailCallback?.Invoke();
        }

        /// <summary>
        /// Finds the first song with this url. If none exists it logs and returns without any
        /// callback. The local list changes only after the server confirms.
        /// </summary>
        public void RemoveToPlaylist(string url, Action successCallback = null, Action failCallback = null)
        {
            Debug.Log(string.Format("[{0}][RemoveToPlaylist] url: " + url, this.GetType().Name));
            var findedMusic = userMusics.FirstOrDefault(music => music.url == url);
            if(findedMusic == null)
            {
                Debug.LogError(string.Format("[{0}][RemoveToPlaylist] not find url in playlist: " + url, this.GetType().Name));
                return;
            }
            RemoveToPlaylist(findedMusic, () => {
                userMusics.Remove(findedMusic);
                SetMusicByPlaylist(userMusics);
                isAddorRemoveMusic = true;
                successCallback?.Invoke();
            }, failCallback);
        }

        /// <summary>
        /// The server request identifies the song by music.id. It shares the busy flag with fetch
        /// and add.
        /// </summary>
        public void RemoveToPlaylist(Music music, Action successCallback = null, Action failCallback = null)
        {
            Debug.Log(string.Format("[{0}][RemoveToPlaylist]", this.GetType().Name));

            if (isGettingPlaylist)
            {
                Debug.Log(string.Format("[{0}][RemoveToPlaylist] isGettingPlaylist:{1}, don't send it", this.GetType().Name, isGettingPlaylist));
                return;
            }

            isGettingPlaylist = true;

            this.removePlaylistCallback = successCallback;
            this.removePlaylistFailCallback = failCallback;

            RemoveUserPlaylistInputData input = new RemoveUserPlaylistInputData();
            input.id = music.id;

            var helper = new VrMeetingWebServiceHelper();
            helper.RemoveMusicPlaylistDataRequest(input,
                                                  OnRemovePlaylistRequestComplete,
                                                  OnRemovePlaylistDataError);
        }

        /// <summary>
        /// Any completed response counts as success, because its body is only logged.
        /// </summary>
        private void OnRemovePlaylistRequestComplete(string str)
        {
            Debug.Log(string.Format("[{0}][OnRemovePlaylistRequestComplete] result: {1}", this.GetType().Name, str));
            isGettingPlaylist = false;
            removePlaylistCallback?.Invoke();
        }

        /// <summary>
        /// Clears the busy flag and reports failure.
        /// </summary>
        private void OnRemovePlaylistDataError(string str)
        {
            Debug.Log(string.Format("[{0}][OnAddPlaylistDataError] result: {1}", this.GetType().Name, str));
            isGettingPlaylist = false;
            removePlaylistFailCallback?.Invoke();
        }
    }
}
