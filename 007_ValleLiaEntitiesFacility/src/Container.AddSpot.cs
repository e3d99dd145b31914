/*
 * Edits the node graph of a route container: attaching a route to an entity port, inserting a spot
 * entity, placing a junction entity on a route or end notch, marking a stand pipe, reversing a
 * lower-edge route and unifying routes. Each method finds ContainerNode objects by entity ID,
 * calls base.Backup() before its first graph change, updates port numbers, movements and node IDs,
 * and ends a successful edit with CreateParts(0, null) so parts are rebuilt from the edited graph.
 * The reversing paths share one order: ReverseRouteOfBranch when needed, then SetBranchNodes, then
 * SetPartsDirection, then CreateParts.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace ValleLia.Entities.Facility
{
	public partial class Container : SystemEntity, IMove, IFireCompartmentRoute
	{
		/// <summary>
		/// Returns the ID of the new route node attached at port no of fent's node. It returns 0
		/// when fent is null, fent has no node, or the route helper does not give back exactly two
		/// nodes; the first node in that list is taken as the new route.
		/// </summary>
		public uint AddRouteContainer(FacilityEntity fent, short no)
		{
			if (fent == null)
			{
				return 0;
			}
			ContainerNode node = this.GetNode(fent.ID);
			if (node == null)
			{
				GC.KeepAlive(this);
				return 0;
			}
			base.Backup();
			// The helper's list must hold exactly two nodes; any other count, or null, is treated
			// as failure.
			List<ContainerNode> list = this.AddRouteNodeToChainedItem(node, fent, no);
			if (list == null || list.Count != 2)
			{
				GC.KeepAlive(this);
				return 0;
			}
			list[0].WorkID = fent.ID;
			node.Flag = ContainerNode.WorkFlag.None;
			fent.SetConnectEnd(no, false);
			// Port no becomes the parent port when the new route is the node's parent; otherwise
			// it is appended to the branch ports, so a node keeps one parent port but may collect
			// several branch ports.
			if (node.IsParent(list[0]))
			{
				node.PortNo.Parent = no;
			}
			else
			{
				node.PortNo.Branches.Add(no);
			}
			// When the node's port reverse flags disagree, the movement reverse flag is flipped.
			// This happens only if fent has as many chained items as the node has links (for
			// example 2 items against 1 parent plus 1 branch) and the direction chained item
			// number for the current viewport is not 3.
			if (!this.IsSameReverseFlagForPortNo(node) && fent.ChainedItems != null)
			{
				int linkCount = node.ParentNodeCount + node.BranchNodeCount;
				if (fent.ChainedItems.Count == linkCount && fent.GetDirectionChainedItemNo(base.CurrentViewport) != 3)
				{
					node.Movement.Set(!node.Movement.ReverseFlag);
				}
			}
			// Parts are rebuilt before the new route ID is read and returned.
			this.CreateParts(0, null);
			uint id = list[0].ID;
			GC.KeepAlive(this);
			return id;
		}

		/// <summary>
		/// Runs the spot insertion in fixed steps: find the node and check the target, set node
		/// work data, create the joint and notch, copy attributes from addEntity, rebuild parts,
		/// and reverse the container if needed. A failed step returns null; the result is the
		/// entity on the node, or null.
		/// </summary>
		private FacilityEntity AddSpot(uint id, FacilityEntity addEntity, IDrawingSurface drawingSurface, Point point, [MarshalAs(UnmanagedType.U1)] bool sizeFix, [MarshalAs(UnmanagedType.U1)] bool spot3Points, ref ContainerNode outnode, ref bool addRoute, ref bool addNotchToEdge)
		{
			if (drawingSurface == null)
			{
				return null;
			}
			base.Backup();
			FacilityEntity fentAdd = null;
			// addShapeType and notchPath both start empty and are filled by reference in the check
			// helper.
			string text = "";
			string addShapeType = text;
			string notchPath = text;
			ContainerNode containerNode = this.AddSpot_GetNodeAndTargetEntityCheck(drawingSurface, id, addEntity, point, ref fentAdd, ref addShapeType, ref notchPath, ref addRoute);
			if (containerNode == null)
			{
				return null;
			}
			// The node origin is captured before work data and joints change it, so the attribute
			// copy step gets the original position.
			Point point2 = containerNode.Movement.OrignPoint;
			outnode = containerNode;
			bool setWorkChainedItems = false;
			if (!this.AddSpot_SetNodeWorkData(drawingSurface, addEntity, fentAdd, containerNode, addShapeType, notchPath, sizeFix, ref setWorkChainedItems))
			{
				return null;
			}
			ChainedItem chainedItem = null;
			// Only a route entity passes its chained item 1 to joint creation; any other entity
			// passes null.
			if (fentAdd.IsRoute())
			{
				chainedItem = fentAdd.GetChainedItem(1);
			}
			FacilityEntity facilityEntity = this.AddSpot_CreateJointAndNotch(containerNode, sizeFix, spot3Points, setWorkChainedItems, chainedItem);
			if (!this.AddSpot_CopyAttributesOriginalEntityToNewEntity(containerNode, facilityEntity, addEntity, notchPath, point2, ref addNotchToEdge))
			{
				return null;
			}
			// Looked up before the parts rebuild; this entity is the one reversed later and whose
			// IsStatusEnable decides the result.
			FacilityEntity facilityEntity2 = this.FindFacilityEntity(containerNode.ID);
			bool needsReverse = this.AddSpot_ReversedRootToMatchOriginalEntity(containerNode, facilityEntity, addEntity);
			this.CreateParts(0, null);
			if (facilityEntity != null)
			{
				// When the movement can change parts and the entity is not a poly header part,
				// joints and notches are created again with a null parts subset after the rebuild.
				if (containerNode.Movement.CanChangeParts() && !facilityEntity.IsPolyHeaderParts())
				{
					PartsSubSet parts = null;
					facilityEntity = this.CreateJointAndNotch(containerNode, parts, 0, null);
				}
				if (facilityEntity != null)
				{
					// If the returned entity is not the node's own entity, the node's entity is
					// looked up instead; otherwise it takes addEntity's layer unless
					// IsUpPurposeLayer says to keep it.
					if (containerNode.ID != facilityEntity.ID)
					{
						facilityEntity = this.FindFacilityEntity(containerNode.ID);
					}
					else if (!this.IsUpPurposeLayer(containerNode, addEntity))
					{
						facilityEntity.LayerID = addEntity.LayerID;
					}
				}
			}
			// Reversal clears work data on all nodes first, then reverses the container for the
			// entity found before the rebuild; if that entity is no longer enabled afterwards, the
			// method returns null.
			if (needsReverse)
			{
				this.ClearWorkData();
				if (facilityEntity2 != null)
				{
					DbEntities dbEntities = new DbEntities();
					dbEntities.Add(facilityEntity2);
					this.ReverseContainer(dbEntities);
					if (!facilityEntity2.IsStatusEnable)
					{
						facilityEntity = null;
					}
				}
			}
			GC.KeepAlive(this);
			return facilityEntity;
		}

		/// <summary>
		/// Public entry: the insertion point is the entity's base point, or the parts-cell base
		/// point for a pipe parts cell. spot3Points is always false here and the addRoute result is
		/// discarded.
		/// </summary>
		public FacilityEntity AddSpot(uint id, FacilityEntity addEntity, IDrawingSurface drawingSurface, [MarshalAs(UnmanagedType.U1)] bool sizeFix, ref ContainerNode outnode, ref bool addNotchToEdge)
		{
			Point point = addEntity.BasePoint;
			if (addEntity.IsPipe_PartsCell())
			{
				Cell cell = addEntity as Cell;
				if (cell != null)
				{
					point = cell.GetPartsCellBasePoint(drawingSurface);
				}
			}
			GC.KeepAlive(this);
			bool addRoute = false;
			return this.AddSpot(id, addEntity, drawingSurface, point, sizeFix, false, ref outnode, ref addRoute, ref addNotchToEdge);
		}

		/// <summary>
		/// Places a junction entity on a route node, or on an end notch, named by id. The entity is
		/// rotated to the route vector, one port on each side is chosen, and the entity is moved
		/// onto a node. That node then becomes a "J" junction node carrying addEntity's ID and the
		/// chosen port numbers.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool AddSpotJunction(uint id, FacilityEntity addEntity, Viewport viewport, Point point, Point alignmentOffset)
		{
			if (id == 0 || addEntity == null || viewport == null)
			{
				return false;
			}
			// The entity must not already belong to a container and must have chained items.
			if (addEntity.ContainerID != 0)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (addEntity.ChainedItems == null || addEntity.ChainedItems.Count == 0)
			{
				GC.KeepAlive(this);
				return false;
			}
			Type entityType = addEntity.GetType();
			// GetType is compared exactly, so subclasses of these four types are rejected.
			if (entityType != typeof(Machine) && entityType != typeof(Diffuser) && entityType != typeof(UserPart) && entityType != typeof(Stem))
			{
				GC.KeepAlive(this);
				return false;
			}
			// For a Diffuser, the offset is shifted by the vector from its base point to that
			// point's projection on chained item 1, so the working point below lies on that port's
			// line.
			Diffuser diffuser = addEntity as Diffuser;
			if (diffuser != null && diffuser.get_ChainedItem(1) != null)
			{
				alignmentOffset += diffuser.get_ChainedItem(1).Project(diffuser.BasePoint) - diffuser.BasePoint;
			}
			string propertyValue = addEntity.GetPropertyValue("形状タイプ");
			string propertyValue2 = addEntity.GetPropertyValue("動作タイプ");
			// The entity is rejected only when the first property is not "J" and the second is not
			// "Junction"; either match is enough.
			if (propertyValue != "J" && propertyValue2 != "Junction")
			{
				GC.KeepAlive(this);
				return false;
			}
			ContainerNode node = this.GetNode(id);
			if (node == null)
			{
				return false;
			}
			ContainerNode containerNode = null;
			string workPath = null;
			ContainerNode containerNode2;
			// A route node is used directly. Otherwise the node must be a notch with shape "S" and
			// exactly one link, and the route on whichever side exists is used. The notch's parts
			// folder ID is kept as the work path.
			if (node.IsRoute())
			{
				containerNode2 = node;
			}
			else
			{
				if (!node.Movement.IsNotch())
				{
					GC.KeepAlive(this);
					return false;
				}
				if (node.ShapeType != "S")
				{
					GC.KeepAlive(this);
					return false;
				}
				if (node.ParentNodeCount + node.BranchNodeCount != 1)
				{
					GC.KeepAlive(this);
					return false;
				}
				FacilityEntity notchEntity = this.FindFacilityEntity(node);
				if (notchEntity == null)
				{
					return false;
				}
				containerNode = node;
				if (node.Parent != null)
				{
					containerNode2 = node.GetRouteNodeOfParentSide();
				}
				else
				{
					containerNode2 = node.GetRouteNodeOfBranchSide(0);
				}
				workPath = notchEntity.PartsID.FolderFullID;
			}
			FacilityEntity facilityEntity = this.FindFacilityEntity(containerNode2);
			if (facilityEntity == null || facilityEntity.IsModule)
			{
				GC.KeepAlive(this);
				return false;
			}
			// The route's chained item 1 size supplies the pipe, duct and electric pipe categories
			// that a port's size must match.
			Size size = facilityEntity.get_ChainedItem(1).Size;
			ChainedItem chainedItem = null;
			ChainedItem chainedItem2 = null;
			Point vector = containerNode2.GetVector();
			// point2 is the junction's working point; rotating about it keeps it fixed while the
			// ports turn to follow the route vector.
			Point point2 = addEntity.BasePoint + alignmentOffset;
			Matrix rotateMatrixToRouteVector = GetRotateMatrixToRouteVector(addEntity, vector, viewport);
			RotateArg rotateArg = new RotateArg
			{
				BasePoint = point2,
				RotateMatrix = rotateMatrixToRouteVector
			};
			addEntity.Rotate(rotateArg);
			bool isInversion = false;
			// A candidate port must have a positive key, ONEWAY scope and a size in the same
			// categories as the route.
			foreach (KeyValuePair<short, ChainedItem> current in addEntity.ChainedItems)
			{
				short key = current.Key;
				ChainedItem value = current.Value;
				if (key > 0 && ChainedItem.ConnectScope.ONEWAY == value.Scope && value.Size != null && value.Size.IsPipeCategory() == size.IsPipeCategory() && value.Size.IsDuctCategory() == size.IsDuctCategory() && value.Size.IsElPipeCategory() == size.IsElPipeCategory())
				{
					// IsParallel reports through isInversion which way the port points relative to the
					// route vector. Ports in one direction fill chainedItem, which later becomes
					// the parent-side port. Ports in the other direction fill chainedItem2, which
					// becomes the branch-side port.
					if (value.Vector.IsParallel(vector, ref isInversion))
					{
						Point point4 = value.Point + value.Vector;
						// Only ports whose line passes through point2 count. In each direction the
						// port nearest addEntity.BasePoint is kept; on a tie the earlier port
						// stays, because >= skips the later one.
						if (Calc.IsNearZero(Line.Distance(value.Point, point4, point2)))
						{
							if (isInversion)
							{
								if (chainedItem != null && value.Point.Distance(addEntity.BasePoint) >= chainedItem.Point.Distance(addEntity.BasePoint))
								{
									continue;
								}
								chainedItem = value;
							}
							else
							{
								if (chainedItem2 != null && value.Point.Distance(addEntity.BasePoint) >= chainedItem2.Point.Distance(addEntity.BasePoint))
								{
									continue;
								}
								chainedItem2 = value;
							}
						}
					}
				}
			}
			if (chainedItem == null && chainedItem2 == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			bool useParentPort = false;
			bool useBranchPort = false;
			// On a route, the picked point is projected onto the route's expanded search line to
			// find point5, where the junction goes.
			if (containerNode == null)
			{
				Line line = default(Line);
				if (!facilityEntity.GetExpandSearchLine(containerNode2, ref line))
				{
					return false;
				}
				Point point5 = Line.Project(line.S, line.E, point);
				Matrix transformMatrix = viewport.TransformMatrix;
				Line line2 = line;
				line2 *= transformMatrix;
				Point vector2 = line2.Vector;
				// When the viewport-transformed line fails IsNearXY, the pick is projected in
				// viewport space with ProjectXY and mapped back onto the model line by its
				// interpolation parameter.
				if (!vector2.IsNearXY())
				{
					Point point6 = point * transformMatrix;
					Point point7 = Line.ProjectXY(line2.S, line2.E, point6);
					point5 = line.Lerp(line2.GetProjectInterpolater(point7));
				}
				bool onFreeLowerEnd = false;
				// An end counts as free when its neighbour has exactly one link and ID 0, meaning
				// no entity sits on it; the upper end is checked only if the lower end is not
				// free.
				if (containerNode2.Movement.IsOnLowerPoint(point5))
				{
					ContainerNode parent = containerNode2.Parent;
					onFreeLowerEnd = parent.ParentNodeCount + parent.BranchNodeCount == 1 && containerNode2.Parent.ID == 0u;
				}
				bool onFreeUpperEnd = false;
				if (!onFreeLowerEnd && containerNode2.Movement.IsOnUpperPoint(point5))
				{
					ContainerNode branch = containerNode2.get_Branch(0);
					onFreeUpperEnd = branch.ParentNodeCount + branch.BranchNodeCount == 1 && containerNode2.get_Branch(0).ID == 0u;
				}
				// At a free lower end, the branch-side port shifted by point5 - point2 must land
				// on the route line or an end, and the parent end node becomes the junction. The
				// upper end mirrors this with the parent-side port.
				if (onFreeLowerEnd)
				{
					if (chainedItem2 == null)
					{
						GC.KeepAlive(this);
						return false;
					}
					Point point8 = chainedItem2.Point + point5 - point2;
					if (!containerNode2.Movement.IsOnLine(point8) && !containerNode2.Movement.IsOnLowerPoint(point8) && !containerNode2.Movement.IsOnUpperPoint(point8))
					{
						GC.KeepAlive(this);
						return false;
					}
					containerNode = containerNode2.Parent;
					useBranchPort = true;
				}
				else if (onFreeUpperEnd)
				{
					if (chainedItem == null)
					{
						GC.KeepAlive(this);
						return false;
					}
					Point point9 = chainedItem.Point + point5 - point2;
					if (!containerNode2.Movement.IsOnLine(point9) && !containerNode2.Movement.IsOnLowerPoint(point9) && !containerNode2.Movement.IsOnUpperPoint(point9))
					{
						GC.KeepAlive(this);
						return false;
					}
					containerNode = containerNode2.get_Branch(0);
					useParentPort = true;
				}
				else if (containerNode2.Movement.IsOnLine(point5))
				{
					if (chainedItem == null || chainedItem2 == null)
					{
						GC.KeepAlive(this);
						return false;
					}
					Point point9 = chainedItem.Point + point5 - point2;
					Point point8 = chainedItem2.Point + point5 - point2;
					bool parentPortOnRoute = containerNode2.Movement.IsOnLine(point9) || containerNode2.Movement.IsOnLowerPoint(point9) || containerNode2.Movement.IsOnUpperPoint(point9);
					bool branchPortOnRoute = containerNode2.Movement.IsOnLine(point8) || containerNode2.Movement.IsOnLowerPoint(point8) || containerNode2.Movement.IsOnUpperPoint(point8);
					// If both ports land, the route is divided at point5. If only one lands, the
					// opposite end must be free; that end node is moved to point5 and becomes the
					// junction with the one port.
					if (parentPortOnRoute)
					{
						if (branchPortOnRoute)
						{
							base.Backup();
							containerNode = this.DivideNode(containerNode2, point5);
							useParentPort = true;
							useBranchPort = true;
						}
						else
						{
							ContainerNode node2 = containerNode2.get_Branch(0);
							if (node2.ParentNodeCount + node2.BranchNodeCount != 1 || containerNode2.get_Branch(0).ID != 0u)
							{
								GC.KeepAlive(this);
								return false;
							}
							base.Backup();
							Point orignPoint = containerNode2.get_Branch(0).Movement.OrignPoint;
							Point point10 = point5 - orignPoint;
							this.MoveNode(containerNode2.get_Branch(0), point10);
							containerNode = containerNode2.get_Branch(0);
							useParentPort = true;
						}
					}
					else
					{
						if (!branchPortOnRoute)
						{
							GC.KeepAlive(this);
							return false;
						}
						ContainerNode parent2 = containerNode2.Parent;
						if (parent2.ParentNodeCount + parent2.BranchNodeCount != 1 || containerNode2.Parent.ID != 0u)
						{
							GC.KeepAlive(this);
							return false;
						}
						base.Backup();
						Point orignPoint2 = containerNode2.Parent.Movement.OrignPoint;
						Point point11 = point5 - orignPoint2;
						this.MoveNode(containerNode2.Parent, point11);
						containerNode = containerNode2.Parent;
						useBranchPort = true;
					}
				}
				else
				{
					return false;
				}
			}
			else
			{
				// For a notch, the junction uses the parent-side port when the notch has a parent,
				// otherwise the branch-side port.
				if (containerNode.Parent != null)
				{
					if (chainedItem == null)
					{
						GC.KeepAlive(this);
						return false;
					}
					useParentPort = true;
				}
				else
				{
					if (chainedItem2 == null)
					{
						return false;
					}
					useBranchPort = true;
				}
			}
			base.Backup();
			MoveArg moveArg = new MoveArg();
			// The move puts point2 on the node origin: origin (100,0) and point2 (20,5) give a
			// move of (80,-5).
			Point point12 = containerNode.Movement.OrignPoint - point2;
			moveArg.MoveVector = point12;
			addEntity.Move(moveArg);
			addEntity.ContainerID = this.ID;
			addEntity.PurposeID = containerNode2.PurposeID;
			if (useParentPort)
			{
				addEntity.SetConnectEnd(chainedItem.No, false);
			}
			if (useBranchPort)
			{
				addEntity.SetConnectEnd(chainedItem2.No, false);
			}
			// Any entity already on the node is deleted before the node takes addEntity's ID.
			if (containerNode.ID != 0u)
			{
				FacilityEntity facilityEntity2 = this.FindFacilityEntity(containerNode);
				if (facilityEntity2 != null)
				{
					facilityEntity2.Delete();
				}
			}
			this.SetMovement(containerNode, "Junction");
			string shapeType = "J";
			containerNode.Movement.Set(shapeType);
			PartsAlignmentInfo partsAlignmentInfo = addEntity.PartsAlignmentInfo;
			containerNode.Movement.Set(partsAlignmentInfo);
			containerNode.ID = addEntity.ID;
			if (useParentPort)
			{
				containerNode.PortNo.Parent = chainedItem.No;
			}
			if (useBranchPort)
			{
				// Branch ports are replaced by the single chosen port, just as the parent port is
				// overwritten above.
				containerNode.PortNo.Branches.Clear();
				short item = chainedItem2.No;
				containerNode.PortNo.Branches.Add(item);
			}
			// The notch's parts folder is passed on as the work path only when a port in use is a
			// flange connect type.
			if (!string.IsNullOrEmpty(workPath))
			{
				if ((useParentPort && chainedItem.IsFlangeConnectType()) || (useBranchPort && chainedItem2.IsFlangeConnectType()))
				{
					containerNode.SetWorkPath(workPath);
				}
			}
			containerNode.Flag = ContainerNode.WorkFlag.None;
			this.TrimNode(containerNode);
			PartsSubSet partsSubSet = this.FindEntity(containerNode2.PartsSubSetID) as PartsSubSet;
			// Only duct subsets that are neither rect nor polygon cardboard ducts get joints,
			// notches and canvas nodes here.
			if (partsSubSet != null && partsSubSet.IsDuct() && !partsSubSet.IsRectCardboardDuct() && !partsSubSet.IsPolygonCardboardDuct())
			{
				this.CreateJointAndNotch(containerNode, partsSubSet, 0u, null);
				// When the parent-side port needs a duct canvas and the parent is a route, a notch
				// is added on that route. The route is then divided at the port point, and the new
				// node gets the canvas folder and default CanvasLength. The zero-length route
				// between it and the junction is then collapsed.
				if (useParentPort && containerNode.Parent != null && chainedItem != null && chainedItem.IsDuctCanvasNecessaryConnectType() && containerNode.Parent.IsRoute())
				{
					ContainerNode mainNodeOfOtherMainNodeSide = containerNode.Parent.GetMainNodeOfOtherMainNodeSide(containerNode);
					this.AddNotchNode(containerNode.Parent, partsSubSet, 0u, null, null, null, null, false);
					ContainerNode mainNodeOfOtherMainNodeSide2 = containerNode.Parent.GetMainNodeOfOtherMainNodeSide(containerNode);
					ContainerNode containerNode3 = this.DivideNode(containerNode.Parent, chainedItem.Point);
					containerNode3.SetWorkPath(PartsID.GetDuctCanvasFolderPartsID().FolderFullID);
					double defaultCanvasLength = Canvas.DefaultCanvasLength;
					string propertyName = "CanvasLength";
					containerNode3.WorkDuctParameter[propertyName] = defaultCanvasLength.ToString();
					this.CreateJoint(containerNode3);
					this.MoveNodeByRouteZeroLength(this.GetBetweenRouteNode(containerNode3, containerNode), containerNode);
					// If adding the notch changed the main node on the far side, the zero-length
					// route between the canvas node and that new main node is collapsed as well.
					if (mainNodeOfOtherMainNodeSide != null && mainNodeOfOtherMainNodeSide2 != null && !object.ReferenceEquals(mainNodeOfOtherMainNodeSide, mainNodeOfOtherMainNodeSide2))
					{
						this.MoveNodeByRouteZeroLength(this.GetBetweenRouteNode(containerNode3, mainNodeOfOtherMainNodeSide2), containerNode3);
					}
				}
				// Same canvas insertion for the branch-side port and branch 0.
				if (useBranchPort && containerNode.get_Branch(0) != null && chainedItem2 != null && chainedItem2.IsDuctCanvasNecessaryConnectType() && containerNode.get_Branch(0).IsRoute())
				{
					ContainerNode mainNodeOfOtherMainNodeSide3 = containerNode.get_Branch(0).GetMainNodeOfOtherMainNodeSide(containerNode);
					this.AddNotchNode(containerNode.get_Branch(0), partsSubSet, 0u, null, null, null, null, false);
					ContainerNode mainNodeOfOtherMainNodeSide4 = containerNode.get_Branch(0).GetMainNodeOfOtherMainNodeSide(containerNode);
					ContainerNode containerNode4 = this.DivideNode(containerNode.get_Branch(0), chainedItem2.Point);
					containerNode4.SetWorkPath(PartsID.GetDuctCanvasFolderPartsID().FolderFullID);
					double defaultCanvasLength2 = Canvas.DefaultCanvasLength;
					string propertyName = "CanvasLength";
					containerNode4.WorkDuctParameter[propertyName] = defaultCanvasLength2.ToString();
					this.CreateJoint(containerNode4);
					this.MoveNodeByRouteZeroLength(this.GetBetweenRouteNode(containerNode4, containerNode), containerNode);
					if (mainNodeOfOtherMainNodeSide3 != null && mainNodeOfOtherMainNodeSide4 != null && !object.ReferenceEquals(mainNodeOfOtherMainNodeSide3, mainNodeOfOtherMainNodeSide4))
					{
						this.MoveNodeByRouteZeroLength(this.GetBetweenRouteNode(containerNode4, mainNodeOfOtherMainNodeSide4), containerNode4);
					}
				}
			}
			this.CreateParts(0u, null);
			return true;
		}

		/// <summary>
		/// Clears work data on each node with the two flags, then resets CommonAttribute,
		/// CommandName and keepMarkHideDic; with null allNodes only these container fields are
		/// reset.
		/// </summary>
		private void ClearWorkData(ContainerNodeCollection allNodes, [MarshalAs(UnmanagedType.U1)] bool workFlagClear, [MarshalAs(UnmanagedType.U1)] bool ductParameterClear)
		{
			if (allNodes != null)
			{
				// Each element is cast to ContainerNode, so the collection must hold only
				// ContainerNode objects.
				foreach (object obj in allNodes)
				{
					((ContainerNode)obj).ClearWorkData(workFlagClear, ductParameterClear);
				}
			}
			this.CommonAttribute = null;
			this.CommandName = "";
			this.keepMarkHideDic = null;
		}

		public void ClearWorkData()
		{
			this.ClearWorkData(this.GetAllNodes(), true, true);
		}

		/// <summary>
		/// Reorients the straight run through the entity's node together with its branching node.
		/// It returns true without change for a null entity or an entity with no node.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool StandPipeMarkContainer(FacilityEntity facilityEntity)
		{
			if (facilityEntity == null)
			{
				return true;
			}
			ContainerNode node = this.GetNode(facilityEntity.ID);
			if (node == null)
			{
				GC.KeepAlive(this);
				return true;
			}
			base.Backup();
			List<ContainerNode> nodes_StraightNodeWithBranchingNode = node.GetNodes_StraightNodeWithBranchingNode();
			if (nodes_StraightNodeWithBranchingNode != null)
			{
				if (nodes_StraightNodeWithBranchingNode.Count > 0)
				{
					if (nodes_StraightNodeWithBranchingNode[0].IsRoute())
					{
						// A route at the front is extended outward by its parent, or by branch 0
						// when the parent is already listed, so the chain grows away from itself;
						// the back end mirrors this.
						ContainerNode item = nodes_StraightNodeWithBranchingNode[0].Parent;
						if (nodes_StraightNodeWithBranchingNode.Contains(nodes_StraightNodeWithBranchingNode[0].Parent))
						{
							item = nodes_StraightNodeWithBranchingNode[0].get_Branch(0);
						}
						if (item != null && !nodes_StraightNodeWithBranchingNode.Contains(item))
						{
							nodes_StraightNodeWithBranchingNode.Insert(0, item);
						}
					}
					if (nodes_StraightNodeWithBranchingNode[nodes_StraightNodeWithBranchingNode.Count - 1].IsRoute())
					{
						ContainerNode node2 = nodes_StraightNodeWithBranchingNode[nodes_StraightNodeWithBranchingNode.Count - 1].get_Branch(0);
						if (nodes_StraightNodeWithBranchingNode.Contains(nodes_StraightNodeWithBranchingNode[nodes_StraightNodeWithBranchingNode.Count - 1].get_Branch(0)))
						{
							node2 = nodes_StraightNodeWithBranchingNode[nodes_StraightNodeWithBranchingNode.Count - 1].Parent;
						}
						if (node2 != null && !nodes_StraightNodeWithBranchingNode.Contains(node2))
						{
							nodes_StraightNodeWithBranchingNode.Add(node2);
						}
					}
				}
				// With more than two nodes, the last and second-to-last indexes below are valid.
				if (nodes_StraightNodeWithBranchingNode.Count > 2)
				{
					List<ContainerNode> list = new List<ContainerNode>();
					foreach (ContainerNode containerNode in nodes_StraightNodeWithBranchingNode)
					{
						// From non-route nodes every neighbour outside the chain is collected;
						// from route nodes only neighbours whose wedge parent route is that route
						// are collected.
						if (!containerNode.Movement.IsRoute())
						{
							for (int i = 0; i < containerNode.ParentNodeCount + containerNode.BranchNodeCount; i++)
							{
								if (!nodes_StraightNodeWithBranchingNode.Contains(containerNode.get_Node(i)))
								{
									list.Add(containerNode.get_Node(i));
								}
							}
						}
						else
						{
							for (int j = 0; j < containerNode.ParentNodeCount + containerNode.BranchNodeCount; j++)
							{
								if (!nodes_StraightNodeWithBranchingNode.Contains(containerNode.get_Node(j)) && object.ReferenceEquals(containerNode, containerNode.get_Node(j).GetWedgeParentRouteNode()))
								{
									list.Add(containerNode.get_Node(j));
								}
							}
						}
					}
					// The first chain node is collected too. If the last node is the parent of the
					// second-to-last, its branch is reversed and it is collected before
					// SetBranchNodes runs.
					list.Add(nodes_StraightNodeWithBranchingNode[0]);
					ContainerNode containerNode2 = nodes_StraightNodeWithBranchingNode[nodes_StraightNodeWithBranchingNode.Count - 1];
					ContainerNode containerNode3 = nodes_StraightNodeWithBranchingNode[nodes_StraightNodeWithBranchingNode.Count - 2];
					if (containerNode2.IsParent(containerNode3))
					{
						list.Add(containerNode2);
						containerNode2.ReverseRouteOfBranch(null);
					}
					if (!this.SetBranchNodes(containerNode3, containerNode2, list, false, true))
					{
						return false;
					}
					this.SetPartsDirection(false, false, nodes_StraightNodeWithBranchingNode);
				}
			}
			this.CreateParts(0u, null);
			return true;
		}

		/// <summary>
		/// Walks toward the main node on the parent side. The walk must yield at least two nodes,
		/// the last with exactly one link (an open end). It then takes the bent and unit-cap route
		/// nodes from the first two and reorients them.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool ReverseRouteLowerEdgeContainer(uint routeID)
		{
			ContainerNode node = this.GetNode(routeID);
			if (node == null)
			{
				return false;
			}
			List<ContainerNode> nodesToMainNodeOfParentSide = node.GetNodesToMainNodeOfParentSide();
			if (nodesToMainNodeOfParentSide != null && nodesToMainNodeOfParentSide.Count >= 2)
			{
				ContainerNode containerNode = nodesToMainNodeOfParentSide[nodesToMainNodeOfParentSide.Count - 1];
				if (containerNode.ParentNodeCount + containerNode.BranchNodeCount == 1)
				{
					List<ContainerNode> list = this.GetNextNodes_BentAndUnitCapRouteNodes(nodesToMainNodeOfParentSide[0], nodesToMainNodeOfParentSide[1]);
					if (list != null && list.Count >= 2)
					{
						ContainerNode containerNode2 = list[list.Count - 1];
						// The far end is rejected only when its movement can change parts and it
						// does not have exactly one link.
						if (containerNode2.Movement.CanChangeParts() && containerNode2.ParentNodeCount + containerNode2.BranchNodeCount != 1)
						{
							GC.KeepAlive(this);
							return false;
						}
						base.Backup();
						ContainerNode containerNode3 = list[list.Count - 1];
						ContainerNode containerNode4 = list[list.Count - 2];
						// The last node's branch is reversed when it is the parent of the node
						// before it, before SetBranchNodes runs.
						if (containerNode3.IsParent(containerNode4))
						{
							containerNode3.ReverseRouteOfBranch(null);
						}
						List<ContainerNode> setNodes = new List<ContainerNode>();
						if (!this.SetBranchNodes(containerNode4, containerNode3, setNodes, false, true))
						{
							return false;
						}
						this.SetPartsDirection(false, false, list);
						this.CreateParts(0u, null);
						return true;
					}
					else
					{
						GC.KeepAlive(this);
						return false;
					}
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsUnifyRouteEntity(uint routeID)
		{
			// True when FindUnifyRouteEntity finds a first node; the second result is not used.
			ContainerNode containerNode = null;
			ContainerNode containerNode2 = null;
			this.FindUnifyRouteEntity(routeID, ref containerNode, ref containerNode2);
			return containerNode != null;
		}

		/// <summary>
		/// Needs at least two nodes. Pass 0 starts from the last node and pass 1 from the first,
		/// collecting for each neighbour outside nodes the first route or main node reached
		/// outward. Then nodes[0] and nodes[1] are reoriented with SetBranchNodes and
		/// SetPartsDirection.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool UnifyRouteContainer(List<ContainerNode> nodes)
		{
			List<ContainerNode> list = new List<ContainerNode>();
			if (nodes != null && nodes.Count >= 2)
			{
				this.Backup();
				ContainerNode containerNode = nodes[nodes.Count - 1];
				for (int pass = 0; pass < 2; pass++)
				{
					for (int i = 0; i < containerNode.ParentNodeCount + containerNode.BranchNodeCount; i++)
					{
						ContainerNode containerNode2 = containerNode.get_Node(i);
						if (!nodes.Contains(containerNode2))
						{
							ContainerNode containerNode3 = containerNode;
							if (containerNode2 != null)
							{
								// The walk skips non-route nodes that are not their own main node,
								// stepping across each to the far side, and stops at a route, a
								// main node or a dead end.
								while (!containerNode2.Movement.IsRoute() && !object.ReferenceEquals(containerNode2.GetMainNode(), containerNode2))
								{
									ContainerNode parentNode = containerNode3;
									containerNode3 = containerNode2;
									containerNode2 = containerNode2.GetNodeToBranchingNodeOfOtherNodeSide(parentNode);
									if (containerNode2 == null)
									{
										break;
									}
								}
								if (containerNode2 != null)
								{
									FacilityEntity facilityEntity = this.FindFacilityEntity(containerNode2);
									// When the reached node has an entity that is not a display
									// primitive, the walk goes one node further.
									if (facilityEntity != null && !facilityEntity.IsDisplayPrimitive())
									{
										containerNode2 = containerNode2.GetNodeToBranchingNodeOfOtherNodeSide(containerNode3);
									}
									if (containerNode2 != null)
									{
										list.Add(containerNode2);
									}
								}
							}
						}
					}
					containerNode = nodes[0];
				}
				// If nodes[0] is the parent of nodes[1], its branch is reversed and it is
				// collected so its parts direction is updated too.
				if (nodes[0].IsParent(nodes[1]))
				{
					list.Add(nodes[0]);
					nodes[0].ReverseRouteOfBranch(null);
				}
				ContainerNode containerNode4 = nodes[0];
				ContainerNode containerNode5 = nodes[1];
				if (!this.SetBranchNodes(containerNode5, containerNode4, list, false, false))
				{
					list.Clear();
					GC.KeepAlive(this);
					return false;
				}
				this.SetPartsDirection(false, true, list);
				this.CreateParts(0u, null);
				return true;
			}
			GC.KeepAlive(this);
			return false;
		}
	}
}
