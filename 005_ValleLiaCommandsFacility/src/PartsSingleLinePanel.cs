/*
 * A command panel holding one drop-down list whose selected index is exposed as Type, the style
 * index that the single-line parts command reads. AcquireParameters restores the index from stored
 * parameters, with 0 as the default, and UpdateParameters writes it back under the same key.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Windows.Forms;
using System.Drawing.Drawing2D;
using Drawing = System.Drawing;

using ValleLia;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Primitives;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Forms.Controls;

namespace ValleLia.Commands.Facility
{
	public class PartsSingleLinePanel : System.Windows.Forms.UserControl, ICommandChildPanel
    {
		private ValleLia.Forms.Controls.FlatComboBox flatComboBox;

		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;

		public PartsSingleLinePanel()
		{
			// If InitializeComponent or the font setup throws, the finally block disposes the
			// half-built control before the exception propagates.
			bool successfullyConstructed = false;
			try {
				// この呼び出しは、Windows.Forms フォーム デザイナで必要です。
				InitializeComponent();
				DpiHelper.SetupDefaultFont(this);

				Text = "編集方法";

				successfullyConstructed = true;
			}
			finally {
				if (!successfullyConstructed) {
					Dispose(true);
				}
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		private void ve() {
			if (components != null) {
				components.Dispose();
			}
		}

		/// <summary>
		/// Designer components are released only on explicit disposal, and base.Dispose still runs
		/// even if that release throws.
		/// </summary>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				try {
					ve();
				}
				finally {
					base.Dispose(true);
				}
			}
			else {
				base.Dispose(false);
			}
		}

		#region デザイン ツールで生成されたコード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PartsSingleLinePanel));
			this.flatComboBox = new ValleLia.Forms.Controls.FlatComboBox();
			this.SuspendLayout();
			// 
			// flatComboBox
			// 
			this.flatComboBox.DropDownStyle = ValleLia.Forms.Controls.FlatComboBox.DropDownStyleFlags.DropDownList;
			this.flatComboBox.FlatStyle = false;
			resources.ApplyResources(this.flatComboBox, "flatComboBox");
			this.flatComboBox.ItemImageKeyArray = new string[0];
			this.flatComboBox.ItemWidth = 60;
			this.flatComboBox.Name = "flatComboBox";
			// 
			// PartsSingleLinePanel
			// 
			resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(flatComboBox);
			this.Name = "PartsSingleLinePanel";
			this.ResumeLayout(false);
		}
		#endregion

		public int Type {
			get { return flatComboBox.Selected; }
		}

		public virtual void AcquireParameters() {
			// This prefix must match the one in UpdateParameters so that the saved selection is
			// read back correctly.
			String prefix = "CmdPanel.Facility.PartsSingleLinePanel.";
			flatComboBox.Selected = Parameters.GetInt32(prefix + "Type", 0);
		}

		public virtual void UpdateParameters() {
			String prefix = "CmdPanel.Facility.PartsSingleLinePanel.";
			Parameters.set_Int32(prefix + "Type", flatComboBox.Selected);
		}
	}
}
