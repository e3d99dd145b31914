/*
 * Builds a three-tab form in code, fills its controls from the symbol item's properties, and
 * exposes each control through typed properties that the caller reads after the dialog closes.
 * Numeric boxes go through GetDouble, so empty or unparsable text reads as 0. Checkbox and
 * group-key changes re-run SetControlEnabled, which decides what is editable from the size mode,
 * the mark options and the part item that arg finds for the symbol. Actions that need the drawing
 * close the dialog with their own result code. The delete buttons, size typing and
 * attachment-angle edits raise events instead, so the caller can change the item while the dialog
 * stays open.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Forms;
using ValleLia.Tools;
using ComboBox = System.Windows.Forms.ComboBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// 単線記号の追加・編集ダイアログ（DesignSymbolCreate が開く）。
	/// 記号・割付部材・照明器具データの三つのページで、記号の名前・サイズ・集計・電気・注記・
	/// 吹出マーク・照明器具の値を編集します。値は編集中の記号部材の属性から読み、閉じた後に
	/// DesignSymbolCreate が書き戻します。ダイアログ結果は次の操作を表します：OK 保存、
	/// Abort 図形の選択、Ignore 図面の部材の選択、Yes 部材一覧からの選択、Retry 照明器具データの取込。
	/// </summary>
	public class DesignSymbolCreateDialog : Form
	{
		public enum EditTypes
		{
			DesignSymbolAdd,
			DesignSymbolEdit
		}

		public enum PageName
		{
			TabPageSymbol,
			TabAssignedComponent,
			TabPageLightData
		}

		private readonly Command command;
		/// <summary>
		/// Used only to look up the referenced part item; when it is null, SetControlEnabled treats
		/// the symbol as having no referenced item.
		/// </summary>
		private readonly SpotPartsCommandArg arg;
		private readonly PartsItem symbolPartsItem;
		/// <summary>
		/// When true, the delete-figure button stays enabled even if the item itself reports no
		/// primitive.
		/// </summary>
		private readonly bool existFigure;
		/// <summary>
		/// The tab control and pages are created at field initialisation, so InitializeComponent
		/// can fill them and the constructor can select one.
		/// </summary>
		private readonly TabControl tabControl = new TabControl();
		private readonly TabPage tabPageSymbol = new TabPage("記号");
		private readonly TabPage tabAssignedComponent = new TabPage("割付部材");
		private readonly TabPage tabPageLightData = new TabPage("照明器具データ");

		// 記号
		private TextBox textItemName;
		private CheckBox checkModelMode, checkSymbolSizeWH;
		private TextBox textSymbolSize, textSymbolSizeW, textSymbolSizeH;
		private Button buttonRatio, buttonSelectFigure, buttonDeleteSymbol;
		private CheckBox checkAddMark, checkNoPrint;
		private TextBox textWidthLocation, textHeightLocation;
		private CheckBox checkDiffuserWithBox, checkDiffuserMark, checkBalloon, checkDrawMark;
		private ComboBox comboDirection;
		private TextBox textMarkSize, textSeparation;
		private ComboBox comboLineThickness;
		// 割付部材
		private Button buttonSelectParts, buttonSelectPartsList, buttonDeleteParts;
		private CheckBox checkAggregate, checkSetTypeNumber;
		private TextBox textAggregateGroupKey, textAggregateGroup1, textAggregateGroup2, textAggregateGroup3, textTypeNumber, textHeightType;
		private TextBox textElectricLength, textElectricKW, textElectricVA, textElPhase, textElVoltage, textElOpeRatedCurrent, textElOpeMaxCurrent, textElConstructionSection, textElStartMethod;
		private CheckBox checkUseElectricW, checkUseElectricKVA, checkMoveWithWire, checkAutoOffsetForElectricWire;
		// 照明器具データ
		private Button buttonImportLightData;
		private TextBox textH_Name, textName1, textFlux1, textN1, textMaint, textLamp_Color, textWat, textSunpo_D, textSunpo_W, textSunpo_H, textMaker, textAttachmentAngle;
		private CheckBox checkProtectData;

		/// <summary>
		/// Per-view-scale ratios for the single size and for width and height. When an item is
		/// given, LoadValues leaves all three non-null, and OnRatioClick replaces them when its
		/// drop-down closes.
		/// </summary>
		private SymbolRatioByViewScale symbolRatioByViewScale;
		private SymbolRatioByViewScale symbolRatioByViewScaleW;
		private SymbolRatioByViewScale symbolRatioByViewScaleH;
		private Widths lineThicknessWidths;

		/// <summary>
		/// Raised only when the user types into a size box, not when code sets the text.
		/// </summary>
		public event EventHandler ClearNoSizeEdit;
		/// <summary>
		/// Raised by the delete buttons before the controls are re-enabled, so a handler can change
		/// the item first and the new enabled state reflects it.
		/// </summary>
		public event EventHandler DeleteSymbol;
		public event EventHandler DeleteParts;
		/// <summary>
		/// Raised whenever the attachment angle box loses focus, whether or not its text changed.
		/// </summary>
		public event EventHandler AttachmentAngleChanged;

		public DesignSymbolCreateDialog(Command command, SpotPartsCommandArg arg, PartsItem symbolPartsItem, bool existFigure, PageName pageName)
		{
			this.command = command;
			this.arg = arg;
			this.symbolPartsItem = symbolPartsItem;
			this.existFigure = existFigure;
			// Controls must exist before LoadValues writes into them, so InitializeComponent runs
			// first.
			InitializeComponent();
			LoadValues();
			// Any page value other than the two checked here falls back to the symbol tab.
			if (pageName == PageName.TabAssignedComponent)
				tabControl.SelectedTab = tabAssignedComponent;
			else if (pageName == PageName.TabPageLightData)
				tabControl.SelectedTab = tabPageLightData;
			else
				tabControl.SelectedTab = tabPageSymbol;
		}

		/// <summary>
		/// 単線記号の図形を持たない（割付部材だけの）図面記号のとき true。
		/// </summary>
		public static bool IsNoSymbolEntitySelected(PartsItem partsItem)
		{
			// A null item or an item without Parts returns false, so these cases never count as
			// symbol-less.
			if (partsItem == null || partsItem.Parts == null)
				return false;
			return !partsItem.IsDesignSymbolExistPrimitive();
		}

		#region 値

		/// <summary>
		/// Setters write straight into the controls, so a caller that sets them after construction
		/// overrides what LoadValues loaded.
		/// </summary>
		public string ItemName { get { return textItemName.Text; } set { textItemName.Text = value; } }
		public bool IsModelMode { get { return checkModelMode.Checked; } set { checkModelMode.Checked = value; } }
		public bool IsSymbolSizeWH { get { return checkSymbolSizeWH.Checked; } set { checkSymbolSizeWH.Checked = value; } }
		/// <summary>
		/// Size getters return 0 for empty or unparsable text. Setters write the value's default
		/// ToString form, which GetDouble parses back.
		/// </summary>
		public double SymbolSize { get { return GetDouble(textSymbolSize); } set { SetDouble(textSymbolSize, value); } }
		public double SymbolSizeW { get { return GetDouble(textSymbolSizeW); } set { SetDouble(textSymbolSizeW, value); } }
		public double SymbolSizeH { get { return GetDouble(textSymbolSizeH); } set { SetDouble(textSymbolSizeH, value); } }
		public SymbolRatioByViewScale SymbolRatioByViewScale { get { return symbolRatioByViewScale; } }
		public SymbolRatioByViewScale SymbolRatioByViewScaleW { get { return symbolRatioByViewScaleW; } }
		public SymbolRatioByViewScale SymbolRatioByViewScaleH { get { return symbolRatioByViewScaleH; } }

		/// <summary>
		/// These mark options have no setters; their initial state comes only from LoadValues and
		/// the user.
		/// </summary>
		public bool AddMark { get { return checkAddMark.Checked; } }
		public double WidthLocation { get { return GetDouble(textWidthLocation); } }
		public double HeightLocation { get { return GetDouble(textHeightLocation); } }
		public bool IsNoPrint { get { return checkNoPrint.Checked; } }
		public bool IsDiffuserWithBox { get { return checkDiffuserWithBox.Checked; } }
		public bool IsDiffuserMark { get { return checkDiffuserMark.Checked; } }
		/// <summary>
		/// Falls back to WholeAim when nothing is selected.
		/// </summary>
		public DesignSymbolAirDirection Direction { get { return comboDirection.SelectedItem is DesignSymbolAirDirection ? (DesignSymbolAirDirection)comboDirection.SelectedItem : DesignSymbolAirDirection.WholeAim; } }
		public double MarkSize { get { return GetDouble(textMarkSize); } }
		public double Separation { get { return GetDouble(textSeparation); } }
		/// <summary>
		/// Returns the selected position in the width list, or 0 when nothing is selected (index
		/// -1).
		/// </summary>
		public short LineThickness { get { return comboLineThickness.SelectedIndex < 0 ? (short)0 : (short)comboLineThickness.SelectedIndex; } }
		public bool IsBalloon { get { return checkBalloon.Checked; } }
		public bool DrawMark { get { return checkDrawMark.Checked; } }

		/// <summary>吹出マークの線の太さの選択肢</summary>
		public Widths LineThicknessWidths
		{
			// Rebuilds the list and keeps the old selection by position. For example, index 2
			// survives only if the new list has at least three entries. A previous -1 passes the
			// check and leaves nothing selected.
			set
			{
				lineThicknessWidths = value;
				int selected = comboLineThickness.SelectedIndex;
				comboLineThickness.Items.Clear();
				if (value != null)
				{
					for (int i = 0; i < value.Count; i++)
						comboLineThickness.Items.Add(value[i]);
				}
				if (selected < comboLineThickness.Items.Count)
					comboLineThickness.SelectedIndex = selected;
			}
		}

		public bool IsAggregate { get { return checkAggregate.Checked; } }
		public string AggregateGroupKey { get { return textAggregateGroupKey.Text; } }
		public string AggregateGroup1 { get { return textAggregateGroup1.Text; } }
		public string AggregateGroup2 { get { return textAggregateGroup2.Text; } }
		public string AggregateGroup3 { get { return textAggregateGroup3.Text; } }
		public bool IsSetTypeNumber { get { return checkSetTypeNumber.Checked; } }
		public string TypeNumber { get { return textTypeNumber.Text; } }
		public string HeightType { get { return textHeightType.Text; } }

		public double ElectricLength { get { return GetDouble(textElectricLength); } set { SetDouble(textElectricLength, value); } }
		public double ElectricKW { get { return GetDouble(textElectricKW); } set { SetDouble(textElectricKW, value); } }
		public double ElectricVA { get { return GetDouble(textElectricVA); } set { SetDouble(textElectricVA, value); } }
		public bool UseElectricW { get { return checkUseElectricW.Checked; } set { checkUseElectricW.Checked = value; } }
		public bool UseElectricKVA { get { return checkUseElectricKVA.Checked; } set { checkUseElectricKVA.Checked = value; } }
		public string ElPhase { get { return textElPhase.Text; } set { textElPhase.Text = value; } }
		public double ElVoltage { get { return GetDouble(textElVoltage); } set { SetDouble(textElVoltage, value); } }
		public double ElOpeRatedCurrent { get { return GetDouble(textElOpeRatedCurrent); } set { SetDouble(textElOpeRatedCurrent, value); } }
		public double ElOpeMaxCurrent { get { return GetDouble(textElOpeMaxCurrent); } set { SetDouble(textElOpeMaxCurrent, value); } }
		public string ElConstructionSection { get { return textElConstructionSection.Text; } set { textElConstructionSection.Text = value; } }
		public string ElStartMethod { get { return textElStartMethod.Text; } set { textElStartMethod.Text = value; } }
		public bool MoveWithWire { get { return checkMoveWithWire.Checked; } set { checkMoveWithWire.Checked = value; } }
		public bool IsAutoOffsetForElectricWire { get { return checkAutoOffsetForElectricWire.Checked; } set { checkAutoOffsetForElectricWire.Checked = value; } }

		public string H_Name { get { return textH_Name.Text; } set { textH_Name.Text = value; } }
		public string Name1 { get { return textName1.Text; } set { textName1.Text = value; } }
		public double Flux1 { get { return GetDouble(textFlux1); } set { SetDouble(textFlux1, value); } }
		/// <summary>
		/// Parses as a double and truncates, so "2.7" reads as 2.
		/// </summary>
		public int N1 { get { return (int)GetDouble(textN1); } set { textN1.Text = value.ToString(); } }
		public double Maint { get { return GetDouble(textMaint); } set { SetDouble(textMaint, value); } }
		public double Lamp_Color { get { return GetDouble(textLamp_Color); } set { SetDouble(textLamp_Color, value); } }
		public double Wat { get { return GetDouble(textWat); } set { SetDouble(textWat, value); } }
		public double Sunpo_D { get { return GetDouble(textSunpo_D); } set { SetDouble(textSunpo_D, value); } }
		public double Sunpo_W { get { return GetDouble(textSunpo_W); } set { SetDouble(textSunpo_W, value); } }
		public double Sunpo_H { get { return GetDouble(textSunpo_H); } set { SetDouble(textSunpo_H, value); } }
		public string Maker { get { return textMaker.Text; } set { textMaker.Text = value; } }
		public bool ProtectData { get { return checkProtectData.Checked; } set { checkProtectData.Checked = value; } }
		public double AttachmentAngle { get { return GetDouble(textAttachmentAngle); } set { SetDouble(textAttachmentAngle, value); } }

		/// <summary>照明率表（照明器具データ取込で得たもの）</summary>
		public UtilizationFactor UtilFactor { get; set; }

		/// <summary>照明器具データの識別キー</summary>
		public string UniqueKey { get; set; }

		/// <summary>非常照明のデータ（非常照明でない器具は null）</summary>
		public EmergencyLightingItemList EmergencyLightingData { get; set; }

		/// <summary>
		/// True exactly when EmergencyLightingData holds a non-null list.
		/// </summary>
		public bool AvailableEmergencyLighting { get { return EmergencyLightingData != null; } }

		#endregion

		/// <summary>
		/// 記号部材の種類と入力の状態に合わせて各コントロールの有効・無効を決めます。
		/// </summary>
		public void SetControlEnabled()
		{
			// Null when arg or the symbol item is missing; every entity-type test below then takes
			// its null branch.
			PartsItem refPartsItem = (arg != null && symbolPartsItem != null) ? arg.FindDesignSymbolRefPartsItem(symbolPartsItem) : null;
			bool wh = IsSymbolSizeWH;
			// In width/height mode only the two separate size boxes are editable, otherwise only
			// the single size box.
			textSymbolSize.Enabled = !wh;
			textSymbolSizeW.Enabled = wh;
			textSymbolSizeH.Enabled = wh;
			// Disabled in model mode. Without a referenced item the ratio button stays enabled;
			// with one, it depends on that item's entity type.
			buttonRatio.Enabled = !IsModelMode && (refPartsItem == null || refPartsItem.IsUseSymbolRatioByViewScaleEntityType());
			buttonDeleteSymbol.Enabled = existFigure || (symbolPartsItem != null && !IsNoSymbolEntitySelected(symbolPartsItem));

			// The note position and no-print options need both an entity type that allows marks
			// and the checkbox ticked.
			bool addMarkAvailable = refPartsItem != null && refPartsItem.IsAddMarkAvailableEntityType();
			checkAddMark.Enabled = addMarkAvailable;
			textWidthLocation.Enabled = addMarkAvailable && checkAddMark.Checked;
			textHeightLocation.Enabled = addMarkAvailable && checkAddMark.Checked;
			checkNoPrint.Enabled = addMarkAvailable && checkAddMark.Checked;

			checkDiffuserWithBox.Enabled = refPartsItem != null && refPartsItem.IsDiffuserWithBoxEntityType();
			// The diffuser-mark options follow only the checkbox, independent of the referenced
			// item.
			bool mark = checkDiffuserMark.Checked;
			comboDirection.Enabled = mark;
			textMarkSize.Enabled = mark;
			textSeparation.Enabled = mark;
			comboLineThickness.Enabled = mark;
			checkBalloon.Enabled = mark;
			checkDrawMark.Enabled = mark;

			buttonDeleteParts.Enabled = refPartsItem != null;
			// Electric fields stay editable when there is no referenced item, and otherwise only
			// for an entity type that has electric properties.
			bool electric = refPartsItem == null || refPartsItem.IsElectricPropertiesEntityType();
			foreach (Control control in new Control[] { textElectricLength, textElectricKW, textElectricVA, checkUseElectricW, checkUseElectricKVA, textElPhase, textElVoltage, textElOpeRatedCurrent, textElOpeMaxCurrent, textElConstructionSection, textElStartMethod, checkMoveWithWire, checkAutoOffsetForElectricWire })
				control.Enabled = electric;
			textTypeNumber.Enabled = checkSetTypeNumber.Checked;

			// 照明器具データは照明器具の集計グループのときだけ
			bool luminaire = AggregateGroupKey == "Luminaire";
			// The page's only direct child is the table from CreateTable, so toggling it enables
			// or disables every field and the import button on that page.
			foreach (Control control in tabPageLightData.Controls)
				control.Enabled = luminaire;
		}

		/// <summary>
		/// 記号部材の属性から初期値を読みます（DesignSymbolCreate が OK で書く属性）。
		/// </summary>
		private void LoadValues()
		{
			// With no item, every control keeps its empty default and the three ratio fields stay
			// null.
			PartsItem item = symbolPartsItem;
			if (item == null)
				return;
			textItemName.Text = item.ItemName;
			// Aggregation defaults to on when the property is missing or not a boolean.
			checkAggregate.Checked = GetBool(item, "Aggregate", true);
			textAggregateGroupKey.Text = item.GetPropertyValue("AggregateGroupKey", "");
			textAggregateGroup1.Text = item.GetPropertyValue("AggregateGroup1", "");
			textAggregateGroup2.Text = item.GetPropertyValue("AggregateGroup2", "");
			textAggregateGroup3.Text = item.GetPropertyValue("AggregateGroup3", "");
			checkSetTypeNumber.Checked = GetBool(item, "IsSetTypeNumber", false);
			textTypeNumber.Text = item.GetPropertyValue("TypeNumber", "");
			textHeightType.Text = item.GetPropertyValue("HeightType", "");
			checkAddMark.Checked = GetBool(item, "IsAddNote", false);
			textWidthLocation.Text = item.GetPropertyValue("NotePositionX", "0");
			textHeightLocation.Text = item.GetPropertyValue("NotePositionY", "0");
			checkNoPrint.Checked = GetBool(item, "IsNoteNoPrint", false);
			checkDiffuserWithBox.Checked = GetBool(item, "IsDiffuserWithBox", false);
			checkDiffuserMark.Checked = GetBool(item, "IsDiffuserMark", false);
			DesignSymbolAirDirection direction;
			// A missing property gives an empty string, which fails to parse, so the direction
			// becomes WholeAim.
			if (!Enum.TryParse(item.GetPropertyValue("DiffuserMarkAirDirection", ""), out direction))
				direction = DesignSymbolAirDirection.WholeAim;
			comboDirection.SelectedItem = direction;
			textMarkSize.Text = item.GetPropertyValue("DiffuserMarkSize", "3");
			textSeparation.Text = item.GetPropertyValue("DiffuserMarkSeparation", "0");
			short thickness;
			// The index is applied only when it parses and is within the combo's current item
			// count; otherwise the selection is left unchanged.
			if (short.TryParse(item.GetPropertyValue("DiffuserMarkLineThickness", "0"), out thickness) && thickness >= 0 && thickness < comboLineThickness.Items.Count)
				comboLineThickness.SelectedIndex = thickness;
			// ビット1：吹出口バルーンでない、ビット0：マークを描かない
			int markType;
			if (!int.TryParse(item.GetPropertyValue("DiffuserMarkType", "0"), out markType))
				markType = 0;
			// For example, a mark type of 2 clears the balloon and keeps draw-mark ticked, 3
			// clears both, and 0 or unparsable text ticks both.
			checkBalloon.Checked = (markType & 2) == 0;
			checkDrawMark.Checked = (markType & 1) == 0;
			// Stored ratios are read only when the item has Parts; otherwise the fallbacks below
			// supply them.
			if (item.Parts != null)
			{
				symbolRatioByViewScale = item.GetDesignSymbolRatioByViewScale();
				symbolRatioByViewScaleW = item.GetDesignSymbolRatioByViewScaleW();
				symbolRatioByViewScaleH = item.GetDesignSymbolRatioByViewScaleH();
			}
			// 追加のときは前回の倍率を使う
			string previous = ValleLia.Application.Parameters.GetString("Cmd.Parts.DesignSymbolCreate.SymbolRatioByViewScale", "");
			if (symbolRatioByViewScale == null && !string.IsNullOrEmpty(previous))
				symbolRatioByViewScale = SymbolRatioByViewScale.Parse(previous);
			previous = ValleLia.Application.Parameters.GetString("Cmd.Parts.DesignSymbolCreate.SymbolRatioByViewScaleH", "");
			if (symbolRatioByViewScaleH == null && !string.IsNullOrEmpty(previous))
				symbolRatioByViewScaleH = SymbolRatioByViewScale.Parse(previous);
			// Guarantees non-null ratios, so OnRatioClick can pass them to the drop-down without
			// checks.
			if (symbolRatioByViewScale == null)
				symbolRatioByViewScale = new SymbolRatioByViewScale();
			if (symbolRatioByViewScaleW == null)
				symbolRatioByViewScaleW = symbolRatioByViewScale.Clone();
			if (symbolRatioByViewScaleH == null)
				symbolRatioByViewScaleH = symbolRatioByViewScale.Clone();
		}

		/// <summary>
		/// A missing key returns the default's own string, which parses back to the default; text
		/// such as "yes" also yields the default.
		/// </summary>
		private static bool GetBool(PartsItem item, string key, bool defaultValue)
		{
			bool value;
			return bool.TryParse(item.GetPropertyValue(key, defaultValue.ToString()), out value) ? value : defaultValue;
		}

		/// <summary>
		/// Parses with the current culture and returns 0.0 for empty or non-numeric text.
		/// </summary>
		private static double GetDouble(TextBox textBox)
		{
			double value;
			return double.TryParse(textBox.Text, out value) ? value : 0.0;
		}

		private static void SetDouble(TextBox textBox, double value)
		{
			// Formats with the current culture, matching the parse in GetDouble.
			textBox.Text = value.ToString();
		}

		#region 画面

		/// <summary>
		/// Each AddX call appends a row, so the order of calls is the order on screen. Events are
		/// wired only at the end, after every control they touch exists.
		/// </summary>
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Text = "単線記号";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new Size(460, 560);
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			tabControl.Dock = DockStyle.Top;
			tabControl.Height = 510;
			tabControl.TabPages.Add(tabPageSymbol);
			tabControl.TabPages.Add(tabAssignedComponent);
			tabControl.TabPages.Add(tabPageLightData);
			this.Controls.Add(tabControl);

			// 記号
			TableLayoutPanel table = CreateTable(tabPageSymbol);
			textItemName = AddText(table, "名称");
			checkModelMode = AddCheck(table, "モデル寸法で描く");
			checkSymbolSizeWH = AddCheck(table, "幅と高さを別に指定する");
			textSymbolSize = AddText(table, "記号サイズ");
			textSymbolSizeW = AddText(table, "記号サイズ（幅）");
			textSymbolSizeH = AddText(table, "記号サイズ（高さ）");
			buttonRatio = AddButton(table, "縮尺ごとの倍率...");
			buttonSelectFigure = AddButton(table, "図形を選択");
			buttonDeleteSymbol = AddButton(table, "図形を削除");
			checkAddMark = AddCheck(table, "注記を付ける");
			textWidthLocation = AddText(table, "注記位置 X");
			textHeightLocation = AddText(table, "注記位置 Y");
			checkNoPrint = AddCheck(table, "注記を印刷しない");
			checkDiffuserWithBox = AddCheck(table, "ボックス付き");
			checkDiffuserMark = AddCheck(table, "吹出方向マーク");
			comboDirection = AddCombo(table, "吹出方向");
			foreach (DesignSymbolAirDirection direction in Enum.GetValues(typeof(DesignSymbolAirDirection)))
				comboDirection.Items.Add(direction);
			textMarkSize = AddText(table, "マークサイズ");
			textSeparation = AddText(table, "離れ");
			comboLineThickness = AddCombo(table, "線の太さ");
			checkBalloon = AddCheck(table, "バルーン");
			checkDrawMark = AddCheck(table, "マークを描く");

			// 割付部材
			table = CreateTable(tabAssignedComponent);
			buttonSelectParts = AddButton(table, "図面の部材を選択");
			buttonSelectPartsList = AddButton(table, "部材一覧から選択");
			buttonDeleteParts = AddButton(table, "割付部材を解除");
			checkAggregate = AddCheck(table, "集計する");
			textAggregateGroupKey = AddText(table, "集計グループ");
			textAggregateGroup1 = AddText(table, "集計分類1");
			textAggregateGroup2 = AddText(table, "集計分類2");
			textAggregateGroup3 = AddText(table, "集計分類3");
			checkSetTypeNumber = AddCheck(table, "型番を指定する");
			textTypeNumber = AddText(table, "型番");
			textHeightType = AddText(table, "高さの種類");
			textElectricLength = AddText(table, "長さ");
			textElectricKW = AddText(table, "電力(kW)");
			textElectricVA = AddText(table, "皮相電力(VA)");
			checkUseElectricW = AddCheck(table, "W で入力する");
			checkUseElectricKVA = AddCheck(table, "kVA で入力する");
			textElPhase = AddText(table, "相");
			textElVoltage = AddText(table, "電圧");
			textElOpeRatedCurrent = AddText(table, "定格電流");
			textElOpeMaxCurrent = AddText(table, "最大電流");
			textElConstructionSection = AddText(table, "工事区分");
			textElStartMethod = AddText(table, "始動方式");
			checkMoveWithWire = AddCheck(table, "配線と一緒に移動する");
			checkAutoOffsetForElectricWire = AddCheck(table, "配線から自動で離す");

			// 照明器具データ
			table = CreateTable(tabPageLightData);
			buttonImportLightData = AddButton(table, "照明器具データの取込...");
			textH_Name = AddText(table, "品番");
			textName1 = AddText(table, "器具名");
			textFlux1 = AddText(table, "光束");
			textN1 = AddText(table, "灯数");
			textMaint = AddText(table, "保守率");
			textLamp_Color = AddText(table, "色温度");
			textWat = AddText(table, "消費電力");
			textSunpo_D = AddText(table, "寸法 D");
			textSunpo_W = AddText(table, "寸法 W");
			textSunpo_H = AddText(table, "寸法 H");
			textMaker = AddText(table, "メーカー");
			checkProtectData = AddCheck(table, "データを保護する");
			textAttachmentAngle = AddText(table, "取付角度");

			Button buttonOK = new Button();
			buttonOK.Text = "OK";
			buttonOK.Location = new System.Drawing.Point(280, 525);
			buttonOK.Size = new Size(80, 26);
			buttonOK.Click += new EventHandler(OnOKClick);
			Button buttonCancel = new Button();
			buttonCancel.Text = "キャンセル";
			buttonCancel.DialogResult = DialogResult.Cancel;
			buttonCancel.Location = new System.Drawing.Point(370, 525);
			buttonCancel.Size = new Size(80, 26);
			this.Controls.Add(buttonOK);
			this.Controls.Add(buttonCancel);
			this.AcceptButton = buttonOK;
			this.CancelButton = buttonCancel;

			buttonSelectFigure.Click += delegate { Close(DialogResult.Abort); };
			buttonSelectParts.Click += delegate { Close(DialogResult.Ignore); };
			buttonSelectPartsList.Click += delegate { Close(DialogResult.Yes); };
			buttonImportLightData.Click += delegate { Close(DialogResult.Retry); };
			buttonDeleteSymbol.Click += new EventHandler(OnDeleteSymbolClick);
			buttonDeleteParts.Click += new EventHandler(OnDeletePartsClick);
			buttonRatio.Click += new EventHandler(OnRatioClick);
			textAttachmentAngle.Leave += delegate { if (AttachmentAngleChanged != null) AttachmentAngleChanged(this, EventArgs.Empty); };
			textSymbolSize.TextChanged += new EventHandler(OnSizeTextChanged);
			textSymbolSizeW.TextChanged += new EventHandler(OnSizeTextChanged);
			textSymbolSizeH.TextChanged += new EventHandler(OnSizeTextChanged);
			EventHandler enabledChanged = delegate { SetControlEnabled(); };
			checkModelMode.CheckedChanged += enabledChanged;
			checkSymbolSizeWH.CheckedChanged += enabledChanged;
			checkAddMark.CheckedChanged += enabledChanged;
			checkDiffuserMark.CheckedChanged += enabledChanged;
			checkSetTypeNumber.CheckedChanged += enabledChanged;
			textAggregateGroupKey.TextChanged += enabledChanged;
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Column 0 holds labels at a fixed 170 pixels and column 1 takes the rest; AutoScroll lets
		/// a long page scroll inside its tab.
		/// </summary>
		private static TableLayoutPanel CreateTable(TabPage page)
		{
			TableLayoutPanel table = new TableLayoutPanel();
			table.Dock = DockStyle.Fill;
			table.AutoScroll = true;
			table.ColumnCount = 2;
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 170F));
			table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			page.Controls.Add(table);
			return table;
		}

		private static void AddRow(TableLayoutPanel table, string label, Control control)
		{
			// The post-increment returns the old count as the new row index: the first call uses
			// row 0 and leaves RowCount at 1.
			int row = table.RowCount++;
			// Checkboxes and buttons pass a null label, leave column 0 empty and carry their text
			// on the control itself.
			if (label != null)
			{
				Label text = new Label();
				text.Text = label;
				text.AutoSize = true;
				text.Anchor = AnchorStyles.Left;
				table.Controls.Add(text, 0, row);
			}
			control.Anchor = AnchorStyles.Left | AnchorStyles.Right;
			table.Controls.Add(control, 1, row);
		}

		private static TextBox AddText(TableLayoutPanel table, string label)
		{
			TextBox textBox = new TextBox();
			AddRow(table, label, textBox);
			return textBox;
		}

		private static CheckBox AddCheck(TableLayoutPanel table, string label)
		{
			CheckBox checkBox = new CheckBox();
			checkBox.Text = label;
			checkBox.AutoSize = true;
			AddRow(table, null, checkBox);
			return checkBox;
		}

		private static ComboBox AddCombo(TableLayoutPanel table, string label)
		{
			ComboBox comboBox = new ComboBox();
			// DropDownList allows only listed items, which Direction and LineThickness rely on
			// when they read the selection.
			comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
			AddRow(table, label, comboBox);
			return comboBox;
		}

		private static Button AddButton(TableLayoutPanel table, string text)
		{
			Button button = new Button();
			button.Text = text;
			AddRow(table, null, button);
			return button;
		}

		#endregion

		#region 操作

		private void Close(DialogResult result)
		{
			// The result is set before closing, so the caller's ShowDialog returns this code
			// rather than the default Cancel.
			this.DialogResult = result;
			Close();
		}

		private void OnOKClick(object sender, EventArgs e)
		{
			// Only an empty name is rejected; a name made only of spaces passes.
			if (string.IsNullOrEmpty(ItemName))
			{
				ValleLia.Application.MessageBox.Show("名称を入力してください。", this.Text);
				textItemName.Focus();
				return;
			}
			Close(DialogResult.OK);
		}

		// サイズを手で変えたら、図形から測ったサイズではなくなる
		private void OnSizeTextChanged(object sender, EventArgs e)
		{
			// The Focused check separates user typing from programmatic changes made by LoadValues
			// or the size setters.
			if (((Control)sender).Focused && ClearNoSizeEdit != null)
				ClearNoSizeEdit(this, EventArgs.Empty);
		}

		private void OnDeleteSymbolClick(object sender, EventArgs e)
		{
			if (DeleteSymbol != null)
				DeleteSymbol(this, EventArgs.Empty);
			SetControlEnabled();
		}

		private void OnDeletePartsClick(object sender, EventArgs e)
		{
			if (DeleteParts != null)
				DeleteParts(this, EventArgs.Empty);
			SetControlEnabled();
		}

		private void OnRatioClick(object sender, EventArgs e)
		{
			// The width/height mode at click time decides which ratios and sizes the drop-down
			// edits.
			DesignSymbolRatioSettingDropDown dropDown = IsSymbolSizeWH
				? new DesignSymbolRatioSettingDropDown(symbolRatioByViewScaleW, symbolRatioByViewScaleH, SymbolSizeW, SymbolSizeH)
				: new DesignSymbolRatioSettingDropDown(symbolRatioByViewScale, SymbolSize);
			// Opens just below the button, using screen coordinates.
			dropDown.Location = buttonRatio.PointToScreen(new System.Drawing.Point(0, buttonRatio.Height));
			dropDown.DropDownClosed += delegate
			{
				// The mode is read again when the drop-down closes, and the fields are replaced
				// only then.
				if (IsSymbolSizeWH)
				{
					symbolRatioByViewScaleW = dropDown.GetSymbolRatioByViewScaleW();
					symbolRatioByViewScaleH = dropDown.GetSymbolRatioByViewScaleH();
				}
				else
				{
					symbolRatioByViewScale = dropDown.GetSymbolRatioByViewScale();
				}
			};
			dropDown.Show(this);
		}

		#endregion
	}
}
