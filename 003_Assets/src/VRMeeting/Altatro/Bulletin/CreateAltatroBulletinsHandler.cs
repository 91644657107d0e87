/*
 * Links bulletin boards to the portal posters that open them, matching them by UI tag. Each
 * matched board gets a view model built from its portal's normal-button data. OnEnable caches the
 * portal, custom-scene portal and bulletin helpers found in the scene. Handle, which can also be
 * run from the component's context menu, then finds the bulletins again. It passes each matching
 * AltatroBulletinController the shared service and view model, then asks it to generate data.
 */
using System.Collections.Generic;
using VRMeeting.Altatro.Portal;
using UnityEngine;

namespace VRMeeting.Altatro.Bulletin
{
    public class CreateAltatroBulletinsHandler : MonoBehaviour
    {
        /// <summary>
        /// One service instance is created per handler and shared by every controller it
        /// configures.
        /// </summary>
        readonly AltatroBulletinService bulletinService = new ();
        AltatroBulletinUIHelper[] bulletinHelpers;

        AltatroDeeplinkPosterUiHelper[] portalHelpers;
        AltatroCustomSceneOpenPortalUiHelper[] customscenePortalHelpers;

        void OnEnable()
        {
            portalHelpers = FindObjectsOfType<AltatroDeeplinkPosterUiHelper>();
            customscenePortalHelpers = FindObjectsOfType<AltatroCustomSceneOpenPortalUiHelper>();
            bulletinHelpers = FindObjectsOfType<AltatroBulletinUIHelper>();
        }

        [ContextMenu("Handle")]
        public void Handle()
        {
              //自動化處理
            HandleByNormalscene();          
        }

        void HandleByNormalscene()
        {
            //原場景
            Debug.Log("[CreateAltatroBulletinsHandler][HandleByNormalscene]");
            // Portals come only from the OnEnable cache, so calling Handle before OnEnable has run
            // finds none and returns early.
            if (portalHelpers == null || portalHelpers.Length == 0)
            {
                Debug.Log("[CreateAltatroBulletinsHandler][HandleByNormalscene] PORTAL_INVALID");
                return;
            }

            // Unlike portals, bulletins are searched for again on each call, so boards that appear
            // after enabling are included.
            bulletinHelpers = FindObjectsOfType<AltatroBulletinUIHelper>();

            if (bulletinHelpers == null || bulletinHelpers.Length == 0)
            {
                Debug.Log("[CreateAltatroBulletinsHandler][HandleByNormalscene] BULLETIN_INVALID");
                return;
            }

            Dictionary<string, Transform> bulletinDic = new ();
            foreach (AltatroBulletinUIHelper h in bulletinHelpers)
            {
                // Because the dictionary is keyed by tag, a later bulletin with the same UITag
                // overwrites an earlier one, and only that board gets filled.
                bulletinDic[h.UITag] = h.transform;
            }
            foreach (string bulletinTag in bulletinDic.Keys)
            {
                for (int i = 0; i < portalHelpers.Length; i++)
                {
                    // Every portal sharing a tag is processed, so two matching portals make the
                    // same controller receive SetData and GenerateData twice, in portal order.
                    if (portalHelpers[i].OpenedByUiTag == bulletinTag)
                    {
                        Debug.Log("[CreateAltatroBulletinsHandler][HandleByNormalscene] bulletinTag " + bulletinTag);
                        var p = portalHelpers[i];
                        // Portals without normal-button data are skipped, which leaves the board
                        // unchanged by that portal.
                        if (p == null || p.NormalBtn == null || p.NormalBtn.Data == null || p.NormalBtn.Data.Count == 0)
                        {
                            continue;
                        }
                        AltatroBulletinController controller = bulletinDic[bulletinTag].GetComponent<AltatroBulletinController>();
                        AltatroBulletinViewModel viewModle = new (p.NormalBtn.Data);
                        
                        controller.SetData(bulletinService, viewModle);
                        controller.GenerateData();
                    }
                }
            }
        }
    }
}
