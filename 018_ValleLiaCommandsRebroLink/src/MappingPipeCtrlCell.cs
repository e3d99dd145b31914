/*
 * Edits the parameters of one basin part, whose size class (bigger, smaller or standard, and cube
 * or not) comes from GetPartsFolder().EntityName and whose kind comes from the selected
 * comboBox_kind item. AcquireParameters stores the key prefix in cellType, fills the lists for the
 * size class and loads saved values from Application.Parameters; UpdateParameters writes them back
 * under the same prefix. GetSpotPartsParameters and SetSpotPartsParameters move the same controls
 * to and from fixed Parametric.* keys in a SettingsProvider, and IsValid returns the labels of
 * failing fields. Event handlers save the mark, spec and name for each kind under cellType plus
 * the kind text, and comboBox_kind_SelectedIndexChanged reads them back. The size class and kind
 * decide which controls show, which are enabled and which keys are read or written.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;

using ValleLia.Commands;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Facility;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Primitives;

namespace ValleLia.Commands.RebroLink
{
	/// <summary>
    /// Summary description for MappingPipeCtrlCell.
	/// </summary>
    public partial class MappingPipeCtrlCell : MappingPartsControl, IMoveFocusByEnterKey
	{
		#region [Constructors / Destructor / Initialize]
		/// <summary>
        /// Default constructor
		/// </summary>
		public MappingPipeCtrlCell()
		{
			// completed is set only after InitializeComponent and the font setup both finish, so
			// the finally block can tell a throw apart from success.
			bool completed = false;
			try
			{
				// This call is required by the Windows.Forms Form Designer.
                InitializeComponent();
                Application.DpiHelper.SetupDefaultFont(this);
				completed = true;
			}
			finally
			{
				// On a throw, the partly built controls are released through base.Dispose(true)
				// before the exception propagates, because the caller never gets the instance to
				// dispose.
				if (!completed) base.Dispose(true);
			}
		}

		/// <summary>
        /// Clean up any resources being used.
        /// These are Designer defined methods.
		/// </summary>
		private void df()
		{
			// Disposes the designer's component container when one exists; the Dispose override
			// runs this before base disposal.
			if (this.components != null) this.components.Dispose();

			// GC.KeepAlive(this) keeps the control reachable up to this point; the same call
			// closes most methods below.
			GC.KeepAlive (this);
		}
		#endregion [Constructors / Destructor / Initialize]

		#region アイテムコントロール
        /// <summary>
        /// Set maping control item
        /// </summary>
		public override void OnInitializeCtrl()
		{
			// An exception stops the remaining lists from being filled and is then discarded, so
			// the panel opens with whatever lists were filled before it.
			try
			{
                // The thickness, mud and step boxes take their choices from named lists through
                // the inherited SetComboBoxItem; both thickness boxes share "Cell.Thick".
                this.SetComboBoxItem(this.comboBox_sidethick, "Cell.Thick");
                this.SetComboBoxItem(this.comboBox_depththick, "Cell.Thick");
                this.SetComboBoxItem(this.comboBox_mudheight, "Cell.Mud");
                this.SetComboBoxItem(this.comboBox_step, "Cell.Step");

				ValueList list;
                // The kind and spec lists depend on the selected language; if no ValueLists exist
                // for it, both boxes stay empty.
                ValueLists valueLists = Application.get_ValueLists(this.SelectedLanguage);
                if (valueLists != null)
                {
                    list = null;
                    list = valueLists["CellType"];
                    if (null != list)
                    {
                        // Kind entries are added as whole list items rather than names, because
                        // IsRainwaterCell and IsDrainageCell cast the selected entry to
                        // ValueListItem and compare its Value; plain strings would make both
                        // return false.
                        this.comboBox_kind.Items.AddRange(list.ToArray());
                    }

                    list = valueLists["CellSpec"];
                    if (null != list)
                    {
                        // Spec gets only display names, so comboBox_spec.Text holds a name, and
                        // that name is what is stored and read back.
                        this.comboBox_spec.Items.AddRange(list.GetNameArray());
                    }
                }
			}
			catch (Exception)
			{
			}

			GC.KeepAlive (this);
		}

        /// <summary>
        /// Set spotParts param list
        /// </summary>
        /// <returns></returns>
        public override SettingsProvider GetSpotPartsParameters()
        {
            // Builds a new SettingsProvider from the current control state, under fixed
            // Parametric.* keys that SetSpotPartsParameters reads back.
            SettingsProvider param = new SettingsProvider();
            string key;
            string value = null;

            key = "Parametric.分類";
            // Kind is stored by Value, not by display text, so SetSpotPartsParameters restores it
            // through comboBox_kind.Value.
            param.set_String(key, this.comboBox_kind.Value);

            key = "Parametric.名称";
            param.set_String(key, this.textBox_name.Text);

            // value starts as the fallback mark and is passed by ref; the converter maps
            // comboBox_mark's text from the default tree language to JP, the language the key is
            // stored in.
            value = "丸印1";
            Application.ConvertLanguageOfValueListName("CubeCellMark", Application.SpotPartsTreeDefaultLanguage, comboBox_mark.Text, SpotPartsTreeLanguage.JP, ref value);
            key = "Parametric.記号";
            param.set_String(key, value);

            key = "Parametric.大きさ";
            param.set_Double(key, this.comboBox_size.ValueDouble);
            key = "Parametric.桝深さ";
            param.set_Double(key, this.comboBox_depth.ValueDouble);
            key = "Parametric.泥だまり";
            // Mud height is kept only for the rainwater kind, which is also the only kind with
            // comboBox_mudheight enabled; other kinds write 0.0.
            if( this.IsRainwaterCell() ){
                param.set_Double(key, this.comboBox_mudheight.ValueDouble);
            }else{
                param.set_Double(key, 0.0);
            }
            key = "Parametric.蓋寸法";
            param.set_Double(key, this.comboBox_manholesize.ValueDouble);
            // Small cells take spec and lid name from the text boxes shown for them, force step
            // and bottom thickness to 0.0 and do not write the side thickness key; other classes
            // read the combo boxes and write all three values.
            if (this.IsSmallerCell())
            {
                key = "Parametric.種別";
                param.set_String(key, this.textBox_spec.Text);
                key = "Parametric.蓋仕様";
                param.set_String(key, this.textBox_manholename.Text);

                key = "Parametric.ステップ";
                param.set_Double(key, 0.0);
                key = "Parametric.底厚";
                param.set_Double(key, 0.0);
            }else{
                key = "Parametric.種別";
                param.set_String(key, this.comboBox_spec.Text);
                key = "Parametric.蓋仕様";
                param.set_String(key, this.comboBox_manholename.Text);

                key = "Parametric.ステップ";
                param.set_Double(key, this.comboBox_step.ValueDouble);
                key = "Parametric.底厚";
                param.set_Double(key, this.comboBox_depththick.ValueDouble);
                key = "Parametric.コンクリート厚";
                param.set_Double(key, this.comboBox_sidethick.ValueDouble);
            }
            key = "Parametric.傾斜部";
            // Only the bigger class shows the slope box, so every other class stores 0.0.
            if( this.IsBiggerCell() ){
                param.set_Double(key, this.textBox_Slop.ValueDouble);
            }else{
                param.set_Double(key, 0.0);
            }
            key = "Parametric.桝深さの自動変更";
            // Automatic depth change is always written as on, whatever the controls show.
            param.set_Boolean(key, true);
            key = "Parametric.桝サイズの自動取得";
            // The value is inverted from the checkbox: unchecked writes "はい" and checked writes
            // "いいえ". SetSpotPartsParameters checks the box exactly when it reads "いいえ", so the
            // state survives a round trip.
            if( this.cellSizeCheckBox.Checked == false ){
                param.set_String(key, "はい");
            }else{
                param.set_String(key, "いいえ");
            }

            GC.KeepAlive(this);
            return param;
        }

        /// <summary>
        /// Get spotParts param list
        /// </summary>
        /// <param name="params"></param>
        public override void SetSpotPartsParameters(SettingsProvider @params)
        {
            ValueLists valueLists;
            ValueList valueList;
            string key;
            string value = null;

            key = "Parametric.分類";
            // Kind falls back first to the name key and then to the fixed default, so a provider
            // that holds only a name still selects a kind.
            this.comboBox_kind.Value = @params.GetString(key, @params.GetString("Parametric.名称", "汚水桝"));

            key = "Parametric.名称";
            // Name falls back to the kind text that was just set.
            this.textBox_name.Text = @params.GetString(key, this.comboBox_kind.Text);

            // The spec default is the CellSpec display name for "インバート桝" in the selected language;
            // if the lists are missing, the raw value is used instead.
            value = "インバート桝";
            valueLists = Application.get_ValueLists(this.SelectedLanguage);
            if (valueLists != null)
            {
                valueList = valueLists["CellSpec"];
                if (valueList != null)
                {
                    value = valueList.get_NameOfValue("インバート桝");
                }
            }
            // Spec and manhole name come from the "Parametric.種別" and "Parametric.蓋仕様" keys
            // that GetSpotPartsParameters writes.
            this.comboBox_spec.Text = @params.GetString("Parametric.種別", value);

            key = "Parametric.種別";
            // Both spec controls get the same key; VisibleControl decides which one the user sees.
            this.textBox_spec.Text = @params.GetString(key, "");

            value = "丸印1";
            // This is the reverse of the write path: the stored JP mark name is converted to the
            // default tree language, and value keeps "丸印1" unless the converter overwrites it.
            Application.ConvertLanguageOfValueListName("CubeCellMark", SpotPartsTreeLanguage.JP, @params.GetString("Parametric.記号", "丸印1"), Application.SpotPartsTreeDefaultLanguage, ref value);
            this.comboBox_mark.Text = value;

            // Lid name likewise fills both the combo box and the text box from one key, each with
            // its own fallback.
            this.comboBox_manholename.Text = @params.GetString("Parametric.蓋仕様", "MHA");
            key = "Parametric.蓋仕様";
            this.textBox_manholename.Text = @params.GetString(key, "");

            this.comboBox_size.ValueDouble = @params.GetDouble("Parametric.大きさ", 450.0);
            // Side thickness is restored only outside the small class, matching
            // GetSpotPartsParameters, which writes no such key for small cells; the class comes
            // from the parts folder, not from the parameters.
            if( this.IsSmallerCell() == false ){
                key = "Parametric.コンクリート厚";
                this.comboBox_sidethick.ValueDouble = @params.GetDouble(key, 40.0);
            }
            this.comboBox_depththick.ValueDouble = @params.GetDouble("Parametric.底厚", 0.0);
            // Depth is passed through Calc.RoundEntity before it is shown; the other values are
            // shown as read.
            this.comboBox_depth.ValueDouble = Calc.RoundEntity(@params.GetDouble("Parametric.桝深さ", 800.0));
            this.comboBox_mudheight.ValueDouble = @params.GetDouble("Parametric.泥だまり", 150.0);
            this.comboBox_manholesize.ValueDouble = @params.GetDouble("Parametric.蓋寸法", 450.0);
            this.comboBox_step.ValueDouble = @params.GetDouble("Parametric.ステップ", 20.0);
            this.textBox_Slop.ValueDouble = @params.GetDouble("Parametric.傾斜部", 1200.0);
            key = "Parametric.桝サイズの自動取得";
            value = "いいえ";
            // A missing key gives "いいえ" == "いいえ", so the box starts checked.
            this.cellSizeCheckBox.Checked = @params.GetString(key, value) == value;
            // Reapplies the enabled state of the mud box for the restored kind.
            this.EnabledControl();
        }

        /// <summary>
        /// Get drawing or assembly entities
        /// </summary>
        /// <returns></returns>
        public override PartsItem GetPartsItem()
        {
            // The parameter list is left empty, so the returned item depends only on the parts
            // folder.
            List<double> parmList = new List<double>();

            PartsItem item = MappingPartsControl.GetPartsItem(this.GetPartsFolder(), parmList.ToArray());

            GC.KeepAlive(this);

            return item;
        }

        /// <summary>
        /// Set spotparts parameters item
        /// </summary>
        /// <param name="prmKey"></param>
        public override void AcquireParameters(string prmKey)
        {
            // cellType is the prefix of every per-kind key that the event handlers read and write,
            // so it must be set before the lists are filled or any handler runs.
            this.cellType = prmKey;
            // Lists are filled before values are loaded, so the size class gets the right depth,
            // size and lid lists.
            this.InitComboBoxItem();

            ValueList list;
            ValueLists valueLists;
            string value;
            string def = "汚水桝";
            value = "インバート桝";
            string valueListName = "丸印1";
            valueLists = Application.get_ValueLists(this.SelectedLanguage);
            if (valueLists != null)
            {
                list = valueLists["CellSpec"];
                if (list != null)
                {
                    value = list.get_NameOfValue("インバート桝");
                }
            }
            // This uses the same fallback chain as SetSpotPartsParameters: CellKind, then
            // CellName, then "汚水桝".
            this.comboBox_kind.Value = Application.Parameters.GetString(prmKey + "CellKind", Application.Parameters.GetString(prmKey + "CellName", def));
            this.textBox_name.Text = Application.Parameters.GetString(prmKey + "CellName", this.comboBox_kind.Text);
            this.comboBox_spec.Text = Application.Parameters.GetString(prmKey + "CellSpec", value);
            this.textBox_spec.Text = Application.Parameters.GetString(prmKey + "SmallerCellSpec", "");
            this.comboBox_mark.Text = Application.Parameters.GetString(prmKey + "CellMark", valueListName);
            this.comboBox_manholename.Text = Application.Parameters.GetString(prmKey + "CellManholeName", "MHA");
            this.textBox_manholename.Text = Application.Parameters.GetString(prmKey + "SmallerCellManholeName", "");
            this.comboBox_depththick.ValueDouble = Application.Parameters.GetDouble(prmKey + "CellDepthThick", 0.0);
            this.comboBox_mudheight.ValueDouble = Application.Parameters.GetDouble(prmKey + "CellMudThick", 150.0);

            // Size, depth and lid size defaults follow the size class. With nothing stored, a
            // BiggerCell folder gets 900, 2000 and 600, a SmallerCell gets 300, 400 and 300, and
            // any other class gets 450, 800 and 450.
            if (this.IsBiggerCell() == true)
            {
                this.comboBox_size.ValueDouble = Application.Parameters.GetDouble(prmKey + "CellSize", 900.0);
                this.comboBox_depth.ValueDouble = Application.Parameters.GetDouble(prmKey + "CellDepth", 2000.0);
                this.comboBox_manholesize.ValueDouble = Application.Parameters.GetDouble(prmKey + "CellManholeSize", 600.0);
                this.textBox_Slop.ValueDouble = Application.Parameters.GetDouble(prmKey + "CellSlopDepth", 1200.0);
                this.comboBox_sidethick.ValueDouble = Application.Parameters.GetDouble(prmKey + "CellSide", 40.0);
            }
            else if (this.IsSmallerCell() == true)
            {
                // The small class loads no side thickness and no slope; VisibleControl hides those
                // boxes for it.
                this.comboBox_size.ValueDouble = Application.Parameters.GetDouble(prmKey + "CellSize", 300.0);
                this.comboBox_depth.ValueDouble = Application.Parameters.GetDouble(prmKey + "CellDepth", 400.0);
                this.comboBox_manholesize.ValueDouble = Application.Parameters.GetDouble(prmKey + "CellManholeSize", 300.0);
            }
            else
            {
                // Side thickness is loaded for the standard type here and for bigger cells above.
                this.comboBox_sidethick.ValueDouble = Application.Parameters.GetDouble(prmKey + "CellSide", 40.0);
                this.comboBox_size.ValueDouble = Application.Parameters.GetDouble(prmKey + "CellSize", 450.0);
                this.comboBox_depth.ValueDouble = Application.Parameters.GetDouble(prmKey + "CellDepth", 800.0);
                this.comboBox_manholesize.ValueDouble = Application.Parameters.GetDouble(prmKey + "CellManholeSize", 450.0);
            }
            this.comboBox_step.ValueDouble = Application.Parameters.GetDouble(prmKey + "CellStep", 20.0);
            // Visibility depends only on the parts folder and the enabled state only on the kind,
            // so both run after every value has been set.
            this.VisibleControl();
            this.EnabledControl();
        }

        /// <summary>
        /// Update spotparts parameters item
        /// </summary>
        /// <param name="prmKey"></param>
        public override void UpdateParameters(string prmKey)
        {
            // Mirrors AcquireParameters key by key under the same prefix; both spec controls and
            // both lid-name controls are saved, whichever one is visible.
            Application.Parameters.set_String(prmKey + "CellKind", this.comboBox_kind.Value);
            Application.Parameters.set_String(prmKey + "CellName", this.textBox_name.Text);
            Application.Parameters.set_String(prmKey + "CellSpec", this.comboBox_spec.Text);
            Application.Parameters.set_String(prmKey + "SmallerCellSpec", this.textBox_spec.Text);
            Application.Parameters.set_String(prmKey + "CellMark", this.comboBox_mark.Text);
            Application.Parameters.set_String(prmKey + "CellManholeName", this.comboBox_manholename.Text);
            Application.Parameters.set_String(prmKey + "SmallerCellManholeName", this.textBox_manholename.Text);
            Application.Parameters.set_Double(prmKey + "CellSize", this.comboBox_size.ValueDouble);
            // Side thickness is skipped for small cells and slope depth is saved only for the
            // bigger class, the same split AcquireParameters uses when loading.
            if (this.IsSmallerCell() == false)
            {
                Application.Parameters.set_Double(prmKey + "CellSide", this.comboBox_sidethick.ValueDouble);
            }
            if (this.IsBiggerCell() == true)
            {
                Application.Parameters.set_Double(prmKey + "CellSlopDepth", this.textBox_Slop.ValueDouble);
            }
            Application.Parameters.set_Double(prmKey + "CellDepth", this.comboBox_depth.ValueDouble);
            Application.Parameters.set_Double(prmKey + "CellDepthThick", this.comboBox_depththick.ValueDouble);
            Application.Parameters.set_Double(prmKey + "CellMudThick", this.comboBox_mudheight.ValueDouble);

            Application.Parameters.set_Double(prmKey + "CellManholeSize", this.comboBox_manholesize.ValueDouble);
            Application.Parameters.set_Double(prmKey + "CellStep", this.comboBox_step.ValueDouble);
            // CellAutoMode is always written as true; this method does not save the checkbox
            // state.
            Application.Parameters.set_Boolean(prmKey + "CellAutoMode", true);

            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// Check spotparts parameters item
        /// </summary>
        /// <returns></returns>
        public override ValleLia.Tools.StringCollection IsValid()
		{
			// Collects the label of each failing field; an empty collection means every check
			// passed.
			ValleLia.Tools.StringCollection strCol = new ValleLia.Tools.StringCollection();

            // The bigger class checks size against another field: size must exceed lid size. With
            // size 900 and lid 600 the check passes, while size 600 with lid 600 adds the size
            // label.
            if (this.IsBiggerCell() == true){
                if(string.IsNullOrEmpty (this.comboBox_size.Text) || this.comboBox_size.ValueDouble <= this.comboBox_manholesize.ValueDouble){
				    strCol.Add ("桝サイズ");
			    }
                // Depth must exceed the slope depth: depth 2000 over slope 1200 passes, but depth
                // 1200 equals the slope and fails.
                if (string.IsNullOrEmpty(this.comboBox_depth.Text) || this.comboBox_depth.ValueDouble <= this.textBox_Slop.ValueDouble)
                {
				    strCol.Add ("桝深さ");
			    }
                if (string.IsNullOrEmpty(this.textBox_Slop.Text) || this.textBox_Slop.ValueDouble <= 0.0)
                {
                    strCol.Add("傾斜部");
                }
            }else{
                // Every other class only needs a non-empty, positive size and depth.
                if (string.IsNullOrEmpty(this.comboBox_size.Text) || this.comboBox_size.ValueDouble <= 0.0)
                {
                    strCol.Add("桝サイズ");
                }
                if (string.IsNullOrEmpty(this.comboBox_depth.Text) || this.comboBox_depth.ValueDouble <= 0.0)
                {
                    strCol.Add("桝深さ");
                }
            }
            // Thicknesses and step may be 0 but not negative, and they are checked only for
            // classes that show their boxes.
            if (this.IsSmallerCell() == false)
            {
                if (string.IsNullOrEmpty(this.comboBox_sidethick.Text) || this.comboBox_sidethick.ValueDouble < 0.0)
                {
                    strCol.Add("コンクリート厚");
                }
                if (string.IsNullOrEmpty(this.comboBox_depththick.Text) || this.comboBox_depththick.ValueDouble < 0.0)
                {
                    strCol.Add("底厚");
                }
                if (string.IsNullOrEmpty(this.comboBox_step.Text) || this.comboBox_step.ValueDouble < 0.0)
                {
                    strCol.Add("ステップ");
                }
            }
            // Mud height is checked for every kind, including kinds whose box is disabled; zero
            // passes and a negative value fails.
            if( string.IsNullOrEmpty(this.comboBox_mudheight.Text) || this.comboBox_mudheight.ValueDouble < 0.0)
            {
                strCol.Add("泥だまり");
            }
            // Lid size must be strictly positive, so 0 is rejected.
            if (string.IsNullOrEmpty(this.comboBox_manholesize.Text) || this.comboBox_manholesize.ValueDouble <= 0.0)
            {
                strCol.Add("蓋寸法");
            }

            GC.KeepAlive(this);

            return strCol;
        }
        #endregion

        #region  [IMoveFocusByEnterKey メンバ]
        /// <summary>
        /// Enter key moving focus control sequence
        /// </summary>
        /// <param name="list"></param>
        public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
        {
            // Enter moves focus through these controls in this order, all in group 0; the
            // small-class text boxes textBox_spec and textBox_manholename are not part of the
            // sequence.
            list.Add(this.comboBox_kind, 0);
            list.Add(this.textBox_name, 0);
            list.Add(this.comboBox_spec, 0);
            list.Add(this.comboBox_mark, 0);
            list.Add(this.cellSizeCheckBox, 0);
            list.Add(this.comboBox_size, 0);
            list.Add(this.comboBox_depth, 0);
            list.Add(this.comboBox_sidethick, 0);
            list.Add(this.textBox_Slop, 0);
            list.Add(this.comboBox_depththick, 0);
            list.Add(this.comboBox_mudheight, 0);
            list.Add(this.comboBox_step, 0);
            list.Add(this.comboBox_manholename, 0);
            list.Add(this.comboBox_manholesize, 0);

            GC.KeepAlive(this);
        }

        #endregion

        /// <summary>
        /// Picks the depth list name for the size class (bigger, smaller or standard) and leaves it
        /// in comboListName1, where InitComboBoxItem reads it.
        /// </summary>
        private void SetComboListName()
        {
            if (this.IsBiggerCell() == true)
            {
                this.comboListName1 = "BiggerCell.Depth";
            }
            else if (this.IsSmallerCell() == true)
            {
                this.comboListName1 = "SmallerCell.Depth";
            }
            else
            {
                this.comboListName1 = "Cell.Depth";
            }
        }
        private void InitComboBoxItem()
        {
            string[] DwarrayBigger, Dwarray, DwarraySmaller, MHarrayBigger, MHarray;
            ValueList valueList;
            string listName;

            // Must run first so comboListName1 matches the parts folder before the depth list is
            // filled.
            this.SetComboListName();

            // 桝深さの設定
            try
            {
                // The depth list and the mark list are filled in one try block; a failure there
                // stops the rest of that block, but the size lists below are still filled.
                this.SetComboBoxItem(this.comboBox_depth, comboListName1);
                // 符号の設定
                valueList = null;

                listName = "CellMark";
                // Cube parts use the CubeCellMark list and all others use CellMark; this list
                // comes from Application.ValueLists, not from the language-specific lists used for
                // kind and spec.
                if (this.IsCubeCell())
                {
                    listName = "CubeCellMark";
                }
                valueList = Application.ValueLists[listName];
                if (null != valueList)
                {
                    this.comboBox_mark.Items.AddRange(valueList.ToArray());
                }
            }
            catch (Exception)
            {
            }

            // 桝サイズ、マンホールサイズ、マンホール名の設定
            if (this.IsBiggerCell() )
            {
                // The bigger class offers only "600" as lid size, and one more lid name than the
                // other classes get.
                DwarrayBigger = new string[] { "900", "1200" };
                MHarrayBigger = new string[] { "MHA", "MHB", "MHD", "人孔鉄蓋" };
                this.comboBox_size.Items.AddRange(DwarrayBigger);
                string value = "600";
                this.comboBox_manholesize.Items.Add(value);
                this.comboBox_manholename.Items.Add(MHarrayBigger[0]);
                this.comboBox_manholename.Items.Add(MHarrayBigger[1]);
                this.comboBox_manholename.Items.Add(MHarrayBigger[2]);
                this.comboBox_manholename.Items.Add(MHarrayBigger[3]);
            } else if (this.IsSmallerCell() ){
                DwarraySmaller = new string[] { "125", "150", "200", "300" };
                MHarray = new string[] { "MHA", "MHB", "MHD" };
                this.comboBox_size.Items.AddRange(DwarraySmaller);
                // For the small and standard classes the lid size list equals the size list, which
                // fits comboBox_size_TextChanged copying the size text into the lid size.
                this.comboBox_manholesize.Items.AddRange(DwarraySmaller);
                this.comboBox_manholename.Items.Add(MHarray[0]);
                this.comboBox_manholename.Items.Add(MHarray[1]);
                this.comboBox_manholename.Items.Add(MHarray[2]);
            }else{
                Dwarray = new string[] { "350", "400", "450", "500", "550", "600" };
                MHarray = new string[] { "MHA", "MHB", "MHD" };
                this.comboBox_size.Items.AddRange(Dwarray);
                this.comboBox_manholesize.Items.AddRange(Dwarray);
                this.comboBox_manholename.Items.Add(MHarray[0]);
                this.comboBox_manholename.Items.Add(MHarray[1]);
                this.comboBox_manholename.Items.Add(MHarray[2]);
            }

            GC.KeepAlive( this );
        }

        private void EnabledControl()
        {
            // Only the rainwater kind enables mud height; when nothing is selected,
            // IsRainwaterCell returns false and the box is disabled.
            this.comboBox_mudheight.Enabled = this.IsRainwaterCell();
            GC.KeepAlive(this);
        }

        private void VisibleControl()
        {
            // Slope shows only for the bigger class; the small class swaps the spec and lid-name
            // combo boxes for text boxes and hides the thickness and step boxes.
            this.textBox_Slop.Visible = this.IsBiggerCell();

            this.comboBox_depththick.Visible = this.IsSmallerCell() == false;
            this.comboBox_step.Visible = this.IsSmallerCell() == false;
            this.comboBox_sidethick.Visible = this.IsSmallerCell() == false;
            this.comboBox_spec.Visible = this.IsSmallerCell() == false;
            this.textBox_spec.Visible = this.IsSmallerCell();

            this.comboBox_manholename.Visible = this.IsSmallerCell() == false;
            this.textBox_manholename.Visible = this.IsSmallerCell();
            GC.KeepAlive(this);
        }

        private bool IsDrainageCell()
        {
            // The bounds check rules out a SelectedIndex of -1 and any index past the end of the
            // list.
            if (this.comboBox_kind.SelectedIndex >= 0 && this.comboBox_kind.SelectedIndex < this.comboBox_kind.Items.Count)
            {
                // An entry that is not a ValueListItem also makes the method return false.
                ValueListItem item = this.comboBox_kind.Items[this.comboBox_kind.SelectedIndex] as ValueListItem;
                if (item != null)
                {
                    bool ret = item.Value == "雑排水桝";
                    GC.KeepAlive(this);
                    return ret;
                }
            }

            GC.KeepAlive(this);
            // 未選択時のデフォルトはここ
            return false;
        }

        private bool IsRainwaterCell()
        {
            if (this.comboBox_kind.SelectedIndex >= 0 && this.comboBox_kind.SelectedIndex < this.comboBox_kind.Items.Count)
            {
                ValueListItem item = this.comboBox_kind.Items[this.comboBox_kind.SelectedIndex] as ValueListItem;
                if (item != null)
                {
                    // Same pattern as IsDrainageCell, testing for the rainwater value.
                    bool ret = item.Value == "雨水桝";
                    GC.KeepAlive(this);
                    return ret;
                }
            }

            GC.KeepAlive(this);
            // 未選択時のデフォルトはここ
            return false;
        }

        private bool IsCubeCell()
        {
            // The size and shape tests read the entity name of the current parts folder, so their
            // results change only when GetPartsFolder returns a different folder.
            bool result = this.GetPartsFolder().EntityName == "CubeCell";
            GC.KeepAlive(this);
            return result;
        }   // End of Method

        private bool IsCylinderCell()
        {
            bool result = this.GetPartsFolder().EntityName == "CylinderCell";

            GC.KeepAlive(this);

            return result;
        }   // End of Method

        private bool IsBiggerCell()
        {
            bool result = this.GetPartsFolder().EntityName == "BiggerCell";
            GC.KeepAlive(this);
            return result;
        }   // End of Method

        private bool IsSmallerCell()
        {
            bool result = this.GetPartsFolder().EntityName == "SmallerCell";
            GC.KeepAlive(this);
            return result;
        }   // End of Method

        #region Eventプロシージャ
        private void comboBox_size_CheckedChanged(object sender, EventArgs e)
        {
            // Checked enables manual editing of both size and depth, and unchecked disables them;
            // this matches the automatic flag that GetSpotPartsParameters writes from the same
            // checkbox.
            bool isChecked = this.cellSizeCheckBox.Checked;
            this.comboBox_size.Enabled = isChecked;
            this.comboBox_depth.Enabled = isChecked;

            GC.KeepAlive(this);
        }

        private void comboBox_kind_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Switching kind first updates the mud box's enabled state, then restores the mark,
            // spec and name last saved for the new kind.
            this.EnabledControl();

            string value, mark;
            ValueList valueList;
            ValueLists valueLists;
            string key;
            // The per-kind key is cellType plus the kind text plus a suffix, so prefix "P" and
            // kind "K" give "PK.CellMark"; the mark, spec and name handlers below write the same
            // keys.
            key = this.cellType + this.comboBox_kind.Text + ".CellMark";
            mark = Application.Parameters.get_String(key);
            if (string.IsNullOrEmpty(mark))
            {
                // With nothing saved, the default comes from the CubeCellMark list for every
                // shape: Mark3 for rainwater, Mark2 for drainage on cube parts, and Mark1
                // otherwise. If the list is missing, mark stays empty or null and is still
                // assigned to the box.
                string listName = "CubeCellMark";
                valueList = Application.ValueLists[listName];
                if (valueList != null)
                {
                    if (this.IsRainwaterCell())
                    {
                        mark = valueList.get_NameOfValue("Mark3");
                    }
                    else if (this.IsDrainageCell() && this.IsCubeCell())
                    {
                        mark = valueList.get_NameOfValue("Mark2");
                    }
                    else
                    {
                        mark = valueList.get_NameOfValue("Mark1");
                    }
                }
            }
            comboBox_mark.Text = mark;

            key = this.cellType + this.comboBox_kind.Text + ".CellSpec";
            value = Application.Parameters.get_String(key);
            // An unsaved spec defaults to "" for the small class, to the "ため桝" name for rainwater
            // and to the "インバート桝" name otherwise; if the lists are missing, value stays as it was
            // read.
            if (string.IsNullOrEmpty(value))
            {
                valueLists = Application.get_ValueLists(this.SelectedLanguage);
                if (valueLists != null)
                {
                    valueList = valueLists["CellSpec"];
                    if (valueList != null)
                    {
                        if (this.IsSmallerCell())
                        {
                            value = "";
                        }
                        else if (this.IsRainwaterCell())
                        {
                            value = valueList.get_NameOfValue("ため桝");
                        }
                        else
                        {
                            value = valueList.get_NameOfValue("インバート桝");
                        }
                    }
                }
            }
            // The spec goes to whichever spec control VisibleControl shows for this class.
            if (this.IsSmallerCell())
            {
                this.textBox_spec.Text = value;
            }
            else
            {
                this.comboBox_spec.Text = value;
            }

            key = this.cellType + this.comboBox_kind.Text + ".CellName";
            string name = Application.Parameters.get_String(key);
            // An unsaved name falls back to the kind's display text.
            if (string.IsNullOrEmpty(name))
            {
                name = this.comboBox_kind.Text;
            }
            this.textBox_name.Text = name;
            GC.KeepAlive(this);
        }

        private void textBox_spec_TextChanged(object sender, EventArgs e)
        {
            // Each spec handler saves only for the class whose control is visible, so the hidden
            // control never overwrites the shared per-kind spec key.
            if (this.IsSmallerCell())
            {
                string key = this.cellType + this.comboBox_kind.Text + ".CellSpec";
                Application.Parameters.set_String(key, this.textBox_spec.Text);
            }
            GC.KeepAlive(this);
        }

        private void comboBox_spec_TextChanged(object sender, EventArgs e)
        {
            if (!this.IsSmallerCell())
            {
                string key = this.cellType + this.comboBox_kind.Text + ".CellSpec";
                // Typed edits and list picks on comboBox_spec both save through this same key.
                Application.Parameters.set_String(key, this.comboBox_spec.Text);
            }
            GC.KeepAlive(this);
        }

        private void comboBox_spec_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (!this.IsSmallerCell())
            {
                string key = this.cellType + this.comboBox_kind.Text + ".CellSpec";
                Application.Parameters.set_String(key, this.comboBox_spec.Text);
            }
            GC.KeepAlive(this);
        }

        private void comboBox_mark_SelectedIndexChanged(object sender, EventArgs e)
        {
            string key = this.cellType + this.comboBox_kind.Text + ".CellMark";
            // Saved on every selection, and read back by comboBox_kind_SelectedIndexChanged when
            // this kind is chosen again.
            Application.Parameters.set_String(key, this.comboBox_mark.Text);
            GC.KeepAlive(this);
        }

        private void comboBox_size_TextChanged(object sender, EventArgs e)
        {
            // Outside the bigger class the lid size follows the size, so choosing 450 sets the lid
            // size to 450; bigger cells keep a separate lid size, which IsValid requires to be
            // smaller than the size.
            if (!this.IsBiggerCell())
            {
                this.comboBox_manholesize.Text = this.comboBox_size.Text;
            }
            GC.KeepAlive(this);
        }

        private void TextBox_name_ValueChanged(object sender, EventArgs e)
        {
            string key = this.cellType + this.comboBox_kind.Text + ".CellName";
            // Name edits are saved per kind, so switching kinds restores each kind's own name.
            Application.Parameters.set_String(key, this.textBox_name.Text);
            GC.KeepAlive(this);
        }
        #endregion

		#region IDisposable メンバ
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
		protected override void Dispose( bool disposing )
		{
			// Managed disposal runs df first, and the finally block makes sure base.Dispose(true)
			// still runs if df throws.
			if (disposing )
			{
                try{ df(); }finally{ base.Dispose (true); }
			}
			else
			{
				// The non-disposing path skips df and disposes only the base.
				base.Dispose(false);
			}
		}
		#endregion

    }   // End of Class
}
