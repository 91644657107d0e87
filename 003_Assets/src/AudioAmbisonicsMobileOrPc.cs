/*
 * On start, activates the ambisonicsResonance object; nothing else is changed.
 */
using CommonComponent;
using UnityEngine;
using VRMeeting;

public class AudioAmbisonicsMobileOrPc : MonoBehaviour {
    
    public GameObject ambisonicsResonance;
    public GameObject ambisonics3DSP;

    private void Start()
    {
        ambisonicsResonance.SetActive(true);
    }
}
