/*
 * While enabled, switches every Teleporter to straight lines; disabling sets UseParabola back to
 * true rather than restoring any earlier value.
 */
using UnityEngine;

namespace VRMeeting.Teleport
{
    public class TeleporterStraightLineChanger : MonoBehaviour
    {
        #region - MonoBehaviour Callback -

        void OnEnable()
        {
            Teleporter.UseParabola = false;
        }

        void OnDisable()
        {
            Teleporter.UseParabola = true;
        }

        #endregion
    }
}
