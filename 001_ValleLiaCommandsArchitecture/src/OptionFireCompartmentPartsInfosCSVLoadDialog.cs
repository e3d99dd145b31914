/*
 * Asks whether materials read from a CSV file join the current list or replace it. The radio
 * buttons start from the value stored in Parameters, and add is chosen when nothing is stored.
 * Clicking OK writes the choice back.
 */
using System.Windows.Forms;

using static ValleLia.Application;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 処理材料のCSV読み込みダイアログです: whether the materials read from the file are added to the list (IsAdd) or
	/// replace it. The choice is kept in Parameters for the next reading.
	/// </summary>
	public class OptionFireCompartmentPartsInfosCSVLoadDialog : Form
	{
		private const string PARAM_ADD = "OptionFireCompartmentPartsInfosCSVLoadDialog.IsAdd";

		private System.Windows.Forms.RadioButton radioButtonAdd;
		private System.Windows.Forms.RadioButton radioButtonReplace;
		private Button buttonOK;
		private Button buttonCancel;

		public OptionFireCompartmentPartsInfosCSVLoadDialog()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			Text = "CSV reading";
			if (Parameters.GetBoolean(PARAM_ADD, true))
				radioButtonAdd.Checked = true;
			else
				radioButtonReplace.Checked = true;
			// The choice is written only when OK is clicked, so Cancel keeps the previous choice
			// for the next opening.
			buttonOK.Click += delegate { Parameters.SetValue(PARAM_ADD, IsAdd); };
		}

		/// <summary>読み込んだ材料を追加するか (false: 置き換える)</summary>
		public bool IsAdd
		{
			get { return radioButtonAdd.Checked; }
		}

		private void InitializeComponent()
		{
			this.radioButtonAdd = new System.Windows.Forms.RadioButton();
			this.radioButtonReplace = new System.Windows.Forms.RadioButton();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			this.radioButtonAdd.AutoSize = true;
			this.radioButtonAdd.Location = new System.Drawing.Point(15, 12);
			this.radioButtonAdd.Name = "radioButtonAdd";
			this.radioButtonAdd.Text = "Add to the list";
			this.radioButtonReplace.AutoSize = true;
			this.radioButtonReplace.Location = new System.Drawing.Point(15, 38);
			this.radioButtonReplace.Name = "radioButtonReplace";
			this.radioButtonReplace.Text = "Replace the list";
			this.buttonOK.DialogResult = DialogResult.OK;
			this.Controls.AddRange(new Control[] { this.radioButtonAdd, this.radioButtonReplace });
			DialogLayout.SetUp(this, this.buttonOK, this.buttonCancel, new System.Drawing.Size(230, 105), false);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
