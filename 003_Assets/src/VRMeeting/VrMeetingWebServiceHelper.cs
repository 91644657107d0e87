/*
 * Declares the relative endpoint paths and the callback-holding fields of the meeting client's web
 * service helper. Each private const string has the form service/action: meeting area,
 * meeting-room files, slide and PDF file operations, content-room sync, avatars, bookmarks,
 * published content windows, host control, minutes, playlists, personal data, tables and
 * whiteboards. The callback fields are instance fields of delegate types. Each helper instance
 * therefore holds one delegate per field, and a new assignment replaces the old one. Apart from
 * two public absolute addresses, every path here is relative, without a scheme, host or leading
 * slash.
 */
using CallbackDefs;
using UnityEngine;
using VRMeeting.Table;

namespace VRMeeting
{
    /// <summary>
    /// This web service implements join/leave file room, and data sync web services.
    /// </summary>
    public partial class VrMeetingWebServiceHelper
    {
        /// <summary>
        /// The join, join-by-token and leave paths share the meetingarea prefix and differ only in
        /// the last segment.
        /// </summary>
        private const string JOIN_FILEROOM_WEB_API = "meetingarea/joinroom";
        private const string JOIN_FILEROOM_BY_TOKEN_WEB_API = "meetingarea/joinroombytoken";
        private const string LEAVE_FILEROOM_WEB_API = "meetingarea/leaveroom";
        /// <summary>
        /// The segment is spelled setcustomescene. A const value is substituted exactly as written
        /// wherever it is referenced, so renaming the constant changes nothing at runtime, while
        /// editing the string changes the path itself.
        /// </summary>
        private const string SET_CUSTOM_SCENE_WEB_API = "meetingarea/setcustomescene";
        private const string UPDATE_DISPLAY_GROUP_OF_MEETING_ROOM_WEB_API = "meetingarea/updatedisplaygroupofroom";
        /// <summary>
        /// File listing, upload, download and delete all use the meetingroom prefix. The list and
        /// upload actions end in useraccstorage; the download and delete actions do not.
        /// </summary>
        private const string GET_FILE_LIST_WEB_API = "meetingroom/getfilelistuseraccstorage";

        private const string UPLOAD_FILE_WEB_API = "meetingroom/uploadwithtokenuseraccstorage";
        private const string DOWNLOAD_FILE_WEB_API = "meetingroom/downloadwithtoken";
        private const string DELETE_FILE_WEB_API = "meetingroom/deleteuserfile";

        /// <summary>
        /// The logo download sits under the same meetingroom prefix as the user file paths, in a
        /// separate action.
        /// </summary>
        private const string DOWNLOAD_LOGO_IMAGE_FILE_WEB_API = "meetingroom/downloadlogofile";

        /// <summary>
        /// Opening a slide file comes in transport variants that share one action name and differ
        /// by suffix: none, _rtsp, _hls and _hlsscreens. Each variant is its own constant.
        /// </summary>
        private const string OPEN_PPT_FILE_WEB_API = "fileoperation/openpptwithtokenanduid";
        private const string OPEN_PPT_FILE_RTSP_WEB_API = "fileoperation/openpptwithtokenanduid_rtsp";
        /// <summary>
        /// Closing uses the generic fileoperation/close action, which has no transport suffix.
        /// </summary>
        private const string CLOSE_PPT_FILE_RTSP_WEB_API = "fileoperation/close";
        /// <summary>
        /// Showing a page comes in a uid form and a plain form. The total-pages action is a
        /// separate read.
        /// </summary>
        private const string OP_PPT_FILE_PAGE_INDEX_WITH_UID_WEB_API = "fileoperation/showpptpageindexuid";
        private const string OP_PPT_FILE_PAGE_INDEX_WEB_API = "fileoperation/showpptpageindex";
        private const string OP_PPT_FILE_TOTAL_PAGE_WEB_API = "fileoperation/ppttotalpages";

        /// <summary>
        /// This is the rtsp counterpart of the uid page-show action above.
        /// </summary>
        private const string OP_PPT_SHOW_PAGE_INDEX_RTSP_WEB_API = "fileoperation/showpptpageindexuid_rtsp";

        /// <summary>
        /// This HLS open action pairs with the HLS page-show, HLS data read and HLS unshare actions
        /// below.
        /// </summary>
        private const string OPEN_PPT_FILE_HLS_WEB_API = "fileoperation/openpptwithtokenanduid_hls";
        
        /// <summary>
        /// Names ending in _SCREENS map to actions ending in screens throughout this file. Each one
        /// is the multi-screen counterpart of the constant without that suffix.
        /// </summary>
        private const string OPEN_PPT_FILE_HLS_SCREENS_WEB_API = "fileoperation/openpptwithtokenanduid_hlsscreens";
        private const string GET_PPT_FILE_HLS_DATA_WEB_API = "fileoperation/getppthlsdata";
        private const string OP_PPT_SHOW_PAGE_INDEX_HLS_WEB_API = "fileoperation/showpptpageindexuid_hls";

