/*
 * User control that holds the wiring direction choice for the parts connect command and keeps it
 * between runs under one application parameter key.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Commands.Electric
{
	/// <summary>
	/// 部品間配線の方向パネル。横（行ごとに先頭の部品から配線）か縦（列ごとに末尾の部品から配線）かを
	/// 選ぶ。選んだ部品の並びが横か縦かに揃っていれば、コマンドがそちらに切り替える。
	/// </summary>
	public class PartsConnectDirectionPanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// AcquireParameters and UpdateParameters both use this key, so they read and write the
		/// same stored value.
		/// </summary>
		private const string HorizontalKey = "Cmd.Electric.PartsConnect.IsHorizontal";

		private RadioButton horizontalRadioButton;
		private RadioButton verticalRadioButton;

		public PartsConnectDirectionPanel()
		{
			try
			{
				SuspendLayout();
				horizontalRadioButton = new RadioButton();
				horizontalRadioButton.Text = "Horizontal";
				horizontalRadioButton.SetBounds(4, 4, 90, 22);
				verticalRadioButton = new RadioButton();
				verticalRadioButton.Text = "Vertical";
				verticalRadioButton.SetBounds(98, 4, 90, 22);
				horizontalRadioButton.Checked = true;
				Controls.Add(horizontalRadioButton);
				Controls.Add(verticalRadioButton);
				AutoScaleMode = AutoScaleMode.Dpi;
				Size = new Size(192, 30);
				Text = "Direction";
				ResumeLayout(false);
			}
			catch
			{
				Dispose(true);
				throw;
			}
		}

		/// <summary>横方向に配線するか（false は縦方向）</summary>
		public bool IsHorizontal
		{
			get { return horizontalRadioButton.Checked; }
			set
			{
				horizontalRadioButton.Checked = value;
				// Both buttons are set because unchecking one radio button in code does not check
				// the other.
				verticalRadioButton.Checked = !value;
			}
		}

		public virtual void AcquireParameters()
		{
			// Horizontal is the default when nothing has been saved under the key yet.
			IsHorizontal = ValleLia.Application.Parameters.GetBoolean(HorizontalKey, true);
		}

		public virtual void UpdateParameters()
		{
			ValleLia.Application.Parameters.set_Boolean(HorizontalKey, IsHorizontal);
		}
	}
}
