/*
 * Two WinForms user controls for a parts command. SpotPartsReplacementTextControl edits a
 * subscript text and keeps it mirrored into the SpotPartsAlignmentPanel it was built with. A
 * history drop-down and a subscript setting dialog both feed values back into that text, and the
 * dialog can also change the enabled state and the panel's subscript list.
 * DesignSymbolAddMarkPanel wraps one check box whose state is loaded from and saved to Settings
 * under a fixed key.
 */
using static ValleLia.Application;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
 

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// SpotPartsReplacementTextControl の概要の説明です。
	/// </summary>
	public class SpotPartsReplacementTextControl : System.Windows.Forms.UserControl
	{
		private ValleLia.Forms.Controls.FlatComboBox flatComboBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxWithHeadlineSymbolSubscript;
		private ValleLia.Forms.Controls.FlatButton subscriptDropButton;
		private ValleLia.Forms.Controls.FlatButton subscriptEditButton;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components;
		/// <summary>
		/// The alignment panel that every edit here is read from and written back to; handlers
		/// other than InitPanel and the text-change handler use it without a null check.
		/// </summary>
		private SpotPartsAlignmentPanel panel;
		public SpotPartsReplacementTextControl(SpotPartsAlignmentPanel panel)
		{
			// Child controls must exist before InitPanel writes into the text box, so
			// InitializeComponent runs first and the panel field is set before InitPanel reads it.
			InitializeComponent();
			this.panel = panel;
			this.InitPanel();
			this.Text = "添字";
			// The whole control follows the panel's editable flag, while the next call enables or
			// disables only the text box and drop button, leaving the edit button tied to the
			// control's own Enabled.
			this.Enabled = panel.GetSymbolSubscriptEditable();
			this.SetSymbolSubscriptEnable(panel.GetSymbolSubscriptEnable());
		}
		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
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
		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsReplacementTextControl));
			this.textBoxWithHeadlineSymbolSubscript = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.subscriptDropButton = new ValleLia.Forms.Controls.FlatButton();
			this.subscriptEditButton = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// textBoxWithHeadlineSymbolSubscript
			// 
			resources.ApplyResources(this.textBoxWithHeadlineSymbolSubscript, "textBoxWithHeadlineSymbolSubscript");
			this.textBoxWithHeadlineSymbolSubscript.Name = "textBoxWithHeadlineSymbolSubscript";
			this.textBoxWithHeadlineSymbolSubscript.TitleAlwaysEnabled = true;
			this.textBoxWithHeadlineSymbolSubscript.TextChanged += new System.EventHandler(this.textBoxWithHeadlineSymbolSubscript_TextChanged);
			// 
			// subscriptDropButton
			// 
			resources.ApplyResources(this.subscriptDropButton, "subscriptDropButton");
			this.subscriptDropButton.DropDownButton = true;
			this.subscriptDropButton.FlatStyle = false;
			this.subscriptDropButton.Name = "subscriptDropButton";
			this.subscriptDropButton.ButtonClick += new System.EventHandler(this.subscriptDropButton_Click);
			// 
			// subscriptEditButton
			// 
			resources.ApplyResources(this.subscriptEditButton, "subscriptEditButton");
			this.subscriptEditButton.ButtonImageKey = "Cmd.Electric.SymbolSubScriptAdd";
			this.subscriptEditButton.DropDownButtonFlatStyle = false;
			this.subscriptEditButton.FlatStyle = false;
			this.subscriptEditButton.Name = "subscriptEditButton";
			this.subscriptEditButton.ShowImage = true;
			this.subscriptEditButton.ShowText = false;
			this.subscriptEditButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.subscriptEditButton.ButtonClick += new System.EventHandler(this.subscriptEditButton_Click);
			// 
			// SpotPartsReplacementTextControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.subscriptEditButton);
			this.Controls.Add(this.textBoxWithHeadlineSymbolSubscript);
			this.Controls.Add(this.subscriptDropButton);
			this.Name = "SpotPartsReplacementTextControl";
			this.ResumeLayout(false);

		}
		#endregion
		public string SymbolSubscriptText {
			get {
				return this.textBoxWithHeadlineSymbolSubscript.Text;
			}
			set {
				this.textBoxWithHeadlineSymbolSubscript.Text = value;
			}
		}
		public event EventHandler PanelChanged;
		protected void OnPanelChanged(object sender, EventArgs e)
		{
			if (PanelChanged != null)
				PanelChanged(sender, e);
		}
		public event EventHandler DialogChanged;
		protected void OnDialogChanged(object sender, EventArgs e)
		{
			if (DialogChanged != null)
				DialogChanged(sender, e);
		}
		public void InitPanel()
		{
			SpotPartsAlignmentPanel p = this.panel;
			if (p != null) {
				this.SymbolSubscriptText = p.SymbolSubscriptText;
			}
		}
		void SetSymbolSubscriptEnable(bool enable)
		{
			this.textBoxWithHeadlineSymbolSubscript.Enabled = enable;
			this.subscriptDropButton.Enabled = enable;
		}
		/// <summary>
		/// Writes each text change straight into the panel, then raises PanelChanged with the
		/// original sender, so listeners see the panel already updated.
		/// </summary>
		void textBoxWithHeadlineSymbolSubscript_TextChanged(object sender, EventArgs e)
		{
			if (panel != null)
				panel.SymbolSubscriptText = SymbolSubscriptText;
			this.OnPanelChanged(sender, e);
		}
		void subscriptDropButton_Click(object sender, EventArgs e)
		{
			ValleLia.Tools.StringCollection array = new ValleLia.Tools.StringCollection();
			// The string is passed as the history key of the drop-down list; the collection starts
			// empty.
			DropDownFormPinList fp = new DropDownFormPinList("Cmd.DesignSymbolSubscript.Text.History", array);
			System.Drawing.Size formSize = fp.Size;
			System.Drawing.Rectangle boxBounds = this.textBoxWithHeadlineSymbolSubscript.BoxBounds;
			// Places the drop-down just below the text box's screen-space box, sized to the form's
			// own size; the edit dialog below is placed the same way.
			System.Drawing.Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.textBoxWithHeadlineSymbolSubscript.RectangleToScreen(boxBounds), formSize);
			fp.Bounds = dropDownBounds;

			// Appends this control's handler to any handler already on Closed instead of replacing
			// it.
			fp.Closed = (DropDownFormPinList.TextHistoryCloseEventHandler)System.Delegate.Combine(fp.Closed, new DropDownFormPinList.TextHistoryCloseEventHandler(this.subscriptDropButtonClosed));
			fp.Show(this);
		}
		void subscriptDropButtonClosed(string text, System.Collections.Generic.List<bool> checkes)
		{
			// An empty or null selection leaves the current subscript text unchanged.
			if (string.IsNullOrEmpty(text))
				return;
			SymbolSubscriptText = text;
		}
		void subscriptEditButton_Click(object sender, EventArgs e)
		{
			SpotPartsAlignmentPanel p = this.panel;
			// Hands the dialog the panel's live subscript list together with its backup list.
			SpotPartsAlignmentSubscriptSettingDialog dialog = new SpotPartsAlignmentSubscriptSettingDialog(panel.SubscriptList, p.SubscriptBackupList);
			System.Drawing.Size formSize = dialog.Size;
			System.Drawing.Rectangle boxBounds = this.textBoxWithHeadlineSymbolSubscript.BoxBounds;
			System.Drawing.Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(this.textBoxWithHeadlineSymbolSubscript.RectangleToScreen(boxBounds), formSize);
			dialog.Bounds = dropDownBounds;
			dialog.FirstRowChanged += new System.EventHandler(textBoxWithHeadlineSymbolSubscript_SetText);
			dialog.RowsCountChanged += new System.EventHandler(this.textBoxWithHeadlineSymbolSubscript_SetEnabled);
			dialog.SubscriptChanged += new System.EventHandler(this.subscriptSettingDialogSubscriptChanged);
			dialog.Show(this);
		}

		/// <summary>
		/// Copies the dialog's list back into the panel only when the sender really is the setting
		/// dialog, but raises DialogChanged either way.
		/// </summary>
		void subscriptSettingDialogSubscriptChanged(object sender, EventArgs e) {
			SpotPartsAlignmentSubscriptSettingDialog dialog = sender as SpotPartsAlignmentSubscriptSettingDialog;
			if (dialog != null) {
				panel.SubscriptList = dialog.SubscriptList;
			}
			this.OnDialogChanged(sender, e);
		}

		void textBoxWithHeadlineSymbolSubscript_SetText(object sender, EventArgs e)
		{
			// The dialog passes the new first-row text as the sender; a sender that is not a
			// string sets the text to null.
			SymbolSubscriptText = sender as string;
		}

		void textBoxWithHeadlineSymbolSubscript_SetEnabled(object sender, EventArgs e)
		{
			// The sender must be a boxed int row count, or the unboxing cast throws. For example,
			// a count of 3 enables editing here and on the panel, while 0 disables both and clears
			// the text in both places.
			if ((int)(sender)>=1) {
				SetSymbolSubscriptEnable(true);
				panel.SetSymbolSubscriptEnable(true);
			} else
			{
				SetSymbolSubscriptEnable(false);
				SymbolSubscriptText = "";
				panel.SetSymbolSubscriptEnable(false);
				panel.SymbolSubscriptText = "";
			}
		}
	}

	public class DesignSymbolAddMarkPanel : System.Windows.Forms.UserControl, ICommandChildPanel
	{
		private System.Windows.Forms.CheckBox checkBoxAddMark;
		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components;
		public DesignSymbolAddMarkPanel()
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			this.Text = "略号";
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
		#region コンポーネント デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DesignSymbolAddMarkPanel));
			this.checkBoxAddMark = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBoxAddMark
			// 
			resources.ApplyResources(this.checkBoxAddMark, "checkBoxAddMark");
			this.checkBoxAddMark.Checked = true;
			this.checkBoxAddMark.CheckState = System.Windows.Forms.CheckState.Checked;
			this.checkBoxAddMark.Name = "checkBoxAddMark";
			this.checkBoxAddMark.UseVisualStyleBackColor = true;
			this.checkBoxAddMark.CheckedChanged += new System.EventHandler(this.CheckBoxAddMark_CheckedChanged);
			// 
			// DesignSymbolAddMarkPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.checkBoxAddMark);
			this.Name = "DesignSymbolAddMarkPanel";
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		/// <summary>
		/// Raised with this panel as sender and null event arguments whenever the box is checked or
		/// unchecked.
		/// </summary>
		public event EventHandler AddMarkChecked;
		protected void OnAddMarkChecked(EventArgs e)
		{
			if (AddMarkChecked != null)
				AddMarkChecked(this, e);
		}
		public bool IsAddMark {
			get {
				return this.checkBoxAddMark.Checked;
			}
			set {
				this.checkBoxAddMark.Checked = value;
			}
		}
		/// <summary>
		/// Loads the check state from Settings, falling back to checked when the key has no stored
		/// value; UpdateParameters writes back under the same key.
		/// </summary>
		public virtual void AcquireParameters()
		{
			string key = "Cmd.DesignSymbolAddMarkPanel.IsAddMark";
			this.IsAddMark = Settings.GetBoolean(key, true);
		}
		public virtual void UpdateParameters()
		{
			string key = "Cmd.DesignSymbolAddMarkPanel.IsAddMark";
			Settings.set_Boolean(key, this.IsAddMark);
		}
		public void CheckBoxAddMark_CheckedChanged(object sender, EventArgs e)
		{
			this.OnAddMarkChecked(null);
		}
	}
}
