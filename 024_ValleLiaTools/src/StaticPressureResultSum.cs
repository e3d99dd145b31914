/*
 * Groups several StaticPressureResult entries into one row so they can be shown and edited
 * together. The first entry in the list is the representative: most properties, the size checks
 * and the duct test read only results[0], so every call needs at least one entry, which the
 * constructor supplies. Add appends further entries. Name, pressure and hide edits are pushed to
 * each entry, while OverwriteLength changes only the first so that the summed length hits a
 * target. GetAllLength and GetPressure combine all entries, and ObjectNameByPanel builds the label
 * shown for the group.
 */
using ValleLia.Math;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Tools;
public class StaticPressureResultSum
{
	/// <summary>
	/// Starts with the constructor's argument; Results hands out this same list, so changes made
	/// through it change the group.
	/// </summary>
	private List<StaticPressureResult> results;

	private bool overwritedPressure;

	private double overwritePressure;

	private bool overwritedName;

	private string overwriteName;

	private string keyID;

	/// <summary>
	/// Identifiers compared by HaveSameID; the constructor leaves it empty and nothing in this
	/// class adds to it.
	/// </summary>
	public List<uint> Ids;

	public int Count
	{
		get
		{
			int count = results.Count;
			GC.KeepAlive(this);
			return count;
		}
	}

	public string ObjectName
	{
		get
		{
			string objectName = results[0].ObjectName;
			GC.KeepAlive(this);
			return objectName;
		}
	}

	/// <summary>
	/// Uses the group-level name when overwritedName is set, otherwise the first entry's name.
	/// </summary>
	public string DisplayName
	{
		get
		{
			string result;
			if (overwritedName)
			{
				result = overwriteName;
			}
			else
			{
				result = results[0].DisplayName;
			}
			GC.KeepAlive(this);
			return result;
		}
	}

	public double Velocity
	{
		get
		{
			double velocity = results[0].Velocity;
			GC.KeepAlive(this);
			return velocity;
		}
	}

