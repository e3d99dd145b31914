/*
 * Handles a chart's design symbols (entities in its group that are drawn in front) and the
 * data-link settings of charts tied to a workbook, along with its bounding box, trackers, copying,
 * persistence and parameter lookup. GetSymbolListEditCellDataList records which cell each symbol's
 * centre falls in and that cell's centre. After rows or columns change, UpdateDesignSymbol
 * recomputes each recorded cell's centre and moves its symbols by the difference, so the same list
 * must be captured before the edit and passed in afterwards. Both methods use the same viewport
 * transform and scale to lay out cells. Read and Write handle the same keys in the same order
 * after the chartForm data.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Shading;

namespace ValleLia.Entities.General
{
	public partial class Chart : CommonEntity,
		IMove, IRotate, IScale, IReverse, IModifyOnAxis, IDeleteRange, IModifyRectangleVertex, ICopyToClipboard, IChart
	{

		/// <summary>
		/// Returns 0 when nothing changed, -1 when a property to delete is still used as a search
		/// key or a priority entry (nothing is removed then), and 1 when attribute items were
		/// removed. When type is given, the call goes on only if some linked entity has exactly
		/// that runtime type; a subclass does not match.
		/// </summary>
		public int DeletePropertiesFromDataLinkSetting(Type type, IEnumerable<string> propertyIDs, IEnumerable<string> prefixes)
		{
			// Charts without a workbook have no data-link setting, so they always report 0.
			if (this.HaveWorkBook()) {
				if (type != null) {
					DbEntity matchedEntity = null;
					using (List<LinkageItem>.Enumerator enumerator = this.GetLinkageItems().GetEnumerator()) {
						while (enumerator.MoveNext()) {
							LinkageItem linkageItem = enumerator.Current;
							DbEntity candidate = this.FindEntity(linkageItem.ID);
							if (candidate != null && candidate.GetType() == type) {
								matchedEntity = candidate;
								break;
							}
						}
					}
					if (matchedEntity == null) {
						return 0;
					}
				}
				ChartForm chartForm = this.ChartForm;
				if (chartForm.DataLinkSetting != null) {
					// Property IDs are converted with GetDataLinkPropertyIDCommonKey before
					// comparing, whereas the prefixes are tested against the raw keys and IDs.
					HashSet<string> commonKeys = new HashSet<string>();
					using (IEnumerator<string> enumerator2 = propertyIDs.GetEnumerator()) {
						while (enumerator2.MoveNext()) {
							string propertyID = enumerator2.Current;
							commonKeys.Add(GetDataLinkPropertyIDCommonKey(propertyID));
						}
					}
					// These checks run before any removal, so a -1 result leaves the attribute
					// list untouched.
					using (List<string>.Enumerator enumerator3 = chartForm.DataLinkSetting.RebroSearch.KeyPropertyIDs.GetEnumerator()) {
						while (enumerator3.MoveNext()) {
							string key = enumerator3.Current;
							if (commonKeys.Contains(key) || this.ContainsStartsWith(prefixes, key)) {
								return -1;
							}
						}
					}
					using (IEnumerator<string> enumerator4 = chartForm.DataLinkSetting.ValueOrder.PriorityList.GetEnumerator()) {
						while (enumerator4.MoveNext()) {
							string priorityKey = enumerator4.Current;
							if (commonKeys.Contains(priorityKey)) {
								return -1;
							}
							if (this.ContainsStartsWith(prefixes, priorityKey)) {
								return -1;
							}
						}
					}
					bool changed = false;
					DataLinkExcelSetting excelSetting = chartForm.DataLinkSetting.ExcelSetting;
					if (excelSetting != null) {
						bool itemsRemoved = false;
						List<DataLinkAttrItem> remainingItems = new List<DataLinkAttrItem>();
						foreach (DataLinkAttrItem dataLinkAttrItem in excelSetting.AttrItemList) {
							// Items that are valid static text are kept even when their PropertyID
							// matches a deleted key or prefix.
							if (!dataLinkAttrItem.IsValidStaticText) {
								if (commonKeys.Contains(dataLinkAttrItem.PropertyID)) {
									itemsRemoved = true;
									changed = true;
									continue;
								}
								if (this.ContainsStartsWith(prefixes, dataLinkAttrItem.PropertyID)) {
									itemsRemoved = true;
									changed = true;
									continue;
								}
							}
							remainingItems.Add(dataLinkAttrItem);
						}
						// The list is replaced only when at least one item was dropped, and
						// changed is set in exactly the same cases.
						if (itemsRemoved) {
							excelSetting.AttrItemList = remainingItems;
						}
					}
					if (changed) {
						// The edited form is assigned back through the ChartForm property before 1
						// is reported.
						this.ChartForm = chartForm;
						return 1;
					}
				}
			}
			return 0;
		}

		/// <summary>
		/// Applies no entity-type filter, so any chart with a workbook is edited.
		/// </summary>
		public int DeletePropertiesFromDataLinkSetting(IEnumerable<string> propertyIDs, IEnumerable<string> prefixes)
		{
			return this.DeletePropertiesFromDataLinkSetting(null, propertyIDs, prefixes);
		}

		public int DeletePropertiesFromDataLinkSetting(IEnumerable<string> propertyIDs)
		{
			// An empty prefix list means only exact common-key matches remove items or block the
			// deletion.
			return this.DeletePropertiesFromDataLinkSetting(null, propertyIDs, new List<string>());
		}

		/// <summary>
		/// Returns false for an empty prefix list; an empty-string prefix matches every value. The
		/// one-argument string.StartsWith compares by the current culture, and a null value throws.
		/// </summary>
		public bool ContainsStartsWith(IEnumerable<string> prefixes, string value)
		{
			foreach (string prefix in prefixes) {
				if (value.StartsWith(prefix)) {
					return true;
				}
			}
			return false;
		}

		public bool HaveDesignSymbol()
		{
			// Design symbols exist only on charts without a workbook that belong to a group
			// (GroupID nonzero); the result is true as soon as one FrontDraw Entity is found.
			if (!this.HaveWorkBook() && this.GroupID != 0U) {
				DbEntities groupEntities = this.GetGroupEntities();
				if (groupEntities != null) {
					foreach (object obj in groupEntities) {
						Entity entity = ((DbEntity)obj) as Entity;
						if (entity != null && entity.FrontDraw) {
							return true;
						}
					}
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// Builds one entry per cell that holds symbols. Each symbol's bounding-box centre is taken
		/// into viewport space, and cells are walked row by row, column by column. A centre goes to
		/// the first cell whose padded rectangle contains it and is then dropped, so no symbol is
		/// listed twice. Cells with no symbols get no entry.
		/// </summary>
		public SymbolListEditCellDataList GetSymbolListEditCellDataList()
		{
			SymbolListEditCellDataList symbolListEditCellDataList = new SymbolListEditCellDataList();
			if (!this.HaveWorkBook() && this.GroupID != 0U) {
				double scale = 1.0;
				Matrix transformMatrix = Matrix.Identity;
				Matrix reverseMatrix = Matrix.Identity;
				if (this.CurrentViewport != null && this.IsModel) {
					transformMatrix = this.CurrentViewport.TransformMatrix;
					reverseMatrix = this.CurrentViewport.TransformReverseMatrix;
					// With Scaling on, sizes are divided by the viewport scale: for example, a
					// TransformScale of 2 turns a 10-unit row into 5 units. A zero scale keeps 1.0
					// so nothing is divided by zero.
					if (this.chartForm.Scaling && this.CurrentViewport.TransformScale != 0.0) {
						scale = 1.0 / this.CurrentViewport.TransformScale;
					}
				}
				Dictionary<uint, Math.Point> centers = new Dictionary<uint, Math.Point>();
				DbEntities groupEntities = this.GetGroupEntities();
				if (groupEntities != null) {
					foreach (object obj in groupEntities) {
						Entity entity = ((DbEntity)obj) as Entity;
						if (entity != null && entity.FrontDraw) {
							Box boundingBox = entity.GetBoundingBox();
							Math.Point center = boundingBox.Center * transformMatrix;
							centers[entity.ID] = center;
						}
					}
				}
				// No front-drawn symbols means the list stays empty.
				if (centers.Count == 0) {
					return symbolListEditCellDataList;
				}
				Math.Point xAxis = this.Vector * transformMatrix;
				// Rows are laid out along the negated YVector from BasePoint, and columns along
				// Vector.
				Math.Point yAxis = -this.YVector * transformMatrix;
				Math.Point origin = this.BasePoint * transformMatrix;
				double rowOffset = 0.0;
				int i = 0;
				while (i < this.chartForm.Rows.Count) {
					double columnOffset = 0.0;
					double rowHeight = this.chartForm.Rows.get_Height(i) * scale;
					int j = 0;
					while (j < this.chartForm.Columns.Count) {
						double columnWidth = this.chartForm.Columns.get_Width(j) * scale;
						Math.Point rowStart = yAxis * rowOffset;
						Math.Point columnStart = xAxis * columnOffset;
						Math.Point cellStart = origin + columnStart + rowStart;
						Math.Point rowEnd = yAxis * (rowHeight + rowOffset);
						Math.Point columnEnd = xAxis * (columnWidth + columnOffset);
						Math.Point cellEnd = origin + columnEnd + rowEnd;
						double endY = cellEnd.Y;
						double startY = cellStart.Y;
						// Min and max keep the rectangle valid whatever the axis directions, and
						// the 0.001 margin lets centres on a grid line still count. For example, a
						// cell spanning x 0 to 10 tests -0.001 to 10.001. A centre at exactly 10
						// then fits both neighbours, and the earlier cell takes it.
						float top = (float)(System.Math.Max(startY, endY) + 0.001);
						double endX = cellEnd.X;
						double startX = cellStart.X;
						float right = (float)(System.Math.Max(startX, endX) + 0.001);
						float bottom = (float)(System.Math.Min(startY, endY) - 0.001);
						RangeF2D cellRange = new RangeF2D((float)(System.Math.Min(startX, endX) - 0.001), bottom, right, top);
						DbEntities cellEntities = new DbEntities();
						// Matched IDs are removed only after this loop, because the dictionary
						// cannot change while its keys are being enumerated.
						foreach (uint id in centers.Keys) {
							PointF pointF = (PointF)centers[id];
							if (cellRange.Intersects(pointF)) {
								cellEntities.Add(groupEntities.Find(id));
							}
						}
						if (cellEntities.Count > 0) {
							foreach (object cellEntity in cellEntities) {
								DbEntity dbEntity = (DbEntity)cellEntity;
								centers.Remove(dbEntity.ID);
							}
							SymbolListEditCellData symbolListEditCellData = new SymbolListEditCellData();
							ChartCellAddress chartCellAddress = new ChartCellAddress(i, j);
							symbolListEditCellData.Address = chartCellAddress;
							symbolListEditCellData.SymbolEntities = cellEntities;
							// The cell midpoint is mapped back with the reverse matrix, so
							// BaseCenterPoint is in the same space as the move vectors
							// UpdateDesignSymbol applies.
							Math.Point baseCenterPoint = (cellStart + cellEnd) * 0.5 * reverseMatrix;
							symbolListEditCellData.BaseCenterPoint = baseCenterPoint;
							symbolListEditCellDataList.Add(symbolListEditCellData);
						}
						columnOffset += columnWidth;
						j++;
					}
					rowOffset += rowHeight;
					i++;
				}
				return symbolListEditCellDataList;
			}
			return symbolListEditCellDataList;
		}

		/// <summary>
		/// Puts the symbols recorded by GetSymbolListEditCellDataList back into their cells after
		/// the chart's rows or columns changed: each symbol moves by the shift of its cell's
		/// centre, and the symbols of deleted cells (or cells no longer in the chart) are deleted.
		/// </summary>
		public void UpdateDesignSymbol(SymbolListEditCellDataList symbolListEditCellDataList)
		{
			if (symbolListEditCellDataList == null || symbolListEditCellDataList.Count == 0 || this.HaveWorkBook()) {
				return;
			}
			// This transform and scale setup must match GetSymbolListEditCellDataList, or
			// unchanged cells would appear to have moved.
			double scale = 1.0;
			Matrix transformMatrix = Matrix.Identity;
			Matrix reverseMatrix = Matrix.Identity;
			if (this.CurrentViewport != null && this.IsModel) {
				transformMatrix = this.CurrentViewport.TransformMatrix;
				reverseMatrix = this.CurrentViewport.TransformReverseMatrix;
				if (this.chartForm.Scaling && this.CurrentViewport.TransformScale != 0.0) {
					scale = 1.0 / this.CurrentViewport.TransformScale;
				}
			}
			Math.Point xAxis = this.Vector * transformMatrix;
			Math.Point yAxis = -this.YVector * transformMatrix;
			Math.Point origin = this.BasePoint * transformMatrix;
			foreach (SymbolListEditCellData item in symbolListEditCellDataList) {
				if (item.SymbolEntities == null) {
					continue;
				}
				int row = item.Address.RowIndex;
				int column = item.Address.ColumnIndex;
				// Symbols are deleted when their cell is flagged as deleted or its address now
				// lies outside the chart's row or column range.
				if (item.Deleted || row < 0 || column < 0 || row >= this.chartForm.Rows.Count || column >= this.chartForm.Columns.Count) {
					foreach (object obj in item.SymbolEntities) {
						((DbEntity)obj).Delete();
					}
					continue;
				}
				// The cell origin is rebuilt by summing the scaled heights and widths of all
				// earlier rows and columns, the same way the capture loop accumulates them.
				double rowOffset = 0.0;
				for (int i = 0; i < row; i++) {
					rowOffset += this.chartForm.Rows.get_Height(i) * scale;
				}
				double columnOffset = 0.0;
				for (int j = 0; j < column; j++) {
					columnOffset += this.chartForm.Columns.get_Width(j) * scale;
				}
				Math.Point cellStart = origin + xAxis * columnOffset + yAxis * rowOffset;
				Math.Point cellEnd = origin + xAxis * (columnOffset + this.chartForm.Columns.get_Width(column) * scale) + yAxis * (rowOffset + this.chartForm.Rows.get_Height(row) * scale);
				Math.Point center = (cellStart + cellEnd) * 0.5 * reverseMatrix;
				Math.Point v = center - item.BaseCenterPoint;
				// A cell whose centre has not moved is skipped, so its symbols are not touched.
				if (v.IsNear()) {
					continue;
				}
				// One MoveArg is shared by all symbols of the cell, because they all shift by the
				// same vector. Entities that are not IMove stay where they are.
				MoveArg moveArg = new MoveArg();
				moveArg.MoveVector = v;
				foreach (object obj in item.SymbolEntities) {
					IMove symbol = obj as IMove;
					if (symbol != null) {
						symbol.Move(moveArg);
					}
				}
				// Storing the new centre means a later call with the same list moves symbols only
				// by further changes.
				item.BaseCenterPoint = center;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Rescales the symbols' positions about BasePoint, not their shapes. Each symbol's centre
		/// offset is split into parts along Vector, YVector and Normal. The X and Y parts are
		/// scaled and the normal part is kept, and the symbol moves by the difference. For example,
		/// with unit perpendicular axes, an offset of (4, 2, 0) and scaleX 1.5, scaleY 1 moves the
		/// symbol by 2 along Vector. Pictures held by the ShapeManager are skipped.
		/// </summary>
		public void MoveGroupEntityByScale(double scaleX, double scaleY)
		{
			DbEntities groupEntities = this.GetGroupEntities();
			MoveArg moveArg = new MoveArg();
			Math.Point xAxis = this.Vector;
			Math.Point yAxis = this.YVector;
			Math.Point normal = this.Normal;
			if (groupEntities != null) {
				foreach (object obj in groupEntities) {
					Entity entity = ((DbEntity)obj) as Entity;
					if (entity != null && entity.FrontDraw) {
						if (!this.chartForm.ShapeManager.ContainsPicture(entity.ID)) {
							Box boundingBox = entity.GetBoundingBox();
							Math.Point center = boundingBox.Center;
							Math.Point basePoint = this.BasePoint;
							Math.Point offset = center - basePoint;
							Math.Point xPart = xAxis * (offset.ComponentsOfVector(xAxis) * scaleX);
							Math.Point yPart = yAxis * (offset.ComponentsOfVector(yAxis) * scaleY);
							Math.Point normalPart = normal * offset.ComponentsOfVector(normal);
							Math.Point moveVector = xPart + yPart + normalPart - offset;
							moveArg.MoveVector = moveVector;
							IMove move = entity as IMove;
							if (move != null) {
								move.Move(moveArg);
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Moves every front-drawn symbol by the same vector, skipping ShapeManager pictures, just
		/// as MoveGroupEntityByScale does.
		/// </summary>
		public void MoveGroupEntityByVector(Math.Point vector)
		{
			DbEntities groupEntities = this.GetGroupEntities();
			MoveArg moveArg = new MoveArg();
			moveArg.MoveVector = vector;
			if (groupEntities != null) {
				foreach (object obj in groupEntities) {
					Entity entity = ((DbEntity)obj) as Entity;
					if (entity != null && entity.FrontDraw) {
						if (!this.chartForm.ShapeManager.ContainsPicture(entity.ID)) {
							IMove move = entity as IMove;
							if (move != null) {
								move.Move(moveArg);
							}
						}
					}
				}
			}
		}

		protected bool TryGetShadingScale(ShadingDrawingSurface shadingDrawingSurface, ref double scale)
		{
			return ChartForm.TryGetShadingScale(shadingDrawingSurface, ref scale);
		}

		public override Box GetBoundingBox()
		{
			// The box is measured from the primitives generated for an interference drawing
			// surface.
			InterferenceDrawingSurface drawingSurface = new InterferenceDrawingSurface();
			return this.GetBoundingBox(drawingSurface);
		}

		private Box GetBoundingBox(IDrawingSurface drawingSurface)
		{
			// With no primitives the default Box is returned. Otherwise the box is oriented by the
			// form's Normal and Vector and seeded with the first primitive's centre. It then grows
			// to take in all eight corners of every primitive's box.
			Box box = default(Box);
			ValleLia.Primitives.Primitives primitives = this.GetPrimitives(drawingSurface);
			if (primitives != null) {
				bool first = true;
				Math.Point normal = this.chartForm.Normal;
				box.Normal = normal;
				Math.Point vector = this.chartForm.Vector;
				box.Vector = vector;
				foreach (Primitive primitive in primitives.Values) {
					Box boundingBox = primitive.GetBoundingBox();
					if (first) {
						box.Center = boundingBox.Center;
						first = false;
					}
					for (int i = 0; i < 8; i++) {
						Math.Point edge = boundingBox.get_Edge(i);
						box.ExpandArea(edge);
					}
				}
			}
			return box;
		}

		private Tracker CreateLineMoveTracker(IDrawingSurface drawingSurface, Math.Point point, int rowIndex, int columnIndex, LineMoveMode lineMoveMode)
		{
			// The tracker name packs the layout, viewport, grab point, row and column indexes, and
			// mode into one '|'-separated string for the ChartLineMove command.
			string name = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}|{5}", new object[] {
				drawingSurface.LayoutID,
				drawingSurface.ViewportID,
				point,
				rowIndex,
				columnIndex,
				lineMoveMode
			});
			Tracker tracker = base.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ChartLineMove", name);
			// CreateBasicTracker can return null, and callers then get null as well.
			if (tracker == null) {
				return null;
			}
			switch (lineMoveMode) {
				case LineMoveMode.Row:
					tracker.CursorName = "ModifyOnAxis";
					tracker.ToolTipText = "行の高さを変更します。";
					break;
				case LineMoveMode.Column:
					tracker.CursorName = "ModifyOnAxis";
					tracker.ToolTipText = "列の幅を変更します。";
					break;
				case LineMoveMode.Both:
					// Only the Both mode switches to a rectangle tracker, since it changes width
					// and height together.
					tracker.Type = TrackerType.Rectangle;
					tracker.CursorName = "Modify";
					tracker.ToolTipText = "列の幅と行の高さを変更します。";
					break;
			}
			tracker.Mode = TrackerMode.HighLight;
			return tracker;
		}

		/// <summary>
		/// Writes the values mapped for a property into the cells after addr; values[0] belongs to
		/// addr itself, so the loop starts at 1. Each step skips over a joined cell by its span:
		/// columns when IsDirLeftRight is false, rows when it is true. For example, with three
		/// values and addr in a cell joined over 2 columns, values[1] lands two columns over.
		/// Returns true if any text changed.
		/// </summary>
		private bool UpdateOtherCellsForValueMapping(DataLinkCellAddress addr, string propertyID, string rebroValue, bool isDifferent)
		{
			string[] values = null;
			bool result = false;
			string dataLinkPropertyIDCommonKey = GetDataLinkPropertyIDCommonKey(propertyID);
			// When the value differs, the follow-on cells are blanked with as many empty strings
			// as the setting requests; a request count of 0 means nothing is done.
			if (isDifferent) {
				int requestCountExcelValues = this.chartForm.DataLinkSetting.ExcelSetting.GetRequestCountExcelValues(dataLinkPropertyIDCommonKey);
				if (requestCountExcelValues == 0) {
					return false;
				}
				values = new string[requestCountExcelValues];
				for (int i = 0; i < requestCountExcelValues; i++) {
					values[i] = "";
				}
			} else if (!this.chartForm.DataLinkSetting.ExcelSetting.TryGetValuesForExcel(dataLinkPropertyIDCommonKey, rebroValue, ref values)) {
				return false;
			}
			bool isDirLeftRight = this.chartForm.DataLinkSetting.ExcelSetting.IsDirLeftRight;
			DataLinkCellAddress dataLinkCellAddress = addr.Clone();
			int count = values.Length;
			for (int j = 1; j < count; j++) {
				int step;
				if (!isDirLeftRight) {
					ChartCell currentCell = this.chartForm.GetCellByWorkBookAddress(dataLinkCellAddress);
					ChartCellJoint joint = currentCell.Joint;
					if (joint != null) {
						step = joint.ColumnCount;
					} else {
						step = 1;
					}
					dataLinkCellAddress.Column = dataLinkCellAddress.Column + step;
				} else {
					ChartCell currentCell = this.chartForm.GetCellByWorkBookAddress(dataLinkCellAddress);
					ChartCellJoint joint = currentCell.Joint;
					if (joint != null) {
						step = joint.RowCount;
					} else {
						step = 1;
					}
					dataLinkCellAddress.Row = dataLinkCellAddress.Row + step;
				}
				ChartCell targetCell = this.chartForm.GetCellByWorkBookAddress(dataLinkCellAddress);
				string newText = values[j];
				// Text is assigned only when it differs, so the result reports real changes only.
				if (targetCell.Text != newText) {
					targetCell.Text = values[j];
					result = true;
				}
			}
			return result;
		}

		/// <summary>
		/// Blanks the request count minus 1 cells that follow addr, stepping over joined cells as
		/// UpdateOtherCellsForValueMapping does. A count of 1 or less touches nothing and returns
		/// false.
		/// </summary>
		private bool ClearOtherCellsForValueMapping(DataLinkCellAddress addr, string propertyID)
		{
			bool result = false;
			DataLinkCellAddress dataLinkCellAddress = addr.Clone();
			string dataLinkPropertyIDCommonKey = GetDataLinkPropertyIDCommonKey(propertyID);
			int requestCountExcelValues = this.chartForm.DataLinkSetting.ExcelSetting.GetRequestCountExcelValues(dataLinkPropertyIDCommonKey);
			bool isDirLeftRight = this.chartForm.DataLinkSetting.ExcelSetting.IsDirLeftRight;
			if (requestCountExcelValues > 1) {
				int remaining = requestCountExcelValues - 1;
				// A do-while is safe here because the guard above ensures remaining starts at 1 or
				// more.
				do {
					int step;
					if (!isDirLeftRight) {
						ChartCell currentCell = this.chartForm.GetCellByWorkBookAddress(dataLinkCellAddress);
						ChartCellJoint joint = currentCell.Joint;
						if (joint != null) {
							step = joint.ColumnCount;
						} else {
							step = 1;
						}
						dataLinkCellAddress.Column = dataLinkCellAddress.Column + step;
					} else {
						ChartCell currentCell = this.chartForm.GetCellByWorkBookAddress(dataLinkCellAddress);
						ChartCellJoint joint = currentCell.Joint;
						if (joint != null) {
							step = joint.RowCount;
						} else {
							step = 1;
						}
						dataLinkCellAddress.Row = dataLinkCellAddress.Row + step;
					}
					ChartCell targetCell = this.chartForm.GetCellByWorkBookAddress(dataLinkCellAddress);
					string emptyText = "";
					if (targetCell.Text != emptyText) {
						targetCell.Text = "";
						result = true;
					}
					remaining--;
				}
				while (remaining != 0);
			}
			return result;
		}

		private Tracker CreateModifyOnAxisCustomTracker(IDrawingSurface drawingSurface, string name, Math.Point point, Math.Point basePoint, Math.Point vector)
		{
			Tracker tracker;
			// Workbook charts get a custom ModifyOnAxis tracker, and other charts fall back to the
			// base tracker.
			if (this.HaveWorkBook()) {
				Math.Point screenVector = vector;
				Matrix transformMatrix = drawingSurface.TransformMatrix;
				screenVector.op_MultiplicationAssignment(transformMatrix);
				// If the axis projects to almost nothing in the XY plane of the surface, no
				// tracker is created and null is returned.
				if (!screenVector.IsNearXY()) {
					string trackerName = string.Format("TrackerInfo|{0}|{1}|{2}|{3}|{4}|{5}|{6}", new object[] {
						name,
						basePoint,
						vector,
						drawingSurface.LayoutID,
						drawingSurface.ViewportID,
						0.0,
						"DataLinkChart"
					});
					tracker = base.CreateBasicTracker(drawingSurface, point, "Cmd.Common.ModifyOnAxis", trackerName);
					if (tracker == null) {
						return null;
					}
					tracker.ClientColorNo = SystemColorNo.AxisHighLight;
					tracker.CursorName = "ModifyOnAxis";
					tracker.Mode = TrackerMode.Normal;
					string toolTipText = tracker.ToolTipText;
					// The tracker's existing tooltip is used as a format string, and the
					// application's display name for this handle fills {0}.
					tracker.ToolTipText = string.Format(toolTipText, ValleLia.Application.get_Names(name));
				} else {
					tracker = null;
				}
			} else {
				tracker = base.CreateModifyOnAxisTracker(drawingSurface, name, point, basePoint, vector);
			}
			return tracker;
		}

		public override string EntityType
		{
			get		{
				// Whether a workbook is present decides which entity type string is reported.
				if (this.HaveWorkBook()) {
					return "General.Chart.DataLink";
				}
				return "General.Chart.Chart";
			}
		}

		public override int SortNoForExport2D
		{
			get		{
				int result;
				// Charts marked as background get sort number 5 and all others get 3.
				if (!this.background) {
					result = 3;
				} else {
					result = 5;
				}
				return result;
			}
		}

		public override DbEntity Clone()
		{
			Chart chart = new Chart();
			chart.Copy(this);
			return chart;
		}

		public override void Copy(DbEntity sourceEntity)
		{
			base.Copy(sourceEntity);
			Chart chart = sourceEntity as Chart;
			if (chart != null) {
				// The copy gets its own form through Clone rather than holding the source's
				// chartForm reference.
				this.chartForm = chart.chartForm.Clone();
				this.penColor = chart.penColor;
				this.penWidth = chart.penWidth;
				this.penPattern = chart.penPattern;
				this.cgColor = chart.cgColor;
				this.background = chart.background;
				this.disableCheckModeColor = chart.disableCheckModeColor;
			}
		}

		public override void Read(DictionaryReader reader)
		{
			base.Read(reader);
			// The form data is read right after the base data, in the same order Write uses.
			this.chartForm.Read(reader);
			reader.ReadInt16("PenColor", ref this.penColor);
			reader.ReadInt16("PenWidth", ref this.penWidth);
			reader.ReadInt16("PenPattern", ref this.penPattern);
			// When CGColor is missing, it is derived from the ARGB of the PenColor palette entry,
			// or set to 0 if that index is not enabled.
			if (!reader.ReadUInt32("CGColor", ref this.cgColor)) {
				int colorIndex = this.penColor;
				if (ValleLia.Application.Colors.IsEnableIndex(colorIndex)) {
					int index = this.penColor;
					System.Drawing.Color color = ValleLia.Application.Colors[index].Color;
					this.cgColor = (uint)color.ToArgb();
				} else {
					this.cgColor = 0U;
				}
			}
			reader.ReadBoolean("Background", ref this.background);
			reader.ReadBoolean("DisableCheckModeColor", ref this.disableCheckModeColor);
		}

		public override void Write(DictionaryWriter writer)
		{
			base.Write(writer);
			this.chartForm.Write(writer);
			writer.WriteInt16("PenColor", this.penColor);
			writer.WriteInt16("PenWidth", this.penWidth);
			writer.WriteInt16("PenPattern", this.penPattern);
			writer.WriteUInt32("CGColor", this.cgColor);
			writer.WriteBoolean("Background", this.background);
			writer.WriteBoolean("DisableCheckModeColor", this.disableCheckModeColor);
		}

		public override bool GetParameter(string name, ref string value)
		{
			// Base parameters take priority, so a name the base handles never reaches the
			// chart-specific cases.
			if (base.GetParameter(name, ref value)) {
				return true;
			}
			if (name == "PaperModel") {
				bool paperModel = this.PaperModel;
				value = paperModel.ToString();
			} else if (name == "Normal") {
				Math.Point normal = this.Normal;
				value = normal.ToString();
			} else if (name == "Vector") {
				Math.Point vector = this.Vector;
				value = vector.ToString();
			} else if (name == "PenColor") {
				short penColor = this.PenColor;
				value = penColor.ToString();
			} else if (name == "PenWidth") {
				short penWidth = this.PenWidth;
				value = penWidth.ToString();
			} else if (name == "PenPattern") {
				short penPattern = this.PenPattern;
				value = penPattern.ToString();
			} else if (name == "CGColor") {
				uint cgcolor = this.CGColor;
				value = cgcolor.ToString();
			} else if (name == "BasePoint") {
				Math.Point basePoint = this.BasePoint;
				value = basePoint.ToString();
			} else if (name == "FontName") {
				value = this.FontName;
			} else if (name == "Size") {
				double fontSize = this.FontSize;
				// A zero size, row height or column width is reported as null rather than "0".
				// Values are formatted with the current culture.
				if (fontSize == 0.0) {
					value = null;
				} else {
					value = fontSize.ToString();
				}
			} else if (name == "RowHeight") {
				double rowHeight = this.RowHeight;
				if (rowHeight == 0.0) {
					value = null;
				} else {
					value = rowHeight.ToString();
				}
			} else if (name == "ColumnWidth") {
				double columnWidth = this.ColumnWidth;
				if (columnWidth == 0.0) {
					value = null;
				} else {
					value = columnWidth.ToString();
				}
			} else if (name == "Background") {
				bool background = this.Background;
				value = background.ToString();
			} else if (name == "ScaleX") {
				double displayScaleX = this.chartForm.GetDisplayScaleX();
				value = displayScaleX.ToString();
			} else if (name == "ScaleY") {
				double displayScaleY = this.chartForm.GetDisplayScaleY();
				value = displayScaleY.ToString();
			} else if (name == "RowHeightFixed") {
				bool rowHeightFixed = this.RowHeightFixed;
				value = rowHeightFixed.ToString();
			} else if (name == "DataLinkOverwriteMode") {
				bool workBookOverwriteMode = this.chartForm.WorkBookOverwriteMode;
				value = workBookOverwriteMode.ToString();
			} else if (name == "DataLinkPageNo") {
				int dataLinkDisplayPageNo = this.DataLinkDisplayPageNo;
				value = dataLinkDisplayPageNo.ToString();
			} else {
				string parameterName = StringConvert.GetParameterName(name);
				// PassPoint takes two parenthesised indexes. OnLine takes a direction and a line
				// index in parentheses plus a position in brackets; direction 1 selects the
				// vertical line and any other value the horizontal one.
				if (parameterName == "PassPoint") {
					int firstIndex = StringConvert.GetParameterParenthesisToInt(name, 0);
					int secondIndex = StringConvert.GetParameterParenthesisToInt(name, 1);
					Math.Point passPoint = this.get_PassPoint(firstIndex, secondIndex);
					value = passPoint.ToString();
				} else {
					if (!(parameterName == "OnLine")) {
						// Unknown names return false and leave value unchanged.
						return false;
					}
					int direction = StringConvert.GetParameterParenthesisToInt(name, 0);
					int lineIndex = StringConvert.GetParameterParenthesisToInt(name, 1);
					double position = StringConvert.GetParameterBracketToDouble(name, 0);
					if (direction == 1) {
						Math.Point onLinePointV = this.get_OnLinePointV(lineIndex, position);
						value = onLinePointV.ToString();
					} else {
						Math.Point onLinePointH = this.get_OnLinePointH(lineIndex, position);
						value = onLinePointH.ToString();
					}
				}
			}
			return true;
		}

	}
}
