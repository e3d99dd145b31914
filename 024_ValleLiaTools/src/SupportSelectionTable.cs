/*
 * Loads per-sheet support selection data from a spreadsheet workbook into a dictionary keyed by
 * sheet name, and upgrades older workbook files in place. Load opens the file through
 * SpreadsheetGear and builds one SupportSelectionPartsInfo per named worksheet. It then either
 * closes the workbook or hands it back open to the caller. Copy and Clone produce per-entry copies
 * of the dictionary, and the indexer looks entries up by sheet name. The two static Convert
 * methods open an old file and act only when it lacks the versioned settings sheet; they then
 * patch or add sheets taken from a newer file, save the old file and close both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SpreadsheetGear;
using System.Runtime.InteropServices;

namespace ValleLia.Tools {
    public class SupportSelectionTable {
        /// <summary>
        /// Appended to SettingsSheetName to form the name settings3; when the old file already has
        /// a sheet of that name, both converters do nothing.
        /// </summary>
        public const int Version = 3;

        public const string SettingsSheetName = "settings";

        /// <summary>
        /// Filled only by Load and Copy, and both clear it first.
        /// </summary>
        private Dictionary<string, SupportSelectionPartsInfo> infos;

        /// <summary>
        /// Holds the workbook that a Load call with temporaryBook set keeps open.
        /// </summary>
        private IWorkbook cacheWorkBook;

        public SupportSelectionTable()
                : base() {
            infos = new Dictionary<string, SupportSelectionPartsInfo>();
        }

        /// <summary>
        /// Returns null rather than throwing when no sheet of that name was loaded.
        /// </summary>
        public SupportSelectionPartsInfo this[string key] {
            get {
                SupportSelectionPartsInfo i = null;
                if (!infos.TryGetValue(key, out i)) {
                    GC.KeepAlive(this);
                    return null;
                }
                return i;
            }
        }

        /// <summary>
        /// The U1 attributes marshal the return value and the flag as one-byte booleans. Returns
        /// false when the file cannot be opened, leaving infos empty. If reading a sheet throws, it
        /// also returns false, but sheets read before the failure stay in infos.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(string fileName, [MarshalAs(UnmanagedType.U1)] bool temporaryBook, ref SpreadsheetGear.IWorkbook workBook) {
            infos.Clear();
            // The ref argument is reset first, so a failed open leaves the caller with null rather
            // than a stale workbook.
            workBook = null;
            SupportSelectionPartsInfo info = null;
            try {
                workBook = SpreadsheetGear.Factory.GetWorkbook(fileName);
            } catch (Exception) {
                workBook = null;
                GC.KeepAlive(this);
                return false;
            }
            bool result = true;
            try {
                for (int i = 0; i < workBook.Worksheets.Count; i++) {
                    SpreadsheetGear.IWorksheet sht = workBook.Worksheets[i];
                    // Unnamed sheets are skipped because the name is the dictionary key.
                    if (string.IsNullOrEmpty(sht.Name)) continue;
                    info = new SupportSelectionPartsInfo();
                    info.Name = sht.Name;
                    // A sheet is added only when its own Load accepts it; an entry with the same
                    // name would be replaced.
                    if (info.Load(sht)) {
                        infos[info.Name] = info;
                    }
                }
            } catch (Exception) {
                result = false;
            } finally {
                // Runs whether or not parsing failed, so a non-temporary book is closed and the
                // caller's reference cleared even after an exception.
                if (!temporaryBook) {
                    workBook.Close();
                    workBook = null;
                }
            }
            // With temporaryBook set, the workbook stays open, is returned through the ref
            // parameter and is also stored in cacheWorkBook.
            if (temporaryBook) {
                IWorkbook wrkb = workBook;
                if (wrkb != null) {
                    cacheWorkBook = wrkb;
                }
            }
            return result;
        }

        [return: MarshalAs(UnmanagedType.U1)]
        public bool Load(string fileName) {
            SpreadsheetGear.IWorkbook wb = null;
            return this.Load(fileName, false, ref wb);
        }

        /// <summary>
        /// Replaces this table's contents. Each entry becomes a new SupportSelectionPartsInfo
        /// filled by its own Copy, rather than a reference shared with the source.
        /// </summary>
        public void Copy(SupportSelectionTable source) {
            infos.Clear();
            foreach (string key in source.infos.Keys) {
                SupportSelectionPartsInfo sinfo = source.infos[key];
                SupportSelectionPartsInfo info = new SupportSelectionPartsInfo();
                info.Copy(sinfo);
                infos[key] = info;
            }
            GC.KeepAlive(this);
        }

        public SupportSelectionTable Clone() {
            SupportSelectionTable info = new SupportSelectionTable();
            info.Copy(this);
            return info;
        }

        /// <summary>
        /// Adds each named sheet of the new workbook that the old one lacks, then saves the old
        /// file. A failure on a single sheet is ignored and the loop continues. Any other exception
        /// is swallowed, and the finally block closes whichever workbooks were opened.
        /// </summary>
        public static void Convert06010000(string oldFileName, string newFileName) {
            SpreadsheetGear.IWorkbook wb = null;
            SpreadsheetGear.IWorkbook wb9 = null;
            try {
#pragma warning disable CS0168 // 変数 'ex' は宣言されましたが、使用されていません。
                wb = SpreadsheetGear.Factory.GetWorkbook(oldFileName);
                if (wb.Worksheets[SettingsSheetName + Version] == null) {
                    wb9 = SpreadsheetGear.Factory.GetWorkbook(newFileName);
                    for (int i = 0; i < wb9.Worksheets.Count; i++) {
                        SpreadsheetGear.IWorksheet sht = wb9.Worksheets[i];
                        if (string.IsNullOrEmpty(sht.Name)) continue;
                        try {
                            SpreadsheetGear.IWorksheet sh = wb.Worksheets[sht.Name];
                            if (sh == null) {
                                // Chooses where the copied sheet goes. For i = 0 the index is -1,
                                // so it goes before the first sheet. For i = 5 in an old book of 3
                                // sheets the index is 2, so it goes after the last sheet.
                                // Otherwise it goes after old sheet i - 1.
                                int idx = 0;
                                if (i < wb.Worksheets.Count) {
                                    idx = (i - 1);
                                } else {
                                    idx = (wb.Worksheets.Count - 1);
                                }

                                SpreadsheetGear.ISheet shb;
                                if (idx >= 0) {
                                    shb = sht.CopyAfter(wb.Worksheets[idx]);
                                } else {
                                    shb = sht.CopyBefore(wb.Worksheets[0]);
                                }
                                // The copy is renamed to the source sheet's name so later lookups
                                // by name find it.
                                shb.Name = sht.Name;
                            }
                        } catch (Exception ex) { }
                    }
                    // Sheet index 2 is made the active sheet before saving.
                    wb.Worksheets[2].Select();
                    wb.Save();
                }
            } catch (Exception ex) {
#pragma warning restore CS0168 // 変数 'ex' は宣言されましたが、使用されていません。
            } finally {
                if (wb != null)
                    wb.Close();
                if (wb9 != null)
                    wb9.Close();
            }
        }

        /// <summary>
        /// Upgrades the old workbook in place, using the new workbook as a source. It rewrites one
        /// cell on one sheet, inserts a filled column on each listed sheet and copies the versioned
        /// settings sheet across, then saves. All exceptions are swallowed. The finally block
        /// releases the workbook-set lock only if it is held, then closes both books.
        /// </summary>
        public static void Convert07010000(string oldFileName, string newFileName) {
            SpreadsheetGear.IWorkbook wb = null;
            SpreadsheetGear.IWorkbook wb9 = null;
            try {
                wb = SpreadsheetGear.Factory.GetWorkbook(oldFileName);
                if (wb.Worksheets[SettingsSheetName + Version] == null) {
                    wb.WorkbookSet.GetLock();
                    wb9 = SpreadsheetGear.Factory.GetWorkbook(newFileName);

                    // 件名修正
                    {
                        string shnam = "付表2.3";
                        SpreadsheetGear.IWorksheet wsh = wb.Worksheets[shnam];
                        if (wsh != null) {
                            // Protection is lifted for the edit and restored to its earlier state
                            // afterwards; the loop below follows the same pattern for each sheet.
                            bool act = wsh.ProtectContents;
                            wsh.ProtectContents = false;
                            SpreadsheetGear.IRange rng = wsh.Cells[7, 4];
                            if (rng != null) {
                                object v = null;
                                // For a merged cell, the value is read from the top-left cell of
                                // the merge area, and the area is then unmerged before the column
                                // is deleted.
                                if (rng.MergeCells) {
                                    v = rng.MergeArea.Cells[0, 0].Value;
                                    rng.MergeArea.UnMerge();
                                } else {
                                    v = rng.Value;
                                }

                                if (v != null) {
                                    string s = v.ToString();
                                    // Deleting column 4 shifts the columns to its right one place
                                    // left. The saved text is then written into row 7 of the new
                                    // column 4.
                                    rng.EntireColumn.Delete();
                                    wsh.Cells[7, 4].Value = s;
                                    wsh.Cells[7, 4].Columns.AutoFit();
                                }
                            }
                            wsh.ProtectContents = act;
                        }
                    }

                    string[] shnams = { "付表3.1_溝形鋼", "付表3.1_等辺山形鋼", "付表3.1_リップ溝形鋼", "付表3.1_ダクター"
                                       , "付表3.1_溝形鋼_B", "付表3.1_等辺山形鋼_B", "付表3.1_リップ溝形鋼_B", "付表3.1_ダクター_B" };
                    for (int i = 0; i < shnams.Length; i++) {
                        string shnam = shnams[i];
                        SpreadsheetGear.IWorksheet wsh = wb.Worksheets[shnam];
                        if (wsh != null) {
                            int col;
                            // Sheets whose name contains _B get the new column at index 5, the
                            // others at index 4. C is the column just left of it, and its row-7
                            // top border weight and font style the new cells.
                            if (!shnam.Contains("_B")) {
                                col = 4;
                            } else {
                                col = 5;
                            }
                            int C;
                            C = col - 1;
                            bool act = wsh.ProtectContents;
                            wsh.ProtectContents = false;
                            // Inserting shifts the column at col and those to its right one place
                            // right, leaving an empty column to fill.
                            wsh.Cells[0, col].EntireColumn.Insert();
                            wsh.Cells[3, col].Value = "Anchor_Floor";
                            wsh.Cells[4, col].Value = "A,B";
                            wsh.Cells[7, col].Value = "躯体取付アンカー";
                            wsh.Cells[8, col].Value = "スラブ固定";
                            SpreadsheetGear.BorderWeight g_lineWeigth = wsh.Cells[7, C].Borders[SpreadsheetGear.BordersIndex.EdgeTop].Weight;
                            SpreadsheetGear.IFont oFont = wsh.Cells[7, C].Font;
                            // Rows 7 and 8 keep the header texts set above, while rows from 9 up
                            // to the used-range row count get the default value. Every row from 7
                            // gets centred alignment, the copied border weight on all four edges
                            // and the copied font name and size.
                            for (int j = 7; j < wsh.UsedRange.RowCount; j++) {
                                SpreadsheetGear.IRange rng = wsh.Cells[j, col];
                                if (rng != null) {
                                    if (j >= 9) {
                                        rng.Value = "M8";
                                    }
                                    rng.HorizontalAlignment = SpreadsheetGear.HAlign.Center;
                                    rng.VerticalAlignment = SpreadsheetGear.VAlign.Center;
                                    rng.Borders[SpreadsheetGear.BordersIndex.EdgeRight].Weight = g_lineWeigth;
                                    rng.Borders[SpreadsheetGear.BordersIndex.EdgeLeft].Weight = g_lineWeigth;
                                    rng.Borders[SpreadsheetGear.BordersIndex.EdgeTop].Weight = g_lineWeigth;
                                    rng.Borders[SpreadsheetGear.BordersIndex.EdgeBottom].Weight = g_lineWeigth;
                                    rng.Font.Name = oFont.Name;
                                    rng.Font.Size = oFont.Size;
                                }
                            }
                            wsh.Cells[7, col].Columns.AutoFit();
                            wsh.ProtectContents = act;
                        }
                    }

                    {
                        // The settings sheet is copied in after the old book's second sheet, so a
                        // later run finds it and skips the conversion.
                        SpreadsheetGear.IWorksheet shs = wb9.Worksheets[SettingsSheetName + Version];
                        if (shs != null) {
                            if (wb.Worksheets[SettingsSheetName + Version] == null) {
                                shs.CopyAfter(wb.Worksheets[1]).Name = shs.Name;
                            }
                        }
                    }

                    // Sheet index 3 is made the active sheet before saving.
                    wb.Worksheets[3].Select();
                    wb.Save();
                }
            } catch (Exception) {
            } finally {
                if (wb != null) {
                    if (wb.WorkbookSet.HasLock) {
                        wb.WorkbookSet.ReleaseLock();
                    }
                    wb.Close();
                }
                if (wb9 != null) {
                    wb9.Close();
                }
            }
        }
    }
}
