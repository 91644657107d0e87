using System;
using CallbackDefs;
using CommonComponent;
using UnityEngine;
using VRMeeting.Data;

namespace VRMeeting
{
    // Web requests for the custom (UGC) scenes, the files kept by S3 key and the meetings of the VFB organizations.
    public class VrMeetingWebServiceHelperForCustomScene
    {
        /// <summary>
        /// These paths are appended to ServerUrl. Every one is sent as a JSON POST, with the
        /// signed-in user's token when there is one.
        /// </summary>
        private const string RETRIEVE_CUSTOM_SCENE_WEB_API = "customscene/retrievecustomscene";
        private const string RETRIEVE_URL_BY_S3_KEY_WEB_API = "s3/retrieveurlbys3key";
        private const string RETRIEVE_ORG_MEETINGS_BY_ORG_TYPE_WEB_API = "vfborgmeeting/retrieveorgmeetingsbyorgtype";
        private const string RETRIEVE_ORG_MEETINGS_BY_ORG_TYPE_AND_BELONG_WEB_API = "vfborgmeeting/retrieveorgmeetingsbyorgtypeandbelong";
        private const string RETRIEVE_MULTIPLE_ORG_MEETINGS_WEB_API = "vfborgmeeting/retrievemultipleorgmeetings";
        private const string RETRIEVE_ALL_ORG_MEETINGS_WEB_API = "vfborgmeeting/retrieveallorgmeetings";
        private const string RETRIEVE_ORG_MEETING_TYPE_BY_ROOM_TOKEN_WEB_API = "vfborgmeeting/retrieveorgmeetingtypebyroomtoken";
        private const string RETRIEVE_ORG_MEETING_TYPE_BY_ROOM_ID_WEB_API = "vfborgmeeting/retrieveorgmeetingtypebyroomid";
        private const string RETRIEVE_USER_VALIDATION_IN_ORG_MEETING_WEB_API = "vfborgmeeting/retrieveuservalidationinorgmeeting";

        public void RetrieveCustomSceneRequest(RetrieveCustomSceneInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_CUSTOM_SCENE_WEB_API, inData, inCb, inErrorCb);
        }

