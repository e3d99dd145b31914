//
// ViewportResizeDragOperationPanel クラスの動作を定義します。
// 

using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;


namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// パネルビュー切替などのビューポートリサイズドラッグ操作に関するパネルのためのウィンドウです。
	/// </summary>
	public class ViewportResizeDragOperationPanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// スクロールボタンのためのラジオボタンを表現します。
		/// </summary>
		private RadioButton scrollRadioButton;


		/// <summary>
		/// 移動モードのためのラジオボタンを表現します。
		/// </summary>
		private RadioButton moveRadioButton;


		/// <summary>
		/// マージンを固定するボタンのためのチェックボックスを表現します。
		/// </summary>
		private CheckBox scrollMarginFixCheckBox;


		/// <summary>
		/// コンポーネント指向のフレームワークが必要とするコンテナです。
		/// </summary>
		private System.ComponentModel.Container components = null;


		/// <summary>
		/// 新たに作成された ViewportResizeDragOperationPanel オブジェクトを初期化します。
		/// </summary>
		public ViewportResizeDragOperationPanel()
		{
			//
			// この呼び出しは Windows フォーム デザイナに必要です。
			//
			InitializeComponent();

			DpiHelper.SetupDefaultFont(this);

			Text = "ドラッグ操作";
		}


		/// <summary>
		/// オブジェクトのマネージ化されたリソースを破棄し、記憶域を解放します。
		/// </summary>
		/// <param name="disposing">オブジェクトのマネージ化されたリソースを破棄する場合はtrueを指定し、
		/// マネージ化されたリソースを破棄せず解放のみ行う場合は false を指定します。</param>
		protected override void Dispose(bool disposing)
		{
			//
			// Control はコンポーネント指向のフレームワークで使用されるため、
			// コンテナと実行中に破棄する Control の Dispose メソッドは、
			// コンポーネントとコンポーネントの安全な解放のためのメソッドを呼び出し、
			// アタッチされているイベントハンドラをすべてクリアします。
			//
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}

			base.Dispose(disposing);
		}


		/// <summary>
		/// デザイナサポートに必要なメソッドです。
		/// このメソッドの内容をコード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportResizeDragOperationPanel));
			this.scrollMarginFixCheckBox = new System.Windows.Forms.CheckBox();
			this.scrollRadioButton = new System.Windows.Forms.RadioButton();
			this.moveRadioButton = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// scrollMarginFixCheckBox
			// 
			resources.ApplyResources(this.scrollMarginFixCheckBox, "scrollMarginFixCheckBox");
			this.scrollMarginFixCheckBox.Name = "scrollMarginFixCheckBox";
			this.scrollMarginFixCheckBox.UseVisualStyleBackColor = true;
			this.scrollMarginFixCheckBox.CheckedChanged += new System.EventHandler(this.ScrollMarginFixCheckBox_CheckedChanged);
			// 
			// scrollRadioButton
			// 
			resources.ApplyResources(this.scrollRadioButton, "scrollRadioButton");
			this.scrollRadioButton.Name = "scrollRadioButton";
			this.scrollRadioButton.UseVisualStyleBackColor = true;
			this.scrollRadioButton.CheckedChanged += new System.EventHandler(this.ScrollRadioButton_CheckedChanged);
			// 
			// moveRadioButton
			// 
			resources.ApplyResources(this.moveRadioButton, "moveRadioButton");
			this.moveRadioButton.Checked = true;
			this.moveRadioButton.Name = "moveRadioButton";
			this.moveRadioButton.TabStop = true;
			this.moveRadioButton.UseVisualStyleBackColor = true;
			// 
			// ViewportResizeDragOperationPanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.scrollMarginFixCheckBox);
			this.Controls.Add(this.scrollRadioButton);
			this.Controls.Add(this.moveRadioButton);
			this.Name = "ViewportResizeDragOperationPanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}


		/// <summary>
		/// マージン固定が変更されると発生します。
		/// </summary>
		public event EventHandler ScrollMarginCheckBoxChanged;


		/// <summary>
		/// スクロールモードが変更されると発生します。
		/// </summary>
		public event EventHandler ScrollModeChanged;


		/// <summary>
		/// このプロパティには、ビューをスクロールするモードで操作するかの情報（ true ） か、
		/// ビューは移動しないが足枷を移動させるモードで操作するか ( false ) を設定します。
		/// </summary>
		public bool ScrollMode
		{
			get { return scrollRadioButton.Checked; }

			set
			{
				// Assigning the scroll button runs ScrollRadioButton_CheckedChanged whenever the
				// value actually changes, which re-enables or disables the margin-fix box and
				// raises ScrollModeChanged.
				scrollRadioButton.Checked = value;
				// The move button is set explicitly because clearing the scroll button on its own
				// would leave neither option selected. For example, ScrollMode = false clears the
				// scroll button here and checks the move button.
				moveRadioButton.Checked = !value;
			}
		}


		/// <summary>
		/// このプロパティには、足枷を固定するかの情報を、
		/// true ならビューポートの端に足枷を作り ( カチッとはまってサイズ変更に使う )、
		/// false ならマージンを固定し、ビューポートの端に生じた足枷は無視できるようにする、という意味付けで設定されます。
		/// </summary>
		public bool ScrollMarginFix
		{
			// The mapping is inverted, so a ticked checkbox means false. For example, when the
			// user ticks the box, ScrollMarginFix reads false, and assigning true unticks it.
			get { return !scrollMarginFixCheckBox.Checked; }

			set { scrollMarginFixCheckBox.Checked = !value; }
		}


		/// <summary>
		/// このパネルにコマンドから必要なパラメータを与えるために、監督している Assembler から呼ばれます。
		/// </summary>
		public virtual void AcquireParameters()
		{
			// Each key is this prefix plus the property name, so the keys must stay identical to
			// the ones written in UpdateParameters.
			string prefix = "ViewportResizeDragOperationPanel.";

			// When nothing is stored, ScrollMarginFix defaults to true, which leaves the box
			// unticked, and ScrollMode defaults to false, which selects move. The margin box is
			// set before the mode, so the mode change that enables or disables it comes last.
			// Either assignment can raise this panel's events.
			ScrollMarginFix = Parameters.GetBoolean(prefix + "ScrollMarginFix", true);
			ScrollMode = Parameters.GetBoolean(prefix + "ScrollMode", false);
		}


		/// <summary>
		/// このパネルの状態にしたがって、コマンドが利用するパラメータを更新するために、監督している Assembler から呼ばれます。
		/// </summary>
		public virtual void UpdateParameters()
		{
			string prefix = "ViewportResizeDragOperationPanel.";

			// Values are stored exactly as the properties report them, including the inverted
			// margin-fix value, so that AcquireParameters restores the same on-screen state.
			Parameters.set_Boolean(prefix + "ScrollMarginFix", ScrollMarginFix);
			Parameters.set_Boolean(prefix + "ScrollMode", ScrollMode);
		}


		/// <summary>
		/// スクロールラジオボタンのクリック処理です。
		/// </summary>
		private void ScrollRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// The margin-fix box is usable only in scroll mode. This handler is hooked to the
			// scroll button alone, but it runs both when that button becomes checked and when it
			// is cleared, so switching either way passes through here.
			scrollMarginFixCheckBox.Enabled = scrollRadioButton.Checked;
			// The event is null when nothing has subscribed, and invoking it then would throw.
			if(ScrollModeChanged != null)
			{
				ScrollModeChanged(this, e);
			}
		}


		/// <summary>
		/// マージン固定チェックボックスのチェック処理です。
		/// </summary>
		private void ScrollMarginFixCheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// The change is forwarded with this panel as the sender rather than the checkbox.
			if(ScrollMarginCheckBoxChanged != null)
			{
				ScrollMarginCheckBoxChanged(this, e);
			}
		}
	}
}
