/*
 * Drives a poster that opens a portal through two button helpers, one for the normal state and one
 * for the pressed state. Its configuration comes from serialized fields or from
 * SetCustomSceneDeepLink, which also finds poster renderers and title texts by name under a root
 * transform. While enabled, it handles settings events. The first setting whose tag matches this
 * poster either hides the poster or passes data, the open flag, a title and a texture URL to the
 * buttons. Images arrive in two ways: a direct URL whose bytes go to the _PictureMap slot of
 * posterMats, or an S3 key resolved to a URL whose texture goes to _MainTex on the renderers found
 * by name.
 */
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Data;
using UnityEngine;
using VRMeeting.Events.UI;
using System.Collections.Generic;
using TMPro;
using VRMeeting.Altatro.Events;
using CommonComponent;

namespace VRMeeting.Altatro.Portal
{
    /// <summary>
    /// For custom scene open portal UI or deeplink UI.
    /// </summary>
    public class AltatroDeeplinkPosterUiHelper : MonoBehaviour
    {
        /// <summary>
        /// The two helpers for the idle and pressed states. OnEnable only resets normalBtn.
        /// </summary>
        [SerializeField]
        private AltatroOpenSuperAppPortalUiHelper normalBtn = null;
        [SerializeField]
        private AltatroOpenSuperAppPortalUiHelper pressedBtn = null;

        public AltatroOpenSuperAppPortalUiHelper NormalBtn
        {
            get => normalBtn; 
        }

        public AltatroOpenSuperAppPortalUiHelper PressedBtn
        {
            get => pressedBtn; 
        }

        /// <summary>
        /// Materials that receive a directly downloaded texture. GetDownloadedPosterTexture reads
        /// from the first one.
        /// </summary>
        [SerializeField]
        private Material[] posterMats = null;

        /// <summary>
        /// Title texts. The whole array is replaced when SetCustomSceneDeepLink receives title
        /// names.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI[] posterTitles = null;

        public string OpenedByUiTag
        {
            get => openedByUiTag; 
        }

        /// <summary>
        /// Compared with each setting's OpenByUiTag. While it is empty, settings events are
        /// ignored.
        /// </summary>
        [SerializeField]
        private string openedByUiTag;

        /// <summary>
        /// Font put on every title whenever UpdateTitles runs.
        /// </summary>
        [SerializeField]
        private TMP_FontAsset fontAsset = null;

        public string PosterTitle
        {
            get => posterTitle; 
        }

        /// <summary>
        /// For customized scene with posters.
        /// </summary>
        public void SetCustomSceneDeepLink(AltatroOpenSuperAppPortalUiHelper inNormalBtn
            , AltatroOpenSuperAppPortalUiHelper inPressedBtn
            , Vector3 inOpenPortalPos, Vector3 inOpenPortalRot, string inOpenedByUiTag
            , string[] posterRendererTransNames, string[] posterTitleTransNames, Transform posterRootTransform)
        {
            Debug.Log("[AltatroDeeplinkPosterUiHelper][SetCustomSceneDeepLink][Enter] " + inOpenedByUiTag);

            openedByUiTag = inOpenedByUiTag;
            normalBtn = inNormalBtn;
            pressedBtn = inPressedBtn;

            // Both buttons get the same portal position and rotation. Neither button nor
            // posterRootTransform is null-checked, so all three must be given.
            normalBtn.SetupCustomScenePosRot(inOpenPortalPos, inOpenPortalRot);

            pressedBtn.SetupCustomScenePosRot(inOpenPortalPos, inOpenPortalRot);

            // Includes inactive descendants and the root itself, so every name lookup below
            // searches this one snapshot.
            Transform[] trans = posterRootTransform.GetComponentsInChildren<Transform>(true);

            // A null names array keeps the previous renderer list. A non-null array clears it and
            // rebuilds it, skipping names that are missing or have no Renderer, so the list can be
            // shorter than the array.
            if (null != posterRendererTransNames)
            {
                customScenePosterRendererList.Clear();

                for(int i = 0; i < posterRendererTransNames.Length; i++)
                {
                    Transform posterTrans = FindTransformOfName(trans, posterRendererTransNames[i]);
                    if(null == posterTrans)
                    {
                        Debug.LogError("[AltatroDeeplinkPosterUiHelper][SetCustomSceneDeepLink] "
                            + posterRendererTransNames[i] + " not found under " + posterRootTransform.name);
                        continue;
                    }

                    Renderer posterRenderer = posterTrans.GetComponent<Renderer>();
                    if(null == posterRenderer)
                    {
                        Debug.LogError("[AltatroDeeplinkPosterUiHelper][SetCustomSceneDeepLink] "
                            + posterRendererTransNames[i] + " does not have Renderer.");
                        continue;
                    }

                    customScenePosterRendererList.Add(posterRenderer);
                }
            }

            if (null != posterTitleTransNames)
            {
                // Built fresh and always replaces posterTitles. For example, three names with one
                // missing leave two titles, and no matches leave an empty array.
                List<TextMeshProUGUI> list = new List<TextMeshProUGUI>();
                for (int i = 0; i < posterTitleTransNames.Length; i++)
                {
                    Transform posterTitleTrans = FindTransformOfName(trans, posterTitleTransNames[i]);
                    if (null == posterTitleTrans)
                    {
                        Debug.LogError("[AltatroDeeplinkPosterUiHelper][SetCustomSceneDeepLink] "
                            + posterTitleTransNames[i] + " not found under " + posterRootTransform.name);
                        continue;
                    }

                    TextMeshProUGUI posterTitleTmp = posterTitleTrans.GetComponent<TextMeshProUGUI>();
                    if (null == posterTitleTmp)
                    {
                        Debug.LogError("[AltatroDeeplinkPosterUiHelper][SetCustomSceneDeepLink] "
                            + posterTitleTransNames[i] + " does not have TextMeshProUGUI.");
                        continue;
                    }

                    list.Add(posterTitleTmp);
                }

                posterTitles = list.ToArray();
            }

            Debug.Log("[AltatroDeeplinkPosterUiHelper][SetCustomSceneDeepLink][Leave]]");
        }