	public bool IsSetAirVolume
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool isSetAirVolume = results[0].IsSetAirVolume;
			GC.KeepAlive(this);
			return isSetAirVolume;
		}
	}

	public double AirVolume
	{
		get
		{
			double airVolume = results[0].AirVolume;
			GC.KeepAlive(this);
			return airVolume;
		}
	}

	public bool UnfixedSize
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool unfixedSize = results[0].UnfixedSize;
			GC.KeepAlive(this);
			return unfixedSize;
		}
	}

	public double W
	{
		get
		{
			double w = results[0].W;
			GC.KeepAlive(this);
			return w;
		}
	}

	public double H
	{
		get
		{
			double h = results[0].H;
			GC.KeepAlive(this);
			return h;
		}
	}

	public double D
	{
		get
		{
			double d = results[0].D;
			GC.KeepAlive(this);
			return d;
		}
	}

	public string SizeFormattedText
	{
		get
		{
			string sizeFormattedText = results[0].SizeFormattedText;
			GC.KeepAlive(this);
			return sizeFormattedText;
		}
	}

	public bool WithBracketsSizeTextOnExcel
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool withBracketsSizeTextOnExcel = results[0].WithBracketsSizeTextOnExcel;
			GC.KeepAlive(this);
			return withBracketsSizeTextOnExcel;
		}
	}

	/// <summary>
	/// PressureLossUnit and Coefficient both return the same group-level value when
	/// overwritedPressure is set.
	/// </summary>
	public double PressureLossUnit
	{
		get
		{
			double result;
			if (overwritedPressure)
			{
				result = overwritePressure;
			}
			else
			{
				result = results[0].PressureLossUnit;
			}
			GC.KeepAlive(this);
			return result;
		}
	}

	public double DefaultPressureLossUnit
	{
		get
		{
			double defaultPressureLossUnit = results[0].DefaultPressureLossUnit;
			GC.KeepAlive(this);
			return defaultPressureLossUnit;
		}
	}

	public double Coefficient
	{
		get
		{
			double result;
			if (overwritedPressure)
			{
				result = overwritePressure;
			}
			else
			{
				result = results[0].Coefficient;
			}
			GC.KeepAlive(this);
			return result;
		}
	}

	public double DefaultCoefficient
	{
		get
		{
			double defaultCoefficient = results[0].DefaultCoefficient;
			GC.KeepAlive(this);
			return defaultCoefficient;
		}
	}

	/// <summary>
	/// A non-duct group whose Count is not 1 gets a "×Count" suffix; ducts and single entries do
	/// not. In both branches the first entry decides the form, checked in order: unfixed size
	/// (marker text, no count), empty size, rectangular, then round. Example: three non-duct
	/// entries named Grille, rectangular 300×200 with no formatted text, give "Grille (300×200)
	/// ×3", because panel size text is always bracketed.
	/// </summary>
	public string ObjectNameByPanel
	{
		get
		{
			if (!IsDuct() && Count != 1)
			{
				if (results[0].UnfixedSize)
				{
					string result = $"{DisplayName} (サイズ未定)";
					GC.KeepAlive(this);
					return result;
				}
				if (results[0].IsSizeEmpty())
				{
					string result2 = $"{DisplayName} ×{Count}";
					GC.KeepAlive(this);
					return result2;
				}
				if (results[0].IsRectSize())
				{
					string result3 = $"{DisplayName} {GetRectSizeString(isPanel: true)} ×{Count}";
					GC.KeepAlive(this);
					return result3;
				}
				string result4 = $"{DisplayName} {GetCircleSizeString(isPanel: true)} ×{Count}";
				GC.KeepAlive(this);
				return result4;
			}
			// Ducts and single entries take the same checks in the same order, without the count
			// suffix.
			if (results[0].UnfixedSize)
			{
				string result5 = DisplayName + " (サイズ未定)";
				GC.KeepAlive(this);
				return result5;
			}
			if (results[0].IsSizeEmpty())
			{
				string result6 = $"{DisplayName}";
				GC.KeepAlive(this);
				return result6;
			}
			if (results[0].IsRectSize())
			{
				string result7 = DisplayName + " " + GetRectSizeString(isPanel: true);
				GC.KeepAlive(this);
				return result7;
			}
			string result8 = DisplayName + " " + GetCircleSizeString(isPanel: true);
			GC.KeepAlive(this);
			return result8;
		}
	}

	public string Remark
	{
		get
		{
			string remark = results[0].Remark;
			GC.KeepAlive(this);
			return remark;
		}
	}

	public string KeyID
	{
		get
		{
			return keyID;
		}
		set
		{
			keyID = value;
		}
	}

	public bool Hide
	{
		[return: MarshalAs(UnmanagedType.U1)]
		get
		{
			bool hide = results[0].Hide;
			GC.KeepAlive(this);
			return hide;
		}
	}

	public StaticPressureResult.ResultTypes ResultType
	{
		get
		{
			StaticPressureResult.ResultTypes resultType = results[0].ResultType;
			GC.KeepAlive(this);
			return resultType;
		}
	}

	public List<StaticPressureResult> Results => results;

	/// <summary>
	/// Wraps one result; the list is never empty right after construction, which the results[0]
	/// reads rely on.
	/// </summary>
	public StaticPressureResultSum(StaticPressureResult result)
	{
		List<StaticPressureResult> list = new List<StaticPressureResult>();
		results = list;
		list.Add(result);
		Ids = new List<uint>();
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsDuct()
	{
		bool result = results[0].IsDuct();
		GC.KeepAlive(this);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsRectSize()
	{
		bool result = results[0].IsRectSize();
		GC.KeepAlive(this);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsSizeEmpty()
	{
		bool result = results[0].IsSizeEmpty();
		GC.KeepAlive(this);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsOverwritedPressure()
	{
		// Ducts are checked for an overwritten pressure loss per unit and other kinds for an
		// overwritten coefficient, the same split OverwritePressure uses when writing.
		bool result = ((!IsDuct()) ? results[0].IsOverwritedCoefficient() : results[0].IsOverwritedPressureLossUnit());
		GC.KeepAlive(this);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsOverwritedLength()
	{
		// Scans every entry rather than only the first, returning true at the first overwritten
		// length and false for a group with none.
		using (List<StaticPressureResult>.Enumerator enumerator = results.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				if (enumerator.Current.IsOverwritedLength())
				{
					GC.KeepAlive(this);
					return true;
				}
			}
		}
		return false;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsOverwritedName()
	{
		// Read from the first member, as IsOverwritedPressure does, so a group built anew from
		// renamed results also reports the rename.
		bool result = results[0].IsOverwritedName();
		GC.KeepAlive(this);
		return result;
	}

	[return: MarshalAs(UnmanagedType.U1)]
	public bool IsSameType(StaticPressureResult result)
	{
		bool result2 = results[0].IsSameType(result);
		GC.KeepAlive(this);
		return result2;
	}

	/// <summary>
	/// Writes the same value to every entry: as pressure loss per unit when the first entry is a
	/// duct, otherwise as coefficient.
	/// </summary>
	public void OverwritePressure(double pressure)
	{
		Calc.Round(pressure, 2);
		if (IsDuct())
		{
			using List<StaticPressureResult>.Enumerator enumerator = results.GetEnumerator();
			while (enumerator.MoveNext())
			{
				enumerator.Current.OverwritePressureLossUnit(pressure);
			}
		}
		else
		{
			using List<StaticPressureResult>.Enumerator enumerator2 = results.GetEnumerator();
			while (enumerator2.MoveNext())
			{
				enumerator2.Current.OverwriteCoefficient(pressure);
			}
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Unlike OverwritePressure, this tests each entry's own IsDuct, so each entry clears the value
	/// that matches its kind.
	/// </summary>
	public void ClearOverwritePressure()
	{
		using (List<StaticPressureResult>.Enumerator enumerator = results.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				StaticPressureResult current = enumerator.Current;
				if (current.IsDuct())
				{
					current.ClearOverwritePressureLossUnit();
				}
				else
				{
					current.ClearOverwriteCoefficient();
				}
			}
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Only duct groups take a length; for other kinds the call does nothing. The target is rounded
	/// to three places, and its difference from the rounded sum goes to the first entry alone, so
	/// the group total matches while the other entries keep their lengths. Example: entries of 1.2
	/// and 0.8 with target 2.5 sum to 2.0, so the first becomes 1.2 + 0.5 = 1.7.
	/// </summary>
	public void OverwriteLength(double length)
	{
		double target = Calc.Round(length, 3);
		if (IsDuct())
		{
			double total = 0.0;
			using (List<StaticPressureResult>.Enumerator enumerator = results.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					total = enumerator.Current.Length + total;
				}
			}
			double roundedTotal = Calc.Round(total, 3);
			double length2 = results[0].Length + (target - roundedTotal);
			results[0].OverwriteLength(length2);
		}
		GC.KeepAlive(this);
	}

	public void ClearOverwriteLength()
	{
		using (List<StaticPressureResult>.Enumerator enumerator = results.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				enumerator.Current.ClearOverwriteLength();
			}
		}
		GC.KeepAlive(this);
	}

	public void OverwriteName(string newName)
	{
		using (List<StaticPressureResult>.Enumerator enumerator = results.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				enumerator.Current.OverwriteName(newName);
			}
		}
		GC.KeepAlive(this);
	}

	public void ClearOverwriteName()
	{
		using (List<StaticPressureResult>.Enumerator enumerator = results.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				enumerator.Current.ClearOverwriteName();
			}
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Sets every entry, while the Hide getter reads only the first.
	/// </summary>
	public void SetHide([MarshalAs(UnmanagedType.U1)] bool hide)
	{
		using (List<StaticPressureResult>.Enumerator enumerator = results.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				enumerator.Current.Hide = hide;
			}
		}
		GC.KeepAlive(this);
	}

	public double GetDynamicPressure()
	{
		double dynamicPressure = results[0].GetDynamicPressure();
		GC.KeepAlive(this);
		return dynamicPressure;
	}

	/// <summary>
	/// Appends with no check; IsSameType can test a candidate against the first entry beforehand.
	/// </summary>
	public void Add(StaticPressureResult result)
	{
		results.Add(result);
		GC.KeepAlive(this);
	}

	/// <summary>
	/// Sums Length over all entries and rounds to three places; non-duct groups always give 0.
	/// </summary>
	public double GetAllLength()
	{
		if (IsDuct())
		{
			double total = 0.0;
			using (List<StaticPressureResult>.Enumerator enumerator = results.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					total = enumerator.Current.Length + total;
				}
			}
			double result = Calc.Round(total, 3);
			GC.KeepAlive(this);
			return result;
		}
		double result2 = 0.0;
		GC.KeepAlive(this);
		return result2;
	}

	/// <summary>
	/// Same as GetAllLength, but sums each entry's DefaultLength.
	/// </summary>
	public double GetDefaultAllLength()
	{
		if (IsDuct())
		{
			double total = 0.0;
			using (List<StaticPressureResult>.Enumerator enumerator = results.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					total = enumerator.Current.DefaultLength + total;
				}
			}
			double result = Calc.Round(total, 3);
			GC.KeepAlive(this);
			return result;
		}
		double result2 = 0.0;
		GC.KeepAlive(this);
		return result2;
	}

	/// <summary>
	/// Ducts multiply the first entry's PressureLossUnit, read directly rather than through the
	/// group property, by the summed length and round to two places: 1.5 per unit over 2.0 gives
	/// 3.0. Other kinds multiply the first entry's pressure by the entry count without rounding:
	/// 12.5 over three entries gives 37.5.
	/// </summary>
	public double GetPressure()
	{
		if (IsDuct())
		{
			double allLength = GetAllLength();
			double result = Calc.Round(results[0].PressureLossUnit * allLength, 2);
			GC.KeepAlive(this);
			return result;
		}
		List<StaticPressureResult> list = results;
		double itemCount = results.Count;
		double result2 = list[0].GetPressure() * itemCount;
		GC.KeepAlive(this);
		return result2;
	}

	/// <summary>
	/// True if any id in source.Ids is also in Ids, so an empty list on either side gives false.
	/// Contains is a linear search, so the cost grows with the product of both list sizes.
	/// </summary>
	[return: MarshalAs(UnmanagedType.U1)]
	public bool HaveSameID(StaticPressureResultSum source)
	{
		using (List<uint>.Enumerator enumerator = source.Ids.GetEnumerator())
		{
			while (enumerator.MoveNext())
			{
				uint item = enumerator.Current;
				if (Ids.Contains(item))
				{
					GC.KeepAlive(this);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns empty text for non-rectangular sizes. It prefers the first entry's formatted text
	/// and falls back to "W×H". Panel text is always bracketed; non-panel text only when
	/// WithBracketsSizeTextOnExcel is set.
	/// </summary>
	public string GetRectSizeString([MarshalAs(UnmanagedType.U1)] bool isPanel)
	{
		if (!IsRectSize())
		{
			return "";
		}
		string text = SizeFormattedText;
		if (string.IsNullOrEmpty(text))
		{
			text = $"{W}×{H}";
		}
		if (!isPanel && !WithBracketsSizeTextOnExcel)
		{
			GC.KeepAlive(this);
			return text;
		}
		string closeParen = ")";
		string result = "(" + text + closeParen;
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Round counterpart of GetRectSizeString, returning empty text for rectangular sizes. The
	/// fallback is D, with the φ mark added only for panel text: D 150 gives "(150φ)" on a panel
	/// and "150" elsewhere unless brackets are requested.
	/// </summary>
	public string GetCircleSizeString([MarshalAs(UnmanagedType.U1)] bool isPanel)
	{
		if (IsRectSize())
		{
			return "";
		}
		string text = SizeFormattedText;
		if (string.IsNullOrEmpty(text))
		{
			text = D.ToString();
			if (isPanel)
			{
				text += "φ";
			}
		}
		if (!isPanel && !WithBracketsSizeTextOnExcel)
		{
			GC.KeepAlive(this);
			return text;
		}
		string closeParen = ")";
		string result = "(" + text + closeParen;
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// Uses the panel label, so its preconditions apply, including a non-empty list.
	/// </summary>
	public override string ToString()
	{
		return ObjectNameByPanel;
	}
}
