/*
 * Computes a duct's aggregate quantities, its center-line points and its input slope, and finds
 * the wedge fittings and routes attached to it in the container node graph. It also overrides the
 * properties that describe the duct in aggregates, weights and check modes. Most methods start
 * from GetContainerNode() and the chained items at ports 1 and 2, and return an empty result when
 * either is missing. The center-line methods for S and E first look along the route for an
 * S-curve, S-curve2 or DodgeBeam and hand off to that fitting when one is found. The slope is
 * stored as an "a/b" text property, and GetSlope derives the current slope from the end heights.
 */
using System;
using System.Collections.Generic;
using static ValleLia.Application;
using ValleLia.Drawing;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Primitives;
using ValleLia.Tools;
using Line = ValleLia.Math.Line;
using Point = ValleLia.Math.Point;
using ZoneCategory = ValleLia.Tools.ZoneCategory;

namespace ValleLia.Entities.Facility
{
	public partial class Duct : FacilityEntity, IMeasureWHNotation, IMeasure, IRoute, IReverse, IModifyOnAxis, IShowSectionMark, IDordeNoExport, IIFCExportInsulationThickness
	{
		/// <summary>
		/// With zones, returns one entry per zone with a non-zero sum. Without zones, it builds a
		/// normal entry and, if there are T16 lines, a T16 entry. Each value is twice the sum of
		/// Size.Value1 and Size.Value2, times the length. For example, Value1 = 500, Value2 = 300
		/// and a length of 2000 give (300·2000 + 500·2000)·2 = 3,200,000.
		/// </summary>
		private AggregateData[] GetAggregateDatasOfRectDuct(AggregateArg arg, AggregateZones zones)
		{
			List<Line> list = null;
			List<Line> t16Lines = null;
			AggregateDataPipeDuct commonAggregateDataPipeDuct = GetCommonAggregateDataPipeDuct();
			commonAggregateDataPipeDuct.DuctSize = FormatedSize;
			commonAggregateDataPipeDuct.Construction = PartsName;
			// Only custom properties whose setting applies to this entity type are copied, so
			// every entry built from this template carries them.
			foreach (CustomPropertySetting customPropertySetting in CustomPropertySettings)
			{
				if (customPropertySetting.ContainsEntityType(EntityType))
				{
					commonAggregateDataPipeDuct.set_CustomProperty(customPropertySetting.UniqueKey, get_CustomProperty(customPropertySetting.CategoryKey, customPropertySetting.PropertyName));
				}
			}
			if (zones != null && 0 < zones.Count)
			{
				// Each zone is added twice, as the original and as a clone flagged
				// AggregateZoneT16. This lets the divide step fill normal and T16 sums separately,
				// and the flag later picks the thickness text.
				AggregateZones aggregateZones = new AggregateZones();
				foreach (AggregateZone obj in zones)
				{
					aggregateZones.Add(obj);
					AggregateZone aggregateZone = obj.Clone();
					aggregateZone.AggregateZoneT16 = true;
					aggregateZones.Add(aggregateZone);
				}
				GetAggregatePipeDivideData(true, aggregateZones, arg.IsContainExternal);
				List<AggregateData> zoneDatas = new List<AggregateData>();
				foreach (AggregateZone aggregateZone2 in aggregateZones)
				{
					// Zones whose sum is near zero yield no entry, so the array can be empty.
					if (!ValleLia.Math.Calc.IsNearZero(aggregateZone2.Sum))
					{
						AggregateDataPipeDuct aggregateDataPipeDuct = new AggregateDataPipeDuct();
						aggregateDataPipeDuct.Copy(commonAggregateDataPipeDuct);
						int index = 0;
						while (index < aggregateZone2.Count)
						{
							string text = aggregateZone2[index];
							aggregateDataPipeDuct.set_ZoneProperty(text, aggregateZone2[text]);
							index++;
						}
						aggregateDataPipeDuct.Value = aggregateZone2.Sum;
						if (aggregateZone2.AggregateZoneT16)
						{
							aggregateDataPipeDuct.Size = GetDuctThicknessT16().ToString() + "mm";
						}
						else
						{
							aggregateDataPipeDuct.Size = GetDuctThickness().ToString() + "mm";
						}
						zoneDatas.Add(aggregateDataPipeDuct);
					}
				}
				return zoneDatas.ToArray();
			}
			// Resets the value so the common entry stays at 0 when the normal length is near zero.
			commonAggregateDataPipeDuct.Value = 0.0;
			list = null;
			t16Lines = null;
			// Both lists are filled here by reference, split into normal and T16 center lines.
			GetRouteCenterLineWithT16(ref list, ref t16Lines);
			double normalLength = 0.0;
			double t16Length = 0.0;
			foreach (Line line in list)
			{
				normalLength += line.Length();
			}
			foreach (Line line2 in t16Lines)
			{
				t16Length += line2.Length();
			}
			List<AggregateData> results = new List<AggregateData>();
			if (!ValleLia.Math.Calc.IsNearZero(normalLength))
			{
				double value = (Size.Value2 * normalLength + Size.Value1 * normalLength) * 2.0;
				commonAggregateDataPipeDuct.Value = value;
				if (!arg.IsProperty)
				{
					// The thickness text is set only when the arg is not a property query. In that
					// case the T16 entry copied below carries this text until it is overwritten.
					commonAggregateDataPipeDuct.Size = GetDuctThickness().ToString() + "mm";
				}
			}
			if (!ValleLia.Math.Calc.IsNearZero(t16Length))
			{
				AggregateDataPipeDuct aggregateDataPipeDuct2 = new AggregateDataPipeDuct();
				// Copied after the common entry's value and size are set, so the T16 entry starts
				// from those and then replaces the value.
				aggregateDataPipeDuct2.Copy(commonAggregateDataPipeDuct);
				double value2 = (Size.Value2 * t16Length + Size.Value1 * t16Length) * 2.0;
				aggregateDataPipeDuct2.Value = value2;
				if (!arg.IsProperty)
				{
					aggregateDataPipeDuct2.Size = GetDuctThicknessT16().ToString() + "mm";
				}
				// The T16 entry is added before the common one. The common entry is added in all
				// cases, even with a value of 0.
				results.Add(aggregateDataPipeDuct2);
			}
			results.Add(commonAggregateDataPipeDuct);
			return results.ToArray();
		}

