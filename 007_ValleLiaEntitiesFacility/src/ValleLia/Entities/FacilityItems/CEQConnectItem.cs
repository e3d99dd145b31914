/*
 * Holds one numbered connection of a parent CEQItem: its Point position and direction, links to
 * the next item or container node, shared-element codes, and the pipe-cut flags with a bend
 * radius.
 */
namespace ValleLia.Entities.FacilityItems
{
    using Facility;
    using Math;

    public class CEQConnectItem
    {
        /// <summary>
        /// Sets only Parent and No; every other field keeps its default (null, false or zero) until
        /// a caller assigns it.
        /// </summary>
        public CEQConnectItem(CEQItem item, int no)
        {
            this.Parent = item;
            this.No = no;
            return;
        }

        public CEQItem Parent;

        //接続
        public int No;
        public Point Point;
        public Point Vector;
        public string NextCEQNo;
        public CEQConnectItem NextItem;
        public ContainerNode NextNode;

        //共用エレメント
        public string UnionBECode;
        public string UnionPartsPath;

        //断管条件
        public bool IsAddBranch;
        public bool IsRouteBump;
        public bool IsBox;
        public bool IsPipeBend;
        public double BendRadius;

        public int ConnectCode;

        public ContainerNode AddBranchNode;

        public CEQConnectItem BackupNextItem;
    }
}
