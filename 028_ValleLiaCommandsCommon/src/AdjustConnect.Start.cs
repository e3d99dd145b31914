using System;
using System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities.General;
using ValleLia.Math;
using Line = ValleLia.Entities.General.Line;

namespace ValleLia.Commands.Common
{
	public partial class AdjustConnect
	{
		/// <summary>
		/// A new selection replaces the pending one: the earlier adjustment is cancelled, the
		/// selected entities that the command accepts are grouped by entity name and adjusted.
		/// </summary>
		public override void OnSelectChangedEntity()
		{
			base.CancelUpdateEntities();
			this.panel.listViewBeforeClearItem();
			this.panel.listViewAfterClearItem();
			this.types.Clear();
			this.deleteEntitys.Clear();
			if (this.selectItemEntity.Count == 0)
			{
				return;
			}
			foreach (DbEntity entity in this.selectItemEntity.GetEntities().Values)
			{
				if (!this.IsSelectingEntity(entity))
				{
					continue;
				}
				if (!this.types.ContainsKey(entity.EntityName))
				{
					this.types.Add(entity.EntityName, new List<DbEntity>());
				}
				this.types[entity.EntityName].Add(entity);
			}
			this.StartAdjust();
		}

		/// <summary>
		/// True when an end of one line lies within the joining distance of an end of the other.
		/// </summary>
		private bool IsTouching(Line line0, Line line1)
		{
			return line0.StartPoint.IsNear(line1.StartPoint, this.seidoLineEpsilon) || line0.StartPoint.IsNear(line1.EndPoint, this.seidoLineEpsilon)
				|| line0.EndPoint.IsNear(line1.StartPoint, this.seidoLineEpsilon) || line0.EndPoint.IsNear(line1.EndPoint, this.seidoLineEpsilon);
		}

		/// <summary>
		/// Adjusts the grouped entities with the quality panel's settings: lines that touch are
		/// joined, every other shape becomes a polyline (its source is deleted on OK), touching
		/// polylines are joined into one, and their short or straight inner vertices are removed.
		/// The panel lists the counts by kind before and after; nothing is committed until OK.
		/// </summary>
		private void StartAdjust()
		{
			this.seidoLineLength = this.panelQuality.LineLength;
			this.seidoLineAngle = this.panelQuality.LineAngle;
			this.seidoLineEpsilon = this.panelQuality.LineEpsilon;
			this.seidoArcDivide = new DivideSetting();
			this.seidoArcDivide.Maximum = this.panelQuality.ArcMaximum;
			this.seidoArcDivide.Minimum = this.panelQuality.ArcMinimum;
			this.seidoArcDivide.AnglePitchMaximum = this.panelQuality.ArcAngle;
			this.seidoArcDivide.Epsilon = this.panelQuality.ArcEpsilon;

			foreach (KeyValuePair<string, List<DbEntity>> type in this.types)
			{
				this.panel.listViewBeforeAddItem(type.Key, type.Value.Count);
			}

			// Lines first: a line folded onto another, or too short, is merged into it and the
			// collapsed one is deleted.
			List<DbEntity> lines = new List<DbEntity>();
			if (this.types.ContainsKey("線"))
			{
				lines.AddRange(this.types["線"]);
			}
			for (int i = 0; i < lines.Count; i++)
			{
				if (this.deleteEntitys.Contains(lines[i]))
				{
					continue;
				}
				for (int j = i + 1; j < lines.Count; j++)
				{
					if (this.deleteEntitys.Contains(lines[j]) || !this.IsTouching((Line)lines[i], (Line)lines[j]))
					{
						continue;
					}
					lines[i].Backup();
					lines[j].Backup();
					if (this.AdjustConnectLine(lines[i], lines[j]))
					{
						this.deleteEntitys.Add(lines[j]);
					}
				}
			}

			List<Polyline> polylines = new List<Polyline>();
			foreach (KeyValuePair<string, List<DbEntity>> type in this.types)
			{
				foreach (DbEntity entity in type.Value)
				{
					if (this.deleteEntitys.Contains(entity))
					{
						continue;
					}
					if (entity is Polyline)
					{
						polylines.Add((Polyline)entity);
					}
					else
					{
						polylines.Add(this.EntityToPolyline(entity));
					}
				}
			}

			// Polylines that touch are joined until no pair touches; the emptied one is deleted.
			bool joined = true;
			while (joined)
			{
				joined = false;
				for (int i = 0; i < polylines.Count && !joined; i++)
				{
					for (int j = i + 1; j < polylines.Count; j++)
					{
						if (this.AdjustConnectPolyline(polylines[i], polylines[j]))
						{
							this.deleteEntitys.Add(polylines[j]);
							polylines.RemoveAt(j);
							joined = true;
							break;
						}
					}
				}
			}

			Dictionary<uint, int> layerIDToPenColor = this.panel.IsLayerPenColor ? new Dictionary<uint, int>() : null;
			foreach (Polyline polyline in polylines)
			{
				this.AdjustConnectPolyline(polyline);
				this.AdjustConnectPolyline_Detail(polyline);
				if (layerIDToPenColor != null)
				{
					polyline.Backup();
					this.SetPenColor(layerIDToPenColor, polyline);
				}
			}

			Dictionary<string, int> after = new Dictionary<string, int>();
			foreach (KeyValuePair<string, List<DbEntity>> type in this.types)
			{
				foreach (DbEntity entity in type.Value)
				{
					if (!this.deleteEntitys.Contains(entity))
					{
						after[entity.EntityName] = (after.ContainsKey(entity.EntityName) ? after[entity.EntityName] : 0) + 1;
					}
				}
			}
			foreach (Polyline polyline in polylines)
			{
				if (!this.types.ContainsKey(polyline.EntityName) || !this.types[polyline.EntityName].Contains(polyline))
				{
					after[polyline.EntityName] = (after.ContainsKey(polyline.EntityName) ? after[polyline.EntityName] : 0) + 1;
				}
			}
			foreach (KeyValuePair<string, int> item in after)
			{
				this.panel.listViewAfterAddItem(item.Key, item.Value);
			}
			base.SetRedrawRubber();
		}
	}
}
