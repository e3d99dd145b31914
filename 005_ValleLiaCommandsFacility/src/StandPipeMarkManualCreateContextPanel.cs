/*
 * Context-menu panel that mirrors the command's lead-line, purpose, arrow direction and text
 * options, and writes each change straight back to the panels it was given. InitParam copies the
 * current values in and only then sets bStarted, so the change events fired while filling the
 * controls do not write back. If any step of construction throws, the constructor disposes the
 * control itself.
 */
using System;
using System.ComponentModel;
using System.Resources;
using System.Drawing;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using CheckBox = System.Windows.Forms.CheckBox;

namespace ValleLia.Commands.Facility {
	public class StandPipeMarkManualCreateContextPanel : UserControl {

		private ComboBoxWithHeadline comboBoxWithHeadlineDirection;
		private CheckBox checkBoxLeadLine;
		private ComboBoxWithHeadline comboBoxWithHeadlinePurpose;
		private TextLinkBox richTextBoxString;
		private IContainer components;

		//宣言
		private bool bStarted;
		private StandPipeMarkManualCreatePanel panel = null;
		private StandPipeMarkManualCreateTextPanel textPanel = null;

		public StandPipeMarkManualCreateContextPanel(StandPipeMarkManualCreatePanel panel, StandPipeMarkManualCreateTextPanel textPanel) {
			// initialized stays false if any step throws, so finally disposes the half-built
			// control before the exception leaves.
			bool initialized = false;
			try {
				InitializeComponent();
				DpiHelper.SetupDefaultFont((ContainerControl)this);

				this.panel = panel;
				this.textPanel = textPanel;

				InitParam();

				initialized = true;
			}
			finally {
				if (!initialized) {
					Dispose(true);
				}
			}
		}

		private void DisposeComponents() {
			if (components != null) {
				components.Dispose();
			}

			GC.KeepAlive(this);
		}

		protected override void Dispose(bool disposing) {
			if (disposing) {
				// Owned components are released before the base control, and base disposal still
				// runs if that throws.
				try {
					DisposeComponents();
				}
				finally {
					base.Dispose(true);
				}
			}
			else {
				base.Dispose(false);
			}
		}

		private void InitializeComponent() {
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StandPipeMarkManualCreateContextPanel));
			this.comboBoxWithHeadlineDirection = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.checkBoxLeadLine = new System.Windows.Forms.CheckBox();
			this.comboBoxWithHeadlinePurpose = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.richTextBoxString = new ValleLia.Forms.Controls.TextLinkBox();
			this.SuspendLayout();
			// 
			// comboBoxWithHeadlineDirection
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineDirection, "comboBoxWithHeadlineDirection");
			this.comboBoxWithHeadlineDirection.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithHeadlineDirection.Name = "comboBoxWithHeadlineDirection";
			this.comboBoxWithHeadlineDirection.SelectedIndexChanged += new System.EventHandler(this.ComboBoxWithHeadlineDirection_SelectedIndexChanged);
			// 
			// checkBoxLeadLine
			// 
			resources.ApplyResources(this.checkBoxLeadLine, "checkBoxLeadLine");
			this.checkBoxLeadLine.Name = "checkBoxLeadLine";
			this.checkBoxLeadLine.UseVisualStyleBackColor = true;
			this.checkBoxLeadLine.CheckedChanged += new System.EventHandler(this.CheckBoxLeadLine_CheckedChanged);
			// 
			// comboBoxWithHeadlinePurpose
			// 
			resources.ApplyResources(this.comboBoxWithHeadlinePurpose, "comboBoxWithHeadlinePurpose");
			this.comboBoxWithHeadlinePurpose.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithHeadlinePurpose.Name = "comboBoxWithHeadlinePurpose";
			this.comboBoxWithHeadlinePurpose.SelectedIndexChanged += new System.EventHandler(this.ComboBoxWithHeadlinePurpose_SelectedIndexChanged);
			// 
			// richTextBoxString
			// 
			resources.ApplyResources(this.richTextBoxString, "richTextBoxString");
			this.richTextBoxString.AddBrace = false;
			this.richTextBoxString.DetectUrls = false;
			this.richTextBoxString.Name = "richTextBoxString";
			this.richTextBoxString.NonAltEnter = false;
			this.richTextBoxString.NotLink = false;
			this.richTextBoxString.StringFormat = "";
			this.richTextBoxString.TextChanged += new System.EventHandler(this.RichTextBoxString_TextChanged);
			// 
			// StandPipeMarkManualCreateContextPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.richTextBoxString);
			this.Controls.Add(this.comboBoxWithHeadlineDirection);
			this.Controls.Add(this.checkBoxLeadLine);
			this.Controls.Add(this.comboBoxWithHeadlinePurpose);
			this.Name = "StandPipeMarkManualCreateContextPanel";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// ダイアログ情報の初期化
		/// </summary>
		private void InitParam() {
			// Either panel may be null; its controls then keep their designer defaults.
			if (this.panel != null) {
				this.checkBoxLeadLine.Checked = this.panel.LeadLine;
				this.panel.CopyArrowDirectionComboBox(this.comboBoxWithHeadlineDirection);
				this.panel.CopyPurposeComboBox(this.comboBoxWithHeadlinePurpose);
			}
			if (this.textPanel != null) {
				this.richTextBoxString.Text = this.textPanel.SizeString;
			}

			this.bStarted = true;
		}

		// 引出し線
		private void CheckBoxLeadLine_CheckedChanged(object sender, EventArgs e) {
			if (this.bStarted) {
				this.panel.LeadLine = this.checkBoxLeadLine.Checked;

				GC.KeepAlive(this);
			}
		}
		// 用途
		private void ComboBoxWithHeadlinePurpose_SelectedIndexChanged(object sender, EventArgs e) {
			if (this.bStarted) {
				// The selected index is passed as-is, so the combo order must match the panel's
				// purpose list.
				this.panel.PurposeIndex = this.comboBoxWithHeadlinePurpose.SelectedIndex;

				GC.KeepAlive(this);
			}
		}
		// 矢印の方向
		private void ComboBoxWithHeadlineDirection_SelectedIndexChanged(object sender, EventArgs e) {
			if (this.bStarted) {
				// The index is passed as-is; CreateMark reads 0 as no arrow, 1 as upstream and any
				// other index as downstream.
				this.panel.ArrowDirection = this.comboBoxWithHeadlineDirection.SelectedIndex;

				GC.KeepAlive(this);
			}
		}
		// 配管文字
		private void RichTextBoxString_TextChanged(object sender, EventArgs e) {
			if (this.bStarted) {
				this.textPanel.SizeString = this.richTextBoxString.Text;

				GC.KeepAlive(this);
			}
		}
	}
}
