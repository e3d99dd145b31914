/*
 * Shows the shortcut key bindings in a grid and lets the user add, edit and delete them.
 * ImportSettings copies the incoming bindings into a private ShortcutKeys object and builds the
 * rows from it. The add, edit and delete handlers then change that copy and the grid rows
 * together, so the two stay in step without a full rebuild. ExportSettings writes the copy back to
 * the settings data. The last category and command chosen in the key dialog are stored in
 * Parameters, so the next add dialog starts on them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Forms.Controls;

namespace ValleLia.Forms
{
	public class ShortcutKeySettingPanel : UserControl, ILocalSettingsPanel
	{
		private ValleLia.Forms.Controls.DataGridView dataGridView1;
		private FlatButton buttonAdd;
		private FlatButton buttonEdit;
		private FlatButton buttonDel;
		private DataGridViewImageColumn ColumnIcon;
		private DataGridViewTextBoxColumn ColumnCommand;
		private DataGridViewTextBoxColumn ColumnKey;
		private DataGridViewTextBoxColumn ColumnCommandID;
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Working copy of the bindings, mapping shortcut key text to command ID; it is null until
		/// ImportSettings runs, and UpdateDataGrid and every button handler dereference it.
		/// </summary>
		private ShortcutKeys keys;
		
		public ShortcutKeySettingPanel()
		{
			// The flag is set only after every setup step, so the finally disposes the partly
			// built control only when one of those steps throws.
			bool initialized = false;
			try {
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			this.Text = "ショートカットキー";
			// With a null NullValue, rows added with a null icon show an empty cell instead of the
			// image column's default placeholder.
			this.ColumnIcon.DefaultCellStyle.NullValue = null;
			initialized = true;
			} finally { if(!initialized) base.Dispose(true); }
		}
		
		#region 使用されているリソースにクリーンアップを実行します。
		/// <summary>
		/// Components are disposed first, and base.Dispose runs in a finally so it still happens if
		/// that throws.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try {
					if( components != null )
						components.Dispose();
				} finally { base.Dispose( true ); }
			}
			else
				base.Dispose( false );
		}
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ShortcutKeySettingPanel));
			this.dataGridView1 = new ValleLia.Forms.Controls.DataGridView();
			this.ColumnIcon = new DataGridViewImageColumn();
			this.ColumnCommand = new DataGridViewTextBoxColumn();
			this.ColumnKey = new DataGridViewTextBoxColumn();
			this.ColumnCommandID = new DataGridViewTextBoxColumn();
			this.buttonAdd = new FlatButton();
			this.buttonEdit = new FlatButton();
			this.buttonDel = new FlatButton();
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGridView1
			// 
			this.dataGridView1.AllowUserToAddRows = false;
			this.dataGridView1.AllowUserToDeleteRows = false;
			this.dataGridView1.AllowUserToResizeRows = false;
			resources.ApplyResources(this.dataGridView1, "dataGridView1");
			this.dataGridView1.BackgroundColor = System.Drawing.SystemColors.Window;
			this.dataGridView1.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
									this.ColumnIcon,
									this.ColumnCommand,
									this.ColumnKey,
									this.ColumnCommandID});
			this.dataGridView1.MultiSelect = false;
			this.dataGridView1.Name = "dataGridView1";
			this.dataGridView1.RowHeadersVisible = false;
			this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			this.dataGridView1.ShowCellErrors = false;
			this.dataGridView1.ShowRowErrors = false;
			this.dataGridView1.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dataGridView1_CellDoubleClick);
			// 
			// ColumnIcon
			// 
			resources.ApplyResources(this.ColumnIcon, "ColumnIcon");
			this.ColumnIcon.Name = "ColumnIcon";
			this.ColumnIcon.ReadOnly = true;
			// 
			// ColumnCommand
			// 
			this.ColumnCommand.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.ColumnCommand.FillWeight = 50F;
			resources.ApplyResources(this.ColumnCommand, "ColumnCommand");
			this.ColumnCommand.Name = "ColumnCommand";
			this.ColumnCommand.ReadOnly = true;
			// 
			// ColumnKey
			// 
			this.ColumnKey.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.ColumnKey.FillWeight = 50F;
			resources.ApplyResources(this.ColumnKey, "ColumnKey");
			this.ColumnKey.Name = "ColumnKey";
			this.ColumnKey.ReadOnly = true;
			// 
			// ColumnCommandID
			// 
			resources.ApplyResources(this.ColumnCommandID, "ColumnCommandID");
			this.ColumnCommandID.Name = "ColumnCommandID";
			this.ColumnCommandID.ReadOnly = true;
			//
			//buttonAdd
			//
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.FlatStyle = false;
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.buttonAdd.ButtonClick += new System.EventHandler(this.buttonAdd_Click);
			//
			//buttonEdit
			//
			resources.ApplyResources(this.buttonEdit, "buttonEdit");
			this.buttonEdit.FlatStyle = false;
			this.buttonEdit.Name = "buttonEdit";
			this.buttonEdit.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.buttonEdit.ButtonClick += new System.EventHandler(this.buttonEdit_Click);
			//
			//buttonDel
			//
			resources.ApplyResources(this.buttonDel, "buttonDel");
			this.buttonDel.FlatStyle = false;
			this.buttonDel.Name = "buttonDel";
			this.buttonDel.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
			this.buttonDel.ButtonClick += new System.EventHandler(this.buttonDel_Click);
			//
			//ShortcutKeySettingPanel
			//
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.buttonDel);
			this.Controls.Add(this.buttonEdit);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.dataGridView1);
			this.Name = "ShortcutKeySettingPanel";
			((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		/// <summary>
		/// Rows are added in icon, name, key, ID order, which must match the ColumnInfo indices
		/// used by the other methods.
		/// </summary>
		private void UpdateDataGrid()
		{
			dataGridView1.Rows.Clear();
			
			foreach(string key in keys.Keys)
			{
				if(Application.CommandInfos.Contains(keys[key]))
				{
					string cmdId = keys[key];
					string cmdName = Application.CommandInfos[cmdId].Name;
					dataGridView1.Rows.Add(
						SmallImages[cmdId],
					cmdName,
					key,
					cmdId);
				}else{
					string cmdId = keys[key];
					string cmdName = "不明なコマンド";
					dataGridView1.Rows.Add(
						null,
					cmdName,
					key,
					cmdId);
				}
			}
		}
		/// <summary>
		/// Edits the selected row through the key dialog; nothing happens when no row is selected
		/// or the dialog is not confirmed with OK.
		/// </summary>
		private void Edit()
		{
			if(this.dataGridView1.SelectedRows.Count == 0)
				return;
			int oldPos = this.dataGridView1.FirstDisplayedScrollingRowIndex;
			ShortcutKeySettingDialog dlg = new ShortcutKeySettingDialog(true, this.dataGridView1.SelectedRows[0].Cells[(int)ColumnInfo.CommandID].Value.ToString(), this.dataGridView1.SelectedRows[0].Cells[(int)ColumnInfo.ShortcutKey].Value.ToString());
			int pos = this.dataGridView1.SelectedRows[0].Index;
			string oldKey = this.dataGridView1.SelectedRows[0].Cells[(int)ColumnInfo.ShortcutKey].Value.ToString();
			dlg.Keys = this.keys;
			// This local list shadows the field; changes go into the list and are written back
			// with SetShortCutKeyItems after the row is updated.
			List<ShortcutKeys.ShortCutKeyItem> keys = this.keys.GetShortCutKeyItems();
			dlg.ShortcutKey = oldKey;
			if(ModalDialog.Show(dlg, "Forms.ShortcutKeySettingPanel.WindowsSize") == DialogResult.OK){
				string newKey = dlg.ShortcutKey;
				string id = dlg.CommandID;
				// A changed key may clash with another binding, so the first item and the first
				// grid row already holding the new key are removed.
				if(newKey != oldKey)
				{
					if(0 < keys.Count){
						for(int i = 0; i < keys.Count; i++)
						{
							if(keys[i].ShortCutKey == newKey)
							{
								keys.RemoveAt(i);
								break;
							}
						}
					}
					// 重複するキーバインドを持つコマンドを消す
					foreach(DataGridViewRow row in dataGridView1.Rows)
					{
						if(row.Cells[(int)ColumnInfo.ShortcutKey].Value.ToString() == newKey)
						{
							// Removing a row above the edited one shifts it up. For example,
							// editing index 3 with the clash at index 1 leaves the edited row at
							// index 2.
							if(row.Index < pos)
								pos--;
							this.dataGridView1.Rows.Remove(row);
							break;
						}
					}
				}
				foreach(ShortcutKeys.ShortCutKeyItem item in keys)
				{
					if(item.ShortCutKey == oldKey)
					{
						item.ShortCutKey = newKey;
						item.CommandID = id;
					}
				}
				
				this.dataGridView1.Rows[pos].Cells[(int)ColumnInfo.CommandIcon].Value = SmallImages[id];
				string name = Application.CommandInfos[id].Name;
				this.dataGridView1.Rows[pos].Cells[(int)ColumnInfo.CommandName].Value = name;
				this.dataGridView1.Rows[pos].Cells[(int)ColumnInfo.ShortcutKey].Value = newKey;
				this.dataGridView1.Rows[pos].Cells[(int)ColumnInfo.CommandID].Value = id;
				this.keys.SetShortCutKeyItems(keys);
				// The choice is remembered only when the user picked a different command from the
				// one the dialog opened with.
				if(dlg.InitCommandID != dlg.CommandID)
				{
					string categoryKey = "Forms.ShortcutKeySettingPanel.Category";
					Parameters.set_String(categoryKey, dlg.Category);
					string key = "Forms.ShortcutKeySettingPanel.CommandID";
					Parameters.set_String(key, dlg.CommandID);
				}
			}
			
		}
		public virtual void ImportSettings(LocalSettingsData data)
			{
			// A fresh object is used, so edits change nothing in data until ExportSettings copies
			// them back.
			this.keys = new ShortcutKeys();
			this.keys.Copy(data.ShortcutKeys);
			UpdateDataGrid();
		}
		public virtual void ExportSettings(LocalSettingsData data, LocalSettingsStatus status)
		{
			data.ShortcutKeys.Copy(this.keys);
			status.ExportShortcutKeys = true;
		}
		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
			{
			}
		public virtual void OnActionMessage(LocalSettingsPanelActionMessageArgs args)	{
			}
		
		private void buttonDel_Click(object sender, EventArgs e)
		{
			if(this.dataGridView1.SelectedRows.Count > 0)
			{
				// The key text is read from the selected row before that row is removed, because
				// removal changes the selection.
				this.keys.Remove(this.dataGridView1.SelectedRows[0].Cells[(int)ColumnInfo.ShortcutKey].Value.ToString());
				this.dataGridView1.Rows.RemoveAt(this.dataGridView1.SelectedRows[0].Index);
			}
		}
		/// <summary>
		/// Assigning keys[newKey] replaces any existing binding for that key. In that case the
		/// matching row is updated in place; otherwise a new row is appended. Either way the row is
		/// then selected and scrolled into view.
		/// </summary>
		private void buttonAdd_Click(object sender, EventArgs e)
		{
			ShortcutKeySettingDialog dlg = new ShortcutKeySettingDialog(false, null, "");
			dlg.Keys = this.keys;
			string categoryKey = "Forms.ShortcutKeySettingPanel.Category";
			dlg.Category = Parameters.GetString(categoryKey, "");
			string key = "Forms.ShortcutKeySettingPanel.CommandID";
			dlg.CommandID = Parameters.GetString(key, "");
			if(ModalDialog.Show(dlg, "Forms.ShortcutKeySettingPanel.WindowsSize") == DialogResult.OK)
			{
				string newKey = dlg.ShortcutKey;
				string id = dlg.CommandID;
				this.keys[newKey] = id;
				bool added = true;
				foreach(DataGridViewRow row in dataGridView1.Rows)
				{
					if(row.Cells[(int)ColumnInfo.ShortcutKey].Value.ToString() == newKey)
					{
						row.Cells[(int)ColumnInfo.CommandIcon].Value = SmallImages[id];
						string name = Application.CommandInfos[id].Name;
						row.Cells[(int)ColumnInfo.CommandName].Value = name;
						row.Cells[(int)ColumnInfo.CommandID].Value = id;
						this.dataGridView1.ClearSelection();
						row.Selected = true;
						dataGridView1.SetFirstDisplayedScrollingRowIndex(row.Index);
						added = false;
						break;
					}
				}
				if(added == true)
				{
					object[] rdat = {SmallImages[id], Application.CommandInfos[id].Name, newKey, id};
					dataGridView1.Rows.Add(rdat);
					this.dataGridView1.ClearSelection();
					int idx = this.dataGridView1.RowCount-1;
					this.dataGridView1.Rows[idx].Selected = true;// 追加した項目を選択状態にする
					int pos = this.dataGridView1.RowCount - 1;
					dataGridView1.SetFirstDisplayedScrollingRowIndex(pos);
				}
				categoryKey = "Forms.ShortcutKeySettingPanel.Category";
				Parameters.set_String(categoryKey, dlg.Category);
				key = "Forms.ShortcutKeySettingPanel.CommandID";
				Parameters.set_String(key, dlg.CommandID);
			}
			
		}
		private void buttonEdit_Click(object sender, EventArgs e)
		{
			Edit();
		}
		/// <summary>
		/// Acts on the selected row through Edit; the clicked cell in e is not used.
		/// </summary>
		private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
		{
			Edit();
		}
	}
}
