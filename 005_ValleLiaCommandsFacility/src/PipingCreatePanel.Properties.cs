/*
 * Exposes the piping/duct creation panel's control state as typed properties and raises the
 * panel's custom events. Most getters read a control directly, and several return a fallback
 * (Auto, None, Flange3, Normal, 0 or null) when the control is hidden or holds no usable
 * selection. The setters for the sizes, single mode and the auto-size checkbox turn an internal
 * flag on while they change the controls and off afterwards, so anything reading that flag can
 * tell code-driven changes from user input. SizeType sets whether the flange alignment buttons are
 * visible, and that visibility decides what FlangeType returns. Enum-valued combos hold
 * ValueListItem entries, and their Value strings go through StringConvert.ToEnum on both read and
 * write.
 */
using ValleLia.Commands;
using ValleLia.Commands.Drawing;
using ValleLia.Commands.DWGdirect;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using static ValleLia.Entities.Facility.ElRack;
using static ValleLia.Entities.Facility.ElRackParts;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// パネル
	/// </summary>
	public partial class PipingCreatePanel : System.Windows.Forms.UserControl, ICommandChildPanel, IMoveFocusByEnterKey
	{
		#region プロパティ

		/// <summary>
		/// 大きさ１コンボボックスの内容設定
		/// </summary>
		public string SizeType
		{
			get
			{
				return this.sizeType;
			}
			set
			{
				// Only a real change of category does anything; assigning the same string again
				// leaves the buttons untouched.
				if (this.sizeType != value)
				{
					this.sizeType = value;

					// When drawingMode is 2, the alignment buttons keep whatever visibility they
					// already had; in any other mode it follows the new category.
					if (this.drawingMode != 2)
					{
						bool showSettingButton = (ValleLia.Entities.FacilityItems.Size.IsCircleDuctCategory(value) || ValleLia.Entities.FacilityItems.Size.IsRectMetalDuctCategory(this.sizeType)) ? true : false; //パンチング孔アライメント用に丸ダクトカテゴリ、ステンレス製矩形ダクト の場合はボタン表示

						//丸ダクトだったらアライメント設定ボタンを出す
						this.buttonAlignmentF3.Visible = showSettingButton;
						// All three alignment buttons share one visibility, so when they are
						// hidden FlangeType reads Flange3 whichever button is checked.
						this.buttonAlignmentF1.Visible = showSettingButton;
						this.buttonAlignmentF0.Visible = showSettingButton;
					}
				}
			}
		}

		/// <summary>
		/// 大きさ有効
		/// </summary>
		public bool EnabledSize
		{
			get
			{
				// Only size1ComboBox's enabled state is reported; the second and third size combos
				// are not consulted.
				return this.size1ComboBox.Enabled;
			}
		}

		/// <summary>
		/// 大きさ１
		/// </summary>
		public double Size1
		{
			get
			{
				return this.size1ComboBox.ValueDouble;
			}
			set
			{
				// The flag is true only while this setter changes the combo, which marks the
				// resulting combo change as programmatic.
				this.notChangeConnectSizeMode = true;

				// A zero or negative value means no explicit size, and the first list entry is
				// shown instead: value 0 with items "A","B" and text "B" ends with text "A". A
				// combo showing "メイン管と同じ" keeps that text. With an empty list, the value goes to
				// ValueDouble unchanged.
				if (value <= 0 && 0 < this.size1ComboBox.Items.Count)
				{
					if (this.size1ComboBox.Text != "メイン管と同じ") this.size1ComboBox.Text = this.size1ComboBox.Items[0] as string;
				}
				else this.size1ComboBox.ValueDouble = value;

				this.notChangeConnectSizeMode = false;
			}
		}

		/// <summary>
		/// 大きさ２
		/// </summary>
		public double Size2
		{
			get
			{
				return this.size2ComboBox.ValueDouble;
			}
			set
			{
				this.notChangeConnectSizeMode = true;

				// Same rule as Size1, applied to size2ComboBox.
				if (value <= 0 && 0 < this.size2ComboBox.Items.Count)
				{
					if (this.size2ComboBox.Text != "メイン管と同じ") this.size2ComboBox.Text = this.size2ComboBox.Items[0] as string;
				}
				else this.size2ComboBox.ValueDouble = value;

				this.notChangeConnectSizeMode = false;
			}
		}

		/// <summary>
		/// 大きさ３
		/// </summary>
		public double Size3
		{
			get
			{
				return this.size3ComboBox.ValueDouble;
			}
			set
			{
				this.notChangeConnectSizeMode = true;

				// Same rule as Size1, applied to size3ComboBox.
				if (value <= 0 && 0 < this.size3ComboBox.Items.Count)
				{
					if (this.size3ComboBox.Text != "メイン管と同じ") this.size3ComboBox.Text = this.size3ComboBox.Items[0] as string;
				}
				else this.size3ComboBox.ValueDouble = value;

				this.notChangeConnectSizeMode = false;
			}
		}

		/// <summary>
		/// 大きさ(冷媒管用)
		/// </summary>
		public string SizeRefrigerantPipe
		{
			get
			{
				return this.sizeRefrigerantPipeComboBox.Text; 
			}
			set
			{
				this.sizeRefrigerantPipeComboBox.Text = value;
			}
		}

		/// <summary>
		/// 大きさ(バスダクト用)
		/// </summary>
		public string SizeBusdust
		{
			get
			{
				return this.sizeBusductComboBox.Text;
			}
			set
			{
				this.sizeBusductComboBox.Text = value;
			}
		}

		/// <summary>
		/// 大きさ１（文字列）
		/// </summary>
		public string Size1Text
		{
			get
			{
				return this.size1ComboBox.Text;
			}
			set
			{
				// Unlike Size1's setter, this writes the raw text without raising
				// notChangeConnectSizeMode.
				this.size1ComboBox.Text = value;
			}
		}

		/// <summary>
		/// 大きさ２（文字列）
		/// </summary>
		public string Size2Text
		{
			get
			{
				return this.size2ComboBox.Text;
			}
			set
			{
				this.size2ComboBox.Text = value;
			}
		}

		/// <summary>
		/// 大きさ３（文字列）
		/// </summary>
		public string Size3Text
		{
			get
			{
				return this.size3ComboBox.Text;
			}
			set
			{
				this.size3ComboBox.Text = value;
			}
		}

		/// <summary>
		/// Single Ｗ配管の場合はこれを使用しない（プロパティはセットは出来る
		/// </summary>
		public SingleModeFlag SingleMode
		{
			get
			{
				// Single takes precedence over Double when reading, and if neither radio button is
				// checked the result is Auto.
				if (this.singleRadioButton.Checked) return SingleModeFlag.Single;
				if (this.doubleRadioButton.Checked) return SingleModeFlag.Double;

				return SingleModeFlag.Auto;
			}
			set
			{
				// The flag is true only while this setter checks a radio button, so the radio
				// changes it causes can be recognized as not coming from the user.
				this.notUserOperationSingleModeChanged = true;

				if (value == SingleModeFlag.Single)
				{
					this.singleRadioButton.Checked = true;
				}
				else if (value == SingleModeFlag.Double)
				{
					this.doubleRadioButton.Checked = true;
				}
				else
				{
					// Auto can be selected only while its radio button is visible; otherwise
					// Double is checked, so reading the property back gives Double rather than
					// Auto.
					if (this.autoRadioButton.Visible)
					{
						this.autoRadioButton.Checked = true;
					}
					else
					{
						this.doubleRadioButton.Checked = true;
					}
				}

				this.notUserOperationSingleModeChanged = false;
			}
		}

		/// <summary>
		/// 区分集合品番ID
		/// </summary>
		public uint PartsSubSetID
		{
			get
			{
				// Returns 0 both when nothing is selected and when the selected node is not a
				// PartsSubSet.
				if (this.partsSubSetComboBox.SelectedObject != null)
				{
					if (this.partsSubSetComboBox.SelectedObject is ValleLia.Entities.Facility.PartsSubSet)
					{
						ValleLia.Entities.Facility.PartsSubSet subSet = this.partsSubSetComboBox.SelectedObject as ValleLia.Entities.Facility.PartsSubSet;
						return subSet.ID;
					}
					else
					{
						return 0;
					}
				}
				else
				{
					return 0;
				}
			}
			set
			{
				// The ID is turned into a tree path by GetPartsSubSetPath. An ID that yields a
				// null or empty path leaves the current selection and its dependent settings as
				// they were.
				if (this.partsSubSetComboBox.Items != null)
				{
					string path = GetPartsSubSetPath(value);

					if (!string.IsNullOrEmpty(path))
					{
						this.partsSubSetComboBox.SelectedPath = path;
						//プロパティを設定してもイベントが起動しないので呼び出し先で実行.
						this.SetPlanSubsetByPartsSubSet();
						this.SetWiringMaterialByPartsSubSet();
						// Invalidate(true) repaints the panel together with its child controls
						// after the dependent settings have been updated.
						this.Invalidate(true);
					}
				}
			}
		}

		/// <summary>
		/// 区分集合品番
		/// </summary>
		public ValleLia.Entities.Facility.PartsSubSet PartsSubSet
		{
			get
			{
				// Uses the same selection check as PartsSubSetID but returns the object itself, or
				// null.
				if (this.partsSubSetComboBox.SelectedObject != null)
				{
					if (this.partsSubSetComboBox.SelectedObject is ValleLia.Entities.Facility.PartsSubSet)
					{
						return this.partsSubSetComboBox.SelectedObject as ValleLia.Entities.Facility.PartsSubSet;
					}
					else
					{
						return null;
					}
				}
				else
				{
					return null;
				}
			}
		}

		/// <summary>
		/// 区分集合品番用のObjectTreeComboBoxを取得します。
		/// </summary>
		public ObjectTreeComboBox PartsSubSetComboBox
		{
			get => partsSubSetComboBox;
		}

		/// <summary>
		/// スポイトボタンのチェック状態
		/// </summary>
		public bool SpoitButtonChecked { get { return this.spoitButton.Checked; } set { this.spoitButton.Checked = value; } }

		/// <summary>
		/// バスダクトの蓋取付け方向
		/// </summary>
		public ValleLia.Entities.Facility.ElRack.BusductSideCoverVectors BusductSideCoverVector
		{
			get
			{
				// The combo is read only when the category is exactly "バスダクト系"; for any other
				// category the result is Auto.
				if (this.sizeType != "バスダクト系") return ValleLia.Entities.Facility.ElRack.BusductSideCoverVectors.Auto;

				// The selected ValueListItem's Value string is converted to the cover-direction
				// enum.
				ValleLia.Entities.Facility.ElRack.BusductSideCoverVectors vector = ValleLia.Math.StringConvert.ToEnum<ValleLia.Entities.Facility.ElRack.BusductSideCoverVectors>((this.sideCoverVectorComboBox.Items[this.sideCoverVectorComboBox.SelectedIndex] as ValleLia.Tools.ValueListItem).Value);

				return vector;
			}
			set
			{
				// Selects the first item whose converted Value equals the argument. If no item
				// matches, the current selection stays unchanged.
				for (int i = 0; i < this.sideCoverVectorComboBox.Items.Count; i++)
				{
					ValleLia.Tools.ValueListItem valueListItem = this.sideCoverVectorComboBox.Items[i] as ValleLia.Tools.ValueListItem;

					if (value == ValleLia.Math.StringConvert.ToEnum<ValleLia.Entities.Facility.ElRack.BusductSideCoverVectors>(valueListItem.Value))
					{
						this.sideCoverVectorComboBox.SelectedIndex = i;
						break;
					}
				}
			}
		}

		/// <summary>
		/// 厚さ方向 正逆
		/// </summary>
		public bool ReverseVerticalVector
		{
			get
			{
				return this.reverseVerticalVectorCheckBox.Checked;
			}
			set
			{
				this.reverseVerticalVectorCheckBox.Checked = value;
			}
		}

		/// <summary>
		/// 厚さ方向（正逆）設定の表示/非表示を取得する。
		/// </summary>
		public bool VisibleReverseVerticalVector { get => this.reverseVerticalVectorCheckBox.Visible; }

		/// <summary>
		/// ラック両側
		/// </summary>
		public bool RackBothSides
		{
			get
			{
				return this.rackBothSidescheckBox.Checked;
			}
			set
			{
				this.rackBothSidescheckBox.Checked = value;
			}
		}

		/// <summary>
		/// ラック両側の表示状態
		/// </summary>
		public bool VisibleRackBothSides { get => this.rackBothSidescheckBox.Visible; }

		/// <summary>
		/// 大きさ自動調整
		/// </summary>
		public bool SizeCheckBoxChecked
		{
			get { return this.sizeCheckBox.Checked; }
			set
			{
				// Outside plan mode the assignment is ignored and the checkbox keeps its state.
				if (this.planMode)	// 平面図以外ではスルー
				{
					this.notChangeConnectSizeMode = true;
					this.sizeCheckBox.Checked = value;
					this.notChangeConnectSizeMode = false;
				}
			}
		}

		/// <summary>
		/// T16Turn
		/// </summary>
		public bool T16CheckBoxChecked
		{
			get
			{
				// Reads as on only while the box is both enabled and checked. The setter writes
				// Checked regardless of Enabled, so a disabled but checked box reads false.
				return	( checkBoxT16.Enabled && checkBoxT16.Checked ) ? true : false;
			}
			set
			{
				checkBoxT16.Checked = value;
			}
		}

		/// <summary>
		/// フランジ１か３か
		/// </summary>
		public ValleLia.Entities.Facility.FacilityEntity.FlangeTypeFlag FlangeType
		{
			get
			{
				// Hidden alignment buttons mean the size category has no alignment choice, and
				// Flange3 is returned.
				if (!this.buttonAlignmentF3.Visible) return FacilityEntity.FlangeTypeFlag.Flange3;
				if (this.buttonAlignmentF1.Checked) return FacilityEntity.FlangeTypeFlag.Flange1;
				if (this.buttonAlignmentF0.Checked) return FacilityEntity.FlangeTypeFlag.Flange0;
				return FacilityEntity.FlangeTypeFlag.Flange3;
			}
			set
			{
				// Exactly one of the three buttons ends up checked; any value other than Flange1
				// or Flange0 selects F3.
				if (value == FacilityEntity.FlangeTypeFlag.Flange1)
				{
					this.buttonAlignmentF3.Checked = false;
					this.buttonAlignmentF1.Checked = true;
					this.buttonAlignmentF0.Checked = false;
					return;
				}

				if (value == FacilityEntity.FlangeTypeFlag.Flange0)
				{
					this.buttonAlignmentF3.Checked = false;
					this.buttonAlignmentF1.Checked = false;
					this.buttonAlignmentF0.Checked = true;
					return;
				}

				this.buttonAlignmentF3.Checked = true;
				this.buttonAlignmentF1.Checked = false;
				this.buttonAlignmentF0.Checked = false;
			}
		}

		/// <summary>
		/// Ｌ型配線用電線管の表示状態
		/// </summary>
		public FacilityEntity.DisplayLevelFlag ElBeamDisplayLevel
		{
			get
			{
				// Same pattern as FlangeType: a hidden Normal button yields Normal, and otherwise
				// Simple is tested before MoreSimple.
				if (!this.buttonElBeamNormal.Visible) return FacilityEntity.DisplayLevelFlag.Normal;
				if (this.buttonElBeamSimple.Checked) return FacilityEntity.DisplayLevelFlag.Simple;
				if (this.buttonElBeamMoreSimple.Checked) return FacilityEntity.DisplayLevelFlag.MoreSimple;
				return FacilityEntity.DisplayLevelFlag.Normal;
			}
			set
			{
				// Exactly one display-level button ends up checked; any value other than Simple or
				// MoreSimple selects Normal.
				if (value == FacilityEntity.DisplayLevelFlag.Simple)
				{
					this.buttonElBeamNormal.Checked = false;
					this.buttonElBeamSimple.Checked = true;
					this.buttonElBeamMoreSimple.Checked = false;
					return;
				}
				else if (value == FacilityEntity.DisplayLevelFlag.MoreSimple)
				{
					this.buttonElBeamNormal.Checked = false;
					this.buttonElBeamSimple.Checked = false;
					this.buttonElBeamMoreSimple.Checked = true;
					return;
				}
				else
				{
					this.buttonElBeamNormal.Checked = true;
					this.buttonElBeamSimple.Checked = false;
					this.buttonElBeamMoreSimple.Checked = false;
				}
			}
		}
		/// <summary>
		/// ラックカバータイプ
		/// </summary>
		public RackCoverTypes RackCoverType
		{
			get
			{
				// A hidden cover-type combo reads as None; otherwise the selected item's Value is
				// converted to RackCoverTypes.
				if (this.rackCoverTypeComboBox.Visible == false) return RackCoverTypes.None;

				int index = this.rackCoverTypeComboBox.SelectedIndex;
				return StringConvert.ToEnum<RackCoverTypes>((this.rackCoverTypeComboBox.Items[index] as ValueListItem).Value);
			}
			set
			{
				// Selects the first item whose converted Value matches. An unmatched value leaves
				// the selection unchanged.
				for (int i = 0; i < this.rackCoverTypeComboBox.Items.Count; i++)
				{
					ValueListItem valueListItem = this.rackCoverTypeComboBox.Items[i] as ValueListItem;

					if (value == StringConvert.ToEnum<RackCoverTypes>(valueListItem.Value))
					{
						this.rackCoverTypeComboBox.SelectedIndex = i;
						break;
					}
				}
			}
		}

		/// <summary>
		/// ラックカバータイプの表示/非表示を取得する。
		/// </summary>
		public bool VisibleRackCoverType => this.rackCoverTypeComboBox.Visible;

		/// <summary>
		/// 使途マークを作図しないかどうか
		/// </summary>
		public bool PurposeMarkHide
		{
			get
			{
				// Returns the inverse of the purpose-mark checkbox: a checked box means the mark
				// is drawn, so this reads false.
				bool val = (this.checkBoxPurposeMark.Checked) ? false : true;
				return val;
			}
			set
			{
				// false maps to 1, which checks the box, and true maps to 0, which clears it, so
				// the setter is the exact inverse of the getter.
				byte val = (value == false) ? (byte)1 : (byte)0;
				this.checkBoxPurposeMark.Checked = (val == 0) ? false : true;
			}
		}

		/// <summary>
		/// 縦・横選択ボタン
		/// </summary>
		public bool IsHSelectBusduct
		{
			get
			{
				// Horizontal is recognized only by the exact key "HSelectBusduct"; any other key,
				// including "WSelectBusduct", reads as false.
				bool val = (this.whSelectButton.ButtonImageKey == "HSelectBusduct") ? true : false;
				return val;
			}
			set
			{
				//ラック幅変更（縦・横選択）ボタンのイメージキーを変更する。
				if (value == true)
				{
					this.whSelectButton.ButtonImageKey = "HSelectBusduct";
				}
				else
				{
					this.whSelectButton.ButtonImageKey = "WSelectBusduct";
				}
			}
		}

		/// <summary>
		/// Gives callers the raw image key rather than the true/false reading of IsHSelectBusduct.
		/// </summary>
		public string WhSelectButtonImageKey { get => this.whSelectButton.ButtonImageKey; }

		/// <summary>
		/// 配線材選択モード
		/// </summary>
		public int MaterialMode
		{
			get
			{
				return this.materialMode;
			}
		}

		/// <summary>
		/// WiringMaterial
		/// </summary>
		public WiringMaterialInfo WiringMaterial
		{
			get
			{
				// While the value box is hidden this returns null, even if an item is still
				// selected in it.
				if (!wiringMaterialValueBox.Visible) return null;

				return this.wiringMaterialValueBox.SelectedItem as WiringMaterialInfo;
			}
			set
			{
				// A null material is passed on as ID 0 and handled by the ID setter's fallback.
				if (value != null) WiringMaterialID = (value.ID);
				else WiringMaterialID = 0;
			}
		}

		/// <summary>
		/// WiringMaterialID
		/// </summary>
		public uint WiringMaterialID
		{
			get
			{
				// Returns 0 when the box is hidden or when the selected item is not a
				// WiringMaterialInfo.
				if (! this.wiringMaterialValueBox.Visible) return 0U;
				WiringMaterialInfo info = this.wiringMaterialValueBox.SelectedItem as WiringMaterialInfo;
				if (info == null) return 0U;
				return info.ID;
			}
			set
			{
				bool selectItems = false;
				// The loop does not stop at a match, so if several items share the ID, the last of
				// them ends up selected.
				for (uint i = 0; i < this.wiringMaterialValueBox.Items.Count; i++)
				{
					WiringMaterialInfo info = this.wiringMaterialValueBox.Items[(int)i] as WiringMaterialInfo;
					if (info != null && info.ID == value)
					{
						this.wiringMaterialValueBox.SelectedIndex = (int)i;
						selectItems = true;
					}
				}

				// If no item has the ID, the first item is selected; this includes 0 from a null
				// WiringMaterial unless some item has ID 0. An empty list is left without a
				// selection.
				if (!selectItems && this.wiringMaterialValueBox.Items.Count >= 1)
				{
					this.wiringMaterialValueBox.SelectedIndex = 0;
				}
			}
		}

		/// <summary>
		/// Layer
		/// </summary>
		public string LayerName { get { return this.layerName; } set { this.layerName = value; } }

		/// <summary>
		/// 配線管理必須か
		/// </summary>
		public bool IsWireManagementSave
		{
			get
			{
				// Requires the cable-select button to be visible and at least one entry in cables;
				// a null or empty cables list gives false.
				return (this.flatButtonCableSelect.Visible && cables != null && cables.Count > 0);
			}
		}

		#endregion
		#region イベント

		/// <summary>
		/// 大きさ変更イベントを発生させる
		/// </summary>
		protected void raise_SizeTextChanged(object sender, EventArgs e)
		{
			// The delegate is copied to a local before the null check, so a handler removed
			// between the check and the call cannot cause a null invocation. Every raise method
			// below follows this pattern.
			EventHandler handler = this.SizeTextChanged;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// 大きさ自動調整チェックボックスの値が変わったとき
		/// </summary>
		public event EventHandler SizeCheckBoxChanged;

		protected void raise_SizeCheckBoxChanged(object sender, EventArgs e)
		{
			EventHandler handler = this.SizeCheckBoxChanged;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// スポイトボタンのクリックイベント
		/// </summary>
		public event EventHandler SpoitButtonClick;

		protected void raise_SpoitButtonClick(object sender, EventArgs e)
		{
			EventHandler handler = this.SpoitButtonClick;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// ダクチュレータボタンのクリックイベント
		/// </summary>
		public event EventHandler DuctulatorButtonClick;

		protected void raise_DuctulatorButtonClick(object sender, EventArgs e)
		{
			EventHandler handler = this.DuctulatorButtonClick;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// 接続大きさ選択イベント
		/// </summary>
		public event EventHandler ConnectSizeSelected;

		protected void raise_ConnectSizeSelected(object sender, EventArgs e)
		{
			EventHandler handler = this.ConnectSizeSelected;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// フランジボタンのクリックイベント
		/// </summary>
		public event EventHandler FlangeButtonClick;

		protected void raise_FlangeButtonClick(object sender, EventArgs e)
		{
			EventHandler handler = this.FlangeButtonClick;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// 表示レベル設定ボタンのクリックイベント
		/// </summary>
		public event EventHandler DisplayLevelButtonClick;

		protected void raise_DisplayLevelButtonClick(object sender, EventArgs e)
		{
			EventHandler handler = this.DisplayLevelButtonClick;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// 「■」ボタンのクリックイベント
		/// </summary>
		public event EventHandler FlatButtonUpClick;

		protected void raise_FlatButtonUpClick(object sender, EventArgs e)
		{
			EventHandler handler = this.FlatButtonUpClick;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// 「□」ボタンのクリックイベント
		/// </summary>
		public event EventHandler FlatButtonDnClick;

		protected void raise_FlatButtonDnClick(object sender, EventArgs e)
		{
			EventHandler handler = this.FlatButtonDnClick;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// 区分集合品番非選択と冷媒管大きさ選択イベント
		/// </summary>
		public event EventHandler NoPartsSubSetRefrigerantPipeSelected;

		protected void raise_NoPartsSubSetRefrigerantPipeSelected(object sender, EventArgs e)
		{
			EventHandler handler = this.NoPartsSubSetRefrigerantPipeSelected;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// 配線材設定ボタンのクリックイベント
		/// </summary>
		public event EventHandler WiringMaterialConfigureButtonClick;

		protected void raise_WiringMaterialConfigureButtonClick(object sender, EventArgs e)
		{
			EventHandler handler = this.WiringMaterialConfigureButtonClick;
			if (handler != null) handler(sender, e);
		}

		/// <summary>
		/// 配管or配線ドロップダウンリストが変更されたか
		/// </summary>
		public event EventHandler PipeOrDuctSelectedChanged;

		protected void raise_PipeOrDuctSelectedChanged(object sender, EventArgs e)
		{
			// The sender is forwarded as given rather than replaced by this panel, so subscribers
			// see whichever control the caller passes in.
			EventHandler handler = this.PipeOrDuctSelectedChanged;
			if (handler != null) handler(sender, e);
		}

		#endregion

	}
}
