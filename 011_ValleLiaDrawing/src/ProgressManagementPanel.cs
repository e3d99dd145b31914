/*
 * Provides a WinForms panel that edits the document's date-based coloring settings: which date
 * property drives the coloring, a basis date or today's date, a before/after method with an
 * optional day range, three colors, and a custom-drawn slider for picking the basis date.
 * Initialize must run after construction; it computes the slider margin and loads the document's
 * selected setting or defaults while skipEvent suppresses handlers. Most control handlers funnel
 * into UpdateButton_ButtonClick, which writes every setting back into the document and asks it to
 * redraw entities when its check mode is progress management. The slider is painted and hit-tested
 * from pixel geometry derived from the slider start, end, unit and basis date, and dragging its
 * thumb rewrites the basis date.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;
using Application = ValleLia.Application;
using Control = System.Windows.Forms.Control;
using PropertyInfo = ValleLia.Tools.PropertyInfo;
using Point = System.Drawing.Point;
using Rectangle = System.Drawing.Rectangle;
using StringCollection = ValleLia.Tools.StringCollection;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 日付管理（工程管理）パネル
	/// </summary>
	public partial class ProgressManagementPanel : UserControl
	{
		/// <summary>
		/// Controls created by InitializeComponent; the private properties below store the panel's
		/// state directly in these controls, so their values are the settings.
		/// </summary>
		private ValleLia.Forms.Controls.FlatButton mainCheckButton;
		private ValleLia.Forms.Controls.ValueBox propertyNameValueBox;
		private System.Windows.Forms.CheckBox rangeCheckBox;
		private ValleLia.Forms.Controls.ValueBox rangeValueBox;
		private System.Windows.Forms.Label label2;
		private ValleLia.Forms.Controls.FlatButton spuitByDatabaseButton;
		private ValleLia.Forms.Controls.ValueBox sliderUnitValueBox;
		private System.Windows.Forms.Label beforeLabel;
		private System.Windows.Forms.PictureBox beforeColorPictureBox;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.PictureBox middleColorPictureBox;
		private System.Windows.Forms.Label middleLabel;
		private System.Windows.Forms.PictureBox afterColorPictureBox;
		private System.Windows.Forms.Label afterLabel;
		private ValleLia.Forms.Controls.FlatComboBox rangeMethodComboBox;
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.FlatButton updateButton;
		private System.Windows.Forms.CheckBox todayCheckBox;
		private System.Windows.Forms.Panel sliderPanel;
		private System.Windows.Forms.DateTimePicker basisDateTimePicker;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.DateTimePicker sliderStartDateTimePicker;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.DateTimePicker sliderEndDateTimePicker;
		private System.Windows.Forms.Label label9;
		private ValleLia.Forms.Controls.FlatButton usageGuideButton;
		private System.Windows.Forms.CheckBox autoUpdateCheckBox;
		/// <summary>
		/// Stays null unless something assigns it; DisposeComponents checks it before disposing.
		/// </summary>
		private Container components = null;

		/// <summary>
		/// Set while the panel writes several controls at once (loading settings, filling the
		/// slider range); every change handler returns early while it is true, so no partial state
		/// is saved or redrawn.
		/// </summary>
		private bool skipEvent;
		/// <summary>
		/// Set by SetMainCheck so MainCheckButton_CheckedChange only redraws instead of sending a
		/// check-mode command back to the document.
		/// </summary>
		private bool skipSendCommand;
		/// <summary>
		/// Set during a thumb drag so the basis-date change does not auto-update on every mouse
		/// move; IsAutoUpdate reads it.
		/// </summary>
		private bool skipAutoUpdate;
		/// <summary>
		/// When true, SpuitByDatabaseButton_ButtonClick stays silent if no dates are found.
		/// </summary>
		private bool skipMessage;
		/// <summary>
		/// Margin around the slider in device pixels; zero until Initialize computes it.
		/// </summary>
		private Point sliderMargin;
		/// <summary>
		/// Drag and hover flags for the slider thumb; isSliderChanged records that a drag moved the
		/// basis date, so MouseUp runs one auto update.
		/// </summary>
		private bool isSliderDragging;
		private bool isSliderHotting;
		private bool isSliderChanged;
		/// <summary>
		/// The color picture box whose palette is open; read and cleared by
		/// DropDownRGBColorPalette_Selected.
		/// </summary>
		private Control tempColorControl;
		private ValleLia.Forms.Controls.ToolTip toolTip;
		private Document document;
		
		public ProgressManagementPanel(Document document)
		{
			// Designer layout must exist before the DPI font setup and the sliderPanel changes
			// below.
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);

			// Shared tooltip used to show the dragged date.
			toolTip = new ValleLia.Forms.Controls.ToolTip();

			// ドキュメントを記録
			this.document = document;

			// パネルを非表示
			sliderPanel.Visible = false;
			
			// パネルをダブルバッファ
			sliderPanel.GetType().InvokeMember(
				"DoubleBuffered",
				BindingFlags.SetProperty | BindingFlags.Instance | BindingFlags.NonPublic,
				null,
				sliderPanel,
				new object[] { true });
			
			// 使用方法ガイドボタンを非表示
			usageGuideButton.Visible = false;
		}
		
		/*!
		 * UI 部品の消去
		 * 
		 * @param[in] disposing マネージリソースを破棄するかどうか
		 */
		[HandleProcessCorruptedStateExceptions()]
		protected override void
		Dispose(
			bool disposing
		)
		{
			if (disposing) {
				// The finally block makes the base disposal run even if disposing components
				// throws.
				try {
					DisposeComponents();
				}
				finally {
					base.Dispose( true );
				}
			}
			else {
				// Finalizer path: managed components are not touched.
				base.Dispose( disposing );
			}
		}

		/*!
		 * UI 部品の消去
		 */
		private void 
		DisposeComponents()
		{
			if (components != null) {
				components.Dispose();
			}
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ProgressManagementPanel));
			this.mainCheckButton = new ValleLia.Forms.Controls.FlatButton();
			this.propertyNameValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.rangeCheckBox = new System.Windows.Forms.CheckBox();
			this.rangeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.label2 = new System.Windows.Forms.Label();
			this.spuitByDatabaseButton = new ValleLia.Forms.Controls.FlatButton();
			this.sliderUnitValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.beforeLabel = new System.Windows.Forms.Label();
			this.beforeColorPictureBox = new System.Windows.Forms.PictureBox();
			this.label4 = new System.Windows.Forms.Label();
			this.middleColorPictureBox = new System.Windows.Forms.PictureBox();
			this.middleLabel = new System.Windows.Forms.Label();
			this.afterColorPictureBox = new System.Windows.Forms.PictureBox();
			this.afterLabel = new System.Windows.Forms.Label();
			this.rangeMethodComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.updateButton = new ValleLia.Forms.Controls.FlatButton();
			this.todayCheckBox = new System.Windows.Forms.CheckBox();
			this.sliderPanel = new System.Windows.Forms.Panel();
			this.basisDateTimePicker = new System.Windows.Forms.DateTimePicker();
			this.label7 = new System.Windows.Forms.Label();
			this.sliderStartDateTimePicker = new System.Windows.Forms.DateTimePicker();
			this.label8 = new System.Windows.Forms.Label();
			this.sliderEndDateTimePicker = new System.Windows.Forms.DateTimePicker();
			this.label9 = new System.Windows.Forms.Label();
			this.usageGuideButton = new ValleLia.Forms.Controls.FlatButton();
			this.autoUpdateCheckBox = new System.Windows.Forms.CheckBox();
			((System.ComponentModel.ISupportInitialize)(this.beforeColorPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.middleColorPictureBox)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.afterColorPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// mainCheckButton
			// 
			resources.ApplyResources(this.mainCheckButton, "mainCheckButton");
			this.mainCheckButton.CheckOnClick = true;
			this.mainCheckButton.FlatStyle = false;
			this.mainCheckButton.Name = "mainCheckButton";
			this.mainCheckButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.mainCheckButton.CheckedChange += new System.EventHandler(this.MainCheckButton_CheckedChange);
			// 
			// propertyNameValueBox
			// 
			resources.ApplyResources(this.propertyNameValueBox, "propertyNameValueBox");
			this.propertyNameValueBox.Name = "propertyNameValueBox";
			this.propertyNameValueBox.OwnerDrawItem = true;
			this.propertyNameValueBox.OwnerDropDown = true;
			this.propertyNameValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.propertyNameValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.PropertyNameValueBox_DrawItem);
			this.propertyNameValueBox.DropDown += new System.EventHandler(this.PropertyNameValueBox_DropDown);
			// 
			// rangeCheckBox
			// 
			resources.ApplyResources(this.rangeCheckBox, "rangeCheckBox");
			this.rangeCheckBox.Name = "rangeCheckBox";
			this.rangeCheckBox.UseVisualStyleBackColor = true;
			this.rangeCheckBox.CheckedChanged += new System.EventHandler(this.RangeCheckBox_CheckedChanged);
			// 
			// rangeValueBox
			// 
			resources.ApplyResources(this.rangeValueBox, "rangeValueBox");
			this.rangeValueBox.Name = "rangeValueBox";
			this.rangeValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Int;
			this.rangeValueBox.ValueChanged += new System.EventHandler(this.RangeValueBox_ValueChanged);
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// spuitByDatabaseButton
			// 
			resources.ApplyResources(this.spuitByDatabaseButton, "spuitByDatabaseButton");
			this.spuitByDatabaseButton.FlatStyle = false;
			this.spuitByDatabaseButton.Name = "spuitByDatabaseButton";
			this.spuitByDatabaseButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.spuitByDatabaseButton.ButtonClick += new System.EventHandler(this.SpuitByDatabaseButton_ButtonClick);
			// 
			// sliderUnitValueBox
			// 
			resources.ApplyResources(this.sliderUnitValueBox, "sliderUnitValueBox");
			this.sliderUnitValueBox.Name = "sliderUnitValueBox";
			this.sliderUnitValueBox.ValueType = ValleLia.Forms.Controls.ValueType.Int;
			this.sliderUnitValueBox.ValueChanged += new System.EventHandler(this.SliderUnitValueBox_ValueChanged);
			// 
			// beforeLabel
			// 
			resources.ApplyResources(this.beforeLabel, "beforeLabel");
			this.beforeLabel.Name = "beforeLabel";
			// 
			// beforeColorPictureBox
			// 
			resources.ApplyResources(this.beforeColorPictureBox, "beforeColorPictureBox");
			this.beforeColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.beforeColorPictureBox.Name = "beforeColorPictureBox";
			this.beforeColorPictureBox.TabStop = false;
			this.beforeColorPictureBox.Click += new System.EventHandler(this.ColorPictureBox_Click);
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// middleColorPictureBox
			// 
			resources.ApplyResources(this.middleColorPictureBox, "middleColorPictureBox");
			this.middleColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.middleColorPictureBox.Name = "middleColorPictureBox";
			this.middleColorPictureBox.TabStop = false;
			this.middleColorPictureBox.Click += new System.EventHandler(this.ColorPictureBox_Click);
			// 
			// middleLabel
			// 
			resources.ApplyResources(this.middleLabel, "middleLabel");
			this.middleLabel.Name = "middleLabel";
			// 
			// afterColorPictureBox
			// 
			resources.ApplyResources(this.afterColorPictureBox, "afterColorPictureBox");
			this.afterColorPictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.afterColorPictureBox.Name = "afterColorPictureBox";
			this.afterColorPictureBox.TabStop = false;
			this.afterColorPictureBox.Click += new System.EventHandler(this.ColorPictureBox_Click);
			// 
			// afterLabel
			// 
			resources.ApplyResources(this.afterLabel, "afterLabel");
			this.afterLabel.Name = "afterLabel";
			// 
			// rangeMethodComboBox
			// 
			resources.ApplyResources(this.rangeMethodComboBox, "rangeMethodComboBox");
			this.rangeMethodComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.rangeMethodComboBox.ItemImageKeyArray = new string[0];
			this.rangeMethodComboBox.ItemWidth = 60;
			this.rangeMethodComboBox.Name = "rangeMethodComboBox";
			this.rangeMethodComboBox.Selected = 0;
			this.rangeMethodComboBox.SelectedChanged += new System.EventHandler(this.RangeMethodComboBox_SelectedChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// updateButton
			// 
			resources.ApplyResources(this.updateButton, "updateButton");
			this.updateButton.ButtonImageKey = "Cmd.Common.PartsLayerChange";
			this.updateButton.FlatStyle = false;
			this.updateButton.Name = "updateButton";
			this.updateButton.ShowImage = true;
			this.updateButton.ButtonClick += new System.EventHandler(this.UpdateButton_ButtonClick);
			// 
			// todayCheckBox
			// 
			resources.ApplyResources(this.todayCheckBox, "todayCheckBox");
			this.todayCheckBox.Name = "todayCheckBox";
			this.todayCheckBox.UseVisualStyleBackColor = true;
			this.todayCheckBox.CheckedChanged += new System.EventHandler(this.TodayCheckBox_CheckedChanged);
			// 
			// sliderPanel
			// 
			resources.ApplyResources(this.sliderPanel, "sliderPanel");
			this.sliderPanel.Name = "sliderPanel";
			this.sliderPanel.Paint += new System.Windows.Forms.PaintEventHandler(this.SliderPanel_Paint);
			this.sliderPanel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.SliderPanel_MouseDown);
			this.sliderPanel.MouseMove += new System.Windows.Forms.MouseEventHandler(this.SliderPanel_MouseMove);
			this.sliderPanel.MouseUp += new System.Windows.Forms.MouseEventHandler(this.SliderPanel_MouseUp);
			// 
			// basisDateTimePicker
			// 
			resources.ApplyResources(this.basisDateTimePicker, "basisDateTimePicker");
			this.basisDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.basisDateTimePicker.MaxDate = new System.DateTime(2400, 12, 31, 0, 0, 0, 0);
			this.basisDateTimePicker.MinDate = new System.DateTime(1800, 1, 1, 0, 0, 0, 0);
			this.basisDateTimePicker.Name = "basisDateTimePicker";
			this.basisDateTimePicker.ValueChanged += new System.EventHandler(this.BasisDateTimePicker_ValueChanged);
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// sliderStartDateTimePicker
			// 
			resources.ApplyResources(this.sliderStartDateTimePicker, "sliderStartDateTimePicker");
			this.sliderStartDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.sliderStartDateTimePicker.MaxDate = new System.DateTime(2400, 12, 31, 0, 0, 0, 0);
			this.sliderStartDateTimePicker.MinDate = new System.DateTime(1800, 1, 1, 0, 0, 0, 0);
			this.sliderStartDateTimePicker.Name = "sliderStartDateTimePicker";
			this.sliderStartDateTimePicker.ValueChanged += new System.EventHandler(this.SliderDateTimePicker_ValueChanged);
			// 
			// label8
			// 
			resources.ApplyResources(this.label8, "label8");
			this.label8.Name = "label8";
			// 
			// sliderEndDateTimePicker
			// 
			resources.ApplyResources(this.sliderEndDateTimePicker, "sliderEndDateTimePicker");
			this.sliderEndDateTimePicker.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.sliderEndDateTimePicker.MaxDate = new System.DateTime(2400, 12, 31, 0, 0, 0, 0);
			this.sliderEndDateTimePicker.MinDate = new System.DateTime(1800, 1, 1, 0, 0, 0, 0);
			this.sliderEndDateTimePicker.Name = "sliderEndDateTimePicker";
			this.sliderEndDateTimePicker.ValueChanged += new System.EventHandler(this.SliderDateTimePicker_ValueChanged);
			// 
			// label9
			// 
			resources.ApplyResources(this.label9, "label9");
			this.label9.Name = "label9";
			// 
			// usageGuideButton
			// 
			resources.ApplyResources(this.usageGuideButton, "usageGuideButton");
			this.usageGuideButton.Enabled = false;
			this.usageGuideButton.FlatStyle = false;
			this.usageGuideButton.Name = "usageGuideButton";
			this.usageGuideButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.usageGuideButton.ButtonClick += new System.EventHandler(this.UsageGuideButton_ButtonClick);
			// 
			// autoUpdateCheckBox
			// 
			resources.ApplyResources(this.autoUpdateCheckBox, "autoUpdateCheckBox");
			this.autoUpdateCheckBox.Name = "autoUpdateCheckBox";
			this.autoUpdateCheckBox.UseVisualStyleBackColor = true;
			this.autoUpdateCheckBox.CheckedChanged += new System.EventHandler(this.AutoUpdateCheckBox_CheckedChanged);
			// 
			// ProgressManagementPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.BackColor = System.Drawing.SystemColors.Window;
			this.Controls.Add(this.autoUpdateCheckBox);
			this.Controls.Add(this.usageGuideButton);
			this.Controls.Add(this.label9);
			this.Controls.Add(this.sliderEndDateTimePicker);
			this.Controls.Add(this.label8);
			this.Controls.Add(this.sliderStartDateTimePicker);
			this.Controls.Add(this.label7);
			this.Controls.Add(this.basisDateTimePicker);
			this.Controls.Add(this.sliderPanel);
			this.Controls.Add(this.todayCheckBox);
			this.Controls.Add(this.updateButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.rangeMethodComboBox);
			this.Controls.Add(this.afterColorPictureBox);
			this.Controls.Add(this.afterLabel);
			this.Controls.Add(this.middleColorPictureBox);
			this.Controls.Add(this.middleLabel);
			this.Controls.Add(this.label4);
			this.Controls.Add(this.beforeColorPictureBox);
			this.Controls.Add(this.beforeLabel);
			this.Controls.Add(this.sliderUnitValueBox);
			this.Controls.Add(this.spuitByDatabaseButton);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.rangeValueBox);
			this.Controls.Add(this.rangeCheckBox);
			this.Controls.Add(this.propertyNameValueBox);
			this.Controls.Add(this.mainCheckButton);
			this.Name = "ProgressManagementPanel";
			((System.ComponentModel.ISupportInitialize)(this.beforeColorPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.middleColorPictureBox)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.afterColorPictureBox)).EndInit();
			this.ResumeLayout(false);

		}
		
		/// <summary>
		/// Must be called once after construction and before the slider is shown, because it sets
		/// sliderMargin; newDocument and importFileName decide whether saved settings are loaded
		/// from the document first.
		/// </summary>
		public void
		Initialize(
			bool newDocument,
			string importFileName
		)
		{
			// Margin is given in logical pixels and converted for the current DPI.
			Point		margin = new Point( 10, 10 );
			sliderMargin = Application.DpiHelper.ToDevice( margin );

			// パネルを表示
			sliderPanel.Visible = true;

			// スキップイベント
			this.skipEvent = true;

			// Handlers are suppressed while the setters below fire change events; skipEvent is
			// cleared afterwards and UpdateToday then syncs the date and enabled states once.
			this.skipMessage = false;

			// 自動更新の設定を取得
			autoUpdateCheckBox.Checked = Application.Parameters.GetBoolean("ProgressManagementPanel.IsAutoUpdate", false);

			// An existing document or an import has settings to load; a new empty document starts
			// from the defaults below.
			if (!newDocument || !String.IsNullOrEmpty(importFileName)) {
				// 施工日管理設定を読み込む
				this.document.ProgressManagementLoad();
			}

			//
			// 施工日管理設定を更新
			//

			CheckProgressManagementColorSetting setting = null;
			// GetSelectedSetting fills setting and returns true when the document has a selected
			// entry; otherwise the defaults are used.
			if (this.document.CheckModeSetting.CheckProgressManagementColorSettings.GetSelectedSetting(ref setting)) {
				// ドキュメントの設定
				CheckParameterName = setting.CheckPropertyName;
				BasisDate = setting.BasisDate;
				IsTodayMode = setting.IsTodayMode;
				IsBeforeMethod = setting.IsBeforeMethod;
				IsRangeMode = setting.IsRangeMode;
				RangeDayCount = setting.RangeDayCount;
				SliderStartDate = setting.SliderStartDate;
				SliderEndDate = setting.SliderEndDate;
				SliderUnit = setting.SliderUnit;
				BeforeColor = setting.BeforeColor;
				MiddleColor = setting.MiddleColor;
				AfterColor = setting.AfterColor;
			}
			else {
				// 既定値
				DateTime		datetime = DateTime.Today;
				CheckParameterName = GetDefaultCheckParameterName();	// 施工日(CONSTRUCTION_DATE)が､あれば初期セットする
				BasisDate = datetime;
				IsTodayMode = true;
				IsBeforeMethod = true;
				IsRangeMode = true;
				RangeDayCount = 7;
				// The slider spans DefaultSliderDayCount days either side of today, so the basis
				// date starts centered on it.
				SliderStartDate = datetime.AddDays( -CheckProgressManagementColorSetting.DefaultSliderDayCount );
				SliderEndDate = datetime.AddDays( CheckProgressManagementColorSetting.DefaultSliderDayCount );
				SliderUnit = 1;
				BeforeColor = Color.FromArgb( CheckProgressManagementColorSetting.DefaultBeforeColor );
				MiddleColor = Color.FromArgb( CheckProgressManagementColorSetting.DefaultMiddleColor );
				AfterColor = Color.FromArgb( CheckProgressManagementColorSetting.DefaultAfterColor );
			}

			// スキップイベント解除
			this.skipEvent = false;

			// 本日の値を更新。有効・無効等も更新
			UpdateToday();
		}
		
		public void
		SetMainCheck(
			bool value
		)
		{
			// Flag brackets the assignment so the CheckedChange handler redraws only and does not
			// send a check-mode command.
			this.skipSendCommand = true;
			mainCheckButton.Checked = value;
			// The usage guide button is enabled only while the main check is on.
			usageGuideButton.Enabled = value;
			this.skipSendCommand = false;
		}
		
		public void
		SetCaltaNoBim()
		{
			// Returns without change when the document does not offer the CaltaNoBIM properties.
			if (!this.document.IsEnableCaltaNoBimProperties())
				return;

			//
			// 施工日属性を {CaltaNoBIM.開始日} に置き換え
			// 
			CheckParameterName = "CaltaNoBIMTimestamp";
			// Saves the switched property and redraws before the slider range is refilled.
			UpdateButton_ButtonClick(this,null);
  
			// Fills the slider range from the document's dates without a message box when none are
			// found.
			this.skipMessage = true;
			SpuitByDatabaseButton_ButtonClick(this, null);
			this.skipMessage = false;
		
		}

		/// <summary>
		/// 本日モードで、本日の値を更新する必要があるか？
		/// </summary>
		bool
		NeedUpdateToday
		{
			// True only in today mode when the picker does not already show DateTime.Today, for
			// example after midnight passes while the panel is open.
			get
			{
				// 本日モードでなければ更新しない
				if (todayCheckBox.Checked) {
					DateTime newToday = DateTime.Today;
					
					// 表示している日付が本日でなければ、更新する。
					if (basisDateTimePicker.Value != newToday) {
						return true;
					}
				}
				
				return false;
			}
		}

		/// <summary>
		/// 自動更新フラグ
		/// </summary>
		bool
		IsAutoUpdate
		{
			get
			{
				// Auto update needs the checkbox on and no drag in progress.
				return (!this.skipAutoUpdate && autoUpdateCheckBox.Checked);
			}
		}
		
		/// <summary>
		/// 日付(基準日)プロパティ
		/// </summary>
		DateTime
		BasisDate
		{
			get
			{
				return basisDateTimePicker.Value;
			}
			set
			{
				basisDateTimePicker.Value = value;
			}
		}
		
		/// <summary>
		/// 本日モード有効プロパティ
		/// </summary>
		bool
		IsTodayMode
		{
			get
			{
				return todayCheckBox.Checked;
			}
			set
			{
				todayCheckBox.Checked = value;
			}
		}
		
		/// <summary>
		/// 範囲モード有効プロパティ
		/// </summary>
		bool
		IsRangeMode
		{
			get
			{
				return rangeCheckBox.Checked;
			}
			set
			{
				rangeCheckBox.Checked = value;
			}
		}
		
		/// <summary>
		/// 前方式か？
		/// </summary>
		bool
		IsBeforeMethod
		{
			get
			{
				// Combo index 0 is the before method; any other index is the after method.
				return (rangeMethodComboBox.Selected == 0);
			}
			set
			{
				// The setter maps true to 0 and false to 1, so it writes only those two indices.
				int index = (value) ? 0 : 1;
				rangeMethodComboBox.Selected = index;
			}
		}
		
		/// <summary>
		/// 日数(範囲モード)プロパティ
		/// </summary>
		int
		RangeDayCount
		{
			get
			{
				return rangeValueBox.ValueInteger;
			}
			set
			{
				rangeValueBox.ValueInteger = value;
			}
		}
		
		/// <summary>
		/// スライダの開始日プロパティ
		/// </summary>
		DateTime
		SliderStartDate
		{
			get
			{
				return sliderStartDateTimePicker.Value;
			}
			set
			{
				sliderStartDateTimePicker.Value = value;
			}
		}
		
		/// <summary>
		/// スライダの終了日プロパティ
		/// </summary>
		DateTime
		SliderEndDate
		{
			get
			{
				return sliderEndDateTimePicker.Value;
			}
			set
			{
				sliderEndDateTimePicker.Value = value;
			}
		}

		/// <summary>
		/// スライダの単位プロパティ。日数単位
		/// </summary>
		int
		SliderUnit
		{
			get
			{
				// A zero unit is read as one day, so the division and modulo in
				// GetSliderRangeTickCount and the drag math never divide by zero.
				if (0 == sliderUnitValueBox.ValueInteger) {
					return 1;
				}
				
				return sliderUnitValueBox.ValueInteger;
			}
			set
			{
				sliderUnitValueBox.ValueInteger = value;
			}
		}
		
		/// <summary>
		/// 最過去の色プロパティ
		/// </summary>
		Color
		BeforeColor
		{
			get
			{
				return beforeColorPictureBox.BackColor;
			}
			set
			{
				beforeColorPictureBox.BackColor = value;
			}
		}
		
		/// <summary>
		/// 中間の色プロパティ
		/// </summary>
		Color
		MiddleColor
		{
			get
			{
				return middleColorPictureBox.BackColor;
			}
			set
			{
				middleColorPictureBox.BackColor = value;
			}
		}
		
		/// <summary>
		/// 最未来の色プロパティ
		/// </summary>
		Color
		AfterColor
		{
			get
			{
				return afterColorPictureBox.BackColor;
			}
			set
			{
				afterColorPictureBox.BackColor = value;
			}
		}

		/*!
		 * 対象施工日管理プロパティ
		 */
		public
		string
		CheckParameterName
		{
			get
			{
				return propertyNameValueBox.Value;
			}
			set
			{
				propertyNameValueBox.Value = value;
			}
		}

		/// <summary>
		/// スライダを更新
		/// </summary>
		void
		UpdateSlider()
		{
			// Invalidation only; SliderPanel_Paint recomputes all slider geometry from the current
			// property values.
			sliderPanel.Invalidate();
		}

		/// <summary>
		/// 各コントロールの有効、無効を更新
		/// </summary>
		void
		UpdateControlEnabled()
		{
			updateButton.Enabled = (!autoUpdateCheckBox.Checked);
			// Enabled and visible states follow the checkboxes; call this after any of them
			// changes so the dependent controls stay in step.
			basisDateTimePicker.Enabled = (!todayCheckBox.Checked);
			rangeValueBox.Enabled = rangeCheckBox.Checked;
			updateButton.Enabled = mainCheckButton.Checked;
			middleColorPictureBox.Visible = rangeCheckBox.Checked;
			middleLabel.Visible = rangeCheckBox.Checked;
			
			// With a range of at least one day, the after label and color box move to the third
			// slot at logical (302,152) and (362,154), converted to device pixels.
			if ((IsRangeMode) && (0 < RangeDayCount)) {
				Point newMiddleLabelLocation = new Point( 302, 152 );
				afterLabel.Location = Application.DpiHelper.ToDevice( newMiddleLabelLocation );
				Point newMiddleColorPictureBoxLocation = new Point( 362, 154 );
				afterColorPictureBox.Location = Application.DpiHelper.ToDevice( newMiddleColorPictureBoxLocation );
				
				// In range mode the labels mean before the period and after the period.
				beforeLabel.Text = "期間より前";
				afterLabel.Text = "期間より後";
			}
			else {
				// 移動する
				afterLabel.Location = middleLabel.Location;
				int labelWidth = afterLabel.Left - Application.DpiHelper.ToDevice( 12 );
				afterLabel.Left = labelWidth;
				afterColorPictureBox.Location = middleColorPictureBox.Location;
				
				// Without a range, the wording follows which side owns the basis day: the before
				// method counts it as before (on or before), the after method as after (on or
				// later), matching the bar geometry in the paint code.
				if (IsBeforeMethod) {
					beforeLabel.Text = "日付以前";
					afterLabel.Text = "日付より後";
				}
				else {
					beforeLabel.Text = "日付より前";
					afterLabel.Text = "日付以降";
				}
			}
			
			// スライダを更新する必要がある。
			UpdateSlider();
		}

		/// <summary>
		/// 本日の値を更新する
		/// </summary>
		void
		UpdateToday()
		{
			// Setting the picker raises BasisDateTimePicker_ValueChanged, which repaints and may
			// auto-update unless skipEvent is set.
			if (IsTodayMode && NeedUpdateToday) {
				DateTime newToday = DateTime.Today;
				basisDateTimePicker.Value = newToday;
			}
			
			UpdateControlEnabled();
		}

		/*!
		 * ツールチップの表示開始
		 * 
		 * @param[in] text テキスト
		 */
		void
		ShowToolTip(
			string text
			)
		{
			// Shows text on the shared toolTip; the drag handler passes the date under the thumb
			// and MouseUp hides it.
			toolTip.Show( text );
		}

		/*!
		 * ツールチップの表示終了
		 */
		void
		HideToolTip()
		{
			toolTip.Hide();
		}
		
		/*!
		 * 施工日管理の対象にできる属性（日付型の属性）のID、属性一覧の順
		 */
		StringCollection
		GetPropertyIDs()
		{
			// Collects every registered property whose cell type is DateTime; these are the only
			// candidates for the coloring.
			var infos = new System.Collections.Generic.List<PropertyInfo>();
			foreach (string id in Application.PropertyInfos.Keys) {
				PropertyInfo info = Application.PropertyInfos.GetInfo( id );
				if (null != info && info.CellType == PropertyCellType.DateTime) {
					infos.Add( info );
				}
			}
			// Sorting uses PropertyInfo's own ordering; the ID list then keeps that order with
			// duplicates dropped.
			infos.Sort();
			StringCollection ids = new StringCollection();
			foreach (PropertyInfo info in infos) {
				if (!ids.Contains( info.ID )) {
					ids.Add( info.ID );
				}
			}
			return ids;
		}
		
		/*!
		 * 施工日管理の対象にできる属性のパラメータ名
		 */
		StringCollection
		GetParameterNames()
		{
			// Several IDs can share one parameter name, so each name is kept once in first-seen
			// order.
			StringCollection names = new StringCollection();
			foreach (string id in GetPropertyIDs()) {
				// GetInfo is not null-checked here because GetPropertyIDs only returns IDs whose
				// info was found.
				string name = Application.PropertyInfos.GetInfo( id ).ParameterName;
				if (!names.Contains( name )) {
					names.Add( name );
				}
			}
			return names;
		}
		
		/*!
		 * 既定値の施工日管理項目
		 */
		string
		GetDefaultCheckParameterName()
		{
			// Order of preference: empty string when no date property exists, then the
			// uncategorized construction-date key, then the first name in sort order.
			StringCollection names = GetParameterNames();
			
			//
			// ドロップダウンリストに何もない。
			//
			if (0 == names.Count) {
				return String.Empty;
			}
			
			//
			// 施工日の KEY が含まれていれば、それを返す。
			//
			string key = CustomPropertySetting.ToParameter( "UnCategorizedKey", "施工日" );
			if (names.Contains( key )) {
				return key;
			}
			
			// 先頭を返す。
			return names[0];
		}
		
		/*!
		 * ドロップダウン項目の対象施工日プロパティを描画
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		PropertyNameValueBox_DrawItem(
			object sender,
			DrawItemEventArgs e
			)
		{
			// 項目を設定
			string item = propertyNameValueBox.Value;
			
			// カスタムプロパティ、外部プロパティの場合は、タイトルを表示に変更する。
			if (item.StartsWith( "CustomProperty_" )) {
				// Stored values are parameter names; custom and external properties are shown by
				// title instead.
				item = CustomPropertySetting.ToPropertyTitle( item );
			}
			else if (item.StartsWith( "ExternalProperty_" )) {
				item = ExternalProperties.ToTitle( item );
			}
			else if (item.StartsWith( "CaltaNoBIM" )) {
				// CaltaNoBIM values are looked up under the "CaltaNoBIM." prefix; if no info is
				// registered, the raw value is drawn.
				string prefix = "CaltaNoBIM.";
				PropertyInfo propertyInfo = Application.PropertyInfos[prefix + item];
				if (null != propertyInfo) {
					item = propertyInfo.Name;
				}
			}

			Color backColor = e.BackColor;
			Color foreColor = e.ForeColor;
			Rectangle bounds = e.Bounds;
			
			// Draws the box's current value, not a list row, since the drop-down list is a
			// separate form.
			ValleLia.Forms.ControlPaint.DrawTextItem( e.Graphics, item, e.Font, bounds, foreColor, backColor );
			e.DrawFocusRectangle();
		}
		
		/*!
		 * リストボックスを表示する直前の対象施工日項目プロパティ
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		PropertyNameValueBox_DropDown(
			object sender,
			EventArgs e
			)
		{
			// Saves first so the edits made for the current property are stored under its name
			// before the user switches to another one.
			SaveProgressManagementSettings();

			// 属性リストを取得
			StringCollection propertyIDs = GetPropertyIDs();

			ValleLia.Forms.Controls.DropDownFormListBoxWithCategory formListBox = new ValleLia.Forms.Controls.DropDownFormListBoxWithCategory();
			StringCollection newParameterNames = new StringCollection();
			// Items and newParameterNames are appended together and the same null infos are
			// skipped in both, so a list index maps directly to a parameter name; duplicates are
			// kept here to preserve that alignment.
			foreach (string propertyID in propertyIDs) {
				// 属性情報を取得
				PropertyInfo propertyInfo = Application.PropertyInfos[propertyID];
				if (null == propertyInfo)
					continue;

				formListBox.AddItem( propertyInfo.Category, propertyInfo.Name );
				newParameterNames.Add( propertyInfo.ParameterName );
			}
			// The selection handler receives only an index; it reads newParameterNames back from
			// the form's Tag.
			formListBox.Selected += new ValleLia.Forms.Controls.SelectedIndexEventHandler( PropertyNameValueBox_DropDownSelected );
			// Preselects the current property so the list opens on it.
			formListBox.SelectedIndex = newParameterNames.IndexOf( CheckParameterName );
			
			Rectangle bounds = propertyNameValueBox.BoxBounds;
			Rectangle rectangle = propertyNameValueBox.RectangleToScreen(bounds);
			// Positions the drop-down against the value box in screen coordinates.
			formListBox.CalcBounds(rectangle);
			formListBox.Tag = newParameterNames;
			formListBox.Show( this );
		}
		
		/*!
		 * リストボックスを選択した時の対象施工日項目プロパティ
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		PropertyNameValueBox_DropDownSelected(
			object sender,
			ValleLia.Forms.Controls.SelectedIndexEventArgs e
			)
		{
			CheckProgressManagementColorSetting setting = null;

			// Only a list form that carries the parameter-name list in its Tag is handled.
			ValleLia.Forms.Controls.DropDownFormListBoxWithCategory formListBox = sender as ValleLia.Forms.Controls.DropDownFormListBoxWithCategory;
			if (null != formListBox) {
				StringCollection newParameterNames = formListBox.Tag as StringCollection;
				if (null == newParameterNames)
					return;

				// 選択がカテゴリ名の場合（インデックスが-1の場合）は何もしない。
				if ((0 <= e.Index) && (e.Index < newParameterNames.Count)) {
					// 対象施工日プロパティを変更
					CheckParameterName = newParameterNames[e.Index];

					// 施工日管理の設定を読み込む
					setting = new CheckProgressManagementColorSetting();
					// When no setting is stored for the new property, the controls keep their
					// current values and are saved under the new name on the update below.
					if (this.document.CheckModeSetting.CheckProgressManagementColorSettings.GetSetting(newParameterNames[e.Index], ref setting)) {
						// ドキュメントの設定
						BasisDate = setting.BasisDate;
						IsTodayMode = setting.IsTodayMode;
						IsBeforeMethod = setting.IsBeforeMethod;
						IsRangeMode = setting.IsRangeMode;
						RangeDayCount = setting.RangeDayCount;
						SliderStartDate = setting.SliderStartDate;
						SliderEndDate = setting.SliderEndDate;
						SliderUnit = setting.SliderUnit;
						BeforeColor = setting.BeforeColor;
						MiddleColor = setting.MiddleColor;
						AfterColor = setting.AfterColor;
					}

					// 色分けを更新
					UpdateButton_ButtonClick(this, null);
				}
			}
		}
		
		/*!
		 * 方式プロパティを変更
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		RangeMethodComboBox_SelectedChanged(
			object sender,
			EventArgs e
			)
		{
			// スキップイベント
			if (this.skipEvent)
				return;
			
			// Method change moves labels and bars, so layout is refreshed before any auto update.
			UpdateControlEnabled();
			
			// 自動更新
			if (IsAutoUpdate) {
				UpdateButton_ButtonClick( this, null );
			}
		}
		
		/*!
		 * 日数(範囲モード)プロパティを変更
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		RangeValueBox_ValueChanged(
			object sender,
			EventArgs e
			)
		{
			// スキップイベント
			if (this.skipEvent)
				return;
			
			// Day-count changes decide whether the middle slot is used, so layout is refreshed
			// first.
			UpdateControlEnabled();
			
			// 自動更新
			if (IsAutoUpdate) {
				UpdateButton_ButtonClick( this, null );
			}
		}
		
		/*!
		 * スライダの日数(単位)プロパティを変更
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		SliderUnitValueBox_ValueChanged(
			object sender,
			EventArgs e
			)
		{
			// スキップイベント
			if (this.skipEvent)
				return;
			
			// スライダを更新
			UpdateSlider();
		}
		
		/*!
		 * 日付(基準日)プロパティを変更
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		BasisDateTimePicker_ValueChanged(
			object sender,
			EventArgs e
			)
		{
			// スキップイベント
			if (this.skipEvent)
				return;
			
			// スライダを更新
			UpdateSlider();
			
			// 自動更新
			if (IsAutoUpdate) {
				// Basis-date changes recolor when auto update is on; skipAutoUpdate blocks this
				// during a drag so only MouseUp recolors.
				UpdateButton_ButtonClick( this, null );
			}
		}
		
		/*!
		 * スライダの開始日/終了日プロパティを変更
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		SliderDateTimePicker_ValueChanged(
			object sender,
			EventArgs e
			)
		{
			// スキップイベント
			if (this.skipEvent)
				return;
			
			// スライダを更新
			UpdateSlider();
		}
		
		/// <summary>
		/// 最過去/中間/最未来の色のプロパティを変更
		/// </summary>
		void
		ColorPictureBox_Click(
			object sender,
			EventArgs e
			)
		{
			// All three color boxes share this handler; the box is remembered so the palette's
			// callback knows which color to set.
			Control clickedControl = sender as Control;

			if (null != clickedControl) {
				this.tempColorControl = clickedControl;

				ValleLia.Forms.Controls.DropDownFormRGBColorPalette formColorPalette = new ValleLia.Forms.Controls.DropDownFormRGBColorPalette();
				// The name prefixes match the designer names of the three picture boxes.
				if (clickedControl.Name.StartsWith("before")) {
					formColorPalette.SelectedColor = (uint)BeforeColor.ToArgb();
				}
				else if (clickedControl.Name.StartsWith("middle")) {
					formColorPalette.SelectedColor = (uint)MiddleColor.ToArgb();
				}
				else if (clickedControl.Name.StartsWith("after")) {
					formColorPalette.SelectedColor = (uint)AfterColor.ToArgb();
				}

				// Zero color is disabled in the palette, so a fully transparent black cannot be
				// picked.
				formColorPalette.EnabledZeroColor = false;
				formColorPalette.Selected += new ValleLia.Forms.Controls.DropDownFormRGBColorPaletteSelectedEventHandler( DropDownRGBColorPalette_Selected );
				formColorPalette.Closed += new EventHandler( DropDownRGBColorPalette_Closed );

				Rectangle bounds = clickedControl.ClientRectangle;
				Rectangle rectangle = clickedControl.RectangleToScreen(bounds);
				formColorPalette.CalcBounds(rectangle);
				formColorPalette.Show(this);
			}
		}

		/// <summary>
		/// Palette callback: the uint ARGB value is cast back to int for Color.FromArgb, the
		/// reverse of the uint cast used to seed the palette.
		/// </summary>
		void
		DropDownRGBColorPalette_Selected(
			uint color
		)
		{
			Control clickedControl = this.tempColorControl;
			if (null != clickedControl) {
				if (clickedControl.Name.StartsWith("before")) {
					BeforeColor = Color.FromArgb((int)color);
				}
				else if (tempColorControl.Name.StartsWith("middle")) {
					MiddleColor = Color.FromArgb((int)color);
				}
				else if (tempColorControl.Name.StartsWith("after")) {
					AfterColor = Color.FromArgb((int)color);
				}

				// Cleared so a later callback without a new click changes nothing.
				this.tempColorControl = null;

				// 自動更新
				if (IsAutoUpdate) {
					UpdateButton_ButtonClick( this, null );
				}
			}
		}

		/// <summary>
		/// Subscribed in ColorPictureBox_Click; closing the palette takes no action.
		/// </summary>
		void
		DropDownRGBColorPalette_Closed(
			object sender,
			EventArgs e
		)
		{
		}
		
		/*!
		 * [使用方法]ボタンをクリック
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		UsageGuideButton_ButtonClick(
			object sender,
			EventArgs e
			)
		{
			// 施工日管理処理
			UpdateButton_ButtonClick(this, null);  
		  
			// 凡例作成
			document.OnCommand ("Cmd.Drawing.CheckModeLegendCreate");
		}
		
		/*!
		 * 範囲モード有効チェックボックスをチェック
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		RangeCheckBox_CheckedChanged(
			object sender,
			EventArgs e
			)
		{
			// スキップイベント
			if (this.skipEvent)
				return;
			
			UpdateControlEnabled();
			
			// 自動更新
			if (IsAutoUpdate) {
				UpdateButton_ButtonClick( this, null );
			}
		}
		
		/*!
		 * 本日モード有効チェックボックスをチェック
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		TodayCheckBox_CheckedChanged(
			object sender,
			EventArgs e
			)
		{
			// スキップイベント
			if (this.skipEvent)
				return;
			
			// UpdateToday snaps the basis date to today when needed and refreshes enabled states;
			// the auto update then comes through the date picker's ValueChanged handler.
			UpdateToday();
		}
		
		/*!
		 * 日付管理(工程管理)チェックボタンをチェック
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		MainCheckButton_CheckedChange(
			object sender,
			EventArgs e
			)
		{
			// スキップイベント
			if (this.skipEvent)
				return;
			
			// Today's date and the settings are written to the document before the check-mode
			// command is sent.
			UpdateToday();
			SaveProgressManagementSettings();
			
			// A user click sends a command that turns the check mode on or off; a call from
			// SetMainCheck only redraws with the saved settings.
			if (!this.skipSendCommand) {
				if (mainCheckButton.Checked) {
					// 設定を反映
					document.OnCommand("Doc.CheckModeType.ProgressManagement");
				}
				else {
					// 設定をクリア
					document.OnCommand("Doc.CheckModeType.CheckModeOff");
				}
			}
			else {
				// 図形表示を更新
				UpdateDrawEntity();
			}
		}
		
		/*!
		 * スポイトボタンをクリック。データベースから抽出
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		SpuitByDatabaseButton_ButtonClick(
			object sender,
			EventArgs e
			)
		{
			// 対象施工日プロパティから、日付の範囲を取得
			DateTime startDate = default(DateTime), endDate = default(DateTime);
			// The document reports the earliest and latest dates of the chosen property; false
			// means the drawing has none.
			if (!document.GetProgressManagementSliderRange(CheckParameterName, ref startDate, ref endDate)) {
				// 図面中に日付情報がありません
				if (!this.skipMessage) {
					Application.MessageBox.ShowInformation( "図面中に日付情報は見つかりませんでした。" );
				}
				return;
			}
				
			//
			// スライダの開始日/終了日を更新
			// 
			this.skipEvent = true;
			SliderStartDate = startDate;
			SliderEndDate = endDate;
			int unit;
			TimeSpan range = endDate - startDate;
			// One tick per full 90 days plus one: a 180-day span gives 180/-90 = -2, truncated to
			// -2, so the unit is 1-(-2) = 3 days; a 100-day span gives -1.11, truncated to -1, so
			// the unit is 2; under 90 days the unit is 1.
			unit = 1 - (int)(range.TotalDays / -90.0 );
			SliderUnit = unit;
			this.skipEvent = false;

			// スライダを更新
			UpdateSlider();
		}

		/*!
		 * 更新ボタンをクリック。色分け処理を行う
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		UpdateButton_ButtonClick(
			object sender,
			EventArgs e
			)
		{
			// Order matters: today's date is applied first, the settings are saved, then the
			// document redraws from what was saved.
			UpdateToday();
			SaveProgressManagementSettings();
			UpdateDrawEntity();
		}
		
		void
		AutoUpdateCheckBox_CheckedChanged(
			object sender,
			EventArgs e
			)
		{
			// スキップイベント
			if (this.skipEvent)
				return;

			// 自動更新
			if (IsAutoUpdate) {
				// Turning auto update on recolors at once so the drawing matches the current
				// settings.
				UpdateButton_ButtonClick( this, null );
			}

			UpdateControlEnabled();

			// Persisted under the same key Initialize reads, so the choice carries over to new
			// panels.
			Application.Parameters.set_Boolean("ProgressManagementPanel.IsAutoUpdate", autoUpdateCheckBox.Checked);
		}
		
		/// <summary>
		/// Whether the visual styles draw this track bar part (Mono has none, or no tick element).
		/// </summary>
		static bool
		IsTrackBarElementDefined(
			System.Windows.Forms.VisualStyles.VisualStyleElement element
			)
		{
			// The short-circuit keeps IsElementDefined from running when the track bar renderer is
			// unsupported.
			return System.Windows.Forms.TrackBarRenderer.IsSupported && System.Windows.Forms.VisualStyles.VisualStyleRenderer.IsElementDefined( element );
		}

		/*!
		 * スライダパネルを描画
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		SliderPanel_Paint(
			object sender,
			PaintEventArgs e
			)
		{
			// スライダのトラックを描画
			Rectangle trackBounds = GetSliderControlTrackBounds();
			// Without visual styles (Mono) the track, ticks and thumb are drawn plainly.
			if (System.Windows.Forms.TrackBarRenderer.IsSupported) {
				// Track is drawn by the visual-style renderer when supported, else as a sunken 3D
				// border.
				System.Windows.Forms.TrackBarRenderer.DrawHorizontalTrack( e.Graphics, trackBounds );
			}
			else {
				System.Windows.Forms.ControlPaint.DrawBorder3D( e.Graphics, trackBounds, Border3DStyle.Sunken );
			}
			
			// スライダのティックマークを描画
			Rectangle ticksBounds = GetSliderControlTicksBounds();
			// Fallback ticks are spread evenly across the tick bounds: with 10 ticks and width 91,
			// x offsets are 0, 10, ..., 90.
			if (IsTrackBarElementDefined( System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar.Ticks.Normal )) {
				System.Windows.Forms.TrackBarRenderer.DrawHorizontalTicks( e.Graphics, ticksBounds, GetSliderRangeTickCount(), System.Windows.Forms.VisualStyles.EdgeStyle.Etched );
			}
			else {
				int tickCount = GetSliderRangeTickCount();
				for (int i = 0; i < tickCount; i++) {
					int x = ticksBounds.Left + (tickCount > 1 ? (ticksBounds.Width - 1) * i / (tickCount - 1) : 0);
					e.Graphics.DrawLine( SystemPens.ControlDark, x, ticksBounds.Top, x, ticksBounds.Bottom - 1 );
				}
			}
			
			// サムの状態を取得
			System.Windows.Forms.VisualStyles.TrackBarThumbState thumbState = System.Windows.Forms.VisualStyles.TrackBarThumbState.Normal;
			// Today mode disables the thumb and takes precedence over the drag and hover states.
			if (IsTodayMode) {
				thumbState = System.Windows.Forms.VisualStyles.TrackBarThumbState.Disabled;
			}
			else if (isSliderDragging) {
				thumbState = System.Windows.Forms.VisualStyles.TrackBarThumbState.Pressed;
			}
			else if (isSliderHotting) {
				thumbState = System.Windows.Forms.VisualStyles.TrackBarThumbState.Hot;
			}
			
			// スライダのサムを描画
			Rectangle thumbBounds = new Rectangle();
			// No thumb is drawn when the basis date falls outside the slider range.
			if (GetSliderControlThumbBounds( ref thumbBounds )) {
				if (IsTrackBarElementDefined( System.Windows.Forms.VisualStyles.VisualStyleElement.TrackBar.ThumbBottom.Normal )) {
					System.Windows.Forms.TrackBarRenderer.DrawBottomPointingThumb( e.Graphics, thumbBounds, thumbState );
				}
				else {
					// A pentagon pointing down, darker while pressed or disabled.
					int tip = thumbBounds.Height / 3;
					Point[] thumb = {
						new Point( thumbBounds.Left, thumbBounds.Top ),
						new Point( thumbBounds.Right - 1, thumbBounds.Top ),
						new Point( thumbBounds.Right - 1, thumbBounds.Bottom - 1 - tip ),
						new Point( thumbBounds.Left + thumbBounds.Width / 2, thumbBounds.Bottom - 1 ),
						new Point( thumbBounds.Left, thumbBounds.Bottom - 1 - tip ) };
					// Normal uses the control color, hot a lighter one, and pressed or disabled
					// the dark one.
					Brush thumbBrush = thumbState == System.Windows.Forms.VisualStyles.TrackBarThumbState.Normal ? SystemBrushes.Control
						: thumbState == System.Windows.Forms.VisualStyles.TrackBarThumbState.Hot ? SystemBrushes.ControlLight : SystemBrushes.ControlDark;
					e.Graphics.FillPolygon( thumbBrush, thumb );
					e.Graphics.DrawPolygon( SystemPens.ControlDarkDark, thumb );
				}
			}
			
			// 最過去の色のバーを描画
			bool beforeColorBarBoundsValid;
			// Bars are built left to right; a bar that is not valid is skipped and later bars join
			// the previous valid one.
			Rectangle beforeColorBarBounds = new Rectangle();
			beforeColorBarBoundsValid = GetSliderControlBeforeColorBarBounds( ref beforeColorBarBounds );
			if (beforeColorBarBoundsValid) {
				Color beforeColor = BeforeColor;
				ValleLia.Forms.ControlPaint.FillRectangle( e.Graphics, beforeColorBarBounds, beforeColor );
			}
			
			// 中間の色のバーを描画
			bool middleColorBarBoundsValid;
			Rectangle middleColorBarBounds = new Rectangle();
			middleColorBarBoundsValid = GetSliderControlMiddleColorBarBounds( ref middleColorBarBounds );
			if (middleColorBarBoundsValid) {
				//
				// 重なっていれば、連結させて表示
				//
				if (beforeColorBarBoundsValid && (0 < middleColorBarBounds.Left - beforeColorBarBounds.Right)) {
					int width = middleColorBarBounds.Left - beforeColorBarBounds.Right;
					middleColorBarBounds.X = middleColorBarBounds.X - width;
					middleColorBarBounds.Width = middleColorBarBounds.Width + width;
				}

				Color middleColor = MiddleColor;
				ValleLia.Forms.ControlPaint.FillRectangle( e.Graphics, middleColorBarBounds, middleColor );
			}

			Rectangle afterColorBarBounds = new Rectangle();
			if (GetSliderControlAfterColorBarBounds( ref afterColorBarBounds )) {
				//
				// 重なっていれば、連結させて表示
				//
				if (middleColorBarBoundsValid) {
					// The after bar joins the middle bar when it exists, otherwise the before bar.
					if (0 < afterColorBarBounds.Left - middleColorBarBounds.Right) {
						int width = afterColorBarBounds.Left - middleColorBarBounds.Right;
						afterColorBarBounds.X = afterColorBarBounds.X - width;
						afterColorBarBounds.Width = afterColorBarBounds.Width + width;
					}
				}
				else if (beforeColorBarBoundsValid) {
					if (0 < afterColorBarBounds.Left - beforeColorBarBounds.Right) {
						int width = afterColorBarBounds.Left - beforeColorBarBounds.Right;
						afterColorBarBounds.X = afterColorBarBounds.X - width;
						afterColorBarBounds.Width = afterColorBarBounds.Width + width;
					}
				}

				Color afterColor = AfterColor;
				ValleLia.Forms.ControlPaint.FillRectangle( e.Graphics, afterColorBarBounds, afterColor );
			}
		}
		
		/*!
		 * スライダのマウスボタンを押下
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		SliderPanel_MouseDown(
			object sender,
			MouseEventArgs e
			)
		{
			// The thumb is fixed in today mode, so dragging is ignored.
			if (IsTodayMode)
				return;

			// 左ボタンでなければ処理しない
			if (e.Button != System.Windows.Forms.MouseButtons.Left)
				return;

			// スライダのサム内であれば、ドラッグ中にする
			Point point = e.Location;
			// Dragging starts only when the press lands on the thumb.
			if (!SliderThumbHitTest( point )) {
				return;
			}

			// 変更あり
			isSliderDragging = true;
			UpdateSlider();
		}
		
		/*!
		 * スライダのマウスを移動
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		SliderPanel_MouseMove(
			object sender,
			MouseEventArgs e
			)
		{
			// Holds the tick index the cursor is nearest to.
			int unit;
			if (IsTodayMode)
				return;

			// ドラッグ中かつ、左ボタンであれば、移動位置を計算
			if (isSliderDragging && e.Button == System.Windows.Forms.MouseButtons.Left) {
				int left, middle, right;
				// left is the x of the first tick and middle the x of the last tick, both in panel
				// pixels.
				left = sliderMargin.X + GetSliderControlTickOffset();
				right = sliderMargin.X + GetSliderControlTickWidth();
				middle = GetSliderControlTickOffset() + right;
				
				//
				// スライダ中央で値を算出。クリックしないと変わらないが、
				// スライダパネルの左右端へ持って行けば、誤差は0になる。
				//
				if (e.Location.X < left) {
					// Beyond either end the tick index clamps to the first or last tick.
					unit = 0;
				}
				else if (e.Location.X > middle) {
					unit = GetSliderRangeTickCount() - 1;
				}
				else {
					// Pixel distance from the first tick divided by pixels per tick, rounded to
					// the nearest tick: at 10 px per day and a 3-day unit, x = left+65 gives 65/30
					// = 2.17, tick 2.
					double value = (e.Location.X - left) / (GetTickIntervalOfDay() * SliderUnit);
					unit = (int)Calc.Round(value, 0);
				}
				
				TimeSpan offsetTimeSpan = new TimeSpan( SliderUnit * unit, 0, 0, 0 );
				
				//
				// 始点から移動した日数を計算
				//
				int beforeTickOffsetDays, afterTickOffsetDays;
				// The first tick sits beforeTickOffsetDays after the start date, so ticks land on
				// the basis date and every SliderUnit days from it.
				GetSliderRangeTickCount( out beforeTickOffsetDays, out afterTickOffsetDays );
				TimeSpan beforeTimeSpan = new TimeSpan( beforeTickOffsetDays, 0, 0, 0 );
				
				//
				// 日付を算出
				//
				DateTime datetime = SliderStartDate + beforeTimeSpan + offsetTimeSpan;
				
				//
				// ツールチップを更新
				//
				ShowToolTip( datetime.ToString( "yyyy/MM/dd" ) );
				
				//
				// 基準日と同じであれば何もしない
				//
				if (BasisDate == datetime)
					return;
				
				// 基準日を変更
				this.skipAutoUpdate = true;
				// The picker's ValueChanged handler repaints but does not auto-update while
				// skipAutoUpdate is set.
				BasisDate = datetime;
				this.skipAutoUpdate = false;

				// 変更あり
				isSliderChanged = true;

				// スライダを更新
				UpdateSlider();

				return;
			}

			// サム上にないのであれば、ホットフラグをオフ、
			if (isSliderHotting) {
				// Hover state is cleared only once the cursor leaves the thumb, so a repaint
				// happens on entry and exit, not on every move.
				Point point = e.Location;
				if (!SliderThumbHitTest( point )) {
					isSliderHotting = false;
					UpdateSlider();
				}
				return;
			}

			// サム上にあれば、ホットフラグをオン
			{
				Point point = e.Location;
				if (SliderThumbHitTest( point )) {
					isSliderHotting = true;
					UpdateSlider();
				}
			}
		}
		
		/*!
		 * スライダのマウスボタンから指を離す
		 * 
		 * @param[in] sender イベント発行元
		 * @param[in] e イベント引数
		 */
		void
		SliderPanel_MouseUp(
			object sender,
			MouseEventArgs e
			)
		{
			if (IsTodayMode)
				return;

			// ドラッグ中ではなければ処理しない
			if (!isSliderDragging)
				return;

			// 左ボタンであれば、マウスカーソルの座標からサム内であるかを判断する
			if (e.Button == System.Windows.Forms.MouseButtons.Left) {
				// 変更があった場合は、自動更新
				if (isSliderChanged) {
					// One auto update per drag, only if the basis date actually moved.
					if (IsAutoUpdate) {
						UpdateButton_ButtonClick( this, null );
					}

					// 変更なしに
					isSliderChanged = false;
				}

				// ドラッグ状態を解除
				isSliderDragging = false;

				// サム上にあれば、ホット状態をオン
				Point point = e.Location;
				// Hover follows where the button was released.
				isSliderHotting = SliderThumbHitTest( point );

				// スライダを更新
				UpdateSlider();
			}

			// ツールチップを非表示
			HideToolTip();
		}
		
		/*!
		 * スライダの日数(範囲)を取得
		 * 
		 * @return 日数(範囲)
		 */
		int
		GetSliderRangeDayCount()
		{
			// Whole days from slider start to end; fractional days are truncated.
			double result;
			DateTime offsetDay = SliderStartDate;
			TimeSpan timeSpan = SliderEndDate - offsetDay;
			result = timeSpan.TotalDays;
			return (int)result;
		}
		
		/*!
		 * スライダの目盛の数を取得
		 * 
		 * @param[out] beforeTickOffsetDays 過去方面の日数
		 * @param[out] afterTickOffsetDays 未来方面の日数
		 * @return スライダの目盛の数
		 */
		int
		GetSliderRangeTickCount(
			out int beforeTickOffsetDays,
			out int afterTickOffsetDays
			)
		{
			// Splits the range at the basis date into whole units per side. Example: start Jan 1,
			// basis Jan 11, end Jan 31, unit 3: before 10 days gives 3 ticks with 1 day left over,
			// after 20 days gives 6 ticks with 2 left over, so 3+6+1 = 10 ticks including the
			// basis tick.
			int beforeTickDays, afterTickDays;
			double offset;
			DateTime before;
			int beforeTickCount;
			
			before = SliderStartDate;
			TimeSpan beforeTimeSpan = BasisDate - before;
			offset = beforeTimeSpan.TotalDays;
			beforeTickDays = (int)offset;
			// Integer division and remainder; SliderUnit is never zero here.
			beforeTickCount = beforeTickDays / SliderUnit;
			beforeTickOffsetDays = beforeTickDays % SliderUnit;
			
			DateTime after = BasisDate;
			TimeSpan afterTimeSpan = SliderEndDate - after;
			offset = afterTimeSpan.TotalDays;
			afterTickDays = (int)offset;
			int afterTickCount = afterTickDays / SliderUnit;
			afterTickOffsetDays = afterTickDays % SliderUnit;
			
			return beforeTickCount + afterTickCount + 1;
		}
		
		/*!
		 * スライダの目盛の数を取得
		 * 
		 * @return スライダの目盛の数
		 */
		int
		GetSliderRangeTickCount()
		{
			int afterTickOffsetDays, beforeTickOffsetDays;
			
			// Overload for callers that need only the count.
			return GetSliderRangeTickCount( out beforeTickOffsetDays, out afterTickOffsetDays );
		}
		
		/*!
		 * スライダのトラック幅を取得
		 * 
		 * @return トラック幅
		 */
		int
		GetSliderControlTrackWidth()
		{
			// Track width is the panel width minus the margin on both sides.
			int width = (sliderMargin.X * 2);
			int result = sliderPanel.Width - width;
			return result;
		}
		
		/*!
		 * スライダのティックマークのオフセットを算出する
		 * 
		 * @return ティックマークのオフセット
		 */
		int
		GetSliderControlTickOffset()
		{
			// Pixel offset of the first tick from the track's left: with 1 leftover day, 30 days
			// and a 300 px track, 1/30*300 = 10 px.
			double result, teacher, unit;
			int beforeTickOffsetDays, afterTickOffsetDays;
			GetSliderRangeTickCount( out beforeTickOffsetDays, out afterTickOffsetDays );
			unit = beforeTickOffsetDays;
			teacher = unit / GetSliderRangeDayCount();
			result = GetSliderControlTrackWidth() * teacher;
			int value = (int)Calc.Round(result, 0);
			return value;
		}
		
		/*!
		 * スライダのティックマークの幅を取得する
		 * 
		 * @return ティックマークの幅
		 */
		int
		GetSliderControlTickWidth()
		{
			// Pixel span from first to last tick: 3-day unit, 10 ticks, 30 days, 300 px gives
			// 27/30*300 = 270 px, so ticks run from 10 to 280.
			double result, unit, teacher;
			int tickCount = GetSliderRangeTickCount();
			unit = SliderUnit * (tickCount - 1);
			teacher = unit / GetSliderRangeDayCount();
			result = GetSliderControlTrackWidth() * teacher;
			int value = (int)Calc.Round(result, 0);
			return value;
		}
		
		/*!
		 * サムの開始位置を計算
		 * 
		 * @return サムの位置
		 */
		int
		GetSliderThumbPositionX()
		{
			// Thumb x relative to the track's left, in whole days times pixels per day: 10 days at
			// 10 px per day gives 100.
			int days;
			DateTime offsetDay = SliderStartDate;
			TimeSpan offsetTimeSpan = BasisDate - offsetDay;
			days = (int)offsetTimeSpan.TotalDays;
			return (int)(GetTickIntervalOfDay() * days);
		}
		
		/*!
		 * 1日あたりの相対幅を取得する
		 * 
		 * @return 1日あたりの相対幅
		 */
		double
		GetTickIntervalOfDay()
		{
			// Pixels per day of slider range, as a double so later sums keep fractions until they
			// are truncated.
			double width = GetSliderControlTrackWidth();
			return (width / GetSliderRangeDayCount());
		}
		
		/*!
		 * サムのヒットテスト
		 * 
		 * @param[in] location カーソルの場所
		 * @return サムの上にあればtrue、それ以外はfalse
		 */
		[return:MarshalAs( UnmanagedType.U1 )]
		bool
		SliderThumbHitTest(
			Point location
			)
		{
			// A thumb outside the track cannot be hit.
			Rectangle rect = new Rectangle();
			if (!GetSliderControlThumbBounds( ref rect )) {
				return false;
			}
			
			bool result = rect.Contains( location );
			return result;
		}
		
		/*!
		 * スライダのトラックの境界矩形を取得する
		 * 
		 * @return 境界矩形
		 */
		Rectangle
		GetSliderControlTrackBounds()
		{
			// Track is a 4-logical-pixel strip at the top margin.
			Rectangle rect = new Rectangle( sliderMargin.X, sliderMargin.Y, GetSliderControlTrackWidth(), Application.DpiHelper.ToDevice( 4 ) );
			return rect;
		}
		
		/*!
		 * スライダのティックマークの境界矩形を取得する
		 * 
		 * @return 境界矩形
		 */
		Rectangle
		GetSliderControlTicksBounds()
		{
			// Ticks sit 16 logical pixels below the track top and start at the first tick offset.
			int y = sliderMargin.Y + Application.DpiHelper.ToDevice( 16 );
			int x = sliderMargin.X + GetSliderControlTickOffset();
			
			Rectangle rect = new Rectangle( x, y, GetSliderControlTickWidth(), Application.DpiHelper.ToDevice( 4 ) );
			return rect;
		}
		
		/*!
		 * スライダのサムの境界矩形を取得する
		 * 
		 * @param[in,out] rectangle 境界矩形
		 */
		[return:MarshalAs( UnmanagedType.U1 )]
		bool
		GetSliderControlThumbBounds(
			ref Rectangle rectangle
			)
		{
			// Returns false and leaves rectangle unchanged when the basis date lies outside the
			// track.
			int thumbPositionX = GetSliderThumbPositionX();
			if ((0 <= thumbPositionX) && (thumbPositionX <= GetSliderControlTrackWidth())) {
				int y = sliderMargin.Y + Application.DpiHelper.ToDevice( 4 );
				Point offsetPoint = new Point( sliderMargin.X + GetSliderThumbPositionX(), y );
				int top = offsetPoint.Y - Application.DpiHelper.ToDevice( 10 );
				int left = offsetPoint.X - Application.DpiHelper.ToDevice( 6 );
				
				// 12 by 20 logical pixels centered on the thumb x, starting 6 pixels above the
				// track top.
				Rectangle rect = new Rectangle( left, top, Application.DpiHelper.ToDevice( 12 ), Application.DpiHelper.ToDevice( 20 ) );
				rectangle = rect;

				return true;
			}
			
			return false;
		}
		
		/*!
		 * スライダの最過去の色のバー境界矩形を取得する
		 * 
		 * @param[in,out] rectangle 境界矩形
		 */
		[return:MarshalAs( UnmanagedType.U1 )]
		bool
		GetSliderControlBeforeColorBarBounds(
			ref Rectangle rectangle
			)
		{
			int width;
			// Bars are measured from half a day left of the thumb, so a day occupies the cell
			// centered on its position.
			double thumbPositionX = GetSliderThumbPositionX();
			double offsetPos = thumbPositionX - GetTickIntervalOfDay() * 0.5;
			
			// The before method adds the basis day to the before side; range mode then gives the
			// last RangeDayCount days to the middle bar. At 5 px per day, thumb 100, range 7:
			// 97.5+5-35 = 67.5, width 67.
			if (IsBeforeMethod) {
				offsetPos = GetTickIntervalOfDay() + offsetPos;
				if (IsRangeMode) {
					offsetPos = offsetPos - GetTickIntervalOfDay() * RangeDayCount;
				}
			}
			
			// No before bar when its end lies left of the track.
			if (0 > offsetPos) {
				return false;
			}
			
			width = (int)offsetPos;
			if (width > GetSliderControlTrackWidth()) {
				width = GetSliderControlTrackWidth();
			}
			
			// Color bars sit 26 logical pixels below the track top and are 16 high.
			int top = sliderMargin.Y + Application.DpiHelper.ToDevice( 26 );
			Rectangle rect = new Rectangle( sliderMargin.X, top, width, Application.DpiHelper.ToDevice( 16 ) );
			rectangle = rect;

			return true;
		}
		
		/*!
		 * スライダの中間の色のバー境界矩形を取得する
		 * 
		 * @param[in,out] rectangle 境界矩形
		 */
		[return:MarshalAs( UnmanagedType.U1 )]
		bool
		GetSliderControlMiddleColorBarBounds(
			ref Rectangle rectangle
			)
		{
			// The middle bar exists only in range mode.
			if (!IsRangeMode) {
				return false;
			}
			
			double thumbPositionX = GetSliderThumbPositionX();
			double offsetPos = thumbPositionX - GetTickIntervalOfDay() * 0.5;
			if (IsBeforeMethod) {
				// Before method: the period ends on the basis day. With 5 px per day, thumb 100,
				// range 7: 97.5-30 = 67.5, so x 67, width 35; the after method starts it at 97.5.
				offsetPos = offsetPos - GetTickIntervalOfDay() * (RangeDayCount - 1);
			}
			
			int offset = (int)offsetPos;
			int width = (int)(GetTickIntervalOfDay() * RangeDayCount);
			// A start left of the track shrinks the width by the overflow and clamps to zero; a
			// start at or past the track's right means no bar.
			if (0 > offset) {
				width = width + offset;
				offset = 0;
			}
			else if (offset >= GetSliderControlTrackWidth()) {
				return false;
			}
			
			if (0 > width) {
				return false;
			}

			// Width is clipped at the track's right end.
			if (width + offset > GetSliderControlTrackWidth()) {
				width = GetSliderControlTrackWidth() - offset;
			}
			
			int top = sliderMargin.Y + Application.DpiHelper.ToDevice( 26 );
			int left = sliderMargin.X + offset;

			Rectangle rect = new Rectangle( left, top, width, Application.DpiHelper.ToDevice( 16 ) );
			rectangle = rect;
			
			return true;
		}

		/// <summary>
		/// スライダの最未来の色のバー境界矩形を取得する
		/// </summary>
		/// <param name="rectangle">境界矩形</param>
		[return:MarshalAs( UnmanagedType.U1 )]
		bool
		GetSliderControlAfterColorBarBounds(
			ref Rectangle rectangle
			)
		{
			int offset, width;
			double thumbPositionX, offsetPos;
			thumbPositionX = GetSliderThumbPositionX();
			offsetPos = thumbPositionX - GetTickIntervalOfDay() * 0.5;
			
			// Before method starts after the basis day (97.5+5 = 102.5 in the example above); the
			// after method in range mode starts after the period (97.5+35 = 132.5); otherwise at
			// the half-day mark.
			if (IsBeforeMethod) {
				offsetPos = GetTickIntervalOfDay() + offsetPos;
			}
			else if (IsRangeMode) {
				offsetPos = GetTickIntervalOfDay() * RangeDayCount + offsetPos;
			}
			
			offset = (int)offsetPos;
			// No after bar when its start lies right of the track; a start left of the track
			// clamps to zero and the bar fills the track.
			if (offset > GetSliderControlTrackWidth()) {
				return false;
			}
			
			offset = ((0 <= offset) ? offset : 0);
			width = GetSliderControlTrackWidth() - offset;
			
			int top = sliderMargin.Y + Application.DpiHelper.ToDevice( 26 );
			int left = sliderMargin.X + offset;
			
			Rectangle rect = new Rectangle( left, top, width, Application.DpiHelper.ToDevice( 16 ) );
			rectangle = rect;
			
			return true;
		}
		
		/*!
		 * 施工日管理設定を保存
		 */
		void
		SaveProgressManagementSettings()
		{
			//
			// 施工日管理設定
			//
			CheckProgressManagementColorSetting setting;
			// A fresh collection keeps stored settings only for names that are still date
			// properties, dropping entries for properties no longer available.
			CheckProgressManagementColorSettings settings = new CheckProgressManagementColorSettings();
			StringCollection names = GetParameterNames();
			foreach (string name in this.document.CheckModeSetting.CheckProgressManagementColorSettings.GetProgressManagementPropertyNames()) {
				if (names.Contains( name )) {
					settings.SetProgressManagementSetting( this.document.CheckModeSetting.CheckProgressManagementColorSettings.GetSetting( name ) );
				}
			}

			// The panel's current values are passed in as the setting for CheckParameterName and
			// marked selected.
			setting = new CheckProgressManagementColorSetting();
			setting.CheckPropertyName = CheckParameterName;
			setting.BasisDate = BasisDate;
			setting.IsTodayMode = IsTodayMode;
			setting.IsRangeMode = IsRangeMode;
			setting.IsBeforeMethod = IsBeforeMethod;
			setting.RangeDayCount = RangeDayCount;
			setting.SliderStartDate = SliderStartDate;
			setting.SliderEndDate = SliderEndDate;
			setting.SliderUnit = SliderUnit;
			setting.BeforeColor = BeforeColor;
			setting.MiddleColor = MiddleColor;
			setting.AfterColor = AfterColor;
			settings.SetProgressManagementSetting( setting );
			settings.SelectedPropertyName = CheckParameterName;

			// The rebuilt collection is copied into the document and saved through
			// SaveCheckModeSettings.
			this.document.CheckModeSetting.CheckProgressManagementColorSettings.Copy( settings );
			this.document.SaveCheckModeSettings( null );
		}
		
		/*!
		 * 図形表示を更新
		 */
		void
		UpdateDrawEntity()
		{
			// 施工日管理モードでなければパラメータの更新は不要
			if (!this.document.CheckModeSetting.IsProgressManagementCheckMode())
				return;

			// 設定情報を反映して、図形表示を更新
			this.document.UpdateDrawEntityForCheckModeSettings();
		}
	}
}
