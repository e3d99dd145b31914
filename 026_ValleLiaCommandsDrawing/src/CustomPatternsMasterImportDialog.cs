/*
 * Loads a set of custom line patterns from CustomPatterns.xml, taken either from the local data
 * directory or from the shared document location, and lists them in a grid with the name, the
 * pattern as text and a drawn preview. The caller builds the form and calls Initialize to load and
 * fill the grid, then reads CustomPatterns and OverWrite after an OK close. An OK close is refused
 * while the set is empty. Switching between the local and shared radio buttons either swaps in the
 * set kept in backCustomPatterns or reloads from file, and undoes the switch if loading fails.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Drawing
{
    public partial class CustomPatternsMasterImportDialog : Form
    {
        /// <summary>
        /// Backed directly by the checkbox, but the Shown handler replaces it from settings, so a
        /// value set before the form is shown is lost.
        /// </summary>
        public bool OverWrite
        {
            get { return checkBoxOverWrite.Checked; }
            set { checkBoxOverWrite.Checked = value; }
        }
        public ValleLia.Tools.CustomPatterns CustomPatterns
        {
            get { return customPatterns; }
        }
        /// <summary>
        /// Each Checked assignment raises CheckedChanged, so setting this property re-enters
        /// radioButtonData_CheckedChanged.
        /// </summary>
        public bool SharingModeChecked
        {
            get { return radioButtonDataSharing.Checked; }
            set
            {
                radioButtonDataLocal.Checked = !value;
                radioButtonDataSharing.Checked = value;
            }
        }

        /// <summary>
        /// If any step throws, the partly built form is disposed before the exception is rethrown.
        /// </summary>
        public CustomPatternsMasterImportDialog()
            : base()
        {
            try
            {
                InitializeComponent();

                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                {
                    ValleLia.Tools.ValueList valueList;
                    string key;

                    // If the value list is missing, the combo stays empty and its value is never
                    // set to 100, and the preview scale is taken from it as-is.
                    key = "PatternImageScale";
                    valueList = ValleLia.Application.ValueLists[key];
                    if (valueList != null)
                    {
                        imageScale.Items.AddRange(valueList.GetValueArray());
                        imageScale.ValueDouble = 100.0;
                    }
                }

                // With no shared document selected, the radio panel is hidden and the form
                // shrinks. For example, Height 400, Panel1MinSize 60 and SplitterWidth 4 give 340
                // and then a Height of 336.
                if (!ValleLia.Application.SharingSettings.SelectedSharingDocument)
                {
                    splitContainerSharing.Panel1Collapsed = true;
                    int splitterDistance;
                    int panel1MinSize;

                    panel1MinSize = splitContainerSharing.Panel1MinSize;
                    splitterDistance = Height - panel1MinSize;
                    Height = splitterDistance - splitContainerSharing.SplitterWidth;
                }

                labelSharingPath.PathEllipsis = true;
                labelSharingPath.Text = ValleLia.Application.SharingSettings.PathDocument;
                labelSharingPath.Visible = ValleLia.Application.SharingSettings.SharingModeDocument;
                customPatterns = new ValleLia.Tools.CustomPatterns();

                bool sharingMode;

                sharingMode = ValleLia.Application.SharingSettings.SharingModeDocument;
                // Recorded before the radio buttons are set, so the CheckedChanged events from the
                // next line see no mode change and load nothing; Initialize does the first load.
                sharingModeNewDocument = sharingMode;
                SharingModeChecked = sharingMode;

                Color color;

                // Selected rows keep window colours, and the preview painter draws selected cells
                // with SelectionForeColor.
                color = System.Drawing.SystemColors.Window;
                patternGridView.DefaultCellStyle.SelectionBackColor = color;
                color = System.Drawing.SystemColors.ControlText;
                patternGridView.DefaultCellStyle.SelectionForeColor = color;

            }
            catch
            {
                // リソースの破棄
                Dispose();

                throw;
            }
        }

        /// <summary>
        /// Must run before showing; on a load failure it returns false without filling the grid.
        /// </summary>
        public bool Initialize()
        {
            // 読込み
            if (!this.LoadFile())
                return (false);

            this.UpdateList();


            return (true);
        }
        public void RestoreDialogState()
        {
            string id;

            id = "Cmd.Drawing.CustomPatternsMasterImportDialog.DialogSize";
            ValleLia.Application.Parameters.GetWindowSize(id, this);
        }

        public void SaveDialogState()
        {
            string id;

            id = "Cmd.Drawing.CustomPatternsMasterImportDialog.DialogSize";
            ValleLia.Application.Parameters.SetWindowSize(id, this);
        }

        /// <summary>
        /// The base Closing handlers run first; only an OK close with an empty set is cancelled,
        /// after an error message.
        /// </summary>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            base.OnClosing(e);

            if (DialogResult == DialogResult.OK)
            {
                if (CustomPatterns.Count == 0)
                {
                    ValleLia.Application.MessageBox.ShowError("読み込む拡張線種がありません。", Text);

                    e.Cancel = true;
                }
            }
        }

        /// <summary>
        /// In shared mode ReadStartDocument must succeed first, and ReadEndDocument is paired with
        /// it on both Load success and failure. The set is cleared before Load, so on failure the
        /// previous contents are gone; the caller is expected to keep a copy.
        /// </summary>
        bool LoadFile()
        {
            string path;

            if (SharingModeChecked)
            {
                path = ValleLia.Application.SharingSettings.FullPathDocument;

                if (!ValleLia.Application.SharingSettings.ReadStartDocument())
                    return (false);
            }
            else
            {
                path = ValleLia.Application.Directories.LocalDataFiles;
            }

            customPatterns.Clear();

            // The file name is appended to the directory string with no separator inserted.
            if (!customPatterns.Load(path + "CustomPatterns.xml"))
            {
                if (SharingModeChecked)
                {
                    ValleLia.Application.SharingSettings.ReadEndDocument();
                }
                return (false);
            }
            if (SharingModeChecked)
            {
                ValleLia.Application.SharingSettings.ReadEndDocument();
            }
            return (true);
        }
        /// <summary>
        /// Adds one row per item. Tag holds the short ID, cell 1 holds the pattern as text, and
        /// cell 2 holds the raw float array, which the cell painter reads back through e.Value.
        /// </summary>
        void UpdateList()
        {
            patternGridView.Rows.Clear();

            foreach (ValleLia.Tools.CustomPatterns.Item item in CustomPatterns.Values)
            {
                int rowIndex;
                string text;

                rowIndex = patternGridView.Rows.Add();

                short id = item.ID;

                patternGridView.Rows[rowIndex].Tag = id;

                text = item.Name;
                patternGridView.Rows[rowIndex].Cells[0].Value = text;

                float[] fValueArray = item.Pattern;

                patternGridView.Rows[rowIndex].Cells[1].Value =
                    ValleLia.Math.StringConvert.ToString(fValueArray);

                float[] fMap = item.Pattern;

                patternGridView.Rows[rowIndex].Cells[2].Value = fMap;
            }
        }

        void Load()
        {
            string valueName;

            valueName = "CustomPatternsMasterImportDialog.OverWrite";
            // Defaults to true when no setting is stored.
            OverWrite = ValleLia.Application.Settings.GetBoolean(valueName, true);
        }
        void Save()
        {
            string valueName;

            valueName = "CustomPatternsMasterImportDialog.OverWrite";
            ValleLia.Application.Settings.set_Boolean(valueName, OverWrite);
        }

        private void CustomPatternsMasterImportDialog_Shown(object sender, EventArgs e)
        {
            // 復元
            Load();
        }

        private void CustomPatternsMasterImportDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // 保存
            Save();

            // Runs after the OverWrite setting is saved, whichever button closed the dialog.
            ValleLia.Application.SharingSettings.FinallyDocument();
        }

        /// <summary>
        /// Both radio buttons share this handler, so one switch raises it more than once. Comparing
        /// with sharingModeNewDocument makes the later calls for the same switch do nothing.
        /// </summary>
        private void radioButtonData_CheckedChanged(object sender, EventArgs e)
        {
            // 共有フォルダ参照と切り替えた時

            if (SharingModeChecked)
            {
                // 共有ファイル

                if (!ValleLia.Application.SharingSettings.EnabledSharingDocument)
                {
                    // 共有フォルダがない

                    ValleLia.Application.MessageBox.ShowError("共有の設定で指定したフォルダがみつかりません。\nローカルに切り替わります。",
                        "共有の設定");

                    // This re-enters the handler through the property; the nested call finds local
                    // mode and does not load.
                    SharingModeChecked = false;
                }
            }

            if (sharingModeNewDocument != SharingModeChecked)
            {
                // 切り替えた

                Cursor currentCursor;

                currentCursor = this.Cursor;
                this.Cursor = ValleLia.Application.Cursors["WaitCursor"];

                // A swap is possible when an earlier set exists and either the target is local or
                // the shared file needs no new read. Keeping both sets lets the user toggle back
                // without file access.
                if (backCustomPatterns != null &&
                    (!SharingModeChecked || !ValleLia.Application.SharingSettings.IsNeedReadDocument()))
                {
                    // 新しく図面ファイルを読み込まず切り替えられる
                    // 切り替え戻し

                    Tools.CustomPatterns temp;

                    temp = backCustomPatterns;
                    backCustomPatterns = customPatterns;
                    customPatterns = temp;
                }
                else
                {
                    // 新規に、図面ファイルから読み込む

                    Tools.CustomPatterns tempCustomPatterns;

                    // Copies the current set into the backup before LoadFile clears
                    // customPatterns, so it can be restored if loading fails.
                    tempCustomPatterns = new ValleLia.Tools.CustomPatterns();

                    backCustomPatterns = tempCustomPatterns;

                    tempCustomPatterns.Copy(customPatterns);

                    // 読込み
                    if (!LoadFile())
                    {
                        // 共有失敗 
                        customPatterns = tempCustomPatterns;
                        // The copy becomes current again and the backup is dropped. Flipping the
                        // radio back re-enters the handler, which matches the recorded mode and
                        // does nothing.
                        backCustomPatterns = null;

                        SharingModeChecked = !SharingModeChecked;

                        this.Cursor = currentCursor;

                        return;
                    }
                }

                UpdateList();

                labelSharingPath.Visible = SharingModeChecked;

                // Records that the displayed set now belongs to this mode.
                sharingModeNewDocument = SharingModeChecked;
                this.Cursor = currentCursor;
            }
        }

        private void PatternGridView_CellPainting(object sender, DataGridViewCellPaintingEventArgs e)
        {
            // Custom-draws only the preview column of data rows.
            if (e.ColumnIndex == 2 &&
                e.RowIndex >= 0)
            {
                e.PaintBackground(e.CellBounds,
                    (e.State & DataGridViewElementStates.Selected) != 0);

                int iIndex, iValue;
                float[] fMap, lineStyas;
                double dpiX;
                float fPatternScale;
                Color ForeColor;

                // Converts DPI to pixels per millimetre, so pattern values are treated as
                // millimetres. At 96 DPI and 100 %, fPatternScale is about 3.78.
                dpiX = e.Graphics.DpiX / (double)25.4f;
                fPatternScale = (float)((float)(imageScale.ValueDouble / 100.0) * dpiX);
                ForeColor = new Color();

                if ((e.State & DataGridViewElementStates.Selected) != 0)
                {
                    ForeColor = e.CellStyle.SelectionForeColor;
                }
                else
                {
                    ForeColor = e.CellStyle.ForeColor;
                }

                Pen penLine;

                penLine = new Pen(ForeColor);

                lineStyas = (float[])e.Value;


                // A null or empty pattern leaves the pen solid.
                if (lineStyas != null && lineStyas.Length > 0)
                {
                    fMap = (float[])lineStyas.Clone();

                    for (iIndex = 0; iIndex < fMap.Length; iIndex++)
                    {
                        // Rounds each scaled length to whole pixels; 2.0 at 96 DPI gives 7.56 +
                        // 0.5, which becomes 8.
                        iValue = (int)((double)lineStyas[iIndex] *
                            (double)fPatternScale + 0.5);

                        // Dash lengths must be positive, so tiny or zero values become 1 pixel.
                        if (iValue <= 0)
                            iValue = 1;

                        fMap[iIndex] = iValue;
                    }

                    penLine.DashPattern = fMap;
                }

                int iY;

                // Draws a horizontal line across the full cell width at its vertical middle.
                iY = e.CellBounds.Height / 2 + e.CellBounds.Y;
                e.Graphics.DrawLine(penLine, e.CellBounds.X,
                    e.CellBounds.Y + e.CellBounds.Height / 2,
                    e.CellBounds.Right, iY);
                penLine.Dispose();

                // Stops the default text rendering of the array value from drawing over the
                // preview.
                e.Handled = true;
            }
        }

        private void ImageScale_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Repaints the grid so the previews use the new scale.
            patternGridView.Invalidate();
        }


    }
}
