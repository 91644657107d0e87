/*
 * Builds and sends the client's web requests for meeting-minutes status, content-room models,
 * music playlists and avatar data. Each method fills a fresh WebRequestData and hands it to the
 * ManagerComponent<WebRequestManager> singleton. Results only ever come back through the string
 * callbacks the caller passes in. The signed-in user's profile token is attached whenever the
 * VRMeetingDataManager chain down to Profile exists. Content-room calls leave m_Url unset,
 * playlist calls point it at the manager's LoginServerUrl, and avatar calls at its
 * AccessAvatarDataUrl. The one exception to passing callbacks straight through is the avatar
 * binary upload: it parks the caller's success callback in the onUpdateAvatarBinaryDataComplete
 * field, and OnUpdateAvatarBinaryDataComplete unwraps the server response before invoking it.
 */
using System;
using UnityEngine;
using VRMeeting.Session;
using VRMeeting.Data;
using VRMeeting.Login;
using CommonComponent;
using VRMeetingApiDef = VRMeeting.VrMeetingWebServiceHelper;

namespace VRMeeting
{
    public partial class VrMeetingWebServiceHelper
    {
        /// <summary>
        /// Posts inData as a JSON body to the meeting-minutes status endpoint. The method returns
        /// nothing. The outcome reaches the caller only when the manager invokes inCb or inErrCb
        /// with a string. m_Url is never assigned, so the endpoint is chosen by the m_Api constant
        /// alone.
        /// </summary>
        public void GetMeetingMinutesStatusRequest(GetMeetingMinutesStatusData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            WebRequestData reqData = new WebRequestData();
            reqData.m_Api = VRMeetingApiDef.GET_MEETING_MINUTES_STATUS_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            reqData.m_UseJson = true;
            // Any link in this chain can be null, for example before a user profile has been
            // loaded. In that case m_AuthToken keeps whatever value WebRequestData starts with,
            // and the request is still sent. The same four-step guard appears in every method of
            // this file.
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // inData is stored on the request as the object itself. No serialization happens in
            // this method.
            reqData.m_Data = inData;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrCb;
            // Dispatch through ExecuteWebRequest. The call is placed after every field is set
            // because the manager receives the filled request object as-is.
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(reqData);
        }

        public void GetContentRoomMultipleModelDataRequest(RetrieveContentRoomData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            // The Enter and Leave logs only bracket the setup and the hand-off. Leave is printed
            // as soon as the request is passed to the manager, so it says nothing about whether a
            // response has arrived.
            Debug.Log("[VrMeetingWebServiceHelper][GetContentRoomMultipleModelDataRequest][Enter]");
            // If the manager singleton is absent, this logs and returns without calling inCb or
            // inErrorCb. A caller waiting on either callback then gets neither, so it must not
            // rely on one of them always firing.
            if (null == ManagerComponent<WebRequestManager>.Instance)
            {
                Debug.LogError("[VrMeetingWebServiceHelper][GetContentRoomMultipleModelDataRequest] VRMeetingWebRequestManager is null");
                return;
            }

            WebRequestData reqData = new WebRequestData();
            // Content-room calls differ from each other mainly in this endpoint constant and the
            // payload type. Method, JSON flag, token handling and dispatch are identical across
            // them.
            reqData.m_Api = VRMeetingApiDef.GET_CONTENT_ROOM_MULTIPLE_MODEL_DATA_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // inData is a RetrieveContentRoomData sent as the JSON body. The response string is
            // passed to inCb unchanged.
            reqData.m_Data = inData;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(reqData);
            Debug.Log("[VrMeetingWebServiceHelper][GetContentRoomMultipleModelDataRequest][Leave]");
        }

