/*
 * Generates Chinese and English copies of the Japanese parts sheets. After the user confirms,
 * OnStart creates the per-language folders and collects the sheet files. For each language it
 * loads a translation table (GetCSV, AddCSVToFile), clones each eligible sheet under a "CN-" or
 * "EN-" ID, and passes every folder and item through ConvertFolder, ConvertParametric,
 * ConvertProperty and, for design symbols, ConvertDesignSymbolLpName before saving it to the
 * language folder. Lookups use category-prefixed keys such as "Folder:", "Parametric:",
 * "PropertyKey:" and "PropertyValue:"; text with no entry is kept as it is and logged to a
 * Shift_JIS CSV that is opened at the end. The csv, err and writerLog fields are set up by
 * OnStart, so the conversion methods only work inside its loop.
 */
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows.Forms;


namespace ValleLia.Commands.Parts
{
    public class PartsLanguageConvert : ValleLia.Commands.Command
    {

        /// <summary>
        /// Translation table for the language being processed, replaced by GetCSV at the start of
        /// each language pass; each key carries a category prefix and each value is the translated
        /// text.
        /// </summary>
        private Dictionary<string, string> csv = null;
        /// <summary>
        /// Keys of missing translations already logged for the current sheet; OnStart recreates it
        /// for each file, so a missing entry is written at most once per sheet.
        /// </summary>
        private StringCollection err;
        /// <summary>
        /// Error log whose rows read "category,text,sheetID"; GetNewValue writes rows without the
        /// sheet ID.
        /// </summary>
        private StreamWriter writerLog = null;
        /// <summary>
        /// Set to true when ConvertFolder or ConvertParametric logs a missing entry; cleared for
        /// each sheet.
        /// </summary>
        private bool addErrLog = false;
        /// <summary>
        /// Property keys whose values ConvertProperty never translates; NoExchangeKey compares
        /// against these by exact match.
        /// </summary>
        private List<string> noExchangeKeys;
        /// <summary>
        /// Key prefixes with the same effect; for example, any key that begins with "選定表[" counts
        /// as excluded.
        /// </summary>
        private List<string> noExchangeKeysStartsWith;
        /// <summary>
        /// The luminous planner standard path with its "_JP" replaced by the language code; empty
        /// when the standard path contains no "_JP".
        /// </summary>
        private string lpLightDistributionDatasPath_CN;
        private string lpLightDistributionDatasPath_EN;


        public PartsLanguageConvert() : base()
        {
        }


        /// <summary>
        /// Fills both exclusion lists; always returns true, so the command always starts.
        /// </summary>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            noExchangeKeys = new List<string>();
            noExchangeKeysStartsWith = new List<string>();

            noExchangeKeys.Add("記号");
            noExchangeKeys.Add("サイズ種類");
            noExchangeKeys.Add("管端記号①");
            noExchangeKeys.Add("管端記号②");
            noExchangeKeys.Add("ルーツ位置");
            noExchangeKeys.Add("交線");
            noExchangeKeys.Add("加工タイプ");
            noExchangeKeys.Add("記号縮尺");
            noExchangeKeys.Add("給排の区別");
            noExchangeKeys.Add("種別");
            noExchangeKeys.Add("分岐グループ");
            noExchangeKeys.Add("貫通①");
            noExchangeKeys.Add("貫通②");
            noExchangeKeys.Add("レイヤー[名前]");
            noExchangeKeys.Add("図面ファイル");
            noExchangeKeys.Add("ソケットの許容範囲");
            noExchangeKeys.Add("同径呼出_SUS管サイズ変換");
            noExchangeKeys.Add("作成EXE");
            noExchangeKeys.Add("SymbolID");
            noExchangeKeys.Add("ルートに合わせて移動する");
            noExchangeKeys.Add("通常軸回転");
            noExchangeKeys.Add("ストレーナ軸回転");


            noExchangeKeysStartsWith.Add("接合工法タイプ");
            noExchangeKeysStartsWith.Add("接合凹凸タイプ");
            noExchangeKeysStartsWith.Add("接合材料タイプ");
            noExchangeKeysStartsWith.Add("管端の加工方法");
            noExchangeKeysStartsWith.Add("接続口種類");
            noExchangeKeysStartsWith.Add("接合用途タイプ");
            noExchangeKeysStartsWith.Add("選定表種別");
            noExchangeKeysStartsWith.Add("選定表[");

