/*
 * Imports a packed selection-data file and turns its rows into equipment placements in the
 * drawing. The start handler, run from the panel button and also on entering the command, asks for
 * a *.RebroLinkFromNORLETIA file, unzips it into a temporary folder, reads DataLink.xml for the
 * file version and the per-workbook cell layouts, then reads each listed workbook with
 * SpreadsheetGear into PartsArrangementInfos. Part numbers are searched in up to four parts trees,
 * missing ones are reported, and after the user confirms in the selection dialog the matching
 * parts are cached, arranged, and room symbols are written to a custom property on rooms. The
 * errorMessage field is shared by the loading steps: the handler presets it, and later steps
 * either append debug detail to it or replace it. The AssortParts override groups placed entities
 * by the part-code prefix before '-' and adds them to the facility entity tree.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using SpreadsheetGear;
using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Entities.Architecture;
using ValleLia.Drawing;

using FacilityEntityDictionary = System.Collections.Generic.Dictionary<string, ValleLia.Databases.DbEntities>;
using ValleLia.Commands.Parts;
using Zone = ValleLia.Entities.General.Zone;

namespace ValleLia.Commands.Parts {
    /// <summary>
    /// 選定データによる設備配置コマンドクラスです。
    /// </summary>
    public class NorleTiaPartsArrangement : BimPartsArrangementCommon {

        /// <summary>
        /// 対応するファイルのバージョン情報を定義します。（例：Ver.1.0）
        /// </summary>
        private const int SupportMaxMajorVersion = 1;

        /// <summary>
        /// 選定データのファイルを解凍するためのパスワードです。
        /// </summary>
        private const string NorletiaPassword = "ZIP_PASSWORD_PLACEHOLDER";

        #region フィールド

        /// <summary>
        /// 設備配置コマンドのパネルクラスのインスタンスです。
        /// </summary>
        private NorleTiaPartsArrangementPanel panel;

        /// <summary>
        /// エラーメッセージの文字列です。
        /// </summary>
        private string errorMessage;

        #endregion

        /// <summary>
        /// Returns true unconditionally, so every instance of this subclass answers the base-class
        /// hook of the same name with true.
        /// </summary>
        protected override bool IsNorleTiaPartsArrangement() {
            return true;
        }

        /// <summary>
        /// A null or empty list returns before anything is built, so the entity tree is left
        /// untouched. Otherwise the PartEnts of every info are flattened into one list before
        /// grouping, so entities from different infos that share a prefix end up in the same tree
        /// item.
        /// </summary>
        protected override void AssortParts(List<AssortPartsInfo> assortInfoList) {
            if (assortInfoList == null || assortInfoList.Count == 0) {
                return;
            }
            var array = new List<FacilityEntity>();
            foreach (AssortPartsInfo info in assortInfoList) {
                array.AddRange(info.PartEnts);
            }

            // プレフィックスの部品コードでまとめて設備ツリーに配置します
            var dict = AssortPartsByPrefixPartsCode(array);
            AssortPartsOnEntityTree(dict);
        }

        /// <summary>
        /// 初期化処理オーバーライドメソッドです。
        /// </summary>
        /// <param name="cmd">コマンド名</param>
        /// <param name="args">コマンド引数</param>
        /// <param name="selectEntity">選定する部品設備配管機器</param>
        /// <returns>成功結果(true/false)</returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity) {
            // The command refuses to start unless the add-in flag is set; returning false here
            // means no panel is created.
            if (!ValleLia.Application.Info.DorritorIndustriesAddin) {
                ValleLia.Application.Message.Error("アドインの追加を行ってください。");
                return false;
            }

            // The panel's start button and OnEnter both lead to OnButtonStartClick, so the same
            // import flow runs either way.
            this.panel = new NorleTiaPartsArrangementPanel();
            this.panel.ButtonStartClick += OnButtonStartClick;
            this.AddPanel(this.panel, 10);
            return true;
        }

        /// <summary>
        /// 操作ガイドを表示します。
        /// </summary>
        public override void OnStart() {
            this.OperationMessage = "[開始する]ボタンを押します。";
        }

        /// <summary>
        /// 開始時処理オーバーライドメソッドです。
        /// </summary>
        public override void OnEnter() {
            // Runs the start handler directly with null event args when the command is entered, so
            // the file dialog opens at once without waiting for the panel button.
            OnButtonStartClick(this, null);
        }

        /// <summary>
        /// 図面状態変更時処理オーバーライドメソッドです。
        /// </summary>
        /// <param name="status">図面状態</param>
        public override void OnEnterStatus(CommandStatus status) {
            // The command stays enabled whatever the drawing state is.
            status.Enabled = true;
        }

        #region 開始ボタンクリック時の処理

        /// <summary>
        /// OpenFileDialogを表示して、ユーザが選択したファイル名を返します。
        /// </summary>
        /// <param name="filename">ユーザが選択したファイル名</param>
        /// <returns>ユーザーが OK を選択した場合は True、それ以外の場合は False</returns>
        private bool ShowOpenFileDialog(ref string filename) {
            // The same parameter key is used to read the initial folder and to store the chosen
            // folder, so the dialog reopens where the user last picked a file.
            string filemanageKey = "NorleTiaPartsArrangement.OpenFolder";

            // OpenFileDialogの初期パスを取得します。
            string initialDirectory = ValleLia.Application.Parameters.GetDirectory(filemanageKey);

            var dialog = new OpenFileDialog();
            dialog.InitialDirectory = initialDirectory;
            // Only the single selection-data extension is offered, and Multiselect is off, so
            // exactly one file comes back on OK.
            dialog.Filter = "選定データ" + "(*.RebroLinkFromNORLETIA)|*.RebroLinkFromNORLETIA";
            dialog.RestoreDirectory = true;
            dialog.Multiselect = false;
            // On cancel the ref argument is left as the caller passed it and false is returned. On
            // OK the full path is handed back and its folder is remembered.
            if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.OK) {
                var path = dialog.FileName;
                filename = path;
                // ファイルの保存フォルダを記憶します。
                string folder = Path.GetDirectoryName(path);
                ValleLia.Application.Parameters.set_String(filemanageKey, folder);
                return true;
            }
            return false;
        }

        /// <summary>
        /// 選定データのファイルを解凍するメソッドです。
        /// </summary>
        /// <param name="filename">選定結果ファイル名</param>
        /// <param name="decompFolder">解凍先フォルダ名</param>
        /// <returns>解凍の成否(true/false)</returns>
        private bool DecompressNorleTiaFile(string filename, ref string decompFolder) {
            // An empty name returns false before a temporary folder is created, so nothing needs
            // cleaning up on this path.
            if (string.IsNullOrEmpty(filename)) {
                return false;
            }
            // A fresh temporary folder is made on every call. The caller receives it through
            // decompFolder only when decompression succeeds.
            string directoryName = ValleLia.Application.Temporary.CreateFolder();
            bool result = false;
            try {
                // The archive is extracted with the password constant. Any exception from the zip
                // call is caught below and reported as a false result, not thrown.
                ValleLia.Application.Zip.Decompress(filename, directoryName, NorletiaPassword, null);
                result = true;
                decompFolder = directoryName;
            } catch (Exception ex) {
                // Exception text is added only when both the global debug switch and the named
                // debug flag are on. Otherwise errorMessage keeps the generic text the caller set.
                if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("NorleTiaDebug")) {
                    errorMessage += "\n" + ex.Message;
                }
            }
            // When decompression fails the folder is deleted here, because decompFolder was never
            // assigned and the caller's cleanup would not find it.
            if (!result) {
                ValleLia.Application.Temporary.DeleteFolder(directoryName);
            }

            return result;
        }

        /// <summary>
        /// 選定データのデータ連係表を、データ連係のモデルに読込みます
        /// </summary>
        /// <param name="decompFolder">解凍されたフォルダ名</param>
        /// <param name="excelSettingDic">データ連係モデルの読込対象格納リスト</param>
        /// <returns>読込み成否(true/false)</returns>
        private bool LoadNorleTiaXMLFile(string decompFolder, Dictionary<string, List<DataLinkExcelSetting>> excelSettingDic) {

            // Returns false for a missing folder or a null target dictionary, before any file
            // access.
            if (string.IsNullOrEmpty(decompFolder) || excelSettingDic == null) {
                return false;
            }

            // データ連係表のファイルを読み込む準備をします
            var path = Path.Combine(decompFolder, "DataLink.xml");
            var xmlDoc = new XmlDocument();

            try {
                // A missing or malformed DataLink.xml ends the load with false. Its exception text
                // is kept only in debug mode.
                xmlDoc.Load(path);
            } catch (Exception ex) {
                if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("NorleTiaDebug")) {
                    errorMessage += "\n" + ex.Message;
                }
                return false;
            }

            // データ連係表のルートエレメントを取得します
            var root = xmlDoc.DocumentElement;
            // A document without a root element counts as a failed load.
            if (root == null) {
                return false;
            }

            // A FileVersion element must have been seen and accepted. A file that has only
            // DataLink elements is rejected further down even if they all parse.
            bool IsLoadedVersion = false;
            // ファイルバージョンとデータ連係をパースする
            foreach (XmlNode child in root.ChildNodes) {
                XmlElement element = child as XmlElement;

                if (element == null) {
                    continue;
                }

                // Child elements are handled in document order, and the first failing FileVersion
                // or DataLink stops the whole load. Elements with any other name are ignored, and
                // every FileVersion that appears is checked.
                switch (element.Name) {
                    // ファイルバージョンのタグの場合
                    case "FileVersion":
                        if (!TryParseFileVersionInDkXML(element)) {
                            return false;
                        }
                        IsLoadedVersion = true;
                        break;
                    // データリンクのタグの場合
                    case "DataLink":
                        if (!TryParseDataLinkInDkXML(element, excelSettingDic)) {
                            return false;
                        }
                        break;
                }
            }
            // Reached only when every element parsed. The version flag then decides whether the
            // file is accepted at all.
            if (!IsLoadedVersion) {
                return false;
            }
            // DataLink entries whose cell range is empty are not stored. A file made only of such
            // entries leaves the dictionary empty and is rejected here.
            if (excelSettingDic.Count == 0) {
                // 選定結果がありません。
                return false;
            }
            return true;
        }

        /// <summary>
        /// 選定データのデータ連係表のバージョン情報をパースするメソッドです。
        /// </summary>
        /// <param name="xmlElement">ファイルバージョンのタグに該当するエレメント</param>
        /// <returns>読込み成否(true/false)</returns>
        private bool TryParseFileVersionInDkXML(XmlElement xmlElement) {
            // The element must hold exactly one child node, and that node must be text. An element
            // with an attribute-only form or with mixed content returns false.
            if (xmlElement != null && xmlElement.HasChildNodes && (xmlElement.ChildNodes.Count == 1)) {
                // パースします。
                XmlNode xmlNode = xmlElement.FirstChild;
                XmlText xmlText = xmlNode as XmlText;
                if (xmlText == null) {
                    return false;
                }

                string fileVersionValue = xmlText.Value;
                if (string.IsNullOrEmpty(fileVersionValue)) {
                    return false;
                }
                // Only the part before the first '.' is checked. For example "1.3" gives major 1,
                // which is within SupportMaxMajorVersion, so the result is true. "2.0" gives major
                // 2 and the unsupported-version message. "0.9" or a non-numeric value fails the
                // positive check and returns false with no new message.
                string[] fileVersionArray = fileVersionValue.Split(new[] { '.' });
                int fileVersionMajor = 0;
                if (int.TryParse(fileVersionArray[0], out fileVersionMajor) && fileVersionMajor > 0) {
                    // 対応していないバージョンです。
                    if (fileVersionMajor > SupportMaxMajorVersion) {
                        var message = "対応していないファイルバージョンです。\nVer.{0}";
                        // The message replaces errorMessage instead of appending to it, so this
                        // version text is what the user sees.
                        errorMessage = string.Format(message, fileVersionValue);
                        return false;
                    }
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 選定データのデータ連係表のデータ連係で記載された情報をパースするメソッドです。
        /// </summary>
        /// <param name="xmlElement">データ連係のタグのエレメント</param>
        /// <param name="excelSettingDic">データ連係表の設定</param>
        /// <returns>パース成否(true/false)</returns>
        private bool TryParseDataLinkInDkXML(XmlElement xmlElement, Dictionary<string, List<DataLinkExcelSetting>> excelSettingDic) {

            // Either argument missing counts as a parse failure, and that failure aborts
            // LoadNorleTiaXMLFile.
            if (xmlElement == null || excelSettingDic == null) {
                return false;
            }

            // 対象ファイルの情報をパースします
            var infoTuple = ParseDataLinkExcelInfoInDkXML(xmlElement);
            if (infoTuple == null) {
                return false;
            }
            // The workbook file name is the dictionary key. The sheet name is passed to
            // CreateInstanceFromDkXML together with the element.
            string keyFileName = infoTuple.Item1;

            // データ連係表の枠に記載された情報をパースして、
            // DataLinkExcelSetting クラス をインスタンス生成します
            DataLinkExcelSetting setting = DataLinkExcelSetting.CreateInstanceFromDkXML(infoTuple.Item2, xmlElement);

            // 作成したインスタンスは null になるケースが僅かにあるため、ここで判定します。
            if (setting == null) {
                // A null setting is treated as a failure of the whole DataLink, not as a skip.
                return false;
            }

            // 属性の値はつかめたものの
            // セルの配置場所が記載されていない場合、
            // この処理においては「なし」とみなして、次に移る
            if (setting.CellRange.Count == 0) {
                // Returning true keeps parsing the other DataLink elements while leaving this one
                // out of the dictionary.
                return true;
            }

            // XMLファイル内に新規のファイル名があるのならば、
            if (!excelSettingDic.ContainsKey(keyFileName)) {
                // Settings are grouped by workbook file name, so
                // LoadExcelFilesByDataLinkExcelSetting opens each workbook only once for all of
                // its settings.
                excelSettingDic[keyFileName] = new List<DataLinkExcelSetting>();
            }

            // データ連係表をモデルを格納しておきます
            excelSettingDic[keyFileName].Add(setting);

            // The setting has been added under its workbook key. Settings sharing a file keep the
            // order in which they appeared in the XML.
            return true;
        }

        /// <summary>
        /// 選定データのデータ連係表パスを取得するメソッドです。
        /// </summary>
        /// <param name="xmlElement">データ連係のタグのエレメント</param>
        /// <returns>データ連係表のファイル名とシート名。見つからない場合はnull</returns>
        private Tuple<string, string> ParseDataLinkExcelInfoInDkXML(XmlElement xmlElement) {
            // A null element yields null, which the caller treats as a failed DataLink.
            if (xmlElement == null) {
                return null;
            }
            XmlElement fileElement = null;
            // Only the first child element named File is used. Any later File elements are
            // ignored.
            foreach (XmlNode child in xmlElement.ChildNodes) {
                XmlElement childElement = child as XmlElement;
                if (childElement == null) {
                    continue;
                }

                if (childElement.Name == "File") {
                    fileElement = childElement;
                    break;
                }
            }

            // データ連係タグにファイルタグが無い場合
            if (fileElement == null) {
                return null;
            }

            string fileName = null;
            string sheetName = null;

            foreach (XmlNode fileChild in fileElement.ChildNodes) {
                XmlElement fileInfoElement = fileChild as XmlElement;
                // A child is used only when it holds exactly one text node. Empty, nested or
                // mixed-content children are skipped.
                if (fileInfoElement == null || !fileInfoElement.HasChildNodes || fileInfoElement.ChildNodes.Count != 1) {
                    continue;
                }

                XmlNode fileInfoNode = fileInfoElement.FirstChild;
                XmlText fileInfoText = fileInfoNode as XmlText;
                if (fileInfoText == null) {
                    continue;
                }

                switch (fileInfoElement.Name) {
                    case "FileName":
                        // The first non-empty FileName wins. An empty one does not count, so a
                        // later FileName can still fill it.
                        if (string.IsNullOrEmpty(fileName)) {
                            fileName = fileInfoText.Value;
                        }
                        break;

                    case "SheetName":
                        if (string.IsNullOrEmpty(sheetName)) {
                            sheetName = fileInfoText.Value;
                        }
                        break;
                }
            }

            // ファイル名、シート名を取得して
            if (!string.IsNullOrEmpty(fileName) && !string.IsNullOrEmpty(sheetName)) {
                // A tuple is returned only when both values were found. If either is missing or
                // empty the result is null.
                return new Tuple<string, string>(fileName, sheetName);
            }

            return null;
        }

        /// <summary>
        /// Builds one NorleTiaPartsArrangementInfo per cell range of every setting by reading each
        /// listed workbook from the extracted folder. Any failure, whether an escaping path, a
        /// missing sheet, an empty attribute list, a parse error on a kept row or an exception,
        /// discards everything and returns null. The caller then shows errorMessage.
        /// </summary>
        private PartsArrangementInfos LoadExcelFilesByDataLinkExcelSetting(string folder, Dictionary<string, List<DataLinkExcelSetting>> excelSettingDic) {

            // Returns null for missing input, the same result as a failed load.
            if (string.IsNullOrEmpty(folder) || excelSettingDic == null) {
                return null;
            }

            // 選定結果のモデルインスタンス
            PartsArrangementInfos infos = null;

            // excelファイルの読込みたインスタンス
            IWorkbook workbook = null;

            try {
                // The result is created inside the try, so an exception anywhere below leaves it
                // null through the catch.
                infos = new PartsArrangementInfos();
                foreach (string strFileName in excelSettingDic.Keys) {

                    // データ連系表記載対象のファイル名をexcelでオープンします
                    string excelPath = Path.GetFullPath(Path.Combine(folder, strFileName));
                    // The combined path is resolved first and must stay inside the extracted
                    // folder. A key such as "..\\x.xlsx" that resolves outside it aborts the whole
                    // load.
                    if (!IsPathInFolder(folder, excelPath)) {
                        return null;
                    }
                    // The workbook variable stays set while it is open, so the finally block can
                    // close it on an early return or an exception.
                    workbook = Factory.GetWorkbook(excelPath);

                    // Every setting recorded for this file is read against the one open workbook.
                    foreach (DataLinkExcelSetting setting in excelSettingDic[strFileName]) {
                        // データ連系表の設定取得

                        // シートの名前を取得します
                        var sheetList = setting.CellRange.GetSheetNames();
                        // A setting with no sheet names aborts the load. When several names are
                        // present only the first is read.
                        if (sheetList.Count == 0) {
                            return null;
                        }
                        // とりあえず、先頭のシートの値だけを取得する
                        var sheetName = sheetList.ElementAt(0);

                        // モデルに記載されていたシート名でexcelブックからシートを取得する
                        var worksheet = workbook.Worksheets[sheetName];
                        // A sheet named in the XML but absent from the workbook aborts the load.
                        if (worksheet == null) {
                            return null;
                        }

                        // 属性情報のリストを取得する
                        var attrItemList = setting.AttrItemList;
                        // A setting without attribute items aborts the load instead of producing
                        // empty rows.
                        if (attrItemList.Count == 0) {
                            return null;
                        }

                        // 矩形範囲ごとに選定データを取得する
                        foreach (DataLinkCellRange cellRange in setting.CellRange) {
                            // NorleTiaPartsArrangementInfoは独自プロパティ「室記号」付きのクラスです
                            var info = new NorleTiaPartsArrangementInfo();
                            // Parse errors are collected per range, and they only matter if the
                            // row is kept after the part-code check below.
                            var parseErrorList = new System.Collections.Specialized.StringCollection();

                            // Each attribute's row and column are offsets from the range origin.
                            // For example, a range at row 5, column 2 with an attribute at row 0,
                            // column 3 reads cell [5, 5], and an error message would report it
                            // 1-based as column 6, row 6.
                            foreach (DataLinkAttrItem attr in attrItemList) {

                                // セルの座標を求めます
                                int row = attr.Row;
                                int translatedRow = cellRange.Row + row;

                                int col = attr.Column;
                                int translatedCol = cellRange.Column + col;

                                // 求めた行と列で、excelに記載された値を取得する
                                var excelCell = worksheet.Cells[translatedRow, translatedCol];
                                // A null cell leaves that property at its default and adds no
                                // error.
                                if (excelCell == null) {
                                    continue;
                                }
                                // The cell's displayed Text is used and trimmed. A null text
                                // becomes an empty string, which then fails the Level or Count
                                // parse.
                                string value = excelCell.Text;
                                if (value != null) {
                                    value = value.Trim();
                                }
                                else {
                                    value = "";
                                }

                                // Excelファイルから取得した値を、モデルの属性情報に振り分けます
                                string proId = attr.PropertyID;
                                // PartsNumber fills PartsCode and PartsName fills PartsNumber.
                                // PartsNumber is the key that LookupDorritorPartsID and the later
                                // loops search by, while PartsCode supplies the prefix grouping.
                                if (proId == "PartsNumber") {
                                    info.PartsCode = value;
                                }
                                else if (proId == "PartsName") {
                                    info.PartsNumber = value;
                                }
                                else if (proId == "Floor") {
                                    info.BaseFloorName = value;
                                }
                                else if (proId == "Space") {
                                    info.RoomName = value;
                                }
                                else if (proId == "Symbol") {
                                    info.RoomSymbol = value;
                                }
                                else if (proId == "Level") {
                                    // The Level code is converted to its floor or ceiling text. An
                                    // unrecognised code records an error with the file, sheet and
                                    // 1-based cell.
                                    string convertedLevel = "";
                                    if (TryGetLevetText(value, ref convertedLevel)) {
                                        info.RoomHeightKey = convertedLevel;
                                    }
                                    else {
                                        parseErrorList.Add($"Error: Levelが不正(value=\"{value}\")。{strFileName}[{sheetName}] {translatedCol + 1}列{translatedRow + 1}行目");
                                    }
                                }
                                else if (proId == "Count") {
                                    // Count must be an integer. Otherwise an error is recorded and
                                    // Count keeps its default.
                                    int count = 0;
                                    if (int.TryParse(value, out count)) {
                                        info.Count = count;
                                    }
                                    else {
                                        parseErrorList.Add($"Error: Countが不正(value=\"{value}\")。{strFileName}[{sheetName}] {translatedCol + 1}列{translatedRow + 1}行目");
                                    }
                                }
                                else if (proId.StartsWith("Items.")) {
                                    // The key is everything after the first dot. For example
                                    // "Items.Width" stores under "Width" and "Items.A.B" stores
                                    // under "A.B". A bare "Items." gives an empty key and is
                                    // ignored.
                                    int index = proId.IndexOf('.');
                                    string dataKey = proId.Substring(index + 1);
                                    if (!string.IsNullOrEmpty(dataKey)) {
                                        info.PartsInfoData[dataKey] = value;
                                    }
                                }
                            }
                            // Ranges without a part code are dropped before the error check, so a
                            // blank row with a bad Level or Count does not abort the load.
                            if (string.IsNullOrEmpty(info.PartsCode)) {
                                continue;
                            }
                            // One parse error in a kept row fails the whole import. The details
                            // reach errorMessage only in debug mode.
                            if (parseErrorList.Count > 0) {
                                if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("NorleTiaDebug")) {
                                    foreach (string errorItem in parseErrorList) {
                                        errorMessage += "\n" + errorItem;
                                    }
                                }
                                return null;
                            }
                            infos.Add(info);
                        }
                    }
                    // The workbook is closed once all of its settings are read. It is then nulled
                    // so the finally block does not close it a second time.
                    workbook.Close();
                    workbook = null;
                }
            } catch (Exception ex) {
                // Any exception, such as an unreadable workbook or a bad cell index, turns the
                // whole result into null.
                if (ValleLia.Application.Debug && ValleLia.Application.get_Debug("NorleTiaDebug")) {
                    errorMessage += "\n" + ex.Message;
                }
                infos = null;
            }
            finally {
                // Closes a workbook left open by an early return or an exception inside the file
                // loop.
                if (workbook != null) {
                    workbook.Close();
                }
            }
            return infos;
        }

        /// <summary>
        /// 指定したパスが解凍先フォルダの内側にあるかを判定します。
        /// </summary>
        /// <param name="folder">解凍先フォルダ名</param>
        /// <param name="path">判定するパス</param>
        /// <returns>フォルダの内側にある場合はtrue</returns>
        private static bool IsPathInFolder(string folder, string path) {
            // Both paths are normalised with GetFullPath. A trailing separator is added to the
            // base so that, for example, "tmp\\abcd\\x" does not count as inside "tmp\\abc".
            string baseFolder = Path.GetFullPath(folder);
            if (!baseFolder.EndsWith(Path.DirectorySeparatorChar.ToString())) {
                baseFolder += Path.DirectorySeparatorChar;
            }
            string fullPath = Path.GetFullPath(path);
            // The prefix test ignores case. A path equal to the folder itself, without a trailing
            // separator, is not inside.
            return fullPath.StartsWith(baseFolder, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// データ連係で、フロアの選定結果の欄に記載された文字列を
        /// コンバートするメソッドです。
        /// </summary>
        /// <param name="levelCode">データ連係表記載の文字列</param>
        /// <param name="text">コンバート結果の文字列</param>
        /// <returns>コンバート成否(true/false)</returns>
        private bool TryGetLevetText(string levelCode, ref string text) {

            // A null or empty code is rejected. This also keeps the indexer on the first character
            // below from failing.
            if (string.IsNullOrEmpty(levelCode)) {
                return false;
            }

            // 「100」なら 「床」 に
            // 「200」なら 「天井」 に
            // 「300」なら 「天井内」 に
            //
            // それ以外はコード桁の変更のみ行い再判定
            // 例）101 -> 100 のケース
            //     201 -> 200 のケース
            //     301 -> 300 のケース

            for (int i = 0; i < 2; i++) {

                // Two passes at most. The first matches the code exactly, and the second retries
                // with the first character followed by "00". For example "201" becomes "200",
                // which gives 天井; "2" becomes "200" as well; "401" becomes "400" and fails.
                switch (levelCode) {
                    case "100":
                        text = "床";
                        return true;

                    case "200":
                        text = "天井";
                        return true;

                    case "300":
                        text = "天井内";
                        return true;
                }

                // 先頭の一桁に固定値 "00" を付けて再判定する
                levelCode = $"{levelCode[0]}{"00"}";
            }

            // Neither pass matched, so the result is false and the text argument is left
            // unchanged.
            return false;
        }

        /// <summary>
        /// 選定データの部品番号を機器部材から探すメソッドです。
        /// </summary>
        /// <param name="infos">選定結果モデル</param>
        /// <returns>機器部材情報</returns>
        private NorletiaPartsSet LookupDorritorPartsID(PartsArrangementInfos infos) {
            // Every PartsNumber, including duplicates and empty values, goes into the set as a
            // search key before any tree is searched.
            var set = new NorletiaPartsSet();

            // 機器部材に対する検索キー配列にムーブ
            int size = infos.Count;
            for (int i = 0; i < size; ++i) {
                set.Add(infos[i].PartsNumber);
            }
            // The wait cursor is restored in the finally block, even if a search throws.
            var waitCursor = SetWaitCursor();
            try {
                // 最初にコモンメーカ用ローカルの「機器･器具[部材]」から検索する
                SpotPartsTree tree = ValleLia.Application.SpotPartsTreeMakerLocal.FindTreeByFullName(new[] {
                        "機器･器具[部材]",
                        set.MakerName
                });
                // The sources are searched in a fixed order: the local common-maker tree, then the
                // shared common-maker tree, then the local user tree, then the shared user tree.
                // The two shared sources are used only when sharing is enabled. The first
                // CollectParts that returns true ends the search, and the set is returned either
                // way.
                var partsSheet = new PartsSheets();
                partsSheet.FileType = PartsSheetFileTypes.MakerPartsStarted;
                var partsSearchDb = new PartsSearchDatabase(ValleLia.Application.Directories.Parts.CommonMakerSearchSheets, false);
                if (CollectParts(set, tree, partsSheet, partsSearchDb)) {
                    return set;
                }

                // 1回目に見つからない場合
                // 納入品リンクの機能が有効になっていて
                if (ValleLia.Application.SharingSettings.EnabledSharingParts) {

                    // コモンメーカ用リンクの「機器･器具[部材]」から検索する
                    tree = ValleLia.Application.SpotPartsTreeMakerSharing.FindTreeByFullName(new[] {
                        "機器･器具[部材]",
                        set.MakerName
                    });
                    // Each source gets a new PartsSheets with its own file type and its own search
                    // database, so nothing from the previous attempt is carried over.
                    partsSheet = new PartsSheets();
                    partsSheet.FileType = PartsSheetFileTypes.MakerSharingPartsStarted;
                    partsSearchDb = new PartsSearchDatabase(ValleLia.Application.SharingSettings.FullPathMakerPartsSearchSheet, false);
                    if (CollectParts(set, tree, partsSheet, partsSearchDb)) {
                        return set;
                    }
                }

                // 共通ユーザ用ローカルの「機器･器具[部材]」から検索する
                tree = ValleLia.Application.SpotPartsTreeUserLocal.FindTreeByName("機器･器具[部材]");
                // The user trees are looked up by name alone, unlike the maker trees, which also
                // use set.MakerName.
                partsSheet = new PartsSheets();
                partsSheet.FileType = PartsSheetFileTypes.UserPartsStarted;
                partsSearchDb = new PartsSearchDatabase(ValleLia.Application.Directories.Parts.CommonUserSearchSheets, false);
                if (CollectParts(set, tree, partsSheet, partsSearchDb)) {
                    return set;
                }
                // The shared user tree is the last source searched.
                if (ValleLia.Application.SharingSettings.EnabledSharingParts) {
                    // 共通ユーザ用リンクの「機器･器具[部材]」から検索する
                    tree = ValleLia.Application.SpotPartsTreeUserSharing.FindTreeByName("機器･器具[部材]");
                    partsSheet = new PartsSheets();
                    partsSheet.FileType = PartsSheetFileTypes.UserSharingPartsStarted;
                    partsSearchDb = new PartsSearchDatabase(ValleLia.Application.SharingSettings.FullPathPartsSearchSheet, false);
                    if (CollectParts(set, tree, partsSheet, partsSearchDb)) {
                        return set;
                    }
                }
            } finally {
                // The cursor is put back whether a source returned early or no source matched.
                RestoreCursor(waitCursor);
            }

            // Reached when no source returned true. The set is returned in whatever state
            // CollectParts left it.
            return set;
        }

        /// <summary>
        /// 選定結果の部品コードの接頭辞のリストを返すメソッドです。
        /// </summary>
        /// <param name="infos">選定結果モデル</param>
        /// <returns>接頭子の部品コード</returns>
        private IList<string> GetPrefixPartsCodeList(PartsArrangementInfos infos) {
            // The returned list runs parallel to infos, one entry per info in the same order. For
            // example "AC-01-2" gives "AC", a code without '-' gives the whole code, and an empty
            // code gives "".
            var systemList = new List<string>();
            foreach (PartsArrangementInfo info in infos) {
                if (!string.IsNullOrEmpty(info.PartsCode)) {
                    string[] codes = info.PartsCode.Split(new[] { '-' });
                    systemList.Add(codes[0]);
                }
                else {
                    systemList.Add("");
                }
            }
            return systemList;
        }

        /// <summary>
        /// 選定結果を、接頭辞の部品コードでまとめるメソッドです。
        /// </summary>
        /// <param name="partsEntList">選定結果の機器のリスト</param>
        /// <returns>選定結果の機器の辞書インスタンス</returns>
        private FacilityEntityDictionary AssortPartsByPrefixPartsCode(List<FacilityEntity> partsEntList) {
            // A null list gives an empty dictionary, so AssortPartsOnEntityTree then adds no
            // items.
            var dict = new FacilityEntityDictionary();

            if (partsEntList == null) {
                return dict;
            }

            foreach (FacilityEntity partsEnt in partsEntList) {
                string prefixKey = "";
                if (!string.IsNullOrEmpty(partsEnt.PartsCode)) {
                    // The key is the text before the first '-'. Entities with no part code all
                    // share the "" key.
                    prefixKey = partsEnt.PartsCode.Split('-')[0];
                }

                // Each prefix gets its own DbEntities, created on first sight.
                if (!dict.ContainsKey(prefixKey)) {
                    dict[prefixKey] = new DbEntities();
                }
                dict[prefixKey].Add(partsEnt);
            }
            return dict;
        }

        /// <summary>
        /// 接頭辞の部品コードごとに設備ツリーに配置するメソッドです。
        /// </summary>
        /// <param name="partsEntDict">選定結果の機器の辞書インスタンス</param>
        private void AssortPartsOnEntityTree(FacilityEntityDictionary partsEntDict) {
            // A null dictionary leaves the tree untouched.
            if (partsEntDict == null) {
                return;
            }

            // The keys are copied and sorted with the default string comparer, so tree items are
            // added in prefix order and not in dictionary order.
            var strList = new List<string>();
            foreach (string keyString in partsEntDict.Keys) {
                strList.Add(keyString);
            }
            strList.Sort();

            var setting = new EntityTreeSetting();

            foreach(string prefix in strList) {
                var dbEnts = partsEntDict[prefix];
                // Within one prefix, entity IDs are grouped under their ExternalID. For example
                // three entities with ExternalIDs 7, 7 and 9 give {7: [id, id], 9: [id]}.
                var dict = new Dictionary<uint, List<uint>>();
                foreach(var ent in dbEnts.Values) {
                    if(!dict.ContainsKey(ent.ExternalID)) {
                        dict[ent.ExternalID] = new List<uint>();
                    }
                    dict[ent.ExternalID].Add(ent.ID);
                }
                // Each prefix becomes one tree item labelled with the prefix, holding that
                // ExternalID-to-ID map.
                var item = new EntityTreeItem(prefix, null);
                item.IDs = dict;
                setting.Add(item);
            }
            // The items are appended under the facility BIM kind. The settings are then saved to
            // the document, and the kind control is refreshed so the new items show.
            EntityTreeSettings settings = this.Document.EntityTreePanel.Settings;
            string kindName = settings.GetBIMKindName(EntityTreeSettings.BimType.Facility);
            settings.AddValueList(kindName, setting);
            this.Document.EntityTreeSettingsSave();
            this.Document.EntityTreePanel.UpdateKindNameControl(kindName);

        }

        /// <summary>
        /// 選定結果の室記号をカスタム属性に反映するメソッドです。
        /// </summary>
        /// <param name="info">選定結果</param>
        private void UpdateRoomSymbol(NorleTiaPartsArrangementInfo info) {
            // Rooms are looked up by name, floor and GUID. Only the first room-type Zone found is
            // handled, after which the method returns.
            foreach (var list in GetRooms(info.RoomName, info.BaseFloorName, info.RoomGUID).Values) {
                foreach (var zone in list) {
                    if (!(zone is Zone)) {
                        continue;
                    }
                    var room = zone as Zone;
                    if (!room.IsRoom) {
                        continue;
                    }
                    // External rooms are not given the symbol. The method still stops at the first
                    // room found, even when that room is external.
                    if (!room.IsExternal) {
                        // The key and tab name must match the ones that
                        // ContainsRoomSymbolCustomProperty and AddRoomSymbolCustomProperty use.
                        string CustomKey = "UnCategorizedKey";
                        string TabName = "室記号(NORLETIA)";
                        room.set_CustomProperty(CustomKey, TabName, info.RoomSymbol);
                    }
                    // Stops after the first room, so at most one room per info receives the
                    // symbol.
                    return;
                }
            }
        }

        /// <summary>
        /// 選定結果の室記号をカスタム属性に反映するメソッドです。
        /// </summary>
        /// <param name="infos">選定結果</param>
        private void UpdateRoomSymbol(PartsArrangementInfos infos) {

            //非幾何プロパティに室記号のプロパティがあるかチェック無かったら追加する
            if (!ContainsRoomSymbolCustomProperty()) {
                // The property definition is ensured once, before any room is written.
                AddRoomSymbolCustomProperty();
            }

            // Infos that are not NorleTia infos, or that lack a floor, room name or symbol, are
            // skipped without error.
            foreach (var infoBase in infos) {
                var info = infoBase as NorleTiaPartsArrangementInfo;
                if (info == null) {
                    continue;
                }
                if (string.IsNullOrEmpty(info.BaseFloorName)) {
                    continue;
                }
                if (string.IsNullOrEmpty(info.RoomName)) {
                    continue;
                }
                if (string.IsNullOrEmpty(info.RoomSymbol)) {
                    continue;
                }
                UpdateRoomSymbol(info);
            }
            // Updated entities are flushed once after the loop, not once per room.
            this.FlushUpdateEntities(true);
        }

        /// <summary>
        /// 非幾何プロパティに室記号が含まれているかを
        /// ブーリアン値で返すメソッドです。
        /// </summary>
        /// <returns>含まれている場合はtrue</returns>
        private bool ContainsRoomSymbolCustomProperty() {

            // 非幾何プロパティの設定情報にアクセスする
            CustomPropertySetting RoomSymbol = this.CustomPropertySettings.Find("UnCategorizedKey", "室記号(NORLETIA)");

            // 見つからない場合はfalse
            if (RoomSymbol == null) {
                // No definition under that key and name means the property is treated as absent
                // and will be added.
                return false;
            }

            // テキスト型はOK
            if (RoomSymbol is CustomTextPropertySetting) {
                // A text-type definition counts as present whatever its targets are. Any other
                // type counts only if its targets include the room entity's full key.
                return true;
            }

            // 室が対象になっていれば true
            string targetCode = "General.Zone.Room";
            var RoomTarget = RoomSymbol.TargetList.Contains(ValleLia.Application.EntityInfos[targetCode].FullKey);

            return RoomTarget;
        }

        /// <summary>
        /// 非幾何プロパティに室記号を追加するメソッドです。
        /// </summary>
        private void AddRoomSymbolCustomProperty() {

            // The settings are read from the drawing's settings entity and written back to it
            // below, so this change is stored with the drawing data.
            ValleLia.Entities.Drawing.CustomPropertySettings entity = this.GetCustomPropertySettingsEntity();
            ValleLia.Tools.CustomPropertySettings settings = entity.GetCustomPropertySettings();
            // The `as` cast yields null for a non-text definition with the same name, and in that
            // case a new text definition is added.
            var RoomSymbol = settings.Find("UnCategorizedKey", "室記号(NORLETIA)") as CustomTextPropertySetting;
            if (RoomSymbol == null) {
                RoomSymbol = new CustomTextPropertySetting();
                RoomSymbol.SetPropertyName("UnCategorizedKey", "室記号(NORLETIA)");
                settings.Add(RoomSymbol);
            }

            string targetCode = "General.Zone.Room";
            string targetName = ValleLia.Application.EntityInfos[targetCode].FullKey;
            // The room target is added only once, so repeated calls do not duplicate it.
            if(!RoomSymbol.TargetList.Contains(targetName)) {
                RoomSymbol.TargetList.Add(targetName);
            }

            // 非幾何プロパティ情報を図面データへ保存する
            entity.SetCustomPropertySettings(settings);
        }

        // 開始ボタンが押下されたときの処理を行います。
        private void OnButtonStartClick(object sender, EventArgs e) {
            // Each step either continues or shows errorMessage and returns. The finally block
            // always ends the progress bar and deletes the temporary folder, but it ends the
            // command only when isEnd is set.
            string filename = null;
            if (!this.ShowOpenFileDialog(ref filename)) {
                return;
            }

            // 開始処理に時間がかかるため、プログレスを表示しておく
            ValleLia.Application.ProgressBar.Start(false, null, 0, 3, 1, 1);

            // Stays empty until decompression succeeds, so the cleanup below deletes only a folder
            // this handler owns.
            string decompFolder = "";

            // 確実に、プログレスバーを終了させるために try で限定。ここから下を…
            var isEnd = false;
            // Early error returns leave isEnd false, so the command stays active after the
            // message.
            try {

                // This generic text is what the user sees unless a step replaces it, as the
                // version check does, or appends debug detail to it.
                this.errorMessage = "ファイル書式が不正です。破損している可能性があります。";
                if (!this.DecompressNorleTiaFile(filename, ref decompFolder)) {
                    ValleLia.Application.MessageBox.ShowError(errorMessage, this.Name);
                    return;
                }
                // The first progress range has three steps, one per loading stage.
                ValleLia.Application.ProgressBar.PerformStep();

                var excelSettingDic = new Dictionary<string, List<DataLinkExcelSetting>>();
                if (!this.LoadNorleTiaXMLFile(decompFolder, excelSettingDic)) {
                    ValleLia.Application.MessageBox.ShowError(errorMessage, this.Name);
                    return;
                }
                ValleLia.Application.ProgressBar.PerformStep();

                // 選定データを作って
                PartsArrangementInfos infos = LoadExcelFilesByDataLinkExcelSetting(decompFolder, excelSettingDic);
                if (infos == null) {
                    ValleLia.Application.MessageBox.ShowError(errorMessage, this.Name);
                    return;
                }

                // The progress bar is restarted with a 0 to 100 range for the parts lookup stage.
                ValleLia.Application.ProgressBar.End();
                ValleLia.Application.ProgressBar.Start(false, null, 0, 100, 1, 1);

                // 選定データの部材を探します
                NorletiaPartsSet set = LookupDorritorPartsID(infos);
                // Collects each part number that could not be found, once per distinct number.
                var strList = new ValleLia.Tools.StringCollection();
                int size = infos.Count;
                for (int i = 0; i < size; ++i) {
                    // 選定データの形名に対応する部材を探して結果を返します。
                    var info = infos[i];
                    var buff = info.PartsNumber;
                    PartsItem partsItem = null;
                    string layerName = null;
                    // A found part gives the info its parts path and layer. Infos that are not
                    // found keep their defaults and are still passed to the selection dialog.
                    if (set.TryGetPartsInfo(buff, ref partsItem, ref layerName)) {
                        info.SetCsvPartsPath(partsItem.FullID);
                        info.LayerName = layerName;
                    }
                    else {
                        // 部材が見つからなかった情報を記録する
                        if (!strList.Contains(buff)) {
                            // Duplicates are skipped, so the not-found dialog lists each missing
                            // number once.
                            strList.Add(buff);
                        }
                    }
                }

                // ユーザーアクション要求。ここから……
                ValleLia.Application.ProgressBar.End();
                {
                    // 部品コードが見つからなかった設定リストに何らかが収集されていたら
                    if (strList.Count > 0) {
                        // The not-found dialog is informational only. Its result is not checked,
                        // and the selection dialog opens afterwards either way.
                        var notFoundDialog = new NorleTiaPartsArrangementNotFoundDialog();
                        notFoundDialog.Text = this.Name;
                        notFoundDialog.NotFoundPartsArray = strList.ToArray();
                        notFoundDialog.MakerName = "サンプル製作所";
                        notFoundDialog.Url = "https://www.parts-support.example/catalog";
                        ValleLia.Application.ModalDialog.Show(notFoundDialog);
                    }

                    // 最後にまとめて画面インスタンスを生成して表示する
                    var dialog = new NorleTiaPartsArrangementSelectDialog();
                    // SystemNames is built from the same infos, so it stays index-aligned with
                    // them.
                    dialog.Infos = infos;
                    dialog.SystemNames = GetPrefixPartsCodeList(infos);
                    dialog.NotFoundPartsNumbers = strList;
                    dialog.SetFloorAndRooms(this);
                    dialog.Text = this.Name;
                    // The second argument is the key under which the dialog size is remembered.
                    var dr = ValleLia.Application.ModalDialog.Show(dialog, "Cmd.Parts.NorleTiaPartsArrangementSelectDialog.Size");
                    // Cancelling ends the command with nothing arranged. The temporary folder is
                    // still removed in the finally block.
                    if (DialogResult.OK != dr) {
                        isEnd = true;
                        return;
                    }

                    // Reads dialog.Infos after the dialog closes. These are the infos that are
                    // cached and then arranged.
                    int arrangeDataCount = dialog.Infos.Count;
                    for (int i = 0; i < arrangeDataCount; ++i) {
                        var info = dialog.Infos[i];
                        var buff = info.PartsNumber;
                        PartsItem partsItem = null;
                        string layerName = null;
                        
                        // もしも配置ダイアログが持っている部品番号で納品図とマッチするならば、
                        if (!set.TryGetPartsInfo(buff, ref partsItem, ref layerName)) {
                            // A part number is removed from the set once it is handled, so later
                            // infos with the same number fail this lookup and skip here. Each part
                            // is therefore registered only once.
                            continue;
                        }

                        // 納品図の最新版に更新したほうが良いならば、
                        partsItem.ParentSheet.SetCacheData(true);
                        // Parts needing a revision are registered under their full ID plus the
                        // revision ID, and their sheet is cached with the extra true flag. Other
                        // parts use the plain full ID.
                        if (partsItem.IsNeedRevision()) {

                            // 最新版で配置する

                            string fullid = partsItem.FullID + "\\" + partsItem.SheetRevisionID;

                            // 部材テンポラリにアイテム情報をムーブ
                            this.AddPartsItemToTemporary(fullid);

                            // 納品図スプレッドシートにアイテム情報をムーブ
                            this.CachePartsSheets.Add(partsItem.ParentSheet, true);
                        }
                        else {
                            // 部材テンポラリにアイテム情報をムーブ
                            this.AddPartsItemToTemporary(partsItem.FullID);

                            // 納品図スプレッドシートにアイテム情報をムーブ
                            this.CachePartsSheets.Add(partsItem.ParentSheet);
                        }

                        // 処理が終わった部品番号は不要なので除く
                        set.Remove(buff);

                        // すべての部品番号を処理したら処理を打ち切る
                        if (set.Count == 0) {
                            // Once every searched part number has been registered, the remaining
                            // infos cannot match, so the loop stops early.
                            break;
                        }
                    }

                    // 設備機器生成
                    this.Arrangement(dialog.Infos);

                    // 室記号を反映する
                    this.UpdateRoomSymbol(dialog.Infos);
                }
                // Set only after arranging and writing the room symbols, so the finally block ends
                // the command only after a full run or a cancel.
                isEnd = true;
            }
            finally {

                // ここまで作業結果を削除します
                ValleLia.Application.ProgressBar.End();
                // The extracted files are removed on every outcome once decompression has
                // succeeded.
                if (!string.IsNullOrEmpty(decompFolder)) {
                    ValleLia.Application.Temporary.DeleteFolder(decompFolder);
                }
                if (isEnd) {
                    // Ends the command only after a completed run or a cancelled selection.
                    this.CommandEnd();
                }
            }
            // ここまで 確実に、完了判定

        }

        #endregion

        /// <summary>
        /// 選定データの1ラインに対するモデルです。
        /// </summary>
        public class NorleTiaPartsArrangementInfo : PartsArrangementInfo {

            /// <summary>
            /// 室記号のフィールドです。
            /// </summary>
            private string roomSymbol;

            /// <summary>
            /// 選定データの1ラインに対するモデルのインスタンス生成メソッドです
            /// </summary>
            /// <param name="info">選定データの1ラインに対するモデルのインスタンス</param>
            public NorleTiaPartsArrangementInfo(NorleTiaPartsArrangementInfo info) : base(info) {
                // A null source, as the parameterless constructor passes, leaves RoomSymbol null.
                // Otherwise the symbol is copied after the base copy.
                if (info != null) {
                    this.RoomSymbol = info.RoomSymbol;
                }
            }
            /// <summary>
            /// Chains to the copy constructor with null, so both constructors share one
            /// initialisation path.
            /// </summary>
            public NorleTiaPartsArrangementInfo() : this(null) {
            }

            /// <summary>
            /// 室記号プロパティです。
            /// </summary>
            public string RoomSymbol {
                get {
                    return roomSymbol;
                }
                set {
                    roomSymbol = value;
                }
            }
            
            /// <summary>
            /// このインスタンスの簡易コピーを作成するメソッドです。
            /// </summary>
            /// <returns>コピーしたインスタンス</returns>
            public override PartsArrangementInfo Clone() {
                // Copies through the copy constructor, so the clone keeps RoomSymbol as well as
                // the base fields.
                return new NorleTiaPartsArrangementInfo(this);
            }
        }
    }
}
