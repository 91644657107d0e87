using System;
using UnityEngine;

namespace VRMeeting.AnimationHandler
{
    /// <summary>
    /// This is Simple manager for all custom Appear and Disappear implements.
    /// Can be used for TW like and Vector like and Lean tween like.
    /// </summary>
    public interface IAnimHandler
    {
        /// <summary>
        /// Button appear implementation will goes here.
        /// </summary>
        /// <param name="callback">All cb after the animation.</param>
        void Appear(Action callback = null);

        /// <summary>
        /// Button disappear implementation will goes here.
        /// </summary>
        /// <param name="isNeedDestroy">Destroy the object after animation.</param>
        /// <param name="callback">Callbacks after animation.</param>
        void Disappear(bool isNeedDestroy, Action callback = null);
    }
}