        /// <summary>
        /// Add and Update both take UpdateContentRoomData and set identical request fields apart
        /// from the endpoint constant. Which operation happens is therefore decided only by the
        /// endpoint the request reaches.
        /// </summary>
        public void AddContentRoomMultipleModelDataRequest(UpdateContentRoomData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            // Same early exit as the other content-room calls. Nothing is sent and neither
            // callback runs when the manager is missing.
            if (null == ManagerComponent<WebRequestManager>.Instance)
            {
                Debug.LogError("[VrMeetingWebServiceHelper][AddContentRoomMultipleModelDataRequest] VRMeetingWebRequestManager is null");
                return;
            }

            WebRequestData reqData = new WebRequestData();
            // Endpoint for adding model entries to a content room. The body is the caller's
            // UpdateContentRoomData.
            reqData.m_Api = VRMeetingApiDef.ADD_CONTENT_ROOM_MULTIPLE_MODEL_DATA_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            reqData.m_Data = inData;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(reqData);
        }

        /// <summary>
        /// Sends UpdateContentRoomData to the update endpoint. Apart from the endpoint constant, it
        /// is built exactly like AddContentRoomMultipleModelDataRequest.
        /// </summary>
        public void UpdateContentRoomMultipleModelDataRequest(UpdateContentRoomData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            if (null == ManagerComponent<WebRequestManager>.Instance)
            {
                Debug.LogError("[VrMeetingWebServiceHelper][RemoveContentRoomMultipleModelDataRequest] VRMeetingWebRequestManager is null");
                return;
            }

            WebRequestData reqData = new WebRequestData();
            // Only this constant separates the update request from the add request above.
            reqData.m_Api = VRMeetingApiDef.UPDATE_CONTENT_ROOM_MULTIPLE_MODEL_DATA_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            reqData.m_Data = inData;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(reqData);
        }

        /// <summary>
        /// Remove and ForceRemove both send an UpdateOrRemoveContentRoomModelInput, not the
        /// UpdateContentRoomData used by add and update. The two removal methods differ only in
        /// their endpoint constant and log tag.
        /// </summary>
        public void RemoveContentRoomMultipleModelDataRequest(UpdateOrRemoveContentRoomModelInput inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            if (null == ManagerComponent<WebRequestManager>.Instance)
            {
                Debug.LogError("[VrMeetingWebServiceHelper][RemoveContentRoomMultipleModelDataRequest] VRMeetingWebRequestManager is null");
                return;
            }

            WebRequestData reqData = new WebRequestData();
            // Endpoint for the ordinary removal. ForceRemoveContentRoomMultipleModelDataRequest
            // targets FORCE_REMOVE_CONTENT_ROOM_MULTIPLE_MODEL_DATA_WEB_API with the same payload
            // type.
            reqData.m_Api = VRMeetingApiDef.REMOVE_CONTENT_ROOM_MULTIPLE_MODEL_DATA_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            reqData.m_Data = inData;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(reqData);
        }

        /// <summary>
        /// Builds the same request as RemoveContentRoomMultipleModelDataRequest but sends it to the
        /// force-removal endpoint. The caller's callbacks are passed through untouched.
        /// </summary>
        public void ForceRemoveContentRoomMultipleModelDataRequest(UpdateOrRemoveContentRoomModelInput inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            if (null == ManagerComponent<WebRequestManager>.Instance)
            {
                Debug.LogError("[VrMeetingWebServiceHelper][ForceRemoveContentRoomMultipleModelDataRequest] VRMeetingWebRequestManager is null");
                return;
            }

            WebRequestData reqData = new WebRequestData();
            reqData.m_Api = VRMeetingApiDef.FORCE_REMOVE_CONTENT_ROOM_MULTIPLE_MODEL_DATA_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            reqData.m_Data = inData;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(reqData);
        }

