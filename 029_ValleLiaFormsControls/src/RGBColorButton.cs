/*
 * A colour swatch built on Label: it paints a raised frame filled with the selected colour, and a
 * left click opens a DropDownFormRGBColorPalette set up from its own fields. The palette's
 * Selected callback writes back through SelectedColor, which repaints and raises
 * SelectedColorChanged. SelectedEmpty switches to a neutral no-selection look and leaves the
 * stored colour in place. The designer hides the Label text, image, alignment and sizing
 * properties, which the painting ignores, along with ZeroColor.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// 独自デザイナー
	/// </summary>
	public class RGBColorButtonDesigner : ControlDesigner
	{
		#region エディタ表示用ダイアログ初期化関数
		/// <summary>
		/// エディタ表示用ダイアログで不要なプロパティを削除します。
		/// </summary>
		/// <param name="Properties">プロパティの辞書</param>
		protected override void PostFilterProperties(IDictionary Properties)
		{
			// The base designer filters first. The removals below then drop these entries from the
			// list the property grid shows at design time. Removing a key that is not present does
			// nothing.
			base.PostFilterProperties(Properties);
			Properties.Remove("AutoSize");
			Properties.Remove("Image");
			Properties.Remove("ImageKey");
			Properties.Remove("ImageIndex");
			Properties.Remove("ImageList");
			Properties.Remove("ImageAlign");
			Properties.Remove("Text");
			Properties.Remove("TextAlign");
			Properties.Remove("RightToLeft");
			Properties.Remove("ZeroColor");
			GC.KeepAlive(this);
		}
		#endregion
	}
	
	/// <summary>
	/// 色選択ボタン
	/// </summary>
	[Designer(typeof(RGBColorButtonDesigner))]
	public class RGBColorButton : System.Windows.Forms.Label
	{
		#region 変数定義
		/// <summary>
		/// ゼロ色（色なし）を有効にする?
		/// </summary>
		private bool	enabledZeroColor ;
		
		/// <summary>
		/// ゼロ色（色なし）の色
		/// </summary>
		private uint	zeroColor;
		
		/// <summary>
		/// ゼロ色（色なし）の文字列
		/// </summary>
		private string	zeroText;
		
		/// <summary>
		/// 最近使った色のキー
		/// </summary>
		private string	recentKey;

		/// <summary>
		/// 選択がなにもない状態
		/// </summary>
		private bool	selectedEmpty;
		
		/// <summary>
		/// 選択されている色
		/// </summary>
		private uint	selectedColor;
		#endregion

		#region イベント定義
		/// <summary>
		/// 選択色が変更されたときのイベント
		/// </summary>
		[Description("選択されている色が変更された場合に発生します。")]
		[Browsable(true)]
		[Category("RGBColorButton")]
		public event EventHandler	SelectedColorChanged;
		#endregion

		#region コンストラクタ・デストラクタ
		/// <summary>
		/// コンストラクタ
		/// </summary>
		public RGBColorButton()
		{
			// These defaults match the DefaultValue attributes on EnabledZeroColor, ZeroColorText
			// and RecentKey, so the designer treats the unchanged values as defaults.
			this.enabledZeroColor = true;
			this.zeroText = "色なし";
			this.recentKey = "";
		}
		#endregion

	    #region プロパティ
	    /// <summary>
	    /// ゼロ色（色なし）を表示します。
	    /// </summary>
	    [Browsable(true)]
	    [Category("RGBColorButton")]
	    [Description("ゼロ色を表示。")]
	    [DefaultValue(true)]
	    public bool EnabledZeroColor
	    {
	    	get
	    	{
	    		return this.enabledZeroColor;
	    	}
	    	set
	    	{
	    		this.enabledZeroColor = value;
	    	}
	    }
	    
		/// <summary>
		/// ゼロ色（色なし）の文字列を設定します
		/// </summary>
        [Browsable(true)]
		[Localizable(true)]
	    [Category("RGBColorButton")]
	    [Description("ゼロ色の文字列")]
		[DefaultValue("色なし")]
	    public string ZeroColorText
	    {
	        get
	        {
	        	return this.zeroText;
	        }
	        set
	        {
	        	this.zeroText = value;
	        }
	    }

		/// <summary>
		/// ゼロ色（色なし）の色を設定します
		/// </summary>
        [Browsable(true)]
	    [Category("RGBColorButton")]
	    [Description("ゼロ色の色")]
		[DefaultValue(0)]
	    public uint ZeroColor
	    {
	        get
	        {
	        	return this.zeroColor;
	        }
	        set
	        {
	        	this.zeroColor = value;
	        }
	    }

		/// <summary>
		/// 最近使った色ののキーを設定します
		/// </summary>
        [Browsable(true)]
	    [Category("RGBColorButton")]
	    [Description("最近使った色のキー")]
		[DefaultValue("")]
	    public string RecentKey
	    {
	        get
	        {
	        	return this.recentKey;
	        }
	        set
	        {
	        	this.recentKey = value;
	            
	        }
	    }
	    
		/// <summary>
		/// 選択されている色
		/// </summary>
        [Browsable(true)]
        [Category("RGBColorButton")]
       	[Description("選択されている色")]
	    public uint SelectedColor
	    {
	        get
	        {
	        	return this.selectedColor;
	        }
	        set
	        {
	        	// Leaving the empty state counts as a change even when the value is the same.
	        	// Setting the old colour again after SelectedEmpty therefore still repaints and
	        	// raises SelectedColorChanged, while setting the current colour when not empty
	        	// does nothing.
	        	if(this.selectedEmpty ||
	        		(this.selectedColor != value))
	        	{
	        		this.selectedEmpty = false;
	        		
	            	this.selectedColor = value;
		            this.Invalidate();
		            
		            this.OnSelectedColorChanged(EventArgs.Empty);
	        	}
	        }
	    }
	    
	    /// <summary>
		/// 未選択状態にします。
		/// </summary>
	    [Browsable(true)]
		[Category("RGBColorButton")]
		[DefaultValue(false)]
		[Description("未選択状態にします。")]
		public bool SelectedEmpty
		{
			get
			{
				return this.selectedEmpty;
			}
			set
			{
				// Only a real flip repaints and notifies. selectedColor is kept, so setting this
				// back to false shows the previous colour again.
				if(this.selectedEmpty != value)
				{
					this.selectedEmpty = value;
					
					this.Invalidate();
					
					this.OnSelectedColorChanged(EventArgs.Empty);
				}
			}
		}

		/// <summary>
		/// 自動サイズ変更動作の設定（オーバーライド）
		/// </summary>
		/// <remarks>
		/// 基本クラスにより自動設定がオンになっていると起動時に<br/>
		/// サイズが5x9（ドット）になってしまうことがある。<br/>
		/// つまり、デザイン時の初期サイズが5x9（ドット）になり、<br/>
		/// 以後ロードするたびにサイズ全0のコントロールまで作られる<br/>
		/// 困った動作が発生するため、ここで封じます。
		/// </remarks>
		public override bool AutoSize
		{
			get
			{
				// Always reports false and ignores writes, so the base Label never sizes itself to
				// its text.
				return false;
			}
			set
			{
			}
		}

		/// <summary>
		/// デフォルトサイズのプロパティ（継承メソッド）
		/// </summary>
		protected override Size DefaultSize
		{
			get
			{
				// 40x22 pixels, which leaves a 36x18 colour fill after OnPaint takes two pixels
				// off each side.
				Size value = new Size(40,22);
				
				GC.KeepAlive(this);
				
				return value;
			}
		}
		
		/// <summary>
		/// デフォルトのマージン（継承メソッド）
		/// </summary>
		protected override Padding DefaultMargin
		{
			get
			{
				Padding value = new Padding(0,0,0,0);
				
				GC.KeepAlive(this);
				
				return value;
			}
		}
		
		/// <summary>
		/// デフォルトのパディング（継承メソッド）
		/// </summary>
		protected override System.Windows.Forms.Padding	DefaultPadding
		{
			get
			{
				System.Windows.Forms.Padding value = new Padding(4,4,4,4);
				
				GC.KeepAlive(this);
				
				return value;
			}
		}
		#endregion
		
		#region 継承メソッド
		/// <summary>
		/// バックグラウンド描画を空にする（継承メソッド）
		/// </summary>
		/// <param name="e">描画イベント引数</param>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
			// Skipping the background erase works because OnPaint covers every pixel of the client
			// area with the outer border, an inner ring and the fill.
			return;
		}
		
		/// <summary>
		/// 色ボタンの描画
		/// </summary>
		/// <param name="e">描画イベント引数</param>
		protected override void OnPaint(PaintEventArgs e)
		{
			System.Drawing.Rectangle rect = this.ClientRectangle;
			
			// Enabled buttons get a raised 3D edge; disabled ones get only a flat border in the
			// system control colour.
			if(this.Enabled)
			{
				System.Windows.Forms.ControlPaint.DrawBorder3D(e.Graphics,rect,Border3DStyle.RaisedOuter);
			}
			else
			{
				System.Drawing.Color color = System.Drawing.SystemColors.Control;
				
				System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics,rect,color,ButtonBorderStyle.Solid);
			}
			
			// Shrink by one pixel on each side, so a 40x22 client area becomes 38x20; a ring in
			// the control colour is then drawn on that outline.
			rect.X = rect.X + 1;
			rect.Y = rect.Y + 1;
			rect.Width = rect.Width - 2;
			rect.Height = rect.Height - 2;
			
			System.Drawing.Color surfaceColor = System.Drawing.SystemColors.Control;
			
			System.Windows.Forms.ControlPaint.DrawBorder(e.Graphics,rect,surfaceColor,ButtonBorderStyle.Solid);
			
			// The second shrink, from 38x20 to 36x18, gives the area filled with the colour.
			rect.X = rect.X + 1;
			rect.Y = rect.Y + 1;
			rect.Width = rect.Width - 2;
			rect.Height = rect.Height - 2;
			
			if(this.selectedEmpty)
			{
				System.Drawing.Color empty = System.Drawing.SystemColors.Control;
				
				ControlPaint.FillRectangle(e.Graphics,rect,empty);
			}
			else
			{
				uint rgbColor = this.selectedColor;
				
				// A value of 0 is not drawn as a colour. It shows as white with a red diagonal
				// running from the bottom-left to the top-right corner.
				if(rgbColor == 0)
				{
					System.Drawing.Color baseColor = System.Drawing.Color.White;
					
					ControlPaint.FillRectangle(e.Graphics,rect,baseColor);
					
					System.Drawing.Pen flood = new System.Drawing.Pen(System.Drawing.Color.Red);
					
					e.Graphics.DrawLine(flood,rect.X,rect.Y + rect.Height - 1,rect.X + rect.Width - 1,rect.Y);
					
					flood.Dispose();
				}
				else
				{
					// Any other value is read as a 32-bit ARGB number, so the top byte is alpha;
					// 0xFFFF0000 paints opaque red.
					System.Drawing.Color baseColor = System.Drawing.Color.FromArgb((int)this.selectedColor);
					
					ControlPaint.FillRectangle(e.Graphics,rect,baseColor);
				}
			}
			
			GC.KeepAlive(this);
		}
		#endregion
		
		#region マウスイベントハンドラ
		/// <summary>
		/// マウスダウン
		/// </summary>
		/// <param name="e">マウスイベント引数</param>
		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			
			// Only the left button opens a palette. A new form is built on every press and set up
			// from this control's fields.
			if(e.Button == MouseButtons.Left)
			{
				DropDownFormRGBColorPalette form = new DropDownFormRGBColorPalette();
				
				form.RecentKey = this.recentKey;
				// While nothing is selected, the form's own SelectedColor is left untouched.
				if(!selectedEmpty)
				{
					form.SelectedColor = this.selectedColor;
				}
				form.EnabledZeroColor = this.enabledZeroColor;
				form.ZeroColor = this.zeroColor;
				form.ZeroColorText = this.zeroText;
				form.ShowNonZeroColor  = true;
				
				Rectangle   clientBounds = this.ClientRectangle;
				// The client rectangle is converted to screen coordinates for CalcBounds, because
				// the form is a separate window shown on the screen.
				Rectangle   screenBounds = this.RectangleToScreen(clientBounds);
				
				form.CalcBounds(screenBounds);
				
				// The form reports a pick through this handler, which goes through the
				// SelectedColor setter and so repaints and raises SelectedColorChanged.
				form.Selected += new DropDownFormRGBColorPaletteSelectedEventHandler(this.DropDownRGBColorPalette_Selected);
				
				// Show(this) makes the button the owner and returns at once; the choice arrives
				// later through the Selected callback.
				form.Show(this);
			}
		}
		#endregion

		#region プライベート関数
		/// <summary>
		/// SelectedColorChangedイベントを発生させます。<br/>
		/// オーバーライドするときはベースメソッドを呼んでください。
		/// </summary>
		/// <param name="e">イベント引数</param>
		protected virtual void OnSelectedColorChanged(EventArgs e)
		{
			// Both setters call this after Invalidate and after updating their fields, so handlers
			// see the new SelectedColor and SelectedEmpty.
			if(SelectedColorChanged != null)
			{
				SelectedColorChanged(this,e);
			}
		}

		/// <summary>
		/// ドロップダウンフォームの選択イベントハンドラ
		/// </summary>
		/// <param name="color"></param>
		private void DropDownRGBColorPalette_Selected(uint color)
		{
			this.SelectedColor = color;
		}
		#endregion
	}
}
