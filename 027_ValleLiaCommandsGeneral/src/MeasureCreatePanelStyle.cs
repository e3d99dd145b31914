/*
 * A WinForms panel that edits the measure (dimension) style used while a measure is being created:
 * the arrow mark, the sum and link options, drag-line auto adjustment, and a parallel offset. The
 * panel keeps one MeasureStyleSetting of its own, and it pushes that style to the companion
 * MeasureCreatePanelTextFormat whenever the style changes. It also takes the style back when that
 * panel raises StyleDialogChanged. AcquireParameters loads the style from document settings and
 * the other options from application parameters, and UpdateParameters writes them back. Most user
 * edits raise ValueChanged so the owning command can react.
 */
using System;
using System.Collections.Generic;

namespace ValleLia.Commands.General
{
	public class MeasureCreatePanelStyle : System.Windows.Forms.UserControl, ICommandChildPanel, IReflectableChildPanel
	{
		private ValleLia.Forms.Controls.EdgeMarkComboBox comboBoxEdgeMark;

		/// <summary>
		/// Distance taken from application parameters (default 8), edited only through the whole
		/// dropdown form, and saved by UpdateParameters.
		/// </summary>
		public double ParallelOffset;

		/// <summary>
		/// The panel's own style instance. The Style getter hands out copies of it, and ListInit
		/// copies incoming styles into it.
		/// </summary>
		private ValleLia.Tools.MeasureStyleSetting measureStyle;

		/// <summary>
		/// Set by ListInit just before it assigns the combo's mark name. The next
		/// SelectedIndexChanged then only clears it, instead of treating that change as a user edit
		/// that marks the style custom.
		/// </summary>
		private bool edgeMarkInvalidateMode;

		/// <summary>
		/// Taken from panelTextFormat. The measure style is loaded from and saved to this store,
		/// not to Application.Parameters.
		/// </summary>
		private ValleLia.Tools.SettingsProvider databaseSettings;

		private Command command;

		private System.Windows.Forms.CheckBox checkBoxLink;

		private ValleLia.Forms.Controls.FlatButton wholeDropdownButton;

		private System.Windows.Forms.CheckBox checkBoxAutoAdjustDragLine;

		private ValleLia.Forms.Controls.HelpIcon helpIconAutoAdjustDragLine;

		private System.Windows.Forms.Label labelSizeName;

		private System.Windows.Forms.CheckBox checkBoxSum;

		private System.Windows.Forms.ContextMenuStrip contextMenuStripStyleSet;

		private ValleLia.Forms.Controls.FlatButton etcButton;

		private ValleLia.Forms.Controls.FlatButton dropDownButton;
		private System.ComponentModel.IContainer components;
		private TextMeasureStyleDialog dlgStyle;
		private MeasureCreatePanelTextFormat panelTextFormat;

		/// <summary>
		/// userControl may be null or of another type; the sum-enable handlers are hooked only when
		/// it is a MeasureCreatePanelTypeLine. If construction throws, the control is disposed in
		/// the finally block.
		/// </summary>
		/// <summary>
		/// For commands with no type panel to follow.
		/// </summary>
		public MeasureCreatePanelStyle(MeasureCreatePanelTextFormat panelTextFormat, Command command) : this(null, panelTextFormat, command)
		{
		}