        /// <summary>
        /// Changes model ownership using the same UpdateContentRoomData payload as add and update.
        /// The shape of data a caller fills is therefore shared across these three endpoints.
        /// </summary>
        public void UpdateContentRoomMultipleModelOwnerRequest(UpdateContentRoomData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            if (null == ManagerComponent<WebRequestManager>.Instance)
            {
                Debug.LogError("[VrMeetingWebServiceHelper][UpdateContentRoomMultipleModelOwnerRequest] VRMeetingWebRequestManager is null");
                return;
            }

            WebRequestData reqData = new WebRequestData();
            // Owner changes get their own endpoint even though the payload type matches the plain
            // update.
            reqData.m_Api = VRMeetingApiDef.UPDATE_CONTENT_ROOM_MULTIPLE_MODEL_OWNER_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            reqData.m_Data = inData;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(reqData);
        }

        /// <summary>
        /// The only content-room call with a dispatch choice. inIsImmediate defaults to false, so
        /// existing callers that omit it go through ExecuteWebRequest like the rest of this group.
        /// </summary>
        public void ForceUpdateIsPublishByRoomCreatorRequest(ForceUpdateModelIsPublishedByRoomCreatorInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb, bool inIsImmediate = false)
        {
            Debug.Log("[VrMeetingWebServiceHelper][ForceUpdateIsPublishByRoomCreatorRequest][Enter]");
            // The early exit happens after the Enter log but before Leave. A missing manager shows
            // up in the log as Enter followed by the error with no Leave.
            if (null == ManagerComponent<WebRequestManager>.Instance)
            {
                Debug.LogError("[VrMeetingWebServiceHelper][ForceUpdateIsPublishByRoomCreatorRequest] VRMeetingWebRequestManager is null");
                return;
            }

            WebRequestData reqData = new WebRequestData();
            reqData.m_Api = VRMeetingApiDef.FORCE_UPDATE_MODEL_IS_PUBLISH_BY_ROOM_CREATOR;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // The payload is a ForceUpdateModelIsPublishedByRoomCreatorInputData, passed without
            // modification.
            reqData.m_Data = inData;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrCb;
            // true sends the request through ExecuteImmediately and false through
            // ExecuteWebRequest. In both cases the same filled reqData and callbacks are used.
            if (inIsImmediate)
            {
                ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(reqData);
            }
            else
            {
                ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(reqData);
            }
            Debug.Log("[VrMeetingWebServiceHelper][ForceUpdateIsPublishByRoomCreatorRequest][Leave]");
        }

        /// <summary>
        /// Sends an UpdateMultipleModelDisplayGroupInput to the display-group endpoint. It has the
        /// same guard and JSON Post shape as the other content-room calls.
        /// </summary>
        public void UpdateContentRoomMultipleModelDisplayGroupRequest(UpdateMultipleModelDisplayGroupInput inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            if (null == ManagerComponent<WebRequestManager>.Instance)
            {
                Debug.LogError("[VrMeetingWebServiceHelper][UpdateContentRoomMultipleModelOwnerRequest] VRMeetingWebRequestManager is null");
                return;
            }

            WebRequestData reqData = new WebRequestData();
            // Endpoint for model display-group changes. The payload type here is specific to this
            // call.
            reqData.m_Api = VRMeetingApiDef.UPDATE_CONTENT_ROOM_MULTIPLE_MODEL_DISPLAY_GROUP_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            reqData.m_Data = inData;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(reqData);
        }

        //--------------- Music Playlist ----------------------

        public void GetMusicPlaylistDataRequest(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            // Playlist calls read the manager's LoginServerUrl into m_Url, so they target a
            // different base address than the content-room calls. This one is a GET with no body.
            WebRequestData reqData = new WebRequestData();
            reqData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.LoginServerUrl;
            reqData.m_Api = VRMeetingApiDef.GET_MUSIC_PLAYLIST_DATA_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Get;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // m_Data is explicitly null because a GET here carries no payload. Only the endpoint
            // and the token go out.
            reqData.m_Data = null;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrorCb;
            // Fetching the full playlist data goes through ExecuteImmediately. The add, update,
            // remove and reset calls below use ExecuteWebRequest instead.
            ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(reqData);
        }

