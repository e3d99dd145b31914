/*
 * Restyles selected drawing entities in place for single-line parts drawing. OnInitialize needs a
 * fourth command token and adds the style panel. OnStart hands the shared selection to the
 * command. OnEnter then runs Set, which backs up each selected entity and sets its pen color and
 * width from the panel's Type index. Set then flushes the updates and clears the selection. If
 * nothing is selected, the command ends instead.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Drawing = System.Drawing;

using ValleLia;
using ValleLia.Drawing;
using ValleLia.Entities;
using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Commands.Fabricate;
using ValleLia.Entities.General;



namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 部材作図（片線図）コマンド
	/// </summary>
	public class PartsSingleLine : Command {
		private DbEntities entities;
		private string command;

		private PartsSingleLinePanel panel;
		private SelectEntity selectEntity;

		public PartsSingleLine() : base() {
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
			//変換編集
			command = null;
			// The command starts only when cmd carries a fourth token; with three or fewer tokens,
			// command stays null and OnInitialize returns false.
			if (cmd.Length > 3)
			{
				command = cmd[3];
			}

			//パネル
			panel = new PartsSingleLinePanel();
			AddPanel(panel, 10);

			this.selectEntity = selectEntity;
			bool ret = (command != null);
			return ret;
		}

		public override void OnStart() {
			SelectItem = selectEntity;
			OperationMessage = "要素を選択します";
		}

		public override void OnEnd() {
		}

		public override void OnEnter() {
			// Set returns false only when nothing is selected, so an empty selection ends the
			// command instead of waiting.
			if (!Set()) {
				CommandEnd();
			}
		}

		private bool Set()
		{
			//要素の選択
			DbEntities entities = selectEntity.GetEntities();
			if (entities != null && entities.Count != 0)
			{
				foreach (DbEntity dbentity in entities.Values)
				{
					// Backup runs before any change, for every selected entity, including those
					// that the chosen Type leaves untouched.
					dbentity.Backup();

					if (panel.Type == 0)
					{
						// Matching compares exact runtime types, so subclasses of Circle, Arc,
						// Line or EllipseArc are not restyled here, and other entity kinds are
						// skipped.
						if (dbentity.GetType() == typeof(ValleLia.Entities.General.Circle))
						{
							ValleLia.Entities.General.Circle curve = dbentity as ValleLia.Entities.General.Circle;
							curve.PenColor = 3;
							curve.PenWidth = 2;
						}
						else if (dbentity.GetType() == typeof(ValleLia.Entities.General.Arc))
						{
							ValleLia.Entities.General.Arc curve = dbentity as ValleLia.Entities.General.Arc;
							curve.PenColor = 3;
							curve.PenWidth = 0;
						}
					}
					else if (1 <= panel.Type && panel.Type<= 4)
					{
						if (dbentity.GetType() == typeof(ValleLia.Entities.General.Line))
						{
							ValleLia.Entities.General.Line line = dbentity as ValleLia.Entities.General.Line;
							line.PenColor = 1;
							if (panel.Type == 1)
							{
								line.PenWidth = (short)(11 * 2);
							}
							else if (panel.Type == 2)
							{
								line.PenWidth = (short)(14 * 2 - 1);
							}
							else if (panel.Type == 3)
							{
								line.PenWidth = (short)(15 * 2 - 1);
							}
							else if (panel.Type == 4)
							{
								line.PenWidth = (short)(15 * 2);
							}
						}
						else if (dbentity.GetType() == typeof(ValleLia.Entities.General.Arc))
						{
							ValleLia.Entities.General.Arc curve = dbentity as ValleLia.Entities.General.Arc;
							curve.PenColor = 1;
							curve.PenWidth = 2;
						}
						else if (dbentity.GetType() == typeof(ValleLia.Entities.General.EllipseArc))
						{
							ValleLia.Entities.General.EllipseArc curve = dbentity as ValleLia.Entities.General.EllipseArc;
							curve.PenColor = 1;
							curve.PenWidth = 2;
						}
					}
					else if (5 <= panel.Type && panel.Type <= 8)
					{
						if (dbentity.GetType() == typeof(ValleLia.Entities.General.Line))
						{
							ValleLia.Entities.General.Line line = dbentity as ValleLia.Entities.General.Line;
							line.PenColor = 4;
							if (panel.Type == 5)
							{
								line.PenWidth = (short)(11 * 2);
							}
							else if (panel.Type == 6)
							{
								line.PenWidth = (short)(14 * 2 - 1);
							}
							else if (panel.Type == 7)
							{
								line.PenWidth = (short)(15 * 2 - 1);
							}
							else if (panel.Type == 8)
							{
								line.PenWidth = (short)(15 * 2);
							}
						}
						else if (dbentity.GetType() == typeof(ValleLia.Entities.General.Arc))
						{
							ValleLia.Entities.General.Arc curve = dbentity as ValleLia.Entities.General.Arc;
							curve.PenColor = 4;
							curve.PenWidth = 2;
						}
						else if (dbentity.GetType() == typeof(ValleLia.Entities.General.EllipseArc))
						{
							ValleLia.Entities.General.EllipseArc curve = dbentity as ValleLia.Entities.General.EllipseArc;
							curve.PenColor = 4;
							curve.PenWidth = 2;
						}
					}
					else if (9 <= panel.Type && panel.Type <= 12)
					{
						if (dbentity.GetType() == typeof(ValleLia.Entities.General.Line))
						{
							ValleLia.Entities.General.Line line = dbentity as ValleLia.Entities.General.Line;
							line.PenColor = 30;
							if (panel.Type == 9)
							{
								line.PenWidth = (short)(11 * 2);
							}
							else if (panel.Type == 10)
							{
								line.PenWidth = (short)(14 * 2 - 1);
							}
							else if (panel.Type == 11)
							{
								line.PenWidth = (short)(15 * 2 - 1);
							}
							else if (panel.Type == 12)
							{
								line.PenWidth = (short)(15 * 2);
							}
						}
					}
					else if (panel.Type == 13)
					{
						// Types 13 and 14 change only the pen color, on any entity that derives
						// from Entity, and leave widths as they were.
						ValleLia.Entities.Entity entity = dbentity as ValleLia.Entities.Entity;
						if (entity != null)
						{
							entity.PenColor = 6;
						}
					}
					else if (panel.Type == 14)
					{
						ValleLia.Entities.Entity entity = dbentity as ValleLia.Entities.Entity;
						if (entity != null)
						{
							entity.PenColor = 5;
						}
					}
				}
				// This runs for any non-empty selection, even when Type is above 14 and nothing
				// was changed; the selection is cleared only after the changes are flushed.
				FlushUpdateEntities();
				selectEntity.Clear();
				return true;
			}

			return false;
		}
	}
}
