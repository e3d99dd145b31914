/*
 * A WinForms panel for editing the text format used when creating machine numbers: font family,
 * text height, magnification, arrow size and a fit check box. A private TextFormatSetting is kept
 * in step with the combo boxes, and any edit that changes a value marks it Custom and clears its
 * FormatName before PanelChanged is raised. AcquireParameters loads the format from document
 * settings, falling back to an application default entry, and pushes it into the controls;
 * UpdateParameters writes it back. The constructor must receive the command, because both of these
 * read its DrawingMode and Settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using SpreadsheetGear;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Primitives;
using static ValleLia.Application;
using SpreadsheetGear.Drawing;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 機番作成パネルの書式部分です。
	/// </summary>
	public partial class MachineNumberCreatePanelFormat : System.Windows.Forms.UserControl, ValleLia.Commands.ICommandChildPanel, ValleLia.Commands.IReflectableChildPanel
	{
		/// <summary>
		/// Its CheckedChanged only raises PanelChanged; the checked state is persisted in
		/// application settings, not in the document.
		/// </summary>
		protected System.Windows.Forms.CheckBox checkBoxTextFit;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxAttachSize;
		protected System.Windows.Forms.CheckBox checkBox1;
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.FontComboBox comboBoxFamilyName;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxRatio;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxTextSize;

		private ContextMenuStrip contextMenuStripSizeSet;
		private FlatButton dropDownButton;
		private FlatButton etcButton;
		private FlatButton flatButtonDropper;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components;

		//--------------------------------------------------------------

		private TextMeasureStyleDialog dlgStyle;
		/// <summary>
		/// Working copy of the format; ListInit copies into this same instance instead of replacing
		/// it, and the Format getter hands out clones, so outside code never holds a reference to
		/// it.
		/// </summary>
		private TextFormatSetting format; // 書式

		/// <summary>
		/// Loaded from document settings with a default of -1, then forced to 0 in model drawing
		/// mode; the loaded value survives separately in modelStandardScale.
		/// </summary>
		private double standardScale;

		/// <summary>
		/// Not bound to any control; it only round-trips through document settings in
		/// AcquireParameters and UpdateParameters.
		/// </summary>
		private bool background;

		/// <summary>
		/// 
		/// </summary>
		public MachineNumberCreatePanelFormat(Command command)
		{
			// If any setup step throws, base.Dispose(true) releases the controls already created
			// before the exception is rethrown.
			try {
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				this.Text = "書式";

				// 標準文字設定。
				format = new TextFormatSetting();

				// --- 矢印サイズ
				int i;
				// Fixed preset arrow sizes, added as doubles to the attach size combo box.
				double[] d = {
							2,
							2.5,
							3,
							3.5,
							4,
							5,
							6,
							8,
							10,
							15,
							20
						};
				for (i = 0; i < d.Length; i++) {
					this.comboBoxAttachSize.Items.Add(d[i]);
				}

				ValueList	list;
				// --- 寸法線拡縮率
				list = ValleLia.Application.ValueLists["Percent"];
				// If no value list is registered under this name, the combo box gets no preset
				// items.
				if (list != null)
					this.comboBoxRatio.Items.AddRange(list.GetValueArray());

				// --- 文字高さ
				list = ValleLia.Application.ValueLists["TextSizePaper"];
				if (list != null)
					this.comboBoxTextSize.Items.AddRange(list.GetValueArray());

				ValleLia.Application.ToolTip.Set(this.etcButton, "MachineNumberCreatePanelFormat.etcButton", 2);
				ValleLia.Application.ToolTip.Set(this.dropDownButton, "MachineNumberCreatePanelFormat.dropDownButton", 2);
				// Both fields are assigned only after all other setup succeeds, and the parameter
				// methods depend on them.
				databaseSettings = command.Settings;
				this.command = command;
			} catch {
				base.Dispose(true);
				throw;
			}
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MachineNumberCreatePanelFormat));
			this.checkBoxTextFit = new System.Windows.Forms.CheckBox();
			this.comboBoxAttachSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxFamilyName = new ValleLia.Forms.Controls.FontComboBox();
			this.comboBoxRatio = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxTextSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.contextMenuStripSizeSet = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.dropDownButton = new ValleLia.Forms.Controls.FlatButton();
			this.etcButton = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonDropper = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// checkBoxTextFit
			// 
			resources.ApplyResources(this.checkBoxTextFit, "checkBoxTextFit");
			this.checkBoxTextFit.Name = "checkBoxTextFit";
			this.checkBoxTextFit.UseVisualStyleBackColor = true;
			this.checkBoxTextFit.CheckedChanged += new System.EventHandler(this.checkBox_CheckedChanged);
			// 
			// comboBoxAttachSize
			// 
			resources.ApplyResources(this.comboBoxAttachSize, "comboBoxAttachSize");
			this.comboBoxAttachSize.Name = "comboBoxAttachSize";
			this.comboBoxAttachSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxAttachSize.TextChanged += new System.EventHandler(this.comboBoxSize_TextChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
            // 
			// comboBoxFamilyName
			// 
			resources.ApplyResources(this.comboBoxFamilyName, "comboBoxFamilyName");
			this.comboBoxFamilyName.Name = "comboBoxFamilyName";
			this.comboBoxFamilyName.SelectedIndexChanged += new System.EventHandler(this.comboBoxFamilyName_SelectedIndexChanged);
			// 
			// comboBoxRatio
			// 
			resources.ApplyResources(this.comboBoxRatio, "comboBoxRatio");
			this.comboBoxRatio.Name = "comboBoxRatio";
			this.comboBoxRatio.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxRatio.TextChanged += new System.EventHandler(this.comboBoxRatio_TextChanged);
			// 
			// comboBoxTextSize
			// 
			resources.ApplyResources(this.comboBoxTextSize, "comboBoxTextSize");
			this.comboBoxTextSize.Name = "comboBoxTextSize";
			this.comboBoxTextSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxTextSize.TextChanged += new System.EventHandler(this.comboBoxSize_TextChanged);
			// 
			// contextMenuStripSizeSet
			// 
			resources.ApplyResources(this.contextMenuStripSizeSet, "contextMenuStripSizeSet");
			this.contextMenuStripSizeSet.Name = "contextMenuStripSizeSet";
			// 
			// dropDownButton
			// 
			resources.ApplyResources(this.dropDownButton, "dropDownButton");
			this.dropDownButton.DropDownButton = true;
			this.dropDownButton.FlatStyle = false;
			this.dropDownButton.Name = "dropDownButton";
			this.dropDownButton.ShowText = false;
			this.dropDownButton.ButtonClick += new System.EventHandler(this.splitButtonEtc_DropDownButtonClick);
			// 
			// etcButton
			// 
			resources.ApplyResources(this.etcButton, "etcButton");
			this.etcButton.ButtonImageKey = "TextFormatDetail";
			this.etcButton.FlatStyle = false;
			this.etcButton.Name = "etcButton";
			this.etcButton.ShowImage = true;
			this.etcButton.ShowText = false;
			this.etcButton.ButtonClick += new System.EventHandler(this.splitButtonEtc_ButtonClick);
			// 
			// flatButtonDropper
			// 
			resources.ApplyResources(this.flatButtonDropper, "flatButtonDropper");
			this.flatButtonDropper.ButtonImageKey = "Dropper";
			this.flatButtonDropper.FlatStyle = false;
			this.flatButtonDropper.Name = "flatButtonDropper";
			this.flatButtonDropper.ShowImage = true;
			this.flatButtonDropper.ShowText = false;
			this.flatButtonDropper.ButtonClick += new System.EventHandler(this.flatButtonDropper_ButtonClick);
			// 
			// MachineNumberCreatePanelFormat
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.flatButtonDropper);
			this.Controls.Add(this.dropDownButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.etcButton);
			this.Controls.Add(this.comboBoxFamilyName);
			this.Controls.Add(this.comboBoxTextSize);
			this.Controls.Add(this.comboBoxRatio);
			this.Controls.Add(this.comboBoxAttachSize);
			this.Controls.Add(this.checkBoxTextFit);
			this.Name = "MachineNumberCreatePanelFormat";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		/// <summary>
		/// 標準文字設定。 
		/// </summary>
		public TextFormatSetting Format {
			get {
				// Returns a clone, so changing the result does not alter the panel; to apply
				// changes, assign back through the setter.
				TextFormatSetting	result = format.Clone();
				GC.KeepAlive(this);
				return result;
			}
			// Goes through ListInit, which copies into the existing format and refreshes the font,
			// size and ratio controls; a null value leaves the format unchanged but still
			// refreshes the controls.
			set { ListInit(value); }
		}
		/// <summary>
		/// 文字列のフィット処理を行うか。 
		/// </summary>
		/// <value>
		/// <c>true</c> フィット処理を行う。
		/// <c>false</c> フィット処理を行わない。
		/// </value>
		public bool IsTextFit
		{
			[return : MarshalAs(UnmanagedType.U1)] get {
				bool	result = this.checkBoxTextFit.Checked;
				GC.KeepAlive(this);
				return result;
			}
			[param : MarshalAs(UnmanagedType.U1)]
			set { this.checkBoxTextFit.Checked = value; GC.KeepAlive(this); }
		} 
		
		/// <summary>
		/// 背景文字に対するオプション。
		/// </summary>
		/// <value>
		/// <c>true</c> 背景。
		/// <c>false</c> それ以外。
		/// </value>
		public bool Background {
			[return : MarshalAs(UnmanagedType.U1)] get {
				return this.background;
			}
			[param : MarshalAs(UnmanagedType.U1)]
			set { this.background = value; }
		} 
		
		public double StandardScale {
			get { return standardScale; }
			set { standardScale = value; }
		}

		/// <summary>
		/// 矢印のサイズ。 
		/// </summary>
		public double AttachSize {
			get {
				double	result = this.comboBoxAttachSize.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set {
				this.comboBoxAttachSize.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 文字フォント。 
		/// </summary>
		public string FamilyName {
			get {
				string	result = this.comboBoxFamilyName.FamilyName;
				GC.KeepAlive(this);
				return result;
			}
			set {
				this.comboBoxFamilyName.FamilyName = value;
				// Only a real change marks the format custom and drops its name, so assigning the
				// current font keeps a named preset intact.
				if (format.FamilyName != value) {
					format.Custom = true;
					format.FormatName = "";
					format.FamilyName = value;
				}
			}
		}

		/// <summary>
		/// 文字高さ。 
		/// </summary>
		public double TextSize {
			get {
				double	result = this.comboBoxTextSize.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set {
				comboBoxTextSize.ValueDouble = value;
				TextFormatSetting	format = this.format;
				if (format.TextSize != value) {
					format.Custom = true;
					this.format.FormatName = "";
					this.format.TextSize = value;
				}
			}
		}

		/// <summary>
		/// 寸法線拡縮率。 
		/// </summary>
		public double Magnification {
			get {
				// The ratio combo box shows a percentage; for example, 150 in the box yields 1.5.
				double	result = 0.01 * this.comboBoxRatio.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set {
				// Inverse of the getter: a magnification of 1.5 is shown as 150.
				this.comboBoxRatio.ValueDouble = value * 100;
				TextFormatSetting	format = this.format;
				if (format.Magnification != value) {
					format.Custom = true;
					this.format.FormatName = "";
					this.format.Magnification = value;
				}
			}
		}
		/// <summary>
		/// ドキュメント用Setting。 
		/// </summary>
		public SettingsProvider DatabaseSettings
		{
			get { return databaseSettings; }
		}
		/// <summary>
		/// 文字形状スポイトの状態を表します。 
		/// </summary>
		/// <value>
		/// 文字形状スポイトの状態を表します。 
		/// </value>
		/// <remarks>
		///  文字形状を取得して表示を行うか否か
		/// </remarks>
		public bool TextSettingSpuitChecked
		{
			[return : MarshalAs(UnmanagedType.U1)] get {
				return textSettingSpuitChecked;
			}
			[param : MarshalAs(UnmanagedType.U1)]
			set
			{
				// Keeps the stored flag and the dropper button's checked appearance in step.
				// Clicking the button only raises TextSettingSpuitClicked, so the state changes
				// only through this setter.
				textSettingSpuitChecked = value;
				flatButtonDropper.Checked = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// 内容が変更されたイベント 
		/// </summary>
		public event EventHandler		PanelChanged {
			// Synchronized add and remove lock on the instance, so concurrent subscribe and
			// unsubscribe calls do not lose handlers.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { this.panelChangedHandler = (EventHandler)Delegate.Combine(this.panelChangedHandler, value); GC.KeepAlive(this); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { this.panelChangedHandler = (EventHandler)Delegate.Remove(this.panelChangedHandler, value); GC.KeepAlive(this); }
		} 
		
		private EventHandler panelChangedHandler;
		
		/// <summary>
		/// {@Link PanelChanged}の発生源 
		/// </summary>
		/// <param name="value0">第1引数</param>
		protected void raise_PanelChanged(object value0, System.EventArgs value1)
		{
			// Copying to a local before the null check means a removal between the check and the
			// call cannot leave a null delegate to invoke.
			EventHandler	handler = this.panelChangedHandler;
			if (handler != null) {
				handler(value0, value1);
			}
		} 
		
		/// <summary>
		/// 文字形状スポイトがクリックされたイベント 
		/// </summary>
		public event EventHandler		TextSettingSpuitClicked {
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { textSettingSpuitClickedHandler = (EventHandler)Delegate.Combine(textSettingSpuitClickedHandler, value); GC.KeepAlive(this); }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove { textSettingSpuitClickedHandler = (EventHandler)Delegate.Remove(textSettingSpuitClickedHandler, value); GC.KeepAlive(this); }
		} 
		
		private EventHandler textSettingSpuitClickedHandler;
		
		/// <summary>
		/// {@Link TextSettingSpuitClicked}の発生源 
		/// </summary>
		/// <param name="value0">第1引数</param>
		protected void raise_TextSettingSpuitClicked(object value0, System.EventArgs value1)
		{
			EventHandler	handler = this.textSettingSpuitClickedHandler;
			if (handler != null) {
				handler(value0, value1);
			}
		} 
		private ValleLia.Tools.SettingsProvider	databaseSettings;

		private Command		command;
		private double modelStandardScale;
		private bool textSettingSpuitChecked;
		/// <summary>
		/// パラメータを取得する。 
		/// </summary>
		protected void AcquireParameters([MarshalAs(UnmanagedType.U1)] bool reflectDocSetting)
		{
			// Key prefix shared with UpdateParameters. The format, Background and StandardScale
			// live in document settings; IsTextFit and AttachSize live in application settings.
			string	SECTION = "Cmd.TextCreatePanelFormat.MachineNumber.";
			TextFormatSetting	setting = new TextFormatSetting();
			// When the document has no saved format, an index is read from application settings
			// (default 0) and the entry under that index is loaded; for example, index 2 gives
			// "Default.TextFormatSettings.2.". The second Load result is not checked, so on
			// failure the freshly constructed setting is used.
			if (setting.Load(SECTION, DatabaseSettings) == false) {
				string	DEFAULT_INDEXID = "Default.TextFormatSettings.Index.MachineNumber";
				int	index = ValleLia.Application.Settings.GetInt32(
					DEFAULT_INDEXID, 0);
				string	DEFAULT_SECTION = "Default.TextFormatSettings.";
				setting.Load(DEFAULT_SECTION + index + ".",
					ValleLia.Application.Settings);
			}
			ListInit(setting);

			// A reflect call (true) leaves the application-level fit and arrow size values as they
			// are in the panel and reloads only the remaining values.
			if (reflectDocSetting == false) {
				const string	IS_TEXTFIT = "IsTextFit";
				IsTextFit = ValleLia.Application.Settings.GetBoolean(
					SECTION + IS_TEXTFIT, true);
			}

			const string	background = "Background";
			Background = DatabaseSettings.GetBoolean(SECTION + background, false);
			if (reflectDocSetting == false) {
				const string	ATTACH_SIZE = "AttachSize";
				AttachSize = ValleLia.Application.Settings.GetDouble(
					SECTION + ATTACH_SIZE, 4);
			}

			const string	STANDARD_SCALE = "StandardScale";
			// -1 marks that no value is stored. The loaded value is kept in modelStandardScale
			// before model mode zeroes StandardScale.
			StandardScale = DatabaseSettings.GetDouble(SECTION + STANDARD_SCALE, -1);
			modelStandardScale = StandardScale;
			if (command.DrawingMode == DrawingMode.Model)
				StandardScale = 0;
		}

		public virtual void AcquireParameters()
		{
			AcquireParameters(false);
		}

		/// <summary>
		/// パラメータを更新する。 
		/// </summary>
		public virtual void UpdateParameters()
		{
			string	SECTION = "Cmd.TextCreatePanelFormat.MachineNumber.";
			TextFormatSetting	setting = Format;
			// Format returned a clone, so clearing the name affects only what is saved, not the
			// panel; custom formats are stored without a preset name.
			if (setting.Custom == true)
				setting.FormatName = "";
			setting.Save(SECTION, DatabaseSettings);

			const string	IS_TEXTFIT = "IsTextFit";
			ValleLia.Application.Settings.set_Boolean(
				SECTION + IS_TEXTFIT, IsTextFit);

			const string	background = "Background";
			DatabaseSettings.set_Boolean(SECTION + background, Background);
			
			const string	ATTACH_SIZE = "AttachSize";
			ValleLia.Application.Settings.set_Double(
				SECTION + ATTACH_SIZE, AttachSize);

			const string	STANDARD_SCALE = "StandardScale";
			// In layout mode the current scale is saved. Otherwise the value loaded earlier is
			// written back, so the 0 forced in model mode never overwrites the stored scale.
			if (command.DrawingMode == DrawingMode.Layout) {
				DatabaseSettings.set_Double(SECTION + STANDARD_SCALE, StandardScale);
			} else
				DatabaseSettings.set_Double(SECTION + STANDARD_SCALE, modelStandardScale);
			GC.KeepAlive(this);
		}

		public virtual void ReflectParameters(StringCollection checkedIDs)
		{
			// Reloads only when the default text size option is among the changed IDs, passing
			// true so the application-level values stay untouched.
			if (checkedIDs.Contains("Commands.General.OptionDefaultTextSizePanel") == true)
				AcquireParameters(true);
		}
		// 
		// 引数等をリストに反映する。 
		protected void ListInit(TextFormatSetting settingSel)
		{
			// The controls are refreshed from format whether or not a setting was supplied; the
			// arrow size and fit check box are not touched here.
			if (settingSel != null)
				format.Copy(settingSel);

			comboBoxFamilyName.FamilyName = format.FamilyName;
			this.comboBoxTextSize.ValueDouble = format.TextSize;
			this.comboBoxRatio.ValueDouble =
				format.Magnification * 100;
			GC.KeepAlive(this);
		}

		public void OnOptionSettingsChanged()
		{
			// Copies a clone of the current format back into itself, which in effect just
			// refreshes the controls. The arrow size is then set to the text height; for example,
			// a text size of 3.5 sets the arrow size to 3.5.
			ListInit(Format);
			TextFormatSetting	setting = Format;
			AttachSize = setting.TextSize;
		}

		private void checkBox_CheckedChanged(object sender, System.EventArgs e)
		{
			raise_PanelChanged(this, e);
		}

		private void comboBoxSize_TextChanged(object sender, System.EventArgs e)
		{
			// Both the text size and the arrow size combo boxes route here, but only the text size
			// box is read, so an arrow size edit stores the same height again and raises
			// PanelChanged.
			if (format.TextSize != this.comboBoxTextSize.ValueDouble) {
				format.Custom = true;
				format.FormatName = "";
			}
			format.TextSize = comboBoxTextSize.ValueDouble;

			raise_PanelChanged(this, e);
		}

		private void comboBoxFamilyName_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (format.FamilyName != this.comboBoxFamilyName.FamilyName) {
				format.Custom = true;
				format.FormatName = "";
			}
			format.FamilyName = this.comboBoxFamilyName.FamilyName;

			raise_PanelChanged(this, e);
		}

		private void comboBoxRatio_TextChanged(object sender, System.EventArgs e)
		{
			// The box value is converted to a fraction before the comparison, so 150 in the box
			// matches a stored 1.5. This is an exact double comparison.
			if (format.Magnification !=
				0.01 * this.comboBoxRatio.ValueDouble) {
				format.Custom = true;
				format.FormatName = "";
			}
			format.Magnification = 0.01 * this.comboBoxRatio.ValueDouble;

			raise_PanelChanged(this, e);
		}
		#region ボタンコントロール
		
		/// <summary>
		/// 書式の詳細: the text format dialog opened under the button on the panel's format; OK
		/// takes its format.
		/// </summary>
		private void splitButtonEtc_ButtonClick(object sender, System.EventArgs e)
		{
			// The dialog starts from a clone of the current format and is placed as a drop-down
			// under etcButton in screen coordinates. Only OK copies its format in and raises
			// PanelChanged; cancelling changes nothing.
			TextMeasureStyleDialog dialog = new TextMeasureStyleDialog(TextMeasureStyleDialog.DialogType.TextFormat);
			dialog.Bounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(this.etcButton.Bounds), dialog.Size);
			dialog.TabPageIndex = 0;
			dialog.Format = this.Format;
			if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.OK) {
				this.Format = dialog.Format;
				raise_PanelChanged(this, e);
			}
		}

		private void splitButtonEtc_DropDownButtonClick(object sender, System.EventArgs e)
		{
			// The menu is rebuilt on each open and lists only settings with Scaling set. Each
			// item's Tag holds the application's setting instance, which the click handler copies
			// from rather than modifies.
			contextMenuStripSizeSet.Items.Clear();
			int count = ValleLia.Application.TextFormatSettings.Count;
			for (int i = 0; i < count; i++) {
				TextFormatSetting	setting = ValleLia.Application.TextFormatSettings[i];
				if (setting.Scaling == false)
					continue;
				string	text = setting.FormatName;
				contextMenuStripSizeSet.Items.Add(text, null, this.OnClickMenuStripSizeSet);
				int	index = contextMenuStripSizeSet.Items.Count - 1;
				contextMenuStripSizeSet.Items[index].Tag = setting;
			}
			FlatButton	button = this.dropDownButton;
			// Opens the menu at the button's bottom-left corner.
			this.contextMenuStripSizeSet.Show(button, 0, this.dropDownButton.Height);
			GC.KeepAlive(this);
		}
		private void OnClickMenuStripSizeSet(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ToolStripItem	item = sender as System.Windows.Forms.ToolStripItem;
			if (item != null) {
				// A Tag that is not a TextFormatSetting gives null, so ListInit keeps the current
				// format; PanelChanged is still raised.
				Format = item.Tag as TextFormatSetting;
			}

			raise_PanelChanged(this, e);
		}

		#endregion

		private void flatButtonDropper_ButtonClick(object sender, System.EventArgs e)
		{
			raise_TextSettingSpuitClicked(sender, e);
		}
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// The designer container, which owns the context menu, is disposed first, and the
			// finally block ensures the base class is disposed even if that throws.
			if (disposing) {
				try {
					this.DisposeComponents();
				} finally { base.Dispose(true); }
			} else {
				base.Dispose(false);
			}
		} 
		void DisposeComponents()
		{
			System.ComponentModel.IContainer	container = this.components;
			if (container != null)
				container.Dispose();
			GC.KeepAlive(this);
		} 
	}
}
