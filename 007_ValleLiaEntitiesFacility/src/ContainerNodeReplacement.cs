/*
 * Rewrites container nodes when routes are replaced or converted. ReplaceMovement checks its
 * guards, then SetMovement swaps a node's Movement object between named kinds and carries over the
 * shape type, alignment info and reverse flag. Other helpers copy purpose, subset and work data
 * between nodes, strip port numbers, and reconcile a main node's PartsSubSetID with its
 * neighbours. The NodeToProxy methods turn a main node whose part resolves to a notch shape into a
 * Proxy. They may pick a packing neighbour instead, or insert a new node at the notch flange
 * point, before writing the notch work path and trimming the node. SetWorkPathToProxyNode fills
 * work paths for nodes that are already Proxy.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Databases;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;

namespace ValleLia.Entities.Facility
{
	public partial class Container
	{
		/// <summary>
		/// Takes the reference normal and Y vector from an existing route node; a null routeNode
		/// leaves newRouteNode unchanged.
		/// </summary>
		private void AdjustRouteNormal(ContainerNode newRouteNode, ContainerNode routeNode)
		{
			if(routeNode != null)
			{
				AdjustRouteNormal(newRouteNode, routeNode.Movement.Normal, routeNode.Movement.YVector);
			}
		}

		/// <summary>
		/// Only non-flexible movements are adjusted. UpperNormal becomes the node's own YVector
		/// when that YVector is parallel to the reference normal, or else when the node's Normal is
		/// parallel to the reference Y vector. In any other case UpperNormal keeps its previous
		/// value.
		/// </summary>
		private void AdjustRouteNormal(ContainerNode newRouteNode, Point normal, Point yvector)
		{
			if(newRouteNode != null && !newRouteNode.Movement.IsFlexible())
			{
				Point n = newRouteNode.Movement.YVector;
				if(n.IsParallel(normal))
				{
					newRouteNode.Movement.UpperNormal = newRouteNode.Movement.YVector;
				}
				else
				{
					Point mn = newRouteNode.Movement.Normal;
					if(mn.IsParallel(yvector))
					{
						newRouteNode.Movement.UpperNormal = newRouteNode.Movement.YVector;
					}
				}
			}
		}

		/// <summary>
		/// Returns silently if either node is null.
		/// </summary>
		private void NodeAttributeCopy(ContainerNode newnode, ContainerNode copyNode)
		{
			if(newnode == null || copyNode == null)
				return;

			newnode.PurposeID = copyNode.PurposeID;
			newnode.PartsSubSetID = copyNode.PartsSubSetID;
			newnode.WorkID = copyNode.WorkID;
			// A WorkID of 0 falls back to the source node's ID, so the new node still points back
			// at the source.
			if(newnode.WorkID == 0)
			{
				newnode.WorkID = copyNode.ID;
			}
			// Work size is copied only between two route nodes. The top of the source's WorkSize
			// stack wins over GetSize and is copied into a fresh Size object, so the stack entry
			// itself is not handed to newnode.
			if(copyNode.Movement.IsRoute() && newnode.Movement.IsRoute())
			{
				Size size = GetSize(copyNode, null);
				if(copyNode.WorkSize != null && copyNode.WorkSize.Count > 0)
				{
					size = new Size();
					size.Copy(copyNode.WorkSize.Peek());
				}
				if(size != null)
				{
					newnode.SetWorkSize(size);
				}
			}
		}

		/// <summary>
		/// ポート番号の削除
		/// </summary>
		private void RemovePortNo(ContainerNode node, ContainerNode routeNode)
		{
			// A port number of 0 means routeNode hangs off a branch with no numbered port, so its
			// branch entry is removed instead. The index is range-checked so that a -1 result is
			// ignored.
			short portNo = (short)node.GetPortNo(routeNode);
			if(portNo == 0)
			{
				int i = node.GetBranchIndex(routeNode);
				if(i >= 0 && i < node.PortNo.Branches.Count)
					node.PortNo.Branches.RemoveAt(i);
			}
			else
			{
				node.RemovePortNo(portNo);
				FacilityEntity fe = FindFacilityEntity(node);
				if(fe != null)
				{
					// Negative port numbers belong to chained items and remove that item. Positive
					// ones mark the entity's port as a connect end again.
					if(portNo < 0)
						fe.RemoveChainedItem(portNo);
					else
						fe.SetConnectEnd(portNo, true);
				}
			}
		}

		/// <summary>
		/// 引数の系統を流用せず、新規作成するノードの除去
		/// </summary>
		private void RemoveSingleID(ContainerNode removeNode, ContainerNode routeNode)
		{
			// Acts only when removeNode is not a route and routeNode is a route; it then strips
			// routeNode's first SingleID (index 0) from removeNode.
			if(removeNode != null && !removeNode.Movement.IsRoute())
			{
				if(routeNode != null && routeNode.Movement.IsRoute())
				{
					removeNode.RemoveSingleID(routeNode.get_SingleID(0));
				}
			}
		}
		
		/// <summary>
		/// 機能、配置を置き換え
		/// </summary>
		private void ReplaceMovement(ContainerNode node, string movementName)
		{
			// A Junction movement is never replaced.
			if(typeof(MvJunction) == node.Movement.GetType())
			{
				return;
			}

			if(typeof(MvNotch) == node.Movement.GetType())
			{
				string s = "S";
				// A Notch with an "S" shape type on a non-main node keeps its movement unless the
				// target is Chip or Proxy.
				if(node.ShapeType.StartsWith(s))
				{
					if(!node.IsMainNode() && movementName != "Chip" && movementName != "Proxy")
					{
						return;
					}
				}
			}

			// A Proxy is not turned into a Chip.
			if(typeof(MvProxy) == node.Movement.GetType() && movementName == "Chip")
			{
				return;
			}

			if(movementName == "Node")
			{
				// "Node" is applied only to the main node itself (reference identity) and only
				// when it is not already MvNode.
				if(!ReferenceEquals(node, node.GetMainNode()))
				{
					return;
				}
				if(typeof(MvNode) == node.Movement.GetType())
				{
					return;
				}
			}

			SetMovement(node, movementName);
		}

		/// <summary>
		/// 機能、配置をNode用に設定
		/// </summary>
		private void SetNodeMovement(ContainerNode node)
		{
			// Goes straight to SetMovement, bypassing ReplaceMovement's guards. It then passes an
			// empty string through the same Set overload that SetMovement used for the
			// carried-over shape type.
			SetMovement(node, "Node");
			string mtName = "";
			node.Movement.Set(mtName);
		}

		/// <summary>
		/// 機能、配置をNotch用に設定
		/// </summary>
		private void SetNotchMovement(ContainerNode node, ContainerNode notchNode)
		{
			// The movement type is forced to Notch first. Then the shape type, alignment and
			// reverse flag from notchNode replace the values carried over from node's old
			// movement, and node takes notchNode's ID.
			SetMovement(node, "Notch");
			node.Movement.Set(notchNode.Movement.ShapeType);
			PartsAlignmentInfo alignmentInfo = notchNode.Movement.PartsAlignmentInfo;
			node.Movement.Set(alignmentInfo);
			node.Movement.Set(notchNode.Movement.ReverseFlag);
			node.ID = notchNode.ID;
		}

		/// <summary>
		/// 機能、配置を置き換え
		/// </summary>
		private void SetMovement(ContainerNode node, string movementName)
		{
			// preMT is kept both to copy its settings into a new movement and to restore it when
			// no new instance is made.
			Movement preMT = node.Movement;
			// Clearing Movement lets the null check below tell whether any branch created a new
			// instance.
			node.Movement = null;

			// Each branch creates an object only if the current type differs. For example, "Spot"
			// on an MvSpot node leaves Movement null, and the original object is put back below
			// untouched.
			if(movementName == "Junction")
			{
				if(typeof(MvJunction) != preMT.GetType())
				{
					node.Movement = new MvJunction();
				}
			}
			else if(movementName == "Spot")
			{
				if(typeof(MvSpot) != preMT.GetType())
				{
					node.Movement = new MvSpot();
				}
			}
			else if(movementName == "Wedge")
			{
				if(typeof(MvWedge) != preMT.GetType())
				{
					node.Movement = new MvWedge();
				}
			}
			else if(movementName == "Notch")
			{
				if(typeof(MvNotch) != preMT.GetType())
				{
					node.Movement = new MvNotch();
				}
			}
			else if(movementName == "Chip")
			{
				if(typeof(MvChip) != preMT.GetType())
				{
					node.Movement = new MvChip();
				}
			}
			else if(movementName == "Proxy")
			{
				if(typeof(MvProxy) != preMT.GetType())
				{
					node.Movement = new MvProxy();
				}
			}
			else if(movementName == "FlexibleNode")
			{
				if(typeof(MvFlexibleNode) != preMT.GetType())
				{
					node.Movement = new MvFlexibleNode();
				}
			}
			else if(movementName == "Node")
			{
				if(typeof(MvNode) != preMT.GetType())
				{
					node.Movement = new MvNode();
				}
			}

			// A newly created movement inherits the previous shape type, alignment info and
			// reverse flag.
			if(node.Movement != null)
			{
				node.Movement.Set(preMT.ShapeType);
				PartsAlignmentInfo pai = preMT.PartsAlignmentInfo;
				node.Movement.Set(pai);
				node.Movement.Set(preMT.ReverseFlag);
			}
			else
			{
				// Reached for an unrecognised name or when the type already matches.
				node.Movement = preMT;
			}
		}

		/// <summary>
		/// 機能、配置を置き換え
		/// </summary>
		private void SetMovement(ContainerNode node, ContainerNode oerwriteNode)
		{
			// Keeps the current Movement type; it only overwrites the three settings and the ID
			// from oerwriteNode.
			node.Movement.Set(oerwriteNode.Movement.ShapeType);
			PartsAlignmentInfo alignmentInfo = oerwriteNode.Movement.PartsAlignmentInfo;
			node.Movement.Set(alignmentInfo);
			node.Movement.Set(oerwriteNode.Movement.ReverseFlag);
			node.ID = oerwriteNode.ID;
		}

		/// <summary>
		/// Settles which PartsSubSet the main node of a non-route node should use, possibly
		/// rewriting mNode.PartsSubSetID. The ref subset doubles as a cache passed between calls
		/// and returns the subset last looked up.
		/// </summary>
		private void PartsSubSetCheck(ContainerNode node, ref PartsSubSet subset)
		{
			if(node == null)
				return;

			if(node.Movement.IsRoute())
				return;

			ContainerNode mNode = node.GetMainNode();
			if(mNode == null)
				return;

			// For a wedge, the subset always follows the wedge's branch route node.
			if(IsWedgeNode(mNode))
			{
				ContainerNode n = mNode.GetWedgeBranchRouteNode();
				if(n != null)
				{
					if(n.PartsSubSetID != mNode.PartsSubSetID)
						mNode.PartsSubSetID = n.PartsSubSetID;
				}
				subset = FindEntity(mNode.PartsSubSetID) as PartsSubSet;
			}
			else
			{
				// Fewer than two connections leaves nothing to reconcile.
				if(mNode.ParentNodeCount + mNode.BranchNodeCount < 2)
					return;

				if(!mNode.Movement.CanChangeParts())
					return;

				// Refetch only when the cached subset is missing or belongs to another ID.
				if(subset == null || subset.ID != mNode.PartsSubSetID)
				{
					subset = FindEntity(mNode.PartsSubSetID) as PartsSubSet;
				}
				if(subset == null)
					return;

				// For a main node with no entity (ID 0) whose subset is not a cardboard duct, the
				// first differing neighbour subset whose first pipe is a polygon cardboard duct is
				// adopted immediately.
				if(mNode.ID == 0)
				{
					if(!subset.IsPolygonCardboardDuct() && !subset.IsRectCardboardDuct())
					{
						for(int i = 0; i < mNode.ParentNodeCount + mNode.BranchNodeCount; i++)
						{
							if(mNode.GetRouteNode(i).PartsSubSetID != mNode.PartsSubSetID)
							{
								PartsSubSet ps = FindEntity(mNode.GetRouteNode(i).PartsSubSetID) as PartsSubSet;
								if(ps != null && ps.Pipes != null && ps.Pipes.Count > 0)
								{
									if(subset != null
										&& subset.Pipes != null
										&& subset.Pipes.Count > 0
										&& ps.Pipes[0].IsPolygonCardboardDuct())
									{
										mNode.PartsSubSetID = ps.ID;
										return;
									}
								}
							}
						}
					}
				}

				// The current subset is kept when its first pipe exists and the subset is not a
				// duct, or the first pipe is a rectangular duct. Processing continues only for
				// non-rectangular ducts or when the pipe list is empty.
				if(subset.Pipes != null && subset.Pipes.Count > 0)
				{
					if(subset.Pipes[0] != null)
					{
						if(!subset.IsDuct() || subset.Pipes[0].IsRectDuct())
						{
							return;
						}
					}
				}

				//グループ内の配管部品一で無い場合、配管部品一を設定する
				bool isMainNode = true;
				// routesubsetID ends holding the subset ID of the last neighbour visited.
				// isMainNode turns false only when a neighbour's subset wins inside the loop.
				uint routesubsetID = 0;
				int j = 0;
				for(j = 0; j < mNode.ParentNodeCount + mNode.BranchNodeCount; j++)
				{
					if(mNode.get_Node(j).PartsSubSetID != mNode.PartsSubSetID)
					{
						PartsSubSet routeSubset = FindEntity(mNode.get_Node(j).PartsSubSetID) as PartsSubSet;
						if(routeSubset != null && routeSubset.Pipes != null && routeSubset.Pipes.Count > 0)
						{
							if(subset != null && subset.Pipes != null && subset.Pipes.Count > 0)
							{
								//主部選択の部品の部品一がフレキの場合
								if(routeSubset.Pipes[0].IsRectDuct() || (subset.Pipes[0].IsShapeFlexible() == false
									&& routeSubset.Pipes[0].IsShapeFlexible()
									&& mNode.ID == 0
									&& mNode.ParentNodeCount + mNode.BranchNodeCount < 3))
								{
									mNode.PartsSubSetID = mNode.get_Node(j).PartsSubSetID;
									subset = routeSubset;
									isMainNode = false;
									break;
								}
							}
						}
					}
					routesubsetID = mNode.get_Node(j).PartsSubSetID;
				}
				// A loop that ended early means a neighbour's subset was already adopted.
				if(j < mNode.ParentNodeCount + mNode.BranchNodeCount)
				{
					return;
				}
				// A flexible subset on an entity-less node with at most two connections is kept as
				// is.
				if(subset.Pipes != null && subset.Pipes.Count > 0
					&& subset.Pipes[0].IsShapeFlexible()
					&& mNode.ID == 0
					&& mNode.ParentNodeCount + mNode.BranchNodeCount < 3)
				{
					return;
				}
				// Otherwise the last neighbour's subset is copied. For example, with neighbours on
				// subsets 5 then 7 and no winner, mNode ends on 7.
				if(isMainNode && routesubsetID != 0)
				{
					mNode.PartsSubSetID = routesubsetID;
				}
			}
		}

		/// <summary>
		/// Variant with no cached subset.
		/// </summary>
		private void PartsSubSetCheck(ContainerNode node)
		{
			PartsSubSet subset = null;
			PartsSubSetCheck(node, ref subset);
		}

		/// <summary>
		/// Applies only to an entity-less end node with exactly one connection. It adopts the
		/// neighbour's nonzero subset ID when it differs.
		/// </summary>
		private void RecoverSubSetIDByEdgeNode(ContainerNode node)
		{
			if(node == null)
				return;

			if(node.ID != 0)
				return;

			if(node.ParentNodeCount + node.BranchNodeCount != 1)
				return;

			ContainerNode routeNode = node.GetRouteNode(0);
			if(routeNode == null)
				return;

			if(routeNode.PartsSubSetID != 0 && routeNode.PartsSubSetID != node.PartsSubSetID)
			{
				node.PartsSubSetID = routeNode.PartsSubSetID;
			}
		}

		/// <summary>
		/// Same rule as RecoverSubSetIDByEdgeNode, applied to PurposeID.
		/// </summary>
		private void RecoverPurposeIDByEdgeNode(ContainerNode node)
		{
			if(node == null)
				return;

			if(node.ID != 0)
				return;

			if(node.ParentNodeCount + node.BranchNodeCount != 1)
				return;

			ContainerNode routeNode = node.GetRouteNode(0);
			if(routeNode == null)
				return;

			if(routeNode.PurposeID != 0 && routeNode.PurposeID != node.PurposeID)
			{
				node.PurposeID = routeNode.PurposeID;
			}
		}

		private void NodeToProxyForNodeWorkPath(ContainerNode node)
		{
			// Only a main node with more than one connection that is not already Notch, Chip,
			// Junction or Proxy is converted.
			if(node.Movement.IsNotch() || node.Movement.IsChip() || node.Movement.IsJunction())
				return;

			if(node.ParentNodeCount + node.BranchNodeCount <= 1)
				return;

			if(!ReferenceEquals(node, node.GetMainNode()))
				return;

			if(node.Movement.IsProxy())
				return;

			// fitting is set only when the work full path yields a part. It later decides whether
			// the result goes to the full-path stack or the plain work-path stack.
			PartsID partsID = new PartsID(node.GetWorkFullPath());
			string fitting = null;
			if(partsID != null && !partsID.IsEmpty())
			{
				fitting = partsID.ItemID;
			}
			else
			{
				partsID = new PartsID(node.GetWorkPath());
			}

			if(partsID != null && !partsID.IsEmpty())
			{
				PartsFolder folder = GetPartsFolder(partsID.SheetID, partsID.FolderID);
				if(folder != null)
				{
					string fullpath = null;
					// A folder whose 動作タイプ property is "Notch" turns the node into a Proxy, with a
					// work path of packing id, part id and part id joined by "|".
					if(folder.GetPropertyValue("動作タイプ") == "Notch")
					{
						ReplaceMovement(node, "Proxy");
						bool flare = false;
						bool rubber = false;
						bool fullpure = false;
						bool union = false;
						bool flangeCf = false;
						string pname = "";
						if(IsUsePacking(node.PurposeID))
						{
							int j = 0;
							// Reads the 接合工法タイプ properties with the first two circled-digit
							// suffixes (j = 0 and 1). Each packing type found sets its flags, and
							// the last one found supplies pname.
							for( j = 0; j < 2; j++)
							{
								string pack = folder.GetPropertyValue("接合工法タイプ" + "①②③④⑤⑥⑦⑧⑨⑩⑪⑫⑬⑭⑮⑯⑰⑱⑲⑳"[j]);
								if(ChainedItem.IsPackingConnectType(pack))
								{
									pname = ChainedItem.GetPackingKiloName(pack);
									if(ChainedItem.IsInnerPackingConnectType(pack))
									{
										rubber = true;
									}
									if(ChainedItem.IsFlangePureWaterConnectType(pack))
									{
										fullpure = true;
									}
									if(ChainedItem.IsFlangeUnionConnectType(pack))
									{
										union = true;
									}
									if(ChainedItem.IsFlangeCFConnectType(pack))
									{
										flangeCf = true;
									}
								}
								else
								{
									if(ChainedItem.IsFlareConnectType(pack))
									{
										flare = true;
									}
								}
							}
						}
						if(!string.IsNullOrEmpty(pname))
						{
							// The rubber argument is true when either a flare or an inner-packing
							// join was seen.
							byte rubberS = 0;
							if(flare || rubber)
							{
								rubberS = 1;
							}
							PartsID packingID = PartsID.GetPackingPartsID(
								partsID.GetPartsLanguage(), pname, rubberS != 0, fullpure, union, flangeCf, fitting);
							if(packingID != null && !packingID.IsEmpty())
							{
								fullpath = packingID.FullID;
							}
						}
						string div = "|";
						// With no packing id, fullpath is null, which C# concatenation treats as
						// empty, so the result begins with the separator.
						fullpath = (fullpath + div + partsID.FullID + div + partsID.FullID);
					}
					else if(FacilityEntity.IsPacking(folder.EntityTypeName))
					{
						fullpath = partsID.FullID;
						ReplaceMovement(node, "Proxy");
						if(!string.IsNullOrEmpty(fitting))
						{
							// Pop removes the top entry of the stack matching fitting, and that
							// text is appended after the packing part id.
							if(node.WorkFullPath.Count > 0)
							{
								string workPath = node.WorkFullPath.Pop();
								fullpath = fullpath + "|" + workPath;
							}
						}
						else
						{
							if(node.WorkPath.Count > 0)
							{
								string workPath = node.WorkPath.Pop();
								fullpath = fullpath + "|" + workPath;
							}
						}
					}
					else
					{
						fullpath = partsID.FullID;
					}
					if(!string.IsNullOrEmpty(fitting))
					{
						node.SetWorkFullPath(fullpath);
					}
					else
					{
						node.SetWorkPath(fullpath);
					}
				}
			}
		}

		/// <summary>
		/// 主に動作タイプ:Notch→Proxyの設定
		/// </summary>
		private void NodeToProxy(ref ContainerNode node, ref PartsID partsID, ref FacilityEntity facilityEntity)
		{
			// Nodes that are already Chip, Junction or Proxy, non-main nodes, and empty part ids
			// only get their work path set.
			if(node.Movement.IsChip() || node.Movement.IsJunction() || node.Movement.IsProxy())
			{
				SetWorkPathToProxyNode(node, ref partsID);
				return;
			}

			if(!ReferenceEquals(node, node.GetMainNode()))
			{
				SetWorkPathToProxyNode(node, ref partsID);
				return;
			}

			if(partsID == null || partsID.IsEmpty())
			{
				SetWorkPathToProxyNode(node, ref partsID);
				return;
			}

			PartsID notchPartsID = null;
			PartsID packingPartsID = null;
			double packingLength = 0;
			// Resolves the notch part, the packing part and the packing length; with no notch part
			// nothing changes.
			GetNotchShapePath(partsID, node.PurposeID, ref notchPartsID, ref packingPartsID, ref packingLength);
			if(notchPartsID == null || notchPartsID.IsEmpty())
				return;
			
			// Nodes with more than one connection go to the through-node path, which may replace
			// node and facilityEntity for the caller.
			if(node.ParentNodeCount + node.BranchNodeCount > 1)
			{
				NodeToProxy_STypeNode(ref node, ref partsID, ref facilityEntity, notchPartsID, packingPartsID, packingLength);
			}
			else
			{
				NodeToProxy_EdgeNode(node, notchPartsID, packingPartsID, packingLength);
			}
		}
		
		private void NodeToProxy_STypeNode(ref ContainerNode node, ref PartsID partsID, ref FacilityEntity facilityEntity, PartsID notchPartsID, PartsID packingPartsID, double packingLength)
		{
			// Without chained items, the node becomes a Proxy directly.
			if(!(facilityEntity != null && facilityEntity.ChainedItems != null))
			{
				ReplaceMovement(node, "Proxy");
				if(!notchPartsID.IsEmpty())
				{
					// The notch folder id is written twice, separated by "|".
					node.SetWorkPath(notchPartsID.FolderFullID + "|" + notchPartsID.FolderFullID);
				}

				// partsID now hands the packing part id back to the caller. When there is none,
				// the entity is deleted and the node's ID cleared so it no longer refers to it.
				partsID = packingPartsID;
				TrimNode(node);

				if(partsID == null || partsID.IsEmpty())
				{
					if(facilityEntity != null)
					{
						facilityEntity.Delete();
						facilityEntity = null;
						node.ID = 0;
					}
				}
				return;
			}

			string s = "S";
			if(!facilityEntity.PartsShapeType.StartsWith(s))
			{
				ReplaceMovement(node, "Proxy");
				if(!notchPartsID.IsEmpty())
				{
					node.SetWorkPath(notchPartsID.FolderFullID + "|" + notchPartsID.FolderFullID);
				}
				partsID = packingPartsID;
				TrimNode(node);

				if(partsID == null || partsID.IsEmpty())
				{
					if(facilityEntity != null)
					{
						facilityEntity.Delete();
						facilityEntity = null;
						node.ID = 0;
					}
				}
				return;
			}
			
			// cipj, the notch-flange chained item, supplies the direction that picks a side and
			// the point where a node may be inserted.
			ChainedItem cipj = facilityEntity.ChainedItems.GetNotchFlangeConnectTypeItem();
			ContainerNode router = null;
			ContainerNode packingNode = null;
			List<ContainerNode> nl2 = node.GetNodesToRouteNode(0);
			List<ContainerNode> nl1 = node.GetNodesToRouteNode(1);
			// Both route lists need at least two entries, since index 1 and the last entry are
			// read below; shorter lists leave everything unchanged.
			if(nl2 == null || nl2.Count < 2)
			{
				System.GC.KeepAlive(this);
				return;
			}
			if(nl1 == null || nl1.Count < 2)
			{
				System.GC.KeepAlive(this);
				return;
			}
			
			// Flanged-pipe status is judged on the last node along each route.
			bool isFlange2 = IsFlangedPipeSubset(nl2[nl2.Count - 1]);
			bool isFlange1 = IsFlangedPipeSubset(nl1[nl1.Count - 1]);

			// When only one side is flanged and the other list has exactly two entries, the
			// flanged side's second node becomes the Proxy if it is a packing. Otherwise the notch
			// id is cleared when cipj points along the reversed first step of the plain side. A
			// cleared notch id means no work path is written later.
			if(isFlange2 && nl2.Count > 1)
			{
				if(!isFlange1)
				{
					if(nl1.Count == 2)
					{
						string packingFolder = null;
						if(IsPackingEntity(nl2[1], true, ref packingFolder))
						{
							packingNode = nl2[1];
							notchPartsID.Clear();
						}
						else if(cipj != null)
						{
							Point v1 = -nl1[0].GetVectorOfNodeSide(nl1[1]);
							if(cipj.Vector.IsSameDirection(v1))
							{
								notchPartsID.Clear();
							}
						}
					}
				}
			}
			else if(isFlange1)
			{
				if(nl1.Count > 1)
				{
					if(!isFlange2)
					{
						if(nl2.Count == 2)
						{
							string packingFolder = null;
							if(IsPackingEntity(nl1[1], true, ref packingFolder))
							{
								packingNode = nl1[1];
								notchPartsID.Clear();
							}
							else if(cipj != null)
							{
								Point v1 = -nl2[0].GetVectorOfNodeSide(nl2[1]);
								if(cipj.Vector.IsSameDirection(v1))
								{
									notchPartsID.Clear();
								}
							}
						}
					}
				}
			}
			// With neither side flanged, the side with more than two entries is examined when the
			// other has exactly two. There, a packing chip becomes the target, a flange becomes
			// the router, and any other second node is removed.
			if(!isFlange2 && !isFlange1)
			{
				if(nl2.Count > 2 && nl1.Count == 2)
				{
					if(nl2[1].Movement.IsChip())
					{
						if(IsPackingEntity(nl2[1]))
						{
							packingNode = nl2[1];
						}
					}
					else
					{
						if(IsFlangeEntity(nl2[1]))
						{
							router = nl2[1];
						}
						else
						{
							RemoveNode(nl2[0], nl2[1]);
						}
					}
				}
				if(nl1.Count > 2 && nl2.Count == 2)
				{
					if(nl1[1].Movement.IsChip())
					{
						if(IsPackingEntity(nl1[1]))
						{
							packingNode = nl1[1];
						}
					}
					else
					{
						if(IsFlangeEntity(nl1[1]))
						{
							router = nl1[1];
						}
						else
						{
							RemoveNode(nl1[0], nl1[1]);
						}
					}
				}
			}
			// A packing neighbour takes the node's flags and becomes the Proxy in its place. The
			// original node and its entity are left untouched.
			if(packingNode != null)
			{
				packingNode.Flag = node.Flag;
				ReplaceMovement(packingNode, "Proxy");
				if(!notchPartsID.IsEmpty())
				{
					packingNode.SetWorkPath(notchPartsID.FolderFullID + "|" + notchPartsID.FolderFullID);
				}
				TrimNode(packingNode);
				return;
			}
			else if(router != null)
			{
				// A new node at cipj.Point, with node's purpose and subset, goes between node and
				// router. The ref node is redirected to it, and clearing facilityEntity keeps the
				// original entity from being deleted below.
				if(cipj != null)
				{
					ContainerNode cn = CreateNode(
						node.PurposeID, node.PartsSubSetID, cipj.Point);
					node.InsertOfNodeSide(router, cn);
					node = cn;

					facilityEntity = null;
				}
			}
			else
			{
				if(cipj != null)
				{
					ContainerNode found = null;
					// Finds the route whose first step, reversed, points the same way as cipj's
					// vector.
					for(int i = 0; i < node.ParentNodeCount + node.BranchNodeCount; i++)
					{
						List<ContainerNode> nl = node.GetNodesToRouteNode(i);
						if(nl!=null && nl.Count > 1)
						{
							Point v1 = -nl[0].GetVectorOfNodeSide(nl[1]);
							if(cipj.Vector.IsSameDirection(v1))
							{
								found = nl[1];
								break;
							}
						}
					}
					if(found != null)
					{
						// A notch node is inserted there and takes over the entity's ID, while the
						// moved node drops to ID 0.
						ContainerNode cn = CreateNotchNode(node, cipj.Point, "");
						cn.PurposeID = node.PurposeID;
						cn.PartsSubSetID = node.PartsSubSetID;
						found.InsertOfNodeSide(node, cn);
						cn.ID = facilityEntity.ID;
						facilityEntity = null;

						node.ID = 0;

						Point originp = node.Movement.OrignPoint;
						if(!cipj.Point.IsNear(originp))
						{
							// The node moves from its origin to the flange point. When
							// PackingBaseCenter is false and the packing length is nonzero, it
							// moves half the packing length further, so an offset of 10 along x
							// with length 4 totals 12.
							Point mv = cipj.Point - node.Movement.OrignPoint;
							node.Movement.Move(mv);
							if(!Calc.IsNearZero(packingLength) && packingPartsID != null && !packingPartsID.IsEmpty())
							{
								string conf = "PackingBaseCenter";
								if(!Settings.GetBoolean(conf, true))
								{
									Point ptpos = mv.UnitVector() * packingLength * 0.5;
									node.Movement.Move(ptpos);
								}
							}
						}
					}
				}
			}

			// Converts whichever node the ref now holds, including a node newly inserted before a
			// router.
			ReplaceMovement(node, "Proxy");
			if(!notchPartsID.IsEmpty())
			{
				node.SetWorkPath(notchPartsID.FolderFullID + "|" + notchPartsID.FolderFullID);
			}
			
			partsID = packingPartsID;
			TrimNode(node);

			if(partsID == null || partsID.IsEmpty())
			{
				if(facilityEntity != null)
				{
					facilityEntity.Delete();
					facilityEntity = null;
					node.ID = 0;
				}
			}
		}
		
		private void NodeToProxy_EdgeNode(ContainerNode node, PartsID notchPartsID, PartsID packingPartsID, double packingLength)
		{
			// End nodes convert only with an "S" shape type and a packing connect item on the
			// entity.
			FacilityEntity facilityEntity = FindFacilityEntity(node);
			if(!(facilityEntity != null && facilityEntity.ChainedItems != null))
				return;

			string s = "S";
			if(!facilityEntity.PartsShapeType.StartsWith(s))
				return;

			ChainedItem ciitem = facilityEntity.ChainedItems.GetPackingConnectTypeItem();
			if(ciitem == null)
			{
				return;
			}

			ContainerNode packing = node.GetNodeOfPortNoSide(ciitem.No);
			if(packing != null)
			{
				FacilityEntity fe = FindFacilityEntity(node.get_Node(0));
				// Applies when a node sits on the packing port and the first neighbour is neither
				// flange nor packing (or has no entity), and the node is not a flanged pipe. The
				// notch tip is then kept: it is set as the work path and the shape is flagged for
				// remake.
				if((fe == null || !fe.IsFlange() && !fe.IsPacking()) && !IsFlangedPipeSubset(node))
				{
					//ノッチ先端部に「呑み込みノッチ先端部」または「スリーブ挿し込みパッキン」を維持
					//ここに来るのは、先端部側にパッキンがある場合のみ

					if(!Calc.IsNearZero(packingLength) && packingPartsID != null && !packingPartsID.IsEmpty())
					{
						string conf = "PackingBaseCenter";
						if(Settings.GetBoolean(conf, true))
						{
							// With PackingBaseCenter true, the node moves half the packing length
							// against the item's vector, so a vector (0,0,1) and length 6 give
							// (0,0,-3).
							Point p = -ciitem.Vector * packingLength * 0.5;
							node.Movement.Move(p);
						}
					}
					node.SetWorkPath(notchPartsID.FolderFullID);
					node.FlagOr = ContainerNode.WorkFlag.RemakeShape;
				}
			}
			else
			{
				FacilityEntity fe = FindFacilityEntity(node.get_Node(0));
				if(fe != null)
				{
					if(fe.IsFlange() || fe.IsPacking())
					{
						if(!IsFlangedPipeSubset(node))
						{
							// With no node on the packing port, the shape is only flagged for
							// remake, and only when a flange or packing neighbour meets a
							// non-flanged-pipe node.
							node.FlagOr = ContainerNode.WorkFlag.RemakeShape;
						}
					}
				}
			}
		}

		/// <summary>
		/// 動作タイプProxyのワークパス設定
		/// </summary>
		private void SetWorkPathToProxyNode(ContainerNode node, ref PartsID partsID)
		{
			// Only Proxy nodes with exactly two connections are handled.
			if(!node.Movement.IsProxy())
			{
				System.GC.KeepAlive(this);
				return;
			}
			
			if(node.ParentNodeCount + node.BranchNodeCount != 2)
			{
				System.GC.KeepAlive(this);
				return;
			}
			
			ContainerNode routerNode = null;  //ChipになるProxyの大部分は「配管」なので、これを除いて、最後に残ったものがtargetになる。
			ContainerNode fpNode = null;
			ContainerNode target = null;
			// One neighbour must be a plain route (not a flanged pipe). A non-route other
			// neighbour becomes routerNode, and a flanged-pipe route becomes fpNode with the plain
			// route as target; any other pairing sets nothing.
			if(node.get_Node(0).Movement.IsRoute() && !IsFlangedPipeSubset(node.get_Node(0)))
			{
				if(!node.get_Node(1).Movement.IsRoute())
				{
					routerNode = node.get_Node(1);
				}
				else
				{
					if(IsFlangedPipeSubset(node.get_Node(1)))
					{
						fpNode = node.get_Node(1);
						target = node.get_Node(0);
					}
				}
			}
			else if(node.get_Node(1).Movement.IsRoute() && !IsFlangedPipeSubset(node.get_Node(1)))
			{
				if(!node.get_Node(0).Movement.IsRoute())
				{
					routerNode = node.get_Node(0);
				}
				else
				{
					if(IsFlangedPipeSubset(node.get_Node(0)))
					{
						fpNode = node.get_Node(0);
						target = node.get_Node(1);
					}
				}
			}

			if(routerNode != null)
			{
				FacilityEntity fe = FindFacilityEntity(routerNode);
				if(fe == null)
				{
					System.GC.KeepAlive(this);
					return;
				}
				PartsID notchPartsID = null;
				PartsID packingPartsID = null;
				double packingLength = 0;
				// The notch path comes from the router's entity part. The packing part fills
				// partsID only when the caller had none.
				GetNotchShapePath(fe.PartsID, node.PurposeID, ref notchPartsID, ref packingPartsID, ref packingLength);
				if(notchPartsID == null || notchPartsID.IsEmpty())
				{
					System.GC.KeepAlive(this);
					return;
				}
				node.SetWorkPath(notchPartsID.FolderFullID);
				if(partsID == null || partsID.IsEmpty())
				{
					partsID = packingPartsID;
				}
				System.GC.KeepAlive(this);
			}
			else
			{
				if(fpNode != null && target != null)
				{
					PartsSubSet subset = FindPartsSubSet(fpNode.PartsSubSetID);
					if(subset == null)
					{
						System.GC.KeepAlive(this);
						return;
					}
					// Port number: with a parent, 1 if fpNode is on the parent side, else 2.
					// Without one, 1 on branch 0's side, 2 on branch 1's side, otherwise 0.
					short npn = 0;     //PortNo;
					if(node.Parent != null)
					{
						npn = (short)(node.IsParentSide(fpNode) ? 1 : 2);
					}
					else if(node.BranchNodeCount > 0 && node.IsNodeSide(fpNode, node.get_Branch(0)))
					{
						npn = 1;
					}
					else if(node.BranchNodeCount > 1)
					{
						npn = (short)(node.IsNodeSide(fpNode, node.get_Branch(1)) ? 2 : 0);
					}

					// The chained item at that port, its size and the target's route folder
					// together pick a conversion joint from the flanged subset. The resulting path
					// is written only when it is non-empty.
					ChainedItem ciitem = GetChainedItem(node.ID, npn);
					if(ciitem != null)
					{
						Size size = ciitem.Size;
						PartsSubSetPipeJoiningMethod jm = subset.GetConversionJoint(
							ciitem, size, GetRouteFolderFullID(target, null, null));
						string packpath = DifferentMaterial.GetConversionJointPath(npn, jm);

						if(!string.IsNullOrEmpty(packpath))
						{
							node.SetWorkPath(packpath);
							node.GetWorkPath();
						}
					}
				}
				System.GC.KeepAlive(this);
			}
		}
	}
}
