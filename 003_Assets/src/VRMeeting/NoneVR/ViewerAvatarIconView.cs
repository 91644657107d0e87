/*
 * Declares a MenuView subclass that adds no fields or methods of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using VRMeeting.Menu;

namespace VRMeeting.NoneVR
{
    public class ViewerAvatarIconView : MenuView
    {
    }
}