        private const string OP_PPT_SHOW_PAGE_INDEX_HLS_SCREENS_WEB_API = "fileoperation/showpptpageindexuid_hlsscreens";
        /// <summary>
        /// HLS slide data is read under contentroom, while opening, page changes and unsharing go
        /// through fileoperation.
        /// </summary>
        private const string GET_CONTENT_ROOM_PPT_HLS_WEB_API = "contentroom/getppthlsdata";
        private const string GET_CONTENT_ROOM_PPT_HLS_SCREENS_WEB_API = "contentroom/getppthlsdatascreens";
        /// <summary>
        /// Unsharing has a single-screen form and a screens form, like the HLS open action.
        /// </summary>
        private const string UNSHARE_PPT_FILE_HLS_WEB_API = "fileoperation/unshareppt_hls";
        private const string UNSHARE_PPT_FILE_HLS_SCREENS_WEB_API = "fileoperation/unshareppt_hlsscreens";

        /// <summary>
        /// Generic content data, model, movie and movie-HLS reads and writes live under
        /// meetingroom. Picture, note, 3D drawing, presenter, web owner, big-screen and PDF data
        /// reads live under contentroom.
        /// </summary>
        private const string GET_CONTENT_ROOM_DATA_WEB_API = "meetingroom/getcontentroomdata";
        private const string SET_CONTENT_ROOM_DATA_WEB_API = "meetingroom/setcontentroomdata";
        private const string SET_CONTENT_ROOM_DATA_SCREENS_WEB_API = "meetingroom/setcontentroomdatascreens";


        /// <summary>
        /// Model data has one get and one set action and no screens variant; multiple models use a
        /// separate group further down.
        /// </summary>
        private const string GET_CONTENT_ROOM_MODEL_DATA_WEB_API = "meetingroom/getcontentroommodeldata";
        private const string SET_CONTENT_ROOM_MODEL_DATA_WEB_API = "meetingroom/setcontentroommodeldata";

        /// <summary>
        /// For movies, only the set action has a screens variant; the get action is single-screen.
        /// </summary>
        private const string GET_CONTENT_ROOM_MOVIE_DATA_WEB_API = "meetingroom/getcontentroommoviedata";
        private const string SET_CONTENT_ROOM_MOVIE_DATA_WEB_API = "meetingroom/setcontentroommoviedata";
        private const string SET_CONTENT_ROOM_MOVIE_DATA_SCREENS_WEB_API = "meetingroom/setcontentroommoviedatascreens";

        /// <summary>
        /// Movie HLS data has four constants: get and set, each in a single-screen and a screens
        /// form.
        /// </summary>
        private const string GET_CONTENT_ROOM_MOVIE_HLS_DATA_WEB_API = "meetingroom/getcontentroommoviehlsdata";
        private const string GET_CONTENT_ROOM_MOVIE_HLS_DATA_SCREENS_WEB_API = "meetingroom/getcontentroommoviehlsdatascreens";
        private const string SET_CONTENT_ROOM_MOVIE_HLS_DATA_WEB_API = "meetingroom/setcontentroommoviehlsdata";
        private const string SET_CONTENT_ROOM_MOVIE_HLS_DATA_SCREENS_WEB_API = "meetingroom/setcontentroommoviehlsdatascreens";

        /// <summary>
        /// Picture data likewise has four constants: get and set, each with a screens form.
        /// </summary>
        private const string GET_CONTENT_ROOM_PIC_DATA_WEB_API = "contentroom/getpicdata";
        private const string GET_CONTENT_ROOM_PIC_DATA_SCREENS_WEB_API = "contentroom/getpicdatascreens";
        private const string SET_CONTENT_ROOM_PIC_DATA_WEB_API = "contentroom/setpicdata";
        private const string SET_CONTENT_ROOM_PIC_DATA_SCREENS_WEB_API = "contentroom/setpicdatascreens";

        /// <summary>
        /// Note data has a get and a set action, with no screens variant.
        /// </summary>
        private const string GET_CONTENT_ROOM_NOTE_DATA_WEB_API = "contentroom/getnotedata";
        private const string SET_CONTENT_ROOM_NOTE_DATA_WEB_API = "contentroom/setnotedata";

        /// <summary>
        /// The GET constant maps to the syncdraw3ddata action, and the SET constant maps to
        /// adddraw3ddata. Clearing all strokes and deleting chosen ones are separate actions.
        /// </summary>
        private const string GET_CONTENT_ROOM_DRAW_3D_DATA_WEB_API = "contentroom/syncdraw3ddata";
        private const string SET_CONTENT_ROOM_DRAW_3D_DATA_WEB_API = "contentroom/adddraw3ddata";
        private const string CLEAR_CONTENT_ROOM_DRAW_3D_DATA_WEB_API = "contentroom/cleardraw3ddata";
        private const string DELETE_CONTENT_ROOM_DRAW_3D_DATA_WEB_API = "contentroom/deletedraw3ddata";

        /// <summary>
        /// Presenter data has get and set, each also in a screens form.
        /// </summary>
        private const string GET_CONTENT_ROOM_PRESENTER_DATA_WEB_API = "contentroom/getpresenterdata";
        private const string GET_CONTENT_ROOM_PRESENTER_DATA_SCREENS_WEB_API = "contentroom/getpresenterdatascreens";
        private const string SET_CONTENT_ROOM_PRESENTER_DATA_WEB_API = "contentroom/setpresenterdata";
        private const string SET_CONTENT_ROOM_PRESENTER_DATA_SCREENS_WEB_API = "contentroom/setpresenterdatascreens";

