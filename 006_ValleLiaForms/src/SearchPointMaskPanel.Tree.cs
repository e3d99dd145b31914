using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ValleLia.Tools;

namespace ValleLia.Forms
{
    public partial class SearchPointMaskPanel
    {
        /// <summary>
        /// Fills the entity tree from Application.EntityInfos in SortNo order: one node per level
        /// of the category key (text from the display category), the entity key as the leaf (text
        /// from its name). Node names are the key parts, so GetSearchEntityKey gives the entity's
        /// full key ("Category.Key") and a category's key ends with '.'.
        /// </summary>
        void InitializeTreeView() {
            if(DesignMode == true) {
                return;
            }
            List<EntityInfo> infos = new List<EntityInfo>(Application.EntityInfos.Values);
            infos.RemoveAll(info => info.NotUse);
            infos.Sort((a, b) => a.SortNo.CompareTo(b.SortNo));

            entityTreeView.BeginUpdate();
            entityTreeView.Nodes.Clear();
            foreach(EntityInfo info in infos) {
                string[] keys = (info.CategoryKey ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
                string[] names = (info.DisplayCategory ?? string.Empty).Split('.');
                TreeNodeCollection nodes = entityTreeView.Nodes;
                for(int i = 0; i < keys.Length; i++) {
                    TreeNode node = nodes[keys[i]] ?? nodes.Add(keys[i], i < names.Length && names[i].Length > 0 ? names[i] : keys[i]);
                    nodes = node.Nodes;
                }
                if(nodes[info.Key] == null) {
                    nodes.Add(info.Key, info.Name);
                }
            }
            entityTreeView.EndUpdate();
        }
    }
}
