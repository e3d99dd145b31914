using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;

namespace ValleLia.Commands
{
	/// <summary>
	/// A small bar shown at the mouse while a value is dragged, where the value can be typed
	/// instead: Enter takes the typed value (ValueChanged) and closes the bar, Escape closes it with
	/// DragCancel set.
	/// </summary>
	public class DragValuesBar : Form
	{
		private readonly TextBox[] textBoxes = new TextBox[2];
		private readonly Label[] titles = new Label[2];
		private int valueCount = 2;

		public event EventHandler ValueChanged;

		public DragValuesBar()
		{
			this.FormBorderStyle = FormBorderStyle.None;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.Manual;
			this.KeyPreview = true;
			this.AutoSize = true;
			this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			FlowLayoutPanel panel = new FlowLayoutPanel();
			panel.AutoSize = true;
			panel.WrapContents = false;
			for (int i = 0; i < 2; i++)
			{
				this.titles[i] = new Label();
				this.titles[i].Text = "■";
				this.titles[i].AutoSize = true;
				this.titles[i].Anchor = AnchorStyles.Left;
				this.textBoxes[i] = new TextBox();
				this.textBoxes[i].Width = 80;
				this.textBoxes[i].TextAlign = HorizontalAlignment.Right;
				panel.Controls.Add(this.titles[i]);
				panel.Controls.Add(this.textBoxes[i]);
			}
			this.Controls.Add(panel);
			this.ValueCount = 1;
		}

		/// <summary>Whether the bar was closed without taking a value.</summary>
		public bool DragCancel { get; private set; }

		/// <summary>How many values the bar shows, 1 or 2.</summary>
		public int ValueCount
		{
			get { return this.valueCount; }
			set
			{
				this.valueCount = value < 2 ? 1 : 2;
				this.titles[1].Visible = this.valueCount == 2;
				this.textBoxes[1].Visible = this.valueCount == 2;
			}
		}

		public double Value1 { get { return GetValue(0); } set { SetValue(0, value); } }
		public double Value2 { get { return GetValue(1); } set { SetValue(1, value); } }

		/// <summary>The colours of the marks before the values, those of the axes they run along.</summary>
		public Color Title1Color { get { return this.titles[0].ForeColor; } set { this.titles[0].ForeColor = value; } }
		public Color Title2Color { get { return this.titles[1].ForeColor; } set { this.titles[1].ForeColor = value; } }

		private double GetValue(int index)
		{
			double value;
			double.TryParse(this.textBoxes[index].Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value);
			return value;
		}

		private void SetValue(int index, double value)
		{
			this.textBoxes[index].Text = value.ToString("0.###", CultureInfo.CurrentCulture);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			this.Location = Cursor.Position + new Size(16, 16);
			this.textBoxes[0].Focus();
			this.textBoxes[0].SelectAll();
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.KeyCode == Keys.Enter)
			{
				// Only numbers are taken; otherwise the bar stays open for another try.
				for (int i = 0; i < this.valueCount; i++)
				{
					double value;
					if (!double.TryParse(this.textBoxes[i].Text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
					{
						this.textBoxes[i].Focus();
						this.textBoxes[i].SelectAll();
						e.Handled = true;
						return;
					}
				}
				e.Handled = true;
				if (this.ValueChanged != null)
					this.ValueChanged(this, EventArgs.Empty);
				this.Close();
			}
			else if (e.KeyCode == Keys.Escape)
			{
				e.Handled = true;
				this.DragCancel = true;
				this.Close();
			}
		}
	}

	/// <summary>The drag value bar with a single value (an angle, a length).</summary>
	public class DragValueBar : DragValuesBar
	{
		public double Value { get { return this.Value1; } set { this.Value1 = value; } }
	}
}