        /// <summary>
        /// Linear search by exact name that returns the first match in array order, so a duplicate
        /// name resolves to the earlier transform. Returns null when nothing matches.
        /// </summary>
        public static Transform FindTransformOfName(Transform[] transforms, string name)
        {
            foreach (Transform t in transforms)
            {
                if (t.name == name)
                {
                    return t;
                }
            }
            return null;
        }

        /// <summary>
        /// Renderers that receive the S3-key texture. It stays empty until SetCustomSceneDeepLink
        /// resolves names.
        /// </summary>
        private List<Renderer> customScenePosterRendererList = new List<Renderer>();

        /// <summary>
        /// Stays empty until a matching settings event arrives. It keeps the last title applied.
        /// </summary>
        private string posterTitle = "";

        private void OnEnable()
        {
            // Disables the normal button and blocks opening until a matching event re-enables it.
            // The pressed button is not touched here.
            if(null != normalBtn)
            {
                normalBtn.SetEnable(false);
                normalBtn.CanOpenPortal = false;
            }

            // Subscribed only while enabled. A poster hidden by a settings event goes through
            // OnDisable and stops receiving updates.
            EventBus.StartListeningEvent<AltatroRequestUpdateDeeplinkSettingsEvent>(OnAltatroRequestUpdateDeeplinkSettingsEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<AltatroRequestUpdateDeeplinkSettingsEvent>(OnAltatroRequestUpdateDeeplinkSettingsEvent);
        }

        private void OnAltatroRequestUpdateDeeplinkSettingsEvent(AltatroRequestUpdateDeeplinkSettingsEvent inEvent)
        {
            // Only the settings object is null-checked here. Its Settings array is indexed
            // directly below.
            if(string.IsNullOrEmpty(openedByUiTag) || null == inEvent.settings)
            {
                Debug.Log("[AltatroDeeplinkPosterUiHelper][OnAltatroRequestUpdateDeeplinkSettingsEvent] No openedByUiTag");
                return;
            }

            // Only the first entry with a matching tag is applied, because every path through it
            // ends in break.
            for(int i = 0; i < inEvent.settings.Settings.Length; i++)
            {
                if (openedByUiTag == inEvent.settings.Settings[i].OpenByUiTag)
                {
                    Debug.Log("[AltatroDeeplinkPosterUiHelper][OnAltatroRequestUpdateDeeplinkSettingsEvent]"
                        + " Update data for UI with tag : " + openedByUiTag);

                    if (!inEvent.settings.Settings[i].ShowObj)
                    {
                        Debug.Log("[AltatroDeeplinkPosterUiHelper][OnAltatroRequestUpdateDeeplinkSettingsEvent]"
                            + " ShowObj is false, disable this btn");

                        // Hides the whole poster and returns without updating either button.
                        gameObject.SetActive(false);
                        break;
                    }

                    posterTitle = inEvent.settings.Settings[i].Title;
                    // With no title in the setting, the first prefab title's current text is used.
                    // posterTitle stays empty if there are no titles.
                    if (string.IsNullOrEmpty(posterTitle))
                    {
                        Debug.LogWarning("[AltatroDeeplinkPosterUiHelper][OnAltatroRequestUpdateDeeplinkSettingsEvent]"
                            + " posterTitle is null, use the text on prefab");
                        if(null != posterTitles && 0 < posterTitles.Length)
                        {
                            posterTitle = posterTitles[0].text;
                        }
                        else
                        {
                            Debug.LogError("[AltatroDeeplinkPosterUiHelper][OnAltatroRequestUpdateDeeplinkSettingsEvent]"
                            + " No title on prefab");
                        }
                    }
                    
                    // The texture download and title update sit inside this null check, so without
                    // normalBtn the poster's image and text are left unchanged.
                    if (null != normalBtn)
                    {
                        normalBtn.SetupData(inEvent.settings.Settings[i]);
                        normalBtn.CanOpenPortal = inEvent.settings.Settings[i].CanOpenPortal;
                        // Only enables here. A false flag leaves the button disabled as OnEnable
                        // left it.
                        if (normalBtn.CanOpenPortal)
                        {
                            normalBtn.SetEnable(true);
                        }

                        // An empty TextureUrl keeps whatever texture the materials already hold.
                        if (!string.IsNullOrEmpty(inEvent.settings.Settings[i].TextureUrl))
	                    {
                            DownloadAndAssignPosterTexture(inEvent.settings.Settings[i].TextureUrl);
	                    }

                        // The raw setting title is checked here, not posterTitle, so the prefab
                        // fallback text is never written back to the titles.
                        if (!string.IsNullOrEmpty(inEvent.settings.Settings[i].Title))
	                    {
                            UpdateTitles(inEvent.settings.Settings[i].Title);
	                    }
                    }

                    if (null != pressedBtn)
                    {
                        // The pressed button gets the same setting and flag as the normal one, but
                        // no image or title work.
                        pressedBtn.SetupData(inEvent.settings.Settings[i]);
                        pressedBtn.CanOpenPortal = inEvent.settings.Settings[i].CanOpenPortal;
                        if (pressedBtn.CanOpenPortal)
                        {
                            pressedBtn.SetEnable(true);
                        }
                    }
                    break;
                }
            }
        }

        private void DownloadAndAssignPosterTexture(string inUrl)
        {
            Debug.Log("[AltatroDeeplinkPosterUiHelper][DownloadAndAssignPosterTexture][Enter]");

            // The two same-named completion handlers are overloads; each argument resolves to the
            // overload that matches the delegate type expected in its position.
            VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();
            helper.DownloadFromUrl(inUrl, null, OnDownloadPosterTextureComplete
                , OnDownloadPosterTextureComplete, OnDownloadPosterTextureError, 60, false, null, "");

            Debug.Log("[AltatroDeeplinkPosterUiHelper][DownloadAndAssignPosterTexture][Leave]");
        }

        private void OnDownloadPosterTextureComplete(string inStr)
        {
            Debug.Log("[AltatroDeeplinkPosterUiHelper][OnDownloadPosterTextureComplete] inStr : " + inStr);
        }

        private void OnDownloadPosterTextureComplete(byte[] inBytes, string inPath)
        {
            Debug.Log("[AltatroDeeplinkPosterUiHelper][OnDownloadPosterTextureComplete] bytes : "
                + (null != inBytes ? inBytes.Length : 0).ToString());

            // Null or empty bytes are ignored, and the materials keep their current texture.
            if(null != inBytes && 0 < inBytes.Length)
            {
                // The 2x2 size is only a starting size, because LoadImage resizes the texture to
                // the image. Passing true drops the CPU-side copy after upload. One texture object
                // is shared by every material in posterMats.
                Texture2D tex = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                tex.LoadImage(inBytes, true);

                for(int i = 0; i < posterMats.Length; i++)
                {
                    if(null != posterMats[i])
                    {
                        posterMats[i].SetTexture("_PictureMap", tex);
                        Debug.Log("[AltatroDeeplinkPosterUiHelper][OnDownloadPosterTextureComplete] Set texture to _PictureMap");
                    }
                }
            }
        }

        private void OnDownloadPosterTextureError(string inErr)
        {
            Debug.Log("[AltatroDeeplinkPosterUiHelper][OnDownloadPosterTextureError] inErr : " + inErr);
        }

        /// <summary>
        /// Returns whatever is in the first material's _PictureMap, which may be the texture it had
        /// before any download. Returns null when there is no usable first material.
        /// </summary>
        public Texture GetDownloadedPosterTexture()
        {
            if(null != posterMats && 0 < posterMats.Length
                && null != posterMats[0])
            {
                return posterMats[0].GetTexture("_PictureMap");
            }
            return null;
        }

        public void UpdateTitles(string inTitle)
        {
            Debug.Log("[AltatroDeeplinkPosterUiHelper][UpdateTitles] inTitle : " + inTitle);

            if(null != posterTitles && 0 < posterTitles.Length)
            {
                for(int i = 0; i < posterTitles.Length; i++)
                {
                    if(null != posterTitles[i])
                    {
                        posterTitles[i].text = inTitle;
                        posterTitles[i].font = fontAsset;
                    }
                }
            }
        }

        /// <summary>
        /// Works in two steps: first it asks for a URL for the S3 key, then
        /// OnRetrieveDeepLinkImageUrlByS3KeyComplete downloads from that URL.
        /// </summary>
        public void GetUrlThenDownloadDeeplinkImg(string inDeeplinkImgS3Key)
        {
            Debug.Log("[AltatroDeeplinkPosterUiHelper][DownloadDeeplinkImg][Enter] inDeeplinkImgS3Key : "
                + inDeeplinkImgS3Key);

            RetrieveDeepLinkImageUrlByS3KeyInputData inputData = new RetrieveDeepLinkImageUrlByS3KeyInputData();
            inputData.s3Key = inDeeplinkImgS3Key;

            VrMeetingWebServiceHelperForVfbOrgDeepLink helper = new VrMeetingWebServiceHelperForVfbOrgDeepLink();
            helper.RetrieveDeepLinkImageUrlByS3KeyRequest(inputData
                , OnRetrieveDeepLinkImageUrlByS3KeyComplete, OnRetrieveDeepLinkImageUrlByS3KeyFailed);

            Debug.Log("[AltatroDeeplinkPosterUiHelper][DownloadDeeplinkImg][Leave]");
        }

        private void OnRetrieveDeepLinkImageUrlByS3KeyComplete(string inStr)
        {
            Debug.Log("[AltatroDeeplinkPosterUiHelper][OnRetrieveDeepLinkImageUrlByS3KeyComplete][Enter]");

            UrlsData parsedData = null;

            // A parse exception is logged and leaves parsedData null, so nothing is downloaded.
            try
            {
                parsedData = JsonUtility.FromJson<UrlsData>(inStr);
            }
            catch (System.Exception e)
            {
                Debug.LogError("[AltatroDeeplinkPosterUiHelper][OnRetrieveDeepLinkImageUrlByS3KeyComplete]"
                    + " Exception : " + e.Message + ", raw data : " + inStr);
            }

            if (null != parsedData && null != parsedData.Urls && 0 < parsedData.Urls.Length)
            {
                // Only the first URL is used. Its key becomes a local file name with slashes
                // replaced, so "a/b/c.png" becomes "a_b_c.png".
                string localName = parsedData.Urls[0].Key.Replace("/", "_");

                VrMeetingWebServiceHelper helper = new VrMeetingWebServiceHelper();

                helper.DownloadFromUrl(parsedData.Urls[0].Url, new WebRequestDownloadTextureComplete((inTexture, inLandingPath) =>
                {
                    foreach (Renderer rd in customScenePosterRendererList)
                    {
                        if(null != rd)
                        {
                            // Uses Renderer.material, which gives each renderer its own material
                            // instance. This differs from posterMats, whose shared materials are
                            // changed directly.
                            rd.material.SetTexture("_MainTex", inTexture);
                        }
                    }
                })
                , new CallbackDefs.StringDelegate((inErr) =>
                {
                    Debug.LogError("[AltatroDeeplinkPosterUiHelper][OnRetrieveDeepLinkImageUrlByS3KeyComplete]"
                        + " download failed : " + inErr);
                })
                , localName);
            }

            Debug.Log("[AltatroDeeplinkPosterUiHelper][OnRetrieveDeepLinkImageUrlByS3KeyComplete][Leave]");
        }

        private void OnRetrieveDeepLinkImageUrlByS3KeyFailed(string inErr)
        {
            Debug.LogError("[AltatroDeeplinkPosterUiHelper][OnRetrieveDeepLinkImageUrlByS3KeyFailed]"
                    + " inErr : " + inErr);
        }
    }
}
