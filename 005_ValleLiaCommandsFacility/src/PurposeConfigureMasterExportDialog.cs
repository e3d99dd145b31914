/*
 * Shows a modal dialog that, on OK, merges the drawing's purposes, their parts subsets and their
 * custom pen patterns into three master files. The files are written either to the local data
 * folder or to a shared document folder. Before showing it, the caller hands in the drawing's data
 * through write-only properties. When the user presses OK, OnClosing checks the input, locks the
 * shared folder if needed, reads the current master files through LoadFile, merges each purpose
 * with CreatePurposesExport, rebuilds the order with SetOrder, and saves. Any failure cancels the
 * close so the dialog stays open. The export mode is restored on Load and stored on FormClosed.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Specialized;

namespace ValleLia.Commands.Facility
{
    /// <summary>
    /// 用途と系統名称のマスター作成ダイヤログです。
    /// </summary>
    public class PurposeConfigureMasterExportDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private RadioButton radioButtonAllPurpose;
        private RadioButton radioButtonOnePurpose;

        private Databases.DbEntities partsSubSets;
        private Databases.DbEntities purposes;
        private Tools.PurposeOrder exportPurposeOrder;
        /// <summary>
        /// Patterns of the drawing, keyed by their own IDs, used only to look up names and dash
        /// arrays.
        /// </summary>
        private Tools.CustomPatterns exportCustomPatterns;
        private Tools.UInt32Collection selectedPurposeIDs;
        private Tools.PurposeCreateItem purposeCreateItem;
        private Tools.PartsSubSetCreateItem partsSubSetCreateItem;
        /// <summary>
        /// Patterns read from and saved to the master CustomPatterns.xml; the drawing's pattern IDs
        /// are remapped into this set by name.
        /// </summary>
        private Tools.CustomPatterns customPatterns;
        private ValleLia.Forms.Controls.SplitContainer splitContainerSharing;
        private RadioButton radioButtonDataLocal;
        private RadioButton radioButtonDataSharing;
        private PictureBox pictureBox1;
        private Label label1;
        private ValleLia.Forms.Controls.Label labelSharingPath;
        private System.ComponentModel.Container components;
        /// <summary>
        /// Last sharing state applied to the path label, so the label is only updated when the
        /// state really changes.
        /// </summary>
        private bool sharingModeNewDocument;

        public PurposeConfigureMasterExportDialog()
        {
            InitializeComponent();
            Application.DpiHelper.SetupDefaultFont(this);
            // The designer size, taken after the DPI font setup, becomes the minimum size.
            Size displayMinSize = Size;
            MinimumSize = displayMinSize;
            // Width may grow up to 1280 logical units scaled to device pixels, while the maximum
            // height equals the current height, so height is fixed.
            Size displayMaxSize = new Size(Application.DpiHelper.ToDevice(1280), Height);
            MaximumSize = displayMaxSize;
            if (!Application.SharingSettings.SelectedSharingDocument)
            {
                splitContainerSharing.Panel1Collapsed = true;
                // Minimum, current and maximum heights all shrink by the same cut, for example 64
                // when Panel1MinSize is 60 and SplitterWidth is 4. The minimum drops first so the
                // smaller Height is not clamped back up.
                int cut = splitContainerSharing.Panel1MinSize + splitContainerSharing.SplitterWidth;
                MinimumSize = new Size(MinimumSize.Width, MinimumSize.Height - cut);
                Height = Height - cut;
                MaximumSize = new Size(MaximumSize.Width, MaximumSize.Height - cut);
            }

            labelSharingPath.PathEllipsis = true;
            labelSharingPath.Text = Application.SharingSettings.PathDocument;
            labelSharingPath.Visible = Application.SharingSettings.SharingModeDocument;

            purposeCreateItem = new Tools.PurposeCreateItem();
            partsSubSetCreateItem = new Tools.PartsSubSetCreateItem();
            customPatterns = new Tools.CustomPatterns();
            // The setter raises CheckedChanged on the radios, which runs
            // radioButtonData_CheckedChanged; the chained assignment stores the configured value
            // in the field, not the value read back from the radios.
            sharingModeNewDocument = SharingModeChecked = Application.SharingSettings.SharingModeDocument;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// OK and Cancel carry DialogResult values, so either one closes the form and OnClosing
        /// sees which one was pressed; both data radios share one CheckedChanged handler.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PurposeConfigureMasterExportDialog));
            this.splitContainerSharing = new ValleLia.Forms.Controls.SplitContainer();
            this.labelSharingPath = new ValleLia.Forms.Controls.Label();
            this.pictureBox1 = new PictureBox();
            this.radioButtonDataLocal = new RadioButton();
            this.radioButtonDataSharing = new RadioButton();
            this.radioButtonAllPurpose = new RadioButton();
            this.radioButtonOnePurpose = new RadioButton();
            this.label1 = new Label();
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.splitContainerSharing.Panel1.SuspendLayout();
            this.splitContainerSharing.Panel2.SuspendLayout();
            this.splitContainerSharing.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)this.pictureBox1).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainerSharing
            // 
            resources.ApplyResources(this.splitContainerSharing, "splitContainerSharing");
            this.splitContainerSharing.FixedPanel = FixedPanel.Panel1;
            this.splitContainerSharing.Name = "splitContainerSharing";
            // 
            // splitContainerSharing.Panel1
            // 
            resources.ApplyResources(this.splitContainerSharing.Panel1, "splitContainerSharing.Panel1");
            this.splitContainerSharing.Panel1.Controls.Add(this.labelSharingPath);
            this.splitContainerSharing.Panel1.Controls.Add(this.pictureBox1);
            this.splitContainerSharing.Panel1.Controls.Add(this.radioButtonDataLocal);
            this.splitContainerSharing.Panel1.Controls.Add(this.radioButtonDataSharing);
            // 
            // splitContainerSharing.Panel2
            // 
            resources.ApplyResources(this.splitContainerSharing.Panel2, "splitContainerSharing.Panel2");
            this.splitContainerSharing.Panel2.Controls.Add(this.radioButtonAllPurpose);
            this.splitContainerSharing.Panel2.Controls.Add(this.radioButtonOnePurpose);
            this.splitContainerSharing.Panel2.Controls.Add(this.label1);
            // 
            // labelSharingPath
            // 
            resources.ApplyResources(this.labelSharingPath, "labelSharingPath");
            this.labelSharingPath.Name = "labelSharingPath";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // radioButtonDataLocal
            // 
            resources.ApplyResources(this.radioButtonDataLocal, "radioButtonDataLocal");
            this.radioButtonDataLocal.Name = "radioButtonDataLocal";
            this.radioButtonDataLocal.TabStop = true;
            this.radioButtonDataLocal.UseVisualStyleBackColor = true;
            this.radioButtonDataLocal.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // radioButtonDataSharing
            // 
            resources.ApplyResources(this.radioButtonDataSharing, "radioButtonDataSharing");
            this.radioButtonDataSharing.Name = "radioButtonDataSharing";
            this.radioButtonDataSharing.TabStop = true;
            this.radioButtonDataSharing.UseVisualStyleBackColor = true;
            this.radioButtonDataSharing.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // radioButtonAllPurpose
            // 
            resources.ApplyResources(this.radioButtonAllPurpose, "radioButtonAllPurpose");
            this.radioButtonAllPurpose.Name = "radioButtonAllPurpose";
            this.radioButtonAllPurpose.TabStop = true;
            this.radioButtonAllPurpose.UseVisualStyleBackColor = true;
            // 
            // radioButtonOnePurpose
            // 
            resources.ApplyResources(this.radioButtonOnePurpose, "radioButtonOnePurpose");
            this.radioButtonOnePurpose.Name = "radioButtonOnePurpose";
            this.radioButtonOnePurpose.TabStop = true;
            this.radioButtonOnePurpose.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // PurposeConfigureMasterExportDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.splitContainerSharing);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PurposeConfigureMasterExportDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new FormClosedEventHandler(this.PurposeConfigureMasterExportDialog_FormClosed);
            this.Load += new System.EventHandler(this.PurposeConfigureMasterExportDialog_Load);
            this.splitContainerSharing.Panel1.ResumeLayout(false);
            this.splitContainerSharing.Panel1.PerformLayout();
            this.splitContainerSharing.Panel2.ResumeLayout(false);
            this.splitContainerSharing.Panel2.PerformLayout();
            this.splitContainerSharing.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)this.pictureBox1).EndInit();
            this.ResumeLayout(false);

        }

        /// <summary>
        /// 0 exports every purpose and 1 exports only SelectedPurposeIDs; the getter returns 1
        /// whenever the all-purpose radio is unchecked, including when neither radio is checked.
        /// </summary>
        public int ExportMode
        {
            get
            {
                if (radioButtonAllPurpose.Checked)
                    return 0;
                return 1;
            }

            set
            {
                radioButtonAllPurpose.Checked = value == 0;
                radioButtonOnePurpose.Checked = value == 1;
            }
        }

        /// <summary>
        /// 全図面と共有モードのチェック
        /// </summary>
        public bool SharingModeChecked
        {
            get
            {
                return radioButtonDataSharing.Checked;
            }
            // Local is set before sharing, and each change raises radioButtonData_CheckedChanged.
            set
            {
                radioButtonDataLocal.Checked = !value;
                radioButtonDataSharing.Checked = value;
            }
        }

        /// <summary>
        /// 用途
        /// </summary>
        public Databases.DbEntities Purposes
        {
            // Must be set before OK is pressed, because OnClosing reads its Count and indexes it
            // by key.
            set
            {
                purposes = value;
            }
        }
        /// <summary>
        /// Looked up by a purpose's SubSetID while merging.
        /// </summary>
        public Databases.DbEntities PartsSubSets
        {
            set
            {
                partsSubSets = value;
            }
        }
        /// <summary>
        /// 用途の順番(使用している用途のみ)
        /// </summary>
        public Tools.PurposeOrder PurposeOrder
        {
            // The drawing's purpose order, used by SetOrder.
            set
            {
                exportPurposeOrder = value;
            }
        }
        /// <summary>
        /// Keys into Purposes, read only when ExportMode is 1.
        /// </summary>
        public Tools.UInt32Collection SelectedPurposeIDs
        {
            set
            {
                selectedPurposeIDs = value;
            }
        }
        /// <summary>
        /// カスタムパターン
        /// </summary>
        public Tools.CustomPatterns CustomPatterns
        {
            set
            {
                exportCustomPatterns = value;
            }
        }

        /// <summary>
        /// Acts only when the dialog closes with OK; setting e.Cancel keeps the dialog open.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);

            if (DialogResult == DialogResult.OK)
            {
                // Nothing to write: the drawing has no purposes, or single mode has no selection.
                if (purposes.Count == 0 || (ExportMode == 1 && selectedPurposeIDs.Count == 0))
                {
                    Application.MessageBox.ShowError("保存する用途がありません。", Text);
                    e.Cancel = true;
                    return;
                }

                if (SharingModeChecked)
                {
                    // In shared mode the folder is locked first, and the lock is released again if
                    // the user declines the edit.
                    var locked = Application.SharingSettings.LockDocument();
                    if (!locked.Success)
                    {
                        Application.MessageBox.ShowError(locked.MsgLockInfo, "共有の設定");
                        e.Cancel = true;
                        return;
                    }
                    if (Application.MessageBox.ShowInformationYesNo(
                            "共有している設定(図面の初期値)の編集をします。", "共有の設定") != DialogResult.Yes)
                    {
                        Application.SharingSettings.UnlockDocument();
                        e.Cancel = true;
                        return;
                    }
                }
                // When loading fails, the lock is released, the dialog falls back to the local
                // radio and stays open.
                if (!LoadFile())
                {
                    Application.SharingSettings.UnlockDocument();
                    SharingModeChecked = false;
                    e.Cancel = true;
                    return;
                }

                // Collects purpose names that are new to the master file, in the order they are
                // met; SetOrder uses it in mode 1.
                StringCollection orderNames = new StringCollection();
                if (ExportMode == 0)
                {
                    foreach (Entities.Facility.Purpose purpose in purposes.Values)
                    {
                        CreatePurposesExport(purpose, purposeCreateItem.PurposeInfos,
                            partsSubSetCreateItem.PartsSubSetInfos, exportCustomPatterns, orderNames);
                    }
                }
                else if (ExportMode == 1)
                {
                    foreach (uint purposeKey in selectedPurposeIDs)
                    {
                        // Every selected key must exist in Purposes for this cast to succeed.
                        Entities.Facility.Purpose purpose = (Entities.Facility.Purpose)purposes[purposeKey];
                        CreatePurposesExport(purpose, purposeCreateItem.PurposeInfos,
                            partsSubSetCreateItem.PartsSubSetInfos, exportCustomPatterns, orderNames);
                    }
                }
                SetOrder(orderNames);

                string path;
                if (SharingModeChecked)
                {
                    path = Application.SharingSettings.FullPathDocument;
                    // If writing to the shared folder cannot start, the lock is released and
                    // nothing is saved.
                    if (!Application.SharingSettings.WriteStartDocument())
                    {
                        Application.SharingSettings.UnlockDocument();
                        e.Cancel = true;
                        return;
                    }
                }
                else
                {
                    path = Application.Directories.LocalDataFiles;
                }
                // File names are appended directly, so both folder paths must end with a
                // separator.
                purposeCreateItem.Save(path + "PurposeInfos.dat");
                partsSubSetCreateItem.Save(path + "PartsSubSetInfos.dat");
                customPatterns.Save(path + "CustomPatterns.xml");
                // Writing is closed and the lock released only after all three saves.
                if (SharingModeChecked)
                {
                    Application.SharingSettings.WriteEndDocument();
                    Application.SharingSettings.UnlockDocument();
                }
            }
        }
        /// <summary>
        /// Fills the three create items from the master files in the chosen folder. The loads
        /// short-circuit, so a later file is not read once an earlier one fails, and it returns
        /// true only if all three load. In shared mode each path that passed ReadStartDocument ends
        /// with ReadEndDocument.
        /// </summary>
        private bool LoadFile()
        {
            string path;
            if (SharingModeChecked)
            {
                path = Application.SharingSettings.FullPathDocument;
                if (!Application.SharingSettings.ReadStartDocument())
                    return false;
            }
            else
            {
                path = Application.Directories.LocalDataFiles;
            }
            if (purposeCreateItem.Load(path + "PurposeInfos.dat") &&
                partsSubSetCreateItem.Load(path + "PartsSubSetInfos.dat") &&
                customPatterns.Load(path + "CustomPatterns.xml"))
            {
                // The order file holds no order, so it is rebuilt from DocumentSettings.xml, or
                // set to an empty order if that file does not load.
                if (purposeCreateItem.PurposeOrder == null)
                {
                    Tools.SettingsProvider settings = new Tools.SettingsProvider();
                    if (settings.Load(path + "DocumentSettings.xml"))
                    {
                        purposeCreateItem.Load_OldOrder(settings, Application.PurposeList);
                    }
                    else
                    {
                        purposeCreateItem.PurposeOrder = new Tools.PurposeOrder();
                    }
                }
                if (SharingModeChecked)
                    Application.SharingSettings.ReadEndDocument();
                return true;
            }

            if (SharingModeChecked)
                Application.SharingSettings.ReadEndDocument();

            return false;
        }
        /// <summary>
        /// 用途のセット
        /// </summary>
        /// <param name="purpose">用途ｵﾌﾞｼﾞｪｸﾄ</param>
        /// <param name="purposeInfos">用途情報</param>
        /// <param name="partsSubSetInfos">系統名称情報</param>
        /// <param name="exportCustomPatterns">用途カスタムパターンリスト</param>
        /// <param name="orderNames">用途の順番</param>
        private void CreatePurposesExport(Entities.Facility.Purpose purpose,
            Tools.PurposeInfos purposeInfos, Tools.PartsSubSetInfos partsSubSetInfos,
            Tools.CustomPatterns exportCustomPatterns, StringCollection orderNames)
        {
            // A name counts as new only if it is neither in the master infos nor already
            // collected, so duplicates across calls are added once.
            Tools.PurposeInfo purposeInfo = purpose.GetPurposeInfo();
            if (!purposeInfos.Infos.ContainsKey(purposeInfo.Name) && !orderNames.Contains(purposeInfo.Name))
            {
                orderNames.Add(purposeInfo.Name);
            }
            // Stored under purpose.Name, replacing any master entry with that key.
            purposeInfos.Infos[purpose.Name] = purposeInfo;
            // SubSetID 0 means no subset; an existing master subset with the same name is kept and
            // not overwritten.
            if (purpose.SubSetID != 0)
            {
                Entities.Facility.PartsSubSet partsSubSet = (Entities.Facility.PartsSubSet)partsSubSets[purpose.SubSetID];
                if (!partsSubSetInfos.Infos.ContainsKey(partsSubSet.Name))
                {
                    partsSubSetInfos.Infos[partsSubSet.Name] = partsSubSet.GetPartsSubSetInfo();
                }
            }
            // The drawing's custom pattern IDs mean nothing in the master, so they are remapped by
            // name. For example, if drawing ID 5 is named "Dash2" and the master holds "Dash2" as
            // ID 3, the purpose is stored with 3.
            if (Tools.CustomPatterns.IsCustomPattern(purposeInfos.Infos[purpose.Name].SinglePenPattern))
            {
                short customPatternID = purposeInfos.Infos[purpose.Name].SinglePenPattern;
                if (exportCustomPatterns.Contains(customPatternID))
                {
                    string patternName = ((Tools.Patterns.Item)exportCustomPatterns.get_Item(customPatternID)).Name;
                    short matchID = customPatterns.Find(patternName);
                    // Find returning 0 is taken as no match, so the pattern is added and the ID it
                    // gets is used.
                    if (matchID == 0)
                    {
                        float[] pattern = ((Tools.Patterns.Item)exportCustomPatterns.get_Item(customPatternID)).Pattern;
                        string newPatternName = ((Tools.Patterns.Item)exportCustomPatterns.get_Item(customPatternID)).Name;
                        matchID = customPatterns.Add(newPatternName, pattern);
                    }
                    purposeInfos.Infos[purpose.Name].SinglePenPattern = matchID;
                }
                else
                {
                    // The drawing has no pattern with that ID, so the pen pattern is reset to 0.
                    purposeInfos.Infos[purpose.Name].SinglePenPattern = 0;
                }
            }
        }

        /// <summary>
        /// Replaces the master order with a new one built on Application.PurposeList, merging the
        /// old order and the drawing's order by ExportMode.
        /// </summary>
        private void SetOrder(StringCollection orderNames)
        {
            Tools.PurposeOrder oldOrder = purposeCreateItem.PurposeOrder;
            purposeCreateItem.PurposeOrder = new Tools.PurposeOrder(Application.PurposeList);
            // Export all: the drawing's order comes first, followed by old entries that are not
            // in it. Example: exported order A,B and old order C,A give A,B,C.
            if (ExportMode == 0)
            {
                for (int index = 0; index < exportPurposeOrder.Count; index++)
                {
                    purposeCreateItem.PurposeOrder.Add(exportPurposeOrder[index]);
                }
                for (int index = 0; index < oldOrder.Count; index++)
                {
                    if (!exportPurposeOrder.Contains(oldOrder[index]))
                        purposeCreateItem.PurposeOrder.Add(oldOrder[index]);
                }
            }
            else if (ExportMode == 1)
            {
                for (int index = 0; index < oldOrder.Count; index++)
                {
                    if (!orderNames.Contains(oldOrder[index]))
                        purposeCreateItem.PurposeOrder.Add(oldOrder[index]);
                }
                for (int index = 0; index < exportPurposeOrder.Count; index++)
                {
                    if (orderNames.Contains(exportPurposeOrder[index]))
                        purposeCreateItem.PurposeOrder.Add(exportPurposeOrder[index]);
                }
            }
        }

        private void PurposeConfigureMasterExportDialog_Load(object sender, System.EventArgs e)
        {
            const string TAG = "PurposeConfigureMasterExportDialog.ExportMode";
            // Restores the last chosen mode, defaulting to 0 (all purposes).
            ExportMode = Application.Parameters.GetInt32(TAG, 0);
        }

        private void PurposeConfigureMasterExportDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            const string TAG = "PurposeConfigureMasterExportDialog.ExportMode";
            // The mode is stored and FinallyDocument runs on every close, whether OK or Cancel.
            Application.Parameters.set_Int32(TAG, ExportMode);
            Application.SharingSettings.FinallyDocument();
        }
        /// <summary>
        /// Runs for both radios on each toggle. If sharing is chosen but the shared folder is not
        /// available, it shows an error and switches back to local, which runs this handler again.
        /// The path label follows the final state.
        /// </summary>
        private void radioButtonData_CheckedChanged(object sender, EventArgs e)
        {
            if (SharingModeChecked
                && !Application.SharingSettings.EnabledSharingDocument)
            {
                Application.MessageBox.ShowError("共有の設定で指定したフォルダがみつかりません。\nローカルに切り替わります。", "共有の設定");
                SharingModeChecked = false;
            }
            if (sharingModeNewDocument != SharingModeChecked)
            {
                labelSharingPath.Visible = SharingModeChecked;
                sharingModeNewDocument = SharingModeChecked;
            }
        }
    }
}