            // GC.KeepAlive only keeps this instance reachable up to this point; it does not affect
            // any value returned here or in the other methods.
            GC.KeepAlive(this);
            return true;
        }

        public override void OnStart()
        {

            // Built before any sheet is converted so that ConvertDesignSymbolLpName can pick the
            // path by language prefix.
            lpLightDistributionDatasPath_CN = CreateLpLightDistributionDatasPath(SpotPartsTreeLanguage.CN);
            lpLightDistributionDatasPath_EN = CreateLpLightDistributionDatasPath(SpotPartsTreeLanguage.EN);

            string title = "他言語部材の生成";
            string applyAll = "\r\n変換後のファイルが既に存在する場合は、変換をスキップしますか？\r\n";

            // Yes skips targets that already exist, No overwrites them, and Cancel ends the
            // command before anything is created.
            DialogResult res = Application.MessageBox.ShowInformationYesNoCancel(
                "日本語の部材を元に、他言語の部材を生成します。\r\n" +
                "単線記号も作成されます。単線記号は予めリセットしておいてください。\r\n" +
                applyAll,
                title);

            bool useSkip = false;
            if (res == DialogResult.Cancel)
            {
                CommandEnd();
                return;
            }
            else if (res == DialogResult.Yes)
            {
                useSkip = true;
            }

            // The cursor is restored after the try/catch, so it comes back even when an error
            // message is shown.
            Cursor cur = Application.MainForm.Cursor;

            try
            {
                Application.MainForm.Cursor = Cursors.WaitCursor;


                // Creates the _CN and _EN siblings of each _JP folder so that SaveFile and the
                // later writes have a target directory.
                CreateLanguageFolder("PartsProgram", Application.Directories.Parts.ProgramSheets);
                CreateLanguageFolder("PartsProgram", Application.Directories.Parts.ProgramFiles);
                CreateLanguageFolder("PartsCommon", Application.Directories.Parts.Common);
                // The log is created from scratch on every run (append is false).
                string logFilePath = Application.Directories.Parts.Develop + @"Log\LanguageErr.csv";
                writerLog = new StreamWriter(logFilePath, false, Encoding.GetEncoding("Shift_JIS"));

                // The list is built once and reused for both languages; from the system sheets
                // folder, only files starting with "1-" or "2-" are included.
                List<string> fileNames = new List<string>();
                fileNames.AddRange(Directory.GetFiles(Application.Directories.Parts.ProgramSheets, "*.PartsSheet"));
                fileNames.AddRange(Directory.GetFiles(Application.Directories.Parts.ProgramSystemSheets, "1-*.PartsSheet"));
                fileNames.AddRange(Directory.GetFiles(Application.Directories.Parts.ProgramSystemSheets, "2-*.PartsSheet"));

                string[] languages = { "CN", "EN" };

                foreach (string lang in languages)
                {
                    // One progress pass per language with one step per file; PerformStep runs
                    // before the skip checks, so skipped files still advance the bar.
                    Application.ProgressBar.Start(false, lang + "に変換中", 0, fileNames.Count, 1, 5);
                    // Reloaded for each language, so CN and EN lookups never mix.
                    csv = GetCSV(lang);
                    string prefix = lang + "-";

                    foreach (string fileName in fileNames)
                    {
                        Application.ProgressBar.PerformStep();
                        err = new StringCollection();
                        addErrLog = false;
                        // Sheet files that already carry a language prefix are outputs of an
                        // earlier run and are skipped, so prefixes never stack such as "CN-EN-".
                        string sheetId = Path.GetFileNameWithoutExtension(fileName);
                        if (sheetId.StartsWith("CN-") || sheetId.StartsWith("EN-"))
                        {
                            continue;
                        }

                        // GetPartsSheet loads by sheet ID; sheets that are not found or that
                        // belong to user parts are not converted.
                        PartsSheets partsSheets = new PartsSheets();
                        PartsSheets cloneSheets = new PartsSheets();
                        PartsSheet partsSheet = partsSheets.GetPartsSheet(sheetId);
                        if (partsSheet == null || partsSheet.IsUserParts())
                        {
                            continue;
                        }
                        // For example, for CN the path "…\PartsProgram_JP\Sheets\A01.PartsSheet"
                        // becomes "…\PartsProgram_CN\Sheets\CN-A01.PartsSheet".
                        string filePath = fileName.Replace(@"PartsProgram_JP\", @"PartsProgram_" + lang + @"\").Replace(@"\Sheets\", @"\Sheets\" + prefix);

                        // With skip enabled, the existence check uses the computed target path,
                        // not the source file.
                        if (useSkip && File.Exists(filePath) == true)
                        {
                            continue;
                        }

                        partsSheet.SetCacheData(true);
                        // From here on only the clone is changed, so the loaded Japanese sheet
                        // keeps its data and ID.
                        partsSheet = partsSheet.Clone();

                        partsSheet.SheetID = prefix + sheetId;

                        foreach (string folderId in partsSheet.FolderIDs)
                        {
                            PartsFolder partsFolder = partsSheet.GetPartsFolder(folderId);
                            if (partsFolder == null)
                            {
                                continue;
                            }
                            // Only for these four class names does ConvertProperty also translate
                            // property keys; folders of other classes keep their keys and only
                            // have their values translated.
                            bool isParametricChange = partsFolder.ClassName == "Machine" || partsFolder.ClassName == "Support" || partsFolder.ClassName == "UBolt" || partsFolder.ClassName == "AirVolume";


                            // ConvertFolder runs before ConvertProperty and writes the translated
                            // "名称"; ConvertProperty then keeps a folder's "名称" entry unchanged, so
                            // that translation is not overwritten.
                            ConvertFolder(partsFolder, prefix);
                            ConvertParametric(partsFolder, prefix);
                            PartsDatas folderDatas = partsFolder.PropertyDatasReferrer;
                            // The folder's property collection is modified in place through the
                            // reference, with isFolder set so that folder-specific entries are
                            // preserved.
                            ConvertProperty(ref folderDatas, partsFolder.SheetID, isParametricChange, prefix, true);

                            foreach (string itemId in partsFolder.ItemIDs)
                            {
                                PartsItem partsItem = partsFolder.GetPartsItem(itemId);
                                if (partsItem != null)
                                {
                                    PartsDatas itemDatas = partsItem.PropertyDatasReferrer;
                                    ConvertProperty(ref itemDatas, partsFolder.SheetID, isParametricChange, prefix, false);

                                    // Design symbol items also receive light-distribution names,
                                    // looked up by their "Lp_Key" in the language-specific data
                                    // file.
                                    if (partsItem.IsDesignSymbolClass())
                                    {
                                        PartsDatas symbolDatas = partsItem.PropertyDatasReferrer;
                                        ConvertDesignSymbolLpName(ref symbolDatas, partsFolder.SheetID, prefix);
                                    }
                                }
                            }
                        }
                        cloneSheets.Add(partsSheet);
                        partsSheet.SaveFile(filePath, true);
                    }
                    Application.ProgressBar.End();
                }
                // The log is closed first so that it is complete when Process.Start opens it.
                writerLog.Close();
                writerLog?.Dispose();

                Process.Start(logFilePath);


                Application.MessageBox.Show("出力完了");
            }
            catch (Exception ex)
            {
                // Any exception shows its message and stops the whole run; the remaining sheets
                // and languages are not processed, but the cursor is still restored and the
                // command ended.
                Application.MessageBox.ShowError(ex.Message);
            }

            Application.MainForm.Cursor = cur;
            CommandEnd();
        }

        public override void OnEnd()
        {
        }

        /// <summary>
        /// Loads Develop\Language_{prefix}.csv and then every file in the Develop\{prefix} folder
        /// into one table. A later file overwrites an earlier entry with the same key, because
        /// AddCSVToFile assigns by key. If the folder is missing, the enumeration exception is
        /// swallowed and only the main file is used.
        /// </summary>
        public static Dictionary<string, string> GetCSV(string prefix)
        {
            Dictionary<string, string> csv = new Dictionary<string, string>();
            AddCSVToFile(csv, Application.Directories.Parts.Develop + "Language_" + prefix + ".csv");

            IEnumerable<string> files = null;
            try
            {
                files = Directory.EnumerateFiles(Application.Directories.Parts.Develop + prefix);
            }
            catch (Exception)
            {
            }
            if (files != null)
            {
                foreach (string file in files)
                {
                    AddCSVToFile(csv, file);
                }
            }

            return csv;
        }

        /// <summary>
        /// Reads the file as code page 932. Column one is the key and column two the value; for
        /// example, the row "Folder:A\B,X" maps "Folder:A\B" to "X". Rows with fewer than two
        /// columns or an empty key or value are ignored, and any read error silently stops this
        /// file while keeping the entries already added.
        /// </summary>
        public static void AddCSVToFile(Dictionary<string, string> csv, string fileName)
        {
            try
            {
                Encoding encoding = Encoding.GetEncoding(932);
                TextReader reader = new StreamReader(fileName, encoding);

                string line = "";
                while ((line = reader.ReadLine()) != null)
                {
                    List<string> items = StringConvert.SplitCsvString(line);
                    if (items.Count >= 2 && !string.IsNullOrEmpty(items[0]) && !string.IsNullOrEmpty(items[1]))
                    {
                        csv[items[0]] = items[1];
                    }
                }
                reader.Close();
            }
            catch (Exception)
            {
            }
        }


        /// <summary>
        /// 文字列に、アルファベット（大文字、小文字）、または数値・記号（「.」「・」「_」「-」「/」「*」「+」「,」「 」「　」「×」「\」「（」「）」「(」「)」「#」「～」「φ」「|」）以外の文字が含まれるかを判定する
        /// </summary>
        public static bool IsText(string value)
        {
            int pos;
            char source;
            // Returns true at the first Latin letter or at the first character that is neither a
            // digit nor a listed symbol. For example, "25A" gives true at 'A', "100×50" gives
            // false, and an empty string gives false, so purely numeric or symbolic values are
            // never translated.
            for (pos = 0; pos < value.Length; pos++)
            {
                source = value[pos];
                if (Convert.ToUInt32(source) >= Convert.ToUInt32('a') && Convert.ToUInt32(source) <= Convert.ToUInt32('z'))
                {
                    //小文字なので文字列
                    return true;
                }
                if (Convert.ToUInt32(source) >= Convert.ToUInt32('A') && Convert.ToUInt32(source) <= Convert.ToUInt32('Z'))
                {
                    //大文字なので文字列
                    return true;
                }
                if (Convert.ToUInt32(source) >= Convert.ToUInt32('0') && Convert.ToUInt32(source) <= Convert.ToUInt32('9'))
                {
                    continue;
                }
                string s = (value.Substring(pos, 1));
                if (s == "." || s == "・" || s == "_" | s == "-" || s == "/" || s == "*" || s == "+" || s == "," || s == " " || s == "　" || s == "\u3000" || s == "×" || s == @"\" || s == "）" || s == "（" || s == ")" || s == "(" || s == "#" || s == "～" || s == "φ" || s == "|")
                {
                    continue;
                }

                //数値でも記号でもないので文字列
                return true;
            }
            //ここに来るのは数値と記号だけの場合
            return false;
        }


        /// <summary>
        /// 数値を判定
        /// </summary>
        public static bool IsNumber(string value)
        {
            int pos;
            char source;
            // Only digits, ".", "-" and a space are accepted, so "12.5" is true and "12mm" is
            // false at 'm'. An empty string also returns true.
            for (pos = 0; pos < value.Length; pos++)
            {
                source = value[pos];
                if (Convert.ToUInt32(source) >= Convert.ToUInt32('0') && Convert.ToUInt32(source) <= Convert.ToUInt32('9'))
                {
                    continue;
                }
                string s = (value.Substring(pos, 1));
                if (s == "." || s == "-" || s == " ")
                {
                    continue;
                }

                //数値でも「.」「-」「 」でないので文字列
                return false;
            }
            //ここに来るのは数値だけの場合
            return true;
        }

            /// <summary>
            /// 座標値判定
            /// </summary>
            public static bool IsPoint(string value)
        {
            // Requires exactly three comma-separated parts that each pass IsNumber; "1,2,3" is
            // true, and "1,2" is false because it has only two parts.
            string[] xyz = value.Split(',');
            if (xyz.Length != 3)
            {
                return false;
            }
            if (IsNumber(xyz[0]) && IsNumber(xyz[1]) && IsNumber(xyz[2]))
            {
                return true;
            }
            return false;
        }


        public static string GetPathKey(string path)
        {
            // Maps a folder path to the form used in "Folder:" keys. Any path deeper than the
            // "配管[部材]\継手" folder itself has that prefix rewritten to "配管[材料]".
            if (path != "配管[部材]\\継手" && path.StartsWith("配管[部材]\\継手"))
            {
                path = path.Replace("配管[部材]\\継手", "配管[材料]");
            }
            else if (path.StartsWith("ダクト[データ]"))
            {
                // Under "ダクト[データ]", the four listed duct names are moved below
                // "ダクト[材料]\亜鉛鉄板矩形ダクト\", and the third segment is joined to the name with a space.
                // For example, "ダクト[データ]\共板フランジダクト(低圧)\X\Y\" becomes
                // "ダクト[材料]\亜鉛鉄板矩形ダクト\共板フランジダクト(低圧) X\Y\". Without a non-empty third segment the
                // result is empty.
                string[] sorts = path.Split('\\');
                if (sorts.Length > 1)
                {
                    if (sorts[1] == "アングルフランジダクト(低圧)" || sorts[1] == "アングルフランジダクト(高圧)" || sorts[1] == "共板フランジダクト(低圧)" || sorts[1] == "共板フランジダクト(高圧)")
                    {
                        path = "ダクト[材料]\\亜鉛鉄板矩形ダクト\\" + sorts[1];
                        if (sorts.Length > 2 && !string.IsNullOrEmpty(sorts[2]))
                        {
                            path += " " + sorts[2];
                            for (int i = 3; i < sorts.Length; i++)
                            {
                                path += "\\" + sorts[i];
                            }
                        }
                        else
                        {
                            path = "";
                        }
                    }
                }
            }
            // Commas become full-width commas so that a path cannot split a CSV key column, and
            // doubled backslashes collapse to one.
            return path.Replace(",", "，").Replace(@"\\", @"\");
        }

        private string CreateLpLightDistributionDatasPath(SpotPartsTreeLanguage language)
        {
            string path;
            string searchWord = "_JP";
            int pos;
            string standardPath = Application.Directories.Parts.ProgramLuminousPlannerStandard;
            // The last "_JP" is replaced with the language code; for example, "X\Lp_JP\Std"
            // becomes "X\Lp_CN\Std", and pos + 3 skips the three characters of "_JP".
            pos = standardPath.LastIndexOf(searchWord);
            if (pos < 0)
            {
                GC.KeepAlive(this);
                return "";
            }

            path = standardPath.Substring(0, pos);
            path += "_" + language.ToString();
            path += standardPath.Substring(pos + 3);
            GC.KeepAlive(this);
            return path;
        }

        private void ConvertFolder(PartsFolder partsForder, string prefix)
        {
            string pathId = "";
            //DefaultFolderの1つ目か2階層目は無条件に採用する
            if (partsForder.DefaultFolder.Count > 0)
            {
                // Builds pathId segment by segment, each followed by a backslash. Segments from
                // index 2 onward are looked up by the Japanese path up to and including that
                // segment; pathId keeps the original text even after a segment is replaced, so
                // deeper lookups still use Japanese keys.
                for (int i = 0; i < partsForder.DefaultFolder.Count; i++)
                {
                    pathId += partsForder.DefaultFolder[i];
                    if (i > 1)
                    {
                        string pathName = GetPathKey(pathId);
                        if (csv.ContainsKey("Folder:" + pathName))
                        {
                            partsForder.DefaultFolder[i] = csv["Folder:" + pathName];
                        }
                    }
                    pathId += @"\";
                }
            }
            // folderName is the normalized form of the full default-folder path and prefixes the
            // lookups below.
            string folderName = GetPathKey(pathId);
            // Folders under "記号[部材]" keep their name and item names untranslated.
            if (folderName.StartsWith("記号[部材]"))
            {
                GC.KeepAlive(this);
                return;
            }
            string value = partsForder.GetPropertyValue("名称");
            // Commas are replaced before the lookup, so the stored name keeps full-width commas
            // even when no translation is found.
            value = value.Replace(",", "，");
            if (!string.IsNullOrEmpty(value))
            {
                pathId += value;
                folderName += value;

                // Purely numeric or symbolic names are neither translated nor logged.
                if (IsText(value))
                {
                    if (csv.ContainsKey("Folder:" + folderName))
                    {
                        partsForder.PropertyDatasReferrer.SetValue("名称", csv["Folder:" + folderName]);
                    }
                    else
                    {
                        // Fallback: the same folder in the Japanese system tree is found by its ID
                        // without the language prefix, and its parent's full path is used as the
                        // key instead.
                        string id = partsForder.FolderFullID.Replace(prefix, "");

                        SpotPartsTreeItem item = Application.SpotPartsTreeItemsSystem.FindParts(id);
                        if (item != null)
                        {
                            pathId = item.Parent.FullPath + @"\" + value;
                            pathId = pathId.Replace(",", "，");
                            folderName = pathId;
                        }

                        if (csv.ContainsKey("Folder:" + folderName))
                        {
                            partsForder.PropertyDatasReferrer.SetValue("名称", csv["Folder:" + folderName]);
                        }
                        else
                        {
                            // Still not found: logged once per sheet, and the comma-adjusted
                            // Japanese name is written back.
                            if (!err.Contains("Folder:" + pathId))
                            {
                                err.Add("Folder:" + pathId);
                                writerLog.WriteLine("Folder," + folderName + "," + partsForder.SheetID);
                                addErrLog = true;
                            }
                            partsForder.PropertyDatasReferrer.SetValue("名称", value);
                        }
                    }
                }
                // folderName now ends with this folder's name, so item keys read "Folder:" +
                // default path + folder name + item name.
                pathId += @"\";
                folderName = GetPathKey(pathId);
            }


            foreach (string itemId in partsForder.ItemIDs)
            {
                PartsItem item = partsForder.GetPartsItem(itemId);
                if (item != null)
                {
                    // A translation is applied whenever one exists, but only names that count as
                    // text are logged when it is missing.
                    bool isText = IsText(item.ItemName);
                    string key = item.ItemName.Replace(",", "，");
                    if (csv.ContainsKey("Folder:" + folderName + key))
                    {
                        item.ItemName = csv["Folder:" + folderName + key];
                    }
                    else if (isText)
                    {
                        string pathKeyName = item.ItemName;
                        if (!err.Contains("FolderItem:" + pathId + pathKeyName))
                        {
                            string pathTmp = item.ItemName;
                            err.Add("FolderItem:" + pathId + pathTmp);
                            writerLog.WriteLine("FolderItem," + folderName + key + "," + partsForder.SheetID);
                            addErrLog = true;
                        }
                    }
                }
            }
        }

        private void ConvertParametric(PartsFolder partsForder, string prefix)
        {
            PartsData parametricData;
            // Entries are collected into a new PartsDatas and swapped in after the loop, so the
            // collection whose Keys are being enumerated is not changed while keys are renamed.
            PartsDatas parametricDatasNew = new PartsDatas();
            foreach (string key in partsForder.ParametricDatas.Keys)
            {
                parametricData = partsForder.ParametricDatas.GetData(key);
                // Values that start with "パラメータ" or "回転角度" mark parameter definitions; for these
                // the key is the display name, so the key is translated and the value left alone.
                if (parametricData.Value.StartsWith("パラメータ") || parametricData.Value.StartsWith("回転角度"))
                {
                    // The character "➀" in the key is replaced with "①" before the lookup, so both
                    // spellings share one CSV entry.
                    string keyNew = parametricData.Key.Replace("➀", "①");
                    if (parametricData.Key != keyNew)
                    {
                        parametricData.Key = keyNew;
                    }

                    if (csv.ContainsKey("Parametric:" + keyNew))
                    {
                        parametricData.Key = csv["Parametric:" + parametricData.Key];
                    }
                    else
                    {
                        if (!err.Contains("Parametric:" + parametricData.Key))
                        {
                            err.Add("Parametric:" + parametricData.Key);
                            writerLog.WriteLine("Parametric," + keyNew + "," + partsForder.SheetID);
                            addErrLog = true;
                        }

                    }
                }
                else
                {
                    // Image references get the language prefix so that they point to the language
                    // copy, for example "a.png" becomes "CN-a.png"; values that are already
                    // prefixed are left unchanged.
                    if (parametricData.Key == "画像ファイル" && !string.IsNullOrWhiteSpace(parametricData.Value))
                    {
                        if (!parametricData.Value.StartsWith("CN-") && !parametricData.Value.StartsWith("EN-"))
                        {
                            parametricData.Value = prefix + parametricData.Value;
                        }
                    }
                }

                parametricDatasNew.SetData(parametricData);
            }
            partsForder.ParametricDatas.Clear();
            partsForder.ParametricDatas.SetDatas(parametricDatasNew);

            GC.KeepAlive(this);
        }


        private void ConvertProperty(ref PartsDatas partsDatas, string sheetID, bool keyConvert, string prefix, bool isFolder)
        {
            PartsData data;

            // The same PartsDatas instance is cleared and refilled at the end, so the folder or
            // item that supplied it sees the result; the ref variable itself is never reassigned.
            PartsDatas partsDatasNew = new PartsDatas();
            foreach (string key in partsDatas.Keys)
            {
                data = partsDatas.GetData(key);
                // "FolderID" and keys starting with "旧データ" are copied unchanged, and their values
                // are not GUID-prefixed either.
                if (data.Key == "FolderID" || data.Key.StartsWith("旧データ"))
                {
                    partsDatasNew.SetData(data);
                    continue;
                }

                // A key with no "PropertyKey:" entry is logged, and its value is kept untranslated
                // apart from the GUID prefix below.
                if (!csv.ContainsKey("PropertyKey:" + data.Key))
                {
                    if (!err.Contains("PropertyKey:" + data.Key))
                    {
                        err.Add("PropertyKey:" + data.Key);
                        writerLog.WriteLine("PropertyKey," + data.Key + "," + sheetID);
                    }
                }
                else
                {
                    //フォルダで変更しない項目
                    if (isFolder)
                    {
                        // For folders, parameter references and the "名称" entry are copied
                        // untouched, which also skips the GUID step.
                        if (data.Value.StartsWith("パラメータ"))
                        {
                            partsDatasNew.SetData(data);
                            continue;
                        }
                        if (data.Key == "名称" && isFolder)
                        {
                            partsDatasNew.SetData(data);
                            continue;
                        }
                    }
                    // Exclusion is decided from the key before the key itself may be translated.
                    bool noExchange = NoExchangeKey(data.Key);
                    // Keys are only translated for the parametric-change classes chosen in
                    // OnStart, and only for PartsValue entries.
                    if (keyConvert && data.Type == PartsDataTypes.PartsValue)
                    {
                        data.Key = csv["PropertyKey:" + data.Key];
                    }
                    // The exclusion lists are checked against the original key, before any
                    // translation.
                    if (!noExchange && IsText(data.Value))
                    {
                        // A value is replaced only on an exact "PropertyValue:" match of the whole
                        // string; otherwise it is logged once per sheet and kept.
                        if (csv.ContainsKey("PropertyValue:" + data.Value))
                        {
                            data.Value = csv["PropertyValue:" + data.Value];
                        }
                        else
                        {
                            if (!err.Contains("PropertyValue:" + data.Value))
                            {
                                err.Add("PropertyValue:" + data.Value);
                                writerLog.WriteLine("PropertyValue," + data.Value + "," + sheetID);
                            }
                        }
                    }
                }

                // Part references are redirected to the language copy, for example "GUID\abc"
                // becomes "GUID\CN-abc"; values already prefixed with CN or EN are left unchanged.
                if (data.Value.StartsWith(@"GUID\") && !data.Value.StartsWith(@"GUID\CN-") && !data.Value.StartsWith(@"GUID\EN-"))
                {
                    data.Value = data.Value.Replace(@"GUID\", @"GUID\" + prefix);
                }
                partsDatasNew.SetData(data);
            }
            partsDatas.Clear();
            partsDatas.SetDatas(partsDatasNew);


            GC.KeepAlive(this);
        }

        private bool ConvertDesignSymbolLpName(ref PartsDatas partsDatas, string sheetID, string prefix)
        {
            // Items without an "Lp_Key" need no light-distribution names and count as success.
            string key = partsDatas.GetValue("Lp_Key");
            if (string.IsNullOrEmpty(key))
            {
                GC.KeepAlive(this);
                return true;
            }
            string path;
            SpotPartsTreeLanguage language;
            // Any prefix that does not contain "CN" is treated as English.
            if (prefix.Contains("CN"))
            {
                language = SpotPartsTreeLanguage.CN;
                path = lpLightDistributionDatasPath_CN;
            }
            else
            {
                language = SpotPartsTreeLanguage.EN;
                path = lpLightDistributionDatasPath_EN;
            }

            // An empty path means the standard path had no "_JP"; the current names are logged and
            // left unchanged.
            if (string.IsNullOrEmpty(path))
            {
                ConvertDesignSymbolLpName_AddError(partsDatas, sheetID);
                return false;
            }

            // Looks up the key in the language-specific data file, with the common luminous
            // planner directory passed as a second location.
            LightDistributionData lpLightDistributionData = LpLightDistributionDatas.GetLightDistributionDataFromFile(path, Application.Directories.Parts.CommonLuminousPlanner, key, language);
            if (lpLightDistributionData == null)
            {
                ConvertDesignSymbolLpName_AddError(partsDatas, sheetID);
                return false;
            }

            // On success both display names are overwritten in place; no other property changes.
            partsDatas.SetValue("Lp_H_Name", lpLightDistributionData.H_Name);
            partsDatas.SetValue("Lp_Name1", lpLightDistributionData.Name1);

            GC.KeepAlive(this);
            return true;
        }

        private void ConvertDesignSymbolLpName_AddError(PartsDatas partsDatas, string sheetID)
        {
            string item;
            // Logs each of the two current names that is non-empty, at most once per sheet, so a
            // maintainer can see which lights lack translated data.
            item = partsDatas.GetValue("Lp_H_Name");
            if (!string.IsNullOrEmpty(item))
            {
                if (!err.Contains("Lp_H_Name:" + item))
                {
                    err.Add("Lp_H_Name:" + item);
                    writerLog.WriteLine("Lp_H_Name," + item + "," + sheetID);
                }
            }

            item = partsDatas.GetValue("Lp_Name1");
            if (!string.IsNullOrEmpty(item))
            {
                if (!err.Contains("Lp_Name1:" + item))
                {
                    err.Add("Lp_Name1:" + item);
                    writerLog.WriteLine("Lp_Name1," + item + "," + sheetID);
                }
            }

            GC.KeepAlive(this);
        }

        private static string GetNewPartsID(string oldID, string prefix)
        {
            // Null or empty becomes "". Otherwise this applies the same GUID rule as
            // ConvertProperty, for example "GUID\abc" with "EN-" gives "GUID\EN-abc".
            if (string.IsNullOrEmpty(oldID))
            {
                return "";
            }
            if (oldID.StartsWith(@"GUID\") && !oldID.StartsWith(@"GUID\CN-") && !oldID.StartsWith(@"GUID\EN-"))
            {
                return oldID.Replace(@"GUID\", @"GUID\" + prefix);
            }
            return oldID;
        }

        private string GetNewValue(string oldValue)
        {
            string newValue = oldValue;
            // Same value rule as ConvertProperty, without the exclusion lists; a missing value is
            // logged without a sheet ID.
            if (IsText(oldValue))
            {
                if (csv.ContainsKey("PropertyValue:" + oldValue))
                {
                    newValue = csv["PropertyValue:" + oldValue];
                }
                else
                {
                    if (!err.Contains("PropertyValue:" + oldValue))
                    {
                        err.Add("PropertyValue:" + oldValue);
                        writerLog.WriteLine("PropertyValue," + oldValue);
                    }
                }
            }
            GC.KeepAlive(this);
            return newValue;
        }


        private bool NoExchangeKey(string key)
        {
            // An empty or null key counts as excluded, so its value is never translated.
            if (string.IsNullOrEmpty(key))
            {
                GC.KeepAlive(this);
                return true;
            }
            if (noExchangeKeys.Contains(key))
            {
                GC.KeepAlive(this);
                return true;
            }
            // Prefix entries such as "接続口種類" also exclude keys that extend them, for example
            // numbered variants.
            foreach (string startsWith in noExchangeKeysStartsWith)
            {
                if (key.StartsWith(startsWith))
                {
                    GC.KeepAlive(this);
                    return true;
                }
            }
            return false;
        }

        private void CreateLanguageFolder(string baseName, string path)
        {
            string[] languages = { "CN", "EN" };
            for (int i = 0; i < languages.Length; i++)
            {
                string lang = languages[i];
                // For example, with baseName "PartsProgram", "…\PartsProgram_JP\Sheets\" becomes
                // "…\PartsProgram_CN\Sheets\". If the path has no "_JP" segment, the replacement
                // changes nothing and the path itself is checked.
                if (!Directory.Exists(path.Replace(baseName + "_JP", baseName + "_" + lang)))
                {
                    Directory.CreateDirectory(path.Replace(baseName + "_JP", baseName + "_" + lang));
                }

            }
            GC.KeepAlive(this);
        }
    }
}
