using System;
using System.Collections.Generic;
using UnityEngine;

// Dictionary that the inspector can edit: the pairs are kept in two lists while serialized.
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue> {
    [SerializeField] private List<TKey> keys = new List<TKey>();
    [SerializeField] private List<TValue> values = new List<TValue>();

    public void OnBeforeSerialize() {
        this.keys.Clear();
        this.values.Clear();
        foreach (KeyValuePair<TKey, TValue> pair in this) {
            this.keys.Add(pair.Key);
            this.values.Add(pair.Value);
        }
    }

    public void OnAfterDeserialize() {
        this.Clear();
        int count = Math.Min(this.keys.Count, this.values.Count);
        for (int i = 0; i < count; i++) {
            this[this.keys[i]] = this.values[i];
        }
    }
}
