/*
 * Lets the user compose a link format string in a TextLinkBox. The first combo box lists property
 * IDs by display name, and choosing one refills the second combo box with that property's format
 * titles. The Add button then inserts a link for the chosen property and format. The constructor
 * fills the first list with two properties and selects one, and a caller can add more through
 * AddComboBoxItem before showing the dialog. Callers pass the string in and out through Format,
 * and closing with OK is refused while it is empty. Clicking a link's parameter opens
 * OptionFabricateSelectLinkDialog to switch that link to another property.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

//------------------------------------------------------------

namespace ValleLia.Commands.Drawing
{
	public class OptionFabricateTextDialog : System.Windows.Forms.Form
	{
		private ValleLia.Forms.Controls.TextLinkBox richTextBoxString;
		private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnit1;
		private System.Windows.Forms.Button buttonCancel;
		private System.Windows.Forms.Button buttonOK;
		private ValleLia.Forms.Controls.ComboBoxWithUnit comboBoxWithUnit2;
		private ValleLia.Forms.Controls.FlatButton buttonAdd;
		private System.Windows.Forms.Label label2;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		public OptionFabricateTextDialog()
		{
			// Windows フォーム デザイナ サポートに必要です。
			try
			{
				InitializeComponent();

				ValleLia.Application.DpiHelper.SetupDefaultFont(this);

				this.SetComboBox();
			}
			catch
			{
				base.Dispose(true);
				throw;
			}
		}
		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			try
			{
				if (disposing)
				{
					if (components != null)
					{
						components.Dispose();
					}
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionFabricateTextDialog));
			this.richTextBoxString = new ValleLia.Forms.Controls.TextLinkBox();
			this.comboBoxWithUnit1 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
			this.comboBoxWithUnit2 = new ValleLia.Forms.Controls.ComboBoxWithUnit();
			this.buttonAdd = new ValleLia.Forms.Controls.FlatButton();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOK = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// richTextBoxString
			// 
			resources.ApplyResources(this.richTextBoxString, "richTextBoxString");
			this.richTextBoxString.AddBrace = false;
			this.richTextBoxString.DetectUrls = false;
			this.richTextBoxString.Name = "richTextBoxString";
			this.richTextBoxString.NonAltEnter = false;
			this.richTextBoxString.NotLink = false;
			this.richTextBoxString.StringFormat = "";
			this.richTextBoxString.LinkParameterClicked += new System.EventHandler(this.richTextBoxString_LinkParameterClicked);
			// 
			// comboBoxWithUnit1
			// 
			resources.ApplyResources(this.comboBoxWithUnit1, "comboBoxWithUnit1");
			this.comboBoxWithUnit1.DropDownHeight = 300;
			this.comboBoxWithUnit1.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithUnit1.Name = "comboBoxWithUnit1";
			this.comboBoxWithUnit1.SelectedIndexChanged += new System.EventHandler(this.comboBoxWithUnit1_SelectedIndexChanged);
			// 
			// comboBoxWithUnit2
			// 
			resources.ApplyResources(this.comboBoxWithUnit2, "comboBoxWithUnit2");
			this.comboBoxWithUnit2.DropDownHeight = 300;
			this.comboBoxWithUnit2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxWithUnit2.Name = "comboBoxWithUnit2";
			// 
			// buttonAdd
			// 
			resources.ApplyResources(this.buttonAdd, "buttonAdd");
			this.buttonAdd.FlatStyle = false;
			this.buttonAdd.Name = "buttonAdd";
			this.buttonAdd.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.buttonAdd.ButtonClick += new System.EventHandler(this.buttonAdd_Click);
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// OptionFabricateTextDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.label2);
			this.Controls.Add(this.buttonOK);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonAdd);
			this.Controls.Add(this.comboBoxWithUnit2);
			this.Controls.Add(this.comboBoxWithUnit1);
			this.Controls.Add(this.richTextBoxString);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionFabricateTextDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
		public void AddComboBoxItem(string propertyID)
		{
			// Null or empty IDs are ignored. The current selection is left as is, so the second
			// list still shows the formats of the property selected in the constructor.
			if (!string.IsNullOrEmpty(propertyID))
			{
				this.AddComboBox(propertyID);
			}
		}
		private void comboBoxWithUnit1_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (this.comboBoxWithUnit1.SelectedIndex >= 0)
			{
				ComboMember data = this.comboBoxWithUnit1.Items[this.comboBoxWithUnit1.SelectedIndex] as ComboMember;
				if (data != null)
				{
					this.SetFormatComboBox(data.Data);
				}
			}
		}
		protected void SetComboBox()
		{
			this.AddComboBox("Fabricate.SystematicName");
			this.AddComboBox("Fabricate.SystematicNumber");

			// Index 1 selects the second item, Fabricate.SystematicNumber. The change from -1
			// raises SelectedIndexChanged, which fills the second combo box before the dialog is
			// shown.
			this.comboBoxWithUnit1.SelectedIndex = 1; // この行は、イベントを発生させることを狙っている
		}
		protected void AddComboBox(string propertyID)
		{
			// The item is displayed by the property's display name through ComboMember.ToString,
			// with the property ID kept in Data for later lookups.
			this.comboBoxWithUnit1.Items.Add(new ComboMember(ValleLia.Application.PropertyInfos[propertyID].Name, propertyID));
		}
		protected void SetFormatComboBox(string propertyID)
		{
			this.comboBoxWithUnit2.Items.Clear();
			this.comboBoxWithUnit2.Enabled = true;

			// The title list is looked up by the property's FormatID with "Title" appended, so a
			// FormatID of "X" gives "XTitle". If no such list exists, the second combo box is
			// disabled.
			string formatID = ValleLia.Application.PropertyInfos[propertyID].FormatID + "Title";
			ValueList titles = ValleLia.Application.ValueLists[formatID];
			if (titles != null)
			{
				foreach (ValueListItem item in titles)
				{
					// Items named "a" are left out of the list; "a" is the same format code the
					// link parameter handler writes.
					if (item.Name != "a")
					{
						// Each item shows its Value and carries its Name as the format code that
						// buttonAdd_Click passes to InsertValue.
						this.comboBoxWithUnit2.Items.Add(new ComboMember(item.Value, item.Name));
					}
				}

				this.comboBoxWithUnit2.SelectedIndex = 0;
			}
			else
			{
				this.comboBoxWithUnit2.Enabled = false;
			}
		}
		protected string GetLinkText(string propertyID, string formatCode)
		{
			PropertyInfo info = ValleLia.Application.PropertyInfos[propertyID];
			string param = ":";

			// For property ID P, format code F and display name N, this returns
			// {#Link#}:{#EntityID/#}:P:F:N{#/Link#}.
			return "{#Link#}" + param + "{#EntityID/#}:" + propertyID + param + formatCode + param + info.Name + "{#/Link#}";
		}
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// The base call runs first, so FormClosing handlers see the close before this check.
			base.OnFormClosing(e);

			// Only an OK close with an empty format is cancelled, after the error message; a
			// Cancel close goes through unchecked.
			if (this.DialogResult == System.Windows.Forms.DialogResult.OK && string.IsNullOrEmpty(this.Format))
			{
				ValleLia.Application.MessageBox.ShowError("未输入内容。", this.Text);
				e.Cancel = true;
			}
		}
		/// <summary>
		/// 教示文字列、又は、リンク文字列書式
		/// </summary>
		public string Format
		{
			set
			{
				richTextBoxString.StringFormat = value;
			}
			get
			{
				return richTextBoxString.StringFormat;
			}
		}
		private void buttonAdd_Click(object sender, System.EventArgs e)
		{
			string propertyID = "";
			// Without a selected property nothing is inserted. Without a selected format, as when
			// the second list is disabled, the format code stays empty.
			if (this.comboBoxWithUnit1.SelectedIndex >= 0)
			{
				ComboMember data = this.comboBoxWithUnit1.Items[this.comboBoxWithUnit1.SelectedIndex] as ComboMember;
				if (data != null)
				{
					propertyID = data.Data;
				}
			}
			if (!string.IsNullOrEmpty(propertyID))
			{
				string format = "";
				if (this.comboBoxWithUnit2.SelectedIndex >= 0)
				{
					ComboMember data = this.comboBoxWithUnit2.Items[this.comboBoxWithUnit2.SelectedIndex] as ComboMember;
					if (data != null)
					{
						format = data.Data;
					}
				}

				PropertyInfo propertyInfo = ValleLia.Application.PropertyInfos[propertyID];
				this.richTextBoxString.InsertValue("", "{#EntityID/#}", propertyID, format, propertyInfo.Name);
			}
		}

		private void richTextBoxString_LinkParameterClicked(object sender, System.EventArgs e)
		{
			ValleLia.Forms.Controls.TextLinkBox textLinkBox = (ValleLia.Forms.Controls.TextLinkBox)sender;

			// リストを作成
			List<string> list = new List<string>();
			list.Add("Fabricate.SystematicName");
			list.Add("Fabricate.SystematicNumber");
			OptionFabricateSelectLinkDialog dialog = new OptionFabricateSelectLinkDialog(list);

			// This preselects the property of the link that was clicked.
			dialog.PropertyID = textLinkBox.onLinkPropertyID;

			if (ValleLia.Application.ModalDialog.Show(dialog, this) == System.Windows.Forms.DialogResult.OK)
			{
				// リンクパラメータ部分を指定された
				if (textLinkBox != null)
				{
					// Replaces the link at the clicked index with the newly chosen property, using
					// format code "a" and that property's display name.
					textLinkBox.SetAtValue(textLinkBox.onLinkIndex, "", "{#EntityID/#}", dialog.PropertyID, "a", ValleLia.Application.PropertyInfos[dialog.PropertyID].Name);
				}
			}
		}

		/// <summary>
		/// Pairs a display Name, which ToString returns so combo boxes show it, with Data. Data
		/// holds a property ID in the first combo box and a format code in the second.
		/// </summary>
		public class ComboMember
		{
			public string Name;
			public string Data;

			public ComboMember(string name, string data)
			{
				this.Name = name;
				this.Data = data;
			}
			public override string ToString()
			{
				return this.Name;
			}
		}
	}
}
