/*
 * Edits a text alignment value through a dropdown rather than a dialog, and turns the stored
 * position name into a Japanese label for display. Each ShowDropDown call builds a new
 * DropDownTextAlignment and hands it the cell rectangle, current value and callback. The form
 * reports the selection itself when it closes.
 */
using System.Drawing;
using System.Windows.Forms;
using Forms = ValleLia.Forms;

namespace ValleLia.Entities.General
{
    /// <summary>
    /// 文字列編集クラスです。
    /// </summary>
    public class DropDownTextAlignmentEditor : Forms.ValueEditor
    {
        /// <summary>
        /// ドロップダウンを表示するかどうかを返します。
        /// </summary>
        public override bool IsDialog { get { return false; } }
    
        /// <summary>
        /// ドロップダウンを表示する場合に、呼ばれるメソッドです。新しい値を設定する場合は、ApplyValue()を呼び出して下さい。
        /// </summary>
        public override void ShowDropDown(Control owner, System.Drawing.Rectangle cellBounds, string value, Forms.ValueChangedEventHandler eventHandler)
        {
            // SetCellData must run before Show so the form is placed and preselected before it
            // becomes visible.
            DropDownTextAlignment dropDown = new DropDownTextAlignment();
            dropDown.SetCellData(cellBounds, value, eventHandler);
            dropDown.Show(owner);
        }
    
        /// <summary>
        /// 値をテキストに変換します。
        /// </summary>
        public override string ValueToDisplayText(string value)
        {
            // A value written with Enum.ToString may carry another name of the same place (Mono).
            value = global::ValleLia.Forms.Controls.DropDownFormTextAlignment.ToPositionName(value);
            // Maps each of the nine position names to its label, e.g. "LeftTop" gives "左上".
            if (value == "Left") {
                return "左";
            }
            else if (value == "Center") {
                return "中央";
            }
            else if (value == "Right") {
                return "右";
            }
            else if (value == "Top") {
                return "上";
            }
            else if (value == "Bottom") {
                return "下";
            }
            else if (value == "LeftTop") {
                return "左上";
            }
            else if (value == "RightTop") {
                return "右上";
            }
            else if (value == "LeftBottom") {
                return "左下";
            }
            else if (value == "RightBottom") {
                return "右下";
            }
            // Any other value, after normalization, shows as an empty string.
            return "";
        }
    }
}
