/*
 * Provides a batch-edit panel that sets the 給排の区別 value, chosen from a dropdown, and a
 * single-or-double choice, made with two radio buttons, for a group of boxed diffusers. The
 * constructor fills the dropdown from a value list picked by isSmoke. InitializePanel then loads
 * the items and marks the 給排の区別 key as mixed when the items disagree. GetSpotPartsParameters later
 * builds each item's output from either the panel's selection or the item's own stored value. A
 * selection change that happens outside InitializePanel clears the mixed mark and raises
 * PitchTypeChanged, so from then on the panel's selection applies to every item.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Tools;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// 一括編集の箱入り吹出口のパネルです。
    /// </summary>
    public class DiffuserWithBoxEditMethodPanel : System.Windows.Forms.UserControl, ValleLia.Commands.Parts.IDiffuserWithBoxEditPanel
    {
        private System.Windows.Forms.GroupBox groupBox1;
        private ValleLia.Forms.Controls.ValueBox typeValueBox;
        private System.Windows.Forms.RadioButton singleRadioButton;
        private System.Windows.Forms.RadioButton doubleRadioButton;
        private System.Windows.Forms.PictureBox typePictureBox;
        private System.Windows.Forms.Label label1;
        private System.ComponentModel.Container components;

        /// <summary>
        /// 排煙口かどうかです。
        /// </summary>
        private bool isSmoke;

        /// <summary>
        /// Raised from the dropdown's selection handler on every change made while isSkipEvent is
        /// false, with null event arguments.
        /// </summary>
        public event System.EventHandler PitchTypeChanged;

        /// <summary>
        /// イベントを発生させる処理を行わないことを示します。
        /// </summary>
        private bool isSkipEvent;

        /// <summary>
        /// 値が統一されていないキーの一覧です。
        /// </summary>
        private ValleLia.Tools.StringCollection mixiedValueKeys;

        #region コンストラクタ

        public DiffuserWithBoxEditMethodPanel(bool isSmoke)
        {
            InitializeComponent();

            // フォントを9ptにする。
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

            mixiedValueKeys = new ValleLia.Tools.StringCollection();

            this.isSmoke = isSmoke;
            ValueList typeValueList;
            // The smoke and non-smoke panels list different kinds; the image offset in
            // TypeValueBox_SelectedIndexChanged assumes this choice of list.
            if (isSmoke)
            {
                typeValueList = ValleLia.Application.ValueLists["DiffuserKindSmoke"];
            }
            else
            {
                typeValueList = ValleLia.Application.ValueLists["DiffuserKind"];
            }
            // When the list is missing, the dropdown stays empty and the DiffuserPithType setter
            // can only clear the selection.
            if (typeValueList != null)
            {
                this.typeValueBox.Items.AddRange(typeValueList.ToArray());
            }
        }

        #endregion //コンストラクタ

        #region 初期化

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DiffuserWithBoxEditMethodPanel));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label1 = new System.Windows.Forms.Label();
            this.typePictureBox = new System.Windows.Forms.PictureBox();
            this.doubleRadioButton = new System.Windows.Forms.RadioButton();
            this.singleRadioButton = new System.Windows.Forms.RadioButton();
            this.typeValueBox = new ValleLia.Forms.Controls.ValueBox();
            this.groupBox1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.typePictureBox)).BeginInit();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.typePictureBox);
            this.groupBox1.Controls.Add(this.doubleRadioButton);
            this.groupBox1.Controls.Add(this.singleRadioButton);
            this.groupBox1.Controls.Add(this.typeValueBox);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // typePictureBox
            // 
            resources.ApplyResources(this.typePictureBox, "typePictureBox");
            this.typePictureBox.Name = "typePictureBox";
            this.typePictureBox.TabStop = false;
            // 
            // doubleRadioButton
            // 
            resources.ApplyResources(this.doubleRadioButton, "doubleRadioButton");
            this.doubleRadioButton.Name = "doubleRadioButton";
            this.doubleRadioButton.TabStop = true;
            this.doubleRadioButton.UseVisualStyleBackColor = true;
            // 
            // singleRadioButton
            // 
            resources.ApplyResources(this.singleRadioButton, "singleRadioButton");
            this.singleRadioButton.Name = "singleRadioButton";
            this.singleRadioButton.TabStop = true;
            this.singleRadioButton.UseVisualStyleBackColor = true;
            // 
            // typeValueBox
            // 
            resources.ApplyResources(this.typeValueBox, "typeValueBox");
            this.typeValueBox.Name = "typeValueBox";
            this.typeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
            this.typeValueBox.SelectedIndexChanged += new System.EventHandler(this.TypeValueBox_SelectedIndexChanged);
            // 
            // DiffuserWithBoxEditMethodPanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox1);
            this.Name = "DiffuserWithBoxEditMethodPanel";
            this.groupBox1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.typePictureBox)).EndInit();
            this.ResumeLayout(false);
        }

        /// <summary>
        /// 使用中のリソースを解放します。
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #endregion //初期化

        #region プロパティ

        /// <summary>
        /// 吹出口のタイプのプロパティです。
        /// </summary>
        public string DiffuserPithType
        {
            get 
            {
                // With no selection, including after InitializePanel finds mixed values, this
                // returns an empty string and not null.
                if( this.typeValueBox.SelectedIndex < 0 )
                {
                    return "";
                }
                else
                {
                    ValleLia.Tools.ValueListItem item = this.typeValueBox.SelectedItem as ValleLia.Tools.ValueListItem;
                    if( item == null )
                    {
                        return "";
                    }
                    else
                    {
                        return item.Value;
                    }
                }
            }
            set
            {
                // index follows the position of each element, including any that are not
                // ValueListItem, so it stays aligned with SelectedIndex.
                int index = 0;
                if( 0 < this.typeValueBox.Items.Count )
                {
                    foreach( object element in typeValueBox.Items )
                    {
                        ValleLia.Tools.ValueListItem valueListItem = element as ValleLia.Tools.ValueListItem;
                        if( valueListItem != null )
                        {
                            if( valueListItem.Value == value )
                            {
                                this.typeValueBox.SelectedIndex = index;
                                break;
                            }
                        }

                        ++index;

                        // Reached only after the element at this position has failed to match. For
                        // example, with three items and no match, index becomes 3 after the last
                        // one and the selection is cleared. A match on the last item breaks before
                        // this point.
                        if( index >= this.typeValueBox.Items.Count )
                        {
                            this.typeValueBox.SelectedIndex = -1;
                            break;
                        }
                    }
                }
                else
                {
                    this.typeValueBox.SelectedIndex = -1;
                }
            }
        }

        /// <summary>
        /// 吹出口の単一・互違いの種類のプロパティです。
        /// </summary>
        public Command.SingleTypes SingleType
        {
            get
            {
                if (this.singleRadioButton.Checked)
                {
                    return Command.SingleTypes.SingleTop;
                }
                if (this.doubleRadioButton.Checked)
                {
                    return Command.SingleTypes.Double;
                }

                return Command.SingleTypes.NotSet;
            }
            // NotSet unchecks both radio buttons, which is how a mixed single-or-double state is
            // shown.
            set
            {
                this.singleRadioButton.Checked = (value == Command.SingleTypes.SingleTop);
                this.doubleRadioButton.Checked = (value == Command.SingleTypes.Double);
            }
        }
        #endregion //プロパティ

        #region メソッド

        /// <summary>
        /// 値をパネルに入れます。
        /// </summary>
        /// <param name="database">データベース</param>
        /// <param name="diffuserItems">吹出口のアイテムの一覧</param>
        /// <param name="previousKey">前の編集からのキー</param>
        /// <param name="errorMessage">エラーメッセージ</param>
        /// <returns>入力チェックが正しいとき、true。</returns>
        public virtual bool InitializePanel(ValleLia.Databases.Database database, List<DiffuserWithBoxEditItem> diffuserItems, string previousKey, ref string errorMessage)
        {
            // Stops the selection changes made while loading from clearing the mixed mark or
            // raising PitchTypeChanged.
            this.isSkipEvent = true;

            Command.SingleTypes singleType;
            string pitchType = null;

            bool isFirst = true;
            foreach( DiffuserWithBoxEditItem item in diffuserItems )
            {
                ValleLia.Tools.SettingsProvider parameters = item.Diffuser.GetSpotPartsParameters();

                string defaultPitchType = "吹出口";
                if (this.isSmoke)
                {
                    defaultPitchType = "排煙口(二重線)";
                }
                // An item with no stored 給排の区別 value is compared using the same default that
                // GetSpotPartsParameters later falls back to.
                pitchType = parameters.GetString("給排の区別", defaultPitchType);

                singleType = item.GetSingleType();

                // The first item sets the panel, and each later item is compared with what the
                // panel shows.
                if( isFirst )
                {
                    this.SingleType = singleType;
                    this.DiffuserPithType = pitchType;
                    isFirst = false;
                }
                else
                {
                    // Once NotSet, the panel stays NotSet, because no item's own type is compared
                    // equal to NotSet here.
                    if( this.SingleType != singleType )
                    {
                        this.SingleType = Command.SingleTypes.NotSet;
                    }

                    // Checking the key first skips any further comparison once a mismatch is
                    // found, because the cleared dropdown would otherwise read as an empty string.
                    if( ! this.mixiedValueKeys.Contains( "給排の区別" ) && this.DiffuserPithType != pitchType )
                    {
                        this.mixiedValueKeys.Add( "給排の区別" );

                        this.typeValueBox.SelectedIndex = -1;
                    }
                }
            }

            // With an empty item list, nothing is set and the method still returns true, as it
            // does in every case.
            this.isSkipEvent = false;

            return true;
        }

        /// <summary>
        /// 編集したアイテムを吹出口に反映します。
        /// </summary>
        /// <param name="diffuserItem">吹出口のアイテム</param>
        /// <returns>パラメータ</returns>
        public virtual SettingsProvider GetSpotPartsParameters(DiffuserWithBoxEditItem diffuserItem)
        {
            ValleLia.Tools.SettingsProvider parameters;

            ValleLia.Tools.SettingsProvider src = diffuserItem.Diffuser.GetSpotPartsParameters();

            // The result holds only the 給排の区別 key and not a copy of the item's full parameter set.
            parameters = new ValleLia.Tools.SettingsProvider();
            // While the key is marked mixed, each diffuser keeps its own value. After a selection
            // change removes the mark, every diffuser gets the panel's value instead.
            if( this.mixiedValueKeys.Contains( "給排の区別"))
            {
                // An outlet with no stored kind gets the panel's default, as during loading.
                string defaultPitchType = this.isSmoke ? "排煙口(二重線)" : "吹出口";
                parameters.set_String("給排の区別", src.GetString("給排の区別", defaultPitchType));
            }
            else
            {
                parameters.set_String("給排の区別", this.DiffuserPithType);
            }

            return parameters;
        }

        /// <summary>
        /// 入力値が正しいかどうかを返します。
        /// </summary>
        /// <param name="invalidMessages">エラーメッセージの一覧</param>
        /// <returns>入力値が正しいとき、true。</returns>
        public virtual bool IsValid(ref string[] invalidMessages)
        {
            // No input is rejected, and invalidMessages is left untouched.
            return true;
        }

        #endregion //メソッド

        #region イベント処理

        private void TypeValueBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (this.typeValueBox.SelectedIndex >= 0)
            {
                // 排煙口のときは、画像の番号を 3 つずらします。
                int index = this.typeValueBox.SelectedIndex;
                if (this.isSmoke)
                {
                    // For example, a smoke list at index 1 shows the image stored under
                    // DiffuserMark4, while a non-smoke list shows DiffuserMark1.
                    index += 3;
                }
                this.typePictureBox.Image = ValleLia.Application.OtherImages["DiffuserMark" + index];
            }
            else
            {
                this.typePictureBox.Image = null;
            }

            if( ! this.isSkipEvent )
            {
                // A selection made here, outside loading, replaces the mixed state, so
                // GetSpotPartsParameters writes the panel's value to all items.
                this.mixiedValueKeys.Remove( "給排の区別" );

                if (this.PitchTypeChanged != null)
                {
                    this.PitchTypeChanged(this, null);
                }
            }
        }

        #endregion //イベント処理
    }
}
