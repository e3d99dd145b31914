/*
 * Keeps each container node's scratch state for a remake pass: a WorkFlag bitmask saying what must
 * be rebuilt, plus work data held as stacks of paths, full paths, shape types, angles and sizes, a
 * duct parameter settings set, chained items and a few copied attributes. The flag setters spread
 * a flag from a node to its parent and branches, and CreateRemakeFlag and the _AroundRouteNode
 * checks read the flags back. The path getters pop the top string, split it on '|', return one
 * segment and push the whole string or its remainder back, so repeated calls read segments in
 * order. Hidden viewport IDs and three correction marks are stored as keys in the duct parameter
 * set. ClearWorkData and CopyWorkData reset this state or carry it from one node to another.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Databases;

namespace ValleLia.Entities.Facility
{
    public partial class ContainerNode
    {
        /// <summary>
        /// Pending work as bits. The many alias names share the base bits, so OR-ing two names of
        /// one bit (Size and Resize are both 0x0008) adds nothing, and testing one alias tests
        /// every name of that bit. Full also covers 0x4000, which no name here uses.
        /// </summary>
        [Flags]
        public enum WorkFlag : ushort
        {
            None = 0x0000,
            RemakeUnconditional = 0x0001,
            RemakeShape = 0x0002,
            RemakePoint = 0x0004,
            RemakeSize = 0x0008,
            RemakeAttribute = 0x0010,
            Remake = 0x0020,
            RemakeMove = 0x0040,
            RemakeSingle = 0x0080,
            RemakeDelete = 0x0100,
            /// <summary>
            /// CreateRemakeFlag treats this bit on its own (NewEntity aside) as no remake.
            /// </summary>
            CopyWorkData = 0x0200,
            RemakePacking = 0x0400,
            ClearFakedLength = 0x0800,
            Spot3Points = 0x1000,
            RemakeReallocate = 0x2000,
            /// <summary>
            /// CreateRemakeFlag, both SetRemakeFlag_AroundNode overloads and CopyWorkData mask this
            /// bit out, so it marks a node as new without counting as pending work.
            /// </summary>
            NewEntity = 0x8000,
            Full = 0xFFFF,
            // Every work bit but NewEntity: the IsXxx checks mask with it.
            Offing = Full & ~NewEntity,
            // Names the other files use for the bits above.
            On = Remake,
            RemakeFlag = Remake,
            RemakeJoint = Remake,
            FlagOr = RemakeSize,
            InitAll = RemakeUnconditional,
            // Names the commands use (parts 013, 028) for the same work.
            Default = Remake,
            Move = RemakeMove,
            MakeType = RemakeShape,
            DrawJoint = RemakeShape,
            DrawPort = RemakePoint,
            ChainedItem = RemakePoint,
            ChainItem = RemakePoint,
            ChainUpdate = RemakePoint,
            ChainedItem_MoveRouteLimit_Flag = RemakeMove,
            FullIDChanged = RemakeAttribute,
            ReplaceParts = RemakeAttribute,
            OnlyAddEntity = NewEntity,
            e_Parts_ChangeParts_AllReset = RemakeUnconditional,
            e_Parts_ChangeParts_SplitReset = RemakeShape,
            // Names the entity classes of this part use when they ask their container to remake.
            FacilityEntityAll = RemakeUnconditional,
            RemakeById = RemakeUnconditional,
            NodePartsFullPathID = RemakeAttribute,
            FabricateEnd = RemakeAttribute,
            Container = Remake,
            Draw = Remake,
            BindLength = RemakeShape,
            ExtentChanged = RemakeShape,
            NewPartsDisplayOnly = RemakeSingle,
            ReloadMovement = RemakeMove,
            // Names part 012's edit commands use: a size edit replaces the parts (Replace), an
            // edit resets the outlet and its box (ResetEntity), resizes the node (Resize), forces
            // a reversed joint or a main node to be remade (UpdateReverse) and remakes the routes
            // around it (UpdateExtend).
            Replace = ReplaceParts,
            ResetEntity = RemakeUnconditional,
            Resize = RemakeSize,
            UpdateReverse = RemakeUnconditional,
            UpdateExtend = Remake,
            // Names part 026's commands use: the refrigerant pipes' sizes are adjusted
            // (AdjustRefrigerantPipe), a container's node is deleted (ContainerDelete).
            AdjustRefrigerantPipe = RemakeSize,
            ContainerDelete = RemakeDelete,
            // Marks the unit chart save/load commands put on a container's nodes: a node set up
            // with its own ID as work ID before the copy keeps it in the copy (CopyWorkData); a
            // node left out of the copied entities is dropped by ReviseContainer (RemakeDelete).
            Create = CopyWorkData,
            FromWorkID = CopyWorkData,
            FindB = CopyWorkData,
            Replaced = CopyWorkData,
            LockPane = RemakeDelete,
            Invalid = RemakeDelete,
            InvalidID = RemakeDelete,
            InvalidNode = RemakeDelete,
            ForcingCreateID = RemakeDelete,
            FindA = RemakeDelete,
            WantDelete = RemakeDelete,
            NotContainerLine = RemakeDelete,
            DisConnection = RemakeDelete,
            // Names part 005's commands use for the same work: a size, parts or height copy
            // (Size, PartsSubset, Height, as GetContainerNodeWorkFlag gives them), a remake of the
            // routes (Connect, RouteRefresh, ReplaceContainer, RemakeParentAndChildren), a reset
            // (ResetRoute), a moved point (Layout, OP_BRING), a reshaped joint or notch.
            Size = RemakeSize,
            PartsSubset = RemakeAttribute,
            Height = RemakePoint,
            Layout = RemakePoint,
            OP_BRING = RemakePoint,
            Connect = Remake,
            RouteRefresh = Remake,
            ReplaceContainer = Remake,
            RemakeParentAndChildren = Remake,
            ResetRoute = RemakeUnconditional,
            Protect = RemakeAttribute,
            ContainerStart = RemakeAttribute,
            ContainerEnd = RemakeAttribute,
            SketchPartsSubSetID = RemakeAttribute,
            RefreshSubSetShape = RemakeShape,
            DuctWiderBoth = RemakeShape,
            SketchMembers = RemakeShape,
            SketchFormat = RemakeShape,
            NotchStart = RemakeShape,
            NotchEnd = RemakeShape,
            NotchKajo = RemakeShape
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOnNewEntityFlag()
        {
            return (this.Wflag & WorkFlag.NewEntity) != WorkFlag.None;
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public bool CreateRemakeFlag()
        {
            switch (this.Wflag & ~WorkFlag.NewEntity)
            {
                case WorkFlag.None:
                case WorkFlag.RemakeMove:
                case WorkFlag.CopyWorkData:
                    return false;
            }
            if (this.IsRemakeSingle())
            {
                return false;
            }
            return !this.IsOnRemakeDelete();
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOnRemakeMove_AroundRouteNode()
        {
            int nodeIndex = 0;
            // && binds tighter than ||, so a node with a parent checks indexes 0..BranchNodeCount
            // (one slot more than its branches), and one without a parent checks
            // 0..BranchNodeCount-1. With two branches and a parent the loop reads indexes 0, 1 and
            // 2.
            while (this.parent != null && nodeIndex < this.BranchNodeCount + 1 || nodeIndex < this.BranchNodeCount)
            {
                ContainerNode routeNode = this.GetRouteNode(nodeIndex);
                // GetRouteNode may give null for an index, and that index is skipped.
                if (routeNode != null && routeNode.IsOnRemakeMove())
                {
                    return true;
                }
                nodeIndex++;
            }
            // GC.KeepAlive(this) keeps the node reachable up to this point and has no effect on
            // the result; most methods here end with the same call.
            GC.KeepAlive(this);
            return false;
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsOnRemakeDelete_AroundRouteNode()
        {
            int nodeIndex = 0;
            while (this.parent != null && nodeIndex < this.BranchNodeCount + 1 || nodeIndex < this.BranchNodeCount)
            {
                ContainerNode routeNode = this.GetRouteNode(nodeIndex);
                if (routeNode != null && routeNode.IsOnRemakeDelete())
                {
                    return true;
                }
                nodeIndex++;
            }
            GC.KeepAlive(this);
            return false;
        }
        
        /// <summary>
        /// ORs flag into this node and its neighbours and records each node it touches in nodes, so
        /// every node is added at most once. The list also keeps the recursion from going back and
        /// forth between a parent and its branch. A node enters only when it has no work bits
        /// besides NewEntity or its movement reports CanTrim. A node that already has work and
        /// cannot trim is neither changed nor walked.
        /// </summary>
        public void SetRemakeFlag_AroundNode(WorkFlag flag, ref List<ContainerNode> nodes)
        {
            if ((this.Wflag & ~WorkFlag.NewEntity) == WorkFlag.None || this.movement.CanTrim())
            {
                // The flag is ORed only when the node is first added, so a node already in the
                // list keeps its flags, but its parent and branches are still visited.
                if (!nodes.Contains(this))
                {
                    nodes.Add(this);
                    this.Wflag |= flag;
                }
                ContainerNode containerNode = this.parent;
                if (containerNode != null)
                {
                    // A parent that can change parts is walked recursively, unless it is already
                    // in the list. One that can only be trimmed gets the flag, but the walk stops
                    // there.
                    if (containerNode.movement.CanChangeParts())
                    {
                        if (!nodes.Contains(containerNode))
                            this.parent.SetRemakeFlag_AroundNode(flag, ref nodes);
                    }
                    else if (this.parent.movement.CanTrim())
                    {
                        ContainerNode value = this.parent;
                        if (!nodes.Contains(value))
                        {
                            nodes.Add(this.parent);
                            this.parent.Wflag |= flag;
                        }
                    }
                }
                // Branches get the same treatment as the parent: one that can change parts is
                // walked recursively, and one that can only be trimmed gets the flag and is added,
                // but the walk goes no further through it.
                for (int branchIndex = 0; branchIndex < this.BranchNodeCount; branchIndex++)
                {
                    if (this.get_Branch(branchIndex).movement.CanChangeParts())
                    {
                        if (!nodes.Contains(this.get_Branch(branchIndex)))
                            this.get_Branch(branchIndex).SetRemakeFlag_AroundNode(flag, ref nodes);
                    }
                    else if (this.get_Branch(branchIndex).movement.CanTrim() && !nodes.Contains(this.get_Branch(branchIndex)))
                    {
                        ContainerNode branch = this.get_Branch(branchIndex);
                        branch.Wflag |= flag;
                        nodes.Add(this.get_Branch(branchIndex));
                    }
                }
            }
            GC.KeepAlive(this);
        }
        
        public void SetRemakeFlag_AroundNode(WorkFlag flag)
        {
            if ((this.Wflag & ~WorkFlag.NewEntity) == WorkFlag.None || this.movement.CanTrim())
            {
                this.Wflag |= flag;
                ContainerNode containerNode = this.parent;
                if (containerNode != null)
                {
                    if (containerNode.movement.CanChangeParts())
                    {
                        this.parent.SetRemakeFlag_AroundNode(flag);
                    }
                    else if (this.parent.movement.CanTrim())
                    {
                        this.parent.Wflag |= flag;
                    }
                }
                for (int branchIndex = 0; branchIndex < this.BranchNodeCount; branchIndex++)
                {
                    if (this.get_Branch(branchIndex).movement.CanChangeParts())
                    {
                        this.get_Branch(branchIndex).SetRemakeFlag_AroundNode(flag);
                    }
                    else if (this.get_Branch(branchIndex).movement.CanTrim())
                    {
                        ContainerNode branch = this.get_Branch(branchIndex);
                        branch.Wflag |= flag;
                    }
                }
            }
            GC.KeepAlive(this);
        }
        
        public void SetRemakeFlagOr_AroundNode(WorkFlag flag)
        {
            this.Wflag |= flag;
            for (int nodeIndex = 0; nodeIndex < this.BranchNodeCount + ((this.parent != null) ? 1 : 0); nodeIndex++)
            {
                List<ContainerNode> nodesToRouteNode = this.GetNodesToRouteNode(nodeIndex);
                if (nodesToRouteNode != null)
                {
                    if (nodesToRouteNode.Count > 1)
                    {
                        for (int i = 0; i < nodesToRouteNode.Count; i++)
                        {
                            ContainerNode node = nodesToRouteNode[i];
                            node.Wflag |= flag;
                        }
                    }
                }
            }
            GC.KeepAlive(this);
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsWorkNull()
        {
            return this.workParameter == null;
        }
        
        public void ClearWorkData([MarshalAs(UnmanagedType.U1)] bool workFlagClear, [MarshalAs(UnmanagedType.U1)] bool ductParameterClear)
        {
            if (workFlagClear)
            {
                this.Flag = WorkFlag.None;
            }
            this.workID = 0u;
            if (this.workParameter != null)
            {
                if (!ductParameterClear)
                {
                    WorkParameter workParameter = new WorkParameter();
                    workParameter.DuctParameter = this.workParameter.DuctParameter;
                    workParameter.ChainedItems = this.workParameter.ChainedItems;
                    this.workParameter = workParameter;
                }
                else
                {
                    this.workParameter = null;
                }
            }
        }
        
        public void ClearWorkData()
        {
            this.ClearWorkData(true, true);
        }
        
        public void CopyWorkData(ContainerNode node)
        {
            this.Flag = WorkFlag.None;
            this.workParameter = new WorkParameter();
            // NewEntity is masked out, so the copy is never marked as a new entity by its source.
            this.Flag = node.Wflag & ~WorkFlag.NewEntity;
            this.workID = node.workID;
            if (node.Work.Path != null && node.Work.Path.Count > 0)
            {
                this.Work.Path.Push(node.Work.Path.Peek());
            }
            if (node.Work.FullPath != null && node.Work.FullPath.Count > 0)
            {
                this.Work.FullPath.Push(node.Work.FullPath.Peek());
            }
            if (node.Work.ShapeType != null && node.Work.ShapeType.Count > 0)
            {
                this.Work.ShapeType.Push(node.Work.ShapeType.Peek());
            }
            if (node.Work.Angle != null && node.Work.Angle.Count > 0)
            {
                this.Work.Angle.Push(node.Work.Angle.Peek());
            }
            if (node.Work.Size != null && node.Work.Size.Count > 0)
            {
                this.Work.Size.Push(node.Work.Size.Peek());
            }
            SettingsProvider parameter;
            if (node.Work.DuctParameter != null && node.Work.DuctParameter.Count > 0)
            {
                parameter = node.Work.DuctParameter.Clone();
                this.Work.DuctParameter = parameter;
            }
            if (node.Work.BendRouteParameter != null)
            {
                parameter = node.Work.BendRouteParameter.Clone();
                this.Work.BendRouteParameter = parameter;
            }
            ChainedItems chainedItems = node.Work.ChainedItems;
            this.Work.ChainedItems.Copy(chainedItems);
            this.Work.LayerID = node.Work.LayerID;
            this.Work.IsSingle = node.Work.IsSingle;
            this.Work.BaseFloorName = node.Work.BaseFloorName;
            this.Work.FlowVolume = node.Work.FlowVolume;
            this.Work.AirVolume = node.Work.AirVolume;
            GC.KeepAlive(this);
        }
        
        public void SetWorkCEQItem(CEQItem item)
        {
            this.CEQCodeNo = item.CEQNo + " : ";
            if (!string.IsNullOrEmpty(item.BECodeBefore))
            {
                this.CEQCodeNo += item.BECodeBefore + " ⇒ ";
            }
            this.CEQCodeNo += item.BECode;
            this.Work.LayerID = item.LayerID;
            this.Work.BaseFloorName = item.IfcBaseFloor;
            // item.Facility is read without a null check, so it must be set.
            CEQFacilityItem facility = item.Facility;
            this.Work.IsSingle = facility.IsSingle;
            CEQPipeItem pipe = item.Pipe;
            // Flow and air volume are written only when the item has a pipe or a duct part. If it
            // has neither, the values already on the node stay.
            if (pipe != null)
            {
                this.Work.FlowVolume = pipe.FlowVolume;
            }
            CEQDuctItem duct = item.Duct;
            if (duct != null)
            {
                this.Work.AirVolume = duct.AirVolume;
            }
        }
        
        public void ClearWorkPaths()
        {
            if (this.Work.FullPath != null)
            {
                this.Work.FullPath.Clear();
            }
            if (this.Work.Path != null)
            {
                this.Work.Path.Clear();
            }
            GC.KeepAlive(this);
        }
        
        public string GetWorkPath(ContainerNode route)
        {
            int segmentIndex = 2;
            // An empty string comes back when there is no Path stack or it is empty.
            string result = "";
            if (this.Work.Path != null)
            {
                if (this.parent != null)
                {
                    segmentIndex = ((!this.IsNodeSide(route, this.parent)) ? ((this.BranchNodeCount <= 0 || !this.IsNodeSide(route, this.get_Branch(0))) ? 2 : 1) : 0);
                }
                else if (this.BranchNodeCount > 0 && this.IsNodeSide(route, this.get_Branch(0)))
                {
                    segmentIndex = 0;
                }
                else if (this.BranchNodeCount > 1 && this.IsNodeSide(route, this.get_Branch(1)))
                {
                    segmentIndex = 1;
                }
                else
                {
                    segmentIndex = 2;
                }
                if (this.Work.Path.Count > 0)
                {
                    string text = this.Work.Path.Pop();
                    char[] separator = new char[]
                    {
                        '|'
                    };
                    string[] array = text.Split(separator);
                    if (array.Length > segmentIndex && segmentIndex >= 0)
                    {
                        result = array[segmentIndex];
                    }
                    else if (array.Length > 0)
                    {
                        result = array[0];
                    }
                    this.SetWorkPath(text);
                }
            }
            return result;
        }
        
        public string GetWorkPath()
        {
            string text = null;
            if (this.Work.Path != null && this.Work.Path.Count > 0)
            {
                string text2 = this.Work.Path.Pop();
                if (!string.IsNullOrEmpty(text2))
                {
                    char[] separator = new char[]
                    {
                        '|'
                    };
                    string[] array = text2.Split(separator);
                    // A proxy node with exactly two segments returns null and pushes the whole
                    // string back untouched, so its entry is never split.
                    if (!this.movement.IsProxy() || array.Length != 2)
                    {
                        text2 = "";
                        int segmentCount = array.Length;
                        if (segmentCount > 0)
                        {
                            text = array[0];
                        }
                        if (segmentCount > 1)
                        {
                            text2 = array[1];
                            for (int i = 2; i < segmentCount; i++)
                            {
                                text2 += "|" + array[i];
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(text2))
                    {
                        this.SetWorkPath(text2);
                    }
                }
            }
            return text;
        }
        
        public string GetWorkFullPath(ContainerNode route)
        {
            string result = "";
            if (this.Work.FullPath != null)
            {
                int segmentIndex = this.GetPortNo(route) - 1;
                if (this.Work.FullPath.Count > 0)
                {
                    string text = this.Work.FullPath.Pop();
                    char[] separator = new char[]
                    {
                        '|'
                    };
                    string[] array = text.Split(separator);
                    int segmentCount = array.Length;
                    if (segmentCount > segmentIndex && segmentIndex >= 0)
                    {
                        result = array[segmentIndex];
                    }
                    else if (segmentCount > 0)
                    {
                        result = array[0];
                    }
                    this.SetWorkFullPath(text);
                }
            }
            return result;
        }
        
        public string GetWorkFullPath([MarshalAs(UnmanagedType.U1)] bool original)
        {
            string text = null;
            if (this.Work.FullPath != null && this.Work.FullPath.Count > 0)
            {
                string text2 = this.Work.FullPath.Pop();
                if (!original)
                {
                    char[] separator = new char[]
                    {
                        '|'
                    };
                    string[] array = text2.Split(separator);
                    if (!this.movement.IsProxy() || array.Length != 2)
                    {
                        text2 = "";
                        int segmentCount = array.Length;
                        if (segmentCount > 0)
                        {
                            text = array[0];
                        }
                        if (segmentCount > 1)
                        {
                            text2 = array[1];
                            for (int i = 2; i < segmentCount; i++)
                            {
                                text2 += "|" + array[i];
                            }
                        }
                    }
                    if (!string.IsNullOrEmpty(text2))
                    {
                        // When the second segment parses to a PartsID with IsEmptyItemID true and
                        // Path holds no entries, the remainder moves onto the Path stack instead
                        // of going back to FullPath. A non-empty remainder always has at least two
                        // segments, so array[1] exists here.
                        if (new PartsID(array[1]).IsEmptyItemID() && (this.Work.Path == null || this.Work.Path.Count == 0))
                        {
                            this.SetWorkPath(text2);
                        }
                        else
                        {
                            this.SetWorkFullPath(text2);
                        }
                    }
                }
                else
                {
                    this.SetWorkFullPath(text2);
                    text = text2;
                }
            }
            return text;
        }
        
        public string GetWorkFullPath()
        {
            return this.GetWorkFullPath(false);
        }
        
        public List<string> GetWorkPathList()
        {
            List<string> list = new List<string>();
            if (this.Work.Path != null && this.Work.Path.Count > 0)
            {
                string text = this.Work.Path.Peek();
                char[] separator = new char[]
                {
                    '|'
                };
                string[] array = text.Split(separator);
                for (int i = 0; i < array.Length; i++)
                {
                    if (!string.IsNullOrEmpty(array[i]))
                    {
                        list.Add(array[i]);
                    }
                }
            }
            GC.KeepAlive(this);
            return list;
        }
        
        public void SetWorkPath(string path)
        {
            if (this.Work.Path == null)
            {
                Stack<string> stack = new Stack<string>();
                this.Work.Path = stack;
            }
            this.Work.Path.Push(path);
            GC.KeepAlive(this);
        }
        
        public void SetWorkFullPath(string fullpath)
        {
            if (this.Work.FullPath == null)
            {
                Stack<string> stack = new Stack<string>();
                this.Work.FullPath = stack;
            }
            this.Work.FullPath.Push(fullpath);
            GC.KeepAlive(this);
        }
        
        public string GetWorkShapeType()
        {
            if (this.Work.ShapeType != null && this.Work.ShapeType.Count != 0)
            {
                string result = this.Work.ShapeType.Pop();
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return "";
        }
        
        public void SetWorkShapeType(string shapeType)
        {
            if (this.Work.ShapeType == null)
            {
                Stack<string> stack = new Stack<string>();
                this.Work.ShapeType = stack;
            }
            this.Work.ShapeType.Push(shapeType);
            GC.KeepAlive(this);
        }
        
        public double GetWorkAngle()
        {
            if (this.Work.Angle != null && this.Work.Angle.Count != 0)
            {
                double result = this.Work.Angle.Pop();
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return 0.0;
        }
        
        public void SetWorkAngle(double angle)
        {
            if (this.Work.Angle == null)
            {
                Stack<double> stack = new Stack<double>();
                this.Work.Angle = stack;
            }
            this.Work.Angle.Push(angle);
            GC.KeepAlive(this);
        }
        
        public void ClearWorkSize()
        {
            if (this.Work.Size != null)
            {
                this.Work.Size.Clear();
            }
            GC.KeepAlive(this);
        }
        
        public int CountWorkSize()
        {
            if (this.Work.Size == null)
            {
                return 0;
            }
            int count = this.Work.Size.Count;
            GC.KeepAlive(this);
            return count;
        }
        
        public Size GetWorkSize()
        {
            if (this.Work.Size != null && this.Work.Size.Count != 0)
            {
                Size result = this.Work.Size.Pop();
                GC.KeepAlive(this);
                return result;
            }
            GC.KeepAlive(this);
            return null;
        }
        
        public void SetWorkSize(Size size)
        {
            if (this.Work.Size == null)
            {
                Stack<Size> stack = new Stack<Size>();
                this.Work.Size = stack;
            }
            this.Work.Size.Push(size);
            GC.KeepAlive(this);
        }
        
        public ChainedItems GetWorkChainedItems(Size size)
        {
            if (this.Work.ChainedItems != null && this.Work.ChainedItems.Count != 0)
            {
                if (size != null && !size.IsEmpty())
                {
                    ChainedItems chainedItems = new ChainedItems();
                    ChainedItems chainedItems2 = this.Work.ChainedItems;
                    chainedItems.Copy(chainedItems2);
                    GC.KeepAlive(this);
                    return chainedItems;
                }
                GC.KeepAlive(this);
                return null;
            }
            GC.KeepAlive(this);
            return null;
        }
        
        public void SetWorkChainedItems(Point point, ChainedItems items, Point edgeRouteVector, double limitAngle)
        {
            this.SetWorkChainedItems(point, items);
            if (this.Work.ChainedItems != null && this.Work.ChainedItems.Count > 0)
            {
                double usedLimit = limitAngle;
                // A limit under 0.001 counts as unset and is replaced by 2.0. For example
                // limitAngle 0 gives usedLimit 2.0.
                if (limitAngle < 0.001)
                {
                    usedLimit = 2.0;
                }
                ChainedItem chainedItem = null;
                double rotateAngle = 0.0;
                foreach (ChainedItem current in this.Work.ChainedItems.Values)
                {
                    double itemAngle = Angle.ReviseHalf180(current.Vector.Angle(edgeRouteVector));
                    if (!Angle.IsNear(itemAngle, 0.0) && itemAngle < usedLimit)
                    {
                        // A second candidate makes the choice ambiguous, so the candidate is
                        // cleared and the search stops.
                        if (chainedItem != null)
                        {
                            chainedItem = null;
                            break;
                        }
                        chainedItem = current;
                        rotateAngle = itemAngle;
                    }
                }
                if (chainedItem != null)
                {
                    // The rotation axis is the unit normal of the plane spanned by the item's
                    // vector and the edge vector.
                    Point point2 = Point.Cross(chainedItem.Vector, edgeRouteVector);
                    Point point3 = point2.UnitVector();
                    Matrix matrix = Matrix.RotationV(point3, rotateAngle);
                    Point point4 = chainedItem.Vector * matrix;
                    // The sign of the rotation is not known in advance. If turning by +angle
                    // leaves the item not parallel to the edge, -angle is used instead.
                    if (!point4.IsParallel(edgeRouteVector))
                    {
                        matrix = Matrix.RotationV(point3, -rotateAngle);
                    }
                    this.Work.ChainedItems.VectorRotate(matrix);
                }
            }
            GC.KeepAlive(this);
        }
        
        public void SetWorkChainedItems(Point point, ChainedItems items)
        {
            this.SetWorkChainedItems(items);
            if (this.Work.ChainedItems != null && this.Work.ChainedItems.Count > 0)
            {
                Point orignPoint = this.movement.OrignPoint;
                Point point2 = orignPoint - point;
                this.Work.ChainedItems.Move(point2);
                this.Work.ChainedItems.SetCenterPoint();
            }
            GC.KeepAlive(this);
        }
        
        public void SetWorkChainedItems(ChainedItems items)
        {
            if (this.Work.ChainedItems == null)
            {
                ChainedItems chainedItems = new ChainedItems();
                this.Work.ChainedItems = chainedItems;
            }
            this.Work.ChainedItems.Clear();
            if (items != null && items.Count > 0)
            {
                this.Work.ChainedItems.Copy(items);
            }
            GC.KeepAlive(this);
        }
        
        public void SetWorkHideViewportIDs(List<uint> hideViewportIDs)
        {
            if (hideViewportIDs != null && hideViewportIDs.Count != 0)
            {
                string text = "";
                foreach (uint current in hideViewportIDs)
                {
                    string separator = ",";
                    text += current + separator;
                }
                if (this.Work.DuctParameter == null)
                {
                    SettingsProvider settingsProvider = new SettingsProvider();
                    this.Work.DuctParameter = settingsProvider;
                }
                this.Work.DuctParameter.SetValue("HideViewportIDs_IDsList", text);
                GC.KeepAlive(this);
                return;
            }
            GC.KeepAlive(this);
        }
        
        public List<uint> GetWorkHideViewportIDs()
        {
            List<uint> list = new List<uint>();
            if (this.Work.DuctParameter == null)
            {
                return list;
            }
            string @string = this.Work.DuctParameter.GetString("HideViewportIDs_IDsList", "");
            char[] separator = new char[]
            {
                ','
            };
            string[] array = @string.Split(separator);
            for (int i = 0; i < array.Length; i++)
            {
                uint viewportID = StringConvert.ToUInt32(array[i]);
                if (viewportID != 0u)
                {
                    list.Add(viewportID);
                }
            }
            GC.KeepAlive(this);
            return list;
        }
        
        public void SetWorkHideViewportIDsNotCorrect()
        {
            if (this.Work.DuctParameter == null)
            {
                SettingsProvider settingsProvider = new SettingsProvider();
                this.Work.DuctParameter = settingsProvider;
            }
            this.Work.DuctParameter.SetValue("HideViewportIDs_NotCorrect", "true");
            GC.KeepAlive(this);
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsWorkHideViewportIDsNotCorrect()
        {
            if (this.Work.DuctParameter == null)
            {
                return false;
            }
            bool result = this.Work.DuctParameter.ContainsKey("HideViewportIDs_NotCorrect");
            GC.KeepAlive(this);
            return result;
        }
        
        public void SetWorkHideViewportIDsNotStartCorrect()
        {
            if (this.Work.DuctParameter == null)
            {
                SettingsProvider settingsProvider = new SettingsProvider();
                this.Work.DuctParameter = settingsProvider;
            }
            this.Work.DuctParameter.SetValue("HideViewportIDs_NotStartCorrect", "true");
            GC.KeepAlive(this);
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsWorkHideViewportIDsNotStartCorrect()
        {
            if (this.Work.DuctParameter == null)
            {
                return false;
            }
            bool result = this.Work.DuctParameter.ContainsKey("HideViewportIDs_NotStartCorrect");
            GC.KeepAlive(this);
            return result;
        }
        
        public void SetWorkHideViewportIDsNotEndCorrect()
        {
            if (this.Work.DuctParameter == null)
            {
                SettingsProvider settingsProvider = new SettingsProvider();
                this.Work.DuctParameter = settingsProvider;
            }
            this.Work.DuctParameter.SetValue("HideViewportIDs_NotEndCorrect", "true");
            GC.KeepAlive(this);
        }
        
        [return: MarshalAs(UnmanagedType.U1)]
        public bool IsWorkHideViewportIDsNotEndCorrect()
        {
            if (this.Work.DuctParameter == null)
            {
                return false;
            }
            bool result = this.Work.DuctParameter.ContainsKey("HideViewportIDs_NotEndCorrect");
            GC.KeepAlive(this);
            return result;
        }
        
        public void SetWorkDataAndWorkFlag(string shapeType, string shapePath, SettingsProvider ductJointData, double angle)
        {
            if (!string.IsNullOrEmpty(shapePath))
            {
                this.Flag = WorkFlag.RemakeShape;
                if (this.Work.FullPath != null)
                {
                    this.Work.FullPath.Clear();
                }
                this.SetWorkFullPath(shapePath);
                if (this.Work.ShapeType != null)
                {
                    this.Work.ShapeType.Clear();
                }
                this.SetWorkShapeType(shapeType);
                if (this.Work.Angle != null)
                {
                    this.Work.Angle.Clear();
                }
                this.SetWorkAngle(angle);
                this.Work.DuctParameter = ductJointData;
            }
        }
        
        public void SetWorkDataAndWorkFlag(string shapeType, string shapePath, SettingsProvider ductJointData)
        {
            if (!string.IsNullOrEmpty(shapePath))
            {
                this.Flag = WorkFlag.RemakeShape;
                if (this.Work.Path != null)
                {
                    this.Work.Path.Clear();
                }
                this.SetWorkPath(shapePath);
                if (this.Work.ShapeType != null)
                {
                    this.Work.ShapeType.Clear();
                }
                this.SetWorkShapeType(shapeType);
            }
            if (ductJointData != null && ductJointData.Count > 0)
            {
                this.Wflag |= WorkFlag.RemakePoint;
                this.Work.DuctParameter = ductJointData;
            }
        }
        
        public override string ToString()
        {
            string result = "" + this.ShapeType + " (ID:" + this.id + ",Branch=" + this.BranchNodeCount + ")";
            GC.KeepAlive(this);
            return result;
        }
        
        public void DebugMsg_PointVector(string msg)
        {
            if (!Application.Debug)
            {
                GC.KeepAlive(this);
                return;
            }
            if (this.IsRoute())
            {
                Point vector = this.movement.Vector;
                Line line = this.movement.GetLine();
                Line line2 = this.movement.GetLine();
                Application.Message.Debug("DbMessage", msg + " routeID = " + this.id + " S =" + line2.S.ToString() + " E = " + line.E.ToString() + " Vector = " + vector.ToString());
            }
            else
            {
                Point normal = this.movement.Normal;
                Point vector2 = this.movement.Vector;
                Point orignPoint = this.movement.OrignPoint;
                Application.Message.Debug("DbMessage", msg + " bunkiID = " + this.id + " Orign =" + orignPoint.ToString() + " Vector = " + vector2.ToString() + " Normal = " + normal.ToString());
            }
            GC.KeepAlive(this);
        }

        public void DebugMsg_Attribute(string msg)
        {
            if (!Application.Debug)
            {
                GC.KeepAlive(this);
                return;
            }
            Application.Message.Debug("DbMessage", msg + " ID = " + this.id + this.ToString());
            GC.KeepAlive(this);
        }

        public class GetBetweenTwoNodesArg
        {
            public Database Database;
            public ContainerNode EndNode;
            public List<uint> PrecedenceIDs;
            public bool NotDelExist;
        }
        
        public class GetBetweenNodesData
        {
            public ContainerNode Node;
            public ContainerNode BeforeNode;
            public ContainerNode MainNode;
            public List<ContainerNode> FindNodes;
            public int NodeIndex;
            public double MinimumLength;
            public double LengthBak;
            public bool WedgeIn;
            public bool Started;
            public Line Line;
            public Point BeforePoint;
            public double Len;
            public double MinLength;
        }
    }
}
