/*
 * Lets the user choose what a spot part replacement or reset applies: whether the referenced part
 * changes, whether the design symbol changes, and which properties are reset. The constructor
 * builds the property check list for its mode and restores the saved check states. The caller then
 * runs one of the InitializeChangePartsInformation or InitializeResetPartsInformation overloads,
 * which resolve the before and after PartsItems from the selected entities and render their
 * preview images. On Load the previews appear and UpdateAfPartsImage runs; it runs again on each
 * toggle of the two part boxes, keeping locked boxes, labels, frame sizes and back colours in
 * step. SetArgByDialog or SetArgByDialogForReset then copies the choices into the command
 * arguments, and closing the form stores the enabled property choices.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Commands.Parts;
using ValleLia.Databases;
using ValleLia.Entities.Facility;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using DpiHelper = ValleLia.Application.DpiHelper;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// The bf fields describe the selection as it is now and the af fields the result of the
    /// change. The after preview shows either the new or the old item in each slot, depending on
    /// the two part check boxes.
    /// </summary>
    public class SpotPartsEditCheckDialog : System.Windows.Forms.Form
    {
        /// <summary>
        /// Its DialogResult is OK; the form itself copies nothing on OK, since the caller reads the
        /// choices through SetArgByDialog or SetArgByDialogForReset.
        /// </summary>
        private System.Windows.Forms.Button okButton;
        private System.Windows.Forms.Button cancelButton;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.GroupBox propertyGroupBox;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label afPartsCategoryLabel;
        private System.Windows.Forms.TextBox afPartsNameTextBox;
        private ValleLia.Forms.Controls.FlatButton allUncheckButton;
        private ValleLia.Forms.Controls.FlatButton allCheckButton;
        /// <summary>
        /// Keyed list of property boxes whose keys depend on the constructor's mode and setting
        /// key: for example ChainedSize exists only in reset mode, and TypeNumber never exists in
        /// design symbol mode.
        /// </summary>
        private ValleLia.Forms.Controls.CheckBoxes propertyCheckBoxes;
        /// <summary>
        /// Holds the after part's category label and name text box; reset mode hides it and moves
        /// the controls below up by its height.
        /// </summary>
        private System.Windows.Forms.Panel afTreePanel;
        /// <summary>
        /// Decides whether the design symbol changes. Its CheckedChanged handler reruns
        /// UpdateAfPartsImage, which may in turn set or lock refPartsCheckBox.
        /// </summary>
        private System.Windows.Forms.CheckBox designSymbolPartsCheckBox;
        /// <summary>
        /// Decides whether the referenced part changes. CheckRefParts reads it, and SetArgByDialog
        /// clears the generated part item when it is off.
        /// </summary>
        private System.Windows.Forms.CheckBox refPartsCheckBox;
        /// <summary>
        /// The four bf controls show the selection as it stands; Load hides the symbol frame when
        /// there is no separate before symbol.
        /// </summary>
        private System.Windows.Forms.PictureBox bfRefPartsFramePictureBox;
        private System.Windows.Forms.PictureBox bfSymbolPartsFramePictureBox;
        private System.Windows.Forms.PictureBox bfSymbolPartsPictureBox;
        private System.Windows.Forms.PictureBox bfRefPartsPictureBox;
        private System.Windows.Forms.Label bfRefPartsLabel;
        private System.Windows.Forms.Label bfSymbolPartsLabel;
        /// <summary>
        /// Frame behind the after part preview. UpdateAfPartsImage stretches it over the symbol
        /// frame's area and later restores it to baseAfRefPartsFrameHeight.
        /// </summary>
        private System.Windows.Forms.PictureBox afRefPartsFramePictureBox;
        private System.Windows.Forms.PictureBox afSymbolPartsFramePictureBox;
        private System.Windows.Forms.PictureBox afSymbolPartsPictureBox;
        private System.Windows.Forms.PictureBox afRefPartsPictureBox;
        private System.Windows.Forms.Label afRefPartsLabel;
        private System.Windows.Forms.Label afSymbolPartsLabel;
        /// <summary>
        /// The two arrows between the before and after columns get the shared TranslationRight
        /// image on Load.
        /// </summary>
        private System.Windows.Forms.PictureBox refPartsArrowPictureBox;
        private System.Windows.Forms.PictureBox symbolPartsArrowPictureBox;
        /// <summary>
        /// Shown only in reset mode outside design symbol mode, and then only while the referenced
        /// part has a newer sheet revision.
        /// </summary>
        private System.Windows.Forms.Label refPartsLabel;
        private System.Windows.Forms.GroupBox partsGroupBox;

        /// <summary>
        /// 必要なデザイナ変数です。
        /// </summary>
        private System.ComponentModel.Container components = null;

        /// <summary>
        /// 図面記号変換モードかを作成時に設定する。Loadイベントで使用するのでダイアログ表示後の変更はだめ。
        /// </summary>
        private bool isDesignSymbolMode = false;

        /// <summary>
        /// 初期化が完了しているか示す。
        /// </summary>
        private bool isInitialized = false;

        /// <summary>
        /// バックアップした afRefPartsFramePictureBox.Height
        /// </summary>
        private int baseAfRefPartsFrameHeight = 0;

        /// <summary>
        /// Spotパーツ変換の設定キーです。
        /// </summary>
        private string settingKey = null;

        #region フォームで設定

        /// <summary>
        /// 変更前の部材項目。
        /// </summary>
        private ValleLia.Databases.PartsItem bfRefPartsItem = null;

        /// <summary>
        /// 変更前の記号部品項目。
        /// </summary>
        private ValleLia.Databases.PartsItem bfSymbolPartsItem = null;

        /// <summary>
        /// 変更後のパーツが記号部品生成モードで使われる記号の参照元部材項目。
        /// 記号部品にsubとか付いてる記号の場合、変更後の図面記号がsubとか付いてる記号なので。
        /// </summary>
        private ValleLia.Databases.PartsItem afRefPartsItemOfNowSymbolParts = null;

        /// <summary>
        /// 変更後のパーツの参照元部材項目。
        /// </summary>
        private ValleLia.Databases.PartsItem afRefPartsItem = null;

        /// <summary>
        /// 変更後のパーツの記号部品項目。
        /// </summary>
        private ValleLia.Databases.PartsItem afSymbolPartsItem = null;
        /// <summary>
        /// 変更前の部材の画像。
        /// </summary>
        private Image BfRefPartsImage = null;

        /// <summary>
        /// 変更前の図面記号の画像。
        /// </summary>
        private Image BfSymbolPartsImage = null;

        /// <summary>
        /// 変更後の部材の画像。
        /// </summary>
        private Image AfRefPartsImage = null;

        /// <summary>
        /// 変更後でIsResetDesignSymbolSameRefPartsOfNowSymbolPartsがfalseの時の図面記号から参照された部材の画像。
        /// </summary>
        private Image AfRefPartsOfNowSymbolPartsImage = null;

        /// <summary>
        /// 変更後の図面記号の画像。
        /// </summary>
        private Image AfSymbolPartsImage = null;

        /// <summary>
        /// 変更後の図面記号がnullで参照元部材が設定された場合の図面記号用の画像の参照元部材の画像。
        /// </summary>
        private Image AfSymbolPartsOfRefPartsImage = null;

        /// <summary>
        /// ダイアログのModeがリセットの時。
        /// </summary>
        private bool isResetMode = false;

        /// <summary>
        /// 変更後の図面記号の全要素の参照部材が同じか。
        /// </summary>
        private bool isResetDesignSymbolSameRefParts = false;

        /// <summary>
        /// 変更後の図面記号の全要素の参照部材が図面記号から参照されている部材と同じか。
        /// </summary>
        private bool isResetDesignSymbolSameRefPartsOfNowSymbolParts = false;

        /// <summary>
        ///  リセット時に入力された図面記号の要素の配線方式が2線式か。
        /// </summary>
        private bool isDesignSymbolElBoxMode = false;

        /// <summary>
        /// バックアップした propertyCheckBoxes.Checked["SymbolSubScript"]
        /// </summary>
        private bool backupResetSymbolSubScriptChecked = false;

        /// <summary>
        /// バックアップした propertyCheckBoxes.Checked["SymbolRatio"]
        /// </summary>
        private bool backupResetSymbolRatioChecked = false;
        #endregion

        #region public
        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpotPartsEditCheckDialog(string settingKey, bool isDesignSymbolMode, SpotPartsCommandArg.SpotPartsModes editMode, bool isResetMode)
        {
            // isThrow becomes true only after every step below has run, so the finally block can
            // tell an escaping exception from success without catching it.
            bool isThrow = false;

            try
            {
                //
                // Windows フォーム デザイナ サポートに必要です。
                //
                this.InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;

                this.settingKey = settingKey;
                this.isDesignSymbolMode = isDesignSymbolMode;
                this.isResetMode = isResetMode;

                // One property row in device pixels. The height changes below add whole rows: if
                // ToDevice returns 22, ReplaceParts grows the form by 22 and other commands grow
                // it by 66.
                double y20 = DpiHelper.ToDevice(22d);

                // Design symbol mode lists six properties. Part-level items such as type number,
                // part information and parametric values have no box here, and
                // SetArgByDialog_SetChangePartsArg sets their flags itself.
                if (isDesignSymbolMode == true)
                {
                    this.propertyCheckBoxes.AddCheckBox("Name", "名称", true);
                    this.propertyCheckBoxes.AddCheckBox("Aggregate", "拾い集計", true);
                    this.propertyCheckBoxes.AddCheckBox("ElectricAttribute", "電気属性", true);
                    this.propertyCheckBoxes.AddCheckBox("SymbolSubScript", "単線の添字", true);
                    this.propertyCheckBoxes.AddCheckBox("SymbolRatio", "単線の倍率", true);
                    this.propertyCheckBoxes.AddCheckBox("Illumination", "配光データ", true);

                }
                else
                {
                    // ReplaceParts gets one extra row. Other commands get three rows, because they
                    // also list PartsCodeAndSubCode and ElectricAttribute.
                    if (settingKey == "Cmd.Parts.ReplaceParts")
                    {
                        this.Height += (int)y20;
                    }
                    else
                    {
                        // Subtracting a negative triple grows the form by three rows.
                        this.Height -= (int)(y20 * -3);
                        this.propertyCheckBoxes.AddCheckBox("PartsCodeAndSubCode", "機器番号・枝番号", true);

                    }

                    this.propertyCheckBoxes.AddCheckBox("Name", "名称", true);
                    this.propertyCheckBoxes.AddCheckBox("TypeNumber", "型番", true);
                    this.propertyCheckBoxes.AddCheckBox("PartsInformation", "部材情報", true);
                    this.propertyCheckBoxes.AddCheckBox("Aggregate", "拾い集計", true);
                    if (settingKey != "Cmd.Parts.ReplaceParts")
                    {
                        this.propertyCheckBoxes.AddCheckBox("ElectricAttribute", "電気属性", true);
                    }
                    this.propertyCheckBoxes.AddCheckBox("SymbolSubScript", "単線の添字", true);
                    this.propertyCheckBoxes.AddCheckBox("SymbolRatio", "単線の倍率", true);
                    // ChainedSize is listed only in reset mode; in normal mode
                    // SetArgByDialog_SetChangePartsArg resets chained size unconditionally.
                    if (isResetMode == true)
                    {
                        this.propertyCheckBoxes.AddCheckBox("ChainedSize", "接続口情報", true);
                    }
                    this.propertyCheckBoxes.AddCheckBox("Parametric", "パラメトリックのパラメータ値", true);
                    this.propertyCheckBoxes.AddCheckBox("Illumination", "配光データ", true);
                }

                // Reset mode has no target tree item to name, so the panel is hidden. The form
                // shrinks by the panel height and both group boxes move up by it. The property
                // group also gains that height, so its bottom edge stays where it was.
                if (this.isResetMode == true)
                {
                    int treePanelHeight = this.afTreePanel.Height;
                    this.afTreePanel.Visible = false;
                    this.Height -= treePanelHeight;
                    this.partsGroupBox.Top -= treePanelHeight;
                    this.propertyGroupBox.Top -= treePanelHeight;
                    this.propertyGroupBox.Height += treePanelHeight;
                    if (isDesignSymbolMode == true)
                    {
                        this.Text = "単線記号を基準にリセット";
                    }
                    else
                    {
                        this.Text = "複線部材を基準にリセット";
                    }
                    this.label1.Text = "リセットする項目にチェックを入れてください。";
                }
                else
                {
                    // Outside reset mode, the symbol box is disabled in design symbol mode and the
                    // ref box with its label otherwise. Their states then come from
                    // AcquireParameters and UpdateAfPartsImage rather than from the user.
                    if (isDesignSymbolMode == true)
                    {
                        this.designSymbolPartsCheckBox.Enabled = false;
                    }
                    else
                    {
                        this.refPartsCheckBox.Enabled = false;
                        this.refPartsLabel.Enabled = false;
                    }
                }

                // Runs after every property box is added, so each saved value finds its key.
                // isInitialized is still false, so the CheckedChanged handlers fired by setting
                // the part boxes return at once.
                AcquireParameters(editMode);

                isThrow = true;
            }
            finally
            {
                // isThrow is still false only when something above threw; the half-built form is
                // disposed and the exception keeps propagating.
                if (isThrow == false)
                {
                    base.Dispose(true);
                }
            }
        }

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpotPartsEditCheckDialog(string settingKey, bool isDesignSymbolMode, SpotPartsCommandArg.SpotPartsModes editMode)
            : this(settingKey, isDesignSymbolMode, editMode, false)
        {

        }


        /// <summary>
        /// コンストラクタ
        /// </summary>
        public SpotPartsEditCheckDialog(string settingKey)
            : this(settingKey,
                    false, SpotPartsCommandArg.SpotPartsModes.EditAll, false)
        {

        }

        /// <summary>
        /// 使用しているリソースをすべてクリーンアップします。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only on explicit disposal does the designer container release its components.
            if (disposing)
            {
                if (this.components != null)
                {
                    this.components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        #endregion

        #region Windows フォーム デザイナで生成されたコード
        /// <summary>
        /// デザイナ サポートに必要なメソッドです。このメソッドの内容を
        /// コード エディタで変更しないでください。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SpotPartsEditCheckDialog));
            this.okButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.propertyGroupBox = new System.Windows.Forms.GroupBox();
            this.propertyCheckBoxes = new ValleLia.Forms.Controls.CheckBoxes();
            this.label4 = new System.Windows.Forms.Label();
            this.afPartsCategoryLabel = new System.Windows.Forms.Label();
            this.afPartsNameTextBox = new System.Windows.Forms.TextBox();
            this.allUncheckButton = new ValleLia.Forms.Controls.FlatButton();
            this.allCheckButton = new ValleLia.Forms.Controls.FlatButton();
            this.afTreePanel = new System.Windows.Forms.Panel();
            this.designSymbolPartsCheckBox = new System.Windows.Forms.CheckBox();
            this.refPartsCheckBox = new System.Windows.Forms.CheckBox();
            this.bfRefPartsFramePictureBox = new System.Windows.Forms.PictureBox();
            this.bfSymbolPartsFramePictureBox = new System.Windows.Forms.PictureBox();
            this.bfSymbolPartsPictureBox = new System.Windows.Forms.PictureBox();
            this.bfRefPartsPictureBox = new System.Windows.Forms.PictureBox();
            this.bfRefPartsLabel = new System.Windows.Forms.Label();
            this.bfSymbolPartsLabel = new System.Windows.Forms.Label();
            this.afRefPartsFramePictureBox = new System.Windows.Forms.PictureBox();
            this.afSymbolPartsFramePictureBox = new System.Windows.Forms.PictureBox();
            this.afSymbolPartsPictureBox = new System.Windows.Forms.PictureBox();
            this.afRefPartsPictureBox = new System.Windows.Forms.PictureBox();
            this.afRefPartsLabel = new System.Windows.Forms.Label();
            this.afSymbolPartsLabel = new System.Windows.Forms.Label();
            this.refPartsArrowPictureBox = new System.Windows.Forms.PictureBox();
            this.symbolPartsArrowPictureBox = new System.Windows.Forms.PictureBox();
            this.refPartsLabel = new System.Windows.Forms.Label();
            this.partsGroupBox = new System.Windows.Forms.GroupBox();
            this.propertyGroupBox.SuspendLayout();
            this.afTreePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bfRefPartsFramePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bfSymbolPartsFramePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bfSymbolPartsPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bfRefPartsPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.afRefPartsFramePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.afSymbolPartsFramePictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.afSymbolPartsPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.afRefPartsPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.refPartsArrowPictureBox)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.symbolPartsArrowPictureBox)).BeginInit();
            this.partsGroupBox.SuspendLayout();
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
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // propertyGroupBox
            // 
            resources.ApplyResources(this.propertyGroupBox, "propertyGroupBox");
            this.propertyGroupBox.Controls.Add(this.propertyCheckBoxes);
            this.propertyGroupBox.Name = "propertyGroupBox";
            this.propertyGroupBox.TabStop = false;
            // 
            // propertyCheckBoxes
            // 
            resources.ApplyResources(this.propertyCheckBoxes, "propertyCheckBoxes");
            this.propertyCheckBoxes.Name = "propertyCheckBoxes";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // afPartsCategoryLabel
            // 
            resources.ApplyResources(this.afPartsCategoryLabel, "afPartsCategoryLabel");
            this.afPartsCategoryLabel.Name = "afPartsCategoryLabel";
            // 
            // afPartsNameTextBox
            // 
            resources.ApplyResources(this.afPartsNameTextBox, "afPartsNameTextBox");
            this.afPartsNameTextBox.Name = "afPartsNameTextBox";
            this.afPartsNameTextBox.ReadOnly = true;
            // 
            // allUncheckButton
            // 
            resources.ApplyResources(this.allUncheckButton, "allUncheckButton");
            this.allUncheckButton.BackColor = System.Drawing.SystemColors.Control;
            this.allUncheckButton.FlatStyle = false;
            this.allUncheckButton.Name = "allUncheckButton";
            this.allUncheckButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            this.allUncheckButton.ButtonClick += new System.EventHandler(this.AllUncheckButton_Click);
            // 
            // allCheckButton
            // 
            resources.ApplyResources(this.allCheckButton, "allCheckButton");
            this.allCheckButton.BackColor = System.Drawing.SystemColors.Control;
            this.allCheckButton.FlatStyle = false;
            this.allCheckButton.Name = "allCheckButton";
            this.allCheckButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Right;
            this.allCheckButton.ButtonClick += new System.EventHandler(this.AllCheckButton_Click);
            // 
            // afTreePanel
            // 
            resources.ApplyResources(this.afTreePanel, "afTreePanel");
            this.afTreePanel.Controls.Add(this.afPartsNameTextBox);
            this.afTreePanel.Controls.Add(this.label4);
            this.afTreePanel.Controls.Add(this.afPartsCategoryLabel);
            this.afTreePanel.Name = "afTreePanel";
            // 
            // designSymbolPartsCheckBox
            // 
            resources.ApplyResources(this.designSymbolPartsCheckBox, "designSymbolPartsCheckBox");
            this.designSymbolPartsCheckBox.Name = "designSymbolPartsCheckBox";
            this.designSymbolPartsCheckBox.UseVisualStyleBackColor = true;
            this.designSymbolPartsCheckBox.CheckedChanged += new System.EventHandler(this.DesignSymbolPartsCheckBox_CheckedChanged);
            // 
            // refPartsCheckBox
            // 
            resources.ApplyResources(this.refPartsCheckBox, "refPartsCheckBox");
            this.refPartsCheckBox.Name = "refPartsCheckBox";
            this.refPartsCheckBox.UseVisualStyleBackColor = true;
            this.refPartsCheckBox.CheckedChanged += new System.EventHandler(this.RefPartsCheckBox_CheckedChanged);
            // 
            // bfRefPartsFramePictureBox
            // 
            resources.ApplyResources(this.bfRefPartsFramePictureBox, "bfRefPartsFramePictureBox");
            this.bfRefPartsFramePictureBox.BackColor = System.Drawing.SystemColors.Window;
            this.bfRefPartsFramePictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.bfRefPartsFramePictureBox.Name = "bfRefPartsFramePictureBox";
            this.bfRefPartsFramePictureBox.TabStop = false;
            // 
            // bfSymbolPartsFramePictureBox
            // 
            resources.ApplyResources(this.bfSymbolPartsFramePictureBox, "bfSymbolPartsFramePictureBox");
            this.bfSymbolPartsFramePictureBox.BackColor = System.Drawing.SystemColors.Window;
            this.bfSymbolPartsFramePictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.bfSymbolPartsFramePictureBox.Name = "bfSymbolPartsFramePictureBox";
            this.bfSymbolPartsFramePictureBox.TabStop = false;
            // 
            // bfSymbolPartsPictureBox
            // 
            resources.ApplyResources(this.bfSymbolPartsPictureBox, "bfSymbolPartsPictureBox");
            this.bfSymbolPartsPictureBox.BackColor = System.Drawing.SystemColors.Window;
            this.bfSymbolPartsPictureBox.Name = "bfSymbolPartsPictureBox";
            this.bfSymbolPartsPictureBox.TabStop = false;
            // 
            // bfRefPartsPictureBox
            // 
            resources.ApplyResources(this.bfRefPartsPictureBox, "bfRefPartsPictureBox");
            this.bfRefPartsPictureBox.BackColor = System.Drawing.SystemColors.Window;
            this.bfRefPartsPictureBox.Name = "bfRefPartsPictureBox";
            this.bfRefPartsPictureBox.TabStop = false;
            // 
            // bfRefPartsLabel
            // 
            resources.ApplyResources(this.bfRefPartsLabel, "bfRefPartsLabel");
            this.bfRefPartsLabel.BackColor = System.Drawing.SystemColors.Window;
            this.bfRefPartsLabel.Name = "bfRefPartsLabel";
            // 
            // bfSymbolPartsLabel
            // 
            resources.ApplyResources(this.bfSymbolPartsLabel, "bfSymbolPartsLabel");
            this.bfSymbolPartsLabel.BackColor = System.Drawing.SystemColors.Window;
            this.bfSymbolPartsLabel.Name = "bfSymbolPartsLabel";
            // 
            // afRefPartsFramePictureBox
            // 
            resources.ApplyResources(this.afRefPartsFramePictureBox, "afRefPartsFramePictureBox");
            this.afRefPartsFramePictureBox.BackColor = System.Drawing.SystemColors.Window;
            this.afRefPartsFramePictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.afRefPartsFramePictureBox.Name = "afRefPartsFramePictureBox";
            this.afRefPartsFramePictureBox.TabStop = false;
            // 
            // afSymbolPartsFramePictureBox
            // 
            resources.ApplyResources(this.afSymbolPartsFramePictureBox, "afSymbolPartsFramePictureBox");
            this.afSymbolPartsFramePictureBox.BackColor = System.Drawing.SystemColors.Window;
            this.afSymbolPartsFramePictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.afSymbolPartsFramePictureBox.Name = "afSymbolPartsFramePictureBox";
            this.afSymbolPartsFramePictureBox.TabStop = false;
            // 
            // afSymbolPartsPictureBox
            // 
            resources.ApplyResources(this.afSymbolPartsPictureBox, "afSymbolPartsPictureBox");
            this.afSymbolPartsPictureBox.BackColor = System.Drawing.SystemColors.Window;
            this.afSymbolPartsPictureBox.Name = "afSymbolPartsPictureBox";
            this.afSymbolPartsPictureBox.TabStop = false;
            // 
            // afRefPartsPictureBox
            // 
            resources.ApplyResources(this.afRefPartsPictureBox, "afRefPartsPictureBox");
            this.afRefPartsPictureBox.BackColor = System.Drawing.SystemColors.Window;
            this.afRefPartsPictureBox.Name = "afRefPartsPictureBox";
            this.afRefPartsPictureBox.TabStop = false;
            // 
            // afRefPartsLabel
            // 
            resources.ApplyResources(this.afRefPartsLabel, "afRefPartsLabel");
            this.afRefPartsLabel.BackColor = System.Drawing.SystemColors.Window;
            this.afRefPartsLabel.Name = "afRefPartsLabel";
            // 
            // afSymbolPartsLabel
            // 
            resources.ApplyResources(this.afSymbolPartsLabel, "afSymbolPartsLabel");
            this.afSymbolPartsLabel.BackColor = System.Drawing.SystemColors.Window;
            this.afSymbolPartsLabel.Name = "afSymbolPartsLabel";
            // 
            // refPartsArrowPictureBox
            // 
            resources.ApplyResources(this.refPartsArrowPictureBox, "refPartsArrowPictureBox");
            this.refPartsArrowPictureBox.Name = "refPartsArrowPictureBox";
            this.refPartsArrowPictureBox.TabStop = false;
            // 
            // symbolPartsArrowPictureBox
            // 
            resources.ApplyResources(this.symbolPartsArrowPictureBox, "symbolPartsArrowPictureBox");
            this.symbolPartsArrowPictureBox.Name = "symbolPartsArrowPictureBox";
            this.symbolPartsArrowPictureBox.TabStop = false;
            // 
            // refPartsLabel
            // 
            resources.ApplyResources(this.refPartsLabel, "refPartsLabel");
            this.refPartsLabel.Name = "refPartsLabel";
            // 
            // partsGroupBox
            // 
            resources.ApplyResources(this.partsGroupBox, "partsGroupBox");
            this.partsGroupBox.Controls.Add(this.refPartsLabel);
            this.partsGroupBox.Controls.Add(this.symbolPartsArrowPictureBox);
            this.partsGroupBox.Controls.Add(this.refPartsArrowPictureBox);
            this.partsGroupBox.Controls.Add(this.afSymbolPartsLabel);
            this.partsGroupBox.Controls.Add(this.afRefPartsLabel);
            this.partsGroupBox.Controls.Add(this.afRefPartsPictureBox);
            this.partsGroupBox.Controls.Add(this.afSymbolPartsPictureBox);
            this.partsGroupBox.Controls.Add(this.afSymbolPartsFramePictureBox);
            this.partsGroupBox.Controls.Add(this.afRefPartsFramePictureBox);
            this.partsGroupBox.Controls.Add(this.bfSymbolPartsLabel);
            this.partsGroupBox.Controls.Add(this.bfRefPartsLabel);
            this.partsGroupBox.Controls.Add(this.bfRefPartsPictureBox);
            this.partsGroupBox.Controls.Add(this.bfSymbolPartsPictureBox);
            this.partsGroupBox.Controls.Add(this.bfSymbolPartsFramePictureBox);
            this.partsGroupBox.Controls.Add(this.bfRefPartsFramePictureBox);
            this.partsGroupBox.Controls.Add(this.refPartsCheckBox);
            this.partsGroupBox.Controls.Add(this.designSymbolPartsCheckBox);
            this.partsGroupBox.Name = "partsGroupBox";
            this.partsGroupBox.TabStop = false;
            // 
            // SpotPartsEditCheckDialog
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.afTreePanel);
            this.Controls.Add(this.allCheckButton);
            this.Controls.Add(this.allUncheckButton);
            this.Controls.Add(this.partsGroupBox);
            this.Controls.Add(this.propertyGroupBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SpotPartsEditCheckDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.SpotPartsEditCheckDialog_FormClosed);
            this.Load += new System.EventHandler(this.SpotPartsEditCheckDialog_Load);
            this.propertyGroupBox.ResumeLayout(false);
            this.afTreePanel.ResumeLayout(false);
            this.afTreePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.bfRefPartsFramePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bfSymbolPartsFramePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bfSymbolPartsPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bfRefPartsPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.afRefPartsFramePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.afSymbolPartsFramePictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.afSymbolPartsPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.afRefPartsPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.refPartsArrowPictureBox)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.symbolPartsArrowPictureBox)).EndInit();
            this.partsGroupBox.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        #region IsFollowRefParts
        /// <summary>
        /// 変更前の部材が図面記号の部材だったら1
        /// </summary>
        private bool IsBfDesignSymbol
        {
            // True unless both before items exist and share a FullID. A plain part, stored in both
            // slots, gives false; an empty selection, where both are null, gives true.
            get
            {
                bool ret;

                ret = !(this.bfRefPartsItem != null && this.bfSymbolPartsItem != null && this.bfRefPartsItem.FullID == this.bfSymbolPartsItem.FullID);

                // Keeps the form reachable up to this point, as in every member here that calls
                // it.
                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// 変更後の部材が図面記号の部材だったら1
        /// </summary>
        private bool IsAfDesignSymbol
        {
            get
            {
                bool ret;

                // Same rule for the after items. The part reset path stores one item in both
                // slots, which makes this false whenever a common part was found.
                ret = !(this.afRefPartsItem != null && this.afSymbolPartsItem != null && this.afRefPartsItem.FullID == this.afSymbolPartsItem.FullID);

                GC.KeepAlive(this);
                return ret;
            }
        }
        #endregion

        /// <summary>
        /// Plain read access to the before symbol item, used for the labels.
        /// </summary>
        private ValleLia.Databases.PartsItem BfSymbolPartsItem
        {
            get
            {
                return this.bfSymbolPartsItem;
            }
        }

        private ValleLia.Databases.PartsItem AfSymbolPartsItem
        {
            get
            {
                return this.afSymbolPartsItem;
            }
        }

        private ValleLia.Databases.PartsItem BfRefPartsItem
        {
            get
            {
                return this.bfRefPartsItem;
            }
        }

        private ValleLia.Databases.PartsItem AfRefPartsItem
        {
            get
            {
                // In design symbol reset with the symbol box unchecked, the current symbol stays.
                // The part that symbol refers to is therefore shown and labelled, instead of the
                // part the new symbol refers to.
                if (this.isResetMode == true && this.isDesignSymbolMode == true && this.designSymbolPartsCheckBox.Checked == false)
                {
                    return this.afRefPartsItemOfNowSymbolParts;
                }
                else
                {
                    return this.afRefPartsItem;
                }
            }
        }

        #region リビジョン
        /// <summary>
        /// リビジョンが上がった参照元部材があるか。
        /// </summary>
        private bool IsRefPartsRevisionEnabled
        {
            get
            {
                bool ret;

                // Needs both ref items. It is true only when the before part uses revisions and
                // its sheet revision ID differs from the after part's; equal IDs or a part without
                // revisions give false.
                if (this.bfRefPartsItem != null && this.afRefPartsItem != null && this.bfRefPartsItem.IsNeedRevision() == true && this.bfRefPartsItem.SheetRevisionID != this.afRefPartsItem.SheetRevisionID)
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                }

                GC.KeepAlive(this);
                return ret;
            }
        }

        /// <summary>
        /// リビジョンが上がった記号部材があるか。
        /// </summary>
        private bool IsSymbolPartsRevisionEnabled
        {
            get
            {
                bool ret;

                // Same test for the symbol items; in design symbol reset mode it decides whether
                // the symbol box is enabled.
                if (this.bfSymbolPartsItem != null && this.afSymbolPartsItem != null && this.bfSymbolPartsItem.IsNeedRevision() == true && this.bfSymbolPartsItem.SheetRevisionID != this.afSymbolPartsItem.SheetRevisionID)
                {
                    ret = true;
                }
                else
                {
                    ret = false;
                }

                GC.KeepAlive(this);
                return ret;
            }
        }
        #endregion

        /// <summary>
        /// 通常モードの初期表示情報を設定する。
        /// </summary>
        private void InitializeChangePartsInformation(ValleLia.Databases.PartsItem afRefPartsItem, ValleLia.Databases.PartsItem afSymbolPartsItem,
            SettingsProvider parametricParameters, PartsDatas partsProperties,
            SpotPartsCommandArg arg, Command command, List<FacilityEntity> editSelectEntities, Matrix rotateMatrix)
        {
            //
            // リードパーツ
            //
            {
                // afRefPartsItem is dereferenced here without a check, so every caller must supply
                // a part. The Parametric entry is on only when that part is parametric.
                bool enabled = false;

                if (afRefPartsItem.IsParametric == true)
                {
                    enabled = true;
                }

                this.propertyCheckBoxes["Parametric"] = enabled;
            }

            //
            // 照明器具
            //
            {
                bool enabled = false;
                string aggregateGroupKey = null;

                // Luminaire detection: an AggregateGroupKey in the generation properties wins. The
                // new part's own key is used only when that value is null or empty.
                if (partsProperties != null)
                {
                    aggregateGroupKey = partsProperties.GetValue("AggregateGroupKey");
                }

                if (string.IsNullOrEmpty(aggregateGroupKey) == true)
                {
                    aggregateGroupKey = afRefPartsItem.GetPropertyValue("AggregateGroupKey");

                    // In design symbol mode the symbol's own key replaces the part's key when the
                    // symbol refers to the dummy part, or, with arg present, to a part that
                    // FindPartsItem resolves as a user part. The assignment inside the condition
                    // runs only when arg is not null.
                    if (this.isDesignSymbolMode == true && afSymbolPartsItem != null)
                    {
                        PartsID refPartsID;
                        PartsItem refPartsItem;

                        refPartsID = afSymbolPartsItem.GetDesignSymbolRefPartsID();
                        if (refPartsID.IsDummy() == true || (arg != null && (refPartsItem = arg.FindPartsItem(refPartsID)) != null && refPartsItem.IsUserParts() == true))
                        {
                            aggregateGroupKey = afSymbolPartsItem.GetPropertyValue("AggregateGroupKey");
                        }
                    }
                }

                // Only the exact key Luminaire turns the Illumination entry on; any other key,
                // null or empty leaves it off.
                if (aggregateGroupKey == "Luminaire")
                {
                    enabled = true;
                }

                this.propertyCheckBoxes["Illumination"] = enabled;
            }

            //
            // 見た目
            //
            this.InitializeBfImages(command, editSelectEntities, rotateMatrix);

            // Large preview of the new part at 112×64 logical pixels, drawn with the given
            // parametric values.
            this.AfRefPartsImage = DesignSymbolCtrl.CreateRefPartsImage(null, command, afRefPartsItem, rotateMatrix, parametricParameters, DpiHelper.ToDevice(new Size(112, 64)), false);

            bool exist_afSymbolPartsItem = true;
            // With no design symbol the part stands in for its own symbol. SetAfPartsType then
            // stores the same item twice, which makes IsAfDesignSymbol false.
            if (afSymbolPartsItem == null)
            {
                afSymbolPartsItem = afRefPartsItem;
                exist_afSymbolPartsItem = false;
            }

            // Symbol-sized 64×48 drawing of the part itself, built in every case because
            // UpdateAfPartsImage may show it in the symbol slot even when a symbol exists.
            this.AfSymbolPartsOfRefPartsImage = DesignSymbolCtrl.CreateRefPartsImage(null, command, afRefPartsItem, rotateMatrix, parametricParameters, DpiHelper.ToDevice(new Size(64, 48)), true);

            if (exist_afSymbolPartsItem == true)
            {
                this.AfSymbolPartsImage = DesignSymbolCtrl.CreateSymbolImage(null, false, command, afSymbolPartsItem, DpiHelper.ToDevice(new Size(64, 48)));
            }
            else
            {
                this.AfSymbolPartsImage = this.AfSymbolPartsOfRefPartsImage;
            }

            // Must run before the name block below, which reads this.afSymbolPartsItem: the
            // symbol, or the part when there is no symbol.
            SetAfPartsType(afRefPartsItem, afSymbolPartsItem);

            //
            // 変更後の部材名
            //
            string partsName = this.afSymbolPartsItem.GetPropertyValue("名称");
            // Fallback text is the 名称 property and the item name. When the tree lookup below finds
            // the item, the name is replaced by its folder path; the type number stays.
            string typeNumber = this.afSymbolPartsItem.ItemName;
            PartsSheetFileTypes sheetFileType = 0;
            SpotPartsTreeLanguage language = 0;
            SpotPartsTreeItem treeItem;
            {
                // A command argument with a tree list supplies the tree item, file type and
                // language. Otherwise the parts folders are searched, and that search fills both
                // of them by ref.
                if (arg != null && arg.SelectTreeList != null)
                {
                    treeItem = arg.SelectTreeList.FindTreeItemAll(this.afSymbolPartsItem.ParentFolder.FolderFullID);

                    sheetFileType = arg.DlgFileType;
                    language = arg.SelectedLanguage;
                }
                else
                {
                    treeItem = PartsFolder.FindSpotPartsTreeItem(this.afSymbolPartsItem.ParentFolder.FolderFullID, ref sheetFileType, ref language);
                }
            }

            // Builds the folder path upward from the item's folder and leaves out the two top
            // levels. For Root > A > B > C holding the item, C is added, then B, and the loop
            // stops at A because A's parent Root has no parent, giving B/C.
            if (treeItem != null)
            {
                partsName = "";
                SpotPartsTree parent, spotParts = treeItem.Parent;
                if (spotParts != null)
                {
                    do
                    {
                        parent = spotParts.Parent;
                        if (parent == null || parent.Parent == null)
                        {
                            break;
                        }

                        if (string.IsNullOrEmpty(partsName) == true)
                        {
                            partsName = spotParts.Name;
                        }
                        else
                        {
                            partsName = spotParts.Name + "/" + partsName;
                        }

                        spotParts = spotParts.Parent;
                    }
                    while (spotParts != null);
                }
            }

            // Shows the bracketed sheet kind, then the name or path and the type number on two
            // lines.
            this.SetAfPartsName(sheetFileType, partsName, typeNumber);

            // Runs last, since it reads this.afSymbolPartsItem as set above.
            this.InitializeChangePartsInformation_SetDesignSymbolElBoxMode(arg, editSelectEntities);
        }

        /// <summary>
        /// 通常モードの初期表示情報を設定する。
        /// </summary>
        private void InitializeChangePartsInformation(GeneratePartsArg generatePartsArg, SpotPartsCommandArg arg, Command command, List<FacilityEntity> editSelectEntities, Matrix rotateMatrix)
        {
            // Unpacks the generation argument into its part, design symbol, parametric values and
            // property data.
            this.InitializeChangePartsInformation(generatePartsArg.PartsItem, generatePartsArg.DesignSymbolPartsItem, generatePartsArg.ParametricParameters, generatePartsArg.PartsProperties, arg, command, editSelectEntities, rotateMatrix);
        }

        /// <summary>
        /// 通常モードの初期表示情報を設定する。IsResetMode = false のみで呼ばれる。
        /// </summary>
        public void InitializeChangePartsInformation(GeneratePartsArg generatePartsArg, Command command, DbEntities editSelectEntities, Matrix rotateMatrix)
        {
            // Keeps only FacilityEntity items, so other database entities are ignored by the image
            // and ElBox checks. This path has no SpotPartsCommandArg, so every step that needs arg
            // is skipped.
            List<FacilityEntity> list = new List<FacilityEntity>();
            foreach (DbEntity dbEnt in editSelectEntities)
            {
                FacilityEntity ent = dbEnt as FacilityEntity;

                if (ent != null)
                {
                    list.Add(ent);
                }
            }

            this.InitializeChangePartsInformation(generatePartsArg, null, command, list, rotateMatrix);
        }

        /// <summary>
        /// 通常モードの初期表示情報を設定する。
        /// </summary>
        public void InitializeChangePartsInformation(GeneratePartsArg generatePartsArg, SpotPartsCommandArg arg)
        {
            // Takes the command, selection and rotation from arg, which is dereferenced here and
            // so cannot be null.
            this.InitializeChangePartsInformation(generatePartsArg, arg, arg.Command, arg.EditSelectEntities, arg.RotateMatrix);
        }

        /// <summary>
        /// InitializeChangePartsInformationのIsDesignSymbolElBoxModeの設定
        /// </summary>
        private void InitializeChangePartsInformation_SetDesignSymbolElBoxMode(SpotPartsCommandArg arg, List<FacilityEntity> editSelectEntities)
        {
            // The flag only ever turns on: the first selected entity that is an ElBox sets it and
            // stops the scan.
            using (List<FacilityEntity>.Enumerator editSelectEntitiesEnumerator = editSelectEntities.GetEnumerator())
            {
                while (editSelectEntitiesEnumerator.MoveNext() == true)
                {
                    if (editSelectEntitiesEnumerator.Current.IsElBox() == true)
                    {
                        this.isDesignSymbolElBoxMode = true;
                        break;
                    }
                }
            }

            // Otherwise the part referenced by the new symbol is looked up through arg, and a part
            // in an ElBox folder turns the mode on. Without arg only the selection decides.
            if (this.isDesignSymbolElBoxMode == false && arg != null)
            {
                PartsItem designSymbolPartsItem = arg.FindDesignSymbolRefPartsItem(this.afSymbolPartsItem);
                if (designSymbolPartsItem != null && designSymbolPartsItem.ParentFolder.IsElBox == true)
                {
                    this.isDesignSymbolElBoxMode = true;
                }
            }
        }

        /// <summary>
        /// SetArgByDialogのchangePartsArg
        /// </summary>
        private void SetArgByDialog_SetChangePartsArg(ref ChangePartsArg changePartsArg)
        {
            // Design symbol mode has no TypeNumber box, so the type number reset follows
            // Aggregate. Part code, part information, parametric values and chained size are never
            // reset in this mode.
            if (this.isDesignSymbolMode == true)
            {
                changePartsArg.IsResetPartsCode = false;
                changePartsArg.IsResetName = this["Name"];
                changePartsArg.IsResetTypeNumber = this["Aggregate"];
                changePartsArg.IsResetPartsInformation = false;
                changePartsArg.IsResetAggregate = this["Aggregate"];
                changePartsArg.IsResetParametric = false;
                changePartsArg.IsResetChainedSize = false;
                changePartsArg.IsResetElectricAttribute = this["ElectricAttribute"];
                changePartsArg.IsResetIllumination = this["Illumination"];
                changePartsArg.IsResetSymbolSubScript = this["SymbolSubScript"];
                changePartsArg.IsResetSymbolRatio = this["SymbolRatio"];
            }
            else
            {
                // Normal mode maps each property box to its own reset flag.
                changePartsArg.IsResetPartsCode = this["PartsCodeAndSubCode"];
                changePartsArg.IsResetName = this["Name"];
                changePartsArg.IsResetTypeNumber = this["TypeNumber"];
                changePartsArg.IsResetPartsInformation = this["PartsInformation"];
                changePartsArg.IsResetAggregate = this["Aggregate"];
                changePartsArg.IsResetParametric = this["Parametric"];
                changePartsArg.IsResetElectricAttribute = this["ElectricAttribute"];
                changePartsArg.IsResetIllumination = this["Illumination"];
                changePartsArg.IsResetSymbolSubScript = this["SymbolSubScript"];
                changePartsArg.IsResetSymbolRatio = this["SymbolRatio"];

                // In reset mode with a newer sheet revision of the ref part, chained size follows
                // the ref box rather than the ChainedSize box. Without a newer revision the
                // ChainedSize box decides, and outside reset mode chained size is always reset.
                if (this.isResetMode == true)
                {
                    if (this.IsRefPartsRevisionEnabled == true)
                    {
                        changePartsArg.IsResetChainedSize = this.CheckRefParts;
                    }
                    else
                    {
                        changePartsArg.IsResetChainedSize = this["ChainedSize"];
                    }
                }
                else
                {
                    changePartsArg.IsResetChainedSize = true;
                }
            }
        }

        /// <summary>
        /// ダイアログの入力値をargに設定する。
        /// </summary>
        public void SetArgByDialog(ref ChangePartsArg changePartsArg, ref GeneratePartsArg generatePartsArg)
        {
            // Property flags are set first, then the two part switches. An unchecked ref box
            // clears PartsItem. An unchecked symbol box clears DesignSymbolPartsItem and turns
            // IsClearDesignSymbol off.
            this.SetArgByDialog_SetChangePartsArg(ref changePartsArg);

            if (this.CheckRefParts == false)
            {
                generatePartsArg.PartsItem = null;
            }

            if (this.CheckDesignSymbolParts == false)
            {
                generatePartsArg.DesignSymbolPartsItem = null;
                changePartsArg.IsClearDesignSymbol = false;
            }
        }

        /// <summary>
        /// ダイアログの入力値をResetPartsCommandArgに設定する。
        /// </summary>
        public void SetArgByDialogForReset(ref ChangePartsArg changePartsArg, ref bool isResetParts, ref bool isResetSymbol)
        {
            // Same property flags; the two part boxes are returned as plain flags instead of
            // clearing generated items.
            this.SetArgByDialog_SetChangePartsArg(ref changePartsArg);

            isResetParts = this.CheckRefParts;

            isResetSymbol = this.CheckDesignSymbolParts;
        }

        #region リセット時の初期表示関連
        /// <summary>
        /// リセット時の初期表示情報を設定する。
        /// </summary>
        public void InitializeResetPartsInformation(Command command, List<FacilityEntity> editSelectEntities, Matrix rotateMatrix)
        {
            //
            // 変更前のイメージ
            //
            this.InitializeBfImages(command, editSelectEntities, rotateMatrix);

            //
            // 変更後のイメージ
            //
            List<PartsItem> afRefPartsItems = new List<PartsItem>();
            bool isEnabledReviseLorvolin = false;
            // Order matters. InitializeBfImages sets the before items and this call sets the after
            // items and fills afRefPartsItems. The ChainedSize and ElBox steps below read both.
            this.InitializeResetAfImages(this.isDesignSymbolMode, command, editSelectEntities, rotateMatrix, afRefPartsItems, ref isEnabledReviseLorvolin);

            //
            // リードパーツ
            //
            {
                bool enabled = false;

                // Parametric is offered if the part of any selected entity is parametric.
                foreach (FacilityEntity entity in editSelectEntities)
                {
                    if (entity.GetPartsItem().IsParametric == true)
                    {
                        enabled = true;
                        break;
                    }
                }

                this.propertyCheckBoxes["Parametric"] = enabled;
            }

            //
            // 照明器具かどうか
            //
            {
                bool enabled = false;

                // Illumination is offered if any selected entity has the aggregate group
                // Luminaire.
                foreach (FacilityEntity entity in editSelectEntities)
                {
                    if (entity.AggregateGroupKey == "Luminaire")
                    {
                        enabled = true;
                        break;
                    }
                }

                this.propertyCheckBoxes["Illumination"] = enabled;
            }

            //
            // パナソニックパーツ
            //
            this.propertyCheckBoxes["ChainedSize"] = !this.IsRefPartsRevisionEnabled;

            //
            // 配線方式が2線式か
            //
            this.InitializeResetPartsInformation_SetDesignSymbolElBoxMode(command, editSelectEntities, afRefPartsItems);
        }

        /// <summary>
        /// リセット時の初期表示情報を設定する。
        /// </summary>
        public void InitializeResetPartsInformation(SpotPartsCommandArg arg)
        {
            // Takes the command, selection and rotation from arg.
            this.InitializeResetPartsInformation(arg.Command, arg.EditSelectEntities, arg.RotateMatrix);
        }

        /// <summary>
        /// InitializeResetPartsInformationのIsDesignSymbolElBoxModeの設定
        /// </summary>
        public void InitializeResetPartsInformation_SetDesignSymbolElBoxMode(Command command, List<FacilityEntity> editSelectEntities, List<PartsItem> afRefPartsItems)
        {
            // Two scans that can only turn the flag on: first any ElBox entity, then any new ref
            // part in an ElBox folder. afRefPartsItems stays empty outside design symbol reset, so
            // the second scan then finds nothing.
            using (List<FacilityEntity>.Enumerator editSelectEntitiesEnumerator = editSelectEntities.GetEnumerator())
            {
                while (editSelectEntitiesEnumerator.MoveNext() == true)
                {
                    if (editSelectEntitiesEnumerator.Current.IsElBox() == true)
                    {
                        this.isDesignSymbolElBoxMode = true;
                        break;
                    }
                }
            }

            using (List<PartsItem>.Enumerator afRefPartsItemsEnumerator = afRefPartsItems.GetEnumerator())
            {
                while (afRefPartsItemsEnumerator.MoveNext() == true)
                {
                    if (afRefPartsItemsEnumerator.Current.ParentFolder.IsElBox == true)
                    {
                        this.isDesignSymbolElBoxMode = true;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// リセット時の変更前のイメージを設定する。
        /// </summary>
        private void InitializeBfImages(Command command, List<FacilityEntity> editSelectEntities, Matrix rotateMatrix)
        {
            //
            // 参照先部材
            //
            PartsItem refItem = null;
            {
                // Finds the selection's common part: the first entity's part is kept, equal
                // FullIDs continue, and the first mismatch clears it. A mixed selection therefore
                // shows no before part image.
                foreach (FacilityEntity entity in editSelectEntities)
                {
                    PartsItem newItem = entity.GetPartsItem();
                    if (refItem == null)
                    {
                        refItem = newItem;
                        entity.GetValueParameters();
                        continue;
                    }
                    else if (refItem.FullID == newItem.FullID)
                    {
                        continue;
                    }

                    refItem = null;
                    break;
                }

                if (refItem != null)
                {
                    // No parametric values are passed for the before preview.
                    BfRefPartsImage = DesignSymbolCtrl.CreateRefPartsImage(null, command, refItem, rotateMatrix, null, DpiHelper.ToDevice(new Size(112, 64)), false);
                }
            }

            PartsItem symbolItem = null;
            bool isSymbolItem = false;
            // Finds the common symbol. Entities must agree both on having a design symbol and on
            // the item's FullID, and for a plain entity its part fills the symbol slot. Two
            // entities with the same symbol give that symbol; one with a symbol and one without
            // give null.
            foreach (FacilityEntity entity in editSelectEntities)
            {
                // Checked before the FullID test, so a symbol item and a plain part never count as
                // the same.
                if (symbolItem != null && entity.IsDesignSymbol() != isSymbolItem)
                {
                    symbolItem = null;
                    break;
                }

                if (entity.IsDesignSymbol() == true)
                {
                    PartsItem newItem = entity.GetDesignSymbolPartsItem();
                    if (symbolItem == null)
                    {
                        symbolItem = newItem;
                        isSymbolItem = true;
                        continue;
                    }
                    else if (symbolItem.FullID == newItem.FullID)
                    {
                        continue;
                    }

                    symbolItem = null;
                    break;
                }
                else
                {
                    PartsItem newItem = entity.GetPartsItem();
                    if (symbolItem == null)
                    {
                        symbolItem = newItem;
                        isSymbolItem = false;
                        continue;
                    }
                    else if (symbolItem.FullID == newItem.FullID)
                    {
                        continue;
                    }

                    symbolItem = null;
                    break;
                }
            }

            // A real symbol is drawn as a symbol. A plain part is drawn from the part at symbol
            // size, like AfSymbolPartsOfRefPartsImage.
            if (symbolItem != null)
            {
                if (isSymbolItem == true)
                {
                    BfSymbolPartsImage = DesignSymbolCtrl.CreateSymbolImage(null, false, command, symbolItem, DpiHelper.ToDevice(new Size(64, 48)));
                }
                else
                {
                    BfSymbolPartsImage = DesignSymbolCtrl.CreateRefPartsImage(null, command, symbolItem, rotateMatrix, null, DpiHelper.ToDevice(new Size(64, 48)), true);
                }
            }

            // Stores the results even when null. A plain part stored in both slots makes
            // IsBfDesignSymbol false.
            this.SetBfPartsType(refItem, symbolItem);
        }

        /// <summary>
        /// リセット時の変更後のイメージを設定する。
        /// </summary>
        private void InitializeResetAfImages(bool isDesignSymbolResetMode, Command command, List<FacilityEntity> editSelectEntities, Matrix rotateMatrix, List<PartsItem> afRefPartsItems, ref bool isEnabledReviseLorvolin)
        {
            // The out flag starts false and can turn true only inside the design symbol loop.
            isEnabledReviseLorvolin = false;

            // Design symbol reset: each entity's symbol is taken at its newest sheet revision. The
            // part it refers to is resolved twice, once from the new symbol and once from the
            // current one, so the view can follow either state of the symbol box.
            if (isDesignSymbolResetMode == true)
            {
                PartsItem afSymPartsItem = null;
                PartsItem afRefPartsItemOfNowSym = null;
                PartsItem afRefPartsItem = null;
                // These flags latch: once items differ across the selection, the matching common
                // item stays null for the rest of the loop instead of taking the next entity's
                // item.
                bool isFullIDSameAll_afRefPartsOfNowSym = false;
                bool isFullIDSameAll_afRefParts = false;
                bool isFullIDSameAll_afSymbol = false;
                bool isSameRefParts = true;
                bool isSameRefPartsOfNowSym = true;

                PartsItem afRefPartsItemHold;
                foreach (FacilityEntity entity in editSelectEntities)
                {
                    PartsItem bfSymbolParts = entity.GetDesignSymbolPartsItem();
                    // Newer revision of the entity's symbol if one is found, otherwise the symbol
                    // it has now.
                    PartsItem newRevItem = InitializeResetAfImages_GetNewRevisionPartsItem(new PartsID(entity.DesignSymbolPartsID));

                    PartsItem newSymbolItem;
                    if (newRevItem != null)
                    {
                        newSymbolItem = newRevItem;
                    }
                    else
                    {
                        newSymbolItem = bfSymbolParts;
                    }

                    if (afSymPartsItem == null)
                    {
                        if (isFullIDSameAll_afSymbol == false)
                        {
                            afSymPartsItem = newSymbolItem;
                        }
                    }
                    else if (afSymPartsItem.FullID != newSymbolItem.FullID)
                    {
                        afSymPartsItem = null;
                        isFullIDSameAll_afSymbol = true;
                    }

                    if (newSymbolItem != null)
                    {
                        PartsID refPartsID = newSymbolItem.GetDesignSymbolRefPartsID();
                        // Ref part of the new symbol, resolved in order: newest revision, then the
                        // command's cached sheets, then the dummy part.
                        afRefPartsItemHold = InitializeResetAfImages_GetNewRevisionPartsItem(refPartsID);

                        if (afRefPartsItemHold == null)
                        {
                            afRefPartsItemHold = command.CachePartsSheets.GetPartsItem(refPartsID);

                            if (afRefPartsItemHold == null)
                            {
                                afRefPartsItemHold = command.CachePartsSheets.GetPartsItem(PartsID.GetDummyPartsID());
                            }
                        }

                        // Every resolved ref part is collected for the ElBox scan that runs after
                        // this method.
                        afRefPartsItems.Add(afRefPartsItemHold);

                        // Set once, when the entity's part and the resolved ref part differ in
                        // IsLpLuminousSheetUpper2025.
                        if (isEnabledReviseLorvolin == false && entity.PartsID.IsLpLuminousSheetUpper2025() != afRefPartsItemHold.PartsID.IsLpLuminousSheetUpper2025())
                        {
                            isEnabledReviseLorvolin = true;
                        }

                        // isSameRefParts stays true only while every entity's part ID equals both
                        // the new and the current symbol's ref ID, and no sheet revision separates
                        // the entity's part from the new ref part. While it holds,
                        // UpdateAfPartsImage ties the ref box to the symbol box.
                        if (isSameRefParts == true)
                        {
                            //部材と図記が別の部材
                            if (entity.PartsID.FullID != refPartsID.FullID || entity.PartsID.FullID != bfSymbolParts.GetDesignSymbolRefPartsID().FullID)
                            {
                                isSameRefParts = false;
                            }

                            //リビジョン
                            PartsItem bfRefPartsItemHold = entity.GetPartsItem();
                            if (bfRefPartsItemHold.IsNeedRevision() == true && afRefPartsItemHold.IsNeedRevision() == true && bfRefPartsItemHold.SheetRevisionID != afRefPartsItemHold.SheetRevisionID)
                            {
                                isSameRefParts = false;
                            }
                        }

                        if (afRefPartsItem == null)
                        {
                            if (isFullIDSameAll_afRefParts == false)
                            {
                                afRefPartsItem = afRefPartsItemHold;
                            }
                        }
                        else if (afRefPartsItem.FullID != afRefPartsItemHold.FullID)
                        {
                            afRefPartsItem = null;
                            isFullIDSameAll_afRefParts = true;
                        }
                    }
                    else
                    {
                        isFullIDSameAll_afRefParts = true;
                    }

                    // Written on every pass; after the loop it holds the final result.
                    this.isResetDesignSymbolSameRefParts = isSameRefParts;

                    // Same resolution for the symbol the entity has now. This gives the ref part
                    // shown when the symbol box is unchecked.
                    if (bfSymbolParts != null)
                    {
                        PartsID refId = bfSymbolParts.GetDesignSymbolRefPartsID();
                        afRefPartsItemHold = InitializeResetAfImages_GetNewRevisionPartsItem(refId);
                        if (afRefPartsItemHold == null)
                        {
                            afRefPartsItemHold = command.CachePartsSheets.GetPartsItem(refId);

                            if (afRefPartsItemHold == null)
                            {
                                afRefPartsItemHold = command.CachePartsSheets.GetPartsItem(PartsID.GetDummyPartsID());
                            }
                        }

                        // Here only the entity's part ID must equal the current symbol's ref ID,
                        // plus the same revision test.
                        if (isSameRefPartsOfNowSym == true)
                        {
                            //部材と図記が別の部材
                            if (entity.PartsID.FullID != refId.FullID)
                            {
                                isSameRefPartsOfNowSym = false;
                            }

                            //リビジョン
                            PartsItem partsItem2 = entity.GetPartsItem();
                            if (partsItem2.IsNeedRevision() == true && afRefPartsItemHold.IsNeedRevision() == true && partsItem2.SheetRevisionID != afRefPartsItemHold.SheetRevisionID)
                            {
                                isSameRefPartsOfNowSym = false;
                            }
                        }

                        if (afRefPartsItemOfNowSym == null)
                        {
                            if (isFullIDSameAll_afRefPartsOfNowSym == false)
                            {
                                afRefPartsItemOfNowSym = afRefPartsItemHold;
                            }
                        }
                        else if (afRefPartsItemOfNowSym.FullID != afRefPartsItemHold.FullID)
                        {
                            afRefPartsItemOfNowSym = null;
                            isFullIDSameAll_afRefPartsOfNowSym = true;
                        }
                    }
                    else
                    {
                        isFullIDSameAll_afRefPartsOfNowSym = true;
                    }
                }

                this.isResetDesignSymbolSameRefPartsOfNowSymbolParts = isSameRefPartsOfNowSym;

                if (afSymPartsItem != null)
                {
                    this.AfSymbolPartsImage = DesignSymbolCtrl.CreateSymbolImage(null, false, command, afSymPartsItem, DpiHelper.ToDevice(new Size(64, 48)));
                }

                // No parametric values are gathered from the selection; an empty provider is
                // passed to both previews.
                ValleLia.Tools.SettingsProvider parametricParameters = new ValleLia.Tools.SettingsProvider();
                if (afRefPartsItemOfNowSym != null)
                {
                    this.AfRefPartsOfNowSymbolPartsImage = DesignSymbolCtrl.CreateRefPartsImage(null, command, afRefPartsItemOfNowSym, rotateMatrix, parametricParameters, DpiHelper.ToDevice(new Size(112, 64)), false);
                }

                if (afRefPartsItem != null)
                {
                    this.AfRefPartsImage = DesignSymbolCtrl.CreateRefPartsImage(null, command, afRefPartsItem, rotateMatrix, parametricParameters, DpiHelper.ToDevice(new Size(112, 64)), false);
                }

                // Stores all three items. For a mixed selection the ones that differed stay null.
                SetAfPartsType(afRefPartsItem, afRefPartsItemOfNowSym, afSymPartsItem);
            }
            else
            {
                // Part reset: each entity's part at its newest revision, or as it is when none is
                // found, reduced to one common item or null.
                PartsItem afRefPartsItem = null;
                foreach (FacilityEntity entity in editSelectEntities)
                {
                    PartsItem newItem = InitializeResetAfImages_GetNewRevisionPartsItem(entity.PartsID);

                    if (newItem == null)
                    {
                        newItem = entity.GetPartsItem();
                    }

                    if (afRefPartsItem == null)
                    {
                        afRefPartsItem = newItem;
                        continue;
                    }
                    else if (afRefPartsItem.FullID == newItem.FullID)
                    {
                        continue;
                    }

                    afRefPartsItem = null;
                    break;
                }

                if (afRefPartsItem != null)
                {
                    ValleLia.Tools.SettingsProvider parametricParameters = new ValleLia.Tools.SettingsProvider();
                    this.AfRefPartsImage = DesignSymbolCtrl.CreateRefPartsImage(null, command, afRefPartsItem, rotateMatrix, parametricParameters, DpiHelper.ToDevice(new Size(112, 64)), false);
                    // The same part at symbol size fills both symbol images. SetAfPartsType with
                    // the part twice then marks the after side as having no design symbol.
                    Image symbolPartsImage = DesignSymbolCtrl.CreateRefPartsImage(null, command, afRefPartsItem, rotateMatrix, parametricParameters, DpiHelper.ToDevice(new Size(64, 48)), true);
                    this.AfSymbolPartsOfRefPartsImage = symbolPartsImage;
                    this.AfSymbolPartsImage = symbolPartsImage;
                }

                SetAfPartsType(afRefPartsItem, afRefPartsItem);
            }
        }

        /// <summary>
        /// パーツの最新リビジョンを取得する。
        /// </summary>
        private static PartsItem InitializeResetAfImages_GetNewRevisionPartsItem(ValleLia.Tools.PartsID partsID)
        {
            // Looks up the sheet's info, loads that sheet at the revision the info lists under the
            // info's file type, then fetches the item by folder and item ID. Any missing step
            // returns null, so callers fall back to the current or cached item.
            PartsSheetInfo sheetInfo = PartsSheets.GetPartsSheetInfo(partsID.SheetID);

            if (sheetInfo != null)
            {
                PartsSheets partsSheets = new PartsSheets();

                partsSheets.FileType = sheetInfo.FileType;
                PartsSheet partsSheet = partsSheets.GetPartsSheet(sheetInfo.SheetID, sheetInfo.SheetRevisionID);

                if (partsSheet != null)
                {
                    PartsItem partsItem = partsSheet.GetPartsItem(partsID.FolderID, partsID.ItemID);

                    if (partsItem != null)
                    {
                        return partsItem;
                    }
                }
            }

            return null;
        }
        #endregion

        #region 内部関数
        /// <summary>
        /// Maps a sheet file type to its display text. Any value not listed falls through to the
        /// generic 部材, which GetSheetFileTypeSimpleText may turn into 記号.
        /// </summary>
        private string GetSheetFileTypeText(PartsSheetFileTypes sheetFileType)
        {
            switch (sheetFileType)
            {
                case PartsSheetFileTypes.System:
                    return "システム部材";
                case PartsSheetFileTypes.User:
                    return "ユーザー部材";
                case PartsSheetFileTypes.ShareUser:
                    return "共有ユーザー部材";
                case PartsSheetFileTypes.Supplied:
                    return "メーカー提供部材";
                case PartsSheetFileTypes.ShareSupplied:
                    return "共有メーカー提供部材";
                case PartsSheetFileTypes.SystemSymbol:
                    return "システム記号";
                case PartsSheetFileTypes.UserSymbol:
                    return "ユーザー記号";
                case PartsSheetFileTypes.ShareUserSymbol:
                    return "共有ユーザー記号";
            }

            return "部材";
        }

        /// <summary>
        /// The kind of sheet a part comes from, as the label under each part view shows it: found
        /// through the part's folder in the parts trees. A design symbol whose sheet is not known
        /// is labelled a symbol rather than a part; no part gives an empty label.
        /// </summary>
        private string GetSheetFileTypeSimpleText(ValleLia.Databases.PartsItem partsItem, bool isDesignSymbol)
        {
            if (partsItem == null || partsItem.ParentFolder == null)
            {
                return "";
            }
            PartsSheetFileTypes sheetFileType = 0;
            SpotPartsTreeLanguage language = 0;
            PartsFolder.FindSpotPartsTreeItem(partsItem.ParentFolder.FolderFullID, ref sheetFileType, ref language);
            string text = GetSheetFileTypeText(sheetFileType);
            // Only the generic text changes for a design symbol; named sheet kinds are kept as
            // they are.
            if (isDesignSymbol && text == "部材")
            {
                text = "記号";
            }
            return text;
        }

        /// <summary>
        /// The category is bracketed, and the text box gets the name with the type number on a
        /// second line.
        /// </summary>
        private void SetAfPartsName(PartsSheetFileTypes sheetFileType, string partsName, string partsTypeNumber)
        {
            this.afPartsCategoryLabel.Text = "[" + GetSheetFileTypeText(sheetFileType) + "]";
            this.afPartsNameTextBox.Text = partsName;
            this.afPartsNameTextBox.Text += "\r\n" + partsTypeNumber;
            GC.KeepAlive(this);
        }

        private void SetBfPartsType(ValleLia.Databases.PartsItem refPartsItem, ValleLia.Databases.PartsItem symbolPartsItem)
        {
            this.bfRefPartsItem = refPartsItem;
            this.bfSymbolPartsItem = symbolPartsItem;
        }

        /// <summary>
        /// Three-item form used by design symbol reset. It also keeps the current symbol's ref
        /// part, which AfRefPartsItem returns while the symbol box is unchecked.
        /// </summary>
        private void SetAfPartsType(ValleLia.Databases.PartsItem refPartsItem, ValleLia.Databases.PartsItem refPartsItemOfNowSymbolParts, ValleLia.Databases.PartsItem symbolPartsItem)
        {
            this.afRefPartsItem = refPartsItem;
            this.afRefPartsItemOfNowSymbolParts = refPartsItemOfNowSymbolParts;
            this.afSymbolPartsItem = symbolPartsItem;
        }

        /// <summary>
        /// Two-item form; it leaves afRefPartsItemOfNowSymbolParts as it was.
        /// </summary>
        private void SetAfPartsType(ValleLia.Databases.PartsItem refPartsItem, ValleLia.Databases.PartsItem symbolPartsItem)
        {
            this.afRefPartsItem = refPartsItem;
            this.afSymbolPartsItem = symbolPartsItem;
        }
        #endregion

        #region プロパティ
        /// <summary>
        /// 部品変換かを取得、設定する。
        /// </summary>
        public bool CheckRefParts
        {
            get
            {
                bool ret = this.refPartsCheckBox.Checked;
                GC.KeepAlive(this);
                return ret;
            }

            // Setting the box fires CheckedChanged when the value changes, and so runs
            // UpdateAfPartsImage once Load has set isInitialized.
            set
            {
                this.refPartsCheckBox.Checked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// 記号変換かを取得、設定する。
        /// </summary>
        public bool CheckDesignSymbolParts
        {
            get
            {
                bool ret = this.designSymbolPartsCheckBox.Checked;
                GC.KeepAlive(this);
                return ret;
            }

            set
            {
                this.designSymbolPartsCheckBox.Checked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// プロパティチェックボックスアクセス用インデックサ。
        /// </summary>
        [System.Runtime.CompilerServices.IndexerName("CheckProperty")]
        public bool this[string key]
        {
            get
            {
                // Reads the Checked state of the named property box;
                // SetArgByDialog_SetChangePartsArg reads every reset flag through this.
                bool ret = this.propertyCheckBoxes.get_Checked(key);
                GC.KeepAlive(this);
                return ret;
            }

            set
            {
                this.propertyCheckBoxes.set_Checked(key, value);
                GC.KeepAlive(this);
            }
        }
        #endregion

        #region イメージ更新
        /// <summary>
        /// afパーツのイメージを更新する。
        /// </summary>
        private void UpdateAfPartsImage()
        {
            // Hidden first; only reset outside design symbol mode can show it again, below.
            this.refPartsLabel.Visible = false;

            // In reset mode a part box is usable only when a newer sheet revision exists for its
            // item.
            if (this.isResetMode == true)
            {
                if (this.isDesignSymbolMode == true)
                {
                    this.designSymbolPartsCheckBox.Enabled = this.IsSymbolPartsRevisionEnabled;
                }
                else
                {
                    this.refPartsCheckBox.Enabled = this.IsRefPartsRevisionEnabled;
                    this.refPartsLabel.Visible = this.IsRefPartsRevisionEnabled;
                }
            }

            // The new part has no symbol of its own, so the symbol box is enabled. While there is
            // no before symbol, or the part is not replaced, it is locked to the ref box's state.
            if (this.IsAfDesignSymbol == false && this.isDesignSymbolMode == false)
            {
                //変更後のパーツは図面記号を持たないので変換後の図面記号は存在しない。
                this.designSymbolPartsCheckBox.Enabled = true;

                if (this.IsBfDesignSymbol == false || this.CheckRefParts == false)
                {
                    //変更後のパーツの部材の切り替え
                    this.designSymbolPartsCheckBox.Enabled = false;
                    // Setting Checked fires CheckedChanged when the value changes, so this method
                    // runs again nested and recomputes from the new state before this call
                    // continues.
                    this.designSymbolPartsCheckBox.Checked = this.refPartsCheckBox.Checked;
                }
            }

            // Design symbol reset: when the chosen symbol (new if checked, current if not) refers
            // to the same parts as the entities, the ref box is disabled and follows the symbol
            // box.
            if (this.isResetMode == true && this.isDesignSymbolMode == true)
            {
                this.refPartsCheckBox.Enabled = true;
                if (this.designSymbolPartsCheckBox.Checked == true)
                {
                    if (this.isResetDesignSymbolSameRefParts == true)
                    {
                        this.refPartsCheckBox.Enabled = false;
                        this.refPartsCheckBox.Checked = this.designSymbolPartsCheckBox.Checked;
                    }
                }
                else
                {
                    if (this.isResetDesignSymbolSameRefPartsOfNowSymbolParts == true)
                    {
                        this.refPartsCheckBox.Enabled = false;
                        this.refPartsCheckBox.Checked = this.designSymbolPartsCheckBox.Checked;
                    }
                }
            }

            // In ElBox mode Aggregate is disabled and mirrors the ref box, which itself is locked
            // to the symbol box.
            this.propertyCheckBoxes.set_Enabled("Aggregate", !this.isDesignSymbolElBoxMode);

            if (this.isDesignSymbolElBoxMode == true)
            {
                //参照元部品
                this.refPartsCheckBox.Enabled = false;
                this.refPartsCheckBox.Checked = this.designSymbolPartsCheckBox.Checked;
                this.propertyCheckBoxes.set_Checked("Aggregate", this.refPartsCheckBox.Checked);

                if (this.isDesignSymbolMode == false)
                {
                    this.designSymbolPartsCheckBox.Enabled = false;
                }
            }

            string afRefText;
            string afSymbolText;

            // Labels name the sheet kind of the items that will be in effect: the after items for
            // checked boxes, the before items otherwise.
            if (this.CheckRefParts == true)
            {
                afRefText = this.GetSheetFileTypeSimpleText(this.AfRefPartsItem, false);
            }
            else
            {
                afRefText = this.GetSheetFileTypeSimpleText(this.BfRefPartsItem, false);
            }

            if (this.CheckDesignSymbolParts == true)
            {
                afSymbolText = this.GetSheetFileTypeSimpleText(this.AfSymbolPartsItem, this.IsAfDesignSymbol);
            }
            else
            {
                afSymbolText = this.GetSheetFileTypeSimpleText(this.BfSymbolPartsItem, this.IsBfDesignSymbol);
            }

            // When true, the after symbol slot merges into the part slot. The symbol frame and
            // label are hidden and the part frame is stretched over both.
            bool isVisible_afSymbolPartsOfRefParts = false;
            if (this.IsBfDesignSymbol == false)
            {
                //変更前のパーツは図面記号を持たない
                if (this.IsAfDesignSymbol == false || (this.CheckRefParts == true && this.CheckDesignSymbolParts == false))
                {
                    //変更後のパーツは図面記号を持たないか、記号変更しないで部材指定で部材ファイルに図面記号が存在しない場合は参照もとの部材を表示する。
                    isVisible_afSymbolPartsOfRefParts = true;
                }
            }

            if (this.IsAfDesignSymbol == false && this.CheckRefParts == true && this.CheckDesignSymbolParts == true)
            {
                //変更後のパーツは図面記号を持たない。部品変換し記号変換しない。切り替え中で部材の記号で置き換わった図面記号がないので空表示する。
                isVisible_afSymbolPartsOfRefParts = true;
            }

            // Example: a plain part before and nothing replaced. The symbol frame hides and the
            // part frame covers both slots.
            if (this.IsBfDesignSymbol == false && this.CheckRefParts == false && this.CheckDesignSymbolParts == false)
            {
                //変更前のパーツも変更後のパーツも図面記号を持たない。
                isVisible_afSymbolPartsOfRefParts = true;
                this.afSymbolPartsFramePictureBox.Visible = false;

            }
            else
            {
                if (isVisible_afSymbolPartsOfRefParts == false)
                {
                    this.afSymbolPartsFramePictureBox.Visible = true;
                }
                else
                {
                    this.afSymbolPartsFramePictureBox.Visible = false;
                }
            }
            this.afSymbolPartsLabel.Visible = !isVisible_afSymbolPartsOfRefParts;


            // The stretch runs to the symbol frame's bottom. The height saved on Load undoes it
            // when the slots separate again.
            if (isVisible_afSymbolPartsOfRefParts == true)
            {
                this.afRefPartsFramePictureBox.Height = this.afSymbolPartsFramePictureBox.Bottom - this.afRefPartsFramePictureBox.Top;
            }
            else
            {
                this.afRefPartsFramePictureBox.Height = this.baseAfRefPartsFrameHeight;
            }

            // The symbol slot is shown but the symbol stays, outside design symbol mode, so
            // subscript and ratio are forced off and disabled. Backups are taken only while the
            // boxes are enabled, so repeated passes never overwrite them with false; the else
            // branch restores them and re-enables the boxes.
            if (isVisible_afSymbolPartsOfRefParts == false && this.isDesignSymbolMode == false && this.designSymbolPartsCheckBox.Checked == false)
            {
                if (this.propertyCheckBoxes.get_Enabled("SymbolSubScript") == true)
                {
                    this.backupResetSymbolSubScriptChecked = this.propertyCheckBoxes.get_Checked("SymbolSubScript");
                }

                if (this.propertyCheckBoxes.get_Enabled("SymbolRatio") == true)
                {
                    this.backupResetSymbolRatioChecked = this.propertyCheckBoxes.get_Checked("SymbolRatio");
                }

                this.propertyCheckBoxes.set_Checked("SymbolSubScript", false);
                this.propertyCheckBoxes.set_Checked("SymbolRatio", false);
                this.propertyCheckBoxes.set_Enabled("SymbolSubScript", false);
                this.propertyCheckBoxes.set_Enabled("SymbolRatio", false);
            }
            else
            {
                this.propertyCheckBoxes.set_Checked("SymbolSubScript", this.backupResetSymbolSubScriptChecked);
                this.propertyCheckBoxes.set_Checked("SymbolRatio", this.backupResetSymbolRatioChecked);
                this.propertyCheckBoxes.set_Enabled("SymbolSubScript", true);
                this.propertyCheckBoxes.set_Enabled("SymbolRatio", true);
            }

            Image afRefPartsImage, afSymbolPartsImage;
            // Part slot image: the after image when the part is replaced, and in design symbol
            // reset the one matching the symbol box choice. Otherwise the before image.
            if (this.CheckRefParts == true)
            {
                //部品変更
                if (this.isResetMode == true && this.isDesignSymbolMode == true)
                {
                    if (this.designSymbolPartsCheckBox.Checked == true)
                    {
                        afRefPartsImage = this.AfRefPartsImage;
                    }
                    else
                    {
                        afRefPartsImage = this.AfRefPartsOfNowSymbolPartsImage;
                    }
                }
                else
                {
                    afRefPartsImage = this.AfRefPartsImage;
                }
            }
            else
            {
                //部品変更なし
                afRefPartsImage = this.BfRefPartsImage;
            }

            // Symbol slot image: with a before symbol it is the new or the old symbol. Without one
            // it is the new symbol if chosen, else the new part at symbol size with its own label,
            // else the old image.
            if (this.IsBfDesignSymbol == true)
            {
                if (this.CheckDesignSymbolParts == true)
                {
                    //記号変更
                    afSymbolPartsImage = this.AfSymbolPartsImage;
                }
                else
                {
                    //記号を変えない
                    afSymbolPartsImage = this.BfSymbolPartsImage;
                }
            }
            else if (this.CheckDesignSymbolParts == true)
            {
                //記号変更
                afSymbolPartsImage = this.AfSymbolPartsImage;
            }
            else if (this.CheckRefParts == true)
            {
                //記号なしか記号の要素が1個の場合の変更後の部品画像
                afSymbolPartsImage = this.AfSymbolPartsOfRefPartsImage;
                afSymbolText = this.GetSheetFileTypeSimpleText(this.AfRefPartsItem, false);
            }
            else
            {
                //記号を変えない
                afSymbolPartsImage = this.BfSymbolPartsImage;
            }

            this.afRefPartsLabel.Text = afRefText;
            this.afSymbolPartsLabel.Text = afSymbolText;
            this.afRefPartsPictureBox.Image = afRefPartsImage;
            this.afSymbolPartsPictureBox.Image = afSymbolPartsImage;

            // Window back colour marks a slot that changes and Control one that stays; a merged
            // slot takes the part slot's colour.
            Color partsBackColor;
            if (this.CheckRefParts == true)
            {
                partsBackColor = Color.FromKnownColor(KnownColor.Window);
            }
            else
            {
                partsBackColor = Color.FromKnownColor(KnownColor.Control);
            }

            Color symbolPartsBackColor;
            if (this.CheckDesignSymbolParts == true)
            {
                symbolPartsBackColor = Color.FromKnownColor(KnownColor.Window);
            }
            else
            {
                symbolPartsBackColor = Color.FromKnownColor(KnownColor.Control);
            }

            if (isVisible_afSymbolPartsOfRefParts == true)
            {
                symbolPartsBackColor = partsBackColor;
            }

            this.afRefPartsFramePictureBox.BackColor = partsBackColor;
            this.afRefPartsPictureBox.BackColor = partsBackColor;
            this.afRefPartsLabel.BackColor = partsBackColor;

            this.afSymbolPartsFramePictureBox.BackColor = symbolPartsBackColor;
            this.afSymbolPartsPictureBox.BackColor = symbolPartsBackColor;
            this.afSymbolPartsLabel.BackColor = symbolPartsBackColor;

            GC.KeepAlive(this);
        }
        #endregion

        #region 外観のタイプ
        /// <summary>
        /// 前回のダイアログで格納した変更項目をパラメータから取得する。
        /// </summary>
        private void AcquireParameters(SpotPartsCommandArg.SpotPartsModes editMode)
        {
            // 部品画像チェック
            this.refPartsCheckBox.Checked = (editMode == SpotPartsCommandArg.SpotPartsModes.EditSymbol) ? false : true;
            // EditSymbol unchecks only the ref box and EditParts only the symbol box; any other
            // mode checks both.
            this.designSymbolPartsCheckBox.Checked = (editMode == SpotPartsCommandArg.SpotPartsModes.EditParts) ? false : true;

            // Each saved value is read under settingKey + ".Check" + key, for example
            // Cmd.Parts.ReplaceParts.CheckName. The default is the box's current state, which is
            // checked as added.
            foreach (string key in this.propertyCheckBoxes.CheckKeys)
            {
                this.propertyCheckBoxes.set_Checked(key, ValleLia.Application.Parameters.GetBoolean(this.settingKey + ".Check" + key, this.propertyCheckBoxes.get_Checked(key)));
            }

            // Seeds the backups, so a restore in UpdateAfPartsImage has the loaded states even
            // when the boxes were never disabled.
            this.backupResetSymbolSubScriptChecked = this.propertyCheckBoxes.get_Checked("SymbolSubScript");
            this.backupResetSymbolRatioChecked = this.propertyCheckBoxes.get_Checked("SymbolRatio");

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 変更項目をパラメータに格納する。
        /// </summary>
        private void UpdateParameters()
        {
            // Only enabled boxes are saved, so values that UpdateAfPartsImage forced off and
            // disabled do not overwrite the stored choice.
            foreach (string key in this.propertyCheckBoxes.CheckKeys)
            {
                if (this.propertyCheckBoxes.get_Enabled(key) == true)
                {
                    ValleLia.Application.Parameters.set_Boolean(this.settingKey + ".Check" + key, this.propertyCheckBoxes.get_Checked(key));
                }
            }

            GC.KeepAlive(this);
        }
        #endregion



        #region コントロールイベント
        /// <summary>
        /// Disabled part boxes keep their locked state; all property boxes are set through
        /// SetCheckAll.
        /// </summary>
        private void AllCheckButton_Click(object sender, System.EventArgs e)
        {
            if (this.refPartsCheckBox.Enabled == true)
            {
                this.refPartsCheckBox.Checked = true;
            }

            if (this.designSymbolPartsCheckBox.Enabled == true)
            {
                this.designSymbolPartsCheckBox.Checked = true;
            }

            this.propertyCheckBoxes.SetCheckAll(true);

            GC.KeepAlive(this);
        }

        /// <summary>
        /// Mirror of the check-all handler: enabled part boxes are cleared, and property boxes go
        /// through SetCheckAll(false).
        /// </summary>
        private void AllUncheckButton_Click(object sender, System.EventArgs e)
        {
            if (this.refPartsCheckBox.Enabled == true)
            {
                this.refPartsCheckBox.Checked = false;
            }

            if (this.designSymbolPartsCheckBox.Enabled == true)
            {
                this.designSymbolPartsCheckBox.Checked = false;
            }

            this.propertyCheckBoxes.SetCheckAll(false);

            GC.KeepAlive(this);
        }
        #endregion

        #region イベント
        private void SpotPartsEditCheckDialog_Load(object sender, System.EventArgs e)
        {
            // The shared arrow image is used only if it exists; otherwise the arrows stay empty.
            Image arrowImage = ValleLia.Application.OtherImages["TranslationRight"];
            if (arrowImage != null)
            {
                this.refPartsArrowPictureBox.Image = arrowImage;
                this.symbolPartsArrowPictureBox.Image = arrowImage;
            }

            // Images built by the Initialize methods are shown first; UpdateAfPartsImage then
            // replaces the after pair as needed.
            this.bfRefPartsPictureBox.Image = this.BfRefPartsImage;
            this.bfSymbolPartsPictureBox.Image = this.BfSymbolPartsImage;
            this.afRefPartsPictureBox.Image = this.AfRefPartsImage;
            this.afSymbolPartsPictureBox.Image = this.AfSymbolPartsImage;

            this.bfRefPartsLabel.Text = this.GetSheetFileTypeSimpleText(this.BfRefPartsItem, false);
            this.bfSymbolPartsLabel.Text = this.GetSheetFileTypeSimpleText(this.BfSymbolPartsItem, this.IsBfDesignSymbol);
            this.afRefPartsLabel.Text = this.GetSheetFileTypeSimpleText(this.AfRefPartsItem, false);
            this.afSymbolPartsLabel.Text = this.GetSheetFileTypeSimpleText(this.AfSymbolPartsItem, this.IsAfDesignSymbol);

            // Without a separate before symbol, the before symbol frame and label are hidden and
            // the part frame is extended down to cover that area.
            if (this.IsBfDesignSymbol == false)
            {
                this.bfSymbolPartsFramePictureBox.Visible = false;
                this.bfRefPartsFramePictureBox.Height = this.bfSymbolPartsFramePictureBox.Bottom - this.bfRefPartsFramePictureBox.Top;
                this.bfSymbolPartsLabel.Visible = false;
            }

            // Captured before the first UpdateAfPartsImage, which may stretch this frame, so later
            // restores return to the designer height.
            baseAfRefPartsFrameHeight = this.afRefPartsFramePictureBox.Height;

            // Set before calling the handlers, which return at once while it is false.
            this.isInitialized = true;
            this.RefPartsCheckBox_CheckedChanged(this, null);
            // Both handlers call UpdateAfPartsImage; the second pass sees any box state the first
            // one changed.
            this.DesignSymbolPartsCheckBox_CheckedChanged(this, null);
        }

        private void RefPartsCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            // Ignores changes made by the constructor and AcquireParameters, before the images and
            // base height exist.
            if (this.isInitialized == false)
            {
                return;
            }

            this.UpdateAfPartsImage();
        }

        private void DesignSymbolPartsCheckBox_CheckedChanged(object sender, System.EventArgs e)
        {
            if (this.isInitialized == false)
            {
                return;
            }

            this.UpdateAfPartsImage();
        }

        private void SpotPartsEditCheckDialog_FormClosed(object sender, FormClosedEventArgs e)
        {
            // Runs on every close, whether OK or Cancel, so the enabled property choices are
            // stored either way.
            this.UpdateParameters();
        }
        #endregion
    }
}
