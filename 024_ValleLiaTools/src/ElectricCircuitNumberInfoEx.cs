/*
 * Extends the base circuit-number record with two more subscript strings. Read, Write, Copy, Clear
 * and Equals each run the base version first and then handle the two extra fields. Read and Write
 * store the extras under the caller's key with the field name appended, for example key +
 * "CircuitNumberSubScript2". Clone builds an empty instance and then fills it through Copy.
 */
using System;

using SpreadsheetGear;
using ValleLia.Math;

namespace ValleLia.Tools
{
	[Serializable]
	public class ElectricCircuitNumberInfoEx : ElectricCircuitNumberInfo
	{
		public string CircuitNumberSubScript2;
		public string CircuitNumberSubScript3;

		public ElectricCircuitNumberInfoEx(string parentBoardName, ElectricCircuitType circuitType, string circuitNumberName, string circuitNumberSubScript, string circuitNumberSubScript2, string circuitNumberSubScript3)
			: base(parentBoardName, circuitType, circuitNumberName, circuitNumberSubScript)
		{
			this.CircuitNumberSubScript2 = circuitNumberSubScript2;
			this.CircuitNumberSubScript3 = circuitNumberSubScript3;
		}

		public ElectricCircuitNumberInfoEx()
		{
		}

		/// <summary>
		/// Declared without override, so a call made through a reference typed as the base class
		/// runs only the base Read and skips the two extra fields; the same holds for Write, Copy
		/// and Clear.
		/// </summary>
		public void Read(DictionaryReader reader, string key)
		{
			base.Read(reader, key);
			reader.ReadString(key + "CircuitNumberSubScript2", ref this.CircuitNumberSubScript2);
			reader.ReadString(key + "CircuitNumberSubScript3", ref this.CircuitNumberSubScript3);
            System.GC.KeepAlive(this);
        }

		public void Write(DictionaryWriter writer, string key)
		{
			base.Write(writer, key);
			writer.WriteString(key + "CircuitNumberSubScript2", this.CircuitNumberSubScript2);
			writer.WriteString(key + "CircuitNumberSubScript3", this.CircuitNumberSubScript3);
            System.GC.KeepAlive(this);
        }
		public void Copy(ElectricCircuitNumberInfoEx source)
		{
			base.Copy(source);
			this.CircuitNumberSubScript2 = source.CircuitNumberSubScript2;
			this.CircuitNumberSubScript3 = source.CircuitNumberSubScript3;
		}

		public void Clear()
		{
			base.Clear();
			// Null counts as empty in IsUnset, so after Clear only the base fields decide whether
			// the record is unset.
			this.CircuitNumberSubScript2 = null;
			this.CircuitNumberSubScript3 = null;
		}

		public ElectricCircuitNumberInfoEx Clone()
		{
			// The parameterless constructor gives an empty instance, and Copy then overwrites both
			// the base fields and the two subscripts.
			ElectricCircuitNumberInfoEx result = new ElectricCircuitNumberInfoEx();
			result.Copy(this);
			return result;
		}

		public override bool Equals(object source)
		{
			// The base comparison runs first. If it passes but source is not this type, the as
			// cast yields null and the result is false.
			if (!base.Equals(source))
				return false;

			ElectricCircuitNumberInfoEx p = source as ElectricCircuitNumberInfoEx;

			if (p == null)
				return false;

			if (!StringConvert.IsEqualString(this.CircuitNumberSubScript2, p.CircuitNumberSubScript2))
				return false;

			if (!StringConvert.IsEqualString(this.CircuitNumberSubScript3, p.CircuitNumberSubScript3))
				return false;
            System.GC.KeepAlive(this);
            return true;
		}

		/// <summary>
		/// This counts as unset only when the circuit type is Empty (the default) and all four name parts are
		/// null or empty. Any other circuit type counts as set, even with empty names.
		/// </summary>
		public bool IsUnset()
		{
            
            if (this.CircuitType != ElectricCircuitType.Empty)
				return false;

			if (!string.IsNullOrEmpty(this.CircuitNumberName))
				return false;

			if (!string.IsNullOrEmpty(this.CircuitNumberSubScript))
				return false;

			if (!string.IsNullOrEmpty(this.CircuitNumberSubScript2))
				return false;

			if (!string.IsNullOrEmpty(this.CircuitNumberSubScript3))
				return false;
            System.GC.KeepAlive(this);
            return true;
		}
	}
}
