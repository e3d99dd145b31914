/*
 * Lets the user switch the parts-pack store on or off, choose its folder, and import packed pack
 * files into it, listing installed packs grouped by language. The shared settings live on
 * ValleLia.Application.SpotPartsTreeLanguagePack; the dialog edits them directly and sets
 * updatePartsPack whenever it does, so ButtonClose_Click knows to reset the parts system, save the
 * settings file and raise ReNewPartsPack. An import extracts the chosen file to a temporary
 * folder, ValidatePartsPack merges it language by language into the store through CopyPartsPack,
 * and LoadPartsPack reloads the store and redraws the list. The initializing flag, true only while
 * the constructor runs, changes how a missing folder is reported and handled.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Windows.Forms;

using ValleLia.Forms.Controls;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Databases;

namespace ValleLia.Commands.Parts
{
    public partial class PartsPackDialog : System.Windows.Forms.Form, ValleLia.Tools.IHelpTopic
    {
        #region コントロール定義
        private NormalListView listViewPartsPacks;
        private System.Windows.Forms.ColumnHeader columnName;
        private System.Windows.Forms.ColumnHeader columnStatus;
        private System.Windows.Forms.ColumnHeader columnVersion;
        private System.Windows.Forms.ColumnHeader columnRevision;
        private System.Windows.Forms.ColumnHeader columnCreateDate;
        private FlatButton buttonDel;
        private FlatButton buttonAdd;
        private FlatButton buttonBrowseFolder;
        /// <summary>
        /// Read-only to the user; only code sets it, from the stored settings, the folder browser
        /// or the checkbox handler.
        /// </summary>
        private ValueBox textBoxSaveFolder;
        private System.Windows.Forms.CheckBox checkBoxSaveFolder;
        private System.Windows.Forms.Button buttonClose;
        /// <summary>
        /// InitializeComponent never assigns this container, so it stays null and Dispose skips it.
        /// </summary>
        private System.ComponentModel.Container components = null;
        #endregion

        #region フィールド宣言
        /// <summary>
        /// Set whenever the dialog changes the shared pack settings; ButtonClose_Click reads it to
        /// decide whether to reset, save and raise ReNewPartsPack. The constructor clears it last,
        /// so changes made while loading the stored state do not count.
        /// </summary>
        private bool updatePartsPack;
        /// <summary>
        /// True only during the constructor, so IsAvaliable can warn that the setting will be
        /// switched off and CheckBoxSaveFolder_CheckedChanged unchecks instead of prompting for a
        /// folder.
        /// </summary>
        private bool initializing;
        /// <summary>
        /// The two keys tried in this order by ButtonAdd_Click when extracting a pack file; the
        /// first that extracts without throwing is used.
        /// </summary>
        private const string partsPackTALDEVIAPassword = "PARTS_PACK_PASSWORD_1";
        private const string partsPackOtherPassword = "PARTS_PACK_PASSWORD_2";
        #endregion

        #region イベントハンドラ登録、解除

        /// <summary>
        /// Raised with null event arguments from ButtonClose_Click, after the updated settings are
        /// saved, and only when updatePartsPack is set.
        /// </summary>
        public event System.EventHandler ReNewPartsPack;
        #endregion

        #region コンストラクタ
        public PartsPackDialog()
        {
            try
            {
                InitializeComponent();
                // The designer sets the border style to None, so it is made resizable here after
                // InitializeComponent has run.
                this.FormBorderStyle = FormBorderStyle.Sizable;

                // Must be set before the checkbox is checked below, because that assignment fires
                // CheckBoxSaveFolder_CheckedChanged, which reads this flag.
                initializing = true;
                ValleLia.Application.DpiHelper.SetupDefaultFont(this);

                // 部材パック一覧追加
                InitializeListView();

                // 部材パックの保存先
                string saveFolder = ValleLia.Application.SpotPartsTreeLanguagePack.Path;
                // Assigning Text here happens before the checkbox handler runs, so that handler
                // validates and loads from the stored folder.
                textBoxSaveFolder.Text = saveFolder;

                // 部材パックの保存先、使用する
                bool enable = ValleLia.Application.SpotPartsTreeLanguagePack.Enabled;
                // The designer leaves the box unchecked, so storing true raises CheckedChanged,
                // which validates the folder and loads the packs; storing false raises nothing.
                checkBoxSaveFolder.Checked = enable;
                // Called again after the handler because, when the stored value is false, no
                // CheckedChanged event has set the control states yet.
                this.EnableDlgControls(this.checkBoxSaveFolder.Checked);

                // 編集中などの状態
                this.updatePartsPack = false;
                this.initializing = false;
            }
            catch
            {
                // Releases the partly built form before the exception propagates to the caller.
                this.Dispose(true);
                throw;
            }
        }
        #endregion

        #region 破棄
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #endregion

        #region コンポーネント初期化
        /// <summary>
        /// Designer-generated layout; texts, sizes and positions come from the form's resources.
        /// Both AcceptButton and CancelButton point at the close button, so Enter and Escape both
        /// run ButtonClose_Click.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsPackDialog));
            this.listViewPartsPacks = new ValleLia.Forms.Controls.NormalListView();
            this.columnName = new System.Windows.Forms.ColumnHeader();
            this.columnStatus = new System.Windows.Forms.ColumnHeader();
            this.columnVersion = new System.Windows.Forms.ColumnHeader();
            this.columnRevision = new System.Windows.Forms.ColumnHeader();
            this.columnCreateDate = new System.Windows.Forms.ColumnHeader();
            this.buttonDel = new ValleLia.Forms.Controls.FlatButton();
            this.buttonAdd = new ValleLia.Forms.Controls.FlatButton();
            this.buttonBrowseFolder = new ValleLia.Forms.Controls.FlatButton();
            this.textBoxSaveFolder = new ValleLia.Forms.Controls.ValueBox();
            this.checkBoxSaveFolder = new System.Windows.Forms.CheckBox();
            this.buttonClose = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // listViewPartsPacks
            // 
            resources.ApplyResources(this.listViewPartsPacks, "listViewPartsPacks");
            this.listViewPartsPacks.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
                this.columnName,
                this.columnStatus,
                this.columnVersion,
                this.columnRevision,
                this.columnCreateDate});
            this.listViewPartsPacks.FullRowSelect = true;
            this.listViewPartsPacks.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listViewPartsPacks.HideSelection = false;
            this.listViewPartsPacks.Name = "listViewPartsPacks";
            this.listViewPartsPacks.UseCompatibleStateImageBehavior = false;
            this.listViewPartsPacks.View = System.Windows.Forms.View.Details;
            this.listViewPartsPacks.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.ListViewPartsPacks_ItemSelectionChanged);
            // 
            // columnName
            // 
            resources.ApplyResources(this.columnName, "columnName");
            // 
            // columnStatus
            // 
            resources.ApplyResources(this.columnStatus, "columnStatus");
            // 
            // columnVersion
            // 
            resources.ApplyResources(this.columnVersion, "columnVersion");
            // 
            // columnRevision
            // 
            resources.ApplyResources(this.columnRevision, "columnRevision");
            // 
            // columnCreateDate
            // 
            resources.ApplyResources(this.columnCreateDate, "columnCreateDate");
            // 
            // buttonDel
            // 
            resources.ApplyResources(this.buttonDel, "buttonDel");
            this.buttonDel.FlatStyle = false;
            this.buttonDel.Name = "buttonDel";
            this.buttonDel.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonDel.ButtonClick += new System.EventHandler(this.ButtonDel_Click);
            // 
            // buttonAdd
            // 
            resources.ApplyResources(this.buttonAdd, "buttonAdd");
            this.buttonAdd.FlatStyle = false;
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonAdd.ButtonClick += new System.EventHandler(this.ButtonAdd_Click);
            // 
            // buttonBrowseFolder
            // 
            resources.ApplyResources(this.buttonBrowseFolder, "buttonBrowseFolder");
            this.buttonBrowseFolder.FlatStyle = false;
            this.buttonBrowseFolder.Name = "buttonBrowseFolder";
            this.buttonBrowseFolder.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonBrowseFolder.ButtonClick += new System.EventHandler(this.ButtonBrowseFolder_Click);
            // 
            // textBoxSaveFolder
            // 
            resources.ApplyResources(this.textBoxSaveFolder, "textBoxSaveFolder");
            this.textBoxSaveFolder.Name = "textBoxSaveFolder";
            this.textBoxSaveFolder.ReadOnly = true;
            // 
            // checkBoxSaveFolder
            // 
            resources.ApplyResources(this.checkBoxSaveFolder, "checkBoxSaveFolder");
            this.checkBoxSaveFolder.Name = "checkBoxSaveFolder";
            this.checkBoxSaveFolder.UseVisualStyleBackColor = true;
            this.checkBoxSaveFolder.CheckedChanged += new System.EventHandler(this.CheckBoxSaveFolder_CheckedChanged);
            // 
            // buttonClose
            // 
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.UseVisualStyleBackColor = true;
            this.buttonClose.Click += new System.EventHandler(this.ButtonClose_Click);
            // 
            // PartsPackDialog
            // 
            this.AcceptButton = this.buttonClose;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.buttonClose;
            this.Controls.Add(this.buttonClose);
            this.Controls.Add(this.listViewPartsPacks);
            this.Controls.Add(this.buttonDel);
            this.Controls.Add(this.buttonAdd);
            this.Controls.Add(this.buttonBrowseFolder);
            this.Controls.Add(this.textBoxSaveFolder);
            this.Controls.Add(this.checkBoxSaveFolder);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PartsPackDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
        }
        #endregion


        #region メンバ関数
        #region ヘルプトピック取得
        public virtual string GetHelpTopic()
        {
            return "Guide.PartsPack";
        }
        #endregion

        #region 外部制御ボタンの有効化
        /// <summary>
        /// With value false every pack control is disabled. With true, Add is further limited to a
        /// non-empty folder and Delete to a selection holding a real pack row. For example, checked
        /// with an empty folder leaves the list enabled but Add and Delete disabled.
        /// </summary>
        private void EnableDlgControls(bool value)
        {
            textBoxSaveFolder.Enabled = value;
            buttonBrowseFolder.Enabled = value;
            listViewPartsPacks.Enabled = value;

            if (value)
            {
                value = !string.IsNullOrEmpty(textBoxSaveFolder.Value);
            }

            this.buttonAdd.Enabled = value;
            EnableDeleteButton(value);
        }
        #endregion

        #region 削除ボタンの有効化
        /// <summary>
        /// Rows whose Tag is null are the "none" placeholders added by
        /// AddNothingStringListViewItem, so selecting only placeholders keeps the button disabled.
        /// </summary>
        private void EnableDeleteButton(bool value)
        {
            if (value)
            {
                bool found = false;
                foreach (System.Windows.Forms.ListViewItem item in listViewPartsPacks.SelectedItems)
                {
                    if (item.Tag != null)
                    {
                        found = true;
                        break;
                    }
                }
                value = found;
            }
            this.buttonDel.Enabled = value;
        }
        #endregion

        #region 格納済み部材パック一覧の初期化
        /// <summary>
        /// Clears only the rows; groups stay, and AddListViewLangGroup skips any group that already
        /// exists, so repeated calls keep one group per language. Every group ends up empty after
        /// the clear, so each one gets a placeholder row.
        /// </summary>
        private void InitializeListView()
        {
            listViewPartsPacks.Items.Clear();
            // The key is looked up exactly as written; a missing list leaves the view with no
            // groups and no rows.
            var valueList = ValleLia.Application.ValueLists["LaunguageType"];
            if (valueList == null) return;
            foreach (var item in valueList)
            {
                // Values other than "CN" and "EN" keep 0, which only yields a group if 0 is a
                // defined member of the enum.
                SpotPartsTreeLanguage language = 0;
                if (item.Value == "CN")
                {
                    language = SpotPartsTreeLanguage.CN;
                }
                else
                {
                    language = item.Value == "EN" ? SpotPartsTreeLanguage.EN : language;
                }
                AddListViewLangGroup(language, item.Name);
            }
            AddNothingStringListViewItem();
        }

        /// <summary>
        /// The group key is the enum member name, which AddListViewItem and
        /// AddNothingStringListViewItem rely on to find and parse groups. Returns false for
        /// undefined values and for duplicates.
        /// </summary>
        private bool AddListViewLangGroup(ValleLia.Tools.SpotPartsTreeLanguage key, string headerText)
        {
            if (!Enum.IsDefined(typeof(ValleLia.Tools.SpotPartsTreeLanguage), key))
            {
                return false;
            }
            if (listViewPartsPacks.Groups[key.ToString()] != null)
            {
                return false;
            }
            ListViewGroup group = new ListViewGroup(key.ToString(), headerText);
            group.HeaderAlignment = HorizontalAlignment.Left;
            listViewPartsPacks.Groups.Add(group);
            return true;
        }

        /// <summary>
        /// A null item adds a placeholder row; a real item first removes the group's placeholder.
        /// Returns false when the key is undefined or has no group, so items of a language missing
        /// from the value list are silently skipped.
        /// </summary>
        private bool AddListViewItem(ValleLia.Tools.SpotPartsTreeLanguage key, ValleLia.Tools.SpotPartsTreeLanguagePack.Item item)
        {
            if (!Enum.IsDefined(typeof(ValleLia.Tools.SpotPartsTreeLanguage), key))
            {
                return false;
            }

            ListViewGroup group = listViewPartsPacks.Groups[key.ToString()];
            if (group == null)
            {
                return false;
            }

            // なし項目(Tagが未設定)を削除
            if (group.Items.Count > 0)
            {
                // A group that already has rows never gets a second placeholder.
                if (item == null)
                {
                    return true;
                }

                // Placeholders are gathered first and removed afterwards, because removing rows
                // while enumerating group.Items would change the collection being walked.
                List<ListViewItem> removeItems = new List<ListViewItem>();
                foreach (ListViewItem listViewItem in group.Items)
                {
                    if (listViewItem.Tag == null)
                    {
                        removeItems.Add(listViewItem);
                    }
                }
                foreach (ListViewItem listViewItem in removeItems)
                {
                    listViewPartsPacks.Items.Remove(listViewItem);
                }
            }

            // 表示する部材パック情報
            string indent = new string(' ', 6);
            List<string> names = new List<string>();
            if (item == null)
            {
                // 部材パック読み込み先にデータがない
                names.Add(indent + "なし");
            }
            else
            {
                // Sub-item order matches the column order: name, status, version, revision,
                // creation date.
                names.Add(indent + item.Name);
                string printalbe = item.Enabled ? "有効" : "無効";
                names.Add(printalbe);
                names.Add(item.Version);
                names.Add(item.Revision);
                names.Add(item.Date);
            }

            ListViewItem listItem = new ListViewItem(names.ToArray());
            listItem.Group = group;
            // Tag carries the pack item, or null for a placeholder; EnableDeleteButton and this
            // method use that to tell the two apart.
            listItem.Tag = item;
            if (item != null && !item.Enabled)
            {
                listItem.ForeColor = System.Drawing.SystemColors.GrayText;
            }
            listViewPartsPacks.Items.Add(listItem);
            return true;
        }

        /// <summary>
        /// 言語別パック一覧、なし項目を追加
        /// </summary>
        private void AddNothingStringListViewItem()
        {
            foreach (ListViewGroup group in listViewPartsPacks.Groups)
            {
                if (group.Items.Count == 0)
                {
                    // Group names are always enum member names set in AddListViewLangGroup, so the
                    // parse maps each group back to its language.
                    SpotPartsTreeLanguage key = (SpotPartsTreeLanguage)Enum.Parse(typeof(SpotPartsTreeLanguage), group.Name);
                    AddListViewItem(key, null);
                }
            }
        }
        #endregion
        
        #region 部材パック操作
        #region フォルダの有効性チェック
        /// <summary>
        /// True only for a non-empty path naming an existing directory.
        /// </summary>
        private bool ValidateSavePath(string path)
        {
            return !string.IsNullOrEmpty(path) && Directory.Exists(path);
        }
        #endregion

        #region フォルダ有効性チェックとメッセージ出力
        /// <summary>
        /// Same test as ValidateSavePath, but on failure it shows an error. While initializing, the
        /// message also says the pack setting will be switched off.
        /// </summary>
        private bool IsAvaliable(string path)
        {
            if (!ValidateSavePath(path))
            {
                string msg;
                if (this.initializing)
                {
                    msg = "部材パックの保存先で指定したフォルダがみつかりません。" +
                        "\n部材パックの設定はオフに切り替わります。";
                }
                else
                {
                    msg = "部材パックの保存先で指定したフォルダがみつかりません。";
                }
                Application.MessageBox.ShowError(msg, "部材パック");
                return false;
            }
            return true;
        }
        #endregion

        #region 読み込む部材パックの検索
        /// <summary>
        /// savePath is the temporary folder holding an extracted pack file. A fresh pack object
        /// over that folder lists its items per language; those are merged into the store at the
        /// application's pack path, which is checked and, if needed, re-chosen first.
        /// </summary>
        private LoadPartsPackStatus ValidatePartsPack(string savePath)
        {
            if (!ValidateSavePath(savePath))
            {
                return LoadPartsPackStatus.NotFound;
            }

            SpotPartsTreeLanguagePack pack = new SpotPartsTreeLanguagePack();
            pack.Enabled = true;
            pack.Path = savePath;
            pack.CreateItems();

            string defaultPath = ValleLia.Application.SpotPartsTreeLanguagePack.Path;
            // If the stored folder is missing, the user is asked for another one. A valid choice
            // becomes the store and is loaded; otherwise the setting is switched off and the
            // import stops as NotFound.
            if (!IsAvaliable(defaultPath))
            {
                string newValue = ShowFolderBrowserDialog();
                if (!string.IsNullOrEmpty(newValue) && IsAvaliable(newValue))
                {
                    this.textBoxSaveFolder.Value = newValue;
                    LoadPartsPack();
                }
                else
                {
                    // Setting this raises CheckedChanged, which disables the store and resets the
                    // list.
                    this.checkBoxSaveFolder.Checked = false;
                    return LoadPartsPackStatus.NotFound;
                }
            }

            var enableLanguagePack = ValleLia.Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack();
            List<CopyPartsPackStatus> status = new List<CopyPartsPackStatus>();
            Cursor defaultCursor = ValleLia.Application.MainForm.Cursor;
            ValleLia.Application.MainForm.Cursor = ValleLia.Application.Cursors["WaitCursor"];
            // One CopyPartsPack call per language; the flag says whether that language is in the
            // enabled-language list.
            status.Add(CopyPartsPack(
                ValleLia.Application.SpotPartsTreeLanguagePack.Items_JP,
                pack.Items_JP,
                enableLanguagePack.Contains(SpotPartsTreeLanguage.JP)
                ));

            status.Add(CopyPartsPack(
                ValleLia.Application.SpotPartsTreeLanguagePack.Items_CN,
                pack.Items_CN,
                enableLanguagePack.Contains(SpotPartsTreeLanguage.CN)
                ));

            status.Add(CopyPartsPack(
                ValleLia.Application.SpotPartsTreeLanguagePack.Items_EN,
                pack.Items_EN,
                enableLanguagePack.Contains(SpotPartsTreeLanguage.EN)
                ));
            ValleLia.Application.MainForm.Cursor = defaultCursor;

            // Results are ranked, not taken from enum order: UnmatchVersion, then Additional, Ok,
            // Registered, Nooperation. For example, JP Ok, CN Nooperation and EN Registered give
            // Ok.
            if (status.Contains(CopyPartsPackStatus.OkButUnmatchVersion))
            {
                return LoadPartsPackStatus.OkButUnmatchVersion;
            }
            if (status.Contains(CopyPartsPackStatus.OkButAdditional))
            {
                return LoadPartsPackStatus.OkButAdditional;
            }
            if (status.Contains(CopyPartsPackStatus.Ok))
            {
                return LoadPartsPackStatus.Ok;
            }
            if (status.Contains(CopyPartsPackStatus.Registered))
            {
                return LoadPartsPackStatus.Registered;
            }
            return LoadPartsPackStatus.Nooperation;
        }

        /// <summary>
        /// masterItems are the installed packs of one language; items are the incoming ones and are
        /// trimmed in place. Each surviving item is copied into the store folder. Returns
        /// Nooperation for no incoming items and Registered when all were already installed at an
        /// equal or newer revision.
        /// </summary>
        private CopyPartsPackStatus CopyPartsPack(List<SpotPartsTreeLanguagePack.Item> masterItems, List<SpotPartsTreeLanguagePack.Item> items, bool enableBasicPack)
        {
            if (items == null || items.Count == 0)
            {
                return CopyPartsPackStatus.Nooperation;
            }

            // 重複する部材パックで新しいものだけ残し、古いパックを削除する
            if (masterItems != null && masterItems.Count > 0)
            {
                List<string> deletePaths = new List<string>();
                // Walks backwards so RemoveAt never shifts an index not yet visited.
                for (int i = items.Count - 1; i >= 0; --i)
                {
                    var item = items[i];
                    string version = item.Version;
                    string company = item.Company;
                    string id = item.ID;
                    double rev = StringConvert.ToDouble(item.Revision);
                    foreach (var masterItem in masterItems)
                    {
                        // A pack counts as the same when version, company and ID all match.
                        if (version == masterItem.Version &&
                            company == masterItem.Company &&
                            id == masterItem.ID)
                        {
                            // Revisions compare as numbers: incoming "2" against installed "2" is
                            // dropped, while incoming "3" against installed "2" is kept and the
                            // installed folder is queued for deletion.
                            if (rev <= StringConvert.ToDouble(masterItem.Revision))
                            {
                                items.RemoveAt(i);
                            }
                            else
                            {
                                deletePaths.Add(masterItem.Path);
                            }
                            break;
                        }
                    }
                }
                foreach (var path in deletePaths)
                {
                    if (Directory.Exists(path))
                    {
                        // Recursive delete, so the older pack's whole folder goes before the newer
                        // copy lands.
                        Directory.Delete(path, true);
                    }
                }
            }

            CopyPartsPackStatus status = CopyPartsPackStatus.Registered;
            bool notFoundSupportVersion = false;
            bool foundBasicsPack = false;
            foreach (var item in items)
            {
                // Trailing separators are trimmed so GetFileName returns the pack folder's own
                // name instead of an empty string; the copy keeps that name under the store path.
                string path = System.IO.Path.Combine(
                    ValleLia.Application.SpotPartsTreeLanguagePack.Path,
                    System.IO.Path.GetFileName(item.Path.TrimEnd(System.IO.Path.DirectorySeparatorChar, System.IO.Path.AltDirectorySeparatorChar)));
                // The copy happens before the version check, so a pack of an unsupported version
                // is still copied and only flagged.
                ValleLia.Application.Directories.DirectoryCopy(item.Path, path, true);
                if (!item.IsSupportPackVersion())
                {
                    notFoundSupportVersion = true;
                    continue;
                }
                if (item.ID == "BASICS")
                {
                    foundBasicsPack = true;
                }
                // Only a supported pack lifts the status from Registered to Ok, so if every
                // incoming pack is unsupported the result is OkButUnmatchVersion.
                status = CopyPartsPackStatus.Ok;
            }
            if (notFoundSupportVersion)
            {
                return CopyPartsPackStatus.OkButUnmatchVersion;
            }
            // Supported packs with no BASICS pack among them, for a language not in the enabled
            // list, report OkButAdditional.
            if (items.Count > 0 && !foundBasicsPack && !enableBasicPack)
            {
                return CopyPartsPackStatus.OkButAdditional;
            }
            return status;
        }
        #endregion

        #region 部材パック読み込み
        /// <summary>
        /// Uses the folder shown in the text box, not the stored path. On success it turns the
        /// store on, points it there, rebuilds its item lists, flags the update and redraws the
        /// list; an invalid folder returns false and changes nothing.
        /// </summary>
        private bool LoadPartsPack()
        {
            // 保存先のパスのチェック
            string path = this.textBoxSaveFolder.Value;
            if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
            {
                ValleLia.Application.SpotPartsTreeLanguagePack.Enabled = true;
                ValleLia.Application.SpotPartsTreeLanguagePack.Path = path;
                ValleLia.Application.SpotPartsTreeLanguagePack.CreateItems();
                updatePartsPack = true;

                // 部材パック一覧描画
                InitializeListView();
                foreach (var item in ValleLia.Application.SpotPartsTreeLanguagePack.Items_JP)
                {
                    AddListViewItem(ValleLia.Tools.SpotPartsTreeLanguage.JP, item);
                }
                foreach (var item in ValleLia.Application.SpotPartsTreeLanguagePack.Items_CN)
                {
                    AddListViewItem(ValleLia.Tools.SpotPartsTreeLanguage.CN, item);
                }
                foreach (var item in ValleLia.Application.SpotPartsTreeLanguagePack.Items_EN)
                {
                    AddListViewItem(ValleLia.Tools.SpotPartsTreeLanguage.EN, item);
                }
                return true;
            }
            return false;
        }
        #endregion

        #region 指定フォルダを表示する
        /// <summary>
        /// フォルダ選択ダイアログを全体でラップする
        /// </summary>
        /// <returns>修正なら修正後のパス</returns>
        private string ShowFolderBrowserDialog()
        {
            // Returns the chosen pack folder, or an empty string on cancel or on a failed folder
            // creation.
            ValleLia.Forms.SelectFolderDialog dlg = new ValleLia.Forms.SelectFolderDialog();

            //フォルダを選択するダイアログのデスクトップフォルダを取得する
            string selectPath = this.ValidateSavePath(this.textBoxSaveFolder.Value) ?
                this.textBoxSaveFolder.Value : Application.Directories.RebroDocuments;

            dlg.SelectedPath = selectPath;
            dlg.Title = "部材パックのフォルダを選択してください";
            if (dlg.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                string packDirName = "RebroPartsPack";
                // 比較
                string folder = System.IO.Path.GetFileName(dlg.SelectedPath);
                if (!string.IsNullOrEmpty(folder))
                {
                    // A selected folder already carrying the pack folder name, compared
                    // case-insensitively, is used as is.
                    if (folder.ToLower() == packDirName.ToLower())
                    {
                        return dlg.SelectedPath;
                    }
                }
                // 強制追加する文字列
                string newPath = System.IO.Path.Combine(dlg.SelectedPath, packDirName);
                try
                {
                    System.IO.Directory.CreateDirectory(newPath);
                }
                catch (Exception e)
                {
                    Application.MessageBox.ShowError("フォルダの作成に失敗しました。" + "(" + e.Message + ")", this.Text);
                    return "";
                }
                return newPath;
            }

            return "";
        }
        #endregion

        #region 部材記号複写
        /// <summary>
        /// Copies a language pack's design symbol tables (its Files\DesignSymbolTable.dat and
        /// ElectricDesignSymbolTable.dat) to the common parts data, named with the pack's language
        /// (DesignSymbolTable_EN.dat), where the design symbol commands read the system symbols of
        /// that language. A table the pack lacks is left as it was.
        /// </summary>
        private static void CopyDesignSymbolsToCommonData(SpotPartsTreeLanguagePack.Item item)
        {
            foreach (string tableName in new string[] { "DesignSymbolTable", "ElectricDesignSymbolTable" })
            {
                // Plain concatenation, so item.Path is expected to end with a separator; a pack
                // path ending in a separator gives its Files subfolder and the table file inside
                // it.
                string source = System.IO.Path.Combine(item.Path + "Files", tableName + ".dat");
                if (System.IO.File.Exists(source))
                {
                    // Makes sure the target folder exists; File.Copy then overwrites any earlier
                    // table for that language.
                    System.IO.Directory.CreateDirectory(Application.Directories.Parts.Common);
                    System.IO.File.Copy(source, Application.Directories.Parts.Common + tableName + "_" + item.TreeLanguage + ".dat", true);
                }
            }
        }

        /// <summary>
        /// Runs for every enabled language except JP and copies tables only from enabled BASICS
        /// packs. Several such packs in one language write the same target files, so the last in
        /// the list wins.
        /// </summary>
        public static void CopyDesignSymbolsFromLanguagePack()
        {
            List<SpotPartsTreeLanguage> languagePack = Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack();
            foreach (SpotPartsTreeLanguage pack in languagePack)
            {
                if (pack == SpotPartsTreeLanguage.JP)
                {
                    continue;
                }
                // The list starts as JP and is replaced for CN and EN.
                List<SpotPartsTreeLanguagePack.Item> items = Application.SpotPartsTreeLanguagePack.Items_JP;
                if (pack == SpotPartsTreeLanguage.CN)
                {
                    items = Application.SpotPartsTreeLanguagePack.Items_CN;
                }
                else if (pack == SpotPartsTreeLanguage.EN)
                {
                    items = Application.SpotPartsTreeLanguagePack.Items_EN;
                }
                foreach (SpotPartsTreeLanguagePack.Item item in items)
                {
                    if (item.Enabled && item.ID == "BASICS")
                    {
                        CopyDesignSymbolsToCommonData(item);
                    }
                }
            }
        }
        #endregion
        #endregion
        #endregion

        #region イベントハンドラ
        #region 参照ボタンがクリックされたときの処理
        private void ButtonBrowseFolder_Click(object sender, System.EventArgs e)
        {
            // Reopens the folder browser each time the chosen folder fails IsAvaliable; cancelling
            // returns an empty path and ends the loop.
            while (true)
            {
                string path = this.ShowFolderBrowserDialog();
                if (!string.IsNullOrEmpty(path))
                {
                    if (!this.IsAvaliable(path))
                    {
                        continue;
                    }
                    // Picking the current folder again, ignoring case, changes nothing; a
                    // different one becomes the store and is loaded.
                    if (this.textBoxSaveFolder.Value.ToLower() != path.ToLower())
                    {
                        this.textBoxSaveFolder.Value = path;
                        buttonAdd.Enabled = true;
                        LoadPartsPack();
                    }
                }
                break;
            }
        }
        #endregion

        #region 追加ボタンがクリックされたときの処理
        /// <summary>
        /// Imports one pack file: extracts it to a fresh temporary folder, merges it into the store
        /// through ValidatePartsPack, reloads the list and reports the outcome, then removes the
        /// temporary folder.
        /// </summary>
        private void ButtonAdd_Click(object sender, System.EventArgs e)
        {
            OpenFileDialog dlg = new OpenFileDialog();

            //最初に表示するフォルダを指定する
            string loadPath = Application.Parameters.GetDirectory("PartsPackSettingPanel.PartsPackDialog.AddPartsPack.Folder");
            string initialDir = this.ValidateSavePath(loadPath) ?
                loadPath : Application.Directories.RebroDocuments;
            dlg.InitialDirectory = initialDir;

            //[ファイルの種類]ボックスに表示される選択肢を指定する
            dlg.Filter = "部材パック" + " (*.RebroPartsPack)|*.RebroPartsPack";

            //ダイアログボックスを閉じる前に現在のディレクトリを復元する
            dlg.RestoreDirectory = true;

            dlg.Multiselect = false;

            //タイトルを設定する
            dlg.Title = "部材パックの読み込み";


            if (Application.ModalDialog.Show(dlg) == System.Windows.Forms.DialogResult.OK)
            {
                //読み込みパスを保存する
                Application.Parameters.set_String("PartsPackSettingPanel.PartsPackDialog.AddPartsPack.Folder", System.IO.Path.GetDirectoryName(dlg.FileName));

                string code;
                // Stays as the message when every key fails or when LoadPartsPack fails after a
                // successful merge.
                string msg = "指定された部材パックが読み込めませんでした。"; // 読み込むパックが無効
                string info = null;
                string savePath = Application.Temporary.CreateFolder();
                bool finish = false;
                string[] keys = new string[]{ PartsPackDialog.partsPackTALDEVIAPassword, PartsPackDialog.partsPackOtherPassword };

                foreach (string password in keys)
                {
                    try
                    {
                        code = "部材パックの読み込み中";
                        // A key that does not open the archive throws, and the loop moves on to
                        // the next key.
                        Application.Zip.Decompress(dlg.FileName, savePath, password, code);
                        finish = true;
                        break;
                    }
                    catch
                    {
                        continue;
                    }
                }

                if (finish)
                {
                    LoadPartsPackStatus status = this.ValidatePartsPack(savePath);
                    switch (status)
                    {
                        case LoadPartsPackStatus.Ok:
                            // On each success path the store is reloaded so the list shows the
                            // merged packs; if the reload fails, the default error message
                            // remains.
                            if (!LoadPartsPack()) { break; }
                            msg = null; // 読み込んだ
                            info = "部材パックを読み込みました。";
                            break;
                        case LoadPartsPackStatus.OkButAdditional:
                            if (!LoadPartsPack()) { break; }
                            msg = null; // 読み込みたかった
                            info = "この部材パックを使用する場合は、基本部材パックが必要です。";
                            break;
                        case LoadPartsPackStatus.OkButUnmatchVersion:
                            if (!LoadPartsPack()) { break; }
                            // Unsupported packs were still copied and the list reloaded, yet this
                            // is reported as an error.
                            msg = "起動しているレブロで未対応のバージョンの部材パックは使用できません。"; // 読み込むパックが無効
                            break;
                        case LoadPartsPackStatus.NotFound:
                            // No message is needed; the folder check inside ValidatePartsPack has
                            // already shown its own errors.
                            msg = null; // 読み込みたかったパックが見つからなかった
                            break;
                        case LoadPartsPackStatus.Registered:
                            msg = "部材パックがすでに読み込まれています。"; // 読み込もうとしたパックは既に読み込まれていた
                            break;
                        case LoadPartsPackStatus.Nooperation:
                            msg = null;
                            // Reached when the extracted file held no packs for any language, yet
                            // it is reported as loaded.
                            info = "部材パックを読み込みました。";
                            break;
                        default:
                            break;
                    }
                    // The list was rebuilt and its selection may have changed, so Delete's state
                    // is refreshed.
                    this.EnableDeleteButton(true);
                }
                // Runs whether or not extraction succeeded, so the temporary folder does not
                // outlive the attempt.
                Application.Temporary.DeleteFolder(savePath);

                // An error message takes precedence; the information text shows only when there is
                // no error.
                if (!string.IsNullOrEmpty(msg))
                {
                    Application.MessageBox.ShowError(msg, "部材パック");
                }
                else if (!string.IsNullOrEmpty(info))
                {
                    Application.MessageBox.ShowInformation(info, "部材パック");
                }
            }
        }
        #endregion

        #region 削除ボタンが押されたときの処理
        private void ButtonDel_Click(object sender, System.EventArgs e)
        {
        }
        #endregion

        #region 閉じるボタンがクリックされたときの処理
        private void ButtonClose_Click(object sender, System.EventArgs e)
        {
            // Design symbols are copied on every close while the store is on, even when no pack
            // changed.
            if (this.checkBoxSaveFolder.Checked)
            {
                // 選択言語の基本パックの部材記号を共通データの部材記号フォルダにコピー
                // 壁、スラブ、建具、照明などで参照されている
                PartsPackDialog.CopyDesignSymbolsFromLanguagePack();
            }
            if (this.updatePartsPack)
            {
                // If the current language has no enabled pack after the change, it falls back to
                // JP before the reset, so the reset runs with a language whose pack is enabled.
                if (!Application.SpotPartsTreeLanguagePack.IsEnableLanguagePack(Application.SpotPartsTreeLanguage))
                {
                    Application.SpotPartsTreeLanguage = SpotPartsTreeLanguage.JP;
                }
                ValleLia.Application.ResetSpotPartsSystem();
                ValleLia.Databases.PartsSheets.ResetPartsJointGroups();

                // 部材パック設定をドキュメントに登録
                string xmlFile = "SpotPartsTreeLanguagePack.xml";
                // LocalDataFiles is joined by concatenation, so it is expected to end with a
                // separator.
                ValleLia.Application.SpotPartsTreeLanguagePack.Save(Application.Directories.LocalDataFiles + xmlFile);

                //部材パックを更新
                if (this.ReNewPartsPack != null)
                {
                    this.ReNewPartsPack(this, null);
                }
            }

            this.Close();
        }
        #endregion

        #region フォルダ保存チェックボックスがチェックされたときの処理
        /// <summary>
        /// Checking with a missing folder either unchecks the box, during the constructor, or asks
        /// for a new folder. Setting Checked to false here raises this handler again, whose
        /// unchecked branch disables the store; the outer call then returns.
        /// </summary>
        private void CheckBoxSaveFolder_CheckedChanged(object sender, System.EventArgs e)
        {
            // 選択時
            if (this.checkBoxSaveFolder.Checked && !string.IsNullOrEmpty(this.textBoxSaveFolder.Value))
            {
                // チェック
                if (!this.IsAvaliable(this.textBoxSaveFolder.Value))
                {
                    if (this.initializing)
                    {
                        this.checkBoxSaveFolder.Checked = false;
                        return;
                    }
                    else
                    {
                        string newValue = this.ShowFolderBrowserDialog();
                        if (!string.IsNullOrEmpty(newValue) && this.IsAvaliable(newValue))
                        {
                            this.textBoxSaveFolder.Value = newValue;
                        }
                        else
                        {
                            this.checkBoxSaveFolder.Checked = false;
                            return;
                        }
                    }
                }
            }

            // Reached with the box checked and a valid or empty folder, or with the box unchecked.
            // With an empty folder LoadPartsPack returns false and the list keeps its
            // placeholders.
            this.EnableDlgControls(this.checkBoxSaveFolder.Checked);
            if (this.checkBoxSaveFolder.Checked)
            {
                this.LoadPartsPack();
            }
            else
            {
                // Turning the store off rebuilds the item lists from the disabled settings and
                // marks the change so closing saves it.
                ValleLia.Application.SpotPartsTreeLanguagePack.Enabled = false;
                ValleLia.Application.SpotPartsTreeLanguagePack.CreateItems();
                this.updatePartsPack = true;
                InitializeListView();
            }
        }
        #endregion

        #region 部材パック一覧の選択項目が変更されたときの処理
        private void ListViewPartsPacks_ItemSelectionChanged(object sender, System.Windows.Forms.ListViewItemSelectionChangedEventArgs e)
        {
            // 削除ボタンの有効状態を更新
            this.EnableDeleteButton(true);
        }
        #endregion

        #endregion

        #region 列挙型
        /// <summary>
        /// Result of merging one language's incoming packs; ValidatePartsPack combines the three
        /// results by its own ranking.
        /// </summary>
        private enum CopyPartsPackStatus
        {
            // 有効な部材パック
            Ok,
            // 有効な部材パック、基本部材パック無し
            OkButAdditional,
            // 有効な部材パック、サポート外バージョン
            OkButUnmatchVersion,
            // 結果無し、パック登録あり
            Registered,
            // 結果無し、パック登録なし
            Nooperation,
        }

        /// <summary>
        /// Overall result of one import, chosen by ValidatePartsPack and acted on by
        /// ButtonAdd_Click; NotFound is produced only by ValidatePartsPack's folder checks.
        /// </summary>
        private enum LoadPartsPackStatus
        {
            // 有効な部材パック
            Ok,
            // 有効な部材パック、基本部材パック無し
            OkButAdditional,
            // 有効な部材パック、サポート外バージョン
            OkButUnmatchVersion,
            // 無効な部材パック
            NotFound,
            // 登録済み
            Registered,
            // 結果無し
            Nooperation,
        }
        #endregion
    }
}
