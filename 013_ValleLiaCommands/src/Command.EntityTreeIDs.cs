/*
 * Returns the element IDs of the folder picked in the drawing's element tree, keyed by external
 * reference, or null so callers fall back to every element.
 */
using ValleLia.Drawing;
using ValleLia.Tools;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// 要素ツリーで選ばれているフォルダの要素ID（キーは外部参照のExternalID、0 はこの図面）。
        /// 要素ツリーが無いか、フォルダが選ばれていなければ null（呼び出し側は全要素を使う）。
        /// </summary>
        protected UInt32CollectionDictionary GetEntityIDsFromEntityTree()
        {
            ValleLia.Drawing.Document document = this.Document as ValleLia.Drawing.Document;
            EntityTreePanel panel = document != null ? document.EntityTreePanel : null;
            // A tree panel with no selected node counts as no filter.
            if (panel == null || !panel.IsSelectedNode())
            {
                return null;
            }
            return panel.GetSelectedNodeIDs();
        }
    }
}
