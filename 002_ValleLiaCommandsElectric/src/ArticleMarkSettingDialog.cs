/*
 * Runs a modal editor for wire-count marks. The marks, construction-division settings and custom
 * patterns all live in an embedded ArticleMarkSettingPanel, and the dialog's properties read and
 * write straight through to it. A drop-down button opens a menu with four actions: load from a
 * file, save to a file, load from the drawing's initial-value master, and save into that master.
 * Loading reads and upgrades the source data, asks the user how to resolve entries whose names
 * clash, remaps construction-division IDs, and merges the result into the panel. Saving writes the
 * panel's current data out, plus CSV side files when the matching debug switches are on.
 */
#region using

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Math;
using ValleLia.Tools;

#endregion using

namespace ValleLia.Commands.Electric
{
    public class ArticleMarkSettingDialog : Form
    {
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private ValleLia.Forms.Controls.FlatButton flatButtonImport;
        private System.Windows.Forms.ContextMenuStrip settingContextMenuStrip;
        private System.Windows.Forms.ToolStripMenuItem loadToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripMenuItem loadMasterToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem saveMasterToolStripMenuItem;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Built in the constructor but added to Controls only in the Load handler. The ID
        /// collections and properties can therefore be set on it before the dialog is shown.
        /// </summary>
        ArticleMarkSettingPanel panel;
        /// <summary>
        /// Only stored and returned by ConstructSelectedID; nothing in this class reads it.
        /// </summary>
        UInt32 constructSelectedID = 0;
        #region Constructor Destructor

        /// <summary>
        /// Hands the caller's used-ID collections and overridden-ID map to a new panel. These must
        /// be in place before the dialog loads, because the panel is laid out and shown only then.
        /// </summary>
        public ArticleMarkSettingDialog(UInt32Collection usingIDs, UInt32Collection materialUsingIDs, Dictionary<ArticleMarkDetail, HashSet<UInt32>> detailOverriddenIDs)
        {
            try
            {
                // Creates the buttons and menu, then applies the default font, before the panel
                // exists. Panel creation therefore does not depend on the form's layout.
                InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                panel = new ArticleMarkSettingPanel();
                panel.UsingIDs = usingIDs;
                panel.MaterialUsingIDs = materialUsingIDs;
                panel.SetDetailOverriddenIDs(detailOverriddenIDs);
            }
            catch
            {
                // If any step throws, the form's base resources are released before the exception
                // is rethrown, so a half-built form is not left holding handles.
                base.Dispose(true);
                throw;
            }
        }
        #endregion Constructor Destructor

        #region Method
        #region Initialize

