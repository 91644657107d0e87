/*
 * Sets the target frame rate to 75 at start and lets a tester step it up or down by one per press.
 * When useDebugKey is on, it uses keypad keys in the editor or the right-hand grip and trigger on
 * device. Each frame the current target is shown on an optional text label.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPSDurationTestDevice : MonoBehaviour 
{
    public bool useDebugKey = false;

    public Text fpsNumberText;
    public Vector3 fpsNumberTextPosition = Vector3.zero;

    void AddFPS()
    {
        Application.targetFrameRate++;
    }

    void ReduceFPS()
    {
        Application.targetFrameRate--;
    }

    void Start()
    {
        // Steps count from this value, so three grip presses give a target of 78 and two trigger
        // presses give 73.
        Application.targetFrameRate = 75;
    }

    void Update()
    {
        //Debug key code
        if(useDebugKey)
        {
            if (Application.isEditor)
            {
                if (Input.GetKeyDown(KeyCode.Keypad6))
                {
                    AddFPS();
                }
                else if (Input.GetKeyDown(KeyCode.Keypad4))
                {
                    ReduceFPS();
                }
            }
            else
            {
                if(CommonComponent.VRSystem.instance.Input.GetPressDown(CommonComponent.ButtonId.GRIP, CommonComponent.Hand.RIGHT))
                {
                    AddFPS();
                }
                else if (CommonComponent.VRSystem.instance.Input.GetPressDown(CommonComponent.ButtonId.TRIGGER, CommonComponent.Hand.RIGHT))
                {
                    ReduceFPS();
                }
            }
        }

        //Refresh UI
        if(fpsNumberText != null)
        {
            fpsNumberText.transform.position = fpsNumberTextPosition;
            // This shows the requested target, not a measured rate.
            fpsNumberText.text = Application.targetFrameRate.ToString();
        }
    }
}
