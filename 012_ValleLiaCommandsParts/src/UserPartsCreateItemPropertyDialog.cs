using System;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;
using ComboBox = System.Windows.Forms.ComboBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Parts
{
	/// <summary>
	/// The dialog that adds or edits one property of a part: its title (chosen from the part's
	/// property keys, the basic ones first, or typed), its value, the stem information code it is
	/// linked to, and whether the value follows the stem's electric attribute (stem link, three
	/// states: several parts with different links show it undecided).
	/// </summary>
	public class UserPartsCreateItemPropertyDialog : System.Windows.Forms.Form
	{
		private Label labelTitle;
		private ComboBox comboBoxTitle;
		private Label labelValue;
		private TextBox textBoxValue;
		private Label labelStemInfoCode;
		private TextBox textBoxStemInfoCode;
		private Label labelStemInfoName;
		private CheckBox checkBoxStemLink;
		private Button buttonOK;
		private Button buttonCancel;

		private StringCollection propertyKeys;
		private StringCollection propertyKeysSystem;

		public UserPartsCreateItemPropertyDialog()
		{
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.labelTitle = new Label();
			this.labelTitle.Text = "名称";
			this.labelTitle.SetBounds(12, 15, 90, 20);
			this.comboBoxTitle = new ComboBox();
			this.comboBoxTitle.DropDownStyle = ComboBoxStyle.DropDown;
			this.comboBoxTitle.SetBounds(108, 12, 240, 21);
			this.labelValue = new Label();
			this.labelValue.Text = "値";
			this.labelValue.SetBounds(12, 44, 90, 20);
			this.textBoxValue = new TextBox();
			this.textBoxValue.SetBounds(108, 41, 240, 21);
			this.labelStemInfoCode = new Label();
			this.labelStemInfoCode.Text = "記号情報";
			this.labelStemInfoCode.SetBounds(12, 73, 90, 20);
			this.textBoxStemInfoCode = new TextBox();
			this.textBoxStemInfoCode.SetBounds(108, 70, 240, 21);
			this.textBoxStemInfoCode.TextChanged += TextBoxStemInfoCode_TextChanged;
			this.labelStemInfoName = new Label();
			this.labelStemInfoName.SetBounds(108, 95, 240, 20);
			this.checkBoxStemLink = new CheckBox();
			this.checkBoxStemLink.Text = "記号情報と連動する";
			this.checkBoxStemLink.ThreeState = true;
			this.checkBoxStemLink.SetBounds(108, 118, 240, 21);
			this.buttonOK = new Button();
			this.buttonOK.Text = "OK";
			this.buttonOK.DialogResult = DialogResult.OK;
			this.buttonOK.SetBounds(192, 150, 75, 23);
			this.buttonCancel = new Button();
			this.buttonCancel.Text = "キャンセル";
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			this.buttonCancel.SetBounds(273, 150, 75, 23);
			this.Controls.AddRange(new Control[] { this.labelTitle, this.comboBoxTitle, this.labelValue, this.textBoxValue,
				this.labelStemInfoCode, this.textBoxStemInfoCode, this.labelStemInfoName, this.checkBoxStemLink,
				this.buttonOK, this.buttonCancel });
			this.AcceptButton = this.buttonOK;
			this.CancelButton = this.buttonCancel;
			this.ClientSize = new System.Drawing.Size(360, 185);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "プロパティ";
			this.FormClosing += UserPartsCreateItemPropertyDialog_FormClosing;
			this.ResumeLayout(false);
		}

		/// <summary>The part's basic property keys, offered first.</summary>
		public StringCollection PropertyKeys
		{
			set
			{
				this.propertyKeys = value;
				SetTitleItems();
			}
		}

		/// <summary>The property keys of the system's parts, offered after the basic ones.</summary>
		public StringCollection PropertyKeysSystem
		{
			set
			{
				this.propertyKeysSystem = value;
				SetTitleItems();
			}
		}

		private void SetTitleItems()
		{
			string text = this.comboBoxTitle.Text;
			this.comboBoxTitle.Items.Clear();
			AddTitleItems(this.propertyKeys);
			AddTitleItems(this.propertyKeysSystem);
			this.comboBoxTitle.Text = text;
		}

		private void AddTitleItems(StringCollection keys)
		{
			if (keys == null)
				return;
			foreach (string key in keys)
			{
				if (!string.IsNullOrEmpty(key) && !this.comboBoxTitle.Items.Contains(key))
					this.comboBoxTitle.Items.Add(key);
			}
		}

		public string PropertyTitle
		{
			get { return this.comboBoxTitle.Text.Trim(); }
			set { this.comboBoxTitle.Text = value ?? ""; }
		}

		public string PropertyValue
		{
			get { return this.textBoxValue.Text; }
			set { this.textBoxValue.Text = value ?? ""; }
		}

		public string PropertyStemInfoCode
		{
			get { return this.textBoxStemInfoCode.Text.Trim(); }
			set { this.textBoxStemInfoCode.Text = value ?? ""; }
		}

		public CheckState PropertyStemLink
		{
			get { return this.checkBoxStemLink.CheckState; }
			set { this.checkBoxStemLink.CheckState = value; }
		}

		/// <summary>Shows or hides the stem link box (the placing dialog's property panel has none).</summary>
		public void ShowCheckBoxStemLink(bool visible)
		{
			this.checkBoxStemLink.Visible = visible;
		}

		/// <summary>The name of the stem information the code stands for.</summary>
		private void TextBoxStemInfoCode_TextChanged(object sender, EventArgs e)
		{
			string code = this.PropertyStemInfoCode;
			this.labelStemInfoName.Text = string.IsNullOrEmpty(code) ? "" : Application.StemTable.GetInfoName(code);
		}

		/// <summary>A property needs a title.</summary>
		private void UserPartsCreateItemPropertyDialog_FormClosing(object sender, FormClosingEventArgs e)
		{
			if (this.DialogResult == DialogResult.OK && string.IsNullOrEmpty(this.PropertyTitle))
			{
				Application.MessageBox.ShowError("名称を入力してください。", this.Text);
				e.Cancel = true;
			}
		}
	}
}
