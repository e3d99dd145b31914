/*
 * A WinForms user control that gives a compact copy of the settings held by up to four host
 * panels, passed to its constructor and kept in fields. InitParam copies each non-null panel's
 * state into the controls, hides the groups whose panel is missing and shortens the control's
 * height to match. Change handlers then write each control's value back to its panel. The mode
 * radio handler first pushes RadioNo to panel, then re-reads the section, length, reverse,
 * packing, gasket and joint state. bStarted stays false until InitParam ends, which keeps the
 * packing and gasket handlers from writing to panel3 while InitParam fills those controls.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using CheckBox = System.Windows.Forms.CheckBox;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Facility
{
	public class CutlengthMContextPanel : UserControl
	{
		private TextBoxWithUnit textBoxWithUnitLength;

		private CheckBox checkBoxRev;

		private IContainer components = null;

		private FlatRadioButton radioButtonCutLength;

		private FlatRadioButton radioButtonSetLength;

		private FlatRadioButton radioButtonJoin;

		private FlatRadioButton radioButtonDivide;

		private FlatRadioButton radioButtonReset;

		private RadioButton radioButtonNone;

		private RadioButton radioButtonInput;

		private RadioButton radioButtonPurpose;

		private TextBoxWithUnit textBoxWithUnitPacking;

		private PictureBox pictureBox1;

		private Panel panel1;

		private Panel panelGasket;

		private TextBoxWithUnit textBoxWithUnitGasket;

		private RadioButton radioButtonGasketNone;

		private RadioButton radioButtonGasketInput;

		private RadioButton radioButtonDirectSection;

		private RadioButton radioButtonOtherSection;

		private ValueBox comboBoxWithHeadlineLength;

		private CheckBox checkBoxSelectJoint;

		private HelpIcon helpIconSelectJoint;

		private FlatButton buttonOpenDlg;

		private FlatRadioButton radioButtonConfirm;

		private CutlengthMPanel panel;

		private CutlengthMPanel2 panel2;

		private CutlengthMPanel3 panel3;

		private SpotPartsCreatePanel spotPartsCreatePanel;

		/// <summary>
		/// Gates only the panel3 handlers. The panel2 and spotPartsCreatePanel handlers are not
		/// gated, so InitParam's assignments to those controls do write their values back.
		/// </summary>
		private bool bStarted;

		/// <summary>
		/// Maps the six mode buttons to 0–5 in the order cut length, set length, join, divide,
		/// reset, confirm. If none is checked it reads 5, and any set value outside 0–4 checks
		/// confirm: for example, 9 checks confirm, which then reads back as 5.
		/// </summary>
		public int RadioNo
		{
			get
			{
				if (radioButtonCutLength.Checked)
				{
					return 0;
				}
				if (radioButtonSetLength.Checked)
				{
					return 1;
				}
				if (radioButtonJoin.Checked)
				{
					return 2;
				}
				if (radioButtonDivide.Checked)
				{
					return 3;
				}
				if (radioButtonReset.Checked)
				{
					return 4;
				}
				if (radioButtonConfirm.Checked)
				{
					return 5;
				}
				return 5;
			}
			set
			{
				switch (value)
				{
					case 0:
						radioButtonCutLength.Checked = true;
						break;
					case 1:
						radioButtonSetLength.Checked = true;
						break;
					case 2:
						radioButtonJoin.Checked = true;
						break;
					case 3:
						radioButtonDivide.Checked = true;
						break;
					case 4:
						radioButtonReset.Checked = true;
						break;
					default:
						radioButtonConfirm.Checked = true;
						break;
				}
			}
		}

		/// <summary>
		/// Maps 0 to purpose, 1 to input and 2 to none; with no button checked it reads 0. The
		/// setter checks purpose for any value other than 1 or 2.
		/// </summary>
		public int PackingMode
		{
			get
			{
				if (radioButtonPurpose.Checked)
				{
					return 0;
				}
				if (radioButtonInput.Checked)
				{
					return 1;
				}
				if (radioButtonNone.Checked)
				{
					return 2;
				}
				return 0;
			}
			set
			{
				// Each button whose state changes here raises radioButtonPurpose_CheckedChanged.
				// Once bStarted is true, panel3 can therefore receive the fallback mode 0 before
				// the final button is checked.
				radioButtonPurpose.Checked = false;
				radioButtonInput.Checked = false;
				radioButtonNone.Checked = false;
				switch (value)
				{
					case 1:
						radioButtonInput.Checked = true;
						break;
					case 2:
						radioButtonNone.Checked = true;
						break;
					default:
						radioButtonPurpose.Checked = true;
						break;
				}
			}
		}

		/// <summary>
		/// Reads 1 for input and 2 for none, and also 1 when neither is checked. The setter checks
		/// input only for exactly 1, so 0 selects none and then reads back as 2.
		/// </summary>
		public int GasketMode
		{
			get
			{
				if (radioButtonGasketInput.Checked)
				{
					return 1;
				}
				if (radioButtonGasketNone.Checked)
				{
					return 2;
				}
				return 1;
			}
			set
			{
				radioButtonGasketInput.Checked = false;
				radioButtonGasketNone.Checked = false;
				if (value == 1)
				{
					radioButtonGasketInput.Checked = true;
				}
				else
				{
					radioButtonGasketNone.Checked = true;
				}
			}
		}

		/// <summary>
		/// panel2 is dereferenced here before InitParam's null check, so it must be non-null. The
		/// panels are stored before InitParam because InitParam reads them.
		/// </summary>
		public CutlengthMContextPanel(CutlengthMPanel panel, CutlengthMPanel2 panel2, CutlengthMPanel3 panel3, SpotPartsCreatePanel spotPartsCreatePanel)
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			// Halves the designer width with integer division, so 401 becomes 200.
			base.Width = base.Width / 2;
			bStarted = false;
			this.panel = panel;
			this.panel2 = panel2;
			this.panel3 = panel3;
			this.spotPartsCreatePanel = spotPartsCreatePanel;
			// Only one of the two length inputs is shown. Both write panel2.Length when their text
			// changes.
			if (panel2.IsComboBoxLength())
			{
				textBoxWithUnitLength.Visible = false;
			}
			else
			{
				comboBoxWithHeadlineLength.Visible = false;
			}
			InitParam();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Facility.CutlengthMContextPanel));
			this.textBoxWithUnitLength = new ValleLia.Forms.Controls.TextBoxWithUnit();
			this.checkBoxRev = new System.Windows.Forms.CheckBox();
			this.radioButtonConfirm = new ValleLia.Forms.Controls.FlatRadioButton();
			this.radioButtonReset = new ValleLia.Forms.Controls.FlatRadioButton();
			this.radioButtonDivide = new ValleLia.Forms.Controls.FlatRadioButton();
			this.radioButtonJoin = new ValleLia.Forms.Controls.FlatRadioButton();
			this.radioButtonSetLength = new ValleLia.Forms.Controls.FlatRadioButton();
			this.radioButtonCutLength = new ValleLia.Forms.Controls.FlatRadioButton();
			this.radioButtonNone = new System.Windows.Forms.RadioButton();
			this.radioButtonInput = new System.Windows.Forms.RadioButton();
			this.radioButtonPurpose = new System.Windows.Forms.RadioButton();
			this.textBoxWithUnitPacking = new ValleLia.Forms.Controls.TextBoxWithUnit();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.panelGasket = new System.Windows.Forms.Panel();
			this.textBoxWithUnitGasket = new ValleLia.Forms.Controls.TextBoxWithUnit();
			this.radioButtonGasketNone = new System.Windows.Forms.RadioButton();
			this.radioButtonGasketInput = new System.Windows.Forms.RadioButton();
			this.radioButtonDirectSection = new System.Windows.Forms.RadioButton();
			this.radioButtonOtherSection = new System.Windows.Forms.RadioButton();
			this.comboBoxWithHeadlineLength = new ValleLia.Forms.Controls.ValueBox();
			this.checkBoxSelectJoint = new System.Windows.Forms.CheckBox();
			this.helpIconSelectJoint = new ValleLia.Forms.Controls.HelpIcon();
			this.buttonOpenDlg = new ValleLia.Forms.Controls.FlatButton();
			((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
			this.panel1.SuspendLayout();
			this.panelGasket.SuspendLayout();
			this.SuspendLayout();
			resources.ApplyResources(this.textBoxWithUnitLength, "textBoxWithUnitLength");
			this.textBoxWithUnitLength.BoxOnly = true;
			this.textBoxWithUnitLength.MaxLength = 23;
			this.textBoxWithUnitLength.Name = "textBoxWithUnitLength";
			this.textBoxWithUnitLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithUnitLength.TextChanged += new System.EventHandler(this.textBoxWithUnitLength_TextChanged);
			resources.ApplyResources(this.checkBoxRev, "checkBoxRev");
			this.checkBoxRev.Name = "checkBoxRev";
			this.checkBoxRev.UseVisualStyleBackColor = true;
			this.checkBoxRev.CheckedChanged += new System.EventHandler(this.checkBoxRev_CheckedChanged);
			resources.ApplyResources(this.radioButtonConfirm, "radioButtonConfirm");
			this.radioButtonConfirm.ButtonImageKey = "Cmd.Facility.CutlengthMPanel.Confirm";
			this.radioButtonConfirm.Name = "radioButtonConfirm";
			this.radioButtonConfirm.ShowImage = true;
			this.radioButtonConfirm.TabStop = true;
			this.radioButtonConfirm.TextAlignmentedLeft = true;
			this.radioButtonConfirm.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			resources.ApplyResources(this.radioButtonReset, "radioButtonReset");
			this.radioButtonReset.ButtonImageKey = "Cmd.Facility.CutlengthMPanel.Reset";
			this.radioButtonReset.Name = "radioButtonReset";
			this.radioButtonReset.ShowImage = true;
			this.radioButtonReset.TabStop = true;
			this.radioButtonReset.TextAlignmentedLeft = true;
			this.radioButtonReset.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			resources.ApplyResources(this.radioButtonDivide, "radioButtonDivide");
			this.radioButtonDivide.ButtonImageKey = "Cmd.Facility.CutlengthMPanel.Divide";
			this.radioButtonDivide.Name = "radioButtonDivide";
			this.radioButtonDivide.ShowImage = true;
			this.radioButtonDivide.TabStop = true;
			this.radioButtonDivide.TextAlignmentedLeft = true;
			this.radioButtonDivide.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			resources.ApplyResources(this.radioButtonJoin, "radioButtonJoin");
			this.radioButtonJoin.ButtonImageKey = "Cmd.Facility.CutlengthMPanel.Join";
			this.radioButtonJoin.Name = "radioButtonJoin";
			this.radioButtonJoin.ShowImage = true;
			this.radioButtonJoin.TabStop = true;
			this.radioButtonJoin.TextAlignmentedLeft = true;
			this.radioButtonJoin.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			resources.ApplyResources(this.radioButtonSetLength, "radioButtonSetLength");
			this.radioButtonSetLength.ButtonImageKey = "Cmd.Facility.CutlengthMPanel.SetLength";
			this.radioButtonSetLength.Name = "radioButtonSetLength";
			this.radioButtonSetLength.ShowImage = true;
			this.radioButtonSetLength.TabStop = true;
			this.radioButtonSetLength.TextAlignmentedLeft = true;
			this.radioButtonSetLength.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			resources.ApplyResources(this.radioButtonCutLength, "radioButtonCutLength");
			this.radioButtonCutLength.ButtonImageKey = "Cmd.Facility.CutlengthMPanel.CutLength";
			this.radioButtonCutLength.Name = "radioButtonCutLength";
			this.radioButtonCutLength.ShowImage = true;
			this.radioButtonCutLength.TabStop = true;
			this.radioButtonCutLength.TextAlignmentedLeft = true;
			this.radioButtonCutLength.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			resources.ApplyResources(this.radioButtonNone, "radioButtonNone");
			this.radioButtonNone.Name = "radioButtonNone";
			this.radioButtonNone.TabStop = true;
			this.radioButtonNone.UseVisualStyleBackColor = true;
			this.radioButtonNone.CheckedChanged += new System.EventHandler(this.radioButtonPurpose_CheckedChanged);
			resources.ApplyResources(this.radioButtonInput, "radioButtonInput");
			this.radioButtonInput.Name = "radioButtonInput";
			this.radioButtonInput.TabStop = true;
			this.radioButtonInput.UseVisualStyleBackColor = true;
			this.radioButtonInput.CheckedChanged += new System.EventHandler(this.radioButtonPurpose_CheckedChanged);
			resources.ApplyResources(this.radioButtonPurpose, "radioButtonPurpose");
			this.radioButtonPurpose.Name = "radioButtonPurpose";
			this.radioButtonPurpose.TabStop = true;
			this.radioButtonPurpose.UseVisualStyleBackColor = true;
			this.radioButtonPurpose.CheckedChanged += new System.EventHandler(this.radioButtonPurpose_CheckedChanged);
			resources.ApplyResources(this.textBoxWithUnitPacking, "textBoxWithUnitPacking");
			this.textBoxWithUnitPacking.BoxOnly = true;
			this.textBoxWithUnitPacking.MaxLength = 23;
			this.textBoxWithUnitPacking.Name = "textBoxWithUnitPacking";
			this.textBoxWithUnitPacking.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithUnitPacking.TextChanged += new System.EventHandler(this.textBoxWithUnitPacking_TextChanged_1);
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.radioButtonPurpose);
			this.panel1.Controls.Add(this.textBoxWithUnitPacking);
			this.panel1.Controls.Add(this.radioButtonNone);
			this.panel1.Controls.Add(this.radioButtonInput);
			this.panel1.Name = "panel1";
			resources.ApplyResources(this.panelGasket, "panelGasket");
			this.panelGasket.Controls.Add(this.textBoxWithUnitGasket);
			this.panelGasket.Controls.Add(this.radioButtonGasketNone);
			this.panelGasket.Controls.Add(this.radioButtonGasketInput);
			this.panelGasket.Name = "panelGasket";
			resources.ApplyResources(this.textBoxWithUnitGasket, "textBoxWithUnitGasket");
			this.textBoxWithUnitGasket.BoxOnly = true;
			this.textBoxWithUnitGasket.MaxLength = 23;
			this.textBoxWithUnitGasket.Name = "textBoxWithUnitGasket";
			this.textBoxWithUnitGasket.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithUnitGasket.ValueChanged += new System.EventHandler(this.textBoxWithUnitGasket_ValueChanged);
			resources.ApplyResources(this.radioButtonGasketNone, "radioButtonGasketNone");
			this.radioButtonGasketNone.Name = "radioButtonGasketNone";
			this.radioButtonGasketNone.TabStop = true;
			this.radioButtonGasketNone.UseVisualStyleBackColor = true;
			this.radioButtonGasketNone.CheckedChanged += new System.EventHandler(this.radioButtonGasketInput_CheckedChanged);
			resources.ApplyResources(this.radioButtonGasketInput, "radioButtonGasketInput");
			this.radioButtonGasketInput.Name = "radioButtonGasketInput";
			this.radioButtonGasketInput.TabStop = true;
			this.radioButtonGasketInput.UseVisualStyleBackColor = true;
			this.radioButtonGasketInput.CheckedChanged += new System.EventHandler(this.radioButtonGasketInput_CheckedChanged);
			resources.ApplyResources(this.radioButtonDirectSection, "radioButtonDirectSection");
			this.radioButtonDirectSection.Name = "radioButtonDirectSection";
			this.radioButtonDirectSection.TabStop = true;
			this.radioButtonDirectSection.UseVisualStyleBackColor = true;
			this.radioButtonDirectSection.CheckedChanged += new System.EventHandler(this.radioButtonDirectSection_CheckedChanged);
			resources.ApplyResources(this.radioButtonOtherSection, "radioButtonOtherSection");
			this.radioButtonOtherSection.Name = "radioButtonOtherSection";
			this.radioButtonOtherSection.TabStop = true;
			this.radioButtonOtherSection.UseVisualStyleBackColor = true;
			resources.ApplyResources(this.comboBoxWithHeadlineLength, "comboBoxWithHeadlineLength");
			this.comboBoxWithHeadlineLength.DropDownMaximumHeight = 350;
			this.comboBoxWithHeadlineLength.Name = "comboBoxWithHeadlineLength";
			this.comboBoxWithHeadlineLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadlineLength.TextChanged += new System.EventHandler(this.comboBoxWithHeadlineLength_TextChanged);
			resources.ApplyResources(this.checkBoxSelectJoint, "checkBoxSelectJoint");
			this.checkBoxSelectJoint.Name = "checkBoxSelectJoint";
			this.checkBoxSelectJoint.UseVisualStyleBackColor = true;
			this.checkBoxSelectJoint.CheckedChanged += new System.EventHandler(this.CheckBoxSelectJoint_CheckedChanged);
			resources.ApplyResources(this.helpIconSelectJoint, "helpIconSelectJoint");
			this.helpIconSelectJoint.Name = "helpIconSelectJoint";
			this.helpIconSelectJoint.PageName = "SpotPartsCreatePanel_SelectJoint";
			resources.ApplyResources(this.buttonOpenDlg, "buttonOpenDlg");
			this.buttonOpenDlg.ClipText = true;
			this.buttonOpenDlg.FlatStyle = false;
			this.buttonOpenDlg.LargeImage = true;
			this.buttonOpenDlg.Name = "buttonOpenDlg";
			this.buttonOpenDlg.ShowImage = true;
			this.buttonOpenDlg.ButtonClick += new System.EventHandler(this.ButtonOpenDlg_ButtonClick);
			resources.ApplyResources(this, "$this");
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonOpenDlg);
			this.Controls.Add(this.helpIconSelectJoint);
			this.Controls.Add(this.checkBoxSelectJoint);
			this.Controls.Add(this.comboBoxWithHeadlineLength);
			this.Controls.Add(this.radioButtonOtherSection);
			this.Controls.Add(this.radioButtonDirectSection);
			this.Controls.Add(this.panelGasket);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.radioButtonConfirm);
			this.Controls.Add(this.radioButtonReset);
			this.Controls.Add(this.radioButtonDivide);
			this.Controls.Add(this.radioButtonJoin);
			this.Controls.Add(this.radioButtonSetLength);
			this.Controls.Add(this.radioButtonCutLength);
			this.Controls.Add(this.textBoxWithUnitLength);
			this.Controls.Add(this.checkBoxRev);
			base.Name = "CutlengthMContextPanel";
			((System.ComponentModel.ISupportInitialize)this.pictureBox1).EndInit();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			this.panelGasket.ResumeLayout(false);
			this.panelGasket.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		private void InitParam()
		{
			if (panel != null)
			{
				// If this checks a different button, radioButton_CheckedChanged runs and writes
				// the same number back to panel.
				RadioNo = panel.RadioNo;
				// The reverse option is usable only in cut length or divide mode.
				if (panel.IsCutLengthMode() || panel.IsDivideMode())
				{
					checkBoxRev.Enabled = true;
				}
				else
				{
					checkBoxRev.Enabled = false;
				}
			}
			if (panel2 != null)
			{
				// The history items are added before the value is assigned, so the drop-down
				// already lists them when the value is shown.
				comboBoxWithHeadlineLength.Items.AddRange(panel2.GetlengthHistoryToArray());
				textBoxWithUnitLength.ValueDouble = panel2.Length;
				comboBoxWithHeadlineLength.ValueDouble = panel2.Length;
				checkBoxRev.Checked = panel2.SelectedRev;
				checkBoxRev.Visible = panel2.SelectedRevVisible;
				radioButtonDirectSection.Visible = panel2.SelectedSectionVisible;
				radioButtonOtherSection.Visible = panel2.SelectedSectionVisible;
				// These assignments raise the ungated section handler, which writes the same value
				// back to panel2.SelectedSection.
				radioButtonDirectSection.Checked = panel2.SelectedSection;
				radioButtonOtherSection.Checked = !panel2.SelectedSection;
				textBoxWithUnitLength.Enabled = panel2.LengthEnable;
				comboBoxWithHeadlineLength.Enabled = panel2.LengthEnable;
				radioButtonOtherSection.Text = panel2.GetOtherSectionText();
			}
			if (panel3 != null)
			{
				panel1.Enabled = panel3.PackingEnable;
				panelGasket.Enabled = panel3.GasketEnable;
				panel1.Visible = panel3.PackingVisible;
				panelGasket.Visible = panel3.GasketVisible;
				PackingMode = panel3.PackingMode;
				GasketMode = panel3.GasketMode;
				textBoxWithUnitPacking.ValueDouble = panel3.Length;
				textBoxWithUnitGasket.ValueDouble = panel3.GasketLength;
				// These calls are made explicitly because assigning an unchanged mode raises no
				// CheckedChanged event, and so would not refresh the enabled state.
				SetPackingLengthEnable();
				SetGasketLengthEnable();
			}
			else
			{
				// Without panel3, the height is cut at the picture's top edge, which clips the
				// picture and everything below it.
				panel1.Visible = false;
				panelGasket.Visible = false;
				pictureBox1.Visible = false;
				Size size = base.Size;
				Point location = pictureBox1.Location;
				size.Height = location.Y;
				base.Size = size;
			}
			if (spotPartsCreatePanel != null)
			{
				checkBoxSelectJoint.Visible = true;
				helpIconSelectJoint.Visible = true;
				buttonOpenDlg.Visible = true;
				checkBoxSelectJoint.Checked = spotPartsCreatePanel.IsCutlengthMSelectJoint;
				checkBoxSelectJoint.Enabled = spotPartsCreatePanel.EnableCutlengthMSelectJoint;
				helpIconSelectJoint.Enabled = checkBoxSelectJoint.Enabled;
				// The open-dialog button is enabled only when the joint check box is both enabled
				// and checked.
				if (checkBoxSelectJoint.Enabled)
				{
					buttonOpenDlg.Enabled = checkBoxSelectJoint.Checked;
				}
				else
				{
					buttonOpenDlg.Enabled = checkBoxSelectJoint.Enabled;
				}
				buttonOpenDlg.ButtonText = spotPartsCreatePanel.MsgText;
				buttonOpenDlg.Image = spotPartsCreatePanel.ButtonImage;
			}
			else if (panel3 != null)
			{
				// With panel3 but no spotPartsCreatePanel, the height is cut at the joint check
				// box's top edge, which drops that row.
				Size size = base.Size;
				Point location = checkBoxSelectJoint.Location;
				size.Height = location.Y;
				base.Size = size;
			}
			bStarted = true;
		}

		private void SetPackingLengthEnable()
		{
			textBoxWithUnitPacking.Enabled = radioButtonInput.Checked;
		}

		private void SetGasketLengthEnable()
		{
			textBoxWithUnitGasket.Enabled = radioButtonGasketInput.Checked;
		}

		private void checkBoxRev_CheckedChanged(object sender, EventArgs e)
		{
			if (panel2 != null)
			{
				panel2.SelectedRev = checkBoxRev.Checked;
			}
		}

		private void textBoxWithUnitLength_TextChanged(object sender, EventArgs e)
		{
			if (panel2 != null)
			{
				panel2.Length = textBoxWithUnitLength.ValueDouble;
			}
		}

		private void textBoxWithUnitPacking_TextChanged_1(object sender, EventArgs e)
		{
			if (bStarted && panel3 != null)
			{
				panel3.Length = textBoxWithUnitPacking.ValueDouble;
			}
		}

		/// <summary>
		/// Shared by the three packing buttons. A switch fires it twice, once for the old button
		/// and once for the new, and the last call sends the final PackingMode. The length box is
		/// enabled only while input is checked, whether or not bStarted is set.
		/// </summary>
		private void radioButtonPurpose_CheckedChanged(object sender, EventArgs e)
		{
			if (bStarted && panel3 != null)
			{
				panel3.PackingMode = PackingMode;
			}
			SetPackingLengthEnable();
		}

		/// <summary>
		/// Shared by both gasket buttons; it reads the mode from the whole group, in the same way
		/// as the packing handler.
		/// </summary>
		private void radioButtonGasketInput_CheckedChanged(object sender, EventArgs e)
		{
			if (bStarted && panel3 != null)
			{
				panel3.GasketMode = GasketMode;
			}
			SetGasketLengthEnable();
		}

		private void textBoxWithUnitGasket_ValueChanged(object sender, EventArgs e)
		{
			if (bStarted && panel3 != null)
			{
				panel3.GasketLength = textBoxWithUnitGasket.ValueDouble;
			}
		}

		/// <summary>
		/// radioButtonOtherSection has no handler, so SelectedSection is written only from here.
		/// </summary>
		private void radioButtonDirectSection_CheckedChanged(object sender, EventArgs e)
		{
			if (panel2 != null)
			{
				panel2.SelectedSection = radioButtonDirectSection.Checked;
			}
		}

		private void comboBoxWithHeadlineLength_TextChanged(object sender, EventArgs e)
		{
			if (panel2 != null)
			{
				panel2.Length = comboBoxWithHeadlineLength.ValueDouble;
			}
		}

		private void CheckBoxSelectJoint_CheckedChanged(object sender, EventArgs e)
		{
			if (spotPartsCreatePanel != null)
			{
				spotPartsCreatePanel.IsCutlengthMSelectJoint = checkBoxSelectJoint.Checked;
			}
			// This runs even without spotPartsCreatePanel, so the button follows the check box
			// alone.
			buttonOpenDlg.Enabled = checkBoxSelectJoint.Checked;
		}

		private void ButtonOpenDlg_ButtonClick(object sender, EventArgs e)
		{
			if (spotPartsCreatePanel != null)
			{
				// The parent form is closed before the dialog request is passed to
				// spotPartsCreatePanel, and the form must be non-null.
				ParentForm.Close();
				spotPartsCreatePanel.ButtonOpenDlgClick();
			}
		}

		/// <summary>
		/// Shared by all six mode buttons. panel.RadioNo is updated before panel2 and panel3 are
		/// read, so the values copied into the controls are the ones present after the mode change.
		/// </summary>
		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			if (panel != null)
			{
				panel.RadioNo = RadioNo;
				if (panel.IsCutLengthMode() || panel.IsDivideMode())
				{
					checkBoxRev.Enabled = true;
				}
				else
				{
					checkBoxRev.Enabled = false;
				}
			}
			if (panel2 != null)
			{
				radioButtonDirectSection.Checked = panel2.SelectedSection;
				radioButtonOtherSection.Checked = !panel2.SelectedSection;
				radioButtonDirectSection.Visible = panel2.SelectedSectionVisible;
				radioButtonOtherSection.Visible = panel2.SelectedSectionVisible;
				radioButtonOtherSection.Text = panel2.GetOtherSectionText();
				textBoxWithUnitLength.Enabled = panel2.LengthEnable;
				comboBoxWithHeadlineLength.Enabled = panel2.LengthEnable;
				checkBoxRev.Checked = panel2.SelectedRev;
				checkBoxRev.Visible = panel2.SelectedRevVisible;
			}
			if (panel3 != null)
			{
				panel1.Enabled = panel3.PackingEnable;
				panelGasket.Enabled = panel3.GasketEnable;
			}
			if (spotPartsCreatePanel != null)
			{
				// Joint selection is enabled in cut length, divide, reset and join modes, but not
				// in set length or confirm.
				checkBoxSelectJoint.Enabled = panel.IsCutLengthMode() || panel.IsDivideMode() || panel.IsResetMode() || panel.IsJoinMode();
				helpIconSelectJoint.Enabled = checkBoxSelectJoint.Enabled;
				if (checkBoxSelectJoint.Enabled)
				{
					buttonOpenDlg.Enabled = checkBoxSelectJoint.Checked;
				}
				else
				{
					buttonOpenDlg.Enabled = checkBoxSelectJoint.Enabled;
				}
			}
		}
	}
}
