using System;
using UnityEngine;

namespace CommonComponent
{

    /// <summary>
    /// StartLevelTransition must eventually run callback to leave the current scene.
    /// EndLevelTransition finishes the effect once the next scene is up.
    /// </summary>
    public abstract class ISceneTransition
    {
        public abstract void StartLevelTransition(Action callback);
        public abstract void EndLevelTransition();
    }

    public class NullSceneTransition : ISceneTransition
    {
        // To end current Level and move onto next.
        public override void StartLevelTransition(Action callback)
        {
            // There is no effect, so the scene change proceeds synchronously inside this call.
            callback();
        }

        public override void EndLevelTransition()
        {
            // No Transition. Do nothing.
        }
    }

    public class CameraFadeSceneTransition : ISceneTransition
    {
        // To disable previous level and Enable the next one.
        public override void StartLevelTransition(Action callback)
        {
            // A ScreenFader must exist in the loaded scene. It is looked up on each call rather
            // than cached, so a fader from the new scene is found after a scene change.
            ScreenFader screenFader = GameObject.FindObjectOfType(typeof(ScreenFader)) as ScreenFader;
            screenFader.fadeToTextureCompleteFunc = callback;
            screenFader.BeginFadeFromScreenToTexture();
        }

        // Transition from Level 1 to 2. Can Reposition the player here if needed.
        public override void EndLevelTransition()
        {
            ScreenFader screenFader = GameObject.FindObjectOfType(typeof(ScreenFader)) as ScreenFader;
            screenFader.BeginFadeFromTextureToScreen();
        }
    }
}
