/*
 * Shows a drop-down form where the user types a filter expression in an SQL-like syntax over
 * column display names, guided by example labels. Callers set and read the expression through
 * FilterText. Placement beside a cell and closing on Enter or Escape follow the entity mask
 * drop-down. While shown, the form is registered with the form manager. It raises no event on
 * close, so the caller reads FilterText itself.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Drawing
{
	public class DumpDatabaseFilterDropDown : Form
	{
		private TextBox filterTextBox;

		private Label label1;

		private Label label2;

		private Label label3;

		private Label label4;

		private Label label5;

		private Container components;

		public string FilterText
		{
			get
			{
				string text = filterTextBox.Text;
				// GC.KeepAlive keeps the form reachable until the text box access has finished.
				GC.KeepAlive(this);
				return text;
			}
			set
			{
				filterTextBox.Text = value;
				GC.KeepAlive(this);
			}
		}

		public DumpDatabaseFilterDropDown()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			filterTextBox = new TextBox();
			label1 = new Label();
			label2 = new Label();
			label3 = new Label();
			label4 = new Label();
			label5 = new Label();
			SuspendLayout();
			// 
			// filterTextBox
			// 
			filterTextBox.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			filterTextBox.Location = new Point(12, 123);
			filterTextBox.Multiline = true;
			filterTextBox.Name = "filterTextBox";
			filterTextBox.Size = new Size(370, 19);
			filterTextBox.TabIndex = 0;
			filterTextBox.WordWrap = false;
			// 
			// label1
			// 
			label1.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			label1.Location = new Point(12, 10);
			label1.Name = "label1";
			label1.Size = new Size(370, 20);
			label1.TabIndex = 1;
			label1.Text = "カラムの表示名を使用して、SQL構文でフィルタ式を作成してください。";
			label1.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// label2
			// 
			label2.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			label2.Location = new Point(31, 30);
			label2.Name = "label2";
			label2.Size = new Size(351, 20);
			label2.TabIndex = 2;
			label2.Text = "例1. \"名称\"の値に\"鋼管\"が含まれる行を抽出する場合:";
			label2.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// label3
			// 
			label3.Location = new Point(55, 50);
			label3.Name = "label3";
			label3.Size = new Size(123, 20);
			label3.TabIndex = 3;
			label3.Text = "「名称 like '*鋼管*'」";
			label3.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// label4
			// 
			label4.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			label4.Location = new Point(31, 70);
			label4.Name = "label4";
			label4.Size = new Size(351, 20);
			label4.TabIndex = 4;
			label4.Text = "例2. \"サイズW\"が500以上、\"サイズH\"が200未満の行を抽出する場合:";
			label4.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// label5
			// 
			label5.Location = new Point(55, 90);
			label5.Name = "label5";
			label5.Size = new Size(222, 20);
			label5.TabIndex = 5;
			label5.Text = "「サイズW >= '500' and サイズH < '200'」";
			label5.TextAlign = ContentAlignment.MiddleLeft;
			// 
			// DumpDatabaseFilterDropDown
			// 
			AutoScaleDimensions = new SizeF(96f, 96f);
			AutoScaleMode = AutoScaleMode.Dpi;
			ClientSize = new Size(394, 154);
			ControlBox = false;
			Controls.Add(label5);
			Controls.Add(label4);
			Controls.Add(label3);
			Controls.Add(label2);
			Controls.Add(label1);
			Controls.Add(filterTextBox);
			FormBorderStyle = FormBorderStyle.SizableToolWindow;
			MaximizeBox = false;
			MinimizeBox = false;
			MinimumSize = new Size(200, 170);
			Name = "DumpDatabaseFilterDropDown";
			ShowIcon = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.Manual;
			ResumeLayout(false);
			PerformLayout();
		}

		/// <summary>
		/// The current size is kept, and only the position is chosen, below the cell or above it
		/// when dropup is true.
		/// </summary>
		public void CalcBounds(Rectangle cellBounds, bool dropup)
		{
			Size preferredSize = default(Size);
			preferredSize.Width = Width;
			preferredSize.Height = Height;
			if (dropup)
			{
				Rectangle dropUpBounds = ValleLia.Forms.ControlPaint.GetDropUpBounds(cellBounds, preferredSize);
				base.Bounds = dropUpBounds;
				return;
			}
			Rectangle dropDownBounds = ValleLia.Forms.ControlPaint.GetDropDownBounds(cellBounds, preferredSize);
			base.Bounds = dropDownBounds;
		}

		public void CalcBounds(Rectangle cellBounds)
		{
			CalcBounds(cellBounds, dropup: false);
		}

		protected override bool ProcessDialogKey(Keys keyData)
		{
			switch (keyData)
			{
			// Both keys only close the form; neither clears the text box, so FilterText still
			// holds what was typed.
			case Keys.Return:
				Close();
				return true;
			case Keys.Escape:
				Close();
				return true;
			default:
				return base.ProcessDialogKey(keyData);
			}
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			Application.FormManager.AddDropDown(this);
		}

		/// <summary>
		/// Removal from the form manager mirrors the registration made in OnShown.
		/// </summary>
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);
			Application.FormManager.Remove(this);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				try
				{
					if (components != null)
					{
						components.Dispose();
					}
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
	}
}
