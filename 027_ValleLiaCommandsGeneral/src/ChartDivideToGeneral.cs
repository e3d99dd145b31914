/*
 * Converts charts into ordinary drawing entities, either those selected before the command starts
 * or ones the user then picks, and only Chart entities can be picked. On each selection change, a
 * chart that allows conversion is first turned into a replacement chart, and the entity lists
 * returned with it are grouped. The primitives of the resulting chart are then rebuilt as entities
 * that share one new group ID and take their placement and pen settings from it. Both chart
 * objects are then deleted. Updates are flushed once, the selection is cleared, and a command
 * started on a preselection ends there.
 */
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Commands;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Primitives;
using ValleLia.Databases;
using PaintArea = ValleLia.Entities.General.PaintArea;
using Text = ValleLia.Entities.General.Text;

namespace ValleLia.Commands.General
{
	public class ChartDivideToGeneral : Command
	{
		private SelectEntity selectEntity;

		public ChartDivideToGeneral()
		{
		}

		/// <summary>
		/// Enabled when nothing is selected, since the user will then pick, or when at least one
		/// selected item is a Chart.
		/// </summary>
		public static void OnCommandStatus(SelectEntity selectEntity, CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = false;
			if (selectEntity.Count > 0)
			{
				for (int i = 0; i < selectEntity.Count; ++i)
				{
					if (selectEntity[i].Entity is Chart)
					{
						status.Enabled = true;
						break;
					}
				}
			}
			else
			{
				status.Enabled = true;
			}
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			// Records whether entities were preselected, which decides whether the command ends
			// after converting and whether OnEnd keeps the selection.
			ObjectStart = (selectEntity.Count > 0) ? true : false;
			this.selectEntity = selectEntity;
			return true;
		}
		public override void OnStart()
		{
			// With entities selected but no preselected start there is nothing to prompt for, so
			// the command ends at once.
			if (ObjectStart || selectEntity.Count == 0)
			{
				OperationMessage = "汎用図形に変換する表を指定します。";
				SelectItem = selectEntity;
			}
			else
				CommandEnd();
		}
		public override void OnEnd()
		{
			if (!ObjectStart)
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
			// Undoes the last flushed conversion if there is one; otherwise ends and reselects.
			if (FlushCount > 0)
			{
				Undo();
			}
			else
			{
				ReSelectOnEnd = true;
				CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}
		public override bool OnSelectingEntity(DbEntity entity)
		{
			return (entity as Chart != null);
		}

		public override void OnSelectChangedEntity()
		{
			var count = selectEntity.Count;
			if (count > 0)
			{
				Chart chart0;
				for (int i = 0; i < selectEntity.Count; ++i)
				{
					if (selectEntity[i].Entity is Chart chart)
					{
						if (chart.CanToChart)
						{
							var entities = new List<DbEntities>();

							// The returned chart takes the place of the selected one from here on,
							// and its primitives are the ones rebuilt.
							chart0 = chart.ConvertToChartEntity(entities);
							foreach (var item in entities)
							{
								if (item != null)
									Grouping(item);
							}
						}
						else
							chart0 = chart;

						Primitives.Primitives prims;
						// Model-space charts draw their primitives for the item's viewport, others
						// for its layout.
						if (chart0.IsModel)
							prims = chart0.GetPrimitives(selectEntity[i].Viewport);
						else
							prims = chart0.GetPrimitives(selectEntity[i].Layout);
						if (prims != null)
						{
							var groupID = GetNewGroupID();
							CreateEntitiesByPrimitive(groupID, chart0, prims);
							chart.Delete(); chart0.Delete();
						}
					}
				}
				// A single flush covers every converted chart, and FlushCount lets OnBack undo it.
				FlushUpdateEntities();
				selectEntity.Clear();
				if (ObjectStart)
					CommandEnd();
			}
		}
		private void CreateEntitiesByPrimitive(uint groupID, Chart chart, Primitives.Primitives prims)
		{
			foreach (var key in prims.Keys)
			{
				var prim = prims[key];
				var entities = CreateEntitiesPrimitiveBase(prim, key);

				foreach (var entity in entities.Values)
				{
					if (entity is CommonEntity commonEntity)
					{
						commonEntity.LayerID = chart.LayerID;
						commonEntity.LayoutID = chart.LayoutID;
						commonEntity.ViewportName = chart.ViewportName;
						commonEntity.GroupID = groupID;

						if (commonEntity is Text text)
						{
							// Text is left out of the group.
							commonEntity.GroupID = 0;
							// Lateral text is always anchored RightTop. Other right-side anchors
							// move to the left with top and bottom swapped, so RightBottom becomes
							// LeftTop.
							if (text.Lateral)
								text.Placement = Alignment.RightTop;
							else
							{
								if (text.Placement == Alignment.RightTop)
									text.Placement = Alignment.LeftBottom;
								else if (text.Placement == Alignment.RightBottom)
									text.Placement = Alignment.LeftTop;
							}
						}

						// Zero counts as unset and is filled from the chart, while for HatchWidth
						// the unset value is 1.
						if (commonEntity.PenColor == 0)
							commonEntity.PenColor = chart.PenColor;
						if (commonEntity.PenWidth == 0)
							commonEntity.PenWidth = chart.PenWidth;
						if (commonEntity.PenPattern == 0)
							commonEntity.PenPattern = chart.PenPattern;
						if (commonEntity.HatchStyle == 0)
							commonEntity.HatchStyle = chart.HatchStyle;
						if (commonEntity.HatchPitch == 0f)
							commonEntity.HatchPitch = chart.HatchPitch;
						if (commonEntity.HatchWidth == 1)
							commonEntity.HatchWidth = chart.HatchWidth;
						if (commonEntity.CGColor == 0)
							commonEntity.CGColor = chart.CGColor;
						// A plain PaintArea whose paint is not Check and that has no hatch style
						// even after the fallback is deleted.
						if (commonEntity.GetType() == typeof(PaintArea) && commonEntity.Paint != PaintFlags.Check && commonEntity.HatchStyle == 0)
							commonEntity.Delete();
					}
				}
			}
		}
	}
}
