/*
 * Holds a string value together with an ordered list of property-name/matching-expression pairs,
 * kept in two parallel lists that share indices. Add, Remove and Clear change both lists together,
 * so index i always pairs the i-th property with the i-th expression. The indexer,
 * get_MatchingProperty and the enumerator read those pairs back. Load and Save move the whole
 * state to and from a SettingsProvider under keys derived from one prefix, writing expressions as
 * text and rebuilding them with MatchingExpression.Parse.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;

namespace ValleLia.Tools
{
  using ValleLia.Tools.MatchingExpressions;

  [Serializable]
  public class CustomPropertyExpression : IEnumerable
  {
    private string value;
    /// <summary>
    /// Property names; entry i belongs with matchingExpressions[i], so both lists must always have
    /// the same length.
    /// </summary>
    private List<string> matchingProperties;
    private List<MatchingExpression> matchingExpressions;

    public CustomPropertyExpression()
    {
      this.matchingProperties = new List<string>();
      this.matchingExpressions = new List<MatchingExpression>();
    }

    public string Value
    {
      get
      {
        return this.value;
      }
      set
      {
        this.value = value;
      }
    }

    public string get_MatchingProperty(int index)
    {
      string str = this.matchingProperties[index];
      GC.KeepAlive((object) this);
      return str;
    }

    /// <summary>
    /// IndexerName makes this indexer appear to other languages as a MatchingExpression property,
    /// matching get_MatchingProperty for the same index.
    /// </summary>
    [IndexerName("MatchingExpression")]
    public MatchingExpression this[int index]
    {
      get
      {
        MatchingExpression matchingExpression = this.matchingExpressions[index];
        GC.KeepAlive((object) this);
        return matchingExpression;
      }
    }

    public int Count
    {
      get
      {
        int count = this.matchingProperties.Count;
        GC.KeepAlive((object) this);
        return count;
      }
    }

    /// <summary>
    /// Rejects a null or empty property name and a null expression, so a stored pair is never
    /// partial.
    /// </summary>
    public void Add(string property, MatchingExpression expression)
    {
      if (property == null)
        throw new ArgumentNullException();
      if (property.Length == 0)
        throw new ArgumentException();
      if (expression == null)
        throw new ArgumentNullException();
      this.matchingProperties.Add(property);
      this.matchingExpressions.Add(expression);
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Removes the pair at index from both lists; an out-of-range index throws from the first
    /// RemoveAt before either list changes.
    /// </summary>
    public void Remove(int index)
    {
      this.matchingProperties.RemoveAt(index);
      this.matchingExpressions.RemoveAt(index);
      GC.KeepAlive((object) this);
    }

    public void Clear()
    {
      this.matchingProperties.Clear();
      this.matchingExpressions.Clear();
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Shares the value and property strings but takes each expression from Clone, so the copy has
    /// its own expression objects.
    /// </summary>
    public CustomPropertyExpression Clone()
    {
      CustomPropertyExpression propertyExpression = new CustomPropertyExpression();
      propertyExpression.value = this.value;
      for (int index = 0; index < this.matchingProperties.Count; ++index)
      {
        propertyExpression.matchingProperties.Add(this.matchingProperties[index]);
        propertyExpression.matchingExpressions.Add(this.matchingExpressions[index].Clone());
      }
      GC.KeepAlive((object) this);
      return propertyExpression;
    }

    public override bool Equals(object @object)
    {
      CustomPropertyExpression customPropertyExpression = @object as CustomPropertyExpression;
      if (customPropertyExpression == null)
        return false;
      return this.Equals(customPropertyExpression);
    }

    /// <summary>
    /// Pairs must match in the same order: value and names are compared ordinally with ==,
    /// expressions with their own Equals, and a null slot matches only another null. The argument
    /// must be non-null; the object overload screens that case.
    /// </summary>
    public bool Equals(CustomPropertyExpression customPropertyExpression)
    {
      if (customPropertyExpression.value != this.value)
      {
        GC.KeepAlive((object) this);
        return false;
      }
      if (customPropertyExpression.matchingProperties.Count != this.matchingProperties.Count)
      {
        GC.KeepAlive((object) this);
        return false;
      }
      for (int index = 0; index < this.matchingProperties.Count; ++index)
      {
        if (customPropertyExpression.matchingProperties[index] != this.matchingProperties[index])
          return false;
        if (customPropertyExpression.matchingExpressions[index] != null)
        {
          if (!customPropertyExpression.matchingExpressions[index].Equals((object) this.matchingExpressions[index]))
            return false;
        }
        else if (this.matchingExpressions[index] != null)
          return false;
      }
      GC.KeepAlive((object) this);
      return true;
    }

    /// <summary>
    /// Reads keys built from the prefix: key "Filter" gives FilterValue, FilterCount, then
    /// FilterProp0/FilterExp0, FilterProp1/FilterExp1 and so on. Missing entries keep the defaults
    /// passed by ref (empty string, count 0), so an absent block loads as an empty expression.
    /// </summary>
    public void Load(string key, SettingsProvider settings)
    {
      string name1 = null;
      string phrase = null;
      string key1 = key + "Value";
      string @default = "";
      settings.GetValue(key1, ref @default);
      this.value = @default;
      // Existing pairs are dropped first, so loading replaces rather than appends.
      this.matchingProperties.Clear();
      this.matchingExpressions.Clear();
      int count = 0;
      string str2 = key + "Count";
      settings.GetValue(str2, ref count);
      for (int index = 0; index < count; ++index)
      {
        string str3 = "";
        settings.GetValue(key + "Prop" + index.ToString(), ref str3);
        name1 = str3;
        string str4 = "";
        settings.GetValue(key + "Exp" + index.ToString(), ref str4);
        phrase = str4;
        // A pair with an empty name or empty expression text is skipped, so the loaded count can
        // be below the stored Count and later pairs move to lower indices.
        if (!string.IsNullOrEmpty(name1) && !string.IsNullOrEmpty(phrase))
        {
          this.matchingProperties.Add(name1);
          this.matchingExpressions.Add(MatchingExpression.Parse(phrase));
        }
      }
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Writes the key layout Load reads; each expression is stored as its ToString text, which Load
    /// turns back into an object with MatchingExpression.Parse.
    /// </summary>
    public void Save(string key, SettingsProvider settings)
    {
      string name1 = this.value;
      string str1 = key + "Value";
      settings.SetValue(str1, name1);
      int count = this.matchingProperties.Count;
      string str2 = key + "Count";
      settings.SetValue<int>(str2, count);
      for (int index = 0; index < this.matchingProperties.Count; ++index)
      {
        string name2 = this.matchingProperties[index];
        string str3 = key + "Prop" + index.ToString();
        settings.SetValue(str3, name2);
        string name3 = this.matchingExpressions[index].ToString();
        string str4 = key + "Exp" + index.ToString();
        settings.SetValue(str4, name3);
      }
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Zips the two lists into property/expression KeyValuePair items. The enumeration reads the
    /// live lists, so changing this object while iterating makes the List enumerator throw.
    /// </summary>
    public virtual IEnumerator GetEnumerator()
    {
      List<MatchingExpression> expressions = this.matchingExpressions;
      IEnumerator<KeyValuePair<string, MatchingExpression>> enumerator = Enumerable.Zip<string, MatchingExpression, KeyValuePair<string, MatchingExpression>>((IEnumerable<string>) this.matchingProperties, (IEnumerable<MatchingExpression>) expressions, new Func<string, MatchingExpression, KeyValuePair<string, MatchingExpression>>(CustomPropertyExpression.CreateKeyValuePair)).GetEnumerator();
      GC.KeepAlive((object) this);
      return (IEnumerator) enumerator;
    }

    private static KeyValuePair<string, MatchingExpression> CreateKeyValuePair(
      string property,
      MatchingExpression expression)
    {
      return new KeyValuePair<string, MatchingExpression>(property, expression);
    }
  }
}
