/*
 * Property-grid cell whose value is a hatch style number kept as a short; 0 is shown as "なし" and a
 * negative number means unset. Value converts between that number and its decimal string.
 * DisplayText and DrawValue look the number up in the HatchStyles collection that the owner
 * assigns. The single button opens a drop-down list box built from the same collection and
 * preselected at the current number. Its Selected event treats the picked index as the new style
 * number. Clone copies the number and shares the collection.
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
    /// プロパティエディタ用ハッチスタイルデータグリッドビューセル
    /// </summary>
    public class PropertyDataGridViewHatchStyleValueCell : PropertyDataGridViewValueCell
    {
        #region フィールド

        /// <summary>
        /// -1 means no value and 0 is a selectable "none" entry. A new cell starts at 0 (the field
        /// default).
        /// </summary>
        private short hatchStyleNo ;
        public HatchStyles HatchStyles ;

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
                // Null or empty stores -1; anything else is parsed with StringConvert.ToInt16, so
                // "5" stores 5.
                if ( string.IsNullOrEmpty( value ) ) hatchStyleNo = -1 ;
                else hatchStyleNo = ValleLia.Math.StringConvert.ToInt16( value ) ;
                GC.KeepAlive( this ) ;
            }
            get
            {
                // An unset number reads back as an empty string, so setting "" and reading it back
                // gives "".
                if ( hatchStyleNo < 0 ) return string.Empty ;
                string str = hatchStyleNo.ToString() ;
                GC.KeepAlive( this ) ;
                return str ;
            }
        }
        /// <summary>値の表示文字列</summary>
        override public string DisplayText
        {
            get
            {
                string str ;
                // 0 gets fixed text without consulting HatchStyles. Any number that is neither 0
                // nor in the collection, including -1, displays as an empty string.
                if ( hatchStyleNo == 0 ) str = "なし" ;
                else if ( HatchStyles.Contains( hatchStyleNo ) ) 
                    str = HatchStyles[ hatchStyleNo ].Name ;
                else str = string.Empty ;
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
            // Every non-negative number, including 0, is handed to DrawHatchStyleItem together
            // with the collection; only a negative number just fills the background.
            if ( hatchStyleNo >= 0 )
                ControlPaint.DrawHatchStyleItem( graphics, HatchStyles, hatchStyleNo, font, bounds, foreColor, backColor ) ;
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
            // The list index is used directly as the style number. It is accepted when it is 0 or
            // a number the collection contains, so picking index 3 stores 3 only if
            // HatchStyles.Contains(3).
            if ( e.Index == 0 || HatchStyles.Contains( e.Index ) )
            {
                if ( hatchStyleNo != e.Index )
                {
                    // Narrowed to short to match the field.
                    hatchStyleNo = (short)e.Index ;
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
                // The list's selected index is set from the style number, on the same premise the
                // Selected handler uses: a list position equals a style number.
                listBox.SetDropDownItems( HatchStyles ) ;
                listBox.SelectedIndex = hatchStyleNo ;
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
            PropertyDataGridViewHatchStyleValueCell cell = obj as PropertyDataGridViewHatchStyleValueCell ;
            if ( cell != null )
            {
                // The number is copied and the collection reference is shared with the copy.
                cell.hatchStyleNo = hatchStyleNo ;
                cell.HatchStyles = HatchStyles ;
            }
            return obj ;
        }

        #endregion
    }
}
