/*
 * Stores external property records keyed by an unordered set of category/property/value triples,
 * and saves and loads them through a string-keyed DictionaryReader/DictionaryWriter.
 * PropertyNameValue gives one triple value equality. PropertyKeyInfo holds a set of triples with
 * an order-independent hash and set equality, so two keys built in different orders find the same
 * dictionary entry. ExternalPropertyData maps those keys to ExternalProperties, storing Clone()
 * results on add, copy and get rather than the caller's objects. Read and Write build nested key
 * prefixes, so data must be read back with the same prefix it was written under.
 */
using System;
using System.Collections.Generic;
using ValleLia.Math;
using System.Windows.Forms;

namespace ValleLia.Tools
{
    /// <summary>
    /// Groups three collections with no behavior of its own; the fields have no initializers and
    /// start null.
    /// </summary>
    public class UpdateExternalPropertiesBuffer
    {
        /// <summary>
        /// Has the same shape as the map returned by GetAllKeysByCategoryPropertyPair.
        /// </summary>
        public Dictionary<string, CategoryPropertyPairSet> PropertySetDict;

        public Dictionary<string, StringCollection> DisableEntityTypeDict;

        public StringCollection CommonDisableEntityTypes;
    }


    [Serializable()]
    public class PropertyNameValue : IEquatable<PropertyNameValue>
    {
        public string CategoryName;
        public string PropertyName;
        public string Value;
        /// <summary>
        /// The newline separators keep ("ab","c") and ("a","bc") from joining into the same string.
        /// A null field concatenates as empty, so null and "" hash alike while Equals still tells
        /// them apart, which keeps equal objects hashing equal.
        /// </summary>
        public override int GetHashCode()
        {
            int a = (CategoryName + "\n" + PropertyName + "\n" + Value).GetHashCode();
            GC.KeepAlive(this);
            return a;
        }
        /// <summary>
        /// All three strings are compared by value with string ==, and a null argument is never
        /// equal.
        /// </summary>
        public virtual bool Equals(PropertyNameValue o)
        {
            if (object.ReferenceEquals(o, null))
            {
                GC.KeepAlive(this);
                return false;
            }

            bool a = CategoryName == o.CategoryName && PropertyName == o.PropertyName && Value == o.Value;
            GC.KeepAlive(this);
            return a;
        }
        public override bool Equals(object o)
        {
            GC.KeepAlive(this);
            // An argument of any other type becomes null through 'as', so the result is false.
            return Equals(o as PropertyNameValue);
        }
        
        /// <summary>
        /// Two nulls are equal, a null and a non-null are not, and otherwise the comparison goes to
        /// Equals.
        /// </summary>
        public static bool operator ==(PropertyNameValue x, PropertyNameValue y)
        {
            if (!object.ReferenceEquals(x, null))
            {
                return x.Equals(y);
            }

            return object.ReferenceEquals(y, null);
        }
        public static bool operator !=(PropertyNameValue x, PropertyNameValue y)
        {
            return !(x == y);
        }
    }

    [Serializable()]
    public class PropertyKeyInfo : IEquatable<PropertyKeyInfo>
    {
        /// <summary>
        /// A HashSet, so a triple added twice is stored once and iteration order is not defined.
        /// Its triples are created inside this class and never handed out, so their hashes cannot
        /// change while they are in the set.
        /// </summary>
        private HashSet<PropertyNameValue> keyItems;

        public  PropertyKeyInfo()
        {
            this.keyItems = new HashSet<PropertyNameValue>();

        }

        public  int Count
        {
            get
            {
                int a = this.keyItems.Count;
                GC.KeepAlive(this);
                return a;
            }
        }

        /// <summary>
        /// A duplicate is ignored: adding ("A","B","1") twice leaves Count at 1, while
        /// ("A","B","2") adds a second item.
        /// </summary>
        public void Add(string category, string propertyName, string value)
        {
            PropertyNameValue a = new PropertyNameValue();
            a.CategoryName = category;
            a.PropertyName = propertyName;
            a.Value = value;
            this.keyItems.Add(a);
            GC.KeepAlive(this);
        }

      
        /// <summary>
        /// The Value of each triple is dropped, so triples that differ only in value give two
        /// identical pairs in the list.
        /// </summary>
        public CategoryPropertyPairSet GetCategoryPropertyPairSet()
        {
            PropertyNameValue item;

            List<CategoryPropertyPair> list = new List<CategoryPropertyPair>();
            CategoryPropertyPair data;
            HashSet<PropertyNameValue>.Enumerator enumerator = this.keyItems.GetEnumerator();
            while (enumerator.MoveNext() == true)
            {
                item = enumerator.Current;
                data = new CategoryPropertyPair(item.CategoryName, item.PropertyName);
                list.Add(data);
            }
            GC.KeepAlive(this);
            return new CategoryPropertyPairSet(list);
        }

        
        /// <summary>
        /// "First" means first in HashSet enumeration order, so this only picks a definite item
        /// when the key holds one triple. An empty key returns "".
        /// </summary>
        public  string GetFirstValue()
        {
            HashSet<PropertyNameValue>.Enumerator enumerator = this.keyItems.GetEnumerator();

            if (enumerator.MoveNext() == true)
            {
                PropertyNameValue item = enumerator.Current;
                GC.KeepAlive(this);
                return item.Value;
            }
           
            return "";
        }

