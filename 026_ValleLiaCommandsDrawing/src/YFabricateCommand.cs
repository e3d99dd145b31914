/*
 * Builds fabrication reports from lists of pipe systems, either by filling an Excel template whose
 * cells hold "**" marker texts or by turning header names into CSV field lists.
 * CreateExcelForTemplate finds each marker's cell, writes the title-block values and caller input
 * once, then writes one row per pipe with its front and back joints, inserting rows as the data
 * nears the End marker. Property markers follow PropertyKeyPattern: TryGetPropertyNameFormat
 * splits them, GetPropertyEntityTreeNodes gathers the entity-tree nodes they name, and
 * GetPropertyValues resolves each marker for one pipe. The CSV helpers repeat the Excel column
 * rules field by field and read properties through GetPropertyValues.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Entities.Architecture;
using Point = System.Drawing.Point;
using StringCollection = System.Collections.Specialized.StringCollection;
using Text = ValleLia.Entities.General.Text;

namespace ValleLia.Commands.Drawing
{
    /// <summary>
    /// Report-building command whose public methods are called directly; OnInitialize does no
    /// setup. Apart from the PropertyKeyPattern constant the class declares no fields, so its
    /// methods share no state of their own. Each call works from its arguments, the application
    /// settings and the entities it looks up.
    /// </summary>
    public class YFabricateCommand : Command
    {
        /// <summary>
        /// プロパティキーの書式
        /// "**[フォルダ名][プロパティ名]"と書く
        /// </summary>
        public const string PropertyKeyPattern = @"^\*\*\[(.+)\]\[(.+)\]([0-9]*)$";

        /// <summary>
        /// Constructor
        /// </summary>
        public YFabricateCommand()
        {
        }

        /*====================================================================================*/
        #region // Override members

        /// <summary>
        /// 初期化する
        /// </summary>
        /// <returns></returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            // Returns true without reading cmd, args or selectEntity, so initialization always
            // succeeds.
            return true;
        }
        #endregion

        /*====================================================================================*/
        #region // 製品図テンプレートのExcel

        /// <summary>
        /// Excelファイルの作成(データ挿入用のレイアウトを製品図テンプレートに指定)
        /// </summary>
        /// <param name="ySystematicList">出力する情報</param>
        /// <param name="isSpiralDuct">スパイラルダクトかどうか</param>
        /// <param name="inputData">後から入力した値</param>
        /// <param name="markOffsetX">設備マークのX距離補正</param>
        /// <param name="markOffsetY">設備マークのy距離補正</param>
        /// <param name="tempFileName">テンプレートファイルのファイル名</param>
        /// <param name="sheetName">テンプレートシート名</param>
        /// <returns>ExcelReport</returns>
        public ExcelReportCtrl CreateExcelForTemplate(List<YSystematic> ySystematicList, bool isSpiralDuct, Dictionary<string, string> inputData,
                                                      double markOffsetX, double markOffsetY, string tempFileName, string sheetName, ref EntityTreeNodes entityTreeNodes)
        {
            // Stays null, and is returned as null, when the system list, the sheet name or the
            // template path is missing, or when the template file does not exist.
            ExcelReportCtrl excel = null;
            if ((ySystematicList != null) && !string.IsNullOrEmpty(sheetName) && !string.IsNullOrEmpty(tempFileName) && File.Exists(tempFileName))
            {
                string extension = Path.GetExtension(tempFileName);
                // A template path with no extension cannot be sorted into a write mode, so nothing
                // is opened and null is returned.
                if (string.IsNullOrEmpty(extension))
                {
                    // GC.KeepAlive keeps this command instance reachable up to this point; it has
                    // no effect on the returned value.
                    GC.KeepAlive(this);
                    return (null);
                }
                // Lower-casing lets "REPORT.XLSX" and "report.xlsx" both select Xlsx mode; every
                // other extension, ".xls" included, opens in Normal mode.
                extension = extension.ToLower();
                var mode = ExcelReportVarInsertMode.Normal;
                if (extension == ".xlsx")
                {
                    mode = ExcelReportVarInsertMode.Xlsx;
                }
                // Opens the template and selects the named sheet; every marker lookup and every
                // write below acts on that sheet.
                excel = ExcelReportCtrl.OpenFile(tempFileName, mode);
                excel.SelectSheet(sheetName, "1-999");
                YFabricateJointForSpiralDuct jointSpiral;
                YFabricatePipeForSpiralDuct pipeSpiral;
                Dictionary<string, string> propertyValues;
                Pipe pipe;
                YSystematicForSpiralDuct systematicPipeSpiral;

                // 変数の座標を取得する
                int y1 = excel.GetCellPos("**Start").Y;                   // 開始行
                // The Start and End marker rows bound the pre-formatted data area. Most columns
                // below are written only when their marker's coordinate is non-negative, so the
                // code treats a negative coordinate as a column the template lacks, and a template
                // only needs the markers for the columns it shows.
                int y2 = excel.GetCellPos("**End").Y;                     // 終了行
                int x0 = excel.GetCellPos("**系統名").X;                  // 系統名カラムの横座標
                int x1 = excel.GetCellPos("**系統番号").X;                // 系統番号カラムの横座標
                int x2 = excel.GetCellPos("**長さ(芯々)").X;              // 長さ(芯々)カラムの横座標
                int x3 = excel.GetCellPos("**長さ(芯々・フランジ優先)").X;  // 長さ(芯々・フランジ優先)カラムの横座標
                int x4 = excel.GetCellPos("**長さ(実長)").X;              // 長さ(実長)カラムの横座標
                int x5 = excel.GetCellPos("**個数").X;                    // 個数カラムの横座標
                int x6 = excel.GetCellPos("**配管重量").X;                // 配管重量カラムの横座標
                int x7 = excel.GetCellPos("**単位重量").X;                // 単位重量カラムの横座標
                int x8 = excel.GetCellPos("**管材略号").X;                // 管材略号カラムの横座標
                int x9 = excel.GetCellPos("**管材名称").X;                // 管材名称カラムの横座標
                int x10 = excel.GetCellPos("**口径").X;                   // 口径カラムの横座標
                int x11 = excel.GetCellPos("**サイズ").X;                 // サイズカラムの横座標
                int x12 = excel.GetCellPos("**備考").X;                   // 備考カラムの横座標
                // Kept as a full point because the first usable pipe code is written into the
                // marker cell itself, not into a data row.
                Point x13 = excel.GetCellPos("**管材略号T");              // 管材略号(Tマーク用)の座標
                Point x14 = excel.GetCellPos("**日付");                   // 日付の座標

                // Each joint column pair holds the front column at index 0 and the back column at
                // index 1. This matches m in the joint loop below, where Data[0] is the front
                // joint and Data[1] the back joint.
                int[] x31 = new int[2];
                x31[0] = excel.GetCellPos("**前継手").X;                  // 前継手カラムの横座標
                x31[1] = excel.GetCellPos("**後継手").X;                  // 後継手カラムの横座標

                int[] x30 = new int[2];
                x30[0] = excel.GetCellPos("**前継手マーク").X;            // 前継手マークカラムの横座標
                x30[1] = excel.GetCellPos("**後継手マーク").X;            // 後継手マークカラムの横座標

                int[] x29 = new int[2];
                x29[0] = excel.GetCellPos("**前継手角度").X;              // 前継手角度カラムの横座標
                x29[1] = excel.GetCellPos("**後継手角度").X;              // 後継手角度カラムの横座標

                int[] x15 = new int[2];
                x15[0] = excel.GetCellPos("**前加工方法").X;              // 前加工方法カラムの横座標
                x15[1] = excel.GetCellPos("**後加工方法").X;              // 後加工方法カラムの横座標

                int[] x17 = new int[2];
                x17[0] = excel.GetCellPos("**前継手通称").X;              // 前継手通称カラムの横座標
                x17[1] = excel.GetCellPos("**後継手通称").X;              // 後継手通称カラムの横座標

                int[] x16 = new int[2];
                x16[0] = excel.GetCellPos("**前継手重量").X;              // 前継手重量カラムの横座標
                x16[1] = excel.GetCellPos("**後継手重量").X;              // 後継手重量カラムの横座標

                int[] x19 = new int[2];
                x19[0] = excel.GetCellPos("**前媒介継手").X;              // 前媒介継手カラムの横座標
                x19[1] = excel.GetCellPos("**後媒介継手").X;              // 後媒介継手カラムの横座標

                int[] x242 = new int[2];
                x242[0] = excel.GetCellPos("**前口番号").X;               // 前口番号カラムの横座標
                x242[1] = excel.GetCellPos("**後口番号").X;               // 後口番号カラムの横座標

                int[] x21 = new int[2];
                x21[0] = excel.GetCellPos("**前継手部材名").X;             // 前継手部材名カラムの横座標
                x21[1] = excel.GetCellPos("**後継手部材名").X;             // 後継手部材名カラムの横座標

                int[] x22 = new int[2];
                x22[0] = excel.GetCellPos("**前継手(フランジ優先)").X;     // 前継手(フランジ優先)カラムの横座標
                x22[1] = excel.GetCellPos("**後継手(フランジ優先)").X;     // 後継手(フランジ優先)カラムの横座標

                int[] x232 = new int[2];
                x232[0] = excel.GetCellPos("**前継手マーク(フランジ優先)").X;   // 前継手マークカラム(フランジ優先)の横座標
                x232[1] = excel.GetCellPos("**後継手マーク(フランジ優先)").X;   // 後継手マークカラム(フランジ優先)の横座標

                int[] x24 = new int[2];
                x24[0] = excel.GetCellPos("**前継手サイズ").X;            // 前継手サイズカラムの横座標
                x24[1] = excel.GetCellPos("**後継手サイズ").X;            // 後継手サイズカラムの横座標

                int[] x23 = new int[2];
                x23[0] = excel.GetCellPos("**前継手略号").X;              // 前継手略号カラムの横座標
                x23[1] = excel.GetCellPos("**後継手略号").X;              // 後継手略号カラムの横座標

                int x32 = excel.GetCellPos("**板厚").X;                   // 板厚カラムの横座標
                int[] x33 = new int[2];
                x33[0] = excel.GetCellPos("**前継手板厚").X;              // 前継手板厚カラムの横座標
                x33[1] = excel.GetCellPos("**後継手板厚").X;              // 後継手板厚カラムの横座標


                //========================
                #region 変な定義が入っているので、とりあえず、製品図テンプレートに書くフォーマットが現れたとき位だけ改善

                // 図形があるよ
                ImageList[] imageList = new ImageList[2];
                // Shape images for a side are loaded only when that side has a joint-mark column
                // or a flange-priority mark column. A null list turns off all mark output for that
                // side.
                if ((x30[0] < 0) && (x232[0] < 0))
                {
                    imageList[0] = null;
                }
                else
                {
                    // CreateImageList returns null when reading the bitmap folder throws, which
                    // also turns off marks for this side.
                    imageList[0] = this.CreateImageList("forward");
                }

                // 図形があるよ
                if ((x30[1] < 0) && (x232[1] < 0))
                {
                    imageList[1] = null;
                }
                else
                {
                    imageList[1] = this.CreateImageList("backward");
                }
                #endregion


                //========================
                // ページ変数群を仕入れる
                List<string> pageVarNames = null;

                // スパイラルダクトでは、プロパティ情報は入らない
                // 公開用プログラムでは、プロパティ情報は入らない
                if (isSpiralDuct == false && Info.AcademicOption == false)
                {
                    // ページ変数群を仕入れる
                    pageVarNames = excel.GetPageVarNames();

                    // ページ変数群を含むプロパティの処理を行う
                    entityTreeNodes = this.GetPropertyEntityTreeNodes(pageVarNames);

                    // ページ変数群のループ
                    foreach (string text in pageVarNames)
                    {
                        // 表題欄に直接入力するプロパティかどうか
                        if (this.IsOncePropertyForTemplate(text) == false) continue;

                        // 製品図テンプレートのプロパティを書き込む
                        this.SetOncePropertyTextForPipe(excel, ySystematicList, pageVarNames);
                        // The loop only tests whether any title-block marker exists.
                        // SetOncePropertyTextForPipe writes every such marker in one call, so one
                        // call is enough.
                        break;
                    }
                }

                //========================
                // 後から入力した値を記入する、名前の先頭に「**」を入れる
                foreach (string label in inputData.Keys)
                {
                    // Each caller-supplied value goes to SetString with "**" in front of its key,
                    // so key "A" targets the marker "**A". inputData must not be null because its
                    // keys are enumerated.
                    excel.SetString("**" + label, inputData[label]);
                }

                // 日付に出力する
                if (x14.X >= 0)
                {
                    // Written into the date marker's own cell as year, month and day in Japanese
                    // form without zero padding. Only the marker's column is checked for presence.
                    DateTime date = DateTime.Today;
                    string format = "yyyy年M月d日";
                    excel.SetString(x14.X, x14.Y, date.ToString(format));
                }

                //========================
                // 実長(长さ(実長))の書式設定
                long digits;
                if (isSpiralDuct)
                {
                    // Spiral ducts and other pipes read separate length-digit settings, and both
                    // default to 0.
                    digits = Settings.GetInt32("Fabricate.SpiralDuct.Length.Digits", 0);
                }
                else
                {
                    digits = Settings.GetInt32("Fabricate.Length.Digits", 0);
                }

                int y = y1;
                // Sets a number format on all three length columns for every template row from
                // Start through End, before any data is written.
                while (y <= y2)
                {
                    int[] listx = new int[] { x2, x3, x4 };
                    foreach (int x in listx)
                    {
                        if (x < 0) continue;
                        // Only zero versus nonzero matters. Any nonzero setting, 1 or 3 alike,
                        // gives the length cells one decimal place, and 0 gives whole numbers with
                        // thousands separators.
                        if (digits == 0)
                        {
                            excel.SetFormat(x, y, "#,##0");
                        }
                        else
                        {
                            excel.SetFormat(x, y, "#,##0.0");
                        }
                    }

                    y++;
                }

                //========================
                // Excelに記入
                y = y1;
                // y is a single row counter shared by every system. In the academic build the pipe
                // loop condition stops once y passes y1 + 7, so with y1 = 10 only rows 10 to 17
                // can be filled, separator rows included. isOutputTemplateMark makes sure the
                // title pipe-code mark is written once.
                bool isOutputTemplateMark = false;

                // 配管の出力順に並び替えた系統のループ
                foreach (YSystematic ySystematic in ySystematicList)
                {
                    // スパイラルダクトの機能だけ
                    systematicPipeSpiral = null;
                    pipeSpiral = null;
                    jointSpiral = null;
                    // The cast separates spiral-duct systems, which carry a sub code and per-pipe
                    // output flags, from ordinary systems. The spiral variables are reset to null
                    // first for every system so nothing carries over.
                    systematicPipeSpiral = ySystematic as YSystematicForSpiralDuct;

                    // 出力しない式か
                    if (systematicPipeSpiral == null)
                    {
                        // An ordinary system with Output false is left out entirely and uses no
                        // rows.
                        if (ySystematic.Output == false) continue;
                    }
                    else
                    {
                        // 次つぎ管の場合は、出力しない
                        if (string.IsNullOrEmpty(systematicPipeSpiral.SubCode) == false)
                        {
                            // A spiral-duct system with a sub code obeys its own Output flag. One
                            // without a sub code is filtered pipe by pipe in the loop below
                            // instead.
                            if (systematicPipeSpiral.Output == false) continue;
                        }
                    }

                    // 配管を出力する
                    // 公開用バージョンの出力の数制限
                    for (int i = 0; i < ySystematic.Pipes.Count && (Info.AcademicOption == false || y <= y1 + 7); i++)
                    {
                        // 次つぎ管の場合は、出力しない
                        if (systematicPipeSpiral != null && string.IsNullOrEmpty(systematicPipeSpiral.SubCode) == true)
                        {
                            // For a spiral system without a sub code, a pipe whose spiral entry
                            // has Output false is skipped. An entry that is not a spiral-duct pipe
                            // stays in.
                            YSystematicPipeForSpiralDuct test = systematicPipeSpiral.Pipes[i] as YSystematicPipeForSpiralDuct;
                            if (test != null) if (test.Output == false) continue;
                        }

                        // 配管
                        if (ySystematic.Pipes[i].Number < 0) continue;
                        // A pipe with a negative number, or whose pipe ID is 0, gets no row and
                        // does not advance y.
                        if (ySystematic.Pipes[i].Data.Pipe.ID == 0) continue;

                        // ベンドは出力しない
                        bool bend = false;

                        // スパイラルダクトの場合
                        if (systematicPipeSpiral != null)
                        {
                            // Only spiral-duct pipes are checked for bends, so ordinary systems
                            // never drop a pipe here.
                            bend = systematicPipeSpiral.Pipes[i].Data.Pipe.Bend;
                        }

                        // ベンドは出力しない
                        if (bend == true) continue;

                        // ニップルかどうかを判定する
                        bool nipple = ySystematic.Pipes[i].IsNipple();

                        // 管材略号のテンプレートマーク出力が初めてかどうかを判定する
                        if (isOutputTemplateMark == false)
                        {
                            // 表題欄マークが出力されているかどうか
                            if ((x13.X >= 0) && (x13.Y >= 0))
                            {
                                // ニップルの場合は出力しない
                                if (ySystematic.Pipes[i].Data.Pipe.Code != "NI")
                                {
                                    // The first pipe with a code other than "NI" supplies the
                                    // single value for the title mark cell. The flag then stops
                                    // later pipes from overwriting it.
                                    string mark = ySystematic.Pipes[i].Data.Pipe.Code;
                                    excel.SetValue(x13.X, x13.Y, mark);
                                    isOutputTemplateMark = true;
                                }
                            }

                        }

                        // 行挿入のタイミング
                        if (y >= y2 - 1)
                        {
                            // Once y reaches y2 - 1, RowInsert(y) and RowCopy(y + 1, y) run before
                            // the row is written. y2 is never updated, so after the first
                            // insertion every later row takes this branch too; with y2 = 20, every
                            // row from 19 onward is an inserted one.
                            excel.RowInsert(y);
                            excel.RowCopy(y + 1, y);
                        }

                        // プロパティ情報取得
                        // スパイラルダクトでは、プロパティ情報は入らない
                        if (systematicPipeSpiral == null && pageVarNames != null)
                        {
                            // Per-row properties are read only when page markers were gathered,
                            // which leaves out spiral ducts and the academic build. The pipe is
                            // looked up by its ID and must be a Pipe entity; otherwise the row
                            // gets no property values.
                            pipe = this.FindEntity(ySystematic.Pipes[i].Data.Pipe.ID) as Pipe;
                            if (pipe != null)
                            {
                                // プロパティ情報を仕入れる
                                propertyValues = this.GetPropertyValues(pipe, pageVarNames, entityTreeNodes);
                                // Title-block markers were already written once before the loop,
                                // so they are skipped here. Every other marker found in
                                // propertyValues is written in its marker's column on the current
                                // row y; the marker's own row is not used.
                                if (propertyValues.Count > 0)
                                {
                                    // 製品図テンプレートのプロパティを書き込む
                                    foreach (string text in pageVarNames)
                                    {
                                        // プロパティ名がページプロパティかどうか
                                        if (this.IsOncePropertyForTemplate(text) == true) continue;

                                        string value = null;
                                        // GetPropertyValues stores keys that have trailing digits
                                        // without those digits, so such a marker finds no value
                                        // here and its cell stays empty.
                                        if (propertyValues.TryGetValue(text, out value) == true)
                                        {
                                            Point pageVarPos = excel.GetCellPos(text);
                                            int x = pageVarPos.X;
                                            excel.SetValue(x, y, value);
                                        }
                                    }
                                }
                            }
                        }

                        // 系統名
                        string systematicName = null;
                        // Spiral systems show the name combined with the sub code, and ordinary
                        // systems show the plain name.
                        if (systematicPipeSpiral == null)
                        {
                            systematicName = ySystematic.Name;
                        }
                        else
                        {
                            // タグ名

                            systematicName = systematicPipeSpiral.NameAndSubCode;
                        }
                        excel.SetValue(x0, y, systematicName);

                        // 系統番号
                        short number1 = ySystematic.Pipes[i].Number;
                        excel.SetValue(x1, y, number1);

                        // 個数
                        excel.SetValue(x5, y, ySystematic.Pipes[i].Count);

                        // 備考
                        if (x12 >= 0)
                        {
                            // x12カラムに可変長書き込みに関して
                            // 管材略号ニップル、備考ニップルは同じ意味なので、管材略号カラムが無い場合は、「x12」にニップルと書いて終わり
                            // 管材略号カラムがあり、備考欄にニップルと書かれている場合は、「,(カンマ)」を付ける

                            if ((x8 < 0) && ySystematic.Pipes[i].IsNipple())
                            {
                                // 備考にニップルと入力されていないかどうか
                                if (string.IsNullOrEmpty(ySystematic.Pipes[i].Note) == true)
                                {
                                    // With no pipe-code column, a nipple is marked in the note
                                    // instead. An empty note becomes the nipple word alone, and a
                                    // note "X" becomes that word, a comma and "X".
                                    excel.SetValue(x12, y, "ニップル");
                                }
                                else
                                {
                                    string note = ySystematic.Pipes[i].Note;
                                    excel.SetValue(x12, y, "ニップル" + "," + note);
                                }
                            }
                            else
                            {
                                // When a pipe-code column exists, or the pipe is not a nipple, the
                                // note is copied unchanged.
                                excel.SetValue(x12, y, ySystematic.Pipes[i].Note);
                            }
                        }

                        // 長さ(芯心)
                        if (x2 >= 0 && nipple == false)
                        {
                            // Nipples get no length values at all. The academic build writes a
                            // placeholder in place of each length; other builds write the pipe
                            // data's length as a number.
                            if (Info.AcademicOption == true) excel.SetValue(x2, y, "×××");
                            else
                            {
                                double v2 = ySystematic.Pipes[i].Data.Pipe.LengthCenterLines;
                                excel.SetValue(x2, y, v2);
                            }
                        }

                        // 長さ(芯心・フランジ優先)
                        if (x3 >= 0 && nipple == false)
                        {
                            if (Info.AcademicOption == true) excel.SetValue(x3, y, "×××");
                            else
                            {
                                double v3 = ySystematic.Pipes[i].Data.Pipe.LengthCenterLinesToFlange;
                                excel.SetValue(x3, y, v3);
                            }
                        }

                        // 長さ(実長)
                        if (x4 >= 0 && nipple == false)
                        {
                            if (Info.AcademicOption == true) excel.SetValue(x4, y, "×××");
                            else
                            {
                                double v4 = ySystematic.Pipes[i].Data.Pipe.LengthRealLines;
                                excel.SetValue(x4, y, v4);
                            }
                        }

                        // 板厚
                        if (x32 >= 0)
                        {
                            // The null-conditional cast yields null when the entry is not a
                            // YSystematicPipe or its pipe is not a spiral-duct pipe. In both cases
                            // the thickness cell stays empty.
                            pipeSpiral = (ySystematic.Pipes[i] as YSystematicPipe)?.Data.Pipe as YFabricatePipeForSpiralDuct;
                            if (pipeSpiral != null)
                            {
                                double thickness = pipeSpiral.Thickness;
                                // A thickness of -1 also leaves the cell empty.
                                if (thickness != -1)
                                {
                                    excel.SetValue(x32, y, thickness);
                                }
                            }
                        }

                        // 配管重量
                        if (x6 >= 0)
                        {
                            excel.SetValue(x6, y, ySystematic.Pipes[i].Data.Pipe.WeightKg);
                        }

                        // 単位重量
                        if (x7 >= 0)
                        {
                            excel.SetValue(x7, y, ySystematic.Pipes[i].Data.Pipe.WeighRatio);
                        }

                        // 管材略号
                        if (x8 >= 0)
                        {
                            excel.SetValue(x8, y, ySystematic.Pipes[i].Data.Pipe.Code);
                        }

                        // 管材名称
                        if (x9 >= 0)
                        {
                            excel.SetValue(x9, y, ySystematic.Pipes[i].Data.Pipe.Name);
                        }

                        // 口径
                        if (x10 >= 0)
                        {
                            // The bore and size columns both receive Pipe.Size, so a template
                            // showing both gets the same number twice.
                            double diameter = ySystematic.Pipes[i].Data.Pipe.Size;
                            excel.SetValue(x10, y, diameter);
                        }

                        // サイズ
                        if (x11 >= 0)
                        {
                            double size = ySystematic.Pipes[i].Data.Pipe.Size;
                            excel.SetValue(x11, y, size);
                        }

                        // 前後の継手のループ
                        int m = 0;
                        // Runs exactly twice. m = 0 fills the front-joint columns from Data[0],
                        // and m = 1 fills the back-joint columns from Data[1], using index m into
                        // each column pair.
                        do
                        {
                            // 現継手
                            YFabricateJoint t = ySystematic.Pipes[i].Data[m];

                            // 前継手記号 後継手記号 前継手通称 後継手通称 前継手名称 後継手名称 前継手重量 後継手重量
                            // 前継手加工方法 後継手加工方法 前接合口 後接合口 前媒介継手 後媒介継手 前継手角度 後継手角度

                            // 記号
                            if (x31[m] >= 0)
                            {
                                // 梱包材でなければ、
                                if (t.IsPacking() == false)
                                {
                                    // Packing joints leave the joint-name column empty.
                                    excel.SetValue(x31[m], y, t.Name);
                                }
                            }

                            // フランジ優先
                            if (x22[m] >= 0)
                            {
                                // 前継手
                                if (m == 0)
                                {
                                    // The front side writes the Name of its flange-priority joint,
                                    // while the back side writes JointPriorFlangeWithJointName.
                                    // The CSV export makes the same split.
                                    string name = ySystematic.Pipes[i].Data[0].JointPriorFlange.Name;
                                    excel.SetValue(x22[0], y, name);
                                }
                                else
                                {
                                    int x = x22[m];
                                    excel.SetValue(x, y, ySystematic.Pipes[i].Data[m].JointPriorFlangeWithJointName);
                                }
                            }

                            // 角度
                            if (x29[m] >= 0)
                            {
                                double angle1 = ySystematic.Pipes[i].Data[m].Angle;
                                int x = x29[m];
                                // The angle goes through Calc.Round with 1 as its second argument
                                // before being written; the CSV export rounds the same way.
                                excel.SetValue(x, y, Calc.Round(angle1, 1));
                            }

                            // 加工方法
                            if (x15[m] >= 0)
                            {
                                // ニップルは出力しない
                                if (nipple == false)
                                {
                                    //追継手は検索して見つけたら、ID文字列を加工方法に書く
                                    string pm;
                                    // If the joint has follow joints, the processing method of the
                                    // last one is used; with three follow joints, index 2 is read.
                                    // Otherwise the joint's own method is used.
                                    if (ySystematic.Pipes[i].Data[m].FollowJoints != null &&
                                        ySystematic.Pipes[i].Data[m].FollowJoints.Count > 0)
                                    {
                                        int index = ySystematic.Pipes[i].Data[m].FollowJoints.Count - 1;
                                        pm = ySystematic.Pipes[i].Data[m].FollowJoints[index].ProcessingMethod;
                                    }
                                    else
                                    {
                                        pm = ySystematic.Pipes[i].Data[m].ProcessingMethod;
                                    }
                                    const string originalText = "ChainedProcessingMethod.Pipe";
                                    // The raw method value is mapped to a display name through the
                                    // ChainedProcessingMethod.Pipe value list. When no name comes
                                    // back, the raw value itself is written.
                                    string text = Application.ValueLists[originalText].get_NameOfValue(pm);
                                    if (string.IsNullOrEmpty(text))
                                    {
                                        if (pm == "切放し")
                                        {
                                            text = "切放し";
                                        }
                                        else
                                        {
                                            text = pm;
                                        }
                                    }
                                    excel.SetValue(x15[m], y, text);
                                }
                            }

                            // 通称
                            if (x17[m] >= 0)
                            {
                                string jointName = ySystematic.Pipes[i].Data[m].JointName;
                                excel.SetValue(x17[m], y, jointName);
                            }

                            // 重量
                            if (x16[m] >= 0)
                            {
                                double value = ySystematic.Pipes[i].Data[m].Weight;
                                excel.SetValue(x16[m], y, value);
                            }

                            // 媒介継手
                            if (x19[m] >= 0)
                            {
                                int x = x19[m];
                                // All follow-joint names come from one GetFollowJointsNames call
                                // and go into a single cell.
                                excel.SetValue(x, y, ySystematic.Pipes[i].Data[m].GetFollowJointsNames());
                            }

                            // 口番号
                            if (x242[m] >= 0)
                            {
                                short number = ySystematic.Pipes[i].Data[m].PortNo;
                                excel.SetValue(x242[m], y, number);
                            }

                            // 部材名称
                            if (x21[m] >= 0)
                            {
                                string value = ySystematic.Pipes[i].Data[m].LongName;
                                excel.SetValue(x21[m], y, value);
                            }

                            // サイズ
                            if (x24[m] >= 0)
                            {
                                string size = ySystematic.Pipes[i].Data[m].Size;
                                excel.SetValue(x24[m], y, size);
                            }

                            // 略号
                            if (x23[m] >= 0)
                            {
                                string code = ySystematic.Pipes[i].Data[m].Code;
                                excel.SetValue(x23[m], y, code);
                            }

                            // 板厚
                            if (x33[m] >= 0)
                            {
                                // Only spiral-duct joints carry a thickness. Other joint types and
                                // the value -1 leave the cell empty.
                                jointSpiral = ySystematic.Pipes[i].Data[m] as YFabricateJointForSpiralDuct;
                                if (jointSpiral != null)
                                {
                                    double thickness = jointSpiral.Thickness;
                                    if (thickness != -1)
                                    {
                                        excel.SetValue(x33[m], y, thickness);
                                    }
                                }
                            }

                            // 形状図マーク
                            t = ySystematic.Pipes[i].Data[m];
                            // Two passes per side. The first draws this joint's shape in the
                            // joint-mark column, and the second moves to the flange-priority mark
                            // column and that joint's JointPriorFlange, so one side can show two
                            // marks.
                            int x30AndX232 = x30[m];
                            int pass = 2;
                            do
                            {
                                // 図を表示するカラムがあり、図が設定されていたら
                                if ((x30AndX232 >= 0) && (t.ShapeType != null) && (imageList[m] != null))
                                {
                                    string shapeText;
                                    // Some shapes have a second image chosen by port number. A T
                                    // joint with PortNo above 2 uses "T2", while RS, YS and CV use
                                    // their "2" variant only when PortNo is exactly 2. So T with
                                    // port 3 gives "T2" and RS with port 3 gives "RS"; any other
                                    // shape type is used as its key unchanged.
                                    if (t.ShapeType == "T")
                                    {
                                        if (t.PortNo > 2)
                                        {
                                            shapeText = "T2";
                                        }
                                        else
                                        {
                                            shapeText = "T";
                                        }
                                    }
                                    else if (t.ShapeType == "RS")
                                    {
                                        if (t.PortNo == 2)
                                        {
                                            shapeText = "RS2";
                                        }
                                        else
                                        {
                                            shapeText = "RS";
                                        }
                                    }
                                    else if (t.ShapeType == "YS")
                                    {
                                        if (t.PortNo == 2)
                                        {
                                            shapeText = "YS2";
                                        }
                                        else
                                        {
                                            shapeText = "YS";
                                        }
                                    }
                                    else if (t.ShapeType == "CV")
                                    {
                                        if (t.PortNo == 2)
                                        {
                                            shapeText = "CV2";
                                        }
                                        else
                                        {
                                            shapeText = "CV";
                                        }
                                    }
                                    else
                                    {
                                        shapeText = t.ShapeType;
                                    }

                                    // Images are looked up by shape key in this side's list, whose
                                    // keys are the bitmap file names loaded by CreateImageList.
                                    if (imageList[m].Images.ContainsKey(shapeText))
                                    {
                                        excel.SetImage(x30AndX232, y, imageList[m].Images[shapeText], markOffsetX, markOffsetY);
                                    }
                                    else
                                    {
                                        // A key missing from the folder falls back to
                                        // CreateLargeIconBitmap. A bitmap it returns is cached
                                        // under the key in both side lists, so later rows on
                                        // either side find it. A null result writes the key as
                                        // text instead.
                                        Bitmap image = this.CreateLargeIconBitmap(shapeText);
                                        if (image != null)
                                        {
                                            if (imageList[0] != null) imageList[0].Images.Add(shapeText, image);
                                            if (imageList[1] != null) imageList[1].Images.Add(shapeText, image);
                                            excel.SetImage(x30AndX232, y, image, markOffsetX, markOffsetY);
                                        }

                                        else
                                        {
                                            excel.SetValue(x30AndX232, y, shapeText);
                                        }
                                    }
                                }


                                // 後の記入
                                x30AndX232 = x232[m];
                                t = t.JointPriorFlange;
                            } while (--pass > 0);

                        } while (++m < 2);
                        // Advances to the next row after each written pipe; skipped pipes leave y
                        // unchanged.
                        y++; // 挿入が行われない場合のチェック用
                    }
                    // 最後の配管を出力した後に
                    if (y >= y2 - 1)
                    {
                        // The same insertion check runs after a system's last pipe, before the
                        // separator row is added below.
                        excel.RowInsert(y);
                        excel.RowCopy(y + 1, y);
                    }

                    // Spiral-duct reports leave no blank row between systems. Other reports
                    // advance y once more, which leaves one empty row after each system.
                    if (isSpiralDuct == true) continue;

                    // 挿入が行われない場合のチェック用
                    y++;
                }
                GC.KeepAlive(this);
            }
            // The report is returned without being saved or closed here. It is null when the early
            // checks failed.
            return (excel);
        }

        /// <summary>
        /// Excelファイルの作成(データ挿入用のレイアウトを製品図テンプレートに指定)
        /// </summary>
        /// <param name="systematics">出力する情報</param>
        /// <param name="inputData">後から入力した値</param>
        /// <param name="markOffsetX">設備マークのX距離補正</param>
        /// <param name="markOffsetY">設備マークのy距離補正</param>
        /// <param name="tempFileName">テンプレートファイルのファイル名</param>
        /// <param name="sheetName">テンプレートシート名</param>
        /// <returns>ExcelReport</returns>
        public ExcelReportCtrl CreateExcelForTemplate(YSystematics systematics, Dictionary<string, string> inputData,
                                                      double markOffsetX, double markOffsetY, string tempFileName, string sheetName, ref EntityTreeNodes entityTreeNodes)
        {
            // A null collection returns null. Otherwise its list and its spiral flag go to the
            // list-based overload, which does all the work and can also return null.
            if (systematics == null) return null;
            ExcelReportCtrl excel = this.CreateExcelForTemplate(systematics.ToList(), systematics.IsSpiralDuct, inputData,
                                                                markOffsetX, markOffsetY, tempFileName, sheetName, ref entityTreeNodes);
            GC.KeepAlive(this);
            return (excel);
        }

        /// <summary>
        /// Excel出力のモード
        /// </summary>
        // ReSharper disable once InconsistentNaming
        public enum ExportModesForSpiralDuct : int
        {
            /// <summary>
            /// プレハブ一覧
            /// </summary>
            PrefabList = 0,

            /// <summary>
            /// 直管一覧
            /// </summary>
            StraightList,

            /// <summary>
            /// 継手一覧
            /// </summary>
            JointList,

            /// <summary>
            /// フレキシブル管
            /// </summary>
            FlexibleList,
        }

        #endregion

        /*====================================================================================*/
        #region // CSV出力

        /// <summary>
        /// 共通ペア部分を追加する
        /// </summary>
        /// <param name="header">出力するための情報</param>
        /// <param name="systematicName">系統名</param>
        /// <param name="systematicPipe">系統配管情報</param>
        /// <returns>CSV出力された文字列のリスト</returns>
        public List<string> ExportCSVCommon(List<string> header, string systematicName, YSystematicPipe systematicPipe)
        {
            // 変数の宣言
            List<string> pipeData = new List<string>();
            // Holds the processing method chosen for the front or back joint before it is mapped
            // to a display name.
            string mark;

            // 板厚表示用
            double thickness;
            YFabricatePipeForSpiralDuct pipeSpiral;
            YFabricateJointForSpiralDuct jointSpiral;

            // ペア部分を作成
            foreach (string item in header)
            {
                // Each header name handled below adds one field, except "管材略号T" for an "NI" pipe,
                // which adds none. Names not listed also add nothing, so the result can be shorter
                // than the header.
                switch (item)
                {
                    case "系統名":
                        pipeData.Add(systematicName);
                        break;
                    case "系統番号":
                        // Numbers go through Convert.ToString, which formats them with the current
                        // culture.
                        string number = Convert.ToString(systematicPipe.Number);
                        pipeData.Add(number);
                        break;
                    case "長さ(芯々)":
                        // 公開用バージョンの場合は×××を代入
                        if (Info.AcademicOption == true) pipeData.Add("×××");
                        else
                        {
                            // Lengths are written unformatted here. The Excel export instead
                            // applies the digit setting as a cell number format.
                            string length1 = Convert.ToString(systematicPipe.Data.Pipe.LengthCenterLines);
                            pipeData.Add(length1);
                        }
                        break;
                    case "長さ(芯々・フランジ優先)":
                        // 公開用バージョンの場合は×××を代入
                        if (Info.AcademicOption == true) pipeData.Add("×××");
                        else
                        {
                            string length2 = Convert.ToString(systematicPipe.Data.Pipe.LengthCenterLinesToFlange);
                            pipeData.Add(length2);
                        }
                        break;
                    case "長さ(実長)":
                        // 公開用バージョンの場合は×××を代入
                        if (Info.AcademicOption == true) pipeData.Add("×××");
                        else
                        {
                            string length3 = Convert.ToString(systematicPipe.Data.Pipe.LengthRealLines);
                            pipeData.Add(length3);
                        }
                        break;
                    case "個数":
                        string count = Convert.ToString(systematicPipe.Count);
                        pipeData.Add(count);
                        break;
                    case "配管重量":
                        string weight1 = Convert.ToString(systematicPipe.Data.Pipe.WeightKg);
                        pipeData.Add(weight1);
                        break;
                    case "単位重量":
                        string weight2 = Convert.ToString(systematicPipe.Data.Pipe.WeighRatio);
                        pipeData.Add(weight2);
                        break;
                    case "管材略号":
                        pipeData.Add(systematicPipe.Data.Pipe.Code);
                        break;
                    case "管材名称":
                        pipeData.Add(systematicPipe.Data.Pipe.Name);
                        break;
                    case "口径":
                        // As in the Excel export, the bore and size fields both come from
                        // Pipe.Size.
                        double diameter = systematicPipe.Data.Pipe.Size;
                        string size1 = Convert.ToString(diameter);
                        pipeData.Add(size1);
                        break;
                    case "サイズ":
                        double size = systematicPipe.Data.Pipe.Size;
                        string size2 = Convert.ToString(size);
                        pipeData.Add(size2);
                        break;
                    case "備考":
                        // 管材略号ニップル、備考ニップルは同じ意味なので、管材略号カラムが無い場合は、備考にニップルと書いて終わり
                        // 備考欄に入力がある場合は、「,(カンマ)」を付ける

                        // 管材略号のあるなしを判定する
                        bool isCodeFormat = false;
                        // Checks whether the header also names the pipe-code column, mirroring the
                        // Excel export's test of its pipe-code marker.
                        foreach (var element in header)
                        {
                            if (element == "管材略号")
                            {
                                isCodeFormat = true;
                            }
                        }

                        if (isCodeFormat == false && systematicPipe.IsNipple())
                        {
                            // 備考に入力されていないかどうか
                            if (string.IsNullOrEmpty(systematicPipe.Note))
                            {
                                pipeData.Add("ニップル");
                            }
                            else
                            {
                                string memo = systematicPipe.Note;
                                pipeData.Add("ニップル" + "," + memo);
                            }
                        }
                        else
                        {
                            pipeData.Add(systematicPipe.Note);
                        }
                        break;
                    case "管材略号T":
                        // ニップルの場合は出力しない
                        if (systematicPipe.Data.Pipe.Code != "NI")
                        {
                            // An "NI" pipe adds no field at all for this column.
                            pipeData.Add(systematicPipe.Data.Pipe.Code);
                        }
                        break;
                    case "日付":
                        DateTime date = DateTime.Today;
                        // Same date form as the Excel export: year, month and day without zero
                        // padding.
                        pipeData.Add(date.ToString("yyyy年M月d日"));
                        break;
                    case "前継手":
                        pipeData.Add(systematicPipe.Data[0].Name);
                        break;
                    case "前継手角度":
                        // Rounded with Calc.Round exactly as in the Excel joint-angle column.
                        double angle = Calc.Round(systematicPipe.Data[0].Angle, 1);
                        pipeData.Add(Convert.ToString(angle));
                        break;
                    case "前加工方法":
                        //追継手は検索して見つけたら、ID文字列を加工方法に書く
                        if (systematicPipe.Data[0].FollowJoints != null &&
                            systematicPipe.Data[0].FollowJoints.Count > 0)
                        {
                            // With follow joints present, the last one's processing method is
                            // used, for example index 2 of three.
                            int index = systematicPipe.Data[0].FollowJoints.Count - 1;
                            mark = systematicPipe.Data[0].FollowJoints[index].ProcessingMethod;
                        }
                        else
                        {
                            mark = systematicPipe.Data[0].ProcessingMethod;
                        }

                        var announcement1 = "ChainedProcessingMethod.Pipe";
                        // Same display-name lookup as the Excel export; an empty result falls back
                        // to the raw method value.
                        string data1 = Application.ValueLists[announcement1].get_NameOfValue(mark);
                        if (string.IsNullOrEmpty(data1))
                        {
                            if (mark == "切放し")
                            {
                                data1 = "切放し";
                            }
                            else
                            {
                                data1 = mark;
                            }
                        }
                        pipeData.Add(data1);
                        break;
                    case "前継手通称":
                        pipeData.Add(systematicPipe.Data[0].JointName);
                        break;
                    case "前継手重量":
                        double weight = systematicPipe.Data[0].Weight;
                        pipeData.Add(Convert.ToString(weight));
                        break;
                    case "前媒介継手":
                        pipeData.Add(systematicPipe.Data[0].GetFollowJointsNames());
                        break;
                    case "前口番号":
                        short portNo = systematicPipe.Data[0].PortNo;
                        pipeData.Add(Convert.ToString(portNo));
                        break;
                    case "前継手部材名":
                        pipeData.Add(systematicPipe.Data[0].LongName);
                        break;
                    case "前継手(フランジ優先)":
                        // The front side uses the flange-priority joint's Name, and the back side
                        // below uses JointPriorFlangeWithJointName, matching the Excel export.
                        pipeData.Add(systematicPipe.Data[0].JointPriorFlange.Name);
                        break;
                    case "前継手サイズ":
                        pipeData.Add(systematicPipe.Data[0].Size);
                        break;
                    case "前継手略号":
                        pipeData.Add(systematicPipe.Data[0].Code);
                        break;
                    case "前継手板厚":
                        // Front-joint thickness is read only from spiral-duct joints.
                        jointSpiral = systematicPipe.Data[0] as YFabricateJointForSpiralDuct;
                        if (jointSpiral != null)
                        {
                            thickness = jointSpiral.Thickness;
                            // -1 produces an empty field, as does a joint that is not a
                            // spiral-duct joint, so later fields stay aligned with the header.
                            if (thickness != -1)
                            {
                                string output = Convert.ToString(thickness);
                                pipeData.Add(output);
                            }
                            else
                            {
                                pipeData.Add("");
                            }
                        }
                        else
                        {
                            pipeData.Add("");
                        }
                        break;
                    case "後継手":
                        pipeData.Add(systematicPipe.Data[1].Name);
                        break;
                    case "後継手角度":
                        double angle2 = Calc.Round(systematicPipe.Data[1].Angle, 1);
                        pipeData.Add(Convert.ToString(angle2));
                        break;
                    case "後加工方法":
                        //追継手は検索して見つけたら、ID文字列を加工方法に書く
                        if (systematicPipe.Data[1].FollowJoints != null &&
                            systematicPipe.Data[1].FollowJoints.Count > 0)
                        {
                            int index = systematicPipe.Data[1].FollowJoints.Count - 1;
                            mark = systematicPipe.Data[1].FollowJoints[index].ProcessingMethod;
                        }
                        else
                        {
                            mark = systematicPipe.Data[1].ProcessingMethod;
                        }

                        var announcement2 = "ChainedProcessingMethod.Pipe";
                        string data2 = Application.ValueLists[announcement2].get_NameOfValue(mark);
                        if (string.IsNullOrEmpty(data2))
                        {
                            if (mark == "切放し")
                            {
                                data2 = "切放し";
                            }
                            else
                            {
                                data2 = mark;
                            }
                        }
                        pipeData.Add(data2);
                        break;
                    case "後継手通称":
                        pipeData.Add(systematicPipe.Data[1].JointName);
                        break;
                    case "後継手重量":
                        double weight3 = systematicPipe.Data[1].Weight;
                        pipeData.Add(Convert.ToString(weight3));
                        break;
                    case "後媒介継手":
                        pipeData.Add(systematicPipe.Data[1].GetFollowJointsNames());
                        break;
                    case "後口番号":
                        short portNo2 = systematicPipe.Data[1].PortNo;
                        pipeData.Add(Convert.ToString(portNo2));
                        break;
                    case "後継手部材名":
                        pipeData.Add(systematicPipe.Data[1].LongName);
                        break;
                    case "後継手(フランジ優先)":
                        pipeData.Add(systematicPipe.Data[1].JointPriorFlangeWithJointName);
                        break;
                    case "後継手サイズ":
                        pipeData.Add(systematicPipe.Data[1].Size);
                        break;
                    case "後継手略号":
                        pipeData.Add(systematicPipe.Data[1].Code);
                        break;
                    case "後継手板厚":
                        // Back-joint thickness follows the same rule: anything but a spiral-duct
                        // joint with a thickness other than -1 adds an empty field.
                        jointSpiral = systematicPipe.Data[1] as YFabricateJointForSpiralDuct;
                        if (jointSpiral != null)
                        {
                            thickness = jointSpiral.Thickness;
                            if (thickness != -1)
                            {
                                string output = Convert.ToString(thickness);
                                pipeData.Add(output);
                            }
                            else
                            {
                                pipeData.Add("");
                            }
                        }
                        else
                        {
                            pipeData.Add("");
                        }
                        break;
                    case "板厚":
                        // Pipe thickness adds an empty field unless the pipe is a spiral-duct pipe
                        // whose thickness is not -1.
                        pipeSpiral = systematicPipe.Data.Pipe as YFabricatePipeForSpiralDuct;
                        if (pipeSpiral != null)
                        {
                            thickness = pipeSpiral.Thickness;
                            if (thickness != -1)
                            {
                                string output = Convert.ToString(thickness);
                                pipeData.Add(output);
                            }
                            else
                            {
                                pipeData.Add("");
                            }
                        }
                        else
                        {
                            pipeData.Add("");
                        }
                        break;
                    // Unknown header names are ignored and add no field.
                    default:
                        break;
                }
            }
            GC.KeepAlive(this);
            return (pipeData);
        }

        /// <summary>
        /// 備考欄の配管行CSV出力にアスタリスクをプロパティ情報を出力する
        /// </summary>
        /// <param name="propertyKeys">プロパティキー</param>
        /// <param name="fabricatePipe">製品図テンプレートの配管</param>
        /// <returns>プロパティCSVの1行分データ</returns>
        public List<string> AddPropertyLineCSV(List<string> propertyKeys, EntityTreeNodes entityTreeNodes, YFabricatePipe fabricatePipe)
        {
            // 変数の宣言
            List<string> propertyData = null;
            Dictionary<string, string> propertyDatas = null;
            string value = null;

            // A fabricate pipe whose ID does not resolve to a Pipe gives an empty list, not one
            // empty field per key.
            var pipe = this.FindEntity(fabricatePipe.ID) as Pipe;
            if (pipe == null) return new List<string>();

            propertyDatas = this.GetPropertyValues(pipe, propertyKeys, entityTreeNodes);
            // No resolved properties also gives an empty list, so callers get zero fields instead
            // of a row of blanks.
            if (propertyDatas.Count == 0)
            {
                GC.KeepAlive(this);
                return new List<string>();
            }

            // From here on the list has exactly one entry per key, in propertyKeys order, with
            // empty strings for keys that have no value.
            propertyData = new List<string>();

            // プロパティキー(順不同)で回る
            foreach (string text1 in propertyKeys)
            {
                value = null;
                // GetPropertyValues stores keys ending in digits without those digits, so such
                // keys end up in the empty branch.
                if (propertyDatas.TryGetValue(text1, out value) == true)
                {
                    // キーが見つかれば値を書く
                    propertyData.Add(propertyDatas[text1]);
                }
                else
                {
                    // キーが見つからなければ空を書く
                    propertyData.Add(string.Empty);
                }
            }
            GC.KeepAlive(this);
            return (propertyData);
        }

        /// <summary>
        /// 表題欄出力データにアスタリスクを除いてプロパティ情報を出力する
        /// </summary>
        /// <param name="headerProperty">表題欄出力データ</param>
        /// <returns>プロパティCSVの1行分データ</returns>
        public List<string> AddHeaderPropertyLineCSV(List<string> headerProperty)
        {
            // 変数の宣言
            List<string> headerLine = null;
            string[] propertyStructure = null;

            headerLine = new List<string>();

            // 正規表現で分解する
            Regex regex = new Regex(YFabricateCommand.PropertyKeyPattern);

            foreach (string text1 in headerProperty)
            {
                propertyStructure = null;
                // The column title is the property-name group, so "**[A][B]3" gives "B".
                this.TryGetPropertyNameFormat(regex, text1, ref propertyStructure);

                // ヘッダーにはアスタリスクをつけない
                headerLine.Add(propertyStructure[2]);
            }
            GC.KeepAlive(this);
            return (headerLine);
        }

        /// <summary>
        /// rebro図面に記入されていているの製品図テンプレート文字群を取り出す
        /// </summary>
        /// <param name="databaseFile">図面</param>
        /// <param name="prefix">プレフィックス文字</param>
        /// <returns>取り出された**の変数群</returns>
        public List<string> ExtractTemplateTextsAtRebroFile(DatabaseFile databaseFile, string prefix)
        {
            int length = prefix.Length;

            // 文字が含まれているテキスト群を見つけ出す
            List<string> propertyList = new List<string>();
            // Walks every entity of the drawing file and keeps only Text entities with a non-empty
            // string.
            foreach (DbEntity entity in databaseFile.Entities)
            {
                Text text = entity as Text;
                if (text == null) continue;

                string textString = text.String;
                if (string.IsNullOrEmpty(textString)) continue;

                // Only strings that start with the prefix count; with prefix "**", "**[A][B]" is
                // kept and "A" is not.
                if (textString.StartsWith(prefix) != true) continue;

                // Duplicates are dropped, so each string appears once, in the order it was first
                // seen.
                if (propertyList.Contains(textString) == false)
                {
                    propertyList.Add(textString);
                }
            }
            GC.KeepAlive(this);
            return (propertyList);
        }

        /// <summary>
        /// ExcelファイルをXMLファイルで開く
        /// </summary>
        /// <param name="xmlTempFileName">XMLファイルのフルパス名</param>
        /// <returns>XMLファイルの内容</returns>
        public XmlDocument LoadXML(string xmlTempFileName)
        {
            // Returns null when the file is missing or when Tools.Xml.OpenXmlDocument gives back
            // null.
            if (File.Exists(xmlTempFileName) == false)
            {
                GC.KeepAlive(this);
                return (null);

            }
            XmlDocument xmlDocument = Tools.Xml.OpenXmlDocument(xmlTempFileName);
            if (xmlDocument == null)
            {
                GC.KeepAlive(this);
                return (null);

            }
            return (xmlDocument);
        }

        /// <summary>
        /// ビューポートに出力できる文字に整えて返す
        /// </summary>
        /// <param name="systematicName">出力文字列</param>
        /// <returns>ビューポートに出力できる文字に整えられた文字列</returns>
        public string ToViewportName(string systematicName)
        {
            // Replaces ASCII vertical bars and commas with their full-width forms, so "A|B,C"
            // becomes "A｜B，C"; other characters stay as they are.
            string name = systematicName.Replace("|", "｜");
            name = name.Replace(",", "，");
            GC.KeepAlive(this);
            return (name);
        }

        /// <summary>
        /// プロパティ値を製品図テンプレート用に取得する
        /// </summary>
        /// <param name="fEntity">図面系のエンティティ</param>
        /// <param name="propertyKeyList">プロパティのキー値</param>
        /// <param name="entityTreeNodes">エンティティツリーノードのコレクション</param>
        /// <returns></returns>
        public Dictionary<string, string> GetPropertyValues(FacilityEntity fEntity, List<string> propertyKeyList, EntityTreeNodes entityTreeNodes)
        {
            // 変数の宣言
            Dictionary<string, string> dictionary = new Dictionary<string, string>();
            // text holds the value found for the current key. It is reset for each key, and only a
            // nonempty value is stored.
            string text = "";

            // ** を含むプロパティを出力の対象にする
            string[] getNames = null;
            string name = "";
            string field = "";
            Regex regex = new Regex(YFabricateCommand.PropertyKeyPattern);

            // 指定された対象のキー群を総なめする
            foreach (string propertyKey in propertyKeyList)
            {
                string key = propertyKey;

                // プロパティキーから各要素を切り分ける
                getNames = null;
                // Keys that do not match PropertyKeyPattern are ignored, so plain template markers
                // such as "**Start" produce nothing.
                if (this.TryGetPropertyNameFormat(regex, propertyKey, ref getNames) == false)
                {
                    continue;

                }
                // Group 1 is the folder and group 2 the property name; the two together find the
                // property IDs.
                name = getNames[1];
                field = getNames[2];
                text = String.Empty;

                // 記入済みならばスキップする
                if (!String.IsNullOrEmpty(getNames[3]))
                {
                    // A key with trailing digits is reduced to its form without them and skipped
                    // when that form is already filled. "**[A][B]2" is stored as "**[A][B]", so
                    // numbered copies of a marker share one value, taken from the first copy that
                    // resolves.
                    key = "**[" + name + "]" + "[" + field + "]";
                    if (dictionary.ContainsKey(key))
                    {
                        continue;
                    }
                }

                // プロパティキーを得る
                StringCollection propertyIds = Application.PropertyInfos.GetIDs(name, field);
                if (propertyIds.Count == 0) continue; // 見つからないのは嫌なのでスキップ

                GetPropertyIDsArg arg = new GetPropertyIDsArg();
                // IgnoreNonAggregate is set on the argument passed to both GetPropertyIDs calls.
                // The document-settings IDs and the entity's IDs are fetched again for every key.
                arg.IgnoreNonAggregate = true;
                DocumentSettings documentSetting = this.FindDocumentSettingsEntity();
                StringCollection documentIDs = documentSetting.GetPropertyIDs(arg);
                StringCollection fuIDs = fEntity.GetPropertyIDs(arg);

                // プロパティIDごとにプロパティ情報をチェックする
                foreach (string itemID in propertyIds)
                {
                    // Each ID is tried in order. Document-settings properties come first, then
                    // entity-tree IDs, then zone IDs, then the entity's own properties, and the
                    // first ID giving nonempty text wins.
                    if (documentIDs.Contains(itemID))
                    {
                        text = documentSetting.GetPropertyTextForCSVExport(itemID);
                    }
                    else if (itemID.StartsWith("EntityTree."))
                    {
                        // エンティティツリー

                        string id = "EntityTree.EntityTreeProperty_";
                        // The tree node name is the text of itemID after the prefix.
                        string str1 = itemID.Substring(id.Length);
                        // The tree node must already be in entityTreeNodes, which
                        // GetPropertyEntityTreeNodes fills from the markers. Otherwise this ID is
                        // skipped.
                        if (entityTreeNodes.ContainsKey(str1) == false) continue;
                        {
                            List<string> valueList = new List<string>();
                            // When the entity belongs to several leaves, only the first leaf name
                            // found by the depth-first walk is used.
                            this.GetEntityTreePropertyValue(valueList, entityTreeNodes[str1], fEntity);
                            if (valueList.Count > 0)
                            {
                                text = valueList[0];
                            }
                        }
                    }
                    else if (itemID.StartsWith("Zone.ZoneProperty_") || itemID.StartsWith("Zone.DependZoneProperty_"))
                    {
                        // ゾーン

                        string str5 = "";
                        // Both zone prefixes are stripped to the bare zone property name before
                        // the zone lookup. An empty result moves on to the next ID.
                        if (itemID.StartsWith("Zone.ZoneProperty_"))
                        {
                            str5 = "Zone.ZoneProperty_";
                        }
                        else
                        {
                            str5 = "Zone.DependZoneProperty_";
                        }
                        string str2 = itemID.Substring(str5.Length);
                        string value = fEntity.GetDependOnZoneWithOutsideZone(str2, true);
                        if (string.IsNullOrEmpty(value)) continue;
                        text = value;
                    }
                    else
                    {
                        // Any other ID is read from the entity only when the entity lists it among
                        // its own property IDs.
                        if (fuIDs.Contains(itemID))
                        {
                            text = fEntity.GetPropertyTextForCSVExport(itemID);
                        }
                    }

                    // 文字列が保持されていればプロパティ情報を確保する
                    if (!String.IsNullOrEmpty(text))
                    {
                        // Stored under key, which has lost its trailing digits when it had any.
                        // break stops at the first nonempty value for this key.
                        dictionary[key] = text;
                        break;
                    }
                }
            }
            GC.KeepAlive(this);
            return (dictionary);
        }

        /// <summary>
        /// キー名文字列から各文字情報に置き換える
        /// </summary>
        /// <param name="regex">境界文字</param>
        /// <param name="propertyKey">キー名文字列</param>
        /// <param name="getNames">出力する文字群</param>
        /// <returns>成功判定フラグ</returns>
        public bool TryGetPropertyNameFormat(Regex regex, string propertyKey, ref string[] getNames)
        {
            // Only a regex built from PropertyKeyPattern is accepted; a regex with any other
            // pattern text returns false without matching.
            if (regex == null) return (false);

            string keyPattern = YFabricateCommand.PropertyKeyPattern;
            if (regex.ToString() != keyPattern)
            {
                GC.KeepAlive(this);
                return (false);
            }

            if (string.IsNullOrEmpty(propertyKey))
            {
                GC.KeepAlive(this);
                return (false);
            }

            System.Text.RegularExpressions.Match match = regex.Match(propertyKey);
            // The pattern has three groups, so a match always yields four entries: the whole text,
            // the folder, the property name and the trailing digits. "**[A][B]12" gives "A", "B"
            // and "12", and "**[A][B]" gives an empty fourth entry. Because the groups are greedy,
            // "**[A][B][C]" splits into folder "A][B" and name "C". getNames stays unchanged on
            // failure.
            if (match.Success && (match.Groups.Count == 4))
            {
                getNames = new string[match.Groups.Count];
                getNames[0] = match.Groups[0].Value;
                getNames[1] = match.Groups[1].Value;
                getNames[2] = match.Groups[2].Value;
                getNames[3] = match.Groups[3].Value;
                GC.KeepAlive(this);
                return (true);
            }
            GC.KeepAlive(this);
            return (false);
        }

        /// <summary>
        /// 製品図テンプレートの文節がプロパティ集約型の書式かどうか
        /// </summary>
        /// <param name="text">文節</param>
        /// <returns>判定結果</returns>
        public bool IsOncePropertyForTemplate(string text)
        {
            // True for keys in the 物件情報 or 図面情報 folders, which the Excel export writes once at
            // their marker cell instead of in each pipe row. Any other key is false, a malformed
            // one included.
            string prefix = "**[" + "物件情報" + "][";
            if ((text.StartsWith(prefix) != true))
            {
                prefix = "**[" + "図面情報" + "][";
                if ((text.StartsWith(prefix) != true))
                {
                    return (false);
                }
            }
            GC.KeepAlive(this);
            return (true);
        }

        /// <summary>
        /// プロパティ情報エンティティツリーノードを取得する
        /// </summary>
        /// <param name="propertyList">プロパティ情報</param>
        /// <returns>エンティティツリーノードのコレクション</returns>
        public EntityTreeNodes GetPropertyEntityTreeNodes(List<string> propertyList)
        {
            string[] propertyStructure = null;
            Regex regex = new Regex(YFabricateCommand.PropertyKeyPattern);

            string field;
            EntityTreeNode node;

            // An empty list gets a fresh empty collection.
            if (propertyList.Count == 0)
            {
                GC.KeepAlive(this);
                return (new EntityTreeNodes());
            }
            EntityTreeNodes entityTreeNodes = new EntityTreeNodes();
            foreach (string propertyName in propertyList)
            {
                propertyStructure = null;
                if (this.TryGetPropertyNameFormat(regex, propertyName, ref propertyStructure) == false)
                {
                    continue;
                }

                // エンティティツリー
                if (propertyStructure[1] != "系統管理") continue;
                // Only markers in the 系統管理 folder name entity-tree nodes. The property-name group
                // is both the node name looked up and the dictionary key.
                field = propertyStructure[2];
                // When the same field appears twice, the first node found is kept.
                if (entityTreeNodes.ContainsKey(field) == true) continue;

                node = this.EntityTreePanel.GetEntityTreeNode(field);

                // A name with no node in the entity tree panel is skipped, so GetPropertyValues
                // later skips IDs for that name.
                if (node == null) continue;

                entityTreeNodes.Add(field, node);

            }
            GC.KeepAlive(this);
            return (entityTreeNodes);
        }

        /// <summary>
        /// エンティティツリーのプロパティ値を収集する
        /// </summary>
        /// <param name="list">プロパティ値を得るための見出し文字</param>
        /// <param name="node">エンティティツリーノードのコレクション</param>
        /// <param name="entity">エンティティ</param>
        private void GetEntityTreePropertyValue(List<string> list, EntityTreeNode node, Entity entity)
        {
            // 図面系エンティティ
            if (node.Nodes.Count == 0)
            {
                // A leaf node adds its name when its Ids map holds the entity's ExternalID and
                // that entry's list contains the entity's ID. Any '|' in the name becomes '\'.
                Dictionary<uint, List<uint>> ids = node.Ids;
                if (ids != null)
                {
                    if (ids.ContainsKey(entity.ExternalID) == false)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                    if (ids[entity.ExternalID].Contains(entity.ID) == false)
                    {
                        GC.KeepAlive(this);
                        return;
                    }
                    list.Add(node.Name.Replace("|", @"\"));
                }
            }

            // Children are visited in order, so the list gets matching leaf names depth-first, and
            // callers taking the first entry get the first matching leaf.
            foreach (EntityTreeNode node2 in node.Nodes)
            {
                this.GetEntityTreePropertyValue(list, node2, entity);
            }
        }

        // 製品図テンプレートのプロパティを書き込む
        private void SetOncePropertyTextForPipe(ExcelReportCtrl excel, List<YSystematic> ySystematicList, List<string> propertyList)
        {
            // 製品図テンプレートのプロパティを書き込む
            // プロパティ名がページプロパティかどうか
            string value = null;
            int i;
            Pipe pipe;
            // isOutput is set as soon as any title-block value is written and is never reset,
            // which ends both loops.
            bool isOutput = false;
            foreach (var systematic in ySystematicList)
            {
                i = 0;
                // Systems without pipes are passed over. Otherwise pipes are tried in order until
                // one yields a title-block value.
                if (0 < systematic.Pipes.Count)
                {
                    do
                    {
                        pipe = this.FindEntity(systematic.Pipes[i].Data.Pipe.ID) as Pipe;
                        if (pipe != null)
                        {
                            // An empty node collection is passed, so entity-tree properties are
                            // never resolved for title-block markers here.
                            EntityTreeNodes entityTreeNodes = new EntityTreeNodes();
                            var dictionary = this.GetPropertyValues(pipe, propertyList, entityTreeNodes);
                            foreach (var text in propertyList)
                            {
                                if (this.IsOncePropertyForTemplate(text) == true)
                                {
                                    value = null;
                                    if (dictionary.TryGetValue(text, out value) == true)
                                    {
                                        // Unlike per-row values, these go into the marker cell
                                        // itself, using both its column and its row.
                                        Point pageVarPos = excel.GetCellPos(text);
                                        excel.SetValue(pageVarPos.X, pageVarPos.Y, value);
                                        isOutput = true;
                                    }
                                }
                            }

                            // Stops at the first pipe that supplied any title-block value. Markers
                            // that pipe could not fill are not looked for in later pipes.
                            if (isOutput == true) break;
                        }

                        i++;

                    } while (i < systematic.Pipes.Count);

                    if (isOutput == true)
                    {
                        break;
                    }
                }
            }
            GC.KeepAlive(this);

        }

        // 図形のリスト
        private System.Windows.Forms.ImageList CreateImageList(string subFolder)
        {
            try
            {
                // リストイメージの作成
                System.Windows.Forms.ImageList list = new System.Windows.Forms.ImageList();
                // Every image in the list is held at 32 by 32 pixels.
                list.ImageSize = new System.Drawing.Size(32, 32);

                // ビットマップ群
                string[] fileNames = Directory.GetFiles(Application.Directories.OtherImages + @"Fabricate" + @"\"  + subFolder, "*.bmp");
                for (int p = 0; p < fileNames.Length; p++)
                {
                    string name = System.IO.Path.GetFileNameWithoutExtension(fileNames[p]);
                    // The file name without its extension becomes the image key, so T2.bmp is
                    // stored as "T2", matching the shape keys built in CreateExcelForTemplate.
                    this.AddImage(list, subFolder, name);
                }

                return (list);
            }
            catch (Exception)
            {
                // Any failure, such as a missing folder or an unreadable bitmap, gives null and
                // turns off marks for that side.
                return (null);
            }
        }

        // 図形を追加
        private void AddImage(System.Windows.Forms.ImageList shapes, string subFolder, string name)
        {
            // Rebuilds the same folder path and adds the name and ".bmp" to load the bitmap.
            System.Drawing.Bitmap image = new Bitmap(Application.Directories.OtherImages + @"Fabricate" + @"\" + subFolder + @"\" + name + ".bmp");
            if (image != null)
            {
                shapes.Images.Add(name, image);
            }
            GC.KeepAlive(this);

        }
        #endregion
    }
}
