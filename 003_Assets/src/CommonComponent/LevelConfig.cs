/*
 * Lists level scene paths in order and turns a 1-based level number into that scene's file name,
 * without folder or extension.
 */
using System.IO;
using UnityEngine;

namespace CommonComponent
{
    public class LevelConfig : MonoBehaviour
    {
        [SerializeField] public string[] levelScenePaths;

        public int NumberOfLevels { get => levelScenePaths.Length; }

        public string GetLevelSceneName(int level)
        {
            return Path.GetFileNameWithoutExtension(levelScenePaths[level - 1]);
        }
    }
}
