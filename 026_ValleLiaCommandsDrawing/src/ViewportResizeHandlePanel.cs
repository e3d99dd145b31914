//
// ViewportResizeHandlePanel クラスの動作を定義します。
// 

using System;
using System.Windows.Forms;

using static ValleLia.Application;
using ValleLia.Forms;


namespace ValleLia.Commands.Drawing
{
	/// <summary>
	/// ビュー領域サイズ変更コマンドで、ビュー領域周辺の足枷の操作に関するコントロールを収めたパネルです。
	/// </summary>
	public class ViewportResizeHandlePanel : UserControl, ICommandChildPanel
	{
		/// <summary>
		/// サイズ変更時に中央を維持する指定のチェックボックスを表現します。
		/// </summary>
		private CheckBox resizeCenterCheckBox;


		/// <summary>
		/// マージンモードを指定するラジオボタンを表現します。
		/// </summary>
		private RadioButton marginRadioButton;


		/// <summary>
		/// サイズモードを指定するラジオボタンを表現します。
		/// </summary>
		private RadioButton sizeRadioButton;


		/// <summary>
		/// マージンを固定で操作するモードを指定するチェックボックスを表現します。
		/// </summary>
		private CheckBox resizeMarginFixCheckBox;


		/// <summary>
		/// サイズ変更でビュー領域がリサイズされる時に、スケール値を自動調整する指定のチェックボックスを表現します
		/// </summary>
		private CheckBox checkBoxReScaleByViewSize;


		/// <summary>
		/// コンポーネント指向のフレームワークが必要とするコンテナです。
		/// </summary>
		private System.ComponentModel.Container components = null;


