/*
 * Lets the user pick root folders for shared document, library and parts data, and on OK prepares
 * a shared subfolder under each chosen root. GetSubstring cuts every path back to its root,
 * whether it is read through a Path property or chosen with a browse button, so picking the shared
 * subfolder itself still yields the root. When the dialog closes with OK, the closing handler
 * creates each missing subfolder, fills it with default files and checks it. Any failure shows an
 * error and cancels the close, so the user can correct the path.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using MessageBox = ValleLia.Application.MessageBox;
using Label = System.Windows.Forms.Label;
using SystemColors = System.Drawing.SystemColors;

namespace ValleLia.Forms;

public class SharingSettingsDialog : Form, IMoveFocusByEnterKey, IHelpTopic
{
    private Button okButton;

    private Button cancelButton;

    private Label label1;

    private Label label2;

    private Label label3;

    private FlatButton buttonDocument;

    private FlatButton buttonLibrary;

    private FlatButton buttonParts;

    private Forms.Controls.ValueBox textBoxDocument;

    private Forms.Controls.ValueBox textBoxLibrary;

    private Forms.Controls.ValueBox textBoxParts;

    private Label label5;

    private Label label6;

    private IContainer components;

    /// <summary>
    /// The getter returns the normalized root while the setter stores the text as given, so a path
    /// set with a trailing backslash reads back without it.
    /// </summary>
    public string PathDocument
    {
        get
        {
            var result = GetSubstring(this.textBoxDocument.Text);
            GC.KeepAlive(this);
            return result;
        }
        set
        {
            this.textBoxDocument.Text = value;
            GC.KeepAlive(this);
        }
    }

    public string PathLibrary
    {
        get
        {
            var result = GetSubstring(this.textBoxLibrary.Text);
            GC.KeepAlive(this);
            return result;
        }
        set
        {
            this.textBoxLibrary.Text = value;
            GC.KeepAlive(this);
        }
    }

    public string PathParts
    {
        get
        {
            var result = GetSubstring(this.textBoxParts.Text);
            GC.KeepAlive(this);
            return result;
        }
        set
        {
            this.textBoxParts.Text = value;
            GC.KeepAlive(this);
        }
    }

    public SharingSettingsDialog()
    {
        var constructed = false;
        try
        {
            this.InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
            // The minimum is fixed to the designed size and the maximum height to the current
            // height, so the dialog can only widen, up to 1280 pixels scaled for the screen DPI.
            this.MinimumSize = this.Size;
            this.MaximumSize = new Size(DpiHelper.ToDevice(1280), this.Height);
            GC.KeepAlive(this);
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

    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(SharingSettingsDialog));
        this.okButton = new Button();
        this.cancelButton = new Button();
        this.label1 = new Label();
        this.label2 = new Label();
        this.label3 = new Label();
        this.buttonDocument = new FlatButton();
        this.buttonLibrary = new FlatButton();
        this.buttonParts = new FlatButton();
        this.textBoxDocument = new Forms.Controls.ValueBox();
        this.textBoxLibrary = new Forms.Controls.ValueBox();
        this.textBoxParts = new Forms.Controls.ValueBox();
        this.label5 = new Label();
        this.label6 = new Label();
        this.SuspendLayout();
        resources.ApplyResources(this.okButton, "okButton");
        this.okButton.DialogResult = DialogResult.OK;
        this.okButton.Name = "okButton";
        this.okButton.UseVisualStyleBackColor = true;
        resources.ApplyResources(this.cancelButton, "cancelButton");
        this.cancelButton.DialogResult = DialogResult.Cancel;
        this.cancelButton.Name = "cancelButton";
        this.cancelButton.UseVisualStyleBackColor = true;
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        resources.ApplyResources(this.label3, "label3");
        this.label3.Name = "label3";
        resources.ApplyResources(this.buttonDocument, "buttonDocument");
        this.buttonDocument.FlatStyle = false;
        this.buttonDocument.Name = "buttonDocument";
        this.buttonDocument.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
        this.buttonDocument.ButtonClick += this.buttonDocument_Click;
        resources.ApplyResources(this.buttonLibrary, "buttonLibrary");
        this.buttonLibrary.FlatStyle = false;
        this.buttonLibrary.Name = "buttonLibrary";
        this.buttonLibrary.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
        this.buttonLibrary.ButtonClick += this.buttonLibrary_Click;
        resources.ApplyResources(this.buttonParts, "buttonParts");
        this.buttonParts.FlatStyle = false;
        this.buttonParts.Name = "buttonParts";
        this.buttonParts.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
        this.buttonParts.ButtonClick += this.buttonParts_Click;
        resources.ApplyResources(this.textBoxDocument, "textBoxDocument");
        this.textBoxDocument.Name = "textBoxDocument";
        resources.ApplyResources(this.textBoxLibrary, "textBoxLibrary");
        this.textBoxLibrary.Name = "textBoxLibrary";
        resources.ApplyResources(this.textBoxParts, "textBoxParts");
        this.textBoxParts.Name = "textBoxParts";
        resources.ApplyResources(this.label5, "label5");
        this.label5.Name = "label5";
        resources.ApplyResources(this.label6, "label6");
        this.label6.Name = "label6";
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Dpi;
        this.BackColor = SystemColors.Control;
        this.CancelButton = this.cancelButton;
        this.Controls.Add(this.textBoxParts);
        this.Controls.Add(this.textBoxLibrary);
        this.Controls.Add(this.textBoxDocument);
        this.Controls.Add(this.buttonParts);
        this.Controls.Add(this.buttonLibrary);
        this.Controls.Add(this.buttonDocument);
        this.Controls.Add(this.label3);
        this.Controls.Add(this.label2);
        this.Controls.Add(this.label6);
        this.Controls.Add(this.label5);
        this.Controls.Add(this.label1);
        this.Controls.Add(this.cancelButton);
        this.Controls.Add(this.okButton);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "SharingSettingsDialog";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.FormClosing += this.SharingSettingsDialog_FormClosing;
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            this.components?.Dispose();
        }

        base.Dispose(disposing);
    }

    /// <summary>
    /// Registers the three path boxes in group 0 for Enter-key focus movement, in the order
    /// document, library, parts.
    /// </summary>
    public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
    {
        list.Add(this.textBoxDocument, 0);
        list.Add(this.textBoxLibrary, 0);
        list.Add(this.textBoxParts, 0);
        GC.KeepAlive(this);
    }

    public virtual string GetHelpTopic()
    {
        return "Guide.SettingsShare";
    }

    /// <summary>
    /// Strips one trailing backslash, then strips in turn any trailing document, library and parts
    /// subfolder name, together with the one character before it, taken as the separator. For
    /// example, root\&lt;DirLibrary&gt;\ loses the backslash, fails the document check, then drops
    /// DirLibrary.Length + 1 characters to leave root. Each check runs on the already shortened
    /// value, so more than one name can be removed.
    /// </summary>
    private string GetSubstring(string value)
    {
        if (!string.IsNullOrEmpty(value) && value.EndsWith("\\"))
        {
            value = value.Substring(0, value.Length - 1);
        }

        if (!string.IsNullOrEmpty(value) && 
            value.EndsWith(Application.SharingSettings.DirDocument))
        {
            // Subtracting one more than the name length also removes the separator: a 30-character
            // path ending in a 6-character name keeps its first 23 characters.
            var documentDirLength = Application.SharingSettings.DirDocument.Length;
            value = value.Substring(0, value.Length - documentDirLength - 1);
        }

        if (!string.IsNullOrEmpty(value) && 
            value.EndsWith(Application.SharingSettings.DirLibrary))
        {
            var libraryDirLength = Application.SharingSettings.DirLibrary.Length;
            value = value.Substring(0, value.Length - libraryDirLength - 1);
        }

        if (!string.IsNullOrEmpty(value) && 
            value.EndsWith(Application.SharingSettings.DirParts))
        {
            var partsDirLength = Application.SharingSettings.DirParts.Length;
            value = value.Substring(0, value.Length - partsDirLength - 1);
        }

        GC.KeepAlive(this);
        return value;
    }

    /// <summary>
    /// Seeds the folder browser with the current text and, on OK, stores the normalized root, so
    /// choosing the shared subfolder itself records its parent.
    /// </summary>
    private void buttonDocument_Click(object sender, EventArgs e)
    {
        var selectFolderDialog = new SelectFolderDialog();
        selectFolderDialog.SelectedPath = this.textBoxDocument.Text;
        selectFolderDialog.Title = "フォルダを選択してください";
        if (selectFolderDialog.ShowDialog(this) == DialogResult.OK)
        {
            this.textBoxDocument.Text = GetSubstring(selectFolderDialog.SelectedPath);
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Follows the same flow as the document button, for the library path.
    /// </summary>
    private void buttonLibrary_Click(object sender, EventArgs e)
    {
        var selectFolderDialog = new SelectFolderDialog();
        selectFolderDialog.SelectedPath = this.textBoxLibrary.Text;
        selectFolderDialog.Title = "フォルダを選択してください";
        if (selectFolderDialog.ShowDialog(this) == DialogResult.OK)
        {
            this.textBoxLibrary.Text = GetSubstring(selectFolderDialog.SelectedPath);
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Follows the same flow as the document button, for the parts path.
    /// </summary>
    private void buttonParts_Click(object sender, EventArgs e)
    {
        var selectFolderDialog = new SelectFolderDialog();
        selectFolderDialog.SelectedPath = this.textBoxParts.Text;
        selectFolderDialog.Title = "フォルダを選択してください";
        if (selectFolderDialog.ShowDialog(this) == DialogResult.OK)
        {
            this.textBoxParts.Text = GetSubstring(selectFolderDialog.SelectedPath);
        }

        GC.KeepAlive(this);
    }

    /// <summary>
    /// Checks run only when the dialog closes with OK; Cancel, Escape and the close box close
    /// without touching the disk. The document, library and parts roots are handled in that order,
    /// each in its own try. The first failure cancels the close and returns, so later roots are not
    /// processed. An empty path skips its block, leaving that kind of data unshared.
    /// </summary>
    private void SharingSettingsDialog_FormClosing(object sender,
        FormClosingEventArgs e)
    {
        if (this.DialogResult == DialogResult.OK)
        {
            try
            {
                // Work happens only when the shared subfolder is missing. An existing subfolder is
                // accepted without copying or checking, which also covers a retry after an earlier
                // partial success.
                if (Directory.Exists(this.PathDocument))
                {
                    var text = this.PathDocument + "\\" + Application.SharingSettings.DirDocument;
                    if (!Directory.Exists(text))
                    {
                        text = this.PathDocument + "\\" + Application.SharingSettings.DirDocument;
                        Directory.CreateDirectory(this.PathDocument + "\\" + Application.SharingSettings.DirDocument);
                        var defaultLocalDataFiles = Directories.DefaultLocalDataFiles;
                        Directories.DirectoryCopy(defaultLocalDataFiles + "Frames",
                            text + "\\Frames", true);
                        Directories.DirectoryCopy(defaultLocalDataFiles + "Layouts",
                            text + "\\Layouts", true);
                        var stringCollection = new Tools.StringCollection
                            {
                                "LayerInfos.dat",
                                "LayoutCreateInfos.dat",
                                "PartsSubSetInfos.dat",
                                "PurposeInfos.dat",
                                "CustomPatterns.xml",
                                "DifferentConnections.xml"
                            };
                        // Clears the read-only flag on each copied file so the shared copies stay
                        // writable even if the defaults are read-only.
                        foreach (string fileName in stringCollection)
                        {
                            File.Copy(defaultLocalDataFiles + fileName, text + "\\" + fileName, true);
                            var fileInfo = new FileInfo(text + "\\" + fileName);
                            if (fileInfo != null)
                            {
                                fileInfo.IsReadOnly = false;
                            }
                        }

                        // The folder is rejected when the read/write check fails or no .dat file
                        // arrived from the copy, and e.Cancel keeps the dialog open for another
                        // path. The subfolder already created stays on disk.
                        var files = Directory.GetFiles(text, "*.dat");
                        if (!Application.SharingSettings.CheckReadWriteDirectory(text) ||
                            files == null ||
                            files.Length == 0)
                        {
                            var caption = "共有の設定";
                            MessageBox.ShowError(
                                "指定されているフォルダは、共有フォルダとして使用できない可能性があります。\n" +
                                this.textBoxDocument.Text, caption);
                            e.Cancel = true;
                            return;
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(this.PathDocument))
                {
                    var caption2 = "共有の設定";
                    MessageBox.ShowError("指定されているフォルダが見つかりませんでした。\n" + this.textBoxDocument.Text,
                        caption2);
                    e.Cancel = true;
                    return;
                }
            }
            catch (Exception ex)
            {
                var caption3 = "共有の設定";
                var documentMessage = "共有フォルダの作成に失敗しました。\n" + this.textBoxDocument.Text + "\n\n" +
                            ex.Message;
                MessageBox.ShowError(documentMessage, caption3);
                e.Cancel = true;
                return;
            }

            try
            {
                // The library block follows the same steps as the document block but copies the
                // library folders and LibraryPanel.dat.
                if (Directory.Exists(this.PathLibrary))
                {
                    var libraryPath = this.PathLibrary + "\\" + Application.SharingSettings.DirLibrary;
                    if (!Directory.Exists(libraryPath))
                    {
                        libraryPath = this.PathLibrary + "\\" + Application.SharingSettings.DirLibrary;
                        Directory.CreateDirectory(this.PathLibrary + "\\" + Application.SharingSettings.DirLibrary);
                        var defaultLocalDataFiles2 = Directories.DefaultLocalDataFiles;
                        Directories.DirectoryCopy(defaultLocalDataFiles2 + "LibraryFiles",
                            libraryPath + "\\LibraryFiles", true);
                        Directories.DirectoryCopy(defaultLocalDataFiles2 + "LibraryImages",
                            libraryPath + "\\LibraryImages", true);
                        // LibraryPanel.dat is copied on its own and made writable, like the
                        // document data files.
                        File.Copy(defaultLocalDataFiles2 + "LibraryPanel.dat",
                            libraryPath + "\\LibraryPanel.dat", true);
                        var fileInfo2 = new FileInfo(libraryPath + "\\LibraryPanel.dat");
                        if (fileInfo2 != null)
                        {
                            fileInfo2.IsReadOnly = false;
                        }

                        var files2 = Directory.GetFiles(libraryPath, "*.dat");
                        if (!Application.SharingSettings.CheckReadWriteDirectory(libraryPath) ||
                            files2 == null ||
                            files2.Length == 0)
                        {
                            var caption4 = "共有の設定";
                            MessageBox.ShowError(
                                "指定されているフォルダは、共有フォルダとして使用できない可能性があります。\n" +
                                this.textBoxLibrary.Text, caption4);
                            e.Cancel = true;
                            GC.KeepAlive(this);
                            return;
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(this.PathLibrary))
                {
                    var caption5 = "共有の設定";
                    MessageBox.ShowError(
                        "指定されているフォルダが見つかりませんでした。\n" + this.textBoxLibrary.Text, caption5);
                    e.Cancel = true;
                    GC.KeepAlive(this);
                    return;
                }
            }
            catch (Exception ex2)
            {
                var caption6 = "共有の設定";
                var libraryMessage = "共有フォルダの作成に失敗しました。\n" + this.textBoxLibrary.Text +
                            "\n\n" + ex2.Message;
                MessageBox.ShowError(libraryMessage, caption6);
                e.Cancel = true;
                GC.KeepAlive(this);
                return;
            }

            try
            {
                if (Directory.Exists(this.PathParts))
                {
                    var partsPath = this.PathParts + "\\" + Application.SharingSettings.DirParts;
                    if (!Directory.Exists(partsPath))
                    {
                        partsPath = this.PathParts + "\\" + Application.SharingSettings.DirParts;
                        Directory.CreateDirectory(this.PathParts + "\\" + Application.SharingSettings.DirParts);
                        // Parts defaults are copied straight into the subfolder from the program's
                        // default parts folder, and the check looks for .xml files instead of
                        // .dat.
                        Directories.DirectoryCopy(Directories.Parts.ProgramDefault, partsPath, true);
                        var files3 = Directory.GetFiles(partsPath, "*.xml");
                        if (!Application.SharingSettings.CheckReadWriteDirectory(partsPath) ||
                            files3 == null ||
                            files3.Length == 0)
                        {
                            var caption7 = "共有の設定";
                            MessageBox.ShowError(
                                "指定されているフォルダは、共有フォルダとして使用できない可能性があります。\n" +
                                this.textBoxParts.Text, caption7);
                            e.Cancel = true;
                            return;
                        }
                    }
                }
                else if (!string.IsNullOrEmpty(this.PathParts))
                {
                    var caption8 = "共有の設定";
                    MessageBox.ShowError("指定されているフォルダが見つかりませんでした。\n" + this.textBoxParts.Text,
                        caption8);
                    e.Cancel = true;
                    return;
                }
            }
            catch (Exception ex3)
            {
                var caption9 = "共有の設定";
                var partsMessage = "共有フォルダの作成に失敗しました。\n" + this.textBoxParts.Text + "\n\n" +
                            ex3.Message;
                MessageBox.ShowError(partsMessage, caption9);
                e.Cancel = true;
                return;
            }

            GC.KeepAlive(this);
        }
    }
}
