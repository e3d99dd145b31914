/*
 * Shows the setting names from an EntityTreeSettings as a checked list and lets the user pick some
 * or all of them. The constructor fills the list with every name checked, and the two flat buttons
 * check or clear all rows at once. When the dialog closes with OK, OnFormClosing asks GetItemName
 * for the checked names joined by "|". If that text is empty, it shows an error and keeps the
 * dialog open. Callers read the same GetItemName text once the dialog has closed with OK.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using ValleLia.Tools;
using ValleLia.Forms.Controls;

namespace ValleLia.Drawing
{
	/// <summary>
	/// EntityTreeSettingsSelectDialog の概要の説明です。
	/// </summary>
	public class EntityTreeSettingsSelectDialog : System.Windows.Forms.Form, IHelpTopic
	{
		#region Private Data Members

		private System.Windows.Forms.Button	buttonOK					;
		private System.Windows.Forms.Button	buttonCancel				;
		private System.Windows.Forms.Label	labelItem					;
		private System.Windows.Forms.ComboBox comboBoxItemName			;
		private ValleLia.Forms.Controls.CheckedListBox	checkedListBox;
		private FlatButton allSelectFlatButton;
		private FlatButton allDeleteFlatButton;
		private Container			components					= null;

		private EntityTreeSettings entityTreeSettings			= null;
		#endregion

		#region WindowsForm コンストラクタ
		/// <summary>
		/// 必要なコンストラクタ
		/// </summary>
		public EntityTreeSettingsSelectDialog(EntityTreeSettings settings)
		{
			// If any setup step throws, the partly built form is disposed before the exception is
			// rethrown, so its controls are not left undisposed.
			try
			{
				InitializeComponent();
				Application.DpiHelper.SetupDefaultFont(this);
				// The settings must be stored before SetListbox runs, because SetListbox reads the
				// names from them.
				entityTreeSettings								= settings;

				SetListbox();
			}
			catch
			{
				Dispose();
				throw;
			}
		}
		#endregion

		#region Dispose
		/// <summary>
		/// ダイアログの破棄を行います.
		/// </summary>
		/// <param name="disposing"> 破棄を行う場合 true 。</param>
		protected override void Dispose( bool disposing )
		{
			// The components container is disposed only on an explicit Dispose, and base.Dispose
			// still runs in the finally block if that call throws.
			if(disposing )
			{
				try
				{
					if(components != null)
					{
						components.Dispose();
					}
				}
				finally
				{
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}
		#endregion

		#region コンポーネント デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EntityTreeSettingsSelectDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.labelItem = new System.Windows.Forms.Label();
			this.comboBoxItemName = new System.Windows.Forms.ComboBox();
			this.checkedListBox = new ValleLia.Forms.Controls.CheckedListBox();
			this.allSelectFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.allDeleteFlatButton = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.UseVisualStyleBackColor = true;
			// 
			// buttonCancel
			// 
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// labelItem
			// 
			resources.ApplyResources(this.labelItem, "labelItem");
			this.labelItem.Name = "labelItem";
			// 
			// comboBoxItemName
			// 
			resources.ApplyResources(this.comboBoxItemName, "comboBoxItemName");
			this.comboBoxItemName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxItemName.FormattingEnabled = true;
			this.comboBoxItemName.Name = "comboBoxItemName";
			// 
			// checkedListBox
			// 
			resources.ApplyResources(this.checkedListBox, "checkedListBox");
			this.checkedListBox.MultiSelectMode = false;
			this.checkedListBox.Name = "checkedListBox";
			// 
			// allSelectFlatButton
			// 
			resources.ApplyResources(this.allSelectFlatButton, "allSelectFlatButton");
			this.allSelectFlatButton.FlatStyle = false;
			this.allSelectFlatButton.Name = "allSelectFlatButton";
			this.allSelectFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.allSelectFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.allSelectFlatButton.ButtonClick += new System.EventHandler(this.allSelectFlatButton_ButtonClick);
			// 
			// allDeleteFlatButton
			// 
			resources.ApplyResources(this.allDeleteFlatButton, "allDeleteFlatButton");
			this.allDeleteFlatButton.FlatStyle = false;
			this.allDeleteFlatButton.Name = "allDeleteFlatButton";
			this.allDeleteFlatButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.allDeleteFlatButton.TextVerticalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.allDeleteFlatButton.ButtonClick += new System.EventHandler(this.allDeleteFlatButton_ButtonClick);
			// 
			// EntityTreeSettingsSelectDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.allDeleteFlatButton);
			this.Controls.Add(this.allSelectFlatButton);
			this.Controls.Add(this.checkedListBox);
			this.Controls.Add(this.comboBoxItemName);
			this.Controls.Add(this.labelItem);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EntityTreeSettingsSelectDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion

		#region OnFormClosing
		/// <summary>
		/// OnFormClosing
		/// </summary>
		protected override void OnFormClosing( FormClosingEventArgs e )
		{
			base.OnFormClosing ( e );

			// Only an OK close is checked, so Cancel, Escape or the window's close box always
			// close the dialog without validation.
			if(this.DialogResult == DialogResult.OK)
			{
				GetItemName();
				if(string.IsNullOrEmpty(GetItemName()))
				{
					ValleLia.Application.MessageBox.ShowError("分類が設定されていません。", this.Text);
					e.Cancel = true;
					return;
				}
			}
		}
		#endregion

		#region IHelpTopic メンバ
		/// <summary>
		/// ヘルプ トピックを取得します。
		/// </summary>
		/// <returns>ヘルプ トピック。</returns>
		public virtual string GetHelpTopic()
		{
			return "Main.EntityTreeBar";
		}
		#endregion

		#region SetListbox
		/// <summary>
		/// SetListbox
		/// </summary>
		public void SetListbox()
		{
			var nameList = entityTreeSettings.GetSettingNames();
			checkedListBox.Items.Clear();
			foreach(var name in nameList)
			{
				// Every row starts checked, so the default choice is all names.
				checkedListBox.Add(name, CheckState.Checked);
			}
		}
		#endregion

		#region GetItemName
		/// <summary>
		/// GetItemName
		/// </summary>
		public string GetItemName()
		{
			// The text of the checked rows is joined with "|" between them. OnFormClosing treats a
			// null or empty result as "nothing chosen".
			return checkedListBox.GetCheckedItemsText("|");
		}
		#endregion

		private void allSelectFlatButton_ButtonClick(object sender, EventArgs e)
		{
			checkedListBox.SetAllChecked(true);
		}

		private void allDeleteFlatButton_ButtonClick(object sender, EventArgs e)
		{
			checkedListBox.SetAllChecked(false);
		}
	}
}
