/*
 * Runs an interactive command that places stand pipe marks at points the user picks, one mark per
 * picked point. OnInitialize builds the option panels and the point selector, and OnStart hands
 * that selector to the host. While the cursor moves, CreateMark discards the pending entities and
 * rebuilds a mark at every picked point plus one at the cursor, which serves as the preview.
 * OnEnter rebuilds without the cursor mark and flushes the result. With the lead-line option off,
 * a single pick commits at once; with it on, picks accumulate until Enter.
 */
using System;
using System.Collections.Generic;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Point = ValleLia.Math.Point;


namespace ValleLia.Commands.Facility {
	public partial class StandPipeMarkManualCreate : Command {

		/// <summary>
		/// Option panels shared with CreateMark: panel supplies the length and the arrow shape,
		/// size and angle; panel2 supplies the purpose, the arrow direction and the lead-line
		/// switch; panelFormat holds the drawing scale and the text format.
		/// </summary>
		private StandPipeMarkCreatePanel panel = null;
		private StandPipeMarkManualCreatePanel panel2 = null;
		private SelectPoint selectPoint = null;
		private TextCreatePanelFormat1 panelFormat = null;
		private StandPipeMarkManualCreateTextPanel panel5 = null;
		private ValleLia.Entities.General.Polyline leaderLine;
		private Viewport viewport = null;
		private bool commandEndFlag = false;
		private bool noUpdateParameters = false;

		private List<StandPipeMarkCreate.StyleInfo> styleInfos;

		/// <summary>
		/// Copy of the last cursor point from OnMovePoint, so PanelChanged can rebuild the preview
		/// at the same place after an option changes.
		/// </summary>
		private SelectedPoint tempItemBak;
		/// <summary>
		/// Set in OnStart; PanelChanged ignores events until then, because the panels are wired in
		/// OnInitialize before the selector is active.
		/// </summary>
		private bool started;

		/// <summary>
		/// Initial layer key, given both to the layer panel here and to SetLayerInitial in OnStart.
		/// </summary>
		private const string LayerInitialKey = "配管･ダクト･電気\\竪管記号\\";

