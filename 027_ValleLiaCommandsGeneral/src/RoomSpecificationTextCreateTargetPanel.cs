/*
 * Shows a grid of floor and room pairs with a check column, prechecked from a given selection, and
 * returns the checked pairs as new key pairs. Check cells hold the strings "True" and "False",
 * matching the column's TrueValue and FalseValue. The select, reset and list buttons rewrite that
 * column, and the panel stores no parameters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands.General
{
    public class RoomSpecificationTextCreateTargetPanel : UserControl, ICommandChildPanel
    {
        private FlatButton setectButton;
        private FlatButton resetButton;
        private FlatButton listButton;
        private ValleLia.Forms.Controls.DataGridView dataGridView;
        private DataGridViewCheckBoxColumn checkColumn;
        private DataGridViewTextBoxColumn floorColumn;
        private DataGridViewTextBoxColumn roomColumn;
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// The list fixes the rows and their order; selectedKeyPairs only decides which start
        /// checked.
        /// </summary>
        public RoomSpecificationTextCreateTargetPanel(FloorAndRoomKeyPair[] list, FloorAndRoomKeyPair[] selectedKeyPairs)
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            this.Text = "フロア・部屋";

            // list と keyPairs から Check列を合成して登録
            this.SetFloorAndRoom(list, selectedKeyPairs);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSpecificationTextCreateTargetPanel));
            DataGridViewCellStyle checkCellStyle = new DataGridViewCellStyle();
            this.dataGridView = new ValleLia.Forms.Controls.DataGridView();
            this.checkColumn = new DataGridViewCheckBoxColumn();
            this.floorColumn = new DataGridViewTextBoxColumn();
            this.roomColumn = new DataGridViewTextBoxColumn();
            this.listButton = new FlatButton();
            this.resetButton = new FlatButton();
            this.setectButton = new FlatButton();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).BeginInit();
            this.SuspendLayout();
            //
            // dataGridView
            //
            resources.ApplyResources(this.dataGridView, "dataGridView");
            this.dataGridView.AllowUserToAddRows = false;
            this.dataGridView.AllowUserToDeleteRows = false;
            this.dataGridView.AllowUserToResizeColumns = false;
            this.dataGridView.AllowUserToResizeRows = false;
            this.dataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dataGridView.ChangeCheckOnNotSelectColumnCellClick = true;
            this.dataGridView.Columns.AddRange(new DataGridViewColumn[] {
                this.checkColumn,
                this.floorColumn,
                this.roomColumn});
            this.dataGridView.DisplayDisabled = false;
            this.dataGridView.Name = "dataGridView";
            this.dataGridView.NotSelectColumns = new int[] { 0 };
            this.dataGridView.RowHeadersVisible = false;
            this.dataGridView.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            //
            // checkColumn
            //
            checkCellStyle.Alignment = DataGridViewContentAlignment.MiddleCenter;
            checkCellStyle.BackColor = System.Drawing.SystemColors.Window;
            checkCellStyle.NullValue = false;
            checkCellStyle.SelectionBackColor = System.Drawing.SystemColors.Window;
            this.checkColumn.DefaultCellStyle = checkCellStyle;
            this.checkColumn.FalseValue = "False";
            resources.ApplyResources(this.checkColumn, "checkColumn");
            this.checkColumn.Name = "checkColumn";
            this.checkColumn.Resizable = DataGridViewTriState.False;
            this.checkColumn.TrueValue = "True";
            //
            // floorColumn
            //
            resources.ApplyResources(this.floorColumn, "floorColumn");
            this.floorColumn.Name = "floorColumn";
            this.floorColumn.ReadOnly = true;
            this.floorColumn.Resizable = DataGridViewTriState.False;
            this.floorColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // roomColumn
            //
            this.roomColumn.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            resources.ApplyResources(this.roomColumn, "roomColumn");
            this.roomColumn.Name = "roomColumn";
            this.roomColumn.ReadOnly = true;
            this.roomColumn.Resizable = DataGridViewTriState.False;
            this.roomColumn.SortMode = DataGridViewColumnSortMode.NotSortable;
            //
            // listButton
            //
            resources.ApplyResources(this.listButton, "listButton");
            this.listButton.FlatStyle = false;
            this.listButton.Name = "listButton";
            this.listButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.listButton.ButtonClick += new EventHandler(this.ListButton_ButtonClick);
            //
            // resetButton
            //
            resources.ApplyResources(this.resetButton, "resetButton");
            this.resetButton.FlatStyle = false;
            this.resetButton.Name = "resetButton";
            this.resetButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.resetButton.ButtonClick += new EventHandler(this.ResetButton_ButtonClick);
            //
            // setectButton
            //
            resources.ApplyResources(this.setectButton, "setectButton");
            this.setectButton.FlatStyle = false;
            this.setectButton.Name = "setectButton";
            this.setectButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.setectButton.ButtonClick += new EventHandler(this.SetectButton_ButtonClick);
            //
            // RoomSpecificationTextCreateTargetPanel
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.dataGridView);
            this.Controls.Add(this.listButton);
            this.Controls.Add(this.resetButton);
            this.Controls.Add(this.setectButton);
            this.Name = "RoomSpecificationTextCreateTargetPanel";
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// Clears and rebuilds every row, so earlier checks are lost. A pair counts as selected
        /// when Array.IndexOf finds it in selectedKeyPairs under the type's equality.
        /// </summary>
        public void SetFloorAndRoom(FloorAndRoomKeyPair[] list, FloorAndRoomKeyPair[] selectedKeyPairs)
        {
            this.dataGridView.Rows.Clear();
            for (int i = 0; i < list.Length; i++)
            {
                FloorAndRoomKeyPair keyPair = list[i];
                this.dataGridView.Rows.Add(new object[]
                {
                    Array.IndexOf(selectedKeyPairs, keyPair) >= 0 ? "True" : "False",
                    keyPair.Floor,
                    keyPair.Room,
                });
            }
        }

        /// <summary>
        /// Collects rows whose check cell holds the column's TrueValue, in grid order, building
        /// each pair from the floor and room cell text.
        /// </summary>
        public FloorAndRoomKeyPair[] GetSelectFloorAndRoom()
        {
            List<FloorAndRoomKeyPair> list = new List<FloorAndRoomKeyPair>();

            for (int i = 0; i < this.dataGridView.RowCount; i++)
            {
                if (this.dataGridView[0, i].Value == this.checkColumn.TrueValue)
                {
                    FloorAndRoomKeyPair keyPair = new FloorAndRoomKeyPair(
                        this.dataGridView[1, i].Value.ToString(),
                        this.dataGridView[2, i].Value.ToString());
                    list.Add(keyPair);
                }
            }

            return list.ToArray();
        }

        public virtual void AcquireParameters()
        {
            // 処理無し
        }

        public virtual void UpdateParameters()
        {
            // 処理無し
        }

        private void SetectButton_ButtonClick(object sender, EventArgs e)
        {
            for (int i = 0; i < this.dataGridView.RowCount; i++)
            {
                this.dataGridView[0, i].Value = this.checkColumn.TrueValue;
            }
            // RefreshEdit makes a cell still in edit mode show the new value instead of its
            // pending edit value.
            if (this.dataGridView.IsCurrentCellInEditMode)
            {
                this.dataGridView.RefreshEdit();
            }
        }

        private void ResetButton_ButtonClick(object sender, EventArgs e)
        {
            for (int i = 0; i < this.dataGridView.RowCount; i++)
            {
                this.dataGridView[0, i].Value = this.checkColumn.FalseValue;
            }
            if (this.dataGridView.IsCurrentCellInEditMode)
            {
                this.dataGridView.RefreshEdit();
            }
        }

        /// <summary>
        /// Copies each row's check, floor and room into the dialog in row order. On OK the dialog
        /// is indexed by row number, so its rows must match the grid's count and order.
        /// </summary>
        private void ListButton_ButtonClick(object sender, EventArgs e)
        {
            RoomSpecificationTextCreateTargetDialog dialog = new RoomSpecificationTextCreateTargetDialog();

            for (int i = 0; i < this.dataGridView.RowCount; i++)
            {
                dialog.AddRow(this.dataGridView[0, i].Value, this.dataGridView[1, i].Value, this.dataGridView[2, i].Value);
            }

            if (ModalDialog.Show(dialog, "RoomSpecificationTextCreateTargetDialog") == DialogResult.OK)
            {
                for (int i = 0; i < this.dataGridView.RowCount; i++)
                {
                    this.dataGridView[0, i].Value = dialog[i];
                }
                if (this.dataGridView.IsCurrentCellInEditMode)
                {
                    this.dataGridView.RefreshEdit();
                }
            }
        }
    }
}
