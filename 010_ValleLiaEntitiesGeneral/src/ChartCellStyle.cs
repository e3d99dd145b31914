/*
 * Holds the formatting of one chart cell (colours, borders, margins, text setting, alignment,
 * wrapping and decoration) and falls back to the owning ChartForm's DefaultCellStyle for any group
 * that has not been set locally. Each setter records its group in a string-keyed flag table, and
 * each getter checks that table through IsUsed before choosing the local or the inherited value; a
 * style built as the default style always answers from its own fields. Styles persist through
 * DictionaryReader/DictionaryWriter either as many separately keyed values (Read/Write) or as one
 * CSV string with fixed column positions (ReadCSV/WriteCSV). The flags are saved and restored with
 * the values, so a reloaded style inherits exactly the groups it inherited before. The Scale
 * methods resize only the text and margin data the style owns, while the decoration size is always
 * scaled.
 */
using ValleLia.Drawing.Text;
using ValleLia.Drawing;
using ValleLia.Math;
using static ValleLia.Primitives.Text;
using ValleLia.Primitives;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using DecorationType = ValleLia.Primitives.Text.DecorationType;

namespace ValleLia.Entities.General;

[Serializable]
public class ChartCellStyle
{
	/// <summary>
	/// Form whose DefaultCellStyle supplies inherited values; when null, every getter returns the
	/// local field.
	/// </summary>
	private ChartForm parent;

	/// <summary>
	/// Starts at -1 from the constructor, so an unset colour number is distinguishable from colour
	/// 0.
	/// </summary>
	private short backgroundColorNo;

	private uint backgroundCustomColor;

	private short textColorNo;

	/// <summary>
	/// Only border types that have a line style are present; a missing key means no border of that
	/// type.
	/// </summary>
	private Dictionary<ChartBorderType, ChartLineStyle> borders;

	/// <summary>
	/// Null until a margin is set or read; getters then report 0.0 for every side.
	/// </summary>
	private ChartCellMargin margin;

	private Setting textSetting;

	private bool autoBreak;

	private bool shrinkToFit;

	private bool decorationToFit;

	private ChartAlignmentType alignmentHorizontal;

	private ChartAlignmentType alignmentVertical;

	private DecorationType decoration;

	/// <summary>
	/// Has no flag, so it is never inherited and DecorationSize always works on this field.
	/// </summary>
	private double decorationsize;

	/// <summary>
	/// When true, IsUsed reports every group as set, so this style never consults the parent.
	/// </summary>
	private bool defaultStyle;

	/// <summary>
	/// Group keys ("BGColor", "TextColor", "TSetting", "Border", "Margin" and others) mapped to
	/// whether the local value applies; a false entry counts the same as a missing one.
	/// </summary>
	private Dictionary<string, bool> flags;

	public short BackgroundColorNo
	{
		get
		{
			if (!IsUsed("BGColor") && parent != null)
			{
				return parent!.DefaultCellStyle.backgroundColorNo;
			}
			return backgroundColorNo;
		}
		set
		{
			// Both background properties share the "BGColor" flag, so setting either one makes the
			// other stop inheriting too and return its own field (0 or -1 by default).
			flags["BGColor"] = true;
			backgroundColorNo = value;
		}
	}

	public uint BackgroundCustomColor
	{
		get
		{
			if (!IsUsed("BGColor") && parent != null)
			{
				return parent!.DefaultCellStyle.backgroundCustomColor;
			}
			return backgroundCustomColor;
		}
		set
		{
			flags["BGColor"] = true;
			backgroundCustomColor = value;
		}
	}

	/// <summary>
	/// A custom colour of 0 means none is set, so a colour number is used instead.
	/// </summary>
	public bool HasBackgroundCustomColor => BackgroundCustomColor != 0;

	public short TextColorNo
	{
		get
		{
			if (!IsUsed("TextColor") && parent != null)
			{
				return parent!.DefaultCellStyle.textColorNo;
			}
			return textColorNo;
		}
		set
		{
			flags["TextColor"] = true;
			textColorNo = value;
		}
	}

