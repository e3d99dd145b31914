/*
 * Copies cell text, font, colours, alignment, wrapping and borders from a SpreadsheetGear range
 * into chart cells, and turns the chart grid into drawing primitives: painted areas for
 * backgrounds, text for contents, and lines for borders. The three GetPrimitives methods choose
 * the same scale from the drawing surface. Each then walks rows and columns from basePoint, adding
 * column widths along vector and row heights along -YVector, so cells keep their grid position
 * even when neighbours are hidden or joined. Each hands geometry to a Create*Primitive helper,
 * which returns null when nothing should be drawn, and stores results under keys built from row
 * and column indices. Borders are first gathered per grid boundary so that runs of equal style
 * merge into single lines.
 */
#pragma warning disable 1591
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Windows.Forms;
using ValleLia;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using SpreadsheetGear;
using static ValleLia.Application;
using ValleLia.Drawing.Text;

namespace ValleLia.Entities.General
{
	public partial class ChartForm
	{
		/// <summary>
		/// Fills myCell from one spreadsheet cell. Style values are only written where the
		/// spreadsheet gives them, so some settings already on the chart cell can survive, such as
		/// Decoration when the cell has no underline.
		/// </summary>
		private void SetCellByExcel(IRange cell, ChartCell myCell)
		{
			// If either argument is null the call does nothing at all.
			if (cell != null && myCell != null)
			{
				// 内容の取得
				myCell.Text = cell.Text;

				// 文字の定義
				if (!myCell.IsCurrentStyle())
				{
					// The style is created before any Style property is written, since every later
					// step assigns through myCell.Style.
					myCell.CreateStyle();
				}
				myCell.Style.FontName = cell.Font.Name;

				// The spreadsheet font size is multiplied by 0.35 and by scaleByCommand; for
				// example size 11 with scaleByCommand 1 gives 3.85.
				double fontSize = cell.Font.Size * 0.35 * scaleByCommand;
				myCell.Style.FontSize = fontSize;

				Setting setting = myCell.Style.TextSetting;
				// The base text position comes from GetAlignmentByExcel using both alignments and
				// the value type. The distributed and justify variants are stored separately below
				// in AlignmentHorizontal and AlignmentVertical.
				setting.Position = GetAlignmentByExcel(cell.HorizontalAlignment, cell.VerticalAlignment, cell.ValueType);
				setting.Bold = cell.Font.Bold;
				setting.Italic = cell.Font.Italic;
				// Vertical text is switched on only for an Orientation of exactly 255; any other
				// value turns it off.
				setting.Vertical = cell.Orientation == 255;
				// TextSetting is read, edited and assigned back as a whole, so the bold, italic,
				// position and vertical changes take effect only through this assignment.
				myCell.Style.TextSetting = setting;

				// 下線
				if (cell.Font.Underline != UnderlineStyle.None)
				{
					// Any underline style other than None becomes the single Underline decoration.
					// No underline leaves Decoration as it was.
					myCell.Style.Decoration = Primitives.Text.DecorationType.Underline;
				}
				// 文字色
				Color fcolor = cell.Font.Color;
				// Text, background and border colours all pass through GetColorNoByExcel, so chart
				// cells hold colour numbers rather than spreadsheet colours.
				myCell.Style.TextColorNo = GetColorNoByExcel(fcolor);
				// 背景
				Color backcolor = cell.Interior.Color;
				myCell.Style.BackgroundColorNo = GetColorNoByExcel(backcolor);
				// 水平
				HAlign halign = cell.HorizontalAlignment;
				// Only Distributed, Justify and CenterAcrossSelection have a chart equivalent
				// here. Every other horizontal alignment stores None and relies on the position
				// set above.
				ChartAlignmentType haligntype = ChartAlignmentType.None;
				if (halign == HAlign.Distributed)
				{
					haligntype = ChartAlignmentType.Distributed;
				}
				else if (halign == HAlign.Justify)
				{
					haligntype = ChartAlignmentType.JustifyDistributed;
				}
				else if (halign == HAlign.CenterAcrossSelection)
				{
					haligntype = ChartAlignmentType.CenterAcrossSelection;
				}
				myCell.Style.AlignmentHorizontal = haligntype;
				// 垂直
				VAlign valign = cell.VerticalAlignment;
				// Vertically only Distributed and Justify map to a chart alignment type; all
				// others store None.
				ChartAlignmentType valigntype = ChartAlignmentType.None;
				if (valign == VAlign.Distributed)
				{
					valigntype = ChartAlignmentType.Distributed;
				}
				else if (valign == VAlign.Justify)
				{
					valigntype = ChartAlignmentType.JustifyDistributed;
				}
				myCell.Style.AlignmentVertical = valigntype;
				// 折返し
				myCell.Style.AutoBreak = cell.WrapText;
				myCell.Style.ShrinkToFit = cell.ShrinkToFit;

				// 格子
				foreach (System.Enum e in System.Enum.GetValues(typeof(SpreadsheetGear.BordersIndex)))
				{
					// Every BordersIndex value is visited. A border whose LineStyle is None is
					// skipped, so the chart cell's existing border on that side is left untouched
					// rather than cleared.
					SpreadsheetGear.BordersIndex index = (SpreadsheetGear.BordersIndex)e;
					SpreadsheetGear.IBorder border = cell.Borders[index];
					if (border != null)
					{
						if (border.LineStyle != LineStyle.None)
						{
							// A new ChartLineStyle is built per visible border, so no style object
							// is shared between sides or cells.
							ChartLineStyle style = new ChartLineStyle();
							// 線色
							Color lcolor = border.Color;
							style.PenColorNo = GetColorNoByExcel(lcolor);
							// 線幅
							short linewidth = 1;
							// Hairline and Thin both give width number 1, Medium 9 and Thick 13.
							// Any other weight keeps the default of 1.
							BorderWeight weight = border.Weight;
							switch (weight)
							{
								case SpreadsheetGear.BorderWeight.Hairline:
									linewidth = 1;
									break;
								case SpreadsheetGear.BorderWeight.Thin:
									linewidth = 1;
									break;
								case SpreadsheetGear.BorderWeight.Medium:
									linewidth = 9;
									break;
								case SpreadsheetGear.BorderWeight.Thick:
									linewidth = 13;
									break;
							}
							style.PenWidthNo = linewidth;
							// 線種
							short linepattern = -1;
							// Line styles not listed keep pattern -1, which the check below turns
							// into a cleared border.
							LineStyle linestyle = border.LineStyle;
							switch (linestyle)
							{
								case LineStyle.None:			// 不明
									linepattern = -1;
									break;
								case LineStyle.Continous:		// 実線
									linepattern = 28;
									break;
								case LineStyle.Dash:			// 破線
									linepattern = 26;
									break;
								case LineStyle.Valvavan:				// 点線
									linepattern = 29;
									break;
								case LineStyle.DashValvavan:			// 一点鎖線
									linepattern = 2;
									break;
								case LineStyle.DashValvavanValvavan:		// 二点鎖線
									// DashValvavanValvavan maps to -1, so a dash-valvavan-valvavan border clears that
									// side instead of drawing it.
									linepattern = -1;
									break;
								case LineStyle.Double:			// 不明
									linepattern = 1;
									break;
								case LineStyle.SlantDashValvavan:	// 不明
									linepattern = 1;
									break;
							}
							style.PenPatternNo = linepattern;
							// タイプ
							ChartBorderType type = ChartBorderType.Left;
							// Only the four edges and two diagonals are mapped. Any other index
							// falls back to Left, so it is applied to the left edge.
							switch (index)
							{
								case SpreadsheetGear.BordersIndex.DiagonalDown:
									type = ChartBorderType.BackSlash;
									break;
								case SpreadsheetGear.BordersIndex.DiagonalUp:
									type = ChartBorderType.Slash;
									break;
								case SpreadsheetGear.BordersIndex.EdgeBottom:
									type = ChartBorderType.Bottom;
									break;
								case SpreadsheetGear.BordersIndex.EdgeLeft:
									type = ChartBorderType.Left;
									break;
								case SpreadsheetGear.BordersIndex.EdgeRight:
									type = ChartBorderType.Right;
									break;
								case SpreadsheetGear.BordersIndex.EdgeTop:
									type = ChartBorderType.Top;
									break;
							}
							// 設定
							if (style.PenPatternNo < 0) {
								// A negative pattern number means the side is set with a null
								// style, which is how a border gets removed.
								style = null;
							}
							myCell.SetBorder(type, style);
						}
					}
				}
				// GC.KeepAlive(this) keeps the form reachable until this point; every method in
				// this part ends the same way.
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Looks up the spreadsheet cell at myCell's row and column in WorkBookRange and copies it
		/// in. myCell must be non-null here, because its Address is read before the overload's null
		/// check runs.
		/// </summary>
		public void SetCellByExcel(ChartCell myCell)
		{
			IRange cell = WorkBookRange[myCell.Address.RowIndex, myCell.Address.ColumnIndex];
			SetCellByExcel(cell, myCell);
			GC.KeepAlive(this);
		}

		// プリミティブの生成
		protected Primitives.Primitives GetPrimitivesPaint(IDrawingSurface drawingSurface, bool background)
		{
			// Builds one painted area per visible cell, keyed "pArea{row}-{column}".
			Primitives.Primitives primitives = new Primitives.Primitives();
			// The scale starts at 1. When scaling is on, it becomes 1 / TransformScale, and then
			// may be overridden by 1 / shading scale or 1 / BaseViewport.Scale. For example,
			// TransformScale 2 gives scale 0.5, so a 100-wide column is drawn 50 wide. A zero
			// divisor leaves the earlier value.
			double scale = 1;
			if (scaling && drawingSurface.TransformScale != 0)
			{
				scale = 1 / drawingSurface.TransformScale;
			}
			if (scaling && drawingSurface.Type == DrawingSurfaceType.Shading)
			{
				double sc = 0;
				if (TryGetShadingScale(drawingSurface as ShadingDrawingSurface, ref sc))
				{
					scale = 1 / sc;
				}
			}
			else if (scaling && drawingSurface.Type == DrawingSurfaceType.ARC)
			{
				if (drawingSurface.BaseViewport != null && drawingSurface.BaseViewport.Scale != 0)
				{
					scale = 1 / drawingSurface.BaseViewport.Scale;
				}
			}
			// 描画開始点
			double basex = 0;
			double basey = 0;
			// 各行列
			for (int i = 0; i < rows.Count; i++)
			{
				for (int j = 0; j < columns.Count; j++)
				{
					// Hidden cells get no area, but the column width is still added to basex
					// below, so later cells stay in place.
					if (!this[i, j].IsHide())
					{
						short colorNo = this[i, j].Style.BackgroundColorNo;
						// A nonzero BackgroundCustomColor overrides the colour number with a pen
						// colour matched to that ARGB value.
						if (this[i, j].Style.BackgroundCustomColor != 0)
						{
							colorNo = CustomColors.GetPenColor(System.Drawing.Color.FromArgb((int)this[i, j].Style.BackgroundCustomColor));
						}
						// 結合セル
						if (this[i, j].IsJointMainCell())
						{
							// A joint main cell is painted with its jointed width and height,
							// covering the whole merged block from its top-left corner.
							Math.Point yvector = this.YVector * basey;
							Math.Point xbector = vector * basex;
							Math.Point point = basePoint + xbector - yvector;
							double height = this[i, j].JointedHeight * scale;
							var parea = CreatePaintAreaPrimitive(point, this[i, j].JointedWidth * scale, height, colorNo, background);
							if (parea != null)
							{
								primitives.Add("pArea" + i + "-" + j, parea);
							}
						}
						else
						{
							Math.Point yvector = this.YVector * basey;
							Math.Point xbector = vector * basex;
							Math.Point point = basePoint + xbector - yvector;
							double height = rows.get_Height(i) * scale;
							var parea = CreatePaintAreaPrimitive(point, columns.get_Width(j) * scale, height, colorNo, background);
							if (parea != null)
							{
								primitives.Add("pArea" + i + "-" + j, parea);
							}
						}
					}
					// basex advances per column and resets per row. basey advances per row along
					// -YVector, so the top-left corner of cell (i, j) is basePoint + vector *
					// basex - YVector * basey.
					basex += columns.get_Width(j) * scale;
				}
				basex = 0;
				basey += rows.get_Height(i) * scale;
			}
			GC.KeepAlive(this);
			return primitives;
		}

		/// <summary>
		/// Builds text primitives for cells with text, keyed "text{i}-{j}". Circuit-type cells also
		/// get symbol primitives keyed "text{i}-{j}[symbolKey]". Scaling follows the same rules as
		/// GetPrimitivesPaint.
		/// </summary>
		protected Primitives.Primitives GetPrimitivesText(IDrawingSurface drawingSurface)
		{
			Primitives.Primitives primitives = new Primitives.Primitives();
			double scale = 1;
			if (scaling && drawingSurface.TransformScale != 0)
			{
				scale = 1 / drawingSurface.TransformScale;
			}
			if (scaling && drawingSurface.Type == DrawingSurfaceType.Shading)
			{
				double sc = 0;
				if (TryGetShadingScale(drawingSurface as ShadingDrawingSurface, ref sc))
				{
					scale = 1 / sc;
				}
			}
			else if (scaling && drawingSurface.Type == DrawingSurfaceType.ARC)
			{
				if (drawingSurface.BaseViewport != null && drawingSurface.BaseViewport.Scale != 0)
				{
					scale = 1 / drawingSurface.BaseViewport.Scale;
				}
			}
			// 描画開始点
			double basex = 0;
			double basey = 0;
			// 各行列
			for (int i = 0; i < rows.Count; i++)
			{
				// When rows[i] is true the whole row is skipped, but basey still advances after
				// it. When columns[j] is true only that cell is skipped, and basex still advances.
				if (!rows[i])
				{
					for (int j = 0; j < columns.Count; j++)
					{
						if (!columns[j])
						{
							if (!string.IsNullOrEmpty(this[i, j].Text))
							{
								bool curcuittype = false;
								ChartCell cell;
								// Circuit checks run only when circuitTypes is set. Otherwise
								// every cell is drawn as it is.
								if (this.circuitTypes != null)
								{
									curcuittype = this.IsCurcuitWithSymbolColumn(this[i, j].Address);
									if (curcuittype)
									{
										// For a circuit-type cell, a new ChartCell is filled by
										// Copy and centred, instead of changing the alignment of
										// this[i, j] itself.
										cell = new ChartCell(this, i, j);
										cell.Copy(this[i, j]);
										Setting st = cell.Style.TextSetting;
										st.Position = ValleLia.Drawing.Text.Alignment.Center;
										cell.Style.TextSetting = st;
									}
									else cell = this[i, j];
								}
								else cell = this[i, j];
								Math.Point yvector = this.YVector * basey;
								Math.Point xvector = vector * basex;
								Math.Point point = basePoint + xvector - yvector;
								// CreateTextPrimitive can return null, for example when margins
								// leave no room, and then neither the text nor its symbols are
								// added.
								var text = CreateTextPrimitive(point, cell, scale);
								if (text != null)
								{
									primitives.Add("text" + i + "-" + j, text);
									if (curcuittype)
									{
										// The symbol primitives are built from the finished text
										// primitive, so they follow its position and setting.
										Primitives.Primitives curcuits = this.CreateCurcuitTypeSymbolPrimitive(text, cell, scale);
										foreach (var key in curcuits.Keys)
										{
											primitives.Add("text" + i + "-" + j + "[" + key + "]", curcuits[key]);
										}
									}
								}
							}
						}
						basex += columns.get_Width(j) * scale;
					}
				}
				basex = 0;
				basey += rows.get_Height(i) * scale;
			}
			GC.KeepAlive(this);
			return primitives;
		}

		/// <summary>
		/// Turns cell borders into line primitives: horizontal runs, then vertical runs, then
		/// diagonals. Returns null when the chart has no rows or no columns.
		/// </summary>
		protected Primitives.Primitives GetPrimitivesBorder(IDrawingSurface drawingSurface)
		{
			if (rows.Count != 0 && columns.Count != 0)
			{
				// setRows has one entry per horizontal boundary (rows.Count + 1) and setColumns
				// one per vertical boundary. Boundary k is the top edge of row or column k, and k
				// + 1 is its bottom or right edge.
				ChartBorderLines[] setRows = new ChartBorderLines[rows.Count + 1];
				setRows[0] = new ChartBorderLines();
				ChartBorderLines[] setColumns = new ChartBorderLines[columns.Count + 1];
				setColumns[0] = new ChartBorderLines();
				// 表に仕切り線の設定
				for (int i = 0; i < rows.Count; i++)
				{
					setRows[i + 1] = new ChartBorderLines();
					for (int j = 0; j < columns.Count; j++)
					{
						// Column boundaries are created only while walking the first row, so each
						// is allocated once.
						if (i == 0) setColumns[j + 1] = new ChartBorderLines();
						ChartCell cell = this[i, j];
						ChartLineStyle lstyle = cell.GetBorder(ChartBorderType.Top);
						// A shared boundary receives both neighbours' edges. The lower cell's Top
						// is set after the upper cell's Bottom, and the right cell's Left after
						// the left cell's Right. Null borders are never passed, so they clear
						// nothing.
						if (lstyle != null) setRows[i].SetLineStyle(j, lstyle);
						lstyle = cell.GetBorder(ChartBorderType.Bottom);
						if (lstyle != null) setRows[i + 1].SetLineStyle(j, lstyle);
						lstyle = cell.GetBorder(ChartBorderType.Left);
						if (lstyle != null) setColumns[j].SetLineStyle(i, lstyle);
						lstyle = cell.GetBorder(ChartBorderType.Right);
						if (lstyle != null) setColumns[j + 1].SetLineStyle(i, lstyle);
					}
				}

				// Scale is chosen by the same rules as the paint and text methods.
				Primitives.Primitives primitives = new Primitives.Primitives();
				// 線をあてはめ
				double scale = 1;
				if (scaling && drawingSurface.TransformScale != 0)
				{
					scale = 1 / drawingSurface.TransformScale;
				}
				if (scaling && drawingSurface.Type == DrawingSurfaceType.Shading)
				{
					double tmp = 0;
					if (TryGetShadingScale(drawingSurface as ShadingDrawingSurface, ref tmp))
					{
						scale = 1 / tmp;
					}
				}
				else if (scaling && drawingSurface.Type == DrawingSurfaceType.ARC)
				{
					if (drawingSurface.BaseViewport != null && drawingSurface.BaseViewport.Scale != 0)
					{
						scale = 1 / drawingSurface.BaseViewport.Scale;
					}
				}
				// pline is the run being built and pstyle is the style of the previous segment.
				// Both reset at the end of each boundary.
				Primitives.Line pline = null;
				ChartLineStyle pstyle = null;

				// 横線
				Math.Point yvector = -YVector;
				// yvector is -YVector, so adding yvector * basey moves down the chart.
				double basex = 0;
				double basey = 0;
				for (int i = 0; i < setRows.Length; i++)
				{
					for (int j = 0; j < setRows[i].Count; j++)
					{
						if (setRows[i] != null)
						{
							if (pstyle != null)
							{
								if (pline != null)
								{
									// A segment whose style equals the previous one extends the
									// current run's end by one column width. For styles A, A, B,
									// one line covers the first two columns and a second starts at
									// the third.
									if (pstyle.Equals(setRows[i][j]))
									{
										pline.Shape.E += vector * columns.get_Width(j) * scale;
									}
									else
									{
										// A differing style closes the run under key
										// "lineH{i}-{j}", and the check below then starts a new
										// run at this column.
										primitives.Add("lineH" + i + "-" + j, pline);
										pline = null;
									}
								}
							}
							// A new run starts at the segment's left edge and ends at its right
							// edge. CreateLinePrimitive takes (e, s) in that order, so Shape.S is
							// the left point and Shape.E the right one.
							if (pline == null)
							{
								if (setRows[i][j] != null)
								{
									Math.Point p1 = yvector * basey;
									Math.Point p2 = vector * (columns.get_Width(j) * scale + basex);
									Math.Point s = basePoint + p2 + p1;
									Math.Point p3 = yvector * basey;
									Math.Point p4 = vector * basex;
									Math.Point e = basePoint + p4 + p3;
									pline = CreateLinePrimitive(e, s, setRows[i][j]);
								}
							}
						}
						else
						{
							if (pstyle != null)
							{
								if (pline != null)
								{
									primitives.Add("lineH" + i + "-" + j, pline);
									pline = null;
								}
							}
						}
						pstyle = setRows[i][j];
						basex += columns.get_Width(j) * scale;
					}
					// Any open run is flushed at the end of the boundary under "lineH{i}", a key
					// distinct from the mid-row keys.
					if (pstyle != null)
					{
						if (pline != null)
						{
							primitives.Add("lineH" + i, pline);
							pline = null;
						}
					}
					pstyle = null;
					basex = 0;
					// The last boundary has no row below it, so basey only advances for real rows.
					if (i < rows.Count) basey += rows.get_Height(i) * scale;
				}

				// 縦線
				basex = 0;
				basey = 0;
				// Vertical boundaries are merged the same way, with runs growing downwards by row
				// height. Shape.S is the top point and Shape.E the bottom one.
				for (int i = 0; i < setColumns.Length; i++)
				{
					for (int j = 0; j < setColumns[i].Count; j++)
					{
						if (setColumns[i][j] != null)
						{
							if (pstyle != null)
							{
								if (pline != null)
								{
									if (pstyle.Equals(setColumns[i][j]))
									{
										pline.Shape.E += yvector * rows.get_Height(j) * scale;
									}
									else
									{
										primitives.Add("lineV" + i + "-" + j, pline);
										pline = null;
									}
								}
							}
							if (pline == null)
							{
								if (setColumns[i][j] != null)
								{
									Math.Point p1 = vector * basex;
									Math.Point p2 = yvector * (rows.get_Height(j) * scale + basey);
									Math.Point s = basePoint + p2 + p1;
									Math.Point p3 = vector * basex;
									Math.Point p4 = yvector * basey;
									Math.Point e = basePoint + p4 + p3;
									pline = CreateLinePrimitive(e, s, setColumns[i][j]);
								}
							}
						}
						else
						{
							if (pstyle != null)
							{
								if (pline != null)
								{
									primitives.Add("lineV" + i + "-" + j, pline);
									pline = null;
								}
							}
						}
						pstyle = setColumns[i][j];
						basey += rows.get_Height(j) * scale;
					}
					if (pstyle != null)
					{
						if (pline != null)
						{
							primitives.Add("lineV" + i, pline);
							pline = null;
						}
					}
					pstyle = null;
					basey = 0;
					// basex advances by the width of column i after boundary i, except after the
					// last boundary.
					if (i < columns.Count) basex += columns.get_Width(i) * scale;
				}

				// 斜線
				basey = 0;
				// Diagonals are drawn per visible cell across its jointed width and height, so a
				// merged cell gets one diagonal over the whole block.
				for (int i = 0; i < rows.Count; i++)
				{
					basex = 0;
					for (int j = 0; j < columns.Count; j++)
					{
						if (!this[i, j].IsHide())
						{
							ChartLineStyle style = this[i, j].GetBorder(ChartBorderType.Slash);
							if (style != null)
							{
								// Slash runs from the bottom-left corner (Shape.S) to the
								// top-right corner (Shape.E), keyed "lineS{i}-{j}".
								double height = this[i, j].JointedHeight * scale;
								double width = this[i, j].JointedWidth * scale;
								Math.Point p1 = vector * (width + basex);
								Math.Point p2 = yvector * basey;
								Math.Point s = basePoint + p2 + p1;
								Math.Point p3 = vector * basex;
								Math.Point p4 = yvector * (height + basey);
								Math.Point e = basePoint + p4 + p3;
								Primitives.Line line = CreateLinePrimitive(e, s, style);
								if (line != null)
								{
									primitives.Add("lineS" + i + "-" + j, line);
								}
							}
							style = this[i, j].GetBorder(ChartBorderType.BackSlash);
							if (style != null)
							{
								double height = this[i, j].JointedHeight * scale;
								double width = this[i, j].JointedWidth * scale;
								// BackSlash runs from the top-left corner (Shape.S) to the
								// bottom-right corner (Shape.E), keyed "lineBS{i}-{j}".
								Math.Point p1 = vector * (width + basex);
								Math.Point p2 = yvector * (height + basey);
								Math.Point s = basePoint + p2 + p1;
								Math.Point p3 = vector * basex;
								Math.Point p4 = yvector * basey;
								Math.Point e = basePoint + p4 + p3;
								Primitives.Line line = CreateLinePrimitive(e, s, style);
								if (line != null)
								{
									primitives.Add("lineBS" + i + "-" + j, line);
								}
							}
						}
						if (j < columns.Count) basex += columns.get_Width(j) * scale;
					}
					if (i < rows.Count) basey += rows.get_Height(i) * scale;
				}
				GC.KeepAlive(this);
				return primitives;
			}
			GC.KeepAlive(this);
			return null;
		}

		// 線作成
		protected Primitives.Line CreateLinePrimitive(Math.Point s, Math.Point e, ChartLineStyle style)
		{
			// A null style yields no line. Callers rely on this to skip undefined segments.
			// Colour, pattern and width numbers are taken from the style unchanged.
			if (style == null) return null;
			Primitives.Line line = new Primitives.Line();
			line.Shape.S = s;
			line.Shape.E = e;
			line.PenColor = style.PenColorNo;
			line.PenPattern = style.PenPatternNo;
			line.PenWidth = style.PenWidthNo;
			GC.KeepAlive(this);
			return line;
		}

		// ビット図形作成
		protected Primitives.PaintArea CreatePaintAreaPrimitive(Math.Point point, double width, double height, short colorNo, bool background)
		{
			// A negative colour number means no fill. Then an area is only made when background is
			// requested, and it is made with the Paint flag and pen colour 0 instead of a fill.
			if (colorNo < 0 && !background) return null;
			Primitives.PaintArea paintArea = new Primitives.PaintArea();
			paintArea.NoneHidePart = true;
			// The four corners go clockwise from the top-left: right along vector, then down along
			// -YVector. Each corner has one IsSplines entry, false, so every edge is straight.
			paintArea.Points.Add(point);
			paintArea.Points.Add(point + vector * width);
			paintArea.Points.Add(point + vector * width - YVector * height);
			paintArea.Points.Add(point - YVector * height);
			paintArea.IsSplines.Add(false);
			paintArea.IsSplines.Add(false);
			paintArea.IsSplines.Add(false);
			paintArea.IsSplines.Add(false);
			if (colorNo < 0)
			{
				paintArea.Paint = PaintFlags.Paint;
				paintArea.PenColor = 0;
			}
			else
			{
				paintArea.Paint = PaintFlags.Fill;
				paintArea.PenColor = colorNo;
			}
			GC.KeepAlive(this);
			return paintArea;
		}

		// 文字作成
		protected Primitives.Text CreateTextPrimitive(Math.Point point, ChartCell cell, double scale)
		{
			// Returns null for a null, hidden or empty cell, for zero scale, or when the margins
			// leave no positive width or height.
			if (cell != null && scale != 0 && !cell.IsHide() && !string.IsNullOrEmpty(cell.DisplayText))
			{
				// 座標計算
				Math.Point mpoint = YVector * (cell.Style.MarginTop * scale);
				// The anchor starts at the content area's top-left, moved in by the scaled left
				// and top margins.
				point += (this.vector * (cell.Style.MarginLeft * scale)) - mpoint;
				// サイズ計算
				double width = cell.JointedWidth - cell.Style.MarginLeft;
				double wmsize = (width - cell.Style.MarginRight) * scale;
				double height = cell.JointedHeight - cell.Style.MarginTop;
				double hmsize = (height - cell.Style.MarginBottom) * scale;

				if (wmsize > 0 && hmsize > 0)
				{
					// 位置合わせ
					switch (cell.Style.TextSetting.Position)
					{
						// For the top alignments the anchor moves the full content height along
						// -YVector, and for the middle ones half of it. The bottom alignments are
						// not listed and keep the anchor at the content top.
						case ValleLia.Drawing.Text.Alignment.LeftTop:
						case ValleLia.Drawing.Text.Alignment.Top:
						case ValleLia.Drawing.Text.Alignment.RightTop:
							point -= YVector * hmsize;
							break;
						case ValleLia.Drawing.Text.Alignment.Left:
						case ValleLia.Drawing.Text.Alignment.Center:
						case ValleLia.Drawing.Text.Alignment.Right:
							point -= YVector * (hmsize * 0.5F);
							break;
					}
					// Centre alignments move the anchor half the content width along vector and
					// right alignments the full width. Left alignments leave it at the left
					// margin.
					switch (cell.Style.TextSetting.Position)
					{
						case ValleLia.Drawing.Text.Alignment.Top:
						case ValleLia.Drawing.Text.Alignment.Center:
						case ValleLia.Drawing.Text.Alignment.Bottom:
							point += vector * (wmsize * 0.5F);
							break;
						case ValleLia.Drawing.Text.Alignment.RightTop:
						case ValleLia.Drawing.Text.Alignment.Right:
						case ValleLia.Drawing.Text.Alignment.RightBottom:
							point += vector * wmsize;
							break;
					}
					// テキスト設定初期化
					Setting setting = cell.Style.TextSetting;
					// The string drawn is DisplayText, not Text, and scaling follows this form's
					// scaling flag.
					setting.String = cell.DisplayText;
					setting.Scaling = this.scaling;
					// Fitted display values replace the style's values only when shrinking,
					// decoration fitting or distribution is in use. A zero display value keeps the
					// style's own value.
					if (cell.Style.ShrinkToFit || cell.Style.DecorationToFit || cell.Style.IsDistributed())
					{
						if (cell.DisplayMagnification != 0) { setting.Magnification = cell.DisplayMagnification; }
						if (cell.DisplaySpace != 0) { setting.Space = cell.DisplaySpace; }
						if (cell.DisplayLineSpace != 0) { setting.LineSpace = cell.DisplayLineSpace; }
						if (cell.DisplayLeftRightMargin != 0) { setting.LeftRightMargin = cell.DisplayLeftRightMargin; }
					}
					// The top and bottom margin is only taken from display values when decoration
					// fitting is on.
					if (cell.Style.DecorationToFit)
					{
						if (cell.DisplayTopBottomMargin != 0) { setting.TopBottomMargin = cell.DisplayTopBottomMargin; }
					}
					// The text is laid out along this form's normal and vector. Colour and
					// decoration come from the cell style, and the text uses the Paper drawing
					// type.
					Primitives.Text text = new Primitives.Text();
					text.Background = false;
					text.Normal = this.normal;
					text.Vector = this.vector;
					text.Point = point;
					text.Setting = setting;
					text.PenColor = cell.Style.TextColorNo;
					text.Decoration = cell.Style.Decoration;
					text.DecorationSize = cell.Style.DecorationSize;
					text.TypeOfText = Primitives.Text.DrawingType.Paper;
					GC.KeepAlive(this);
					return text;
				}
			}
			GC.KeepAlive(this);
			return null;
		}
	}
}
#pragma warning restore 1591
