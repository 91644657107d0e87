/*
 * Portal controller that adds nothing to its inherited transition-helper behavior.
 */
using UnityEngine;

namespace VRMeeting.Altatro
{
    public class AltatroPortalForMulDestController : AltatroPortalTransitionHelper
    {
    }
}
