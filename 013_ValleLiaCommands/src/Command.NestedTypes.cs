/*
 * Holds the enums and helper classes shared across the Command class: open and run modes, a bit
 * set choosing which flow simulations to update, part-generation kinds, and comparers that order
 * container nodes by network position. Both comparers walk from a node through nodes with exactly
 * two connections to the next branching node. There they check whether a side route reaches the
 * other node, and they fall back to ID order when asking both ways gives an inconsistent answer.
 * ChangePartsBackupInfo gains design-symbol and chained-item helpers, and CompositeDrawingDlgParam
 * carries options for a composite-drawing dialog.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.Architecture;
using ValleLia.Entities.Drawing;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Entities.General;
using ValleLia.Forms;
using ValleLia.Forms.Controls;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;
using Container = ValleLia.Entities.Facility.Container;
using IWin32Window = System.Windows.Forms.IWin32Window;
using Point = ValleLia.Math.Point;
using Rectangle = ValleLia.Math.Rectangle;
using StringCollection = ValleLia.Tools.StringCollection;
using TreeView = ValleLia.Forms.Controls.TreeView;

namespace ValleLia.Commands
{
    public abstract partial class Command
    {
        /// <summary>
        /// Normal, Viewer and Batch take 0 to 2, and the later names continue from 3 in declaration
        /// order.
        /// </summary>
        protected enum DatabaseConvertOpenMode
        {
            Normal,
            Viewer,
            Batch,
            // The modes that the conversions of other versions test for; nothing passes them yet.
            New, ByNew, NewDrawing, Open, GoingToOpen, SelectedFile, Dwg, ModalDialog, Full, Root
        } 

        /// <summary>
        /// Values combine as bits: Pipe is 1 and Duct is 2, so Basic, ExternalReference and
        /// UpdateShape are all 3 and test true for both bits, while Lift is 1 and StaticPressure
        /// and ToStaticPressure are 2. Because these names share values, a switch cannot list two
        /// of them as separate cases, so test the bits with &amp; or HasFlag instead.
        /// </summary>
        [Flags]
        protected enum CalcType : short
        {
            Unknown = 0x00,
            Pipe = 0x01,
            Duct = 0x02,
            // The updates after a change that may touch either: both simulations.
            Basic = Pipe | Duct,
            ExternalReference = Pipe | Duct,
            UpdateShape = Pipe | Duct,
            // The pipe's simulation is the lifting height (揚程), the duct's the static pressure.
            Lift = Pipe,
            StaticPressure = Duct,
            ToStaticPressure = Duct
        }

        public enum CompositionTypes
        {
            Import,
            External,
            CommandAll,
            CommandSel
        }

        public enum SingleTypes
        {
            None,
            // Not given (the diffuser panel when its targets mix single and alternating).
            NotSet = None,
            Single,
            // The single (top) kind of the diffuser panel.
            SingleTop = Single,
            /// <summary>
            /// Double follows SingleTop, which is 1, so Double is 2; None and NotSet are both 0,
            /// the value an unassigned SingleType field holds.
            /// </summary>
            Double
        }

        public enum AggregateTypes
        {
            Default,
            // Not given: the entity's own aggregate flag decides (Command.ChangeParts.cs).
            None = Default,
            Aggregate,
            // The part edit's NonAggregate switch: on makes a non-aggregate item, off an aggregate one.
            On = NonAggregate,
            Off = Aggregate,
            /// <summary>
            /// NonAggregate takes the value after Off, which equals Aggregate (1), so it is 2, the
            /// same value as On. Default and None are both 0, so a field never assigned reads as
            /// not given.
            /// </summary>
            NonAggregate
        }

        public enum RunTypes
        {
            Non,
            External,
            Batch,
            Interrupt
        }

        public enum FindRoomOption
        {
            FloorLowest,
            FloorHighest,
            CeilingLowest,
            CeilingHighest
        }

        protected enum SubMaterialMode
        {
            None,
            ElBox,
            // An electric box run (part 005's piping create sets it for an ElBox).
            Electric = ElBox
        } 

        private enum HatchingTypeFlags
        {
            RC,
            ALC,
            LightweightBlock,
            LightweightPartition
        }

        /// <summary>
        /// Places x before y when a walk from x's first branch, passing through two-connection
        /// nodes, reaches a branching node with a side route that is not parented to that node and
        /// from which the container's search finds y. The search runs with LowerFlag on and
        /// UpperFlag off.
        /// </summary>
        private class Calc_ParentEdgesComparer : System.Collections.Generic.IComparer<ContainerNode>
        {
            private GetRouteArg arg;
            private Container container;
            #region コンストラクタ
            public Calc_ParentEdgesComparer(Container container)
            {
                this.container = container;
                // The route search settings are built once per comparer and reused for every
                // comparison it makes.
                arg = new GetRouteArg();
                arg.UpperFlag = false;
                arg.LowerFlag = true;
                arg.JunctionFlag = true;
                arg.AddInpreMachine = true;
                arg.BoxFlag = true;
            }
            #endregion

            #region IComparer メンバ
            /// <summary>
            /// CompareMain is asked both ways. A consistent pair is one -1 and one 1; for example,
            /// CompareMain(x, y) = -1 with CompareMain(y, x) = 1 returns -1. When both calls return
            /// 1, because neither node reaches the other, or both return -1, the IDs decide, which
            /// keeps the order antisymmetric for sorting.
            /// </summary>
            public virtual int Compare(ContainerNode x, ContainerNode y)
            {
                int compareValue = this.CompareMain(x, y);
                if (compareValue == 0)
                    return 0;
                else if (compareValue == -this.CompareMain(y, x))
                    return compareValue;
                else
                    return x.ID.CompareTo(y.ID);
            }

            private int CompareMain(ContainerNode x, ContainerNode y)
            {
                // Nulls sort after every node: a null x against a node gives 1, and a node against
                // a null y gives -1. Two nulls are the only pair that yields 0.
                if (x == null)
                {
                    if (y == null)
                        return 0;
                    else
                        return 1;
                }
                else if (y == null)
                    return -1;
                // traceNodes records each two-connection node that is passed, so a loop of such
                // nodes cannot cycle forever; a node seen again falls through to the branching
                // check instead.
                ContainerNodeCollection traceNodes = new ContainerNodeCollection();
                ContainerNode node = x.GetBranch(0);
                ContainerNode prevNode = (ContainerNode)x;
                while (node != null)
                {
                    // A node with exactly two connections is a pass-through. The walk steps to the
                    // node on its far side from prevNode and moves prevNode along behind it.
                    if (node.NodeCount == 2 && !traceNodes.Contains(node))
                    {
                        traceNodes.Add(node);
                        ContainerNode beforeNode = (ContainerNode)node;
                        node = node.GetNodeToBranchingNodeOfOtherNodeSide(prevNode);
                        prevNode = beforeNode;
                        continue;
                    }
                    if (node != null)
                    {
                        ContainerNodeCollection suppliedNodes = new ContainerNodeCollection();
                        for (int i = 0; i < node.NodeCount; i++)
                        {
                            ContainerNode routeNode = node.GetRouteNode(i);
                            // A route counts only if it is not already on the walked path, its
                            // Parent is not this branching node, and the container's search from
                            // it includes y. The first such route places x before y.
                            if ((routeNode != null) && (!traceNodes.Contains(routeNode)) &&
                                (!object.ReferenceEquals(routeNode.Parent, node)) &&
                                (container.GetNodesWithParameter(arg, routeNode).Contains(y)))
                                return -1;
                        }
                        // No side route of the branching node reaches y, so x goes after y.
                        return 1;
                    }
                    else
                        return 1;
                }
                // The walk ran out of nodes before reaching any branching node, which also places
                // x after y.
                return 1;
            }
            #endregion
        }

        /// <summary>
        /// Mirrors Calc_ParentEdgesComparer, but the walk starts from x.Parent and the search runs
        /// with UpperFlag on and LowerFlag off. At the branching node it skips the connection whose
        /// indexer entry is the node's own Parent.
        /// </summary>
        private class Calc_BranchEdgesComparer : System.Collections.Generic.IComparer<ContainerNode>
        {
            private GetRouteArg arg;
            private Container container;
            #region コンストラクタ
            public Calc_BranchEdgesComparer(Container container)
            {
                this.container = container;
                arg = new GetRouteArg();
                arg.UpperFlag = true;
                arg.LowerFlag = false;
                arg.JunctionFlag = true;
                arg.AddInpreMachine = true;
                arg.BoxFlag = true;
            }
            #endregion

            #region IComparer メンバ
            public virtual int Compare(ContainerNode x, ContainerNode y)
            {
                int compareValue = this.CompareMain(x, y);
                if (compareValue == 0)
                    return 0;
                else if (compareValue == -this.CompareMain(y, x))
                    return compareValue;
                else
                    return x.ID.CompareTo(y.ID);
            }

            private int CompareMain(ContainerNode x, ContainerNode y)
            {
                if (x == null)
                {
                    if (y == null)
                        return 0;
                    else
                        return 1;
                }
                else if (y == null)
                    return -1;
                ContainerNodeCollection traceNodes = new ContainerNodeCollection();
                ContainerNode node = x.Parent;
                ContainerNode prevNode = (ContainerNode)x;
                while (node != null)
                {
                    if (node.NodeCount == 2 && !traceNodes.Contains(node))
                    {
                        traceNodes.Add(node);
                        ContainerNode beforeNode = (ContainerNode)node;
                        node = node.GetNodeToBranchingNodeOfOtherNodeSide(prevNode);
                        prevNode = beforeNode;
                        continue;
                    }
                    if (node != null)
                    {
                        ContainerNodeCollection suppliedNodes = new ContainerNodeCollection();
                        for (int i = 0; i < node.NodeCount; i++)
                        {
                            ContainerNode routeNode = node.GetRouteNode(i);
                            if ((routeNode != null) && (!traceNodes.Contains(routeNode)) &&
                                (!object.ReferenceEquals(node[i], node.Parent)) &&
                                (container.GetNodesWithParameter(arg, routeNode).Contains(y)))
                                return -1;
                        }
                        return 1;
                    }
                    else
                        return 1;
                }
                return 1;
            }
            #endregion
        }

        protected internal partial class ChangePartsBackupInfo
        {
            public enum ConnectedTypes
            {
                None = 0,
                Construction,
                Design,
                Both,
            } 

            #region メソッド
            /// <summary>
            /// True when the backup holds a design-symbol parts ID; a null ID and an empty ID both
            /// mean there is no design symbol.
            /// </summary>
            public bool IsDesignSymbol() 
            {
                return (string.IsNullOrEmpty(this.DesignSymbolPartsID) == false);
            }
            /// <summary>
            /// Returns a new, empty ChainedItems when the entity or its ChainedItems is null. A
            /// pipe parts cell that is a design symbol yields its free chained items, and any other
            /// entity yields its extend chained items.
            /// </summary>
            public static ChainedItems GetExtendChainedItems(FacilityEntity fEntity)
            {
                var chainedItems = new ChainedItems();
                if ((fEntity != null) && (fEntity.ChainedItems != null))
                {
                    if (fEntity.IsPipe_PartsCell() && fEntity.IsDesignSymbol())
                        chainedItems = fEntity.ChainedItems.GetFreeChainedItems();
                    else
                        chainedItems = fEntity.ChainedItems.GetExtendChainedItems();
                }
                return chainedItems;
            }
            #endregion
        }

        protected class CompositeDrawingDlgParam
        {
            #region メンバ変数
            public bool IsImportArchiBaseLine;
            public bool IsFileNameGroup;
            public ValleLia.Math.Point MoveVector;
            #endregion

            #region コンストラクタ
            /// <summary>
            /// The constructor sets nothing, so both flags start false and MoveVector holds its
            /// type's default.
            /// </summary>
            public CompositeDrawingDlgParam()
            {
            }
            #endregion
        }
    }
}