        /// <summary>
        /// The target is cleared and rebuilt from new triples made by Add, so it shares no
        /// PropertyNameValue objects with the source.
        /// </summary>
        public void Copy(PropertyKeyInfo source)
        {
            this.keyItems.Clear();

            PropertyNameValue item;
            HashSet<PropertyNameValue>.Enumerator enumerator = source.keyItems.GetEnumerator();
            while (enumerator.MoveNext() == true)
            {
                item = enumerator.Current;
                this.Add(item.CategoryName, item.PropertyName, item.Value);
            }
        }

        public  PropertyKeyInfo Clone()
        {
            PropertyKeyInfo a = new PropertyKeyInfo();
            a.Copy(this);
            return a;
        }
        /// <summary>
        /// The expected layout is key+"Count" for the item count and "{key}k{i}.Ctg", ".Prop" and
        /// ".Val" for item i. For key "P." that is "P.Count", then "P.k0.Ctg" and so on. A count of
        /// zero or less leaves the key empty. Each field is set to "" first, so it stays "" unless
        /// the reader assigns it.
        /// </summary>
        public  void Read(DictionaryReader reader, string key)
        {
            keyItems.Clear();

            PropertyNameValue newItem;
            int i;
            string keyItem;
            int itemCount = 0;
            reader.ReadInt32(key + "Count", ref itemCount);
             
            i = 0;
            if (i < itemCount)
            {
                do 
                {
                    keyItem = string.Format("{0}k{1}.", key, i);
                    newItem = new PropertyNameValue();
                    newItem.CategoryName = "";
                    reader.ReadString(keyItem + "Ctg", ref newItem.CategoryName);
                    newItem.PropertyName = "";
                    reader.ReadString(keyItem + "Prop", ref newItem.PropertyName);
                    newItem.Value = "";
                    reader.ReadString(keyItem + "Val", ref newItem.Value);
                    keyItems.Add(newItem);
                    ++i;
                } while (i < itemCount);
            }
          
            GC.KeepAlive(this);
        }
        /// <summary>
        /// Items get indices 0..n-1 in enumeration order, and the count is written after the loop,
        /// so it equals the number of items written. This matches the layout Read expects.
        /// </summary>
        public  void Write(DictionaryWriter writer, string key)
        {
            int i = 0;
            

            PropertyNameValue item;
            string keyItem;
            string categoryName;
            string propertyName;
            string value;
            HashSet<PropertyNameValue>.Enumerator enumerator = this.keyItems.GetEnumerator();
            while (enumerator.MoveNext())
            {
              
                item = enumerator.Current;
                keyItem = string.Format("{0}k{1}.", key, i);
                categoryName = item.CategoryName;
                writer.WriteString(keyItem + "Ctg", categoryName);
                propertyName = item.PropertyName;
                writer.WriteString(keyItem + "Prop", propertyName);
                value = item.Value;
                writer.WriteString(keyItem + "Val", value);
                ++i;
            }
            writer.WriteInt32(key + "Count", i);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// XOR of the item hashes does not depend on enumeration order, which fits the set equality
        /// in Equals; an empty key hashes to 0. The set holds no duplicate triples, so no two equal
        /// hashes cancel each other out.
        /// </summary>
        public override int GetHashCode()
        {
            int a = 0;

            PropertyNameValue item;
            HashSet<PropertyNameValue>.Enumerator enumerator = this.keyItems.GetEnumerator();
            while (enumerator.MoveNext())
            {
                item = enumerator.Current;
                a ^= item.GetHashCode();
            }
            GC.KeepAlive(this);
            return a;
        }
        public virtual bool Equals(PropertyKeyInfo o)
        {
            if (object.ReferenceEquals(o, null))
            {
                GC.KeepAlive(this);
                return false;
            }
            // SetEquals ignores order, so keys built from the same triples in any order are equal.
            bool a = this.keyItems.SetEquals(o.keyItems);
            GC.KeepAlive(this);
            return a;
        }
        public override  bool Equals(object o)
        {
            GC.KeepAlive(this);
            return Equals(o as PropertyKeyInfo);
        }

        public static bool operator ==(PropertyKeyInfo x, PropertyKeyInfo y)
        {
            if (!object.ReferenceEquals(x, null))
            {
                return x.Equals(y);
            }

            return object.ReferenceEquals(y, null);
        }
        public static bool operator !=(PropertyKeyInfo x, PropertyKeyInfo y)
        {
            return !(x == y);
        }
    }

