/*
 * A Windows Forms dialog lets the user pick a command and choose whether a quick access toolbar
 * item shows its icon, its text or both. The category list is built from the
 * Application.CommandInfos entries whose ShortcutKey flag is set. Picking a category refills the
 * grid, and each grid row carries its CommandInfo object. Selecting a row updates the preview, the
 * default text and the radio buttons. SetItem loads an existing item into these controls, and
 * GetItem writes the controls back into an item.
 */
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Forms
{
	public class QuickAccessToolBarInfoSettingDialog : Form
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private ValleLia.Forms.Controls.ValueBox commandCategoryValueBox;
		private ValleLia.Forms.Controls.DataGridView commandDataGridView;
		private System.Windows.Forms.DataGridViewImageColumn columnIcon;
		private System.Windows.Forms.DataGridViewTextBoxColumn columnCommand;
		private System.Windows.Forms.DataGridViewTextBoxColumn columnCommandInfo;
		private System.Windows.Forms.Label commandLabel;
		private System.Windows.Forms.PictureBox commandPictureBox;
		private ValleLia.Forms.Controls.ValueBox textValueBox;
		private System.Windows.Forms.GroupBox commandGroupBox;
		private System.Windows.Forms.GroupBox buttonGroupBox;
		private System.Windows.Forms.Label iconLabel;
		private System.Windows.Forms.RadioButton bothRadioButton;
		private System.Windows.Forms.RadioButton textRadioButton;
		private System.Windows.Forms.RadioButton iconRadioButton;
		private ValleLia.Forms.Controls.FlatButton searchButton;
		private System.ComponentModel.Container components;
		public QuickAccessToolBarInfoSettingDialog()
		{
			// If any setup step throws, the finally block disposes the partly built form before
			// the exception propagates.
			bool succeeded = false;
			try 
			{
				this.InitializeComponent();
				// This overrides the None border style that InitializeComponent sets.
				this.FormBorderStyle = FormBorderStyle.Sizable;
				Application.DpiHelper.SetupDefaultFont(this);
				// Rows whose command has no icon then show an empty cell instead of the column's
				// default placeholder image.
				this.columnIcon.DefaultCellStyle.NullValue = null;
				// Selecting index 0 inside SetCategory raises SelectedIndexChanged, which fills
				// the grid for the first category.
				this.SetCategory();
				succeeded = true;
			} 
			finally 
			{
				if (!succeeded) 
				{
					base.Dispose(true);
				}
			}
		}
		private void DisposeComponents()
		{
			if (this.components != null) 
			{
				this.components.Dispose();
			}
		}
		protected override void Dispose(bool disposing)
		{
			if (disposing) 
			{
				// The try/finally makes base.Dispose run even if disposing the components throws.
				try 
				{
					this.DisposeComponents();
				} 
				finally 
				{
					base.Dispose(true);
				}
			} 
			else 
			{
				base.Dispose(false);
			}
		}
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(QuickAccessToolBarInfoSettingDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.commandDataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.columnIcon = new System.Windows.Forms.DataGridViewImageColumn();
			this.columnCommand = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.columnCommandInfo = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.commandLabel = new System.Windows.Forms.Label();
			this.commandPictureBox = new System.Windows.Forms.PictureBox();
			this.commandCategoryValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.textValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.commandGroupBox = new System.Windows.Forms.GroupBox();
			this.searchButton = new ValleLia.Forms.Controls.FlatButton();
			this.buttonGroupBox = new System.Windows.Forms.GroupBox();
			this.iconLabel = new System.Windows.Forms.Label();
			this.bothRadioButton = new System.Windows.Forms.RadioButton();
			this.textRadioButton = new System.Windows.Forms.RadioButton();
			this.iconRadioButton = new System.Windows.Forms.RadioButton();
			((System.ComponentModel.ISupportInitialize)(this.commandDataGridView)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.commandPictureBox)).BeginInit();
			this.commandGroupBox.SuspendLayout();
			this.buttonGroupBox.SuspendLayout();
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
			// commandDataGridView
			// 
			this.commandDataGridView.AllowUserToAddRows = false;
			this.commandDataGridView.AllowUserToDeleteRows = false;
			this.commandDataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.commandDataGridView, "commandDataGridView");
			this.commandDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.commandDataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
			this.commandDataGridView.ColumnHeadersVisible = false;
			this.commandDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
																						 this.columnIcon,
																						 this.columnCommand,
																						 this.columnCommandInfo});
			this.commandDataGridView.DisplayDisabled = false;
			this.commandDataGridView.MultiSelect = false;
			this.commandDataGridView.Name = "commandDataGridView";
			this.commandDataGridView.RowHeadersVisible = false;
			this.commandDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.commandDataGridView.ShowCellErrors = false;
			this.commandDataGridView.ShowRowErrors = false;
			this.commandDataGridView.SelectionChanged += new System.EventHandler(this.CommandDataGridView_SelectionChanged);
			// 
			// columnIcon
			// 
			resources.ApplyResources(this.columnIcon, "columnIcon");
			this.columnIcon.Name = "columnIcon";
			this.columnIcon.ReadOnly = true;
			// 
			// columnCommand
			// 
			this.columnCommand.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			resources.ApplyResources(this.columnCommand, "columnCommand");
			this.columnCommand.Name = "columnCommand";
			this.columnCommand.ReadOnly = true;
			// 
			// columnCommandInfo
			// 
			resources.ApplyResources(this.columnCommandInfo, "columnCommandInfo");
			this.columnCommandInfo.Name = "columnCommandInfo";
			this.columnCommandInfo.ReadOnly = true;
			// 
			// commandLabel
			// 
			resources.ApplyResources(this.commandLabel, "commandLabel");
			this.commandLabel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.commandLabel.Name = "commandLabel";
			// 
			// commandPictureBox
			// 
			resources.ApplyResources(this.commandPictureBox, "commandPictureBox");
			this.commandPictureBox.Name = "commandPictureBox";
			this.commandPictureBox.TabStop = false;
			// 
			// commandCategoryValueBox
			// 
			resources.ApplyResources(this.commandCategoryValueBox, "commandCategoryValueBox");
			this.commandCategoryValueBox.Name = "commandCategoryValueBox";
			this.commandCategoryValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.commandCategoryValueBox.SelectedIndexChanged += new System.EventHandler(this.CommandCategoryValueBox_SelectedIndexChanged);
			// 
			// textValueBox
			// 
			resources.ApplyResources(this.textValueBox, "textValueBox");
			this.textValueBox.Name = "textValueBox";
			// 
			// commandGroupBox
			// 
			resources.ApplyResources(this.commandGroupBox, "commandGroupBox");
			this.commandGroupBox.Controls.Add(this.searchButton);
			this.commandGroupBox.Controls.Add(this.commandCategoryValueBox);
			this.commandGroupBox.Controls.Add(this.commandDataGridView);
			this.commandGroupBox.Controls.Add(this.commandPictureBox);
			this.commandGroupBox.Controls.Add(this.commandLabel);
			this.commandGroupBox.Name = "commandGroupBox";
			this.commandGroupBox.TabStop = false;
			// 
			// searchButton
			// 
			resources.ApplyResources(this.searchButton, "searchButton");
			this.searchButton.FlatStyle = false;
			this.searchButton.Name = "searchButton";
			this.searchButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.searchButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.searchButton.ButtonClick += new System.EventHandler(this.SearchButton_ButtonClick);
			// 
			// buttonGroupBox
			// 
			resources.ApplyResources(this.buttonGroupBox, "buttonGroupBox");
			this.buttonGroupBox.Controls.Add(this.iconLabel);
			this.buttonGroupBox.Controls.Add(this.bothRadioButton);
			this.buttonGroupBox.Controls.Add(this.textRadioButton);
			this.buttonGroupBox.Controls.Add(this.iconRadioButton);
			this.buttonGroupBox.Controls.Add(this.textValueBox);
			this.buttonGroupBox.Name = "buttonGroupBox";
			this.buttonGroupBox.TabStop = false;
			// 
			// iconLabel
			// 
			resources.ApplyResources(this.iconLabel, "iconLabel");
			this.iconLabel.Name = "iconLabel";
			// 
			// bothRadioButton
			// 
			resources.ApplyResources(this.bothRadioButton, "bothRadioButton");
			this.bothRadioButton.Name = "bothRadioButton";
			this.bothRadioButton.UseVisualStyleBackColor = true;
			this.bothRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// textRadioButton
			// 
			resources.ApplyResources(this.textRadioButton, "textRadioButton");
			this.textRadioButton.Name = "textRadioButton";
			this.textRadioButton.UseVisualStyleBackColor = true;
			this.textRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// iconRadioButton
			// 
			resources.ApplyResources(this.iconRadioButton, "iconRadioButton");
			this.iconRadioButton.Name = "iconRadioButton";
			this.iconRadioButton.UseVisualStyleBackColor = true;
			this.iconRadioButton.CheckedChanged += new System.EventHandler(this.RadioButton_CheckedChanged);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonGroupBox);
			this.Controls.Add(this.commandGroupBox);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "QuickAccessToolBarInfoSettingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.commandDataGridView)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.commandPictureBox)).EndInit();
			this.commandGroupBox.ResumeLayout(false);
			this.buttonGroupBox.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		public void SetItem(ToolBarInfo.Item item)
		{
			// The ID overload runs first because selecting a row resets the radio buttons and text
			// to the command's defaults. The lines below then replace those defaults with the
			// item's own settings.
			this.SetItem(item.ID);
			bool showImage = item.ShowImage;
			if (showImage && item.ShowText) 
			{
				this.bothRadioButton.Checked = true;
			}
			else 
			{
				if (showImage) 
				{
					this.iconRadioButton.Checked = true;
				} 
				else 
				{
					// This branch also catches an item with neither ShowImage nor ShowText set, so
					// that item opens in text mode.
					this.textRadioButton.Checked = true;
				}
			}
			// When ShowText is false, the text box keeps the command name placed there by the
			// selection handler.
			if (item.ShowText) 
			{
				this.textValueBox.Value = item.Text;
			}
		}
		public void SetItem(string commandID)
		{
			CommandInfo commandInfo = Application.CommandInfos[commandID];
			if (commandInfo != null) 
			{
				int categoryIndex = this.commandCategoryValueBox.IndexOf(commandInfo.Category);
				int validIndex;
				if (categoryIndex >= 0) 
				{
					validIndex = categoryIndex;
				} 
				else 
				{
					// A command whose category is not listed falls back to the first category.
					validIndex = 0;
				}
				categoryIndex = validIndex;
				this.commandCategoryValueBox.SelectedIndex = categoryIndex;
				for (int i = 0; i < this.commandDataGridView.RowCount; i++)
				{
					// Column 2 holds the CommandInfo itself, so the match is by object reference,
					// not by ID.
					if ((object)this.commandDataGridView[2, i].Value == (object)commandInfo) 
					{
						this.commandDataGridView.ClearSelection();
						this.commandDataGridView.Rows[i].Selected = true;
						this.commandDataGridView.CurrentCell = this.commandDataGridView.Rows[i].Cells[0];
						this.commandDataGridView.FirstDisplayedScrollingRowIndex = i;
						break;
					}
				}
			}
		}
		public void GetItem(ToolBarInfo.Item item)
		{
			// The ID stays empty when no row is selected or the cell holds no CommandInfo.
			item.ID = "";
			if (this.commandDataGridView.SelectedRows.Count > 0) 
			{
				CommandInfo commandInfo = this.commandDataGridView.SelectedRows[0].Cells[2].Value as CommandInfo;
				if (commandInfo != null) 
				{
					item.ID = commandInfo.ID;
				}
			}
			int showImage;
			if (!this.iconRadioButton.Checked && !this.bothRadioButton.Checked) 
			{
				showImage = 0;
			} 
			else 
			{
				showImage = 1;
			}
			item.ShowImage = (showImage != 0);
			int showText;
			if (!this.textRadioButton.Checked && !this.bothRadioButton.Checked) 
			{
				showText = 0;
			} 
			else 
			{
				showText = 1;
			}
			item.ShowText = (showText != 0);
			// The text box is enabled only while the text or both option is checked, so icon-only
			// items get an empty Text.
			if (this.textValueBox.Enabled) 
			{
				item.Text = this.textValueBox.Value;
			} 
			else 
			{
				item.Text = "";
			}
		}
		/// <summary>
		/// Categories come only from commands with ShortcutKey set. They appear once each, in the
		/// order first met while enumerating the keys.
		/// </summary>
		private void SetCategory()
		{
			foreach (string current in Application.CommandInfos.Keys) 
			{
				CommandInfo commandInfo = Application.CommandInfos[current];
				if (commandInfo.ShortcutKey) 
				{
					string category = commandInfo.Category;
					if (!this.commandCategoryValueBox.Items.Contains(category)) 
					{
						string item = commandInfo.Category;
						this.commandCategoryValueBox.Items.Add(item);
					}
				}
			}
			if (this.commandCategoryValueBox.Items.Count > 0) 
			{
				this.commandCategoryValueBox.SelectedIndex = 0;
			}
		}
		private void CommandCategoryValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The grid is rebuilt from scratch each time. Each row holds the small icon, the name
			// and the CommandInfo, and the other handlers read the command back from Cells[2].
			this.commandDataGridView.Rows.Clear();
			foreach (string current in Application.CommandInfos.Keys) 
			{
				CommandInfo commandInfo = Application.CommandInfos[current];
				if (commandInfo.ShortcutKey && commandInfo.Category == this.commandCategoryValueBox.Value) 
				{
					Image smallIcon = Application.Images.GetSmallIcon(commandInfo.ID);
					this.commandDataGridView.Rows.Add(new object[]
					{
						smallIcon,
						commandInfo.Name,
						commandInfo
					});
				}
			}
			if (this.commandDataGridView.Rows.Count > 0) 
			{
				// Selecting the first row raises SelectionChanged, which fills the preview and
				// resets the display options.
				this.commandDataGridView.Rows[0].Selected = true;
			}
		}
		private void CommandDataGridView_SelectionChanged(object sender, EventArgs e)
		{
			if (this.commandDataGridView.SelectedRows.Count >= 1) 
			{
				CommandInfo commandInfo = this.commandDataGridView.SelectedRows[0].Cells[2].Value as CommandInfo;
				if (commandInfo != null) 
				{
					this.commandPictureBox.Image = Application.Images.GetLargeIcon(commandInfo.ID);
					this.commandLabel.Text = commandInfo.Explanation;
					this.iconLabel.Image = Application.Images.GetSmallIcon(commandInfo.ID);
					this.textValueBox.Value = commandInfo.Name;
					// A command with no small icon cannot be shown as an icon, so the icon and
					// both options are disabled and text mode is forced.
					if (this.iconLabel.Image != null) 
					{
						this.iconRadioButton.Enabled = true;
						this.bothRadioButton.Enabled = true;
						this.iconRadioButton.Checked = true;
					} 
					else 
					{
						this.iconRadioButton.Enabled = false;
						this.bothRadioButton.Enabled = false;
						this.textRadioButton.Checked = true;
					}
				}
			}
		}
		private void RadioButton_CheckedChanged(object sender, EventArgs e)
		{
			RadioButton radioButton = sender as RadioButton;
			// Switching options raises CheckedChanged twice, once for the option losing its check
			// and once for the one gaining it. For example, going from icon to text ignores the
			// icon uncheck and recomputes only when text becomes checked.
			if (radioButton != null && radioButton.Checked) 
			{
				int enabled;
				if (!this.iconRadioButton.Checked && !this.bothRadioButton.Checked) 
				{
					enabled = 0;
				} 
				else 
				{
					enabled = 1;
				}
				this.iconLabel.Enabled = (enabled != 0);
				int enabled2;
				if (!this.textRadioButton.Checked && !this.bothRadioButton.Checked) 
				{
					enabled2 = 0;
				} 
				else 
				{
					enabled2 = 1;
				}
				this.textValueBox.Enabled = (enabled2 != 0);
			}
		}
		private void SearchButton_ButtonClick(object sender, EventArgs e)
		{
			CommandInfo commandInfo = CommandSearchDialog.Show(Application.CommandInfos, CommandSearchMode.ShortcutKey);
			if (commandInfo != null) 
			{
				string category = commandInfo.Category;
				// A command whose category is not in the list is ignored.
				int categoryIndex = this.commandCategoryValueBox.Items.IndexOf(category);
				if (categoryIndex >= 0) 
				{
					// Changing the category refills the grid before the loop below searches it.
					this.commandCategoryValueBox.SelectedIndex = categoryIndex;
					foreach (DataGridViewRow dataGridViewRow in this.commandDataGridView.Rows) 
					{
						string dataPropertyName = "columnCommandInfo";
						// Here the cell is found by column name rather than by index. Unlike
						// SetItem, this path does not move CurrentCell.
						if ((object)dataGridViewRow.Cells[dataPropertyName].Value == (object)commandInfo) 
						{
							this.commandDataGridView.ClearSelection();
							dataGridViewRow.Selected = true;
							this.commandDataGridView.FirstDisplayedScrollingRowIndex = dataGridViewRow.Index;
							break;
						}
					}
				}
			}
		}
	}
}
