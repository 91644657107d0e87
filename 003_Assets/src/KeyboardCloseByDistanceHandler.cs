/*
 * Closes the keyboard once the headset camera moves too far from it horizontally. While the
 * component is enabled, a UniRx interval runs Handle every refreshSeconds. EventBus drag events
 * set and clear isKeyboardDragging, so a keyboard that is being dragged is not closed. Handle also
 * skips inactive keyboards and the VIEWER_CANVAS and TARGET_INPUTFIELD language types, then
 * compares the x/z distance between the current keyboard and the camera head with maxDist.
 */
using System;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using CommonComponent;
using VRMeeting.Events.UI;
using VRMeeting.Menu;
using VRMeeting.UI;

[RequireComponent(typeof(KeyboardControlBtnController))]
public class KeyboardCloseByDistanceHandler : MonoBehaviour
{
    [SerializeField]
    private KeyboardControlBtnController keyboard;
    
    [SerializeField] 
    private float refreshSeconds = 2;
    
    [SerializeField] 
    private float maxDist = 4;
    
    private CompositeDisposable keyboardCloseByDistance = new CompositeDisposable();
    
    private bool isKeyboardDragging = false;
    private void Awake()
    {
        if (keyboard==null)
        {
            keyboard = GetComponent<KeyboardControlBtnController>();
        }
    }

    private void Start()
    {
      
    }

    private void OnEnable()
    {
        // TakeUntilDisable ends this interval when the component is disabled, so each OnEnable
        // starts one fresh timer instead of stacking them.
        Observable.Interval(TimeSpan.FromSeconds(refreshSeconds))
            .TakeUntilDisable(this)
            .Subscribe(_ =>
            {
                Handle();
            }).AddTo(keyboardCloseByDistance);
        EventBus.StartListeningEvent<UiStartDragEvent>(OnUiStartDragEvent);
        EventBus.StartListeningEvent<UiStopDragEvent>(OnUiStopDragEvent);
    }

    private void OnDisable()
    {
        EventBus.StopListeningEvent<UiStartDragEvent>(OnUiStartDragEvent);
        EventBus.StopListeningEvent<UiStopDragEvent>(OnUiStopDragEvent);
    }

    private void OnUiStartDragEvent(UiStartDragEvent inEvent)
    {
        if (inEvent==null)
        {
            return;
        }
        // Only a drag of the object whose instance ID matches the current keyboard sets the flag,
        // while any stop event clears it.
        if (inEvent.DragGo.GetInstanceID() != ManagerComponent<MultiLanguageKeyboardManager>.Instance.GetCurrentKeyboardID())
        {
            return;
        }
        isKeyboardDragging = true;
    }
    
    private void OnUiStopDragEvent(UiStopDragEvent inEvent)
    {
        isKeyboardDragging = false;
    }

    private void Handle()
    {
        if (isKeyboardDragging)
        {
            return;
        }
        if (!keyboard.isActiveAndEnabled)
        {
            return;
        }
        //keyboard 被拍平在曲面上，所以，直接x,z判断
        if (ManagerComponent<MultiLanguageKeyboardManager>.Instance.GetCurrentKeyboardLanguageType()==KeyboardLanguageType.VIEWER_CANVAS)
        {
            return;
        }
        else if (ManagerComponent<MultiLanguageKeyboardManager>.Instance.GetCurrentKeyboardLanguageType()==KeyboardLanguageType.TARGET_INPUTFIELD)
        {
            return;
        }
        // Y is zeroed so height is ignored, e.g. a keyboard at (3,1,4) and a head at (0,2,0) give
        // diff (3,0,4) and a distance of 5, past the default maxDist of 4.
        Vector3 diff = new Vector3(ManagerComponent<MultiLanguageKeyboardManager>.Instance.GetCurrentKeyboardPosition().x - VRSystem.instance.HmdManager.CameraHeadObj.transform.position.x, 0,
            ManagerComponent<MultiLanguageKeyboardManager>.Instance.GetCurrentKeyboardPosition().z - VRSystem.instance.HmdManager.CameraHeadObj.transform.position.z);
        float currDist = diff.magnitude;
        // A distance exactly equal to maxDist also closes the keyboard.
        if (currDist >= maxDist)
        {
            Debug.LogFormat($"[KeyboardCloseByDistanceHandler][Handle] currDist: {currDist} is over than maxDist: {maxDist}, close the keyboard");
            keyboard.OnCloseBtnClicked();
        }
    }
}
