/*
 * Shows a small panel that mirrors, and lets the user edit, two settings held by the two panels
 * passed to the constructor. One pair of radio buttons picks single or double and writes
 * `panel1.Single`. A group of three picks the view range and writes `panel2.SingleChangeMode`.
 * After the controls are built and the panels stored, `InitParam` copies the panels' current state
 * into the buttons. Choosing single or double also rewrites the captions of the three range
 * buttons.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// 単複切換え設定用コンテキストパネル.
	/// </summary>
	public class SingleChangeContextPanel : System.Windows.Forms.UserControl
	{
		private FlatComboBox flatComboBox1;
		private ValleLia.Forms.Controls.TextBoxWithUnit textBoxWithUnitHeight2;
		private System.Windows.Forms.Panel panel5;
		private System.Windows.Forms.Panel panel3;
		private System.Windows.Forms.RadioButton radioButtonDouble;
		private System.Windows.Forms.RadioButton radioButtonSingle;
		private System.Windows.Forms.RadioButton radioButtonOnly;
		private System.Windows.Forms.RadioButton radioButtonAll;
		private System.Windows.Forms.RadioButton radioButtonFlatOnly;
		private System.Windows.Forms.Label labelSeparator;
		/// <summary>
		/// 単複切換えパネル.
		/// </summary>
		private SingleChangePanel panel1;
		/// <summary>
		/// 複線化モードパネル.
		/// どの範囲を対象に複線化を行うか指定するパネル。
		/// </summary>
		private SingleChangeModePanel panel2;
		/// <summary>
		/// 初期化が完了したかどうか.
		/// </summary>
		private bool bStarted;
		/// <summary>
		/// Designer Helper
		/// </summary>
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// SingleChangeContextPanelのコンストラクタ.
		/// パネルをセットしてパラメータを初期化する。
		/// </summary>
		/// <param name="panel1"></param>
		/// <param name="panel2"></param>
		public SingleChangeContextPanel(SingleChangePanel panel1, SingleChangeModePanel panel2)
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			// 初期化はまだすんでいない。
			this.bStarted = false;
			// 変数を保存。
			this.panel1 = panel1;
			this.panel2 = panel2;
			// 対象モードを取得。
			InitParam();
		}

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Only the designer container is disposed here; the two panels passed in are not
			// disposed by this control.
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SingleChangeContextPanel));
			this.panel5 = new System.Windows.Forms.Panel();
			this.radioButtonDouble = new System.Windows.Forms.RadioButton();
			this.radioButtonSingle = new System.Windows.Forms.RadioButton();
			this.panel3 = new System.Windows.Forms.Panel();
			this.labelSeparator = new System.Windows.Forms.Label();
			this.radioButtonFlatOnly = new System.Windows.Forms.RadioButton();
			this.radioButtonOnly = new System.Windows.Forms.RadioButton();
			this.radioButtonAll = new System.Windows.Forms.RadioButton();
			this.panel5.SuspendLayout();
			this.panel3.SuspendLayout();
			this.SuspendLayout();
			// 
			// panel5
			// 
			resources.ApplyResources(this.panel5, "panel5");
			this.panel5.Controls.Add(this.radioButtonDouble);
			this.panel5.Controls.Add(this.radioButtonSingle);
			this.panel5.Name = "panel5";
			// 
			// radioButtonDouble
			// 
			resources.ApplyResources(this.radioButtonDouble, "radioButtonDouble");
			this.radioButtonDouble.Name = "radioButtonDouble";
			this.radioButtonDouble.UseVisualStyleBackColor = true;
			// 
			// radioButtonSingle
			// 
			resources.ApplyResources(this.radioButtonSingle, "radioButtonSingle");
			this.radioButtonSingle.Checked = true;
			this.radioButtonSingle.Name = "radioButtonSingle";
			this.radioButtonSingle.TabStop = true;
			this.radioButtonSingle.UseVisualStyleBackColor = true;
			this.radioButtonSingle.CheckedChanged += new System.EventHandler(this.radioButtonSingle_CheckedChanged);
			// 
			// panel3
			// 
			resources.ApplyResources(this.panel3, "panel3");
			this.panel3.Controls.Add(this.labelSeparator);
			this.panel3.Controls.Add(this.radioButtonFlatOnly);
			this.panel3.Controls.Add(this.radioButtonOnly);
			this.panel3.Controls.Add(this.radioButtonAll);
			this.panel3.Name = "panel3";
			// 
			// labelSeparator
			// 
			resources.ApplyResources(this.labelSeparator, "labelSeparator");
			this.labelSeparator.BackColor = System.Drawing.SystemColors.ControlText;
			this.labelSeparator.Name = "labelSeparator";
			// 
			// radioButtonFlatOnly
			// 
			resources.ApplyResources(this.radioButtonFlatOnly, "radioButtonFlatOnly");
			this.radioButtonFlatOnly.Name = "radioButtonFlatOnly";
			this.radioButtonFlatOnly.UseVisualStyleBackColor = true;
			this.radioButtonFlatOnly.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// radioButtonOnly
			// 
			resources.ApplyResources(this.radioButtonOnly, "radioButtonOnly");
			this.radioButtonOnly.Name = "radioButtonOnly";
			this.radioButtonOnly.UseVisualStyleBackColor = true;
			this.radioButtonOnly.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// radioButtonAll
			// 
			resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
			this.radioButtonAll.Checked = true;
			this.radioButtonAll.Name = "radioButtonAll";
			this.radioButtonAll.TabStop = true;
			this.radioButtonAll.UseVisualStyleBackColor = true;
			this.radioButtonAll.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// SingleChangeContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.panel3);
			this.Controls.Add(this.panel5);
			this.Name = "SingleChangeContextPanel";
			this.panel5.ResumeLayout(false);
			this.panel3.ResumeLayout(false);
			this.panel3.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// 初期化を行う.
		/// </summary>
		private void InitParam()
		{
			// 対象
			if(panel1 != null)
			{
				// `InitializeComponent` checks `radioButtonSingle` by default. If `panel1.Single`
				// is false, checking double unchecks single, and its handler writes `Single =
				// false` back and switches the captions to the double wording. If it is true,
				// nothing changes and no handler runs.
				this.radioButtonDouble.Checked = (panel1.Single ? false : true);
				this.radioButtonSingle.Checked = (panel1.Single ? true : false);
			}

			// 範囲
			if(panel2 != null)
			{
				// Any mode other than `Only` or `Flat` selects `radioButtonAll`.
				if(panel2.SingleChangeMode == SingleChangeModePanel.ChangeMode.Only)
				{
					radioButtonAll.Checked = false;
					radioButtonOnly.Checked = true;
					radioButtonFlatOnly.Checked = false;
				}
				else if (panel2.SingleChangeMode == SingleChangeModePanel.ChangeMode.Flat)
				{
					radioButtonAll.Checked = false;
					radioButtonOnly.Checked = false;
					radioButtonFlatOnly.Checked = true;
				}
				else
				{
					radioButtonAll.Checked = true;
					radioButtonOnly.Checked = false;
					radioButtonFlatOnly.Checked = false;
				}
			}

			// 初期化終了
			this.bStarted = true;
		}

		/// <summary>
		/// 単線複線化対象の 指定変更 を行う.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void radioButtonSingle_CheckedChanged(object sender, System.EventArgs e)
		{
			// This runs both when single becomes checked and when it is unchecked by double, so
			// `panel1.Single` always matches the single button. The captions set here replace the
			// ones loaded from resources.
			this.panel1.Single = this.radioButtonSingle.Checked;
			if (this.radioButtonSingle.Checked)
			{
				this.radioButtonAll.Text = "すべてのビューで単線にする";
				this.radioButtonFlatOnly.Text = "平面ビューで単線にする";
				this.radioButtonOnly.Text = "現在のビューだけで単線にする";
			}
			else
			{
				this.radioButtonAll.Text = "すべてのビューで複線にする";
				this.radioButtonFlatOnly.Text = "平面ビューで複線にする";
				this.radioButtonOnly.Text = "現在のビューだけで複線にする";
			}
		}

		/// <summary>
		/// 単線複線化対象ビューの 指定変更 を行う.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void RadioButton_CheckedChanged(object sender, System.EventArgs e)
		{
			// Each of the three buttons raises this handler, including the one being unchecked.
			// Reading whichever button is now checked, in the order Flat, Only, then All, leaves
			// `panel2` matching the final selection.
			if (radioButtonFlatOnly.Checked)
			{
				this.panel2.SingleChangeMode = SingleChangeModePanel.ChangeMode.Flat;
			}
			else if (radioButtonOnly.Checked)
			{
				this.panel2.SingleChangeMode = SingleChangeModePanel.ChangeMode.Only;
			}
			else
			{
				this.panel2.SingleChangeMode = SingleChangeModePanel.ChangeMode.All;
			}
		}
	}
}