		public StandPipeMarkManualCreate() {
		}
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {

			selectEntity.Clear();

			started = false;

			panel = new StandPipeMarkCreatePanel(StandPipeMarkCreatePanel.MarkCreateMode.Manual, base.Database.Settings);
			String markType = "";
			// The optional mark type comes from the fourth command word; without it the type stays
			// empty.
			if (cmd.Length > 3) {
				markType = cmd[3];
			}
			panel2 = new StandPipeMarkManualCreatePanel(markType);
			panelFormat = new TextCreatePanelFormat1(TextCreatePanelFormat1.TextFormatTypes.AllSize, this);
			panel5 = new StandPipeMarkManualCreateTextPanel();
			panel2.PanelChanged += new EventHandler(this.PanelChanged);
			panel5.PanelChanged += new EventHandler(this.PanelChanged);

			noUpdateParameters = false;

			// Only the type "Duct" uses the viewport layer panel; an empty or any other type uses
			// the default viewport layer.
			if (markType == "Duct") {
				base.AddLayerPanel(LayerPanelValueType.ViewportLayer, LayerInitialKey);
			}
			else {
				base.AddLayerPanel(LayerPanelValueType.DefaultViewportLayer, LayerInitialKey);
			}
			base.AddDesignPanel(DesignPanelValueType.Facility, true, true, true, false, false);

			// The loop body runs once; the break only skips filling the purpose list when no
			// Purpose entities are found.
			do {
				DbEntities dbEntities= base.FindEntities(typeof(Purpose));
				if (dbEntities != null) {
					panel2.AddPurposeComboBox(dbEntities);
				}
				else {
					break;
				}
			} while (false);

			panelFormat.TextSettingSpuitClicked += new EventHandler( OnTextSettingSpuitClicked );

			base.AddPanel(panel2, 20);
			base.AddPanel(panel5, 20);
			base.AddPanel(panel, 20);
			base.AddPanel(panelFormat, 10);
			base.AddHeightPanel("StandPipeMark");

			selectPoint = new SelectPoint();
			selectPoint.CheckLayerAndBaseFloor = true;
			selectPoint.SelectMode = SelectPoint.SelectModeFlags.Entity;

			tempItemBak = new SelectedPoint();

			return true;
		}
		public override void OnStart() {
			if (panel2.LeadLine) {
				OperationMessage = "引出し線の頂点を指定して、右クリックの｢確定（Enter）｣を選択します";
			}
			else {
				OperationMessage = "竪管記号の記入位置を指定します。";
			}

			SelectItem = selectPoint;
			selectPoint.SetBasePoint();

			if (selectPoint.Panel != null) {
				string s = "30";

				selectPoint.Panel.AnglePitch = s;
				selectPoint.Panel.LengthPitchModel = 0.0;
			}

			started = true;

			// Subscribed here rather than in OnInitialize; switching lead-line mode then clears
			// the picked points through LeadLineChanged.
			panel2.LeadLine_CheckedChanged += new EventHandler(LeadLineChanged);

			SetLayerInitial(LayerInitialKey);
		}
		public override void OnEnd() {
			selectPoint.Clear();

			GC.KeepAlive(this);
		}
		public override void OnModeChanged() {
			selectPoint.Clear();
			selectPoint.SetBasePoint();

			GC.KeepAlive(this);
		}
		public override void OnEnter() {

			// Enter with no picked points ends the command; OnEnterStatus keeps Enter enabled for
			// that case.
			if (selectPoint.Count == 0) {
				CommandEnd();
				return;
			}
			// Marks are committed only when the layer and floor check returns zero; otherwise the
			// picked points stay and nothing is written.
			if (CheckLayerIDAndFloor(null) == 0) {
				// Rebuilds the marks at the picked points only, without a cursor mark, before
				// FlushUpdateEntities writes them.
				CreateMark(null);
				FlushUpdateEntities();
				Invalidate();

				selectPoint.Clear();
				selectPoint.SetBasePoint();

				if (panel2.LeadLine) {
					OperationMessage = "引出し線の頂点を指定して、右クリックの｢確定（Enter）｣を選択します";
				}
				else {
					OperationMessage = "竪管記号の記入位置を指定します。";
				}
			}
		}
		public override void OnEnterStatus(CommandStatus status) {
			int c;

			// Enter is disabled exactly when one point is picked: with zero points it ends the
			// command, and with two or more it commits. For example, in lead-line mode Count is 1
			// after the first vertex, so a second vertex must be picked before confirming.
			if (selectPoint.Count == 1) {
				c = 0;
			}
			else {
				c = 1;
			}

			status.Enabled = (c != 0);

			GC.KeepAlive(this);
		}
		public override void OnBack() {
			// Pending preview entities are dropped first; then Back undoes the last flush if any
			// was made, and otherwise ends the command.
			CancelUpdateEntities();

			if (FlushCount > 0) {
				Undo();
			}
			else {
				CommandEnd();
			}
		}
		public override void OnBackStatus(CommandStatus status) {
			status.Enabled = true;

			GC.KeepAlive(this);
		}
		public override void OnShownContextForm(ContextForm contextForm) {
			// The context panel edits the same panel2 and panel5 instances, so changes made there
			// act directly on this command's options.
			StandPipeMarkManualCreateContextPanel panel = new StandPipeMarkManualCreateContextPanel(panel2, panel5);

			contextForm.Panel = panel;

			GC.KeepAlive(this);
		}

		public void ClickContextMenuItem(object sender, EventArgs e) {
			OnEnter();
		}

