/*
 * Two interactive commands that rotate the selected entities by an angle picked on a plane or
 * typed into a ModifyAnglePanel. OnInitialize reads the tracker arguments and creates the
 * SelectAngleOnPlane picker and the panel, and OnStart then sets up the plane and activates the
 * picker. While the user picks, every move discards the uncommitted edits and applies the new
 * angle again as a preview. Picking a point, or pressing Enter after switching to typed input,
 * keeps the edits and ends the command. ModifyAngle passes a named angle to each IModifyAngle
 * entity, while ModifyAngleOfPolygon takes its plane origin and direction from one polygon edge.
 */
namespace ValleLia.Commands.Common {
	using static Application;
	using Databases;
	using Entities;
	using Entities.Facility;
	using Math;
	using Tools;
	using System;
	using System.Collections.Generic;
	using System.Windows.Forms;
#region 角度を変更
	public class ModifyAngle : Command {
		private SelectEntity selectEntity;
		private DbEntities entities;
		private SelectAngleOnPlane selectAngleOnPlane;
		private string name;
		private Point basePoint;
		private Point normal;
		private Point vector;
		private double startAngle;
		private ModifyAnglePanel modifyAnglePanel;
		/// <summary>
		/// Becomes true once the panel switches to typed input, and only then does Enter commit.
		/// </summary>
		private bool inputMode;
		/// <summary>
		/// True only while OnInitialize builds the panel and subscribes to it, so AngleChanged
		/// ignores angle events raised during setup.
		/// </summary>
		private bool initialize;

		public ModifyAngle() {
			EnabledUpdateAutoEnvelope = true;
			EnabledUpdateAutoEnvelopeInEdit = true;
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
			// マーカー形状以外を除外
			{
				UInt32Collection removes = new UInt32Collection();
				foreach (SelectedEntity item in selectEntity.Items) {
					IMarker marker = item.Entity as IMarker;
					if (marker == null || !marker.IsMarkerShape) {
						removes.Add(item.Entity.ID);
					}
				}
				selectEntity.Remove(removes);
			}
			this.selectEntity = selectEntity;

			// Taken after the filtering above, so only marker shapes remain; if none are left the
			// command refuses to start.
			DbEntities entities = selectEntity.GetEntities();
			this.entities = entities;
			if (entities.Count <= 0) {
				GC.KeepAlive(this);
				return false;
			}

			// Expected layout: index 1 is the literal "TrackerInfo", 2 the name given to each
			// entity, 3 to 5 the base point, plane normal and reference direction, and 6 the start
			// angle; fewer than seven entries rejects the command.
			if (args.Length < 7) {
				return false;
			} else if (args[1] != "TrackerInfo") {
				GC.KeepAlive(this);
				return false;
			}
			initialize = true;
			name = args[2];

			basePoint = Point.Parse(args[3]);
			normal = Point.Parse(args[4]);
			vector = Point.Parse(args[5]);
			startAngle = StringConvert.ToDouble(args[6]);

			selectAngleOnPlane = new SelectAngleOnPlane();

			modifyAnglePanel = new ModifyAnglePanel();
			base.AddPanel(modifyAnglePanel, 20);
			modifyAnglePanel.InputModeChanged += new EventHandler(InputModeChanged);
			modifyAnglePanel.AngleChanged += new EventHandler(AngleChanged);
			initialize = false;
			return true;
		}

		public override void OnStart() {
			OperationMessage = "変更先の位置を指定します";

			double angle = startAngle;
			// The picker starts at the tracker's current angle and is not clamped to any range.
			selectAngleOnPlane.SetPlane(DrawingMode, basePoint, normal, vector, angle, SelectAngleOnPlane.AngleRangeMode.Unlimited);
			SelectItem = selectAngleOnPlane;
		}
       
        public override void OnEnd() {
        }

