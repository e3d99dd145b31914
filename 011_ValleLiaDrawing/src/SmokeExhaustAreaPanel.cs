/*
 * A WinForms user control for setting up smoke exhaust areas. Its constructor builds the area grid
 * and restores a saved blink flag and saved column widths from Parameters. It also hides several
 * toolbar buttons and turns off drag-and-drop row moves. The integer column constants fix each
 * grid column's position, and the ColumnID enum reuses those same values under other names, so the
 * two must change together. If any setup step throws, the constructor disposes the base control
 * before the exception leaves it, and OnDisposing releases the designer components container.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
using Point = System.Drawing.Point;
using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
using ToolStripSeparator = System.Windows.Forms.ToolStripSeparator;

namespace ValleLia.Drawing {
    /// <summary>排煙区画設定パネル</summary>
    public partial class SmokeExhaustAreaPanel : UserControl {
        /// <summary>
        /// Controls and menu items of the panel. Several of these buttons exist but are hidden by
        /// the constructor, so they take no part in the visible toolbar.
        /// </summary>
        private ValleLia.Forms.Controls.FlatButton diffusersMultipleSelectionButton;
        private ValleLia.Forms.Controls.FlatButton smokeExhaustDiffuserSelectionTableButton;
        private FlatButton itemUpButton;
        private FlatButton itemDownButton;
        private ValleLia.Forms.Controls.DataGridView areaDataGridView;
        private SplitFlatButton areaCreateSplitButton;
        private FlatButton plusButton;
        private FlatButton minusButton;
        private SplitFlatButton areaGroupAddSplitButton;
        private FlatButton adjacentAreaSelectionButton;
        private ContextMenuStrip areaCreateContextMenuStrip;
        private ContextMenuStrip areaGroupContextMenuStrip;
        private ToolStripMenuItem areaAutoAddToolStripMenuItem;
        private ToolStripMenuItem areaRemoveToolStripMenuItem;
        private ToolStripMenuItem areaGroupOrderToolStripMenuItem;
        private ContextMenuStrip areaTableContextMenuStrip;
        private ToolStripMenuItem diffuserSelectionToolStripMenuItem;
        private ToolStripMenuItem adjacentAreaSelectionToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem diffuserCheckToolStripMenuItem;
        private ToolStripMenuItem diffuserCheckOffToolStripMenuItem;
        private ToolStripMenuItem diffuserCheckOnToolStripMenuItem;
        private ToolStripMenuItem adjacentAreaClearToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem areaRemove2ToolStripMenuItem;
        private ContextMenuStrip areaTableGroupContextMenuStrip;
        private ToolStripMenuItem areaGroupEditToolStripMenuItem;
        private SplitFlatButton displaySettingSplitButton;
        private ToolStripMenuItem synchronousAreaClearToolStripMenuItem;
        private ToolStripMenuItem referenceSpaceSelectionToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem simulationAddToolStripMenuItem;
        private ToolStripMenuItem simulationAdd2ToolStripMenuItem;
        private ToolStripMenuItem areaGroupChangeToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem areaGroupRemoveToolStripMenuItem;
        private FlatButton excelExportButton;
        private ToolStripMenuItem areaGroupAddToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem areaAdd2ToolStripMenuItem;
        private ToolStripMenuItem areaBaseFloorChangeToolStripMenuItem;
        private ToolStripMenuItem areaAdd3ToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripMenuItem areaGroupAdd2ToolStripMenuItem;
        private ToolStripMenuItem areaGroupRemove2ToolStripMenuItem;
        private ToolStripMenuItem areaGroupEdit2ToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem7;

        #region Table
        /// <summary>
        /// Zero-based column positions in areaDataGridView. Changing one shifts which column every
        /// index-based lookup reads, including the ColumnID members that alias these values.
        /// </summary>
        private const int colIndexRowSelection = 0; // 行選択
        private const int colIndexFloor = 1; // 階
        private const int colIndexAreaName = 2; // 排煙上有効区画名
        private const int colIndexAdjacentAreas = 3; // 排煙上の区画連動
        private const int colIndexSynchronousAreas = 4; // 同期区画
        private const int colIndexReferenceSpace = 5; // referenceSpace
        private const int colIndexAreaSize = 6; // 面積
        private const int colIndexRequiredAirVolume = 7; // 必要供給空気量
        private const int colIndexDiffuserCheck = 8; // 吹出口チェック
        private const int colIndexAirSpeed = 9; // 風速
        private const int colIndexRequiredApertureArea = 10; // 必要開口面積
        private const int colIndexApertureRatio = 11; // 開口面積比
        private const int colIndexDiffuserSize = 12; // 天井吹出口_開口面積
        private const int colIndexDiffuserCount = 13; // 天井吹出口_個数
        private const int colIndexOutletApertureArea = 14; // 開口面積

        /// <summary>
        /// The same column indexes under the names the cell value helpers use.
        /// </summary>
        private enum ColumnID
        {
            /// <summary>
            /// Each member equals its colIndex constant, for example AreaSize is 6. Casting a
            /// ColumnID to int therefore gives the grid column index directly. Only five of the
            /// fifteen columns have an alias here.
            /// </summary>
            BaseFloorName = colIndexFloor,
            AreaSize = colIndexAreaSize,
            RequiredAirVolume = colIndexRequiredAirVolume,
            DiffuserAvailability = colIndexDiffuserCheck,
            AirSpeed = colIndexAirSpeed,
        }
        #endregion
        private const string settingEditCommand = "Cmd.Parts.SmokeExhaustAreaEdit";
        private const string rowGroupBarFloorName = "__GroupTagNoFloor__";
        private const KnownColor groupBackColor = KnownColor.AliceBlue;
        private Document document;
        private bool isInitialized;
        private bool isSkipEvent;
        private CacheDiffusersByAreas cacheDiffusersByAreas;
        /// <summary>
        /// Keys of the entities currently shown blinking. It is created empty in the constructor,
        /// so it is not null once construction succeeds.
        /// </summary>
        private EntityKeySet prevShowRubberEntityKeySet;
        private EventHandler eventBak;
        private Point backupCurrentCellAddressForCommand;

        /// <summary>SMOKE EXHAUST Area Panel</summary>
        /// <param name="document">Document</param>
        public SmokeExhaustAreaPanel(Document document) {
            // Stays false until every setup step has run, so the finally block can tell an
            // exception from normal completion without catching it.
            bool constructed = false;
            try {
                this.InitializeComponent();
                // Runs after InitializeComponent, because the default font can only be applied
                // once the child controls exist.
                Application.DpiHelper.SetupDefaultFont(this);

                this.document = document;

                Application.ToolTip.Set(this.displaySettingSplitButton, "SmokeExhaustAreaPanel.DisplaySettingSplitButton", 0);

                // 階層アイテム用のスペースを確保
                this.areaDataGridView.ColumnHeadersHeight = DpiHelper.ToDevice(40);
                // Places header text at the bottom of the taller header, which leaves its upper
                // part free.
                this.areaDataGridView.ColumnHeadersDefaultCellStyle.Alignment = DataGridViewContentAlignment.BottomLeft;

                #region ブリンク中のEntityを保持するリスト
                this.prevShowRubberEntityKeySet = new EntityKeySet();
                #endregion

                // 部屋の点滅表示の設定を取得
                string roomBlinkingDisplayKey = $"{nameof(SmokeExhaustAreaPanel)}.RoomBlinkingDisplay";
                // The key is built from the class name, giving
                // "SmokeExhaustAreaPanel.RoomBlinkingDisplay", and true is passed as the default
                // value.
                this.displaySettingSplitButton.Checked = Parameters.GetBoolean(roomBlinkingDisplayKey, true);

                // テーブル初期化
                this.InitializeColumns();
                // 保存されている列幅設定を適用
                foreach (DataGridViewColumn column in this.areaDataGridView.Columns) {
                    // 自動サイズ調整がある場合は処理しない
                    if (column.AutoSizeMode != DataGridViewAutoSizeColumnMode.None && column.AutoSizeMode != DataGridViewAutoSizeColumnMode.Fill)
                        continue;

                    // Only columns whose AutoSizeMode is None or Fill reach here, so Fill columns
                    // are still given a saved width. A column named X reads the key
                    // "Drawing.SmokeExhaustAreaPanel.ColumnWidth.X".
                    string parameterName = $"Drawing.{nameof(SmokeExhaustAreaPanel)}.ColumnWidth.{column.Name}";
                    // The column's current designer width is passed in, and the returned value
                    // replaces Width.
                    int dots = Parameters.GetDots(parameterName, column.Width, false);
                    column.Width = dots;
                }

                // 非表示ボタン
                this.areaGroupAddSplitButton.Visible = false;
                this.areaCreateSplitButton.Visible = false;
                this.itemUpButton.Visible = false;
                this.itemDownButton.Visible = false;
                this.adjacentAreaSelectionButton.Visible = false;
                this.diffusersMultipleSelectionButton.Visible = false;
                this.smokeExhaustDiffuserSelectionTableButton.Visible = false;

                // 行移動禁止
                this.areaDataGridView.EnabledRowsMoveInsertByDragDrop = false;

                // Excel出力
                this.excelExportButton.Visible = false;

                // Keeps this instance reachable for the garbage collector up to this point in the
                // constructor.
                GC.KeepAlive(this);
                // Set only after every step above has finished, which marks construction as
                // complete.
                constructed = true;
            } finally {
                if (!constructed) {
                    // Runs only when an earlier step threw. It calls the base Dispose(true)
                    // directly, bypassing any override in this class, and because there is no
                    // catch the exception still reaches the caller.
                    base.Dispose(true);
                }
            }
        }

        /// <summary>クリーンアップ</summary>
        private void OnDisposing() {
            // The designer components container can be null when no component was added to it,
            // hence the check before disposing.
            if (components != null) { components.Dispose(); }
            // Keeps this instance reachable until the cleanup above has finished.
            GC.KeepAlive(this);
        }
    }
}
