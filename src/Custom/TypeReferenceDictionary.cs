/*
 * Provides a dictionary keyed by TypeReference that Unity can serialize. At runtime all entries
 * live in _dict, and every interface member forwards to it. OnBeforeSerialize flattens the entries
 * into the parallel _keys and _values arrays, and OnAfterDeserialize rebuilds _dict from them.
 * TypeReferenceList wraps a serialized List<TypeReference> and forwards every IList member to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TypeReferences;
using UnityEngine;

namespace Custom
{
    [Serializable]
    public class TypeReferenceDictionary<TReference, TValue> : 
        IDictionary<TypeReference, TValue>, IDictionary, ISerializationCallbackReceiver,
        System.Runtime.Serialization.IDeserializationCallback, System.Runtime.Serialization.ISerializable
    {
        /// <summary>
        /// This is the live storage. The arrays below only carry data across Unity serialization.
        /// </summary>
        private Dictionary<TypeReference, TValue> _dict;

        /// <summary>
        /// The Inherits attribute from the TypeReferences library limits the types that can be
        /// picked for a key to subclasses of Effect. _keys[i] pairs with _values[i].
        /// </summary>
        [SerializeReference, Inherits(typeof(Effects.Base.Effect))]
        private TypeReference[] _keys;

        [SerializeReference]
        private TValue[] _values;

        /*****************************************************
        *    Base Functionality
        *****************************************************/

        public TypeReferenceDictionary()
        {
            _dict = new Dictionary<TypeReference, TValue>();
        }

        /// <summary>
        /// Copies the entries of the given dictionary, so later changes to the source are not
        /// reflected here.
        /// </summary>
        public TypeReferenceDictionary(IDictionary<TypeReference, TValue> dict)
        {
            _dict = new Dictionary<TypeReference, TValue>(dict);
        }

        private TValue GetValue(TValue[] storage, int i)
        {
            return storage[i];
        }

        private void SetValue(TValue[] storage, int i, TValue value)
        {
            storage[i] = value;
        }

        /*****************************************************
        *    Interface Implementation
        *****************************************************/

        public ICollection<TypeReference> Keys {
            get { return _dict.Keys; }
        }

        public ICollection<TValue> Values {
            get { return _dict.Values; }
        }

        /// <summary>
        /// Replaces all current entries. Because the indexer assigns each entry, a repeated key
        /// keeps the last value.
        /// </summary>
        public void CopyFrom(IDictionary<TypeReference, TValue> dict)
        {
            _dict.Clear();
            foreach (var pair in dict) {
                _dict[pair.Key] = pair.Value;
            }
        }


        /// <summary>
        /// If either array is missing or their lengths differ, _dict is left as it was. Pairs are
        /// matched by index, and a duplicated key keeps its last value. Afterwards the arrays are
        /// set to null, so only _dict holds the data.
        /// </summary>
        public void OnAfterDeserialize() {
            if (_keys == null || _values == null || _keys.Length != _values.Length) return;
            _dict.Clear();
            var n = _keys.Length;
            for (int i = 0; i < n; ++i) {
                _dict[_keys[i]] = GetValue(_values, i);
            }
            _keys = null;
            _values = null;
        }

        /// <summary>
        /// Rebuilds both arrays in the dictionary's enumeration order on every save. An empty
        /// dictionary produces two empty arrays, which OnAfterDeserialize then turns back into an
        /// empty _dict.
        /// </summary>
        public void OnBeforeSerialize()
        {
            var n = _dict.Count;
            _keys = new TypeReference[n];
            _values = new TValue[n];

            int i = 0;
            foreach (var pair in _dict) {
                _keys[i] = pair.Key;
                SetValue(_values, i, pair.Value);
                ++i;
            }
        }

        public void Add(TypeReference key, TValue value) {
            _dict.Add(key, value);
        }

        public bool ContainsKey(TypeReference key) {
            return _dict.ContainsKey(key);
        }

        public bool Remove(TypeReference key) {
            return _dict.Remove(key);
        }

        public bool TryGetValue(TypeReference key, out TValue value) {
            return _dict.TryGetValue(key, out value);
        }

        public TValue this[TypeReference key] {
            get { return _dict[key]; }
            set { _dict[key] = value; }
        }

        public void Add(KeyValuePair<TypeReference, TValue> item) {
            _dict.Add(item.Key, item.Value);
        }

        public void Clear() {
            _dict.Clear();
        }

        public bool Contains(KeyValuePair<TypeReference, TValue> item) {
            // Values are compared with object.Equals, so two null values count as a match.
            return _dict.ContainsKey(item.Key) && Equals(_dict[item.Key], item.Value);
        }

        public void CopyTo(KeyValuePair<TypeReference, TValue>[] array, int arrayIndex)
        {
            ((IDictionary<TypeReference, TValue>) _dict).CopyTo(array, arrayIndex);
        }

        public int Count {
            get { return _dict.Count; }
        }

        public bool IsReadOnly {
            get { return false; }
        }

        public bool Remove(KeyValuePair<TypeReference, TValue> item) {
            // Dictionary has no public pair Contains, so this resolves to System.Linq's
            // Enumerable.Contains, a linear scan with the pair's default equality. The key is
            // removed only if both key and value match.
            return _dict.Contains(item) && _dict.Remove(item.Key);
        }

        public IEnumerator<KeyValuePair<TypeReference, TValue>> GetEnumerator() {
            return _dict.GetEnumerator();
        }

        /// <summary>
        /// These non-generic members go through Dictionary's IDictionary implementation, which
        /// rejects keys or values of the wrong type.
        /// </summary>
        public void Add(object key, object value) {
            ((IDictionary) _dict).Add(key, value);
        }

        public bool Contains(object key) {
            return ((IDictionary) _dict).Contains(key);
        }

        public void Remove(object key) {
            ((IDictionary) _dict).Remove(key);
        }

        public void CopyTo(Array array, int index) {
            ((IDictionary) _dict).CopyTo(array, index);
        }

        /// <summary>
        /// The .NET serialization hooks are passed straight to the inner Dictionary.
        /// </summary>
        public void OnDeserialization(object sender) {
            ((System.Runtime.Serialization.IDeserializationCallback) _dict).OnDeserialization(sender);
        }

        public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) {
            ((System.Runtime.Serialization.ISerializable) _dict).GetObjectData(info, context);
        }

        IEnumerator IEnumerable.GetEnumerator() {
            return _dict.GetEnumerator();
        }

        public bool IsFixedSize {
            get { return ((IDictionary) _dict).IsFixedSize; }
        }

        ICollection IDictionary.Keys {
            get { return ((IDictionary) _dict).Keys; }
        }

        ICollection IDictionary.Values {
            get { return ((IDictionary) _dict).Values; }
        }

        IDictionaryEnumerator IDictionary.GetEnumerator() {
            return ((IDictionary) _dict).GetEnumerator();
        }

        public bool IsSynchronized {
            get { return ((IDictionary) _dict).IsSynchronized; }
        }

        public object SyncRoot {
            get { return ((IDictionary) _dict).SyncRoot; }
        }

        public object this[object key] {
            get {
                return ((IDictionary) _dict)[key];
            }
            set {
                ((IDictionary) _dict)[key] = value;
            }
        }
    }

    /// <summary>
    /// Unity serializes the items field directly, so this list needs no serialization callbacks.
    /// </summary>
    [Serializable]
    public class TypeReferenceList : IList<TypeReference> {
        [SerializeField] private List<TypeReference> items = new List<TypeReference>();

 
        public TypeReference this[int index] {
            get {
                return items[index];
            }
            set {
                items[index] = value;
            }
        }
 
 
        public int Count {
            get {
                return items.Count;
            }
        }
 
        /// <summary>
        /// Reports the wrapped List's value, which is false.
        /// </summary>
        public bool IsReadOnly {
            get {
                return ((IList<TypeReference>)items).IsReadOnly;
            }
        }
 
        public void Add(TypeReference item) {
            items.Add(item);
       }
 
        public void Clear() {
            items.Clear();
        }
 
        public bool Contains(TypeReference item) {
            return items.Contains(item);
        }
 
        public void CopyTo(TypeReference[] array, int arrayIndex) {
            items.CopyTo(array, arrayIndex);
        }
 
        public IEnumerator<TypeReference> GetEnumerator() {
            return ((IList<TypeReference>)items).GetEnumerator();
        }
 
        public int IndexOf(TypeReference item) {
            return items.IndexOf(item);
        }
 
        public void Insert(int index, TypeReference item) {
            items.Insert(index, item);
        }
 
        public bool Remove(TypeReference item) {
            return items.Remove(item);
        }
 
        public void RemoveAt(int index) {
            items.RemoveAt(index);
        }
 
        IEnumerator IEnumerable.GetEnumerator() {
            return ((IList<TypeReference>)items).GetEnumerator();
        }
    }
}
