/*
 * A WinForms user control for one register part: the user picks a part from a parts folder list
 * and sets its abbreviation, supply/exhaust type, outlet size, box dimensions and position, and
 * box insulation. OnInitializeCtrl fills the list and the fixed combo entries. It should run
 * before AcquireParameters or SetSpotPartsParameters, because both select indexes inside those
 * lists. AcquireParameters and UpdateParameters read and write the shared Parameters store under a
 * caller-given key prefix. GetSpotPartsParameters and SetSpotPartsParameters convert to and from a
 * SettingsProvider with "Parametric." keys. The abbreviation text box shows only the selected
 * item's code, so subSetCodeDictionary and selectItemId keep every item's code across selection
 * changes.
 */
using System;
using System.Runtime.ExceptionServices;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Databases;
using ValleLia.Primitives;

namespace ValleLia.Commands.RebroLink
{
    /// <summary>
    /// 個別スポット部品マッピングコントロール（レジスタ）
    /// </summary>
    public class MappingDuctCtrlRegister : MappingPartsControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// 構築関数
        /// </summary>
        public MappingDuctCtrlRegister()
            : base()
        {
            //デザイナ用メソッド
            InitializeComponent();

            //フォント設定
            DpiHelper.SetupDefaultFont(this);

            //略号格納ディクショナリ
            subSetCodeDictionary = new Dictionary<string, string>();
        }

