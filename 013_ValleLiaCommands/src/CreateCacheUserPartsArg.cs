/*
 * A holder for one set of user parts. It has public name and aggregate-group fields, along with
 * three collections: parts keyed by string, a PartsData list and a PartsChainedItems object. The
 * constructor creates all three collections and exposes them through get-only properties, so
 * callers fill them in place.
 */
namespace ValleLia.Commands
{
    using ValleLia.Databases;
    using System.Collections.Generic;

    public class CreateCacheUserPartsArg
    {
        public string Name;
        public string ItemName;
        public string AggregateGroupKey;
        public bool IsAggregate;
        public string AggregateGroup1;
        public string AggregateGroup2;
        public string AggregateGroup3;
        private Dictionary<string, Part> parts;
        private List<PartsData> partsDataList;
        private PartsChainedItems partsChainedItems;

        /// <summary>
        /// None of the collections is ever null. Callers cannot replace them, only change their
        /// contents.
        /// </summary>
        public CreateCacheUserPartsArg()
        {
            this.parts = new Dictionary<string, Part>();
            this.partsDataList = new List<PartsData>();
            this.partsChainedItems = new PartsChainedItems();
        }

        public Dictionary<string, Part> Parts
        {
            get
            {
                return this.parts;
            }
        }

        public List<PartsData> PartsDataList
        {
            get
            {
                return this.partsDataList;
            }
        }

        public PartsChainedItems PartsChainedItems
        {
            get
            {
                return this.partsChainedItems;
            }
        }
    }
}