	public Setting TextSetting
	{
		get
		{
			if (!IsUsed("TSetting") && parent != null)
			{
				return parent!.DefaultCellStyle.textSetting;
			}
			return textSetting;
		}
		set
		{
			flags["TSetting"] = true;
			textSetting = value;
			// Scaling is taken from the parent form, so a local setting keeps the form's scaling
			// mode.
			if (parent != null)
			{
				textSetting.Scaling = parent!.Scaling;
			}
			// Fitting follows the horizontal part of Position, e.g. RightTop and RightBottom both
			// give Right; any other Position value leaves Fitting as it was.
			switch (textSetting.Position)
			{
			case Alignment.LeftTop:
			case Alignment.Left:
			case Alignment.LeftBottom:
				textSetting.Fitting = Alignment.Left;
				break;
			case Alignment.Top:
			case Alignment.Center:
			case Alignment.Bottom:
				textSetting.Fitting = Alignment.Center;
				break;
			case Alignment.RightTop:
			case Alignment.Right:
			case Alignment.RightBottom:
				textSetting.Fitting = Alignment.Right;
				break;
			}
		}
	}

	/// <summary>
	/// The get_/set_ form of the Borders indexer, as the commands call it.
	/// </summary>
	public ChartLineStyle get_Borders(ChartBorderType btype) { return this[btype]; }

	public ChartLineStyle this[ChartBorderType btype]
	{
		get
		{
			// The single "Border" flag covers all border types at once: after any SetBorder call,
			// types missing locally return null instead of the parent's border.
			if (!IsUsed("Border") && parent != null)
			{
				return parent!.DefaultCellStyle[btype];
			}
			ChartLineStyle result;
			if (borders.ContainsKey(btype))
			{
				result = borders[btype];
			}
			else
			{
				ChartLineStyle chartLineStyle = null;
				result = chartLineStyle;
			}
			return result;
		}
	}

	public bool AutoBreak
	{
		get
		{
			if (!IsUsed("ABreak") && parent != null)
			{
				return parent!.DefaultCellStyle.autoBreak;
			}
			return autoBreak;
		}
		set
		{
			flags["ABreak"] = true;
			autoBreak = value;
		}
	}

	public bool ShrinkToFit
	{
		get
		{
			// Wrapping takes precedence: while AutoBreak is effectively true, this reports false
			// even if ShrinkToFit was set locally.
			if (AutoBreak)
			{
				return false;
			}
			if (!IsUsed("ShrinkToFit") && parent != null)
			{
				return parent!.DefaultCellStyle.shrinkToFit;
			}
			return shrinkToFit;
		}
		set
		{
			flags["ShrinkToFit"] = true;
			shrinkToFit = value;
		}
	}

	public bool DecorationToFit
	{
		get
		{
			if (!IsUsed("DecorationToFit") && parent != null)
			{
				return parent!.DefaultCellStyle.decorationToFit;
			}
			return decorationToFit;
		}
		set
		{
			flags["DecorationToFit"] = true;
			decorationToFit = value;
		}
	}

	public ChartAlignmentType AlignmentHorizontal
	{
		get
		{
			if (!IsUsed("AlignmentHorizontal") && parent != null)
			{
				return parent!.DefaultCellStyle.alignmentHorizontal;
			}
			return alignmentHorizontal;
		}
		set
		{
			flags["AlignmentHorizontal"] = true;
			alignmentHorizontal = value;
		}
	}

	public ChartAlignmentType AlignmentVertical
	{
		get
		{
			if (!IsUsed("AlignmentVertical") && parent != null)
			{
				return parent!.DefaultCellStyle.alignmentVertical;
			}
			return alignmentVertical;
		}
		set
		{
			flags["AlignmentVertical"] = true;
			alignmentVertical = value;
		}
	}

	public DecorationType Decoration
	{
		get
		{
			if (!IsUsed("Decoration") && parent != null)
			{
				return parent!.DefaultCellStyle.decoration;
			}
			return decoration;
		}
		set
		{
			flags["Decoration"] = true;
			decoration = value;
		}
	}

	public double DecorationSize
	{
		get
		{
			return decorationsize;
		}
		set
		{
			decorationsize = value;
		}
	}

	public double MarginLeft
	{
		get
		{
			// The margin is one group: setting any side makes all four sides local.
			if (!defaultStyle && !IsUsed("Margin") && parent != null)
			{
				return parent!.DefaultCellStyle.margin?.Left ?? 0.0;
			}
			return margin?.Left ?? 0.0;
		}
		set
		{
			flags["Margin"] = true;
			// Before the first local write the margin is seeded from a clone of the parent's
			// default margin, so sides not written keep their inherited values; e.g. default Left
			// 2 and Top 3, then MarginLeft = 5 gives Left 5 and Top 3.
			if (margin == null)
			{
				if (!defaultStyle && parent != null && parent!.DefaultCellStyle.margin != null)
				{
					margin = parent!.DefaultCellStyle.margin.Clone();
				}
				else
				{
					margin = new ChartCellMargin();
				}
			}
			margin.Left = value;
		}
	}

