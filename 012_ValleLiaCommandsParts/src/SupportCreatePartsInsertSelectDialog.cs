/*
 * Shows a modal dialog for choosing how inserts or anchor bolts are placed, which symbol they use,
 * and the symbol's size and base scale. The constructor fills the drop-down lists from the
 * application's value lists. When the dialog is shown, AcquireParameters loads the current values
 * from the SupportCommandArg and the SettingsProvider, then runs Type_Changed so the visible type
 * list and the symbol match the loaded state. While the dialog is open, each symbol the user picks
 * is recorded in UpdateSymbolParameterArgs under a key built from the anchor-bolt flag, type and
 * size. On OK, UpdateParameters writes the values back to the argument and the settings, and
 * pushes every recorded symbol through Insert.UpdateSymbolParameter.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Math;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;

namespace ValleLia.Commands.Parts
{
    /// <summary>
    /// 挿入作成ダイアログボックスを表します。
    /// </summary>
    public class SupportCreatePartsInsertSelectDialog : Form
    {
        /// <summary>
        /// 記号を表すパラメータのキーを取得します。
        /// </summary>
        public const string SymbolParameterKey = "CmdPanel.Architecture.InsertCreatePanel.Symbol";

		#region "フィールド"

		/// <summary>
		/// 挿入作成の引数を指定します。
		/// </summary>
		private SupportCommandArg arg;

		/// <summary>
		/// 挿入作成の設定を指定します。
		/// </summary>
		private SettingsProvider parameterSetting;

		#endregion

		#region "コントロール"

		/// <summary>
		/// Holds the "current view" entry as its first item, followed by the scale denominators;
		/// StandardScale reads its Text and ValueDouble.
		/// </summary>
		private ValleLia.Forms.Controls.ComboBoxWithHeadline comboBoxStandardScale;
		private ValleLia.Forms.Controls.ValueBox listComboBoxAnchorBoltType;
		private ValleLia.Forms.Controls.ValueBox listComboBoxInsertSize;
		private ValleLia.Forms.Controls.ValueBox listComboBoxInsertType;
		private ValleLia.Forms.Controls.ValueBox textBoxInsertCount;
		private ValleLia.Forms.Controls.ValueBox listComboBoxSymbol;
		private ValleLia.Forms.Controls.ValueBox textBoxWithHeadlineSize;
		/// <summary>
		/// Designer container; Dispose releases it only when it is not null.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.GroupBox groupBox6;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label labelManualScale;
		private System.Windows.Forms.Label labelPaperScale;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.RadioButton radioButtonAnchorBolt;
		/// <summary>
		/// The Auto/Manual pair drives IsAutoMode, and the Auto state enables or disables panel1.
		/// </summary>
		private System.Windows.Forms.RadioButton radioButtonAuto;
		private System.Windows.Forms.RadioButton radioButtonInsert;
		private System.Windows.Forms.RadioButton radioButtonManual;
		/// <summary>
		/// Together with radioButtonPaperScale, this decides which branch StandardScale takes.
		/// </summary>
		private System.Windows.Forms.RadioButton radioButtonManualScale;
		private System.Windows.Forms.RadioButton radioButtonPaperScale;

		#endregion

		#region "メソッド"

		/// <summary>
		/// ダイアログボックスのインスタンスを初期化します。
		/// </summary>
		/// <param name="arg">挿入作成の引数。</param>
		/// <param name="settings">挿入作成の設定。</param>
		public SupportCreatePartsInsertSelectDialog(SupportCommandArg arg, SettingsProvider settings)
        {
            // Runs first so every control exists before the value lists and fonts are applied
            // below.
            InitializeComponent();

			// Overrides the FormBorderStyle.None that InitializeComponent assigns; if it ran
			// before InitializeComponent, the designer value would win.
			FormBorderStyle = FormBorderStyle.FixedDialog;

            // Applies the DPI font after the controls are created, so the child controls are
            // included.
            ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			//○引数を保存
			this.arg = arg;

			#region "配置タイプ"

			string listTypeKey;
			ValueList valueList;
			listTypeKey = "InsertSize";
			// A list that is not registered under the key gives null here; the combo then stays
			// empty and its typed getter returns the enum default.
			valueList = (ValueList)ValleLia.Application.ValueLists[listTypeKey];
            if (valueList != null)
            {
                this.listComboBoxInsertSize.Items.AddRange(valueList);
            }

            listTypeKey = "InsertType";
            valueList = (ValueList)ValleLia.Application.ValueLists[listTypeKey];
            if (valueList != null)
            {
                this.listComboBoxInsertType.Items.AddRange(valueList);
            }

            listTypeKey = "AnchorBoltType";
            valueList = (ValueList)ValleLia.Application.ValueLists[listTypeKey];
            if (valueList != null)
            {
                this.listComboBoxAnchorBoltType.Items.AddRange(valueList);
            }

            listTypeKey = "InsertSymbol";
            valueList = (ValueList)ValleLia.Application.ValueLists[listTypeKey];
            if (valueList != null)
            {
                // The items are ValueListItem objects; the enum getters and setters below compare
                // their Value strings with enum names.
                this.listComboBoxSymbol.Items.AddRange(valueList);

                // Builds one image key per symbol item, in item order, so the image array lines up
                // with the items.
                List<string> keys = new List<string>();
                foreach (ValueListItem item in valueList)
                {
                    string keyBase = "Shape.InsertSymbol.";
                    keys.Add(keyBase + item.Value);
                }
                // For example, an item whose Value is S yields the key Shape.InsertSymbol.S.
                this.listComboBoxSymbol.Images = ValleLia.Application.Images.GetOthers(keys.ToArray());
            }

			#endregion

			#region "基準縮尺設定"

			// 基準縮尺コンボボックスに、「今から作図するビュー」を追加
			string msg_CurrentView = "今から作図するビュー";
            // Added before the denominators so it is the first entry; StandardScale compares Text
            // with this same literal to return -1.
            this.comboBoxStandardScale.Items.Add(msg_CurrentView);

            // リストボックスの設定
            string listKey = "ScaleDenominator";
            var scaleList = (ValueList)ValleLia.Application.ValueLists[listKey];
            if (scaleList != null)
            {
                var drawingScales = scaleList.GetValueArray();
                // Appends the denominators after the "current view" entry.
                this.comboBoxStandardScale.Items.AddRange(drawingScales);
            }

			// コンボボックスの初めは空欄
			this.comboBoxStandardScale.Text = "";

			#endregion

			//●自動MANUALの選択により動作を切り替える
			this.panel1.Enabled = (!radioButtonAuto.Checked);

			//○設定を保存
			this.parameterSetting = settings;

			// Created at the end of the constructor and before OnShown, whose AcquireParameters
			// reads it through Type_Changed and AcquireSymbolParameter.
			this.UpdateSymbolParameterArgs = new Dictionary<string, UpdateSymbolParameterArg>();
        }

		#endregion

		/// <summary>
		/// ダイアログボックスが表示された時に発生します。
		/// </summary>
		/// <param name="e">イベントデータ。</param>
		protected override void OnShown(EventArgs e)
        {
            // The base handler runs first, so the values load once the form has been shown.
            base.OnShown(e);

            //● パラメータを取得
            AcquireParameters();
        }

        /// <summary>
        /// ダイアログボックスのパラメータを取得します。
        /// </summary>
        public void AcquireParameters()
        {
            //○ 挿入のパラメータの取得
            this.IsAutoMode = arg.IsInsertAutoMode;
            // Changing this flag flips the two type radio buttons, and their CheckedChanged
            // handler runs Type_Changed. The explicit call at the end of this method covers the
            // case where the flag does not change.
            this.IsAnchorBolt = arg.IsAnchorBolt;
            // Each enum setter changes SelectedItem, which can raise SelectedIndexChanged and so
            // AcquireSymbolParameter before every field is loaded; the final Type_Changed repeats
            // the lookup with all values in place.
            this.InsertType = arg.InsertType;
            this.AnchorBoltType = arg.AnchorBoltType;
            this.InsertSize = arg.InsertSize;
            this.InsertCount = arg.InsertCount;

            string msgSym_Scale = "CmdPanel.Architecture.InsertCreatePanel.Size";
            // Defaults to 4.0 when the setting is absent; the SymbolSize setter also rewrites both
            // scale labels.
            this.SymbolSize = this.parameterSetting.GetDouble(msgSym_Scale, 4.0);
            string msgSym_Standard = "CmdPanel.Architecture.InsertCreatePanel.StandardScale";
            // Defaults to -1, which the StandardScale setter turns into the manual-scale radio
            // with "current view" text.
            this.StandardScale = this.parameterSetting.GetDouble(msgSym_Standard, -1.0);

            // Called directly with null arguments to sync type-list visibility and the symbol
            // after all fields are loaded.
            this.Type_Changed(null, null);
        }

		/// <summary>
		/// ダイアログボックスのパラメータを更新します。
		/// </summary>
		public void UpdateParameters()
        {
            //● パラメータを更新

            //○ 挿入のパラメータの更新
            this.arg.IsInsertAutoMode = this.IsAutoMode;
            // Copies the dialog state back into the shared argument; InsertCount here is at least
            // 1 because of its getter.
            this.arg.IsAnchorBolt = this.IsAnchorBolt;
            this.arg.InsertType = this.InsertType;
            this.arg.AnchorBoltType = this.AnchorBoltType;
            this.arg.InsertSize = this.InsertSize;
            this.arg.InsertCount = this.InsertCount;

            //○●記号の大きさと基準縮尺を設定に保存し、記号を図面に保存する
            string msgSym_Scale = "CmdPanel.Architecture.InsertCreatePanel.Size";
            // Stores the size after clamping: a negative entry is saved as 0.
            this.parameterSetting.set_Double(msgSym_Scale, this.SymbolSize);
            string msgSym_Standard = "CmdPanel.Architecture.InsertCreatePanel.StandardScale";
            // Stores 0 for paper scale, -1 for "current view", or the positive denominator, as
            // StandardScale encodes them.
            this.parameterSetting.set_Double(msgSym_Standard, this.StandardScale);

            // Sends only the combinations whose symbol was recorded during this session; if none
            // were recorded, nothing is sent.
            this.UpdateSymbolParameters(this.UpdateSymbolParameterArgs.Values.ToList());
        }

        /// <summary>
        /// 記号のパラメータを更新します。
        /// </summary>
        /// <param name="updateData">データ。</param>
        private void UpdateSymbolParameters(List<UpdateSymbolParameterArg> updateData)
        {
            foreach (var item in updateData)
            {
                // Each entry is saved under SymbolParameterKey for its own anchor-bolt flag, type
                // and size, not the dialog's current selection.
                Insert.UpdateSymbolParameter(SymbolParameterKey, item.Symbol, item.IsAnchorBolt, item.InsertType, item.AnchorBoltType, item.InsertSize);
            }
        }

		/// <summary>
		/// 記号を表す引数を保存するディクショナリーを取得または設定します。
		/// </summary>
		private Dictionary<string, UpdateSymbolParameterArg> UpdateSymbolParameterArgs { get; set; }

        /// <summary>
        /// 記号のパラメータの引数を表します。
        /// </summary>
        private class UpdateSymbolParameterArg
        {
            /// <summary>
            /// 記号を指定します。
            /// </summary>
            public string Symbol;

            /// <summary>
            /// アンカーボルトであるかを指定します。
            /// </summary>
            public bool IsAnchorBolt;

            /// <summary>
            /// 配置の種類を指定します。
            /// </summary>
            public IInsert.InsertTypes InsertType;

            /// <summary>
            /// アンカーボルトの種類を指定します。
            /// </summary>
            public IInsert.AnchorBoltTypes AnchorBoltType;

            /// <summary>
            /// 配置の大きさを指定します。
            /// </summary>
            public IInsert.InsertSizes InsertSize;

            /// <summary>
            /// キーを取得します。
            /// </summary>
            public string Key
            {
                get
                {
                    // Rebuilt from the fields on every read, so the key always reflects the
                    // current field values.
                    return GetKey(this.IsAnchorBolt, this.InsertType, this.AnchorBoltType, this.InsertSize);
                }
            }

            /// <summary>
            /// 記号のパラメータの引数のインスタンスを生成します。
            /// </summary>
            /// <param name="Symbol">記号。</param>
            /// <param name="IsAnchorBolt">アンカーボルトであるかを示す。</param>
            /// <param name="insertType">配置の種類。</param>
            /// <param name="anchorBoltType">アンカーボルトの種類。</param>
            /// <param name="insertSize">配置の大きさ。</param>
            public static UpdateSymbolParameterArg Create(string Symbol, bool IsAnchorBolt, IInsert.InsertTypes insertType, IInsert.AnchorBoltTypes anchorBoltType, IInsert.InsertSizes insertSize)
            {
                // Only copies the arguments; no value is checked.
                var ret = new UpdateSymbolParameterArg();
                ret.Symbol = Symbol;
                ret.IsAnchorBolt = IsAnchorBolt;
                ret.InsertType = insertType;
                ret.AnchorBoltType = anchorBoltType;
                ret.InsertSize = insertSize;

                return ret;
            }

            /// <summary>
            /// キーを取得します。
            /// </summary>
            /// <param name="IsAnchorBolt">アンカーボルトであるかを示す。</param>
            /// <param name="insertType">配置の種類。</param>
            /// <param name="anchorBoltType">アンカーボルトの種類。</param>
            /// <param name="insertSize">配置の大きさ。</param>
            public static string GetKey(bool IsAnchorBolt, IInsert.InsertTypes insertType, IInsert.AnchorBoltTypes anchorBoltType, IInsert.InsertSizes insertSize)
            {
                // Example: IsAnchorBolt false, InsertType A and InsertSize M give Insert.A.M;
                // IsAnchorBolt true, AnchorBoltType B and size M give AnchorBolt.B.M.
                string SymType = "Insert";
                string Size = insertType.ToString();
                string Direct = insertSize.ToString();
                // Only one type enum takes part in the key, so two combinations that differ only
                // in the unused type map to the same key.
                if (IsAnchorBolt)
                {
                    SymType = "AnchorBolt";
                    Size = anchorBoltType.ToString();
                }

                const string separator = ".";
                // The size name is always the last segment, whichever branch was taken.
                return SymType + separator + Size + separator + Direct;
            }
        }

		#region "プロパティ"

		/// <summary>
		/// 自動かどうかを取得または設定します。
		/// </summary>
		public bool IsAutoMode
        {
            get { return this.radioButtonAuto.Checked; }
            set
            {
                // Sets both buttons explicitly, so false checks Manual rather than leaving both
                // unchecked.
                this.radioButtonAuto.Checked = value;
                this.radioButtonManual.Checked = (!value);
            }
        }

        /// <summary>
        /// アンカーボルトであるかを取得または設定します。
        /// </summary>
        public bool IsAnchorBolt
        {
            get { return this.radioButtonAnchorBolt.Checked; }
            set
            {
                // False checks the Insert radio; each change raises Type_Changed through
                // CheckedChanged.
                this.radioButtonAnchorBolt.Checked = value;
                this.radioButtonInsert.Checked = (!value);
            }
        }

        /// <summary>
        /// アンカーボルトの種類を取得または設定します。
        /// </summary>
        public IInsert.AnchorBoltTypes AnchorBoltType
        {
            get
            {
                // With no selection, or a non-ValueListItem selection, the getter falls back to
                // the enum default.
                var item = this.listComboBoxAnchorBoltType.SelectedItem as ValueListItem;
                if (item != null)
                {
                    // The item's Value string is parsed into the enum by name.
                    return item.Value.ToEnum<IInsert.AnchorBoltTypes>();
                }
                return default(IInsert.AnchorBoltTypes);
            }
            set
            {
				// Matches the enum name against each item's Value. With no match the selection is
				// left as it was; with duplicate values the last match stays selected because the
				// loop does not stop.
				foreach (ValueListItem it in
					this.listComboBoxAnchorBoltType.Items)
				{
                    if (it.Value == value.ToString())
                    {
                        this.listComboBoxAnchorBoltType.SelectedItem = it;
                    }
                }
            }
        }

        /// <summary>
        /// 配置の種類を取得または設定します。
        /// </summary>
        public IInsert.InsertTypes InsertType
        {
            get
            {
                var item = this.listComboBoxInsertType.SelectedItem as ValueListItem;
                if (item != null)
                {
                    // Parses the same way as AnchorBoltType: the stored Value string is converted
                    // into the enum.
                    return item.Value.ToEnum<IInsert.InsertTypes>();
                }
                return default(IInsert.InsertTypes);
            }
            set
            {
				foreach (ValueListItem it in
					this.listComboBoxInsertType.Items)
				{
                    // A value whose name has no item leaves the current selection unchanged.
                    if (it.Value == value.ToString())
                    {
                        this.listComboBoxInsertType.SelectedItem = it;
                    }
                }
            }
        }

        /// <summary>
        /// 挿入の大きさを取得または設定します。
        /// </summary>
        public IInsert.InsertSizes InsertSize
        {
            get
            {
                var item = this.listComboBoxInsertSize.SelectedItem as ValueListItem;
                if (item != null)
                {
                    // Returns the enum default when no size is selected.
                    return item.Value.ToEnum<IInsert.InsertSizes>();
                }
                return default(IInsert.InsertSizes);
            }
            set
            {
				foreach (ValueListItem it in
					this.listComboBoxInsertSize.Items)
				{
                    if (it.Value == value.ToString())
                    {
                        this.listComboBoxInsertSize.SelectedItem = it;
                    }
                }
            }
        }

        /// <summary>
        /// 挿入の数量を取得または設定します。
        /// </summary>
        public int InsertCount
        {
            get
            {
                // Values of zero or below read as 1; for example, 0 or -3 both return 1.
                if (this.textBoxInsertCount.ValueInteger <= 0)
                {
                    return 1;
                }
                return this.textBoxInsertCount.ValueInteger;
            }
            set
            {
                // Stores the raw value; the lower bound of 1 is applied only when the value is
                // read.
                this.textBoxInsertCount.ValueInteger = value;
            }
        }

        /// <summary>
        /// 記号を取得または設定します。
        /// </summary>
        public string Symbol
        {
            get
            {
                var item = this.listComboBoxSymbol.SelectedItem as ValueListItem;
                if (item != null)
                {
                    return item.Value;
                }
                // An empty string means no symbol item is selected.
                return string.Empty;
            }
            set
            {
				foreach (ValueListItem it in
					this.listComboBoxSymbol.Items)
				{
                    // Compares strings directly; a symbol not in the list keeps the previous
                    // selection.
                    if (it.Value == value)
                    {
                        // A selection change here reaches ListComboBoxSymbol_SelectedIndexChanged,
                        // which records the symbol for the current combination.
                        this.listComboBoxSymbol.SelectedItem = it;
                    }
                }
            }
        }

        /// <summary>
        /// 記号サイズを取得または設定します。
        /// </summary>
        public double SymbolSize
        {
            get
            {
                double symbolSize = this.textBoxWithHeadlineSize.ValueDouble;
                // Negative entries read as 0, for example -2 becomes 0.
                if (symbolSize < 0)
                {
                    symbolSize = 0;
                }
                return symbolSize;
            }
            set
            {
                // The value is stored as given, without the getter's clamp.
                this.textBoxWithHeadlineSize.ValueDouble = value;

                // Both labels repeat the size; for example, 4 puts 4mm into each.
                this.labelPaperScale.Text = string.Format("( どの縮尺でも{0}mmの大きさで表示 )", value);
                this.labelManualScale.Text = string.Format("で{0}mmの大きさで表示 )", value);
            }
        }

        /// <summary>
        /// 基準縮尺を取得または設定します。
        /// </summary>
        public double StandardScale
        {
            get
            {
                // Paper scale takes priority over anything typed in the combo box.
                if (this.radioButtonPaperScale.Checked == true)
                {
					// 用紙サイズに合わせると標準縮尺は無しになる
					return 0;
                }
                else
                {
                    string msg_CurrentView = "今から作図するビュー";
                    double scale;
                    // Compares with the same literal that the constructor and setter put into the
                    // combo box.
                    if (this.comboBoxStandardScale.Text == msg_CurrentView)
                    {
                        // 今から作図するビューであれば標準縮尺は上書きなしになる
                        return -1;
                    }
                    else
                    {
                        // Zero or negative values read as 0, the same code that paper scale uses.
                        if (this.comboBoxStandardScale.ValueDouble <= 0)
                        {
                            return 0;
                        }
                        else
                        {
                            scale = this.comboBoxStandardScale.ValueDouble;
                        }
                    }
                    // For example, a typed 100 returns 100.
                    return scale;
                }
            }
            set
            {
                // Value 0 selects paper scale; value -1 selects manual scale with "current view";
                // value 50 selects manual scale with 50 in the box. Any negative value reads back
                // as -1.
                if (value == 0)
                {
                    this.radioButtonPaperScale.Checked = true;
                    this.radioButtonManualScale.Checked = false;
                    this.comboBoxStandardScale.Text = "今から作図するビュー";
                }
                else if (value < 0)
                {
                    this.radioButtonPaperScale.Checked = false;
                    this.radioButtonManualScale.Checked = true;
                    this.comboBoxStandardScale.Text = "今から作図するビュー";
                }
                else
                {
                    // A positive value is kept as the denominator, so it reads back unchanged
                    // while the box still holds it.
                    this.radioButtonPaperScale.Checked = false;
                    this.radioButtonManualScale.Checked = true;
                    this.comboBoxStandardScale.ValueDouble = value;
                }
            }
        }

		#endregion

		#region "イベント"

        /// <summary>
        /// [✓]ボタンがクリックされた時に発生します。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト。</param>
        /// <param name="e">イベントデータ。</param>
        private void buttonOK_Click(System.Object sender, EventArgs e)
        {
            //● パラメータを更新
            UpdateParameters();

            // ダイアログを閉じる
            this.DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// 区分が変わった時に動作します。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト。</param>
        /// <param name="e">イベントデータ。</param>
        private void Type_Changed(object sender, EventArgs e)
        {
            // Exactly one type list is visible at a time, matching the type enum that GetKey uses.
            this.listComboBoxAnchorBoltType.Visible = this.IsAnchorBolt;
            this.listComboBoxInsertType.Visible = (!this.IsAnchorBolt);

            // Re-resolves the symbol for the new combination. This runs on every CheckedChanged,
            // so a single click runs it for both buttons.
            this.AcquireSymbolParameter(null, null);
        }

        /// <summary>
        /// 自動ラジオボタンの選択が変わった時に動作します。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト。</param>
        /// <param name="e">イベントデータ。</param>
        private void radioButtonAuto_Changed(object sender, EventArgs e)
        {
            //● ラジオボタンに対応して、Panel1のEnabledを変更する
            this.panel1.Enabled = (!radioButtonAuto.Checked);
        }

        /// <summary>
        /// 記号パラメータによる記号を取得します。
        /// </summary>
        /// <param name="sender">イベント発生オブジェクト。</param>
        /// <param name="e">イベントデータ。</param>
        private void AcquireSymbolParameter(object sender, EventArgs e)
        {
            //● 記号パラメータによる記号を取得する

            //〇 記号があればそちらを使用する（上書き記号）
            if (this.UpdateSymbolParameterArgs.ContainsKey(UpdateSymbolParameterArg.GetKey(this.IsAnchorBolt, this.InsertType, this.AnchorBoltType, this.InsertSize)))
            {
                // A symbol picked during this session for the same key takes priority over the
                // stored one.
                var updateArgs = this.UpdateSymbolParameterArgs;
                //●選択された記号で記号切り替えコンボ変更
                this.Symbol = updateArgs[UpdateSymbolParameterArg.GetKey(this.IsAnchorBolt, this.InsertType, this.AnchorBoltType, this.InsertSize)].Symbol;
            }
            else
            {
                // 記号パラメータキー
                string msgSym_Parameter = SymbolParameterKey;
                // Otherwise reads the stored symbol for this combination under SymbolParameterKey.
                this.Symbol = Insert.AcquireSymbolParameter(msgSym_Parameter, this.IsAnchorBolt, this.InsertType, this.AnchorBoltType, this.InsertSize);
            }
        }

		#endregion

		/// <summary>
		/// Called when [text box with headline size value changed].
		/// </summary>
		/// <param name="sender">The sender.</param>
		/// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
		private void TextBoxWithHeadlineSize_ValueChanged(object sender, EventArgs e)
        {
            // Passes the value through the setter so the two scale labels follow the typed size.
            this.SymbolSize = this.textBoxWithHeadlineSize.ValueDouble;
        }

        /// <summary>
        /// Runs on every selection change of the symbol list, including changes made by code.
        /// </summary>
        private void ListComboBoxSymbol_SelectedIndexChanged(object sender, EventArgs e)
        {
            // 記号パラメータを保存
            UpdateSymbolParameterArg updateArg = UpdateSymbolParameterArg.Create(this.Symbol, this.IsAnchorBolt, this.InsertType, this.AnchorBoltType, this.InsertSize);
            // Indexer assignment replaces any earlier entry, so only the latest symbol per key is
            // kept.
            this.UpdateSymbolParameterArgs[updateArg.Key] = updateArg;
        }

		#region "デザイナー"

		/// <summary>
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		/// <param name="disposing">マネージド リソースを破棄する場合は true。</param>
		protected override void Dispose(bool disposing)
		{
			// The designer container is disposed only during explicit disposal and only if it
			// exists.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			// Always called last, so the base form can release its own resources.
			base.Dispose(disposing);
		}

		/// <summary>
		/// コントロールを初期化します。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SupportCreatePartsInsertSelectDialog));
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.radioButtonInsert = new System.Windows.Forms.RadioButton();
			this.radioButtonAnchorBolt = new System.Windows.Forms.RadioButton();
			this.listComboBoxAnchorBoltType = new ValleLia.Forms.Controls.ValueBox();
			this.listComboBoxInsertType = new ValleLia.Forms.Controls.ValueBox();
			this.listComboBoxInsertSize = new ValleLia.Forms.Controls.ValueBox();
			this.radioButtonAuto = new System.Windows.Forms.RadioButton();
			this.radioButtonManual = new System.Windows.Forms.RadioButton();
			this.panel1 = new System.Windows.Forms.Panel();
			this.listComboBoxSymbol = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxInsertCount = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxWithHeadlineSize = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox6 = new System.Windows.Forms.GroupBox();
			this.labelPaperScale = new System.Windows.Forms.Label();
			this.label6 = new System.Windows.Forms.Label();
			this.comboBoxStandardScale = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.labelManualScale = new System.Windows.Forms.Label();
			this.radioButtonManualScale = new System.Windows.Forms.RadioButton();
			this.radioButtonPaperScale = new System.Windows.Forms.RadioButton();
			this.panel1.SuspendLayout();
			this.groupBox6.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// radioButtonInsert
			// 
			resources.ApplyResources(this.radioButtonInsert, "radioButtonInsert");
			this.radioButtonInsert.Checked = true;
			this.radioButtonInsert.Name = "radioButtonInsert";
			this.radioButtonInsert.TabStop = true;
			this.radioButtonInsert.UseVisualStyleBackColor = true;
			this.radioButtonInsert.CheckedChanged += new System.EventHandler(this.Type_Changed);
			// 
			// radioButtonAnchorBolt
			// 
			resources.ApplyResources(this.radioButtonAnchorBolt, "radioButtonAnchorBolt");
			this.radioButtonAnchorBolt.Name = "radioButtonAnchorBolt";
			this.radioButtonAnchorBolt.TabStop = true;
			this.radioButtonAnchorBolt.UseVisualStyleBackColor = true;
			this.radioButtonAnchorBolt.CheckedChanged += new System.EventHandler(this.Type_Changed);
			// 
			// listComboBoxAnchorBoltType
			// 
			resources.ApplyResources(this.listComboBoxAnchorBoltType, "listComboBoxAnchorBoltType");
			this.listComboBoxAnchorBoltType.Name = "listComboBoxAnchorBoltType";
			this.listComboBoxAnchorBoltType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.listComboBoxAnchorBoltType.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			this.listComboBoxAnchorBoltType.SelectedIndexChanged += new System.EventHandler(this.AcquireSymbolParameter);
			// 
			// listComboBoxInsertType
			// 
			resources.ApplyResources(this.listComboBoxInsertType, "listComboBoxInsertType");
			this.listComboBoxInsertType.Name = "listComboBoxInsertType";
			this.listComboBoxInsertType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.listComboBoxInsertType.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			this.listComboBoxInsertType.SelectedIndexChanged += new System.EventHandler(this.AcquireSymbolParameter);
			// 
			// listComboBoxInsertSize
			// 
			resources.ApplyResources(this.listComboBoxInsertSize, "listComboBoxInsertSize");
			this.listComboBoxInsertSize.Name = "listComboBoxInsertSize";
			this.listComboBoxInsertSize.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.listComboBoxInsertSize.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			this.listComboBoxInsertSize.SelectedIndexChanged += new System.EventHandler(this.AcquireSymbolParameter);
			// 
			// radioButtonAuto
			// 
			resources.ApplyResources(this.radioButtonAuto, "radioButtonAuto");
			this.radioButtonAuto.Checked = true;
			this.radioButtonAuto.Name = "radioButtonAuto";
			this.radioButtonAuto.TabStop = true;
			this.radioButtonAuto.UseVisualStyleBackColor = true;
			this.radioButtonAuto.CheckedChanged += new System.EventHandler(this.radioButtonAuto_Changed);
			// 
			// radioButtonManual
			// 
			resources.ApplyResources(this.radioButtonManual, "radioButtonManual");
			this.radioButtonManual.Name = "radioButtonManual";
			this.radioButtonManual.TabStop = true;
			this.radioButtonManual.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.listComboBoxSymbol);
			this.panel1.Controls.Add(this.textBoxInsertCount);
			this.panel1.Controls.Add(this.radioButtonInsert);
			this.panel1.Controls.Add(this.radioButtonAnchorBolt);
			this.panel1.Controls.Add(this.listComboBoxInsertType);
			this.panel1.Controls.Add(this.listComboBoxAnchorBoltType);
			this.panel1.Controls.Add(this.listComboBoxInsertSize);
			this.panel1.Name = "panel1";
			// 
			// listComboBoxSymbol
			// 
			resources.ApplyResources(this.listComboBoxSymbol, "listComboBoxSymbol");
			this.listComboBoxSymbol.Name = "listComboBoxSymbol";
			this.listComboBoxSymbol.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.listComboBoxSymbol.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			this.listComboBoxSymbol.SelectedIndexChanged += new System.EventHandler(this.ListComboBoxSymbol_SelectedIndexChanged);
			// 
			// textBoxInsertCount
			// 
			resources.ApplyResources(this.textBoxInsertCount, "textBoxInsertCount");
			this.textBoxInsertCount.Name = "textBoxInsertCount";
			this.textBoxInsertCount.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			// 
			// textBoxWithHeadlineSize
			// 
			resources.ApplyResources(this.textBoxWithHeadlineSize, "textBoxWithHeadlineSize");
			this.textBoxWithHeadlineSize.Name = "textBoxWithHeadlineSize";
			this.textBoxWithHeadlineSize.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			this.textBoxWithHeadlineSize.ValueChanged += new System.EventHandler(this.TextBoxWithHeadlineSize_ValueChanged);
			// 
			// groupBox6
			// 
			resources.ApplyResources(this.groupBox6, "groupBox6");
			this.groupBox6.Controls.Add(this.labelPaperScale);
			this.groupBox6.Controls.Add(this.label6);
			this.groupBox6.Controls.Add(this.comboBoxStandardScale);
			this.groupBox6.Controls.Add(this.labelManualScale);
			this.groupBox6.Controls.Add(this.radioButtonManualScale);
			this.groupBox6.Controls.Add(this.radioButtonPaperScale);
			this.groupBox6.Name = "groupBox6";
			this.groupBox6.TabStop = false;
			// 
			// labelPaperScale
			// 
			resources.ApplyResources(this.labelPaperScale, "labelPaperScale");
			this.labelPaperScale.Name = "labelPaperScale";
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// comboBoxStandardScale
			// 
			resources.ApplyResources(this.comboBoxStandardScale, "comboBoxStandardScale");
			this.comboBoxStandardScale.MaxLength = 23;
			this.comboBoxStandardScale.Name = "comboBoxStandardScale";
			this.comboBoxStandardScale.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxStandardScale.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			// 
			// labelManualScale
			// 
			resources.ApplyResources(this.labelManualScale, "labelManualScale");
			this.labelManualScale.Name = "labelManualScale";
			// 
			// radioButtonManualScale
			// 
			resources.ApplyResources(this.radioButtonManualScale, "radioButtonManualScale");
			this.radioButtonManualScale.Name = "radioButtonManualScale";
			this.radioButtonManualScale.TabStop = true;
			this.radioButtonManualScale.UseVisualStyleBackColor = true;
			// 
			// radioButtonPaperScale
			// 
			resources.ApplyResources(this.radioButtonPaperScale, "radioButtonPaperScale");
			this.radioButtonPaperScale.Name = "radioButtonPaperScale";
			this.radioButtonPaperScale.TabStop = true;
			this.radioButtonPaperScale.UseVisualStyleBackColor = true;
			// 
			// SupportCreatePartsInsertSelectDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.groupBox6);
			this.Controls.Add(this.textBoxWithHeadlineSize);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.radioButtonAuto);
			this.Controls.Add(this.radioButtonManual);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SupportCreatePartsInsertSelectDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.panel1.ResumeLayout(false);
			this.groupBox6.ResumeLayout(false);
			this.groupBox6.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion
    }
}
