/*
 * Drives the log-upload menu. When the menu is enabled, it captures the current time, the user's
 * name and the room id. It shows them in the view, subscribes to escape and upload-status events,
 * and announces that the menu opened. The send button asks LogManager to upload the current log.
 * While waitForResult is true, the view switches to a sending state, and the outcome arrives later
 * through LogUploadedStatusEvent, which routes to the success or failure display. A successful
 * upload broadcasts the ticket and room. Cancel, done, cancel-sending and escape all leave through
 * backCallback, which the opener of the menu supplies.
 */
using CommonComponent;
using CommonComponent.LogManager;
using UnityEngine;
using VRMeeting.Events.Log;
using VRMeeting.Menu;
using VRMeeting.Events;
using VRMeeting.Events.UI;

namespace VRMeeting.NoneVR.UICanvas
{
    public class SendLogCanvasController : MenuController
    {
        /// <summary>
        /// Set only here in this class. True means the result comes later through
        /// LogUploadedStatusEvent. False means the ticket returned by UploadCurrentLog is shown at
        /// once.
        /// </summary>
        private bool waitForResult = true;

        private SendLogCanvasView sendLogCanvasView = null;

        /// <summary>
        /// Invoked by every exit path of the menu. The null-conditional call means nothing happens
        /// when no callback is assigned.
        /// </summary>
        public System.Action backCallback;

        /// <summary>
        /// These values are captured once per enable, so that a failed upload can redraw the
        /// before-sent screen with exactly the values first shown.
        /// </summary>
        private string timeStr = "";
        private string nameTag = "";
        private string roomId = "";

        protected override void SetMenuView(MenuView view)
        {
            // The cast uses as, so a view of another type leaves this null, and the later view
            // calls would throw NullReferenceException.
            sendLogCanvasView = view as SendLogCanvasView;
        }

        protected override void CreateMenuModel()
        {
        }

        void OnEnable()
        {
            Debug.Log("[SendLogCanvasController::OnEnable]");

            sendLogCanvasView.SetDetailInfoVisible(false);
            sendLogCanvasView.ChangeLanguage();

            // Local clock time when the menu opens, formatted as 24-hour time, for example
            // 14:05:09.
            timeStr = System.DateTime.Now.ToString("HH:mm:ss");
            nameTag = VRMeetingDataManager.instance.UsersData.Me.Profile.Name;
            if (string.IsNullOrEmpty(nameTag))
            {
                nameTag = "Anonymous";
            }

            // Falls back to LOBBY when LogManager is missing or returns a null or empty identity.
            roomId = "LOBBY";
            if (LogManager.instance != null)
            {
                string getRoomId = LogManager.instance.GetRoomIdentity();
                roomId = string.IsNullOrEmpty(getRoomId) ? roomId : getRoomId;
            }
            sendLogCanvasView.DisplayBeforeSent(timeStr, nameTag, roomId);
            sendLogCanvasView.SetSendLogDescriptionVisible(true);

            sendLogCanvasView.HideErrorMsg();
            // Subscriptions are added here and removed in OnDisable, so each opening of the menu
            // registers the handlers once.
            EventBus.StartListeningEvent<EscapeButtonPressDownEvent>(OnEscapeButtonPressDownEvent);
            EventBus.StartListeningEvent<LogUploadedStatusEvent>(OnLogUploadedStatus);

            // 因為 LogManager 會監聽 LogUploadedStatusEvent 來取得這次上傳的 log的ticket號碼，完成訊號會由那個event帶出來，所以SendLogCanvasController 有收到訊號的時候這個event事件需要先被登記
            EventBus.TriggerEvent<UploadLogMenuOpenedEvent>(new UploadLogMenuOpenedEvent(true));
        }

        private void OnDisable()
        {
            EventBus.StopListeningEvent<LogUploadedStatusEvent>(OnLogUploadedStatus);
            EventBus.StopListeningEvent<EscapeButtonPressDownEvent>(OnEscapeButtonPressDownEvent);
        }

        public void OnSendLogSendBtnClick()
        {
            Debug.Log("[SendLogCanvasController::OnSendLogSendBtnClick]");

            if (LogManager.instance != null)
            {
                // A return value of -1 means no ticket was obtained. Any other value is the ticket
                // number for this upload.
                int ticketNumber = LogManager.instance.UploadCurrentLog(waitForResult);
                Debug.Log("[SendLogCanvasController][OnSendButtonClicked] ticketNumber: " + ticketNumber);
                // For example, a ticket of 42 with waitForResult true shows the sending UI and
                // waits for the status event. With waitForResult false it would show ticket 42 as
                // sent immediately.
                if (ticketNumber != -1)
                {
                    if (waitForResult)
                    {
                        sendLogCanvasView.DisplaySendingLogUi();
                    }
                    else
                    {
                        DisplaySendLogSuccessResult(ticketNumber);
                    }
                }
                else
                {
                    // 可能因為與server端連線失敗，沒拿到ticket，此時要顯示錯誤訊息
                    sendLogCanvasView.ShowErrorMsg(ParseErrorMsg(LogManager.UploadLogErrorCode.TicketError));
                    sendLogCanvasView.SetSendLogDescriptionVisible(false);
                }
            }
        }

