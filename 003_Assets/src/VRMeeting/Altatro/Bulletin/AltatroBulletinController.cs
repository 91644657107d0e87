/*
 * Drives the bulletin panel. It asks AltatroBulletinService for the bulletins of the view model's
 * portals, stores them in the view model and switches the view between dynamic, persistent and
 * hidden layouts by the meeting type the view model reports. SetMenuView must supply the view, and
 * SetData the service and view model, before anything else runs; until then Refresh returns early.
 * Data reloads on a timer aligned to quarter hours and on refresh-agenda or delete-session events,
 * and each reload or page change reopens the agenda panel if one is open.
 */
using CommonComponent;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using TMPro;
using UniRx;
using UnityEngine;
using VRMeeting;
using VRMeeting.Data;
using VRMeeting.Events.PDS;
using VRMeeting.Menu;
using VRMeeting.TimeUtils;
using VRMeeting.Altatro.Calendar;
using VRMeeting.Altatro.DynamicSession;
using VRMeeting.AltatroHomeUI.Events;


namespace VRMeeting.Altatro.Bulletin
{
    public class AltatroBulletinController : MenuController, AltatroBulletinCallback
    {
        [SerializeField] private bool isActive = true;
        private AltatroBulletinView bulletinView;
        public AltatroBulletinViewModel viewModel;
        private AltatroBulletinService service;
        private AltatroBulletinAgendaController agendaController;

        private void Start()
        {
            StartAutoRefresh();
        }

        private void OnEnable()
        {
            // Subscriptions are made here and removed in OnDisable, so a disabled controller stops
            // reacting to these events.
            EventBus.StartListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StartListeningEvent<AltatroRefershAgendaEvent>(OnAltatroRefershAgendaEvent);
            EventBus.StartListeningEvent<DeleteVFBDynamicSessionEvent>(OnDeleteDynamicSessionEvent);
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<PDSSettingsChangedEvent>(OnLanguageSettingsChanged);
            EventBus.StopListeningEvent<AltatroRefershAgendaEvent>(OnAltatroRefershAgendaEvent);
            EventBus.StopListeningEvent<DeleteVFBDynamicSessionEvent>(OnDeleteDynamicSessionEvent);
        }

        public void SetData(AltatroBulletinService service, AltatroBulletinViewModel viewModel)
        {
            this.service = service;
            this.viewModel = viewModel;
            // GenerateData reports through bulletinDelegate, so pointing it at this controller
            // routes results back into DidGenerateData.
            this.viewModel.bulletinDelegate = this;
            bulletinView.SetData(viewModel);
        }

        protected override void CreateMenuModel()
        {

        }

        [ContextMenu("Refresh")]
        public void Refresh()
        {
            Debug.Log("[AltatroBulletinController][Refresh]");
            if (viewModel == null)
            {
                Debug.Log("[AltatroBulletinController][Refresh] INVALID");
                return;
            }
            GenerateData();
        }

        public async void GenerateData()
        {
            // The service returns an empty list instead of throwing on its own failures, so
            // DidGenerateData still runs and the view updates.
            var list = await service.GetBulletinsByPortalsDataAsync(viewModel.portals);
            viewModel.bulletinDelegate.DidGenerateData(list);
        }

        protected override void SetMenuView(MenuView view)
        {
            bulletinView = view as AltatroBulletinView;
        }

        private void StartAutoRefresh()
        {            
            int refreshMins = 15;
            // Waits until the next quarter-hour boundary. At 10:07:20, minute % 15 is 7, giving
            // (15 - 7 - 1) * 60 + 60 - 20 = 460 seconds, which lands on 10:15:00. After that first
            // refresh an interval repeats it every 15 minutes, and AddTo ties both subscriptions
            // to this object's lifetime.
            var task = Observable.Timer(TimeSpan.FromSeconds(((refreshMins - System.DateTime.Now.Minute % refreshMins - 1) * 60) + 60 - System.DateTime.Now.Second)).Subscribe(_ =>
            {
                Refresh();
                Observable.Interval(TimeSpan.FromMinutes(refreshMins)).Subscribe(_ =>
                {
                    Refresh();
                }).AddTo(this);
            }).AddTo(this);
        }

        public void Show()
        {
            try
            {
                // The layout comes from the type the view model reports; anything other than the
                // dynamic or persistent constant hides the view.
                string meetingType = viewModel.GetFirstBulletinMeetingType();
                if (meetingType == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC)
                {
                    if (viewModel.GetFirstBulletinHasDynamicSessions())
                    {
                        bulletinView.ShowDynamicSessions();
                    }
                    else
                    {
                        // dynamic meeting but no session
                        bulletinView.ShowDynamicNoSessions();
                    }
                }
                else if(meetingType == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT)
                {
                    bulletinView.ShowPersistent();
                }
                else
                {
                    bulletinView.Hide();
                }
                // Localization is reapplied after every layout change, which is also how a
                // language change takes effect.
                bulletinView.UpdateLocalization();
            }
            catch(SystemException e)
            {
                Debug.Log("[AltatroBulletinController][Show][ERROR] " + e.Message);
                bulletinView.Hide();
            }   
        }

