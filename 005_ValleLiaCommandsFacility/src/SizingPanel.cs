using System;
using System.Windows.Forms;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using RadioButton = System.Windows.Forms.RadioButton;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The first child panel of Sizing: size one section between two picks, or every picked route;
	/// for ducts also whether flexible ducts are sized with their own roughness.
	/// SizingContextPanel and SizingContextPanel2 mirror it.
	/// </summary>
	public class SizingPanel : FacilityChildPanel
	{
		private RadioButton radioButtonArea;

		private RadioButton radioButtonAll;

		private CheckBox checkBoxNoFlex;

		public event EventHandler RadioChanged;

		public SizingPanel(bool ductMode) : base("サイズ決定")
		{
			radioButtonArea = AddRadio("区間");
			radioButtonAll = AddRadio("全体", true, 80);
			checkBoxNoFlex = AddCheck("フレキシブルダクトの粗度で計算する");
			checkBoxNoFlex.Visible = ductMode;
			RadioNo = Parameters.GetInt32(ParameterKey + "RadioNo", 0);
			NoFlex = ductMode && Parameters.GetBoolean(ParameterKey + "NoFlex", false);
			radioButtonArea.CheckedChanged += (sender, e) =>
			{
				Parameters.set_Int32(ParameterKey + "RadioNo", RadioNo);
				RadioChanged?.Invoke(this, EventArgs.Empty);
			};
			checkBoxNoFlex.CheckedChanged += (sender, e) => Parameters.set_Boolean(ParameterKey + "NoFlex", NoFlex);
		}

		/// <summary>0: one section between two picks, 1: every picked route.</summary>
		public int RadioNo
		{
			get { return radioButtonAll.Checked ? 1 : 0; }
			set
			{
				radioButtonAll.Checked = value == 1;
				radioButtonArea.Checked = value != 1;
			}
		}

		public bool IsArea()
		{
			return RadioNo == 0;
		}

		public bool IsAll()
		{
			return RadioNo == 1;
		}

		/// <summary>Flexible ducts are sized with the roughness of flexible ducts.</summary>
		public bool NoFlex
		{
			get { return checkBoxNoFlex.Checked; }
			set { checkBoxNoFlex.Checked = value; }
		}
	}
}