    [Serializable()]
    public class ExternalPropertyData
    {
        /// <summary>
        /// Stored keys are the results of PropertyKeyInfo.Clone(), so changes the caller makes
        /// later to its own key cannot alter the hash of a key already in the dictionary.
        /// </summary>
        private Dictionary<PropertyKeyInfo, ExternalProperties> csvDataDict;
        public ExternalPropertyData()
        {
            this.csvDataDict = new Dictionary<PropertyKeyInfo, ExternalProperties>();
        }

        public int Count
        {
            get
            {
                int a = this.csvDataDict.Count;
                GC.KeepAlive(this);
                return a;
            }
        }
        /// <summary>
        /// The getter returns the stored value's Clone() result, not the stored object, or null
        /// when the key is absent. The setter goes through Add, so a null key or value is silently
        /// ignored.
        /// </summary>
        public ExternalProperties this[PropertyKeyInfo key]
        {
            get
            {
                if (this.csvDataDict.ContainsKey(key) == true)
                {
                    ExternalProperties a = this.csvDataDict[key].Clone();
                    GC.KeepAlive(this);
                    return a;
                }
                GC.KeepAlive(this);
                return null;
            }
            set
            {
                Add(key, value);
            }
        }


        public  bool ContainsKey(PropertyKeyInfo key)
        {
            bool a = this.csvDataDict.ContainsKey(key);
            GC.KeepAlive(this);
            return a;
        }
        /// <summary>
        /// Indexer assignment rather than Dictionary.Add means an equal key replaces the old entry
        /// instead of throwing. Both key and value are cloned before they are stored.
        /// </summary>
        public  void Add(PropertyKeyInfo key, ExternalProperties value)
        {
            if (key != null && value != null)
            {
                this.csvDataDict[key.Clone()] = value.Clone();
            }
            GC.KeepAlive(this);
        }

     

        /// <summary>
        /// Scans entries in dictionary order and returns the key pairs of the first entry whose
        /// value's categories contain the given category. Returns null when the dictionary is empty
        /// or no entry matches.
        /// </summary>
        public CategoryPropertyPairSet GetKeysByCategoryPropertyPair(string category)
        {
            KeyValuePair<PropertyKeyInfo, ExternalProperties> pair;
            Dictionary<PropertyKeyInfo, ExternalProperties>.Enumerator enumerator = this.csvDataDict.GetEnumerator();
            if (enumerator.MoveNext() == true)
            { 
                while (true)
                {
                    pair = enumerator.Current;
                    if (pair.Value.GetCategories().Contains(category) == false)
                    {
                        if (enumerator.MoveNext() != false)
                            continue;
                        GC.KeepAlive(this);
                        return null;
                    }
                    else
                    {
                        break;
                    }
                }

                CategoryPropertyPairSet b = pair.Key.GetCategoryPropertyPairSet();
                GC.KeepAlive(this);
                return b;
            }
            GC.KeepAlive(this);
            return null;
        }


       

        /// <summary>
        /// Each category found in any value maps to the key pairs of the first entry seen that
        /// contains it, and later entries never overwrite it. With E1 (categories A, B) before E2
        /// (B, C), A and B map to E1's key and C maps to E2's. The try/finally disposes each inner
        /// enumerator.
        /// </summary>
        public  Dictionary<string, CategoryPropertyPairSet> GetAllKeysByCategoryPropertyPair()
        {
            IEnumerator<string> enumerator;
        
            Dictionary<string, CategoryPropertyPairSet> b = new Dictionary<string, CategoryPropertyPairSet>();

            string categoryName;
            KeyValuePair<PropertyKeyInfo, ExternalProperties> pair;
            Dictionary<PropertyKeyInfo, ExternalProperties>.Enumerator enumerator2 = this.csvDataDict.GetEnumerator();
            while (enumerator2.MoveNext() == true)
            {
                pair = enumerator2.Current;
                enumerator = pair.Value.GetCategories().GetEnumerator();
                try
                {
                    while (enumerator.MoveNext() == true)
                    {
                        categoryName = enumerator.Current;
                        if (b.ContainsKey(categoryName) == false)
                        {
                            b[categoryName] = pair.Key.GetCategoryPropertyPairSet();
                        }
                    }
                    continue;
                }
                finally
                {
                    if (enumerator != null)
                    {
                        enumerator.Dispose();
                    }
                }
            }
            
            GC.KeepAlive(this);
           
            return b;
        }
        
 



