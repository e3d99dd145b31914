/*
 * Keeps named lists of name/value items read from an XML file, keyed by each list's ID, plus
 * optional per-list translation modes taken from a Translate attribute. Load fills the lists
 * through Create and, when asked, the modes. Translation then rewrites item names and/or values in
 * place from a word dictionary and reports words it could not find. Save writes the lists back
 * out, but only once the mode table exists, which requires Load with getTranslateOp or a call to
 * AddTranslateOp. Compair reports which IDs and item counts differ between two instances.
 */
namespace ValleLia.Tools
{
  using System;
  using System.Collections.Generic;
  using System.Collections.Specialized;
  using System.Xml;

  public class ValueLists
  {
    /// <summary>
    /// Which parts of a list's items Translation replaces, parsed from the Translate strings by
    /// GetTranslateType.
    /// </summary>
    private enum TranslateTypes
    {
      None,
      Name,
      Value,
      Both,
    }

    private Dictionary<string, ValueList> dictionary;
    /// <summary>
    /// Maps an ID to its Translate attribute text. It stays null until Load runs with
    /// getTranslateOp or AddTranslateOp is called, and Save refuses to write while it is null.
    /// </summary>
    private Dictionary<string, string> translateOp;

    public ValueLists()
    {
      this.dictionary = new Dictionary<string, ValueList>();
    }

    public Dictionary<string, ValueList>.KeyCollection Keys
    {
      get
      {
        Dictionary<string, ValueList>.KeyCollection keys = this.dictionary.Keys;
        GC.KeepAlive(this);
        return keys;
      }
    }

    public Dictionary<string, ValueList>.ValueCollection Values
    {
      get
      {
        Dictionary<string, ValueList>.ValueCollection values = this.dictionary.Values;
        GC.KeepAlive(this);
        return values;
      }
    }

    /// <summary>
    /// Returns null for a null, empty or unknown ID instead of throwing.
    /// </summary>
    public ValueList this[string id]
    {
      get
      {
        ValueList valueList = null;
        if (string.IsNullOrEmpty(id))
        {
          GC.KeepAlive(this);
          return (ValueList) null;
        }
        valueList = (ValueList) null;
        if (!this.dictionary.TryGetValue(id, out valueList))
          valueList = (ValueList) null;
        GC.KeepAlive(this);
        return valueList;
      }
    }

    public bool Contains(string id)
    {
      bool contains = this.dictionary.ContainsKey(id);
      GC.KeepAlive(this);
      return contains;
    }

    /// <summary>
    /// Expects a root whose child ValueList elements carry an ID; children without one are ignored.
    /// Lists are merged into the existing ones without clearing, and a repeated ID replaces the
    /// earlier list. Returns false only when there is no root element; an unreadable file throws
    /// from XmlDocument.Load.
    /// </summary>
    public bool Load(string fileName, bool getTranslateOp)
    {
      XmlDocument xmlDocument = new XmlDocument();
      xmlDocument.Load(fileName);
      XmlElement documentElement = xmlDocument.DocumentElement;
      if (documentElement == null)
      {
        GC.KeepAlive((object) this);
        return false;
      }
      // Starts a fresh mode table and discards earlier modes; a repeated ID that has a Translate
      // attribute makes Dictionary.Add throw.
      if (getTranslateOp)
        this.translateOp = new Dictionary<string, string>();
      foreach (XmlNode childNode in documentElement.ChildNodes)
      {
        if (childNode is XmlElement xmlElement && (xmlElement.Name == "ValueList" && xmlElement.GetAttribute("ID") is string attribute) && !string.IsNullOrEmpty(attribute))
        {
          ValueList valueList = this.Create(xmlElement);
          if (valueList != null)
            this.dictionary[attribute] = valueList;
          if (getTranslateOp && xmlElement.GetAttribute("Translate") is string str && !string.IsNullOrEmpty(str))
            this.translateOp.Add(attribute, str);
        }
      }
      GC.KeepAlive((object) this);
      return true;
    }

    /// <summary>
    /// Loads lists only and leaves the mode table as it was, so Save still returns false if that
    /// table was never created.
    /// </summary>
    public bool Load(string fileName)
    {
      int loaded = this.Load(fileName, false) ? 1 : 0;
      GC.KeepAlive((object) this);
      return loaded != 0;
    }