        // https://learn.microsoft.com/ja-jp/troubleshoot/developer/visualstudio/cpp/libraries/catch-corrupt-state-exceptions
        /// <summary>
        /// オブジェクトによって使用されているアンマネージ リソースを解放し、オプションでマネージ リソースも解放します。
        /// </summary>
        /// <param name="disposing">マネージ リソースとアンマネージ リソースの両方を破棄する場合は true。アンマネージ リソースだけを破棄する場合は false。</param>
        [HandleProcessCorruptedStateExceptions]
        protected override void Dispose(bool disposing)
        {
            // When disposing, the designer container is disposed first; the finally block makes
            // sure the base class is still disposed if that throws.
            if (disposing)
            {
                try
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }
                finally
                {
                    base.Dispose(disposing);
                }
            }
            else
            {
                base.Dispose(disposing);
            }
        }

        #region デザイナ

        /// <summary>
        /// デザイナ用コンポーネント
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.CheckBox boxLevelCheckBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline boxLevelHeightComboBox;
        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.CheckBox boxSizeCheckBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline boxHeightComboBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline boxDepthComboBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline boxWidthComboBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline insulationTypeComboBox;
        private System.Windows.Forms.CheckBox boxCheckBox;
        private System.Windows.Forms.CheckBox insulationCheckBox;
        private ValleLia.Forms.Controls.ComboBoxWithUnit insulationThicknessComboBox;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.ListBox partsListBox;
        private ValleLia.Forms.Controls.TextBoxWithHeadline partsSubSetCodeTextBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline widthComboBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline heightComboBox;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.CheckBox sizeCheckBox;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.CheckBox pithTypeCheckBox;
        private System.Windows.Forms.PictureBox imagePictureBox;
        private ValleLia.Forms.Controls.ComboBoxWithHeadline pithTypeComboBox;

        /// <summary>
        /// デザイナサポートに必要なメソッドです。
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MappingDuctCtrlRegister));
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.boxLevelCheckBox = new System.Windows.Forms.CheckBox();
            this.boxLevelHeightComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.boxSizeCheckBox = new System.Windows.Forms.CheckBox();
            this.boxHeightComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.boxDepthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.boxWidthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.insulationTypeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.boxCheckBox = new System.Windows.Forms.CheckBox();
            this.insulationCheckBox = new System.Windows.Forms.CheckBox();
            this.insulationThicknessComboBox = new ValleLia.Forms.Controls.ComboBoxWithUnit();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.sizeCheckBox = new System.Windows.Forms.CheckBox();
            this.widthComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.heightComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.partsSubSetCodeTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.partsListBox = new System.Windows.Forms.ListBox();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.pithTypeCheckBox = new System.Windows.Forms.CheckBox();
            this.imagePictureBox = new System.Windows.Forms.PictureBox();
            this.pithTypeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.groupBox3.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox6.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox3
            // 
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.groupBox4);
            this.groupBox3.Controls.Add(this.groupBox1);
            this.groupBox3.Controls.Add(this.insulationTypeComboBox);
            this.groupBox3.Controls.Add(this.boxCheckBox);
            this.groupBox3.Controls.Add(this.insulationCheckBox);
            this.groupBox3.Controls.Add(this.insulationThicknessComboBox);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;
            // 
            // groupBox4
            // 
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.boxLevelCheckBox);
            this.groupBox4.Controls.Add(this.boxLevelHeightComboBox);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;
            // 
            // boxLevelCheckBox
            // 
            resources.ApplyResources(this.boxLevelCheckBox, "boxLevelCheckBox");
            this.boxLevelCheckBox.Name = "boxLevelCheckBox";
            this.boxLevelCheckBox.UseVisualStyleBackColor = true;
            this.boxLevelCheckBox.CheckedChanged += new System.EventHandler(this.BoxLevelCheckBox_CheckedChanged);
            // 
            // boxLevelHeightComboBox
            // 
            resources.ApplyResources(this.boxLevelHeightComboBox, "boxLevelHeightComboBox");
            this.boxLevelHeightComboBox.Name = "boxLevelHeightComboBox";
            this.boxLevelHeightComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Assignable;
            this.boxLevelHeightComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.boxSizeCheckBox);
            this.groupBox1.Controls.Add(this.boxHeightComboBox);
            this.groupBox1.Controls.Add(this.boxDepthComboBox);
            this.groupBox1.Controls.Add(this.boxWidthComboBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // boxSizeCheckBox
            // 
            resources.ApplyResources(this.boxSizeCheckBox, "boxSizeCheckBox");
            this.boxSizeCheckBox.Name = "boxSizeCheckBox";
            this.boxSizeCheckBox.UseVisualStyleBackColor = true;
            this.boxSizeCheckBox.CheckedChanged += new System.EventHandler(this.BoxSizeCheckBox_CheckedChanged);
            // 
            // boxHeightComboBox
            // 
            resources.ApplyResources(this.boxHeightComboBox, "boxHeightComboBox");
            this.boxHeightComboBox.Name = "boxHeightComboBox";
            this.boxHeightComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Assignable;
            this.boxHeightComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // boxDepthComboBox
            // 
            resources.ApplyResources(this.boxDepthComboBox, "boxDepthComboBox");
            this.boxDepthComboBox.Name = "boxDepthComboBox";
            this.boxDepthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Assignable;
            this.boxDepthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // boxWidthComboBox
            // 
            resources.ApplyResources(this.boxWidthComboBox, "boxWidthComboBox");
            this.boxWidthComboBox.Name = "boxWidthComboBox";
            this.boxWidthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Assignable;
            this.boxWidthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // insulationTypeComboBox
            // 
            resources.ApplyResources(this.insulationTypeComboBox, "insulationTypeComboBox");
            this.insulationTypeComboBox.Name = "insulationTypeComboBox";
            this.insulationTypeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            // 
            // boxCheckBox
            // 
            resources.ApplyResources(this.boxCheckBox, "boxCheckBox");
            this.boxCheckBox.Name = "boxCheckBox";
            this.boxCheckBox.UseVisualStyleBackColor = true;
            this.boxCheckBox.CheckedChanged += new System.EventHandler(this.BoxCheckBox_CheckedChanged);
            // 
            // insulationCheckBox
            // 
            resources.ApplyResources(this.insulationCheckBox, "insulationCheckBox");
            this.insulationCheckBox.Name = "insulationCheckBox";
            this.insulationCheckBox.UseVisualStyleBackColor = true;
            this.insulationCheckBox.CheckedChanged += new System.EventHandler(this.InsulationCheckBox_CheckedChanged);
            // 
            // insulationThicknessComboBox
            // 
            resources.ApplyResources(this.insulationThicknessComboBox, "insulationThicknessComboBox");
            this.insulationThicknessComboBox.BoxOnly = true;
            this.insulationThicknessComboBox.Name = "insulationThicknessComboBox";
            this.insulationThicknessComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Assignable;
            this.insulationThicknessComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // groupBox2
            // 
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Controls.Add(this.groupBox5);
            this.groupBox2.Controls.Add(this.partsSubSetCodeTextBox);
            this.groupBox2.Controls.Add(this.partsListBox);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            // 
            // groupBox5
            // 
            resources.ApplyResources(this.groupBox5, "groupBox5");
            this.groupBox5.Controls.Add(this.sizeCheckBox);
            this.groupBox5.Controls.Add(this.widthComboBox);
            this.groupBox5.Controls.Add(this.heightComboBox);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.TabStop = false;
            // 
            // sizeCheckBox
            // 
            resources.ApplyResources(this.sizeCheckBox, "sizeCheckBox");
            this.sizeCheckBox.Name = "sizeCheckBox";
            this.sizeCheckBox.UseVisualStyleBackColor = true;
            this.sizeCheckBox.CheckedChanged += new System.EventHandler(this.SizeCheckBox_CheckedChanged);
            // 
            // widthComboBox
            // 
            resources.ApplyResources(this.widthComboBox, "widthComboBox");
            this.widthComboBox.Name = "widthComboBox";
            this.widthComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Assignable;
            this.widthComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // heightComboBox
            // 
            resources.ApplyResources(this.heightComboBox, "heightComboBox");
            this.heightComboBox.Name = "heightComboBox";
            this.heightComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.Assignable;
            this.heightComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
            // 
            // partsSubSetCodeTextBox
            // 
            resources.ApplyResources(this.partsSubSetCodeTextBox, "partsSubSetCodeTextBox");
            this.partsSubSetCodeTextBox.Name = "partsSubSetCodeTextBox";
            // 
            // partsListBox
            // 
            resources.ApplyResources(this.partsListBox, "partsListBox");
            this.partsListBox.FormattingEnabled = true;
            this.partsListBox.Name = "partsListBox";
            this.partsListBox.SelectedIndexChanged += new System.EventHandler(this.PartsListBox_SelectedIndexChanged);
            // 
            // groupBox6
            // 
            resources.ApplyResources(this.groupBox6, "groupBox6");
            this.groupBox6.Controls.Add(this.pithTypeCheckBox);
            this.groupBox6.Controls.Add(this.imagePictureBox);
            this.groupBox6.Controls.Add(this.pithTypeComboBox);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.TabStop = false;
            // 
            // pithTypeCheckBox
            // 
            resources.ApplyResources(this.pithTypeCheckBox, "pithTypeCheckBox");
            this.pithTypeCheckBox.Name = "pithTypeCheckBox";
            this.pithTypeCheckBox.UseVisualStyleBackColor = true;
            this.pithTypeCheckBox.CheckedChanged += new System.EventHandler(this.PithTypeCheckBox_CheckedChanged);
            // 
            // imagePictureBox
            // 
            resources.ApplyResources(this.imagePictureBox, "imagePictureBox");
            this.imagePictureBox.Name = "imagePictureBox";
            this.imagePictureBox.TabStop = false;
            // 
            // pithTypeComboBox
            // 
            resources.ApplyResources(this.pithTypeComboBox, "pithTypeComboBox");
            this.pithTypeComboBox.Name = "pithTypeComboBox";
            this.pithTypeComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.pithTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.PithTypeComboBox_SelectedIndexChanged);
            // 
            // MappingDuctCtrlRegister
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox2);
            this.Name = "MappingDuctCtrlRegister";
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.imagePictureBox)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion // デザイナ

        #region 略号

        /// <summary>
        /// 略号文字格納ディクショナリ（アイテムID、略号文字）
        /// </summary>
        private Dictionary<string, string> subSetCodeDictionary;

        /// <summary>
        /// 選択リストボックスのアイテムID
        /// </summary>
        private string selectItemId;

        #endregion // 略号

        #region パーツリスト選択

        /// <summary>
        /// 初期化
        /// </summary>
        public override void OnInitializeCtrl()
        {
            // Any exception in the body is caught and discarded, so a failure leaves the control
            // with whatever entries were added before it.
            try
            {
                // Only the parts list is cleared here; the two fixed combo lists below are
                // appended to without clearing.
                partsListBox.Items.Clear();

                //パーツフォルダ
                var folder = GetPartsFolder();
                // With no parts folder the list stays empty, and GetPartsItem then returns null.
                if (folder != null)
                {
                    PartsItem item;
                    foreach (var id in folder.ItemIDs)
                    {
                        // IDs that yield no item are skipped, so every entry in the list is a
                        // PartsItem, which the casts elsewhere rely on.
                        item = folder.GetPartsItem(id);
                        if (item == null)
                            continue;

                        partsListBox.Items.Add(item);
                    }
                }
                if (0 < partsListBox.Items.Count)
                {
                    // Selecting the first entry raises PartsListBox_SelectedIndexChanged, which
                    // loads that item's abbreviation into the text box.
                    partsListBox.SelectedIndex = 0;
                }

                // The order of addition fixes the index meaning used everywhere else (0 = 吹出口, 1 =
                // 吹出口(外気), 2 = 吸込口): in the spot-part string mapping, the persisted PithType and
                // the DiffuserMark image key. The local variable names do not follow that order.
                object item0_2 = "吹出口";
                pithTypeComboBox.Items.Add(item0_2);
                object item0_1 = "吹出口(外気)";
                pithTypeComboBox.Items.Add(item0_1);
                object item0_0 = "吸込口";
                pithTypeComboBox.Items.Add(item0_0);

                // Index 0 is inside insulation and index 1 is outside insulation;
                // GetSpotPartsParameters treats any index other than 0 as outside.
                object item1_0 = "内貼り";
                insulationTypeComboBox.Items.Add(item1_0);
                object item1_1 = "外貼り";
                insulationTypeComboBox.Items.Add(item1_1);

                //設置設定
                SetComboBoxItem(widthComboBox, "Register.Width");
                SetComboBoxItem(heightComboBox, "Register.Height");
                SetComboBoxItem(boxWidthComboBox, "Register.BoxWidth");
                SetComboBoxItem(boxHeightComboBox, "Register.BoxHeight");
                SetComboBoxItem(boxDepthComboBox, "Register.BoxDepth");
                SetComboBoxItem(insulationThicknessComboBox, "Register.BoxInsulation");
                SetComboBoxItem(boxLevelHeightComboBox, "Register.NeckLength");
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// スポットパーツの設定を取得
        /// </summary>
        public override SettingsProvider GetSpotPartsParameters()
        {
            // A new SettingsProvider is built on every call from the current state of the
            // controls.
            var prm = new SettingsProvider();

            // The check box means manual entry, while the stored flag means automatic, so the
            // value is negated: checked gives false.
            prm.set_Boolean("Parametric.給排の自動取得", !pithTypeCheckBox.Checked);
            // If nothing is selected (index -1), no 給排 string is written at all.
            if (pithTypeComboBox.SelectedIndex == 0)
                prm.set_String("Parametric.給排", "吹出口");
            else if (pithTypeComboBox.SelectedIndex == 1)
                prm.set_String("Parametric.給排", "吹出口(外気)");
            else if (pithTypeComboBox.SelectedIndex == 2)
                prm.set_String("Parametric.給排", "吸込口");
            // This is the text box content, so only the currently selected item's abbreviation is
            // exported.
            prm.set_String("Parametric.略号", partsSubSetCodeTextBox.Text);

            prm.set_Boolean("Parametric.サイズの自動取得", !sizeCheckBox.Checked);
            prm.set_Double("Parametric.W(横)", widthComboBox.ValueDouble);
            prm.set_Double("Parametric.H(縦)", heightComboBox.ValueDouble);

            prm.set_Boolean("Parametric.ボックスの有無", boxCheckBox.Checked);
            prm.set_Boolean("Parametric.ボックスサイズの自動取得", !boxSizeCheckBox.Checked);
            // The names do not line up: boxWidthComboBox supplies BL, boxHeightComboBox supplies
            // BW and boxDepthComboBox supplies BH. SetSpotPartsParameters and IsValid use the same
            // pairing.
            prm.set_Double("Parametric.BL(長さ)", boxWidthComboBox.ValueDouble);
            prm.set_Double("Parametric.BW(幅)", boxHeightComboBox.ValueDouble);
            prm.set_Double("Parametric.BH(厚み)", boxDepthComboBox.ValueDouble);
            prm.set_Boolean("Parametric.ボックス位置の自動取得", !boxLevelCheckBox.Checked);
            prm.set_Double("Parametric.LH(高さ)", boxLevelHeightComboBox.ValueDouble);

            bool outside;
            // Any index other than 0, including -1 for no selection, counts as outside insulation.
            if (insulationTypeComboBox.SelectedIndex == 0)
                outside = false;
            else
                outside = true;
            prm.set_Boolean("Parametric.外貼り保温", outside);
            double thickness;
            // Insulation switched off is exported as a thickness of 0.0, and
            // SetSpotPartsParameters reads that back as unchecked.
            if (insulationCheckBox.Checked)
                thickness = insulationThicknessComboBox.ValueDouble;
            else
                thickness = 0.0;
            prm.set_Double("Parametric.保温厚", thickness);

            return prm;
        }

        /// <summary>
        /// スポットパーツの設定を設定
        /// </summary>
        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            //パラメータ取得
            pithTypeCheckBox.Checked = !@params.GetBoolean("Parametric.給排の自動取得", !pithTypeCheckBox.Checked);
            // A missing key defaults to 吹出口; an unrecognised string leaves the current selection
            // unchanged.
            switch (@params.GetString("Parametric.給排", "吹出口"))
            {
                case "吹出口":
                    pithTypeComboBox.SelectedIndex = 0;
                    break;
                case "吹出口(外気)":
                    pithTypeComboBox.SelectedIndex = 1;
                    break;
                case "吸込口":
                    pithTypeComboBox.SelectedIndex = 2;
                    break;
            }
            // A missing key keeps the current text.
            partsSubSetCodeTextBox.Text = @params.GetString("Parametric.略号", partsSubSetCodeTextBox.Text);

            // The stored automatic flag is inverted into the manual check box. The current state,
            // also inverted, is passed as the default, so a missing key leaves the box as it is.
            sizeCheckBox.Checked = !@params.GetBoolean("Parametric.サイズの自動取得", !sizeCheckBox.Checked);
            widthComboBox.ValueDouble = @params.GetDouble("Parametric.W(横)", widthComboBox.ValueDouble);
            heightComboBox.ValueDouble = @params.GetDouble("Parametric.H(縦)", heightComboBox.ValueDouble);

            // Changing Checked here raises the WinForms CheckedChanged handlers, which update the
            // enabled state of the dependent inputs.
            boxCheckBox.Checked = @params.GetBoolean("Parametric.ボックスの有無", boxCheckBox.Checked);
            boxSizeCheckBox.Checked = !@params.GetBoolean("Parametric.ボックスサイズの自動取得", !boxSizeCheckBox.Checked);
            boxWidthComboBox.ValueDouble = @params.GetDouble("Parametric.BL(長さ)", boxWidthComboBox.ValueDouble);
            boxHeightComboBox.ValueDouble = @params.GetDouble("Parametric.BW(幅)", boxHeightComboBox.ValueDouble);
            boxDepthComboBox.ValueDouble = @params.GetDouble("Parametric.BH(厚み)", boxDepthComboBox.ValueDouble);
            boxLevelCheckBox.Checked = !@params.GetBoolean("Parametric.ボックス位置の自動取得", !boxLevelCheckBox.Checked);
            boxLevelHeightComboBox.ValueDouble = @params.GetDouble("Parametric.LH(高さ)", boxLevelHeightComboBox.ValueDouble);

            // A missing key gives inside insulation, index 0.
            var outside = @params.GetBoolean("Parametric.外貼り保温", false);
            insulationTypeComboBox.SelectedIndex = outside ? 1 : 0;
            insulationThicknessComboBox.ValueDouble = @params.GetDouble("Parametric.保温厚", insulationThicknessComboBox.ValueDouble);
            // The check box is derived from the thickness just loaded, so that assignment must
            // come first: 25.0 checks it and 0.0 unchecks it.
            insulationCheckBox.Checked = 0.0 < insulationThicknessComboBox.ValueDouble ? true : false;
        }

        /// <summary>
        /// パーツアイテムプロパティを返す。
        /// </summary>
        /// <returns>アイテムプロパティ（アイテムが未選択の場合Nothing）</returns>
        public override PartsItem GetPartsItem()
        {
            // Returns null when nothing is selected; the as cast also gives null for an entry that
            // is not a PartsItem.
            if (partsListBox.SelectedItems.Count == 0)
                return null;
            return partsListBox.SelectedItems[0] as PartsItem;
        }

        /// <summary>
        /// パーツアイテムプロパティを設定する。（設定を変える場合に使用する。）
        /// </summary>
        /// <param name="partsItem">アイテムプロパティ（アイテムが未選択の場合Nothing）</param>
        public override bool SetPartsItem(PartsItem partsItem)
        {
            // An item without a parts ID cannot be matched, so false is returned and the selection
            // is left as it is.
            var partsID = partsItem.PartsID;
            if (partsID == null)
                return false;

            //パーツフォルダによるアイテム選択
            for (var i = 0; i < partsListBox.Items.Count; i++)
            {
                // The first entry whose parts ID IsEqual matches is selected. That raises the
                // selection handler, which stores the old item's abbreviation and loads the new
                // one.
                if (partsID.IsEqual(((PartsItem)partsListBox.Items[i]).PartsID))
                {
                    partsListBox.SelectedIndex = i;
                    return true;
                }
            }
            // With no match the selection is left unchanged.
            return false;
        }

        #endregion //パーツリスト選択

        #region パラメータの取得 and 更新

        /// <summary>
        /// パラメータを取得
        /// </summary>
        /// <param name="prmKey">パラメータ名の先頭の名前</param>
        public override void AcquireParameters(string prmKey)
        {
            //給排
            pithTypeCheckBox.Checked = Parameters.GetBoolean(prmKey + "PithManual", false);
            // A stored type outside the combo's range is ignored, which keeps the current
            // selection.
            var type = Parameters.GetInt32(prmKey + "PithType", 0);
            if (0 <= type && type < pithTypeComboBox.Items.Count)
                pithTypeComboBox.SelectedIndex = type;

            //サイズ
            sizeCheckBox.Checked = Parameters.GetBoolean(prmKey + "SizeManual", false);
            // Missing keys keep the values already in the combos.
            widthComboBox.ValueDouble = Parameters.GetDouble(prmKey + "Width", widthComboBox.ValueDouble);
            heightComboBox.ValueDouble = Parameters.GetDouble(prmKey + "Height", heightComboBox.ValueDouble);

            //リストと略号
            var index = Parameters.GetInt32(prmKey + "list", -1);
            // The box dimensions are restored only when a stored list index is usable. Otherwise
            // the first item is selected and the box values keep their current contents.
            if (index != -1 && index < partsListBox.Items.Count)
            {
                // Setting the index runs PartsListBox_SelectedIndexChanged before the loop below,
                // so the stored codes later overwrite whatever that handler loaded.
                partsListBox.SelectedIndex = index;

                boxWidthComboBox.ValueDouble = Parameters.GetDouble(prmKey + "BoxWidth", boxWidthComboBox.ValueDouble);
                boxHeightComboBox.ValueDouble = Parameters.GetDouble(prmKey + "BoxHeight", boxHeightComboBox.ValueDouble);
                boxDepthComboBox.ValueDouble = Parameters.GetDouble(prmKey + "BoxDepth", boxDepthComboBox.ValueDouble);
                boxLevelHeightComboBox.ValueDouble = Parameters.GetDouble(prmKey + "BoxLevelHeight", boxLevelHeightComboBox.ValueDouble);
            }
            else if (0 < partsListBox.Items.Count)
            {
                // Falls back to the first item when the list is not empty.
                partsListBox.SelectedIndex = 0;
            }

            //保温
            insulationCheckBox.Checked = Parameters.GetBoolean(prmKey + "Insulation", true);
            // The thickness is read under the same prefix; a missing key keeps the current value.
            insulationThicknessComboBox.ValueDouble = Parameters.GetDouble(prmKey + "InsulationThickness", insulationThicknessComboBox.ValueDouble);
            // 0 is inside and 1 is outside, matching the order set in OnInitializeCtrl; the
            // default is inside.
            insulationTypeComboBox.SelectedIndex = Parameters.GetInt32(prmKey + "InsulationType", 0);

            //ボックス
            boxCheckBox.Checked = Parameters.GetBoolean(prmKey + "Box", false);
            // The check boxes store the manual state directly, with no inversion, unlike the
            // Parametric flags.
            boxSizeCheckBox.Checked = Parameters.GetBoolean(prmKey + "BoxSizeManual", false);
            boxLevelCheckBox.Checked = Parameters.GetBoolean(prmKey + "BoxLevelManual", false);

            //全アイテムの略号を取得
            string str;
            // Each item's stored code is looked up under prefix + "SubSetCode." + ItemID. For
            // example, prefix "Reg" and ItemID "X" give "RegSubSetCode.X". A found code overrides
            // the dictionary, and it also goes to the text box when that item is the selected one.
            for (var i = 0; i < partsListBox.Items.Count; i++)
            {
                var item = (PartsItem)partsListBox.Items[i];
                str = null;
                if (Parameters.GetValue(prmKey + "SubSetCode." + item.ItemID, ref str))
                {
                    subSetCodeDictionary[item.ItemID] = str;
                    if (i == partsListBox.SelectedIndex)
                        partsSubSetCodeTextBox.Text = str;
                }
            }

            // The handlers are called directly because assigning Checked its current value raises
            // no CheckedChanged. The event argument is null, which they never read. The box size,
            // box level and insulation rules are all covered by BoxCheckBox_CheckedChanged.
            PithTypeCheckBox_CheckedChanged(this, null);
            SizeCheckBox_CheckedChanged(this, null);
            BoxCheckBox_CheckedChanged(this, null);
        }

        /// <summary>
        /// パラメータを更新
        /// </summary>
        /// <param name="prmKey">パラメータ名の先頭の名前</param>
        public override void UpdateParameters(string prmKey)
        {
            //給排
            Parameters.set_Boolean(prmKey + "PithManual", pithTypeCheckBox.Checked);
            // An index of -1 is stored when nothing is selected; AcquireParameters skips it as out
            // of range.
            Parameters.set_Int32(prmKey + "PithType", pithTypeComboBox.SelectedIndex);

            //サイズ
            Parameters.set_Boolean(prmKey + "SizeManual", sizeCheckBox.Checked);
            Parameters.set_Double(prmKey + "Width", widthComboBox.ValueDouble);
            Parameters.set_Double(prmKey + "Height", heightComboBox.ValueDouble);

            //リストと略号
            Parameters.set_Int32(prmKey + "list", partsListBox.SelectedIndex);

            // Box dimensions, read back by AcquireParameters.
            Parameters.set_Double(prmKey + "BoxHeight", boxHeightComboBox.ValueDouble);
            // These key names match the ones AcquireParameters reads; BoxLevelHeight is written
            // further down with the box flags.
            Parameters.set_Double(prmKey + "BoxWidth", boxWidthComboBox.ValueDouble);
            Parameters.set_Double(prmKey + "BoxDepth", boxDepthComboBox.ValueDouble);

            //保温
            Parameters.set_Boolean(prmKey + "Insulation", insulationCheckBox.Checked);
            Parameters.set_Double(prmKey + "InsulationThickness", insulationThicknessComboBox.ValueDouble);
            // An index of -1 is stored when nothing is selected.
            Parameters.set_Int32(prmKey + "InsulationType", insulationTypeComboBox.SelectedIndex);

            //ボックス
            Parameters.set_Boolean(prmKey + "Box", boxCheckBox.Checked);
            Parameters.set_Boolean(prmKey + "BoxSizeManual", boxSizeCheckBox.Checked);
            Parameters.set_Boolean(prmKey + "BoxLevelManual", boxLevelCheckBox.Checked);
            Parameters.set_Double(prmKey + "BoxLevelHeight", boxLevelHeightComboBox.ValueDouble);

            //全アイテムの略号を更新
            if (selectItemId != null)
            {
                // The text box is copied into the dictionary first, because the dictionary is
                // otherwise updated only when the selection changes.
                var key = selectItemId;
                subSetCodeDictionary[key] = partsSubSetCodeTextBox.Text;
            }
            string str;
            // Every dictionary entry with a non-null code is written, including edits made for
            // items that are no longer selected.
            foreach (var key in subSetCodeDictionary.Keys)
            {
                str = subSetCodeDictionary[key];
                if (str != null)
                    Parameters.set_String(prmKey + "SubSetCode." + key, str);
            }
        }

        #endregion // パラメータの取得 and 更新

        #region 有効性の確認

        /// <summary>
        /// 有効性を確認
        /// </summary>
        /// <returns>有効でないアイテムの名前コレクション</returns>
        public override StringCollection IsValid()
        {
            // Returns the display labels of invalid inputs; an empty collection means every check
            // passed.
            var strs = new StringCollection();
            // Width and height are always checked, even in automatic mode: empty text or a value
            // of 0 or below fails.
            if (string.IsNullOrEmpty(widthComboBox.Text) || widthComboBox.ValueDouble <= 0.0)
                strs.Add("W(横)");

            if (string.IsNullOrEmpty(heightComboBox.Text) || heightComboBox.ValueDouble <= 0.0)
                strs.Add("H(縦)");

            // Box inputs are checked only when a box is enabled. Dimensions need at least 1.0 (0.5
            // fails), while LH only needs to be above 0 (0.5 passes).
            if (boxCheckBox.Checked)
            {
                if (string.IsNullOrEmpty(boxHeightComboBox.Text) || boxHeightComboBox.ValueDouble < 1.0)
                    strs.Add("BW(幅)");
                if (string.IsNullOrEmpty(boxWidthComboBox.Text) || boxWidthComboBox.ValueDouble < 1.0)
                    strs.Add("BL(長さ)");
                if (string.IsNullOrEmpty(boxDepthComboBox.Text) || boxDepthComboBox.ValueDouble < 1.0)
                    strs.Add("BH(厚み)");
                if (string.IsNullOrEmpty(boxLevelHeightComboBox.Text) || boxLevelHeightComboBox.ValueDouble <= 0.0)
                    strs.Add("LH(高さ)");
                if (insulationCheckBox.Checked)
                {
                    // Thickness is checked only when both the box and insulation are on, matching
                    // when its combo is enabled.
                    if (string.IsNullOrEmpty(insulationThicknessComboBox.Text) || insulationThicknessComboBox.ValueDouble <= 0.0)
                        strs.Add("保温");
                }
            }
            return strs;
        }

        #endregion // 有効性の確認

        #region IMoveFocusByEnterKey メンバ

        /// <summary>
        /// エンターキー動作で変更を更新するコントロールの一覧を追加する。
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Every control is registered with the same group value 0.
            list.Add(pithTypeComboBox, 0);
            list.Add(partsSubSetCodeTextBox, 0);//ここで追加しておかないと略号が空白に見える。
            list.Add(heightComboBox, 0);
            list.Add(widthComboBox, 0);
            list.Add(boxHeightComboBox, 0);
            list.Add(boxWidthComboBox, 0);
            list.Add(boxDepthComboBox, 0);
            list.Add(boxLevelHeightComboBox, 0);
            list.Add(insulationTypeComboBox, 0);
            list.Add(insulationThicknessComboBox, 0);
        }

        #endregion //IMoveFocusByEnterKey メンバ

        #region イベント

        /// <summary>
        /// 手動チェックボックスのチェックが変わった時のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントデータ</param>
        private void PithTypeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Manual mode enables the type combo and its picture; automatic mode disables both.
            pithTypeComboBox.Enabled = pithTypeCheckBox.Checked;
            imagePictureBox.Enabled = pithTypeCheckBox.Checked;
        }

        /// <summary>
        /// 給排設定コンボボックスの選択が変わった時のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントデータ</param>
        private void PithTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The image key is built from the index, so index 1 gives "DiffuserMark1"; the picture
            // follows the order set in OnInitializeCtrl.
            imagePictureBox.Image = Application.OtherImages["DiffuserMark" + pithTypeComboBox.SelectedIndex.ToString()];
        }

        /// <summary>
        /// サイズチェックボックスのチェックが変わった時のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントデータ</param>
        private void SizeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Width and height are editable only in manual size mode.
            var check = sizeCheckBox.Checked;
            widthComboBox.Enabled = check;
            heightComboBox.Enabled = check;
        }

        /// <summary>
        /// ボックスチェックボックスのチェックが変わった時のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントデータ</param>
        private void BoxCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The central enable rule is that a box must be on for any box or insulation input.
            // The BL/BW/BH combos also need manual size, and LH also needs manual level. For
            // example, with the box on and manual size off, the three dimension combos are
            // disabled while both check boxes stay enabled.
            var check = boxCheckBox.Checked;
            var bWidth = (check && boxSizeCheckBox.Checked) ? true : false;
            var bLevel = (check && boxLevelCheckBox.Checked) ? true : false;

            boxSizeCheckBox.Enabled = check;//ボックスサイズの手動
            boxLevelCheckBox.Enabled = check;//ボックス高さの手動
            boxLevelHeightComboBox.Enabled = bLevel;//ボックス高さの手動
            boxWidthComboBox.Enabled = bWidth;//ボックスサイズの手動

            insulationCheckBox.Enabled = check;//保温
            insulationTypeComboBox.Enabled = insulationCheckBox.Checked && check;//保温設定
            insulationThicknessComboBox.Enabled = insulationCheckBox.Checked && check;//保温厚み
            boxDepthComboBox.Enabled = bWidth;//ボックスBH
            boxHeightComboBox.Enabled = bWidth;//ボックスBW
        }

        /// <summary>
        /// ボックスサイズチェックボックスのチェックが変わった時のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントデータ</param>
        private void BoxSizeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // A change in manual size only affects the box enable rule, so the shared computation
            // is reused.
            BoxCheckBox_CheckedChanged(sender, e);
        }

        /// <summary>
        /// ボックス高さチェックボックスのチェックが変わった時のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントデータ</param>
        private void BoxLevelCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Same as above for the manual box level.
            BoxCheckBox_CheckedChanged(sender, e);
        }

        /// <summary>
        /// 保温チェックボックスのチェックが変わった時のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントデータ</param>
        private void InsulationCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // This repeats the insulation part of the box rule, so insulation inputs also stay
            // disabled while the box is off.
            insulationThicknessComboBox.Enabled = (insulationCheckBox.Checked && boxCheckBox.Checked) ? true : false;
            insulationTypeComboBox.Enabled = (insulationCheckBox.Checked && boxCheckBox.Checked) ? true : false;
        }

        /// <summary>
        /// パーツリストボックスの選択が変更された時のイベントハンドラ
        /// </summary>
        /// <param name="sender">イベント発生元</param>
        /// <param name="e">イベントデータ</param>
        private void PartsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Before switching, the text box content is saved under the previously selected ID. On
            // the first selection selectItemId is null and nothing is saved.
            if (selectItemId != null)
            {
                var key = selectItemId;
                subSetCodeDictionary[key] = partsSubSetCodeTextBox.Text;
            }

            // With no selection the method returns early and selectItemId keeps the old ID.
            var item = GetPartsItem();
            if (item == null)
                return;
            var itemid = item.ItemID;
            selectItemId = itemid;

            // On an item's first visit the code is seeded from its 略号 property. Later visits use
            // the dictionary, so edits survive switching between items.
            if (!subSetCodeDictionary.ContainsKey(itemid))
            {
                var subSetCode = item.GetPropertyValue("略号");
                if (subSetCode != null)
                {
                    subSetCodeDictionary[selectItemId] = subSetCode;
                }
            }
            // If no code is known for the item (property null), the text box keeps the previous
            // item's text.
            if (subSetCodeDictionary.ContainsKey(selectItemId))
            {
                partsSubSetCodeTextBox.Text = subSetCodeDictionary[selectItemId];
            }
        }

        #endregion // イベント
    }
}
