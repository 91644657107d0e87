/*
 * Base class for assistant controllers: a MonoBehaviour whose subclasses initialise, feed
 * microphone audio into a conversation, toggle a session connection and reset state.
 */
using UnityEngine;
using UnityEngine.Networking;
using VRMeeting.Events.Assistant;


public abstract class IAssistantController : MonoBehaviour
{
    protected const string TAG = "AssistantController";
    public virtual bool IsInit => false;
    internal abstract void Init();
    internal abstract void StartConversation(AudioClip mic, int micPos, bool isFirstGetAudio);
    internal abstract void SessionConnect(bool isConnect);
    internal abstract void Clear();
}
