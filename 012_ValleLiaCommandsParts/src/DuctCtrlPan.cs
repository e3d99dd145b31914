/*
 * A settings panel for a diffuser part with an optional attached box: the user picks a rectangular
 * or circular shape, which loads the matching parts folder into listBox1, and selecting an item
 * there fills the frame and box sizes from values stored for that item or from defaults derived
 * from its ID. Values move three ways: through a SettingsProvider (GetSpotPartsParameters and
 * SetSpotPartsParameters), through Application.Parameters under a caller key (AcquireParameters
 * and UpdateParameters) or a per-item key (PreviousKeyEachItem), and through
 * SetRebroScriptParameter. AcquireParameters stores previousKey, so it has to run before the
 * per-item keys mean anything. The shared skipEvent flag stops the value handlers from writing
 * back while the code itself fills the boxes.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Math;
using ValleLia.Entities.Facility;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 吹出口パーツのコントロールクラス
	/// </summary>
	public class DuctCtrlPan : ValleLia.Commands.Parts.SpotPartsControl, ValleLia.Forms.IMoveFocusByEnterKey
	{
		/// <summary>
		/// DuctCtrlPan.Dispose の実装
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// When disposing is true, the owned components are released first; the finally block
			// makes sure the base disposal still runs if releasing them throws.
			if(disposing) {
				try {
					this.disposeMethod();
				}
				finally {
					base.Dispose(disposing);
				}
			}
			else {
				base.Dispose(disposing);
			}
		}

		/// <summary>
		/// 使用中のリソースを解放する
		/// </summary>
		private void disposeMethod()
		{
			// components may be null when the designer created no components, so it is only
			// disposed when present.
			if(this.components != null) {
				this.components.Dispose();
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public DuctCtrlPan()	
		{
			// This flag becomes true only after every setup step has succeeded. If any step
			// throws, the finally block disposes the half-built control and the exception
			// propagates.
			bool disposeCalled = false;

			try {
				// この呼び出しはデザイナで必要です。
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);

				// labelBox is placed exactly over checkBoxBox so that checkBoxBox_CheckedChanged
				// can swap the two by visibility alone.
				labelBox.Location = this.checkBoxBox.Location;

				//初期化
				this.subSetCodeEP = null;
				// A null sub-set code means none has been remembered yet for that shape.
				// radioButton_CheckedChanged then fills it from the selected item's property.
				this.subSetCodeCP = null;
				// -1 means no shape has been shown yet, so the first shape switch saves no text
				// box value into either slot.
				this.radioButtonSelectIndex = -1;

				ValueList vl;
				string key;

				key = "DiffuserWithBox.Material";
				vl = Application.ValueLists[key];
				// If the value list is missing, the material list stays empty and later
				// SelectedIndex assignments on it have no items to select.
				if(vl != null) {
					this.comboBoxWithHeadlineMaterial.Items.AddRange(vl.GetNameArray());
				}

				GC.KeepAlive(this);
				disposeCalled = true;
			}
			finally {
				if(!disposeCalled) {
					base.Dispose(true);
				}
			}
		}

		/// <summary>
		/// 各種初期化の処理
		/// </summary>
		public override void OnInitializeCtrl()
		{
			try {
				// skipEvent is set while the lists are filled so that handlers guarded by it do
				// not store values during setup.
				this.skipEvent = true;

				ValueList vl;
				string key;

				key = "DiffuserKind";
				vl = Application.ValueLists[key];
				if(vl != null) {
					this.comboBoxPithType.Items.AddRange(vl.ToArray());
				}

				SetComboBoxItem(this.comboBoxFrameWidth, "Pan.FrameWidth");
				SetComboBoxItem(this.comboBoxFrameHeight, "Pan.FrameHeight");
				SetComboBoxItem(this.comboBoxFrameDepth, "Pan.FrameDepth");
				SetComboBoxItem(this.comboBoxFrameCircleDiameter, "Pan.FrameCircleDiameter");
				SetComboBoxItem(this.comboBoxFrameCircleHeight, "Pan.FrameCircleHeight");
				SetComboBoxItem(this.comboBoxWidth, "Pan.Width");
				SetComboBoxItem(this.comboBoxHeight, "Pan.Height");
				SetComboBoxItem(this.comboBoxDepth, "Pan.Depth");
				// The insulation thickness list is filled from the shared "Insulation" value list,
				// not from one with the "Pan." prefix.
				SetComboBoxItem(this.comboBoxInsulationThickness, "Insulation");
				SetComboBoxItem(this.comboBoxWithHeadlineBoxHeight, "Pan.Length");

				string sc1;
				const String SCIron		 = "内貼り";
				sc1 = SCIron;
				// Item order matters: index 0 maps to InsulationType false and index 1 to true in
				// GetSpotPartsParameters and SetSpotPartsParameters.
				this.comboBoxInsulationType.Items.Add(sc1);

				string sc2;
				const String SCExteriorPaste	 = "外貼り";
				sc2 = SCExteriorPaste;
				this.comboBoxInsulationType.Items.Add(sc2);

				//ボックスチェック
				if(Arg.IsEdit) {
					this.checkBoxBox.Checked = false;
					this.checkBoxBox.Visible = false;
					this.groupBox2.Visible = false;
					this.groupBox4.Visible = false;
				}

				this.skipEvent = false;
			} catch(Exception) {
			}
		}

		/// <summary>
		/// パラメータの取得
		/// </summary>
		public override SettingsProvider GetSpotPartsParameters()
		{
			// Builds a new provider from the current control values. SetSpotPartsParameters reads
			// the same keys back, so the two must be changed together.
			SettingsProvider param = new SettingsProvider();

			string key;

			key = "略号";
			param.set_String(key, this.textBoxPartsSubSetCode.Text);

			key = "FW(外枠の横)";
			param.set_Double(key, this.comboBoxFrameWidth.ValueDouble);
			key = "FH(外枠の縦)";
			param.set_Double(key, this.comboBoxFrameHeight.ValueDouble);
			key = "FD(外枠の厚み)";
			param.set_Double(key, this.comboBoxFrameDepth.ValueDouble);
			key = "FD(外枠の直径)";
			param.set_Double(key, this.comboBoxFrameCircleDiameter.ValueDouble);
			key = "FH(外枠の厚み)";
			param.set_Double(key, this.comboBoxFrameCircleHeight.ValueDouble);

			key = "WidthSize";
			param.set_Double(key, this.comboBoxWidth.ValueDouble);

			key = "HeightSize";
			param.set_Double(key, this.comboBoxHeight.ValueDouble);

			key = "DepthSize";
			param.set_Double(key, this.comboBoxDepth.ValueDouble);

			// Index 0 gives false. Any other index, including -1 for no selection, gives true.
			byte insulationType = (this.comboBoxInsulationType.SelectedIndex == 0 ? (byte)0 : (byte)1);
			key = "InsulationType";
			param.set_Boolean(key, insulationType != 0);

			double insulationThickness;

			// An unchecked insulation box is stored as thickness 0. SetSpotPartsParameters turns a
			// thickness that is not above 0 back into an unchecked box.
			if(this.checkBoxInsulation.Checked) {
				insulationThickness = this.comboBoxInsulationThickness.ValueDouble;
			}
			else {
				insulationThickness = 0;
			}
			key = "InsulationThickness";
			param.set_Double(key, insulationThickness);

			// The key is written only in the single case. Double leaves it out instead of writing
			// false.
			if(this.radioButtonSingle.Checked) {
				param.set_Boolean("HidePlaneSingle", true);
			}

			key = "給排の区別";
			param.set_String(key, this.comboBoxPithType.Value);

			GC.KeepAlive(this);
			return param;
		}

		/// <summary>
		/// パラメータを設定
		/// </summary>
		public override void SetSpotPartsParameters(SettingsProvider param)
		{
			// skipEvent blocks the per-item write-back in the value handlers while the provider's
			// values are loaded.
			this.skipEvent = true;

			PartsID defPartsID = Arg.DefaultPartsID;

			// When a default part is given, the shape radio buttons are set first (their change
			// handler rebuilds listBox1), and then the list row whose PartsID matches is selected.
			// If no row matches, the selection stays as it was.
			if(defPartsID != null) {
				this.radioButton0.Checked = defPartsID.IsPanRect();
				byte bRadio1 = (! this.radioButton0.Checked ? (byte)1 : (byte)0);
				this.radioButton1.Checked = (bRadio1 != 0);

				for(int i = 0; i < this.listBox1.Items.Count; i++) {
					PartsItem panItem = this.listBox1.Items[i] as PartsItem;

					if(defPartsID.IsEqual(panItem.PartsID)) {
						this.listBox1.SelectedIndex = i;
						break;
					}
				}
			}

			// Exactly one of Single and Double ends up checked, taken from Arg.SingleType.
			byte bSingle = (this.Arg.SingleType == SpotPartsCommandArg.SingleTypes.Single ? (byte)1 : (byte)0);
			this.radioButtonSingle.Checked = (bSingle != 0);
			byte bDouble = (! this.radioButtonSingle.Checked ? (byte)1 : (byte)0);
			this.radioButtonDouble.Checked = (bDouble != 0);

			this.comboBoxPithType.Value = param.GetString("給排の区別", "吹出口");

			string key;

			key = "略号";
			// Each GetString or GetDouble uses the control's current value as the fallback, so a
			// key missing from param leaves that control unchanged.
			this.textBoxPartsSubSetCode.Text = param.GetString(key, this.textBoxPartsSubSetCode.Text);

			key = "FW(外枠の横)";
			this.comboBoxFrameWidth.ValueDouble = param.GetDouble(key, this.comboBoxFrameWidth.ValueDouble);
			key = "FH(外枠の縦)";
			this.comboBoxFrameHeight.ValueDouble = param.GetDouble(key, this.comboBoxFrameHeight.ValueDouble);
			key = "FD(外枠の厚み)";
			this.comboBoxFrameDepth.ValueDouble = param.GetDouble(key, this.comboBoxFrameDepth.ValueDouble);
			key = "FD(外枠の直径)";
			this.comboBoxFrameCircleDiameter.ValueDouble = param.GetDouble(key, this.comboBoxFrameCircleDiameter.ValueDouble);
			key = "FH(外枠の厚み)";
			this.comboBoxFrameCircleHeight.ValueDouble = param.GetDouble(key, this.comboBoxFrameCircleHeight.ValueDouble);

			key = "WidthSize";
			this.comboBoxWidth.ValueDouble = param.GetDouble(key, this.comboBoxWidth.ValueDouble);
			key = "HeightSize";
			this.comboBoxHeight.ValueDouble = param.GetDouble(key, this.comboBoxHeight.ValueDouble);
			key = "DepthSize";
			this.comboBoxDepth.ValueDouble = param.GetDouble(key, this.comboBoxDepth.ValueDouble);

			int iIndex;

			// A missing InsulationType key defaults to true, which selects index 1. False selects
			// index 0, the reverse of the mapping in GetSpotPartsParameters.
			iIndex = (! param.GetBoolean("InsulationType", true)) ? 0 : 1;
			this.comboBoxInsulationType.SelectedIndex = iIndex;

			key = "InsulationThickness";
			this.comboBoxInsulationThickness.ValueDouble = param.GetDouble(key, this.comboBoxInsulationThickness.ValueDouble);

			// The insulation check box follows the thickness: for example 25 checks it, and 0 or a
			// negative value unchecks it.
			byte bc = (0 < this.comboBoxInsulationThickness.ValueDouble) ? (byte)1 : (byte)0;
			this.checkBoxInsulation.Checked = (bc != 0);

			this.skipEvent = false;
		}

		/// <summary>
		/// 指定スクリプトパラメータの設定
		/// </summary>
		public override bool SetRebroScriptParameter(string paramID, string value)
		{
			// "partsid" is accepted only when the ID and its item ID are not empty. Setting the
			// shape radio rebuilds the list, and then the matching row is selected. If no row
			// matches, the method still returns true.
			if(paramID == "partsid") {
				PartsID partsID = new PartsID(value);

				if(!partsID.IsEmpty() && !partsID.IsEmptyItemID()) {
					if(partsID.IsPanRect()) {
						this.radioButton0.Checked = true;
					}
					else {
						this.radioButton1.Checked = true;
					}

					for(int i = 0; i < this.listBox1.Items.Count; i++) {
						PartsItem panItem = this.listBox1.Items[i] as PartsItem;

						if(partsID.IsEqual(panItem.PartsID)) {
							this.listBox1.SelectedIndex = i;
							break;
						}
					}

					return true;
				}
				return false;
			}

			else if(paramID == "sd") {
				// Only the exact strings "Double" and "Single" are accepted. Any other value
				// returns false and changes nothing.
				if(value == "Double") {
					this.radioButtonDouble.Checked = true;
				}
				else if(value == "Single") {
					this.radioButtonSingle.Checked = true;
				}
				else {
					return false;
				}
				return true;
			}

			else if(paramID == "se") {
				// "se" is matched against the values in comboBoxPithType. An unknown value returns
				// false and leaves the selection alone.
				int index = comboBoxPithType.IndexOfValue(value);
				if(index < 0) {
					return false;
				}
				else {
					comboBoxPithType.SelectedIndex = index;
					return true;
				}

			}

			else if(paramID == "box") {
				// Only the exact strings "True" and "False" are accepted. A different case, such
				// as "true", returns false.
				if(value == "True") {
					this.checkBoxBox.Checked = true;
					return true;
				}
				else if(value == "False") {
					this.checkBoxBox.Checked = false;
					return true;
				}
				else {
					return false;
				}
			}

			// IDs not handled above are passed to the base class.
			return base.SetRebroScriptParameter(paramID, value);
		}

		/// <summary>
		/// どのパーツ要素を指定しているのいるのかを取得する
		/// </summary>
		public override PartsItem GetPartsItem()
		{
			// Only the first selected row counts. The result is null when nothing is selected or
			// when that row is not a PartsItem.
			if(this.listBox1.SelectedItems != null && this.listBox1.SelectedItems.Count != 0) {
				PartsItem pi = this.listBox1.SelectedItems[0] as PartsItem;
				GC.KeepAlive(this);
				return pi;
			}

			GC.KeepAlive(this);
			return null;
		}

		/// <summary>
		/// 指定キーからパラメータを取得
		/// </summary>
		public override void AcquireParameters(string prmKey)
		{
			// previousKey has to be stored before anything reads PreviousKeyEachItem, because that
			// property builds each per-item key from it.
			this.previousKey = prmKey;
			// skipEvent stays true while the values are restored, so the guarded value handlers do
			// not overwrite the stored per-item values with values in transition.
			this.skipEvent = true;

			string key;

			key = "SubSetCode.EP";
			subSetCodeEP = Application.Parameters.GetString(prmKey + key, null);

			key = "SubSetCode.CP";
			subSetCodeCP = Application.Parameters.GetString(prmKey + key, null);

			key = "radio0";
			// Setting the shape radios raises radioButton_CheckedChanged when the value changes.
			// That handler rebuilds listBox1 before the saved list index is applied below.
			this.radioButton0.Checked = Application.Parameters.GetBoolean(prmKey + key, true);
			byte bRadio1 = (! this.radioButton0.Checked ? (byte)1 : (byte)0);
			this.radioButton1.Checked = (bRadio1 != 0);

			key = "Single";
			this.radioButtonSingle.Checked = Application.Parameters.GetBoolean(prmKey + key, false);
			byte bDouble = (! this.radioButtonSingle.Checked ? (byte)1 : (byte)0);
			this.radioButtonDouble.Checked = (bDouble != 0);

			key = "PithType";
			this.comboBoxPithType.SelectedIndex = Application.Parameters.GetInt32(prmKey + key, 0);

			this.radioButton_CheckedChanged(this, null);

			key = "list";
			int iList = Application.Parameters.GetInt32(prmKey + key, -1);
			// A stored index of -1, or one past the end of the rebuilt list, falls back to the
			// first row. For example, a stored 7 with 5 rows selects row 0.
			if((iList != -1) && (iList < this.listBox1.Items.Count)) {
				this.listBox1.SelectedIndex = iList;
			}
			else {
				this.listBox1.SelectedIndex = 0;
			}

			key = "comboBoxFrameDepth";
			this.comboBoxFrameDepth.ValueDouble = Application.Parameters.GetDouble(prmKey + key, this.comboBoxFrameDepth.ValueDouble);

			key = "comboBoxFrameCircleHeight";
			this.comboBoxFrameCircleHeight.ValueDouble = Application.Parameters.GetDouble(prmKey + key, this.comboBoxFrameCircleHeight.ValueDouble);

			key = "Insulation";
			this.checkBoxInsulation.Checked = Application.Parameters.GetBoolean(prmKey + key, true);

			key = "InsulationThickness";
			this.comboBoxInsulationThickness.ValueDouble = Application.Parameters.GetDouble(prmKey + key, this.comboBoxInsulationThickness.ValueDouble);

			key = "InsulationType";
			this.comboBoxInsulationType.SelectedIndex = Application.Parameters.GetInt32(prmKey + key, 0);

			key = "Box";
			this.checkBoxBox.Checked = Application.Parameters.GetBoolean(prmKey + key, false);

			key = "BoxCardboard";
			this.comboBoxWithHeadlineMaterial.SelectedIndex = Application.Parameters.GetInt32(prmKey + key, 0);

			//寸法図用のダクトの口径の取得
			this.SetSimulationDiffuser();

			this.skipEvent = false;

			// This is called after skipEvent is cleared so that the enabled and visible states and
			// the image match the restored check boxes.
			this.checkBoxBox_CheckedChanged(this, null);
		}

		/// <summary>
		/// 指定キーのパラメータを更新
		/// </summary>
		public override void UpdateParameters(string prmKey)
		{
			// In edit mode nothing is saved, so editing a placed part leaves the stored defaults
			// unchanged.
			if(Arg.IsEdit) {
				return;
			}

			string key;

			key = "radio0";
			Application.Parameters.set_Boolean(prmKey + key, this.radioButton0.Checked);

			key = "list";
			Application.Parameters.set_Int32(prmKey + key, this.listBox1.SelectedIndex);

			key = "Single";
			Application.Parameters.set_Boolean(prmKey + key, this.radioButtonSingle.Checked);

			key = "PithType";
			Application.Parameters.set_Int32(prmKey + key, this.comboBoxPithType.SelectedIndex);

			key = "comboBoxFrameDepth";
			Application.Parameters.set_Double(prmKey + key, this.comboBoxFrameDepth.ValueDouble);

			key = "comboBoxFrameCircleHeight";
			Application.Parameters.set_Double(prmKey + key, this.comboBoxFrameCircleHeight.ValueDouble);

			key = "Insulation";
			Application.Parameters.set_Boolean(prmKey + key, this.checkBoxInsulation.Checked);

			key = "InsulationThickness";
			Application.Parameters.set_Double(prmKey + key, this.comboBoxInsulationThickness.ValueDouble);

			key = "InsulationType";
			Application.Parameters.set_Int32(prmKey + key, this.comboBoxInsulationType.SelectedIndex);

			key = "Box";
			Application.Parameters.set_Boolean(prmKey + key, this.checkBoxBox.Checked);

			key = "BoxCardboard";
			Application.Parameters.set_Int32(prmKey + key, this.comboBoxWithHeadlineMaterial.SelectedIndex);

			// The text box holds the code for the shape shown right now. Only that shape's slot is
			// updated, and the other shape keeps its remembered code.
			if(this.radioButton0.Checked) {
				this.subSetCodeEP = textBoxPartsSubSetCode.Text;
			}
			else {
				this.subSetCodeCP = this.textBoxPartsSubSetCode.Text;
			}

			// A null slot is not written, so a code stored earlier for that shape survives.
			if(this.subSetCodeEP != null) {
				key = "SubSetCode.EP";
				Application.Parameters.set_String(prmKey + key, this.subSetCodeEP);
			}

			if(this.subSetCodeCP != null) {
				key = "SubSetCode.CP";
				Application.Parameters.set_String(prmKey + key, this.subSetCodeCP);
			}

			//寸法図用のダクトの口径の保存
			key = "IsAirVolume";
			// The simulation values are stored under the per-item key, not under prmKey, so each
			// list item keeps its own air volume and aperture ratio.
			Application.Parameters.set_Boolean(this.PreviousKeyEachItem + key, this.checkBoxAirVolume.Checked);
			key = "AirVolume";
			Application.Parameters.set_Double(this.PreviousKeyEachItem + key, StringConvert.ToDouble(this.valueBoxAirVolume.Value));
			key = "SurfaceArea";
			Application.Parameters.set_String(this.PreviousKeyEachItem + key, this.labelSurfaceArea.Text);
			key = "ApertureRatio";
			Application.Parameters.set_String(this.PreviousKeyEachItem + key, this.valueBoxApertureRatio.Value);
		}

		/// <summary>
		/// Single/Doubleの指定を取得
		/// </summary>
		public override SpotPartsCommandArg.SingleTypes GetSingleType()
		{
			// Double is returned whenever Single is not checked.
			return(this.radioButtonSingle.Checked ? SpotPartsCommandArg.SingleTypes.Single : SpotPartsCommandArg.SingleTypes.Double);
		}

		/// <summary>
		/// 警告を返す
		/// </summary>
		public override StringCollection IsValid()
		{
			// Returns the labels of invalid fields. An empty collection means every check passed.
			StringCollection invalidStrings = new StringCollection();

			// The rectangular shape needs all three frame values to be at least 1. The circular
			// shape needs only its diameter and height. An empty text fails even if ValueDouble
			// would hold a number.
			if(this.radioButton0.Checked) {
				if(string.IsNullOrEmpty(this.comboBoxFrameWidth.Text) || (this.comboBoxFrameWidth.ValueDouble < 1)) {
					invalidStrings.Add("FW(外枠の横)");
				}
				if(string.IsNullOrEmpty(this.comboBoxFrameHeight.Text) || (this.comboBoxFrameHeight.ValueDouble < 1)) {
					invalidStrings.Add("FH(外枠の縦)");
				}
				if(string.IsNullOrEmpty(this.comboBoxFrameDepth.Text) || (this.comboBoxFrameDepth.ValueDouble < 1)) {
					invalidStrings.Add("FD(外枠の厚み)");
				}
			}
			else {
				if(string.IsNullOrEmpty(this.comboBoxFrameCircleDiameter.Text) || (this.comboBoxFrameCircleDiameter.ValueDouble < 1)) {
					invalidStrings.Add("FD(外枠の直径)");
				}
				if(string.IsNullOrEmpty(this.comboBoxFrameCircleHeight.Text) || (this.comboBoxFrameCircleHeight.ValueDouble < 1)) {
					invalidStrings.Add("FH(外枠の厚み)");
				}
			}

			// Air volume is checked only when its check box is on, but the aperture ratio is
			// always checked.
			if(this.checkBoxAirVolume.Checked && (! IsValidSimulationDiffuser(this.valueBoxAirVolume.Value))) {
				invalidStrings.Add("風量");
			}
			if(! IsValidSimulationDiffuser(this.valueBoxApertureRatio.Value)) {
				invalidStrings.Add("開口比");
			}

			// Box fields are checked only when the box is attached. LH only has to be above 0, so
			// 0.5 passes where the other box sizes would need at least 1.
			if(this.checkBoxBox.Checked) {
				if(string.IsNullOrEmpty(this.comboBoxHeight.Text) || (this.comboBoxHeight.ValueDouble < 1)) {
					invalidStrings.Add("BW(幅)");
				}

				if(string.IsNullOrEmpty(this.comboBoxWidth.Text) || (this.comboBoxWidth.ValueDouble < 1)) {
					invalidStrings.Add("BL(長さ)");
				}

				if(string.IsNullOrEmpty(this.comboBoxDepth.Text) || (this.comboBoxDepth.ValueDouble < 1)) {
					invalidStrings.Add("BH(厚み)");
				}

				if(string.IsNullOrEmpty(this.comboBoxWithHeadlineBoxHeight.Text) || (this.comboBoxWithHeadlineBoxHeight.ValueDouble <= 0)) {
					invalidStrings.Add("LH(高さ)");
				}

				// Insulation thickness is checked only while the insulation check box is both
				// enabled and checked. Enabled depends on the box being attached and the material
				// index being 0.
				if(this.checkBoxInsulation.Enabled && (this.checkBoxInsulation.Checked)) {
					if(string.IsNullOrEmpty(this.comboBoxInsulationThickness.Text) || (this.comboBoxInsulationThickness.ValueDouble <= 0)) {
						invalidStrings.Add("保温");
					}
				}
			}

			GC.KeepAlive(this);
			return invalidStrings;
		}

		/// <summary>
		/// パーツイメージのファイルパスを返す
		/// </summary>
		public override string GetImagePath()
		{
			// Suffixes are added to the base path. For example, a base "P" with a rectangle and
			// box gives "P.RectangleWithBox", and a circle in edit mode gives "P.Circle".
			string imagePath = base.GetImagePath();

			if(this.radioButton0.Checked) {
				imagePath += ".Rectangle";
			}
			else {
				imagePath += ".Circle";
			}

			if(this.checkBoxBox.Checked && (! Arg.IsEdit)) {
				imagePath += "WithBox";
			}

			GC.KeepAlive(this);
			return imagePath;
		}

		#region IMoveFocusByEnterKeyメンバ
		/// <summary>
		/// Enterキーによるカーソル移動順リストの追加
		/// </summary>
		public virtual void MoveFocusByEnterKey(ValleLia.Forms.MoveFocusByEnterKeyGroupList list)
		{
			// The Enter key order follows the visible layout. Only the frame fields of the current
			// shape are added, matching what radioButton_CheckedChanged puts into framePanel.
			list.Add(this.comboBoxPithType, 0);
			list.Add(this.textBoxPartsSubSetCode, 0);

			if(this.radioButton0.Checked) {
				list.Add(this.comboBoxFrameWidth, 0);
				list.Add(this.comboBoxFrameHeight, 0);
				list.Add(this.comboBoxFrameDepth, 0);
			}
			else {
				list.Add(this.comboBoxFrameCircleDiameter, 0);
				list.Add(this.comboBoxFrameCircleHeight, 0);
			}
			list.Add(this.valueBoxAirVolume, 0);
			list.Add(this.valueBoxApertureRatio, 0);
			list.Add(this.comboBoxWidth, 0);
			list.Add(this.comboBoxHeight, 0);
			list.Add(this.comboBoxDepth, 0);
			list.Add(this.comboBoxWithHeadlineBoxHeight, 0);
			list.Add(this.comboBoxInsulationType, 0);
			list.Add(this.comboBoxInsulationThickness, 0);
			list.Add(this.comboBoxWithHeadlineMaterial, 0);

			GC.KeepAlive(this);
		}
		#endregion

		/// <summary>
		/// 箱物を作成するか
		/// </summary>
		public override bool GetDiffuserBoxChecked()
		{
			bool result = this.checkBoxBox.Checked;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// 幅,長さ、高さから箱物のパーツリストを取得
		/// </summary>
		public override PartsItem GetDiffuserBoxPartsItem()
		{
			List<double> dimensions = new List<double>();

			// The dimensions are passed in the order width, height, depth to the base overload.
			dimensions.Add(this.comboBoxWidth.ValueDouble);
			dimensions.Add(this.comboBoxHeight.ValueDouble);
			dimensions.Add(this.comboBoxDepth.ValueDouble);

			// Material index 1 sets the flag to true. Index 0, and -1 for no selection, set it to
			// false.
			byte b = (byte)((this.comboBoxWithHeadlineMaterial.SelectedIndex == 1) ? 1 : 0);
			PartsItem partsitem = this.GetDiffuserBoxPartsItem(b != 0, dimensions.ToArray());

			GC.KeepAlive(this);
			return partsitem;
		}

		/// <summary>
		/// 箱物を上表面に移動させる
		/// </summary>
		public override ValleLia.Math.Point GetDiffuserBoxOffset()
		{
			// Only Z is set. For example, a box elevation of 250 gives the offset (0, 0, 250).
			ValleLia.Math.Point result = new ValleLia.Math.Point(0, 0, this.comboBoxWithHeadlineBoxHeight.ValueDouble);
			ValleLia.Math.Point offset = result;
			GC.KeepAlive(this);
			return offset;
		}

		/// <summary>
		/// シミュレーション用のダクトの寸法を寸法図へセット
		/// </summary>
		public override void SetSimulationDiffuser()
		{
			string key;

			key = "IsAirVolume";
			// The air volume flag defaults to unchecked. Air volume and aperture ratio fall back
			// to base defaults for the selected item when nothing is stored under its key.
			this.checkBoxAirVolume.Checked = Application.Parameters.GetBoolean(this.PreviousKeyEachItem + key, false);
			key = "AirVolume";
			double airVolume = Application.Parameters.GetDouble(this.PreviousKeyEachItem + key, this.GetDefDiffuserAirVolume(this.GetPartsItem()));
			this.valueBoxAirVolume.Value = airVolume.ToString();
			key = "ApertureRatio";
			this.valueBoxApertureRatio.Value = Application.Parameters.GetString(this.PreviousKeyEachItem + key, this.GetDefDiffuserApertureRatio(this.GetPartsItem()));

			//見付面積
			this.SetSurfaceArea();

			//初期化を一番最後にするためにここに移動
			this.SetSimulationEnabled();
		}

		/// <summary>
		/// シミュレーション用の入力値の有効化処理
		/// </summary>
		private void SetSimulationEnabled()
		{
			// The air volume box can only be edited while its check box is checked.
			this.valueBoxAirVolume.Enabled = this.checkBoxAirVolume.Checked;
		}

		/// <summary>
		/// 見付面積のセット
		/// </summary>
		private void SetSurfaceArea()
		{
			// GetPartsItem() is used without a null check, so this needs a selected list row.
			string partsItemId = GetPartsItem().ItemID; //"#030"
			// The value comes only from the selected item's ID, not from the frame boxes. For
			// "#030": "030" becomes 30, times 10 gives 300, plus 5 gives 305.
			double diffuserInteriorSize = StringConvert.ToDouble(partsItemId.TrimStart('#')) * 10 + 5d;
			this.labelSurfaceArea.Text = GetDiffuserSurfaceAreaText(diffuserInteriorSize);
		}

		/// <summary>
		/// 矩形・丸の選択が変わると呼ばれる
		/// </summary>
		private void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			// Both shape radios share this handler. Only the radio that becomes checked passes
			// this test, so one switch rebuilds the list once. The radio being unchecked, or a
			// sender that is not a RadioButton, does nothing.
			RadioButton rb = sender as RadioButton;

			if(rb != null && rb.Checked) {
				//リストを更新
				this.listBox1.Items.Clear();

				PartsID partsFolderID;

				// Only the frame fields of the chosen shape stay in framePanel. The other shape's
				// fields are removed, so they do not take part in the layout.
				if(this.radioButton0.Checked) {
					partsFolderID = PartsID.GetPanRectPartsID();
					this.framePanel.Controls.Remove(this.comboBoxFrameCircleDiameter);
					this.framePanel.Controls.Remove(this.comboBoxFrameCircleHeight);
					this.framePanel.Controls.Add(this.comboBoxFrameWidth);
					this.framePanel.Controls.Add(this.comboBoxFrameHeight);
					this.framePanel.Controls.Add(this.comboBoxFrameDepth);
					this.comboBoxFrameWidth.Show();
					this.comboBoxFrameHeight.Show();
					this.comboBoxFrameDepth.Show();
				}
				else {
					partsFolderID = PartsID.GetPanCirclePartsID();
					this.framePanel.Controls.Remove(this.comboBoxFrameWidth);
					this.framePanel.Controls.Remove(this.comboBoxFrameHeight);
					this.framePanel.Controls.Remove(this.comboBoxFrameDepth);
					this.framePanel.Controls.Add(this.comboBoxFrameCircleDiameter);
					this.framePanel.Controls.Add(this.comboBoxFrameCircleHeight);
					this.comboBoxFrameCircleDiameter.Show();
					this.comboBoxFrameCircleHeight.Show();
				}

				// A non-default language switches to the language-specific version of the folder
				// ID before it is looked up.
				if(this.Arg.SelectedLanguage != Application.SpotPartsTreeDefaultLanguage) {
					partsFolderID = partsFolderID.GetPartsIDByLanguage(this.Arg.SelectedLanguage);
				}

				// The loaded folder is stored on Arg as well, so other code sees the folder that
				// filled the list.
				this.Arg.SelectPartsFolder = this.Arg.LoadPartsSheets.GetPartsFolder(partsFolderID);

				PartsFolder panFolder = this.Arg.SelectPartsFolder;
				if(panFolder != null) {
					foreach(string itemID in panFolder.ItemIDs) {
						PartsItem pi = panFolder.GetPartsItem(itemID);

						// Item IDs with no PartsItem are skipped, so the list can have fewer rows
						// than ItemIDs.
						if(pi != null) {
							this.listBox1.Items.Add(pi);
						}
					}

					if(this.listBox1.Items.Count > 0) {
						this.listBox1.SelectedIndex = 0;
					}
				}

				PartsItem pi2 = this.GetPartsItem();

				if(this.radioButton0.Checked) {
					// The code being edited is saved into the slot of the shape that was showing
					// before. For example, with the circle shown and "C1" typed, switching to
					// rectangle stores "C1" in subSetCodeCP first, and then shows subSetCodeEP, or
					// the first item's property if that slot is null.
					if(this.radioButtonSelectIndex == 1) {
						this.subSetCodeCP = this.textBoxPartsSubSetCode.Text;
					}

					if((this.subSetCodeEP == null) && (pi2 != null)) {
						this.subSetCodeEP = pi2.GetPropertyValue("略号");
					}

					this.textBoxPartsSubSetCode.Text = this.subSetCodeEP;

					this.radioButtonSelectIndex = 0;
				}
				else {
					if(this.radioButtonSelectIndex == 0) {
						this.subSetCodeEP = this.textBoxPartsSubSetCode.Text;
					}

					if((this.subSetCodeCP == null) && (pi2 != null)) {
						this.subSetCodeCP = pi2.GetPropertyValue("略号");
					}

					this.textBoxPartsSubSetCode.Text = this.subSetCodeCP;

					this.radioButtonSelectIndex = 1;
				}

				//Diffuserイメージの取得で、listBoxの選択が必要なので、これよりも前へ移動させておく
				this.raise_ImageChanged(this, null);

				//行列を初期化
				this.ResetMatrix();
			}
			else {
				// The else branch only calls GC.KeepAlive on this control.
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// [ﾎﾞｯｸｽの取り付け]チェックボックスが変わったときに呼ばれる
		/// </summary>
		private void checkBoxBox_CheckedChanged(object sender, EventArgs e)
		{
			// In edit mode the box options keep the state set by OnInitializeCtrl.
			if(Arg.IsEdit) {
				return;
			}

			// Single forces the box on and hides its check box. labelBox, which sits in the same
			// place, is shown instead. Setting Checked here raises this handler again when the
			// value changes.
			if(this.radioButtonSingle.Checked) {
				this.checkBoxBox.Checked = true;
			}

			byte visibleBox = (!this.radioButtonSingle.Checked ? (byte)1 : (byte)0);
			this.checkBoxBox.Visible	 = (visibleBox != 0);
			labelBox.Visible			 = this.radioButtonSingle.Checked;

			// Every box field follows the box check box. The insulation fields also need material
			// index 0, and type and thickness need insulation to be checked as well.
			bool enabled = this.checkBoxBox.Checked;
			this.comboBoxWithHeadlineBoxHeight.Enabled = enabled;
			this.comboBoxWidth.Enabled = enabled;

			byte canInsulation = ((enabled && (this.comboBoxWithHeadlineMaterial.SelectedIndex == 0)) ? (byte)1 : (byte)0);
			this.checkBoxInsulation.Enabled = (canInsulation != 0);

			// The non-short-circuit bool & and the && give the same result here, because all three
			// operands are plain bool reads.
			byte canInsulationType = (this.checkBoxInsulation.Checked & enabled && (this.comboBoxWithHeadlineMaterial.SelectedIndex == 0)) ? (byte)1 : (byte)0;
			this.comboBoxInsulationType.Enabled = (canInsulationType != 0);

			byte canInsulationThickness = (this.checkBoxInsulation.Checked & enabled && (this.comboBoxWithHeadlineMaterial.SelectedIndex == 0)) ? (byte)1 : (byte)0;
			this.comboBoxInsulationThickness.Enabled = (canInsulationThickness != 0);

			this.comboBoxDepth.Enabled = enabled;
			this.comboBoxHeight.Enabled = enabled;
			this.comboBoxWithHeadlineMaterial.Enabled = enabled;

			this.raise_ImageChanged(this, null);
		}

		/// <summary>
		/// 　[保温]チェックボックスが変わったときに呼ばれる
		/// </summary>
		private void checkBoxInsulation_CheckedChanged(object sender, EventArgs e)
		{
			//箱物側の保温のチェックがﾁｪｯｸ状態か確認
			byte canInsulationThickness = ((this.checkBoxInsulation.Checked ? (uint)1 : 0) & (this.checkBoxBox.Checked ? (uint)1 : (byte)0)) != 0 ? (byte)1 : (byte)0;
			this.comboBoxInsulationThickness.Enabled = (canInsulationThickness != 0);
			byte canInsulationType = ((this.checkBoxInsulation.Checked ? (uint)1 : 0) & (this.checkBoxBox.Checked ? (uint)1 : (byte)0)) != 0 ? (byte)1 : (byte)0;
			this.comboBoxInsulationType.Enabled = (canInsulationType != 0);
		}

		/// <summary>
		/// 種類が変更された時
		/// </summary>
		private void listBox1_SelectedIndexChanged(object sender, EventArgs e)
		{
			// A change that leaves no row selected is ignored, so the last sizes stay.
			if(!(this.listBox1.SelectedItems.Count > 0)) {
				GC.KeepAlive(this);
				return;
			}

			// These defaults are used when no PartsItem is selected. Any value stored under the
			// item's per-item key overrides them below.
			double boxWidth = 285;
			double boxHeight = 285;
			double boxLength = 290;
			double boxGroupLength = 300;
			double boxGroupHeight = 300;
			double boxGroupWidth = 300;
			double boxGroupOffset = 200;

			PartsItem pi = this.GetPartsItem();

			if(pi != null) {
				// For example, "#030" becomes 30 × 10 = 300. For a rectangle this gives a frame of
				// 300 + 160 = 460 square, box width and height 600, depth 550, and elevation 250,
				// since 300 is not below 200.
				double diffuserInteriorSize = StringConvert.ToDouble(pi.ItemID.TrimStart('#')) * 10; //"#030"
				if(this.radioButton0.Checked) { //矩形のダクト
					double rectWidth = diffuserInteriorSize + 160;
					boxWidth = rectWidth;
					boxHeight = rectWidth;
					double boxLengthWidth = diffuserInteriorSize * 2;
					boxGroupLength = boxLengthWidth;
					boxGroupHeight = boxLengthWidth;
					boxGroupWidth = boxLengthWidth - 50;
					boxGroupOffset = diffuserInteriorSize < 200d ? 200d : 250d;
				}
				else { //丸のダクト
					string wPlusDuctPipingSize = null;
					// The circle frame diameter comes from the item's property when it exists.
					// Double.Parse throws if that text is not a number, and otherwise 290 stays.
					// For "#030", box width and height are 500, depth is 450 and elevation is 250.
					if(pi.TryGetPropertyValue("FD(外枠の直径)", ref wPlusDuctPipingSize)) {
						boxLength = Double.Parse(wPlusDuctPipingSize);
					}
					double circleBoxWidth = diffuserInteriorSize + 200d;
					boxGroupLength = circleBoxWidth;
					boxGroupHeight = circleBoxWidth;
					boxGroupWidth = diffuserInteriorSize + 150;
					boxGroupOffset = 250;
				}
			}

			// The old value is kept so that a call made while skipEvent is already true, such as
			// from AcquireParameters or SetSpotPartsParameters, leaves it true afterwards.
			bool bOld = this.skipEvent;
			this.skipEvent = true;

			String key;

			key = "FrameWidth";
			this.comboBoxFrameWidth.ValueDouble = Application.Parameters.GetDouble(this.PreviousKeyEachItem + key, boxWidth);

			key = "FrameHeight";
			this.comboBoxFrameHeight.ValueDouble = Application.Parameters.GetDouble(this.PreviousKeyEachItem + key, boxHeight);

			key = "CircleDiameter";
			this.comboBoxFrameCircleDiameter.ValueDouble = Application.Parameters.GetDouble(this.PreviousKeyEachItem + key, boxLength);

			key = "BoxWidth";
			this.comboBoxWidth.ValueDouble = Application.Parameters.GetDouble(this.PreviousKeyEachItem + key, boxGroupLength);

			key = "BoxHeight";
			this.comboBoxHeight.ValueDouble = Application.Parameters.GetDouble(this.PreviousKeyEachItem + key, boxGroupHeight);

			key = "BoxDepth";
			this.comboBoxDepth.ValueDouble = Application.Parameters.GetDouble(this.PreviousKeyEachItem + key, boxGroupWidth);

			key = "BoxElevation";
			this.comboBoxWithHeadlineBoxHeight.ValueDouble = Application.Parameters.GetDouble(this.PreviousKeyEachItem + key, boxGroupOffset);

			this.SetSimulationDiffuser();

			if(!bOld) {
				this.skipEvent = false;
			}
		}

		/// <summary>
		/// 吹き出しの区別変わったときに呼ばれる
		/// </summary>
		private void comboBoxPithType_SelectedIndexChanged(object sender, EventArgs e)
		{
			// The image key is built from the selected index. For example, index 1 looks up
			// "DiffuserMark1".
			this.pictureBox1.Image = Application.OtherImages["DiffuserMark" + this.comboBoxPithType.SelectedIndex];
			GC.KeepAlive(this);
		}

		private void RadioButtonSingle_CheckedChanged(object sender, EventArgs e)
		{
			// Single and Double both call the box handler, because Single forces the box on and
			// hides its check box.
			checkBoxBox_CheckedChanged(sender, e);
		}

		private void RadioButtonDouble_CheckedChanged(object sender, EventArgs e)
		{
			checkBoxBox_CheckedChanged(sender, e);
		}

		private void ComboBoxFrameWidth_ValueChanged(object sender, EventArgs e)
		{
			// User edits are stored under the selected item's key and the surface area label is
			// refreshed. Programmatic fills under skipEvent are not stored.
			if(!this.skipEvent) {
				string key = "FrameWidth";
				Application.Parameters.set_Double(this.PreviousKeyEachItem + key, this.comboBoxFrameWidth.ValueDouble);

				//見付面積
				this.SetSurfaceArea();
			}
		}

		private void ComboBoxFrameHeight_ValueChanged(object sender, EventArgs e)
		{
			if(!this.skipEvent) {
				string key = "FrameHeight";
				Application.Parameters.set_Double(this.PreviousKeyEachItem + key, this.comboBoxFrameHeight.ValueDouble);

				//見付面積
				this.SetSurfaceArea();
			}
		}

		private void ComboBoxFrameCircleDiameter_ValueChanged(object sender, EventArgs e)
		{
			if(!this.skipEvent) {
				string key = "CircleDiameter";
				Application.Parameters.set_Double(this.PreviousKeyEachItem + key, this.comboBoxFrameCircleDiameter.ValueDouble);

				//見付面積
				this.SetSurfaceArea();
			}
		}

		private void ComboBoxWithHeadlineMaterial_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Insulation is allowed only with the box attached and material index 0. Type and
			// thickness also need insulation to be checked.
			byte canInsulation = ((this.checkBoxBox.Checked && (this.comboBoxWithHeadlineMaterial.SelectedIndex == 0)) ? (byte)1 : (byte)0);
			bool enabled = (canInsulation != 0);
			this.checkBoxInsulation.Enabled = enabled;
			byte canInsulationType = (this.checkBoxInsulation.Checked & enabled) ? (byte)1 : (byte)0;
			this.comboBoxInsulationType.Enabled = (canInsulationType != 0);
			byte canInsulationThickness = (this.checkBoxInsulation.Checked & enabled) ? (byte)1 : (byte)0;
			this.comboBoxInsulationThickness.Enabled = (canInsulationThickness != 0);

			GC.KeepAlive(this);
		}

		private void ComboBoxWidth_ValueChanged(object sender, EventArgs e)
		{
			// These box size handlers only store the value under the per-item key, and nothing is
			// stored while skipEvent is true.
			if(!this.skipEvent) {
				string key = "BoxWidth";
				Application.Parameters.set_Double(this.PreviousKeyEachItem + key, this.comboBoxWidth.ValueDouble);
				GC.KeepAlive(this);
			}
		}

		private void ComboBoxHeight_ValueChanged(object sender, EventArgs e)
		{
			if(!this.skipEvent) {
				string key = "BoxHeight";
				Application.Parameters.set_Double(this.PreviousKeyEachItem + key, this.comboBoxHeight.ValueDouble);
				GC.KeepAlive(this);
			}
		}

		private void ComboBoxDepth_ValueChanged(object sender, EventArgs e)
		{
			if(!this.skipEvent) {
				string key = "BoxDepth";
				Application.Parameters.set_Double(this.PreviousKeyEachItem + key, this.comboBoxDepth.ValueDouble);
				GC.KeepAlive(this);
			}
		}

		private void ComboBoxWithHeadlineBoxHeight_ValueChanged(object sender, EventArgs e)
		{
			if(!this.skipEvent) {
				string key = "BoxElevation";
				Application.Parameters.set_Double(this.PreviousKeyEachItem + key, this.comboBoxWithHeadlineBoxHeight.ValueDouble);
				GC.KeepAlive(this);
			}
		}

		private void listBox1_ItemDoubleClick(object sender, EventArgs e)
		{
			// A double click counts only on a real item. Setting DialogResult on the parent form
			// closes a modal dialog with OK.
			if(this.GetPartsItem() == null) {
				return;
			}

			var form = this.ParentForm;
			if(form != null) {
				form.DialogResult = DialogResult.OK;
				GC.KeepAlive(this);
			}
		}

		private void ValueBoxAirVolume_ValueChanged(object sender, EventArgs e)
		{
			string key;

			key = "AirVolume";
			Application.Parameters.set_Double(this.PreviousKeyEachItem + key, StringConvert.ToDouble(this.valueBoxAirVolume.Value));

			GC.KeepAlive(this);
		}

		private void ValueBoxApertureRatio_ValueChanged(object sender, EventArgs e)
		{
			string key;

			key = "ApertureRatio";
			// The aperture ratio is stored as the raw text, unlike air volume, which is stored as
			// a double.
			Application.Parameters.set_String(this.PreviousKeyEachItem + key, this.valueBoxApertureRatio.Value);

			GC.KeepAlive(this);
		}

		private void CheckBoxAirVolume_CheckedChanged(object sender, EventArgs e)
		{
			string key;

			key = "IsAirVolume";
			// The flag is stored per item, and then the enabled state of the air volume box is
			// updated to match.
			Application.Parameters.set_Boolean(this.PreviousKeyEachItem + key, this.checkBoxAirVolume.Checked);

			this.SetSimulationEnabled();
		}

		#region プロパティ
		/// <summary>
		/// 直前のキーを取得
		/// </summary>
		private String PreviousKeyEachItem
		{
			get {
				// Combines previousKey with the selected item. This needs AcquireParameters to
				// have run, and the key changes whenever the list selection changes.
				String result = SpotPartsCreateArg.GetParametersKeyWidthPartsItem(this.previousKey, this.GetPartsItem());
				GC.KeepAlive(this);
				return result;
			}
		}

		/// <summary>
		/// 横幅を可能であればいっぱいに広げて表示するかどうか
		/// </summary>
		public override bool IsDockStyleFill
		{
			get {
				// Returns true so that the host can stretch this panel to the full available
				// width.
				return true;
			}
		}
		#endregion

		#region Windows Form Designer generated code
		/// <summary>
		/// このメソッドはデザイナのサポートに必要です。
		/// このメソッドの内容を修正しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DuctCtrlPan));
			this.radioButton0 = new System.Windows.Forms.RadioButton();
			this.radioButton1 = new System.Windows.Forms.RadioButton();
			this.listBox1 = new ValleLia.Forms.Controls.ListBox();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.framePanel = new System.Windows.Forms.Panel();
			this.comboBoxFrameWidth = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxFrameDepth = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxFrameHeight = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxFrameCircleHeight = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxFrameCircleDiameter = new ValleLia.Forms.Controls.ValueBox();
			this.textBoxPartsSubSetCode = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.label1 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.comboBoxPithType = new ValleLia.Forms.Controls.ValueBox();
			this.radioButtonDouble = new System.Windows.Forms.RadioButton();
			this.radioButtonSingle = new System.Windows.Forms.RadioButton();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.comboBoxWithHeadlineMaterial = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxInsulationType = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxWithHeadlineBoxHeight = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxWidth = new ValleLia.Forms.Controls.ValueBox();
			this.checkBoxInsulation = new System.Windows.Forms.CheckBox();
			this.comboBoxInsulationThickness = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxDepth = new ValleLia.Forms.Controls.ValueBox();
			this.comboBoxHeight = new ValleLia.Forms.Controls.ValueBox();
			this.labelBox = new System.Windows.Forms.Label();
			this.checkBoxBox = new System.Windows.Forms.CheckBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.labelSurfaceArea = new System.Windows.Forms.Label();
			this.label = new System.Windows.Forms.Label();
			this.valueBoxApertureRatio = new ValleLia.Forms.Controls.ValueBox();
			this.checkBoxAirVolume = new System.Windows.Forms.CheckBox();
			this.valueBoxAirVolume = new ValleLia.Forms.Controls.ValueBox();
			this.groupBox3.SuspendLayout();
			this.framePanel.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.groupBox2.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.SuspendLayout();
			// 
			// radioButton0
			// 
			resources.ApplyResources(this.radioButton0, "radioButton0");
			this.radioButton0.Name = "radioButton0";
			this.radioButton0.TabStop = true;
			this.radioButton0.UseVisualStyleBackColor = true;
			this.radioButton0.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// radioButton1
			// 
			resources.ApplyResources(this.radioButton1, "radioButton1");
			this.radioButton1.Name = "radioButton1";
			this.radioButton1.TabStop = true;
			this.radioButton1.UseVisualStyleBackColor = true;
			this.radioButton1.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
			// 
			// listBox1
			// 
			resources.ApplyResources(this.listBox1, "listBox1");
			this.listBox1.Name = "listBox1";
			this.listBox1.SelectedIndexChanged += new System.EventHandler(this.listBox1_SelectedIndexChanged);
			this.listBox1.ItemDoubleClick += new System.EventHandler(listBox1_ItemDoubleClick);
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.framePanel);
			this.groupBox3.Controls.Add(this.textBoxPartsSubSetCode);
			this.groupBox3.Controls.Add(this.radioButton0);
			this.groupBox3.Controls.Add(this.listBox1);
			this.groupBox3.Controls.Add(this.radioButton1);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// framePanel
			// 
			resources.ApplyResources(this.framePanel, "framePanel");
			this.framePanel.Controls.Add(this.comboBoxFrameWidth);
			this.framePanel.Controls.Add(this.comboBoxFrameDepth);
			this.framePanel.Controls.Add(this.comboBoxFrameHeight);
			this.framePanel.Controls.Add(this.comboBoxFrameCircleHeight);
			this.framePanel.Controls.Add(this.comboBoxFrameCircleDiameter);
			this.framePanel.Name = "framePanel";
			// 
			// comboBoxFrameWidth
			// 
			resources.ApplyResources(this.comboBoxFrameWidth, "comboBoxFrameWidth");
			this.comboBoxFrameWidth.Name = "comboBoxFrameWidth";
			this.comboBoxFrameWidth.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxFrameWidth.TitleAlwaysEnabled = true;
			this.comboBoxFrameWidth.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			this.comboBoxFrameWidth.ValueChanged += new System.EventHandler(this.ComboBoxFrameWidth_ValueChanged);
			// 
			// comboBoxFrameDepth
			// 
			resources.ApplyResources(this.comboBoxFrameDepth, "comboBoxFrameDepth");
			this.comboBoxFrameDepth.Name = "comboBoxFrameDepth";
			this.comboBoxFrameDepth.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxFrameDepth.TitleAlwaysEnabled = true;
			this.comboBoxFrameDepth.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			// 
			// comboBoxFrameHeight
			// 
			resources.ApplyResources(this.comboBoxFrameHeight, "comboBoxFrameHeight");
			this.comboBoxFrameHeight.Name = "comboBoxFrameHeight";
			this.comboBoxFrameHeight.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxFrameHeight.TitleAlwaysEnabled = true;
			this.comboBoxFrameHeight.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			this.comboBoxFrameHeight.ValueChanged += new System.EventHandler(this.ComboBoxFrameHeight_ValueChanged);
			// 
			// comboBoxFrameCircleHeight
			// 
			resources.ApplyResources(this.comboBoxFrameCircleHeight, "comboBoxFrameCircleHeight");
			this.comboBoxFrameCircleHeight.Name = "comboBoxFrameCircleHeight";
			this.comboBoxFrameCircleHeight.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxFrameCircleHeight.TitleAlwaysEnabled = true;
			this.comboBoxFrameCircleHeight.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			// 
			// comboBoxFrameCircleDiameter
			// 
			resources.ApplyResources(this.comboBoxFrameCircleDiameter, "comboBoxFrameCircleDiameter");
			this.comboBoxFrameCircleDiameter.Name = "comboBoxFrameCircleDiameter";
			this.comboBoxFrameCircleDiameter.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxFrameCircleDiameter.TitleAlwaysEnabled = true;
			this.comboBoxFrameCircleDiameter.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			this.comboBoxFrameCircleDiameter.ValueChanged += new System.EventHandler(this.ComboBoxFrameCircleDiameter_ValueChanged);
			// 
			// textBoxPartsSubSetCode
			// 
			resources.ApplyResources(this.textBoxPartsSubSetCode, "textBoxPartsSubSetCode");
			this.textBoxPartsSubSetCode.MaxLength = 0x7ffe;
			this.textBoxPartsSubSetCode.Name = "textBoxPartsSubSetCode";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.pictureBox1);
			this.groupBox1.Controls.Add(this.comboBoxPithType);
			this.groupBox1.Controls.Add(this.radioButtonDouble);
			this.groupBox1.Controls.Add(this.radioButtonSingle);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// comboBoxPithType
			// 
			resources.ApplyResources(this.comboBoxPithType, "comboBoxPithType");
			this.comboBoxPithType.Name = "comboBoxPithType";
			this.comboBoxPithType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxPithType.SelectedIndexChanged += new System.EventHandler(this.comboBoxPithType_SelectedIndexChanged);
			// 
			// radioButtonDouble
			// 
			resources.ApplyResources(this.radioButtonDouble, "radioButtonDouble");
			this.radioButtonDouble.Name = "radioButtonDouble";
			this.radioButtonDouble.UseVisualStyleBackColor = true;
			this.radioButtonDouble.CheckedChanged += new System.EventHandler(this.RadioButtonDouble_CheckedChanged);
			// 
			// radioButtonSingle
			// 
			resources.ApplyResources(this.radioButtonSingle, "radioButtonSingle");
			this.radioButtonSingle.Checked = true;
			this.radioButtonSingle.Name = "radioButtonSingle";
			this.radioButtonSingle.TabStop = true;
			this.radioButtonSingle.UseVisualStyleBackColor = true;
			this.radioButtonSingle.CheckedChanged += new System.EventHandler(this.RadioButtonSingle_CheckedChanged);
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.comboBoxWithHeadlineMaterial);
			this.groupBox2.Controls.Add(this.comboBoxInsulationType);
			this.groupBox2.Controls.Add(this.comboBoxWithHeadlineBoxHeight);
			this.groupBox2.Controls.Add(this.comboBoxWidth);
			this.groupBox2.Controls.Add(this.checkBoxInsulation);
			this.groupBox2.Controls.Add(this.comboBoxInsulationThickness);
			this.groupBox2.Controls.Add(this.comboBoxDepth);
			this.groupBox2.Controls.Add(this.comboBoxHeight);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// comboBoxWithHeadlineMaterial
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineMaterial, "comboBoxWithHeadlineMaterial");
			this.comboBoxWithHeadlineMaterial.Name = "comboBoxWithHeadlineMaterial";
			this.comboBoxWithHeadlineMaterial.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.comboBoxWithHeadlineMaterial.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			this.comboBoxWithHeadlineMaterial.SelectedIndexChanged += new System.EventHandler(this.ComboBoxWithHeadlineMaterial_SelectedIndexChanged);
			// 
			// comboBoxInsulationType
			// 
			resources.ApplyResources(this.comboBoxInsulationType, "comboBoxInsulationType");
			this.comboBoxInsulationType.Name = "comboBoxInsulationType";
			this.comboBoxInsulationType.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// comboBoxWithHeadlineBoxHeight
			// 
			resources.ApplyResources(this.comboBoxWithHeadlineBoxHeight, "comboBoxWithHeadlineBoxHeight");
			this.comboBoxWithHeadlineBoxHeight.Name = "comboBoxWithHeadlineBoxHeight";
			this.comboBoxWithHeadlineBoxHeight.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWithHeadlineBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			this.comboBoxWithHeadlineBoxHeight.ValueChanged += new System.EventHandler(this.ComboBoxWithHeadlineBoxHeight_ValueChanged);
			// 
			// comboBoxWidth
			// 
			resources.ApplyResources(this.comboBoxWidth, "comboBoxWidth");
			this.comboBoxWidth.Name = "comboBoxWidth";
			this.comboBoxWidth.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxWidth.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			this.comboBoxWidth.ValueChanged += new System.EventHandler(this.ComboBoxWidth_ValueChanged);
			// 
			// checkBoxInsulation
			// 
			resources.ApplyResources(this.checkBoxInsulation, "checkBoxInsulation");
			this.checkBoxInsulation.Name = "checkBoxInsulation";
			this.checkBoxInsulation.UseVisualStyleBackColor = true;
			this.checkBoxInsulation.CheckedChanged += new System.EventHandler(this.checkBoxInsulation_CheckedChanged);
			// 
			// comboBoxInsulationThickness
			// 
			resources.ApplyResources(this.comboBoxInsulationThickness, "comboBoxInsulationThickness");
			this.comboBoxInsulationThickness.Name = "comboBoxInsulationThickness";
			this.comboBoxInsulationThickness.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxInsulationThickness.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			// 
			// comboBoxDepth
			// 
			resources.ApplyResources(this.comboBoxDepth, "comboBoxDepth");
			this.comboBoxDepth.Name = "comboBoxDepth";
			this.comboBoxDepth.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxDepth.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			this.comboBoxDepth.ValueChanged += new System.EventHandler(this.ComboBoxDepth_ValueChanged);
			// 
			// comboBoxHeight
			// 
			resources.ApplyResources(this.comboBoxHeight, "comboBoxHeight");
			this.comboBoxHeight.Name = "comboBoxHeight";
			this.comboBoxHeight.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.comboBoxHeight.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			this.comboBoxHeight.ValueChanged += new System.EventHandler(this.ComboBoxHeight_ValueChanged);
			// 
			// labelBox
			// 
			resources.ApplyResources(this.labelBox, "labelBox");
			this.labelBox.Name = "labelBox";
			// 
			// checkBoxBox
			// 
			resources.ApplyResources(this.checkBoxBox, "checkBoxBox");
			this.checkBoxBox.Name = "checkBoxBox";
			this.checkBoxBox.UseVisualStyleBackColor = true;
			this.checkBoxBox.CheckedChanged += new System.EventHandler(this.checkBoxBox_CheckedChanged);
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.labelSurfaceArea);
			this.groupBox4.Controls.Add(this.label);
			this.groupBox4.Controls.Add(this.valueBoxApertureRatio);
			this.groupBox4.Controls.Add(this.checkBoxAirVolume);
			this.groupBox4.Controls.Add(this.valueBoxAirVolume);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// labelSurfaceArea
			// 
			resources.ApplyResources(this.labelSurfaceArea, "labelSurfaceArea");
			this.labelSurfaceArea.Name = "labelSurfaceArea";
			// 
			// label
			// 
			resources.ApplyResources(this.label, "label");
			this.label.Name = "label";
			// 
			// valueBoxApertureRatio
			// 
			resources.ApplyResources(this.valueBoxApertureRatio, "valueBoxApertureRatio");
			this.valueBoxApertureRatio.Name = "valueBoxApertureRatio";
			this.valueBoxApertureRatio.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			this.valueBoxApertureRatio.ValueChanged += new System.EventHandler(this.ValueBoxApertureRatio_ValueChanged);
			// 
			// checkBoxAirVolume
			// 
			resources.ApplyResources(this.checkBoxAirVolume, "checkBoxAirVolume");
			this.checkBoxAirVolume.Name = "checkBoxAirVolume";
			this.checkBoxAirVolume.UseVisualStyleBackColor = true;
			this.checkBoxAirVolume.CheckedChanged += new System.EventHandler(this.CheckBoxAirVolume_CheckedChanged);
			// 
			// valueBoxAirVolume
			// 
			resources.ApplyResources(this.valueBoxAirVolume, "valueBoxAirVolume");
			this.valueBoxAirVolume.Name = "valueBoxAirVolume";
			this.valueBoxAirVolume.ValueType = ValleLia.Forms.Controls.ValueType.Number;
			this.valueBoxAirVolume.ValueChanged += new System.EventHandler(this.ValueBoxAirVolume_ValueChanged);
			// 
			// DuctCtrlPan
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.labelBox);
			this.Controls.Add(this.checkBoxBox);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox3);
			this.Controls.Add(this.groupBox1);
			this.Name = "DuctCtrlPan";
			this.groupBox3.ResumeLayout(false);
			this.framePanel.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox4.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private System.Windows.Forms.RadioButton radioButton0;
		private System.Windows.Forms.RadioButton radioButton1;
		private ValleLia.Forms.Controls.ListBox listBox1;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.GroupBox groupBox1;
		private ValleLia.Forms.Controls.ValueBox comboBoxPithType;
		private System.Windows.Forms.RadioButton radioButtonDouble;
		private System.Windows.Forms.RadioButton radioButtonSingle;
		private System.Windows.Forms.GroupBox groupBox2;
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlineBoxHeight;
		private System.Windows.Forms.CheckBox checkBoxBox;
		private ValleLia.Forms.Controls.ValueBox comboBoxWidth;
		private System.Windows.Forms.CheckBox checkBoxInsulation;
		private ValleLia.Forms.Controls.ValueBox comboBoxInsulationThickness;
		private ValleLia.Forms.Controls.ValueBox comboBoxDepth;
		private ValleLia.Forms.Controls.ValueBox comboBoxHeight;
		private System.Windows.Forms.PictureBox pictureBox1;
		private ValleLia.Forms.Controls.ValueBox comboBoxInsulationType;
		private ValleLia.Forms.Controls.TextBoxWithHeadline textBoxPartsSubSetCode;
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.ValueBox comboBoxWithHeadlineMaterial;
		private System.Windows.Forms.Label labelBox;
		/// <summary>
		/// This and comboBoxFrameCircleHeight are in framePanel only while the circular shape is
		/// chosen. The three rectangular frame boxes are in it only for the rectangle.
		/// </summary>
		private ValleLia.Forms.Controls.ValueBox comboBoxFrameCircleDiameter;
		private ValleLia.Forms.Controls.ValueBox comboBoxFrameCircleHeight;
		private ValleLia.Forms.Controls.ValueBox comboBoxFrameHeight;
		private ValleLia.Forms.Controls.ValueBox comboBoxFrameWidth;
		private ValleLia.Forms.Controls.ValueBox comboBoxFrameDepth;
		private System.Windows.Forms.GroupBox groupBox4;
		private ValleLia.Forms.Controls.ValueBox valueBoxApertureRatio;
		private System.Windows.Forms.CheckBox checkBoxAirVolume;
		private ValleLia.Forms.Controls.ValueBox valueBoxAirVolume;
		private System.Windows.Forms.Panel framePanel;
		private System.Windows.Forms.Label label;
		private System.Windows.Forms.Label labelSurfaceArea;

		#endregion

		#region フィールド
		/// <summary>
		/// Disposed in disposeMethod when not null.
		/// </summary>
		System.ComponentModel.IContainer components;
		/// <summary>
		/// The remembered sub-set code for the rectangular shape (radioButton0). subSetCodeCP below
		/// holds the one for the circular shape. Both start null in the constructor.
		/// </summary>
		private String subSetCodeEP;
		private String subSetCodeCP;
		/// <summary>
		/// The shape last shown: -1 for none, 0 for rectangle, 1 for circle.
		/// radioButton_CheckedChanged uses it to decide which slot receives the edited code.
		/// </summary>
		private int radioButtonSelectIndex;
		/// <summary>
		/// The caller key set by AcquireParameters. It is the base for PreviousKeyEachItem.
		/// </summary>
		private String previousKey;
		/// <summary>
		/// While this is true, the value handlers that check it skip storing per-item values.
		/// listBox1_SelectedIndexChanged restores it only if it was false before.
		/// </summary>
		private bool skipEvent;
		#endregion
	}
}
