/*
 * Declares the two abstract layers of an interaction view. A view component shows the active,
 * hover, interacting and idle states, and the sub-view handlers each render those states in their
 * own way.
 */
using CommonComponent;
using UnityEngine;

namespace ModelInteraction
{
    #region Abstract Components
    [System.Serializable]
    public abstract class InteractionViewComponentBase : MonoBehaviour
    {
        abstract public void ShowActive(bool onoff);

        abstract public void ShowHover();

        abstract public void ShowInteracting();

        abstract public void ShowIdle();
    }

    public abstract class SubInteractionViewHandlerBase : MonoBehaviour
    {
        abstract public void SubViewInit();

        abstract public void ShowSubViewActive(bool onoff);

        abstract public void ShowSubViewHover();

        abstract public void ShowSubViewInteracting();

        abstract public void ShowSubViewIdle();
    }

    #endregion
}
