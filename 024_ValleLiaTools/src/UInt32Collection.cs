/*
 * Provides typed collection helpers built on the framework's generic collections: keyed sets where
 * each item is its own key, dictionaries mapping a key to a set of IDs, counters, nested multi-key
 * membership sets, a two-way UInt32 map and simple pair lists. The keyed sets throw on a duplicate
 * Add, so their AddRange methods check Contains first and quietly skip repeats.
 * UInt32CollectionDictionary and UInt32Map use UInt32Collection as their per-key value sets.
 * UInt32Collection2Keys through UInt32Collection4Keys nest one level per key, and each level
 * creates its child on first Add.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace ValleLia.Tools
{
    [Serializable]
    public class UInt32Collection : KeyedCollection<UInt32, UInt32>
    {
        public UInt32Collection() : base() { }

        /// <summary>
        /// Each value is its own key, so the collection acts as an ordered set, and Add throws
        /// ArgumentException for a value already present.
        /// </summary>
        protected override UInt32 GetKeyForItem(UInt32 item)
        {
            return item;
        }

        /// <summary>
        /// The source items are already unique, so the plain Add calls cannot throw here.
        /// </summary>
        public UInt32Collection Clone()
        {
            UInt32Collection Result = new UInt32Collection();
            foreach( UInt32 item in this)
                 Result.Add( item);
            return Result;
        }

        /// <summary>
        /// True if the two collections share at least one value; an empty argument gives false.
        /// </summary>
        public bool ContainsOne( UInt32Collection items)
        {
            foreach (UInt32 item in items)
                if( Contains( item))
                    return true;
            return false;
        }

        /// <summary>
        /// Tests whether items is a subset of this collection; an empty argument gives true.
        /// </summary>
        public bool ContainsAll( UInt32Collection items)
        {
            foreach (UInt32 item in items)
                if( !Contains( item))
                    return false;
            return true;
        }

   	    /// <summary>
   	    /// Performs the same subset test as ContainsAll.
   	    /// </summary>
   	    public bool ContainsRange( UInt32Collection items)
	    {
            return ContainsAll( items);
	    }

	    /// <summary>
	    /// Unlike the inherited Add, this skips repeats in the input and values already held
	    /// instead of throwing.
	    /// </summary>
	    public void AddRange( IEnumerable<UInt32> items)
	    {
		    foreach (UInt32 item in items)
		    {
			    if (!Contains( item))
				    Add( item);
		    }
	    }

	    public void AddRange( UInt32[] items)
	    {
		    for (int i = 0; i < items.Length; i++)
		    {
                UInt32 item = items[i];
			    if (!Contains( item))
				    Add( item);
		    }
	    }

	    public void AddRange( UInt32Collection items)
	    {
		    foreach (UInt32 item in items)
		    {
			    if (!Contains( item))
				    Add( item);
		    }
	    }

	    /// <summary>
	    /// Values that are not present are ignored, because Remove then just returns false.
	    /// </summary>
	    public void RemoveRange( UInt32[] items)
	    {
		    for (int i = 0; i < items.Length; i++)
			    Remove( items[i]);
	    }

	    public void RemoveRange( UInt32Collection items)
	    {
		    foreach (UInt32 item in items)
			    Remove( item);
	    }

	    /// <summary>
	    /// A null collection counts as equal to an empty one, so (null, empty) is true. Otherwise,
	    /// equal counts plus every item of obj1 being found in obj2 means the same set, in any
	    /// order, because neither collection can hold duplicates.
	    /// </summary>
	    public static bool Equals( UInt32Collection obj1, UInt32Collection obj2)
	    {
		    if (obj1 == null)
		    {
			    if (obj2 == null)
			        return true;
		        return obj2.Count == 0;
		    }

		    if (obj2 == null)
		        return obj1.Count == 0;
	        if (obj1.Count != obj2.Count)
	            return false;
	        foreach (UInt32 id in obj1)
	            if( !obj2.Contains( id))
	                return false;
	        return true;
	    }

	    /// <summary>
	    /// A null argument equals this collection only when this collection is empty.
	    /// </summary>
	    public bool Equals( UInt32Collection items)
	    {
            return UInt32Collection.Equals( this, items);
	    }

        //Converts a collection to an array
        public UInt32[] ToArray()
        {
            // Copies the items in insertion order from the inner list.
            UInt32[] arr = new UInt32[ this.Count];
            int i = 0;
            foreach (UInt32 item in this.Items)
                arr[i++] = item;
            return arr;
        }
    }

    [Serializable]
    public class UInt32CollectionDictionary : Dictionary<UInt32, UInt32Collection>
     {
         /// <summary>
         /// Lets the base Dictionary restore its contents during ISerializable deserialization.
         /// </summary>
         protected UInt32CollectionDictionary( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context){}
        public UInt32CollectionDictionary() : base(){}

        /// <summary>キーごとのIDの集まりも複製する</summary>
        public UInt32CollectionDictionary Clone()
        {
            // A null value becomes an empty set in the clone.
            UInt32CollectionDictionary clone = new UInt32CollectionDictionary();
            foreach (KeyValuePair<UInt32, UInt32Collection> pair in this)
            {
                UInt32Collection ids = new UInt32Collection();
                if (pair.Value != null) foreach (UInt32 id in pair.Value) ids.Add(id);
                clone[pair.Key] = ids;
            }
            return clone;
        }

        /// <summary>
        /// Gives the total number of IDs over all keys, recomputed on each read.
        /// </summary>
        public int FullCount
        {
            get
            {
                int result = 0;
                foreach (UInt32Collection n in this.Values)
                    result += n.Count;
                return result;
            }
        }

	    /// <summary>
	    /// Returns false for an absent id1 instead of letting the indexer throw.
	    /// </summary>
	    public bool Contains( UInt32 id1, UInt32 id2)
        {
	        if (!ContainsKey( id1))
		        return false;
            bool result = this[id1].Contains( id2);
            GC.KeepAlive( this);
	        return result;
        }

	    /// <summary>
	    /// Creates the set for a new id1, and leaves an existing pair as it is rather than
	    /// throwing. this.Add(id1, items2) binds to the base Dictionary.Add because items2 is a
	    /// collection.
	    /// </summary>
	    public void Add( UInt32 id1, UInt32 id2)
	    {
		    if ( !this.ContainsKey( id1))
		    {
			    UInt32Collection items2 = new UInt32Collection();
			    items2.Add( id2);
			    this.Add( id1, items2);
		    }
		    else
		    {
                if (!this[id1].Contains(id2))
				    this[id1].Add( id2);
		    }
        }

	    /// <summary>
	    /// A new key gets a copy of ids2, so later changes to the caller's collection do not reach
	    /// this dictionary. An existing key merges the IDs and skips repeats. An empty ids2 for a
	    /// new key stores an empty set.
	    /// </summary>
	    public void AddRange( UInt32 id1, UInt32Collection ids2)
	    {
		    if( !ContainsKey( id1))
			    Add( id1, ids2.Clone());
		    else
			    this[id1].AddRange( ids2);
	    }

	    /// <summary>他の辞書の (キー, ID) をすべて加える</summary>
	    public void AddRange( UInt32CollectionDictionary items)
	    {
		    foreach (KeyValuePair<UInt32, UInt32Collection> pair in items)
			    AddRange( pair.Key, pair.Value);
	    }

	    /// <summary>他の辞書の (キー, ID) をすべて除く</summary>
	    public void RemoveRange( UInt32CollectionDictionary items)
	    {
		    // Removes pair by pair, so any key emptied this way is dropped by Remove.
		    foreach (KeyValuePair<UInt32, UInt32Collection> pair in items)
			    foreach (UInt32 id2 in pair.Value)
				    Remove( pair.Key, id2);
	    }

	    /// <summary>
	    /// Drops id1 once its last ID is removed, so removal never leaves a key mapped to an empty
	    /// set. A missing key or ID is ignored.
	    /// </summary>
	    public void Remove( UInt32 id1, UInt32 id2)
	    {
		    if (ContainsKey( id1))
		    {
			    this[id1].Remove( id2);
			    if (this[id1].Count == 0)
				    Remove( id1);
		    }
	    }

	    /// <summary>
	    /// Applies the same emptied-key cleanup as Remove(id1, id2), after removing a whole set of
	    /// IDs.
	    /// </summary>
	    public void RemoveRange( UInt32 id1, UInt32Collection ids2)
	    {
		    if (ContainsKey( id1))
		    {
			    this[id1].RemoveRange( ids2);
			    if (this[id1].Count == 0)
				    Remove( id1);
		    }
	    }

	    /// <summary>
	    /// This class declares no two-argument Equals, so the call binds to object.Equals(object,
	    /// object). That falls back to the default instance Equals, which Dictionary does not
	    /// override.
	    /// </summary>
	    public bool Equals( UInt32CollectionDictionary items)
	    {
            return UInt32CollectionDictionary.Equals( this, items);
        }


        /// <summary>
        /// Walks every set on each call to build the sum.
        /// </summary>
        public Int32 TotalCount()
        {
            int result = 0;
            foreach (UInt32Collection item in this.Values)
                result += item.Count;
            return result;
        }


	}

    /// <summary>
    /// Follows the same keyed-set pattern as UInt32Collection for Int32, with only Clone and a
    /// subset test.
    /// </summary>
    [Serializable]
    public class Int32Collection : KeyedCollection<Int32, Int32>
    {
        public Int32Collection() : base() { }

        protected override Int32 GetKeyForItem(Int32 item)
        {
            return item;
        }

        public Int32Collection Clone()
        {
            Int32Collection result = new Int32Collection();
            foreach (Int32 item in this)
                result.Add(item);
            return result;
        }

        public bool ContainsRange(Int32Collection items)
        {
            foreach (Int32 item in items)
            {
                if (!Contains(item))
                    return false;
            }
            return true;
        }
    }

    [Serializable]
    public class Int16Collection : KeyedCollection<Int16, Int16>
    {
        public Int16Collection() : base() { }

        protected override Int16 GetKeyForItem(Int16 item)
        {
            return item;
        }

        public Int16Collection Clone()
        {
            Int16Collection result = new Int16Collection();
            foreach (Int16 item in this)
                result.Add(item);
            return result;
        }


        public bool ContainsRange(Int16Collection items)
        {
            foreach (Int16 item in items)
            {
                if (!Contains(item))
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Keys use default double equality, so 0.1 + 0.2 and 0.3 count as different items.
    /// </summary>
    [Serializable]
    public class DoubleCollection : KeyedCollection<double, double>
    {
        public DoubleCollection() : base() { }

        protected override double GetKeyForItem(double item)
        {
            return item;
        }

        public DoubleCollection Clone()
        {
            DoubleCollection result = new DoubleCollection();
            foreach (double item in this)
                result.Add(item);
            return result;
        }

        public bool ContainsRange(DoubleCollection items)
        {
            foreach (double item in items)
            {
                if (!Contains(item))
                    return false;
            }
            return true;
        }
    }

    [Serializable]
    public class FloatCollection : KeyedCollection<float, float>
    {
        public FloatCollection() : base() { }

        protected override float GetKeyForItem(float item)
        {
            return item;
        }

        public FloatCollection Clone()
        {
            FloatCollection result = new FloatCollection();
            foreach (float item in this)
                result.Add(item);
            return result;
        }

        public bool ContainsRange(FloatCollection items)
        {
            foreach (float item in items)
            {
                if (!Contains(item))
                    return false;
            }
            return true;
        }
    }

    [Serializable]
    public class StringCollection : KeyedCollection<string, string>
    {
        public StringCollection() : base() { }

        /// <summary>
        /// Keys use the default case-sensitive string comparer, so "A" and "a" are different items.
        /// </summary>
        protected override string GetKeyForItem(string item)
        {
            return item;
        }

        /// <summary>
        /// Replaces the contents with those of source, keeping source's order.
        /// </summary>
        public void Copy(StringCollection source)
        {   
            this.Clear();
            foreach (string item in source)
                this.Add(item);
        }

        public StringCollection Clone()
        {
            StringCollection result = new StringCollection();
            foreach (string item in this)
                result.Add(item);
            return result;
        }

        /// <summary>
        /// Null and empty are treated alike, as in UInt32Collection.Equals.
        /// </summary>
        public static bool IsEqual(StringCollection sc1, StringCollection sc2)
        {
            if (sc1 == null)
                return (sc2 == null || sc2.Count == 0);

            if (sc2 == null)
                return (sc1.Count == 0);
                       
            return sc1.IsEqual(sc2);
        }

        /// <summary>
        /// Requires the same count and every item of the argument to be found here. Because items
        /// are unique, this is set equality in any order.
        /// </summary>
        public bool IsEqual(StringCollection stringCollection)
        {
            if (stringCollection.Count != Count)
                return false;
            foreach (string name in stringCollection)
            {
                if (!this.Contains(name))
                    return false;
            }
            return true;
        }

        public bool ContainsRange(StringCollection items)
        {
            foreach (string item in items)
            {
                if (!Contains(item))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// True if value equals an item or begins with one. For items {"abc"}, "abcdef" matches but
        /// "ab" does not. StartsWith here uses the current culture.
        /// </summary>
        public bool ContainsStartWith( string value)
        {
            if (this.Contains( value))
                return true;
            foreach (string item in this)
            {
                if( value.StartsWith( item))
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The framework's non-keyed StringCollection may hold repeats; each repeated string is
        /// added only once.
        /// </summary>
        public void AddRange( System.Collections.Specialized.StringCollection items)
        {
            foreach( string item in items)
            {
                if(! Contains( item))
                    this.Add( item);
            }
        }

        public void AddRange( IEnumerable<string> items)
        {
            foreach (string item in items)
            {
                if (!Contains(item))
                    this.Add(item);
            }
        }

        public void AddRange(string[] arr)
        {
            for (int i = 0; i < arr.Length; i++)
            {
                string item = arr[i];
                if (!Contains(item))
                    this.Add(item);
            }
        }

        public void AddRange( StringCollection items)
        {
            foreach (string item in items)
            {
                if( !Contains( item))
                    this.Add( item);
            }
        }

        /// <summary>
        /// Absent strings are skipped, because Remove returns false for them.
        /// </summary>
        public void RemoveRange( IEnumerable<string> items)
        {
            foreach (string item in items)
            {
                this.Remove( item);
            }
        }

        //Converts a collection to an array
        public string[] ToArray()
        {
            string[] arr = new string[ this.Count];
            int i = 0;
            foreach( string item in this.Items)
                arr[i++] = item;
            return arr;
        }

        /// The strings are copied: a change to the copy does not reach the original.
        public static implicit operator System.Collections.Specialized.StringCollection( StringCollection items)
        {
            // A null source converts to null rather than to an empty collection.
            if (items == null)
                return null;
            System.Collections.Specialized.StringCollection result = new System.Collections.Specialized.StringCollection();
            result.AddRange( items.ToArray());
            return result;
        }

        /// The strings are copied, a repeated one once.
        public static implicit operator StringCollection( System.Collections.Specialized.StringCollection items)
        {
            if (items == null)
                return null;
            StringCollection result = new StringCollection();
            result.AddRange( items);
            return result;
        }
    }

    [Serializable]
    public class LowerStringCollection
    {
        /// <summary>
        /// Every stored string is lowercased with the invariant culture, which makes lookups
        /// case-insensitive.
        /// </summary>
        private StringCollection collection;

        public LowerStringCollection()
        {
            collection = new StringCollection();
        }

        public Boolean Contains( string str)
        {
            bool result = collection.Contains( str.ToLowerInvariant());
            GC.KeepAlive( this);
            return result;
        }

        /// <summary>
        /// Strings that differ only in case share a key: after Add("Abc"), Contains("ABC") is true
        /// and Add("abc") throws from the inner collection.
        /// </summary>
        public void Add( string str)
        {
            collection.Add( str.ToLowerInvariant());
            GC.KeepAlive( this);
        }
    }

    [Serializable]
    public class Int16Dictionary : Dictionary<Int16, Int16>
    {
        //Default constructor
	public Int16Dictionary() : base(){}
    }

    [Serializable]
    public class UInt32Dictionary : Dictionary<UInt32, UInt32>
    {
        //Default constructor
	public UInt32Dictionary() : base(){}
        /// <summary>
        /// Passes the deserialization arguments through to the base Dictionary.
        /// </summary>
        protected UInt32Dictionary( System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context){}
    }


    [Serializable]
    public class UInt32Map
    {
        /// <summary>
        /// The two dictionaries must change together: keyToValue holds one value per key, and
        /// valueToKey holds the set of keys that share each value.
        /// </summary>
        private UInt32Dictionary keyToValue;
        private UInt32CollectionDictionary valueToKey;

        public UInt32Map()
	    {
		    keyToValue = new UInt32Dictionary();
		    valueToKey = new UInt32CollectionDictionary();
        }

	    public int Count
	    {
		    get
		    {
	            int result = keyToValue.Count;
	            GC.KeepAlive( this);
	    	    return result;
            }
	    }

	    public UInt32 this[ UInt32 key]
	    {get
	        {
                // Throws KeyNotFoundException for an unknown key, as the Dictionary indexer does.
                UInt32 result = keyToValue[key];
                GC.KeepAlive( this);
	    	    return result;
            }
        }


	    public System.Collections.IEnumerable GetKeys( UInt32 value)
	    {
            // Throws KeyNotFoundException for a value that was never added; check ContainsValue
            // first.
            UInt32Collection result = valueToKey[ value];
            GC.KeepAlive( this);
    	    return result;
        }

	    public System.Collections.IEnumerable Keys
	    {get
	        {
                // Returns the live key view of keyToValue, which reflects later Adds.
                Dictionary<UInt32, UInt32>.KeyCollection result = keyToValue.Keys;
                GC.KeepAlive( this);
                return result;
	        }
        }

	    public void Add( UInt32 key, UInt32 value)
	    {
		    // keyToValue.Add runs first, so a duplicate key throws before valueToKey changes, and
		    // the two dictionaries stay in step.
		    keyToValue.Add( key, value);
            valueToKey.Add( value, key);
            GC.KeepAlive( this);
	    }

	    public bool ContainsKey( UInt32 key)
	    {
            bool result = keyToValue.ContainsKey( key);
            GC.KeepAlive( this);
	        return result;
        }

	    /// <summary>
	    /// Looks in valueToKey, so this is a single hash lookup rather than a scan of the values.
	    /// </summary>
	    public bool ContainsValue( UInt32 value)
	    {
            bool result = valueToKey.ContainsKey( value);
            GC.KeepAlive( this);
            return result;
	    }

    }

    [Serializable]
    public class UInt32Counter : Dictionary<UInt32, int>
    {
        //Default constructor
	public UInt32Counter() : base(){}

	/// <summary>
	/// A missing key starts from 0, so the first call stores 1.
	/// </summary>
	public void Increment( UInt32 key) 
	{
	    int value;
        if( this.TryGetValue( key, out value))
		    this[key] = value + 1;
	    else
		    this[key] = 1;
	}

	/// <summary>
	/// A missing key becomes -1, so counts can go negative.
	/// </summary>
	public void Decrement( UInt32 key)
	{
	    int value;
        if( this.TryGetValue( key, out value))
		    this[key] = value - 1;
	    else
		    this[key] = -1;
	}

	/// <summary>
	/// An absent key reads as 0 and is not added.
	/// </summary>
	public int GetCount( UInt32 key)
	{
	    int result;
        if( !this.TryGetValue( key, out result))
		    result = 0;
        return result;
	}
    }

    /// <summary>
    /// Counts string occurrences with the default case-sensitive comparer.
    /// </summary>
    [Serializable]
    public class StringCounter : Dictionary<String, int>
    {
        //Default constructor
        public StringCounter() : base() { }

        /// <summary>
        /// A string repeated in strs is counted once per occurrence.
        /// </summary>
        public void Increment( System.Collections.Specialized.StringCollection strs)
        {
            foreach( string str in strs)
                Increment( str);
        }


	    public void Increment( string str) 
	    {
	        int value;
            if( this.TryGetValue( str, out value))
		        this[str] = value + 1;
	        else
		        this[str] = 1;
	    }

	    public int GetCount( string str)
	    {
	        int result;
            if( !this.TryGetValue( str, out result))
		        result = 0;
            return result;
	    }
    }
    
    // NameToIdConverter: : Dictionary<String, UInt32>

    // Храним соответствие между строковым именем объекта и его целочисленным идентификатором 
    [Serializable]
    public class NameToIdConverter : Dictionary<String, UInt32>
    {
        public NameToIdConverter(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        public NameToIdConverter(): base() { }

    }

 
    // NameToIdConverterDictionary: : Dictionary<uint, NameToIdConverter>

    // Храним соответствия между строковыми именами объектов и их целочисленными идентификаторами
    // в пределах одного "контейнера", поэтому структура данных Dictionary< uint, Dictionary<...
    [Serializable]
    public class NameToIdConverterDictionary : Dictionary<uint, NameToIdConverter>
    {
        public NameToIdConverterDictionary(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

        public NameToIdConverterDictionary() : base() { }
    }


    //Dictionary with 2 keys
    public class UInt32Collection2Keys
    {
        /// <summary>
        /// Maps key1 to the set of key2 values seen with it. Sets are created on first Add, and
        /// this class has no way to remove them.
        /// </summary>
        private Dictionary<UInt32, UInt32Collection> itemIDs;

        public UInt32Collection2Keys()
        {
            itemIDs = new Dictionary<uint, UInt32Collection>();
        }

        public Boolean Contains(UInt32 key1, UInt32 key2)
        {
            if (!itemIDs.ContainsKey(key1))
            {
                GC.KeepAlive(this);
                return false;
            }
            bool result = itemIDs[key1].Contains(key2);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Checking Contains before Add keeps a repeated pair from throwing in the keyed
        /// collection.
        /// </summary>
        public void Add(UInt32 key1, UInt32 key2)
        {
            UInt32Collection IDs;
            if (!itemIDs.ContainsKey(key1))
            {
                IDs = new UInt32Collection();
                itemIDs.Add(key1, IDs);
            }
            else
                IDs = itemIDs[key1];
            if (!IDs.Contains(key2))
                IDs.Add(key2);
            GC.KeepAlive(this);
        }
    }

    //Dictionary with 3 keys
    public class UInt32Collection3Keys
    {
        /// <summary>
        /// Each level nests the next: key1 selects a two-key set that holds (key2, key3).
        /// </summary>
        private Dictionary<UInt32, UInt32Collection2Keys> itemIDs;

        public UInt32Collection3Keys()
        {
            itemIDs = new Dictionary<uint, UInt32Collection2Keys>();
        }

        /// <summary>
        /// Returns false at the first missing level instead of throwing.
        /// </summary>
        public bool Contains(UInt32 key1, UInt32 key2, UInt32 key3)
        {
            if (!itemIDs.ContainsKey(key1))
            {
                GC.KeepAlive(this);
                return false;
            }
            bool result = itemIDs[key1].Contains(key2, key3);
            GC.KeepAlive(this);
            return result;
        }

        public void Add(UInt32 key1, UInt32 key2, UInt32 key3)
        {
            UInt32Collection2Keys IDs;
            if (!itemIDs.ContainsKey(key1))
            {
                IDs = new UInt32Collection2Keys();
                itemIDs.Add(key1, IDs);
            }
            else
                IDs = itemIDs[key1];
            if (!IDs.Contains(key2, key3))
                IDs.Add(key2, key3);
            GC.KeepAlive(this);
        }
    }

    //Dictionary with 4 keys
    public class UInt32Collection4Keys
    {
        private Dictionary<UInt32, UInt32Collection3Keys> itemIDs;

        public UInt32Collection4Keys()
        {
            itemIDs = new Dictionary<uint, UInt32Collection3Keys>();
        }

        /// <summary>
        /// Walks one level per key, and each level returns false when its key is absent.
        /// </summary>
        public bool Contains(UInt32 key1, UInt32 key2, UInt32 key3, UInt32 key4)
        {
            if (!itemIDs.ContainsKey(key1))
            {
                GC.KeepAlive(this);
                return false;
            }
            bool result = itemIDs[key1].Contains(key2, key3, key4);
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Treats the four keys as two pairs whose order does not matter: after Add(1, 2, 3, 4),
        /// ContainsPair(3, 4, 1, 2) is also true.
        /// </summary>
        public bool ContainsPair(UInt32 key1, UInt32 key2, UInt32 key3, UInt32 key4)
        {
            bool result = Contains( key1, key2, key3, key4) || Contains( key3, key4, key1, key2);
            return result;
        }

        /// <summary>
        /// Creates any missing level before passing the remaining keys to the next level's Add.
        /// </summary>
        public void Add(UInt32 key1, UInt32 key2, UInt32 key3, UInt32 key4)
        {
            UInt32Collection3Keys IDs;
            if (!itemIDs.ContainsKey(key1))
            {
                IDs = new UInt32Collection3Keys();
                itemIDs.Add(key1, IDs);
            }
            else
                IDs = itemIDs[key1];
            if (!IDs.Contains(key2, key3, key4))
                IDs.Add(key2, key3, key4);
            GC.KeepAlive(this);
        }
    }


    //List
    public class UInt32PairList
    {
        /// <summary>
        /// A mutable key/value holder; changes to an Item are seen through List, because the list
        /// stores references.
        /// </summary>
        public class Item
        {
            public UInt32 Key;
            public UInt32 Value;
        }

        private List<Item> items;

        public UInt32PairList()
        {
            items = new List<Item>();
        }

        /// <summary>
        /// Returns the live inner list, so callers can change its contents directly.
        /// </summary>
        public List<Item> List
        {
            get
            {
                return items;
            }
        }

        /// <summary>
        /// Appends pairs in order with no check for repeated keys.
        /// </summary>
        public void Add( uint key, uint value)
        {
            Item item = new Item();
            item.Key = key;
            item.Value = value;
            items.Add( item);
            GC.KeepAlive( this);
        }
    }


    //List
    public class StringPairList
    {
        public class Item
        {
            public String Key;
            public String Value;
        }

        private List<Item> items;

        public StringPairList()
        {
            items = new List<Item>();
        }

        /// <summary>
        /// Returns the live inner list, as in UInt32PairList.
        /// </summary>
        public List<Item> List
        {
            get
            {
                return items;
            }
        }

        /// <summary>
        /// Stores key and value exactly as given, including null.
        /// </summary>
        public void Add( String key, String value)
        {
            Item item = new Item();
            item.Key = key;
            item.Value = value;
            items.Add( item);
            GC.KeepAlive( this);
        }

        public void Clear()
        {
            items.Clear();
            GC.KeepAlive( this);
        }
    }

}
