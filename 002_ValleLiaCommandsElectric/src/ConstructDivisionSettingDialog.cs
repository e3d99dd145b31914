/*
 * Hosts a ConstructDivisionSettingPanel that edits installation-method (construct division)
 * settings, custom patterns and article mark settings. The dialog's properties pass straight
 * through to that panel. The import drop-down button opens a menu of four actions. Two of them
 * exchange settings with a user-chosen file, and two merge with the "initial value of drawing"
 * data under the local data folders. Every load parses into a temporary setting and a cloned
 * CustomPatterns, and only then hands the result to the panel. The dialog's current state is
 * therefore left unchanged when a read fails.
 */
namespace ValleLia.Commands.Electric
{
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using static ValleLia.Application;
    using ValleLia.Forms.Controls;
    using ValleLia.Math;
    using ValleLia.Tools;
    using MessageBox = ValleLia.Application.MessageBox;
    using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
    using Point = System.Drawing.Point;
    using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
    using ToolStripSeparator = System.Windows.Forms.ToolStripSeparator;

    /// <summary>
    /// main dialog for making arrangement of constructing division.
    /// </summary>
    public class ConstructDivisionSettingDialog : Form
    {
        /// <summary>
        /// Parameters key that remembers the folder last used by the file load and save actions.
        /// </summary>
        private const string SaveFolder = "ConstructDivisionSettingDialog.SaveFolder";
        /// <summary>
        /// File name of the "initial value of drawing" setting, joined to
        /// Directories.LocalDataFiles or Directories.DefaultLocalDataFiles.
        /// </summary>
        private const string c_fileName = "ConstructDivisionSetting.dat";
        /// <summary>
        /// File name of the shared custom patterns, joined to the folder chosen by the sharing
        /// mode.
        /// </summary>
        private const string CustomPatternsFileName = "CustomPatterns.xml";

        private Button cancelButton;
        private Button okButton;
        private FlatButton flatButtonImport;
        private ContextMenuStrip settingContextMenuStrip;
        private ToolStripMenuItem loadToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem loadMasterToolStripMenuItem;
        private ToolStripMenuItem saveMasterToolStripMenuItem;
        private IContainer components;
        private ConstructDivisionSettingPanel panel;

        /// <summary>
        /// Initializes a new instance of the <see cref="ConstructDivisionSettingDialog"/> class.
        /// </summary>
        /// <param name="usingIDs">List of use IDs</param>
        public ConstructDivisionSettingDialog(UInt32Collection usingIDs)
        {
            // Set only after every setup step finishes, so a throw during construction disposes
            // the half-built form in the finally block.
            bool success = false;
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);

