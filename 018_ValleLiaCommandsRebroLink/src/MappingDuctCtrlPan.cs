/*
 * Backs a WinForms panel for choosing a duct pan part and its box, insulation and pith settings.
 * It moves the same settings through three paths: the part parameters (GetSpotPartsParameters and
 * SetSpotPartsParameters), the saved panel state under a caller key prefix (AcquireParameters and
 * UpdateParameters), and the live controls. The two radio buttons pick which parts folder fills
 * the list. A list selection then fills the box dimension boxes with defaults worked out from the
 * item ID. The check box handlers keep the Enabled states consistent, and AcquireParameters calls
 * them directly, because restoring a value that has not changed raises no event.
 */
using System;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Math;
using static ValleLia.Application;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.RebroLink
{
	public class MappingDuctCtrlPan : MappingPartsControl, IMoveFocusByEnterKey
	{
		private System.Windows.Forms.GroupBox groupBox3;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline insulationTypeComboBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline boxLevelHeightComboBox;
		private System.Windows.Forms.CheckBox boxCheckBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline boxWidthComboBox;
		private System.Windows.Forms.CheckBox insulationCheckBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline boxDepthComboBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline boxHeightComboBox;
		private ValleLia.Forms.Controls.ComboBoxWithUnit insulationThicknessComboBox;
		private System.Windows.Forms.GroupBox groupBox2;
		private ValleLia.Forms.Controls.TextBoxWithHeadline partsSubSetCodeTextBox;
		private System.Windows.Forms.RadioButton epRadioButton;
		private System.Windows.Forms.RadioButton cpRadioButton;
		private System.Windows.Forms.ListBox partsListBox;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox boxSizeCheckBox;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.CheckBox boxLevelCheckBox;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.CheckBox pithTypeCheckBox;
		private System.Windows.Forms.PictureBox imagePictureBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline pithTypeComboBox;
		private System.ComponentModel.IContainer components;

		/// <summary>
		/// Remembered sub-set codes, one for each radio mode, so switching modes keeps what was
		/// typed for each; null means nothing is stored yet.
		/// </summary>
		string subSetCodeEP;
		string subSetCodeCP;
		/// <summary>
		/// Mode whose code is now shown in the text box: 0 for the EP button, 1 for CP, and -1
		/// before the first radio rebuild.
		/// </summary>
		int radioButtonSelectIndex;

		public MappingDuctCtrlPan() : base()
		{
			try
			{
				// この呼び出しはデザイナーで必要です。
				InitializeComponent();

				DpiHelper.SetupDefaultFont(this);

				this.subSetCodeEP = null;
				this.subSetCodeCP = null;
				this.radioButtonSelectIndex = -1;
			}
			catch
			{
				// Releases whatever InitializeComponent built before the failure, then rethrows so
				// the caller still sees the error.
				base.Dispose(true);
				throw;
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (this.components != null)
					{
						// Disposes the designer container first, and the finally block makes sure
						// the base control is still disposed if that throws.
						this.components.Dispose();
					}

					GC.KeepAlive(this);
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

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingDuctCtrlPan));
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.boxLevelCheckBox = new System.Windows.Forms.CheckBox();
			this.boxLevelHeightComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.boxSizeCheckBox = new System.Windows.Forms.CheckBox();
			this.boxHeightComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.boxDepthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.boxWidthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.insulationTypeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.boxCheckBox = new System.Windows.Forms.CheckBox();
			this.insulationCheckBox = new System.Windows.Forms.CheckBox();
			this.insulationThicknessComboBox = new ValleLia.Forms.Controls.ComboBoxWithUnit();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.partsSubSetCodeTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.epRadioButton = new System.Windows.Forms.RadioButton();
			this.cpRadioButton = new System.Windows.Forms.RadioButton();
			this.partsListBox = new System.Windows.Forms.ListBox();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.pithTypeCheckBox = new System.Windows.Forms.CheckBox();
			this.imagePictureBox = new System.Windows.Forms.PictureBox();
			this.pithTypeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox3.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox6.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.groupBox4);
			this.groupBox3.Controls.Add(this.groupBox1);
			this.groupBox3.Controls.Add(this.insulationTypeComboBox);
			this.groupBox3.Controls.Add(this.boxCheckBox);
			this.groupBox3.Controls.Add(this.insulationCheckBox);
			this.groupBox3.Controls.Add(this.insulationThicknessComboBox);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.boxLevelCheckBox);
			this.groupBox4.Controls.Add(this.boxLevelHeightComboBox);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// boxLevelCheckBox
			// 
			resources.ApplyResources(this.boxLevelCheckBox, "boxLevelCheckBox");
			this.boxLevelCheckBox.Name = "boxLevelCheckBox";
			this.boxLevelCheckBox.UseVisualStyleBackColor = true;
			this.boxLevelCheckBox.CheckedChanged += new System.EventHandler(this.BoxLevelCheckBox_CheckedChanged);
			// 
			// boxLevelHeightComboBox
			// 
			resources.ApplyResources(this.boxLevelHeightComboBox, "boxLevelHeightComboBox");
			this.boxLevelHeightComboBox.Name = "boxLevelHeightComboBox";
			this.boxLevelHeightComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.boxLevelHeightComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.boxSizeCheckBox);
			this.groupBox1.Controls.Add(this.boxHeightComboBox);
			this.groupBox1.Controls.Add(this.boxDepthComboBox);
			this.groupBox1.Controls.Add(this.boxWidthComboBox);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// boxSizeCheckBox
			// 
			resources.ApplyResources(this.boxSizeCheckBox, "boxSizeCheckBox");
			this.boxSizeCheckBox.Name = "boxSizeCheckBox";
			this.boxSizeCheckBox.UseVisualStyleBackColor = true;
			this.boxSizeCheckBox.CheckedChanged += new System.EventHandler(this.BoxSizeCheckBox_CheckedChanged);
			// 
			// boxHeightComboBox
			// 
			resources.ApplyResources(this.boxHeightComboBox, "boxHeightComboBox");
			this.boxHeightComboBox.Name = "boxHeightComboBox";
			this.boxHeightComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.boxHeightComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// boxDepthComboBox
			// 
			resources.ApplyResources(this.boxDepthComboBox, "boxDepthComboBox");
			this.boxDepthComboBox.Name = "boxDepthComboBox";
			this.boxDepthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.boxDepthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// boxWidthComboBox
			// 
			resources.ApplyResources(this.boxWidthComboBox, "boxWidthComboBox");
			this.boxWidthComboBox.Name = "boxWidthComboBox";
			this.boxWidthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.boxWidthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// insulationTypeComboBox
			// 
			resources.ApplyResources(this.insulationTypeComboBox, "insulationTypeComboBox");
			this.insulationTypeComboBox.Name = "insulationTypeComboBox";
			this.insulationTypeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// boxCheckBox
			// 
			resources.ApplyResources(this.boxCheckBox, "boxCheckBox");
			this.boxCheckBox.Name = "boxCheckBox";
			this.boxCheckBox.UseVisualStyleBackColor = true;
			this.boxCheckBox.CheckedChanged += new System.EventHandler(this.BoxCheckBox_CheckedChanged);
			// 
			// insulationCheckBox
			// 
			resources.ApplyResources(this.insulationCheckBox, "insulationCheckBox");
			this.insulationCheckBox.Name = "insulationCheckBox";
			this.insulationCheckBox.UseVisualStyleBackColor = true;
			this.insulationCheckBox.CheckedChanged += new System.EventHandler(this.InsulationCheckBox_CheckedChanged);
			// 
			// insulationThicknessComboBox
			// 
			resources.ApplyResources(this.insulationThicknessComboBox, "insulationThicknessComboBox");
			this.insulationThicknessComboBox.BoxOnly = true;
			this.insulationThicknessComboBox.Name = "insulationThicknessComboBox";
			this.insulationThicknessComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.insulationThicknessComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.partsSubSetCodeTextBox);
			this.groupBox2.Controls.Add(this.epRadioButton);
			this.groupBox2.Controls.Add(this.cpRadioButton);
			this.groupBox2.Controls.Add(this.partsListBox);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// partsSubSetCodeTextBox
			// 
			resources.ApplyResources(this.partsSubSetCodeTextBox, "partsSubSetCodeTextBox");
			this.partsSubSetCodeTextBox.Name = "partsSubSetCodeTextBox";
			// 
			// epRadioButton
			// 
			resources.ApplyResources(this.epRadioButton, "epRadioButton");
			this.epRadioButton.Checked = true;
			this.epRadioButton.Name = "epRadioButton";
			this.epRadioButton.TabStop = true;
			this.epRadioButton.UseVisualStyleBackColor = true;
			this.epRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// cpRadioButton
			// 
			resources.ApplyResources(this.cpRadioButton, "cpRadioButton");
			this.cpRadioButton.Name = "cpRadioButton";
			this.cpRadioButton.UseVisualStyleBackColor = true;
			this.cpRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// partsListBox
			// 
			resources.ApplyResources(this.partsListBox, "partsListBox");
			this.partsListBox.FormattingEnabled = true;
			this.partsListBox.Name = "partsListBox";
			this.partsListBox.SelectedIndexChanged += new System.EventHandler(this.PartsListBox_SelectedIndexChanged);
			// 
			// groupBox6
			// 
			resources.ApplyResources(this.groupBox6, "groupBox6");
			this.groupBox6.Controls.Add(this.pithTypeCheckBox);
			this.groupBox6.Controls.Add(this.imagePictureBox);
			this.groupBox6.Controls.Add(this.pithTypeComboBox);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.TabStop = false;
			// 
			// pithTypeCheckBox
			// 
			resources.ApplyResources(this.pithTypeCheckBox, "pithTypeCheckBox");
			this.pithTypeCheckBox.Name = "pithTypeCheckBox";
			this.pithTypeCheckBox.UseVisualStyleBackColor = true;
			this.pithTypeCheckBox.CheckedChanged += new System.EventHandler(this.PithTypeCheckBox_CheckedChanged);
			// 
			// imagePictureBox
			// 
			resources.ApplyResources(this.imagePictureBox, "imagePictureBox");
			this.imagePictureBox.Name = "imagePictureBox";
			this.imagePictureBox.TabStop = false;
			// 
			// pithTypeComboBox
			// 
			resources.ApplyResources(this.pithTypeComboBox, "pithTypeComboBox");
			this.pithTypeComboBox.Name = "pithTypeComboBox";
			this.pithTypeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.pithTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.PithTypeComboBox_SelectedIndexChanged);
			// 
			// MappingDuctCtrlPan
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox6);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox2);
			this.Name = "MappingDuctCtrlPan";
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox6.ResumeLayout(false);
			this.groupBox6.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).EndInit();
			this.ResumeLayout(false);
		}

		public override void OnInitializeCtrl()
		{
			try
			{
				// Any exception while filling the item lists is swallowed, which can leave a combo
				// partly filled.
				this.SetComboBoxItem(this.boxWidthComboBox, "Pan.Width");
				this.SetComboBoxItem(this.boxHeightComboBox, "Pan.Height");
				this.SetComboBoxItem(this.boxDepthComboBox, "Pan.Depth");
				this.SetComboBoxItem(this.insulationThicknessComboBox, "Insulation");
				this.SetComboBoxItem(this.boxLevelHeightComboBox, "Pan.Length");

				string str;

				str = "吹出口";
				this.pithTypeComboBox.Items.Add(str);
				str = "吹出口(外気)";
				this.pithTypeComboBox.Items.Add(str);
				str = "吸込口";
				this.pithTypeComboBox.Items.Add(str);

				str = "内貼り";
				this.insulationTypeComboBox.Items.Add(str);
				str = "外貼り";
				this.insulationTypeComboBox.Items.Add(str);
			}
			catch
			{
			}

			GC.KeepAlive(this);
		}

		public override SettingsProvider GetSpotPartsParameters()
		{
			SettingsProvider prm = new SettingsProvider();
			string key;

			// The check boxes mean manual entry, so the stored auto-acquire flag is their inverse:
			// unchecked gives manual 1 and writes true.
			byte manual = this.pithTypeCheckBox.Checked == false ? (byte)1 : (byte)0;
			prm.set_Boolean("Parametric.給排の自動取得", manual != 0);

			// With no pith selection (index -1) the pith key is not written at all.
			if (this.pithTypeComboBox.SelectedIndex == 0)
			{
				prm.set_String("Parametric.給排", "吹出口");
			}
			else if (this.pithTypeComboBox.SelectedIndex == 1)
			{
				prm.set_String("Parametric.給排", "吹出口(外気)");
			}
			else if (this.pithTypeComboBox.SelectedIndex == 2)
			{
				prm.set_String("Parametric.給排", "吸込口");
			}
			key = "Parametric.略号";
			prm.set_String(key, this.partsSubSetCodeTextBox.Text);

			key = "Parametric.ボックスの有無";
			prm.set_Boolean(key, this.boxCheckBox.Checked);

			manual = this.boxSizeCheckBox.Checked == false ? (byte)1 : (byte)0;
			prm.set_Boolean("Parametric.ボックスサイズの自動取得", manual != 0);

			// The width box feeds the BL key and the height box feeds the BW key; IsValid and
			// UpdateParameters keep this same pairing.
			key = "Parametric.BL(長さ)";
			prm.set_Double(key, this.boxWidthComboBox.ValueDouble);

			key = "Parametric.BW(幅)";
			prm.set_Double(key, this.boxHeightComboBox.ValueDouble);

			key = "Parametric.BH(厚み)";
			prm.set_Double(key, this.boxDepthComboBox.ValueDouble);

			manual = this.boxLevelCheckBox.Checked == false ? (byte)1 : (byte)0;
			prm.set_Boolean("Parametric.ボックス位置の自動取得", manual != 0);

			key = "Parametric.LH(高さ)";
			prm.set_Double(key, this.boxLevelHeightComboBox.ValueDouble);

			// Any index other than 0, including -1 for no selection, is stored as outer
			// insulation.
			byte outwork = this.insulationTypeComboBox.SelectedIndex == 0 ? (byte)0 : (byte)1;
			prm.set_Boolean("Parametric.外貼り保温", outwork != 0);

			double thickness;
			// A cleared insulation check box is saved as thickness 0.0, which
			// SetSpotPartsParameters reads back as unchecked.
			if (this.insulationCheckBox.Checked)
			{
				thickness = this.insulationThicknessComboBox.ValueDouble;
			}
			else
			{
				thickness = 0.0;
			}
			prm.set_Double("Parametric.保温厚", thickness);
			
			GC.KeepAlive(this);

			return prm;
		}

		public override void SetSpotPartsParameters(SettingsProvider prm)
		{
			string key;

			// Each default is derived from the control's current state, so a missing key leaves
			// the check box as it is.
			byte manual = this.pithTypeCheckBox.Checked == false ? (byte)1 : (byte)0;
			this.pithTypeCheckBox.Checked = prm.GetBoolean("Parametric.給排の自動取得", manual != 0) == false;

			// A string that matches none of the three labels leaves the current combo selection
			// unchanged.
			string pit = prm.GetString("Parametric.給排", "吹出口");
			if (pit == "吹出口")
			{
				this.pithTypeComboBox.SelectedIndex = 0;
			}
			else if (pit == "吹出口(外気)")
			{
				this.pithTypeComboBox.SelectedIndex = 1;
			}
			else if (pit == "吸込口")
			{
				this.pithTypeComboBox.SelectedIndex = 2;
			}

			key = "Parametric.略号";
			this.partsSubSetCodeTextBox.Text = prm.GetString(key, this.partsSubSetCodeTextBox.Text);

			key = "Parametric.ボックスの有無";
			this.boxCheckBox.Checked = prm.GetBoolean(key, this.boxCheckBox.Checked);

			manual = this.boxSizeCheckBox.Checked == false ? (byte)1 : (byte)0;
			this.boxSizeCheckBox.Checked = prm.GetBoolean("Parametric.ボックスサイズの自動取得", manual != 0) == false;

			key = "Parametric.BL(長さ)";
			this.boxWidthComboBox.ValueDouble = prm.GetDouble(key, this.boxWidthComboBox.ValueDouble);

			key = "Parametric.BW(幅)";
			this.boxHeightComboBox.ValueDouble = prm.GetDouble(key, this.boxHeightComboBox.ValueDouble);

			key = "Parametric.BH(厚み)";
			this.boxDepthComboBox.ValueDouble = prm.GetDouble(key, this.boxDepthComboBox.ValueDouble);

			manual = this.boxLevelCheckBox.Checked == false ? (byte)1 : (byte)0;
			this.boxLevelCheckBox.Checked = prm.GetBoolean("Parametric.ボックス位置の自動取得", manual != 0) == false;

			key = "Parametric.LH(高さ)";
			this.boxLevelHeightComboBox.ValueDouble = prm.GetDouble(key, this.boxLevelHeightComboBox.ValueDouble);

			// A missing key reads as false and selects index 0.
			int outwork = prm.GetBoolean("Parametric.外貼り保温", false) ? 1 : 0;
			this.insulationTypeComboBox.SelectedIndex = outwork;

			key = "Parametric.保温厚";
			this.insulationThicknessComboBox.ValueDouble = prm.GetDouble(key, this.insulationThicknessComboBox.ValueDouble);
			// The insulation check box is derived from the thickness. For example, 25.0 checks it,
			// while 0.0 or a negative value clears it.
			if (0.0 < this.insulationThicknessComboBox.ValueDouble)
			{
				this.insulationCheckBox.Checked = true;
			}
			else
			{
				this.insulationCheckBox.Checked = false;
			}
			
			GC.KeepAlive(this);
		}

		public override PartsItem GetPartsItem()
		{
			// Returns the first selected entry, or null when nothing is selected or that entry is
			// not a PartsItem.
			if (this.partsListBox.SelectedItems.Count == 0)
			{
				return null;
			}

			PartsItem partsItem = this.partsListBox.SelectedItems[0] as PartsItem;

			GC.KeepAlive(this);

			return partsItem;
		}

		/// <summary>
		/// partsItem must not be null. Returns true only when an entry whose PartsID matches is
		/// found in the rebuilt list.
		/// </summary>
		public override bool SetPartsItem(PartsItem partsItem)
		{
			int count;
			PartsID partsID;

			partsID = partsItem.PartsID;
			if (partsID != null)
			{
				// Changing Checked raises RadioButton_CheckedChanged, which rebuilds the list from
				// the matching folder before the search below runs.
				this.epRadioButton.Checked = partsID.IsEqualFolder(PartsID.GetPanRectPartsID());
				byte cpChecked = this.epRadioButton.Checked ? (byte)0 : (byte)1;
				this.cpRadioButton.Checked = cpChecked != 0;

				for (count = 0; count < this.partsListBox.Items.Count; count++)
				{
					if (partsID.IsEqual((this.partsListBox.Items[count] as PartsItem).PartsID))
					{
						this.partsListBox.SelectedIndex = count;

						GC.KeepAlive(this);

						return true;
					}
				}
			}

			return false;
		}

		public override void AcquireParameters(string prmKey)
		{
			int parts;

			string key;

			key = "PithManual";
			this.pithTypeCheckBox.Checked = Parameters.GetBoolean(prmKey + key, false);

			key = "PithType";
			int index = Parameters.GetInt32(prmKey + key, 0);
			if (0 <= index && index < this.pithTypeComboBox.Items.Count)
			{
				this.pithTypeComboBox.SelectedIndex = index;
			}

			key = "SubSetCode.EP";
			// The codes are loaded before the radio buttons are set so that the list rebuild below
			// shows the stored code rather than the item's default.
			this.subSetCodeEP = Parameters.GetString(prmKey + key, null);
			key = "SubSetCode.CP";
			this.subSetCodeCP = Parameters.GetString(prmKey + key, null);

			key = "radio0";
			this.epRadioButton.Checked = Parameters.GetBoolean(prmKey + key, true);
			byte cpChecked = this.epRadioButton.Checked ? (byte)0 : (byte)1;
			this.cpRadioButton.Checked = cpChecked != 0;

			// The handlers are called explicitly because epRadioButton starts checked, so setting
			// it to true again raises no event. Only the checked sender does any work, so the list
			// is rebuilt once.
			this.RadioButton_CheckedChanged(this.epRadioButton, null);
			this.RadioButton_CheckedChanged(this.cpRadioButton, null);

			key = "list";
			parts = Parameters.GetInt32(prmKey + key, -1);
			// Setting SelectedIndex runs PartsListBox_SelectedIndexChanged, which writes the
			// computed default box sizes. The saved sizes are applied only after that, so they
			// win.
			if (parts != -1 && parts < this.partsListBox.Items.Count)
			{
				this.partsListBox.SelectedIndex = parts;

				key = "BoxWidth";
				this.boxWidthComboBox.ValueDouble = Parameters.GetDouble(prmKey + key, this.boxWidthComboBox.ValueDouble);

				key = "BoxHeight";
				this.boxHeightComboBox.ValueDouble = Parameters.GetDouble(prmKey + key, this.boxHeightComboBox.ValueDouble);

				key = "BoxDepth";
				this.boxDepthComboBox.ValueDouble = Parameters.GetDouble(prmKey + key, this.boxDepthComboBox.ValueDouble);

				key = "BoxLevelHeight";
				this.boxLevelHeightComboBox.ValueDouble = Parameters.GetDouble(prmKey + key, this.boxLevelHeightComboBox.ValueDouble);
			}
			else if (0 < this.partsListBox.Items.Count)
			{
				// An empty list is left with no selection.
				this.partsListBox.SelectedIndex = 0;
			}

			key = "Insulation";
			this.insulationCheckBox.Checked = Parameters.GetBoolean(prmKey + key, true);

			key = "InsulationThickness";
			this.insulationThicknessComboBox.ValueDouble = Parameters.GetDouble(prmKey + key, this.insulationThicknessComboBox.ValueDouble);

			key = "InsulationType";
			this.insulationTypeComboBox.SelectedIndex = Parameters.GetInt32(prmKey + key, 0);

			key = "Box";
			this.boxCheckBox.Checked = Parameters.GetBoolean(prmKey + key, false);

			key = "BoxSizeManual";
			this.boxSizeCheckBox.Checked = Parameters.GetBoolean(prmKey + key, false);

			key = "BoxLevelManual";
			this.boxLevelCheckBox.Checked = Parameters.GetBoolean(prmKey + key, false);

			// Syncs the Enabled states, because the Checked setters above raise no events when a
			// value is unchanged.
			this.PithTypeCheckBox_CheckedChanged(this, null);
			this.BoxCheckBox_CheckedChanged(this, null);
		}

		public override void UpdateParameters(string prmKey)
		{
			string key;

			key = "PithManual";
			Parameters.set_Boolean(prmKey + key, this.pithTypeCheckBox.Checked);

			key = "PithType";
			Parameters.set_Int32(prmKey + key, this.pithTypeComboBox.SelectedIndex);

			key = "radio0";
			Parameters.set_Boolean(prmKey + key, this.epRadioButton.Checked);

			key = "list";
			Parameters.set_Int32(prmKey + key, this.partsListBox.SelectedIndex);

			key = "BoxHeight";
			Parameters.set_Double(prmKey + key, this.boxHeightComboBox.ValueDouble);

			key = "BoxWidth";
			Parameters.set_Double(prmKey + key, this.boxWidthComboBox.ValueDouble);

			key = "BoxDepth";
			Parameters.set_Double(prmKey + key, this.boxDepthComboBox.ValueDouble);

			key = "Insulation";
			Parameters.set_Boolean(prmKey + key, this.insulationCheckBox.Checked);

			key = "InsulationThickness";
			Parameters.set_Double(prmKey + key, this.insulationThicknessComboBox.ValueDouble);

			key = "InsulationType";
			Parameters.set_Int32(prmKey + key, this.insulationTypeComboBox.SelectedIndex);

			key = "Box";
			Parameters.set_Boolean(prmKey + key, this.boxCheckBox.Checked);

			key = "BoxSizeManual";
			Parameters.set_Boolean(prmKey + key, this.boxSizeCheckBox.Checked);

			key = "BoxLevelManual";
			Parameters.set_Boolean(prmKey + key, this.boxLevelCheckBox.Checked);

			key = "BoxLevelHeight";
			Parameters.set_Double(prmKey + key, this.boxLevelHeightComboBox.ValueDouble);

			// Captures the text box into the code for the active mode before saving. A mode whose
			// code was never set is not written, so its earlier saved value stays.
			if (this.epRadioButton.Checked)
			{
				this.subSetCodeEP = this.partsSubSetCodeTextBox.Text;
			}
			else
			{
				this.subSetCodeCP = this.partsSubSetCodeTextBox.Text;
			}

			if (this.subSetCodeEP != null)
			{
				string s = this.subSetCodeEP;
				key = "SubSetCode.EP";
				Parameters.set_String(prmKey + key, s);
			}

			if (this.subSetCodeCP != null)
			{
				string s = this.subSetCodeCP;
				key = "SubSetCode.CP";
				Parameters.set_String(prmKey + key, s);
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// コントロールの内容をチェツクする。
		/// </summary>
		public override StringCollection IsValid()
		{
			StringCollection str = new StringCollection();

			// Box fields are checked only when the box is enabled, so an unchecked box always
			// returns an empty collection. Sizes must be at least 1.0, while the level and
			// thickness only need to be above 0.0.
			if (this.boxCheckBox.Checked)
			{
				if (string.IsNullOrEmpty(this.boxHeightComboBox.Text) || this.boxHeightComboBox.ValueDouble < 1.0)
				{
					str.Add("BW(幅)");
				}
				if (string.IsNullOrEmpty(this.boxWidthComboBox.Text) || this.boxWidthComboBox.ValueDouble < 1.0)
				{
					str.Add("BL(長さ)");
				}
				if (string.IsNullOrEmpty(this.boxDepthComboBox.Text) || this.boxDepthComboBox.ValueDouble < 1.0)
				{
					str.Add("BH(厚み)");
				}
				if (string.IsNullOrEmpty(this.boxLevelHeightComboBox.Text) || this.boxLevelHeightComboBox.ValueDouble <= 0.0)
				{
					str.Add("LH(高さ)");
				}

				if (this.insulationCheckBox.Checked)
				{
					if (string.IsNullOrEmpty(this.insulationThicknessComboBox.Text) || this.insulationThicknessComboBox.ValueDouble <= 0.0)
					{
						str.Add("保温");
					}
				}
			}	

			GC.KeepAlive(this);

			return str;
		}

		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// All controls go into group 0, in this order, which sets the order the Enter key
			// moves through them.
			list.Add(this.pithTypeComboBox, 0);
			list.Add(this.partsSubSetCodeTextBox, 0);
			list.Add(this.boxHeightComboBox, 0);
			list.Add(this.boxWidthComboBox, 0);
			list.Add(this.boxDepthComboBox, 0);
			list.Add(this.boxLevelHeightComboBox, 0);
			list.Add(this.insulationTypeComboBox, 0);
			list.Add(this.insulationThicknessComboBox, 0);

			GC.KeepAlive(this);
		}

		void PithTypeCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			// Checked means a manual pith choice, so the combo and its preview image are enabled
			// only then.
			this.pithTypeComboBox.Enabled = this.pithTypeCheckBox.Checked;
			this.imagePictureBox.Enabled = this.pithTypeCheckBox.Checked;

			GC.KeepAlive(this);
		}

		void PithTypeComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			string s = "DiffuserMark";
			// The image key is the prefix plus the selected index. For example, index 2 gives
			// "DiffuserMark2", and no selection gives "DiffuserMark-1".
			this.imagePictureBox.Image = Application.OtherImages[s + this.pithTypeComboBox.SelectedIndex];

			GC.KeepAlive(this);
		}

		void RadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// Switching modes raises this event for both buttons, and the one being unchecked is
			// ignored so the list is rebuilt only once.
			if (sender is RadioButton && ((RadioButton)sender).Checked)
			{
				this.partsListBox.Items.Clear();

				PartsID partsID;

				if (this.epRadioButton.Checked)
				{
					partsID = PartsID.GetPanRectPartsID();
				}
				else
				{
					partsID = PartsID.GetPanCirclePartsID();
				}

				SpotPartsTreeLanguage lang = this.SelectedLanguage;
				// The folder ID is switched to the selected language only when that language
				// differs from the application default.
				if (lang != ValleLia.Application.SpotPartsTreeDefaultLanguage)
				{
					partsID = partsID.GetPartsIDByLanguage(lang);
				}

				PartsFolder partsFolder = PartsCache.GetPartsFolder(this.Database, partsID);
				if (partsFolder != null)
				{
					foreach (string itemID in partsFolder.ItemIDs)
					{
						PartsItem partsItem = partsFolder.GetPartsItem(itemID);
						if (partsItem != null)
						{
							this.partsListBox.Items.Add(partsItem);
						}
					}
					if (0 < this.partsListBox.Items.Count)
					{
						// Selecting the first item raises PartsListBox_SelectedIndexChanged, which
						// recomputes the box sizes for the new list.
						this.partsListBox.SelectedIndex = 0;
					}
				}

				PartsItem selectedItem = this.GetPartsItem();

				if (this.epRadioButton.Checked)
				{
					// The code of the mode being left is saved before the other mode's code is
					// shown. When a mode has no code yet, it takes the selected item's property;
					// if there is no item either, the text box receives null.
					if (this.radioButtonSelectIndex == 1)
					{
						this.subSetCodeCP = this.partsSubSetCodeTextBox.Text;
					}
					if (this.subSetCodeEP == null && selectedItem != null)
					{
						this.subSetCodeEP = selectedItem.GetPropertyValue("略号");
					}
					this.partsSubSetCodeTextBox.Text = this.subSetCodeEP;
					this.radioButtonSelectIndex = 0;
				}
				else
				{
					if (this.radioButtonSelectIndex == 0)
					{
						this.subSetCodeEP = this.partsSubSetCodeTextBox.Text;
					}
					if (this.subSetCodeCP == null && selectedItem != null)
					{
						this.subSetCodeCP = selectedItem.GetPropertyValue("略号");
					}
					this.partsSubSetCodeTextBox.Text = this.subSetCodeCP;
					this.radioButtonSelectIndex = 1;
				}
			}
			else
			{
				GC.KeepAlive(this);
			}
		}
		
		void BoxCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			bool sizeFlag = this.boxCheckBox.Checked;
			// Size and level fields are editable only when the box is on and their own manual
			// check box is checked. Insulation editing needs both the box and the insulation check
			// box.
			bool manualSizeFlag = this.boxCheckBox.Checked && this.boxSizeCheckBox.Checked;
			bool manualLevelFlag = this.boxCheckBox.Checked && this.boxLevelCheckBox.Checked;

			this.boxSizeCheckBox.Enabled = sizeFlag;
			this.boxLevelCheckBox.Enabled = sizeFlag;
			this.boxLevelHeightComboBox.Enabled = manualLevelFlag;
			this.boxWidthComboBox.Enabled = manualSizeFlag;

			this.insulationCheckBox.Enabled = sizeFlag;
			this.insulationTypeComboBox.Enabled = this.insulationCheckBox.Checked && sizeFlag;
			this.insulationThicknessComboBox.Enabled = this.insulationCheckBox.Checked && sizeFlag;

			this.boxDepthComboBox.Enabled = manualSizeFlag;
			this.boxHeightComboBox.Enabled = manualSizeFlag;

			GC.KeepAlive(this);
		}

		void BoxSizeCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			this.BoxCheckBox_CheckedChanged(sender, e);
		}

		void BoxLevelCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			this.BoxCheckBox_CheckedChanged(sender, e);
		}

		void InsulationCheckBox_CheckedChanged(object sender, System.EventArgs e)
		{
			this.insulationThicknessComboBox.Enabled = this.boxCheckBox.Checked & this.insulationCheckBox.Checked;
			this.insulationTypeComboBox.Enabled = this.boxCheckBox.Checked & this.insulationCheckBox.Checked;

			GC.KeepAlive(this);
		}

		void PartsListBox_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.partsListBox.SelectedItems.Count == 0)
			{
				GC.KeepAlive(this);

				return;
			}

			PartsItem partsItem = this.GetPartsItem();
			if (partsItem != null)
			{
				// dK is the number in the item ID with leading '#' removed, times ten. These
				// defaults overwrite the box fields even when manual size is checked.
				double dK = StringConvert.ToDouble(partsItem.ItemID.TrimStart(new char[] { '#' })) * 10.0;
				// EP example: for "#15", dK is 150, so the width and height are 300, the depth is
				// 250, and the level is 200 because 150 is below 200. For "#25", the width and
				// height are 500, the depth is 450, and the level is 250.
				if (this.epRadioButton.Checked)
				{
					double size = dK * 2.0;
					this.boxWidthComboBox.ValueDouble = size;
					this.boxHeightComboBox.ValueDouble = size;
					this.boxDepthComboBox.ValueDouble = size - 50.0;
					int levelHeight;
					if (dK < 200.0)
					{
						levelHeight = 200;
					}
					else
					{
						levelHeight = 250;
					}
					this.boxLevelHeightComboBox.ValueDouble = levelHeight;
				}
				else
				{
					// CP example: for "#15", dK is 150, so the width and height are 350, the depth
					// is 300, and the level is always 250.
					double size = dK + 200.0;
					this.boxWidthComboBox.ValueDouble = size;
					this.boxHeightComboBox.ValueDouble = size;
					this.boxDepthComboBox.ValueDouble = dK + 150.0;
					this.boxLevelHeightComboBox.ValueDouble = 250.0;
				}
			}
			
			GC.KeepAlive(this);
		}
	}
}
