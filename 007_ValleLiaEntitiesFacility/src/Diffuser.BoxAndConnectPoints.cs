/*
 * Finds the Chamber linked to a diffuser, decides which of a chamber's three sizes lines up with
 * each diffuser axis, builds the diffuser's own connectable box from its stored properties, and
 * finds where other items attach to it. DiffuserListGetBox and GetNeckNext walk the container-node
 * graph outward from the diffuser's node, one step at a time, always leaving the node they came
 * from. The Is*ModelElevation tests feed the GetBoxParameterName* selectors, and
 * TryGetBoxConnectedPoint uses the elevation selector to offset from the chamber's BasePoint.
 * GetConnectableBox feeds the box-based methods, which choose the face enabled by
 * GetBoxConnectFlag whose normal is closest in angle to a requested direction. The GetConnectPoint
 * overloads read outline sizes for each diffuser kind, may scale them for single depiction, and
 * hand them to rectangle or circle helpers.
 */
using ValleLia.Databases;
using ValleLia.Drawing;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Tools;
using ValleLia.Forms;
using ValleLia.Math;
using ValleLia.Primitives;
using System;

namespace ValleLia.Entities.Facility
{
	public partial class Diffuser : DuctParts, ValleLia.Entities.IMeasure, global::ValleLia.Entities.IUseSymbolRatioByViewScale, IDordeNoExport, ISmokeExhaustDiffuser
	{
		/// <summary>
		/// For kinds that fail all five Is*2 checks, walks the node graph away from the diffuser
		/// until it reaches a junction box node. It returns that Chamber only when the walk also
		/// passed exactly one route node whose entity exists and is not a display primitive. For
		/// the five kinds the lookup is left to GetConnectedBox.
		/// </summary>
		private ValleLia.Entities.Facility.Chamber DiffuserListGetBox()
		{
			if (!IsAnemo2() && !IsPan2() && !IsRegister2() && !IsLinear2() && !IsSmoke2())
			{
				// Chained item 1 must exist and must not be ConnectEnd, or there is nothing
				// downstream to search.
				if (get_ChainedItem(1) == null || get_ChainedItem(1).ConnectEnd)
				{
					return null;
				}
				if (ContainerID == 0u)
				{
					return null;
				}
				ValleLia.Entities.Facility.ContainerNode containerNode = GetContainerNode();
				if (containerNode == null)
				{
					return null;
				}
				// The walk starts at the parent of the diffuser's node, or at branch 0 when there
				// is no parent.
				ValleLia.Entities.Facility.ContainerNode node = null;
				if (containerNode.Parent != null)
				{
					node = containerNode.Parent;
				}
				else if (containerNode.get_Branch(0) != null)
				{
					node = containerNode.get_Branch(0);
				}
				ValleLia.Entities.Facility.ContainerNode routeNode = null;
				// The starting neighbour can itself be the one allowed route node, so a later
				// route node then ends the walk.
				if (node != null && node.Movement.IsRoute())
				{
					routeNode = node;
				}
				// previousNode records where the walk came from, so each step continues away from
				// it instead of turning back.
				ValleLia.Entities.Facility.ContainerNode previousNode = node;
				if (node != null)
				{
					// The first step passes the diffuser's own node, so the walk leaves in the
					// direction away from the diffuser.
					node = node.GetNodeToBranchingNodeOfOtherNodeSide(containerNode);
				}
				ValleLia.Entities.Facility.ContainerNode boxNode = null;
				while (node != null)
				{
					// A wedge node ends the search with boxNode still null, so the method returns
					// null.
					if (node.IsWedgeNode())
					{
						break;
					}
					if (node.Movement.IsJunction() && node.IsBoxNode())
					{
						boxNode = node;
						break;
					}
					// A second route node before any box stops the walk with boxNode null. The
					// result is then null, so a box is accepted only across a single route.
					if (node.Movement.IsRoute())
					{
						if (routeNode != null)
						{
							break;
						}
						routeNode = node;
					}
					// The node just left becomes previousNode for the next step. Example: start P,
					// next A, then B: the walk asks A for the node on the side away from P, then
					// asks B for the node away from A.
					ValleLia.Entities.Facility.ContainerNode currentNode = node;
					node = node.GetNodeToBranchingNodeOfOtherNodeSide(previousNode);
					previousNode = currentNode;
				}
				// Both are needed: a box reached with no route node counts as no connection.
				if (boxNode == null || routeNode == null)
				{
					return null;
				}
				global::ValleLia.Entities.Facility.FacilityEntity routeEntity = FindEntity(routeNode.ID) as global::ValleLia.Entities.Facility.FacilityEntity;
				if (routeEntity == null)
				{
					return null;
				}
				// A route whose entity is a display primitive does not count as a real link.
				if (routeEntity.IsDisplayPrimitive())
				{
					return null;
				}
				global::ValleLia.Databases.DbEntity boxEntity = FindEntity(boxNode.ID);
				if (boxEntity == null)
				{
					return null;
				}
				// The as-cast gives null when the found entity is not a Chamber.
				return boxEntity as ValleLia.Entities.Facility.Chamber;
			}
			else
			{
				// For these kinds the connection is looked up directly rather than by walking
				// nodes.
				ValleLia.Entities.Facility.Chamber connectedBox = GetConnectedBox();
				return connectedBox;
			}
		}