		public MeasureCreatePanelStyle(System.Windows.Forms.UserControl userControl, MeasureCreatePanelTextFormat panelTextFormat, Command command) : base()
		{
			bool success = false;
			try
			{
				{
					InitializeComponent();
					ValleLia.Application.DpiHelper.SetupDefaultFont(((System.Windows.Forms.ContainerControl)this));
					// Starts the combo with no mark name, so the first ListInit finds it empty and
					// suppresses the custom marking for its own assignment.
					this.comboBoxEdgeMark.SelectedEdgeMarkName = "";
					base.Text = "矢印";
					// The sum checkbox and its dropdown stay hidden until a caller uses
					// SetSumVisible(true).
					this.SetSumVisible(false);
					this.measureStyle = (new ValleLia.Tools.MeasureStyleSetting());
					this.panelTextFormat = panelTextFormat;
					// panelTextFormat must not be null. A null reference would throw here, and the
					// finally block would then dispose the half-built control.
					this.panelTextFormat.StyleDialogChanged += new System.EventHandler(this.OnStyleDialogChanged);
					this.databaseSettings = panelTextFormat.DatabaseSettings;
					this.command = command;
					if (userControl != null)
					{
						ValleLia.Commands.General.MeasureCreatePanelTypeLine type = (userControl as ValleLia.Commands.General.MeasureCreatePanelTypeLine);
						if (type != null)
						{
							type.RadioButton3DCheckedChanged += new System.EventHandler(this.OnRadioButton3DCheckedChanged);
							type.RadioButtonContinuousCheckedChanged += new System.EventHandler(this.OnRadioButtonContinuousCheckedChanged);
						}
					}
					ValleLia.Application.ToolTip.Set(this.dropDownButton, "MeasureCreatePanelStyle.dropDownButton", 2);
					ValleLia.Application.ToolTip.Set(this.etcButton, "MeasureCreatePanelStyle.etcButton", 2);
					// GC.KeepAlive calls here and below only keep this instance reachable up to
					// that point; they do not change any result.
					System.GC.KeepAlive(this);
					success = true;
				}
			}
			finally
			{
				if (!success)
				{
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// The getter returns a fresh copy, so callers that change it do not touch the panel. The
		/// setter goes through ListInit, which copies a non-null value in, resyncs the combo and
		/// pushes the style to panelTextFormat. A null value only performs the resync.
		/// </summary>
		public ValleLia.Tools.MeasureStyleSetting Style
		{
			get
			{
				ValleLia.Tools.MeasureStyleSetting result = (new ValleLia.Tools.MeasureStyleSetting());
				result.Copy(this.measureStyle);
				System.GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.ListInit(value);
			}
		}

		public int ArrowSelectIndex
		{
			get
			{
				int result = this.comboBoxEdgeMark.SelectedIndex;
				System.GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.comboBoxEdgeMark.SelectedIndex = value;
				System.GC.KeepAlive(this);
			}
		}

		public bool IsSum
		{
			get
			{
				bool result = this.checkBoxSum.Checked;
				System.GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.checkBoxSum.Checked = value;
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Unlike SetSumEnabled, this setter neither refreshes wholeDropdownButton nor raises
		/// ValueChanged.
		/// </summary>
		public bool EnabledSum
		{
			get
			{
				bool result = this.checkBoxSum.Enabled;
				System.GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.checkBoxSum.Enabled = value;
				System.GC.KeepAlive(this);
			}
		}

		public ValleLia.Tools.SettingsProvider DatabaseSettings
		{
			get
			{
				return this.databaseSettings;
			}
		}

		public bool LinkEntity
		{
			get
			{
				bool result = this.checkBoxLink.Checked;
				System.GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.checkBoxLink.Checked = value;
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// While the checkbox is hidden, the getter reports true whatever the box's checked state.
		/// The setter always writes the box.
		/// </summary>
		public bool AutoAdjustDragLine
		{
			get
			{
				if (this.checkBoxAutoAdjustDragLine.Visible)
				{
					bool result = this.checkBoxAutoAdjustDragLine.Checked;
					System.GC.KeepAlive(this);
					return result;
				}
				System.GC.KeepAlive(this);
				return true;
			}
			set
			{
				this.checkBoxAutoAdjustDragLine.Checked = value;
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The container owns contextMenuStripStyleSet, which is created with it. The child
		/// controls are disposed by the base class.
		/// </summary>
		private void DisposeComponents()
		{
			System.ComponentModel.IContainer container = this.components;
			if (container != null)
			{
				container.Dispose();
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Creates the child controls, applies their resource text and layout, and wires the
		/// handlers. checkBoxAutoAdjustDragLine starts checked, which matches the true default used
		/// in AcquireParameters.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = (new System.ComponentModel.Container());
			System.ComponentModel.ComponentResourceManager resources = (new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.General.MeasureCreatePanelStyle)));
			this.labelSizeName = (new System.Windows.Forms.Label());
			this.checkBoxSum = (new System.Windows.Forms.CheckBox());
			this.comboBoxEdgeMark = (new ValleLia.Forms.Controls.EdgeMarkComboBox());
			this.contextMenuStripStyleSet = (new System.Windows.Forms.ContextMenuStrip(this.components));
			this.etcButton = (new ValleLia.Forms.Controls.FlatButton());
			this.dropDownButton = (new ValleLia.Forms.Controls.FlatButton());
			this.checkBoxLink = (new System.Windows.Forms.CheckBox());
			this.wholeDropdownButton = (new ValleLia.Forms.Controls.FlatButton());
			this.checkBoxAutoAdjustDragLine = (new System.Windows.Forms.CheckBox());
			this.helpIconAutoAdjustDragLine = (new ValleLia.Forms.Controls.HelpIcon());
			this.SuspendLayout();
			resources.ApplyResources(this.labelSizeName, "labelSizeName");
			this.labelSizeName.Name = "labelSizeName";
			resources.ApplyResources(this.checkBoxSum, "checkBoxSum");
			this.checkBoxSum.Name = "checkBoxSum";
			this.checkBoxSum.UseVisualStyleBackColor = true;
			this.checkBoxSum.CheckedChanged += new System.EventHandler(this.checkBoxSum_CheckedChanged);
			resources.ApplyResources(this.comboBoxEdgeMark, "comboBoxEdgeMark");
			this.comboBoxEdgeMark.BoxOnly = true;
			this.comboBoxEdgeMark.Name = "comboBoxEdgeMark";
			this.comboBoxEdgeMark.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdgeMark_SelectedIndexChanged);
			resources.ApplyResources(this.contextMenuStripStyleSet, "contextMenuStripStyleSet");
			this.contextMenuStripStyleSet.Name = "contextMenuStripStyleSet";
			resources.ApplyResources(this.etcButton, "etcButton");
			this.etcButton.ButtonImageKey = "MeasureStyleDetail";
			this.etcButton.FlatStyle = false;
			this.etcButton.Name = "etcButton";
			this.etcButton.ShowImage = true;
			this.etcButton.ShowText = false;
			this.etcButton.ButtonClick += new System.EventHandler(this.splitButtonEtc_ButtonClick);
			resources.ApplyResources(this.dropDownButton, "dropDownButton");
			this.dropDownButton.DropDownButton = true;
			this.dropDownButton.FlatStyle = false;
			this.dropDownButton.Name = "dropDownButton";
			this.dropDownButton.ShowText = false;
			this.dropDownButton.ButtonClick += new System.EventHandler(this.splitButtonEtc_DropDownButtonClick);
			resources.ApplyResources(this.checkBoxLink, "checkBoxLink");
			this.checkBoxLink.Name = "checkBoxLink";
			this.checkBoxLink.UseVisualStyleBackColor = true;
			this.checkBoxLink.CheckedChanged += new System.EventHandler(this.CheckBoxLink_CheckedChanged);
			resources.ApplyResources(this.wholeDropdownButton, "wholeDropdownButton");
			this.wholeDropdownButton.DropDownButton = true;
			this.wholeDropdownButton.FlatStyle = false;
			this.wholeDropdownButton.Name = "wholeDropdownButton";
			this.wholeDropdownButton.ShowText = false;
			this.wholeDropdownButton.ButtonClick += new System.EventHandler(this.WholeDropdownButton_ButtonClick);
			resources.ApplyResources(this.checkBoxAutoAdjustDragLine, "checkBoxAutoAdjustDragLine");
			this.checkBoxAutoAdjustDragLine.Checked = true;
			this.checkBoxAutoAdjustDragLine.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxAutoAdjustDragLine.Name = "checkBoxAutoAdjustDragLine";
			this.checkBoxAutoAdjustDragLine.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.helpIconAutoAdjustDragLine, "helpIconAutoAdjustDragLine");
			this.helpIconAutoAdjustDragLine.Name = "helpIconAutoAdjustDragLine";
			this.helpIconAutoAdjustDragLine.PageName = "MeasureCreateAutoAdjustDragLine";
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.helpIconAutoAdjustDragLine);
			this.Controls.Add(this.checkBoxAutoAdjustDragLine);
			this.Controls.Add(this.wholeDropdownButton);
			this.Controls.Add(this.dropDownButton);
			this.Controls.Add(this.etcButton);
			this.Controls.Add(this.checkBoxLink);
			this.Controls.Add(this.comboBoxEdgeMark);
			this.Controls.Add(this.labelSizeName);
			this.Controls.Add(this.checkBoxSum);
			this.Name = "MeasureCreatePanelStyle";
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// First tries the style stored in the document settings under the prefix. If that load
		/// fails, it reads the default index from the application settings; for example, index 2
		/// loads "Default.MeasureStyleSettings.2.". When reflectDocSetting is true, IsSum,
		/// ParallelOffset and LinkEntity are left as they are. AutoAdjustDragLine is reloaded in
		/// both cases.
		/// </summary>
		private void AcquireParameters(bool reflectDocSetting)
		{
			string prefix = "Cmd.MeasureCreatePanelStyle.Measure.";
			ValleLia.Tools.MeasureStyleSetting settingSel = new ValleLia.Tools.MeasureStyleSetting();
			if (!settingSel.Load(prefix, this.DatabaseSettings))
			{
				string prefix2 = "Default.MeasureStyleSettings.";
				int index = ValleLia.Application.Settings.GetInt32("Default.MeasureStyleSettings.Index.Measure", 0);
				// The result of this second load is not checked. If it also fails, settingSel
				// keeps the values it was constructed with.
				settingSel.Load(prefix2 + index + ".", ValleLia.Application.Settings);
			}
			this.ListInit(settingSel);
			if (!reflectDocSetting)
			{
				this.IsSum = ValleLia.Application.Parameters.GetBoolean(prefix + "IsSum", false);
				this.ParallelOffset = ValleLia.Application.Parameters.GetDouble(prefix + "ParallelOffset", 8);
				this.LinkEntity = ValleLia.Application.Parameters.GetBoolean(prefix + "LinkEntity", true);
				// Called directly because the IsSum setter raises CheckedChanged only when the
				// value actually changes. This refreshes wholeDropdownButton and raises
				// ValueChanged in every case.
				this.checkBoxSum_CheckedChanged(null, null);
			}
			this.AutoAdjustDragLine = ValleLia.Application.Parameters.GetBoolean(prefix + "AutoAdjustDragLine", true);
			System.GC.KeepAlive(this);
		}

		public virtual void AcquireParameters()
		{
			this.AcquireParameters(false);
		}

		/// <summary>
		/// Mirror of AcquireParameters. The style goes to DatabaseSettings and the scalar options
		/// go to Application.Parameters under the same prefix.
		/// </summary>
		public virtual void UpdateParameters()
		{
			string prefix = "Cmd.MeasureCreatePanelStyle.Measure.";
			ValleLia.Tools.MeasureStyleSetting settingSel = this.Style;
			if (settingSel.Custom)
			{
				// A custom style is stored without a style name. The copy from Style is changed,
				// not measureStyle.
				settingSel.StyleName = "";
			}
			settingSel.Save(prefix, this.DatabaseSettings);
			ValleLia.Application.Parameters.set_Boolean(prefix + "IsSum", this.IsSum);
			ValleLia.Application.Parameters.set_Double(prefix + "ParallelOffset", this.ParallelOffset);
			ValleLia.Application.Parameters.set_Boolean(prefix + "LinkEntity", this.LinkEntity);
			// While the checkbox is hidden, its stored value is left untouched rather than
			// overwritten with the forced true from the getter.
			if (this.checkBoxAutoAdjustDragLine.Visible)
			{
				ValleLia.Application.Parameters.set_Boolean(prefix + "AutoAdjustDragLine", this.AutoAdjustDragLine);
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Reacts only when the default text size option is in the changed list. It then reloads
		/// the style alone, keeping the sum, offset and link choices.
		/// </summary>
		public virtual void ReflectParameters(ValleLia.Tools.StringCollection checkedIDs)
		{
			if (checkedIDs.Contains("Commands.General.OptionDefaultTextSizePanel"))
			{
				this.AcquireParameters(true);
			}
		}
		/// <summary>
		/// Assigns the combo's mark name even when settingSel is null, so the combo and
		/// panelTextFormat are resynced with the current style.
		/// </summary>
		private void ListInit(ValleLia.Tools.MeasureStyleSetting settingSel)
		{
			if (settingSel != null)
			{
				// Example: with the current ArrowType1 = A and an incoming ArrowType1 = B, the
				// flag is set. The combo change caused below then leaves Custom and StyleName
				// alone, and the handler clears the flag.
				if (string.IsNullOrEmpty(this.comboBoxEdgeMark.SelectedEdgeMarkName) || settingSel.ArrowType1 != this.measureStyle.ArrowType1)
				{
					this.edgeMarkInvalidateMode = true;
				}
				this.measureStyle.Copy(settingSel);
			}
			this.comboBoxEdgeMark.SelectedEdgeMarkName = this.measureStyle.ArrowType1;
			if (this.panelTextFormat != null)
			{
				// Passes the panel's own measureStyle instance, not a copy from Style.
				this.panelTextFormat.MeasureStyle = this.measureStyle;
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Besides enabling, this also reevaluates wholeDropdownButton and raises ValueChanged
		/// through the checkbox handler.
		/// </summary>
		private void SetSumEnabled(bool enabled)
		{
			this.checkBoxSum.Enabled = enabled;
			this.checkBoxSum_CheckedChanged(null, null);
		}

		public void SetSumVisible(bool visible)
		{
			this.checkBoxSum.Visible = visible;
			this.wholeDropdownButton.Visible = visible;
			System.GC.KeepAlive(this);
		}

		public void SetLinkEntityVisible(bool visible)
		{
			this.checkBoxLink.Visible = visible;
			System.GC.KeepAlive(this);
		}

		public void SetAutoAdjustDragLineVisible(bool visible)
		{
			this.checkBoxAutoAdjustDragLine.Visible = visible;
			this.helpIconAutoAdjustDragLine.Visible = visible;
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Reapplies a copy of the current style. ArrowType1 is unchanged, so the flag is set only
		/// if the combo's name is empty.
		/// </summary>
		public void OnOptionSettingsChanged()
		{
			this.ListInit(this.Style);
		}

		private void OnStyleDialogChanged(object sender, System.EventArgs e)
		{
			this.Style = this.panelTextFormat.MeasureStyle;
			System.GC.KeepAlive(this);
		}

		private void checkBoxSum_CheckedChanged(object sender, System.EventArgs e)
		{
			// The parallel-offset dropdown is usable only while sum is both checked and enabled.
			// This handler is also called directly with null arguments.
			this.wholeDropdownButton.Enabled = this.checkBoxSum.Checked && this.checkBoxSum.Enabled;
			this.raise_ValueChanged(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// The tab list is always Text, Measure, an optional MeasureWH, then Layout. TabPageIndex =
		/// 1 therefore always opens the Measure page. The dialog gets copies of the
		/// application-wide text format and measure style lists, and nothing is written back to
		/// those lists here.
		/// </summary>
		private void splitButtonEtc_ButtonClick(object sender, System.EventArgs e)
		{
			List<ValleLia.Forms.Controls.TextFormatSettingDetailDialog.TabPageType> tabPageTypeList = new List<ValleLia.Forms.Controls.TextFormatSettingDetailDialog.TabPageType>();
			tabPageTypeList.Add(ValleLia.Forms.Controls.TextFormatSettingDetailDialog.TabPageType.Text);
			tabPageTypeList.Add(ValleLia.Forms.Controls.TextFormatSettingDetailDialog.TabPageType.Measure);
			if (this.panelTextFormat.VisibleWHCheck)
			{
				tabPageTypeList.Add(ValleLia.Forms.Controls.TextFormatSettingDetailDialog.TabPageType.MeasureWH);
			}
			tabPageTypeList.Add(ValleLia.Forms.Controls.TextFormatSettingDetailDialog.TabPageType.Layout);
			ValleLia.Forms.Controls.TextFormatSettingDetailDialog dlg = new ValleLia.Forms.Controls.TextFormatSettingDetailDialog(tabPageTypeList.ToArray());
			dlg.InitilizeTabPageText(false, true, this.panelTextFormat.VisibleHMargin, false);
			dlg.InitilizeTabPageMeasure(this.panelTextFormat.VisibleBasePosition, this.panelTextFormat.VisiblenNoZeroInDecimalPart, this.panelTextFormat.VisibleCommaSeparated);
			if (tabPageTypeList.Contains(ValleLia.Forms.Controls.TextFormatSettingDetailDialog.TabPageType.MeasureWH))
			{
				dlg.InitilizeTabPageMeasureWH(this.panelTextFormat.WordwrapInWH, this.panelTextFormat.LineVacancyInWH, this.panelTextFormat.BasePositionWH);
			}
			dlg.InitilizeTabPageEtc(true, true, true);
			System.Drawing.Size dialogSize = dlg.Size;
			System.Drawing.Rectangle anchor = this.etcButton.Bounds;
			// Places the dialog as a dropdown anchored to etcButton's screen bounds.
			System.Drawing.Rectangle rec = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(anchor), dialogSize);
			dlg.Bounds = rec;
			dlg.TextFormats = new ValleLia.Tools.TextFormatSettings();
			if (ValleLia.Application.TextFormatSettings != null)
			{
				dlg.TextFormats.Copy(ValleLia.Application.TextFormatSettings);
			}
			dlg.TextFormat = this.panelTextFormat.Format;
			dlg.StandardScale = this.panelTextFormat.StandardScale;
			dlg.Billboard = this.panelTextFormat.Billboard;
			dlg.Background = this.panelTextFormat.Background;
			if (this.command.SelectDrawingMode == ValleLia.Drawing.DrawingMode.Paper)
			{
				dlg.SetPaperMode();
			}
			dlg.MeasureStyles = new ValleLia.Tools.MeasureStyleSettings();
			if (ValleLia.Application.MeasureStyleSettings != null)
			{
				dlg.MeasureStyles.Copy(ValleLia.Application.MeasureStyleSettings);
			}
			dlg.MeasureStyle = this.Style;
			dlg.TabPageIndex = 1;
			// On OK, the dialog's values go to panelTextFormat, and the style is also set on this
			// panel through ListInit. ListInit then hands panelTextFormat the panel's own instance
			// again.
			if (ValleLia.Application.ModalDialog.Show(dlg) == System.Windows.Forms.DialogResult.OK)
			{
				this.panelTextFormat.Billboard = dlg.Billboard;
				this.panelTextFormat.Background = dlg.Background;
				this.panelTextFormat.Format = dlg.TextFormat;
				this.panelTextFormat.StandardScale = dlg.StandardScale;
				this.panelTextFormat.MeasureStyle = dlg.MeasureStyle;
				this.Style = dlg.MeasureStyle;
				this.panelTextFormat.WordwrapInWH = dlg.MeasureWHWordwrap;
				this.panelTextFormat.LineVacancyInWH = dlg.MeasureWHLineVacancy;
				this.panelTextFormat.BasePositionWH = dlg.MeasureWHBasePosition;
				this.raise_ValueChanged(this, System.EventArgs.Empty);
			}
		}

		/// <summary>
		/// Rebuilds the menu on every click from the application's measure style list. Each item's
		/// Tag holds its MeasureStyleSetting, and OnClickMenuStripStyleSet reads it back. The menu
		/// opens just below the button.
		/// </summary>
		private void splitButtonEtc_DropDownButtonClick(object sender, System.EventArgs e)
		{
			this.contextMenuStripStyleSet.Items.Clear();
			int last = ValleLia.Application.MeasureStyleSettings.Count;
			for (int i = 0; i < last; i++)
			{
				ValleLia.Tools.MeasureStyleSetting styleSet = ValleLia.Application.MeasureStyleSettings[i];
				string name = styleSet.StyleName;
				this.contextMenuStripStyleSet.Items.Add(name, null, new System.EventHandler(this.OnClickMenuStripStyleSet));
				int index = this.contextMenuStripStyleSet.Items.Count - 1;
				this.contextMenuStripStyleSet.Items[index].Tag = (styleSet);
			}
			ValleLia.Forms.Controls.FlatButton dropDown = this.dropDownButton;
			this.contextMenuStripStyleSet.Show(dropDown, 0, this.dropDownButton.Height);
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Both arrow ends always take the single combo selection. Example: with ArrowType1 =
		/// ArrowType2 = X, picking Y sets Custom, clears StyleName and writes Y to both ends.
		/// Picking X again while both ends are X changes nothing else. In both cases the flag ends
		/// cleared and ValueChanged is raised.
		/// </summary>
		private void comboBoxEdgeMark_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!this.edgeMarkInvalidateMode)
			{
				if (this.measureStyle.ArrowType1 != this.comboBoxEdgeMark.SelectedEdgeMarkName || this.measureStyle.ArrowType2 != this.comboBoxEdgeMark.SelectedEdgeMarkName)
				{
					this.measureStyle.Custom = (true);
					this.measureStyle.StyleName = "";
				}
				this.measureStyle.ArrowType1 = this.comboBoxEdgeMark.SelectedEdgeMarkName;
				this.measureStyle.ArrowType2 = this.comboBoxEdgeMark.SelectedEdgeMarkName;
				this.panelTextFormat.MeasureStyle = this.Style;
			}
			this.edgeMarkInvalidateMode = (false);
			this.raise_ValueChanged(this, System.EventArgs.Empty);
		}

		private void OnClickMenuStripStyleSet(object sender, System.EventArgs e)
		{
			System.Windows.Forms.ToolStripItem tsi = sender as System.Windows.Forms.ToolStripItem;
			if (tsi != null)
			{
				// The Style setter copies the tagged setting into measureStyle. If the Tag is not
				// a MeasureStyleSetting, it is null, and the current style is kept.
				this.Style = tsi.Tag as ValleLia.Tools.MeasureStyleSetting;
				this.panelTextFormat.MeasureStyle = this.Style;
			}
			System.GC.KeepAlive(this);
		}

		/// <summary>
		/// Checking the 3D option disables sum, and unchecking it enables sum again. The sender
		/// must be a RadioButton, or the cast throws. Each handler looks only at its own sender, so
		/// the last event to fire decides.
		/// </summary>
		private void OnRadioButton3DCheckedChanged(object sender, System.EventArgs e)
		{
			this.SetSumEnabled(!((System.Windows.Forms.RadioButton)sender).Checked);
			System.GC.KeepAlive(this);
		}

		private void OnRadioButtonContinuousCheckedChanged(object sender, System.EventArgs e)
		{
			this.SetSumEnabled(!((System.Windows.Forms.RadioButton)sender).Checked);
			System.GC.KeepAlive(this);
		}

		private void CheckBoxLink_CheckedChanged(object sender, System.EventArgs e)
		{
			this.raise_ValueChanged(this, System.EventArgs.Empty);
		}

		private void TextBoxParallelOffset_ValueChanged(object sender, System.EventArgs e)
		{
			this.raise_ValueChanged(this, System.EventArgs.Empty);
		}

		/// <summary>
		/// Opens a modeless dropdown form under the button, seeded with the current offset. The
		/// edited value comes back only when the form closes.
		/// </summary>
		private void WholeDropdownButton_ButtonClick(object sender, System.EventArgs e)
		{
			MeasureCreatePanelStyleWholeDropDown dropdownControl = new MeasureCreatePanelStyleWholeDropDown();
			System.Drawing.Size dropdownSize = dropdownControl.Size;
			System.Drawing.Rectangle anchor = this.wholeDropdownButton.Bounds;
			System.Drawing.Rectangle rec = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(anchor), dropdownSize);
			dropdownControl.Bounds = rec;
			dropdownControl.ParallelOffset = this.ParallelOffset;
			dropdownControl.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.OnOptionDropDownClosed);
			dropdownControl.Show(this);
		}

		/// <summary>
		/// Copies the offset back on any close. No ValueChanged is raised for this change.
		/// </summary>
		private void OnOptionDropDownClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
		{
			if (sender is MeasureCreatePanelStyleWholeDropDown dropDown)
			{
				this.ParallelOffset = dropDown.ParallelOffset;
			}

			System.GC.KeepAlive(this);
		}
		private System.EventHandler valueChangedHandler;

		/// <summary>
		/// MethodImplOptions.Synchronized makes add and remove lock on this instance, so concurrent
		/// subscriptions do not lose handlers.
		/// </summary>
		public event System.EventHandler ValueChanged 
		{
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add
			{
				valueChangedHandler = (System.EventHandler)(System.Delegate.Combine(valueChangedHandler, value));
				System.GC.KeepAlive(this);
			}
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			remove
			{
				valueChangedHandler = (System.EventHandler)(System.Delegate.Remove(valueChangedHandler, value));
				System.GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Reads the handler into a local first, so a removal between the null check and the call
		/// cannot leave a null delegate to invoke.
		/// </summary>
		protected void raise_ValueChanged(object value0, System.EventArgs value1)
		{
			System.EventHandler evt = valueChangedHandler;
			if (evt != null)
				evt(value0, value1);
		}

		/// <summary>
		/// On disposing, the components container is released first. The base disposal runs in
		/// finally, so it happens even if that release throws.
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					this.DisposeComponents();
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
	}
}
