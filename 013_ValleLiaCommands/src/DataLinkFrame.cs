/*
 * Defines two kinds of frame that a DataLinkSpreadsheetGearView draws over the grid: a cell-range
 * frame and an attribute-item frame. The cell-range frame can be split into equal parts and can
 * carry "＋" and "－" buttons for adding or removing rows or columns. Both frame kinds override the
 * base rules for moving and resizing, the list of frame IDs that move along with them, the
 * end-of-move handling and drawing. View.IsDirLeftRight picks the working axis: top-to-bottom uses
 * rows and PartsHeight, and left-right uses columns and PartsWidth. Button sizes are measured once
 * by CreateAddArea and CreateDelArea. Hit tests, GetWholeRectangle and Draw all rebuild the button
 * rectangles from the frame's current corners.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Math;
using SpreadsheetGear.Controls;
using Rectangle = System.Drawing.Rectangle;
using Point = System.Drawing.Point;

namespace ValleLia.Commands;

/// <summary>
/// データ連結用枠データクラス(セル範囲枠)
/// </summary>
public class DataLinkCellRangeFrame : DataLinkFrameData
{
	/// <summary>
	/// Columns per part when the view runs left-right; zero turns off splitting on that axis.
	/// </summary>
	public int PartsWidth;

	/// <summary>
	/// Rows per part when the view runs top-to-bottom; zero turns off splitting on that axis.
	/// </summary>
	public int PartsHeight;

	/// <summary>
	/// Line width of the part divider lines drawn in Draw.
	/// </summary>
	public float SplitterPenWidth;

	/// <summary>
	/// Set by CreateAddArea and cleared by RemoveAddArea; it gates the "＋" hit test, its drawing
	/// and its share of GetWholeRectangle.
	/// </summary>
	private bool isCanAdd;

	/// <summary>
	/// Pixel size of the "＋" button, measured in CreateAddArea; its position is recomputed on every
	/// use.
	/// </summary>
	private SizeF addAreaSize;

	/// <summary>
	/// Set by CreateDelArea; no method in this class clears it.
	/// </summary>
	private bool isCanDel;

	private SizeF delAreaSize;

	/// <summary>
	/// IsAttachingToMainRange only tests whether this is zero.
	/// </summary>
	public int Index;

	/// メインのセル範囲
	public bool MainRange
	{
		get
		{
			// Only the exact ID "CellRange.Main" counts as the main range; every other cell-range
			// frame is treated as a sub range.
			bool result = base.ID == "CellRange.Main";
			GC.KeepAlive(this);
			return result;
		}
	}

	/// 行列追加領域の生成有無
	public bool CanAdd
	{
		get
		{
			return isCanAdd;
		}
	}

	/// 行列削除領域の生成有無
	public bool CanDel
	{
		get
		{
			return isCanDel;
		}
	}

	/// パーツの座標リスト
	public int[] PartPosList
	{
		get
		{
			// Returns the start row (or column) and then each divider position. Example: Row=10,
			// Height=9, PartsHeight=3 gives 9/3-1=2 dividers, so the result is [10,13,16]. A zero
			// part size, or a part larger than the frame, leaves only [Row].
			List<int> list = new List<int>();
			int partSize;
			int height;
			if (!base.View.IsDirLeftRight)
			{
				list.Add(base.Row);
				partSize = PartsHeight;
				if (partSize != 0)
				{
					// Integer division drops any remainder. For Height=10 and PartsHeight=3 there
					// are still 2 dividers.
					int rowDividerCount = base.Height / partSize - 1;
					height = base.Row + partSize;
					if (0 < rowDividerCount)
					{
						int rowsLeft = rowDividerCount;
						do
						{
							list.Add(height);
							height += PartsHeight;
							rowsLeft--;
						}
						while (rowsLeft > 0);
					}
				}
			}
			else
			{
				list.Add(base.Column);
				partSize = PartsWidth;
				if (partSize != 0)
				{
					int columnDividerCount = base.Width / partSize - 1;
					int column = base.Column + partSize;
					if (0 < columnDividerCount)
					{
						int columnsLeft = columnDividerCount;
						do
						{
							list.Add(column);
							column += PartsWidth;
							columnsLeft--;
						}
						while (columnsLeft > 0);
					}
				}
			}
			int[] result = list.ToArray();
			GC.KeepAlive(this);
			return result;
		}
	}

	private Font FontInArea
	{
		get
		{
			// Each read builds a new bold Font from the default control font, the same font
			// CreateArea measures with, so the drawn mark matches the measured size.
			Font result = new Font(Control.DefaultFont, FontStyle.Bold);
			GC.KeepAlive(this);
			return result;
		}
	}

	public DataLinkCellRangeFrame(DataLinkSpreadsheetGearView view, string id, int sheetIndex, int row, int column, int width, int height, Color color)
		: base(view, id, sheetIndex, row, column, width, height, color)
	{
		// Cell-range frames can always be dragged.
		base.CanMove = true;
	}

	/// <summary>
	/// 「＋」ボタンを生成
	/// </summary>
	/// <param name="graphics">グラフィックスデバイス</param>
	public void CreateAddArea(Graphics graphics)
	{
		// The size is measured only on the first call with a non-null Graphics. Later calls keep
		// the stored size until RemoveAddArea clears the flag.
		if (graphics != null && !isCanAdd)
		{
			isCanAdd = true;
			SizeF sizeF = CreateArea(graphics, "＋");
			addAreaSize = sizeF;
		}
	}

	/// <summary>
	/// 「－」ボタンを生成
	/// </summary>
	/// <param name="graphics">グラフィックスデバイス</param>
	public void CreateDelArea(Graphics graphics)
	{
		if (graphics != null && !isCanDel)
		{
			isCanDel = true;
			SizeF sizeF = CreateArea(graphics, "－");
			delAreaSize = sizeF;
		}
	}

	/// 「＋」ボタンを削除
	public void RemoveAddArea()
	{
		isCanAdd = false;
	}

	/// <summary>
	/// 行列追加領域を含むかどうか
	/// </summary>
	/// <param name="point">座標(ペイン上)</param>
	/// <returns>座標が「＋」ボタンの領域に含まれるとき、{true}、それ以外、{false}</returns>
	public bool ContainsAddArea(Point point)
	{
		if (!isCanAdd)
		{
			return false;
		}
		// The pane point is converted before it is compared with the rectangle GetAddAreaRect
		// builds using RangeLocationFlags.None.
		point = base.View.PaneToExcelScreen(point);
		bool result = GetAddAreaRect().Contains(point);
		GC.KeepAlive(this);
		return result;
	}

	/// <summary>
	/// 行列削除領域を含むかどうか
	/// </summary>
	/// <param name="point">座標(ペイン上)</param>
	/// <returns>座標が「－」ボタンの領域に含まれるとき、{true}、それ以外、{false}</returns>
	public bool ContainsDelArea(Point point)
	{
		if (!isCanDel)
		{
			return false;
		}
		// Same conversion as in ContainsAddArea, so the point is compared in the space of
		// GetDelAreaRect.
		point = base.View.PaneToExcelScreen(point);
		bool result = GetDelAreaRect().Contains(point);
		GC.KeepAlive(this);
		return result;
	}

	/// 追加した部分枠が、メイン範囲にくっつくかどうか
	public bool IsAttachingToMainRange(int frameRow, int frameColumn, int frameWidth, int frameHeight)
	{
		// Only sub range 0 can attach. In top-to-bottom mode it must share the given frame's
		// column and start on the row just below it; for frameRow=5 and frameHeight=4 that means
		// Row==9. In left-right mode it must share the row and start at frameColumn+frameWidth.
		if (MainRange)
		{
			return false;
		}
		if (Index != 0)
		{
			return false;
		}
		if (!base.View.IsDirLeftRight)
		{
			GC.KeepAlive(this);
			return base.Column == frameColumn && base.Row == frameRow + frameHeight;
		}
		return base.Row == frameRow && base.Column == frameColumn + frameWidth;
	}

	/// <summary>
	/// 全体矩形座標の取得
	/// </summary>
	/// <returns>矩形範囲の座標を返す</returns>
	public Rectangle GetWholeRectangle()
	{
		// Takes the frame's pixel corners, widens them to cover any buttons, then maps the box
		// back to cells. X is the left column and Y is the top row.
		Point2D point = default(Point2D);
		Point2D point2 = default(Point2D);
		ToPoint(RangeLocationFlags.None, ref point, ref point2);
		RectangleF rect = RectangleF.FromLTRB((float)point.X, (float)point.Y, (float)point2.X, (float)point2.Y);
		if (isCanAdd)
		{
			RectangleF addAreaRect = GetAddAreaRect();
			rect = RectangleF.Union(rect, addAreaRect);
		}
		if (isCanDel)
		{
			RectangleF delAreaRect = GetDelAreaRect();
			rect = RectangleF.Union(rect, delAreaRect);
		}
		double y = rect.Y;
		double x = rect.X;
		double topRow;
		double leftColumn;
		base.View.LocationToRange(x, y, out topRow, out leftColumn);
		double bottom = rect.Bottom;
		double right = rect.Right;
		double bottomRow;
		double rightColumn;
		base.View.LocationToRange(right, bottom, out bottomRow, out rightColumn);
		// The far edge is rounded up so that a button partly covering a cell includes that cell; a
		// bottom edge at row 12.3 becomes 13. The top-left is only truncated by the int cast.
		bottomRow = System.Math.Ceiling(bottomRow);
		rightColumn = System.Math.Ceiling(rightColumn);
		Rectangle result = Rectangle.FromLTRB((int)leftColumn, (int)topRow, (int)rightColumn, (int)bottomRow);
		GC.KeepAlive(this);
		return result;
	}

	/// <param name="overrideFrames">移動後の仮枠</param>
	/// <returns>移動が可能かどうか</returns>
	public override bool MoveValid(DataLinkFrameData[] overrideFrames)
	{
		// A null set of moved frames is rejected. An empty set passes.
		if (overrideFrames == null)
		{
			return false;
		}
		for (int i = 0; i < overrideFrames.Length; i++)
		{
			DataLinkFrameData dataLinkFrameData = overrideFrames[i];
			// The move is refused if any other frame in the set is a cell-range frame (subclasses
			// included, through "is"), or exactly an area-range frame or an area-range group
			// frame. The frame's own ID is skipped.
			if (dataLinkFrameData.ID != base.ID && (dataLinkFrameData is DataLinkCellRangeFrame || dataLinkFrameData.GetType() == typeof(DataLinkAreaRangeFrame) || dataLinkFrameData.GetType() == typeof(DataLinkGroupForAreaRangeFrame)))
			{
				return false;
			}
		}
		GC.KeepAlive(this);
		return true;
	}

	/// <summary>
	/// 移動終了
	/// </summary>
	/// <param name="isCancel">移動キャンセルか</param>
	/// <param name="isFollowing">仮枠以外の枠をつれて、相対移動するか</param>
	/// <param name="deltaRow">移動行量</param>
	/// <param name="deltaColumn">移動列量</param>
	public override void MoveEnd([MarshalAs(UnmanagedType.U1)] bool isCancel, [MarshalAs(UnmanagedType.U1)] bool isFollowing, int deltaRow, int deltaColumn)
	{
		// The base handles the move first. On a confirmed move the view then refreshes its
		// attribute and static items; a cancelled move refreshes nothing.
		base.MoveEnd(isCancel, isFollowing, deltaRow, deltaColumn);
		if (!isCancel)
		{
			base.View.UpdateAttrItems();
			base.View.UpdateStaticItems();
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// 連動先の枠IDのリスト
	/// </summary>
	/// <returns>連動先の枠IDのリスト</returns>
	public override List<string> GetFrameIDsMoveWith()
	{
		// The main range adds sub range 0 when that frame exists and the view reports it as
		// connected.
		List<string> frameIDsMoveWith = base.GetFrameIDsMoveWith();
		if (MainRange)
		{
			string text = base.View.CreateSubRangeFrameID(0);
			if (base.View.FrameList.GetCellRangeFrame(text) != null && base.View.IsMainRangeConnectSubRange())
			{
				frameIDsMoveWith.Add(text);
			}
		}
		else
		{
			// A sub range other than sub range 0, or any sub range when not connected, returns
			// only the base list. Attribute and static items are then left out.
			if (base.ID != base.View.CreateSubRangeFrameID(0) || !base.View.IsMainRangeConnectSubRange())
			{
				GC.KeepAlive(this);
				return frameIDsMoveWith;
			}
			DataLinkCellRangeFrame cellRangeFrame = base.View.FrameList.GetCellRangeFrame("CellRange.Main");
			if (cellRangeFrame == null)
			{
				GC.KeepAlive(this);
				// If the main frame cannot be found, this path returns null instead of a list.
				return null;
			}
			frameIDsMoveWith.Add(cellRangeFrame.ID);
		}
		// Every attribute property ID is added as a frame ID. "DataLink.Count" also adds the
		// area-range frame and its group frame when they exist.
		foreach (string key in base.View.AttrItemPropertyIDs.Keys)
		{
			frameIDsMoveWith.Add(key);
			if (!(key == "DataLink.Count"))
			{
				continue;
			}
			DataLinkAreaRangeFrame areaRangeFrame = base.View.FrameList.GetAreaRangeFrame();
			if (areaRangeFrame != null)
			{
				frameIDsMoveWith.Add(areaRangeFrame.ID);
			}
			DataLinkGroupForAreaRangeFrame groupForAreaRangeFrame = base.View.FrameList.GetGroupForAreaRangeFrame();
			if (groupForAreaRangeFrame != null)
			{
				frameIDsMoveWith.Add(groupForAreaRangeFrame.ID);
			}
		}
		// Static items inside the main range follow both the main range and sub range 0. The loop
		// assumes the returned array is not null.
		DataLinkFrameData[] staticItemsInMainRangeFrame = base.View.GetStaticItemsInMainRangeFrame();
		int itemIndex = 0;
		if (0 < staticItemsInMainRangeFrame.Length)
		{
			do
			{
				frameIDsMoveWith.Add(staticItemsInMainRangeFrame[itemIndex].ID);
				itemIndex++;
			}
			while (itemIndex < staticItemsInMainRangeFrame.Length);
		}
		GC.KeepAlive(this);
		return frameIDsMoveWith;
	}

	/// <param name="overrideFrames">移動後の仮枠</param>
	/// <returns>枠リサイズ後のエレメントの移動が可能かどうか</returns>
	public override bool ResizeValid(DataLinkFrameData[] overrideFrames)
	{
		// Resizing follows the same rules as moving.
		return MoveValid(overrideFrames);
	}

	/// <param name="graphics">グラフィックスデバイス</param>
	/// <param name="paneFlag">SpreadsheetGearの4つ(下または右)に分割されたグリッドウィンドウのうちの1つを指定</param>
	public override void Draw(Graphics graphics, RangeLocationFlags paneFlag)
	{
		// The base frame is drawn first; dividers and buttons are painted on top.
		base.Draw(graphics, paneFlag);
		Pen pen = null;
		SolidBrush solidBrush = null;
		SolidBrush solidBrush2 = null;
		StringFormat stringFormat = null;
		Point2D point = default(Point2D);
		Point2D point2 = default(Point2D);
		ToPoint(paneFlag, ref point, ref point2);
		// Brushes and the centred format are created only in MouseFree mode when a button exists.
		// Buttons are drawn only under that same condition, so these objects are not null when
		// they are used.
		if (base.View.Mode.Type == DataLinkSpreadsheetGearView.ModeType.MouseFree && (isCanAdd || isCanDel))
		{
			solidBrush = new SolidBrush(Color.White);
			solidBrush2 = new SolidBrush(base.Color);
			stringFormat = new StringFormat();
			stringFormat.Alignment = StringAlignment.Center;
			stringFormat.LineAlignment = StringAlignment.Center;
		}
		// The pen is created under the same condition the divider loops test, so it is not null
		// there.
		if ((!base.View.IsDirLeftRight && PartsHeight != 0) || (base.View.IsDirLeftRight && PartsWidth != 0))
		{
			pen = new Pen(base.Color);
			pen.Width = SplitterPenWidth;
		}
		try
		{
			if (!base.View.IsDirLeftRight)
			{
				int partsHeight = PartsHeight;
				if (partsHeight != 0)
				{
					// The divider runs horizontally from the frame's left x to its right x; only y
					// changes for each divider.
					Point2D pt = point;
					Point2D pt2 = point;
					pt2.X = point2.X;
					// Uses the same count as PartPosList. For Height=9 and PartsHeight=3, lines
					// are drawn at rows Row+3 and Row+6.
					int rowDividerCount = base.Height / partsHeight - 1;
					int rowDivider = 0;
					while (rowDivider < rowDividerCount)
				{
					int nextRowDivider = rowDivider + 1;
					double lineX;
					base.View.RangeToLocation(PartsHeight * nextRowDivider + base.Row, base.Column, out lineX, out var y, paneFlag);
					// A divider whose location comes back negative is not drawn in this pane.
					if (!(0.0 > y))
					{
						pt.Y = y;
						pt2.Y = y;
						graphics.DrawLine(pen, pt, pt2);
					}
					rowDivider = nextRowDivider;
				}
			}
		}
			if (base.View.IsDirLeftRight)
			{
				int partsWidth = PartsWidth;
				if (partsWidth != 0)
				{
					Point2D pt3 = point;
					Point2D pt4 = point;
					pt4.Y = point2.Y;
					int columnDividerCount = base.Width / partsWidth - 1;
					int columnDivider = 0;
					while (columnDivider < columnDividerCount)
				{
					int nextColumnDivider = columnDivider + 1;
					// Vertical dividers at Column+PartsWidth*n, with y running from the frame's
					// top to its bottom.
					base.View.RangeToLocation(base.Row, PartsWidth * nextColumnDivider + base.Column, out var x, out var y2, paneFlag);
					if (!(0.0 > x))
					{
						pt3.X = x;
						pt4.X = x;
						graphics.DrawLine(pen, pt3, pt4);
					}
					columnDivider = nextColumnDivider;
				}
			}
		}
			// "＋" sits below the bottom-left corner in top-to-bottom mode, and to the right of the
			// top-right corner in left-right mode.
			if (base.View.Mode.Type == DataLinkSpreadsheetGearView.ModeType.MouseFree && isCanAdd)
			{
				RectangleF rectangleF = default(RectangleF);
				if (!base.View.IsDirLeftRight)
				{
					float y3 = (float)point2.Y;
					float x2 = (float)point.X;
					RectangleF rectangleF2 = new RectangleF(x2, y3, addAreaSize.Width, addAreaSize.Height);
					rectangleF = rectangleF2;
				}
				if (base.View.IsDirLeftRight)
				{
					float y4 = (float)point.Y;
					float x3 = (float)point2.X;
					RectangleF rectangleF3 = new RectangleF(x3, y4, addAreaSize.Width, addAreaSize.Height);
					rectangleF = rectangleF3;
				}
				graphics.FillRectangle(solidBrush2, rectangleF);
				string text = "＋";
				graphics.DrawString(text, FontInArea, solidBrush, rectangleF, stringFormat);
			}
			// "－" sits below the frame, right-aligned, in top-to-bottom mode, and to the right of
			// the frame, bottom-aligned, in left-right mode.
			if (base.View.Mode.Type == DataLinkSpreadsheetGearView.ModeType.MouseFree && isCanDel)
			{
				RectangleF rectangleF4 = default(RectangleF);
				if (!base.View.IsDirLeftRight)
				{
					float y5 = (float)point2.Y;
					float x4 = (float)point2.X;
					float x5 = (float)(x4 - delAreaSize.Width);
					RectangleF rectangleF5 = new RectangleF(x5, y5, delAreaSize.Width, delAreaSize.Height);
					rectangleF4 = rectangleF5;
				}
				if (base.View.IsDirLeftRight)
				{
					double y6 = (float)point2.Y;
					float buttonY = (float)(y6 - delAreaSize.Height);
					float x6 = (float)point2.X;
					RectangleF rectangleF6 = new RectangleF(x6, buttonY, delAreaSize.Width, delAreaSize.Height);
					rectangleF4 = rectangleF6;
				}
				// Applies the same shift as GetDelAreaRect, so the drawn button and the hit-test
				// area stay in the same place.
				OffsetDelAreaRect(ref rectangleF4);
				graphics.FillRectangle(solidBrush2, rectangleF4);
				string minusMark = "－";
				graphics.DrawString(minusMark, FontInArea, solidBrush, rectangleF4, stringFormat);
			}
		}
		catch (Exception)
		{
		}
		finally
		{
			pen?.Dispose();
			solidBrush?.Dispose();
			solidBrush2?.Dispose();
		}
		GC.KeepAlive(this);
	}

	/// 行列追加領域・行列削除領域の作成
	private SizeF CreateArea(Graphics graphics, string text)
	{
		// Measures the mark in the bold default font, then pads it three times in width and 1.5
		// times in height. Example: 12×16 becomes 36×24.
		Font font = new Font(Control.DefaultFont, FontStyle.Bold);
		GC.KeepAlive(this);
		SizeF result = graphics.MeasureString(text, font);
		result.Width *= 3f;
		result.Height *= 1.5f;
		// In left-right mode the sides are swapped, so 36×24 becomes 24×36 and the button lies
		// along the column direction.
		if (base.View.IsDirLeftRight)
		{
			float width = result.Width;
			result.Width = result.Height;
			result.Height = width;
		}
		GC.KeepAlive(this);
		return result;
	}

	/// 行列追加領域の矩形を取得
	private RectangleF GetAddAreaRect()
	{
		Point2D point = default(Point2D);
		Point2D point2 = default(Point2D);
		// Uses the same placement as Draw, but with RangeLocationFlags.None rather than a pane
		// flag.
		ToPoint(RangeLocationFlags.None, ref point, ref point2);
		RectangleF result = default(RectangleF);
		if (!base.View.IsDirLeftRight)
		{
			float y = (float)point2.Y;
			float x = (float)point.X;
			RectangleF rectangleF = new RectangleF(x, y, addAreaSize.Width, addAreaSize.Height);
			result = rectangleF;
		}
		if (base.View.IsDirLeftRight)
		{
			float y2 = (float)point.Y;
			float x2 = (float)point2.X;
			RectangleF rectangleF2 = new RectangleF(x2, y2, addAreaSize.Width, addAreaSize.Height);
			result = rectangleF2;
		}
		GC.KeepAlive(this);
		return result;
	}

	/// 行列削除領域の矩形を取得
	private RectangleF GetDelAreaRect()
	{
		Point2D point = default(Point2D);
		Point2D point2 = default(Point2D);
		// Same placement as the "－" drawing, followed by the same overlap shift.
		ToPoint(RangeLocationFlags.None, ref point, ref point2);
		RectangleF result = default(RectangleF);
		if (!base.View.IsDirLeftRight)
		{
			float y = (float)point2.Y;
			float x = (float)point2.X;
			float x2 = (float)(x - delAreaSize.Width);
			RectangleF rectangleF = new RectangleF(x2, y, delAreaSize.Width, delAreaSize.Height);
			result = rectangleF;
		}
		if (base.View.IsDirLeftRight)
		{
			double y2 = (float)point2.Y;
			float buttonY = (float)(y2 - delAreaSize.Height);
			float x3 = (float)point2.X;
			RectangleF rectangleF2 = new RectangleF(x3, buttonY, delAreaSize.Width, delAreaSize.Height);
			result = rectangleF2;
		}
		OffsetDelAreaRect(ref result);
		return result;
	}

	/// 行列追加領域の矩形と重ならないように、行列削除領域の矩形をオフセット
	private void OffsetDelAreaRect(ref RectangleF rectDelArea)
	{
		// The shift applies only while a "＋" button exists. Example: a 50 px wide top-to-bottom
		// frame with 36 px buttons puts "－" at left+14, which overlaps "＋", so it moves to
		// left+36.
		if (isCanAdd)
		{
			RectangleF addAreaRect = GetAddAreaRect();
			if (rectDelArea.IntersectsWith(addAreaRect))
			{
				if (!base.View.IsDirLeftRight)
				{
					rectDelArea.X = addAreaRect.Right;
				}
				if (base.View.IsDirLeftRight)
				{
					rectDelArea.Y = addAreaRect.Bottom;
				}
			}
			GC.KeepAlive(this);
		}
	}
}
/// <summary>
/// データ連結用枠データクラス(属性項目)
/// </summary>
public class DataLinkAttrItemFrame : DataLinkFrameData
{
	/// <summary>
	/// Sub-frame index; this class only stores it.
	/// </summary>
	public int Index;

	/// 属性項目の{ExportField.ID}
	public string PropertyID;

	/// メインのセル範囲から出力するか
	public bool InMainRange;

	/// セル結合時のセルサイズ
	public Size CellSizeInMerge;

	/// <summary>The text the frame's tool tip shows.</summary>
	public string ToolTipText;

	/// セルサイズが1x1かどうか
	public bool IsSize1x1
	{
		get
		{
			// The three shape checks do not overlap. A size with a zero side matches none of them.
			bool result = CellSizeInMerge.Width == 1 && CellSizeInMerge.Height == 1;
			GC.KeepAlive(this);
			return result;
		}
	}

	/// セルサイズがNx1かどうか
	public bool IsSizeNx1
	{
		get
		{
			// True when exactly one side is 1 and the other is greater than 1, for example 3×1 or
			// 1×4.
			bool result = (CellSizeInMerge.Width == 1 && CellSizeInMerge.Height > 1) || (CellSizeInMerge.Width > 1 && CellSizeInMerge.Height == 1);
			GC.KeepAlive(this);
			return result;
		}
	}

	/// セルサイズがNxNかどうか
	public bool IsSizeNxN
	{
		get
		{
			bool result = CellSizeInMerge.Width > 1 && CellSizeInMerge.Height > 1;
			GC.KeepAlive(this);
			return result;
		}
	}

	public DataLinkAttrItemFrame(DataLinkSpreadsheetGearView view, string id, int sheetIndex, int row, int column, int width, int height, Color color)
		: base(view, id, sheetIndex, row, column, width, height, color)
	{
		Size cellSizeInMerge = new Size(1, 1);
		CellSizeInMerge = cellSizeInMerge;
		GC.KeepAlive(this);
	}

	/// <summary>The height of the frame's cells on paper in mm (row heights are in points).</summary>
	public double GetHeightInmm()
	{
		SpreadsheetGear.IWorksheetWindowInfo info = base.View.ActiveWorkbook.Worksheets[base.SheetIndex].WindowInfo;
		// Converts the point span of the frame's rows to millimetres using 72 points = 25.4 mm, so
		// 72 points gives 25.4. The sheet is taken from the view's active workbook at SheetIndex.
		return (info.RowToPoints(base.Row + base.Height) - info.RowToPoints(base.Row)) * 25.4 / 72.0;
	}

	/// <summary>The width of the frame's cells on paper in mm (column widths are in points).</summary>
	public double GetWidthInmm()
	{
		SpreadsheetGear.IWorksheetWindowInfo info = base.View.ActiveWorkbook.Worksheets[base.SheetIndex].WindowInfo;
		// Same conversion over the column span.
		return (info.ColumnToPoints(base.Column + base.Width) - info.ColumnToPoints(base.Column)) * 25.4 / 72.0;
	}

	/// <param name="overrideFrames">移動後の仮枠</param>
	/// <returns>移動が可能かどうか</returns>
	public override bool MoveValid(DataLinkFrameData[] overrideFrames)
	{
		// A null set of moved frames is rejected.
		if (overrideFrames == null)
		{
			return false;
		}
		// Frames outside the main range can move anywhere.
		if (!InMainRange)
		{
			return true;
		}
		for (int i = 0; i < overrideFrames.Length; i++)
		{
			DataLinkFrameData dataLinkFrameData = overrideFrames[i];
			if (dataLinkFrameData.ID == base.ID)
			{
				continue;
			}
			// Another attribute item inside the main range must have the same shape, and the view
			// must allow both IDs to coexist; attribute items outside the main range are ignored.
			DataLinkAttrItemFrame dataLinkAttrItemFrame = dataLinkFrameData as DataLinkAttrItemFrame;
			if (dataLinkAttrItemFrame != null)
			{
				if (!dataLinkAttrItemFrame.InMainRange)
				{
					continue;
				}
				if (!EqualShape(dataLinkFrameData) || !base.View.CanCoexistPropertyIDs(dataLinkFrameData.ID, base.ID))
				{
					return false;
				}
			}
			DataLinkStaticItemFrame dataLinkStaticItemFrame = dataLinkFrameData as DataLinkStaticItemFrame;
			// Any static item inside the main range in the moved set blocks the move.
			if (dataLinkStaticItemFrame != null && dataLinkStaticItemFrame.InMainRange)
			{
				return false;
			}
		}
		GC.KeepAlive(this);
		return true;
	}

	/// <summary>
	/// 移動終了
	/// </summary>
	/// <param name="isCancel">移動キャンセルか</param>
	/// <param name="isFollowing">仮枠以外の枠をつれて、相対移動するか</param>
	/// <param name="deltaRow">移動行量</param>
	/// <param name="deltaColumn">移動列量</param>
	public override void MoveEnd([MarshalAs(UnmanagedType.U1)] bool isCancel, [MarshalAs(UnmanagedType.U1)] bool isFollowing, int deltaRow, int deltaColumn)
	{
		base.MoveEnd(isCancel, isFollowing, deltaRow, deltaColumn);
		if (!isCancel)
		{
			// Unlike the cell-range frame, only the attribute items are refreshed after a
			// confirmed move.
			base.View.UpdateAttrItems();
		}
		GC.KeepAlive(this);
	}

	/// <summary>
	/// 連動先の枠IDのリスト
	/// </summary>
	/// <returns>連動先の枠IDのリスト</returns>
	public override List<string> GetFrameIDsMoveWith()
	{
		List<string> frameIDsMoveWith = base.GetFrameIDsMoveWith();
		// Only the "DataLink.Count" item pulls other frames along.
		if (PropertyID != "DataLink.Count")
		{
			GC.KeepAlive(this);
			return frameIDsMoveWith;
		}
		DataLinkAreaRangeFrame areaRangeFrame = base.View.FrameList.GetAreaRangeFrame();
		if (areaRangeFrame == null)
		{
			GC.KeepAlive(this);
			return frameIDsMoveWith;
		}
		frameIDsMoveWith.Add(areaRangeFrame.ID);
		// The group frame is added only when an area-range frame was found first.
		DataLinkGroupForAreaRangeFrame groupForAreaRangeFrame = base.View.FrameList.GetGroupForAreaRangeFrame();
		if (groupForAreaRangeFrame != null)
		{
			frameIDsMoveWith.Add(groupForAreaRangeFrame.ID);
		}
		GC.KeepAlive(this);
		return frameIDsMoveWith;
	}

	/// <param name="overrideFrames">移動後の仮枠</param>
	/// <returns>枠リサイズ後のエレメントの移動が可能かどうか</returns>
	public override bool ResizeValid(DataLinkFrameData[] overrideFrames)
	{
		// Only the "ElBoardLink" item can be resized, and then only when the move rules pass.
		return PropertyID == "ElBoardLink" && MoveValid(overrideFrames);
	}

	/// <returns>セルサイズのリスト(縦(列単位)00、01・・・横(行単位)0n)</returns>
	public Size[] GetCellSizeListFor1xN()
	{
		if (IsSizeNxN)
		{
			// NxN shapes give an empty array.
			return new Size[0];
		}
		// The count is the side longer than 1; for 3×1 it is 3. For 1×1 it is 1.
		int cellCount = ((CellSizeInMerge.Width <= 1) ? CellSizeInMerge.Height : CellSizeInMerge.Width);
		Size[] array = new Size[cellCount];
		int row = base.Row;
		int column = base.Column;
		int cellIndex = 0;
		if (0 < cellCount)
		{
			do
			{
				// Walks cell by cell, stepping over merged widths in top-to-bottom mode and merged
				// heights in left-right mode. A cell at column 4 that is 2 wide moves the next
				// lookup to column 6.
				Size cellSize = base.View.GetCellSize(base.SheetIndex, row, column);
				array[cellIndex] = cellSize;
				if (!base.View.IsDirLeftRight)
				{
					column += cellSize.Width;
				}
				else
				{
					row += cellSize.Height;
				}
				cellIndex++;
			}
			while (cellIndex < cellCount);
		}
		GC.KeepAlive(this);
		return array;
	}

	/// <param name="graphics">グラフィックスデバイス</param>
	/// <param name="paneFlag">SpreadsheetGearの4つ(下または右)に分割されたグリッドウィンドウのうちの1つを指定</param>
	public override void Draw(Graphics graphics, RangeLocationFlags paneFlag)
	{
		// While a frame is being resized, only the frame being resized draws itself.
		if (base.View.Mode.Type == DataLinkSpreadsheetGearView.ModeType.ChangeFrameSize)
		{
			DataLinkSpreadsheetGearView.ChangeFrameSizeMode changeFrameSizeMode = base.View.Mode as DataLinkSpreadsheetGearView.ChangeFrameSizeMode;
			if (changeFrameSizeMode == null || changeFrameSizeMode.FrameID != base.ID)
			{
				GC.KeepAlive(this);
				return;
			}
		}
		if (InMainRange)
		{
			if (base.View.Mode.Type == DataLinkSpreadsheetGearView.ModeType.FrameMove)
			{
				// In FrameMove mode the cast assumes the mode object is a FrameMoveMode. Items in
				// the main range are hidden while a cell-range frame is being dragged.
				string movingFrameID = ((DataLinkSpreadsheetGearView.FrameMoveMode)base.View.Mode).MovingFrameID;
				if (base.View.FrameList.GetCellRangeFrame(movingFrameID) != null)
				{
					GC.KeepAlive(this);
				}
				else
				{
					base.Draw(graphics, paneFlag);
				}
			}
			else
			{
				base.Draw(graphics, paneFlag);
			}
		}
		else if (base.View.Mode.Type == DataLinkSpreadsheetGearView.ModeType.MouseFree)
		{
			base.Draw(graphics, paneFlag);
		}
	}
}
