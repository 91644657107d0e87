using System;
using System.Collections.Generic;
using CommonComponent;
using UnityEngine;

namespace VRMeeting.Emoji
{
    /// <summary>
    /// Spawns emojis of one user's hand (or of a spawn location): a stream while spawning, or one at a time;
    /// each emoji floats up and disappears after its lifetime.
    /// </summary>
    public class EmojiSpawner : MonoBehaviour
    {
        [Serializable]
        public class EmojiPrefabItem
        {
            public EmojiType emojiType;
            public GameObject prefab;
        }

        [SerializeField] private List<EmojiPrefabItem> emojiPrefabs = new List<EmojiPrefabItem>();
        [SerializeField] private float spawnInterval = 0.3f;
        [SerializeField] private float emojiLifetime = 2.0f;
        [SerializeField] private float riseSpeed = 0.3f;

        private class SpawnedEmoji
        {
            public GameObject go;
            public float age;
        }

        private readonly List<SpawnedEmoji> spawnedEmojis = new List<SpawnedEmoji>();
        private bool isSpawning = false;
        private float spawnTimer = 0f;

        public string UserId { get; set; }
        public Hand HandId { get; set; }
        public EmojiType CurrentEmojiType { get; private set; } = EmojiType.None;
        public bool IsSelf { get; private set; }
        public bool IsVisible { get; private set; } = true;

        public bool IsSpawningEmoji()
        {
            return isSpawning;
        }

        /// <summary> Spawns the emoji again and again until StopSpawningEmoji. </summary>
        public void StartSpawningEmoji(EmojiType emojiType, bool isSelf, bool isVisible)
        {
            SetEmoji(emojiType, isSelf, isVisible);
            // Starting with None records the type but never enters the spawning state, so it acts
            // like a stop that also clears the current emoji.
            isSpawning = emojiType != EmojiType.None;
            spawnTimer = 0f;
            if (isSpawning)
            {
                // Spawn one right away so the first emoji does not wait a full interval.
                SpawnOne();
            }
        }

        /// <summary> Spawns one emoji. </summary>
        public void StartSpawningEmojiOneShot(EmojiType emojiType, bool isSelf, bool isVisible)
        {
            SetEmoji(emojiType, isSelf, isVisible);
            if (emojiType != EmojiType.None)
            {
                SpawnOne();
            }
        }

        public void StopSpawningEmoji()
        {
            isSpawning = false;
            spawnTimer = 0f;
        }

        private void SetEmoji(EmojiType emojiType, bool isSelf, bool isVisible)
        {
            CurrentEmojiType = emojiType;
            IsSelf = isSelf;
            IsVisible = isVisible;
        }

        private void Update()
        {
            if (isSpawning)
            {
                spawnTimer += Time.deltaTime;
                if (spawnTimer >= spawnInterval)
                {
                    // The timer resets to zero instead of subtracting the interval, so any time
                    // past the interval is dropped. At 0.3 s with a 0.35 s frame, 0.05 s is lost,
                    // and at most one emoji spawns per frame.
                    spawnTimer = 0f;
                    SpawnOne();
                }
            }

            // Walk backwards so RemoveAt does not shift entries that have not been visited yet.
            for (int i = spawnedEmojis.Count - 1; i >= 0; i--)
            {
                SpawnedEmoji emoji = spawnedEmojis[i];
                emoji.age += Time.deltaTime;
                // The object may already be destroyed by something else, so drop its entry whether
                // or not it has aged out.
                if (emoji.go == null || emoji.age >= emojiLifetime)
                {
                    if (emoji.go != null)
                    {
                        Destroy(emoji.go);
                    }
                    spawnedEmojis.RemoveAt(i);
                    continue;
                }
                // Emojis rise along world up and do not follow the spawner. With the defaults, 0.3
                // per second over 2 s gives 0.6 units.
                emoji.go.transform.position += Vector3.up * riseSpeed * Time.deltaTime;
            }
        }

        /// <summary>
        /// Live emojis are separate scene objects, so destroy them here or they would outlive the
        /// spawner.
        /// </summary>
        private void OnDestroy()
        {
            foreach (SpawnedEmoji emoji in spawnedEmojis)
            {
                if (emoji.go != null)
                {
                    Destroy(emoji.go);
                }
            }
            spawnedEmojis.Clear();
        }

        private void SpawnOne()
        {
            // When invisible, nothing is created, but a running stream keeps its timer going.
            if (!IsVisible)
            {
                return;
            }
            GameObject prefab = GetPrefab(CurrentEmojiType);
            if (prefab == null)
            {
                Debug.LogWarning($"[EmojiSpawner][SpawnOne] No prefab for emoji: {CurrentEmojiType}");
                return;
            }
            GameObject go = Instantiate(prefab, transform.position, transform.rotation);
            EmojiTool emojiTool = go.GetComponent<EmojiTool>();
            if (emojiTool != null)
            {
                emojiTool.isSelf = IsSelf;
                emojiTool.SetEmoji(CurrentEmojiType);
            }
            spawnedEmojis.Add(new SpawnedEmoji { go = go, age = 0f });
        }

        private GameObject GetPrefab(EmojiType emojiType)
        {
            foreach (EmojiPrefabItem item in emojiPrefabs)
            {
                // The first matching entry wins, and later duplicates for the same type are
                // ignored.
                if (item != null && item.emojiType == emojiType)
                {
                    return item.prefab;
                }
            }
            return null;
        }
    }
}