        [ContextMenu("ShowNext")]
        public void ShowNext()
        {
            // Moves forward only while another bulletin exists; at the last index the call does
            // nothing.
            if (viewModel.index + 1 < viewModel.bulletins.Count)
            {
                Debug.Log("[AltatroBulletinController][ShowNext]");
                viewModel.index += 1;
                Show();
                if (agendaController != null)
                    agendaController.Open(this);
            }
        }

        [ContextMenu("ShowPrev")]
        public void ShowPrev()
        {
            // Stops at index 0, so paging back never makes the index negative.
            if (viewModel.index - 1 >= 0)
            {
                Debug.Log("[AltatroBulletinController][ShowPrevious]");
                viewModel.index -= 1;
                Show();
                if (agendaController != null)
                    agendaController.Open(this);
            }
        }

        [ContextMenu("ShowAgenda")]
        public void ShowAgenda()
        {
            Debug.Log("[AltatroBulletinController][ShowAgenda]");
            // Only one agenda panel exists at a time; an open one is destroyed before a fresh one
            // is built.
            if(agendaController != null)
            {
                Destroy(agendaController.gameObject);
                agendaController = null;
            }
            GameObject obj = GameObject.Instantiate(VRMeetingPrefabManager.instance.InMeetingPrefab.AltatrorelatedPrefabsCategory.altatroBulletinAgendaTemplate);
            obj.transform.SetParent(this.transform.parent);
            // The panel starts at this controller's world position and rotation, is then pushed
            // 0.5 units along its parent's local z axis, and is scaled by 2 on x and y.
            obj.transform.position = this.transform.position;
            obj.transform.rotation = this.transform.rotation;
            obj.transform.localPosition = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y, obj.transform.localPosition.z + 0.5f); 
            obj.transform.localScale = new Vector3(2, 2, 1);
            agendaController = obj.GetComponent<AltatroBulletinAgendaController>();
            agendaController.Open(this);
        }

        public bool IsDynamicMeetingType()
        {
            if(viewModel.GetFirstBulletinMeetingType() == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_DYNAMIC)
            {
                return true;
            }
            return false;
        }

        public bool IsPersistentMeetingType()
        {
            if (viewModel.GetFirstBulletinMeetingType() == CommonComponent.ManagerComponent<VRMeetingViverseForBusinessManager>.Instance.ORG_MEETING_PERSISTENT)
            {
                return true;
            }
            return false;
        }

        public string GetSpaceName()
        {
            return viewModel.GetFirstBulletinSpaceName();
        }

        private void OnLanguageSettingsChanged(PDSSettingsChangedEvent theEvent)
        {
            // Only language changes re-render; other settings are ignored.
            if (theEvent.settingItemId == SettingsItemId.Language)
            {
                Show();
            }
        }

        private void OnAltatroRefershAgendaEvent(AltatroRefershAgendaEvent theEvent)
        {
            Debug.Log("[AltatroBulletinController][OnAltatroRefershAgendaEvent]");
            if (viewModel != null)
            {
                GenerateData();
            }
        }

        private void OnDeleteDynamicSessionEvent(DeleteVFBDynamicSessionEvent theEvent)
        {
            Debug.Log("[AltatroBulletinController][OnDeleteDynamicSessionEvent]");
            if (viewModel != null)
            {
                GenerateData();
            }
        }

        public void DidGenerateData(List<IAltatroBulletingData> data)
        {
            // Replaces the whole bulletin list while keeping the current index as it is.
            viewModel.bulletins = data;
            Show();
            // refresh agenda if opened
            if (agendaController != null)
            {
                agendaController.Open(this);
            }
        }

        [ContextMenu("GetAllJsonString")]
        public string GetAllJsonString()
        {
            Newtonsoft.Json.JsonSerializerSettings settings = new JsonSerializerSettings();
            // Ignoring reference loops lets Json.NET skip objects that point back to an ancestor
            // instead of throwing during serialization.
            settings.ReferenceLoopHandling = ReferenceLoopHandling.Ignore;
            var bulletins = Newtonsoft.Json.JsonConvert.SerializeObject(viewModel.bulletins, settings);
            Debug.Log("[AltatroBulletinController][GetAllJsonString] \n " + bulletins);
            return bulletins;
        }
    }
}