        /// <summary>
        /// This pair sets presenter and web owner in one request. The next pair sets the web owner
        /// alone.
        /// </summary>
        private const string SET_CONTENT_ROOM_PRESENTER_AND_WEBOWNER_DATA_WEB_API = "contentroom/setpresenterandwebownerdata";
        private const string SET_CONTENT_ROOM_PRESENTER_AND_WEBOWNER_DATA_SCREENS_WEB_API = "contentroom/setpresenterandwebownerdatascreens";

        private const string SET_CONTENT_ROOM_WEBOWNER_DATA_WEB_API = "contentroom/setwebownerdata";
        private const string SET_CONTENT_ROOM_WEBOWNER_DATA_SCREENS_WEB_API = "contentroom/setwebownerdatascreens";

        /// <summary>
        /// The two movie-open paths are the rtsp and HLS variants. The HLS string keeps a capital U
        /// in Uid, unlike the lowercase uid in the other action names.
        /// </summary>
        private const string OPEN_MOVIE_FILE_WEB_API = "fileoperation/openmoviefilewithtokenanduid_rtsp";
        private const string OPEN_HLS_MOVIE_FILE_WEB_API = "fileoperation/openmoviefilewithtokenandUid_hls";

        /// <summary>
        /// Clearing has three scopes: all content, one content type, and one content type on one
        /// screen index.
        /// </summary>
        private const string CLEAR_ALL_CONTENT_DATA_WEB_API = "contentroom/clearallcontentdata";
        private const string CLEAR_SPECIFIC_CONTENT_DATA_WEB_API = "contentroom/clearcontenttypedata";
        private const string CLEAR_SPECIFIC_CONTENT_DATA_WITH_SCREEN_INDEX_WEB_API = "contentroom/clearcontenttypedatawithscreenindex";

        /// <summary>
        /// One action returns only the server version; the other returns the server version
        /// together with the latest client versions.
        /// </summary>
        private const string GET_SERVER_VERSION_WEB_API = "meetingarea/getserverversion";
        private const string GET_SERVER_AND_LATEST_CLIENT_VERSIONS_WEB_API = "meetingarea/getserverandlatestclientversions";

        /// <summary>
        /// This instance field holds the join-room callback. Like every callback field here,
        /// assigning it replaces whatever delegate it held before.
        /// </summary>
        private JoinFileRoomRequestCb m_joinFileRoomRequestCb;

        private CallbackDefs.StringDelegate setCustomSceneRequestCb;

        /// <summary>
        /// Holds the delegate of type GetFileListRequestCb for the file-list request.
        /// </summary>
        private GetFileListRequestCb m_getFileListRequestCb;

        private CallbackDefs.StringDelegate m_uploadFileWithTokenRequestCb;

        /// <summary>
        /// Room-data callbacks share the AccessRoomDataRequestCb delegate type, so one handler
        /// signature covers get, set, clear and delete across content kinds. Only the field tells
        /// which request a delegate belongs to.
        /// </summary>
        private AccessRoomDataRequestCb getRoomDataRequestCb;
        private AccessRoomDataRequestCb setRoomDataRequestCb;
        /// <summary>
        /// Field names place Screens inconsistently: here it comes after RequestScreens, while some
        /// picture and movie fields put it before RequestCb. Go by the full field name.
        /// </summary>
        private AccessRoomDataRequestCb setRoomDataRequestScreensCb;

        private AccessRoomDataRequestCb getRoomModelDataRequestCb;
        private AccessRoomDataRequestCb setRoomModelDataRequestCb;

        /// <summary>
        /// The picture fields cover all four picture actions: get and set, single and screens.
        /// </summary>
        private AccessRoomDataRequestCb getRoomPicDataRequestCb;
        private AccessRoomDataRequestCb getRoomPicDataScreensRequestCb;
        private AccessRoomDataRequestCb setRoomPicDataRequestCb;
        private AccessRoomDataRequestCb setRoomPicDataScreensRequestCb;

        private AccessRoomDataRequestCb getRoomMovieDataRequestCb;
        private AccessRoomDataRequestCb setRoomMovieDataRequestCb;
        private AccessRoomDataRequestCb setRoomMovieDataRequestScreensCb;

        /// <summary>
        /// The four movie-HLS fields match the four movie-HLS constants, one field per constant.
        /// </summary>
        private AccessRoomDataRequestCb getRoomMovieHlsDataRequestCb;
        private AccessRoomDataRequestCb getRoomMovieHlsDataRequestScreensCb;
        private AccessRoomDataRequestCb setRoomMovieHlsDataRequestCb;
        private AccessRoomDataRequestCb setRoomMovieHlsDataRequestScreensCb;

        private AccessRoomDataRequestCb getRoomNoteDataRequestCb;
        private AccessRoomDataRequestCb setRoomNoteDataRequestCb;

        /// <summary>
        /// The 3D drawing fields follow the four drawing actions: sync, add, clear and delete.
        /// </summary>
        private AccessRoomDataRequestCb getRoomDraw3DDataRequestCb;
        private AccessRoomDataRequestCb setRoomDraw3DDataRequestCb;
        private AccessRoomDataRequestCb clearRoomDraw3DDataRequestCb;
        private AccessRoomDataRequestCb deleteRoomDraw3DDataRequestCb;

