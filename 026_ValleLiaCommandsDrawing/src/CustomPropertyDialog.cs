/*
 * Hosts an OptionCustomPropertyPanel that is built in code and passes nearly every public call and
 * menu action through to it. The constructor lays out the designer controls first, then places the
 * panel and subscribes to its DataCountChanged event, which keeps the save menu items in step with
 * the panel's data. Callers exchange settings through LoadSettings, SaveSettings and GetSettings,
 * and the panel is told when the form is shown and when it is closing. The import drop-down button
 * opens a context menu, and each of its six items calls one panel import or export method.
 */
namespace ValleLia.Commands.Drawing
{
    using static ValleLia.Application;
    using ValleLia.Forms.Controls;
    using ValleLia.Tools;
    using System;
    using System.Collections.Generic;
    using System.Collections.Specialized;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;
    using ContextMenuStrip = System.Windows.Forms.ContextMenuStrip;
    using StringCollection = System.Collections.Specialized.StringCollection;
    using ToolStripMenuItem = System.Windows.Forms.ToolStripMenuItem;
    using ToolStripSeparator = System.Windows.Forms.ToolStripSeparator;

    public class CustomPropertyDialog : Form, IHelpTopic
    {
        private Button buttonCancel;
        private Button buttonOK;
        private OptionCustomPropertyPanel panel;
        public bool SpuitMultiple = false;
        private ContextMenuStrip contextMenuStripSetting;
        private ToolStripMenuItem toolStripMenuItemLoadInit;
        private ToolStripMenuItem toolStripMenuItemSaveInit;
        private ToolStripSeparator toolStripSeparator1;
        private ToolStripMenuItem toolStripMenuItemLoadFile;
        private ToolStripMenuItem toolStripMenuItemSaveFile;
        private FlatButton flatButtonImport;
        private Panel panelDummy;
        private IContainer components;
        private ToolStripMenuItem toolStripMenuItemLoadCombi;
        private ToolStripMenuItem toolStripMenuItemSaveCombi;
        private ToolStripSeparator toolStripSeparator2;

