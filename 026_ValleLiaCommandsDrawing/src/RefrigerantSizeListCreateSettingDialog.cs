/*
 * Defines a modal settings dialog for the refrigerant size list: mark column width, size column
 * width, row height, font family and text size. The caller sets the five public properties before
 * showing the dialog and reads them back after it closes. Each property reads or writes the
 * matching control directly, so values are only as current as the controls. The OK and Cancel
 * buttons close the dialog by setting DialogResult, and the Escape key maps to Cancel.
 */
using System;
using System.Windows.Forms;
using ValleLia.Forms;

namespace ValleLia.Commands.Drawing
{
    // 冷媒サイズリスト配置設定
public class RefrigerantSizeListCreateSettingDialog : Form, IMoveFocusByEnterKey
{
		private ValleLia.Forms.Controls.TextBoxWithHeadline markColumnWidthTextBox;
		private System.Windows.Forms.Label label1;
		private ValleLia.Forms.Controls.FontComboBox familyNameComboBox;
		private ValleLia.Forms.Controls.ComboBoxWithHeadline textSizeComboBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline rowHeightTextBox;
		private ValleLia.Forms.Controls.TextBoxWithHeadline sizeColumnWidthTextBox;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;

		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		#region 幅の表示エラー修正
		/// <summary>
		/// If any step throws before okFlag is set, the finally block disposes the half-built form
		/// before the exception leaves the constructor.
		/// </summary>
		public RefrigerantSizeListCreateSettingDialog()
		{
			bool okFlag = false;
			try
			{
				//
				// Windows フォーム デザイナ サポートに必要です。
				//
				this.InitializeComponent();

				Application.DpiHelper.SetupDefaultFont(this);

				// When the "TextSizePaper" list is absent, the text size combo box is left with no
				// preset items.
				ValleLia.Tools.ValueList textSize = Application.ValueLists["TextSizePaper"];
				if (textSize != null)
				{
					this.textSizeComboBox.Items.AddRange(textSize.GetValueArray());
				}
				// Keeps this instance reachable until the setup above has finished.
				GC.KeepAlive(this);
				okFlag = true;
			}
			finally
			{
				if (!okFlag)
				{
					base.Dispose(true);
				}
			}
		}
		#endregion

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose(bool disposing)
		{
			// Component disposal sits in a try so that base.Dispose(true) runs even if
			// components.Dispose throws.
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
					GC.KeepAlive(this);
				}
				finally
				{
					base.Dispose(true);
				}
			}
			else
			{
				base.Dispose(false);
			}
		}

		#region Windows フォーム デザイナで生成されたコード 
		/// <summary> 
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容を 
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RefrigerantSizeListCreateSettingDialog));
            this.markColumnWidthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.label1 = new System.Windows.Forms.Label();
            this.familyNameComboBox = new ValleLia.Forms.Controls.FontComboBox();
            this.textSizeComboBox = new ValleLia.Forms.Controls.ComboBoxWithHeadline();
            this.rowHeightTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.sizeColumnWidthTextBox = new ValleLia.Forms.Controls.TextBoxWithHeadline();
            this.cancelButton = new System.Windows.Forms.Button();
            this.okButton = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // markColumnWidthTextBox
            resources.ApplyResources(this.markColumnWidthTextBox, "markColumnWidthTextBox");
            this.markColumnWidthTextBox.Name = "markColumnWidthTextBox";
            this.markColumnWidthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            // label1
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // familyNameComboBox
            resources.ApplyResources(this.familyNameComboBox, "familyNameComboBox");
            this.familyNameComboBox.Name = "familyNameComboBox";
            // textSizeComboBox
            resources.ApplyResources(this.textSizeComboBox, "textSizeComboBox");
            this.textSizeComboBox.Name = "textSizeComboBox";
            this.textSizeComboBox.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            // rowHeightTextBox
            resources.ApplyResources(this.rowHeightTextBox, "rowHeightTextBox");
            this.rowHeightTextBox.Name = "rowHeightTextBox";
            this.rowHeightTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            // sizeColumnWidthTextBox
            resources.ApplyResources(this.sizeColumnWidthTextBox, "sizeColumnWidthTextBox");
            this.sizeColumnWidthTextBox.Name = "sizeColumnWidthTextBox";
            this.sizeColumnWidthTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Number;
            // cancelButton
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.UseVisualStyleBackColor = true;
            // okButton
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Name = "okButton";
            this.okButton.UseVisualStyleBackColor = true;
            // RefrigerantSizeListCreateSettingDialog
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.sizeColumnWidthTextBox);
            this.Controls.Add(this.rowHeightTextBox);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.familyNameComboBox);
            this.Controls.Add(this.textSizeComboBox);
            this.Controls.Add(this.markColumnWidthTextBox);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "RefrigerantSizeListCreateSettingDialog";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
		#region IMoveFocusByEnterkKeyの実装
		/// <summary>
		/// Registers the five input controls in the order Enter should visit them: mark width, size
		/// width, row height, font, text size. This order differs from the Controls.Add order, and
		/// every entry passes the same second argument, 0.
		/// </summary>
		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			list.Add(this.markColumnWidthTextBox, 0);
			list.Add(this.sizeColumnWidthTextBox, 0);
			list.Add(this.rowHeightTextBox, 0);
			list.Add(this.familyNameComboBox, 0);
			list.Add(this.textSizeComboBox, 0);
			GC.KeepAlive(this);
		}
		#endregion

		/// <summary>
		/// 文字列のフォント名を取得取得/設定する
		/// </summary>
		public string TextFamilyName
		{
			get
			{
				string result = this.familyNameComboBox.FamilyName;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.familyNameComboBox.FamilyName = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 文字サイズを取得/設定する
		/// </summary>
		public double TextSize
		{
			get
			{
				// Returns the combo box's numeric value as is; the dialog itself applies no range
				// check.
				double result = this.textSizeComboBox.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.textSizeComboBox.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// マーク列幅を取得/設定する
		/// </summary>
		public double MarkColumnWidth
		{
			get
			{
				double result = this.markColumnWidthTextBox.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.markColumnWidthTextBox.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// サイズ列幅を取得/設定する
		/// </summary>
		public double SizeColumnWidth
		{
			get
			{
				double result = this.sizeColumnWidthTextBox.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.sizeColumnWidthTextBox.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 行高さを取得/設定する
		/// </summary>
		public double RowHeight
		{
			get
			{
				double result = this.rowHeightTextBox.ValueDouble;
				GC.KeepAlive(this);
				return result;
			}
			set
			{
				this.rowHeightTextBox.ValueDouble = value;
				GC.KeepAlive(this);
			}
		}
	}
}