        /// <summary>
        /// Presenter callbacks use AccessRoomPrenseterDataRequestCb. The exception is the screens
        /// getter on the next line, which uses the plural AccessRoomPrenseterDatasRequestCb, a
        /// different delegate type.
        /// </summary>
        private AccessRoomPrenseterDataRequestCb getContentRoomPresenterDataCb;
        private AccessRoomPrenseterDatasRequestCb getContentRoomPresenterDatasScreensCb;
        private AccessRoomPrenseterDataRequestCb setContentRoomPresenterDataCb;
        private AccessRoomPrenseterDataRequestCb setContentRoomPresenterDataScreensCb;

        /// <summary>
        /// The combined presenter-and-web-owner setters reuse the single presenter delegate type
        /// for both single and screens forms.
        /// </summary>
        private AccessRoomPrenseterDataRequestCb setContentRoomPresenterAndWebOwnerDataCb;
        private AccessRoomPrenseterDataRequestCb setContentRoomPresenterAndWebOwnerDataScreensCb;

        private AccessRoomPrenseterDataRequestCb setContentRoomWebOwnerDataCb;
        private AccessRoomPrenseterDataRequestCb setContentRoomWebOwnerDataScreensCb;

        /// <summary>
        /// Both clear callbacks reuse the room-data delegate type.
        /// </summary>
        private AccessRoomDataRequestCb clearAllRoomDataRequestCb;
        private AccessRoomDataRequestCb clearSpeficiRoomDataRequestCb;

        /// <summary>
        /// The version callbacks receive a string through CallbackDefs.StringDelegate.
        /// </summary>
        private CallbackDefs.StringDelegate getServerVersionCb;

        private CallbackDefs.StringDelegate getVersionsCb;

        /// <summary>
        /// Here the constant and its callback field are declared side by side, unlike the grouped
        /// blocks above.
        /// </summary>
        private const string RETRIEVE_PRIVATE_SPECIAL_ROOMS_WEB_API = "meetingarea/retrieveprivatespecialrooms";
        private RetrievePrivateSpecialRoomsCb m_retrievePrivateSpecialRoomsCb;

        /// <summary>
        /// The uploaded-size lookup has a plain action and a v2 action, followed by a single
        /// callback field of GetUploadedSizeDelegate.
        /// </summary>
        private const string GET_UPLOADED_SIZE_WEB_API = "meetingarea/getuploadedsize";
        private const string GET_UPLOADED_SIZE_V2_WEB_API = "meetingarea/getuploadedsizev2";

        private GetUploadedSizeDelegate getUploadedSizeCb;

        // Avatar
        private const string GET_AVATAR_DATA_WEB_API = "avatarsetting/getavatardata";
        /// <summary>
        /// These avatarsetting paths pair a TELLEMEX route with a key route, but the suffix sits on
        /// different members. For get and texture download, the plain path is the non-key one. For
        /// update, the plain updateavatardata is the by-avatar-key form. For clear, the suffixed
        /// path is the TELLEMEX one.
        /// </summary>
        private const string DOWNLOAD_AVATAR_FACE_TEXTURE = "avatarsetting/downloadavatarfacetexture";
        private const string GET_AVATAR_DATA_BY_KEY_WEB_API = "avatarsetting/getavatardatabykey";
        private const string DOWNLOAD_AVATAR_FACE_TEXTURE_BY_KEY = "avatarsetting/downloadavatarfacetexturebykey";
        private const string UPDATE_AVATAR_DATA_BY_TELLEMEX_WEB_API = "avatarsetting/updateavatardatabytellemex";
        private const string UPDATE_AVATAR_DATA_BY_AVATAR_KEY_WEB_API = "avatarsetting/updateavatardata";
        private const string CLEAR_AVATAR_DATA_WEB_API = "avatarsetting/clearavatardata";
        private const string CLEAR_AVATAR_DATA_BY_TELLEMEX_WEB_API = "avatarsetting/clearavatardatabytellemex";

        private const string DOWNLOAD_AVATAR_SNAPSHOT_TEXTURE = "avatarsetting/downloadavatarsnapshottexture";
        /// <summary>
        /// Registering and unregistering the avatar key with TELLEMEX both use json-suffixed
        /// actions.
        /// </summary>
        private const string REGISTER_AVATAR_KEY_AND_TELLEMEX_WEB_API = "avatarsetting/registeravatarkeyjson";
        private const string UPDATE_PRESET_AVATAR_DATA_BY_AVATAR_KEY_WEB_API = "avatarsetting/updatepresetavatardata";
        private const string UNREGISTER_AVATAR_KEY_AND_TELLEMEX_WEB_API = "avatarsetting/unregisteravatarkeyjson";
        private const string DOWNLOAD_AVATAR_SNAPSHOT_TEXTURE_BY_KEY = "avatarsetting/downloadavatarsnapshottexturebykey";

        /// <summary>
        /// There are two callback fields, one per avatar lookup route, both of
        /// AvatarDataAndKeyDelegate.
        /// </summary>
        private AvatarDataAndKeyDelegate GetAvatarDataByTellemexDelegate;
        private AvatarDataAndKeyDelegate GetAvatarDataByKeyDelegate;

        /// <summary>
        /// Big-screen data has get and set actions, each in a single form and a screens form.
        /// </summary>
        private const string GET_BIGSCREEN_DATA_WEB_API = "contentroom/getbigscreendata";
        private const string SET_BIGSCREEN_DATA_WEB_API = "contentroom/setbigscreendata";
        private const string GET_BIGSCREEN_DATA_SCREENS_WEB_API = "contentroom/getbigscreendatascreens";
        private const string SET_BIGSCREEN_DATA_SCREENS_WEB_API = "contentroom/setbigscreendatascreens";

