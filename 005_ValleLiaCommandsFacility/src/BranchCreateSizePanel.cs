/*
 * Implements a WinForms panel for entering up to three route sizes, choosing a parts subset from a
 * tree combo, picking a refrigerant pipe size preset, and toggling size text and purpose marks.
 * The constructor lays out and hides controls according to duct, point and plan mode and the
 * format type. AcquireParameters and UpdateParameters read and write the subset drop size,
 * collapsed nodes and plan settings in Parameters, while SetSizeList refills the size lists and
 * restores sizes saved per size category. A second instance can mirror a main panel through
 * InitContextPanel; its handlers then push edits back to that panel instead of raising this
 * panel's events. Three flags (noEvent, notEventSizeTextChanged, notChangeRefrigerantPipeCategory)
 * stop handlers from reacting while values are set in code.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Timers;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Primitives;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities.Facility;
using FacilitySize = ValleLia.Entities.FacilityItems.Size;
using CheckBox = System.Windows.Forms.CheckBox;
using Label = System.Windows.Forms.Label;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Facility {
	/// <summary>
   /// ダクト域配管サイズを入力するユーザーコントロールクラスです。
	/// </summary>
	public partial class BranchCreateSizePanel : System.Windows.Forms.UserControl, ICommandChildPanel, IMoveFocusByEnterKey {
		/// <summary>
		/// Size 1 box. Its ValueDouble backs Size1, and for refrigerant pipes it holds the gas size
		/// (the inner gas size for triple pipes) written by SetPlanRefrigerantPipeSubset.
		/// </summary>
		private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize1;
		private Label labelSize;
		private Label labelSize2;
		/// <summary>
		/// Size 2 box. For refrigerant pipes it holds the liquid size of a pair pipe or the outer
		/// gas size of a triple pipe, and its Enabled state also drives the exchange button.
		/// </summary>
		private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize2;
		private Label labelPartsSubset;
		private ValleLia.Forms.Controls.ObjectTreeComboBox comboBoxWithHeadlinePartsSubSet;
		private Button buttonSetup;
		private ValleLia.Forms.Controls.FlatButton flatButtonExchangeSize;
		private CheckBox checkBoxSizeText;
		private Button buttonSetting;
		/// <summary>
		/// Size 3 box. It is shown only when SetSizeList receives a third list, or when a triple
		/// refrigerant preset is selected, where it holds the liquid size.
		/// </summary>
		private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnitSize3;
		private Label labelSize3;
		/// <summary>
		/// Starts checked. IsSelectedPurposeSize returns the inverse of this box, and the size
		/// boxes are enabled only while it is checked, so unchecking it hands the sizes over to the
		/// chosen purpose.
		/// </summary>
		private CheckBox checkBoxSize;
		/// <summary>
		/// Holds RefrigerantSizeItem entries and is owner drawn. Many methods test its Visible
		/// state as a mode switch and return early when it is hidden.
		/// </summary>
		private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxSizeRefrigerantPipe;
		/// <summary>
		/// Filled by SetPlanSubset with at most one SubsetItem per duct kind; selecting an entry
		/// selects the matching parts subset through SetPartsSubSetByPlanSubSet.
		/// </summary>
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxWithHeadlinePlanSubset;
		private CheckBox checkBoxPurposeMark;
		private ValleLia.Forms.Controls.FlatButton ductulatorButton;
		private ValleLia.Forms.Controls.FlatButton refrigerantPipeSizeflatButton;
		/// <summary>
		/// コンポーネントのコンテナ
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		/// <summary>
		/// 配管用途コンボボックス用のアイテムです。
		/// </summary>
		private class SubsetItem {
			/// <summary>
			/// 配管用途の名称
			/// </summary>
			public string Name;
			/// <summary>
			/// 配管用途のソートパス
			/// </summary>
			public string Path;
			/// <summary>
			/// 配管用途
			/// </summary>
			public PartsSubSet Subset;
			/// <summary>
			/// コンストラクタです。
			/// </summary>
			/// <param name="strName">配管用途の名称</param>
			/// <param name="strPath">配管用途のパス</param>
			/// <param name="partsSubset">配管用途</param>
			public SubsetItem(String strName, string strPath, PartsSubSet partsSubset) {
				Name = strName;
				Path = strPath;
				Subset = partsSubset;
			}
			/// <summary>
			/// 配管用途の名称を取得します。
			/// </summary>
			/// <returns>配管用途の名称</returns>
			public override string ToString() {
				// The plan subset combo displays this Name, so code that sets that combo's Text
				// (AcquireParameters, SetPlanSubsetByPartsSubSet) picks an item by this value.
				return Name;
			}
		}

		/// <summary>
		/// 冷媒配管サイズコンボボックス用のアイテムです。
		/// </summary>
		private class RefrigerantSizeItem {
			/// <summary>
			/// 冷媒配管サイズ情報の名称
			/// </summary>
			public string Name;
			/// <summary>
			/// ツールチップ
			/// </summary>
			public string ToolTip;
			/// <summary>
			/// 冷媒配管サイズ情報
			/// </summary>
			public RefrigerantSizeInfo RefrigerantSizeInfo;
			/// <summary>
			/// コンストラクタです。
			/// </summary>
			/// <param name="strName">冷媒配管サイズ情報の名称</param>
			/// <param name="strToolTip">ツールチップ</param>
			/// <param name="info">冷媒配管サイズ情報</param>
			public RefrigerantSizeItem(String strName, string strToolTip, RefrigerantSizeInfo info) {
				// Name is what the combo shows and what ContainsRefrigerantSize inspects: a name
				// that begins with a space marks a temporary entry inserted by
				// SetRefrigerantPipeSize rather than a preset from the size setting.
				Name = strName;
				ToolTip = strToolTip;
				RefrigerantSizeInfo = info;
			}
			/// <summary>
			/// 冷媒配管サイズ情報の名称を取得します。
			/// </summary>
			/// <returns>配管用途の名称</returns>
			public override string ToString() {
				return Name;
			}
		}

		/// <summary>
		///  名称とIDのペアを管理するクラスです。
		/// </summary>
		private class NameIdPair {
			/// <summary>
			/// 名称
			/// </summary>
			public string Name;
			/// <summary>
			/// エンティティ
			/// </summary>
			public DbEntity Entity;
			/// <summary>
			/// コンストラクタです。
			/// </summary>
			/// <param name="name">名称</param>
			/// <param name="entity">エンティティ</param>
			public NameIdPair(string name, DbEntity entity) {
				Name = name;
				Entity = entity;
			}
			/// <summary>
			/// サイズクラス名を表す文字列を返します。
			/// </summary>
			/// <returns>文字列を返します。</returns>
			public override string ToString() {
				return Name;
			}
		}

		/// <summary>
		/// ラベルとコンボボックスと用途の表示タイプです。
		/// </summary>
		public enum SingleType {
			/// <summary>
			/// 自動
			/// </summary>
			Auto,
			/// <summary>
			/// １つ表示する
			/// </summary>
			Single,
			/// <summary>
			/// 2つ表示する
			/// </summary>
			Double
		}

		/// <summary>
		/// サイズタイプです。
		/// </summary>
		private string sizeType = null;
		/// <summary>
		/// 平面詳細化図かどうか
		/// </summary>
		private bool planMode = false;
		/// <summary>
		/// ダクトモードかどうか
		/// </summary>
		private bool ductMode = false;
		/// <summary>
		/// ポイントモードかどうか
		/// </summary>
		private bool pointMode = false;
		/// <summary>
		/// 設備材料
		/// </summary>
		private int materialMode = 0;
		/// <summary>
		/// OnChangedPartSubSetを呼ばないようにするフラグ
		/// </summary>
		private bool noEvent = false;
		/// <summary>
		/// パラメーター名
		/// </summary>
		private string parameterName;
		/// <summary>
		/// 用途の略称
		/// </summary>
		private Dictionary<uint, string> subsetShortKeys = null;
		/// <summary>
		/// 冷媒配管サイズ設定
		/// </summary>
		private ValleLia.Tools.RefrigerantSizeSetting refrigerantSizeSetting = null;
		/// <summary>
		/// 書式タイプ
		/// </summary>
		private string formatType = null;
		/// <summary>
		/// サイズテキストのイベントを呼ばないようにするフラグ
		/// </summary>
		private bool notEventSizeTextChanged = false;
		/// <summary>
		/// 冷媒配管のカテゴリーを変更しないフラグ
		/// </summary>
		private bool notChangeRefrigerantPipeCategory = false;
		/// <summary>
		/// メインフォームのコントロール
		/// </summary>
		private BranchCreateSizePanel contextRibbon = null;

		/// <summary>
		/// ダクトサイズ変更イベント
		/// </summary>
		public event EventHandler DuctSizeChanged;
		/// <summary>
		/// 用途選択インデックス変更イベント
		/// </summary>
		public event EventHandler SubSet_SelectedIndex;
		/// <summary>
		/// 用途セットアップイベント
		/// </summary>
		public event EventHandler SubSet_SetupClick;
		/// <summary>
		/// シングルコンテキストリボンサイズイベント
		/// </summary>
		public event EventHandler Single_Changed;
		/// <summary>
		/// 冷媒配管サイズ変更イベント
		/// </summary>
		public event EventHandler RefrigerantPipeSizeConfigureButtonClick;
		/// <summary>
		/// リボンチェックボックスイベント
		/// </summary>
		public event EventHandler SizeCheckBoxChanged;
		/// <summary>
		/// ダクチュレータボタンクリック
		/// </summary>
		public event EventHandler DuctulatorButtonClick;

		/// <summary>
		/// コンストラクタです。
		/// </summary>
		public BranchCreateSizePanel(Boolean ductmode, Boolean pointmode, int materialMode, string formatType, Boolean planMode) {
			// If any setup step throws, the control is disposed through the base class and the
			// same exception is rethrown, so the caller gets the failure instead of a half-built
			// panel.
			try {
				// Initiralizing Controls
				InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
				// Initiralizing Parameter
				DuctMode = ductmode;
				PointMode = pointmode;
				PlanMode = planMode;
				this.Text = "サイズ";
				// The panel is made one label row shorter and the row-one controls are stacked
				// onto labelSize's top, so the checkbox, refrigerant combo and buttons share the
				// size row.
				int heightSize = this.labelSize.Height;
				this.Height = this.Height - heightSize;
				// Size boxes start disabled; SetSizeList enables them once it has lists and a size
				// category.
				this.comboBoxWithUnitSize1.Enabled = false;
				this.comboBoxWithUnitSize2.Enabled = false;
				this.comboBoxWithUnitSize3.Enabled = false;
				this.labelSize2.Enabled = false;
				this.labelSize3.Enabled = false;
				ductulatorButton.Enabled = false;
				this.checkBoxSize.Top = this.labelSize.Top;
				this.comboBoxSizeRefrigerantPipe.Top = this.labelSize.Top;
				this.refrigerantPipeSizeflatButton.Top = this.labelSize.Top;
				this.flatButtonExchangeSize.Top = this.labelSize.Top;
				this.flatButtonExchangeSize.Left = this.comboBoxWithUnitSize2.Right;
				this.comboBoxWithHeadlinePlanSubset.Top = this.comboBoxWithHeadlinePartsSubSet.Top;
				this.comboBoxWithHeadlinePlanSubset.Left = this.labelSize.Left;
				checkBoxPurposeMark.Top = this.comboBoxWithHeadlinePartsSubSet.Top;
				// Seting Parmaters By DuctMode and PointMode
				if (this.DuctMode) {
					Application.ToolTip.Set(buttonSetup, "材料の設定", "材料の追加、変更を行います。", 2);
					string key = "Cmd.Facility.PartsSubSetConfigure";
                    this.buttonSetup.Image = Application.SmallImages[key];
					string listName = "Duct_WH";
					ValueList valueList = Application.ValueLists[listName];
					if (valueList != null) {
						this.comboBoxWithUnitSize1.Items.AddRange(valueList.GetValueArray());
						this.comboBoxWithUnitSize2.Items.AddRange(valueList.GetValueArray());
					}
					this.flatButtonExchangeSize.Show();
					this.comboBoxWithUnitSize3.Visible = false;
					this.labelSize3.Visible = false;
				} else {
					// Outside duct and point mode the size boxes are hidden and the size text
					// checkbox moves left to labelSize's X; buttonSetting moves left by the same
					// offset and the panel width is cut to end 5 px past the checkbox. Example:
					// checkbox at X 200 and label at X 10 shift buttonSetting left by 190.
					if (this.PointMode == false) {
						this.labelSize.Visible = false;
						this.comboBoxWithUnitSize1.Visible = false;
						this.labelSize2.Visible = false;
						this.comboBoxWithUnitSize2.Visible = false;
						this.labelSize3.Visible = false;
						this.comboBoxWithUnitSize3.Visible = false;
						this.buttonSetting.Location = new Point(buttonSetting.Location.X - (this.checkBoxSizeText.Location.X - this.labelSize.Location.X), buttonSetting.Location.Y);
						this.checkBoxSizeText.Location = new Point(this.labelSize.Location.X, this.checkBoxSizeText.Location.Y);
						this.Size = new Size(this.checkBoxSizeText.Location.X + this.checkBoxSizeText.Size.Width + 5, this.Size.Height);
						this.ductulatorButton.Visible = false;
						buttonSetting.Visible = false;
					}
					// Non-duct mode loads the "Pipe_Steel" value list into size 1 only and hides
					// the parts subset label, combo and setup button.
					string listName = "Pipe_Steel";
					ValueList valueList = Application.ValueLists[listName];
					if (valueList != null) {
						this.comboBoxWithUnitSize1.Items.AddRange(valueList.GetValueArray());
					}
					this.labelPartsSubset.Visible = false;
					this.comboBoxWithHeadlinePartsSubSet.Visible = false;
					buttonSetup.Visible = false;
				}
				this.materialMode = materialMode;
				this.parameterName = "Unknown";
				// materialMode picks the parameterName segment used in Parameters keys: 0 gives
				// "Pipe", 1 gives "Duct", and any other value gives "Elec". The MaterialMode
				// setter repeats this mapping.
				switch (materialMode) {
				case 0:
					this.parameterName = "Pipe";
					break;
				case 1:
					this.parameterName = "Duct";
					break;
				default:
					this.parameterName = "Elec";
					break;
				}
				this.noEvent = false;
				// Loading parameters
                string small = "Main.LocalSettings";
				this.buttonSetting.Image = Application.SmallImages[small];
				// In plan mode checkBoxSize takes labelSize's place at the start of the row, so
				// the size boxes are narrowed by 3 device pixels and chained left to right after
				// it. The plan subset combo is shown only in duct mode, and the purpose mark
				// checkbox is shown.
				if (this.PlanMode) {
					this.comboBoxWithUnitSize1.Width = this.comboBoxWithUnitSize1.Width - DpiHelper.ToDevice(3);
					this.comboBoxWithUnitSize2.Width = this.comboBoxWithUnitSize2.Width - DpiHelper.ToDevice(3);
					this.comboBoxWithUnitSize3.Width = this.comboBoxWithUnitSize3.Width - DpiHelper.ToDevice(3);
					this.comboBoxWithUnitSize1.Left = this.checkBoxSize.Right;
					this.labelSize2.Left = this.comboBoxWithUnitSize1.Right;
					this.comboBoxWithUnitSize2.Left = this.labelSize2.Right;
					this.labelSize3.Left = this.comboBoxWithUnitSize2.Right;
					this.comboBoxWithUnitSize3.Left = this.labelSize3.Right;
					this.flatButtonExchangeSize.Left = this.comboBoxWithUnitSize2.Right;
					this.labelSize.Visible = false;
					this.labelPartsSubset.Visible = false;
					this.comboBoxWithHeadlinePartsSubSet.Visible = false;
					this.buttonSetup.Visible = false;
					checkBoxSize.Visible = true;
					this.comboBoxWithHeadlinePlanSubset.Visible = this.DuctMode;
					checkBoxPurposeMark.Visible = true;
				}
				this.formatType = formatType;
				// An empty format type removes the size text option and the second and third
				// sizes, leaving one size row, and moves the plan subset combo just below
				// labelSize.
				if (String.IsNullOrEmpty(formatType)) {
					this.checkBoxSizeText.Visible = false;
					this.buttonSetting.Visible = false;
					this.labelSize2.Visible = false;
					this.comboBoxWithUnitSize2.Visible = false;
					this.labelSize3.Visible = false;
					this.comboBoxWithUnitSize3.Visible = false;
					this.comboBoxWithHeadlinePlanSubset.Top = this.labelSize.Bottom;
					this.Text = "作図方法";
				}
				// No refrigerant size setting is known until SetRefrigerantPipeSizeList supplies
				// one; ReplaceSizeControl and SetRefrigerantPipeSize check for null.
				this.refrigerantSizeSetting = null;
			} catch {
				base.Dispose(true);
				throw;
			}
		}

		/// <summary>
		/// コンポーネントのリソースを解放します。
		/// </summary>
		private void DisposeMethod() {
			// Disposes the designer component container. The GC.KeepAlive(this) calls here and
			// throughout the class keep the panel reachable up to that point and have no other
			// effect.
			if (this.components != null) {
				this.components.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// コントロールを初期化します。
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BranchCreateSizePanel));
			this.comboBoxWithUnitSize1 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
			this.labelSize = new System.Windows.Forms.Label();
			this.labelSize2 = new System.Windows.Forms.Label();
			this.comboBoxWithUnitSize2 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
			this.labelPartsSubset = new System.Windows.Forms.Label();
			this.comboBoxWithHeadlinePartsSubSet = new ValleLia.Forms.Controls.ObjectTreeComboBox();
			this.buttonSetup = new System.Windows.Forms.Button();
			this.flatButtonExchangeSize = new ValleLia.Forms.Controls.FlatButton();
			this.checkBoxSizeText = new System.Windows.Forms.CheckBox();
			this.buttonSetting = new System.Windows.Forms.Button();
			this.comboBoxWithUnitSize3 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
			this.labelSize3 = new System.Windows.Forms.Label();
			this.checkBoxSize = new System.Windows.Forms.CheckBox();
			this.comboBoxSizeRefrigerantPipe = new ValleLia.Forms.Controls.ComboBoxWithUnit();
			this.comboBoxWithHeadlinePlanSubset = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.checkBoxPurposeMark = new System.Windows.Forms.CheckBox();
			this.ductulatorButton = new ValleLia.Forms.Controls.FlatButton();
			this.refrigerantPipeSizeflatButton = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// comboBoxWithUnitSize1
			// 
			resources.ApplyResources(this.comboBoxWithUnitSize1, "comboBoxWithUnitSize1");
			this.comboBoxWithUnitSize1.BoxOnly = true;
			this.comboBoxWithUnitSize1.MaxLength = 23;
			this.comboBoxWithUnitSize1.Name = "comboBoxWithUnitSize1";
			this.comboBoxWithUnitSize1.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithUnitSize1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxWithUnitSize1.TextChanged += new System.EventHandler(this.ComboBoxWithUnitSize1_TextChanged);
			// 
			// labelSize
			// 
			resources.ApplyResources(this.labelSize, "labelSize");
			this.labelSize.Name = "labelSize";
			// 
			// labelSize2
			// 
			resources.ApplyResources(this.labelSize2, "labelSize2");
			this.labelSize2.Name = "labelSize2";
			// 
			// comboBoxWithUnitSize2
			// 
			resources.ApplyResources(this.comboBoxWithUnitSize2, "comboBoxWithUnitSize2");
			this.comboBoxWithUnitSize2.BoxOnly = true;
			this.comboBoxWithUnitSize2.MaxLength = 23;
			this.comboBoxWithUnitSize2.Name = "comboBoxWithUnitSize2";
			this.comboBoxWithUnitSize2.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithUnitSize2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxWithUnitSize2.TextChanged += new System.EventHandler(this.ComboBoxWithUnitSize2_TextChanged);
			// 
			// labelPartsSubset
			// 
			resources.ApplyResources(this.labelPartsSubset, "labelPartsSubset");
			this.labelPartsSubset.Name = "labelPartsSubset";
			// 
			// comboBoxWithHeadlinePartsSubSet
			// 
			resources.ApplyResources(this.comboBoxWithHeadlinePartsSubSet, "comboBoxWithHeadlinePartsSubSet");
			this.comboBoxWithHeadlinePartsSubSet.Expand = true;
			this.comboBoxWithHeadlinePartsSubSet.Name = "comboBoxWithHeadlinePartsSubSet";
			this.comboBoxWithHeadlinePartsSubSet.SelectedChanged += new System.EventHandler(this.ComboBoxWithHeadlinePartsSubSet_SelectedIndexChanged);
			// 
			// buttonSetup
			// 
			resources.ApplyResources(this.buttonSetup, "buttonSetup");
			this.buttonSetup.Name = "buttonSetup";
			this.buttonSetup.UseVisualStyleBackColor = true;
			this.buttonSetup.Click += new System.EventHandler(this.ButtonSetup_Click);
			// 
			// flatButtonExchangeSize
			// 
			resources.ApplyResources(this.flatButtonExchangeSize, "flatButtonExchangeSize");
			this.flatButtonExchangeSize.ButtonImageKey = "WHChange";
			this.flatButtonExchangeSize.FlatStyle = false;
			this.flatButtonExchangeSize.Name = "flatButtonExchangeSize";
			this.flatButtonExchangeSize.ShowImage = true;
			this.flatButtonExchangeSize.ShowText = false;
			this.flatButtonExchangeSize.ButtonClick += new System.EventHandler(this.FlatButtonExchangeSize_Click);
			// 
			// checkBoxSizeText
			// 
			resources.ApplyResources(this.checkBoxSizeText, "checkBoxSizeText");
			this.checkBoxSizeText.Name = "checkBoxSizeText";
			this.checkBoxSizeText.UseVisualStyleBackColor = true;
			this.checkBoxSizeText.CheckedChanged += new System.EventHandler(this.CheckBoxSizeText_CheckedChanged);
			// 
			// buttonSetting
			// 
			resources.ApplyResources(this.buttonSetting, "buttonSetting");
			this.buttonSetting.Name = "buttonSetting";
			this.buttonSetting.UseVisualStyleBackColor = true;
			this.buttonSetting.Click += new System.EventHandler(this.ButtonSetting_Click);
			// 
			// comboBoxWithUnitSize3
			// 
			resources.ApplyResources(this.comboBoxWithUnitSize3, "comboBoxWithUnitSize3");
			this.comboBoxWithUnitSize3.BoxOnly = true;
			this.comboBoxWithUnitSize3.MaxLength = 23;
			this.comboBoxWithUnitSize3.Name = "comboBoxWithUnitSize3";
			this.comboBoxWithUnitSize3.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithUnitSize3.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxWithUnitSize3.TextChanged += new System.EventHandler(this.ComboBoxWithUnitSize3_TextChanged);
			// 
			// labelSize3
			// 
			resources.ApplyResources(this.labelSize3, "labelSize3");
			this.labelSize3.Name = "labelSize3";
			// 
			// checkBoxSize
			// 
			resources.ApplyResources(this.checkBoxSize, "checkBoxSize");
			this.checkBoxSize.Checked = true;
			this.checkBoxSize.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxSize.Name = "checkBoxSize";
			this.checkBoxSize.UseVisualStyleBackColor = true;
			this.checkBoxSize.CheckedChanged += new System.EventHandler(this.CheckBoxSize_CheckedChanged);
			// 
			// comboBoxSizeRefrigerantPipe
			// 
			resources.ApplyResources(this.comboBoxSizeRefrigerantPipe, "comboBoxSizeRefrigerantPipe");
			this.comboBoxSizeRefrigerantPipe.BoxOnly = true;
			this.comboBoxSizeRefrigerantPipe.DropDownHeight = 400;
			this.comboBoxSizeRefrigerantPipe.DropDownMaximumHeight = 400;
			this.comboBoxSizeRefrigerantPipe.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxSizeRefrigerantPipe.MaxLength = 23;
			this.comboBoxSizeRefrigerantPipe.Name = "comboBoxSizeRefrigerantPipe";
			this.comboBoxSizeRefrigerantPipe.OwnerDrawItem = true;
			this.comboBoxSizeRefrigerantPipe.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxSizeRefrigerantPipe.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxSizeRefrigerantPipe.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.comboBoxSizeRefrigerantPipe_DrawItem);
			this.comboBoxSizeRefrigerantPipe.SelectedIndexChanged += new System.EventHandler(this.ComboBoxSizeRefrigerantPipe_SelectedIndexChanged);
			// 
			// comboBoxWithHeadlinePlanSubset
			// 
			resources.ApplyResources(this.comboBoxWithHeadlinePlanSubset, "comboBoxWithHeadlinePlanSubset");
			this.comboBoxWithHeadlinePlanSubset.MaxLength = 32766;
			this.comboBoxWithHeadlinePlanSubset.Name = "comboBoxWithHeadlinePlanSubset";
			this.comboBoxWithHeadlinePlanSubset.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxWithHeadlinePlanSubset.SelectedIndexChanged += new System.EventHandler(this.ComboBoxWithHeadlinePlanSubset_SelectedIndexChanged);
			// 
			// checkBoxPurposeMark
			// 
			resources.ApplyResources(this.checkBoxPurposeMark, "checkBoxPurposeMark");
			this.checkBoxPurposeMark.Name = "checkBoxPurposeMark";
			this.checkBoxPurposeMark.UseVisualStyleBackColor = true;
			this.checkBoxPurposeMark.CheckedChanged += new System.EventHandler(this.CheckBoxPurposeMark_CheckedChanged);
			// 
			// ductulatorButton
			// 
			resources.ApplyResources(this.ductulatorButton, "ductulatorButton");
			this.ductulatorButton.ButtonImageKey = "Ductulator";
			this.ductulatorButton.FlatStyle = false;
			this.ductulatorButton.Name = "ductulatorButton";
			this.ductulatorButton.ShowImage = true;
			this.ductulatorButton.ShowText = false;
			this.ductulatorButton.ButtonClick += new System.EventHandler(this.ductulatorButton_ButtonClick);
			// 
			// refrigerantPipeSizeflatButton
			// 
			resources.ApplyResources(this.refrigerantPipeSizeflatButton, "refrigerantPipeSizeflatButton");
			this.refrigerantPipeSizeflatButton.FlatStyle = false;
			this.refrigerantPipeSizeflatButton.Name = "refrigerantPipeSizeflatButton";
			this.refrigerantPipeSizeflatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
			this.refrigerantPipeSizeflatButton.ButtonClick += new System.EventHandler(this.refrigerantPipeSizeflatButton_ButtonClick);
			// 
			// BranchCreateSizePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.refrigerantPipeSizeflatButton);
			this.Controls.Add(this.ductulatorButton);
			this.Controls.Add(this.checkBoxPurposeMark);
			this.Controls.Add(this.comboBoxWithHeadlinePlanSubset);
			this.Controls.Add(this.comboBoxSizeRefrigerantPipe);
			this.Controls.Add(this.checkBoxSize);
			this.Controls.Add(this.comboBoxWithUnitSize3);
			this.Controls.Add(this.labelSize3);
			this.Controls.Add(this.buttonSetting);
			this.Controls.Add(this.checkBoxSizeText);
			this.Controls.Add(this.flatButtonExchangeSize);
			this.Controls.Add(this.buttonSetup);
			this.Controls.Add(this.labelPartsSubset);
			this.Controls.Add(this.comboBoxWithHeadlinePartsSubSet);
			this.Controls.Add(this.comboBoxWithUnitSize2);
			this.Controls.Add(this.labelSize2);
			this.Controls.Add(this.comboBoxWithUnitSize1);
			this.Controls.Add(this.labelSize);
			this.Name = "BranchCreateSizePanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// リソースを解放します。
		/// </summary>
		/// <param name="disposing"></param>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing) {
			// On an explicit dispose the owned components are released first, and finally ensures
			// base.Dispose still runs if that release throws. Finalizer calls only reach the base
			// class.
			if (disposing == true) {
				try {
					DisposeMethod();
				} finally {
					base.Dispose(true);
				}
			} else {
				base.Dispose(false);
			}
		}

		#region プロパティ
		/// <summary>
		/// ダクトサイズの初期値を取得または設定します。
		/// </summary>
		public double Size1 {
			// Reads and writes the box's parsed value. Callers that must not trigger
			// ComboBoxWithUnitSize1_TextChanged raise notEventSizeTextChanged around the
			// assignment.
			get {
				double result = this.comboBoxWithUnitSize1.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set {
				this.comboBoxWithUnitSize1.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ダクトサイズの初期値を取得または設定します。
		/// </summary>
		public double Size2 {
			get {
				double result = this.comboBoxWithUnitSize2.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set {
				this.comboBoxWithUnitSize2.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// ダクトサイズの初期値を取得または設定します。
		/// </summary>
		public double Size3 {
			get {
				double result = this.comboBoxWithUnitSize3.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set {
				this.comboBoxWithUnitSize3.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// フレキシブルダクトのサイズ1を取得します。
		/// </summary>
		public double FlexRouteSize
		{
			get
			{
				// When the box holds zero or less and has list items, the first item is used if it
				// parses above zero. Example: an empty box with first item "100" returns 100; if
				// that item parses to 0, the box's own value is returned.
				if (this.comboBoxWithUnitSize1.ValueDouble <= 0 && this.comboBoxWithUnitSize1.Items.Count > 0)
				{
					double value = StringConvert.ToDouble((string)this.comboBoxWithUnitSize1.Items[0]);
					if (value > 0)
					{
						GC.KeepAlive(this);
						return value;
					}
				}
				double result = this.comboBoxWithUnitSize1.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// サイズタイプを取得します。
		/// </summary>
		public string SizeType {
			get {
				return this.sizeType;
			}
		}

		/// <summary>
		/// 平面詳細化図モードかどうかを取得または設定します。
		/// </summary>
		public Boolean PlanMode {
			get {
				return this.planMode;
			}
			set {
				this.planMode = value;
			}
		}

		/// <summary>
		/// ダクトモードかどうかを取得または設定します。
		/// </summary>
		public Boolean DuctMode {
			get {
				return this.ductMode;
			}
			set {
				this.ductMode = value;
			}
		}

		/// <summary>
		/// ポイントモードかどうかを取得または設定します。
		/// </summary>
		public Boolean PointMode {
			get {
				return this.pointMode;
			}
			set {
				this.pointMode = value;
			}
		}

		/// <summary>
		/// サイズテキストデータを取得または設定します。
		/// </summary>
		public Boolean SizeText {
			get {
				// A hidden checkbox (no format type) reports false whatever its Checked state.
				if (this.checkBoxSizeText.Visible) {
					Boolean result = this.checkBoxSizeText.Checked;
					GC.KeepAlive(this);
					return result;
				} else {
					GC.KeepAlive(this);
					return false;
				}
			}
			set {
				this.checkBoxSizeText.Checked = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 設備材料を設定します。
		/// </summary>
		public int MaterialMode {
			set {
				// Setting the mode drops the loaded subset items, so AddPartsSubSetComboBox has to
				// run again, and switches the parameterName used by AcquireParameters and
				// UpdateParameters.
				this.comboBoxWithHeadlinePartsSubSet.Items = null;
				this.materialMode = value;
				this.parameterName = "Unknown";
				switch (value) {
				case 0:
					this.parameterName = "Pipe";
					break;
				case 1:
					this.parameterName = "Duct";
					break;
				default:
					this.parameterName = "Elec";
					break;
				}
			}
		}

		/// <summary>
		/// 配管用途IDを取得または設定します。
		/// </summary>
		public uint PartsSubSetID {
			get {
				// Returns 0 when nothing is selected or the selection is not a PartsSubSet, so 0
				// stands for no selection.
				if (this.comboBoxWithHeadlinePartsSubSet.SelectedObject != null) {
					PartsSubSet subSet = this.comboBoxWithHeadlinePartsSubSet.SelectedObject as PartsSubSet;
					if (subSet != null) {
						uint objectId = subSet.ID;
						GC.KeepAlive(this);
						return objectId;
					} else {
						GC.KeepAlive(this);
						return 0;
					}
				} else {
					return 0;
				}
			}
			set {
				// Finds the subset by ID and selects it through the key it was stored under: the
				// key recorded in subsetShortKeys, which may carry a "(n)" suffix for duplicates,
				// or else the subset's own short key. An unknown ID leaves the selection as it
				// was.
				if (this.comboBoxWithHeadlinePartsSubSet.Items != null) {
					foreach (PartsSubSet subSet in this.comboBoxWithHeadlinePartsSubSet.Items.Values) {
						if (subSet != null && subSet.ID == value) {
							string shortKey = null;
							if (this.subsetShortKeys != null && this.subsetShortKeys.ContainsKey(subSet.ID)) {
								shortKey = this.subsetShortKeys[subSet.ID];
							} else {
								shortKey = subSet.GetSubsetShortKey();
							}
							this.comboBoxWithHeadlinePartsSubSet.SelectedPath = shortKey;
							Invalidate(true);
							break;
						}
					}
				}
			}
		}
		/// <summary>
		/// パーツセットのコンボボックスのソートオーダーを設定します。
		/// </summary>
		public PartsSubSetOrder PartsSubSetOrder {
			set {
				// Replaces the tree sorter, which also sets the order of the paths GetSortPaths
				// returns to the plan-subset helpers.
				this.comboBoxWithHeadlinePartsSubSet.TreeViewNodeSorter = new PartsSubSet.TreeComboBoxSorter(value);
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// サイズ設定のチェックボックスのチェック状態を取得または設定します。
		/// </summary>
		public Boolean SizeCheckBoxChecked {
			get {
				Boolean result = this.checkBoxSize.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set {
				// Only plan mode accepts the value; other modes leave the checkbox as it is.
				if (this.planMode) {
					this.checkBoxSize.Checked = value;
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 冷媒配管のサイズコンボボックスの選択インデックスを取得または設定します。
		/// </summary>
		public int RefrigerantSizeSelectedIndex {
			get {
				int result = this.comboBoxSizeRefrigerantPipe.SelectedIndex;
				GC.KeepAlive(this);
				return result;
			}
			set {
				// An empty list ignores the value, and an out-of-range index selects the first
				// item. Example: with 3 items, a value of -1 or 5 selects index 0.
				if (this.comboBoxSizeRefrigerantPipe.Items.Count == 0) {
					GC.KeepAlive(this);
					return;
				}
				if (value < 0 || value >= this.comboBoxSizeRefrigerantPipe.Items.Count) {
					this.comboBoxSizeRefrigerantPipe.SelectedIndex = 0;
				} else {
					this.comboBoxSizeRefrigerantPipe.SelectedIndex = value;
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// サイズコントロールの使用可能状態を取得または設定します。
		/// </summary>
		public Boolean SizeEnabled {
			get {
				// The getter reports only size 1's state, while the setter switches all size
				// labels, boxes and refrigerant controls together.
				Boolean result = this.comboBoxWithUnitSize1.Enabled;
				GC.KeepAlive(this);
				return result;
			}
			set {
				this.labelSize.Enabled = value;
				this.labelSize2.Enabled = value;
				this.labelSize3.Enabled = value;
				this.checkBoxSize.Enabled = value;
				this.comboBoxWithUnitSize1.Enabled = value;
				this.comboBoxWithUnitSize2.Enabled = value;
				this.comboBoxWithUnitSize3.Enabled = value;
				this.flatButtonExchangeSize.Enabled = value;
				this.comboBoxSizeRefrigerantPipe.Enabled = value;
				this.refrigerantPipeSizeflatButton.Enabled = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 用途非表示状態を取得または設定します。
		/// </summary>
		public Boolean PurposeMarkHide {
			get {
				// The checkbox means show, so the property is its inverse: checked gives false.
				bool result = !this.checkBoxPurposeMark.Checked;
				GC.KeepAlive(this);
				return result;
			}
			set {
				Boolean temp = !value;
				this.checkBoxPurposeMark.Checked = temp;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 冷媒配管のサイズ情報を取得します。
		/// </summary>
		public ValleLia.Tools.RefrigerantSizeSetting RefrigerantSizeSetting
		{
			get
			{
				return this.refrigerantSizeSetting;
			}
		}
		#endregion
		#region メソッド
		#region 継承メソッド
		/// <summary>
		/// 作図条件を取得します。
		/// </summary>
		/// <remarks>
		/// 次の順序で呼ばれます。
		/// ・UpdateParameters
		/// ・AcquireParameters
		/// </remarks>
		public virtual void AcquireParameters() {
			// Get Main Parameters
			string modePath = "CmdPanel.Facility.PipingCreateSubSetPanel.";
			// Keys end with the material name followed by "Plan." in plan mode. Example: Duct in
			// plan mode reads "CmdPanel.Facility.PipingCreateSubSetPanel.SubsetDropW.DuctPlan.",
			// and outside plan mode "...SubsetDropW.Duct".
			string planPath = "";
			if (this.PlanMode) {
				planPath = "Plan.";
			}
			// The drop-down size defaults to 340 by 370 dots and is applied only when both stored
			// values are positive.
			int i = Parameters.GetDots(modePath + "SubsetDropW." + parameterName + planPath, 340, true);
			int j = Parameters.GetDots(modePath + "SubsetDropH." + parameterName + planPath, 370, true);
			if (i > 0 && j > 0) {
				Size size = new Size(i, j);
				this.comboBoxWithHeadlinePartsSubSet.SetDropSize(size);
			}
			System.Collections.Specialized.StringCollection collapseNames = new System.Collections.Specialized.StringCollection();
			// Collapsed node names are stored as a count plus one key per index; empty and
			// repeated names are skipped before being handed to the tree combo.
			int num = Parameters.GetInt32(modePath + "SubsetCollapse.Count." + parameterName + planPath, 0);
			for (int k = 0; k < num; k++) {
				string collapseName = Parameters.GetString(modePath + "SubsetCollapse." + k + "." + parameterName + planPath, "");
				if (!(String.IsNullOrEmpty(collapseName) == true || collapseNames.Contains(collapseName) == true)) collapseNames.Add(collapseName);
			}
			this.comboBoxWithHeadlinePartsSubSet.SetCollapseNames(collapseNames);
			// Point mode alone restores the plan settings and purpose mark. The checkbox handler
			// is called directly because assigning an unchanged Checked value raises no
			// CheckedChanged event, yet the enabled states still need syncing.
			if (this.PointMode) {
				if (this.PlanMode) {
					checkBoxSize.Checked = Parameters.GetBoolean(modePath + "UseSize" + planPath, false);
					CheckBoxSize_CheckedChanged(null, null);
					string str = "スパイラルダクト";
					string key = "PlanSubset";
					this.comboBoxWithHeadlinePlanSubset.Text = Parameters.GetString(modePath + key + planPath, str);
					// If the stored text matches no item, the first item is chosen, which raises
					// SelectedIndexChanged and syncs the parts subset; otherwise the sync is done
					// directly.
					if (this.comboBoxWithHeadlinePlanSubset.SelectedIndex < 0) {
						this.comboBoxWithHeadlinePlanSubset.SelectedIndex = 0;
					} else {
						SetPartsSubSetByPlanSubSet();
					}
				}
				// This key has no mode or material part, so every panel shares the purpose mark
				// setting.
				string path = "CmdPanel.Facility.PipingCreatePanel.PurposeMarkHide";
				this.PurposeMarkHide = Parameters.GetBoolean(path, false);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 作図条件に選択されたサイズを取得します。
		/// </summary>
		/// <param name="size">サイズ</param>
		public void AcquireSizeParametersByPlanSize(FacilitySize size) {
			// Get fills its arguments in reverse, so dia3 feeds Size1 and dia1 feeds Size3.
			if (size != null) {
				double dia1 = 0, dia2 = 0, dia3 = 0;
				size.Get(ref dia3, ref dia2, ref dia1);
				// For round pipe and duct categories each value is snapped to the nearest list
				// entry through FindNearSize; rectangular duct and electrical categories take the
				// values unchanged.
				if (!FacilitySize.IsRectDuctCategory(size.Category) && !FacilitySize.IsElRackCategory(size.Category) && !FacilitySize.IsElDuctCategory(size.Category) && !FacilitySize.IsElLacewayCategory(size.Category) && !FacilitySize.IsElBusductCategory(size.Category)) {
					// With the refrigerant combo shown, sizes 2 and 3 are set without running
					// their TextChanged handlers, and the category is taken from the given size
					// before Size1 and the preset selection are updated.
					if (this.comboBoxSizeRefrigerantPipe.Visible) {
						this.notEventSizeTextChanged = true;
						if (this.comboBoxWithUnitSize2.Visible) {
							this.Size2 = this.FindNearSize(this.comboBoxWithUnitSize2, dia2);
						}
						if (FacilitySize.IsRefrigerantPipe3Category(size.Category)) {
							this.Size3 = this.FindNearSize(this.comboBoxWithUnitSize3, dia1);
						}
						this.notEventSizeTextChanged = false;
						this.sizeType = size.Category;
					}
					// Size 1 is written only while the size checkbox is unchecked, that is while
					// the purpose supplies the size.
					if (this.comboBoxWithUnitSize1.Visible && !this.SizeCheckBoxChecked) {
						this.Size1 = this.FindNearSize(this.comboBoxWithUnitSize1, dia3);
					}
					if (this.comboBoxSizeRefrigerantPipe.Visible) {
						this.SetRefrigerantPipeSize();
					}
				} else {
					if (this.comboBoxWithUnitSize1.Visible && !this.SizeCheckBoxChecked) {
						this.Size1 = dia3;
					}
					if (this.comboBoxWithUnitSize2.Visible) {
						this.Size2 = dia2;
					}
					if (this.comboBoxWithUnitSize3.Visible) {
						this.Size3 = dia1;
					}
				}
			}
		}

		/// <summary>
		/// 作図条件に従って制御項目を更新します。
		/// </summary>
		public virtual void UpdateParameters() {
			// Get Main Parameters
			string modePath = "CmdPanel.Facility.PipingCreateSubSetPanel.";
			// Mirrors AcquireParameters with the same key layout, so values written here are the
			// ones read back there.
			string planPath = "";
			if (this.PlanMode) {
				planPath = "Plan.";
			}
			Size size = this.comboBoxWithHeadlinePartsSubSet.GetDropSize();
			Parameters.SetDots(modePath + "SubsetDropW." + parameterName + planPath, size.Width);
			Parameters.SetDots(modePath + "SubsetDropH." + parameterName + planPath, size.Height);
			System.Collections.Specialized.StringCollection collapseNames = this.comboBoxWithHeadlinePartsSubSet.GetCollapseNames();
			Parameters.set_Int32(modePath + "SubsetCollapse.Count." + parameterName + planPath, collapseNames.Count);
			for (int i = 0; i < collapseNames.Count; i++) {
				Parameters.set_String(modePath + "SubsetCollapse." + i + "." + parameterName + planPath, collapseNames[i]);
			}
			if (this.PointMode) {
				if (this.PlanMode) {
					Parameters.set_Boolean(modePath + "UseSize" + planPath, this.checkBoxSize.Checked);
					Parameters.set_String(modePath + "PlanSubset" + planPath, this.comboBoxWithHeadlinePlanSubset.Text);
				}
				// The current sizes are saved under the current size category as well, through
				// UpdateSizeParameters.
				UpdateSizeParameters();
			}
		}
		/// <summary>
		/// 指定コントロールの移動順を設定します。
		/// </summary>
		/// <param name="list">移動順リスト</param>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) {
			// Enter moves focus through sizes 1, 2 and 3 in that order within group 0.
			list.Add(this.comboBoxWithUnitSize1, 0);
			list.Add(this.comboBoxWithUnitSize2, 0);
			list.Add(this.comboBoxWithUnitSize3, 0);
			GC.KeepAlive(this);
		}
		#endregion

		/// <summary>
		/// サイズを選択しているかどうかを取得します。
		/// </summary>
		public bool IsSelectedPurposeSize() {
			// True when the size checkbox is unchecked; most enable logic sets the size controls
			// to the inverse of this result.
			bool result = !this.checkBoxSize.Checked;
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// 配管がペア管系かどうかを取得します。
		/// </summary>
		public bool IsRefrigerantPipe2() {
			// Answers false whenever the refrigerant combo is hidden, whatever the stored
			// category.
			if (this.comboBoxSizeRefrigerantPipe.Visible) {
				bool result = FacilitySize.IsRefrigerantPipe2Category(this.sizeType);
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// 配管がトリプル管系かどうかを取得します。
		/// </summary>
		public bool IsRefrigerantPipe3() {
			if (this.comboBoxSizeRefrigerantPipe.Visible) {
				bool result = FacilitySize.IsRefrigerantPipe3Category(this.sizeType);
				GC.KeepAlive(this);
				return result;
			}
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// サイズリストを設定します。
		/// </summary>
		/// <param name="sizes1">寸法1</param>
		/// <param name="sizes2">寸法2</param>
		/// <param name="sizes3">寸法3</param>
		/// <param name="sizeType">サイズタイプ</param>
		public void SetSizeList(List<string> sizes1, List<string> sizes2, List<string> sizes3, string sizeType)
		{
			double size1 = 0, size2 = 0, size3 = 0;
			// The size checkbox can be used only when a size category is given.
			this.checkBoxSize.Enabled = !String.IsNullOrEmpty(sizeType);
			if (this.PlanMode) {
				this.comboBoxWithUnitSize1.Left = this.checkBoxSize.Right;
			} else {
				this.comboBoxWithUnitSize1.Left = this.labelSize.Right;
			}
			this.comboBoxWithUnitSize2.Left = this.labelSize2.Right;
			this.comboBoxWithUnitSize3.Left = this.labelSize3.Right;
			this.labelSize2.Visible = true;
			this.labelSize3.Visible = true;
			// Without a category, sizes 1 and 2 are shown disabled, every other size and
			// refrigerant control is hidden, and sizeType keeps its previous value.
			if (String.IsNullOrEmpty(sizeType)) {
				this.comboBoxWithUnitSize1.Visible = true;
				this.comboBoxWithUnitSize2.Visible = true;
				this.labelSize2.Visible = true;
				this.comboBoxWithUnitSize3.Visible = false;
				this.labelSize3.Visible = false;
				this.flatButtonExchangeSize.Visible = false;
				this.comboBoxSizeRefrigerantPipe.Visible = false;
				this.refrigerantPipeSizeflatButton.Visible = false;
				this.comboBoxWithUnitSize1.Enabled = false;
				this.labelSize.Enabled = false;
				this.comboBoxWithUnitSize2.Enabled = false;
				this.labelSize2.Enabled = false;
				this.comboBoxWithUnitSize3.Enabled = false;
				this.labelSize3.Enabled = false;
				ductulatorButton.Enabled = false;
				GC.KeepAlive(this);
			} else {
				size1 = 0;
				size2 = 0;
				size3 = 0;
				// The old category's sizes are saved before sizeType changes and the new
				// category's saved sizes are read after; in the other order the old values would
				// be stored under the new category's keys.
				UpdateSizeParameters();
				this.sizeType = sizeType;
				// A missing second list selects the single-size defaults in AcquireSizeParameters.
				this.AcquireSizeParameters(sizes2 == null, ref size1, ref size2, ref size3);
				this.comboBoxWithUnitSize1.Items.Clear();
				this.comboBoxWithUnitSize2.Items.Clear();
				this.comboBoxWithUnitSize3.Items.Clear();
				if (sizes1 != null) {
					this.comboBoxWithUnitSize1.Items.AddRange(sizes1.ToArray());
				}
				if (sizes2 != null) {					
					this.comboBoxWithUnitSize2.Items.AddRange(sizes2.ToArray());
				}
				// Without a third list, size 3 is filled from the second list, though it is hidden
				// further down because sizes3 is null.
				if (sizes3 != null) {					
					this.comboBoxWithUnitSize3.Items.AddRange(sizes3.ToArray());
				} else {
					if (sizes2 != null) {						
						this.comboBoxWithUnitSize3.Items.AddRange(sizes2.ToArray());
					}
				}
				// A saved value whose text is in the list is used as is; otherwise the entry with
				// the smallest absolute difference wins, with ties kept by the earlier entry.
				// Example: saved 210 with items "200" and "250" gives differences 10 and 40, so
				// 200.
				if (sizes1 != null) {
					this.comboBoxWithUnitSize1.Enabled = true;
					double nearSize;
					double size = size1;
					if (this.comboBoxWithUnitSize1.Items.Contains(size.ToString())) {
						nearSize = size1;
						this.comboBoxWithUnitSize1.Text = nearSize.ToString();
					} else {
						double nearDiff = -1;						
						foreach (string s in this.comboBoxWithUnitSize1.Items) {
							double a = StringConvert.ToDouble(s);
							if (nearDiff < 0) {
								nearDiff = System.Math.Abs(a - size1);
								size1 = a;
							} else {
								double diff = System.Math.Abs(a - size1);
								if (diff < nearDiff) {
									nearDiff = diff;
									size1 = a;
								}
							}
						}
						nearSize = size1;
						this.comboBoxWithUnitSize1.Text = nearSize.ToString();
					}
					this.comboBoxWithUnitSize1.Enabled = !this.IsSelectedPurposeSize();
					this.labelSize.Enabled = !this.IsSelectedPurposeSize();
				} else {
					this.comboBoxWithUnitSize1.Enabled = false;
					this.labelSize.Enabled = false;
				}
				if (sizes2 != null) {
					double size = size2;
					double nearSize;
					if (this.comboBoxWithUnitSize2.Items.Contains(size.ToString())) {
						nearSize = size2;
						this.comboBoxWithUnitSize2.Text = nearSize.ToString();
					} else {
						double nearDiff = -1;
						foreach (string s in this.comboBoxWithUnitSize2.Items) {
							double a = StringConvert.ToDouble(s);
							if (nearDiff < 0) {
								nearDiff = System.Math.Abs(a - size2);
								size2 = a;
							} else {
								double diff = System.Math.Abs(a - size2);
								if (diff < nearDiff) {
									nearDiff = diff;
									size2 = a;
								}
							}
						}
						nearSize = size2;
						this.comboBoxWithUnitSize2.Text = nearSize.ToString();
					}
					this.comboBoxWithUnitSize2.Enabled = !this.IsSelectedPurposeSize();
					this.labelSize2.Enabled = !this.IsSelectedPurposeSize();
				} else {
					this.comboBoxWithUnitSize2.Enabled = false;
					this.labelSize2.Enabled = false;
				}
				if (sizes3 != null) {
					double size = size3;
					double nearSize;
					if (this.comboBoxWithUnitSize3.Items.Contains(size.ToString())) {
						nearSize = size3;
						this.comboBoxWithUnitSize3.Text = nearSize.ToString();
					} else {
						double nearDiff = -1;
						foreach (string s in this.comboBoxWithUnitSize3.Items) {
							double a = StringConvert.ToDouble(s);
							if (nearDiff < 0) {
								nearDiff = System.Math.Abs(a - size3);
								size3 = a;
							} else {
								double diff = System.Math.Abs(a - size3);
								if (diff < nearDiff) {
									nearDiff = diff;
									size3 = a;
								}
							}
						}
						nearSize = size3;
						this.comboBoxWithUnitSize3.Text = nearSize.ToString();
					}
					this.comboBoxWithUnitSize3.Enabled = !this.IsSelectedPurposeSize();
					this.labelSize3.Enabled = !this.IsSelectedPurposeSize();
				} else {
					this.comboBoxWithUnitSize3.Enabled = false;
					this.labelSize3.Enabled = false;
				}
				// The exchange button follows size 2's enabled state.
				this.flatButtonExchangeSize.Enabled = this.comboBoxWithUnitSize2.Enabled;
				// For categories that are neither electrical rectangular nor rectangular duct, the
				// values are snapped again and written through the Size properties; size 1 is not
				// snapped when it is 0. Rectangular categories write the values as they are.
				if (!FacilitySize.IsElRectCategory(this.sizeType) && !FacilitySize.IsRectDuctCategory(this.sizeType)) {
					if (sizes1 != null) {
						double size = size1;
						if (this.comboBoxWithUnitSize1.Items.Contains(size.ToString()) == false && size1 != 0) {
							double nearDiff = -1;
							foreach (string s in this.comboBoxWithUnitSize1.Items) {
								double a = StringConvert.ToDouble(s);
								if (nearDiff < 0) {
									nearDiff = System.Math.Abs(a - size1);
									size1 = a;
								} else {
									double diff = System.Math.Abs(a - size1);
									if (diff < nearDiff) {
										nearDiff = diff;
										size1 = a;
									}
								}
							}
							this.Size1 = size1;
						} else {
							this.Size1 = size1;
						}
					}
					if (sizes2 != null) {
						double size = size2;
						if (this.comboBoxWithUnitSize2.Items.Contains(size.ToString())) {
							this.Size2 = size2;
						} else {
							double nearDiff = -1;
							foreach (string s in this.comboBoxWithUnitSize2.Items) {
								double a = StringConvert.ToDouble(s);
								if (nearDiff < 0) {
									nearDiff = System.Math.Abs(a - size2);
									size2 = a;
								} else {
									double diff = System.Math.Abs(a - size2);
									if (diff < nearDiff) {
										nearDiff = diff;
										size2 = a;
									}
								}
							}
							this.Size2 = size2;
						}
					}
					if (sizes3 != null) {
						double size = size3;
						if (this.comboBoxWithUnitSize3.Items.Contains(size.ToString())) {
							this.Size3 = size3;
						} else {
							double nearSize = -1;
							foreach (string s in this.comboBoxWithUnitSize3.Items) {
								double a = StringConvert.ToDouble(s);
								if (nearSize < 0) {
									nearSize = System.Math.Abs(a - size3);
									size3 = a;
								} else {
									double diff = System.Math.Abs(a - size3);
									if (diff < nearSize) {
										nearSize = diff;
										size3 = a;
									}
								}
							}
							this.Size3 = size3;
						}
					}
				} else {
					this.Size1 = size1;
					this.Size2 = size2;
					this.Size3 = size3;
				}
				// Each size box and its label are shown only when its list was supplied; the
				// exchange button also needs a non-pipe material mode.
				if (sizes1 != null) {
					this.comboBoxWithUnitSize1.Visible = true;
					this.labelSize.Visible = true;
				} else {
					this.comboBoxWithUnitSize1.Visible = false;
					this.labelSize.Visible = false;
				}
				if (sizes2 != null) {
					this.comboBoxWithUnitSize2.Visible = true;
					this.labelSize2.Visible = true;
					this.comboBoxWithUnitSize2.Enabled = !this.IsSelectedPurposeSize();
					if (this.materialMode == 0) {
						this.flatButtonExchangeSize.Visible = false;
					} else {
						this.flatButtonExchangeSize.Visible = true;
					}
				} else {
					this.comboBoxWithUnitSize2.Visible = false;
					this.labelSize2.Visible = false;
					this.flatButtonExchangeSize.Visible = false;
				}
				if (sizes3 != null) {
					this.comboBoxWithUnitSize3.Visible = true;
					this.labelSize3.Visible = true;
					this.comboBoxWithUnitSize3.Enabled = !this.IsSelectedPurposeSize();
				} else {
					this.comboBoxWithUnitSize3.Visible = false;
					this.labelSize3.Visible = false;
				}
				this.comboBoxWithUnitSize1.Enabled = !this.IsSelectedPurposeSize();
				this.comboBoxSizeRefrigerantPipe.Visible = false;
				this.refrigerantPipeSizeflatButton.Visible = false;
				// Refrigerant categories show the preset combo and its button at the start of the
				// row, select the matching preset, move the size boxes behind the button and hide
				// the size 2 and 3 labels.
				if (FacilitySize.IsRefrigerantPipeCategory(this.sizeType)) {
					this.comboBoxSizeRefrigerantPipe.Visible = true;
					this.refrigerantPipeSizeflatButton.Visible = true;
					this.comboBoxSizeRefrigerantPipe.Enabled = !this.IsSelectedPurposeSize();
					this.refrigerantPipeSizeflatButton.Enabled = !this.IsSelectedPurposeSize();
					this.SetRefrigerantPipeSize();
					if (this.PlanMode) {
						this.comboBoxSizeRefrigerantPipe.Left = this.checkBoxSize.Right;
					} else {							
						this.comboBoxSizeRefrigerantPipe.Left = this.labelSize.Right;
					}
					this.refrigerantPipeSizeflatButton.Left = this.comboBoxSizeRefrigerantPipe.Right;
					this.ReplaceSizeControl(this.refrigerantPipeSizeflatButton.Right);
					this.labelSize2.Visible = false;
					this.labelSize3.Visible = false;
				}
				// The ductulator button is disabled for refrigerant and copper refrigerant
				// categories and enabled for every other category.
				if (FacilitySize.IsRefrigerantPipeCategory(this.sizeType) || FacilitySize.IsCopperRefrigerantPipeCategory(this.sizeType)) {
					this.ductulatorButton.Enabled = false;
				} else {
					this.ductulatorButton.Enabled = true;
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 配管用途コンボボックスのアイテムを削除します。
		/// </summary>
		public void ClearPartsSubSetComboBox() {
			// Unlike the MaterialMode setter, this empties the existing collection rather than
			// replacing it with null.
			this.comboBoxWithHeadlinePartsSubSet.Items.Clear();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 配管用途コンボボックスにアイテムを追加します。
		/// </summary>
		public void AddPartsSubSetComboBox(DbEntities entities) {
			// Subsets are filtered by material mode: 0 keeps pipes, 1 keeps ducts (in plan mode
			// without rectangular or polygonal cardboard ducts), 2 to 6 keep one electrical kind
			// each, and 7 keeps all five electrical kinds. Other subsets are skipped.
			if (entities != null) {
				PartsSubSet subSet;
				Dictionary<string, object> items = new Dictionary<string, object>();
				// noEvent blocks SubSet_SelectedIndex while the items are swapped and the first
				// object is selected.
				this.noEvent = true;
				foreach (DbEntity entity in entities.Values) {
					subSet = entity as PartsSubSet;
					if (this.subsetShortKeys == null) {
						this.subsetShortKeys = new Dictionary<uint, string>();
					}
					if (subSet != null) {
						if (this.materialMode == 1 && subSet.IsDuct()) {
							if (this.PlanMode) {
								if (subSet.IsRectCardboardDuct()) continue;
								if (subSet.IsPolygonCardboardDuct()) continue;
							}
						} else if ((this.materialMode == 2 || this.materialMode == 7) && subSet.IsElRack()) {
						} else if ((this.materialMode == 3 || this.materialMode == 7) && subSet.IsElDuct()) {
						} else if ((this.materialMode == 4 || this.materialMode == 7) && subSet.IsElLaceway()) {
						} else if ((this.materialMode == 5 || this.materialMode == 7) && subSet.IsElBusduct()) {
						} else if ((this.materialMode == 6 || this.materialMode == 7) && subSet.IsElPipe()) {
						} else if (this.materialMode == 0 && subSet.IsPipe()) {
						} else continue;
						// Items are keyed by short key. A repeated key gets "(1)" up to "(99)",
						// and a subset is left out if all of those are taken. Example: three
						// subsets with key "K" become "K", "K(1)" and "K(2)", and subsetShortKeys
						// maps each ID to its own key.
						string shortKey = subSet.GetSubsetShortKey();
						if (!items.ContainsKey(shortKey)) {
							items.Add(shortKey, subSet);
							this.subsetShortKeys[subSet.ID] = shortKey;
						} else {
							for (int i = 1; i < 100; i++) {
								if (items.ContainsKey(shortKey + "(" + i + ")") == false) {
									items.Add(shortKey + "(" + i + ")", subSet);
									this.subsetShortKeys[subSet.ID] = shortKey + "(" + i + ")";
									break;
								}
							}
						}
					}
				}
				this.comboBoxWithHeadlinePartsSubSet.Items = items;
				this.comboBoxWithHeadlinePartsSubSet.SelectFirstObject();
				this.noEvent = false;
			}
		}

		/// <summary>
		/// コンボボックスの用途を選択します。
		/// </summary>
		/// <param name="size"></param>
		public void SetPartsSubSet(FacilitySize size) {
			// Acts only for duct and electrical sizes. The current selection is kept when its
			// first pipe's category equals the size's; otherwise the first exact category match is
			// selected.
			PartsSubSet tsubSet;
			string roundUpPath = null;
			string spiralPath = null;
			if (this.comboBoxWithHeadlinePartsSubSet.Items != null && size != null) {
				if (size.IsDuctCategory() || size.IsElCategory()) {
					spiralPath = roundUpPath = "";
					if (this.comboBoxWithHeadlinePartsSubSet.SelectedObject != null) {
						tsubSet = this.comboBoxWithHeadlinePartsSubSet.SelectedObject as PartsSubSet;
						if (tsubSet != null && tsubSet.Pipes != null && tsubSet.Pipes.Count > 0) {
							string category = null;
							if (tsubSet.Pipes[0].GetSizeCategory(ref category)) {
								if (size.Category == category) {
									GC.KeepAlive(this);
									return;
								}
							}
						}
					}
					foreach (PartsSubSet subSet in this.comboBoxWithHeadlinePartsSubSet.Items.Values) {
						if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0) {
							string category = null;
							if (subSet.Pipes[0].GetSizeCategory(ref category)) {
								string shortKey = null;
								if (this.subsetShortKeys != null && this.subsetShortKeys.ContainsKey(subSet.ID)) {
									shortKey = this.subsetShortKeys[subSet.ID];
								} else {
									shortKey = subSet.GetSubsetShortKey();
								}
								if (size.Category == category) {
									this.comboBoxWithHeadlinePartsSubSet.SelectedPath = shortKey;
									GC.KeepAlive(this);
									return;
								} else {
									// Fallbacks when no exact match exists: the first spiral-duct
									// subset for a circular duct size, or else the first subset
									// whose category has the size's type. If neither exists the
									// selection stays.
									if (String.IsNullOrEmpty(roundUpPath)) {										
										if (size.Type == FacilitySize.GetSizeType(category)) {
											roundUpPath = shortKey;
										}
									}
									if (String.IsNullOrEmpty(spiralPath)) {										
										if (size.IsCircleDuctType() && FacilitySize.IsSpiralDuctCategory(category)) {
											spiralPath = shortKey;
										}
									}
								}
							}
						}
					}
					if (!String.IsNullOrEmpty(spiralPath)) {
						this.comboBoxWithHeadlinePartsSubSet.SelectedPath = spiralPath;
					} else if (!String.IsNullOrEmpty(roundUpPath)) {
						this.comboBoxWithHeadlinePartsSubSet.SelectedPath = roundUpPath;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// コンボボックスの用途を選択します。
		/// </summary>
		/// <param name="strName"></param>
		public void SetPartsSubSet(string strName, Boolean needSubsetName) {
			// Looks for an exact name first, then for the first name containing the text.
			var name = strName;
			if (this.comboBoxWithHeadlinePartsSubSet.Items != null && !String.IsNullOrEmpty(name)) {
				foreach (PartsSubSet subSet in this.comboBoxWithHeadlinePartsSubSet.Items.Values) {
					if (subSet != null && subSet.Name == name) {
						string shortKey = null;
						if (this.subsetShortKeys != null && this.subsetShortKeys.ContainsKey(subSet.ID)) {
							shortKey = this.subsetShortKeys[subSet.ID];
						} else {
							shortKey = subSet.GetSubsetShortKey();
						}
						this.comboBoxWithHeadlinePartsSubSet.SelectedPath = shortKey;
						GC.KeepAlive(this);
						return;
					}
				}
				foreach (PartsSubSet subset in this.comboBoxWithHeadlinePartsSubSet.Items.Values) {
					if (subset != null && subset.Name.Contains(name)) {
						string shortKey = null;
						if (this.subsetShortKeys != null && this.subsetShortKeys.ContainsKey(subset.ID)) {
							shortKey = this.subsetShortKeys[subset.ID];
						} else {
							shortKey = subset.GetSubsetShortKey();
						}
						this.comboBoxWithHeadlinePartsSubSet.SelectedPath = shortKey;
						GC.KeepAlive(this);
						return;
					}
				}
			}
			// When nothing matches and a name is required, the user is asked; on yes
			// SubSet_SetupClick runs synchronously so handlers can add the subset, and only an
			// exact name match is retried afterwards.
			if (needSubsetName) {
				if (System.Windows.Forms.MessageBox.Show(name + "用途が設定されていません。用途を追加しますか", "作図", System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.Yes) {
					SubSet_SetupClick?.Invoke(this, null);
					if (this.comboBoxWithHeadlinePartsSubSet.Items != null && !String.IsNullOrEmpty(name)) {
						foreach (PartsSubSet subSet in this.comboBoxWithHeadlinePartsSubSet.Items.Values) {
							if (subSet != null && subSet.Name == name) {
								string shortKey = null;
								if (this.subsetShortKeys != null && this.subsetShortKeys.ContainsKey(subSet.ID)) {
									shortKey = this.subsetShortKeys[subSet.ID];
								} else {
									shortKey = subSet.GetSubsetShortKey();
								}
								this.comboBoxWithHeadlinePartsSubSet.SelectedPath = shortKey;
								GC.KeepAlive(this);
								break;
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// 選択した用途に対応する平面詳細図用途コンボボックスを選択します。
		/// </summary>
		public void SetPlanSubset() {
			// Needs a visible plan combo and loaded subset items.
			if (!this.comboBoxWithHeadlinePlanSubset.Visible) {
				GC.KeepAlive(this);
				return;
			}
			if (this.comboBoxWithHeadlinePartsSubSet.Items == null) {
				GC.KeepAlive(this);
				return;
			}
			List<string> paths = this.comboBoxWithHeadlinePartsSubSet.GetSortPaths();
			PartsSubSet subSet;
			// With no sort paths, the first rectangular duct subset is selected and the paths are
			// read again.
			if (paths == null || paths.Count == 0) {
				string path = null;
				foreach (string p in this.comboBoxWithHeadlinePartsSubSet.Items.Keys) {
					subSet = this.comboBoxWithHeadlinePartsSubSet.Items[p] as PartsSubSet;
					if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0) {
						if (subSet.Pipes[0].IsRectDuct()) {
							path = p;
							break;
						}
					}
				}
				if (path != null) {
					this.comboBoxWithHeadlinePartsSubSet.SelectedPath = path;
					paths = this.comboBoxWithHeadlinePartsSubSet.GetSortPaths();
				}
			}
			if (paths == null || paths.Count == 0) {
				GC.KeepAlive(this);
				return;
			}
			// The plan combo is rebuilt with at most one entry each for rectangular, spiral,
			// flexible, circular and pipe ducts, in that order, each named by the second segment
			// of its backslash-separated path.
			this.comboBoxWithHeadlinePlanSubset.Items.Clear();
			SubsetItem subsetItem = this.GetRectDuctPartsSubSet(paths);
			if (subsetItem != null) {
				this.comboBoxWithHeadlinePlanSubset.Items.Add(subsetItem);
			}
			subsetItem = this.GetSpDuctPartsSubSet(paths);
			if (subsetItem != null) {
				this.comboBoxWithHeadlinePlanSubset.Items.Add(subsetItem);
			}
			subsetItem = this.GetFlxDuctPartsSubSet(paths);
			if (subsetItem != null) {
				this.comboBoxWithHeadlinePlanSubset.Items.Add(subsetItem);
			}
			subsetItem = this.GetCircleDuctPartsSubSet(paths);
			if (subsetItem != null) {
				this.comboBoxWithHeadlinePlanSubset.Items.Add(subsetItem);
			}
			subsetItem = this.GetPipeDuctPartsSubSet(paths);
			if (subsetItem != null) {
				this.comboBoxWithHeadlinePlanSubset.Items.Add(subsetItem);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 冷媒配管サイズのコンボボックスの中身を切り替えます。
		/// </summary>
		/// <param name="refrigerantSizeSetting">冷媒配管サイズ設定クラス</param>
		/// <param name="sizeType">カテゴリタイプ</param>
		public void SetRefrigerantPipeSizeList(ValleLia.Tools.RefrigerantSizeSetting refrigerantSizeSetting, string sizeType) {
			// The setting is kept for later lookups. With no format type every preset is listed;
			// otherwise only presets whose triple and pair flags both match the given category.
			this.refrigerantSizeSetting = refrigerantSizeSetting;
			this.comboBoxSizeRefrigerantPipe.Items.Clear();
			if (refrigerantSizeSetting != null && refrigerantSizeSetting.Count > 0) {
				Boolean isTriple = FacilitySize.IsRefrigerantPipe3Category(sizeType);
				Boolean isPair = FacilitySize.IsRefrigerantPipe2Category(sizeType);
				Size maxSize = this.comboBoxSizeRefrigerantPipe.Size;
				for (int i = 0; i < refrigerantSizeSetting.Count; i++) {
					// Each entry shows the preset name with parentheses, a space and its size
					// text; the setting's indexer supplies the tooltip.
					RefrigerantSizeItem item = new RefrigerantSizeItem(refrigerantSizeSetting.get_NameTextWithParenthesis(i) + " " + refrigerantSizeSetting.get_SizeText(i), refrigerantSizeSetting[i], refrigerantSizeSetting.get_Item(i));
					if (String.IsNullOrEmpty(this.formatType) || isTriple == item.RefrigerantSizeInfo.IsTriple && isPair == item.RefrigerantSizeInfo.IsPair) {
						this.comboBoxSizeRefrigerantPipe.Items.Add(item);
						Size size = System.Windows.Forms.TextRenderer.MeasureText(item.Name, this.comboBoxSizeRefrigerantPipe.Font);
						if (maxSize.Width < size.Width) {
							maxSize.Width = size.Width;
						}
					}
				}
				// The drop-down is made as wide as the widest measured name, but no narrower than
				// the combo itself.
				this.comboBoxSizeRefrigerantPipe.DropDownWidth = maxSize.Width;
			}
			this.ReplaceSizeControl(this.refrigerantPipeSizeflatButton.Right);
			// A matching preset is selected only once size 1 has list items to read sizes from.
			if (this.comboBoxWithUnitSize1.Items.Count > 0) {
				this.SetRefrigerantPipeSize();
			}
		}
		/// <summary>
		/// サイズコントロールの位置を変更します。
		/// </summary>
		/// <param name="right">更新したボタンのRight値</param>
		public void ReplaceSizeControl(int right) {
			// When the setting does not list gas sizes first, the boxes are reversed: sizes 3, 1,
			// 2 for triple pipes, or 2 then 1. Example: right 300 with 60-wide boxes puts size 2
			// at 300 and size 1 at 360. Otherwise sizes 1, 2, 3 run from right.
			if (this.refrigerantSizeSetting != null && !this.refrigerantSizeSetting.IsGasSizeFirst()) {
				if (this.comboBoxWithUnitSize3.Visible) {
					this.comboBoxWithUnitSize3.Left = right;
					this.comboBoxWithUnitSize1.Left = this.comboBoxWithUnitSize3.Right;
					this.comboBoxWithUnitSize2.Left = this.comboBoxWithUnitSize1.Right;
				} else {
					this.comboBoxWithUnitSize2.Left = right;
					this.comboBoxWithUnitSize1.Left = this.comboBoxWithUnitSize2.Right;
				}
			} else {
				this.comboBoxWithUnitSize1.Left = right;
				this.comboBoxWithUnitSize2.Left = this.comboBoxWithUnitSize1.Right;
				this.comboBoxWithUnitSize3.Left = this.comboBoxWithUnitSize2.Right;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 冷媒配管サイズのコンボボックスの中身を切り替えます。
		/// </summary>
		/// <param name="newSizeCreate">新規サイズ作成かどうか</param>
		private void SetRefrigerantPipeSize(Boolean newSizeCreate) {
			// Runs only with the refrigerant combo shown and a refrigerant category.
			if (!this.comboBoxSizeRefrigerantPipe.Visible) {
				GC.KeepAlive(this);
				return;
			}
			if (!FacilitySize.IsRefrigerantPipeCategory(this.sizeType)) {
				GC.KeepAlive(this);
				return;
			}
			// Temporary entries from an earlier call are removed first so that they are not
			// matched again.
			this.RemoveRefrigerantPipeSize(false);
			int index = -1;
			bool isTriple = FacilitySize.IsRefrigerantPipe3Category(this.sizeType);
			RefrigerantSizeInfo info;
			if (isTriple) {
				// The wanted preset is built from the current box values: three sizes for triple
				// pipes, two otherwise.
				info = new RefrigerantSizeInfo(this.Size1, this.Size2, this.Size3);
			} else {
				info = new RefrigerantSizeInfo(this.Size1, this.Size2);
			}
			index = -1;

			// The first item of the same kind whose sizes equal the wanted ones is selected. An
			// item without size info selects index 0 and ends the search.
			if (this.comboBoxSizeRefrigerantPipe.Items != null && this.comboBoxSizeRefrigerantPipe.Items.Count > 0) {
				for (int i = 0; i < this.comboBoxSizeRefrigerantPipe.Items.Count; i++) {
					RefrigerantSizeItem RefrigerantSizeItem = this.comboBoxSizeRefrigerantPipe.Items[i] as RefrigerantSizeItem;
					var sizeInfo = RefrigerantSizeItem.RefrigerantSizeInfo;
					if (sizeInfo != null) {
						if (sizeInfo.IsTriple == isTriple) {
							if (RefrigerantSizeItem.RefrigerantSizeInfo.EqualsInfo(info)) {
								this.comboBoxSizeRefrigerantPipe.SelectedIndex = i;
								GC.KeepAlive(this);
								return;
							} else {
								if (index < 0) {
									index = i;
								}
							}
						}
					} else {
						this.comboBoxSizeRefrigerantPipe.SelectedIndex = 0;
						GC.KeepAlive(this);
						return;
					}
				}
			}
			var refrigerantSizeSetting = this.refrigerantSizeSetting;
			if (refrigerantSizeSetting != null) {
				// Without an exact match, a new temporary entry prefixed with four spaces is
				// inserted at the top and selected, unless newSizeCreate is false and a same-kind
				// preset exists, in which case that first preset is selected. The leading spaces
				// let the next call remove the entry.
				if (!(newSizeCreate == false && index >= 0)) {
					RefrigerantSizeItem RefrigerantSizeItem = new RefrigerantSizeItem("    " + this.refrigerantSizeSetting.get_SizeText(info, isTriple), refrigerantSizeSetting[info, isTriple], info);
					this.comboBoxSizeRefrigerantPipe.Items.Insert(0, RefrigerantSizeItem);
					Size size = System.Windows.Forms.TextRenderer.MeasureText(RefrigerantSizeItem.Name, this.comboBoxSizeRefrigerantPipe.Font);
					if (this.comboBoxSizeRefrigerantPipe.DropDownWidth < size.Width) {
						this.comboBoxSizeRefrigerantPipe.DropDownWidth = size.Width;
					}
					this.comboBoxSizeRefrigerantPipe.SelectedIndex = 0;
				} else {
					this.comboBoxSizeRefrigerantPipe.SelectedIndex = index;
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 冷媒配管サイズのコンボボックスの中身を切り替えます。
		/// </summary>
		public void SetRefrigerantPipeSize() {
			// Callers of this overload always get a temporary entry when no preset matches.
			this.SetRefrigerantPipeSize(true);
		}
		/// <summary>
		/// メインフォームコントロールの値を初期化します。
		/// </summary>
		/// <param name="control">メインフォームコントロール</param>
		public void InitContextPanel(BranchCreateSizePanel control) {
			// Makes this panel mirror another one; noEvent stays set until the end so the copying
			// raises no subset selection events.
			this.noEvent = true;
			this.contextRibbon = control;
			this.refrigerantSizeSetting = control.RefrigerantSizeSetting;
			if (this.contextRibbon.comboBoxWithHeadlinePartsSubSet.Items != null) {
				if (this.contextRibbon.comboBoxWithHeadlinePartsSubSet.Items.Count > 0) {
					if (this.contextRibbon.subsetShortKeys != null) {
						if (this.contextRibbon.subsetShortKeys.Count > 0) {
							// The subset items are copied key by key, so both panels hold the same
							// subset objects, and the short-key map is copied so ID lookups use
							// the same keys.
							this.comboBoxWithHeadlinePartsSubSet.Items = new Dictionary<string, object>();
							foreach (string lbl in this.contextRibbon.comboBoxWithHeadlinePartsSubSet.Items.Keys) {
								this.comboBoxWithHeadlinePartsSubSet.Items.Add(lbl, this.contextRibbon.comboBoxWithHeadlinePartsSubSet.Items[lbl]);
							}
							this.subsetShortKeys = new Dictionary<uint, string>();
							foreach (uint key in control.subsetShortKeys.Keys) {
								this.subsetShortKeys.Add(key, this.contextRibbon.subsetShortKeys[key]);
							}
							this.SetPlanSubset();
							this.PartsSubSetID = this.contextRibbon.PartsSubSetID;
							SetPlanSubsetByPartsSubSet();
						}
					}
				}
			}
			// The size checkbox value is copied only if this panel is in plan mode, because the
			// setter ignores it otherwise.
			this.SizeCheckBoxChecked = this.contextRibbon.SizeCheckBoxChecked;
			this.checkBoxSize.Visible = this.contextRibbon.checkBoxSize.Visible;
			this.checkBoxSize.Enabled = this.contextRibbon.checkBoxSize.Enabled;
			this.checkBoxPurposeMark.Checked = this.contextRibbon.checkBoxPurposeMark.Checked;
			if (this.DuctMode) {
				this.checkBoxPurposeMark.Location = new Point(checkBoxSize.Location.X, checkBoxPurposeMark.Location.Y);
			} else {
				this.checkBoxPurposeMark.Location = new Point(checkBoxSize.Location.X, checkBoxSizeText.Location.Y);
			}
			// The mirror hides its refrigerant size button; InitContextPanelSize shifts the size
			// boxes left to make up for it.
			this.refrigerantPipeSizeflatButton.Visible = false;
			if (this.contextRibbon.comboBoxSizeRefrigerantPipe.Items != null) {
				if (this.contextRibbon.comboBoxSizeRefrigerantPipe.Items.Count > 0) {
					this.comboBoxSizeRefrigerantPipe.Items.Clear();
					for (int i = 0; i < this.contextRibbon.comboBoxSizeRefrigerantPipe.Items.Count; i++) {
						this.comboBoxSizeRefrigerantPipe.Items.Add(this.contextRibbon.comboBoxSizeRefrigerantPipe.Items[i]);
					}
				}
			}
			// Size lists are copied only when the source has items, so an empty source leaves this
			// panel's lists untouched.
			if (this.contextRibbon.comboBoxWithUnitSize1.Items != null) {
				if (this.contextRibbon.comboBoxWithUnitSize1.Items.Count > 0) {
					this.comboBoxWithUnitSize1.Items.Clear();
					for (int i = 0; i < this.contextRibbon.comboBoxWithUnitSize1.Items.Count; i++) {
						this.comboBoxWithUnitSize1.Items.Add(this.contextRibbon.comboBoxWithUnitSize1.Items[i]);
					}
				}
			}
			if (this.contextRibbon.comboBoxWithUnitSize2.Items != null) {
				if (this.contextRibbon.comboBoxWithUnitSize2.Items.Count > 0) {
					this.comboBoxWithUnitSize2.Items.Clear();
					for (int i = 0; i < this.contextRibbon.comboBoxWithUnitSize2.Items.Count; i++) {
						this.comboBoxWithUnitSize2.Items.Add(this.contextRibbon.comboBoxWithUnitSize2.Items[i]);
					}
				}
			}
			if (this.contextRibbon.comboBoxWithUnitSize3.Items != null) {
				if (this.contextRibbon.comboBoxWithUnitSize3.Items.Count > 0) {
					this.comboBoxWithUnitSize3.Items.Clear();
					for (int i = 0; i < this.contextRibbon.comboBoxWithUnitSize3.Items.Count; i++) {
						this.comboBoxWithUnitSize3.Items.Add(this.contextRibbon.comboBoxWithUnitSize3.Items[i]);
					}
				}
			}
			this.InitContextPanelSize();
			if (!this.DuctMode) {
				// Outside duct mode the height becomes two thirds with integer division. Example:
				// 100 becomes 33 times 2, which is 66.
				this.Height = (int)((this.Height / 3) * 2);
			}
			this.noEvent = false;
		}

		/// <summary>
		/// 作画できない場合、サイズ1が0の場合は、リストの最上位のものを入力します。
		/// </summary>
		/// <param name="size"></param>
		public void ErrorSizeToListTopSize(FacilitySize size) {
			// For each enabled size box holding zero or less while showing text and having items,
			// the value comes from the size, or else the first list item, and is written only if
			// positive. Example: Size1 0, Value1 0 and first item "100" set both to 100.
			if (size != null) {
				if (this.comboBoxWithUnitSize1.Enabled) {
					if (Size1 <= 0) {
						if (!String.IsNullOrEmpty(this.comboBoxWithUnitSize1.Text)) {							
							if (this.comboBoxWithUnitSize1.Items.Count > 0) {
								double table1size = size.Value1;
								if (table1size <= 0) {
									table1size = StringConvert.ToDouble((string)this.comboBoxWithUnitSize1.Items[0]);
								}
								if (table1size > 0) {
									size.Value1 = table1size;
									this.notEventSizeTextChanged = true;
									this.Size1 = table1size;
									this.notEventSizeTextChanged = false;
								}
							}
						}
					}
				}
				// Size 2 is fixed only for sizes that are neither pipe nor circular duct, and size
				// 3 only for triple refrigerant pipes, using the second gas inside size.
				if (!(size.IsPipeType() || size.IsCircleDuctType())) {
					if (this.comboBoxWithUnitSize2.Enabled) {
						if (Size2 <= 0) {
							if (!String.IsNullOrEmpty(this.comboBoxWithUnitSize2.Text)) {
								if (this.comboBoxWithUnitSize2.Items.Count > 0) {
									double table1size = size.Value2;
									if (table1size <= 0) {
										table1size = StringConvert.ToDouble((string)this.comboBoxWithUnitSize2.Items[0]);
									}
									if (table1size > 0) {
										size.Value2 = table1size;
										this.notEventSizeTextChanged = true;
										this.Size2 = table1size;
										this.notEventSizeTextChanged = false;
									}
								}
							}
						}
					}
					if (size.IsRefrigerantPipe3Type()) {
						if (this.comboBoxWithUnitSize3.Enabled) {
							if (Size3 <= 0) {
								if (!String.IsNullOrEmpty(this.comboBoxWithUnitSize3.Text)) {
									if (this.comboBoxWithUnitSize3.Items.Count > 0) {
										double table1size = size.Gas2Inside;
										if (table1size <= 0) {
											table1size = StringConvert.ToDouble((string)this.comboBoxWithUnitSize3.Items[0]);
										}
										if (table1size > 0) {
											size.Gas2Inside = table1size;
											this.notEventSizeTextChanged = true;
											this.Size3 = table1size;
											this.notEventSizeTextChanged = false;
										}
									}
								}
							}
						}
					}
				}
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// ダクチュレータボタンが使用できる状態かを取得します
		/// </summary>
		public Boolean IsDuctulatorButtonEnabled (){
			bool result = this.ductulatorButton.Enabled;
			GC.KeepAlive(this);
			return result;
		}
		#region プライベート

		/// <summary>
		///  作図条件のサイズに従って、サイズコンボボックスの選択を更新します。
		/// </summary>
		private void AcquireSizeParameters(Boolean singleParameter, ref double size1, ref double size2, ref double size3) {
			// Keys have the form
			// "CmdPanel.General.BranchCreateSizePanel.SizeType.<category>.Size1", with ".Plan"
			// appended in plan mode.
			string key2 = "CmdPanel.General.BranchCreateSizePanel.SizeType.";
			string modePlan = "";
			if (this.planMode) {
				modePlan = ".Plan";
			}
			// Duct defaults are 800, 500, 0 for two-size lists and 200, 200, 0 for a single size.
			if (DuctMode) {
				if (!singleParameter) {
					size1 = Parameters.GetDouble(key2 + this.sizeType + ".Size1" + modePlan, 800);
					size2 = Parameters.GetDouble(key2 + this.sizeType + ".Size2" + modePlan, 500);
					size3 = Parameters.GetDouble(key2 + this.sizeType + ".Size3" + modePlan, 0);
				} else {
					size1 = Parameters.GetDouble(key2 + this.sizeType + ".Size1" + modePlan, 200);
					size2 = Parameters.GetDouble(key2 + this.sizeType + ".Size2" + modePlan, 200);
					size3 = Parameters.GetDouble(key2 + this.sizeType + ".Size3" + modePlan, 0);
				}
			} else {
				// Non-duct defaults for two or more sizes depend on the category: 15.9, 0, 0 for
				// copper refrigerant, 15.9, 9.5, 0 for pair and 19.1, 15.9, 9.5 for triple; any
				// other category keeps the zeros the caller passed. A single size defaults to 50.
				if (!(singleParameter)) {
					if (FacilitySize.IsCopperRefrigerantPipeCategory(this.sizeType)) {
						size1 = 15.9;
						size2 = 0;
						size3 = 0;
					} else if (FacilitySize.IsRefrigerantPipe2Category(this.sizeType)) {
						size1 = 15.9;
						size2 = 9.5;
						size3 = 0;
					} else if (FacilitySize.IsRefrigerantPipe3Category(this.sizeType)) {
						size1 = 19.1;
						size2 = 15.9;
						size3 = 9.5;
					}
					size1 = Parameters.GetDouble(key2 + this.sizeType + ".Size1" + modePlan, size1);
					size2 = Parameters.GetDouble(key2 + this.sizeType + ".Size2" + modePlan, size2);
					size3 = Parameters.GetDouble(key2 + this.sizeType + ".Size3" + modePlan, size3);
				} else {
					size1 = Parameters.GetDouble(key2 + this.sizeType + ".Size1" + modePlan, 50);
					size2 = Parameters.GetDouble(key2 + this.sizeType + ".Size2" + modePlan, 0);
					size3 = Parameters.GetDouble(key2 + this.sizeType + ".Size3" + modePlan, 0);
				}
			}
			// Reads the boxes' current values, not the ones just loaded, and passes false so an
			// existing same-kind preset is chosen rather than a new temporary entry.
			this.SetRefrigerantPipeSize(false);
		}

		/// <summary>
		/// 作図条件のサイズを保存します。
		/// </summary>
		private void UpdateSizeParameters() {
			// Nothing is saved without a category. Size 1 is stored only when positive, sizes 2
			// and 3 are stored as they are.
			if (String.IsNullOrEmpty(this.sizeType)) {
				GC.KeepAlive(this);
				return;
			}
			string key2 = "CmdPanel.General.BranchCreateSizePanel.SizeType.";
			string mode = "";
			if (this.planMode) {
				mode = ".Plan";
			}			
			if (this.Size1 > 0) {
				Parameters.set_Double(key2 + this.sizeType + ".Size1" + mode, this.Size1);
			}
			Parameters.set_Double(key2 + this.sizeType + ".Size2" + mode, this.Size2);
			Parameters.set_Double(key2 + this.sizeType + ".Size3" + mode, this.Size3);
			GC.KeepAlive(this);
		}

		/// <summary>
		///  平面詳細化図用の作図条件のサイズを保存します。
		/// </summary>
		private void UpdateSizeParametersByPlanSize(string category, double size1, double size2, double size3) {
			// Always writes the plan keys, whatever planMode is, and only when the selected
			// refrigerant entry is a preset rather than a temporary one.
			if (String.IsNullOrEmpty(category)) {
				GC.KeepAlive(this);
				return;
			}
			string key = "CmdPanel.General.BranchCreateSizePanel.SizeType." + category + ".Plan";
			if (ContainsRefrigerantSize(GetSelectRefrigerantSizeItem())) {
				Parameters.set_Double(key + ".Size1", size1);
				Parameters.set_Double(key + ".Size2", size2);
				Parameters.set_Double(key + ".Size3", size3);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		///  平面詳細化図用の作図条件のサイズを保存します。
		/// </summary>
		private void UpdateSizeParametersByPlanSize(FacilitySize size) {
			// Unpacks Get in reverse order, the same way AcquireSizeParametersByPlanSize does.
			double dia1 = 0, dia2 = 0, dia3 = 0;
			if (size != null) {
				size.Get(ref dia3, ref dia2, ref dia1);
				UpdateSizeParametersByPlanSize(size.Category, dia3, dia2, dia1);
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 平面詳細化図用の配管用途を選択したコンポボックスに従って、配管用途のコンボボックスを選択します。
		/// </summary>
		private void SetPartsSubSetByPlanSubSet() {
			// The selected plan entry's subset ID is looked up among the sort paths and that path
			// selected; an unknown ID leaves the selection unchanged.
			if (this.comboBoxWithHeadlinePlanSubset.Items != null) {
				if (this.comboBoxWithHeadlinePlanSubset.SelectedIndex >= 0) {
					if (this.comboBoxWithHeadlinePlanSubset.Items.Count > this.comboBoxWithHeadlinePlanSubset.SelectedIndex) {
						SubsetItem item = this.comboBoxWithHeadlinePlanSubset.Items[this.comboBoxWithHeadlinePlanSubset.SelectedIndex] as SubsetItem;
						if (item != null) {
							PartsSubSet subSet = item.Subset;
							if (subSet != null) {
								string selectedPath = GetPartsSubSetPath(subSet.ID);
								if (!String.IsNullOrEmpty(selectedPath)) {
									this.comboBoxWithHeadlinePartsSubSet.SelectedPath = selectedPath;
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// メインフォームのサイズコントロールの値を初期化します。
		/// </summary>
		private void InitContextPanelSize() {
			// Copies the main panel's values, visibility and enabled states. With the refrigerant
			// combo shown, the size boxes move left by the main panel's button width because this
			// panel hides that button. Example: main Left 300 with a 24-wide button gives 276.
			BranchCreateSizePanel c = this.contextRibbon;
			if (c != null) {
				this.Size1 = c.Size1;
				this.Size2 = c.Size2;
				this.Size3 = c.Size3;
				this.RefrigerantSizeSelectedIndex = c.RefrigerantSizeSelectedIndex;
				this.labelSize.Visible = c.labelSize.Visible;
				this.labelSize2.Visible = c.labelSize2.Visible;
				this.labelSize3.Visible = c.labelSize3.Visible;
				this.comboBoxWithUnitSize1.Visible = c.comboBoxWithUnitSize1.Visible;
				this.comboBoxWithUnitSize2.Visible = c.comboBoxWithUnitSize2.Visible;
				this.comboBoxWithUnitSize3.Visible = c.comboBoxWithUnitSize3.Visible;
				this.flatButtonExchangeSize.Visible = c.flatButtonExchangeSize.Visible;
				this.comboBoxSizeRefrigerantPipe.Visible = c.comboBoxSizeRefrigerantPipe.Visible;
				this.labelSize.Enabled = c.labelSize.Enabled;
				this.labelSize2.Enabled = c.labelSize2.Enabled;
				this.labelSize3.Enabled = c.labelSize3.Enabled;
				this.comboBoxWithUnitSize1.Enabled = c.comboBoxWithUnitSize1.Enabled;
				this.comboBoxWithUnitSize2.Enabled = c.comboBoxWithUnitSize2.Enabled;
				this.comboBoxWithUnitSize3.Enabled = c.comboBoxWithUnitSize3.Enabled;
				this.flatButtonExchangeSize.Enabled = c.flatButtonExchangeSize.Enabled;
				this.comboBoxSizeRefrigerantPipe.Enabled = c.comboBoxSizeRefrigerantPipe.Enabled;
				this.refrigerantPipeSizeflatButton.Enabled = c.refrigerantPipeSizeflatButton.Enabled;
				this.ductulatorButton.Enabled = c.ductulatorButton.Enabled;
				if (c.comboBoxSizeRefrigerantPipe.Visible) {
					this.comboBoxSizeRefrigerantPipe.Location = c.comboBoxSizeRefrigerantPipe.Location;
					this.comboBoxWithUnitSize1.Left = c.comboBoxWithUnitSize1.Left - c.refrigerantPipeSizeflatButton.Width;
					this.comboBoxWithUnitSize2.Left = c.comboBoxWithUnitSize2.Left - c.refrigerantPipeSizeflatButton.Width;
					this.comboBoxWithUnitSize3.Left = c.comboBoxWithUnitSize3.Left - c.refrigerantPipeSizeflatButton.Width;
					this.comboBoxSizeRefrigerantPipe.DropDownWidth = c.comboBoxSizeRefrigerantPipe.DropDownWidth;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 矩形ダクト用の配管用途を取得します。
		/// </summary>
		/// <param name="paths">パスリスト</param>
		/// <returns>配管用途アイテムを返します。</returns>
		private SubsetItem GetRectDuctPartsSubSet(List<string> paths) {
			// Returns the first path in sort order whose first pipe is a rectangular duct; paths
			// with only one segment are skipped because the entry is named by the second segment.
			foreach (string path in paths) {
				PartsSubSet subSet = this.comboBoxWithHeadlinePartsSubSet.Items[path] as PartsSubSet;
				if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0) {
					if (subSet.Pipes[0].IsRectDuct()) {
						string[] items = path.Split('\\');
						if (items != null && items.Length > 1) {
							GC.KeepAlive(this);
							return new SubsetItem(items[1], path, subSet);
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// スパイラルダクト用の配管用途を取得します。
		/// </summary>
		/// <param name="paths">パスリスト</param>
		/// <returns>配管用途アイテムを返します。</returns>
		private SubsetItem GetSpDuctPartsSubSet(List<string> paths) {
			// Same search as for rectangular ducts, matching spiral-duct subsets.
			foreach (string path in paths) {
				PartsSubSet subSet = this.comboBoxWithHeadlinePartsSubSet.Items[path] as PartsSubSet;
				if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0) {
					if (subSet.Pipes[0].IsSpiraDuct()) {
						string[] items = path.Split('\\');
						if (items != null && items.Length > 1) {
							GC.KeepAlive(this);
							return new SubsetItem(items[1], path, subSet);
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// フレキシブルダクト用の配管用途を取得します。
		/// </summary>
		/// <param name="paths">パスリスト</param>
		/// <returns>配管用途アイテムを返します。</returns>
		private SubsetItem GetFlxDuctPartsSubSet(List<string> paths) {
			// Same search, matching subsets whose first pipe has a flexible shape.
			foreach (string path in paths) {
				PartsSubSet subSet = this.comboBoxWithHeadlinePartsSubSet.Items[path] as PartsSubSet;
				if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0) {
					if (subSet.Pipes[0].IsShapeFlexible()) {
						string[] items = path.Split('\\');
						if (items != null && items.Length > 1) {
							GC.KeepAlive(this);
							return new SubsetItem(items[1], path, subSet);
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// パイプダクト用の配管用途を取得します。
		/// </summary>
		/// <param name="paths">パスリスト</param>
		/// <returns>配管用途アイテムを返します。</returns>
		private SubsetItem GetPipeDuctPartsSubSet(List<string> paths) {
			// Same search, matching pipe-duct subsets.
			foreach (string path in paths) {
				PartsSubSet subSet = this.comboBoxWithHeadlinePartsSubSet.Items[path] as PartsSubSet;
				if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0) {
					if (subSet.Pipes[0].IsPipeDuct()) {
						string[] items = path.Split('\\');
						if (items != null && items.Length > 1) {
							GC.KeepAlive(this);
							return new SubsetItem(items[1], path, subSet);
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 丸ダクト用の配管用途を取得します。
		/// </summary>
		/// <param name="paths">パスリスト</param>
		/// <returns>配管用途アイテムを返します。</returns>
		private SubsetItem GetCircleDuctPartsSubSet(List<string> paths) {
			// Same search, matching circular-duct subsets.
			foreach (string path in paths) {
				PartsSubSet subSet = this.comboBoxWithHeadlinePartsSubSet.Items[path] as PartsSubSet;
				if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0) {
					if (subSet.Pipes[0].IsCircleDuct()) {
						string[] items = path.Split('\\');
						if (items != null && items.Length > 1) {
							GC.KeepAlive(this);
							return new SubsetItem(items[1], path, subSet);
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 引数と異なるパスの場合は、配管用途コンボボックスに引数のパスを選択します。
		/// </summary>
		/// <param name="path">パス</param>
		private void SetPartsSubSetPath(string path) {
			// Selecting only when the path differs avoids a needless selection change before the
			// plan combo is synced.
			if (!String.IsNullOrEmpty(path)) {
				if (this.comboBoxWithHeadlinePartsSubSet.SelectedPath != path) {
					this.comboBoxWithHeadlinePartsSubSet.SelectedPath = path;
					SetPlanSubsetByPartsSubSet();
				}
			}
		}

		/// <summary>
		/// 指定したIDの資材サブセットのパスを取得します。見つからないときは空文字を返します。
		/// </summary>
		/// <param name="partsSubSetID">資材サブセットのID</param>
		private string GetPartsSubSetPath(uint partsSubSetID) {
			// Searches in sort order and returns an empty string when no subset has the ID.
			if (this.comboBoxWithHeadlinePartsSubSet.Items != null) {
				foreach (string path in this.comboBoxWithHeadlinePartsSubSet.GetSortPaths()) {
					PartsSubSet subSet = this.comboBoxWithHeadlinePartsSubSet.Items[path] as PartsSubSet;
					if (subSet != null && subSet.ID == partsSubSetID) {
						return path;
					}
				}
			}
			return string.Empty;
		}

		/// <summary>
		/// カテゴリに対応した配管用途があるかを判定します。
		/// </summary>
		/// <param name="sizeCategory">カテゴリ</param>
		/// <returns>パスを返します。</returns>
		private string GetPartsSubSetPathbySizeCategory(string sizeCategory) {
			// Returns the current selection when its category already matches. Otherwise spiral
			// categories prefer a spiral subset, then the first flexible, then the first circular
			// one; circular categories prefer a circular subset, then spiral, then flexible; other
			// categories need an exact match. Returns null when nothing fits.
			PartsSubSet subSet;
			string selectedPath;
			string firstMenuPath = "";
			string secondMenuPath = "";
			string category = null;
			if (this.comboBoxWithHeadlinePartsSubSet.Items != null && !String.IsNullOrEmpty(sizeCategory)) {
				if (FacilitySize.IsDuctCategory(sizeCategory) || FacilitySize.IsElCategory(sizeCategory) || FacilitySize.IsRefrigerantPipeCategory(sizeCategory)) {
					if (this.GetSelectPartsSubSetSizeCategory() == sizeCategory) {
						string selectionPath = this.comboBoxWithHeadlinePartsSubSet.SelectedPath;
						GC.KeepAlive(this);
						return selectionPath;
					}
					List<string> paths = this.comboBoxWithHeadlinePartsSubSet.GetSortPaths();
					foreach (string path in paths) {
						subSet = this.comboBoxWithHeadlinePartsSubSet.Items[path] as PartsSubSet;
						if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0) {
							category = null;
							if (subSet.Pipes[0].GetSizeCategory(ref category)) {
								if (FacilitySize.IsSpiralDuctCategory(sizeCategory)) {
									if (subSet.IsSpiraDuct()) {
										selectedPath = path;
										GC.KeepAlive(this);
										return selectedPath;
									} else {
										if (String.IsNullOrEmpty(firstMenuPath) && subSet.IsShapeFlexible()) {
											firstMenuPath = path;
										}
										if (String.IsNullOrEmpty(secondMenuPath) && subSet.IsCircleDuct()) {
											secondMenuPath = path;
										}
									}
								} else if (FacilitySize.IsCircleDuctCategory(sizeCategory)) {
									if (subSet.IsCircleDuct()) {
										selectedPath = path;
										GC.KeepAlive(this);
										return selectedPath;
									} else {
										if (String.IsNullOrEmpty(firstMenuPath) && subSet.IsSpiraDuct()) {
											firstMenuPath = path;
										}
										if (String.IsNullOrEmpty(secondMenuPath) && subSet.IsShapeFlexible()) {
											secondMenuPath = path;
										}
									}
								} else if (sizeCategory == category) {
									selectedPath = path;
									GC.KeepAlive(this);
									return selectedPath;
								}
							}
						}
					}
					if (!String.IsNullOrEmpty(firstMenuPath)) {
						GC.KeepAlive(this);
						return firstMenuPath;
					}
					if (!String.IsNullOrEmpty(secondMenuPath)) {
						GC.KeepAlive(this);
						return secondMenuPath;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// 配管用途コンボボックスで選択されたアイテムの用途カテゴリを取得します。
		/// </summary>
		/// <returns>カテゴリを返します。</returns>
		private string GetSelectPartsSubSetSizeCategory() {
			// Returns an empty string when nothing is selected or the first pipe gives no
			// category.
			string category = null;
			if (comboBoxWithHeadlinePartsSubSet.SelectedObject != null) {
				PartsSubSet subSet = this.comboBoxWithHeadlinePartsSubSet.SelectedObject as PartsSubSet;
				if (subSet != null && subSet.Pipes != null && subSet.Pipes.Count > 0) {
					category = null;
					if (subSet.Pipes[0].GetSizeCategory(ref category)) {
						GC.KeepAlive(this);
						return category;
					}
				}
			}
			return "";
		}

		/// <summary>
		/// 配管用途と、平面詳細化図用途のアイテムを選択します。
		/// </summary>
		private void SetPlanSubsetByPartsSubSet() {
			// The plan combo's text becomes the second segment of the selected path, which is how
			// SetPlanSubset names its entries.
			if (this.comboBoxWithHeadlinePlanSubset.Visible) {
				if (this.comboBoxWithHeadlinePartsSubSet.SelectedObject != null) {
					var val = this.comboBoxWithHeadlinePartsSubSet.SelectedPath;
					char[] delimiterChars = { '\\' };
					string[] items = val.Split(delimiterChars);
					if (items != null && items.Length > 1) {
						this.comboBoxWithHeadlinePlanSubset.Text = items[1];
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 冷媒配管のサイズを変更します
		/// </summary>
		private void RemoveRefrigerantPipeSize(Boolean selectChange) {
			// Temporary entries are removed one by one, finding the next index after each removal,
			// until none remain. With selectChange, an empty selection falls back to the first
			// item.
			if (!this.comboBoxSizeRefrigerantPipe.Visible) {
				GC.KeepAlive(this);
				return;
			}
			int removeIndex = GetRemoveRefrigerantSizeIndex();
			if (removeIndex >= 0) {
				while (this.comboBoxSizeRefrigerantPipe.Items.Count > removeIndex) {
					this.comboBoxSizeRefrigerantPipe.Items.RemoveAt(removeIndex);
					removeIndex = this.GetRemoveRefrigerantSizeIndex();
					if (removeIndex < 0) {
						break;
					}
				}
			}
			if (selectChange) {
				if (this.comboBoxSizeRefrigerantPipe.SelectedIndex < 0) {
					if (this.comboBoxSizeRefrigerantPipe.Items != null) {
						if (this.comboBoxSizeRefrigerantPipe.Items.Count != 0) {
							this.comboBoxSizeRefrigerantPipe.SelectedIndex = 0;
						}
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// 削除対象のサイズ項目のインデックスを取得します。
		/// </summary>
		/// <returns></returns>
		private int GetRemoveRefrigerantSizeIndex() {
			// Returns the first entry with size info whose name starts with a space, or -1.
			if (this.comboBoxSizeRefrigerantPipe.Items != null && this.comboBoxSizeRefrigerantPipe.Items.Count != 0) {
				for (int i = 0; i < this.comboBoxSizeRefrigerantPipe.Items.Count; i++) {
					RefrigerantSizeItem RefrigerantSizeItem = this.comboBoxSizeRefrigerantPipe.Items[i] as RefrigerantSizeItem;
					if (RefrigerantSizeItem.RefrigerantSizeInfo != null) {
						if (!this.ContainsRefrigerantSize(RefrigerantSizeItem)) {
							return i;
						}
					}
				}
				return -1;
			}
			GC.KeepAlive(this);
			return -1;
		}
		/// <summary>
		/// サイズの値が入っているかどうかを返します。
		/// </summary>
		/// <param name="item">コンボボックスアイテム</param>
		/// <returns>true=サイズがコンボボックスに入っている</returns>
		private Boolean ContainsRefrigerantSize(RefrigerantSizeItem item) {
			// A name with a leading space marks a temporary entry from SetRefrigerantPipeSize, so
			// only presets from the setting count.
			if (item != null) {
				if (item.RefrigerantSizeInfo != null) {
					if (!item.Name.StartsWith(" ")) {
						GC.KeepAlive(this);
						return true;
					}
				}
			}
			return false;
		}
		/// <summary>
		/// 配管サイズのアイテムを取得します。
		/// </summary>
		/// <returns>配管サイズアイテムを返します。</returns>
		private RefrigerantSizeItem GetSelectRefrigerantSizeItem() {
			if (this.comboBoxSizeRefrigerantPipe.SelectedIndex >= 0 && this.comboBoxSizeRefrigerantPipe.Items != null) {
				if (this.comboBoxSizeRefrigerantPipe.Items.Count > this.comboBoxSizeRefrigerantPipe.SelectedIndex) {
					RefrigerantSizeItem item = this.comboBoxSizeRefrigerantPipe.Items[this.comboBoxSizeRefrigerantPipe.SelectedIndex] as RefrigerantSizeItem;
					GC.KeepAlive(this);
					return item;
				}
			}
			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// コンボボックスで選択された値に従って、平面詳細化図用コンボボックスの値を作図条件から設定します。
		/// </summary>
		private void SetPlanRefrigerantPipeSubset() {
			// Applies the selected preset: updates the tooltip, shows size 3 for triple pipes, and
			// places the size boxes after the button, or after the combo in a mirror, where the
			// button is hidden.
			RefrigerantSizeItem RefrigerantSizeItem = this.GetSelectRefrigerantSizeItem();
			if (RefrigerantSizeItem != null) {
				Application.ToolTip.Set(this.comboBoxSizeRefrigerantPipe, "", RefrigerantSizeItem.ToolTip, 0);
				if (RefrigerantSizeItem.RefrigerantSizeInfo != null) {
					bool isTriple = FacilitySize.IsRefrigerantPipe3Category(this.sizeType);
					this.comboBoxWithUnitSize3.Visible = isTriple;
					this.comboBoxWithUnitSize3.Enabled = !this.IsSelectedPurposeSize();
					if (this.contextRibbon == null) {
						this.ReplaceSizeControl(this.refrigerantPipeSizeflatButton.Right);
					} else {
						this.ReplaceSizeControl(this.comboBoxSizeRefrigerantPipe.Right);
					}
					// Triple presets put the inner gas, outer gas and liquid sizes into sizes 1, 2
					// and 3; pair presets put gas and liquid into sizes 1 and 2. Size 1 is set
					// last and without suppression, so its TextChanged handler runs once after the
					// other boxes hold their new values.
					if (isTriple) {
						this.UpdateSizeParametersByPlanSize("冷媒トリプル管系", RefrigerantSizeItem.RefrigerantSizeInfo.InGasSize, RefrigerantSizeItem.RefrigerantSizeInfo.OutGasSize, RefrigerantSizeItem.RefrigerantSizeInfo.LiquidSize);
						this.sizeType = "冷媒トリプル管系";
						this.notEventSizeTextChanged = true;
						this.Size2 = RefrigerantSizeItem.RefrigerantSizeInfo.OutGasSize;
						this.Size3 = RefrigerantSizeItem.RefrigerantSizeInfo.LiquidSize;
						this.notEventSizeTextChanged = false;
						this.Size1 = RefrigerantSizeItem.RefrigerantSizeInfo.InGasSize;
					} else {
						this.UpdateSizeParametersByPlanSize("冷媒ペア管系", RefrigerantSizeItem.RefrigerantSizeInfo.GasSize, RefrigerantSizeItem.RefrigerantSizeInfo.LiquidSize, 0);
						this.sizeType = "冷媒ペア管系";
						this.notEventSizeTextChanged = true;
						this.Size2 = RefrigerantSizeItem.RefrigerantSizeInfo.LiquidSize;
						this.notEventSizeTextChanged = false;
						this.Size1 = RefrigerantSizeItem.RefrigerantSizeInfo.GasSize;
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// コンポボックスから一番サイズが近い値を取得します。
		/// </summary>
		/// <param name="comboBox">取得するコンポボックス</param>
		/// <param name="size">近い値</param>
		/// <returns>戻り値</returns>
		private double FindNearSize(ComboBoxWithUnit comboBox, double size) {
			// Returns the input when the list is empty; ties keep the earlier entry. Example:
			// items "15.9" and "19.1" with 17 give differences 1.1 and 2.1, so 15.9.
			double result = size;
			double nearDiff = -1;
			foreach (string s in comboBox.Items) {
				double a = StringConvert.ToDouble(s);
				if (nearDiff < 0) {
					nearDiff = System.Math.Abs(a - size);
					result = a;
				} else {
					double diff = System.Math.Abs(a - size);
					if (diff < nearDiff) {
						nearDiff = diff;
						result = a;
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}
		/// <summary>
		/// サイズチェックボックスのチェック状態イベントです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBoxSize_CheckedChanged(object sender, EventArgs e) {
			// A mirror pushes its checkbox to the main panel, copies the main panel's sizes with
			// TextChanged suppressed and takes its refrigerant category. A main panel raises
			// SizeCheckBoxChanged only when the box becomes unchecked, and DuctSizeChanged every
			// time.
			if (this.contextRibbon != null) {
				this.contextRibbon.SizeCheckBoxChecked = this.SizeCheckBoxChecked;
				this.notEventSizeTextChanged = true;
				this.Size1 = this.contextRibbon.Size1;
				this.Size2 = this.contextRibbon.Size2;
				this.Size3 = this.contextRibbon.Size3;
				this.notEventSizeTextChanged = false;
				if (this.comboBoxSizeRefrigerantPipe.Visible) {
					this.sizeType = this.contextRibbon.SizeType;
					this.SetRefrigerantPipeSize();
				}
			} else {
				if (this.IsSelectedPurposeSize())
					this.SizeCheckBoxChanged?.Invoke(this, e);
				this.DuctSizeChanged?.Invoke(this, e);
			}
			this.comboBoxWithUnitSize1.Enabled = !IsSelectedPurposeSize();
			this.comboBoxWithUnitSize2.Enabled = !IsSelectedPurposeSize();
			this.labelSize2.Enabled = !IsSelectedPurposeSize();
			this.comboBoxWithUnitSize3.Enabled = !IsSelectedPurposeSize();
			this.labelSize3.Enabled = !IsSelectedPurposeSize();
			this.flatButtonExchangeSize.Enabled = !IsSelectedPurposeSize();
			this.comboBoxSizeRefrigerantPipe.Enabled = !IsSelectedPurposeSize();
			this.refrigerantPipeSizeflatButton.Enabled = !IsSelectedPurposeSize();
			GC.KeepAlive(this);
		}

		/// <summary>
		/// コンボボックスのテキスト変更イベントです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ComboBoxWithUnitSize1_TextChanged(object sender, EventArgs e) {
			// Skipped while sizes are set in code. The category flag stops the preset selection
			// from switching between pair and triple. A mirror forwards the value to the main
			// panel, which then runs its own handler; a main panel raises DuctSizeChanged.
			if (!this.notEventSizeTextChanged) {
				this.notChangeRefrigerantPipeCategory = true;
				if (this.contextRibbon != null) {
					this.contextRibbon.Size1 = this.Size1;
					this.SetRefrigerantPipeSize();
				} else {
					this.SetRefrigerantPipeSize();
					this.DuctSizeChanged?.Invoke(this, e);
				}
				this.notChangeRefrigerantPipeCategory = false;
			}
		}

		/// <summary>
		/// コンボボックスのテキスト変更イベントです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ComboBoxWithUnitSize2_TextChanged(object sender, EventArgs e) {
			// Same flow as the size 1 handler, for size 2.
			if (!this.notEventSizeTextChanged) {
				this.notChangeRefrigerantPipeCategory = true;
				if (this.contextRibbon != null) {
					this.contextRibbon.Size2 = this.Size2;
					this.SetRefrigerantPipeSize();
				} else {
					this.SetRefrigerantPipeSize();
					this.DuctSizeChanged?.Invoke(this, e);
				}
				this.notChangeRefrigerantPipeCategory = false;
			}
		}

		/// <summary>
		/// コンボボックスのテキスト変更イベントです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ComboBoxWithUnitSize3_TextChanged(object sender, EventArgs e) {
			// Same flow as the size 1 handler, for size 3.
			if (!this.notEventSizeTextChanged) {
				this.notChangeRefrigerantPipeCategory = true;
				if (this.contextRibbon != null) {
					this.contextRibbon.Size3 = this.Size3;
					this.SetRefrigerantPipeSize();
				} else {
					this.SetRefrigerantPipeSize();
					this.DuctSizeChanged?.Invoke(this, e);
				}
				this.notChangeRefrigerantPipeCategory = false;
			}
		}

		/// <summary>
		/// 寸法交換イベントです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FlatButtonExchangeSize_Click(object sender, EventArgs e) {
			// Pipe material mode ignores the button, as does a disabled size 2. Otherwise the
			// texts of sizes 1 and 2 are swapped, and each assignment runs its TextChanged
			// handler.
			if (this.materialMode != 0) {
				if (!this.comboBoxWithUnitSize2.Enabled) {
					GC.KeepAlive(this);
				} else {
					string temp = this.comboBoxWithUnitSize2.Text;
					this.comboBoxWithUnitSize2.Text = this.comboBoxWithUnitSize1.Text;
					this.comboBoxWithUnitSize1.Text = temp;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// サイズのチェックボックスのイベントです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBoxSizeText_CheckedChanged(object sender, EventArgs e) {
			DuctSizeChanged?.Invoke(this, e);
		}

		/// <summary>
		/// ローカル設定からサイズ・名称記入項目のタブを開きます。
		///  </summary>
		private void ButtonSetting_Click(object sender, EventArgs e) {
			// The format type is stored under the options key before the settings dialog opens,
			// and listeners are told to refresh once the call returns.
			string key = "OptionPanel.OptionRouteInfomationFormatPanel2.TabPage";
			Parameters.set_String(key, formatType);
			Application.ShowOptionSettingsDialog("サイズ・名称記入", "ルート作図の仮表示");
			DuctSizeChanged?.Invoke(this, e);
		}

		/// <summary>
		/// 配管用途コンボボックスを選択したときに生じるイベントです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ComboBoxWithHeadlinePartsSubSet_SelectedIndexChanged(object sender, EventArgs e) {
			// Forwards the tree combo as sender, unless noEvent is set during programmatic
			// loading.
			if (this.noEvent)
				return;
			this.SubSet_SelectedIndex?.Invoke(sender, e);
		}

		/// <summary>
		/// 平面詳細化図用配管用途コンボボックスを選択したときに生じるイベントです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ComboBoxWithHeadlinePlanSubset_SelectedIndexChanged(object sender, EventArgs e) {
			// Selects the parts subset for the chosen plan entry; a mirror also passes the ID to
			// the main panel, syncs that panel's plan text and copies its size controls back.
			this.SetPartsSubSetByPlanSubSet();
			if (this.contextRibbon != null) {
				this.contextRibbon.PartsSubSetID = this.PartsSubSetID;
				this.contextRibbon.SetPlanSubsetByPartsSubSet();
				this.InitContextPanelSize();
			}
		}

		/// <summary>
		/// 冷媒配管のサイズを選択したときに生じるイベントです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ComboBoxSizeRefrigerantPipe_SelectedIndexChanged(object sender, EventArgs e) {
			// A mirror keeps the main panel's index in step. Unless a size text handler is
			// running, picking a preset of the other kind switches the category between pair and
			// triple before the preset is applied.
			if (this.contextRibbon != null) {
				this.contextRibbon.RefrigerantSizeSelectedIndex = this.RefrigerantSizeSelectedIndex;
			}
			if (!this.notChangeRefrigerantPipeCategory) {
				RefrigerantSizeItem RefrigerantSizeItem = this.GetSelectRefrigerantSizeItem();
				if (RefrigerantSizeItem != null) {
					RefrigerantSizeInfo info = RefrigerantSizeItem.RefrigerantSizeInfo;
					if (info != null) {
						Boolean istripleInfo = info.IsTriple;
						Boolean isTripleSize = FacilitySize.IsRefrigerantPipe3Category(this.sizeType);
						if (istripleInfo != isTripleSize) {
							if (RefrigerantSizeItem.RefrigerantSizeInfo.IsTriple) {
								this.sizeType = "冷媒トリプル管系";
							} else {
								this.sizeType = "冷媒ペア管系";
							}
						}
					}
				}
			}
			this.SetPlanRefrigerantPipeSubset();
		}

		/// <summary>
		/// 配管用途のセットアップボタンをクリックしたときに生じるイベントです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ButtonSetup_Click(object sender, EventArgs e) {
			this.SubSet_SetupClick?.Invoke(this, e);
		}

		/// <summary>
		/// 冷媒配管サイズの配管用途のセットアップボタンをクリックしたときに生じるイベントです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void FlatButtonRefrigerantPipeSize_ButtonClick(object sender, EventArgs e) {
			this.RefrigerantPipeSizeConfigureButtonClick?.Invoke(this, e);
		}

		/// <summary>
		/// 用途非表示のチェックボックスをクリックしたときに生じるイベントです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void CheckBoxPurposeMark_CheckedChanged(object sender, EventArgs e) {
			// A mirror passes the value to the main panel; a main panel saves it under the shared
			// key and raises DuctSizeChanged.
			if (this.contextRibbon != null) {
				this.contextRibbon.PurposeMarkHide = this.PurposeMarkHide;
			} else {
				string key = "CmdPanel.Facility.PipingCreatePanel.PurposeMarkHide";
				Parameters.set_Boolean(key, this.PurposeMarkHide);
				this.DuctSizeChanged?.Invoke(this, e);
			}
		}

		/// <summary>
		/// ダクチュレータを開く
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void ductulatorButton_ButtonClick(object sender, EventArgs e) {
			// A mirror closes its host form before the event is raised.
			if (this.contextRibbon != null) {
				this.ParentForm.Close();
			}
			this.DuctulatorButtonClick?.Invoke(sender, e);
		}

		/// <summary>
		/// 冷媒配管サイズの寸法変更をクリックしたときに生じるイベントです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void refrigerantPipeSizeflatButton_ButtonClick(object sender, EventArgs e) {
			this.RefrigerantPipeSizeConfigureButtonClick?.Invoke(sender, e);
		}

		/// <summary>
		/// 冷媒配管のコンボボックス描画イベントです。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void comboBoxSizeRefrigerantPipe_DrawItem(object sender, DrawItemEventArgs e) {
			// The edit area shows only the text before the first space of the combo's text, while
			// the drop-down list shows each full name. Example: "P(x) 15.9/9.5" shows "P(x)" in
			// the edit area.
			if (e.Index >= 0) {
				ComboBoxWithUnit comboBox = this.comboBoxSizeRefrigerantPipe;
				if (e.Index < comboBox.Items.Count) {
					string text = comboBoxSizeRefrigerantPipe.Items[e.Index].ToString();
					if ((e.State & DrawItemState.ComboBoxEdit) != 0) {
						char[] delimiterChars = { ' ' };
						string[] items = comboBoxSizeRefrigerantPipe.Text.Split(delimiterChars);
						if (items != null && items.Length > 1) {
							text = items[0];
						}
					}
					ValleLia.Forms.ControlPaint.FillRectangle(e.Graphics, e.Bounds, e.BackColor);
					ValleLia.Forms.ControlPaint.DrawTextItem(e.Graphics, text, e.Font, e.Bounds, e.ForeColor);
					GC.KeepAlive(this);
					return;
				}
			}
			GC.KeepAlive(this);
		}
		#endregion
		#endregion
	}
}
