/*
 * Shows the data of picked entities in dump panels and marks the shown entity with an axis rubber.
 * OnInitialize sets up a small ID panel (panel2) and creates the rubber items. It also opens a
 * first panel when args[1] carries an entity ID. Each change of the graphic selection opens a new
 * panel and then clears the selection, so every pick adds a panel instead of replacing one. The
 * command ends on Enter, when the selection becomes empty, or when the last panel is removed
 * through PanelClosed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

namespace ValleLia.Commands.Common
{
	public class DumpEntity : Command
	{
		private SelectEntity selectEntity;
		private DbEntities entities;
		/// <summary>
		/// Open dump panels; the command ends once PanelClosed empties this list.
		/// </summary>
		private List<DumpEntityPanel> panels;
		RubberOfPrimitive rubberitem;
		XYZAxis rubber_axis;

		RubberOfPrimitive rubberitem_point;
		ValleLia.Primitives.Point rubber_point;
		private DumpEntityPanel2 panel2;
		/// <summary>
		/// Layout of the entity last shown: reset to the current layout, then taken from the first
		/// selected item when local entities are selected.
		/// </summary>
		uint dispLayoutID;

		public DumpEntity() : base()
		{
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			this.selectEntity = selectEntity;
			selectEntity.EnabledSelectExternal = true;
			entities = selectEntity.GetEntities();
			panels = new List<DumpEntityPanel>();
			selectEntity.AppendMode = false;
			dispLayoutID = CurrentLayoutID;

			panel2 = new DumpEntityPanel2();
			panel2.FindClicked += FindClicked;
			panel2.DelClicked += DelClicked;
			AddPanel(panel2, 20);
			// args[1] is parsed as an entity ID; the new panel shows that entity and panel2 echoes
			// the same ID.
			if (args.Length > 1)
			{
				DumpEntityPanel panel = CreateNewPanel();
				SetPanelEntity(panel, ValleLia.Math.StringConvert.ToUInt32(args[1]), false);
				panel2.ID = ValleLia.Math.StringConvert.ToUInt32(args[1]);
			}
			// With cmd[3] set to "OnlyArgEntity" the passed-in selection is discarded, so only the
			// argument's entity is shown.
			if (cmd.Length > 3 && cmd[3] == "OnlyArgEntity")
			{
				selectEntity.Clear();
			}

			// Axis rubber, length 5, later placed by SetRubber along the shown entity's Vector,
			// Normal and BasePoint.
			rubberitem = new RubberOfPrimitive();
			rubber_axis = new XYZAxis();
			rubber_axis.Length = 5f;
			rubberitem.Add(rubber_axis);
			AddRubberItem(rubberitem);

			// Point mark rubber drawn as an X in the fixed system rubber color; OnEnd hides it
			// together with the axis.
			rubberitem_point = new RubberOfPrimitive();
			Color c = ValleLia.Application.SystemColors.Rubber;
			rubberitem_point.SetFixColor(c);
			rubber_point = new ValleLia.Primitives.Point();
			rubber_point.PenColor = 7;
			rubber_point.PenPattern = 1;
			rubber_point.PenWidth = 1;
			rubber_point.Type = Drawing.PointMark.Type.X;
			rubberitem_point.Add(rubber_point);
			AddRubberItem(rubberitem_point);

			return true;
		}

		public override void OnStart()
		{
			OperationMessage = "要素を指定してください";
			SelectItem = selectEntity;
			if (selectEntity.Count > 0 || selectEntity.ExternalCount > 0)
			{
				DumpEntityPanel panel = CreateNewPanel();
				SetPanelEntity(panel);
			}
		}

		public override void OnEnd()
		{
			rubberitem.Visible = false;
			rubberitem_point.Visible = false;
			selectEntity.Clear();
			if (panels.Count > 0)
			{
				// The loop always works on index 0 and stops only when the list is empty, so it
				// relies on each Close removing its panel from panels, as PanelClosed does.
				do
				{
					panels[0].UpdateParameters();
					panels[0].Close();
				} while (panels.Count > 0);
			}
			GC.KeepAlive(this);
		}

		public override bool OnSelectingEntity(DbEntity entity)
		{
			return true;
		}

		public override void OnSelectChangedEntity()
		{
			if (selectEntity.Count <= 0 && selectEntity.ExternalCount <= 0)
			{
				//グラフィック選択を解除した場合はコマンド終了
				CommandEnd();
				return;
			}
			else
			{
				// SetRubber runs before the selection is cleared because it reads the item at the
				// highest index of the selection.
				DumpEntityPanel panel = CreateNewPanel();
				if (selectEntity.Count > 0)
				{
					this.dispLayoutID = selectEntity.Items[0].Layout.ID;
				}
				panel.MarkSizeEnable(true);
				SetPanelEntity(panel);
				SetRubber();
				selectEntity.Clear();
			}
		}

		public override void OnEnter()
		{
			CommandEnd();
		}

		/// <summary>
		/// Drops a closed panel from the list; once no panel remains the command ends.
		/// </summary>
		public void PanelClosed(DumpEntityPanel panel)
		{
			if (panels.Contains(panel))
			{
				panels.Remove(panel);
			}
			if (panels.Count == 0)
			{
				CommandEnd();
			}
		}

		/// <summary>
		/// For each entity in the stored list, writes its name and ID, each non-null linkage item
		/// (index, name, ID, Parameter1), and the IDs from GetLinkedList to the message output.
		/// </summary>
		public void DumpLinkage()
		{
			foreach (ValleLia.Databases.DbEntity entity in entities.Values)
			{
				ValleLia.Application.Message.Normal("\n・" + entity.EntityName + "(" + entity.ID + ")");
				ValleLia.Application.Message.Normal("\nLinkageItems");
				for (int i = 0; i < entity.CountLinkageItem(); ++i)
				{
					ValleLia.Databases.LinkageItem item = entity.GetLinkageItem(i);
					if (item != null)
					{
						ValleLia.Application.Message.Normal("No\t\t= " + i);
						ValleLia.Application.Message.Normal("\tName\t\t= " + item.Name);
						ValleLia.Application.Message.Normal("\tID\t\t= " + item.ID);
						ValleLia.Application.Message.Normal("\tParameter1\t= " + item.Parameter1);
					}
				}
				List<uint> ids = entity.GetLinkedList();
				if (ids != null)
				{
					ValleLia.Application.Message.Normal("\nLinkedItems");
					foreach (uint id in ids)
					{
						ValleLia.Application.Message.Normal("\tID\t\t= " + id);
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Looks up an entity by external ID and entity ID; if found, it fills the panel and moves
		/// the axis rubber to it, otherwise a message box is shown.
		/// </summary>
		public void SetPanelEntity(DumpEntityPanel panel, uint extID, uint id, bool clearSelection)
		{
			if (clearSelection == true)
			{
				selectEntity.Clear();
			}
			ValleLia.Databases.DbEntity entity = FindEntity(extID, id);
			if (entity != null)
			{
				DumpEntityPanel diagPanel = panel;
				diagPanel.SetList(entity);
				SetRubber(entity);
			}
			else
			{
				Application.MessageBox.Show("指定IDの要素を見つけることができませんでした。申し訳ありません");
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Same as the overload above, for a local ID only; with clearSelection true the selection
		/// is emptied first.
		/// </summary>
		public void SetPanelEntity(DumpEntityPanel panel, uint id, bool clearSelection)
		{
			if (clearSelection == true)
			{
				selectEntity.Clear();
			}
			ValleLia.Databases.DbEntity entity = FindEntity(id);
			if (entity != null)
			{
				DumpEntityPanel diagPanel = panel;
				diagPanel.SetList(entity);
				SetRubber(entity);
			}
			else
			{
				Application.MessageBox.Show("指定IDの要素を見つけることができませんでした。申し訳ありません");
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// External groups take priority. With no local selection, one group shows its single
		/// entity or the whole group, and several groups are listed together. With a local
		/// selection as well, the local entities are stored under key 0 and listed with the groups.
		/// Without external groups, a single selected entity is shown alone with its ID copied to
		/// panel2, and several are listed together.
		/// </summary>
		public void SetPanelEntity(DumpEntityPanel panel)
		{
			dispLayoutID = CurrentLayoutID;
			this.entities = selectEntity.GetEntities();
			Dictionary<uint, DbEntities> entities = selectEntity.GetExternalEntities();
			if (entities != null && entities.Count > 0)
			{
				if (this.entities.Count == 0 && entities.Count == 1)
				{
					foreach (DbEntities ex in entities.Values)
					{
						if (ex.Count == 1)
						{
							// The group holds exactly one entity, so the first enumerated value is
							// that entity.
							IEnumerator e = ex.Values.GetEnumerator();
							e.MoveNext();
							DbEntity entity = (DbEntity)e.Current;
							panel.SetList(entity);
						}
						else
						{
							panel.SetList(ex);
						}
						break;
					}
				}
				else if (this.entities.Count == 0)
				{
					panel.SetList(entities);
				}
				else
				{
					entities[0] = this.entities;
					panel.SetList(entities);
				}
			}
			else if (selectEntity.Count > 0)
			{
				dispLayoutID = selectEntity.Items[0].Layout.ID;
				if (selectEntity.Count == 1)
				{
					DbEntity entity = selectEntity[0].Entity;
					panel.SetList(entity);
					panel2.ID = entity.ID;
				}
				else
				{
					panel.SetList(this.entities);
				}
			}
			GC.KeepAlive(this);
		}

		public void UpdateEntity()
		{
			FlushUpdateEntities();
			SetRedrawRubber();
		}

		public DumpEntityPanel CreateNewPanel()
		{
			DumpEntityPanel panel = new DumpEntityPanel(CachePartsSheets, this);
			panel.Show(Application.MainForm);
			panel.AcquireParameters();
			panels.Add(panel);
			GC.KeepAlive(this);
			return panel;
		}

		/// <summary>
		/// The local names are swapped: panel is the ID panel and panel2 is the new dump panel that
		/// shows the typed ID.
		/// </summary>
		public void FindClicked(object sender, EventArgs e)
		{
			DumpEntityPanel2 panel = this.panel2;
			DumpEntityPanel panel2 = CreateNewPanel();
			SetPanelEntity(panel2, panel.ID, true);
			GC.KeepAlive(this);
		}

		public void DelClicked(object sender, EventArgs e)
		{
			DumpEntityPanel2 panel = this.panel2;
			DbEntity entity = FindEntity(panel.ID);
			if (entity != null)
			{
				entity.Delete();
				FlushUpdateEntities();
			}
		}

		/// <summary>
		/// Reads Normal, Vector and BasePoint by reflection, using each only if it exists with type
		/// Point; missing ones stay Empty. Returns true only when BasePoint is found as a Point, so
		/// an entity with BasePoint but no Normal returns true with an empty normal.
		/// </summary>
		private bool GetVector(DbEntity entity, ref ValleLia.Math.Point basePoint, ref ValleLia.Math.Point normal, ref ValleLia.Math.Point vector)
		{
			if (entity == null)
			{
				return false;
			}
			normal = vector = ValleLia.Math.Point.Empty;
			System.Reflection.PropertyInfo property = entity.GetType().GetProperty("Normal");
			if (property != null)
			{
				object value = property.GetValue(entity, null);
				if (property.PropertyType == typeof(ValleLia.Math.Point))
				{
					normal = (ValleLia.Math.Point)value;
				}
			}
			property = entity.GetType().GetProperty("Vector");
			if (property != null)
			{
				object value = property.GetValue(entity, null);
				if (property.PropertyType == typeof(ValleLia.Math.Point))
				{
					vector = (ValleLia.Math.Point)value;
				}
			}
			property = entity.GetType().GetProperty("BasePoint");
			if (property != null)
			{
				object value = property.GetValue(entity, null);
				if (property.PropertyType == typeof(ValleLia.Math.Point))
				{
					basePoint = (ValleLia.Math.Point)value;
					GC.KeepAlive(this); return true;
				}
				else
				{
					GC.KeepAlive(this); return false;
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		private bool SetRubber(DbEntity ent)
		{
			ValleLia.Math.Point basePoint, normal, vector;
			basePoint = normal = vector = ValleLia.Math.Point.Empty;

			if (rubberitem != null &&
				GetVector(ent, ref basePoint, ref normal, ref vector))
			{
				rubberitem.LayoutID = 0;
				rubber_axis.XVector = vector;
				// Y is the cross product of normal and X, so normal (0,0,1) with vector (1,0,0)
				// gives Y (0,1,0).
				ValleLia.Math.Point y = ValleLia.Math.Point.Cross(normal, vector);
				rubber_axis.YVector = y;
				rubber_axis.ZVector = normal;
				rubber_axis.BasePoint = basePoint;
				rubberitem.Visible = true;
				return true;
			}
			return false;
		}

		private void SetRubber()
		{
			if (selectEntity.Count > 0)
			{
				int index = selectEntity.Count - 1;
				SetRubber(selectEntity[index].Entity);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Places a pick-box tracker at the point on the current layout and viewport; clicking it
		/// calls ClearTracker.
		/// </summary>
		private void AddTracker(ValleLia.Math.Point point)
		{
			TrackerHoop tracker = new TrackerHoop();
			tracker.ClientColorNo = SystemColorNo.AssistLine;
			tracker.Type = TrackerType.Pickbox;
			tracker.CursorName = "SelectPoint";
			tracker.Clicked += TrackerClicked;
			tracker.LayoutID = CurrentLayoutID;
			tracker.Viewport = CurrentViewport;
			tracker.Point = point;
			AddTracker(tracker);
			Invalidate();
		}

		private void TrackerClicked(Drawing.Tracker tracker, TrackerEventArgs e)
		{
			ClearTracker();
		}
	}
}
