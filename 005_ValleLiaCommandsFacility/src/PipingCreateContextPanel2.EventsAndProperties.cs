/*
 * Exposes the panel's public events and its properties and methods, which read and write the child
 * controls: the type list, check boxes, alignment radio buttons, flat buttons and combo boxes.
 * Each event uses hand-written add and remove accessors that merge handlers into a backing
 * delegate field while the instance is locked. Several properties link controls to one another, so
 * the order of calls matters: set visibility before enabled state, and ParamType rebuilds the
 * setting controls. AddTypeItem and ClearTypeItem keep the type list, the no-parts label and the
 * two plan-mode buttons in step.
 */
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms.Controls;
using ValleLia.Forms;
using static ValleLia.Entities.Facility.ElRackParts;
using static ValleLia.Forms.Controls.FlatButtonListBox;

namespace ValleLia.Commands.Facility
{
	public partial class PipingCreateContextPanel2 : UserControl , IMoveFocusByEnterKey
	{
		#region <<< Content Dialog >>>
		/// <summary>
		/// Each event below follows this pattern. Delegate.Combine returns the new handler when the
		/// field is null, so the first subscription needs no special case. Every accessor also ends
		/// with GC.KeepAlive(this), which keeps the panel reachable until that point.
		/// </summary>
		public event EventHandler TypeHilightChanged
		{
			// Synchronized takes a lock on this instance for the accessor. Concurrent add and
			// remove calls on the same panel therefore run one at a time and cannot lose a handler
			// during the read-combine-write.
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				wr = (EventHandler)Delegate.Combine(wr, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				// Delegate.Remove returns null once the last handler is gone. It returns the field
				// unchanged when the handler was never subscribed, so removing twice does no harm.
				wr = (EventHandler)Delegate.Remove(wr, value);
				GC.KeepAlive(this);
			}
		}

		public event EventHandler TypeSelectedChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				ws = (EventHandler)Delegate.Combine(ws, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				ws = (EventHandler)Delegate.Remove(ws, value);
				GC.KeepAlive(this);
			}
		}

