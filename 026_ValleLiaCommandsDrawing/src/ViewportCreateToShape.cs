/*
 * Converts the contents of an existing viewport into plain entities and places them, inside a new
 * viewport entity, at a point the user picks on a layout. OnInitialize takes the source viewport
 * from the command arguments, copies its properties into fields, and sets up the panels, point
 * selection and a rubber rectangle. While the pointer moves, OnMovePoint sizes and positions that
 * rectangle. On confirmation, OnSelectChangedPoint explodes the source viewport, builds the new
 * viewport from the rectangle and the copied fields, groups the results and either flushes or
 * cancels every pending change. OnBack and OnEnter discard pending updates before leaving.
 */
using System;
using System.Collections.Specialized;
using System.Collections.Generic;
using System.Drawing;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using DC = ValleLia.Entities.Drawing;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.Drawing
{
	using Primitives = ValleLia.Primitives;

	public class ViewportCreateToShape : Command
	{
		private ViewportCreateToShapePanel panel;
		private ViewportPrintPanel panelPrint;
		private Viewport viewportBar;
		private SelectPoint selectPoint;

		/// <summary>描画用アイテム</summary>
		private RubberOfPrimitive rubberItem;
		private Primitives.Rectangle rubberRectangle;

		/// <summary>追加分のエンティティを格納</summary>
		private DbEntities entities2D;

		/// <summary>親ビューの特性を取得</summary>
		private System.Drawing.RectangleF vpRange;

		/// <summary>
		/// Properties copied from the source viewport in OnInitialize. CreateViewportEntity copies
		/// most of them onto the new viewport, and ConvertToShape uses the two matrices to flatten
		/// base points.
		/// </summary>
		private View vpView;
		private double vpScale;
		private double vpGridPitch;
		private Point vpGridOrigin;
		private Point vpCenter;
		private bool vpEnabledPlanBasePoint;
		private bool vbEnabledFloorHeightLine;
		private Matrix vbTransformMatrix;
		private Matrix vbTransformReverseMatrix;

		/// <summary>
		/// The same key goes to AddLayerPanel and SetLayerInitial, so the layer panel and the
		/// initial layer setting stay tied to one key.
		/// </summary>
		private const string LayerInitialKey = "アラウンドビュー\\ビューの作成(汎用図形に変換)\\";

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ViewportCreateToShape()
		{
		}

		/// <summary>
		/// ビューから，汎用図形のビュー画像を作成します。
		/// <para>(引数) /viewport:184123</para>
		/// </summary>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
		{
			selectEntity.Clear();

			// args[1] must hold the source viewport ID. When no viewport has that ID, returning
			// false stops the command before any panel is built.
			this.viewportBar = this.Viewports[StringConvert.ToUInt32(args[1])];
			if(this.viewportBar == null) return false;

			Viewport viewport = this.viewportBar;

			this.vpRange = viewport.Range;
			this.vpCenter = viewport.Center;
			this.vpView = viewport.View;
			viewport = this.viewportBar;
			this.vpScale = viewport.Scale;
			this.vpGridPitch = viewport.GridPitch;
			this.vpGridOrigin = viewport.GridOrigin;
			viewport = this.viewportBar;
			this.vpEnabledPlanBasePoint = viewport.EnabledPlanBasePoint;
			this.vbEnabledFloorHeightLine = viewport.EnabledFloorHeightLine;
			this.vbTransformMatrix = viewport.TransformMatrix;
			this.vbTransformReverseMatrix = this.viewportBar.TransformReverseMatrix;


			this.AddLayerPanel(LayerPanelValueType.Layer | LayerPanelValueType.PenColor, LayerInitialKey);

			ViewportCreateToShapePanel panel = new ViewportCreateToShapePanel(this, this.viewportBar);
			this.panel = panel;
			this.AddPanel(panel, 20);

			ViewportPrintPanel panelPrint = new ViewportPrintPanel(this, ViewportPrintPanel.CallerType.ViewportCreateToShape);
			this.panelPrint = panelPrint;
			this.AddPanel(panelPrint);

			SelectPoint selectPoint = new SelectPoint();
			this.selectPoint = selectPoint;
			selectPoint.CheckLayerAndBaseFloor = true;
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.Viewport;


			// The rubber rectangle lies in the XY plane, with normal Z and direction X.
			// OnMovePoint sets its size and position on every pointer move.
			this.rubberItem = new RubberOfPrimitive();
			Color color = Application.SystemColors.Rubber;
			this.rubberItem.SetFixColor(color);
			Primitives.Rectangle primitive = new Primitives.Rectangle();
			this.rubberRectangle = primitive;
			primitive.PenColor = 7;
			primitive.PenWidth = 1;
			primitive.PenPattern = 1;
			primitive.Shape.Normal = ValleLia.Math.Point.ZVector;
			primitive.Shape.Vector = ValleLia.Math.Point.XVector;
			this.rubberItem.Add(primitive);
			this.AddRubberItem(this.rubberItem);

			return true;
		}

		/// <summary>
		/// コマンドが開始された時
		/// </summary>
		public override void OnStart()
		{
			this.SetLayerInitial(LayerInitialKey);

			this.SelectItem = selectPoint;

			this.SetOperationMessage();
			ViewportCommand.AddAdditionalPointOfViewOnLayout(ref selectPoint, this.CurrentLayout);
		}

		/// <summary>
		/// 見えなってゴミが残るので・・・アップデートは行わない
		/// </summary>
		public override void OnBack()
		{
			// Pending entity updates are cancelled first. If this command has already flushed
			// anything, Undo reverts it; otherwise the command just ends.
			this.CancelUpdateEntities();
			if(this.FlushCount > 0){
				this.Undo();
			}else{
				this.CommandEnd();
			}
		}

		/// <summary>
		/// 取消しステータスをセットする
		/// </summary>
		/// <param name="status"></param>
		public override void OnBackStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// 見えなってゴミが残るので・・・アップデートは行わない
		/// </summary>
		public override void OnEnter()
		{
			this.CancelUpdateEntities();
			this.CommandEnd();
		}

		/// <summary>
		/// OK・実行ステータスをセットする
		/// </summary>
		/// <param name="status"></param>
		public override void OnEnterStatus(CommandStatus status)
		{
			status.Enabled = true;
		}

		/// <summary>
		/// ビューポイント選択の移動時
		/// </summary>
		public override void OnMovePoint(SelectedPoint tempItem)
		{
			this.rubberItem.Visible = true;
			this.rubberItem.LayoutID = tempItem.Layout.ID;

			// Width and height are reset to the source range on each move before scaling, so the
			// factor is not applied again to an already scaled size.
			this.rubberRectangle.Shape.Width = this.vpRange.Width;
			this.rubberRectangle.Shape.Height = this.vpRange.Height;
			// The factor is 1/vpScale × 1/panel.Scale. For example, a range width of 200 with
			// vpScale 2 and panel scale 50 gives 200 × 0.5 × 0.02 = 2.
			double scale = 1.0 / this.panel.Scale;
			this.rubberRectangle.Shape.Scale(1.0 / this.vpScale * scale);

			Primitives.Rectangle primitive = this.rubberRectangle;
			// The centre is shifted half a width right and half a height down from the pointer.
			// The picked point therefore becomes the corner with the smallest X and largest Y,
			// which matches the range that CreateViewportEntity builds.
			Point point = new Point(primitive.Shape.Width * 0.5 + tempItem.Point.X, tempItem.Point.Y - primitive.Shape.Height * 0.5, 0);
			this.rubberRectangle.Shape.Center = point;

			this.SetRedrawRubber();
		}

		/// <summary>
		/// ビューポイント選択の外に出た時
		/// </summary>
		public override void OnLeavePoint()
		{
			RubberOfPrimitive rubber = this.rubberItem;
			if(rubber.Visible){
				rubber.Visible = false;
				this.SetRedrawRubber();
			}
		}

		/// <summary>
		/// ビューポイントを確定した時
		/// </summary>
		public override void OnSelectChangedPoint()
		{
			Application.WaitCursor.Start();

			// Conversion must run before the viewport entity is created and before the frame is
			// added, because both of those append to entities2D, which ConvertToShape replaces.
			this.ConvertToShape();

			DC.Viewport viewport = this.CreateViewportEntity();
			if(this.panel.Frame){
				this.AddFrameToEntities2D(viewport);
			}

			// Grouping runs after the optional frame is added, so the frame belongs to the same
			// group as the converted entities.
			this.Grouping(this.entities2D);

			this.HiddenLayerExcludeRibbon(viewport);

			StringCollection errs = new StringCollection();
			// If the new viewport fails its checks, all pending updates are cancelled, including
			// the converted entities, and the errors are shown. Either way, the selection is
			// cleared and the command ends.
			if(viewport.CheckParameters(errs)){
				this.RemoveNewEntitiesToViewportBar();
				this.FlushUpdateEntities();
			}else{
				Application.Message.Error(errs);
				this.CancelUpdateEntities();
			}

			this.selectPoint.Clear();
			Application.WaitCursor.End();

			this.CommandEnd();
		}

		/// <summary>
		/// レイアウト
		/// </summary>
		public override void OnCurrentLayoutChanged()
		{
			ViewportCommand.AddAdditionalPointOfViewOnLayout(ref selectPoint, this.CurrentLayout);
		}

		#region private
		/// <summary>
		/// 汎用図形に変換
		/// </summary>
		private void ConvertToShape()
		{
			// IsCreateToShape stays true only for the duration of Explode2DEntity and is reset
			// right after it.
			this.viewportBar.IsCreateToShape = true;

			// 自動の非表示線が描かれていたら
			// 目的ビューポイントではない可能性があるので消す
			Viewport viewport = this.viewportBar;
			// When automatic hidden lines are present, they are cleared and rebuilt for this
			// viewport before it is exploded.
			if(viewport.AutoHiddenLine){
				viewport.ClearAutoHiddenEntities();
				uint viewportID = this.viewportBar.ID;
				this.Database.Document.UpdateAutoHiddenLines(viewportID, UpdateAutoHiddenLinesMode.Default);
			}

			// 分解して汎用図形化
			Dictionary<uint, CuttingLayoutInfoForExport2D> infos = new Dictionary<uint, CuttingLayoutInfoForExport2D>();
			string viewportName = "__dummyViewportName";
			DbEntities explodeEntities = this.Explode2DEntity(this.viewportBar, uint.MaxValue, viewportName, Application.Info.Version, true, infos);
			this.viewportBar.IsCreateToShape = false;

			uint layerID = this.GetLayerID();
			string shapeName = this.panel.ViewName;

			this.entities2D = new DbEntities();
			// Items that are not DbEntity, or that are disabled, are skipped. A DbEntity that is
			// not an Entity is also never added to entities2D.
			foreach(Object obj in explodeEntities){
				DbEntity dbEntity = obj as DbEntity;
				if(dbEntity == null) continue;
				if(!dbEntity.IsStatusEnable) continue;

				Entity entity = dbEntity as Entity;
				if(entity != null){
					// The base point goes into the viewport's frame, its Z is zeroed, and it comes
					// back through the reverse matrix. This projects the point onto the viewport's
					// plane.
					Point p = entity.BasePoint;
					p *= vbTransformMatrix;
					p.Z = 0;
					p *= this.vbTransformReverseMatrix;
					entity.BasePoint = p;
					entity.LayerID = layerID;
					if(this.panel.ColorByLayer){
						// When ColorByLayer is set, the pen colour is forced to 0 on every
						// converted entity.
						entity.PenColor = 0;
					}
					CommonEntity commonEntity = entity as CommonEntity;
					if(commonEntity != null){
						commonEntity.ViewportName = shapeName;
					}
					// Entities that fail CheckParameters are deleted instead of being kept.
					if(entity.CheckParameters(null)){
						entities2D.Add(entity);
					}else{
						entity.Delete();
					}
				}
			}
			viewport = this.viewportBar;
			this.Database.SetUpdateDrawEntity(viewport.LayoutID);
		}

		/// <summary>
		/// 枠線を追加
		/// </summary>
		/// <param name="viewport">ビューポイント</param>
		private void AddFrameToEntities2D(DC.Viewport viewport)
		{
			// The rubber rectangle is mapped into the new viewport's model coordinates: the
			// viewport offset is subtracted, the size is divided by the viewport scale, and the
			// reverse transform is applied.
			Viewport vp = this.Viewports[viewport.ID];
			ValleLia.Math.Rectangle rectangle = this.rubberRectangle.Shape;
			rectangle.Center -= vp.Offset;
			rectangle *= 1.0 / vp.Scale;
			rectangle *= vp.TransformReverseMatrix;
			
			ValleLia.Entities.General.Rectangle newRectangle = this.CreateEntity(typeof(ValleLia.Entities.General.Rectangle)) as ValleLia.Entities.General.Rectangle;
			newRectangle.LayoutID = viewport.LayoutID;
			newRectangle.LayerID = this.GetLayerID();
			newRectangle.Normal = vp.Normal;
			newRectangle.Vector = vp.Vector;
			newRectangle.BasePoint = rectangle.Center;
			newRectangle.Height = rectangle.Height;
			newRectangle.Width = rectangle.Width;
			newRectangle.PenColor = 0;
			newRectangle.PenWidth = 22;
			newRectangle.PenPattern = 1;

			// The frame is set up in group mode for the new viewport's layout and viewport before
			// it joins entities2D.
			newRectangle.SetCommonMode(this.Layouts[viewport.LayoutID], this.Viewports[viewport.ID], ModelMode.InGroup);

			this.entities2D.Add(newRectangle);
		}

		/// <summary>
		/// Viewportエンティティの生成
		/// </summary>
		private DC.Viewport CreateViewportEntity()
		{
			// This requires at least one confirmed point in selectPoint, which holds once
			// OnSelectChangedPoint has been reached.
			SelectedPoint selPt = this.selectPoint[0];
			RectangleF range = this.rubberRectangle.Shape.GetRangeOnXY();
			range.X = (float)selPt.Point.X;
			// The range origin is the picked X and the picked Y minus the height. This yields the
			// same area that OnMovePoint drew below and to the right of the pointer.
			range.Y = (float)(selPt.Point.Y - range.Height);

			DC.Viewport newViewport = this.CreateEntity(typeof(DC.Viewport)) as DC.Viewport;
			newViewport.LayoutID = selPt.Layout.ID;
			string str = "(レイアウト名と同じ)";
			// The placeholder entry in the name list is stored as an empty name.
			if(this.panel.ViewName == str){
				newViewport.Name = "";
			}else{
				newViewport.Name = this.panel.ViewName;
			}
			newViewport.Range = range;
			// The panel shows a denominator, so a value of 50 becomes a viewport scale of 0.02.
			newViewport.Scale = 1.0 / this.panel.Scale;
			newViewport.View = this.vpView;
			newViewport.Center = this.vpCenter;
			// One more than the layout's largest sort number places the new viewport after all
			// existing ones.
			newViewport.SortNo = selPt.Layout.ViewportList.GetMaximumSortNo() + 1;
			newViewport.GridPitchPaperMode = false;
			newViewport.GridPitch = this.vpGridPitch;
			newViewport.GridOrigin = this.vpGridOrigin;
			newViewport.EnabledPlanBasePoint = this.vpEnabledPlanBasePoint;
			newViewport.EnabledFloorHeightLine = this.vbEnabledFloorHeightLine;
			newViewport.EnabledGrid = false;

			newViewport.ImportPrintSetting(this.panelPrint.NewPrintSetting);

			newViewport.SetAutoHiddenLineFromSettings();

			return newViewport;
		}

		/// <summary>
		/// 作成したビューポイントの非表示レイヤを実行前のリボンと一致させる
		/// </summary>
		/// <remarks>新規作成時はリボンで非表示にしてたレイヤが，全てのビューポイントから消えてるのでこれを実施しないと戻せない</remarks>
		void HiddenLayerExcludeRibbon(DC.Viewport viewport)
		{
			uint currentLayerID = this.GetLayerID();

			// 編集中の文書の各レイヤ
			Mask mask = viewport.LayerMask;
			foreach(Layer layer in this.Layers.LayerCollection){
				mask.set_Display(layer.ID, layer.ID == currentLayerID? true : false);
			}
			viewport.LayerMask = mask;

			// 参照文書の各レイヤ
			if(!viewport.IsExternal && this.ExternalReferenceDatabases != null){
				ExternalMask masks = viewport.ExternalLayerMask;
				foreach(ExternalReferenceDatabases.Item item in this.ExternalReferenceDatabases){
					Mask m = masks.GetMask(item.Database.ExternalID);
					foreach(Layer layer in item.Database.Layers.LayerCollection){
						m.set_Display(layer.ID, false);
					}
				}
				viewport.ExternalLayerMask = masks;
			}
		}

		/// <summary>
		/// オペレーションメッセージをセットする
		/// </summary>
		private void SetOperationMessage()
		{
			this.OperationMessage = "ビューを作成する基準点を指定します。";
		}
		#endregion
	}
}
