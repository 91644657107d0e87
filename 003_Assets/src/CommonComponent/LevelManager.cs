/*
 * Tracks the current level and loads levels by number, resolving names through LevelConfig and
 * handing the load to SceneTransitionManager.
 */
using System;
using UnityEngine;

namespace CommonComponent
{
    public class LevelManager : MonoBehaviour
    {
        [SerializeField] protected SceneTransitionManager sceneTransitionManager;
        [SerializeField] protected LevelConfig levelConfig;

        private int currentLevel;

        private uint majorVersion = 2;
        private uint minorVersion = 2;
        private uint debugVersion = 0;

        public string GetNameOfLevel(int level)
        {
            return levelConfig.GetLevelSceneName(level);
        }

        public void GoToLevel(int level, Action callback = null)
        {
            // Wraps past the last level back to 1: with 3 levels, 4 becomes ((4 - 1) % 3) + 1 = 1
            // and 3 stays 3, so GoToNextLevel cycles through them.
            level = ((level - 1) % levelConfig.NumberOfLevels) + 1;

            currentLevel = level;
            Debug.Log("Current level = " + level);
            sceneTransitionManager.GoToScene(GetNameOfLevel(level), callback);
        }

        public void GoToNextLevel(Action callback = null)
        {
            GoToLevel(currentLevel + 1, callback);
        }

        public void SetTransitionEffect(SceneTransitionEffect effect)
        {
            sceneTransitionManager.SetTransitionEffect(effect);
        }
    }
}
