/*
 * Shows a parts tree as a vertical stack of labels, one label per tree entry. The designer label
 * is always the first entry in a list. SetPartsTreeLabel first cuts the list back to that one
 * label. It then reuses or appends labels, and each appended label copies the label above it and
 * moves down by its height.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace ValleLia.Commands.RebroLink {
  public partial class MappingRGFPartsPanel : UserControl {

    /// <summary>
    /// 初期化処理
    /// </summary>
    public MappingRGFPartsPanel() : base() {
      InitializeComponent();
      // Seeding the list with the designer label lets appended labels copy the location and size
      // at index treeCount - 1.
      this.partsTreeLabelList = new List<Label>();
      this.partsTreeLabelList.Add(this.partsTreeLabel);
    }

    #region MappingRGFPartsPanel プライベート メソッド

    #region  破棄処理
    /// <summary>
    /// リソースをクリーンアップします。
    /// </summary>
    /// <param name="disposing">マネージ リソースが破棄される場合 true。破棄されない場合は false。</param> 
    protected override void Dispose(bool disposing) {
      if (disposing) {
        if (components != null) {
          components.Dispose();
        }
      }
      base.Dispose(disposing);
    }
    #endregion


    #endregion

    #region MappingRGFPartsPanel IF

    public void SetPartsTreeLabel(RevitMEPFamilyMapping.PartsInformation partsInfo) {
      //// パネルに表示するラベルを一度全て削除する。
      if (this.partsTreeLabelList.Count > 1) {
        // Removes labels from the end, so the designer label at index 0 is never removed or
        // disposed.
        do {
          this.Controls.Remove(this.partsTreeLabelList[this.partsTreeLabelList.Count -1]);
          this.partsTreeLabelList[this.partsTreeLabelList.Count-1].Dispose();
          this.partsTreeLabelList.RemoveAt(this.partsTreeLabelList.Count - 1);
        } while (this.partsTreeLabelList.Count > 1);
      }

      var partsTree = partsInfo.GetPartsTreeList();
      // If the tree is empty, no label text is set, so the first label keeps its old text.
      for (int treeCount = 0; treeCount < partsTree.Count; ++treeCount) {
        Label partsLabel;
        //// ラベルは型番全ての高さがあるので、同じ数だけ表示するためにラベル数を超えていたらラベルを追加する。
        if (this.partsTreeLabelList.Count > treeCount) {
          partsLabel = this.partsTreeLabelList[treeCount];
        } else {
          partsLabel = new Label();
          partsLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                      | System.Windows.Forms.AnchorStyles.Right)));
          partsLabel.AutoEllipsis = true;
          // The list always holds at least one label, so treeCount is at least 1 here.
          partsLabel.Location = this.partsTreeLabelList[treeCount - 1].Location;
          partsLabel.Name = "labelPartsCodeAssignedComponent" + treeCount;
          partsLabel.Size = this.partsTreeLabelList[treeCount - 1].Size;
          partsLabel.TabIndex = 8;
          partsLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
          // With a 20-pixel height, the labels sit at Top 3, 23, 43 and so on.
          partsLabel.Top += partsLabel.Height;

          this.partsTreeLabelList.Add(partsLabel);
          this.Controls.Add(partsLabel);
        }
        //// ラベルの文字列を設定する
        partsLabel.Text = partsTree[treeCount];
      }
    }
    #endregion

    #region MappingRGFPartsPanel メンバ変数

    private List<Label> partsTreeLabelList = null;

    #endregion

  }
}