	public double MarginRight
	{
		get
		{
			if (!defaultStyle && !IsUsed("Margin") && parent != null)
			{
				return parent!.DefaultCellStyle.margin?.Right ?? 0.0;
			}
			return margin?.Right ?? 0.0;
		}
		set
		{
			flags["Margin"] = true;
			if (margin == null)
			{
				if (!defaultStyle && parent != null && parent!.DefaultCellStyle.margin != null)
				{
					margin = parent!.DefaultCellStyle.margin.Clone();
				}
				else
				{
					margin = new ChartCellMargin();
				}
			}
			margin.Right = value;
		}
	}

	public double MarginTop
	{
		get
		{
			if (!defaultStyle && !IsUsed("Margin") && parent != null)
			{
				return parent!.DefaultCellStyle.margin?.Top ?? 0.0;
			}
			return margin?.Top ?? 0.0;
		}
		set
		{
			flags["Margin"] = true;
			if (margin == null)
			{
				if (!defaultStyle && parent != null && parent!.DefaultCellStyle.margin != null)
				{
					margin = parent!.DefaultCellStyle.margin.Clone();
				}
				else
				{
					margin = new ChartCellMargin();
				}
			}
			margin.Top = value;
		}
	}

	public double MarginBottom
	{
		get
		{
			if (!defaultStyle && !IsUsed("Margin") && parent != null)
			{
				return parent!.DefaultCellStyle.margin?.Bottom ?? 0.0;
			}
			return margin?.Bottom ?? 0.0;
		}
		set
		{
			flags["Margin"] = true;
			if (margin == null)
			{
				if (!defaultStyle && parent != null && parent!.DefaultCellStyle.margin != null)
				{
					margin = parent!.DefaultCellStyle.margin.Clone();
				}
				else
				{
					margin = new ChartCellMargin();
				}
			}
			margin.Bottom = value;
		}
	}

	public string FontName
	{
		get
		{
			// The local family name is read first and replaced by the parent's when the text
			// setting is inherited.
			string familyName = textSetting.FamilyName;
			if (!defaultStyle && !IsUsed("TSetting") && parent != null)
			{
				familyName = parent!.DefaultCellStyle.textSetting.FamilyName;
			}
			return familyName;
		}
		set
		{
			// Compares against the effective name, so assigning the inherited name leaves the
			// style inheriting.
			if (FontName != value)
			{
				// Adopts the parent's setting before marking it local, so size, position and the
				// other text attributes start from the inherited values rather than the local
				// defaults.
				if (!defaultStyle && !IsUsed("TSetting") && parent != null)
				{
					textSetting = parent!.DefaultCellStyle.textSetting;
				}
				flags["TSetting"] = true;
				textSetting.FamilyName = value;
			}
		}
	}

	public double FontSize
	{
		get
		{
			double size = textSetting.Size;
			if (!defaultStyle && !IsUsed("TSetting") && parent != null)
			{
				size = parent!.DefaultCellStyle.textSetting.Size;
			}
			return size;
		}
		set
		{
			// Same pattern as FontName: no change keeps inheritance; otherwise the parent's
			// setting is adopted first and then only the size is replaced.
			if (FontSize != value)
			{
				if (!defaultStyle && !IsUsed("TSetting") && parent != null)
				{
					textSetting = parent!.DefaultCellStyle.textSetting;
				}
				flags["TSetting"] = true;
				textSetting.Size = value;
			}
		}
	}

	public ChartCellStyle(ChartForm parent, bool defaultStyle)
	{
		this.parent = parent;
		borders = new Dictionary<ChartBorderType, ChartLineStyle>();
		backgroundColorNo = -1;
		backgroundCustomColor = 0u;
		this.defaultStyle = defaultStyle;
		flags = new Dictionary<string, bool>();
	}

