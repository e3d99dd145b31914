/*
 * Lets the user toggle three subscript flags that belong to an owning ExpandDialog. The flags are
 * copied from that dialog into the check boxes when the window is shown and written back to it
 * when the window closes. In between, each check box change raises CheckChanged so listeners can
 * react while the window is still open. While shown, the window is registered with
 * Application.FormManager as a drop-down, and it is removed again on close.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using ValleLia.Forms.Controls;
using static ValleLia.Application;
using Message = System.Windows.Forms.Message;

namespace ValleLia.Commands
{
	/// <summary>
	/// 芯線番号下付き数字指定ダイアログ
	/// </summary>
	public class ExpandCircuitNumSubscriptDialog : System.Windows.Forms.Form
	{
		private System.Windows.Forms.CheckBox checkBoxSubscript2;
		private System.Windows.Forms.CheckBox checkBoxSubscript3;
		private System.Windows.Forms.CheckBox checkBoxSubscript1;
		/// <summary>
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Owning dialog that supplies and receives the three flags; OnShown and OnClosed both
		/// dereference it.
		/// </summary>
		private ExpandDialog expandDlg;

		//-------------------------------------------------------------------
		public ExpandCircuitNumSubscriptDialog(ExpandDialog dlg)
		{
			//
			// Windows フォーム デザイナ サポートに必要です。
			//
			InitializeComponent();
			DpiHelper.SetupDefaultFont(this);
			expandDlg = dlg;

		}

		//-------------------------------------------------------------------
		/// <summary>
		/// 使用されているリソースに後始末をします。
		/// </summary>
		[System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
		protected override void Dispose( bool disposing )
		{
			// The finally block makes sure base.Dispose still runs even if disposing the component
			// container throws.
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExpandCircuitNumSubscriptDialog));
			this.checkBoxSubscript2 = new System.Windows.Forms.CheckBox();
			this.checkBoxSubscript3 = new System.Windows.Forms.CheckBox();
			this.checkBoxSubscript1 = new System.Windows.Forms.CheckBox();
			this.SuspendLayout();
			// 
			// checkBoxSubscript2
			// 
			resources.ApplyResources(this.checkBoxSubscript2, "checkBoxSubscript2");
			this.checkBoxSubscript2.Name = "checkBoxSubscript2";
			this.checkBoxSubscript2.UseVisualStyleBackColor = true;
			this.checkBoxSubscript2.CheckedChanged += new System.EventHandler(this.CheckBoxSubscript2_CheckedChanged);
			// 
			// checkBoxSubscript3
			// 
			resources.ApplyResources(this.checkBoxSubscript3, "checkBoxSubscript3");
			this.checkBoxSubscript3.Name = "checkBoxSubscript3";
			this.checkBoxSubscript3.UseVisualStyleBackColor = true;
			this.checkBoxSubscript3.CheckedChanged += new System.EventHandler(this.CheckBoxSubscript3_CheckedChanged);
			// 
			// checkBoxSubscript1
			// 
			resources.ApplyResources(this.checkBoxSubscript1, "checkBoxSubscript1");
			this.checkBoxSubscript1.Name = "checkBoxSubscript1";
			this.checkBoxSubscript1.UseVisualStyleBackColor = true;
			this.checkBoxSubscript1.CheckedChanged += new System.EventHandler(this.CheckBoxSubscript1_CheckedChanged);
			// 
			// ExpandCircuitNumSubscriptDialog
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add(this.checkBoxSubscript2);
			this.Controls.Add(this.checkBoxSubscript3);
			this.Controls.Add(this.checkBoxSubscript1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ExpandCircuitNumSubscriptDialog";
			this.ShowIcon = false;
			this.ShowInTaskbar = false;
			this.ResumeLayout(false);

		}
		#endregion

		//===================================================================
		// イベント
		//===================================================================

		//-------------------------------------------------------------------
		private EventHandler checkChanged;

		//-------------------------------------------------------------------
		/// <summary>
		/// ＵＩの状態を変更時に発生
		/// </summary>
		public event EventHandler CheckChanged
		{
			// Handlers are stored in the private delegate so the three check box handlers can
			// invoke it directly.
			add { checkChanged += value; }
			remove { checkChanged -= value; }
		}

		//-------------------------------------------------------------------
		#region プロパティ
		/// <summary>
		/// 下付き数字有無
		/// </summary>
		public bool SubscriptChecked1
		{
			// These properties read and write the check boxes, not expandDlg; a value set before
			// the window is shown is overwritten by OnShown.
			get { return this.checkBoxSubscript1.Checked; }
			set { this.checkBoxSubscript1.Checked = value; }
		}

		//-------------------------------------------------------------------
		/// <summary>
		/// 下付き数字有無
		/// </summary>
		public bool SubscriptChecked2
		{
			get { return this.checkBoxSubscript2.Checked; }
			set { this.checkBoxSubscript2.Checked = value; }
		}
		//-------------------------------------------------------------------
		/// <summary>
		/// 下付き数字有無
		/// </summary>
		public bool SubscriptChecked3
		{
			get { return this.checkBoxSubscript3.Checked; }
			set { this.checkBoxSubscript3.Checked = value; }
		}
		#endregion

		//===================================================================
		// 処理
		//===================================================================
		/// <summary>
		/// Showメソッド実行時に起きる
		/// </summary>
		/// <param name="e"></param>
		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);

			// Paired with FormManager.Remove in OnClosed.
			Application.FormManager.AddDropDown(this);

			// Assigning Checked raises CheckedChanged whenever the value actually changes, so
			// CheckChanged subscribers can be notified during show. For example, this happens if a
			// box was unchecked and the owner's flag is true.
			this.checkBoxSubscript1.Checked = expandDlg.CircuitNumSubscriptChecked1;
			this.checkBoxSubscript2.Checked = expandDlg.CircuitNumSubscriptChecked2;
			this.checkBoxSubscript3.Checked = expandDlg.CircuitNumSubscriptChecked3;
		}

		//-------------------------------------------------------------------
		protected override void OnClosed(EventArgs e)
		{
			base.OnClosed(e);

			Application.FormManager.Remove(this);

			// Write-back happens on every close, including Escape, so whatever state the boxes
			// have at close is always committed to the owner.
			expandDlg.CircuitNumSubscriptChecked1 = this.checkBoxSubscript1.Checked;
			expandDlg.CircuitNumSubscriptChecked2 = this.checkBoxSubscript2.Checked;
			expandDlg.CircuitNumSubscriptChecked3 = this.checkBoxSubscript3.Checked;
		}

		//-------------------------------------------------------------------
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			//ESCキーで終了
			if (keyData == Keys.Escape)
			{
				// Returning true stops further processing of Escape; Close leads to OnClosed,
				// which saves the flags.
				this.Close();
				return true;
			}
			
			return base.ProcessCmdKey(ref msg, keyData);
		}

		//-------------------------------------------------------------------
		private void CheckBoxSubscript1_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			// The sender is the dialog rather than the check box, so subscribers cannot tell which
			// box changed and must read the properties. The event args are null, so handlers must
			// not use e.
			if (checkChanged != null)
				checkChanged(this, null);
		}

		//-------------------------------------------------------------------
		private void CheckBoxSubscript2_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			if (checkChanged != null)
				checkChanged(this, null);
		}

		//-------------------------------------------------------------------
		private void CheckBoxSubscript3_CheckedChanged(System.Object sender, System.EventArgs e)
		{
			if (checkChanged != null)
				checkChanged(this, null);
		}
	}
}
