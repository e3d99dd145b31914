/*
 * After the base filtering, removes CategoryName and PropertyName from the property grid of the
 * controls this designer is attached to.
 */
using System.Windows.Forms;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
    // クラスプロパティデザイナ
    public class SelectPropertyButtonDesigner : ControlDesigner
    {
        protected override void PostFilterProperties(System.Collections.IDictionary properties)
        {
            base.PostFilterProperties(properties);
            // プロパティ非表示設定
            properties.Remove("CategoryName");
            properties.Remove("PropertyName");
        }
    }
}
