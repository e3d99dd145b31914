/*
 * Keeps support parts items in insertion order and supports adding them, looking them up by key
 * and enumerating them with foreach.
 */
using System.Collections.Generic;

namespace ValleLia.Commands.Parts;

public class SupportPartsItems
{
    private readonly List<SupportPartsItem> supportPartsItemList;

    public SupportPartsItems()
    {
        supportPartsItemList = [];
    }

    public void Add(SupportPartsItem item)
    {
        supportPartsItemList.Add(item);
    }

    /// <summary>
    /// Linear scan using ordinal equality; Add never rejects duplicate keys, so true means at least
    /// one match.
    /// </summary>
    public bool ContainsKey(string key)
    {
        foreach (var supportPartsItem in supportPartsItemList)
            if (supportPartsItem.Key == key)
                return true;
        return false;
    }

    public virtual System.Collections.IEnumerator GetEnumerator()
    {
        return supportPartsItemList.GetEnumerator();
    }
}