        /// <summary>
        /// Posts a category query with the client version stamped in. Like the full fetch, it is
        /// dispatched through ExecuteImmediately.
        /// </summary>
        public void GetMusicPlaylistDataByCategoryRequest(RetrieveUserPlaylistInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData reqData = new WebRequestData();
            reqData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.LoginServerUrl;
            reqData.m_Api = VRMeetingApiDef.GET_MUSIC_PLAYLIST_DATA_BY_CATEGORY_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // Writes the client's full version string into the caller's own inData before sending,
            // so the caller's object still carries it afterwards. A null inData throws a
            // NullReferenceException here, before anything is dispatched and before either
            // callback could run.
            inData.version = Version.GetFullVersion();
            reqData.m_Data = inData;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(reqData);
        }

        /// <summary>
        /// Adds a playlist entry. Like the other playlist writes, it stamps the version into inData
        /// and is sent with ExecuteWebRequest.
        /// </summary>
        public void AddMusicPlaylistDataRequest(AddUserPlaylistInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData reqData = new WebRequestData();
            reqData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.LoginServerUrl;
            reqData.m_Api = VRMeetingApiDef.ADD_MUSIC_PLAYLIST_DATA_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // Version stamping happens before m_Data is assigned. It has to happen at some point
            // before dispatch so the body sent includes it.
            inData.version = Version.GetFullVersion();
            reqData.m_Data = inData;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(reqData);
        }

        /// <summary>
        /// Updates a playlist entry. The only differences from the add call are the payload type
        /// and the endpoint constant.
        /// </summary>
        public void UpdateMusicPlaylistDataRequest(UpdateUserPlaylistInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData reqData = new WebRequestData();
            reqData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.LoginServerUrl;
            reqData.m_Api = VRMeetingApiDef.UPDATE_MUSIC_PLAYLIST_DATA_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // Same version stamping as the other playlist writes. The caller's
            // UpdateUserPlaylistInputData is modified in place.
            inData.version = Version.GetFullVersion();
            reqData.m_Data = inData;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(reqData);
        }

        /// <summary>
        /// Removes a playlist entry. The RemoveUserPlaylistInputData also gets the version stamped
        /// before sending.
        /// </summary>
        public void RemoveMusicPlaylistDataRequest(RemoveUserPlaylistInputData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData reqData = new WebRequestData();
            reqData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.LoginServerUrl;
            reqData.m_Api = VRMeetingApiDef.REMOVE_MUSIC_PLAYLIST_DATA_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // Stamps the version into the removal payload, as the add and update calls do.
            inData.version = Version.GetFullVersion();
            reqData.m_Data = inData;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(reqData);
        }

        /// <summary>
        /// Resets the playlist to its default through a GET with no body and no version stamp. Only
        /// the endpoint and the token identify what is reset.
        /// </summary>
        public void ResetDefaultMusicPlaylistDataRequest(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData reqData = new WebRequestData();
            reqData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.LoginServerUrl;
            reqData.m_Api = VRMeetingApiDef.RESET_DEFAULT_MUSIC_PLAYLIST_DATA_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Get;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // No payload is sent, matching GetMusicPlaylistDataRequest, but this call uses
            // ExecuteWebRequest rather than ExecuteImmediately.
            reqData.m_Data = null;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(reqData);
        }


        //// --- New Gen Avatar operation requests --- /////
        public void GetAvatarListRequest(CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            // Avatar calls point m_Url at the manager's AccessAvatarDataUrl. Their base address is
            // distinct from both the default used by content-room calls and the login server used
            // by playlists.
            WebRequestData reqData = new WebRequestData();
            reqData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.AccessAvatarDataUrl;
            reqData.m_Api = VRMeetingApiDef.GET_AVATAR_LIST_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Get;
            // This GET sets m_UseJson to false, while the two playlist GETs above set it to true
            // even though none of them has a body.
            reqData.m_UseJson = false;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            reqData.m_Data = null;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrorCb;
            // The avatar list is fetched through ExecuteImmediately. The other avatar calls use
            // ExecuteWebRequest or UploadFile.
            ManagerComponent<WebRequestManager>.Instance.ExecuteImmediately(reqData);
        }