        public CustomPropertyDialog(LoadedExternalPropertyNames loadedExternalPropertyNames, StringCollection zoneCategories)
        {
            // If any step after InitializeComponent throws, the partly built form and its
            // components are disposed before the exception is rethrown, so the caller never
            // receives a half-made dialog.
            try
            {
                this.InitializeComponent();
                DpiHelper.SetupDefaultFont(this);
                this.panel = new OptionCustomPropertyPanel();
                this.panel.LoadedExternalPropertyNames = loadedExternalPropertyNames;
                this.panel.ZoneCategories = zoneCategories;
                this.panel.SpuitEnable = true;
                this.Controls.Add(this.panel);
                // The panel is built in code, so it takes its position and size from panelDummy, which
                // exists only to mark where the panel goes in the designer layout.
                Point location = this.panelDummy.Location;
                this.panel.Location = location;
                this.panel.Size = this.panelDummy.Size;
                // Anchoring on all four sides makes the panel resize with the dialog; panelDummy's
                // bounds only set where it starts.
                this.panel.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
                this.panel.TabIndex = 0;
                this.panel.DataCountChanged += new EventHandler(this.OnDataCountChanged);
                // GC.KeepAlive(this) keeps the form reachable until this point; the same call ends
                // most members below.
                GC.KeepAlive(this);
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Text, positions and sizes come from the resource file. The order of the AddRange array
        /// sets the menu order: file items, a separator, init items, a separator, then combi items.
        /// buttonCancel is also the form's CancelButton, so Escape closes the dialog with
        /// DialogResult.Cancel, while buttonOK closes it with DialogResult.OK.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(CustomPropertyDialog));
            this.buttonCancel = new Button();
            this.buttonOK = new Button();
            this.contextMenuStripSetting = new ContextMenuStrip(this.components);
            this.toolStripMenuItemLoadFile = new ToolStripMenuItem();
            this.toolStripMenuItemSaveFile = new ToolStripMenuItem();
            this.toolStripSeparator1 = new ToolStripSeparator();
            this.toolStripMenuItemLoadInit = new ToolStripMenuItem();
            this.toolStripMenuItemSaveInit = new ToolStripMenuItem();
            this.toolStripSeparator2 = new ToolStripSeparator();
            this.toolStripMenuItemLoadCombi = new ToolStripMenuItem();
            this.toolStripMenuItemSaveCombi = new ToolStripMenuItem();
            this.flatButtonImport = new FlatButton();
            this.panelDummy = new Panel();
            this.contextMenuStripSetting.SuspendLayout();
            base.SuspendLayout();
            resources.ApplyResources(this.buttonCancel, "buttonCancel");
            this.buttonCancel.DialogResult = DialogResult.Cancel;
            this.buttonCancel.Name = "buttonCancel";
            this.buttonCancel.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.buttonOK, "buttonOK");
            this.buttonOK.DialogResult = DialogResult.OK;
            this.buttonOK.Name = "buttonOK";
            this.buttonOK.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.contextMenuStripSetting, "contextMenuStripSetting");
            this.contextMenuStripSetting.Items.AddRange(new ToolStripItem[] { this.toolStripMenuItemLoadFile, this.toolStripMenuItemSaveFile, this.toolStripSeparator1, this.toolStripMenuItemLoadInit, this.toolStripMenuItemSaveInit, this.toolStripSeparator2, this.toolStripMenuItemLoadCombi, this.toolStripMenuItemSaveCombi });
            this.contextMenuStripSetting.Name = "contextMenuStrip1";
            resources.ApplyResources(this.toolStripMenuItemLoadFile, "toolStripMenuItemLoadFile");
            this.toolStripMenuItemLoadFile.Name = "toolStripMenuItemLoadFile";
            this.toolStripMenuItemLoadFile.Click += new EventHandler(this.ToolStripMenuItemLoadFile_Click);
            resources.ApplyResources(this.toolStripMenuItemSaveFile, "toolStripMenuItemSaveFile");
            this.toolStripMenuItemSaveFile.Name = "toolStripMenuItemSaveFile";
            this.toolStripMenuItemSaveFile.Click += new EventHandler(this.ToolStripMenuItemSaveFile_Click);
            resources.ApplyResources(this.toolStripSeparator1, "toolStripSeparator1");
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            resources.ApplyResources(this.toolStripMenuItemLoadInit, "toolStripMenuItemLoadInit");
            this.toolStripMenuItemLoadInit.Name = "toolStripMenuItemLoadInit";
            this.toolStripMenuItemLoadInit.Click += new EventHandler(this.ToolStripMenuItemLoadInit_Click);
            resources.ApplyResources(this.toolStripMenuItemSaveInit, "toolStripMenuItemSaveInit");
            this.toolStripMenuItemSaveInit.Name = "toolStripMenuItemSaveInit";
            this.toolStripMenuItemSaveInit.Click += new EventHandler(this.ToolStripMenuItemSaveInit_Click);
            resources.ApplyResources(this.toolStripSeparator2, "toolStripSeparator2");
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            resources.ApplyResources(this.toolStripMenuItemLoadCombi, "toolStripMenuItemLoadCombi");
            this.toolStripMenuItemLoadCombi.Name = "toolStripMenuItemLoadCombi";
            this.toolStripMenuItemLoadCombi.Click += new EventHandler(this.ToolStripMenuItemLoadCombi_Click);
            resources.ApplyResources(this.toolStripMenuItemSaveCombi, "toolStripMenuItemSaveCombi");
            this.toolStripMenuItemSaveCombi.Name = "toolStripMenuItemSaveCombi";
            this.toolStripMenuItemSaveCombi.Click += new EventHandler(this.ToolStripMenuItemSaveCombi_Click);
            resources.ApplyResources(this.flatButtonImport, "flatButtonImport");
            this.flatButtonImport.DropDownButton = true;
            this.flatButtonImport.FlatStyle = false;
            this.flatButtonImport.Name = "flatButtonImport";
            this.flatButtonImport.TextHorizontalAlignment = FlatButton.TextAlignment.Right;
            this.flatButtonImport.ButtonClick += new EventHandler(this.FlatButtonImport_ButtonClick);
            resources.ApplyResources(this.panelDummy, "panelDummy");
            this.panelDummy.Name = "panelDummy";
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            base.CancelButton = this.buttonCancel;
            base.Controls.Add(this.panelDummy);
            base.Controls.Add(this.flatButtonImport);
            base.Controls.Add(this.buttonCancel);
            base.Controls.Add(this.buttonOK);
            base.MaximizeBox = false;
            base.MinimizeBox = false;
            base.Name = "CustomPropertyDialog";
            base.ShowIcon = false;
            base.ShowInTaskbar = false;
            base.Load += new EventHandler(this.CustomPropertyDialog_Load);
            this.contextMenuStripSetting.ResumeLayout(false);
            base.ResumeLayout(false);
        }