        public void OnUrlClick(string url)
        {
            Debug.Log("[SendLogCanvasController::OnUrlClick]");

            Application.OpenURL(url);
        }

        public void OnSendLogCancelButtonClick()
        {
            Debug.Log("[SendLogCanvasController::OnSendLogCancelButtonClick]");
            backCallback?.Invoke();
        }

        public void OnSendLogDoneButtonClick()
        {
            Debug.Log("[SendLogCanvasController::OnSendLogDoneButtonClick]");
            backCallback?.Invoke();
        }

        private void OnEscapeButtonPressDownEvent(EscapeButtonPressDownEvent inEvent)
        {
            Debug.Log("[SendLogCanvasController::OnEscapeButtonPressDownEvent]");

            // On the before-send screen escape acts as cancel, otherwise as done. Both currently
            // end in backCallback.
            if (sendLogCanvasView.IsBeforeSendMenuDisplaying)
            {
                OnSendLogCancelButtonClick();
            }
            else
            {
                OnSendLogDoneButtonClick();
            }
        }

        public void OnCancelSendingLogButtonClick()
        {
            Debug.Log("[SendLogCanvasController::OnCancelSendingLogButtonClick]");
            // Stops the pending upload before leaving, so that a later status event does not
            // complete a menu the user abandoned.
            LogManager.instance.CancelUploadLog();
            backCallback?.Invoke();
        }

        private void DisplaySendLogSuccessResult(int ticketNumber)
        {
            Debug.Log("[SendLogCanvasController::DisplaySendLogSuccessResult] Ticket:" + ticketNumber);

            sendLogCanvasView.DisplayAfterSent(ticketNumber);

            // This local shadows the field and re-reads the room identity at success time, so the
            // events carry the current room rather than the one captured on enable.
            string roomId = "LOBBY";
            if (LogManager.instance != null)
            {
                string getRoomId = LogManager.instance.GetRoomIdentity();
                roomId = string.IsNullOrEmpty(getRoomId) ? roomId : getRoomId;
            }
            // Both events carry the same ticket and room. One is a general notification and the
            // other is for telemetry.
            EventBus.TriggerEvent(new LogUploadedEvent(ticketNumber, roomId));
            EventBus.TriggerEvent(new TelemetryLogUploadedEvent(ticketNumber, roomId));
        }

        private void DisplaySendLogFailResult(LogManager.UploadLogErrorCode errorCode)
        {
            Debug.Log("[SendLogCanvasController::DisplaySendLogFailResult] errorCode:" + errorCode);

            // Restores the before-sent screen with the values captured in OnEnable, shows the
            // error and hides the description, leaving the user able to send again.
            sendLogCanvasView.DisplayBeforeSent(timeStr, nameTag, roomId);
            sendLogCanvasView.ShowErrorMsg(ParseErrorMsg(errorCode));
            sendLogCanvasView.SetSendLogDescriptionVisible(false);
        }

        private void OnLogUploadedStatus(LogUploadedStatusEvent theEvent)
        {
            // Status events are ignored unless this menu is waiting for an asynchronous result.
            if (waitForResult)
            {
                if (theEvent.errorCode == LogManager.UploadLogErrorCode.Success)
                {
                    DisplaySendLogSuccessResult(theEvent.ticketNumber);
                }
                else
                {
                    DisplaySendLogFailResult(theEvent.errorCode);
                }
            }
        }

        private string ParseErrorMsg(LogManager.UploadLogErrorCode errorCode)
        {
            // NetworkError gets its own localized text. The five grouped codes share a common
            // template whose placeholder is filled with the numeric enum value. Any other code,
            // Success included, falls back to the enum name.
            string errMsg = errorCode.ToString();
            switch (errorCode)
            {
                case LogManager.UploadLogErrorCode.NetworkError:
                    {
                        errMsg = SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_UploadLog_Error_Network_Error");
                    }
                    break;
                case LogManager.UploadLogErrorCode.Exception:
                case LogManager.UploadLogErrorCode.LogFileNotFound:
                case LogManager.UploadLogErrorCode.FailedToGeneratePassword:
                case LogManager.UploadLogErrorCode.FailedToZip:
                case LogManager.UploadLogErrorCode.TicketError:
                    {
                        errMsg = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue("STRING_UploadLog_Error_Common"), (int)errorCode);
                    }
                    break;
            }

            return errMsg;
        }

    }
}
