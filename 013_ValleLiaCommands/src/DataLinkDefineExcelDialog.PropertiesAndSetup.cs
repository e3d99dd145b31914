/*
 * Sets up the dialog that defines where data-link values go in an Excel or CSV sheet. It has two
 * entry points. InitializeDataLinkSetting serves the data-link mode and
 * InitializePartsArrangementSetting serves the parts-arrangement mode. Each one picks the mode
 * first, loads the file through the ExcelFileName or CSVFileName setter, and then assigns Setting.
 * That setter copies the saved layout, rebuilds the per-property value mapping, marker comment and
 * image dictionaries, and calls RedrawExcelChart, which draws the main and sub range frames
 * through SetCellRange and SetSubCellRange. PartsArrangementMode must be set before Setting,
 * because the Setting setter and the view's value list both branch on it.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using SpreadsheetGear;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Entities.General;
namespace ValleLia.Commands
{
    public partial class DataLinkDefineExcelDialog : Form, IHelpTopic, IMoveFocusByEnterKey
    {
        /// <summary>
        /// 読み込みエクセルファイルの設定
        /// </summary>
        public string ExcelFileName
        {
            // Null, empty or nonexistent paths are ignored without any error, and so are CSV
            // names. Only a non-CSV file that exists reaches the view.
            set
            {
                if (!String.IsNullOrEmpty(value) && System.IO.File.Exists(value))
                {
                    // CSVファイルを読み込む場合は何もしない
                    if (CSVDocument.IsCSVFileName(value))
                    {
                        return;
                    }

                    this.spreadsheetGearView.ExcelFileName = value;
                    // The hidden-cells button is re-evaluated after each load, so it is enabled
                    // only when the newly loaded workbook has hidden cells.
                    this.flatButtonHiddenCells.Enabled = this.spreadsheetGearView.HaveHiddenCells();
                }
            }
        }

        /// <summary>
        /// CSVファイルの設定
        /// </summary>
        public string CSVFileName
        {
            // This mirrors ExcelFileName but accepts only names that CSVDocument.IsCSVFileName
            // recognises. The two setters split file names between them by the same test, so a
            // caller must pick the right one or the assignment does nothing.
            set
            {
                if (!String.IsNullOrEmpty(value) && System.IO.File.Exists(value))
                {
                    // CSVファイルを読み込む場合以外は何もしない
                    if (!CSVDocument.IsCSVFileName(value))
                    {
                        return;
                    }
                    
                    this.spreadsheetGearView.CSVFileName = value;
                    this.flatButtonHiddenCells.Enabled = this.spreadsheetGearView.HaveHiddenCells();
                }
            }
        }

        /// <summary>
        /// ヘルプのトピック
        /// </summary>
        public string HelpTopic
        {
            set
            {
                this.helpTopic = value;
            }
        }

        /// <summary>
        /// 器具配置モードにするか
        /// </summary>
        public bool PartsArrangementMode
        {
            get
            {
                return isPartsArrangementMode;
            }
            // Setting true moves the controls into the parts-arrangement layout, limits the view
            // to property values and switches its value list. Setting false only switches the
            // value list back. It does not undo the relocation or PropertyValueOnly.
            set
            {
                isPartsArrangementMode = value;

                if (value)
                {
                    RelocationControlsForPartsArrangement();

                    this.spreadsheetGearView.PropertyValueOnly = true;
                    this.spreadsheetGearView.ValueListID = "PartsArrangementPropertySetting";
                }
                else
                {
                    this.spreadsheetGearView.ValueListID = "DataLinkPropertySetting";
                }
            }
        }

        /// <summary>
        /// データリンクのExcelセーブ項目
        /// </summary>
        public DataLinkExcelSetting Setting
        {
            // The getter returns a clone rather than the held instance.
            get
            {
                DataLinkExcelSetting excelSetting = setting.Clone();

                return excelSetting;
            }
            // A null value is ignored. isInSetting stays true for the whole body, and
            // RedrawExcelChart reads it to keep the value mapping, marker comment and image data
            // that the loop below rebuilds.
            set
            {
                if (value != null)
                {
                    this.isInSetting = true;

                    if (this.PartsArrangementMode)
                    {
                        // In parts-arrangement mode the value is copied as it is. Otherwise the
                        // sheet names are first revised against the loaded workbook.
                        // isShowAddedSheetsWarning is reset beforehand so that only this call can
                        // raise it.
                        setting.Copy(value);
                    }
                    else
                    {
                        this.isShowAddedSheetsWarning = false;
                        setting.Copy(this.spreadsheetGearView.ReviseSettingSheetName(value, ref this.isShowAddedSheetsWarning));

                        // 盤連携の設定がある時は複製して保持する
                        if(setting.ElBoardLink != null)
                        {
                            // elBoardLink is assigned only when the new setting carries a board
                            // link. Without one, any earlier value stays in place.
                            elBoardLink = setting.ElBoardLink.Clone();
                        }
                    }

                    // 登録している値変換設定のクリア
                    valueMappingDict.Clear();
                    // 登録してあるマーカコメント欄設定のクリア
                    this.markerComments = null;

                    // Each attribute item that is not valid static text has its PropertyID
                    // rewritten in place to the common key. The three lookups are therefore keyed
                    // by the stripped ID, which is the same form the key IDs and grid rows use.
                    foreach (DataLinkAttrItem attr in setting.AttrItemList)
                    {
                        if (attr.IsValidStaticText)
                        {
                            continue;
                        }

                        // 共通キャッシュはプレフィックス付きで使用しているのでプレフィックスを除去
                        attr.PropertyID = this.Command.GetDataLinkPropertyIDCommonKey(attr.PropertyID);

                        List<DataLinkValueMapping> mappingList = attr.ValueMappingList;
                        // Only non-empty mapping lists are registered, so a property with an empty
                        // list gets no entry.
                        if (mappingList.Count > 0)
                        {
                            valueMappingDict[attr.PropertyID] = mappingList;
                        }

                        // マーカのコメント項目 
                        if (attr.MarkerComments != null)
                        {
                            // When several items carry marker comments, the last one in list order
                            // wins.
                            this.markerComments = attr.MarkerComments;
                        }

                        if(attr.ImageSetting != null)
                        {
                            string key = attr.PropertyID;
                            imageSettingDict[key] = attr.ImageSetting;
                        }
                    }

                    // The redraw must follow the loop, because its isInSetting branch takes a
                    // snapshot of the dictionaries filled just above.
                    RedrawExcelChart();

                    if (!this.PartsArrangementMode)
                    {
                        // In data-link mode the current cell length is captured and the backup is
                        // cleared. Parts-arrangement mode leaves both as they are.
                        wkCellLength = setting.CellRange.CellLength;
                        this.backupCellLength = null;
                    }

                    this.SetOperationMessage();
                    this.isInSetting = false;
                }
            }

        }

        /// <summary>
        /// 非表示セルを表示するか
        /// </summary>
        public bool ShowHiddenCells
        {
            get
            {
                bool ret = this.flatButtonHiddenCells.Checked;
                return ret;
            }
            set
            {
                this.flatButtonHiddenCells.Checked = value;
            }
        }

        /// <summary>
        /// 検索結果
        /// </summary>
        public DataLinkSearchResults SearchResults
        {
            get 
            {
                return this.searchResults;
            }
        }

        /// <summary>
        /// 検索した状態で項目を修正しているか
        /// </summary>
        public bool IsDirtySearchResult
        {
            get
            {
                return isDirtySearchResult;
            }
        }
        
        /// <summary>
        /// In drawing-marker design mode the key gets the suffix ".MarkerMode". For example, after
        /// setting "abc" the getter returns "abc.MarkerMode" in marker mode and "abc" otherwise, so
        /// the two modes never share a key.
        /// </summary>
        public string SpuitKey
        {
            get
            {
                string suffix = "";
                if (isDrawingMarkerDesignMode)
                {
                    suffix = ".MarkerMode";
                }
                string key = spuitKey + suffix;
                return key;
            }
            set
            {
                 spuitKey = value;
            }

        }

        /// <summary>
        /// 盤セルが在るか？
        /// </summary>
        public bool ExistsElBoardCellFrame
        {
            // The result is true only when the view's frame list holds a frame for the attribute
            // item key "ElBoardLink".
            get
            {
                string elBoardLinkAttrItemKey = "ElBoardLink";
                if (this.spreadsheetGearView.FrameList.GetAttrItemFrame(elBoardLinkAttrItemKey) != null)
                {
                    return true;
                }
                return false;
            }
        }

        /// <summary>
        /// 転記方向
        /// </summary>
        private bool IsDirLeftRight
        {
            get
            {
                return this.radioButtonHorizontalDir.Checked;
            }
            // Both radio buttons are assigned explicitly, so passing false leaves the vertical
            // button checked and not both of them cleared.
            set
            {
                this.radioButtonHorizontalDir.Checked = value;
                this.radioButtonVerticalDir.Checked = !value;
            }
        }
        
        /// <summary>
        /// ダイアログモード
        /// </summary>
        private DialogMode Mode
        {
            // The combo box text maps to a DialogMode. Any text that matches none of the four
            // labels, including the plain "値のセルを指定" and an empty selection, falls through to
            // PropertyIDToCell.
            get
            {
                string selectedText = this.flatComboBoxTypes.SelectedText;

                if (selectedText == "値のセルを指定(値変換)")
                {
                    return DialogMode.PropertyIDToCellWithMapping;
                }
                else if (selectedText == "固定文字のセルを指定")
                {
                    return DialogMode.StaticTextToCell;
                }
                else if (selectedText == "器具数のセルを指定")
                {
                    return DialogMode.PartsCountToCell;
                }
                else if (selectedText == "盤の項目を指定")
                {
                    return DialogMode.ElBoardToCell;
                }

                return DialogMode.PropertyIDToCell;
            }
            // Assigning the current mode does nothing. Otherwise the mode is turned back into its
            // label and the first item with that label is selected. If the list no longer holds
            // that label (for example, after marker mode removes two items), the selection stays
            // unchanged.
            set
            {
                if (Mode != value)
                {
                    string strMode;
                    if (value == DialogMode.PropertyIDToCellWithMapping)
                    {
                        strMode = "値のセルを指定(値変換)";
                    }
                    else if (value == DialogMode.StaticTextToCell)
                    {
                        strMode = "固定文字のセルを指定";
                    }
                    else if (value == DialogMode.PartsCountToCell)
                    {
                        strMode = "器具数のセルを指定";
                    }
                    else if (value == DialogMode.ElBoardToCell)
                    {
                        strMode = "盤の項目を指定";
                    }
                    else
                    {
                        strMode = "値のセルを指定";
                    }

                    var items = this.flatComboBoxTypes.Items;
                    // A null item collection leaves the selection as it is.
                    if (items == null)
                    {
                        return;
                    }

                    int count = items.Count;
                    for (int i = 0; i < count; i++)
                    {
                        if (items[i] == strMode)
                        {
                            this.flatComboBoxTypes.Selected = i;
                            return;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The names are fetched lazily and cached. While Command or its Document is null the
        /// getter returns null and tries again on the next access.
        /// </summary>
        private LoadedExternalPropertyNames LoadedExternalPropertyNames
        {
            get
            {
                if (this.loadedExternalPropertyNames == null)
                {
                    Command command = this.Command;
                    if (command != null && command.Document != null)
                    {
                        this.loadedExternalPropertyNames = this.Command.Document.GetLoadedExternalCustomPropertyNames();
                    }
                }

                return this.loadedExternalPropertyNames;
            }
        }

        /// <summary>
        /// This is cached lazily in the same way as LoadedExternalPropertyNames, and stays null
        /// until Command and Document are available.
        /// </summary>
        private CustomPropertySettings CustomPropertySettings
        {
            get
            {
                if (this.customPropertySettings == null)
                {
                    Command command = this.Command;
                    if (command != null && command.Document != null)
                    {
                        this.customPropertySettings = this.Command.Document.GetCustomPropertySettings(true, 0);
                    }
                }

                return this.customPropertySettings;
            }
        }

        /// <summary>
        /// Forces data-link mode and loads the workbook or CSV named by the setting. It then cleans
        /// marker references out of the setting, takes copies of the orders and key IDs, applies
        /// the Excel layout through Setting, and sets up the search controls. The method returns
        /// false with errorMessage filled only when loading the file throws. arg.Setting is changed
        /// in place, and later steps see those changes.
        /// </summary>
        public bool InitializeDataLinkSetting(InitDataLinkArg arg, ref string errorMessage)
        {
            this.PartsArrangementMode = false;
            isShownWithSearch = arg.IsShownWithSearch;

            DataLinkSetting setting = arg.Setting;

            // まずExcelファイルを設定する
            string filename = setting.GetExcelFullPath(this.Command.Document);

            try
            {
                // The same CSV-name test picks the setter here, so the early return in each setter
                // is never reached from this call.
                if (CSVDocument.IsCSVFileName(filename))
                {
                    CSVFileName = filename;
                }
                else
                {
                    ExcelFileName = filename;
                }
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }

            // Marker design mode hides the key button, moves the order button into its place, and
            // drops the parts-count and board entries from the type list. The layout is suspended
            // so that the hide and the move are applied together.
            if (arg.DrawingMarkerDesignMode)
            {
                isDrawingMarkerDesignMode = true;

                this.SuspendLayout();
                flatButtonKey.Visible = false;
                flatButtonOrder.Left = flatButtonKey.Left;
                this.ResumeLayout(false);
                List<string> list = new List<string>(typeItems);
                list.Remove("器具数のセルを指定");
                list.Remove("盤の項目を指定");
                typeItems = list.ToArray();
                UpdateTypeItemCombobox();
            }
            else
            {
                // 図面マーカ値の参照が記録の参照へ設定されている場合はリセットする
                if (setting.RebroSearch.KeyPropertyIDs.Count > 0)
                {
                    string markerKeyPrefix = "Marker.";
                    if (setting.RebroSearch.KeyPropertyID.StartsWith(markerKeyPrefix))
                    {
                        setting.RebroSearch.SetDefaultKeyPropertyID();
                    }
                }


                // 図面マーカ値の参照が記録で参照している値の優先順リストに設定されている場合は除外する
                bool isMarkerPriorityList = false;
                // A single "Marker." entry clears the whole priority list, including the entries
                // that are not marker entries.
                foreach (string priorityID in setting.ValueOrder.PriorityList)
                {
                    if (priorityID.StartsWith("Marker."))
                    {
                        isMarkerPriorityList = true;
                        break;
                    }
                }

                if (isMarkerPriorityList)
                {
                    setting.ValueOrder.Clear();
                }
            }

            this.dataLinkSetting = setting;

            // 値の優先順
            this.valueOrder = setting.ValueOrder.Clone();

            // 図面マーカ属性ID優先順
            this.markerOrder = setting.DrawingMarkerOrder.Clone();

            this.dataLinkTypeName = arg.TypeName;

            // 検索した結果
            this.searchResults = arg.SearchResults;
            this.searchResultsPropertyIDs = new HashSet<string>();
            this.searchEntities = new DbEntitiesDictionary();

            // 図面マーカーの時はキー指定なし
            if (arg.DrawingMarkerDesignMode)
            {
                this.keyPropertyIDs = new List<string>();
            }
            // キー指定。共通キャッシュはプレフィックス付きで使用しているのでプレフィックスを除去
            else
            {
                // The list is copied so that stripping the prefixes below rewrites the dialog's
                // list and not the one in the setting.
                this.keyPropertyIDs = new List<string>(setting.RebroSearch.KeyPropertyIDs);
            }

            for (int i = 0; i < keyPropertyIDs.Count; i++)
            {
                keyPropertyIDs[i] = this.Command.GetDataLinkPropertyIDCommonKey(keyPropertyIDs[i]);
            }

            this.elBoardSetting = arg.ElboardSetting;

            helpTopic = "Cmd.Drawing.DataLink";

            // この属性にExcelパラメータを反映しておく
            this.Setting = setting.ExcelSetting;

            // スポイトからの再開でない標準設定の時は強制的に再設定を行う
            if (arg.IsSpuitResume == false && setting.Type == DataLinkSetting.TypeFlag.Standard)
            {
                ClearItemSettingParameter();
                isShownWithSearch = true;
            }

            // 項目設定パラメータが消されている場合は再初期化する。
            if (!ExistItemSettingParameter())
            {
                // version 2未満の場合は検索した後でないと項目設定画面でプロパティの内容はロードできないので、次に項目設定画面を開いた時に初期化するようにしておく
                if (this.dataLinkSetting.Version < 2)
                {
                    this.initializeLoadBeforeSetting = true;
                }
                else
                {
                    this.initializeAddPartsPropertyInfoOnly = true;
                }
            }

            string searchWord = setting.RebroSearch.SearchKeyWord;
            this.textBoxSearchWord.Text = searchWord;
            // SearchTypeIndex is used directly as the combo box index, so its value must lie
            // within the combo box's item range.
            this.comboBoxSearchMethod.SelectedIndex = (int)setting.RebroSearch.SearchTypeIndex;

            LoadPropertyValuesCache();

            // Spuit用ワークシートに項目値情報が残っている場合は削除しておく(前回実行時の情報の場合があるので)
            string regionKey = "DataLinkSpuitCache";
            // Every temporary parameter whose key starts with "DataLinkSpuitCache" is removed, so
            // values left from an earlier run cannot leak into this one.
            Application.TemporaryParameters.RemoveStartsWith(regionKey);

            if (arg.DrawingMarkerDesignMode)
            {
                var dlg = CreateMarkerFilterSettingsDlg();
                dlg.InitializeControlStatesByFilterSetting();
                UpdateMarkerTarget(dlg);

                // If the marker target update has marked the search result dirty, the dialog is
                // opened with a search.
                if (isDirtySearchResult)
                {
                    isShownWithSearch = true;
                }
            }

            this.labelCount.Visible = false;
            this.searchEntityIncrementPanel.Visible = false;

            // 盤連携の時は検索対象を強制的に盤にする
            if (elBoardLink != null)
            {
                // With a board link, parts search is disabled and the target is replaced by the
                // board target. The external flag of the previous target is kept.
                EnableSearchParts(false);
                bool isExternalTarget = setting.RebroSearch.Target.IsExternal;
                setting.RebroSearch.Target = DataLinkTarget.CreateBoardDataLinkTarget(Application.EntityInfos, isExternalTarget);
            }

            // ボタンのActivate判定
            UpdateButtonState();

            SetOperationMessage();
            return true;
        }

        /// <summary>
        /// Parts-arrangement entry point. The mode is set first, so the Setting setter copies the
        /// layout without renaming sheets and the view uses the parts-arrangement value list. The
        /// file always goes through ExcelFileName, which ignores a CSV path without an error.
        /// keyPropertyIDs must already exist, because it is cleared and not recreated.
        /// </summary>
        public bool InitializePartsArrangementSetting(DataLinkExcelSetting excelSetting, string filename, string keyPropertyID,
                                                        string[] propertyIDs, List<StringCollection> coexistPropertyIDs, ref string errorMessage)
        {
            this.PartsArrangementMode = true;
            isShownWithSearch = false;

            // まずExcelファイルを設定する
            try
            {
                this.ExcelFileName = filename;
            }
            catch (Exception ex)
            {
                errorMessage = ex.Message;
                return false;
            }

            keyPropertyIDs.Clear();

            // 共通キャッシュはプレフィックス付きで使用しているのでプレフィックスを除去
            keyPropertyID = this.Command.GetDataLinkPropertyIDCommonKey(keyPropertyID);
            // Exactly one key remains, in stripped form, and it is compared against each row's ID
            // below.
            keyPropertyIDs.Add(keyPropertyID);

            this.dgvResultManager.HideColumnsForPartsArrangement();
            this.ColumnName.AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
            this.propertyIDSelectNextMode = true;

            // 器具共存状態の設定。共通キャッシュはプレフィックス付きで使用しているのでプレフィックスを除去
            List<StringCollection> wkCoexistPropertyIDsList = new List<StringCollection>();
            // A null coexistence list gives the view an empty list rather than null.
            if (coexistPropertyIDs != null)
            {
                foreach (var coexistPropertyID in coexistPropertyIDs)
                {
                    StringCollection coexistPropertyIDCollection = new StringCollection();

                    foreach (string id in coexistPropertyID)
                    {
                        coexistPropertyIDCollection.Add(this.Command.GetDataLinkPropertyIDCommonKey(id));
                    }

                    wkCoexistPropertyIDsList.Add(coexistPropertyIDCollection);
                }
            }

            this.spreadsheetGearView.CoexistPropertyIDsList = wkCoexistPropertyIDsList;

            // この灰色セルの表示位置などを設定する
            this.Setting = excelSetting;

            // ここでプロパティ情報を設定。
            DataLinkDefineExcelDialog.PropertyIDItem propertyIDItem;
            this.dgvResultManager.ClearProperties();
            var worksheet = this.spreadsheetGearView;
            // The value list is looked up only after PartsArrangementMode has set the view's
            // ValueListID, so names come from the parts-arrangement list.
            var valueList = Application.ValueLists[worksheet.ValueListID];
            for (int i = 0; i < propertyIDs.Length; i++)
            {
                string id = propertyIDs[i];
                string name = null;
                // 共通キャッシュはプレフィックス付きで使用しているのでプレフィックスを除去
                id = this.Command.GetDataLinkPropertyIDCommonKey(id);
                
                // データソースの設定値を取得する
                if (valueList != null && valueList.ContainsName(id))
                {
                    name = valueList.get_ValueOfName(id);
                }

                // The display name comes from the value list first and falls back to the
                // registered property name. An ID that has neither is skipped, so the grid can
                // hold fewer rows than propertyIDs has entries.
                if (String.IsNullOrEmpty(name))
                {
                    PropertyInfo propertyInfo = Application.PropertyInfos[id];

                    if (propertyInfo != null)
                    {
                        name = propertyInfo.Name;
                    }
                }

                if (String.IsNullOrEmpty(name))
                {
                    continue;
                }

                propertyIDItem = new DataLinkDefineExcelDialog.PropertyIDItem();
                propertyIDItem.IsKey = (id == keyPropertyID);
                propertyIDItem.ID = id;
                propertyIDItem.Category = "";
                propertyIDItem.Name = name;
                this.dgvResultManager.AddPropertyInfo(propertyIDItem, "");
            }

            // The first row is selected after all rows are added, whatever the number of rows that
            // were kept.
            this.dgvResultManager.SelectPropertyInfo(0);

            // ボタンのActivate判定
            UpdateButtonState();

            SetOperationMessage();

            return true;
        }

        /// <summary>
        /// 検索を実行して検索結果を返します。検索できなかった場合はnullを返します。
        /// </summary>
        /// <returns></returns>
        public DataLinkSearchResults GetSearchResults()
        {
            // The search runs according to the mode. On success the searchResults field is
            // returned, and null is returned when the search reports failure.
            if (isDrawingMarkerDesignMode)
            {
                if (SearchDrawingMarkerEntities())
                {
                    return searchResults;
                }
            }
            else
            {
                if (SearchEntities())
                {
                    return searchResults;
                }
            }

            return null;
        }

        /// <summary>
        /// Each property's category and name are turned into a property ID. The first matching ID
        /// is used and properties with no match are skipped. Items are only collected into
        /// addPropertyIDItems, which is created on first use. Nothing goes into the grid here, and
        /// duplicates are not filtered.
        /// </summary>
        public void AddProperties(IEnumerable<DataLinkProperty> properties)
        {
            PropertyInfo propertyInfo;
            PropertyIDItem item;

            foreach (var property in properties)
            {
                string propertyName = property.PropertyName;
                string categoryName = property.CategoryName;

                var ids = Application.PropertyInfos.GetIDs(categoryName, propertyName);
                if (ids.Count <= 0)
                {
                    continue;
                }

                // 共通キャッシュはプレフィックス付きで使用しているのでプレフィックスを除去
                string id = this.Command.GetDataLinkPropertyIDCommonKey(ids[0]);
                propertyInfo = Application.PropertyInfos[id];
                if (propertyInfo != null)
                {
                    item = new PropertyIDItem();
                    item.IsKey = keyPropertyIDs.Contains(propertyInfo.ID);
                    item.ID = propertyInfo.ID;
                    item.Category = propertyInfo.Category;
                    item.Name = propertyInfo.Name;

                    if (addPropertyIDItems == null)
                    {
                        addPropertyIDItems = new List<PropertyIDItem>();
                    }
                    addPropertyIDItems.Add(item);
                }
            }
        }

        public static bool TryParsePropertyItemFromPinList(string text, ref string category, ref string name)
        {
            if (String.IsNullOrEmpty(text))
            {
                return false;
            }

            // ある程度判定できるよう[COMMENT]-[コメント]のような形式で保存する。
            string[] texts = text.Split(new string[] { "]-[" }, StringSplitOptions.None);
            // For example, "[COMMENT]-[X]" splits into "[COMMENT" and "X]". Removing the first
            // character of the first part and the last character of the second part gives
            // "COMMENT" and "X". The brackets themselves are not checked, so whatever characters
            // sit at those positions are dropped. A text with no separator or with two separators
            // gives a length other than 2 and returns false.
            if (texts.Length == 2
                && texts[0].Length > 0 && texts[1].Length > 0)
            {
                category = texts[0].Substring(1);
                name = texts[1].Substring(0, texts[1].Length - 1);

                // Category and name are written before this check, so "[]-[x]" returns false but
                // still leaves category as "" and name as "x".
                if (!String.IsNullOrEmpty(category) && !String.IsNullOrEmpty(name))
                {
                    return true;
                }
            }

            return false;
        }

        private void RedrawExcelChart()
        {
            // All frames are cleared first, so each redraw rebuilds every frame from the setting.
            this.spreadsheetGearView.ClearFrame();
            
            // 値変換のみ退避
            if (this.setting.IsEmpty == false)
            {
                Dictionary<string, List<DataLinkValueMapping>> copyMappingDict = null;
                DataLinkMarkerComments copyComments = null;
                Dictionary<string, DataLinkImageSetting> copyImageSetting = null;

                // The snapshot is taken only while the Setting setter runs. It comes before
                // IsDirLeftRight is assigned and is put back after, so nothing that assignment
                // triggers can leave these three fields changed.
                if (this.isInSetting)
                {
                    copyMappingDict = this.CopyValueMappingSetting();
                    if (this.markerComments != null)
                    {
                        copyComments = this.markerComments.Clone();
                    }

                    copyImageSetting = this.CopyImageSettings();
                }

                this.IsDirLeftRight = this.setting.IsDirLeftRight;

                // 値変換のみ復帰
                if (copyMappingDict != null)
                {
                    this.valueMappingDict = copyMappingDict;
                }

                if(copyComments != null)
                {
                    this.markerComments = copyComments;
                }

                if(copyImageSetting != null)
                {
                    this.imageSettingDict = copyImageSetting;
                }
            }

            DataLinkExcelSetting excelSetting = this.setting;
            // The floor flags are copied even when the setting is empty.
            this.isUseFloor = excelSetting.IsUseFloor;
            this.isRoomFloorFromDrawing = excelSetting.IsRoomFloorFromDrawing;

            // When the main sheet is missing, the view stays cleared, and the attribute list,
            // scroll and button state are not updated.
            if (SetCellRange())
            {
                this.isShowStaticItemWarning = false;
                SetAttrItemList(ref this.isShowStaticItemWarning);
                this.spreadsheetGearView.ScrollActiveSheet(0, 0);
                ReflectAttrItemFrameByPropertyItems();

                // ボタンのActivate判定
                UpdateButtonState();
            }
        }

        /// <summary>
        /// The items are rebuilt from the given list. The previous selection is kept if it is still
        /// present. Otherwise the selection falls back to "値のセルを指定".
        /// </summary>
        private void UpdateTypeItemCombobox(IEnumerable items)
        {
            string selectText = this.flatComboBoxTypes.SelectedText;

            bool contains = false;
            this.flatComboBoxTypes.Items.Clear();

            foreach (string typeItem in items)
            {
                if (typeItem == selectText)
                {
                    contains = true;
                }
                this.flatComboBoxTypes.Items.Add(typeItem);
            }

            if (contains)
            {
                this.flatComboBoxTypes.SelectedText = selectText;
            }
            else
            {
                this.flatComboBoxTypes.SelectedText = "値のセルを指定";
            }
        }

        private void UpdateTypeItemCombobox()
        {
            UpdateTypeItemCombobox(typeItems);
        }

        /// <summary>
        /// Once any selected row uses a marker ID, the value-mapping type is removed. Otherwise the
        /// full list is restored. Whether the list is currently full or reduced is judged only by
        /// comparing its item count with typeItems.Length.
        /// </summary>
        private void UpdateDrawingMarkerTypeItemComboBox()
        {
            bool isMarkerUseProperty = false;
            foreach (DataLinkDefineExcelDialog.PropertyIDItem propertyIDItem in dgvResultManager.GetSelectedPropertyInfoList())
            {
                if (propertyIDItem.ID == "Marker.MarkerGUID" || Chart.IsDrawingMarkerSettingProperty(propertyIDItem.ID))
                {
                    isMarkerUseProperty = true;
                    break;
                }
            }

            if (isMarkerUseProperty)
            {
                string[] list = typeItems;
                int count = list.Length;
                if (this.flatComboBoxTypes.Items.Count == count)
                {
                    List<string> newList = new List<string>(list);
                    newList.Remove("値のセルを指定(値変換)");
                    UpdateTypeItemCombobox(newList);
                }
            }
            else
            {
                int count = typeItems.Length;
                // 値変換する項目が抜けた状態なら戻しておく
                if (this.flatComboBoxTypes.Items.Count != count)
                {
                    UpdateTypeItemCombobox();
                }
            }
        }

        /// <summary>
        /// The main sheet is located by name, and false is returned when it is absent. Sub-ranges
        /// are then grouped by sheet index, and any sub-range whose sheet cannot be found is
        /// dropped silently.
        /// </summary>
        private bool SetCellRange()
        {
            DataLinkTargetCellRange cellRange = setting.CellRange;

            DataLinkCellRange wkMainCellRange;
            int sheetIndex;
            int r = 0, c = 0, rCount = 0, cCount = 0;
            Dictionary<int, List<DataLinkCellRange>> sheetToSubRegionListMap;
            List<DataLinkCellRange> subRegionList;

            //キーにしているので、メインのシートは存在するはず。チェックだけしておく。
            #region メインシートの確認
            {
                wkMainCellRange = cellRange.MainRange;
                string mainCelSheetName = wkMainCellRange.LeftTopCell.SheetName;

                sheetIndex = this.spreadsheetGearView.GetSheetIndex(mainCelSheetName);
                if (sheetIndex < 0)
                {
                    //エラーの処理(見つからない) 今回は終了
                    return false;
                }

                //セル範囲を取得する

                rCount = wkMainCellRange.RowCount;
                cCount = wkMainCellRange.ColumnCount;

                c = wkMainCellRange.LeftTopCell.Column;
                r = wkMainCellRange.LeftTopCell.Row;
                // The frame call takes the column count before the row count, which is the reverse
                // of the order in which they were read.
                this.spreadsheetGearView.AddMainRangeFrame(sheetIndex, r, c, cCount, rCount);
            }
            #endregion
            #region サブシートの確認

            List<DataLinkCellRange> subCellRange = cellRange.SubRange;
            subRegionList = subCellRange;
            sheetToSubRegionListMap = new Dictionary<int, List<DataLinkCellRange>>();

            foreach (DataLinkCellRange region in subRegionList)
            {
                string worksheetName = region.LeftTopCell.SheetName;
                int sheetIdx = this.spreadsheetGearView.GetSheetIndex(worksheetName);
                if (sheetIdx >= 0)
                {
                    if (!sheetToSubRegionListMap.ContainsKey(sheetIdx))
                    {
                        sheetToSubRegionListMap.Add(sheetIdx, new List<DataLinkCellRange>());
                    }
                    sheetToSubRegionListMap[sheetIdx].Add(region);
                }
            }
            #endregion

            //シートのセル枠を作成する。
            int areaCount = 0;
            // areaCount runs across all sheets so that every sub frame gets its own ID. For
            // example, if the first sheet yields areas 0 and 1, the next sheet starts at 2.
            foreach (int sheetIndex2 in sheetToSubRegionListMap.Keys)
            {
                areaCount = SetSubCellRange(areaCount, sheetIndex2, sheetToSubRegionListMap[sheetIndex2]);
            }

            this.spreadsheetGearView.CreateAddAreaOnLastRange();

            // 開いたときのシートはメインシートにする
            this.spreadsheetGearView.SelectSheet(sheetIndex);

            return true;
        }

        /// <summary>
        /// The ranges are merged greedily. Each range is offered to the existing areas in order,
        /// and the first one that accepts it absorbs it. A range that no area accepts starts a new
        /// area. One frame is drawn per area, numbered from areaCount. For example, starting at 3
        /// with two areas gives IDs for 3 and 4 and returns 5.
        /// </summary>
        private int SetSubCellRange(int areaCount, int sheetIndex, List<DataLinkCellRange> subRangeList)
        {
            // 対象セル領域リスト
            List<SubCellRanges> subDataAreaList = new List<SubCellRanges>();

            foreach (DataLinkCellRange cellRange in subRangeList)
            {
                // 領域拡大できるかTrue(既存、今回の両方がFalseの場合は新規Area登録)
                bool isUnited = false;
                foreach (SubCellRanges subDataArea in subDataAreaList)
                {
                    if (subDataArea.TryUnionSubCellRange(cellRange, this.setting.IsDirLeftRight))
                    {
                        isUnited = true;
                        break;
                    }
                }

                if (isUnited)
                {
                    continue;
                }

                //新規Area登録
                SubCellRanges wkArea = new SubCellRanges();
                // The result of the first union into a new, empty area is not checked, and the
                // range is assumed to be accepted.
                wkArea.TryUnionSubCellRange(cellRange, this.setting.IsDirLeftRight);
                subDataAreaList.Add(wkArea);
            }

            // 方眼表示
            foreach (SubCellRanges subDataAreaArea in subDataAreaList)
            {
                int r = subDataAreaArea.Row, c = subDataAreaArea.Column; //Subの場合は開始位置がわかっている。
                int cCount = subDataAreaArea.ColCount, rCount = subDataAreaArea.RowCount;

                string wkFrameID = this.spreadsheetGearView.CreateSubRangeFrameID(areaCount); 
                this.spreadsheetGearView.AddSubRangeFrame(wkFrameID, sheetIndex, r, c, cCount, rCount);
                areaCount = areaCount + 1;
            }
            return areaCount;
        }

    }
}
