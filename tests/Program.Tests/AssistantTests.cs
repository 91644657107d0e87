using System;
using Backend;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    // The AI assistant in the room: the user enters the room as the app does, then talks to the assistant.
    public class AssistantTests : IDisposable
    {
        private readonly BackendServer backend = new BackendServer();
        private AppSession session;

        public void Dispose()
        {
            // the app quits, leaving the room at once
            PhotonNetwork.ApplicationQuit();
            // Ten frames let the quit take effect before the session signs out and stops the
            // backend.
            EngineHost.RunFrames(10);
            // session is null when a test fails before EnterRoom.
            session?.Dispose();
        }

        // Into the room: the app started with the account signed in, the lobby reached, the room's ID and password typed in.
        private void EnterRoom()
        {
            session = AppSession.Boot(backend, "alice-id", "Alice");
            backend.AddRoom("room-1", "pw", "alice-id");
            session.EnterLobby();
            session.JoinRoom("room-1", "pw");
            // After the join, thirty frames run before the first key press.
            EngineHost.RunFrames(30);
        }

        // The user presses the keyboard's Space key, as a viewer-mode user calls the voice command assistant.
        private static void PressSpace()
        {
            // Space is held for exactly one frame, so it reads as one press and one release; ten
            // frames then pass for the app's response.
            Input.SetKey(KeyCode.Space, true);
            EngineHost.RunFrames(1);
            Input.SetKey(KeyCode.Space, false);
            EngineHost.RunFrames(10);
        }

        // The room holds the assistant with its Inworld adapter; Space starts the voice command conversation (the adapter's
        // session connects to the character, which gets its greeting trigger, and the chat panel shows), what the user says
        // into the microphone reaches the character and its answer comes back and plays, and Space again ends it; started
        // again, the chat panel's close button ends it.
        [Fact]
        public void SpaceStartsTheVoiceCommandConversationWithTheInworldAdapterAndItsChatPanel()
        {
            EnterRoom();
            var adapter = AssistantManager.instance.GetCurrentAssistantController();
            // The adapter must be the Inworld one and already initialized before Space can start a
            // conversation with it.
            Assert.True(adapter is InworldAssistantController && adapter.IsInit, session.Trace());

            PressSpace();

            Assert.True(AssistantManager.instance.IsStartConversation && AssistantManager.instance.IsVoiceCommandStart, session.Trace());
            Assert.Equal(Inworld.ControllerStates.Connected, Inworld.InworldController.Instance.State);
            Assert.NotNull(Inworld.InworldController.Instance.CurrentCharacter);
            var chat = UnityEngine.Object.FindObjectOfType<ChatUIPCViewerController>();
            Assert.True(chat != null && chat.gameObject.activeInHierarchy, session.Trace());
            Microphone.Speak(1f);
            // The answer's arrival is seen only through this log line.
            session.RunUntil(() => session.Logged("[DisplayAndPlayResponse][Leave]"), "the character's answer did not come back");
            Assert.True(session.Logged("Send Greeting Trigger. request_greet"), session.Trace());
            // && binds tighter than ||, so an exception line fails only if it names the Assistant,
            // while any ParseWAV line fails.
            Assert.DoesNotContain(session.LogLines(), l => l.StartsWith("Exception") && l.Contains("Assistant") || l.Contains("ParseWAV"));

            PressSpace();

            Assert.False(AssistantManager.instance.IsStartConversation);
            Assert.Equal(Inworld.ControllerStates.Disconnected, Inworld.InworldController.Instance.State);

            PressSpace();
            Assert.True(AssistantManager.instance.IsStartConversation, session.Trace());
            // The second conversation is ended by the chat panel's close button, not by Space.
            MeetingPlatformTests.Click(chat, "ClickCloseChatUIButton");
            Assert.False(AssistantManager.instance.IsStartConversation);
        }

        // F12 opens the AI chat panel; a line typed into it and submitted goes to the AI NPC service that the server setting
        // names, and its answer shows under the question in the panel's list; its input box, pressed, opens the keyboard.
        [Fact]
        public void LineTypedInTheAIChatPanelIsAnsweredInThePanel()
        {
            EnterRoom();
            Input.SetKey(KeyCode.F12, true);
            EngineHost.RunFrames(1);
            Input.SetKey(KeyCode.F12, false);
            AIChatPanelController panel = null;
            session.RunUntil(() => (panel = UnityEngine.Object.FindObjectOfType<AIChatPanelController>()) != null, "no AI chat panel");
            var input = AppSession.Part<TMPro.TMP_InputField>(panel, "_inputField");
            var list = AppSession.Part<GameObject>(panel, "_contentListView").transform;
            session.RunUntil(() => input.text == "", "the panel's greeting was not answered");

            input.text = "Where is the whiteboard?";
            // Setting text does not submit, so onSubmit is raised as Enter would raise it.
            input.onSubmit.Invoke(input.text);

            // Two items are expected, the greeting's and this question's, so the question's item
            // is at index 1.
            session.RunUntil(() => list.childCount == 2, "no answer in the panel");
            var item = list.GetChild(1).GetComponent<AIChatItemController>();
            Assert.Equal("Where is the whiteboard?", AppSession.Part<TMPro.TextMeshProUGUI>(item, "_question").text);
            // The answer shown is expected to be the question's own text.
            Assert.Equal("Where is the whiteboard?", AppSession.Part<TMPro.TextMeshProUGUI>(item, "_answer").text);
            Assert.Contains(backend.Requests, r => r.Path.EndsWith("chat/completions") && r.Body.Contains("Where is the whiteboard?"));

            MeetingPlatformTests.Click(panel, "InputEditBoxClick");
            Assert.True(CommonComponent.ManagerComponent<MultiLanguageKeyboardManager>.Instance.IsCurrentKeyboardVisible(), session.Trace());
        }
    }
}
