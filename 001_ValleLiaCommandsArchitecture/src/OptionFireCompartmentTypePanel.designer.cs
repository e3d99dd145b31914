using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	partial class OptionFireCompartmentTypePanel
	{
		private ValleLia.Forms.Controls.DataGridView dataGridView; 
		private Button editButton;			// 修正button
		private FlatButton upButton;		// 上に移動button
		private Button addButton;			// 追加button
		private FlatButton downButton;		// 下に移動button
		private Button delButton;			// 削除button
		private DataGridViewTextBoxColumn fireProtectStructureColumn;	// 防火構造種類

		/// <summary> 
		/// 必要なデザイナー変数です。
		/// </summary>
		private Container components = null;
        private ValleLia.Tools.FireCompartmentTypes fireCompartmentTypes;

    /// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージ リソースを破棄する場合は true を指定し、その他の場合は false を指定します。</param>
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
		/// コード エディタで変更しないでください。  
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValleLia.Commands.Architecture.OptionFireCompartmentTypePanel));
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.fireProtectStructureColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.editButton = new System.Windows.Forms.Button();
            this.upButton = new ValleLia.Forms.Controls.FlatButton();
            this.addButton = new System.Windows.Forms.Button();
            this.downButton = new ValleLia.Forms.Controls.FlatButton();
            this.delButton = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            // 
            // dataGridView
            // 
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowDrop = true;
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView.ColumnHeadersVisible = false;
            this.dataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.fireProtectStructureColumn});
            this.dataGridView.EnabledRowsMoveInsertByDragDrop = true;
            this.dataGridView.MultiSelect = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dataGridView.RowsMove += new ValleLia.Forms.Controls.DataGridViewRowsMoveEventHandler(this.DataGridView_RowsMove);
            this.dataGridView.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.DataGridView_CellDoubleClick);
            this.dataGridView.SelectionChanged += new System.EventHandler(this.DataGridView_SelectionChanged);
            // 
            // fireProtectStructureColumn
            // 
            this.fireProtectStructureColumn.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.fireProtectStructureColumn, "fireProtectStructureColumn");
            this.fireProtectStructureColumn.Name = "fireProtectStructureColumn";
            this.fireProtectStructureColumn.ReadOnly = true;
            this.fireProtectStructureColumn.SortMode = System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
            // 
            // editButton
            // 
            resources.ApplyResources(this.editButton, "editButton");
            this.editButton.Name = "editButton";
            this.editButton.UseVisualStyleBackColor = true;
            this.editButton.Click += new System.EventHandler(this.EditButton_Click);
            // 
            // upButton
            // 
            resources.ApplyResources(this.upButton, "upButton");
            this.upButton.ButtonImageKey = "ArrowUp";
            this.upButton.FlatStyle = false;
            this.upButton.Name = "upButton";
            this.upButton.ShowImage = true;
            this.upButton.ShowText = false;
            this.upButton.ButtonClick += new System.EventHandler(this.UpButton_Click);
            // 
            // addButton
            // 
            resources.ApplyResources(this.addButton, "addButton");
            this.addButton.Name = "addButton";
            this.addButton.UseVisualStyleBackColor = true;
            this.addButton.Click += new System.EventHandler(this.AddButton_Click);
            // 
            // downButton
            // 
            resources.ApplyResources(this.downButton, "downButton");
            this.downButton.ButtonImageKey = "ArrowDown";
            this.downButton.FlatStyle = false;
            this.downButton.Name = "downButton";
            this.downButton.ShowImage = true;
            this.downButton.ShowText = false;
            this.downButton.ButtonClick += new System.EventHandler(this.DownButton_Click);
            // 
            // delButton
            // 
            resources.ApplyResources(this.delButton, "delButton");
            this.delButton.Name = "delButton";
            this.delButton.UseVisualStyleBackColor = true;
            this.delButton.Click += new System.EventHandler(this.DelButton_Click);
            // 
            // OptionFireCompartmentTypePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.editButton);
            this.Controls.Add(this.upButton);
            this.Controls.Add(this.addButton);
            this.Controls.Add(this.downButton);
            this.Controls.Add(this.delButton);
            this.Name = "OptionFireCompartmentTypePanel";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);

		}

        #region public interface

        public OptionFireCompartmentTypePanel()
        {
            bool success = false;
            try
            {
                //
                // Windows Form デザイン サポートに必要です。
                //
                this.InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);

                this.Text = "Types of fire/smoke protection compartments";

                fireCompartmentTypes = new FireCompartmentTypes();

                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

        public virtual void ImportSettings(LocalSettingsData data)
        {
            fireCompartmentTypes = new FireCompartmentTypes();
            fireCompartmentTypes.Load(
                Application.ValueLists["FireCompartmentDivisionType"],
                data.LocalSettings);

            SetGridView();

            UpdateButtonState();
		}

        public virtual void ExportSettings(
            LocalSettingsData data,
            LocalSettingsStatus status)
        {
            UpdateInfos();
            fireCompartmentTypes.Save(data.LocalSettings);
        }

		public virtual void UpdatePanel(ILocalSettingsDialog dialog)
		{
		}

		public virtual void OnActionMessage(
            LocalSettingsPanelActionMessageArgs args)
		{
		}

		#endregion public interface

        #region private method

        public virtual FireCompartmentTypes GetFireCompartmentTypes()
        {
            UpdateInfos();
            FireCompartmentTypes clone = this.fireCompartmentTypes.Clone();

            return clone;
        }

        private void UpdateButtonState()
        {
            bool none = true;
            if (this.dataGridView.SelectedRows.Count > 0)
            {
                int index = this.dataGridView.SelectedRows[0].Index;
                FireCompartmentType item = (FireCompartmentType)this.dataGridView.Rows[index].Tag;
                if (index >= 9 && item != null && item.Type == FireCompartmentDivisionType.UserSetting)
                {
                    editButton.Enabled = true;
                    delButton.Enabled = true;
                    upButton.Enabled = index > 9;
                    downButton.Enabled = index < this.dataGridView.Rows.Count - 1;

                    none = false;
                }
            }

            if (none)
            {
                editButton.Enabled = false;
                delButton.Enabled = false;
                upButton.Enabled = false;
                downButton.Enabled = false;
            }
        }

        private void SetGridView()
        {
            this.dataGridView.Rows.Clear();
            for (int i = 0; i < this.fireCompartmentTypes.Types.Count; i++)
            {
                InsertItem(i, this.fireCompartmentTypes.Types[i].Clone());

                if (this.fireCompartmentTypes.Types[i].Type != FireCompartmentDivisionType.UserSetting)
                {
                    foreach (DataGridViewCell cell in this.dataGridView.Rows[i].Cells)
                    {
                        cell.Style.BackColor = System.Drawing.Color.AliceBlue;
                    }
                }
            }
        }

        private int AddItem(FireCompartmentType fireCompartmentType)
        {
            int index;
            if (this.dataGridView.SelectedRows.Count > 0)
            {
                index = this.dataGridView.SelectedRows[0].Index + 1;
            }
            else
            {
                index = -1;
            }

            int insertPosition = index;
            if (insertPosition < 9 || insertPosition >= this.dataGridView.Rows.Count)
            {
                insertPosition = this.dataGridView.Rows.Count;
            }

            InsertItem(insertPosition, fireCompartmentType);
            return insertPosition;
        }

        private void InsertItem(int rowIndex, FireCompartmentType fireCompartmentType)
        {
            this.dataGridView.Rows.Insert(rowIndex, new object[] { fireCompartmentType.Name });
            this.dataGridView.Rows[rowIndex].Tag = fireCompartmentType;
        }

        private System.Collections.Specialized.StringCollection GetUsedFireCompartmentNames()
        {
            System.Collections.Specialized.StringCollection strings =
                new System.Collections.Specialized.StringCollection();

            if (this.dataGridView.Rows.Count == 0)
            {
                return strings;
            }

            for (int i = 0; i < this.dataGridView.Rows.Count; i++)
            {
                FireCompartmentType item = this.dataGridView.Rows[i].Tag as FireCompartmentType;
                if (item != null && item.Type == FireCompartmentDivisionType.UserSetting)
                {
                    strings.Add(item.Name);
                }
            }
            return strings;
        }

        private void UpdateInfos()
        {
            this.fireCompartmentTypes.Clear();

            for (int i = 0; i < this.dataGridView.Rows.Count; i++)
            {
                FireCompartmentType item = (FireCompartmentType)this.dataGridView.Rows[i].Tag;
                this.fireCompartmentTypes.Add(item.Clone());
            }
        }

		private void AddButton_Click(object sender, EventArgs e)
        {
            string newName = null;

		    string description = "Types of fire/smoke protection compartments";
		    if (
		        NameInputDialog.Show(
		            "Add fire/smoke protection compartment types",
		            description,
		            "",
		            GetUsedFireCompartmentNames(),
		            ref newName) == System.Windows.Forms.DialogResult.OK)
		    {
		        FireCompartmentType model = new FireCompartmentType();
		        model.Type = FireCompartmentDivisionType.UserSetting;
                model.Name = newName;

		        int insertPosition = this.AddItem(model);
                this.dataGridView.Rows[insertPosition].Selected = true;
		    }
		}

        private void EditButton_Click(object sender, EventArgs e)
		{
		    if (this.dataGridView.SelectedRows.Count <= 0) { return; }
		    int index = this.dataGridView.SelectedRows[0].Index;
		    if (index < 0) { return; }

		    FireCompartmentType item = (FireCompartmentType)this.dataGridView.Rows[index].Tag;
            if (item == null)
            {
                return;
            }
            System.Collections.Specialized.StringCollection allStrings =
                GetUsedFireCompartmentNames();
            allStrings.Remove(item.Name);
            
            string newName = null;

		    string description = "Types of fire/smoke protection compartments";
		    if (
		        NameInputDialog.Show(
		            "Edit fire/smoke protection compartment types",
		            description,
		            item.Name,
		            allStrings,
		            ref newName) == System.Windows.Forms.DialogResult.OK)
		    {
		        this.dataGridView.Rows[index].Cells[0].Value = newName;
                item.Name = newName;
                this.dataGridView.Rows[index].Tag = item;
                this.dataGridView.Rows[index].Selected = true;
		    }
        }

		private void DelButton_Click(object sender, EventArgs e)
		{
		    if (this.dataGridView.SelectedRows.Count <= 0) { return; }
		    int index = this.dataGridView.SelectedRows[0].Index;
		    if (index < 0) { return; }

            this.dataGridView.Rows.RemoveAt(index);
        }

		private void UpButton_Click(object sender, EventArgs e)
		{
		    if (this.dataGridView.SelectedRows.Count <= 0) { return; }
		    int index = this.dataGridView.SelectedRows[0].Index;
		    if (index <= 9) { return; }

		    int index1 = index;
            int index2 = index - 1;

            DataGridViewRow bufRow = this.dataGridView.Rows[index2];
		    this.dataGridView.Rows.RemoveAt(index2);
		    this.dataGridView.Rows.Insert(index1, bufRow);

            UpdateButtonState();
		}

		private void DownButton_Click(object sender, EventArgs e)
		{
		    if (this.dataGridView.SelectedRows.Count <= 0) { return; }
            int index = this.dataGridView.SelectedRows[0].Index;
		    if (index < 9 || index >= this.dataGridView.Rows.Count-1) { return; }

		    int index1 = index;
            int index2 = index + 1;

            DataGridViewRow bufRow = this.dataGridView.Rows[index2];
		    this.dataGridView.Rows.RemoveAt(index2);
		    this.dataGridView.Rows.Insert(index1, bufRow);

		    UpdateButtonState();
		}

		private void DataGridView_SelectionChanged(object sender, EventArgs e)
        {
            UpdateButtonState();
        }

		private void DataGridView_CellDoubleClick(
            object sender,
            DataGridViewCellEventArgs e)
		{
			if (e.RowIndex < 0)
            {
                return;
            }

            FireCompartmentType item = (FireCompartmentType)this.dataGridView.Rows[e.RowIndex].Tag;
            if (item != null && item.Type == FireCompartmentDivisionType.UserSetting)
            {
                EditButton_Click(sender, e);
            }
		}

		private void DataGridView_RowsMove(object sender, DataGridViewRowsMoveEventArgs e)
		{
		    int rowIndex = e.RowIndexes[0];
            FireCompartmentType item = (FireCompartmentType)this.dataGridView.Rows[rowIndex].Tag;
            if (item == null || item.Type != FireCompartmentDivisionType.UserSetting)
            {
                e.RowsMove = false;

                return;
            }

            int rowCount = this.dataGridView.RowCount;
		    if (e.TargetRowIndex >= rowCount)
		    {
		        return;
		    }

		    if (e.TargetRowIndex < 9)
		    {
                e.RowsMove = false;
            }
        }

        #endregion private method

        #endregion コンポーネント デザイナで生成されたコード
    }
}
