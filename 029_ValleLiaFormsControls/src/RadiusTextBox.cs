/*
 * A Panel that pairs a FlatComboBox choosing 半径 or 直径 with a ValueBox holding a double shown as
 * "{0} mm". The ValueBox stores the number as displayed. Radius, Diameter and IsDiameter read and
 * convert it by the combo's Selected index, where 1 means diameter. Switching the combo rescales
 * the stored number so it describes the same circle, and OnLayout keeps the value box filling the
 * width to the right of the combo. Several events are forwarded to the inner controls.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Drawing;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// RadiusTextBoxのデザイナーです。
	/// </summary>
	public class RadiusTextBoxDesigner : ControlDesigner
	{
		#region オーバーライド関数
		/// <summary>
		/// RadiusTextBoxクラスでは外形寸法（Diameter）が<br/>
		/// 半径と連動してしまうため、デザイン時には表示しないようにします。
		/// </summary>
		/// <param name="Properties"></param>
		protected override void  PostFilterProperties(IDictionary Properties)
		{
			Properties.Remove("Diameter");
			GC.KeepAlive(this);
		}
		#endregion
		
	}

	/// <summary>
	/// １行で円／円弧の半径を入力するテキストボックスです。<br/>
	/// </summary>
	[Designer(typeof(RadiusTextBoxDesigner))]
	public class RadiusTextBox : Panel
	{
		#region 変数定義
		/// <summary>
		/// テキストボックスと単位を選択肢とするフラットコンボボックス。<br/>
		/// 半径／直径の選択を行います。
		/// </summary>
		private	FlatComboBox    label;
		
		/// <summary>
		/// 半径／直径を入力するテキストボックス。
		/// </summary>
		private ValueBox		valueBox;

		/// <summary>
		/// テキストボックスと半径／直径の選択の間にいれる文字列。
		/// </summary>
		private string			headerLabel;
		#endregion

		#region 初期化関数
		/// <summary>
		/// 初期化。
		/// </summary>
		public RadiusTextBox()
		{
			this.headerLabel = "";
			
			this.SuspendLayout();
			// The combo sits at the left, 50 pixels wide, with item 0 as 半径 and item 1 as 直径.
			// Every conversion below treats index 1 as diameter.
			this.label = new FlatComboBox();
			
			this.label.Name = "Label";
			this.label.Size = new Size(50,22);
			this.label.Items.Add("半径");
			this.label.Items.Add("直径");
			this.label.Selected = 0;
			this.label.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Bottom;
			this.label.SelectedChanged += new EventHandler(Label_SelectedChanged);
			
			
			this.valueBox= new ValueBox();
			this.valueBox.Name = "TextBox";
			// The value box starts to the right of the 50-pixel combo; its width is recomputed in
			// OnLayout and LabelWidth.
			this.valueBox.Location = new Point(50,0);
			this.valueBox.Size = new Size(80,22);
			this.valueBox.FormatString = "{0} mm";
			this.valueBox.ValueType = ValueType.Double;
			this.valueBox.Text = "0";
			
			this.Controls.Add(this.valueBox);
			this.Controls.Add(this.label);
			
			this.ResumeLayout(false);
		}
		#endregion

		#region 基本プロパティ
		/// <summary>
		/// ラベル部分の幅を設定します。
		/// </summary>
		[DefaultValue(50)]
		[Browsable(true)]
		[Category("RadiusTextBox")]
		[Description("ラベル部分の幅を設定します")]
		[Localizable(true)]
		public int LabelWidth
		{
			get
			{
				int value = this.label.Width;
				
				GC.KeepAlive(this);
				
				return value;
			}
			set
			{
				// The value box moves to the new combo width and takes the rest, keeping the two
				// flush. For example, a width of 130 with a label of 60 gives a 70-pixel value
				// box.
				this.label.Width = value;
				this.valueBox.Left = this.label.Width;
				this.valueBox.Width = this.Width - this.valueBox.Left;
				
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// テキストボックスとラベル（単位）の間に入れる文字列を設定します。
		/// </summary>
		[Category("RadiusTextBox")]
		[Description("ラベルのヘッダー文字列を設定します")]
		[Localizable(true)]
		[DefaultValue("")]
		[Browsable(true)]
		public string HeaderLabel
		{
			get
			{
				return this.headerLabel;
			}
			set
			{
				if(this.headerLabel != value)
				{
					this.headerLabel = value;
					
					// Both items are rewritten with the header as a prefix, so the header text
					// appears before 半径 and 直径 in the combo.
					this.label.Items[0] = value + "半径";
					this.label.Items[1] = value + "直径";
					this.label.Invalidate();
				}
				
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// テキストボックス部分の文字列の書式を設定します。
		/// </summary>
		[Category("RadiusTextBox")]
		[Description("文字列の表示書式を設定します。")]
		[DefaultValue("{0} mm")]
		[Browsable(true)]
		[Localizable(true)]
		public string FormatString
		{
			get
			{
				string value = this.valueBox.FormatString;
				
				GC.KeepAlive(this);
				
				return value;
			}
			set
			{
				this.valueBox.FormatString = value;
				
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// テキストボックス部分をリードオンリーにします。
		/// </summary>
		[Category("RadiusTextBox")]
		[Description("読み取り専用")]
		[DefaultValue(false)]
		[Browsable(true)]
		public bool ReadOnly
		{
			get
			{
				bool value = this.valueBox.ReadOnly;
			
				GC.KeepAlive(this);
				
				return value;
			}
			set
			{
				this.valueBox.ReadOnly = value;
			
				GC.KeepAlive(this);
			}
		}
  
		/// <summary>
		/// テキストボックスに入力された円／円弧の半径を取得します。<br/>
		/// </summary>
		[Category("RadiusTextBox")]
		[Description("半径")]
		[DefaultValue(0.0)]
		[Browsable(true)]
		public double Radius
		{
			get
			{
				double value = this.valueBox.ValueDouble;
				
				// Index 1 means the box holds a diameter, so a shown 20 gives a radius of 10.
				if(this.label.Selected == 1)
				{
					value = value * 0.5;
				}
				
				GC.KeepAlive(this);
				
				return value;
			}
			set
			{
				// In diameter mode, a radius of 10 is stored and shown as 20.
				if(this.label.Selected == 1)
				{
					value = value * 2.0;
				}
			
				this.valueBox.ValueDouble = value;
				
				GC.KeepAlive(this);
			}
		}
		
		/// <summary>
		/// テキストボックスに入力された円／円弧の直径を取得します。<br/>
		/// </summary>
		[Category("RadiusTextBox")]
		[Description("直径")]
		[DefaultValue(0.0)]
		[Browsable(true)]
		public double Diameter
		{
			get
			{
				double value = this.valueBox.ValueDouble;
				
				// The reverse of Radius: in radius mode, a shown 10 reports a diameter of 20.
				if(this.label.Selected != 1)
				{
					value = value * 2.0;
				}
				
				GC.KeepAlive(this);
				
				return value;
			}
			set
			{
				if(this.label.Selected != 1)
				{
					value = value * 0.5;
				}
				
				this.valueBox.ValueDouble = value;
				
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 直径が設定されているかどうか
		/// </summary>
		[Description("読み取り専用")]
		[DefaultValue(false)]
		[Browsable(true)]
		[Category("RadiusTextBox")]
		public bool IsDiameter
		{
			get
			{
				// Only index 1 counts as diameter; any other index reads as radius.
				bool value = (this.label.Selected == 1);
			
				GC.KeepAlive(this);
				
				return value;
			}
			set
			{
				if(value)
				{
					this.label.Selected = 1;
				}
				else
				{
					this.label.Selected = 0;
				}
			
				GC.KeepAlive(this);
			}
		}
		
		/// <summary>
		/// コントロールのデフォルトサイズを取得します。
		/// </summary>
		protected override Size	DefaultSize
		{
			get
			{
				// 130x22, which is the 50-pixel combo plus the 80-pixel value box built in the
				// constructor.
				Size value = new Size(22 + 108,22);
			
				GC.KeepAlive(this);
				
				return value;
			}
		}
		
		/// <summary>
		/// デフォルトのマージンを取得します。
		/// </summary>
		protected override System.Windows.Forms.Padding	DefaultMargin
		{
			get
			{
				System.Windows.Forms.Padding value = new System.Windows.Forms.Padding(0);
			
				GC.KeepAlive(this);
				
				return value;
			}
		}
		#endregion

		#region レイアウトイベントハンドラ
		/// <summary>
		/// レイアウトイベントをハンドルします。
		/// </summary>
		/// <param name="eventargs">レイアウトイベント引数</param>
		protected override void OnLayout(LayoutEventArgs eventargs)
		{
			base.OnLayout(eventargs);
			
			// Keeps the value box running from its Left edge to the panel's right edge after every
			// layout pass.
			this.valueBox.Width = this.Width - this.valueBox.Left;
			
			GC.KeepAlive(this);
		}
		
		/// <summary>
		/// 選択状態を受け取ったときのイベント。<br/>
		/// テキストボックスにフォーカスを持ってきます。
		/// </summary>
		/// <param name="eventargs"></param>
		protected override void OnGotFocus(EventArgs eventargs)
		{
			base.OnGotFocus(eventargs);
			
			// Focus on the panel itself is passed on to the value box so that typing goes straight
			// into it.
			this.valueBox.Focus();
			
			GC.KeepAlive(this);
		}
		#endregion

		#region プライベート関数
		/// <summary>
		/// ラベル（単位）が変わったときのイベントハンドラ
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Label_SelectedChanged(object sender,EventArgs e)
		{
			double radius = this.valueBox.ValueDouble;
			
			// Converts the number after the unit changes so it still describes the same circle: 20
			// shown as a diameter becomes 10 when switched to radius, and 10 becomes 20 the other
			// way.
			if(this.label.Selected != 1)
			{
				radius = radius * 0.5;
			}
			else
			{
				radius = radius * 2.0;
			}
			
			this.valueBox.ValueDouble = radius;
			
			GC.KeepAlive(this);
		}
		#endregion
		
		#region ユーザー操作イベント
		/// <summary>
		/// Textプロパティの値がコントロールで変更されたときに発生するイベントです。
		/// </summary>
		[Description("Textプロパティの値がコントロールで変更されたときに発生するイベントです。")]
		[Browsable(true)]
		[Category("RadiusTextBox")]
		public new event EventHandler TextChanged
		{
			add
			{
				// "new" hides Panel.TextChanged, so subscribers get the inner ValueBox's
				// ValueChanged. Code that holds the control as a Control or Panel still reaches
				// the base event.
				this.valueBox.ValueChanged += value;
				
				GC.KeepAlive(this);
			}
			remove
			{
				this.valueBox.ValueChanged -= value;
				
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// コントロールがフォームのアクティブ コントロールでなくなったときに発生します。
		/// </summary>
		[Description("コントロールがフォームのアクティブ コントロールでなくなったときに発生するイベントです。")]
		[Browsable(true)]
		[Category("RadiusTextBox")]
		public new event EventHandler Leave
		{
			add
			{
				// Forwarded to the value box, so it fires when the inner box loses focus; the same
				// "new" hiding applies.
				this.valueBox.Leave += value;
				
				GC.KeepAlive(this);
			}
			remove
			{
				this.valueBox.Leave -= value;
				
				GC.KeepAlive(this);
			}
		}

		/// <summary>
		/// 半径／直径（左のボタン）をクリックしたときに発生するイベントです。
		/// </summary>
		[Description("半径・直径が切り替わったときに発生するイベントです。")]
		[Browsable(true)]
		[Category("RadiusTextBox")]
		public event EventHandler SelectedChanged
		{
			add
			{
				// Forwarded to the combo's SelectedChanged, which also carries the internal
				// Label_SelectedChanged handler.
				this.label.SelectedChanged += value;
				
				GC.KeepAlive(this);
			}
			remove
			{
				this.label.SelectedChanged -= value;
				
				GC.KeepAlive(this);
			}
		}
		#endregion
	}
}
