/*
 * A WinForms panel for a round duct part: it edits diameter D1, an optional second diameter D2, a
 * length, and plane and height alignment with their offsets. Values come in either from saved
 * application parameters through AcquireParameters or from a SettingsProvider through
 * SetSpotPartsParameters. They go out through GetSpotPartsParameters, UpdateParameters and
 * GetPartsItem. In connect mode (the entity radio button), SelectedEntity and then
 * SelectedConnectPoints fill a shared ductParam from the picked ducts and points. The checked
 * state of checkBoxD2 decides throughout whether D2 is used or D1 is mirrored to the second end,
 * and UpdateEnabled keeps control states consistent after every change.
 */
using Label = System.Windows.Forms.Label;
namespace ValleLia.Commands.Parts
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;
	using System.Windows.Forms;
	using ValleLia.Databases;
	using ValleLia.Entities.Facility;
	using ValleLia.Forms;
	using ValleLia.Forms.Controls;
	using ValleLia.Math;
	using ValleLia.Tools;
	using CheckBox = System.Windows.Forms.CheckBox;
	using Label = System.Windows.Forms.Label;
	using RadioButton = System.Windows.Forms.RadioButton;
	/// <summary>
	/// Fills in the SpotPartsControl hooks for a circle-shaped duct; width and height are always
	/// written with the same diameter value.
	/// </summary>
	public class DuctCtrlCircleCanvas : SpotPartsControl, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Builds the control tree, with layout and text taken from the resource file. Point mode
		/// and both Center alignment buttons start checked. All six alignment buttons share
		/// radioButtonArrange_CheckedChanged, and all five combo boxes hold Length values.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCircleCanvas));
			this.comboBoxD1 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxD2 = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.checkBoxD2 = new System.Windows.Forms.CheckBox();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.radioButtonEntity = new System.Windows.Forms.RadioButton();
			this.radioButtonPoint = new System.Windows.Forms.RadioButton();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.panelArrangeSection = new System.Windows.Forms.Panel();
			this.radioButtonArrangeSectionLower = new System.Windows.Forms.RadioButton();
			this.radioButtonArrangeSectionUpper = new System.Windows.Forms.RadioButton();
			this.labelArrangeSection = new System.Windows.Forms.Label();
			this.radioButtonArrangeSectionCenter = new System.Windows.Forms.RadioButton();
			this.comboBoxOffsetZ = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.panelArrangePlane = new System.Windows.Forms.Panel();
			this.labelArrangePlane = new System.Windows.Forms.Label();
			this.radioButtonArrangePlaneRight = new System.Windows.Forms.RadioButton();
			this.radioButtonArrangePlaneLeft = new System.Windows.Forms.RadioButton();
			this.radioButtonArrangePlaneCenter = new System.Windows.Forms.RadioButton();
			this.comboBoxOffsetY = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox1.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.panelArrangeSection.SuspendLayout();
			this.panelArrangePlane.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxD1
			// 
			resources.ApplyResources(this.comboBoxD1, "comboBoxD1");
			this.comboBoxD1.Name = "comboBoxD1";
			this.comboBoxD1.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// comboBoxD2
			// 
			resources.ApplyResources(this.comboBoxD2, "comboBoxD2");
			this.comboBoxD2.Name = "comboBoxD2";
			this.comboBoxD2.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.comboBoxD1);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.comboBoxD2);
			this.groupBox2.Controls.Add(this.checkBoxD2);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// checkBoxD2
			// 
			resources.ApplyResources(this.checkBoxD2, "checkBoxD2");
			this.checkBoxD2.Name = "checkBoxD2";
			this.checkBoxD2.UseVisualStyleBackColor = true;
			this.checkBoxD2.CheckedChanged += new System.EventHandler(this.checkBoxD2_CheckedChanged);
			// 
			// groupBox
			// 
			resources.ApplyResources(this.groupBox, "groupBox");
			this.groupBox.Controls.Add(this.radioButtonEntity);
			this.groupBox.Controls.Add(this.radioButtonPoint);
			this.groupBox.Name = "groupBox";
			this.groupBox.TabStop = false;
			// 
			// radioButtonEntity
			// 
			resources.ApplyResources(this.radioButtonEntity, "radioButtonEntity");
			this.radioButtonEntity.Name = "radioButtonEntity";
			this.radioButtonEntity.UseVisualStyleBackColor = true;
			this.radioButtonEntity.CheckedChanged += new System.EventHandler(this.radioButtonEntity_CheckedChanged);
			// 
			// radioButtonPoint
			// 
			resources.ApplyResources(this.radioButtonPoint, "radioButtonPoint");
			this.radioButtonPoint.Checked = true;
			this.radioButtonPoint.Name = "radioButtonPoint";
			this.radioButtonPoint.TabStop = true;
			this.radioButtonPoint.UseVisualStyleBackColor = true;
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.panelArrangeSection);
			this.groupBox3.Controls.Add(this.panelArrangePlane);
			this.groupBox3.Controls.Add(this.comboBoxLength);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// panelArrangeSection
			// 
			resources.ApplyResources(this.panelArrangeSection, "panelArrangeSection");
			this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionLower);
			this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionUpper);
			this.panelArrangeSection.Controls.Add(this.labelArrangeSection);
			this.panelArrangeSection.Controls.Add(this.radioButtonArrangeSectionCenter);
			this.panelArrangeSection.Controls.Add(this.comboBoxOffsetZ);
			this.panelArrangeSection.Name = "panelArrangeSection";
			// 
			// radioButtonArrangeSectionLower
			// 
			resources.ApplyResources(this.radioButtonArrangeSectionLower, "radioButtonArrangeSectionLower");
			this.radioButtonArrangeSectionLower.Name = "radioButtonArrangeSectionLower";
			this.radioButtonArrangeSectionLower.UseVisualStyleBackColor = true;
			this.radioButtonArrangeSectionLower.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
			// 
			// radioButtonArrangeSectionUpper
			// 
			resources.ApplyResources(this.radioButtonArrangeSectionUpper, "radioButtonArrangeSectionUpper");
			this.radioButtonArrangeSectionUpper.Name = "radioButtonArrangeSectionUpper";
			this.radioButtonArrangeSectionUpper.UseVisualStyleBackColor = true;
			this.radioButtonArrangeSectionUpper.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
			// 
			// labelArrangeSection
			// 
			resources.ApplyResources(this.labelArrangeSection, "labelArrangeSection");
			this.labelArrangeSection.Name = "labelArrangeSection";
			// 
			// radioButtonArrangeSectionCenter
			// 
			resources.ApplyResources(this.radioButtonArrangeSectionCenter, "radioButtonArrangeSectionCenter");
			this.radioButtonArrangeSectionCenter.Checked = true;
			this.radioButtonArrangeSectionCenter.Name = "radioButtonArrangeSectionCenter";
			this.radioButtonArrangeSectionCenter.TabStop = true;
			this.radioButtonArrangeSectionCenter.UseVisualStyleBackColor = true;
			this.radioButtonArrangeSectionCenter.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
			// 
			// comboBoxOffsetZ
			// 
			resources.ApplyResources(this.comboBoxOffsetZ, "comboBoxOffsetZ");
			this.comboBoxOffsetZ.Name = "comboBoxOffsetZ";
			this.comboBoxOffsetZ.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// panelArrangePlane
			// 
			resources.ApplyResources(this.panelArrangePlane, "panelArrangePlane");
			this.panelArrangePlane.Controls.Add(this.labelArrangePlane);
			this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneRight);
			this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneLeft);
			this.panelArrangePlane.Controls.Add(this.radioButtonArrangePlaneCenter);
			this.panelArrangePlane.Controls.Add(this.comboBoxOffsetY);
			this.panelArrangePlane.Name = "panelArrangePlane";
			// 
			// labelArrangePlane
			// 
			resources.ApplyResources(this.labelArrangePlane, "labelArrangePlane");
			this.labelArrangePlane.Name = "labelArrangePlane";
			// 
			// radioButtonArrangePlaneRight
			// 
			resources.ApplyResources(this.radioButtonArrangePlaneRight, "radioButtonArrangePlaneRight");
			this.radioButtonArrangePlaneRight.Name = "radioButtonArrangePlaneRight";
			this.radioButtonArrangePlaneRight.UseVisualStyleBackColor = true;
			this.radioButtonArrangePlaneRight.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
			// 
			// radioButtonArrangePlaneLeft
			// 
			resources.ApplyResources(this.radioButtonArrangePlaneLeft, "radioButtonArrangePlaneLeft");
			this.radioButtonArrangePlaneLeft.Name = "radioButtonArrangePlaneLeft";
			this.radioButtonArrangePlaneLeft.UseVisualStyleBackColor = true;
			this.radioButtonArrangePlaneLeft.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
			// 
			// radioButtonArrangePlaneCenter
			// 
			resources.ApplyResources(this.radioButtonArrangePlaneCenter, "radioButtonArrangePlaneCenter");
			this.radioButtonArrangePlaneCenter.Checked = true;
			this.radioButtonArrangePlaneCenter.Name = "radioButtonArrangePlaneCenter";
			this.radioButtonArrangePlaneCenter.TabStop = true;
			this.radioButtonArrangePlaneCenter.UseVisualStyleBackColor = true;
			this.radioButtonArrangePlaneCenter.CheckedChanged += new System.EventHandler(this.radioButtonArrange_CheckedChanged);
			// 
			// comboBoxOffsetY
			// 
			resources.ApplyResources(this.comboBoxOffsetY, "comboBoxOffsetY");
			this.comboBoxOffsetY.Name = "comboBoxOffsetY";
			this.comboBoxOffsetY.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// comboBoxLength
			// 
			resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
			this.comboBoxLength.Name = "comboBoxLength";
			this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Length;
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Name = "DuctCtrlCircleCanvas";
			this.groupBox1.ResumeLayout(false);
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			this.groupBox.ResumeLayout(false);
			this.groupBox.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.panelArrangeSection.ResumeLayout(false);
			this.panelArrangeSection.PerformLayout();
			this.panelArrangePlane.ResumeLayout(false);
			this.panelArrangePlane.PerformLayout();
			this.ResumeLayout(false);
		}
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			// The components container is released only on an explicit dispose, not when called
			// from a finalizer.
			if (disposing && this.components != null)
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
		private ComboBoxWithHeadline comboBoxD1;
		private ComboBoxWithHeadline comboBoxD2;
		private GroupBox groupBox1;
		private GroupBox groupBox2;
		private GroupBox groupBox;
		private RadioButton radioButtonEntity;
		private RadioButton radioButtonPoint;
		private CheckBox checkBoxD2;
		private GroupBox groupBox3;
		private Panel panelArrangeSection;
		private RadioButton radioButtonArrangeSectionLower;
		private RadioButton radioButtonArrangeSectionUpper;
		private Label labelArrangeSection;
		private RadioButton radioButtonArrangeSectionCenter;
		private ComboBoxWithHeadline comboBoxOffsetZ;
		private Panel panelArrangePlane;
		private Label labelArrangePlane;
		private RadioButton radioButtonArrangePlaneRight;
		private RadioButton radioButtonArrangePlaneLeft;
		private RadioButton radioButtonArrangePlaneCenter;
		private ComboBoxWithHeadline comboBoxOffsetY;
		private ComboBoxWithHeadline comboBoxLength;
		private IContainer components = null;
		/// <summary>
		/// Both flags are read only by IsTypeRect.
		/// </summary>
		private bool HopperTypeChanged;
		private bool RectCircleHopper = false;
		public DuctCtrlCircleCanvas()
		{
			// If InitializeComponent or the font setup throws, the finally block disposes the
			// half-built control before the exception propagates.
			bool constructed = false;
			try
			{
				this.InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);
				constructed = true;
			}
			finally
			{
				if (!constructed)
				{
					base.Dispose(true);
				}
			}
		}


		/// <summary>
		/// Locks the point/entity choice in edit mode, fills the drop-down lists, and loads the
		/// alignment button images. Any exception here is swallowed, so the steps after the one
		/// that threw are skipped without notice.
		/// </summary>
		public override void OnInitializeCtrl()
		{
			try
			{
				if (this.Arg.IsEdit)
				{
					this.radioButtonPoint.Enabled = false;
					this.radioButtonEntity.Enabled = false;
				}
				// Each diameter box gets two item lists, loaded one after the other.
				SetComboBoxItem(this.comboBoxD1, "Spiral.Diameter");
				SetComboBoxItem(this.comboBoxD1, "Spiral.Diameter2");
				SetComboBoxItem(this.comboBoxD2, "Spiral.Diameter");
				SetComboBoxItem(this.comboBoxD2, "Spiral.Diameter2");
				SetComboBoxItem(this.comboBoxLength, "Canvas.Length");
				SetComboBoxItem(this.comboBoxOffsetY, "Spiral.OffsetY");
				SetComboBoxItem(this.comboBoxOffsetZ, "Spiral.OffsetZ");
				// Besides the mode buttons, edit mode also disables both alignment panels, so a
				// placed part's alignment can't be changed.
				if (this.Arg.IsEdit)
				{
					this.radioButtonPoint.Enabled = false;
					this.radioButtonEntity.Enabled = false;
					this.panelArrangePlane.Enabled = false;
					this.panelArrangeSection.Enabled = false;
				}
				// Image keys take the form "Cmd.Parts." + Name + "." + suffix; with the designer
				// Name this gives "Cmd.Parts.DuctCtrlCircleCanvas.ArrangePlaneCenter".
				string text = "Cmd.Parts." + this.Name + ".";
				string planeCenterImage = "ArrangePlaneCenter";
				this.radioButtonArrangePlaneCenter.Image = ValleLia.Application.SmallImages[text + planeCenterImage];
				string planeLeftImage = "ArrangePlaneLeft";
				this.radioButtonArrangePlaneLeft.Image = ValleLia.Application.SmallImages[text + planeLeftImage];
				string planeRightImage = "ArrangePlaneRight";
				this.radioButtonArrangePlaneRight.Image = ValleLia.Application.SmallImages[text + planeRightImage];
				string sectionCenterImage = "ArrangeSectionCenter";
				this.radioButtonArrangeSectionCenter.Image = ValleLia.Application.SmallImages[text + sectionCenterImage];
				string sectionUpperImage = "ArrangeSectionUpper";
				this.radioButtonArrangeSectionUpper.Image = ValleLia.Application.SmallImages[text + sectionUpperImage];
				string sectionLowerImage = "ArrangeSectionLower";
				this.radioButtonArrangeSectionLower.Image = ValleLia.Application.SmallImages[text + sectionLowerImage];
			}
			catch (Exception)
			{
			}
			GC.KeepAlive(this);
		}


		/// <summary>
		/// Builds the part settings from the controls. For example, D1 = 200 with the box unchecked
		/// writes 200 to all of W1, H1, W2 and H2; checking the box with D2 = 150 gives W2 = H2 =
		/// 150.
		/// </summary>
		public override SettingsProvider GetSpotPartsParameters()
		{
			SettingsProvider settingsProvider = new SettingsProvider();
			settingsProvider.set_Double("Duct_W1", this.comboBoxD1.ValueDouble);
			settingsProvider.set_Double("Duct_H1", this.comboBoxD1.ValueDouble);
			if (this.checkBoxD2.Checked)
			{
				settingsProvider.set_Double("Duct_W2", this.comboBoxD2.ValueDouble);
				settingsProvider.set_Double("Duct_H2", this.comboBoxD2.ValueDouble);
			}
			else
			{
				settingsProvider.set_Double("Duct_W2", this.comboBoxD1.ValueDouble);
				settingsProvider.set_Double("Duct_H2", this.comboBoxD1.ValueDouble);
			}
			settingsProvider.set_String("形状", "Circle");
			// Length and plane alignment are written only in point mode, and Length is written as
			// a string. In connect mode they come from SelectedConnectPoints instead.
			if (!IsConnectMode())
			{
				settingsProvider.set_String("Length", this.comboBoxLength.ValueDouble.ToString());
				if (this.radioButtonArrangePlaneLeft.Checked)
				{
					settingsProvider.set_String("揃え(平面)", "左端");
				}
				else
				{
					if (this.radioButtonArrangePlaneRight.Checked)
					{
						settingsProvider.set_String("揃え(平面)", "右端");
					}
					else
					{
						settingsProvider.set_String("揃え(平面)", "中心");
					}
				}
			}
			if (this.radioButtonArrangeSectionLower.Checked)
			{
				settingsProvider.set_String("揃え(高さ)", "下端");
			}
			else
			{
				if (this.radioButtonArrangeSectionUpper.Checked)
				{
					settingsProvider.set_String("揃え(高さ)", "天端");
				}
				else
				{
					settingsProvider.set_String("揃え(高さ)", "中心");
				}
			}
			double negatedOffset;
			// A centered alignment always writes an offset of 0. Otherwise the box value is
			// negated, so Lower with an OffsetZ of 50 writes -50.
			if (!this.radioButtonArrangeSectionLower.Checked && !this.radioButtonArrangeSectionUpper.Checked)
			{
				settingsProvider.set_Double("ズレ幅(高さ)", 0.0);
			}
			else
			{
				negatedOffset = -this.comboBoxOffsetZ.ValueDouble;
				settingsProvider.set_Double("ズレ幅(高さ)", negatedOffset);
			}
			// The plane offset is written in both modes, unlike the plane alignment key above.
			if (!this.radioButtonArrangePlaneLeft.Checked && !this.radioButtonArrangePlaneRight.Checked)
			{
				settingsProvider.set_Double("ズレ幅(平面)", 0.0);
			}
			else
			{
				negatedOffset = -this.comboBoxOffsetY.ValueDouble;
				settingsProvider.set_Double("ズレ幅(平面)", negatedOffset);
			}
			GC.KeepAlive(this);
			return settingsProvider;
		}
		/// <summary>
		/// Restores the controls from stored settings. Only the W keys are read, since H equals W
		/// for a circle. Each control keeps its current value when a key is absent.
		/// </summary>
		public override void SetSpotPartsParameters(SettingsProvider @params)
		{
			string button1 = null;
			string button2 = null;
			SpotPartsControl.ButtonArrangePlane buttonArrangePlane;
			SpotPartsControl.ButtonArrangeSection buttonArrangeSection;
			this.comboBoxD1.ValueDouble = @params.GetDouble("Duct_W1", this.comboBoxD1.ValueDouble);
			this.comboBoxD2.ValueDouble = @params.GetDouble("Duct_W2", this.comboBoxD2.ValueDouble);
			this.comboBoxLength.ValueDouble = @params.GetDouble("Length", this.comboBoxLength.ValueDouble);
			double valueDouble = this.comboBoxD1.ValueDouble;
			// D2 counts as in use only when the two diameters differ: 200 and 150 check the box,
			// while 200 and 200 clear it.
			this.checkBoxD2.Checked = (valueDouble != this.comboBoxD2.ValueDouble);
			// Alignment and offsets are restored only for a new placement. Strings that are
			// missing or not recognised fall back to Center.
			if (!this.Arg.IsEdit)
			{
				button1 = @params.GetString("揃え(平面)", button1);
				if (button1 == "左端")
				{
					buttonArrangePlane = SpotPartsControl.ButtonArrangePlane.Left;
				}
				else
				{
					if (button1 == "右端")
					{
						buttonArrangePlane = SpotPartsControl.ButtonArrangePlane.Right;
					}
					else
					{
						buttonArrangePlane = SpotPartsControl.ButtonArrangePlane.Center;
					}
				}
				this.SetRadioButtonArrangePlane(buttonArrangePlane);
				button2 = @params.GetString("揃え(高さ)", button2);
				if (button2 == "下端")
				{
					buttonArrangeSection = SpotPartsControl.ButtonArrangeSection.Lower;
				}
				else
				{
					if (button2 == "天端")
					{
						buttonArrangeSection = SpotPartsControl.ButtonArrangeSection.Upper;
					}
					else
					{
						buttonArrangeSection = SpotPartsControl.ButtonArrangeSection.Center;
					}
				}
				this.SetRadioButtonArrangeSection(buttonArrangeSection);
				this.comboBoxOffsetY.ValueDouble = @params.GetDouble("ズレ幅(平面)", this.comboBoxOffsetY.ValueDouble);
				this.comboBoxOffsetZ.ValueDouble = @params.GetDouble("ズレ幅(高さ)", this.comboBoxOffsetZ.ValueDouble);
			}
			this.UpdateEnabled();
		}
		/// <summary>
		/// Looks up the catalogue item for the (D1, effective D2) pair. A match also sets
		/// Arg.SelectPartsFolder to the item's parent folder.
		/// </summary>
		public override PartsItem GetPartsItem()
		{
			PartsItem result = default(PartsItem);
			List<double> list = new List<double>();
			list.Add(this.comboBoxD1.ValueDouble);
			list.Add(this.checkBoxD2.Checked ? this.comboBoxD2.ValueDouble : this.comboBoxD1.ValueDouble);
			result = this.GetPartsItem(list.ToArray());
			if (result != null)
			{
				this.Arg.SelectPartsFolder = result.ParentFolder;
			}
			return result;
		}
		/// <summary>
		/// Loads the last-used values, with each key formed as prmKey + name (e.g. prmKey + "D1").
		/// The point/entity choice uses one fixed key that isn't prefixed, so every part shares it.
		/// In edit mode the mode, alignment and offsets are not loaded.
		/// </summary>
		public override void AcquireParameters(string prmKey)
		{
			if (!this.Arg.IsEdit)
			{
				string key = "Cmd.Parts.SpotParts.SetPoint";
				this.radioButtonPoint.Checked = ValleLia.Application.Parameters.GetBoolean(key, true);
				// The entity button is set explicitly to the opposite value, so exactly one mode
				// stays checked whatever the stored value is.
				this.radioButtonEntity.Checked = !this.radioButtonPoint.Checked;
				string key2 = "ArrangePlane";
				this.SetRadioButtonArrangePlane(ValleLia.Application.Parameters.GetEnum<SpotPartsControl.ButtonArrangePlane>(prmKey + key2, SpotPartsControl.ButtonArrangePlane.Center));
				string key3 = "ArrangeSection";
				this.SetRadioButtonArrangeSection(ValleLia.Application.Parameters.GetEnum<SpotPartsControl.ButtonArrangeSection>(prmKey + key3, SpotPartsControl.ButtonArrangeSection.Center));
				string key4 = "OffY";
				this.comboBoxOffsetY.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key4, this.comboBoxOffsetY.ValueDouble);
				string key5 = "OffZ";
				this.comboBoxOffsetZ.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key5, this.comboBoxOffsetZ.ValueDouble);
			}
			string key6 = "Length";
			this.comboBoxLength.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key6, this.comboBoxLength.ValueDouble);
			string key7 = "D1";
			this.comboBoxD1.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key7, this.comboBoxD1.ValueDouble);
			string key8 = "D2";
			this.comboBoxD2.ValueDouble = ValleLia.Application.Parameters.GetDouble(prmKey + key8, this.comboBoxD2.ValueDouble);
			string key9 = "UseD2";
			// UseD2 defaults to false, so a missing key means D2 mirrors D1.
			this.checkBoxD2.Checked = ValleLia.Application.Parameters.GetBoolean(prmKey + key9, false);
			this.UpdateEnabled();
		}
		/// <summary>
		/// Saves under the same keys AcquireParameters reads; the two must stay in step. Edit mode
		/// skips the mode, alignment and offsets, which matches the load side.
		/// </summary>
		public override void UpdateParameters(string prmKey)
		{
			if (!this.Arg.IsEdit)
			{
				string key = "Cmd.Parts.SpotParts.SetPoint";
				ValleLia.Application.Parameters.set_Boolean(key, this.radioButtonPoint.Checked);
				SpotPartsControl.ButtonArrangePlane value;
				if (this.radioButtonArrangePlaneLeft.Checked)
				{
					value = SpotPartsControl.ButtonArrangePlane.Left;
				}
				else
				{
					if (this.radioButtonArrangePlaneRight.Checked)
					{
						value = SpotPartsControl.ButtonArrangePlane.Right;
					}
					else
					{
						value = SpotPartsControl.ButtonArrangePlane.Center;
					}
				}
				string key2 = "ArrangePlane";
				ValleLia.Application.Parameters.SetValue<SpotPartsControl.ButtonArrangePlane>(prmKey + key2, value);
				SpotPartsControl.ButtonArrangeSection value2;
				if (this.radioButtonArrangeSectionLower.Checked)
				{
					value2 = SpotPartsControl.ButtonArrangeSection.Lower;
				}
				else
				{
					if (this.radioButtonArrangeSectionUpper.Checked)
					{
						value2 = SpotPartsControl.ButtonArrangeSection.Upper;
					}
					else
					{
						value2 = SpotPartsControl.ButtonArrangeSection.Center;
					}
				}
				string key3 = "ArrangeSection";
				ValleLia.Application.Parameters.SetValue<SpotPartsControl.ButtonArrangeSection>(prmKey + key3, value2);
				string key4 = "OffY";
				ValleLia.Application.Parameters.set_Double(prmKey + key4, this.comboBoxOffsetY.ValueDouble);
				string key5 = "OffZ";
				ValleLia.Application.Parameters.set_Double(prmKey + key5, this.comboBoxOffsetZ.ValueDouble);
			}
			string key6 = "Length";
			ValleLia.Application.Parameters.set_Double(prmKey + key6, this.comboBoxLength.ValueDouble);
			string key7 = "D1";
			ValleLia.Application.Parameters.set_Double(prmKey + key7, this.comboBoxD1.ValueDouble);
			string key8 = "D2";
			ValleLia.Application.Parameters.set_Double(prmKey + key8, this.comboBoxD2.ValueDouble);
			string key9 = "UseD2";
			ValleLia.Application.Parameters.set_Boolean(prmKey + key9, this.checkBoxD2.Checked);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Connect mode is the entity radio button being checked; point placement is the default.
		/// </summary>
		public override bool IsConnectMode()
		{
			bool result = this.radioButtonEntity.Checked;
			GC.KeepAlive(this);
			return result;
		}
		public override int GetConnectAlignmentIndex()
		{
			return 0;
		}
		/// <summary>
		/// Returns the labels of invalid fields; an empty collection means the input is valid.
		/// Diameters must be non-empty and greater than 0. Length is checked only while its box is
		/// enabled, that is in point mode outside edit. Offsets need only non-empty text, so 0 or
		/// negative values pass.
		/// </summary>
		public override StringCollection IsValid()
		{
			StringCollection stringCollection = new StringCollection();
			if (string.IsNullOrEmpty(this.comboBoxD1.Text) || this.comboBoxD1.ValueDouble <= 0.0)
			{
				stringCollection.Add("D1(直径)");
			}
			if (this.checkBoxD2.Checked && (string.IsNullOrEmpty(this.comboBoxD2.Text) || this.comboBoxD2.ValueDouble <= 0.0))
			{
				stringCollection.Add("D2(直径)");
			}
			if (this.comboBoxLength.Enabled && (string.IsNullOrEmpty(this.comboBoxLength.Text) || this.comboBoxLength.ValueDouble <= 0.0))
			{
				stringCollection.Add("L(長さ)");
			}
			if (!this.Arg.IsEdit)
			{
				if (!this.IsConnectMode() && (this.radioButtonArrangePlaneLeft.Checked || this.radioButtonArrangePlaneRight.Checked) && string.IsNullOrEmpty(this.comboBoxOffsetY.Text))
				{
					stringCollection.Add("Y(振り幅)");
				}
				if ((this.radioButtonArrangeSectionLower.Checked || this.radioButtonArrangeSectionUpper.Checked) && string.IsNullOrEmpty(this.comboBoxOffsetZ.Text))
				{
					stringCollection.Add("Z(高さ)");
				}
			}
			GC.KeepAlive(this);
			return stringCollection;
		}
		/// <summary>
		/// Adds an image suffix to the base path: P plus R, L or C for plane alignment, then S plus
		/// U, L or C for height. Right with Lower gives ".Arrange.PRSL", and the all-center default
		/// gives ".Arrange.PCSC".
		/// </summary>
		public override string GetImagePath()
		{
			string imagePath = base.GetImagePath();
			if (this.radioButtonArrangePlaneRight.Checked)
			{
				if (this.radioButtonArrangeSectionUpper.Checked)
				{
					imagePath += ".Arrange.PRSU";
				}
				else
				{
					if (this.radioButtonArrangeSectionLower.Checked)
					{
						imagePath += ".Arrange.PRSL";
					}
					else
					{
						imagePath += ".Arrange.PRSC";
					}
				}
			}
			else
			{
				if (this.radioButtonArrangePlaneLeft.Checked)
				{
					if (this.radioButtonArrangeSectionUpper.Checked)
					{
						imagePath += ".Arrange.PLSU";
					}
					else
					{
						if (this.radioButtonArrangeSectionLower.Checked)
						{
							imagePath += ".Arrange.PLSL";
						}
						else
						{
							imagePath += ".Arrange.PLSC";
						}
					}
				}
				else
				{
					if (this.radioButtonArrangeSectionUpper.Checked)
					{
						imagePath += ".Arrange.PCSU";
					}
					else
					{
						if (this.radioButtonArrangeSectionLower.Checked)
						{
							imagePath += ".Arrange.PCSL";
						}
						else
						{
							imagePath += ".Arrange.PCSC";
						}
					}
				}
			}
			GC.KeepAlive(this);
			return imagePath;
		}
		/// <summary>
		/// Derives the plane offset, length and height settings from two picked points, points[0]
		/// and points[1], and needs at least two. The plane offset is measured along baseVector
		/// turned 90 degrees about Z, and the length along baseVector itself.
		/// </summary>
		public override void SelectedConnectPoints(List<Point> points, Point baseVector, SettingsProvider ductParam)
		{
			double num;
			Point point = baseVector;
			point.RotateZ(90.0);
			bool boolean = ductParam.GetBoolean("Connected2", false);
			Point point2 = points[0];
			Point point3 = points[1] - point2;
			ductParam.set_Double("ズレ幅(平面)", point3.ComponentsOfVector(point));
			Point point4 = points[0];
			num = (points[1] - point4).ComponentsOfVector(baseVector);
			// A length of 0.001 or less (coincident or reversed points) falls back to
			// DuctJoint.DefaultHopperLength.
			if (num <= 0.001)
			{
				num = DuctJoint.DefaultHopperLength;
			}
			ductParam.set_Double("Length", num);
			// Both height keys are cleared first, so only one of the two branches below defines
			// them.
			ductParam.Remove("揃え(高さ)");
			ductParam.Remove("ズレ幅(高さ)");
			// Connected2 comes from SelectedEntity. When the second end is not attached to a duct
			// and both points are at the same height, the radio buttons decide the height. Upper
			// stores the offset text unchanged, Lower stores it negated, and Center leaves no
			// offset.
			if (!boolean)
			{
				Point point5 = points[0];
				if (Calc.IsNearValue(points[1].Z, point5.Z))
				{
					if (this.radioButtonArrangeSectionCenter.Checked)
					{
						ductParam.set_String("揃え(高さ)", "中心");
					}
					else
					{
						if (this.radioButtonArrangeSectionUpper.Checked)
						{
							ductParam.set_String("揃え(高さ)", "天端");
							ductParam.set_String("ズレ幅(高さ)", this.comboBoxOffsetZ.Text);
						}
						else
						{
							if (this.radioButtonArrangeSectionLower.Checked)
							{
								ductParam.set_String("揃え(高さ)", "下端");
								num = this.comboBoxOffsetZ.ValueDouble * -1.0;
								ductParam.set_String("ズレ幅(高さ)", num.ToString());
							}
						}
					}
					GC.KeepAlive(this);
					return;
				}
			}
			// Otherwise the height offset is the Z difference, e.g. 2800 - 3000 = -200, and no
			// height alignment key is set.
			Point point6 = points[1];
			Point point7 = points[0];
			ductParam.set_Double("ズレ幅(高さ)", point6.Z - point7.Z);
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Handles the picked entity for end no (0 is the first end, any other value the second
		/// end). Returns false when a picked item is neither a circle nor a spiral duct, which
		/// rejects the pick. A null item means nothing was picked, so the typed diameters are used.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool SelectedEntity(ValleLia.Entities.FacilityItems.ChainedItem item, int no, Point baseVector, Point normal, SettingsProvider ductParam)
		{
			if (no == 0)
			{
				// D2 is pre-filled from the box, so with checkBoxD2 checked the first pick leaves
				// the typed D2 in place.
				ductParam.set_String("Duct_W2", this.comboBoxD2.Text);
				ductParam.set_String("Duct_H2", this.comboBoxD2.Text);
			}
			if (item != null)
			{
				if (!item.Size.IsCircleDuctCategory() && !item.Size.IsSpiralDuctCategory())
				{
					GC.KeepAlive(this);
					return false;
				}
				if (no == 0)
				{
					ductParam.set_Double("Duct_W1", item.Size.Value1);
					ductParam.set_Double("Duct_H1", item.Size.Value1);
					if (!this.checkBoxD2.Checked)
					{
						ductParam.set_Double("Duct_W2", item.Size.Value1);
						ductParam.set_Double("Duct_H2", item.Size.Value1);
					}
				}
				else
				{
					ductParam.set_Double("Duct_W2", item.Size.Value1);
					ductParam.set_Double("Duct_H2", item.Size.Value1);
					// Connected2 tells SelectedConnectPoints that the second end takes its height
					// from the picked geometry.
					ductParam.set_Boolean("Connected2", true);
				}
			}
			else
			{
				if (no == 0)
				{
					ductParam.set_String("Duct_W1", this.comboBoxD1.Text);
					ductParam.set_String("Duct_H1", this.comboBoxD1.Text);
					if (!this.checkBoxD2.Checked)
					{
						ductParam.set_String("Duct_W2", this.comboBoxD1.Text);
						ductParam.set_String("Duct_H2", this.comboBoxD1.Text);
					}
					else
					{
						ductParam.set_String("Duct_W2", this.comboBoxD2.Text);
						ductParam.set_String("Duct_H2", this.comboBoxD2.Text);
					}
				}
				else
				{
					// With no second duct and D2 unused, the second end copies the first end's
					// size already in ductParam, falling back to the D1 text.
					if (!this.checkBoxD2.Checked)
					{
						ductParam.set_String("Duct_W2", ductParam.GetString("Duct_W1", this.comboBoxD1.Text));
						ductParam.set_String("Duct_H2", ductParam.GetString("Duct_H1", this.comboBoxD1.Text));
					}
					else
					{
						ductParam.set_String("Duct_W2", this.comboBoxD2.Text);
						ductParam.set_String("Duct_H2", this.comboBoxD2.Text);
					}
					ductParam.set_Boolean("Connected2", false);
				}
			}
			return true;
		}
		[return: MarshalAs(UnmanagedType.U1)]
		public override bool UseConnectAnglePitchXY()
		{
			return false;
		}
		/// <summary>
		/// Sets the order Enter moves focus through the input boxes, all added with 0 as the second
		/// argument.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.comboBoxD1, 0);
			list.Add(this.comboBoxD2, 0);
			list.Add(this.comboBoxLength, 0);
			list.Add(this.comboBoxOffsetY, 0);
			list.Add(this.comboBoxOffsetZ, 0);
			GC.KeepAlive(this);
		}
		[return: MarshalAs(UnmanagedType.U1)]
		private bool IsTypeRect()
		{
			// Returns false only when both HopperTypeChanged and RectCircleHopper are true.
			return !this.HopperTypeChanged || !this.RectCircleHopper;
		}
		/// <summary>
		/// Brings the enabled states in line with the mode and selections, then raises ImageChanged
		/// so the preview can re-query GetImagePath.
		/// </summary>
		private void UpdateEnabled()
		{
			// The length line is a first pass; the edit and connect branches below overwrite it
			// outside edit mode.
			this.comboBoxLength.Enabled = !this.radioButtonEntity.Checked;
			this.comboBoxOffsetY.Enabled = !this.radioButtonArrangePlaneCenter.Checked;
			this.comboBoxOffsetZ.Enabled = !this.radioButtonArrangeSectionCenter.Checked;
			// Edit mode forces both alignments to Center and clears the offsets. Checking a Center
			// button that was not checked fires radioButtonArrange_CheckedChanged, which re-enters
			// this method once; on that pass the button is already checked, so it stops there.
			if (this.Arg.IsEdit)
			{
				this.radioButtonArrangePlaneCenter.Checked = true;
				this.radioButtonArrangeSectionCenter.Checked = true;
				this.comboBoxOffsetY.Text = "";
				this.comboBoxOffsetZ.Text = "";
				this.panelArrangePlane.Enabled = false;
				this.panelArrangeSection.Enabled = false;
			}
			else
			{
				// Connect mode disables only the length and the plane panel. The height alignment
				// stays editable because SelectedConnectPoints reads it.
				if (this.IsConnectMode())
				{
					this.comboBoxLength.Enabled = false;
					this.panelArrangePlane.Enabled = false;
				}
				else
				{
					this.comboBoxLength.Enabled = true;
					this.panelArrangePlane.Enabled = true;
				}
			}
			this.comboBoxD2.Enabled = this.checkBoxD2.Checked;
			base.raise_ImageChanged(this, null);
		}
		/// <summary>
		/// Any value other than Left or Right selects Center.
		/// </summary>
		private void SetRadioButtonArrangePlane(SpotPartsControl.ButtonArrangePlane selectButton)
		{
			if (selectButton == SpotPartsControl.ButtonArrangePlane.Left)
			{
				this.radioButtonArrangePlaneLeft.Checked = true;
			}
			else
			{
				if (selectButton == SpotPartsControl.ButtonArrangePlane.Right)
				{
					this.radioButtonArrangePlaneRight.Checked = true;
				}
				else
				{
					this.radioButtonArrangePlaneCenter.Checked = true;
				}
			}
			GC.KeepAlive(this);
		}
		private void SetRadioButtonArrangeSection(SpotPartsControl.ButtonArrangeSection selectButton)
		{
			if (selectButton == SpotPartsControl.ButtonArrangeSection.Lower)
			{
				this.radioButtonArrangeSectionLower.Checked = true;
			}
			else
			{
				if (selectButton == SpotPartsControl.ButtonArrangeSection.Upper)
				{
					this.radioButtonArrangeSectionUpper.Checked = true;
				}
				else
				{
					this.radioButtonArrangeSectionCenter.Checked = true;
				}
			}
			GC.KeepAlive(this);
		}
		/// <summary>
		/// Fires both when the entity button is checked and when it is unchecked. ResetMatrix runs
		/// before the control states are refreshed.
		/// </summary>
		public void radioButtonEntity_CheckedChanged(object sender, EventArgs e)
		{
			this.ResetMatrix();
			this.UpdateEnabled();
		}
		public void radioButtonArrange_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateEnabled();
		}
		public void checkBoxD2_CheckedChanged(object sender, EventArgs e)
		{
			this.UpdateEnabled();
		}
	}
}