		/// <summary>
		/// Applies the T16 hatch settings to the primitive unless the duct runs along the viewing
		/// axis. That axis is the Z vector mapped back through the surface's reverse matrix and
		/// normalized. If any chained item's vector is parallel to it, the method returns without
		/// hatching.
		/// </summary>
		private void SetT16HatchDuct(Primitive prim, IDrawingSurface drawingSurface)
		{
			Point point = Point.ZVector;
			point.op_MultiplicationAssignment(drawingSurface.TransformReverseMatrix);
			point = point.UnitVector();
			using (Dictionary<short, ChainedItem>.ValueCollection.Enumerator enumerator = items.Dictionary.Values.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					if (enumerator.Current.Vector.IsParallel(point))
					{
						return;
					}
				}
			}
			prim.SetHatchStyle(1);
			string itemName = "StaticSettings.Facility.t16HatchPitch";
			// Pitch and width come from the drawing settings, each falling back to 1 when not set.
			prim.SetHatchPitch(DrawingSettings.GetSingle(itemName, 1f));
			string itemName2 = "StaticSettings.Facility.t16HatchhWidth";
			prim.SetHatchWidth(DrawingSettings.GetInt16(itemName2, 1));
		}

		/// <summary>
		/// Appends, index by index, a wedge entity and the chained item that meets this duct to the
		/// two lists, and returns how many pairs were added. The lists are not cleared. Only nodes
		/// that are wedge nodes and wedge parent route nodes of this duct's container node are
		/// used.
		/// </summary>
		public int GetWedgeEntities(List<ChainedItem> items, List<FacilityEntity> wedges)
		{
			int count = 0;
			ContainerNode containerNode = GetContainerNode();
			if (containerNode == null)
			{
				return 0;
			}
			for (int i = 0; i < containerNode.ParentNodeCount + containerNode.BranchNodeCount; i++)
			{
				ContainerNode node = containerNode.get_Node(i);
				if (node.IsWedgeNode() && containerNode.IsWedgeParentRouteNode(node))
				{
					// A wedge node with ID 0 has no entity of its own. The entity of its branch
					// route node is used for the item, and null goes into wedges so both lists
					// stay the same length.
					if (node.ID == 0u)
					{
						ContainerNode wedgeBranchRouteNode = node.GetWedgeBranchRouteNode();
						if (wedgeBranchRouteNode != null && wedgeBranchRouteNode.ID != 0u)
						{
							FacilityEntity facilityEntity = FindEntity(wedgeBranchRouteNode.ID) as FacilityEntity;
							if (facilityEntity != null)
							{
								wedges.Add(null);
								items.Add(facilityEntity.get_ChainedItem((short)wedgeBranchRouteNode.GetPortNo(node)));
								count++;
							}
						}
					}
					else
					{
						FacilityEntity facilityEntity2 = FindEntity(node.ID) as FacilityEntity;
						if (facilityEntity2 != null)
						{
							wedges.Add(facilityEntity2);
							DuctJoint ductJoint = facilityEntity2 as DuctJoint;
							ChainedItem item;
							// Bump hoppers supply their own bump chain item instead of the item at
							// the port facing this duct.
							if (ductJoint != null && (ductJoint.IsBumpHopper() || ductJoint.IsCubeCylinderBumpHopper()))
							{
								item = ductJoint.GetBumpChainItem();
							}
							else
							{
								item = facilityEntity2.get_ChainedItem((short)node.GetPortNo(containerNode));
							}
							items.Add(item);
							count++;
						}
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Returns the wedge entities as a flat list. When addBranchRoute is true, wedge nodes with
		/// ID 0 contribute their branch route entity. If that entity is a neck, the main entity
		/// reached on the far side of the branch route node is added as well.
		/// </summary>
		public List<FacilityEntity> GetWedgeEntities(bool addBranchRoute)
		{
			List<FacilityEntity> list = new List<FacilityEntity>();
			ContainerNode containerNode = GetContainerNode();
			if (containerNode == null)
			{
				return list;
			}
			for (int i = 0; i < containerNode.ParentNodeCount + containerNode.BranchNodeCount; i++)
			{
				ContainerNode node = containerNode.get_Node(i);
				if (node.IsWedgeNode() && containerNode.IsWedgeParentRouteNode(node))
				{
					if (node.ID != 0u)
					{
						FacilityEntity facilityEntity2 = FindEntity(node.ID) as FacilityEntity;
						if (facilityEntity2 != null)
						{
							list.Add(facilityEntity2);
						}
					}
					else if (addBranchRoute)
					{
						ContainerNode wedgeBranchRouteNode = node.GetWedgeBranchRouteNode();
						if (wedgeBranchRouteNode != null && wedgeBranchRouteNode.ID != 0u)
						{
							FacilityEntity facilityEntity3 = FindEntity(wedgeBranchRouteNode.ID) as FacilityEntity;
							if (facilityEntity3 != null)
							{
								list.Add(facilityEntity3);
								if (facilityEntity3.IsNeck())
								{
									ContainerNode nodeToBranchingNodeOfOtherNodeSide = wedgeBranchRouteNode.GetNodeToBranchingNodeOfOtherNodeSide(node);
									if (nodeToBranchingNodeOfOtherNodeSide != null)
									{
										FacilityEntity facilityEntity4 = FindEntity(nodeToBranchingNodeOfOtherNodeSide.GetMainNode().ID) as FacilityEntity;
										if (facilityEntity4 != null)
										{
											list.Add(facilityEntity4);
										}
									}
								}
							}
						}
					}
				}
			}
			return list;
		}

		/// <summary>
		/// Like the list-filling GetWedgeEntities, but only wedge nodes with ID 0 count: their
		/// branch route entity and its chained item at the port toward the wedge are appended.
		/// Returns the number of pairs added.
		/// </summary>
		public int GetWedgeRouteEntities(List<ChainedItem> items, List<FacilityEntity> routes)
		{
			int count = 0;
			ContainerNode containerNode = GetContainerNode();
			if (containerNode == null)
			{
				return 0;
			}
			for (int i = 0; i < containerNode.ParentNodeCount + containerNode.BranchNodeCount; i++)
			{
				ContainerNode node = containerNode.get_Node(i);
				if (node.IsWedgeNode() && containerNode.IsWedgeParentRouteNode(node))
				{
					if (node.ID == 0u)
					{
						ContainerNode wedgeBranchRouteNode = node.GetWedgeBranchRouteNode();
						if (wedgeBranchRouteNode != null && wedgeBranchRouteNode.ID != 0u)
						{
							FacilityEntity facilityEntity = FindEntity(wedgeBranchRouteNode.ID) as FacilityEntity;
							if (facilityEntity != null)
							{
								routes.Add(facilityEntity);
								items.Add(facilityEntity.get_ChainedItem((short)wedgeBranchRouteNode.GetPortNo(node)));
								count++;
							}
						}
					}
				}
			}
			return count;
		}

		/// <summary>
		/// Picks the zone that covers the greatest length of the duct between StartPoint and
		/// EndPoint, and returns its color. It returns false, leaving both ref arguments unchanged,
		/// when no zone lines are found.
		/// </summary>
		public bool GetNeckZone(string categoryName, ref string zoneName, ref System.Drawing.Color color)
		{
			ZoneLines zoneInnerLines = GetZoneInnerLines(StartPoint, EndPoint, true);
			Dictionary<string, double> dictionary = new Dictionary<string, double>();
			Dictionary<string, System.Drawing.Color> dictionary2 = new Dictionary<string, System.Drawing.Color>();
			foreach (ZoneLine zoneLine in zoneInnerLines)
			{
				if (dictionary.ContainsKey(zoneLine.ZoneName))
				{
					// Spans of the same zone are summed. The color of the first line seen for a
					// zone is kept.
					double lineSpan = zoneLine.DistanceE - zoneLine.DistanceS;
					double zoneTotal = dictionary[zoneLine.ZoneName] + lineSpan;
					dictionary[zoneLine.ZoneName] = zoneTotal;
				}
				else
				{
					dictionary[zoneLine.ZoneName] = zoneLine.DistanceE - zoneLine.DistanceS;
					dictionary2[zoneLine.ZoneName] = zoneLine.Color;
				}
			}
			if (dictionary.Count == 0)
			{
				return false;
			}
			List<string> list = new List<string>(dictionary.Keys);
			if (1 < list.Count)
			{
				ZoneCategory obj = base.Database.ZoneSettingWithExternal[categoryName];
				if (obj != null)
				{
					// With several zones, the names are ordered by the category's list of names in
					// use, so that order decides ties.
					list.Sort(new ValleLia.Tools.StringListComparer(obj.GetUsingNames()));
				}
			}
			double longest = 0.0;
			zoneName = list[0];
			foreach (string text in list)
			{
				double dimNet = dictionary[text];
				// A zone replaces the current pick only if it is longer by more than 0.001. For
				// example, A = 1000 and B = 1000.0005 keep A. If no span exceeds 0.001, the first
				// name in the sorted list is returned.
				if (dimNet > longest + 0.001)
				{
					longest = dimNet;
					zoneName = text;
				}
			}
			System.Drawing.Color color2 = dictionary2[zoneName];
			color = color2;
			return true;
		}

		public bool GetNeckZone(ref string zoneName, ref System.Drawing.Color color)
		{
			// Uses the zone category of the current check mode setting.
			bool result = GetNeckZone(this.CheckModeSetting.GetZoneCategory(), ref zoneName, ref color);
			return result;
		}

		/// <summary>
		/// Returns the two end points of the duct itself. At a port whose node movement is a chip,
		/// the node's OrignPoint is used instead of the chained item's point.
		/// </summary>
		public PointArray GetOwnRectDuctCenterLine()
		{
			if (get_ChainedItem(1) != null && get_ChainedItem(2) != null)
			{
				ContainerNode containerNode = GetContainerNode();
				if (containerNode == null)
				{
					return new PointArray();
				}
				ContainerNode portNode = GetPortNode(1, containerNode);
				ContainerNode portNode2 = GetPortNode(2, containerNode);
				PointArray pointArray = new PointArray();
				if (portNode != null && portNode.Movement.IsChip())
				{
					Point point = portNode.Movement.OrignPoint;
					pointArray.Add(point);
				}
				else
				{
					ref Point point2 = ref get_ChainedItem(1).Point;
					pointArray.Add(point2);
				}
				if (portNode2 != null && portNode2.Movement.IsChip())
				{
					Point point = portNode2.Movement.OrignPoint;
					pointArray.Add(point);
				}
				else
				{
					ref Point point2 = ref get_ChainedItem(2).Point;
					pointArray.Add(point2);
				}
				return pointArray;
			}
			return new PointArray();
		}

		/// <summary>
		/// For a rectangular duct, first looks from the port 1 node for an S-curve, S-curve2 or
		/// DodgeBeam and returns that fitting's center-line points. Otherwise, or for other ducts,
		/// it uses the general start segment. An empty array is returned when a rectangular duct
		/// has no port 1 node.
		/// </summary>
		public PointArray GetRectDuctCenterLinesForS()
		{
			ContainerNode containerNode = GetContainerNode();
			if (containerNode != null && get_ChainedItem(1) != null && get_ChainedItem(2) != null)
			{
				if (IsRectDuct())
				{
					ContainerNode portNode = GetPortNode(1, containerNode);
					if (portNode == null)
					{
						return new PointArray();
					}
					ContainerNode containerNode2 = null;
					if (FindNextSCurveOrSCurve2OrDodgeBeam(containerNode, portNode, ref containerNode2))
					{
						return GetAggregateCenterLinesPointsForNextScurveScurve2DodgeBeam(containerNode2);
					}
				}
				return GetRectDuctCenterLinesForGeneralS();
			}
			return new PointArray();
		}

		/// <summary>
		/// Mirrors GetRectDuctCenterLinesForS at port 2, falling back to the general end segment.
		/// </summary>
		public PointArray GetRectDuctCenterLinesForE()
		{
			ContainerNode containerNode = GetContainerNode();
			if (containerNode != null && get_ChainedItem(1) != null && get_ChainedItem(2) != null)
			{
				if (IsRectDuct())
				{
					ContainerNode portNode = GetPortNode(2, containerNode);
					if (portNode == null)
					{
						return new PointArray();
					}
					ContainerNode containerNode2 = null;
					if (FindNextSCurveOrSCurve2OrDodgeBeam(containerNode, portNode, ref containerNode2))
					{
						return GetAggregateCenterLinesPointsForNextScurveScurve2DodgeBeam(containerNode2);
					}
				}
				return GetRectDuctCenterLinesForGeneralE();
			}
			return new PointArray();
		}

		/// <summary>
		/// Builds a segment on the duct axis, the line through item 1's point along Vector. The
		/// start is item 1's point projected onto that axis (the point itself). The end is the
		/// route center-line point at port 1, projected onto the axis.
		/// </summary>
		public PointArray GetRectDuctCenterLinesForGeneralS()
		{
			ContainerNode containerNode = GetContainerNode();
			if (containerNode != null && get_ChainedItem(1) != null && get_ChainedItem(2) != null)
			{
				Point vector = Vector;
				Point point = get_ChainedItem(1).Point + vector;
				ref Point point2 = ref get_ChainedItem(1).Point;
				Point start;
				ValleLia.Math.Line line = new ValleLia.Math.Line(point2, point);
				ref Point point3 = ref get_ChainedItem(1).Point;
				start = line.Project(point3);
				ref Point point4 = ref get_ChainedItem(1).Point;
				Point routeCenterLinePoint = GetRouteCenterLinePoint(point4, containerNode, GetPortNode(1, containerNode));
				Point end = line.Project(routeCenterLinePoint);
				PointArray pointArray = new PointArray();
				pointArray.Add(start);
				pointArray.Add(end);
				return pointArray;
			}
			return new PointArray();
		}

		/// <summary>
		/// Uses the same axis anchored at item 1's point as the start method. The start is item 2's
		/// point projected onto it, and the end is the projected route center-line point at port 2,
		/// so both segments lie on one line.
		/// </summary>
		public PointArray GetRectDuctCenterLinesForGeneralE()
		{
			ContainerNode containerNode = GetContainerNode();
			if (containerNode != null && get_ChainedItem(1) != null && get_ChainedItem(2) != null)
			{
				Point vector = Vector;
				Point point = get_ChainedItem(1).Point + vector;
				ref Point point2 = ref get_ChainedItem(1).Point;
				Point start;
				ValleLia.Math.Line line = new ValleLia.Math.Line(point2, point);
				ref Point point3 = ref get_ChainedItem(2).Point;
				start = line.Project(point3);
				ref Point point4 = ref get_ChainedItem(2).Point;
				Point routeCenterLinePoint = GetRouteCenterLinePoint(point4, containerNode, GetPortNode(2, containerNode));
				Point end = line.Project(routeCenterLinePoint);
				PointArray pointArray = new PointArray();
				pointArray.Add(start);
				pointArray.Add(end);
				return pointArray;
			}
			return new PointArray();
		}

		/// <summary>
		/// Finds which port of the found fitting faces this duct, then asks that DuctJoint or
		/// DodgeBeam for its center-line points toward its center. A port matches if its node is
		/// this duct or a chip node whose far side leads to this duct. Port 1 is tested first. The
		/// result is empty if neither port matches or the entity is neither type.
		/// </summary>
		public override PointArray GetAggregateCenterLinesPointsForNextScurveScurve2DodgeBeam(ContainerNode findeNode)
		{
			if (findeNode == null)
			{
				return new PointArray();
			}
			ContainerNode portNode = GetPortNode(1, findeNode);
			ContainerNode portNode2 = GetPortNode(2, findeNode);
			int portNo;
			if (portNode != null && (portNode.ID == ID || (portNode.Movement.IsChip() && portNode.GetNodeToBranchingNodeOfOtherNodeSide(findeNode).ID == ID)))
			{
				portNo = 1;
			}
			else if (portNode2 != null && (portNode2.ID == ID || (portNode2.Movement.IsChip() && portNode2.GetNodeToBranchingNodeOfOtherNodeSide(findeNode).ID == ID)))
			{
				portNo = 2;
			}
			else
			{
				return new PointArray();
			}
			DuctJoint ductJoint = FindEntity(findeNode.ID) as DuctJoint;
			if (ductJoint != null)
			{
				return ductJoint.GetCenterLinesPointsForSCurveAndSCurve2ToCenter(portNo);
			}
			DodgeBeam dodgeBeam = FindEntity(findeNode.ID) as DodgeBeam;
			if (dodgeBeam != null)
			{
				return dodgeBeam.GetCenterLinesPointsToCenterPoint(portNo);
			}
			return new PointArray();
		}

		/// <summary>
		/// Returns the stored slope text, or an empty string when the property is not set.
		/// </summary>
		public string GetInputSlope()
		{
			string inputValue = "";
			return GetPropertyValue("入力勾配値", inputValue);
		}

		/// <summary>
		/// Stores a slope given as "a/b". Text equal to the stored value is ignored. Otherwise
		/// Backup runs before any change, even when the result clears the property.
		/// </summary>
		public void SetInputSlope(string strSlope)
		{
			string inputSlope = GetInputSlope();
			if (!string.IsNullOrEmpty(inputSlope) && inputSlope == strSlope)
			{
				return;
			}
			Backup();
			double slope = 0.0;
			if (!string.IsNullOrEmpty(strSlope))
			{
				// For example, "1/100" gives slashIndex 1 and count 2, and its length of 5 exceeds
				// 2. So value = 1 and divisor = 100. Inputs like "/100" or "1/" fail these checks.
				int slashIndex = strSlope.IndexOf("/");
				if (0 < slashIndex)
				{
					int count = slashIndex + 1;
					if (strSlope.Length > count)
					{
						double value = System.Math.Abs(StringConvert.ToDouble(strSlope.Substring(0, slashIndex)));
						double divisor = System.Math.Abs(StringConvert.ToDouble(strSlope.Substring(count, strSlope.Length - slashIndex - 1)));
						// Only an "a/b" form with a positive
						// denominator is stored, rewritten with absolute values. For example,
						// "-2/100" becomes "2/100". Any other input gives slope = 0 and clears the
						// property.
						if (0.0 < divisor)
						{
							strSlope = value.ToString() + "/" + divisor.ToString();
							slope = StringConvert.Calculate(strSlope);
						}
					}
				}
			}
			// Empty or unparsable text, or a slope that evaluates to near zero, removes the
			// property instead of storing it.
			if (ValleLia.Math.Calc.IsNearZero(slope))
			{
				ResetPropertyValue("入力勾配値");
				return;
			}
			SetPropertyValue("入力勾配値", strSlope);
		}

		public bool HaveInputSlope()
		{
			return ContainsProperty("入力勾配値");
		}

		/// <summary>
		/// Backup runs only when there is a value to remove.
		/// </summary>
		public void ClearInputSlope()
		{
			if (HaveInputSlope())
			{
				Backup();
				ResetPropertyValue("入力勾配値");
			}
		}

		/// <summary>
		/// Compares the stored slope with the unrounded current slope. It is false when there is no
		/// input slope or the duct is not sloped.
		/// </summary>
		public bool IsEqualSlopeForInputSlope()
		{
			if (HaveInputSlope() && IsSlopeRoute())
			{
				double inputSlope = StringConvert.Calculate(GetInputSlope());
				double currentSlope = StringConvert.Calculate(GetSlope(false));
				return ValleLia.Math.Calc.IsNearZero(inputSlope - currentSlope);
			}
			return false;
		}

		/// <summary>
		/// True when both ends exist, their Z values differ and the route is not vertical.
		/// </summary>
		private bool IsSlopeRoute()
		{
			return get_ChainedItem(1) != null && get_ChainedItem(2) != null && !ValleLia.Math.Calc.IsNearValue(get_ChainedItem(2).Point.Z, get_ChainedItem(1).Point.Z) && !IsVerticalRoute();
		}

		/// <summary>
		/// Returns "" for vertical routes, "0" for level ones, and otherwise "1/r" with r being the
		/// plan length divided by the rise from item 1 to item 2. For example, ends 1000 apart in
		/// plan with item 2 lying 10 lower give r = -100 and "1/100". The branches below write the
		/// magnitude of r. When isRound is true, r is rounded to one decimal first.
		/// </summary>
		private string GetSlope(bool isRound)
		{
			string text = "";
			if (IsVerticalRoute())
			{
				return text;
			}
			text = "0";
			if (IsSlopeRoute())
			{
				Purpose purpose = FindEntity(PurposeID) as Purpose;
				bool isFlowReverse = false;
				if (purpose != null)
				{
					isFlowReverse = purpose.IsFlowReverse();
				}
				double planLength = get_ChainedItem(1).Point.DistanceXY(get_ChainedItem(2).Point);
				double ratio = planLength / (get_ChainedItem(2).Point.Z - get_ChainedItem(1).Point.Z);
				if (isRound)
				{
					ratio = ValleLia.Math.Calc.Round(ratio, 1);
				}
				if (isFlowReverse)
				{
					if (ratio < 0.0)
					{
						text = "1/" + System.Math.Abs(ratio).ToString();
					}
					else
					{
						text = "1/" + ratio.ToString();
					}
				}
				else if (0.0 < ratio)
				{
					text = "1/" + ratio.ToString();
				}
				else
				{
					text = "1/" + System.Math.Abs(ratio).ToString();
				}
			}
			return text;
		}

		/// <summary>
		/// Starting from nodeNext, which is reached from node, steps across non-route, non-main
		/// nodes to the node on their other side. It stops at a null or route node, or at a node
		/// with ID 0. It then reports whether the node reached is a DodgeBeam or an
		/// S-curve/S-curve2 joint, setting findeNode to it or to null.
		/// </summary>
		private bool FindNextSCurveOrSCurve2OrDodgeBeam(ContainerNode node, ContainerNode nodeNext, ref ContainerNode findeNode)
		{
			ContainerNode containerNode;
			if (nodeNext.ID != 0u)
			{
				while (!nodeNext.Movement.IsRoute() && !nodeNext.IsMainNode())
				{
					containerNode = nodeNext.GetNodeToBranchingNodeOfOtherNodeSide(node);
					if (containerNode == null || containerNode.Movement.IsRoute())
					{
						break;
					}
					node = nodeNext;
					nodeNext = containerNode;
					if (containerNode.ID == 0u)
					{
						break;
					}
				}
			}
			if (FindEntity(nodeNext.ID) is DodgeBeam)
			{
				findeNode = nodeNext;
				return true;
			}
			DuctJoint ductJoint = FindEntity(nodeNext.ID) as DuctJoint;
			if (ductJoint != null && (ductJoint.IsScurve() || ductJoint.IsScurve2()))
			{
				findeNode = nodeNext;
				return true;
			}
			findeNode = null;
			return false;
		}


		/// <summary>
		/// False in zone check mode. In floor check mode it is false for shafts only, and it is
		/// true in all other modes.
		/// </summary>
		public override bool EnableSetCheckModeColor
		{
			get
			{
				if (this.CheckModeSetting.IsZoneCheckMode())
				{
					return false;
				}
				return !this.CheckModeSetting.IsFloorCheckMode() || !this.IsShaft;
			}
		}

		public override bool EnablePropertyInsulation
		{
			get
			{
				return !this.IsRectCardboardDuct();
			}
		}

		/// <summary>
		/// Neck is tested before cardboard duct, so a neck is always grouped as "Neck".
		/// </summary>
		public override string AggregateGroupKey
		{
			get
			{
				if (this.IsNeck())
				{
					return "Neck";
				}
				if (this.IsRectCardboardDuct())
				{
					return "CardboardDuct";
				}
				return "Duct";
			}
		}

		public override string AggregateModelNumber
		{
			get
			{
				return "";
			}
		}

		public override string AggregateItem
		{
			get
			{
				if (this.IsNeck())
				{
					return base.GetPartsIDLanguageTranslateText("Facility.ShortPipe.ShortPipe");
				}
				if (this.IsRectCardboardDuct())
				{
					return this.PartsName;
				}
				return base.get_PartsSystemData("材料名");
			}
		}

		/// <summary>
		/// For a neck, the result is the formatted size joined to the rounded real length, for
		/// example a length of 1234.4 giving "…×1234L". Other cases give the formatted size, a
		/// placeholder for unfixed sizes, or the thickness in mm.
		/// </summary>
		public override string AggregateSize
		{
			get
			{
				if (this.IsNeck())
				{
					return this.FormatedSize + "×" + ValleLia.Math.Calc.Round(this.LengthRealLines).ToString() + "L";
				}
				if (this.IsRectCardboardDuct())
				{
					return this.FormatedSize;
				}
				if (this.UnfixedSize)
				{
					return "[サイズ未定]";
				}
				return this.GetDuctThickness().ToString() + "mm";
			}
		}

		public override string FabricateDuctUnitSizeText
		{
			get
			{
				string text = null;
				string heightText = null;
				// Both parameters must be present; otherwise the text is empty.
				if (this.GetParameter("Duct_W", ref text) && this.GetParameter("Duct_H", ref heightText))
				{
					return text + "W×" + heightText + "H";
				}
				return "";
			}
		}

		/// <summary>
		/// For custom sizes, the weight is (2H + 2W) / MaxPaperMarkSize times the weight for the
		/// duct's thickness, using the custom default weight as the fallback. For example, W = 500
		/// and H = 300 give 1600 / MaxPaperMarkSize × weight. A null Size gives 0. Other parts use
		/// the weight settings with the unit weight property as the fallback.
		/// </summary>
		public override double UnitWeight
		{
			get
			{
				if (ValleLia.Tools.WeightSettings.EnabledCustomSize(PartsID.FullID))
				{
					if (this.Size == null)
					{
						return 0.0;
					}
					double ductThickness = this.GetDuctThickness();
					double defaultWeight = ValleLia.Application.CustomSizeDefaultWeightSettings.GetDuctWeight(this.PartsID.FolderFullID, ductThickness, 0.0);
					double ductWeight = ValleLia.Application.WeightSettings.GetDuctWeight(this.PartsID.FolderFullID, ductThickness, defaultWeight);
					double twoWidths = this.Size.W * 2.0;
					return (this.Size.H * 2.0 + twoWidths) / MaxPaperMarkSize * ductWeight;
				}
				else
				{
					double propertyWeight = StringConvert.ToDouble(this.GetPropertyValue("単位重量"));
					return ValleLia.Application.WeightSettings.GetDuctWeight(this.PartsID.FullID, -1.0, propertyWeight);
				}
			}
		}

		/// <summary>
		/// Refines the base flag only when it is RemakeUnconditional. Width and height parameters
		/// ask for a size remake, the listed height parameters ask for a point remake, and any
		/// other name keeps the base flag.
		/// </summary>
		public override ContainerNode.WorkFlag GetContainerNodeWorkFlag(string name)
		{
			ContainerNode.WorkFlag containerNodeWorkFlag = base.GetContainerNodeWorkFlag(name);
			if (containerNodeWorkFlag != ContainerNode.WorkFlag.RemakeUnconditional)
			{
				return containerNodeWorkFlag;
			}
			if (name == "Duct_W" || name == "Duct_H")
			{
				containerNodeWorkFlag = ContainerNode.WorkFlag.RemakeSize;
			}
			else
			{
				if (name == "BottomHeight" || name == "TopHeight" || name == "TopHeightWithInsulation" || name == "BottomHeightWithInsulation" || name == "Height1" || name == "Height2" || name == "TopHeight1" || name == "TopHeight2" || name == "BottomHeight1" || name == "BottomHeight2" || name == "TopHeight1WithInsulation" || name == "TopHeight2WithInsulation" || name == "BottomHeight1WithInsulation" || name == "BottomHeight2WithInsulation" || name == "Height1_Flow" || name == "Height2_Flow" || name == "TopHeight1_Flow" || name == "TopHeight2_Flow" || name == "BottomHeight1_Flow" || name == "BottomHeight2_Flow" || name == "TopHeight1WithInsulation_Flow" || name == "TopHeight2WithInsulation_Flow" || name == "BottomHeight1WithInsulation_Flow" || name == "BottomHeight2WithInsulation_Flow")
				{
					containerNodeWorkFlag = ContainerNode.WorkFlag.RemakePoint;
				}
			}
			return containerNodeWorkFlag;
		}

		/// <summary>
		/// Ducts always report themselves as routes.
		/// </summary>
		public override bool IsRoute()
		{
			return true;
		}
	}
}
