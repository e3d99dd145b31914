/*
 * Lets the user pick a classification and then either one title with an optional unit or a bulk
 * list of titles, and hands the choice out as Content records. Selecting a classification rebuilds
 * bulkContents from that classification's titles, overlays bulk settings saved for it, refills the
 * title dropdown and raises ClassificationChanged. GetContents returns the bulk list or one record
 * built from the single-mode boxes. AcquireParameters and UpdateParameters move the mode and
 * single-mode values through the settings provider, while bulk entries are saved under
 * classification-specific keys only when the bulk dialog is confirmed.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.General
{
    public class RoomSpecificationTextCreateContentPanel : UserControl, ICommandChildPanel
    {
        private ValueBox classificationValueBox;
        private RadioButton singleRadioButton;
        private FlatButton bulkSettingButton;
        private RadioButton bulkRadioButton;
        private ValueBox titleValueBox;
        private ValueBox unitValueBox;
        private CheckBox unitCheckBox;
        private System.ComponentModel.Container components = null;

        private RoomSpecificationSettings roomSpecificationSettings;
        private SettingsProvider databaseSettings;
        /// <summary>
        /// One entry per title of the current classification, in the order the setting lists them;
        /// it is replaced on each classification change and on dialog OK, and it feeds the title
        /// dropdown.
        /// </summary>
        private List<Content> bulkContents;

        public RoomSpecificationTextCreateContentPanel(RoomSpecificationSettings roomSpecificationSettings, SettingsProvider databaseSettings)
        {
            InitializeComponent();
            this.roomSpecificationSettings = roomSpecificationSettings;
            this.databaseSettings = databaseSettings;

            DpiHelper.SetupDefaultFont(this);
            this.Text = "記入内容";

            // 分類名、分類値を設定
            this.classificationValueBox.Items.AddRange(roomSpecificationSettings.GetAllClassifications());
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Both radio buttons share this control as parent, so checking bulkRadioButton unchecks
        /// singleRadioButton and fires SingleRadioButton_CheckedChanged; that is why only the
        /// single button has a handler.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSpecificationTextCreateContentPanel));
            this.classificationValueBox = new ValueBox();
            this.singleRadioButton = new RadioButton();
            this.bulkSettingButton = new FlatButton();
            this.bulkRadioButton = new RadioButton();
            this.titleValueBox = new ValueBox();
            this.unitValueBox = new ValueBox();
            this.unitCheckBox = new CheckBox();
            this.SuspendLayout();
            //
            // classificationValueBox
            //
            resources.ApplyResources(this.classificationValueBox, "classificationValueBox");
            this.classificationValueBox.Name = "classificationValueBox";
            this.classificationValueBox.Style = ValueBoxStyle.DropDownList;
            this.classificationValueBox.SelectedIndexChanged += new EventHandler(this.ClassificationValueBox_SelectedIndexChanged);
            //
            // singleRadioButton
            //
            resources.ApplyResources(this.singleRadioButton, "singleRadioButton");
            this.singleRadioButton.Checked = true;
            this.singleRadioButton.Name = "singleRadioButton";
            this.singleRadioButton.TabStop = true;
            this.singleRadioButton.UseVisualStyleBackColor = true;
            this.singleRadioButton.CheckedChanged += new EventHandler(this.SingleRadioButton_CheckedChanged);
            //
            // bulkSettingButton
            //
            resources.ApplyResources(this.bulkSettingButton, "bulkSettingButton");
            this.bulkSettingButton.FlatStyle = false;
            this.bulkSettingButton.Name = "bulkSettingButton";
            this.bulkSettingButton.TextHorizontalAlignment = FlatButton.TextAlignment.Center;
            this.bulkSettingButton.ButtonClick += new EventHandler(this.BulkSettingButton_ButtonClick);
            //
            // bulkRadioButton
            //
            resources.ApplyResources(this.bulkRadioButton, "bulkRadioButton");
            this.bulkRadioButton.Name = "bulkRadioButton";
            this.bulkRadioButton.UseVisualStyleBackColor = true;
            //
            // titleValueBox
            //
            resources.ApplyResources(this.titleValueBox, "titleValueBox");
            this.titleValueBox.Name = "titleValueBox";
            this.titleValueBox.Style = ValueBoxStyle.DropDownList;
            //
            // unitValueBox
            //
            resources.ApplyResources(this.unitValueBox, "unitValueBox");
            this.unitValueBox.Name = "unitValueBox";
            //
            // unitCheckBox
            //
            resources.ApplyResources(this.unitCheckBox, "unitCheckBox");
            this.unitCheckBox.Checked = true;
            this.unitCheckBox.CheckState = CheckState.Checked;
            this.unitCheckBox.Name = "unitCheckBox";
            this.unitCheckBox.UseVisualStyleBackColor = true;
            this.unitCheckBox.CheckedChanged += new EventHandler(this.UnitCheckBox_CheckedChanged);
            //
            // RoomSpecificationTextCreateContentPanel
            //
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.unitCheckBox);
            this.Controls.Add(this.unitValueBox);
            this.Controls.Add(this.bulkRadioButton);
            this.Controls.Add(this.bulkSettingButton);
            this.Controls.Add(this.singleRadioButton);
            this.Controls.Add(this.titleValueBox);
            this.Controls.Add(this.classificationValueBox);
            this.Name = "RoomSpecificationTextCreateContentPanel";
            this.ResumeLayout(false);
        }

        public int ClassificationIndex
        {
            get
            {
                return this.classificationValueBox.SelectedIndex;
            }
            set
            {
                this.classificationValueBox.SelectedIndex = value;
            }
        }

        public String Classification
        {
            get
            {
                return this.classificationValueBox.Value;
            }
            set
            {
                this.classificationValueBox.Value = value;
            }
        }

        public String Title
        {
            get
            {
                return this.titleValueBox.Value;
            }
            set
            {
                this.titleValueBox.Value = value;
            }
        }

        public String Unit
        {
            get
            {
                return this.unitValueBox.Value;
            }
            set
            {
                this.unitValueBox.Value = value;
            }
        }

        /// <summary>
        /// True when the bulk radio button is checked; it has no setter and changes only through
        /// the radio buttons or AcquireParameters.
        /// </summary>
        public Boolean Bulk
        {
            get
            {
                return this.bulkRadioButton.Checked;
            }
        }

        public event EventHandler ClassificationChanged;

        /// <summary>
        /// Copies the delegate to a local before the null test so a handler removed in between
        /// cannot cause a null call; the sender is passed through unchanged.
        /// </summary>
        protected void OnClassificationChanged(object sender, EventArgs e)
        {
            EventHandler handler = this.ClassificationChanged;
            if (handler != null)
            {
                handler(sender, e);
            }
        }

        /// <summary>
        /// In bulk mode ToArray copies the list, but the Content objects inside are the same ones
        /// bulkContents holds. Single mode always yields exactly one record.
        /// </summary>
        public Content[] GetContents()
        {
            if (this.Bulk)
            {
                return this.bulkContents.ToArray();
            }
            else
            {
                List<Content> list = new List<Content>();

                // 単体
                Content content = new Content();
                content.Check = true;
                content.Title = this.Title;
                // With the unit box unchecked, any text in unitValueBox is dropped: title "X",
                // unit "m2", box cleared gives Unit null.
                content.Unit = this.unitCheckBox.Checked ? this.Unit : null;
                // Single-mode content always has Rectangle true, while bulk entries default to
                // false in LoadBulkContents.
                content.Rectangle = true;
                list.Add(content);

                // 配列を返却
                return list.ToArray();
            }
        }

        public virtual void AcquireParameters()
        {
            // モード
            this.bulkRadioButton.Checked = this.databaseSettings.GetBoolean("RoomSpecificationTextCreateContentPanel.Bulk", false);

            // 単体、室記号名
            string title = this.databaseSettings.GetString("RoomSpecificationTextCreateContentPanel.Single.Title", String.Empty);
            // The saved title is applied only if the dropdown already lists it, so a
            // classification must be selected (filling the list) before this runs.
            if (this.titleValueBox.Items.Contains(title)) this.Title = title;
            this.unitCheckBox.Checked = this.databaseSettings.GetBoolean("RoomSpecificationTextCreateContentPanel.Single.UnitChecked", false);
            // Set directly because assigning the same Checked value raises no CheckedChanged,
            // which would leave the unit box's enabled state unsynced.
            this.unitValueBox.Enabled = this.unitCheckBox.Checked;
            this.Unit = this.databaseSettings.GetString("RoomSpecificationTextCreateContentPanel.Single.Unit", String.Empty);
        }

        /// <summary>
        /// Writes the same four keys AcquireParameters reads; bulk entries are not written here but
        /// in SaveBulkContents.
        /// </summary>
        public virtual void UpdateParameters()
        {
            // モード
            this.databaseSettings.set_Boolean("RoomSpecificationTextCreateContentPanel.Bulk", this.bulkRadioButton.Checked);

            // 単体、室記号名
            this.databaseSettings.set_String("RoomSpecificationTextCreateContentPanel.Single.Title", this.Title);
            this.databaseSettings.set_Boolean("RoomSpecificationTextCreateContentPanel.Single.UnitChecked", this.unitCheckBox.Checked);
            this.databaseSettings.set_String("RoomSpecificationTextCreateContentPanel.Single.Unit", this.Unit);
        }

        /// <summary>
        /// Builds a fresh list with every title checked, no unit and no rectangle, then overlays
        /// saved entries matched by title. Saved titles no longer in the setting are ignored, and
        /// titles with no saved entry keep the defaults. A null setting leaves the list empty.
        /// </summary>
        void LoadBulkContents()
        {
            this.bulkContents = new List<Content>();

            // 分類に該当する文字列を読み込みつつ設定
            Dictionary<String, Content> dictionary = new Dictionary<string, Content>();
            RoomSpecificationSetting setting = this.roomSpecificationSettings.GetSetting(this.Classification);
            if (setting != null)
            {
                String[] strings = setting.GetAllTitles();
                for (int i = 0; i < strings.Length; i++)
                {
                    String title = strings[i];
                    Content content = new Content();
                    content.Check = true;
                    content.Title = title;
                    content.Unit = null;
                    content.Rectangle = false;
                    this.bulkContents.Add(content);
                    // The dictionary holds the same objects as the list, so the overlay below
                    // edits the list entries in place; with duplicate titles only the last one
                    // receives saved values.
                    dictionary[title] = content;
                }
            }

            // For classification "A" the head is
            // "RoomSpecificationTextCreateContentPanel.Bulk.Settings.A.", so entry 2's title key
            // is "...Settings.A.2.Title".
            string head = string.Format("{0}.{1}.", "RoomSpecificationTextCreateContentPanel.Bulk.Settings", this.Classification);
            // Count bounds the loop, so entries left over from an earlier, longer save are never
            // read.
            int count = this.databaseSettings.GetInt32(head + "Count", 0);
            for (int i = 0; i < count; i++)
            {
                String title = this.databaseSettings.GetString(head + i + ".Title", "");
                if (!String.IsNullOrEmpty(title))
                {
                    if (dictionary.ContainsKey(title))
                    {
                        Content content = dictionary[title];
                        content.Check = this.databaseSettings.GetBoolean(head + i + ".Check", true);
                        content.Unit = this.databaseSettings.GetString(head + i + ".Unit", null);
                        content.Rectangle = this.databaseSettings.GetBoolean(head + i + ".Rectangle", false);

                    }
                }
            }
        }

        /// <summary>
        /// Writes Count, then Check, Title, Unit and Rectangle for each index, using the same key
        /// scheme LoadBulkContents reads.
        /// </summary>
        void SaveBulkContents()
        {
            string head = string.Format("{0}.{1}.", "RoomSpecificationTextCreateContentPanel.Bulk.Settings", this.Classification);
            this.databaseSettings.set_Int32(head + "Count", this.bulkContents.Count);
            for (int i = 0; i < this.bulkContents.Count; i++)
            {
                Boolean check = this.bulkContents[i].Check;
                String title = this.bulkContents[i].Title;
                String unit = this.bulkContents[i].Unit;
                Boolean retangle = this.bulkContents[i].Rectangle;
                this.databaseSettings.set_Boolean(head + i + ".Check", check);
                this.databaseSettings.set_String(head + i + ".Title", title);
                this.databaseSettings.set_String(head + i + ".Unit", unit);
                this.databaseSettings.set_Boolean(head + i + ".Rectangle", retangle);
            }
        }

        /// <summary>
        /// The dropdown mirrors bulkContents in order, including entries whose Check is false.
        /// </summary>
        void ResetTitleValueBox()
        {
            this.titleValueBox.Items.Clear();
            foreach (Content content in this.bulkContents)
            {
                String title = content.Title;
                this.titleValueBox.Items.Add(title);
            }
        }

        private void SingleRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // 室記号名と「単位チェック」の使用可否
            this.titleValueBox.Enabled = this.singleRadioButton.Checked;
            this.unitCheckBox.Enabled = this.singleRadioButton.Checked;
            // The unit box is usable only when single mode is on and the unit checkbox is ticked.
            this.unitValueBox.Enabled = this.singleRadioButton.Checked && this.unitCheckBox.Checked;

            // 一括設定の使用可否
            this.bulkSettingButton.Enabled = !this.singleRadioButton.Checked;
        }

        /// <summary>
        /// Contents are loaded before the dropdown is reset because the reset reads bulkContents,
        /// and the event is raised last so listeners see the new titles.
        /// </summary>
        private void ClassificationValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // 一括用の文字を読み込み
            this.LoadBulkContents();

            // 室記号名を設定
            this.ResetTitleValueBox();
            if (this.titleValueBox.Items.Count > 0)
            {
                this.titleValueBox.SelectedIndex = 0;
            }
            else
            {
                // An empty title list, for example an unknown classification, leaves no title
                // selected.
                this.titleValueBox.SelectedIndex = -1;
            }

            // 分類値変更のイベント
            this.OnClassificationChanged(this, e);
        }

        /// <summary>
        /// Hands the current list to the dialog; on OK the dialog's list replaces it, the dropdown
        /// is refilled and the entries are saved under the current classification. Any other result
        /// leaves everything unchanged.
        /// </summary>
        private void BulkSettingButton_ButtonClick(object sender, EventArgs e)
        {
            // 記入文字一括設定ダイアログを表示する
            RoomSpecificationTextCreateContentBulkDialog dialog = new RoomSpecificationTextCreateContentBulkDialog();
            dialog.SetContents(this.bulkContents);
            if (ModalDialog.Show(dialog, "RoomSpecificationTextCreateContentBulkDialog") == DialogResult.OK)
            {
                this.bulkContents = dialog.GetContents();
                this.ResetTitleValueBox();
                this.SaveBulkContents();
            }
        }

        private void UnitCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            this.unitValueBox.Enabled = this.unitCheckBox.Checked;
        }




        /// <summary>
        /// A mutable record per text entry: Unit null means no unit, and Rectangle is true for
        /// single-mode content and false by default in bulk mode.
        /// </summary>
        public class Content
        {
            public Boolean Check;
            public String Title;
            public String Unit;
            public Boolean Rectangle;
        }
    }
}
