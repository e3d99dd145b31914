/*
 * Provides a settings panel for a text-creation command, letting the user choose whether to draw
 * an arrow, its edge mark, its width, length and diameter, a text decoration with its size, and a
 * length value. Values are loaded from and saved to application parameters under keys prefixed by
 * the command id. AcquireParameters must run before Arrow, UpdateParameters or the size drop-down
 * are used, because it creates the arrowData instance that they read and write. The size drop-down
 * is shown non-modally, and its values come back into arrowData only when it closes. Check-box
 * changes are reported to the owner through PanelChanged.
 */
namespace ValleLia.Commands
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using ValleLia.Tools;
	using ValleLia.Math;
	using static ValleLia.Primitives.Text;
	using ValleLia.Drawing;
	using ValleLia.Forms;
	using ValleLia.Forms.Controls;
	using Application = ValleLia.Application;
	using ComboBox = ValleLia.Forms.Controls.ComboBox;
	using RadioButton = ValleLia.Forms.Controls.RadioButton;
	using MessageBox = ValleLia.Application.MessageBox;
	using ValueType = ValleLia.Forms.Controls.ValueType;
	using ControlPaint = ValleLia.Forms.ControlPaint;
	using Rectangle = System.Drawing.Rectangle;

	/// <summary>
	/// Arrow定義を制御する
	/// </summary>
	public class CalcTextCreatePanelArrow : UserControl , ICommandChildPanel
	{
		#region Windows フォーム デザイナ生成コード
		private System.Windows.Forms.CheckBox checkBoxCreateLine;
		private FlatButton buttonArrowSize;
		private EdgeMarkComboBox edgeMarkComboBox1;
		private ComboBoxWithHeadline comboBoxDecoration;
		private TextBoxWithHeadline textBoxWithHeadlineDecorationSize;
		private TextBoxWithHeadline textBoxWithHeadlineLength;
		private System.ComponentModel.Container components;

		/// <summary>
		/// The id becomes the prefix of every parameter key this panel reads and writes.
		/// </summary>
		public CalcTextCreatePanelArrow( string id )
		{
			// If setup fails, the base control is disposed before the exception is rethrown, so
			// the controls already created are released.
			try
			{
				// この呼び出しは、windows.Forms フォーム デザイナで必要です。
				InitializeComponent();
				
				Application.DpiHelper.SetupDefaultFont( this );
				this.cmdID = id;
				this.Text = "引出し線と装飾";
				Application.ToolTip.Set( this.buttonArrowSize , "TextCreatePanelArrow.buttonArrowSize" , 2 );
			}
			catch
			{
				base.Dispose( true );
				throw;
			}
		}

		/// <summary>
		/// 使用されているリソースに後処理を実行します。
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// The container is released only for an explicit dispose, and only if the designer
			// created it.
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region コンポーネント デザイナ生成コード 
		/// <summary>
		/// デザイナ サポートに必要なメソッドです。このメソッドの内容を
		/// コード エディタで変更しないでください。
		/// </summary>
		private void InitializeComponent()
		{
			#region コンポーネント デザイナ生成コード 
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( CalcTextCreatePanelArrow ) );
			this.checkBoxCreateLine = new System.Windows.Forms.CheckBox();
			this.buttonArrowSize = new FlatButton();
			this.edgeMarkComboBox1 = new EdgeMarkComboBox();
			this.comboBoxDecoration = new ComboBoxWithHeadline();
			this.textBoxWithHeadlineDecorationSize = new TextBoxWithHeadline();
			this.textBoxWithHeadlineLength = new TextBoxWithHeadline();
			this.SuspendLayout();
			// 
			// checkBoxCreateLine
			// 
			this.checkBoxCreateLine.Checked =true;
			this.checkBoxCreateLine.CheckState =CheckState.Checked;
			resources.ApplyResources( this.checkBoxCreateLine,"checkBoxCreateLine");
			this.checkBoxCreateLine.Name = "checkBoxCreateLine";
			this.checkBoxCreateLine.UseVisualStyleBackColor =true;
			this.checkBoxCreateLine.CheckedChanged += this.checkBoxCreateLine_CheckedChanged;
			// 
			// buttonArrowSize
			// 
			resources.ApplyResources( this.buttonArrowSize,"buttonArrowSize");
			this.buttonArrowSize.DropDownButton =true;
			this.buttonArrowSize.Name = "buttonArrowSize";
			this.buttonArrowSize.ShowText =false;
			this.buttonArrowSize.ButtonClick += this.buttonArrowSize_Click;
			// 
			// edgeMarkComboBox1
			// 
			resources.ApplyResources( this.edgeMarkComboBox1,"edgeMarkComboBox1");
			this.edgeMarkComboBox1.Name = "edgeMarkComboBox1";
			this.edgeMarkComboBox1.Reverse =false;
			this.edgeMarkComboBox1.SelectedEdgeMarkName = "";
			// 
			// comboBoxDecoration
			// 
			this.comboBoxDecoration.DropDownStyle =ComboBoxStyle.DropDownList;
			resources.ApplyResources( this.comboBoxDecoration,"comboBoxDecoration");
			this.comboBoxDecoration.Name = "comboBoxDecoration";
			this.comboBoxDecoration.ValueType =ValueType.Divergence;
			this.comboBoxDecoration.SelectedIndexChanged += this.comboBoxDecoration_SelectedIndexChanged;
			// 
			// textBoxWithHeadlineDecorationSize
			// 
			resources.ApplyResources( this.textBoxWithHeadlineDecorationSize,"textBoxWithHeadlineDecorationSize");
			this.textBoxWithHeadlineDecorationSize.Name = "textBoxWithHeadlineDecorationSize";
			this.textBoxWithHeadlineDecorationSize.ValueType =ValueType.Divergence;
			// 
			// textBoxWithHeadlineLength
			// 
			resources.ApplyResources( this.textBoxWithHeadlineLength,"textBoxWithHeadlineLength");
			this.textBoxWithHeadlineLength.Name = "textBoxWithHeadlineLength";
			this.textBoxWithHeadlineLength.ValueType =ValueType.Divergence;
			this.textBoxWithHeadlineLength.TextChanged += this.textBoxWithHeadlineLength_TextChanged;
			// 
			// CalcTextCreatePanelArrow
			// 
			resources.ApplyResources( this,"$this");
			this.AutoScaleMode =AutoScaleMode.Dpi;
			this.Controls.Add( textBoxWithHeadlineLength );
			this.Controls.Add( textBoxWithHeadlineDecorationSize );
			this.Controls.Add( comboBoxDecoration );
			this.Controls.Add( buttonArrowSize );
			this.Controls.Add( edgeMarkComboBox1 );
			this.Controls.Add( checkBoxCreateLine );
			this.Name = "CalcTextCreatePanelArrow";
			this.ResumeLayout( false );
			#endregion コンポーネント デザイナ生成コード 
		}
		#endregion コンポーネント デザイナ生成コード 

		#endregion Windows フォーム デザイナ生成コード
		
		#region 属性
		
		/// <summary>
		/// Key prefix taken from the constructor, for example "X" gives keys such as
		/// "X.PanelArrow.Length".
		/// </summary>
		string	cmdID;
		
		public event EventHandler PanelChanged;
		public event EventHandler ArrowChanged;
		
		/// <summary>
		/// Holds the arrow width, length and diameter between the drop-down and the parameter
		/// store. It stays null until AcquireParameters runs.
		/// </summary>
		TextCreatePanelArrow.ArrowData	arrowData;
		/// <summary>
		/// The currently open size drop-down, or null once it has closed.
		/// </summary>
		TextCreatePanelArrowDropDown	dlg;
		
		#region DecorationSelectIndex
		/// <summary>
		/// Raw index into the decoration combo box. Setting it raises SelectedIndexChanged, which
		/// updates whether the size box is enabled.
		/// </summary>
		public int DecorationSelectIndex
		{
			get
			{
				return comboBoxDecoration.SelectedIndex;
			}
			set
			{
				comboBoxDecoration.SelectedIndex = value;
			}
		}
		#endregion DecorationSelectIndex
		
		#region Arrow
		/// <summary>
		/// Arrowの設定を返す
		/// </summary>
		public TextCreatePanelArrow.ArrowData Arrow
		{
			// IsArrow and ArrowType are refreshed from the controls on every read, and IsPolyline
			// is always reported as false. The size values are returned as the drop-down last left
			// them.
			get
			{
				arrowData.IsArrow       = IsArrow;
				arrowData.IsPolyline    = false;
				arrowData.ArrowType     = ArrowType;
				return arrowData;
			}
			set
			{
				// A clone is stored instead of the passed object. Its flag and type are pushed
				// into the check box and the edge-mark combo.
				TextCreatePanelArrow.ArrowData t = value.Clone();
				IsArrow = t.IsArrow;
				ArrowType = t.ArrowType;
				arrowData = t;
			}
		}
		
		#region Decoration
		/// <summary>
		/// Decoration種別
		/// </summary>
		public DecorationType Decoration
		{
			get
			{
				ValueList v;
				// Maps the combo index to a value through the "TextDecoration" value list. Without
				// that list, the getter returns None.
				v = Application.ValueLists["TextDecoration"];
				if( v != null )
				{
					return StringConvert.ToEnum<DecorationType>( v.get_ValueOfIndex( comboBoxDecoration.SelectedIndex ) );
				}
				return DecorationType.None;
			}
			set
			{
				ValueList v;
				v = Application.ValueLists["TextDecoration"];
				if( v != null )
				{
					// The enum is converted back to a combo index by its string form. Nothing
					// changes if the value list is missing.
					comboBoxDecoration.SelectedIndex = v.get_IndexOfValue( value.ToString() );
				}
			}
		}
		#endregion Decoration
		
		#region DecorationSize
		/// <summary>
		/// Decorationのサイズ
		/// </summary>
		public double DecorationSize
		{
			get
			{
				return textBoxWithHeadlineDecorationSize.ValueDouble;
			}
			set
			{
				textBoxWithHeadlineDecorationSize.ValueDouble = value;
			}
		}
		#endregion DecorationSize
		
		#region ArrowType
		/// <summary>
		/// 矢印の種別
		/// </summary>
		public EdgeMark.Type ArrowType
		{
			get
			{
				// The edge-mark combo stores its selection as a name, so the enum is parsed from
				// that string.
				return StringConvert.ToEnum<EdgeMark.Type>(edgeMarkComboBox1.SelectedEdgeMarkName);
			}
			set
			{
				edgeMarkComboBox1.SelectedEdgeMarkName = value.ToString();
			}
		}
		#endregion ArrowType
		
		#region IsArrow
		/// <summary>
		/// Arrowを作成するかどうか
		/// </summary>
		public bool IsArrow
		{
			get
			{
				return checkBoxCreateLine.Checked;
			}
			set
			{
				checkBoxCreateLine.Checked = value;
			}
		}
		#endregion IsArrow

		#region Length
		/// <summary>
		/// Arrow の長さプロパティ
		/// </summary>
		public double Length
		{
			get
			{
				return textBoxWithHeadlineLength.ValueDouble;
			}
			set
			{
				textBoxWithHeadlineLength.ValueDouble = value;
			}
		}
		#endregion Length
		#endregion Arrow
		#endregion 属性
		
		#region メソッド
		#region AcquireParameters
		/// <summary>
		/// ユーザパラメータからコントロールを初期化
		/// </summary>
		public virtual void AcquireParameters()
		{
			ValueList v;
			v = Application.ValueLists["TextDecoration"];
			if( v != null )
			{
				// Names must be loaded before Decoration is assigned below, or the index computed
				// from the value list would point at an empty combo.
				comboBoxDecoration.Items.AddRange( v.GetNameArray() );
			}
			Decoration			= Application.Parameters.GetEnum<DecorationType>( this.cmdID + ".PanelArrow.Decoration" , DecorationType.None );
			// Defaults when no parameter is stored: decoration None, size 10, arrow on, type
			// Arrow, width 2, length 3, diameter 1.5, length 15.
			DecorationSize		= Application.Parameters.GetDouble( this.cmdID + ".PanelArrow.DecorationSize" , 10 );
			IsArrow				= Application.Parameters.GetBoolean( this.cmdID + ".PanelArrow.IsArrow" , true );
			ArrowType			= Application.Parameters.GetEnum<EdgeMark.Type>( this.cmdID + ".PanelArrow.ArrowType" , EdgeMark.Type.Arrow );
			// A new instance is created here, so earlier drop-down edits that were not saved are
			// dropped.
			arrowData = new TextCreatePanelArrow.ArrowData();
			arrowData.ArrowWidth		= Application.Parameters.GetDouble( this.cmdID + ".PanelArrow.ArrowWidth" , 2 );
			arrowData.ArrowLength		= Application.Parameters.GetDouble( this.cmdID + ".PanelArrow.ArrowLength" , 3 );
			arrowData.ArrowDiameter		= Application.Parameters.GetDouble( this.cmdID + ".PanelArrow.ArrowDiameter" , 1.5 );

			Length						= Application.Parameters.GetDouble( this.cmdID + ".PanelArrow.Length" , 15 );
			
			// Setting IsArrow to the check box's current state raises no CheckedChanged, so the
			// handler is called directly to sync enablement and notify the owner.
			checkBoxCreateLine_CheckedChanged( null , null );
		}
		#endregion AcquireParameters
		
		#region UpdateParameters
		/// <summary>
		/// パラメータをユーザパラメータへ反映
		/// </summary>
		public virtual void UpdateParameters()
		{
			// Writes back every value loaded in AcquireParameters under the same keys. The arrow
			// sizes come from arrowData rather than from a control.
			Application.Parameters.SetValue<DecorationType>( this.cmdID + ".PanelArrow.Decoration" , this.Decoration );
			Application.Parameters.set_Boolean( this.cmdID + ".PanelArrow.IsArrow" , this.IsArrow );
			Application.Parameters.SetValue<EdgeMark.Type>( this.cmdID + ".PanelArrow.ArrowType" , this.ArrowType );
			Application.Parameters.set_Double( this.cmdID + ".PanelArrow.ArrowWidth" , this.arrowData.ArrowWidth );
			Application.Parameters.set_Double( this.cmdID + ".PanelArrow.ArrowLength" , this.arrowData.ArrowLength );
			Application.Parameters.set_Double( this.cmdID + ".PanelArrow.ArrowDiameter" , this.arrowData.ArrowDiameter );
			Application.Parameters.set_Double( this.cmdID + ".PanelArrow.DecorationSize" , this.DecorationSize );
			
			Application.Parameters.set_Double( this.cmdID + ".PanelArrow.Length" , Length );
		}
		#endregion UpdateParameters
		
		#region buttonArrowSize_Click
		/// <summary>
		/// Arrow形状ドロップダウンを表示する
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void buttonArrowSize_Click( object sender, EventArgs e )
		{
			// A fresh drop-down is built on each click and seeded with the current sizes and arrow
			// type.
			dlg = new TextCreatePanelArrowDropDown();
			dlg.DropDownClosed += OnDropDownClosed;
			Size size				= dlg.Size;
			Rectangle bounds		= this.buttonArrowSize.Bounds;
			// The button's bounds are relative to this panel, so they are converted to screen
			// coordinates before the drop-down is placed beside them.
			Rectangle	dropDwon	= ControlPaint.GetDropDownBounds( this.RectangleToScreen( bounds ) , size );
			dlg.Bounds				= dropDwon;

			dlg.ArrowWidth		= arrowData.ArrowWidth;
			dlg.ArrowLength		= arrowData.ArrowLength;
			dlg.ArrowDiameter	= arrowData.ArrowDiameter;
			dlg.ArrowType		= ArrowType;
					
			// Show is non-modal, so control returns at once and the values are collected in
			// OnDropDownClosed.
			dlg.Show( this );
		}
		#endregion buttonArrowSize_Click
		
		#region OnDropDownClosed
		/// <summary>
		/// ドロップダウンが閉じられたら
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void OnDropDownClosed( object sender, EventArgs e )
		{
			// Only width, length and diameter are copied back. The arrow type stays governed by
			// the edge-mark combo.
			TextCreatePanelArrowDropDown dropDown	= dlg as TextCreatePanelArrowDropDown;
			if( dropDown != null )
			{
				// ドロップダウンの値を収得
				arrowData.ArrowWidth		= dropDown.ArrowWidth;
				arrowData.ArrowLength		= dlg.ArrowLength;
				arrowData.ArrowDiameter		= dlg.ArrowDiameter;
			}
			// Clearing the reference lets the next click start with a new drop-down.
			dlg = null;
		}
		#endregion OnDropDownClosed
		
		#region checkBoxCreateLine_CheckedChanged
		/// <summary>
		/// Arrow作成に関するチェックボックスが変更されたら
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void checkBoxCreateLine_CheckedChanged( object sender, EventArgs e )
		{
			// The edge mark, the size button and the length box are tied to the check box. The
			// decoration controls are left as they are.
			bool isArrow = checkBoxCreateLine.Checked;
			edgeMarkComboBox1.Enabled = isArrow;
			this.buttonArrowSize.Enabled = isArrow;
			this.textBoxWithHeadlineLength.Enabled = isArrow;
			
			// 親パネルに通知
			OnPanelChanged( null , null );
		}
		#endregion checkBoxCreateLine_CheckedChanged
		
		#region comboBoxDecoration_SelectedIndexChanged
		/// <summary>
		/// 装飾文字の選択が変更されたら
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void comboBoxDecoration_SelectedIndexChanged( object sender, EventArgs e )
		{
			// The size box is enabled only for the straight leader decoration, as in TextCreatePanelArrow.
			bool e1 = Decoration==DecorationType.Straight ? true : false ;
			// Decoration is re-read through the value list, so any other selection, or a missing
			// list, disables the box.
			this.textBoxWithHeadlineDecorationSize.Enabled		= e1;
		}
		#endregion comboBoxDecoration_SelectedIndexChanged

		#region OnPanelChanged
		/// <summary>
		/// パネルの内容が変更されたことを通知する
		/// </summary>
		protected void OnPanelChanged( object sender, EventArgs e )
		{
			// The delegate is copied to a local first, so a handler removed between the null check
			// and the call cannot cause a null invocation.
			EventHandler handler = PanelChanged;
			if( handler != null )
			{
				handler( sender , e );
			}
		}
		#endregion OnPanelChanged

		#region OnArrowChanged
		/// <summary>
		/// 矢印が変更されたことを通知する
		/// </summary>
		protected void OnArrowChanged( object sender, EventArgs e )
		{
			// Same copy-then-invoke pattern as OnPanelChanged, raising ArrowChanged.
			EventHandler handler = ArrowChanged;
			if( handler != null )
			{
				handler( sender , e );
			}
		}
		#endregion OnArrowChanged
		
		#region arrowComboBox_SelectedChanged
		/// <summary>
		/// 矢印コンボボックスが変更されたら
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void arrowComboBox_SelectedChanged( object sender, EventArgs e )
		{
			// Forwards the selection change as ArrowChanged with a null sender and null arguments.
			OnArrowChanged( null , null );
		}
		#endregion arrowComboBox_SelectedChanged
		
		#region textBoxWithHeadlineLength_TextChanged
		/// <summary>
		/// 長さの入力内容が変更されたら
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		void textBoxWithHeadlineLength_TextChanged( object sender, EventArgs e )
		{
		}
		#endregion textBoxWithHeadlineLength_TextChanged
		#endregion メソッド
	}
}
