using System;
using System.Windows.Forms;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// Asks which of the part's values the property panel clears: the parts codes, the name (read
	/// again from the part), the number and the properties (the panel keeps the choice).
	/// </summary>
	public class SpotPartsCreatePropertyInfoResetDialog : Form
	{
		private readonly CheckBox checkBoxCode = new CheckBox();
		private readonly CheckBox checkBoxPartsName = new CheckBox();
		private readonly CheckBox checkBoxNo = new CheckBox();
		private readonly CheckBox checkBoxProperties = new CheckBox();
		private readonly Button buttonOK = new Button();
		private readonly Button buttonCancel = new Button();

		public SpotPartsCreatePropertyInfoResetDialog()
		{
			this.Text = "プロパティのクリア";
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.ClientSize = new System.Drawing.Size(240, 164);
			int top = 10;
			foreach (var pair in new[] {
				Tuple.Create(this.checkBoxCode, "コード"),
				Tuple.Create(this.checkBoxPartsName, "名称"),
				Tuple.Create(this.checkBoxNo, "番号"),
				Tuple.Create(this.checkBoxProperties, "プロパティ") })
			{
				pair.Item1.Text = pair.Item2;
				pair.Item1.SetBounds(12, top, 216, 22);
				top += 26;
				this.Controls.Add(pair.Item1);
			}
			this.buttonOK.Text = "OK";
			this.buttonOK.SetBounds(66, 126, 80, 28);
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonCancel.Text = "キャンセル";
			this.buttonCancel.SetBounds(152, 126, 80, 28);
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			Application.DpiHelper.SetupDefaultFont(this);
		}

		/// <summary>Clear the parts code and sub code.</summary>
		public bool Code { get { return this.checkBoxCode.Checked; } set { this.checkBoxCode.Checked = value; } }

		/// <summary>Read the name again from the part.</summary>
		public bool PartsName { get { return this.checkBoxPartsName.Checked; } set { this.checkBoxPartsName.Checked = value; } }

		/// <summary>Clear the number.</summary>
		public bool No { get { return this.checkBoxNo.Checked; } set { this.checkBoxNo.Checked = value; } }

		/// <summary>Put the properties back to the part's.</summary>
		public bool Properties { get { return this.checkBoxProperties.Checked; } set { this.checkBoxProperties.Checked = value; } }
	}
}