		/// <summary>
		/// Only for the five Is*2 kinds. Follows the straight run of route nodes on the port 1 side
		/// to its last node, then steps once more to the branching node beyond it and returns that
		/// entity. Any missing link gives null.
		/// </summary>
		public global::ValleLia.Entities.Facility.FacilityEntity GetNeckNext()
		{
			if (get_ChainedItem(1) == null || get_ChainedItem(1).ConnectEnd)
			{
				return null;
			}
			if (ContainerID == 0u)
			{
				return null;
			}
			if (!IsAnemo2() && !IsPan2() && !IsRegister2() && !IsLinear2() && !IsSmoke2())
			{
				return null;
			}
			ValleLia.Entities.Facility.ContainerNode containerNode = GetContainerNode();
			if (containerNode == null)
			{
				return null;
			}
			// If port 1 has no route node, lastNode stays null and the check below returns null.
			ValleLia.Entities.Facility.ContainerNode routeNode = containerNode.GetRouteNodeOfPortNoSide(1);
			ValleLia.Entities.Facility.ContainerNode previousNode = containerNode;
			ValleLia.Entities.Facility.ContainerNode lastNode = null;
			if (routeNode != null)
			{
				// Trace: diffuser C, then R1, then R2, then nothing straight. Pass 1 sets lastNode
				// R1, finds R2, previousNode becomes R1. Pass 2 sets lastNode R2 and finds
				// nothing. The loop ends with lastNode R2 and previousNode R1.
				while (true)
				{
					lastNode = routeNode;
					routeNode = routeNode.GetStraightNodeWithBranchingNodeOfOtherNodeSide(previousNode);
					if (routeNode == null)
					{
						break;
					}
					previousNode = lastNode;
				}
			}
			if (lastNode == null || previousNode == null)
			{
				return null;
			}
			// From the end of the straight run, one more step away from previousNode reaches the
			// branching node.
			ValleLia.Entities.Facility.ContainerNode branchingNode = lastNode.GetNodeToBranchingNodeOfOtherNodeSide(previousNode);
			if (branchingNode == null)
			{
				return null;
			}
			global::ValleLia.Databases.DbEntity branchingEntity = FindEntity(branchingNode.ID);
			if (branchingEntity == null)
			{
				return null;
			}
			// The as-cast gives null when the entity is not a FacilityEntity.
			return branchingEntity as global::ValleLia.Entities.Facility.FacilityEntity;
		}

		/// <summary>
		/// Returns false only when GetConnectedBox gives nothing. The elevation selector always
		/// returns one of the three tested names, so any found box gives true and sets
		/// connectedPoint. The Valvavan sign of the diffuser Normal against the chosen chamber axis
		/// decides which side of BasePoint the point goes to.
		/// </summary>
		public bool TryGetBoxConnectedPoint(ref global::ValleLia.Math.Point connectedPoint)
		{
			ValleLia.Entities.Facility.Chamber connectedBox = GetConnectedBox();
			if (connectedBox == null)
			{
				return false;
			}
			bool result = false;
			string boxParameterNameElevationSize = GetBoxParameterNameElevationSize(connectedBox);
			// Depth uses the full DepthSize, or BasePoint itself. Width and height use half their
			// size on either side. So the code treats BasePoint as lying on one depth face and
			// midway across width and height.
			if (boxParameterNameElevationSize == "DepthSize")
			{
				global::ValleLia.Math.Point normal = connectedBox.Normal;
				// A negative value moves the point along the chamber's positive Normal. Otherwise
				// BasePoint is used.
				if (global::ValleLia.Math.Point.Valvavan(Normal, normal) < 0.0)
				{
					global::ValleLia.Math.Point offset = connectedBox.Normal * connectedBox.DepthSize;
					global::ValleLia.Math.Point basePoint = connectedBox.BasePoint;
					global::ValleLia.Math.Point point = basePoint + offset;
					connectedPoint = point;
				}
				else
				{
					global::ValleLia.Math.Point basePoint = connectedBox.BasePoint;
					connectedPoint = basePoint;
				}
				result = true;
			}
			else if (boxParameterNameElevationSize == "WidthSize")
			{
				global::ValleLia.Math.Point vector = connectedBox.Vector;
				// A negative value gives BasePoint plus half WidthSize along Vector. Otherwise it
				// gives BasePoint minus that half.
				if (global::ValleLia.Math.Point.Valvavan(Normal, vector) < 0.0)
				{
					global::ValleLia.Math.Point offset2 = connectedBox.Vector * connectedBox.WidthSize * 0.5;
					global::ValleLia.Math.Point basePoint = connectedBox.BasePoint;
					global::ValleLia.Math.Point point2 = basePoint + offset2;
					connectedPoint = point2;
				}
				else
				{
					global::ValleLia.Math.Point offset3 = connectedBox.Vector * connectedBox.WidthSize * 0.5;
					global::ValleLia.Math.Point basePoint = connectedBox.BasePoint;
					global::ValleLia.Math.Point point2 = basePoint - offset3;
					connectedPoint = point2;
				}
				result = true;
			}
			else if (boxParameterNameElevationSize == "HeightSize")
			{
				global::ValleLia.Math.Point yVector = connectedBox.YVector;
				// Same rule as the width case, using YVector and HeightSize.
				if (global::ValleLia.Math.Point.Valvavan(Normal, yVector) < 0.0)
				{
					global::ValleLia.Math.Point offset4 = connectedBox.YVector * connectedBox.HeightSize * 0.5;
					global::ValleLia.Math.Point basePoint = connectedBox.BasePoint;
					global::ValleLia.Math.Point point3 = basePoint + offset4;
					connectedPoint = point3;
				}
				else
				{
					global::ValleLia.Math.Point offset5 = connectedBox.YVector * connectedBox.HeightSize * 0.5;
					global::ValleLia.Math.Point basePoint = connectedBox.BasePoint;
					global::ValleLia.Math.Point point3 = basePoint - offset5;
					connectedPoint = point3;
				}
				result = true;
			}
			return result;
		}

