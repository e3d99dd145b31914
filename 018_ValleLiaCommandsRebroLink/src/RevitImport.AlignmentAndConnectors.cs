/*
 * Converts imported Revit data into facility entities and fixes how they are placed. When a mapped
 * part replaces an imported one, the part is turned to one of four quarter turns about its normal
 * and then shifted so its aligned faces meet the old bounding box. Machine foundations are built
 * from a cube primitive. A helper filters which container nodes sit on a purpose layer. Connector
 * order is flipped for elements whose mapped purpose has reverse flow: SetReverseConnectorElements
 * records the flags and then calls ReverseConnectorElements. Refrigerant pipe sizes come from
 * parameter mappings, with the connector sizes used when no mapping applies.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using ValleLia.Databases;
using ValleLia.Entities;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Tools;
using RebroLinkForRevit.Documents;
using RebroLinkForRevit.Elements;
using RebroLinkForRevit.Geometries;
using TextAlignment = ValleLia.Drawing.Text.Alignment;

namespace ValleLia.Commands.RebroLink
{
	public partial class RevitImport : FacilityCommand
	{
		/// <summary>
		/// Returns the field itself, so changes made by callers are seen by this command.
		/// </summary>
		public Dictionary<string, Purpose> PurposeDictionary => purposeDictionary;

		public Dictionary<string, PartsSubSet> SubsetDictionary => subsetDictionary;

		/// <summary>
		/// Fits the new entity to the old one and returns the new bounding box after the same turn
		/// and shift. It turns the entity before it moves it, because the move offsets are measured
		/// from the turned box. When chained items can't tell the quarter turns apart, the one
		/// whose box best matches the old width and height wins.
		/// </summary>
		private Box ReplacementMappingMachine_ReviseNewEntityAlignmentAndRotate(UserPart oldEntity, TagRevitPartsBoundingInfo oldEntityBoundingInfo, Box oldEntityBoundingBox, FacilityEntity newEntity, TagRebroPartsBoundingInfo newEntityBoundingInfo, [MarshalAs(UnmanagedType.U1)] bool isNotCheckOfChainedItems, [MarshalAs(UnmanagedType.U1)] bool reviseAngle, [MarshalAs(UnmanagedType.U1)] bool revisePoint)
		{
			Box box = newEntityBoundingInfo.BoundingBox;
			Point median = box.Median;
			if (reviseAngle)
			{
				// Index i is a turn of i × 90 degrees about the new entity's normal, so index 0
				// means no turn.
				Matrix[] rotations = new Matrix[4];
				for (int i = 0; i < rotations.Length; i++)
				{
					rotations[i] = Matrix.RotationV(((PartsEntity)newEntity).Normal, i * 90.0);
				}
				double[] scores = new double[4];
				bool isScoredByChainedItems = false;
				// Chained-item scoring runs only when the caller allows it and both entities have
				// chained items.
				if (!isNotCheckOfChainedItems && ((FacilityEntity)oldEntity).ChainedItems != null && ((FacilityEntity)oldEntity).ChainedItems.Count > 0 && newEntity.ChainedItems != null && newEntity.ChainedItems.Count > 0)
				{
					// Old chained items are grouped by their Vector, so each direction is scored
					// once, however many items point that way.
					Dictionary<Point, ChainedItems> oldItemsByVector = new Dictionary<Point, ChainedItems>();
					if (((FacilityEntity)oldEntity).ChainedItems != null && ((FacilityEntity)oldEntity).ChainedItems.Count > 0)
					{
						foreach (ChainedItem oldItem in ((FacilityEntity)oldEntity).ChainedItems.Values)
						{
							if (!oldItemsByVector.TryGetValue(oldItem.Vector, out ChainedItems groupedItems))
							{
								groupedItems = new ChainedItems();
								oldItemsByVector[oldItem.Vector] = groupedItems;
							}
							groupedItems.Add(oldItem);
						}
					}
					for (int j = 0; j < 4; j++)
					{
						Dictionary<Point, ChainedItems> newItemsByVector = new Dictionary<Point, ChainedItems>();
						if (newEntity.ChainedItems != null && newEntity.ChainedItems.Count > 0)
						{
							foreach (ChainedItem newItem in newEntity.ChainedItems.Values)
							{
								// Each item is cloned before it is turned about the box median,
								// which leaves the new entity's real chained items as they were.
								ChainedItem chainedItem = newItem.Clone();
								chainedItem.Move(-median);
								chainedItem.Rotate(rotations[j]);
								chainedItem.Move(median);
								if (!newItemsByVector.TryGetValue(chainedItem.Vector, out ChainedItems rotatedItems))
								{
									rotatedItems = new ChainedItems();
									newItemsByVector[chainedItem.Vector] = rotatedItems;
								}
								rotatedItems.Add(chainedItem);
							}
						}
						double score = 0.0;
						foreach (Point newVector in newItemsByVector.Keys)
						{
							ChainedItems matchedItems = null;
							foreach (Point oldVector in oldItemsByVector.Keys)
							{
								// IsNear is used instead of exact equality, so directions that
								// differ only by rounding after the turn still match.
								if (newVector.IsNear(oldVector))
								{
									matchedItems = oldItemsByVector[oldVector];
									break;
								}
							}
							if (matchedItems != null)
							{
								ChainedItems currentItems = newItemsByVector[newVector];
								double minCount = System.Math.Min(currentItems.Count, matchedItems.Count);
								double maxCount = System.Math.Max(currentItems.Count, matchedItems.Count);
								// The ratio rewards matching counts and the log term gives weight
								// to larger groups. Example: 2 new and 4 old items give
								// (log10(4)+1)×10×(2/4) = 1.602×10×0.5 ≈ 8.01.
								score = (System.Math.Log10(maxCount) + 1.0) * 10.0 * (minCount / maxCount) + score;
							}
						}
						scores[j] = score;
					}
					// Adds up the absolute differences between neighbouring scores, with index 0
					// compared to index 3.
					double variation = 0.0;
					for (int k = 0; k < 4; k++)
					{
						int previous = ((k - 1 >= 0) ? (k - 1) : 3);
						variation = System.Math.Abs(scores[k] - scores[previous]) + variation;
					}
					// A near-zero total means all four turns scored the same, so chained items
					// give no answer and the box fit below is used.
					isScoredByChainedItems = !Calc.IsNearZero(variation);
				}
				if (!isScoredByChainedItems)
				{
					for (int l = 0; l < 4; l++)
					{
						Box rotatedBox = box;
						rotatedBox.Move(-median);
						rotatedBox.Rotate(rotations[l]);
						rotatedBox.Move(median);
						Point xVector = oldEntityBoundingBox.Vector;
						double width = oldEntityBoundingBox.Width;
						Point negativeXVector = -xVector;
						Rectangle xMinRectangle = rotatedBox.GetRectangle(negativeXVector);
						Rectangle xMaxRectangle = rotatedBox.GetRectangle(xVector);
						// The rotated width is measured along the old box's own X axis, as
						// Point.Valvavan of the gap between the centres of the two opposite faces
						// and that axis.
						double rotatedWidth = System.Math.Abs(Point.Valvavan(xMaxRectangle.Center - xMinRectangle.Center, xVector));
						Point yVector = oldEntityBoundingBox.YVector;
						double height = oldEntityBoundingBox.Height;
						Point negativeYVector = -yVector;
						Rectangle yMinRectangle = rotatedBox.GetRectangle(negativeYVector);
						Rectangle yMaxRectangle = rotatedBox.GetRectangle(yVector);
						double rotatedHeight = System.Math.Abs(Point.Valvavan(yMaxRectangle.Center - yMinRectangle.Center, yVector));
						// The score is minus the total size mismatch, so a perfect fit scores 0.
						// Example: old 100×50; a turn that gives 50×100 scores −100, while no turn
						// scores 0.
						scores[l] = -(System.Math.Abs(rotatedHeight - height) + System.Math.Abs(rotatedWidth - width));
					}
				}
				List<int> bestIndices = new List<int>();
				double bestScore = 0.0;
				for (int m = 0; m < 4; m++)
				{
					// The first index always seeds the best list. A later score replaces it only
					// when it is more than 0.001 higher, and near-equal scores are added as ties.
					if (bestIndices.Count != 0)
					{
						double score = scores[m];
						if (!(bestScore < score - 0.001))
						{
							if (Calc.IsNearValue(bestScore, score))
							{
								bestIndices.Add(m);
							}
							continue;
						}
					}
					bestScore = scores[m];
					bestIndices.Clear();
					bestIndices.Add(m);
				}
				int rotationIndex = bestIndices[0];
				// Ties are broken by alignment only when both the old and the new info have at
				// least one axis that isn't Center.
				if (bestIndices.Count >= 2 && (oldEntityBoundingInfo.XAlignment != TextAlignment.Center || oldEntityBoundingInfo.YAlignment != TextAlignment.Center) && (newEntityBoundingInfo.XAlignment != TextAlignment.Center || newEntityBoundingInfo.YAlignment != TextAlignment.Center))
				{
					// Right or Left sets X to ±1 and Top or Bottom sets Y to ±1. Center leaves the
					// part at 0. The vector is normalized and carried into the old box's plane.
					Point oldDirection = Point.Empty;
					switch (oldEntityBoundingInfo.XAlignment)
					{
					case TextAlignment.Right:
						oldDirection.X = 1.0;
						break;
					case TextAlignment.Left:
						oldDirection.X = -1.0;
						break;
					}
					switch (oldEntityBoundingInfo.YAlignment)
					{
					case TextAlignment.Top:
						oldDirection.Y = 1.0;
						break;
					case TextAlignment.Bottom:
						oldDirection.Y = -1.0;
						break;
					}
					oldDirection.Normalize();
					Matrix oldPlane = Matrix.FromPlane(oldEntityBoundingBox.Normal, oldEntityBoundingBox.Vector);
					oldDirection *= oldPlane;
					Point newDirection = Point.Empty;
					if (newEntityBoundingInfo.XAlignment == TextAlignment.Right)
					{
						newDirection.X = 1.0;
					}
					else if (newEntityBoundingInfo.XAlignment == TextAlignment.Left)
					{
						newDirection.X = -1.0;
					}
					if (newEntityBoundingInfo.YAlignment == TextAlignment.Top)
					{
						newDirection.Y = 1.0;
					}
					else if (newEntityBoundingInfo.YAlignment == TextAlignment.Bottom)
					{
						newDirection.Y = -1.0;
					}
					newDirection.Normalize();
					Matrix newPlane = Matrix.FromPlane(box.Normal, box.Vector);
					newDirection *= newPlane;
					int nearestIndex = -1;
					double nearestDistance = 0.0;
					// Picks the tied turn that brings the new alignment direction closest to the
					// old one. The first one found wins when distances are equal.
					foreach (int index in bestIndices)
					{
						Point rotatedDirection = newDirection;
						rotatedDirection *= rotations[index];
						double distance = oldDirection.Distance(rotatedDirection);
						if (nearestIndex == -1 || distance < nearestDistance)
						{
							nearestIndex = index;
							nearestDistance = distance;
						}
					}
					rotationIndex = nearestIndex;
				}
				RotateArg rotateArg = new RotateArg();
				// With revisePoint the entity turns about the box median, so the later face
				// offsets stay in line. Otherwise it turns about its own base point.
				if (revisePoint)
				{
					rotateArg.BasePoint = median;
				}
				else
				{
					rotateArg.BasePoint = ((PartsEntity)newEntity).BasePoint;
				}
				rotateArg.RotateMatrix = rotations[rotationIndex];
				// The box is turned about the same base point as the entity, so the box that is
				// returned stays in step with it.
				box.Move(-rotateArg.BasePoint);
				newEntity.Rotate(rotateArg);
				box.Rotate(rotateArg.RotateMatrix);
				box.Move(rotateArg.BasePoint);
			}
			if (revisePoint)
			{
				// Each old face is picked by the turned box's axes, so the offsets are taken along
				// the new entity's frame.
				Rectangle oldXRectangle = oldEntityBoundingBox.GetRectangle(box.Vector);
				Point yVector = box.YVector;
				Rectangle oldYRectangle = oldEntityBoundingBox.GetRectangle(yVector);
				Rectangle oldZRectangle = oldEntityBoundingBox.GetRectangle(box.Normal);
				Rectangle newXPlane = box.get_Plane(5);
				Rectangle newYPlane = box.get_Plane(2);
				Rectangle newZPlane = box.get_Plane(0);
				double xOffset = Point.Valvavan(oldXRectangle.Center - newXPlane.Center, box.Vector);
				Point yVector2 = box.YVector;
				double yOffset = Point.Valvavan(oldYRectangle.Center - newYPlane.Center, yVector2);
				double zOffset = Point.Valvavan(oldZRectangle.Center - newZPlane.Center, box.Normal);
				MoveArg moveArg = new MoveArg();
				moveArg.MoveVector = Point.Empty;
				// Right, Top and Z-Top use the offsets between the positive-side faces above. Left
				// and Bottom compare the negative-side faces instead. Any other alignment leaves
				// that axis where it is.
				switch (newEntityBoundingInfo.XAlignment)
				{
				case TextAlignment.Left:
					moveArg.MoveVector += ((PartsEntity)newEntity).Vector * Point.Valvavan(oldEntityBoundingBox.GetRectangle(-box.Vector).Center - box.GetRectangle(-box.Vector).Center, box.Vector);
					break;
				case TextAlignment.Right:
					moveArg.MoveVector += ((PartsEntity)newEntity).Vector * xOffset;
					break;
				}
				switch (newEntityBoundingInfo.YAlignment)
				{
				case TextAlignment.Top:
					moveArg.MoveVector += ((PartsEntity)newEntity).YVector * yOffset;
					break;
				case TextAlignment.Bottom:
					moveArg.MoveVector += ((PartsEntity)newEntity).YVector * Point.Valvavan(oldEntityBoundingBox.GetRectangle(-yVector2).Center - box.GetRectangle(-yVector2).Center, yVector2);
					break;
				}
				switch (newEntityBoundingInfo.ZAlignment)
				{
				case TextAlignment.Top:
					moveArg.MoveVector += ((PartsEntity)newEntity).Normal * zOffset;
					break;
				case TextAlignment.Bottom:
					moveArg.MoveVector += ((PartsEntity)newEntity).Normal * Point.Valvavan(oldEntityBoundingBox.GetRectangle(-box.Normal).Center - box.GetRectangle(-box.Normal).Center, box.Normal);
					break;
				}
				newEntity.Move(moveArg);
				// The box gets the same move as the entity, which keeps the returned box in line
				// with it.
				box.Move(moveArg.MoveVector);
			}
			if (reviseAngle && newEntity is Diffuser diffuser)
			{
				// Gallery diffusers get a further half turn about their normal, around the box
				// median. The returned box is not changed by this turn.
				if (diffuser.IsGallery() || diffuser.IsGallery2())
				{
					RotateArg rotateArg2 = new RotateArg();
					rotateArg2.BasePoint = box.Median;
					rotateArg2.RotateMatrix = Matrix.RotationV(((PartsEntity)diffuser).Normal, 180.0);
					((FacilityEntity)diffuser).Rotate(rotateArg2);
				}
			}
			GC.KeepAlive(this);
			return box;
		}

		/// <summary>
		/// Builds one machine foundation from the lower face and depth of the cube. It returns an
		/// empty collection when CreateEntity gives null.
		/// </summary>
		private DbEntities CreateMachineFoundation(ValleLia.Primitives.Cube cube)
		{
			DbEntities dbEntities = new DbEntities();
			MachineFoundation machineFoundation = (MachineFoundation)CreateEntity(typeof(MachineFoundation));
			if (machineFoundation == null)
			{
				GC.KeepAlive(this);
				return dbEntities;
			}
			((FacilityEntity)machineFoundation).PartsID = PartsID.GetMachineFoundationPartsID();
			machineFoundation.Normal = cube.ShapeOfLower.Normal;
			// The upper normal is set to the lower face's normal, so the top and bottom faces stay
			// parallel.
			machineFoundation.NormalOfUpper = cube.ShapeOfLower.Normal;
			machineFoundation.Vector = cube.ShapeOfLower.Vector;
			machineFoundation.BasePoint = cube.ShapeOfLower.Center;
			machineFoundation.Width = cube.ShapeOfLower.Width;
			machineFoundation.HeightSize = cube.ShapeOfLower.Height;
			machineFoundation.Thickness = cube.Depth;
			PartsAlignmentInfo partsAlignmentInfo = default(PartsAlignmentInfo);
			partsAlignmentInfo.Point = cube.ShapeOfLower.Center;
			partsAlignmentInfo.Scale = 1.0;
			partsAlignmentInfo.ReverseX = false;
			partsAlignmentInfo.Vector = cube.ShapeOfLower.Vector;
			partsAlignmentInfo.Normal = cube.ShapeOfLower.Normal;
			((PartsEntity)machineFoundation).PartsAlignmentInfo = partsAlignmentInfo;
			Box boundingBox = cube.GetBoundingBox();
			// Corner points come from edges 0 to 3 of bounding-box plane 1.
			Rectangle plane = boundingBox.get_Plane(1);
			PointArray points = new PointArray();
			for (int i = 0; i < 4; i++)
			{
				Point edge = plane.get_Edge(i);
				points.Add(edge);
			}
			machineFoundation.SetPoints(points);
			string fullType = "";
			string propertyName = "型番";
			((PartsEntity)machineFoundation).SetPropertyValue(propertyName, machineFoundation.FormatedSize, fullType, PartsDataTypes.String);
			((PartsEntity)machineFoundation).SetPropertyValue("備考", "", true);
			dbEntities.Add(machineFoundation);
			// Pen, hatch, paint and highlight flags are copied from the cube to each entity in the
			// collection.
			foreach (DbEntity value in dbEntities.Values)
			{
				Entity entity = value as Entity;
				if (entity != null)
				{
					entity.PenColor = cube.GetPenColor();
					entity.CGColor = cube.GetCGColor();
					entity.PenWidth = cube.GetPenWidth();
					entity.PenPattern = cube.GetPenPattern();
					entity.Paint = ((ValleLia.Primitives.Primitive)cube).Paint;
					entity.HatchStyle = cube.GetHatchStyle();
					entity.HatchPitch = cube.GetHatchPitch();
					entity.HatchWidth = cube.GetHatchWidth();
				}
				if (value is IPrimitiveHL_Flags hlFlags)
				{
					hlFlags.PrimitiveHL_Flags = ((ValleLia.Primitives.Primitive)cube).HL_Flags;
				}
			}
			GC.KeepAlive(this);
			return dbEntities;
		}

		/// <summary>
		/// Returns true only for a node whose entity is found and is not a machine or a sprinkler
		/// pipe. A junction node also fails unless its entity's exact type is Joint or Chamber, so
		/// subclasses fail too.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool IsUpPurposeLayer(ContainerNode node)
		{
			if (node == null)
			{
				return false;
			}
			FacilityEntity facilityEntity = FindEntity(node.ID) as FacilityEntity;
			if (facilityEntity == null)
			{
				GC.KeepAlive(this);
				return false;
			}
			if (node.Movement.IsJunction())
			{
				Type type = facilityEntity.GetType();
				if (typeof(Joint) != type && typeof(Chamber) != type)
				{
					GC.KeepAlive(this);
					return false;
				}
			}
			if (facilityEntity.IsInpreMachine())
			{
				GC.KeepAlive(this);
				return false;
			}
			if (facilityEntity.IsPipe_Sprinkler())
			{
				GC.KeepAlive(this);
				return false;
			}
			return true;
		}

		/// <summary>
		/// For each Revit element, works out its MEP system, maps that system to a Purpose and
		/// records the purpose's reverse-flow flag under the element ID. It then applies the
		/// reversal. The first flag recorded for an element is kept.
		/// </summary>
		public void SetReverseConnectorElements(ContentsItem contentsItem)
		{
			RevitCategory revitCategory = null;
			RevitMEPFamilyMapping familyMappingInfo = null;
			RevitMEPSystemMapping revitMEPSystemMapping = null;
			foreach (RevitElement element in contentsItem.Contents.Elements)
			{
				revitCategory = null;
				int categoryID = element.CategoryID;
				// Elements whose category isn't listed in the contents are skipped.
				if (!contentsItem.Contents.Categories.TryGetValue(categoryID, out revitCategory))
				{
					continue;
				}
				int systemID;
				if (typeof(RevitMEPRouteInstance).IsInstanceOfType(element))
				{
					systemID = ((RevitMEPRouteInstance)element).MEPSystemID;
				}
				else
				{
					if (!typeof(RevitMEPPartsInstance).IsInstanceOfType(element))
					{
						continue;
					}
					familyMappingInfo = null;
					// A part whose mapped folder, or the folder of its mapped parts item, is a
					// strainer is skipped before its connectors are counted.
					if (mepMappings.TryGetFamilyMappingInfo(contentsItem.Contents, (RevitMEPPartsInstance)element, ref familyMappingInfo))
					{
						PartsFolder partsFolder = partsCache.GetPartsFolder(thisDatabase, familyMappingInfo.PartsID);
						if (partsFolder == null)
						{
							PartsItem partsItem = partsCache.GetPartsItem(thisDatabase, familyMappingInfo.PartsID);
							if (partsItem != null)
							{
								partsFolder = partsItem.ParentFolder;
							}
						}
						if (partsFolder != null)
						{
							PartsID partsID = new PartsID(partsFolder.FolderFullID);
							if (partsID.IsStrainer())
							{
								continue;
							}
						}
					}
					Dictionary<int, int> connectorCounts = new Dictionary<int, int>();
					foreach (RevitConnector connector in element.Connectors)
					{
						if (connectorCounts.ContainsKey(connector.MEPSystemID))
						{
							connectorCounts[connector.MEPSystemID] = connectorCounts[connector.MEPSystemID] + 1;
						}
						else
						{
							connectorCounts[connector.MEPSystemID] = 1;
						}
					}
					// Chooses the system shared by the most connectors. Example: connectors on
					// systems 7, 7 and 9 give 7. Equal counts keep whichever key the dictionary
					// gives first.
					int maxCount = 0;
					int mostUsedSystemID = 0;
					foreach (int key in connectorCounts.Keys)
					{
						int count = connectorCounts[key];
						if (count > maxCount)
						{
							maxCount = count;
							mostUsedSystemID = key;
						}
					}
					systemID = mostUsedSystemID;
				}
				// A system ID of 0 is skipped. This also covers a part with no connectors.
				if (systemID == 0)
				{
					continue;
				}
				revitMEPSystemMapping = null;
				if (!mepMappings.TryGetSystemMappingInfo(contentsItem.Contents, systemID, ref revitMEPSystemMapping))
				{
					continue;
				}
				if (!(thisDatabase.FindEntity(revitMEPSystemMapping.PurposeID) is Purpose purpose))
				{
					continue;
				}
				int elementID = element.ID;
				if (!contentsItem.ReverseConnectorElements.ContainsKey(elementID))
				{
					int targetID = element.ID;
					contentsItem.ReverseConnectorElements[targetID] = purpose.IsFlowReverse();
				}
			}
			ReverseConnectorElements(contentsItem);
		}

		/// <summary>
		/// Reverses the connector order, and for flex routes the point order, of each element
		/// flagged true. Running it twice on the same contents restores the original order.
		/// </summary>
		public void ReverseConnectorElements(ContentsItem contentsItem)
		{
			foreach (int key in contentsItem.ReverseConnectorElements.Keys)
			{
				if (!contentsItem.ReverseConnectorElements[key])
				{
					continue;
				}
				RevitElement revitElement = contentsItem.Contents.Elements[key];
				if (revitElement != null)
				{
					revitElement.Connectors.Reverse();
					RevitMEPFlexRouteInstance revitMEPFlexRouteInstance = revitElement as RevitMEPFlexRouteInstance;
					if (revitMEPFlexRouteInstance != null)
					{
						revitMEPFlexRouteInstance.Points.Reverse();
					}
				}
			}
			GC.KeepAlive(this);
		}

		/// <summary>
		/// Checks each refrigerant size mapping in turn, first against the element's parameters and
		/// then, for pipes, against its route type's parameters. The first name and value match
		/// whose value is a triple or pair size sets is3pipe and returns true. If none matches,
		/// is3pipe is left as it was.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		private bool ContainsRefrigerantSizeSetting(RevitElement revitElement, ContentsItem contentsItem, ref bool is3pipe)
		{
			if (mepMappings.RevitRefrigerantSizeMapping.Count == 0)
			{
				GC.KeepAlive(this);
				return false;
			}
			RevitMEPRouteType revitMEPRouteType = null;
			foreach (Tuple<RevitMEPRefrigerantSizeKey, RevitMEPRefrigerantSizeValue> tuple in mepMappings.RevitRefrigerantSizeMapping)
			{
				foreach (RevitParameter parameter in revitElement.Parameters)
				{
					string name = parameter.Name;
					if (tuple.Item1.ParamName == name)
					{
						string value = parameter.Value;
						if (tuple.Item1.ParamValue == value)
						{
							if (tuple.Item2 is RefrigerantTripleSizeValue)
							{
								is3pipe = true;
								GC.KeepAlive(this);
								return true;
							}
							if (tuple.Item2 is RefrigerantPairSizeValue)
							{
								is3pipe = false;
								GC.KeepAlive(this);
								return true;
							}
						}
					}
				}
				if (revitElement.ElementType == ElementTypes.MEPPipe)
				{
					RevitMEPPipe revitMEPPipe = (RevitMEPPipe)revitElement;
					revitMEPRouteType = null;
					int mEPTypeID = revitMEPPipe.MEPTypeID;
					if (!contentsItem.Contents.MEPRouteTypes.TryGetValue(mEPTypeID, out revitMEPRouteType))
					{
						// A pipe whose route type isn't in the contents only skips the type check
						// for this mapping. The loop goes on to the next mapping.
						continue;
					}
					foreach (RevitParameter parameter2 in revitMEPRouteType.Parameters)
					{
						string name2 = parameter2.Name;
						if (tuple.Item1.ParamName == name2)
						{
							string value2 = parameter2.Value;
							if (tuple.Item1.ParamValue == value2)
							{
								if (tuple.Item2 is RefrigerantTripleSizeValue)
								{
									is3pipe = true;
									GC.KeepAlive(this);
									return true;
								}
								if (tuple.Item2 is RefrigerantPairSizeValue)
								{
									is3pipe = false;
									GC.KeepAlive(this);
									return true;
								}
							}
						}
					}
				}
			}
			GC.KeepAlive(this);
			return false;
		}

		/// <summary>
		/// Appends one entry each to Size1 and Size2. Size3 gets an entry only for a three-pipe
		/// refrigerant size. When no refrigerant size is found, the connector's own two sizes are
		/// used.
		/// </summary>
		private void AddPipeSizeToPipe(ContentsItem contentsItem, RevitConnector revitConnector, RevitElement revitElement, CEQPipeItem ceqPipeItem)
		{
			bool is3pipe = false;
			Size outSize = null;
			if (GetRefrigerantSize(contentsItem, revitConnector, revitElement, ref outSize, ref is3pipe))
			{
				if (is3pipe)
				{
					ceqPipeItem.Size1.Add(outSize.LiquidInside);
					ceqPipeItem.Size2.Add(outSize.GasInside);
					ceqPipeItem.Size3.Add(outSize.Gas2Inside);
				}
				else
				{
					ceqPipeItem.Size1.Add(outSize.LiquidInside);
					ceqPipeItem.Size2.Add(outSize.GasInside);
				}
			}
			else
			{
				ceqPipeItem.Size1.Add(revitConnector.Size.Size1);
				ceqPipeItem.Size2.Add(revitConnector.Size.Size2);
			}
			GC.KeepAlive(this);
		}
	}
}
