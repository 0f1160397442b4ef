/*
 * Lets Unity serialize a Dictionary. OnBeforeSerialize copies each pair into the parallel keys and
 * values lists, and OnAfterDeserialize rebuilds the dictionary from them.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using UnityEngine;

namespace Custom
{
    /// <summary>A dictionary that Unity serializes: its pairs are kept in two lists while serialized.</summary>
    [Serializable]
    public class MySerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, ISerializationCallbackReceiver
    {
        [SerializeField] private List<TKey> keys = new List<TKey>();
        /// <summary>
        /// SerializeReference stores values by reference, so the list may hold subclass instances.
        /// </summary>
        [SerializeReference] private List<TValue> values = new List<TValue>();

        public MySerializableDictionary() { }

        protected MySerializableDictionary(SerializationInfo info, StreamingContext context) : base(info, context) { }

        public bool Contains(TKey key) => ContainsKey(key);

        public bool Remove(KeyValuePair<TKey, TValue> pair) => ((ICollection<KeyValuePair<TKey, TValue>>)this).Remove(pair);

        public void OnBeforeSerialize()
        {
            keys.Clear();
            values.Clear();
            foreach (var pair in this)
            {
                keys.Add(pair.Key);
                values.Add(pair.Value);
            }
        }

        public void OnAfterDeserialize()
        {
            Clear();
            // Pairs beyond the shorter list are dropped, and null or repeated keys are skipped,
            // keeping the first. For example, keys [a, b, a] with values [1, 2, 3] give a=1 and
            // b=2.
            for (int i = 0; i < Math.Min(keys.Count, values.Count); i++)
            {
                if (keys[i] != null && !ContainsKey(keys[i]))
                {
                    Add(keys[i], values[i]);
                }
            }
        }
    }
}
