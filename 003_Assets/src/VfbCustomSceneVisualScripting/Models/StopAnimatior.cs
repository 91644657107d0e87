using System;
using UnityEngine;

namespace VfbCustomSceneVisualScripting.Models
{
    // Puts the animator back to its default state.
    [Serializable]
    public class StopAnimatior : InteractReaction
    {
        public Animator animator;
        /// <summary>
        /// Only the default state is needed, since stopping returns the animator there.
        /// </summary>
        public string stateDefault;

        public StopAnimatior() : base(InteractType.StopAnimatior)
        {
        }
    }
}
