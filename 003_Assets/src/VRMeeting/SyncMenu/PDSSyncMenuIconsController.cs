/*
 * Picks the sync menu's icon set and button availability when the menu is enabled. A location
 * service reports where the user is, and the matching Show method on the icons view receives the
 * shared strategy object. While the survival guide tutorial is running, each enable deactivates
 * every listed button collider object. A tutorial done or skip event, received while the component
 * is enabled, reactivates all of them.
 */
using CommonComponent;
using System.Collections.Generic;
using UnityEngine;
using VRMeeting.Tutorial.Event;
using VRMeeting.Altatro.Tutorial;

namespace VRMeeting.SyncMenu
{
    [RequireComponent(typeof(PDSSyncMenuIconsView))]
    public class PDSSyncMenuIconsController : MonoBehaviour
    {
        [SerializeField]
        private PDSSyncMenuIconsView icons;
        [SerializeField]
        private List<GameObject> listButtonColliderObj;

        /// <summary>
        /// Created once per component, and the same strategy is passed to every Show call.
        /// </summary>
        private PDSSyncMenuIconsStrategy strategy = PDSSyncMenuIconsStrategy.Create();
        private PDSLocationInfoMenuService location = new PDSLocationInfoMenuService();

        /// <summary>
        /// RequireComponent guarantees a PDSSyncMenuIconsView on this object, so the fallback
        /// lookup finds one when the Inspector field is empty.
        /// </summary>
        private void Awake()
        {
            if (icons == null)
            {
                icons = GetComponent<PDSSyncMenuIconsView>();
            }
        }

        private void OnEnable()
        {
            LocationType locationType = location.GetLocationDeviceType();
            // There is no default branch, so any other location value leaves the icons as they
            // were.
            switch (locationType)
            {
                case LocationType.MyARPersonal:
                    icons.ShowMyARPersonal(strategy);
                    break;
                case LocationType.MyPersonalOfficeEyra:
                    icons.ShowMyPersonalOfficeEyra(strategy);
                    break;
                case LocationType.MyPersonalOfficeNonEyra:
                    icons.ShowMyPersonalOfficeNonEyra(strategy);
                    break;
                case LocationType.OtherPersonalOffice:
                    icons.ShowOtherPersonalOffice(strategy);
                    break;
                case LocationType.SyncMeeting:
                    icons.ShowSyncMeeting(strategy);
                    break;
            }

            EventBus.StartListeningEvent<TutorialDoneEvent>(OnTutorialDoneEvent);
            EventBus.StartListeningEvent<TutorialSkipEvent>(OnTutorialSkipEvent);

            // Runs on every enable, so colliders are disabled again each time the menu reopens
            // while the guide is still active.
            if (TutorialFundation.IsSurvivalGuideStart == true)
            {
                for(int i = 0; i < listButtonColliderObj.Count; ++i)
                {
                    listButtonColliderObj[i].SetActive(false);
                }
            }
            else
            {
                for (int i = 0; i < listButtonColliderObj.Count; ++i)
                {
                    listButtonColliderObj[i].SetActive(true);
                }
            }
            
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<TutorialDoneEvent>(OnTutorialDoneEvent);
            EventBus.StopListeningEvent<TutorialSkipEvent>(OnTutorialSkipEvent);
        }

        /// <summary>
        /// Done and skip events both reactivate every listed collider object, whatever the current
        /// guide state.
        /// </summary>
        private void OnTutorialDoneEvent(TutorialDoneEvent theEvent)
        {
            for (int i = 0; i < listButtonColliderObj.Count; ++i)
            {
                listButtonColliderObj[i].SetActive(true);
            }
        }

        private void OnTutorialSkipEvent(TutorialSkipEvent theEvent)
        {
            for (int i = 0; i < listButtonColliderObj.Count; ++i)
            {
                listButtonColliderObj[i].SetActive(true);
            }
        }
    }
}
