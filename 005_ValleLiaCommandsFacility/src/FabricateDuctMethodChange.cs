/*
 * Runs an interactive command that changes the duct fabrication overrides of selected facility
 * entities for one mode at a time: method, seam, reinforcing rib, seal, horizontal or vertical
 * reinforcing, or opening offset. The command works in two stages, switched through SelectItem.
 * First the user picks entities in cmdSelectEntity, which is filtered to those the current mode
 * can change. Then the user clicks trackers in selectTracker, and each click writes or removes an
 * override on the entity and redraws the text labels. Enter commits the changes with
 * FlushUpdateEntities and Back discards them with CancelUpdateEntities. ObjectStart decides
 * whether the command ends after one commit or goes back to entity selection.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms.Controls;
using Point = ValleLia.Math.Point;


namespace ValleLia.Commands.Facility
{
	public class FabricateDuctMethodChange : Command
	{
		private FabricateDuctMethodChangePanel panel = null!;
		private SelectEntity cmdSelectEntity = null!;
		private SelectTracker selectTracker = null!;
		/// <summary>
		/// Stays false until the panel exists and is wired, so OnSelectChangedEntity does nothing
		/// while initialization is still running.
		/// </summary>
		private bool isInitializeEnd;


		public FabricateDuctMethodChange()
		{
		}

		/// <summary>
		/// Reports the command as present and enabled whatever the arguments or database.
		/// </summary>
		public static void OnCommandStatus(string[] cmd, string[] args, Database? database, SelectEntity? selectEntity,
			CommandStatus status)
		{
			status.Exists = true;
			status.Enabled = true;
		}

		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity? selectEntity)
		{
			isInitializeEnd = false;
			// ObjectStart is true when entities were already selected as the command started. In
			// that case the command ends after the first commit or Back instead of looping back to
			// selection.
			ObjectStart = (selectEntity!.Count > 0);
			cmdSelectEntity = selectEntity;
			selectTracker = new();

			panel = new();
			panel.MethodModeChanged += MethodMode_CheckedChanged;
			panel.MethodValueChanged += MethodValue_SelectedIndexChanged;
			AddPanel(panel);
			// Must run after AddPanel so the radio buttons can be enabled to match the preselected
			// entities before the first filtering pass.
			PanelModeChangeForObjectStart();

			isInitializeEnd = true;
			// Called directly once isInitializeEnd is set, so preselected entities are filtered
			// for the chosen mode and their labels are drawn straight away.
			OnSelectChangedEntity();
			return true;
		}

		public override void OnStart()
		{
			SelectItem = cmdSelectEntity;
			SetOperationMessage();
		}

		public override void OnEnd()
		{
		}

		public override void OnEnter()
		{
			if (SelectItem == cmdSelectEntity)
			{
				// Pressing Enter in the selection stage with nothing selected ends the command;
				// otherwise it moves to the handle stage.
				if (cmdSelectEntity.Count == 0)
					CommandEnd();
				else
				{
					SelectItem = selectTracker; //点を選択
					SetOperationMessage();
					CreateTrackers();
				}
			}
			else if (SelectItem == selectTracker)
			{
				// The history is recorded before UpdateParameters reads the values, and both
				// happen before FlushUpdateEntities commits the pending overrides.
				panel.SetOffsetHistories(); //ValueBoxの値の追加
				panel.UpdateParameters();	//入力された値の取得
				
				FlushUpdateEntities();		//値の更新

				ClearTracker();
				ClearRubberItem();

				if (ObjectStart)
					CommandEnd();
				else
				{
					cmdSelectEntity.Clear();
					SelectItem = cmdSelectEntity;
					SetOperationMessage();
				}
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override void OnBack()
		{
			// Pending overrides are discarded on every Back, before deciding whether to step back
			// a stage, end, or undo.
			CancelUpdateEntities(); //前の状態に戻す
			if (!ObjectStart && SelectItem == selectTracker)
			{
				ClearTracker();
				ClearRubberItem();

				cmdSelectEntity.Clear();
				SelectItem = cmdSelectEntity;
				SetOperationMessage();
			}
			else
			{
				// When nothing has been committed yet, Back ends the command; otherwise it undoes
				// the last commit.
				if (FlushCount == 0)
					CommandEnd();
				else
					Undo();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			GC.KeepAlive(this);
		}

		public override bool OnSelectingEntity(DbEntity entity)
		{
			bool selectable = IsSelectableEntity(entity);
			GC.KeepAlive(this);
			return selectable;
		}

		public override void OnSelectChangedEntity()
		{
			if (isInitializeEnd)
			{
				//Listにしないとループ上でコレクションの変更は出来ない
				var deleteIDs = new UInt32Collection();
				foreach (DbEntity e in cmdSelectEntity.GetEntities())
				{
					// An entity stays selected only if it supports the panel's current mode, so
					// changing the mode can shrink the selection.
					if (!IsChangeableEntity(e, panel.MethodMode))
						deleteIDs.Add(e.ID);
				}
				foreach (uint id in deleteIDs)
				{
					cmdSelectEntity.Remove(id);
				}
				SetOpeningOffsetComboBoxEnabled(panel);

				ShowRubber();
			}
		}

		public override void OnSelectTracker(SelectedTracker item)
		{
			for (int i = 0; i < item.Count; i++)
			{
				// Tracker names have the form "FabricateDuctMethodChange[id](port)". For example,
				// "FabricateDuctMethodChange[12](3)" yields entity 12 and port 3.
				var fEntity = FindEntity((uint)StringConvert.GetParameterBracketToInt(item[i].Name)) as FacilityEntity;
				uint nodeNo = (uint)StringConvert.GetParameterParenthesisToInt(item[i].Name);
				SetOverWriteMethod(fEntity!, nodeNo);
			}

			ShowRubber();
		}

		public override void OnShownContextForm(ContextForm contextForm)
		{
			// Builds a separate panel copy for the context form, initialised from the main panel.
			// Only its value event is wired, so changing the mode there does not rebuild the
			// trackers.
			ContextPanel panel = new();

			FabricateDuctMethodChangePanel occupyingPanel = new();
			occupyingPanel.MethodValueChanged += MethodValue_SelectedIndexChanged;

			occupyingPanel.InitContextPanel(this.panel);
			panel.AddControl(occupyingPanel);

			contextForm.Panel = panel;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Accepts only facility entities that allow at least one of the two fabricate property
		/// groups and are not cardboard ducts. Plain duct entities must also pass
		/// IsDisplayPrimitive.
		/// </summary>
		private static bool IsSelectableEntity(DbEntity entity)
		{
			var fEntity = entity as FacilityEntity;
			if (fEntity == null)
				return false;
			if (!fEntity.EnablePropertyDuctFabricate && !fEntity.EnablePropertyDuctFabricateOpening)
			{
				return false;
			}
			if (fEntity.IsCardboardDuct()) return false;
			string type = "Facility.Duct.Duct";
			if (fEntity.EntityType == type)
			{
				if (!fEntity.IsDisplayPrimitive())
					return false;
			}
			return true;
		}

		private static bool IsChangeableEntity(DbEntity entity, ValleLia.Tools.FabricateDuctMethodChange.Items mode)
		{
			if (!IsSelectableEntity(entity))
				return false;
			FacilityEntity fEntity = (FacilityEntity)entity;
			// Both reinforcing directions share one flag, opening offset has its own flag, and
			// every other mode uses the general fabricate flag.
			switch (mode)
			{
			case ValleLia.Tools.FabricateDuctMethodChange.Items.ReinforcingHorizontal:
			case ValleLia.Tools.FabricateDuctMethodChange.Items.ReinforcingVertical:
				return fEntity.EnablePropertyDuctFabricateReinforcingHV;
			case ValleLia.Tools.FabricateDuctMethodChange.Items.OpeningOffset :
				 return fEntity.EnablePropertyDuctFabricateOpening;
			default:
				return fEntity.EnablePropertyDuctFabricate;
			}
		}


		/// <summary>
		/// Old trackers are cleared first, so the rebuild after a mode change leaves no handles
		/// from the previous mode.
		/// </summary>
		private void CreateTrackers()
		{
			ClearTracker();//トラッカーのクリア

			var trackers = new Trackers();
			foreach (FacilityEntity fEntity in cmdSelectEntity.GetEntities())
			{
				AddTracker(trackers, fEntity);
			}
			AddTrackers(trackers);
		}

		private void AddTracker(Trackers trackers, FacilityEntity fEntity)
		{
			// Method mode gets one tracker per connection port; every other mode gets a single
			// tracker at the entity's base point, whose name has no port part.
			if (panel.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.Method)
			{
				AddTracker_Method(trackers, fEntity);
				return;
			}

			Tracker tracker = new Tracker();
			tracker.Type = TrackerType.OnWork;
			tracker.ClientColorNo = SystemColorNo.LightBlue;
			tracker.Name = "FabricateDuctMethodChange[" + fEntity.ID + "]";
			tracker.Clicked += TrackerClickedEvent;
			tracker.LayoutID = CurrentLayoutID;
			tracker.Viewport = CurrentViewport;
			var point = fEntity.BasePoint;
			tracker.Point = point;
			trackers.Add(tracker);
			GC.KeepAlive(this);
		}

		private void AddTracker_Method(Trackers trackers, FacilityEntity fEntity)
		{
			var fabricateMethodNames = fEntity.GetFabricateDuctMethodValues();
			foreach (var chainedItem in fEntity.ChainedItems.Values)
			{
				var port = chainedItem.No;
				// Ports with a negative number are skipped because the number is used as an index
				// into fabricateMethodNames.
				if (port < 0)
					continue;
				var DONTUKE = "ドン付け工法";
				// No handle is made for a port whose method name is empty or equals the DONTUKE
				// name, so those ports cannot be clicked in this mode.
				if (fabricateMethodNames[port] != DONTUKE && !string.IsNullOrEmpty(fabricateMethodNames[chainedItem.No]))
				{
					var tracker = new Tracker();
					tracker.Type = TrackerType.OnWork;
					tracker.ClientColorNo = SystemColorNo.LightBlue;
					tracker.Name = "FabricateDuctMethodChange[" + fEntity.ID + "](" + port + ")";
					tracker.Clicked += TrackerClickedEvent;
					tracker.LayoutID = CurrentLayoutID;
					tracker.Viewport = CurrentViewport;
					tracker.Point = chainedItem.Point;

					if (fEntity is Duct duct)
					{
						var matrix = CurrentViewport.TransformMatrix;
						var direction = -chainedItem.Vector * matrix;
						// When the view-transformed reverse port vector fails IsNearXY, the handle
						// is moved off the port. The shift is a quarter of LengthRealLines along
						// that vector's XY angle, rounded. For example, with a length of 2000 the
						// shift is 500 units. AddRubber_Method repeats this exact calculation so
						// the label sits where its handle is.
						if (direction.IsNearXY() == false)
						{
							var trackerOffset = new Point(duct.LengthRealLines * 0.25, 0, 0);
							trackerOffset.RotateZ(direction.AngleXY());
							trackerOffset.Round(0);
							var point = chainedItem.Point + trackerOffset;
							tracker.Point = point;
						}
					}
					trackers.Add(tracker);
				}
			}

			GC.KeepAlive(this);
		}

		private void TrackerClickedEvent(Tracker tracker, TrackerEventArgs e)
		{
			var fEntity =
				(FacilityEntity)FindEntity((uint)StringConvert.GetParameterBracketToInt(tracker.Name));
			var port = 
				(uint)StringConvert.GetParameterParenthesisToInt(tracker.Name);
			SetOverWriteMethod(fEntity, port);
			ShowRubber();
		}

		private void SetOverWriteMethod(FacilityEntity fEntity, uint portNo)
		{
			// In auto mode the override for the key is removed rather than set. For opening offset
			// the keys are W and H when port 1's size is rectangular, and D otherwise; every other
			// mode uses the port number as its key.
			if (panel.IsAuto)
			{
				//自動運転
				if (panel.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.OpeningOffset)
				{
					if (fEntity.get_ChainedItem(1).Size.IsRectDuctType())
					{
						fEntity.RemoveOverWriteMethod(panel.MethodMode, "W");
						fEntity.RemoveOverWriteMethod(panel.MethodMode, "H");
					}
					else
					{
						fEntity.RemoveOverWriteMethod(panel.MethodMode, "D");
					}
				}
				else
					fEntity.RemoveOverWriteMethod(panel.MethodMode, portNo.ToString());
			}
			else if (panel.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.OpeningOffset)
			{
				if (fEntity.get_ChainedItem(1).Size.IsRectDuctType())
				{
					var offset = panel.OpeningOffsetW;
					// Offsets are stored as strings under their W, H or D keys, taken from the
					// panel's current values.
					fEntity.SetOverWriteMethod(panel.MethodMode, "W", offset.ToString());
					var offsetH = panel.OpeningOffsetH;
					fEntity.SetOverWriteMethod(panel.MethodMode, "H", offsetH.ToString());
				}
				else
				{
					var offset = panel.OpeningOffsetD;
					fEntity.SetOverWriteMethod(panel.MethodMode, "D", offset.ToString());
				}
			}
			else
				fEntity.SetOverWriteMethod(panel.MethodMode, portNo.ToString(), panel.MethodValue);
		}

		/// <summary>
		/// Rebuilds every label from scratch after each change, then calls Invalidate so the view
		/// redraws them.
		/// </summary>
		private void ShowRubber()
		{
			ClearRubberItem();

			foreach (FacilityEntity fEntity in cmdSelectEntity.GetEntities())
			{
				AddRubber(fEntity);
			}
			Invalidate();
		}

		private void AddRubber(FacilityEntity fEntity)
		{
			if (panel.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.Method)
			{
				AddRubber_Method(fEntity);
				return;
			}

			// The key stays empty unless the mode is opening offset, where it becomes W or D to
			// match the keys written by SetOverWriteMethod.
			var text1 = "";
			var text = text1;
			var key = text1;

			if (panel.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.Seam)
				text = fEntity.GetFabricateDuctSeamValue();
			else if (panel.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.ReinforcingRib)
				text = fEntity.GetFabricateDuctReinforcingRibValue();
			else if (panel.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.Seal)
				text = fEntity.GetFabricateDuctSealValue();
			else if (panel.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.ReinforcingHorizontal)
				text = fEntity.GetFabricateDuctReinforcingHorizontalValue();
			else if (panel.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.ReinforcingVertical)
				text = fEntity.GetFabricateDuctReinforcingVerticalValue();
			else if (panel.MethodMode == ValleLia.Tools.FabricateDuctMethodChange.Items.OpeningOffset)
			{
				if (fEntity.get_ChainedItem(1).Size.IsRectDuctType())
				{
					// For example, a rectangular entity with offsets 50 and 30 shows "W:50mm,
					// H:30mm".
					text = "W:" + fEntity.GetFabricateDuctOpeningOffsetWValue()  + "mm, H:"
					       + fEntity.GetFabricateDuctOpeningOffsetHValue() + "mm";
					key = "W";
				}
				else
				{
					text = fEntity.GetFabricateDuctOpeningOffsetDValue()+ "mm";
					key = "D";
				}
			}

			string overWriteMethod = null!;
			// Text is wrapped in brackets when TryGetOverWriteMethod finds no entry for this mode
			// and key, which separates stored values from overridden ones.
			if (!fEntity.TryGetOverWriteMethod(panel.MethodMode, key, ref overWriteMethod))
			{
				text = "[" + text + "]";
			}

			var rt = new RubberOfText();
			rt.Text = text;
			rt.ModelPoint = fEntity.BasePoint;
			rt.Alignment = StringAlignment.Center;
			rt.LayoutID = CurrentLayout.ID;
			rt.Viewport = CurrentViewport;
			AddRubberItem(rt);
		}

		private void AddRubber_Method(FacilityEntity fEntity)
		{
			var fabricateMethodNames = fEntity.GetFabricateDuctMethodValues();
			foreach (var chainedItem in fEntity.ChainedItems.Values)
			{
				// Unlike AddTracker_Method, this loop does not skip negative port numbers before
				// indexing.
				var text = fabricateMethodNames[chainedItem.No];
				if (string.IsNullOrEmpty(text))
					text = "なし";
				else
				{
					// Drops the trailing "工法" suffix by length, so a name of N characters keeps
					// its first N−2.
					text = text.Remove(text.Length - "工法".Length);
				}

				
				string overWriteMethod = null!;
				if (!fEntity.TryGetOverWriteMethod(panel.MethodMode, chainedItem.No.ToString(), ref overWriteMethod))
				{
					text = "[" + text + "]";
				}
				

				var rt = new RubberOfText();
				rt.Text = text;
				rt.ModelPoint = chainedItem.Point;
				rt.Alignment = StringAlignment.Center;
				rt.LayoutID = CurrentLayout.ID;
				rt.Viewport = CurrentViewport;

				if (fEntity is Duct duct)
				{
					var matrix = CurrentViewport.TransformMatrix;
					var direction = -chainedItem.Vector * matrix;
					if (direction.IsNearXY() == false)
					{
						var trackerOffset = new Point(duct.LengthRealLines * 0.25, 0, 0);
						trackerOffset.RotateZ(direction.AngleXY());
						trackerOffset.Round(0);
						var point = chainedItem.Point + trackerOffset;
						rt.ModelPoint = point;
					}
				}
				AddRubberItem(rt);
			}
		}

		/// <summary>
		/// The prompt depends only on the stage: entity selection versus handle clicking.
		/// </summary>
		private void SetOperationMessage()
		{
			if (SelectItem == cmdSelectEntity)
				OperationMessage = "加工方法を変更する要素を選択します。";
			else
				OperationMessage = "変更するハンドルをクリックします。";
		}

		/// <summary>
		/// Refilters the selection for the new mode. In the handle stage it also discards pending
		/// changes and rebuilds the trackers, because the tracker layout differs between modes.
		/// </summary>
		private void MethodMode_CheckedChanged(object? sender, EventArgs e)
		{
			OnSelectChangedEntity();
			if (SelectItem == selectTracker)
			{
				CancelUpdateEntities();
				CreateTrackers();
			}
		}

		private void MethodValue_SelectedIndexChanged(object? sender, EventArgs e)
		{
			// Works on the panel that owns the changed ValueBox, which may be the context-form
			// copy rather than the main panel.
			if (!(sender is ValueBox valueBox))
				return;
			if (!(valueBox.Parent is FabricateDuctMethodChangePanel panel))
				GC.KeepAlive(this);
			else
				SetOpeningOffsetComboBoxEnabled(panel);
		}

		private void PanelModeChangeForObjectStart()
		{
			if (!ObjectStart)
				return;

			// The current mode is kept if every preselected entity supports it; otherwise the
			// first mode in enum order that all entities support becomes selected.
			var mode = panel.MethodMode;
			var hasNotChangeable = false;
			foreach (DbEntity entity in cmdSelectEntity.GetEntities())
			{
				if (IsChangeableEntity(entity, mode) == false)
				{
					hasNotChangeable = true;
					break;
				}
			}
			var selected = hasNotChangeable == false;

			foreach (ValleLia.Tools.FabricateDuctMethodChange.Items mode2 in Enum.GetValues(typeof(ValleLia.Tools.FabricateDuctMethodChange.Items)))
			{
				bool existMethod = true;
				foreach (DbEntity entity in cmdSelectEntity.GetEntities())
				{
					if (IsChangeableEntity(entity, mode2) == false)
					{
						existMethod = false;
						break;
					}
				}

				// A mode's radio button is enabled only if every preselected entity supports that
				// mode.
				panel.SetMethodModeRadioButtonEnabled(mode2, existMethod);

				if (existMethod && !selected)
				{
					panel.MethodMode = mode2;
					selected = true;
				}
			}

			//念のため
			if (!selected)
				panel.SetMethodModeRadioButtonEnabled(panel.MethodMode, true);

			GC.KeepAlive(this);
		}

		private void SelectedEntityType_DuctOpeningOffset(ref bool existRect, ref bool existCircle)
		{
			existCircle = false;
			existRect = false;
			foreach (var entity in cmdSelectEntity.GetEntities())
			{
				if (!(entity is FacilityEntity fEntity))
					continue;

				// Entities without a port 1 are ignored. Port 1's size decides whether an entity
				// counts as rectangular or round.
				if (fEntity.get_ChainedItem(1) == null)
					continue;

				if (fEntity.get_ChainedItem(1).Size.IsRectDuctType())
				{
					existRect = true;
				}
				else
				{
					existCircle = true;
				}
			}

			GC.KeepAlive(this);
		}

		private void SetOpeningOffsetComboBoxEnabled(FabricateDuctMethodChangePanel panel)
		{
			if (panel.MethodMode != ValleLia.Tools.FabricateDuctMethodChange.Items.OpeningOffset)
			{
				GC.KeepAlive(this);
				return;
			}

			// In auto mode overrides are only removed, so the offset inputs are left as they are.
			if (panel.IsAuto)
			{
				GC.KeepAlive(this);
				return ;
			}

			bool existRect = false;
			var existCircle = false;
			SelectedEntityType_DuctOpeningOffset( ref existRect, ref existCircle);
			// Equal flags mean either both shapes are present or neither is, as with an empty
			// selection, and in both cases W/H and D stay enabled.
			if (existRect == existCircle )
			{
				//角と丸の両要素が混在している
				panel.OpeningOffsetWHEnabled = true;
				panel.OpeningOffsetDEnabled = true;
			}
			else
			{
				panel.OpeningOffsetWHEnabled = existRect;
				panel.OpeningOffsetDEnabled = existCircle;
			}
			GC.KeepAlive(this);
		}
	}
}
