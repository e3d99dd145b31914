/*
 * Groups joint conditions into one rule that holds when all of them match (andCondition true) or
 * when any one does (false), and an empty list always matches. Each IsMatch overload calls the
 * same-named method on each PartsSubSetJointCondition and stops at the first result that decides
 * the outcome. Read and Write persist the flag and a count, then each entry under key plus its
 * index. Copy and the Info methods rebuild the list entry by entry.
 */
using ValleLia.Entities.FacilityItems;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.Facility
{
	[Serializable]
  public class PartsSubSetJointConditions
  {
    /// <summary>
    /// True for AND, false for OR; it starts false, so a new instance combines with OR.
    /// </summary>
    private bool andCondition;

    /// <summary>
    /// Order matters: evaluation stops at the first deciding entry, and Equals and persistence work
    /// by list position.
    /// </summary>
    private List<PartsSubSetJointCondition> conditions;

    public PartsSubSetJointConditions()
    {
      this.conditions = new List<PartsSubSetJointCondition>();
    }

    /// <summary>
    /// Direct list access; an index outside 0 to Count - 1 throws ArgumentOutOfRangeException from
    /// List.
    /// </summary>
    public PartsSubSetJointCondition this[int i]
    {
      get
      {
        return this.conditions[i];
      }
      set
      {
        this.conditions[i] = value;
      }
    }

    public int Count
    {
      get
      {
        return this.conditions.Count;
      }
    }

    /// <summary>
    /// Deep copy: each entry is rebuilt through the copy constructor, so later edits to source do
    /// not reach this list; a null source leaves this instance unchanged.
    /// </summary>
    public void Copy(PartsSubSetJointConditions source)
    {
      if (source != null)
      {
        this.andCondition = source.andCondition;

        this.conditions.Clear();

        foreach (PartsSubSetJointCondition condition in source.conditions)
        {
          this.conditions.Add(new PartsSubSetJointCondition(condition));
        }
      }
    }

    /// <summary>
    /// Appends to the current list without clearing it, so it is meant for a fresh or cleared
    /// instance. Entries come from key plus ".0", ".1" and so on up to Count - 1. When ReadInt32
    /// reports no count, no entries are read.
    /// </summary>
    public void Read(ValleLia.Tools.DictionaryReader reader, string key)
    {
      reader.ReadBoolean(key + ".And", ref this.andCondition);

      int count = 0;

      if (reader.ReadInt32(key + ".Count", ref count))
      {
        for (int i = 0; i < count; i++)
        {
          PartsSubSetJointCondition partsSubSetJointCondition = new PartsSubSetJointCondition();

          partsSubSetJointCondition.Read(reader, key + "." + i);

          this.conditions.Add(partsSubSetJointCondition);
        }
      }
    }

    /// <summary>
    /// Writes the flag, then the count, then each entry under key plus its index, matching the keys
    /// Read expects.
    /// </summary>
    public void Write(ValleLia.Tools.DictionaryWriter writer, string key)
    {
      int i;

      bool isAnd = this.andCondition;

      writer.WriteBoolean(key + ".And", isAnd);

      List<PartsSubSetJointCondition> partsSubSetJointConditions = this.conditions;

      if (partsSubSetJointConditions != null)
      {
        writer.WriteInt32(key + ".Count", partsSubSetJointConditions.Count);

        for (i = 0; i < this.conditions.Count; i++)
        {
          if (this.conditions[i] != null)
          {
            this.conditions[i].Write(writer, key + "." + i);
          }
        }
      }
    }

    public void Clear()
    {
      List<PartsSubSetJointCondition> partsSubSetJointConditions = this.conditions;

      if (partsSubSetJointConditions != null && partsSubSetJointConditions.Count > 0)
      {
        this.conditions.Clear();
      }
    }

    public void Add(PartsSubSetJointCondition condition)
    {
      this.conditions.Add(condition);
    }

    /// <summary>
    /// AND returns false at the first condition whose IsMatch(size) fails; OR returns true at the
    /// first that passes, and false when none does.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsMatch(double size)
    {
      if (this.conditions == null || this.conditions.Count == 0)
      {
        return true;
      }

      if (this.andCondition)
      {
        foreach (PartsSubSetJointCondition condition in this.conditions)
        {
          if (condition.IsMatch(size))
          {
            continue;
          }

          return false;
        }

        return true;
      }

      foreach (PartsSubSetJointCondition partsSubSetJointCondition in this.conditions)
      {
        if (!partsSubSetJointCondition.IsMatch(size))

          continue;
        return true;
      }

      return false;
    }

    /// <summary>
    /// partMatch reports the smallest-size check of a failing entry. Under AND it is that of the
    /// first failing condition. Under OR each entry resets it, so after no match it holds the last
    /// condition's IsMatchMin result. On a full match it ends false, and with an empty list it is
    /// left as the caller passed it.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsMatch(ChainedItems items, ref bool partMatch)
    {
      bool matched;

      if (this.conditions == null || this.conditions.Count == 0)
      {

        return true;
      }

      if (this.andCondition)
      {
        foreach (PartsSubSetJointCondition condition in this.conditions)
        {
          partMatch = false;

          matched = condition.IsMatch(items);

          if (matched)
          {
            continue;
          }

          partMatch = condition.IsMatchMin(items);

          return false;
        }

        return true;
      }

      foreach (PartsSubSetJointCondition partsSubSetJointCondition in this.conditions)
      {
        partMatch = false;

        matched = partsSubSetJointCondition.IsMatch(items);

        if (!matched)
        {
          partMatch = partsSubSetJointCondition.IsMatchMin(items);
        }
        else
        {

          return true;
        }
      }

      return false;
    }

    /// <summary>
    /// Same AND/OR rule as IsMatch(double), using each condition's chain-based IsMatch.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsMatch(ChainedItems items)
    {
      if (this.conditions == null || this.conditions.Count == 0)
      {

        return true;
      }

      if (this.andCondition)
      {
        foreach (PartsSubSetJointCondition condition in this.conditions)
        {
          if (condition.IsMatch(items))
          {
            continue;
          }

          return false;
        }

        return true;
      }

      foreach (PartsSubSetJointCondition partsSubSetJointCondition in this.conditions)
      {
        if (!partsSubSetJointCondition.IsMatch(items))

          continue;
        return true;
      }

      return false;
    }

    /// <summary>
    /// Order-sensitive: the same conditions in a different order compare unequal, and entries are
    /// compared with PartsSubSetJointCondition.Equals.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public override bool Equals(object target)
    {
      if (target == null)
      {
        return false;
      }

      if (object.ReferenceEquals(this, target))
      {
        return true;
      }

      PartsSubSetJointConditions item = target as PartsSubSetJointConditions;

      if (item == null)
      {

        return false;
      }

      if (this.andCondition != item.andCondition)
      {

        return false;
      }

      if (this.Count != item.Count)
      {

        return false;
      }

      for (int i = 0; i < this.Count; i++)
      {
        PartsSubSetJointCondition otherCondition = item.conditions[i];

        PartsSubSetJointCondition ownCondition = this.conditions[i];

        if (!ownCondition.Equals(otherCondition))
        {

          return false;
        }
      }

      return true;
    }

    /// <summary>
    /// Conditions is assigned only when the list has entries, so an empty list leaves it at the
    /// default set by PartsSubSetJointConditionsInfo.
    /// </summary>
    public PartsSubSetJointConditionsInfo GetPartsSubSetJointConditionsInfo()
    {
      PartsSubSetJointConditionsInfo partsSubSetJointConditionsInfo = new PartsSubSetJointConditionsInfo();

      partsSubSetJointConditionsInfo.AndCondition = this.andCondition;

      List<PartsSubSetJointCondition> partsSubSetJointConditions = this.conditions;

      if (partsSubSetJointConditions != null && partsSubSetJointConditions.Count > 0)
      {
        partsSubSetJointConditionsInfo.Conditions = new List<PartsSubSetJointConditionInfo>();

        for (int i = 0; i < this.conditions.Count; i++)
        {
          partsSubSetJointConditionsInfo.Conditions.Add(this.conditions[i].GetPartsSubSetJointConditionInfo());
        }
      }

      return partsSubSetJointConditionsInfo;
    }

    /// <summary>
    /// Returns false with no change for null info. Otherwise the flag is copied and the list is
    /// replaced by a new one, and a null or empty Conditions leaves it empty.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool SetPartsSubSetJointConditionsInfo(PartsSubSetJointConditionsInfo info)
    {
      if (info == null)
      {
        return false;
      }

      this.andCondition = info.AndCondition;

      this.conditions = new List<PartsSubSetJointCondition>();

      List<PartsSubSetJointConditionInfo> conditions = info.Conditions;

      if (conditions != null && conditions.Count > 0)
      {
        for (int i = 0; i < info.Conditions.Count; i++)
        {
          PartsSubSetJointCondition partsSubSetJointCondition = new PartsSubSetJointCondition();

          partsSubSetJointCondition.SetPartsSubSetJointConditionInfo(info.Conditions[i]);

          this.conditions.Add(partsSubSetJointCondition);
        }
      }

      return true;
    }
  }

}
