
namespace VfbCustomSceneVisualScripting.Models
{
    // What a reaction of a button, area trigger or timeline does.
    public enum InteractType
    {
        /// <summary>
        /// Unity stores enum fields as integers, so inserting or reordering members changes saved
        /// reactions.
        /// </summary>
        None = 0,
        PlayVideo,
        StopVideo,
        PlayAudio,
        StopAudio,
        CreateWeb,
        CloseWeb,
        ShowObject,
        HideObject,
        PlayAnimatior,
        StopAnimatior
    }
}
