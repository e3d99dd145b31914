/*
 * A modal form for reordering a list of automatic connection settings, either by drag and drop or
 * with up and down buttons. The caller loads the list with SetAutomaticConnectionSettingList,
 * shows the dialog, and on OK reads the new order back with GetAutomaticConnectionSettingList.
 * Each setting passes through Clone on the way in and on the way out. Every row is painted with an
 * icon chosen from the setting's type, followed by the setting's name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Facility
{
	public class AutomaticConnectionSettingsSortDialog : System.Windows.Forms.Form
	{
		private ValleLia.Forms.Controls.ListBox listBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private ValleLia.Forms.Controls.FlatButton downButton;
		private ValleLia.Forms.Controls.FlatButton upButton;

		private System.ComponentModel.Container components = null;

		public AutomaticConnectionSettingsSortDialog()
		{
			try
			{
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				// The designer sets the border to None, so this later assignment is what makes the
				// dialog resizable.
				this.FormBorderStyle = FormBorderStyle.Sizable;
			}
			catch
			{
				// A partly built form is disposed before the exception is rethrown.
				this.Dispose(true);

				throw;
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

		/// <summary>
		/// The up and down buttons are handed to the list box as its row-move buttons, and
		/// drag-drop moves are turned on, so this form has no click handlers of its own.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticConnectionSettingsSortDialog));

			this.listBox = new ValleLia.Forms.Controls.ListBox();
			this.downButton = new ValleLia.Forms.Controls.FlatButton();
			this.upButton = new ValleLia.Forms.Controls.FlatButton();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();

			this.SuspendLayout();

			resources.ApplyResources(listBox, "listBox");
			this.listBox.EnabledRowsMoveInsertByDragDrop = true;
			this.listBox.Name = "listBox";
			this.listBox.OwnerDrawItem = true;
			this.listBox.RowsDownButton = this.downButton;
			this.listBox.RowsUpButton = this.upButton;
			this.listBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.ListBox_DrawItem);

			resources.ApplyResources(downButton, "downButton");
			this.downButton.ButtonImageKey = "ArrowDown";
			this.downButton.FlatStyle = false;
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			this.downButton.ShowText = false;

			resources.ApplyResources(upButton, "upButton");
			this.upButton.ButtonImageKey = "ArrowUp";
			this.upButton.FlatStyle = false;
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
			this.upButton.ShowText = false;

			resources.ApplyResources(okButton, "okButton");
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;

			resources.ApplyResources(cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;

			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.downButton);
			this.Controls.Add(this.upButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.listBox);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AutomaticConnectionSettingsSortDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;

			this.ResumeLayout(false);
		}

		/// <summary>
		/// Returns the list box's current order, cloning each entry; items that are not
		/// AutomaticConnectionSetting are skipped.
		/// </summary>
		public List<AutomaticConnectionSetting> GetAutomaticConnectionSettingList()
		{
			List<AutomaticConnectionSetting> settingList = new List<AutomaticConnectionSetting>();

			for (int i = 0; i < listBox.Items.Count; i++)
			{
				if (listBox.Items[i] is AutomaticConnectionSetting setting)
				{
					settingList.Add(setting.Clone());
				}
			}
			return settingList;
		}

		/// <summary>
		/// Clears the list before adding clones in the given order. A selectedIndex of -1 sets no
		/// selection, and any other value is applied as given.
		/// </summary>
		public void SetAutomaticConnectionSettingList(List<AutomaticConnectionSetting> settingList, int selectedIndex)
		{
			listBox.Items.Clear();

			foreach (AutomaticConnectionSetting setting in settingList)
			{
				listBox.Items.Add(setting.Clone());
			}

			if (selectedIndex != -1)
			{
				listBox.SelectedIndex = selectedIndex;
			}
		}

		public void ListBox_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			// The background is painted before the index checks, so even a call with no valid item
			// clears its area.
			e.DrawBackground();

			if (e.Index >= 0)
			{
				ValleLia.Forms.Controls.ListBox listBox = this.listBox;

				if (e.Index < listBox.Items.Count)
				{
					AutomaticConnectionSetting setting = (AutomaticConnectionSetting)listBox.Items[e.Index];

					string name = setting.SettingName;
					// Uses the same key pattern as the edit dialog's type drop-down, with the
					// type's string form in the middle.
					string imageKeyName = "Cmd.Facility.AutomaticConnection" + setting.SettingType + "Create";
					Color backColor = e.BackColor;
					Color foreColor = e.ForeColor;
					Rectangle rectangle = e.Bounds;

					ValleLia.Forms.ControlPaint.DrawImageItem(e.Graphics, imageKeyName, name, e.Font, rectangle, foreColor, backColor);
				}
			}
		}
	}
}
