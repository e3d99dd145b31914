/*
 * Asks for a classification name and a tab name, and offers the names found in the marker
 * management data. The remembered values are stored under keys ending in readSettingName, so each
 * caller keeps its own defaults. On an OK close the values are checked, saved only once the close
 * goes through, and read back through Classification and Tab.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Forms;

using MessageBox = ValleLia.Application.MessageBox;
namespace ValleLia.Commands.Drawing
{
	public class DordeNoMakerSettingDialog : Form, IMoveFocusByEnterKey
	{
		private Button buttonCancel;
		private Button buttonOK;
		private Forms.Controls.ValueBox tabValueBox;
		private Forms.Controls.ValueBox classificationValueBox;
		private Forms.Controls.Label label1;

		private System.ComponentModel.Container components;

		private Tools.MarkerManagementInfos infos;
		/// <summary>
		/// Suffix added to the parameter keys; it keeps the remembered values of different callers
		/// apart.
		/// </summary>
		private string readSettingName;
		public DordeNoMakerSettingDialog(Tools.MarkerManagementInfos infos, string readSettingName)
		{
			InitializeComponent();
			FormBorderStyle = FormBorderStyle.Sizable;
			// Set after InitializeComponent, so the designer size becomes the smallest allowed
			// size once the border is made sizable.
			MinimumSize = this.Size;
			Application.DpiHelper.SetupDefaultFont(this);
			this.infos = infos;
			this.readSettingName = readSettingName;
			classificationValueBox.Items.AddRange(infos.GetClassificationList());
			// The tab list is filled only when the current classification exists in infos;
			// otherwise it stays empty.
			if (this.infos[classificationValueBox.Value] != null)
			{
				this.tabValueBox.Items.AddRange(this.infos[this.classificationValueBox.Value].GetTabList());
			}
			// Saved values are applied after the item lists are filled; both fall back to the same
			// fixed text when nothing has been saved.
			string default_classification = Application.Parameters.GetString("CmdPanel.Drawing.DordeNoMakerSettingDialog.Classification" + readSettingName, "照度測定");
			classificationValueBox.Value = default_classification;
			string default_tab = Application.Parameters.GetString("CmdPanel.Drawing.DordeNoMakerSettingDialog.Tab" + readSettingName, "照度測定");
			tabValueBox.Value = default_tab;
		}
		#region "Windows フォーム デザイナで生成されたコード "

		protected override void Dispose(bool disposing)
		{
			try
      {

        if (disposing)
				{
					if ((this.components != null))
					{
						this.components.Dispose();
					}
				}
			}
      finally
      {
				base.Dispose(disposing);
      }
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DordeNoMakerSettingDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.tabValueBox = new Forms.Controls.ValueBox();
			this.classificationValueBox = new Forms.Controls.ValueBox();
			this.label1 = new Forms.Controls.Label();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// tabValueBox
			// 
			resources.ApplyResources(this.tabValueBox, "tabValueBox");
			this.tabValueBox.Name = "tabValueBox";
			this.tabValueBox.Style = Forms.Controls.ValueBoxStyle.DropDown;
			// 
			// classificationValueBox
			// 
			resources.ApplyResources(this.classificationValueBox, "classificationValueBox");
			this.classificationValueBox.Name = "classificationValueBox";
			this.classificationValueBox.Style = Forms.Controls.ValueBoxStyle.DropDown;
			this.classificationValueBox.ValueChanged += new System.EventHandler(this.ClassificationValueBox_ValueChanged);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// DordeNoMakerSettingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.label1);
			this.Controls.Add(this.tabValueBox);
			this.Controls.Add(this.classificationValueBox);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DordeNoMakerSettingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.DordeNoMakerSettingDialog_FormClosing);
			this.ResumeLayout(false);
		}

		#endregion

		public string Classification
    {
			get
      {
				return classificationValueBox.Value;
			}
		}

		public string Tab
    {
			get
      {
				return tabValueBox.Value;
			}
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			// OnFormClosed runs only when closing was not cancelled, so values that failed the
			// FormClosing checks are never saved.
			if (DialogResult == DialogResult.OK)
			{
				Application.Parameters.set_String("CmdPanel.Drawing.DordeNoMakerSettingDialog.Classification" + readSettingName, classificationValueBox.Value);
				Application.Parameters.set_String("CmdPanel.Drawing.DordeNoMakerSettingDialog.Tab" + readSettingName, tabValueBox.Value);
			}
		}

    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
			// Both boxes go in group 0, classification first.
			list.Add(classificationValueBox, 0);
			list.Add(tabValueBox, 0);
    }

    private void DordeNoMakerSettingDialog_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
    {
      // Cancel and other non-OK closes skip every check.
      if (DialogResult != DialogResult.OK)
      {
        return;
      }
      // Only the first failing check is reported: empty classification, then empty tab, then the
      // '|' test.
      if (string.IsNullOrEmpty(classificationValueBox.Value))
      {
        MessageBox.ShowError("分類が入力されていません。", this.Text);
        e.Cancel = true;
        classificationValueBox.Focus();
			}
      else if (string.IsNullOrEmpty(tabValueBox.Value))
      {
        MessageBox.ShowError("タブが入力されていません。", this.Text);
				e.Cancel = true;
				tabValueBox.Focus();
			}
			else
			{
				List<Forms.Controls.ValueBox> list = new List<Forms.Controls.ValueBox>();
				list.Add(classificationValueBox);
				list.Add(tabValueBox);
				foreach (Forms.Controls.ValueBox vb in list)
				{
					// A '|' in either value blocks the close. For example, "A|B" gives index 1,
					// the message quotes '|', and focus moves to that box.
					int index = vb.Value.IndexOfAny(new char[] { '|' });
					if (index >= 0)
					{
						Application.MessageBox.ShowError(string.Format("{0}に'{1}'は使用できません。", vb.Title, vb.Value[index]), this.Text);
						e.Cancel = true;
						vb.Focus();
						break;
					}
				}
			}
    }

    private void ClassificationValueBox_ValueChanged(object sender, EventArgs e)
    {
			tabValueBox.Items.Clear();
			// The tabs are cleared first, so a classification with no match in infos leaves an
			// empty list.
			if (infos[classificationValueBox.Value] != null)
			{
				tabValueBox.Items.AddRange(infos[classificationValueBox.Value].GetTabList());
			}
		}
	}
}
