/*
 * Small tool window with three radio buttons that selects a room arrangement mode and stores it as
 * an integer application parameter. OnShown reads the stored value to check one button, and
 * OnClosed writes the checked button back. The choice therefore persists between openings without
 * the caller reading the form.
 */
using ValleLia.Entities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
	public class PartsArrangementModeDlg : Form
	{
		private Container components = null;
		private RadioButton radioButton1;
		private RadioButton radioButton2;
		private RadioButton radioButton3;
		private Label label1;

		public PartsArrangementModeDlg()
		{
			// Windows フォーム デザイナでは、この呼び出しが必要です。
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);			
		}
		/// <summary>
		/// 後処理
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing) {
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード

		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsArrangementModeDlg));
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.radioButton3 = new System.Windows.Forms.RadioButton();
			this.label1 = new System.Windows.Forms.Label();
			this.SuspendLayout();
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
			// radioButton3
			// 
			resources.ApplyResources(this.radioButton3, "radioButton3");
			this.radioButton3.Name = "radioButton3";
			this.radioButton3.TabStop = true;
			this.radioButton3.UseVisualStyleBackColor = true;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.radioButton3);
			this.Controls.Add(this.radioButton2);
			this.Controls.Add(this.radioButton1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Name = "PartsArrangementModeDlg";
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Kept under a fixed parameter key, reading 1 when nothing has been saved. Being static,
		/// it can be read without opening the form.
		/// </summary>
		public static int RoomArrangementType
		{
			get
			{
				const string	key = "CmdPanel.Parts.PartsArrangementModeDlg.RoomArrangementType";
				return ValleLia.Application.Parameters.GetInt32(key, 1);
            }
			set
			{
				const string	key = "CmdPanel.Parts.PartsArrangementModeDlg.RoomArrangementType";
				ValleLia.Application.Parameters.set_Int32(key, value);
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            ValleLia.Application.FormManager.AddDropDown(this);

			// A stored 0 checks the first button, 1 the second, and any other value the third. For
			// example, a stored 5 shows the third button and is saved back as 2 on close.
			switch (RoomArrangementType)
			{
				case 0:
                    radioButton1.Checked = true;
                    radioButton2.Checked = false;
                    radioButton3.Checked = false;
                    break;

                case 1:
                    radioButton1.Checked = false;
                    radioButton2.Checked = true;
                    radioButton3.Checked = false;
                    break;

				default:
                    radioButton1.Checked = false;
                    radioButton2.Checked = false;
                    radioButton3.Checked = true;
                    break;
            }
		}

		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			ValleLia.Application.FormManager.Remove(this);

			// The value 2 is kept when the third button, or no button, is checked.
			int intNumStatus = 2;
			if (radioButton1.Checked)
				intNumStatus = 0;
			else
				intNumStatus = (radioButton2.Checked) ? 1 : intNumStatus;

			RoomArrangementType = intNumStatus;
		}

		/// <summary>
		/// SendKeysでESCが送られると閉じる
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (keyData == Keys.Escape)
			{
				Close();
				return true;
			}
			return base.ProcessDialogKey(keyData);
		}
	}
}
