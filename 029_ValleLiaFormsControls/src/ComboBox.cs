/*
 * Lets the ValueBox control stand in for a standard combo box. The constructor selects the
 * ComboBox style with BoxOnly. The usual ComboBox properties DropDownHeight, DropDownStyle and
 * FormattingEnabled are mapped onto ValueBox members or stubbed. Text and Value work together
 * through designModeText: a Text assignment made in design mode blocks later Value assignments,
 * and Text always reads as empty in design mode.
 */
using DesignerAttribute = System.ComponentModel.DesignerAttribute;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// コンボボックス
	/// </summary>
	[Designer(typeof(ComboBoxDesigner))]
	public class ComboBox : ValueBox
	{

		/// <summary>
		/// デザインモードのテキスト
		/// </summary>
		private bool designModeText;

		/// <summary>
		/// コンストラクタ
		/// </summary>
		public ComboBox()
		{
			// If setting the style throws, the control is disposed before the exception is
			// rethrown.
			try
			{
				Style = ValueBoxStyle.ComboBox;
				BoxOnly = true;
			}
			catch
			{
				Dispose();
				throw;
			}
		}

		#region プロパティ

		/// <summary>
		/// Text
		/// </summary>
		[System.ComponentModel.Category( "4.値" )]
		[System.ComponentModel.Browsable( true )]
		[System.ComponentModel.DefaultValue( "" )]
		[System.ComponentModel.Description( "値を取得、設定します。" )]
		[System.ComponentModel.Localizable( true )]
		public new string Value
		{
			get { return base.Value; }
			set
			{
				// designModeText reflects only the most recent Text assignment. After the designer
				// sets Text, Value writes are dropped until Text is set again outside design mode.
				if( !( designModeText ) )
					base.Value = value;
			}
		}

		/// <summary>
		/// Text
		/// </summary>
		[System.ComponentModel.Category( "4.値" )]
		[System.ComponentModel.Browsable( true )]
		[System.ComponentModel.DefaultValue( "" )]
		[System.ComponentModel.Description( "値を取得、設定します。" )]
		[System.ComponentModel.Localizable( true )]
		public override string Text
		{
			get
			{
				if( DesignMode )
					return "";
				else
					return base.Text;
			}
			set
			{
				// Recorded before forwarding, so the Value setter can tell whether the last Text
				// came from the designer.
				designModeText = DesignMode;
				base.Text = value;
			}
		}

		/// <summary>
		/// DropDownHeightはDropDownMaximumHeightを参照すること
		/// </summary>
		[System.ComponentModel.Category( "X.使用禁止" )]
		[System.ComponentModel.Browsable( true )]
		[System.ComponentModel.DefaultValue( 300 )]
		[System.ComponentModel.Description( "DropDownMaximumHeightを使用してください" )]
		public int DropDownHeight
		{
			// Reads and writes go straight to DropDownMaximumHeight, so both names always hold the
			// same number.
			get { return DropDownMaximumHeight; }
			set { DropDownMaximumHeight = value; }
		}

		/// <summary>
		/// DropDownStyleはStyleを参照すること
		/// </summary>
		[System.ComponentModel.Category( "X.使用禁止" )]
		[System.ComponentModel.Browsable( true )]
		[System.ComponentModel.DefaultValue( System.Windows.Forms.ComboBoxStyle.DropDown )]
		[System.ComponentModel.Description( "Styleを使用してください" )]
		public System.Windows.Forms.ComboBoxStyle DropDownStyle
		{
			get
			{
				System.Windows.Forms.ComboBoxStyle style;
				// Only ListComboBox reports DropDownList; every other ValueBoxStyle reads back as
				// DropDown.
				if( Style != ValueBoxStyle.ListComboBox )
					style = System.Windows.Forms.ComboBoxStyle.DropDown;
				else
					style = System.Windows.Forms.ComboBoxStyle.DropDownList;
				return style;
			}
			set
			{
				// Any value other than DropDown, including Simple, becomes ListComboBox.
				if( value == System.Windows.Forms.ComboBoxStyle.DropDown )
					Style = ValueBoxStyle.ComboBox;
				else
					Style = ValueBoxStyle.ListComboBox;
			}
		}

		/// <summary>
		/// FormattingEnabled
		/// </summary>
		[System.ComponentModel.Browsable( true )]
		[System.ComponentModel.DefaultValue( false )]
		[System.ComponentModel.Category( "X.使用禁止" )]
		[System.ComponentModel.Description( "ビルドを通すためにだけにあります。" )]
		public bool FormattingEnabled
		{
			// Always returns false, and the setter discards whatever is assigned.
			get { return false; }
			set {; }
		}
		#endregion
	}
}
