/*
 * Presents the dictation controls and text for the multilingual keyboard. It swaps the start and
 * stop buttons and turns the clear button on and off. It keeps two strings: the committed text
 * from final results, and that text plus the latest partial result. Each change sends the composed
 * string to VOTKeyboardController.
 */
using UnityEngine;
using VRMeeting.Menu.InteractionMenu;
using VRMeeting.Menu.OffscreenMenu;
using VRMeeting.Users;

namespace VRMeeting.Menu.MultiLangKeyboard
{
    public class VRMeetingMulKbInputSpaceView : MonoBehaviour
    {
        [SerializeField]
		private InteractButton startVotBtn = null;
		[SerializeField]
		private InteractButton stopVotBtn = null;
        [SerializeField]
		private InteractButton clearTextBtn = null;

		[SerializeField]
		private VOTKeyboardController votKeyboardController = null;

        /// <summary>
        /// Committed text. It grows only in AppendContentText and is emptied by OnStartVotBtnClick.
        /// </summary>
        private string latestWholeResultStr = "";

        /// <summary>
        /// What GetContentText returns: committed text plus the latest partial result.
        /// </summary>
        private string currentInputString = "";

        public void OnStartVotBtnClick()
        {
            Debug.Log("[VRMeetingMulKbInputSpaceView][OnStartVotBtnClick][Enter]");

            // Both strings are cleared, so each dictation session builds its text from empty.
            currentInputString = "";
            latestWholeResultStr = "";

            if (null != startVotBtn)
            {
                startVotBtn.gameObject.SetActive(false);
            }

            if (null != stopVotBtn)
            {
                stopVotBtn.gameObject.SetActive(true);
            }

            if (null != clearTextBtn)
            {
                // Clearing text is disabled while dictation runs.
                clearTextBtn.SetBtnEnable(false);
            }

            Debug.Log("[VRMeetingMulKbInputSpaceView][OnStartVotBtnClick][Leave]");
        }

        public void OnStopVotBtnClick()
        {
            Debug.Log("[VRMeetingMulKbInputSpaceView][OnStopVotBtnClick][Enter]");

            if (null != stopVotBtn)
            {
                stopVotBtn.gameObject.SetActive(false);
            }

            if (null != startVotBtn)
            {
                startVotBtn.gameObject.SetActive(true);
            }

            if (null != clearTextBtn)
            {
                clearTextBtn.SetBtnEnable(true);
            }
            
            // After the buttons are restored, the keyboard controller is asked to switch to
            // English.
            votKeyboardController.OnSwitchENGBtnClicked();

            Debug.Log("[VRMeetingMulKbInputSpaceView][OnStopVotBtnClick][Leave]");
        }

        public void SetInputAreaText(string inText)
        {
            if (null != votKeyboardController)
            {
                votKeyboardController.OnRecognizeVOTText(inText);
            }
        }

        public void SetDetectVoiceVisualVOT(bool enabled)
        {
            if (null != votKeyboardController)
            {
                votKeyboardController.SetIsDetectVoice(enabled);
            }
        }

        /// <summary>
        /// Example: committed "Hello", cursor not at the start, and inText "world" gives "Hello
        /// world". With the cursor at the start, no space is added.
        /// </summary>
        public void AppendContentText(string inText)
        {
            var wholeResultStr = "";
            if (votKeyboardController.IsCusorAtBegin())
            {
                wholeResultStr = latestWholeResultStr + inText;
            }
            else
            {
                wholeResultStr = latestWholeResultStr + " " + inText;
            }
            latestWholeResultStr = wholeResultStr;
            currentInputString = wholeResultStr;
            votKeyboardController.OnRecognizeVOTText(latestWholeResultStr);
        }

        public void ReplaceContentText(string inStr)
        {
            // The committed text is left unchanged, and no separator is added here. Committed "Hi"
            // with partial "there" shows "Hithere".
            currentInputString = latestWholeResultStr + inStr;
            votKeyboardController.OnRecognizeVOTText(latestWholeResultStr + inStr);
        }

        public string GetContentText()
        {
            return currentInputString;
        }

        public void ResetButtonStatus()
        {
            // The start button is always shown. It is enabled only when the local user is not
            // recording and a file room is loaded; otherwise its enabled state is left as it was.
            startVotBtn.gameObject.SetActive(true);
            if (!VRMeetingDataManager.instance.UsersData.Me.IsRecording &&
                VRMeetingDataManager.instance.SessionData.CurrentFileRoomData != null)
                startVotBtn.SetBtnEnable(true);
            stopVotBtn.gameObject.SetActive(false);
        }

        public void SetStartVotBtnEnable(bool inEnable)
        {
            if (null != startVotBtn)
            {
                startVotBtn.SetBtnEnable(inEnable);
            }
        }
    }
}
