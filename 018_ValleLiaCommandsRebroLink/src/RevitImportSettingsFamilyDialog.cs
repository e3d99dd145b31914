/*
 * Lets the user choose the parts item or parts folder that a Revit MEP family type is mapped to,
 * or use an RGF family mapping when one exists for that family. The constructor builds the parts
 * panel, fills the language list and restores the saved size and the last category for the
 * family's Revit category. SetFamilySqueeze records the type name and property keys that later RGF
 * lookups use. Every category change goes through the PartsCategory setter. That setter syncs
 * buttons and radios, sets the sheet file type on the shared parts cache and rebuilds the tree,
 * guarded by the initializing flag. Closing with OK validates non-RGF choices, and every close
 * saves parameters.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

using ValleLia.Databases;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using RebroLinkForRevit.Documents;

namespace ValleLia.Commands.RebroLink
{
    // ファミリ配置のファミリダイアログ
    public class RevitImportSettingsFamilyDialog
        : Form
    {
        // command
        private Command command;

        // database
        private Database database;

        // partsCache
        private LoadPartsCache partsCache;

        // mepRgfMappings
        private RevitMEPRGFMappings mepRgfMappings;

        // revitFile
        private RevitFile revitFile;

        // mappingPartsPanel
        private MappingPartsPanel mappingPartsPanel;

        // mappingRGFPartsPanel
        private MappingRGFPartsPanel mappingRGFPartsPanel;

        // partsFolderInfos
        private Dictionary<string, MappingPartsPanel.PartsFolderInfo> partsFolderInfos;

        // propertyKeys
        private Dictionary<string, string> propertyKeys;

        // mepFamily
        private RevitMEPFamily mepFamily;

        // isEditMode
        private bool isEditMode;

        // typeName
        private string typeName;

        // useRgfMapping
        private bool useRgfMapping;

        // 初期化しています
        private bool initializing;

        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.PictureBox arrowPictureBox;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel rebroPartsPanel;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Label categoryNameLabel;
        private System.Windows.Forms.Label familyNameLabel;
        private System.Windows.Forms.Label typeNameLabel;
        private System.Windows.Forms.Label propertyKeysLabel;
        private FlatButton categoryPipeAccessoryButton;
        private FlatButton categoryDuctAccessoryButton;
        private FlatButton categoryMachineButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.Label label8;
        /// <summary>
        /// Holds language value list items, and stays empty unless SetLanguageComboBox fills it.
        /// The PartsCategory setter keeps it hidden while it is empty.
        /// </summary>
        private ComboBoxWithHeadline languageComboBox;
        /// <summary>
        /// Check-on-click toggle between the panel's chosen parts and the RGF family mapping.
        /// SetFamilySqueeze hides it when no mapping applies to this family.
        /// </summary>
        private FlatButton rgfButton;
        private System.Windows.Forms.RadioButton radioButtonDataSystemDesignSymbol;
        private System.Windows.Forms.RadioButton radioButtonDataUserDesignSymbol;
        private System.Windows.Forms.Panel panelPartsType;
        /// <summary>
        /// Turns user, maker and user-symbol choices into their shared variants. It is shown only
        /// for those categories, and only when shared parts are selected in the application's
        /// sharing settings.
        /// </summary>
        private System.Windows.Forms.CheckBox sharingCheckBox;
        private System.Windows.Forms.RadioButton radioButtonDataMaker;
        private System.Windows.Forms.RadioButton radioButtonDataSystem;
        private ValleLia.Forms.Controls.Label labelSharingPath;
        private System.Windows.Forms.RadioButton radioButtonDataUser;
        /// <summary>
        /// Docked over the same area as the parts panel and added first, so it sits in front of it
        /// when SetPartsTree makes it visible.
        /// </summary>
        private System.Windows.Forms.Label labelNothing;
        private System.ComponentModel.Container components;

        /// <summary>
        /// The first three values match the three category buttons. The rest refine the machine
        /// button through the data radio buttons and the sharing checkbox. The PartsCategory setter
        /// turns each value into a sheet file type on the parts cache, and the parameters store the
        /// chosen value by its name.
        /// </summary>
        public enum PartsCategories
        {
            PipeAccessory,              // 管継手
            DuctAccessory,              // ダクト継手
            Machine,                    // 機器
            UserPart,                   // 自社部材
            MakerPart,                  // メーカー部材
            SharingUserPart,            // 共有の自社部材
            SharingMakerPart,           // 共有のメーカー部材
            SystemDesignSymbol,         // システム記号
            UserDesignSymbol,           // ユーザ記号
            SharingUserDesignSymbol,    // 共有のユーザ記号
        }

        /// <summary>
        /// 構築
        /// </summary>
        /// <param name="command">Command</param>
        /// <param name="database">Database</param>
        /// <param name="partsCache">部材キャッシュ</param>
        /// <param name="mepRgfMappings">REVIT MEP 能動族配置マッピング</param>
        /// <param name="useRgfMapping">ファミリマッピングを使用するか</param>
        /// <param name="revitFile">RevitFile</param>
        /// <param name="mepFamily">RevitMEPファミリ</param>
        /// <param name="partsFolderInfos">ファミリ名フォルダ名</param>
        public RevitImportSettingsFamilyDialog(Command command, Database database, LoadPartsCache partsCache, RevitMEPRGFMappings mepRgfMappings, bool useRgfMapping, RevitFile revitFile, RevitMEPFamily mepFamily, Dictionary<string, MappingPartsPanel.PartsFolderInfo> partsFolderInfos)
        {
            // If any setup step throws, the half-built form is disposed before the exception is
            // passed on, so its window resources are released even though the caller never gets
            // the instance.
            try
            {
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);

                // When the key is missing from the large image set, the picture box keeps whatever
                // image the resources gave it.
                var arrowPictureBoxImage = Application.LargeImages["Cmd.Common.Move"];
                if (arrowPictureBoxImage != null)
                {
                    // The image is cloned first because RotateFlip changes a bitmap in place, and
                    // flipping the shared image would change it for every other user of the image
                    // set.
                    var image = (Image)arrowPictureBoxImage.Clone();
                    image.RotateFlip(RotateFlipType.Rotate180FlipX);
                    this.arrowPictureBox.Image = image;
                }

                // These are stored before the panels are built and before AcquireParameters,
                // because the PartsCategory setter and the tree building read mepFamily,
                // revitFile, partsCache and partsFolderInfos.
                this.command = command;
                this.database = database;
                this.partsCache = partsCache;
                this.mepRgfMappings = mepRgfMappings;
                this.revitFile = revitFile;
                this.mepFamily = mepFamily;
                this.partsFolderInfos = partsFolderInfos;
                this.useRgfMapping = useRgfMapping;

                // 共有部材の場所
                this.labelSharingPath.Text = Application.SharingSettings.PathParts;
                this.labelSharingPath.PathEllipsis = true;

                // 言語コンボボックスの設定
                this.SetLanguageComboBox();

                // 部材パネル
                this.mappingPartsPanel = new MappingPartsPanel(this.command, this.database, this.partsCache);
                this.mappingPartsPanel.Name = "MappingPartsPanel";
                this.mappingPartsPanel.Dock = DockStyle.Fill;
                // The parts panel starts as the content of rebroPartsPanel, next to labelNothing.
                // RGFButton_CheckedChange later swaps it for the RGF panel and back.
                this.rebroPartsPanel.Controls.Add(this.mappingPartsPanel);

                // ファミリの能動部材番号のパネル
                this.mappingRGFPartsPanel = new MappingRGFPartsPanel();
                // The RGF panel is only built here. It is added to rebroPartsPanel only when the
                // RGF button is checked and a mapping is found.
                this.mappingRGFPartsPanel.Name = "MappingRGFPartsPanel";
                this.mappingRGFPartsPanel.Dock = DockStyle.Fill;

                // labelNothing fills the same area, so when SetPartsTree shows it because the
                // parts panel has no tabs, it covers the empty panel.
                this.labelNothing.Dock = DockStyle.Fill;

                // パラメータの取得
                this.AcquireParameters();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }

        /// <summary>
        /// Creates and lays out the controls, taking texts, positions and images from the form's
        /// resources. All five data radio buttons share radioButtonData_CheckedChanged, and all
        /// three category buttons share CategoryButton_ButtonClick. radioButtonDataSystem starts
        /// checked. okButton closes with OK, so OnFormClosing validates. FormClosed saves the
        /// parameters.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RevitImportSettingsFamilyDialog));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.arrowPictureBox = new System.Windows.Forms.PictureBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.rebroPartsPanel = new System.Windows.Forms.Panel();
            this.labelNothing = new System.Windows.Forms.Label();
            this.radioButtonDataSystemDesignSymbol = new System.Windows.Forms.RadioButton();
            this.radioButtonDataUserDesignSymbol = new System.Windows.Forms.RadioButton();
            this.panelPartsType = new System.Windows.Forms.Panel();
            this.sharingCheckBox = new System.Windows.Forms.CheckBox();
            this.radioButtonDataMaker = new System.Windows.Forms.RadioButton();
            this.radioButtonDataSystem = new System.Windows.Forms.RadioButton();
            this.labelSharingPath = new ValleLia.Forms.Controls.Label();
            this.radioButtonDataUser = new System.Windows.Forms.RadioButton();
            this.label4 = new System.Windows.Forms.Label();
            this.label6 = new System.Windows.Forms.Label();
            this.categoryNameLabel = new System.Windows.Forms.Label();
            this.familyNameLabel = new System.Windows.Forms.Label();
            this.typeNameLabel = new System.Windows.Forms.Label();
            this.propertyKeysLabel = new System.Windows.Forms.Label();
            this.categoryPipeAccessoryButton = new ValleLia.Forms.Controls.FlatButton();
            this.categoryDuctAccessoryButton = new ValleLia.Forms.Controls.FlatButton();
            this.categoryMachineButton = new ValleLia.Forms.Controls.FlatButton();
            this.label1 = new System.Windows.Forms.Label();
            this.label5 = new System.Windows.Forms.Label();
            this.label7 = new System.Windows.Forms.Label();
            this.label8 = new System.Windows.Forms.Label();
            this.languageComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.rgfButton = new ValleLia.Forms.Controls.FlatButton();
            ((System.ComponentModel.ISupportInitialize)(this.arrowPictureBox)).BeginInit();
            this.rebroPartsPanel.SuspendLayout();
            this.panelPartsType.SuspendLayout();
            this.SuspendLayout();
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // 
            // cancelButton
            // 
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // 
            // arrowPictureBox
            // 
            resources.ApplyResources(this.arrowPictureBox, "arrowPictureBox");
            this.arrowPictureBox.Name = "arrowPictureBox";
            this.arrowPictureBox.TabStop = false;
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // rebroPartsPanel
            // 
            resources.ApplyResources(this.rebroPartsPanel, "rebroPartsPanel");
            this.rebroPartsPanel.Controls.Add(this.labelNothing);
            this.rebroPartsPanel.Name = "rebroPartsPanel";
            // 
            // labelNothing
            // 
            this.labelNothing.BackColor = System.Drawing.Color.White;
            resources.ApplyResources(this.labelNothing, "labelNothing");
            this.labelNothing.Name = "labelNothing";
            // 
            // radioButtonDataSystemDesignSymbol
            // 
            resources.ApplyResources(this.radioButtonDataSystemDesignSymbol, "radioButtonDataSystemDesignSymbol");
            this.radioButtonDataSystemDesignSymbol.Name = "radioButtonDataSystemDesignSymbol";
            this.radioButtonDataSystemDesignSymbol.TabStop = true;
            this.radioButtonDataSystemDesignSymbol.UseVisualStyleBackColor = true;
            this.radioButtonDataSystemDesignSymbol.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // radioButtonDataUserDesignSymbol
            // 
            resources.ApplyResources(this.radioButtonDataUserDesignSymbol, "radioButtonDataUserDesignSymbol");
            this.radioButtonDataUserDesignSymbol.Name = "radioButtonDataUserDesignSymbol";
            this.radioButtonDataUserDesignSymbol.TabStop = true;
            this.radioButtonDataUserDesignSymbol.UseVisualStyleBackColor = true;
            this.radioButtonDataUserDesignSymbol.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // panelPartsType
            // 
            resources.ApplyResources(this.panelPartsType, "panelPartsType");
            this.panelPartsType.Controls.Add(this.sharingCheckBox);
            this.panelPartsType.Controls.Add(this.radioButtonDataMaker);
            this.panelPartsType.Controls.Add(this.radioButtonDataUserDesignSymbol);
            this.panelPartsType.Controls.Add(this.radioButtonDataSystemDesignSymbol);
            this.panelPartsType.Controls.Add(this.radioButtonDataSystem);
            this.panelPartsType.Controls.Add(this.labelSharingPath);
            this.panelPartsType.Controls.Add(this.radioButtonDataUser);
            this.panelPartsType.Name = "panelPartsType";
            // 
            // sharingCheckBox
            // 
            resources.ApplyResources(this.sharingCheckBox, "sharingCheckBox");
            this.sharingCheckBox.Name = "sharingCheckBox";
            this.sharingCheckBox.UseVisualStyleBackColor = true;
            this.sharingCheckBox.CheckedChanged += new System.EventHandler(this.SharingCheckBox_CheckedChanged);
            // 
            // radioButtonDataMaker
            // 
            resources.ApplyResources(this.radioButtonDataMaker, "radioButtonDataMaker");
            this.radioButtonDataMaker.Name = "radioButtonDataMaker";
            this.radioButtonDataMaker.UseVisualStyleBackColor = true;
            this.radioButtonDataMaker.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // radioButtonDataSystem
            // 
            resources.ApplyResources(this.radioButtonDataSystem, "radioButtonDataSystem");
            this.radioButtonDataSystem.Checked = true;
            this.radioButtonDataSystem.Name = "radioButtonDataSystem";
            this.radioButtonDataSystem.TabStop = true;
            this.radioButtonDataSystem.UseVisualStyleBackColor = true;
            this.radioButtonDataSystem.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // labelSharingPath
            // 
            resources.ApplyResources(this.labelSharingPath, "labelSharingPath");
            this.labelSharingPath.Name = "labelSharingPath";
            // 
            // radioButtonDataUser
            // 
            resources.ApplyResources(this.radioButtonDataUser, "radioButtonDataUser");
            this.radioButtonDataUser.Name = "radioButtonDataUser";
            this.radioButtonDataUser.UseVisualStyleBackColor = true;
            this.radioButtonDataUser.CheckedChanged += new System.EventHandler(this.radioButtonData_CheckedChanged);
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // categoryNameLabel
            // 
            resources.ApplyResources(this.categoryNameLabel, "categoryNameLabel");
            this.categoryNameLabel.Name = "categoryNameLabel";
            // 
            // familyNameLabel
            // 
            resources.ApplyResources(this.familyNameLabel, "familyNameLabel");
            this.familyNameLabel.Name = "familyNameLabel";
            // 
            // typeNameLabel
            // 
            resources.ApplyResources(this.typeNameLabel, "typeNameLabel");
            this.typeNameLabel.Name = "typeNameLabel";
            // 
            // propertyKeysLabel
            // 
            resources.ApplyResources(this.propertyKeysLabel, "propertyKeysLabel");
            this.propertyKeysLabel.Name = "propertyKeysLabel";
            // 
            // categoryPipeAccessoryButton
            // 
            this.categoryPipeAccessoryButton.ButtonImageKey = "Cmd.Parts.SpotPartsCreate.TabValve";
            resources.ApplyResources(this.categoryPipeAccessoryButton, "categoryPipeAccessoryButton");
            this.categoryPipeAccessoryButton.FlatStyle = false;
            this.categoryPipeAccessoryButton.Name = "categoryPipeAccessoryButton";
            this.categoryPipeAccessoryButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.categoryPipeAccessoryButton.ButtonClick += new System.EventHandler(this.CategoryButton_ButtonClick);
            // 
            // categoryDuctAccessoryButton
            // 
            this.categoryDuctAccessoryButton.ButtonImageKey = "Cmd.Parts.SpotPartsCreate.TabDamper";
            resources.ApplyResources(this.categoryDuctAccessoryButton, "categoryDuctAccessoryButton");
            this.categoryDuctAccessoryButton.FlatStyle = false;
            this.categoryDuctAccessoryButton.Name = "categoryDuctAccessoryButton";
            this.categoryDuctAccessoryButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.categoryDuctAccessoryButton.ButtonClick += new System.EventHandler(this.CategoryButton_ButtonClick);
            // 
            // categoryMachineButton
            // 
            this.categoryMachineButton.ButtonImageKey = "Cmd.Parts.SpotPartsCreate.DlgMachine";
            resources.ApplyResources(this.categoryMachineButton, "categoryMachineButton");
            this.categoryMachineButton.FlatStyle = false;
            this.categoryMachineButton.Name = "categoryMachineButton";
            this.categoryMachineButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.categoryMachineButton.ButtonClick += new System.EventHandler(this.CategoryButton_ButtonClick);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label7.Name = "label7";
            // 
            // label8
            // 
            resources.ApplyResources(this.label8, "label8");
            this.label8.BackColor = System.Drawing.SystemColors.ControlDark;
            this.label8.Name = "label8";
            // 
            // languageComboBox
            // 
            resources.ApplyResources(this.languageComboBox, "languageComboBox");
            this.languageComboBox.Name = "languageComboBox";
            this.languageComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.languageComboBox.SelectedIndexChanged += new System.EventHandler(this.LanguageComboBox_SelectedIndexChanged);
            // 
            // rgfButton
            // 
            resources.ApplyResources(this.rgfButton, "rgfButton");
            this.rgfButton.CheckOnClick = true;
            this.rgfButton.FlatStyle = false;
            this.rgfButton.Name = "rgfButton";
            this.rgfButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.rgfButton.CheckedChange += new System.EventHandler(this.RGFButton_CheckedChange);
            // 
            // RevitImportSettingsFamilyDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.panelPartsType);
            this.Controls.Add(this.rgfButton);
            this.Controls.Add(this.languageComboBox);
            this.Controls.Add(this.label8);
            this.Controls.Add(this.label7);
            this.Controls.Add(this.categoryMachineButton);
            this.Controls.Add(this.categoryDuctAccessoryButton);
            this.Controls.Add(this.categoryPipeAccessoryButton);
            this.Controls.Add(this.propertyKeysLabel);
            this.Controls.Add(this.typeNameLabel);
            this.Controls.Add(this.familyNameLabel);
            this.Controls.Add(this.categoryNameLabel);
            this.Controls.Add(this.label6);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.rebroPartsPanel);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.arrowPictureBox);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RevitImportSettingsFamilyDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.RevitImportSettingsFamilyDialog_FormClosed);
            ((System.ComponentModel.ISupportInitialize)(this.arrowPictureBox)).EndInit();
            this.rebroPartsPanel.ResumeLayout(false);
            this.panelPartsType.ResumeLayout(false);
            this.panelPartsType.PerformLayout();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 部材分類言語
        /// </summary>
        public SpotPartsTreeLanguage LanguageType
        {
            // Maps the selected item's value text to the enum. "CN" and "EN" map directly, and any
            // other selected value becomes JP. With nothing selected, which includes an empty list
            // when the language pack is off, the application default is returned.
            get
            {
                if (languageComboBox.SelectedIndex >= 0)
                {
                    const string CN = "CN";
                    if (languageComboBox.Value == CN)
                    {
                        return SpotPartsTreeLanguage.CN;
                    }

                    const string EN = "EN";
                    if (languageComboBox.Value == EN)
                    {
                        return SpotPartsTreeLanguage.EN;
                    }

                    return SpotPartsTreeLanguage.JP;
                }

                return Application.SpotPartsTreeDefaultLanguage;
            }

            set
            {
                // Linear search for the item whose value equals the enum name. When none matches,
                // the loop ends with i equal to Count and the first item is chosen. Example: with
                // items JP and EN, setting CN leaves i at 2, so index 0 is selected.
                var i = 0;
                for (; i < this.languageComboBox.Items.Count; ++i)
                {
                    // Items that are not ValueListItem are skipped rather than compared.
                    var item = this.languageComboBox.Items[i] as ValueListItem;
                    if (item != null)
                    {
                        if (item.Value == value.ToString())
                        {
                            break;
                        }
                    }
                }
                var index = (i != this.languageComboBox.Items.Count) ? i : 0;
                this.languageComboBox.SelectedIndex = index;
            }
        }

        /// <summary>
        /// パーツ情報
        /// </summary>
        public RevitMEPFamilyMapping.PartsInformation PartsInfo
        {
            get
            {
                // ファミリ能動配置を考慮したパーツ情報
                RevitMEPFamilyMapping revitMEPFamilyMapping = null;
                // With RGF mapping enabled and the RGF button checked, the mapping found for this
                // family's category, name, type name and property keys wins, and the mapping's
                // PartsInfo is returned as it is. This path needs mepFamily to be set. typeName
                // and propertyKeys come from SetFamilySqueeze.
                if (this.useRgfMapping && this.rgfButton.Checked == true)
                {
                    var family = this.mepFamily;
                    if (this.mepRgfMappings.TryGetFamilyMappingInfo(((RevitEnum.BuiltInCategory)family.CategoryID).ToString(), family.Name, false, this.typeName, this.propertyKeys, ref revitMEPFamilyMapping) == true)
                    {
                        return revitMEPFamilyMapping.PartsInfo;
                    }
                }

                // Otherwise the id comes from the panel: the selected item's FullID, or failing
                // that the selected folder's FolderFullID. With neither selected the result is
                // null, and OnFormClosing then still runs the panel validation.
                string partsID = null;
                var partsItem = this.mappingPartsPanel.GetPartsItem();
                if (partsItem != null)
                {
                    partsID = partsItem.FullID;
                }
                else
                {
                    var partsFolder = this.mappingPartsPanel.GetPartsFolder();
                    if (partsFolder == null)
                    {
                        return null;
                    }
                    partsID = partsFolder.FolderFullID;
                }

                // A new PartsInformation carries the id, the parameters edited in the parts
                // control (overwriting entries with the same name) and the RGF button state.
                // UseRGF can be true here when the button is checked but the mapping lookup above
                // failed.
                var partsInfo = new RevitMEPFamilyMapping.PartsInformation(this.database, this.partsCache);
                var control = this.mappingPartsPanel.PartsControl;
                if (control != null)
                {
                    var parameters = control.GetSpotPartsParameters();
                    if (parameters != null)
                    {
                        partsInfo.Parameters.AddByOverwrite(parameters);
                    }
                }
                partsInfo.PartsID = partsID;
                partsInfo.UseRGF = this.rgfButton.Checked;
                return partsInfo;
            }
            set
            {
                // 部材分類リスト
                List<PartsCategories> partsCategoriesList = new List<PartsCategories>
                {
                    PartsCategories.PipeAccessory,
                    PartsCategories.DuctAccessory,
                    PartsCategories.Machine,
                    PartsCategories.SystemDesignSymbol
                };

                // ユーザ部材分類リスト
                List<PartsCategories> userPartsCategoriesList = new List<PartsCategories>
                {
                    PartsCategories.UserPart,
                    PartsCategories.SharingUserPart
                };

                // メーカー部材分類リスト
                List<PartsCategories> makerPartsCategoriesList = new List<PartsCategories>
                {
                    PartsCategories.MakerPart,
                    PartsCategories.SharingMakerPart
                };

                // ユーザ記号部材分類リスト
                List<PartsCategories> userDesignSymbolPartsCategoriesList = new List<PartsCategories>
                {
                    PartsCategories.UserDesignSymbol,
                    PartsCategories.SharingUserDesignSymbol
                };

                // Marks the dialog as editing an existing mapping. From then on
                // LanguageComboBox_SelectedIndexChanged no longer writes the application-wide
                // language.
                this.isEditMode = true;

                // ユーザ部材か
                var isUseRgf = false;
                string partsLanguage = null;
                // The id is looked up first as an item and then as a folder. isUseRgf becomes true
                // for a user part or user design symbol item, or for a user parts folder, and it
                // decides which candidate list is used. partsLanguage keeps the sheet id that
                // gives the language for system parts.
                var partsItem = this.partsCache.GetPartsItem(this.database, value.PartsID);
                PartsFolder partsFolder = null;
                if (partsItem != null)
                {
                    isUseRgf = !partsItem.IsUserParts() && !partsItem.IsUserDesignSymbol() ? false : true;
                    partsLanguage = partsItem.SheetID;
                }
                else
                {
                    partsFolder = this.partsCache.GetPartsFolder(this.database, value.PartsID);
                    if (partsFolder != null)
                    {
                        isUseRgf = partsFolder.IsUserParts();
                        partsLanguage = partsFolder.SheetID;
                    }
                }

                if (partsItem != null || partsFolder != null)
                {
                    // Candidate categories are tried in order. System parts try pipe accessory,
                    // duct accessory, machine and system symbol. User, maker and user-symbol parts
                    // try the local variant and then the shared one, and that order is reversed
                    // below when the sheet is the shared type, so the matching variant comes
                    // first.
                    List<PartsCategories> partsCategoriesList1 = null;

                    // ユーザ部材
                    if (isUseRgf)
                    {
                        // The sheet file type decides which pair applies. Example: a user item in
                        // UserEstimateSharing reverses the list to SharingUserPart then UserPart,
                        // matching the setter, which maps SharingUserPart to UserEstimateSharing.
                        // A sheet type outside these six leaves the list null, so no category is
                        // tried.
                        var type = this.partsCache.GetSheetFileType(value.PartsID);
                        switch (type)
                        {
                            case PartsSheetFileTypes.AccessoryEstimateSharing:
                            case PartsSheetFileTypes.UserEstimateSharing:
                                if (type == PartsSheetFileTypes.UserEstimateSharing)
                                {
                                    userPartsCategoriesList.Reverse();
                                }
                                partsCategoriesList1 = userPartsCategoriesList;
                                break;
                            case PartsSheetFileTypes.MakerEstimateSharing:
                            case PartsSheetFileTypes.MakerAccessoryEstimateSharing:
                                if (type == PartsSheetFileTypes.MakerEstimateSharing)
                                {
                                    makerPartsCategoriesList.Reverse();
                                }
                                partsCategoriesList1 = makerPartsCategoriesList;
                                break;
                            case PartsSheetFileTypes.UserSymbolSharing:
                            case PartsSheetFileTypes.AccessorySymbolSharing:
                                if (type == PartsSheetFileTypes.UserSymbolSharing)
                                {
                                    userDesignSymbolPartsCategoriesList.Reverse();
                                }
                                partsCategoriesList1 = userDesignSymbolPartsCategoriesList;
                                break;
                        }
                    }
                    // システム部材
                    else
                    {
                        // System parts also restore the tree language from the sheet id before any
                        // category is set, so the rebuilt trees use that language.
                        partsCategoriesList1 = partsCategoriesList;
                        this.LanguageType = PartsID.GetPartsLanguage(partsLanguage);
                    }

                    // 所属する部材分類をセットするUI
                    if (partsCategoriesList1 != null)
                    {
                        if (partsItem != null)
                        {
                            var found = false;
                            foreach (PartsCategories category in partsCategoriesList1)
                            {
                                // Each assignment rebuilds the tree for that category, and the
                                // first category for which SetPartsItem returns true stays
                                // selected. If none returns true, the machine category is selected
                                // as the fallback.
                                this.PartsCategory = category;

                                var result = this.mappingPartsPanel.SetPartsItem(partsItem);
                                if (result == true)
                                {
                                    found = true;
                                    break;
                                }
                            }
                            if (found == false)
                            {
                                this.PartsCategory = PartsCategories.Machine;
                            }
                        }
                        else if (partsFolder != null)
                        {
                            // Folders follow the same trial order but have no fallback. When no
                            // category accepts the folder, the last category tried stays selected.
                            foreach (PartsCategories category in partsCategoriesList1)
                            {
                                this.PartsCategory = category;

                                var result = this.mappingPartsPanel.SetPartsFolder(partsFolder);
                                if (result == true)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // パーツコントロール
                var control = this.mappingPartsPanel.PartsControl;
                // Whatever category ended up selected, the panel's parts control, if there is one,
                // receives the stored item and its parameters.
                if (control != null)
                {
                    var part = value.GetPartsItem();
                    if (part != null)
                    {
                        control.SetPartsItem(part);
                    }
                    control.SetSpotPartsParameters(value.Parameters);
                }

                this.rgfButton.Checked = value.UseRGF;
            }
        }

        /// <summary>
        /// パーツ分類
        /// </summary>
        public PartsCategories PartsCategory
        {
            // Derives the category from control state alone. A checked pipe or duct button wins.
            // The machine button is refined by whichever data radio is checked, and a checked
            // sharing box turns user, maker and user-symbol into their shared variants. Example:
            // machine, the maker radio and sharing checked give SharingMakerPart. With no category
            // button checked the result is Machine.
            get
            {
                if (this.categoryPipeAccessoryButton.Checked == true)
                {
                    return PartsCategories.PipeAccessory;
                }
                if (this.categoryDuctAccessoryButton.Checked == true)
                {
                    return PartsCategories.DuctAccessory;
                }
                if (this.categoryMachineButton.Checked == true)
                {
                    var category = PartsCategories.Machine;

                    if (this.radioButtonDataSystem.Checked == true)
                    {
                        category = PartsCategories.Machine;
                    }
                    else if (this.radioButtonDataSystemDesignSymbol.Checked == true)
                    {
                        category = PartsCategories.SystemDesignSymbol;
                    }
                    else if (this.radioButtonDataUser.Checked == true)
                    {
                        category = PartsCategories.UserPart;
                    }
                    else if (this.radioButtonDataMaker.Checked == true)
                    {
                        category = PartsCategories.MakerPart;
                    }
                    else if (this.radioButtonDataUserDesignSymbol.Checked == true)
                    {
                        category = PartsCategories.UserDesignSymbol;
                    }

                    if (this.sharingCheckBox.Checked == true)
                    {
                        switch (category) {
                            case PartsCategories.UserPart:
                                category = PartsCategories.SharingUserPart;
                                break;
                            case PartsCategories.MakerPart:
                                category = PartsCategories.SharingMakerPart;
                                break;
                            case PartsCategories.UserDesignSymbol:
                                category = PartsCategories.SharingUserDesignSymbol;
                                break;
                        }
                    }
                    return category;
                }
                return PartsCategories.Machine;
            }
            set
            {
                // category starts as value and changes only when a shared choice must fall back to
                // local below, and it alone picks the sheet file type. visibleSharing shows the
                // sharing box for user, maker and user-symbol values while shared parts are
                // selected. enabledSharing says whether value is a shared variant.
                var category = value;
                var visibleSharing = Application.SharingSettings.SelectedSharingParts == true && (
                    value == PartsCategories.UserPart ||
                    value == PartsCategories.MakerPart ||
                    value == PartsCategories.UserDesignSymbol ||
                    value == PartsCategories.SharingUserPart ||
                    value == PartsCategories.SharingMakerPart ||
                    value == PartsCategories.SharingUserDesignSymbol);
                var enabledSharing = value == PartsCategories.SharingUserPart || value == PartsCategories.SharingMakerPart || value == PartsCategories.SharingUserDesignSymbol;

                // While initializing is true, the radio, checkbox, category and language handlers
                // return at once, so the Checked changes below do not re-enter this setter through
                // them.
                this.initializing = true;

                this.categoryPipeAccessoryButton.Checked    = value == PartsCategories.PipeAccessory;
                this.categoryDuctAccessoryButton.Checked    = value == PartsCategories.DuctAccessory;
                this.categoryMachineButton.Checked =
                    value == PartsCategories.Machine ||
                    value == PartsCategories.SystemDesignSymbol ||
                    value == PartsCategories.UserPart ||
                    value == PartsCategories.MakerPart ||
                    value == PartsCategories.UserDesignSymbol ||
                    value == PartsCategories.SharingUserPart ||
                    value == PartsCategories.SharingMakerPart ||
                    value == PartsCategories.SharingUserDesignSymbol;

                // The radios are only touched for machine-type values. Choosing pipe or duct
                // accessory keeps the last radio choice, and CategoryButton_ButtonClick reuses it
                // when the machine button is pressed again.
                if (this.categoryMachineButton.Checked == true)
                {
                    this.radioButtonDataSystem.Checked              = value == PartsCategories.Machine;
                    this.radioButtonDataUser.Checked                = value == PartsCategories.UserPart || value == PartsCategories.SharingUserPart;
                    this.radioButtonDataMaker.Checked               = value == PartsCategories.MakerPart || value == PartsCategories.SharingMakerPart;
                    this.radioButtonDataSystemDesignSymbol.Checked  = value == PartsCategories.SystemDesignSymbol;
                    this.radioButtonDataUserDesignSymbol.Checked    = value == PartsCategories.UserDesignSymbol || value == PartsCategories.SharingUserDesignSymbol;
                }

                // The language list only affects system trees. It is hidden for user, maker and
                // user-symbol categories, and for the others it is shown only when
                // SetLanguageComboBox put items in it.
                switch (value)
                {
                    case PartsCategories.UserPart:
                    case PartsCategories.MakerPart:
                    case PartsCategories.SharingUserPart:
                    case PartsCategories.SharingMakerPart:
                    case PartsCategories.UserDesignSymbol:
                    case PartsCategories.SharingUserDesignSymbol:
                        this.languageComboBox.Visible   = false;
                        break;
                    default:
                        this.languageComboBox.Visible = (this.languageComboBox.Items.Count < 1) ? false : true;
                        break;
                }
                this.panelPartsType.Visible = this.categoryMachineButton.Checked;
                this.sharingCheckBox.Visible = visibleSharing;
                var visibleSharingPath = false;
                // If a shared category is requested while the shared folder is not enabled, the
                // user is told and the dialog switches to local: the box is unchecked and category
                // becomes the matching local value. The radios stay as they are, so the getter now
                // returns that local value too.
                if (visibleSharing == true)
                {
                    this.sharingCheckBox.Checked = enabledSharing;
                    if (enabledSharing == true && Application.SharingSettings.EnabledSharingParts == false)
                    {
                        Application.MessageBox.ShowError("共有の設定で指定したフォルダがみつかりません。\nローカルに切り替わります。", "共有の設定");
                        this.sharingCheckBox.Checked = false;
                        if (value == PartsCategories.SharingUserPart)
                        {
                            category = PartsCategories.UserPart;
                        }
                        else if (value == PartsCategories.SharingMakerPart)
                        {
                            category = PartsCategories.MakerPart;
                        }
                        else if (value == PartsCategories.SharingUserDesignSymbol)
                        {
                            category = PartsCategories.UserDesignSymbol;
                        }
                    }
                    // The path label appears only while the sharing box is both shown and checked.
                    visibleSharingPath = this.sharingCheckBox.Checked;
                }
                this.labelSharingPath.Visible = visibleSharingPath;

                // Cleared before the tree is rebuilt, so only the control updates above run under
                // the flag.
                this.initializing = false;

                // Each category sets its own sheet file type on the shared parts cache, and pipe
                // accessory, duct accessory and machine all share AccessoryEstimate. The PartsInfo
                // setter uses this mapping in reverse when it orders its candidate categories.
                switch (category)
                {
                    case PartsCategories.UserPart:
                        this.partsCache.PartsSheetFileType = PartsSheetFileTypes.AccessoryEstimateSharing;
                        break;
                    case PartsCategories.MakerPart:
                        this.partsCache.PartsSheetFileType = PartsSheetFileTypes.MakerAccessoryEstimateSharing;
                        break;
                    case PartsCategories.SharingUserPart:
                        this.partsCache.PartsSheetFileType = PartsSheetFileTypes.UserEstimateSharing;
                        break;
                    case PartsCategories.SharingMakerPart:
                        this.partsCache.PartsSheetFileType = PartsSheetFileTypes.MakerEstimateSharing;
                        break;
                    case PartsCategories.SharingUserDesignSymbol:
                        this.partsCache.PartsSheetFileType = PartsSheetFileTypes.UserSymbolSharing;
                        break;
                    case PartsCategories.UserDesignSymbol:
                        this.partsCache.PartsSheetFileType = PartsSheetFileTypes.AccessorySymbolSharing;
                        break;
                    case PartsCategories.SystemDesignSymbol:
                        this.partsCache.PartsSheetFileType = PartsSheetFileTypes.SymbolValve;
                        break;
                    default:
                        this.partsCache.PartsSheetFileType = PartsSheetFileTypes.AccessoryEstimate;
                        break;
                }
                // Tree building reads PartsCategory back from the controls, so it sees the
                // category after any shared-to-local fallback.
                this.SetPartsTree();
            }
        }

        /// <summary>
        /// Revit情報
        /// </summary>
        public RevitCategory get_Categories(int categoryID)
        {
            // Searches every contents entry of the Revit file in enumeration order and returns the
            // first category with this id, or null when none has it.
            RevitCategory category = null;
            foreach (RevitContents revitContents in this.revitFile.Values)
            {
                category = null;
                if (revitContents.Categories.TryGetValue(categoryID, out category) == true)
                {
                    return category;
                }
            }
            return null;
        }

        /// <summary>
        /// カテゴリ
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("BuiltInCategories")]
        public string this[int categoryID]
        {
            get
            {
                // Same search as get_Categories, but it returns the category's built-in name, or
                // an empty string for an unknown id. AcquireParameters and UpdateParameters treat
                // the empty string as "no category suffix".
                RevitCategory category = null;
                foreach (RevitContents revitContents in this.revitFile.Values)
                {
                    category = null;
                    if (revitContents.Categories.TryGetValue(categoryID, out category) == true)
                    {
                        return category.BuiltInCategory;
                    }
                }
                return "";
            }
        }

        /// <summary>
        /// Each of these helpers compares the built-in category name exactly, so any other spelling
        /// or letter case returns false.
        /// </summary>
        public static bool IsDuctFitting(string builtInCategory)
        {
            return builtInCategory == "OST_DuctFitting" ? true : false;
        }

        public static bool IsPipeFitting(string builtInCategory)
        {
            return builtInCategory == "OST_PipeFitting" ? true : false;
        }

        public static bool IsDuctAccessory(string builtInCategory)
        {
            return builtInCategory == "OST_DuctAccessory" ? true : false;
        }

        public static bool IsPipeAccessory(string builtInCategory)
        {
            return builtInCategory == "OST_PipeAccessory" ? true : false;
        }

        public static bool IsSprinkler(string builtInCategory)
        {
            return builtInCategory == "OST_Sprinklers" ? true : false;
        }

        public static bool IsDuctTerminal(string builtInCategory)
        {
            return builtInCategory == "OST_DuctTerminal" ? true : false;
        }

        public static bool IsMechanicalEquipment(string builtInCategory)
        {
            return builtInCategory == "OST_MechanicalEquipment" ? true : false;
        }

        public static bool IsPlumbingFixtures(string builtInCategory)
        {
            return builtInCategory == "OST_PlumbingFixtures" ? true : false;
        }

        /// <summary>
        /// Electrical fixtures, electrical equipment, lighting fixtures and lighting devices all
        /// count here.
        /// </summary>
        public static bool IsElectricalEquipment(string builtInCategory)
        {
            if (builtInCategory == "OST_ElectricalFixtures" || builtInCategory == "OST_ElectricalEquipment" || builtInCategory == "OST_LightingFixtures" || builtInCategory == "OST_LightingDevices")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Machine covers mechanical equipment, plumbing fixtures and the same four electrical and
        /// lighting categories as IsElectricalEquipment.
        /// </summary>
        public static bool IsMachine(string builtInCategory)
        {
            if (builtInCategory == "OST_MechanicalEquipment" || builtInCategory == "OST_PlumbingFixtures" || builtInCategory == "OST_ElectricalFixtures" || builtInCategory == "OST_ElectricalEquipment" || builtInCategory == "OST_LightingFixtures" || builtInCategory == "OST_LightingDevices")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// パラメータの取得
        /// </summary>
        public void AcquireParameters()
        {
            // Restores the saved size, then the last category chosen for this family's Revit
            // category. The built-in name is appended to the key, for example
            // "PartsCategory.OST_PipeAccessory", so each Revit category remembers its own choice.
            // With nothing saved, the default is pipe accessory for pipe accessories, duct
            // accessory for duct accessories and duct terminals, and machine otherwise.
            var text = "CmdPanel.RebroLink.RevitImportSettingsFamilyDialog.";
            this.Width  = Application.Parameters.GetInt32(text + "Width", this.Width);
            this.Height = Application.Parameters.GetInt32(text + "Height", this.Height);

            var parametersName = text + "PartsCategory";
            var partsCategory = RevitImportSettingsFamilyDialog.PartsCategories.Machine;
            var mepFamily = this.mepFamily;
            if (mepFamily != null)
            {
                var tempText = this[mepFamily.CategoryID];
                if (string.IsNullOrEmpty(tempText) == false)
                {
                    parametersName += "." + tempText;
                    if (RevitImportSettingsFamilyDialog.IsPipeAccessory(tempText) == true)
                    {
                        partsCategory = RevitImportSettingsFamilyDialog.PartsCategories.PipeAccessory;
                    }
                    else if (RevitImportSettingsFamilyDialog.IsDuctAccessory(tempText) == true ||
                        RevitImportSettingsFamilyDialog.IsDuctTerminal(tempText) == true)
                    {
                        partsCategory = RevitImportSettingsFamilyDialog.PartsCategories.DuctAccessory;
                    }
                }
            }
            // Assigning through the setter builds the first tree. UpdateParameters builds the same
            // key, so the two must stay in step.
            this.PartsCategory = Application.Parameters.GetEnum<RevitImportSettingsFamilyDialog.PartsCategories>(parametersName, partsCategory);
        }

        /// <summary>
        /// パラメータの更新
        /// </summary>
        public void UpdateParameters()
        {
            // Saves the size, the panel's own settings, the control's parameters and then the
            // current category, under the same per-category key that AcquireParameters reads.
            var text = "CmdPanel.RebroLink.RevitImportSettingsFamilyDialog.";
            Application.Parameters.set_Int32(text + "Width", this.Width);
            Application.Parameters.set_Int32(text + "Height", this.Height);

            this.mappingPartsPanel.UpdateParameters();
            var control = this.mappingPartsPanel.PartsControl;
            // Control parameters are saved only when the control allows it and reports no
            // validation errors. Because this runs on every close, invalid input is never stored,
            // even from a cancelled dialog.
            if (control != null && control.IsNotSaveParameters == false && control.IsValid().Count == 0)
            {
                control.UpdateParameters(control.FolderFullPath);
            }

            var parametersName = text + "PartsCategory";
            var mepFamily = this.mepFamily;
            if (mepFamily != null)
            {
                var tempText = this[mepFamily.CategoryID];
                if (string.IsNullOrEmpty(tempText) == false)
                {
                    parametersName += "." + tempText;
                }
            }
            // The category is stored as its enum name, which AcquireParameters reads back with
            // GetEnum.
            Application.Parameters.set_String(parametersName, this.PartsCategory.ToString());
        }

        /// <summary>
        /// ファミリの設定
        /// </summary>
        public void SetFamilySqueeze(string typeName, Dictionary<string, string> propertyKeys)
        {
            // Fills the header labels and keeps the type name and property keys that PartsInfo and
            // RGFButton_CheckedChange pass to the RGF mapping lookup. Nothing changes when there
            // is no family or when its category id is not found in the Revit file.
            var mepFamily = this.mepFamily;
            if (mepFamily != null)
            {
                var category = this.get_Categories(mepFamily.CategoryID);
                if (category != null)
                {
                    this.categoryNameLabel.Text  = category.Name;
                    this.familyNameLabel.Text   = this.mepFamily.Name;
                    this.typeNameLabel.Text     = typeName;
                    this.typeName               = typeName;
                    this.propertyKeys           = propertyKeys;

                    // Pairs are joined as key=value with " & " between them, in dictionary order.
                    // Example: A=1 and B=2 give "A=1 & B=2". Null or empty keys give an empty
                    // label.
                    var propertyKeysText = "";
                    if (propertyKeys != null)
                    {
                        foreach (var key in propertyKeys.Keys)
                        {
                            if (!string.IsNullOrEmpty(propertyKeysText))
                            {
                                propertyKeysText += " & ";
                            }
                            propertyKeysText += key + "=" + propertyKeys[key];
                        }
                    }
                    this.propertyKeysLabel.Text   = propertyKeysText;

                    var family = this.mepFamily;
                    RevitEnum.BuiltInCategory builtInCategory = (RevitEnum.BuiltInCategory)family.CategoryID;
                    string name = family.Name;
                    RevitMEPFamilyMapping revitMEPFamilyMapping = null;
                    // Without RGF mapping, or without a mapping for this family, the RGF button is
                    // hidden and every category button moves left by its width, so no gap is left
                    // where it stood.
                    if (this.useRgfMapping == false ||
                        this.mepRgfMappings.TryGetFamilyMappingInfo(builtInCategory.ToString(), name, false, this.typeName, propertyKeys, ref revitMEPFamilyMapping) == false)
                    {
                        this.rgfButton.Visible = false;

                        foreach (Control control in this.Controls)
                        {
                            FlatButton button = control as FlatButton;
                            if (button != null)
                            {
                                const string namePrefix = "category";
                                if (button.Name.StartsWith(namePrefix))
                                {
                                    // Only FlatButtons whose names start with "category" move,
                                    // which leaves rgfButton itself in place.
                                    button.Left -= this.rgfButton.Width;
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// 閉じる前の入力チェック
        /// </summary>
        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            // Only a close with OK is checked. A choice backed by an RGF mapping skips validation.
            // Otherwise the panel's errors are joined one per line and shown, and the close is
            // cancelled so the user can correct them.
            if (this.DialogResult == DialogResult.OK)
            {
                var partsInfo = this.PartsInfo;
                if (partsInfo == null || partsInfo.UseRGF == false)
                {
                    var errors = this.mappingPartsPanel.IsValid();
                    if (errors.Count > 0)
                    {
                        var errorText = "";
                        foreach (var error in errors)
                        {
                            if (!string.IsNullOrEmpty(errorText))
                            {
                                errorText += "\n";
                            }
                            errorText += error;
                        }
                        Application.MessageBox.ShowError(errorText, this.Text);
                        e.Cancel = true;
                    }
                }
            }
        }

        /// <summary>
        /// 部材ツリーの設定
        /// </summary>
        private void SetPartsTree()
        {
            // Rebuilds the parts panel for the current category. User, maker and user-symbol
            // categories load their own trees, with the flag telling whether the shared variant is
            // wanted. The system categories take subtrees of the system tree in the current
            // language.
            if (this.PartsCategory == PartsCategories.UserPart || this.PartsCategory == PartsCategories.SharingUserPart)
            {
                var sharingSetting = this.PartsCategory == PartsCategories.SharingUserPart;
                this.mappingPartsPanel.SetUserPartsTree(sharingSetting);
            }
            else if (this.PartsCategory == PartsCategories.MakerPart || this.PartsCategory == PartsCategories.SharingMakerPart)
            {
                var sharingSetting = this.PartsCategory == PartsCategories.SharingMakerPart;
                this.mappingPartsPanel.SetMakerPartsTree(sharingSetting);
            }
            else if (this.PartsCategory == PartsCategories.UserDesignSymbol || this.PartsCategory == PartsCategories.SharingUserDesignSymbol)
            {
                var sharingSetting = this.PartsCategory == PartsCategories.SharingUserDesignSymbol;
                this.mappingPartsPanel.SetUserDesignSymbolTree(sharingSetting);
            }
            else
            {
                // Each system category collects a fixed set of command ids from the language's
                // system tree, and any lookup that yields null is removed below.
                var tree = Application.get_SpotPartsTreeSystem(this.LanguageType);
                var trees = new List<SpotPartsTree>();
                if (this.PartsCategory == PartsCategories.PipeAccessory)
                {
                    trees.Add(tree.FindTreeByCmdIDAll("TabValve"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabGauge"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabMeter"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabCell"));
                }
                else if (this.PartsCategory == PartsCategories.DuctAccessory)
                {
                    trees.Add(tree.FindTreeByCmdIDAll("TabDamper"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabDuct"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabBoxChamber"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabDiffuser"));
                }
                else if (this.PartsCategory == PartsCategories.Machine)
                {
                    trees.Add(tree.FindTreeByCmdIDAll("TabMachineCarry"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabMachineAir"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabMachineSanitary"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabMachineSanitary2"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabMachineFire"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabGas"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabElectric"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabIllumination"));
                }
                else if (this.PartsCategory == PartsCategories.SystemDesignSymbol)
                {
                    trees.Add(tree.FindTreeByCmdIDAll("TabDesignSymbolMachine"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabDesignSymbolValve"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabDesignSymbolDuct"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabSymbolElectric51"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabSymbolElectric52"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabSymbolElectric53"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabSymbolElectric56"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabSymbolElectric54"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabSymbolElectric55"));
                    trees.Add(tree.FindTreeByCmdIDAll("TabSymbolElectric57"));
                }
                // Removes null entries in place. After RemoveAt, i steps back so that the next ++i
                // looks at the element that moved into this slot. Example: [A, null, null, B]
                // becomes [A, B], examining indexes 0, 1, 1 and 1.
                int i = 0;
                if (0 < trees.Count)
                {
                    do
                    {
                        if (trees[i] == null)
                        {
                            trees.RemoveAt(i);
                            i--;
                        }
                    }
                    while (++i < trees.Count);
                }

                // The caller's folder infos are passed as shape type filters before the system
                // tree is loaded. The user, maker and symbol branches do not use them.
                this.mappingPartsPanel.SetShapeTypeFilters(this.partsFolderInfos, null);
                this.mappingPartsPanel.SetSystemPartsTree(this.LanguageType, trees);
            }

            // The empty-state label shows whenever the rebuilt panel has no tabs, for example when
            // none of the system ids were found.
            labelNothing.Visible = this.mappingPartsPanel.PartsTabCount == 0 ? true : false;
        }

        /// <summary>
        /// 言語コンボボックスの設定
        /// </summary>
        private void SetLanguageComboBox()
        {
            // Fills the combo box from the "LaunguageType" value list in that list's order,
            // keeping only languages the language pack enables. Nothing is filled when the value
            // list is missing, the pack is off or exactly one language is enabled. The
            // PartsCategory setter then keeps the combo box hidden.
            var valueLists = "LaunguageType";
            var valueList = Application.ValueLists[valueLists];
            if (valueList == null)
            {
                return;
            }

            List<string> languages = new List<string>();
            foreach (SpotPartsTreeLanguage language in Application.SpotPartsTreeLanguagePack.GetEnableLanguagePack())
            {
                languages.Add(language.ToString());
            }

            if (Application.SpotPartsTreeLanguagePack.Enabled == true && languages.Count != 1)
            {
                // The flag stops the selection change below from running
                // LanguageComboBox_SelectedIndexChanged before the parts panel exists.
                this.initializing = true;
                this.languageComboBox.Items.Clear();
                for (int i = 0; i < valueList.Count; i++)
                {
                    if (languages.Contains(valueList[i].Value))
                    {
                        this.languageComboBox.Items.Add(valueList[i]);
                    }
                }
                this.LanguageType = Application.SpotPartsTreeLanguage;
                this.initializing = false;
            }
        }

        /// <summary>
        /// ファミリダイアログの閉じる
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RevitImportSettingsFamilyDialog_FormClosed(object sender, System.Windows.Forms.FormClosedEventArgs e)
        {
            // Runs on every close, OK or Cancel, so the size, the category and valid control
            // parameters are always kept.
            this.UpdateParameters();
        }

        /// <summary>
        /// カテゴリボタンのクリック
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CategoryButton_ButtonClick(object sender, System.EventArgs e)
        {
            // Ignored while the setter itself updates the buttons. Pipe and duct buttons set their
            // category directly. The machine button rebuilds the category from the current radio
            // and sharing state, so returning to machine restores the earlier data choice.
            if (this.initializing == true)
            {
                return;
            }

            var flatButton = sender as FlatButton;
            if (flatButton != null)
            {
                if (flatButton.Name == "categoryPipeAccessoryButton")
                {
                    this.PartsCategory = PartsCategories.PipeAccessory;
                }
                else if (flatButton.Name == "categoryDuctAccessoryButton")
                {
                    this.PartsCategory = PartsCategories.DuctAccessory;
                }
                else if (flatButton.Name == "categoryMachineButton")
                {
                    var category = PartsCategories.Machine;
                    if (this.radioButtonDataSystem.Checked == true)
                    {
                        category = PartsCategories.Machine;
                    }
                    else if (this.radioButtonDataUser.Checked == true)
                    {
                        category = PartsCategories.UserPart;
                    }
                    else if (this.radioButtonDataMaker.Checked == true)
                    {
                        category = PartsCategories.MakerPart;
                    }
                    else if (this.radioButtonDataSystemDesignSymbol.Checked == true)
                    {
                        category = PartsCategories.SystemDesignSymbol;
                    }
                    else if (this.radioButtonDataUserDesignSymbol.Checked == true)
                    {
                        category = PartsCategories.UserDesignSymbol;
                    }

                    if (this.sharingCheckBox.Checked == true)
                    {
                        if (category == PartsCategories.UserPart)
                        {
                            category = PartsCategories.SharingUserPart;
                        }
                        else if (category == PartsCategories.MakerPart)
                        {
                            category = PartsCategories.SharingMakerPart;
                        }
                        else if (category == PartsCategories.UserDesignSymbol)
                        {
                            category = PartsCategories.SharingUserDesignSymbol;
                        }
                    }

                    this.PartsCategory = category;
                }
            }
        }

        /// <summary>
        /// 言語コンボボックスのチェンジ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LanguageComboBox_SelectedIndexChanged(object sender, System.EventArgs e)
        {
            if (this.initializing == true) {
                return;
            }

            // Only a new mapping changes the application-wide language. While an existing one is
            // being edited, the change stays local to this dialog.
            if (this.isEditMode == false)
            {
                Application.SpotPartsTreeLanguage = this.LanguageType;
            }

            // The panel is told the new language before the tree is rebuilt in it.
            this.mappingPartsPanel.SetNextLanguage(this.LanguageType);
            this.SetPartsTree();
        }

        /// <summary>
        /// 共有部材のチェンジ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SharingCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.initializing == true)
            {
                return;
            }

            // The getter already reflects the new checkbox state, so reading the category and
            // writing it back reruns the setter. Example: machine with the user radio checked,
            // then checking the box, gives SharingUserPart. The sheet type becomes
            // UserEstimateSharing, or the missing-folder fallback runs.
            var category = this.PartsCategory;
            this.PartsCategory = category;
        }

        /// <summary>
        /// RGFボタンのチェンジ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void RGFButton_CheckedChange(object sender, System.EventArgs e)
        {
            // When the button is checked and a mapping exists, the RGF panel replaces the parts
            // panel and the mapping's parts information is loaded through the PartsInfo setter.
            // Unchecking puts the parts panel back. When it is checked but no mapping is found,
            // the panels stay as they are.
            RevitMEPFamilyMapping revitMEPFamilyMapping = null;
            if (this.initializing == true)
            {
                return;
            }

            if (this.useRgfMapping == true && this.rgfButton.Checked == true)
            {
                var family = this.mepFamily;
                if (this.mepRgfMappings.TryGetFamilyMappingInfo(((RevitEnum.BuiltInCategory)family.CategoryID).ToString(), family.Name, false, this.typeName, this.propertyKeys, ref revitMEPFamilyMapping) == true)
                {
                    this.mappingRGFPartsPanel.SetPartsTreeLabel(revitMEPFamilyMapping.PartsInfo);
                    this.rebroPartsPanel.Controls.Remove(this.mappingPartsPanel);
                    this.rebroPartsPanel.Controls.Add(this.mappingRGFPartsPanel);

                    this.PartsInfo = revitMEPFamilyMapping.PartsInfo;
                }
            }
            else
            {
                // Removing a control that rebroPartsPanel does not hold has no effect, so
                // unchecking works whichever panel is shown.
                this.rebroPartsPanel.Controls.Remove(this.mappingRGFPartsPanel);
                this.rebroPartsPanel.Controls.Add(this.mappingPartsPanel);
            }

            // While RGF is on, the category buttons, the sharing box, the language list and the
            // path label are disabled. Unchecking enables them again.
            foreach (Control control in this.Controls)
            {
                FlatButton button = control as FlatButton;
                if (button != null)
                {
                    const string namePrefix = "category";
                    if (button.Name.StartsWith(namePrefix))
                    {
                        button.Enabled = this.rgfButton.Checked ? false : true;
                    }
                }
            }

            this.sharingCheckBox.Enabled = this.rgfButton.Checked ? false : true;
            this.languageComboBox.Enabled = this.rgfButton.Checked ? false : true;
            this.labelSharingPath.Enabled = this.rgfButton.Checked ? false : true;
        }

        /// <summary>
        /// 部材種類のチェンジ
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void radioButtonData_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.initializing == true)
            {
                return;
            }

            var radioButton = sender as System.Windows.Forms.RadioButton;
            if (radioButton != null)
            {
                // A switch fires this handler for both the radio being unchecked and the one being
                // checked. Only the checked one continues, so the setter runs once per switch.
                if (radioButton.Checked == false)
                {
                    return;
                }

                // Same mapping as in CategoryButton_ButtonClick. Only one radio in panelPartsType
                // can be checked at a time, so the test order does not change the result.
                var category = PartsCategories.Machine;
                if (this.radioButtonDataSystem.Checked == true)
                {
                    category = PartsCategories.Machine;
                }
                else if (this.radioButtonDataUser.Checked == true)
                {
                    category = PartsCategories.UserPart;
                }
                else if (this.radioButtonDataMaker.Checked == true)
                {
                    category = PartsCategories.MakerPart;
                }
                else if (this.radioButtonDataSystemDesignSymbol.Checked == true)
                {
                    category = PartsCategories.SystemDesignSymbol;
                }
                else if (this.radioButtonDataUserDesignSymbol.Checked == true)
                {
                    category = PartsCategories.UserDesignSymbol;
                }

                if (this.sharingCheckBox.Checked == true)
                {
                    if (category == PartsCategories.UserPart)
                    {
                        category = PartsCategories.SharingUserPart;
                    }
                    else if (category == PartsCategories.MakerPart)
                    {
                        category = PartsCategories.SharingMakerPart;
                    }
                    else if (category == PartsCategories.UserDesignSymbol)
                    {
                        category = PartsCategories.SharingUserDesignSymbol;
                    }
                }

                this.PartsCategory = category;
            }
        }

        #region Dispose

        /// <summary>
        /// Disposes the components container when there is one. The base dispose sits in finally,
        /// so the form's own resources are released even if that step throws.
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

        #endregion
    }
}
