/*
 * Wraps a List<int> with set-like helpers and a JSON round trip. Serialize hands JsonWrapper a
 * list of boxed ints, and Deserialize converts each item of a parsed array back to int.
 */
using System.Collections;
using System.Collections.Generic;
using CoreFramework.Json;

namespace CoreFramework
{
    /// <summary>
    /// A list of ints saved as one JSON array of numbers.
    /// </summary>
    public class CompactListInt : IEnumerable<int>
    {
        private List<int> m_values = new List<int>();

        public int Count { get { return m_values.Count; } }

        public bool Contains(int value)
        {
            return m_values.Contains(value);
        }

        public void Add(int value)
        {
            m_values.Add(value);
        }

        /// <summary>
        /// Linear search, so building a list of n values this way costs O(n²) comparisons.
        /// </summary>
        public void AddUnique(int value)
        {
            if (!m_values.Contains(value))
            {
                m_values.Add(value);
            }
        }

        public bool Remove(int value)
        {
            return m_values.Remove(value);
        }

        /// <summary>
        /// Only the first occurrence goes, so [3, 3] becomes [3].
        /// </summary>
        public void RemoveIfContained(int value)
        {
            m_values.Remove(value);
        }

        public void Clear()
        {
            m_values.Clear();
        }

        public object Serialize()
        {
            return JsonWrapper.SerializeListOfTypes(m_values);
        }

        /// <summary>
        /// Adds the saved values to those already held.
        /// </summary>
        public void Deserialize(object data)
        {
            // Call Clear first to replace the contents. Null data gives a null list from AsList,
            // and AddRange then throws ArgumentNullException.
            m_values.AddRange(data.AsList<int>());
        }

        public IEnumerator<int> GetEnumerator()
        {
            return m_values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
