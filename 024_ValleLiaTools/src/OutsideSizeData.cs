/*
 * Reads one Item node into an ID, a size and an outside size. It returns false when the node is
 * not an Item or lacks Size or OutsideSize, and a missing ID becomes -1.
 */
using System.Xml;
using ValleLia.Math;

namespace ValleLia.Tools
{
    public class OutsideSizeData
    {
        public int ID;
        public double Size;
        public double OutsideSize;

        public bool Load(XmlNode node)
        {
            if (node != null && !(node.Name != "Item"))
            {
                if (node.Attributes["ID"] != null)
                    this.ID = StringConvert.ToInt32(node.Attributes["ID"].InnerText);
                else
                    this.ID = -1;
                // Fields set before a failed check keep their values, so a false result can leave
                // the object partly filled.
                if (node.Attributes["Size"] == null)
                    return false;
                this.Size = StringConvert.ToDouble(node.Attributes["Size"].InnerText);
                if (node.Attributes["OutsideSize"] == null)
                    return false;
                this.OutsideSize = StringConvert.ToDouble(node.Attributes["OutsideSize"].InnerText);
                return true;
            }
            return false;
        }
    }
}
