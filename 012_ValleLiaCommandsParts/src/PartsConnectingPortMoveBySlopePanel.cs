/*
 * Lets the user enter a slope either as an angle or as ratio text, and sets whether the result is
 * reversed. flatComboBox1 selects the mode: index 0 is angle, any other index is ratio. One combo
 * box serves both modes. The inactive mode's value is kept in the angle and slopeText fields and
 * swapped in when the mode changes. Slope turns the active entry into a tangent. AcquireParameters
 * and UpdateParameters load and save all four settings under fixed parameter keys.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
	public class PartsConnectingPortMoveBySlopePanel : System.Windows.Forms.UserControl, IMoveFocusByEnterKey, ICommandChildPanel
	{
		private ComboBoxWithHeadline comboBoxWithHeadlineSlope;
		private RadioButton radioButton1;
		private RadioButton radioButton2;
		private FlatComboBox flatComboBox1;
		private Container components;

		/// <summary>
		/// Holds the ratio text while angle mode has the combo box.
		/// </summary>
		private string slopeText;
		/// <summary>
		/// Holds the angle while ratio mode has the combo box.
		/// </summary>
		private double angle;

		public PartsConnectingPortMoveBySlopePanel()
		{
			// この呼び出しは、Windows フォーム デザイナで必要です。
			InitializeComponent();
			this.Text = "勾配";

			ValueList valueList;
			// The angle list is loaded at construction to match the mode combo's initial index of
			// 0.
			valueList = Application.ValueLists["CellAngle"];
			if (valueList != null)
			{
				this.comboBoxWithHeadlineSlope.Items.AddRange(valueList.GetValueArray());
			}
		}

		#region Component Designer generated code

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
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

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsConnectingPortMoveBySlopePanel));
			this.comboBoxWithHeadlineSlope = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.flatComboBox1 = new ValleLia.Forms.Controls.FlatComboBox();
			this.SuspendLayout();
			// 
			// comboBoxWithHeadlineSlope
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineSlope, "comboBoxWithHeadlineSlope");
			this.comboBoxWithHeadlineSlope.Name = "comboBoxWithHeadlineSlope";
			// 
			// radioButton1
			// 
			resources.ApplyResources(this.radioButton1, "radioButton1");
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.TabStop = true;
			this.radioButton1.UseVisualStyleBackColor = true;
			// 
			// radioButton2
			// 
			resources.ApplyResources(this.radioButton2, "radioButton2");
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.TabStop = true;
			this.radioButton2.UseVisualStyleBackColor = true;
			// 
			// flatComboBox1
			// 
			resources.ApplyResources(this.flatComboBox1, "flatComboBox1");
			this.flatComboBox1.FlatStyle = false;
			this.flatComboBox1.ItemImageKeyArray = new string[0];
			this.flatComboBox1.ItemWidth = 60;
			this.flatComboBox1.Name = "flatComboBox1";
			this.flatComboBox1.Selected = 0;
			this.flatComboBox1.SelectedChanged += new System.EventHandler(this.flatComboBox1_SelectedChanged);
			// 
			// PartsConnectingPortMoveBySlopePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.flatComboBox1);
			this.Controls.Add(this.radioButton2);
			this.Controls.Add(this.radioButton1);
			this.Controls.Add(this.comboBoxWithHeadlineSlope);
			this.Name = "PartsConnectingPortMoveBySlopePanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region プロパティ
		// モード（true勾配の角度、falseパーセント）
		public bool AngleMode
		{
			get
			{
				bool result = this.flatComboBox1.Selected == 0;
				return result;
			}
			set
			{
				int comboIndex;
				if (value == false)
					comboIndex = 1;
				else
					comboIndex = 0;
				this.flatComboBox1.Selected = comboIndex;
			}
		}

		// スロープ
		public double Slope
		{
			get
			{
				double result;
				// In angle mode the tangent of Angle is returned, so 45 gives 1 when ToRadian
				// converts degrees; in ratio mode the combo text is evaluated by
				// StringConvert.Calculate.
				if (AngleMode)
					result = System.Math.Tan(ValleLia.Math.Angle.ToRadian(Angle));
				else
					result = ValleLia.Math.StringConvert.Calculate(SlopeText);
				if (Reverse)
					result *= -1;
				return result;
			}
		}

		// スロープテキスト
		public string SlopeText
		{
			get
			{
				// In angle mode the combo shows the angle, so the ratio text comes from the stored
				// field.
				if (AngleMode)
					return slopeText;
				string result = this.comboBoxWithHeadlineSlope.Text;
				return result;
			}
			set
			{
				if (AngleMode)
					slopeText = value;
				else
					this.comboBoxWithHeadlineSlope.Text = value;
			}
		}

		// 角度
		public double Angle
		{
			get
			{
				// In ratio mode the combo shows text, so the angle comes from the stored field.
				if (AngleMode)
				{
					double result = this.comboBoxWithHeadlineSlope.ValueDouble;
					return result;
				}
				else
					return angle;
			}
			set
			{
				if (AngleMode)
					this.comboBoxWithHeadlineSlope.ValueDouble = value;
				else
					angle = value;
			}
		}

		// 反対
		public bool Reverse
		{
			get
			{
				bool result = radioButton2.Checked;
				return result;

			}
			set
			{
				// Both buttons are set explicitly so that exactly one is checked, even before the
				// user has clicked either.
				radioButton1.Checked = !value;
				radioButton2.Checked = value;
			}
		}

		#endregion

		#region ICommandChildPanel メンバ

		/// <summary>
		/// パラメータをパネルに取り込みます。
		/// </summary>
		public virtual void AcquireParameters()
		{
			string key;

			key = "CmdPanel.General.PartsConnectingPortMoveBySlopePanel.AngleMode";
			// AngleMode is loaded first because the SlopeText and Angle setters decide by the
			// current mode whether to write to the combo or to the field. The defaults are angle
			// mode, "2/100", 1, and not reversed.
			this.AngleMode = ValleLia.Application.Parameters.GetBoolean(key, true);
			string slopeTextInit = "2/100";
			key = "CmdPanel.General.PartsConnectingPortMoveBySlopePanel.SlopeText";
			this.SlopeText = ValleLia.Application.Parameters.GetString(key, slopeTextInit);
			key = "CmdPanel.General.PartsConnectingPortMoveBySlopePanel.Angle";
			this.Angle = ValleLia.Application.Parameters.GetDouble(key, 1);
			key = "CmdPanel.General.PartsConnectingPortMoveBySlopePanel.Reverse";
			this.Reverse = ValleLia.Application.Parameters.GetBoolean(key, false);
		}

		/// <summary>
		/// パネルの値をパラメータに保存します。
		/// </summary>
		public virtual void UpdateParameters()
		{
			string key;

			key = "CmdPanel.General.PartsConnectingPortMoveBySlopePanel.AngleMode";
			// Written under the same keys AcquireParameters reads, so the panel reopens as it was
			// left.
			ValleLia.Application.Parameters.set_Boolean(key, this.AngleMode);
			key = "CmdPanel.General.PartsConnectingPortMoveBySlopePanel.SlopeText";
			ValleLia.Application.Parameters.set_String(key, this.SlopeText);
			key = "CmdPanel.General.PartsConnectingPortMoveBySlopePanel.Angle";
			ValleLia.Application.Parameters.set_Double(key, this.Angle);
			key = "CmdPanel.General.PartsConnectingPortMoveBySlopePanel.Reverse";
			ValleLia.Application.Parameters.set_Boolean(key, this.Reverse);
		}

		#endregion

		#region IMoveFocusByEnterKey メンバ

		/// <summary>
		/// The panel adds no controls to the Enter-key focus order.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
		}
		#endregion

		private void flatComboBox1_SelectedChanged(object sender, EventArgs e)
		{
			ValueList valueList;
			// AngleMode already shows the new index here. When switching to angle mode, the ratio
			// text is saved, the stored angle is restored and the angle list is loaded.
			if (AngleMode)
			{
				slopeText = this.comboBoxWithHeadlineSlope.Text;
				comboBoxWithHeadlineSlope.ValueDouble = angle;

				this.comboBoxWithHeadlineSlope.Items.Clear();
				this.comboBoxWithHeadlineSlope.Items.Clear();
				valueList = Application.ValueLists["CellAngle"];
				if (valueList != null)
				{
					this.comboBoxWithHeadlineSlope.Items.AddRange(valueList.GetValueArray());
				}
			}
			else
			{
				// When switching to ratio mode, the angle is saved, the stored ratio text is
				// restored and the slope list is loaded.
				angle = comboBoxWithHeadlineSlope.ValueDouble;
				comboBoxWithHeadlineSlope.Text = slopeText;
				this.comboBoxWithHeadlineSlope.Items.Clear();
				valueList = Application.ValueLists["CellSlope"];
				if (valueList != null)
				{
					this.comboBoxWithHeadlineSlope.Items.AddRange(valueList.GetValueArray());
				}
			}

		}
	}
}
