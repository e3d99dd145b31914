/*
 * Answers graph questions about a container's node network, where each ContainerNode links to
 * parent and branch neighbours and may carry an entity ID. Several methods walk this graph from a
 * start node and keep a visited list so cycles end the walk: finding tilted route runs and their
 * direction, collecting nodes to add or notches to drop, and ordering IDs for numbering.
 * NumberingAll climbs to a base node and hands it to SetNumberingNodes, repeating passes until
 * nothing new is numbered. DeleteNonDisplayRouteContainer changes the graph: it deletes dangling
 * hidden route paths, and when the container is then stand-alone it detaches every entity from the
 * container.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

using System.Runtime.InteropServices;

using Drawing = System.Drawing;
using Settings = System.Configuration;

using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Tools;
using ValleLia.Drawing;
using ValleLia.Databases;
using ValleLia.Primitives;

using Point = ValleLia.Math.Point;

namespace ValleLia.Entities.Facility
{
    public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
        /// <summary>
        /// Groups the IDs of non-vertical route nodes into runs and gives each entity ID a grade of
        /// 1, or -1 where the run passes that node against its parent direction. It starts at the
        /// first route node with a nonzero PurposeID, walks the main road to the parent side and
        /// then the branch side, and repeats from any route node not yet visited. Returns null on
        /// empty input, when no start route exists, or when two runs share an ID.
        /// </summary>
        public Dictionary<uint, double> GetTiltGradeList(DbEntities entities, ref List<List<uint>> mainIDsList)
		{
			ContainerNode initNode = null;

			Point Z_Vector = Point.ZVector;

			// The out list is replaced before any early return, so a caller that gets null still
			// holds an empty list.
			mainIDsList = new List<List<uint>>();

			if (entities == null || entities.Count == 0)
			{
				return null;
			}

			List<ContainerNode> list = ToNodeList(entities);
			if (list == null || list.Count == 0)
			{
				return null;
			}

			// The PurposeID filter applies only when picking the first start node; later start
			// nodes are any remaining route nodes.
			foreach(ContainerNode node in list)
			{
				if (node.PurposeID == 0)
				{
					continue;
				}

				if (node.Movement.IsRoute())
				{
					initNode = node;
					break;
				}
			}

			if (initNode == null)
			{
				return null;
			}

			ContainerNode targetNode = null;
			Dictionary<uint, double> tiltGradeDic = new Dictionary<uint, double>();
			// Keys come from the entities passed in, so the ContainsKey checks below drop nodes
			// whose IDs are not in that set.
			foreach(DbEntity entity in entities.Values)
			{
				tiltGradeDic[entity.ID] = 1;
			}
			targetNode = initNode;

			while(true)
			{
				// Each visited node leaves the pool, and the next start is drawn from the pool, so
				// the outer loop ends once every route node is used.
				if (list.Contains(targetNode))
				{
					list.Remove(targetNode);
				}

				List<uint> mainIDs = new List<uint>();

				// A start node parallel to Z is vertical, so it is left out of the run.
				if (!targetNode.Movement.Vector.IsParallel(Z_Vector))
				{
					mainIDs.Add(targetNode.ID);
				}

				ContainerNode cParentNode = null;
				ContainerNode cBranchNode = null;

				List<ContainerNode> listToParent = targetNode.GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(targetNode.Parent);

				// A walk needs more than two nodes to count. Index 0 is skipped, and each node is
				// compared with the one before it in the walk.
				if (listToParent != null && listToParent.Count > 2)
				{
					for(int i=1; i<listToParent.Count; i++)
					{
						if (list.Contains(listToParent[i]))
						{
							list.Remove(listToParent[i]);
						}

						if (listToParent[i].Movement.IsRoute())
						{
							if (!listToParent[i].Movement.Vector.IsParallel(Z_Vector))
							{
								if (tiltGradeDic.ContainsKey(listToParent[i].ID))
								{
									mainIDs.Add(listToParent[i].ID);

									// If the previous node in the walk is not this node's parent,
									// the walk runs opposite to the parent link, so the grade
									// becomes -1.
									if (!listToParent[i].IsParent(listToParent[i-1]))
									{
										tiltGradeDic[listToParent[i].ID] = -1;
									}
								}
							}
						}
					}

					// The last node of the parent-side walk is the far end used in the reversal
					// test below.
					cParentNode = listToParent[listToParent.Count - 1];

					if (targetNode.Parent != null)
					{
						cBranchNode = targetNode.Parent.GetMainNode();
					}
				}

				// The branch side is walked only when the parent-side walk did not reach the
				// target's parent.
				if (listToParent == null || !listToParent.Contains(targetNode.Parent))
				{
					List<ContainerNode> listToBranch = targetNode.GetNodes_MainRoadNodeWithBranchingNodeOfOtherNodeSide(targetNode.Branch(0));

					if (listToBranch != null && listToBranch.Count > 2)
					{
						for(int i=1; i<listToBranch.Count; i++)
						{
							if (list.Contains(listToBranch[i]))
							{
								list.Remove(listToBranch[i]);
							}

							if (listToBranch[i].Movement.IsRoute())
							{
								if (!listToBranch[i].Movement.Vector.IsParallel(Z_Vector))
								{
									if (tiltGradeDic.ContainsKey(listToBranch[i].ID))
									{
										// Branch-side IDs are inserted at the front while walking
										// outward, so the run reads from the far branch end,
										// through the target, to the far parent end.
										mainIDs.Insert(0, listToBranch[i].ID);

										if (!listToBranch[i].IsBranch(listToBranch[i-1]))
										{
											tiltGradeDic[listToBranch[i].ID] = -1;
										}
									}
								}
							}
						}

						if (cParentNode == null && targetNode.Branch(0) != null)
						{
							cParentNode = targetNode.Branch(0).GetMainNode();
						}

						cBranchNode = listToBranch[listToBranch.Count - 1];
					}
				}

				// The run is reversed when cParentNode has more than one connection and
				// cBranchNode has exactly one. For example, [B2, B1, T, P1] becomes [P1, T, B1,
				// B2].
				if (
					cParentNode  != null && 
					cBranchNode  != null && 
					mainIDs.Count > 0 && 
					cParentNode.ParentNodeCount + cParentNode.BranchNodeCount > 1 && 
					cBranchNode.ParentNodeCount + cBranchNode.BranchNodeCount == 1)
				{
					mainIDs.Reverse();
				}

				// An ID that already appears in an earlier run rejects the whole result.
				if (mainIDs.Count > 0)
				{
					foreach (List<uint> ids in mainIDsList)
					{
						foreach(uint id in ids)
						{
							if (mainIDs.Contains(id))
							{
								return null;
							}
						}
					}

					mainIDsList.Add(mainIDs);
				}

				// The next start is the first remaining route node. When none is left, the loop
				// stops and the grades are returned.
				targetNode = null;

				if (list.Count > 0)
				{
					foreach(ContainerNode node in list)
					{
						if (node.Movement.IsRoute())
						{
							targetNode = node;
							break;
						}
					}
				}

				if (targetNode == null)
				{
					break;
				}
			}
		
			return tiltGradeDic;
		}

        /// <summary>
        /// Returns a one-item collection holding the node when it may join targetNodes, or null
        /// otherwise. The node must not be a route and must not already be a target. If it has an
        /// entity, that entity must pass IsQuestionParts. A wedge node needs its wedge branch route
        /// to be a target. Any other node that is not a proxy needs every neighbour to be a target.
        /// </summary>
        private ContainerNodeCollection GetAddTargetNode(ContainerNode node, ContainerNodeCollection targetNodes)
        {
            if (node == null || node.Movement.IsRoute() || targetNodes.Contains(node))
            {
                return (null);
            }

            FacilityEntity entityNode = null;

            // Nodes with ID 0 skip the lookup, so entityNode stays null and they pass the entity
            // filter.
            if (node.ID != 0)
            {
                entityNode = FindFacilityEntity(node);
            }

            if (entityNode != null && !entityNode.IsQuestionParts())
            {
        		node = null;
            }

			if (node == null)
			{
		        return (null);
			}

			if (node.IsWedgeNode())
			{
				ContainerNode wedgeBranchRouteNode = node.GetWedgeBranchRouteNode();

				if (wedgeBranchRouteNode == null || !targetNodes.Contains(wedgeBranchRouteNode))
				{
					node = null;
				}
			}
			else
			{
				// Proxy nodes skip the neighbour check and are accepted once the earlier filters
				// pass.
				if (!node.Movement.IsProxy())
				{
			        // One neighbour missing from targetNodes is enough to reject the node.
			        for (int i=0; i<node.ParentNodeCount + node.BranchNodeCount; i++)
			        {
				        if (!targetNodes.Contains(node.Node(i)))
				        {
					        node = null;
					        break;
				        }
			        }
				}
			}

			if (node != null)
			{
		        ContainerNodeCollection ret = new ContainerNodeCollection();

		        ret.Add(node);
				
				return (ret);
			}

	        return (null);
        }

        /// <summary>
        /// Tests every neighbour of every target node with the node check above and with
        /// GetAddTargetRouteNode, and gathers whatever either one returns. Neighbours already in
        /// the result are skipped.
        /// </summary>
        public ContainerNodeCollection GetAddTargetNode(ContainerNodeCollection targetNodes)
        {
			int i;

	        ContainerNodeCollection ret = new ContainerNodeCollection();

			foreach(ContainerNode node in targetNodes)
			{
				for(i=0; i<node.NodeCount; i++)
				{
			        ContainerNode cNode = node.Node(i);

					if (ret.Contains(cNode))
					{
						continue;
					}

					ContainerNodeCollection addArray = GetAddTargetNode(cNode, targetNodes);

					if (addArray != null)
					{
						ret.Add(addArray);
					}

		            addArray = GetAddTargetRouteNode(cNode, targetNodes);
					
                    if (addArray != null)
                    {
			            ret.Add(addArray);
                    }
				}
			}

	        return (ret);
        }

        /// <summary>
        /// Returns the IDs of non-route entity nodes whose main node is a different node not in the
        /// given set. For example, if notch N has main node M and the set holds N but not M, N is
        /// returned; if the set holds both, N is not. Entities without a node are skipped.
        /// </summary>
        public List<uint> GetRemoveNotchIDs(DbEntities entities)
        {
            List<uint> ret = new List<uint>();

			foreach(DbEntity entity in entities.Values)
			{
				ContainerNode cNode = GetNode(entity.ID);
				
                if (cNode == null || cNode.Movement.IsRoute())
                {
                    continue;
                }

                ContainerNode mainNode = cNode.GetMainNode();

                if (!Object.ReferenceEquals(mainNode, cNode) && !entities.Contains(mainNode.ID))
                {
                    ret.Add(entity.ID);
                }
			}

            return (ret);
        }

        /// <summary>
        /// Finds an end node, then gathers the IDs of numbering-relevant nodes outward from it. The
        /// first phase hops across routes that hang on the branch side of the current node to the
        /// main node of that route's parent. The second phase grows chains from the end node.
        /// Returns null for an unknown or unconnected ID, or when the first phase ends on a route.
        /// </summary>
        public List<uint> GetNumberingCellNodes(uint id)
        {
			int i;

			ContainerNode startNode = GetNode(id);

			if (startNode == null)
			{
				return (null);
			}

			if (startNode.ParentNodeCount + startNode.BranchNodeCount == 0)
			{
				return (null);
			}

            List<ContainerNode> onNodes = new List<ContainerNode>();

			while(true)
			{
				// Revisiting a node means the climb went round a loop, so it stops there.
				if (onNodes.Contains(startNode))
				{
					break;
				}

				onNodes.Add(startNode);

				ContainerNode nextNode = null;

				for(i=0; i<startNode.ParentNodeCount + startNode.BranchNodeCount; i++)
				{
					ContainerNode cNode = startNode.GetRouteNode(i);
					
					if (cNode != null)
					{
						if (cNode.IsBranchSide(startNode))
						{
							if (!onNodes.Contains(cNode))
							{
								onNodes.Add(cNode);
								// The hop lands on the main node of the route's parent. A route
								// with no parent ends the climb on the route itself, and that
								// route becomes the end node.
								nextNode = cNode.Parent;

								if (cNode.Parent != null)
								{
								    nextNode = nextNode.GetMainNode();
                                }

								break;
							}
						}
					}
				}

				startNode = nextNode;

				if (nextNode == null)
				{
					break;
				}
			}

			ContainerNode endNode  = onNodes[onNodes.Count-1];
			// Ending on a route means no non-route end was found, so there is nothing to number.
			if (endNode.Movement.IsRoute())
			{
				return (null);
			}

			List<uint> ret = new List<uint>();

			// onNodes is reused as both the visited set and the ordered work list for the second
			// phase, starting from the end node.
			onNodes.Clear();

            onNodes.Add(endNode);

			int insertIndex = 0;

			i = 0;

			// Nodes are inserted into the list as chains grow. Setting i to -1 below restarts the
			// scan from the front after each change that matters.
			while(i<onNodes.Count)
			{
				if (!onNodes[i].Movement.IsRoute())
				{
					ContainerNode node = onNodes[i];
					endNode = node;

					List<uint> temps = new List<uint>();

					// temps collects the IDs of one chain. Nodes with ID 0, nodes whose parts can
					// change, and IDs already returned are left out.
					if (node.ID != 0 && !node.Movement.CanChangeParts() && !ret.Contains(node.ID))
					{
						temps.Add(node.ID);
					}

					ContainerNode routeNode = null;

					while(true)
					{
						List<ContainerNode> parentNodes = new List<ContainerNode>();
						List<ContainerNode> branchNodes = new List<ContainerNode>();

						ContainerNode matchNode = null;

						for(int n=0; n<endNode.ParentNodeCount + endNode.BranchNodeCount; n++)
						{
							ContainerNode cNode = endNode.GetRouteNode(n);
						
							if (cNode != null && !onNodes.Contains(cNode))
							{
								if (cNode.IsParentSide(endNode))
								{
									parentNodes.Add(cNode);
								}
								else
								{
									branchNodes.Add(cNode);
								}
							}
						}

						// Unvisited parent-side routes are preferred. With several and no previous
						// route, the first is taken. Otherwise the one with the largest absolute
						// ComponentsOfVector against the previous route's vector wins, and ties go
						// to the later one because of <=. For example, values 0.2, 0.9 and 0.9
						// pick the third.
						if (parentNodes.Count == 1)
						{
							matchNode = parentNodes[0];
						}
						else if (parentNodes.Count > 1)
						{
							if (routeNode == null)
							{
								matchNode = parentNodes[0];
							}
							else
							{
                                double tilt_max = 0;

								for(int n=0; n<parentNodes.Count; n++)
								{
									Point p_Vector = parentNodes[n].Movement.Vector;
									Point t_Vector = routeNode.Movement.Vector;

                                    double ComponentsOfVector = t_Vector.ComponentsOfVector(p_Vector);
									ComponentsOfVector = System.Math.Abs(ComponentsOfVector);

                                    if (tilt_max <= ComponentsOfVector)
                                    {
                                        matchNode = parentNodes[n];
                                        tilt_max = ComponentsOfVector;
                                    }
								}
							}
						}

						// Branch-side routes are considered only when no parent-side route was
						// chosen, and are picked by the same rule.
						if (matchNode == null)
						{
							if (branchNodes.Count == 1)
							{
								matchNode = branchNodes[0];
							}
							else if (branchNodes.Count > 1)
							{
								if (routeNode == null)
								{
									matchNode = branchNodes[0];
								}
								else
								{
                                    double tilt_max = 0;

									for(int n=0; n<branchNodes.Count; n++)
									{
										Point p_Vector = branchNodes[n].Movement.Vector;
										Point t_Vector = routeNode.Movement.Vector;

                                        double ComponentsOfVector = t_Vector.ComponentsOfVector(p_Vector);
                                        ComponentsOfVector = System.Math.Abs(ComponentsOfVector);

                                        if (tilt_max <= ComponentsOfVector)
                                        {
                                            matchNode = branchNodes[n];
                                            tilt_max = ComponentsOfVector;
                                        }
									}
								}
							}
						}

						if (matchNode == null)
						{
							break;
						}

						routeNode = matchNode;

						// The chosen route is recorded, and the chain moves to the node across it:
						// Branch(0) for a parent-side route, otherwise Parent, normalised to its
						// main node.
						onNodes.Insert(insertIndex, matchNode);

						if (parentNodes.Contains(matchNode))
						{
							endNode = matchNode.Branch(0);
						}
						else
						{
							endNode = matchNode.Parent;
						}

						if (endNode != null)
						{
							endNode = endNode.GetMainNode();

							if (!onNodes.Contains(endNode))
							{
								// The first new node of a chain is appended and insertIndex moves
								// to it. Later nodes are inserted at that index, ahead of it.
								if (temps.Count == 0)
								{
									onNodes.Add(endNode);
									insertIndex = (onNodes.Count-1);
								}
								else
								{
									onNodes.Insert(insertIndex, endNode);
								}

								if (endNode.ID != 0 && !endNode.Movement.CanChangeParts())
								{
									temps.Add(endNode.ID);
								}
							}
							else
							{
								// Reaching a node already in the list ends the chain.
								endNode = null;
							}
						}

						if (endNode == null)
						{
							break;
						}
					}

					if (temps.Count > 0)
					{
						// The chain's IDs are added from the far end back to the starting node.
						// For example, temps [A, B, C] adds C, B, A.
						temps.Reverse();
						ret.AddRange(temps);
						
                        i = -1;
					}
					else
					{
				        // A chain with no IDs still restarts the scan when the node has a route
				        // that is not yet in the list.
				        for (int n=0; n<node.ParentNodeCount + node.BranchNodeCount; n++)
				        {
					        ContainerNode cNode = node.GetRouteNode(n);
						
					        if (cNode != null && !onNodes.Contains(cNode))
					        {
						        i = -1;
						        break;
					        }
				        }
                    }
                }

                i++;
            }

            return (ret);
        }

        /// <summary>
        /// Orders the reachable nodes of fent's container into numberingList. For each node not yet
        /// numbered, it climbs parent links to a base node and numbers outward from there with
        /// SetNumberingNodes. Passes repeat until one adds nothing. Spiral duct mode leaves boxes
        /// out of the node query and stops the climb at any junction. Always returns true.
        /// </summary>
        [return: MarshalAs(UnmanagedType.U1)]
        public bool NumberingAll(
            FacilityEntity fent, 
            ref List<ContainerNode> numberingList,
            [MarshalAs(UnmanagedType.U1)] bool isSpiralDuct,
            [MarshalAs(UnmanagedType.U1)] bool isPipeUnit)
        {
            numberingList = new List<ContainerNode>();

            // Holds the nodes climbed in the current climb so that a loop of parent links stops.
            // It is cleared before numbering starts from each base.
            Dictionary<ContainerNode, ContainerNode> acceptNodes = new Dictionary<ContainerNode, ContainerNode>();

            GetRouteArg args = new GetRouteArg();
            
            if (isSpiralDuct)
            {
                args.JunctionFlag = false;
                args.LowerFlag = true;
                args.UpperFlag = true;
                args.BoxFlag = false;
            }
            else
            {
                args.JunctionFlag = false;
                args.LowerFlag = true;
                args.UpperFlag = true;
                args.BoxFlag = true;

                if (isPipeUnit)
                {
                    args.NonCellPartsJudgmentJunction = true;
                }
            }

            ContainerNodeCollection nodes = GetNodesWithParameter(args, fent.ContainerNode);

            bool loop = true;

            while(loop)
            {
                int num = numberingList.Count;

                foreach(ContainerNode node in nodes)
                {
                    if (numberingList.Contains(node))
                    {
                        continue;
                    }

                    ContainerNode baseNode = node;
                    
	                acceptNodes[node] = node;

                    while(baseNode.Parent != null)
                    {
                        if (baseNode.Parent.Movement.IsJunction())
                        {
                            if (isSpiralDuct)
                            {
                                break;
                            }

                            FacilityEntity f = FindFacilityEntity(baseNode.Parent.ID);

							Chamber chamber = f as Chamber;

							// A poly header or chamber junction is passed through. The climb jumps
							// to the main-road node on its far side, or stays put when there is
							// none.
							if ((f != null && f.IsPolyHeader()) || chamber != null)
                            {
                                ContainerNode routeNode = baseNode;

                                baseNode = baseNode.Parent;

                                baseNode = baseNode.GetMainRoadNodeWithBranchingNodeOfOtherNodeSide(routeNode, true);

                                if (baseNode == null)
                                {
                                    baseNode = routeNode;
                                }

                                if (baseNode.Parent == null)
                                {
                                    break;
                                }
                            }
                            else
                            {
                                break;
                            }
                        }

                        // The climb stops below a parent already climbed or already numbered, so
                        // numbering starts at the highest new node.
                        if (acceptNodes.ContainsKey(baseNode.Parent) || numberingList.Contains(baseNode.Parent))
                        {
                            break;
                        }

		                baseNode = baseNode.Parent;

	                    acceptNodes[baseNode] = baseNode;
                    }

                    acceptNodes.Clear();

                    SetNumberingNodes(baseNode, numberingList, isSpiralDuct);
                }

                // Numbering one base can expose further unnumbered nodes, so passes continue until
                // the list stops growing.
                loop = (numberingList.Count > num);
            }

            return (true);
        }

        //**********************************************************************
        //
		//  論理名     寄り付き順振り分け
        //  見出し     SetNumberingNodes
        //  クラス     Container
        //**********************************************************************
        private void SetNumberingNodes(ContainerNode startNode, List<ContainerNode> numberingList, [MarshalAs(UnmanagedType.U1)] bool isSpiralDuct)
        {
			int i;
			int portNo;

			if (numberingList.Contains(startNode))
			{
				return;
			}

			numberingList.Add(startNode);

			List<ContainerNode> branchs = new List<ContainerNode>();

			ContainerNode matchNode = null;

			for(i=0; i<startNode.BranchNodeCount; i++)
			{
				portNo = startNode.GetPortNo(startNode.Branch(i));

				if (matchNode == null)
				{
					// For example, branches on ports 3, 1 and 2 make the port 1 branch the main
					// one, and the port 3 and port 2 branches wait.
					if (portNo == 1 || portNo == 2)
					{
						matchNode = startNode.Branch(i);
						continue;
					}
				}

				branchs.Add(startNode.Branch(i));
			}

			// With no branch on port 1 or 2, Branch(0) becomes the main continuation and is taken
			// out of the waiting list.
			if (matchNode == null)
			{
				if (startNode.Branch(0) != null)
				{
					branchs.Remove(startNode.Branch(0));
					matchNode = startNode.Branch(0);
				}
			}

            ContainerNode matchParentNode = startNode;

            while(matchNode != null)
            {
                if (matchNode.Movement.IsJunction())
                {
                    FacilityEntity f = FindFacilityEntity(matchNode);
    
                    Chamber chamber = f as Chamber;
                    // A junction stops the chain unless it is a poly header, or a chamber when not
                    // in spiral duct mode. Already numbered nodes also stop it, which guards
                    // against loops.
                    if (!((f != null && f.IsPolyHeader()) || (chamber != null && !isSpiralDuct)))
                    {
                        break;
                    }
                }

                if (numberingList.Contains(matchNode))
                {
                    break;
                }

                numberingList.Add(matchNode);

                ContainerNode previousParentNode = matchParentNode;
                matchParentNode = matchNode;

                // Each step passes the node it came from so the next node is on the other side.
                // Side branches met on the way are added to branchs.
                matchNode = matchNode.GetNumberingNodeOfOtherNodeSide(previousParentNode, branchs);
            }

			if (branchs.Count > 0)
			{
				while(true)
				{
					List<ContainerNode> list = new List<ContainerNode>();

					foreach(ContainerNode node in branchs)
					{
						// Each wave numbers its waiting branches and follows each one along
						// Branch(0). In these waves, chambers pass regardless of spiral duct mode.
						if (node.Movement.IsRoute() && node.ParentNodeCount + node.BranchNodeCount > 2)
						{
							node.GetNumberingNodeOfOtherNodeSide(node.Parent, list);
						}

                        ContainerNode backupParentNode = node;

						if (numberingList.Contains(node) == false)
						{
							numberingList.Add(node);

							matchNode = node.Branch(0);

							while(matchNode != null)
							{
                                if (matchNode.Movement.IsJunction())
                                {
	                                FacilityEntity f = FindFacilityEntity(matchNode);

                                    Chamber chamber = f as Chamber;
                                    if (!((f != null && f.IsPolyHeader()) || chamber != null))
                                    {
                                        break;
                                    }
                                }

                                if (numberingList.Contains(matchNode))
                                {
                                    break;
                                }
						
                                numberingList.Add(matchNode);

                                ContainerNode matchForwardNode = matchNode;
                                matchNode = matchNode.GetNumberingNodeOfOtherNodeSide(backupParentNode, list);
                                backupParentNode = matchForwardNode;
						    }
						}
					}

                    // Side branches found in this wave become the next wave. The loop ends once a
                    // wave finds none.
                    branchs = list;

					if (list.Count == 0)
					{
						break;
					}
				}
			}
		}

        //**********************************************************************
        //
		//  論理名     不正Containerチェック
        //  見出し     IsErrorContainer
        //  クラス     Container
        //**********************************************************************
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsErrorContainer()
		{
			int i;

			List<ContainerNode> nodes = null;

			if (Nodes != null)
			{
				nodes = Nodes.GetAllNodes();
				for(i=nodes.Count-1; i>=0; i--) 
				{ 
					ContainerNode node = nodes[i];
	
					if (node.ID == 0)
					{
						nodes.RemoveAt(i);
						continue;
					}
	
					FacilityEntity entity = FindEntity(node.ID) as FacilityEntity;
					
					if (entity == null)
					{
						nodes.RemoveAt(i);
						continue;
					}
	
					if (entity.ContainerID != ID)
					{
						nodes.RemoveAt(i);
						continue;
					}
					
					break;
				}
			}

			if (nodes == null || nodes.Count == 0)
			{
                return (true);
			}

			return (false);
		}

        //**********************************************************************
        //
		//  論理名     他と繋がっていないルートコンテナを削除
        //  見出し     DeleteNonDisplayRouteContainer
        //  クラス     Container
        //**********************************************************************
		[return: MarshalAs(UnmanagedType.U1)]
		public bool DeleteNonDisplayRouteContainer()
		{
			int i;
			int n;

			List<List<ContainerNode>> routeNodesList;
			List<ContainerNode> array;
			ContainerNode endNode;
			ContainerNode routeNode;
			FacilityEntity entity;

			ContainerNode startNode;
		
			if (Nodes != null)
			{
				List<ContainerNode> rests = Nodes.GetAllNodes();

				if (rests.Count > 0)
				{
					// rests works as a queue. Deleted nodes are also taken out of it so they are
					// never used as start nodes.
					do
					{
						startNode = rests[0];
				
						rests.RemoveAt(0);
				
						if (startNode.Movement.IsRoute() || startNode.Movement.CanChangeParts())
						{
							continue;
						}

						routeNodesList = new List<List<ContainerNode>>();

						for (n=0; n<startNode.ParentNodeCount + startNode.BranchNodeCount; n++)
				        {
							List<ContainerNode> nodes = startNode.GetNodesToRouteNode(n);

							if (nodes != null && nodes.Count > 1)
							{
								routeNodesList.Add(nodes);
							}
						}
		
						for(i=0; i<routeNodesList.Count; i++)
						{
							array = routeNodesList[i];

							endNode = array[array.Count - 1];

							if (endNode == null || !endNode.Movement.IsRoute())
							{
								continue;
							}

							routeNode = endNode.GetNodeToBranchingNodeOfOtherNodeSide(array[array.Count - 2]);
							
							// Only a far-side node with exactly one connection and ID 0 counts as
							// a dangling end.
							if (routeNode == null || routeNode.ParentNodeCount + routeNode.BranchNodeCount != 1 || routeNode.ID != 0)
							{
								continue;
							}
							
							FacilityEntity routeNodeEntity = FindFacilityEntity(endNode);
							
							if (routeNodeEntity == null || routeNodeEntity.IsDisplayPrimitive())
							{
								continue;
							}

							entity = FindFacilityEntity(startNode);
					
							if (entity == null)
							{
								continue;
							}

							// For a machine, every node between the machine and the route must be
							// a chip. Otherwise the path is kept.
							if (entity.IsMachine() && array.Count > 2)
							{
								for(n=1; n<array.Count-1; n++)
								{
									if (!array[n].Movement.IsChip())
									{
										entity = null;
										break;
									}
								}
							}

							if (entity == null)
							{
								continue;
							}

							// The port is read before RemovePortNo drops it from the start node.
							short portNo = (short)startNode.GetPortNo(array[1]);

							entity.SetConnectEnd(portNo, true);

							for(n=0; n<endNode.SingleIDCount; n++)
							{
								entity = FindFacilityEntity(endNode.SingleID(n));
								
								if (entity == null)
								{
									continue;
								}

								// The dictionary is created before KeepSingleLineMarkHide runs, so
								// it exists when that call is made.
								if (keepMarkHideDic == null)
								{
									keepMarkHideDic = new Dictionary<uint, List<uint>>();
								}

								KeepSingleLineMarkHide(entity as SingleLine);

								entity.Delete();
							}

							Backup();

							RemovePortNo(startNode, array[1]);

							// The dangling end is added and the start node removed, so the loop
							// deletes the whole path including its end but keeps the start node.
							array.Add(routeNode);
							array.Remove(startNode);
						
							while(array.Count > 0)
							{
								if (rests.Contains(array[0]))
								{
									rests.Remove(array[0]);
								}

								startNode.RemoveOfNodeSide(array[0]);
								DeleteEntity(array[0]);
						
								// If the deleted node is the container's root, the root moves to
								// the start node so Nodes keeps pointing at a node that still
								// exists.
								if (Object.ReferenceEquals(array[0], Nodes))
								{
									Nodes = startNode;
								}
								
								array[0].LinkageClear();
								array.RemoveAt(0);
							}

							startNode.Flag = ContainerNode.WorkFlag.None;
						}
					}
					while(rests.Count > 0);
				}
			}
			
            ContainerNode startNodeA = Nodes;
			// When only a stand-alone container remains, each node's entity gets ContainerID 0 and
			// each node gets ID 0, which detaches them all.
			if (IsStandAlone(ref startNodeA))
			{
	            List<ContainerNode> nodes = Nodes.GetAllNodes();

	            if (nodes != null && nodes.Count > 0)
	            {
		            Backup();

		            foreach(ContainerNode node in nodes)
		            {
			            entity = FindEntity(node.ID) as FacilityEntity;
			
			            if (entity != null)
			            {
				            entity.ContainerID = 0;
			            }
			
			            node.ID = 0;
		            }
	            }

				return (true);
			}

			return (false);
		}

        //**********************************************************************
        //
		//  論理名     系統使用状態
        //  見出し     IsPurposeUsed
        //  クラス     Container
        //**********************************************************************
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsPurposeUsed(uint purposeID)
		{
			if (Nodes == null)
			{
				return (false);
			}

			foreach(ContainerNode node in Nodes.GetAllNodes())
			{
				if (node.PurposeID == purposeID)
				{
					return (true);
				}
			}
			
			return (false);
		}

        //**********************************************************************
        //
		//  論理名     部材セットID使用状態
        //  見出し     IsSubSetUsed
        //  クラス     Container
        //**********************************************************************
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsSubSetUsed(uint subsetID)
		{
			if (Nodes == null)
			{
				return (false);
			}

			foreach(ContainerNode node in Nodes.GetAllNodes())
			{
				if (node.PartsSubSetID == subsetID)
				{
					return (true);
				}
			}
			
			return (false);
		}
    }
}
