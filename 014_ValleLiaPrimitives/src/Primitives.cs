/*
 * Stores primitives by string key in a private dictionary and offers counting, lookup, add and
 * remove, moving every item, cloning, and conversion to a list. Looking up a missing key returns
 * null instead of throwing, and adding an existing key replaces its value. The GC.KeepAlive calls
 * only keep the instance reachable up to that point and change no result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;


using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Shading;

namespace ValleLia.Primitives
{
	[Serializable()]
	public class Primitives : System.Object
	{
		// items
		Dictionary<string, Primitive> dictionary;

		// constructor
		public Primitives()
		{
			dictionary = new System.Collections.Generic.Dictionary<string, Primitive>();
		}

		// properties
		public int Count
		{
			get
			{
				int count = dictionary.Count;
				GC.KeepAlive(this);
				return count;
			}

		}
		
		/// <summary>
		/// Returns the dictionary's live view, so later adds and removes show up in it; changing
		/// the dictionary while enumerating the view throws.
		/// </summary>
		public System.Collections.Generic.Dictionary<string,Primitive>.ValueCollection Values
		{
			get
			{
				System.Collections.Generic.Dictionary<string,Primitive>.ValueCollection valueCollection = dictionary.Values;
				GC.KeepAlive(this);
				return valueCollection;
			}
            
        }

		public System.Collections.Generic.Dictionary<string,Primitive>.KeyCollection Keys
		{
			get
			{
				System.Collections.Generic.Dictionary<string,Primitive>.KeyCollection keyCollection = dictionary.Keys;
				GC.KeepAlive(this);
				return keyCollection;
			}
            
        }
        
		public Primitive this[string key]
		{
			get
			{
				Primitive value;
				bool contains = dictionary.TryGetValue(key, out value);
				if (contains)
				{
					GC.KeepAlive(this);
					return value;
				}
				return null;
			}
			set
			{
				dictionary[key] = value;
				GC.KeepAlive(this);
			}
		}
        
        // methods
		public void Add(string key, Primitive prim)
		{
			dictionary[key] = prim;
			GC.KeepAlive(this);
		}

		public void Remove(string key)
		{
			dictionary.Remove(key);
			GC.KeepAlive(this);
		}

		public bool Contains(string key)
		{
			bool contains = dictionary.ContainsKey(key);
			GC.KeepAlive(this);
			return contains;
		}

		public void Clear()
		{
			dictionary.Clear();
			GC.KeepAlive(this);
		}
        
		public void Move(ValleLia.Math.Point moveVector)
		{
			Dictionary<string, Primitive>.ValueCollection items = dictionary.Values;
			GC.KeepAlive(this);

			foreach (Primitive prim in items)
			{
				prim.Move(moveVector);
			}
			GC.KeepAlive(this);
		}

		public Primitives Clone()
		{
            Primitive prim;
			Primitives primitives = new Primitives();

			// The copy has the same keys; null values stay null, and every other value is replaced
			// by its own Clone result.
			foreach (KeyValuePair<string, Primitive> kv in dictionary)
			{
				if (kv.Value != null)
					prim = kv.Value.Clone();
				else
					prim = kv.Value;

				primitives.dictionary[kv.Key] = prim;
				GC.KeepAlive(primitives);
			}
			GC.KeepAlive(this);
			return primitives;

		}

		public PrimitiveList CreatePrimitiveList()
		{
            Primitive prim;
			PrimitiveList primitiveList = new PrimitiveList();

			// Items come out in the dictionary's enumeration order, and each list element is the
			// item's Clone result rather than the stored object.
			foreach (Primitive item in dictionary.Values)
			{
				prim = item.Clone();
				primitiveList.Add(prim);
			}
			GC.KeepAlive(this);
			return primitiveList;
		}

    }
}
