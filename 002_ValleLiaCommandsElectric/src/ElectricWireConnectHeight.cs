/*
 * Runs an interactive command that joins the facing ends of two selected electric wires, either
 * directly in plane or through an inserted ElectricWireHeightSymbol. Each selection change runs
 * CheckElectricWireMode to find two usable wires and their nearest end pair. GetRouteConnectInfos
 * then sorts the end segments into a depth key, which looks up the connection choices shown on the
 * panel. Picking a type or toggling reverse cancels pending updates and reruns ConnectEntity,
 * which reshapes the wire ends and connects them; those edits stay pending until the enter button
 * flushes them. The viewport field is captured in OnSelectChangedEntity and used by GetLine and
 * AddPoint, so connecting relies on a selection change having run first.
 */
using System;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// Command whose state is split between the framework selection, two panels and the captured
	/// viewport; every connect attempt rereads the selection rather than caching the chosen wires.
	/// </summary>
	public class ElectricWireConnectHeight : Command
	{
		/// <summary>
		/// Shared with the framework through SelectItem in OnStart; CheckElectricWireMode reads it
		/// on each status check, selection change and connect attempt.
		/// </summary>
		private SelectEntity selectEntity;
		private ElectricWireConnectHeightPanel panel;
		private ElectricWireConnectHeightSettingPanel settingPanel;
		/// <summary>
		/// Set from CurrentViewport on each selection change; GetLine and AddPoint read wire
		/// display points through it.
		/// </summary>
		private Viewport viewport;

		public ElectricWireConnectHeight()
		{
		}

		/// <summary>
		/// Enabled with an empty selection. With a preselection it is enabled only when exactly two
		/// entities are selected and both resolve to wires with at least two display points; three
		/// selected entities, for example, disable it.
		/// </summary>
		public static void OnCommandStatus(string[] cmd, string[] args, Database database, SelectEntity selectEntity, CommandStatus status)
		{
			status.Enabled = true;
			if (0 < selectEntity.Count)
			{
				status.Enabled = false;
				if (selectEntity.Count == 2)
				{
					if (ElectricWireConnectHeight.CheckElectricWireMode(selectEntity))
					{
						status.Enabled = true;
					}
				}
			}
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.selectEntity = selectEntity;
			// True when the command starts with entities already selected; this flag decides how
			// OnBack, OnEnterStatus and OnEnterButton end the command.
			ObjectStart = (0 < selectEntity.Count);

			panel = new ElectricWireConnectHeightPanel();
			panel.TypeChanged += OnTypeChanged;
			panel.EnterButton += OnEnterButton;
			AddPanel(panel);

			settingPanel = new ElectricWireConnectHeightSettingPanel();
			settingPanel.ReverseChanged += OnReverseChanged;
			AddPanel(settingPanel);

			return true;
		}

		public override void OnStart()
		{
			base.SelectItem = selectEntity;
			SetOperationMessage();
		}

		public override void OnEnd()
		{
		}

		/// <summary>
		/// Enter only ends the command when nothing is selected; with a selection the panel's enter
		/// button does the work instead.
		/// </summary>
		public override void OnEnter()
		{
			if (selectEntity.Count == 0)
			{
				CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter is offered only for a command started without a preselection whose selection
			// is currently empty.
			status.Enabled = (!ObjectStart && selectEntity.Count == 0);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Pending edits are discarded first. A preselected start then ends with reselection;
		/// otherwise the last flushed connection is undone if one exists, and the command ends when
		/// there is nothing to undo.
		/// </summary>
		public override void OnBack()
		{
			CancelUpdateEntities();
			if (ObjectStart)
			{
				ReSelectOnEnd = true;
				CommandEnd();
			}
			else if (0 < FlushCount)
			{
				Undo();
			}
			else
			{
				CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The context form gets its own setting panel, initialised from the live one.
		/// </summary>
		public override void OnShownContextForm(ContextForm contextForm)
		{
			ElectricWireConnectHeightSettingPanel panel = new ElectricWireConnectHeightSettingPanel();
			panel.InitContextPanel(settingPanel);
			contextForm.Panel = panel;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Once two entities are in the total selection, any entity not already selected is
		/// refused; entities already selected pass on to the type test.
		/// </summary>
		public override bool OnSelectingEntity(DbEntity entity)
		{
			if (!selectEntity.ContainsEntity(entity.ID))
			{
				if(2 <= selectEntity.TotalCount)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			// Accepts any ElectricWire, including derived types, while CheckElectricWireMode later
			// counts only entities whose exact type is ElectricWire.
			return (entity as ElectricWire != null);
		}

		public override void OnSelectChangedEntity()
		{
			ElectricWire electricWire0 = null;
			ElectricWire electricWire1 = null;

			// Drops any pending edit from an earlier type choice, because the wires it reshaped
			// may no longer be selected.
			CancelUpdateEntities();
			electricWire0 = null;
			electricWire1 = null;
			bool start0 = false;
			bool start1 = false;
			// The panel gets null when two wires are not found, an empty array when there is no
			// current viewport, and the looked-up choices otherwise.
			if (CheckElectricWireMode(ref electricWire0, ref start0, ref electricWire1, ref start1))
			{
				Viewport vp = CurrentViewport;
				viewport = vp;
				if (vp != null)
				{
					RouteConnectInfo[] infos = GetRouteConnectInfos(electricWire0, start0, electricWire1, start1);
					panel.SetRouteConnectInfos(infos);
				}
				else
				{
					panel.SetRouteConnectInfos(new RouteConnectInfo[0]);
				}
			}
			else
			{
				panel.SetRouteConnectInfos(null);
			}
			SetOperationMessage();
		}

		/// <summary>
		/// Builds the depth key from the two end segments: parallel segments give S when they are
		/// collinear in 3D or in XY, and P otherwise; crossing segments give L. Plane or Height
		/// then follows from whether the end points share a Z value.
		/// </summary>
		private RouteConnectInfo[] GetRouteConnectInfos(ElectricWire electricWire0, bool start0, ElectricWire electricWire1, bool start1)
		{
			// Either end already linked to a symbol yields no choices at all.
			if (!CanConnect(electricWire0, start0, electricWire1, start1))
			{
				return new RouteConnectInfo[0];
			}
			Line line0 = GetLine(electricWire0, start0);
			Line line1 = GetLine(electricWire1, start1);
			string depth;
			Point vec0 = line0.Vector;
			Point vec1 = line1.Vector;
			// Example: wire0 ends at (0,0,0) and wire1 ends at (0,0,3), both running along X. The
			// 3D distance is nonzero but the XY distance is zero, so the key is S.Height.
			if (vec0.IsParallel(vec1))
			{
				if (Calc.IsNearZero(line1.Distance(line0.S)))
				{
					depth = "S.Plane";
				}
				else if (Calc.IsNearZero(line1.DistanceXY(line0.S)))
				{
					depth = "S.Height";
				}
				else if (Calc.IsNearValue(line1.S.Z, line0.S.Z))
				{
					depth = "P.Plane";
				}
				else
				{
					depth = "P.Height";
				}
			}
			else
			{
				if (Calc.IsNearValue(line1.S.Z, line0.S.Z))
				{
					depth = "L.Plane";
				}
				else
				{
					depth = "L.Height";
				}
			}
			string kind = "ElectricWire";
			// Both sides of the lookup use the same kind, since both entities are electric wires.
			RouteConnectInfo[] infos = ValleLia.Application.RouteConnectInfos.GetRouteConnectInfos(kind, kind, depth);
			GC.KeepAlive(this);
			return infos;
		}

		/// <summary>
		/// Fills the first two exact ElectricWire entries that have a viewport and at least two
		/// display points. It then picks the pair of ends closest in XY, and a click that selected
		/// both wires can swap which one is wire0.
		/// </summary>
		private static bool CheckElectricWireMode(SelectEntity selectEntity, ref ElectricWire electricWire0, ref bool start0, ref ElectricWire electricWire1, ref bool start1)
		{
			// With fewer than two selected, it returns false and leaves the ref outputs untouched.
			if (selectEntity.Count < 2)
			{
				return false;
			}

			electricWire0 = null;
			electricWire1 = null;
			start0 = false;
			start1 = false;
			PointArray ar0 = null;
			PointArray ar1;
			double d0;
			double d1;
			Point pt0;
			Point pt1;
			// Stays -1 unless wire0 was picked by a point click; in that case it holds that
			// click's SelectNo for comparison with wire1.
			int selectionOrder = -1;

			for (int i = 0; i < selectEntity.Count; ++i)
			{

				if (selectEntity[i].Entity.GetType() != typeof(ElectricWire) || selectEntity[i].Viewport == null)
				{
					continue;
				}

				if (electricWire0 == null)
				{
					Viewport vp = selectEntity[i].Viewport;
					electricWire0 = (ElectricWire)selectEntity[i].Entity;
					ar0 = electricWire0.GetDisplayPoints(vp);

					// A wire with fewer than two display points is skipped, so a later selection
					// entry can take its slot.
					if (ar0 == null || ar0.Count < 2)
					{
						ar0 = null;
						electricWire0 = null;
						continue;
					}

					if(selectEntity[i].Method == SelectedEntity.SelectMethod.Point)
					{
						selectionOrder = selectEntity[i].SelectNo;
					}
					continue;
				}

				if (electricWire1 == null)
				{
					Viewport vp = selectEntity[i].Viewport;
					electricWire1 = (ElectricWire)selectEntity[i].Entity;
					ar1 = electricWire1.GetDisplayPoints(vp);

					if (ar1 == null || ar1.Count < 2)
					{
						electricWire1 = null;
						continue;
					}
					// Tries the four end pairings in order start-start, start-end, end-start,
					// end-end, switching only on a strictly smaller XY distance, so ties keep the
					// earlier pairing. Example: wire0 runs from (0,0) to (10,0) and wire1 from
					// (12,0) to (20,0). The distances are 12, 20, 2 and 10, so start0 is false and
					// start1 is true.
					start0 = true;
					start1 = true;
					pt0 = ar1[0];
					d0 = ar0[0].DistanceXY(pt0);
					pt1 = ar1[ar1.Count - 1];
					d1 = ar0[0].DistanceXY(pt1);
					if (d1 < d0)
					{
						d0 = d1;
						start0 = true;
						start1 = false;
					}
					pt0 = ar1[0];
					d1 = ar0[ar0.Count - 1].DistanceXY(pt0);
					if (d1 < d0)
					{
						d0 = d1;
						start0 = false;
						start1 = true;
					}
					pt1 = ar1[ar1.Count - 1];
					if (ar0[ar0.Count - 1].DistanceXY(pt1) < d0)
					{
						start0 = false;
						start1 = false;
					}
					// Applies when both wires came from the same point click; the chosen ends are
					// mapped to paper coordinates for comparison with the click point.
					if(selectEntity[i].Method == SelectedEntity.SelectMethod.Point && selectionOrder == selectEntity[i].SelectNo)
					{
						pt0 = new Point();
						pt1 = new Point();
						if (start0)
						{
							pt0 = ar0[0];
						}
						else
						{
							pt0 = ar0[ar0.Count - 1];
						}
						if (start1)
						{
							pt1 = ar1[0];
						}
						else
						{
							pt1 = ar1[ar1.Count - 1];
						}
						// The mapping applies the viewport matrix, then the scale, then the
						// offset, in that order for both points.
						Matrix transformMatrix = selectEntity[i].Viewport.TransformMatrix;
						pt0 *= transformMatrix;
						pt0 *= selectEntity[i].Viewport.TransformScale;
						Point transformOffset = selectEntity[i].Viewport.TransformOffset;
						pt0 += transformOffset;
						transformMatrix = selectEntity[i].Viewport.TransformMatrix;
						pt1 *= transformMatrix;
						pt1 *= selectEntity[i].Viewport.TransformScale;
						transformOffset = selectEntity[i].Viewport.TransformOffset;
						pt1 += transformOffset;
						Point sp2 = selectEntity[i].SelectPaperPoint2;
						Point sp = selectEntity[i].SelectPaperPoint2;
						// If wire0's end lies farther from the click than wire1's end, the wires
						// and their start flags swap, so the wire nearer the click becomes wire0.
						if (pt0.DistanceXY(sp2) > pt1.DistanceXY(sp))
						{
							electricWire1 = electricWire0;
							electricWire0 = (ElectricWire)selectEntity[i].Entity;
							bool sw = start0;
							start0 = start1;
							start1 = sw;
						}
					}
				}

			}

			if (electricWire0 != null && electricWire1 != null)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Used by the static status check, which needs only the yes or no answer.
		/// </summary>
		private static bool CheckElectricWireMode(SelectEntity selectEntity)
		{
			ElectricWire electricWire0 = null;
			ElectricWire electricWire1 = null;
			bool start0 = false;
			bool start1 = false;
			return CheckElectricWireMode(selectEntity, ref electricWire0, ref start0, ref electricWire1, ref start1);
		}

		/// <summary>
		/// Instance form that runs the check against this command's selection field.
		/// </summary>
		private bool CheckElectricWireMode(ref ElectricWire electricWire0, ref bool start0, ref ElectricWire electricWire1, ref bool start1)
		{
			bool result = ElectricWireConnectHeight.CheckElectricWireMode(selectEntity, ref electricWire0, ref start0, ref electricWire1, ref start1);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Connection is allowed only when neither chosen end already carries a symbol link at that
		/// end.
		/// </summary>
		private bool CanConnect(ElectricWire electricWire0, bool start0, ElectricWire electricWire1, bool start1)
		{
			bool result = false;
			if ((start0 && !electricWire0.IsLinkedSymbolS) || (!start0 && !electricWire0.IsLinkedSymbolE))
			{
				if ((start1 && !electricWire1.IsLinkedSymbolS) || (!start1 && !electricWire1.IsLinkedSymbolE))
				{
					result = true;
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Applies the selected choice as pending edits. It returns false when two wires are not
		/// found or the depth is neither Plane nor Height, and returns true for any Height choice
		/// even when the shape or type matches no branch.
		/// </summary>
		private bool ConnectEntity(RouteConnectInfo info, bool isCheck)
		{
			ElectricWire electricWire0 = null;
			ElectricWire electricWire1 = null;
			bool start0 = false;
			bool start1 = false;
			if (CheckElectricWireMode(ref electricWire0, ref start0, ref electricWire1, ref start1))
			{
				// Wire0's chosen end is the anchor the other wire is reshaped toward, and the
				// height symbol copies its properties, so reversing changes both the geometry and
				// the copied attributes.
				if (settingPanel.Reverse)
				{
					// Reverseを指定している場合は入れ替える
					ElectricWire ew = electricWire0;
					bool s = start0;
					electricWire0 = electricWire1;
					start0 = start1;
					electricWire1 = ew;
					start1 = s;
				}

				// Plane joins the two ends directly; Type2 first adds two points to wire1 before
				// the join.
				if (info.Depth == "Plane")
				{
					if (info.Type == "Type2")
					{
						ReviceElectricWire45(electricWire0, start0, electricWire1, start1);
					}
					ConnectElectricWire(electricWire0, start0, electricWire1, start1);
					return true;
				}
				else if (info.Depth == "Height")
				{
					// S shapes insert a symbol whose start is wire0's end; types 11 and 12 hide
					// the symbol's drawing.
					if (info.Shape == "S")
					{
						if (info.Type == "Type1" || info.Type == "Type11")
						{
							ReviceHeightS90(electricWire0, start0, electricWire1, start1);
							ConnectHeightSymbol(electricWire0, start0, electricWire1, start1, (info.Type == "Type11"));
						}
						else if (info.Type == "Type2" || info.Type == "Type12")
						{
							ReviceHeightS45(electricWire0, start0, electricWire1, start1);
							ConnectHeightSymbol45(electricWire0, start0, electricWire1, start1, (info.Type == "Type12"));
						}
					}
					else if (info.Shape == "P")
					{
						if (info.Type == "Type1" || info.Type == "Type11")
						{
							ReviceHeightP90_1(electricWire0, start0, electricWire1, start1);
						}
						else if (info.Type == "Type3" || info.Type == "Type13")
						{
							ReviceHeightP90_2(electricWire0, start0, electricWire1, start1);
						}
						// A P choice outside Type1, Type11, Type3 and Type13 inserts the symbol
						// without reshaping either wire.
						ConnectHeightSymbol(electricWire0, start0, electricWire1, start1, (info.Type == "Type11" || info.Type == "Type13"));
					}
					else if (info.Shape == "L")
					{
						ReviceHeightL(electricWire0, start0, electricWire1, start1);
						ConnectHeightSymbol(electricWire0, start0, electricWire1, start1, (info.Type == "Type11"));
					}
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Offsets wire0's end by its segment vector, scaled by the XY distance from wire1's end to
		/// wire0's line. It projects that point onto wire1's line, then adds the projection and
		/// wire0's end to wire1's chosen end, in that order.
		/// </summary>
		private bool ReviceElectricWire45(ElectricWire electricWire0, bool start0, ElectricWire electricWire1, bool start1)
		{
			Line line0 = GetLine(electricWire0, start0);
			Line line1 = GetLine(electricWire1, start1);

			double l0 = line0.DistanceXY(line1.S);
			Point vec = line0.Vector * l0;
			Point sp = line0.S - vec;

			sp = line1.Project(sp);
			AddPoint(electricWire1, start1, sp);
			AddPoint(electricWire1, start1, line0.S);
			return false;
		}

		/// <summary>
		/// Extends wire1 to the projection of wire0's end onto wire1's line, which gives the
		/// vertical symbol aligned ends.
		/// </summary>
		private void ReviceHeightS90(ElectricWire electricWire0, bool start0, ElectricWire electricWire1, bool start1)
		{
			Line line0 = GetLine(electricWire0, start0);
			Line line1 = GetLine(electricWire1, start1);

			Point sp = line1.Project(line0.S);
			AddPoint(electricWire1, start1, sp);
		}

		/// <summary>
		/// Like the S90 case, but the projected point is moved further along wire1's direction by
		/// the 3D distance from wire1's end to wire0's line.
		/// </summary>
		private void ReviceHeightS45(ElectricWire electricWire0, bool start0, ElectricWire electricWire1, bool start1)
		{
			Line line0 = GetLine(electricWire0, start0);
			Line line1 = GetLine(electricWire1, start1);

			Point sp = line1.Project(line0.S);

			double l0 = line0.Distance(line1.S);
			Point vec = line1.Vector * l0;
			sp += vec;

			AddPoint(electricWire1, start1, sp);
		}

		/// <summary>
		/// Extends wire1 first to the projection of wire0's end, then to wire0's end itself.
		/// </summary>
		private void ReviceHeightP90_1(ElectricWire electricWire0, bool start0, ElectricWire electricWire1, bool start1)
		{
			Line line0 = GetLine(electricWire0, start0);
			Line line1 = GetLine(electricWire1, start1);

			Point sp = line1.Project(line0.S);
			AddPoint(electricWire1, start1, sp);
			AddPoint(electricWire1, start1, line0.S);
		}

		/// <summary>
		/// Extends both wires to the single projection of wire0's end onto wire1's line.
		/// </summary>
		private void ReviceHeightP90_2(ElectricWire electricWire0, bool start0, ElectricWire electricWire1, bool start1)
		{
			Line line0 = GetLine(electricWire0, start0);
			Line line1 = GetLine(electricWire1, start1);

			Point sp = line1.Project(line0.S);
			AddPoint(electricWire1, start1, sp);
			AddPoint(electricWire0, start0, sp);
		}

		/// <summary>
		/// Uses the XY crossing of the two end segments; with no crossing, wire1 is simply extended
		/// to wire0's end.
		/// </summary>
		private void ReviceHeightL(ElectricWire electricWire0, bool start0, ElectricWire electricWire1, bool start1)
		{
			Line line0 = GetLine(electricWire0, start0);
			Line line1 = GetLine(electricWire1, start1);

			Point sp = new Point();
			if (line0.GetCrossPointXY(line1, ref sp))
			{
				// When the crossing lies off a segment and Valvavan of that segment with the
				// offset from its end is not positive, both wires are not bent to the crossing;
				// wire1 is instead extended to wire0's end.
				if ((!line0.IsOnLineXY(sp) && !(0 < Point.Valvavan(line0.S - line0.E, sp - line0.S))) ||
					(!line1.IsOnLineXY(sp) && !(0 < Point.Valvavan(line1.S - line1.E, sp - line1.S))))
				{
					AddPoint(electricWire1, start1, line0.S);
				}
				else
				{
					AddPoint(electricWire0, start0, sp);
					AddPoint(electricWire1, start1, sp);
				}
			}
			else
			{
				AddPoint(electricWire1, start1, line0.S);
			}
		}

		/// <summary>
		/// Returns the end segment oriented from the chosen end inward: S is the end point and E
		/// its neighbour. It needs at least two display points in the captured viewport.
		/// </summary>
		private Line GetLine(ElectricWire electricWire, bool start)
		{
			PointArray ar;
			Point pt;
			Line result = new Line();
			ar = electricWire.GetDisplayPoints(viewport);
			// A start end uses points 0 and 1; an end end uses the last and second-to-last points.
			if (start)
			{
				pt = ar[0];
				result.S = pt;
				pt = ar[1];
				result.E = pt;
			}
			else
			{
				pt = ar[ar.Count - 1];
				result.S = pt;
				pt = ar[ar.Count - 2];
				result.E = pt;
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Adds a point at the named end of the wire, keeping the article mark points in step with
		/// the index that AddPoint returns; it always returns false.
		/// </summary>
		private bool AddPoint(ElectricWire electricWire, bool start, Point p)
		{
			AddPointArg arg;
			int index;
			ElectricWire.ArticleMarkPoints arms;
			arg = new AddPointArg();
			arg.Name = start ? "StartPoint" : "EndPoint";
			arg.Point = p;
			arg.Viewport = viewport;
			// Marks are backed up before the point is added so they can be shifted by the insert
			// index and written back.
			arms = electricWire.BackupArticleMarkPoints();
			index = electricWire.AddPoint(arg);
			// A negative index means no shift is applied, but the backed-up marks are still
			// restored.
			if (0 <= index)
			{
				arms.AddPointRevision((short)index);
			}
			electricWire.ReNewArticleMarkPoints(arms);
			electricWire.UpdateHiddenLineMarks();
			GC.KeepAlive(this);
			return false;
		}

		private bool ConnectElectricWire(ElectricWire electricWire0, bool start0, ElectricWire electricWire1, bool start1)
		{
			bool result;
			result = electricWire0.Connect(start0, electricWire1, start1, true);
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Creates a height symbol that copies wire0's layer, pen and circuit attributes, links its
		/// start port to wire0's end and its end port to wire1's end, clears both end gaps, then
		/// notifies both wires.
		/// </summary>
		private bool ConnectHeightSymbol(ElectricWire electricWire0, bool start0, ElectricWire electricWire1, bool start1, bool noneSymbol)
		{
			ElectricWireHeightSymbol electricWireHeightSymbol;
			Point pt;
			Line line0 = GetLine(electricWire0, start0);
			Line line1 = GetLine(electricWire1, start1);

			electricWireHeightSymbol = CreateEntity(typeof(ElectricWireHeightSymbol)) as ElectricWireHeightSymbol;
			electricWireHeightSymbol.LayerID = electricWire0.LayerID;
			electricWireHeightSymbol.PenColor = electricWire0.PenColor;
			electricWireHeightSymbol.PenWidth = electricWire0.PenWidth;
			electricWireHeightSymbol.CGColor = electricWire0.CGColor;
			electricWireHeightSymbol.BaseFloorName = electricWire0.BaseFloorName;
			electricWireHeightSymbol.ArticleMarkInfoID = electricWire0.ArticleMarkInfoID;
			electricWireHeightSymbol.ConstructDivisionID = electricWire0.ConstructDivisionID;
			electricWireHeightSymbol.BoardName = electricWire0.BoardName;
			electricWireHeightSymbol.CircuitType = electricWire0.CircuitType;
			electricWireHeightSymbol.CircuitNumberName = electricWire0.CircuitNumberName;
			electricWireHeightSymbol.CircuitNumberSubScript = electricWire0.CircuitNumberSubScript;
			electricWireHeightSymbol.CircuitNumberSubScript2 = electricWire0.CircuitNumberSubScript2;
			electricWireHeightSymbol.CircuitNumberSubScript3 = electricWire0.CircuitNumberSubScript3;
			electricWireHeightSymbol.StartPoint = line0.S;
			pt = line0.S;
			// The symbol stands at wire0's XY and spans vertically from wire0's height to wire1's
			// end height.
			pt.Z = line1.S.Z;
			electricWireHeightSymbol.EndPoint = pt;
			if (noneSymbol)
			{
				electricWireHeightSymbol.HideSymbol = true;
			}
			// Links are added before the gaps are cleared and the wires are notified.
			electricWire0.AddSymbolLinkageItem(start0, electricWireHeightSymbol, "SymbolConnectPoint(StartPoint(DesignSymbolConnectingPortElectric))", null);
			electricWire1.AddSymbolLinkageItem(start1, electricWireHeightSymbol, "SymbolConnectPoint(EndPoint(DesignSymbolConnectingPortElectric))", null);
			if (start0)
			{
				electricWire0.SetStartGap(0, 0);
			}
			else
			{
				electricWire0.SetEndGap(0, 0);
			}
			if (start1)
			{
				electricWire1.SetStartGap(0, 0);
			}
			else
			{
				electricWire1.SetEndGap(0, 0);
			}
			electricWire0.NotifyLinkageElectricWireHeightSymbol();
			electricWire1.NotifyLinkageElectricWireHeightSymbol();
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// Same as ConnectHeightSymbol, except the symbol runs straight from wire0's end to wire1's
		/// end.
		/// </summary>
		private bool ConnectHeightSymbol45(ElectricWire electricWire0, bool start0, ElectricWire electricWire1, bool start1, bool noneSymbol)
		{
			ElectricWireHeightSymbol electricWireHeightSymbol;
			Line line0 = GetLine(electricWire0, start0);
			Line line1 = GetLine(electricWire1, start1);

			// Without the electric wire symbol parts item, no symbol is created and the method
			// returns false; the reshaping already done by ReviceHeightS45 stays pending.
			if (CachePartsSheets.GetPartsItem(PartsID.GetElectricWireSymbolPartsID()) == null)
			{
				GC.KeepAlive(this);
				return false;
			}

			electricWireHeightSymbol = CreateEntity(typeof(ElectricWireHeightSymbol)) as ElectricWireHeightSymbol;
			electricWireHeightSymbol.LayerID = electricWire0.LayerID;
			electricWireHeightSymbol.PenColor = electricWire0.PenColor;
			electricWireHeightSymbol.PenWidth = electricWire0.PenWidth;
			electricWireHeightSymbol.CGColor = electricWire0.CGColor;
			electricWireHeightSymbol.BaseFloorName = electricWire0.BaseFloorName;
			electricWireHeightSymbol.ArticleMarkInfoID = electricWire0.ArticleMarkInfoID;
			electricWireHeightSymbol.ConstructDivisionID = electricWire0.ConstructDivisionID;
			electricWireHeightSymbol.BoardName = electricWire0.BoardName;
			electricWireHeightSymbol.CircuitType = electricWire0.CircuitType;
			electricWireHeightSymbol.CircuitNumberName = electricWire0.CircuitNumberName;
			electricWireHeightSymbol.CircuitNumberSubScript = electricWire0.CircuitNumberSubScript;
			electricWireHeightSymbol.CircuitNumberSubScript2 = electricWire0.CircuitNumberSubScript2;
			electricWireHeightSymbol.CircuitNumberSubScript3 = electricWire0.CircuitNumberSubScript3;
			electricWireHeightSymbol.StartPoint = line0.S;
			electricWireHeightSymbol.EndPoint = line1.S;
			if (noneSymbol)
			{
				electricWireHeightSymbol.HideSymbol = true;
			}
			electricWire0.AddSymbolLinkageItem(start0, electricWireHeightSymbol, "SymbolConnectPoint(StartPoint(DesignSymbolConnectingPortElectric))", null);
			electricWire1.AddSymbolLinkageItem(start1, electricWireHeightSymbol, "SymbolConnectPoint(EndPoint(DesignSymbolConnectingPortElectric))", null);
			if (start0)
			{
				electricWire0.SetStartGap(0, 0);
			}
			else
			{
				electricWire0.SetEndGap(0, 0);
			}
			if (start1)
			{
				electricWire1.SetStartGap(0, 0);
			}
			else
			{
				electricWire1.SetEndGap(0, 0);
			}
			electricWire0.NotifyLinkageElectricWireHeightSymbol();
			electricWire1.NotifyLinkageElectricWireHeightSymbol();
			GC.KeepAlive(this);
			return true;
		}

		/// <summary>
		/// The message looks only at the raw selection count of two, not at whether both entries
		/// are wires.
		/// </summary>
		private void SetOperationMessage()
		{
			if (selectEntity.Count == 2)
			{
				OperationMessage = "Please choose a connection method";
			}
			else
			{
				OperationMessage = "Please choose two wires";
			}
		}

		/// <summary>
		/// Reapplies the chosen type as pending edits after discarding the previous ones; a failed
		/// or null choice cancels again to clear any partial reshaping.
		/// </summary>
		public void OnTypeChanged(object sender, EventArgs e)
		{
			CancelUpdateEntities();
			RouteConnectInfo info = sender as RouteConnectInfo;
			if (info == null || !ConnectEntity(info, false))
			{
				CancelUpdateEntities();
			}
		}
		/// <summary>
		/// On success, the pending edits are flushed with both auto-wiring hidden-line updates
		/// switched on only for that flush.
		/// </summary>
		public void OnEnterButton(object sender, EventArgs e)
		{
			CancelUpdateEntities();
			RouteConnectInfo info = sender as RouteConnectInfo;
			if (!ConnectEntity(info, false))
			{
				CancelUpdateEntities();
			}
			else
			{
				EnabledUpdateAutoWiringHiddenLine = true;
				EnabledUpdateAutoWiringHiddenLineInEdit = true;
				FlushUpdateEntities();
				EnabledUpdateAutoWiringHiddenLine = false;
				EnabledUpdateAutoWiringHiddenLineInEdit = false;
			}
			// The selection and panel are reset whether or not the connection succeeded, and a
			// preselected start then ends the command.
			selectEntity.Clear();
			panel.SetRouteConnectInfos(null);
			SetOperationMessage();
			if (ObjectStart)
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// Toggling reverse swaps the anchor wire, so the pending edits are discarded and rebuilt
		/// with the new order.
		/// </summary>
		public void OnReverseChanged(object sender, EventArgs e)
		{
			CancelUpdateEntities();
			RouteConnectInfo info = sender as RouteConnectInfo;
			if (info == null || !ConnectEntity(info, false))
			{
				CancelUpdateEntities();
			}
		}
	}
}
