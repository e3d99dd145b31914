/*
 * Holds three combo boxes that pick the X, Y and Z parametric modes from the same nine choices.
 * The getters return the current text, and the parameter methods load and save that text under
 * keys built from Type. Type must be set before AcquireParameters or UpdateParameters is called.
 */
using System;
using System.Text;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Commands.General
{
	public partial class PartsParametricPointCreatePanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// For example, "Point" gives the key
		/// "CmdPanel.General.PartsParametricPointCreatePanel.Point.comboBoxTypeX".
		/// </summary>
		public string Type;

		public PartsParametricPointCreatePanel()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			// The creating command may overwrite this default title, as PartsParametricPointCreate
			// does for both of its panels.
			Text = "パラメト\r\nリック";
			string[] values = new string[]{
					"LOCK",
					"[X]",
					"[Y]",
					"[Z]",
					"[1]",
					"[2]",
					"[3]",
					"MIN( [X] | [Y] )",
					"MAX( [X] | [Y] )",
					};
			comboBoxTypeX.Items.AddRange(values);
			comboBoxTypeY.Items.AddRange(values);
			comboBoxTypeZ.Items.AddRange(values);
		}

		public string ParametricX
		{
			get
			{
				// Returns Text rather than the selected item, so whatever text the box holds is
				// passed on.
				return comboBoxTypeX.Text;
			}
		}

		public string ParametricY
		{
			get
			{
				return comboBoxTypeY.Text;
			}
		}

		public string ParametricZ
		{
			get
			{
				return comboBoxTypeZ.Text;
			}
		}

		public virtual void AcquireParameters()
		{
			// When nothing is stored yet, each axis defaults to its own letter.
			comboBoxTypeX.Text = Parameters.GetString("CmdPanel.General.PartsParametricPointCreatePanel." + Type + ".comboBoxTypeX", "[X]");
			comboBoxTypeY.Text = Parameters.GetString("CmdPanel.General.PartsParametricPointCreatePanel." + Type + ".comboBoxTypeY", "[Y]");
			comboBoxTypeZ.Text = Parameters.GetString("CmdPanel.General.PartsParametricPointCreatePanel." + Type + ".comboBoxTypeZ", "[Z]");
		}

		public virtual void UpdateParameters()
		{
			Parameters.set_String("CmdPanel.General.PartsParametricPointCreatePanel." + Type + ".comboBoxTypeX", comboBoxTypeX.Text);
			Parameters.set_String("CmdPanel.General.PartsParametricPointCreatePanel." + Type + ".comboBoxTypeY", comboBoxTypeY.Text);
			Parameters.set_String("CmdPanel.General.PartsParametricPointCreatePanel." + Type + ".comboBoxTypeZ", comboBoxTypeZ.Text);
		}

	}
}
