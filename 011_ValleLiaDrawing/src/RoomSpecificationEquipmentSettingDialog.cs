/*
 * Lets the user pick an equipment code name from a drop-down list. The dialog will not close with
 * OK unless a code is chosen and that code is not in the caller's set of codes already in use. The
 * caller loads the choices and the used set with SetPartsCodes, may preset PartsCode, shows the
 * dialog, and then reads PartsCode. The dropper button instead closes with DialogResult.Abort,
 * which skips the OK checks. Callers therefore see three outcomes: OK, Cancel and Abort.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Forms.Controls;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 部屋仕様ファイルからの部品追加時に、機器の設定を変更するダイアログです。
	/// </summary>
	public class RoomSpecificationEquipmentSettingDialog : System.Windows.Forms.Form
	{
		private ValleLia.Forms.Controls.ValueBox partsCodeValueBox;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private ValleLia.Forms.Controls.FlatButton spuitButton;

		// 必要なデザイナ変数です。
		private System.ComponentModel.Container components = null;

		// 既に使用中の機器コード名称
		private HashSet<String> usedValues;

		/// <summary>
		/// Height is fixed because MaximumSize and MinimumSize share the initial height. Width may
		/// grow from the designer width up to twice that width, for example from 300 to 600 pixels.
		/// </summary>
		public RoomSpecificationEquipmentSettingDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// ウィンドウのサイズが変更できるようにします。
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;

			// ウィンドウの初期サイズ設定時の横幅を2倍にしたサイズをウィンドウサイズの最大値に設定します。
			// これはフォーム定義に直接設定することができないためです。
			this.MaximumSize = new Size(this.Size.Width * 2, this.Size.Height);

			// ウィンドウの初期サイズをウィンドウサイズの最小値に設定します。
			// これはフォーム定義に直接設定することができないためです。
			this.MinimumSize = Size;

			// フォームのデフォルトフォントをDPI値に応じて設定する
			DpiHelper.SetupDefaultFont(this);

			// 既に使用している機器コード名称のリストを先に作成しておきます。
			usedValues = new HashSet<String>();
		}

		/// <summary> 
		/// 使用中のリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSpecificationEquipmentSettingDialog));
			this.partsCodeValueBox = new ValleLia.Forms.Controls.ValueBox();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			this.spuitButton = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// partsCodeValueBox
			// 
			resources.ApplyResources(this.partsCodeValueBox, "partsCodeValueBox");
			this.partsCodeValueBox.Name = "partsCodeValueBox";
			this.partsCodeValueBox.Style = ValleLia.Forms.Controls.ValueBoxStyle.DropDownList;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// spuitButton
			// 
			resources.ApplyResources(this.spuitButton, "spuitButton");
			this.spuitButton.BackColor = System.Drawing.SystemColors.Control;
			this.spuitButton.ButtonImageKey = "Dropper";
			this.spuitButton.CausesValidation = true;
			this.spuitButton.FlatStyle = false;
			this.spuitButton.Name = "spuitButton";
			this.spuitButton.ShowImage = true;
			this.spuitButton.ShowText = false;
			this.spuitButton.TextHorizontalAlignment = ValleLia.Forms.Controls.FlatButton.TextAlignment.Center;
			this.spuitButton.ButtonClick += new System.EventHandler(this.SpuitButton_ButtonClick);
			// 
			// RoomSpecificationEquipmentSettingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.spuitButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.partsCodeValueBox);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RoomSpecificationEquipmentSettingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);
		}
		#endregion

		#region アクセス関数
		/// <summary>
		/// 機器コード名称
		/// </summary>
		public string PartsCode
		{
			set { partsCodeValueBox.Value = value; }
			get { return partsCodeValueBox.Value; }
		}

		/// <summary>
		/// 機器コード名称と既に使われている値を設定します。
		/// </summary>
		/// <param name="partsCodes">機器コード名称</param>
		/// <param name="usedPartsCodes">既に使われている機器コード名称</param>
		public void SetPartsCodes(IEnumerable<string> partsCodes, IEnumerable<string> usedPartsCodes)
		{
			// Each call replaces both the choice list and the used set. A null collection leaves
			// only that one empty. Duplicate used codes collapse into one entry in the HashSet.
			partsCodeValueBox.Items.Clear();
			if (partsCodes != null)
			{
				foreach (string value in partsCodes)
				{
					partsCodeValueBox.Items.Add(value);
				}
			}
			usedValues.Clear();
			if (usedPartsCodes != null)
			{
				foreach (string value in usedPartsCodes)
				{
					usedValues.Add(value);
				}
			}
		}
		#endregion
		#region EventHandler
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			// Only an OK close is validated, so Cancel and the dropper's Abort always close.
			// Setting e.Cancel keeps the dialog open with its current selection so the user can
			// choose again.
			if (DialogResult == DialogResult.OK)
			{
				if (String.IsNullOrEmpty(PartsCode))
				{
					Application.MessageBox.ShowWarning("機器番号を入力してください。", this.Text);
					e.Cancel = true;
				}
				else if (usedValues.Contains(PartsCode))
				{
					// The HashSet uses default string equality, so the match is case-sensitive. If
					// a preset PartsCode is itself in the used set, OK is refused until a
					// different code is picked.
					Application.MessageBox.ShowWarning("指定された機器番号は既に使用されています。", this.Text);
					e.Cancel = true;
				}
			}
		}

		private void SpuitButton_ButtonClick(object sender, EventArgs e)
		{
			// Abort lets the caller tell a dropper request apart from OK and Cancel. OnFormClosing
			// only checks OK closes, so this close is never blocked.
			DialogResult = DialogResult.Abort;
			Close();

		}
		#endregion
	}
}
