/*
 * Holds a single threshold rule made of a limit and an operator symbol, both public fields.
 * IsMatch compares a size against the limit using one of six symbols and returns false for any
 * other, null included. Read and Write store the two fields under key plus ".Limit" and
 * ".Operator". Clone builds an independent copy through Copy.
 */
using System;
using System.Runtime.InteropServices;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	[Serializable]
  public class PartsSubSetPipeCondition
  {
    public double Limit;

    public string ComparisonOperator;

    public PartsSubSetPipeCondition()
    {
    }

    /// <summary>
    /// Overwrites both fields; source must not be null.
    /// </summary>
    public void Copy(PartsSubSetPipeCondition source)
    {
      this.Limit = source.Limit;

      this.ComparisonOperator = source.ComparisonOperator;
    }

    /// <summary>
    /// The new instance shares no state with this one beyond the immutable operator string.
    /// </summary>
    public PartsSubSetPipeCondition Clone()
    {
      PartsSubSetPipeCondition partsSubSetPipeCondition = new PartsSubSetPipeCondition();

      partsSubSetPipeCondition.Copy(this);

      return partsSubSetPipeCondition;
    }

    public void Read(ValleLia.Tools.DictionaryReader reader, string key)
    {
      reader.ReadDouble(key + ".Limit", ref this.Limit);

      reader.ReadString(key + ".Operator", ref this.ComparisonOperator);
    }

    public void Write(ValleLia.Tools.DictionaryWriter writer, string key)
    {
      double limit = this.Limit;

      writer.WriteDouble(key + ".Limit", limit);

      string comparisonOperator = this.ComparisonOperator;
      
      writer.WriteString(key + ".Operator", comparisonOperator);
    }

    /// <summary>
    /// Checks the symbols in a fixed order and returns at the first one equal to
    /// ComparisonOperator, e.g. Limit 100 with "&lt;" matches 80 but not 100.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsMatch(double size)
    {
      bool result = false;

      if (this.ComparisonOperator == "==")
      {
        result = (size == this.Limit);

        return result;
      }

      if (this.ComparisonOperator == "!=")
      {
        result = (size != this.Limit);

        return result;
      }

      if (this.ComparisonOperator == ">")
      {
        result = (size > this.Limit);

        return result;
      }

      if (this.ComparisonOperator == "<")
      {
        result = (size < this.Limit);

        return result;
      }

      if (this.ComparisonOperator == "<=")
      {
        result = (size <= this.Limit);

        return result;
      }

      if (this.ComparisonOperator == ">=")
      {
        result = (size >= this.Limit);

        return result;
      }

      return result;
    }
  }

}
