using System;
using System.Windows.Forms;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The second child panel of RouteConnect: the lengths of the hopper (rectangular or round
	/// duct) and of the S-curve the join makes, and whether the join is reversed. Which boxes show
	/// follows the kind of route (pipe, duct, round duct, electric). RouteConnectContextPanel
	/// mirrors it.
	/// </summary>
	public class RouteConnectPanel2 : FacilityChildPanel
	{
		private TextBox textBoxHopperLength;

		private TextBox textBoxCircleHopperLength;

		private TextBox textBoxScurveLength;

		private CheckBox checkBoxReverse;

		/// <summary>Raised when a length changes.</summary>
		public event EventHandler SettingChanged;

		public event EventHandler ReverseChanged;

		public RouteConnectPanel2() : base("接続の設定")
		{
			textBoxHopperLength = AddText("ホッパー長さ", Parameters.GetDouble(ParameterKey + "HopperLength", 300).ToString());
			textBoxCircleHopperLength = AddText("ホッパー長さ", Parameters.GetDouble(ParameterKey + "CircleHopperLength", 300).ToString());
			textBoxScurveLength = AddText("Sカーブ長さ", Parameters.GetDouble(ParameterKey + "ScurveLength", 300).ToString());
			checkBoxReverse = AddCheck("反転");
			EventHandler changed = (sender, e) =>
			{
				Parameters.set_Double(ParameterKey + "HopperLength", HopperLength);
				Parameters.set_Double(ParameterKey + "CircleHopperLength", CircleHopperLength);
				Parameters.set_Double(ParameterKey + "ScurveLength", ScurveLength);
				SettingChanged?.Invoke(this, EventArgs.Empty);
			};
			textBoxHopperLength.TextChanged += changed;
			textBoxCircleHopperLength.TextChanged += changed;
			textBoxScurveLength.TextChanged += changed;
			checkBoxReverse.CheckedChanged += (sender, e) => ReverseChanged?.Invoke(this, EventArgs.Empty);
			ToPipeMode();
		}

		public double HopperLength
		{
			get { return ToDouble(textBoxHopperLength, 0); }
			set { textBoxHopperLength.Text = value.ToString(); }
		}

		public double CircleHopperLength
		{
			get { return ToDouble(textBoxCircleHopperLength, 0); }
			set { textBoxCircleHopperLength.Text = value.ToString(); }
		}

		public double ScurveLength
		{
			get { return ToDouble(textBoxScurveLength, 0); }
			set { textBoxScurveLength.Text = value.ToString(); }
		}

		public bool Reverse
		{
			get { return checkBoxReverse.Checked; }
			set { checkBoxReverse.Checked = value; }
		}

		public bool EnabledReverse
		{
			get { return checkBoxReverse.Enabled; }
			set { checkBoxReverse.Enabled = value; }
		}

		public bool VisibleHopperLength
		{
			get { return textBoxHopperLength.Visible; }
		}

		public bool VisibleCircleHopperLength
		{
			get { return textBoxCircleHopperLength.Visible; }
		}

		public bool VisibleScurveLength
		{
			get { return textBoxScurveLength.Visible; }
		}

		public bool EnabledHopperLength
		{
			get { return textBoxHopperLength.Enabled; }
		}

		public bool EnabledScurveLength
		{
			get { return textBoxScurveLength.Enabled; }
		}

		/// <summary>Pipes have no hopper and no S-curve length.</summary>
		public void ToPipeMode()
		{
			SetVisible(false, false, false);
		}

		/// <summary>Rectangular ducts: the hopper and S-curve boxes as the picked routes need them.</summary>
		public void ToDuctMode(bool scurveVisible, bool hopperVisible)
		{
			SetVisible(hopperVisible, false, scurveVisible);
		}

		/// <summary>Round ducts: the round hopper length only.</summary>
		public void ToCircleDuctMode()
		{
			SetVisible(false, true, false);
		}

		public void ToElectricMode()
		{
			SetVisible(false, false, false);
		}

		/// <summary>Each length box goes with the headline on its row.</summary>
		private void SetVisible(bool hopper, bool circleHopper, bool scurve)
		{
			foreach (Control control in Controls)
			{
				if (control.Top == textBoxHopperLength.Top)
				{
					control.Visible = hopper;
				}
				else if (control.Top == textBoxCircleHopperLength.Top)
				{
					control.Visible = circleHopper;
				}
				else if (control.Top == textBoxScurveLength.Top)
				{
					control.Visible = scurve;
				}
			}
		}
	}
}
