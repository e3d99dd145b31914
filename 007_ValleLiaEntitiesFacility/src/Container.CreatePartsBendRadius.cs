/*
 * Adjusts parts while a container's nodes are rebuilt. It sizes the bend lengths of pipe-bend
 * entities along runs of route and bend nodes, turns nodes whose entities fail the connector match
 * into question parts, re-creates a flange node beside an edge cape, re-sizes a packing and turns
 * a two-connection main node into a notch. The bend pass shares a check list across runs so each
 * run is sized once, balances lengths in working lists, then writes them as entity parameters. The
 * other methods work node by node and report changes through ID lists, a returned flag or a ref
 * parts subset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
    {
        /// <summary>
        /// 指定された一連のコンテナノードのリストの曲線半径を設定します。
        /// </summary>
        /// <param name="allNodes">コンテナノードのリスト</param>
        private void CreateParts_SetBendRadius(ContainerNodeCollection allNodes)
        {
            // Nothing to do for a null or empty list; this early return skips the trailing
            // GC.KeepAlive.
            if ((allNodes == null) || (allNodes.Count <= 0))
            {
                return;
            }
            // Nodes whose run has been handled, or deliberately passed over as for rectangular
            // duct runs, go here, so a run reached again through another of its nodes in allNodes
            // is not processed twice.
            ContainerNodeCollection checkList = new ContainerNodeCollection();
            // Filled by IsFixBendRadiusParts through ref and kept across loop iterations. It is
            // later handed to GetNewhopeInsulationThickness, so a later run may see the subset
            // found for an earlier one.
            PartsSubSet defPartsSubSet = null;
            foreach (ContainerNode workNode in allNodes)
            {
                bool defFlag = false;
                // A node not flagged for remaking, or already covered by an earlier run, cannot
                // start a run.
                if ((workNode.CreateRemakeFlag() == false) || checkList.Contains(workNode))
                {
                    continue;
                }
                // A run starts from a route node only if at least one of its connected nodes is a
                // bend node. A run can also start from a bend node whose entity is a pipe bend.
                // Every other node is skipped.
                if (workNode.Movement.IsRoute())
                {
                    // defFlag stops the scan one iteration after the first bend neighbour is
                    // found.
                    for (int nodeNum = 0; nodeNum < workNode.NodeCount; nodeNum++)
                    {
                        if (defFlag == true)
                        {
                            break;
                        }
                        if (workNode.get_Node(nodeNum).IsBendNode() == true)
                        {
                            defFlag = true;
                        }
                    }
                    if (defFlag == false)
                    {
                        continue;
                    }
                }
                else
                {
                    // For a non-route start, both the node and its entity must be bends.
                    if (workNode.IsBendNode() == false)
                    {
                        continue;
                    }
                    FacilityEntity tempEntity = FindFacilityEntity(workNode);
                    if ((tempEntity == null) || (tempEntity.IsPipeBend() == false))
                    {
                        continue;
                    }
                }

                // GetBendRouteNodes returns the ordered run. With two nodes or fewer, there is no
                // bend between two routes to size.
                List<ContainerNode> ctlNodeList = GetBendRouteNodes(workNode);

                if ((ctlNodeList == null) || (ctlNodeList.Count <= 2))
                {
                    continue;
                }
                FacilityEntity facBegin = FindFacilityEntity(ctlNodeList[0]);
                FacilityEntity faEnd = FindFacilityEntity(ctlNodeList[ctlNodeList.Count - 1]);
                // An end entity is kept only when its exact runtime type is Pipe; a subclass does
                // not match, and a non-match becomes null. The test is skipped when that end's
                // parts subset is a rectangular duct or ElRect.
                bool notDefCheckType = false;
                PartsSubSet tempPartsSubSet = FindPartsSubSet(ctlNodeList[0].PartsSubSetID);
                if (tempPartsSubSet != null)
                {
                    if ((tempPartsSubSet.IsRectDuct() == true) || (tempPartsSubSet.IsElRect() == true))
                    {
                        notDefCheckType = true;
                    }
                }
                if (notDefCheckType == false)
                {
                    if ((facBegin != null) && (facBegin.GetType() != typeof(Pipe)))
                    {
                        facBegin = null;
                    }
                }

                bool endNotDefCheckType = false;
                // The same test is applied to the last node's subset and faEnd.
                tempPartsSubSet = FindPartsSubSet(ctlNodeList[ctlNodeList.Count - 1].PartsSubSetID);
                if (tempPartsSubSet != null)
                {
                    if ((tempPartsSubSet.IsRectDuct() == true) || (tempPartsSubSet.IsElRect() == true))
                    {
                        endNotDefCheckType = true;
                    }
                }
                if (endNotDefCheckType == false)
                {
                    if ((faEnd != null) && (faEnd.GetType() != typeof(Pipe)))
                    {
                        faEnd = null;
                    }
                }

                // Runs ending in a rectangular duct or ElRect subset are not sized. The first node
                // and the following nodes that share its PartsSubSetID are marked as handled. The
                // list is then cleared, so the check below skips the run.
                if ((notDefCheckType == true) || (endNotDefCheckType == true))
                {
                    checkList.Add(ctlNodeList[0]);
                    int jnum = 1;
                    while (jnum < ctlNodeList.Count)
                    {
                        if (ctlNodeList[0].PartsSubSetID != ctlNodeList[jnum].PartsSubSetID)
                        {
                            break;
                        }
                        checkList.Add(ctlNodeList[jnum]);
                        jnum++;
                    }
                    ctlNodeList.Clear();
                }
                // A run is also skipped when IsFixBendRadiusParts returns true; that call may set
                // defPartsSubSet.
                if ((ctlNodeList.Count <= 2) || (IsFixBendRadiusParts(null, facBegin, ctlNodeList[0], ref defPartsSubSet) == true))
                {
                    continue;
                }

                // These are parallel lists. defEntList holds one entity per bend, and defRcvList
                // holds one row of four lengths per bend; a null entity and an all-zero row frame
                // both lists at each end. The row columns are: [0] bend length; [1] single bend
                // length; [2] either the MaxBendLength as read or, with existNewHope, a minimum
                // for column 0; [3] the raw MaxSingleBendLength.
                List<FacilityEntity> defEntList = new List<FacilityEntity>();
                List<List<double>> defRcvList = new List<List<double>>();
                List<List<double>> defSendList = null;

                defEntList.Add(null);

                List<double> defBack = new List<double>();
                defBack.Add(0);
                defBack.Add(0);
                defBack.Add(0);
                defBack.Add(0);
                defRcvList.Add(defBack);

                double defNewhopeCollorLength = 0;
                double defNewHopeBeginLength = 0;
                double defNewHopeEndLength = 0;
                // existNewHope is set in two cases: the first node's movement is shape flexible,
                // or the first node has ID 0 and its parts subset is shape flexible. When set,
                // column 2 is treated as a minimum and balancing runs a single pass.
                bool existNewHope = false;
                if (ctlNodeList[0].Movement.IsShapeFlexible())
                {
                    existNewHope = true;
                }
                else
                {
                    if (ctlNodeList[0].ID == 0)
                    {
                        PartsSubSet flexiblePartsSubSet = FindPartsSubSet(ctlNodeList[0].PartsSubSetID);
                        if ((flexiblePartsSubSet != null)
                            && (flexiblePartsSubSet.IsShapeFlexible() == true))
                        {
                            existNewHope = true;
                        }
                    }
                }

                // Leading nodes already in checkList are dropped, and the scan restarts because
                // jnum = -1 becomes 0 after the increment. Every other node is marked as handled.
                // maxSingleBendLength ends as the longest route line in the run; for example,
                // routes of 120 and 300 give 300.
                double maxSingleBendLength = 0;
                for (int jnum = 0; jnum < ctlNodeList.Count; jnum++)
                {
                    ContainerNode workCtlNode = ctlNodeList[jnum];
                    if ((checkList.Contains(workCtlNode) == true) && (jnum == 0))
                    {
                        ctlNodeList.RemoveAt(0);
                        jnum = -1;
                    }
                    else
                    {
                        checkList.Add(workCtlNode);
                        if (workCtlNode.Movement.IsRoute())
                        {
                            ValleLia.Math.Line workLine = workCtlNode.Movement.GetLine();
                            double checkLength = workLine.Length();
                            if (maxSingleBendLength < checkLength)
                            {
                                maxSingleBendLength = checkLength;
                            }
                        }
                    }
                }

                // The run is cut at the first bend node whose entity is not a pipe bend: the inner
                // while removes that node and all after it, so the for loop ends. Bend nodes with
                // no entity at all get no row.
                for (int jnum = 0; jnum < ctlNodeList.Count; jnum++)
                {
                    ContainerNode workCtlNode = ctlNodeList[jnum];
                    if (workCtlNode.Movement.IsRoute())
                    {
                        continue;
                    }
                    DbEntity workDbEnt = this.FindEntity(workCtlNode.ID);
                    if (workDbEnt == null)
                    {
                        continue;
                    }
                    FacilityEntity workEnt = workDbEnt as FacilityEntity;
                    if ((workEnt == null) || (workEnt.IsPipeBend() == false))
                    {
                        while (jnum < ctlNodeList.Count)
                        {
                            ctlNodeList.RemoveAt(jnum);
                        }
                        continue;
                    }
                    // defEntList and defRcvList grow together, one entity and one row per pipe
                    // bend.
                    defEntList.Add(workEnt);

                    // Column 0 starts from MaxBendLength and column 1 from MaxSingleBendLength. A
                    // negative BendRadius zeroes both, and column 0 is then raised to
                    // maxSingleBendLength. For example, MaxBendLength 150 with a longest route of
                    // 300 gives column 0 = 300.
                    double defMaxBL = 0;
                    double defChkMaxBL = 0;
                    string defValue = null;
                    if (workEnt.GetParameter("MaxBendLength", ref defValue) == true)
                    {
                        defMaxBL = StringConvert.ToDouble(defValue);
                        defChkMaxBL = defMaxBL;
                    }
                    double defMaxSBL = 0;
                    double many = 0;
                    if (workEnt.GetParameter("MaxSingleBendLength", ref defValue) == true)
                    {
                        defMaxSBL = StringConvert.ToDouble(defValue);
                        many = defMaxSBL;
                    }
                    if ((workEnt.GetParameter("BendRadius", ref defValue) == true)
                        && (StringConvert.ToDouble(defValue) < 0))
                    {
                        defMaxBL = 0;
                        defMaxSBL = 0;
                    }
                    if (defMaxBL < maxSingleBendLength)
                    {
                        defMaxBL = maxSingleBendLength;
                    }
                    List<double> defLenghts = new List<double>();
                    defLenghts.Add(defMaxBL);
                    defLenghts.Add(defMaxSBL);

                    // With existNewHope, column 2 becomes the pipe bend's minimum bend length,
                    // capped at column 0; a minimum of 80 with column 0 at 60 gives 60. The collar
                    // length comes from the first pipe bend that reports a nonzero value.
                    if (existNewHope == true)
                    {
                        double defMinBL = 0;
                        PipeBend defTempPipeBent = workEnt as PipeBend;
                        if (defTempPipeBent != null)
                        {
                            defMinBL = defTempPipeBent.GetMinBendLength();

                            if (defMaxBL < defMinBL)
                            {
                                defMinBL = defMaxBL;
                            }
                            defChkMaxBL = defMinBL;

                            if (defNewhopeCollorLength == 0)
                            {
                                defNewhopeCollorLength = defTempPipeBent.GetNewHopeCollarLength();
                            }
                        }
                    }
                    defLenghts.Add(defChkMaxBL);

                    defLenghts.Add(many);

                    defRcvList.Add(defLenghts);
                }
                // The truncation above may have left a run too short to size.
                if (ctlNodeList.Count <= 2)
                {
                    continue;
                }
                // The end entity passed on is facBegin if it exists and IsNewhope is false.
                // Otherwise it is faEnd under the same test, and otherwise null.
                FacilityEntity tempNewHopEntity = null;
                if ((facBegin != null) && (facBegin.IsNewhope() == false))
                {
                    tempNewHopEntity = facBegin;
                }
                if ((tempNewHopEntity == null) && (faEnd != null) && (faEnd.IsNewhope() == false))
                {
                    tempNewHopEntity = faEnd;
                }
                int workLastIndex = ctlNodeList.Count - 1;
                // newhopeOffset is how far the result of GetNewhopeInsulationThickness exceeds the
                // 50 passed in. Only a positive offset is written as InsulationThickness: a result
                // of 75 gives 25, and a result of 50 writes nothing.
                double newhope = GetNewhopeInsulationThickness(ctlNodeList[0], ctlNodeList[workLastIndex],
                    tempNewHopEntity, defPartsSubSet, 50);
                double newhopeOffset = newhope - 50;

                // For each route node, defLineList keeps its full line length. defCollarList keeps
                // a pair: the length after trimming and collar removal, and the length after
                // trimming only. Column 0 of the pair is balanced against bend lengths, and column
                // 1 against single bend lengths.
                List<double> defLineList = new List<double>();
                List<List<double>> defCollarList = new List<List<double>>();
                for (int jnum = 0; jnum < ctlNodeList.Count; jnum++)
                {
                    ContainerNode workCtlNode = ctlNodeList[jnum];
                    if (workCtlNode.Movement.IsRoute() == false)
                    {
                        continue;
                    }
                    ValleLia.Math.Line defDrawLine = workCtlNode.Movement.GetLine();

                    defLineList.Add(defDrawLine.Length());

                    ChainedItem defChainedItem = null;
                    bool defSendFlag = true;
                    double workCollarLength = 0;
                    // Only the first and last run nodes get a collar and are trimmed to the
                    // projection of the chained item on their outer side. When
                    // workCtlNode.IsParent is true for the neighbouring run node, E is moved
                    // instead of S.
                    if (jnum == 0)
                    { // 最初在
                        workCollarLength = defNewhopeCollorLength;
                        if (workCtlNode.IsParent(ctlNodeList[1]) == true)
                        {
                            defSendFlag = false;
                        }
                        defChainedItem = GetChainedItem(workCtlNode.GetNodeToBranchingNodeOfOtherNodeSide(ctlNodeList[1]), workCtlNode);
                    }
                    if (jnum == ctlNodeList.Count - 1)
                    { // 最後尾
                        workCollarLength = defNewhopeCollorLength;
                        if (workCtlNode.IsParent(ctlNodeList[ctlNodeList.Count - 2]) == true)
                        {
                            defSendFlag = false;
                        }
                        defChainedItem = GetChainedItem(workCtlNode.GetNodeToBranchingNodeOfOtherNodeSide(ctlNodeList[ctlNodeList.Count - 2]), workCtlNode);
                    }
                    if (defChainedItem != null)
                    {
                        if (defSendFlag == true)
                        {
                            ValleLia.Math.Point defEndPoint = defDrawLine.Project(defChainedItem.Point);
                            defDrawLine.S = defEndPoint;
                        }
                        else
                        {
                            ValleLia.Math.Point defDeletePoint = defDrawLine.Project(defChainedItem.Point);
                            defDrawLine.E = defDeletePoint;
                        }
                    }

                    // The length is made negative when ComponentsOfVector shows the trimmed line
                    // pointing against the route's own vector.
                    double defLength = defDrawLine.Length();
                    ValleLia.Math.Point defVecLine = defDrawLine.Vector;
                    ValleLia.Math.Point defVecRoute = workCtlNode.Movement.Vector;
                    double defResult = defVecRoute.ComponentsOfVector(defVecLine);
                    if (defResult < 0)
                    {
                        defLength = 0 - defLength;
                    }

                    if (defSendFlag == true)
                    {
                        // The collar is taken off the same end that was trimmed. For middle
                        // routes, workCollarLength is 0, so both pair values equal the signed line
                        // length.
                        ValleLia.Math.Point defVectorByCollarLength = workCtlNode.Movement.Vector * workCollarLength;
                        defDrawLine.S += defVectorByCollarLength;
                    }
                    else
                    {
                        ValleLia.Math.Point defVectorByCollarLength = workCtlNode.Movement.Vector * workCollarLength;
                        defDrawLine.E -= defVectorByCollarLength;
                    }
                    double defRouteLength = defDrawLine.Length();
                    ValleLia.Math.Point defVecLine2 = defDrawLine.Vector;
                    ValleLia.Math.Point defVecRoute2 = workCtlNode.Movement.Vector;
                    double defResult2 = defVecRoute2.ComponentsOfVector(defVecLine2);
                    if (defResult2 < 0)
                    {
                        defRouteLength = 0 - defRouteLength;
                    }
                    List<double> defCollar = new List<double>();
                    defCollar.Add(defRouteLength);
                    defCollar.Add(defLength);
                    defCollarList.Add(defCollar);
                }
                if ((defLineList.Count > 1) && (defNewhopeCollorLength > 0))
                {
                    if (newhope > 0)
                    {
                        defLineList[0] = defLineList[0] - newhope;
                        int workLastRouteNodeIndex = defLineList.Count - 1;
                        defLineList[workLastRouteNodeIndex] = defLineList[workLastRouteNodeIndex] - newhope;
                    }
                    if (defLineList.Count == 2)
                    {
                        if ((defLineList[0] > defLineList[1]) == true)
                        {
                            defLineList[0] = defLineList[1];
                        }
                        else
                        {
                            defLineList[1] = defLineList[0];
                        }
                    }
                    else
                    {
                        if ((defLineList[0] > (defLineList[1] * 0.5)) == true)
                        {
                            defLineList[0] = (defLineList[1] * 0.5);
                        }
                        if ((defLineList[defLineList.Count - 1] > (defLineList[defLineList.Count - 2] * 0.5)) == true)
                        {
                            defLineList[defLineList.Count - 1] = (defLineList[defLineList.Count - 2] * 0.5);
                        }
                    }
                    defNewHopeBeginLength = defLineList[0];
                    defNewHopeEndLength = defLineList[defLineList.Count - 1];
                }

                #region もう一度、構成を作る
                // Every run node whose CreateRemakeFlag is false has its Flag replaced by Remake.
                for (int jnum = 0; jnum < ctlNodeList.Count; jnum++)
                {
                    ContainerNode workCtlNode = ctlNodeList[jnum];
                    if (workCtlNode.CreateRemakeFlag() == false)
                    {
                        workCtlNode.Flag = ContainerNode.WorkFlag.Remake;
                    }
                }
                // This trailing row means the last route also has a row on each side.
                defEntList.Add(null);

                List<double> defSendBack = new List<double>();
                defSendBack.Add(0);
                defSendBack.Add(0);
                defSendBack.Add(0);
                defSendBack.Add(0);
                defRcvList.Add(defSendBack);
                #endregion

                // Balancing runs only when routes outnumber bends by exactly one, so that routes
                // and bends alternate between the two end rows. Otherwise no lengths are written,
                // though the InsulationThickness step below still runs.
                if (defCollarList.Count + 1 == defRcvList.Count)
                {
                    defSendList = new List<List<double>>();
                    bool changeFlag;
                    do
                    {
                        #region 長さの入れ替え
                        // Each pass starts from a fresh copy of defRcvList. defSendList is the
                        // candidate state, and defRcvList is the accepted state.
                        defSendList.Clear();
                        for (int jnum = 0; jnum < defRcvList.Count; jnum++)
                        {
                            List<double> defSendBack2 = new List<double>();
                            defSendBack2.Add(defRcvList[jnum][0]);
                            defSendBack2.Add(defRcvList[jnum][1]);
                            defSendBack2.Add(defRcvList[jnum][2]);
                            defSendBack2.Add(defRcvList[jnum][3]);
                            defSendList.Add(defSendBack2);
                        }
                        // For route k and column c, the bends in rows k and k+1 must fit within
                        // the route length CL. If they do not, the longer side takes what the
                        // shorter leaves, provided CL exceeds twice the shorter; otherwise both
                        // get CL/2. Examples with CL 100: sides 80 and 30 give 70 and 30; sides 80
                        // and 60 give 50 and 50. An end row side is 0, so an end bend may take the
                        // whole route.
                        for (int jnum = 0; jnum < defCollarList.Count; jnum++)
                        {
                            for (int jnum2 = 0; jnum2 < 2; jnum2++)
                            {
                                double defValueSend = defSendList[jnum][jnum2];
                                double defValueRcv = defSendList[jnum + 1][jnum2];
                                double defCL = defCollarList[jnum][jnum2];
                                if ((defCL >= (defValueRcv + defValueSend)) == false)
                                {
                                    if ((defValueSend > defValueRcv) && (defCL > (defValueRcv * 2)))
                                    {
                                        defValueSend = defCL - defValueRcv;
                                    }
                                    else if ((defValueRcv > defValueSend) && (defCL > (defValueSend * 2)))
                                    {
                                        defValueRcv = defCL - defValueSend;
                                    }
                                    else
                                    {
                                        double defDivide = defCL * 0.5;
                                        defValueSend = defDivide;
                                        defValueRcv = defDivide;
                                    }
                                }
                                // With existNewHope, column 2 acts as a minimum for column 0. A
                                // side below its minimum is raised, and the other side gets the
                                // remainder, itself floored at its own minimum, so the two may
                                // then sum to more than CL.
                                if ((jnum2 == 0) && (existNewHope == true))
                                {
                                    if (defValueSend < defRcvList[jnum][2])
                                    {
                                        defValueSend = defRcvList[jnum][2];
                                        defValueRcv = defCL - defValueSend;
                                        if (defValueRcv < defRcvList[jnum + 1][2])
                                        {
                                            defValueRcv = defRcvList[jnum + 1][2];
                                        }
                                    }
                                    else if (defValueRcv < defRcvList[jnum + 1][2])
                                    {
                                        defValueRcv = defRcvList[jnum + 1][2];
                                        defValueSend = defCL - defValueRcv;
                                        if (defValueSend < defRcvList[jnum][2])
                                        {
                                            defValueSend = defRcvList[jnum][2];
                                        }
                                    }
                                }
                                // Candidate values only ever decrease, so a bend between two
                                // routes keeps the smaller of the limits the two routes give it.
                                if (defSendList[jnum][jnum2] > defValueSend)
                                {
                                    defSendList[jnum][jnum2] = defValueSend;
                                }
                                if (defSendList[jnum + 1][jnum2] > defValueRcv)
                                {
                                    defSendList[jnum + 1][jnum2] = defValueRcv;
                                }
                            }
                        }
                        // Without existNewHope, a pair that changed and now fills its route
                        // exactly is checked against column 2. A side above a positive column 2 is
                        // cut to it. The other side then takes the remainder if that is smaller,
                        // or otherwise its accepted value. Example: CL 100, sides 70 and 30,
                        // column 2 of 50 gives 50, and the second side reverts. Changed pairs are
                        // accepted, and another pass runs.
                        changeFlag = false;
                        if (existNewHope == false)
                        {
                            for (int jnum = 0; jnum < defCollarList.Count; jnum++)
                            {
                                for (int jnum2 = 0; jnum2 < 2; jnum2++)
                                {
                                    if ((defSendList[jnum][jnum2] != defRcvList[jnum][jnum2])
                                        || (defSendList[jnum + 1][jnum2] != defRcvList[jnum + 1][jnum2]))
                                    {
                                        double defAllValueChecked = defSendList[jnum + 1][jnum2] + defSendList[jnum][jnum2];
                                        if (defCollarList[jnum][jnum2] == defAllValueChecked)
                                        {
                                            if (jnum2 == 0)
                                            {
                                                if ((defSendList[jnum][0] > defRcvList[jnum][2]) && (defRcvList[jnum][2] > 0))
                                                {
                                                    defSendList[jnum][0] = defRcvList[jnum][2];
                                                    double defChangeSetting = defCollarList[jnum][0] - defSendList[jnum][0];
                                                    if (defChangeSetting < defSendList[jnum + 1][0])
                                                    {
                                                        defSendList[jnum + 1][0] = defChangeSetting;
                                                    }
                                                    else
                                                    {
                                                        defSendList[jnum + 1][0] = defRcvList[jnum + 1][0];
                                                    }
                                                }
                                                else if ((defSendList[jnum + 1][0] > defRcvList[jnum + 1][2]) && (defRcvList[jnum + 1][2] > 0))
                                                {
                                                    defSendList[jnum + 1][0] = defRcvList[jnum + 1][2];
                                                    double defChangeSetting = defCollarList[jnum][0] - defSendList[jnum + 1][0];
                                                    if (defChangeSetting < defSendList[jnum][0])
                                                    {
                                                        defSendList[jnum][0] = defChangeSetting;
                                                    }
                                                    else
                                                    {
                                                        defSendList[jnum][0] = defRcvList[jnum][0];
                                                    }
                                                }
                                            }
                                            defRcvList[jnum][jnum2] = defSendList[jnum][jnum2];
                                            defRcvList[jnum + 1][jnum2] = defSendList[jnum + 1][jnum2];

                                            changeFlag = true;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With existNewHope, the candidate replaces defRcvList whole and the
                            // loop ends after this pass.
                            defRcvList.Clear();
                            for (int jnum = 0; jnum < defSendList.Count; jnum++)
                            {
                                List<double> defLengths = new List<double>();
                                defLengths.Add(defSendList[jnum][0]);
                                defLengths.Add(defSendList[jnum][1]);
                                defLengths.Add(defSendList[jnum][2]);
                                defLengths.Add(defSendList[jnum][3]);
                                defRcvList.Add(defLengths);
                            }
                        }
                        #endregion
                    } while (changeFlag == true);

                    #region 長さの適用
                    // The balanced rows are written to the bend entities; end rows are skipped
                    // because their entity is null. Only bends whose BendRadius exists and is not
                    // negative get BendLength and SingleBendLength. Every bend still gets
                    // SetConnectEnd(false) and, with a positive offset, InsulationThickness.
                    string value;
                    for (int jnum = 0; jnum < defEntList.Count; jnum++)
                    {
                        if (defEntList[jnum] != null)
                        {
                            value = null;
                            if (defEntList[jnum].GetParameter("BendRadius", ref value) == true)
                            {
                                double defBendRadiuse = StringConvert.ToDouble(value);
                                if (defBendRadiuse >= 0)
                                {
                                    // This applies to the first and last bend (indices 1 and Count
                                    // - 2) when both end-route limits are positive. If
                                    // MaxBendLength is below GetSettingsDoubleBendLength and not
                                    // near it, a column 0 below GetCurvatureToBendLength(1) is
                                    // replaced. The replacement is the end-route limit when that
                                    // limit is below MaxBendLength and not near it, otherwise
                                    // MaxBendLength. Example: MaxBendLength 100 with a begin limit
                                    // of 60 gives 60; a limit of 120 gives 100.
                                    if (jnum == 1
                                        || jnum == defEntList.Count - 2)
                                    {
                                        if ((defNewHopeBeginLength > 0) && (defNewHopeEndLength > 0))
                                        {
                                            if (defEntList[jnum].GetParameter("MaxBendLength", ref value) == true)
                                            {
                                                double defTemp = 0;
                                                double defMaxBL = StringConvert.ToDouble(value);

                                                PipeBend defTempPipeBent = defEntList[jnum] as PipeBend;
                                                if (defTempPipeBent != null)
                                                {
                                                    defTemp = defTempPipeBent.GetSettingsDoubleBendLength();
                                                }

                                                if (Calc.IsNearValue(defMaxBL, defTemp) == false)
                                                {
                                                    if (defMaxBL < defTemp)
                                                    {
                                                        double defDefaultSuraisen = 0;
                                                        if (defTempPipeBent != null)
                                                        {
                                                            defDefaultSuraisen = defTempPipeBent.GetCurvatureToBendLength(1);
                                                        }

                                                        if (defDefaultSuraisen > defRcvList[jnum][0])
                                                        {
                                                            if (jnum == 1)
                                                            {
                                                                if (Calc.IsNearValue(defMaxBL, defNewHopeBeginLength) == false
                                                                    && (defNewHopeBeginLength > defMaxBL) == false)
                                                                {
                                                                    defRcvList[1][0] = defNewHopeBeginLength;
                                                                }
                                                                else
                                                                {
                                                                    defRcvList[1][0] = defMaxBL;
                                                                }
                                                            }
                                                            else if (Calc.IsNearValue(defMaxBL, defNewHopeEndLength) == false
                                                                && (defNewHopeEndLength > defMaxBL) == false)
                                                            {
                                                                defRcvList[jnum][0] = defNewHopeEndLength;
                                                            }
                                                            else
                                                            {
                                                                defRcvList[jnum][0] = defMaxBL;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                    }
                                    // A zero bend length is written as 0.001 unless existNewHope
                                    // is set, and a negative single bend length is written as 0.
                                    if (defRcvList[jnum][0] == 0 && existNewHope == false)
                                        defRcvList[jnum][0] = 0.001;
                                    if (defRcvList[jnum][1] < 0)
                                        defRcvList[jnum][1] = 0;

                                    // Only columns 0 and 1 of the row reach the entity, written as
                                    // text through double.ToString.
                                    double defMaxBL2 = defRcvList[jnum][0];
                                    string parameterWordBL2 = "BendLength";
                                    defEntList[jnum].SetParameter(parameterWordBL2, defMaxBL2.ToString());
                                    double defMaxSBL2 = defRcvList[jnum][1];
                                    string parameterWordBL = "SingleBendLength";
                                    defEntList[jnum].SetParameter(parameterWordBL, defMaxSBL2.ToString());
                                }
                            }
                            defEntList[jnum].SetConnectEnd(false);

                            if (newhopeOffset > 0)
                            {
                                double defInsulationThickness = newhopeOffset;
                                string parameterWordBL2 = "InsulationThickness";
                                defEntList[jnum].SetParameter(parameterWordBL2, defInsulationThickness.ToString());
                            }
                        }
                    }
                    #endregion
                }

                #region グレーディング
                // Each route node of the run gets the same InsulationThickness in its
                // WorkDuctParameter, which is created on first use. This happens even when
                // balancing was skipped.
                if (newhopeOffset > 0)
                {
                    for (int jnum = 0; jnum < ctlNodeList.Count; jnum++)
                    {
                        ContainerNode workCtlNode = ctlNodeList[jnum];
                        if (workCtlNode.Movement.IsRoute() == false)
                        {
                            continue;
                        }
                        if (workCtlNode.WorkDuctParameter == null)
                        {
                            workCtlNode.WorkDuctParameter = new SettingsProvider();
                        }
                        double defInsulationThickness = newhopeOffset;
                        string parameterWordBL2 = "InsulationThickness";
                        workCtlNode.WorkDuctParameter[parameterWordBL2] = defInsulationThickness.ToString();
                    }
                }
                #endregion
            }
            // GC.KeepAlive keeps this container reachable until every run has been processed.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// コンテナノードリストを加工して、エンティティを問い合わせ部材に変更する
        /// 部材の問い合わせ部材に変更、部材寸法チェック、部材の曲げ半径を-1に変更して
        /// エンティティを問い合わせ部材に置き換える。
        /// </summary>
        /// <param name="list"> 部材形状を問い合わせ部材にするコンテナノードリスト </param>
        /// <param name="questionPartsIDs">問い合わせ部材に変更した部材IDを受取るリスト</param>
        /// <param name="notFindSizeIDs">部材寸法が設定されていなかった部材IDを受取るリスト</param>
        private void CreateParts_ToQuestionPath(
            List<ContainerNode> list,
            ref PartsSubSet subset,
            List<uint> questionPartsIDs,
            List<uint> notFindSizeIDs
        )
        {
            ContainerNode defExtensibleJounrtNode = null;
            // Collects nodes whose entity failed the connector match; they are turned into
            // question parts after the scan.
            List<ContainerNode> checkList = new List<ContainerNode>();

            foreach (ContainerNode workNode in list)
            {
                // A node is considered only if it is flagged for remaking, cannot be trimmed, can
                // change parts and turn, and is its own main node. Module-and-route nodes, nodes
                // without an entity, existing question parts and entities of exact type Canvas are
                // skipped.
                if (workNode.CreateRemakeFlag() == false)
                {
                    continue;
                }
                if (workNode.Movement.CanTrim() == true
                    || workNode.Movement.CanChangeParts() == false
                    || workNode.Movement.CanTurn() == false
                    || (ReferenceEquals(workNode.GetMainNode(), workNode) == false))
                {
                    continue;
                }
                if (IsModuleNodeAndRouteNode(workNode) == true)
                {
                    continue;
                }
                FacilityEntity target = FindFacilityEntity(workNode);
                if (target == null || target.IsQuestionParts() == true || typeof(Canvas) == target.GetType())
                {
                    continue;
                }

                //コンテナノードにつながっているエンティティのコネクターを取得して、その要素をコンテナノードに持たせる
                defExtensibleJounrtNode = null;
                // defExtensibleJounrtNode is cleared just before this call, so only a joint node
                // returned for this workNode is followed. On a match, a pipe bend's BendRadius is
                // reset to MaxBendRadius, or "0" when that parameter is absent. On a mismatch, the
                // node is logged and queued.
                if (IsMatchChainedItem_Normal(workNode, target, ref defExtensibleJounrtNode) == false)
                {
                    ValleLia.Application.Message.Debug("表示_拡張", "?部材に変更ID = "
                        + target.ID.ToString() + "("
                        + target.PartsID.FullID + ")");
                    checkList.Add(workNode);
                }
                else
                {
                    if (target.IsPipeBend() == true)
                    {
                        string defValue = null;
                        if (target.GetParameter("MaxBendRadius", ref defValue) == false)
                        {
                            defValue = "0";
                        }
                        target.SetParameter("BendRadius", defValue);
                    }
                }

                // Without a joint node from the match, nothing more is done for this node.
                if (defExtensibleJounrtNode == null)
                { continue; }

                //組み合せの拡張部材は別にまたのコンテナノードに持っていって、
                //エンティティ取得後に再度、部材形状をつくらせる
                if (defExtensibleJounrtNode.CreateRemakeFlag() == true
                   && defExtensibleJounrtNode.Movement.CanTrim() == false
                   && defExtensibleJounrtNode.Movement.CanChangeParts() == true
                   && defExtensibleJounrtNode.Movement.CanTurn() == true
                   && ReferenceEquals(defExtensibleJounrtNode.GetMainNode(), defExtensibleJounrtNode))
                { continue; }

                // Reached only when the joint node fails the eligibility filter used for list
                // nodes. It is matched on its own, and a mismatch queues it for conversion, even
                // when FindFacilityEntity returned null.
                ContainerNode defMatchedNode = null;
                FacilityEntity defTarget2 = FindFacilityEntity(defExtensibleJounrtNode);
                if (IsMatchChainedItem_Normal(defExtensibleJounrtNode, defTarget2, ref defMatchedNode) == false)
                {
                    checkList.Add(defExtensibleJounrtNode);
                }
                else
                {
                    if (defTarget2 != null && defTarget2.IsPipeBend() == true)
                    {
                        string defValue2 = null;
                        if (defTarget2.GetParameter("MaxBendRadius", ref defValue2) == false)
                        {
                            defValue2 = "0";
                        }
                        defTarget2.SetParameter("BendRadius", defValue2);
                    }
                }

                // Every node connected to the joint node, ParentNodeCount + BranchNodeCount of
                // them, gets RemakeUnconditional ORed into its flags.
                for (int workNum = 0; workNum < defExtensibleJounrtNode.ParentNodeCount
                        + defExtensibleJounrtNode.BranchNodeCount; workNum++)
                {
                    defExtensibleJounrtNode.get_Node(workNum).FlagOr =
                    ContainerNode.WorkFlag.RemakeUnconditional;
                }
            }

            // In this second phase, pipe bends are not replaced: they get BendRadius -1 and are
            // recorded as question parts. Other entities are rebuilt as the question part for
            // their parts language. Either ID list may be null, and an ID is added to a list only
            // if not already present.
            if (checkList != null && checkList.Count > 0)
            {
                bool notFindSizeFlag = false;
                foreach (ContainerNode workNode in checkList)
                {

                    FacilityEntity defEntity = FindEntity(workNode.ID) as FacilityEntity;
                    if (defEntity != null)
                    {
                        if (defEntity.IsPipeBend() == true)
                        {
                            double defTemp = -1;
                            string defAttribute = "BendRadius";
                            defEntity.SetParameter(defAttribute, defTemp.ToString());

                            if (questionPartsIDs != null
                                && questionPartsIDs.Contains(defEntity.ID) == false)
                            {
                                questionPartsIDs.Add(defEntity.ID);
                            }
                        }
                        else
                        {
                            // The node gets the question-part path and RemakeUnconditional before
                            // its notch is removed and CreateJoint builds the replacement from it.
                            workNode.SetWorkFullPath(PartsID.GetQuestionPartsID(defEntity.PartsID.GetPartsLanguage()).FullID);
                            workNode.FlagOr =
                            ContainerNode.WorkFlag.RemakeUnconditional;

                            // The ref subset is reused while consecutive nodes share a
                            // PartsSubSetID and looked up again otherwise, so the caller sees the
                            // last one loaded.
                            if (subset == null || subset.ID != workNode.PartsSubSetID)
                            {
                                subset = FindEntity(workNode.PartsSubSetID) as PartsSubSet;
                            }
                            RemoveNotch(workNode);
                            // CreateJoint clears notFindSizeFlag first, so only parts without a
                            // size are recorded as having no size.
                            FacilityEntity userParts = CreateJoint(workNode, subset, 0, null, ref notFindSizeFlag);

                            // A null result from CreateJoint records nothing.
                            if (userParts != null)
                            {
                                if (notFindSizeIDs != null
                                    && notFindSizeFlag == true
                                    && notFindSizeIDs.Contains(userParts.ID) == false)
                                {
                                    notFindSizeIDs.Add(userParts.ID);
                                }
                                if (questionPartsIDs != null
                                    && userParts.IsQuestionParts() == true
                                    && questionPartsIDs.Contains(userParts.ID) == false)
                                {
                                    questionPartsIDs.Add(userParts.ID);
                                }
                            }
                        }
                    }
                }
            }
            // GC.KeepAlive keeps this container reachable until the end of the method.
            GC.KeepAlive(this);
        }

        /// <summary>
        /// 部材寸法が大寸法に変わるため、OFフランジが移動してしまうため、それを阻止する
        /// </summary>
        private bool CreateParts_EdgeCapeMove(List<ContainerNode> list)
        {
            // Set once any flange node has been deleted and re-created, and returned to the
            // caller.
            bool deleteFlag = false;
            // Never assigned, so CreateJointAndNotch always receives a null parts subset here.
            PartsSubSet defFacilityItem = null;
            ContainerNode defEndNotch;
            ContainerNode defFlangeNode;
            FacilityEntity defWorkEntity;
            foreach (ContainerNode workNode in list)
            {
                defEndNotch = workNode;
                // None nodes are skipped. RouteEdgeCapeMove(node, true) must report true before
                // the neighbouring main nodes are examined.
                if (defEndNotch.IsNone() == false)
                {
                    if (this.RouteEdgeCapeMove(defEndNotch, true) == true)
                    {
                        ContainerNode defCanNode;

                        ContainerNode defNode1 = defEndNotch.GetMainNodeOfParentSide();
                        ContainerNode defNode2 = defEndNotch.GetMainNodeOfBranchSide();
                        // Both main nodes, on the parent side and on the branch side, must allow
                        // part changes and turning. The one with three connections is chosen when
                        // the other has exactly one. Any other pair of counts, such as 2 and 2,
                        // leaves nothing to do.
                        if (defNode1 != null && defNode1.Movement.CanChangeParts() == true
                            && defNode1.Movement.CanTurn() == true
                            && defNode2 != null && defNode2.Movement.CanChangeParts() == true
                                && defNode2.Movement.CanTurn() == true)
                        {
                            defCanNode = null;
                            if (defNode1.ParentNodeCount + defNode1.BranchNodeCount == 1
                                && defNode2.ParentNodeCount + defNode2.BranchNodeCount == 3)
                            {
                                defCanNode = defNode2;
                            }
                            else if (defNode1.ParentNodeCount + defNode1.BranchNodeCount == 3
                                && defNode2.ParentNodeCount + defNode2.BranchNodeCount == 1)
                            {
                                defCanNode = defNode1;
                            }
                            if (defCanNode != null)
                            {
                                defFlangeNode = defCanNode;
                                defWorkEntity = FindFacilityEntity(defFlangeNode);
                                // An entity of exact type FreeJoint is kept, and the loop moves on
                                // to the next node.
                                if (defWorkEntity != null && defWorkEntity.GetType() == typeof(FreeJoint))
                                {
                                    continue;
                                }

                                // The chosen node is deleted against the end notch. Only if
                                // DeleteNode succeeds is a joint and notch created again at it.
                                if (DeleteNode(defFlangeNode, defEndNotch, false) == true)
                                {
                                    CreateJointAndNotch(defFlangeNode, defFacilityItem, 0, null);
                                    deleteFlag = true;
                                }
                            }
                        }
                    }
                }
            }
            return deleteFlag;
        }

        /// <summary>
        /// ノードはパッキンなので位置情報を修正
        /// フランジの向きはベンドでかわるためコネクタの要素を書き換える
        /// 簡易メソッド。共通じゃない
        /// </summary>
        private void CreateParts_PackingByFlange(ContainerNode node, PartsSubSet subset)
        {
            // The neighbour is taken from the parent, or from the first branch when the parent is
            // missing or has ID 0. If neither gives a usable node, the method returns.
            Packing packingEntity = FindFacilityEntity(node) as Packing;
            ContainerNode facilityNode = node.Parent;
            if (facilityNode == null || facilityNode.ID == 0)
            {
                facilityNode = node.get_Branch(0);
            }

            if (facilityNode == null || facilityNode.ID == 0)
            {
                GC.KeepAlive(this);
                return;
            }
            // This is the neighbour's port facing the packing node, used to read its connector.
            short portNo = (short)facilityNode.GetPortNo(node);

            FacilityEntity facilityEntity = FindFacilityEntity(facilityNode);
            // Work is done only when the node holds a Packing entity and the neighbour has a
            // connector on that port.
            if (packingEntity != null && facilityEntity != null && facilityEntity.get_ChainedItem(portNo) != null)
            {
                // Both ends of the packing are looked up with the neighbour connector's size. The
                // part changes only when FindByPath returns a different ID and the packing's
                // PartsFolderFullID still equals its PartsID.FolderFullID.
                List<ValleLia.Entities.FacilityItems.Size> defSizeList = new List<ValleLia.Entities.FacilityItems.Size>();
                defSizeList.Add(facilityEntity.get_ChainedItem(portNo).Size);
                defSizeList.Add(facilityEntity.get_ChainedItem(portNo).Size);
                PartsID defPT = subset.FindByPath(packingEntity.PartsID, defSizeList);
                if (defPT != null && (packingEntity.PartsID != defPT && packingEntity.PartsFolderFullID == packingEntity.PartsID.FolderFullID))
                {
                    packingEntity.PartsID = defPT;

                    // Two separate copies of the neighbour's connector become the packing's
                    // connectors, both placed at its base point. The first gets the packing's port
                    // number toward the neighbour and a reversed vector. The second gets the other
                    // number (2 when the first is 1, otherwise 1) and keeps the vector.
                    ChainedItem copyFacitityCI = facilityEntity.get_ChainedItem(portNo);
                    ChainedItem defChainedItem = new ChainedItem();
                    defChainedItem.Copy(copyFacitityCI);
                    ChainedItem defChainedItem2 = facilityEntity.get_ChainedItem(portNo);
                    ChainedItem defChainedItem3 = new ChainedItem();
                    defChainedItem3.Copy(defChainedItem2);

                    short defNo = (short)node.GetPortNo(facilityNode);
                    defChainedItem.No = defNo;
                    int defNo2;
                    if (defNo != 1)
                        defNo2 = 1;
                    else
                        defNo2 = 2;
                    defChainedItem3.No = (short)defNo2;
                    defChainedItem.Point = packingEntity.BasePoint;
                    defChainedItem3.Point = packingEntity.BasePoint;
                    defChainedItem.Vector *= -1;

                    ChainedItems defChainedItemList = new ChainedItems();
                    defChainedItemList.Add(defChainedItem);
                    defChainedItemList.Add(defChainedItem3);
                    // The packing's connectors are replaced with this pair before
                    // SetConnectEndNode is called for the node and the packing.
                    packingEntity.SetChainedItem(defChainedItemList);

                    this.SetConnectEndNode(node, packingEntity);
                }
            }
        }
        /// <summary>
        /// バルブのフランジと直結した場合、バルブ本体のノッチ部から出たルート部分を切り詰めた場合
        /// ノッチがなくなってフランジにベンド数を1つ足して、フランジをノッチ化する
        /// パーティション部材をバルブ枝材に置き換えるときに使用する
        /// </summary>
        private void CreateParts_ChangeFeruleMainNodeToNotchNode(ContainerNode mainNode)
        {
            // Only a main node with exactly two connections is converted; any other count returns
            // unchanged.
            if (mainNode.ParentNodeCount + mainNode.BranchNodeCount != 2)
            {
                GC.KeepAlive(this);
                return;
            }

            for (int defNum = 0; defNum < mainNode.ParentNodeCount
                + mainNode.BranchNodeCount; defNum++)
            {
                // This applies to each connected node that IsMainNodeToNotch reports, provided
                // both it and the main node have entities. That node's movement class becomes
                // "Node" and a property of its entity is reset, while the main node's class
                // becomes "Notch". If both neighbours qualify, both are changed.
                if (this.IsMainNodeToNotch(mainNode, mainNode.get_Node(defNum)))
                {
                    FacilityEntity defFerule = FindFacilityEntity(mainNode.get_Node(defNum));
                    FacilityEntity defNotch = FindFacilityEntity(mainNode);
                    if (defFerule != null && defNotch != null)
                    {
                        string defMovementClass = "Node";
                        mainNode.get_Node(defNum).ChangeMovementClass(defMovementClass);
                        defFerule.ResetPropertyValue("記号");

                        defMovementClass = "Notch";
                        mainNode.ChangeMovementClass(defMovementClass);
                    }
                }
            }
            GC.KeepAlive(this);
        }
    }
}