        /// <summary>
        /// Pulls text, sizes and positions from the form's resource file. It wires the drop-down
        /// button to open the menu and each menu item to its handler. Cancel gets
        /// DialogResult.Cancel and OK gets DialogResult.OK, so either one closes the modal dialog
        /// with that result.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ArticleMarkSettingDialog));
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.flatButtonImport = new ValleLia.Forms.Controls.FlatButton();
            this.settingContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.loadToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.loadMasterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.saveMasterToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.settingContextMenuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // flatButtonImport
            // 
            resources.ApplyResources(this.flatButtonImport, "flatButtonImport");
            this.flatButtonImport.DropDownButton = true;
            this.flatButtonImport.FlatStyle = false;
            this.flatButtonImport.Name = "flatButtonImport";
            this.flatButtonImport.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            this.flatButtonImport.ButtonClick += new System.EventHandler(this.FlatButtonImport_ButtonClick);
            // 
            // settingContextMenuStrip
            // 
            resources.ApplyResources(this.settingContextMenuStrip, "settingContextMenuStrip");
            this.settingContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.toolStripSeparator2,
            this.loadMasterToolStripMenuItem,
            this.saveMasterToolStripMenuItem});
            this.settingContextMenuStrip.Name = "settingContextMenuStrip";
            // 
            // loadToolStripMenuItem
            // 
            resources.ApplyResources(this.loadToolStripMenuItem, "loadToolStripMenuItem");
            this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
            this.loadToolStripMenuItem.Click += new System.EventHandler(this.LoadToolStripMenuItem_Click);
            // 
            // saveToolStripMenuItem
            // 
            resources.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.SaveToolStripMenuItem_Click);
            // 
            // toolStripSeparator2
            // 
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            // 
            // loadMasterToolStripMenuItem
            // 
            resources.ApplyResources(this.loadMasterToolStripMenuItem, "loadMasterToolStripMenuItem");
            this.loadMasterToolStripMenuItem.Name = "loadMasterToolStripMenuItem";
            this.loadMasterToolStripMenuItem.Click += new System.EventHandler(this.LoadMasterToolStripMenuItem_Click);
            // 
            // saveMasterToolStripMenuItem
            // 
            resources.ApplyResources(this.saveMasterToolStripMenuItem, "saveMasterToolStripMenuItem");
            this.saveMasterToolStripMenuItem.Name = "saveMasterToolStripMenuItem";
            this.saveMasterToolStripMenuItem.Click += new System.EventHandler(this.SaveMasterToolStripMenuItem_Click);
            // 
            // ArticleMarkSettingDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.flatButtonImport);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ArticleMarkSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.ArticleMarkSettingDialog_Load);
            this.settingContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion Initialize

        #region Event

        /// <summary>
        /// Closes with Abort rather than OK or Cancel, so the caller can tell this exit apart from
        /// a normal confirm or cancel.
        /// </summary>
        private void OnCreateListEntityClicked(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Abort;
            Close();
        }

        /// <summary>
        /// Places the panel when the form loads, then subscribes to its two events, which are the
        /// panel's only ways to close the dialog.
        /// </summary>
        private void ArticleMarkSettingDialog_Load(object sender, EventArgs e)
        {
            panel.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            panel.Location = new System.Drawing.Point(0, 0);
            // The panel fills the full client width and stops at the top of the import button.
            // With all four anchors set, it then grows and shrinks with the form while the buttons
            // stay visible below it.
            panel.Size = new System.Drawing.Size(this.ClientSize.Width, this.flatButtonImport.Top);
            panel.TabIndex = 0;
            panel.CreateListEntityClicked += new EventHandler(OnCreateListEntityClicked);
            panel.ClosingRequested += OnClosingRequested;
            this.Controls.Add(panel);
        }

        private void FlatButtonImport_ButtonClick(object sender, EventArgs e)
        {
            // Shows the menu at x = 0 and y = button height in the button's coordinates, so it
            // opens directly under the button.
            this.settingContextMenuStrip.Show(this.flatButtonImport, 0, this.flatButtonImport.Height);
        }

        /// <summary>
        /// Imports marks from a file chosen by the user and merges them into the panel. It uses
        /// clones of the current division settings and patterns, so a failed read leaves the live
        /// ones untouched.
        /// </summary>
        private void LoadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.OpenFileDialog openFileDialog = new System.Windows.Forms.OpenFileDialog();

            // The same parameter key is used by the save handler, so loading and saving share one
            // remembered folder.
            string directoryParamName = "ArticleMarkSettingDialog.SaveFolder";
            openFileDialog.InitialDirectory = Parameters.GetDirectory(directoryParamName);
            openFileDialog.Filter = "A mark for the number of wire file (*.RebroArticleMarks)|*.RebroArticleMarks";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Title = "Reading of a mark for the number of wire";

            // Cancelling the file picker returns before anything is stored, including the
            // remembered folder.
            if (ModalDialog.Show(openFileDialog) != DialogResult.OK)
                return;

            bool readCheck = false;
            Parameters.set_String(directoryParamName, System.IO.Path.GetDirectoryName(openFileDialog.FileName));

            // Returns null when the file cannot be read. Otherwise it returns the data already
            // upgraded to the current format, and readCheck is set when it clashes by name with
            // existing marks.
            ArticleMarkSetting fileData = this.ArticleMarkFileReadCheck(openFileDialog.FileName, ref readCheck);
            if (fileData != null)
            {
                bool overwrite = false;
                // The prompt appears only when names clash. Cancelling it aborts the whole import,
                // and otherwise the user's choice decides whether clashing entries are
                // overwritten.
                if (readCheck)
                {
                    ElectricFileReadCheckDialog dialog = new ElectricFileReadCheckDialog("Reading of a mark for the number of wire", "\"Number of articles symbol\" or \"materials\" of the same name are set");
                    if (ModalDialog.Show(dialog) == DialogResult.Cancel)
                        return;
                    overwrite = dialog.OverWrite;
                }
                // Lists the construction IDs the imported marks need. With overwrite off, marks
                // that already exist in identical form are left out.
                Dictionary<uint, uint> usedIDs = this.GetUsedConstructIDs(fileData, overwrite);
                // Works on clones, so Load can fill them in without touching the panel's own
                // settings until the checks below decide to adopt them.
                ValleLia.Tools.ConstructDivisionSetting constructDivisionSetting = this.ConstructDivisionSetting.Clone();
                CustomPatterns customPatterns = this.CustomPatterns.Clone();
                // Reads the division settings and patterns stored in the same file under the key
                // prefix passed here, limited to the IDs in usedIDs.
                if (constructDivisionSetting.Load(openFileDialog.FileName, customPatterns, "ArtileMark.", usedIDs))
                {
                    // The panel's patterns and division settings are replaced only when the file
                    // brought a non-empty set that differs from the current one. An empty or
                    // identical read keeps the existing objects.
                    if (customPatterns.Count > 0 && this.CustomPatterns.Equals(customPatterns) == false)
                        panel.CustomPatterns = customPatterns;
                    if (constructDivisionSetting.Infos.Count > 0 && this.ConstructDivisionSetting.Equals(constructDivisionSetting) == false)
                        this.ConstructDivisionSetting = constructDivisionSetting;
                    // Files older than format 5 get a further conversion against the default
                    // master file. It uses this.ConstructDivisionSetting, which may have been
                    // replaced just above.
                    if (5 > fileData.LoadVersion)
                    {
                        ArticleMarkSetting masterData = new ArticleMarkSetting();
                        masterData.Load(Directories.DefaultLocalDataFiles + "ArticleMarkSetting.dat");
                        fileData.Convert(masterData, this.ConstructDivisionSetting);
                    }
                    // Rewrites each mark's ConstructionID to whatever value usedIDs holds for it
                    // after Load. IDs not in the map keep their value.
                    this.ChangeConstructDivisionID(fileData, usedIDs);
                    // With no name clash, readCheck is false and the marks are added in overwrite
                    // mode. With a clash, the user's choice from the prompt is passed instead.
                    panel.AddArticleMarks(fileData, (readCheck == false || overwrite));

                    // Under this debug switch, the wiring materials are then replaced from a CSV
                    // file next to the chosen file, named with ".csv" appended.
                    if (Application.Debug == true && Application.get_Debug("配線材料の入出力") == true)
                    {
                        LoadWiringMaterialsCsv(panel.ArticleMarkSetting, openFileDialog.FileName + ".csv");
                    }
                }
                else
                {
                    Application.MessageBox.ShowError("Failed by reading", this.Text);
                }
            }
            else
            {
                Application.MessageBox.ShowError("Failed by reading", this.Text);
            }
        }

        /// <summary>
        /// Saves the panel's marks, together with the current division settings and custom
        /// patterns, into one file.
        /// </summary>
        private void SaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Saving with no marks is refused before any dialog opens.
            if (this.ArticleMarkSetting.Infos.Count == 0)
            {
                Application.MessageBox.ShowError("There is no a mark for the number of wire to save.", this.Text);
                return;
            }

            System.Windows.Forms.SaveFileDialog saveDialod = new System.Windows.Forms.SaveFileDialog();

            string directoryParamName = "ArticleMarkSettingDialog.SaveFolder";
            saveDialod.InitialDirectory = Parameters.GetDirectory(directoryParamName);
            saveDialod.Filter = "A mark for the number of wire file (*.RebroArticleMarks)|*.RebroArticleMarks";
            saveDialod.RestoreDirectory = true;
            saveDialod.DefaultExt = "RebroArticleMarks";
            saveDialod.FileName = "A mark for the number of wire" + DateTime.Today.ToString("MMddyyyy");
            // The suggested name is a fixed prefix plus today's date in month-day-year form. It is
            // then passed through GetUniqueFileName with the folder and extension, so the default
            // does not match an existing file.
            saveDialod.FileName = StringConvert.GetUniqueFileName(saveDialod.InitialDirectory, saveDialod.FileName, saveDialod.DefaultExt);
            saveDialod.Title = "Save of a mark for the number of wire";

            if (ModalDialog.Show(saveDialod) != DialogResult.OK)
                return;

            Parameters.set_String(directoryParamName, System.IO.Path.GetDirectoryName(saveDialod.FileName));

            // A failed save shows an error but does not return, so the debug CSV exports below
            // still run.
            if (this.ArticleMarkSetting.Save(saveDialod.FileName, this.ConstructDivisionSetting, this.CustomPatterns) == false)
            {
                Application.MessageBox.ShowError("Failed in save.", "Save of a mark for the number of wire");
            }

            // Each enabled debug switch writes its own side file, derived from the chosen file
            // name.
            if (Application.Debug == true && Application.get_Debug("条数記号の保存") == true)
            {
                this.SaveArticleMarksCsv(saveDialod.FileName + ".csv", this.ConstructDivisionSetting);
            }

            if (Application.Debug == true && Application.get_Debug("配線材料の入出力") == true)
            {
                this.SaveWiringMaterialsCsv(saveDialod.FileName + ".csv");
            }

            if (Application.Debug == true && Application.get_Debug("条数記号のコンバートデータ") == true)
            {
                this.SaveComparisonKey(saveDialod.FileName + "_コンバート" + ".csv");
            }
        }

        /// <summary>
        /// Merges the marks from the local master file into the panel, after confirmation. Only
        /// division definitions the current settings lack are copied, and marks are remapped to the
        /// IDs those copies receive.
        /// </summary>
        private void LoadMasterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Application.MessageBox.ShowInformationYesNo("Read setting of a mark for the number of wire from \"initial value of drawing\"", "Read from \"initial value of drawing\"") == DialogResult.No)
                return;

            ArticleMarkSetting fileData = new ArticleMarkSetting();
            // The local data file is tried first and the default data file second. loaded is true
            // if either read succeeds.
            bool loaded = fileData.Load(Directories.LocalDataFiles + "ArticleMarkSetting.dat");
            if (loaded == false)
                loaded = fileData.Load(Directories.DefaultLocalDataFiles + "ArticleMarkSetting.dat");

            CustomPatterns customPatterns = new CustomPatterns();
            string path;
            // In document-sharing mode, custom patterns come from the shared document path.
            // Otherwise they come from the local data folder.
            if (Application.SharingSettings.SharingModeDocument == true)
                path = Application.SharingSettings.FullPathDocument;
            else
                path = Application.Directories.LocalDataFiles;

            // Unlike the mark and division files, the patterns file has no fallback. A failed read
            // stops here with an error.
            if (customPatterns.Load(path + "CustomPatterns.xml") == false)
            {
                Application.MessageBox.ShowError("Error occurred during reading from \"initial value of drawing\".", "Read from \"initial value of drawing\"");
                return;
            }

            ValleLia.Tools.ConstructDivisionSetting constuctDivisionSetting = new ValleLia.Tools.ConstructDivisionSetting();
            CustomPatterns patterns = this.CustomPatterns.Clone();
            // Same local-then-default order as the marks. The copy of the current patterns and the
            // patterns just read are both passed in.
            bool result = constuctDivisionSetting.Load(Directories.LocalDataFiles + "ConstructDivisionSetting.dat", patterns, customPatterns);
            if (result == false)
                result = constuctDivisionSetting.Load(Directories.DefaultLocalDataFiles + "ConstructDivisionSetting.dat", patterns, customPatterns);

            if (loaded == true && result == true)
            {
                // 読み込んだ物に、書き込み先に同名でも異なる定義が含まれているかチェック
                bool overwrite = true;
                // overwrite stays true unless names clash. In that case the user chooses, and
                // Cancel abandons the merge.
                if (this.ArticleMarkSetting.FileReadSameInfoCheck(fileData) == true)
                {
                    ElectricFileReadCheckDialog dialog = new ElectricFileReadCheckDialog("Reading of a mark for the number of wire", "\"Number of articles symbol\" or \"materials\" of the same name are set");
                    if (ModalDialog.Show(dialog) == DialogResult.Cancel)
                        return;
                    overwrite = dialog.OverWrite;
                }
                // Collects each division ID that a loaded mark refers to and that has no equal
                // definition in the current settings. Each ID is added once, even when several
                // marks share it.
                UInt32Collection copyIDs = new UInt32Collection();
                foreach (ArticleMarkInfo articleInfo in fileData.Infos.Values)
                {
                    ConstructDivisionInfo source = constuctDivisionSetting.Infos[articleInfo.ConstructionID];
                    if (source != null)
                    {
                        // ContainsEqualInfo returning 0 is taken as "no equal definition present",
                        // so only those definitions are queued for copying.
                        if (this.ConstructDivisionSetting.Infos.ContainsEqualInfo(source) == 0 && copyIDs.Contains(source.ID) == false)
                            copyIDs.Add(source.ID);
                    }
                }
                // Copies only the queued definitions into the current settings in Overwrite mode.
                // idMap1 records each master ID alongside the ID it was given here.
                ValleLia.Tools.ConstructDivisionSetting divisionSetting = constuctDivisionSetting.GetRange(copyIDs);
                UInt32Dictionary idMap1 = new UInt32Dictionary();
                this.ConstructDivisionSetting.AddRange(divisionSetting, ValleLia.Tools.ConstructDivisionSetting.AdditionMode.Overwrite, new Int16Dictionary(), idMap1);

                // Marks whose ID is in idMap1 are pointed at the copied definition. All other
                // marks keep their master ID.
                foreach (ArticleMarkInfo articleInfo in fileData.Infos.Values)
                {
                    if (idMap1.ContainsKey(articleInfo.ConstructionID) == true)
                        articleInfo.ConstructionID = idMap1[articleInfo.ConstructionID];
                }
                panel.AddArticleMarks(fileData, overwrite);
            }
            else
            {
                Application.MessageBox.ShowError("Error occurred during reading from \"initial value of drawing\".", "Read from \"initial value of drawing\"");
            }
        }

        /// <summary>
        /// Writes the dialog's marks into the local master file, after confirmation. New IDs are
        /// assigned so they do not collide with marks already in the master.
        /// </summary>
        private void SaveMasterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (Application.MessageBox.ShowInformationYesNo("Save setting of a mark for the number of wire in \"initial value of drawing\"", "Save in \"initial value of drawing\"") == DialogResult.No)
                return;

            ArticleMarkSetting targetData = new ArticleMarkSetting();
            // Normally starts from the existing local master, or from the default one if the local
            // read fails. With the wiring-material debug switch on, it starts empty, so the saved
            // master holds only this dialog's data.
            if (Application.Debug == false || Application.get_Debug("配線材料の入出力") == false)
            {
                if (targetData.Load(Directories.LocalDataFiles + "ArticleMarkSetting.dat") == false)
                    targetData.Load(Directories.DefaultLocalDataFiles + "ArticleMarkSetting.dat");
            }
            UInt32Dictionary idMap = new UInt32Dictionary();
            bool update = false;
            // NewID mode gives every added mark a fresh ID and records old→new pairs in idMap. The
            // material lists then use that map, so their references follow the renumbered marks.
            targetData.AddRange(this.ArticleMarkSetting, ArticleMarkSetting.AdditionMode.NewID, null, null, idMap, ref update);
            // ※未使用の材料記号も含むため、まとめて追加する
            targetData.AddMaterialLists(this.ArticleMarkSetting.MaterialCandidate, idMap, true);

            // The result is always saved to the local data folder, never to the default data file
            // it may have been read from.
            if (targetData.Save(Directories.LocalDataFiles + "ArticleMarkSetting.dat") == false)
            {
                Application.MessageBox.ShowError("Error occurred during save in \"initial value of drawing\".", "Save in \"initial value of drawing\"");
                return;
            }
        }

        /// <summary>
        /// Handles the panel's own request to finish. It closes with OK, the same as the OK button.
        /// </summary>
        private void OnClosingRequested(object sender, EventArgs e)
        {
            autoGeneratedInfoIds = new List<UInt32>(this.panel.AutoGeneratedInfoIds);
            DialogResult = System.Windows.Forms.DialogResult.OK;
            Close();
        }
        #endregion Event
        #region Private Method

        /// <summary>
        /// Loads a mark file and upgrades it step by step. It returns null if the read fails,
        /// before any conversion or clash check.
        /// </summary>
        ArticleMarkSetting ArticleMarkFileReadCheck(String filename, ref bool readCheck)
        {
            ArticleMarkSetting fileSetting = new ArticleMarkSetting();
            if (fileSetting.Load(filename) == false)
            {
                return null;
            }

            // The version checks are separate ifs, not else-ifs, so old files pass through every
            // later step. Version 2 runs all three conversions in order, version 4 runs only the
            // last, and version 5 or above runs none. The first two steps each read the default
            // master file again.
            if (fileSetting.LoadVersion < 3)
            {
                ArticleMarkSetting defaultSetting = new ArticleMarkSetting();
                defaultSetting.Load(Directories.DefaultLocalDataFiles + "ArticleMarkSetting.dat");
                fileSetting.ConvertUnitWeight2020SP1(defaultSetting);
            }
            if (fileSetting.LoadVersion < 4)
            {
                ArticleMarkSetting defaultSetting = new ArticleMarkSetting();
                defaultSetting.Load(Directories.DefaultLocalDataFiles + "ArticleMarkSetting.dat");
                fileSetting.ConvertWiringMaterialProperty2020(defaultSetting);
            }
            if (fileSetting.LoadVersion < 5)
            {
                fileSetting.ConvertWiringMaterialProperty2021();
            }
            // Reports whether any mark in the file has the same name as a current mark but a
            // different definition. The caller uses this to decide whether to ask the user.
            readCheck = this.ArticleMarkSetting.FileReadSameInfoCheck(fileSetting);

            return fileSetting;
        }

        /// <summary>
        /// Returns the set of construction IDs to import, as keys with value 0, each ID once. With
        /// overwrite on, every mark's ID is included.
        /// </summary>
        Dictionary<uint, uint> GetUsedConstructIDs(ArticleMarkSetting setting, bool overwrite)
        {
            Dictionary<uint, uint> ids = new Dictionary<uint, uint>();
            if (overwrite == true)
            {
                foreach (ArticleMarkInfo info in setting.Infos.Values)
                {
                    if (ids.ContainsKey(info.ConstructionID) == false)
                        ids.Add(info.ConstructionID, 0);
                }
            }
            else
            {
                // Without overwrite, each file group is matched to a current group by display
                // name. If no current group matches, groupID stays 0 and all of that group's marks
                // are included.
                foreach (ArticleMarkGroup source in setting.GetGroupList())
                {
                    UInt32 groupID = 0;
                    // The group list is looked up again by its own ID. If that lookup is null, the
                    // group is treated as new.
                    ArticleMarkGroup group1 = setting.Groups[source.ID];
                    if (group1 != null)
                    {
                        string name1 = group1.DisplayName;
                        ArticleMarkGroup group2 = this.ArticleMarkSetting.Groups[name1];
                        if (group2 != null)
                        {
                            groupID = group2.ID;
                        }
                    }
                    foreach (ArticleMarkInfo articleInfo in setting.GetInfoList(source.ID))
                    {
                        if (groupID != 0)
                        {
                            var list = this.ArticleMarkSetting.Infos[groupID, articleInfo.Name];
                            // Within a matched group, a mark's ID is needed when no current mark
                            // has its name. It is also needed when current marks have its name but
                            // none is equal to it under EqualsInfo. For example, if file mark A
                            // equals the existing A, its ID is skipped, unless another mark adds
                            // it.
                            if (list.Count == 0)
                            {
                                // 同じ名称が見付からない場合
                                if (ids.ContainsKey(articleInfo.ConstructionID) == false)
                                    ids.Add(articleInfo.ConstructionID, 0);
                            }
                            else
                            {
                                // 名称も定義も同じか
                                bool sameInfo = false;
                                for (int i = 0; i < list.Count; i++)
                                {
                                    if (articleInfo.EqualsInfo(list[i]) == true)
                                    {
                                        sameInfo = true;
                                        break;
                                    }
                                }
                                if (sameInfo == false && ids.ContainsKey(articleInfo.ConstructionID) == false)
                                    ids.Add(articleInfo.ConstructionID, 0);
                            }
                        }
                        else
                        {
                            if (ids.ContainsKey(articleInfo.ConstructionID) == false)
                                ids.Add(articleInfo.ConstructionID, 0);
                        }
                    }
                }
            }
            return ids;
        }

        // ・使用しているリストIDを変更する
        void ChangeConstructDivisionID(ArticleMarkSetting setting, Dictionary<uint, uint> usedIDs)
        {
            // Rewrites each mark's ConstructionID through the old→new map. Marks whose ID is not a
            // key are left unchanged.
            foreach (ArticleMarkInfo articleInfo in setting.Infos.Values)
            {
                if (usedIDs.ContainsKey(articleInfo.ConstructionID) == true)
                    articleInfo.ConstructionID = usedIDs[articleInfo.ConstructionID];
            }
        }

        /// <summary>
        /// 本数記号マスタをCSVファイルに保存する
        /// </summary>
        /// <param name="fileName"></param>
        private void SaveArticleMarksCsv(string fileName, ValleLia.Tools.ConstructDivisionSetting constructSetting)
        {
            // Debug export of the marks. It writes one line per mark, then two blank lines, then
            // one line per wiring material.
            System.IO.StreamWriter sr = new System.IO.StreamWriter(fileName, false, System.Text.Encoding.UTF8);

            foreach (ArticleMarkInfo item in this.ArticleMarkSetting.Infos.Values)
            {
                string text = "";
                text += this.ArticleMarkSetting.Groups[item.GroupID].DisplayName;
                text += ",";
                text += item.Name;
                text += ",";

                // A null line array is written as "NULL" and an empty one as "0件". Otherwise the
                // elements are joined with no separator, so [1,2] becomes "12".
                if (item.PowerLines == null)
                {
                    text += "NULL";
                }
                else
                {
                    if (item.PowerLines.Length == 0)
                    {
                        text += "0件";
                    }
                    else
                    {
                        for (int i = 0; i < item.PowerLines.Length; i++)
                        {
                            text += item.PowerLines[i].ToString();
                        }
                    }
                }

                text += ",";

                if (item.EarthLines == null)
                {
                    text += "NULL";
                }
                else
                {
                    if (item.EarthLines.Length == 0)
                    {
                        text += "0件";
                    }
                    else
                    {
                        for (int i = 0; i < item.EarthLines.Length; i++)
                        {
                            text += item.EarthLines[i].ToString();
                        }
                    }
                }

                text += ",";
                text += item.ConstructionID.ToString();
                text += ",";

                // A circle means the division setting contains this mark's construction ID, and a
                // cross means it does not.
                if (constructSetting.Contains(item.ConstructionID))
                {
                    text += "〇,";
                }
                else
                {
                    text += "×,";
                }

                // Each material ID is looked up by a linear scan of the candidates. IDs with no
                // matching candidate are skipped, and each name found is followed by a comma.
                foreach (var materialID in item.MaterialIDs)
                {
                    WiringMaterialInfo materialInfo = null;
                    foreach (var info in this.ArticleMarkSetting.MaterialCandidate.MaterialInfos)
                    {
                        if (info.ID == materialID)
                        {
                            materialInfo = info;
                            break;
                        }
                    }
                    if (materialInfo != null)
                    {
                        text += materialInfo.MaterialName;
                        text += ",";
                    }
                }

                sr.WriteLine(text);
            }
            sr.WriteLine("");
            sr.WriteLine("");
            foreach (var item in this.ArticleMarkSetting.MaterialCandidate.MaterialInfos)
            {
                string[] data = item.GetCsv();
                string text = "";

                // Joins the material's CSV fields with commas, taking the first non-empty running
                // text as the starting value.
                for (int i = 0; i < data.Length; i++)
                {
                    if (string.IsNullOrEmpty(text))
                        text = data[i];
                    else
                        text += ("," + data[i]);
                }

                sr.WriteLine(text);
            }
            sr.Close();
        }

        /// <summary>
        /// Writes a header row, then every wiring-material candidate as one CSV row, encoded in
        /// Shift_JIS.
        /// </summary>
        private void SaveWiringMaterialsCsv(string fileName)
        {
            CSVDocument csvDocument = new CSVDocument();
            csvDocument.AddLine(WiringMaterialInfo.GetCsvTitleArray());
            bool isCable = true;
            // Runs exactly twice: the first pass writes cables and the second writes everything
            // else, so cables always come first.
            for (uint i = 2; i > 0; i--)
            {
                foreach (var item in this.ArticleMarkSetting.MaterialCandidate.MaterialInfos)
                {
                    if (item.IsKindCable() == isCable)
                        csvDocument.AddLine(item.GetCsv());
                }
                isCable = false;
            }
            csvDocument.Save(fileName, System.Text.Encoding.GetEncoding("Shift_JIS"));
        }

        /// <summary>
        /// Replaces all wiring-material candidates with the rows of a Shift_JIS CSV file. Row 0 is
        /// skipped as the header, matching what SaveWiringMaterialsCsv writes.
        /// </summary>
        private void LoadWiringMaterialsCsv(ArticleMarkSetting articleMarkSetting, string fileName)
        {
            CSVDocument csvDocument = new CSVDocument();
            csvDocument.Load(fileName, false, System.Text.Encoding.GetEncoding("Shift_JIS"));

            // The starting ID is taken before Clear, so it is based on the candidates that existed
            // before they were removed.
            uint id = articleMarkSetting.MaterialCandidate.GetMaterialNewID();
            articleMarkSetting.MaterialCandidate.Clear();
            for (int i = 1; i < csvDocument.LineCount; i++)
            {
                WiringMaterialInfo wiringMaterialInfo = new WiringMaterialInfo();
                // SetCsv receives id by reference, so each row can consume IDs and the next row
                // continues from there.
                wiringMaterialInfo.SetCsv(csvDocument[i], ref id);
                articleMarkSetting.MaterialCandidate.Add(wiringMaterialInfo);
            }
        }

        /// <summary>
        /// 条数記号コンバート用のキーを保存
        /// </summary>
        /// <param name="fileName"></param>
        private void SaveComparisonKey(string fileName)
        {
            // Writes one comparison key per mark, in UTF-8. Marks whose key is null or empty
            // produce no line.
            System.IO.StreamWriter sr = new System.IO.StreamWriter(fileName, false, System.Text.Encoding.UTF8);

            foreach (ArticleMarkInfo item in this.ArticleMarkSetting.Infos.Values)
            {
                var key = this.ArticleMarkSetting.GetComparisonKey(item, false);
                if (!string.IsNullOrEmpty(key))
                    sr.WriteLine(key);
            }
            sr.Close();
        }
        #endregion private Method
        #region Public Override Method
        /// <summary>
        /// The component container is released only on an explicit dispose. base.Dispose runs in
        /// the finally block in every case, even if releasing the container throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (!disposing)
                    return;

                if (components != null)
                    components.Dispose();
            }
            finally
            {
                base.Dispose(disposing);
            }
        }
        #endregion Public Override Method
        #endregion Method

        #region Properties
        /// <summary>
        /// Reads the panel's live object. The setter stores a clone, so the caller's object is
        /// never shared with the panel, and assigning null throws because Clone is called on it.
        /// </summary>
        public ArticleMarkSetting ArticleMarkSetting
        {
            get { return this.panel.ArticleMarkSetting; }
            set { this.panel.ArticleMarkSetting = value.Clone(); }
        }


        public UInt32 SelectedInfoID
        {
            get { return this.panel.SelectedInfoID; }
            set { this.panel.SelectedInfoID = value; }
        }

        public UInt32 SelectedGroupID
        {
            get { return this.panel.SelectedGroupID; }
            set { this.panel.SelectedGroupID = value; }
        }

        public ValleLia.Tools.ConstructDivisionSetting ConstructDivisionSetting
        {
            get { return this.panel.ConstructDivisionSetting; }
            set { this.panel.ConstructDivisionSetting = value.Clone(); }
        }

        /// <summary>
        /// A plain stored value, not delegated to the panel like the other selection properties.
        /// </summary>
        public UInt32 ConstructSelectedID
        {
            get { return this.constructSelectedID; }
            set { this.constructSelectedID = value; }
        }

        public CustomPatterns CustomPatterns
        {
            get { return this.panel.CustomPatterns; }
            set { this.panel.CustomPatterns = value.Clone(); }
        }

        public bool IsChangeMaterialCandiate
        {
            get { return this.panel.IsChangeMaterialCandiate; }
        }

        public bool IsExcutedFetchSettings
        {
            // Returns false, rather than throwing, when no panel exists.
            get { return this.panel?.IsExcutedFetchSettings == true; }
        }

        /// <summary>
        /// Stays null unless the dialog was closed through the panel's closing request.
        /// </summary>
        List<uint> autoGeneratedInfoIds = null;
        public IReadOnlyCollection<uint>  AutoGeneratedInfoIds
        {
            get
            {
                // When nothing was recorded, a new empty list is returned, so callers never
                // receive null.
                if (this.autoGeneratedInfoIds == null)
                    return new List<uint>();
                return this.autoGeneratedInfoIds.AsReadOnly();
            }
        }

        #endregion Properties

    }
}