		/// <summary>
		/// 新たに作成された ViewportResizeHandlePanel オブジェクトを初期化します。
		/// </summary>
		public ViewportResizeHandlePanel()
		{
			//
			// この呼び出しは Windows フォーム デザイナに必要です。
			//
			InitializeComponent();

			DpiHelper.SetupDefaultFont(this);

			Text = "サイズ変更ハンドル";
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ViewportResizeHandlePanel));
			this.resizeCenterCheckBox = new System.Windows.Forms.CheckBox();
			this.checkBoxReScaleByViewSize = new System.Windows.Forms.CheckBox();
			this.resizeMarginFixCheckBox = new System.Windows.Forms.CheckBox();
			this.marginRadioButton = new System.Windows.Forms.RadioButton();
			this.sizeRadioButton = new System.Windows.Forms.RadioButton();
			this.SuspendLayout();
			// 
			// resizeCenterCheckBox
			// 
			resources.ApplyResources(this.resizeCenterCheckBox, "resizeCenterCheckBox");
			this.resizeCenterCheckBox.Name = "resizeCenterCheckBox";
			this.resizeCenterCheckBox.UseVisualStyleBackColor = true;
			this.resizeCenterCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
			// 
			// checkBoxReScaleByViewSize
			// 
			resources.ApplyResources(this.checkBoxReScaleByViewSize, "checkBoxReScaleByViewSize");
			this.checkBoxReScaleByViewSize.Name = "checkBoxReScaleByViewSize";
			this.checkBoxReScaleByViewSize.UseVisualStyleBackColor = true;
			this.checkBoxReScaleByViewSize.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
			// 
			// resizeMarginFixCheckBox
			// 
			resources.ApplyResources(this.resizeMarginFixCheckBox, "resizeMarginFixCheckBox");
			this.resizeMarginFixCheckBox.Name = "resizeMarginFixCheckBox";
			this.resizeMarginFixCheckBox.UseVisualStyleBackColor = true;
			this.resizeMarginFixCheckBox.CheckedChanged += new System.EventHandler(this.CheckBox_CheckedChanged);
			// 
			// marginRadioButton
			// 
			resources.ApplyResources(this.marginRadioButton, "marginRadioButton");
			this.marginRadioButton.Name = "marginRadioButton";
			this.marginRadioButton.UseVisualStyleBackColor = true;
			this.marginRadioButton.CheckedChanged += new System.EventHandler(this.MarginRadioButton_CheckedChanged);
			// 
			// sizeRadioButton
			// 
			resources.ApplyResources(this.sizeRadioButton, "sizeRadioButton");
			this.sizeRadioButton.Checked = true;
			this.sizeRadioButton.Name = "sizeRadioButton";
			this.sizeRadioButton.TabStop = true;
			this.sizeRadioButton.UseVisualStyleBackColor = true;
			// 
			// ViewportResizeHandlePanel
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.Controls.Add(this.resizeMarginFixCheckBox);
			this.Controls.Add(this.checkBoxReScaleByViewSize);
			this.Controls.Add(this.sizeRadioButton);
			this.Controls.Add(this.resizeCenterCheckBox);
			this.Controls.Add(this.marginRadioButton);
			this.Name = "ViewportResizeHandlePanel";
			this.ResumeLayout(false);
			this.PerformLayout();
		}


		/// <summary>
		/// チェックボックス類のチェック状態が変更されると発生します。
		/// </summary>
		public event EventHandler CheckBoxChanged;


		/// <summary>
		/// マージンモードかサイズモードかの変更が行われると発生します。
		/// </summary>
		public event EventHandler MarginModeChanged;


		/// <summary>
		/// このプロパティには、足枷操作時にマージンを動かすか、サイズを動かすか ( 変形さ
		/// せるか ) の指定を true ( マージン ), false ( サイズ ) を指定します。
		/// </summary>
		public bool MarginMode
		{
			// Only the margin button is read, and size mode is taken as its opposite.
			get { return marginRadioButton.Checked; }

			set
			{
				// The size button is updated first because MarginRadioButton_CheckedChanged reads
				// it. For example, with value false, checking size clears margin automatically.
				// The handler then runs and already sees size checked, so it enables the
				// checkboxes, and the margin assignment that follows changes nothing.
				sizeRadioButton.Checked = !value;
				marginRadioButton.Checked = value;
			}
		}


		/// <summary>
		/// このプロパティには、サイズ操作時に中央を維持するかの指定を行います。
		/// true なら中央を維持して、足枷は反対側の足枷も操作します。
		/// </summary>
		public bool ResizeCenter
		{
			get { return resizeCenterCheckBox.Checked; }

			set { resizeCenterCheckBox.Checked = value; }
		}


		/// <summary>
		/// このプロパティには、足枷を固定するかの情報を、
		/// true ならビューポートの端に足枷を作り ( カチッとはまってサイズ変更に使う )、
		/// false ならマージンを固定し、ビューポートの端に生じた足枷は無視できるようにする、という意味付けで設定されます。
		/// </summary>
		public bool ResizeMarginFix
		{
			// The mapping is inverted like ScrollMarginFix in the drag panel, so a ticked box
			// reads as false.
			get { return !resizeMarginFixCheckBox.Checked; }

			set { resizeMarginFixCheckBox.Checked = !value; }
		}


		/// <summary>
		/// このプロパティには、足枷操作の結果、ビュー領域がリサイズされた時に、表示縮尺
		/// を自動調整するかどうか指定します。
		/// </summary>
		public bool ReScaleByViewSize
		{
			get { return checkBoxReScaleByViewSize.Checked; }

			set { checkBoxReScaleByViewSize.Checked = value; }
		}


		/// <summary>
		/// このパネルにコマンドから必要なパラメータを与えるために、監督している Assembler から呼ばれます。
		/// </summary>
		public virtual void AcquireParameters()
		{
			// Each key combines this prefix with a property name, and the keys must stay identical
			// to those in UpdateParameters.
			string prefix = "ViewportResizeHandlePanel.";

			// The three checkboxes are loaded before the mode. Each one that changes runs
			// CheckBox_CheckedChanged and raises CheckBoxChanged. With nothing stored, every
			// default is false, so the margin-fix box comes up ticked because of the inversion.
			ResizeCenter = Parameters.GetBoolean(prefix + "ResizeCenter", false);
			ResizeMarginFix = Parameters.GetBoolean(prefix + "ResizeMarginFix", false);
			ReScaleByViewSize = Parameters.GetBoolean(prefix + "ReScaleByViewSize", false);
			// The mode is loaded last so that, if it changes, the enabling done by
			// MarginRadioButton_CheckedChanged sees the rescale value just loaded. The default
			// false selects size mode.
			MarginMode = Parameters.GetBoolean(prefix + "MarginMode", false);
		}


		/// <summary>
		/// このパネルの状態にしたがって、コマンドが利用するパラメータを更新するために、監督している Assembler から呼ばれます。
		/// </summary>
		public virtual void UpdateParameters()
		{
			string prefix = "ViewportResizeHandlePanel.";

			Parameters.set_Boolean(prefix + "ResizeCenter", ResizeCenter);
			Parameters.set_Boolean(prefix + "ResizeMarginFix", ResizeMarginFix);
			Parameters.set_Boolean(prefix + "ReScaleByViewSize", ReScaleByViewSize);
			Parameters.set_Boolean(prefix + "MarginMode", MarginMode);
		}


		/// <summary>
		/// Margin / Size のラジオボタンのクリック処理です。
		/// </summary>
		private void MarginRadioButton_CheckedChanged(object sender, EventArgs e)
		{
			// This handler is hooked only to the margin button, and it runs both when that button
			// is checked and when it is cleared.
			if(sizeRadioButton.Checked)
			{
				// In size mode the resize-center option depends on rescaling. For example, it is
				// disabled while rescale is ticked and enabled while rescale is unticked.
				resizeCenterCheckBox.Enabled = !checkBoxReScaleByViewSize.Checked;
				resizeMarginFixCheckBox.Enabled = true;
				checkBoxReScaleByViewSize.Enabled = true;
			}
			else
			{
				// In margin mode none of the size options apply, so all three are disabled. Their
				// checked states are kept and are still saved by UpdateParameters.
				resizeCenterCheckBox.Enabled = false;
				resizeMarginFixCheckBox.Enabled = false;
				checkBoxReScaleByViewSize.Enabled = false;
			}

			if(MarginModeChanged != null)
			{
				MarginModeChanged(this, e);
			}
		}


		/// <summary>
		/// 各チェックボックスが押された時の処理です。
		/// </summary>
		private void CheckBox_CheckedChanged(object sender, EventArgs e)
		{
			// This is recomputed on every checkbox change because the rescale box may be the one
			// that changed.
			resizeCenterCheckBox.Enabled = !checkBoxReScaleByViewSize.Checked;
			// All three checkboxes share this one event, and the sender is this panel, so
			// subscribers read the properties to learn the new state.
			if(CheckBoxChanged != null)
			{
				CheckBoxChanged(this, e);
			}
		}
	}
}
