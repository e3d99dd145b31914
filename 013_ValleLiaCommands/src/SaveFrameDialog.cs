/*
 * A modal form that registers a drawing frame, saving either the entities on one chosen layer or
 * the whole entity set passed in. Its setters take the database, layout ID, layers and entities.
 * Picking a layer rebuilds the frame entities and the list of texts that may get titles. On OK,
 * OnFormClosing checks the name, locks and reads the shared document when sharing mode is chosen,
 * and loads the stored frame list to detect name clashes. It then writes a frame file, either over
 * the clashing frame's file or to a new numbered file, and unlocks afterwards.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.General;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using Layer = ValleLia.Drawing.Layer;
namespace ValleLia.Commands
{
    public partial class SaveFrameDialog : Form
    {
        /// <summary>
        /// Builds the controls and then adapts them to the sharing settings. If any step throws,
        /// the finally block disposes the half-built form before the exception propagates.
        /// </summary>
        public SaveFrameDialog()
        {
            bool constructed = false;
            try
            {
                this.InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
                bool selectedSharingDocument = Application.SharingSettings.SelectedSharingDocument;
                if (!selectedSharingDocument)
                {
                    // With no shared document selected, the panel holding the local/sharing choice
                    // is collapsed. The form then shrinks by that panel's minimum size plus the
                    // splitter width, for example 400 - 60 - 4 = 336 pixels high.
                    this.splitContainerSharing.Panel1Collapsed = true;
                    int heightWithoutPanel = base.Height - this.splitContainerSharing.Panel1MinSize;
                    base.Height = heightWithoutPanel - this.splitContainerSharing.SplitterWidth;
                }
                this.labelSharingPath.PathEllipsis = true;
                this.labelSharingPath.Text = Application.SharingSettings.PathDocument;
                this.labelSharingPath.Visible = Application.SharingSettings.SharingModeDocument;
                // These start empty so GetTextInfos and the replace dialog have valid collections
                // before any layer has been chosen.
                this.frameEntities = new DbEntities();
                this.textInfos = new List<FrameInfo.TextInfo>();
                this.ids = new UInt32Collection();
                bool sharingModeDocument = Application.SharingSettings.SharingModeDocument;
                // The remembered mode is set before the radio buttons are assigned. The
                // CheckedChanged handler fired by that assignment therefore sees a change only if
                // it has to fall back to local mode.
                this.sharingModeNewDocument = sharingModeDocument;
                this.SharingModeChecked = sharingModeDocument;
                constructed = true;
            }
            finally
            {
                if (!constructed)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Releases the designer components and always calls the base Dispose in the finally block,
        /// so the form itself is disposed even if a component throws.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (this.components != null)
                    {
                        this.components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(true);
                }
            }
            else
            {
                base.Dispose(false);
            }
        }

        /// <summary>
        /// Builds the layout from the form's resources. Panel1 of the split container holds the
        /// local/sharing choice and path label, and Panel2 holds the name, paper, layer and
        /// text-replace fields. The event handlers used by the rest of the class are wired here.
        /// radioButton1 starts checked, so the dialog opens in single-layer mode, and the paper box
        /// is read-only.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(SaveFrameDialog));
            this.splitContainerSharing = new ValleLia.Forms.Controls.SplitContainer();
            this.labelSharingPath = new ValleLia.Forms.Controls.Label();
            this.pictureBox1 = new PictureBox();
            this.radioButtonDataLocal = new RadioButton();
            this.radioButtonDataSharing = new RadioButton();
            this.stringReplaceButton = new Button();
            this.nameTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.paperTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.groupBox1 = new GroupBox();
            this.label1 = new Label();
            this.layerComboBox = new LayerComboBox2();
            this.radioButton1 = new RadioButton();
            this.radioButton2 = new RadioButton();
            this.label2 = new Label();
            this.cancelButton = new Button();
            this.okButton = new Button();
            this.helpIcon1 = new ValleLia.Forms.Controls.HelpIcon();
            ((ISupportInitialize)this.splitContainerSharing).BeginInit();
            this.splitContainerSharing.Panel1.SuspendLayout();
            this.splitContainerSharing.Panel2.SuspendLayout();
            this.splitContainerSharing.SuspendLayout();
            ((ISupportInitialize)this.pictureBox1).BeginInit();
            this.groupBox1.SuspendLayout();
            base.SuspendLayout();
            componentResourceManager.ApplyResources(this.splitContainerSharing, "splitContainerSharing");
            this.splitContainerSharing.FixedPanel = FixedPanel.Panel1;
            this.splitContainerSharing.Name = "splitContainerSharing";
            SplitterPanel panel = this.splitContainerSharing.Panel1;
            componentResourceManager.ApplyResources(panel, "splitContainerSharing.Panel1");
            Control obj = this.labelSharingPath;
            panel.Controls.Add(obj);
            Control pictureBoxControl = this.pictureBox1;
            panel.Controls.Add(pictureBoxControl);
            Control localRadioControl = this.radioButtonDataLocal;
            panel.Controls.Add(localRadioControl);
            Control sharingRadioControl = this.radioButtonDataSharing;
            panel.Controls.Add(sharingRadioControl);
            panel = this.splitContainerSharing.Panel2;
            componentResourceManager.ApplyResources(panel, "splitContainerSharing.Panel2");
            Control replaceButtonControl = this.stringReplaceButton;
            panel.Controls.Add(replaceButtonControl);
            Control nameBoxControl = this.nameTextBox;
            panel.Controls.Add(nameBoxControl);
            Control paperBoxControl = this.paperTextBox;
            panel.Controls.Add(paperBoxControl);
            Control groupBoxControl = this.groupBox1;
            panel.Controls.Add(groupBoxControl);
            Control labelControl = this.label2;
            panel.Controls.Add(labelControl);
            componentResourceManager.ApplyResources(this.labelSharingPath, "labelSharingPath");
            this.labelSharingPath.Name = "labelSharingPath";
            componentResourceManager.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BorderStyle = BorderStyle.FixedSingle;
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            componentResourceManager.ApplyResources(this.radioButtonDataLocal, "radioButtonDataLocal");
            this.radioButtonDataLocal.Name = "radioButtonDataLocal";
            this.radioButtonDataLocal.TabStop = true;
            this.radioButtonDataLocal.UseVisualStyleBackColor = true;
            this.radioButtonDataLocal.CheckedChanged += this.radioButtonData_CheckedChanged;
            componentResourceManager.ApplyResources(this.radioButtonDataSharing, "radioButtonDataSharing");
            this.radioButtonDataSharing.Name = "radioButtonDataSharing";
            this.radioButtonDataSharing.TabStop = true;
            this.radioButtonDataSharing.UseVisualStyleBackColor = true;
            this.radioButtonDataSharing.CheckedChanged += this.radioButtonData_CheckedChanged;
            componentResourceManager.ApplyResources(this.stringReplaceButton, "stringReplaceButton");
            this.stringReplaceButton.Name = "stringReplaceButton";
            this.stringReplaceButton.UseVisualStyleBackColor = true;
            this.stringReplaceButton.Click += this.stringReplaceButton_Click;
            componentResourceManager.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Name = "nameTextBox";
            componentResourceManager.ApplyResources(this.paperTextBox, "paperTextBox");
            this.paperTextBox.Name = "paperTextBox";
            this.paperTextBox.ReadOnly = true;
            componentResourceManager.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.layerComboBox);
            this.groupBox1.Controls.Add(this.radioButton1);
            this.groupBox1.Controls.Add(this.radioButton2);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            componentResourceManager.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            componentResourceManager.ApplyResources(this.layerComboBox, "layerComboBox");
            this.layerComboBox.Name = "layerComboBox";
            this.layerComboBox.SelectedChanged += this.layerComboBox_SelectedChanged;
            componentResourceManager.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Checked = true;
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabStop = true;
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += this.RadioButton1_CheckedChanged;
            componentResourceManager.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.UseVisualStyleBackColor = true;
            componentResourceManager.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            componentResourceManager.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            componentResourceManager.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            componentResourceManager.ApplyResources(this.helpIcon1, "helpIcon1");
            this.helpIcon1.Name = "helpIcon1";
            this.helpIcon1.PageName = "SaveFrameDialog";
            componentResourceManager.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            Control control = this.splitContainerSharing;
            base.Controls.Add(control);
            control = this.helpIcon1;
            base.Controls.Add(control);
            control = this.cancelButton;
            base.Controls.Add(control);
            control = this.okButton;
            base.Controls.Add(control);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            base.Name = "SaveFrameDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.splitContainerSharing.Panel1.ResumeLayout(false);
            this.splitContainerSharing.Panel1.PerformLayout();
            this.splitContainerSharing.Panel2.ResumeLayout(false);
            ((ISupportInitialize)this.splitContainerSharing).EndInit();
            this.splitContainerSharing.ResumeLayout(false);
            ((ISupportInitialize)this.pictureBox1).EndInit();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            base.ResumeLayout(false);
        }

        /// <summary>
        /// Reads the sharing radio button. Setting it writes both buttons so they stay opposite,
        /// and each write can raise radioButtonData_CheckedChanged.
        /// </summary>
        public bool SharingModeChecked
        {
            get
            {
                return this.radioButtonDataSharing.Checked;
            }
            set
            {
                this.radioButtonDataLocal.Checked = !value;
                this.radioButtonDataSharing.Checked = value;
            }
        }

        public string FrameName
        {
            get
            {
                return this.nameTextBox.Text;
            }
            set
            {
                this.nameTextBox.Text = value;
            }
        }

        public string PaperName
        {
            get
            {
                return this.paperTextBox.Text;
            }
            set
            {
                this.paperTextBox.Text = value;
            }
        }

        /// <summary>
        /// True when radioButton2 is checked; the saved entities are then the whole set from
        /// SetEntitiesAll instead of the chosen layer's entities.
        /// </summary>
        public bool AllSave
        {
            get
            {
                return this.radioButton2.Checked;
            }
        }

        /// <summary>
        /// Set only by IsTrueName, to the clashing frame's file when the user agrees to replace it;
        /// otherwise null, which makes OnFormClosing pick a new numbered file.
        /// </summary>
        public string FileName
        {
            get
            {
                return this.fileName;
            }
        }

        /// <summary>
        /// Keeps only texts that have a non-empty Title. In all-save mode every titled text is
        /// kept, otherwise only those whose ID is in ids, the texts on the selected layer. Example:
        /// A titled on the layer, B untitled on the layer and C titled elsewhere gives [A] in layer
        /// mode and [A, C] in all-save mode.
        /// </summary>
        public List<FrameInfo.TextInfo> GetTextInfos()
        {
            List<FrameInfo.TextInfo> list = new List<FrameInfo.TextInfo>();
            foreach (FrameInfo.TextInfo textInfo in this.textInfos)
            {
                bool noTitle = string.IsNullOrEmpty(textInfo.Title);
                if (!noTitle)
                {
                    bool included = this.AllSave || this.ids.Contains(textInfo.ID);
                    if (included)
                    {
                        list.Add(textInfo);
                    }
                }
            }
            return list;
        }

        public Colors Colors
        {
            set
            {
                this.layerComboBox.Colors = value;
            }
        }

        public uint LayoutID
        {
            set
            {
                this.layoutID = value;
            }
        }

        /// <summary>
        /// A null value falls back to the combo box's first layer. Null reaches the combo box only
        /// when it has no layers.
        /// </summary>
        public Layer Layer
        {
            get
            {
                return this.layerComboBox.SelectedLayer;
            }
            set
            {
                bool hasValue = value != null;
                if (hasValue)
                {
                    this.layerComboBox.SelectedLayer = value;
                }
                else
                {
                    bool hasLayers = this.layerComboBox.Layers != null && this.layerComboBox.Layers.Count > 0;
                    if (hasLayers)
                    {
                        this.layerComboBox.SelectedLayer = this.layerComboBox.Layers[0];
                    }
                    else
                    {
                        this.layerComboBox.SelectedLayer = value;
                    }
                }
            }
        }

        public Database Database
        {
            set
            {
                this.database = value;
            }
        }

        /// <summary>
        /// The base handler runs first. All checks below apply only when the dialog is closing with
        /// OK, and each failure sets e.Cancel so the dialog stays open.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            bool isOK = base.DialogResult == DialogResult.OK;
            if (isOK)
            {
                bool nameEmpty = string.IsNullOrEmpty(this.nameTextBox.Text);
                if (nameEmpty)
                {
                    Application.MessageBox.ShowError("名前が入力されていません。", this.Text);
                    e.Cancel = true;
                }
                else
                {
                    // Two fixed strings are rejected as frame names, in addition to an empty name.
                    bool reservedName = this.nameTextBox.Text == "なし" || this.nameTextBox.Text == "レイアウトに登録された図枠を使う";
                    if (reservedName)
                    {
                        Application.MessageBox.ShowError("名前に\"" + this.nameTextBox.Text + "\"は使用できません。", this.Text);
                        e.Cancel = true;
                    }
                    else
                    {
                        bool sharingModeChecked = this.SharingModeChecked;
                        if (sharingModeChecked)
                        {
                            // In sharing mode the shared document is locked first. Every later
                            // failure in this branch unlocks it again before cancelling, so the
                            // lock is not kept while the dialog stays open.
                            SharingLockInfo sharingLockInfo = Application.SharingSettings.LockDocument();
                            bool lockFailed = !sharingLockInfo.Success;
                            if (lockFailed)
                            {
                                Application.MessageBox.ShowError(sharingLockInfo.MsgLockInfo, "共有の設定");
                                e.Cancel = true;
                                return;
                            }
                            // A failed read of the shared folder switches the dialog back to local
                            // mode, so the next OK works on local data.
                            bool loadFailed = !this.LoadFile();
                            if (loadFailed)
                            {
                                Application.SharingSettings.UnlockDocument();
                                this.SharingModeChecked = false;
                                e.Cancel = true;
                                return;
                            }
                            // A name clash the user declines to replace returns focus to the name
                            // box so it can be edited.
                            bool nameRejected = !this.IsTrueName();
                            if (nameRejected)
                            {
                                Application.SharingSettings.UnlockDocument();
                                this.nameTextBox.Select();
                                e.Cancel = true;
                                return;
                            }
                            // A final Yes/No confirmation is asked before shared data is edited;
                            // any answer other than Yes unlocks and cancels.
                            DialogResult dialogResult = Application.MessageBox.ShowInformationYesNo("共有している設定(図面の初期値)の編集をします。", "共有の設定");
                            bool declined = dialogResult != DialogResult.Yes;
                            if (declined)
                            {
                                Application.SharingSettings.UnlockDocument();
                                e.Cancel = true;
                                return;
                            }
                        }
                        else
                        {
                            bool localLoadFailed = !this.LoadFile();
                            if (localLoadFailed)
                            {
                                Application.SharingSettings.UnlockDocument();
                                this.SharingModeChecked = false;
                                e.Cancel = true;
                                return;
                            }
                            // In local mode a declined name clash only refocuses the name box,
                            // since no lock is held.
                            bool localNameRejected = !this.IsTrueName();
                            if (localNameRejected)
                            {
                                this.nameTextBox.Select();
                                e.Cancel = true;
                                return;
                            }
                        }
                        // The && short-circuit means WriteStartDocument is called only in sharing
                        // mode; in local mode this is always false.
                        bool writeFailed = this.SharingModeChecked && !Application.SharingSettings.WriteStartDocument();
                        if (writeFailed)
                        {
                            Application.SharingSettings.UnlockDocument();
                            e.Cancel = true;
                        }
                        else
                        {
                            FrameInfo info = new FrameInfo
                            {
                                Name = this.FrameName,
                                PaperName = this.PaperName,
                                TextInfos = this.GetTextInfos()
                            };
                            // All-save mode uses the collection given to SetEntitiesAll;
                            // single-layer mode uses frameEntities as rebuilt by the last layer
                            // selection.
                            DbEntities entitiesAll;
                            bool allSave = this.AllSave;
                            if (allSave)
                            {
                                entitiesAll = this.entitiesAll;
                            }
                            else
                            {
                                entitiesAll = this.GetFrameEntities();
                            }
                            // Marker shapes are stripped from the chosen collection itself before
                            // counting, so a set made only of markers counts as empty.
                            this.RemoveMarkerShapeEntities(entitiesAll);
                            bool hasEntities = entitiesAll != null && entitiesAll.Count > 0;
                            if (hasEntities)
                            {
                                // A non-empty fileName means the user agreed to replace an
                                // existing frame, so its file is overwritten; otherwise a fresh
                                // numbered file is created.
                                bool overwrite = !string.IsNullOrEmpty(this.fileName);
                                if (overwrite)
                                {
                                    this.SaveFrame(this.fileName, info, entitiesAll);
                                }
                                else
                                {
                                    this.SaveFrame(info, entitiesAll);
                                }
                            }
                            else
                            {
                                // With nothing to save an error is shown, but the close is not
                                // cancelled.
                                Application.MessageBox.ShowError("登録する図枠がありません。", "図枠の登録");
                            }
                            // The write and the lock are ended only after the save, and only in
                            // sharing mode, matching WriteStartDocument above.
                            sharingModeChecked = this.SharingModeChecked;
                            if (sharingModeChecked)
                            {
                                Application.SharingSettings.WriteEndDocument();
                                Application.SharingSettings.UnlockDocument();
                            }
                        }
                    }
                }
            }
        }

        public bool LoadFrame()
        {
            return true;
        }

        /// <summary>
        /// Chooses the shared document path or the local data folder, then loads a fresh FrameInfos
        /// from its "Frames\" subfolder into frameInfos for IsTrueName to search. The path is built
        /// by plain concatenation, so the base path is used as if it ends with a separator. Returns
        /// false only when the shared read cannot start; each successful ReadStartDocument is
        /// paired with ReadEndDocument.
        /// </summary>
        public bool LoadFile()
        {
            bool sharingModeChecked = this.SharingModeChecked;
            string text;
            if (sharingModeChecked)
            {
                text = Application.SharingSettings.FullPathDocument;
                bool readFailed = !Application.SharingSettings.ReadStartDocument();
                if (readFailed)
                {
                    return false;
                }
            }
            else
            {
                text = Application.Directories.LocalDataFiles;
            }
            string path = text + "Frames\\";
            FrameInfos frameInfos = new FrameInfos();
            this.frameInfos = frameInfos;
            frameInfos.Load(path);
            bool sharingModeChecked2 = this.SharingModeChecked;
            if (sharingModeChecked2)
            {
                Application.SharingSettings.ReadEndDocument();
            }
            return true;
        }

        public void SetEntitiesAll(DbEntities entities)
        {
            this.entitiesAll = entities;
        }

        public DbEntities GetFrameEntities()
        {
            return this.frameEntities;
        }

        /// <summary>
        /// Offers only default-category layers that have at least one entity in entityCounter.
        /// Example: L1 with 5 entities is kept, while L2 with 0 and L3 missing from the counter are
        /// dropped. When Comparer is set, the list is sorted with it and its SortReverse is passed
        /// to the combo box.
        /// </summary>
        public void SetLayers(Layers layers, UInt32Counter entityCounter)
        {
            List<Layer> list = new List<Layer>();
            foreach (Layer layer in layers.LayerCollection)
            {
                bool layerInUse = layer.Category == Layer.LayerCategory.Default && entityCounter.ContainsKey(layer.ID) && entityCounter[layer.ID] > 0;
                if (layerInUse)
                {
                    list.Add(layer);
                }
            }
            LayerComparer comparer = this.Comparer;
            if (comparer != null)
            {
                list.Sort(comparer);
                this.layerComboBox.ReverseFolder = this.Comparer.SortReverse;
            }
            this.layerComboBox.Layers = list;
        }

        /// <summary>
        /// Clears fileName first so an answer from an earlier OK does not carry over. It searches
        /// frameInfos, which LoadFile must have filled. Returns true for a new name or an agreed
        /// replacement, and false when the user declines; the default button is No.
        /// </summary>
        private bool IsTrueName()
        {
            this.fileName = null;
            FrameInfo frameInfo = this.frameInfos.FindByName(this.nameTextBox.Text);
            bool exists = frameInfo != null;
            bool result;
            if (exists)
            {
                bool replace = Application.MessageBox.Show("‘" + this.nameTextBox.Text + "’は既に存在します。\n置き換えますか？", this.Text, MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation, MessageBoxDefaultButton.Button2) == DialogResult.Yes;
                if (replace)
                {
                    this.fileName = frameInfo.FileName;
                    result = true;
                }
                else
                {
                    result = false;
                }
            }
            else
            {
                result = true;
            }
            return result;
        }

        /// <summary>
        /// Writes the frame file: the frame's heading (name, paper, texts) and then its entities,
        /// replacing any file of that name. The heading is what the frame lists read; the
        /// entities are read back when the frame is placed. Returns false when the file cannot be
        /// written.
        /// </summary>
        private bool SaveFrame(string path, FrameInfo info, DbEntities entities)
        {
            try
            {
                using (FileStream stream = new FileStream(path, FileMode.Create, FileAccess.Write))
                {
                    if (!info.Save(stream))
                    {
                        return false;
                    }
                    new EntityWriter(1, stream, null, null).Write(entities, false);
                }
                // FileName is recorded only after the heading and entities have both been written
                // and the stream is closed.
                info.FileName = path;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Uses the same base folder choice as LoadFile and creates "Frames\" if needed. It then
        /// probes frame1.dat, frame2.dat and so on, and takes the first name not on disk. Example:
        /// with frame1.dat and frame2.dat present, the frame goes to frame3.dat.
        /// </summary>
        private bool SaveFrame(FrameInfo info, DbEntities entities)
        {
            bool sharingModeChecked = this.SharingModeChecked;
            string text;
            if (sharingModeChecked)
            {
                text = Application.SharingSettings.FullPathDocument;
            }
            else
            {
                text = Application.Directories.LocalDataFiles;
            }
            try
            {
                Directory.CreateDirectory(text + "Frames\\");
            }
            catch (Exception)
            {
                // If the folder cannot be created an error is shown and nothing is written.
                Application.MessageBox.ShowError("図枠を保存するフォルダを作成できませんでした。", "図枠の登録");
                bool result = false;
                return result;
            }
            int fileNumber = 0;
            string path;
            do
            {
                fileNumber++;
                path = text + "Frames\\" + "frame" + fileNumber.ToString() + ".dat";
            }
            while (File.Exists(path));
            return this.SaveFrame(path, info, entities);
        }

        /// <summary>
        /// Markers are gathered into a separate collection and removed in one call after the loop,
        /// so the collection is not changed while it is being enumerated.
        /// </summary>
        private void RemoveMarkerShapeEntities(DbEntities entities)
        {
            DbEntities dbEntities = new DbEntities();
            foreach (DbEntity dbEntity in entities)
            {
                IMarker marker = dbEntity as IMarker;
                bool isMarker = marker != null && marker.IsMarkerShape;
                if (isMarker)
                {
                    dbEntities.Add(dbEntity);
                }
            }
            entities.Remove(dbEntities);
        }

        /// <summary>
        /// Only radioButton1 is wired, but it shares the group box with radioButton2, so choosing
        /// all-save also raises this and disables the layer picker and its label.
        /// </summary>
        private void RadioButton1_CheckedChanged(object sender, EventArgs e)
        {
            this.layerComboBox.Enabled = this.radioButton1.Checked;
            this.label1.Enabled = this.radioButton1.Checked;
        }

        /// <summary>
        /// Rebuilds the selection state from the database whenever the layer changes, so Database
        /// and LayoutID must be set first. Only CommonEntity items on the current layout are
        /// considered. Entities on the selected layer go into frameEntities. Group IDs are counted
        /// so that the group entities themselves can be added afterwards.
        /// </summary>
        private void layerComboBox_SelectedChanged(object sender, EventArgs e)
        {
            bool noEntities = this.database.Entities == null;
            if (!noEntities)
            {
                Layer layer = this.Layer;
                this.frameEntities.Clear();
                List<FrameInfo.TextInfo> list = new List<FrameInfo.TextInfo>();
                UInt32Collection uint32Collection = new UInt32Collection();
                UInt32Counter counter = new UInt32Counter();
                UInt32Counter counter2 = new UInt32Counter();
                foreach (DbEntity dbEntity in this.database.Entities)
                {
                    CommonEntity commonEntity = dbEntity as CommonEntity;
                    bool notCommon = commonEntity == null;
                    if (!notCommon)
                    {
                        bool otherLayout = commonEntity.LayoutID != this.layoutID;
                        if (!otherLayout)
                        {
                            bool inGroup = commonEntity.GroupID > 0U;
                            if (inGroup)
                            {
                                counter2.Increment(commonEntity.GroupID);
                            }
                            bool hasLayer = layer != null;
                            if (hasLayer)
                            {
                                bool onLayer = commonEntity.LayerID == layer.ID;
                                if (onLayer)
                                {
                                    this.frameEntities.Add(dbEntity);
                                    bool inGroupOnLayer = commonEntity.GroupID > 0U;
                                    if (inGroupOnLayer)
                                    {
                                        counter.Increment(commonEntity.GroupID);
                                    }
                                }
                            }
                            // Texts without linkage items are collected from the whole layout, and
                            // ids marks those on the selected layer. The new TextInfo objects get
                            // no Title, so GetTextInfos returns none of them until titles are set.
                            Text text = dbEntity as Text;
                            bool isPlainText = text != null && text.GetLinkageItems().Count == 0;
                            if (isPlainText)
                            {
                                FrameInfo.TextInfo textInfo = new FrameInfo.TextInfo();
                                textInfo.ID = text.ID;
                                textInfo.Text = text.String;
                                list.Add(textInfo);
                                bool hasLayerForText = layer != null;
                                if (hasLayerForText)
                                {
                                    bool textOnLayer = commonEntity.LayerID == layer.ID;
                                    if (textOnLayer)
                                    {
                                        uint32Collection.Add(text.ID);
                                    }
                                }
                            }
                        }
                    }
                }
                // A group entity is added only when more than one of its members lies on the
                // layer. Example: members 12 and 13 of group 7 give a count of 2, so the entity
                // whose ID is 7 is looked up and added if it is a Group. A group with a single
                // member on the layer is left out.
                foreach (uint index in counter.Keys)
                {
                    bool severalMembers = counter.GetCount(index) > 1U;
                    if (severalMembers)
                    {
                        DbEntity dbEntity2 = null;
                        foreach (DbEntity dbEntity3 in this.database.Entities)
                        {
                            bool otherID = dbEntity3.ID != index;
                            if (!otherID)
                            {
                                dbEntity2 = dbEntity3;
                                break;
                            }
                        }
                        Group group = dbEntity2 as Group;
                        bool isGroup = group != null;
                        if (isGroup)
                        {
                            this.frameEntities.Add(group);
                        }
                    }
                }
                // Both lists are replaced wholesale, so texts changed through the replace dialog
                // before this selection are discarded.
                this.textInfos = list;
                this.ids = uint32Collection;
            }
        }

        /// <summary>
        /// Runs for both sharing radio buttons. Choosing sharing while the shared folder is
        /// unavailable shows an error and sets local mode, which re-enters this handler. The path
        /// label is updated only when the mode differs from the last remembered one.
        /// </summary>
        private void radioButtonData_CheckedChanged(object sender, EventArgs e)
        {
            bool sharingModeChecked = this.SharingModeChecked;
            if (sharingModeChecked)
            {
                bool sharingUnavailable = !Application.SharingSettings.EnabledSharingDocument;
                if (sharingUnavailable)
                {
                    Application.MessageBox.ShowError("共有の設定で指定したフォルダがみつかりません。\nローカルに切り替わります。", "共有の設定");
                    this.SharingModeChecked = false;
                }
            }
            bool modeChanged = this.sharingModeNewDocument != this.SharingModeChecked;
            if (modeChanged)
            {
                this.labelSharingPath.Visible = this.SharingModeChecked;
                this.sharingModeNewDocument = this.SharingModeChecked;
            }
        }

        /// <summary>
        /// Opens the text replace dialog on the current texts, the selected layer's text IDs and
        /// the save mode, restoring and then storing its window size under a fixed key. Only on OK
        /// is textInfos replaced with the dialog's result.
        /// </summary>
        private void stringReplaceButton_Click(object sender, EventArgs e)
        {
            LoadFrameTextReplaceDialog loadFrameTextReplaceDialog = new LoadFrameTextReplaceDialog();
            loadFrameTextReplaceDialog.Initialize(this.textInfos, this.ids, this.AllSave);
            Application.Parameters.GetWindowSize("LoadFrameTextReplaceDialog.Size", loadFrameTextReplaceDialog);
            DialogResult dialogResult = Application.ModalDialog.Show(loadFrameTextReplaceDialog);
            Application.Parameters.SetWindowSize("LoadFrameTextReplaceDialog.Size", loadFrameTextReplaceDialog);
            bool isOK = dialogResult == DialogResult.OK;
            if (isOK)
            {
                this.textInfos = loadFrameTextReplaceDialog.TextInfos;
            }
        }

        private Button cancelButton;

        private Button okButton;

        private ValleLia.Forms.Controls.TextBoxWithHeadline nameTextBox;

        private ValleLia.Forms.Controls.TextBoxWithHeadline paperTextBox;

        private Label label2;

        private RadioButton radioButton1;

        private RadioButton radioButton2;

        private GroupBox groupBox1;

        private ValleLia.Forms.Controls.HelpIcon helpIcon1;

        private Label label1;

        private LayerComboBox2 layerComboBox;

        private ValleLia.Forms.Controls.SplitContainer splitContainerSharing;

        private RadioButton radioButtonDataLocal;

        private RadioButton radioButtonDataSharing;

        private PictureBox pictureBox1;

        private ValleLia.Forms.Controls.Label labelSharingPath;

        private Button stringReplaceButton;

        private IContainer components;

        /// <summary>
        /// Filled by LoadFile during OK handling and searched by IsTrueName for name clashes.
        /// </summary>
        private FrameInfos frameInfos;

        private string fileName;

        /// <summary>
        /// IDs of titled-text candidates on the selected layer, used by GetTextInfos in
        /// single-layer mode.
        /// </summary>
        private UInt32Collection ids;

        /// <summary>
        /// The whole entity set used in all-save mode; marker shapes are removed from it at save
        /// time.
        /// </summary>
        private DbEntities entitiesAll;

        private Database database;

        private uint layoutID;

        /// <summary>
        /// Entities of the selected layer plus their multi-member groups, rebuilt on every layer
        /// change.
        /// </summary>
        private DbEntities frameEntities;

        private PreviewKeyDownEventHandler previewKeyDownDelegate;

        private List<FrameInfo.TextInfo> textInfos;

        /// <summary>
        /// Last sharing mode applied to the path label, compared in radioButtonData_CheckedChanged
        /// to detect a real change.
        /// </summary>
        private bool sharingModeNewDocument;

        /// <summary>
        /// Optional sort for the layer list in SetLayers; when null the layers keep their
        /// collection order.
        /// </summary>
        public LayerComparer Comparer;
    }
}