    /// <summary>
    /// Creates one ValueList element per ID, with its Translate attribute when one is known, then
    /// one Item element per entry. Returns false without writing when the mode table is null or the
    /// new document has no root.
    /// </summary>
    public bool Save(string fileName, SpotPartsTreeLanguage language)
    {
      if (this.translateOp == null)
        return false;
      XmlDocument xmlDocument = ValleLia.Tools.Xml.CreateXmlDocument();
      if (xmlDocument == null)
      {
        GC.KeepAlive((object) this);
        return false;
      }
      XmlElement documentElement = xmlDocument.DocumentElement;
      if (documentElement == null)
      {
        GC.KeepAlive((object) this);
        return false;
      }
      Dictionary<string, XmlElement> dictionary1 = new Dictionary<string, XmlElement>();
      foreach (string key1 in this.dictionary.Keys)
      {
        ValueList valueList = this.dictionary[key1];
        XmlElement oldChild;
        if (!dictionary1.TryGetValue(key1, out oldChild))
        {
          oldChild = xmlDocument.CreateElement("ValueList", documentElement.NamespaceURI);
          if (oldChild != null)
          {
            documentElement.AppendChild((XmlNode) oldChild);
            oldChild.SetAttribute("ID", key1);
            Dictionary<string, string> dictionary2 = this.translateOp;
            string translate;
            if (dictionary2 != null && dictionary2.TryGetValue(key1, out translate))
              oldChild.SetAttribute("Translate", translate);
            dictionary1[key1] = oldChild;
          }
          else
            continue;
        }
        if (oldChild != null)
        {
          // For this list, the item at the index the list reports for the language's name is
          // written first, followed by the rest in their original order. For example, items A, B,
          // C with the language matching B are written as B, A, C. A new list is built so the
          // stored order stays unchanged.
          if (key1 == "LaunguageType")
          {
            ValueList valueList1 = new ValueList();
            int languageIndex = valueList[language.ToString()];
            valueList1.Add(valueList[languageIndex].Name, valueList[languageIndex].Value);
            for (int index = 0; index < valueList.Count; ++index)
            {
              if (index != languageIndex)
                valueList1.Add(valueList[index].Name, valueList[index].Value);
            }
            valueList = valueList1;
          }
          for (int index = 0; index < valueList.Count; ++index)
          {
            ValueListItem valueListItem = valueList[index];
            if (xmlDocument.CreateElement("Item", oldChild.NamespaceURI) is XmlElement oldChild1)
            {
              oldChild.AppendChild((XmlNode) oldChild1);
              oldChild1.SetAttribute("Name", valueListItem.Name);
              oldChild1.SetAttribute("Value", valueListItem.Value);
            }
          }
        }
      }
      xmlDocument.Save(fileName);
      GC.KeepAlive((object) this);
      return true;
    }

    /// <summary>
    /// Saves with JP as the language that leads the LaunguageType list.
    /// </summary>
    public bool Save(string fileName)
    {
      int saved = this.Save(fileName, SpotPartsTreeLanguage.JP) ? 1 : 0;
      GC.KeepAlive((object) this);
      return saved != 0;
    }

    /// <summary>
    /// A null or empty ID, an ID with no entry, or a null table all give None, because the lookup
    /// string stays null. Only the exact strings Both, Name and Value map to a mode.
    /// </summary>
    private ValueLists.TranslateTypes GetTranslateType(string id)
    {
      ValueLists.TranslateTypes translateType = ValueLists.TranslateTypes.None;
      if (string.IsNullOrEmpty(id))
      {
        GC.KeepAlive((object) this);
        return ValueLists.TranslateTypes.None;
      }
      string str = (string) null;
      Dictionary<string, string> translateOp = this.translateOp;
      if (translateOp != null && !translateOp.TryGetValue(id, out str))
      {
        GC.KeepAlive((object) this);
        return ValueLists.TranslateTypes.None;
      }
      if (str == "Both")
        translateType = ValueLists.TranslateTypes.Both;
      else if (str == "Name")
        translateType = ValueLists.TranslateTypes.Name;
      else
        translateType = !(str == "Value") ? translateType : ValueLists.TranslateTypes.Value;
      GC.KeepAlive((object) this);
      return translateType;
    }

