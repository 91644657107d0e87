/*
 * Empty Unity component with no fields or behaviour of its own.
 */
using UnityEngine;

namespace VRMeeting.Altatro
{
    public class AltatroPodPositioner : MonoBehaviour
    {
    }
}
