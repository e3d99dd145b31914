/*
 * Lets the user review and change a set of named hyperlinks, each a name, a path and a relative
 * flag, shown one per row in a three-column grid. The caller sets BaseDirectory first and then
 * fills the HyperLinks property, which clones each entry into a private dictionary and ties each
 * grid row to its clone through the row Tag. The add, edit and delete handlers open
 * HyperLinkEditDialog or drop rows. They change the tagged objects in place, record added links in
 * newHyperLinks and record the dictionary keys of removed links in removeHyperLinks. After the
 * dialog closes, the caller reads HyperLinks, NewHyperLinks, RemoveHyperLinks and NameOrder to
 * apply the changes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Collections.Specialized;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;

using DrawingControlPaint = ValleLia.Forms.ControlPaint;

namespace ValleLia.Commands.Common
{
  /// <summary>
  /// ハイパーリンク設定ダイアログクラス
  /// </summary>
  public partial class HyperLinkDialog :
    System.Windows.Forms.Form
  {
    #region 子クラス
    #region TagHyperLink タグハイパーリンクの管理情報
    /// <summary>
    /// One hyperlink's settings plus flags: PathChanged and RelativePathChanged are copied from the
    /// edit dialog on edit, New is set on links made by the add button, and RelativePath counts as
    /// relative only when it equals 1.
    /// </summary>
    public class TagHyperLink
    {
      public string Name;
      public string Path;
      public bool PathChanged;
      public int RelativePath;
      public bool RelativePathChanged;
      public bool Remove;
      public bool New;

      public virtual void Copy(object source)
      {
        // A source that is not a TagHyperLink, null included, leaves this object unchanged.
        if (!(source is TagHyperLink))
          return;

        TagHyperLink hyperLink = source as TagHyperLink;

        // Every field is copied, and the string fields end up referencing the same string
        // instances as the source.
        Name = hyperLink.Name;
        Path = hyperLink.Path;
        PathChanged = hyperLink.PathChanged;
        RelativePath = hyperLink.RelativePath;
        RelativePathChanged = hyperLink.RelativePathChanged;
        Remove = hyperLink.Remove;
        New = hyperLink.New;
      }

      public virtual TagHyperLink Clone()
      {
        // Builds the copy through the virtual Copy, so an override's extra fields are copied, but
        // the new object is always a plain TagHyperLink.
        TagHyperLink target = new TagHyperLink();
        target.Copy(this);
        return target;
      }
    }
    #endregion
    #endregion

    #region メンバ フィールド
    /// <summary>
    /// 編集中の行
    /// </summary>
    private int editRow;
    /// <summary>
    /// 編集中の列
    /// </summary>
    private int editColumn;
    /// <summary>
    /// 有効なセル
    /// </summary>
    private int hotRow;
    /// <summary>
    /// 有効なセル
    /// </summary>
    private int hotColumn;
    /// <summary>
    /// マウスダウンがあった
    /// </summary>
    private bool mouseDown;

    /// <summary>
    /// ハイパーリンク
    /// </summary>
    private Dictionary<string, TagHyperLink> hyperLinks;
    /// <summary>
    /// 新規ハイパーリンク
    /// </summary>
    private List<TagHyperLink> newHyperLinks;
    /// <summary>
    /// 削除ハイパーリンク
    /// </summary>
    private List<string> removeHyperLinks;
    /// <summary>
    /// 使用されている名称
    /// </summary>
    private StringCollection usingNamesOne;

    /// <summary>
    /// 名称列
    /// </summary>
    private const int NameColumnIndex = 0;
    /// <summary>
    /// パス列
    /// </summary>
    private const int PathColumnIndex = 1;
    /// <summary>
    /// 相対パス列
    /// </summary>
    private const int RelativeColumnIndex = 2;
    #endregion

    #region コンストラクタ
    /// <summary>
    /// コンストラクタ
    /// </summary>
    public HyperLinkDialog()
    {
      // Font setup runs after InitializeComponent so it reaches the controls that call creates.
      InitializeComponent();
      ValleLia.Application.DpiHelper.SetupDefaultFont(this);

      // -1 matches no grid cell, so GetCellState returns Normal for every cell while these values
      // hold.
      hotRow = -1;
      hotColumn = -1;
      // These collections are created once and never reassigned in this class, so NewHyperLinks
      // and RemoveHyperLinks hand the caller these same live lists.
      hyperLinks = new Dictionary<string, TagHyperLink>();
      newHyperLinks = new List<TagHyperLink>();
      removeHyperLinks = new List<string>();
      usingNamesOne = new StringCollection();
    }
    #endregion

    #region メンバ プロパティ
    /// <summary>
    /// ハイパーリンク属性
    /// </summary>
    public Dictionary<string, TagHyperLink> HyperLinks
    {
      get
      {
        // Returns clones, so changing the result does not alter the dialog's entries; deleted
        // links are gone from it and added ones are only in NewHyperLinks.
        Dictionary<string, TagHyperLink> _hyperLinks = new Dictionary<string, TagHyperLink>();

        foreach (string name in hyperLinks.Keys) {
          _hyperLinks[name] = hyperLinks[name].Clone();
        }

        return _hyperLinks;
      }
      set
      {
        // The grid is cleared even when value is null, and in that case the dictionary keeps its
        // old entries while no rows show them.
        pathDataGridView.Rows.Clear();

        if (value == null)
          return;

        // Only the dictionary is reset; newHyperLinks and removeHyperLinks keep whatever they
        // already held.
        hyperLinks.Clear();

        foreach (string name in value.Keys) {
          TagHyperLink hyperLink = value[name];

          object[] values = new object[3];
          values[0] = hyperLink.Name;
          // Example: RelativePath 1 displays the path made relative to BaseDirectory, while 0 or
          // any other value displays the stored path unchanged, which is why BaseDirectory must be
          // set before this property.
          byte relative = (hyperLink.RelativePath == 1) ? (byte)1 : (byte)0;
          values[1] = GetPath(hyperLink.Path, relative == 0 ? false : true);
          // The third cell holds the number as text, which CellPainting turns into a label.
          values[2] = hyperLink.RelativePath.ToString();

          int rowIndex = pathDataGridView.Rows.Add(values);
          // The row Tag points at the dictionary's clone, stored under the caller's key rather
          // than under Name, so edits through the Tag update this entry directly.
          hyperLinks[name] = value[name].Clone();
          TagHyperLink link = hyperLinks[name];
          pathDataGridView.Rows[rowIndex].Tag = link;
        }
      }
    }
    /// <summary>
    /// 新規ハイパーリンク属性
    /// </summary>
    public List<TagHyperLink> NewHyperLinks
    {
      get
      {
        // The live list, not a copy: links added in this dialog, minus any deleted again.
        return newHyperLinks;
      }
    }
    /// <summary>
    /// 削除ハイパーリンク属性
    /// </summary>
    public List<string> RemoveHyperLinks
    {
      get
      {
        // Holds dictionary keys, not names, of pre-existing links the user deleted.
        return removeHyperLinks;
      }
    }
    /// <summary>
    /// 名称順番
    /// </summary>
    public List<string> NameOrder
    {
      get
      {
        // Names in the grid's current row order, top to bottom, covering existing and newly added
        // rows alike.
        List<string> _nameOrder = new List<string>();

        for (int index = 0; index < pathDataGridView.RowCount; index++) {
          _nameOrder.Add(pathDataGridView.Rows[index].Cells[NameColumnIndex].Value.ToString());
        }

        return _nameOrder;
      }
    }
    /// <summary>
    /// 基準ディレクトリ
    /// </summary>
    public string BaseDirectory;
    /// <summary>
    /// 保存パス
    /// </summary>
    public string[] SavePathItems;
    /// <summary>
    /// 使用されている名称
    /// </summary>
    public StringCollection UsingNamesOne
    {
      set
      {
        // The names are copied rather than keeping the caller's collection; a null value makes the
        // foreach throw.
        usingNamesOne.Clear();

        foreach (string name in value) {
          usingNamesOne.Add(name);
        }
      }
    }
    /// <summary>
    /// 読込専用
    /// </summary>
    public bool ReadOnly;
    #endregion
    #region メンバ プロセス
    /// <summary>
    /// パスを取得する
    /// </summary>
    /// <param name="fileName">ファイル名</param>
    /// <param name="relative">相対有無</param>
    /// <returns>ファイルパス</returns>
    private string GetPath(string fileName, bool relative)
    {
      // Only relative mode converts, and a null result from MakeRelativePath leaves the given path
      // as it was.
      if (relative) {
        string path = StringConvert.MakeRelativePath(BaseDirectory, fileName);

        if (path != null)
          fileName = path;
      }

      return fileName;
    }
    /// <summary>
    /// 指定されたセルの状態を取得する
    /// </summary>
    /// <param name="column">列</param>
    /// <param name="row">行</param>
    /// <returns>セルの状態</returns>
    private ValleLia.Forms.ButtonState GetCellState(int column, int row)
    {
      // A cell matching hotColumn and hotRow is Pushed while mouseDown is set and Hot otherwise;
      // every other cell is Normal.
      ValleLia.Forms.ButtonState state = ValleLia.Forms.ButtonState.Normal;

      if (column == hotColumn &&
        row == hotRow) {

        state = mouseDown ? ValleLia.Forms.ButtonState.Pushed :
          ValleLia.Forms.ButtonState.Hot;
      }

      return state;
    }
    #endregion
    #region メンバ イベント ハンドラー
    /// <summary>
    /// セルダブルクリックイベントハンドラ
    /// </summary>
    /// <param name="sender">送信元</param>
    /// <param name="e">イベント引数</param>
    private void PathDataGridView_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
    {
      // Header double-clicks (RowIndex -1) are ignored, and editing then works on the current
      // selection rather than on e.RowIndex.
      if (e.RowIndex < 0)
        return;

      EditButton_ButtonClick(sender, e);
    }
    /// <summary>
    /// セル描写イベントハンドラ
    /// </summary>
    /// <param name="sender">送信元</param>
    /// <param name="e">イベント引数</param>
    private void PathDataGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
    {
      // Header cells, with negative indexes, keep the grid's default painting.
      if (e.ColumnIndex < 0 || e.RowIndex < 0)
        return;

      string text = "";
      if (e.Value != null)
        text = e.Value.ToString();

      System.Drawing.Rectangle bounds = e.CellBounds;
      bool isSelected = (e.State & DataGridViewElementStates.Selected) ==
        DataGridViewElementStates.Selected;

      // Each handled case sets e.Handled so the grid skips its own drawing of that cell.
      switch (e.ColumnIndex) {
        case NameColumnIndex:
          {
            // Only the name cell paints in selection colours; the other two columns pass false, so
            // a selected row is highlighted in its first column alone.
            e.PaintBackground(bounds, isSelected);

            System.Drawing.Color foreColor;
            if (isSelected) {
              foreColor = e.CellStyle.SelectionForeColor;
            }
            else {
              foreColor = e.CellStyle.ForeColor;
            }

            DrawingControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, bounds, foreColor);

            e.Handled = true;
          }
          break;
        case PathColumnIndex:
          {
            e.PaintBackground(bounds, false);

            System.Drawing.Color foreColor = e.CellStyle.ForeColor;
            DrawingControlPaint.DrawTextItem(e.Graphics, text, e.CellStyle.Font, bounds, foreColor);

            e.Handled = true;
          }
          break;
        case RelativeColumnIndex:
          {
            e.PaintBackground(bounds, false);

            System.Drawing.Color foreColor = e.CellStyle.ForeColor;
            string puttext;
            // Text "1" draws the relative label and "0" the absolute label; any other value leaves
            // a blank cell because e.Handled is still set.
            if (text == "1") {
              puttext = "相対";
              DrawingControlPaint.DrawTextItem(e.Graphics, puttext, e.CellStyle.Font, bounds, foreColor);
            }
            else if (text == "0") {
              puttext = "絶対";
              DrawingControlPaint.DrawTextItem(e.Graphics, puttext, e.CellStyle.Font, bounds, foreColor);
            }
            e.Handled = true;
          }
          break;
      }
    }
    /// <summary>
    /// 追加ボタンクリックイベント ハンドラー
    /// </summary>
    /// <param name="sender">送信元</param>
    /// <param name="e">イベント引数</param>
    private void AddButton_ButtonClick(object sender, EventArgs e)
    {
      // In read-only mode add, edit and delete all return without doing anything.
      if (ReadOnly)
        return;

      // Names already taken by existing and newly added links go to the edit dialog together with
      // usingNamesOne.
      StringCollection usingNames = new StringCollection();
      foreach (TagHyperLink hyperLink in hyperLinks.Values) {
        usingNames.Add(hyperLink.Name);
      }

      foreach (TagHyperLink hyperLink in newHyperLinks) {
        usingNames.Add(hyperLink.Name);
      }


      string path = "";

      // true selects add mode, the empty string is both the initial name and the initial path, and
      // 0 is the initial relative flag.
      HyperLinkEditDialog dialog = new HyperLinkEditDialog(true, path, path, 0, usingNames, usingNamesOne);

      if (ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK)
        return;

      TagHyperLink hyperLink1 = new TagHyperLink();
      hyperLink1.Name = dialog.Name;
      hyperLink1.Path = dialog.Path;
      hyperLink1.RelativePath = dialog.RelativePath;
      // New links go only to newHyperLinks, not to the dictionary, so HyperLinks never returns
      // them.
      hyperLink1.New = true;
      newHyperLinks.Add(hyperLink1);

      object[] values = new object[3];
      values[0] = hyperLink1.Name;
      byte relative = (hyperLink1.RelativePath == 1) ? (byte)1 : (byte)0;
      values[1] = GetPath(hyperLink1.Path, relative == 0 ? false : true);
      values[2] = hyperLink1.RelativePath.ToString();

      // The row is appended at the bottom and tagged with the same object held in newHyperLinks,
      // so later edits reach that list entry.
      int rowIndex = pathDataGridView.Rows.Add(values);
      pathDataGridView.Rows[rowIndex].Tag = hyperLink1;
    }
    /// <summary>
    /// 編集ボタンクリックイベント ハンドラ
    /// </summary>
    /// <param name="sender">送信元</param>
    /// <param name="e">イベント引数</param>
    private void EditButton_ButtonClick(object sender, EventArgs e)
    {
      if (ReadOnly)
        return;

      if (pathDataGridView.SelectedCells.Count <= 0)
        return;

      // MultiSelect is off and selection is by full row, so the first selected cell identifies the
      // one selected row.
      DataGridViewCell cell = pathDataGridView.SelectedCells[0];

      TagHyperLink hyperLink = (TagHyperLink)pathDataGridView.Rows[cell.RowIndex].Tag;

      StringCollection usingNames = new StringCollection();
      foreach (TagHyperLink hyperLink1 in hyperLinks.Values) {
        usingNames.Add(hyperLink1.Name);
      }

      foreach (TagHyperLink hyperLink1 in newHyperLinks) {
        usingNames.Add(hyperLink1.Name);
      }

      // The link's own name is taken out so that keeping it unchanged is not reported as a clash;
      // StringCollection.Remove drops only the first match.
      usingNames.Remove(hyperLink.Name);

      // When the stored path resolves against BaseDirectory to an existing file, Path is replaced
      // with that absolute form before the dialog opens, so the replacement remains even if the
      // dialog is cancelled.
      string path = StringConvert.MakeAbsolutePath(BaseDirectory, hyperLink.Path);

      if (!string.IsNullOrEmpty(path) && File.Exists(path)) {
        hyperLink.Path = path;
      }
      HyperLinkEditDialog dialog = new HyperLinkEditDialog(false, hyperLink.Name,
        hyperLink.Path, hyperLink.RelativePath, usingNames, usingNamesOne);

      if (ValleLia.Application.ModalDialog.Show(dialog) != DialogResult.OK)
        return;

      // The name is always taken from the dialog, while path and relative flag are overwritten
      // only when their changed flags are set; the flags themselves are stored either way.
      hyperLink.Name = dialog.Name;
      hyperLink.PathChanged = dialog.PathChanged;
      if (dialog.PathChanged) {
        hyperLink.Path = dialog.Path;
      }
      hyperLink.RelativePathChanged = dialog.RelativePathChanged;
      if (dialog.RelativePathChanged) {
        hyperLink.RelativePath = dialog.RelativePath;
      }

      // The row's cells are rebuilt from the link the same way the HyperLinks setter builds them.
      string value1 = hyperLink.Name;
      pathDataGridView.Rows[cell.RowIndex].Cells[NameColumnIndex].Value = value1;
      byte relative = (hyperLink.RelativePath == 1) ? (byte)1 : (byte)0;
      string path1 = hyperLink.Path;
      pathDataGridView.Rows[cell.RowIndex].Cells[PathColumnIndex].Value = GetPath(path1, relative == 0 ? false : true);
      int value = hyperLink.RelativePath;
      pathDataGridView.Rows[cell.RowIndex].Cells[RelativeColumnIndex].Value = value.ToString();
    }

    /// <summary>
    /// 削除ボタンクリックイベント ハンドラー
    /// </summary>
    /// <param name="sender">送信元</param>
    /// <param name="e">イベント引数</param>
    private void DeleteButton_ButtonClick(object sender, EventArgs e)
    {
      if (ReadOnly)
        return;

      if (pathDataGridView.SelectedCells.Count <= 0)
        return;

      DataGridViewCell cell = pathDataGridView.SelectedCells[0];

      TagHyperLink hyperLink = (TagHyperLink)pathDataGridView.Rows[cell.RowIndex].Tag;

      // The entry is matched by Name rather than by the row's Tag reference, and the first
      // dictionary entry with that name is taken.
      string removeKey = null;
      foreach (string key in hyperLinks.Keys) {
        if (hyperLinks[key].Name == hyperLink.Name) {
          removeKey = key;
          break;
        }
      }

      // A pre-existing link is recorded by key for the caller to delete, while a link added only
      // in this dialog is simply dropped from newHyperLinks.
      if (removeKey != null) {
        removeHyperLinks.Add(removeKey);
        hyperLinks.Remove(removeKey);
      }
      else {
        TagHyperLink removeHyperLink = null;
        foreach (TagHyperLink _hyperLink in newHyperLinks) {
          if (_hyperLink.Name == hyperLink.Name) {
            removeHyperLink = _hyperLink;
            break;
          }
        }

        if (removeHyperLink != null)
          newHyperLinks.Remove(removeHyperLink);
      }
      // The row is removed whether or not a matching entry was found.
      pathDataGridView.Rows.RemoveAt(cell.RowIndex);
    }
    #endregion
  }
}
