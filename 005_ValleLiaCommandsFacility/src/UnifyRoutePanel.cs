using System;
using System.Windows.Forms;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The first child panel of UnifyRoute: reverse the flow of one section, or of every route of
	/// the same size from the picked end of the main; and whether the free joints get the default
	/// direction. Display mode (UnifyRouteDispPanel) unchecks both choices.
	/// </summary>
	public class UnifyRoutePanel : FacilityChildPanel
	{
		/// <summary>The routes the command works on (the command's fourth argument).</summary>
		public enum UnifyRouteType
		{
			All,
			Pipe,
			Duct,
		}

		private RadioButton radioButtonArea;

		private RadioButton radioButtonAll;

		private CheckBox checkBoxDefault;

		public event EventHandler RadioChanged;

		/// <param name="parentPanel">null for the command's panel; for the context panel, the command's
		/// panel, whose choices it shows and writes back to.</param>
		public UnifyRoutePanel(UnifyRoutePanel parentPanel) : base("流れ方向の反転")
		{
			radioButtonArea = AddRadio("区間");
			radioButtonAll = AddRadio("主管から全体", true, 80);
			checkBoxDefault = AddCheck("継手に既定の向きを設定する");
			if (Parameters.GetBoolean(ParameterKey + "AllMode", false))
			{
				radioButtonAll.Checked = true;
			}
			else
			{
				radioButtonArea.Checked = true;
			}
			checkBoxDefault.Checked = Parameters.GetBoolean(ParameterKey + "SelectedDefault", false);
			if (parentPanel != null)
			{
				RouteType = parentPanel.RouteType;
				radioButtonArea.Checked = parentPanel.AreaMode;
				radioButtonAll.Checked = parentPanel.AllMode;
				checkBoxDefault.Checked = parentPanel.SelectedDefault;
				RadioChanged += (sender, e) =>
				{
					parentPanel.radioButtonArea.Checked = AreaMode;
					parentPanel.radioButtonAll.Checked = AllMode;
				};
				checkBoxDefault.CheckedChanged += (sender, e) => parentPanel.checkBoxDefault.Checked = SelectedDefault;
			}
			EventHandler changed = (sender, e) =>
			{
				if (((RadioButton)sender).Checked)
				{
					Parameters.set_Boolean(ParameterKey + "AllMode", AllMode);
					RadioChanged?.Invoke(this, EventArgs.Empty);
				}
			};
			radioButtonArea.CheckedChanged += changed;
			radioButtonAll.CheckedChanged += changed;
			checkBoxDefault.CheckedChanged += (sender, e) => Parameters.set_Boolean(ParameterKey + "SelectedDefault", SelectedDefault);
		}

		public UnifyRouteType RouteType { get; set; }

		/// <summary>One section between the picks is reversed.</summary>
		public bool AreaMode
		{
			get { return radioButtonArea.Checked; }
		}

		/// <summary>Every route of the same size from the picked end of the main is set.</summary>
		public bool AllMode
		{
			get { return radioButtonAll.Checked; }
		}

		/// <summary>Joints free in both directions get the default direction.</summary>
		public bool SelectedDefault
		{
			get { return checkBoxDefault.Checked; }
		}

		/// <summary>Neither choice stays checked (display mode).</summary>
		public void RadioButtonCheckOff()
		{
			radioButtonArea.Checked = false;
			radioButtonAll.Checked = false;
		}
	}
}
