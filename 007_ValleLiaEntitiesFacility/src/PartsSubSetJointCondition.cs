/*
 * Holds one serializable joint rule that compares two operands using an operator stored as a text
 * symbol, and evaluates it against a chain of items. Each operand is chosen by a DataType and a
 * number. Number resolves to the limit. Size and Size1 resolve to the largest Value1 across the
 * chain, or the smallest in the Min path. Size2 does the same with Value2, and ConnectedType
 * parses one item's connect type name. IsMatch(items) uses the largest sizes and IsMatchMin the
 * smallest, and the ref overload runs the second only when the first fails. The same six fields
 * are persisted under key suffixes, copied, compared, mapped to and from
 * PartsSubSetJointConditionInfo, and rendered as display text.
 */
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.Facility
{
	[Serializable]
  public class PartsSubSetJointCondition
  {
    /// <summary>
    /// First operand selector; together with numberA it decides what StringToDouble resolves and
    /// what GetString shows.
    /// </summary>
    private PartsSubSetJointCondition.DataType targetA;

    /// <summary>
    /// Item number for operand A; GetString treats it as 1-based (1 to 20 gives a circled numeral),
    /// and ConnectedType narrows it to short to pick an item.
    /// </summary>
    private int numberA;

    private PartsSubSetJointCondition.DataType targetB;

    private int numberB;

    /// <summary>
    /// Threshold shared by both operands: whichever side is DataType.Number takes this value, and
    /// IsMatch(double) compares against it directly.
    /// </summary>
    private double limit;

    /// <summary>
    /// Expected to be one of the six symbols from GetOperatorArray; any other value, null included,
    /// makes every IsMatch overload return false and GetOperatorString return its fallback label.
    /// </summary>
    private string comparisonOperator;

    /// <summary>
    /// Twenty circled numerals; GetString picks entry no - 1, so valid item numbers run from 1 to
    /// 20.
    /// </summary>
    public const string ChainNumbers = "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";

    /// <summary>
    /// Used by PartsSubSetJointConditions.Copy to duplicate each entry; source must not be null,
    /// since Copy reads its fields directly.
    /// </summary>
    public PartsSubSetJointCondition(PartsSubSetJointCondition source)
    {
      this.Copy(source);
    }

    public PartsSubSetJointCondition()
    {
    }

    public PartsSubSetJointCondition.DataType TargetA
    {
      get
      {
        return this.targetA;
      }
      set
      {
        this.targetA = value;
      }
    }

    public int NumberA
    {
      get
      {
        return this.numberA;
      }
      set
      {
        this.numberA = value;
      }
    }

    public PartsSubSetJointCondition.DataType TargetB
    {
      get
      {
        return this.targetB;
      }
      set
      {
        this.targetB = value;
      }
    }

    public int NumberB
    {
      get
      {
        return this.numberB;
      }
      set
      {
        this.numberB = value;
      }
    }

    public double Limit
    {
      get
      {
        return this.limit;
      }
      set
      {
        this.limit = value;
      }
    }

    public string ComparisonOperator
    {
      get
      {
        return this.comparisonOperator;
      }
      set
      {
        this.comparisonOperator = value;
      }
    }

    /// <summary>
    /// Label for operand A; unit is appended only when targetA is Number, e.g. limit 65 and unit
    /// "mm" give "65mm".
    /// </summary>
    public string get_StringA(string unit)
    {
      return this.GetString(this.targetA, this.numberA, this.limit, unit);
    }

    /// <summary>
    /// Operand B counterpart of get_StringA, written as condition[unit] in C#; IndexerName only
    /// sets the name StringB that the indexer carries in metadata.
    /// </summary>
    [IndexerName("StringB")]
    public string this[string unit]
    {
      get
      {
        return this.GetString(this.targetB, this.numberB, this.limit, unit);
      }
    }

    public string StringOperator
    {
      get
      {
        return this.GetOperatorString();
      }
    }

    /// <summary>
    /// Overwrites all six fields with those of source; source must not be null.
    /// </summary>
    public void Copy(PartsSubSetJointCondition source)
    {
      this.targetA = source.targetA;

      this.numberA = source.numberA;

      this.targetB = source.targetB;

      this.numberB = source.numberB;

      this.limit = source.limit;

      this.comparisonOperator = source.comparisonOperator;
    }

    /// <summary>
    /// Reads each field from key plus a fixed suffix, e.g. key "J.0" reads "J.0.TargetA"; the
    /// suffixes must stay identical to those in Write, and the operator is kept under ".Operator".
    /// </summary>
    public void Read(ValleLia.Tools.DictionaryReader reader, string key)
    {
      reader.ReadEnum<PartsSubSetJointCondition.DataType>(key + ".TargetA", ref this.targetA);

      reader.ReadInt32(key + ".NumberA", ref this.numberA);

      reader.ReadEnum<PartsSubSetJointCondition.DataType>(key + ".TargetB", ref this.targetB);

      reader.ReadInt32(key + ".NumberB", ref this.numberB);

      reader.ReadDouble(key + ".Limit", ref this.limit);

      reader.ReadString(key + ".Operator", ref this.comparisonOperator);
    }

    /// <summary>
    /// Writes the same six suffixed entries that Read expects, in the same order.
    /// </summary>
    public void Write(ValleLia.Tools.DictionaryWriter writer, string key)
    {
      PartsSubSetJointCondition.DataType dataType = this.targetA;

      writer.WriteEnum<PartsSubSetJointCondition.DataType>(key + ".TargetA", dataType);

      int number = this.numberA;

      writer.WriteInt32(key + ".NumberA", number);

      dataType = this.targetB;

      writer.WriteEnum<PartsSubSetJointCondition.DataType>(key + ".TargetB", dataType);

      number = this.numberB;

      writer.WriteInt32(key + ".NumberB", number);

      double limitValue = this.limit;

      writer.WriteDouble(key + ".Limit", limitValue);

      string operatorText = this.comparisonOperator;

      writer.WriteString(key + ".Operator", operatorText);
    }

    /// <summary>
    /// Display labels in the same index order as GetOperatorArray, so entry i of one pairs with
    /// entry i of the other and with the mapping in GetOperatorString; reordering one array alone
    /// breaks that pairing.
    /// </summary>
    public static string[] GetOperatorStringArray()
    {
      string[] strArrays = new string[] { "と同じ", "と異なる", "より大きい", "より小さい", "以下", "以上" };

      return strArrays;
    }

    /// <summary>
    /// Operator symbols the IsMatch methods recognize; a new array is built on each call, so
    /// callers may change it freely.
    /// </summary>
    public static string[] GetOperatorArray()
    {
      string[] strArrays = new string[] { "==", "!=", ">", "<", "<=", ">=" };
      return strArrays;
    }

    /// <summary>
    /// Compares size against limit alone and ignores both operand selectors, e.g. limit 65 with
    /// "&gt;=" matches 80 but not 50.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsMatch(double size)
    {
      double limitValue = this.limit;

      if (this.comparisonOperator == "==")
      {

        return (size == limitValue);
      }

      if (this.comparisonOperator == "!=")
      {

        return (size != limitValue);
      }

      if (this.comparisonOperator == ">")
      {

        return (size > limitValue);
      }

      if (this.comparisonOperator == "<")
      {

        return (size < limitValue);
      }

      if (this.comparisonOperator == "<=")
      {

        return (size <= limitValue);
      }

      if (this.comparisonOperator == ">=")
      {

        return (size >= limitValue);
      }

      return false;
    }

    /// <summary>
    /// Evaluates with the chain's largest sizes first; partMatch is reset to false and filled from
    /// IsMatchMin only when that fails, so it tells whether the smallest sizes would satisfy the
    /// rule.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsMatch(ChainedItems items, ref bool partMatch)
    {
      partMatch = false;

      bool fullMatch = this.IsMatch(items);

      if (!fullMatch)
      {
        partMatch = this.IsMatchMin(items);
      }

      return fullMatch;
    }

    /// <summary>
    /// Resolves both operands from the largest sizes in the chain and applies the operator; e.g.
    /// after SetMaxCondition(65), items with Value1 of 50 and 80 give valueA 80 and valueB 65, so
    /// "&gt;=" returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsMatch(ChainedItems items)
    {
      double valueA = 0;

      double valueB = 0;

      // Both StringToDouble paths return true, so the operator is always applied once both values
      // are resolved.
      if (this.StringToDouble(this.targetA, this.numberA, items, ref valueA) && this.StringToDouble(this.targetB, this.numberB, items, ref valueB))
      {
        if (this.comparisonOperator == "==")
        {

          return (valueA == valueB);
        }

        if (this.comparisonOperator == "!=")
        {

          return (valueA != valueB);
        }

        if (this.comparisonOperator == ">")
        {

          return (valueA > valueB);
        }

        if (this.comparisonOperator == "<")
        {

          return (valueA < valueB);
        }

        if (this.comparisonOperator == "<=")
        {

          return (valueA <= valueB);
        }

        if (this.comparisonOperator == ">=")
        {

          return (valueA >= valueB);
        }

      }

      return false;
    }

    /// <summary>
    /// Same comparison as IsMatch(items) but with the smallest sizes; in the example above valueA
    /// becomes 50, and 50 "&gt;=" 65 fails.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool IsMatchMin(ChainedItems items)
    {
      double valueA = 0;

      double valueB = 0;

      if (this.StringToDoubleMin(this.targetA, this.numberA, items, ref valueA) && this.StringToDoubleMin(this.targetB, this.numberB, items, ref valueB))
      {
        if (this.comparisonOperator == "==")
        {

          return (valueA == valueB);
        }

        if (this.comparisonOperator == "!=")
        {

          return (valueA != valueB);
        }

        if (this.comparisonOperator == ">")
        {

          return (valueA > valueB);
        }

        if (this.comparisonOperator == "<")
        {

          return (valueA < valueB);
        }

        if (this.comparisonOperator == "<=")
        {

          return (valueA <= valueB);
        }

        if (this.comparisonOperator == ">=")
        {

          return (valueA >= valueB);
        }

      }

      return false;
    }

    /// <summary>
    /// Builds "largest Value1 &gt;= size": A is Size with number 1, and B is Number, so it resolves
    /// to limit; numberB keeps its previous value.
    /// </summary>
    public void SetMaxCondition(double size)
    {
      this.targetA = PartsSubSetJointCondition.DataType.Size;

      this.numberA = 1;

      this.targetB = PartsSubSetJointCondition.DataType.Number;

      this.limit = size;

      this.comparisonOperator = ">=";
    }

    /// <summary>
    /// Same shape as SetMaxCondition with "&lt;=", so the largest Value1 must not exceed size.
    /// </summary>
    public void SetMinCondition(double size)
    {
      this.targetA = PartsSubSetJointCondition.DataType.Size;

      this.numberA = 1;

      this.targetB = PartsSubSetJointCondition.DataType.Number;

      this.limit = size;

      this.comparisonOperator = "<=";
    }

    /// <summary>
    /// Joins the A label, the B label and the operator label around the particle in the format;
    /// unit is empty here, so a Number operand shows the bare limit.
    /// </summary>
    public override string ToString()
    {
      string textA = this.GetString(this.targetA, this.numberA, this.limit, "");

      string textB = this.GetString(this.targetB, this.numberB, this.limit, "");

      string operatorString = this.GetOperatorString();

      string text = string.Format("{0}が{1}{2}", textA, textB, operatorString);

      return text;
    }

    /// <summary>
    /// Maps each symbol to the label at the same index in GetOperatorStringArray; unknown symbols
    /// get the same fallback label that GetString uses.
    /// </summary>
    public string GetOperatorString()
    {
      if (this.comparisonOperator == "==")
      {

        return "と同じ";
      }

      if (this.comparisonOperator == "!=")
      {

        return "と異なる";
      }

      if (this.comparisonOperator == ">")
      {

        return "より大きい";
      }

      if (this.comparisonOperator == "<")
      {

        return "より小さい";
      }

      if (this.comparisonOperator == "<=")
      {

        return "以下";
      }

      if (this.comparisonOperator == ">=")
      {

        return "以上";
      }

      return "不明";
    }

    /// <summary>
    /// Compares field by field and returns false at the first difference; a
    /// non-PartsSubSetJointCondition target is never equal.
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

      PartsSubSetJointCondition item = target as PartsSubSetJointCondition;

      if (item == null)
      {
        return false;
      }

      if (this.targetA != item.targetA)
      {

        return false;
      }

      if (this.numberA != item.numberA)
      {

        return false;
      }

      if (this.targetB != item.targetB)
      {

        return false;
      }

      if (this.numberB != item.numberB)
      {

        return false;
      }

      if (this.limit != item.limit)
      {

        return false;
      }

      string otherOperator = item.comparisonOperator;

      if (this.comparisonOperator != otherOperator)
      {

        return false;
      }

      return true;
    }

    /// <summary>
    /// Converts DataType values by member name through ToString and Enum.Parse, so both enums must
    /// keep matching names; a name missing from the other enum makes Enum.Parse throw
    /// ArgumentException.
    /// </summary>
    public PartsSubSetJointConditionInfo GetPartsSubSetJointConditionInfo()
    {
      PartsSubSetJointConditionInfo partsSubSetJointConditionInfo = new PartsSubSetJointConditionInfo();

      partsSubSetJointConditionInfo.TargetA = (PartsSubSetJointConditionInfo.DataType)Enum.Parse(typeof(PartsSubSetJointConditionInfo.DataType), this.targetA.ToString());

      partsSubSetJointConditionInfo.TargetB = (PartsSubSetJointConditionInfo.DataType)Enum.Parse(typeof(PartsSubSetJointConditionInfo.DataType), this.targetB.ToString());

      partsSubSetJointConditionInfo.NumberA = this.numberA;

      partsSubSetJointConditionInfo.NumberB = this.numberB;

      partsSubSetJointConditionInfo.Limit = this.limit;

      partsSubSetJointConditionInfo.ComparisonOperator = this.comparisonOperator;

      return partsSubSetJointConditionInfo;
    }

    /// <summary>
    /// Returns false and leaves every field untouched for null info; otherwise maps the names back
    /// the same way as GetPartsSubSetJointConditionInfo and returns true.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    public bool SetPartsSubSetJointConditionInfo(PartsSubSetJointConditionInfo info)
    {
      if (info == null)
      {
        return false;
      }

      this.targetA = (PartsSubSetJointCondition.DataType)Enum.Parse(typeof(PartsSubSetJointCondition.DataType), info.TargetA.ToString());

      this.targetB = (PartsSubSetJointCondition.DataType)Enum.Parse(typeof(PartsSubSetJointCondition.DataType), info.TargetB.ToString());

      this.numberA = info.NumberA;

      this.numberB = info.NumberB;

      this.limit = info.Limit;

      this.comparisonOperator = info.ComparisonOperator;

      return true;
    }

    /// <summary>
    /// Resolves one operand to a number. Number short-circuits to limit before the chain is read.
    /// Otherwise the maxima of Value1 and Value2 start at 0, so a null or empty chain gives 0, and
    /// negative sizes never pull the result below 0.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool StringToDouble(PartsSubSetJointCondition.DataType dataType, int targetNumber, ChainedItems items, ref double value)
    {
      if (dataType == PartsSubSetJointCondition.DataType.Number)
      {
        value = this.limit;

        return true;
      }

      double size1 = 0;

      double size2 = 0;

      if (items != null && items.Count > 0)
      {
        foreach (ChainedItem chainedItem in items.Dictionary.Values)
        {
          size1 = System.Math.Max(size1, chainedItem.Size.Value1);

          size2 = System.Math.Max(size2, chainedItem.Size.Value2);
        }
      }

      // Size and Size1 share the Value1 maximum; targetNumber is not used for sizes, so the
      // operand is the chain-wide value rather than that of one item.
      switch (dataType)
      {
        case PartsSubSetJointCondition.DataType.Size:
        case PartsSubSetJointCondition.DataType.Size1:
          {
            value = size1;

            break;
          }
        case PartsSubSetJointCondition.DataType.Size2:
          {
            value = size2;

            break;
          }
        default:
          {
            // Only ConnectedType is handled here; for any other value, value keeps what the caller
            // passed in, which is 0 from both IsMatch paths.
            if (dataType != PartsSubSetJointCondition.DataType.ConnectedType)
            {

              break;
            }

            // Looks up the item by targetNumber narrowed to short and parses its connect type name
            // as a double.
            value = StringConvert.ToDouble(items[(short)targetNumber].ConnectTypeName);

            break;
          }
      }

      return true;
    }

    /// <summary>
    /// Like StringToDouble, but keeps the minimum. A running value of 0 counts as not yet set, so
    /// the next item's value replaces it instead of being compared: Value1 of 0, 40 and 30 gives 0,
    /// then 40, then 30.
    /// </summary>
    [return: MarshalAs(UnmanagedType.U1)]
    private bool StringToDoubleMin(PartsSubSetJointCondition.DataType dataType, int targetNumber, ChainedItems items, ref double value)
    {
      if (dataType == PartsSubSetJointCondition.DataType.Number)
      {
        value = this.limit;

        return true;
      }

      double size1 = 0;

      double size2 = 0;

      if (items != null && items.Count > 0)
      {
        foreach (ChainedItem chainedItem in items.Dictionary.Values)
        {
          if (size1 != 0)
          {
            size1 = System.Math.Min(size1, chainedItem.Size.Value1);
          }
          else
          {
            size1 = chainedItem.Size.Value1;
          }

          if (size2 != 0)
          {
            size2 = System.Math.Min(size2, chainedItem.Size.Value2);
          }
          else
          {
            size2 = chainedItem.Size.Value2;
          }
        }
      }

      switch (dataType)
      {
        case PartsSubSetJointCondition.DataType.Size:
        case PartsSubSetJointCondition.DataType.Size1:
          {
            value = size1;

            break;
          }
        case PartsSubSetJointCondition.DataType.Size2:
          {
            value = size2;

            break;
          }
        default:
          {
            if (dataType != PartsSubSetJointCondition.DataType.ConnectedType)
            {

              break;
            }

            value = StringConvert.ToDouble(items[(short)targetNumber].ConnectTypeName);

            break;
          }
      }

      return true;
    }

    /// <summary>
    /// Builds the display label for one operand. Number shows the limit (not no) followed by unit,
    /// and Size shows a fixed label with no numeral. Size1 and Size2 append the circled numeral for
    /// no, e.g. no 3 gives index 2 and the third numeral. A no outside 1 to 20, and ConnectedType,
    /// fall through to the fallback label.
    /// </summary>
    private string GetString(PartsSubSetJointCondition.DataType type, int no, double limit, string unit)
    {
      switch (type)
      {
        case PartsSubSetJointCondition.DataType.Number:
          {
            double limitValue = limit;

            string text = string.Concat(limitValue.ToString(), unit);

            return text;
          }
        case PartsSubSetJointCondition.DataType.Size:
          {
            return "サイズ";
          }
        case PartsSubSetJointCondition.DataType.Size1:
          {
            int index1 = no - 1;

            // Index 0 to 19 covers the twenty numerals, so indexing the string stays in range.
            if (index1 < 0 || index1 > 19)
            {

              break;
            }
            string chainNumbers = "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";

            string size1Name = string.Concat("サイズ1", chainNumbers[index1]);

            return size1Name;
          }
        default:
          {
            if (type == PartsSubSetJointCondition.DataType.Size2)
            {
              int index2 = no - 1;

              if (index2 >= 0 && index2 <= 19)
              {
                string chainNumbers2 = "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳";

                string size2Name = string.Concat("サイズ2", chainNumbers2[index2]);

                return size2Name;
              }
            }

            break;
          }
      }

      return "不明";
    }

    /// <summary>
    /// Number is a constant operand taken from the limit; Size and Size1 both read Value1, Size2
    /// reads Value2, and ConnectedType reads one item's connect type name. Names are matched
    /// against PartsSubSetJointConditionInfo.DataType by name.
    /// </summary>
    public enum DataType
    {
      Number,
      Size,
      Size1,
      Size2,
      ConnectedType
    }
  }

}