        public  void Clear()
        {
            this.csvDataDict.Clear();
            GC.KeepAlive(this);
        }

    
        /// <summary>
        /// Values are changed in place. Keys whose value is left with Count 0 are collected first
        /// and removed after the loop, because removing from the dictionary while its key
        /// collection is being enumerated would invalidate the enumerator.
        /// </summary>
        public  void RemoveCategory(string category)
        {
            ExternalProperties csvProps;
            PropertyKeyInfo key;
            List<PropertyKeyInfo> keyList = new List<PropertyKeyInfo>();
            PropertyKeyInfo propKey;
            List<PropertyKeyInfo>.Enumerator enumerator2;
     
            Dictionary<PropertyKeyInfo, ExternalProperties>.KeyCollection.Enumerator enumerator = this.csvDataDict.Keys.GetEnumerator();
            if (enumerator.MoveNext() == true)
            {
                do
                {
                    key = enumerator.Current;
                    csvProps = this.csvDataDict[key];
                    csvProps.RemoveCategory(category);
                    if (csvProps.Count == 0)
                    {
                        keyList.Add(key);
                    }
                } 
                while (enumerator.MoveNext() == true);
            }

            enumerator2 = keyList.GetEnumerator();
            if (enumerator2.MoveNext() == true)
            {
                do
                {
                    
                    propKey = enumerator2.Current;
                    this.csvDataDict.Remove(propKey);
                }
                while (enumerator2.MoveNext() == true);
            }
           
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The source keys are already unique, so Dictionary.Add cannot meet a duplicate here.
        /// </summary>
        public  void Copy(ExternalPropertyData source)
        {
            this.csvDataDict.Clear();

            Dictionary<PropertyKeyInfo, ExternalProperties>.KeyCollection.Enumerator enumerator = source.csvDataDict.Keys.GetEnumerator();
            if (enumerator.MoveNext() == true)
            {
                PropertyKeyInfo key;
                Dictionary<PropertyKeyInfo, ExternalProperties> dict;
                do
                {

                    key = enumerator.Current;
                    dict = source.csvDataDict;
                    this.csvDataDict.Add(key.Clone(), dict[key].Clone());
                   
                }
                while (enumerator.MoveNext() != false);
            }
         
            GC.KeepAlive(this);
        }
        public  ExternalPropertyData Clone()
        {
            ExternalPropertyData a = new ExternalPropertyData();
            a.Copy(this);
            return a;
        }
        /// <summary>
        /// Entry i is read from prefix "{key}item{i}.": its key from "k." and its value from "v.".
        /// For key "X." the first triple's category is at "X.item0.k.k0.Ctg". Read objects are
        /// stored without cloning, and an equal key read later replaces the earlier one, so Count
        /// can end up below the stored count.
        /// </summary>
        public  void Read(DictionaryReader reader, string key)
        {
            this.csvDataDict.Clear();
            GC.KeepAlive(this);

            ExternalProperties csvPropData;
            PropertyKeyInfo propKey;
            int i;
            string keyItem;
            int itemCount = 0;
            reader.ReadInt32(key + "Count", ref itemCount);
           
            i = 0;
            if (i < itemCount)
            {
              
                do
                {
                    keyItem = string.Format("{0}item{1}.", key, i);
                    propKey = new PropertyKeyInfo();
                    propKey.Read(reader, keyItem + "k.");
                    csvPropData = new ExternalProperties();
                    csvPropData.Read(reader, keyItem + "v.");
                    csvDataDict[propKey] = csvPropData;
                    ++i;
                }
                while (i < itemCount);
            }
          
            GC.KeepAlive(this);


        }
        /// <summary>
        /// Writes the same layout Read expects, with entries indexed in enumeration order and the
        /// count written last.
        /// </summary>
        public  void Write(DictionaryWriter writer, string key)
        {
            KeyValuePair<PropertyKeyInfo, ExternalProperties> pair;
            int index = 0;
            Dictionary<PropertyKeyInfo, ExternalProperties>.Enumerator enumerator = this.csvDataDict.GetEnumerator();
            while (enumerator.MoveNext() == true)
            {
                pair = enumerator.Current;
                string k1, keyItem;
                keyItem = string.Format("{0}item{1}.", key, index);
                k1 = "k.";
                pair.Key.Write(writer, keyItem + k1);
                string v1;
                v1 = "v.";
                pair.Value.Write(writer, keyItem + v1);
                ++index;
            }
           
            writer.WriteInt32(key + "Count", index);
            GC.KeepAlive(this);
        }
    }
}
