/*
 * Drives the size-entry area of the piping attribute panel: up to three numbered size combo boxes
 * with labels, a combined refrigerant-pipe size combo, a busduct size combo, and read-only queries
 * on the state of nearby buttons. SetSizeList is the main entry point. It lays out and fills the
 * controls for the given size type, material mode and plan mode, then calls AcquireSizeParameters
 * and, for refrigerant pipes, redistributes the "メイン管と同じ" entry. SetRefrigerantPipeSizeList stores
 * the refrigerant size setting and fills the combined combo. Once the numbered combos hold items,
 * it re-syncs the selection and the left-to-right order. The SameAsMainControl field (1 to 3)
 * names the numbered combo that carries the "メイン管と同じ" entry. ReplaceSizeControl and SetSizeList
 * write it, and IsSelectedConnectSize and SetSameAsMainTextToSizeControl read it. A drawingMode of
 * 0 is what adds the "メイン管と同じ" entries.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using SpreadsheetGear;
using static ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using static ValleLia.Entities.Facility.PartsSubSet;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.General;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Commands.Drawing;
using ValleLia.Commands.DWGdirect;
using ValleLia.Commands.Parts;
using Point = System.Drawing.Point;

namespace ValleLia.Commands.Facility
{
	//----------------------------------------------------------
	//配管属性Panel
	//----------------------------------------------------------
	public partial class PipingCreatePanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
	{

		/// <summary>
		/// Reports the ductulator button's Enabled flag. SetSizeList sets it false for an empty
		/// size type and for refrigerant categories, and true otherwise, but only while the button
		/// is visible.
		/// </summary>
		public bool IsEnabledDuctulatorButton()
		{
			bool result = this.ductulatorButton.Enabled;
			GC.KeepAlive(this);
			return result;
		}

		public bool IsVisibleDuctulatorButton()
		{
			bool result = this.ductulatorButton.Visible;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Reflects SetSizeList's choice: the button is hidden for material modes 0 and 6 with an
		/// empty size type. For other nonzero material modes it is shown only when a second size
		/// list exists.
		/// </summary>
		public bool IsWHChangeVisible()
		{
			bool result = this.whChangeButton.Visible;
			GC.KeepAlive(this);
			return result;
		}

		public bool IsVisibleElCalcButton()
		{
			bool result = this.flatButtonCableCalc.Visible;
			GC.KeepAlive(this);
			return result;
		}

		public bool IsEnableElCalcButton()
		{
			bool result = this.flatButtonCableCalc.Enabled;
			GC.KeepAlive(this);
			return result;
		}

		public bool IsEnableCableSelectButton()
		{
			bool result = this.flatButtonCableSelect.Enabled;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Returns true only when the check box is both visible and enabled, so a hidden box that
		/// is still enabled counts as not usable.
		/// </summary>
		public bool IsEnableT16CheckBox()
		{
			bool result;
			if (this.checkBoxT16.Visible && this.checkBoxT16.Enabled)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			GC.KeepAlive(this);
			return result;
		}

		public bool IsVisibleT16CheckBox()
		{
			bool result = this.checkBoxT16.Visible;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Checks only the combo named by SameAsMainControl. For example, with SameAsMainControl 2,
		/// size1ComboBox showing the text does not count. Any value outside 1 to 3 returns false.
		/// This is a text comparison, so typed text counts as well as a selected item.
		/// </summary>
		public bool IsSelectedConnectSize()
		{
			if (this.SameAsMainControl == 1)
			{
				string control1ConnectSize = "メイン管と同じ";
				if (this.size1ComboBox.Text == control1ConnectSize)
				{
					GC.KeepAlive(this);
					return true;
				}
			}

			if (this.SameAsMainControl == 2)
			{
				string control2ConnectSize = "メイン管と同じ";
				if (this.size2ComboBox.Text == control2ConnectSize)
				{
					GC.KeepAlive(this);
					return true;
				}
			}

			if (this.SameAsMainControl == 3)
			{
				string control3ConnectSize = "メイン管と同じ";
				if (this.size3ComboBox.Text == control3ConnectSize)
				{
					GC.KeepAlive(this);
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// True while SizeCheckBoxChecked is false. Callers enable the size combos with the
		/// negation, so the combos are editable only while the size check box is checked.
		/// </summary>
		public bool IsSelectedPurposeSize()
		{
			return (!this.SizeCheckBoxChecked);
		}

		/// <summary>
		/// Does nothing unless ConnectSizeMode is set. The numbered combo is chosen by
		/// SameAsMainControl, while the refrigerant and busduct combos always get the text. Setting
		/// SizeCheckBoxChecked makes IsSelectedPurposeSize return false afterwards.
		/// </summary>
		public void UpdateSelectedConnectSize()
		{
			if (ConnectSizeMode)
			{
				if (this.SameAsMainControl == 1)
				{
					this.size1ComboBox.Text = "メイン管と同じ";
				}

				if (this.SameAsMainControl == 2)
				{
					this.size2ComboBox.Text = "メイン管と同じ";
				}

				if (this.SameAsMainControl == 3)
				{
					this.size3ComboBox.Text = "メイン管と同じ";
				}
				this.sizeRefrigerantPipeComboBox.Text = "メイン管と同じ";
				this.sizeBusductComboBox.Text = "メイン管と同じ";
				if (this.sizeCheckBox.Visible)
				{
					this.SizeCheckBoxChecked = true;
				}
			}
		}

		// 冷媒配管のサイズ一覧をセットする
		public void SetRefrigerantPipeSizeList(Tools.RefrigerantSizeSetting refrigerantSizeSetting)
		{
			// Kept in the field so that IsReplaceSizeControl and SetRefrigerantPipSize can use it
			// later.
			this.refrigerantSizeSetting = refrigerantSizeSetting;

			// The list is cleared even when the setting is null, which leaves at most the
			// "メイン管と同じ" head entry added below.
			this.sizeRefrigerantPipeComboBox.Items.Clear();
			if (this.refrigerantSizeSetting != null && this.refrigerantSizeSetting.Count > 0)
			{
				// Starts from the combo's own size, so the drop-down is never narrower than the
				// box. Example: with a 120 px box and items measuring 90 and 150 px, DropDownWidth
				// becomes 150.
				Size sizeMax = this.sizeRefrigerantPipeComboBox.Size;
				for (int i = 0; i < this.refrigerantSizeSetting.Count; i++)
				{
					string nameText = " ";
					// The display text is the parenthesized name, a space, then the size text.
					RefrigerantSizeItem item = new RefrigerantSizeItem(this.refrigerantSizeSetting.get_NameTextWithParenthesis(i) + nameText + this.refrigerantSizeSetting.get_SizeText(i), this.refrigerantSizeSetting[i], this.refrigerantSizeSetting.get_Item(i));
					this.sizeRefrigerantPipeComboBox.Items.Add(item);
					Size size = TextRenderer.MeasureText(item.Name, this.sizeRefrigerantPipeComboBox.Font);
					if (sizeMax.Width < size.Width)
					{
						sizeMax.Width = size.Width;
					}
				}
				this.sizeRefrigerantPipeComboBox.DropDownWidth = sizeMax.Width;
			}

			// In drawingMode 0, an item with null size info is placed at index 0.
			// SetRefrigerantPipSize treats a null-info item as the "メイン管と同じ" entry.
			if (this.drawingMode == 0)
			{
				string sizeConnectText = "メイン管と同じ";
				string primaryTextString = "";
				this.sizeRefrigerantPipeComboBox.Items.Insert(0, new RefrigerantSizeItem(sizeConnectText, primaryTextString, null));
			}

			// Runs only after SetSizeList has filled the numbered combos. The connect-size flag is
			// read before ReplaceSizeControl resets SameAsMainControl, then applied to the new
			// layout.
			if (this.size1ComboBox.Items.Count > 0)
			{
				SetRefrigerantPipSize();
				bool isSelectedConnectSize = IsSelectedConnectSize();
				ReplaceSizeControl(this.refrigerantPipeSizeflatButton.Right);
				SetSameAsMainTextToSizeControl(isSelectedConnectSize);
			}
			return;
		}
		/// <summary>
		/// Chains the numbered combos left to right from x = right, with each Left set to the
		/// previous combo's Right. SameAsMainControl is reset to 1, then set to whichever combo
		/// ends up first. Example: when gas size is not first and size3 is visible, the order
		/// becomes size3, size1, size2 and SameAsMainControl is 3.
		/// </summary>
		public void ReplaceSizeControl(int right)
		{
			this.SameAsMainControl = 1;
			if (IsReplaceSizeControl() == true)
			{
				if (this.size3ComboBox.Visible)
				{
					this.SameAsMainControl = 3;
					this.size3ComboBox.Left = right;
					this.size1ComboBox.Left = this.size3ComboBox.Right;
					this.size2ComboBox.Left = this.size1ComboBox.Right;
				}
				else
				{
					this.SameAsMainControl = 2;
					this.size2ComboBox.Left = right;
					this.size1ComboBox.Left = this.size2ComboBox.Right;
				}
			}
			else
			{
				this.size1ComboBox.Left = right;
				this.size2ComboBox.Left = this.size1ComboBox.Right;
				this.size3ComboBox.Left = this.size2ComboBox.Right;
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// True only when a refrigerant size setting exists and reports that gas size does not come
		/// first. With no setting, the standard 1-2-3 order is kept.
		/// </summary>
		public bool IsReplaceSizeControl()
		{
			bool result;
			if (this.refrigerantSizeSetting != null && this.refrigerantSizeSetting.IsGasSizeFirst() == false)
			{
				result = true;
			}
			else
			{
				result = false;
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Puts the "メイン管と同じ" entry in the combo named by SameAsMainControl and removes it from the
		/// other two. Each SizeN value is read before Items is edited and written back afterwards,
		/// so editing the lists does not lose the current values. When isSelectedConnectSize is
		/// true, the leading combo's value is written back as 0. Nothing happens when drawingMode
		/// is 1 or SizeType is empty.
		/// </summary>
		public void SetSameAsMainTextToSizeControl(bool isSelectedConnectSize)
		{
			if (this.drawingMode != 1)
			{
				if (!string.IsNullOrEmpty(this.SizeType))
				{
					// The flag stays true across all the list and value rewrites and is cleared
					// before the early return.
					this.notEventSizeTextChanged = true;
					if (this.SameAsMainControl == 1)
					{
						if (this.size1ComboBox.Items.Count > 0)
						{
							double size1 = this.Size1;
							if (isSelectedConnectSize)
							{
								size1 = 0;
							}
							// Only index 0 is inspected, so repeated calls do not insert a second
							// entry.
							if ((string)this.size1ComboBox.Items[0] != "メイン管と同じ")
							{
								string control1ConnectSize = "メイン管と同じ";
								this.size1ComboBox.Items.Insert(0, control1ConnectSize);
							}
							this.Size1 = size1;
						}

						if (this.size2ComboBox.Items.Count > 0)
						{
							double size2 = this.Size2;
							// Only a leading entry is removed; the entry is always inserted at
							// index 0.
							if ((string)this.size2ComboBox.Items[0] == "メイン管と同じ")
							{
								this.size2ComboBox.Items.RemoveAt(0);
							}
							this.Size2 = size2;
						}

						if (this.size3ComboBox.Items.Count > 0)
						{
							double size3 = this.Size3;
							if ((string)this.size3ComboBox.Items[0] == "メイン管と同じ")
							{
								this.size3ComboBox.Items.RemoveAt(0);
							}
							this.Size3 = size3;
						}
					}

					if (this.SameAsMainControl == 2)
					{
						if (this.size2ComboBox.Items.Count > 0)
						{
							double size2 = this.Size2;
							if (isSelectedConnectSize)
							{
								size2 = 0;
							}
							if ((string)this.size2ComboBox.Items[0] != "メイン管と同じ")
							{
								string control2ConnectSize = "メイン管と同じ";
								this.size2ComboBox.Items.Insert(0, control2ConnectSize);
							}
							this.Size2 = size2;
						}

						if (this.size1ComboBox.Items.Count > 0)
						{
							double size1 = this.Size1;
							if ((string)this.size1ComboBox.Items[0] == "メイン管と同じ")
							{
								this.size1ComboBox.Items.RemoveAt(0);
							}
							this.Size1 = size1;
						}

						if (this.size3ComboBox.Items.Count > 0)
						{
							double size3 = this.Size3;
							if ((string)this.size3ComboBox.Items[0] == "メイン管と同じ")
							{
								this.size3ComboBox.Items.RemoveAt(0);
							}
							this.Size3 = size3;
						}
					}

					if (this.SameAsMainControl == 3)
					{
						if (this.size3ComboBox.Items.Count > 0)
						{
							double size3 = this.Size3;
							if (isSelectedConnectSize)
							{
								size3 = 0;
							}
							if ((string)this.size3ComboBox.Items[0] != "メイン管と同じ")
							{
								string control3ConnectSize = "メイン管と同じ";
								this.size3ComboBox.Items.Insert(0, control3ConnectSize);
							}
							this.Size3 = size3;
						}

						if (this.size1ComboBox.Items.Count > 0)
						{
							double size1 = this.Size1;
							if ((string)this.size1ComboBox.Items[0] == "メイン管と同じ")
							{
								this.size1ComboBox.Items.RemoveAt(0);
							}
							this.Size1 = size1;
						}

						if (this.size2ComboBox.Items.Count > 0)
						{
							double size2 = this.Size2;
							if ((string)this.size2ComboBox.Items[0] == "メイン管と同じ")
							{
								this.size2ComboBox.Items.RemoveAt(0);
							}
							this.Size2 = size2;
						}
					}

					// With connect size selected, only the combo holding the entry and its label
					// stay enabled. Otherwise all three combos and labels follow the size check
					// box.
					if (IsSelectedConnectSize())
					{
						this.size1ComboBox.Enabled = (this.SameAsMainControl == 1);
						this.size1Label.Enabled = (this.SameAsMainControl == 1);
						this.size2ComboBox.Enabled = (this.SameAsMainControl == 2);
						this.size2Label.Enabled = (this.SameAsMainControl == 2);
						this.size3ComboBox.Enabled = (this.SameAsMainControl == 3);
						this.size3Label.Enabled = (this.SameAsMainControl == 3);
					}
					else
					{
						this.size1ComboBox.Enabled = !IsSelectedPurposeSize();
						this.size1Label.Enabled = !IsSelectedPurposeSize();
						this.size2ComboBox.Enabled = !IsSelectedPurposeSize();
						this.size2Label.Enabled = !IsSelectedPurposeSize();
						this.size3ComboBox.Enabled = !IsSelectedPurposeSize();
						this.size3Label.Enabled = !IsSelectedPurposeSize();
					}
					this.notEventSizeTextChanged = false;
					return;
				}
			}
			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// If the size type is empty, every size control is shown disabled as a placeholder and the
		/// method returns. Otherwise the combos are filled from the lists, the control set is
		/// switched by category, and enablement and selection are settled.
		/// </summary>
		public void SetSizeList(List<string> sizes1, List<string> sizes2, List<string> sizes3, string sizeType, string busductMakerType, List<BusductSizeInfo> busductSizes)
		{
			this.sizeCheckBox.Enabled = !string.IsNullOrEmpty(sizeType);
			// In plan mode, size1 starts after the size check box; otherwise it starts after its
			// own label. The size2 and size3 labels are hidden here and shown again below when
			// their lists exist.
			if (this.planMode)
			{
				this.size1ComboBox.Left = this.sizeCheckBox.Right;
			}
			else
			{
				this.size1ComboBox.Left = this.size1Label.Right;
			}
			this.size2ComboBox.Left = this.size2Label.Right;
			this.size3ComboBox.Left = this.size3Label.Right;
			this.size2Label.Visible = false;
			this.size3Label.Visible = false;

			// Evaluated with the previous SameAsMainControl, just before it is reset to 1.
			if (this.drawingMode == 0 && IsSelectedConnectSize())
			{
				this.size1ComboBox.Text = "メイン管と同じ";
			}

			this.SameAsMainControl = 1;

			// With an empty size type, material modes 0 and 6 show a disabled third combo, while
			// other modes show a disabled whChangeButton instead. The early return leaves
			// SizeType, the items and the size parameters unchanged.
			if (string.IsNullOrEmpty(sizeType))
			{
				this.size1ComboBox.Visible = true;
				this.size1ComboBox.Enabled = false;
				this.size1Label.Visible = true;
				this.size1Label.Enabled = false;
				this.size2ComboBox.Visible = true;
				this.size2ComboBox.Enabled = false;
				this.size2Label.Visible = true;
				this.size2Label.Enabled = false;
				this.whSelectButton.Visible = false;
				this.ductulatorButton.Visible = true;
				this.ductulatorButton.Enabled = false;
				switch (this.materialMode)
				{
					case 0:
					case 6:
						this.size3ComboBox.Visible = true;
						this.size3ComboBox.Enabled = false;
						this.size3Label.Visible = true;
						this.size3Label.Enabled = false;
						this.whChangeButton.Visible = false;
						this.whChangeButton.Enabled = false;
						break;
					default:
						this.size3ComboBox.Visible = false;
						this.size3ComboBox.Enabled = false;
						this.size3Label.Visible = false;
						this.size3Label.Enabled = false;
						this.whChangeButton.Visible = true;
						this.whChangeButton.Enabled = false;
						break;
				}
				this.sizeRefrigerantPipeComboBox.Visible = false;
				this.refrigerantPipeSizeflatButton.Visible = false;
				this.sideCoverVectorComboBox.Visible = false;
				this.busductSettingButton.Visible = false;
				this.buttonAlignmentF3.Visible = false;
				this.buttonAlignmentF1.Visible = false;
				this.buttonAlignmentF0.Visible = false;
				GC.KeepAlive(this);
				return;
			}
			this.size1Label.Enabled = true;
			this.size2Label.Enabled = true;
			this.size3Label.Enabled = true;
			this.whChangeButton.Enabled = true;

			//サイズ設定
			string paramPath = "";
			// The same path (".Plan" in plan mode, otherwise empty) is given to
			// UpdateSizeParameters before the lists are rebuilt and to AcquireSizeParameters
			// after.
			if (this.planMode)
			{
				paramPath = ".Plan";
			}
			UpdateSizeParameters(paramPath);

			this.SizeType = sizeType;
			if (!string.IsNullOrEmpty(busductMakerType))
			{
				Application.SizeTable.BusductMakerType = busductMakerType;
			}
			// For busduct categories, the current parts subset ID is remembered as the busduct
			// subset.
			if (ValleLia.Entities.FacilityItems.Size.IsElBusductCategory(this.sizeType))
			{
				this.busductSubsetID = this.PartsSubSetID;
			}

			// Sets tooltips by category: two-pipe refrigerant gets gas and liquid, three-pipe gets
			// gas, high/low-pressure gas and liquid, and rectangular duct, rack and busduct-like
			// types get width and thickness. Everything else gets only a nominal diameter on
			// size1.
			if (ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe2Category(this.sizeType))
			{
                ValleLia.Application.ToolTip.Set(this.size1ComboBox, "", " ガス", 0);
                ValleLia.Application.ToolTip.Set(this.size2ComboBox, "", " 液", 0);
			}
			else if (ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe3Category(this.sizeType))
			{
                ValleLia.Application.ToolTip.Set(this.size1ComboBox, "", " ガス", 0);
                ValleLia.Application.ToolTip.Set(this.size2ComboBox, "", " 高低圧ガス", 0);
                ValleLia.Application.ToolTip.Set(this.size3ComboBox, "", " 液", 0);
			}
			else if (ValleLia.Entities.FacilityItems.Size.IsRectDuctCategory(this.sizeType)
				|| ValleLia.Entities.FacilityItems.Size.IsElRackCategory(this.sizeType)
				|| ValleLia.Entities.FacilityItems.Size.IsElDuctCategory(this.sizeType)
				|| ValleLia.Entities.FacilityItems.Size.IsElLacewayCategory(this.sizeType)
				|| ValleLia.Entities.FacilityItems.Size.IsElBusductCategory(this.sizeType))
			{
                ValleLia.Application.ToolTip.Set(this.size1ComboBox, "", " 幅", 0);
                ValleLia.Application.ToolTip.Set(this.size2ComboBox, "", " 厚み", 0);
			}
			else
			{
                ValleLia.Application.ToolTip.Set(this.size1ComboBox, "", " 呼径", 0);
			}

			// Only touched while the button is visible; refrigerant and copper refrigerant
			// categories disable it.
			if (this.ductulatorButton.Visible)
			{
				if (!ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipeCategory(this.sizeType)
					&& !ValleLia.Entities.FacilityItems.Size.IsCopperRefrigerantPipeCategory(this.sizeType))
				{
					this.ductulatorButton.Enabled = true;
				}
				else
				{
					this.ductulatorButton.Enabled = false;
				}
			}

			// The side cover combo appears only for busducts without a fixed size. This code hides
			// busductSettingButton but never shows it.
			if (ValleLia.Entities.FacilityItems.Size.IsElBusductCategory(this.sizeType)
				&& PartsSubSet.IsElFixSizeBusduct() == false)
			{
				this.sideCoverVectorComboBox.Visible = true;
			}
			else
			{
				this.sideCoverVectorComboBox.Visible = false;
				this.busductSettingButton.Visible = false;
			}

			// For nonzero material modes, the button is shown exactly when a second size list was
			// given.
			if (this.materialMode != 0)
			{
				if (sizes2 == null)
				{
					this.whChangeButton.Visible = false;
				}
				else
				{
					this.whChangeButton.Visible = true;
				}
			}

			this.size1ComboBox.Items.Clear();
			this.size2ComboBox.Items.Clear();
			this.size3ComboBox.Items.Clear();

			// The size1 list is used only while the wiring material box is hidden. In drawingMode
			// 0, index 0 becomes "メイン管と同じ" and the real sizes start at index 1.
			if (sizes1 != null && this.wiringMaterialValueBox.Visible == false)
			{
				this.size1ComboBox.Visible = true;
				this.size1Label.Visible = true;
				this.size1ComboBox.Items.AddRange(sizes1.ToArray());
				if (this.drawingMode == 0)
				{
					string sizeConnectText = "メイン管と同じ";
					this.size1ComboBox.Items.Insert(0, sizeConnectText);
				}

				this.size1ComboBox.Enabled = !IsSelectedPurposeSize();
			}
			else
			{
				this.size1ComboBox.Visible = false;
				this.size1Label.Visible = false;
			}

			if (sizes2 != null)
			{
				this.size2ComboBox.Visible = true;
				this.size2Label.Visible = true;
				this.size2ComboBox.Items.AddRange(sizes2.ToArray());
				// The enabled states set here and for size3 are overwritten by the final
				// enablement step further down.
				this.size2ComboBox.Enabled = !IsSelectedConnectSize() && !IsSelectedPurposeSize();
			}
			else
			{
				this.size2ComboBox.Visible = false;
				this.size2Label.Visible = false;
			}

			if (sizes3 != null)
			{
				this.size3ComboBox.Visible = true;
				this.size3Label.Visible = true;
				this.size3ComboBox.Items.AddRange(sizes3.ToArray());
				this.size3ComboBox.Enabled = !IsSelectedConnectSize() && !IsSelectedPurposeSize();
			}
			else
			{
				this.size3ComboBox.Visible = false;
				this.size3Label.Visible = false;
			}

			this.sizeRefrigerantPipeComboBox.Visible = false;
			this.refrigerantPipeSizeflatButton.Visible = false;
			// For refrigerant pipes, the combined combo and its button take size1's starting
			// position. ReplaceSizeControl then places the numbered combos to the right of the
			// button, possibly reordering them and changing SameAsMainControl.
			if (ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipeCategory(this.sizeType))
			{
				this.sizeRefrigerantPipeComboBox.Visible = true;
				this.sizeRefrigerantPipeComboBox.Enabled = true;
				this.refrigerantPipeSizeflatButton.Visible = true;
				this.refrigerantPipeSizeflatButton.Enabled = true;
				if (this.planMode)
				{
					this.sizeRefrigerantPipeComboBox.Left = this.sizeCheckBox.Right;
				}
				else
				{
					this.sizeRefrigerantPipeComboBox.Left = this.size1Label.Right;
				}
				this.refrigerantPipeSizeflatButton.Left = this.sizeRefrigerantPipeComboBox.Right;

				ReplaceSizeControl(this.refrigerantPipeSizeflatButton.Right);

				this.size2Label.Visible = false;
				this.size3Label.Visible = false;
			}

			// For fixed-size busducts, the numbered combos are replaced by one busduct combo and
			// the select button. busductSizes is enumerated directly on this path, so it must be
			// non-null here; the four-argument overload passes null.
			if (PartsSubSet.IsElFixSizeBusduct())
			{
				this.size1ComboBox.Visible = false;
				this.size1Label.Visible = true;
				this.size2ComboBox.Visible = false;
				this.size2Label.Visible = false;
				this.size3ComboBox.Visible = false;
				this.size3Label.Visible = false;
				this.whChangeButton.Visible = false;
				this.whSelectButton.Visible = true;

				this.sizeBusductComboBox.Items.Clear();
				foreach (BusductSizeInfo busductSizeInfo in busductSizes)
				{
					BusductSizeItem item = new BusductSizeItem(busductSizeInfo.Name, busductSizeInfo.Name, busductSizeInfo);
					this.sizeBusductComboBox.Items.Add(item);
				}
				if (this.drawingMode == 0)
				{
					string sizeConnectText = "メイン管と同じ";
					string primaryTextString = "";
					// The head entry is a RefrigerantSizeItem with null info, even in the busduct
					// combo.
					this.sizeBusductComboBox.Items.Insert(0, new RefrigerantSizeItem(sizeConnectText, primaryTextString, null));
				}
				this.sizeBusductComboBox.Visible = true;
				this.sizeBusductComboBox.Enabled = true;
				// The combo goes on size1Label's row, two device-scaled pixels right of the label.
				// The select button keeps whChangeButton's Y and sits just right of the combo.
				// Example: label X 10, width 40, ToDevice(2) = 2 gives combo X 52.
				Point size1LabelPoint = this.size1Label.Location;
				Point sizesBuductPoint;
				sizesBuductPoint = size1Label.Location;
				sizesBuductPoint.X = sizesBuductPoint.X + size1Label.Width;
				sizesBuductPoint.X = sizesBuductPoint.X + DpiHelper.ToDevice(2);
				size1LabelPoint.X = sizesBuductPoint.X;
				this.sizeBusductComboBox.Location = size1LabelPoint;
				Point whSelectButtonPoint;
				whSelectButtonPoint = whChangeButton.Location;
				whSelectButtonPoint.X = this.sizeBusductComboBox.Location.X + this.sizeBusductComboBox.Width;
				this.whSelectButton.Location = whSelectButtonPoint;
			}
			else
			{
				this.whSelectButton.Visible = false;
				this.sizeBusductComboBox.Visible = false;
			}

			// Final enablement: all three combos follow the size check box, and the refrigerant
			// combo and its button copy size1's state.
			this.size1ComboBox.Enabled = !IsSelectedPurposeSize();
			this.size2ComboBox.Enabled = !IsSelectedPurposeSize();
			this.size3ComboBox.Enabled = !IsSelectedPurposeSize();
			this.sizeRefrigerantPipeComboBox.Enabled = this.size1ComboBox.Enabled;
			this.refrigerantPipeSizeflatButton.Enabled = this.size1ComboBox.Enabled;

			AcquireSizeParameters(paramPath);

			// Runs after AcquireSizeParameters so that the entry redistribution and the
			// refrigerant text use the loaded sizes.
			if (ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipeCategory(this.sizeType))
			{
				bool isSelectedConnectSize = IsSelectedConnectSize();
				SetSameAsMainTextToSizeControl(isSelectedConnectSize);

				if (this.drawingMode == 0 && isSelectedConnectSize)
				{
					this.sizeRefrigerantPipeComboBox.Text = "メイン管と同じ";
				}
			}

			GC.KeepAlive(this);
			return;
		}

		/// <summary>
		/// Overload without busduct data; it passes null for the maker type and for busductSizes.
		/// </summary>
		public void SetSizeList(List<string> sizes1, List<string> sizes2, List<string> sizes3, string sizeType)
		{
			SetSizeList(sizes1, sizes2, sizes3, sizeType, null, null);
		}

		/// <summary>
		/// Selects the refrigerant combo item matching the current Size1 to Size3. Previously
		/// inserted items are removed first. An exact match of the same tripleness wins. A
		/// null-info head item wins when connect size is selected. Otherwise the first item of the
		/// same tripleness is remembered as a fallback. If nothing matches, the fallback is used
		/// only when newSizeCreate is false; otherwise a new item built from the sizes is inserted
		/// at 0 and selected.
		/// </summary>
		private void SetRefrigerantPipSize(bool newSizeCreate)
		{
			if (!this.sizeRefrigerantPipeComboBox.Visible)
			{
				GC.KeepAlive(this);
				return;
			}
			if (!ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipeCategory(this.sizeType))
			{
				GC.KeepAlive(this);
				return;
			}

			RemoveRefrigerantPipSize(false);

			bool isTriple = ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe3Category(this.sizeType);
			RefrigerantSizeInfo info;
			if (isTriple)
			{
				info = new RefrigerantSizeInfo(Size1, Size2, Size3);
			}
			else
			{
				info = new RefrigerantSizeInfo(Size1, Size2);
			}

			int findIndexOtherDoubleInfo = -1;
			// Cleared first, so the combo stays unselected when nothing matches and no setting is
			// stored.
			this.sizeRefrigerantPipeComboBox.SelectedIndex = -1;
			if (this.sizeRefrigerantPipeComboBox.Items != null && this.sizeRefrigerantPipeComboBox.Items.Count > 0)
			{
				for (int i = 0; i < this.sizeRefrigerantPipeComboBox.Items.Count; i++)
				{
					RefrigerantSizeItem item = (RefrigerantSizeItem)this.sizeRefrigerantPipeComboBox.Items[i];
					if (item.RefrigerantSizeInfo != null)
					{
						if (item.RefrigerantSizeInfo.EqualsInfo(info) && item.RefrigerantSizeInfo.IsTriple == isTriple)
						{
							this.sizeRefrigerantPipeComboBox.SelectedIndex = i;
							GC.KeepAlive(this);
							return;
						}
						else if (findIndexOtherDoubleInfo < 0 && item.RefrigerantSizeInfo.IsTriple == isTriple)
						{
							findIndexOtherDoubleInfo = i;
						}
					}
					else if (IsSelectedConnectSize())
					{
						this.sizeRefrigerantPipeComboBox.SelectedIndex = i;
						GC.KeepAlive(this);
						return;
					}
				}
			}

			Tools.RefrigerantSizeSetting refrigerantSizeSetting = this.refrigerantSizeSetting;

			if (refrigerantSizeSetting != null)
			{
				if (!newSizeCreate && findIndexOtherDoubleInfo >= 0)
				{
					this.sizeRefrigerantPipeComboBox.SelectedIndex = findIndexOtherDoubleInfo;
				}
				else
				{
					string nameText = "    ";
					RefrigerantSizeItem item = new RefrigerantSizeItem(nameText + this.refrigerantSizeSetting.get_SizeText(info, isTriple), refrigerantSizeSetting[info, isTriple], info);
					this.sizeRefrigerantPipeComboBox.Items.Insert(0, item);
					Size size = TextRenderer.MeasureText(item.Name, this.sizeRefrigerantPipeComboBox.Font);
					// The drop-down width only grows here and is never narrowed.
					if (this.sizeRefrigerantPipeComboBox.DropDownWidth < size.Width)
					{
						this.sizeRefrigerantPipeComboBox.DropDownWidth = size.Width;
					}
					this.sizeRefrigerantPipeComboBox.SelectedIndex = 0;
				}
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The public form always inserts a new item when there is no exact match and never falls
		/// back to a similar item.
		/// </summary>
		public void SetRefrigerantPipSize()
		{
			SetRefrigerantPipSize(true);
		}

		/// <summary>
		/// Removes items from the index given by GetRemoveRefrigerantSizeIndex. The index is
		/// re-queried after each removal, and the loop stops when it turns negative or reaches the
		/// item count. With selectChange, a lost selection falls back to index 0 if any items
		/// remain.
		/// </summary>
		private void RemoveRefrigerantPipSize(bool selectChange)
		{
			if (!this.sizeRefrigerantPipeComboBox.Visible)
			{
				GC.KeepAlive(this);
				return;
			}
			int removeIndex = this.GetRemoveRefrigerantSizeIndex();
			if (removeIndex >= 0)
			{
				while (this.sizeRefrigerantPipeComboBox.Items.Count > removeIndex)
				{
					this.sizeRefrigerantPipeComboBox.Items.RemoveAt(removeIndex);
					removeIndex = this.GetRemoveRefrigerantSizeIndex();
					if (removeIndex < 0)
					{
						break;
					}
				}
			}

			if (selectChange)
			{
				if (this.sizeRefrigerantPipeComboBox.SelectedIndex < 0 && this.sizeRefrigerantPipeComboBox.Items != null && this.sizeRefrigerantPipeComboBox.Items.Count != 0)
				{
					this.sizeRefrigerantPipeComboBox.SelectedIndex = 0;
				}
			}

			GC.KeepAlive(this);
		}

		/// <summary>
		/// Public form that also reselects the first item when the selection was removed.
		/// </summary>
		public void RemoveRefrigerantPipSize()
		{
			RemoveRefrigerantPipSize(true);
		}

		/// <summary>
		/// Replaces the tree sorter of the parts subset combo with one built from the given order.
		/// </summary>
		public void SetPartsSubSetOrder(PartsSubSetOrder order)
		{
			partsSubSetComboBox.TreeViewNodeSorter = new Entities.Facility.PartsSubSet.TreeComboBoxSorter(order);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Raises the ductulator event directly with empty arguments, the same as a button click
		/// would.
		/// </summary>
		public void OnDuctulatorButtonClick()
		{
			raise_DuctulatorButtonClick(this, EventArgs.Empty);
		}
	}
}
