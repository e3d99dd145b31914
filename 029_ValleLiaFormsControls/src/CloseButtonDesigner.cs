/*
 * Design-time designer for CloseButton, attached by its Designer attribute, that removes entries
 * from the property list after the base filtering, so the grid no longer lists inherited text,
 * image, alignment, drop-down and toggle settings. BackColor and ForeColor are left in place, and
 * OnPaint draws with them.
 */
using System;
using System.Windows.Forms.Design;
using System.Collections;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls {
    //クローズボタンのデザイナ
    public class CloseButtonDesigner : ControlDesigner {
        protected override void PostFilterProperties(IDictionary Properties) {
            // The base call runs first so that the removals act on the list it has already
            // filtered.
            base.PostFilterProperties(Properties);
            //EImageButton
            Properties.Remove("AutoSize");
            Properties.Remove("Image");
            Properties.Remove("ImageAlign");
            Properties.Remove("ImageIndex");
            Properties.Remove("ImageKey");
            Properties.Remove("ImageList");
            Properties.Remove("Text");
            Properties.Remove("TextAlign");
            Properties.Remove("Font");
            Properties.Remove("RightToLeft");
            Properties.Remove("Cursor");
            //EFlatButton
            Properties.Remove("ButtonClick");
            Properties.Remove("ButtonText");
            Properties.Remove("ButtonImageKey");
            Properties.Remove("ShowText");
            Properties.Remove("ShowImage");
            Properties.Remove("LargeImage");
            Properties.Remove("Vertical");
            Properties.Remove("DropDownButton");
            Properties.Remove("DropDownMarkAlignmentBottom");
            //EImageButton
            Properties.Remove("TextHorizontalAlignment");
            Properties.Remove("TextVerticalAlignment");
            //EToggleButton
            Properties.Remove("Checked");
            Properties.Remove("CheckOnClick");
            //EToggleImageButton
            Properties.Remove("ShowDisableChecked");
            //EToggleFlatButton
            Properties.Remove("IconColor");
            GC.KeepAlive(this);
        }
    }
}
