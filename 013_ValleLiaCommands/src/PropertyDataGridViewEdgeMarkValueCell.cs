/*
 * Holds a raw edge-mark value for a property-grid cell and shows it through the application's
 * "EdgeMark" value list, which maps stored values to display names. DisplayText and DrawValue both
 * look the name up from the stored value on every call, so no cached name has to be kept in sync.
 * The single button opens a drop-down list box filled with the list's values and names. Its
 * Selected event writes the picked entry's value back and calls ChangedValue only when that value
 * differs. Clone copies the stored string onto the base clone.
 */
using System;
using System.Drawing;
using Application = ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands 
{
    /// <summary>
    /// プロパティエディタ用境界側記号データグリッドビューセル
    /// </summary>
    public class PropertyDataGridViewEdgeMarkValueCell : PropertyDataGridViewValueCell
    {
        #region フィールド

        /// <summary>
        /// The raw stored value, not its display name; null or empty means no mark, and the cell
        /// then draws as a blank background.
        /// </summary>
        private string value ;

        #endregion

        #region プロパティ(継承)

        /// <summary>ボタンの数</summary>
        override public int ButtonCount { get { return 1 ; } }
        /// <summary>値の後のボタンかどうか</summary>
        override public int ButtonIndexOnValue { get { return 0 ; } }
        /// <summary>値</summary>
        override public string Value
        {
            // Stored exactly as given, with no check against the value list.
            set
            {
                this.value = value ;
            }
            get
            {
                return value ;
            }
        }
        /// <summary>値の表示文字列</summary>
        override public string DisplayText
        {
            get
            {
                string str ;
                // An unset value skips the value-list lookup entirely and displays as an empty
                // string.
                if ( !string.IsNullOrEmpty( value ) )
                {
                    const string VALUE_LIST_NAME = "EdgeMark" ;
                    str = Application.ValueLists[VALUE_LIST_NAME].get_NameOfValue( value ) ;    
                }
                else str = string.Empty ;
                // Keeps this cell reachable until the lookup above has finished.
                GC.KeepAlive( this ) ;
                return str ;
            }
        }

        #endregion

        #region メソッド(継承)

        /// <summary>
        /// 値を描画する。
        /// </summary>
        /// <param name="graphics">Graphicsオブジェクト</param>
        /// <param name="bounds">描画矩形</param>
        /// <param name="foreColor">文字色</param>
        /// <param name="backColor">背景色</param>
        /// <param name="font">フォント</param>
        override protected void DrawValue( 
            Graphics graphics, 
            Rectangle bounds, 
            Color foreColor, 
            Color backColor, 
            Font font )
        {
            // A set value passes both the raw value and its looked-up name to DrawEdgeMarkItem; an
            // unset value only fills the background.
            if ( !string.IsNullOrEmpty( value ) )
            {
                const string VALUE_LIST_NAME = "EdgeMark" ;
                string displayText = Application.ValueLists[VALUE_LIST_NAME].get_NameOfValue( value ) ;
                ControlPaint.DrawEdgeMarkItem( graphics, value, false, displayText, font, bounds, foreColor, backColor ) ;
            }
            else
                ControlPaint.FillRectangle( graphics, bounds, backColor ) ;
			GC.KeepAlive( this ) ;
        }
        
        /// <summary>
        /// ボタンを描画する。
        /// </summary>
        /// <param name="graphics">Graphicsオブジェクト</param>
        /// <param name="bounds">描画矩形</param>
        /// <param name="foreColor">前景色</param>
        /// <param name="backColor">背景色</param>
        /// <param name="font">フォント</param>
        /// <param name="index">ボタンのインデックス</param>
        /// <param name="state">ボタン状態</param>
        override protected void DrawButton(
            Graphics graphics, 
            Rectangle bounds, 
            Color foreColor, 
            Color backColor, 
            Font font,
            int index,
            ButtonState state )
        {
            // ButtonCount is 1, so the index is not checked and the same drop-down arrow is always
            // drawn.
            ControlPaint.DrawDropDownCellButton( graphics, bounds, state );
            GC.KeepAlive( this ) ;
        }
        
        /// <summary>
        /// ドロップダウン画面が選択された時の処理
        /// </summary>
        /// <param name="sender">選択コントロールオブジェクト</param>
        /// <param name="e">選択時のイベント引数</param>
        protected void DropDownListBox_Selected( object sender, SelectedIndexEventArgs e )
        {
            const string VALUE_LIST_NAME = "EdgeMark" ;
            ValueList valueList = Application.ValueLists[VALUE_LIST_NAME] ;
            // If the value list is missing, a selection changes nothing.
            if ( valueList == null ) 
            {
				GC.KeepAlive( this ) ;
				return ;
            }
            // A negative index, meaning nothing was picked, is ignored before the entry is read.
            if ( e.Index >= 0 && e.Index <= valueList.Count )
            {
                string str = valueList[e.Index].Value ;
                // Re-picking the current entry leaves the value alone and raises no change
                // notification.
                if ( value != str )
                {
                    value = str ;
                    ChangedValue() ;
                }
            }
        }
        
        /// <summary>
        /// ボタンがクリックされ、値の変更を開始する時の処理を行う
        /// </summary>
        /// <param name="buttonNo">ボタンのインデックス</param>
        override public void StartEditValue( int buttonNo )
        {
            // Only button 0 exists, so any other number falls through and does nothing.
            if ( buttonNo == 0 )
            {
                const string VALUE_LIST_NAME = "EdgeMark" ;
                ValueList valueList = Application.ValueLists[VALUE_LIST_NAME] ;
				if ( valueList == null )
				{
					GC.KeepAlive( this ) ;
					return ;
				}
				else
				{
					DropDownFormListBox listBox = new DropDownFormListBox() ;
					// Values and names go in as parallel arrays, so a list position i refers to
					// the same entry as valueList[i], which the Selected handler reads.
					listBox.SetDropDownEdgeMarkItems( valueList.GetValueArray(), valueList.GetNameArray() ) ;
					// Preselects the row that holds the current value.
					listBox.SelectedIndex = valueList.get_IndexOfValue( value ) ;
					// Places the drop-down against the on-screen area covered by the value and its
					// button.
					Rectangle rect = GetValueAndButtonsBoundsOnScreen() ;
					listBox.CalcBounds( rect ) ;
					// Every click creates a new list box, so each box gets its own subscription to
					// the handler.
					listBox.Selected +=new SelectedIndexEventHandler(DropDownListBox_Selected );
					listBox.Show( DataGridView ) ;
				}
            }
            GC.KeepAlive( this ) ;
		}

        #endregion

        #region コピー

        /// <summary>
        /// オブジェクトのコピーを作る
        /// </summary>
        /// <returns>コピーされたオブジェクト</returns>
        override public object Clone()
        {
            object obj = base.Clone() ;
            // The copy is made only when base.Clone returned an instance of this class; otherwise
            // the base result is returned unchanged.
            PropertyDataGridViewEdgeMarkValueCell cell = obj as PropertyDataGridViewEdgeMarkValueCell ;
            if ( cell != null )
            {
                cell.value = value ;
            }
            return obj ;
        }

        #endregion
    }
}
