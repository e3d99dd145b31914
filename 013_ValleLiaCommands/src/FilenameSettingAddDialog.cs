/*
 * Asks for a new name and rejects an OK close when the name is blank or already in UsedNames. The
 * caller fills UsedNames before showing the dialog and reads Name afterwards. On a rejected OK,
 * the error is shown and the close is cancelled so the user can edit the name.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands
{
	/// <summary>
	/// 名前設定追加ダイアログ
	/// </summary>
	public class FilenameSettingAddDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button buttonOK;
		private System.Windows.Forms.Button buttonCancel;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		private ValleLia.Forms.Controls.ValueBox valueBoxName;
		/// <summary>
		/// The caller fills this set through UsedNames, which returns this same instance. Left
		/// empty, it means only the blank-name check applies.
		/// </summary>
		private HashSet<string> usedNames;

		//-------------------------------------------------------------------
		public FilenameSettingAddDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);

			// Runs after InitializeComponent, so it overrides the designer's FormBorderStyle.None.
			FormBorderStyle = FormBorderStyle.FixedDialog;
			usedNames = new HashSet<string>();
		}

		//-------------------------------------------------------------------
		/// <summary>
		/// 使用されているリソースに後始末をします。
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				try {
					if(components != null)
						components.Dispose();
				}
				finally {
					base.Dispose(disposing);
				}
			}
			else
			{
				base.Dispose(disposing);
			}
		}

		//-------------------------------------------------------------------
		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FilenameSettingAddDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.valueBoxName = new ValleLia.Forms.Controls.ValueBox();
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
			// valueBoxName
			// 
			resources.ApplyResources(this.valueBoxName, "valueBoxName");
			this.valueBoxName.Name = "valueBoxName";
			// 
			// FilenameSettingAddDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.valueBoxName);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			base.Name = "FilenameSettingAddDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		//===================================================================
		// プロパティ
		//===================================================================

		//-------------------------------------------------------------------
		/// <summary>
		/// 追加対象の要素名文字列
		/// </summary>
		public new string Name { get { return valueBoxName.Value; } }

		//-------------------------------------------------------------------
		/// <summary>
		/// すでに使っている名前
		/// </summary>
		public HashSet<string> UsedNames { get { return usedNames; } }

		//===================================================================
		// 処理
		//===================================================================

		//-------------------------------------------------------------------
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);

			// Only OK is validated; the Cancel button or Escape (CancelButton) closes the dialog
			// without any check.
			if (DialogResult == DialogResult.OK)
			{
				string errmsg = Validate();

				if (!string.IsNullOrEmpty(errmsg))
				{
					Application.MessageBox.ShowError(errmsg, this.Text);
					// Cancelling the close keeps the dialog open with the entered text for
					// correction.
					e.Cancel = true;
				}
			}
		}

		//-------------------------------------------------------------------
		/// <summary>
		/// 入力チェック
		/// </summary>
		/// <returns>エラーメッセージ。OKなら空文字</returns>
		private new string Validate()
		{
			// 名前未入力
			if (string.IsNullOrEmpty(Name.Trim()))
			{
				// Trim makes whitespace-only input such as "   " count as missing.
				return "名前が指定されていません。";
			}

			// 名前の重複
			if (usedNames.Contains(Name))
			{
				// The check uses the untrimmed Name and the set's comparer. With the default
				// HashSet<string> constructor used here, "A " and "a" both differ from "A".
				return "名前が重複しています。";
			}

			// An empty string signals success; OnFormClosing treats null or empty as valid.
			return "";
		}
	}
}
