/*
 * Design-time designer for ColorComboBox that, after ValueBoxDesigner's own filtering, hides
 * inherited ValueBox and combo-box members from the property grid and the event list. Generic
 * value, text, format and item settings and list events such as ValueChanged and DrawItem no
 * longer appear, leaving the color-specific style and layer settings.
 */
using System;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Collections;

namespace ValleLia.Forms.Controls {
    //色板コンボボックスのデザイナ
    public class ColorComboBoxDesigner : ValueBoxDesigner {
        //プロパティ
        protected override void PostFilterProperties(IDictionary properties) {
            // Base filtering runs first so these removals apply to the list that ValueBoxDesigner
            // has already trimmed.
            base.PostFilterProperties(properties);
            //ColorPeletteComboBox
            properties.Remove("Colors");
            // Colors and ColorNo are removed as well, so the palette and the selected number are
            // set only from code.
            properties.Remove("ColorNo");
            //アイテム
            properties.Remove("LabelText");
            properties.Remove("HeadlineWidth");
            properties.Remove("EmptyText");
            //表示形式
            properties.Remove("SubTexts");
            //ComboBox
            //public new properties to hide it.
            properties.Remove("DropDownStyle");
            properties.Remove("AutoUpdateDropDownWidth");
            properties.Remove("FormattingEnabled");
            //ValueComboBox
            //スタイル
            properties.Remove("Style");
            //内容
            properties.Remove("TextAlign");
            properties.Remove("Value");
            properties.Remove("Text");
            //値
            properties.Remove("ValueType");
            properties.Remove("FormatString");
            properties.Remove("EmptyValueDispleyText");
            properties.Remove("EmptyValueDispleyGrayText");
            //スタイル
            properties.Remove("SelectedIndex");
            properties.Remove("OwnerDropDown");
            //アイテム
            properties.Remove("Items");
            properties.Remove("DispleyTexts");
            properties.Remove("SuffixTexts");
            properties.Remove("ItemHeight");
            properties.Remove("OwnerDrawItem");
            GC.KeepAlive(this);
        }
        //イベント
        protected override void PostFilterEvents(IDictionary events) {
            // Events are filtered in the same order: the base runs first, then the removals.
            base.PostFilterEvents(events);
            //ComboBox
            events.Remove("ValueChanged");
            events.Remove("SelectedIndexChanged");
            events.Remove("DropDown");
            events.Remove("DropDownClosed");
            events.Remove("NextItem");
            events.Remove("PrevItem");
            events.Remove("MeasureItem");
            events.Remove("DrawItem");
            //CalculateOpeningEvent
            events.Remove("CalculateOpening");
            //CalculateClosedEvent
            events.Remove("CalculateClosed");
            //TextBox
            events.Remove("TextChanged");
            GC.KeepAlive(this);
        }
    }
}
