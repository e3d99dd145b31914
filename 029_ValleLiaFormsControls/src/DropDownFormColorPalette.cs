/*
 * Hosts a color palette and an integer index box in a borderless form that stays out of the
 * taskbar, and reports the picked color through the Selected delegate when the form closes.
 * Picking in the palette writes the number into the index box, and typing a valid index moves the
 * palette selection. Enter or a palette click marks the choice as selected before closing; Escape
 * closes without it, so the delegate is skipped. Most public properties pass straight through to
 * the palette, and the form is registered with Application.FormManager between OnShown and
 * OnClosed.
 */
using ValleLia.Tools;
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// ColorPaletteをIndexTextBoxの下に配置したフォーム
	/// </summary>
	public class DropDownFormColorPalette : Form
	{
		/// <summary>
		/// カラーパレットコントロール
		/// </summary>
		private ColorPalette colorPalette = null;

		/// <summary>
		/// 色索引
		/// </summary>
		private TextBoxWithHeadline indexTextBox = null;

		/// <summary>
		/// コンポーネント
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// クローズ済
		/// </summary>
		private bool closed = false;

		/// <summary>
		/// 選択済
		/// </summary>
		private bool selected = false;

		/// <summary>
		/// インデックスの入力を行ったか？
		/// </summary>
		private bool textChanged = false;

		/// <summary>
		/// 選択イベントハンドラー
		/// </summary>
		private DropDownFormColorPaletteSelectedEventHandler eventHandler = null;

		public DropDownFormColorPalette()
		{
			// If initialization throws, the form is disposed before the exception is rethrown.
			try
			{
                //
                // Windows フォーム デザイナ サポートに必要です。
                //
                InitializeComponent();

            //デフォルトフォントの設定
            Application.DpiHelper.SetupDefaultFont(this);
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		private void ev()
		{
			// Releases the designer component container; in this form it is called only from
			// Dispose(true).
			if( components != null )
				components.Dispose();
			GC.KeepAlive( this );
		}

		#region Windows フォーム デザイナで生成されたコード
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。コード エディタで同様に変更
		/// しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager( typeof ( DropDownFormColorPalette ) );
			this.colorPalette = new ColorPalette();
			this.indexTextBox = new TextBoxWithHeadline();
			this.SuspendLayout();
			// 
			// colorPalette
			// 
			resources.ApplyResources( this.colorPalette, "colorPalette" );
			this.colorPalette.Colors = ( ( ValleLia.Tools.Colors ) ( null ) );
			this.colorPalette.Name = "colorPalette";
			this.colorPalette.SelectedColorChanged += new System.EventHandler( this.ColorPalette_SelectedColorChanged );
			this.colorPalette.ClickColorBox += new System.EventHandler( this.ColorPalette_ClickColorBox );
			// 
			// indexTextBox
			// 
			resources.ApplyResources( this.indexTextBox, "indexTextBox" );
			this.indexTextBox.Name = "indexTextBox";
			this.indexTextBox.ValueType = ValleLia.Forms.Controls.ValueType.Integer;
			this.indexTextBox.TextChanged += new System.EventHandler( this.IndexTextBox_TextChanged );
			// 
			// DropDownFormColorPalette
			// 
			resources.ApplyResources( this, "$this" );
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Dpi;
			this.ControlBox = false;
			this.Controls.Add( this.indexTextBox );
			this.Controls.Add( this.colorPalette );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "DropDownFormColorPalette";
			this.ShowInTaskbar = false;
			this.ResumeLayout( false );

		}
		#endregion

		/// <summary>
		/// 選択イベントハンドラー
		/// </summary>
		public DropDownFormColorPaletteSelectedEventHandler Selected
		{
			get { return eventHandler; }
			set { eventHandler = value; }
		}

		/// <summary>
		/// 備品データ
		/// </summary>
		public Colors Colors
		{
			get
			{
				Colors value = colorPalette.Colors;
				GC.KeepAlive( this );
				return value;
			}
			set
			{
				colorPalette.Colors = value;
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// ByLayerの値
		/// </summary>
		public bool ByLayer
		{
			get
			{
				bool value = colorPalette.ByLayer;
				GC.KeepAlive( this );
				return value;
			}
			set
			{
				colorPalette.ByLayer = value;
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// ByLayer色部分に表示するテキスト
		/// </summary>
		public string ByLayerText
		{
			get
			{
				string value = colorPalette.ByLayerText;
				GC.KeepAlive( this );
				return value;
			}
			set
			{
				colorPalette.ByLayerText = value;
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// ByLayer色
		/// </summary>
		public int LayerColor
		{
			get
			{
				int value = colorPalette.LayerColor;
				GC.KeepAlive( this );
				return value;
			}
			set
			{
				colorPalette.LayerColor = value;
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// ByPaperの値
		/// </summary>
		public bool ByPaper
		{
			get
			{
				bool value = colorPalette.ByPaper;
				GC.KeepAlive( this );
				return value;
			}
			set
			{
				colorPalette.ByPaper = value;
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// PaperColorを設定します。
		/// </summary>
		public Color PaperColor
		{
			get
			{
				Color value = colorPalette.PaperColor;
				GC.KeepAlive( this );
				return value;
			}
			set
			{
				colorPalette.PaperColor = value;
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 選択色
		/// </summary>
		public int SelectedColor
		{
			get
			{
				int value = colorPalette.SelectedColor;
				GC.KeepAlive( this );
				return value;
			}
			set
			{
				// Also stored as the palette's DefaultColor, so one assignment sets both.
				colorPalette.SelectedColor = value;
				colorPalette.DefaultColor = value;
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// 背景を黒にします。
		/// </summary>
		public bool BlackBack
		{
			set
			{
				// The palette and index box get the requested scheme, while the form's own
				// BackColor takes the opposite color.
				if( value )
				{
					colorPalette.BackColor = Color.Black;
					colorPalette.ForeColor = Color.White;
					indexTextBox.BackColor = Color.Black;
					indexTextBox.ForeColor = Color.White;
					BackColor = Color.White;
				}
				else
				{
					colorPalette.BackColor = Color.White;
					colorPalette.ForeColor = Color.Black;
					indexTextBox.BackColor = Color.White;
					indexTextBox.ForeColor = Color.Black;
					BackColor = Color.Black;
				}
				GC.KeepAlive( this );
			}
		}

		/// <summary>
		/// cellBoundsをもとにフォームの位置を計算します。
		/// </summary>
		/// <param name="cellBounds">セルの位置</param>
		public void CalcBounds( Rectangle cellBounds )
		{
			Rectangle value;
			// The bounds come from the form's current Size, so the size must be final before this
			// is called.
			Size size = Size;
			value = ControlPaint.GetDropDownBounds( cellBounds, size );
			Bounds = value;
			GC.KeepAlive( this );
			return;
		}

		/// <summary>
		/// キープロセス
		/// </summary>
		/// <param name="keyData">キー</param>
		/// <returns>true=終わり、false=他へ渡す</returns>
		protected override bool ProcessDialogKey( Keys keyData )
		{
			// Enter confirms the choice. Escape closes without setting selected, so OnClosed skips
			// the delegate. All other keys go to the base handling.
			if( keyData == Keys.Return )
			{
				selected = true;
				Close();
				return true;
			}
			if( keyData == Keys.Escape )
			{
				Close();
				return true;
			}
			return base.ProcessDialogKey( keyData );
		}

		protected override void OnShown( EventArgs e )
		{
			base.OnShown( e );
			Application.FormManager.AddDropDown( this );
		}

		protected override void OnClosed( EventArgs e )
		{
			base.OnClosed( e );
			Application.FormManager.Remove(this);

			// The closed flag limits the notification to one call. The delegate receives the
			// palette's SelectedColor as it stands at close time.
			if( !closed )
			{
				closed = true;
				if( selected && eventHandler != null )
					eventHandler( SelectedColor );
			}
			GC.KeepAlive( this );
		}

		/// <summary>
		/// カラーパレットがクリックされたとき、次のルーチンがコールされます。
		/// </summary>
		/// <param name="sender">イベントの送信オブジェクト</param>
		/// <param name="e">イベントデータ</param>
		private void ColorPalette_ClickColorBox( object sender, EventArgs e )
		{
			// A click on a color box confirms the choice the same way Enter does.
			selected = true;
			Close();
		}

		/// <summary>
		/// SelectedColorが変わった時、次のルーチンがコールされます。
		/// </summary>
		/// <param name="sender">イベントの送信オブジェクト</param>
		/// <param name="e">イベントデータ</param>
		private void ColorPalette_SelectedColorChanged( object sender, EventArgs e )
		{
			// Mirrors the palette selection into the index box. The text is selected only when the
			// change did not come from typing, so a palette pick leaves the number ready to
			// overwrite.
			indexTextBox.ValueInteger = colorPalette.SelectedColor;
			if( !( textChanged ) )
				indexTextBox.SelectAll();
			GC.KeepAlive( this );
		}

		/// <summary>
		/// インデックスが変わった時、次のルーチンがコールされます。
		/// </summary>
		/// <param name="sender">イベントの送信オブジェクト</param>
		/// <param name="e">イベントデータ</param>
		private void IndexTextBox_TextChanged( object sender, EventArgs e )
		{
			TextBoxWithHeadline textBox = indexTextBox;
			// An index is accepted when Colors.IsEnableIndex passes, or when it is 0 with ByLayer
			// on, or 999 with ByPaper on. For example, typing 999 with ByPaper off and no valid
			// entry 999 leaves the palette unchanged.
			if( Colors.IsEnableIndex( textBox.ValueInteger ) || ( ByLayer && indexTextBox.ValueInteger == 0 ) || ( ByPaper && indexTextBox.ValueInteger == 999 ) )
			{
				// textChanged is true only during this assignment. If SelectedColorChanged is
				// raised from it, SelectAll is skipped and the user's typing is not selected over.
				textChanged = true;
				colorPalette.SelectedColor = indexTextBox.ValueInteger;
				textChanged = false;
			}
		}

        /// <summary>
        /// リソースを破棄します。
        /// </summary>
        /// <param name="disposing">マネージ リソースを破棄する場合は true を、破棄しない場合は false を指定します。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The finally block makes sure base.Dispose(true) still runs if releasing the
                // components throws. The finalizer path skips ev entirely.
                try
                {
                    this.ev();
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