        private GetContentRoomBigScreenCb getContentRoomBigScreenCb;
        /// <summary>
        /// The screens getter uses the plural GetContentRoomBigScreensCb type, while both setters
        /// share SetContentRoomBigScreenCb.
        /// </summary>
        private GetContentRoomBigScreensCb getContentRoomBigScreenScreensCb;
        private SetContentRoomBigScreenCb setContentRoomBigScreenCb;
        private SetContentRoomBigScreenCb setContentRoomBigScreenScreensCb;



        /// <summary>
        /// Web-view big-screen data mirrors the big-screen group: four constants for get and set,
        /// single and screens.
        /// </summary>
        private const string GET_WEBVIEW_BIGSCREEN_DATA_WEB_API = "contentroom/getwebviewbigscreendata";
        private const string SET_WEBVIEW_BIGSCREEN_DATA_WEB_API = "contentroom/setwebviewbigscreendata";
        private const string GET_WEBVIEW_BIGSCREEN_DATA_SCREENS_WEB_API = "contentroom/getwebviewbigscreendatascreens";
        private const string SET_WEBVIEW_BIGSCREEN_DATA_SCREENS_WEB_API = "contentroom/setwebviewbigscreendatascreens";

        /// <summary>
        /// Unlike the big-screen fields, both extra big-screen getter fields use the same delegate
        /// type for single and screens reads.
        /// </summary>
        private GetContentRoomExtraBigScreenCb getContentRoomExtraBigScreenCb;
        private GetContentRoomExtraBigScreenCb getContentRoomExtraBigScreenScreensCb;
        private SetContentRoomExtraBigScreenCb setContentRoomExtraBigScreenCb;
        private SetContentRoomExtraBigScreenCb setContentRoomExtraBigScreenScreensCb;

        /// <summary>
        /// Bookmarks support get, add, update, remove and a reset to defaults.
        /// </summary>
        private const string GET_BOOK_MARK_DATA_WEB_API = "personalbookmark/getbookmarkdata";
        private const string ADD_BOOK_MARK_DATA_WEB_API = "personalbookmark/addbookmarkdata";
        private const string UPDATE_BOOK_MARK_DATA_WEB_API = "personalbookmark/updatebookmarkdata";
        private const string REMOVE_BOOK_MARK_DATA_WEB_API = "personalbookmark/removebookmarkdata";
        private const string RESET_DEFAULT_BOOK_MARK_DATA_WEB_API = "personalbookmark/resetdefaultbookmarkdata";

        /// <summary>
        /// A const without an access modifier defaults to private in a class, the same as the
        /// consts declared private explicitly.
        /// </summary>
        const string CHECK_VALIDATE_LOGIN_WEB_API = "multiplelogincheck/checkvalidlogin";

        /// <summary>
        /// The cloud storage access check has its own callback field of
        /// CheckCloudStorageAccessDelegate.
        /// </summary>
        const string CHECK_CLOUD_STORAGE_ACCESS_WEB_API = "cloudstorage/checkcloudstorageaccess";

        private CheckCloudStorageAccessDelegate checkCloudStorageAccessDelegate;

        /// <summary>
        /// Published content windows can be read in full or one at a time. Other actions update,
        /// delete or change the owner id.
        /// </summary>
        const string GET_PUBLISHED_CONTENT_WINDOWS_DATA_WEB_API = "publishedcontentwindow/getcontentwindowsdata";
        const string GET_SPECIFIC_PUBLISHED_CONTENT_WINDOW_DATA_WEB_API = "publishedcontentwindow/getspecificcontentwindowsdata";
        const string UPDATE_PUBLISHED_CONTENT_WINDOWS_DATA_WEB_API = "publishedcontentwindow/updatecontentwindowdata";
        const string DELETE_PUBLISHED_CONTENT_WINDOWS_DATA_WEB_API = "publishedcontentwindow/deletecontentwindowdata";
        const string UPDATE_PUBLISHED_CONTENT_WINDOW_OWNER_ID_WEB_API = "publishedcontentwindow/updatecontentwindowownerid";
        /// <summary>
        /// Recording and removing the publish time of a user file go to the useraccstorageproxy
        /// prefix, not to the publishedcontentwindow prefix around them.
        /// </summary>
        const string RECORD_USER_FILE_PUBLISH_TIME_WEB_API = "useraccstorageproxy/recorduserfilepublishtime";
        const string REMOVE_USER_FILE_PUBLISH_TIME_WEB_API = "useraccstorageproxy/removeuserfilepublishtime";

        /// <summary>
        /// These six window constants drop the _WEB_API suffix but hold paths of the same
        /// service/action form.
        /// </summary>
        const string FORCE_UPDATE_IS_PUBLISH_BY_ROOM_CREATOR = "publishedcontentwindow/forceupdatecontentwindowispublishedbyroomcreator";
        const string UPDATE_SELF_CONTENT_WINDOW_OWNER_NAME = "publishedcontentwindow/updateselfcontentwindowsownername";
        const string UPDATE_CONTENT_WINDOW_FLAT = "publishedcontentwindow/updatecontentwindowflat";
        const string UPDATE_CONTENT_WINDOW_LOCKED = "publishedcontentwindow/updatecontentwindowlocked";
        const string UPDATE_CONTENT_WINDOW_LOCK_TRANSFORM = "publishedcontentwindow/updatecontentwindowlocktransform";
        const string UPDATE_CONTENT_WINDOW_DISPLAY_GROUP = "publishedcontentwindow/updatecontentwindowdisplaygroup";

