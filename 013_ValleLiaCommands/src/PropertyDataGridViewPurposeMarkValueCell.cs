/*
 * Property-grid cell holding a purpose-mark string with a prefix: "Code:" followed by text, or
 * "CodePartsPath:" followed by a name. DisplayText shows everything after the first colon for
 * either prefix, and shows nothing for any other string. DrawValue draws "Code:" values as text
 * and draws "CodePartsPath:" values as an image from Application.OtherImages, falling back to text
 * if that fails. The single button opens a DropDownFormPurposeMark form and passes it the current
 * value and a callback.
 */
using System;
using System.Drawing;
using Application = ValleLia.Application;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;

namespace ValleLia.Commands 
{
    /// <summary>
    /// プロパティエディタ用用途記号データグリッドビューセル
    /// </summary>
    public class PropertyDataGridViewPurposeMarkValueCell : PropertyDataGridViewValueCell
    {
        #region フィールド

        /// <summary>
        /// The full string is stored, prefix included; null or empty means unset.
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
            set
            {
                // Stored as given, without checking the prefix.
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
                if ( !string.IsNullOrEmpty( value ) )
                {
                    // The two prefixes cannot both match, because "CodePartsPath:" has 'P' where
                    // "Code:" has its colon. Example: "Code:A1" has its first colon at 4, so
                    // textStart is 5 and the text shown is "A1".
                    if ( value.StartsWith( "Code:" ) )
                    {
                        int textStart = value.IndexOf( ':' ) + 1 ;
                        str = value.Substring( textStart ) ;
                    }
                    else if ( value.StartsWith( "CodePartsPath:" ) )
                    {
                        // Example: in "CodePartsPath:X" the first colon is at 13, so textStart is
                        // 14 and the name shown is "X". Any later colons stay part of the name.
                        int textStart = value.IndexOf( ':' ) + 1 ;
                        str = value.Substring( textStart ) ;
                    }
                    else str = string.Empty ;
                }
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
            if ( !string.IsNullOrEmpty( value ) )
            {
                if ( value.StartsWith( "Code:" ) )
                {
                    int textStart = value.IndexOf( ':' ) + 1 ;
                    string str = value.Substring( textStart ) ;
                    ControlPaint.DrawTextItem( graphics, str, font, bounds, foreColor, backColor ) ;
                }
                else if ( value.StartsWith( "CodePartsPath:" ) )
                {
                    int textStart = value.IndexOf( ':' ) + 1 ;
                    string str = value.Substring( textStart ) ;
                    // Any exception raised by the value-list lookup, the image lookup or
                    // DrawImageItem falls back to drawing the name as plain text.
                    try
                    {
                        string imageKeyName = str ;
                        const string VALUE_LIST_NAME = "PurposeMarkImage" ;
						ValueList valueList = Application.ValueLists[VALUE_LIST_NAME] ;
						// Without the "PurposeMarkImage" list, the name itself is used as the
						// image key.
						if ( valueList != null )
						{
                            imageKeyName = valueList.get_ValueOfName( str ) ;
						}
                        const string PATH = "Facility.PurposeMark." ;
                        // The image key is "Facility.PurposeMark." followed by the mapped name.
                        Image image = Application.OtherImages[PATH + imageKeyName] ;
                        ControlPaint.DrawImageItem( graphics, image, str, font, bounds, foreColor, backColor ) ;
                    }
                    catch ( Exception )
                    {
                        ControlPaint.DrawTextItem( graphics, str, font, bounds, foreColor, backColor ) ;
                    }
                }
                else
                    ControlPaint.FillRectangle( graphics, bounds, backColor ) ;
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
        /// ボタンがクリックされ、値の変更を開始する時の処理を行う
        /// </summary>
        /// <param name="buttonNo">ボタンのインデックス</param>
        override public void StartEditValue( int buttonNo )
        {
            if ( buttonNo == 0 )
            {
                DropDownFormPurposeMark form = new DropDownFormPurposeMark() ;
                Rectangle rect = GetValueAndButtonsBoundsOnScreen() ;
                // The mark picked in the drop-down comes back through DropDownForm_ValueChanged.
                form.SetCellData( rect, value, new ValueChangedEventHandler( DropDownForm_ValueChanged ) ) ;
                form.Show( DataGridView ) ;
            }
            GC.KeepAlive( this ) ;
		}

        /// <summary>
        /// The mark picked in the drop-down; picking the mark already set changes nothing.
        /// </summary>
        private void DropDownForm_ValueChanged( string newValue )
        {
            if ( value != newValue )
            {
                value = newValue ;
                ChangedValue() ;
            }
        }

        #endregion

        #region コピー

        /// <summary>
        /// オブジェクトのコピーを作る
        /// </summary>
        /// <returns>コピーされたオブジェクト</returns>
        override public object Clone()
        {
            // The prefixed string is copied as it is.
            object obj = base.Clone() ;
            PropertyDataGridViewPurposeMarkValueCell cell = obj as PropertyDataGridViewPurposeMarkValueCell ;
            if ( cell != null )
            {
                cell.value = value ;
            }
            return obj ;
        }

        #endregion
    }
}
