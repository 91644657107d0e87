using System;
using System.Collections.Generic;

// Dictionary that the inspector can edit (its pairs are serialized with the component).
[Serializable]
public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue> {
}