        /// <summary>
        /// Free-user usage has a read action and a consume action, with one callback field of
        /// FreeUserRemainingUsageDelegate for each.
        /// </summary>
        private const string GET_USER_REMAINING_USAGE_WEB_API = "freeuserusage/getuserremainginusage";

        private const string CONSUME_USER_USAGE_WEB_API = "freeuserusage/consumeuserusage";

        private FreeUserRemainingUsageDelegate remainingUsageCb;
        private FreeUserRemainingUsageDelegate consumeUsageCb;

        // Health Check
        const string CHECK_SPEED_WEB_API = "health/checkspeed";
        /// <summary>
        /// Unlike every other relative path here, this one is a single segment with no service
        /// prefix and no slash.
        /// </summary>
        const string CHECK_HEALTH_WEB_API = "health_vsync_meetingareaselector";

        /// <summary>
        /// These two are public and absolute, the only full addresses here. Any other assembly that
        /// references a public const copies the value at compile time, so a change reaches that
        /// assembly only after it is rebuilt.
        /// </summary>
        public const string EXTERNAL_GOOGLE_URL = "https://www.google.com";
        public const string EXTERNAL_BAIDU_URL = "https://www.baidu.com";

        /// <summary>
        /// Room-wide host control has get, set and clear. The constants that follow set one lock
        /// per user action: mute, teleport, share, seat, snapshot, annotation, emoji, drawing pen
        /// and laser pen.
        /// </summary>
        private const string GET_HOST_CONTROL_DATA_WEB_API = "hostcontrol/gethostcontroldata";
        private const string SET_HOST_CONTROL_DATA_WEB_API = "hostcontrol/sethostcontroldata";
        private const string CLEAR_HOST_CONTROL_DATA_WEB_API = "hostcontrol/clearhostcontroldata";
        private const string SET_HOST_CONTROL_INDIVIDUAL_USER_MUTE_WEB_API = "hostcontrol/setusersmute";
        private const string SET_HOST_CONTROL_INDIVIDUAL_USER_LOCK_TELEPORT_WEB_API = "hostcontrol/setuserslockteleport";
        private const string SET_HOST_CONTROL_INDIVIDUAL_USER_LOCK_SHARE_WEB_API = "hostcontrol/setuserslockshare";
        private const string SET_HOST_CONTROL_INDIVIDUAL_USER_LOCK_TO_SEAT_WEB_API = "hostcontrol/setuserslocktoseat";
        private const string SET_HOST_CONTROL_INDIVIDUAL_USER_LOCK_SNAPSHOT_WEB_API = "hostcontrol/setuserslocksnapshot";
        private const string SET_HOST_CONTROL_INDIVIDUAL_USER_LOCK_ANNOTATION_WEB_API = "hostcontrol/setuserslockannotation";
        private const string SET_HOST_CONTROL_INDIVIDUAL_USER_LOCK_EMOJI_WEB_API = "hostcontrol/setuserslockemoji";
        private const string SET_HOST_CONTROL_INDIVIDUAL_USER_LOCK_DRAWINGPEN_WEB_API = "hostcontrol/setuserslockdrawingpen";
        private const string SET_HOST_CONTROL_INDIVIDUAL_USER_LOCK_LASERPEN_WEB_API = "hostcontrol/setuserslocklaserpen";
        /// <summary>
        /// A per-user lock status is read through one action covering all lock kinds. Validating
        /// the host code is a separate action.
        /// </summary>
        private const string GET_HOST_CONTROL_INDIVIDUAL_USER_DATA_WEB_API = "hostcontrol/getindividualuserlockstatus";
        private const string CHECK_HOST_CODE_VALID_WEB_API = "hostcontrol/gethostcodevalid";

        private const string GET_MEDIA_TOKEN_WEB_API = "meetingroom/getmediatoken";

        /// <summary>
        /// Media token requests keep separate success and error callbacks, both of
        /// CallbackDefs.StringDelegate.
        /// </summary>
        private CallbackDefs.StringDelegate getMediaTokenRequestCb;
        private CallbackDefs.StringDelegate getMediaTokenRequestErrorCb;

        /// <summary>
        /// Meeting minutes status has set and get actions, and an audio recording upload sits under
        /// the same prefix.
        /// </summary>
        private const string SET_MEETING_MINUTES_STATUS_WEB_API = "meetingminutes/setmeetingminutesstatus";
        private const string GET_MEETING_MINUTES_STATUS_WEB_API = "meetingminutes/getmeetingminutesstatus";

        private const string UPLOAD_AUDIO_RECORDING_WEB_API = "meetingminutes/uploadaudiorecording";

