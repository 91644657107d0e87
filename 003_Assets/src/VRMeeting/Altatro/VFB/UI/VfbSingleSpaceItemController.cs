/*
 * Drives one space entry in the dynamic-space chooser. SetMeetingSpaceData stores the model and
 * fires three independent requests: the preview image, an availability check for the chosen time
 * window, and the space info. The space info supplies the name and version, and after a coroutine
 * waits on the minimap, the region; all three are written back into the model and shown by the
 * view. Availability results toggle blockers, and if the entry was already selected but is no
 * longer usable, they deselect it and raise VfbCheckSelectedSpaceUnavailableEvent. Clicks go to
 * one registered callback, and turning the toggle on asks the parent view to turn the other
 * entries off.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using CommonComponent;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.Playables;
using VRMeeting.Data;
using VRMeeting.Model;
using VRMeeting.TimeUtils;
using UnityEngine.UI;
using VRMeeting.Altatro.VFB.Events;
using VRMeeting.Minimap;
using VRMeeting.Altatro.VFB.OMC;
using VRMeeting.Altatro.VFB.UI;
using VRMeeting.Altatro.AltatroActivation;
#pragma warning disable 618

namespace VRMeeting.Altatro.VFB.UI {
    public class VfbSingleSpaceItemController : MonoBehaviour {
        [SerializeField]
        VfbSingleSpaceItemView view;
        /// <summary>
        /// Name, versionInfo and regionName are written back into this model as results arrive, and
        /// Data exposes it.
        /// </summary>
        OrgMeetingAndTypeModel data;
        public OrgMeetingAndTypeModel Data => data;

        /// <summary>
        /// Only one click callback is held; registering replaces the previous one.
        /// </summary>
        CallbackDefs.ObjDelegate clickCb;

        VfbChooseDynamicSpaceUiView parentUiView;

        /// <summary>
        /// Handle of the running region lookup, kept so a new lookup or OnDestroy can stop it.
        /// </summary>
        Coroutine checkRegionInfoFromMinimap;

        /// <summary>
        /// Set in OnDestroy so the space-info callback, which can arrive after the object is gone,
        /// returns early.
        /// </summary>
        bool isDestroyed;
        
        /// <summary>
        /// set data when start
        /// </summary>
        public void SetMeetingSpaceData(OrgMeetingAndTypeModel inData, DateTime inStartTime, DateTime inEndTime, int inMaxCcu)
        {
            Debug.Log("[VfbSingleSpaceItemController][SetMeetingSpaceData][Enter]");

            // The name shown starts blank and is set later by whichever space-info callback fires;
            // the image callback sets the preview whenever it arrives.
            this.data = inData;

            // Download Image
            CommonComponent.ManagerComponent<VRMeetingSceneImgManager>.Instance.GetPreviewImgByCustomSceneOrUgcId(
                this.data.customScene, (tex2D, url) =>
                {
                    this.view.SetImage(tex2D);
                });
            
            // Name
            this.view.SetName("");
            
            // Check availability
            AddDynamicSessionInputData addDynamicSessionInputData = new AddDynamicSessionInputData();
            addDynamicSessionInputData.token = this.data.roomToken;
            addDynamicSessionInputData.hostCode = this.data.hostCode;
            addDynamicSessionInputData.partCode = this.data.partCode;
            addDynamicSessionInputData.roomId = this.data.roomId;
            // Start and end are sent as timestamps, forming the window the availability check
            // tests.
            addDynamicSessionInputData.startTimestamp = TimeUtility.DateTimeToTimestamp(inStartTime);
            addDynamicSessionInputData.endTimestamp = TimeUtility.DateTimeToTimestamp(inEndTime);
            addDynamicSessionInputData.creatorName = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            addDynamicSessionInputData.customScene = this.data.customScene;
            // The checking blocker covers the entry until either availability callback hides it.
            this.view.ShowCheckingBlocker(true);
            this.view.SetMaxCcuText(inMaxCcu);
            var tempHelper = new VrMeetingWebServiceHelperForVfbDynamicSession();
            tempHelper.CheckIfAddDynamicSessionRequest(addDynamicSessionInputData,
                OnCheckIfAddDynamicSessionComplete, OnCheckIfAddDynamicSessionFailed);
            
            // Space info is looked up by the same room token sent in the availability request.
            CommonComponent.ManagerComponent<VRMeetingVFBOMCManager>.Instance.GetSpaceInfo(
                addDynamicSessionInputData.token, OnGetSpaceInfoComplete, OnGetSpaceInfoFailed);
            
            Debug.Log("[VfbSingleSpaceItemController][SetMeetingSpaceData][Leave]");
        }

        /// <summary>
        /// Must be called before the toggle can turn on, since OnToggleValueChanged calls into this
        /// view.
        /// </summary>
        public void SetParentUiView(VfbChooseDynamicSpaceUiView inUi)
        {
            this.parentUiView = inUi;
        }

        /// <summary>
        /// Decides availability from the JSON reply. A reply that fails to parse, has no sessions
        /// array, or has an empty one marks the space unavailable; any non-empty array clears the
        /// unavailable blocker.
        /// </summary>
        void OnCheckIfAddDynamicSessionComplete(string inStr)
        {
            Debug.Log("[VfbSingleSpaceItemController][OnCheckIfAddDynamicSessionComplete][Enter]");
            this.view.ShowCheckingBlocker(false);

            VRMeeting.Altatro.DynamicSession.DynamicSessionDataArray tempSessionDatas = null;
            // JsonUtility throws on malformed JSON; the exception is logged and tempSessionDatas
            // stays null, which the next check treats as unavailable.
            try
            {
                tempSessionDatas = JsonUtility.FromJson<VRMeeting.Altatro.DynamicSession.DynamicSessionDataArray>(inStr);

            }
            catch (Exception e)
            {
                Debug.LogError("[VfbSingleSpaceItemController][OnCheckIfAddDynamicSessionComplete] e : " + e.Message);
            }

            if (null == tempSessionDatas || null == tempSessionDatas.sessions)
            {
                Debug.Log("[VfbSingleSpaceItemController][OnCheckIfAddDynamicSessionComplete] tempsessionDatas is null, this space is unvalaible");
                this.view.ShowUnavailableBlocker(true);

                // If the user had already picked this space, the toggle is cleared and the event
                // lets listeners react to losing the selection.
                if (this.view.GetToggle())
                {
                    Debug.LogError("[VfbSingleSpaceItemController][OnCheckIfAddDynamicSessionComplete] user selected this space before, but this space is not available now");
                    this.view.SetToggleOff();
                    CommonComponent.EventBus.TriggerEvent<VfbCheckSelectedSpaceUnavailableEvent>(
                        new VfbCheckSelectedSpaceUnavailableEvent());
                }
                
                return;
            }

            // Example: a reply whose sessions array parses but has length 0 means no slot exists
            // in the requested window, so the space is blocked the same way.
            if (tempSessionDatas.sessions.Length == 0)
            {
                Debug.Log("[VfbSingleSpaceItemController][OnCheckIfAddDynamicSessionComplete] try to create session, but no time period to create, this space is unvalaible");
                this.view.ShowUnavailableBlocker(true);
                if (this.view.GetToggle())
                {
                    Debug.LogError("[VfbSingleSpaceItemController][OnCheckIfAddDynamicSessionComplete] user selected this space before, but this space is not available now");
                    this.view.SetToggleOff();
                    CommonComponent.EventBus.TriggerEvent<VfbCheckSelectedSpaceUnavailableEvent>(
                        new VfbCheckSelectedSpaceUnavailableEvent());
                }
                return;
            }
            
            this.view.ShowUnavailableBlocker(false);
            Debug.Log("[VfbSingleSpaceItemController][OnCheckIfAddDynamicSessionComplete][Leave]");
        }

        /// <summary>
        /// A failed request is treated as unavailable, but unlike the empty-reply paths it does not
        /// clear an existing selection.
        /// </summary>
        void OnCheckIfAddDynamicSessionFailed(string inErr)
        {
            Debug.LogError("[VfbSingleSpaceItemController][OnCheckIfAddDynamicSessionFailed][Enter] inErr : " + inErr);
            this.view.ShowCheckingBlocker(false);
            this.view.ShowUnavailableBlocker(true);
            Debug.Log("[VfbSingleSpaceItemController][OnCheckIfAddDynamicSessionFailed][Leave]");
        }

        void OnGetSpaceInfoComplete(VfbSpaceInfo inVfbUserInfos)
        {
            Debug.Log("[VfbSingleSpaceItemController][OnGetSpaceInfoComplete][Enter]");
            
            // The reply can land after this object was destroyed; returning here keeps the
            // callback from touching the view or starting a coroutine.
            if (this.isDestroyed)
            {
                Debug.LogError("[VfbSingleSpaceItemController][OnGetSpaceInfoComplete][Leave] Obj destroyed");
                return;
            }
            
            // With no space info, the model's existing name is still shown below.
            if (null == inVfbUserInfos)
            {
                Debug.LogError("[VfbSingleSpaceItemController][OnGetSpaceInfoComplete] inVfbUserInfos is null");
            }
            else
            {
                Debug.Log("[VfbSingleSpaceItemController][OnGetSpaceInfoComplete] oringinal name : " + this.data.name +
                          ", change to : " + inVfbUserInfos.space.name);
                this.data.name = inVfbUserInfos.space.name;
            }

            this.view.SetName(this.data.name);

            // Set space version first
            if (string.IsNullOrEmpty(this.data.versionInfo))
            {
                this.data.versionInfo = "Version 1";    // Set to 'Version 1' by default
            }
            this.view.SetVersionInfo(this.data.versionInfo);
            
            // Set region info
            if (null != this.checkRegionInfoFromMinimap)
            {
                StopCoroutine(this.checkRegionInfoFromMinimap);
                this.checkRegionInfoFromMinimap = null;
            }
            this.checkRegionInfoFromMinimap = StartCoroutine(this.CheckRegionInfoFromMinimap());
            
            Debug.Log("[VfbSingleSpaceItemController][OnGetSpaceInfoComplete][Leave]");
        }

        /// <summary>
        /// Waits up to 10 seconds of unscaled time, checked once per frame, for the minimap's
        /// portal-to-floor table to have any entry, then looks up this room token. Example: if the
        /// table stays empty, the loop exits after about 10 s, the lookup misses and the region is
        /// set to an empty string.
        /// </summary>
        IEnumerator CheckRegionInfoFromMinimap()
        {
            Debug.Log("[VfbSingleSpaceItemController][CheckRegionInfoFromMinimap]");
            float tempTimer = 0;
            // Unscaled time keeps the wait running even when Time.timeScale is zero.
            while (false == MinimapDevice.PortalToFloorDict.Count > 0 && tempTimer < 10)
            {
                tempTimer += Time.unscaledDeltaTime;
                yield return null;
            }

            if (MinimapDevice.PortalToFloorDict.ContainsKey(this.data.roomToken))
            {
                var tempRegionName = MinimapDevice.PortalToFloorDict[this.data.roomToken];
                this.data.regionName = tempRegionName;
                Debug.Log("[VfbSingleSpaceItemController][CheckRegionInfoFromMinimap] Found space : " + this.data.name +
                          " in region : " + this.data.regionName);
            }
            else
            {
                this.data.regionName = "";
                Debug.Log("[VfbSingleSpaceItemController][CheckRegionInfoFromMinimap] Space : " + this.data.name +
                          " region name not found");
            }
            
            this.view.SetRegionInfo(this.data.regionName);
        }
        
        /// <summary>
        /// Falls back to the name that came with the model.
        /// </summary>
        void OnGetSpaceInfoFailed(ErrorResponse errorRes)
        {
            Debug.LogError("[VfbSingleSpaceItemController][OnGetSpaceInfoFailed] " + errorRes.Msg);
            this.view.SetName(this.data.name);
        }

        /// <summary>
        /// Called by the view when a press ends without scrolling; passes the model to the
        /// registered callback, or does nothing if none is set.
        /// </summary>
        public void OnSingleSpaceItemClick()
        {
            if (null != this.clickCb)
            {
                this.clickCb.Invoke(this.data);
            }
        }

        public void RegisterClickSpaceItemCb(CallbackDefs.ObjDelegate inCb)
        {
            this.clickCb = inCb;
        }

        public void ClearClickSpaceItemCb()
        {
            this.clickCb = null;
        }

        void OnDestroy()
        {
            this.isDestroyed = true;
            this.ClearClickSpaceItemCb();
            if (null != this.checkRegionInfoFromMinimap)
            {
                StopCoroutine(this.checkRegionInfoFromMinimap);
                this.checkRegionInfoFromMinimap = null;
            }
        }

        public void SetToggleOn()
        {
            this.view.SetToggleOn();
        }

        public void SetToggleOff()
        {
            this.view.SetToggleOff();
        }

        /// <summary>
        /// Only a switch to on is handled. The selected visuals are set and the parent's
        /// SetOtherItemToggleOff receives this GameObject, keeping a single choice.
        /// </summary>
        public void OnToggleValueChanged(Toggle inToggle)
        {
            if (inToggle.isOn)
            {
                Debug.Log("[VfbSingleSpaceItemController][OnToggleValueChanged] go : " + this.gameObject.GetInstanceID() +
                          " toggle on, space : " + this.data.name);
                this.view.SetToggleOn();
                this.parentUiView.SetOtherItemToggleOff(this.gameObject);
            }
        }

        public void ShowVersionInfo(bool inShow)
        {
            // The null-conditional call tolerates an unassigned view.
            this.view?.ShowVersionInfo(inShow);
        }
    }
}
