#pragma warning disable 1591
#pragma warning disable 618

using System.Collections;
using System.Windows.Forms.Design;

namespace ValleLia.Forms.Controls
{
    /// <summary>
    /// LayerTreeViewのデザイナクラス
    /// </summary>
    public class LayerTreeViewDesigner : ControlDesigner
    {
        /// <summary>
        /// Control の設計時プロパティを変更するためにデザイナから継承します。
        /// </summary>
        /// <param name="properties">
        /// プロパティ名をキーとする PropertyDescriptor の Dictionary を含んでいる
        /// コントロールのプロパティ。 
        /// </param>
        protected override void PostFilterProperties(IDictionary properties)
        {
            // The base filter runs first; then ImageList is removed so the designer's property
            // grid does not show it for this control.
            base.PostFilterProperties(properties);
            properties.Remove("ImageList");
        }
    }
}

#pragma warning restore 1591
#pragma warning restore 618
