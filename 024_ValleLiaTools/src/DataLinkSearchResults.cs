using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace ValleLia.Tools
{
    /// <summary>
    /// Wraps a generic Dictionary(of String, UInt32CollectionDictionary)
    /// collection with method(s) and indexer(s) for adding to and
    /// inspecting the collection.
    /// </summary>
    public class DataLinkSearchResults
	{
        private Dictionary<string, UInt32CollectionDictionary> results;
        private Dictionary<string, UInt32Collection> elBoardIDs;

        // * Constructor *

        public DataLinkSearchResults()
		{
            results = new Dictionary<string, UInt32CollectionDictionary>();
            elBoardIDs = new Dictionary<string, UInt32Collection>();
		}

		/// <summary>
		/// Purely there for ease of code reading, but very unnecessary -
		/// as frustrating as it is not being able to create a default indexer!
		/// </summary>
        public UInt32CollectionDictionary get_Item(string value)
        {
            // A missing type name yields null rather than throwing, so callers must test the
            // result.
            if (results.ContainsKey(value))
                return results[value];
            else
                return null;
        }

        public void set_Item(string typeName, UInt32CollectionDictionary value)
        {
            results[typeName] = value;
        }

        /// <summary>
        /// The results map by type name (what get_Item/set_Item hold); a missing type name yields null.
        /// </summary>
        [IndexerName("Results")]
		public UInt32CollectionDictionary this[string typeName]
        {
            get
            {
                return get_Item(typeName);
            }
            set
            {
                set_Item(typeName, value);
            }
        }

        /// <summary>
        /// The board-ID map (the named indexer ElBoardIDs); it never touches the results map.
        /// </summary>
        public UInt32Collection get_ElBoardIDs(string typeName)
        {
            if (elBoardIDs.ContainsKey(typeName))
                return elBoardIDs[typeName];
            else 
                return null;
        }

        public void set_ElBoardIDs(string typeName, UInt32Collection value)
        {
            elBoardIDs[typeName] = value;
        }

		/// <summary>
		/// Contains checks only the results map, so a type name holding only board IDs reports
		/// false.
		/// </summary>
		public bool Contains(string typeName)
		{
			return results.ContainsKey(typeName);
		}

		/// <summary>
		/// Remove clears only the results entry; any board IDs stored for the same type name stay
		/// in place.
		/// </summary>
		public void Remove(string typeName)
		{
			if(results.ContainsKey(typeName))
				results.Remove(typeName);
		}
    }
}
