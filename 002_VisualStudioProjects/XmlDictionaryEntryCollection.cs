/*
 * Lets XmlSerializer read and write a dictionary by showing it as a collection of
 * XmlDictionaryEntry items, each carrying the key in Reference and the value in Value_Description.
 * The wrapped dictionary is held by reference, so Add, Remove and Clear change it directly.
 * Entries are built fresh from the dictionary whenever the collection is enumerated or copied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Business_Layer_ZENMETRO
{
    public class XmlDictionaryEntryCollection<TKey,TValue> : ICollection<XmlDictionaryEntry<TKey,TValue>>
    {
        [XmlIgnore]
        public IDictionary<TKey, TValue> Dictionary { get; private set; }

        public XmlDictionaryEntryCollection()
        {
            Dictionary = new Dictionary<TKey, TValue>();
        }

        public XmlDictionaryEntryCollection(IDictionary<TKey, TValue> dictionary)
        {
            if (dictionary == null)
                throw new ArgumentNullException("dictionary");
            Dictionary = dictionary;
        }

        /// <summary>
        /// Dictionary.Add throws ArgumentException on a repeated Reference, so a serialized list
        /// with a duplicate key fails to load.
        /// </summary>
        public void Add(XmlDictionaryEntry<TKey,TValue> item)
        {
            Dictionary.Add(item.Reference, item.Value_Description);
        }

        public void Clear()
        {
            Dictionary.Clear();
        }

        /// <summary>
        /// Matches by key only; an entry with the same Reference but a different value still counts
        /// as contained.
        /// </summary>
        public bool Contains(XmlDictionaryEntry<TKey, TValue> item)
        {
            return Dictionary.ContainsKey(item.Reference);
        }

        /// <summary>
        /// Throws once the array runs out, but slots already written stay filled: with 3 keys, a
        /// 5-slot array and arrayIndex 3, slots 3 and 4 are written before the exception.
        /// </summary>
        public void CopyTo(XmlDictionaryEntry<TKey, TValue>[] array, int arrayIndex)
        {
            int currentIndex = arrayIndex;
            foreach (var key in Dictionary.Keys)
            {
                if (currentIndex >= array.Length)
                    throw new ArgumentException("The number of elements in the source collection is greater than the available space from arrayIndex to the end of the destination array.");
                var item = new XmlDictionaryEntry<TKey, TValue> { Reference = key, Value_Description = Dictionary[key] };
                array[currentIndex++] = item;
            }
        } 

        public int Count
        {
            get { return Dictionary.Count; }
        }

        public bool IsReadOnly
        {
            get { return Dictionary.IsReadOnly; }
        }

        public bool Remove(XmlDictionaryEntry<TKey, TValue> item)
        {
            return Dictionary.Remove(item.Reference);
        }

        /// <summary>
        /// Each step builds a new entry, so changing a yielded entry leaves the dictionary as it
        /// was.
        /// </summary>
        public IEnumerator<XmlDictionaryEntry<TKey, TValue>> GetEnumerator()
        {
            foreach (var key in Dictionary.Keys)
            {
                var item = new XmlDictionaryEntry<TKey, TValue> { Reference = key, Value_Description = Dictionary[key] };
                yield return item;
            }
        }

        #region IEnumerable Members
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
        #endregion

        // self returns equavelent to arg dictionaty, or null it argument is null
        public static XmlDictionaryEntryCollection<TKey, TValue> GetEntries(Dictionary<TKey, TValue> dictionary)
        {
            if (dictionary == null) return null;
            return new XmlDictionaryEntryCollection<TKey, TValue>(dictionary);
        }
    }
}
