/*
 * Base class for editor commands: it holds a command's document and database and passes almost all
 * drawing settings, collections, panels and current layout or viewport values straight through to
 * the Database or to the document. The document object is cast to ValleLia.Tools.Document for its
 * name and file data and to ValleLia.Drawing.Document for its panels and viewport bars, so it must
 * be castable to both. The command's own state is its run type, its ID (which also sets the ribbon
 * page text and image and the database backup name) and its selection items. Assigning SelectItem
 * ends and detaches the old item before attaching and starting the new one, and the spuit item,
 * when present, takes precedence over it. Concrete commands must implement OnInitialize.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Tools;
using ValleLia.Shading;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using CustomPropertySettings = ValleLia.Tools.CustomPropertySettings;
using ZoneSetting = ValleLia.Tools.ZoneSetting;
using Viewport = ValleLia.Drawing.Viewport;
using Point = System.Drawing.Point;
using Image = System.Drawing.Image;
using SingleLineSetting = ValleLia.Tools.SingleLineSetting;
using RefrigerantSizeSetting = ValleLia.Tools.RefrigerantSizeSetting;
using ArticleMarkSetting = ValleLia.Tools.ArticleMarkSetting;
using WiringMarkSetting = ValleLia.Tools.WiringMarkSetting;
using WiringHiddenLineSetting = ValleLia.Tools.WiringHiddenLineSetting;
using ConstructDivisionSetting = ValleLia.Tools.ConstructDivisionSetting;
using ElectricBoardTypeSetting = ValleLia.Tools.ElectricBoardTypeSetting;
using ElectricBoardManagementInfo = ValleLia.Tools.ElectricBoardManagementInfo;
using SmokeExhaustAreaSetting = ValleLia.Tools.SmokeExhaustAreaSetting;
using ExternalPropertySettings = ValleLia.Tools.ExternalPropertySettings;
using Layout = ValleLia.Drawing.Layout;

namespace ValleLia.Commands {
	public abstract partial class Command {
		/// <summary>
		/// Raw command ID; Name and Image use it as the key into the application's command info and
		/// small image tables.
		/// </summary>
		private string id;
		/// <summary>
		/// The run mode; IsNotRun, IsBatchRun, IsInterruptRun and IsExternalRun each compare it
		/// with one value, so at most one of them is true at a time.
		/// </summary>
		private RunTypes runType;
		private string operationMessage;
		private RubberItems rubberItems;
		private Trackers trackers;
		/// <summary>
		/// When non-null, CurrentSelectItem returns this item in place of selectItem, and so do
		/// EnableDrawingModeChange and DrawDisableColorByDrawingMode; SelectDrawingMode still reads
		/// selectItem.
		/// </summary>
		private SelectItem spuitItem;
		/// <summary>
		/// Set only through the SelectItem property, which keeps the item's Command link and its
		/// Start/End calls paired.
		/// </summary>
		private SelectItem selectItem;
		/// <summary>
		/// When present, the ID setter copies the command's name and image onto this page and has
		/// it recompute its width.
		/// </summary>
		private RibbonPage ribbonPage;
		private DesignPanel designPanel;
		private LayerPanel layerPanel;
		/// <summary>
		/// Its Enabled state is set by the SelectItem setter from SelectDrawingMode.
		/// </summary>
		private HeightPanel heightPanel;

		private bool purposeLayerPanelMode;

		private ValleLia.Tools.UInt32Collection cleanGroup_UsedGroup;

		private bool warningLayerCheckMode;
		private bool warningLayer;
		private bool warningLayerFloor;
		private bool warningLayerDisplay;
		private bool warningLayerDisplayFloor;
		private ValleLia.Tools.UInt32Collection checkedLayerDisplay;
		private ValleLia.Tools.StringCollection checkedLayerDisplayFloor;

		/// <summary>
		/// IsShowContext is true exactly while this is non-null.
		/// </summary>
		private ContextForm contextForm;
		private Point contextFormLocation;
		private Point contextFormStartPoint;

		/// <summary>
		/// Exposed read-only through FlushCount.
		/// </summary>
		private int flushCount;

		/// <summary>データベースのドキュメントオブジェクトを取得します</summary>
		public ValleLia.Databases.Document Document { get { return this.document; } }
		/// <summary>
		/// Behind Document; the Document* and panel properties cast this object to
		/// ValleLia.Tools.Document or ValleLia.Drawing.Document, and an object of neither type
		/// would throw InvalidCastException there.
		/// </summary>
		private ValleLia.Databases.Document document;

		/// <summary>データベースを取得します</summary>
		public Database Database { get { return this.database; } }
		/// <summary>
		/// Nearly every settings, collection and panel property forwards to this database, so it
		/// must be assigned before any of them, or the ID setter, is used; a null value throws
		/// NullReferenceException on first access.
		/// </summary>
		private Database database;

		/// <summary>
		/// Apart from EnterByObjectStart and DrawHideItemsInRubber, which the constructor sets to
		/// true, these public fields keep their default values (false, zero or null) until a caller
		/// sets them; the code here never reads them.
		/// </summary>
		public int BatchError;
		public bool ObjectStart;
		public bool EnterByObjectStart;

		public bool ShowAxisInRubberEntities;
		public bool RubberColorInRubberEntities;
		public bool RubberWidthInRubberEntities;

		public bool NotFocusToDrawingPanel;
		public bool FocusToRibbon;

		public bool EnabledCreateLayout;
		public bool DisabledViewportButton;

		public bool ReSelectOnEnd;

		public bool EnabledSelectExternal;

		public bool DisabledCheckLayer;

		public bool DrawHideItemsInRubber;

		public bool EnabledUpdateAutoEnvelope;
		public bool EnabledUpdateAutoEnvelopeInEdit;
		public bool EnabledUpdateAutoWiringHiddenLine;
		public bool EnabledUpdateAutoWiringHiddenLineInCreate;
		public bool EnabledUpdateAutoWiringHiddenLineInEdit;

		public bool EnabledChangeFlag;
		public bool EnabledNextPrev;

		public bool NonNotifyLink;

		public bool DelayUpdateEntityTree;
		public bool CommandEndInIdle;

		public string SelectPropertyID;
		public bool ResetProperty;

		public bool SearchStop;

		public bool NonEntityTreeFixColorClear;
		public bool NonEntityTreeBlinkOFF;

		public DrawingResource.HideEntityInCommandFlags HideEntityInCommand;

		public bool DisableChangeCurrentViewport;
		public bool DisableExternalProperty;

		public bool IsScriptCommand;

		/// <summary>
		/// Gives every command empty rubber item and tracker collections and an empty operation
		/// message, so OperationMessage is not null until a caller assigns null.
		/// </summary>
		public Command() {
			this.EnterByObjectStart = true;
			this.DrawHideItemsInRubber = true;
			this.rubberItems = new RubberItems();
			this.trackers = new Trackers();
			this.operationMessage = string.Empty;
		}

		public virtual bool IsProperty { get { return false; } }

		public virtual bool IsSubCommand { get { return false; } }

		/// <summary>
		/// Each Document* property reads one value from the document cast to
		/// ValleLia.Tools.Document, so it fails if Document is null or of another type.
		/// </summary>
		public string DocumentName { get { return ((ValleLia.Tools.Document)this.Document).Name; } }

		public string DocumentTitle { get { return ((ValleLia.Tools.Document)this.Document).Title; } }

		public string DocumentFileName { get { return ((ValleLia.Tools.Document)this.Document).FileName; } }

		public string DocumentCloudStorageService { get { return ((ValleLia.Tools.Document)this.Document).CloudStorageService; } }

		public string DocumentCloudStoragePath { get { return ((ValleLia.Tools.Document)this.Document).CloudStoragePath; } }

		public bool DocumentIsCloudStorageFile { get { return ((ValleLia.Tools.Document)this.Document).IsCloudStorageFile; } }

		public bool DocumentValidFileFolder { get { return ((ValleLia.Tools.Document)this.Document).ValidFileFolder; } }

		/// <summary>
		/// Example: with runType equal to RunTypes.Batch, IsBatchRun is true and IsNotRun,
		/// IsInterruptRun and IsExternalRun are false.
		/// </summary>
		public bool IsNotRun { get { return (this.runType == RunTypes.Non); } }

		public bool IsBatchRun { get { return (this.runType == RunTypes.Batch); } }

		public bool IsInterruptRun { get { return (this.runType == RunTypes.Interrupt); } }

		public bool IsExternalRun { get { return (this.runType == RunTypes.External); } }

		public RibbonPage RibbonPage { get { return this.ribbonPage; } }

		/// <summary>
		/// Reflects only whether the context form field is set; the form's visibility is not
		/// checked.
		/// </summary>
		public bool IsShowContext { get { return (this.contextForm != null); } }

		/// <summary>
		/// Setting the ID has side effects: the ribbon page (when present) takes the new name and
		/// image, and the database backup name is reset to the new Name.
		/// </summary>
		public string ID {
			get { return this.id; }
			set {
				this.id = value;
				// Name and Image are read after id is assigned, so the page shows the values for
				// the new ID.
				if(this.ribbonPage != null) {
					this.ribbonPage.Text = this.Name;
					this.ribbonPage.Image = this.Image;
					this.ribbonPage.UpdateWidth();
				}
				// Runs even without a ribbon page, and depends on Database being already assigned.
				this.Database.ResetBackupName(this.Name);
			}
		}
		/// <summary>
		/// Display name: the Name from the application's command info for the current ID, or the
		/// raw ID itself when the lookup yields null.
		/// </summary>
		public string Name {
			get {
				CommandInfo info;
				string id = this.id;

					// A null info sends control to the fallback, so an ID unknown to the table
					// still yields a name.
					info = Application.CommandInfos[id];
				if(info != null)
					return info.Name;
				return this.id;
			}
		}
		public Image Image {
			get {
				string id = this.id;

					// The image is whatever the small image table returns for this ID, with no
					// fallback.
					return Application.SmallImages[id];
			}
		}

		/// <summary>データベースのエンティティを取得します</summary>
		public DbEntitiesExEnumerator get_Entities(Type[] types, Type[] exclusionTypes) { return this.Database.get_Entities(types, exclusionTypes); }

		/// <summary>
		/// These overloads and Entities forward to the Database; the enumerators come from it
		/// unchanged.
		/// </summary>
		public DbEntitiesExEnumerator get_Entities(Type type, Type[] exclusionTypes) { return this.Database.get_Entities(type, exclusionTypes); }

		public DbEntitiesExEnumerator get_Entities(Type type) { return this.Database.get_Entities(type); }

		public DbEntitiesEx Entities { get { return this.Database.Entities; } }

		/// <summary>データベースのパラメータ設定を取得します</summary>
		public SettingsProvider Parameters { get { return this.Database.Parameters; } }

		/// <summary>データベースの設定を取得します</summary>
		public SettingsProvider Settings { get { return this.Database.Settings; } }

		/// <summary>図面共有オプションの設定を取得します</summary>
		public SettingsProvider DrawingSettings { get { return this.Database.DrawingSettings; } }

		/// <summary>ドキュメントオプションの設定を取得します</summary>
		public SettingsProvider DocumentSettings { get { return this.Database.DocumentSettings; } }

		// 高さ設定
		/// <summary>高さの設定を取得します</summary>
		public FloorHeightSetting FloorHeightSetting { get { return this.Database.FloorHeightSetting; } }

		// 配管基準線リスト
		/// <summary>配管基準線リストの設定を取得します</summary>
		public ArchiBaseLineList get_ArchiBaseLineList(uint id) { return this.Database.get_ArchiBaseLineList(id); }

		/// <summary>単線設定の設定を取得します</summary>
		public SingleLineSetting SingleLineSetting { get { return this.Database.SingleLineSetting; } }

		/// <summary>冷媒の設定を取得します</summary>
		public RefrigerantSizeSetting RefrigerantSizeSetting { get { return this.Database.RefrigerantSizeSetting; } }

		// 物品記号
		/// <summary>物品記号の設定を取得します</summary>
		public ArticleMarkSetting ArticleMarkSetting { get { return this.Database.ArticleMarkSetting; } }

		// 配線記号
		/// <summary>配線記号の設定を取得します</summary>
		public WiringMarkSetting WiringMarkSetting { get { return this.Database.WiringMarkSetting; } }

		// 配線隠線
		/// <summary>配線隠線の設定を取得します</summary>
		public WiringHiddenLineSetting WiringHiddenLineSetting { get { return this.Database.WiringHiddenLineSetting; } }

		// 取合い記号
		/// <summary>取合い記号の設定を取得します</summary>
		public ConstructDivisionSetting ConstructDivisionSetting { get { return this.Database.ConstructDivisionSetting; } }

		// カスタムプロパティ
		//カスタムプロパティテーブルを取得します
		public CustomPropertySettings CustomPropertySettings { get { return this.Database.CustomPropertySettings; } }

		// 基本情報用カスタムプロパティテーブルを取得します
		public CustomPropertySettings DocumentInfoPropertySettings { get { return this.Database.DocumentInfoPropertySettings; } }

		// 図面情報用カスタムプロパティテーブルを取得します
		public CustomPropertySettings DrawingInfoPropertySettings { get { return this.Database.DrawingInfoPropertySettings; } }

		// 設計外気条件用カスタムプロパティテーブルを取得します
		public CustomPropertySettings DesignOutdoorConditionSettings { get { return this.Database.DesignOutdoorConditionSettings; } }

		//ゾーン設定
		// ゾーンの設定を取得します
		public ZoneSetting ZoneSetting { get { return this.Database.ZoneSetting; } }

		//---- 電気盤仕様 ----<<
		// 電気盤仕様の設定を取得します
		public ElectricBoardTypeSetting ElectricBoardTypeSetting { get { return this.Database.ElectricBoardTypeSetting; } }

		// 電気盤管理の設定を取得します
		public ElectricBoardManagementInfo ElectricBoardManagementInfo { get { return this.Database.ElectricBoardManagementInfo; } }
		//---- 電気盤仕様 ----<<

		//---- 排煙面積 ----<<
		// 排煙面積の設定を取得します
		public SmokeExhaustAreaSetting SmokeExhaustAreaSetting { get { return this.Database.SmokeExhaustAreaSetting; } }
		//---- 排煙面積 ----<<


		// 外部参照（ゾーンを含む）
		// ゾーン設定を取得します
		public ZoneSetting ZoneSettingWithExternal { get { return this.Database.ZoneSettingWithExternal; } }

		/// <summary>
		/// The chained items of a route's start and end connect points (chained item numbers start
		/// at 1: get_ChainedItem(1) is the start, (2) the end).
		/// </summary>
		public const short CONNECT_POINT0 = 1;
		public const short CONNECT_POINT1 = 2;

		/// <summary>
		/// Whether the zone (category) name stands in the zone settings of the drawing or of its
		/// external references.
		/// </summary>
		protected bool IsExistZoneWithExternal(string zoneName)
		{
			// A null zone setting counts as "not found", and so does a name the setting's indexer
			// maps to null, so the method returns false rather than throwing in both cases.
			ZoneSetting setting = this.ZoneSettingWithExternal;
			return setting != null && setting[zoneName] != null;
		}

		/// <summary>
		/// The zone (category) names of the drawing and of its external references.
		/// </summary>
		protected System.Collections.Specialized.StringCollection GetCategoryNamesWithExternal()
		{
			// Unlike IsExistZoneWithExternal, no null check is made here; the Database supplies
			// the collection directly.
			return this.Database.GetCategoryNamesWithExternal();
		}

		// 外部参照設定を取得します
		public ExternalReferenceSetting ExternalReferenceSetting { get { return this.Database.ExternalReferenceSetting; } }

		/// <summary>外部参照されているデータベースを取得します</summary>
		public ExternalReferenceDatabases ExternalReferenceDatabases { get { return this.Database.ExternalReferenceDatabases; } }

		// 親図枠外部参照設定を取得します
		public FrameExternalReferenceSetting FrameExternalReferenceSetting { get { return this.Database.FrameExternalReferenceSetting; } }

		/// <summary>親図枠データベースを取得します</summary>
		public Database FrameExternalReferenceDatabase { get { return this.Database.FrameExternalReferenceDatabase; } }

		public ExternalIfcEntitySetting ExternalIfcEntitySetting { get { return this.Database.ExternalIfcEntitySetting; } }


		// 外部プロパティ設定
		public ExternalPropertySettings ExternalPropertySettings { get { return this.Database.ExternalPropertySettings; } }


		/// <summary>色設定を取得する</summary>
		public Colors Colors { get { return this.Database.Colors; } }

		/// <summary>線種設定を取得する</summary>
		public Widths Widths { get { return this.Database.Widths; } }

		/// <summary>パターン設定を取得する</summary>
		public PatternsEx Patterns { get { return this.Database.Patterns; } }

		/// <summary>レイヤ設定を取得する</summary>
		public Layers Layers { get { return this.Database.Layers; } }

		/// <summary>表示順設定を取得する</summary>
		public uint[] LayoutOrder { get { return database.LayoutOrder; } }

		/// <summary>グループ表示順設定を取得する</summary>
		public string[] LayoutGroupOrder { get { return database.LayoutGroupOrder; } }

		/// <summary>レイアウトを取得する</summary>
		public Layouts Layouts { get { return this.Database.Layouts; } }

		/// <summary>ビューポートを取得する</summary>
		public Viewports Viewports { get { return this.Database.Viewports; } }

		/// <summary>レイヤマスクを取得する</summary>
		public Mask LayerMask { get { return this.Database.LayerMask; } }

		/// <summary>レイヤ透明度を取得する</summary>
		public Opacities LayerOpacities { get { return this.Database.LayerOpacities; } }

		/// <summary>
		/// This and ExternalLayerOpacities come straight from the Database and are not copied or
		/// cached by the command.
		/// </summary>
		public ExternalMask ExternalLayerMask { get { return this.Database.ExternalLayerMask; } }

		public ExternalOpacities ExternalLayerOpacities { get { return this.Database.ExternalLayerOpacities; } }

		/// <summary>外部参照グループマスクを取得する</summary>
		public Mask ExternalGroupMask { get { return this.Database.ExternalGroupMask; } }

		// ゾーン
		public Zones Zones { get { return this.Database.Zones; } }
		// 区画
		public FireCompartments FireCompartments { get { return this.Database.FireCompartments; } }


		/// <summary>部品アッセンブリキャッシュを取得する</summary>
		public PartsAssembly CachePartsAssembly { get { return this.Database.CachePartsAssembly; } }

		/// <summary>部品シートキャッシュを取得する</summary>
		public PartsSheets CachePartsSheets { get { return this.Database.CachePartsSheets; } }
		/// <summary>シェーディングドキュメントを取得する</summary>
		public ShadingDocument ShadingDocument { get { return this.Database.ShadingDocument; } }

		/// <summary>作図モードを取得する</summary>
		public DrawingMode DrawingMode { get { return this.Database.DrawingMode; }
		}

		/// <summary>カレント図面エディタを取得する</summary>
		public DrawingPanel CurrentDrawingPanel { get { return this.Database.CurrentDrawingPanel; } }

		/// <summary>レイヤパネルを取得する</summary>
		public LayersPanel LayersPanel { get { return this.Database.LayersPanel; } }

		/// <summary>干渉パネルを取得する</summary>
		public InterferencePanel InterferencePanel { get { return this.Database.InterferencePanel; } }

		/// <summary>シミュレーションパネルを取得する</summary>
		public SimulationPanel SimulationPanel { get { return this.Database.SimulationPanel; } }

		/// <summary>排煙面積算定パネルを取得する</summary>
		public SmokeExhaustAreaPanel SmokeExhaustAreaPanel { get { return this.Database.SmokeExhaustAreaPanel; } }

		/// <summary>部品探索パネルを取得する</summary>
		public PartsSearchPanel PartsSearchPanel { get { return this.Database.PartsSearchPanel; } }

		/// <summary>マーカーパネルを取得する</summary>
		public MarkerPanel MarkerPanel { get { return this.Database.MarkerPanel; } }

		/// <summary>ビューポートパネルを取得する</summary>
		public ViewportPanel get_ViewportPanel(int no) { return ((ValleLia.Drawing.Document)this.Document).get_ViewportPanel(no); }

		/// <summary>エンティティ階層を取得する</summary>
		public EntityTreePanel EntityTreePanel { get { return ((ValleLia.Drawing.Document)this.Document).EntityTreePanel; } }

		// 流量測定バー情報
		public HvacMeasurePanel HvacMeasurePanel { get { return ((ValleLia.Drawing.Document)this.Document).HvacMeasurePanel; } }

		/// <summary>データベースデバッグパネルを取得する</summary>
		public UserControl get_DebugPanel(string name) { return this.Database.get_DebugPanel(name); }

		// ビューポートバー番号
		public int CurrentViewportBarNo { get { return ((ValleLia.Drawing.Document)this.Document).CurrentViewportBarNo; } }
		/// <summary>
		/// Read from the document cast to ValleLia.Drawing.Document; CurrentViewportBar looks its
		/// viewport up in Viewports by CurrentViewportBarNo.
		/// </summary>
		public int SelectViewportBarNo { get { return ((ValleLia.Drawing.Document)this.Document).SelectViewportBarNo; } }

		// カレントビューポートバー
		public Viewport CurrentViewportBar { get { return this.Database.Viewports.GetViewportBar(this.CurrentViewportBarNo); } }

		// カレントレイアウト
		public Layout CurrentLayout { get { return this.Database.CurrentLayout; } }

		// カレントビューポート
		public Viewport CurrentViewport { get { return this.Database.CurrentViewport; } }
		/// <summary>
		/// These current layout and viewport values are read from the Database on each access, so
		/// they follow any later change of the current layout or viewport.
		/// </summary>
		public uint CurrentLayoutID { get { return this.Database.CurrentLayoutID; } }
		public uint CurrentViewportID { get { return this.Database.CurrentViewportID; } }
		public string CurrentLayoutTabGroup { get { return this.Database.CurrentLayoutTabGroup; } }
		public string CurrentLayoutName { get { return this.Database.CurrentLayoutName; } }
		public string CurrentViewportName { get { return this.Database.CurrentViewportName; } }

		// シミュレーションドキュメント
		[System.Runtime.CompilerServices.IndexerName("SimulationDocument")]
		public SimulationDocument this[SimulationClassification classification] { get { return ((ValleLia.Drawing.Document)this.Document).get_SimulationDocument(classification); } }

		/// <summary>
		/// The flag is stored on the Database, not on the command, so setting it changes what every
		/// later reader of that Database sees.
		/// </summary>
		public bool DeleteHiddenLinesByBackupOfCreatedEntity {
			get { return this.Database.DeleteHiddenLinesByBackupOfCreatedEntity; }
			set { this.Database.DeleteHiddenLinesByBackupOfCreatedEntity = value; }
		}
		public bool DeleteHiddenLinesByEveryTimeBackup {
			get { return this.Database.DeleteHiddenLinesByEveryTimeBackup; }
			set { this.Database.DeleteHiddenLinesByEveryTimeBackup = value; }
		}

		/// <summary>
		/// A plain holder with no validation; an assigned null is returned as null.
		/// </summary>
		public string OperationMessage {
			get { return this.operationMessage; }
			set { this.operationMessage = value; }
		}

		/// <summary>
		/// Selection item of the command. Replacing it runs the old item's End and clears its
		/// Command link before the new item is linked and started.
		/// </summary>
		public SelectItem SelectItem {
			get { return this.selectItem; }
			set {
				// The casts to object force a reference comparison, so assigning the same instance
				// again does nothing: no End/Start pair and no height panel update.
				if((object)this.selectItem != (object)value) {
					// The old item is stopped and unlinked first, so it never points back at this
					// command after it has been replaced.
					if(this.selectItem != null) {
						this.selectItem.End();
						this.selectItem.Command = null;
					}
					this.selectItem = value;
					// Command is assigned before Start so the item is already linked when it
					// starts; assigning null only ends the old item.
					if(value != null) {
						value.Command = this;
						this.selectItem.Start();
					}
					// The height panel is enabled only when the selection drawing mode is Z; with
					// no select item that mode comes from the database's drawing mode.
					if(this.heightPanel != null)
						this.heightPanel.Enabled = (this.SelectDrawingMode == DrawingMode.Z);
				}
			}
		}

		/// <summary>図面情報を記述する対象のドキュメントの取り扱い方法を定義します</summary>
		public ValleLia.Entities.Drawing.DocumentSettings.DrawingInfoTargets DrawingInfoTarget {
			// Reads the target from the document settings entity; with no such entity the result
			// is None.
			get {
				ValleLia.Entities.Drawing.DocumentSettings setting = this.FindDocumentSettingsEntity();

				if(setting != null)
					return setting.DrawingInfoTarget;
				return ValleLia.Entities.Drawing.DocumentSettings.DrawingInfoTargets.None;
			}
			// With no document settings entity the assignment is silently ignored, so a later read
			// still returns None.
			set {
				ValleLia.Entities.Drawing.DocumentSettings setting = this.FindDocumentSettingsEntity();

				if(setting != null) {
					// The entity is written only when the value differs, so assigning the current
					// value leaves it untouched.
					if(setting.DrawingInfoTarget != value)
						setting.DrawingInfoTarget = value;
				}
			}
		}

		/// <summary>
		/// 図面タブにフォーカスがある状態で、クエリー対象となるエンティティが作図モードの変更が可能であるかどうかを取得します
		/// </summary>
		public bool EnableDrawingModeChange {
			// False when there is neither a spuit item nor a select item; otherwise the current
			// item decides.
			get {
				SelectItem selectItem = this.CurrentSelectItem;

				if(selectItem != null)
					return selectItem.IsEnableDrawingModeChange();
				return false;
			}
		}

		/// <summary>図面モードに対応した色にしないかどうか</summary>
		public bool DrawDisableColorByDrawingMode {
			// Defaults to true with no current item, the opposite default of
			// EnableDrawingModeChange.
			get {
				SelectItem selectItem = this.CurrentSelectItem;

				if(selectItem != null)
					return selectItem.IsDrawDisableColorByDrawingMode();
				return true;
			}
		}

		/// <summary>選択モードを取得する</summary>
		public DrawingMode SelectDrawingMode {
			// Uses selectItem only, never the spuit item, and falls back to the database's drawing
			// mode when it is null.
			get {
				SelectItem selectItem = this.selectItem;

				return ((selectItem != null) ? selectItem.GetSelectDrawingMode() : this.database.DrawingMode);
			}
		}

		/// <summary>映画シーンのリストを取得する</summary>
		public MovieScenes MovieScenes { get { return this.Database.MovieScenes; } }

		/// <summary>シーンのリストを取得する</summary>
		public Scenes Scenes { get { return this.Database.Scenes; } }

		/// <summary>部品アウトラインのリストを取得する</summary>
		public PartsOutlines PartsOutlines { get { return this.Database.PartsOutlines; } }

		//---- モデル構造レビュー ----<<
		/// <summary>IFC読込時のエラー有無を取得・設定する</summary>
		public bool OpenImportError { get { return this.Database.OpenImportError; } set { this.Database.OpenImportError = value; } }
		//---- モデル構造レビュー ----<<

		public LayerPanel LayerPanel { get { return this.layerPanel; } }

		public DesignPanel DesignPanel { get { return this.designPanel; } }

		/// <summary>
		/// Virtual, so derived commands can supply another IHeightPanel; the base returns the
		/// heightPanel field, which may be null.
		/// </summary>
		public virtual IHeightPanel HeightPanel { get { return this.heightPanel; } }

		public int FlushCount { get { return this.flushCount; } }

		/// <summary>
		/// The spuit item wins whenever it is set; example: with both items set, the spuit item is
		/// returned, and after it is cleared the select item is returned again.
		/// </summary>
		public SelectItem CurrentSelectItem { get { return ((spuitItem != null) ? spuitItem : selectItem); } }

		// チェックモード
		public bool CheckMode { get { return this.Database.CheckMode; } }

		// チェックモード情報
		public CheckModeSetting CheckModeSetting { get { return this.Database.CheckModeSetting; } }

		// 部品アウトライン情報
		public PartsOutlineSettings PartsOutlineSettings { get { return this.Database.PartsOutlineSettings; } }

		public GuidExchangeSetting GUIDExchangeSetting { get { return this.Database.GUIDExchangeSetting; } }

		// 光源配光データ
		public LightDistributionDatas LpLightDistributionDatas { get { return this.Database.LpLightDistributionDatas; } }

		/// <summary>
		/// Queried afresh on each read: a new CommandStatus is filled by the main form's status
		/// handler for the flow measure entry of the HVAC measure bar, and its Checked value is the
		/// result.
		/// </summary>
		public bool IsShowSelectedHvacMeasurePanelForFlowMeasure {
			get
			{
				CommandStatus status = new CommandStatus();
				Application.MainForm.OnCommandStatus("Main.HvacMeasureBar||FlowMeasure", status);
				// Whatever the handler leaves in Checked is returned; if it does not set it, the
				// status object's initial value is used.
				bool result = status.Checked;
				return result;
			}
		}

		/// <summary>
		/// Every concrete command implements this; it receives the command and argument string
		/// arrays and the selection entity and returns a bool to its caller.
		/// </summary>
		public abstract bool OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity);
	}
}
