/*
 * Kinds of Genie button reaction, listed from MiddlePanel at zero to Annotation, and a sharing
 * menu contract whose single method is ReplaceSharing.
 */
using CommonComponent;
using VRMeeting.ControllerHotKey;
using VRMeeting.Events.Hotkey;
using VRMeeting.AnimationHandler;
using UnityEngine;
using VRMeeting.Controller;
using VRMeeting.Events.UI;

namespace VRMeeting.Menu
{
    public enum GenieButtonReactType
    {
        MiddlePanel,
        LeftSubLayer,
        MidSubLayer,
        Hand,
        IndFront,
        AlignRightHandSide,
        Custom,
        CustomAttached,
        Annotation
    }

    /// <summary>
    /// Interface for GenieMenuSharing
    /// </summary>
    public interface ISharingMenu
    {
        void ReplaceSharing();
    }
}
