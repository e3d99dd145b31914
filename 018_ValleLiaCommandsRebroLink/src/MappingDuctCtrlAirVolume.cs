/*
 * Provides the panel for an air-volume duct part. A check box picks automatic or manual size, and
 * two numeric combo boxes hold the width and height. The combo boxes are enabled only while the
 * box is checked, so each method that sets the check box in code then calls
 * SizeCheckBox_CheckedChanged itself. Values move to and from a SettingsProvider for spot parts,
 * to and from the shared Parameters under a key prefix, and into a PartsItem.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

namespace ValleLia.Commands.RebroLink
{
	public class MappingDuctCtrlAirVolume : MappingPartsControl, Forms.IMoveFocusByEnterKey
	{
		#region 画面部品

		private GroupBox groupBox3;
		private Forms.Controls.ComboBoxWithHeadline bwComboBox;
		private Forms.Controls.ComboBoxWithHeadline bhComboBox;
		private CheckBox sizeCheckBox;
		private Container components;

		#endregion

		public MappingDuctCtrlAirVolume() : base()
		{
			this.InitializeComponent();

			DpiHelper.SetupDefaultFont(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MappingDuctCtrlAirVolume));
			this.groupBox3 = new GroupBox();
			this.sizeCheckBox = new CheckBox();
			this.bwComboBox = new Forms.Controls.ComboBoxWithHeadline();
			this.bhComboBox = new Forms.Controls.ComboBoxWithHeadline();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.sizeCheckBox);
			this.groupBox3.Controls.Add(this.bwComboBox);
			this.groupBox3.Controls.Add(this.bhComboBox);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// sizeCheckBox
			// 
			resources.ApplyResources(this.sizeCheckBox, "sizeCheckBox");
			this.sizeCheckBox.Name = "sizeCheckBox";
			this.sizeCheckBox.UseVisualStyleBackColor = true;
			this.sizeCheckBox.CheckedChanged += new EventHandler(this.SizeCheckBox_CheckedChanged);
			// 
			// bwComboBox
			// 
			resources.ApplyResources(this.bwComboBox, "bwComboBox");
			this.bwComboBox.Name = "bwComboBox";
			this.bwComboBox.ValueType = Forms.Controls.ValueType.Double;
			// 
			// bhComboBox
			// 
			resources.ApplyResources(this.bhComboBox, "bhComboBox");
			this.bhComboBox.Name = "bhComboBox";
			this.bhComboBox.ValueType = Forms.Controls.ValueType.Double;
			// 
			// MappingDuctCtrlAirVolume
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox3);
			this.Name = "MappingDuctCtrlAirVolume";
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ResumeLayout(false);
		}

		#region 画面プロパティ

		public bool AirVolumeSizeManual
		{
			get { return this.sizeCheckBox.Checked; }
			set { this.sizeCheckBox.Checked = value; }
		}

		public double AirVolumeBW
		{
			get { return this.bwComboBox.ValueDouble; }
			set { this.bwComboBox.ValueDouble = value; }
		}

		public double AirVolumeBH
		{
			get { return this.bhComboBox.ValueDouble; }
			set { this.bhComboBox.ValueDouble = value; }
		}

		#endregion

		#region MappingPartsControl

		public override void OnInitializeCtrl()
		{
			this.AirVolumeSizeManual = false;
			this.SetComboBoxItem(this.bwComboBox, "AirVolume.Width", 500.0);
			this.SetComboBoxItem(this.bhComboBox, "AirVolume.Height", 400.0);

			// Called directly because setting Checked to the value it already has raises no
			// CheckedChanged, which would leave the combo boxes' enabled state out of step.
			this.SizeCheckBox_CheckedChanged(this, null);
		}

		public override SettingsProvider GetSpotPartsParameters()
		{
			SettingsProvider param = new SettingsProvider();

			// The key holds an automatic-size flag, so it is stored as the inverse of the manual
			// check box.
			param.set_Boolean("Parametric.サイズの自動取得", !this.AirVolumeSizeManual);
			param.set_Double("Parametric.BW(幅)", this.AirVolumeBW);
			param.set_Double("Parametric.BH(厚み)", this.AirVolumeBH);

			return param;
		}

		public override void SetSpotPartsParameters(SettingsProvider @params)
		{
			// Both the default and the result are inverted because the key means automatic size;
			// with no stored value the current manual state is kept.
			this.AirVolumeSizeManual = !@params.GetBoolean("Parametric.サイズの自動取得", !this.AirVolumeSizeManual);
			this.AirVolumeBW = @params.GetDouble("Parametric.BW(幅)", this.AirVolumeBW);
			this.AirVolumeBH = @params.GetDouble("Parametric.BH(厚み)", this.AirVolumeBH);

			this.SizeCheckBox_CheckedChanged(this, null);
		}

		public override PartsItem GetPartsItem()
		{
			// Width comes before height in the argument array.
			List<double> args = new List<double> { this.bwComboBox.ValueDouble, this.bhComboBox.ValueDouble };
			return MappingPartsControl.GetPartsItem(this.GetPartsFolder(), args.ToArray());
		}

		#endregion

		#region パラメータ取得・保存

		public override void AcquireParameters(string prmKey)
		{
			// Unlike the spot-part key, this flag is stored as manual, without inversion.
			this.AirVolumeSizeManual = Parameters.GetBoolean(prmKey + "AirVolumeSizeManual", this.AirVolumeSizeManual);
			this.AirVolumeBW = Parameters.GetDouble(prmKey + "Width", this.AirVolumeBW);
			this.AirVolumeBH = Parameters.GetDouble(prmKey + "Height", this.AirVolumeBH);

			this.SizeCheckBox_CheckedChanged(this, null);
		}

		public override void UpdateParameters(string prmKey)
		{
			Parameters.set_Boolean(prmKey + "AirVolumeSizeManual", this.AirVolumeSizeManual);
			Parameters.set_Double(prmKey + "Width", this.AirVolumeBW);
			Parameters.set_Double(prmKey + "Height", this.AirVolumeBH);
		}

		#endregion

		#region カスタムイベント

		public virtual void MoveFocusByEnterKey(Forms.MoveFocusByEnterKeyGroupList list)
		{
			// Both combo boxes join group 0, and the check box is left out of the Enter-key order.
			list.Add(this.bwComboBox, 0);
			list.Add(this.bhComboBox, 0);
		}

		private void SizeCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Unchecked disables both boxes, but GetSpotPartsParameters and GetPartsItem still
			// read their values.
			this.bwComboBox.Enabled = this.AirVolumeSizeManual;
			this.bhComboBox.Enabled = this.AirVolumeSizeManual;
		}

		#endregion
	}
}
