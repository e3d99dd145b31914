/*
 * Lets the user maintain a list of cable candidates, each a pair of a wiring material and a string
 * shown in the first column. SetCables loads the pairs into the grid and stores each pair in its
 * row's Tag, and GetCables reads those Tags back in grid order. Add and Edit open
 * PipingCreateSelectCableMaterialDialog and insert its result, while Delete removes the selected
 * row. After every insert the grid is re-sorted with RowIndexComparer, using the material
 * candidate order from the ArticleMarkSetting given to the constructor. The edit and delete
 * buttons follow the current selection.
 */
namespace ValleLia.Commands.Facility {
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;

public partial class PipingCreateSelectCableDialog : Form, IMoveFocusByEnterKey {
    private ArticleMarkSetting articleMarkSetting;

    /// <summary>
    /// The minimum size is taken after the DPI font setup, so the dialog cannot shrink below its
    /// scaled layout. If setup throws, the form is disposed before the exception is rethrown.
    /// </summary>
    public PipingCreateSelectCableDialog(ArticleMarkSetting articleMarkSetting) {
        try {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            Size size = this.Size;
            this.MinimumSize = size;

            this.articleMarkSetting = articleMarkSetting;
            this.UpdateButtons();
        } catch {
            base.Dispose(true);
            throw;
        }
    }

    #region IMoveFocusByEnterKey メンバ

    /// <summary>
    /// Empty body: the dialog registers no Enter-key focus groups.
    /// </summary>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list) { }

    #endregion

    /// <summary>
    /// 選択している項目を取得/設定。
    /// </summary>
    public Tuple<WiringMaterialInfo, string> SelectedItem {
        get {
            // Returns the Tag of the first selected row, or null when nothing is selected. The
            // grid has MultiSelect off, so selecting a row replaces any earlier selection.
            if (this.dataGridView1.SelectedRows.Count > 0) {
                return this.dataGridView1.SelectedRows[0].Tag as Tuple<WiringMaterialInfo, string>;
            }
            return null;
        }
        set {
            foreach (DataGridViewRow row in this.dataGridView1.Rows) {
                if (row.Tag == null) {
                    continue;
                }
                var row_info = (Tuple<WiringMaterialInfo, string>)row.Tag;
                // Matches rows by material ID and string rather than by reference, so a newly
                // built tuple still finds its row. When no row matches, the selection is left as
                // it was.
                if ((row_info.Item1.ID == value.Item1.ID) && (row_info.Item2 == value.Item2)) {
                    row.Selected = true;
                    break;
                }
            }
        }
    }

    //線の候補リストを設定
    public void SetCables(List<Tuple<WiringMaterialInfo, string>> cables) {
        // A null list leaves the grid empty, and sorting and the button refresh still run.
        this.dataGridView1.Rows.Clear();
        if (cables != null) {
            foreach (Tuple<WiringMaterialInfo, string> c in cables) {
                this.AddData(c);
            }
        }
        this.SortDataGridView();
        this.UpdateButtons();
    }

    //線の候補リストの内容を取得
    public List<Tuple<WiringMaterialInfo, string>> GetCables() {
        List<Tuple<WiringMaterialInfo, string>> items = new List<Tuple<WiringMaterialInfo, string>>();
        // Rows are read in the grid's current sorted order, and rows without a Tag are skipped.
        // Each pair is rebuilt as a new tuple that holds the same material object.
        foreach (DataGridViewRow row in this.dataGridView1.Rows) {
            if (row.Tag == null) {
                continue;
            }
            var row_info = (Tuple<WiringMaterialInfo, string>)row.Tag;
            Tuple<WiringMaterialInfo, string> info = new Tuple<WiringMaterialInfo, string>(row_info.Item1, row_info.Item2);
            items.Add(info);
        }
        return items;
    }

    //選択状態に応じて項目操作ボタンの有効状態を整える
    private void UpdateButtons() {
        // The add button is not changed here, so it stays enabled whatever the selection.
        if (this.dataGridView1.SelectedRows.Count > 0) { //選択行あれば項目操作パネルのボタンを有効
            this.flatButtonEdit.Enabled = true;
            this.flatButtonDel.Enabled = true;
        } else {
            this.flatButtonEdit.Enabled = false;
            this.flatButtonDel.Enabled = false;
        }
    }

    //線の候補リストデータグリッドビューの内容をソートし更新
    private void SortDataGridView() {
        this.dataGridView1.Sort(new RowIndexComparer(this.articleMarkSetting.MaterialCandidate));
    }

