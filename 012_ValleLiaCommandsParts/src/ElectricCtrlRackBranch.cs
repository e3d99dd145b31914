/*
 * Settings panel for a branch rack spot part, where the user edits widths W1 and W2, thickness H,
 * inner radius, straight length and cover type. OnInitializeCtrl fills the dropdowns from named
 * application value lists. The values travel two ways: through a SettingsProvider to and from the
 * command, and through Application.Parameters under a caller-supplied key prefix. The checkbox
 * enables W2, and while it is unchecked W1 is sent in place of W2.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 分岐ラック
	/// </summary>
	public class ElectricCtrlRackBranch : SpotPartsControl, IMoveFocusByEnterKey
	{
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox checkBoxSize;
		/// <summary>
		/// DropDownList style, so only list entries can be chosen; the parameter methods treat its
		/// items as ValueListItem and match on their Value.
		/// </summary>
		private ValueBox comboBoxCover;
		private ValueBox comboBoxSt;
		private ValueBox comboBoxRadius;
		private ValueBox comboBoxH;
		private ValueBox comboBoxW2;
		private ValueBox comboBoxW1;
		private System.ComponentModel.IContainer components;

		public ElectricCtrlRackBranch()
			: base()
		{
			InitializeComponent();
			// Runs after InitializeComponent so the controls already exist when the default font
			// is applied.
			Application.DpiHelper.SetupDefaultFont(this);
		}

		protected override void Dispose(bool disposing)
		{
			if(disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ElectricCtrlRackBranch));
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.comboBoxW2 = new ValueBox();
			this.comboBoxW1 = new ValueBox();
			this.comboBoxH = new ValueBox();
			this.comboBoxRadius = new ValueBox();
			this.comboBoxSt = new ValueBox();
			this.comboBoxCover = new ValueBox();
			this.checkBoxSize = new System.Windows.Forms.CheckBox();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.comboBoxW2);
			this.groupBox4.Controls.Add(this.comboBoxW1);
			this.groupBox4.Controls.Add(this.comboBoxH);
			this.groupBox4.Controls.Add(this.comboBoxRadius);
			this.groupBox4.Controls.Add(this.comboBoxSt);
			this.groupBox4.Controls.Add(this.comboBoxCover);
			this.groupBox4.Controls.Add(this.checkBoxSize);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// comboBoxW2
			// 
			resources.ApplyResources(this.comboBoxW2, "comboBoxW2");
			this.comboBoxW2.Name = "comboBoxW2";
			this.comboBoxW2.Style = ValueBoxStyle.DropDown;
			this.comboBoxW2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxW1
			// 
			resources.ApplyResources(this.comboBoxW1, "comboBoxW1");
			this.comboBoxW1.Name = "comboBoxW1";
			this.comboBoxW1.Style = ValueBoxStyle.DropDown;
			this.comboBoxW1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxH
			// 
			resources.ApplyResources(this.comboBoxH, "comboBoxH");
			this.comboBoxH.Name = "comboBoxH";
			this.comboBoxH.Style = ValueBoxStyle.DropDown;
			this.comboBoxH.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxRadius
			// 
			resources.ApplyResources(this.comboBoxRadius, "comboBoxRadius");
			this.comboBoxRadius.Name = "comboBoxRadius";
			this.comboBoxRadius.Style = ValueBoxStyle.DropDown;
			this.comboBoxRadius.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxSt
			// 
			resources.ApplyResources(this.comboBoxSt, "comboBoxSt");
			this.comboBoxSt.Name = "comboBoxSt";
			this.comboBoxSt.Style = ValueBoxStyle.DropDown;
			this.comboBoxSt.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// comboBoxCover
			// 
			resources.ApplyResources(this.comboBoxCover, "comboBoxCover");
			this.comboBoxCover.Name = "comboBoxCover";
			this.comboBoxCover.Style = ValueBoxStyle.DropDownList;
			// 
			// checkBoxSize
			// 
			resources.ApplyResources(this.checkBoxSize, "checkBoxSize");
			this.checkBoxSize.Name = "checkBoxSize";
			this.checkBoxSize.UseVisualStyleBackColor = true;
			this.checkBoxSize.CheckedChanged += new System.EventHandler(this.checkBoxSize_CheckedChanged);
			// 
			// ElectricCtrlRackBranch
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox4);
			this.Name = "ElectricCtrlRackBranch";
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.ResumeLayout(false);
		}

		#region イニシャライズ

		/// <summary>
		/// フォーム作成時の処理をここにコードを追加して下さい。
		/// </summary>
		public override void OnInitializeCtrl()
		{
			// Each list is looked up by name and skipped when absent; an exception stops the
			// filling, leaving whichever dropdowns were already populated.
			try
			{
				ValueList value = null;

				string VALUELIST_46 = "ElRack_W";
				value = Application.ValueLists[VALUELIST_46];
				if(null != value)
				{
					// Both width boxes offer the same ElRack_W entries.
					comboBoxW1.Items.AddRange(value.ToArray());
					comboBoxW2.Items.AddRange(value.ToArray());
				}

				string VALUELIST_47 = "ElRack_H";
				value = Application.ValueLists[VALUELIST_47];
				if(null != value)
				{
					comboBoxH.Items.AddRange(value.ToArray());
				}

				string VALUELIST_48 = "RackRadius";
				value = Application.ValueLists[VALUELIST_48];
				if(null != value)
				{
					// Radius entries come from GetValueArray, unlike the other boxes, which use
					// ToArray.
					comboBoxRadius.Items.AddRange(value.GetValueArray());
				}

				string VALUELIST_49 = "RackStraightLength";
				value = Application.ValueLists[VALUELIST_49];
				if(null != value)
				{
					comboBoxSt.Items.AddRange(value.ToArray());
				}

				string VALUELIST_50 = "RackCoverType";
				value = Application.ValueLists[VALUELIST_50];
				if(null != value)
				{
					comboBoxCover.Items.AddRange(value.ToArray());
				}
			}
			catch(Exception)
			{
				return;
			}
		}
		#endregion

		#region スポットパーツ処理

		/// <summary>
		/// コマンドに必要なパラメーターを取得します。
		/// </summary>
		/// <returns></returns>
		public override SettingsProvider GetSpotPartsParameters()
		{
			double H = comboBoxH.ValueDouble;
			double W1 = comboBoxW1.ValueDouble;
			// With the box unchecked W2 mirrors W1, e.g. W1 400 and a W2 box showing 300 send W2
			// as 400.
			double W2 = checkBoxSize.Checked ? comboBoxW2.ValueDouble : comboBoxW1.ValueDouble;

			SettingsProvider params_ = new SettingsProvider();
			params_.set_String("H", H.ToString());
			params_.set_String("W1", W1.ToString());
			params_.set_String("W2", W2.ToString());
			// Radius and straight length are passed as the boxes' raw text, not reformatted
			// doubles.
			params_.set_String("半径", comboBoxRadius.Text);
			params_.set_String("直部長さ", comboBoxSt.Text);
			var valueBox = this.comboBoxCover;
			// With no cover selected (index -1) the RackCoverType key is not written at all.
			if(valueBox.SelectedIndex >= 0)
			{
				var selectedItem = valueBox.Items[valueBox.SelectedIndex] as Tools.ValueListItem;
				params_.set_String("RackCoverType", selectedItem.Value);
			}
			return params_;
		}
		public override void SetSpotPartsParameters(SettingsProvider @params)
		{
			// Each missing key falls back to the box's current value.
			comboBoxH.ValueDouble = @params.GetDouble("H", comboBoxH.ValueDouble);
			comboBoxW1.ValueDouble = @params.GetDouble("W1", comboBoxW1.ValueDouble);
			comboBoxW2.ValueDouble = @params.GetDouble("W2", comboBoxW2.ValueDouble);
			// The checkbox is derived rather than stored: widths 400 and 300 check it, 400 and 400
			// clear it.
			checkBoxSize.Checked = comboBoxW1.ValueDouble != comboBoxW2.ValueDouble;
			comboBoxRadius.ValueDouble = @params.GetDouble("半径", comboBoxRadius.ValueDouble);
			comboBoxSt.ValueDouble = @params.GetDouble("直部長さ", comboBoxSt.ValueDouble);
			// Finds the cover item whose Value equals the stored type (default "None"); if none
			// matches, the current selection is kept.
			var index = 0;
			while(index<comboBoxCover.Items.Count)
			{
				var item = comboBoxCover.Items[index] as Tools.ValueListItem;
				if(item.Value== @params.GetString("RackCoverType", "None"))
				{
					comboBoxCover.SelectedIndex = index;
					break;
				}
				index++;
			}
			// Called directly because setting Checked to its existing value raises no
			// CheckedChanged, which would leave W2's enabled state stale.
			this.checkBoxSize_CheckedChanged(null, null);
		}

        public override Matrix GetDefaultMatrix()
        {
            var matrix = Matrix.Identity;
            matrix = Matrix.RotationZ(180.0);
            return matrix;
        }

        /// <summary>
        ///  [[形状パーツ]]リストに登録するためのパーツ情報を作成して返します。
        /// </summary>
        /// <returns></returns>
        public override PartsItem GetPartsItem()
        {
            // The parts item is keyed by W1, W2, H in this order, using the raw W2 box value
            // whatever the checkbox state.
            List<double> list = new List<double>();
            list.Add(comboBoxW1.ValueDouble);
            list.Add(comboBoxW2.ValueDouble);
            list.Add(comboBoxH.ValueDouble);
            return this.GetPartsItem(list.ToArray());
        }		
		#endregion

		#region パラメータ処理

		public override void AcquireParameters(string prmKey)
		{
			// Keys are prmKey plus a suffix; defaults are H 70, W1 and W2 400, radius 300,
			// straight length 150, cover index 0.
			comboBoxH.ValueDouble = Application.Parameters.GetDouble(prmKey + "H", 70);
			comboBoxW1.ValueDouble = Application.Parameters.GetDouble(prmKey + "W1", 400);
			comboBoxW2.ValueDouble = Application.Parameters.GetDouble(prmKey + "W2", 400);
			checkBoxSize.Checked = Application.Parameters.GetBoolean(prmKey + "Size", false);
			comboBoxRadius.ValueDouble = Application.Parameters.GetDouble(prmKey + "RadiusIn", 300);
			comboBoxSt.ValueDouble = Application.Parameters.GetDouble(prmKey + "St", 150);
			// The cover is kept as a list index, so a stored value points at whatever entry
			// currently holds that position in RackCoverType.
			comboBoxCover.SelectedIndex = Application.Parameters.GetInt32(prmKey + "Cover", 0);

			this.checkBoxSize_CheckedChanged(null, null);
		}

		/// <summary>
		/// Writes the same suffixes AcquireParameters reads, including RadiusIn for the radius; the
		/// two methods must stay paired.
		/// </summary>
		public override void UpdateParameters(string prmKey)
		{
			Application.Parameters.set_Double(prmKey + "H", comboBoxH.ValueDouble);
			Application.Parameters.set_Double(prmKey + "W1", comboBoxW1.ValueDouble);
			Application.Parameters.set_Double(prmKey + "W2", comboBoxW2.ValueDouble);
			Application.Parameters.set_Boolean(prmKey + "Size", checkBoxSize.Checked);
			Application.Parameters.set_Double(prmKey + "RadiusIn", comboBoxRadius.ValueDouble);
			Application.Parameters.set_Double(prmKey + "St", comboBoxSt.ValueDouble);
			Application.Parameters.set_Int32(prmKey + "Cover", comboBoxCover.SelectedIndex);
		}

		public override StringCollection IsValid()
		{
			// Collects a label for each bad field; an empty collection means every field passed.
			StringCollection strCol = new StringCollection();
			if(string.IsNullOrEmpty(comboBoxW1.Text) || comboBoxW1.ValueDouble <= 0)
			{
				strCol.Add("W1(幅)");
			}
			// W2 is checked only when it is enabled by the checkbox.
			if(checkBoxSize.Checked)
			{
				if(String.IsNullOrEmpty(comboBoxW2.Text) || comboBoxW2.ValueDouble <= 0)
				{
					strCol.Add("W2(幅)");
				}
			}
			if(String.IsNullOrEmpty(comboBoxH.Text) || comboBoxH.ValueDouble <= 0)
			{
				strCol.Add("H(厚み)");
			}
			if(String.IsNullOrEmpty(comboBoxRadius.Text) || comboBoxRadius.ValueDouble <= 0)
			{
				strCol.Add("R(内半径)");
			}
			// Straight length may be zero, whereas the other sizes must be positive.
			if(String.IsNullOrEmpty(comboBoxSt.Text) || comboBoxSt.ValueDouble < 0)
			{
				strCol.Add("S(直部長さ)");
			}
			return strCol;
		}

		/// <summary>
		/// パーツのイメージパスを返却します。
		/// </summary>
		/// <returns></returns>
		public override string GetImagePath()
		{
			return base.GetImagePath();
		}

		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Enter moves through the five numeric boxes in this order, all in group 0; the cover
			// list is left out.
			list.Add(comboBoxW1, 0);
			list.Add(comboBoxW2, 0);
			list.Add(comboBoxH, 0);
			list.Add(comboBoxRadius, 0);
			list.Add(comboBoxSt, 0);
		}
		#endregion


		/// <summary>
		/// 「W1＝W2」チェックボックスが変更されたときの処理
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void checkBoxSize_CheckedChanged(object sender, EventArgs e)
		{
			// Disabling W2 keeps its value, which UpdateParameters and GetPartsItem still use.
			comboBoxW2.Enabled = checkBoxSize.Checked;
		}
	}
}
