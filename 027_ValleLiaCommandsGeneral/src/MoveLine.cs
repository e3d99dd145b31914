/*
 * Moves one edge of each selected polyline or polyface solid along a fixed axis as the user drags.
 * OnInitialize stores the selection and reads the edge index, base point and direction vector from
 * args. OnStart sets up a SelectVectorOnAxis on that axis and makes it the active selector. Each
 * pointer move calls CancelUpdateEntities and then Move, so every preview is applied afresh. The
 * final pick does the same, then flushes the updates and ends the command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Entities.General;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.General
{
	public class MoveLine : Command
	{
		SelectVectorOnAxis selectVectorOnAxis;
		SelectEntity selectEntity;
		Databases.DbEntities entities;
		/// <summary>
		/// Edge index within each entity: edge i joins vertex i to vertex i+1, and the edge at the
		/// last vertex index joins that vertex back to vertex 0.
		/// </summary>
		int lineIndex;
		Point basePoint, vector;
		public MoveLine()
		{
		}

		private void Move(SelectedVectorOnAxis selectedItem)
		{
			// The offset is the axis vector scaled by the value picked along the axis; for
			// example, vector (1,0,0) with value 250 gives (250,0,0).
			Point p = vector * selectedItem.Value;
			foreach (Databases.DbEntity entity in entities)
			{
				Polyline pline = entity as Polyline;
				if (pline != null)
				{
					// count is the last vertex index. With 4 points, count is 3: lineIndex 0 to 2
					// moves vertices i and i+1, and lineIndex 3 moves vertices 3 and 0, but only
					// on a closed polyline.
					int count = pline.Count - 1;
					if (lineIndex < count)
					{
						pline.set_PassPoint(lineIndex, pline.get_PassPoint(lineIndex) + p);
						pline.set_PassPoint(lineIndex + 1, pline.get_PassPoint(lineIndex + 1) + p);
					}
					else if ((lineIndex == count) && (pline.Closed))
					{
						pline.set_PassPoint(lineIndex, pline.get_PassPoint(lineIndex) + p);
						pline.set_PassPoint(0, pline.get_PassPoint(0) + p);
					}
					else
					{
						// The index is out of range for this polyline, so it is left unchanged.
						continue;
					}
				}
				
				PolyfaceSolid pface = entity as PolyfaceSolid;
				if (pface != null)
				{
					// A polyface outline is always treated as closed here, so lineIndex equal to
					// the last vertex index moves that vertex together with vertex 0.
					int count = pface.Polyface.Vertexs.Count - 1;
					
					if (lineIndex < count)
					{
						var vertexs = new List<int>();
						vertexs.Add(lineIndex);
						vertexs.Add(lineIndex + 1);
						pface.MovePoint(vertexs, p);
						pface.AdjustBasePoint();
						
						// Measure links are read after the move and base-point adjustment,
						// repaired against the new shape, then written back after Normalize.
						Databases.MeasureLinkItems items = pface.GetMeasureLinkItems();
						ResetPtmvLkInfo(pface, items);
						pface.Normalize();
						pface.UpdateMeasureLinkItems(items);

					}
					else if (lineIndex == count)
					{
						var vertexs = new List<int>();
						vertexs.Add(lineIndex);
						vertexs.Add(0);
						pface.MovePoint(vertexs, p);
						pface.AdjustBasePoint();

						Databases.MeasureLinkItems items = pface.GetMeasureLinkItems();
						ResetPtmvLkInfo(pface, items);
						pface.Normalize();
						pface.UpdateMeasureLinkItems(items);
					}
					else
					{
						continue;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// For every measure link whose parameter name starts with "OnLine", checks the edge at the
		/// index in the parameter's parentheses. If both ends of that edge now coincide, the link
		/// is rebound to the lower or upper pass point at that index.
		/// </summary>
		private void ResetPtmvLkInfo(PolyfaceSolid polyfaceSolid,
																	Databases.MeasureLinkItems linkItems)
		{
			if (linkItems != null)
			{
				foreach (Databases.MeasureLinkItem item in linkItems)
				{
					string name = StringConvert.GetParameterName(item.Parameter1);
					// This local shadows the field; it is the edge index taken from the link
					// parameter, not the edge being moved.
					int lineIndex = StringConvert.GetParameterParenthesisToInt(item.Parameter1);
					if (name.StartsWith("OnLine"))
					{
						PointArray points = polyfaceSolid.Polyface.GetPoints();
						for (int i = 0; i < polyfaceSolid.Polyface.Vertexs.Count; i++)
						{
							int rear;
							// The last vertex pairs with vertex 0, so the closing edge is checked
							// too.
							if (i == polyfaceSolid.Polyface.Vertexs.Count - 1)
							{
								rear = 0;
							}
							else
							{
								rear = i + 1;
							}
							if (i == lineIndex)
							{
								// Ends within 0.0001 count as the same point; for example, (0,0,0)
								// and (0,0.00005,0) mean the edge has collapsed.
								if ((points[rear]).IsNear(points[i], 0.0001))
								{
									if (name == "OnLineOfLower")
									{
										Point p = polyfaceSolid.get_PassPointOfLower(lineIndex);
										item.Point = p;
										item.Parameter1 = PrmName.get_PassPointsOfLower(lineIndex);
										break;
									}
									else if (name == "OnLineOfUpper")
									{
										Point p = polyfaceSolid.get_PassPointOfUpper(lineIndex);
										item.Point = p;
										item.Parameter1 = PrmName.get_PassPointsOfUpper(lineIndex);
										break;
									}
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns false when nothing is selected, when args has fewer than 5 items, or when
		/// args[1] is not "TrackerInfo". The selection is stored before these checks.
		/// </summary>
		override public bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.selectEntity = selectEntity;
			Databases.DbEntities entities = selectEntity.GetEntities();
			this.entities = entities;
			if (entities.Count <= 0)
			{
				GC.KeepAlive(this);
				return false;
			}

			if (args.Length < 5) return false;
			if (args[1] != "TrackerInfo")
			{
				GC.KeepAlive(this);
				return false;
			}
			this.lineIndex = StringConvert.ToInt32(args[2]);
			this.basePoint = Point.Parse(args[3]);
			this.vector = Point.Parse(args[4]);
			this.selectVectorOnAxis = new SelectVectorOnAxis();
		
			return true;
		}

		override public void OnStart()
		{
			this.OperationMessage = "変更先の位置を指定します";
			// The axis passes through the base point in the direction of the vector, in the
			// current drawing mode.
			this.selectVectorOnAxis.SetAxis(this.DrawingMode, this.basePoint, this.vector);
			this.SelectItem = this.selectVectorOnAxis;
		}

		override public void OnEnterStatus(CommandStatus status)
		{
			// Enter is always disabled, so the command finishes only on a pick or on Esc.
			status.Enabled = false;
			GC.KeepAlive(this);
		}

		override public void OnBack()
		{
			// Esc ends the command with ReSelectOnEnd set.
			this.ReSelectOnEnd = true;
			this.CommandEnd();
		}

		override public void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		override public void OnMoveVectorOnAxis(SelectedVectorOnAxis tempItem)
		{
			this.CancelUpdateEntities();
			this.Move(tempItem);
		}

		override public void OnLeaveVectorOnAxis()
		{
			// Leaving the axis only cancels the preview and keeps the command running.
			this.CancelUpdateEntities();
		}

		override public void OnSelectVectorOnAxis(SelectedVectorOnAxis item)
		{
			this.CancelUpdateEntities();
			this.Move(item);
			this.FlushUpdateEntities();
			this.CommandEnd();
		}
	}
}
