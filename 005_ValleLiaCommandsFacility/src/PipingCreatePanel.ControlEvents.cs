/*
 * Handles the control events of the piping creation panel: the size boxes and size-mode check
 * boxes, the flange and display-level button groups, the refrigerant-pipe, busduct and
 * wiring-material pickers, and the cable dialogs. Most handlers first change the enabled or
 * checked state of the panel's own controls and then pass the change outward through the panel's
 * raise_ methods. When set, several boolean guard fields (notEventSizeTextChanged,
 * notChangeConnectSizeMode, notChangeRefrigerantPipeCategory, notEventPartsSubSetSelectedChanged,
 * notEventBusductSelectedChanged) make these handlers return early or skip steps. Sizes chosen in
 * dialogs and drop-downs come back through the Size1 and Size2 properties, and some choices are
 * stored in Parameters under string keys.
 */
using System;
using System.Drawing;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities.Facility;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Entities;
using ControlPaint = ValleLia.Forms.ControlPaint;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands.Facility
{
	public partial class PipingCreatePanel : UserControl, ICommandChildPanel, IMoveFocusByEnterKey
	{
		/// <summary>
		/// Reacts to an edit of the second size box. When SameAsMainControl is 2, any edit first
		/// clears ConnectSizeMode, and at the end the mode is recomputed from
		/// IsSelectedConnectSize. In between, listeners are told and the refrigerant size is
		/// refreshed with notChangeRefrigerantPipeCategory set. If SetRefrigerantPipSize changes
		/// the refrigerant selection, sizeRefrigerantPipeComboBox_SelectedIndexChanged therefore
		/// returns early and leaves sizeType alone.
		/// </summary>
		private void Size2ComboBox_TextChanged(object sender, EventArgs e)
		{
			// When this flag is set, the whole handler is skipped, including the size-changed
			// event and every enable-state update.
			if (this.notEventSizeTextChanged)
			{
				return;
			}
			if (!this.notChangeConnectSizeMode && this.SameAsMainControl == 2)
			{
				this.ConnectSizeMode = false;
			}
			this.raise_SizeTextChanged(this, e);
			// notChangeConnectSizeMode is saved and restored around SetRefrigerantPipSize, so
			// whatever that call leaves in the flag does not affect the connect-size step at the
			// end of this handler.
			bool savedNotChangeConnectSizeMode = this.notChangeConnectSizeMode;
			this.notChangeRefrigerantPipeCategory = true;
			this.SetRefrigerantPipSize();
			this.notChangeRefrigerantPipeCategory = false;
			this.notChangeConnectSizeMode = savedNotChangeConnectSizeMode;
			// In connect-size mode only the box that SameAsMainControl names stays enabled, and
			// the swap button is off. For example, with SameAsMainControl 2 only size2 and its
			// label stay editable. Otherwise all three boxes and the swap button are enabled
			// exactly when purpose size is not selected.
			if (this.IsSelectedConnectSize())
			{
				this.size1ComboBox.Enabled = this.SameAsMainControl == 1;
				this.size1Label.Enabled = this.SameAsMainControl == 1;
				this.size2ComboBox.Enabled = this.SameAsMainControl == 2;
				this.size2Label.Enabled = this.SameAsMainControl == 2;
				this.size3ComboBox.Enabled = this.SameAsMainControl == 3;
				this.size3Label.Enabled = this.SameAsMainControl == 3;
				this.whChangeButton.Enabled = false;
			}
			else
			{
				this.size1ComboBox.Enabled = !this.IsSelectedPurposeSize();
				this.size1Label.Enabled = !this.IsSelectedPurposeSize();
				this.size2ComboBox.Enabled = !this.IsSelectedPurposeSize();
				this.size2Label.Enabled = !this.IsSelectedPurposeSize();
				this.size3ComboBox.Enabled = !this.IsSelectedPurposeSize();
				this.size3Label.Enabled = !this.IsSelectedPurposeSize();
				this.whChangeButton.Enabled = !this.IsSelectedPurposeSize();
			}
			// ConnectSizeMode is written only when it differs from IsSelectedConnectSize, so an
			// unchanged state does not set the property again.
			if (!this.notChangeConnectSizeMode && this.SameAsMainControl == 2)
			{
				bool connectSizeMode = this.ConnectSizeMode;
				if (connectSizeMode != this.IsSelectedConnectSize())
				{
					this.ConnectSizeMode = this.IsSelectedConnectSize();
				}
				if (this.IsSelectedConnectSize())
				{
					// While the box still has focus, OnConnectSizeSelected is queued with
					// BeginInvoke, so it runs after the current text-change message has finished.
					// Without focus it runs at once.
					if (this.size2ComboBox.ContainsFocus)
					{
						this.BeginInvoke(new InvokeDelegate(this.OnConnectSizeSelected));
					}
					else
					{
						this.OnConnectSizeSelected();
					}
				}
			}
		}

		/// <summary>
		/// Does the same steps as Size2ComboBox_TextChanged, keyed on the third box. The
		/// connect-size reset and recompute act only when SameAsMainControl is 3, and the deferred
		/// call checks focus on size3ComboBox.
		/// </summary>
		private void Size3ComboBox_TextChanged(object sender, EventArgs e)
		{
			if (this.notEventSizeTextChanged)
			{
				return;
			}
			if (!this.notChangeConnectSizeMode && this.SameAsMainControl == 3)
			{
				this.ConnectSizeMode = false;
			}
			this.raise_SizeTextChanged(this, e);
			bool savedNotChangeConnectSizeMode = this.notChangeConnectSizeMode;
			this.notChangeRefrigerantPipeCategory = true;
			this.SetRefrigerantPipSize();
			this.notChangeRefrigerantPipeCategory = false;
			this.notChangeConnectSizeMode = savedNotChangeConnectSizeMode;
			if (this.IsSelectedConnectSize())
			{
				this.size1ComboBox.Enabled = this.SameAsMainControl == 1;
				this.size1Label.Enabled = this.SameAsMainControl == 1;
				this.size2ComboBox.Enabled = this.SameAsMainControl == 2;
				this.size2Label.Enabled = this.SameAsMainControl == 2;
				this.size3ComboBox.Enabled = this.SameAsMainControl == 3;
				this.size3Label.Enabled = this.SameAsMainControl == 3;
				this.whChangeButton.Enabled = false;
			}
			else
			{
				this.size1ComboBox.Enabled = !this.IsSelectedPurposeSize();
				this.size1Label.Enabled = !this.IsSelectedPurposeSize();
				this.size2ComboBox.Enabled = !this.IsSelectedPurposeSize();
				this.size2Label.Enabled = !this.IsSelectedPurposeSize();
				this.size3ComboBox.Enabled = !this.IsSelectedPurposeSize();
				this.size3Label.Enabled = !this.IsSelectedPurposeSize();
				this.whChangeButton.Enabled = !this.IsSelectedPurposeSize();
			}
			if (!this.notChangeConnectSizeMode && this.SameAsMainControl == 3)
			{
				bool connectSizeMode = this.ConnectSizeMode;
				if (connectSizeMode != this.IsSelectedConnectSize())
				{
					this.ConnectSizeMode = this.IsSelectedConnectSize();
				}
				if (this.IsSelectedConnectSize())
				{
					if (this.size3ComboBox.ContainsFocus)
					{
						this.BeginInvoke(new InvokeDelegate(this.OnConnectSizeSelected));
					}
					else
					{
						this.OnConnectSizeSelected();
					}
				}
			}
		}

		/// <summary>
		/// Swaps the first and second size texts. Nothing happens when materialMode is 0 or when
		/// the second box is disabled, which the other handlers here do in connect-size and
		/// purpose-size states.
		/// </summary>
		private void WHChangeButton_ButtonClick(object sender, EventArgs e)
		{
			if (this.materialMode == 0)
			{
				return;
			}
			if (!this.size2ComboBox.Enabled)
			{
				GC.KeepAlive(this);
				return;
			}
			this.SwapSize1ToSize2(this.SizeType);
			// The second text is held in a local before it is overwritten, so each box receives
			// the other's previous value.
			string text = this.size2ComboBox.Text;
			this.size2ComboBox.Text = this.size1ComboBox.Text;
			this.size1ComboBox.Text = text;
			GC.KeepAlive(this);
		}

		private void DuctulatorButton_ButtonClick(object sender, EventArgs e)
		{
			this.OnDuctulatorButtonClick();
		}

		private void SingleModeRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// The user-operation flag passed to listeners is the inverse of
			// notUserOperationSingleModeChanged. It is false while that guard is set and true
			// otherwise.
			this.raise_SingleModeChanged(this, new UserOperationEventArgs(!this.notUserOperationSingleModeChanged));
		}

		private void PartsSubSetConfigureButton_ButtonClick(object sender, EventArgs e)
		{
			this.raise_PartsSubSetConfigureButtonClick(this, e);
		}

		/// <summary>
		/// Forwards the new parts subset and refreshes the cables, then sets the T16 check box.
		/// While visible, it is enabled only for the three duct kinds tested. Whenever it ends up
		/// disabled it is also unchecked. With no PartsSubSet selected, T16 is left as it was.
		/// </summary>
		private void PartsSubSetComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.notEventPartsSubSetSelectedChanged)
			{
				return;
			}
			this.raise_PartsSubSetSelectedChanged(sender, e);
			this.UpdateCables();
			PartsSubSet partsSubSet = this.partsSubSetComboBox.SelectedObject as PartsSubSet;
			if (partsSubSet != null)
			{
				if (this.checkBoxT16.Visible)
				{
					this.checkBoxT16.Enabled = partsSubSet.IsCircleDuct() || partsSubSet.IsRectMetalDuct() || partsSubSet.IsSpiraDuct();
				}
				if (!this.checkBoxT16.Enabled)
				{
					this.checkBoxT16.Checked = false;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Creates a new busduct settings drop-down on each click. It is placed by
		/// GetDropDownBounds against the button's bounds, converted to screen coordinates through
		/// this panel, and seeded with the maker type from Application.SizeTable.
		/// </summary>
		private void BusductSettingButton_ButtonClick(object sender, EventArgs e)
		{
			this.dropDownBusductSetting = new DropDownBusductSetting();
			this.dropDownBusductSetting.DropDownClosed += new EventHandler(this.DropDownBusductSetting_DropDownClosed);
			Size size = this.dropDownBusductSetting.Size;
			System.Drawing.Rectangle rect = this.busductSettingButton.Bounds;
			Rectangle dropDownBounds = ControlPaint.GetDropDownBounds(base.RectangleToScreen(rect), size);
			this.dropDownBusductSetting.Bounds = dropDownBounds;
			this.dropDownBusductSetting.MakerType = Application.SizeTable.BusductMakerType;
			this.dropDownBusductSetting.Show(this);
		}

		private void DropDownBusductSetting_DropDownClosed(object sender, EventArgs e)
		{
		}

		private void SpoitButton_ButtonClick(object sender, EventArgs e)
		{
			this.raise_SpoitButtonClick(this, e);
		}

		/// <summary>
		/// Applies a change of the size-mode check boxes. Any change clears ConnectSizeMode unless
		/// notChangeConnectSizeMode is set. In purpose-size state listeners are notified, and all
		/// three size boxes and the refrigerant controls are disabled. Otherwise a size box is
		/// disabled only when connect size is selected and it is the box that SameAsMainControl
		/// names.
		/// </summary>
		private void sizeCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			if (!this.notChangeConnectSizeMode)
			{
				this.ConnectSizeMode = false;
			}
			if (this.IsSelectedPurposeSize())
			{
				this.raise_SizeCheckBoxChanged(this, e);
				this.size1ComboBox.Enabled = false;
				this.size2ComboBox.Enabled = false;
				this.size3ComboBox.Enabled = false;
				this.sizeRefrigerantPipeComboBox.Enabled = false;
				this.refrigerantPipeSizeflatButton.Enabled = false;
			}
			else
			{
				this.size1ComboBox.Enabled = (!this.IsSelectedConnectSize() || this.SameAsMainControl != 1);
				this.size1Label.Enabled = (!this.IsSelectedConnectSize() || this.SameAsMainControl != 1);
				this.size2ComboBox.Enabled = (!this.IsSelectedConnectSize() || this.SameAsMainControl != 2);
				this.size2Label.Enabled = (!this.IsSelectedConnectSize() || this.SameAsMainControl != 2);
				this.size3ComboBox.Enabled = (!this.IsSelectedConnectSize() || this.SameAsMainControl != 3);
				this.size3Label.Enabled = (!this.IsSelectedConnectSize() || this.SameAsMainControl != 3);
				this.sizeRefrigerantPipeComboBox.Enabled = true;
				this.refrigerantPipeSizeflatButton.Enabled = true;
			}
			// The swap button is enabled only when neither connect size nor purpose size is
			// selected.
			if (!this.IsSelectedConnectSize() && !this.IsSelectedPurposeSize())
			{
				this.whChangeButton.Enabled = true;
			}
			else
			{
				this.whChangeButton.Enabled = false;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// The three flange buttons act as a radio group. Each click checks its own button, clears
		/// the other two, then raises the flange event with the clicked button as sender.
		/// </summary>
		private void buttonAlignmentF3_ButtonClick(object sender, EventArgs e)
		{
			this.buttonAlignmentF3.Checked = true;
			this.buttonAlignmentF1.Checked = false;
			this.buttonAlignmentF0.Checked = false;
			this.raise_FlangeButtonClick(sender, e);
		}

		private void buttonAlignmentF1_ButtonClick(object sender, EventArgs e)
		{
			this.buttonAlignmentF3.Checked = false;
			this.buttonAlignmentF1.Checked = true;
			this.buttonAlignmentF0.Checked = false;
			this.raise_FlangeButtonClick(sender, e);
		}

		private void buttonAlignmentF0_ButtonClick(object sender, EventArgs e)
		{
			this.buttonAlignmentF3.Checked = false;
			this.buttonAlignmentF1.Checked = false;
			this.buttonAlignmentF0.Checked = true;
			this.raise_FlangeButtonClick(sender, e);
		}

		/// <summary>
		/// The three display-level buttons form the same kind of radio group as the flange buttons
		/// and raise the display-level event after the checks are set.
		/// </summary>
		private void ButtonElBeamNormal_ButtonClick(object sender, EventArgs e)
		{
			this.buttonElBeamNormal.Checked = true;
			this.buttonElBeamSimple.Checked = false;
			this.buttonElBeamMoreSimple.Checked = false;
			this.raise_DisplayLevelButtonClick(sender, e);
		}

		private void ButtonElBeamSimple_ButtonClick(object sender, EventArgs e)
		{
			this.buttonElBeamNormal.Checked = false;
			this.buttonElBeamSimple.Checked = true;
			this.buttonElBeamMoreSimple.Checked = false;
			this.raise_DisplayLevelButtonClick(sender, e);
		}

		private void ButtonElBeamMoreSimple_ButtonClick(object sender, EventArgs e)
		{
			this.buttonElBeamNormal.Checked = false;
			this.buttonElBeamSimple.Checked = false;
			this.buttonElBeamMoreSimple.Checked = true;
			this.raise_DisplayLevelButtonClick(sender, e);
		}

		/// <summary>
		/// Changing the plan subset re-derives the parts subset through SetPartsSubSetByPlanSubSet.
		/// </summary>
		private void comboBoxWithHeadlinePlanSubset_SelectedIndexChanged(object sender, EventArgs e)
		{
			this.SetPartsSubSetByPlanSubSet();
		}

		/// <summary>
		/// Stores PurposeMarkHide under a fixed Parameters key on every toggle, so the setting
		/// survives between uses of the panel.
		/// </summary>
		private void checkBoxPurposeMark_CheckedChanged(object sender, EventArgs e)
		{
			string key = "CmdPanel.Facility.PipingCreatePanel.PurposeMarkHide";
			Parameters.set_Boolean(key, this.PurposeMarkHide);
			GC.KeepAlive(this);
		}

		private void WiringMaterialConfigureButton_ButtonClick(object sender, EventArgs e)
		{
			this.raise_WiringMaterialConfigureButtonClick(this, e);
		}

		private void refrigerantPipeSizeflatButton_ButtonClick(object sender, EventArgs e)
		{
			this.raise_RefrigerantPipeSizeConfigureButtonClick(sender, e);
		}

		/// <summary>
		/// Owner-draws the refrigerant size list, and indexes outside 0..Count-1 draw nothing. List
		/// rows show the full item text. In the edit area the first word of the box's Text is drawn
		/// when that text has more than one space-separated part, so a box text "A B" draws just
		/// "A". Without a space, the item text is drawn.
		/// </summary>
		private void sizeRefrigerantPipeComboBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			if (e.Index < 0)
			{
				GC.KeepAlive(this);
				return;
			}
			ValueBox valueBox = this.sizeRefrigerantPipeComboBox;
			if (e.Index >= valueBox.Items.Count)
			{
				GC.KeepAlive(this);
				return;
			}
			string text = this.sizeRefrigerantPipeComboBox.Items[e.Index].ToString();
			if ((e.State & DrawItemState.ComboBoxEdit) != DrawItemState.None)
			{
				string[] array = this.sizeRefrigerantPipeComboBox.Text.Split(new char[]
				{
					' '
				});
				if (array != null && array.Length > 1)
				{
					text = array[0];
				}
			}
			Color backColor = e.BackColor;
			Rectangle bounds = e.Bounds;
			// The background is filled before the text, so text from an earlier draw does not show
			// through.
			ControlPaint.FillRectangle(e.Graphics, bounds, backColor);
			Rectangle bounds2 = e.Bounds;
			Color foreColor = e.ForeColor;
			ControlPaint.DrawTextItem(e.Graphics, text, e.Font, bounds2, foreColor);
			GC.KeepAlive(this);
		}

		private void sizeRefrigerantPipeComboBox_DropDown(object sender, EventArgs e)
		{
		}

		private void sizeRefrigerantPipeComboBox_DropDownClosed(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// Skipped while notChangeRefrigerantPipeCategory is set. Otherwise, when the chosen size's
		/// IsTriple disagrees with what Size.IsRefrigerantPipe3Category reports for sizeType,
		/// sizeType is switched to the triple or non-triple string that matches the selection. The
		/// plan subset is then picked for the refrigerant pipe, and a failure is reported through
		/// raise_NoPartsSubSetRefrigerantPipeSelected.
		/// </summary>
		public void sizeRefrigerantPipeComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.notChangeRefrigerantPipeCategory)
			{
				return;
			}
			PipingCreatePanel.RefrigerantSizeItem selectRefrigerantSizeItem = this.GetSelectRefrigerantSizeItem();
			if (selectRefrigerantSizeItem != null)
			{
				RefrigerantSizeInfo refrigerantSizeInfo = selectRefrigerantSizeItem.RefrigerantSizeInfo;
				if (refrigerantSizeInfo != null)
				{
					bool isTriple = refrigerantSizeInfo.IsTriple;
					bool isTripleCategory = ValleLia.Entities.FacilityItems.Size.IsRefrigerantPipe3Category(this.sizeType);
					if (isTriple != isTripleCategory)
					{
						if (selectRefrigerantSizeItem.RefrigerantSizeInfo.IsTriple)
						{
							this.sizeType = "冷媒トリプル管系";
						}
						else
						{
							this.sizeType = "冷媒ペア管系";
						}
					}
				}
			}
			if (!this.SetPlanRefrigerantPipeSubset())
			{
				this.raise_NoPartsSubSetRefrigerantPipeSelected(sender, e);
			}
		}

		/// <summary>
		/// Opens a sizing dialog depending on materialMode. Mode 2 opens the cable rack width
		/// calculation and writes the width to Size1. Mode 6 opens the electrical pipe size
		/// calculation and writes the chosen pipe size to Size1. Other modes do nothing, and Size1
		/// changes only when the dialog returns OK.
		/// </summary>
		public void flatButtonCableCalc_ButtonClick(object sender, EventArgs e)
		{
			int mode = this.materialMode;
			if (mode != 2)
			{
				if (mode == 6)
				{
					// Mode 6 stops quietly when there is no subset, when the subset has no pipes,
					// or when its first pipe fails IsElPipe.
					PartsSubSet partsSubSet = this.PartsSubSet;
					if (partsSubSet == null)
					{
						GC.KeepAlive(this);
						return;
					}
					if (partsSubSet.Pipes.Count == 0)
					{
						GC.KeepAlive(this);
						return;
					}
					if (!partsSubSet.Pipes[0].IsElPipe())
					{
						GC.KeepAlive(this);
						return;
					}
					// The subset's first pipe supplies the metal flag, its full size list and its
					// inner size list. The dialog also gets the layer name and the current wire
					// materials.
					CalcElPipeSizeDialog calcElPipeSizeDialog = new CalcElPipeSizeDialog(this.layerName, partsSubSet.Pipes[0].IsElMetalPipe(), this.GetWireMaterials(), partsSubSet.Pipes[0].GetSizeAll(), partsSubSet.Pipes[0].GetAllInnerSize());
					if (ModalDialog.Show(calcElPipeSizeDialog) == DialogResult.OK)
					{
						this.Size1 = calcElPipeSizeDialog.PipeSize;
					}
				}
			}
			else
			{
				CalcCableRackWidthDialog calcCableRackWidthDialog = new CalcCableRackWidthDialog(this.layerName, this.GetWireMaterials());
				if (ModalDialog.Show(calcCableRackWidthDialog) == DialogResult.OK)
				{
					this.Size1 = (double)calcCableRackWidthDialog.RackWidth;
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Edits the panel's cable list in a dialog. The list is replaced and UpdateCables runs
		/// only on OK, so Cancel leaves the cables untouched.
		/// </summary>
		public void flatButtonCableSelect_ButtonClick(object sender, EventArgs e)
		{
			PipingCreateSelectCableDialog pipingCreateSelectCableDialog = new PipingCreateSelectCableDialog(this.ArticleMarkSetting);
			pipingCreateSelectCableDialog.SetCables(this.cables);
			if (ModalDialog.Show(pipingCreateSelectCableDialog) == DialogResult.OK)
			{
				this.cables = pipingCreateSelectCableDialog.GetCables();
				this.UpdateCables();
			}
		}

		/// <summary>
		/// Draws the title in the top half of the item bounds. The half is taken by integer
		/// division, so a height of 41 gives a 20-pixel title band.
		/// </summary>
		public void wiringMaterialValueBox_DrawTitle(object sender, DrawItemEventArgs e)
		{
			Rectangle rect = e.Bounds;
			rect.Height = e.Bounds.Height / 2;
			Color foreColor = this.wiringMaterialValueBox.ForeColor;
			ValueBox valueBox = this.wiringMaterialValueBox;
			ControlPaint.DrawTextItem(e.Graphics, valueBox.Title, e.Font, rect, foreColor);
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Draws the box text on two lines when it contains a backslash. The part before the first
		/// backslash goes in the top half and the part after it in the bottom half. Text without a
		/// backslash is drawn whole in the top half, and text after a second backslash is not
		/// drawn. Empty parts are skipped, but the background is always filled.
		/// </summary>
		public void wiringMaterialValueBox_DrawItem(object sender, DrawItemEventArgs e)
		{
			string text = this.wiringMaterialValueBox.Text;
			string secondLine = "";
			string[] array = this.wiringMaterialValueBox.Text.Split(new char[]
			{
				'\\'
			});
			if (array != null && array.Length > 1)
			{
				text = array[0];
				secondLine = array[1];
			}
			Color backColor = e.BackColor;
			Rectangle bounds = e.Bounds;
			ControlPaint.FillRectangle(e.Graphics, bounds, backColor);
			Rectangle bounds2 = e.Bounds;
			Rectangle bounds3 = e.Bounds;
			bounds2.Height = bounds3.Height / 2;
			if (!string.IsNullOrEmpty(text))
			{
				Color foreColor = e.ForeColor;
				ControlPaint.DrawTextItem(e.Graphics, text, e.Font, bounds2, foreColor);
			}
			// Y is offset from e.Bounds.Y by the half height. With bounds of
			// height 40 at Y=0, the second line goes at Y=20.
			bounds2.Y = e.Bounds.Y + bounds2.Height;
			if (!string.IsNullOrEmpty(secondLine))
			{
				Color foreColor2 = e.ForeColor;
				ControlPaint.DrawTextItem(e.Graphics, secondLine, e.Font, bounds2, foreColor2);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Replaces the standard list with a tree drop-down of the material candidates. The current
		/// material's ID is preselected, or 0 when nothing is selected. OwnerDropDown stays true
		/// until the tree closes.
		/// </summary>
		public void wiringMaterialValueBox_DropDown(object sender, EventArgs e)
		{
			this.wiringMaterialValueBox.OwnerDropDown = true;
			int selected = 0;
			WiringMaterialInfo wiringMaterialInfo = this.wiringMaterialValueBox.SelectedItem as WiringMaterialInfo;
			if (wiringMaterialInfo != null)
			{
				selected = (int)wiringMaterialInfo.ID;
			}
			DropDownFormTreeView dropDownFormTreeView = new DropDownFormTreeView();
			// A zero width means no size has been remembered yet, so the tree's default size is
			// used. DropDownFormTreeView_Closed later stores the size the tree had on closing, so
			// a resize carries over to the next opening.
			if (this.WiringMaterialDropSize.Width == 0)
			{
				this.WiringMaterialDropSize = dropDownFormTreeView.Size;
			}
			Rectangle boxBounds = this.wiringMaterialValueBox.BoxBounds;
			Rectangle rect = this.wiringMaterialValueBox.RectangleToScreen(boxBounds);
			dropDownFormTreeView.CalcBounds(rect, this.WiringMaterialDropSize);
			dropDownFormTreeView.SetTreeViewNodes(this.ArticleMarkSetting.MaterialCandidate, selected);
			dropDownFormTreeView.Selected += new DropDownFormTreeViewSelectedEventHandler(this.DropDownFormTreeView_Selected);
			dropDownFormTreeView.Closed += new EventHandler(this.DropDownFormTreeView_Closed);
			dropDownFormTreeView.Show(this);
		}

		public void DropDownFormTreeView_Selected(object sender, string name)
		{
			// The chosen node's name is written as the box text.
			this.wiringMaterialValueBox.Text = name;
			GC.KeepAlive(this);
		}

		public void DropDownFormTreeView_Closed(object sender, EventArgs e)
		{
			this.wiringMaterialValueBox.OwnerDropDown = false;
			DropDownFormTreeView dropDownFormTreeView = sender as DropDownFormTreeView;
			if (dropDownFormTreeView != null)
			{
				this.WiringMaterialDropSize = dropDownFormTreeView.Size;
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Listeners get PartsSubSetSelectedChanged on every path. Size1 is set from
		/// GetZeroTo10OutSize first, and only when the box is visible and its selection is a
		/// WiringMaterialInfo.
		/// </summary>
		public void wiringMaterialValueBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!this.wiringMaterialValueBox.Visible)
			{
				this.raise_PartsSubSetSelectedChanged(sender, e);
				return;
			}
			WiringMaterialInfo wiringMaterialInfo = this.wiringMaterialValueBox.SelectedItem as WiringMaterialInfo;
			if (wiringMaterialInfo == null)
			{
				this.raise_PartsSubSetSelectedChanged(sender, e);
				return;
			}
			this.Size1 = wiringMaterialInfo.GetZeroTo10OutSize();
			this.raise_PartsSubSetSelectedChanged(sender, e);
		}

		public void rackBothSidescheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// The suffix is ".Plan" when planMode is true and empty otherwise, as the panel's own
			// size keys have it. Swapping the branches would make the two modes read and write each
			// other's stored sizes.
			string arg;
			if (this.planMode)
			{
				arg = ".Plan";
			}
			else
			{
				arg = "";
			}
			// The key is the fixed prefix, then sizeType, then the suffix: sizeType "X" in plan
			// mode gives "...SizeType.X.Plan". Turning both sides on saves the current Size2 under
			// ".Size2" and loads ".BothSides.Size2", defaulting to 150. Turning it off does the
			// reverse with a default of 70, so each state keeps its own remembered second size.
			string text = string.Concat(new string[]
			{
				"CmdPanel.General.VerticalPipingCreatePanel.SizeType.",
				this.sizeType,
				arg
			});
			if (this.RackBothSides)
			{
				string key = text + ".Size2";
				Parameters.set_Double(key, this.Size2);
				string key2 = text + ".BothSides.Size2";
				this.Size2 = Parameters.GetDouble(key2, 150.0);
			}
			else
			{
				string key3 = text + ".BothSides.Size2";
				Parameters.set_Double(key3, this.Size2);
				string key4 = text + ".Size2";
				this.Size2 = Parameters.GetDouble(key4, 70.0);
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Applies a busduct size pick. An item that is not a BusductSizeItem writes a fixed text
		/// into whichever size box SameAsMainControl names. A real item writes its width to Size1
		/// and its height to Size2, then clears ConnectSizeMode. An out-of-range index, including
		/// -1 for no selection, changes nothing.
		/// </summary>
		public void sizeBusductComboBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (this.notEventBusductSelectedChanged)
			{
				return;
			}
			int selectedIndex = this.sizeBusductComboBox.SelectedIndex;
			if (selectedIndex >= 0 && this.sizeBusductComboBox.Items.Count > selectedIndex)
			{
				PipingCreatePanel.BusductSizeItem busductSizeItem = this.sizeBusductComboBox.Items[selectedIndex] as PipingCreatePanel.BusductSizeItem;
				if (busductSizeItem == null)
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
				}
				else
				{
					this.Size1 = busductSizeItem.BusductSizeInfo.Width;
					this.Size2 = busductSizeItem.BusductSizeInfo.Height;
					this.ConnectSizeMode = false;
				}
			}
			else
			{
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// Toggling T16 counts as a parts subset change: listeners are notified and the cables
		/// refreshed, unless notEventPartsSubSetSelectedChanged is set.
		/// </summary>
		public void checkBoxT16_CheckedChanged(object sender, EventArgs e)
		{
			if (!this.notEventPartsSubSetSelectedChanged)
			{
				this.raise_PartsSubSetSelectedChanged(sender, e);
				this.UpdateCables();
			}
		}

		public void whSelectButton_ButtonClick(object sender, EventArgs e)
		{
			this.IsHSelectBusduct = !this.IsHSelectBusduct;
		}

		public void FlatComboBoxPipeOrDuct_SelectedChanged(object sender, EventArgs e)
		{
			// The swap button is hidden on every pipe-or-duct change, before listeners are told.
			this.whChangeButton.Visible = false;
			this.raise_PipeOrDuctSelectedChanged(sender, e);
		}

		/// <summary>
		/// With disposing true, DisposeComponents runs first and base.Dispose(true) sits in
		/// finally, so the base cleanup still runs if DisposeComponents throws. With false, only
		/// the base is called.
		/// </summary>
		[HandleProcessCorruptedStateExceptions]
		protected override void Dispose([MarshalAs(UnmanagedType.U1)] bool disposing)
		{
			if (!disposing)
			{
				base.Dispose(disposing);
				return;
			}
			try
			{
				this.DisposeComponents();
			}
			finally
			{
				base.Dispose(true);
			}
		}

		public enum SingleModeFlag
		{
			Auto,
			Single,
			Double
		}

		/// <summary>
		/// Pairs a display name with a path and a parts subset. ToString returns Name, so a list
		/// control shows only the name.
		/// </summary>
		private class SubsetItem
		{
			public string Name;

			public string Path;

			public PartsSubSet Subset;

			public SubsetItem(string strName, string strPath, PartsSubSet partsSubset)
			{
				this.Name = strName;
				this.Path = strPath;
				this.Subset = partsSubset;
			}

			public override string ToString()
			{
				return this.Name;
			}
		}

		/// <summary>
		/// A refrigerant size entry for the combo box. ToString returns Name, and the handlers read
		/// RefrigerantSizeInfo.IsTriple from the selected item.
		/// </summary>
		private class RefrigerantSizeItem
		{
			public string Name;

			public string ToolTip;

			public RefrigerantSizeInfo RefrigerantSizeInfo;

			public RefrigerantSizeItem(string strName, string strToolTip, RefrigerantSizeInfo info)
			{
				this.Name = strName;
				this.ToolTip = strToolTip;
				this.RefrigerantSizeInfo = info;
			}

			public override string ToString()
			{
				return this.Name;
			}
		}

		/// <summary>
		/// A busduct size entry. ToString returns Name, and
		/// sizeBusductComboBox_SelectedIndexChanged reads Width and Height from BusductSizeInfo.
		/// </summary>
		private class BusductSizeItem
		{
			public string Name;

			public string ToolTip;

			public BusductSizeInfo BusductSizeInfo;

			public BusductSizeItem(string strName, string strToolTip, BusductSizeInfo info)
			{
				this.Name = strName;
				this.ToolTip = strToolTip;
				this.BusductSizeInfo = info;
			}

			public override string ToString()
			{
				return this.Name;
			}
		}
	}
}
