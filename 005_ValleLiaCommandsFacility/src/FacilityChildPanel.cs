using System;
using System.Windows.Forms;
using static ValleLia.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using ComboBox = System.Windows.Forms.ComboBox;
using Label = System.Windows.Forms.Label;
using RadioButton = System.Windows.Forms.RadioButton;
using TextBox = System.Windows.Forms.TextBox;

namespace ValleLia.Commands.Facility
{
	/// <summary>
	/// The common ground of this part's small command child panels that no designer file describes:
	/// the controls stand one row each under one another, and each panel keeps its values in
	/// Parameters under "CmdPanel.Facility." + its class name + ".".
	/// </summary>
	public class FacilityChildPanel : UserControl, ICommandChildPanel
	{
		protected const int RowHeight = 24;

		private int nextTop = 4;

		/// <summary>"CmdPanel.Facility.&lt;class name&gt;."</summary>
		protected readonly string ParameterKey;

		/// <summary>When false, the values stay on screen but are not written back.</summary>
		public bool SaveParameters = true;

		public FacilityChildPanel(string text)
		{
			ParameterKey = "CmdPanel.Facility." + GetType().Name + ".";
			SuspendLayout();
			AutoScaleMode = AutoScaleMode.Dpi;
			Name = GetType().Name;
			base.Text = text;
			Size = new System.Drawing.Size(180, 8);
			ResumeLayout(false);
			DpiHelper.SetupDefaultFont(this);
		}

		public virtual void AcquireParameters()
		{
		}

		public virtual void UpdateParameters()
		{
		}

		/// <summary>Places a control on a new row (or beside the last one) and grows the panel.</summary>
		protected T AddRow<T>(T control, int left = 6, bool sameRow = false) where T : Control
		{
			if (sameRow)
			{
				nextTop -= RowHeight;
			}
			control.Location = new System.Drawing.Point(left, nextTop);
			Controls.Add(control);
			nextTop += RowHeight;
			Height = System.Math.Max(Height, nextTop + 4);
			return control;
		}

		/// <summary>Leaves room below the last row (for a control taller than one row).</summary>
		protected void AddSpace(int height)
		{
			nextTop += height;
			Height = System.Math.Max(Height, nextTop + 4);
		}

		protected RadioButton AddRadio(string text, bool sameRow = false, int left = 6)
		{
			return AddRow(new RadioButton { AutoSize = true, Text = text, UseVisualStyleBackColor = true }, left, sameRow);
		}

		protected CheckBox AddCheck(string text, bool sameRow = false, int left = 6)
		{
			return AddRow(new CheckBox { AutoSize = true, Text = text, UseVisualStyleBackColor = true }, left, sameRow);
		}

		/// <summary>A headline and a text box on one row.</summary>
		protected TextBox AddText(string headline, string text = "")
		{
			AddRow(new Label { AutoSize = true, Text = headline });
			return AddRow(new TextBox { Width = 80, Text = text }, 90, true);
		}

		/// <summary>A headline and a drop-down list on one row.</summary>
		protected ComboBox AddCombo(string headline, params object[] items)
		{
			AddRow(new Label { AutoSize = true, Text = headline });
			ComboBox comboBox = AddRow(new ComboBox { Width = 80, DropDownStyle = ComboBoxStyle.DropDownList }, 90, true);
			comboBox.Items.AddRange(items);
			if (items.Length > 0)
			{
				comboBox.SelectedIndex = 0;
			}
			return comboBox;
		}

		/// <summary>The number in a text box, or the default when it holds none.</summary>
		protected static double ToDouble(TextBox textBox, double defaultValue)
		{
			double value;
			return double.TryParse(textBox.Text, out value) ? value : defaultValue;
		}

		/// <summary>The index of the checked button, or -1.</summary>
		protected static int CheckedIndex(params RadioButton[] buttons)
		{
			return Array.FindIndex(buttons, b => b.Checked);
		}

		protected static void CheckIndex(int index, params RadioButton[] buttons)
		{
			for (int i = 0; i < buttons.Length; i++)
			{
				buttons[i].Checked = i == index;
			}
		}
	}
}
