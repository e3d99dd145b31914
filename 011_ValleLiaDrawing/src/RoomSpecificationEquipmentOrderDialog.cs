/*
 * Shows equipment code names in a one-column, read-only grid so that their display order can be
 * set before parts are added. The caller fills the grid with SetPartsCodes, shows the dialog, and
 * then reads the rows back from top to bottom with GetPartsCodes. The up and down buttons and the
 * drag-and-drop setting are attached to the grid in InitializeComponent. OK and Cancel close the
 * dialog through their DialogResult values, with no extra checks.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using static ValleLia.Application;

namespace ValleLia.Drawing
{
	/// <summary>
	/// 部屋仕様ファイルからの部品追加時に、機器の表示順を指定するダイアログです。
	/// </summary>
	public class RoomSpecificationEquipmentOrderDialog : System.Windows.Forms.Form
	{
		private ValleLia.Forms.Controls.DataGridView partsCodeDataGridView;
		private ValleLia.Forms.Controls.FlatButton downButton;
		private ValleLia.Forms.Controls.FlatButton upButton;
		private System.Windows.Forms.Button okButton;
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.DataGridViewTextBoxColumn partsCodeColumn;

		// 必要なデザイナ変数です。
		private System.ComponentModel.Container components = null;

		public RoomSpecificationEquipmentOrderDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();

			// ウィンドウのサイズが変更できるようにします。
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Sizable;

			// ウィンドウの初期サイズをウィンドウサイズの最小値に設定します。
			// これはフォーム定義に直接設定することができないためです。
			this.MinimumSize = Size;

			// フォームのデフォルトフォントをDPI値に応じて設定する
			DpiHelper.SetupDefaultFont(this);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(RoomSpecificationEquipmentOrderDialog));
			this.partsCodeDataGridView = new ValleLia.Forms.Controls.DataGridView();
			this.partsCodeColumn = new System.Windows.Forms.DataGridViewTextBoxColumn();
			this.downButton = new ValleLia.Forms.Controls.FlatButton();
			this.upButton = new ValleLia.Forms.Controls.FlatButton();
			this.okButton = new System.Windows.Forms.Button();
			this.cancelButton = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.partsCodeDataGridView)).BeginInit();
			this.SuspendLayout();
			// 
			// partsCodeDataGridView
			// 
			this.partsCodeDataGridView.AllowDrop = true;
			this.partsCodeDataGridView.AllowUserToAddRows = false;
			this.partsCodeDataGridView.AllowUserToDeleteRows = false;
			this.partsCodeDataGridView.AllowUserToResizeColumns = false;
			this.partsCodeDataGridView.AllowUserToResizeRows = false;
			resources.ApplyResources(this.partsCodeDataGridView, "partsCodeDataGridView");
			this.partsCodeDataGridView.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.Fill;
			this.partsCodeDataGridView.BackgroundColor = System.Drawing.SystemColors.Window;
			this.partsCodeDataGridView.ColumnHeadersVisible = false;
			this.partsCodeDataGridView.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
			this.partsCodeColumn});
			this.partsCodeDataGridView.DisplayDisabled = false;
			this.partsCodeDataGridView.EnabledRowsMoveInsertByDragDrop = true;
			this.partsCodeDataGridView.MultiSelect = false;
			this.partsCodeDataGridView.Name = "partsCodeDataGridView";
			this.partsCodeDataGridView.RowHeadersVisible = false;
			this.partsCodeDataGridView.RowsDownButton = this.downButton;
			this.partsCodeDataGridView.RowsUpButton = this.upButton;
			this.partsCodeDataGridView.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
			// 
			// partsCodeColumn
			// 
			resources.ApplyResources(this.partsCodeColumn, "partsCodeColumn");
			this.partsCodeColumn.Name = "partsCodeColumn";
			this.partsCodeColumn.ReadOnly = true;
			// 
			// downButton
			// 
			resources.ApplyResources(this.downButton, "downButton");
			this.downButton.ButtonImageKey = "ArrowDown";
			this.downButton.FlatStyle = false;
			this.downButton.Name = "downButton";
			this.downButton.ShowImage = true;
			// 
			// upButton
			// 
			resources.ApplyResources(this.upButton, "upButton");
			this.upButton.ButtonImageKey = "ArrowUp";
			this.upButton.FlatStyle = false;
			this.upButton.Name = "upButton";
			this.upButton.ShowImage = true;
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
			// RoomSpecificationEquipmentOrderDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.downButton);
			this.Controls.Add(this.upButton);
			this.Controls.Add(this.partsCodeDataGridView);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "RoomSpecificationEquipmentOrderDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			((System.ComponentModel.ISupportInitialize)(this.partsCodeDataGridView)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		#region アクセス関数
		/// <summary>
		/// 現在の表示順の機器コード名称配列を取得します。
		/// </summary>
		public string[] GetPartsCodes()
		{
			// There is one slot per grid row. Users cannot add rows, so no placeholder new row is
			// counted. With rows A, B, C reordered to B, A, C, the result is {"B","A","C"}.
			string[] values = new String[partsCodeDataGridView.Rows.Count];
			for (int i = 0; i < values.Length; ++i)
			{
				// Reads column 0, which is the only column. A null code added by SetPartsCodes
				// comes back as null.
				values[i] = (String)partsCodeDataGridView[0, i].Value;
			}

			return values;
		}

		/// <summary>
		/// 機器コード名称をリストボックスに登録します。
		/// </summary>
		/// <param name="partsCodes">機器コード名称コレクション</param>
		public void SetPartsCodes(IEnumerable<string> partsCodes)
		{
			// Clearing first means each call replaces the list instead of adding to it. A null
			// argument leaves the grid empty.
			partsCodeDataGridView.Rows.Clear();
			if (partsCodes == null)
			{
				return;
			}
			foreach (string partsCode in partsCodes)
			{
				partsCodeDataGridView.Rows.Add(new object[] { partsCode });
			}
		}
		#endregion
	}
}
