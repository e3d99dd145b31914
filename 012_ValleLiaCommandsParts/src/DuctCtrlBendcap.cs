/*
 * Provides the bend cap part picker: three radio buttons choose the cap type, each switch refills
 * the part list from the matching parts folder, and the selected list item drives the simulation
 * fields for air volume, aperture ratio and surface area. Per-type code strings and
 * radioButtonSelectIndex carry the code text across type switches, while previousKey, set in
 * AcquireParameters, prefixes the per-item keys under which simulation values are read and
 * written. The simulation value and check boxes write their values to Parameters on every change,
 * and SetSimulationDiffuser reloads them whenever the list selection changes.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using static ValleLia.Application;
using ListBox = ValleLia.Forms.Controls.ListBox;
using ValueType = ValleLia.Forms.Controls.ValueType;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
#pragma warning disable
    /// <summary>
    /// ダクト＞吹出口：彎曲キャップ用のコントロールを提供するクラス
    /// </summary>
    public class DuctCtrlBendcap : SpotPartsControl, IMoveFocusByEnterKey
    {
        #region Fields

        /// <summary>
        /// The three type buttons map to index 0 circle, 1 deep and 2 no hood; the same numbering
        /// is used by radioNo, radioButtonSelectIndex and the image suffixes .1, .2 and .3.
        /// </summary>
        private RadioButton radioButton0;

        private RadioButton radioButton1;

        private RadioButton radioButton2;

        /// <summary>
        /// Holds PartsItem objects from the selected parts folder and is cleared and refilled
        /// whenever a type radio button becomes checked.
        /// </summary>
        private ListBox listBox1;

        private GroupBox groupBox3;

        private GroupBox groupBox1;

        /// <summary>
        /// The Single and Double buttons map to SpotPartsCommandArg.SingleTypes, with Double
        /// meaning Single is unchecked.
        /// </summary>
        private RadioButton radioButtonDouble;

        private RadioButton radioButtonSingle;

        /// <summary>
        /// Shows and edits the code of the currently chosen type, which is kept per type in the
        /// subSetCode fields.
        /// </summary>
        private TextBoxWithHeadline textBoxPartsSubSetCode;

        /// <summary>
        /// Items come from the value list "DiffuserKind" in OnInitializeCtrl; the value is passed
        /// under the key "給排の区別" and the index is stored as "PithType".
        /// </summary>
        private ComboBoxWithHeadline comboBoxPithType;

        private Label label1;

        private GroupBox groupBox4;

        /// <summary>
        /// Edits to this box and valueBoxAirVolume are written to Parameters immediately under the
        /// key of the selected item.
        /// </summary>
        private ValueBox valueBoxApertureRatio;

        private CheckBox checkBoxAirVolume;

        private ValueBox valueBoxAirVolume;

        private Label label;

        /// <summary>
        /// Shows the surface area text derived from the first size of the first chained item; it is
        /// also saved as a string.
        /// </summary>
        private Label labelSurfaceArea;

        private IContainer components;

        /// <summary>
        /// Remembered code per type; null means not yet known, so the selected part's "略号" property
        /// fills it the first time that type is shown.
        /// </summary>
        private string subSetCodeCircle;

        private string subSetCodeDeep;

        private string subSetCodeNoHood;

        /// <summary>
        /// The type that was shown last, used to save the text box into that type's field before
        /// switching; -1 until a type has been shown.
        /// </summary>
        private int radioButtonSelectIndex;

        /// <summary>パラメータ取得時のキー文字列。</summary>
        private string previousKey;

        #endregion

        #region Constructors

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public DuctCtrlBendcap()
        {
            // If building the controls fails, the partly created control is disposed before the
            // exception is passed on.
            try
            {
                this.InitializeComponent();

                // ダイアログサイズフォントサイズ等に影響する為、DpiHelperをコントロールに適応する
                DpiHelper.SetupDefaultFont(this);

                // Starting at null lets each type take its code from the part item on first
                // display, unless AcquireParameters loads a stored value first.
                this.subSetCodeCircle = null;
                this.subSetCodeDeep = null;
                this.subSetCodeNoHood = null;
                // With -1, the save step in radioButton_CheckedChanged matches no case on the
                // first switch.
                this.radioButtonSelectIndex = -1;
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// シミュレーションダイフユーザー設定に使用する品番ｱｲﾃﾑ毎のキー文字列を返すプロパティ
        /// </summary>
        /// <value>品番ｱｲﾃﾑ毎のパラメータを取得するためのキー文字列</value>
        private string PreviousKeyEachItem
        {
            // Combines previousKey with the selected item, so simulation values are kept
            // separately per item and the key changes when the list selection changes.
            get => SpotPartsCreateArg.GetParametersKeyWidthPartsItem(this.previousKey, this.GetPartsItem());
        }

        /// <summary>
        /// [Property]DockStyleがFillか否かを返すプロパティ。
        /// </summary>
        public override bool IsDockStyleFill => true;

        #endregion

        #region Designer

        /// <summary>
        /// 使用中のリソースをすべてクリーンアップする。
        /// </summary>
        /// <param name="disposing">マネージリソースが破棄される場合true、そうでなければfalse。</param>
        protected override void Dispose(bool disposing)
        {
            // components is only disposed when it has been assigned.
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout and wires the events: all three type buttons share
        /// radioButton_CheckedChanged, and the simulation boxes and check box save their values
        /// through their handlers.
        /// </summary>
        private void InitializeComponent()
        {
            var resources = new ComponentResourceManager(typeof(DuctCtrlBendcap));
            this.radioButton0 = new RadioButton();
            this.radioButton1 = new RadioButton();
            this.radioButton2 = new RadioButton();
            this.listBox1 = new ListBox();
            this.groupBox3 = new GroupBox();
            this.textBoxPartsSubSetCode = new TextBoxWithHeadline();
            this.groupBox1 = new GroupBox();
            this.label1 = new Label();
            this.comboBoxPithType = new ComboBoxWithHeadline();
            this.radioButtonDouble = new RadioButton();
            this.radioButtonSingle = new RadioButton();
            this.groupBox4 = new GroupBox();
            this.labelSurfaceArea = new Label();
            this.label = new Label();
            this.valueBoxApertureRatio = new ValueBox();
            this.checkBoxAirVolume = new CheckBox();
            this.valueBoxAirVolume = new ValueBox();
            this.groupBox3.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.SuspendLayout();

            // radioButton0
            resources.ApplyResources(this.radioButton0, "radioButton0");
            this.radioButton0.Name = "radioButton0";
            this.radioButton0.TabStop = true;
            this.radioButton0.UseVisualStyleBackColor = true;
            this.radioButton0.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);

            // radioButton1
            resources.ApplyResources(this.radioButton1, "radioButton1");
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.TabStop = true;
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);

            // radioButton2
            resources.ApplyResources(this.radioButton2, "radioButton2");
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.TabStop = true;
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new EventHandler(this.radioButton_CheckedChanged);

            // listBox1
            resources.ApplyResources(this.listBox1, "listBox1");
            this.listBox1.Name = "listBox1";
            this.listBox1.SelectedIndexChanged += new EventHandler(this.ListBox1_SelectedIndexChanged);
            this.listBox1.ItemDoubleClick += new EventHandler(this.listBox1_ItemDoubleClick);

            // groupBox3
            resources.ApplyResources(this.groupBox3, "groupBox3");
            this.groupBox3.Controls.Add(this.textBoxPartsSubSetCode);
            this.groupBox3.Controls.Add(this.radioButton0);
            this.groupBox3.Controls.Add(this.listBox1);
            this.groupBox3.Controls.Add(this.radioButton1);
            this.groupBox3.Controls.Add(this.radioButton2);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.TabStop = false;

            // textBoxPartsSubSetCode
            resources.ApplyResources(this.textBoxPartsSubSetCode, "textBoxPartsSubSetCode");
            this.textBoxPartsSubSetCode.MaxLength = 32766;
            this.textBoxPartsSubSetCode.Name = "textBoxPartsSubSetCode";

            // groupBox1
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.comboBoxPithType);
            this.groupBox1.Controls.Add(this.radioButtonDouble);
            this.groupBox1.Controls.Add(this.radioButtonSingle);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;

            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";

            // comboBoxPithType
            resources.ApplyResources(this.comboBoxPithType, "comboBoxPithType");
            this.comboBoxPithType.MaxLength = 32766;
            this.comboBoxPithType.Name = "comboBoxPithType";
            this.comboBoxPithType.Style = ValueBoxStyle.DropDownList;

            // radioButtonDouble
            resources.ApplyResources(this.radioButtonDouble, "radioButtonDouble");
            this.radioButtonDouble.Name = "radioButtonDouble";
            this.radioButtonDouble.UseVisualStyleBackColor = true;

            // radioButtonSingle
            resources.ApplyResources(this.radioButtonSingle, "radioButtonSingle");
            this.radioButtonSingle.Checked = true;
            this.radioButtonSingle.Name = "radioButtonSingle";
            this.radioButtonSingle.TabStop = true;
            this.radioButtonSingle.UseVisualStyleBackColor = true;

            // groupBox4
            resources.ApplyResources(this.groupBox4, "groupBox4");
            this.groupBox4.Controls.Add(this.labelSurfaceArea);
            this.groupBox4.Controls.Add(this.label);
            this.groupBox4.Controls.Add(this.valueBoxApertureRatio);
            this.groupBox4.Controls.Add(this.checkBoxAirVolume);
            this.groupBox4.Controls.Add(this.valueBoxAirVolume);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.TabStop = false;

            // labelSurfaceArea
            resources.ApplyResources(this.labelSurfaceArea, "labelSurfaceArea");
            this.labelSurfaceArea.Name = "labelSurfaceArea";

            // label
            resources.ApplyResources(this.label, "label");
            this.label.Name = "label";

            // valueBoxApertureRatio
            resources.ApplyResources(this.valueBoxApertureRatio, "valueBoxApertureRatio");
            this.valueBoxApertureRatio.Name = "valueBoxApertureRatio";
            this.valueBoxApertureRatio.ValueType = ValueType.Double;
            this.valueBoxApertureRatio.ValueChanged += new EventHandler(this.ValueBoxApertureRatio_ValueChanged);

            // checkBoxAirVolume
            resources.ApplyResources(this.checkBoxAirVolume, "checkBoxAirVolume");
            this.checkBoxAirVolume.ForeColor = System.Drawing.SystemColors.ControlText;
            this.checkBoxAirVolume.Name = "checkBoxAirVolume";
            this.checkBoxAirVolume.UseVisualStyleBackColor = true;
            this.checkBoxAirVolume.CheckedChanged += new EventHandler(this.CheckBoxAirVolume_CheckedChanged);

            // valueBoxAirVolume
            resources.ApplyResources(this.valueBoxAirVolume, "valueBoxAirVolume");
            this.valueBoxAirVolume.Name = "valueBoxAirVolume";
            this.valueBoxAirVolume.ValueType = ValueType.Double;
            this.valueBoxAirVolume.ValueChanged += new EventHandler(this.ValueBoxAirVolume_ValueChanged);

            // DuctCtrlBendcap
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = AutoScaleMode.Dpi;
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox1);
            this.Name = "DuctCtrlBendcap";
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        #region Methods (Override method)

        /// <summary>
        /// このコントロールを初期化する。
        /// </summary>
        public override void OnInitializeCtrl()
        {
            // 給排の区別のコンボボックスを初期化する
            var itemChainKind = Application.ValueLists["DiffuserKind"];
            // When the value list is missing, the combo stays empty and the range check in
            // AcquireParameters skips restoring its index.
            if (itemChainKind != null)
            {
                this.comboBoxPithType.Items.AddRange(((System.Collections.Generic.List<ValueListItem>)itemChainKind).ToArray());
            }

            // When editing a part picked from CAD, the simulation group is hidden.
            if (this.Arg.IsEdit)
            {
                // CADから選択して編集した場合はシミュレーションを非表示にする
                this.groupBox4.Visible = false;
            }
        }

        /// <summary>
        /// 部品番号と自由指定に入力された情報を元に<see cref="SettingsProvider"/>を作成して返すメソッド。
        /// </summary>
        /// <returns><see cref="SettingsProvider"/>クラスのオブジェクト。</returns>
        public override SettingsProvider GetSpotPartsParameters()
        {
            // Only the code text and the combo value are returned, under the same two keys that
            // SetSpotPartsParameters reads back.
            var @params = new SettingsProvider();

            var key = "略号";
            @params.set_String(key, this.textBoxPartsSubSetCode.Text);
            key = "給排の区別";
            @params.set_String(key, this.comboBoxPithType.Value);
            return @params;
        }

        /// <summary>
        /// SettingsProviderから該当するパラメータを取出し、部品番号と自由指定の入力項目を設定するメソッド。
        /// </summary>
        /// <param name="params">SettingsProviderオブジェクト。</param>
        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            // The no-hood button is checked first as the fallback; checking circle or deep
            // afterwards unchecks it, because all three sit in groupBox3. Each change raises
            // radioButton_CheckedChanged, which rebuilds the list.
            var partsID = this.Arg.DefaultPartsID;
            this.radioButton2.Checked = true;
            // Without a default parts ID, the no-hood type stays selected.
            if (partsID != null)
            {
                this.radioButton0.Checked = partsID.IsBendcapCircle();
                this.radioButton1.Checked = partsID.IsBendcapDeep();
            }

            // 彎曲キャップタイプのラジオボタンに応じて品番ﾘｽﾄを初期化する
            this.radioButton_CheckedChanged(this, null);

            // 部品リストを設定した後に実行しないと、外側の項目リストボックスが選択されてしまう
            PartsItem partsItem;
            if (partsID != null)
            {
                // Selects the list item whose parts ID equals the default. This must come after
                // the list has been refilled for the chosen type.
                for (int i = 0; i < this.listBox1.Items.Count; i++)
                {
                    partsItem = this.listBox1.Items[i] as PartsItem;
                    if (partsItem != null && partsID.IsEqual(partsItem.PartsID))
                    {
                        this.listBox1.SelectedIndex = i;
                        break;
                    }
                }
            }

            // If nothing matched, the first item is selected, so a non-empty list always has a
            // selection.
            if ((0 < this.listBox1.Items.Count) && (this.listBox1.SelectedIndex < 0))
            {
                this.listBox1.SelectedIndex = 0;
            }

            // Any value other than Single selects Double.
            this.radioButtonSingle.Checked = this.Arg.SingleType == SpotPartsCommandArg.SingleTypes.Single;
            this.radioButtonDouble.Checked = !this.radioButtonSingle.Checked;

            var key = "略号";
            // The current text is the default for a missing key, and the combo defaults to "吹出口".
            this.textBoxPartsSubSetCode.Text = @params.GetString(key, this.textBoxPartsSubSetCode.Text);
            this.comboBoxPithType.Value = @params.GetString("給排の区別", "吹出口");
        }

        /// <summary>
        /// リプログラムの際にパラメータを設定する。
        /// 実装しない場合はfalseを設定する。
        /// </summary>
        /// <param name="paramID">パラメータID</param>
        /// <param name="value">値</param>
        /// <returns>成功か否か</returns>
        public override bool SetRebroScriptParameter(string paramID, string value)
        {
            // For "partsid", the value is parsed, and an ID that is empty or has an empty item ID
            // is rejected. Checking a radio button rebuilds the list, and the loop then picks the
            // matching item; true is returned even if no item matches.
            if (paramID == "partsid")
            {
                var prmID = new PartsID(value);
                if (!prmID.IsEmpty() && !prmID.IsEmptyItemID())
                {
                    if (prmID.IsBendcapCircle())
                    {
                        this.radioButton0.Checked = true;
                    }
                    else if (prmID.IsBendcapDeep())
                    {
                        this.radioButton1.Checked = true;
                    }
                    else
                    {
                        this.radioButton2.Checked = true;
                    }

                    // 部品リストを設定しないと、外側の項目リストボックスが選択されてしまう
                    for (int i = 0; i < this.listBox1.Items.Count; i++)
                    {
                        // The direct cast works because radioButton_CheckedChanged adds only
                        // PartsItem objects to the list.
                        if (prmID.IsEqual(((PartsItem)this.listBox1.Items[i]).PartsID))
                        {
                            this.listBox1.SelectedIndex = i;
                            break;
                        }
                    }

                    return true;
                }

                return false;
            }
            else if (paramID == "sd")
            {
                // Only the exact strings "Double" and "Single" are accepted; anything else returns
                // false and leaves the buttons unchanged.
                if (value == "Double")
                {
                    this.radioButtonDouble.Checked = true;
                }
                else if (value == "Single")
                {
                    this.radioButtonSingle.Checked = true;
                }
                else
                {
                    return false;
                }

                return true;
            }
            else if (paramID == "se")
            {
                // The value is looked up among the combo items; an unknown value returns false
                // without changing the selection.
                int i = this.comboBoxPithType.IndexOfValue(value);
                if (i < 0)
                {
                    return false;
                }

                this.comboBoxPithType.SelectedIndex = i;

                return true;
            }

            // Any other parameter ID is handled by the base class.
            return base.SetRebroScriptParameter(paramID, value);
        }

        /// <summary>
        /// リストから選択している品番ﾃﾞｰﾀを返す
        /// </summary>
        /// <returns>リストから選択している品番ﾃﾞｰﾀ</returns>
        public override PartsItem GetPartsItem()
        {
            // Returns the first selected item, or null when nothing is selected.
            if ((this.listBox1.SelectedItems != null) && (this.listBox1.SelectedItems.Count != 0))
            {
                return this.listBox1.SelectedItems[0] as PartsItem;
            }

            return null;
        }

        /// <summary>
        /// 前回ｺﾏﾝﾄﾞを実行した際の入力値を取得する
        /// </summary>
        /// <param name="prmKey">取得場所を指定するキー文字列</param>
        public override void AcquireParameters(string prmKey)
        {
            // Stored for PreviousKeyEachItem, so it must be set before any per-item simulation key
            // is built. Each per-type code is null when its key is absent.
            this.previousKey = prmKey;
            var searchKey = prmKey + "SubSetCode.Circle";
            this.subSetCodeCircle = Parameters.GetString(searchKey, null);
            searchKey = prmKey + "SubSetCode.Deep";
            this.subSetCodeDeep = Parameters.GetString(searchKey, null);
            searchKey = prmKey + "SubSetCode.NoHood";
            this.subSetCodeNoHood = Parameters.GetString(searchKey, null);
            searchKey = prmKey + "radioNo";
            // 1 gives deep and 2 gives no hood; any other value, including the default 0 or a
            // stored 5, gives circle. Checking the button rebuilds the list and sets the code
            // text.
            var radioNo = Parameters.GetInt32(searchKey, 0);
            if (radioNo == 1)
            {
                this.radioButton1.Checked = true;
            }
            else if (radioNo == 2)
            {
                this.radioButton2.Checked = true;
            }
            else
            {
                this.radioButton0.Checked = true;
            }

            searchKey = prmKey + "list";
            var no = Parameters.GetInt32(searchKey, 0);
            // The list index is restored only when it is in range. A stored -1, written when
            // nothing was selected, is ignored, which keeps the first item chosen during the
            // rebuild.
            if ((0 <= no) && (no < this.listBox1.Items.Count))
            {
                this.listBox1.SelectedIndex = no;
            }

            searchKey = prmKey + "Single";
            // A missing key reads as false, which selects Double.
            this.radioButtonSingle.Checked = Parameters.GetBoolean(searchKey, false);
            this.radioButtonDouble.Checked = !this.radioButtonSingle.Checked;

            // 給排の区別
            searchKey = prmKey + "PithType";
            // The combo index is applied only when it is within the items loaded in
            // OnInitializeCtrl.
            var pithIdx = Parameters.GetInt32(searchKey, 0);
            if ((0 <= pithIdx) && (pithIdx < this.comboBoxPithType.Items.Count))
            {
                this.comboBoxPithType.SelectedIndex = pithIdx;
            }

            // Runs after the list index is restored, so the simulation values are loaded for the
            // restored item.
            this.SetSimulationDiffuser();
        }

        /// <summary>
        /// 部品番号のパラメータを指定されたキーに保存する
        /// </summary>
        /// <param name="prmKey">設定場所を指定するキー文字列</param>
        public override void UpdateParameters(string prmKey)
        {
            // Uses the same numbering as AcquireParameters: 0 circle, 1 deep, 2 no hood.
            int radioNo = 0;
            if (this.radioButton1.Checked)
            {
                radioNo = 1;
            }
            else if (this.radioButton2.Checked)
            {
                radioNo = 2;
            }

            Parameters.set_Int32(prmKey + "radioNo", radioNo);
            // Saves -1 when nothing is selected; AcquireParameters skips that value.
            Parameters.set_Int32(prmKey + "list", this.listBox1.SelectedIndex);
            Parameters.set_Boolean(prmKey + "Single", this.radioButtonSingle.Checked);

            // 給排の区別
            Parameters.set_Int32(prmKey + "PithType", this.comboBoxPithType.SelectedIndex);

            // シミュレーション
            Parameters.set_Boolean(
                this.PreviousKeyEachItem + "IsAirVolume",
                this.checkBoxAirVolume.Checked);
            // Simulation values go under the key of the currently selected item, the same keys the
            // change handlers write to.
            Parameters.set_Double(
                this.PreviousKeyEachItem + "AirVolume",
                StringConvert.ToDouble(this.valueBoxAirVolume.Value));
            Parameters.set_String(
                this.PreviousKeyEachItem + "SurfaceArea",
                this.labelSurfaceArea.Text);
            Parameters.set_String(this.PreviousKeyEachItem + "ApertureRatio", this.valueBoxApertureRatio.Value);

            // 品番毎の略号を保存する
            if (this.GetPartsItem() != null)
            {
                // The code is also saved per item ID, using the prefix plus ItemID plus
                // "SubSetCode".
                Parameters.set_String(prmKey + this.GetPartsItem().ItemID + "SubSetCode", this.textBoxPartsSubSetCode.Text);
            }

            // Copies the visible text into the field of the active type before the per-type fields
            // are saved.
            if (this.radioButton0.Checked)
            {
                this.subSetCodeCircle = this.textBoxPartsSubSetCode.Text;
            }
            else if (this.radioButton1.Checked)
            {
                this.subSetCodeDeep = this.textBoxPartsSubSetCode.Text;
            }
            else
            {
                this.subSetCodeNoHood = this.textBoxPartsSubSetCode.Text;
            }

            // Null fields are skipped, so the stored codes of types never shown are left as they
            // were.
            if (this.subSetCodeCircle != null)
            {
                var searchKey = prmKey + "SubSetCode.Circle";
                Parameters.set_String(searchKey, this.subSetCodeCircle);
            }

            if (this.subSetCodeDeep != null)
            {
                var searchKey = prmKey + "SubSetCode.Deep";
                Parameters.set_String(searchKey, this.subSetCodeDeep);
            }

            if (this.subSetCodeNoHood != null)
            {
                var searchKey = prmKey + "SubSetCode.NoHood";
                Parameters.set_String(searchKey, this.subSetCodeNoHood);
            }
        }

        /// <summary>
        /// 管継手単独かダブルを返す。
        /// </summary>
        /// <returns>管継手単独かダブル</returns>
        public override SpotPartsCommandArg.SingleTypes GetSingleType()
        {
            // Returns Double whenever Single is unchecked.
            if (this.radioButtonSingle.Checked)
            {
                return SpotPartsCommandArg.SingleTypes.Single;
            }
            else
            {
                return SpotPartsCommandArg.SingleTypes.Double;
            }
        }

        /// <summary>
        /// このダクトコントロールの設定内容が正しいか否かをチェックする。
        /// </summary>
        /// <returns>エラーがあれば、そのログ文字列を格納したStringCollectionクラスのオブジェクト。</returns>
        public override StringCollection IsValid()
        {
            // Collects the names of failing fields; an empty collection means valid. Air volume is
            // checked only when its check box is on, while aperture ratio is always checked.
            var errorCollection = new StringCollection();

            // シミュレーションのチェック
            if (this.checkBoxAirVolume.Checked
                && !this.IsValidSimulationDiffuser(this.valueBoxAirVolume.Value))
            {
                errorCollection.Add("風量");
            }

            if (!this.IsValidSimulationDiffuser(this.valueBoxApertureRatio.Value))
            {
                errorCollection.Add("開口比");
            }

            return errorCollection;
        }

        /// <summary>
        /// このダクトコントロールで表示するべきイメージファイルのパスを返す。
        /// </summary>
        /// <returns>イメージファイルのフルパス。</returns>
        public override string GetImagePath()
        {
            // Appends the type suffix to the base path; for example, the deep type turns the base
            // path P into P.2.
            var path = base.GetImagePath();
            if (this.radioButton0.Checked)
            {
                path += ".1";
            }
            else if (this.radioButton1.Checked)
            {
                path += ".2";
            }
            else
            {
                path += ".3";
            }

            return path;
        }
        #endregion

        /// <summary>
        /// Adds the four text inputs to Enter-key focus group 0, in this order.
        /// </summary>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            list.Add(this.comboBoxPithType, 0);
            list.Add(this.textBoxPartsSubSetCode, 0);
            list.Add(this.valueBoxAirVolume, 0);
            list.Add(this.valueBoxApertureRatio, 0);
        }

        #region ｼﾐｭﾚｰｼｮﾝ吹き出し口の設定

        /// <summary>
        /// ｼﾐｭﾚｰｼｮﾝ吹き出し口を設定する。
        /// </summary>
        public override void SetSimulationDiffuser()
        {
            // With no selection, the fields keep their old values and only the enabled state is
            // updated. Setting the controls raises their change handlers, which write the loaded
            // values back under the same per-item key.
            if (this.GetPartsItem() != null)
            {
                this.checkBoxAirVolume.Checked = Parameters.GetBoolean(
                    this.PreviousKeyEachItem + "IsAirVolume",
                    false);
                var airVolume = Parameters.GetDouble(
                    this.PreviousKeyEachItem + "AirVolume",
                    this.GetDefDiffuserAirVolume(this.GetPartsItem()));
                this.valueBoxAirVolume.Value = airVolume.ToString();

                this.valueBoxApertureRatio.Value = Parameters.GetString(
                    this.PreviousKeyEachItem + "ApertureRatio",
                    this.GetDefDiffuserApertureRatio(this.GetPartsItem()));

                // The surface area comes from the first size of the first chained item of the
                // selected part.
                var sizes = this.GetPartsItem().ChainedItems[0].SizeList;
                this.labelSurfaceArea.Text = this.GetDiffuserSurfaceAreaText(sizes[0]);
            }

            this.SetSimulationEnabled();
        }

        private void SetSimulationEnabled()
        {
            // Air volume can be edited only while its check box is on.
            this.valueBoxAirVolume.Enabled = this.checkBoxAirVolume.Checked;
        }
        #endregion ｼﾐｭﾚｰｼｮﾝ吹き出し口の設定

        #region イベントメソッド

        /// <summary>
        /// 彎曲キャップタイプのラジオボタンが切り替わった時に発生するイベント実行メソッド
        /// </summary>
        /// <param name="sender">イベント発生object</param>
        /// <param name="e">引数クラスクラス</param>
        private void radioButton_CheckedChanged(object sender, EventArgs e)
        {
            // Unchecking a button also raises this event, so acting only on the newly checked
            // sender rebuilds once per switch. The pattern variable radioButton1 is the sender;
            // this.radioButton1 below is the field.
            if ((sender is RadioButton radioButton1) && radioButton1.Checked)
            {
                // 選択すると、品番ﾘｽﾄを変える
                this.listBox1.Items.Clear();

                // ① 一旦初期化する
                var partsID = (PartsID)null;
                // Chooses the folder parts ID for the checked type.
                if (this.radioButton0.Checked)
                {
                    partsID = PartsID.GetBendcapCirclePartsID();
                }
                else if (this.radioButton1.Checked)
                {
                    partsID = PartsID.GetBendcapDeepPartsID();
                }
                else if (this.radioButton2.Checked)
                {
                    partsID = PartsID.GetBendcapNonePartsID();
                }

                // ※1199対応
                if (this.Arg.SelectedLanguage != Application.SpotPartsTreeDefaultLanguage)
                {
                    // For a non-default language, the language-specific parts ID is used instead.
                    partsID = partsID.GetPartsIDByLanguage(this.Arg.SelectedLanguage);
                }

                // Stores the folder on Arg; a null folder leaves the list empty.
                this.Arg.SelectPartsFolder = this.Arg.LoadPartsSheets.GetPartsFolder(partsID);
                if (this.Arg.SelectPartsFolder != null)
                {
                    // Items are added in ItemIDs order, and IDs with no parts item are skipped.
                    foreach (string no in this.Arg.SelectPartsFolder.ItemIDs)
                    {
                        var partsitem = this.Arg.SelectPartsFolder.GetPartsItem(no);
                        if (partsitem != null)
                        {
                            this.listBox1.Items.Add(partsitem);
                        }
                    }

                    if (this.listBox1.Items.Count > 0)
                    {
                        // Selecting the first item raises SelectedIndexChanged, which loads that
                        // item's simulation values.
                        this.listBox1.SelectedIndices.Add(0);
                    }
                }

                // ② 前回選択した略号は記憶しとく
                switch (this.radioButtonSelectIndex)
                {
                    // radioButtonSelectIndex still names the previous type, so its field takes the
                    // current text, but only when it already holds a value.
                    case 0:
                        if (this.subSetCodeCircle != null)
                        {
                            this.subSetCodeCircle = this.textBoxPartsSubSetCode.Text;
                        }

                        break;
                    case 1:
                        if (this.subSetCodeDeep != null)
                        {
                            this.subSetCodeDeep = this.textBoxPartsSubSetCode.Text;
                        }

                        break;
                    case 2:
                        if (this.subSetCodeNoHood != null)
                        {
                            this.subSetCodeNoHood = this.textBoxPartsSubSetCode.Text;
                        }

                        break;
                }

                // ③ 表示項目を設定する
                var partItem = this.GetPartsItem();
                // Shows the new type's code, filling it from the selected item's "略号" property the
                // first time, and records the type for the next switch.
                if (this.radioButton0.Checked)
                {
                    if (this.subSetCodeCircle == null && partItem != null)
                    {
                        this.subSetCodeCircle = partItem.GetPropertyValue("略号");
                    }

                    this.textBoxPartsSubSetCode.Text = this.subSetCodeCircle;
                    this.radioButtonSelectIndex = 0;
                }
                else if (this.radioButton1.Checked)
                {
                    if (this.subSetCodeDeep == null && partItem != null)
                    {
                        this.subSetCodeDeep = partItem.GetPropertyValue("略号");
                    }

                    this.textBoxPartsSubSetCode.Text = this.subSetCodeDeep;
                    this.radioButtonSelectIndex = 1;
                }
                else
                {
                    if (this.subSetCodeNoHood == null && partItem != null)
                    {
                        this.subSetCodeNoHood = partItem.GetPropertyValue("略号");
                    }

                    this.textBoxPartsSubSetCode.Text = this.subSetCodeNoHood;
                    this.radioButtonSelectIndex = 2;
                }

                // ※【不具合21950 Ver. 1.0.7528】画像表示制御Ver1.0.7396の修正をVer. 1.0.7308に入れ忘れていました
                this.raise_ImageChanged(this, null);
            }
        }

        /// <summary>
        /// 彎曲キャップ種類から品番をdouble clickされた場合、OKボタンをクリックする
        /// </summary>
        /// <param name="sender">イベント発生object</param>
        /// <param name="e">引数クラスクラス</param>
        private void listBox1_ItemDoubleClick(object sender, EventArgs e)
        {
            // Double-clicking an item sets the parent form's DialogResult to OK, but only when an
            // item is selected.
            if (this.GetPartsItem() != null)
            {
                var form = this.ParentForm;
                if (form != null)
                {
                    form.DialogResult = System.Windows.Forms.DialogResult.OK;
                }
            }
        }

        /// <summary>
        /// 彎曲キャップ種類を選択切り替わった場合、シミュレーション応設定に用のキーを変わる
        /// </summary>
        /// <param name="sender">イベント発生object</param>
        /// <param name="e">引数クラスクラス</param>
        private void ListBox1_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Reloads the simulation values for the newly selected item.
            this.SetSimulationDiffuser();
        }

        /// <summary>
        /// 風量テキストが変更された場合のイベントメソッド
        /// </summary>
        /// <param name="sender">イベントオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void ValueBoxAirVolume_ValueChanged(object sender, EventArgs e)
        {
            // Saves air volume on every edit, under the key of the current item.
            Parameters.set_Double(
                this.PreviousKeyEachItem + "AirVolume",
                StringConvert.ToDouble(this.valueBoxAirVolume.Value));
        }

        /// <summary>
        /// 開口比テキストが変更された場合のイベントメソッド
        /// </summary>
        /// <param name="sender">イベントオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void ValueBoxApertureRatio_ValueChanged(object sender, EventArgs e)
        {
            // Saves the aperture ratio text on every edit, under the key of the current item.
            Parameters.set_String(
                this.PreviousKeyEachItem + "ApertureRatio",
                this.valueBoxApertureRatio.Value);
        }

        /// <summary>
        /// 風量チェックボックスが変更された場合のイベントメソッド
        /// </summary>
        /// <param name="sender">イベントオブジェクト</param>
        /// <param name="e">イベント引数</param>
        private void CheckBoxAirVolume_CheckedChanged(object sender, EventArgs e)
        {
            // Saves the check state for the current item and then updates whether air volume can
            // be edited.
            Parameters.set_Boolean(
                this.PreviousKeyEachItem + "IsAirVolume",
                this.checkBoxAirVolume.Checked);

            this.SetSimulationEnabled();
        }
        #endregion イベントメソッド
    }
#pragma warning restore
}