        public void RetrieveUrlByS3KeyRequest(RetrieveUrlByS3KeyInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_URL_BY_S3_KEY_WEB_API, inData, inCb, inErrorCb);
        }

        public void RetrieveOrgMeetingsByOrgTypeRequest(RetrieveOrgMeetingsByOrgTypeInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_ORG_MEETINGS_BY_ORG_TYPE_WEB_API, inData, inCb, inErrorCb);
        }

        public void RetrieveOrgMeetingsByOrgTypeAndBelongRequest(RetrieveOrgMeetingsByOrgTypeAndBelongInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_ORG_MEETINGS_BY_ORG_TYPE_AND_BELONG_WEB_API, inData, inCb, inErrorCb);
        }

        public void RetrieveMultipleOrgMeetingsRequest(RetrieveMultipleOrgMeetingsInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_MULTIPLE_ORG_MEETINGS_WEB_API, inData, inCb, inErrorCb);
        }

        public void RetrieveAllOrgMeetingsRequest(RetrieveAllOrgMeetingsInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_ALL_ORG_MEETINGS_WEB_API, inData, inCb, inErrorCb);
        }

        public void RetrieveOrgMeetingTypeByRoomTokenRequest(RetrieveOrgMeetingTypeByRoomTokenInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_ORG_MEETING_TYPE_BY_ROOM_TOKEN_WEB_API, inData, inCb, inErrorCb);
        }

        public void RetrieveOrgMeetingTypeByRoomIdRequest(RetrieveOrgMeetingTypeByRoomIdInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_ORG_MEETING_TYPE_BY_ROOM_ID_WEB_API, inData, inCb, inErrorCb);
        }

        // The answer is the JSON string "valid" when the user may join the meeting.
        public void RetrieveUserValidationInOrgMeeting(RetrieveUserValidationInOrgMeetingInputData inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            SendRequest(RETRIEVE_USER_VALIDATION_IN_ORG_MEETING_WEB_API, inData, inCb, inErrorCb);
        }

        // Gets the custom scene, then downloads its cover image (by its url, or else by its S3 key).
        // The callback gets the texture, or null when any step fails.
        public void RetrieveCustomSceneThenDownloadCoverImg(RetrieveCustomSceneInputData inData, Action<Texture2D, string> inCb)
        {
            // On success inStr is the envelope's "data" field as JSON text, or an empty string
            // when the server sent none.
            RetrieveCustomSceneRequest(inData, (string inStr) =>
            {
                CustomSceneModel scene = null;
                try
                {
                    // Malformed JSON throws. The catch leaves scene null, so the caller still gets
                    // a single null answer below.
                    scene = JsonUtility.FromJson<CustomSceneModel>(inStr);
                }
                catch (Exception e)
                {
                    Debug.LogError("[VrMeetingWebServiceHelperForCustomScene][RetrieveCustomSceneThenDownloadCoverImg] Unable to parse the custom scene, exception : " + e.Message);
                }

                // Each branch hands inCb on to exactly one place, either directly or through
                // DownloadTexture.
                if (scene == null)
                {
                    Invoke(inCb, null, string.Empty);
                }
                else if (!string.IsNullOrEmpty(scene.coverImgUrl))
                {
                    // A direct url wins over the S3 key. The key costs one more round trip to turn
                    // it into a url.
                    DownloadTexture(scene.coverImgUrl, inCb);
                }
                else if (!string.IsNullOrEmpty(scene.coverImgS3Key))
                {
                    RetrieveUrlByS3KeyInputData urlInput = new RetrieveUrlByS3KeyInputData();
                    urlInput.s3Key = scene.coverImgS3Key;
                    RetrieveUrlByS3KeyRequest(urlInput, (string inUrlStr) =>
                    {
                        UrlsData urls = null;
                        try
                        {
                            urls = JsonUtility.FromJson<UrlsData>(inUrlStr);
                        }
                        catch (Exception e)
                        {
                            Debug.LogError("[VrMeetingWebServiceHelperForCustomScene][RetrieveCustomSceneThenDownloadCoverImg] Unable to parse the urls, exception : " + e.Message);
                        }

                        // Only the first url of the answer is used. A missing list, an empty list
                        // or an empty first url all end as a null texture.
                        if (urls != null && urls.Urls != null && urls.Urls.Length > 0 && !string.IsNullOrEmpty(urls.Urls[0].Url))
                        {
                            DownloadTexture(urls.Urls[0].Url, inCb);
                        }
                        else
                        {
                            Invoke(inCb, null, string.Empty);
                        }
                    },
                    (string inErr) => Invoke(inCb, null, string.Empty));
                }
                else
                {
                    // Neither a url nor an S3 key is set, so there is nothing to download.
                    Debug.LogWarning("[VrMeetingWebServiceHelperForCustomScene][RetrieveCustomSceneThenDownloadCoverImg] The custom scene has no cover image, id : " + scene.id);
                    Invoke(inCb, null, string.Empty);
                }
            },
            (string inErr) =>
            {
                Debug.LogError("[VrMeetingWebServiceHelperForCustomScene][RetrieveCustomSceneThenDownloadCoverImg] Retrieve custom scene failed : " + inErr);
                Invoke(inCb, null, string.Empty);
            });
        }

        /// <summary>
        /// Runs through the manager's download queue as a GET of inUrl itself, because m_Api is
        /// empty and the two are concatenated.
        /// </summary>
        private void DownloadTexture(string inUrl, Action<Texture2D, string> inCb)
        {
            WebRequestData data = new WebRequestData();
            data.m_Url = inUrl;
            data.m_Api = string.Empty;
            data.m_Method = WEB_REQUEST_METHOD.Get;
            data.m_DownloadFilePath = string.Empty;
            data.m_DownloadFileCb = (byte[] inBytes, string inPath) =>
            {
                Texture2D texture = null;
                // Null or empty bytes give a null texture rather than an error.
                if (inBytes != null && inBytes.Length > 0)
                {
                    // 2x2 is only a starting size; LoadImage resizes the texture to the decoded
                    // image.
                    texture = new Texture2D(2, 2);
                    // LoadImage returns false for bytes that are not a PNG or JPG image, and the
                    // half-built texture is dropped.
                    if (!texture.LoadImage(inBytes))
                    {
                        texture = null;
                    }
                }
                Invoke(inCb, texture, inUrl);
            };
            data.m_ErrorCb = (string inErr) =>
            {
                Debug.LogError("[VrMeetingWebServiceHelperForCustomScene][DownloadTexture] Download failed : " + inErr);
                Invoke(inCb, null, inUrl);
            };

            ManagerComponent<WebRequestManager>.Instance.DownloadFile(data);
        }

        /// <summary>
        /// Tolerates a null callback. The string is the url that was tried, or empty when no
        /// download began.
        /// </summary>
        private static void Invoke(Action<Texture2D, string> inCb, Texture2D inTexture, string inPath)
        {
            if (inCb != null)
            {
                inCb(inTexture, inPath);
            }
        }

        /// <summary>
        /// m_Url is set here from ServerUrl at call time. The other helpers leave it empty and let
        /// the manager fill it in when the request is queued.
        /// </summary>
        private void SendRequest(string inApi, object inData, StringDelegate inCb, StringDelegate inErrorCb)
        {
            WebRequestData webApi = new WebRequestData();
            webApi.m_Url = ManagerComponent<WebRequestManager>.Instance.ServerUrl;
            webApi.m_Api = inApi;
            webApi.m_Method = WEB_REQUEST_METHOD.Post;
            webApi.m_UseJson = true;
            // Without a signed-in profile no token is set, and the manager then sends no AuthKey
            // header.
            if (VRMeetingDataManager.instance != null && VRMeetingDataManager.instance.UsersData != null && VRMeetingDataManager.instance.UsersData.Me != null && VRMeetingDataManager.instance.UsersData.Me.Profile != null)
            {
                webApi.m_AuthToken = VRMeetingDataManager.instance.UsersData.Me.Profile.TellemexToken;
            }
            webApi.m_Data = inData;
            webApi.m_Cb = inCb;
            webApi.m_ErrorCb = inErrorCb;

            ManagerComponent<WebRequestManager>.Instance.ExecuteWebRequest(webApi);
        }
    }
}
