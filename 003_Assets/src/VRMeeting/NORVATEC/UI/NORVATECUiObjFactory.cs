/*
 * Empty MonoBehaviour component with no fields or behaviour yet.
 */
using UnityEngine;
using TMPro;

namespace VRMeeting.NORVATEC.UI
{
    public class NORVATECUiObjFactory : MonoBehaviour
    {
    }
}
