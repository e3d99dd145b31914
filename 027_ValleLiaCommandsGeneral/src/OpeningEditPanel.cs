/*
 * Lets the user pick one of three opening edit modes with radio buttons, and exposes the choice as
 * EditType. AcquireParameters and UpdateParameters copy it to and from a static field, so the last
 * choice is shared by every instance. Any change of a radio button raises PanelChanged.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using static ValleLia.Application;
using ValleLia.Drawing;

namespace ValleLia.Commands.General
{
	public partial class OpeningEditPanel : UserControl, ICommandChildPanel
	{
		public enum OpeningEditType
		{
			Create,
			Move,
			Delete,
		}

		#region Constructor

		public OpeningEditPanel()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			Text = "作图方法";
			radioButtonCreate.Image = ValleLia.Application.LargeImages["Cmd.General.OpeningEdit.Create"];
			radioButtonMove.Image = ValleLia.Application.LargeImages["Cmd.General.OpeningEdit.Move"];
			radioButtonDelete.Image = ValleLia.Application.LargeImages["Cmd.General.OpeningEdit.Delete"];
		}

		#endregion

		#region ICommandPanel メンバ

		public event System.EventHandler PanelChanged;


		/// <summary>
		/// Shows the shared static choice in this panel; before anything is stored it is Create,
		/// the enum's default.
		/// </summary>
		public virtual void AcquireParameters()
		{
			EditType = type;
		}

		/// <summary>
		/// Saves this panel's choice into the static field for later instances.
		/// </summary>
		public virtual void UpdateParameters()
		{
			type = EditType;
		}

		public OpeningEditType EditType
		{
			get
			{
				// When neither Create nor Move is checked, the result is Delete.
				if (radioButtonCreate.Checked)
					return OpeningEditType.Create;
				else if (radioButtonMove.Checked)
					return OpeningEditType.Move;
				else
					return OpeningEditType.Delete;
			}
			set
			{
				switch (value)
				{
				case OpeningEditType.Create:
					// Checking one radio button clears its siblings in the same container.
					radioButtonCreate.Checked = true;
					break;
				case OpeningEditType.Move:
					radioButtonMove.Checked = true;
					break;
				case OpeningEditType.Delete:
					radioButtonDelete.Checked = true;
					break;
				}
			}
		}

		#endregion

		/// <summary> 
		/// 使用中の
		///  リソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if(disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}


		/// <summary>
		/// Static, so one value is shared by every OpeningEditPanel.
		/// </summary>
		private static OpeningEditType type;//共通化

		/// <summary>
		/// A selection change raises CheckedChanged on both the button that clears and the one that
		/// becomes checked, so PanelChanged usually fires twice.
		/// </summary>
		private void radioButtonCreate_CheckedChanged(object sender, EventArgs e)
		{
			if (PanelChanged != null)
				PanelChanged(this, e);
		}
		private void radioButtonMove_CheckedChanged(object sender, EventArgs e)
		{
			if (PanelChanged != null)
				PanelChanged(this, e);
		}

		private void radioButtonDelete_CheckedChanged(object sender, EventArgs e)
		{
			if (PanelChanged != null)
				PanelChanged(this, e);
		}
	}
}
