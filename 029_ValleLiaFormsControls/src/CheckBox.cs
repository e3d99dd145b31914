/*
 * A CheckBox that switches on visual-style back colour at construction and can opt out of focus.
 * Its designer hides UseVisualStyleBackColor from the property grid.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms.Design;
using System.Collections;
using System.Windows.Forms;

namespace ValleLia.Forms.Controls
{
    public class CheckBoxDesigner : ControlDesigner
    {
        protected override void PostFilterProperties(IDictionary Properties)
        {
            base.PostFilterProperties(Properties);
            // Removed after the base filter has run, so the constructor's value cannot be changed
            // in the designer.
            Properties.Remove("UseVisualStyleBackColor");
        }
    }

    [Designer(typeof(CheckBoxDesigner))]
    public class CheckBox : System.Windows.Forms.CheckBox
    {
        public CheckBox()
            :
            base()
        {
            try
            {
                this.UseVisualStyleBackColor = true;
            }
            catch
            {
                this.Dispose(true);
                throw;
            }
        }

        [DefaultValue(false)]
        [Category("1.フォーカス"), Browsable(true)]
        [Description("フォーカスを受け取らないよにするか取得、設定します。")]
        public bool NoFocus
        {
            get
            {
                return !this.GetStyle(ControlStyles.Selectable);
            }
            set
            {
                // NoFocus is the inverse of the Selectable style: assigning true clears the style,
                // so the box does not take focus.
                bool flag2 = !value;
                this.SetStyle(ControlStyles.Selectable, flag2);
            }
        }
    }
}