                this.panel = new ConstructDivisionSettingPanel();
                this.panel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Bottom;
                this.panel.Location = new Point(0, 0);
                // The panel is as tall as the distance to the import button's top, so it fills the
                // area above the button row; the anchors keep it that way when the form resizes.
                this.panel.Size = new Size(this.ClientSize.Width, this.flatButtonImport.Top);
                this.panel.TabIndex = 0;
                this.panel.UsingIDs = usingIDs;
                this.Controls.Add(this.panel);
                GC.KeepAlive(this);
                success = true;
            }
            finally
            {
                if (!success)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// Gets or sets definition of setting
        /// </summary>
        public ValleLia.Tools.ConstructDivisionSetting ConstructDivisionSetting
        {
            get
            {
                var result = this.panel.ConstructDivisionSetting;
                GC.KeepAlive(this);
                return result;
            }

            set
            {
                this.panel.ConstructDivisionSetting = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets or sets definition of custom pattern
        /// </summary>
        public CustomPatterns CustomPatterns
        {
            get
            {
                var result = this.panel.CustomPatterns;
                GC.KeepAlive(this);
                return result;
            }

            set
            {
                this.panel.CustomPatterns = value;
                // Unlike the getter, assigning patterns through the dialog also runs the panel's
                // ArrangementCustomPatternLinkIDs.
                this.panel.ArrangementCustomPatternLinkIDs();
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Gets or sets definition of article mark setting
        /// </summary>
        public ArticleMarkSetting ArticleMarkSetting
        {
            get
            {
                var result = this.panel.ArticleMarkSetting;
                GC.KeepAlive(this);
                return result;
            }

            set
            {
                this.panel.ArticleMarkSetting = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// Clean up resources
        /// </summary>
        /// <param name="disposing">Release both managed resources and unmanaged resources
        ///                         False releases only unmanaged resources</param>
        protected override void Dispose(bool disposing)
        {
            // Managed cleanup runs InternalDispose first, and the finally still calls
            // base.Dispose(true) if disposing the components throws.
            if (disposing)
            {
                try
                {
                    this.InternalDispose();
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

        private void InternalDispose()
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }

            GC.KeepAlive(this);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConstructDivisionSettingDialog));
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
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.flatButtonImport, "flatButtonImport");
            this.flatButtonImport.DropDownButton = true;
            this.flatButtonImport.FlatStyle = false;
            this.flatButtonImport.Name = "flatButtonImport";
            this.flatButtonImport.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.BottomRight;
            this.flatButtonImport.ButtonClick += new System.EventHandler(this.FlatButtonImport_ButtonClick);
            resources.ApplyResources(this.settingContextMenuStrip, "settingContextMenuStrip");
            this.settingContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.loadToolStripMenuItem,
            this.saveToolStripMenuItem,
            this.toolStripSeparator2,
            this.loadMasterToolStripMenuItem,
            this.saveMasterToolStripMenuItem});
            this.settingContextMenuStrip.Name = "settingContextMenuStrip";
            resources.ApplyResources(this.loadToolStripMenuItem, "loadToolStripMenuItem");
            this.loadToolStripMenuItem.Name = "loadToolStripMenuItem";
            this.loadToolStripMenuItem.Click += new System.EventHandler(this.LoadToolStripMenuItem_Click);
            resources.ApplyResources(this.saveToolStripMenuItem, "saveToolStripMenuItem");
            this.saveToolStripMenuItem.Name = "saveToolStripMenuItem";
            this.saveToolStripMenuItem.Click += new System.EventHandler(this.SaveToolStripMenuItem_Click);
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.loadMasterToolStripMenuItem, "loadMasterToolStripMenuItem");
            this.loadMasterToolStripMenuItem.Name = "loadMasterToolStripMenuItem";
            this.loadMasterToolStripMenuItem.Click += new System.EventHandler(this.LoadMasterToolStripMenuItem_Click);
            resources.ApplyResources(this.saveMasterToolStripMenuItem, "saveMasterToolStripMenuItem");
            this.saveMasterToolStripMenuItem.Name = "saveMasterToolStripMenuItem";
            this.saveMasterToolStripMenuItem.Click += new System.EventHandler(this.SaveMasterToolStripMenuItem_Click);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.flatButtonImport);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConstructDivisionSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.settingContextMenuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        private void FlatButtonImport_ButtonClick(object sender, EventArgs e)
        {
            // Opens the menu directly below the button's left edge, offset by the button's height.
            this.settingContextMenuStrip.Show(this.flatButtonImport, 0, this.flatButtonImport.Height);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The user picks one file. A name clash with the current settings first asks whether to
        /// continue, and the returned OverWrite choice decides how the file is merged. Without a
        /// clash, the loaded settings are added with overwrite set to true.
        /// </summary>
        private void LoadToolStripMenuItem_Click(object sender, EventArgs e)
        {
            var openFileDialog = new OpenFileDialog();
            openFileDialog.InitialDirectory = Parameters.GetDirectory(SaveFolder);
            openFileDialog.Filter = "Installation method file (*.RebroConstructDivisions)|*.RebroConstructDivisions";
            openFileDialog.RestoreDirectory = true;
            openFileDialog.Multiselect = false;
            openFileDialog.Title = "Reading of installation method";
            if (ModalDialog.Show(openFileDialog) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }

            // The folder is remembered as soon as a file is chosen, even if reading it fails
            // afterwards.
            Parameters.set_String(SaveFolder, System.IO.Path.GetDirectoryName(openFileDialog.FileName));
            ValleLia.Tools.ConstructDivisionSetting tmpSetting = new ValleLia.Tools.ConstructDivisionSetting();
            bool readCheck = false;
            // Returns false when the file cannot be read. Otherwise readCheck reports whether any
            // loaded name matches an existing one.
            if (this.ConstructDivisionsFileReadCheck(openFileDialog.FileName, out readCheck))
            {
                if (readCheck)
                {
                    var dlg = new ElectricFileReadCheckDialog("Reading of installation method", "\"Installation method\" of the same name is set");
                    if (ModalDialog.Show(dlg) == DialogResult.Cancel)
                    {
                        GC.KeepAlive(this);
                        return;
                    }

                    // Loading into a clone keeps the panel's patterns as they were if Load fails.
                    // The clone replaces them only when it really changed.
                    var customPatterns = this.CustomPatterns.Clone();
                    if (tmpSetting.Load(openFileDialog.FileName, customPatterns))
                    {
                        if (!customPatterns.Equals(this.panel.CustomPatterns))
                        {
                            this.panel.CustomPatterns = customPatterns;
                        }

                        // Files with LoadVersion below 2 are converted, using the default local
                        // data setting as the reference for Convert.
                        if (2 > tmpSetting.LoadVersion)
                        {
                            ValleLia.Tools.ConstructDivisionSetting tempDiv = new ValleLia.Tools.ConstructDivisionSetting();
                            tempDiv.Load(Directories.DefaultLocalDataFiles + c_fileName);
                            tmpSetting.Convert(tempDiv);
                        }

                        this.panel.AddConstructDivisions(tmpSetting, dlg.OverWrite);
                    }
                    else
                    {
                        MessageBox.ShowError("Failed in reading.", "Reading of file");
                    }
                }
                else
                {
                    // The same load path as above, except no confirmation is shown and existing
                    // entries are always overwritten.
                    var customPatterns = this.CustomPatterns.Clone();
                    if (tmpSetting.Load(openFileDialog.FileName, customPatterns))
                    {
                        if (!customPatterns.Equals(this.panel.CustomPatterns))
                        {
                            this.panel.CustomPatterns = customPatterns;
                        }

                        if (2 > tmpSetting.LoadVersion)
                        {
                            ValleLia.Tools.ConstructDivisionSetting tempDiv = new ValleLia.Tools.ConstructDivisionSetting();
                            tempDiv.Load(Directories.DefaultLocalDataFiles + c_fileName);
                            tmpSetting.Convert(tempDiv);
                        }

                        this.panel.AddConstructDivisions(tmpSetting, true);
                    }
                    else
                    {
                        MessageBox.ShowError("Failed in reading.", "Reading of file");
                    }
                }
            }
            else
            {
                MessageBox.ShowError("Failed in reading.", "Reading of file");
            }

            GC.KeepAlive(this);
        }

        private void SaveToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // An empty Infos collection stops the save before any file dialog opens.
            if (this.ConstructDivisionSetting.Infos.Count == 0)
            {
                MessageBox.ShowError("There is no installation method to save.", "Save in file");
                GC.KeepAlive(this);
                return;
            }

            var saveFileDialog = new SaveFileDialog();
            saveFileDialog.InitialDirectory = Parameters.GetDirectory(SaveFolder);
            saveFileDialog.Filter = "Installation method file (*.RebroConstructDivisions)|*.RebroConstructDivisions";
            saveFileDialog.RestoreDirectory = true;
            saveFileDialog.DefaultExt = "RebroConstructDivisions";
            // The suggested name is the fixed prefix plus today's date as MMddyyyy.
            // GetUniqueFileName then adjusts it against files already in the initial folder.
            saveFileDialog.FileName = "Installation method" + DateTime.Today.ToString("MMddyyyy");
            saveFileDialog.FileName = StringConvert.GetUniqueFileName(saveFileDialog.InitialDirectory, saveFileDialog.FileName, saveFileDialog.DefaultExt);
            saveFileDialog.Title = "Save of installation method";
            if (ModalDialog.Show(saveFileDialog) != DialogResult.OK)
            {
                GC.KeepAlive(this);
                return;
            }

            Parameters.set_String(SaveFolder, System.IO.Path.GetDirectoryName(saveFileDialog.FileName));
            // Both the settings and the current custom patterns are written together into the
            // chosen file.
            if (!this.ConstructDivisionSetting.Save(saveFileDialog.FileName, this.CustomPatterns))
            {
                MessageBox.ShowError("Failed in save.", "Save in file");
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// After a Yes, the custom patterns are read from the shared document path when document
        /// sharing is on, or else from LocalDataFiles. A failure there ends the action with an
        /// error.
        /// </summary>
        private void LoadMasterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.ShowInformationYesNo("Read setting of installation method from \"initial value of drawing\".", "Read from \"initial value of drawing\"") == DialogResult.Yes)
            {
                var importCustomPatterns = new CustomPatterns();
                string localDataFilefolder;
                if (ValleLia.Application.SharingSettings.SharingModeDocument)
                {
                    localDataFilefolder = ValleLia.Application.SharingSettings.FullPathDocument;
                }
                else
                {
                    localDataFilefolder = Directories.LocalDataFiles;
                }

                if (!importCustomPatterns.Load(localDataFilefolder + CustomPatternsFileName))
                {
                    MessageBox.ShowError("Error occurred during reading from \"initial value of drawing\".", "Read in \"initial value of drawing\"");
                    GC.KeepAlive(this);
                    return;
                }

                ValleLia.Tools.ConstructDivisionSetting tempSetting = new ValleLia.Tools.ConstructDivisionSetting();
                var customPatterns = this.CustomPatterns.Clone();
                // Because && short-circuits, the default copy is read only when the LocalDataFiles
                // copy fails, and the error appears only when both fail. The setting itself is
                // always read from the local folders, not from the sharing folder.
                if ((!tempSetting.Load(Directories.LocalDataFiles + c_fileName, customPatterns, importCustomPatterns) &&
                        (!tempSetting.Load(Directories.DefaultLocalDataFiles + c_fileName, customPatterns, importCustomPatterns))))
                {
                    MessageBox.ShowError("Error occurred during reading from \"initial value of drawing\".", "Read from \"initial value of drawing\"");
                }
                else
                {
                    if (!customPatterns.Equals(this.panel.CustomPatterns))
                    {
                        this.panel.CustomPatterns = customPatterns;
                    }

                    // Entries read from the drawing defaults always overwrite existing entries of
                    // the same name.
                    this.panel.AddConstructDivisions(tempSetting, true);
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Merges the dialog's settings into the stored "initial value of drawing" setting. The
        /// custom patterns file is read first, and the action stops with an error if that read
        /// fails.
        /// </summary>
        private void SaveMasterToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.ShowInformationYesNo("Save setting of installation method in \"initial value of drawing\".", "Save in \"initial value of drawing\"") == DialogResult.Yes)
            {
                var baseCustomPatterns = new CustomPatterns();
                string localDataFilefolder;
                if (ValleLia.Application.SharingSettings.SharingModeDocument)
                {
                    localDataFilefolder = ValleLia.Application.SharingSettings.FullPathDocument;
                }
                else
                {
                    localDataFilefolder = Directories.LocalDataFiles;
                }

                if (!baseCustomPatterns.Load(localDataFilefolder + CustomPatternsFileName))
                {
                    MessageBox.ShowError("Error occurred during save in \"initial value of drawing\".", "Save in \"initial value of drawing\"");
                    GC.KeepAlive(this);
                    return;
                }

                ValleLia.Tools.ConstructDivisionSetting tempSetting = new ValleLia.Tools.ConstructDivisionSetting();
                // Starts from the LocalDataFiles copy, or the default copy if that fails. The
                // result of the fallback Load is not checked, so the merge goes on either way.
                if (!tempSetting.Load(Directories.LocalDataFiles + c_fileName))
                {
                    tempSetting.Load(Directories.DefaultLocalDataFiles + c_fileName);
                }

                // The dialog's entries are added to the stored ones with the TargetLeaveBack
                // addition mode.
                tempSetting.AddRange(this.ConstructDivisionSetting, ValleLia.Tools.ConstructDivisionSetting.AdditionMode.TargetLeaveBack);
                // The snapshot is taken before Save, which receives baseCustomPatterns. Comparing
                // against it afterwards shows whether Save changed the base patterns.
                var baseCustomPatternsClone = baseCustomPatterns.Clone();
                var customPatternsClone = this.CustomPatterns.Clone();
                // The merged setting is always written to LocalDataFiles, whatever the sharing
                // mode.
                if (tempSetting.Save(Directories.LocalDataFiles + c_fileName, customPatternsClone, baseCustomPatterns))
                {
                    if (!baseCustomPatterns.Equals(baseCustomPatternsClone))
                    {
                        // The patterns file is rewritten only when it changed, and into the same
                        // folder it was read from.
                        baseCustomPatterns.Save(localDataFilefolder + CustomPatternsFileName);
                    }
                }
                else
                {
                    MessageBox.ShowError("Error occurred during save in \"initial value of drawing\".", "Save in \"initial value of drawing\"");
                }
            }

            GC.KeepAlive(this);
        }

        /// <summary>
        /// The return value tells whether the file loaded. readCheck is true as soon as one loaded
        /// entry name equals an existing entry name, and it stops at the first match.
        /// </summary>
        private bool ConstructDivisionsFileReadCheck(string filename, out bool readCheck)
        {
            var tmpSetting = new ValleLia.Tools.ConstructDivisionSetting();
            // Opening and immediately closing the stream makes a missing or unopenable file throw
            // here, before Load is attempted.
            System.IO.FileStream stream = new System.IO.FileStream(filename, System.IO.FileMode.Open, System.IO.FileAccess.Read);
            stream.Dispose();
            if (tmpSetting.Load(filename))
            {
                foreach (var info in this.ConstructDivisionSetting.Infos.Values)
                {
                    foreach (var tar in tmpSetting.Infos.Values)
                    {
                        if (info.Name == tar.Name)
                        {
                            readCheck = true;
                            GC.KeepAlive(this);
                            return true;
                        }
                    }
                }

                // The file loaded but none of its names collide.
                readCheck = false;
                return true;
            }

            // Load failed, so the clash result is false as well.
            readCheck = false;
            return false;
        }
    }
}