        public bool IsChangeValue =>
            this.panel.IsChangeValue;

        public string SelectedCategoryName
        {
            get
            {
                string selectedCategoryName = this.panel.SelectedCategoryName;
                GC.KeepAlive(this);
                return selectedCategoryName;
            }
            set
            {
                this.panel.SelectedCategoryName = value;
                GC.KeepAlive(this);
            }
        }

        public List<Tuple<string, string>> GetOldNameList()
        {
            List<Tuple<string, string>> oldNameList = this.panel.GetOldNameList();
            GC.KeepAlive(this);
            return oldNameList;
        }

        public void LoadSettings(CustomPropertySettings settings)
        {
            this.panel.LoadSettings(settings);
            GC.KeepAlive(this);
        }

        public void SaveSettings(CustomPropertySettings settings)
        {
            this.panel.SaveSettings(settings);
            GC.KeepAlive(this);
        }

        public CustomPropertySettings GetSettings()
        {
            CustomPropertySettings settings = this.panel.GetSettings();
            GC.KeepAlive(this);
            return settings;
        }

        public void SpuitedProperty(IEnumerable<string> propertyIDs)
        {
            this.panel.SpuitedProperty(propertyIDs);
            GC.KeepAlive(this);
        }

        public virtual string GetHelpTopic() => 
            "Cmd.Drawing.CustomPropertyCreate.Edit";

        /// <summary>
        /// Only the save-file and save-init items are toggled; the load items and save-combi are
        /// never disabled here. For example, a panel with no data gives IsExistData false, and both
        /// save items turn grey until DataCountChanged reports data.
        /// </summary>
        private void ChangeEnableButton()
        {
            bool isExistData = this.panel.IsExistData;
            this.toolStripMenuItemSaveFile.Enabled = isExistData;
            this.toolStripMenuItemSaveInit.Enabled = isExistData;
            GC.KeepAlive(this);
        }

        private void OnDataCountChanged(object sender, EventArgs e)
        {
            this.ChangeEnableButton();
        }

        protected override void OnShown(EventArgs e)
        {
            this.panel.OwnerFormShown();
            GC.KeepAlive(this);
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // The panel receives the closing arguments along with whether the dialog is ending
            // with OK. This lets it tell an accepted close apart from Cancel, Escape or the close
            // box.
            this.panel.OwnerFormClosing(e, base.DialogResult == DialogResult.OK);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Runs once before the form is first shown, so the save items already match the panel's
        /// starting data before any DataCountChanged event arrives.
        /// </summary>
        private void CustomPropertyDialog_Load(object sender, EventArgs e)
        {
            this.ChangeEnableButton();
        }

        private void FlatButtonImport_ButtonClick(object sender, EventArgs e)
        {
            FlatButton flatButton = this.flatButtonImport as FlatButton;
            // An offset of x = 0 and y = the button's height puts the menu's top-left corner at
            // the button's bottom-left. The menu therefore drops down directly below the button.
            this.contextMenuStripSetting.Show(flatButton, 0, this.flatButtonImport.Height);
            GC.KeepAlive(this);
        }

        private void ToolStripMenuItemLoadFile_Click(object sender, EventArgs e)
        {
            this.panel.ImportExternalFile();
            GC.KeepAlive(this);
        }

        private void ToolStripMenuItemSaveFile_Click(object sender, EventArgs e)
        {
            this.panel.ExportExternalFile();
            GC.KeepAlive(this);
        }

        private void ToolStripMenuItemLoadInit_Click(object sender, EventArgs e)
        {
            this.panel.ImportInitFile();
            GC.KeepAlive(this);
        }

        private void ToolStripMenuItemSaveInit_Click(object sender, EventArgs e)
        {
            this.panel.ExportInitFile();
            GC.KeepAlive(this);
        }

        private void ToolStripMenuItemLoadCombi_Click(object sender, EventArgs e)
        {
            this.panel.ImportCombiFile();
            GC.KeepAlive(this);
        }

        private void ToolStripMenuItemSaveCombi_Click(object sender, EventArgs e)
        {
            this.panel.ExportCombiFile();
            GC.KeepAlive(this);
        }

        /// <summary>
        /// The context menu was created with this.components, so disposing the components also
        /// disposes the menu. Because base.Dispose sits in a finally block, it still runs if
        /// disposing the components throws.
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
    }
}
