/*
 * Lets the user enter a chamber part's width, height and depth and its insulation, and moves those
 * values between the form, the parametric settings used to create the part, and the saved previous
 * values. The three size boxes are enabled only while sizeCheckBox is checked, and the insulation
 * type and thickness boxes only while insulationCheckBox is checked. Get/SetSpotPartsParameters
 * exchange a SettingsProvider keyed "Parametric.*", while AcquireParameters/UpdateParameters use
 * the shared Parameters store under a caller prefix. OnInitializeCtrl has to run before any loader
 * sets the insulation type, because a SelectedIndex of 1 needs both list items to exist.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Tools;

namespace ValleLia.Commands.RebroLink
{
    using Forms.Controls;
    /// <summary>
    /// チャンバーのコントロール
    /// </summary>
    public partial class MappingDuctCtrlChamber : MappingPartsControl, IMoveFocusByEnterKey
    {
        /// <summary>
        /// 初期化
        /// </summary>
        public MappingDuctCtrlChamber()
        {
            InitializeComponent();
            DpiHelper.SetupDefaultFont(this);
        }
        /// <summary>
        /// 初期化
        /// </summary>
        public override void OnInitializeCtrl()
        {
            try
            {
                // コンボボックスの階層を設定
                SetComboBoxItem(widthComboBox, "Chamber.Width");
                // The width box feeds the "L" key and the height box the "W" key in the parametric
                // and validation methods, so the box names and the dimension labels do not line
                // up.
                SetComboBoxItem(heightComboBox, "Chamber.Height");
                SetComboBoxItem(depthComboBox, "Chamber.Depth");

                SetComboBoxItem(insulationThicknessComboBox, "Insulation");

                {
                    // The items are added in this order on purpose: index 0 is this entry and
                    // index 1 is the next. GetSpotPartsParameters and SetSpotPartsParameters turn
                    // the external-insulation flag into that index and back.
                    string inner = ("内貼り");
                    insulationTypeComboBox.Items.Add(inner);
                }
                {
                    string inner = ("外貼り");
                    insulationTypeComboBox.Items.Add(inner);
                }

            }
            catch (Exception)
            {
            }
            GC.KeepAlive(this);
        }
        /// <summary>
        /// 部品を起こす数値の指定を取得する
        /// </summary>
        /// <returns></returns>
        public override SettingsProvider GetSpotPartsParameters()
        {
            SettingsProvider ret = new SettingsProvider();

            // The key stores the inverse of the checkbox, because a checked box means the size is
            // entered by hand. For example, checked gives false for automatic size.
            ret.set_Boolean("Parametric.サイズの自動取得", sizeCheckBox.Checked == false);
            {
                string inner = ("Parametric.L(長さ)");
                ret.set_Double(inner, widthComboBox.ValueDouble);
            }
            {
                string inner = ("Parametric.W(幅)");
                ret.set_Double(inner, heightComboBox.ValueDouble);
            }
            {
                string inner = ("Parametric.H(厚み)");
                ret.set_Double(inner, depthComboBox.ValueDouble);
            }

            // Any index other than 0 counts as the second type, including -1 when nothing is
            // selected.
            byte b = (insulationTypeComboBox.SelectedIndex == 0) ? (byte)0 : (byte)1;

            ret.set_Boolean("Parametric.外貼り保温", b == 1);
            // When insulation is off, the thickness is sent as 0 whatever value the box holds.
            // SetSpotPartsParameters depends on this to rebuild the checkbox state.
            ret.set_Double("Parametric.保温厚", (insulationCheckBox.Checked) ? insulationThicknessComboBox.ValueDouble : 0);

            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// 部品を起こす数値の指定を設定する
        /// </summary>
        /// <param name="params"></param>
        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            // The default is the checkbox's own inverted state, so a missing key leaves the
            // checkbox as it is, while a stored true clears it.
            sizeCheckBox.Checked = @params.GetBoolean(("Parametric.サイズの自動取得"), sizeCheckBox.Checked == false) == false;
            {
                string inner = ("Parametric.L(長さ)");
                widthComboBox.ValueDouble = @params.GetDouble(inner, widthComboBox.ValueDouble);
            }
            {
                string inner = ("Parametric.W(幅)");
                heightComboBox.ValueDouble = @params.GetDouble(inner, heightComboBox.ValueDouble);
            }
            {
                string inner = ("Parametric.H(厚み)");
                depthComboBox.ValueDouble = @params.GetDouble(inner, depthComboBox.ValueDouble);
            }

            // A missing flag selects index 0. This assumes OnInitializeCtrl has already filled the
            // list.
            int inner2 = (@params.GetBoolean("Parametric.外貼り保温", false)) ? 1 : 0;

            insulationTypeComboBox.SelectedIndex = inner2;
            {
                string inner = ("Parametric.保温厚");
                insulationThicknessComboBox.ValueDouble = @params.GetDouble(inner, insulationThicknessComboBox.ValueDouble);
            }

            // Insulation is shown as on only when the thickness is positive. For example, the 0
            // that GetSpotPartsParameters writes for disabled insulation comes back unchecked.
            byte b = (0d < insulationThicknessComboBox.ValueDouble) ? (byte)1 : (byte)0;

            insulationCheckBox.Checked = b == 1;

            // These handlers are called directly because setting Checked raises CheckedChanged
            // only when the value actually changes. Without these calls the enabled states could
            // stay stale.
            checkBoxSize_CheckedChanged(this, null);
            checkBoxInsulation_CheckedChanged(this, null);
        }
        /// <summary>
        /// 部品アイテムを取得する
        /// </summary>
        /// <returns></returns>
        public override PartsItem GetPartsItem()
        {
            // The sizes are passed in the order width, height, depth to the base GetPartsItem
            // overload, together with the chamber parts folder for the selected language.
            List<double> list = new List<double>();
            list.Add(widthComboBox.ValueDouble);
            list.Add(heightComboBox.ValueDouble);
            list.Add(depthComboBox.ValueDouble);

            Database database;

            PartsItem ret = GetPartsItem(PartsCache.GetPartsFolder(database = Database, PartsID.GetDuctChamberFolderPartsID().GetPartsIDByLanguage(SelectedLanguage)), list.ToArray());
            

            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// 前回値を読み込む
        /// </summary>
        /// <param name="prmKey">プレフィックス</param>
        public override void AcquireParameters(string prmKey)
        {
            {
                string inner = ("SizeManual");
                // The defaults apply only when a key is absent. Size entry starts automatic,
                // insulation starts on, and the type starts at index 0. The numeric boxes keep
                // their current values.
                sizeCheckBox.Checked = Parameters.GetBoolean(prmKey + inner, false);
            }
            {
                string inner2 = ("Width");
                double inner = (widthComboBox).ValueDouble;
                // Each key is the prefix followed by a fixed name. For example, a prefix "A" reads
                // "AWidth". UpdateParameters writes the same names, so a save followed by a load
                // restores the form.
                widthComboBox.ValueDouble = Parameters.GetDouble(prmKey + inner2, inner);
            }
            {
                string inner2 = ("Height");
                double inner = (heightComboBox).ValueDouble;
                heightComboBox.ValueDouble = Parameters.GetDouble(prmKey + inner2, inner);
            }
            {
                string inner2 = ("Depth");
                double inner = (depthComboBox).ValueDouble;
                depthComboBox.ValueDouble = Parameters.GetDouble(prmKey + inner2, inner);
            }
            {
                string inner2 = ("InsulationThickness");
                double inner = (insulationThicknessComboBox).ValueDouble;
                insulationThicknessComboBox.ValueDouble = Parameters.GetDouble(prmKey + inner2, inner);
            }
            {
                string inner = ("Insulation");
                insulationCheckBox.Checked = Parameters.GetBoolean(prmKey + inner, true);
            }
            {
                string inner = ("InsulationType");
                insulationTypeComboBox.SelectedIndex = Parameters.GetInt32(prmKey + inner, 0);
            }
            checkBoxSize_CheckedChanged(this, null);
            checkBoxInsulation_CheckedChanged(this, null);
        }
        /// <summary>
        /// 入力値を保存する
        /// </summary>
        /// <param name="prmKey">プレフィックス</param>
        public override void UpdateParameters(string prmKey)
        {
            {
                string inner = ("SizeManual");
                Parameters.set_Boolean(prmKey + inner, sizeCheckBox.Checked);
            }
            {
                string inner = ("Height");
                Parameters.set_Double(prmKey + inner, heightComboBox.ValueDouble);
            }
            {
                string inner = ("Width");
                Parameters.set_Double(prmKey + inner, widthComboBox.ValueDouble);
            }
            {
                string inner = ("Depth");
                Parameters.set_Double(prmKey + inner, depthComboBox.ValueDouble);
            }
            {
                string inner = ("Insulation");
                Parameters.set_Boolean(prmKey + inner, insulationCheckBox.Checked);
            }
            {
                // The thickness is saved even when insulation is off, unlike
                // GetSpotPartsParameters. This lets the previous value come back when the box is
                // checked again.
                double inner = (insulationThicknessComboBox).ValueDouble;
                string inner2 = ("InsulationThickness");
                Parameters.set_Double(prmKey + inner2, inner);
            }
            {
                int inner = (insulationTypeComboBox).SelectedIndex;
                string inner2 = ("InsulationType");
                Parameters.set_Int32(prmKey + inner2, inner);
            }

            GC.KeepAlive(this);
        }
        /// <summary>
        /// 入力情報が正しいかを判定
        /// </summary>
        /// <returns></returns>
        public override StringCollection IsValid()
        {
            StringCollection ret = new StringCollection();

            // A size below 1 is rejected, so 0.5 fails, and an empty text fails whatever the
            // value. The returned labels name the failing fields, and an empty collection means
            // the input is valid.
            if (string.IsNullOrEmpty(heightComboBox.Text) || heightComboBox.ValueDouble < 1)
                ret.Add("W(幅)");
            if (string.IsNullOrEmpty(widthComboBox.Text) || widthComboBox.ValueDouble < 1)
                ret.Add("L(長さ)");
            if (string.IsNullOrEmpty(depthComboBox.Text) || depthComboBox.ValueDouble < 1)
                ret.Add("H(厚み)");
            if (insulationCheckBox.Checked)
            {
                // Thickness is checked only while insulation is on, and its limit is looser than
                // the sizes': any positive value passes, including 0.5.
                if (string.IsNullOrEmpty(insulationThicknessComboBox.Text) || insulationThicknessComboBox.ValueDouble <= 0)
                    ret.Add("保温");
            }
            GC.KeepAlive(this);
            return ret;
        }
        /// <summary>
        /// エンターキーでフォーカスする順番の設定
        /// </summary>
        /// <param name="list">サイズの指定の為のComboBox達</param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // The Enter key moves through the boxes in W, L, H order, then type and thickness, all
            // in group 0. Neither checkbox is in the sequence.
            list.Add(heightComboBox, 0); // W(幅)
            list.Add(widthComboBox, 0);  // L(長さ)
            list.Add(depthComboBox, 0);  // H(厚み)
            list.Add(insulationTypeComboBox, 0);
            list.Add(insulationThicknessComboBox, 0);
            GC.KeepAlive(this);
        }
        /// <summary>
        /// チェックボックス変更で入力項目の有効/無効を切り替える
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void checkBoxSize_CheckedChanged(object sender, EventArgs e)
        {
            // Enabled is set for all three boxes in one chained assignment, so they can never
            // differ from each other.
            heightComboBox.Enabled =
            widthComboBox.Enabled =
            depthComboBox.Enabled = sizeCheckBox.Checked;

            GC.KeepAlive(this);
        }

        /// <summary>
        /// 保温「有」を押した際
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public void checkBoxInsulation_CheckedChanged(object sender, EventArgs e)
        {
            // Type and thickness are switched together. A disabled thickness is also skipped by
            // IsValid.
            insulationThicknessComboBox.Enabled = insulationCheckBox.Checked;
            insulationTypeComboBox.Enabled = insulationCheckBox.Checked;
            GC.KeepAlive(this);
        }
    }
}