	public ChartCellStyle Clone()
	{
		// Parent, flags and every field are copied, so the clone inherits the same groups; border
		// entries refer to the same ChartLineStyle objects as this style.
		ChartCellStyle chartCellStyle = new ChartCellStyle(parent, defaultStyle);
		chartCellStyle.backgroundColorNo = backgroundColorNo;
		chartCellStyle.backgroundCustomColor = backgroundCustomColor;
		chartCellStyle.textColorNo = textColorNo;
		if (margin != null)
		{
			chartCellStyle.margin = margin.Clone();
		}
		else
		{
			chartCellStyle.margin = null;
		}
		if (borders.Count > 0)
		{
			foreach (ChartBorderType key in borders.Keys)
			{
				chartCellStyle.borders[key] = borders[key];
			}
		}
		chartCellStyle.textSetting = textSetting;
		chartCellStyle.autoBreak = autoBreak;
		chartCellStyle.shrinkToFit = shrinkToFit;
		chartCellStyle.decorationToFit = decorationToFit;
		chartCellStyle.alignmentHorizontal = alignmentHorizontal;
		chartCellStyle.alignmentVertical = alignmentVertical;
		chartCellStyle.defaultStyle = defaultStyle;
		chartCellStyle.decoration = decoration;
		chartCellStyle.decorationsize = decorationsize;
		if (flags.Count > 0)
		{
			foreach (string key2 in flags.Keys)
			{
				chartCellStyle.flags[key2] = flags[key2];
			}
		}
		return chartCellStyle;
	}

	public void SetBorder(ChartBorderType btype, ChartLineStyle style)
	{
		// The flag is set even when a border is removed, so removing one border also stops
		// inheritance of every other border type.
		flags["Border"] = true;
		if (style != null)
		{
			borders[btype] = style;
		}
		else if (borders.ContainsKey(btype))
		{
			borders.Remove(btype);
		}
	}

	public void ClearBorder()
	{
		// The "Border" flag is left as it was, so after clearing, a style that had set borders
		// reports none rather than falling back to the parent.
		borders.Clear();
	}

	/// <summary>
	/// Reads the keys Write produces under the same prefix; existing borders and flags are not
	/// cleared first, so values read are merged into what the object already holds.
	/// </summary>
	public void Read(string key, DictionaryReader reader)
	{
		string text = null;
		reader.ReadInt16(key + "BackColor", ref backgroundColorNo);
		reader.ReadUInt32(key + "BackCustomColor", ref backgroundCustomColor);
		reader.ReadInt16(key + "TextColor", ref textColorNo);
		string[] names = Enum.GetNames(typeof(ChartBorderType));
		for (int i = 0; i < names.Length; i++)
		{
			string borderName = names[i];
			short sourve = 0;
			// A border is loaded only when the key ending in ".Color" exists under its prefix;
			// ChartLineStyle.Read then parses the rest of that prefix.
			if (reader.ReadInt16(key + "LineStyle." + borderName + ".Color", ref sourve))
			{
				ChartLineStyle chartLineStyle = new ChartLineStyle();
				chartLineStyle.Read(key + "LineStyle." + borderName + ".", reader);
				borders[StringConvert.ToEnum<ChartBorderType>(borderName)] = chartLineStyle;
			}
		}
		bool sourve2 = false;
		// MarginEnabled decides between a fresh margin read from the file and null, which makes
		// every side report 0.0.
		reader.ReadBoolean(key + "MarginEnabled", ref sourve2);
		if (sourve2)
		{
			margin = new ChartCellMargin();
			// The prefix has an extra valvavan before "Margin". It must stay identical to the one in
			// Write, or stored margins will not be found.
			margin.Read(key + ".Margin.", reader);
		}
		else
		{
			margin = null;
		}
		reader.ReadBoolean(key + "AutoBreak", ref autoBreak);
		reader.ReadBoolean(key + "ShrinkToFit", ref shrinkToFit);
		reader.ReadBoolean(key + "DecorationToFit", ref decorationToFit);
		reader.ReadEnum(key + "AlignmentHorizontal", ref alignmentHorizontal);
		reader.ReadEnum(key + "AlignmentVertical", ref alignmentVertical);
		int sourve3 = 0;
		// Flags are stored as a count followed by indexed pairs, "Flag.k.<n>" for the key and
		// "Flag.v.<n>" for the value, as Write numbers them from 0.
		reader.ReadInt32(key + "Flag.Count", ref sourve3);
		text = null;
		bool sourve4 = false;
		for (int j = 0; j < sourve3; j++)
		{
			reader.ReadString(key + "Flag.k." + j, ref text);
			reader.ReadBoolean(key + "Flag.v." + j, ref sourve4);
			flags[text] = sourve4;
		}
		reader.ReadEnum(key + "Decoration", ref decoration);
		reader.ReadDouble(key + "DecorationSize", ref decorationsize);
		// From here the keys belong to the text setting, under "<key>Setting.".
		key += "Setting.";
		reader.ReadString(key + "FamilyName", ref textSetting.FamilyName);
		reader.ReadInt32(key + "ScalingReviseNumber", ref textSetting.ScalingReviseNumber);
		reader.ReadDouble(key + "Size", ref textSetting.Size);
		reader.ReadDouble(key + "Magnification", ref textSetting.Magnification);
		reader.ReadDouble(key + "Space", ref textSetting.Space);
		reader.ReadDouble(key + "LineSpace", ref textSetting.LineSpace);
		reader.ReadDouble(key + "LeftRightMargin", ref textSetting.LeftRightMargin);
		reader.ReadDouble(key + "TopBottomMargin", ref textSetting.TopBottomMargin);
		reader.ReadEnum(key + "Position", ref textSetting.Position);
		reader.ReadEnum(key + "Fitting", ref textSetting.Fitting);
		reader.ReadString(key + "String", ref textSetting.String);
		byte sourve5 = 0;
		// Bits2 packs the style switches: bit 0 Bold, bit 1 Italic, bit 2 Vertical, bit 3 Scaling;
		// e.g. 5 sets Bold and Vertical.
		reader.ReadByte(key + "Bits2", ref sourve5);
		textSetting.Bold = (sourve5 & 1) != 0;
		textSetting.Italic = ((uint)(sourve5 & 2) >> 1) != 0;
		textSetting.Vertical = ((uint)(sourve5 & 4) >> 2) != 0;
		textSetting.Scaling = ((uint)(sourve5 & 8) >> 3) != 0;
	}

