/*
 * Lets the user choose one of three modes (rectangle, two points or reset) through three buttons
 * that behave as a radio group, and saves the choice in application parameters. The buttons'
 * Checked flags hold the state, read and written through Radio, whose setter also raises
 * RadioChanged. InitContextPanel links this panel to another one and copies its mode, and later
 * clicks here push the new mode to that panel.
 */
using static ValleLia.Application;
using ValleLia.Forms.Controls;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// Summary description for ArchiBaseLinePrintAreaPanel.
	/// </summary>
	public partial class ArchiBaseLinePrintAreaPanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// Set while InitContextPanel copies the mode, so that any click handler that runs then
		/// returns early instead of pushing the copied value back.
		/// </summary>
		bool skipEvent;
		/// <summary>
		/// Null until InitContextPanel is called, and while it is null, clicks raise this panel's
		/// own RadioChanged.
		/// </summary>
		ArchiBaseLinePrintAreaPanel contextRibbon;
				
		#region Form Variables

		private FlatButton twoPointsButton;
		private FlatButton rectangleButton;
		private FlatButton resetButton;

		#endregion

		/// <summary>
		/// Initializes a new instance of the ArchiBaseLinePrintAreaPanel class.
		/// </summary>
		public ArchiBaseLinePrintAreaPanel()
		{
            // Cleared only after setup succeeds, so if setup throws, the finally block disposes
            // the base control before the exception propagates.
            Boolean disposing = true;
            try
            {
                InitializeComponent();

                DpiHelper.SetupDefaultFont(this);

                Text = "Drawing method";

                disposing = false;
            }
            finally { if (disposing) base.Dispose(true); }

		}
        
		#region Choice

		public enum RadioType { Rectangle, TwoPoints, Reset }

		public event System.EventHandler RadioChanged;

		public RadioType Radio
		{
			get
			{
                // Rectangle is checked first, then two points, so when neither is checked (even
                // when no button is checked at all) the result is Reset.
                if (rectangleButton.Checked)
                    return RadioType.Rectangle;
                else if (twoPointsButton.Checked)
                    return RadioType.TwoPoints;
                else
				    return RadioType.Reset;
			}
			set
			{
                // All three are cleared first so that at most one ends up checked.
                rectangleButton.Checked = false;
				twoPointsButton.Checked = false;
				resetButton.Checked = false;
				switch (value)
				{
					case RadioType.Rectangle:			rectangleButton.Checked = true;         break;
					case RadioType.TwoPoints:			twoPointsButton.Checked = true;			break;
					case RadioType.Reset:				resetButton.Checked = true;				break;
				}
				RadioChanged?.Invoke(this, null);
			}
		}

		#endregion

		#region ICommandChildPanel
		
		public void InitContextPanel(ArchiBaseLinePrintAreaPanel control)
		{
			contextRibbon = control;
			skipEvent = true;
			// This still raises this panel's RadioChanged, because skipEvent only silences the
			// button handlers.
			Radio = control.Radio;
			skipEvent = false;
		}

		#endregion
		
        #region ICommandReceiver Membres
        
        public virtual void AcquireParameters()
        {
            {
                String paramName = "CmdPanel.Architecture.ArchiBaseLinePrintAreaPanel.Radio";
                // Rectangle is passed as the default, and the key must match the one
                // UpdateParameters writes.
                Radio = Parameters.GetEnum<RadioType>(paramName, RadioType.Rectangle);
            }
        }

        public virtual void UpdateParameters()
        {
            {
                String paramName = "CmdPanel.Architecture.ArchiBaseLinePrintAreaPanel.Radio";
                Parameters.SetValue<RadioType>(paramName, Radio);
            }
        }
        #endregion

        #region Event Handlers

        private void RectangleButton_ButtonClick(object sender, System.EventArgs e)
        {
            if (skipEvent) return;

            Radio = RadioType.Rectangle;

            // When a linked panel exists, its Radio is set too, which raises that panel's
            // RadioChanged.
            if (contextRibbon != null)
                contextRibbon.Radio = Radio;
            else
                RadioChanged?.Invoke(this, null);
        }

        private void TwoPointsButton_ButtonClick(object sender, System.EventArgs e)
        {
            if (skipEvent) return;

            Radio = RadioType.TwoPoints;

            if (contextRibbon != null)
                contextRibbon.Radio = Radio;
            else
                RadioChanged?.Invoke(this, null);
        }

        private void ResetButton_ButtonClick(object sender, System.EventArgs e)
        {
            if (skipEvent) return;

            Radio = RadioType.Reset;

            if (contextRibbon != null)
                contextRibbon.Radio = Radio;
            else
                RadioChanged?.Invoke(this, null);
        }

        #endregion
    }
}
