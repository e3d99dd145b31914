/*
 * Identifies an electric circuit by parent board name, circuit type, circuit number name and
 * subscript, all held in public fields. Instances are persisted with
 * DictionaryReader/DictionaryWriter under a key prefix the caller supplies, and they are
 * duplicated with Copy and Clone. They are compared as a whole through Equals and GetHashCode,
 * which makes them usable as keys in hashed collections, or partly through the IsEqual overloads,
 * each of which tests a chosen subset of fields.
 */
using System;
using ValleLia.Math;

namespace ValleLia.Tools
{
  [Serializable]
  public class ElectricCircuitNumberInfo
  {
    public string ParentBoardName;
    public ElectricCircuitType CircuitType;
    public string CircuitNumberName;
    public string CircuitNumberSubScript;

    public ElectricCircuitNumberInfo(string parentBoardName, ElectricCircuitType circuitType, string circuitNumberName, string circuitNumberSubScript)
    {
      this.ParentBoardName = parentBoardName;
      this.CircuitType = circuitType;
      this.CircuitNumberName = circuitNumberName;
      this.CircuitNumberSubScript = circuitNumberSubScript;
    }

    public ElectricCircuitNumberInfo()
    {
    }

    /// <summary>
    /// Reads straight into the fields by ref, so a field keeps its current value unless the reader
    /// writes to it. The names are key + field name, for example "C1.ParentBoardName".
    /// </summary>
    public void Read(DictionaryReader reader, string key)
    {
      reader.ReadString(key + "ParentBoardName", ref this.ParentBoardName);
      reader.ReadEnum<ElectricCircuitType>(key + "CircuitType", ref this.CircuitType);
      reader.ReadString(key + "CircuitNumberName", ref this.CircuitNumberName);
      reader.ReadString(key + "CircuitNumberSubScript", ref this.CircuitNumberSubScript);
      GC.KeepAlive((object) this);
    }

    public void Write(DictionaryWriter writer, string key)
    {
      writer.WriteString(key + "ParentBoardName", this.ParentBoardName);
      writer.WriteEnum<ElectricCircuitType>(key + "CircuitType", this.CircuitType);
      writer.WriteString(key + "CircuitNumberName", this.CircuitNumberName);
      writer.WriteString(key + "CircuitNumberSubScript", this.CircuitNumberSubScript);
      GC.KeepAlive((object) this);
    }

    public void Copy(ElectricCircuitNumberInfo source)
    {
      this.ParentBoardName = source.ParentBoardName;
      this.CircuitType = source.CircuitType;
      this.CircuitNumberName = source.CircuitNumberName;
      this.CircuitNumberSubScript = source.CircuitNumberSubScript;
    }

    /// <summary>
    /// Resets to the state in which no circuit is set: null strings and ElectricCircuitType.Empty.
    /// </summary>
    public void Clear()
    {
      this.ParentBoardName = (string) null;
      this.CircuitType = ElectricCircuitType.Empty;
      this.CircuitNumberName = (string) null;
      this.CircuitNumberSubScript = (string) null;
    }

    public ElectricCircuitNumberInfo Clone()
    {
      return new ElectricCircuitNumberInfo()
      {
        ParentBoardName = this.ParentBoardName,
        CircuitType = this.CircuitType,
        CircuitNumberName = this.CircuitNumberName,
        CircuitNumberSubScript = this.CircuitNumberSubScript
      };
    }

    /// <summary>
    /// Null and empty strings are both hashed as "", so a null field does not throw. The four
    /// hashes are combined with XOR, which ignores order, so swapping the board name and the
    /// circuit number name gives the same hash.
    /// </summary>
    public override int GetHashCode()
    {
      string str1 = !string.IsNullOrEmpty(this.ParentBoardName) ? this.ParentBoardName : "";
      string str2 = !string.IsNullOrEmpty(this.CircuitNumberName) ? this.CircuitNumberName : "";
      string circuitNumberSubScript = this.CircuitNumberSubScript;
      string str3 = !string.IsNullOrEmpty(circuitNumberSubScript) ? circuitNumberSubScript : "";
      int hashCode1 = str1.GetHashCode();
      int hashCode2 = this.CircuitType.GetHashCode();
      int hashCode3 = str2.GetHashCode();
      int hashCode4 = str3.GetHashCode();
      GC.KeepAlive((object) this);
      return hashCode4 ^ hashCode3 ^ hashCode2 ^ hashCode1;
    }

    /// <summary>
    /// A null-aware comparison: two nulls are equal, exactly one null is not, and otherwise the
    /// instance Equals decides. The null tests here are reference checks, since this class declares
    /// no operators.
    /// </summary>
    public static bool Equals(ElectricCircuitNumberInfo sourceA, ElectricCircuitNumberInfo sourceB)
    {
      if (((object) sourceA == null) != ((object) sourceB == null))
        return false;
      if (sourceA == null)
        return true;
      return sourceA.Equals((object) sourceB);
    }

    /// <summary>
    /// All four fields must match, and the strings are compared through
    /// StringConvert.IsEqualString. A null argument, or one that is not an
    /// ElectricCircuitNumberInfo, returns false.
    /// </summary>
    public override bool Equals(object source)
    {
      if (!(source is ElectricCircuitNumberInfo circuitNumberInfo))
        return false;
      return StringConvert.IsEqualString(this.ParentBoardName, circuitNumberInfo.ParentBoardName) && StringConvert.IsEqualString(this.CircuitNumberName, circuitNumberInfo.CircuitNumberName) && StringConvert.IsEqualString(this.CircuitNumberSubScript, circuitNumberInfo.CircuitNumberSubScript) && this.CircuitType == circuitNumberInfo.CircuitType;
    }

    /// <summary>
    /// Each IsEqual overload compares only the fields it names. This one skips the subscript, so
    /// circuit "1" with subscript "a" matches a query for the same board, "1" and the same type.
    /// </summary>
    public bool IsEqual(string parentBoardName, string circuitNumberName, ElectricCircuitType circuitType)
    {
      return StringConvert.IsEqualString(this.ParentBoardName, parentBoardName) && StringConvert.IsEqualString(this.CircuitNumberName, circuitNumberName) && this.CircuitType == circuitType;
    }

    public bool IsEqual(string circuitNumberName, string circuitNumberSubScript)
    {
      if (!StringConvert.IsEqualString(this.CircuitNumberName, circuitNumberName) || !StringConvert.IsEqualString(this.CircuitNumberSubScript, circuitNumberSubScript))
        return false;
      GC.KeepAlive((object) this);
      return true;
    }

    public bool IsEqual(ElectricCircuitType circuitType, string circuitNumberName)
    {
      if (this.CircuitType != circuitType || !StringConvert.IsEqualString(this.CircuitNumberName, circuitNumberName))
        return false;
      GC.KeepAlive((object) this);
      return true;
    }

    public bool IsEqual(
      ElectricCircuitType circuitType,
      string circuitNumberName,
      string circuitNumberSubScript)
    {
      if (this.CircuitType != circuitType || !StringConvert.IsEqualString(this.CircuitNumberName, circuitNumberName) || !StringConvert.IsEqualString(this.CircuitNumberSubScript, circuitNumberSubScript))
        return false;
      GC.KeepAlive((object) this);
      return true;
    }

    /// <summary>
    /// Matches on the circuit number name alone. Board, type and subscript are ignored.
    /// </summary>
    public bool IsEqual(string circuitNumberName)
    {
      if (!StringConvert.IsEqualString(this.CircuitNumberName, circuitNumberName))
        return false;
      GC.KeepAlive((object) this);
      return true;
    }
  }
}