	public void Write(string key, DictionaryWriter writer)
	{
		writer.WriteInt16(key + "BackColor", backgroundColorNo);
		writer.WriteUInt32(key + "BackCustomColor", backgroundCustomColor);
		writer.WriteInt16(key + "TextColor", textColorNo);
		// Only border types present in the dictionary are written, which is how Read tells an
		// existing border from a missing one.
		foreach (ChartBorderType key2 in borders.Keys)
		{
			borders[key2].Write(key + "LineStyle." + key2.ToString() + ".", writer);
		}
		if (margin != null)
		{
			writer.WriteBoolean(key + "MarginEnabled", true);
			margin.Write(key + ".Margin.", writer);
		}
		else
		{
			writer.WriteBoolean(key + "MarginEnabled", false);
		}
		writer.WriteBoolean(key + "AutoBreak", autoBreak);
		writer.WriteBoolean(key + "ShrinkToFit", shrinkToFit);
		writer.WriteBoolean(key + "DecorationToFit", decorationToFit);
		writer.WriteEnum(key + "AlignmentHorizontal", AlignmentHorizontal);
		writer.WriteEnum(key + "AlignmentVertical", alignmentVertical);
		// All flags are written, including false ones, so Read restores the same inheritance
		// state.
		writer.WriteInt32(key + "Flag.Count", flags.Count);
		if (flags.Count > 0)
		{
			int flagIndex = 0;
			foreach (string key3 in flags.Keys)
			{
				writer.WriteString(key + "Flag.k." + flagIndex, key3);
				writer.WriteBoolean(key + "Flag.v." + flagIndex, flags[key3]);
				flagIndex++;
			}
		}
		writer.WriteEnum(key + "Decoration", decoration);
		writer.WriteDouble(key + "DecorationSize", decorationsize);
		key += "Setting.";
		// Builds the same bit layout Read unpacks: 1 Bold, 2 Italic, 4 Vertical, 8 Scaling.
		byte b = 0;
		if (textSetting.Bold)
		{
			b = 1;
		}
		if (textSetting.Italic)
		{
			b = (byte)(b | 2u);
		}
		if (textSetting.Vertical)
		{
			b = (byte)(b | 4u);
		}
		if (textSetting.Scaling)
		{
			b = (byte)(b | 8u);
		}
		string familyName = textSetting.FamilyName;
		writer.WriteString(key + "FamilyName", familyName);
		int scalingReviseNumber = textSetting.ScalingReviseNumber;
		writer.WriteInt32(key + "ScalingReviseNumber", scalingReviseNumber);
		double size = textSetting.Size;
		writer.WriteDouble(key + "Size", size);
		double magnification = textSetting.Magnification;
		writer.WriteDouble(key + "Magnification", magnification);
		double space = textSetting.Space;
		writer.WriteDouble(key + "Space", space);
		double lineSpace = textSetting.LineSpace;
		writer.WriteDouble(key + "LineSpace", lineSpace);
		double leftRightMargin = textSetting.LeftRightMargin;
		writer.WriteDouble(key + "LeftRightMargin", leftRightMargin);
		double topBottomMargin = textSetting.TopBottomMargin;
		writer.WriteDouble(key + "TopBottomMargin", topBottomMargin);
		Alignment position = textSetting.Position;
		writer.WriteEnum(key + "Position", position);
		Alignment fitting = textSetting.Fitting;
		writer.WriteEnum(key + "Fitting", fitting);
		string str = textSetting.String;
		writer.WriteString(key + "String", str);
		writer.WriteByte(key + "Bits2", b);
	}