    /// <summary>
    /// Rewrites the stored items themselves, so afterwards the lists hold translated text. A name
    /// or value found in words is replaced by its translation. One that is missing is added once to
    /// the returned collection and replaced by itself wrapped in ++, so Red becomes ++Red++. Empty
    /// names and values are left alone.
    /// </summary>
    public StringCollection Translation(
      Dictionary<string, string> words,
      SpotPartsTreeLanguage language)
    {
      StringCollection stringCollection = new StringCollection();
      string key;
      ValueList valueList;
      foreach (string str1 in this.dictionary.Keys)
      {
        key = str1;
        valueList = this.dictionary[key];
        ValueLists.TranslateTypes translateType = this.GetTranslateType(key);
        if (translateType != ValueLists.TranslateTypes.None)
        {
          for (int index = 0; index < valueList.Count; ++index)
          {
            if ((translateType == ValueLists.TranslateTypes.Both || translateType == ValueLists.TranslateTypes.Name) && !string.IsNullOrEmpty(valueList[index].Name))
            {
              string str2 = (string) null;
              if (!words.TryGetValue(valueList[index].Name, out str2))
              {
                if (!stringCollection.Contains(valueList[index].Name))
                  stringCollection.Add(valueList[index].Name);
                str2 = "++" + valueList[index].Name + "++";
              }
              valueList[index].Name = str2;
            }
            if ((translateType == ValueLists.TranslateTypes.Both || translateType == ValueLists.TranslateTypes.Value) && !string.IsNullOrEmpty(valueList[index].Value))
            {
              string str3 = (string) null;
              // Values of CellTypeForProperty are not looked up. For any language but JP, each
              // occurrence of "JP" in the value is replaced by the target language's name, and
              // these values are never reported as missing.
              if (key == "CellTypeForProperty" && language != SpotPartsTreeLanguage.JP)
              {
                str3 = valueList[index].Value.Replace(SpotPartsTreeLanguage.JP.ToString(), language.ToString());
              }
              else if (!words.TryGetValue(valueList[index].Value, out str3))
              {
                if (!stringCollection.Contains(valueList[index].Value))
                  stringCollection.Add(valueList[index].Value);
                str3 = "++" + valueList[index].Value + "++";
              }
              valueList[index].Value = str3;
            }
          }
        }
      }
      GC.KeepAlive((object) this);
      return stringCollection;
    }

    /// <summary>
    /// Creates the mode table even when the ID is unknown, which is enough to let Save proceed.
    /// Returns false for an ID with no list; adding an ID that already has a mode throws from
    /// Dictionary.Add.
    /// </summary>
    public bool AddTranslateOp(string id, string translate)
    {
      if (this.translateOp == null)
        this.translateOp = new Dictionary<string, string>();
      bool known = this.dictionary.ContainsKey(id);
      GC.KeepAlive((object) this);
      if (!known)
        return false;
      this.translateOp.Add(id, translate);
      GC.KeepAlive((object) this);
      return true;
    }

    /// <summary>
    /// Appends to the caller's lists without clearing them. IDs only in this instance go to
    /// noContains, IDs only in infos go to extra, and shared IDs whose lists have different item
    /// counts go to difference. Item names and values are not compared, so lists with equal counts
    /// pass as the same.
    /// </summary>
    public void Compair(
      ValueLists infos,
      List<string> noContains,
      List<string> extra,
      List<string> difference)
    {
      Dictionary<string, ValueList>.KeyCollection keys1 = this.dictionary.Keys;
      GC.KeepAlive((object) this);
      foreach (string key in keys1)
      {
        bool inOther = infos.dictionary.ContainsKey(key);
        GC.KeepAlive((object) infos);
        if (!inOther)
        {
          noContains.Add(key);
        }
        else
        {
          ValueList valueList1 = this[key];
          ValueList valueList2 = infos[key];
          if (valueList1.Count != valueList2.Count)
            difference.Add(key);
        }
      }
      Dictionary<string, ValueList>.KeyCollection keys2 = infos.dictionary.Keys;
      GC.KeepAlive((object) infos);
      foreach (string str in keys2)
      {
        bool inThis = this.dictionary.ContainsKey(str);
        GC.KeepAlive((object) this);
        if (!inThis)
          extra.Add(str);
      }
      GC.KeepAlive((object) this);
    }

    /// <summary>
    /// Reads each Item child's Name and Value attributes. Value falls back to Name only when the
    /// attribute is absent: an Item with only Name A gives A/A, while one with an empty Value
    /// attribute gives A and an empty value. Other children are skipped.
    /// </summary>
    private ValueList Create(XmlElement xmlElement)
    {
      ValueList valueList = new ValueList();
      foreach (XmlNode childNode in xmlElement.ChildNodes)
      {
        if (childNode is XmlElement && childNode.Name == "Item")
        {
          string attribute1 = ((XmlElement) childNode).GetAttribute("Name");
          string name;
          if (null != ((XmlElement) childNode).GetAttributeNode("Value"))
          {
            name = ((XmlElement) childNode).GetAttribute("Value");
          }
          else
          {
            name = attribute1;
          }
          valueList.Add(attribute1, name);
        }
      }
      GC.KeepAlive((object) this);
      return valueList;
    }
  }
}
