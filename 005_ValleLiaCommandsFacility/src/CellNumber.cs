/*
 * Command that assigns cell numbers to selected Cell entities and shows each numbered cell's
 * number as a decorated label in the drawing. On start and after each undo, SetCellNumber asks the
 * panel to derive its number from the existing cell numbers, and ResetRubber rebuilds the labels
 * for all numbered cells. When the selection changes, GetNumberingList orders the selected cells
 * row by row from the top left. OnSelectChangedEntity then numbers them in that order, counts the
 * panel's number up after each cell and replaces that cell's label. The rubberItems list tracks
 * the labels added through AddRubberItem so they can be removed later.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	public class CellNumber : Command
	{
		private CellNumberPanel panel;
		private SelectEntity selectEntity;
		/// <summary>
		/// Labels currently added for numbered cells; each one is matched back to its cell through
		/// TargetID.
		/// </summary>
		private List<RubberOfRouteText> rubberItems;

		public CellNumber()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			var panel = new CellNumberPanel();
			this.panel = panel;
			this.AddPanel(panel, 10);
			selectEntity.Clear();
			this.selectEntity = selectEntity;
			this.rubberItems = new List<RubberOfRouteText>();
			// Changing the kind on the panel recomputes the number, because SetCellNumber only
			// considers cells whose mark matches the selected kind.
			this.panel.Kind_SelectedIndex += new EventHandler(this.Kind_SelectedIndex);
			return true;
		}

		public override void OnEnd()
		{
			selectEntity.Clear();
			SetRedrawLayout(CurrentLayoutID);
		}
		public override void OnStart()
		{
			OperationMessage = "桝番号を設定する桝を選択してください";
			SelectItem = selectEntity;
			selectEntity.Clear();
			SetRedrawLayout(CurrentLayoutID);

			SetCellNumber();
			ResetRubber();
		}

		public override void OnModeChanged()
		{
			selectEntity.Clear();
		}

		public override void OnEnter()
		{
			CommandEnd();
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}
		public override void OnBack()
		{
			// A positive FlushCount means this command has flushed edits, so Back undoes the last
			// one and recomputes the number and labels from the restored cells; with nothing
			// flushed, Back ends the command.
			if (FlushCount > 0)
			{
				base.Undo();

				SetCellNumber();
				ResetRubber();
			}
			else
			{
				CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		public override bool OnSelectingEntity(DbEntity entity)
		{
			// The exact type comparison rejects subclasses of Cell. A cell is also rejected when
			// its kind's checkbox on the panel is off, and an already numbered cell is accepted
			// only when the panel allows updating.
			var valid = entity.GetType() == typeof(Cell);
			if (valid)
			{
				var cell = entity as Cell;
				if (cell != null)
				{
					if (!panel.CellKind1 && cell.IsSewageCell())
						valid = false;
					else if (!panel.CellKind2 && cell.IsDrainCell())
						valid = false;
					else if (!panel.CellKind3 && cell.IsMudCell())
						valid = false;
					else if (!string.IsNullOrEmpty(cell.CellNo))
					{
						valid = panel.IsUpdate;
					}
				}
			}
			return valid;
		}

		public override void OnSelectChangedEntity()
		{
			var numbering = GetNumberingList();

			if (numbering == null)
				return;

			var selectEntities = selectEntity.GetEntities();
			if (numbering.Count > 0)
			{
				do
				{
					var entity = selectEntities[numbering[0]];
					if (entity != null)
					{
						var cell = entity as Cell;
						if (cell != null)
						{
							List<uint> IDs = null;
							// When more than one cell is selected, the cell's container may supply
							// a group of node IDs to number together. The cell itself is added if
							// missing, so it is numbered and removed from the list.
							if (numbering.Count > 1)
							{
								var container = cell.GetContainer();
								if (container != null)
									IDs = container.GetNumberingCellNodes(cell.ID);
							}
							if (IDs == null)
								IDs = new List<uint>();

							if (IDs.Count == 0 || !IDs.Contains(cell.ID))
								IDs.Add(cell.ID);

							// Only IDs found in the current selection are numbered. Each gets the
							// panel's current number and mark, its old label is replaced, and the
							// panel counts its number up for the next cell.
							foreach (var ID in IDs)
							{
								var target = selectEntities[ID];
								if (target != null)
								{
									var targetCell = target as Cell;
									if (targetCell != null)
									{
										targetCell.CellNo = panel.CellTextNumber;
										targetCell.CellNoMark = panel.NumberKind;

										// The break matters because the list is changed inside its
										// own foreach.
										foreach (var item in rubberItems)
										{
											var targetID = item.TargetID;
											if (target.ID == targetID)
											{
												RemoveRubberItem(item);
												rubberItems.Remove(item);
												break;
											}
										}

										AddRubber(target);

										panel.CountUpCellTextNumber();
									}

									numbering.Remove(ID);
								}
							}
						}
					}
				}
				while (numbering.Count > 0);
			}
			// If the counted-up number reads "0", SetCellNumber recomputes it from the existing
			// cells.
			if (panel.AddNumber)
			{
				var num = "0";
				if (panel.CellTextNumber == num)
					SetCellNumber();
			}
			// Clearing the selection makes the next pick start a new batch, and the flush records
			// the edits that OnBack can undo.
			selectEntity.Clear();
			FlushUpdateEntities();
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
			var contextPanel = new CellNumberPanel();
			contextPanel.InitContextPanel(this.panel);
			contextForm.Panel = contextPanel;
		}

		public void SetCellNumber()
		{
			var list = new DbEntities();
			list.Add(FindEntities(typeof(Cell)));

			// The panel is reset to its minimum, every existing number with the current mark kind
			// is passed to SetMaxCellTextNumber(string), and the parameterless overload is called
			// last.
			panel.SetMinCellTextNumber();

			foreach (var entity in list.Values)
			{
				var cell = entity as Cell;
				if (cell != null)
				{
					if (panel.NumberKind == cell.CellNoMark)
						panel.SetMaxCellTextNumber(cell.CellNo);
				}
			}
			panel.SetMaxCellTextNumber();
		}

		public void ResetRubber()
		{
			// All tracked labels are removed before one is recreated per numbered cell, so labels
			// are not doubled.
			foreach (var item in rubberItems)
			{
				RemoveRubberItem(item);
			}

			rubberItems.Clear();

			var list = new DbEntities();
			list.Add(FindEntities(typeof(Cell)));

			foreach (var entity in list.Values)
			{
				AddRubber(entity);
			}
		}

		public void AddRubber(DbEntity dbEntity)
		{
			var cell = dbEntity as Cell;
			if (cell != null)
			{
				// Cells without a number get no label.
				if (string.IsNullOrEmpty(cell.CellNo))
					return;

				var bBox = dbEntity.GetBoundingBox();
				// The label sits at the bounding box centre, averaging edges 1 and 2 for X and
				// edges 0 and 3 for Y, and runs along the X axis.
				var xPoint = (bBox.get_Edge(1) + bBox.get_Edge(2)) * 0.5;
				var yPoint = (bBox.get_Edge(0) + bBox.get_Edge(3)) * 0.5;
				var rotate = Point.XVector;

				var cellNumber = new RubberOfRouteText(xPoint, yPoint, rotate, cell.CellNo);
				cellNumber.DecorationFit = true;
				// A cube or circle mark selects the matching decoration; any other mark leaves the
				// text undecorated with DecorationFit off.
				if (cell.IsCellNoMarkCube())
					cellNumber.Decoration = RubberOfRouteText.DecorationType.Cube;
				else
				{
					if (cell.IsCellNoMarkCircle())
						cellNumber.Decoration = RubberOfRouteText.DecorationType.Circle;
					else
						cellNumber.DecorationFit = false;
				}
				cellNumber.DuctMode = true;
				cellNumber.NoWidthCheck = true;
				cellNumber.TargetID = dbEntity.ID;
				AddRubberItem(cellNumber);

				rubberItems.Add(cellNumber);
			}
		}
		
		public void Kind_SelectedIndex(object sender, EventArgs e)
		{
			SetCellNumber();
		}

		/// <summary>
		/// Orders the selected cells by rows, top row first. topPoint starts at the smallest X and
		/// largest Y of the base points. Each pass sorts the remaining cells by distance to
		/// topPoint. The first cell lying further below topPoint than sideways sets the row's lower
		/// bound, and the cells above that bound form the row. If no such cell exists, all
		/// remaining cells form the last row. An empty selection returns an empty list.
		/// </summary>
		private List<uint> GetNumberingList()
		{
			var nodes = new List<uint>();
			var valueList = new List<KeyValuePair<uint, Point>>();
			var topBottomList = new List<KeyValuePair<uint, Point>>();
			var topPoint = new Point();

			foreach (var entity in selectEntity.GetEntities().Values)
			{
				var cell = entity as Cell;
				if (cell != null)
				{
					var data = new KeyValuePair<uint, Point>(cell.ID, cell.BasePoint);
					valueList.Add(data);

					if (valueList.Count == 1)
					{
						topPoint.X = cell.BasePoint.X;
						topPoint.Y = cell.BasePoint.Y;
					}
					else
					{
						if (topPoint.X > cell.BasePoint.X)
						{
							topPoint.X = cell.BasePoint.X;
						}

						if (topPoint.Y < cell.BasePoint.Y)
						{
							topPoint.Y = cell.BasePoint.Y;
						}
					}
				}
			}

			// Example: A(0,0) and B(10,10) give topPoint (0,10). A is 10 below and 0 sideways, so
			// topPoint.Y becomes 0 and the row is [B]. The next pass takes [A], returning [B, A].
			do
			{
				var firstY = false;

				for (var i = 0; i < valueList.Count; i++)
				{
					var firstData = valueList[i];
					var firstPoint = firstData.Value;
					var firstLen = topPoint.DistanceXY(firstPoint);

					for (var j = i + 1; j < valueList.Count; j++)
					{
						var secondData = valueList[j];
						var secondPoint = secondData.Value;
						var secondLen = topPoint.DistanceXY(secondPoint);

						// Inserting the nearer entry at index i, instead of swapping, keeps the
						// others in order; after the inner loop valueList[i] is the nearest of the
						// entries from i on.
						if (firstLen > secondLen)
						{
							var data = valueList[j];
							valueList.Insert(i, data);
							valueList.RemoveAt(j + 1);

							firstLen = secondLen;

						}
					}

					var firstTopData = valueList[i];
					var firstTopPoint = firstTopData.Value;

					var lastData = valueList[i];
					var lastPoint = lastData.Value;

					var lenY = System.Math.Abs(topPoint.Y - firstTopPoint.Y);

					if (lenY > System.Math.Abs(topPoint.X - lastPoint.X))
					{
						firstY = true;

						var data = valueList[i];
						topPoint.Y = data.Value.Y;

						break;
					}
				}

				topBottomList.Clear();

				for (var i = 0; i < valueList.Count; i++)
				{
					var top = valueList[i];
					var topPoint2 = top.Value;
					// With no row bound found, every remaining cell is taken, which ends the outer
					// loop.
					if (!firstY || topPoint2.Y > topPoint.Y)
					{
						var data = valueList[i];
						topBottomList.Add(data);

						valueList.RemoveAt(i);
						i--;
					}
				}

				for (var i = 0; i < topBottomList.Count; i++)
				{
					var firstData = topBottomList[i];
					var firstPoint = firstData.Value;
					// Within a row, cells are ordered by horizontal distance from topPoint's X,
					// the leftmost base point.
					var firstLen = System.Math.Abs(topPoint.X - firstPoint.X);

					for (var j = i + 1; j < topBottomList.Count; j++)
					{
						var secondData = topBottomList[j];
						var secondPoint = secondData.Value;
						var secondLen = System.Math.Abs(topPoint.X - secondPoint.X);

						if (firstLen > secondLen)
						{
							var data = topBottomList[j];
							topBottomList.Insert(i, data);
							topBottomList.RemoveAt(j + 1);

							firstLen = secondLen;
						}
					}
				}

				for (var i = 0; i < topBottomList.Count; i++)
				{
					var data = topBottomList[i];
					nodes.Add(data.Key);
				}
			}
			while (valueList.Count > 0);

			return nodes;
		}
	}
}
