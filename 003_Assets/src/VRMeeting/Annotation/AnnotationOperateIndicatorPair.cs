/*
 * Groups the left and right indicators so they can be controlled together. AssignToUser gives
 * every indicator the same user id, which is what starts them following that user's controllers.
 * Show switches an indicator on or off by hand.
 */
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Annotation
{
    public class AnnotationOperateIndicatorPair : MonoBehaviour
    {
        [SerializeField]
        private AnnotationOperateIndicator[] indicators;

        public void Show(bool inShow, Hand inHand)
        {
            Debug.Log("[AnnotationOperateIndicatorPair][Show] show : " + inShow + ", hand : " + inHand);

            for(int i = 0; i < indicators.Length; i++)
            {
                if(inHand == this.indicators[i].HandId)
                {
                    this.indicators[i].gameObject.SetActive(inShow);
                    // Only the first indicator with the matching hand is toggled; if none match,
                    // nothing changes.
                    return;
                }
            }
        }

        public void AssignToUser(string inUserId)
        {
            Debug.Log("[AnnotationOperateIndicatorPair][AssignToUser] user : " + inUserId);
            for(int i = 0; i < indicators.Length; i++)
            {
                this.indicators[i].AttachedUserId = inUserId;
            }
        }
    }
}