        /// <summary>
        /// Posts the caller's NewGenAvatarCustomData as JSON to the avatar service. The response
        /// string goes to inCb untouched.
        /// </summary>
        public void UpdateAvatarCustomDataRequest(NewGenAvatarCustomData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            WebRequestData reqData = new WebRequestData();
            reqData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.AccessAvatarDataUrl;
            reqData.m_Api = VRMeetingApiDef.UPDATE_AVATAR_CUSTOM_DATA_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            reqData.m_Data = inData;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(reqData);
        }

        public void UpdateAvatarBinaryDataRequest(NewGenBinaryDataWithId inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            // The caller's success callback is kept in a single field instead of on the request.
            // If this method is called again before the first response arrives, the stored
            // callback is replaced, and the first response to come back consumes and clears it.
            onUpdateAvatarBinaryDataComplete = inCb;

            // Builds a multipart form body with an id text field taken from inData.id and the raw
            // bytes under the binarydata part. The filename is URL-escaped and the part is labeled
            // application/octet-stream.
            WWWForm UpdateForm = new WWWForm();
            UpdateForm.AddField("id", inData.id.ToString());
            UpdateForm.AddBinaryData("binarydata", inData.BinaryData, WWW.EscapeURL(inData.filename), "application/octet-stream");

            WebRequestData reqData = new WebRequestData();            
            reqData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.AccessAvatarDataUrl;
            reqData.m_Api = VRMeetingApiDef.UPDATE_AVATAR_BINARY_DATA_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
           
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            // The form object itself is the body. m_UseJson is therefore false, and the request
            // goes through UploadFile instead of ExecuteWebRequest.
            reqData.m_Data = UpdateForm;
            reqData.m_UseJson = false;

            // Success is routed through OnUpdateAvatarBinaryDataComplete so the response can be
            // unwrapped first. Errors go straight to inErrorCb and leave the stored success
            // callback in place until the next upload overwrites it.
            reqData.m_Cb = this.OnUpdateAvatarBinaryDataComplete;
            reqData.m_ErrorCb = inErrorCb;
            ManagerComponent<WebRequestManager>.Instance.UploadFile(reqData);
        }

        /// <summary>
        /// Parses the upload response with JSONObject and forwards the JSON text of its data field
        /// to the callback stored by UpdateAvatarBinaryDataRequest. The stored callback is then
        /// cleared so a later response cannot reach it. When data is missing, the raw response is
        /// logged and the callback still receives an empty string, so callers must read an empty
        /// result as no data. When no callback is stored, the response is dropped after an error
        /// log.
        /// </summary>
        private void OnUpdateAvatarBinaryDataComplete(string inStr)
        {
            JSONObject json = new JSONObject(inStr, -2, false, false);
            // Starts empty so the callback is invoked with an empty string, not null, whenever the
            // response lacks a data field.
            string strData = "";
            if (json.HasField("data"))
            {
                // ToString gives the data field's JSON text, not the whole response. For example,
                // a response whose data field holds an object yields only that object's text,
                // without the outer wrapper.
                strData = json.GetField("data").ToString();
            }
            else
            {
                Debug.LogError("[VrMeetingWebServiceHelper][OnUpdateAvatarBinaryDataComplete] Server didn't return data, raw string : " + inStr);
            }
            if (null != onUpdateAvatarBinaryDataComplete)
            {
                // The callback runs before the field is cleared. If the callback itself starts
                // another UpdateAvatarBinaryDataRequest, the new callback it stores is wiped by
                // the next line.
                onUpdateAvatarBinaryDataComplete(strData);
                onUpdateAvatarBinaryDataComplete = null;
            }
            else
            {
                Debug.LogError("[VrMeetingWebServiceHelper][OnUpdateAvatarBinaryDataComplete] onUpdateAvatarBinaryDataComplete is null");
            }
        }