	/// <summary>
	/// Parses the single CSV value WriteCSV stores under the key, using fixed column positions: 0
	/// to 2 colours, then three columns (colour, pattern, width) for each ChartBorderType name
	/// starting at column 3, then column 21 onward for the remaining fields.
	/// </summary>
	public void ReadCSV(string key, DictionaryReader reader)
	{
		string text = null;
		reader.ReadString(key, ref text);
		List<string> list = StringConvert.SplitCsvString(text);
		backgroundColorNo = StringConvert.ToInt16(list[0]);
		backgroundCustomColor = StringConvert.ToUInt32(list[1]);
		textColorNo = StringConvert.ToInt16(list[2]);
		string[] names = Enum.GetNames(typeof(ChartBorderType));
		for (int i = 0; i < names.Length; i++)
		{
			string borderName = names[i];
			// An empty first column of a triple means no border of that type; the fixed index 21
			// below equals 3 + 3 × 6, so the layout only lines up while ChartBorderType has six
			// names.
			if (!string.IsNullOrEmpty(list[i * 3 + 3]))
			{
				ChartLineStyle chartLineStyle = new ChartLineStyle();
				chartLineStyle.PenColorNo = StringConvert.ToInt16(list[i * 3 + 3]);
				chartLineStyle.PenPatternNo = StringConvert.ToInt16(list[i * 3 + 4]);
				chartLineStyle.PenWidthNo = StringConvert.ToInt16(list[i * 3 + 5]);
				borders[StringConvert.ToEnum<ChartBorderType>(borderName)] = chartLineStyle;
			}
		}
		autoBreak = StringConvert.ToBoolean(list[21]);
		shrinkToFit = StringConvert.ToBoolean(list[22]);
		decorationToFit = StringConvert.ToBoolean(list[23]);
		alignmentHorizontal = StringConvert.ToEnum<ChartAlignmentType>(list[24]);
		alignmentVertical = StringConvert.ToEnum<ChartAlignmentType>(list[25]);
		decoration = StringConvert.ToEnum<DecorationType>(list[26]);
		decorationsize = StringConvert.ToDouble(list[27]);
		textSetting.FamilyName = list[28];
		textSetting.ScalingReviseNumber = StringConvert.ToInt32(list[29]);
		textSetting.Size = StringConvert.ToDouble(list[30]);
		textSetting.Magnification = StringConvert.ToDouble(list[31]);
		textSetting.Space = StringConvert.ToDouble(list[32]);
		textSetting.LineSpace = StringConvert.ToDouble(list[33]);
		textSetting.LeftRightMargin = StringConvert.ToDouble(list[34]);
		textSetting.TopBottomMargin = StringConvert.ToDouble(list[35]);
		textSetting.Position = StringConvert.ToEnum<Alignment>(list[36]);
		textSetting.Fitting = StringConvert.ToEnum<Alignment>(list[37]);
		textSetting.String = list[38];
		byte sourve = StringConvert.ToByte(list[39]);
		textSetting.Bold = (sourve & 1) != 0;
		textSetting.Italic = ((uint)(sourve & 2) >> 1) != 0;
		textSetting.Vertical = ((uint)(sourve & 4) >> 2) != 0;
		textSetting.Scaling = ((uint)(sourve & 8) >> 3) != 0;
		// Column 40 enables the margin, and columns 41 to 44 hold Top, Bottom, Left and Right in
		// that order, which differs from the order of the Margin properties.
		if (StringConvert.ToBoolean(list[40]))
		{
			margin = new ChartCellMargin();
			margin.Top = StringConvert.ToDouble(list[41]);
			margin.Bottom = StringConvert.ToDouble(list[42]);
			margin.Left = StringConvert.ToDouble(list[43]);
			margin.Right = StringConvert.ToDouble(list[44]);
		}
		else
		{
			margin = null;
		}
		// Column 45 holds the flag count and the pairs follow from column 46, key then value; e.g.
		// a count of 2 reads keys from 46 and 48 and values from 47 and 49.
		int flagCount = StringConvert.ToInt32(list[45]);
		if (0 < flagCount)
		{
			int i2 = 47;
			int remaining = flagCount;
			while (remaining > 0)
			{
				string flagKey = list[i2 - 1];
				bool flagValue = StringConvert.ToBoolean(list[i2]);
				flags[flagKey] = flagValue;
				i2 += 2;
				remaining--;
			}
		}
	}

