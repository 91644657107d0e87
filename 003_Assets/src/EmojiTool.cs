/*
 * Emoji holder whose base SetEmoji does nothing; subclasses override it.
 */
using UnityEngine;

public class EmojiTool : MonoBehaviour
{
    public bool isSelf;
    public virtual void SetEmoji(VRMeeting.Emoji.EmojiType emojiType){}
    public virtual Transform rootTransform { get { return transform; } }
}
