/*
 * A Windows Forms dialog for managing a list of named automatic connection settings, each for
 * either refrigerant or drain piping. Picking a name fills the tabs from that record through
 * SetTabControl. Leaving a record, creating, copying, switching its purpose or pressing OK writes
 * the on-screen values back through GetTabControl and stores them as per-purpose defaults through
 * DataUpdateParameters. New records take those stored defaults through DataAcquireParameters. The
 * isInit flag and the SelectIndex field decide which record, if any,
 * nameComboBox_SelectedIndexChanged saves before it loads the new selection. Up to ten floor
 * heights are kept as a history in the application parameters.
 */
using System;
using ValleLia.Tools;
using ValleLia.Databases;
using System.Collections.Generic;
using System.Windows.Forms;
using AutomaticConnectionData = ValleLia.Tools.AutomaticConnectionRefrigerantOrDrainSetting;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// Modal form; the caller must assign AutomaticConnectionSettings, and can set SelectIndex,
	/// before the form loads, because the Load handler reads both.
	/// </summary>
	public class AutomaticConnectionSettingDlg : Form
	{
		/// <summary>
		/// The four arguments only supply lists for the layer and material choices; the settings
		/// records themselves come in through the public fields. The order matters: the fields must
		/// be assigned before SetPartsSubSetComboBox, which reads partsSubSetInfos and
		/// partsSubSetOrder.
		/// </summary>
		public AutomaticConnectionSettingDlg(LayerCreateItems layers, ValleLia.Tools.PurposeInfos purposes, ValleLia.Tools.PartsSubSetInfos partsSubSets, ValleLia.Tools.PartsSubSetOrder partsOrder)
		{
			InitializeComponent();
			// Controls must exist before the font setup and the item filling below can touch them.
			Application.DpiHelper.SetupDefaultFont(this);

			// Stays false until Load finishes, so any selection change fired while building the
			// form does not try to save a record that is not yet shown.
			isInit = false;

			this.layerCreateItems = layers;
			this.purposeInfos = purposes;
			this.partsSubSetInfos = partsSubSets;
			this.partsSubSetOrder = partsOrder;

			label13.Text = "空调－配管";

			// Index 0 maps to HeightBaseTypes.CeilingBase and index 1 to FloorBase in both
			// SetTabControl and GetTabControl, so this item order must not change.
			heightBaseComboBox.Items.Add("吊顶");
			heightBaseComboBox.Items.Add("板");

			// Fixed text shown instead of the material tree in refrigerant mode; SubSetName
			// returns it as is in that mode.
			partsSubSetRefrigerantPipeTextBox.Text = "自动（接口材质）";

			// ドレン管の傾斜リスト作製
			var slopeValueList = Application.ValueLists["Slope"];
			// Copies the shared slope list into a new list, leaving out the entries whose value is
			// "0" or "1", so the tilt choices offer only the remaining slopes.
			var t = new ValueList();
			foreach (var item in slopeValueList) {
				if (item.Value == "0" || item.Value == "1") continue;
				t.Add(item.Name, item.Value);
			}
			this.tiltComboBox.Items.AddRange(t.GetValueArray());

			// これ以下新規
			this.drainHeightComboBoxWithHeadline.Items.Add("从接口");
			// Index 0 means the drain height is measured from the connection and index 1 from the
			// ceiling; SetPictureBoxImage, GetTabControl and the SelectedIndexChanged handler all
			// rely on this order.
			this.drainHeightComboBoxWithHeadline.Items.Add("从吊顶面");
			this.drainPictureBox.Image = Application.OtherImages.get_LanguageImage("AutomaticConnectionSetting_DrainUp");

			// Builds the material tree once here; SetSubsetName later only selects a path in it.
			SetPartsSubSetComboBox();

			// 床高さ履歴
			heightComboBox.Items.Clear();
			// Reads the history keys with suffixes 0 through 9, skipping any that are missing, so
			// the list can hold fewer than ten entries. buttonOK_Click writes the same keys back.
			for(var i = 0; i < 10; i++) {
				var key = "CmdPanel.Facility.AutomaticConnectionSettingDlg.FloorHeight." + i;
				if (Application.Parameters.ContainsKey(key)) {
					heightComboBox.Items.Add(Application.Parameters.GetDouble(key, 0));
				}
			}

		}

		/// <summary>
		/// Layer creation sets; SetLayerComboBox reads the item at its SelectedIndex.
		/// </summary>
		private ValleLia.Tools.LayerCreateItems layerCreateItems;	// レイヤ作製設定
		private ValleLia.Tools.PurposeInfos purposeInfos;	// レイヤ用途
		private ValleLia.Tools.PartsSubSetInfos partsSubSetInfos; // 部品中分類リスト
		private ValleLia.Tools.PartsSubSetOrder partsSubSetOrder;	// " 順序"
		/// <summary>
		/// Save guard for nameComboBox_SelectedIndexChanged: when true, the record at SelectIndex
		/// gets the current screen values before the new selection is shown. It is cleared around
		/// selections made in code after the list has changed.
		/// </summary>
		private bool isInit;
		/// <summary>
		/// The records edited in place; nameComboBox items are kept in the same order, so one index
		/// addresses both.
		/// </summary>
		public ValleLia.Tools.AutomaticConnectionSettings AutomaticConnectionSettings;
		/// <summary>
		/// Index of the record whose values are on screen. It picks the first selection at load, is
		/// updated on every selection and on OK, and tells the caller which record was chosen.
		/// </summary>
		public int SelectIndex;

		/// <summary>
		/// Material name of the connecting pipe: the fixed text while the refrigerant text box is
		/// shown, otherwise the Name of the selected tree entry, or an empty string when nothing is
		/// selected.
		/// </summary>
		public string SubSetName		// 資材(接続管)
		{
			get
			{
				if (this.partsSubSetRefrigerantPipeTextBox.Visible) {
					return this.partsSubSetRefrigerantPipeTextBox.Text;
				}

				// コンボボックスから
				var partSubSetInfo = this.partsSubSetComboBoxWithHeadline.SelectedObject as PartsSubSetInfo;
				if (partSubSetInfo != null) return partSubSetInfo.Name;
				return "";
			}
		}

		// タブ更新
		private void SetTabControl(AutomaticConnectionData automaticConnectionData)
		{
			// 種類、用途
			this.SetLayerComboBox(automaticConnectionData);		// 図面・データベース共通
			// Pushes one record into all tabs. The layer list is rebuilt first because it depends
			// on the record's purpose. Single and double, and floor height and offset, are radio
			// pairs, so each pair is set from one flag and its negation.
			this.singleRadioButton.Checked = automaticConnectionData.IsSingle;
			this.doubleRadioButton.Checked = !automaticConnectionData.IsSingle;
			this.heightRadioButton1.Checked = automaticConnectionData.IsFloorHeight;
			this.heightRadioButton2.Checked = !automaticConnectionData.IsFloorHeight;
			if (automaticConnectionData.HeightBaseType == AutomaticConnectionData.HeightBaseTypes.CeilingBase) {
				this.heightBaseComboBox.SelectedIndex = 0;
			} else {
				this.heightBaseComboBox.SelectedIndex = 1;
			}
			// heightComboBox is also the floor height history box; setting ValueDouble shows the
			// value without adding it to the history.
			this.heightComboBox.ValueDouble = automaticConnectionData.FloorHeight;
			this.heightTextBoxWithHeadline2.ValueDouble = automaticConnectionData.OffSetHeight;
			this.roomUnitCheckBox.Checked = automaticConnectionData.IsRoomUnit;
			// Refrigerant mode keeps only the first tab. Drain mode puts the two drain tabs back.
			// The rest of the class treats TabCount > 1 as "drain mode".
			if (automaticConnectionData.IsRefrigerantPurpose) {
				// 冷媒
				if (tabControl1.TabCount > 1) {
					while (tabControl1.TabCount > 1) tabControl1.TabPages.RemoveAt(1);
				}
				// The two material controls share the same place; exactly one is visible, and
				// SubSetName reads whichever is shown.
				partsSubSetRefrigerantPipeTextBox.Visible = true;
				partsSubSetComboBoxWithHeadline.Visible = false;
			} else {
				// ドレン管
				if (tabControl1.TabCount < 2) {
					// Re-adding is possible because tabPage2 and tabPage3 are still held in fields
					// after they were removed.
					tabControl1.TabPages.Add(this.tabPage2);
					tabControl1.TabPages.Add(this.tabPage3);
				}
				partsSubSetRefrigerantPipeTextBox.Visible = false;
				partsSubSetComboBoxWithHeadline.Visible = true;

				// 接続管の資材(分類)
				SetSubsetName(automaticConnectionData.MaterialName);

				// これ以下新規
				this.drainCheckBox.Checked = automaticConnectionData.IsDrainUp;
				// The text box is first loaded with the height of the other reference. The index
				// change below then runs drainHeightComboBoxWithHeadline_SelectedIndexChanged,
				// which stores the text back into that same field and shows the matching one.
				// Example: IsDrainUpFromCeiling true, FromConnection 200, FromCeiling 400: box
				// gets 200, index 1 stores 200 into FromConnection and shows 400.
				if(automaticConnectionData.IsDrainUpFromCeiling) {
					this.drainHeightTextBoxWithHeadline.ValueDouble = automaticConnectionData.DrainHeightFromConnection;
				} else {
					this.drainHeightTextBoxWithHeadline.ValueDouble = automaticConnectionData.DrainHeightFromCeiling;
				}
				// Resetting to -1 first makes sure the following assignment raises
				// SelectedIndexChanged even when the index is already the same. With -1 the
				// handler only refreshes the picture.
				this.drainHeightComboBoxWithHeadline.SelectedIndex = -1;
				var index = (automaticConnectionData.IsDrainUpFromCeiling ? 1 : 0);
				this.drainHeightComboBoxWithHeadline.SelectedIndex = index;
				this.drainLengthTextBoxWithHeadline1.ValueDouble = automaticConnectionData.DrainLength1;
				this.drainLengthTextBoxWithHeadline2.ValueDouble = automaticConnectionData.DrainLength2;
				this.useDrainHoseCheckBox.Checked = automaticConnectionData.UseDrainHose;
				// ここまで新規


				// 勾配
				this.tiltCheckBox.Checked = automaticConnectionData.IsTilt;
				// GradientValue is stored as a ratio and shown as a fraction. Example: 0.01 gives
				// 100, so the text is "1/100".
				double value = 1.0 / automaticConnectionData.GradientValue;
				this.tiltComboBox.Text = "1/" + value;
				this.tiltRadioButton1.Checked = !automaticConnectionData.IsTiltBaseShaft;
				this.tiltRadioButton2.Checked = automaticConnectionData.IsTiltBaseShaft;

				// Called after the drain hose box and height reference are set, because the image
				// depends on both.
				SetPictureBoxImage();
			}
			// Applies the enabled states for the values just loaded; the OK button is handled by
			// the caller.
			this.SetEnabled();
		}

		// HTML説明書での画像変更を作って欲しいということでドレンアップのみ修正
		// でも吹き出しはドレンアップ無しなのでHTML説明書はドレンアップなししかない。
		private void SetPictureBoxImage()
		{
			//画像変更
			if (this.useDrainHoseCheckBox.Checked) {
				// ドレンホースを使用する ドレンホースを使用する場合は垂直にするとの記述はとりあえず無視。
				if (this.drainHeightComboBoxWithHeadline.SelectedIndex == 0) {
					this.drainPictureBox.Image = Application.OtherImages.get_LanguageImage("AutomaticConnectionSetting_DrainUp");
				} else {
					this.drainPictureBox.Image = Application.OtherImages.get_LanguageImage("AutomaticConnectionSetting_DrainUpCeiling");
				}
			} else {
				// ドレンホースを使用しない。|| ドレンアップなし。
				if (this.drainHeightComboBoxWithHeadline.SelectedIndex == 0) {
					this.drainPictureBox.Image = Application.OtherImages.get_LanguageImage("AutomaticConnectionSetting_Up");
				} else {
					this.drainPictureBox.Image = Application.OtherImages.get_LanguageImage("AutomaticConnectionSetting_UpCeiling");
				}
			}
		}

		// タブ取得
		private void GetTabControl(AutomaticConnectionData automaticConnectionData)
		{
			// 種類、用途
			automaticConnectionData.LayerName = layerComboBoxWithHeadline.Text;	// 図面・データベース共通
			// Layer name is taken for both purposes, but SystemPurpose is changed only for drain
			// records and only when a LayerInfo is selected. Otherwise the previous value stays.
			if (!automaticConnectionData.IsRefrigerantPurpose) {
				// 図面では取得レイヤ内に冷温水と冷媒の両レイヤがあるので分類用レイヤリストから取得する
				var layer = layerComboBoxWithHeadline.SelectedItem as LayerInfo;
				if (layer != null) {
					automaticConnectionData.SystemPurpose = purposeInfos.GetPurposeType(layer.PurposeName);
				}
			}

			// The partner radio buttons are not read, because each pair was set as value and
			// negation.
			automaticConnectionData.IsSingle = singleRadioButton.Checked;
			automaticConnectionData.IsFloorHeight = heightRadioButton1.Checked;
			// Any index other than 0 is saved as FloorBase, including -1.
			if (heightBaseComboBox.SelectedIndex == 0) {
				automaticConnectionData.HeightBaseType = AutomaticConnectionData.HeightBaseTypes.CeilingBase;
			} else {
				automaticConnectionData.HeightBaseType = AutomaticConnectionData.HeightBaseTypes.FloorBase;
			}
			automaticConnectionData.FloorHeight = heightComboBox.ValueDouble;
			automaticConnectionData.OffSetHeight = heightTextBoxWithHeadline2.ValueDouble;
			automaticConnectionData.IsRoomUnit = roomUnitCheckBox.Checked;
			if (!automaticConnectionData.IsRefrigerantPurpose) {

				// 接続管の資材(分類)
				automaticConnectionData.MaterialName = "";

				// Reset to empty first, so a missing tree selection saves an empty material name
				// instead of keeping the old one.
				var partSubSetInfo = partsSubSetComboBoxWithHeadline.SelectedObject as PartsSubSetInfo;
				if (partSubSetInfo != null) {
					automaticConnectionData.MaterialName = partSubSetInfo.Name;
				}

				// これ以下新規
				automaticConnectionData.IsDrainUp = drainCheckBox.Checked;
				// Only the field for the current reference gets the text box value; the other
				// field keeps the value the index-change handler last stored in it. Index -1 falls
				// into the connection branch.
				if(this.drainHeightComboBoxWithHeadline.SelectedIndex == 1) {
					// 天井から選択されているとき。
					automaticConnectionData.DrainHeightFromCeiling = this.drainHeightTextBoxWithHeadline.ValueDouble;
				} else {
					// 配管から選択されているとき
					automaticConnectionData.DrainHeightFromConnection = this.drainHeightTextBoxWithHeadline.ValueDouble;
				}

				// Lengths are stored as entered; GetOKEnabled is what requires them to be above
				// zero.
				automaticConnectionData.DrainLength1 = this.drainLengthTextBoxWithHeadline1.ValueDouble;
				automaticConnectionData.DrainLength2 = this.drainLengthTextBoxWithHeadline2.ValueDouble;
				// どちらに入力されていても、どちらのindexには入るようにする。
				// こうしないと色々なところでtextboxを更新した時だけ書かれていて。
				// indexが書かれていないところがでてくる。
				automaticConnectionData.IsDrainUpFromCeiling = (this.drainHeightComboBoxWithHeadline.SelectedIndex != 0) ? true : false;
				automaticConnectionData.UseDrainHose = this.useDrainHoseCheckBox.Checked;
				// ここまで新規

				// 勾配
				automaticConnectionData.IsTilt = tiltCheckBox.Checked;
				// The fraction text shown in the combo box is converted back into the stored
				// gradient number.
				automaticConnectionData.GradientValue = ValleLia.Math.StringConvert.Calculate(tiltComboBox.Text);
				automaticConnectionData.IsTiltBaseShaft = tiltRadioButton2.Checked;
			}

			// 床高さ履歴
			this.AddFloorHeightHistory(automaticConnectionData.FloorHeight);
		}


		// パラメータ取得
		private void DataAcquireParameters(AutomaticConnectionData automaticConnectionData)
		{
			// Loads the last values saved for the record's purpose, or the fixed defaults given
			// here, into a record. Refrigerant records get only the shared fields and an empty
			// material name. The drain fields are read only for drain records.
			if (automaticConnectionData.IsRefrigerantPurpose) {
				// 冷媒
				// 種類、用途
				automaticConnectionData.LayerName = Application.Parameters.GetString("AutomaticConnection.Refrigerant.LayerName", "冷媒");
				automaticConnectionData.MaterialName = "";
				automaticConnectionData.IsSingle = Application.Parameters.GetBoolean("AutomaticConnection.Refrigerant.IsSingle", false);
				automaticConnectionData.IsFloorHeight = Application.Parameters.GetBoolean("AutomaticConnection.Refrigerant.IsFloorHeight", true);
				// The enum is read back from the integer that DataUpdateParameters stores.
				automaticConnectionData.HeightBaseType = Application.Parameters.GetEnum<AutomaticConnectionData.HeightBaseTypes>("AutomaticConnection.Refrigerant.HeightBaseType", AutomaticConnectionData.HeightBaseTypes.CeilingBase);
				automaticConnectionData.FloorHeight = Application.Parameters.GetDouble("AutomaticConnection.Refrigerant.FloorHeight", 3000);
				automaticConnectionData.OffSetHeight = Application.Parameters.GetDouble("AutomaticConnection.Refrigerant.OffSetHeight", 0);
				automaticConnectionData.IsRoomUnit = Application.Parameters.GetBoolean("AutomaticConnection.Refrigerant.IsRoomUnit", true);
			} else {
				// ドレン管
				// 種類、用途
				automaticConnectionData.LayerName = Application.Parameters.GetString("AutomaticConnection.DrainAir.LayerName", "凝结水(空调)");
				automaticConnectionData.MaterialName = Application.Parameters.GetString("AutomaticConnection.DrainAir.MaterialName", "镀锌钢管＋螺纹/排水螺纹");
				automaticConnectionData.IsSingle = Application.Parameters.GetBoolean("AutomaticConnection.DrainAir.IsSingle", false);
				automaticConnectionData.IsFloorHeight = Application.Parameters.GetBoolean("AutomaticConnection.DrainAir.IsFloorHeight", true);
				automaticConnectionData.HeightBaseType = Application.Parameters.GetEnum<AutomaticConnectionData.HeightBaseTypes>("AutomaticConnection.DrainAir.HeightBaseType", AutomaticConnectionData.HeightBaseTypes.CeilingBase);
				// The refrigerant and drain defaults differ for floor height (3000 and 3500) but
				// not for offset (0).
				automaticConnectionData.FloorHeight = Application.Parameters.GetDouble("AutomaticConnection.DrainAir.FloorHeight", 3500);
				automaticConnectionData.OffSetHeight = Application.Parameters.GetDouble("AutomaticConnection.DrainAir.OffSetHeight", 0);
				automaticConnectionData.IsRoomUnit = Application.Parameters.GetBoolean("AutomaticConnection.DrainAir.IsRoomUnit", true);

				// これ以下新規
				automaticConnectionData.IsDrainUp = Application.Parameters.GetBoolean("AutomaticConnection.DrainAir.IsDrainUp", true);
				automaticConnectionData.DrainLength1 = Application.Parameters.GetDouble("AutomaticConnection.DrainAir.DrainLength1", 200);
				automaticConnectionData.DrainLength2 = Application.Parameters.GetDouble("AutomaticConnection.DrainAir.DrainLength2", 200);
				automaticConnectionData.DrainHeightFromConnection = Application.Parameters.GetDouble("AutomaticConnection.DrainAir.DrainHeightFromConnection", 200);
				automaticConnectionData.DrainHeightFromCeiling = Application.Parameters.GetDouble("AutomaticConnection.DrainAir.DrainHeightFromCeiling", 400);
				automaticConnectionData.IsDrainUpFromCeiling = Application.Parameters.GetBoolean("AutomaticConnection.DrainAir.IsDrainUpFromCeiling", false);
				automaticConnectionData.UseDrainHose = Application.Parameters.GetBoolean("AutomaticConnection.DrainAir.UseDrainHose", false);
				// ここまで新規
				automaticConnectionData.IsTilt = Application.Parameters.GetBoolean("AutomaticConnection.DrainAir.IsTilt", true);
				// Default ratio 0.01, which SetTabControl shows as "1/100".
				automaticConnectionData.GradientValue = Application.Parameters.GetDouble("AutomaticConnection.DrainAir.GradientValue", 0.01);
				automaticConnectionData.IsTiltBaseShaft = Application.Parameters.GetBoolean("AutomaticConnection.DrainAir.IsTiltBaseShaft", false);
			}
		}


		// パラメータ更新
		private void DataUpdateParameters(AutomaticConnectionData automaticConnectionData)
		{
			// Stores a record's values as the defaults for its purpose, under the same keys
			// DataAcquireParameters reads. It is called before a new record is created or copied,
			// so the new one starts from what was just on screen.
			if (automaticConnectionData.IsRefrigerantPurpose) {
				// 冷媒
				// 種類、用途
				Application.Parameters.set_String("AutomaticConnection.Refrigerant.LayerName", automaticConnectionData.LayerName);
				Application.Parameters.set_Boolean("AutomaticConnection.Refrigerant.IsSingle", automaticConnectionData.IsSingle);
				Application.Parameters.set_Boolean("AutomaticConnection.Refrigerant.IsFloorHeight", automaticConnectionData.IsFloorHeight);
				// Saved as an integer; the reading side turns it back into the enum with GetEnum.
				Application.Parameters.set_Int32("AutomaticConnection.Refrigerant.HeightBaseType", (int)automaticConnectionData.HeightBaseType);
				Application.Parameters.set_Double("AutomaticConnection.Refrigerant.FloorHeight", automaticConnectionData.FloorHeight);
				Application.Parameters.set_Double("AutomaticConnection.Refrigerant.OffSetHeight", automaticConnectionData.OffSetHeight);
				Application.Parameters.set_Boolean("AutomaticConnection.Refrigerant.IsRoomUnit", automaticConnectionData.IsRoomUnit);
			} else {
				// ドレン管
				// 種類、用途
				Application.Parameters.set_String("AutomaticConnection.DrainAir.LayerName", automaticConnectionData.LayerName);
				// Only drain settings store a material name; refrigerant records always get an
				// empty one when loaded.
				Application.Parameters.set_String("AutomaticConnection.DrainAir.MaterialName", automaticConnectionData.MaterialName);
				Application.Parameters.set_Boolean("AutomaticConnection.DrainAir.IsSingle", automaticConnectionData.IsSingle);
				Application.Parameters.set_Boolean("AutomaticConnection.DrainAir.IsFloorHeight", automaticConnectionData.IsFloorHeight);
				Application.Parameters.set_Int32("AutomaticConnection.DrainAir.HeightBaseType", (int)automaticConnectionData.HeightBaseType);
				Application.Parameters.set_Double("AutomaticConnection.DrainAir.FloorHeight", automaticConnectionData.FloorHeight);
				Application.Parameters.set_Double("AutomaticConnection.DrainAir.OffSetHeight", automaticConnectionData.OffSetHeight);
				Application.Parameters.set_Boolean("AutomaticConnection.DrainAir.IsRoomUnit", automaticConnectionData.IsRoomUnit);
				// これ以下新規
				Application.Parameters.set_Boolean("AutomaticConnection.DrainAir.IsDrainUp", automaticConnectionData.IsDrainUp);
				Application.Parameters.set_Double("AutomaticConnection.DrainAir.DrainLength1", automaticConnectionData.DrainLength1);
				Application.Parameters.set_Double("AutomaticConnection.DrainAir.DrainLength2", automaticConnectionData.DrainLength2);
				// Both heights are kept, so switching the reference later can restore either one.
				Application.Parameters.set_Double("AutomaticConnection.DrainAir.DrainHeightFromConnection", automaticConnectionData.DrainHeightFromConnection);
				Application.Parameters.set_Double("AutomaticConnection.DrainAir.DrainHeightFromCeiling", automaticConnectionData.DrainHeightFromCeiling);
				Application.Parameters.set_Boolean("AutomaticConnection.DrainAir.IsDrainUpFromCeiling", automaticConnectionData.IsDrainUpFromCeiling);
				Application.Parameters.set_Boolean("AutomaticConnection.DrainAir.UseDrainHose", automaticConnectionData.UseDrainHose);
				// ここまで新規
				Application.Parameters.set_Boolean("AutomaticConnection.DrainAir.IsTilt", automaticConnectionData.IsTilt);
				Application.Parameters.set_Double("AutomaticConnection.DrainAir.GradientValue", automaticConnectionData.GradientValue);
				Application.Parameters.set_Boolean("AutomaticConnection.DrainAir.IsTiltBaseShaft", automaticConnectionData.IsTiltBaseShaft);
			}
		}


		// 床高さ履歴
		private void AddFloorHeightHistory(double height)
		{
			// 床高さ履歴
			if (!heightComboBox.Items.Contains(height)) {
				// A new value goes to the top, and items from index 10 on are dropped, so the box
				// holds at most ten heights. A value already in the list is not moved, only
				// selected below.
				heightComboBox.Items.Insert(0, height);
				if (heightComboBox.Items.Count > 10) {
					while (heightComboBox.Items.Count > 10) heightComboBox.Items.RemoveAt(10);
				}
			}
			// 床高さ履歴 値を設定する場合
			heightComboBox.ValueDouble = height;
		}


		// タブ編集切り替え
		private void SetEnabled(bool okButton)
		{
			// 床高さ吊天井高さ切替
			this.heightComboBox.Enabled = this.heightRadioButton1.Checked;
			this.heightBaseComboBox.Enabled = this.heightRadioButton2.Checked;
			this.heightTextBoxWithHeadline2.Enabled = this.heightRadioButton2.Checked;
			// The drain and tilt controls exist only in drain mode, shown by the extra tabs.
			if (this.tabControl1.TabCount > 1) {
				// これ以下新規
				drainHeightComboBoxWithHeadline.Enabled = this.drainCheckBox.Checked;
				this.useDrainHoseCheckBox.Enabled = this.drainCheckBox.Checked;
				//ドレン管の上り配管の高さ
				this.drainHeightTextBoxWithHeadline.Enabled = this.drainCheckBox.Checked;
				//ドレン管の上り配管の長さ
				this.drainLengthTextBoxWithHeadline1.Enabled = this.drainCheckBox.Checked;
				//ドレン管の上り配管の長さ
				this.drainLengthTextBoxWithHeadline2.Enabled = this.drainCheckBox.Checked;
				// ここまで新規
				this.tiltComboBox.Enabled = this.tiltCheckBox.Checked;
				this.label7.Enabled = this.tiltCheckBox.Checked;
				this.tiltRadioButton1.Enabled = this.tiltCheckBox.Checked;
				this.tiltRadioButton2.Enabled = this.tiltCheckBox.Checked;
			}
			if (okButton) this.buttonOK.Enabled = this.GetOKEnabled();
		}

		// タブ編集切り替え
		private void SetEnabled()
		{
			// Overload used where the OK state does not depend on the change, such as the height
			// radio buttons and the tilt box.
			SetEnabled(false);
		}

		// タブチェック
		private bool GetOKEnabled()
		{
			// レイヤー絶対条件
			if (this.layerComboBoxWithHeadline.SelectedIndex < 0) return false;
			if (this.tabControl1.TabCount > 1 && this.drainCheckBox.Checked) {
				// ドレン高さ
				if (this.drainHeightTextBoxWithHeadline.ValueDouble == 0) return false;
				// ドレン長さ
				if (this.drainLengthTextBoxWithHeadline1.ValueDouble <= 0) return false;
				if (this.drainLengthTextBoxWithHeadline2.ValueDouble <= 0) return false;
			}
			return true;
		}
		// 用途レイヤコンボボックス
		private void SetLayerComboBox(AutomaticConnectionData automaticConnectionData)
		{
			// Rebuilds the layer list from scratch, keeping only layers of the piping division
			// whose purpose matches the record: refrigerant layers for refrigerant records, all
			// others for drain records.
			bool refrigerant = automaticConnectionData.IsRefrigerantPurpose;
			string layerName = automaticConnectionData.LayerName;

			layerComboBoxWithHeadline.Items.Clear();
			layerComboBoxWithHeadline.Colors = null;

			// Indexing by SelectedIndex assumes a valid index; the null check covers only an empty
			// slot.
			var createItem = this.layerCreateItems.Items[this.layerCreateItems.SelectedIndex];	// 必ずある
			if (createItem != null) {
				// Stays -1 unless the record's layer name is found; on a match the record's
				// SystemPurpose is also updated to that layer's purpose.
				var index = -1;
				foreach (var layerInfo in createItem.LayerInfos.Infos.Values) {
					if (layerInfo.Division != "空調－配管") continue;
					var purpose = this.purposeInfos.GetPurposeType(layerInfo.PurposeName);
					if (refrigerant != (purpose == "冷媒")) continue;
					this.layerComboBoxWithHeadline.Items.Add(layerInfo);
					if (layerInfo.Name == layerName) {
						automaticConnectionData.SystemPurpose = purpose;
						index = this.layerComboBoxWithHeadline.Items.Count - 1;
					}
				}

				// 1つも見つからなかったら何もしない
				if (layerComboBoxWithHeadline.Items.Count > 0) {
					// 表示色の更新
					layerComboBoxWithHeadline.Colors = new System.Drawing.Color[layerComboBoxWithHeadline.Items.Count];
					for (int i = 0; i < layerComboBoxWithHeadline.Items.Count; i++) {
						LayerInfo li = layerComboBoxWithHeadline.Items[i] as LayerInfo;
						layerComboBoxWithHeadline.Colors[i] = Application.Colors[(int)li.PenColor].Color;
					}
					// If the stored layer name was not found, the first layer is selected, so a
					// list with items always has a selection.
					index = (index >= 0) ? index : 0;
					this.layerComboBoxWithHeadline.SelectedIndex = index;
				}
			}
		}

		// 部品中分類コンボリストボックス更新
		private void SetPartsSubSetComboBox()
		{
			// Collects pipe material subsets that are not electric into a dictionary keyed by each
			// one's subset key, which the tree combo box shows as paths.
			PartsSheets partSheets = new PartsSheets();
			var parameters = new Dictionary<string, object>();
			// The first pass walks the keys in the given order; the second adds any keys the order
			// list did not cover. The checks before adding use the info key, but storage uses the
			// subset key, so a later entry with the same subset key replaces an earlier one.
			for (int i = 0; i < partsSubSetOrder.Count; i++) {
				var key = partsSubSetOrder[i];
				if (partsSubSetInfos.Infos.ContainsKey(key)) {
					var partSubSetInfo = partsSubSetInfos.Infos[key];
					PartsSubSetFunctions.SetDefaultFolderAndSizeCategory(partSubSetInfo, partSheets);
					if (partSubSetInfo != null && !parameters.ContainsKey(key) && PartsSubSetFunctions.IsPipe(partSubSetInfo, partSheets) && !PartsSubSetFunctions.IsElectric(partSubSetInfo, partSheets)) {
						var subsetKey = PartsSubSetFunctions.GetSubsetKey(partSubSetInfo, partSheets);
						parameters[subsetKey] = partSubSetInfo;
					}
				}
			}
			foreach (var key in partsSubSetInfos.Infos.Keys) {
				if (!parameters.ContainsKey(key)) {
					var partSubSetInfo = partsSubSetInfos.Infos[key];
					PartsSubSetFunctions.SetDefaultFolderAndSizeCategory(partSubSetInfo, partSheets);
					if (partSubSetInfo != null && PartsSubSetFunctions.IsPipe(partSubSetInfo, partSheets) && !PartsSubSetFunctions.IsElectric(partSubSetInfo, partSheets)) {
						var subsetKey = PartsSubSetFunctions.GetSubsetKey(partSubSetInfo, partSheets);
						parameters[subsetKey] = partSubSetInfo;
					}
				}
			}

			// Sorting is done by the sorter built from the same order list, not by the
			// dictionary's insertion order.
			partsSubSetComboBoxWithHeadline.TreeViewNodeSorter = new ValleLia.Entities.Facility.PartsSubSet.TreeComboBoxSorter(partsSubSetOrder);
			partsSubSetComboBoxWithHeadline.Items = parameters;
		}

		// 自動接続設定内の部品中分類選択
		private void SetSubsetName(string subsetName)
		{
			// Finds the first tree path whose last backslash segment equals the name, so
			// "Group\\Pipe" matches "Pipe". An empty name or no match selects the first path
			// instead.
			if (!string.IsNullOrEmpty(subsetName)) {
				foreach (var key in ((Dictionary<string, object>)this.partsSubSetComboBoxWithHeadline.Items).Keys) {
					if (subsetName == key.Split('\\')[key.Split('\\').Length - 1]) {
						this.partsSubSetComboBoxWithHeadline.SelectedPath = key;
						return;
					}
				}
			}
			this.partsSubSetComboBoxWithHeadline.SelectFirstPath();
		}



		/// <summary>
		/// Fills the name list in the same order as the records, then selects SelectIndex if it is
		/// valid.
		/// </summary>
		private void AutomaticConnectionSettingDlg_Load(object sender, EventArgs e)
		{
			// 設定リスト一覧更新
			for (int i = 0; i < AutomaticConnectionSettings.Count; i++) {
				var key = AutomaticConnectionSettings[i];
				nameComboBox.Items.Add(key.SettingName);
			}
			int index = this.SelectIndex;
			if (index < nameComboBox.Items.Count && index >= 0) {
				nameComboBox.SelectedIndex = index;
			} else {
				// With no valid index nothing is selected, so the handler is called directly to
				// set the enabled states. With an empty list this disables the editing controls.
				// isInit is still false, so nothing is saved.
				nameComboBox_SelectedIndexChanged(null, null);
			}
			// From here on, each change of selection saves the record that was shown before.
			isInit = true;
		}

		// 新規
		private void buttonFileNew_Click(object sender, EventArgs e)
		{
			// The dialog is given the existing names, which it can use to refuse a duplicate.
			NameAndCommentDlg dlg = new NameAndCommentDlg(this.AutomaticConnectionSettings.GetSettingNames());

			if (DialogResult.OK == dlg.ShowDialog()) {
				// 現状を保存
				var d = this.AutomaticConnectionSettings[SelectIndex] as AutomaticConnectionData;
				// The on-screen values are saved to the current record and to the stored defaults
				// before the new record reads those defaults in DataAcquireParameters.
				if (d != null) {
					GetTabControl(d);
					DataUpdateParameters(d);
				}
				// 新規追加
				var nextItem = AutomaticConnectionSetting.Create(dlg.IsRefrigerantPurpose ? AutomaticConnectionSettingType.Refrigerant : AutomaticConnectionSettingType.Drain) as AutomaticConnectionData;
				nextItem.SettingName = dlg.FileName;
				nextItem.Comment = dlg.Comment;
				DataAcquireParameters(nextItem);
				this.AutomaticConnectionSettings.Add(nextItem);
				// The current record was already saved above, so the save in the selection handler
				// is turned off while the new item is selected.
				isInit = false;
				nameComboBox.SelectedIndex = nameComboBox.Items.Add(nextItem.SettingName);
				isInit = true;
			}
		}

		// 編集
		private void buttonFileEdit_Click(object sender, EventArgs e)
		{
			int index = this.nameComboBox.SelectedIndex;
			if (index >= 0) {
				var names = this.AutomaticConnectionSettings.GetSettingNames();
				// The record's own name is removed from the list so that keeping it unchanged is
				// not treated as a duplicate.
				names.Remove(this.AutomaticConnectionSettings[index].SettingName);
				NameAndCommentDlg dlg = new NameAndCommentDlg(names);
				dlg.FileName = this.AutomaticConnectionSettings[index].SettingName;
				dlg.Comment = this.AutomaticConnectionSettings[index].Comment;
				dlg.PurposeName = this.label11.Text;
				// When this debug option is on, label11 also shows "/" and the system purpose (see
				// nameComboBox_SelectedIndexChanged), so only the part before the slash goes to
				// the dialog.
				if (Application.get_Debug("自動接続のシステム用途表示")) {
					var j = this.label11.Text.IndexOf("/");
					if (j > 0) {
						dlg.PurposeName = this.label11.Text.Substring(0, j);
					}
				}
				if (DialogResult.OK == dlg.ShowDialog()) {
					var data = this.AutomaticConnectionSettings[index] as AutomaticConnectionData;
					if (data != null) {
						data.SettingName = dlg.FileName;
						this.nameComboBox.Items[index] = dlg.FileName;
						data.Comment = dlg.Comment;
						this.labelComment.Text = dlg.Comment;
						// Switching purpose saves the current values under the old purpose's
						// defaults, flips the flag, then reloads the record from the new purpose's
						// defaults and redraws the tabs, including adding or removing the drain
						// tabs.
						if (data.IsRefrigerantPurpose != dlg.IsRefrigerantPurpose) {
							// 用途切り替えの場合は、切り替え
							GetTabControl(data);
							DataUpdateParameters(data);
							data.IsRefrigerantPurpose = dlg.IsRefrigerantPurpose;
							this.label11.Text = dlg.PurposeName;
							DataAcquireParameters(data);
							SetTabControl(data);
						}
					}
				}
			}
		}

		// 削除
		private void buttonFileDel_Click(object sender, EventArgs e)
		{
			// After deleting, the item above the deleted one is selected, or the first item if the
			// deleted one was first. The save is turned off because SelectIndex may point at the
			// removed record or at one that has moved.
			int index = this.nameComboBox.SelectedIndex;
			if (index >= 0) {
				if (ValleLia.Application.MessageBox.ShowInformationYesNo("是否删除设置？", "设置删除") == DialogResult.Yes) {
					this.nameComboBox.Items.RemoveAt(index);
					this.labelComment.Text = "";
					this.AutomaticConnectionSettings.RemoveAt(index);
					isInit = false;
					if (this.AutomaticConnectionSettings.Count > 0) {
						var m = index - 1;
						if (m >= 0) {
							this.nameComboBox.SelectedIndex = m;
						} else {
							this.nameComboBox.SelectedIndex = 0;
						}
					} else {
						// The list is now empty, so the handler is called directly to disable the
						// editing controls.
						nameComboBox_SelectedIndexChanged(null, null);
					}
					isInit = true;
				}
			}
		}

		// コンボボックス変更
		private void nameComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			// Saves the record that was shown (SelectIndex) before showing the new one. This
			// relies on SelectIndex still being valid whenever isInit is true.
			if (isInit) {
				// 現状を保存
				var d = this.AutomaticConnectionSettings[this.SelectIndex] as AutomaticConnectionData;
				GetTabControl(d);
				DataUpdateParameters(d);
			}

			bool f = true;
			// With an empty list, OK, edit, delete, export, copy and the tabs are all disabled;
			// import and new stay enabled.
			f = (this.nameComboBox.Items.Count != 0);
			this.buttonOK.Enabled = f;
			this.nameComboBox.Enabled = f;
			this.labelComment.Enabled = f;
			this.label10.Enabled = f;
			this.label11.Enabled = f;
			this.buttonFileEdit.Enabled = f;
			this.buttonFileDel.Enabled = f;
			this.buttonFileExp.Enabled = f;
			this.buttonFileCopy.Enabled = f;
			this.tabControl1.Enabled = f;

			int index = this.nameComboBox.SelectedIndex;
			this.labelComment.Text = "";
			this.label11.Text = "";
			// SelectIndex moves to the new item before SetTabControl, because the drain-height
			// index handler that SetTabControl triggers reads the record at SelectIndex.
			if (index >= 0) {
				this.SelectIndex = index;
				var data = this.AutomaticConnectionSettings[index] as AutomaticConnectionData;
				if (data != null) {
					this.labelComment.Text = data.Comment;
					// The purpose label text comes from a value list, looked up by "True" for
					// refrigerant and "False" for drain.
					var pv = Application.ValueLists["AutomaticConnectionSettingDlg.Purpos"];
					if (data.IsRefrigerantPurpose) {
						this.label11.Text = pv.get_NameOfValue("True");
					} else {
						this.label11.Text = pv.get_NameOfValue("False");
					}
					if (Application.get_Debug("自動接続のシステム用途表示")) {
						this.label11.Text += "/" + data.SystemPurpose;
					}
					this.SetTabControl(data);
					// Set again after the tabs are filled, because the simpler check above did not
					// look at the layer or drain values.
					this.buttonOK.Enabled = this.GetOKEnabled();
				}
			}
		}

		// 確定ボタン
		private void buttonOK_Click(object sender, EventArgs e)
		{
			// buttonOK has DialogResult.OK, so the form closes after this handler. SelectIndex
			// tells the caller which record was confirmed.
			int index = this.nameComboBox.SelectedIndex;
			this.SelectIndex = index;
			AutomaticConnectionData data = this.AutomaticConnectionSettings[index] as AutomaticConnectionData;
			// Saves the on-screen values into the record and into the stored defaults;
			// GetTabControl also puts the floor height at the top of the history.
			GetTabControl(data);
			DataUpdateParameters(data);

			// 床高さ
			for (int i = 0; i < heightComboBox.Items.Count; i++) {
				// Writes at most the first ten history items (the loop stops after index 9) under
				// the keys the constructor reads.
				string key = "CmdPanel.Facility.AutomaticConnectionSettingDlg.FloorHeight." + i;
				Application.Parameters.set_Double(key, (double) heightComboBox.Items[i]);
				if (i >= 9) break;
			}

		}

		// コピー
		private void buttonFileCopy_Click(object sender, EventArgs e)
		{
			NameAndCommentDlg dlg;
			AutomaticConnectionData copyItem;

			int index = this.nameComboBox.SelectedIndex;
			if (index >= 0) {
				// The default name is the current one with a copy prefix. The purpose choice is
				// locked because the copy keeps the source's purpose.
				dlg = new NameAndCommentDlg(this.AutomaticConnectionSettings.GetSettingNames());
				dlg.FileName = "复制 ～ " + this.AutomaticConnectionSettings[index].SettingName;
				dlg.Comment = this.AutomaticConnectionSettings[index].Comment;
				dlg.PurposeName = this.label11.Text;
				if (Application.get_Debug("自動接続のシステム用途表示")) {
					var j = this.label11.Text.IndexOf("/");
					if (j > 0) {
						dlg.PurposeName = this.label11.Text.Substring(0, j);
					}
				}
				dlg.PurposeEnabled = false;
				if (DialogResult.OK == dlg.ShowDialog()) {
					AutomaticConnectionData data = this.AutomaticConnectionSettings[index] as AutomaticConnectionData;
					// The source is saved first so that the clone and the stored defaults both
					// match the screen.
					GetTabControl(data);
					DataUpdateParameters(data);
					copyItem = this.AutomaticConnectionSettings[index].Clone() as AutomaticConnectionData;
					copyItem.SettingName = dlg.FileName;
					copyItem.Comment = dlg.Comment;
					// Fills the copy from the defaults just written from the source, so its values
					// stay the same while its name and comment change.
					DataAcquireParameters(copyItem);
					AutomaticConnectionSettings.Add(copyItem);
					// The source was already saved, so the save is off while the copy is selected.
					isInit = false;
					nameComboBox.SelectedIndex = nameComboBox.Items.Add(copyItem.SettingName);
					isInit = true;
				}
			}
		}

		// ファイル インポート
		private void buttonFileImp_Click(object sender, EventArgs e)
		{
			// Remembers the folder of the chosen file for the next import or export.
			OpenFileDialog dialog = new OpenFileDialog();
			dialog.InitialDirectory = Application.Parameters.GetDirectory("AutomaticConnectionSettingDlg.SaveFolder");
			dialog.Filter = "Rebro 自动连接文件  (*.RebroAutoConnection)|*.RebroAutoConnection";
			dialog.RestoreDirectory = true;
			dialog.DefaultExt = "RebroAutoConnection";
			dialog.Title = "设置保存";
			if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.OK) {
				Application.Parameters.set_String("AutomaticConnectionSettingDlg.SaveFolder", System.IO.Path.GetDirectoryName(dialog.FileName));
				AutomaticConnectionSettings aa = new AutomaticConnectionSettings();
				// Each loaded record is given a name that does not clash with the existing ones,
				// added, and selected in turn, so the last one imported ends up selected.
				if (aa.Load(dialog.FileName)) {
					for (int i = 0; i < aa.Count; i++) {
						string name = this.AutomaticConnectionSettings.GetUniqueSettingName(aa[i].SettingName);
						aa[i].SettingName = name;
						this.AutomaticConnectionSettings.Add(aa[i]);
						// The save runs only if the list already had items. When it was empty,
						// SelectIndex may not point at a record.
						isInit = (this.nameComboBox.Items.Count > 0);
						this.nameComboBox.SelectedIndex = this.nameComboBox.Items.Add(aa[i].SettingName);
						isInit = true;
					}
				}
			}
		}

		// ファイル エクスポート
		private void buttonFileExp_Click(object sender, EventArgs e)
		{
			// With this debug option on, all records are written to a fixed file in the local data
			// folder without a dialog. Otherwise only the selected record is exported.
			if (Application.get_Debug("自動接続設定")) {
				AutomaticConnectionSettings.Save(Application.Directories.DefaultLocalDataFiles + "AutomaticConnectionSettings.dat");
			} else {
				AutomaticConnectionSettings aa = new AutomaticConnectionSettings();
				int i = this.nameComboBox.SelectedIndex;
				if (i >= 0) {
					AutomaticConnectionData data = this.AutomaticConnectionSettings[i] as AutomaticConnectionData;
					aa.Add(data);
					SaveFileDialog dialog = new SaveFileDialog();
					dialog.InitialDirectory = Application.Parameters.GetDirectory("AutomaticConnectionSettingDlg.SaveFolder");
					dialog.Filter = "Rebro 自动连接文件  (*.RebroAutoConnection)|*.RebroAutoConnection";
					dialog.RestoreDirectory = true;
					dialog.DefaultExt = "RebroAutoConnection";
					dialog.Title = "设置保存";
					var date = System.DateTime.Today;
					// The suggested name holds the setting name and today's date as yyMMdd. The
					// next line changes it to a name not already used in the starting folder.
					dialog.FileName = "自动连接（" + data.SettingName + "）- " + date.ToString("yyMMdd");
					dialog.FileName = ValleLia.Math.StringConvert.GetUniqueFileName(dialog.InitialDirectory, dialog.FileName, dialog.DefaultExt);
					if (ValleLia.Application.ModalDialog.Show(dialog) == DialogResult.OK) {
						Application.Parameters.set_String("AutomaticConnectionSettingDlg.SaveFolder", System.IO.Path.GetDirectoryName(dialog.FileName));
						aa.Save(dialog.FileName);
					}
				}
			}
		}

		// 上げ配管にする
		private void heightRadioButton1_CheckedChanged(object sender, EventArgs e)
		{
			// Radio buttons raise this handler both when checked and when unchecked; the enabled
			// state is read from the buttons themselves.
			SetEnabled();
		}

		// 吊天井高さにする
		private void heightRadioButton2_CheckedChanged(object sender, EventArgs e)
		{
			SetEnabled();
		}

		// drainCheckBoxの意味は、ドレンを上げ配管にしますかどうか。
		private void drainCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Turning drain up on or off changes which fields GetOKEnabled checks, so the OK
			// button is checked again.
			SetEnabled(true);
		}

		// 勾配
		private void tiltCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			SetEnabled();
		}

		// ドレン高さ
		private void drainHeightTextBoxWithHeadline_TextChanged(object sender, EventArgs e)
		{
			// Each drain value edit checks the OK button again, for example to disable it when the
			// height becomes 0.
			SetEnabled(true);
		}

		// ドレン長さ1
		private void drainLengthTextBoxWithHeadline1_TextChanged(object sender, EventArgs e)
		{
			SetEnabled(true);
		}

		// ドレン長さ2
		private void drainLengthTextBoxWithHeadline2_TextChanged(object sender, EventArgs e)
		{
			SetEnabled(true);
		}
		// HTML説明書での画像変更を作って欲しいということでドレンアップのみ修正
		// でも吹き出しはドレンアップ無しなのでHTML説明書はドレンアップなししかない。
		private void useDrainHoseCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// Only the image depends on this box; no values change.
			SetPictureBoxImage();
		}

		/// <summary>
		/// Switches the one shared height text box between the two stored heights. The value on
		/// screen is stored into the field for the reference that was just left, and the field for
		/// the new reference is shown. SetTabControl also depends on this by changing the index.
		/// This uses the record at SelectIndex, so SelectIndex must already point at the shown
		/// record.
		/// </summary>
		private void drainHeightComboBoxWithHeadline_SelectedIndexChanged(object sender, EventArgs e)
		{
			SetPictureBoxImage();
			// どちらに入力をしても両方の値にその数が入るようにする。
			AutomaticConnectionData data = this.AutomaticConnectionSettings[SelectIndex] as AutomaticConnectionData;
			// Index 1 means the box held the connection height until now; index 0 means it held
			// the ceiling height.
			if(this.drainHeightComboBoxWithHeadline.SelectedIndex == 1) {
				// 天井(index1)が選択されたとき。
				data.DrainHeightFromConnection = this.drainHeightTextBoxWithHeadline.ValueDouble;
				this.drainHeightTextBoxWithHeadline.ValueDouble = data.DrainHeightFromCeiling;
			} else if(this.drainHeightComboBoxWithHeadline.SelectedIndex == 0) {
				// この直下のdrainHeightComboBoxWithHeadlineのvalueは0もしくは1で0-1=-1も入る可能性があるので一応selectindex==0を指定しておく。
				// 配管(index0)が選択されたとき
				data.DrainHeightFromCeiling = this.drainHeightTextBoxWithHeadline.ValueDouble;
				this.drainHeightTextBoxWithHeadline.ValueDouble = data.DrainHeightFromConnection;
			}
		}

		/// <summary>
		/// Frees the designer's component container when disposing, then the form's own resources.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates and lays out all controls and wires their events. Texts and positions come from
		/// the form's resources. All three tab pages start attached; SetTabControl removes the
		/// drain ones for refrigerant records.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AutomaticConnectionSettingDlg));
			this.nameComboBox = new System.Windows.Forms.ComboBox();
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonFileNew = new System.Windows.Forms.Button();
			this.buttonFileCopy = new System.Windows.Forms.Button();
			this.buttonFileDel = new System.Windows.Forms.Button();
			this.buttonFileExp = new System.Windows.Forms.Button();
			this.buttonFileImp = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabPage1 = new System.Windows.Forms.TabPage();
			this.label12 = new System.Windows.Forms.Label();
			this.label13 = new System.Windows.Forms.Label();
			this.roomUnitCheckBox = new System.Windows.Forms.CheckBox();
			this.panel1 = new System.Windows.Forms.Panel();
			this.heightComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.heightBaseComboBox = new ValleLia.Forms.Controls.ComboBox();
			this.heightRadioButton1 = new System.Windows.Forms.RadioButton();
			this.heightRadioButton2 = new System.Windows.Forms.RadioButton();
			this.heightTextBoxWithHeadline2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.partsSubSetRefrigerantPipeTextBox = new System.Windows.Forms.TextBox();
			this.pictureBox3 = new System.Windows.Forms.PictureBox();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.label6 = new System.Windows.Forms.Label();
			this.label5 = new System.Windows.Forms.Label();
			this.singleRadioButton = new System.Windows.Forms.RadioButton();
			this.doubleRadioButton = new System.Windows.Forms.RadioButton();
			this.label4 = new System.Windows.Forms.Label();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.layerComboBoxWithHeadline = new ValleLia.Forms.Controls.ValueBox();
			this.labelSubSet = new System.Windows.Forms.Label();
			this.partsSubSetComboBoxWithHeadline = new ValleLia.Forms.Controls.ObjectTreeComboBox();
			this.tabPage2 = new System.Windows.Forms.TabPage();
			this.drainHeightComboBoxWithHeadline = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.useDrainHoseCheckBox = new System.Windows.Forms.CheckBox();
			this.drainHeightTextBoxWithHeadline = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.drainLengthTextBoxWithHeadline2 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.drainLengthTextBoxWithHeadline1 = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.drainPictureBox = new System.Windows.Forms.PictureBox();
			this.drainCheckBox = new System.Windows.Forms.CheckBox();
			this.tabPage3 = new System.Windows.Forms.TabPage();
			this.label7 = new System.Windows.Forms.Label();
			this.tiltRadioButton2 = new System.Windows.Forms.RadioButton();
			this.tiltRadioButton1 = new System.Windows.Forms.RadioButton();
			this.tiltCheckBox = new System.Windows.Forms.CheckBox();
			this.tiltComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
			this.buttonFileEdit = new System.Windows.Forms.Button();
			this.labelComment = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.tabControl1.SuspendLayout();
			this.tabPage1.SuspendLayout();
			this.panel1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.tabPage2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.drainPictureBox)).BeginInit();
			this.tabPage3.SuspendLayout();
			this.SuspendLayout();
			// 
			// nameComboBox
			// 
			resources.ApplyResources(this.nameComboBox, "nameComboBox");
			this.nameComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.nameComboBox.FormattingEnabled = true;
			this.nameComboBox.Name = "nameComboBox";
			this.nameComboBox.SelectedIndexChanged += new System.EventHandler(this.nameComboBox_SelectedIndexChanged);
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new System.EventHandler(this.buttonOK_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonFileNew
			// 
			resources.ApplyResources(this.buttonFileNew, "buttonFileNew");
			this.buttonFileNew.Name = "buttonFileNew";
			this.buttonFileNew.UseVisualStyleBackColor = true;
			this.buttonFileNew.Click += new System.EventHandler(this.buttonFileNew_Click);
			// 
			// buttonFileCopy
			// 
			resources.ApplyResources(this.buttonFileCopy, "buttonFileCopy");
			this.buttonFileCopy.Name = "buttonFileCopy";
			this.buttonFileCopy.UseVisualStyleBackColor = true;
			this.buttonFileCopy.Click += new System.EventHandler(this.buttonFileCopy_Click);
			// 
			// buttonFileDel
			// 
			resources.ApplyResources(this.buttonFileDel, "buttonFileDel");
			this.buttonFileDel.Name = "buttonFileDel";
			this.buttonFileDel.UseVisualStyleBackColor = true;
			this.buttonFileDel.Click += new System.EventHandler(this.buttonFileDel_Click);
			// 
			// buttonFileExp
			// 
			resources.ApplyResources(this.buttonFileExp, "buttonFileExp");
			this.buttonFileExp.Name = "buttonFileExp";
			this.buttonFileExp.UseVisualStyleBackColor = true;
			this.buttonFileExp.Click += new System.EventHandler(this.buttonFileExp_Click);
			// 
			// buttonFileImp
			// 
			resources.ApplyResources(this.buttonFileImp, "buttonFileImp");
			this.buttonFileImp.Name = "buttonFileImp";
			this.buttonFileImp.UseVisualStyleBackColor = true;
			this.buttonFileImp.Click += new System.EventHandler(this.buttonFileImp_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// tabControl1
			// 
			resources.ApplyResources(this.tabControl1, "tabControl1");
			this.tabControl1.Controls.Add(this.tabPage1);
			this.tabControl1.Controls.Add(this.tabPage2);
			this.tabControl1.Controls.Add(this.tabPage3);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			// 
			// tabPage1
			// 
			resources.ApplyResources(this.tabPage1, "tabPage1");
			this.tabPage1.Controls.Add(this.label12);
			this.tabPage1.Controls.Add(this.label13);
			this.tabPage1.Controls.Add(this.roomUnitCheckBox);
			this.tabPage1.Controls.Add(this.panel1);
			this.tabPage1.Controls.Add(this.partsSubSetRefrigerantPipeTextBox);
			this.tabPage1.Controls.Add(this.pictureBox3);
			this.tabPage1.Controls.Add(this.pictureBox2);
			this.tabPage1.Controls.Add(this.label6);
			this.tabPage1.Controls.Add(this.label5);
			this.tabPage1.Controls.Add(this.singleRadioButton);
			this.tabPage1.Controls.Add(this.doubleRadioButton);
			this.tabPage1.Controls.Add(this.label4);
			this.tabPage1.Controls.Add(this.pictureBox1);
			this.tabPage1.Controls.Add(this.layerComboBoxWithHeadline);
			this.tabPage1.Controls.Add(this.labelSubSet);
			this.tabPage1.Controls.Add(this.partsSubSetComboBoxWithHeadline);
			this.tabPage1.Name = "tabPage1";
			this.tabPage1.UseVisualStyleBackColor = true;
			// 
			// label12
			// 
			resources.ApplyResources(this.label12, "label12");
			this.label12.Name = "label12";
			// 
			// label13
			// 
			resources.ApplyResources(this.label13, "label13");
			this.label13.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label13.Name = "label13";
			// 
			// roomUnitCheckBox
			// 
			resources.ApplyResources(this.roomUnitCheckBox, "roomUnitCheckBox");
			this.roomUnitCheckBox.Name = "roomUnitCheckBox";
			this.roomUnitCheckBox.UseVisualStyleBackColor = true;
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.Controls.Add(this.heightComboBox);
			this.panel1.Controls.Add(this.heightBaseComboBox);
			this.panel1.Controls.Add(this.heightRadioButton1);
			this.panel1.Controls.Add(this.heightRadioButton2);
			this.panel1.Controls.Add(this.heightTextBoxWithHeadline2);
			this.panel1.Name = "panel1";
			// 
			// heightComboBox
			// 
			resources.ApplyResources(this.heightComboBox, "heightComboBox");
			this.heightComboBox.Name = "heightComboBox";
			this.heightComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.heightComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// heightBaseComboBox
			// 
			resources.ApplyResources(this.heightBaseComboBox, "heightBaseComboBox");
			this.heightBaseComboBox.BoxOnly = true;
			this.heightBaseComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.heightBaseComboBox.Name = "heightBaseComboBox";
			this.heightBaseComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// heightRadioButton1
			// 
			resources.ApplyResources(this.heightRadioButton1, "heightRadioButton1");
			this.heightRadioButton1.Name = "heightRadioButton1";
			this.heightRadioButton1.TabStop = true;
			this.heightRadioButton1.UseVisualStyleBackColor = true;
			this.heightRadioButton1.CheckedChanged += new System.EventHandler(this.heightRadioButton1_CheckedChanged);
			// 
			// heightRadioButton2
			// 
			resources.ApplyResources(this.heightRadioButton2, "heightRadioButton2");
			this.heightRadioButton2.Name = "heightRadioButton2";
			this.heightRadioButton2.TabStop = true;
			this.heightRadioButton2.UseVisualStyleBackColor = true;
			this.heightRadioButton2.CheckedChanged += new System.EventHandler(this.heightRadioButton2_CheckedChanged);
			// 
			// heightTextBoxWithHeadline2
			// 
			resources.ApplyResources(this.heightTextBoxWithHeadline2, "heightTextBoxWithHeadline2");
			this.heightTextBoxWithHeadline2.Name = "heightTextBoxWithHeadline2";
			this.heightTextBoxWithHeadline2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// partsSubSetRefrigerantPipeTextBox
			// 
			resources.ApplyResources(this.partsSubSetRefrigerantPipeTextBox, "partsSubSetRefrigerantPipeTextBox");
			this.partsSubSetRefrigerantPipeTextBox.Name = "partsSubSetRefrigerantPipeTextBox";
			// 
			// pictureBox3
			// 
			resources.ApplyResources(this.pictureBox3, "pictureBox3");
			this.pictureBox3.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox3.Name = "pictureBox3";
			this.pictureBox3.TabStop = false;
			// 
			// pictureBox2
			// 
			resources.ApplyResources(this.pictureBox2, "pictureBox2");
			this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.TabStop = false;
			// 
			// label6
			// 
			resources.ApplyResources(this.label6, "label6");
			this.label6.Name = "label6";
			// 
			// label5
			// 
			resources.ApplyResources(this.label5, "label5");
			this.label5.Name = "label5";
			// 
			// singleRadioButton
			// 
			resources.ApplyResources(this.singleRadioButton, "singleRadioButton");
			this.singleRadioButton.Name = "singleRadioButton";
			this.singleRadioButton.TabStop = true;
			this.singleRadioButton.UseVisualStyleBackColor = true;
			// 
			// doubleRadioButton
			// 
			resources.ApplyResources(this.doubleRadioButton, "doubleRadioButton");
			this.doubleRadioButton.Name = "doubleRadioButton";
			this.doubleRadioButton.TabStop = true;
			this.doubleRadioButton.UseVisualStyleBackColor = true;
			// 
			// label4
			// 
			resources.ApplyResources(this.label4, "label4");
			this.label4.Name = "label4";
			// 
			// pictureBox1
			// 
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// layerComboBoxWithHeadline
			// 
			resources.ApplyResources(this.layerComboBoxWithHeadline, "layerComboBoxWithHeadline");
			this.layerComboBoxWithHeadline.Name = "layerComboBoxWithHeadline";
			this.layerComboBoxWithHeadline.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// labelSubSet
			// 
			resources.ApplyResources(this.labelSubSet, "labelSubSet");
			this.labelSubSet.Name = "labelSubSet";
			// 
			// partsSubSetComboBoxWithHeadline
			// 
			resources.ApplyResources(this.partsSubSetComboBoxWithHeadline, "partsSubSetComboBoxWithHeadline");
			this.partsSubSetComboBoxWithHeadline.BoxOnly = true;
			this.partsSubSetComboBoxWithHeadline.Expand = true;
			this.partsSubSetComboBoxWithHeadline.Name = "partsSubSetComboBoxWithHeadline";
			// 
			// tabPage2
			// 
			resources.ApplyResources(this.tabPage2, "tabPage2");
			this.tabPage2.Controls.Add(this.drainHeightComboBoxWithHeadline);
			this.tabPage2.Controls.Add(this.useDrainHoseCheckBox);
			this.tabPage2.Controls.Add(this.drainHeightTextBoxWithHeadline);
			this.tabPage2.Controls.Add(this.drainLengthTextBoxWithHeadline2);
			this.tabPage2.Controls.Add(this.drainLengthTextBoxWithHeadline1);
			this.tabPage2.Controls.Add(this.drainPictureBox);
			this.tabPage2.Controls.Add(this.drainCheckBox);
			this.tabPage2.Name = "tabPage2";
			this.tabPage2.UseVisualStyleBackColor = true;
			// 
			// drainHeightComboBoxWithHeadline
			// 
			resources.ApplyResources(this.drainHeightComboBoxWithHeadline, "drainHeightComboBoxWithHeadline");
			this.drainHeightComboBoxWithHeadline.Name = "drainHeightComboBoxWithHeadline";
			this.drainHeightComboBoxWithHeadline.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			this.drainHeightComboBoxWithHeadline.SelectedIndexChanged += new System.EventHandler(this.drainHeightComboBoxWithHeadline_SelectedIndexChanged);
			// 
			// useDrainHoseCheckBox
			// 
			resources.ApplyResources(this.useDrainHoseCheckBox, "useDrainHoseCheckBox");
			this.useDrainHoseCheckBox.Name = "useDrainHoseCheckBox";
			this.useDrainHoseCheckBox.UseVisualStyleBackColor = true;
			this.useDrainHoseCheckBox.CheckedChanged += new System.EventHandler(this.useDrainHoseCheckBox_CheckedChanged);
			// 
			// drainHeightTextBoxWithHeadline
			// 
			resources.ApplyResources(this.drainHeightTextBoxWithHeadline, "drainHeightTextBoxWithHeadline");
			this.drainHeightTextBoxWithHeadline.Name = "drainHeightTextBoxWithHeadline";
			this.drainHeightTextBoxWithHeadline.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.drainHeightTextBoxWithHeadline.TextChanged += new System.EventHandler(this.drainHeightTextBoxWithHeadline_TextChanged);
			// 
			// drainLengthTextBoxWithHeadline2
			// 
			resources.ApplyResources(this.drainLengthTextBoxWithHeadline2, "drainLengthTextBoxWithHeadline2");
			this.drainLengthTextBoxWithHeadline2.Name = "drainLengthTextBoxWithHeadline2";
			this.drainLengthTextBoxWithHeadline2.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.drainLengthTextBoxWithHeadline2.TextChanged += new System.EventHandler(this.drainLengthTextBoxWithHeadline2_TextChanged);
			// 
			// drainLengthTextBoxWithHeadline1
			// 
			resources.ApplyResources(this.drainLengthTextBoxWithHeadline1, "drainLengthTextBoxWithHeadline1");
			this.drainLengthTextBoxWithHeadline1.Name = "drainLengthTextBoxWithHeadline1";
			this.drainLengthTextBoxWithHeadline1.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			this.drainLengthTextBoxWithHeadline1.TextChanged += new System.EventHandler(this.drainLengthTextBoxWithHeadline1_TextChanged);
			// 
			// drainPictureBox
			// 
			resources.ApplyResources(this.drainPictureBox, "drainPictureBox");
			this.drainPictureBox.Name = "drainPictureBox";
			this.drainPictureBox.TabStop = false;
			// 
			// drainCheckBox
			// 
			resources.ApplyResources(this.drainCheckBox, "drainCheckBox");
			this.drainCheckBox.Name = "drainCheckBox";
			this.drainCheckBox.UseVisualStyleBackColor = true;
			this.drainCheckBox.CheckedChanged += new System.EventHandler(this.drainCheckBox_CheckedChanged);
			// 
			// tabPage3
			// 
			resources.ApplyResources(this.tabPage3, "tabPage3");
			this.tabPage3.Controls.Add(this.label7);
			this.tabPage3.Controls.Add(this.tiltRadioButton2);
			this.tabPage3.Controls.Add(this.tiltRadioButton1);
			this.tabPage3.Controls.Add(this.tiltCheckBox);
			this.tabPage3.Controls.Add(this.tiltComboBox);
			this.tabPage3.Name = "tabPage3";
			this.tabPage3.UseVisualStyleBackColor = true;
			// 
			// label7
			// 
			resources.ApplyResources(this.label7, "label7");
			this.label7.Name = "label7";
			// 
			// tiltRadioButton2
			// 
			resources.ApplyResources(this.tiltRadioButton2, "tiltRadioButton2");
			this.tiltRadioButton2.Name = "tiltRadioButton2";
			this.tiltRadioButton2.TabStop = true;
			this.tiltRadioButton2.UseVisualStyleBackColor = true;
			// 
			// tiltRadioButton1
			// 
			resources.ApplyResources(this.tiltRadioButton1, "tiltRadioButton1");
			this.tiltRadioButton1.Name = "tiltRadioButton1";
			this.tiltRadioButton1.TabStop = true;
			this.tiltRadioButton1.UseVisualStyleBackColor = true;
			// 
			// tiltCheckBox
			// 
			resources.ApplyResources(this.tiltCheckBox, "tiltCheckBox");
			this.tiltCheckBox.Name = "tiltCheckBox";
			this.tiltCheckBox.UseVisualStyleBackColor = true;
			this.tiltCheckBox.CheckedChanged += new System.EventHandler(this.tiltCheckBox_CheckedChanged);
			// 
			// tiltComboBox
			// 
			resources.ApplyResources(this.tiltComboBox, "tiltComboBox");
			this.tiltComboBox.Name = "tiltComboBox";
			this.tiltComboBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDown;
			this.tiltComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Double;
			// 
			// buttonFileEdit
			// 
			resources.ApplyResources(this.buttonFileEdit, "buttonFileEdit");
			this.buttonFileEdit.Name = "buttonFileEdit";
			this.buttonFileEdit.UseVisualStyleBackColor = true;
			this.buttonFileEdit.Click += new System.EventHandler(this.buttonFileEdit_Click);
			// 
			// labelComment
			// 
			resources.ApplyResources(this.labelComment, "labelComment");
			this.labelComment.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
			this.labelComment.Name = "labelComment";
			// 
			// label11
			// 
			resources.ApplyResources(this.label11, "label11");
			this.label11.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.label11.Name = "label11";
			// 
			// label10
			// 
			resources.ApplyResources(this.label10, "label10");
			this.label10.Name = "label10";
			// 
			// AutomaticConnectionSettingDlg
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.label10);
			this.Controls.Add(this.label11);
			this.Controls.Add(this.tabControl1);
			this.Controls.Add(this.labelComment);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.nameComboBox);
			this.Controls.Add(this.buttonFileExp);
			this.Controls.Add(this.buttonFileImp);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonFileDel);
			this.Controls.Add(this.buttonFileNew);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonFileEdit);
			this.Controls.Add(this.buttonFileCopy);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AutomaticConnectionSettingDlg";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.Load += new System.EventHandler(this.AutomaticConnectionSettingDlg_Load);
			this.tabControl1.ResumeLayout(false);
			this.tabPage1.ResumeLayout(false);
			this.tabPage1.PerformLayout();
			this.panel1.ResumeLayout(false);
			this.panel1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox3)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.tabPage2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.drainPictureBox)).EndInit();
			this.tabPage3.ResumeLayout(false);
			this.tabPage3.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Container the designer uses for components; Dispose frees it when it is not null.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.ComboBox nameComboBox;
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonFileNew;
		private System.Windows.Forms.Button buttonFileCopy;
		private System.Windows.Forms.Button buttonFileDel;
		private System.Windows.Forms.Button buttonFileExp;
		private System.Windows.Forms.Button buttonFileImp;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.TabControl tabControl1;
		/// <summary>
		/// Kept in a field so SetTabControl can add it back to tabControl1 after refrigerant mode
		/// removed it.
		/// </summary>
		private System.Windows.Forms.TabPage tabPage2;
		private System.Windows.Forms.Button buttonFileEdit;
		private System.Windows.Forms.Label labelComment;
		private System.Windows.Forms.CheckBox drainCheckBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline drainHeightTextBoxWithHeadline;
		private ValleLia.Forms.Controls.TextBoxWithHeadline drainLengthTextBoxWithHeadline2;
		private ValleLia.Forms.Controls.TextBoxWithHeadline drainLengthTextBoxWithHeadline1;
		private System.Windows.Forms.PictureBox drainPictureBox;
		/// <summary>
		/// Also removed and re-added with tabPage2; its tilt controls are touched only while
		/// TabCount &gt; 1.
		/// </summary>
		private System.Windows.Forms.TabPage tabPage3;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.RadioButton tiltRadioButton2;
		private System.Windows.Forms.RadioButton tiltRadioButton1;
		private System.Windows.Forms.CheckBox tiltCheckBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline tiltComboBox;
		private System.Windows.Forms.TabPage tabPage1;
		private System.Windows.Forms.Panel panel1;
		private ValleLia.Forms.Controls.ComboBox heightBaseComboBox;
		private System.Windows.Forms.RadioButton heightRadioButton1;
		private System.Windows.Forms.RadioButton heightRadioButton2;
		private ValleLia.Forms.Controls.TextBoxWithHeadline heightTextBoxWithHeadline2;
		private System.Windows.Forms.TextBox partsSubSetRefrigerantPipeTextBox;
		private System.Windows.Forms.PictureBox pictureBox3;
		private System.Windows.Forms.PictureBox pictureBox2;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.RadioButton singleRadioButton;
		private System.Windows.Forms.RadioButton doubleRadioButton;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.PictureBox pictureBox1;
		private ValleLia.Forms.Controls.ValueBox layerComboBoxWithHeadline;
		private System.Windows.Forms.Label labelSubSet;
		private ValleLia.Forms.Controls.ObjectTreeComboBox partsSubSetComboBoxWithHeadline;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline heightComboBox;
		private System.Windows.Forms.CheckBox roomUnitCheckBox;
		private System.Windows.Forms.CheckBox useDrainHoseCheckBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline drainHeightComboBoxWithHeadline;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.Label label13;
	}
}