	/// <summary>
	/// Emits every column even when a value is absent, so the positions ReadCSV indexes stay fixed.
	/// </summary>
	public void WriteCSV(string key, DictionaryWriter writer)
	{
		List<string> list = new List<string>();
		short num = backgroundColorNo;
		list.Add(num.ToString());
		uint customColor = backgroundCustomColor;
		list.Add(customColor.ToString());
		num = textColorNo;
		list.Add(num.ToString());
		foreach (ChartBorderType value in Enum.GetValues(typeof(ChartBorderType)))
		{
			if (borders.ContainsKey(value))
			{
				ChartLineStyle chartLineStyle = borders[value];
				num = chartLineStyle.PenColorNo;
				list.Add(num.ToString());
				num = chartLineStyle.PenPatternNo;
				list.Add(num.ToString());
				num = chartLineStyle.PenWidthNo;
				list.Add(num.ToString());
				continue;
			}
			// A missing border still takes three empty columns, keeping later columns in place.
			for (int i = 0; i < 3; i++)
			{
				list.Add("");
			}
		}
		bool flag = autoBreak;
		list.Add(flag.ToString());
		flag = shrinkToFit;
		list.Add(flag.ToString());
		flag = decorationToFit;
		list.Add(flag.ToString());
		list.Add(AlignmentHorizontal.ToString());
		list.Add(alignmentVertical.ToString());
		list.Add(decoration.ToString());
		double decorationSizeValue = decorationsize;
		list.Add(decorationSizeValue.ToString());
		list.Add(textSetting.FamilyName);
		int num3 = textSetting.ScalingReviseNumber;
		list.Add(num3.ToString());
		double textSize = textSetting.Size;
		list.Add(textSize.ToString());
		double magnification = textSetting.Magnification;
		list.Add(magnification.ToString());
		double charSpace = textSetting.Space;
		list.Add(charSpace.ToString());
		double lineSpace = textSetting.LineSpace;
		list.Add(lineSpace.ToString());
		double leftRightMargin = textSetting.LeftRightMargin;
		list.Add(leftRightMargin.ToString());
		double topBottomMargin = textSetting.TopBottomMargin;
		list.Add(topBottomMargin.ToString());
		list.Add(textSetting.Position.ToString());
		list.Add(textSetting.Fitting.ToString());
		list.Add(textSetting.String);
		byte b = 0;
		if (textSetting.Bold)
		{
			b = 1;
		}
		if (textSetting.Italic)
		{
			b = (byte)(b | 2u);
		}
		if (textSetting.Vertical)
		{
			b = (byte)(b | 4u);
		}
		if (textSetting.Scaling)
		{
			b = (byte)(b | 8u);
		}
		list.Add(b.ToString());
		if (margin != null)
		{
			list.Add("True");
			double top = margin.Top;
			list.Add(top.ToString());
			double bottom = margin.Bottom;
			list.Add(bottom.ToString());
			double left = margin.Left;
			list.Add(left.ToString());
			double right = margin.Right;
			list.Add(right.ToString());
		}
		else
		{
			list.Add("False");
			// Four empty columns stand in for the margin sides so the flag count stays at column
			// 45.
			for (uint blankCount = 4u; blankCount > 0; blankCount--)
			{
				list.Add("");
			}
		}
		num3 = flags.Count;
		list.Add(num3.ToString());
		if (flags.Count > 0)
		{
			foreach (string key2 in flags.Keys)
			{
				list.Add(key2);
				flag = flags[key2];
				list.Add(flag.ToString());
			}
		}
		// The whole style is stored as one joined CSV string under the single key.
		writer.WriteString(key, StringConvert.GetCsvString(list.ToArray()));
	}

