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
            _lists[typeof(T)] = list;
        }

        public List<T> GetEntry<T>()
        {
            if (_lists.TryGetValue(typeof(T), out object list))
            {
                return (List<T>)list;
            }
            return new List<T>();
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
