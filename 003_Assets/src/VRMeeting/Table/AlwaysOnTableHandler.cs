using UnityEngine;

namespace VRMeeting.Table
{
    // Marks a table that belongs to the scene itself and stays on, unlike the tables opened by the table device.
    public class AlwaysOnTableHandler : MonoBehaviour
    {
    }
}