	public bool IsDefaultStyle()
	{
		return defaultStyle;
	}

	/// <summary>
	/// Vertical quantities scale by yScale and horizontal ones by xScale; only a locally owned text
	/// setting is touched, and only when textChange is true.
	/// </summary>
	public void Scale(double xScale, double yScale, bool textChange)
	{
		if (textChange && IsUsed("TSetting"))
		{
			textSetting.Size *= yScale;
			// Size already scaled by yScale, so Magnification takes xScale / yScale to reach the
			// horizontal factor; e.g. xScale 2 and yScale 1 leave Size alone and double
			// Magnification. A yScale of 0 skips this to avoid dividing by zero.
			if (yScale != 0.0)
			{
				textSetting.Magnification *= xScale / yScale;
			}
			textSetting.LineSpace *= yScale;
			textSetting.TopBottomMargin *= yScale;
			textSetting.Space *= xScale;
			textSetting.LeftRightMargin *= xScale;
		}
		// The decoration size is scaled even when the text setting is inherited or textChange is
		// false.
		decorationsize *= yScale;
	}

	/// <summary>
	/// Uniform scaling delegated to the text setting and margin, each only when this style owns it.
	/// </summary>
	public void Scale(double scale)
	{
		if (IsUsed("TSetting"))
		{
			textSetting.Scale(scale);
		}
		if (IsUsed("Margin") && margin != null)
		{
			margin.Scale(scale);
		}
		decorationsize *= scale;
	}

	public void ScaleFontSize(double scale)
	{
		// An inherited text setting is left alone, so the parent's size is not scaled through this
		// style.
		if (IsUsed("TSetting"))
		{
			textSetting.Size *= scale;
		}
	}

	public void SetParent(ChartForm newParent)
	{
		// Changes which DefaultCellStyle every inherited getter reads from, with no copying of
		// values.
		parent = newParent;
	}

	/// <summary>
	/// The parameter shadows the field of the same name; entries are added or overwritten by
	/// reference, existing ones are kept, and the "Border" flag is not set.
	/// </summary>
	public void CopyBorders(ChartCellStyle defaultStyle)
	{
		if (defaultStyle != null && defaultStyle.borders.Count > 0)
		{
			foreach (ChartBorderType key in defaultStyle.borders.Keys)
			{
				borders[key] = defaultStyle.borders[key];
			}
		}
	}

	/// <summary>
	/// True when either axis uses Distributed or JustifyDistributed alignment.
	/// </summary>
	public bool IsDistributed()
	{
		if (AlignmentHorizontal != ChartAlignmentType.Distributed && AlignmentHorizontal != ChartAlignmentType.JustifyDistributed && AlignmentVertical != ChartAlignmentType.Distributed)
		{
			return AlignmentVertical == ChartAlignmentType.JustifyDistributed;
		}
		return true;
	}

	/// <summary>
	/// Moves the text setting's inner margins into the cell margin: each side gains the text
	/// margin, e.g. LeftRightMargin 1.5 with MarginLeft 2 gives MarginLeft 3.5 and raises
	/// MarginRight by 1.5 as well. Writing the Margin properties marks the margin group as local.
	/// </summary>
	public void ConvertTextMarginToCellMargin()
	{
		// Uses the effective setting, so margins are taken from the parent's setting when this
		// style inherits it.
		Setting textSetting = TextSetting;
		double leftRightMargin = textSetting.LeftRightMargin;
		if (leftRightMargin != 0.0)
		{
			MarginLeft = MarginLeft + leftRightMargin;
			MarginRight = MarginRight + leftRightMargin;
		}
		double topBottomMargin = textSetting.TopBottomMargin;
		if (topBottomMargin != 0.0)
		{
			MarginTop = MarginTop + topBottomMargin;
			MarginBottom = MarginBottom + topBottomMargin;
		}
		// Zeroes the text margins only on a locally owned setting, or when there is no parent, so
		// an inherited default setting is never changed from here.
		if (IsUsed("TSetting") || parent == null)
		{
			this.textSetting.LeftRightMargin = 0.0;
			this.textSetting.TopBottomMargin = 0.0;
		}
	}

	private bool IsUsed(string key)
	{
		// The default style answers true for every group, which ends the fallback at the form's
		// default style.
		if (defaultStyle)
		{
			return true;
		}
		if (flags.ContainsKey(key))
		{
			return flags[key];
		}
		return false;
	}
}
