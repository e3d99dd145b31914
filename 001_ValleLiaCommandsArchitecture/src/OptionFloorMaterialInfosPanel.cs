/*
 * Lets the user keep an ordered list of floor materials, each with a name and a fire-proof
 * structure type, as one page of the local settings dialog. ImportSettings loads the stored list
 * into floorMaterialInfos and fills the grid with copies, one per row, and each row keeps its
 * FloorMaterialInfo in Tag. Add, edit and delete act only on the grid rows and their Tags, and
 * reordering is handled by the grid's up and down buttons and by drag and drop. The grid holds the
 * working state until UpdateInfos rebuilds floorMaterialInfos from the rows, which ExportSettings
 * and GetFloorMaterialInfos both do before reading it.
 */
using System;
using System.Collections.Specialized;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.Architecture
{
    /// <summary>
    /// OptionFloorMaterialInfosPanel の概要の説明です。
    /// </summary>
    public partial class OptionFloorMaterialInfosPanel : UserControl, ILocalSettingFloorMaterialInfos
    {
        /// <summary>
        /// Holds the last loaded or rebuilt list, and can lag behind the grid between those points.
        /// </summary>
        private FloorMaterialInfos floorMaterialInfos;

        public OptionFloorMaterialInfosPanel()
        {
            //
            // Windows フォーム デザイナ サポートに必要です。
            //
            InitializeComponent();

            DpiHelper.SetupDefaultFont(this);
            
            this.Text = "Floor material";
            // Starts the panel with an empty list, so GetFloorMaterialInfos and ExportSettings
            // work even if ImportSettings was never called.
            floorMaterialInfos = new FloorMaterialInfos();
        }

        public virtual void ImportSettings( LocalSettingsData data )
        {
            // A fresh instance is created before Load so that entries from an earlier import are
            // not kept.
            floorMaterialInfos = new FloorMaterialInfos();
            
            floorMaterialInfos.Load( data.LocalSettings );
            SetGridView();
            // Runs after the grid is refilled, so that Edit and Delete match whatever row is
            // selected after the refill.
            UpdateButtonState();
        }

        public virtual void ExportSettings( LocalSettingsData data, LocalSettingsStatus status )
        {
            // Rows may have been added, edited, moved or removed since the import, so the list is
            // rebuilt from the grid before saving.
            UpdateInfos();
            floorMaterialInfos.Save( data.LocalSettings );
        }

        public virtual void UpdatePanel(ILocalSettingsDialog dialog)
        {
        }

        public virtual void OnActionMessage( LocalSettingsPanelActionMessageArgs args )
        {
        }

        public virtual FloorMaterialInfos GetFloorMaterialInfos()
        {
            UpdateInfos();
            // Returns a clone so the caller cannot change the panel's own list.
            return floorMaterialInfos.Clone();
        }

        private void UpdateButtonState()
        {
            int selectRowIndex = -1;
            if (dataGridView.SelectedRows.Count > 0) {
                selectRowIndex = dataGridView.SelectedRows[0].Index;
            }
			
            // Edit and Delete are enabled only while a row is selected.
            if (selectRowIndex < 0) {
                editButton.Enabled = false;
                delButton.Enabled = false;
            } else {
                editButton.Enabled = true;
                delButton.Enabled = true;
            }
        }

        private void SetGridView()
        {
            dataGridView.Rows.Clear();

            for (int i = 0; i < floorMaterialInfos.Infos.Count; ++i)
            {
                // Each row gets a clone, so a change to a row's Tag does not reach
                // floorMaterialInfos until UpdateInfos runs.
                InsertItem( i, floorMaterialInfos.Infos[i].Clone() );
            }
        }

        /// <summary>
        /// Places a new row just below the selection, or at the end when nothing is selected. With
        /// row 2 selected the result is 3, and with five rows and no selection it is 5.
        /// </summary>
        private int GetItemInsertIndex()
        {
            if (dataGridView.SelectedRows.Count > 0) {
                return dataGridView.SelectedRows[0].Index + 1;
            } else {
                return dataGridView.Rows.Count;
            }
        }

        private int AddItem(FloorMaterialInfo info)
        {
            int rowIndex = GetItemInsertIndex();
            InsertItem(rowIndex, info);
            return rowIndex;
        }

        private void InsertItem(int rowIndex, FloorMaterialInfo info)
        {
            Object[] newValues = new Object[] { 
                info.FloorMaterialName,
                info.GetFireProofStructureText()
            };

            dataGridView.Rows.Insert(rowIndex, newValues );
            // The Tag carries the full FloorMaterialInfo, which UpdateInfos reads back later; the
            // cells only show text.
            dataGridView.Rows[rowIndex].Tag = info;
        }

        /// <summary>
        /// The list holds every row's name, so when EditButton_Click calls it, it also holds the
        /// name of the row being edited.
        /// </summary>
        private StringCollection GetUsedFloorMaterialNames()
        {
            StringCollection usedInfoNames = new StringCollection();

            if (dataGridView.Rows.Count == 0) {
                return usedInfoNames;
            }

            for (int i = 0; i < dataGridView.Rows.Count; ++i)
            {
                string floorMaterialName = dataGridView.Rows[i].Cells[floorMaterialNameColumn.Name].Value.ToString();
                usedInfoNames.Add( floorMaterialName );
            }
            return usedInfoNames;
        }

        private void UpdateInfos()
        {
            // The rebuilt list follows the current row order, so moves made with the up and down
            // buttons or by drag and drop are kept.
            floorMaterialInfos.Infos.Clear();

            for (int i = 0; i < dataGridView.Rows.Count; ++i) {
                FloorMaterialInfo info = (FloorMaterialInfo)dataGridView.Rows[i].Tag;
                // Cloning keeps the stored list separate from the row Tags, which later edits
                // change in place.
                floorMaterialInfos.Infos.Add(info.Clone());
            }
        }

        //-------------------------------------------------------------------------------
        // event handler
        //-------------------------------------------------------------------------------
        private void AddButton_Click(object sender, System.EventArgs e)
        {
            // The dialog receives the names already in the grid; false is passed here, while
            // EditButton_Click passes true.
            OptionFloorMaterialInfosEditDialog dialog = new OptionFloorMaterialInfosEditDialog(GetUsedFloorMaterialNames(), false );
            if ( ModalDialog.Show( dialog ) == DialogResult.OK) {
                FloorMaterialInfo info = new FloorMaterialInfo();
                info.FloorMaterialName = dialog.FloorMaterialName;
                // The dialog returns the fire-proof type as text, which is turned into the index
                // kept in FireProofType.
                info.FireProofType = info.GetFireProofStructureIndex(dialog.FireProofType);
                
                int rowIndex = AddItem(info);
                // Selecting the new row fires SelectionChanged, which updates the buttons.
                dataGridView.Rows[rowIndex].Selected = true;
            }
        }

        private void EditButton_Click(object sender, System.EventArgs e)
        {
            if (dataGridView.SelectedRows.Count == 0)
                return;

            int rowIndex = dataGridView.SelectedRows[0].Index ;
            if (rowIndex < 0)
                return ;

            OptionFloorMaterialInfosEditDialog dialog = new OptionFloorMaterialInfosEditDialog(GetUsedFloorMaterialNames(), true );
            // The Tag object is changed in place, so the row keeps the same FloorMaterialInfo
            // instance.
            FloorMaterialInfo info = (FloorMaterialInfo)dataGridView.Rows[rowIndex].Tag;
            dialog.FloorMaterialName = info.FloorMaterialName;
            // The dialog shows the fire-proof type as text, and it is turned back into an index on
            // OK.
            dialog.FireProofType = info.GetFireProofStructureText(info.FireProofType);
            dialog.BfEditFloorMaterialName = info.FloorMaterialName;
            if ( ModalDialog.Show( dialog ) == DialogResult.OK) {

                dataGridView.Rows[rowIndex].Cells[floorMaterialNameColumn.Name].Value = dialog.FloorMaterialName;
                // The cell gets the dialog's text directly, while the Tag stores the index form.
                dataGridView.Rows[rowIndex].Cells[fireProtectStructureColumn.Name].Value = dialog.FireProofType;
                info.FloorMaterialName = dialog.FloorMaterialName;
                info.FireProofType = info.GetFireProofStructureIndex( dialog.FireProofType );
                dataGridView.Rows[rowIndex].Tag = info;
                dataGridView.Rows[rowIndex].Selected = true;
            }
        }

        private void DelButton_Click(object sender, System.EventArgs e)
        {
            if (dataGridView.SelectedRows.Count == 0)
                return;

            int rowIndex = dataGridView.SelectedRows[0].Index;
            if (rowIndex < 0) {
                return ;
            }

            // Only the grid row and its Tag are dropped; floorMaterialInfos still has the entry
            // until UpdateInfos runs.
            dataGridView.Rows.RemoveAt(rowIndex);
        }

        private void DataGridView_SelectionChanged(object sender, System.EventArgs e)
        {
            UpdateButtonState();
        }

        private void DataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            // A negative RowIndex means the column header was double-clicked, and that must not
            // open the editor.
            if (e.RowIndex < 0)
                return;

            // Edits the selected row; with FullRowSelect, the click has just selected the clicked
            // row.
            EditButton_Click(sender, e);
        }
    }
}
