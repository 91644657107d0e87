/*
 * Emoji tool drawn on a controller model. For other users it hides the model on None and otherwise
 * shows the chosen icon; the local user's model is never changed.
 */
using UnityEngine;

public class EmojiToolVRMeetingControllerModel : EmojiTool
{
    public VRMeeting.ControllerModel controllerModel;
    
    public override void SetEmoji(VRMeeting.Emoji.EmojiType emojiType)
    {
        base.SetEmoji(emojiType);
        if (!isSelf)
        {
            if (emojiType == VRMeeting.Emoji.EmojiType.None)
            {
                controllerModel.mode = VRMeeting.ControllerModel.Mode.Hidden;
            }
            else
            {
                controllerModel.mode = VRMeeting.ControllerModel.Mode.Emoji;
                controllerModel.emojiIconSelector.SetEmojiTexture(emojiType);
            }
        }
    }
    /// <summary>
    /// The root is the controller model's transform, not this component's.
    /// </summary>
    public override Transform rootTransform { get { return controllerModel.transform; } }
}
