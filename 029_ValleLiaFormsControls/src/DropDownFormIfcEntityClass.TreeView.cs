/*
 * Builds the entity class tree for the current IFC version. Classes that are no other class's
 * child become roots, and each class node lists its type names and then its child classes,
 * recursively.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using ValleLia.Tools;
using static ValleLia.Application;

namespace ValleLia.Forms.Controls
{
    public partial class DropDownFormIfcEntityClass
    {
        /// <summary>
        /// スキーマのクラスをツリーにします。どのクラスの子でもないクラスが根になり、その下に子クラスと型が並びます。
        /// クラスのノードは Tag に IfcEntityInfo を持ちます。
        /// </summary>
        private void InitTreeView()
        {
            this.treeViewEntityClass.Nodes.Clear();
            IfcEntityInfos infos;
            if (!Application.IfcEntityInfosDic.TryGetValue(this.ifcVersion, out infos)) return;
            // Collects every info that appears under any other info, so a class reached as a child
            // is not added a second time as a root.
            var children = new HashSet<IfcEntityInfo>(infos.Values.SelectMany(info => info.Values));
            foreach (IfcEntityInfo info in infos.Values)
            {
                if (!children.Contains(info)) AddEntityNode(info, this.treeViewEntityClass.Nodes);
            }
        }

        private static void AddEntityNode(IfcEntityInfo info, TreeNodeCollection nodes)
        {
            // Id is both the key and the text, so a Find by Id reaches this node.
            TreeNode node = nodes.Add(info.Id, info.Id, "EntityClass", "EntityClass");
            node.Tag = info;
            foreach (string type in info.EntityTypeList)
            {
                node.Nodes.Add(type, type, "EntityType", "EntityType");
            }
            foreach (IfcEntityInfo child in info.Values)
            {
                AddEntityNode(child, node.Nodes);
            }
        }
    }
}
