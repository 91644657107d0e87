/*
 * Keeps a tutorial button's collider enabled only while the survival guide is running. Tutorial
 * start, done and skip events set the collider directly, and OnEnable syncs it to
 * TutorialFundation.IsSurvivalGuideStart. Update re-syncs it every frame, so whenever an event and
 * the static flag disagree, the flag wins by the next frame.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting;
using VRMeeting.Tutorial;

public class TutorialButton : MonoBehaviour
{
    [SerializeField] private BoxCollider collider;

    private void Start()
    {
        if (collider == null)
        {
            // The log uses the parent's name, so the button needs a parent object.
            Debug.LogError(transform.parent.gameObject.name + " the tutorial button collider is null");
            return;
        }
        // Start runs after OnEnable, so this can briefly disable a collider that OnEnable turned
        // on; Update restores it next frame if the guide is running.
        collider.enabled = false;
    }

    private void OnEnable()
    {
        CommonComponent.EventBus.StartListeningEvent<VRMeeting.Tutorial.Event.TutorialStartEvent>(OnTutorialStartEvent);
        CommonComponent.EventBus.StartListeningEvent<VRMeeting.Tutorial.Event.TutorialDoneEvent>(OnTutorialDoneEvent);
        CommonComponent.EventBus.StartListeningEvent<VRMeeting.Tutorial.Event.TutorialSkipEvent>(OnTutorialSkipEvent);
        if (VRMeeting.Altatro.Tutorial.TutorialFundation.IsSurvivalGuideStart)
        {
            EnableCollider(true);
        }
        else
        {
            EnableCollider(false);
        }
    }

    private void OnDisable()
    {
        CommonComponent.EventBus.StopListeningEvent<VRMeeting.Tutorial.Event.TutorialStartEvent>(OnTutorialStartEvent);
        CommonComponent.EventBus.StopListeningEvent<VRMeeting.Tutorial.Event.TutorialDoneEvent>(OnTutorialDoneEvent);
        CommonComponent.EventBus.StopListeningEvent<VRMeeting.Tutorial.Event.TutorialSkipEvent>(OnTutorialSkipEvent);
    }

    private void Update()
    {
        if(collider != null)
        {
            // Writes only on a mismatch, so the collider is not re-set every frame.
            if (!collider.enabled && VRMeeting.Altatro.Tutorial.TutorialFundation.IsSurvivalGuideStart)
            {
                collider.enabled = true;
            }
            else if (collider.enabled && !VRMeeting.Altatro.Tutorial.TutorialFundation.IsSurvivalGuideStart)
            {
                collider.enabled = false;
            }
        }
    }
    
    private void OnTutorialStartEvent(VRMeeting.Tutorial.Event.TutorialStartEvent theEvent)
    {
        EnableCollider(true);
    }

    private void OnTutorialDoneEvent(VRMeeting.Tutorial.Event.TutorialDoneEvent theEvent)
    {
        EnableCollider(false);
    }

    private void OnTutorialSkipEvent(VRMeeting.Tutorial.Event.TutorialSkipEvent theEvent)
    {
        EnableCollider(false);
    }
    
    /// <summary>
    /// Ignores a missing collider; the value holds only until Update finds it disagrees with the
    /// guide flag.
    /// </summary>
    public void EnableCollider(bool bEnable)
    {
        if (collider != null)
        {
            collider.enabled = bEnable;
        }
    }
}
