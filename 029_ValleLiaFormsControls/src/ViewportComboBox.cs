/*
 * Combo box that shows one item from a Layout array given through SetItems. In LayoutMode the
 * items are layouts; otherwise they are the viewports of every layout. The SelectedID setter
 * checks the value against the current items and falls back to a default, and each change repaints
 * and raises SelectedChanged. The drop-down opens a DropDownFormLayoutTree over the box, and its
 * Selected event feeds back through SelectedID. Next and previous step through the items in a
 * fixed order, and OnDrawItem paints the selected item's name or title. The setter ignores values
 * until SetItems has supplied layouts.
 */
using static ValleLia.Tools.DocumentInformation;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
namespace ValleLia.Forms.Controls
{
	[Designer(typeof(ViewportComboBoxDesigner))]
	public class ViewportComboBox:ValueBox
	{
		public ViewportComboBox()
		{
			Style = ValueBoxStyle.ListComboBox;
			LayoutMode = false;
			// No layouts are set yet, so this assignment returns at once and _selectedID stays 0.
			SelectedID = 0;
		}
		#region Event
		/// <summary>
		/// ユーザーが選択を変更したときに発生します。
		/// </summary>
		[
			Browsable( true ),
			Category( "4.値" ),
			Description( "選択が変更された時に発生します。" ),
		]
		public event EventHandler SelectedChanged;
		#endregion
		#region Property
		/// <summary>
		/// レイアウトを選択するコンボボックスなら真。
		/// </summary>
		[
			Browsable( true ),
			Category( "2.スタイル" ),
			Description( "レイアウトを選択するコンボボックスになります。" ),
			DefaultValue( false ),
		]
		public bool LayoutMode
		{
			get
			{
				return layoutMode;
			}
			set
			{
				layoutMode = value;
			}
		}
		/// <summary>
		/// 選択されたビューポートのIDを取得・設定します。
		/// </summary>
		public uint SelectedID
		{
			set
			{
				// With no items, the value is dropped and no event is raised.
				if ( layouts == null || layouts.Length <= 0 )
				{
					return;
				}
				// A matching ID is stored, repainted and reported, even when it equals the current
				// one.
				if ( LayoutMode )
				{
					foreach ( Layout layout in layouts )
					{
						if ( layout.ID == value )
						{
							_selectedID = value;
							this.Refresh();
							OnSelectedChanged( EventArgs.Empty );
							return;
						}
					}
				}
				else
				{
					foreach ( Layout layout in layouts )
					{
						Viewport[] viewports = layout.Viewports;
						foreach ( Viewport viewport in viewports )
						{
							if ( viewport.ID == value )
							{
								_selectedID = value;
								this.Refresh();
								OnSelectedChanged( EventArgs.Empty );
								return;
							}
						}
					}
				}
				// If nothing matches, LayoutMode falls back to the first layout. Viewport mode
				// falls back to the last viewport of the first layout that has any. With A{1,2}
				// and B{3}, a value of 9 selects 2; if every layout is empty, nothing changes.
				if ( LayoutMode )
				{
					if ( layouts.Length > 0 )
					{
						_selectedID = layouts[ 0 ].ID;
						this.Refresh();
						OnSelectedChanged( EventArgs.Empty );
					}
				}
				else
				{
					foreach ( Layout layout in layouts )
					{
						int lastIndex = layout.Viewports.Length - 1;
						if ( lastIndex >= 0 )
						{
							Viewport viewport = layout.Viewports[ lastIndex ];
							_selectedID = viewport.ID;
							this.Refresh();
							OnSelectedChanged( EventArgs.Empty );
							break;
						}
					}
				}
			}
			get
			{
				return _selectedID;
			}
		}
		uint _selectedID;
		/// <summary>
		/// 選択されたビューポートの親レイアウトのIDを取得します。
		/// </summary>
		public uint ParentLayoutID
		{
			get
			{
				// In LayoutMode the selected ID is a layout ID itself.
				if ( this.LayoutMode )
				{
					return SelectedID;
				}
				if ( layouts == null )
				{
					return 0;
				}
				// Finds the layout that owns the selected viewport; returns 0 when there are no
				// layouts or no layout owns it.
				foreach ( Layout layout in layouts )
				{
					foreach ( Viewport viewport in layout.Viewports )
					{
						if ( viewport.ID == SelectedID )
						{
							return layout.ID;
						}
					}
				}
				return 0;
			}
		}
		#endregion
		#region Method
		/// <summary>
		/// メニュー表示時に呼ばれます。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDropDown( EventArgs e )
		{
			if ( layouts == null || layouts.Length <= 0 )
			{
				return;
			}
			// A new form is built on each drop-down, expanded and preset to the current ID.
			DropDownFormLayoutTree frm = new DropDownFormLayoutTree( LayoutMode, layouts );
			frm.ExpandAll();
			frm.SetSelectedNode( SelectedID );
			// Gives CalcBounds the box rectangle in screen coordinates.
			Rectangle b = this.RectangleToScreen( base.BoxBounds );
			frm.CalcBounds( b );
			// The chosen ID goes through DropDown_Selected to the SelectedID setter, so it is
			// checked like any other assignment.
			frm.Selected += new DropDownFormLayoutTreeSelectedEventHandler( DropDown_Selected );
			frm.Show( this );
		}
		/// <summary>
		/// 次のアイテムを選択されたときに呼ばれます。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnNextItem( EventArgs e )
		{
			if ( layouts == null || layouts.Length <= 0 )
			{
				return;
			}
			// passedCurrent marks that the current item has been passed, so the item after it is chosen;
			// when the current item is last or absent, nothing changes.
			bool passedCurrent = false;
			// Layout mode steps in array order and does nothing from the last layout.
			if ( LayoutMode )
			{
				Layout[] array = layouts;
				foreach ( Layout layout in array )
				{
					if ( layout.ID == SelectedID )
					{
						passedCurrent = true;
						continue;
					}
					if ( passedCurrent )
					{
						_selectedID = layout.ID;
						this.Refresh();
						OnSelectedChanged( EventArgs.Empty );
						break;
					}
				}
				return;
			}
			Layout[] allLayouts = layouts;
			foreach ( Layout layout2 in allLayouts )
			{
				Viewport[] viewports = layout2.Viewports;
				// Layouts are walked first to last, but each layout's viewports last to first;
				// next is the following item in that order. With A{1,2} and B{3} the order is
				// 2,1,3: from 2 it goes to 1, from 1 to 3, and from 3 nothing happens.
				for ( int viewportIndex = viewports.Length - 1; viewportIndex >= 0; viewportIndex-- )
				{
					Viewport viewport = viewports[ viewportIndex ];
					if ( viewport.ID == SelectedID )
					{
						passedCurrent = true;
					}
					else if ( passedCurrent )
					{
						_selectedID = viewport.ID;
						this.Refresh();
						OnSelectedChanged( EventArgs.Empty );
						return;
					}
				}
			}
		}
		/// <summary>
		/// 前のアイテムを選択されたときに呼ばれます。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnPrevItem( EventArgs e )
		{
			if ( layouts == null || layouts.Length <= 0 )
			{
				return;
			}
			if ( LayoutMode )
			{
				// layout trails one step behind the scan. The first layout leaves it null and
				// nothing changes; an ID not found lets it end on the last layout, which is then
				// selected.
				Layout layout = null;
				Layout[] array = layouts;
				foreach ( Layout layout2 in array )
				{
					if ( layout2.ID == SelectedID )
					{
						break;
					}
					layout = layout2;
				}
				if ( layout != null )
				{
					_selectedID = layout.ID;
					this.Refresh();
					OnSelectedChanged( EventArgs.Empty );
				}
				return;
			}
			// Same order as OnNextItem, with viewport2 holding the item visited just before. With
			// order 2,1,3: from 3 it goes to 1, and from 2 nothing happens. An ID not found
			// selects the final item in the order.
			Viewport viewport2 = null;
			bool found = false;
			Layout[] allLayouts = layouts;
			foreach ( Layout layout3 in allLayouts )
			{
				Viewport[] viewports = layout3.Viewports;
				for ( int viewportIndex = viewports.Length - 1; viewportIndex >= 0; viewportIndex-- )
				{
					Viewport viewport = viewports[ viewportIndex ];
					if ( viewport.ID == SelectedID )
					{
						found = true;
						break;
					}
					viewport2 = viewport;
				}
				if ( found )
				{
					break;
				}
			}
			if ( viewport2 != null )
			{
				_selectedID = viewport2.ID;
				this.Refresh();
				OnSelectedChanged( EventArgs.Empty );
			}
		}
		/// <summary>
		/// アイテムを描画する時に呼ばれます。
		/// </summary>
		/// <param name="e"></param>
		protected override void OnDrawItem( DrawItemEventArgs e )
		{
			Graphics g = e.Graphics;
			Color backColor = e.BackColor;
			Color foreColor = e.ForeColor;
			Rectangle bounds = e.Bounds;
			// The background is filled before the empty check, so an empty box is still cleared.
			ControlPaint.FillRectangle( g, bounds, backColor );
			if ( layouts == null || layouts.Length <= 0 )
			{
				return;
			}
			string text = string.Empty;
			if ( LayoutMode )
			{
				Layout[] array = layouts;
				// The loops do not stop at a match, so with duplicate IDs the last one wins; no
				// match leaves the text empty.
				foreach ( Layout layout in array )
				{
					if ( layout.ID == SelectedID )
					{
						text = layout.Name;
					}
				}
			}
			else
			{
				Layout[] allLayouts = layouts;
				foreach ( Layout layout2 in allLayouts )
				{
					Viewport[] viewports = layout2.Viewports;
					foreach ( Viewport viewport in viewports )
					{
						if ( viewport.ID == SelectedID )
						{
							text = viewport.Title;
						}
					}
				}
			}
			ControlPaint.DrawTextItem( g, text, e.Font, e.Bounds, foreColor );
			if ( (e.State & DrawItemState.Focus) != 0 )
			{
				e.DrawFocusRectangle();
			}
		}
		/// <summary>
		/// 選択が変更された時に発生します。
		/// </summary>
		/// <param name="e"></param>
		protected virtual void OnSelectedChanged( EventArgs e )
		{
			if ( this.SelectedChanged != null )
			{
				this.SelectedChanged( this, e );
			}
		}
		/// <summary>
		/// ドロップダウンで選択された時に発生します。
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="id"></param>
		private void DropDown_Selected( object sender, uint id )
		{
			// Routed through the setter, so the fallback rules apply to drop-down picks too.
			SelectedID = id;
		}
		/// <summary>
		/// 一覧となるアイテムを設定します。
		/// </summary>
		public void SetItems( ValleLia.Tools.DocumentInformation.Layout[] layouts )
		{
			// Only the reference is stored; the current SelectedID is neither rechecked nor
			// repainted until it is assigned again.
			this.layouts = layouts;
		}
		#endregion
		#region Member
		bool layoutMode;
		ValleLia.Tools.DocumentInformation.Layout[] layouts;
		#endregion
	}
}
