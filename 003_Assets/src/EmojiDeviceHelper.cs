/*
 * Base component whose subclasses build an EmojiTool for one hand.
 */
using UnityEngine;

public abstract class EmojiDeviceHelper : MonoBehaviour
{
    public abstract EmojiTool CreateEmojiTool(bool isSelf, string userId, bool isRight);
}
