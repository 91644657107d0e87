/*
 * Keeps at most capacity key-value pairs and evicts the least recently used pair when full. A
 * dictionary maps each key to its node in a linked list, ordered from least recent at the front to
 * most recent at the back. Get and Add move the node they touch to the back, so lookups and
 * updates take constant time.
 */
using System.Collections.Generic;
using UnityEngine;

namespace VRMeeting.Data
{

    public class LRUCache<K, V>
    {
        private int capacity; 
        private Dictionary<K, LinkedListNode<CacheItem>> cacheMap = new Dictionary<K, LinkedListNode<CacheItem>>();
        private LinkedList<CacheItem> cacheList = new LinkedList<CacheItem>();
   
        public LRUCache(int capacity)
        {
            this.capacity = capacity;
        }
        
        /// <summary>
        /// A missing key returns default(V), which cannot be told apart from a stored default
        /// value.
        /// </summary>
        public V Get(K key)
        {
            LinkedListNode<CacheItem> node;
            if (cacheMap.ContainsKey(key))
            {
                node = cacheMap[key];
            }
            else
            {
                return default(V);
            }
            
            cacheList.Remove(node);
            cacheList.AddLast(node);
   
            return node.Value.value;
        }
        
        /// <summary>
        /// An existing key keeps its node and takes the new value. Example with capacity 2 holding
        /// A then B: Add(C) evicts A from the front and leaves B, C. The eviction check runs after
        /// an existing node is unlinked, so updating a key in a full cache evicts nothing.
        /// </summary>
        public void Add(K key, V value)
        {
            LinkedListNode<CacheItem> node;
            if (cacheMap.ContainsKey(key))
            {
                node = cacheMap[key];
                node.Value.value = value;
                cacheList.Remove(node);
            }
            else
            {
                node = new LinkedListNode<CacheItem>(new CacheItem(key, value));
                cacheMap.Add(key, node);
            }
            
            if (cacheList.Count >= capacity)
            {
                cacheMap.Remove(cacheList.First.Value.key);
                
                cacheList.RemoveFirst();
            }
            
            cacheList.AddLast(node);
        }
        
        public void Clear() 
        {
            cacheMap.Clear();
            cacheList.Clear();
        }

        public void PrintCache()
        {
            Debug.Log($"[LRUCache] Cache size: {cacheList.Count}, capacity: {capacity}");

            int iIndex = 0;
            for (var iterator = cacheList.First; iterator != null; iterator = iterator.Next)
            {
                Debug.Log($"[LRUCache] {++iIndex}. key: {iterator.Value.key?.ToString()}, value: {iterator.Value.value?.ToString()}");
            }
        }

        private class CacheItem
        {
            public K key;
            public V value;
   
            public CacheItem(K key, V value)
            {
                this.key = key;
                this.value = value;
            }
        }

    }
}
