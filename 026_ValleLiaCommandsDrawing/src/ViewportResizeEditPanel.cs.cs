/*
 * A user control of five buttons for view alignment, scale, fit, delete and copy.
 * InitializeComponent hooks each button's ButtonClick to a private handler, and that handler
 * re-raises a matching panel event with the panel as sender. Properties let the owner toggle the
 * enabled state of the alignment, scale and fit buttons and the checked state of the alignment
 * button. No state of its own is stored, since every property reads or writes a button directly.
 */
using System;
using Mng = System.Collections.Generic;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Drawing;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// ビューポート編集画面の概要説明です。
	/// </summary>
	public sealed class ViewportResizeEditPanel : System.Windows.Forms.UserControl
	{
		/// <summary>
		/// Each event fires once per ButtonClick of its button; the EventArgs come from the button
		/// and the sender is this panel.
		/// </summary>
		public event EventHandler ViewAlignmentClick;
		public event EventHandler ViewScaleClick;
		public event EventHandler ViewFitClick;
		public event EventHandler ViewDeleteClick;
		public event EventHandler ViewCopyClick;

		private ValleLia.Forms.Controls.FlatButton flatButtonAlignment;
		private ValleLia.Forms.Controls.FlatButton flatButtonScale;
		private ValleLia.Forms.Controls.FlatButton flatButtonFit;
		private ValleLia.Forms.Controls.FlatButton flatButtonDelete;
		private ValleLia.Forms.Controls.FlatButton flatButtonCopy;

		/// <summary> 
		/// 必要なデザイナ変数です。
		/// </summary>
		private System.ComponentModel.Container components = null;


		/// <summary>
		/// 新しいインスタンスを構築します。
		/// </summary>
		public ViewportResizeEditPanel() : base()
		{
			// この呼び出しは、Windows.Forms UserControl クラスのデザイナで必要です。
			InitializeComponent();

			// Called after InitializeComponent so the buttons it works on are already built.
			DpiHelper.SetupDefaultFont(this);
			this.Text = "ビューの編集";
		}

		/// <summary> 
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The null check keeps Dispose from failing when no designer components were
				// added.
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportResizeEditPanel));
			this.flatButtonAlignment = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonScale = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonFit = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonDelete = new ValleLia.Forms.Controls.FlatButton();
			this.flatButtonCopy = new ValleLia.Forms.Controls.FlatButton();
			this.SuspendLayout();
			// 
			// flatButtonAlignment
			// 
			resources.ApplyResources(this.flatButtonAlignment, "flatButtonAlignment");
			this.flatButtonAlignment.FlatStyle = false;
			this.flatButtonAlignment.Name = "flatButtonAlignment";
			this.flatButtonAlignment.ButtonClick += new System.EventHandler(this.FlatButtonAlignment_Click);
			// 
			// flatButtonScale
			// 
			resources.ApplyResources(this.flatButtonScale, "flatButtonScale");
			this.flatButtonScale.FlatStyle = false;
			this.flatButtonScale.Name = "flatButtonScale";
			this.flatButtonScale.ButtonClick += new System.EventHandler(this.FlatButtonScale_Click);
			// 
			// flatButtonFit
			// 
			resources.ApplyResources(this.flatButtonFit, "flatButtonFit");
			this.flatButtonFit.FlatStyle = false;
			this.flatButtonFit.Name = "flatButtonFit";
			this.flatButtonFit.ButtonClick += new System.EventHandler(this.FlatButtonFit_Click);
			// 
			// flatButtonDelete
			// 
			resources.ApplyResources(this.flatButtonDelete, "flatButtonDelete");
			this.flatButtonDelete.FlatStyle = false;
			this.flatButtonDelete.Name = "flatButtonDelete";
			this.flatButtonDelete.ButtonClick += new System.EventHandler(this.FlatButtonDelete_Click);
			// 
			// flatButtonCopy
			// 
			resources.ApplyResources(this.flatButtonCopy, "flatButtonCopy");
			this.flatButtonCopy.FlatStyle = false;
			this.flatButtonCopy.Name = "flatButtonCopy";
			this.flatButtonCopy.ButtonClick += new System.EventHandler(this.FlatButtonCopy_Click);
			// 
			// ViewportResizeEditPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.flatButtonCopy,
																		  this.flatButtonDelete,
																		  this.flatButtonFit,
																		  this.flatButtonScale,
																		  this.flatButtonAlignment});
			this.Name = "ViewportResizeEditPanel";
			this.ResumeLayout(false);

		}
		#endregion

		#region プロパティ

		/// <summary>
		/// 表示位置の整列が有効かどうかを取得するか、設定を行います。
		/// </summary>
		public bool EnabledViewAlignment
		{
			get
			{
				// The value is read from the button itself, so it always reflects any change made
				// to the button elsewhere.
				return this.flatButtonAlignment.Enabled;
			}
			
			set
			{
				this.flatButtonAlignment.Enabled = value;
			}
		}

		/// <summary>
		/// サイズ調整が有効かどうかを取得するか、設定を行います。
		/// </summary>
		public bool EnabledViewScale
		{
			get
			{
				return this.flatButtonScale.Enabled;
			}
			
			set
			{
				this.flatButtonScale.Enabled = value;
			}
		}

		/// <summary>
		/// ビューサイズに合わせるが有効かどうかを取得するか、設定を行います。
		/// </summary>
		public bool EnabledViewFit
		{
			get
			{
				return this.flatButtonFit.Enabled;
			}
			
			set
			{
				this.flatButtonFit.Enabled = value;
			}
		}


		/// <summary>
		/// 表示位置の整列チェック状態を取得するか、設定を行います。
		/// </summary>
		public bool CheckViewAlignment
		{
			get
			{
				// Setting this only changes how the button looks and does not raise
				// ViewAlignmentClick.
				return this.flatButtonAlignment.Checked;
			}
			
			set
			{
				this.flatButtonAlignment.Checked = value;
			}
		}
		#endregion

		#region イベント発生
		protected void raise_ViewAlignmentClick(object value0, System.EventArgs value1)
		{
			// Copying the delegate to a local first means a handler removed after the null check
			// cannot make the call fail.
			EventHandler handler = this.ViewAlignmentClick;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}

		protected void raise_ViewScaleClick(object value0, System.EventArgs value1)
		{
			EventHandler handler = this.ViewScaleClick;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}

		protected void raise_ViewFitClick(object value0, System.EventArgs value1)
		{
			EventHandler handler = this.ViewFitClick;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}

		protected void raise_ViewDeleteClick(object value0, System.EventArgs value1)
		{
			EventHandler handler = this.ViewDeleteClick;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}

		protected void raise_ViewCopyClick(object value0, System.EventArgs value1)
		{
			EventHandler handler = this.ViewCopyClick;
			if (handler != null)
			{
				handler(value0, value1);
			}
		}
		#endregion

		#region イベント
		#region ビュー整列ボタン選択を処理
		/// <summary>
		/// These handlers are private, so these events can only be raised from a click on a button
		/// or from a derived-free call inside this class.
		/// </summary>
		private void FlatButtonAlignment_Click(object sender, System.EventArgs e)
		{
			// Passing this instead of sender lets a subscriber handle several panels and still
			// know which one fired.
			raise_ViewAlignmentClick(this, e);
		}
		#endregion

		#region ビューの拡縮ボタン選択を処理
		private void FlatButtonScale_Click(object sender, System.EventArgs e)
		{
			raise_ViewScaleClick(this, e);
		}
		#endregion

		#region ビューサイズに合わせるボタン選択を処理
		private void FlatButtonFit_Click(object sender, System.EventArgs e)
		{
			raise_ViewFitClick(this, e);
		}
		#endregion

		#region ビュー削除ボタン選択を処理
		private void FlatButtonDelete_Click(object sender, System.EventArgs e)
		{
			raise_ViewDeleteClick(this, e);
		}
		#endregion

		#region ビュー複写ボタン選択を処理
		private void FlatButtonCopy_Click(object sender, System.EventArgs e)
		{
			raise_ViewCopyClick(this, e);
		}
		#endregion

		#endregion
	}
}
