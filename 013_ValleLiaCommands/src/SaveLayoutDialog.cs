/*
 * Shows a dialog where the user names a layout, sees read-only paper and view text and a
 * thumbnail, and picks local or shared storage. On OK it writes the layout's info and three entity
 * collections to a file. The caller pushes the data in through write-only properties before
 * showing the dialog. All checks and saving run in OnFormClosing, in this order: name check, lock
 * of the shared document when sharing, LoadFile to read the existing layout list, IsTrueName to
 * resolve a duplicate name into a target file, then SaveLayout. In shared mode, reads sit between
 * ReadStartDocument and ReadEndDocument, writes between WriteStartDocument and WriteEndDocument,
 * and each exit after a successful lock calls UnlockDocument.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Tools;
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows.Forms;

namespace ValleLia.Commands
{
    public class SaveLayoutDialog : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Button okButton;
        private ValleLia.Forms.Controls.TextBoxWithHeadline nameTextBox;
        private ValleLia.Forms.Controls.TextBoxWithHeadline paperTextBox;
        private ValleLia.Forms.Controls.TextBoxWithHeadline viewTextBox;
        private System.Windows.Forms.PictureBox pictureBox;
        private System.Windows.Forms.Panel panel1;
        private ValleLia.Forms.Controls.SplitContainer splitContainerSharing;
        private ValleLia.Forms.Controls.Label labelSharingPath;
        private System.Windows.Forms.RadioButton radioButtonDataLocal;
        private System.Windows.Forms.RadioButton radioButtonDataSharing;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// Supplies the Database that renders the thumbnail; CreateImage does nothing while this is
        /// null.
        /// </summary>
        private Command command = null;
        /// <summary>
        /// Filled again by LoadFile on every OK attempt; IsTrueName searches it, so LoadFile must
        /// run before IsTrueName.
        /// </summary>
        private LayoutInfos layoutInfos = null;
        private Layout layout = null;
        /// <summary>
        /// Set by IsTrueName only when the user agrees to replace an existing layout of the same
        /// name; non-null means overwrite that file, null means pick a new numbered file.
        /// </summary>
        private string fileName = null;
        private LayoutInfo layoutInfo = null;
        private DbEntities viewportEntities = null;
        private DbEntities layerEntities = null;
        private DbEntities entities = null;
        /// <summary>
        /// The sharing state that the path label was last synced to, so the radio handler changes
        /// the label only on a real change.
        /// </summary>
        private bool sharingModeNewDocument;

        public SaveLayoutDialog(Command command)
        {
            this.InitializeComponent();
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);
            this.command = command;

            // With no sharing document selected, the sharing panel is collapsed and the form
            // shrinks by the panel's minimum size plus the splitter, leaving no gap; e.g. Height
            // 400, Panel1MinSize 60, SplitterWidth 4 gives 336.
            if (!Application.SharingSettings.SelectedSharingDocument)
            {
                this.splitContainerSharing.Panel1Collapsed = true;
                int heightWithoutPanel = this.Height - this.splitContainerSharing.Panel1MinSize;
                this.Height = heightWithoutPanel - this.splitContainerSharing.SplitterWidth;
            }
            this.labelSharingPath.PathEllipsis = true;
            this.labelSharingPath.Text = Application.SharingSettings.PathDocument;
            this.labelSharingPath.Visible = Application.SharingSettings.SharingModeDocument;
            // The initial mode is stored before the radio buttons are set, because setting them
            // raises radioButtonData_CheckedChanged, which compares against sharingModeNewDocument
            // and may switch back to local if the shared folder is unavailable.
            bool sharingModeDocument = Application.SharingSettings.SharingModeDocument;
            this.sharingModeNewDocument = sharingModeDocument;
            this.SharingModeChecked = sharingModeDocument;

            // Overrides the designer's Window color so the area around the thumbnail matches the
            // paper color.
            System.Drawing.Color paperBackground = ValleLia.Application.SystemColors.PaperBackground;
            this.panel1.BackColor = paperBackground;
        }

        private void DisposeComponents()
        {
            System.ComponentModel.Container container = this.components;
            if (container != null)
                container.Dispose();
        }

        /// <summary>
        /// Sizes and texts come from the form's resources. Both radio buttons share one
        /// CheckedChanged handler, and a size change of the picture box redraws the thumbnail. The
        /// OK and Cancel buttons set the DialogResult that OnFormClosing reads.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(SaveLayoutDialog));
            this.splitContainerSharing = new ValleLia.Forms.Controls.SplitContainer();
            this.labelSharingPath = new ValleLia.Forms.Controls.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.radioButtonDataLocal = new System.Windows.Forms.RadioButton();
            this.radioButtonDataSharing = new System.Windows.Forms.RadioButton();
            this.nameTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.panel1 = new System.Windows.Forms.Panel();
            this.pictureBox = new System.Windows.Forms.PictureBox();
            this.viewTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.paperTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.splitContainerSharing.Panel1.SuspendLayout();
            this.splitContainerSharing.Panel2.SuspendLayout();
            this.splitContainerSharing.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // splitContainerSharing
            // 
            resources.ApplyResources(this.splitContainerSharing, "splitContainerSharing");
            this.splitContainerSharing.FixedPanel = System.Windows.Forms.FixedPanel.Panel1;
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
            this.splitContainerSharing.Panel2.Controls.Add(this.nameTextBox);
            this.splitContainerSharing.Panel2.Controls.Add(this.panel1);
            this.splitContainerSharing.Panel2.Controls.Add(this.viewTextBox);
            this.splitContainerSharing.Panel2.Controls.Add(this.paperTextBox);
            // 
            // labelSharingPath
            // 
            resources.ApplyResources(this.labelSharingPath, "labelSharingPath");
            this.labelSharingPath.Name = "labelSharingPath";
            // 
            // pictureBox1
            // 
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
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
            // nameTextBox
            // 
            resources.ApplyResources(this.nameTextBox, "nameTextBox");
            this.nameTextBox.Name = "nameTextBox";
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.BackColor = System.Drawing.SystemColors.Window;
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.panel1.Controls.Add(this.pictureBox);
            this.panel1.Name = "panel1";
            // 
            // pictureBox
            // 
            resources.ApplyResources(this.pictureBox, "pictureBox");
            this.pictureBox.BackColor = System.Drawing.SystemColors.Window;
            this.pictureBox.Name = "pictureBox";
            this.pictureBox.TabStop = false;
            this.pictureBox.SizeChanged += new System.EventHandler(this.pictureBox_SizeChanged);
            // 
            // viewTextBox
            // 
            resources.ApplyResources(this.viewTextBox, "viewTextBox");
            this.viewTextBox.Name = "viewTextBox";
            this.viewTextBox.ReadOnly = true;
            // 
            // paperTextBox
            // 
            resources.ApplyResources(this.paperTextBox, "paperTextBox");
            this.paperTextBox.Name = "paperTextBox";
            this.paperTextBox.ReadOnly = true;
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
            // SaveLayoutDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.splitContainerSharing);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SaveLayoutDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.splitContainerSharing.Panel1.ResumeLayout(false);
            this.splitContainerSharing.Panel1.PerformLayout();
            this.splitContainerSharing.Panel2.ResumeLayout(false);
            this.splitContainerSharing.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.panel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        public bool SharingModeChecked
        {
            get { return this.radioButtonDataSharing.Checked; }
            // Checks exactly one of the two buttons: isLocal is 1 when value is false. Each
            // assignment can raise CheckedChanged.
            set
            {
                byte isLocal = !value ? (byte)1 : (byte)0;
                this.radioButtonDataLocal.Checked = isLocal != (byte)0;
                this.radioButtonDataSharing.Checked = value;
            }
        }
        public string LayoutName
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
        public string PaperText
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
        public string ViewText
        {
            get
            {
                return this.viewTextBox.Text;
            }
            set
            {
                this.viewTextBox.Text = value;
            }
        }
        public System.Drawing.Image Image
        {
            get
            {
                return this.pictureBox.Image;
            }
            set
            {
                this.pictureBox.Image = value;
            }
        }

        /// <summary>
        /// The write-only setters below only keep references; nothing is read from them until
        /// CreateImage or the save in OnFormClosing.
        /// </summary>
        public Layout Layout
        {
            set
            {
                this.layout = value;
            }
        }
        public LayoutInfo LayoutInfo
        {
            set
            {
                this.layoutInfo = value;
            }
        }
        public DbEntities LayoutViewportEntities
        {
            set
            {
                this.viewportEntities = value;
            }
        }
        public DbEntities LayoutLayerEntities
        {
            set
            {
                this.layerEntities = value;
            }
        }
        public DbEntities LayoutEntities
        {
            set
            {
                this.entities = value;
            }
        }

        public bool LoadLayout() => true;

        /// <summary>
        /// Renders the layout at the picture box's current size. It runs again on every
        /// SizeChanged, so the image always fits the box.
        /// </summary>
        public void CreateImage()
        {
            if (this.command != null && this.layout != null)
            {
                System.Drawing.Size size = this.pictureBox.Size;
                Layout layout = this.layout;
                this.Image = this.command.Database.CreateLayoutThumbnail(layout, size);
            }
        }

        /// <summary>
        /// Only an OK result is checked. Setting e.Cancel keeps the dialog open so the user can
        /// correct the input, while Cancel closes it without any check.
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            DialogResult dialogResult = DialogResult;
            if (dialogResult == DialogResult.OK)
            {
                if (string.IsNullOrEmpty(this.nameTextBox.Text))
                {
                    ValleLia.Application.MessageBox.ShowError("名前が入力されていません。", this.Text);
                    e.Cancel = true;
                    return;
                }

                // The shared document is locked first, so the list read, duplicate check and write
                // all happen under one lock.
                if (this.SharingModeChecked)
                {
                    SharingLockInfo sharingLockInfo = ValleLia.Application.SharingSettings.LockDocument();
                    if (!sharingLockInfo.Success)
                    {
                        string text = "共有の設定";
                        ValleLia.Application.MessageBox.ShowError(sharingLockInfo.MsgLockInfo, text);
                        e.Cancel = true;
                        return;
                    }
                    // If the shared list cannot be read, the lock is released and the dialog falls
                    // back to local mode for the next attempt.
                    if (!this.LoadFile())
                    {
                        ValleLia.Application.SharingSettings.UnlockDocument();
                        this.SharingModeChecked = false;
                        e.Cancel = true;
                        return;
                    }
                    if (!this.IsTrueName())
                    {
                        ValleLia.Application.SharingSettings.UnlockDocument();
                        this.nameTextBox.Select();
                        e.Cancel = true;
                        return;
                    }
                    // A last confirmation before editing the shared settings; any answer other
                    // than Yes releases the lock and keeps the dialog open.
                    if (ValleLia.Application.MessageBox.ShowInformationYesNo("共有している設定(図面の初期値)の編集をします。", "共有の設定") != System.Windows.Forms.DialogResult.Yes)
                    {
                        ValleLia.Application.SharingSettings.UnlockDocument();
                        e.Cancel = true;
                        return;
                    }
                }
                else
                {
                    if (!this.LoadFile())
                    {
                        ValleLia.Application.SharingSettings.UnlockDocument();
                        this.SharingModeChecked = false;
                        e.Cancel = true;
                        return;
                    }
                    if (!this.IsTrueName())
                    {
                        this.nameTextBox.Select();
                        e.Cancel = true;
                        return;
                    }
                }

                // WriteStartDocument is called only in shared mode, because the && check
                // short-circuits. If it fails, the lock is released and nothing is written.
                if (this.SharingModeChecked && !ValleLia.Application.SharingSettings.WriteStartDocument())
                {
                    ValleLia.Application.SharingSettings.UnlockDocument();
                    e.Cancel = true;
                }
                else
                {
                    // The typed name is copied into the info before serializing, so the saved file
                    // carries the name that FindByName matches on later loads.
                    this.layoutInfo.Name = this.LayoutName;
                    bool saved;
                    if (!string.IsNullOrEmpty(this.fileName))
                    {
                        saved = this.SaveLayout(this.fileName, this.layoutInfo, this.viewportEntities, this.layerEntities, this.entities);
                    }
                    else
                    {
                        saved = this.SaveLayout(this.layoutInfo, this.viewportEntities, this.layerEntities, this.entities);
                    }
                    // The write is closed and the lock released whether or not the save succeeded,
                    // before any error is shown.
                    if (this.SharingModeChecked)
                    {
                        ValleLia.Application.SharingSettings.WriteEndDocument();
                        ValleLia.Application.SharingSettings.UnlockDocument();
                    }
                    // A failed save shows an error and keeps the dialog open, so the user can
                    // retry.
                    if (!saved)
                    {
                        ValleLia.Application.MessageBox.ShowError("レイアウトを保存できませんでした。", this.Text);
                        e.Cancel = true;
                    }
                }
            }
        }

        private bool IsTrueName()
        {
            // Cleared on each call, so a replacement target from an earlier attempt is not reused
            // under a different name.
            this.fileName = null;
            LayoutInfo layoutInfo = this.layoutInfos.FindByName(this.nameTextBox.Text);
            bool result;
            if (layoutInfo != null)
            {
                // No is the default button, so pressing Enter keeps the existing layout and
                // returns false.
                bool replaceConfirmed = ValleLia.Application.MessageBox.Show(string.Format("‘{0}’は既に存在します。\n置き換えますか？", this.nameTextBox.Text), this.Text, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation, System.Windows.Forms.MessageBoxDefaultButton.Button2) == System.Windows.Forms.DialogResult.Yes;
                if (replaceConfirmed)
                {
                    this.fileName = layoutInfo.FileName;
                    result = true;
                    return result;
                }
                result = false;
            }
            else
            {
                result = true;
            }
            return result;
        }

        private bool LoadFile()
        {
            string text;
            // The base path is joined directly with "Layouts\", so it must already end in a
            // directory separator.
            if (this.SharingModeChecked)
            {
                text = ValleLia.Application.SharingSettings.FullPathDocument;
                // If the read cannot start, false is returned before anything is loaded and
                // ReadEndDocument is not called.
                if (!ValleLia.Application.SharingSettings.ReadStartDocument())
                {
                    return false;
                }
            }
            else
            {
                text = ValleLia.Application.Directories.LocalDataFiles;
            }
            string fileName = text + "Layouts\\";
            // Each call replaces the whole list, so it reflects the folder's contents at the time
            // of this OK attempt.
            LayoutInfos layoutInfos = new LayoutInfos();
            this.layoutInfos = layoutInfos;
            layoutInfos.Load(fileName);

            if (this.SharingModeChecked)
            {
                ValleLia.Application.SharingSettings.ReadEndDocument();
            }
            return true;
        }

        /// <summary>
        /// 全てを作ってファイルに保存する
        /// </summary>
        private bool SaveLayout(string filename, LayoutInfo info, DbEntities viewportEntities, DbEntities layerEntities, DbEntities entities)
        {
            // Writes four objects one after another into a single stream, so a reader must
            // deserialize them in the same order: info, viewports, layers, entities.
            // FileMode.Create truncates an existing file, so a replaced layout is fully
            // overwritten. Any exception makes the method return false.
            bool result;
            try
            {
                System.IO.FileStream fileStream = new System.IO.FileStream(filename, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                BinaryFormatter binaryFormatter = new BinaryFormatter();
                binaryFormatter.Serialize(fileStream, info);
                binaryFormatter.Serialize(fileStream, viewportEntities);
                binaryFormatter.Serialize(fileStream, layerEntities);
                binaryFormatter.Serialize(fileStream, entities);
                fileStream.Close();
                result = true;
            }
            catch (System.Exception)
            {
                result = false;
            }
            return result;
        }

        /// <summary>
        /// Creates the Layouts folder if needed, and returns false if that fails. It then takes the
        /// first free name starting at layout1.dat; e.g. with layout1.dat and layout2.dat present
        /// it writes layout3.dat.
        /// </summary>
        private bool SaveLayout(LayoutInfo info, DbEntities viewportEntities, DbEntities layerEntities, DbEntities entities)
        {
            string text;
            if (this.SharingModeChecked)
            {
                text = ValleLia.Application.SharingSettings.FullPathDocument;
            }
            else
            {
                text = ValleLia.Application.Directories.LocalDataFiles;
            }
            try
            {
                System.IO.Directory.CreateDirectory(text + "Layouts\\");
            }
            catch (System.Exception)
            {
                return false;
            }
            int fileNumber = 0;
            string fileName;
            do
            {
                fileNumber++;
                fileName = text + "Layouts\\layout" + fileNumber.ToString() + ".dat";
            }
            while (System.IO.File.Exists(fileName));
            return this.SaveLayout(fileName, info, viewportEntities, layerEntities, entities);
        }

        private void pictureBox_SizeChanged(object sender, System.EventArgs e) => this.CreateImage();

        /// <summary>
        /// Fires for both buttons, so one toggle runs it twice. Choosing sharing while the shared
        /// folder is unavailable shows an error and forces local mode. That assignment re-enters
        /// this handler, which then sees local mode. The label is updated only when the state
        /// differs from the last synced one.
        /// </summary>
        private void radioButtonData_CheckedChanged(object sender, EventArgs e)
        {
            if (this.SharingModeChecked && !ValleLia.Application.SharingSettings.EnabledSharingDocument)
            {
                ValleLia.Application.MessageBox.ShowError("共有の設定で指定したフォルダがみつかりません。\nローカルに切り替わります。", "共有の設定");
                this.SharingModeChecked = false;
            }
            bool sharingModeNewDocument = this.sharingModeNewDocument;
            if (sharingModeNewDocument != this.SharingModeChecked)
            {
                this.labelSharingPath.Visible = this.SharingModeChecked;
                this.sharingModeNewDocument = this.SharingModeChecked;
            }
        }
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // With disposing true, the designer components are released first, and the finally
            // block makes sure the base form is disposed even if that throws. The finalizer path
            // only calls the base.
            if (disposing)
            {
                try
                {
                    this.DisposeComponents();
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
    }
}