		public event EventHandler ReverseCheckedChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				wt = (EventHandler)Delegate.Combine(wt, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				wt = (EventHandler)Delegate.Remove(wt, value);
				GC.KeepAlive(this);
			}
		}

		public event EventHandler T16CheckedChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				wu = (EventHandler)Delegate.Combine(wu, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				wu = (EventHandler)Delegate.Remove(wu, value);
				GC.KeepAlive(this);
			}
		}

		public event EventHandler RackCoverTypeChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				wv = (EventHandler)Delegate.Combine(wv, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				wv = (EventHandler)Delegate.Remove(wv, value);
				GC.KeepAlive(this);
			}
		}

		public event EventHandler NoConnectCheckedChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				ww = (EventHandler)Delegate.Combine(ww, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				ww = (EventHandler)Delegate.Remove(ww, value);
				GC.KeepAlive(this);
			}
		}

		public event EventHandler SizeTextChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				wx = (EventHandler)Delegate.Combine(wx, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				wx = (EventHandler)Delegate.Remove(wx, value);
				GC.KeepAlive(this);
			}
		}

		public event EventHandler BendTextChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				wy = (EventHandler)Delegate.Combine(wy, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				wy = (EventHandler)Delegate.Remove(wy, value);
				GC.KeepAlive(this);
			}
		}

		public event EventHandler HeightTextChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				wz = (EventHandler)Delegate.Combine(wz, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				wz = (EventHandler)Delegate.Remove(wz, value);
				GC.KeepAlive(this);
			}
		}

		public event EventHandler PartsSubSetSelectedChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				xa = (EventHandler)Delegate.Combine(xa, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				xa = (EventHandler)Delegate.Remove(xa, value);
				GC.KeepAlive(this);
			}
		}

		public event EventHandler SettingChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				xb = (EventHandler)Delegate.Combine(xb, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				xb = (EventHandler)Delegate.Remove(xb, value);
				GC.KeepAlive(this);
			}
		}

		public event EventHandler SameHeightButtonClicked
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				xc = (EventHandler)Delegate.Combine(xc, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				xc = (EventHandler)Delegate.Remove(xc, value);
				GC.KeepAlive(this);
			}
		}

		public event EventHandler UpDownChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				xd = (EventHandler)Delegate.Combine(xd, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				xd = (EventHandler)Delegate.Remove(xd, value);
				GC.KeepAlive(this);
			}
		}

		public event EventHandler BaseFloorChanged
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				xe = (EventHandler)Delegate.Combine(xe, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				xe = (EventHandler)Delegate.Remove(xe, value);
				GC.KeepAlive(this);
			}
		}

		public event EventHandler VerticalRouteButtonClicked
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				xf = (EventHandler)Delegate.Combine(xf, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				xf = (EventHandler)Delegate.Remove(xf, value);
				GC.KeepAlive(this);
			}
		}

		public event EventHandler IntervalButtonUpper
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				xg = (EventHandler)Delegate.Combine(xg, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				xg = (EventHandler)Delegate.Remove(xg, value);
				GC.KeepAlive(this);
			}
		}

		public event EventHandler IntervalButtonDown
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				xh = (EventHandler)Delegate.Combine(xh, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				xh = (EventHandler)Delegate.Remove(xh, value);
				GC.KeepAlive(this);
			}
		}

		public event EventHandler BusDuctWhSelectButtonClicked
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add
			{
				xi = (EventHandler)Delegate.Combine(xi, value);
				GC.KeepAlive(this);
			}
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove
			{
				xi = (EventHandler)Delegate.Remove(xi, value);
				GC.KeepAlive(this);
			}
		}


		/// <summary>
		/// The getter reports only the list's state, but the setter also switches the no-parts
		/// label and the reverse check box. Setting EnabledType after EnabledReverse therefore
		/// overwrites the reverse box's enabled state.
		/// </summary>
		public bool EnabledType
		{
			get
			{
				bool afterValue = typeListBox.Enabled;
				GC.KeepAlive(this);
				return afterValue;
			}
			set
			{
				typeListBox.Enabled = value;
				noPartsLabel.Enabled = value;
				this.reverseCheckBox.Enabled = value;
				GC.KeepAlive(this);
			}
		}

		public bool EnabledReverse
		{
			get
			{
				bool afterValue = this.reverseCheckBox.Enabled;
				GC.KeepAlive(this);
				return afterValue;
			}
			set
			{
				this.reverseCheckBox.Enabled = value;
				GC.KeepAlive(this);
			}
		}

		public bool ShowPin
		{
			get
			{
				bool afterValue = typeListBox.ShowPin;
				GC.KeepAlive(this);
				return afterValue;
			}
			set
			{
				typeListBox.ShowPin = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// The radio buttons map to 0 for middle, 1 for right and 2 for left. If none is checked
		/// the result is -1. Middle wins when more than one is checked, because it is tested first.
		/// </summary>
		public int Alignment
		{
			get
			{
				int result;
				if (middleAlignmentRadioButton.Checked)
				{
					result = 0; // ALING_MIDDLE
				}
				else if (rightAlignmentRadioButton.Checked)
				{
					result = 1; // ALING_RIGHT
				}
				else if (leftAlignmentRadioButton.Checked)
				{
					result = 2; // ALING_LEFT
				}
				else
				{
					result = -1;
				}

				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// The setter compares against the current value first, so assigning the value
				// already shown touches no control. Any value outside 0 to 2 sets all three
				// buttons to false, and the getter then returns -1. For example, 7 clears every
				// button.
				if (Alignment != value)
				{
					middleAlignmentRadioButton.Checked = (value == 0);
					rightAlignmentRadioButton.Checked = (value == 1);
					leftAlignmentRadioButton.Checked = (value == 2);

					GC.KeepAlive(this);
				}
			}
		}

		public bool IsT16
		{
			get
			{
				bool afterValue = this.checkBoxT16.Checked;
				GC.KeepAlive(this);
				return afterValue;
			}
			set
			{
				this.checkBoxT16.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool EnabledT16
		{
			get
			{
				bool afterValue = this.checkBoxT16.Enabled;
				GC.KeepAlive(this);
				return afterValue;
			}
			set
			{
				// The check box can be enabled only while it is visible. For example, with
				// VisibleT16 false, setting EnabledT16 to true leaves it disabled. Making it
				// visible later does not re-enable it, so set VisibleT16 before EnabledT16.
				this.checkBoxT16.Enabled = value && this.checkBoxT16.Visible;
				GC.KeepAlive(this);
			}
		}

		public bool VisibleT16
		{
			get
			{
				bool afterValue = this.checkBoxT16.Visible;
				GC.KeepAlive(this);
				return afterValue;
			}
			set
			{
				this.checkBoxT16.Visible = value;
				GC.KeepAlive(this);
			}
		}

		public bool NoConnect
		{
			get
			{
				bool afterValue = this.noConnectCheckBox.Checked;
				GC.KeepAlive(this);
				return afterValue;
			}
			set
			{
				this.noConnectCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool RouteBase
		{
			get
			{
				bool afterValue = this.routeBaseCheckBox.Checked;
				GC.KeepAlive(this);
				return afterValue;
			}
			set
			{
				this.routeBaseCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool Reverse
		{
			get
			{
				bool afterValue = this.reverseCheckBox.Checked;
				GC.KeepAlive(this);
				return afterValue;
			}
			set
			{
				this.reverseCheckBox.Checked = value;
				GC.KeepAlive(this);
			}
		}

		public bool SameHeight
		{
			get
			{
				// The getter returns true only when the button is both visible and checked. The
				// setter stores Checked even while the button is hidden, so a stored true reads
				// back as false until the button is shown.
				bool afterValue = VisibleSameHeight && flatButtonSameHeight.Checked;
				GC.KeepAlive(this);
				return afterValue;
			}
			set
			{
				// Checked is assigned only when it differs, which avoids a redundant write of the
				// same state.
				if (flatButtonSameHeight.Checked != value)
				{
					flatButtonSameHeight.Checked = value;
				}
				GC.KeepAlive(this);
			}
		}

		public bool VisibleSameHeight
		{
			get
			{
				bool afterValue = this.flatButtonSameHeight.Visible;
				GC.KeepAlive(this);
				return afterValue;
			}
			set
			{
				// The same-height button can be shown only while the size check box is visible.
				// Showing the size check box afterwards does not show this button on its own.
				this.flatButtonSameHeight.Visible = value && sizeCheckBox.Visible;
				GC.KeepAlive(this);
			}
		}

		public RackCoverTypes RackCoverType
		{
			get
			{
				RackCoverTypes res ;
				// A hidden combo box yields the enum's zero value whatever item is selected. A
				// visible one converts the selected item's stored Value with ToEnum.
				if (!this.rackCoverTypeComboBox.Visible)
				{
					res = 0;
				} else
				{
					var cntrl = this.rackCoverTypeComboBox;
					res = ((cntrl.Items[cntrl.SelectedIndex]) as ValueListItem).Value.ToEnum<RackCoverTypes>();
				}
				GC.KeepAlive(this);
				return res;
			}
			set
			{
				// The setter searches the items in order and selects the first one whose converted
				// Value equals the argument. If nothing matches, the current selection stays. The
				// search runs whether or not the combo box is visible.
				for (int i = 0; i < this.rackCoverTypeComboBox.Items.Count; ++i)
				{
					ValueListItem valueListItem = this.rackCoverTypeComboBox.Items[i] as ValueListItem;

					if (value == valueListItem.Value.ToEnum<RackCoverTypes>())
					{
						this.rackCoverTypeComboBox.SelectedIndex = i;
						break;
					}
				}
				GC.KeepAlive(this);
			}
		}

		public string HilightType
		{
			get
			{
				string afterval;
				// In plan mode the list's selected key stands in for the highlight. Otherwise the
				// key under the highlight is returned.
				if (planMode)
				{
					afterval = this.typeListBox.SelectedKey;
				}
				else
				{
					afterval = this.typeListBox.HilightKey;
				}
				GC.KeepAlive(this);
				return afterval;
			}
		}

		public string SelectedType
		{
			set
			{
				// event が連鎖的に発生すると深刻な遅延があるので抑制
				this.noEventTypeSelected = true;

				// This property is write-only. The key is passed straight to the list, and the
				// same string is kept in backupSelectedType even if no list item has that key.
				this.typeListBox.SelectedKey = value;
				this.backupSelectedType = value;

				if (planMode)
				{
					// The two plan-mode buttons mirror the list position. Index 1 checks
					// flatButton2, and any other index checks flatButton1. For example, index 0,
					// index 2 or no match at all each check flatButton1.
					if (typeListBox.SelectedIndex == 1)
					{
						this.flatButton1.Checked = false;
						this.flatButton2.Checked = true;
					}
					else
					{
						this.flatButton1.Checked = true;
						this.flatButton2.Checked = false;
					}
				}

				// event の抑制を解除
				this.noEventTypeSelected = false;
			}
		}

		public int TopIndex
		{
			get
			{
				int afterValue = this.typeListBox.TopIndex;
				GC.KeepAlive(this);
				return afterValue;
			}
			set
			{
				this.typeListBox.TopIndex = value;
				GC.KeepAlive(this);
			}
		}

		#region <<< Param Type >>>
		public ParamTypeFlags ParamType
		{
			// 色、大きさをパネルに合わせて変更し、不要なコントロールを非表示にする
			get
			{
				return this.paramType;
			}
			set
			{
				// SetupSettingControls runs only when the flags actually change, so assigning the
				// same ParamType again does not reapply the layout.
				if (this.paramType != value)
				{
					this.paramType = value;
					this.SetupSettingControls();
				}
			}
		}
		#endregion

		public int UpDownFlag
		{
			get
			{
				int result;
				// The up button is tested first, so it wins if both buttons are checked. This
				// gives 1 for up, -1 for down and 0 for neither.
				if (this.flatButtonUp.Checked)
				{
					result = 1;
				}
				else if (this.flatButtonDn.Checked)
				{
					result = -1;
				}
				else
				{
					result = 0;
				}
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				// The setter handles only -1, 1 and 0. Any other value leaves both buttons as they
				// are.
				if (value == -1)
				{
					this.flatButtonUp.Checked = false;
					this.flatButtonDn.Checked = true;
				}
				else if (value == 1)
				{
					this.flatButtonUp.Checked = true;
					this.flatButtonDn.Checked = false;
				}
				else if (value == 0)
				{
					this.flatButtonUp.Checked = false;
					this.flatButtonDn.Checked = false;
				}
				GC.KeepAlive(this);
			}
		}

		public double Interval
		{
			get
			{
				double afterValue = this.intervalComboBox.ValueDouble;
				GC.KeepAlive(this);
				return afterValue;
			}
			set
			{
				// The value is rounded with the Round extension before the combo box stores it, so
				// the getter returns the rounded value rather than the one assigned.
				this.intervalComboBox.ValueDouble = value.Round();
				GC.KeepAlive(this);
			}
		}
		#endregion

		#region <<< Method >>>
		/// <summary>
		/// The item is added without an image. In plan mode the first name fills flatButton1 and
		/// the second fills flatButton2, each taking an empty image key to mean a free slot. A
		/// third or later name goes only into the list. Any add hides the no-parts label.
		/// </summary>
		public void AddTypeItem(string name, string value)
		{
			this.typeListBox.AddItem((Image)null, name, value);
			if (planMode)
			{
				if (this.flatButton1.ButtonImageKey == "")
				{
					this.flatButton1.Visible = true;
					this.flatButton1.ButtonImageKey = name;
				}
				else if (this.flatButton2.ButtonImageKey == "")
				{
					this.flatButton2.Visible = true;
					this.flatButton2.ButtonImageKey = name;
				}
			}
			this.noPartsLabel.Visible = false;
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Resetting both image keys to empty frees the two plan-mode slots, so the next two
		/// AddTypeItem calls fill them again. The no-parts label is shown again because the list is
		/// now empty.
		/// </summary>
		public void ClearTypeItem()
		{
			this.typeListBox.Items.Clear();
			this.flatButton1.Visible = false;
			this.flatButton2.Visible = false;
			this.flatButton1.ButtonImageKey = "";
			this.flatButton2.ButtonImageKey = "";
			this.noPartsLabel.Visible = true;
			GC.KeepAlive(this);
		}

		public void ResizeHeightToSmall()
		{
			// The height is cut to the top of the tab control, which hides it and everything below
			// it. It is also disabled so focus cannot reach controls that are out of view.
			this.Height = this.tabControl.Top;
			this.tabControl.Enabled = false;
			GC.KeepAlive(this);
		}

		public void ResizeHeightToLarge()
		{
			// The extra 3 pixels leave a margin below the tab control. This also re-enables the
			// tab control disabled by ResizeHeightToSmall.
			this.Height = this.tabControl.Bottom + 3;
			this.tabControl.Enabled = true;
			GC.KeepAlive(this);
		}

		public void ResizeHeightToAuto()
		{
			// The panel is expanded when the list has at least one item and collapsed when it is
			// empty. For example, the height shrinks right after ClearTypeItem and grows after the
			// first AddTypeItem.
			if (typeListBox.ItemCount > 0)
			{
				ResizeHeightToLarge();
			}
			else
			{
				ResizeHeightToSmall();
			}
		}
		#endregion
	}	
}
