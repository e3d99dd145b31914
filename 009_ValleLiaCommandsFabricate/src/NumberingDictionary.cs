/*
 * Groups NumberingBlock objects into lists keyed by NumberingKey, so one key can hold several
 * blocks in the order they were added. AddBlock creates a key's list on first use and then appends
 * to it. Lookups return either the whole list or only its first block. GetFilteredDictionary
 * builds a copy limited to a set of keys, and that copy shares the same list objects, so a block
 * appended through either instance shows in both.
 */
using ValleLia.Entities.Facility;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ValleLia.Commands.Fabricate
{
    public class NumberingDictionary
    {
        private Dictionary<NumberingKey, List<NumberingBlock>> dictionary;
        public NumberingDictionary()
        {
            dictionary = new Dictionary<NumberingKey, List<NumberingBlock>>();
        }
        public Dictionary<NumberingKey, List<NumberingBlock>>.KeyCollection Keys { get => this.dictionary.Keys; }
        public Dictionary<NumberingKey, List<NumberingBlock>>.ValueCollection Values { get => this.dictionary.Values; }
        /// <summary>
        /// Builds a new list on every read and sorts it with the default comparer, so NumberingKey
        /// must be comparable or Sort throws InvalidOperationException.
        /// </summary>
        public IList<NumberingKey> SortedKeys 
        { 
            get
            {
                List<NumberingKey> list = new List<NumberingKey>();
                foreach(NumberingKey key in dictionary.Keys)
                {
                    list.Add(key);
                }
                list.Sort();
                return list;
            }
        }
        /// <summary>
        /// For an unknown key this returns a new empty list, and blocks added to that list are
        /// never stored in the dictionary.
        /// </summary>
        public List<NumberingBlock> get_BlockList(NumberingKey key)
        {
            List<NumberingBlock> list = null;
            bool result = dictionary.TryGetValue(key, out list);
            if(result == false)
            {
                return new List<NumberingBlock>();
            }   
            return list;
        }
        /// <summary>
        /// IndexerName only changes the indexer's name as seen from other .NET languages. The
        /// indexer returns null when the key is missing or its list is empty.
        /// </summary>
        [IndexerName("Block")]
        public NumberingBlock this[NumberingKey key]
        {
            get
            {
                NumberingBlock result = null;
                if(TryGetBlock(key, ref result) == false )
                {
                    return null;
                }
                return result;
            }
        }
        public bool IsEmpty
        {
            get   
            {
                return (dictionary.Count == 0);
            }
        }
        public bool TryGetBlockList(NumberingKey key, ref List<NumberingBlock> blockList)
        {
            return dictionary.TryGetValue(key, out blockList);
        }
        /// <summary>
        /// Gives the first block added under the key. When false is returned, the caller's block is
        /// left as it was.
        /// </summary>
        public bool TryGetBlock(NumberingKey key, ref NumberingBlock block)
        {
            List<NumberingBlock> blockList = null;
            bool result = dictionary.TryGetValue(key, out blockList);
            if(result == false)
            {
                return false;
            }
            if(blockList.Count == 0)
            {
                return false;
            }
            block = blockList[0];
            return true;
        }
        public bool ContainsBlock(NumberingKey key)
        {
            return dictionary.ContainsKey(key);
        }
        public void AddBlock(NumberingKey key, NumberingBlock block)
        {
            List<NumberingBlock> blockList = null;
            bool found = this.dictionary.TryGetValue(key, out blockList);
            if(found == false)
            {
                blockList = new List<NumberingBlock>();
                dictionary[key] = blockList;
            }
            blockList.Add(block);
        }
        /// <summary>
        /// Keys in the filter that this dictionary lacks are ignored. For example, the filter {A,
        /// C} applied to keys {A, B} gives a copy holding only A.
        /// </summary>
        public NumberingDictionary GetFilteredDictionary(HashSet<NumberingKey> filteredNumberingKeys)
        {
            NumberingDictionary result = new NumberingDictionary();
            foreach (NumberingKey key in this.dictionary.Keys)
            {
                if(filteredNumberingKeys.Contains(key))
                {
                    result.dictionary[key] = this.dictionary[key];
                }
            }
            return result;
        }
    }
}
