/*
 * Dialog that takes a name and a height in metres and shows the derived pressure while the height
 * is edited. Each change of the height box calls UpdatePressure, which writes the value with a kPa
 * suffix to labelPressure, while Pressure and Name recompute from the boxes on every read.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using ValleLia.Forms.Controls;

namespace ValleLia.Drawing
{
	public class SimulationAddLiftingHeightDialog :
		System.Windows.Forms.Form,
		ValleLia.Forms.IMoveFocusByEnterKey
	{
		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		#region IDisposable の実装
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					#region ユーザのクリーンアップ処理を記述します。
					if (this.components != null)
					{
						this.components.Dispose();
					}
					#endregion
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}
		#endregion
		#endregion
		#region イベントハンドラ
		private void textBoxWithHeadline1_TextChanged(object sender, System.EventArgs e)
		{
			this.UpdatePressure();
		}
		#endregion

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SimulationAddLiftingHeightDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.textBoxWithHeadlineHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithHeadlineName = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.label1 = new System.Windows.Forms.Label();
			this.labelPressure = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// textBoxWithHeadlineHeight
			// 
			resources.ApplyResources(this.textBoxWithHeadlineHeight, "textBoxWithHeadlineHeight");
			this.textBoxWithHeadlineHeight.Name = "textBoxWithHeadlineHeight";
			this.textBoxWithHeadlineHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.textBoxWithHeadlineHeight.TextChanged += new System.EventHandler(this.textBoxWithHeadline1_TextChanged);
			// 
			// textBoxWithHeadlineName
			// 
			resources.ApplyResources(this.textBoxWithHeadlineName, "textBoxWithHeadlineName");
			this.textBoxWithHeadlineName.Name = "textBoxWithHeadlineName";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// labelPressure
			// 
			resources.ApplyResources(this.labelPressure, "labelPressure");
			this.labelPressure.Name = "labelPressure";
			// 
			// SimulationAddLiftingHeightDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.labelPressure);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxWithHeadlineName);
			this.Controls.Add(this.textBoxWithHeadlineHeight);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			base.Name = "SimulationAddLiftingHeightDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}

		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private TextBoxWithHeadline textBoxWithHeadlineHeight;
		private TextBoxWithHeadline textBoxWithHeadlineName;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label labelPressure;

		#region ユーザ定義変数
		private double defaultLength;
		private double defaultPressure;
		#endregion

		public SimulationAddLiftingHeightDialog()
		{
			// この呼び出しは Windows フォーム デザイナで必要です。
			InitializeComponent();

			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>
		/// 圧力を返します。
		/// </summary>
		public double Pressure
		{
			get
			{
				// Height times 9.81, rounded by Calc.Round to 2 places; a height of 10 gives 98.1.
				double __result__ = ValleLia.Math.Calc.Round(this.textBoxWithHeadlineHeight.ValueDouble * 9.81, 2); GC.KeepAlive(this); return __result__;
			}
		}

		/// <summary>
		/// [名前](I)m
		/// </summary>
		public new string Name
		{
			get
			{
				// Joins the name box with the rounded height, so name "A" and height 2.5 give
				// "A(2.5m)".
				string __result__ = string.Format("{0}({1}m)", this.textBoxWithHeadlineName.Text, ValleLia.Math.Calc.Round(this.textBoxWithHeadlineHeight.ValueDouble, 2)); GC.KeepAlive(this); return __result__;
			}
		}

		/// <summary>
		/// Adds the name box, then the height box, both to group 0.
		/// </summary>
		public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.textBoxWithHeadlineName, 0);
			list.Add(this.textBoxWithHeadlineHeight, 0);

			GC.KeepAlive(this);
		}

		private void UpdatePressure()
		{
			string measure;

			// Same formula as Pressure, so the label shows the value a caller would read from
			// Pressure.
			double pressure = ValleLia.Math.Calc.Round(
														this.textBoxWithHeadlineHeight.ValueDouble
														*
														9.81, 2);

			{
				measure = " kPa";
			}

			this.labelPressure.Text = pressure.ToString() + measure;

			GC.KeepAlive(this);
		}
	}
}
