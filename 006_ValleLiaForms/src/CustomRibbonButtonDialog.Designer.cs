using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using Images = ValleLia.Application.Images;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Forms { 
	public partial class CustomRibbonButtonDialog : Form {
		public CustomRibbonButtonDialog(bool electricMode) {
			InitializeComponent();
			FormBorderStyle = FormBorderStyle.Sizable;
			MinimumSize     = Size;
			DpiHelper.SetupDefaultFont(this);
			commandInfos = electricMode ? Application.ElectricCommandInfos : Application.NormalCommandInfos;
			columnIcon.DefaultCellStyle.NullValue = null;
			SetCategory();
		}
		
		public CommandInfos commandInfos;
		
		public void GetValue(RibbonInfo.Button button) {
			button.ID = "";
			if(0 < commandDataGridView.SelectedRows.Count) {
				CommandInfo commandInfo = commandDataGridView.SelectedRows[0].Cells[2].Value as CommandInfo;
				if(commandInfo != null) button.ID = commandInfo.ID;
			}
			button.ShowImage = iconRadioButton.Checked || bothRadioButton.Checked;
			button.ShowText  = textRadioButton.Checked || bothRadioButton.Checked;
			button.Text      = textValueBox.Enabled ? textValueBox.Value : "";
			if(largeRadioButton.Checked) button.Size = RibbonInfo.ButtonSize.Large;
			else if(mediumRadioButton.Checked) button.Size = RibbonInfo.ButtonSize.Medium;
			else button.Size = RibbonInfo.ButtonSize.Small;
			if(samelineRadioButton.Checked) button.Position = RibbonInfo.ButtonPosition.SameLine;
			else if(firstlineRadioButton.Checked) button.Position = RibbonInfo.ButtonPosition.FirstLine;
			else button.Position = RibbonInfo.ButtonPosition.NextLine;
		}
		
		void SetCategory() {
			foreach(string name in commandInfos.Keys) {
				CommandInfo commandInfo = commandInfos[name];
				if(commandInfo.ShortcutKey) {
					string category = commandInfo.Category;
					if(!commandCategoryValueBox.Items.Contains(category)) {
						string str = commandInfo.Category;
						commandCategoryValueBox.Items.Add(str);
					}
				}
			}
			if(0 < commandCategoryValueBox.Items.Count) commandCategoryValueBox.SelectedIndex = 0;
		}
		
		bool SetCommand(string commandID) {
			CommandInfo commandInfo = commandInfos[commandID];
			if(commandInfo != null) {
				int index = commandCategoryValueBox.IndexOf(commandInfo.Category);
				commandCategoryValueBox.SelectedIndex = index < 0 ? 0 : index;
				for(int i = 0; i < commandDataGridView.RowCount; ++i) {
					if(commandDataGridView[2, i].Value == (object)commandInfo) {
						commandDataGridView.ClearSelection();
						commandDataGridView.Rows[i].Selected = true;
						commandDataGridView.CurrentCell = commandDataGridView.Rows[i].Cells[0];
						commandDataGridView.FirstDisplayedScrollingRowIndex = i;
						return true;
					}
				}
			}
			return false;
		}
		
		void CommandCategoryValueBox_SelectedIndexChanged(object sender, EventArgs e) {
			commandDataGridView.Rows.Clear();
			foreach(string name in commandInfos.Keys) {
				CommandInfo commandInfo = commandInfos[name];
				if(commandInfo.ShortcutKey && (commandInfo.Category == commandCategoryValueBox.Value)) {
					Image image = Images.GetSmallIcon(commandInfo.ID);
					commandDataGridView.Rows.Add(image, commandInfo.Name, commandInfo);
				}
			}
			if(0 < commandDataGridView.Rows.Count) commandDataGridView.Rows[0].Selected = true;
		}

		void CommandDataGridView_SelectionChanged(object sender, EventArgs e) {
			if(commandDataGridView.SelectedRows.Count < 1) return;
			CommandInfo commandInfo = commandDataGridView.SelectedRows[0].Cells[2].Value as CommandInfo;
			if(commandInfo != null) {
				commandPictureBox.Image = Images.GetLargeIcon(commandInfo.ID);
				commandLabel.Text = commandInfo.Explanation;
				iconLabel.Image = Images.GetSmallIcon(commandInfo.ID);
				textValueBox.Value = commandInfo.Name;
				if(iconLabel.Image != null) {
					iconRadioButton.Enabled = true;
					bothRadioButton.Enabled = true;
					bothRadioButton.Checked = true;
				}
				else {
					iconRadioButton.Enabled = false;
					bothRadioButton.Enabled = false;
					textRadioButton.Checked = true;
				}
			}
		}
		
		void RadioButton_CheckedChanged(object sender, EventArgs e) {
			if(sender is RadioButton radioButton && radioButton.Checked) {
				iconLabel.Enabled  = iconRadioButton.Checked || bothRadioButton.Checked;
				textValueBox.Enabled = textRadioButton.Checked || bothRadioButton.Checked;
			}
		}
		
		void SearchButton_ButtonClick(object sender, EventArgs e) {
			CommandInfo commandInfo = CommandSearchDialog.Show(commandInfos, CommandSearchMode.OnlyButton);
			if(commandInfo != null) {
				string category = commandInfo.Category;
				int index = commandCategoryValueBox.Items.IndexOf(category);
				if(0 <= index) {
					commandCategoryValueBox.SelectedIndex = index;
					foreach(DataGridViewRow row in commandDataGridView.Rows) {
						const string str = "columnCommandInfo";
						if(row.Cells[str].Value == (object)commandInfo) {
							commandDataGridView.ClearSelection();
							row.Selected = true;
							commandDataGridView.FirstDisplayedScrollingRowIndex = row.Index;
							break;
						}
					}
				}
			}
		}
	}
}