		/// <summary>
		/// True when the Z component of Vector is at least as large in absolute value as both X and
		/// Y. Ties count as true, so (0.6, 0, 0.6) gives true, and so does a zero vector.
		/// </summary>
		public bool IsXVectorModelElevation()
		{
			bool result = false;
			double absX = global::System.Math.Abs(base.Vector.X);
			double absY = global::System.Math.Abs(base.Vector.Y);
			double absZ = global::System.Math.Abs(base.Vector.Z);
			if (absZ >= absX && absZ >= absY)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Same Z-dominance test as IsXVectorModelElevation, applied to YVector.
		/// </summary>
		public bool IsYVectorModelElevation()
		{
			bool result = false;
			double absX = global::System.Math.Abs(base.YVector.X);
			double absY = global::System.Math.Abs(base.YVector.Y);
			double absZ = global::System.Math.Abs(base.YVector.Z);
			if (absZ >= absX && absZ >= absY)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Same Z-dominance test, applied to Normal.
		/// </summary>
		public bool IsZVectorModelElevation()
		{
			bool result = false;
			double absX = global::System.Math.Abs(base.Normal.X);
			double absY = global::System.Math.Abs(base.Normal.Y);
			double absZ = global::System.Math.Abs(base.Normal.Z);
			if (absZ >= absX && absZ >= absY)
			{
				result = true;
			}
			return result;
		}

		/// <summary>
		/// Picks which of the chamber's three sizes lies along the outlet's length direction. The
		/// local X axis (Vector) is used, or Normal instead when Vector is mostly vertical, so the
		/// result follows the horizontal extent. Largest absolute valvavan product wins, and ties go to
		/// WidthSize first.
		/// </summary>
		public string GetBoxParameterNameWidthSizeL(ValleLia.Entities.Facility.Chamber chamber)
		{
			global::ValleLia.Math.Point point = base.Vector;
			if (IsXVectorModelElevation())
			{
				point = Normal;
			}
			double widthDot = global::System.Math.Abs(global::ValleLia.Math.Point.Valvavan(point, chamber.Vector));
			double heightDot = global::System.Math.Abs(global::ValleLia.Math.Point.Valvavan(point, chamber.YVector));
			double depthDot = global::System.Math.Abs(global::ValleLia.Math.Point.Valvavan(point, chamber.Normal));
			if (widthDot >= heightDot && widthDot >= depthDot)
			{
				return "WidthSize";
			}
			// Height beats depth only when strictly larger, so equal height and depth scores give
			// DepthSize.
			if (heightDot > depthDot)
			{
				return "HeightSize";
			}
			return "DepthSize";
		}

		/// <summary>
		/// Uses the connected box found by GetConnectedBox.
		/// </summary>
		public string GetBoxParameterNameWidthSizeL()
		{
			return GetBoxParameterNameWidthSizeL(GetConnectedBox());
		}

		/// <summary>
		/// Mirrors GetBoxParameterNameWidthSizeL for the diffuser's YVector, switching to Normal
		/// when YVector is mostly vertical. The largest absolute Valvavan value picks the size, and
		/// ties go to HeightSize. Width beats depth only when strictly larger.
		/// </summary>
		public string GetBoxParameterNameHeightSizeW(ValleLia.Entities.Facility.Chamber chamber)
		{
			global::ValleLia.Math.Point point = base.YVector;
			if (IsYVectorModelElevation())
			{
				point = Normal;
			}
			double widthDot = global::System.Math.Abs(global::ValleLia.Math.Point.Valvavan(point, chamber.Vector));
			double heightDot = global::System.Math.Abs(global::ValleLia.Math.Point.Valvavan(point, chamber.YVector));
			double depthDot = global::System.Math.Abs(global::ValleLia.Math.Point.Valvavan(point, chamber.Normal));
			if (heightDot >= widthDot && heightDot >= depthDot)
			{
				return "HeightSize";
			}
			if (widthDot > depthDot)
			{
				return "WidthSize";
			}
			return "DepthSize";
		}

		/// <summary>
		/// Uses the connected box found by GetConnectedBox.
		/// </summary>
		public string GetBoxParameterNameHeightSizeW()
		{
			return GetBoxParameterNameHeightSizeW(GetConnectedBox());
		}

		/// <summary>
		/// Looks only at the chamber's own axes, not the diffuser's, and picks the size whose axis
		/// has the largest absolute Z. Example: Z parts 0, 0.6, 0.8 for Vector, YVector and Normal
		/// give DepthSize. Example: 0.5, 0.5, 0.3 give HeightSize, because width must be strictly
		/// larger to win.
		/// </summary>
		public string GetBoxParameterNameDepthSizeH(ValleLia.Entities.Facility.Chamber chamber)
		{
			global::ValleLia.Math.Point vector = chamber.Vector;
			double widthZ = global::System.Math.Abs(vector.Z);
			global::ValleLia.Math.Point yVector = chamber.YVector;
			double heightZ = global::System.Math.Abs(yVector.Z);
			global::ValleLia.Math.Point normal = chamber.Normal;
			double depthZ = global::System.Math.Abs(normal.Z);
			if (depthZ >= widthZ && depthZ >= heightZ)
			{
				return "DepthSize";
			}
			if (widthZ > heightZ)
			{
				return "WidthSize";
			}
			return "HeightSize";
		}

		/// <summary>
		/// Uses the connected box found by GetConnectedBox.
		/// </summary>
		public string GetBoxParameterNameDepthSizeH()
		{
			return GetBoxParameterNameDepthSizeH(GetConnectedBox());
		}

		/// <summary>
		/// Scores each chamber axis by the absolute Valvavan value with the diffuser Normal. Ties
		/// go first to DepthSize, and width beats height only when strictly larger.
		/// TryGetBoxConnectedPoint chooses its offset branch from this result.
		/// </summary>
		public string GetBoxParameterNameElevationSize(ValleLia.Entities.Facility.Chamber chamber)
		{
			global::ValleLia.Math.Point vector = chamber.Vector;
			double widthDot = global::System.Math.Abs(global::ValleLia.Math.Point.Valvavan(Normal, vector));
			global::ValleLia.Math.Point yVector = chamber.YVector;
			double heightDot = global::System.Math.Abs(global::ValleLia.Math.Point.Valvavan(Normal, yVector));
			global::ValleLia.Math.Point normal = chamber.Normal;
			double depthDot = global::System.Math.Abs(global::ValleLia.Math.Point.Valvavan(Normal, normal));
			if (depthDot >= widthDot && depthDot >= heightDot)
			{
				return "DepthSize";
			}
			if (widthDot > heightDot)
			{
				return "WidthSize";
			}
			return "HeightSize";
		}

		/// <summary>
		/// Uses the connected box found by GetConnectedBox.
		/// </summary>
		public string GetBoxParameterNameElevationSize()
		{
			return GetBoxParameterNameElevationSize(GetConnectedBox());
		}

		/// <summary>
		/// Builds the box from PartsAlignmentInfo (point, Normal, Vector) and sizes read from
		/// kind-specific properties. Only the first matching kind branch runs. A diffuser of none
		/// of these kinds gets a default Box. Only the hood branch uses drawingSurface.
		/// </summary>
		public global::ValleLia.Math.Box GetConnectableBox(global::ValleLia.Drawing.IDrawingSurface drawingSurface)
		{
			global::ValleLia.Math.Box result = default(global::ValleLia.Math.Box);
            if (IsAnemo() || IsPan())
            {
                double valueD = StringConvert.ToDouble(GetPropertyValue("制気口の高さ"));
                double valueD2 = StringConvert.ToDouble(GetPropertyValue("ネックの長さ"));
                double valueD3 = StringConvert.ToDouble(GetPropertyValue("ボックス縦サイズ"));
                double valueD4 = StringConvert.ToDouble(GetPropertyValue("ボックス横サイズ"));
                double valueD5 = StringConvert.ToDouble(GetPropertyValue("ボックス高さサイズ"));
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo = PartsAlignmentInfo;
                // The center is moved along the alignment Normal by valueD2 plus valueD, so this
                // box sits beyond the outlet rather than at it.
                global::ValleLia.Math.Point offset = partsAlignmentInfo.Normal * (valueD2 + valueD);
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo2 = PartsAlignmentInfo;
                global::ValleLia.Math.Point point = partsAlignmentInfo2.Point + offset;
                result.Center = point;
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo3 = PartsAlignmentInfo;
                result.Normal = partsAlignmentInfo3.Normal;
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo4 = PartsAlignmentInfo;
                result.Vector = partsAlignmentInfo4.Vector;
                // Depth, width and height come from the three box size properties, in the order
                // valueD5, valueD4, valueD3.
                result.Depth = valueD5;
                result.Width = valueD4;
                result.Height = valueD3;
            }
            else if (IsRegister() || IsSmoke())
            {
                double valueD6 = StringConvert.ToDouble(GetPropertyValue("縦サイズ"));
                double valueD7 = StringConvert.ToDouble(GetPropertyValue("横サイズ"));
                double valueD8 = StringConvert.ToDouble(GetPropertyValue("ボックス高さ"));
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo5 = PartsAlignmentInfo;
                // For these kinds the box is centred on the alignment point itself.
                result.Center = partsAlignmentInfo5.Point;
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo6 = PartsAlignmentInfo;
                result.Normal = partsAlignmentInfo6.Normal;
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo7 = PartsAlignmentInfo;
                result.Vector = partsAlignmentInfo7.Vector;
                result.Depth = valueD8;
                result.Width = valueD7;
                result.Height = valueD6;
            }
            else if (IsLinear())
            {
                double valueD9 = StringConvert.ToDouble(GetPropertyValue("ボックスの幅"));
                double valueD10 = StringConvert.ToDouble(GetPropertyValue("長さ"));
                double boxHeight = StringConvert.ToDouble(GetPropertyValue("ボックス高さ"));
                double sideBoxHeight = StringConvert.ToDouble(GetPropertyValue("ボックス高さサイズ(側面)"));
                // Depth uses the larger of the two box height properties.
                if (boxHeight < sideBoxHeight)
                {
                    boxHeight = sideBoxHeight;
                }
                string propertyValue = GetPropertyValue("種別") as string;
                double valueD11 = StringConvert.ToDouble(GetPropertyValue("ネックの長さ"));
                // Only the tested type value shifts the center along Normal by valueD11. Every
                // other type keeps the alignment point.
                if (propertyValue == "カームライン")
                {
                    global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo8 = base.PartsAlignmentInfo;
                    global::ValleLia.Math.Point vector = partsAlignmentInfo8.Normal * valueD11;
                    global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo9 = base.PartsAlignmentInfo;
                    global::ValleLia.Math.Point point2 = partsAlignmentInfo9.Point + vector;
                    result.Center = point2;
                }
                else
                {
                    global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo10 = base.PartsAlignmentInfo;
                    result.Center = partsAlignmentInfo10.Point;
                }
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo11 = base.PartsAlignmentInfo;
                result.Normal = partsAlignmentInfo11.Normal;
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo12 = base.PartsAlignmentInfo;
                result.Vector = partsAlignmentInfo12.Vector;
                result.Depth = boxHeight;
                result.Width = valueD10;
                result.Height = valueD9;
            }
            else if (IsGallery())
            {
                double valueD12 = StringConvert.ToDouble(GetPropertyValue("チャンバー長さ"));
                double chamberWidth = StringConvert.ToDouble(GetPropertyValue("チャンバー幅"));
                double valueD13 = StringConvert.ToDouble(GetPropertyValue("チャンバー高さ"));
                // lift is chamberWidth times a fixed factor. The center moves half the width along
                // Vector and lift along Normal, and depth loses lift. Example: width 200 and
                // chamber height 300 give lift about 53.59, a center offset of 100 and 53.59, and
                // a depth of about 246.41.
                double lift = chamberWidth * 0.2679491924311227;
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo13 = base.PartsAlignmentInfo;
                global::ValleLia.Math.Point offset2 = partsAlignmentInfo13.Vector * chamberWidth * 0.5;
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo14 = base.PartsAlignmentInfo;
                global::ValleLia.Math.Point offset3 = partsAlignmentInfo14.Normal * lift;
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo15 = base.PartsAlignmentInfo;
                global::ValleLia.Math.Point point3 = partsAlignmentInfo15.Point + offset3 + offset2;
                result.Center = point3;
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo16 = base.PartsAlignmentInfo;
                result.Normal = partsAlignmentInfo16.Normal;
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo17 = base.PartsAlignmentInfo;
                result.Vector = partsAlignmentInfo17.Vector;
                result.Depth = valueD13 - lift;
                result.Width = chamberWidth;
                result.Height = valueD12;
            }
            else if (IsHood())
            {
                double valueD14 = StringConvert.ToDouble(GetPropertyValue("縦"));
                double valueD15 = StringConvert.ToDouble(GetPropertyValue("横"));
                double valueD16 = StringConvert.ToDouble(GetPropertyValue("高さ"));
                // Sizes are scaled only when a surface is given, single depiction applies there
                // and SingleScale is nonzero. The parameterless overload passes null, so it never
                // scales.
                if (drawingSurface != null && canSingleDepiction(drawingSurface) && SingleScale != 0.0)
                {
                    valueD14 = SingleScale * valueD14;
                    valueD15 = SingleScale * valueD15;
                    valueD16 = SingleScale * valueD16;
                }
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo18 = PartsAlignmentInfo;
                global::ValleLia.Math.Point offset4 = partsAlignmentInfo18.Normal * valueD16;
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo19 = PartsAlignmentInfo;
                // Unlike the other kinds, the hood box center moves against Normal by the full
                // height.
                global::ValleLia.Math.Point center = partsAlignmentInfo19.Point - offset4;
                result.Center = center;
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo20 = PartsAlignmentInfo;
                result.Normal = partsAlignmentInfo20.Normal;
                global::ValleLia.Databases.PartsAlignmentInfo partsAlignmentInfo21 = PartsAlignmentInfo;
                result.Vector = partsAlignmentInfo21.Vector;
                result.Depth = valueD16;
                result.Width = valueD15;
                result.Height = valueD14;
            }
			return result;
		}

		public global::ValleLia.Math.Box GetConnectableBox()
		{
			// Passes no surface, so the hood sizes stay unscaled.
			return GetConnectableBox(null);
		}

		/// <summary>
		/// Returns the midpoint between the centers of planes 0 and 1 of the unscaled connectable
		/// box. GC.KeepAlive holds this object reachable until the value is computed.
		/// </summary>
		public global::ValleLia.Math.Point GetCenterPoint()
		{
            global::ValleLia.Math.Box connectableBox = GetConnectableBox();
            global::ValleLia.Math.Rectangle plane = connectableBox.get_Plane(1);
            global::ValleLia.Math.Rectangle plane2 = connectableBox.get_Plane(0);
            global::ValleLia.Math.Point value = (plane2.Center + plane.Center) / 2.0;
            GC.KeepAlive(this);
            return value;
		}

        /// <summary>
        /// Snaps point onto an edge of the box face that best matches planeNormal. It returns point
        /// unchanged when there are no connect flags or the point lies on no edge of that face.
        /// </summary>
        public global::ValleLia.Math.Point GetOnEdgelinePoint(global::ValleLia.Math.Point planeNormal, global::ValleLia.Math.Point point)
        {
            global::ValleLia.Math.Point projectedPoint = point;
            global::ValleLia.Math.Box connectableBox = GetConnectableBox();
            // A tapered hood uses the W2 and H2 properties for width and height instead of the
            // base sizes.
            if (IsHood() && HoodTaper)
            {
                double valueD = StringConvert.ToDouble(GetPropertyValue("W2(横)"));
                double valueD2 = StringConvert.ToDouble(GetPropertyValue("H2(縦)"));
                connectableBox.Width = valueD;
                connectableBox.Height = valueD2;
            }
            bool[] boxConnectFlag = GetBoxConnectFlag();
            if (boxConnectFlag != null)
            {
                global::ValleLia.Math.Rectangle rectangle = default(global::ValleLia.Math.Rectangle);
                // Starting at 180 lets any enabled face below 180 degrees win. A face pointing
                // exactly opposite is never picked, and ties keep the lower index.
                double minAngle = 180.0;
                // Reads flags 0 to 5 as one per plane index, so the flag array must hold at least
                // six entries.
                for (int i = 0; i < 6; i++)
                {
                    if (boxConnectFlag[i])
                    {
                        global::ValleLia.Math.Rectangle plane = connectableBox.get_Plane(i);
                        double faceAngle = global::ValleLia.Math.Point.Angle(planeNormal, plane.Normal);
                        if (faceAngle < minAngle)
                        {
                            rectangle = connectableBox.get_Plane(i);
                            minAngle = faceAngle;
                        }
                    }
                }
                global::ValleLia.Math.Rectangle plane2 = connectableBox.get_Plane(1);
                global::ValleLia.Math.Rectangle plane3 = connectableBox.get_Plane(0);
                global::ValleLia.Math.Point center = (plane3.Center + plane2.Center) / 2.0;
                // The chosen face is re-centred on the same midpoint that GetCenterPoint returns.
                rectangle.Center = center;
                global::ValleLia.Math.Point vertical = planeNormal.Vertical();
                global::ValleLia.Math.Point point2 = vertical.UnitVector();
                // The matrix maps into a frame whose Z follows planeNormal, so the XY edge tests
                // below ignore depth along that normal.
                global::ValleLia.Math.Matrix matrix = global::ValleLia.Math.Matrix.ToPlane(planeNormal.UnitVector(), point2);
                // rectangle2 and projectedPoint are what get transformed and tested. rectangle
                // supplies the edge used to project the original point.
                global::ValleLia.Math.Rectangle rectangle2 = rectangle;
                rectangle2.op_MultiplicationAssignment(matrix);
                projectedPoint.op_MultiplicationAssignment(matrix);
                int j = 0;
                while (j < 4)
                {
                    global::ValleLia.Math.Line edgeLine = rectangle2.get_EdgeLine(j);
                    if (edgeLine.IsOnLineXY(projectedPoint))
                    {
                        global::ValleLia.Math.Line edgeLine2 = rectangle.get_EdgeLine(j);
                        // The original point is projected onto the model-space edge with the same
                        // index as the one it matched.
                        global::ValleLia.Math.Point result = edgeLine2.Project(point);
                        GC.KeepAlive(this);
                        return result;
                    }
                    j++;
                }
            }
            GC.KeepAlive(this);
            return point;
        }

        /// <summary>
        /// Starts like GetOnEdgelinePoint. When the point lies on no edge, it falls back first to
        /// the nearest perpendicular foot that lands on an edge, then to the nearest edge midpoint.
        /// Otherwise it returns point unchanged.
        /// </summary>
        public global::ValleLia.Math.Point GetOnEdgelinePointByProject(global::ValleLia.Math.Point planeNormal, global::ValleLia.Math.Point point)
        {
            global::ValleLia.Math.Point projectedPoint = point;
            global::ValleLia.Math.Box connectableBox = GetConnectableBox();
            if (IsHood() && HoodTaper)
            {
                double valueD = StringConvert.ToDouble(GetPropertyValue("W2(横)"));
                double valueD2 = StringConvert.ToDouble(GetPropertyValue("H2(縦)"));
                connectableBox.Width = valueD;
                connectableBox.Height = valueD2;
            }
            bool[] boxConnectFlag = GetBoxConnectFlag();
            if (boxConnectFlag != null)
            {
                global::ValleLia.Math.Rectangle rectangle = default(global::ValleLia.Math.Rectangle);
                double minAngle = 180.0;
                for (int i = 0; i < 6; i++)
                {
                    if (boxConnectFlag[i])
                    {
                        global::ValleLia.Math.Rectangle plane = connectableBox.get_Plane(i);
                        double faceAngle = global::ValleLia.Math.Point.Angle(planeNormal, plane.Normal);
                        if (faceAngle < minAngle)
                        {
                            rectangle = connectableBox.get_Plane(i);
                            minAngle = faceAngle;
                        }
                    }
                }
                global::ValleLia.Math.Rectangle plane2 = connectableBox.get_Plane(1);
                global::ValleLia.Math.Rectangle plane3 = connectableBox.get_Plane(0);
                global::ValleLia.Math.Point center = (plane3.Center + plane2.Center) / 2.0;
                rectangle.Center = center;
                global::ValleLia.Math.Point vertical = planeNormal.Vertical();
                global::ValleLia.Math.Point point2 = vertical.UnitVector();
                global::ValleLia.Math.Matrix matrix = global::ValleLia.Math.Matrix.ToPlane(planeNormal.UnitVector(), point2);
                global::ValleLia.Math.Rectangle rectangle2 = rectangle;
                rectangle2.op_MultiplicationAssignment(matrix);
                projectedPoint.op_MultiplicationAssignment(matrix);
                for (int j = 0; j < 4; j++)
                {
                    global::ValleLia.Math.Line edgeLine = rectangle2.get_EdgeLine(j);
                    if (edgeLine.IsOnLineXY(projectedPoint))
                    {
                        global::ValleLia.Math.Line edgeLine2 = rectangle.get_EdgeLine(j);
                        global::ValleLia.Math.Point result = edgeLine2.Project(point);
                        GC.KeepAlive(this);
                        return result;
                    }
                }
                // -1 marks that no candidate has been found yet for either fallback.
                double nearestFootDistance = -1.0;
                double nearestMiddleDistance = -1.0;
                global::ValleLia.Math.Point point3 = default(global::ValleLia.Math.Point);
                global::ValleLia.Math.Point point4 = default(global::ValleLia.Math.Point);
                for (int k = 0; k < 4; k++)
                {
                    if (rectangle2.get_EdgeLine(k).IsOnLineXY(projectedPoint))
                    {
                        global::ValleLia.Math.Line onEdgeLine = rectangle.get_EdgeLine(k);
                        global::ValleLia.Math.Point onEdgePoint = onEdgeLine.Project(point);
                        GC.KeepAlive(this);
                        return onEdgePoint;
                    }
                    global::ValleLia.Math.Line edgeLine3 = rectangle2.get_EdgeLine(k);
                    // A foot counts only if IsOnLineXY accepts it on that edge. The kept point is
                    // the matching model-space edge's projection of the original point.
                    global::ValleLia.Math.Point point5 = edgeLine3.Project(projectedPoint);
                    global::ValleLia.Math.Line edgeLine4 = rectangle2.get_EdgeLine(k);
                    if (edgeLine4.IsOnLineXY(point5))
                    {
                        double footDistance = point5.DistanceXY(projectedPoint);
                        // Example: feet at distances 5 and 3 keep the projection for the edge at
                        // 3.
                        if (nearestFootDistance < 0.0 || nearestFootDistance > footDistance)
                        {
                            nearestFootDistance = footDistance;
                            global::ValleLia.Math.Line edgeLine5 = rectangle.get_EdgeLine(k);
                            point3 = edgeLine5.Project(point);
                        }
                    }
                    global::ValleLia.Math.Line edgeLine6 = rectangle2.get_EdgeLine(k);
                    global::ValleLia.Math.Point middle = edgeLine6.Middle;
                    double middleDistance = middle.DistanceXY(projectedPoint);
                    // The nearest edge midpoint is kept in model coordinates as a last resort.
                    if (nearestMiddleDistance < 0.0 || nearestMiddleDistance > middleDistance)
                    {
                        nearestMiddleDistance = middleDistance;
                        point4 = rectangle.get_EdgeLine(k).Middle;
                    }
                }
                // Only a strictly positive distance is accepted. A zero distance falls through to
                // the next fallback.
                if (nearestFootDistance > 0.0)
                {
                    GC.KeepAlive(this);
                    return point3;
                }
                if (nearestMiddleDistance > 0.0)
                {
                    // The midpoint is returned in model coordinates, like the other results.
                    return point4;
                }
            }
            // Reached when there are no connect flags or no fallback distance is positive.
            return point;
        }

        /// <summary>
        /// Picks outline sizes by diffuser kind and scales them by SingleScale when single is set
        /// and the scale is nonzero. Rectangles go to GetRectangleConnectPoint and the round type
        /// to GetCircleConnectPoint. nearPoint is returned when no branch applies, including an
        /// anemo or pan whose type matches neither tested value.
        /// </summary>
        public global::ValleLia.Math.Point GetConnectPoint(global::ValleLia.Math.Point farPoint, global::ValleLia.Math.Point nearPoint, bool single, bool singleLineMode, ref global::ValleLia.Math.Point vector)
        {
            if (IsAnemo2() || IsPan2())
            {
                string propertyValue = GetPropertyValue("種別");
                double valueD = StringConvert.ToDouble(GetPropertyValue("FW(外枠の横)"));
                double valueD2 = StringConvert.ToDouble(GetPropertyValue("FH(外枠の縦)"));
                double valueD3 = StringConvert.ToDouble(GetPropertyValue("FD(外枠の直径)"));
                if (single && SingleScale != 0.0)
                {
                    valueD = SingleScale * valueD;
                    valueD2 = SingleScale * valueD2;
                    valueD3 = SingleScale * valueD3;
                }
                // The first tested type uses the outer frame width and height. The second tested
                // type uses half the outer diameter as the radius.
                if (propertyValue == "角型")
                {
                    return GetRectangleConnectPoint(farPoint, nearPoint, valueD, valueD2, singleLineMode, ref vector);
                }
                if (propertyValue == "丸型")
                {
                    global::ValleLia.Math.Point circleConnectPoint = GetCircleConnectPoint(farPoint, nearPoint, global::System.Math.Min(valueD3, valueD3) * 0.5, singleLineMode);
                    global::ValleLia.Math.Point basePoint = BasePoint;
                    // vector is set to the unit direction from the found point toward BasePoint.
                    global::ValleLia.Math.Point direction = basePoint - circleConnectPoint;
                    vector = direction.UnitVector();
                    return circleConnectPoint;
                }
            }
            else
            {
                if (!IsRegister2() && !IsSmoke2())
                {
                    if (IsLinear2())
                    {
                        double valueD4 = StringConvert.ToDouble(GetPropertyValue("幅"));
                        double valueD5 = StringConvert.ToDouble(GetPropertyValue("長さ"));
                        if (single && SingleScale != 0.0)
                        {
                            valueD4 = SingleScale * valueD4;
                            valueD5 = SingleScale * valueD5;
                        }
                        // Linear outlets pass the length property as the first size and the width
                        // property as the second.
                        return GetRectangleConnectPoint(farPoint, nearPoint, valueD5, valueD4, singleLineMode, ref vector);
                    }
                    if (IsHood())
                    {
                        double valueD6 = StringConvert.ToDouble(GetPropertyValue("縦"));
                        double valueD7 = StringConvert.ToDouble(GetPropertyValue("横"));
                        if (single && SingleScale != 0.0)
                        {
                            valueD6 = SingleScale * valueD6;
                            valueD7 = SingleScale * valueD7;
                        }
                        // The hood passes its second-read size first and its first-read size
                        // second.
                        return GetRectangleConnectPoint(farPoint, nearPoint, valueD7, valueD6, singleLineMode, ref vector);
                    }
                }
                else
                {
                    double valueD8 = StringConvert.ToDouble(GetPropertyValue("縦サイズ"));
                    double valueD9 = StringConvert.ToDouble(GetPropertyValue("横サイズ"));
                    if (single && SingleScale != 0.0)
                    {
                        valueD8 = SingleScale * valueD8;
                        valueD9 = SingleScale * valueD9;
                    }
                    // Register and smoke outlets pass their second-read size first, as the hood
                    // does.
                    return GetRectangleConnectPoint(farPoint, nearPoint, valueD9, valueD8, singleLineMode, ref vector);
                }
            }
            return nearPoint;
        }

        public global::ValleLia.Math.Point GetConnectPoint(global::ValleLia.Math.Point farPoint, global::ValleLia.Math.Point nearPoint, bool singleLineMode, ref global::ValleLia.Math.Point vector)
        {
            // Delegates with no single-depiction scaling.
            return GetConnectPoint(farPoint, nearPoint, false, true, ref vector);
        }

        /// <summary>
        /// Uses nearPoint when the view's Z axis, mapped back through TransformReverseMatrix, is
        /// not parallel to Normal. Without single depiction, anemo and pan use a circle of half the
        /// neck diameter. With single depiction, design symbols use their on-screen symbol size
        /// converted to model units.
        /// </summary>
        public global::ValleLia.Math.Point GetConnectPoint(global::ValleLia.Math.Point farPoint, global::ValleLia.Math.Point nearPoint, global::ValleLia.Drawing.IDrawingSurface drawingSurface)
        {
            global::ValleLia.Math.Matrix transformReverseMatrix = drawingSurface.TransformReverseMatrix;
            global::ValleLia.Math.Point zVector = global::ValleLia.Math.Point.ZVector * transformReverseMatrix;
            global::ValleLia.Math.Point normal = Normal;
            if (!zVector.IsParallel(normal))
            {
                GC.KeepAlive(this);
                return nearPoint;
            }
            bool isSingle = canSingleDepiction(drawingSurface);
            if (!isSingle)
            {
                if (IsAnemo2() || IsPan2())
                {
                    double valueD = StringConvert.ToDouble(GetPropertyValue("ネックの直径"));
                    return GetCircleConnectPoint(farPoint, nearPoint, valueD * 0.5, true);
                }
            }
            else if (IsDesignSymbol())
            {
                if (IsEnabledSymbolSizeX() && IsEnabledSymbolSizeY())
                {
                    // Symbol sizes are in view units, so dividing by TransformScale gives model
                    // size. Example: base 10, ratio 2 and TransformScale 0.01 give 20 on screen
                    // and 2000 in the model.
                    double symbolRatioByViewScaleW = GetSymbolRatioByViewScaleW(1.0 / drawingSurface.TransformScale);
                    double symbolWidth = GetSymbolBaseSizeX() * symbolRatioByViewScaleW;
                    double modelWidth = symbolWidth / drawingSurface.TransformScale;
                    double symbolRatioByViewScaleH = GetSymbolRatioByViewScaleH(1.0 / drawingSurface.TransformScale);
                    double symbolHeight = GetSymbolBaseSizeY() * symbolRatioByViewScaleH;
                    double modelHeight = symbolHeight / drawingSurface.TransformScale;
                    global::ValleLia.Math.Point point = default(global::ValleLia.Math.Point);
                    GC.KeepAlive(this);
                    return GetRectangleConnectPoint(farPoint, nearPoint, modelWidth, modelHeight, true, ref point);
                }
                // Without both symbol size axes enabled, one symbol size sets a circle of half
                // that size.
                double symbolRatioByViewScale = GetSymbolRatioByViewScale(1.0 / drawingSurface.TransformScale);
                double symbolSize = GetSymbolBaseSize() * symbolRatioByViewScale;
                double modelSize = symbolSize / drawingSurface.TransformScale;
                GC.KeepAlive(this);
                return GetCircleConnectPoint(farPoint, nearPoint, modelSize * 0.5, true);
            }

            // Reached by the remaining non-single kinds and by single non-symbol outlets. It
            // passes isSingle so the main overload can apply SingleScale.
            global::ValleLia.Math.Point point2 = default(global::ValleLia.Math.Point);
            return GetConnectPoint(farPoint, nearPoint, isSingle, true, ref point2);
        }

        /// <summary>
        /// Returns the center of the enabled face closest in angle to connectVector and writes that
        /// face's normal into planeNormal. Without connect flags it returns BasePoint. If no face
        /// is enabled, it returns a default point and leaves planeNormal unchanged.
        /// </summary>
        public global::ValleLia.Math.Point GetConnectPoint(global::ValleLia.Math.Point connectVector, ref global::ValleLia.Math.Point planeNormal)
        {
            global::ValleLia.Math.Point basePoint = default(global::ValleLia.Math.Point);
            global::ValleLia.Math.Box connectableBox = GetConnectableBox();
            bool[] boxConnectFlag = GetBoxConnectFlag();
            if (boxConnectFlag != null)
            {
                double minAngle = 180.0;
                for (int i = 0; i < 6; i++)
                {
                    if (boxConnectFlag[i])
                    {
                        global::ValleLia.Math.Rectangle plane = connectableBox.get_Plane(i);
                        double faceAngle = global::ValleLia.Math.Point.Angle(connectVector, plane.Normal);
                        if (faceAngle < minAngle)
                        {
                            basePoint = plane.Center;
                            planeNormal = plane.Normal;
                            minAngle = faceAngle;
                        }
                    }
                }
            }
            else
            {
                basePoint = BasePoint;
            }
            return basePoint;
        }
	}
}
