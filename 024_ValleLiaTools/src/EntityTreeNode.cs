/*
 * Builds a tree of named nodes, each with a map from uint keys to uint lists and a child list.
 * SetHierarchyName should run first, since FindTreeNode and SetEntityTreeItem rely on the
 * pipe-joined path names it assigns.
 */
using System.Collections.Generic;

namespace ValleLia.Tools
{

    public class EntityTreeNode
    {
        public string   Text;
        public string   Name;
        public Dictionary<uint, List<uint>> Ids;
        public List<EntityTreeNode>         Nodes;

        public EntityTreeNode(string text, string name)
        {
            Text  = text;
            Name  = name;
            Ids   = new Dictionary<uint, List<uint>>();
            Nodes = new List<EntityTreeNode>();
        }

        public EntityTreeNode()
        {
            Ids   = new Dictionary<uint, List<uint>>();
            Nodes = new List<EntityTreeNode>();
        }

        /// <summary>
        /// Searches descendants only, depth-first in pre-order; the node itself is never compared,
        /// and the first match wins if names repeat.
        /// </summary>
        public EntityTreeNode FindTreeNode(string name)
        {
            EntityTreeNode result;
            foreach (var node in Nodes)
            {
                if (node.Name == name)
                    return node;

                result = node.FindTreeNode(name);
                if (result != null)
                    return result;
            }
            return null;
        }
        /// <summary>
        /// Example: root Text "A" with child Text "B" yields Names "A" and "A|B"; a null or empty
        /// prefix avoids a leading separator.
        /// </summary>
        public void SetHierarchyName(string beforHierarchy)
        {
            if(string.IsNullOrEmpty(beforHierarchy))
                 Name = Text;
            else Name = beforHierarchy + "|" + Text;

            foreach (var node in Nodes)
            {
                node.SetHierarchyName(Name);
            }
        }
        /// <summary>
        /// Appends this node before its children, so the list ends up in pre-order.
        /// </summary>
        public void SetEntityTreeItem(List<EntityTreeItem> items)
        {
            EntityTreeItem item = new EntityTreeItem(Name,"");

            item.IDs = Ids;
            items.Add(item);

            foreach (var node in Nodes)
            {
                node.SetEntityTreeItem( items);
            }
        }
    }

    [System.Reflection.DefaultMember("Item")]
    public class EntityTreeNodes : Dictionary<string, EntityTreeNode>
    {
        public EntityTreeNodes()
        {
        }
    }
}
