/*
 * Writes a CSV of route information for ReBro To Go, built from the Container entities of the
 * current document and of each external reference database. The file-level OutputRouteInfo gathers
 * containers while entities are buffered, and filters start nodes by the entity-tree ID sets when
 * those exist. For each container, it groups every non-junction start node with the nodes returned
 * by GetNodesWithParameter. Each node in a group becomes one line: the group number, a GUID built
 * from the external ID and node ID, a length, a branch count and the GUIDs of branch neighbours in
 * the same group, ordered by port number. The group number is passed by reference, so it keeps
 * counting across containers and databases.
 */
namespace ValleLia.Commands.Facility
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using static ValleLia.Application;
    using ValleLia.Databases;
    using ValleLia.Drawing;
    using ValleLia.Entities.Facility;
    using ValleLia.Forms;
    using ValleLia.Math;
    using ValleLia.Tools;
    using SpreadsheetGear;

    /// <summary>
    /// 2020.08.26 ReBro To Go用の経路情報出力
    /// </summary>
    public class RebroToGoRouteInfo : Command
    {
        /////////////////////////////////////////////////////////////////////
        // Constructors

        /// <summary>
        /// 2020.08.13 コンストラクター
        /// </summary>
        public RebroToGoRouteInfo()
            : base()
        {
        }

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="cmd"></param>
        /// <param name="args"></param>
        /// <param name="selectEntity"></param>
        /// <returns></returns>
        public override bool OnInitialize(string[] cmd, string[] args, SelectEntity selectEntity)
        {
            return true;
        }
        
        /// <summary>
        /// 2020.08.24 コマンド開始
        /// </summary>
        public override void OnStart()
        {
            // 経路情報出力
            string path = "経路情報.csv";
            // The directory string is joined to the file name by plain concatenation, so
            // RouteInfoDir must already end with a path separator for the file to land inside it.
            this.OutputRouteInfo(((ValleLia.Drawing.Document)this.Document).ToRebroToGoInfo.RouteInfoDir + path);
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// 2020.08.24 コマンド終了
        /// </summary>
        public override void OnEnd()
        {
        }
        
        /// <summary>
        /// 2020.08.24 ノード単位の経路情報生成
        /// </summary>
        private void OutputRouteInfo(ContainerNode node, int externalID, uint containerNo, ContainerNodeCollection samePurposeNodes, List<string> output)
        {
            // A node whose ID is 0 gets no line of its own; when such a node shows up as a branch,
            // OutputBranchRouteInfo tries to replace it with a node beyond it.
            if (node.ID == 0)
            {
                GC.KeepAlive(this);
                return;
            }

            // GUID
            string line = string.Format("\"{0}\",\"{1}\"", 
                containerNo,
                this.GetRebroToGoGUID(externalID, node.ID));

            // 長さ
            if ( node.IsRoute() )
            {
                // For route nodes, the length comes from GetCenterLineLength and is rounded by
                // Calc.Round to zero digits before it is written.
                double        length        = this.GetCenterLineLength(node);
                const string  formatString  = ",\"{0}\"";
                line += string.Format(formatString, Calc.Round(length, 0));
            }
            else
            {
                // Non-route nodes still get a length column of "0", so every line keeps the same
                // column layout before the branch count.
                line += ",\"0\"";
            }

            // 枝
            string parts = "";
            int count = 0;
            // Neighbours come in port order, so the branch GUIDs are written in that order;
            // neighbours outside the current group are skipped.
            foreach( ContainerNode innerNode in this.GetAroundNodesWithPortNoSort(node))
            {
                if (!samePurposeNodes.Contains(innerNode))
                {
                    continue;
                }

                // The count rises only when a GUID was actually appended, which keeps the count
                // column equal to the number of GUID columns that follow.
                if (this.OutputBranchRouteInfo(externalID, node, innerNode, samePurposeNodes, ref parts))
                {
                    count++;
                }
            }

            // With group 3, length 1500 and two accepted branches, the line reads
            // "3","guid","1500","2","guid1","guid2".
            line += string.Format(",\"{0}\"{1}", count, parts);

            output.Add(line);
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 経路情報出力
        /// </summary>
        /// <param name="output"></param>
        private void OutputRouteInfo(Container container, UInt32Collection idCollection, ref uint containerNo, List<string> output)
        {
            // All five flags are set on the argument given to GetNodesWithParameter; which nodes
            // form a group is decided by that call.
            GetRouteArg arg = new GetRouteArg();
            arg.UpperFlag 	= true;
            arg.LowerFlag 	= true;
            arg.PurposeFlag	= true;
            arg.JunctionFlag 	= true;
            arg.AcrossJunction	= true;

            // Collects every node already placed in a group, so that a later node in the same
            // group does not start the group again.
            ContainerNodeCollection all = new ContainerNodeCollection();
            foreach( ContainerNode node in container.GetAllNodes())
            {
                if (node.IsJunction())
                {
                    continue;
                }

                if ( all.Contains(node) )
                {
                    continue;
                }

                // A null idCollection means no filter. Otherwise only listed nodes can start a
                // group, but the group's other members are written whether or not they are listed.
                if (idCollection != null && !idCollection.Contains(node.ID) )
                {
                    continue;
                }

                ContainerNodeCollection col = container.GetNodesWithParameter(arg, node);
                foreach(ContainerNode samePurposeNode in col)
                {
                    // Each member receives the whole group as samePurposeNodes, which limits its
                    // branch columns to nodes of that group.
                    this.OutputRouteInfo(
                        samePurposeNode, 
                        (int)container.ExternalID,
                        containerNo,
                        col,
                        output);
                }
                all.Add(col);

                // Incremented once per group, starting from 1 in the caller, so every member of a
                // group shares the same route ID.
                containerNo++;
            }
            GC.KeepAlive(this);
        }
        
        /// <summary>
        /// 2020.08.24 経路情報ファイル出力
        /// </summary>
        /// <param name="path"></param>
        private void OutputRouteInfo(string path)
        {
            StreamWriter        writer          = null;

            List<string> output = new List<string>();
            // The entity lookups and node walks all run between BeginBufferingOfEntities and
            // EndBufferingOfEntities; the file is written only after buffering ends.
            this.BeginBufferingOfEntities();
            UInt32CollectionDictionary  idCollections   = this.GetEntityIDsFromEntityTree();

            uint id = 1;

            UInt32Collection    idCollection    = null;
            bool outputMain = true;
            // If idCollections is null, everything is written. Key 0 holds the IDs for the main
            // document; if the dictionary exists but lacks key 0, the main document's containers
            // are skipped entirely.
            if (idCollections != null)
            {
                if (idCollections.ContainsKey(0))
                {
                    idCollection = idCollections[0];
                }
                else
                {
                    outputMain = false;
                }
            }
            if (outputMain)
            {
                foreach (DbEntity entity in this.FindEntities(typeof(Container)))
                {
                    this.OutputRouteInfo((Container)entity, idCollection, ref id, output);
                }
            }

            foreach (ExternalReferenceDatabases.Item item in this.ExternalReferenceDatabases)
            {
                // Reset for each external database. If the dictionary exists but has no entry for
                // this database's ExternalID, the database is skipped.
                idCollection = null;
                if (idCollections != null)
                {
                    if (idCollections.ContainsKey(item.Database.ExternalID))
                    {
                        idCollection = idCollections[item.Database.ExternalID];
                    }
                    else
                    {
                        continue;
                    }
                }

                foreach (DbEntity entity in item.Database.FindEntities(typeof(Container)))
                {
                    this.OutputRouteInfo((Container)entity, idCollection, ref id, output);
                }
            }
            this.EndBufferingOfEntities();

            try
            {
                // ファイル出力処理
                writer = null;
                // The false argument overwrites any existing file. Encoding.UTF8 makes
                // StreamWriter emit a byte order mark.
                writer = new StreamWriter(path, false, System.Text.Encoding.UTF8);

                writer.WriteLine(@"""FileType""=""RouteInfo""");
                writer.WriteLine(@"""FileVersion""=""1.00""");

                writer.WriteLine(@"""経路ID"",""GUID"",""長さ"",""枝数"",""枝1のGUID"",""枝2のGUID"",");
                foreach(string line in output)
                {
                    writer.WriteLine(line);
                }

                writer.Close();
                writer = null;
            }
            catch (Exception)
            {
                // Any exception while writing sets BatchError to -105 and is not rethrown; the
                // lines collected in memory are discarded.
                this.BatchError = -105;
                // BATCH_ERROR_CODE_SHEET_OUT_FAILED
            }
        }

        /// <summary>
        /// 2020.08.26 ReBroToGO用GUID取得
        /// </summary>
        /// <param name="externalID"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        private string GetRebroToGoGUID(int externalID, uint id)
        {
            // Pads the external ID to at least 3 digits and the node ID to 19 digits, so
            // externalID 5 and id 42 give "005" followed by "0000000000000000042". A uint has at
            // most 10 digits, so the ID part keeps a fixed width.
            string guid = string.Format("{0:000}{1:0000000000000000000}", externalID, id);
            GC.KeepAlive(this);
            return guid;
        }
        
        /// <summary>
        /// 2020.09.15 センターラインに沿った長さ取得
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private double GetCenterLineLength(ContainerNode node)
        {
            const string parameterName  = "LengthCenterLines";
            string       parameterValue = default(string);
            // The length is taken from the first source that yields one: a Pipe's centre-line
            // length, then a parsed entity parameter, then the node's movement line.
            DbEntity     entity         = this.FindEntity(node.ID);

            // 単独配管
            if (entity is Pipe)
            {
                double length = ((Pipe)entity).LengthCenterLines_NoFake;
                GC.KeepAlive(this);
                return length;
            }

            // Fitting
            if( entity is FacilityEntity)
            {
                parameterValue = "";
                // If the parameter is missing or is not a valid double, the code falls through to
                // the geometric length below.
                if( ((FacilityEntity)entity).GetParameter(parameterName, ref parameterValue) )
                {
                    double fittingLength = 0;
                    if (double.TryParse(parameterValue, out fittingLength))
                    {
                        GC.KeepAlive(this);
                        return fittingLength;
                    }
                }
            }

            // そうでないなら、単に曲線の長さ
            Line curvLine = node.Movement.GetLine();
            // Used for entities that are not FacilityEntity, and for those whose parameter gave no
            // usable value.
            double length2 = curvLine.Length();
            GC.KeepAlive(this);
            return length2;
        }

        /// <summary>
        /// 2020.06.04 枝のGUID出力
        /// </summary>
        /// <param name="baseNode"></param>
        /// <param name="line"></param>
        /// <returns></returns>
        private bool OutputBranchRouteInfo(int externalID, ContainerNode baseNode, ContainerNode outputNode, ContainerNodeCollection samePurposeNodes, ref string line)
        {
            // A nonzero ID is written directly; the caller has already checked that outputNode
            // belongs to the group.
            if( outputNode.ID != 0)
            {
                const  string formatString  = ",\"{0}\"";
                line += string.Format(formatString, this.GetRebroToGoGUID(externalID, outputNode.ID));
                GC.KeepAlive(this);
                return true;
            }

            // For an ID-0 node, this looks past the branching node on the side away from baseNode.
            // The result is used only if it exists, has a nonzero ID and is in the same group.
            ContainerNode dummyNode = outputNode.GetNodeToBranchingNodeOfOtherNodeSide(baseNode);
            if (dummyNode != null && 
                dummyNode.ID != 0 &&
                samePurposeNodes.Contains(dummyNode))
            {
                const  string formatString  = ",\"{0}\"";
                line += string.Format(formatString, this.GetRebroToGoGUID(externalID, dummyNode.ID));
                GC.KeepAlive(this);
                return true;
            }
            
            // Returning false leaves the line unchanged, and the caller does not count this
            // neighbour.
            return false;
        }

        /// <summary>
        /// 2020.08.13 NodeListをPortNo順にソートして取得
        /// </summary>
        /// <param name="node"></param>
        /// <returns></returns>
        private List<ContainerNode> GetAroundNodesWithPortNoSort(ContainerNode node)
        {
            List<ContainerNode> result = new List<ContainerNode>();
            // Copies the neighbours by index into a new list, so the sort below leaves the node's
            // own order untouched.
            for (int index = 0; index < node.NodeCount; index = index + 1)
            {
                result.Add(node.get_Node(index));
            }
            result.Sort(new PortNoComparer(node));
            GC.KeepAlive(this);
            return result;
        }

        /// <summary>
        /// Port番号比較
        /// </summary>
        public class PortNoComparer : IComparer<ContainerNode>
        {
            /// <summary>
            /// The centre node whose port numbers identify each neighbour being compared.
            /// </summary>
            private ContainerNode node;

            /// <summary>
            /// 2020.08.13 コンストラクタ
            /// </summary>
            /// <param name="node"></param>
            public PortNoComparer(ContainerNode node)
            {
                this.node = node;
            }

            public virtual int Compare(ContainerNode x, ContainerNode y)
            {
                short porx = (short)this.node.GetPortNo(x);
                short pory = (short)this.node.GetPortNo(y);
                // Port 0 sorts after every nonzero port, so ports 0, 2, 1 are ordered 1, 2, 0. Two
                // zero ports compare equal.
                if (porx == 0)
                {
                    if (pory != 0)
                    {
                        GC.KeepAlive(this);
                        return 1;
                    }
                }
                else
                {
                    if (pory == 0)
                    {
                        return -1;
                    }
                }
                int result = porx.CompareTo(pory);
                GC.KeepAlive(this);
                return result;
            }
        }
    }
}
