/*
 * Shows a modal dialog that collects one executable path and three folder paths and keeps them
 * between sessions through Parameters. On Load, the four read-only value boxes are filled from
 * their stored keys. The four select buttons share one click handler: the first opens a file
 * chooser and the others open a folder chooser. Closing with OK is blocked while any box is empty.
 * FormClosed writes all four values back, and callers read the results through the four string
 * properties.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using static ValleLia.Application;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Shading;
using ValleLia.Tools;
using ValleLia.Web;
using System.Drawing.Imaging;
using System.IO;

namespace ValleLia.Commands.Debug
{
	public class LayoutCaptureDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Button cancelButton;
		private System.Windows.Forms.Button okButton;
		private ValueBox valueBoxImageDiff;
		private ValueBox valueBoxSrcPictDir;
		private ValueBox valueBoxDstPictDir;
		private ValueBox valueBoxResultPictDir;
		private System.Windows.Forms.Button buttonSelect1;
		private System.Windows.Forms.Button buttonSelect2;
		private System.Windows.Forms.Button buttonSelect3;
		private System.Windows.Forms.Button buttonSelect4;
		private System.ComponentModel.Container components;

		public LayoutCaptureDialog()
		{
			InitializeComponent();

			DpiHelper.SetupDefaultFont(this);
			// InitializeComponent sets the border style to None, so this later assignment is what
			// gives the dialog its fixed border.
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;

		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			var resources = new System.ComponentModel.ComponentResourceManager(typeof(LayoutCaptureDialog));
			this.cancelButton = new System.Windows.Forms.Button();
			this.okButton = new System.Windows.Forms.Button();
			this.valueBoxImageDiff = new ValleLia.Forms.Controls.ValueBox();
			this.valueBoxSrcPictDir = new ValleLia.Forms.Controls.ValueBox();
			this.valueBoxDstPictDir = new ValleLia.Forms.Controls.ValueBox();
			this.valueBoxResultPictDir = new ValleLia.Forms.Controls.ValueBox();
			this.buttonSelect1 = new System.Windows.Forms.Button();
			this.buttonSelect2 = new System.Windows.Forms.Button();
			this.buttonSelect3 = new System.Windows.Forms.Button();
			this.buttonSelect4 = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.UseVisualStyleBackColor = true;
			// 
			// okButton
			// 
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.okButton.Name = "okButton";
			this.okButton.UseVisualStyleBackColor = true;
			// 
			// valueBoxImageDiff
			// 
			resources.ApplyResources(this.valueBoxImageDiff, "valueBoxImageDiff");
			this.valueBoxImageDiff.Name = "valueBoxImageDiff";
			this.valueBoxImageDiff.ReadOnly = true;
			// 
			// valueBoxSrcPictDir
			// 
			resources.ApplyResources(this.valueBoxSrcPictDir, "valueBoxSrcPictDir");
			this.valueBoxSrcPictDir.Name = "valueBoxSrcPictDir";
			this.valueBoxSrcPictDir.ReadOnly = true;
			// 
			// valueBoxDstPictDir
			// 
			resources.ApplyResources(this.valueBoxDstPictDir, "valueBoxDstPictDir");
			this.valueBoxDstPictDir.Name = "valueBoxDstPictDir";
			this.valueBoxDstPictDir.ReadOnly = true;
			// 
			// valueBoxResultPictDir
			// 
			resources.ApplyResources(this.valueBoxResultPictDir, "valueBoxResultPictDir");
			this.valueBoxResultPictDir.Name = "valueBoxResultPictDir";
			this.valueBoxResultPictDir.ReadOnly = true;
			// 
			// buttonSelect1
			// 
			resources.ApplyResources(this.buttonSelect1, "buttonSelect1");
			this.buttonSelect1.Name = "buttonSelect1";
			this.buttonSelect1.UseVisualStyleBackColor = true;
			this.buttonSelect1.Click += new System.EventHandler(this.ButtonSelect_Click);
			// 
			// buttonSelect2
			// 
			resources.ApplyResources(this.buttonSelect2, "buttonSelect2");
			this.buttonSelect2.Name = "buttonSelect2";
			this.buttonSelect2.UseVisualStyleBackColor = true;
			this.buttonSelect2.Click += new System.EventHandler(this.ButtonSelect_Click);
			// 
			// buttonSelect3
			// 
			resources.ApplyResources(this.buttonSelect3, "buttonSelect3");
			this.buttonSelect3.Name = "buttonSelect3";
			this.buttonSelect3.UseVisualStyleBackColor = true;
			this.buttonSelect3.Click += new System.EventHandler(this.ButtonSelect_Click);
			// 
			// buttonSelect4
			// 
			resources.ApplyResources(this.buttonSelect4, "buttonSelect4");
			this.buttonSelect4.Name = "buttonSelect4";
			this.buttonSelect4.UseVisualStyleBackColor = true;
			this.buttonSelect4.Click += new System.EventHandler(this.ButtonSelect_Click);
			// 
			// LayoutCaptureDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.CancelButton = this.cancelButton;
			this.Controls.Add(this.buttonSelect4);
			this.Controls.Add(this.buttonSelect3);
			this.Controls.Add(this.buttonSelect2);
			this.Controls.Add(this.buttonSelect1);
			this.Controls.Add(this.valueBoxResultPictDir);
			this.Controls.Add(this.valueBoxDstPictDir);
			this.Controls.Add(this.valueBoxSrcPictDir);
			this.Controls.Add(this.valueBoxImageDiff);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "LayoutCaptureDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.LayoutCaptureDialog_FormClosed);
			this.Load += new System.EventHandler(this.LayoutCaptureDialog_Load);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Each property reads the live box text; after an OK close the check in OnFormClosing
		/// means none of them is empty.
		/// </summary>
		public string ImageDiffPath { get { return this.valueBoxImageDiff.Value; } }
		public string SrcPictDir { get { return this.valueBoxSrcPictDir.Value; } }
		public string DstPictDir { get { return this.valueBoxDstPictDir.Value; } }
		public string ResultPictDir { get { return this.valueBoxResultPictDir.Value; } }

		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			base.OnFormClosing(e);

			// Only an OK close is validated; Cancel or the close box skips the check entirely.
			if (this.DialogResult == DialogResult.OK)
			{
				// 入力チェック
				foreach (Control control in this.Controls)
				{
					var valueBox = control as ValueBox;
					if (valueBox != null)
					{
						// The loop stops at the first empty box, so only one error appears, the
						// close is cancelled and focus moves to that box.
						if (string.IsNullOrEmpty(valueBox.Value))
						{
							// エラーメッセージを表示する
							ValleLia.Application.MessageBox.ShowError(string.Format("{0}を入力してください。", valueBox.Title), this.Text);
							e.Cancel = true;
							valueBox.Focus();
							break;
						}
					}
				}
			}
		}

		void LayoutCaptureDialog_Load(object sender, EventArgs e)
		{
			string path;

			// レジストリと各コントロールのデータ結合
			path = "Cmd.Debug.LayoutCaptureDialog.ImageDiffPath";
			// With no stored value the box starts blank, and an OK close is then refused until it
			// is filled.
			valueBoxImageDiff.Value = Parameters.GetString(path, "");

			path = "Cmd.Debug.LayoutCaptureDialog.SrcPictDir";
			valueBoxSrcPictDir.Value = Parameters.GetString(path, "");

			path = "Cmd.Debug.LayoutCaptureDialog.DstPictDir";
			valueBoxDstPictDir.Value = Parameters.GetString(path, "");

			path = "Cmd.Debug.LayoutCaptureDialog.ResultPictDir";
			valueBoxResultPictDir.Value = Parameters.GetString(path, "");
		}

		void LayoutCaptureDialog_FormClosed(object sender, FormClosedEventArgs e)
		{
			string path;

			// 各コントロールとレジストリのデータ結合
			path = "Cmd.Debug.LayoutCaptureDialog.ImageDiffPath";
			// This runs after every close, including Cancel, so paths picked before cancelling are
			// still stored.
			Parameters.set_String(path, valueBoxImageDiff.Value);

			path = "Cmd.Debug.LayoutCaptureDialog.SrcPictDir";
			Parameters.set_String(path, valueBoxSrcPictDir.Value);

			path = "Cmd.Debug.LayoutCaptureDialog.DstPictDir";
			Parameters.set_String(path, valueBoxDstPictDir.Value);

			path = "Cmd.Debug.LayoutCaptureDialog.ResultPictDir";
			Parameters.set_String(path, valueBoxResultPictDir.Value);
		}

		void ButtonSelect_Click(object sender, EventArgs e)
		{
			// The first button chooses an .exe; the chooser starts in that file's folder only when
			// the current value names an existing file.
			if (sender == buttonSelect1)
			{
				var dlg = new OpenFileDialog();
				dlg.Filter = "実行形式ファイル (*.exe)|*.exe";
				dlg.RestoreDirectory = true;

				if (File.Exists(valueBoxImageDiff.Value))
					dlg.InitialDirectory = Path.GetDirectoryName(valueBoxImageDiff.Value);

				if (ModalDialog.Show(dlg) == DialogResult.OK)
				{
					this.valueBoxImageDiff.Value = dlg.FileName;
				}
			}
			else
			{
				// 出力対象のValueBoxを取得しておく
				var boxList = new Dictionary<object, ValueBox>();
				// The map lets one branch serve the three folder buttons: the sender selects which
				// box seeds SelectedPath and which box receives the chosen folder.
				boxList[buttonSelect2] = this.valueBoxSrcPictDir;
				boxList[buttonSelect3] = this.valueBoxDstPictDir;
				boxList[buttonSelect4] = this.valueBoxResultPictDir;

				var dlg = new SelectFolderDialog();
				dlg.Title = "出力先フォルダを選択してください";
				dlg.SelectedPath = boxList[sender].Value;

				// If the folder chooser is not closed with OK, the box keeps its previous value.
				if (dlg.ShowDialog() == DialogResult.OK)
				{
					var path = dlg.SelectedPath;
					boxList[sender].Value = path;
				}
			}
		}
	}
}
