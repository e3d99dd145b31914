/*
 * Computes insert lengths, route-edge points, orientation vectors and reverse/rotate work data for
 * the facility nodes of a container graph. Most helpers resolve a node to its FacilityEntity or
 * PartsSubSet through FindEntity/FindFacilityEntity and read port-level ChainedItem data. Insert
 * lengths come from the PipeInsertLengthSettings table, falling back to the parts-item default,
 * and GetInsertLength recurses along the node chain while a port is flagged as penetrating. The
 * edge-point and reverse helpers combine these lengths with route lines and rotation matrices, and
 * write their results into ref parameters or into a node's work state.
 */
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Shading;
using System;
using System.Collections.Generic;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// Returns a fixed 13.0 only for routes of a rect or polygon cardboard duct size. That
		/// happens when the entity is a duct box or chamber, when it is a rect-polygon hopper on a
		/// polygon duct, or when no entity is given and the node is a wedge whose parent route
		/// resolves to a rect cardboard duct. Any other case, including a null size, returns
		/// defLength.
		/// </summary>
		private double GetCardboardDuctInsertLength(double defLength, Size routeSize, FacilityEntity facilityEntity, ContainerNode node)
		{
			double result;
			if (routeSize != null)
			{
				if (routeSize.IsRectCardboardDuctCategory() || routeSize.IsPolygonCardboardDuctCategory())
				{
					// The wedge check runs only when no entity is supplied; a non-matching entity
					// skips it and falls through to defLength.
					if (facilityEntity != null)
					{
						if (facilityEntity.IsCardboardDuctBox() || facilityEntity.IsCardboardChamber())
						{
							// Keeps this instance reachable until the method returns; the same
							// call precedes most returns in this file.
							GC.KeepAlive(this);
							result = 13.0;
							return result;
						}
						if (facilityEntity.IsCardboardRectPolygonHopper() && routeSize.IsPolygonCardboardDuctCategory())
						{
							GC.KeepAlive(this);
							result = 13.0;
							return result;
						}
					}
					else if (node != null && node.IsWedgeNode())
					{
						ContainerNode wedgeParentRouteNode = node.GetWedgeParentRouteNode();
						if (wedgeParentRouteNode != null)
						{
							facilityEntity = FindFacilityEntity(wedgeParentRouteNode);
							if (facilityEntity != null && facilityEntity.IsRectCardboardDuct())
							{
								GC.KeepAlive(this);
								result = 13.0;
								return result;
							}
						}
					}
				}
			}
			result = defLength;
			return result;
		}

		/// <summary>
		/// Writes into routeEdge the point on routenode's line where the part at node meets that
		/// route, and returns true only when node has a chained item on the shared port. In every
		/// other branch routeEdge is still set or shifted, but the result is false.
		/// </summary>
		private bool GetChainedItemJointToRouteEdgePoint(ContainerNode node, ContainerNode routenode, PartsSubSet subset, double pipeInsertLength, ref Math.Point routeEdge)
		{
			bool result;
			if (node != null && routenode != null)
			{
				double insertLength;
				string pipeFullID;
				Math.Point originPoint = node.Movement.OrignPoint;
				// Default edge: node's origin projected onto the route line; it stays like this
				// when no port links the two nodes.
				Math.Point point = routenode.Movement.GetOnLinePoint(originPoint);
				routeEdge = point;
				short portNo = (short)node.GetPortNo(routenode);
				Math.Point offset;
				Math.Point vector;
				if (portNo != 0)
				{
					FacilityEntity facilityEntity = FindEntity(node.ID) as FacilityEntity;
					if (facilityEntity != null && facilityEntity.get_ChainedItem(portNo) != null)
					{
						insertLength = 0.0;
						// No length is computed for rect duct types other than busducts, or for
						// the male insert-type literal; insertLength then stays 0 and the
						// cardboard fallback below applies.
						if (!facilityEntity.get_ChainedItem(portNo).Size.IsRectDuctType() || facilityEntity.get_ChainedItem(portNo).Size.IsElBusductCategory())
						{
							if (facilityEntity.get_ChainedItem(portNo).InsertTypeName != "オス")
							{
								int portIndex = portNo - 1;
								// Only ports 1 to 20 are looked up.
								if (portIndex >= 0 && portIndex < 20)
								{
									pipeFullID = "";
									// The caller's subset is reused only when its ID matches the
									// route's subset; otherwise it is looked up again.
									if (subset == null || ((DbEntity)subset).ID != routenode.PartsSubSetID)
									{
										subset = (FindEntity(routenode.PartsSubSetID) as PartsSubSet);
									}
									if (subset != null)
									{
										pipeFullID = subset.GetPipeFolderFullID();
									}
									// Falls back to the route entity's parts folder when the
									// subset gives no pipe folder ID.
									if (string.IsNullOrEmpty(pipeFullID))
									{
										FacilityEntity routeEntity = FindEntity(routenode.ID) as FacilityEntity;
										if (routeEntity != null)
										{
											pipeFullID = routeEntity.PartsFolderFullID;
										}
									}
									if (string.IsNullOrEmpty(pipeFullID))
									{
										insertLength = FacilityEntity.GetInsertLength(portNo, facilityEntity.GetPartsItem());
									}
									else
									{
										// The settings key combines the two type names, giving
										// ConnectTypeName(InsertTypeName).
										string connectTypeName = facilityEntity.get_ChainedItem(portNo).ConnectTypeName + "(" + facilityEntity.get_ChainedItem(portNo).InsertTypeName + ")";
										string partsFolderFullID = facilityEntity.PartsFolderFullID;
										Size size = facilityEntity.get_ChainedItem(portNo).Size;
										if (!PipeInsertLengthSettings.GetInsertLength(partsFolderFullID, pipeFullID, connectTypeName, size.Value1, ref insertLength))
										{
											insertLength = FacilityEntity.GetInsertLength(portNo, facilityEntity.GetPartsItem());
										}
										Joint joint = facilityEntity as Joint;
										if (joint != null)
										{
											string name = "StaticSettings.Facility.LooseFlangeConstantThickness";
											// For joints the loose-flange correction is subtracted
											// unless the setting is off; it defaults to on.
											if (Settings.GetBoolean(name, true))
											{
												insertLength -= joint.GetLooseFlangeCorrectionFactor();
											}
										}
									}
									// The unsigned cast accepts only ports 1 to 19, so portIndex
									// stays within the 20-character numeral string.
									if ((ushort)(portNo - 1) <= 18)
									{
										string penetrationValue = "あり";
										string penetrationKey = "貫通";
										// The property key is the literal prefix plus the circled
										// numeral for this port, so port 3 reads the key ending in
										// ③. When it holds the flag value, the insert length of
										// the next part beyond this one is added, through the
										// recursive GetInsertLength.
										if (facilityEntity.GetPropertyValue(penetrationKey + "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳"[portIndex]) == penetrationValue)
										{
											insertLength = GetInsertLength(routenode, node, node.GetNodeToBranchingNodeOfOtherNodeSide(routenode), pipeFullID) + insertLength;
										}
									}
									// A pipe insert length the caller has already applied is taken
									// off, so it is not counted twice.
									if (!Calc.IsNearZero(pipeInsertLength))
									{
										insertLength -= pipeInsertLength;
									}
								}
							}
						}
						// A zero length also covers the skipped cases above; the cardboard helper
						// then gives 13.0 or 0, measured back from the port point along the port
						// vector.
						if (insertLength == 0.0)
						{
							insertLength = GetCardboardDuctInsertLength(0.0, GetSize(routenode, FindFacilityEntity(routenode)), facilityEntity, node);
							vector = facilityEntity.get_ChainedItem(portNo).Vector * insertLength;
							point = facilityEntity.get_ChainedItem(portNo).Point - vector;
							routeEdge = point;
						}
						else
						{
							Math.Line line = routenode.Movement.GetLine();
							// With a usable route line, the port point is first projected onto it,
							// then moved back along the port vector. Example: length 30 and port
							// vector (1,0,0) put the edge 30 units in -X from the projection.
							if (line.Length() > 0.0)
							{
								Math.Point projectedPoint = line.Project(facilityEntity.get_ChainedItem(portNo).Point);
								offset = facilityEntity.get_ChainedItem(portNo).Vector * insertLength;
								point = projectedPoint - offset;
								routeEdge = point;
							}
							else
							{
								offset = facilityEntity.get_ChainedItem(portNo).Vector * insertLength;
								point = facilityEntity.get_ChainedItem(portNo).Point - offset;
								routeEdge = point;
							}
						}
						// Snaps the final edge onto the route line.
						point = routenode.Movement.GetOnLinePoint(routeEdge);
						routeEdge = point;
						GC.KeepAlive(this);
						result = true;
						return result;
					}
					// The steps below shift the projected origin along the node's vector toward
					// the route; none of them return true.
					vector = node.GetVectorOfRouteNodeSide(routenode);
					if (IsCutLengthNode(Database, node))
					{
						double cutInsertLength = GetInsertLength(routenode, node, node.GetNodeToBranchingNodeOfOtherNodeSide(routenode), null);
						if (!Calc.IsNearZero(cutInsertLength))
						{
							// For cut-length nodes the shift is the difference between the
							// caller's pipe length and the cut insert length. Example: pipe 20 and
							// cut 15 move the edge 5 units along the vector.
							offset = vector * (pipeInsertLength - cutInsertLength);
							routeEdge.op_AdditionAssignment(offset);
						}
					}
					else if (!Calc.IsNearZero(pipeInsertLength))
					{
						int routePortNo = routenode.GetPortNo(node);
						if (routePortNo == 0)
						{
							GC.KeepAlive(this);
							result = false;
							return result;
						}
						FacilityEntity routeEntity = FindEntity(routenode.ID) as FacilityEntity;
						// The pipe length is added only when the route entity has no insert length
						// of its own on that port.
						if (routeEntity != null && routeEntity.GetInsertLength(routePortNo) == 0.0)
						{
							offset = vector * pipeInsertLength;
							routeEdge.op_AdditionAssignment(offset);
						}
					}
					else
					{
						// With no pipe length, the cardboard duct length (13.0 or 0) is subtracted
						// instead.
						double cardboardLength = GetCardboardDuctInsertLength(0.0, GetSize(routenode, FindFacilityEntity(routenode)), null, node);
						offset = vector * cardboardLength;
						routeEdge.op_SubtractionAssignment(offset);
					}
				}
				GC.KeepAlive(this);
				result = false;
				return result;
			}
			result = false;
			return result;
		}

		/// <summary>
		/// Collects the IDs of every node from GetAllNodes that is not a None node and has a
		/// nonzero ID, in enumeration order with no de-duplication.
		/// </summary>
		private List<uint> GetRemakeEntList()
		{
			List<uint> list = new List<uint>();
			using (List<ContainerNode>.Enumerator enumerator = nodes.GetAllNodes().GetEnumerator())
			{
				if (enumerator.MoveNext())
				{
					do
					{
						ContainerNode current = enumerator.Current;
						if (!current.IsNone() && current.ID != 0u)
						{
							list.Add(current.ID);
						}
					}
					while (enumerator.MoveNext());
				}
			}
			GC.KeepAlive(this);
			return list;
		}

		/// <summary>
		/// Picks the one of routeYVector and routeNormal that best lines up with the negated unit
		/// cross product of the route's created normal and the route vector, signed to match it.
		/// Example: components -0.8 on Y and 0.3 on the normal return -routeYVector. A route
		/// parallel to Z always returns -routeYVector.
		/// </summary>
		private Math.Point GetEqualSurfaceRVector(Math.Point routeVector, Math.Point routeNormal, Math.Point routeYVector)
		{
			Math.Point point = default(Math.Point);
			if (!routeVector.IsParallel(Math.Point.ZVector))
			{
				Math.Point vector = -Math.Point.Cross(PartsChainedItem.CreateNormal(routeVector), routeVector).UnitVector();
				double yComponent = vector.ComponentsOfVector(routeYVector);
				double normalComponent = vector.ComponentsOfVector(routeNormal);
				if (System.Math.Abs(yComponent) > System.Math.Abs(normalComponent))
				{
					point = routeYVector;
					if (yComponent < 0.0)
					{
						point = -routeYVector;
					}
				}
				else
				{
					point = routeNormal;
					if (normalComponent < 0.0)
					{
						point = -routeNormal;
					}
				}
			}
			else
			{
				point = -routeYVector;
			}
			GC.KeepAlive(this);
			return point;
		}

		/// <summary>
		/// Starts from -routeNormal, or from -routeYVector when IsSizeSwap says the axes are
		/// swapped. For a non-vertical route the result is then negated if it has a positive Z
		/// component, so it never points upward. A route parallel to Z returns -routeNormal
		/// directly.
		/// </summary>
		private Math.Point GetEqualSurfaceLVector(Math.Point routeVector, Math.Point routeNormal, Math.Point routeYVector)
		{
			Math.Point point = default(Math.Point);
			if (!routeVector.IsParallel(Math.Point.ZVector))
			{
				point = -routeNormal;
				if (ChainedItem.IsSizeSwap(routeNormal, routeYVector))
				{
					point = -routeYVector;
				}
				if (Math.Point.ZVector.ComponentsOfVector(point) > 0.0)
				{
					point = -point;
				}
			}
			else
			{
				point = -routeNormal;
			}
			GC.KeepAlive(this);
			return point;
		}

		/// <summary>
		/// Returns the entity only when IsFreeSizeCellParts reports true; otherwise null, whatever
		/// that call wrote.
		/// </summary>
		private FacilityEntity GetCellEntity(ContainerNode node)
		{
			FacilityEntity result = null;
			if (IsFreeSizeCellParts(node, ref result))
			{
				return result;
			}
			return null;
		}

		/// <summary>
		/// newHopeCollar acts as a cached state. Above 1 it returns 50.0 with no lookup, below 0 it
		/// returns 0.0, and 0 or 1 re-checks the route entity or, when the route has no entity, the
		/// first pipe of its parts subset. A match stores 1 and returns 50.0; no match stores -1
		/// and returns 0.0.
		/// </summary>
		private double GetNewHopeCollarLength(ContainerNode routeNode, ref int newHopeCollar)
		{
			double result;
			int collarState = newHopeCollar;
			if (collarState <= 1)
			{
				if (collarState >= 0)
				{
					if (routeNode != null)
					{
						if (routeNode.ID != 0u)
						{
							FacilityEntity facilityEntity = FindFacilityEntity(routeNode);
							if (facilityEntity != null)
							{
								if (facilityEntity.IsNewhope())
								{
									newHopeCollar = 1;
									GC.KeepAlive(this);
									result = 50.0;
									return result;
								}
								newHopeCollar = -1;
								result = 0.0;
								return result;
							}
						}
						PartsSubSet partsSubSet = FindEntity(routeNode.PartsSubSetID) as PartsSubSet;
						if (partsSubSet != null && partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0 && partsSubSet.Pipes[0].IsNewhope())
						{
							newHopeCollar = 1;
							GC.KeepAlive(this);
							result = 50.0;
							return result;
						}
					}
					newHopeCollar = -1;
					result = 0.0;
					return result;
				}
				result = 0.0;
				return result;
			}
			result = 50.0;
			return result;
		}

		/// <summary>
		/// Insert length of neiborNode at the port facing beforeNode. Route entities return their
		/// own per-port length; other parts use the settings table keyed by the pipe path, with the
		/// parts-item default as fallback. Returns 0 when a node is null, the port is 0, or nothing
		/// is found.
		/// </summary>
		private double GetInsertLength(ContainerNode myNode, ContainerNode beforeNode, ContainerNode neiborNode, string pipePath)
		{
			double result;
			if (myNode != null && neiborNode != null)
			{
				int portNo = neiborNode.GetPortNo(beforeNode);
				if (portNo > 0)
				{
					FacilityEntity facilityEntity = FindEntity(neiborNode.ID) as FacilityEntity;
					if (facilityEntity != null)
					{
						if (facilityEntity.IsRoute())
						{
							double insertLength = facilityEntity.GetInsertLength(portNo);
							GC.KeepAlive(this);
							result = insertLength;
							return result;
						}
						short itemNo = (short)portNo;
						if (facilityEntity.get_ChainedItem(itemNo) != null)
						{
							string partsFolderFullID = facilityEntity.PartsFolderFullID;
							string connectTypeName = facilityEntity.get_ChainedItem(itemNo).ConnectTypeName + "(" + facilityEntity.get_ChainedItem(itemNo).InsertTypeName + ")";
							result = 0.0;
							Size size = facilityEntity.get_ChainedItem(itemNo).Size;
							if (!PipeInsertLengthSettings.GetInsertLength(partsFolderFullID, pipePath, connectTypeName, size.Value1, ref result))
							{
								result = FacilityEntity.GetInsertLength(itemNo, facilityEntity.GetPartsItem());
							}
							Joint joint = facilityEntity as Joint;
							if (joint != null)
							{
								string name = "StaticSettings.Facility.LooseFlangeConstantThickness";
								if (Settings.GetBoolean(name, true))
								{
									result -= joint.GetLooseFlangeCorrectionFactor();
								}
							}
							// Male inserts count negatively, so they shorten the total.
							if (facilityEntity.get_ChainedItem(itemNo).InsertTypeName == "オス")
							{
								result *= -1.0;
							}
							// For a penetrating port the walk moves one step on (neiborNode
							// becomes the before node) and adds the next node's length. The sum
							// grows until a port without the flag, a route, or a missing node ends
							// the chain.
							if (portNo < 20)
							{
								string penetrationValue = "あり";
								string penetrationKey = "貫通";
								if (facilityEntity.GetPropertyValue(penetrationKey + "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳"[portNo - 1]) == penetrationValue)
								{
									result = GetInsertLength(myNode, neiborNode, neiborNode.GetNodeToBranchingNodeOfOtherNodeSide(beforeNode), pipePath) + result;
								}
							}
							GC.KeepAlive(this);
							return result;
						}
					}
				}
				result = 0.0;
				return result;
			}
			else
			{
				result = 0.0;
				return result;
			}
		}

		/// <summary>
		/// Returns air volume for ducts and flow volume otherwise; 0 when the node has no entity.
		/// </summary>
		private double GetVolume(ContainerNode node, bool duct)
		{
			FacilityEntity facilityEntity = FindFacilityEntity(node);
			double result;
			if (facilityEntity == null)
			{
				result = 0.0;
				return result;
			}
			if (duct)
			{
				result = facilityEntity.AirVolume;
				GC.KeepAlive(this);
				return result;
			}
			result = facilityEntity.FlowVolume;
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// Reads center, upper and lower heights from chained item 1 at indices 0, 1 and 2; on
		/// false the ref values are left untouched.
		/// </summary>
		private bool GetHeight(ContainerNode node, ref double centerHeight, ref double upperHeight, ref double lowerHeight)
		{
			FacilityEntity facilityEntity = FindFacilityEntity(node);
			bool result;
			if (facilityEntity != null && facilityEntity.get_ChainedItem(1) != null)
			{
				centerHeight = facilityEntity.get_ChainedItem(1).GetHeight(0);
				upperHeight = facilityEntity.get_ChainedItem(1).GetHeight(1);
				lowerHeight = facilityEntity.get_ChainedItem(1).GetHeight(2);
				GC.KeepAlive(this);
				result = true;
			}
			else
			{
				GC.KeepAlive(this);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// ID 0 is treated as no subset and never looked up.
		/// </summary>
		private PartsSubSet FindPartsSubSet(uint id)
		{
			return (id != 0u) ? (FindEntity(id) as PartsSubSet) : null;
		}

		private PartsSubSet FindPartsSubSet(ContainerNode node)
		{
			return FindPartsSubSet(node, null);
		}

		/// <summary>
		/// Reuses the supplied subset when its ID equals the node's; a null node returns the
		/// supplied subset unchanged.
		/// </summary>
		private PartsSubSet FindPartsSubSet(ContainerNode node, PartsSubSet subset)
		{
			PartsSubSet result = subset;
			if (node != null)
			{
				if (subset == null)
				{
					result = FindPartsSubSet(node.PartsSubSetID);
				}
				else
				{
					uint subsetID = ((DbEntity)subset).ID;
					if (node.PartsSubSetID != subsetID)
					{
						result = FindPartsSubSet(node.PartsSubSetID);
					}
				}
			}
			GC.KeepAlive(this);
			return result;
		}

		/// <summary>
		/// For a changeable, non-route part with a nonzero ID, returns in angle the handle angle
		/// between its first route's vector and its Y vector mirrored on the chosen axes. angle is
		/// reset to 0 first, so it is 0 whenever false is returned.
		/// </summary>
		private bool GetReverseHandleAngle(ContainerNode node, bool x, bool y, bool z, ref double angle)
		{
			angle = 0.0;
			if (node != null && !node.Movement.IsRoute() && node.Movement.CanChangeParts() && node.ID != 0u)
			{
				ContainerNode routeNode = node.GetRouteNode(0);
				if (routeNode == null)
				{
					GC.KeepAlive(this);
					return false;
				}
				// A node with other than one connection fails when another route runs parallel to
				// the first one.
				if (node.ParentNodeCount + node.BranchNodeCount != 1 && GetRouteNode_OtherParalleVector(node, routeNode.Movement.Vector) != null)
				{
					GC.KeepAlive(this);
					return false;
				}
				Math.Point yVector = node.Movement.YVector;
				yVector.Reverse(x, y, z);
				Math.Point vector = routeNode.Movement.Vector;
				angle = Movement.GetHandleAngle(vector, yVector);
				GC.KeepAlive(this);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Prepares a mirrored placement for a part node, using the parent-side route or else the
		/// first branch-side route. Only the direct-reverse path returns node; the work-data paths
		/// and all failures return null.
		/// </summary>
		private ContainerNode SetReverseWorkChainedItems(ContainerNode node, ReverseArg arg, RotateArg ToPaper, RotateArg ToModel)
		{
			ContainerNode result;
			if (node != null && !node.Movement.IsRoute() && node.Movement.CanChangeParts() && node.ID != 0u)
			{
				ContainerNode containerNode = node.GetRouteNodeOfParentSide();
				if (containerNode == null)
				{
					containerNode = node.GetRouteNodeOfBranchSide(0);
					if (containerNode == null)
					{
						GC.KeepAlive(this);
						result = null;
						return result;
					}
				}
				FacilityEntity facilityEntity = FindFacilityEntity(node);
				if (facilityEntity != null && facilityEntity.ChainedItems != null && 0 != facilityEntity.ChainedItems.Count)
				{
					bool reverseEntity = false;
					// A reverse is applied directly only on multi-connection nodes, and then only
					// when another parallel route matches the shape type or the node is not
					// parallel to its route.
					if (node.ParentNodeCount + node.BranchNodeCount != 1)
					{
						if (GetRouteNode_OtherParalleVectorforShapeTypeMatchNo(node, containerNode.Movement.Vector) != null)
						{
							reverseEntity = true;
						}
						else
						{
							Math.Point nodeVector = node.Movement.Vector;
							if (!containerNode.Movement.Vector.IsParallel(nodeVector))
							{
								reverseEntity = true;
							}
						}
					}
					if (reverseEntity)
					{
						// Applied straight to the entity only when IsConnectRouteNode is false;
						// the container check is suppressed just for the Reverse call, and the
						// node's movement takes the result.
						if (!IsConnectRouteNode(node, facilityEntity.ChainedItems.Count))
						{
							facilityEntity.PartsAlignmentInfo = node.Movement.PartsAlignmentInfo;
							arg.NoContainerCheck = true;
							facilityEntity.Rotate(ToPaper);
							facilityEntity.Reverse(arg);
							facilityEntity.Rotate(ToModel);
							arg.NoContainerCheck = false;
							node.Movement.Set(facilityEntity.PartsAlignmentInfo);
							GC.KeepAlive(this);
							result = node;
							return result;
						}
						result = null;
						return result;
					}
					// When the port count does not fit the shape type, only the alignment is
					// recomputed. Vector, normal and Y vector go through ToPaper, mirror and
					// ToModel; the normal is flipped if the new Y vector opposes the transformed
					// one.
					if (!node.IsMatchPortNoForShapeType((short)facilityEntity.ChainedItems.Count))
					{
						Math.Point navelVector = facilityEntity.YVector;
						navelVector.op_MultiplicationAssignment(ToPaper.RotateMatrix);
						navelVector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
						navelVector.op_MultiplicationAssignment(ToModel.RotateMatrix);
						Math.Point vector = facilityEntity.Vector;
						vector.op_MultiplicationAssignment(ToPaper.RotateMatrix);
						vector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
						vector.op_MultiplicationAssignment(ToModel.RotateMatrix);
						Math.Point normal = facilityEntity.Normal;
						normal.op_MultiplicationAssignment(ToPaper.RotateMatrix);
						normal.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
						normal.op_MultiplicationAssignment(ToModel.RotateMatrix);
						PartsAlignmentInfo partsAlignmentInfo = facilityEntity.PartsAlignmentInfo;
						partsAlignmentInfo.Vector = vector;
						partsAlignmentInfo.Normal = normal;
						if (partsAlignmentInfo.YVector.ComponentsOfVector(navelVector) < 0.0)
						{
							Math.Point point = -normal;
							partsAlignmentInfo.Normal = point;
						}
						facilityEntity.PartsAlignmentInfo = partsAlignmentInfo;
						Math.Point yVector = partsAlignmentInfo.YVector;
						double handleAngle = Movement.GetHandleAngle(partsAlignmentInfo.Vector, yVector);
						node.SetWorkAngle(handleAngle);
					}
					else
					{
						ChainedItems chainedItems = new ChainedItems();
						// Works on a copy, so the entity's own chained items are not modified
						// here.
						chainedItems.Copy(facilityEntity.ChainedItems);
						// Root parts whose shape type starts with "B" collapse port 1 onto the
						// base point with zero length, and set every normal to its Y vector before
						// the transform.
						if (facilityEntity.PartsShapeType.StartsWith("B") && node.Parent == null)
						{
							chainedItems[1].Length = 0.0;
							chainedItems[1].Point = facilityEntity.BasePoint;
							Dictionary<short, ChainedItem>.ValueCollection.Enumerator enumerator = chainedItems.Values.GetEnumerator();
							if (enumerator.MoveNext())
							{
								do
								{
									ChainedItem current = enumerator.Current;
									Math.Point normal = current.YVector;
									current.Normal = normal;
								}
								while (enumerator.MoveNext());
							}
							// Moves the base point to the origin so rotation and mirroring act
							// about it, then moves back.
							Math.Point vector = -facilityEntity.BasePoint;
							chainedItems.Move(vector);
							chainedItems.Rotate(ToPaper.RotateMatrix);
							chainedItems.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
							chainedItems.Rotate(ToModel.RotateMatrix);
							Math.Point basePoint = facilityEntity.BasePoint;
							chainedItems.Move(basePoint);
							Dictionary<short, ChainedItem>.ValueCollection.Enumerator reversedEnumerator = chainedItems.Values.GetEnumerator();
							if (reversedEnumerator.MoveNext())
							{
								do
								{
									ChainedItem reversedItem = reversedEnumerator.Current;
									Math.Point oldNormal = reversedItem.Normal;
									Math.Point normal = reversedItem.YVector;
									reversedItem.Normal = normal;
									// The Y vector is restored as the normal, negated when it
									// differs from the normal the mirror produced.
									if (!reversedItem.YVector.IsNear(oldNormal))
									{
										Math.Point point = -reversedItem.Normal;
										reversedItem.Normal = point;
									}
								}
								while (reversedEnumerator.MoveNext());
							}
						}
						else
						{
							Math.Point vector = -facilityEntity.BasePoint;
							chainedItems.Move(vector);
							chainedItems.Rotate(ToPaper.RotateMatrix);
							chainedItems.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
							chainedItems.Rotate(ToModel.RotateMatrix);
							Math.Point basePoint = facilityEntity.BasePoint;
							chainedItems.Move(basePoint);
						}
						chainedItems.SetCenterPoint();
						node.SetWorkChainedItems(chainedItems);
						Math.Point normalVector = containerNode.Movement.Vector;
						normalVector.op_MultiplicationAssignment(ToPaper.RotateMatrix);
						normalVector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
						normalVector.op_MultiplicationAssignment(ToModel.RotateMatrix);
						// The reference vector is the mirrored route vector. On single-connection
						// nodes it is flipped when the entity vector runs opposite to a parallel
						// route; on other nodes it is flipped when there is no parent-side route
						// and the first port is 1 or 2.
						if (node.ParentNodeCount + node.BranchNodeCount == 1)
						{
							Math.Point vector = facilityEntity.Vector;
							Math.Point routeVector = containerNode.Movement.Vector;
							if (routeVector.IsParallel(vector))
							{
								Math.Point entityVector = facilityEntity.Vector;
								Math.Point point = containerNode.Movement.Vector;
								if (point.ComponentsOfVector(entityVector) < 0.0)
								{
									normalVector = -normalVector;
								}
							}
						}
						else
						{
							int firstPortNo = node.PortNo[0];
							if (node.GetRouteNodeOfParentSide() == null && (firstPortNo == 1 || firstPortNo == 2))
							{
								normalVector = -normalVector;
							}
						}
						Math.Point pipeNormalVector = default(Math.Point);
						// Valve parts flagged for normal reversal use the cross product of their
						// mirrored normal and the reference as handle vector; other parts use
						// their mirrored Y vector.
						if (facilityEntity.IsValveNormalReverseParts())
						{
							Math.Point normal = facilityEntity.Normal;
							normal.op_MultiplicationAssignment(ToPaper.RotateMatrix);
							normal.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
							normal.op_MultiplicationAssignment(ToModel.RotateMatrix);
							pipeNormalVector = Math.Point.Cross(normal, normalVector);
						}
						else
						{
							Math.Point yVector = facilityEntity.YVector;
							yVector.op_MultiplicationAssignment(ToPaper.RotateMatrix);
							yVector.Reverse(arg.ReverseX, arg.ReverseY, arg.ReverseZ);
							yVector.op_MultiplicationAssignment(ToModel.RotateMatrix);
							pipeNormalVector = yVector;
						}
						Math.Point handleVector = pipeNormalVector;
						double workAngle = Movement.GetHandleAngle(normalVector, handleVector);
						node.SetWorkAngle(workAngle);
						node.SetWorkShapeType(node.Movement.ShapeType);
						node.SetWorkFullPath(facilityEntity.PartsID.FullID);
					}
					GC.KeepAlive(this);
					return null;
				}
				GC.KeepAlive(this);
				result = null;
				return result;
			}
			GC.KeepAlive(this);
			result = null;
			return result;
		}

		/// <summary>
		/// Returns the smallest interpolater of the single lines around the main node, capped at
		/// 1.0. Lines that appear parallel to Z after the surface transform, and wedge parent
		/// routes, are skipped; non-changeable or null nodes give 1.0.
		/// </summary>
		public double GetMarkInterpolater(ContainerNode node, IDrawingSurface drawingSurface)
		{
			double interpolater = 1.0;
			double result;
			if (node == null)
			{
				result = 1.0;
				return result;
			}
			if (node.Movement.CanChangeParts())
			{
				ContainerNode mainNode = node.GetMainNode();
				if (mainNode != null)
				{
					for (int i = 0; i < mainNode.ParentNodeCount + mainNode.BranchNodeCount; i++)
					{
						Math.Point vector = mainNode.get_Node(i).Movement.Vector * drawingSurface.TransformMatrix;
						if (!vector.IsParallel(Math.Point.ZVector) && !mainNode.get_Node(i).IsWedgeParentRouteNode(mainNode))
						{
							double lineInterpolater = GetMarkInterpolater(GetSingleLineNodes(mainNode, mainNode.get_Node(i)), drawingSurface);
							if (lineInterpolater < interpolater)
							{
								interpolater = lineInterpolater;
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return interpolater;
		}
	}
}
