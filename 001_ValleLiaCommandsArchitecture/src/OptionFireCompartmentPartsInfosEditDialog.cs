/*
 * Collects one treatment material's classification, name and certification number. The combo box
 * offers each non-empty classification already in the list once. The OK handler builds an entry
 * from the three fields and checks it before it lets the dialog close with OK.
 */
using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Tools;

namespace ValleLia.Commands.Architecture
{
	/// <summary>
	/// 処理材料の追加・編集ダイアログです: classification (PartsType), material name and
	/// certification number of one fire-compartment treatment material. OK is refused while the
	/// name is empty or the same entry already stands in the list (for an edit, other than the
	/// entry being edited, BfEditPartsInfo).
	/// </summary>
	public class OptionFireCompartmentPartsInfosEditDialog : Form
	{
		private readonly FireCompartmentPartsInfos infos;
		private readonly bool isEdit;

		private ComboBox comboBoxPartsType;
		private TextBox textBoxPartsName;
		private TextBox textBoxCertificationNumber;
		private Button buttonOK;
		private Button buttonCancel;

		/// <summary>編集前の処理材料 (edit only)</summary>
		public FireCompartmentPartsInfo BfEditPartsInfo;

		public OptionFireCompartmentPartsInfosEditDialog(FireCompartmentPartsInfos infos, bool isEdit)
		{
			this.infos = infos;
			this.isEdit = isEdit;
			InitializeComponent();
			Application.DpiHelper.SetupDefaultFont(this);
			Text = isEdit ? "Edit treatment material" : "Add treatment material";
			if (infos != null)
			{
				foreach (FireCompartmentPartsInfo info in infos.PartsInfos)
				{
					// Empty classifications and repeats are skipped, so each choice appears once,
					// and the user can still type a new one.
					if (!string.IsNullOrEmpty(info.PartsType) && !this.comboBoxPartsType.Items.Contains(info.PartsType))
						this.comboBoxPartsType.Items.Add(info.PartsType);
				}
			}
		}

		public string PartsType
		{
			get { return this.comboBoxPartsType.Text; }
			set { this.comboBoxPartsType.Text = value; }
		}

		public string PartsName
		{
			get { return this.textBoxPartsName.Text; }
			set { this.textBoxPartsName.Text = value; }
		}

		public string CertificationNumber
		{
			get { return this.textBoxCertificationNumber.Text; }
			set { this.textBoxCertificationNumber.Text = value; }
		}

		private void ButtonOK_Click(object sender, EventArgs e)
		{
			if (string.IsNullOrEmpty(PartsName))
			{
				Message.Error("Please input the material name.");
				return;
			}
			// An empty classification is stored as "Unset", so the duplicate check below compares
			// against that value as well.
			FireCompartmentPartsInfo info = new FireCompartmentPartsInfo(string.IsNullOrEmpty(PartsType) ? "Unset" : PartsType, PartsName, CertificationNumber);
			// If an edit leaves all three fields as they were, the entry would find itself in the
			// list and be refused.
			bool unchanged = isEdit && BfEditPartsInfo != null && BfEditPartsInfo.Equals(info);
			if (!unchanged && infos != null && infos.Exists(info))
			{
				Message.Error("The material has been already defined.");
				return;
			}
			// Setting DialogResult closes the modal dialog. The returns above leave it open so the
			// input can be corrected.
			DialogResult = DialogResult.OK;
		}

		private void InitializeComponent()
		{
			this.comboBoxPartsType = new ComboBox();
			this.textBoxPartsName = new TextBox();
			this.textBoxCertificationNumber = new TextBox();
			this.buttonOK = new Button();
			this.buttonCancel = new Button();
			this.SuspendLayout();
			int y = 10;
			foreach (Control control in new Control[] { this.comboBoxPartsType, this.textBoxPartsName, this.textBoxCertificationNumber })
			{
				this.Controls.Add(new System.Windows.Forms.Label { Location = new System.Drawing.Point(10, y + 3), AutoSize = true,
					Text = control == this.comboBoxPartsType ? "Classification" : control == this.textBoxPartsName ? "Material" : "Certification No." });
				control.Location = new System.Drawing.Point(120, y);
				control.Width = 220;
				this.Controls.Add(control);
				y += 30;
			}
			this.comboBoxPartsType.Name = "comboBoxPartsType";
			this.textBoxPartsName.Name = "textBoxPartsName";
			this.textBoxCertificationNumber.Name = "textBoxCertificationNumber";
			this.buttonOK.Click += new EventHandler(this.ButtonOK_Click);
			DialogLayout.SetUp(this, this.buttonOK, this.buttonCancel, new System.Drawing.Size(350, y + 40), false);
			this.ResumeLayout(false);
		}
	}
}
