/*
 * A label that can replace the middle of a too-long path with an ellipsis, and that exposes a help
 * topic string through IHelpTopic. When PathEllipsis is off, painting is left entirely to the base
 * label. When it is on, OnPaint fills the background and draws the text with TextRenderer,
 * translating TextAlign into format flags.
 */
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// Summary の概要の説明です。
	/// </summary>
	[Designer(typeof(LabelDesigner))]
	public class Label : System.Windows.Forms.Label,IHelpTopic
	{
		private string helpTopic;
		private bool pathEllipsis;

		public Label()
		{
			this.helpTopic = "";
			this.pathEllipsis = false;
		}

		[DefaultValue("")]
		[Browsable(true)]
		[Category("CaretLabel"),Description("ヘルプのトピック")]
		public string HelpTopic
		{
			get
			{
				return this.helpTopic;
			}
			set
			{
				this.helpTopic = value;
			}
		}

		[DefaultValue(false)]
		[Browsable(true)]
		[Category("CaretLabel"),Description("パスの中間省略表示")]
		public bool PathEllipsis
		{
			get
			{
				return this.pathEllipsis;
			}
			set
			{
				this.pathEllipsis = value;
			}
		}
		#region IHelpTopic メンバー

		/// <summary>
		/// Returns the same field as the HelpTopic property; derived classes may override it.
		/// </summary>
		public virtual string GetHelpTopic()
		{
			return this.helpTopic;
		}

		#endregion

		#region override

		protected override void OnPaint(PaintEventArgs e)
		{
			if(!pathEllipsis)
				base.OnPaint (e);
			else
			{
				Color color = this.BackColor;
				Rectangle r = this.ClientRectangle;
				ControlPaint.FillRectangle(e.Graphics,r,color);

				TextFormatFlags flags = 
					TextFormatFlags.NoFullWidthCharacterBreak |
					TextFormatFlags.PathEllipsis;

				// Top rows keep the first flags because Top is the zero value, middle rows add
				// VerticalCenter, and bottom rows add Bottom. Left is likewise the zero value, so
				// the next check only needs to add centre or right alignment.
				if(this.TextAlign == ContentAlignment.MiddleLeft ||
					this.TextAlign == ContentAlignment.MiddleCenter ||
					this.TextAlign == ContentAlignment.MiddleRight)
					flags = 
						TextFormatFlags.NoFullWidthCharacterBreak |
						TextFormatFlags.PathEllipsis |
						TextFormatFlags.VerticalCenter;
				else if(this.TextAlign == ContentAlignment.BottomLeft ||
					this.TextAlign == ContentAlignment.BottomCenter ||
					this.TextAlign == ContentAlignment.BottomRight)
					flags = 
						TextFormatFlags.Bottom |
						TextFormatFlags.NoFullWidthCharacterBreak |
						TextFormatFlags.PathEllipsis;

				if(this.TextAlign == ContentAlignment.TopCenter ||
					this.TextAlign == ContentAlignment.MiddleCenter ||
					this.TextAlign == ContentAlignment.BottomCenter)
					flags = flags | TextFormatFlags.HorizontalCenter;
				else if(this.TextAlign == ContentAlignment.TopRight ||
					this.TextAlign == ContentAlignment.MiddleRight||
					this.TextAlign == ContentAlignment.BottomRight)
					flags = flags | TextFormatFlags.Right;

				// Without NoPrefix an ampersand would be hidden and the following letter
				// underlined, so NoPrefix is added only when UseMnemonic is off.
				if(!this.UseMnemonic)
					flags = flags | TextFormatFlags.NoPrefix;

				Color foreColor = this.ForeColor;
				Rectangle clientRectangle = this.ClientRectangle;

				TextRenderer.DrawText(
					e.Graphics,
					this.Text,
					this.Font,
					clientRectangle,
					foreColor,
					flags);
			}
		}
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground (e);
		}
		#endregion
	}
}
