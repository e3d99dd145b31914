using System;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Drawing
{
	/// <summary>
	/// The export counterpart of DrawingResource: what the items export through (Exporter), the
	/// colour, width and pattern tables, and the same colour number rules. Drawing coordinates
	/// are paper coordinates with Y downward, in paper units (no window scale or offset).
	/// </summary>
	public class ExportResource
	{
		/// <summary>
		/// What a fixed colour applies to: lines (pens), strings, fills (brushes).
		/// </summary>
		[Flags]
		public enum FixColorFlags
		{
			None = 0,
			Line = 1,
			String = 2,
			Fill = 4,
			Normal = Line | String | Fill,
			NormalByForce = 8 | Normal,
			NotSearchByLayer = 16 | Normal,
			Temporary = 32 | Normal,
			External = 64 | Normal
		}

		struct FixColorInfo
		{
			public FixColorFlags Flag;
			public Color Color;
		}

		public IExporter Exporter;
		public CreateDrawEntityMode CreateDrawEntityMode;
		public Colors Colors;
		public Widths Widths;
		public PatternsEx Patterns;
		public Color BackgroundColor;
		public bool GrayScale;
		public bool Fill;
		public bool Paint;
		public bool NotUseNonSearchLayerColor;
		public bool NotUseExternalColor;
		public bool EnabledExternalColor;
		public Color ExternalColor;
		public float MicrofigureSize;
		public int ImageDPI;
		public int MaximumImageDPI;
		public bool FirstMarginClip;
		public bool DrawFlowDirection;
		public bool IsExportFitArchiBaseLine;
		public bool IsExportFloating;
		public RectangleF ExportBounds;
		public Layout Layout;
		public Viewport Viewport;
		public bool EnableMarginClipBounds;
		public RectangleF MarginClipBounds;
		public bool MarginClipped;
		public short DefaultColorNo;
		public short DefaultWidthNo;
		public short DefaultPatternNo;
		public short OverrideColorNo;
		public short OverrideWidthNo;
		public short OverridePatternNo;

		int fixColorCounter;
		FixColorInfo fixColorInfo;
		readonly Stack<FixColorInfo> stockFixColorInfo = new Stack<FixColorInfo>();

		public bool FixColorMode => fixColorCounter != 0;

		public Color FixColor => fixColorInfo.Color;

		/// <summary>
		/// Nests like DrawingResource.BeginFixColor: the outer colour stays unless the inner one is
		/// forced; each call must be matched by EndFixColor.
		/// </summary>
		public void BeginFixColor(Color color, FixColorFlags flag)
		{
			if (fixColorCounter == 0 || (flag & FixColorFlags.NormalByForce) == FixColorFlags.NormalByForce)
			{
				stockFixColorInfo.Push(fixColorInfo);
				fixColorInfo.Flag = flag;
				fixColorInfo.Color = color;
			}
			else
			{
				stockFixColorInfo.Push(fixColorInfo);
			}
			++fixColorCounter;
		}

		public void EndFixColor()
		{
			if (fixColorCounter != 0)
			{
				--fixColorCounter;
				fixColorInfo = stockFixColorInfo.Pop();
			}
		}

		bool IsFixed(FixColorFlags what) => fixColorCounter != 0 && (fixColorInfo.Flag & what) != 0;

		/// <summary>
		/// Colour 999 is the background (paper) colour; other numbers go through the colour table,
		/// the system colours and the custom colours, as on screen. Grey scale keeps the luminance.
		/// </summary>
		Color GetColor(short colorNo)
		{
			Color color;
			if (Colors != null && Colors.IsEnableIndex(colorNo))
			{
				color = Colors[colorNo].Color;
			}
			else if (colorNo == 999)
			{
				color = BackgroundColor;
			}
			else if (Application.SystemColors.IsEnableIndex(colorNo))
			{
				color = Application.SystemColors[(SystemColorNo)colorNo].NormalColor;
			}
			else if (Application.CustomColors.IsEnableIndex(colorNo))
			{
				color = Application.CustomColors[colorNo];
			}
			else
			{
				color = Colors[1].Color;
			}
			if (GrayScale)
			{
				int y = (int)(color.R * 0.299 + color.G * 0.587 + color.B * 0.114 + 0.5);
				color = Color.FromArgb(color.A, y, y, y);
			}
			return color;
		}

		short GetColorNo(short colorNo)
		{
			if (Colors.IsEnableIndex(colorNo))
			{
				if (Colors.IsEnableIndex(OverrideColorNo))
				{
					colorNo = OverrideColorNo;
				}
			}
			else if (colorNo != 999 && !Application.SystemColors.IsEnableIndex(colorNo) && !Application.CustomColors.IsEnableIndex(colorNo))
			{
				colorNo = Colors.IsEnableIndex(DefaultColorNo) ? DefaultColorNo : (short)1;
			}
			return colorNo;
		}

		short GetWidthNo(short widthNo)
		{
			bool thinner = false;
			if (widthNo < 0)
			{
				widthNo = (short)-widthNo;
				thinner = true;
			}
			if (Widths.IsEnableIndex(widthNo))
			{
				if (Widths.IsEnableIndex(OverrideWidthNo) && (!thinner || widthNo > OverrideWidthNo))
				{
					widthNo = OverrideWidthNo;
				}
			}
			else
			{
				widthNo = Widths.IsEnableIndex(DefaultWidthNo) ? DefaultWidthNo : (short)1;
			}
			return widthNo;
		}

		short GetPatternNo(short patternNo)
		{
			if (Patterns.Contains(patternNo))
			{
				if (Patterns.Contains(OverridePatternNo))
				{
					patternNo = OverridePatternNo;
				}
			}
			else
			{
				patternNo = Patterns.Contains(DefaultPatternNo) ? DefaultPatternNo : (short)1;
			}
			return patternNo;
		}

		void SetPenShape(short widthNo, short patternNo, bool endCapRound)
		{
			Exporter.SetPenWidth(Widths[GetWidthNo(widthNo)].Width);
			Exporter.SetPenPattern(Patterns[(int)GetPatternNo(patternNo)].Pattern);
			Exporter.SetLineCap(endCapRound);
		}

		public void SetPen(short colorNo, short widthNo, short patternNo, bool endCapRound)
		{
			Color color = IsFixed(FixColorFlags.Line) && colorNo != 999 ? fixColorInfo.Color : GetColor(GetColorNo(colorNo));
			Exporter.SetPenColor(color);
			SetPenShape(widthNo, patternNo, endCapRound);
		}

		public void SetPen(short colorNo, short widthNo, short patternNo)
		{
			SetPen(colorNo, widthNo, patternNo, false);
		}

		/// <summary>
		/// The pen in the background colour, laid under a patterned line.
		/// </summary>
		public void SetPenWithBackgroundColor(short widthNo, short patternNo, bool endCapRound)
		{
			Exporter.SetPenWithBackgroundColor(BackgroundColor);
			SetPenShape(widthNo, patternNo, endCapRound);
		}

		/// <summary>
		/// solid: an opaque fill; otherwise the fill is laid half transparent.
		/// </summary>
		public void SetBrush(short colorNo, bool solid)
		{
			Color color = IsFixed(FixColorFlags.Fill) && colorNo != 999 ? fixColorInfo.Color : GetColor(GetColorNo(colorNo));
			Exporter.SetBrushColor(color, solid ? 1.0 : 0.5);
		}

		public void SetBrushWithBackgroundColor()
		{
			Exporter.SetBrushWithBackgroundColor(BackgroundColor);
		}

		/// <summary>
		/// Paper (Y upward) to drawing (Y downward).
		/// </summary>
		public PointF PointToDrawing(PointF point)
		{
			return new PointF(point.X, -point.Y);
		}

		public RectangleF RectangleToDrawing(RectangleF rectangle)
		{
			return new RectangleF(rectangle.X, -(rectangle.Y + rectangle.Height), rectangle.Width, rectangle.Height);
		}
	}
}
