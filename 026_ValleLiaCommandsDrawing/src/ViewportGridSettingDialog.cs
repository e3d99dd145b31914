/*
 * Modal form that edits a grid pitch, a paper-mode choice and a three-coordinate origin. Its
 * buttons close it with OK, Cancel or Retry, and the caller branches on that result. The
 * properties read and write the controls directly, so the caller sets them before showing the form
 * and reads them after it closes.
 */
using static ValleLia.Application;
using ValleLia.Entities.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using System;
using System.Windows.Forms;
using ComboBox = System.Windows.Forms.ComboBox;
using Label = System.Windows.Forms.Label;

namespace ValleLia.Commands.Drawing
{
	public class ViewportGridSettingDialog : Form, IMoveFocusByEnterKey
	{
		private Button buttonOK;

		private Button buttonCancel;

		private TextBoxWithHeadline textBoxPitch;

		private TextBoxWithHeadline textBoxX;

		private TextBoxWithHeadline textBoxY;

		private TextBoxWithHeadline textBoxZ;

		private Label label1;

		/// <summary>
		/// Closes the form with Retry, which the caller treats as a request to pick the origin on
		/// the drawing.
		/// </summary>
		private Button buttonSetOnPaper;

		private ComboBox comboBoxPitchPaperMode;

		private System.ComponentModel.Container components = null;

		public bool PitchPaperMode
		{
			get
			{
				// Only index 1 reads as paper mode; index 0, or no selection at all, reads as
				// false.
				return comboBoxPitchPaperMode.SelectedIndex == 1;
			}
			set
			{
				if (value)
				{
					comboBoxPitchPaperMode.SelectedIndex = 1;
				}
				else
				{
					comboBoxPitchPaperMode.SelectedIndex = 0;
				}
			}
		}

		public double Pitch
		{
			get
			{
				return textBoxPitch.ValueDouble;
			}
			set
			{
				textBoxPitch.ValueDouble = value;
			}
		}

		public Point Origin
		{
			get
			{
				// A new Point is built from the three boxes on every read; nothing is cached.
				return new Point(textBoxX.ValueDouble, textBoxY.ValueDouble, textBoxZ.ValueDouble);
			}
			set
			{
				textBoxX.ValueDouble = value.X;
				textBoxY.ValueDouble = value.Y;
				textBoxZ.ValueDouble = value.Z;
			}
		}

		public ViewportGridSettingDialog()
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			this.InitializeComponent();

			//フォントサイズの調整
			DpiHelper.SetupDefaultFont(this);
		}

		//////////////////////////////////////////////////////////////////////
		// メソッド

		/// <summary>
		/// Enterキーでフォーカスを移動するコントロールを登録します。
		/// </summary>
		/// <param name="list">
		/// Enterキーで移動するコントロールの上限と下限のリスト
		/// </param>

		public virtual void MoveFocusByEnterKey(MoveFocusByEnterKeyGroupList list)
		{
			// Only the origin boxes are registered, all in group 0; the pitch box is not in the
			// Enter-key chain.
			list.Add(textBoxX, 0);
			list.Add(textBoxY, 0);
			list.Add(textBoxZ, 0);
		}

		/// <summary>
		/// 使われているリソースをすべてクリーンアップします。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if ((components != null))
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportGridSettingDialog));
			this.buttonOK = new System.Windows.Forms.Button();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.textBoxPitch = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxX = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxY = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.textBoxZ = new ValleLia.Forms.Controls.TextBoxWithHeadline();
			this.label1 = new System.Windows.Forms.Label();
			this.comboBoxPitchPaperMode = new System.Windows.Forms.ComboBox();
			this.buttonSetOnPaper = new System.Windows.Forms.Button();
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
			// textBoxPitch
			// 
			resources.ApplyResources(this.textBoxPitch, "textBoxPitch");
			((ValleLia.Forms.Controls.ValueBox)(this.textBoxPitch)).Name = "textBoxPitch";
			((ValleLia.Forms.Controls.ValueBox)(this.textBoxPitch)).ValueType = global::ValleLia.Forms.Controls.ValueType.LengthValue;
			// 
			// textBoxX
			// 
			resources.ApplyResources(this.textBoxX, "textBoxX");
			((ValleLia.Forms.Controls.ValueBox)(this.textBoxX)).Name = "textBoxX";
			((ValleLia.Forms.Controls.ValueBox)(this.textBoxX)).ValueType = global::ValleLia.Forms.Controls.ValueType.LengthValue;
			// 
			// textBoxY
			// 
			resources.ApplyResources(this.textBoxY, "textBoxY");
			((ValleLia.Forms.Controls.ValueBox)(this.textBoxY)).Name = "textBoxY";
			((ValleLia.Forms.Controls.ValueBox)(this.textBoxY)).ValueType = global::ValleLia.Forms.Controls.ValueType.LengthValue;
			// 
			// textBoxZ
			// 
			resources.ApplyResources(this.textBoxZ, "textBoxZ");
			((ValleLia.Forms.Controls.ValueBox)(this.textBoxZ)).Name = "textBoxZ";
			((ValleLia.Forms.Controls.ValueBox)(this.textBoxZ)).ValueType = global::ValleLia.Forms.Controls.ValueType.LengthValue;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// comboBoxPitchPaperMode
			// 
			resources.ApplyResources(this.comboBoxPitchPaperMode, "comboBoxPitchPaperMode");
			this.comboBoxPitchPaperMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.comboBoxPitchPaperMode.FormattingEnabled = true;
			this.comboBoxPitchPaperMode.Items.AddRange(new object[] {
            resources.GetString("comboBoxPitchPaperMode.Items"),
            resources.GetString("comboBoxPitchPaperMode.Items1")});
			this.comboBoxPitchPaperMode.Name = "comboBoxPitchPaperMode";
			// 
			// buttonSetOnPaper
			// 
			resources.ApplyResources(this.buttonSetOnPaper, "buttonSetOnPaper");
			this.buttonSetOnPaper.DialogResult = System.Windows.Forms.DialogResult.Retry;
			this.buttonSetOnPaper.Name = "buttonSetOnPaper";
			this.buttonSetOnPaper.UseVisualStyleBackColor = true;
			// 
			// ViewportGridSettingDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Dpi;
			this.CancelButton = this.buttonCancel;
			this.Controls.Add(this.buttonSetOnPaper);
			this.Controls.Add(this.comboBoxPitchPaperMode);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.textBoxZ);
			this.Controls.Add(this.textBoxY);
			this.Controls.Add(this.textBoxX);
			this.Controls.Add(this.textBoxPitch);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.buttonOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ViewportGridSettingDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion
	}
}
