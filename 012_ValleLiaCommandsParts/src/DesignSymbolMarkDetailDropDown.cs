/*
 * A tool-window drop-down edits a mark's width and height and a no-print flag. The caller passes
 * the initial values to the constructor and reads them back through read-only properties once
 * DropDownClosed is raised. The form registers with FormManager while shown and unregisters on
 * close before raising the event. Escape closes it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;


using ValleLia.Shading;

using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Architecture;

using ValleLia.Tools;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using Message = System.Windows.Forms.Message;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// DesignSymbolMarkDetailDropDown の概要の説明です。
	/// </summary>
	public class DesignSymbolMarkDetailDropDown : System.Windows.Forms.Form
	{
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineWidth;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineHeight;
		private System.Windows.Forms.CheckBox checkBoxNoPrint;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components;

		/// <summary>
		/// The values go straight into the controls after InitializeComponent creates them. There
		/// are no setters, so they can only be given here.
		/// </summary>
		public DesignSymbolMarkDetailDropDown(double width, double height, bool isNoPrint)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			try
			{
				InitializeComponent();

				// Default font setup runs before the values are filled in. The values do not
				// depend on it.
				Application.DpiHelper.SetupDefaultFont(this);
				this.textBoxWithHeadlineWidth.ValueDouble = width;
				this.textBoxWithHeadlineHeight.ValueDouble = height;
				this.checkBoxNoPrint.Checked = isNoPrint;
			}
			catch
			{
				this.Dispose();
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignSymbolMarkDetailDropDown));
			this.textBoxWithHeadlineWidth = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxWithHeadlineHeight = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.checkBoxNoPrint = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// textBoxWithHeadlineWidth
			// 
			resources.ApplyResources(this.textBoxWithHeadlineWidth, "textBoxWithHeadlineWidth");
			this.textBoxWithHeadlineWidth.Name = "textBoxWithHeadlineWidth";
			this.textBoxWithHeadlineWidth.TabStop = true;
			this.textBoxWithHeadlineWidth.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// textBoxWithHeadlineHeight
			// 
			resources.ApplyResources(this.textBoxWithHeadlineHeight, "textBoxWithHeadlineHeight");
			this.textBoxWithHeadlineHeight.Name = "textBoxWithHeadlineHeight";
			this.textBoxWithHeadlineHeight.TabStop = true;
			this.textBoxWithHeadlineHeight.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// checkBoxNoPrint
			// 
			resources.ApplyResources(this.checkBoxNoPrint, "checkBoxNoPrint");
			this.checkBoxNoPrint.Name = "checkBoxNoPrint";
			this.checkBoxNoPrint.UseVisualStyleBackColor = true;
			// 
			// DesignSymbolMarkDetailDropDown
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.checkBoxNoPrint);
			this.Controls.Add(this.textBoxWithHeadlineHeight);
			this.Controls.Add(this.textBoxWithHeadlineWidth);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "DesignSymbolMarkDetailDropDown";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		#region プロパティ
		public double WidthLocation
		{
			get
			{
				// The width is returned through Calc.Round with 1, not as the raw text box value.
				// HeightLocation reads the same way.
				return ValleLia.Math.Calc.Round(this.textBoxWithHeadlineWidth.ValueDouble, 1);
			}
		}
		public double HeightLocation
		{
			get
			{
				return ValleLia.Math.Calc.Round(this.textBoxWithHeadlineHeight.ValueDouble, 1);
			}
		}
		public bool IsNoPrint
		{
			get
			{
				// This is read live from the box, so it shows the user's last change, not the
				// constructor argument.
				return this.checkBoxNoPrint.Checked;
			}
		}
		#endregion

		#region プログラム

		#region ドロップダウン
		/// <summary> ドロップダウンが閉じられた直後に発生します。</summary>
		public event System.EventHandler DropDownClosed;
		#endregion

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			FormManager.AddDropDown(this);
		}
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed (e);
			// The form is removed from FormManager before DropDownClosed is raised, so listeners
			// see it as already unregistered.
			FormManager.Remove(this);

			if (DropDownClosed != null)
				DropDownClosed(this, e);
		}

		/// <summary>
		/// Escape closes the drop-down and is reported as handled. Other keys are passed to
		/// the base ProcessCmdKey.
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Escape
			if (keyData == (Keys.Escape))
			{
				this.Close();
				return true;
			}
			return base.ProcessCmdKey(ref msg, keyData);
		}
		#endregion
	}
}
