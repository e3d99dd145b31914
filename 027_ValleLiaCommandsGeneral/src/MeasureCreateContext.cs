/*
 * Mirrors a measure command's text-format and style settings in WinForms controls and writes user
 * edits back. InitContextPanel stores a MeasureCreatePanelTextFormat and a MeasureCreatePanelStyle
 * and copies their values into the controls. Each change handler then writes one control's value
 * back into one of those two objects and, in most cases, calls
 * Application.CommandOperation.RepeatTemp. Drop-down buttons fill context menus from
 * Application.TextFormatSettings and Application.MeasureStyleSettings, and the detail buttons open
 * a settings dialog whose OK result is copied back. Other public methods hide controls and shrink
 * the panel for commands that do not use them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.General
{
	public class MeasureCreateContext : UserControl
	{
		/// <summary>
		/// Parameter key whose stored boolean, once true, stops the question about resetting the
		/// standard scale from being shown again.
		/// </summary>
		private const string ParamNameOfConfirmIgnoreScaling = "CmdPanel.TextCreatePanelFormat.IgnoreScalingReal";

		private CheckBox checkBoxSum;
		private CheckBox checkBox1;

		private EdgeMarkComboBox comboBoxEdgeMark;
		private Label labelSizeName;
		private ComboBoxWithHeadline comboBoxRatio;
		private ComboBoxWithHeadline comboBoxTextSize;
		private Label label1;
		private FontComboBox comboBoxFamilyName;
		private FlatButton dropDownButton;
		private FlatButton etcButton;
		private FlatButton leadDropDownButton;
		private FlatButton leadButton;
		private ContextMenuStrip contextMenuStripSizeSet;
		private ContextMenuStrip contextMenuStripStyleSet;
		private CheckBox checkBoxBillboard;
		private FlatButton flatButtonDropper;
		private CheckBox checkBoxLink;
		private TextBoxWithHeadline textBoxParallelOffset;
		private CheckBox checkBoxWH;
		private CheckBox checkBoxAutoAdjustDragLine;
		private HelpIcon helpIconAutoAdjustDragLine;

		private IContainer components;

		private MeasureCreatePanelStyle panelStyle;
		private MeasureCreatePanelTextFormat panelFormat;

		private Command command;

		/// <summary>
		/// Picks no edge mark and hides the sum box by default. Fills the ratio and text-size
		/// combos from the named value lists "Percent" and "TextSizePaper". A missing list leaves
		/// its combo without items, though a value can still be typed.
		/// </summary>
		public MeasureCreateContext(Command command)
		{
			InitializeComponent();

			DpiHelper.SetupDefaultFont(this);

			this.command = command;

			this.comboBoxEdgeMark.SelectedEdgeMarkName = ValleLia.Drawing.EdgeMark.Type.None.ToString();

			this.SetSumVisible(false);

			ValueList list;

			ValueList list2;

			if ((list2 = Application.ValueLists["Percent"]) != null)
			{
				this.comboBoxRatio.Items.AddRange(list2.GetValueArray());
			}

			if ((list = Application.ValueLists["TextSizePaper"]) != null)
			{
				this.comboBoxTextSize.Items.AddRange(list.GetValueArray());
			}
		}

		/// <summary>
		/// Creates the child controls, applies their localized resources, and wires each control's
		/// change or click event to a handler in this class.
		/// </summary>
		private void InitializeComponent()
		{
			components = new Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MeasureCreateContext));
			this.checkBoxSum = new System.Windows.Forms.CheckBox();
			this.comboBoxEdgeMark = new ValleLia.Forms.Controls.EdgeMarkComboBox();
			this.labelSizeName = new System.Windows.Forms.Label();
			this.comboBoxRatio = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxTextSize = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxFamilyName = new ValleLia.Forms.Controls.FontComboBox();
			this.dropDownButton = new ValleLia.Forms.Controls.FlatButton();
			this.etcButton = new ValleLia.Forms.Controls.FlatButton();
			this.leadDropDownButton = new ValleLia.Forms.Controls.FlatButton();
			this.leadButton = new ValleLia.Forms.Controls.FlatButton();
			this.contextMenuStripSizeSet = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.contextMenuStripStyleSet = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.checkBoxBillboard = new System.Windows.Forms.CheckBox();
			this.flatButtonDropper = new ValleLia.Forms.Controls.FlatButton();
			this.checkBoxLink = new System.Windows.Forms.CheckBox();
			this.textBoxParallelOffset = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.checkBoxWH = new System.Windows.Forms.CheckBox();
			this.checkBoxAutoAdjustDragLine = new System.Windows.Forms.CheckBox();
			this.helpIconAutoAdjustDragLine = new ValleLia.Forms.Controls.HelpIcon();
			this.SuspendLayout();
			// 
			// checkBoxSum
			// 
			resources.ApplyResources(this.checkBoxSum, "checkBoxSum");
			this.checkBoxSum.Name = "checkBoxSum";
			this.checkBoxSum.UseVisualStyleBackColor = true;
			this.checkBoxSum.CheckedChanged += new System.EventHandler(this.checkBoxSum_CheckedChanged);
			// 
			// comboBoxEdgeMark
			// 
			this.comboBoxEdgeMark.BoxOnly = true;
			resources.ApplyResources(this.comboBoxEdgeMark, "comboBoxEdgeMark");
			this.comboBoxEdgeMark.Name = "comboBoxEdgeMark";
			this.comboBoxEdgeMark.SelectedIndexChanged += new System.EventHandler(this.comboBoxEdgeMark_SelectedIndexChanged);
			// 
			// labelSizeName
			// 
			resources.ApplyResources(this.labelSizeName, "labelSizeName");
			this.labelSizeName.Name = "labelSizeName";
			// 
			// comboBoxRatio
			// 
			resources.ApplyResources(this.comboBoxRatio, "comboBoxRatio");
			this.comboBoxRatio.MaxLength = 23;
			this.comboBoxRatio.Name = "comboBoxRatio";
			this.comboBoxRatio.Style = ValleLia.Forms.Controls.ValueBoxStyle.Combo;
			this.comboBoxRatio.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxRatio.TextChanged += new System.EventHandler(this.comboBoxRatio_TextChanged);
			// 
			// comboBoxTextSize
			// 
			resources.ApplyResources(this.comboBoxTextSize, "comboBoxTextSize");
			this.comboBoxTextSize.MaxLength = 23;
			this.comboBoxTextSize.Name = "comboBoxTextSize";
			this.comboBoxTextSize.Style = ValleLia.Forms.Controls.ValueBoxStyle.Combo;
			this.comboBoxTextSize.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.comboBoxTextSize.TextChanged += new System.EventHandler(this.comboBoxTextSize_TextChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// comboBoxFamilyName
			// 
			this.comboBoxFamilyName.BoxOnly = true;
			resources.ApplyResources(this.comboBoxFamilyName, "comboBoxFamilyName");
			this.comboBoxFamilyName.Name = "comboBoxFamilyName";
			this.comboBoxFamilyName.SelectedIndexChanged += new System.EventHandler(this.comboBoxFamilyName_SelectedIndexChanged);
			// 
			// dropDownButton
			// 
			this.dropDownButton.DropDownButton = true;
			this.dropDownButton.FlatStyle = false;
			resources.ApplyResources(this.dropDownButton, "dropDownButton");
			this.dropDownButton.Name = "dropDownButton";
			this.dropDownButton.ShowText = false;
			this.dropDownButton.ButtonClick += new System.EventHandler(this.DropDownButton_ButtonClick);
			// 
			// etcButton
			// 
			this.etcButton.ButtonImageKey = "TextFormatDetail";
			this.etcButton.FlatStyle = false;
			resources.ApplyResources(this.etcButton, "etcButton");
			this.etcButton.Name = "etcButton";
			this.etcButton.ShowImage = true;
			this.etcButton.ShowText = false;
			this.etcButton.ButtonClick += new System.EventHandler(this.EtcButton_ButtonClick);
			// 
			// leadDropDownButton
			// 
			this.leadDropDownButton.DropDownButton = true;
			this.leadDropDownButton.FlatStyle = false;
			resources.ApplyResources(this.leadDropDownButton, "leadDropDownButton");
			this.leadDropDownButton.Name = "leadDropDownButton";
			this.leadDropDownButton.ShowText = false;
			this.leadDropDownButton.ButtonClick += new System.EventHandler(this.LeadDropDownButton_ButtonClick);
			// 
			// leadButton
			// 
			this.leadButton.ButtonImageKey = "MeasureStyleDetail";
			this.leadButton.FlatStyle = false;
			resources.ApplyResources(this.leadButton, "leadButton");
			this.leadButton.Name = "leadButton";
			this.leadButton.ShowImage = true;
			this.leadButton.ShowText = false;
			this.leadButton.ButtonClick += new System.EventHandler(this.LeadButton_ButtonClick);
			// 
			// contextMenuStripSizeSet
			// 
			this.contextMenuStripSizeSet.Name = "contextMenuStripSizeSet";
			resources.ApplyResources(this.contextMenuStripSizeSet, "contextMenuStripSizeSet");
			// 
			// contextMenuStripStyleSet
			// 
			this.contextMenuStripStyleSet.Name = "contextMenuStripStyleSet";
			resources.ApplyResources(this.contextMenuStripStyleSet, "contextMenuStripStyleSet");
			// 
			// checkBoxBillboard
			// 
			resources.ApplyResources(this.checkBoxBillboard, "checkBoxBillboard");
			this.checkBoxBillboard.Name = "checkBoxBillboard";
			this.checkBoxBillboard.UseVisualStyleBackColor = true;
			this.checkBoxBillboard.CheckedChanged += new System.EventHandler(this.checkBoxBillboard_CheckedChanged);
			// 
			// flatButtonDropper
			// 
			this.flatButtonDropper.ButtonImageKey = "Dropper";
			this.flatButtonDropper.FlatStyle = false;
			resources.ApplyResources(this.flatButtonDropper, "flatButtonDropper");
			this.flatButtonDropper.Name = "flatButtonDropper";
			this.flatButtonDropper.ShowImage = true;
			this.flatButtonDropper.ShowText = false;
			this.flatButtonDropper.ButtonClick += new System.EventHandler(this.flatButtonDropper_ButtonClick);
			// 
			// checkBoxLink
			// 
			resources.ApplyResources(this.checkBoxLink, "checkBoxLink");
			this.checkBoxLink.Name = "checkBoxLink";
			this.checkBoxLink.UseVisualStyleBackColor = true;
			this.checkBoxLink.CheckedChanged += new System.EventHandler(this.checkBoxLink_CheckedChanged);
			// 
			// textBoxParallelOffset
			// 
			resources.ApplyResources(this.textBoxParallelOffset, "textBoxParallelOffset");
			this.textBoxParallelOffset.MaxLength = 23;
			this.textBoxParallelOffset.Name = "textBoxParallelOffset";
			this.textBoxParallelOffset.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxParallelOffset.TextChanged += new System.EventHandler(this.textBoxParallelOffset_TextChanged);
			// 
			// checkBoxWH
			// 
			resources.ApplyResources(this.checkBoxWH, "checkBoxWH");
			this.checkBoxWH.Name = "checkBoxWH";
			this.checkBoxWH.UseVisualStyleBackColor = true;
			this.checkBoxWH.CheckedChanged += new System.EventHandler(this.checkBoxWH_CheckedChanged);
			// 
			// checkBoxAutoAdjustDragLine
			// 
			this.checkBoxAutoAdjustDragLine.Checked = true;
			this.checkBoxAutoAdjustDragLine.CheckState = System.Windows.Forms.CheckState.Checked;
			resources.ApplyResources(this.checkBoxAutoAdjustDragLine, "checkBoxAutoAdjustDragLine");
			this.checkBoxAutoAdjustDragLine.Name = "checkBoxAutoAdjustDragLine";
			this.checkBoxAutoAdjustDragLine.UseVisualStyleBackColor = true;
			this.checkBoxAutoAdjustDragLine.CheckedChanged += new System.EventHandler(this.CheckBoxAutoAdjustDragLine_CheckedChanged);
			// 
			// helpIconAutoAdjustDragLine
			// 
			resources.ApplyResources(this.helpIconAutoAdjustDragLine, "helpIconAutoAdjustDragLine");
			this.helpIconAutoAdjustDragLine.Name = "helpIconAutoAdjustDragLine";
			this.helpIconAutoAdjustDragLine.PageName = "MeasureCreateAutoAdjustDragLine";
			// 
			// MeasureCreateContext
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.helpIconAutoAdjustDragLine);
			this.Controls.Add(this.checkBoxAutoAdjustDragLine);
			this.Controls.Add(this.checkBoxWH);
			this.Controls.Add(this.textBoxParallelOffset);
			this.Controls.Add(this.flatButtonDropper);
			this.Controls.Add(this.checkBoxBillboard);
			this.Controls.Add(this.leadDropDownButton);
			this.Controls.Add(this.leadButton);
			this.Controls.Add(this.checkBoxLink);
			this.Controls.Add(this.dropDownButton);
			this.Controls.Add(this.comboBoxRatio);
			this.Controls.Add(this.comboBoxTextSize);
			this.Controls.Add(this.etcButton);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.comboBoxFamilyName);
			this.Controls.Add(this.comboBoxEdgeMark);
			this.Controls.Add(this.labelSizeName);
			this.Controls.Add(this.checkBoxSum);
			this.Name = "MeasureCreateContext";
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		/// <summary>
		/// Index into the edge-mark combo, stored as-is in panelStyle.ArrowSelectIndex.
		/// </summary>
		private int ArrowSelectIndex
		{
			get { return this.comboBoxEdgeMark.SelectedIndex; }
			set { this.comboBoxEdgeMark.SelectedIndex = value; }
		}

		private bool IsSum
		{
			get { return this.checkBoxSum.Checked; }
			set { this.checkBoxSum.Checked = value; }
		}

		private bool EnabledSum
		{
			get { return this.checkBoxSum.Enabled; }
			set { this.checkBoxSum.Enabled = value; }
		}

		private string FamilyName
		{
			get { return this.comboBoxFamilyName.FamilyName; }
			set { this.comboBoxFamilyName.FamilyName = value; }
		}

		private double TextSize
		{
			get { return this.comboBoxTextSize.ValueDouble; }
			set { this.comboBoxTextSize.ValueDouble = value; }
		}

		/// <summary>
		/// The combo shows a percentage and this property gives a ratio: a box reading 150 yields
		/// 1.5, and setting 0.8 puts 80 in the box.
		/// </summary>
		private double Magnification
		{
			get { return this.comboBoxRatio.ValueDouble * 0.01d; }
			set { this.comboBoxRatio.ValueDouble = value * 100d; }
		}

		private bool Billboard
		{
			get { return this.checkBoxBillboard.Checked; }
			set { this.checkBoxBillboard.Checked = value; }
		}

		private bool LinkEntity
		{
			get { return this.checkBoxLink.Checked; }
			set { this.checkBoxLink.Checked = value; }
		}

		private double ParallelOffset
		{
			get { return this.textBoxParallelOffset.ValueDouble; }
			set { this.textBoxParallelOffset.ValueDouble = value; }
		}

		/// <summary>
		/// Showing or hiding the WH box also moves the layout. Showing grows the panel by the box
		/// height and moves every other control whose top is at or below the box's top down by that
		/// height. Hiding moves controls strictly below the box's top up and shrinks the panel. For
		/// example, with the box at Y=100 and height 20, showing it moves a control at Y=120 to
		/// Y=140 and makes the panel 20 taller. The inequality guard keeps a repeated value from
		/// shifting the controls twice.
		/// </summary>
		private bool VisibleWHCheck
		{
			get { return this.checkBoxWH.Visible; }
			set
			{
				if (this.checkBoxWH.Visible != value)
				{
					var point = this.checkBoxWH.Location;
					var height = this.checkBoxWH.Size.Height;
					this.checkBoxWH.Visible = value;
					var size = Size;
					if (value)
					{
						size.Height += height;
						Size = size;
						foreach (Control control in this.Controls)
						{
							// The box itself is skipped so that it keeps its own place. The hide
							// branch uses a strict greater-than, which leaves the box's own Y
							// unchanged.
							if (control.Location.Y >= point.Y && control != this.checkBoxWH)
							{
								var derivedPoint = control.Location;
								derivedPoint.Y += height;
								control.Location = derivedPoint;
							}
						}
					}
					else
					{
						foreach (Control control in this.Controls)
						{
							if (control.Location.Y > point.Y)
							{
								var derivedPoint = control.Location;
								derivedPoint.Y -= height;
								control.Location = derivedPoint;
							}
						}

						size.Height -= height;
						Size = size;
					}
				}
			}
		}

		private bool WHChecked
		{
			get { return this.checkBoxWH.Checked; }
			set { this.checkBoxWH.Checked = value; }
		}

		private bool WHEnabled
		{
			get { return this.checkBoxWH.Enabled; }
			set { this.checkBoxWH.Enabled = value; }
		}

		/// <summary>
		/// While the checkbox is hidden, as after the circle or angle hide methods, the getter
		/// returns true regardless of the check state.
		/// </summary>
		private bool AutoAdjustDragLine
		{
			get
			{
				if (this.checkBoxAutoAdjustDragLine.Visible)
				{
					return this.checkBoxAutoAdjustDragLine.Checked;
				}

				return true;
			}
			set { this.checkBoxAutoAdjustDragLine.Checked = value; }
		}

		/// <summary>
		/// panelFormat and panelStyle are each stored before the first control fed from them is
		/// set. Any change handler raised while the controls are being filled therefore already has
		/// its target object.
		/// </summary>
		public void InitContextPanel(
			MeasureCreatePanelTextFormat format, MeasureCreatePanelStyle style, UserControl userControl)
		{
			panelFormat = format;
			this.FamilyName = format.FamilyName;
			this.TextSize = panelFormat.TextSize;
			this.Magnification = panelFormat.Magnification;
			panelStyle = style;
			this.ArrowSelectIndex = style.ArrowSelectIndex;
			this.IsSum = panelStyle.IsSum;
			this.EnabledSum = panelStyle.EnabledSum;
			this.LinkEntity = panelStyle.LinkEntity;
			this.ParallelOffset = panelStyle.ParallelOffset;
			this.AutoAdjustDragLine = panelStyle.AutoAdjustDragLine;
			this.Billboard = panelFormat.Billboard;
			this.flatButtonDropper.Checked = panelFormat.TextSettingSpuitChecked;
			// The offset box is usable only when the sum box is both checked and enabled. The sum
			// handler and both radio handlers repeat this rule.
			this.textBoxParallelOffset.Enabled = (this.IsSum && this.EnabledSum);
			this.VisibleWHCheck = panelFormat.VisibleWHCheck;
			this.WHChecked = panelFormat.WHChecked;
			this.WHEnabled = panelFormat.WHEnabled;
			// Only a MeasureCreatePanelTypeLine gets subscriptions to its 3D and continuous radio
			// events; null or any other control subscribes nothing.
			if (userControl != null)
			{
				var panel = userControl as MeasureCreatePanelTypeLine;
				if (panel != null)
				{
					panel.RadioButton3DCheckedChanged += this.OnRadioButton3DCheckedChanged;
					panel.RadioButtonContinuousCheckedChanged += this.OnRadioButtonContinuousCheckedChanged;
				}
			}
		}

		/// <summary>
		/// For commands with no type panel to follow.
		/// </summary>
		public void InitContextPanel(MeasureCreatePanelTextFormat format, MeasureCreatePanelStyle style)
		{
			InitContextPanel(format, style, null);
		}

		/// <summary>
		/// Measures that make no sum: the sum box and its offset are hidden, and the controls
		/// below them move up by the room the two took, so the panel is that much shorter.
		/// </summary>
		public void ResizeToNoSumMeasure()
		{
			// The removed strip spans from the higher top to the lower bottom of the two controls.
			// For example, with the sum box at 80 to 100 and the offset box at 78 to 102, the
			// strip is 24 pixels. Controls whose top is at 102 or more move up 24, and the panel
			// height drops by 24.
			int top = System.Math.Min(this.checkBoxSum.Top, this.textBoxParallelOffset.Top);
			int bottom = System.Math.Max(this.checkBoxSum.Bottom, this.textBoxParallelOffset.Bottom);
			this.checkBoxSum.Visible = false;
			this.textBoxParallelOffset.Visible = false;
			foreach (Control control in this.Controls)
			{
				if (control.Top >= bottom)
				{
					control.Top -= bottom - top;
				}
			}
			this.Height -= bottom - top;
		}

		public void SetSumVisible(bool visible)
		{
			this.checkBoxSum.Visible = visible;
		}

		public void SetLinkEntityVisible(bool visible)
		{
			this.checkBoxLink.Visible = visible;
		}

		/// <summary>
		/// 円の測定コマンドで使用しないコントロールを非表示にします。
		/// </summary>
		public void HideMeasureCircleDisusedControls()
		{
			// Cutting the height to one pixel above the sum box's top clips the sum box and
			// everything below it. For example, a box at Y=120 gives a height of 119.
			var heightPoint = checkBoxSum.Location;
			this.Height = heightPoint.Y - 1;
			this.checkBoxSum.Visible = false; // Controls.Removeし、レイアウトを変更すると、AutoScaleが崩れるので、
			this.textBoxParallelOffset.Visible = false; // Visibleで代用します。
			this.checkBoxAutoAdjustDragLine.Visible = false; // Visibleで代用します。
			this.helpIconAutoAdjustDragLine.Visible = false; // Visibleで代用します。
		}

		/// <summary>
		/// 角度測定コマンドで使用しないコントロールを非表示にします。
		/// </summary>
		public void HideAngleMeasureDisusedControls()
		{
			// Cuts the height just above the link box, so the link box, the sum box and everything
			// below them fall outside the panel.
			var heightPoint = checkBoxLink.Location;
			this.Height = heightPoint.Y - 1;
			this.checkBoxLink.Visible = false; // Controls.Removeし、レイアウトを変更すると、AutoScaleが崩れるので、
			this.checkBoxSum.Visible = false;
			this.textBoxParallelOffset.Visible = false;
			this.checkBoxAutoAdjustDragLine.Visible = false; // Visibleで代用します。
			this.helpIconAutoAdjustDragLine.Visible = false; // Visibleで代用します。
		}

		/// <summary>
		/// Builds the tab list in the order Size, Line, WH (only when the WH check is visible),
		/// then Etc. tabIndex selects the starting tab: the etc button passes 0 and the lead button
		/// passes 1. The dialog is placed as a drop-down from the button's screen bounds. On OK the
		/// dialog's values are copied into panelFormat and panelStyle and the controls are
		/// refreshed from them; on any other result nothing changes.
		/// </summary>
		public void ShowDetailSettingsDialog(int tabIndex, Control button)
		{
			var tabPages = new List<TextFormatSettingDetailDialog.TabPageType>
			{
				TextFormatSettingDetailDialog.TabPageType.Size,
				TextFormatSettingDetailDialog.TabPageType.Line
			};
			if (this.panelFormat.VisibleWHCheck)
			{
				tabPages.Add(TextFormatSettingDetailDialog.TabPageType.WH);
			}

			tabPages.Add(TextFormatSettingDetailDialog.TabPageType.Etc);
			var form = new TextFormatSettingDetailDialog(tabPages.ToArray());

			form.InitilizeTabPageText(false, true, this.panelFormat.VisibleHMargin, false);

			form.InitilizeTabPageMeasure(
				this.panelFormat.VisibleBasePosition, this.panelFormat.VisiblenNoZeroInDecimalPart,
				this.panelFormat.VisibleCommaSeparated);

			if (panelFormat.VisibleWHCheck)
			{
				form.InitilizeTabPageMeasureWH(
					this.panelFormat.WordwrapInWH, this.panelFormat.LineVacancyInWH,
					this.panelFormat.BasePositionWH);
			}

			form.InitilizeTabPageEtc(true, true, true);

			var formSize = form.Size;
			var popupButtonBoundsTransformedScreen =
				ValleLia.Forms.ControlPaint.GetDropDownBounds(this.RectangleToScreen(button.Bounds), formSize);
			form.Bounds = popupButtonBoundsTransformedScreen;

			// The dialog receives a new TextFormatSettings, filled through Copy when the
			// application holds one and left empty when it is null.
			form.TextFormats = new TextFormatSettings();
			{
				if (Application.TextFormatSettings != null)
				{
					form.TextFormats.Copy(Application.TextFormatSettings);
				}
			}

			form.TextFormat = this.panelFormat.Format;
			form.StandardScale = this.panelFormat.StandardScale;
			form.Billboard = this.panelFormat.Billboard;
			form.Background = this.panelFormat.Background;
			if (this.command.SelectDrawingMode == ValleLia.Drawing.DrawingMode.Paper)
			{
				// マウス入力でなくても、用紙に描く場合の設定ができるようにする。
				form.SetPaperMode();
			}

			// Style settings get the same treatment: a new collection, filled through Copy only
			// when Application.MeasureStyleSettings is not null.
			form.MeasureStyles = new MeasureStyleSettings();
			{
				if (Application.MeasureStyleSettings != null)
				{
					form.MeasureStyles.Copy(Application.MeasureStyleSettings);
				}
			}

			form.MeasureStyle = this.panelStyle.Style;
			form.TabPageIndex = tabIndex;
			if (Application.ModalDialog.Show(form, Application.MainForm) ==
				DialogResult.OK)
			{
				this.panelFormat.Billboard = form.Billboard;
				this.panelFormat.Background = form.Background;
				this.panelFormat.StandardScale = form.StandardScale;

				// 文字の高さが50以上で標準倍率が初期値以外の場合に確認ダイアログを表示する
				if (panelFormat.Format.TextSize >= 50d && panelFormat.StandardScale != 1)
				{
					// The question is asked only while the stored parameter is false. Answering
					// Yes resets the standard scale to 1; for example, a text size of 60 with a
					// scale of 2 asks, and Yes sets the scale to 1. The dialog's IsNext result is
					// saved whatever the answer.
					if (!Application.Parameters.GetBoolean(ParamNameOfConfirmIgnoreScaling, false))
					{
						var dialog = new TextFormatSettingInformationDialog();
						if (Application.ModalDialog.Show(dialog, Application.MainForm) ==
							DialogResult.Yes)
						{
							panelFormat.StandardScale = 1;
						}

						Application.Parameters.set_Boolean(ParamNameOfConfirmIgnoreScaling, dialog.IsNext);
					}
				}

				// Refreshing the controls from the new format and style can raise their change
				// handlers, which write the same values back.
				this.panelFormat.Format = form.TextFormat;
				this.panelStyle.Style = form.MeasureStyle;
				this.panelFormat.WordwrapInWH = form.MeasureWHWordwrap;
				this.panelFormat.LineVacancyInWH = form.MeasureWHLineVacancy;
				this.panelFormat.BasePositionWH = form.MeasureWHBasePosition;
				this.FamilyName = panelFormat.FamilyName;
				this.TextSize = panelFormat.TextSize;
				this.Magnification = panelFormat.Magnification;
				this.ArrowSelectIndex = panelStyle.ArrowSelectIndex;
				this.checkBoxBillboard.Checked = panelFormat.Billboard;
				Application.CommandOperation.RepeatTemp();
			}
		}

		/// <summary>
		/// Stores the sum choice and re-applies the offset-box enable rule before redrawing.
		/// </summary>
		private void checkBoxSum_CheckedChanged(object sender, EventArgs e)
		{
			this.panelStyle.IsSum = this.IsSum;
			this.textBoxParallelOffset.Enabled = (this.IsSum && this.EnabledSum);
			Application.CommandOperation.RepeatTemp();
		}

		private void comboBoxEdgeMark_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.panelStyle.ArrowSelectIndex = this.ArrowSelectIndex;
			Application.CommandOperation.RepeatTemp();
		}

		private void comboBoxFamilyName_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.panelFormat.FamilyName = this.FamilyName;
			Application.CommandOperation.RepeatTemp();
		}

		private void comboBoxTextSize_TextChanged(object sender, EventArgs e)
		{
			this.panelFormat.TextSize = this.TextSize;
			Application.CommandOperation.RepeatTemp();
		}

		private void comboBoxRatio_TextChanged(object sender, EventArgs e)
		{
			this.panelFormat.Magnification = this.Magnification;
			Application.CommandOperation.RepeatTemp();
		}

		/// <summary>
		/// Rebuilds the menu on every click, so it lists the current
		/// Application.TextFormatSettings. Each item's Tag holds its setting, which
		/// OnClickMenuStripSizeSet reads back.
		/// </summary>
		private void DropDownButton_ButtonClick(object sender, EventArgs e)
		{
			this.contextMenuStripSizeSet.Items.Clear();
			var count = Application.TextFormatSettings.Count;
			for (var i = 0; i < count; ++i)
			{
				var formatSetting = Application.TextFormatSettings[i];
				this.contextMenuStripSizeSet.Items.Add(
					formatSetting.FormatName, null, this.OnClickMenuStripSizeSet);
				this.contextMenuStripSizeSet.Items[this.contextMenuStripSizeSet.Items.Count - 1].Tag =
					formatSetting;
			}

			this.contextMenuStripSizeSet.Show(this.dropDownButton, 0, this.dropDownButton.Height);
		}

		private void EtcButton_ButtonClick(object sender, EventArgs e)
		{
			ShowDetailSettingsDialog(0, this.etcButton);
		}

		private void LeadButton_ButtonClick(object sender, EventArgs e)
		{
			ShowDetailSettingsDialog(1, this.leadButton);
		}

		/// <summary>
		/// Same rebuild as the size menu, but for measure styles, with each item's Tag holding a
		/// MeasureStyleSetting.
		/// </summary>
		private void LeadDropDownButton_ButtonClick(object sender, EventArgs e)
		{
			this.contextMenuStripStyleSet.Items.Clear();
			var count = Application.MeasureStyleSettings.Count;
			for (var i = 0; i < count; ++i)
			{
				{
					var styleSetting = Application.MeasureStyleSettings[i];
					this.contextMenuStripStyleSet.Items.Add(
						styleSetting.StyleName, null, this.OnClickMenuStripStyleSet);
					this.contextMenuStripStyleSet.Items[this.contextMenuStripStyleSet.Items.Count - 1].Tag =
						styleSetting;
				}
			}

			this.contextMenuStripStyleSet.Show(this.leadDropDownButton, 0, this.leadDropDownButton.Height);
		}

		/// <summary>
		/// Applies the picked format, refreshes the font, size and ratio controls, and runs the
		/// same one-time scale question as the detail dialog, but with
		/// TextCreatePanelInformationDialog.
		/// </summary>
		private void OnClickMenuStripSizeSet(object sender, EventArgs e)
		{
			var item = sender as ToolStripItem;
			if (item != null)
			{
				this.panelFormat.Format = item.Tag as TextFormatSetting;
				this.FamilyName = panelFormat.FamilyName;
				this.TextSize = panelFormat.TextSize;
				this.Magnification = panelFormat.Magnification;

				// 文字の高さが50以上で標準倍率が初期値以外の場合に確認ダイアログを表示する
				if (panelFormat.Format.TextSize >= 50d && panelFormat.StandardScale != 1)
				{
					if (!Application.Parameters.GetBoolean(ParamNameOfConfirmIgnoreScaling, false))
					{
						var form = new TextCreatePanelInformationDialog();
						if (Application.ModalDialog.Show(form, Application.MainForm) ==
							DialogResult.Yes)
						{
							panelFormat.StandardScale = 1;
						}

						Application.Parameters.set_Boolean(ParamNameOfConfirmIgnoreScaling, form.IsNext);
					}
				}

				Application.CommandOperation.RepeatTemp();
			}
		}

		/// <summary>
		/// Applies the picked style to both panelStyle and panelFormat and shows its edge mark.
		/// This handler makes no RepeatTemp call of its own.
		/// </summary>
		private void OnClickMenuStripStyleSet(object sender, EventArgs e)
		{
			var item = sender as ToolStripItem;
			if (item != null)
			{
				this.panelStyle.Style = item.Tag as MeasureStyleSetting;
				this.panelFormat.MeasureStyle = this.panelStyle.Style;
				this.ArrowSelectIndex = this.panelStyle.ArrowSelectIndex;
			}
		}

		private void checkBoxBillboard_CheckedChanged(object sender, EventArgs e)
		{
			this.panelFormat.Billboard = this.Billboard;
			Application.CommandOperation.RepeatTemp();
		}

		/// <summary>
		/// Passes the click to panelFormat and then closes the form that hosts this control, so
		/// ParentForm must be set.
		/// </summary>
		private void flatButtonDropper_ButtonClick(object sender, EventArgs e)
		{
			this.panelFormat.OnTextSettingSpuitClicked(sender, e);
			this.ParentForm.Close();
		}

		private void checkBoxLink_CheckedChanged(object sender, EventArgs e)
		{
			this.panelStyle.LinkEntity = this.LinkEntity;
			Application.CommandOperation.RepeatTemp();
		}

		private void textBoxParallelOffset_TextChanged(object sender, EventArgs e)
		{
			this.panelStyle.ParallelOffset = this.ParallelOffset;
			Application.CommandOperation.RepeatTemp();
		}

		private void checkBoxWH_CheckedChanged(object sender, EventArgs e)
		{
			this.panelFormat.WHChecked = this.WHChecked;
			Application.CommandOperation.RepeatTemp();
		}

		/// <summary>
		/// Checking 3D disables both the WH box and the sum option, which also disables the offset
		/// box; unchecking re-enables both.
		/// </summary>
		private void OnRadioButton3DCheckedChanged(object sender, EventArgs e)
		{
			var radioButton = ((RadioButton)sender);
			this.WHEnabled = !radioButton.Checked;
			this.EnabledSum = !radioButton.Checked;
			this.textBoxParallelOffset.Enabled = (this.IsSum && this.EnabledSum);
		}

		/// <summary>
		/// A continuous line disables only the sum option, and through it the offset box; the WH
		/// box is left as it is.
		/// </summary>
		private void OnRadioButtonContinuousCheckedChanged(object sender, EventArgs e)
		{
			this.EnabledSum = !((RadioButton)sender).Checked;
			this.textBoxParallelOffset.Enabled = (this.IsSum && this.EnabledSum);
		}

		private void CheckBoxAutoAdjustDragLine_CheckedChanged(object sender, EventArgs e)
		{
			this.panelStyle.AutoAdjustDragLine = this.AutoAdjustDragLine;
			Application.CommandOperation.RepeatTemp();
		}

        /// <summary>
        /// components owns the two context menus created with it. The finally block makes sure
        /// base.Dispose runs even if disposing them throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
                return;
            }

            base.Dispose(false);
        }
    }
}