        /// <summary>
        /// Multiple-model entries support get, add, update, remove, owner change and display-group
        /// change. Two force actions, force-remove and force-update of the published flag, have
        /// names without private or _WEB_API.
        /// </summary>
        private const string GET_CONTENT_ROOM_MULTIPLE_MODEL_DATA_WEB_API = "meetingroom/getcontentroommultiplemodeldata";
        private const string ADD_CONTENT_ROOM_MULTIPLE_MODEL_DATA_WEB_API = "meetingroom/addcontentroommultiplemodeldata";
        private const string UPDATE_CONTENT_ROOM_MULTIPLE_MODEL_DATA_WEB_API = "meetingroom/updatecontentroommultiplemodeldata";
        private const string REMOVE_CONTENT_ROOM_MULTIPLE_MODEL_DATA_WEB_API = "meetingroom/removecontentroommultiplemodeldata";
        const string FORCE_REMOVE_CONTENT_ROOM_MULTIPLE_MODEL_DATA_WEB_API = "meetingroom/forceremovecontentroommultiplemodeldata";
        private const string UPDATE_CONTENT_ROOM_MULTIPLE_MODEL_OWNER_WEB_API = "meetingroom/updatecontentroommultiplemodelowneriddata";
        const string FORCE_UPDATE_MODEL_IS_PUBLISH_BY_ROOM_CREATOR = "meetingroom/forceupdatecontentroommultiplemodelispublishedbyroomcreator";
        private const string UPDATE_CONTENT_ROOM_MULTIPLE_MODEL_DISPLAY_GROUP_WEB_API = "meetingroom/updatecontentroommultiplemodeldisplaygroupdata";

        /// <summary>
        /// Personal playlists support get, get by category, add, update, remove and reset.
        /// </summary>
        private const string GET_MUSIC_PLAYLIST_DATA_WEB_API = "personalplaylist/getplaylistdata";
        private const string GET_MUSIC_PLAYLIST_DATA_BY_CATEGORY_WEB_API = "personalplaylist/retrieveplaylistdatabycategory";
        private const string ADD_MUSIC_PLAYLIST_DATA_WEB_API = "personalplaylist/addplaylistdata";
        private const string UPDATE_MUSIC_PLAYLIST_DATA_WEB_API = "personalplaylist/updateplaylistdata";
        private const string REMOVE_MUSIC_PLAYLIST_DATA_WEB_API = "personalplaylist/removeplaylistdata";
        private const string RESET_DEFAULT_MUSIC_PLAYLIST_DATA_WEB_API = "personalplaylist/resetplaylistdata";

        /// <summary>
        /// The newgenavatar group keeps its own list, data, activation, snapshot upload, snapshot
        /// download and head-icon paths, apart from the avatarsetting group above.
        /// </summary>
        private const string GET_AVATAR_LIST_WEB_API = "newgenavatar/getavatarlist";
        private const string UPDATE_AVATAR_CUSTOM_DATA_WEB_API = "newgenavatar/updateavatarcustomdata";
        private const string UPDATE_AVATAR_BINARY_DATA_WEB_API = "newgenavatar/updateavatarbinarydata";
        private const string DELETE_AVATAR_DATA_WEB_API = "newgenavatar/deleteavatardata";
        private const string GET_NEW_GEN_AVATAR_DATA_WEB_API = "newgenavatar/getavatardata";
        private const string SET_CURRENT_AVATAR_ACTIVATE_BY_ID_WEB_API = "newgenavatar/setcurrentavataractivatebyid";
        private const string UPLOAD_AVATAR_SNAPSHOT_TEXTURE_WEB_API = "newgenavatar/uploadavatarsnapshottexture";
        private const string DOWNLOAD_AVATAR_SNAPSHOT_TEXTURE_WEB_API = "newgenavatar/downloadavatarsnapshottexture";
        private const string DOWNLOAD_AVATAR_HEAD_SNAPSHOT_TEXTURE_WEB_API = "newgenavatar/downloadavatarheadicontexture";
        private const string GET_NEW_GEN_AVATAR_LIST_WEB_API = "newgenavatar/getcurrentavatarlist";

        /// <summary>
        /// This string callback is tied by name to the binary avatar data update.
        /// </summary>
        private CallbackDefs.StringDelegate onUpdateAvatarBinaryDataComplete;

        /// <summary>
        /// This is a compile-time count of 2. As a private const it is the same for every instance
        /// and cannot be changed at runtime.
        /// </summary>
        private const int retryCount = 2;

        /// <summary>
        /// PDF content data is read from contentroom, while page display, total pages and share
        /// status go through fileoperation.
        /// </summary>
        private const string GET_PDF_DATA_WEB_API = "contentroom/getpdfdata";
        private const string GET_PDF_DATA_SCREENS_WEB_API = "contentroom/getpdfdatascreens";
        private const string SHOW_PDF_PAGE_WEB_API = "fileoperation/showpdfpageindexuid";
        private const string GET_PDF_TOTAL_PAGES_WEB_API = "fileoperation/pdftotalpages";
        private const string SET_SHARE_PDF_WEB_API = "fileoperation/setpdfsharestatus";
        private const string SET_SHARE_PDF_SCREENS_WEB_API = "fileoperation/setpdfsharestatusscreens";

        /// <summary>
        /// The screens getter uses GetContentRoomPdfWithScreenIndexCb, a different delegate type
        /// from the single-screen GetContentRoomPdfCb.
        /// </summary>
        private GetContentRoomPdfCb getContentRoomPdfCb;
        private GetContentRoomPdfWithScreenIndexCb getContentRoomPdfScreensCb;

