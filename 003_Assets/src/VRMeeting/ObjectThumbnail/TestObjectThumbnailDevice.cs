/*
 * Inspector test harness whose context menu entries fire thumbnail events over the EventBus for
 * the GameObjects listed in myObjs, and copy what the callbacks hand back into public lists so the
 * results can be checked in the Inspector. The generate entry appends each reported thumbnail to
 * anyGeneratedTexturePeek. The two fetch entries filter by the parity of each target's parent
 * sibling index and replace everyTimeFetchResults. The dispose entry sends the same component list
 * as generate.
 */
using UnityEngine;
using System.Collections.Generic;
using CommonComponent;
using VRMeeting.Events.ObjectThumbnail;
using System.Linq;

namespace VRMeeting.ObjectThumbnail
{
    public class TestObjectThumbnailDevice : MonoBehaviour
    {
        private static string TAG => "[TestObjectThumbnailDevice]";

        [ContextMenu("TriggerGenerateObjectThumbnailsEvent")]
        public void TriggerGenerateObjectThumbnailsEvent()
        {
            // Each entry in myObjs is mapped through GetComponent, so an object without an
            // IThumbnailCapturable contributes a null element. The callback runs once per
            // generated object and only appends, so the peek list grows across repeated triggers.
            EventBus.TriggerEvent(new GenerateObjectThumbnailsEvent(myObjs.Select(x => x.GetComponent<IThumbnailCapturable>()).ToList(), x =>
            {
                print($"{TAG}[TriggerGenerateObjectThumbnailsEvent] When any obj generated");
                anyGeneratedTexturePeek.Add(x.Thumbnail);
            }));
        }

        [ContextMenu("TriggerFetchObjectThumbnailsEvent_EvenCase")]
        public void TriggerFetchObjectThumbnailsEvent_EvenCase()
        {
            // Parity comes from the parent's sibling index, not the object's own. For example, a
            // parent at index 2 passes this filter and one at index 3 fails it. PrimaryObject must
            // have a parent transform.
            bool IsEvenSiblingIndex(IThumbnailCapturable target)
            {
                var parent = target.PrimaryObject.transform.parent;
                var objSiblingIdx = target.PrimaryObject.transform.parent.GetSiblingIndex();
                print($"{parent.gameObject.name} | objSiblingIdx:{objSiblingIdx} | pass?:{objSiblingIdx % 2 == 0}");

                return objSiblingIdx % 2 == 0;
            }
            print($"{TAG}[TriggerFetchObjectThumbnailsEvent] Fetch all even sibling index obj");
            // Each fetch replaces the whole results list rather than adding to it.
            EventBus.TriggerEvent(new FetchObjectThumbnailsEvent(IsEvenSiblingIndex, results => {everyTimeFetchResults = results;}));
        }

        [ContextMenu("TriggerFetchObjectThumbnailsEvent_OddCase")]
        public void TriggerFetchObjectThumbnailsEvent_OddCase()
        {
            // Mirror of the even filter. A parent at sibling index 3 gives 3 % 2 == 1 and passes.
            bool IsOddSiblingIndex(IThumbnailCapturable target)
            {
                var parent = target.PrimaryObject.transform.parent;
                var objSiblingIdx = target.PrimaryObject.transform.parent.GetSiblingIndex();
                print($"{parent.gameObject.name} | objSiblingIdx:{objSiblingIdx} | pass?:{objSiblingIdx % 2 == 1}");
                
                return objSiblingIdx % 2 == 1;
            }
            print($"{TAG}[TriggerFetchObjectThumbnailsEvent] Fetch all odd sibling index obj");
            EventBus.TriggerEvent(new FetchObjectThumbnailsEvent(IsOddSiblingIndex, results => {everyTimeFetchResults = results;}));
        }

        [ContextMenu("TriggerDisposeObjectThumbnailsEvent")]
        public void TriggerDisposeObjectThumbnailsEvent()
        {
            print($"{TAG}[TriggerDisposeObjectThumbnailsEvent]");
            EventBus.TriggerEvent(new DisposeObjectThumbnailsEvent(myObjs.Select(x => x.GetComponent<IThumbnailCapturable>()).ToList()));
        }

        public List<GameObject> myObjs;
        /// <summary>
        /// Never cleared here, so it holds thumbnails from every generate trigger since the
        /// component was created.
        /// </summary>
        public List<Texture2D> anyGeneratedTexturePeek;
        /// <summary>
        /// Holds only the most recent fetch answer.
        /// </summary>
        public List<Texture2D> everyTimeFetchResults;
    }
}
