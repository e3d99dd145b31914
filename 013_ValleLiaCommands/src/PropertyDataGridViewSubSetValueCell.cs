/*
 * Property-grid cell whose stored text is a backslash-separated path name from the ValueList that
 * the owner assigns, picked from a tree drop-down. The Value setter converts an incoming value to
 * its name with get_NameOfValue, and the getter converts the name back with get_ValueOfName. As a
 * result the cell keeps names internally and exposes values. DisplayText and DrawValue show the
 * segment after the last backslash, and when IsSubText is set DrawValue also appends the parent
 * segment. The single button builds a DropDownFormPartsTree from every name in the list, and its
 * Selected event stores the picked name and calls ChangedValue when it changes.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
using System.Drawing;
using ValleLia.Drawing;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Tools;
using System.Runtime.InteropServices;
using StringCollection = System.Collections.Specialized.StringCollection;

namespace ValleLia.Commands 
{
    /// <summary>
    /// プロパティエディタ用セットデータグリッドビューセル
    /// </summary>
    public class PropertyDataGridViewSubSetValueCell : PropertyDataGridViewValueCell
    {
        #region フィールド

        /// <summary>
        /// Holds the name form, not the value form; the tree handler and Clone write names here
        /// directly, without conversion.
        /// </summary>
        private string value ;
        /// <summary>
        /// Must be assigned before Value is read or set, or the button is clicked, because all of
        /// these dereference it.
        /// </summary>
        public ValueList ValueList ;
        /// <summary>
        /// Handed to the tree so that it can order its nodes.
        /// </summary>
        public IComparer TreeViewNodeSorter ;
        private bool isSubText ;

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
                // Converted to a name on the way in; the getter converts it back, so a round trip
                // goes through the list both times.
                this.value = ValueList.get_NameOfValue( value ) ;
				GC.KeepAlive( this ) ;
			}
            get
            {
                string str = ValueList.get_ValueOfName( value ) ;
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
                if ( !string.IsNullOrEmpty( value ) )
                {
                    str  = value ;
                    // Example: "A\B\C" has its last backslash at 3 and displays "C". A trailing
                    // backslash, as in "A\B\", or no backslash at all shows the whole string.
                    int index = str.LastIndexOf("\\");
                    if ( index >= 0 && index < str.Length-1)
                    {
                        str = str.Substring(index+1);
                    }
                }
                else str = string.Empty ;
                GC.KeepAlive( this ) ;
                return str ;
            }
        }
        
        /// <summary>
        /// サブ画面の文字を含めるかどうか
        /// </summary>
        public bool IsSubText
        {
            // The MarshalAs attributes marshal the flag as a one-byte value wherever it crosses
            // into unmanaged code.
            [param: MarshalAs( UnmanagedType.U1 )]
            set{ isSubText = value ; }
            [return: MarshalAs( UnmanagedType.U1 )]
            get{ return isSubText ; }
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
                string displayText = value ;
                int index = displayText.LastIndexOf("\\");
                if ( index >= 0 && index < displayText.Length-1)
                {
                    string subText = null ;
                    // Example: with IsSubText set, "A\B\C" gives the parent text "A\B", cut down
                    // to "B", and draws "C - B". For "\C" the parent text is empty, so only "C" is
                    // drawn.
                    if ( IsSubText )
                    {
                        subText = displayText.Substring( 0, index);
                        int i = subText.LastIndexOf("\\");
                        if ( i >= 0 && i < subText.Length-1)
                        {
                            subText = subText.Substring(i+1);
                        }
                    }
                    displayText = displayText.Substring(index+1);
                    if ( !string.IsNullOrEmpty( subText ) )
                    {
                        displayText = displayText + " - " + subText ;
                    }
                }
                ControlPaint.DrawTextItem( graphics, displayText, font, bounds, foreColor, backColor ) ;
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
        /// <param name="value">選択時値</param>
        protected void ValueChangedFromDropDownPartsTree( object sender, string value )
        {
            // An empty selection is ignored and leaves the current name in place.
            if ( string.IsNullOrEmpty( value ) ) 
            {
				GC.KeepAlive( this ) ;
				return ;
            }
            // The tree reports names, so the name is compared and stored as it is; only a real
            // change raises ChangedValue.
            if ( this.value != value )
            {
                this.value = value ;
                ChangedValue() ;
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
                StringCollection strList = new StringCollection() ;
                // Tree nodes come from the list's names, so setting SelectedNode to the stored
                // name can match an existing node.
                strList.AddRange( ValueList.GetNameArray() ) ;
                DropDownFormPartsTree treeView = new DropDownFormPartsTree() ;
                treeView.SetNodes( strList, "", false ) ;
                treeView.TreeViewNodeSorter = TreeViewNodeSorter ;
                treeView.ExpandAll() ;
                treeView.EnabledSelectFolder = false ;
                treeView.SelectedNode = value ;
                Rectangle rect = GetValueAndButtonsBoundsOnScreen() ;
                treeView.CalcBounds( rect ) ;
                // Every click creates a new tree, so each tree gets its own subscription to the
                // handler.
                treeView.Selected +=new DropDownFormPartsTreeSelectedEventHandler(ValueChangedFromDropDownPartsTree );
                treeView.Show( DataGridView ) ;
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
            PropertyDataGridViewSubSetValueCell cell = obj as PropertyDataGridViewSubSetValueCell ;
            if ( cell != null )
            {
                cell.value = value ;
                // The value list and the sorter are shared by reference with the copy.
                cell.ValueList = ValueList ;
                cell.TreeViewNodeSorter = TreeViewNodeSorter ;
            }
            return obj ;
        }

        #endregion
    }
}
