using System;
using UnityEngine;

namespace VfbCustomSceneVisualScripting.Models
{
    // Plays the animator from its default state to the play state.
    [Serializable]
    public class PlayAnimatior : InteractReaction
    {
        public Animator animator;
        /// <summary>
        /// State names the animator moves from (stateDefault) and to (statePlay).
        /// </summary>
        public string stateDefault;
        public string statePlay;

        public PlayAnimatior() : base(InteractType.PlayAnimatior)
        {
        }
    }
}
