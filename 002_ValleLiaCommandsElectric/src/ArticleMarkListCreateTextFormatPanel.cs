/*
 * Builds an article mark list table entity at a point the user picks, with a panel that holds the
 * table's text format. The command sets up its panels in OnInitialize and starts point picking in
 * OnStart. Each mouse move, and each change in the command's panels, rebuilds a preview table
 * through CreateArticleMarkEntity. A click keeps the preview with FlushUpdateEntities. The table's
 * rows come from entities in a viewport, from all wires and machines, or from a group's info list,
 * depending on the drawing and group IDs held by the main panel. The text format panel loads and
 * saves its format and an Angle value between runs, and a spuit pick can copy the format from
 * existing text.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.IO;

using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;

using ValleLia.Tools;
using SpreadsheetGear;
using ArticleMarkSetting = ValleLia.Entities.Facility.ArticleMarkSetting;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Electric {
	/// <summary>
	/// ArticleMarkListCreate コマンド用 文字書式指定パネル
	/// </summary>
	public class ArticleMarkListCreateTextFormatPanel : UserControl, ICommandChildPanel {
		/// <summary>
		/// The panel's only child control; every property and event of this panel reads, writes or
		/// forwards through it.
		/// </summary>
		private ValleLia.Forms.Controls.TextFormatSettingButton textFormatSettingControls;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Read from Settings under the panel's key prefix plus "Angle" (default 0), written back
		/// in UpdateParameters, and overwritten when a spuit pick finds a plain Text.
		/// </summary>
		public double Angle;

		public ArticleMarkListCreateTextFormatPanel() {
			// この呼び出しは、Windows フォーム デザイナで必要です。
			InitializeComponent();
			// Runs after InitializeComponent, so the child control already exists when the default
			// font is set up.
			Application.DpiHelper.SetupDefaultFont(this);

			Text = "Format of text";
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing ) {
			// components is never assigned in this class, so it stays null here and the null check
			// is what keeps this from throwing.
			if( disposing ) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArticleMarkListCreateTextFormatPanel));
			this.textFormatSettingControls = new ValleLia.Forms.Controls.TextFormatSettingButton();
			this.SuspendLayout();
			// 
			// textFormatSettingControls
			// 
			resources.ApplyResources(this.textFormatSettingControls, "textFormatSettingControls");
			this.textFormatSettingControls.ArchiBalloonATypeName = null;
			this.textFormatSettingControls.ArchiBalloonTypeName = "Plane";
			this.textFormatSettingControls.ArchiBalloonXTypeName = "Plane";
			this.textFormatSettingControls.ArchiBalloonYTypeName = "Plane";
			this.textFormatSettingControls.EnabledBackground = false;
			this.textFormatSettingControls.EnabledSpuitButton = true;
			this.textFormatSettingControls.EnabledStandardScale = false;
			this.textFormatSettingControls.Name = "textFormatSettingControls";
			this.textFormatSettingControls.VisibleHMargin = false;
			this.textFormatSettingControls.VisibleVMargin = false;
			this.textFormatSettingControls.StyleDialogChanged += new System.EventHandler(this.TextFormatSettingControls_StyleDialogChanged);
			this.textFormatSettingControls.TextFormatSpuitButtonClick += new System.EventHandler(this.TextFormatSettingControls_TextFormatSpuitButtonClick);
			this.textFormatSettingControls.TextFormatChanged += new System.EventHandler(this.TextFormatSettingControls_TextFormatChanged);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.textFormatSettingControls);
			this.Name = "ArticleMarkListCreateTextFormatPanel";
			this.ResumeLayout(false);

		}
		#endregion

		//===============================================================================================

		#region イベント
		public event EventHandler TextSettingSpuitClicked;

		/// <summary>
		/// Passes on the child control's sender rather than this panel, so handlers see the inner
		/// control as the sender.
		/// </summary>
		protected void OnTextSettingSpuitClicked(object sender, EventArgs e) {
			if(TextSettingSpuitClicked != null)
				TextSettingSpuitClicked(sender, e);
		}

		public event EventHandler FormatChanged;

		/// <summary>
		/// Both StyleDialogChanged and TextFormatChanged of the child end up here; the command
		/// hooks this event to OnParamChanged, so any format edit rebuilds the preview table.
		/// </summary>
		protected void OnFormatChanged(object sender, EventArgs e) {
			if(FormatChanged != null)
				FormatChanged(sender, e);
		}
		#endregion

		#region プロパティ
		/// <summary>
		/// 書式
		/// </summary>
		public TextFormatSetting Format {
			get {
				// Callers such as OnSpuitedEntity read this value, change its fields and assign it
				// back through the setter to push the change into the control.
				return textFormatSettingControls.TextFormat.Clone();
			}
			set {
				textFormatSettingControls.TextFormat = value;
			}
		}

		/// <summary>
		/// 書体名
		/// </summary>
		public string FamilyName {
			// CreateArticleMarkEntity takes the font name and size from these two combo-box
			// properties rather than from Format's fields.
			get { return textFormatSettingControls.FontComboBox.FamilyName; }
		}

		/// <summary>
		/// 文字サイズ
		/// </summary>
		public double TextSize {
			get { return textFormatSettingControls.SizeComboBox.ValueDouble; }
		}

		/// <summary>
		/// 文字スポイトボタン状態
		/// </summary>
		public bool TextSettingSpuitChecked {
			// Write-only; the command sets it true when spuit mode starts and false when it is
			// cancelled or finished.
			set {
				textFormatSettingControls.FontSpuitButton.Checked = value;
			}
		}
		#endregion

		//===============================================================================================
		//--- ユーザーインタフェースパラメータ ---------------------------------------------------------

		/// <summary>
		/// 初期値設定
		/// </summary>
		public virtual void AcquireParameters() {
			// Must match the prefix in UpdateParameters, or saved values would not be found on the
			// next load.
			string keyPrefix = "Cmd.TextCreatePanelFormat.ArticleMarkList.";

			// 文字書式
			TextFormatSetting format = new TextFormatSetting();
			// When nothing is saved under the prefix, a default format is loaded instead. Its
			// index comes from Settings, defaulting to 0, so index 0 reads keys under
			// "Default.TextFormatSettings.0.".
			if(!format.Load(keyPrefix, Application.Parameters))
				format.Load("Default.TextFormatSettings." + Application.Settings.GetInt32("Default.TextFormatSettings.Index." + "RouteInfomation", 0) + ".", Application.Settings);
			Format = format;
			string subKey;
			subKey = "Angle";
			// Angle is read from Application.Settings, while the format above comes from
			// Application.Parameters.
			this.Angle = Application.Settings.GetDouble(keyPrefix + subKey, 0);
		}

		/// <summary>
		/// パラメータの更新
		/// </summary>
		public virtual void UpdateParameters() {
			string keyPrefix = "Cmd.TextCreatePanelFormat.ArticleMarkList.";

			// 文字書式
			TextFormatSetting format = Format;
			if(format.Custom)
				format.FormatName = "";
			format.Save(keyPrefix, Application.Parameters);
			string subKey;
			double itemValue;
			subKey = "Angle";
			itemValue = this.Angle;
			// Mirrors AcquireParameters: the format goes to Parameters, and Angle goes to Settings
			// under the same prefix.
			Application.Settings.set_Double(keyPrefix + subKey, itemValue);
		}
		#region 文字形状
		/// <summary>
		/// Only forwards the click; the command's OnTextSettingSpuitClicked decides whether to
		/// start or cancel spuit mode.
		/// </summary>
		private void TextFormatSettingControls_TextFormatSpuitButtonClick(object sender, EventArgs e) {
			this.OnTextSettingSpuitClicked(sender, e);
		}

		private void TextFormatSettingControls_StyleDialogChanged(object sender, EventArgs e) {
			OnFormatChanged(sender, e);
		}

		private void TextFormatSettingControls_TextFormatChanged(object sender, EventArgs e) {
			OnFormatChanged(sender, e);
		}
		#endregion
	}

	/// <summary>
	/// Command that places the article mark list. The preview is replaced on every move or
	/// parameter change and kept on each click, so several tables can be placed before the command
	/// ends.
	/// </summary>
	public class ArticleMarkListCreate : ElectricCommand {
		/// <summary>
		/// Only read and written around the setting dialog in OnArticleMarkSettingClicked, where it
		/// is passed by ref and replaced on OK.
		/// </summary>
		private uint selectedInfoID;

		private SelectPoint selectPoint;

		/// <summary>
		/// Holds the last hovered point, so panel changes can rebuild the preview at the same
		/// place. It is created in the constructor and again in OnInitialize.
		/// </summary>
		private SelectedPoint tempSelectedPoint;

		private ArticleMarkListCreateTextFormatPanel panelTextFormat;
		private ArticleMarkListCreatePanel panel;
		private ArticleMarkListCreateSizePanel panelSize;

		/// <summary>
		/// 初期化設定
		/// </summary>
		const string LayerInitialKey = @"図形\表\";

		public ArticleMarkListCreate()
			: base() {
			this.tempSelectedPoint = new SelectedPoint();
		}

		/// <summary>
		/// 選択識別id
		/// </summary>
		public uint SelectedInfoID {
			get {
				return this.selectedInfoID;
			}
			set {
				this.selectedInfoID = value;
			}
		}

		/// <summary>
		/// 選択されているグループID
		/// </summary>
		public uint SelectedGroupID {
			// The group and drawing selections live in the main panel; the command only forwards
			// them.
			get { return panel.SelectedGroupID; }
			set { panel.SelectedGroupID = value; }
		}

		/// <summary>
		/// 選択されている図面ID
		/// </summary>
		public uint SelectedDrawingID {
			get { return panel.SelectedDrawingID; }
		}

		/// <summary>
		/// コマンド開始前の初期化処理
		/// </summary>
		/// <param name="cmd">コマンド階層</param>
		/// <param name="args">起動パラメータ</param>
		/// <param name="selectEntity">先行選択図形</param>
		public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
			// Any pre-selection is discarded; tables are placed only by picking a point.
			selectEntity.Clear();

			AddLayerPanel(LayerPanelValueType.DrawingKind, LayerInitialKey);

			AddDesignPanel(DesignPanelValueType.Point | DesignPanelValueType.LinePattern | DesignPanelValueType.LineWidth | DesignPanelValueType.LineColor, true, true, true, false, true);

			// The group list is filled before the panel is added, so its choices are ready when it
			// is shown.
			this.panel = new ArticleMarkListCreatePanel(this);
			this.panel.SetGroupList( this.ArticleMarkSetting.GetGroupList() );
			AddPanel(panel, ExpandStyles.Horizontal);
			// ParamChanged from the main and size panels, and FormatChanged from the text panel,
			// all go to OnParamChanged, which rebuilds the preview.
			this.panel.ParamChanged += new EventHandler(OnParamChanged);
			this.panel.ArticleMarkSettingClicked += new EventHandler(OnArticleMarkSettingClicked);

			this.panelSize = new ArticleMarkListCreateSizePanel(this.Database.Settings);
			AddPanel(this.panelSize, ExpandStyles.Horizontal);
			this.panelSize.ParamChanged += new EventHandler(OnParamChanged);

			this.panelTextFormat = new ArticleMarkListCreateTextFormatPanel();
			AddPanel(this.panelTextFormat, ExpandStyles.Horizontal);

			this.panelTextFormat.TextSettingSpuitClicked += new EventHandler(OnTextSettingSpuitClicked);
			this.panelTextFormat.FormatChanged += new EventHandler(OnParamChanged);

			this.selectPoint = new SelectPoint();
			this.selectPoint.CheckLayerAndBaseFloor = true;

			this.tempSelectedPoint = new SelectedPoint();

			return true;
		}

		/// <summary>
		/// コマンド開始直前の処理
		/// </summary>
		public override void OnStart() {
			SetLayerInitial(LayerInitialKey);

			this.OperationMessage = "Specify position to locate wire annotation table";
			// Setting SelectItem starts point picking; results arrive through OnMovePoint and
			// OnSelectChangedPoint.
			this.SelectItem = selectPoint;
		}

		/// <summary>
		/// コマンド終了処理
		/// </summary>
		public override void OnEnd() { }

		/// <summary>
		/// enterキー押下時のイベント
		/// </summary>
		public override void OnEnter() {
			CommandEnd();
		}

		/// <summary>
		/// enter状態取得要求時の処理
		/// </summary>
		/// <param name="status">状態</param>
		public override void OnEnterStatus(CommandStatus status) {
			status.Enabled = true;
		}

		/// <summary>
		/// back要求処理
		/// </summary>
		public override void OnBack() {
			// While FlushCount is above zero, Back drops the current preview and undoes; otherwise
			// it ends the command.
			if(FlushCount > 0) {
				CancelUpdateEntities();
				Undo();
			} else
				CommandEnd();
		}

		/// <summary>
		/// back状態取得要求時の処理
		/// </summary>
		/// <param name="status">状態</param>
		public override void OnBackStatus(CommandStatus status) {
			status.Enabled = true;
		}

		/// <summary>
		/// 点移動通知時の点処理
		/// </summary>
		/// <param name="tempItem">選択点情報</param>
		public override void OnMovePoint(SelectedPoint tempItem) {
			// The copy lets OnParamChanged rebuild the preview at the last hovered point when no
			// move is in progress.
			tempSelectedPoint.Copy(tempItem);
			CreateArticleMarkEntity(tempItem);
		}

		/// <summary>
		/// 点点移動解除通知時の点処理
		/// </summary>
		public override void OnLeavePoint() {
			// Removes the preview when the pointer leaves.
			CancelUpdateEntities();
		}

		/// <summary>
		/// 点選択後の処理
		/// </summary>
		public override void OnSelectChangedPoint() {
			// Only the first selected point is used. The preview is rebuilt there, flushed to keep
			// it, and the selection is cleared so the next click places another table.
			if(this.selectPoint.Count > 0) {
				CreateArticleMarkEntity( this.selectPoint[ 0 ] );
				FlushUpdateEntities();
				this.selectPoint.Clear();
			}
		}
		#region スポイト操作
		/// <summary>
		/// スポイト選択可能状態取得
		/// </summary>
		public override bool OnSpuitingEntity(string key, DbEntity entity) {
			// Only entities that cast to ValleLia.Entities.General.Text, including derived types,
			// can be picked.
			return (entity as ValleLia.Entities.General.Text != null);
		}

		/// <summary>
		/// スポイト選択後の処理
		/// </summary>
		/// <param name="key">スポイトキー</param>
		/// <param name="entity">対象図形</param>
		public override void OnSpuitedEntity(string key, DbEntity entity) {
			// Same key that OnTextSettingSpuitClicked passes to StartSpuit.
			if(key == "TextSetting") {
				ValleLia.Entities.General.Text text = entity as ValleLia.Entities.General.Text;
				if(text != null) {
					TextFormatSetting format = this.panelTextFormat.Format;
					format.FamilyName = text.FontName;
					format.TextSize = text.Size;
					format.Magnification = text.FontRatio;
					format.Bold = text.Bold;
					format.Italic = text.Italic;
					format.Space = text.CharVacancy;
					format.LineSpace = text.LineVacancy;
					format.LeftRightMargin = text.HorizontalMargin;
					format.TopBottomMargin = text.VerticalMargin;
					this.panelTextFormat.Format = format;
					// Only this branch copies the angle; the RouteInfomationText branch below
					// copies the same format fields but leaves Angle as it was.
					this.panelTextFormat.Angle = text.Angle;
				} else {
					RouteInfomationText electricText = entity as RouteInfomationText;
					if(electricText != null) {
						TextFormatSetting format = this.panelTextFormat.Format;
						format.FamilyName = electricText.FontName;
						format.TextSize = electricText.Size;
						format.Magnification = electricText.FontRatio;
						format.Bold = electricText.Bold;
						format.Italic = electricText.Italic;
						format.Space = electricText.CharVacancy;
						format.LineSpace = electricText.LineVacancy;
						format.LeftRightMargin = electricText.HorizontalMargin;
						format.TopBottomMargin = electricText.VerticalMargin;
						this.panelTextFormat.Format = format;
					}
				}
			}

			// Unchecks the button whatever the key or entity type was.
			this.panelTextFormat.TextSettingSpuitChecked = false;
		}

		/// <summary>
		/// スポイト選択キャンセル後の処理
		/// </summary>
		/// <param name="key">スポイトキー</param>
		public override void OnCancelSpuitEntity(string key) {
			this.panelTextFormat.TextSettingSpuitChecked = false;
		}
		#endregion
		#region 表の作成

		/// <summary>
		/// 表図形生成
		/// </summary>
		private void CreateArticleMarkEntity(SelectedPoint selectedPoint) {
			// Both settings entities are required. If either is missing the method returns before
			// CancelUpdateEntities, so an existing preview stays as it was.
			DbEntity accessory = this.FindEntity( typeof( ArticleMarkSetting ) );
			DbEntity constructDivision = this.FindEntity( typeof( ConstructDivisionSetting ) );

			if(accessory == null || constructDivision == null)
				return;

			// Clears the previous preview first, so each call replaces the table rather than
			// adding another.
			CancelUpdateEntities();

			ArticleMarkList articleMarkList = (ArticleMarkList)this.CreateEntity(typeof(ArticleMarkList));
			ChartForm chartForm = articleMarkList.ChartForm;
			chartForm.Scaling = true;
			// Pen color, width and pattern numbers 0 are applied to all four borders of the
			// default cell style.
			ChartLineStyle chartLineStyle = new ChartLineStyle();
			chartLineStyle.PenColorNo = 0;
			chartLineStyle.PenWidthNo = 0;
			chartLineStyle.PenPatternNo = 0;
			chartForm.DefaultCellStyle.SetBorder(ChartBorderType.Top, chartLineStyle);
			chartForm.DefaultCellStyle.SetBorder(ChartBorderType.Left, chartLineStyle);
			chartForm.DefaultCellStyle.SetBorder(ChartBorderType.Bottom, chartLineStyle);
			chartForm.DefaultCellStyle.SetBorder(ChartBorderType.Right, chartLineStyle);
			// The edited ChartForm is assigned back through the property, as is done with Format.
			articleMarkList.ChartForm = chartForm;

			TextFormatSetting format = this.panelTextFormat.Format;
			
			ValleLia.Drawing.Text.Setting setting = new ValleLia.Drawing.Text.Setting();
			// Font name and size come from the panel's combo-box properties; the remaining fields
			// come from Format.
			setting.FamilyName = this.panelTextFormat.FamilyName;

			
			setting.Size = this.panelTextFormat.TextSize;
			setting.Bold = format.Bold;
			setting.Italic = format.Italic;
			setting.LineSpace = format.LineSpace;
			setting.Space = format.Space;

			setting.LeftRightMargin = format.LeftRightMargin;
			setting.TopBottomMargin = format.TopBottomMargin;
			setting.Magnification = format.Magnification;
			setting.Position = Alignment.LeftTop;
			// The note column flag from the size panel is passed here, and again to UpdateSize at
			// the end.
			articleMarkList.Create(accessory, constructDivision, setting, this.panelSize.NoteColumnEnabled);

			List<uint> articleMarkIDs = new List<uint>();
			List<ArticleMarkDetail> articleMarkDetails = new List<ArticleMarkDetail>();
			List<uint> constructDivisionIDs = new List<uint>();
			// Row source: drawing ID 1 uses entities of the picked point's viewport, falling back
			// to the current viewport when the point has none; ID 2 uses all wires and machines in
			// the database; otherwise a group ID above 0 uses that group's info list.
			if( SelectedDrawingID == 1u ) {
				Viewport viewport = this.CurrentViewport;
				Viewport tempViewport = selectedPoint.Viewport;
				if(tempViewport != null)
					viewport = tempViewport;
				

				// Keeps only wires and machines, including derived types; AddIDsAndDetail then
				// filters again by exact type.
				foreach( DbEntity dbESM in this.FindViewportEntities( viewport ).Values ) {
					if(typeof(ElectricWire).IsInstanceOfType(dbESM) ||
						typeof(ElWireOfFreeType).IsInstanceOfType(dbESM) ||
						typeof(ElWireOfRegularType).IsInstanceOfType(dbESM) ||
						typeof(Machine).IsInstanceOfType(dbESM)) {
						AddIDsAndDetail(dbESM, articleMarkIDs, articleMarkDetails, constructDivisionIDs);
					}
				}
			}
			else if( SelectedDrawingID == 2u ) {
				DbEntities dbESMs = new DbEntities();
				// No type check is needed in the loop, because each FindEntities call already
				// returns one entity type.
				dbESMs.Add( this.FindEntities( typeof( ElectricWire ) ) );
				dbESMs.Add( this.FindEntities( typeof( ElWireOfFreeType ) ) );
				dbESMs.Add( this.FindEntities( typeof( ElWireOfRegularType ) ) );
				dbESMs.Add( this.FindEntities( typeof( Machine ) ) );
				
				foreach( DbEntity dbESM in dbESMs.Values ) {
					AddIDsAndDetail(dbESM, articleMarkIDs, articleMarkDetails, constructDivisionIDs);
				}
			}
			else if( SelectedGroupID > 0 ) {
				List<ArticleMarkInfo> infos = this.ArticleMarkSetting.GetInfoList(SelectedGroupID);
				if( infos != null) {
					foreach (ArticleMarkInfo info in infos) {
						articleMarkIDs.Add(info.ID);
						articleMarkDetails.Add(info.Detail.Clone());
						constructDivisionIDs.Add(info.ConstructionID);
					}
				}
			}
			else
				return;
			// The three lists are parallel: index i of each describes the same row.
			articleMarkList.SetArticleMarkListIDs(articleMarkIDs, articleMarkDetails, constructDivisionIDs);
			Viewport tempViewport2 = selectedPoint.Viewport;
			Layout layout = selectedPoint.Layout;
			articleMarkList.SetCommonMode( layout, tempViewport2, this.DesignPanel.ModelMode );
			articleMarkList.LayerID = this.GetLayerID();
			articleMarkList.PenColor = this.DesignPanel.Color;
			articleMarkList.PenWidth = this.DesignPanel.Width;
			articleMarkList.PenPattern = this.DesignPanel.Pattern;

			// Without a viewport the table faces along the X axis with a Z normal; otherwise it
			// takes the viewport's vector and normal.
			Viewport viewport2 = selectedPoint.Viewport;
			if( viewport2 != null ) {
				Point vector = viewport2.Vector;
				articleMarkList.Vector = vector;
				Point normal = selectedPoint.Viewport.Normal;
				articleMarkList.Normal = normal;
			} else {
				Point vector2 = Point.XVector;
				articleMarkList.Vector = vector2;
				Point normal2 = Point.ZVector;
				articleMarkList.Normal = normal2;
			}
			articleMarkList.BasePoint = selectedPoint.Point;
			articleMarkList.Title = this.panel.Title;
			articleMarkList.MarkPenWidth = this.panel.MarkPenWidth;

			// A flag is 1 when the width is not fixed. For example, ChartWidthFixed true gives 0,
			// so false is passed to UpdateSize as the chart-width flag.
			uint number = (!panelSize.ChartWidthFixed ? 1u : 0u);
			ArticleMarkListCreateSizePanel sizePanel = this.panelSize;
			uint number2 = ((!sizePanel.NoteColumnWidthFixed) ? 1u : 0u);
			double noteColumnWidth = sizePanel.NoteColumnWidth;
			bool noteColumnEnabled = sizePanel.NoteColumnEnabled;
			double markColumnWidth = sizePanel.MarkColumnWidth;
			// Argument order: mark column width, note enabled, note width not fixed, note width,
			// row height, chart width not fixed, chart width.
			articleMarkList.UpdateSize(markColumnWidth, noteColumnEnabled, number2 != 0u, noteColumnWidth, sizePanel.RowHeight, number != 0u, sizePanel.ChartWidth);
		}

		/// <summary>
		/// Dispatches on exact runtime type, compared with GetType. An entity whose exact type is
		/// none of ElectricWire, Machine, ElWireOfFreeType or ElWireOfRegularType adds nothing.
		/// </summary>
		private void AddIDsAndDetail(DbEntity entity, List<uint> articleMarkIDs, List<ArticleMarkDetail> articleMarkDetail, List<uint> constructDivisionIDs) {
			if (entity.GetType() != typeof(ElWireOfFreeType) && entity.GetType() != typeof(ElWireOfRegularType)) {
				if (entity.GetType() == typeof(ElectricWire)) {
					ElectricWire electricWire = entity as ElectricWire;
					// ElectricWire and Machine rows are added only when their info ID is found in
					// ArticleMarkSetting.Infos.
					if (this.ArticleMarkSetting.Infos[electricWire.ArticleMarkInfoID] != null) {
						articleMarkIDs.Add(electricWire.ArticleMarkInfoID);
						articleMarkDetail.Add(electricWire.ArticleMarkDetail.Clone());
						constructDivisionIDs.Add(electricWire.ConstructDivisionID);
					}
				} else if (entity.GetType() == typeof(Machine)) {
					Machine machine = entity as Machine;
					if (this.ArticleMarkSetting.Infos[machine.ElectricWireSymbolArticleMarkInfoID] != null) {
						articleMarkIDs.Add(machine.ElectricWireSymbolArticleMarkInfoID);
						articleMarkDetail.Add(machine.ElectricWireSymbolArticleMarkDetail.Clone());
						constructDivisionIDs.Add(machine.ElectricWireSymbolConstructDivisionID);
					}
				}
			} else {
				ElWire elWire = entity as ElWire;
				// ElWire entries add an ID, a detail and a construction ID. Here any ID above
				// 0 counts; an ElWire has no detail of its own, so its info's detail is taken.
				if (elWire.ArticleMarkInfoID > 0) {
					ArticleMarkInfo elWireInfo = this.ArticleMarkSetting.Infos[elWire.ArticleMarkInfoID];
					articleMarkIDs.Add(elWire.ArticleMarkInfoID);
					// When the info lookup is null, a new ArticleMarkDetail is added, so the three
					// lists stay the same length.
					articleMarkDetail.Add(elWireInfo != null ? elWireInfo.Detail.Clone() : new ArticleMarkDetail());
					constructDivisionIDs.Add(elWire.ConstructDivisionID);
				}
			}
		}

		/// <summary>
		/// UI変更イベント
		/// </summary>
		private void OnParamChanged(object sender, EventArgs e) {
			// Rebuilds at the last hovered point. Before any move, this is the empty SelectedPoint
			// created in OnInitialize.
			CreateArticleMarkEntity(this.tempSelectedPoint);
		}

		/// <summary>
		/// 表マスタ設定イベント
		/// </summary>
		private void OnArticleMarkSettingClicked(object sender, EventArgs e) {
			// The preview is removed before the dialog opens and rebuilt only when the dialog
			// returns OK.
			this.CancelUpdateEntities();

			uint infoID = this.SelectedInfoID;
			uint groupID = this.SelectedGroupID;

			if(this.ArticleMarkSettingConfigure(ValleLia.Application.MainForm, ref groupID, ref infoID) ==
				DialogResult.OK) {
				// The group list is reloaded after OK, then the IDs returned by ref are applied
				// and the preview is rebuilt.
				this.panel.SetGroupList(this.ArticleMarkSetting.GetGroupList());
				this.SelectedInfoID = infoID;
				this.SelectedGroupID = groupID;
				this.CreateArticleMarkEntity(this.tempSelectedPoint);
			}
		}

		/// <summary>
		/// スポイトチェックされた
		/// </summary>
		private void OnTextSettingSpuitClicked(object sender, EventArgs e) {
			const string key = "TextSetting";

			// Acts as a toggle: clicking again while spuit mode with this key is running cancels
			// it; any other state starts it.
			if(IsSpuiting() && key == GetSpuitKey()) {
				CancelSpuit();
				this.panelTextFormat.TextSettingSpuitChecked = false;
			} else {
				StartSpuit(key, "Choose text referring to format", "Dropper");
				this.panelTextFormat.TextSettingSpuitChecked = true;
			}
		}
		#endregion
	}
}
