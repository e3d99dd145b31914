/*
 * Shows a list of parts items and edits the parameters of the selected one, flagging each group of
 * values as automatic or manual. OnInitializeCtrl fills the list and the combo boxes, and it must
 * run first because the pith-type and insulation-type indexes used by every other method refer to
 * the items it adds. GetSpotPartsParameters and SetSpotPartsParameters move control values to and
 * from a SettingsProvider. AcquireParameters and UpdateParameters restore and store the same state
 * in Application.Parameters under a caller-supplied key prefix. The checkbox handlers keep
 * dependent inputs enabled only when their checkbox allows editing, and the subset-code dictionary
 * keeps each item's text while the user switches between list entries.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Commands.RebroLink
{
    /// <summary>
    /// ライン型吹出口のマッピング制御クラスです。
    /// </summary>
    /// <threadsafety static="true" instance="false"/>
    public partial class MappingDuctCtrlLinear : MappingPartsControl, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Maps an item's ItemID to the subset-code text shown for it. Entries come from the item's
		/// own property, from saved parameters, or from the text box when the selection moves away;
		/// UpdateParameters writes back every non-null entry.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, string> subSetCodeDictionary;
		/// <summary>
		/// ItemID of the item whose values the controls currently show. It is null until the first
		/// selection, and it tells PartsListBox_SelectedIndexChanged and UpdateParameters where to
		/// store the text box contents.
		/// </summary>
		private string selectItemId;

		/// <summary>
		/// ライン型吹出口のマッピング制御クラスの新しいインスタンスを初期化します。
		/// </summary>
        public MappingDuctCtrlLinear()
        {
            // If construction fails, the base dispose releases the partly built control and the
            // exception is rethrown, so no half-initialized instance is returned.
            try
            {
                //
                // この呼び出しはデザイナで必要です。
                //
                InitializeComponent();

                Application.DpiHelper.SetupDefaultFont(this);
                
                subSetCodeDictionary = new System.Collections.Generic.Dictionary<string, string>();
            }
            catch
            {
                base.Dispose(true);
                throw;
            }
        }
        
        /// <summary>
        /// Called from the designer's Dispose(true) inside try/finally, so base.Dispose still runs
        /// if this throws.
        /// </summary>
        private void DisposeComponents()
        {
            if (components != null)
            {
                components.Dispose();
            }
            // Keeps the instance reachable until this point; most methods below end with the same
            // call.
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// フォームを初期化します。
        /// </summary>
        public override void OnInitializeCtrl()
        {
            // Any exception in this block is caught and ignored, so controls filled before the
            // failure keep what they received.
            try
            {
                // Cleared first so that a repeated call does not duplicate list entries.
                partsListBox.Items.Clear();
                PartsFolder partsFolder = GetPartsFolder();
                if (partsFolder != null)
                {
                    // IDs for which GetPartsItem returns null are skipped. List positions
                    // therefore count only resolved items, and the saved "list" index refers to
                    // these positions.
                    foreach (string itemIDs in partsFolder.ItemIDs)
                    {
                        PartsItem partsItem = partsFolder.GetPartsItem(itemIDs);
                        if (partsItem != null)
                        {
                            partsListBox.Items.Add(partsItem);
                        }
                    }

                    if (0 < partsListBox.Items.Count)
                    {
                        // Setting the index raises PartsListBox_SelectedIndexChanged, which loads
                        // the size, subset code and derived box size of the first item.
                        partsListBox.SelectedIndex = 0;
                    }
                }

                // The order of these three items fixes indexes 0, 1 and 2. Those indexes are used
                // by both spot-parameter methods, by the saved PithType, and by the "DiffuserMark"
                // image name.
                string sendOut = "吹出口";
                pithTypeComboBox.Items.Add(sendOut);
                string sendOutOutdoorAir = "吹出口(外気)";
                pithTypeComboBox.Items.Add(sendOutOutdoorAir);
                string intake = "吸込口";
                pithTypeComboBox.Items.Add(intake);

                // Index 0 is the first string and index 1 the second. GetSpotPartsParameters turns
                // any index other than 0 into true for "Parametric.外貼り保温".
                string inner = "内貼り";
                insulationTypeComboBox.Items.Add(inner);
                string outer = "外貼り";
                insulationTypeComboBox.Items.Add(outer);

                // Each combo gets its candidates through the inherited SetComboBoxItem with a
                // Linear.* key. heightComboBox uses the Length key and boxLevelHeightComboBox uses
                // the NeckLength key.
                SetComboBoxItem(widthComboBox, "Linear.Width");
                SetComboBoxItem(heightComboBox, "Linear.Length");
                SetComboBoxItem(boxWidthComboBox, "Linear.BoxWidth");
                SetComboBoxItem(boxHeightComboBox, "Linear.BoxHeight");
                SetComboBoxItem(boxDepthComboBox, "Linear.BoxDepth");
                SetComboBoxItem(insulationThicknessComboBox, "Linear.BoxInsulation");
                SetComboBoxItem(boxLevelHeightComboBox, "Linear.NeckLength");
            }
            catch (Exception)
            {
            }
        }
        
		/// <summary>
		/// スポット パーツが有する基本的なパラメータを取得します。
		/// </summary>
		/// <returns>パラメータ ディクショナリ</returns>
		public override SettingsProvider GetSpotPartsParameters()
        {
            // A new provider is built from the current control state. The checkboxes mean manual
            // entry, so each automatic flag is stored as the negation of its checkbox.
            SettingsProvider spotProvider = new SettingsProvider();
            
            spotProvider.set_Boolean("Parametric.給排の自動取得", !pithTypeCheckBox.Checked);

            // If nothing is selected (SelectedIndex -1), no "Parametric.給排" value is written at
            // all.
            if (pithTypeComboBox.SelectedIndex == 0)
            {
            	spotProvider.set_String("Parametric.給排", "吹出口");
            }
            else if (pithTypeComboBox.SelectedIndex == 1)
            {
	            spotProvider.set_String("Parametric.給排", "吹出口(外気)");
            }
	        else if (pithTypeComboBox.SelectedIndex == 2)
            {
            	spotProvider.set_String("Parametric.給排", "吸込口");
            }
            string subsetcodeKey = "Parametric.略号";
            spotProvider.set_String(subsetcodeKey, partsSubSetCodeTextBox.Text);
            string sizeCheckedKey = "Parametric.サイズの自動取得";
            spotProvider.set_Boolean(sizeCheckedKey, !sizeCheckBox.Checked);
            string heightKey = "Parametric.L(長さ)";
            // L(長さ) is taken from heightComboBox and W(幅) from widthComboBox.
            spotProvider.set_Double(heightKey, heightComboBox.ValueDouble);
            string widthKey = "Parametric.W(幅)";
            spotProvider.set_Double(widthKey, widthComboBox.ValueDouble);
            string boxKey = "Parametric.ボックスの有無";
            spotProvider.set_Boolean(boxKey, boxCheckBox.Checked);
            string box_sizeManualKey = "Parametric.ボックスサイズの自動取得";
            spotProvider.set_Boolean(box_sizeManualKey, !boxSizeCheckBox.Checked);
            string box_lengthKey = "Parametric.BL(長さ)";
            // BL is taken from boxWidthComboBox, BW from boxHeightComboBox and BH from
            // boxDepthComboBox. SetSpotPartsParameters reads them back with the same pairing, so
            // both methods must change together.
            spotProvider.set_Double(box_lengthKey, boxWidthComboBox.ValueDouble);
            string box_widthKey = "Parametric.BW(幅)";
            spotProvider.set_Double(box_widthKey, boxHeightComboBox.ValueDouble);
            string box_thickKey = "Parametric.BH(厚み)";
            spotProvider.set_Double(box_thickKey, boxDepthComboBox.ValueDouble);
            string box_levelManualKey = "Parametric.ボックス位置の自動取得";
            spotProvider.set_Boolean(box_levelManualKey, !boxLevelCheckBox.Checked);
            string box_heightKey = "Parametric.LH(高さ)";
            spotProvider.set_Double(box_heightKey, boxLevelHeightComboBox.ValueDouble);
            // value4 is 0 only for index 0. Index 1, and -1 when nothing is selected, both give 1,
            // so the stored flag is true unless the first item is selected.
            byte value4;
            if (insulationTypeComboBox.SelectedIndex == 0)
            {
	            value4 = 0;
            }
            else
            {
	            value4 = 1;
            }
            string insulationTypeKey = "Parametric.外貼り保温";
            spotProvider.set_Boolean(insulationTypeKey, value4 != 0);
            double insulationThickness;
            // When insulation is off, 0.0 is written. SetSpotPartsParameters relies on this
            // because it derives the insulation checkbox from a thickness above zero.
            if (insulationCheckBox.Checked)
            {
            	insulationThickness = insulationThicknessComboBox.ValueDouble;
            }
            else
            {
            	insulationThickness = 0.0;
            }
            string insulationKey = "Parametric.保温厚";
            spotProvider.set_Double(insulationKey, insulationThickness);

            GC.KeepAlive(this);
            return spotProvider;
        }

		/// <summary>
		/// スポット パーツが有する基本的なパラメータを設定します。
		/// </summary>
		/// <param name="params">パラメータ ディクショナリ</param>
		public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            // Every read uses the control's current value as the default, so a missing key leaves
            // that control unchanged. The automatic-flag defaults are negated to match the stored
            // meaning.
            bool pithAuto = @params.GetBoolean("Parametric.給排の自動取得", !pithTypeCheckBox.Checked);
            pithTypeCheckBox.Checked = !pithAuto;

            // A missing key selects index 0. A string that matches none of the three choices
            // leaves the selection as it was.
            string text = @params.GetString("Parametric.給排", "吹出口");
            if (text == "吹出口")
            {
                pithTypeComboBox.SelectedIndex = 0;
            }
            else if (text == "吹出口(外気)")
            {
                pithTypeComboBox.SelectedIndex = 1;
            }
            else if (text == "吸込口")
            {
                pithTypeComboBox.SelectedIndex = 2;
            }
            partsSubSetCodeTextBox.Text = @params.GetString("Parametric.略号", partsSubSetCodeTextBox.Text);

            bool sizeAuto = @params.GetBoolean("Parametric.サイズの自動取得", !sizeCheckBox.Checked);
            sizeCheckBox.Checked = !sizeAuto;
            heightComboBox.ValueDouble = @params.GetDouble("Parametric.L(長さ)", heightComboBox.ValueDouble);
            widthComboBox.ValueDouble = @params.GetDouble("Parametric.W(幅)", widthComboBox.ValueDouble);
            // Assigning Checked raises the CheckedChanged handlers when the value changes, which
            // refreshes the enabled state.
            boxCheckBox.Checked = @params.GetBoolean("Parametric.ボックスの有無", boxCheckBox.Checked);

            bool boxSizeAuto = @params.GetBoolean("Parametric.ボックスサイズの自動取得", !boxSizeCheckBox.Checked);
            boxSizeCheckBox.Checked = !boxSizeAuto;
            boxWidthComboBox.ValueDouble = @params.GetDouble("Parametric.BL(長さ)", boxWidthComboBox.ValueDouble);
            boxHeightComboBox.ValueDouble = @params.GetDouble("Parametric.BW(幅)", boxHeightComboBox.ValueDouble);
            boxDepthComboBox.ValueDouble = @params.GetDouble("Parametric.BH(厚み)", boxDepthComboBox.ValueDouble);

            bool boxLevelAuto = @params.GetBoolean("Parametric.ボックス位置の自動取得", !boxLevelCheckBox.Checked);
            boxLevelCheckBox.Checked = !boxLevelAuto;
            boxLevelHeightComboBox.ValueDouble = @params.GetDouble("Parametric.LH(高さ)", boxLevelHeightComboBox.ValueDouble);

            // A missing key reads as false and selects index 0.
            insulationTypeComboBox.SelectedIndex = @params.GetBoolean("Parametric.外貼り保温", false) ? 1 : 0;
            insulationThicknessComboBox.ValueDouble = @params.GetDouble("Parametric.保温厚", insulationThicknessComboBox.ValueDouble);

            // Must run after the thickness is assigned. A thickness of 25 checks the box; 0.0 or a
            // negative value unchecks it.
            insulationCheckBox.Checked = 0.0 < insulationThicknessComboBox.ValueDouble;

            GC.KeepAlive(this);
        }

		/// <summary>
		/// 選択中の部材定義オブジェクトを返します。
		/// </summary>
		/// <returns>部材定義オブジェクト</returns>
		public override PartsItem GetPartsItem()
        {
            // Returns the first selected entry cast to PartsItem.
            PartsItem end = partsListBox.SelectedItems[0] as PartsItem;

            GC.KeepAlive(this);
            return end;
        }

		/// <summary>
		/// 部材定義オブジェクトを選択します。
		/// </summary>
		/// <param name="partsItem">部材定義オブジェクト</param>
		/// <returns>選択できた場合は真、できなかった場合は偽</returns>
		public override bool SetPartsItem(PartsItem partsItem)
        {
            // Matching uses PartsID.IsEqual, not reference identity. A null PartsID returns false
            // without searching. A successful selection raises the list's SelectedIndexChanged
            // handler.
            ValleLia.Tools.PartsID partsID = partsItem.PartsID;

            if (partsID != null)
            {
                for (int index = 0; index < partsListBox.Items.Count; index++)
                {
                    if (partsID.IsEqual((partsListBox.Items[index] as PartsItem).PartsID))
                    {
                        partsListBox.SelectedIndex = index;

                        GC.KeepAlive(this);

                        return true;
                    }
                }
            }
            return false;
        }
        
        /// <summary>
        /// システム環境からパラメータを取得します。
        /// </summary>
        /// <param name="prmKey">パラメータのキー</param>
        public override void AcquireParameters(string prmKey)
        {
            // Keys are prmKey plus a fixed suffix and mirror UpdateParameters. Unlike the spot
            // provider, these booleans store the manual state directly.
            pithTypeCheckBox.Checked = Application.Parameters.GetBoolean(prmKey + "PithManual", false);

            int pithType = Application.Parameters.GetInt32(prmKey + "PithType", 0);
            // A saved index outside the current items is ignored, so the existing selection stays.
            if (0 <= pithType && pithType < pithTypeComboBox.Items.Count)
            {
                pithTypeComboBox.SelectedIndex = pithType;
            }
            sizeCheckBox.Checked = Application.Parameters.GetBoolean(prmKey + "SizeManual", false);
            widthComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "Width", widthComboBox.ValueDouble);
            heightComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "Height", heightComboBox.ValueDouble);

            int listIndex = Application.Parameters.GetInt32(prmKey + "list", -1);
            // Selecting runs PartsListBox_SelectedIndexChanged, which sets width and height from
            // the item's properties (falling back to the current text) and derives the box width
            // and height. The saved box sizes are therefore applied after it, and only when the
            // saved index is usable; otherwise the first item is selected and its derived values
            // stay.
            if (listIndex != -1 && listIndex < partsListBox.Items.Count)
            {
                partsListBox.SelectedIndex = listIndex;
                boxWidthComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "BoxWidth", boxWidthComboBox.ValueDouble);
                boxHeightComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "BoxHeight", boxHeightComboBox.ValueDouble);
                boxDepthComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "BoxDepth", boxDepthComboBox.ValueDouble);
                boxLevelHeightComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "BoxLevelHeight", boxLevelHeightComboBox.ValueDouble);
            }
            else if (0 < partsListBox.Items.Count)
            {
                partsListBox.SelectedIndex = 0;
            }

            // Insulation defaults to on when nothing has been saved, while box and the manual
            // flags default to off.
            insulationCheckBox.Checked = Application.Parameters.GetBoolean(prmKey + "Insulation", true);
            insulationThicknessComboBox.ValueDouble = Application.Parameters.GetDouble(prmKey + "InsulationThickness", insulationThicknessComboBox.ValueDouble);
            insulationTypeComboBox.SelectedIndex = Application.Parameters.GetInt32(prmKey + "InsulationType", 0);
            boxCheckBox.Checked = Application.Parameters.GetBoolean(prmKey + "Box", false);
            boxSizeCheckBox.Checked = Application.Parameters.GetBoolean(prmKey + "BoxSizeManual", false);
            boxLevelCheckBox.Checked = Application.Parameters.GetBoolean(prmKey + "BoxLevelManual", false);

            // Restores the subset codes saved per item; for example, prmKey "X" and ItemID "A1"
            // read "XSubSetCode.A1". Only items with a saved value get an entry, and the text box
            // changes only for the selected item.
            for (int index = 0; index < partsListBox.Items.Count; index++)
            {
                PartsItem item = partsListBox.Items[index] as PartsItem;
                string text = null;
                if (Application.Parameters.GetValue(prmKey + "SubSetCode." + item.ItemID, ref text))
                {
                    subSetCodeDictionary[item.ItemID] = text;
                    if (index == partsListBox.SelectedIndex)
                    {
                        partsSubSetCodeTextBox.Text = text;
                    }
                }
            }

            // The handlers are called directly because assigning Checked its current value raises
            // no event. BoxCheckBox_CheckedChanged also sets the box size, level and insulation
            // controls.
            PithTypeCheckBox_CheckedChanged(this, null);
            SizeCheckBox_CheckedChanged(this, null);
            BoxCheckBox_CheckedChanged(this, null);
        }

		/// <summary>
		/// システム環境にパラメータを保存します。
		/// </summary>
		/// <param name="prmKey">パラメータのキー</param>
		public override void UpdateParameters(string prmKey)
        {
            // Stores the control state under prmKey-prefixed keys that AcquireParameters reads
            // back.
            Application.Parameters.set_Boolean(prmKey + "PithManual", pithTypeCheckBox.Checked);
            Application.Parameters.set_Int32(prmKey + "PithType", pithTypeComboBox.SelectedIndex);
            Application.Parameters.set_Boolean(prmKey + "SizeManual", sizeCheckBox.Checked);
            Application.Parameters.set_Int32(prmKey + "list", partsListBox.SelectedIndex);
            Application.Parameters.set_Double(prmKey + "BoxHeight", boxHeightComboBox.ValueDouble);
            Application.Parameters.set_Double(prmKey + "BoxWidth", boxWidthComboBox.ValueDouble);
            Application.Parameters.set_Double(prmKey + "BoxDepth", boxDepthComboBox.ValueDouble);
            Application.Parameters.set_Boolean(prmKey + "Insulation", insulationCheckBox.Checked);
            Application.Parameters.set_Double(prmKey + "InsulationThickness", insulationThicknessComboBox.ValueDouble);
            Application.Parameters.set_Int32(prmKey + "InsulationType", insulationTypeComboBox.SelectedIndex);
            Application.Parameters.set_Boolean(prmKey + "Box", boxCheckBox.Checked);
            Application.Parameters.set_Boolean(prmKey + "BoxSizeManual", boxSizeCheckBox.Checked);
            Application.Parameters.set_Boolean(prmKey + "BoxLevelManual", boxLevelCheckBox.Checked);
            Application.Parameters.set_Double(prmKey + "BoxLevelHeight", boxLevelHeightComboBox.ValueDouble);

            // Stores the text box contents for the shown item first, so edits made since the last
            // selection change are kept.
            if (selectItemId != null)
            {
                subSetCodeDictionary[selectItemId] = partsSubSetCodeTextBox.Text;
            }
            foreach (string itemId in subSetCodeDictionary.Keys)
            {
                string subSetCode = subSetCodeDictionary[itemId];
                // Null entries are skipped, so no key is written for them.
                if (subSetCode != null)
                {
                    Application.Parameters.set_String(prmKey + "SubSetCode." + itemId, subSetCode);
                }
            }

            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// 指定値の妥当性を判断します。
        /// </summary>
        /// <returns>文字列のコレクション</returns>
        public override StringCollection IsValid()
        {
            // Returns the labels of invalid fields; an empty collection means every check passed.
            // Width and height must be above zero. The box values are checked only when the box is
            // on, and thickness only when box and insulation are both on.
            StringCollection stringCollection = new StringCollection();
            if (string.IsNullOrEmpty(widthComboBox.Text) || widthComboBox.ValueDouble <= 0.0)
            {
                stringCollection.Add("W(横)");
            }
            if (string.IsNullOrEmpty(heightComboBox.Text) || heightComboBox.ValueDouble <= 0.0)
            {
                stringCollection.Add("H(縦)");
            }
            if (boxCheckBox.Checked)
            {
                // Box dimensions need at least 1.0, so 0.5 fails here although the same value
                // passes the width and height checks.
                if (string.IsNullOrEmpty(boxHeightComboBox.Text) || boxHeightComboBox.ValueDouble < 1.0)
                {
                    stringCollection.Add("BW(幅)");
                }
                if (string.IsNullOrEmpty(boxWidthComboBox.Text) || boxWidthComboBox.ValueDouble < 1.0)
                {
                    stringCollection.Add("BL(長さ)");
                }
                if (string.IsNullOrEmpty(boxDepthComboBox.Text) || boxDepthComboBox.ValueDouble < 1.0)
                {
                    stringCollection.Add("BH(厚み)");
                }
                if (string.IsNullOrEmpty(boxLevelHeightComboBox.Text) || boxLevelHeightComboBox.ValueDouble <= 0.0)
                {
                    stringCollection.Add("LH(高さ)");
                }
                if (insulationCheckBox.Checked && (string.IsNullOrEmpty(insulationThicknessComboBox.Text) != false || insulationThicknessComboBox.ValueDouble <= 0.0))
                {
                    stringCollection.Add("保温");
                }
            }

            GC.KeepAlive(this);
            return stringCollection;
        }
        
        /// <summary>
        /// エンター キーでフォーカスを移動します。
        /// </summary>
        /// <param name="list"></param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
			// The order of the calls sets the order in which Enter moves focus, all within group
			// 0. The checkboxes and the list box are not part of it.
			list.Add(pithTypeComboBox, 0);
		    list.Add(partsSubSetCodeTextBox, 0);
		    list.Add(widthComboBox, 0);
		    list.Add(heightComboBox, 0);
		    list.Add(boxHeightComboBox, 0);
		    list.Add(boxWidthComboBox, 0);
		    list.Add(boxDepthComboBox, 0);
		    list.Add(boxLevelHeightComboBox, 0);
		    list.Add(insulationTypeComboBox, 0);
		    list.Add(insulationThicknessComboBox, 0);

            GC.KeepAlive(this);
        }
        
        private void PithTypeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // The pith-type combo and its image are editable only in manual mode.
            pithTypeComboBox.Enabled = pithTypeCheckBox.Checked;
            imagePictureBox.Enabled = pithTypeCheckBox.Checked;

            GC.KeepAlive(this);
        }

        private void PithTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The image name is built from the index: index 2 gives "DiffuserMark2".
            imagePictureBox.Image = Application.OtherImages["DiffuserMark" + pithTypeComboBox.SelectedIndex];

            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Width and height are editable only when the size is entered manually.
        /// </summary>
        private void SizeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            bool enabled = sizeCheckBox.Checked;
            widthComboBox.Enabled = enabled;
            heightComboBox.Enabled = enabled;

            GC.KeepAlive(this);
        }
        
        private void BoxCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            bool hasBox = boxCheckBox.Checked;
            // The box size combos need both box and box-size manual. The level combo needs box and
            // level manual. The insulation inputs need box and insulation checked.
            bool boxSizeEnabled = hasBox && boxSizeCheckBox.Checked;
            bool enabled = hasBox && boxLevelCheckBox.Checked;
            boxSizeCheckBox.Enabled = hasBox;
            boxLevelCheckBox.Enabled = hasBox;
            boxLevelHeightComboBox.Enabled = enabled;
            boxWidthComboBox.Enabled = boxSizeEnabled;
            insulationCheckBox.Enabled = hasBox;
            insulationTypeComboBox.Enabled = insulationCheckBox.Checked && hasBox;
            insulationThicknessComboBox.Enabled = insulationCheckBox.Checked && hasBox;
            boxDepthComboBox.Enabled = boxSizeEnabled;
            boxHeightComboBox.Enabled = boxSizeEnabled;

            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// The size and level checkboxes delegate to the box handler, so every enable rule for the
        /// box group lives in one method.
        /// </summary>
        private void BoxSizeCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            BoxCheckBox_CheckedChanged(sender, e);
        }
        
        private void BoxLevelCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            BoxCheckBox_CheckedChanged(sender, e);
        }
        
        private void InsulationCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Applies the same rule as BoxCheckBox_CheckedChanged, needing both insulation and box
            // checked.
            bool enabled = insulationCheckBox.Checked && boxCheckBox.Checked;
            insulationThicknessComboBox.Enabled = enabled;
            bool enabled2 = insulationCheckBox.Checked && boxCheckBox.Checked;
            insulationTypeComboBox.Enabled = enabled2;

            GC.KeepAlive(this);
        }
        
        private void PartsListBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Saves the previously shown item's subset code before switching, even when the new
            // selection turns out to be empty.
            if (selectItemId != null)
            {
                string text = selectItemId;
                subSetCodeDictionary[text] = partsSubSetCodeTextBox.Text;
            }
            if (partsListBox.SelectedItems.Count == 0)
                return;
            PartsItem partsItem = GetPartsItem();
            selectItemId = partsItem.ItemID;
            string propertyName = "長さ";
            heightComboBox.ValueDouble = StringConvert.ToDouble(partsItem.GetPropertyValue(propertyName, heightComboBox.Text));
            string propertyName2 = "幅";
            widthComboBox.ValueDouble = StringConvert.ToDouble(partsItem.GetPropertyValue(propertyName2, widthComboBox.Text));
            // The item's own property is used only when no code is cached, so saved or edited
            // codes take precedence.
            if (!subSetCodeDictionary.ContainsKey(selectItemId))
            {
                string propertyValue = partsItem.GetPropertyValue("略号");
                if (propertyValue != null)
                {
                    subSetCodeDictionary[selectItemId] = propertyValue;
                }
            }
            if (subSetCodeDictionary.ContainsKey(selectItemId))
            {
                partsSubSetCodeTextBox.Text = subSetCodeDictionary[selectItemId];
            }

            // The box size is the part size truncated to an int, divided by 50 with integer
            // division, then increased by 2 and multiplied by 50. Width 120 gives (2+2)*50 = 200,
            // width 150 gives 250, and 149.9 truncates to 149 and gives 200.
            int value = (int)widthComboBox.ValueDouble;
            boxHeightComboBox.ValueDouble = (double)(value / 50 + 2) * 50;
            int value2 = (int)heightComboBox.ValueDouble;
            boxWidthComboBox.ValueDouble = (double)(value2 / 50 + 2) * 50;

            GC.KeepAlive(this);
        }
	}
}