		public override void OnEnter() {
			if (inputMode) {
				FlushUpdateEntities();
				CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status) {
			status.Enabled = inputMode;
			GC.KeepAlive(this);
		}

		public override void OnBack() {
			ReSelectOnEnd = true;
			CommandEnd();
		}

		public override void OnBackStatus(CommandStatus status) {
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnShownContextForm(ContextForm contextForm) {
			ModifyAnglePanel panel = new ModifyAnglePanel();
			panel.InitContext(modifyAnglePanel);
			contextForm.Panel = panel;
			GC.KeepAlive(this);
		}

		public override void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem) {
			// Discarding the previous preview first means each move applies its angle to the
			// entities' committed state, not on top of the last preview.
			CancelUpdateEntities();
			Modify(entities, tempItem);
			SetRedrawRubber();
		}

		public override void OnLeaveAngleOnPlane() {
			CancelUpdateEntities();
			SetRedrawRubber();
		}

		public override void OnSelectAngleOnPlane(SelectedAngleOnPlane item) {
			FlushUpdateEntities();
			CommandEnd();
		}

		/// <summary>
		/// Keeps reselection limited to marker shapes, matching the filter in OnInitialize.
		/// </summary>
		public override bool OnSelectingEntity(DbEntity entity) {
			IMarker marker = entity as IMarker;
			if (marker != null && marker.IsMarkerShape) {
				return base.OnSelectingEntity(entity);
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Removing the picker stops mouse moves from overwriting a typed angle, and any pending
		/// preview is dropped.
		/// </summary>
		private void InputModeChanged(object sender, EventArgs e) {
			CancelUpdateEntities();
			inputMode = true;
			SelectItem = null;
		}

		private void AngleChanged(object sender, EventArgs e) {
			if (!initialize) {
				CancelUpdateEntities();

				// Only Angle is set because Modify reads nothing else from the item.
				SelectedAngleOnPlane selectedItem = new SelectedAngleOnPlane();
				selectedItem.Angle = modifyAnglePanel.Angle;
				Modify(entities, selectedItem);
				SetRedrawRubber();
			}
		}

		/// <summary>
		/// Two passes: every IModifyAngle entity gets the angle first, and only then do ElWire and
		/// ElectricWire entities refresh their hidden-line marks, after all rotations in the set
		/// are applied.
		/// </summary>
		private void Modify(DbEntities entities, SelectedAngleOnPlane selectedItem) {
			ModifyAngleArg arg = new ModifyAngleArg();
			arg.Name = name;
			arg.Angle = selectedItem.Angle;
			foreach (DbEntity entity in entities.Values) {
				IModifyAngle target = entity as IModifyAngle;
				if (target != null) {
					target.ModifyAngle(arg);
				}
			}

			foreach (DbEntity entity in entities.Values) {
				ElWire wire = entity as ElWire;
				if (wire != null) {
					wire.UpdateHiddenLineMarks();
				}
				ElectricWire wire2 = entity as ElectricWire;
				if (wire2 != null) {
					wire2.UpdateHiddenLineMarks();
				}
			}
			GC.KeepAlive(this);
		}
	}
#endregion
#region 頂点を中心に角度を移動
	public class ModifyAngleOfPolygon : Command {
		private SelectEntity selectEntity;
		private DbEntities entities;
		private SelectAngleOnPlane selectAngleOnPlane;
		private int lineIndex;
		private bool isAfter;
		private Point normal;
		private Point vector;
		private Point basePoint;
		private ModifyAnglePanel modifyAnglePanel;
		private bool inputMode;

        public ModifyAngleOfPolygon() {
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
			this.selectEntity = selectEntity;

			DbEntities entities = selectEntity.GetEntities();
			this.entities = entities;
			if (entities.Count <= 0) {
				GC.KeepAlive(this);
				return false;
			}

			// Expected layout: index 1 is "TrackerInfo", 2 the edge index, 3 the isAfter flag and
			// 4 the plane normal; fewer than five entries rejects the command.
			if (args.Length < 5) {
				return false;
			} else if (args[1] != "TrackerInfo") {
				GC.KeepAlive(this);
				return false;
			}
			lineIndex = StringConvert.ToInt32(args[2]);
			isAfter = StringConvert.ToBoolean(args[3]);
			normal = Point.Parse(args[4]);

			selectAngleOnPlane = new SelectAngleOnPlane();

			modifyAnglePanel = new ModifyAnglePanel();
			base.AddPanel(modifyAnglePanel, 20);
			modifyAnglePanel.InputModeChanged += new EventHandler(InputModeChanged);
			modifyAnglePanel.AngleChanged += new EventHandler(AngleChanged);
			GC.KeepAlive(this);
			return true;
		}

		public override void OnStart() {
			OperationMessage = "変更先の位置を指定します";

			// For each polygon, work out the edge's base vertex and the vertex it points toward.
			// With isAfter the base is lineIndex and the direction points to the next vertex.
			// Otherwise the base is lineIndex+1 and the direction points back to lineIndex. Closed
			// polygons wrap to 0. Example: a closed 4-point polygon with lineIndex 3 gives base 3
			// and target 0 with isAfter, and base 0 and target 3 without it.
			foreach (DbEntity entity in entities.Values) {
				IPolygon polygon = entity as IPolygon;
				if (polygon == null) {
					continue;
				}
				int startIndex1;
				int finishIndex1;
				if (isAfter) {
					int index = lineIndex;
					startIndex1 = index;
					finishIndex1 = index + 1;
					if (polygon.IsClosed() && finishIndex1 >= polygon.GetPointCount()) {
						finishIndex1 = 0;
					}
				} else {
					int index = lineIndex;
					startIndex1 = index + 1;
					finishIndex1 = index;
					if (polygon.IsClosed()) {
						startIndex1 = startIndex1 < polygon.GetPointCount() ? startIndex1 : 0;
					}
				}

				string val0 = null;
				string val1 = null;
				if (polygon != null) {
					// Vertices are read as parameters named base name plus "(index)". If either
					// lookup fails, basePoint and vector keep their earlier values. Each polygon
					// that succeeds overwrites them, so the last one in the collection sets the
					// plane.
					string startName1 = polygon.GetPointBaseName() + "(" + startIndex1 + ")";
					string finishName1 = polygon.GetPointBaseName() + "(" + finishIndex1 + ")";
					if (entity.GetParameter(startName1, ref val0) && entity.GetParameter(finishName1, ref val1)) {
						basePoint = Point.Parse(val0);
						Point vec = Point.Parse(val1) - basePoint;
						vector = vec.UnitVector();
					}
				}
			}

			// The angle here is measured from the edge direction, so the picker starts at 0.
			selectAngleOnPlane.SetPlane(DrawingMode, basePoint, normal, vector, 0, SelectAngleOnPlane.AngleRangeMode.Unlimited);
			SelectItem = selectAngleOnPlane;
		}

        public override void OnEnd() {
        }

		public override void OnEnter() {
			if (inputMode) {
				FlushUpdateEntities();
				CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status) {
			status.Enabled = inputMode;
			GC.KeepAlive(this);
		}

		public override void OnBack() {
			ReSelectOnEnd = true;
			CommandEnd();
		}

		public override void OnBackStatus(CommandStatus status) {
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnShownContextForm(ContextForm contextForm) {
			ModifyAnglePanel panel = new ModifyAnglePanel();
			panel.InitContext(modifyAnglePanel);
			contextForm.Panel = panel;
			GC.KeepAlive(this);
		}

		public override void OnMoveAngleOnPlane(SelectedAngleOnPlane tempItem) {
			CancelUpdateEntities();
			Modify(entities, tempItem);
		}

		public override void OnLeaveAngleOnPlane() {
			CancelUpdateEntities();
		}

		public override void OnSelectAngleOnPlane(SelectedAngleOnPlane item) {
			FlushUpdateEntities();
			CommandEnd();
		}

		private void InputModeChanged(object sender, EventArgs e) {
			CancelUpdateEntities();
			inputMode = true;
			SelectItem = null;
		}

		private void AngleChanged(object sender, EventArgs e) {
			CancelUpdateEntities();

			SelectedAngleOnPlane selectedItem = new SelectedAngleOnPlane();
			selectedItem.Angle = modifyAnglePanel.Angle;
			Modify(entities, selectedItem);
			SetRedrawRubber();
		}

		private void Modify(DbEntities entities, SelectedAngleOnPlane selectedItem) {
			ModifyAngleArg arg = new ModifyAngleArg();
			arg.Angle = selectedItem.Angle;
			foreach (DbEntity entity in entities.Values) {
			}
			GC.KeepAlive(this);
		}

	}
#endregion
}
