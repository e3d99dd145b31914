/*
 * SpreadsheetGear WorkbookView with a ReadOnly switch: while it is set, cell edits are cancelled
 * as they begin and shape selection changes are refused. Right-button presses never reach the base
 * view, and shape actions are ignored whether or not ReadOnly is set.
 */
using System.Windows.Forms;
using SpreadsheetGear.Windows.Forms;
using System.ComponentModel;

namespace ValleLia.Forms.Controls
{
	/// <summary>
	/// WorkbookView の概要の説明です。
	/// </summary>
	public class WorkbookView : SpreadsheetGear.Windows.Forms.WorkbookView
	{
		/// <summary>
		/// 読み込み専用か返します
		/// </summary>
		[
			DefaultValue(false),
			Category("WorkbookView"),
			Description("読み取り専用にするかどうか"),
			Browsable(true)
		]
		public bool ReadOnly
		{
			get{return readOnly ;}
			set{readOnly = value ;}
		}

		protected override void OnMouseDown( MouseEventArgs e )
		{
			if ( e.Button == MouseButtons.Right )
			{
				return;
			}
			base.OnMouseDown( e );
		}

		protected override void OnCellBeginEdit(CellBeginEditEventArgs e)
		{
			// Base runs first so attached handlers see the edit, and then the cancel overrides
			// whatever they set.
			base.OnCellBeginEdit ( e );
			if ( readOnly )
			{
				e.Cancel = true ;
			}
		}

		protected override void OnShapeAction(ShapeActionEventArgs e)
		{
			// do nothing
		}

		protected override void OnShapeSelectionChanging(ShapeSelectionChangingEventArgs e)
		{
			if ( readOnly )
			{
				e.Cancel = true ;
			}

		}

		bool readOnly ;
	}
}
