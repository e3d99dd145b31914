/*
 * Lets the user pick an .xls file in a dialog and then place a table entity at a chosen point,
 * filling its cells from the rows, cells, styles, column widths and row heights held in the
 * ExcelXmlSpreadsheet reader. OnStart runs OpenExcel first and ends the command if it fails;
 * otherwise point selection begins. While the cursor moves, CreateChart builds a preview table in
 * the shared entity field. A confirmed point validates the table and either commits it with
 * FlushUpdateEntities or cancels it. A null entity means no edit is pending, so every cancel path
 * clears it after CancelUpdateEntities. CreateChart fills cell contents only when it creates the
 * entity; later calls only move it.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using ValleLia.Commands;
using ValleLia.Forms.Controls;
using ValleLia.Entities.General;
using ValleLia.Drawing;
using ValleLia.Drawing.Text;
using ValleLia.Primitives;
using ValleLia.Tools;
using ValleLia.Math;
using static ValleLia.Application;
using ValleLia.Forms;
using Point = ValleLia.Math.Point;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands.General
{
    /// <summary>
    /// Excelの表を取り込むコマンドのクラスです。
    /// </summary>
    public class ExcelImport : Command
    {
        #region フィールド
        private SelectPoint selectPoint;                // 点選択インスタンス
        /// <summary>
        /// Its Format provides the font family, size, spacing, line spacing, bold and italic that
        /// CreateChart copies into the table's default cell text setting.
        /// </summary>
        private TextCreatePanelFormat1 panelFormat;     // 表作成用フォーマットパネルの生成
        //------------
        private Chart entity;                           // 表図形
        /// <summary>
        /// Source of the row, column and style data in CreateChart; it is created once in
        /// OnInitialize and reused for every table placed.
        /// </summary>
        private ExcelXmlSpreadsheet excelXml;           // Excel XMLリーダ
        /// <summary>
        /// Font size in points that SetStyle uses to turn Excel indent levels into millimetre
        /// margins; CreateChart sets it before the per-cell styles are applied.
        /// </summary>
        private double defaultFontSize;                 // ご参考
        #endregion

        #region コンストラクタ
        /// <summary>
        /// インスタンスを生成します。
        /// </summary>
        public ExcelImport()
        {
        }
        #endregion

        #region メソッド

        /// <summary>
        /// コマンドの初期化後に呼び出されます。
        /// </summary>
        /// <param name="cmd">キーワード</param>
        /// <param name="args">引数</param>
        /// <param name="selectEntity">事前カレント図形のオブジェクト</param>
        /// <returns>初期化に成功した場合にtrue、失敗した場合にfalse</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // 事前選択図形オブジェクトはなし
            selectEntity.Clear();

            //---------------------------
            // レイヤパネルを生成する。
            //---------------------------
            this.AddLayerPanel(LayerPanelValueType.表, "表");

            //---------------------------
            // デザインパネルを生成する。
            //---------------------------
            // オブジェクトスナップと図形描画補助
            this.AddDesignPanel(DesignPanelValueType.表, true, true,  true,  false, true);
            // パネルを生成する
            this.panelFormat = new TextCreatePanelFormat1(TextCreatePanelFormat1.TextFormatTypes.Text, this);
            // パネルを登録する。
            this.AddPanel(this.panelFormat, 20);

            this.excelXml = new ExcelXmlSpreadsheet();

            // Single-point selector; OnStart installs it as SelectItem, and its first point
            // becomes the table's base point.
            this.selectPoint = new SelectPoint();
            return true;
        }

        /// <summary>
        /// コマンドの開始直前に呼び出されます。
        /// </summary>
        public override void OnStart()
        {
            // The dialog runs before any point is requested, so cancelling it or failing to open
            // the file ends the command without ever entering point selection.
            if (this.OpenExcel() == false)
            {
                this.CommandEnd();
                return;
            }

            // オペレーションメッセージ
            this.OperationMessage = "表を貼り付ける位置を指定します";
            // 点選択インスタンス
            this.SelectItem = this.selectPoint;
        }

        /// <summary>
        /// コマンドの終了直前に呼び出されます。
        /// </summary>
        public override void OnEnd()
        {
            this.selectPoint.Clear();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// モードの変化前に呼び出されます。
        /// </summary>
        public override void OnModeChanged()
        {
            // 入力はキャンセルする。
            this.selectPoint.Clear();
            // Drops the preview table, if any, so the next point input starts a fresh entity with
            // full content.
            if (this.entity != null)
            {
                // 更新を中断し、編集図形をクリアする。
                this.CancelUpdateEntities();
                this.entity = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// Enterキーが入力された時に呼び出されます。
        /// </summary>
        public override void OnEnter()
        {
            this.CommandEnd();
        }

        /// <summary>
        /// Enter状態のコマンドステータスに設定します。
        /// </summary>
        /// <param name="status">コマンドステータス</param>
        public override void OnEnterStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Backが入力された時に呼び出されます。
        /// </summary>
        public override void OnBack()
        {
            // The reference is cleared first so that no half-placed preview survives; once at
            // least one table has been flushed, Back undoes the last placement, and otherwise it
            // leaves the command.
            this.entity = null;
            if (this.FlushCount > 0)
            {
                this.Undo();
            }
            else
            {
                this.CommandEnd();
            }
        }

        /// <summary>
        /// Back状態のコマンドステータスに設定します。
        /// </summary>
        /// <param name="status">コマンドステータス</param>
        public override void OnBackStatus(CommandStatus status)
        {
            status.Enabled = true;
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 移動スナップポイントが更新された時に呼び出されます。
        /// </summary>
        /// <param name="tempItem">テンポラリの位置・図形</param>
        public override void OnMovePoint(SelectedPoint tempItem)
        {
            // 表図形を移動する。
            this.CreateChart(tempItem);
            this.Invalidate();
        }

        /// <summary>
        /// スナップポイントが移動から解除された時に呼び出されます。
        /// </summary>
        public override void OnLeavePoint()
        {
            if (this.entity != null)
            {
                // 更新を中断し、編集図形をクリアする。
                this.CancelUpdateEntities();
                this.entity = null;
                this.Invalidate();
            }
        }

        /// <summary>
        /// 座標が入力された時に呼び出されます。
        /// </summary>
        public override void OnSelectChangedPoint()
        {
            // A confirmed point exists: the table is built or moved to it, checked, and then
            // committed or rolled back.
            if (this.selectPoint.Count >= 1)
            {
                // 表図形を移動する。
                this.CreateChart(this.selectPoint[0]);

                StringCollection strings = new StringCollection();

                // CheckParameters fills the collection with messages when it fails; those messages
                // are shown to the user and the pending update is cancelled.
                if (this.entity.CheckParameters(strings) == true)
                {
                    this.FlushUpdateEntities();
                }
                else
                {
                    Message.Error(strings);
                    this.CancelUpdateEntities();
                }
                this.Invalidate();
                // 編集図形をクリアする。
                this.entity = null;
                // Clearing both the entity and the selection lets the user place another copy of
                // the table with the next click.
                this.selectPoint.Clear();
            }
            else
            {
                // 表図形を移動する。
                if (this.entity != null)
                {
                    // 更新を中断し、編集図形をクリアする。
                    this.CancelUpdateEntities();
                    this.entity = null;
                    this.Invalidate();
                }
            }
        }

        public override void OnShownContextForm(ContextForm contextForm)
        {
        }

        /// <summary>
        /// Excel XMLの読み込み 
        /// </summary>
        private bool OpenExcel()
        {
            // Key under which Parameters keeps the folder that the dialog opens in.
            string tag = "ExcelImport.LoadFolder";
            System.Windows.Forms.OpenFileDialog dialog = new System.Windows.Forms.OpenFileDialog();
            dialog.InitialDirectory = Parameters.GetDirectory(tag);
            // ファイルのフィルタ（.xls）を追加
            dialog.Filter = "Excelファイル (*.xls)|*.xls";
            // カレントフォルダを指定しないように設定
            dialog.RestoreDirectory = true;
            dialog.Title = "Excelファイルの読み込み";
            // OKボタンが押されなかった場合は終了
            if (ModalDialog.Show(dialog) != System.Windows.Forms.DialogResult.OK)
            {
                GC.KeepAlive(this);
                return false;
            }

            // Any exception from opening the chosen file is treated as a failed open, so OnStart
            // ends the command instead of letting the error propagate.
            try
            {
                var form = ExcelReportCtrl.OpenFile(dialog.FileName);
            }
            catch (Exception)
            {
                return false;
            }

            GC.KeepAlive(this);

            return true;
        }

        /// <summary>
        /// 表図形を生成する。
        /// </summary>
        /// <param name="p1">挿入点</param>
        private void CreateChart(SelectedPoint p1)
        {
            // インスタンスを生成する。
            bool add = true;
            // The entity exists only while a preview is in progress; creating it here sets add to
            // false, which lets the full table content be built below.
            if (this.entity == null)
            {
                this.entity = (Chart)this.CreateEntity(typeof(Chart));
                add = false;
            }

            // The common mode, layer, orientation and base point are updated on every call, so a
            // preview that already exists just follows the cursor.
            this.entity.SetCommonMode(p1.Layout, p1.Viewport, this.DesignPanel.ModelMode);
            this.entity.LayerID = this.GetLayerID();

            // ベクトル、法線ベクトル
            Viewport viewPort = p1.Viewport;
            // On a sheet viewport the table takes the viewport's direction and normal; on the
            // model screen it uses the X axis and the Z axis.
            if (viewPort != null)
            {
                // 用紙上の場合
                this.entity.Vector = p1.Viewport.Vector.Clone();
                this.entity.Normal = p1.Viewport.Normal.Clone();
            }
            else
            {
                // 画面上の場合
                this.entity.Vector = Point.XVector.Clone();
                this.entity.Normal = Point.ZVector.Clone();
            }
            this.entity.BasePoint = p1.Point.Clone();

            // The entity already held its cells, so the expensive rebuild from the spreadsheet is
            // skipped on each mouse move.
            if (add == true)
            {
                GC.KeepAlive(this);
                return;
            }

            ChartForm form = this.entity.ChartForm;

            // デフォルトスタイルを設定
            form.Scaling = true;
            TextFormatSetting format = this.panelFormat.Format;
            form.DefaultCellStyle.TextSetting = new Setting { Position = Alignment.Top, FamilyName = format.FamilyName, Size = format.TextSize, Magnification = 1, Space = format.Space, LineSpace = format.LineSpace, Italic = format.Italic, Bold = format.Bold };
            form.DefaultCellStyle.AutoBreak = false;

            // 表の範囲の設定
            ExcelXmlSpreadsheet spreadsheet = this.excelXml;
            List<ExcelXmlRow> rows = this.excelXml.Rows;
            // The table size comes from the reader's row count and ColumnCount; the later loops
            // index cells, columns and rows by the same zero-based positions.
            form.CreateChart(rows.Count, spreadsheet.ColumnCount);

            //結合部の保存用
            var joints = new List<ChartCellJoint>();

            // 罫線を消去しておく。
            form.DefaultCellStyle.ClearBorder();

            // デフォルトフォントサイズ
            this.defaultFontSize = 11.0;
            // The "Default" style is applied to the default cell style with isString true. Its
            // indent therefore uses the 11.0 set just above, because defaultFontSize is updated
            // from that style only afterwards.
            if (this.excelXml.Styles.ContainsKey("Default") == true)
            {
                string styleID = "Default";
                var styles = this.excelXml.Styles;
                this.SetStyle(styles[styleID], form.DefaultCellStyle, true);

                double sizeMM = this.excelXml.Styles["Default"].Font.Size;
                this.defaultFontSize = sizeMM;
                // If Font.Size is zero or negative, the size falls back to 11 points.
                if (sizeMM <= 0)
                {
                    // 設定がない場合11ポイントにしておく
                    this.defaultFontSize = 11.0;
                }
            }

            // テキストを設定
            for (int row = 0; row < this.excelXml.Rows.Count; row++)
            {
                // Null rows and null cells are skipped and keep the default style. Each present
                // cell gets its text and, if it is merged, a joint record.
                if (this.excelXml.Rows[row] != null)
                {
                    for (int column = 0; column < this.excelXml.Rows[row].Cells.Count; column++)
                    {
                        ExcelXmlCell ExcelCell = this.excelXml.Rows[row].Cells[column];
                        {
                            if (ExcelCell != null)
                            {
                                string text = ExcelCell.StringData;
                                form.get_Cells(row, column).Text = text;

                                //結合している場合
                                if ((ExcelCell.MergeAcross != 0) || (ExcelCell.MergeDown != 0))
                                {
                                    // MergeAcross and MergeDown count extra cells, so 1 is added
                                    // to each: MergeAcross 2 with MergeDown 1 gives a joint 2 rows
                                    // high and 3 columns wide, anchored at this cell.
                                    var cell = new ChartCellAddress(row, column);
                                    joints.Add(new ChartCellJoint(cell, ExcelCell.MergeDown + 1, ExcelCell.MergeAcross + 1));
                                }

                                //スタイルの登録の有無を調べる
                                string styleID1 = this.excelXml.Rows[row].Cells[column].StyleID;
                                // A cell with a known StyleID gets its own style built from that
                                // Excel style; otherwise it gets a fresh style whose only change
                                // is the text position.
                                if (this.excelXml.Styles.ContainsKey(styleID1) == true)
                                {
                                    form.get_Cells(row, column).CreateStyle();
                                    bool IsString = ExcelCell.IsString;
                                    string styleID = ExcelCell.StyleID;
                                    var style = this.excelXml.Styles;
                                    this.SetStyle(style[styleID], form.get_Cells(row, column).Style, IsString);
                                }
                                else
                                {
                                    // スタイルの登録がない場合
                                    form.get_Cells(row, column).CreateStyle();
                                    Setting textSettig = form.get_Cells(row, column).Style.TextSetting;
                                    // Cells that are not strings are placed right-top and strings
                                    // left-top, the same rule that SetStyle applies when a style
                                    // has no Alignment.
                                    Alignment alignment = ((ExcelCell.IsString == false) ? Alignment.RightTop : Alignment.LeftTop);
                                    textSettig.Position = alignment;
                                    form.get_Cells(row, column).Style.TextSetting = textSettig;
                                }
                            }
                        }
                    }
                }
            }
                        
            // 標準列幅設定がある場合
            double defaultWidth = this.excelXml.DefaultColumnWidth * 0.3527;
            if (defaultWidth == 0.0)
            {
                defaultWidth = 20.0;
            }
            for (int column = 0; column < form.Columns.Count; column++)
            {
                // A column gets its own width only if it is inside the reader's column list, not
                // null and wider than zero; otherwise it takes the default width.
                if ((column < this.excelXml.Columns.Count) && (this.excelXml.Columns[column] != null) && (this.excelXml.Columns[column].Width > 0))
                {
                    double width = this.excelXml.Columns[column].Width * 0.3527;
                    form.Columns.set_Width(column, width);
                }
                else
                {
                    form.Columns.set_Width(column, defaultWidth);
                }
            }

            // 行の高さ
            for(int row=0; row < form.Rows.Count; row++)
            {
                // Rows that are null or have a height of zero or less keep the height the table
                // gave them.
                if(this.excelXml.Rows[row] != null)
                {
                    if(this.excelXml.Rows[row].Height > 0)
                    {
                        double height = this.excelXml.Rows[row].Height * 0.3527;
                        form.Rows.set_Height(row, height);
                    }
                }
            }

            //セルの結合
            for (int count = 0; count < joints.Count; count++)
            {
                // Merging runs after widths and heights are set and after all texts are written,
                // so merged regions cover sized cells whose text is already in place.
                var cell = joints[count].Address;
                form.JointCells(cell, joints[count].RowCount, joints[count].ColumnCount, false);
            }

            //------------------
            // 確定する
            //------------------
            // 図形の値を再計算する。
            form.UpdateDisplayText();
            //高さを調整する
            form.UpdateRowsHeight(false);
            // Display text is recomputed and row heights are updated before the form is assigned
            // back, so the entity shows the final layout.
            this.entity.ChartForm = form;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// スタイルの設定
        /// </summary>
        /// <param name="excelStyle">Excel XMLスタイル</param>
        /// <param name="chartStyle">スタイル</param>
        /// <param name="isString">数値でない場合true</param>
        private void SetStyle(ExcelXmlStyle excelStyle, ChartCellStyle chartStyle, bool isString)
        {
            //---------------------------
            // 罫線スタイル
            //---------------------------
            if (excelStyle.Borders.Count > 0)
            {
                // Existing borders on the cell style are replaced only when the Excel style
                // defines at least one; each key is turned into a ChartBorderType by its name.
                chartStyle.ClearBorder();
                foreach(var type in excelStyle.Borders.Keys)
                {
                    ChartLineStyle borderStyle = new ChartLineStyle();
                    borderStyle.PenPatternNo = excelStyle.Borders[type].PenPatternNo;
                    borderStyle.PenWidthNo = excelStyle.Borders[type].PenWidthNo;
                    chartStyle.SetBorder(StringConvert.ToEnum<ChartBorderType>(type), borderStyle);
                }
            }

            //---------------------------
            // 背景色
            //---------------------------
            ExcelXmlInterior interior = excelStyle.Interior;
            if (interior != null)
            {
                // An interior colour of pure black (0,0,0) is skipped and leaves the background
                // unchanged; any other colour is mapped to an index in Colors by NearIndexOf.
                if (interior.Color.R != 0 || excelStyle.Interior.Color.G != 0 || excelStyle.Interior.Color.B != 0)
                {
                    chartStyle.BackgroundColorNo = (short)this.Colors.NearIndexOf(excelStyle.Interior.Color.R, excelStyle.Interior.Color.G, excelStyle.Interior.Color.B);
                }
            }

            //---------------------------
            // 文字列スタイル
            //---------------------------
            if (excelStyle.Alignment != null)
            {
                //位置
                var setting = chartStyle.TextSetting;
                // AlignmentText is turned into an Alignment value by its name, so its text must
                // match a member name of that enum.
                setting.Position = StringConvert.ToEnum<Alignment>(excelStyle.Alignment.AlignmentText);
                chartStyle.TextSetting = setting;

                //インデント
                var align = excelStyle.Alignment;
                if (align.Indent > 0)
                {
                    //インデントは右寄せ、左寄せで分ける。
                    string right = "Right";

                    // Indent levels are converted using defaultFontSize in millimetres. For
                    // example, indent 2 at 11 points gives 2 × 11 × 0.3527 ≈ 7.76, which is added
                    // to the right margin when AlignmentText contains "Right" and to the left
                    // margin otherwise.
                    if (align.AlignmentText.Contains(right) == true)
                    {
                        //右寄せはオーバーライトの右
                        double indent = excelStyle.Alignment.Indent * (this.defaultFontSize * 0.3527);
                        chartStyle.MarginRight += indent;
                    }
                    else
                    {
                        //その他の場合はオーバーライトの左
                        double marginLeft = excelStyle.Alignment.Indent * (this.defaultFontSize * 0.3527);
                        chartStyle.MarginLeft += marginLeft;
                    }
                }

                //縮小して入力に合わせる
                chartStyle.ShrinkToFit = excelStyle.Alignment.ShrinkToFit;

                //文字列の折り返し
                chartStyle.AutoBreak = excelStyle.Alignment.WrapText;

            }
            else
            {
                //スタイルの登録がない場合
                var setting = chartStyle.TextSetting;
                Alignment alignment = ((isString == false) ? Alignment.RightTop : Alignment.LeftTop);
                setting.Position = alignment;
                chartStyle.TextSetting = setting;
            }

            //---------------------------
            // 文字設定
            //---------------------------
            if (excelStyle.Font != null)
            {
                var setting = chartStyle.TextSetting;
                setting.FamilyName = excelStyle.Font.FontName;

                // A SizeMM of zero keeps the size already in the setting, which comes from the
                // panel format or the default style.
                if (excelStyle.Font.SizeMM != 0)
                {
                    setting.Size = excelStyle.Font.SizeMM;
                }

                setting.Bold = excelStyle.Font.Bold;
                setting.Italic = excelStyle.Font.Italic;
                chartStyle.TextSetting = setting;

                // 文字の色設定
                var excelfont = excelStyle.Font;
				// The text colour is always set when a font is present, black included, unlike the
				// background colour.
				chartStyle.TextColorNo = (short)this.Colors.NearIndexOf(excelfont.Color.R, excelfont.Color.G, excelfont.Color.B);
			}
            GC.KeepAlive(this);
        }
        #endregion
    }
}
