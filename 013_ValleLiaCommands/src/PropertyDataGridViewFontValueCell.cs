/*
 * Property-grid cell whose value is a font family chosen from the FontFamilies array that the
 * owner supplies; it stores only the family's position in that array. Setting Value searches the
 * array with StringConvert.IsEqualFontFamilyName and keeps the first match. Reading Value returns
 * that family's Name, so the array must be assigned before Value is set. The single button opens a
 * drop-down list box built from the same array. Its Selected event stores the picked position and
 * calls ChangedValue when the position changes. Clone shares the array reference with the copy.
 */
using System;
using System.Drawing;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Tools ;
using Rectangle = System.Drawing.Rectangle;

namespace ValleLia.Commands 
{
    /// <summary>
    /// プロパティエディタ用フォントデータグリッドビューセル
    /// </summary>
    public class PropertyDataGridViewFontValueCell : PropertyDataGridViewValueCell
    {
        #region フィールド

        /// <summary>
        /// Position in FontFamilies, or -1 when the last value set matched no family. A new cell
        /// starts at 0 (the field default), so it reads as the first family until Value is set.
        /// </summary>
        private int index ;
        /// <summary>
        /// Assigned by the owner. DrawValue, the drop-down and the Selected handler all index into
        /// this array.
        /// </summary>
        public FontFamily[] FontFamilies ;

        #endregion

        #region プロパティ(継承)

        /// <summary>ボタンの数</summary>
        override public int ButtonCount { get { return 1 ; } }
        /// <summary>値の後のボタンかどうか</summary>
        override public int ButtonIndexOnValue { get { return 0 ; } }
        /// <summary>値</summary>
        override public string Value
        {
            set
            {
                // With no array assigned, setting Value leaves the stored position unchanged.
                FontFamily[] families = FontFamilies ;
                if ( families != null )
                {
                    // Reset before the search so that an unmatched name ends as -1 and reads back
                    // as an empty string. Example: families {Arial, Meiryo} and the value "Meiryo"
                    // are checked at cnt 0, then at 1, storing 1 if the comparison accepts the
                    // second.
                    index = -1 ;
                    if ( 0 < families.Length )
                    {
                        int cnt = 0 ;
                        // A do-while loop is used only after the length check above, so it never
                        // reads from an empty array.
                        do
                        {
                            if ( StringConvert.IsEqualFontFamilyName( FontFamilies[cnt], value ) )
                            {
                                index = cnt ;
                                break ;
                            }
                            cnt++ ;
                        }
                        while ( cnt < FontFamilies.Length ) ;
                    }
                }
            }
            get
            {
                FontFamily[] families = FontFamilies ;
                if ( families == null ) return string.Empty ;
                int idx = index ;
                // A stale or negative position reads as an empty string rather than throwing.
                if ( idx >= 0 && idx < families.Length )
                {
                    string str = families[idx].Name ;
                    GC.KeepAlive( this ) ;
                    return str ;
                }
                else return string.Empty ;
            }
        }
        /// <summary>値の表示文字列</summary>
        override public string DisplayText
        {
            // The display text is the family name itself, taken through the Value getter.
            get { return Value ; }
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
            // A non-negative position draws a preview of that family at the cell font's height; -1
            // only fills the background.
            if ( index >= 0 )
            {
                FontFamily family = FontFamilies[index];
                ControlPaint.DrawFontItem( graphics, family, font.Height, bounds, foreColor, backColor ) ;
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
            // A negative index, meaning nothing was picked, is ignored; re-picking the current
            // family raises no change notification.
            if ( e.Index >= 0 )
            {
                int count = FontFamilies.Length ;
                if ( e.Index <= count && index != e.Index )
                {
                    index = e.Index ;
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
            if ( buttonNo == 0 )
            {
                DropDownFormListBox listBox = new DropDownFormListBox() ;
                // The list is filled from the same array, so a list position equals an index into
                // FontFamilies. The current position is preselected.
                listBox.SetDropDownItems( FontFamilies ) ;
                listBox.SelectedIndex = index ;
                Rectangle rect = GetValueAndButtonsBoundsOnScreen() ;
                listBox.CalcBounds( rect ) ;
                listBox.Selected +=new SelectedIndexEventHandler(DropDownListBox_Selected );
                listBox.Show( DataGridView ) ;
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
            PropertyDataGridViewFontValueCell cell = obj as PropertyDataGridViewFontValueCell ;
            if ( cell != null )
            {
                // The position and the array reference are copied together, so the copy's position
                // points into the same array.
                cell.index = index ;
                cell.FontFamilies = FontFamilies ;
            }
            return obj ;
        }

        #endregion
    }
}
