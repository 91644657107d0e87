/*
 * A base component that makes a GameObject pressable as a UI button. On Start it moves itself and
 * its direct children to the UI layer and reuses or adds an InteractButton and a
 * HoverInteractable. It then connects the hover component's press and hover events to the button,
 * and the button's press-up to OnClick, which subclasses override. Every event is given a fresh
 * object before listeners are added, so listeners set on these events in the inspector are
 * replaced.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting;
using VRMeeting.Menu.InteractionMenu;

public class ObjectButton : MonoBehaviour
{
    [SerializeField] private Collider colliderObject;
    
    private InteractButton interactBtn;
    private HoverInteractable hoverInteractable;

    protected virtual void Start()
    {
        gameObject.layer = LayerMask.NameToLayer("UI");
        // Only direct children are moved; grandchildren keep their layer.
        foreach(Transform child in transform)
        {
            child.gameObject.layer = LayerMask.NameToLayer("UI");
        }
        
        if (GetComponent<InteractButton>())
        {
            interactBtn = GetComponent<InteractButton>();
        }
        else
        {
            interactBtn = gameObject.AddComponent<InteractButton>();
        }
        
        // When no collider is assigned, a BoxCollider is added but not passed to SetColliderBtn;
        // only a collider assigned in the inspector is handed to the button.
        if (colliderObject == null)
        {
            colliderObject = gameObject.AddComponent<BoxCollider>();
        }
        else
        {
            interactBtn.SetColliderBtn(colliderObject);
        }

        // Replacing the event object drops any earlier listeners before OnClick is added.
        interactBtn.OnPressedUpEvent = new PressedEvent();
        interactBtn.OnPressedUpEvent.AddListener(OnClick);

        if (GetComponent<HoverInteractable>())
        {
            hoverInteractable = GetComponent<HoverInteractable>();
        }
        else
        {
            hoverInteractable = gameObject.AddComponent<HoverInteractable>();
        }
        hoverInteractable.buttonPressDownEvents = new ButtonPressWithControllerInfoEvent();
        hoverInteractable.buttonPressDownEvents.AddListener(interactBtn.OnPressDown);
        hoverInteractable.buttonPressUpEvents = new ButtonPressWithControllerInfoEvent();
        hoverInteractable.buttonPressUpEvents.AddListener(interactBtn.OnPressUp);
        hoverInteractable.everySingleHandHoverEnterEvents = new HoverEvent();
        hoverInteractable.everySingleHandHoverEnterEvents.AddListener(interactBtn.OnEverySingleHandHoverEnter);
        hoverInteractable.everySingleHandHoverStayEvents = new HoverEvent();
        hoverInteractable.everySingleHandHoverStayEvents.AddListener(interactBtn.OnEverySingleHandHoverStay);
        hoverInteractable.everySingleHandHoverExitEvents = new HoverEvent();
        hoverInteractable.everySingleHandHoverExitEvents.AddListener(interactBtn.OnEverySingleHandHoverExit);
        hoverInteractable.firstHandHoverEnterEvents = new HoverEvent();
        hoverInteractable.firstHandHoverEnterEvents.AddListener(interactBtn.OnFirstHandHoverEnter);
        hoverInteractable.lastHandHoverExitEvents = new HoverEvent();
        hoverInteractable.lastHandHoverExitEvents.AddListener(interactBtn.OnLastHandHoverExit);
        // Both hands use Union press logic with both the trigger and the touch pad enabled.
        hoverInteractable.rightInfo.pressLogic = ButtonPressLogic.Union;
        hoverInteractable.rightInfo.useTrigger = true;
        hoverInteractable.rightInfo.useTouchPad = true;
        hoverInteractable.leftInfo.pressLogic = ButtonPressLogic.Union;
        hoverInteractable.leftInfo.useTrigger = true;
        hoverInteractable.leftInfo.useTouchPad = true;
    }

    /// <summary>
    /// Empty by default. A subclass that overrides Start must call base.Start, or none of this
    /// wiring happens.
    /// </summary>
    public virtual void OnClick()
    {
    }
}
