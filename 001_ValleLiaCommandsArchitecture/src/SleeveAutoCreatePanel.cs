/*
 * A docked panel for automatic sleeve creation with three mutually exclusive scope radio buttons
 * (all, selection, view), plus start, settings and option buttons. Button clicks and radio changes
 * are passed to subscribers as the panel's three public events. The GetSleeveType… methods turn a
 * stored kind index into a SleeveTypeCylinder or SleeveTypeCube value. Each builds a fresh
 * SleeveAutoCreateKindDlg, reads the index property for the chosen material and host type, and
 * maps it. AcquireParameters and UpdateParameters load and save the radio state through
 * application parameters under fixed string keys.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools;
using FormsControl = System.Windows.Forms.Control;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// Hosts the scope radio buttons and action buttons. Its state lives entirely in the radio
	/// buttons' Checked values, which are read and written by the Is… properties and the parameter
	/// methods.
	/// </summary>
	public class SleeveAutoCreatePanel : UserControl, ICommandChildPanel {

		//---------------------------

		// Member Variables

		//---------------------------
		private RadioButton radioButtonSel;
		/// <summary>
		/// radioButtonAll, radioButtonSel and radioButtonView share this control as their
		/// container. Each of their CheckedChanged events is routed to radioButton_CheckedChanged.
		/// </summary>
		private RadioButton radioButtonAll;
		private FlatButton buttonSetting;
		private FlatButton buttonStart;
		private FlatButton buttonOption;
		private RadioButton radioButtonView;
		private System.ComponentModel.Container components;
		/// <summary>
		/// Raised with a null sender and null args when the start button is clicked, so subscribers
		/// must not depend on either argument.
		/// </summary>
		public event EventHandler OnButtonStart_Click;
		/// <summary>
		/// Raised with a null sender and null args after any radio button's Checked value changes.
		/// A single mode switch can therefore raise it more than once.
		/// </summary>
		public event EventHandler OnRadioButton_Changed;
		/// <summary>
		/// Forwards the option dialog's External_CheckedChanged with this panel as the sender.
		/// </summary>
		public event EventHandler External_CheckedChanged;

		//---------------------------

		// Constructors

		//---------------------------
		public SleeveAutoCreatePanel()
		{
			// InitializeComponent must run first because the font setup and the tooltip below act
			// on the controls it creates.
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);

			// Perform minimal initialization here
			Text = "Start";
			// Attaches a tooltip to the option button, looked up by the given key. The trailing 2
			// is passed through unchanged.
			ValleLia.Application.ToolTip.Set(buttonOption, "SleeveAutoCreatePanel.ButtonOption", 2);

			// GC.KeepAlive(this) appears throughout the class. It only keeps this instance
			// reachable up to that point and has no other effect on the result.
			GC.KeepAlive(this);
		}


		//---------------------------

		// Member Functions

		//---------------------------
		protected void raise_OnButtonStart_Click(object sender, EventArgs e)
		{
			// The delegate is copied to a local first so that a handler removed between the null
			// check and the call cannot cause a null invocation. The two raise methods below use
			// the same pattern.
			var handler = OnButtonStart_Click;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		protected void raise_OnRadioButton_Changed(object sender, EventArgs e)
		{
			var handler = OnRadioButton_Changed;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		protected void raise_External_CheckedChanged(object sender, EventArgs e)
		{
			var handler = External_CheckedChanged;
			if (handler != null)
			{
				handler(sender, e);
			}
		}

		/// <summary>
		/// True when the "all" scope is selected.
		/// </summary>
		public bool IsAll
		{
			get
			{
				var __result = radioButtonAll.Checked;
				GC.KeepAlive(this);
				return __result;
			}
			set
			{
				// The setter first writes the negation of the value to the other two buttons, then
				// writes the value to this one. With true, only this button ends up checked. Each
				// actual change fires radioButton_CheckedChanged, which re-evaluates the start
				// button and raises OnRadioButton_Changed.
				radioButtonSel.Checked = !value;
				radioButtonView.Checked = !value;
				radioButtonAll.Checked = value;
				GC.KeepAlive(this);
			}
		}
        /// <summary>
        /// True when the "view" scope is selected. The setter follows the same order as IsAll: the
        /// other two buttons get the negation first, then this button gets the value.
        /// </summary>
        public bool IsView
        {
            get
            {
                var __result = radioButtonView.Checked;
                GC.KeepAlive(this);
                return __result;
            }
            set
            {
                radioButtonSel.Checked = !value;
                radioButtonAll.Checked = !value;
                radioButtonView.Checked = value;
                GC.KeepAlive(this);
            }
        }

        /// <summary>
        /// True when the "selection" radio button is checked. While this is true,
        /// radioButton_CheckedChanged keeps the start button disabled.
        /// </summary>
        public bool IsSizeTypeSelected
		{
			get
			{
				var __result = radioButtonSel.Checked;
				GC.KeepAlive(this);
				return __result;
			}
			set
			{
				radioButtonAll.Checked = !value;
                radioButtonView.Checked = !value;
                radioButtonSel.Checked = value;
				GC.KeepAlive(this);
			}
		}
		/// <summary>
		/// Maps the pipe sleeve kind for host type architectureType (0 to 5) to a
		/// SleeveTypeCylinder. Index 0 gives Square, 1 Circle, 2 Rect, 3 Slot, and 4 Octagon. It
		/// returns true when an index is mapped. On false, sleeveTypes keeps whatever value the
		/// caller passed in.
		/// </summary>
		public Boolean GetSleeveTypePipe(int architectureType, ref SleeveTypeCylinder sleeveTypes)
		{
			// A new dialog instance is created only to read its kind index properties. It is never
			// shown here.
			var dlg = new SleeveAutoCreateKindDlg();
			switch(architectureType)
			{
			// Host types 0, 2 and 3 accept indexes 0 to 3 only. For example, host 0 with index 4
			// falls through to return false, leaving sleeveTypes unchanged.
			case 0:
				switch(dlg.PipeWithBeamSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			// Host types 1, 4 and 5 also accept index 4. For example, host 1 with
			// PipeWithHBeamSleeveKindIndex = 4 sets Octagon and returns true.
			case 1:
				switch(dlg.PipeWithHBeamSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				case 4:
					sleeveTypes = SleeveTypeCylinder.Octagon;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 2:
				switch(dlg.PipeWithWallSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 3:
				switch(dlg.PipeWithFloorSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 4:
				switch(dlg.PipeWithSteelSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				case 4:
					sleeveTypes = SleeveTypeCylinder.Octagon;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 5:
				switch(dlg.PipeWithOtherSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				case 4:
					sleeveTypes = SleeveTypeCylinder.Octagon;
					return true;
				}
				GC.KeepAlive(this);
				return false;
			}
			// Reached when architectureType is outside 0 to 5, for example 6 or -1. The result is
			// false and sleeveTypes is left untouched.
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// Maps the rectangular duct sleeve kind to a SleeveTypeCube. For every host type 0 to 5,
		/// only index 0 is mapped, giving Square and true. Any other index, or a host type outside
		/// 0 to 5, returns false and leaves sleeveTypes unchanged.
		/// </summary>
		public Boolean GetSleeveTypeRectDuct(int architectureType, ref SleeveTypeCube sleeveTypes)
		{
			var dlg = new SleeveAutoCreateKindDlg();
			switch(architectureType)
			{
			case 0:
				// For example, if RectDuctWithBeamSleeveKindIndex is 1, no case matches and the
				// method returns false here.
				switch(dlg.RectDuctWithBeamSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 1:
				switch(dlg.RectDuctWithHBeamSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 2:
				switch(dlg.RectDuctWithWallSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 3:
				switch(dlg.RectDuctWithFloorSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 4:
				switch(dlg.RectDuctWithSteelSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 5:
				switch(dlg.RectDuctWithOtherSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;
			}
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// Same mapping as GetSleeveTypePipe, but reads the SpiralDuct… index properties. Octagon
		/// (index 4) is accepted only for host types 1, 4 and 5.
		/// </summary>
		public Boolean GetSleeveTypeSpiralDuct(int architectureType, ref SleeveTypeCylinder sleeveTypes)
		{
			var dlg = new SleeveAutoCreateKindDlg();
			switch(architectureType)
			{
			case 0:
				// For host 0, indexes 0 to 3 map to Square, Circle, Rect and Slot in that order.
				// Index 4 and above fall through to false.
				switch(dlg.SpiralDuctWithBeamSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 1:
				switch(dlg.SpiralDuctWithHBeamSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				case 4:
					sleeveTypes = SleeveTypeCylinder.Octagon;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 2:
				switch(dlg.SpiralDuctWithWallSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 3:
				switch(dlg.SpiralDuctWithFloorSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 4:
				switch(dlg.SpiralDuctWithSteelSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				case 4:
					sleeveTypes = SleeveTypeCylinder.Octagon;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 5:
				switch(dlg.SpiralDuctWithOtherSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				case 4:
					sleeveTypes = SleeveTypeCylinder.Octagon;
					return true;
				}
				GC.KeepAlive(this);
				return false;
			}
			// An architectureType outside 0 to 5 ends here with false.
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// Same mapping as GetSleeveTypePipe, but reads the CircleDuct… index properties. Hosts 0,
		/// 2 and 3 stop at Slot; hosts 1, 4 and 5 add Octagon at index 4.
		/// </summary>
		public Boolean GetSleeveTypeCircleDuct(int architectureType, ref SleeveTypeCylinder sleeveTypes)
		{
			var dlg = new SleeveAutoCreateKindDlg();
			switch(architectureType)
			{
			case 0:
				switch(dlg.CircleDuctWithBeamSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			// For example, host 1 with CircleDuctWithHBeamSleeveKindIndex = 2 yields Rect and
			// true.
			case 1:
				switch(dlg.CircleDuctWithHBeamSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				case 4:
					sleeveTypes = SleeveTypeCylinder.Octagon;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 2:
				switch(dlg.CircleDuctWithWallSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 3:
				switch(dlg.CircleDuctWithFloorSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 4:
				switch(dlg.CircleDuctWithSteelSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				case 4:
					sleeveTypes = SleeveTypeCylinder.Octagon;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 5:
				switch(dlg.CircleDuctWithOtherSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				case 4:
					sleeveTypes = SleeveTypeCylinder.Octagon;
					return true;
				}
				GC.KeepAlive(this);
				return false;
			}
			// Unmatched host types return false without assigning sleeveTypes.
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// Cube mapping for the ElRack… index properties. Only index 0 (Square) succeeds for host
		/// types 0 to 5. Everything else returns false with sleeveTypes unchanged.
		/// </summary>
		public Boolean GetSleeveTypeElRack(int architectureType, ref SleeveTypeCube sleeveTypes)
		{
			var dlg = new SleeveAutoCreateKindDlg();
			switch(architectureType)
			{
			case 0:
				// Reads the beam-host index from the new dialog instance. A value other than 0
				// makes the method return false.
				switch(dlg.ElRackWithBeamSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 1:
				switch(dlg.ElRackWithHBeamSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 2:
				switch(dlg.ElRackWithWallSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 3:
				switch(dlg.ElRackWithFloorSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 4:
				switch(dlg.ElRackWithSteelSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 5:
				switch(dlg.ElRackWithOtherSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;
			}
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// Cube mapping for the ElLaceway… index properties, using the same single-entry rule:
		/// index 0 gives Square and true, anything else gives false.
		/// </summary>
		public Boolean GetSleeveTypeElLaceway(int architectureType, ref SleeveTypeCube sleeveTypes)
		{
			var dlg = new SleeveAutoCreateKindDlg();
			switch(architectureType)
			{
			case 0:
				// Index properties are read per host type, so each of the six branches consults a
				// different property of the dialog.
				switch(dlg.ElLacewayWithBeamSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 1:
				switch(dlg.ElLacewayWithHBeamSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 2:
				switch(dlg.ElLacewayWithWallSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 3:
				switch(dlg.ElLacewayWithFloorSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 4:
				switch(dlg.ElLacewayWithSteelSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 5:
				switch(dlg.ElLacewayWithOtherSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;
			}
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// Cube mapping for the ElDuct… index properties. Only index 0 maps, to Square, for host
		/// types 0 to 5.
		/// </summary>
		public Boolean GetSleeveTypeElDuct(int architectureType, ref SleeveTypeCube sleeveTypes)
		{
			var dlg = new SleeveAutoCreateKindDlg();
			switch(architectureType)
			{
			case 0:
				// For example, an ElDuctWithBeamSleeveKindIndex of 0 returns true with Square. Any
				// other value falls to the false return below.
				switch(dlg.ElDuctWithBeamSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 1:
				switch(dlg.ElDuctWithHBeamSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 2:
				switch(dlg.ElDuctWithWallSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 3:
				switch(dlg.ElDuctWithFloorSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 4:
				switch(dlg.ElDuctWithSteelSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 5:
				switch(dlg.ElDuctWithOtherSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;
			}
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// Cube mapping for the ElBusduct… index properties. Only index 0 maps, to Square. A host
		/// type outside 0 to 5 reaches the final false.
		/// </summary>
		public Boolean GetSleeveTypeElBusduct(int architectureType, ref SleeveTypeCube sleeveTypes)
		{
			var dlg = new SleeveAutoCreateKindDlg();
			switch(architectureType)
			{
			case 0:
				// The branch and fall-through logic matches the other cube methods.
				switch(dlg.ElBusductWithBeamSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 1:
				switch(dlg.ElBusductWithHBeamSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 2:
				switch(dlg.ElBusductWithWallSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 3:
				switch(dlg.ElBusductWithFloorSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 4:
				switch(dlg.ElBusductWithSteelSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;

			case 5:
				switch(dlg.ElBusductWithOtherSleeveKindIndex)
				{
				case 0:
					{
						sleeveTypes = SleeveTypeCube.Square;
						return true;
					}
				}
				return false;
			}
			GC.KeepAlive(this);
			return false;
		}
	/// <summary>
	/// Cylinder mapping for the ElPipe… index properties, with the same table as GetSleeveTypePipe.
	/// Indexes 0 to 3 map to Square, Circle, Rect and Slot for every host; index 4 maps to Octagon
	/// only for hosts 1, 4 and 5.
	/// </summary>
	public Boolean GetSleeveTypeElPipe(int architectureType, ref SleeveTypeCylinder sleeveTypes)
		{
			var dlg = new SleeveAutoCreateKindDlg();
			switch(architectureType)
			{
			case 0:
				switch(dlg.ElPipeWithBeamSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 1:
				switch(dlg.ElPipeWithHBeamSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				case 4:
					sleeveTypes = SleeveTypeCylinder.Octagon;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 2:
				switch(dlg.ElPipeWithWallSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 3:
				switch(dlg.ElPipeWithFloorSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 4:
				switch(dlg.ElPipeWithSteelSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				case 4:
					sleeveTypes = SleeveTypeCylinder.Octagon;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			// For example, host 5 with ElPipeWithOtherSleeveKindIndex = 4 gives Octagon and true.
			case 5:
				switch(dlg.ElPipeWithOtherSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				case 4:
					sleeveTypes = SleeveTypeCylinder.Octagon;
					return true;
				}
				GC.KeepAlive(this);
				return false;
			}
			// An architectureType outside 0 to 5 gives false.
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// Cylinder mapping for the ElCablePipe… index properties, following the same table and
		/// host-dependent Octagon rule as GetSleeveTypePipe.
		/// </summary>
		public Boolean GetSleeveTypeElCablePipe(int architectureType, ref SleeveTypeCylinder sleeveTypes)
		{
			var dlg = new SleeveAutoCreateKindDlg();
			switch(architectureType)
			{
			case 0:
				switch(dlg.ElCablePipeWithBeamSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 1:
				// Host 1 is one of the three host types where index 4 is valid.
				switch(dlg.ElCablePipeWithHBeamSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				case 4:
					sleeveTypes = SleeveTypeCylinder.Octagon;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 2:
				switch(dlg.ElCablePipeWithWallSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 3:
				switch(dlg.ElCablePipeWithFloorSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 4:
				switch(dlg.ElCablePipeWithSteelSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				case 4:
					sleeveTypes = SleeveTypeCylinder.Octagon;
					return true;
				}
				GC.KeepAlive(this);
				return false;

			case 5:
				switch(dlg.ElCablePipeWithOtherSleeveKindIndex)
				{
				case 0:
					sleeveTypes = SleeveTypeCylinder.Square;
					return true;
				case 1:
					sleeveTypes = SleeveTypeCylinder.Circle;
					return true;
				case 2:
					sleeveTypes = SleeveTypeCylinder.Rect;
					return true;
				case 3:
					sleeveTypes = SleeveTypeCylinder.Slot;
					return true;
				case 4:
					sleeveTypes = SleeveTypeCylinder.Octagon;
					return true;
				}
				GC.KeepAlive(this);
				return false;
			}
			// An architectureType outside 0 to 5 returns false with sleeveTypes unchanged.
			GC.KeepAlive(this);
			return false;
		}
		/// <summary>
		/// Lets the host enable or disable the start button. The property is written only when it
		/// differs from the current state. A later radio change overwrites it through
		/// radioButton_CheckedChanged.
		/// </summary>
		public void SetButtonEnable(Boolean enable)
		{
			if (buttonStart.Enabled != enable)
			{
				buttonStart.Enabled  = enable;
			}
			GC.KeepAlive(this);
		}

		//---------------------------

		// Event-Handling Functions

		//---------------------------
        public virtual void AcquireParameters()
        {
            // Restores the "all" choice, defaulting to true when no value is stored. The
            // "selection" button is then set to its opposite, because no key is kept for it.
            var name1 = "CmdPanel.Architecture.SleeveAutoCreatePanel.radioButtonAll";
            radioButtonAll.Checked = ValleLia.Application.Parameters.GetBoolean(name1, true);
            radioButtonSel.Checked = !radioButtonAll.Checked;

            // The view choice is applied after the other two, defaulting to false. When it is
            // true, it is checked last, on top of the "all" or "selection" state set above.
            var name2 = "CmdPanel.Architecture.SleeveAutoCreatePanel.radioButtonView";
            radioButtonView.Checked = ValleLia.Application.Parameters.GetBoolean(name2, false);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Saves the "all" and "view" states under the same keys that AcquireParameters reads. The
        /// "selection" state is not stored; on reload it is derived as the negation of "all".
        /// </summary>
        public virtual void UpdateParameters()
        {
            var name1 = "CmdPanel.Architecture.SleeveAutoCreatePanel.radioButtonAll";
            ValleLia.Application.Parameters.set_Boolean(name1, radioButtonAll.Checked);

			var name2 = "CmdPanel.Architecture.SleeveAutoCreatePanel.radioButtonView";
			ValleLia.Application.Parameters.set_Boolean(name2, radioButtonView.Checked);
			GC.KeepAlive(this);
        }

       	/// <summary>
       	/// Forwards the option dialog's event with this panel as the sender and the original args,
       	/// through External_CheckedChanged.
       	/// </summary>
       	void KindDlgExternal_CheckedChanged(object sender, EventArgs e)
		{
			raise_External_CheckedChanged(this, e);
		}

		/// <summary>
		/// Raises OnButtonStart_Click with null sender and null args, discarding the button's own
		/// arguments.
		/// </summary>
		void buttonStart_Click(object sender, EventArgs e)
		{
			raise_OnButtonStart_Click(null, null);
		}

		/// <summary>
		/// Opens a new option dialog, modeless and owned by this panel, each time the option button
		/// is clicked. Its External_CheckedChanged is subscribed before showing so that changes
		/// made in the dialog reach this panel's subscribers.
		/// </summary>
		void buttonOption_Click(object sender, EventArgs e)
		{
			var dlg = new SleeveAutoCreateKindDlg();
			dlg.External_CheckedChanged += new EventHandler(KindDlgExternal_CheckedChanged);
			var dlgSize = dlg.Size;
			// The option button's bounds are in this panel's client coordinates. RectangleToScreen
			// converts them so that GetDropDownBounds can place the dialog, at its own size, next
			// to the button on screen.
			var dlgPos = buttonOption.Bounds;
			var pt = ValleLia.Forms.ControlPaint.GetDropDownBounds(RectangleToScreen(dlgPos), dlgSize);
			dlg.Bounds = pt;
			dlg.Show(this);
		}

		/// <summary>
		/// Shared CheckedChanged handler for all three radio buttons. It runs on both the uncheck
		/// and the check of a switch.
		/// </summary>
		void radioButton_CheckedChanged(object sender, EventArgs e)
		{
			// The start button is enabled in "all" and "view" modes and disabled in "selection"
			// mode.
			buttonStart.Enabled = !IsSizeTypeSelected;
			raise_OnRadioButton_Changed(null, null);
		}

		/// <summary>
		/// Opens the application's option settings dialog, passing the two page names "Sleeve" and
		/// "List of size".
		/// </summary>
		void buttonSetting_Click(object sender, EventArgs e)
		{
			ValleLia.Application.ShowOptionSettingsDialog("Sleeve", "List of size");
			GC.KeepAlive(this);
		}

		//---------------------------

		// Dispose/Initialize

		//---------------------------
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SleeveAutoCreatePanel));
            this.radioButtonSel = new System.Windows.Forms.RadioButton();
            this.radioButtonAll = new System.Windows.Forms.RadioButton();
            this.buttonOption = new ValleLia.Forms.Controls.FlatButton();
            this.buttonStart = new ValleLia.Forms.Controls.FlatButton();
            this.buttonSetting = new ValleLia.Forms.Controls.FlatButton();
            this.radioButtonView = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // radioButtonSel
            // 
            resources.ApplyResources(this.radioButtonSel, "radioButtonSel");
            this.radioButtonSel.Name = "radioButtonSel";
            this.radioButtonSel.UseVisualStyleBackColor = true;
            this.radioButtonSel.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // radioButtonAll
            // 
            resources.ApplyResources(this.radioButtonAll, "radioButtonAll");
            this.radioButtonAll.Checked = true;
            this.radioButtonAll.Name = "radioButtonAll";
            this.radioButtonAll.TabStop = true;
            this.radioButtonAll.UseVisualStyleBackColor = true;
            this.radioButtonAll.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // buttonOption
            // 
            resources.ApplyResources(this.buttonOption, "buttonOption");
            this.buttonOption.FlatStyle = false;
            this.buttonOption.Name = "buttonOption";
            this.buttonOption.ButtonClick += new System.EventHandler(this.buttonOption_Click);
            // 
            // buttonStart
            // 
            resources.ApplyResources(this.buttonStart, "buttonStart");
            this.buttonStart.ButtonImageKey = "Cmd.Operation.Enter";
            this.buttonStart.FlatStyle = false;
            this.buttonStart.Name = "buttonStart";
            this.buttonStart.ShowImage = true;
            this.buttonStart.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonStart.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
            this.buttonStart.ButtonClick += new System.EventHandler(this.buttonStart_Click);
            // 
            // buttonSetting
            // 
            resources.ApplyResources(this.buttonSetting, "buttonSetting");
            this.buttonSetting.ButtonImageKey = "Main.LocalSettings";
            this.buttonSetting.FlatStyle = false;
            this.buttonSetting.Name = "buttonSetting";
            this.buttonSetting.ShowImage = true;
            this.buttonSetting.ButtonClick += new System.EventHandler(this.buttonSetting_Click);
            // 
            // radioButtonView
            // 
            resources.ApplyResources(this.radioButtonView, "radioButtonView");
            this.radioButtonView.Name = "radioButtonView";
            this.radioButtonView.UseVisualStyleBackColor = true;
            this.radioButtonView.CheckedChanged += new System.EventHandler(this.radioButton_CheckedChanged);
            // 
            // SleeveAutoCreatePanel
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.Controls.Add(this.radioButtonView);
            this.Controls.Add(this.buttonOption);
            this.Controls.Add(this.buttonStart);
            this.Controls.Add(this.buttonSetting);
            this.Controls.Add(this.radioButtonSel);
            this.Controls.Add(this.radioButtonAll);
            this.Name = "SleeveAutoCreatePanel";
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		/// <summary>
		/// Standard dispose pattern. The components container is released only when disposing is
		/// true, while base.Dispose runs in both cases.
		/// </summary>
		protected override void Dispose(Boolean disposing)
		{
			if (disposing)
			{

				// The components container is disposed only if it was created; a null container is
				// skipped.
				if (components != null)
				{
					components.Dispose();
				}

				GC.KeepAlive(this);
			}
			// Called last so the base control tears down its child controls after this class's own
			// cleanup.
			base.Dispose(disposing);
		}

	}
}