    /// <summary>
    /// Fills the columns in this order: the string, the material name, then the out size. The pair
    /// kept in Tag is what SelectedItem, GetCables and the comparer read. Returns the new row's
    /// index.
    /// </summary>
    private int AddData(Tuple<WiringMaterialInfo, string> dat) {
        int rowno = this.dataGridView1.Rows.Add(dat.Item2, dat.Item1.MaterialName, dat.Item1.OutSize);
        this.dataGridView1.Rows[rowno].Tag = dat;
        return rowno;
    }

    public class RowIndexComparer : System.Collections.IComparer {
        private WiringMaterialInfos materialInfos;

        public RowIndexComparer(WiringMaterialInfos materialInfos) {
            this.materialInfos = materialInfos;
        }

        #region IComparer メンバ

        public virtual int Compare(object x, object y) {
            // Nulls sort first: two nulls give 0, a null against a row gives ~0, which is -1, and
            // a row against a null gives 1.
            if (x == null) {
                int comparison = 0;
                if (y != null) {
                    comparison = ~comparison;
                }
                return comparison;
            }
            if (y == null) {
                return 1;
            }
            DataGridViewRow rowx = (DataGridViewRow)x;
            DataGridViewRow rowy = (DataGridViewRow)y;
            Tuple<WiringMaterialInfo, string> riinfox = (Tuple<WiringMaterialInfo, string>)rowx.Tag;
            Tuple<WiringMaterialInfo, string> riinfoy = (Tuple<WiringMaterialInfo, string>)rowy.Tag;
            // Rows are ordered by their strings through StringConvert.CompareDivideNumber. On a
            // tie, the material that appears earlier in the candidate list comes first; for
            // example, indices 0 and 2 give -1.
            int result = StringConvert.CompareDivideNumber(riinfox.Item2, riinfoy.Item2);
            if (result == 0) {
                result = (this.materialInfos.IndexOf(riinfox.Item1.ID)).CompareTo(this.materialInfos.IndexOf(riinfoy.Item1.ID));
            }
            return result;
        }
        #endregion
    }

    private void Edit() {
        if (this.dataGridView1.SelectedRows.Count == 0) {
            return;
        }
        PipingCreateSelectCableMaterialDialog dlg = new PipingCreateSelectCableMaterialDialog(this.articleMarkSetting, this.SelectedItem);
        if (ModalDialog.Show(dlg) == DialogResult.OK) {
            // The old row is removed before the edited pair is added. The grid is then re-sorted
            // because Rows.Add appends at the end, and the selection is restored by value because
            // the row's index may have changed.
            this.dataGridView1.Rows.RemoveAt(this.dataGridView1.SelectedRows[0].Index);
            var info = new Tuple<WiringMaterialInfo, string>(dlg.MaterialInfo, dlg.CircuitNo);
            this.AddData(info);
            this.SortDataGridView();
            this.SelectedItem = info;
        }
    }

    #region イベントプロシージャ

    private void flatButtonAdd_ButtonClick(object sender, EventArgs e) {
        // The current selection, which may be null, is passed to the material dialog as its
        // starting value.
        PipingCreateSelectCableMaterialDialog dlg = new PipingCreateSelectCableMaterialDialog(this.articleMarkSetting, this.SelectedItem);
        if (ModalDialog.Show(dlg) == DialogResult.OK) {
            var info = new Tuple<WiringMaterialInfo, string>(dlg.MaterialInfo, dlg.CircuitNo);
            this.AddData(info);
            this.SortDataGridView();
            this.SelectedItem = info;
        }
    }

    private void flatButtonEdit_ButtonClick(object sender, EventArgs e) {
        this.Edit();
    }

    private void flatButtonDel_ButtonClick(object sender, EventArgs e) {
        if (this.dataGridView1.SelectedRows.Count == 0) {
            return;
        }
        // No re-sort is needed, since removing a row keeps the remaining rows in order.
        this.dataGridView1.Rows.RemoveAt(this.dataGridView1.SelectedRows[0].Index);
    }

    private void dataGridView1_CellDoubleClick(object sender, DataGridViewCellEventArgs e) {
        // A row index of -1 means the column header, which must not start an edit.
        if (e.RowIndex >= 0) {
            this.Edit();
        }
    }

    private void dataGridView1_SelectionChanged(object sender, EventArgs e) {
        this.UpdateButtons();
    }

    #endregion
}
}