        /// <summary>
        /// Posts an avatar id to the delete endpoint as JSON. The caller's callbacks are passed
        /// through directly.
        /// </summary>
        public void DeleteAvatarDataRequest(NewGenAvatarIdData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            WebRequestData reqData = new WebRequestData();
            reqData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.AccessAvatarDataUrl;
            reqData.m_Api = VRMeetingApiDef.DELETE_AVATAR_DATA_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            reqData.m_Data = inData;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(reqData);
        }

        /// <summary>
        /// Fetches one avatar's data by id from the avatar service. The callbacks receive the raw
        /// response string.
        /// </summary>
        public void GetNewGenAvatarDataRequest(NewGenAvatarIdData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            WebRequestData reqData = new WebRequestData();
            reqData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.AccessAvatarDataUrl;
            reqData.m_Api = VRMeetingApiDef.GET_NEW_GEN_AVATAR_DATA_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            reqData.m_Data = inData;
            // m_Retry is set to 2 only in this method. Every other request in this file leaves it
            // at its initial value.
            reqData.m_Retry = 2;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(reqData);
        }

        /// <summary>
        /// Marks the avatar with the given id as the current one on the avatar service, using the
        /// same id payload as delete and fetch.
        /// </summary>
        public void SetCurrentAvatarActivateRequest(NewGenAvatarIdData inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrCb)
        {
            WebRequestData reqData = new WebRequestData();
            reqData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.AccessAvatarDataUrl;
            reqData.m_Api = VRMeetingApiDef.SET_CURRENT_AVATAR_ACTIVATE_BY_ID_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            reqData.m_UseJson = true;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            reqData.m_Data = inData;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrCb;
            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(reqData);
        }

        /// <summary>
        /// Uses the same multipart layout as UpdateAvatarBinaryDataRequest, but the part is labeled
        /// image/png and inCb is passed straight through. The caller therefore receives the raw
        /// response rather than an unwrapped data field, and the shared callback field is not
        /// touched.
        /// </summary>
        public void UpdateAvatarSnapshotTextureRequest(NewGenBinaryDataWithId inData, CallbackDefs.StringDelegate inCb, CallbackDefs.StringDelegate inErrorCb)
        {
            WWWForm UpdateForm = new WWWForm();
            UpdateForm.AddField("id", inData.id.ToString());
            // The binarydata part name and the URL-escaped filename match the binary upload; only
            // the content type differs.
            UpdateForm.AddBinaryData("binarydata", inData.BinaryData, WWW.EscapeURL(inData.filename), "image/png");

            WebRequestData reqData = new WebRequestData();
            reqData.m_Url = CommonComponent.ManagerComponent<WebRequestManager>.Instance.AccessAvatarDataUrl;
            reqData.m_Api = VRMeetingApiDef.UPLOAD_AVATAR_SNAPSHOT_TEXTURE_WEB_API;
            reqData.m_Method = WEB_REQUEST_METHOD.Post;
            if (null != VRMeetingDataManager.instance && null != VRMeetingDataManager.instance.UsersData && null != VRMeetingDataManager.instance.UsersData.Me && null != VRMeetingDataManager.instance.UsersData.Me.Profile)
            {
                reqData.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            reqData.m_Data = UpdateForm;
            reqData.m_UseJson = false;
            reqData.m_Cb = inCb;
            reqData.m_ErrorCb = inErrorCb;
            // Sent through UploadFile because the body is a WWWForm, not a JSON object. This
            // matches the binary upload path.
            ManagerComponent<WebRequestManager>.Instance.UploadFile(reqData);
        }

    }
}
