/*
 * Implements a command that breaks selected hatches into plain entities. OnInitialize accepts it
 * only when the selection is not empty and the fourth command word is "DivideHatch". OnStart hands
 * over the selection, and OnEnter converts each Hatch in it and then ends the command. Each hatch
 * is replaced by line and point entities for its pattern, plus entities built from its border
 * lines, all placed in one group.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Primitives;
using System.Collections.Generic;
using Hatch = ValleLia.Entities.General.Hatch;

namespace ValleLia.Commands.General
{
	public class HatchConvert : Command
	{
		SelectEntity selectEntity;

		enum Action { DivideHatch }
		Action action;

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.ObjectStart = (selectEntity.Count >= 1) ? true : false;
			if (!this.ObjectStart)
				return false;

			// The array needs at least four entries so that cmd[3] exists; a shorter array rejects
			// the command.
			if (cmd.Length <= 3)
				return false;

			if (cmd [3] == "DivideHatch") {
				this.action = Action.DivideHatch;
				this.selectEntity = selectEntity;
				return true;
			}
			return false;
		}
		public override void OnStart()
		{
			this.SelectItem = this.selectEntity;
		}
		public override void OnEnter()
		{
			DbEntities entities = this.selectEntity.GetEntities();
			switch (this.action)
			{
			case Action.DivideHatch:
				this.DivideHatch(entities);
				break;
			}
			base.CommandEnd();
		}
		void DivideHatch(DbEntities entities)
		{
			foreach (DbEntity entityTmp in entities) {
				Hatch hatch = entityTmp as Hatch;
				// Selected entities that are not a Hatch are left untouched.
				if (hatch == null)
					continue;

				List<Math.Line> lines = new List<Math.Line>();
				List<Math.Point> points = new List<Math.Point>();
				hatch.GetHatchLinesAndPoints(lines, points);

				uint groupID = hatch.GroupID;
				// A group ID of 0 is treated as no group, so a new ID is taken to keep all the
				// pieces of this hatch together.
				if (groupID == 0)
					groupID = base.GetNewGroupID();
				foreach (Math.Line l in lines) {
					Entities.General.Line line = base.CreateEntity(typeof(Entities.General.Line)) as Entities.General.Line;
					line.CopyCommonMember(hatch);
					line.GroupID = groupID;
					line.StartPoint = l.S;
					line.EndPoint = l.E;
				}
				foreach (Math.Point p in points) {
					Entities.General.Point point = base.CreateEntity(typeof(Entities.General.Point)) as Entities.General.Point;
					point.CopyCommonMember(hatch);
					point.Type = PointMark.Type.Point;
					point.GroupID = groupID;
					point.Location = p;
				}
				foreach (Primitives.Line l in hatch.GetBorderLines(ShadingSettings.DivideSetting)) {
					foreach (DbEntity entity in base.CreateEntitiesPrimitiveBase(l)) {
						CommonEntity commonEntity = entity as CommonEntity;
						if (commonEntity != null) {
							// Pen color, width and pattern come from the border conversion; they
							// are saved and restored around the copy from the hatch so that the
							// copy cannot replace them.
							short penColorTmp = commonEntity.PenColor;
							short penWidthTmp = commonEntity.PenWidth;
							short penPatternTmp = commonEntity.PenPattern;
							commonEntity.CopyCommonMember(hatch);
							commonEntity.PenColor = penColorTmp;
							commonEntity.PenWidth = penWidthTmp;
							commonEntity.PenPattern = penPatternTmp;
							commonEntity.GroupID = groupID;
						} else
							entity.Delete();
					}
				}
				hatch.Delete();
			}
			// Updates are flushed once, after every hatch has been replaced.
			base.FlushUpdateEntities();
		}
	}
}