        /// <summary>
        /// Personal data has two get/set pairs that differ only in prefix: personalinfoinviverse
        /// here and personalinfoinchurch below.
        /// </summary>
        private const string SET_PERSONAL_DATA_WEB_API = "personalinfoinviverse/setpersonaldata";
        private const string GET_PERSONAL_DATA_WEB_API = "personalinfoinviverse/getpersonaldata";

        // Church
        private const string SET_PERSONAL_DATA_IN_CHURCH_WEB_API = "personalinfoinchurch/setpersonaldata";
        private const string GET_PERSONAL_DATA_IN_CHURCH_WEB_API = "personalinfoinchurch/getpersonaldata";

        /// <summary>
        /// 获取个人笔记内容
        /// </summary>
        private const string GET_PERSONAL_NOTE_DATA_WEB_API = "meetingroom/getpersonalnotecontents";
        /// <summary>
        /// 添加个人笔记内容（追加模式）
        /// </summary>
        private const string APPEND_PERSONAL_NOTE_CONTENT_WEB_API = "meetingroom/appendpersonalnotecontents";

        /// <summary>
        /// 清除个人笔记内容
        /// </summary>
        private const string CLEAR_PERSONAL_NOTE_CONTENTS_WEB_API = "meetingroom/clearpersonalnotecontents";

        /// <summary>
        /// 创建新的个人笔记内容
        /// </summary>
        private const string CREATE_NEW_PERSONAL_NOTE_WEB_API = "meetingroom/createnewpersonalnote";

        /// <summary>
        /// 获取桌面数据信息
        /// </summary>
        const string GET_TABLES_DATA_WEB_API = "meetingtable/gettables";

        /// <summary>
        /// All table paths share the meetingtable prefix. Close and force close are separate
        /// actions.
        /// </summary>
        const string SHARE_TABLE_WEB_API = "meetingtable/sharetable";

        /// <summary>
        /// 关闭桌面
        /// </summary>
        const string CLOSE_TABLE_WEB_API = "meetingtable/closetable";

        /// <summary>
        /// 进入桌子座位
        /// </summary>
        const string ENTER_SEAT_OF_TABLE_WEB_API = "meetingtable/enterseatoftable";

        /// <summary>
        /// 离开桌子座位
        /// </summary>
        const string LEAVE_SEAT_OF_TABLE_WEB_API = "meetingtable/leaveseatoftable";

        /// <summary>
        /// 强制关闭桌面
        /// </summary>
        const string FORCE_CLOSE_TABLE_WEB_API = "meetingtable/forceclosetable";


        /// <summary>
        /// These are five table callback fields, whose delegate types are nested in
        /// TableRequestCallbackDef. They match gettables, sharetable, closetable, enterseatoftable
        /// and leaveseatoftable by name.
        /// </summary>
        TableRequestCallbackDef.GetTablesDataCallback getTablesDataCb;
        TableRequestCallbackDef.TableShareCallback tableShareCb;
        TableRequestCallbackDef.TableCloseCallback closeTableCb;
        TableRequestCallbackDef.EnterSeatCallback enterSeatCb;
        TableRequestCallbackDef.LeaveSeatCallback leaveSeatCb;

        /// <summary>
        /// 从云存储拿当前的白板列表（ 自已的白板 ）
        /// </summary>
        const string GET_SELF_WHITEBOARD_LIST_WEB_API = "whiteboard/getselfwhiteboardlist";


        /// <summary>
        /// 从云存储拿当前的白板数据（ 自已的白板 ）
        /// </summary>
        const string GET_WHITEBOARD_DATA_WEB_API = "whiteboard/getwhiteboarddatabyid";


        /// <summary>
        /// 在云存储创建白板数据（自已的白板）
        /// </summary>
        const string CREATE_SELF_WHITEBOARD_WEB_API = "whiteboard/createselfwhiteboard";


        /// <summary>
        /// 在云存储更新白板数据（自已的白板）
        /// </summary>
        const string UPDATE_SELF_WHITEBOARD_WEB_API = "whiteboard/updateselfwhiteboard";


        /// <summary>
        /// 移除指定ID的白板
        /// </summary>
        const string REMOVE_WHITEBOARD_DATA_WEB_API = "whiteboard/removewhiteboarddatabyid";


        /// <summary>
        /// 增加一个白板的折线段
        /// </summary>
        const string ADD_LINES_ON_WHITEBOARD_WEB_API = "whiteboard/addlinesonwhiteboard";


        /// <summary>
        /// 清除白板中若干次的绘制
        /// </summary>
        const string REMOVE_LINES_ON_WHITEBOARD_WEB_API = "whiteboard/removelinesonwhiteboard";


        /// <summary>
        /// 更新一个白板的折线段
        /// </summary>
        const string UPDATE_LINES_ON_WHITEBOARD_WEB_API = "whiteboard/updatelinesonwhiteboard";


        /// <summary>
        /// 上传白板的快照图片
        /// </summary>
        const string UPLOAD_WHITEBOARD_SNAPSHOT_WEB_API = "whiteboard/uploadwhiteboardsnapshotbywhiteboardid";


        /// <summary>
        /// 强制管理员移除白板
        /// </summary>
        const string FORCE_REMOVE_WHITEBOARD_DATA_WEB_API = "whiteboard/forceremovewhiteboarddatabyid";
    }
}
