/*
 * Builds a zipped .rmc export of the drawing. The command collects entities according to the
 * panel's save option and asks for a file name and a set of layouts. ExportRMC then writes
 * Version.inf, one DXF per chosen layout, PropertyData.csv and PartsData.csv into a temporary
 * folder, and compresses that folder. GetExportEntityIDs fills exportViewportInfo and the DXF loop
 * fills exportLayoutIDs; the CSV stages read both, so this order must hold. Property rows are
 * merged by identical values into counted entries, sorted, joined along connected route segments,
 * and written once per count. In All mode, electric wire and main-line management rows are added.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;

using ValleLia.Commands.DWGdirect;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;

using Point = ValleLia.Math.Point;
using Line = ValleLia.Math.Line;
using RefrigerantSizeSetting = ValleLia.Tools.RefrigerantSizeSetting;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// レブロ・みつもりくん連携クラス
    /// レブロ・みつもりくんコマンドクラス
    /// </summary>
    public class RmcExport :
        Export
    {
        #region メンバ変数

        /// <summary>
        /// Selection handed in by OnInitialize and switched to single-pick mode. Its Count and
        /// ExternalCount decide whether the start button is enabled, and whether starting in
        /// Selected mode only ends the command.
        /// </summary>
        private SelectEntity selectEntities;

        /// <summary>
        /// Command panel whose SaveOption (Selected, Current or All) and IncludeExtarnal decide
        /// which entities and external references are exported. Its start and radio-button events
        /// are wired in OnInitialize and always pass the panel as sender.
        /// </summary>
        private RmcExportPanel panel;

        private RmcLayoutDialog lauoutDialog;

        /// <summary>
        /// Maps each layout ID whose DXF was written to its 1-based sequence number. That number
        /// becomes both the file name prefix and the DrawingNumber column. GetExportEntityIDs
        /// clears it and the DXF loop in ExportRMC refills it, so it is only complete after that
        /// loop.
        /// </summary>
        private Dictionary<uint, int> exportLayoutIDs;                                    // 出力レイアウトのID
        private Dictionary<uint, UInt32Collection> exportSelectEntityIDs;                 // 出力要素のID
        /// <summary>
        /// Key 0 is this drawing and other keys are external IDs. Each inner map lists the exported
        /// entity IDs with the viewport they were taken from in Current mode. In the other modes
        /// the viewport is null, so GetDataList searches for one.
        /// </summary>
        private Dictionary<uint, Dictionary<uint, Viewport>> exportViewportInfo;          // 出力要素が含まれている表示枠の情報

        /// <summary>
        /// Exist only when the RMCExportDebug flag is on. The dialog asks the rubber overlay to
        /// draw arrows and points through ShowLineRubber, ShowPointRubber and ClearRubber.
        /// </summary>
        private RmcExportDebugDialog debugDialog;
        private RubberOfPrimitive rubberitem;

        /// <summary>
        /// Ordered map from a column key to its candidate property IDs. Enumerating it yields the
        /// keys in insertion order, which is the CSV column order, so an index from
        /// GetIndexOfPropertyIDKey is also a position in PropertyExportData.OutData.
        /// </summary>
        public class PropertyIdList : System.Collections.IEnumerable
        {
            /// <summary>
            /// order keeps insertion order for enumeration and indexing, while dic gives lookup by
            /// key. Add writes to both, and a repeated key makes dic.Add throw.
            /// </summary>
            private List<string> order;
            private Dictionary<string, System.Collections.Specialized.StringCollection> dic;

            /// <summary>
            /// コンストラクタ
            /// </summary>
            public PropertyIdList()
            {
                order = new List<string>();
                dic = new Dictionary<string, System.Collections.Specialized.StringCollection>();
            }

            /// <summary>
            /// インデックスで指定した値を返す
            /// </summary>
            /// <param name="key"></param>
            /// <returns></returns>
            public System.Collections.Specialized.StringCollection this[string key]
            {
                get
                {
                    // An unknown key throws KeyNotFoundException, so callers index only with keys
                    // that were built into the list.
                    var value = dic[key];

                    GC.KeepAlive(this);
                    return value;
                }
            }

            /// <summary>
            /// 要素数の取得
            /// </summary>
            public int Count
            {
                get
                {
                    var count = order.Count;

                    GC.KeepAlive(this);
                    return count;
                }
            }

            /// <summary>
            /// 列挙子を返す
            /// </summary>
            /// <returns></returns>
            public System.Collections.IEnumerator GetEnumerator()
            {
                // Enumerates the keys, not the ID collections; callers read the IDs through the
                // indexer.
                var it = order.GetEnumerator();
                GC.KeepAlive(this);
                return it;
            }

            /// <summary>
            /// 2つのキーの間にある値の取得
            /// </summary>
            /// <param name="startKey"></param>
            /// <param name="endKey"></param>
            /// <returns></returns>
            public string[] GetPropertyIds(string startKey, string endKey)
            {
                // Collects the first candidate ID of every key from startKey through endKey
                // inclusive, in insertion order. With keys A, B, C, D, the range B to C yields the
                // first IDs of B and C. An absent startKey yields an empty array. An endKey that
                // is absent, or earlier than startKey, lets the walk run to the last key. Each key
                // in the range needs at least one ID, because index 0 is read.
                var ids = new List<string>();

                bool started = false;
                foreach (string key in order)
                {
                    if (key == startKey)
                    {
                        started = true;
                    }
                    else if (! started)
                    {
                        continue;
                    }

                    ids.Add(dic[key][0]);

                    if (key == endKey)
                    {
                        break;
                    }
                }

                var values = ids.ToArray();

                GC.KeepAlive(this);
                return values;
            }

            /// <summary>
            /// 追加する
            /// </summary>
            /// <param name="key"></param>
            /// <param name="list"></param>
            public void Add(string key, System.Collections.Specialized.StringCollection list)
            {
                order.Add(key);
                dic.Add(key, list);

                GC.KeepAlive(this);
            }

            /// <summary>
            /// 指定したキーのインデックスを返す
            /// </summary>
            /// <param name="key"></param>
            /// <returns></returns>
            public int GetIndexOfPropertyIDKey(string key)
            {
                // Returns -1 for a key that is not in the list; the value is used as a column
                // position in OutData.
                int index = order.IndexOf(key);
                GC.KeepAlive(this);
                return index;
            }
        };

        /// <summary>
        /// 出力データ情報クラス
        /// </summary>
        public class PropertyExportData : IComparable
        {
            /// <summary>
            /// SortKey and OutData hold the same column values in key-list order. Count is how many
            /// identical rows this entry stands for, and each of them becomes its own CSV line when
            /// written.
            /// </summary>
            public List<string> SortKey;
            public List<string> OutData;
            public int Count;

            /// <summary>
            /// 並び替えするソートキーの数
            /// </summary>
            private int SortKeyCount
            {
                get
                {
                    int count = this.SortKey.Count;

                    GC.KeepAlive(this);
                    return count;
                }
            }

            /// <summary>
            /// 比較
            /// </summary>
            /// <param name="obj"></param>
            /// <returns></returns>
            public virtual int CompareTo(Object obj)
            {
                // Compares the SortKey values column by column with string.CompareTo and returns
                // the first non-zero result, so rows sort by their first differing column. For [a,
                // b] against [a, c], the result is that of b against c. Only the shorter list's
                // length is compared, so equal prefixes return 0. An object that is not a
                // PropertyExportData returns 1, which places this row after it.
                PropertyExportData data = obj as PropertyExportData;

                if (data == null)
                {
                    return 1;
                }

                int result;

                for (int i = 0; i < this.SortKeyCount; i++)
                {
                    if (i >= data.SortKeyCount)
                    {
                        break;
                    }

                    result = this.SortKey[i].CompareTo(data.SortKey[i]);

                    if (result != 0)
                    {
                        return result;
                    }
                }

                GC.KeepAlive(this);
                return 0;
            }

            /// <summary>
            /// チェックリストの項目の値が同じか判定
            /// </summary>
            /// <param name="exportData"></param>
            /// <param name="checkIndex"></param>
            /// <returns></returns>
            public bool IsEquals(PropertyExportData exportData, List<int> checkIndex)
            {
                // Rows with different column counts never match. Otherwise only the indexes in
                // checkIndex are compared, or every index when checkIndex is null. An index
                // outside 0 to Count-1, such as -1 for an absent key, is never reached by the loop
                // and adds no condition.
                int count = exportData.OutData.Count;

                if (this.OutData.Count != count)
                {
                    GC.KeepAlive(this);
                    return false;
                }

                for (int i = 0; i < this.OutData.Count; i++)
                {
                    if (checkIndex == null || checkIndex.Contains(i))
                    {
                        if (this.OutData[i] != exportData.OutData[i])
                        {
                            return false;
                        }
                    }
                }

                GC.KeepAlive(this);
                return true;
            }

            /// <summary>
            /// 同じ値か判定
            /// </summary>
            /// <param name="exportData"></param>
            /// <returns></returns>
            public bool IsEquals(PropertyExportData exportData)
            {
                // Compares every column, because a null index list means no filter.
                return this.IsEquals(exportData, null);
            }

            /// <summary>
            /// コピーを作成
            /// </summary>
            /// <returns></returns>
            public PropertyExportData Clone()
            {
                // Copies both lists so the clone's values can be rewritten without changing this
                // row. The strings themselves are shared, which is harmless because strings cannot
                // change.
                PropertyExportData data = new PropertyExportData();
                data.SortKey = new List<string>();
                data.SortKey.AddRange(this.SortKey);
                data.OutData = new List<string>();
                data.OutData.AddRange(this.OutData);
                data.Count = this.Count;

                return data;
            }
        }

        /// <summary>
        /// Holds the parsed model start and end points of one row. ConcentratePropertyExportData
        /// caches these per row index while it compares rows.
        /// </summary>
        public class Potision
        {
            public Point StartPoint;
            public Point EndPoint;
        }

        #endregion

        #region コンストラクタ

        public RmcExport()
            : base()
        {
            // Turns on the base command's EnabledSelectExternal flag. Throughout this class,
            // selections are then read through both Count and ExternalCount.
            this.EnabledSelectExternal = true;
        }
        #endregion

        #region 初期化・終了関係

        /// <summary>
        /// コマンドの初期化
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <param name="selectEntity"></param>
        /// <returns></returns>
        public override bool OnInitialize(String[] cmd, String[] args, SelectEntity selectEntity)
        {
            // Without the add-in enabled, the command shows an error and returns false, so no
            // panel, events or shared maps are created.
            if (!Application.Info.MitsumoriAddin)
            {
                Application.Message.Error("アドインの追加を行ってください。");
                GC.KeepAlive(this);
                return false;
            }

            // Clears any selection carried into the command and switches to picking one entity at
            // a time, so the export starts from an empty selection.
            this.selectEntities = selectEntity;
            selectEntity.Clear();
            this.selectEntities.SelectMode = SelectEntity.SelectModeFlags.SelectOne;

            // The panel's start button runs RmcExportStart and its radio buttons run
            // RmcRadioButton. Both handlers receive the panel as sender and do nothing for any
            // other sender type.
            this.panel = new RmcExportPanel();
            base.AddPanel(this.panel, 10);
            this.panel.RmcExportStart_Click += new EventHandler(this.RmcExportStart);
            this.panel.RmcRadioButton_Click += new EventHandler(this.RmcRadioButton);

            // Created once here so GetExportEntityIDs can clear and refill them on every export
            // run, including repeated runs in debug mode.
            this.exportLayoutIDs = new Dictionary<uint, int>();
            this.exportViewportInfo = new Dictionary<uint, Dictionary<uint, Viewport>>();
            this.exportSelectEntityIDs = new Dictionary<uint, UInt32Collection>();

            // The debug dialog and the rubber overlay are created only under this flag, and every
            // later use checks the same flag before touching them.
            if (Application.get_Debug("RMCExportDebug"))
            {
                this.debugDialog = new RmcExportDebugDialog();
                this.debugDialog.DispLine += new RmcExportDebugDialog.DispLineEventHandler(this.ShowLineRubber);
                this.debugDialog.DispPoint += new RmcExportDebugDialog.DispPointEventHandler(this.ShowPointRubber);
                this.debugDialog.ClearRubber += new RmcExportDebugDialog.ClearRubberEventHandler(this.ClearRubber);
                var rubber = new RubberOfPrimitive();
                this.rubberitem = rubber;
                base.AddRubberItem(rubber);
            }

            // Returning true lets the command continue to OnStart with the panel shown.
            return true;
        }

        /// <summary>
        /// コマンドの開始
        /// </summary>
        public override void OnStart()
        {
            // Hands the selection to the base command so user picks update it, then shows the
            // prompt for the current save option.
            base.SelectItem = this.selectEntities;

            this.SetOperationMessage();
        }

        /// <summary>
        /// コマンドの終了
        /// </summary>
        public override void OnEnd()
        {
            // Clears the selection. In debug mode it also closes a visible debug dialog and hides
            // the rubber overlay; both exist because OnInitialize created them under the same
            // flag.
            this.selectEntities.Clear();

            if (Application.get_Debug("RMCExportDebug"))
            {
                if (this.debugDialog.Visible)
                {
                    this.debugDialog.Close();
                }

                this.rubberitem.Visible = false;
            }
        }

        /// <summary>
        /// コマンドの再アクティベートを行う
        /// </summary>
        /// <returns></returns>
        public override void OnEnter()
        {
            // Mirrors OnEnterStatus. With Selected chosen and nothing selected, the command simply
            // ends. Otherwise the export runs with the panel as sender, as if its start button had
            // been pressed.
            if (this.panel.SaveOption == RmcExportPanel.SaveOptions.Selected && this.selectEntities.Count == 0 && this.selectEntities.ExternalCount == 0)
            {
                base.CommandEnd();
            }
            else
            {
                this.RmcExportStart(this.panel, null);
            }
        }

        /// <summary>
        /// 再アクティベートボタンの設定
        /// </summary>
        /// <param name="status"></param>
        public override void OnEnterStatus(CommandStatus status)
        {
            // The re-enter button stays enabled except in Selected mode with no own or external
            // entities selected, which is exactly the case where OnEnter would only end the
            // command.
            if (this.selectEntities.Count <= 0 && this.selectEntities.ExternalCount <= 0)
            {
                if (this.panel.SaveOption == RmcExportPanel.SaveOptions.Selected)
                {
                    status.Enabled = false;
                }
                else
                {
                    status.Enabled = true;
                }
            }
            else
            {
                status.Enabled = true;
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// コマンドの再アクティベートを行う
        /// </summary>
        /// <returns></returns>
        public override void OnBack()
        {
            // Going back ends the command without exporting.
            base.CommandEnd();
        }

        /// <summary>
        /// 戻るボタンの設定
        /// </summary>
        /// <param name="status"></param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;

            GC.KeepAlive(this);
        }

        #endregion

        #region 実行関係

        /// <summary>
        /// 選択要素に変更があったとき
        /// </summary>
        /// <returns></returns>
        public override void OnSelectChangedEntity()
        {
            // An empty selection disables start. A non-empty selection enables it and, when All or
            // Current was chosen, switches the panel to Selected and refreshes the prompt, so the
            // picked entities become the export target.
            if (this.selectEntities.Count <= 0 && this.selectEntities.ExternalCount <= 0)
            {
                this.panel.SetEnabledRmcStart(false);
            }
            else
            {
                if (this.panel.SaveOption == RmcExportPanel.SaveOptions.All || this.panel.SaveOption == RmcExportPanel.SaveOptions.Current)
                {
                    this.panel.SaveOption = RmcExportPanel.SaveOptions.Selected;
                    this.SetOperationMessage();
                }

                this.panel.SetEnabledRmcStart(true);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 指示メッセージの設定
        /// </summary>
        private void SetOperationMessage()
        {
            // Selected mode asks the user to pick entities before pressing start; the other modes
            // need only the start button.
            if (this.panel.SaveOption == RmcExportPanel.SaveOptions.Selected)
            {
                base.OperationMessage = "要素を選択して､[開始する]ボタンを押します";
            }
            else
            {
                base.OperationMessage = "[開始する]ボタンを押します";
            }
        }

        /// <summary>
        /// ラインのラバー表示
        /// </summary>
        /// <param name="s"></param>
        /// <param name="e"></param>
        private void ShowLineRubber(Point s, Point e)
        {
            // Draws an arrow from s to e with an ISO head at the end point. Shapes accumulate in
            // the same rubber item until ClearRubber empties it.
            var arrow = new LineArrowed();
            arrow.Shape.S = s;
            arrow.Shape.E = e;
            arrow.PenWidth = 20;
            arrow.MarkTypeE = EdgeMark.Type.ArrowIso;
            arrow.MarkSize.Length = 2.0f;
            arrow.MarkSize.Width = 1.0f;
            this.rubberitem.Add(arrow);

            this.rubberitem.Visible = true;

            base.Invalidate();
        }

        /// <summary>
        /// ポイントのラバー表示
        /// </summary>
        /// <param name="p"></param>
        private void ShowPointRubber(Point p)
        {
            // Marks p with an asterisk point in the same rubber item, so lines and points
            // requested by the debug dialog appear together.
            var point = new Primitives.Point();
            point.Location = p;
            point.Type = PointMark.Type.Asterisk;
            point.PenWidth = 20;
            this.rubberitem.Add(point);

            this.rubberitem.Visible = true;

            base.Invalidate();
        }

        /// <summary>
        /// ラバー表示のクリア
        /// </summary>
        private void ClearRubber()
        {
            // Hides and empties the overlay before redrawing, so the removed shapes disappear from
            // the view.
            this.rubberitem.Visible = false;
            this.rubberitem.Clear();
            base.Invalidate();
        }

        #endregion

        #region ボタン

        /// <summary>
        /// 開始する
        /// </summary>
        private void RmcExportStart(Object sender, EventArgs e)
        {
            // Runs the whole export in a fixed order: file name, layout choice, entity collection,
            // then ExportRMC. A cancelled dialog, or Selected mode with an empty selection, ends
            // the command at that step. When the sender is not the panel, nothing is exported.
            var rmcExportPanel = sender as RmcExportPanel;

            if (rmcExportPanel != null)
            {
                // Same empty-selection rule as OnEnter, checked here because the start button
                // reaches this handler directly.
                if (rmcExportPanel.SaveOption == RmcExportPanel.SaveOptions.Selected && this.selectEntities.Count == 0 && this.selectEntities.ExternalCount == 0)
                {
                    base.CommandEnd();
                    return;
                }

                /// エクスポートするファイル名の取得
                var fileName = this.GetSavaFilename();
                // A null or empty name means the save dialog was cancelled.
                if (String.IsNullOrEmpty(fileName))
                {
                    base.CommandEnd();
                    return;
                }

                /// エクスポートするレイアウトの取得
                var layouts = this.GetExportLayoutID(fileName, rmcExportPanel);
                // Null means the layout dialog was cancelled. An empty list still goes on to
                // export and simply produces no DXF files.
                if (layouts == null)
                {
                    base.CommandEnd();
                    return;
                }

                /// エクスポートする対象の要素取得
                var entities = this.GetExportEntityIDs(rmcExportPanel.SaveOption);

                // In debug mode, an existing debug dialog is replaced by a new one wired to the
                // same rubber handlers, so this run's rows go into a fresh dialog.
                if (Application.get_Debug("RMCExportDebug"))
                {
                    if (this.debugDialog != null)
                    {
                        this.debugDialog = new RmcExportDebugDialog();
                        this.debugDialog.DispLine += new RmcExportDebugDialog.DispLineEventHandler(this.ShowLineRubber);
                        this.debugDialog.DispPoint += new RmcExportDebugDialog.DispPointEventHandler(this.ShowPointRubber);
                        this.debugDialog.ClearRubber += new RmcExportDebugDialog.ClearRubberEventHandler(this.ClearRubber);
                    }
                }

                /// エクスポート
                this.ExportRMC(fileName, layouts, entities);
            }

            // Outside debug mode, the command ends after every start. In debug mode it stays
            // active, so the debug dialog and overlay remain usable and OnEnter can run the export
            // again.
            if (!Application.get_Debug("RMCExportDebug"))
            {
                /// コマンド終了
                base.CommandEnd();
            }
        }

        /// <summary>
        /// ラジオボタンのイベント
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RmcRadioButton(Object sender, EventArgs e)
        {
            // Only a sender of type RmcExportPanel is handled.
            var rmcExportPanel = sender as RmcExportPanel;

            if (rmcExportPanel != null)
            {
                // Switching to Selected with nothing picked disables start until
                // OnSelectChangedEntity sees a selection.
                if (rmcExportPanel.SaveOption == RmcExportPanel.SaveOptions.Selected)
                {
                    if (this.selectEntities.Count == 0 && this.selectEntities.ExternalCount == 0)
                    {
                        this.panel.SetEnabledRmcStart(false);
                    }
                }
                else
                {
                    // Current and All ignore the selection, so own and external picks are both
                    // dropped and start is always available.
                    this.selectEntities.Clear();
                    this.selectEntities.ClearExternal();
                    this.panel.SetEnabledRmcStart(true);
                }

                SetOperationMessage();
            }
        }

        #endregion

        #region 出力

        /// <summary>
        /// エクスポートファイルの取得
        /// </summary>
        /// <returns></returns>
        private String GetSavaFilename()
        {
            // Shows a save dialog seeded with the last folder and file name. Returns the chosen
            // path ending in .rmc, or null when the dialog is cancelled.
            var dialog = new SaveFileDialog();

            /// 保存フォルダの取得
            const String directoryKey = "Cmd.RmcExport";
            // The folder comes from application-wide parameters, while the file name comes from
            // this command's settings, so the two are remembered separately.
            String initDirectory = Application.Parameters.GetDirectory(directoryKey);

            /// ファイル名の取得
            const String fileNameKey = directoryKey + ".FileName";
            String filename = this.Settings.GetString(fileNameKey, null);

            /// ダイアログの設定
            dialog.InitialDirectory = initDirectory;
            dialog.Filter = "レブロ・みつもりくん連携ファイル (*.rmc)|*.rmc";
            // RestoreDirectory resets the process's working folder after the dialog closes.
            // AddExtension with DefaultExt appends .rmc when the user types a name without an
            // extension.
            dialog.RestoreDirectory = true;
            dialog.AddExtension = true;
            dialog.DefaultExt = "rmc";

            /// ファイル名の作成
            if (filename == null)
            {
                const String extention = ".rmc";
                // Without a remembered name, the document name plus .rmc is proposed. Otherwise
                // only the file part of the remembered path is used, so the folder still comes
                // from initDirectory.
                dialog.FileName = this.DocumentName + extention;
            }
            else
            {
                dialog.FileName = Path.GetFileName(filename);
            }


            /// キャンセルされた場合
            if (Application.ModalDialog.Show(dialog) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return null;
            }

            /// 保存フォルダの保存
            var directory = Path.GetDirectoryName(dialog.FileName);
            // Remembers the chosen folder for the next export before the extension is checked.
            Application.Parameters.set_String(directoryKey, directory);

            const String extension = ".rmc";
            filename = dialog.FileName;
            // Appends .rmc when the name does not already end with it, compared in lower case. For
            // example, plan becomes plan.rmc, while PLAN.RMC is left unchanged. The debug copy in
            // ExportRMC strips exactly these four characters.
            if (!filename.ToLower().EndsWith(extension))
            {
                filename += ".rmc";
            }

            // The full path is stored; the next call uses only its file part.
            this.Settings.set_String(fileNameKey, filename);

            GC.KeepAlive(this);
            return filename;
        }

        /// <summary>
        /// エクスポートレイアウトのIDを取得する
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="rmcExportPanel"></param>
        /// <returns></returns>
        private List<uint> GetExportLayoutID(String fileName, RmcExportPanel rmcExportPanel)
        {
            // Shows the layout choice dialog and returns the IDs the user kept, or null when
            // cancelled. The dialog displays the target file name rebuilt as the base name plus
            // .rmc.
            const String extension = ".rmc";
            var filenameString = Path.GetFileNameWithoutExtension(fileName) + extension;

            // The dialog receives this command's settings and the panel's save option before any
            // layouts are added.
            var layoutDialog = new RmcLayoutDialog(this.Settings);
            layoutDialog.SaveOption = this.panel.SaveOption;
            layoutDialog.SetFileName(filenameString);

            // Current mode offers only the current layout with its own tab group, and offers
            // nothing when there is no current layout. All and Selected offer every layout in
            // LayoutOrder, grouped by LayoutGroupOrder, and skip IDs that no longer resolve.
            if (rmcExportPanel.SaveOption != RmcExportPanel.SaveOptions.All && rmcExportPanel.SaveOption != RmcExportPanel.SaveOptions.Selected)
            {
                if (this.CurrentLayout != null)
                {
                    var groups = new String[1] { this.CurrentLayout.TabGroup };
                    layoutDialog.SetLayoutGroups(groups);
                    layoutDialog.AddLayout(this.CurrentLayout);
                }
            }
            else
            {
                layoutDialog.SetLayoutGroups(this.LayoutGroupOrder);
                var il = this.LayoutOrder;
                for (int i = 0; i < il.Length; i++)
                {
                    var layout = this.Layouts[il[i]];

                    if (layout != null)
                    {
                        layoutDialog.AddLayout(layout);
                    }
                }
            }

            if (Application.ModalDialog.Show(layoutDialog) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return null;
            }

            // The order of the returned list fixes the DXF order, and therefore the drawing
            // numbers assigned in ExportRMC.
            var list = layoutDialog.GetSelectLayouts();

            GC.KeepAlive(this);
            return list;
        }

        /// <summary>
        /// レブロ・みつもりくん連携ファイルの作成
        /// </summary>
        /// <param name="fileName">ファイル名</param>
        private void ExportRMC(String fileName, List<uint> exportLayouts, Dictionary<uint, DbEntities> selectEntityList)
        {
            // Builds every part of the package in a temporary folder, and the finally block
            // deletes that folder whatever happens. allOver turns false at the first failed stage
            // and blocks all later stages, so a package with a failed part is never compressed.
            string tempPath = Application.Temporary.CreateFolder();
            bool allOver = true;

            try
            {
                // Timing laps are recorded only when the application debug switch is on.
                if (Application.Debug)
                {
                    Application.Timekeeper.Start();
                }

                #region バージョンファイル作成

                /// バージョン情報の作成
                try
                {
                    // Version.inf is an ASCII key=value file. It holds a section header, the fixed
                    // file version, the creation time, the application's version text and product
                    // version, and the refrigerant size view type.
                    var versionFile = new StreamWriter(tempPath + @"\Version.inf", false, Encoding.ASCII);
                    versionFile.WriteLine("[RebroMitsumorikunCoordination]");
                    versionFile.WriteLine("FileVersion=" + "1.1");
                    // The format writes a literal backslash before the colon, so 9:07 is written
                    // as 9\:07. The / and : characters are the current culture's date and time
                    // separators.
                    versionFile.WriteLine("FileDateTime=" + DateTime.Now.ToString("yyyy/M/d H\\\\:mm"));
                    versionFile.WriteLine("RebroVersion=" + Application.Info.VersionText);
                    versionFile.WriteLine("RebroVersionName=" + Application.Info.ProductVersion);

                    // G is written for the global refrigerant size view, and L for any other
                    // setting.
                    if (this.RefrigerantSizeSetting.SizeViewType == RefrigerantSizeSetting.SizeViewTypeFlags.Global)
                    {
                        versionFile.WriteLine("RefrigerantSize=G");
                    }
                    else
                    {
                        versionFile.WriteLine("RefrigerantSize=L");
                    }

                    versionFile.Close();
                }
                catch (Exception e)
                {
                    // A failure to write the version file shows the message and stops every later
                    // stage.
                    Application.MessageBox.ShowError("ファイルの保存に失敗しました。" + "\n" + e.Message, "レブロ・みつもりくん連携");
                    allOver = false;
                }

                #endregion

                if (allOver)
                {
                    // i is the next drawing number. It advances only after a layout's DXF is
                    // saved, so layouts that no longer resolve leave no gap in the numbering.
                    int i = 1;

                    #region DXFファイル作成

                    string drawingPath = tempPath + @"\Drawing";
                    // All DXF files go into a Drawing subfolder inside the package folder.
                    Directory.CreateDirectory(drawingPath);

                    foreach (uint layoutID in exportLayouts)
                    {
                        // Layout IDs that no longer resolve are skipped without using up a drawing
                        // number.
                        var layout = this.Layouts[layoutID];

                        if (layout != null)
                        {
                            // These base fields are set before each SaveFile call. They carry the
                            // layout, the viewport map and the progress range for that file.
                            this.rmcLayout = layout;
                            this.rmcViewportInfo = this.exportViewportInfo;
                            this.rmcProgressMessage = "レブロ・みつもりくん連携ファイルの保存";
                            int startValue = (i * 100);
                            // The progress bar is split into exportLayouts.Count + 2 equal parts:
                            // one per layout plus the two CSV stages. With 3 layouts the
                            // denominator is 5, so layout 1 runs from 0 to 20, layout 2 from 20 to
                            // 40, and layout 3 from 40 to 60.
                            this.rmcProgressStartValue = (startValue - 100) / (exportLayouts.Count + 2);
                            this.rmcProgressEndValue = startValue / (exportLayouts.Count + 2);

                            // Each file name is the drawing number in four digits, an underscore
                            // and the converted layout name. For example, the second saved layout
                            // gets the prefix 0002_.
                            allOver = this.SaveFile(drawingPath + String.Format(@"\{0:0000}_{1}.dxf", i, StringConvert.ConvertFileName(layout.Name)));

                            // A failed DXF stops the loop. Because allOver is now false, the CSV
                            // stages and compression are skipped.
                            if (!allOver)
                            {
                                break;
                            }

                            // Recorded only after a successful save, so the CSV stages see drawing
                            // numbers only for files that were written.
                            this.exportLayoutIDs.Add(layoutID, i);
                            i++;
                        }
                    }

                    if (Application.Debug)
                    {
                        Application.Timekeeper.LapTime("DXF", true);
                    }

                    #endregion

                    if (allOver)
                    {
                        /// 連携不要高速化処理開始
                        this.BeginBufferingOfContainer();
                        // Buffering of containers and zones stays on through both CSV stages,
                        // which query zones and containers for every entity, and is turned off
                        // after both.
                        this.BeginBufferingOfZone();

                        #region プロパティデータファイル作成

                        // saveNum is the number of DXF files written. Both CSV stages use it to
                        // place their progress range right after the layouts.
                        var saveNum = i - 1;

                        // With 3 DXF files, saveNum is 3 and the property stage runs from 60 to 80
                        // of the 5-part bar.
                        bool saveResult = this.GetPropertyData(tempPath, selectEntityList, saveNum);

                        #endregion

                        #region 部材データファイル作成


                        // The parts file is written only when the property file succeeded, because
                        // && stops evaluating at the first false.
                        saveResult = saveResult && this.GetPartsData(tempPath, selectEntityList, saveNum) ? true : false;

                        #endregion

                        /// 連携不要高速化処理終了
                        this.EndBufferingOfZone();
                        // Buffering ends in the reverse order of starting, after both CSV stages.
                        this.EndBufferingOfContainer();

                        if (Application.Debug)
                        {
                            Application.Timekeeper.LapTime("CSV", true);
                        }

                        if (saveResult)
                        {
                            // At this point i equals saveNum + 1, so compression takes the last
                            // part of the bar. With 3 DXF files, i is 4 and compression runs from
                            // 80 to 100.
                            var startValue = (i * 100) / (i + 1);

                            #region [デバッグ用]レブロ・みつもりくん連携フォルダのコピー
                            // Debug copy of the unpacked folder, placed beside the output. The
                            // target is the path without its .rmc ending, or that path with (2),
                            // (3) and so on up to (1000) when the name is taken. For out\plan.rmc
                            // the first candidate is out\plan and the next is out\plan(2).
                            if (Application.get_Debug("RMCExportDebug"))
                            {
                                String dstFolder = null;

                                for (int index = 1; index <= 1000; index++)
                                {
                                    String folder;

                                    if (index == 1)
                                    {
                                        folder = fileName.Substring(0, fileName.Length - 4);
                                    }
                                    else
                                    {
                                        folder = fileName.Substring(0, fileName.Length - 4) + "(" + index + ")";
                                    }

                                    if (!Directory.Exists(folder))
                                    {
                                        dstFolder = folder;
                                        break;
                                    }
                                }

                                Application.Directories.DirectoryCopy(tempPath, dstFolder, true);
                            }
                            #endregion

                            #region 圧縮

                            // The temporary folder is zipped into fileName with this password
                            // constant, using the last progress range up to 100.
                            const String password = "ZIP_PASSWORD_PLACEHOLDER";

                            Application.Zip.Compress(tempPath, fileName, password, "レブロ・みつもりくん連携ファイルの保存", startValue, 100);

                            if (Application.Debug)
                            {
                                Application.Timekeeper.LapTime("Compress", true);
                            }

                            #endregion
                        }
                    }
                }

                if (Application.Debug)
                {
                    Application.Timekeeper.End("Total");
                }
            }
            finally
            {
                // Deletes the temporary folder on success, on failure and on exception alike.
                Application.Temporary.DeleteFolder(tempPath);
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// エクスポート対象のエンティティ取得
        /// </summary>
        /// <param name="exportOption"></param>
        /// <returns></returns>
        private Dictionary<uint, DbEntities> GetExportEntityIDs(RmcExportPanel.SaveOptions exportOption)
        {
            // Returns, per database, the entities to export: key 0 holds this drawing's entities
            // and other keys hold external reference entities by external ID. Every mode runs the
            // same pipeline and records each kept entity in exportViewportInfo.
            var exportEntityList = new Dictionary<uint, DbEntities>();
            // Clearing here removes state from an earlier run before ExportRMC fills
            // exportLayoutIDs again.
            this.exportLayoutIDs.Clear();
            this.exportViewportInfo.Clear();
            this.exportSelectEntityIDs.Clear();


            ///　選択エンティティからの抽出
            if (exportOption == RmcExportPanel.SaveOptions.Selected)
            {
                /// 図面
                if (this.selectEntities.Count > 0 && !exportEntityList.ContainsKey(0))
                {
                    // The pipeline order matters. Single lines are first expanded into their
                    // entities, then the base check runs, then duplicate bend-route members are
                    // reduced, and last the categories that are never exported are dropped.
                    var dbEntities = this.selectEntities.GetEntities();

                    dbEntities = this.GetDoubletrackEntities(dbEntities);

                    this.CheckEntities(dbEntities);

                    this.RemoveSameBendRouteEntities(null, dbEntities);

                    this.CheckEntityCategoryType(dbEntities);

                    // Key 0 stands for this drawing in every map filled here.
                    exportEntityList.Add(0, dbEntities);

                    // Selected entities get no viewport, so GetDataList searches for the best one
                    // per entity.
                    var viewportInfo = new Dictionary<uint, Viewport>();
                    foreach (DbEntity entity in dbEntities)
                    {
                        viewportInfo.Add(entity.ID, null);
                    }

                    this.exportViewportInfo.Add(0, viewportInfo);
                }

                /// 外部参照
                if (this.panel.IncludeExtarnal && this.selectEntities.ExternalCount > 0)
                {
                    // External selections are used only when the panel includes external
                    // references.
                    var extList = this.selectEntities.GetExternalEntities();
                    foreach (uint externalID in extList.Keys)
                    {
                        if (!exportEntityList.ContainsKey(externalID))
                        {
                            var dbEntities = extList[externalID];

                            if (this.ExternalReferenceDatabases != null && this.ExternalReferenceDatabases.Count > 0)
                            {
                                // The selected entities are processed against the external
                                // database with the same external ID, so lookups in the pipeline
                                // resolve in that database. The first match ends the search.
                                foreach (ExternalReferenceDatabases.Item item in this.ExternalReferenceDatabases)
                                {
                                    if (externalID == item.Database.ExternalID)
                                    {
                                        var exportDbEntities = this.GetDoubletrackEntities(item.Database, dbEntities);

                                        this.CheckEntities(exportDbEntities, item.Database);

                                        this.RemoveSameBendRouteEntities(item.Database, exportDbEntities);

                                        this.CheckEntityCategoryType(exportDbEntities);

                                        exportEntityList.Add(externalID, exportDbEntities);

                                        var viewportInfo = new Dictionary<uint, Viewport>();

                                        foreach (DbEntity entity in exportDbEntities)
                                        {
                                            viewportInfo.Add(entity.ID, null);
                                        }

                                        this.exportViewportInfo.Add(externalID, viewportInfo);

                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
            }

            ///　現在表示のエンティティからの抽出
            if (exportOption == RmcExportPanel.SaveOptions.Current)
            {
                // Current mode needs a current viewport. Without one, an empty map is returned and
                // no property rows are produced.
                if (this.CurrentViewport != null)
                {
                    var viewport = this.CurrentViewport;

                    /// 図面
                    if (!exportEntityList.ContainsKey(0))
                    {
                        // Only entities found in the current viewport are taken. Each is recorded
                        // with that viewport, so its paper coordinates come from it.
                        var dbEntities = this.GetDoubletrackEntities(this.FindViewportEntities(viewport));

                        this.CheckEntities(dbEntities);

                        this.RemoveSameBendRouteEntities(null, dbEntities);

                        this.CheckEntityCategoryType(dbEntities);

                        exportEntityList.Add(0, dbEntities);

                        var viewportInfo = new Dictionary<uint, Viewport>();
                        foreach (DbEntity entity in dbEntities)
                        {
                            viewportInfo.Add(entity.ID, viewport);
                        }

                        this.exportViewportInfo.Add(0, viewportInfo);
                    }

                    /// 外部参照
                    if (this.panel.IncludeExtarnal && (this.ExternalReferenceDatabases != null && this.ExternalReferenceDatabases.Count > 0))
                    {
                        // When externals are included, every external reference database
                        // contributes its own entities that lie inside the same current viewport.
                        foreach (ExternalReferenceDatabases.Item item in this.ExternalReferenceDatabases)
                        {
                            // Entities are found and expanded before the duplicate-key check, but
                            // are only used when this external ID has no entry yet.
                            var dbEntities = this.FindViewportEntities(item.Database, viewport);
                            var exportDbEntities = this.GetDoubletrackEntities(item.Database, dbEntities);

                            if (!exportEntityList.ContainsKey(item.Database.ExternalID))
                            {
                                this.CheckEntities(exportDbEntities, item.Database);

                                this.RemoveSameBendRouteEntities(item.Database, exportDbEntities);

                                this.CheckEntityCategoryType(exportDbEntities);

                                exportEntityList.Add(item.Database.ExternalID, exportDbEntities);

                                var viewportInfo = new Dictionary<uint, Viewport>();

                                foreach (DbEntity entity in exportDbEntities)
                                {
                                    viewportInfo.Add(entity.ID, viewport);
                                }


                                this.exportViewportInfo.Add(item.Database.ExternalID, viewportInfo);
                            }
                        }
                    }
                }
            }

            ///　すべてから抽出
            if (exportOption == RmcExportPanel.SaveOptions.All)
            {
                /// 図面
                if (!exportEntityList.ContainsKey(0))
                {
                    // All mode takes every entity of the drawing and records no viewport.
                    var dbEntities = this.GetDoubletrackEntities(this.FindEntities());

                    this.CheckEntities(dbEntities);

                    this.RemoveSameBendRouteEntities(null, dbEntities);

                    this.CheckEntityCategoryType(dbEntities);

                    exportEntityList.Add(0, dbEntities);

                    var viewportInfo = new Dictionary<uint, Viewport>();
                    foreach (DbEntity entity in dbEntities)
                    {
                        viewportInfo.Add(entity.ID, null);
                    }

                    this.exportViewportInfo.Add(0, viewportInfo);
                }

                /// 外部参照
                if (this.panel.IncludeExtarnal && (this.ExternalReferenceDatabases != null && this.ExternalReferenceDatabases.Count > 0))
                {
                    // When externals are included, every loaded external reference is exported in
                    // full, with its own database used for all lookups.
                    foreach (ExternalReferenceDatabases.Item item in this.ExternalReferenceDatabases)
                    {
                        var extDatabase = item.Database;
                        var dbEntities = item.Database.FindEntities();
                        var exportDbEntities = this.GetDoubletrackEntities(extDatabase, dbEntities);

                        if (!exportEntityList.ContainsKey(item.Database.ExternalID))
                        {
                            this.CheckEntities(exportDbEntities, item.Database);

                            this.RemoveSameBendRouteEntities(item.Database, exportDbEntities);

                            this.CheckEntityCategoryType(exportDbEntities);

                            exportEntityList.Add(item.Database.ExternalID, exportDbEntities);

                            var viewportInfo = new Dictionary<uint, Viewport>();

                            foreach (DbEntity entity in exportDbEntities)
                            {
                                viewportInfo.Add(entity.ID, null);
                            }

                            this.exportViewportInfo.Add(item.Database.ExternalID, viewportInfo);
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return exportEntityList;
        }

        /// <summary>
        /// 出力対象外のエンティティを除外する
        /// </summary>
        /// <param name="entities"></param>
        private void CheckEntityCategoryType(DbEntities entities)
        {
            // IDs are collected first and removed after the loop, so the collection is not changed
            // while it is being enumerated.
            UInt32Collection deleteIDs = new UInt32Collection();

            foreach (DbEntity entity in entities)
            {
                // Architectural categories, insulation, attached ports and search points, and the
                // base-order categories are always dropped. Three other categories are dropped
                // only for the entity types listed below.
                switch (entity.EntityCategoryType)
                {
                    case EntityInfo.CategoryTypes.Column:
                    case EntityInfo.CategoryTypes.Wall:
                    case EntityInfo.CategoryTypes.Window:
                    case EntityInfo.CategoryTypes.Door:
                    case EntityInfo.CategoryTypes.Floor:
                    case EntityInfo.CategoryTypes.Region:
                    case EntityInfo.CategoryTypes.Path:
                    case EntityInfo.CategoryTypes.Stair:
                    case EntityInfo.CategoryTypes.RampWay:
                    case EntityInfo.CategoryTypes.CoveringMember:
                    case EntityInfo.CategoryTypes.FacilityInsulation:
                    case EntityInfo.CategoryTypes.AttachedConnectingPort:
                    case EntityInfo.CategoryTypes.AttachedSearchPoint:
                    case EntityInfo.CategoryTypes.RouteBaseOrder:
                    case EntityInfo.CategoryTypes.DiffuserBaseOrder:
                    case EntityInfo.CategoryTypes.DuctCouplingBaseOrder:
                    case EntityInfo.CategoryTypes.DuctJoiningBaseOrder:
                        deleteIDs.Add(entity.ID);
                        break;
                    case EntityInfo.CategoryTypes.FacilityCoveringMember:
                        // Among covering members, only packing, weld and burring types are
                        // dropped.
                        if ((entity.EntityType == "Facility.Packing.Packing") ||
                            (entity.EntityType == "Facility.Packing.Weld") ||
                            (entity.EntityType == "Facility.Burring.Burring"))
                        {
                            deleteIDs.Add(entity.ID);
                        }

                        break;

                    case EntityInfo.CategoryTypes.FacilityBaseOrder:
                        // Among facility base orders, the listed duct joints, dodge beams,
                        // gaskets, flexible duct bends and single ducts are dropped; other types
                        // stay.
                        if ((entity.EntityType == "Facility.DuctJoint.Elbow") ||
                            (entity.EntityType == "Facility.DuctJoint.Branch") ||
                            (entity.EntityType == "Facility.DuctJoint.Branch2") ||
                            (entity.EntityType == "Facility.DuctJoint.Branch3") ||
                            (entity.EntityType == "Facility.DuctJoint.Separater") ||
                            (entity.EntityType == "Facility.DuctJoint.Separater2") ||
                            (entity.EntityType == "Facility.DuctJoint.Separater3") ||
                            (entity.EntityType == "Facility.DuctJoint.Separater4") ||
                            (entity.EntityType == "Facility.DuctJoint.Splitter") ||
                            (entity.EntityType == "Facility.DuctJoint.Splitter2") ||
                            (entity.EntityType == "Facility.DuctJoint.Hopper") ||
                            (entity.EntityType == "Facility.DuctJoint.CubeCylinderHopper") ||
                            (entity.EntityType == "Facility.DodgeBeam.DodgeBeam") ||
                            (entity.EntityType == "Facility.DuctJoint.S-Curve") ||
                            (entity.EntityType == "Facility.DuctJoint.S-Curve2") ||
                            (entity.EntityType == "Facility.DuctJoint.BumpHopper") ||
                            (entity.EntityType == "Facility.DuctJoint.CubeCylinderBumpHopper") ||
                            (entity.EntityType == "Facility.Gasket.Gasket") ||
                            (entity.EntityType == "Facility.PipeBend.FlexibleDuctBend") ||
                            (entity.EntityType == "Facility.SingleLine.SingleDuct"))
                        {
                            deleteIDs.Add(entity.ID);
                        }

                        break;

                    case EntityInfo.CategoryTypes.AttachedParts:
                        // Among attached parts, only the connecting ports and search points of
                        // parts and design symbols are dropped. The remaining parts go on to
                        // PartsData.csv.
                        if ((entity.EntityType == "Facility.PartsConnectingPort.PartsConnectingPort") ||
                            (entity.EntityType == "Facility.PartsSearchPoint.PartsSearchPoint") ||
                            (entity.EntityType == "Facility.DesignSymbolConnectingPort.DesignSymbolConnectingPort") ||
                            (entity.EntityType == "Facility.DesignSymbolSearchPoint.DesignSymbolSearchPoint"))
                        {
                            deleteIDs.Add(entity.ID);
                        }

                        break;
                    default:
                        break;
                }

                // Any Entity flagged NonAggregate is dropped as well. The Contains check keeps an
                // ID from being listed twice.
                var setEntity = entity as Entity;

                if (setEntity != null)
                {
                    if (setEntity.NonAggregate && !(deleteIDs.Contains(entity.ID)))
                    {
                        deleteIDs.Add(entity.ID);
                    }
                }
            }

            // Removal by ID happens after the scan, once per collected ID.
            foreach (uint deleteID in deleteIDs)
            {
                entities.Remove(deleteID);
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// レブロ・みつもりくん連携用プロパティデータファイル作成
        /// </summary>
        /// <param name="folder"></param>
        /// <param name="entities"></param>
        /// <param name="saveNum"></param>
        /// <returns></returns>
        private bool GetPropertyData(String folder, Dictionary<uint, DbEntities> entities, int saveNum)
        {
            #region データ取得

            // The key list includes the hidden view-ID column. That column takes part in grouping
            // rows but is cut off before the rows are written.
            var keyList = this.GetPropertyDataKeyList(true);

            var datas = new List<String>();

            #region プログレスバー開始

            // Progress steps are counted over all entities of all databases, and GetDataList
            // performs one step per entity.
            int elementCount = 0;
            foreach (var value in entities.Values)
            {
                elementCount += value.Count;
            }

            // With saveNum DXF files, this stage spans saveNum*100/(saveNum+2) to
            // (saveNum+1)*100/(saveNum+2). For 3 files that is 60 to 80.
            var needProgressSaveValue = saveNum + 2;
            int startValue = (saveNum * 100) / needProgressSaveValue;
            int endValue = ((saveNum + 1) * 100) / needProgressSaveValue;
            const int sprit = 10;
            Application.ProgressBar.Start(false, "レブロ・みつもりくん連携ファイルの保存", startValue, endValue, 0, elementCount, 1, sprit);

            #endregion
            
            foreach (var value in entities.Values)
            {
                // A null result from GetDataList means an entity defines the same allocation name
                // both as a zone and as a custom property. That aborts the export with an error
                // and ends the progress bar first.
                var targetDatas = this.GetDataList(value, keyList);

                if (targetDatas == null)
                {
                    Application.MessageBox.ShowError("ゾーンとカスタムプロパティの両方で「工事割振１～５」が設定されているため、ファイルの出力ができません。");
                    Application.ProgressBar.End();
                    GC.KeepAlive(this);
                    return false;
                }

                datas.AddRange(targetDatas);
            }

            // Wire and main-line management rows are added only in All mode, and only when at
            // least one DXF was written.
            if (this.panel.SaveOption == RmcExportPanel.SaveOptions.All && this.exportLayoutIDs.Count > 0)
            {
                /// 配線管理の追加
                var electricWireManagementDatas = this.GetAllDataListForElectricWireManagement(keyList);

                // A null list adds nothing, and the export continues.
                if (electricWireManagementDatas != null)
                {
                    datas.AddRange(electricWireManagementDatas);
                }

                /// 幹線管理の追加
                var electricMainLineManagementDatas = this.GetAllDataListForElectricMainLineManagement(keyList);

                if (electricMainLineManagementDatas != null)
                {
                    datas.AddRange(electricMainLineManagementDatas);
                }
            }

            #endregion

            #region 出力
            try
            {
                // PropertyData.csv is UTF-8, with a header of visible column titles followed by
                // the rows, which are already CSV-encoded.
                var outputFile = new StreamWriter(folder + @"\PropertyData.csv", false, Encoding.UTF8);
                var titles = this.GetOutputTitle();
                String csvHeard = StringConvert.GetCsvString(titles);
                outputFile.WriteLine(csvHeard);

                foreach (var data in datas)
                {
                    outputFile.WriteLine(data);
                }

                // In debug mode, the same titles and rows are loaded into the debug dialog created
                // in OnInitialize.
                if (Application.get_Debug("RMCExportDebug"))
                {
                    this.debugDialog.AddColumns(titles);

                    foreach (var data in datas)
                    {
                        this.debugDialog.AddRow(data);
                    }

                    // The dialog is shown modelessly over the main form, so it stays open while
                    // the command continues.
                    this.debugDialog.Show(Application.MainForm);
                }

                outputFile.Close();

            }
            catch (Exception e)
            {
                // A write failure ends the progress bar and returns false, which skips the parts
                // file and compression.
                Application.MessageBox.ShowError("ファイルの保存に失敗しました。" + "\n" + e.Message, "レブロ・みつもりくん連携");
                Application.ProgressBar.End();
                GC.KeepAlive(this);
                return false;
            }

            Application.ProgressBar.End();
            GC.KeepAlive(this);
            return true;

            #endregion
        }

        /// <summary>
        /// 配管等の属性を取得
        /// </summary>
        /// <param name="dbEntities"></param>
        /// <param name="propertyIdList"></param>
        /// <returns></returns>
        private List<String> GetDataList(DbEntities dbEntities, PropertyIdList propertyIdList)
        {
            // Builds the CSV lines for one database's entities. Rows with identical values share
            // one PropertyExportData keyed by their joined values, so duplicates are counted
            // rather than stored again until the final write.
            var outputDatas = new Dictionary<String, PropertyExportData>();

            var zones = new List<String>();
            const String zoneHead = "Zone.ZoneProperty_";

            // Gathers the zone names behind every zone candidate ID in the key list that exist in
            // this drawing or its external references. An ID Zone.ZoneProperty_X gives the zone
            // name X.
            foreach (String key in propertyIdList)
            {
                var keyValue = propertyIdList[key];

                if (keyValue.Count == 0)
                {
                    continue;
                }

                foreach (String keyID in keyValue)
                {
                    if (keyID.StartsWith(zoneHead))
                    {
                        var zone = keyID.Substring(zoneHead.Length);

                        // Each existing zone name is listed only once.
                        if (this.IsExistZoneWithExternal(zone) && !zones.Contains(zone))
                        {
                            zones.Add(zone);
                        }
                    }
                }
            }

            // When no listed zone exists, the name 施工区分 is still used and dummyZone is set, so
            // every entity goes through the same zone-split path.
            bool dummyZone = false;
            if (zones.Count == 0)
            {
                zones.Add("施工区分");
                dummyZone = true;
            }

            #region 図面内要素取得

            // The layout IDs of the written DXF files, in the dictionary's enumeration order, are
            // the candidate layouts for the viewport searches below.
            uint[] layoutIDs = new uint[this.exportLayoutIDs.Keys.Count];
            int exportViewport = 0;
            foreach (uint id in this.exportLayoutIDs.Keys)
            {
                layoutIDs[exportViewport] = id;
                exportViewport++;
            }

            AggregateZones propertyZones = null;

            if (zones != null)
            {
                propertyZones = new AggregateZones();
                var insideZone = new PropertySaveZone();

                // A dummy zone that is not defined in the zone settings becomes a single zone
                // entry with an empty value. Otherwise the zone settings fill propertyZones for
                // all collected zones.
                if (dummyZone && !this.ZoneSettingWithExternal.Contains(zones[0]))
                {
                    insideZone.SetZoneValue(zones[0], "");
                    propertyZones.Add(insideZone);
                }
                else
                {
                    new AggregateOutputArg().GetZoneCategoryData(this.ZoneSettingWithExternal, propertyZones, insideZone, zones, 0, zones.Count);
                }
            }
            #endregion

            #region 全要素取得
            // Each entity is split by zones into one or more value sets. An entity that is not an
            // Entity, or for which no split comes back, is written from its own properties as a
            // single row.
            foreach (DbEntity dbEntity in dbEntities)
            {
                PropertiesOnZones lengthOnZones = null;

                if (zones != null)
                {
                    Entity entity = dbEntity as Entity;

                    if (entity != null)
                    {
                        lengthOnZones = entity.GetBelongZonePropertyData(zones, propertyZones, this.panel.IncludeExtarnal, false);
                    }
                }

                if (lengthOnZones == null)
                {
                    // Here the zone data is null, so GetEntitiyData reads every column directly
                    // from the entity.
                    if (!this.GetEntitiyData(dbEntity, propertyIdList, null, outputDatas))
                    {
                        GC.KeepAlive(this);
                        return null;
                    }

                    // One progress step is taken per entity, whether it produced one row or
                    // several.
                    Application.ProgressBar.PerformStep();
                    continue;
                }

                // Paper geometry is added only for entities recorded in exportViewportInfo, using
                // the best viewport found for them.
                if (this.exportViewportInfo.ContainsKey(dbEntity.ExternalID))
                {
                    var viewportInfo = this.exportViewportInfo[dbEntity.ExternalID];

                    if (viewportInfo != null)
                    {
                        if (viewportInfo.ContainsKey(dbEntity.ID))
                        {
                            // The best-fitting viewport across the exported layouts is tried
                            // first. It returns null for entity kinds it does not handle.
                            var viewport = this.FindDrawRangeIntersectViewport(dbEntity, lengthOnZones, layoutIDs);

                            if (viewport == null)
                            {
                                var facility = dbEntity as FacilityEntity;

                                //配管の場合、他配管の交点でのをビューポートを見る
                                if (facility != null && facility.IsRouteZeroLength() && facility.IsRoute())
                                {
                                    // A zero-length route borrows the recorded viewport of a
                                    // neighbouring route node whose movement vector is parallel to
                                    // its own, searching the parent side first and the branch side
                                    // second. The branch-side search runs even after the parent
                                    // side found a viewport, and can replace it.
                                    var nd = facility.GetContainerNode();

                                    if (nd != null)
                                    {
                                        /// 親節
                                        for (int i = 0; i < nd.GetMainNodeOfParentSide().NodeCount; i++)
                                        {
                                            var rNode = nd.GetMainNodeOfParentSide().GetRouteNode(i);

                                            if (rNode != nd)
                                            {
                                                var startDir = nd.Movement.Vector;
                                                var endDir = rNode.Movement.Vector;

                                                if (endDir.IsParallel(startDir))
                                                {
                                                    if (viewportInfo.ContainsKey(rNode.ID))
                                                    {
                                                        viewport = viewportInfo[rNode.ID];
                                                        break;
                                                    }
                                                }
                                            }
                                        }

                                        /// 子節
                                        for (int i = 0; i < nd.GetMainNodeOfBranchSide().NodeCount; i++)
                                        {
                                            var rNode = nd.GetMainNodeOfBranchSide().GetRouteNode(i);

                                            if (rNode != nd)
                                            {
                                                var startDir = nd.Movement.Vector;
                                                var endDir = rNode.Movement.Vector;

                                                if (endDir.IsParallel(startDir))
                                                {
                                                    if (viewportInfo.ContainsKey(rNode.ID))
                                                    {
                                                        viewport = viewportInfo[rNode.ID];
                                                        break;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    // Other entities fall back to the viewport recorded for them,
                                    // which is null outside Current mode.
                                    viewport = viewportInfo[dbEntity.ID];
                                }

                                if (viewport == null)
                                {
                                    // The last fallback is the entity's own search for a viewport
                                    // that intersects its drawn range in the exported layouts.
                                    viewport = dbEntity.FindDrawRangeIntersectViewport(layoutIDs);
                                }
                            }

                            if (viewport != null)
                            {
                                // Drawing number 0 marks a viewport whose layout was not exported.
                                int layoutNumber = 0;
                                if (this.exportLayoutIDs.ContainsKey(viewport.Layout.ID))
                                {
                                    layoutNumber = this.exportLayoutIDs[viewport.Layout.ID];
                                }

                                var offset = viewport.Offset;
                                var modelMatrix = viewport.ToPaperMatrix;

                                // Passes the drawing number, model-to-paper matrix, scale, offset
                                // and viewport ID to the zone data, for use by the rows produced
                                // below.
                                lengthOnZones.AddGeometryInfoForRMCExport(layoutNumber, modelMatrix, viewport.Scale, offset, viewport.ID);
                            }
                        }
                    }
                }

                // Each value set from the zone split becomes one call to GetEntitiyData, so one
                // entity can add several rows or raise the counts of existing ones.
                var datas = lengthOnZones.GetCSVDataForPropertyExport();

                var dataCount = datas.Count;

                for (int i = 0; i < dataCount; i++)
                {
                    // A duplicate allocation in any value set stops the whole database with null.
                    if (!this.GetEntitiyData(dbEntity, propertyIdList, datas[i], outputDatas))
                    {
                        GC.KeepAlive(this);
                        return null;
                    }
                }

                Application.ProgressBar.PerformStep();
            }
            #endregion

            var datasList = new List<PropertyExportData>();

            foreach (var data in outputDatas.Values)
            {
                datasList.Add(data);
            }

            // Rows are sorted by their column values before joining and writing.
            datasList.Sort();

            // The RMCExportDebug2 flag skips joining connected route segments, leaving one row per
            // segment.
            if (!Application.get_Debug("RMCExportDebug2"))
            {
                datasList = this.ConcentratePropertyExportData(datasList);
            }

            // The key list without the hidden column is shorter by one, so copying only its Count
            // values drops the hidden column from the written line.
            var keyList = this.GetPropertyDataKeyList(false);
            var outputTexts = new List<String>();

            for (int i = 0; i < datasList.Count; i++)
            {
                var value = new List<String>();
                for (int j = 0; j < keyList.Count; j++)
                {
                    value.Add(datasList[i].OutData[j]);
                }
                String outText = StringConvert.GetCsvString(value.ToArray());

                // Each distinct row is written Count times. Newlines inside values become spaces,
                // so every row stays on one line.
                int count = datasList[i].Count;
                if (count > 0)
                {
                    for (int j = count; j > 0; j--)
                    {
                        outText = outText.Replace("\n", " ");
                        outputTexts.Add(outText);
                    }
                }
            }

            GC.KeepAlive(this);
            return outputTexts;
        }

        /// <summary>
        /// 配管等の属性を取得
        /// </summary>
        /// <param name="dbEntity"></param>
        /// <param name="propertyIdList"></param>
        /// <param name="propetyOnZone"></param>
        /// <param name="outputDatas"></param>
        /// <returns></returns>
        private bool GetEntitiyData(DbEntity dbEntity, PropertyIdList propertyIdList, Dictionary<String, String> propetyOnZone, Dictionary<String, PropertyExportData> outputDatas)
        {
            // Fills one row for dbEntity and merges it into outputDatas. propetyOnZone is null
            // when values come directly from the entity; otherwise it is one value set from the
            // zone split. Returns false only when the entity carries one of the allocation names
            // 工事割振１ to ５ twice.
            String result = "";
            var textList = new List<String>();
            var sortKeyList = new List<String>();
            var exportDataKey = "";

            // The entity's own property IDs, plus columns that every row must resolve: the signed
            // section distances, the geometry range from BasePointInModel to
            // PassPointRadiusInPaper, and the hidden view-ID column.
            var outputPropertyIDList = dbEntity.GetPropertyIDs();
            outputPropertyIDList.Add(propertyIdList["Aggregate.StartSectionDistanceSigned"][0]);
            outputPropertyIDList.Add(propertyIdList["Aggregate.EndSectionDistanceSigned"][0]);
            outputPropertyIDList.AddRange(propertyIdList.GetPropertyIds("Geometry.BasePointInModel", "Geometry.PassPointRadiusInPaper"));
            outputPropertyIDList.Add("表示ビューID");

            var facilityEntity = dbEntity as FacilityEntity;
            if (facilityEntity != null && (facilityEntity.IsSilentElbow() || facilityEntity.IsSilencer()))
            {
                // Silent elbows and silencers are given the insulation type ID, and refrigerant
                // pipes the refrigerant size name ID, so the zone path below can resolve those
                // columns even when the entity does not list them.
                if (!outputPropertyIDList.Contains("Insulation.InsulationType"))
                {
                    outputPropertyIDList.Add("Insulation.InsulationType");
                }
            }

            var pipe = dbEntity as Pipe;
            if (pipe != null && pipe.IsRefrigerantPipe() && !outputPropertyIDList.Contains("Route.RefrigerantSizeName"))
            {
                outputPropertyIDList.Add("Route.RefrigerantSizeName");
            }

            /// 工事割振１～５の重複チェック
            String zoneHead = "Zone.ZoneProperty_";
            // Each allocation name may come from a zone ID or from an uncategorized custom
            // property ID, but not both. If 工事割振１ appears as Zone.ZoneProperty_工事割振１ and also as
            // an uncategorized custom property, the second occurrence returns false.
            String checkSet;
            var stringColec = new ValleLia.Tools.StringCollection();
            foreach (String key in outputPropertyIDList)
            {
                checkSet = null;
                if (key.StartsWith(zoneHead))
                {
                    checkSet = key.Substring(zoneHead.Length);
                }
                else if (key.StartsWith("Custom.CustomProperty_"))
                {
                    // Only custom properties in the uncategorized category count toward the
                    // duplicate check.
                    if( "UnCategorizedKey" == CustomPropertySetting.ToCategoryKey( key))
                    {
                        checkSet = CustomPropertySetting.ToPropertyName(key);
                    }
                }
                if (!String.IsNullOrEmpty(checkSet))
                {
                    if (checkSet == "工事割振１" || checkSet == "工事割振２" || checkSet == "工事割振３" || checkSet == "工事割振４" || checkSet == "工事割振５")
                    {
                        if (!(stringColec.Contains(checkSet)))
                        {
                            stringColec.Add(checkSet);
                        }
                        else
                        {
                            GC.KeepAlive(this);
                            return false;
                        }
                    }
                }
            }

            // PlanMode is switched off while values are read, and restored after the column loop.
            var saveMode = Application.PlanMode;
            Application.PlanMode = false;
            /// 出力要素順にプロパティIDを取得していく
            foreach (String key in propertyIdList)
            {
                var keyValue = propertyIdList[key];

                result = "";

                bool search = true;

                // Insulation columns are filled directly for duct boxes, chambers, connecting
                // ducts, silent elbows and silencers. Without insulation, the type is なし and the
                // thickness is empty. With insulation, a silent elbow or silencer gets 内貼り as its
                // type, and every other case falls through to the normal lookup. Other entities
                // leave both columns empty.
                if (keyValue.Contains("Insulation.InsulationType") || keyValue.Contains("Insulation.InsulationThickness"))
                {
                    search = false;
                    var entity = dbEntity as FacilityEntity;
                    if (entity != null)
                    {
                        if (entity.IsDuctBox() || entity.IsChamber() || entity.IsConnectingDuct() || entity.IsSilentElbow() || entity.IsSilencer())
                        {
                            // The Insulation parameter must parse as the Boolean true; any other
                            // text counts as no insulation.
                            String insulationString = entity.GetParameter("Insulation");
                            bool insulationBool;

                            if (Boolean.TryParse(insulationString, out insulationBool) && insulationBool)
                            {
                                if ((entity.IsSilentElbow() || entity.IsSilencer()) && keyValue.Contains("Insulation.InsulationType"))
                                {
                                    result = "内貼り";
                                }
                                else
                                {
                                    search = true;
                                }
                            }
                            else if (keyValue.Contains("Insulation.InsulationType"))
                            {
                                result = "なし";
                            }
                        }
                    }
                }
                else if (key == "表示ビューID")
                {
                    // The hidden view-ID column is read from the zone value set, and stays empty
                    // when there is none.
                    search = false;

                    if (propetyOnZone != null)
                    {
                        result = propetyOnZone[key];
                    }
                }

                if (search)
                {
                    // Without zone data, a zone candidate with a non-empty zone value ends the
                    // search; outside zones are included when externals are exported. Any other
                    // candidate sets the value from the whole candidate list, and the last such
                    // assignment stands.
                    if (propetyOnZone == null)
                    {
                        foreach (var set in keyValue)
                        {
                            if (set.StartsWith(zoneHead))
                            {
                                var targetInfo = dbEntity as Entity;
                                if (targetInfo == null)
                                {
                                    continue;
                                }

                                var zoneKeySet = set.Substring(zoneHead.Length);
                                string zoneTenp = targetInfo.GetDependOnZoneWithOutsideZone(zoneKeySet, this.panel.IncludeExtarnal);
                                if (String.IsNullOrEmpty(zoneTenp))
                                {
                                    continue;
                                }

                                result = zoneTenp;
                                break;
                            }

                            result = dbEntity.GetPropertyTextForCSVExport(keyValue, true);
                        }
                    }
                    else
                    {
                        // With zone data, the first candidate that the entity carries decides. A
                        // zone candidate takes the value for its zone name from the set, or the
                        // outside-zone name when that value is empty. Any other candidate takes
                        // the set's value formatted for its ID, or the entity's own text when the
                        // set lacks it. If no candidate matches, the value stays empty.
                        foreach (var set in keyValue)
                        {
                            String propertyKey = null;

                            foreach (var checkKey in outputPropertyIDList)
                            {
                                if (set == checkKey)
                                {
                                    propertyKey = checkKey;
                                    break;
                                }
                            }

                            if (propertyKey != null)
                            {
                                result = String.Empty;

                                if (set.StartsWith(zoneHead))
                                {
                                    var zoneKeySet = set.Substring(zoneHead.Length);

                                    if (propetyOnZone.ContainsKey(zoneKeySet))
                                    {
                                        result = propetyOnZone[zoneKeySet];
                                    }

                                    if (!String.IsNullOrEmpty(result))
                                    {
                                        break;
                                    }

                                    result = StringConvert.AddOutsideZoneName(zoneKeySet, null);
                                    break;
                                }

                                if (propetyOnZone.ContainsKey(propertyKey))
                                {
                                    result = dbEntity.GetPropertyTextForCSVExportFormat(propertyKey, propetyOnZone[propertyKey]);
                                    break;
                                }


                                result = dbEntity.GetPropertyTextForCSVExport(propertyKey);
                                break;
                            }
                        }
                    }
                }

                // For certain diffusers and ducts, the aggregate size text is reordered by
                // SortAggregateSize.
                if (keyValue.Contains("Aggregate.AggregateSize"))
                {
                    result = this.SortAggregateSize(dbEntity, result);
                }

                // A sub code is appended to the parts code with a hyphen, so code A100 with sub
                // code 2 gives A100-2.
                if (keyValue.Contains("Parts.PartsCode"))
                {
                    var subCode = dbEntity.GetPropertyTextForCSVExport("Parts.PartsSubCode");
                    if (!String.IsNullOrEmpty(subCode))
                    {
                        result += "-" + subCode;
                    }
                }

                // The values joined with _ form the merge key, so values a and b give a_b_. A
                // later row with the same values only raises Count.
                textList.Add(result);
                exportDataKey += result + "_";
                sortKeyList.Add(result);
            }

            // Restores the plan mode that was active before the column loop.
            Application.PlanMode = saveMode;

            if (outputDatas.ContainsKey(exportDataKey))
            {
                PropertyExportData data = null;

                outputDatas.TryGetValue(exportDataKey, out data);

                data.Count += 1;
            }
            else
            {
                var data = new PropertyExportData();

                data.OutData = textList;
                data.SortKey = sortKeyList;
                data.Count = 1;

                outputDatas.Add(exportDataKey, data);
            }

            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// 出力タイトルの取得
        /// </summary>
        /// <returns>出力タイトルの配列</returns>
        private String[] GetOutputTitle()
        {
            // Titles are the display names of each visible column's first candidate ID, in column
            // order. The hidden view-ID column is excluded, so the header matches the written
            // values.
            String[] titles = new String[this.GetPropertyDataKeyList(false).Count];

            PropertyIdList propertyIdList = this.GetPropertyDataKeyList(false);

            int counter = 0;

            foreach (String key in propertyIdList)
            {
                ValleLia.Tools.PropertyInfo info;
                System.Collections.Specialized.StringCollection ids;

                ids = propertyIdList[key];
                info = Application.PropertyInfos.GetInfo(ids[0]);

                titles[counter] = info.Name;
                counter++;
            }

            GC.KeepAlive(this);
            return titles;
        }

        /// <summary>
        /// ダブルトラック配管の削除
        /// </summary>
        /// <param name="extarnalbase"></param>
        /// <param name="dbEntities"></param>
        private void RemoveSameBendRouteEntities(Database extarnalbase, DbEntities dbEntities)
        {
            // Reduces each group of bend-route entities with three or more members to the entities
            // that represent it. Every member is marked in noBendSingleLines, so later members of
            // an already handled group are skipped.
            var deleteList = new UInt32Collection();
            var noBendSingleLines = new UInt32Collection();
            var outputMainLines = new UInt32Collection();

            foreach (DbEntity dbEntity in dbEntities)
            {
                if (noBendSingleLines.Contains(dbEntity.ID))
                {
                    continue;
                }

                var entity = dbEntity as FacilityEntity;

                if (entity != null)
                {
                    // Groups that come back null, or with fewer than three members, are left
                    // alone.
                    var entities = entity.GetBendRouteEntities();

                    if (entities != null && entities.Count >= 3)
                    {
                        /// 処理上反転しているので、処理が簡単な順序に変更します
                        var entityList = new DbEntityList();
                        foreach (DbEntity data in entities)
                        {
                            entityList.Add(data);
                        }

                        // The list is reversed unless the entity reports reverse flow. This
                        // decides which route member the loop below meets first and keeps.
                        if (!entity.IsReverseFlowDirection())
                        {
                            entityList.Reverse();
                        }

                        // Only the first route member met is kept, as the group's main line.
                        var outputJusan = false;

                        /// ダブルトラック配管
                        foreach (var item in entityList)
                        {
                            noBendSingleLines.Add(item.ID);

                            var facility = item as FacilityEntity;

                            if (facility != null && facility.IsRoute() && !outputJusan)
                            {
                                outputMainLines.Add(item.ID);
                                outputJusan = true;
                                continue;
                            }


                            var bend = false;

                            // A flexible pipe bend is also kept when its route entity is a Pipe
                            // whose aggregate group key is Pipe; every other member is deleted.
                            // For members [route A, bend B, route C], A is kept, C is deleted, and
                            // B is kept only under that rule.
                            if (item.EntityType == "Facility.PipeBend.FlexiblePipeBend")
                            {
                                var pipe = item as PipeBend;

                                if (pipe != null)
                                {
                                    var single = ((FacilityEntity)pipe).GetRouteEntity();

                                    if (single != null)
                                    {
                                        var piping = single as Pipe;

                                        {
                                            const String pipeName = "Pipe";

                                            if (piping != null && piping.AggregateGroupKey == pipeName)
                                            {
                                                outputMainLines.Add(item.ID);
                                                bend = true;
                                                continue;
                                            }
                                        }
                                    }
                                }
                            }

                            deleteList.Add(item.ID);
                        }
                    }
                }
            }

            /// ダブルトラック配管
            foreach (var deleteID in deleteList)
            {
                dbEntities.Remove(deleteID);
            }

            // Kept members that were not in the collection are added from the external database,
            // or from this drawing; this happens, for example, when only one member was picked.
            foreach (var outputID in outputMainLines)
            {
                if (!dbEntities.Contains(outputID))
                {
                    if (extarnalbase != null)
                    {
                        dbEntities.Add(extarnalbase.FindEntity(outputID));
                    }
                    else
                    {
                        dbEntities.Add(this.FindEntity(outputID));
                    }
                }
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// ループトラック配管の同一化
        /// </summary>
        /// <param name="extarnalbase"></param>
        /// <param name="ents"></param>
        /// <returns></returns>
        private DbEntities GetDoubletrackEntities(Database extarnalbase, DbEntities ents)
        {
            // Returns a new collection in which each SingleLine is replaced by the Entity objects
            // its OnLineIDs resolve to. They are resolved in the given external database, or in
            // this drawing when extarnalbase is null. Other entities are kept when they are not a
            // CommonEntity or have IsModel set. IDs are added at most once, and the input is not
            // changed.
            var entities = new DbEntities();

            foreach (DbEntity ent in ents)
            {
                if (ent is ValleLia.Entities.Facility.SingleLine)
                {
                    var single = ent as ValleLia.Entities.Facility.SingleLine;
                    foreach (var id in single.OnLineIDs)
                    {
                        ValleLia.Entities.Entity entity;

                        if (extarnalbase != null)
                        {
                            entity = extarnalbase.FindEntity(id) as ValleLia.Entities.Entity;
                        }
                        else
                        {
                            entity = this.FindEntity(id) as ValleLia.Entities.Entity;
                        }

                        if (entity != null && !entities.Contains(entity.ID))
                        {
                            entities.Add(entity);
                        }
                    }
                }
                else if (ent != null && !entities.Contains(ent.ID))
                {
                    var entity = ent as ValleLia.Entities.CommonEntity;
                    if (entity == null || entity.IsModel)
                    {
                        entities.Add(ent);
                    }
                }
            }

            GC.KeepAlive(this);
            return entities;
        }

        /// <summary>
        /// ループトラック配管の同一化
        /// </summary>
        /// <param name="ents"></param>
        /// <returns></returns>
        private DbEntities GetDoubletrackEntities(DbEntities ents )
        {
            // Shorthand that resolves single lines in this drawing's database.
            return this.GetDoubletrackEntities(null, ents);
        }

        /// <summary>
        /// エンティティのチェック
        /// </summary>
        /// <param name="dbEntities"></param>
        private void CheckEntities(DbEntities dbEntities)
        {
            // Runs the base check with no external database, for this drawing's entities.
            base.CheckEntities(dbEntities, null);
        }

        /// <summary>
        /// レブロ・みつもりくん連携ファイルにある属性キー・タイトル取得
        /// </summary>
        /// <param name="invisibleWord"></param>
        /// <returns></returns>
        private PropertyIdList GetPropertyDataKeyList(bool invisibleWord)
        {
            // Defines the property CSV columns in output order. Most columns take the ID
            // collection that GetSameIDs returns for the key. The order is relied on elsewhere:
            // GetEntitiyData reads the range BasePointInModel through PassPointRadiusInPaper, and
            // joining rows locates columns by position.
            var propertyIdList = new PropertyIdList();

            /// 付加情報
            var keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.AggregateGroupKeyName");
            propertyIdList.Add("Aggregate.AggregateGroupKeyName", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.AggregateGroup1");
            propertyIdList.Add("Aggregate.AggregateGroup1", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.AggregateGroup2");
            propertyIdList.Add("Aggregate.AggregateGroup2", keyCollectionPropertyIdList);
            
            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Parts.PartsCode");
            propertyIdList.Add("Parts.PartsCode", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.AggregateMachineName");
            propertyIdList.Add("Aggregate.AggregateMachineName", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Common.LayerID");
            propertyIdList.Add("Common.LayerID", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Purpose.Purpose");
            propertyIdList.Add("Purpose.Purpose", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Route.BaseFloorName");
            propertyIdList.Add("Route.BaseFloorName", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("FloorAndHeight.BaseFloorName");
            propertyIdList.Add("FloorAndHeight.BaseFloorName", keyCollectionPropertyIdList);

            // The construction division column reads the IDs for the 施工区分 zone property.
            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Zone.ZoneProperty_" + "施工区分");
            propertyIdList.Add("Zone.ZoneProperty.ConstructionDivision", keyCollectionPropertyIdList);

            // Allocation columns 1 to 5 each list the zone property first and the uncategorized
            // custom property second; the candidate search in GetEntitiyData depends on this
            // order.
            var stringList = new System.Collections.Specialized.StringCollection();
            stringList.Add("Zone.ZoneProperty_" + "工事割振１");
            stringList.Add("Custom.CustomProperty_" + "UnCategorizedKey" + "__" + "工事割振１");
            propertyIdList.Add("Zone.ZoneProperty.ConstructionAllocation1", stringList);

            stringList = new System.Collections.Specialized.StringCollection();
            stringList.Add("Zone.ZoneProperty_" + "工事割振２");
            stringList.Add("Custom.CustomProperty_" + "UnCategorizedKey" + "__" + "工事割振２");
            propertyIdList.Add("Zone.ZoneProperty.ConstructionAllocation2", stringList);

            stringList = new System.Collections.Specialized.StringCollection();
            stringList.Add("Zone.ZoneProperty_" + "工事割振３");
            stringList.Add("Custom.CustomProperty_" + "UnCategorizedKey" + "__" + "工事割振３");
            propertyIdList.Add("Zone.ZoneProperty.ConstructionAllocation3", stringList);

            stringList = new System.Collections.Specialized.StringCollection();
            stringList.Add("Zone.ZoneProperty_" + "工事割振４");
            stringList.Add("Custom.CustomProperty_" + "UnCategorizedKey" + "__" + "工事割振４");
            propertyIdList.Add("Zone.ZoneProperty.ConstructionAllocation4", stringList);

            stringList = new System.Collections.Specialized.StringCollection();
            stringList.Add("Zone.ZoneProperty_" + "工事割振５");
            stringList.Add("Custom.CustomProperty_" + "UnCategorizedKey" + "__" + "工事割振５");
            propertyIdList.Add("Zone.ZoneProperty.ConstructionAllocation5", stringList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.AggregateItem");
            propertyIdList.Add("Aggregate.AggregateItem", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.AggregateItemCategory");
            propertyIdList.Add("Aggregate.AggregateItemCategory", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.AggregateConstruction");
            propertyIdList.Add("Aggregate.AggregateConstruction", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.AggregateModelNumber");
            propertyIdList.Add("Aggregate.AggregateModelNumber", keyCollectionPropertyIdList);

            /// 部材属性
            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Parts.板厚[mm]");
            // The plate-thickness column uses the key Parts.PlateThickness.mm but reads the IDs
            // returned for Parts.板厚[mm].
            propertyIdList.Add("Parts.PlateThickness.mm", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Parts.CellManholeName");
            propertyIdList.Add("Parts.CellManholeName", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Parts.CellManholeSize");
            propertyIdList.Add("Parts.CellManholeSize", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.AggregateLength");
            propertyIdList.Add("Aggregate.AggregateLength", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.AggregateSize");
            propertyIdList.Add("Aggregate.AggregateSize", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.AggregateSizeElectric");
            propertyIdList.Add("Aggregate.AggregateSizeElectric", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Route.Duct_W");
            propertyIdList.Add("Route.Duct_W", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Route.Duct_H");
            propertyIdList.Add("Route.Duct_H", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Route.RefrigerantSizeName");
            propertyIdList.Add("Route.RefrigerantSizeName", keyCollectionPropertyIdList);


            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Duct.HeightSize_H");
            propertyIdList.Add("Duct.HeightSize_H", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Duct.Length_L");
            propertyIdList.Add("Duct.Length_L", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Duct.DepthSize_D");
            propertyIdList.Add("Duct.DepthSize_D", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Route.SurfaceAreaCenter");
            propertyIdList.Add("Route.SurfaceAreaCenter", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Route.LengthCenterLines");
            propertyIdList.Add("Route.LengthCenterLines", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Route.Length");
            propertyIdList.Add("Route.Length", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Insulation.InsulationType");
            propertyIdList.Add("Insulation.InsulationType", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Insulation.InsulationThickness");
            propertyIdList.Add("Insulation.InsulationThickness", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("ElWire.ConstructDivisionID");
            propertyIdList.Add("ElWire.ConstructDivisionID", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("ElWire.ArticleMarkInfoID");
            propertyIdList.Add("ElWire.ArticleMarkInfoID", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.AggregateWiringMaterial");
            propertyIdList.Add("Aggregate.AggregateWiringMaterial", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("ElParentBoard.BoardName");
            propertyIdList.Add("ElParentBoard.BoardName", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("ElParentBoard.CircuitNumberName");
            propertyIdList.Add("ElParentBoard.CircuitNumberName", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("ElParentBoard.CircuitNumberSubScript");
            propertyIdList.Add("ElParentBoard.CircuitNumberSubScript", keyCollectionPropertyIdList);

            /// 管長・管理外情報
            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.StraightLineLength");
            // Length columns. GetEntitiyData also adds the signed section distances to every
            // entity's ID list.
            propertyIdList.Add("Aggregate.StraightLineLength", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.RightAngleLength");
            propertyIdList.Add("Aggregate.RightAngleLength", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.ShortestLength");
            propertyIdList.Add("Aggregate.ShortestLength", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.StartSectionDistanceSigned");
            propertyIdList.Add("Aggregate.StartSectionDistanceSigned", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.EndSectionDistanceSigned");
            propertyIdList.Add("Aggregate.EndSectionDistanceSigned", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.StartExtraLength");
            propertyIdList.Add("Aggregate.StartExtraLength", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Aggregate.EndExtraLength");
            propertyIdList.Add("Aggregate.EndExtraLength", keyCollectionPropertyIdList);

            /// 要素情報
            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Identification.GUID");
            // Identification columns. ConcentratePropertyExportData parses ExternalID and ID back
            // into numbers to find each row's entity.
            propertyIdList.Add("Identification.GUID", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Identification.ExternalID");
            propertyIdList.Add("Identification.ExternalID", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Identification.ID");
            propertyIdList.Add("Identification.ID", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Identification.PartsID");
            propertyIdList.Add("Identification.PartsID", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Identification.DesignSymbolID");
            propertyIdList.Add("Identification.DesignSymbolID", keyCollectionPropertyIdList);

            // Geometry columns from here through PassPointRadiusInPaper form the contiguous range
            // that GetEntitiyData adds to every entity. Model columns come first and paper columns
            // second.
            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Geometry.BasePointInModel");
            propertyIdList.Add("Geometry.BasePointInModel", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Geometry.StartPointInModel");
            propertyIdList.Add("Geometry.StartPointInModel", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Geometry.EndPointInModel");
            propertyIdList.Add("Geometry.EndPointInModel", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Geometry.CountInModel");
            propertyIdList.Add("Geometry.CountInModel", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Geometry.PassPointInModel");
            propertyIdList.Add("Geometry.PassPointInModel", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Geometry.PassPointRadiusInModel");
            propertyIdList.Add("Geometry.PassPointRadiusInModel", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Geometry.DrawingNumber");
            propertyIdList.Add("Geometry.DrawingNumber", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Geometry.Scale");
            propertyIdList.Add("Geometry.Scale", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Geometry.BasePointInPaper");
            propertyIdList.Add("Geometry.BasePointInPaper", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Geometry.StartPointInPaper");
            propertyIdList.Add("Geometry.StartPointInPaper", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Geometry.EndPointInPaper");
            propertyIdList.Add("Geometry.EndPointInPaper", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Geometry.CountInPaper");
            propertyIdList.Add("Geometry.CountInPaper", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Geometry.PassPointInPaper");
            propertyIdList.Add("Geometry.PassPointInPaper", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = ValleLia.Application.PropertyInfos.GetSameIDs("Geometry.PassPointRadiusInPaper");
            propertyIdList.Add("Geometry.PassPointRadiusInPaper", keyCollectionPropertyIdList);

            // The hidden view-ID column is appended last, so dropping the final column at write
            // time removes exactly this column.
            if (invisibleWord)
            {
                /// ゴミ
                keyCollectionPropertyIdList = new System.Collections.Specialized.StringCollection();
                keyCollectionPropertyIdList.Add("表示ビューID");
                propertyIdList.Add("表示ビューID", keyCollectionPropertyIdList);
            }

            GC.KeepAlive(this);
            return propertyIdList;
        }

        /// <summary>
        /// 対象配線管が入る一番小さいビューポートを返す
        /// </summary>
        /// <param name="dbEntity"></param>
        /// <param name="propertyZones"></param>
        /// <param name="layoutIDs"></param>
        /// <returns></returns>
        private Viewport FindDrawRangeIntersectViewport(DbEntity dbEntity, PropertiesOnZones propertyZones, uint[] layoutIDs)
        {
            // Picks the viewport in the exported layouts that shows the most of the entity's zone
            // geometry. Facility entities whose bend-route list has at most one member return
            // null, unless they are flexible ducts or pipes, refrigerant pipes, or entities for
            // which IsElCablePipe or IsElPipe holds. Non-facility entities return null unless they
            // are electric wires.
            Viewport bestViewport = null;
            var targetEntities = new DbEntities();

            var facilityEntity = dbEntity as FacilityEntity;

            if (facilityEntity != null)
            {
                // A null bend-route list is treated as empty.
                targetEntities = facilityEntity.GetBendRouteEntities() ?? new DbEntities();
                
                if (targetEntities.Count <= 1 && !facilityEntity.IsFlexibleDuct() && !facilityEntity.IsFlexiblePipe() && !facilityEntity.IsRefrigerantPipe() && !facilityEntity.IsElCablePipe() && !facilityEntity.IsElPipe())
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }
            else
            {
                targetEntities.Add(dbEntity);

                if (!(dbEntity is ValleLia.Entities.Facility.ElectricWire))
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }

            // fastCheck stays true until the first range for the current viewport is taken, and is
            // reset for each viewport.
            bool fastCheck = true;
            double saveLengthInRange = 0d;           

            foreach (uint layoutID in layoutIDs)
            {
                /// 選択レイアウトを取得する
                var layout = this.Layouts[layoutID];

                /// 選択されていない場合は、次のレイアウトへ
                if (layout == null || layout.TabHide)
                {
                    // Layouts that are missing, or whose tab is hidden, are skipped.
                    continue;
                }

                foreach (var viewport in layout.ViewportList.List)
                {
                    fastCheck = true;
                    var maxRangePerViewport = new RectangleF();
                    foreach (DbEntity entity in targetEntities)
                    {
                        RectangleF setRange;
                        // Each member that intersects the viewport contributes the viewport's
                        // margin range when the member is margin-clipped, and the full range
                        // otherwise.
                        if (entity.DrawRangeIntersectViewport(viewport))
                        {
                            if (entity.IsMarginClip(viewport))
                            {
                                setRange = viewport.MarginRange;
                            }
                            else
                            {
                                setRange = viewport.Range;
                            }

                            if (fastCheck)
                            {
                                maxRangePerViewport = setRange;
                                fastCheck = false;
                            }
                            else
                            {
                                maxRangePerViewport = RectangleF.Union(maxRangePerViewport, setRange);
                            }
                        }
                        else
                        {
                            var facility = entity as FacilityEntity;

                            if (facility != null && facility.IsRoute())
                            {
                                // A route member outside the viewport is represented by the
                                // single-line entities on its container node, looked up in the
                                // member's own database.
                                var nd = facility.ContainerNode;

                                if (nd != null)
                                {
                                    for (int i = 0; i < nd.SingleIDCount; i++)
                                    {
                                        var id = nd.get_SingleID(i);

                                        var ent = this.FindEntity(entity.ExternalID, id);

                                        if (ent == null)
                                        {
                                            continue;
                                        }

                                        if (ent.DrawRangeIntersectViewport(viewport))
                                        {
                                            RectangleF range;

                                            if (ent.IsMarginClip(viewport))
                                            {
                                                range = viewport.MarginRange;
                                            }
                                            else
                                            {
                                                range = viewport.Range;
                                            }

                                            if (fastCheck)
                                            {
                                                maxRangePerViewport = range;
                                                fastCheck = false;
                                            }
                                            else
                                            {
                                                maxRangePerViewport = RectangleF.Union(maxRangePerViewport, range);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }

                    // The union range is brought into model XY: moved by minus the offset, scaled
                    // by 1/Scale, rotated by the viewport's model matrix, and then measured
                    // against the zone geometry. A Scale of 0 skips the scaling step.
                    if (!fastCheck)
                    {
                        var maxRect = new ValleLia.Math.Rectangle(maxRangePerViewport);

                        //配管の表示位
                        var modelOffset = viewport.Offset;
                        maxRect.Move(-modelOffset);

                        //ビューポートの縮尺
                        var modelScale = viewport.Scale;
                        if (modelScale != 0f)
                        {
                            maxRect.Scale(1d / modelScale);
                        }

                        //ビューポートの角度
                        var modelMatrix = viewport.ToModelMatrix;
                        maxRect.Rotate(modelMatrix);

                        var rangeOnXY = maxRect.GetRangeOnXY();

                        // Length of the zone geometry in XY that falls inside this viewport's
                        // model range.
                        var lengthInRange = propertyZones.GetLengthXYInRectangle(rangeOnXY);

                        // Selection rules: a viewport with CommonTopPlane beats one without. Among
                        // viewports that are equal on that, the longer length inside the range
                        // wins. On a near tie in length, the larger Scale wins, and a near tie in
                        // Scale keeps the earlier viewport. For example, a best length of 500 is
                        // replaced by 800, and at equal lengths Scale 0.02 replaces 0.01.
                        if (bestViewport != null)
                        {
                            if (bestViewport.CommonTopPlane || !viewport.CommonTopPlane)
                            {
                                if (bestViewport.CommonTopPlane != viewport.CommonTopPlane)
                                {
                                    continue;
                                }

                                if (!ValleLia.Math.Calc.IsNearValue(saveLengthInRange, lengthInRange))
                                {
                                    if (!(saveLengthInRange < lengthInRange))
                                    {
                                        continue;
                                    }
                                }
                                else
                                {
                                    if (ValleLia.Math.Calc.IsNearValue(bestViewport.Scale, viewport.Scale))
                                    {
                                        continue;
                                    }
                                    else
                                    {
                                        if (!(bestViewport.Scale < viewport.Scale))
                                        {
                                            continue;
                                        }
                                    }
                                }
                            }
                        }

                        bestViewport = viewport;
                        saveLengthInRange = lengthInRange;
                    }
                }
            }

            GC.KeepAlive(this);
            return bestViewport;
        }

        //同じ項目の物は空白にして前から若い番号を同じ物同士にして区別がつくようにする
        private List<RmcExport.PropertyExportData> ConcentratePropertyExportData(List<RmcExport.PropertyExportData> exportDatas)
        {
            // Joins the rows of connected route segments into one row, in two passes over a copy
            // of the list. A row that is joined into another has its slot set to null, and only
            // the remaining rows are returned. Electric wiring rows, and rows whose entity is not
            // a route with a purpose, never join.
            var datas = new List<RmcExport.PropertyExportData>();
            datas.AddRange(exportDatas);

            Dictionary<int, Potision> searchPotisionData = new Dictionary<int, Potision>();

            PropertyIdList nameList = this.GetPropertyDataKeyList(true);

            Dictionary<int, FacilityEntity> entityData = new Dictionary<int, FacilityEntity>();

            var deleteList = new Int32Collection();

            bool finshed = false;
            long concentrateNumber = 0;
            // checkList holds the columns that must be equal for two rows to join.
            List<int> checkList = CreateConcentrateCheckList(nameList, false);
            List<int> zeroCheckList = CreateConcentrateCheckList(nameList, true);
            while (!finshed)
            {
                int datasCount = datas.Count;
                // Pass 0 visits every row. Pass 1 visits only rows in deleteList, which touched a
                // neighbour without being joined to it.
                for (int i = 0; i < datasCount; i++)
                {
                    if (concentrateNumber > 0)
                    {
                        if (!deleteList.Contains(i))
                        {
                            continue;
                        }
                    }

                    if (datas[i] == null)
                    {
                        continue;
                    }

                    if (datas[i] != null && datas[i].OutData[nameList.GetIndexOfPropertyIDKey("Aggregate.AggregateGroupKeyName")] == "電気 / 電気配線")
                    {
                        continue;
                    }

                    // The row's entity is found from its ExternalID and ID columns and cached by
                    // row index.
                    if (!entityData.ContainsKey(i))
                    {
                        uint externalID = StringConvert.ToUInt32(datas[i].OutData[nameList.GetIndexOfPropertyIDKey("Identification.ExternalID")]);
                        uint ID = StringConvert.ToUInt32(datas[i].OutData[nameList.GetIndexOfPropertyIDKey("Identification.ID")]);
                        entityData[i] = this.FindEntity(externalID, ID) as FacilityEntity;
                    }

                    FacilityEntity startEntity = entityData[i];

                    // Only routes take part, since joining relies on their endpoints and flow
                    // direction.
                    if (startEntity == null || !startEntity.IsRoute())
                    {
                        continue;
                    }

                    var purpose = startEntity.GetPurpose();

                    if (purpose == null)
                    {
                        continue;
                    }

                    int mode = -1;
                    int playNumber = -1;
                    int concentrateMode = -1;
                    int concentrateIndex = -1;
                    Point searchPotisionStart = Point.Empty;
                    Point searchPotisionEnd = Point.Empty;

                    // Start and end model points are parsed once per row and cached. The cache
                    // entry is dropped when the row absorbs another row.
                    if (!searchPotisionData.ContainsKey(i))
                    {
                        var potisionData = new Potision();
                        var potisionStart = Point.Parse(datas[i].OutData[nameList.GetIndexOfPropertyIDKey("Geometry.StartPointInModel")]);
                        potisionData.StartPoint = potisionStart;
                        var potisionEnd = Point.Parse(datas[i].OutData[nameList.GetIndexOfPropertyIDKey("Geometry.EndPointInModel")]);
                        potisionData.EndPoint = potisionEnd;

                        searchPotisionData[i] = potisionData;
                    }

                    searchPotisionStart = searchPotisionData[i].StartPoint;
                    searchPotisionEnd = searchPotisionData[i].EndPoint;

                    for (int j = 0; j < datasCount; j++)
                    {
                        if (j == i)
                        {
                            continue;
                        }

                        if (datas[j] == null)
                        {
                            continue;
                        }

                        if (datas[j] != null && datas[j].OutData[nameList.GetIndexOfPropertyIDKey("Aggregate.AggregateGroupKeyName")] == "電気 / 電気配線")
                        {
                            continue;
                        }

                        uint externalID1 = StringConvert.ToUInt32(datas[j].OutData[nameList.GetIndexOfPropertyIDKey("Identification.ExternalID")]);
                        uint ID2 = StringConvert.ToUInt32(datas[j].OutData[nameList.GetIndexOfPropertyIDKey("Identification.ID")]);
                        FacilityEntity targetEntity = this.FindEntity(externalID1, ID2) as FacilityEntity;

                        if (targetEntity == null || !targetEntity.IsRoute())
                        {
                            continue;
                        }

                        if (!entityData.ContainsKey(j))
                        {
                            uint externalID2 = StringConvert.ToUInt32(datas[j].OutData[nameList.GetIndexOfPropertyIDKey("Identification.ExternalID")]);
                            uint ID3 = StringConvert.ToUInt32(datas[j].OutData[nameList.GetIndexOfPropertyIDKey("Identification.ID")]);
                            entityData[j] = this.FindEntity(externalID2, ID3) as FacilityEntity;
                        }

                        var purpose2 = entityData[j].GetPurpose();

                        if (purpose2 == null)
                        {
                            continue;
                        }

                        // Rows must match on every column in checkList before their endpoints are
                        // compared.
                        if (!datas[i].IsEquals(datas[j], checkList))
                        {
                            continue;
                        }

                        Point searchPotisionStart2;
                        Point searchPotisionEnd2;

                        if (!searchPotisionData.ContainsKey(j))
                        {
                            var setPotision = new Potision();
                            var posStart = Point.Parse(datas[j].OutData[nameList.GetIndexOfPropertyIDKey("Geometry.StartPointInModel")]);
                            setPotision.StartPoint = posStart;
                            var posEnd = Point.Parse(datas[j].OutData[nameList.GetIndexOfPropertyIDKey("Geometry.EndPointInModel")]);
                            setPotision.EndPoint = posEnd;
                            searchPotisionData[j] = setPotision;
                        }

                        searchPotisionStart2 = searchPotisionData[j].StartPoint;
                        searchPotisionEnd2 = searchPotisionData[j].EndPoint;

                        // Row j ends where row i starts, so j comes before i. The first leg of i
                        // and the last leg of j are turned into unit vectors, each reversed when
                        // its purpose flows backwards. If the directions are nearly equal, i is
                        // joined into j in mode 1.
                        if (searchPotisionStart.IsNear(searchPotisionEnd2))
                        {
                            if (!deleteList.Contains(i))
                            {
                                deleteList.Add(i);
                            }

                            if (concentrateNumber > 0)
                            {
                                // In pass 1, the first touching neighbour is remembered, so i can
                                // be joined to it even when the directions differ.
                                if (mode == -1)
                                {
                                    mode = 1;
                                    playNumber = j;
                                }     
                            }
                            
                            /// 幹線として出力するかのチェック用・・・純粋に連続する配線管で比較したいが、PassPointなどの情報もチェックしてしまうため、比較できる用に切り出して計算
                            var startPassPoints = datas[i].OutData;                                
                            var startPassPointArray = this.ConvertPassPoint(searchPotisionStart, searchPotisionEnd, startPassPoints[nameList.GetIndexOfPropertyIDKey("Geometry.PassPointInModel")]);
                            var endPassPointArray = this.ConvertPassPoint(searchPotisionStart2, searchPotisionEnd2, datas[j].OutData[nameList.GetIndexOfPropertyIDKey("Geometry.PassPointInModel")]);

                            var startPassPoint = startPassPointArray[0];

                            Point startDiretionVector = (startPassPointArray[1] - startPassPoint).UnitVector();

                            if (purpose.IsFlowReverse())
                            {
                                startDiretionVector = -startDiretionVector;
                            }

                            // The last leg runs from the second-to-last point to the end point of
                            // j's point list.
                            var endPassPoint = endPassPointArray[endPassPointArray.Count - 2];

                            Point endDirectionvector = (endPassPointArray[endPassPointArray.Count - 1] - endPassPoint).UnitVector();

                            if (purpose2.IsFlowReverse())
                            {
                                endDirectionvector = -endDirectionvector;
                            }

                            if (startDiretionVector.IsNear(endDirectionvector))
                            {
                                concentrateMode = 1;
                                concentrateIndex = j;
                                break;
                            }
                         
                            if (!deleteList.Contains(i))
                            {
                                deleteList.Add(i); 
                            }
                        }
                        else if (searchPotisionEnd.IsNear(searchPotisionStart2))
                        {
                            // Here i ends where j starts, so i comes first. The last leg of i is
                            // compared with the first leg of j, and a match joins them in mode 2.
                            if (concentrateNumber > 0)
                            {
                                if (mode == -1)
                                {
                                    mode = 2;
                                    playNumber = j;
                                }                                    
                            }

                            var startPassPoints = datas[i].OutData;
                            var startPassPointArray = this.ConvertPassPoint(searchPotisionStart, searchPotisionEnd, startPassPoints[nameList.GetIndexOfPropertyIDKey("Geometry.PassPointInModel")]);
                            var endPassPointArray = this.ConvertPassPoint(searchPotisionStart2, searchPotisionEnd2, datas[j].OutData[nameList.GetIndexOfPropertyIDKey("Geometry.PassPointInModel")]);

                            var startPassPoint = startPassPointArray[startPassPointArray.Count - 2];

                            Point startDiretionVector = (startPassPointArray[startPassPointArray.Count - 1] - startPassPoint).UnitVector();
                            
                            if (purpose.IsFlowReverse())
                            {
                                startDiretionVector = -startDiretionVector;
                            }

                            var endPassPoint = endPassPointArray[0];

                            Point endDirectionvector = (endPassPointArray[1] - endPassPoint).UnitVector();

                            if (purpose2.IsFlowReverse())
                            {
                                endDirectionvector = -endDirectionvector;
                            }

                            if (startDiretionVector.IsNear(endDirectionvector))
                            {
                                concentrateMode = 2;
                                concentrateIndex = j;
                                break;
                            }

                            if (!deleteList.Contains(i))
                            {
                                deleteList.Add(i);
                            }
                        }
                    }

                    // A direction match joins the rows at once. j's slot receives the joined row,
                    // i's slot becomes null, and j's cached entity and endpoints are dropped
                    // because its columns changed. Example: j from (0,0,0) to (1000,0,0) and i
                    // from (1000,0,0) to (2000,0,0), both along +X, become one row from (0,0,0) to
                    // (2000,0,0) with (1000,0,0) as a pass point.
                    if (concentrateMode != -1)
                    {
                        datas[concentrateIndex] = this.ConcentrateExportData(datas[i], datas[concentrateIndex], nameList, concentrateMode);

                        datas[i] = null;
                        entityData.Remove(concentrateIndex);
                        searchPotisionData.Remove(concentrateIndex);
                
                        // Resetting mode stops the pass-1 fallback below from joining this row a
                        // second time.
                        mode = -1;
                    }

                    // Pass 1 fallback: i is joined to its first touching neighbour, provided that
                    // row still exists.
                    if (concentrateNumber > 0 && mode != -1 && datas[playNumber] != null)
                    {
                        datas[playNumber] = this.ConcentrateExportData(datas[i], datas[playNumber], nameList, mode);

                        datas[i] = null;
                        entityData.Remove(playNumber);
                        searchPotisionData.Remove(playNumber);
                    }
                }

                concentrateNumber++;

                // Exactly two passes run.
                if (concentrateNumber == 2)
                {
                    finshed = true;
                }
            } 

            var exportDatas2 = new List<RmcExport.PropertyExportData>();

            // Rows that were joined into others are null and are left out of the result.
            for (int i = 0; i < datas.Count; i++)
            {
                if (datas[i] != null)
                {
                    exportDatas2.Add(datas[i]);
                }
            }

            GC.KeepAlive(this);
            return exportDatas2;
        }


        /// <summary>
        /// 出力値の書き換え
        /// </summary>
        /// <param name="concentrateData1"></param>
        /// <param name="concentrateData2"></param>
        /// <param name="surfaceAreaCenterIndex"></param>
        /// <param name="lengthCenterLinesIndex"></param>
        /// <param name="lengthIndex"></param>
        private void SetExportData(RmcExport.PropertyExportData concentrateData1, RmcExport.PropertyExportData concentrateData2, int surfaceAreaCenterIndex, int lengthCenterLinesIndex, int lengthIndex)
        {
            // Adds the surface area, center-line length and length of concentrateData2 into
            // concentrateData1 when both values are present, so 1500 and 2500 become 4000. A
            // column that is empty in either row keeps concentrateData1's value.
            if (!String.IsNullOrEmpty(concentrateData1.OutData[surfaceAreaCenterIndex]) && !String.IsNullOrEmpty(concentrateData2.OutData[surfaceAreaCenterIndex]))
            {
                double set1 = StringConvert.ToDouble(concentrateData1.OutData[surfaceAreaCenterIndex]);
                double set2 = StringConvert.ToDouble(concentrateData2.OutData[surfaceAreaCenterIndex]) + set1;
                concentrateData1.OutData[surfaceAreaCenterIndex] = set2.ToString();
            }

            if (!String.IsNullOrEmpty(concentrateData1.OutData[lengthCenterLinesIndex]) && !String.IsNullOrEmpty(concentrateData2.OutData[lengthCenterLinesIndex]))
            {
                double set1 = StringConvert.ToDouble(concentrateData1.OutData[lengthCenterLinesIndex]);
                double set2 = StringConvert.ToDouble(concentrateData2.OutData[lengthCenterLinesIndex]) + set1;
                concentrateData1.OutData[lengthCenterLinesIndex] = set2.ToString();
            }

            if (!String.IsNullOrEmpty(concentrateData1.OutData[lengthIndex]) && !String.IsNullOrEmpty(concentrateData2.OutData[lengthIndex]))
            {
                double set1 = StringConvert.ToDouble(concentrateData1.OutData[lengthIndex]);
                double set2 = StringConvert.ToDouble(concentrateData2.OutData[lengthIndex]) + set1;
                concentrateData1.OutData[lengthIndex] = set2.ToString();
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 出力値の書き換え
        /// </summary>
        /// <param name="concentrateData1"></param>
        /// <param name="concentrateData2"></param>
        /// <param name="endPointIndex"></param>
        /// <param name="pointCountIndex"></param>
        /// <param name="passPointIndex"></param>
        /// <param name="passPointRadiusIndex"></param>
        private void SetExportDataForPassPoint(RmcExport.PropertyExportData concentrateData1, RmcExport.PropertyExportData concentrateData2, int endPointIndex, int pointCountIndex, int passPointIndex, int passPointRadiusIndex)
        {
            // Extends concentrateData1 so it ends where concentrateData2 ends. Its old end point
            // becomes a pass point placed between its own pass points and those of
            // concentrateData2.
            var endPoint = concentrateData1.OutData[endPointIndex];
            concentrateData1.OutData[endPointIndex] = concentrateData2.OutData[endPointIndex];

            int countInModel = 0;

            if (!String.IsNullOrEmpty(concentrateData1.OutData[pointCountIndex]))
            {
                countInModel = StringConvert.ToInt32(concentrateData1.OutData[pointCountIndex]);
            }

            if (!String.IsNullOrEmpty(concentrateData2.OutData[pointCountIndex]))
            {
                countInModel += StringConvert.ToInt32(concentrateData2.OutData[pointCountIndex]);
            }

            // The new count is both counts plus one for the old end point, so counts 2 and 1 give
            // 4.
            var pointNumber = countInModel + 1;

            concentrateData1.OutData[pointCountIndex] = pointNumber.ToString();

            // Pass points are joined with ' , ', and the leading separator is skipped when
            // concentrateData1 had no pass points.
            if (!String.IsNullOrEmpty(concentrateData1.OutData[passPointIndex]))
            {
                const string isolate = " , ";
                concentrateData1.OutData[passPointIndex] += isolate;
            }

            concentrateData1.OutData[passPointIndex] += endPoint;

            if (!String.IsNullOrEmpty(concentrateData2.OutData[passPointIndex]))
            {
                const string isolate1 = " , ";
                concentrateData1.OutData[passPointIndex] += isolate1 + concentrateData2.OutData[passPointIndex];
            }

            const string isolate2 = ",";

            if (!String.IsNullOrEmpty(concentrateData1.OutData[passPointRadiusIndex]))
            {

                concentrateData1.OutData[passPointRadiusIndex] += isolate2;
            }

            // The joint gets radius 0 in the radius list, at the position of the old end point
            // among the pass points, so radii r1 and r2 become r1,0,r2.
            const string start = "0";
            concentrateData1.OutData[passPointRadiusIndex] += start;

            if (!String.IsNullOrEmpty(concentrateData2.OutData[passPointRadiusIndex]))
            {
                concentrateData1.OutData[passPointRadiusIndex] += isolate2 + concentrateData2.OutData[passPointRadiusIndex];
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 出力値をまとめる
        /// </summary>
        /// <param name="exportData1"></param>
        /// <param name="exportData2"></param>
        /// <param name="nameList"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        private RmcExport.PropertyExportData ConcentrateExportData(RmcExport.PropertyExportData exportData1, RmcExport.PropertyExportData exportData2, PropertyIdList nameList, int type)
        {
            // Column positions for the model and paper geometry and for the summed lengths, looked
            // up by key.
            var endIndex = nameList.GetIndexOfPropertyIDKey("Geometry.EndPointInModel");
            var pointCountIndex = nameList.GetIndexOfPropertyIDKey("Geometry.CountInModel");
            var passPointIndex = nameList.GetIndexOfPropertyIDKey("Geometry.PassPointInModel");
            var passPointRadiusIndex = nameList.GetIndexOfPropertyIDKey("Geometry.PassPointRadiusInModel");
            var endIndexMm = nameList.GetIndexOfPropertyIDKey("Geometry.EndPointInPaper");
            var pointCountIndexMm = nameList.GetIndexOfPropertyIDKey("Geometry.CountInPaper");
            var passPointIndexMm = nameList.GetIndexOfPropertyIDKey("Geometry.PassPointInPaper");
            var passPointRadiusIndexMm = nameList.GetIndexOfPropertyIDKey("Geometry.PassPointRadiusInPaper");
            var surfaceAreaCenterIndex = nameList.GetIndexOfPropertyIDKey("Route.SurfaceAreaCenter");
            var lengthCenterLinesIndex = nameList.GetIndexOfPropertyIDKey("Route.LengthCenterLines");
            var lengthIndex = nameList.GetIndexOfPropertyIDKey("Route.Length");

            RmcExport.PropertyExportData returnData;

            // Mode 1 means exportData2 comes first, so it absorbs exportData1; otherwise
            // exportData1 comes first and absorbs exportData2. In both cases, the earlier
            // segment's row object is returned with the later segment's end, points and lengths
            // added, for both model and paper columns.
            if (type == 1)
            {
                returnData = exportData2;

                this.SetExportData(exportData2, exportData1, surfaceAreaCenterIndex, lengthCenterLinesIndex, lengthIndex);
                this.SetExportDataForPassPoint(exportData2, exportData1, endIndex, pointCountIndex, passPointIndex, passPointRadiusIndex);
                this.SetExportDataForPassPoint(exportData2, exportData1, endIndexMm, pointCountIndexMm, passPointIndexMm, passPointRadiusIndexMm);
            }
            else
            {
                returnData = exportData1;

                this.SetExportData(exportData1, exportData2, surfaceAreaCenterIndex, lengthCenterLinesIndex, lengthIndex);
                this.SetExportDataForPassPoint(exportData1, exportData2, endIndex, pointCountIndex, passPointIndex, passPointRadiusIndex);
                this.SetExportDataForPassPoint(exportData1, exportData2, endIndexMm, pointCountIndexMm, passPointIndexMm, passPointRadiusIndexMm);
            }

            return returnData;
        }

        /// <summary>
        /// 始点・通過点・終点の点列に変換する
        /// </summary>
        /// <param name="sp"></param>
        /// <param name="ep"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private PointArray ConvertPassPoint(Point sp, Point ep, String value)
        {
            // Returns the start point, the pass points and the end point as one list. The pass
            // point text is split on commas into x, y, z triples, so 1,2,3,4,5,6 gives start,
            // (1,2,3), (4,5,6), end. An empty text gives only start and end. A count that is not a
            // positive multiple of three returns null.
            int i;
            var returnPointArray = new PointArray();
            returnPointArray.Add(sp);

            if (!String.IsNullOrEmpty(value))
            {
                const char isolate = ',';
                String[] realDerive = value.Split(isolate);
                int realDeriveCount = realDerive.Length;

                if (realDeriveCount > 2 && realDeriveCount % 3 == 0)
                {
                    for (i = 0; i < realDerive.Length; i += 3)
                    {
                        Point point = Point.Empty;
                        point.X = StringConvert.ToDouble(realDerive[i]);
                        point.Y = StringConvert.ToDouble(realDerive[i + 2 - 1]);
                        point.Z = StringConvert.ToDouble(realDerive[i + 2]);

                        returnPointArray.Add(point);
                    }
                }
                else
                {
                    GC.KeepAlive(this);
                    return null;
                }
            }

            returnPointArray.Add(ep);

            GC.KeepAlive(this);
            return returnPointArray;
        }

        /// <summary>
        /// まとめる際に値が同じかチェックする項目のインデックスを作成する
        /// </summary>
        /// <param name="nameList"></param>
        /// <param name="isZeroLength"></param>
        /// <returns></returns>
        private List<int> CreateConcentrateCheckList(PropertyIdList nameList, bool isZeroLength)
        {
            // Returns the OutData indexes that must match for two rows to join. A key that is not
            // a column key of nameList yields -1, which IsEquals never reaches, so such entries
            // add no condition. Lengths, points and GUID are left out so neighbouring segments can
            // match. The hidden view-ID column is compared, so rows from different viewports stay
            // apart.
            List<int> checkList = new List<int>();            

            /// 値が同じかチェックする項目
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Aggregate.AggregateGroupKeyName"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Aggregate.AggregateGroup1"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Aggregate.AggregateGroup2"));    
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Parts.PartsCode"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Parts.PartsSubCode"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Aggregate.AggregateMachineName"));

            /// レイヤー・用途・床基準名。。。レイヤー
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Common.LayerID"));
            /// レイヤー・用途・床基準名。。。用途
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Purpose.Purpose"));
            /// レイヤー・用途・床基準名。。。基準階
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Route.BaseFloorName"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("FloorAndHeight.BaseFloorName"));
            /// 施工区分・工事割振
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Zone.ZoneProperty.ConstructionDivision"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Zone.ZoneProperty.ConstructionAllocation1"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Zone.ZoneProperty_" +"工事割振１"));            
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Custom.CustomProperty_" + "工事割振１"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Zone.ZoneProperty.ConstructionAllocation2"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Zone.ZoneProperty_" +"工事割振２"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Custom.CustomProperty_" + "工事割振２"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Zone.ZoneProperty.ConstructionAllocation3"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Zone.ZoneProperty_" +"工事割振３"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Custom.CustomProperty_" + "工事割振３"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Zone.ZoneProperty.ConstructionAllocation4"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Zone.ZoneProperty_" +"工事割振４"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Custom.CustomProperty_" + "工事割振４"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Zone.ZoneProperty.ConstructionAllocation5"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Zone.ZoneProperty_" + "工事割振５"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Custom.CustomProperty_" + "工事割振５"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Aggregate.AggregateItem"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Aggregate.AggregateItemCategory"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Aggregate.AggregateConstruction"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Aggregate.AggregateModelNumber"));

            /// 付加情報同一かチェック
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Aggregate.AggregateItemCategory"));

            /// 部材属性
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Parts.PlateThickness.mm"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Parts.CellManholeName"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Parts.CellManholeSize"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Aggregate.AggregateLength"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Aggregate.AggregateItem"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Aggregate.AggregateSize"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Aggregate.AggregateSizeElectric"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Route.Duct_W"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Route.Duct_H"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Route.RefrigerantSizeName"));

            checkList.Add(nameList.GetIndexOfPropertyIDKey("Duct.HeightSize_H"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Duct.Length_L"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Duct.DepthSize_D"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Insulation.InsulationType"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Insulation.InsulationThickness"));

            checkList.Add(nameList.GetIndexOfPropertyIDKey("Identification.ExternalID"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Identification.PartsID"));
            checkList.Add(nameList.GetIndexOfPropertyIDKey("Identification.DesignSymbolID"));

            // Unless isZeroLength is set, rows must also share the drawing number and scale, so
            // segments shown in different drawings stay apart.
            if (!isZeroLength)
            {
                checkList.Add(nameList.GetIndexOfPropertyIDKey("Geometry.DrawingNumber"));
                checkList.Add(nameList.GetIndexOfPropertyIDKey("Geometry.Scale"));
            }

            //ゴミ
            checkList.Add(nameList.GetIndexOfPropertyIDKey("表示ビューID"));

            GC.KeepAlive(this);
            return checkList;
        }


        /// <summary>
        /// 集計サイズの並びを補正する
        /// </summary>
        /// <param name="dbEntity"></param>
        /// <param name="value"></param>
        /// <returns></returns>
        private String SortAggregateSize(DbEntity dbEntity, String value)
        {
            // Reorders size text for diffusers where IsRegister2 or IsSmoke2 holds, and for duct
            // boxes, connecting ducts and chambers; other entities keep value. With two parts,
            // 300×200 becomes 200×300, and a first part with one space keeps its prefix, so VHS
            // 300×200 becomes VHS 200×300. With three parts, the first two are swapped, so
            // 300×200×50 becomes 200×300×50. Any other number of parts leaves the text unchanged.
            var result = value;
            
            var diffuser = dbEntity as ValleLia.Entities.Facility.Diffuser;
            var entity = dbEntity as ValleLia.Entities.Facility.FacilityEntity;            

            if (diffuser != null && (diffuser.IsRegister2() || diffuser.IsSmoke2()) || entity != null && (entity.IsDuctBox() || entity.IsConnectingDuct() || entity.IsChamber()))
            {
                String[] realValues;
                String[] realDerive;
                const char separater = '×';
                realDerive = value.Split(separater);
                var realDeriveCount = realDerive.Length;

                switch (realDeriveCount)
                {
                    /// A × Bの出力を、B × Aに補正します
                    case 2:
                        const char isolate = ' ';
                        realValues = realDerive[0].Split(isolate);

                        if (realValues.Length == 2)
                        {
                            String after = realValues[1];
                            String isolota = "" + isolate;
                            result = realValues[0] + isolota + realDerive[1] + "×" + after;
                        }
                        else
                        {
                            String before = realDerive[0];
                            result = realDerive[1] + "×" + before;
                        }
                        break;
                    /// A × B × Cの出力を、B × A × Cに補正します
                    case 3:
                        String endValue = realDerive[2];
                        String startValue = realDerive[0];
                        result = realDerive[1] + "×" + startValue + "×" + endValue;
                        break;
                }
            }
            GC.KeepAlive(this);
            return result;
        }

        #endregion

        #region 電気 / 配線管理の追加

        /// <summary>
        /// Adds one row for each wire management info, first from this drawing and then, when
        /// externals are included, from every external reference that has such an entity. Infos are
        /// numbered from 1 per source, and the GUID column is externalID-ID-number. For example,
        /// the third info of an entity with external ID 0 and ID 57 gives 0-57-3.
        /// </summary>
        private List<String> GetAllDataListForElectricWireManagement(PropertyIdList propertyIdList)
        {
            var outputList = new List<String>();
            
            var localInfos = base.FindEntity(typeof(ValleLia.Entities.Facility.ElectricWireManagementInfos)) as ValleLia.Entities.Facility.ElectricWireManagementInfos;

            if (localInfos != null)
            {
                var localInfoData = localInfos.Get();

                int localNumber = 0;
                foreach (var localInfo in localInfoData)
                {
                    localNumber++;

                    var outPutNumber = localNumber;

                    var idSeparateMarkString = "-";
                    var intIDSeparateMarkString = "-";
                    var idString = localInfos.ExternalID + intIDSeparateMarkString + localInfos.ID + idSeparateMarkString + outPutNumber;

                    var localOutputs = GetDataListForElectricWireManagement(localInfos.ExternalID, localInfo, propertyIdList, idString, null);

                    if (localOutputs != null)
                    {
                        outputList.AddRange(localOutputs);
                    }
                }
            }

            if (this.panel.IncludeExtarnal)
            {
                foreach (ExternalReferenceDatabases.Item externalInfo in base.ExternalReferenceDatabases)
                {
                    var externalInfos = externalInfo.Database.FindEntity(typeof(ValleLia.Entities.Facility.ElectricWireManagementInfos)) as ValleLia.Entities.Facility.ElectricWireManagementInfos;

                    if (externalInfos == null)
                    {
                        continue;
                    }
                    
                    var externalInfoData = externalInfos.Get();

                    int externalNumber = 0;
                    foreach (var externalInfoElement in externalInfoData)
                    {
                        externalNumber++;


                        var outPutNumber = externalNumber;

                        var intIDSeparateMarkString = "-";
                        var idSeparateMarkString = "-";
                        var idString = externalInfos.ExternalID + intIDSeparateMarkString + externalInfos.ID + idSeparateMarkString + outPutNumber;

                        // External infos pass that database's layers, so their layer names resolve
                        // there.
                        var externalOutputs = GetDataListForElectricWireManagement(externalInfos.ExternalID, externalInfoElement, propertyIdList, idString, externalInfo.Database.Layers);

                        if (externalOutputs != null)
                        {
                            outputList.AddRange(externalOutputs);
                        }
                    }
                }
            }
            GC.KeepAlive(this);
            return outputList;
        }

        /// <summary>
        /// Builds the single row for one wire info, or returns null when all three lengths are zero
        /// or missing. Named columns come from the info and from this drawing's settings. Every
        /// other column comes from the trace dictionary or stays empty.
        /// </summary>
        private List<String> GetDataListForElectricWireManagement(uint externalID, ValleLia.Tools.ElectricWireManagementInfo info, PropertyIdList propertyIdList, String id, Layers layers)
        {
            var outputDictionary = new Dictionary<String, PropertyExportData>();
            String result = "";
            var textList = new List<String>();
            var sortKeyList = new List<String>();
            var exportLine = "";
            var exportDataKey = "";

            /// 配線の追跡情報の取得
            var traceDictionary = this.GetTraceDictionary(externalID, info);

            /// 上記情報が全て0の場合は、配線の追跡情報を表示しない
            if (this.IsSkip(traceDictionary))
            {
                return null;
            }
            /// 出力要素順にプロパティIDを取得していく
            foreach (String key in propertyIdList)
            {
                var keyValue = propertyIdList[key];

                result = "";

                exportLine = "";

                switch (key)
                {
                    case "Aggregate.AggregateGroupKeyName":
                        exportLine = "電気 / 配線管理(配線)";
                        break;
                    case "Identification.GUID":
                        exportLine = id;
                        break;
                    case "Common.LayerID":
                        // The layer is looked up in the given layers, or in this drawing's layers
                        // when none are given. An unknown layer gives an empty value.
                        Layer subLayer = null;

                        if (layers != null)
                        {
                            subLayer = layers.FindLayer(info.LayerID);
                        }
                        else
                        {
                            subLayer = this.Layers.FindLayer(info.LayerID);
                        }

                        if (subLayer != null)
                        {
                            exportLine = subLayer.Name;
                        }
                        else
                        {
                            exportLine = "";
                        }

                        break;
                    case "Route.BaseFloorName":
                    case "FloorAndHeight.BaseFloorName":
                        exportLine = info.BaseFloorName;
                        break;
                    case "ElWire.ConstructDivisionID":
                        // The distinct construction division names of the wire's routes, in
                        // first-seen order, joined with ､ and a space.
                        if (info.Routes.Count > 0)
                        {
                            var settingList = new List<String>();
                            
                            foreach (var route in info.Routes)
                            {
                                var constructionInfo = this.ConstructDivisionSetting.Infos[route.ConstructionID];

                                if (constructionInfo != null)
                                {
                                    if (!settingList.Contains(constructionInfo.Name))
                                    {
                                        settingList.Add(constructionInfo.Name);
                                    }
                                }
                            }

                            exportLine = String.Join("､ ", settingList.ToArray());
                        }
                        else
                        {
                            exportLine = "";
                        }

                        break;
                    case "ElWire.ArticleMarkInfoID":
                        ArticleMarkInfo markInfo;

                        markInfo = this.ArticleMarkSetting.Infos[info.ArticleMarkID];
                        if (markInfo != null)
                        {
                            exportLine = markInfo.Name;
                        }
                        else
                        {
                            exportLine = "";
                        }
                        break;
                    case "Aggregate.AggregateWiringMaterial":
                        WiringMaterialInfo wiringInfo;
                        ArticleMarkInfo usedMarkInfo;

                        // The material name is the selected material's name when it has one.
                        // Otherwise it is the names of the mark's materials, skipping ID 0, joined
                        // like the divisions. If there are none, the mark's own name is used, and
                        // without a mark the value is empty.
                        wiringInfo = this.ArticleMarkSetting.GetWiringMaterialInfo(info.MaterialID);
                        usedMarkInfo = this.ArticleMarkSetting.Infos[info.ArticleMarkID];

                        //選択した材料にマテリアル名が無い場合は。印づけの材料を使用。
                        if (wiringInfo != null && wiringInfo.MaterialName != null)
                        {
                            exportLine = wiringInfo.MaterialName;
                        }
                        else if (usedMarkInfo != null)
                        {
                            var materialNameList = new List<String>();

                            foreach (uint idNumber in usedMarkInfo.MaterialIDs)
                            {
                                if (idNumber == 0)
                                {
                                    continue;
                                }

                                var materialInfo = this.ArticleMarkSetting.GetWiringMaterialInfo(idNumber);

                                if (!String.IsNullOrEmpty(materialInfo.MaterialName))
                                {
                                    materialNameList.Add(materialInfo.MaterialName);
                                }
                            }

                            if (materialNameList.Count > 0)
                            {
                                exportLine = String.Join("､ ", materialNameList.ToArray());
                            }
                            else
                            {
                                exportLine = usedMarkInfo.Name;
                            }
                        }
                        else
                        {
                            exportLine = "";
                        }

                        break;
                    case "ElParentBoard.BoardName":
                        exportLine = info.ParentBoardName;
                        break;
                    case "ElParentBoard.CircuitNumberName":
                        exportLine = info.CircuitNumber;
                        break;
                    default:
                        // Length and geometry columns come from the trace dictionary; any other
                        // key stays empty.
                        if (traceDictionary.ContainsKey(key))
                        {
                            exportLine = traceDictionary[key];
                        }
                        break;
                }

                result = exportLine;

                textList.Add(result);

                sortKeyList.Add(result);
            }

            // The single row goes through the same sort, join and write steps as entity rows. With
            // one row, the join finds no partner, so the row is written once.
            var datas = new PropertyExportData();

            datas.OutData = textList;
            datas.SortKey = sortKeyList;
            datas.Count = 1;

            outputDictionary.Add(exportDataKey, datas);

            var datasList = new List<PropertyExportData>();

            foreach (var data in outputDictionary.Values)
            {
                datasList.Add(data);
            }

            datasList.Sort();

            if (!Application.get_Debug("RMCExportDebug2"))
            {
                datasList = this.ConcentratePropertyExportData(datasList);
            }

            var keyList = this.GetPropertyDataKeyList(false);
            var outputTexts = new List<String>();
            for (int i = 0; i < datasList.Count; i++)
            {
                var value = new List<String>();
                for (int j = 0; j < keyList.Count; j++)
                {
                    value.Add(datasList[i].OutData[j]);
                }
                String outText = StringConvert.GetCsvString(value.ToArray());

                int count = datasList[i].Count;
                if (count > 0)
                {
                    for (int j = count; j > 0; j--)
                    {
                        outText = outText.Replace("\n", " ");
                        outputTexts.Add(outText);
                    }
                }
            }
            GC.KeepAlive(this);
            return outputTexts;

        }

        /// <summary>
        /// Adds one row per branch of each main-line info in this drawing whose board and main line
        /// both resolve. The number in the GUID keeps counting across all infos, while lineNumber
        /// restarts per info, and skipped branches still use up numbers. Rows are neither merged
        /// nor counted, and Take cuts each row to the visible columns.
        /// </summary>
        private List<String> GetAllDataListForElectricMainLineManagement(PropertyIdList propertyIdList)
        {
            var outputList = new List<String>();

            var localInfos = this.FindEntity(typeof(ValleLia.Entities.Facility.ElectricMainLineManagementInfo)) as ValleLia.Entities.Facility.ElectricMainLineManagementInfo;

            if (localInfos == null)
            {
                GC.KeepAlive(this);
                return outputList;
            }
            
            var localInfoData = localInfos.GetElectricMainLineManagementInfo();

            var result = new List<List<String>>();
            int localNumber = 0;

            ElectricBoardManagementInfoBoardItem boardData = null;
            ElectricBoardManagementInfoMainLineItem mainLineData = null;
            String outputValue = null;

            foreach (var localInfo in localInfoData)
            {
                boardData = null;
                // Infos whose board or main line cannot be found are skipped entirely.
                if (!this.Database.ElectricBoardManagementInfo.TryGetBoardItem(localInfo.BoardID, ref boardData))
                {
                    continue;
                }

                mainLineData = null;
                if (!this.ElectricBoardManagementInfo.TryGetMainLineItem(localInfo.MainLineID, ref mainLineData))
                {
                    continue;
                }

                // The board's entity supplies the base floor name. When it is not found, those
                // columns stay empty.
                var entity = this.FindEntity(boardData.EntityKey) as ValleLia.Entities.Facility.FacilityEntity;

                var lineNumber = 0;

                foreach (var localInfoType in localInfo.Branches)
                {
                    localNumber++;
                    lineNumber++;

                    // Lengths use the info's right-angle routing flag.
                    var dictionary = GetTraceDictionary(localInfos.ExternalID, localInfoType, localInfoData.RightAngleRouting);

                    if (IsSkip(dictionary))
                    {
                        continue;
                    }

                    var outPutNumber = localNumber;
                    var idSeparateMarkString = "-";
                    var intIDSeparateMarkString = "-";
                    var idString = localInfos.ExternalID + intIDSeparateMarkString + localInfos.ID + idSeparateMarkString + outPutNumber;

                    var resultLine = new List<String>();


                    foreach (String key in propertyIdList)
                    {
                        var exportLine = "";

                        switch (key)
                        {
                            case "Aggregate.AggregateGroupKeyName":
                                exportLine = "電気 / 配線管理(幹線)";
                                break;
                            case "Identification.GUID":
                                exportLine = idString;
                                break;
                            case "Common.LayerID":
                                Layer subLayer = null;

                                subLayer = this.Layers.FindLayer(localInfoType.LayerID);
                                if (subLayer != null)
                                {
                                    exportLine = subLayer.Name;
                                }

                                break;
                            case "Route.BaseFloorName":
                            case "FloorAndHeight.BaseFloorName":
                                if (entity != null)
                                {
                                    exportLine = entity.BaseFloorName;
                                }

                                break;
                            case "ElWire.ConstructDivisionID":
                                if (localInfoType.Routes.Count > 0)
                                {
                                    // The set drops repeated division names before joining.
                                    var settingList = new HashSet<String>();

                                    foreach (var route in localInfoType.Routes)
                                    {
                                        var constructionInfo = this.ConstructDivisionSetting.Infos[route.ConstructionID];

                                        if (constructionInfo != null)
                                        {
                                            settingList.Add(constructionInfo.Name);
                                        }
                                    }

                                    exportLine = String.Join("､ ", settingList);
                                }

                                break;
                            case "Aggregate.AggregateWiringMaterial":
                                // Material and size are concatenated into one item, and the pipe
                                // is a second item. For example, material M, size 8 and pipe P
                                // give M8､ P.
                                if (!String.IsNullOrEmpty(localInfoType.Material) || !String.IsNullOrEmpty(localInfoType.Size) || !String.IsNullOrEmpty(localInfoType.Pipe))
                                {
                                    var materialInfoList = new List<String>();

                                    if (!String.IsNullOrEmpty(localInfoType.Material) || !String.IsNullOrEmpty(localInfoType.Size))
                                    {
                                        materialInfoList.Add(localInfoType.Material + localInfoType.Size);
                                    }

                                    if (!String.IsNullOrEmpty(localInfoType.Pipe))
                                    {
                                        materialInfoList.Add(localInfoType.Pipe);
                                    }

                                    exportLine = String.Join("､ ", materialInfoList);
                                }

                                break;
                            case "ElParentBoard.BoardName":
                                if (boardData != null)
                                {
                                    exportLine = boardData.Name;
                                }

                                break;
                            case "ElParentBoard.CircuitNumberName":
                                if (String.IsNullOrEmpty(localInfoType.Number))
                                {
                                    const String subLog = "_";
                                    const String format = "00";
                                    exportLine = mainLineData.Name + subLog + lineNumber.ToString(format);
                                }
                                else
                                {

                                    const String prevLog = "_";
                                    const String format = "00";
                                    const String subLog = "_";
                                    exportLine = mainLineData.Name + prevLog + lineNumber.ToString(format) + subLog + localInfoType.Number;
                                   
                                }

                                break;
                            default:
                                outputValue = null;

                                if (dictionary.TryGetValue(key, out outputValue))
                                {
                                    exportLine = outputValue;
                                }

                                break;
                        }

                        resultLine.Add(exportLine);
                    }


                    result.Add(resultLine);
                }
            }
            var keyList = this.GetPropertyDataKeyList(false);

            foreach (var value in result)
            {
                // Newlines become spaces so each row stays on one CSV line.
                outputList.Add(StringConvert.GetCsvString(value.Take(keyList.Count).ToArray()).Replace("\n", " "));
            }
            GC.KeepAlive(this);
            return outputList;
        }

        /// <summary>
        /// Collects the lengths and the model and paper geometry of a virtual wire into column
        /// values. Both length queries are made, and extraLength chooses Total or TotalWithoutExtra
        /// from each.
        /// </summary>
        private Dictionary<String, String> GetTraceDictionary(uint externalID, IVirtualElectricWire virtualWire, bool rightAngle, bool extraLength)
        {

            var outDictionary = new Dictionary<String, String>();
            var results = this.Document.GetVirtualElectricWirePassPoints(externalID, virtualWire, rightAngle, true);
            int passPointCount;
            String passPoint;
            String passPoint2D;
            int i;
            double distance;
            double distanceXY;
            var exteralData = this.ExternalReferenceDatabases.Find(externalID);

            if (exteralData != null)
            {
                var exteralDatabase = exteralData.Database;
                if (exteralDatabase != null)
                {
                    var basePoint = exteralDatabase.ExternalReferenceBasePoint;
                    // Pass points of an external reference are moved by its base point into this
                    // drawing's space.
                    results.Move(basePoint);
                }
            }
            var extraDistance = this.Document.GetVirtualElectricWireLength(externalID, virtualWire, true);
            var distanceDictionary = this.Document.GetVirtualElectricWireLength(externalID, virtualWire, false);
            if (extraLength)
            {
                distance = extraDistance.Total;
                distanceXY = distanceDictionary.Total;
            }
            else
            {
                distance = extraDistance.TotalWithoutExtra;
                distanceXY = distanceDictionary.TotalWithoutExtra;
            }
            // The viewport that shows the most of the path across the exported layouts decides the
            // paper columns, the drawing number and the scale. When there is none, those columns
            // are empty.
            var exportViewportInfo = this.FindDrawRangeIntersectViewportForElectricWireManagement(results, this.exportLayoutIDs.Keys.ToArray());

            // Straight and shortest length both take the second query's value, while the
            // right-angle column takes the first query's value.
            outDictionary.Add("Aggregate.StraightLineLength", distanceXY.ToString());
            outDictionary.Add("Aggregate.RightAngleLength", distance.ToString());
            outDictionary.Add("Aggregate.ShortestLength", distanceXY.ToString());
            outDictionary.Add("Aggregate.StartSectionDistanceSigned", "0");
            outDictionary.Add("Aggregate.EndSectionDistanceSigned", "0");
            outDictionary.Add("Aggregate.StartExtraLength", "0");
            outDictionary.Add("Aggregate.EndExtraLength", "0");

            // Base point columns are always empty for wires, and section distances and extra
            // lengths are always 0.
            outDictionary.Add("Geometry.BasePointInModel", "");
            outDictionary.Add("Geometry.BasePointInPaper", "");

            if (results.Count >= 1)
            {
                var startPoint = results[0];
                var startPointInModel = "Geometry.StartPointInModel";
                outDictionary.Add(startPointInModel, startPoint.ToRoundString(2));
                
                // Paper coordinates are written only when a viewport was found.
                if (exportViewportInfo != null)
                {
                    // Paper coordinates are computed by multiplying by the paper matrix, then by
                    // Scale, then adding the offset, keeping X and Y, and rounding to two
                    // decimals.
                    var matrix = exportViewportInfo.ToPaperMatrix;
                    startPoint *= matrix;
                    startPoint *= exportViewportInfo.Scale;
                    var paperOffset = exportViewportInfo.Offset;
                    startPoint += paperOffset;
                    var startPoint2D = new ValleLia.Math.Point2D(startPoint.X, startPoint.Y);
                    startPoint2D.Round(2);
                    var startPointInPaper = "Geometry.StartPointInPaper";
                    outDictionary.Add(startPointInPaper, startPoint2D.ToString());
                }
                else
                {
                    outDictionary.Add("Geometry.StartPointInPaper", "");
                }
            }
            else
            {
                outDictionary.Add("Geometry.StartPointInModel", "");
                outDictionary.Add("Geometry.StartPointInPaper", "");
            }

            if (results.Count >= 1)
            {
                var endPoint = results[results.Count - 1];
                var endPointInModel = "Geometry.EndPointInModel";
                outDictionary.Add(endPointInModel, endPoint.ToRoundString(2));
                if (exportViewportInfo != null)
                {
                    var matrix = exportViewportInfo.ToPaperMatrix;
                    endPoint *= matrix;
                    endPoint *= exportViewportInfo.Scale;
                    var paperOffset = exportViewportInfo.Offset;
                    endPoint += paperOffset;
                    var endPoint2D = new ValleLia.Math.Point2D(endPoint.X, endPoint.Y);
                    endPoint2D.Round(2);
                    var endPointInPaper = "Geometry.EndPointInPaper";
                    outDictionary.Add(endPointInPaper, endPoint2D.ToString());
                }
                else
                {
                    outDictionary.Add("Geometry.EndPointInPaper", "");
                }
            }
            else
            {
                outDictionary.Add("Geometry.EndPointInModel", "");
                outDictionary.Add("Geometry.EndPointInPaper", "");
            }

            if (results.Count >= 3)
            {
                // Pass points are the points between the first and the last, so five points give
                // three, listed with ', ' between them.
                passPointCount = results.Count - 2;
                var countInModel = "Geometry.CountInModel";
                outDictionary.Add(countInModel, passPointCount.ToString());
                var countInPaper = "Geometry.CountInPaper";
                outDictionary.Add(countInPaper, exportViewportInfo != null ? passPointCount.ToString() : "");
                passPoint2D = "";
                passPoint = "";
                for (i = 0; i < passPointCount; i++)
                {
                    if (i != 0)
                    {
                        passPoint += ", ";
                        passPoint2D += ", ";
                    }

                    var resultsPoint = results[i + 1];

                    passPoint += resultsPoint.ToRoundString(2);
                    if (exportViewportInfo == null)
                    {
                        continue;
                    }

                    var matrix = exportViewportInfo.ToPaperMatrix;
                    resultsPoint *= matrix;
                    resultsPoint *= exportViewportInfo.Scale;
                    var paperOffset = exportViewportInfo.Offset;
                    resultsPoint += paperOffset;
                    var resultsPoint2D = new ValleLia.Math.Point2D(resultsPoint.X, resultsPoint.Y);
                    resultsPoint2D.Round(2);
                    passPoint2D += resultsPoint2D.ToString();
                }

                outDictionary.Add("Geometry.PassPointInModel", passPoint);
                outDictionary.Add("Geometry.PassPointInPaper", exportViewportInfo != null ? passPoint2D : "");

            }
            else
            {
                outDictionary.Add("Geometry.CountInModel", "");
                outDictionary.Add("Geometry.CountInPaper", "");
                outDictionary.Add("Geometry.PassPointInModel", "");
                outDictionary.Add("Geometry.PassPointInPaper", "");
            }

            outDictionary.Add("Geometry.PassPointRadiusInModel", "");
            outDictionary.Add("Geometry.PassPointRadiusInPaper", "");

            if (exportViewportInfo != null)
            {
                // The viewport comes from an exported layout, so its layout ID is a key here.
                // Drawing number 2 is written as 0002, and Scale 0.01 as 1/100.
                var layoutNumber = this.exportLayoutIDs[exportViewportInfo.LayoutID];
                var drawingNumber = "Geometry.DrawingNumber";
                outDictionary.Add(drawingNumber, layoutNumber.ToString("0000"));
                var scale = 1 / exportViewportInfo.Scale;
                const string vectorScale = "1/";
                var modelScale = "Geometry.Scale";
                outDictionary.Add(modelScale, vectorScale + scale.ToString());
            }
            else
            {
                outDictionary.Add("Geometry.DrawingNumber", "");
                outDictionary.Add("Geometry.Scale", "");
            }
            GC.KeepAlive(this);
            return outDictionary;
        }

        private Dictionary<String, String> GetTraceDictionary(uint externalID, ElectricMainLineManagementInfoBranchItem branch, bool rightAngle)
        {
            // extraLength comes from the aggregate file at the aggregate panel's stored index, and
            // defaults to true when that index is out of range.
            bool extraLength = true;
            var selectIndex = Application.Parameters.GetInt32("CmdPanel.Drawing.AggregatePanel.SelectIndex", 0);
            AggregateFile file = null;
            if (selectIndex < Application.AggregateFiles.Count)
            {
                file = Application.AggregateFiles[selectIndex];
            }

            if (file != null)
            {
                extraLength = file.IsElExtraLength;
            }
            GC.KeepAlive(this);
            return this.GetTraceDictionary(externalID, branch, rightAngle, extraLength);
        }

        private Dictionary<String, String> GetTraceDictionary(uint externalID, ValleLia.Tools.ElectricWireManagementInfo info)
        {
            // Like the main-line overload, but the right-angle flag also comes from the aggregate
            // file. It uses the file's wire length type, overridden by the first separate setting
            // whose name is contained in the wire's layer name, such as a setting Lighting for a
            // layer Lighting-1F.
            bool extraLength = true;
            bool normalMaxLength = true;
            var selectIndex = Application.Parameters.GetInt32("CmdPanel.Drawing.AggregatePanel.SelectIndex", 0);
            AggregateFile file = null;
            if (selectIndex < Application.AggregateFiles.Count)
            {
                file = Application.AggregateFiles[selectIndex];
            }

            if (file != null)
            {
                extraLength = file.IsElExtraLength;
                normalMaxLength = (file.ElWireLengthType == AggregateFile.LengthType.NormalMaxLength);

                var subLayer = this.Layers.FindLayer(info.LayerID);
                if (subLayer != null)
                {
                    var name = subLayer.Name;
                    foreach (String layerName in file.ElectricWireSepSetting.Keys)
                    {
                        if (!name.Contains(layerName))
                        {
                            continue;
                        }

                        normalMaxLength = (file.ElectricWireSepSetting[layerName] == AggregateFile.LengthType.NormalMaxLength);
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
            return GetTraceDictionary(externalID, info, normalMaxLength, extraLength);
        }

        /// <summary>
        /// Returns false when any of the three lengths parses as greater than 0. Missing entries
        /// count as not positive, so a wire with no length at all is skipped.
        /// </summary>
        private bool IsSkip(Dictionary<String, String> traceDictionary)
        {
            String value = null;

            if (traceDictionary.TryGetValue("Aggregate.StraightLineLength", out value))
            {
                if ((StringConvert.ToDouble(value)) > 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            } 

            if (traceDictionary.TryGetValue("Aggregate.RightAngleLength", out value))
            {
                if ((StringConvert.ToDouble(value)) > 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }
            
            if (traceDictionary.TryGetValue("Aggregate.ShortestLength", out value))
            {
                if ((StringConvert.ToDouble(value)) > 0)
                {
                    GC.KeepAlive(this);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Uses the same choice rules as FindDrawRangeIntersectViewport, measured along the wire
        /// path. Each leg is mapped to paper and clipped to the viewport's margin range, and the
        /// clipped lengths are summed.
        /// </summary>
        private Viewport FindDrawRangeIntersectViewportForElectricWireManagement(PointArray points, uint[] layoutIDs)
        {
            Viewport bestViewport = null;
            double saveLengthInRange = 0d;

            for (int j = 0; j < layoutIDs.Length; j++)
            {
                uint layoutID = layoutIDs[j];

                /// 選択レイアウトを取得する
                var layout = this.Layouts[layoutID];
                
                /// 選択されていない場合は、次のレイアウトへ
                if (layout == null || layout.TabHide)
                {
                    continue;
                }

                foreach (var viewport in layout.ViewportList.List)
                {
                    var lengthInRange = 0d;
                    for (int i = 1; i < points.Count; i++)
                    {
                        var line = new Line();

                        var outLine = new Line();
                        
                        var passPoint = points[i - 1];
                        
                        var paperLine = viewport.PointToPaper(passPoint);
                        line.S = paperLine;

                        var line2d = points[i];
                        var paperLine2d = viewport.PointToPaper(line2d);
                        line.E = paperLine2d;

                        var range = viewport.MarginRange;
                        line.GetClipLineXY(range, ref outLine);

                        lengthInRange = outLine.Length() + lengthInRange;
                    }
                    // The sum is divided by Scale, so a clipped paper length of 20 at Scale 0.01
                    // counts as 2000.
                    lengthInRange = lengthInRange / viewport.Scale;
                    if (bestViewport != null)
                    {
                        if (bestViewport.CommonTopPlane || !viewport.CommonTopPlane)
                        {
                            if (bestViewport.CommonTopPlane != viewport.CommonTopPlane)
                            {
                                continue;
                            }

                            if (!ValleLia.Math.Calc.IsNearValue(saveLengthInRange, lengthInRange))
                            {
                                if (!(saveLengthInRange < lengthInRange))
                                {
                                    continue;
                                }
                            }
                            else
                            {
                                if (ValleLia.Math.Calc.IsNearValue(bestViewport.Scale, viewport.Scale))
                                {
                                    continue;
                                }
                                else
                                {
                                    if (!(bestViewport.Scale < viewport.Scale))
                                    {
                                        continue;
                                    }
                                }
                            }
                        }
                    }

                    bestViewport = viewport;
                    saveLengthInRange = lengthInRange;
                }
            }

            GC.KeepAlive(this);
            return bestViewport;
        }

        #endregion

        #region 部材データ

        /// <summary>
        /// Writes PartsData.csv for attached parts. Stem columns are gathered over all databases
        /// first, so every row gets the same columns. Progress uses the same range as the property
        /// stage.
        /// </summary>
        private bool GetPartsData(String folder, Dictionary<uint, DbEntities> entities, int saveNum)
        {
            var outputDatas = new List<String>();

            #region プログレスバー開始

            int elementCount = 0;
            foreach (var value in entities.Values)
            {
                elementCount += value.Count;
            }

            var titles = this.GetOutputStemTitleList(entities);

            var needProgressSaveValue = saveNum + 2;
            int startValue = (saveNum * 100) / needProgressSaveValue;
            int endValue = ((saveNum + 1) * 100) / needProgressSaveValue;
            const int sprit = 10;
            Application.ProgressBar.Start(false, "レブロ・みつもりくん連携ファイルの保存", startValue, endValue, 0, elementCount, 1, sprit);

            #endregion

            foreach (var value in entities.Values)
            {
                var datas = this.GetPartsDataList(value, titles);

                // A null result from GetPartsDataList stops the stage with the error message and
                // ends the progress bar.
                if (datas == null)
                {
                    Application.MessageBox.ShowError("ゾーンとカスタムプロパティの両方で「工事割振１～５」が設定されているため、ファイルの出力ができません。");
                    Application.ProgressBar.End();
                    GC.KeepAlive(this);
                    return false;
                }

                outputDatas.AddRange(datas);
            }

            #region 出力
            try
            {
                // The file has two header rows: column and stem names first, then stem codes
                // aligned under the stem names.
                var outputFile = new StreamWriter(folder + @"\PartsData.csv", false, Encoding.UTF8);

                var titleText1 = this.GetOutputTitleFirstRowForPartsData(titles);

                var titleText2 = this.GetOutputTitleSecondRowForPartsData(titles);

                outputFile.WriteLine(titleText1);

                outputFile.WriteLine(titleText2);

                foreach (var data in outputDatas)
                {
                    outputFile.WriteLine(data);
                }

                outputFile.Close();

            }
            catch (Exception e)
            {
                Application.MessageBox.ShowError("ファイルの保存に失敗しました。" + "\n" + e.Message, "レブロ・みつもりくん連携");
                Application.ProgressBar.End();
                return false;
            }
            #endregion

            Application.ProgressBar.End();
            GC.KeepAlive(this);
            return true;
        }

        /// <summary>
        /// Lists distinct stem columns as (name, code) pairs, in first-seen order, from the numeric
        /// properties of attached parts; name, model, code, sub code and stem code keys are
        /// skipped. The name is the display name of Parts.key, or the key itself, with the unit
        /// appended in brackets, so key Flow with unit m3/h gives Flow[m3/h].
        /// </summary>
        private List<KeyValuePair<String, String>> GetOutputStemTitleList(Dictionary<uint, DbEntities> selectEntityList)
        {
            String stemName;
            String stemCode = null;

            var stemTitleList = new List<KeyValuePair<String,String>>();

            foreach (var entities in selectEntityList.Values)
            {
                foreach (DbEntity dbEntity in entities)
                {
                    var facilityEntity = dbEntity as FacilityEntity;

                    if (facilityEntity != null && dbEntity.EntityCategoryType == EntityInfo.CategoryTypes.AttachedParts)
                    {
                        foreach (var key in facilityEntity.GetPropertyKeys())
                        {
                            if (key == "名称")
                            {
                                continue;
                            }

                            if (key == "型番")
                            {
                                continue;
                            }

                            if (key == "PartsCode")
                            {
                                continue;
                            }

                            if (key == "PartsSubCode")
                            {
                                continue;
                            }

                            if (key == "PartsStemCode")
                            {
                                continue;
                            }

                            PartsDataTypes propertytype = facilityEntity.GetPropertyType(key);

                            switch (propertytype)
                            {
                                case PartsDataTypes.DOUBLE:
                                case PartsDataTypes.INT:
                                    var unit = "";
                                    var targetKey = "Parts." + key;
                                    if (Application.PropertyInfos.Contains(targetKey))
                                    {
                                        stemName = Application.PropertyInfos[targetKey].Name;
                                    }
                                    else
                                    {
                                        stemName = key;
                                    }

                                    unit = facilityEntity.GetPropertyUnit(key);
                                    if (!String.IsNullOrEmpty(unit))
                                    {
                                        const String responsUnit = "]";
                                        stemName += "[" + unit + responsUnit;
                                    }

                                    stemCode = "";

                                    facilityEntity.TryGetPropertyStemInfoCode(key, ref stemCode);

                                    var stemTitle = new KeyValuePair<String, String>(stemName, stemCode);

                                    // KeyValuePair equality compares both name and code, so the
                                    // same name with another code becomes a separate column.
                                    if (!stemTitleList.Contains(stemTitle))
                                    {
                                        stemTitleList.Add(new KeyValuePair<String, string>(stemName, stemCode));
                                    }

                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }

            GC.KeepAlive(this);
            return stemTitleList;
        }

        private String GetOutputTitleFirstRowForPartsData(List<KeyValuePair<String, String>> stemTitleList)
        {
            // First header row: the fixed column titles, with the stem code name column titled
            // 機器分類, then a comma and the stem names.
            String[] firstRowTitles = new String[this.GetPartsDataKeyList().Count];

            PropertyIdList partsDataKeyList = this.GetPartsDataKeyList();

            int counter = 0;

            foreach (string id in partsDataKeyList)
            {
                if (id == "Parts.PartsStemCodeName")
                {
                    firstRowTitles[counter] = "機器分類";
                    counter++;
                    continue;
                }

                ValleLia.Tools.PropertyInfo info;
                System.Collections.Specialized.StringCollection ids;

                ids = partsDataKeyList[id];
                info = Application.PropertyInfos.GetInfo(ids[0]);               

                firstRowTitles[counter] = info.Name;
                counter++;
            }

            String[] secondRowTitles = new String[stemTitleList.Count];
            
            for (int i = 0; i < stemTitleList.Count; i++)
            {
                var set = stemTitleList[i];
                secondRowTitles[i] = set.Key;
            }

            var firstHeard = StringConvert.GetCsvString(firstRowTitles);
            var realHeard = StringConvert.GetCsvString(secondRowTitles);
            var outputHeard = firstHeard + "," + realHeard;

            GC.KeepAlive(this);
            return outputHeard;
        }

        private String GetOutputTitleSecondRowForPartsData(List<KeyValuePair<String, String>> stemTitleList)
        {

            // Second header row: one comma per fixed column (12 with the current key list), so the
            // stem codes start under the stem names.
            var secondRowTitlesString = "";

            PropertyIdList partsDataKeyList = this.GetPartsDataKeyList();
            for (int i = 0; i < partsDataKeyList.Count; i++)
            {
                secondRowTitlesString += ",";
            }

            String[] secondRowTitles = new String[stemTitleList.Count];

            for (int i = 0; i < stemTitleList.Count; i++)
            {
                var set = stemTitleList[i];
                secondRowTitles[i] = set.Value;
            }

            var secondRowTitlesString1 = StringConvert.GetCsvString(secondRowTitles);

            var responseHeard = secondRowTitlesString + secondRowTitlesString1;

            GC.KeepAlive(this);
            return responseHeard;
        }

        private List<String> GetPartsDataList(DbEntities dbEntities, List<KeyValuePair<String, String>> stemTitleList)
        {
            // Builds the parts rows for one database. Fixed columns are merged like property rows.
            // The stem values of each GUID are kept separately and appended to rows by the GUID in
            // column 0, so only rows with the same GUID can merge.
            var outputDatas = new Dictionary<String, PropertyExportData>();

            String stemCode = null;

            PropertyIdList keyList = this.GetPartsDataKeyList();

            var output = new Dictionary<String, String>();

            foreach (DbEntity dbEntity in dbEntities)
            {
                var facilityEntity = dbEntity as FacilityEntity;
                if (dbEntity.EntityCategoryType == EntityInfo.CategoryTypes.AttachedParts && facilityEntity != null)
                {
                    // Fixed columns are recorded before the parts item check. A null parts item
                    // returns null for the whole database.
                    this.GetEntitiyDataForPartsData(dbEntity, keyList, outputDatas);

                    if (facilityEntity.GetPartsItem() == null)
                    {
                        GC.KeepAlive(this);
                        return null;
                    }

                    var datasString = new List<String>();

                    foreach (var stemTitle in stemTitleList)
                    {
                        // A stem value is read from Parts.<name>, and for names ending in a
                        // bracket also from Parts.ParameterWithUnit_<name>.
                        var partsKeys = new System.Collections.Specialized.StringCollection();
                       
                        partsKeys.Add("Parts." + stemTitle.Key);
                        if (stemTitle.Key.EndsWith("]"))
                        {
                            var keysetKey = "Parts.ParameterWithUnit_" + stemTitle.Key;
                            if (!partsKeys.Contains(keysetKey))
                            {
                                partsKeys.Add(keysetKey);
                            }
                        }
                        var data = facilityEntity.GetPropertyTextForCSVExport(partsKeys, true);
                        stemCode = "";
                        // The entity's stem code for the column name, or for the name before its
                        // last [ when that lookup fails, must equal the column's code. When the
                        // codes differ and either is non-empty, the value becomes [NULL]. For
                        // column (Flow[m3/h], A1), an entity with code A1 gives its value, one
                        // with B2 gives [NULL], and empty codes on both sides also give the value.
                        var bar = facilityEntity.TryGetPropertyStemInfoCode(stemTitle.Key, ref stemCode);

                        int countSaveBrackets = 0;
                        countSaveBrackets = stemTitle.Key.LastIndexOf('[');
                        
                        if (!bar && countSaveBrackets != -1)
                        {
                            String beforeRealBracketsString = stemTitle.Key.Substring(0, countSaveBrackets);

                            facilityEntity.TryGetPropertyStemInfoCode(beforeRealBracketsString, ref stemCode);
                        }
                        
                        if (stemCode != stemTitle.Value)
                        {
                            if (!String.IsNullOrEmpty(stemTitle.Value) || !String.IsNullOrEmpty(stemCode))
                            {
                                data = "[NULL]";
                            }
                        }
                       
                        datasString.Add(data);
                    }                    

                    var partsTexts = StringConvert.GetCsvString(datasString.ToArray());

                    partsTexts = partsTexts.Replace("\n", " ");

                    // A GUID that was already seen keeps its first stem text, and a warning names
                    // the later entity's ID.
                    if (output.ContainsKey(facilityEntity.GUID))
                    {
                        var ID = facilityEntity.ID;
                        Application.Message.Warning("重複したGUIDの要素が既に出力されているので次の要素のStem仕様属性は出力されませんでした。要素ID=" + ID);
                    }
                    else
                    {
                        output.Add(facilityEntity.GUID, partsTexts);
                    }

                    Application.ProgressBar.PerformStep();
                }
            }

            var datasList = new List<PropertyExportData>();

            foreach (var data in outputDatas.Values)
            {
                datasList.Add(data);
            }

            datasList.Sort();

            var outputTexts = new List<String>();
            for (int i = 0; i < datasList.Count; i++)
            {
                var value = new List<String>();
                for (int j = 0; j < keyList.Count; j++)
                {
                    value.Add(datasList[i].OutData[j]);
                }
                String outText = StringConvert.GetCsvString(value.ToArray());

                const string isolate = ",";
                // Column 0 is the GUID, which selects the stem text for the row.
                outText += isolate + output[datasList[i].OutData[0]];

                int count = datasList[i].Count;
                if (count > 0)
                {
                    for (int j = count; j > 0; j--)
                    {
                        outText = outText.Replace("\n", " ");
                        outputTexts.Add(outText);
                    }
                }
            }
            GC.KeepAlive(this);
            return outputTexts;
        }

        /// <summary>
        /// Reads the fixed parts columns for one entity with PlanMode off, and merges the row into
        /// outputDatas by its joined values. Always returns true.
        /// </summary>
        private bool GetEntitiyDataForPartsData(DbEntity dbEntity, PropertyIdList propertyIdList, Dictionary<String, PropertyExportData> outputDatas)
        {
            var result = "";
            var exportDataKey = "";
            var textList = new List<String>();
            var sortKeyList = new List<String>();

            var outputPropertyIDList = dbEntity.GetPropertyIDs();

            var saveMode = Application.PlanMode;
            Application.PlanMode = false;
            /// 出力要素順にプロパティIDを取得していく
            foreach (String key in propertyIdList)
            {

                var keyValue = propertyIdList[key];

                result = "";

                // Only the first pass of the loop is used: the switch reads the whole candidate
                // list and then breaks. An empty list leaves the value empty.
                foreach (var set in keyValue)
                {
                    switch (key)
                    {
                        // The stem code text is split, so Pump[P-01] gives Pump for the name
                        // column and P-01 for the number column. A [NULL] value is passed through
                        // to both.
                        case "Parts.PartsStemCodeName":
                            var nameCheckString = dbEntity.GetPropertyTextForCSVExport(keyValue, true);
                            
                            if (nameCheckString == "[NULL]")
                            {
                                result = nameCheckString;
                            }
                            else
                            {
                                result = nameCheckString.Remove(nameCheckString.LastIndexOf("["));
                            }
                            
                            break;
                        case "Parts.PartsStemCodeNumber":
                            var numberCheckString = dbEntity.GetPropertyTextForCSVExport(keyValue, true);
                            if (numberCheckString == "[NULL]")
                            {
                                result = numberCheckString;
                            }
                            else
                            {
                                numberCheckString = numberCheckString.Remove(numberCheckString.LastIndexOf("]"));
                                result = numberCheckString.Substring(numberCheckString.LastIndexOf("[") + 1);
                            }
                            break;
                        default:
                            result = dbEntity.GetPropertyTextForCSVExport(keyValue, true);
                            break;
                    }
                    
                    break;
                }

                textList.Add(result);
                exportDataKey += result + "_";
                sortKeyList.Add(result);
            }

            // Restores the plan mode that was active before the column loop.
            Application.PlanMode = saveMode;

            if (outputDatas.ContainsKey(exportDataKey))
            {
                PropertyExportData data = null;

                outputDatas.TryGetValue(exportDataKey, out data);

                data.Count += 1;
            }
            else
            {
                var data = new PropertyExportData();

                data.OutData = textList;
                data.SortKey = sortKeyList;
                data.Count = 1;

                outputDatas.Add(exportDataKey, data);
            }
            GC.KeepAlive(this);
            return true;
        }

        private PropertyIdList GetPartsDataKeyList()
        {
            // Fixed parts columns in order. GUID must stay first, because GetPartsDataList reads
            // it from OutData[0]. The stem code is listed twice so it can be split into a name and
            // a number.
            var propertyIdList = new PropertyIdList();

            System.Collections.Specialized.StringCollection keyCollectionPropertyIdList;
            
            keyCollectionPropertyIdList = Application.PropertyInfos.GetSameIDs("Identification.GUID");
            propertyIdList.Add("Identification.GUID", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = Application.PropertyInfos.GetSameIDs("Route.BaseFloorName");
            propertyIdList.Add("Route.BaseFloorName", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = new System.Collections.Specialized.StringCollection(); 
            // The room column uses one literal dependent-zone ID rather than IDs from GetSameIDs.
            keyCollectionPropertyIdList.Add("Zone.DependZoneProperty____ROOM___");            
            propertyIdList.Add("Zone.DependZoneProperty____ROOM___", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = Application.PropertyInfos.GetSameIDs("Parts.PartsCode");
            propertyIdList.Add("Parts.PartsCode", keyCollectionPropertyIdList);
           
            keyCollectionPropertyIdList = Application.PropertyInfos.GetSameIDs("Parts.PartsSubCode");
            propertyIdList.Add("Parts.PartsSubCode", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = Application.PropertyInfos.GetSameIDs("Aggregate.AggregateGroup1");
            propertyIdList.Add("Aggregate.AggregateGroup1", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = Application.PropertyInfos.GetSameIDs("Aggregate.AggregateGroup2");
            propertyIdList.Add("Aggregate.AggregateGroup2", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = Application.PropertyInfos.GetSameIDs("Aggregate.AggregateGroup3");
            propertyIdList.Add("Aggregate.AggregateGroup3", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = Application.PropertyInfos.GetSameIDs("Parts.CellNameKey");
            propertyIdList.Add("Parts.CellNameKey", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = Application.PropertyInfos.GetSameIDs("Parts.CellPartsNo");
            propertyIdList.Add("Parts.CellPartsNo", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = Application.PropertyInfos.GetSameIDs("Parts.PartsStemCode");
            propertyIdList.Add("Parts.PartsStemCodeName", keyCollectionPropertyIdList);

            keyCollectionPropertyIdList = Application.PropertyInfos.GetSameIDs("Parts.PartsStemCode");
            propertyIdList.Add("Parts.PartsStemCodeNumber", keyCollectionPropertyIdList);

            GC.KeepAlive(this);
            return propertyIdList;
        }
        #endregion
    }
}
