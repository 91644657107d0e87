using System;
using System.Collections.Generic;

namespace FriendGraph.Model
{
    /// <summary>One list per element type: the listeners registered for each delegate interface.</summary>
    public class GenericListsTable
    {
        private readonly Dictionary<Type, object> _lists = new Dictionary<Type, object>();

        public bool ContainsKey<T>()
        {
            return _lists.ContainsKey(typeof(T));
        }

        public void AddEntry<T>(List<T> list)
        {
            // Replaces any list already stored for T; the list itself is stored, not copied.
            _lists[typeof(T)] = list;
        }

        public List<T> GetEntry<T>()
        {
            if (_lists.TryGetValue(typeof(T), out object list))
            {
                return (List<T>)list;
            }
            // A missing type gives a new empty list that is not stored, so items added to it are
            // lost.
            return new List<T>();
        }

        /// <summary>The elements of every list whose element type is T or derives from it (a listener registered
        /// for a session kind's interface also listens for the generic one it extends).</summary>
        public List<T> GetEntriesOf<T>()
        {
            var found = new List<T>();
            foreach (KeyValuePair<Type, object> pair in _lists)
            {
                // Matches T itself and every key type that derives from or implements T.
                if (typeof(T).IsAssignableFrom(pair.Key))
                {
                    foreach (object item in (System.Collections.IEnumerable)pair.Value)
                    {
                        // A listener registered under several types is returned only once.
                        if (!found.Contains((T)item))
                        {
                            found.Add((T)item);
                        }
                    }
                }
            }
            return found;
        }

        public bool RemoveEntry<T>()
        {
            return _lists.Remove(typeof(T));
        }

        public void Clear()
        {
            _lists.Clear();
        }
    }
}
