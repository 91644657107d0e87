using System;
using Backend;
using Photon.Pun;
using UnityEngine;
using Xunit;

namespace Program.Tests
{
    // The AI assistant in the room (job 15): the user enters the room as the app does, then talks to the assistant.
    public class AssistantTests : IDisposable
    {
        private readonly BackendServer backend = new BackendServer();
        private AppSession session;

        public void Dispose()
        {
            // the app quits, leaving the room at once
            PhotonNetwork.ApplicationQuit();
            EngineHost.RunFrames(10);
            session?.Dispose();
        }

        // Into the room: the app started with the account signed in, the lobby reached, the room's ID and password typed in.
        private void EnterRoom()
        {
            session = AppSession.Boot(backend, "alice-id", "Alice");
            backend.AddRoom("room-1", "pw", "alice-id");
            session.EnterLobby();
            session.JoinRoom("room-1", "pw");
            EngineHost.RunFrames(30);
        }

        // The user presses the keyboard's Space key, as a viewer-mode user calls the voice command assistant.
        private static void PressSpace()
        {
            Input.SetKey(KeyCode.Space, true);
            EngineHost.RunFrames(1);
            Input.SetKey(KeyCode.Space, false);
            EngineHost.RunFrames(10);
        }

        // The room holds the assistant with its Inworld adapter; Space starts the voice command conversation (the adapter's
        // session connects to the character and the chat panel shows), and Space again ends it.
        [Fact]
        public void SpaceStartsTheVoiceCommandConversationWithTheInworldAdapterAndItsChatPanel()
        {
            EnterRoom();
            var adapter = AssistantManager.instance.GetCurrentAssistantController();
            Assert.True(adapter is InworldAssistantController && adapter.IsInit, session.Trace());

            PressSpace();

            Assert.True(AssistantManager.instance.IsStartConversation && AssistantManager.instance.IsVoiceCommandStart, session.Trace());
            Assert.Equal(Inworld.ControllerStates.Connected, Inworld.InworldController.Instance.State);
            Assert.NotNull(Inworld.InworldController.Instance.CurrentCharacter);
            var chat = UnityEngine.Object.FindObjectOfType<ChatUIPCViewerController>();
            Assert.True(chat != null && chat.gameObject.activeInHierarchy, session.Trace());

            PressSpace();

            Assert.False(AssistantManager.instance.IsStartConversation);
            Assert.Equal(Inworld.ControllerStates.Disconnected, Inworld.InworldController.Instance.State);
        }
    }
}
