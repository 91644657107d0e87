/*
 * Fetches a bulletin record from the meeting web service and turns its first message into scene
 * asset bundle metadata. GetAssetBundleInfo builds a 24-hour query window starting now and awaits
 * the GET request in ForecGetBulletinListAsync. It then filters and converts the JSON reply in
 * ParseCloudBulletinListObject, reads key=value pairs from the first message in ParseMetaData, and
 * hands the result to the caller's callback. The small data classes carry the query window, the
 * parsed bulletin and the final metadata between these steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Threading.Tasks;
using CommonComponent;

namespace VRMeeting.sceneAssetBundle
{
    /// <summary>
    /// Time window in Unix seconds. It is only used to check the reply's start and end times; the
    /// HTTP request itself is built without it.
    /// </summary>
    public class BulletinQuery
    {
        public long startTime { get; set; }
        public long endTime { get; set; }
        public string DisplayTarget { get; set; }
    }

    public class SimpleBulletinMessage
    {
        public string title { get; set; }
        public string content { get; set; }
        public string languageStr { get; set; }
    }

    public class BulletinInfo
    {
        public bool afterSignIn { get; set; }
        public long startTime { get; set; }
        public long endTime { get; set; }
        /// <summary>
        /// One entry per element of the reply's "message" array, in the order received.
        /// </summary>
        public List<SimpleBulletinMessage> bulletinMessages;
    }

    public class SceneAssetDataInfo
    {
        public string LatestVersion { get; set; }
        public string PrevVersion { get; set; }
        public string root { get; set; }
        public string appMin { get; set; }
        public string vrHomeMin { get; set; }
    }
    public class WebServiceSceneAssetBundleHelper
    {
        string syncApiDomain = "";
        protected static readonly string _CheckBulletinAPI = "api/meetingentrance/v1/bulletin/asset";

        /// <summary>
        /// If the reply is null, fails, or holds no usable bulletin, the callback still receives a
        /// new SceneAssetDataInfo whose fields are all null.
        /// </summary>
        public async void GetAssetBundleInfo( Action<SceneAssetDataInfo> ahCallBack)
        {
            BulletinQuery bqData = new BulletinQuery();
            bqData.startTime = GetTimestampSec();
            // The window spans one day from now, e.g. startTime 1000 gives endTime 1000 + 86400 =
            // 87400.
            bqData.endTime = bqData.startTime + (24 * 3600);
            bqData.DisplayTarget = "filetool";
            
            JSONObject jsRoot = await ForecGetBulletinListAsync(bqData);
            string msg;
            int nCode;
            // The msg and nCode outputs are not used after this call.
            List<BulletinInfo> retBulletinList = ParseCloudBulletinListObject(bqData, jsRoot, out msg, out nCode);
            var parentReturn = ParseMetaData( retBulletinList);
            ahCallBack?.Invoke(parentReturn);

        }

        /// <summary>
        /// Whole seconds since the Unix epoch in UTC; the cast drops the fractional part.
        /// </summary>
        protected static long GetTimestampSec()
        {
            DateTime startTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            long timestamp = (long)(DateTime.UtcNow - startTime).TotalSeconds;
            return timestamp;
        }

        protected async Task<JSONObject> ForecGetBulletinListAsync(BulletinQuery bqData)
        {

            // The domain is recomputed from the login server URL on every request and kept in the
            // shared field.
            syncApiDomain = ViveSyncDomain.GetWebServiceDomain(ManagerComponent<WebRequestManager>.Instance.LoginServerUrl);
            RestAPIData rad = new RestAPIData()
            {
                m_szUrl = syncApiDomain,
                m_szApi = _CheckBulletinAPI,
                m_nParseLevel = 2
            };
            bool resultBool = false;
            CommonComponent.SocialManager.instance.GetAccountDomain( ref resultBool );
            // GetAccountDomain sets resultBool through ref; true selects the medium timeout, false
            // the more sensitive one.
            rad.RequestTimeOut = (resultBool)? SimpleRestAPIUtil.MediumTimeout : SimpleRestAPIUtil.SensitiveTimeout ;
            Debug.Log("[WebServiceSceneAssetBundleHelper]:[ForecGetBulletinListAsync] : " + syncApiDomain + _CheckBulletinAPI);
            SimpleRestAPIUtil SrAPIUtil = new SimpleRestAPIUtil(rad, "GET", eRestAPIContent.Jason);
            
            return await SrAPIUtil.SendRequest();
        }


        /// <summary>
        /// Returns null when the reply is null or sruCode is not 0, and an empty list when endTime
        /// is absent or the bulletin falls outside the query window. Otherwise it returns a list
        /// with exactly one BulletinInfo. nCode is left at 2 on every path, and msg becomes
        /// "Success" only on the empty-list paths.
        /// </summary>
        protected List<BulletinInfo> ParseCloudBulletinListObject( BulletinQuery bqData, JSONObject jsRetObj, out string msg, out int nCode)
        {
            msg = "Somethin went wrong, please try later..";
            nCode = 2;
            string logFormat = "[WebServiceSceneAssetBundleHelper:ParseCloudBulletinListObject]";
            List<BulletinInfo> retBulletinList = null;
            if (jsRetObj != null)
            {
                int sruCode;
                // The default of 1 means a reply without sruCode is treated as a failure.
                jsRetObj.GetField(out sruCode, "sruCode", 1);
                BulletinInfo bulletinRetData = null;
                if (sruCode == 0)
                {
                    retBulletinList = new List<BulletinInfo>();
                    long n64;
                    // This call is used only as a presence check for endTime; the values are read
                    // again directly below.
                    if (!jsRetObj.GetField(out n64, "endTime", -1L))
                    {
                        msg = "Success";
                        Debug.LogErrorFormat("{0} No Bulletin message!!", logFormat);
                        return retBulletinList;
                    }

                    long endTime = jsRetObj.GetField("endTime").i;
                    long startTime = jsRetObj.GetField("startTime").i;

                    // Keeps the bulletin if its span overlaps the query window at all. For
                    // example, a bulletin from 500 to 2000 against a window from 1000 to 87400
                    // passes, because 2000 is not before 1000 and 500 is not after 87400.
                    if (endTime < bqData.startTime || startTime > bqData.endTime)
                    {
                        msg = "Success";
                        Debug.LogWarningFormat("{0} Bulletin message is not in valid time range!", logFormat);
                        return retBulletinList;
                    }

                    bulletinRetData = new BulletinInfo();
                    bulletinRetData.endTime = endTime;
                    bulletinRetData.startTime = startTime;
                    bool bAfterSingIn;
                    jsRetObj.GetField(out bAfterSingIn, "afterSignIn", false);
                    bulletinRetData.afterSignIn = bAfterSingIn;
                    bulletinRetData.bulletinMessages = new List<SimpleBulletinMessage>();

                    // Fields missing from a message entry become empty strings rather than null.
                    List<JSONObject> messageList = jsRetObj.GetField("message").list;
                    foreach (var msObject in messageList)
                    {
                        SimpleBulletinMessage msgItem = new SimpleBulletinMessage();
                        string title;
                        msObject.GetField(out title, "title", "");
                        Debug.LogFormat("{0} message title:{1}", logFormat, title);
                        msgItem.title = title;
                        string localMsg;
                        msObject.GetField(out localMsg, "content", "");
                        msgItem.content = localMsg;
                        string strLang;
                        msObject.GetField(out strLang, "languageCode", "");
                        msgItem.languageStr = strLang;
                        bulletinRetData.bulletinMessages.Add(msgItem);
                    }

                    Debug.LogFormat("{0} Valid lanaguage count:{1}", logFormat, bulletinRetData.bulletinMessages.Count);
                    retBulletinList.Add(bulletinRetData);

                }
                else
                {
                    Debug.LogWarningFormat("{0} Can't get bulletin list from server.!!", logFormat);
                }
            }
            else
            {
                Debug.LogErrorFormat("{0} get null list object from server!", logFormat);
            }

            return retBulletinList;
        }

        /// <summary>
        /// Only the content of the first message of the first bulletin is read. Content such as
        /// "LatestVersion=2|root=scenes" yields LatestVersion "2" and root "scenes". Keys are
        /// matched case-sensitively, unknown keys are ignored, and a repeated key keeps its last
        /// value.
        /// </summary>
        protected SceneAssetDataInfo ParseMetaData(List<BulletinInfo> retBulletinList)
        {
            SceneAssetDataInfo parentRet = new SceneAssetDataInfo();
            if (retBulletinList != null && retBulletinList.Count > 0)
            {
                var messageData = retBulletinList[0];
                if (messageData != null)
                {
                    if (messageData.bulletinMessages.Count > 0 && messageData.bulletinMessages[0] != null)
                    {
                        string retMsg = messageData.bulletinMessages[0].content;
                        // RemoveEmptyEntries drops the empty pieces produced by consecutive or
                        // trailing '|' characters.
                        string[] metaCommandMessage = retMsg.Split(new char[] { '|', '|' }, StringSplitOptions.RemoveEmptyEntries);

                        foreach (string _message in metaCommandMessage)
                        {
                            // Segments without '=' give a single element and are skipped. If a
                            // value contains '=', only the text before the next '=' is kept, e.g.
                            // "root=a=b" sets root to "a".
                            string[] metaValue = _message.Split('=');
                            if (metaValue.Length >= 2)
                            {
                                if (metaValue[0].Equals("LatestVersion"))
                                    {
                                        parentRet.LatestVersion = metaValue[1];
                                    }
                                    else if (metaValue[0].Equals("PrevVersion"))
                                    {
                                        parentRet.PrevVersion = metaValue[1];
                                    }
                                    else if (metaValue[0].Equals("root"))
                                    {
                                        parentRet.root = metaValue[1];
                                    }
                                    else if (metaValue[0].Equals("appMin"))
                                    {
                                        parentRet.appMin = metaValue[1];
                                    }
                                    else if (metaValue[0].Equals("vrHomeMin"))
                                    {
                                        parentRet.vrHomeMin = metaValue[1];
                                    }
                            }
                        }

                    }
                    
                }

            }
            return parentRet;
        }
    }
}
