using UnityEngine;

// The emoji device's helper in the app: an emoji tool is a controller model (made from the emoji tool prefab) that shows
// the emoji of its user's hand.
public class EmojiDeviceHelperVRMeetingControllerModel : EmojiDeviceHelper
{
    [SerializeField] private GameObject emojiToolPrefab;

    public override EmojiTool CreateEmojiTool(bool isSelf, string userId, bool isRight)
    {
        // The prefab must carry an EmojiToolVRMeetingControllerModel, or the lines after this
        // throw.
        EmojiToolVRMeetingControllerModel emojiTool = Instantiate(emojiToolPrefab).GetComponent<EmojiToolVRMeetingControllerModel>();
        // For example, "RightEmojiTool-u1" for the right hand of user "u1".
        emojiTool.name = (isRight ? "RightEmojiTool-" : "LeftEmojiTool-") + userId;
        emojiTool.isSelf = isSelf;
        emojiTool.controllerModel.isRight = isRight;
        return emojiTool;
    }
}
