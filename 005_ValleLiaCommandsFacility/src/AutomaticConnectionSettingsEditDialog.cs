/*
 * A modal form for naming an automatic connection setting, choosing its type from an owner-drawn
 * drop-down and entering a comment. The constructor fills the type list from the application's
 * "AutomaticConnectionSettingType" value list, filtered by an optional enabled set, then selects
 * the first entry and updates the OK button. Callers write and read the values through
 * SettingName, SettingComment and SettingType. The name is checked against the supplied used names
 * only when the form closes with OK, and a clash cancels the close.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Facility
{
	public class AutomaticConnectionSettingsEditDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private ValleLia.Forms.Controls.ValueBox settingsValueBox;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TextBox commentTextBox;
		private ValleLia.Forms.Controls.ValueBox nameValueBox;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label3;

		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Names that other settings already use; read only in the closing check.
		/// </summary>
		private System.Collections.Specialized.StringCollection usedNames;

		/// <summary>
		/// A null enabledTypes offers every entry of the value list; otherwise only items whose
		/// Value converts to a member of the set are added.
		/// </summary>
		public AutomaticConnectionSettingsEditDialog(System.Collections.Specialized.StringCollection usedNames, HashSet<AutomaticConnectionSettingType> enabledTypes)
		{
			try
			{
				InitializeComponent();
				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				// InitializeComponent sets the border to None, so this later assignment is what
				// makes the dialog resizable.
				this.FormBorderStyle = FormBorderStyle.Sizable;

				ValueList settingTypeValueList = ValleLia.Application.ValueLists["AutomaticConnectionSettingType"];

				if (enabledTypes == null)
				{
					this.settingsValueBox.Items.AddRange(settingTypeValueList);
				}
				else
				{
					foreach (ValueListItem item in settingTypeValueList)
					{
						if (enabledTypes.Contains(ValleLia.Math.StringConvert.ToEnum<AutomaticConnectionSettingType>(item.Value)))
						{
							this.settingsValueBox.Items.Add(item);
						}
					}
				}
				// Starts on the first offered type, so SettingType returns a listed value before
				// the caller assigns one.
				this.settingsValueBox.SelectedIndex = 0;
	
				this.usedNames = usedNames;

				// Called once by hand so the OK button starts disabled while the name is still
				// empty.
				NameValueBox_ValueChanged(this, null);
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

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticConnectionSettingsEditDialog));

			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.settingsValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.label2 = new System.Windows.Forms.Label();
			this.commentTextBox = new System.Windows.Forms.TextBox();
			this.nameValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.label1 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();

			this.SuspendLayout();

			resources.ApplyResources(okButton, "okButton");
			this.okButton.DialogResult = DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;

			resources.ApplyResources(cancelButton, "cancelButton");
			this.cancelButton.DialogResult = DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;

			resources.ApplyResources(settingsValueBox, "settingsValueBox");
			this.settingsValueBox.Name = "settingsValueBox";
			this.settingsValueBox.OwnerDrawItem = true;
			this.settingsValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.settingsValueBox.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.SettingsValueBox_DrawItem);

			resources.ApplyResources(label2, "label2");
			this.label2.Name = "label2";

			resources.ApplyResources(commentTextBox, "commentTextBox");
			this.commentTextBox.Name = "commentTextBox";

			resources.ApplyResources(nameValueBox, "nameValueBox");
			this.nameValueBox.Name = "nameValueBox";
			this.nameValueBox.ValueChanged += new System.EventHandler(this.NameValueBox_ValueChanged);

			resources.ApplyResources(label1, "label1");
			this.label1.Name = "label1";

			resources.ApplyResources(label3, "label3");
			this.label3.Name = "label3";

			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.label3);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.nameValueBox);
			this.Controls.Add(this.commentTextBox);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.settingsValueBox);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.FormBorderStyle = FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AutomaticConnectionSettingsEditDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.AutomaticConnectionSettingsEditDialog_FormClosing);

			this.ResumeLayout(false);
			this.PerformLayout();
		}

		public string SettingName
		{
			get => nameValueBox.Value; set => nameValueBox.Value = value;
		}

		public string SettingComment
		{
			get => commentTextBox.Text; set => commentTextBox.Text = value;
		}

		/// <summary>
		/// Get converts the selected item's Value to the enum, or returns the default when nothing
		/// is selected. Set walks the items in order and selects the first match, or index -1 (no
		/// selection) when that type is not offered.
		/// </summary>
		public AutomaticConnectionSettingType SettingType
		{
			get
			{
				if (settingsValueBox.SelectedItem is ValueListItem item)
				{
					return ValleLia.Math.StringConvert.ToEnum<AutomaticConnectionSettingType>(item.Value);
				}
				return default(AutomaticConnectionSettingType);
			}
			set
			{
				int selectedIndex = -1;

				for (int i = 0; i < settingsValueBox.Items.Count; i++)
				{
					if (ValleLia.Math.StringConvert.ToEnum<AutomaticConnectionSettingType>(((ValueListItem)settingsValueBox.Items[i]).Value) == value)
					{
						selectedIndex = i;
						break;
					}
				}
				settingsValueBox.SelectedIndex = selectedIndex;
			}
		}

		/// <summary>
		/// Locks the type drop-down so only name and comment can be edited.
		/// </summary>
		public void SetSettingTypeFixed()
		{
			this.settingsValueBox.ReadOnly = true;
		}

		/// <summary>
		/// Runs only for an OK close; if usedNames contains the current name, an error is shown and
		/// e.Cancel keeps the dialog open for another try.
		/// </summary>
		private void AutomaticConnectionSettingsEditDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.DialogResult == System.Windows.Forms.DialogResult.OK)
			{
				if (usedNames.Contains(SettingName))
				{
					ValleLia.Application.MessageBox.ShowError("すでに同じ名前が使用されています。", Text);
					e.Cancel = true;
				}
			}
		}

		private void NameValueBox_ValueChanged(object sender, System.EventArgs e)
		{
			// A null or empty name disables OK; any other text enables it.
			okButton.Enabled = !string.IsNullOrEmpty(nameValueBox.Value);
		}

		/// <summary>
		/// Indexes below zero or past the item count are skipped. For an item whose Value is "X",
		/// the icon key is "Cmd.Facility.AutomaticConnectionXCreate".
		/// </summary>
		private void SettingsValueBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index >= 0)
			{
				ValueBox comboBox = settingsValueBox;

				if (e.Index < comboBox.Items.Count)
				{
					ValueListItem item = (ValueListItem)settingsValueBox.Items[e.Index];

					string imageKeyName = "Cmd.Facility.AutomaticConnection" + item.Value + "Create";
					Color backColor = e.BackColor;
					Color foreColor = e.ForeColor;
					Rectangle rectangle = e.Bounds;

					ValleLia.Forms.ControlPaint.DrawImageItem(e.Graphics, imageKeyName, item.Name, e.Font, rectangle, foreColor, backColor);
				}
			}
		}
	}
}