		public override void OnMovePoint(SelectedPoint tempItem) {

			tempItemBak.Copy(tempItem);

			// Each cursor move rebuilds every picked mark plus one at the cursor.
			CreateMark(tempItem);
			Invalidate();
		}
		public override void OnLeavePoint() {
			// When the cursor leaves, the preview is rebuilt from the picked points only, dropping
			// the cursor mark.
			CreateMark(null);
			Invalidate();
		}
		public override void OnSelectChangedPoint() {
			// There are three cases. With no points, the base point is reset. Without a lead line,
			// the first pick commits at once through OnEnter. With a lead line, the preview is
			// redrawn and the last vertex becomes the base point for the next pick.
			if (selectPoint.Count == 0) {
				selectPoint.SetBasePoint();
			}
			else if (!panel2.LeadLine) {
				OnEnter();
			}
			else {
				CreateMark(null);
				Invalidate();

				int i = selectPoint.Count - 1;
				ref readonly Point p = ref selectPoint[i].Point;
				selectPoint.SetBasePoint(p);
			}

			GC.KeepAlive(this);
		}
		public override void OnOptionSettingsChanged() {
			TextCreatePanelFormat1 textCreatePanel = this.panelFormat;

			if (textCreatePanel != null) {
				textCreatePanel.OnOptionSettingsChanged();
			}
			GC.KeepAlive(this);
		}
		public override bool OnSpuitingEntity(string key, DbEntity entity) {

			// Only general Text and RouteInfomationText entities can be picked with the dropper.
			if (entity is ValleLia.Entities.General.Text) {
				return true;
			}
			else if (entity is RouteInfomationText) {
				return true;
			}

			return false;
		}
		public override void OnSpuitedEntity(String key, DbEntity entity) {

			// Copies font, spacing, margins, style and drawing scale from the picked text into
			// panelFormat; each group is read, changed and written back in one assignment.
			if (key == "TextSetting") {
				ValleLia.Entities.General.Text text = entity as ValleLia.Entities.General.Text;
				if (text != null) {
					// 文字
					TextFormatSetting format;
					format = this.panelFormat.Format;
					format.FamilyName = text.FontName;
					format.TextSize = text.Size;
					format.Magnification = text.FontRatio;
					format.Bold = text.Bold;
					format.Italic = text.Italic;
					format.Space = text.CharVacancy;
					format.LineSpace = text.LineVacancy;
					format.LeftRightMargin = text.HorizontalMargin;
					format.TopBottomMargin = text.VerticalMargin;
					this.panelFormat.Format = format;
					// 文字スタイル
					TextCreatePanelFormat1.TextStyle style;
					style = this.panelFormat.Style;
					style.Background = text.Background;
					style.Billboard = text.TextType == ValleLia.Primitives.Text.DrawingType.ViewPoint ? true : false;	// 視線方向を向く
					style.Vertical = text.Lateral;
					style.Placement = text.Placement;	// 開始位置
					style.BaseAlignment = text.BaseAlignment;
					this.panelFormat.Style = style;
					// 図面縮尺率
					this.panelFormat.StandardScale = text.StandardScale;
				}
				else {
					// 配管・ダクト記号文字(写真小黒板の書式情報も含む)
					RouteInfomationText rtext = entity as RouteInfomationText;
					// Does the same copy for route information text, except BaseAlignment, which
					// keeps its current value.
					if (rtext != null) {
						// 文字
						TextFormatSetting format;
						format = this.panelFormat.Format;
						format.FamilyName = rtext.FontName;
						format.TextSize = rtext.Size;
						format.Magnification = rtext.FontRatio;
						format.Bold = rtext.Bold;
						format.Italic = rtext.Italic;
						format.Space = rtext.CharVacancy;
						format.LineSpace = rtext.LineVacancy;
						format.LeftRightMargin = rtext.HorizontalMargin;
						format.TopBottomMargin = rtext.VerticalMargin;
						this.panelFormat.Format = format;
						// 文字スタイル
						TextCreatePanelFormat1.TextStyle style;
						style = this.panelFormat.Style;
						style.Background = rtext.Background;
						style.Billboard = rtext.TextType == ValleLia.Primitives.Text.DrawingType.ViewPoint ? true : false;   // 視線方向を向く
						style.Vertical = rtext.Lateral;
						style.Placement = rtext.Placement;  // 開始位置
						this.panelFormat.Style = style;
						// 図面縮尺率
						this.panelFormat.StandardScale = rtext.StandardScale;
					}
				}
			}

			// Both dropper buttons are unchecked whatever the key or entity, so the panel leaves
			// its dropper state after every pick.
			this.panelFormat.SelectSpuitChecked = false;
			this.panelFormat.TextSettingSpuitChecked = false;

			GC.KeepAlive(this);
		}
		public override void OnCancelSpuitEntity(String key) {
			this.panelFormat.SelectSpuitChecked = false;
			this.panelFormat.TextSettingSpuitChecked = false;

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Makes the marks again from the start: one at each picked point, and the one under the
		/// cursor when it is given (null: the picked points only).
		/// </summary>
		private void CreateMark(SelectedPoint temp) {
			// CancelUpdateEntities discards the marks from the previous call, so each call starts
			// from nothing and marks do not pile up during cursor moves.
			CancelUpdateEntities();
			for (int i = 0; i < selectPoint.Count; i++) {
				CreateMark(selectPoint[i].Point, selectPoint[i]);
			}
			if (temp != null) {
				CreateMark(temp.Point, temp);
			}
		}

		private void CreateMark(Point point, SelectedPoint sp) {

			StandPipeLance mark = (StandPipeLance)base.CreateEntity(typeof(StandPipeLance));
			// PurposeID comes from panel2; when no purpose is found, the mark keeps the
			// design-panel pattern and gets no code or purpose pen width.
			Purpose purpose = base.FindEntity(panel2.PurposeID) as Purpose;

			mark.LayerID = this.GetLayerID();

			mark.PenColor = DesignPanel.Color;
			mark.PenPattern = DesignPanel.Pattern;
			if (purpose != null) {
				mark.PenWidth = purpose.SinglePenWidth;
				mark.PenPattern = purpose.SinglePenPattern;
				// QuoteCode selects the note text code; otherwise the code parts path is stored,
				// and CodePartsPathMode records which of the two was used.
				if (purpose.QuoteCode) {
					mark.Code = purpose.GetNoteTextCode();
					mark.CodePartsPathMode = false;
				}
				else {
					mark.Code = purpose.CodePartsPath;
					mark.CodePartsPathMode = true;
				}
			}

			if (viewport != null) {
				mark.ViewportName = viewport.Name;
			}

			// StandardScale is set only for model marks; other marks get 0. A negative panel scale
			// means the scale is derived from the view: with TransformScale 0.01 it becomes 1 /
			// 0.01 = 100. The picked point's viewport is tried first, then the owner drawing
			// surface, and 1.0 is used if both are missing or zero; the zero checks keep the
			// division from running on zero.
			if (mark.IsModel) {
				if (panelFormat.StandardScale < 0.0) {
					if (sp != null) {
						Viewport vp2 = sp.Viewport;
						if (vp2 != null && vp2.TransformScale != 0.0) {
							mark.StandardScale = 1.0 / sp.Viewport.TransformScale;
						}
						else if (mark.OwnerDrawingSurface != null && mark.OwnerDrawingSurface.TransformScale != 0.0) {
							mark.StandardScale = 1.0 / mark.OwnerDrawingSurface.TransformScale;
						}
						else {
							mark.StandardScale = 1.0;
						}
					}
					else if (mark.OwnerDrawingSurface != null && mark.OwnerDrawingSurface.TransformScale != 0.0) {
						mark.StandardScale = 1.0 / mark.OwnerDrawingSurface.TransformScale;
					}
					else {
						mark.StandardScale = 1.0;
					}
				}
				else {
					mark.StandardScale = panelFormat.StandardScale;
				}
			}
			else {
				mark.StandardScale = 0.0;
			}
			mark.Point = point;
			mark.Length = panel.Length;
			// Combo index 0 means no arrow, 1 means upstream, and any other index means
			// downstream.
			switch (panel2.ArrowDirection) {
				case 0:
					mark.ArrowDirection = StandPipeLance.StreamType.None;
					break;
				case 1:
					mark.ArrowDirection = StandPipeLance.StreamType.UpperStream;
					break;
				default:
					mark.ArrowDirection = StandPipeLance.StreamType.LowerStream;
					break;
			}
			// The base floor is copied only when the height panel is enabled.
			if (HeightPanel.IsEnabledHeight) { mark.BaseFloor = HeightPanel.BaseFloor; }

			// Shape index 0 is normal, 1 is triangle, and any other index is the leaning triangle.
			switch (panel.ArrowShapeFlag) {
				case 0:
					mark.ArrowShape = StandPipeLance.ArrowType.Normal;
					break;
				case 1:
					mark.ArrowShape = StandPipeLance.ArrowType.Triangle;
					break;
				default:
					mark.ArrowShape = StandPipeLance.ArrowType.TriangleLean;
					break;
			}

			mark.ArrowSize = panel.ArrowSize;
			mark.ArrowAngle = panel.Angle;
			// Both callers pass the SelectedPoint that owns point, so its vector is used directly.
			mark.ArrowVector = sp.Vector;

			GC.KeepAlive(this);
		}

		private void LeadLineChanged(Object sender, EventArgs e) {
			// Switching lead-line mode drops the preview and all picked points and updates the
			// prompt, so points picked in one mode are not reused in the other.
			CancelUpdateEntities();

			if (panel2.LeadLine) {
				OperationMessage = "引出し線の頂点を指定して、右クリックの｢確定（Enter）｣を選択します";
			}
			else {
				OperationMessage = "竪管記号の記入位置を指定します。";
			}

			selectPoint.Clear();
			selectPoint.SetBasePoint();

			GC.KeepAlive(this);
		}

		private void CreateLine(Point s, Point e) {
			ValleLia.Entities.General.Line line;

			line = (ValleLia.Entities.General.Line)CreateEntity(typeof(ValleLia.Entities.General.Line));
			line.StartPoint = s;
			line.EndPoint = e;
			line.LayerID = this.GetLayerID();
			line.PenColor = DesignPanel.Color;
			line.PenWidth = DesignPanel.Width;
			line.PenPattern = DesignPanel.Pattern;
			line.ViewportName = viewport.Name;
			if (HeightPanel.IsEnabledHeight) { line.BaseFloor = HeightPanel.BaseFloor; }

			GC.KeepAlive(this);
		}
		private void PanelChanged(Object sender, EventArgs e) {
			// Rebuilds the preview at the last cursor position so option changes show at once.
			if (started) {
				// 仮表示を再表示
				CreateMark(tempItemBak);
				Invalidate();
			}
		}
		private void OnTextSettingSpuitClicked( object sender, EventArgs e ) {
			string key = "TextSetting";
			this.panelFormat.SelectSpuitChecked = false;
			// Acts as a toggle: clicking again while the TextSetting dropper is active cancels it,
			// and otherwise it starts; the other dropper button is unchecked either way.
			if (this.IsSpuiting( ) && key == this.GetSpuitKey( )) {
				this.CancelSpuit( );
				this.panelFormat.TextSettingSpuitChecked = false;
			}
			else {
				this.StartSpuit( key, "書式を参照する文字を選択します", "Dropper" );
				this.panelFormat.TextSettingSpuitChecked = true;
			}
			GC.KeepAlive(this);
		}
	}
}
