/*
 * Keeps a per-entity map from EntityKey to SettingsProvider that callers can query, add to and
 * remove from, next to a separately assigned map from property names to choice lists.
 * EntityTreeColorData is a fixed pairing of a colour name with an ARGB value.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Tools;

/// <summary> EntityTreeプロパティ表示用オブジェクト</summary>
public class EntityTreePropertyValues
{
    /// <summary>Entity.IDと、プロパティSettingsProviderオブジェクトのDictionary</summary>
    private Dictionary<EntityKey, SettingsProvider> entPropertyValue;

    /// <summary>プロパティ名、プロパティの選択リストのジェネリック型のDictionary</summary>
    private Dictionary<string, List<string>> propertyValueDic;

    /// <summary>
    /// Only the settings map is created here; PropertyValueDic stays null until a caller assigns it
    /// through its setter.
    /// </summary>
    public EntityTreePropertyValues()
    {
        entPropertyValue = new Dictionary<EntityKey, SettingsProvider>();
    }

    /// <summary>
    /// A missing key yields null instead of throwing KeyNotFoundException. The setter adds or
    /// overwrites, so assigning the same key twice keeps the last provider.
    /// </summary>
    public SettingsProvider this[EntityKey enyID]
    {
        get
        {
            if (entPropertyValue.ContainsKey(enyID))
            {
                var result = entPropertyValue[enyID];
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return null;
        }

        set
        {
            entPropertyValue[enyID] = value;
            GC.KeepAlive(this);
        }
    }

    public int Count
    {
        get
        {
            var count = entPropertyValue.Count;
            GC.KeepAlive(this);
            return count;
        }
    }

    /// <summary>
    /// Returns the dictionary's live key view, so it reflects later Add or Remove calls, and
    /// changing the map while enumerating it throws.
    /// </summary>
    public Dictionary<EntityKey, SettingsProvider>.KeyCollection Keys
    {
        get
        {
            var keys = entPropertyValue.Keys;
            GC.KeepAlive(this);
            return keys;
        }
    }

    public Dictionary<string, List<string>> PropertyValueDic
    { get => propertyValueDic; set => propertyValueDic = value; }

    public bool ContainsKey(EntityKey entID)
    {
        var result = entPropertyValue.ContainsKey(entID);
        GC.KeepAlive(this);
        return result;
    }

    /// <summary>
    /// Removing a key that is absent does nothing.
    /// </summary>
    public void Remove(EntityKey entID)
    {
        entPropertyValue.Remove(entID);
        GC.KeepAlive(this);
    }

    /// <summary>
    /// Unlike the indexer setter, Add throws ArgumentException when the key already exists.
    /// </summary>
    public void Add(EntityKey entID, SettingsProvider value)
    {
        entPropertyValue.Add(entID, value);
        GC.KeepAlive(this);
    }
}

/// <summary>EntityTreeの色情報</summary>
public class EntityTreeColorData
{
    /// <summary>色名称</summary>
    private string name;
    /// <summary>ARGB値</summary>
    private uint color;

    public EntityTreeColorData(string name, uint color)
    {
        this.name = name;
        this.color = color;
    }

    /// <summary>色名称</summary>
    public string Name => name;

    /// <summary>ARGB値</summary>
    public uint Color => color;
}
