using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Diagnostics;
using PointF = System.Drawing.PointF;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The processing half of the hidden-line command: the entities of a run become hidden
	/// entities of the viewport, each one's lines are hidden by the masks of the others (in the
	/// order picked, in SelectOrder mode), crossing lines are made, and the results are kept on
	/// the entities under the viewport (external entities under the viewport ID with the high bit).
	/// </summary>
	public partial class HiddenLine
	{
		private const uint ExternalViewportBit = 0x80000000u;

		/// <summary>
		/// Hidden lines of the current viewport: of the selection (selected) or of everything drawn
		/// in it, with external references when external is set; reset drops the hidden lines the
		/// entities had first. False when nothing was processed.
		/// </summary>
		private bool SetHiddenLines(bool selected, bool external, bool reset)
		{
			if (viewport == null || !SetHiddenSetting()) {
				return false;
			}
			Dictionary<uint, DbEntities> dictionary;
			if (selected) {
				dictionary = new Dictionary<uint, DbEntities>();
				var own = new DbEntities();
				for (int i = 0; i < selectEntity.Count; i++) {
					if (!IsExclude(selectEntity[i].Entity)) {
						own.Add(selectEntity[i].Entity);
					}
				}
				if (own.Count > 0) {
					dictionary[0u] = own;
				}
				if (external) {
					for (int i = 0; i < selectEntity.ExternalCount; i++) {
						DbEntity entity = selectEntity.ExternalItems[i].Entity;
						if (IsExclude(entity)) {
							continue;
						}
						DbEntities entities;
						if (!dictionary.TryGetValue(entity.ExternalID, out entities)) {
							entities = new DbEntities();
							dictionary[entity.ExternalID] = entities;
						}
						entities.Add(entity);
					}
				}
			}
			else {
				dictionary = SearchEntities(external);
			}
			return ProcessHiddenLines(dictionary, reset);
		}

		/// <summary>
		/// Hides the lines of the given entities (key 0 the document's, other keys external IDs)
		/// one against another in the viewport. False when there was nothing to process or the
		/// run was cancelled.
		/// </summary>
		private bool ProcessHiddenLines(Dictionary<uint, DbEntities> dictionary, bool reset)
		{
			if (viewport == null || hiddenSetting == null || dictionary == null || dictionary.Count == 0) {
				return false;
			}
			var all = new List<DbEntity>();
			foreach (DbEntities entities in dictionary.Values) {
				foreach (DbEntity entity in entities) {
					all.Add(entity);
				}
			}
			if (all.Count == 0) {
				return false;
			}
			progressBar = hiddenType != HiddenTypes.Auto;
			if (progressBar) {
				Application.ProgressBar.Start(true, "隠線処理中", 0, all.Count * 2, 1, 1000);
			}
			try {
				if (reset) {
					foreach (DbEntity entity in all) {
						entity.ResetHiddenLines(ViewportIDOf(entity));
					}
				}
				var loop = Parallel.ForEach(all, Parallel_CreateHiddenEntity);
				var items = new List<Item>();
				foreach (DbEntity entity in all) {
					var hiddenEntity = entity.ParallelBuffer as HiddenEntity;
					entity.ParallelBuffer = null;
					if (hiddenEntity != null) {
						items.Add(CreateItem(entity, hiddenEntity));
					}
				}
				if (!loop.IsCompleted || !HideItems(items)) {
					return false;
				}
				if (hiddenSetting.CheckCrossLine) {
					foreach (Item item in items) {
						item.TargetItems = FindOverlapping(item, items);
					}
					if (!Parallel.ForEach(items, Parallel_CrossLineProcess).IsCompleted) {
						return false;
					}
				}
				foreach (Item item in items) {
					if (item.Offset.X != 0 || item.Offset.Y != 0) {
						item.HiddenEntity.Move(new ValleLia.Math.PointF(-item.Offset.X, -item.Offset.Y, 0));
					}
					if (hiddenType == HiddenTypes.Auto && viewport.AutoHiddenLine) {
						viewport.AddAutoHiddenEntity(item.HiddenEntity);
					}
					else {
						item.Entity.SetHiddenLines(ViewportIDOf(item.Entity), viewport.HiddenLineNo, item.HiddenEntity.HiddenLines);
					}
				}
			}
			finally {
				if (progressBar) {
					Application.ProgressBar.End();
				}
				progressBar = false;
			}
			viewport.UpdateDrawEntity = true;
			SetRedrawLayout(viewport.Layout.ID);
			return true;
		}

		/// <summary>
		/// Manual picks entities (or runs on the whole range from the panel), Reset resets the
		/// given viewport at once or picks one, SelectOrder picks the hiding side first, and Auto
		/// brings the automatic hidden lines of the given viewport up to date and ends.
		/// </summary>
		public override void OnStart()
		{
			switch (hiddenType) {
				case HiddenTypes.Manual:
					SelectItem = selectEntity;
					OperationMessage = "隠線処理を行う要素を選択します。";
					UpdateStartButton();
					break;
				case HiddenTypes.Reset:
					if (viewport != null) {
						if (!viewport.AutoHiddenLine) {
							ResetHiddenLines();
							FlushUpdateEntities(true);
						}
						CommandEnd();
					}
					else {
						SelectItem = selectViewport;
						OperationMessage = "隠線を解除するビューポートを選択します。";
					}
					break;
				case HiddenTypes.SelectOrder:
					SelectItem = selectOrderEntity1;
					OperationMessage = "隠線処理で隠す側(上)の要素を選択します。";
					break;
				case HiddenTypes.Auto:
					SetAutoHiddenLines();
					CommandEnd();
					break;
			}
		}

		/// <summary>
		/// The automatic hidden lines of the viewport made again from the entities drawn in it,
		/// kept on the viewport. While drawing or scrolling the run stops after a time limit
		/// (the viewport then shows it timed out), except once after NoTimeoutOnceWithAutoHiddenLine.
		/// Turning automatic hidden lines off keeps the result on the entities as manual hidden lines.
		/// </summary>
		private void SetAutoHiddenLines()
		{
			if (viewport == null || !SetHiddenSetting()) {
				return;
			}
			autoHiddenTimeout = false;
			autoHiddenTimeoutMode = !viewport.NoTimeoutOnceWithAutoHiddenLine
				&& (updateAutoHiddenLinesMode == UpdateAutoHiddenLinesMode.Drawing || updateAutoHiddenLinesMode == UpdateAutoHiddenLinesMode.Scrolling);
			autoHiddenTimeoutMilliseconds = 3000;
			autoHiddenStopwatch = Stopwatch.StartNew();
			bool turningOff = updateAutoHiddenLinesMode == UpdateAutoHiddenLinesMode.AutoHiddenOff;
			Dictionary<uint, DbEntities> dictionary = SearchEntitiesByAuto(Application.HiddenLineSettings.CheckExternal);
			viewport.ClearAutoHiddenEntities();
			if (turningOff) {
				hiddenType = HiddenTypes.Manual;
			}
			ProcessHiddenLines(dictionary, turningOff);
			hiddenType = HiddenTypes.Auto;
			viewport.TimeoutAutoHiddenLine = autoHiddenTimeout;
			viewport.NoTimeoutOnceWithAutoHiddenLine = false;
			viewport.UpdateDrawEntity = true;
		}

		private uint ViewportIDOf(DbEntity entity)
		{
			return entity.ExternalID == 0 ? viewport.ID : viewport.ID | ExternalViewportBit;
		}

		/// <summary>The item of one hidden entity: its category, hiding rules, pen and route nodes; an external one is moved onto the viewport.</summary>
		private Item CreateItem(DbEntity entity, HiddenEntity hiddenEntity)
		{
			var item = new Item();
			item.Entity = entity;
			item.HiddenEntity = hiddenEntity;
			item.CategoryType = entity.HiddenCategoryType;
			item.HiddenOverStates = hiddenStates.GetHiddenOver(item.CategoryType);
			item.HidePenPattern = GetHidePenPattern(entity);
			var facilityEntity = entity as FacilityEntity;
			if (facilityEntity != null) {
				item.ContainerID = facilityEntity.ContainerID;
				item.NodeID = entity.ID;
				if (item.ContainerID != 0) {
					var nodeData = GetNodeData(entity.ExternalID);
					SetNodeData(nodeData, item.ContainerID, item.NodeID);
					SetRouteNodeSE(nodeData, item);
				}
				item.SingleMachine = facilityEntity.IsMachine() && facilityEntity.canSingleDepiction(viewport);
			}
			if (entity.ExternalID != 0) {
				foreach (ExternalDrawEntities externalDrawEntities in viewport.ExternalDrawEntitiesList) {
					if (externalDrawEntities.SettingItem.ID == entity.ExternalID) {
						Point basePoint = externalDrawEntities.SettingItem.BasePoint * viewport.ToPaperMatrix * viewport.Scale;
						PointF offset = basePoint.op_Implicit();
						item.Offset = new ValleLia.Math.PointF(offset.X, offset.Y, 0);
						hiddenEntity.Move(item.Offset);
						break;
					}
				}
			}
			return item;
		}

		/// <summary>
		/// Every pair whose ranges meet: the lines of the second are hidden by the first's masks.
		/// In SelectOrder mode only the first pick hides, and only the second pick's lines.
		/// </summary>
		private bool HideItems(List<Item> items)
		{
			for (int i = 0; i < items.Count; i++) {
				Item item1 = items[i];
				if (hiddenType == HiddenTypes.SelectOrder && !IsFirstPick(item1.Entity)) {
					continue;
				}
				for (int j = 0; j < items.Count; j++) {
					Item item2 = items[j];
					if (i == j || !RangesMeet(item1, item2)) {
						continue;
					}
					if (hiddenType == HiddenTypes.SelectOrder && IsFirstPick(item2.Entity)) {
						continue;
					}
					bool gap = hiddenSetting.CheckDoubleLineGap;
					bool insulation = true;
					bool half = false;
					bool includeRouteCenterLine = hiddenSetting.CheckRouteCenterLine;
					bool notHidden = false;
					GetHiddenState(item1, item2, ref gap, ref insulation, ref half, ref includeRouteCenterLine, ref notHidden);
					if (!notHidden) {
						item2.HiddenEntity.HiddenLineProcess(item1.HiddenEntity, gap, insulation, includeRouteCenterLine, item2.HidePenPattern, false);
					}
				}
				if (IsStopped()) {
					return false;
				}
			}
			return true;
		}

		/// <summary>One step of the run: true when the user cancelled, or an automatic run is out of time.</summary>
		private bool IsStopped()
		{
			if (progressBar) {
				return Application.ProgressBar.PerformStepForParallel();
			}
			if (autoHiddenTimeoutMode && autoHiddenStopwatch.ElapsedMilliseconds > autoHiddenTimeoutMilliseconds) {
				autoHiddenTimeout = true;
				return true;
			}
			return false;
		}

		private bool IsFirstPick(DbEntity entity)
		{
			if (selectOrderEntity1 == null) {
				return false;
			}
			for (int i = 0; i < selectOrderEntity1.Count; i++) {
				if (selectOrderEntity1[i].Entity == entity) {
					return true;
				}
			}
			for (int i = 0; i < selectOrderEntity1.ExternalCount; i++) {
				if (selectOrderEntity1.ExternalItems[i].Entity == entity) {
					return true;
				}
			}
			return false;
		}

		private static bool RangesMeet(Item item1, Item item2)
		{
			return item1.HiddenEntity.Range.Intersects(item2.HiddenEntity.Range);
		}

		private static List<Item> FindOverlapping(Item item, List<Item> items)
		{
			var result = new List<Item>();
			foreach (Item other in items) {
				if (other != item && RangesMeet(item, other)) {
					result.Add(other);
				}
			}
			return result;
		}
	}
}
