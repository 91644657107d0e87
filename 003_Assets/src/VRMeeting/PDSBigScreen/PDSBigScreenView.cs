/*
 * Menu view that shows the current big screen presenter's name in a serialized TextMeshPro label.
 */
using TMPro;
using UnityEngine;
using VRMeeting.Menu;

namespace VRMeeting.PDSBigScreen
{
    public class PDSBigScreenView : MenuView
    {
        [SerializeField] private TextMeshPro presenterNameText;

        public void SetPresenterName(string name)
        {
            presenterNameText.text = name;
        }
    }
}
