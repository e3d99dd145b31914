/*
 * Warning dialog that shows how many elements are affected and lets the user choose, with two
 * radio buttons, whether to change them. SetMessage fills in the texts before the dialog is shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using ValleLia;

namespace ValleLia.Commands.Common
{
	public partial class ParameterChangeViewportName1Dialog : Form
	{
		public ParameterChangeViewportName1Dialog() : base()
		{
			InitializeComponent();
			ValleLia.Application.DpiHelper.SetupDefaultFont(this);
			pictureBox.Image = SystemIcons.Warning.ToBitmap();
		}

		/// <summary>
		/// True when the first radio button, the change option, is selected. It is the default
		/// choice.
		/// </summary>
		public bool IsChange
		{
			get
			{
				return radioButton1.Checked;
			}
		}

		public void SetMessage(string name , int count)
		{
			label1.Text = string.Format("{0} element which is used only drawn view in this view exists." , count);
			radioButton1.Text = string.Format("Change these elements for only drawn view \"{0}\"" , name);
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			System.Media.SystemSounds.Exclamation.Play();
		}
	}
}
