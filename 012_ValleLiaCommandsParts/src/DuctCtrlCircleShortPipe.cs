/*
 * Provides the settings panel for placing a short circular duct pipe: diameter, length, inner or
 * outer flange, a thickness option, and whether to place by point or by picking existing duct
 * entities. The host calls OnInitializeCtrl to fill the lists. It uses AcquireParameters and
 * UpdateParameters to restore and save the inputs under a caller-supplied key prefix, and
 * GetSpotPartsParameters or SetSpotPartsParameters to exchange them with the part itself. In
 * entity mode, SelectedEntity and SelectedConnectPoints write diameter and length into the duct
 * parameters from what was picked. Flange and thickness changes refresh the preview image.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using System.ComponentModel;
using System.Windows.Forms;

using ValleLia.Databases;
using ValueBox = ValleLia.Forms.Controls.ValueBox;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using HelpIcon = ValleLia.Forms.Controls.HelpIcon;

namespace ValleLia.Commands.Parts
{
	public class DuctCtrlCircleShortPipe : SpotPartsControl, IMoveFocusByEnterKey
	{
		private ComboBoxWithHeadline comboBoxFlange;
		private ComboBoxWithHeadline comboBoxLength;
		private ComboBoxWithHeadline comboBoxD;
		private GroupBox groupBox3;
		private GroupBox groupBox1;
		private CheckBox checkBoxT16;
		private GroupBox groupBox;
		private RadioButton radioButtonEntity;
		private RadioButton radioButtonPoint;
		private HelpIcon helpIconUseThicknessMoreThan15;
		private IContainer components;
		
		/// <summary>
		/// If InitializeComponent or font setup throws, the flag stays false and the base control
		/// is disposed before the exception leaves the constructor.
		/// </summary>
		public DuctCtrlCircleShortPipe()
		{
			bool invokeInitializeFlag = false;
			try
			{
				this.InitializeComponent();
				DpiHelper.SetupDefaultFont(this);
				invokeInitializeFlag = true;
			}
			finally
			{
				if (!invokeInitializeFlag)
				{
					base.Dispose(true);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlCircleShortPipe));
			this.comboBoxFlange = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxLength = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.comboBoxD = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.checkBoxT16 = new System.Windows.Forms.CheckBox();
			this.groupBox = new System.Windows.Forms.GroupBox();
			this.radioButtonEntity = new System.Windows.Forms.RadioButton();
			this.radioButtonPoint = new System.Windows.Forms.RadioButton();
			this.helpIconUseThicknessMoreThan15 = new ValleLia.Forms.Controls.HelpIcon();
			this.groupBox3.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox.SuspendLayout();
			this.SuspendLayout();
			// 
			// comboBoxFlange
			// 
			resources.ApplyResources(this.comboBoxFlange, "comboBoxFlange");
			this.comboBoxFlange.MaxLength = 32766;
			this.comboBoxFlange.Name = "comboBoxFlange";
			this.comboBoxFlange.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxFlange.SelectedIndexChanged += new System.EventHandler(this.comboBoxFlange_SelectedIndexChanged);
			// 
			// comboBoxLength
			// 
			resources.ApplyResources(this.comboBoxLength, "comboBoxLength");
			this.comboBoxLength.MaxLength = 23;
			this.comboBoxLength.Name = "comboBoxLength";
			this.comboBoxLength.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxLength.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxD
			// 
			resources.ApplyResources(this.comboBoxD, "comboBoxD");
			this.comboBoxD.MaxLength = 23;
			this.comboBoxD.Name = "comboBoxD";
			this.comboBoxD.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxD.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.comboBoxFlange);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.comboBoxD);
			this.groupBox1.Controls.Add(this.comboBoxLength);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// checkBoxT16
			// 
			resources.ApplyResources(this.checkBoxT16, "checkBoxT16");
			this.checkBoxT16.Name = "checkBoxT16";
			this.checkBoxT16.UseVisualStyleBackColor = true;
			this.checkBoxT16.CheckedChanged += new System.EventHandler(this.checkBoxT16_CheckedChanged);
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
			this.radioButtonPoint.CheckedChanged += new System.EventHandler(this.radioButtonPoint_CheckedChanged);
			// 
			// helpIconUseThicknessMoreThan15
			// 
			resources.ApplyResources(this.helpIconUseThicknessMoreThan15, "helpIconUseThicknessMoreThan15");
			this.helpIconUseThicknessMoreThan15.Name = "helpIconUseThicknessMoreThan15";
			this.helpIconUseThicknessMoreThan15.PageName = "DuctCtrlUseThicknessMoreThan15";
			// 
			// DuctCtrlCircleShortPipe
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.helpIconUseThicknessMoreThan15);
			this.Controls.Add(this.groupBox);
			this.Controls.Add(this.checkBoxT16);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox3);
			this.Name = "DuctCtrlCircleShortPipe";
			this.groupBox3.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox.ResumeLayout(false);
			this.groupBox.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		#region SpotPartsControl
		/// <summary>
		/// Exceptions while filling the lists are swallowed, so the panel can open with lists only
		/// partly filled.
		/// </summary>
		public override void OnInitializeCtrl()
		{
			try
			{
				// The placement method cannot change while editing an existing part.
				if (Arg.IsEdit)
				{
					radioButtonPoint.Enabled  = false;
					radioButtonEntity.Enabled = false;
				}

				// Both diameter lists are loaded into the same combo box.
				SetComboBoxItem(comboBoxD, "Duct.Diameter");
				SetComboBoxItem(comboBoxD, "Duct.Diameter2");
				SetComboBoxItem(comboBoxLength, "Duct.Length");

				this.comboBoxFlange.Items.Add("内フランジ");
				this.comboBoxFlange.Items.Add("外フランジ");

				// SpiralCircle parts are held at flange index 1, the choice GetSpotPartsParameters
				// writes as InnerFlange false.
				if (Arg.SelectTreeList.SubKey == "SpiralCircle")
				{
					comboBoxFlange.SelectedIndex = 1;
					comboBoxFlange.Enabled       = false;
				}
			}
			catch (Exception)
			{
			}
		}

		/// <summary>
		/// Every value is written as a string; InnerFlange is "true" only for index 0, so index 1
		/// or no selection (-1) both give "false".
		/// </summary>
		public override SettingsProvider GetSpotPartsParameters()
		{
			SettingsProvider prms = new SettingsProvider();

			prms.set_String("形状", "Circle");
			prms.set_String("Duct_Phi", comboBoxD.ValueDouble.ToString());
			prms.set_String("Length", (comboBoxLength.ValueDouble).ToString());
			prms.set_String("InnerFlange", (this.comboBoxFlange.SelectedIndex == 0 ? "true" : "false"));
			prms.set_String("T16", (checkBoxT16.Checked ? "true" : "false"));

			return prms;
		}

		public override void SetSpotPartsParameters(SettingsProvider params1)
		{
			string key1 = "Duct_Phi";
			comboBoxD.ValueDouble = params1.GetDouble(key1, comboBoxD.ValueDouble);

			string key2 = "Length";
			comboBoxLength.ValueDouble = params1.GetDouble(key2, comboBoxLength.ValueDouble);

			// A missing InnerFlange key counts as true, which selects index 0.
			int selectIndex = (params1.GetBoolean("InnerFlange", true) == false ? 1 : 0);
			this.comboBoxFlange.SelectedIndex = selectIndex;

			// A missing T16 key checks the box.
			checkBoxT16.Checked = params1.GetBoolean("T16", true);
		}

		public override PartsItem GetPartsItem()
		{
			var phi = new List<double>();
			phi.Add(comboBoxD.ValueDouble);

			return GetPartsItem(phi.ToArray());
		}

		public override void AcquireParameters(string prmKey)
		{
			string category;

			// Outside edit mode the point/entity choice is restored from a shared key, not the
			// per-part prefix; the two radios are always set as opposites.
			if (Arg.IsEdit == false)
			{
				const string key = "Cmd.Parts.SpotParts.SetPoint";
				radioButtonPoint.Checked = Parameters.GetBoolean(key, true);
				radioButtonEntity.Checked = !(radioButtonPoint.Checked);
			}

			// An existing selection is kept, such as the one forced for SpiralCircle, so only an
			// empty list falls back to the stored index, or 0.
			if (this.comboBoxFlange.SelectedIndex == -1)
			{
				const string control = "comboBoxFlange";
				this.comboBoxFlange.SelectedIndex = Parameters.GetInt32(prmKey + control, 0);
			}
			const string key1 = "Length";
			comboBoxLength.ValueDouble = Parameters.GetDouble(prmKey + key1, comboBoxLength.ValueDouble);
		
			const string key2 = "D";
			comboBoxD.ValueDouble = Parameters.GetDouble(prmKey + key2, comboBoxD.ValueDouble);

			category = "T16";
			this.checkBoxT16.Checked = Parameters.GetBoolean(prmKey + category, checkBoxT16.Checked);
		}

		/// <summary>
		/// Writes the same prefixed keys that AcquireParameters reads; the flange index is saved
		/// as-is, including -1.
		/// </summary>
		public override void UpdateParameters(string prmKey)
		{
			string category;

			if (Arg.IsEdit == false)
			{
				const string key = "Cmd.Parts.SpotParts.SetPoint";
				Parameters.set_Boolean(key, radioButtonPoint.Checked);
			}

			const string control = "comboBoxFlange";
			Parameters.set_Int32(prmKey + control, this.comboBoxFlange.SelectedIndex);

			const string key1 = "Length";
			Parameters.set_Double(prmKey + key1, comboBoxLength.ValueDouble);

			const string key2 = "D";
			Parameters.set_Double(prmKey + key2, comboBoxD.ValueDouble);

			category = "T16";
			Parameters.set_Boolean(prmKey + category, checkBoxT16.Checked);

		}

		/// <summary>
		/// Returns the labels of the invalid fields; an empty collection means the input is
		/// acceptable.
		/// </summary>
		public override StringCollection IsValid()
		{
			// 入力チェックする
			var items = new StringCollection();

			// D(直径)
			if (string.IsNullOrEmpty(comboBoxD.Text) || comboBoxD.ValueDouble <= 0.0)
			{
				items.Add("D(直径)");
			}

			// L(長さ)
			if (comboBoxLength.Enabled == true)
			{
				if (string.IsNullOrEmpty(comboBoxLength.Text) || comboBoxLength.ValueDouble <= 0.0)
				{
					items.Add("L(長さ)");
				}
			}

			return items;
		}

		/// <summary>
		/// Suffixes pick the preview variant; for example, flange index 1 with T16 checked turns a
		/// base path "P" into "P.Out.T16".
		/// </summary>
		public override string GetImagePath()
		{
			string imagePath = base.GetImagePath();

			if (comboBoxFlange.SelectedIndex == 0)
			{
				imagePath += ".In";
			}
			else
			{
				imagePath += ".Out";
			}
			if (checkBoxT16.Checked)
			{
				imagePath += ".T16";
			}

			return imagePath;
		}

		#endregion

		#region IMoveFocusByEnterKey
		/// <summary>
		/// Enter moves focus from D to Length, both in group 0.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(comboBoxD, 0);
			list.Add(comboBoxLength, 0);
		}
		#endregion

		#region Support
		#region IConnecter
		public override bool IsConnectMode()
		{
			return radioButtonEntity.Checked;
		}
		public override int GetConnectAlignmentIndex()
		{
			return 0;
		}

		/// <summary>
		/// With two or more points, the length is the component of the offset from the first to the
		/// second point measured by ComponentsOfVector against baseVector. A near-zero result, or
		/// fewer than two points, falls back to the typed length.
		/// </summary>
		public override void SelectedConnectPoints(List<Point> points, Point baseVector, SettingsProvider ductParam)
		{
			double length;
			Point x, y;
			x = y = new Point(0.0, 0.0, 0.0);

			if (points.Count > 1)
			{
				x = points[0];
				y = points[1] - x;
				length = y.ComponentsOfVector(baseVector);
				if (Calc.IsNearZero(length))
				{
					length = this.comboBoxLength.ValueDouble;
				}
				ductParam.set_Double("Length", length);
			}
			else
			{
				ductParam.set_Double("Length", this.comboBoxLength.ValueDouble);
			}
		}

		/// <summary>
		/// Returns false, leaving ductParam untouched, when the picked item is neither a circular
		/// nor a spiral duct. With no item, only pick 0 writes the typed diameter. For pick 0 or 1,
		/// the diameter is Value1 of the size nearest to normal, and later picks write nothing but
		/// still return true.
		/// </summary>
		public override bool SelectedEntity(ChainedItem item, int no, Point baseVector, Point normal, SettingsProvider ductParam)
		{
			if (item == null)
			{
				if (no == 0)
				{
					ductParam.set_Double("Duct_Phi", comboBoxD.ValueDouble);
				}
			}
			else
			{
				if (item.Size.IsCircleDuctCategory() == false && item.Size.IsSpiralDuctCategory() == false)
				{
					return false;
				}

				Size size = item.GetNearRectDuctSize(normal);
				switch (no)
				{
					case 0:
						ductParam.set_Double("Duct_Phi", size.Value1);
						break;
					case 1:
						ductParam.set_Double("Duct_Phi", size.Value1);
						break;
					default:
						break;
				}
			}
			return true;
		}
		#endregion

		/// <summary>
		/// In connect mode the length comes from the picked points, so typing it is disabled.
		/// </summary>
		private void UpdateEnabled()
		{
			if (IsConnectMode())
			{
				comboBoxLength.Enabled = false;
			}
			else
			{
				comboBoxLength.Enabled = true;
			}
		}

		private void comboBoxFlange_SelectedIndexChanged(object sender, EventArgs e)
		{
			raise_ImageChanged(null, null);
		}

		private void checkBoxT16_CheckedChanged(object sender, EventArgs e)
		{
			raise_ImageChanged(null, null);		
		}

		/// <summary>
		/// Switching to or from point placement resets the placement matrix.
		/// </summary>
		private void radioButtonPoint_CheckedChanged(object sender, EventArgs e)
		{
			ResetMatrix();
		}

		private void radioButtonEntity_CheckedChanged(object sender, EventArgs e)
		{
		}
		#endregion
	}
}
