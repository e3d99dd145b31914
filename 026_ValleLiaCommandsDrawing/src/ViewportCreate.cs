/*
 * Places new drawing viewports on a layout, either from a two-point rectangle or, when copying an
 * existing view, from a single click that positions a rectangle the size of the source range.
 * OnInitialize reads the command arguments to pick a copy source or a viewport-bar source, builds
 * the option and print panels, and prepares a rubber-band rectangle. OnMovePoint draws the
 * preview, and OnSelectChangedPoint turns the picked points into a range that it passes to
 * CreateViewport. CreateViewport fills the new entity from one of three sources (viewport bar,
 * panel settings or an existing viewport), then validates it and either flushes or cancels the
 * pending entity updates. For a viewport-bar source it also adds measure and route-information
 * annotations for sleeve-check items selected in the parts search panel. The fields oneClickMode
 * and oneCommandMode decide whether one click is enough and whether the command ends after a
 * single viewport.
 */
using System;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using static ValleLia.Drawing.PartsSearchPanel;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Viewport = ValleLia.Drawing.Viewport;
using Rectangle = ValleLia.Primitives.Rectangle;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// The panels, select point and rubber objects are created once in OnInitialize and reused for
	/// every viewport made during one run of the command.
	/// </summary>
	public class ViewportCreate : Command
	{
		/// <summary>
		/// Its NewMode, SizeSelectMode, ViewName and SourceViewportID decide which creation branch
		/// CreateViewport takes and which selection mode ResetSelectItem picks.
		/// </summary>
		ViewportCreatePanel panel;

		ViewportPrintPanel panelPrint;
		
		SelectPoint selectPoint;

		/// <summary>
		/// Holds rubberRectangle as its only primitive; it is hidden whenever no preview applies
		/// and shown again on the next mouse move.
		/// </summary>
		RubberOfPrimitive rubberItem;

		/// <summary>
		/// Its Center, Width and Height are rewritten on every mouse move in OnMovePoint.
		/// </summary>
		Rectangle rubberRectangle;

		/// <summary>
		/// Set from a ViewportBar argument; when non-null it takes precedence over the panel mode
		/// in CreateViewport and forces two-point selection in ResetSelectItem.
		/// </summary>
		Viewport viewportBar;

		/// <summary>
		/// True when copying from an existing viewport without size selection: one click places a
		/// rectangle the size of the source range with the click as its top-left corner.
		/// </summary>
		bool oneClickMode;

		/// <summary>
		/// Set by the Copy or ViewportBar arguments; the command then ends right after the first
		/// viewport, and Enter with no picked point does not end it.
		/// </summary>
		bool oneCommandMode;

		public ViewportCreate()
		{
			EnabledCreateLayout = true;

			NonNotifyLink = true;
		}

		/// <summary>
		/// Returns false to abort the command when a Copy or ViewportBar argument cannot be
		/// resolved; the select point and rubber preview are only built when it succeeds.
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();

			panel = new ViewportCreatePanel();
			AddPanel(panel, 20);

			panelPrint = new ViewportPrintPanel(this, ViewportPrintPanel.CallerType.ViewportCreate);
			AddPanel(panelPrint);

			panel.SetupViewport(LayoutOrder, Layouts, Viewports);
			panel.PanelPrint = panelPrint;
			panel.Database = Database;

			// cmd[3] selects a sub-mode; with fewer than four command parts neither mode is set
			// and the panel defaults apply.
			if(4 <= cmd.Length) {
				if(cmd[3] == "Copy") {
					// For Copy, the source ID comes from args[1] when there are two or more
					// arguments, or from the current viewport when there is exactly one; for
					// example one argument and a current viewport with ID 12 copies viewport 12.
					int n = args.Length;
					
					UInt32 id;
					if(2 <= n) {
						id = StringConvert.ToUInt32(args[1]);
					}
					else if(n==1&&CurrentViewport!=null) {
						id = CurrentViewport.ID;
					}
					else {
						return false;
					}

					// An ID of 0 aborts the command.
					if(id == 0) {
						return false;
					}

					panel.SetSourceViewport(id);
					oneCommandMode = true;
				}
				else if(cmd[3] == "ViewportBar") {
					if(args.Length < 2) {
						System.GC.KeepAlive(this);
						return false;
					}
					
					string id = args[1];
					// The field is assigned before the null check, so an unknown ID leaves
					// viewportBar null and the command aborts.
					Viewport viewport = Viewports[StringConvert.ToUInt32(id)];

					viewportBar = viewport;
					if(viewport == null) {
						return false;
					}
					panel.SetViewportBar(viewport);
					oneCommandMode = true;
				}
			}
			
			// The handler is only attached once initialization has succeeded; each toggle of size
			// selection re-runs ResetSelectItem, which also clears picked points.
			panel.ChangedSizeSelectMode += new EventHandler(ChangedSizeSelectMode);

			selectPoint = new SelectPoint();
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.All;

			// The preview rectangle lies in the XY plane (Z normal, X direction) and is drawn in
			// the fixed rubber colour; its geometry is filled in per mouse move.
			rubberItem = new RubberOfPrimitive();
			rubberItem.SetFixColor(Application.SystemColors.Rubber);
			rubberRectangle = new Rectangle();
			rubberRectangle.PenColor = 7;
			rubberRectangle.PenWidth = 1;
			rubberRectangle.PenPattern = 1;
			rubberRectangle.Shape.Normal = Point.ZVector;
			rubberRectangle.Shape.Vector = Point.XVector;
			rubberItem.Add(rubberRectangle);
			AddRubberItem(rubberItem);
		
			return true;
		}

		public override void OnStart()
		{
			// ResetSelectItem runs only after the select item is set, and it reads panel.NewMode
			// and panel.SizeSelectMode to choose oneClickMode.
			SelectItem = selectPoint;

			string message = "X,Y";
			selectPoint.Panel.AnglePitch = message;
			
			ResetSelectItem();

			// Layout-specific extra points of view are added again after every clear and every
			// layout change, since clearing the select point drops them.
			ViewportCommand.AddAdditionalPointOfViewOnLayout(ref selectPoint, CurrentLayout);

			System.GC.KeepAlive(this);
		}

		public override void OnMovePoint(SelectedPoint tempItem)
		{
			// In one-click mode no point needs to be picked first; the preview follows the cursor
			// as long as the source viewport can be found.
			if(oneClickMode) {
				ValleLia.Entities.Drawing.Viewport sourceViewport = FindEntity(panel.SourceViewportID) as ValleLia.Entities.Drawing.Viewport;

				if(sourceViewport != null) {
					rubberItem.Visible = true;
					rubberItem.LayoutID = tempItem.Layout.ID;

					// The cursor is the top-left corner: a source range 200 wide and 100 high with
					// the cursor at (10, 50) gives center (110, 0).
					double y = sourceViewport.RangeHeight * 0.5;
					double y2 = tempItem.Point.Y - y;
					double x = sourceViewport.RangeWidth * 0.5;
					double x2 = tempItem.Point.X + x;
					Point center0 = new Point(x2, y2, 0.0);
					rubberRectangle.Shape.Center = center0;

					double width0 = sourceViewport.RangeWidth;
					rubberRectangle.Shape.Width = width0;

					double height0 = sourceViewport.RangeHeight;
					rubberRectangle.Shape.Height = height0;

					SetRedrawRubber();
				}
				else {
					RubberOfPrimitive rubberItem0 = rubberItem;
					if(rubberItem0.Visible) {
						rubberItem0.Visible = false;
						SetRedrawRubber();
					}
				}
				System.GC.KeepAlive(this);
				return;
			}

			// In two-point mode the preview appears only after the first point: (0,0) and a cursor
			// at (40,-20) give center (20,-10), width 40, height 20.
			var sp = selectPoint[0];
			if(sp != null) {
				rubberItem.Visible = true;
				rubberItem.LayoutID = sp.Layout.ID;

				var center = (sp.Point + tempItem.Point) * 0.5;
				rubberRectangle.Shape.Center = center;
				
				rubberRectangle.Shape.Width = System.Math.Abs(sp.Point.X - tempItem.Point.X);
				rubberRectangle.Shape.Height = System.Math.Abs(sp.Point.Y - tempItem.Point.Y);
				
				SetRedrawRubber();
			}
			else {
				RubberOfPrimitive rubberItem0 = rubberItem;
				if(rubberItem0.Visible) {
					rubberItem0.Visible = false;
					SetRedrawRubber();
				}
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Hides the preview when the cursor leaves, redrawing only if it was visible.
		/// </summary>
		public override void OnLeavePoint()
		{
			RubberOfPrimitive rubberItem0 = rubberItem;
			if(rubberItem0.Visible) {
				rubberItem0.Visible = false;
				SetRedrawRubber();
			}
		}

		public override void OnSelectChangedPoint()
		{
			if(oneClickMode) {
				SelectedPoint sp = selectPoint[0];
				if(sp != null) {
					var sourceViewport = FindEntity(panel.SourceViewportID) as ValleLia.Entities.Drawing.Viewport;
					if(sourceViewport != null) {
						// Only the size of the source range is kept; X is the click X and Y is the
						// click Y minus the height, matching the preview drawn in OnMovePoint.
						var range = sourceViewport.Range;
						range.X = (float)sp.Point.X;
						range.Y = (float)(sp.Point.Y - sourceViewport.RangeHeight);
						CreateViewport(sp, range);
					}
					
					// When the source viewport is missing nothing is created, but the command
					// still ends or restarts selection as usual.
					if(oneCommandMode) {
						CommandEnd();
						return;
					}
					else {
						selectPoint.Clear();
						ViewportCommand.AddAdditionalPointOfViewOnLayout(ref selectPoint, CurrentLayout);
					}
				}

				RubberOfPrimitive rubberItemH = rubberItem;
				if(rubberItemH.Visible) {
					rubberItemH.Visible = false;
					SetRedrawRubber();
				}
				return;
			}

			SelectedPoint sp0 = selectPoint[0];
			SelectedPoint sp1 = selectPoint[1];
			if(sp0 != null) {
				if(sp1 != null) {
					// The two points are normalised into a rectangle with non-negative size:
					// (50,10) and (20,30) give X 20, width 30, Y 10, height 20.
					System.Drawing.RectangleF range = new System.Drawing.RectangleF();

					double x0 = sp0.Point.X;
					double x1 = sp1.Point.X;
					if(x0<x1) {
						range.X = (float)x0;
						range.Width = (float)(sp1.Point.X - sp0.Point.X);
					}
					else {
						range.X = (float)x1;
						range.Width = (float)(sp0.Point.X - sp1.Point.X);
					}
					double y0 = sp0.Point.Y;
					double y1 = sp1.Point.Y;
					if(y0<y1) {
						range.Y = (float)y0;
						range.Height = (float)(sp1.Point.Y - sp0.Point.Y);
					}
					else {
						range.Y = (float)y1;
						range.Height = (float)(sp0.Point.Y - sp1.Point.Y);
					}

					// sp0 supplies the layout that the new viewport is placed on.
					CreateViewport(sp0, range);

					if(oneCommandMode) {
						CommandEnd();
						return;
					}
					else {
						// Points are cleared so the next click starts a new rectangle on the
						// current layout.
						selectPoint.Clear();
						selectPoint.SetBasePoint();
						ViewportCommand.AddAdditionalPointOfViewOnLayout(ref selectPoint, CurrentLayout);
					}
				}
				else {
					// With only the first point picked, it becomes the base point for picking the
					// second.
					selectPoint.SetBasePoint(sp0.Point);
				}
			}
			else {
				selectPoint.SetBasePoint();
			}

			RubberOfPrimitive rubberItem0 = rubberItem;
			if(rubberItem0.Visible) {
				rubberItem0.Visible = false;
				SetRedrawRubber();
			}
		}

		public override void OnEnter()
		{
			// Enter ends the command only when no point is picked and no one-command argument was
			// given.
			if(selectPoint.Count == 0 && oneCommandMode == false) {
				CommandEnd();
			}
		}

		public override void OnEnterStatus(CommandStatus status)
		{
			// Enter is offered only while no point is picked.
			status.Enabled = selectPoint.Count == 0;
			System.GC.KeepAlive(this);
		}

		public override void OnBack()
		{
			// Back undoes the last flushed viewport while any have been flushed in this command;
			// with none, it ends the command.
			if(0<FlushCount) {
				Undo();
			}
			else {
				CommandEnd();
			}
		}

		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
			System.GC.KeepAlive(this);
		}

		public override void OnCurrentLayoutChanged()
		{
			// Extra points of view are refreshed only while the point selector is the active
			// select item.
			if(SelectItem == selectPoint) {
				ViewportCommand.AddAdditionalPointOfViewOnLayout(ref selectPoint, CurrentLayout);
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Creates one viewport at range on p1's layout, choosing viewportBar first, then
		/// panel.NewMode, otherwise a copy of panel.SourceViewportID. Early returns happen before
		/// any entity is created; otherwise CheckParameters decides between FlushUpdateEntities and
		/// CancelUpdateEntities.
		/// </summary>
		void CreateViewport(SelectedPoint p1, System.Drawing.RectangleF range)
		{
			ValleLia.Entities.Drawing.Viewport entity;

			if(viewportBar!=null) {
				// The clip built here is used as the entity's clip only when the bar has none, but
				// its Box always supplies the new center and must be valid.
				var clip = new ViewportClip();

				clip.BaseFloorName = FloorHeightSetting.CurrentFloorName;
				var box = GetBoundingBox(viewportBar);
				clip.Box = box;
				clip.TargetAll = false;
				clip.TargetExternal = true;
				clip.RouteCut = true;
				clip.SteelCut = true;
				clip.FrameCut = true;
				clip.ShowHideAreaMark = true;

				// An invalid box shows an error and returns before any entity is created.
				if(clip.Box.IsInvalid()) {
					Message.Error("表示範囲が求められないため作成できません。");
					System.GC.KeepAlive(this);
					return;
				}

				entity = CreateEntity(typeof(ValleLia.Entities.Drawing.Viewport)) as ValleLia.Entities.Drawing.Viewport;

				entity.LayoutID = p1.Layout.ID;

				// When the panel shows this fixed placeholder string as the name, the entity gets
				// an empty Name instead.
				string nameLayout = "(レイアウト名と同じ)";
				if(panel.ViewName == nameLayout) {
					entity.Name = "";
				}
				else {
					entity.Name = panel.ViewName;
				}
				entity.Range = range;
				entity.Scale = viewportBar.Scale;
				var view = viewportBar.View;
				entity.View = view;
				var center = clip.Box.Median;
				entity.Center = center;
				// SortNo is one above the layout's current maximum, so the viewport sorts last;
				// the list is re-sorted at the end of this method.
				entity.SortNo = p1.Layout.ViewportList.GetMaximumSortNo() + 1;

				entity.EnabledGrid = viewportBar.EnabledGrid;
				entity.GridPitchPaperMode = false;
				entity.GridPitch = viewportBar.GridPitch;
				entity.GridOrigin = viewportBar.GridOrigin;

				entity.EnabledPlanBasePoint = viewportBar.EnabledPlanBasePoint;

				entity.EnabledFloorHeightLine = viewportBar.EnabledFloorHeightLine;

				var names = viewportBar.ViewportNames;
				if(names != null) {
					entity.ReferenceViewportNames = StringConvert.GetCsvString(names);
				}

				entity.LayerMask = viewportBar.LayerMask;
				entity.ExternalLayerMask = p1.Layout.ExternalLayerMask;
				entity.ExternalGroupMask = p1.Layout.ExternalGroupMask;

				entity.FloorMask = viewportBar.FloorMask;

				if(viewportBar.Clip == null) {
					entity.Clip = clip;
				}
				else {
					entity.Clip = viewportBar.Clip;
				}

				if(viewportBar.EnabledPointReviseBaseAngle) {
					entity.EnabledPointReviseBaseAngle = true;
					entity.PointReviseBaseAngle = viewportBar.PointReviseBaseAngle;
				}

				entity.AddHideEntities(viewportBar.HideEntityIDs);

				// The hidden IDs are read, widened by IncludeSynonymousEntity and assigned back,
				// so the entity stores the widened list.
				var ids = entity.HideEntityIDs;
				IncludeSynonymousEntity(ids);
				entity.HideEntityIDs = ids;

				if(viewportBar.CommonTopPlane) {
					CopyViewportChangeSingleDoubleEntity(entity);
				}

				entity.ImportPrintSetting(panelPrint.NewPrintSetting);
				entity.SetAutoHiddenLineFromSettings();

				// For each sleeve-check item selected in the parts search panel, measures and
				// route texts are created in the new viewport, looked up in Viewports by the
				// entity's ID.
				if(PartsSearchPanel != null) {
					var items = PartsSearchPanel.GetSelectedItems();
					for(int i = 0; i < items.Length; i++) {
						var item = items[i] as SearchItemOfSleeveCheck;
						if(item != null) {
							CreateSleeveCheckEntities(item,Viewports[entity.ID]);
						}
					}
				}

				// The viewport is fitted to GetFitRange's result when the current layout lists it
				// and that call succeeds; otherwise Fit(true) is used.
				bool fitted = false;
				var layout = CurrentLayout;
				if(layout != null) {
					foreach(var viewport in layout.ViewportList.List) {
						if(viewport.ID == entity.ID) {
							System.Drawing.RectangleF range2 = new System.Drawing.RectangleF();
							if(GetFitRange(viewport, ref range2)) {
								entity.Fit(range2, true);
								fitted = true;
								break;
							}
						}
					}
				}
				if(!fitted) {
					entity.Fit(true);
				}
			}
			else if(panel.NewMode) {
				var p = panel;
				// A name that clashes with an existing view is reported as an error, but creation
				// still continues.
				var snapshot0 = Viewports.Find(p.ViewName);
				if((snapshot0 != null)) {
					Message.Error("既存のビューと同名のビューが作成されました。");
				}

				entity = CreateEntity(typeof(ValleLia.Entities.Drawing.Viewport)) as ValleLia.Entities.Drawing.Viewport;

				entity.LayoutID = p1.Layout.ID;

				string name = "(レイアウト名と同じ)";
				if(panel.ViewName == name) {
					entity.Name = "";
				}
				else {
					entity.Name = panel.ViewName;
				}
				entity.Scale = panel.Scale;
				var view = panel.View;
				entity.View = view;
				entity.Range = range;
				// Offset is the center of the picked range: X 20, Y 10, width 30, height 20 gives
				// (35, 20, 0).
				double y = range.Height * 0.5;
				double y2 = range.Y + y;
				double x = range.Width * 0.5;
				var x2 = range.X + x;
				var offset = new ValleLia.Math.Point(x2, y2, 0.0);
				entity.Offset = offset;
				
				entity.SortNo = p1.Layout.ViewportList.GetMaximumSortNo() + 1;
				// New views get fixed defaults, such as grid pitch 1000 and floor height lines
				// turned on, plus the layout's layer masks.
				entity.GridPitch = 1000.0;
				entity.EnabledFloorHeightLine = true;
				entity.LayerMask = p1.Layout.LayerMask;
				entity.ExternalLayerMask = p1.Layout.ExternalLayerMask;
				entity.ExternalGroupMask = p1.Layout.ExternalGroupMask;

				entity.ImportPrintSetting(panelPrint.NewPrintSetting);
				entity.SetAutoHiddenLineFromSettings();

				entity.SaveOffsetByCurrentScrollPosition();

				var plan = entity.View;
				// Single/double entity display is copied only for a view whose elevation is near
				// zero.
				if(Calc.IsNearZero(plan.Elevation)) {
					CopyViewportChangeSingleDoubleEntity(entity);	//###9889
				}
			}
			else {
				var sourceViewport = FindEntity(panel.SourceViewportID) as ValleLia.Entities.Drawing.Viewport;
				if(sourceViewport != null) {
					entity = CreateEntity(typeof(ValleLia.Entities.Drawing.Viewport)) as ValleLia.Entities.Drawing.Viewport;

					entity.LayoutID = p1.Layout.ID;

					// A source that depends on its layout yields an empty name; otherwise the
					// source name is copied.
					if(sourceViewport.DependOnLayout) {
						entity.Name = "";
					}
					else {
						entity.Name = sourceViewport.Name;
					}
					
					entity.Scale = sourceViewport.Scale;

					var view = sourceViewport.View;
					entity.View = view;

					entity.BaseAlignment = sourceViewport.BaseAlignment;

					entity.Range = range;

					var c = sourceViewport.Center;
					entity.Center = c;

					entity.SortNo = p1.Layout.ViewportList.GetMaximumSortNo() + 1;

					entity.NonBackground = sourceViewport.NonBackground;

					entity.AutoHiddenLine = sourceViewport.AutoHiddenLine;
					entity.AutoHiddenLineSettings = sourceViewport.AutoHiddenLineSettings;

					entity.EnabledGrid = sourceViewport.EnabledGrid;
					entity.GridPitchPaperMode = sourceViewport.GridPitchPaperMode;
					entity.GridPitch = sourceViewport.GridPitch;
					var gridOrigin = sourceViewport.GridOrigin;
					entity.GridOrigin = gridOrigin;

					entity.EnabledPlanBasePoint = sourceViewport.EnabledPlanBasePoint;

					entity.EnabledFloorHeightLine = sourceViewport.EnabledFloorHeightLine;

					entity.ReferenceViewportNames = sourceViewport.ReferenceViewportNames;

					entity.LayerMask = sourceViewport.LayerMask;
					entity.ExternalLayerMask = sourceViewport.ExternalLayerMask;
					entity.ExternalGroupMask = sourceViewport.ExternalGroupMask;

					entity.Clip = sourceViewport.Clip;
					
					entity.HideEntityIDs = sourceViewport.HideEntityIDs;
					entity.ShowEntityIDs = sourceViewport.ShowEntityIDs;

					entity.HideExternalEntityIDs = sourceViewport.HideExternalEntityIDs;
					entity.ShowExternalEntityIDs = sourceViewport.ShowExternalEntityIDs;

					entity.LayerPrintDesigns = sourceViewport.LayerPrintDesigns;
					entity.ExternalLayerPrintDesigns = sourceViewport.ExternalLayerPrintDesigns;

					entity.Lock = sourceViewport.Lock;
					
					entity.FloorMask = sourceViewport.FloorMask;
					entity.ExternalFloorMask = sourceViewport.ExternalFloorMask;

					entity.ExternalDoubleSingleStatus = sourceViewport.ExternalDoubleSingleStatus;
					entity.ExternalArchiBaseLineSettings = sourceViewport.ExternalArchiBaseLineSettings;

					entity.EnablePrint = sourceViewport.EnablePrint;

					entity.FramePenColor = sourceViewport.FramePenColor;
					entity.FramePenWidth = sourceViewport.FramePenWidth;
					entity.FramePenPattern = sourceViewport.FramePenPattern;

					entity.EnableViewportNamePrint = sourceViewport.EnableViewportNamePrint;
					entity.ViewportNamePrint = sourceViewport.ViewportNamePrint;
					entity.ViewportNamePosition = sourceViewport.ViewportNamePosition;
					entity.ViewportNameColor = sourceViewport.ViewportNameColor;
					entity.ViewportNameFontName = sourceViewport.ViewportNameFontName;
					entity.ViewportNameSize = sourceViewport.ViewportNameSize;
					entity.ViewportNameFontRatio = sourceViewport.ViewportNameFontRatio;
					entity.ViewportNameBold = sourceViewport.ViewportNameBold;
					entity.ViewportNameItalic = sourceViewport.ViewportNameItalic;
					entity.ViewportNameDecoration = sourceViewport.ViewportNameDecoration;
					entity.ViewportNameMargin = sourceViewport.ViewportNameMargin;

					// Hollow ranges are shifted by the move between the old and new range centers:
					// a source centered at (100,100) placed with center (300,50) moves each range
					// by (200,-50).
					var old = sourceViewport.Range;
					ValleLia.Math.Rectangle oldr = new ValleLia.Math.Rectangle(old);
					ValleLia.Math.Rectangle newr = new ValleLia.Math.Rectangle(range);
					var move = newr.Center - oldr.Center;

					var list = sourceViewport.HollowRangeList;
					for(int i = 0; i < list.Count; i++) {
						var range0 = list[i];
						ValleLia.Math.Rectangle r = new ValleLia.Math.Rectangle(range0);
						r.Move(move);
						var range1 = r.GetRangeOnXY();
						list[i] = range1;
					}
					entity.HollowRangeList = list;

					// Margins are copied only in one-click mode.
					if(oneClickMode) {
						entity.MarginLeft = sourceViewport.MarginLeft;
						entity.MarginTop = sourceViewport.MarginTop;
						entity.MarginRight = sourceViewport.MarginRight;
						entity.MarginBottom = sourceViewport.MarginBottom;
					}
					entity.PolygonClip = sourceViewport.PolygonClip;
					entity.EnabledPointReviseBaseAngle = sourceViewport.EnabledPointReviseBaseAngle;
					entity.PointReviseBaseAngle = sourceViewport.PointReviseBaseAngle;
					entity.PointReviseOnPaper = sourceViewport.PointReviseOnPaper;

					// Per-entity viewport info is copied from the source's ID to the new entity's
					// ID, which CreateEntity has already assigned.
					CopyViewportInfoOfEntity(sourceViewport.ID, entity.ID);

					var plan = entity.View;
					if(Calc.IsNearZero(plan.Elevation)) {
						CopyViewportChangeSingleDoubleEntity(entity);	//###9889
					}

					// Layer masks are combined with those of the source's layout before the
					// relational masks are updated for the copy.
					CombineLayoutLayerMasks(sourceViewport.LayoutID, entity);
					UpdateRelationalLayerMaskForCloneViewport(entity.ID);//####元のビューからビューを作った場合
					UpdateRelationalExternalLayerMaskForCloneViewport(entity.ID);//####元のビューからビューを作った場合
				}
				else {
					// A source that cannot be found shows an error and returns before any entity
					// is created.
					Message.Error("既存のビューが求められません。");
					System.GC.KeepAlive(this);
					return;
				}
			}

			// Tail shared by all three branches; every path that reaches it has assigned entity.
			entity.SaveOffsetByCurrentScrollPosition();

			var errors = new System.Collections.Specialized.StringCollection();
			// CheckParameters collects messages into errors; on failure the messages are shown and
			// the pending updates are cancelled instead of flushed.
			if(entity.CheckParameters(errors)) {
				FlushUpdateEntities();
			}
			else {
				Message.Error(errors);
				CancelUpdateEntities();
			}

			// Sorting and the panel refresh run even after a cancel, so the panel lists the
			// layout's viewports as they are now.
			p1.Layout.ViewportList.Sort();
			panel.SetupViewport(LayoutOrder, Layouts, Viewports);

			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Measures are created first, then route-information texts, all attached to the given
		/// viewport.
		/// </summary>
		void CreateSleeveCheckEntities(SearchItemOfSleeveCheck itemOfSleeveCheck, Viewport viewport)
		{
			CreateDrawMeasureEntities(itemOfSleeveCheck, viewport);
			CreateRouteInfomationTexts(itemOfSleeveCheck, viewport);
		}

		/// <summary>
		/// For each measure with a non-empty vector and at least two draw points, one Measure
		/// entity is made per consecutive pair of points, so four draw points give three entities.
		/// </summary>
		void CreateDrawMeasureEntities(SearchItemOfSleeveCheck itemOfSleeveCheck, Viewport viewport)
		{
			RubberCreateItemOfMeasure measure;
			
			for(int i = 0; i < itemOfSleeveCheck.MeasureCount; i++) {
				measure = itemOfSleeveCheck.get_Measure(i);

				Point vector = measure.MeasureVector;
				if(!vector. IsEmpty()&&measure.DrawPointsCount()>=2) {
					for(int pointIndex = 0; pointIndex < measure.DrawPointsCount() - 1; pointIndex ++) {
						Point ptm = measure.MeasurePoint;
						Point n = itemOfSleeveCheck.ViewportBarNormal;
						var entity = CreateMeasureEntity(vector, n, ptm, measure.get_DrawPoint(pointIndex), measure.get_DrawPoint(pointIndex + 1));

						SetMeasureParameter(entity, viewport);
					}
				}
			}
		}

		/// <summary>
		/// The center is the midpoint of the two link points projected onto the line through
		/// measurePoint along vector. Drag points are linked only to non-external entities
		/// (ExternalID 0) that can be found.
		/// </summary>
		ValleLia.Entities.General.Measure CreateMeasureEntity(Point vector, Point normal, Point measurePoint, LinkagePoint p0, LinkagePoint p1)
		{
			var ptm = measurePoint + vector;
			ValleLia.Math.Line li = new ValleLia.Math.Line(measurePoint, ptm);

			var entity = CreateEntity(typeof(ValleLia.Entities.General.Measure)) as ValleLia.Entities.General.Measure;

			entity.Vector = vector;
			entity.Normal = normal;

			Point pt1 = p1.LinkPoint;
			Point pt0 = p0.LinkPoint;
			Point center = (pt0 + pt1) / 2;
			entity.Center = center;
			Point r = entity.Center;
			Point ptn = li.Project(r);
			entity.Center = ptn;

			Point d0 = p0.LinkPoint;
			entity.DragPoint0 = d0;

			Point d1 = p1.LinkPoint;
			entity.DragPoint1 = d1;

			var l0 = p0.LinkageID;
			if(l0.ExternalID == 0) {
				var id0 = p0.LinkageID;
				var lidm = FindEntity(id0.EntityID);
				if(lidm != null) {
					entity.AddLink_DragPoint0(lidm, p0.ParameterKey);
				}
			}

			var l1 = p1.LinkageID;
			if(l1.ExternalID == 0) {
				var id1 = p1.LinkageID;
				var lid1 = FindEntity(id1.EntityID);
				if(lid1 != null) {
					entity.AddLink_DragPoint1(lid1, p1.ParameterKey);
				}
			}

			System.GC.KeepAlive(this);
			return entity;
		}

		/// <summary>
		/// Applies fixed sleeve-mode styling: the font family from GetTextFormatSetting, size 4 at
		/// ratio 0.8, filled-circle ends and a layer looked up by name.
		/// </summary>
		void SetMeasureParameter(ValleLia.Entities.General.Measure entity, Viewport viewport)
		{
			entity.SetCommonMode(null, viewport, ModelMode.Sleeve);

			var settings = GetTextFormatSetting();
			entity.FontName = settings.FamilyName;
			entity.Bold = false;
			entity.Italic = false;
			entity.FontSize = 4;
			entity.FontRatio = 0.8;
			entity.VerticalMargin = 0;
			entity.CharVacancy = 0;
			entity.DigitNumber = 0;
			entity.TextShowZero = false;
			entity.TextCommaOff = false;
			entity.Gap = 2;
			entity.Offset = 2;
			entity.ArrowTypeS = StringConvert.ToEnum<EdgeMark.Type>("FillCircle");
			entity.ArrowTypeE = StringConvert.ToEnum<EdgeMark.Type>("FillCircle");
			entity.ArrowW = 1.6f;
			entity.ArrowL = 3f;
			entity.ArrowD = 0.8f;
			entity.StandardScale = 50;
			entity.Background = false;
			entity.Billboard = false;

			entity.LayerID = GetLayerID("寸法線");
			entity.PenColor = 0;
			entity.PenWidth = 1;
			entity.PenPattern = 1;

			var p0 = entity.DragPoint0;
			var mp0 = entity.MeasurePoint0;
			// A drag handle is hidden when its drag point lies near the matching measure point.
			if(mp0.IsNear(p0)) {
				entity.HideDrag0 = true;
			}
			var p1 = entity.DragPoint1;
			var mp1 = entity.MeasurePoint1;
			if(mp1.IsNear(p1)) {
				entity.HideDrag1 = true;
			}

			System.GC.KeepAlive(this);
		}

		void CreateRouteInfomationTexts(SearchItemOfSleeveCheck itemOfSleeveCheck, Viewport viewport)
		{
			// One text per route item; the null returned for a missing entity or empty text is
			// ignored.
			for(int i = 0; i < itemOfSleeveCheck.RouteInfomationTextCount; i++) {
				var item = itemOfSleeveCheck.get_RouteInfomationText(i);

				var textPoint = item.TextPoint;
				var point = item.EntityPoint.LinkPoint;
				var entityID = item.EntityPoint.LinkageID;
				CreateRouteInfomationText(entityID, point, textPoint, viewport);
			}

			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Returns null when the linked entity or the viewport is missing, when no lead-line entity
		/// was registered, or when the generated text is empty, in which case the entity is deleted
		/// first.
		/// </summary>
		RouteInfomationText CreateRouteInfomationText(EntityKey entID, Point entPoint, Point textPoint, Viewport viewport)
		{
			var ent = FindEntity(entID.ExternalID, entID.EntityID);
			if((ent != null) && (viewport != null)) {
				var entity = CreateEntity(typeof(RouteInfomationText)) as RouteInfomationText;

				entity.SetCommonMode(null, viewport, ModelMode.Sleeve);

				entity.TextPositionLocked = false;
				entity.AutoResizeOfOffset = false;
				entity.CustomizedBaseFloorName = "";
				entity.HaveLine = true;
				entity.ArrowType = EdgeMark.Type.None;
				entity.ArrowW = 2;
				entity.ArrowL = 3;
				entity.ArrowD = 1.5f;
				entity.BaseAngleMode = RouteInfomationText.BaseAngleModeType.Manual;
				entity.Decoration = ValleLia.Primitives.Text.DecorationType.Box;
				entity.DecorationSize = 10;
				entity.TextPositionLocked = false;
				entity.Tentative = false;

				var settings = GetTextFormatSetting();
				entity.FontName = settings.FamilyName;
				entity.Bold = false;
				entity.Italic = false;
				entity.Size = 4;
				entity.FontRatio = 0.8;
				entity.LineVacancy = 0;
				entity.CharVacancy = 0;
				entity.VerticalMargin = 0;
				entity.HorizontalMargin = 0;
				entity.StandardScale = 50;
				entity.Background = false;
				entity.Placement = ValleLia.Drawing.Text.Alignment.LeftTop;
				entity.BaseAlignment = ValleLia.Drawing.Text.Alignment.Center;
				entity.BaseAlignmentManualed = false;

				entity.PenColor = 0;
				entity.PenWidth = 0;
				entity.PenPattern = 0;
				entity.AutoResizeOfOffset = false;

				entity.Lateral = false;
				entity.TextType = ValleLia.Primitives.Text.DrawingType.Text;
				entity.DuctLead = RouteInfomationText.DuctLeadType.Center;

				var eEnt = ent as ValleLia.Entities.Entity;
				
				entity.OriginFormat = "{#Link#}:{#EntityID/#}:FormatedString.FormatedSize:a:サイズ{#/Link#}";

				entity.AddLeadLineEntity(ent.ExternalID, ent.ID, entPoint);

				// Internal entities lend their own layer ID; external ones get a layer resolved
				// from the external entity's layer.
				if(eEnt.ExternalID == 0) {
					entity.LayerID = eEnt.LayerID;
				}
				else {
					entity.LayerID = GetLayerIDBasedExternalEntityLayer(eEnt.ExternalID, eEnt.ID);
				}

				if((entity.LeadLineEntIDs != null) && (entity.LeadLineEntIDs.Count != 0)) {
					// Normal and direction start as Z and X on paper and are converted into model
					// space by the viewport.
					var n = ValleLia.Math.Point.ZVector;
					entity.Normal = n;
					var r = ValleLia.Math.Point.XVector;
					entity.Vector = r;

					var endep0 = entity.Normal;
					var newendep0 = viewport.VectorToModel(endep0);
					entity.Normal = newendep0;
					var endep1 = entity.Vector;
					var newendep1 = viewport.VectorToModel(endep1);
					entity.Vector = newendep1;

					var rit = ent as ValleLia.Entities.IRouteInfomation;
					if(rit != null) {
						Point originalProjectPoint = new Point();
						Point entityStartPoint = new Point();
						Point entityEndPoint = new Point();
						// For route entities, the link point is projected onto the plane through
						// the route base point, then onto the projected route line, and the
						// resulting fraction is applied to the real 3D route.
						var pointAdd = rit.GetRouteInfomationBasePoint(false) + ent.ExternalBasePoint;
						var ri = ent as ValleLia.Entities.IRoute;
						if(ri != null) {
							entityStartPoint = ValleLia.Math.Plane.Project(pointAdd, viewport.Normal, ri.StartPoint + ent.ExternalBasePoint);
							entityEndPoint = ValleLia.Math.Plane.Project(pointAdd, viewport.Normal, ri.EndPoint + ent.ExternalBasePoint);
						}
						
						// A route that runs parallel to the viewport normal is seen end-on, so the
						// base point is used directly.
						if(!(entityEndPoint - entityStartPoint).IsParallel(viewport.Normal)) {
							var projQ = ValleLia.Math.Plane.Project(pointAdd, viewport.Normal, entPoint);
							originalProjectPoint = ValleLia.Math.Line.Project(entityStartPoint, entityEndPoint, projQ);
							// pitch is the position along start to end; Lerp from p1 (start) to p0
							// (end) maps it back, so pitch 0.25 lands a quarter of the way from
							// start to end.
							var pitch = ValleLia.Math.Line.GetProjectInterpolater(entityStartPoint, entityEndPoint, originalProjectPoint);
							var p0 = ri.EndPoint + ent.ExternalBasePoint;
							var p1 = ri.StartPoint + ent.ExternalBasePoint;
							originalProjectPoint = ValleLia.Math.Line.Lerp(p1, p0, pitch);
						}
						else {
							originalProjectPoint = pointAdd;
						}
						entity.SetOffset(originalProjectPoint);
					}
					else {
						entity.SetOffset(entPoint);
					}

					// The text offset is the vector from the base point to textPoint, flattened on
					// paper by zeroing Z and returned to model space, so the text stays in the
					// viewport plane.
					Point basePoint = entity.BasePoint;
					Point textOffSet = textPoint - basePoint;
					textOffSet = viewport.VectorToPaper(textOffSet);
					textOffSet.Z = 0;
					textOffSet = viewport.VectorToModel(textOffSet);

					entity.Offset = textOffSet;
					
					entity.UpdateRouteData();

					entity.UpdateAlignment();
					entity.AutoAdjustment = true;

					entity.SortLeadLineEntity();

					entity.TextPositionLocked = false;

					// An empty generated string leaves nothing to show, so the entity is deleted
					// and null is returned.
					if(string.IsNullOrEmpty(entity.String)) {
						entity.Delete();
						entity = null;
					}

					System.GC.KeepAlive(this);
					return entity;
				}
				System.GC.KeepAlive(this);
				return null;
			}
			System.GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// Loads the ConduitPipe text format from the command settings; if that fails, reads an
		/// index from the default settings, with 0 passed as the fallback, and loads the indexed
		/// default format.
		/// </summary>
		TextFormatSetting GetTextFormatSetting()
		{
			TextFormatSetting settings = new TextFormatSetting();
			string headerpath = "Cmd.TextCreatePanelFormat." + TextCreatePanelFormat1.TextFormatTypes.ConduitPipe.ToString() + ".";
			if(!settings.Load(headerpath, Settings)) {
				int id = (int)TextCreatePanelFormat1.TextFormatTypes.ConduitPipe;

				var idpath = "Default.TextFormatSettings.Index." + ((TextCreatePanelFormat1.TextFormatTypes)id).ToString();
				int i = Application.Settings.GetInt32(idpath, 0);
				var rootpath = "Default.TextFormatSettings." + i.ToString() + ".";
				settings.Load(rootpath, Application.Settings);
			}
			System.GC.KeepAlive(this);
			return settings;
		}

		/// <summary>
		/// One-click mode applies only when copying an existing view (no bar source, not NewMode)
		/// without size selection; picked points are cleared in every case and the operation
		/// message follows the mode.
		/// </summary>
		void ResetSelectItem()
		{
			selectPoint.Clear();
			if((viewportBar == null) && !panel.NewMode && !panel.SizeSelectMode) {
				oneClickMode = true;
				OperationMessage = "ビューを作成する位置を指定します";
			}
			else {
				oneClickMode = false;
				OperationMessage = "ビューを作成する範囲を指定します";
			}
		}

		/// <summary>
		/// Changing the size selection mode switches between one-click and two-point selection, and
		/// discards any point already picked.
		/// </summary>
		void ChangedSizeSelectMode(object sender, System.EventArgs e)
		{
			ResetSelectItem();
		}
	}
}
