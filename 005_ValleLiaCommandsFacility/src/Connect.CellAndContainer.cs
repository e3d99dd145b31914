/*
 * Finds or creates the Container that will hold the pipe or duct run joining two facility
 * entities, fills its common attribute (purpose, layer, parts subset, pen, paint), then asks the
 * container to build the run through CreateContainer. ConnectCell uses GetCellContainer and
 * GetCellPoints for joins between two cells. ConnectRouteWedge and the three-argument GetContainer
 * lay a short run out from one chained item's end. The four-argument GetContainer decides which
 * entity leads and hands attribute work to SetContainerAttribute. On most failures the code calls
 * CancelUpdateEntities and queues an error message before returning false or null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using SpreadsheetGear;

using ValleLia.Entities;
using ValleLia.Entities.General;
using ValleLia.Entities.Facility;
using ValleLia.Entities.FacilityItems;
using ValleLia.Math;
using ValleLia.Drawing;
using ValleLia.Entities.Drawing;
using ValleLia.Primitives;
using static ValleLia.Application;
using ValleLia.Shading;
using ValleLia.Databases;
using Point = ValleLia.Math.Point;

namespace ValleLia.Commands.Facility
{
	public partial class Connect : FacilityCommand
	{
		/// <summary>
		/// Acts only when the parts shape type starts with "B" and chained item 1 is a connect end;
		/// any other entity gives false. If the entity already has a container node, the route
		/// entity at that node's route node 0 is the target. Otherwise a new run is built from
		/// chained item 2, and the entity created for it becomes the target. The result comes from
		/// ConnectRoute.
		/// </summary>
		private bool ConnectRouteWedge(FacilityEntity routeEntity, FacilityEntity fentity)
		{
			FacilityEntity subEntity = null;
			ContainerNode containerNode;
			ChainedItem chainedItem;
			string pt = fentity.PartsShapeType;
			chainedItem = fentity.get_ChainedItem(1);
			if (pt != null && pt.StartsWith("B") && chainedItem != null && chainedItem.ConnectEnd)
			{
				subEntity = null;
				containerNode = fentity.GetContainerNode();
				if (containerNode != null)
				{
					if (containerNode.GetRouteNode(0) != null)
					{
						// When the ID resolves to something that is not a FacilityEntity,
						// subEntity stays null and the method falls through to false.
						subEntity = FindEntity(containerNode.GetRouteNode(0).ID) as FacilityEntity;
					}
				}
				else
				{
					subEntity = fentity;
					// On success GetContainer replaces subEntity with the entity it created, so
					// ConnectRoute receives that new entity and not fentity itself.
					if (GetContainer(ref subEntity, 2, routeEntity) == null)
					{
						CancelUpdateEntities();
						Message.Stock.Error("部材または材料サブセットがないため、結合できません");
						GC.KeepAlive(this);
						return false;
					}
				}
				if (subEntity != null)
				{
					return ConnectRoute(routeEntity, subEntity);
				}
			}
			return false;
		}

		/// <summary>
		/// Joins two Cell entities with a pipe run. GetCellContainer may swap the two entities so
		/// the one already inside a container comes first. A run is built only when the container's
		/// parts subset has pipes, their size category is a pipe type and the subset holds the
		/// chosen size. If no argument could be built, the method still returns true without
		/// creating anything.
		/// </summary>
		private bool ConnectCell(FacilityEntity fentity0, FacilityEntity fentity1)
		{
			PointArray sections;
			// Records the first entity's ID before GetCellContainer can swap the pair, so the swap
			// can be detected later.
			uint firstID = fentity0.ID;
			uint partsSubSetID;
			uint baseSubSetID;
			Container container = GetCellContainer(ref fentity0, ref fentity1);
			if (container == null)
			{
				return false;
			}
			sections = GetCellPoints(fentity0, fentity1);
			// The join needs exactly two section points, one per cell.
			if (sections == null || sections.Count != 2)
			{
				CancelUpdateEntities();
				GC.KeepAlive(this);
				return false;
			}
			CreateContainerArg createContainerArg = null;
			Cell cell = fentity0 as Cell;
			Cell cell2 = fentity1 as Cell;
			if (cell == null || cell2 == null)
			{
				return false;
			}
			PartsSubSet partsSubSet = null;
			FacilityCommonAttribute commonAttribute = container.CommonAttribute;
			if (commonAttribute != null)
			{
				partsSubSet = (FindEntity(commonAttribute.PartsSubSetID) as PartsSubSet);
			}
			if (partsSubSet != null && partsSubSet.Pipes != null && partsSubSet.Pipes.Count > 0)
			{
				Size size = new Size();
				string category = null;
				partsSubSet.Pipes[0].GetSizeCategory(ref category);
				size.Category = category;
				if (size.IsPipeType())
				{
					// The larger of the two cell pipe sizes is used; for example, sizes 50 and 80
					// give 80. If both are 0, the code falls back to 100.
					if (cell.CellPipeSize < cell2.CellPipeSize)
					{
						size.Inside = cell2.CellPipeSize;
					}
					else
					{
						size.Inside = cell.CellPipeSize;
					}
					if (size.Inside == 0.0)
					{
						size.Inside = 100.0;
					}
					// These two settings override the defaults from GetCreateContainerArg(Size),
					// which sets AlignmentV 0 and Direction false.
					if (!partsSubSet.FindPipeSize(size).IsEmpty())
					{
						createContainerArg = GetCreateContainerArg(size);
						createContainerArg.AlignmentV = 2;
						createContainerArg.Direction = true;
					}
				}
			}
			if (createContainerArg != null)
			{
				uint startID = fentity0.ID;
				short startNo = -1;
				uint id = fentity1.ID;
				// With existing nodes the point order is kept and the lower point is raised
				// instead. Example: Z 3000 and 2000 with cell2.CellStep 150 differ by 1000, which
				// is more than 150, so the second point becomes 2150.
				if (container.Nodes != null)
				{
					if (sections[0].Z > sections[1].Z)
					{
						if (sections[0].Z - sections[1].Z > cell2.CellStep)
						{
							sections[1] = sections[1] + new Point(0.0, 0.0, cell2.CellStep);
						}
					}
					else if (!Calc.IsNearValue(sections[0].Z, sections[1].Z) && sections[1].Z - sections[0].Z > cell.CellStep)
					{
						sections[0] = sections[0] + new Point(0.0, 0.0, cell.CellStep);
					}
					// The entities were swapped by GetCellContainer, so the build direction is
					// flipped to match.
					if (firstID != fentity0.ID)
					{
						createContainerArg.Direction = !createContainerArg.Direction;
					}
				}
				else
				{
					// Without nodes, the points are reordered so the lower one comes first. The
					// start and end IDs follow that order, and the step comes from the cell that
					// owns the lower point.
					double step = cell.CellStep;
					if (sections[0].Z > sections[1].Z)
					{
						step = cell2.CellStep;
						sections.Reverse();
						startID = fentity1.ID;
						id = fentity0.ID;
					}
					if (!Calc.IsNearValue(sections[0].Z, sections[1].Z) && sections[1].Z - sections[0].Z > step)
					{
						sections[0] = sections[0] + new Point(0.0, 0.0, step);
					}
				}
				List<uint> list = new List<uint>();
				container.CommandName = "Cmd.Facility.Connect";
				// When neither cell is in a container, the subset is replaced by its variant for
				// fentity0's parts language. If none exists, fentity1's language is tried only
				// when it differs; failing both cancels the join.
				if (fentity0.ContainerID == 0 && fentity1.ContainerID == 0)
				{
					baseSubSetID = container.CommonAttribute.PartsSubSetID;
					partsSubSetID = FindPartsSubSetByLanguage(fentity0.PartsID.GetPartsLanguage(), baseSubSetID);
					if (partsSubSetID == 0 && (fentity0.PartsID.GetPartsLanguage() == fentity1.PartsID.GetPartsLanguage() || (partsSubSetID = FindPartsSubSetByLanguage(fentity1.PartsID.GetPartsLanguage(), container.CommonAttribute.PartsSubSetID)) == 0))
					{
						CancelUpdateEntities();
						Message.Error("部材または材料サブセットがないため、結合できません");
						GC.KeepAlive(this);
						return false;
					}
					container.CommonAttribute.PartsSubSetID = partsSubSetID;
				}
				// Builds from startID (start number -1) toward id; a false result cancels all
				// pending entity updates.
				if (!container.CreateContainer(createContainerArg, sections, ref startID, ref startNo, id, -1, list))
				{
					CancelUpdateEntities();
					Message.Stock.Error("結合できませんでした");
					GC.KeepAlive(this);
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Prefers fentity0's container, but only if its nodes include fentity0. Next it tries
		/// fentity1's container, swapping the pair so the contained entity becomes fentity0.
		/// Otherwise a new Container is created. The purpose is matched by the cell's purpose type,
		/// the layer and parts subset come from that purpose's layer, and pen, paint, insulation
		/// and floor settings are copied from fentity0.
		/// </summary>
		private Container GetCellContainer(ref FacilityEntity fentity0, ref FacilityEntity fentity1)
		{
			Container container = null;
			if (fentity0.ContainerID != 0 && (container = (FindEntity(fentity0.ContainerID) as Container)) != null && container.Nodes.Find(fentity0.ID) == null)
			{
				container = null;
			}
			if (container == null && fentity1.ContainerID != 0 && (container = (FindEntity(fentity1.ContainerID) as Container)) != null)
			{
				if (container.Nodes.Find(fentity1.ID) == null)
				{
					container = null;
				}
				else
				{
					FacilityEntity tempEntity = fentity1;
					fentity1 = fentity0;
					fentity0 = tempEntity;
				}
			}
			if (container == null)
			{
				container = (Container)CreateEntity(typeof(Container));
				if (container == null)
				{
					GC.KeepAlive(this);
					return null;
				}
			}
			if (container.CommonAttribute == null)
			{
				container.CommonAttribute = new FacilityCommonAttribute();
			}
			DbEntities dbEntities = FindEntities(typeof(Purpose));
			if (dbEntities == null)
			{
				CancelUpdateEntities();
				Message.Stock.Error("用途が見つからないため、結合できませんでした");
				Message.Stock.Flush();
				GC.KeepAlive(this);
				return null;
			}
			// Default purpose type used when neither entity is a Cell.
			string text = "未設定の配管";
			Cell cell = fentity0 as Cell;
			if (cell == null)
			{
				cell = (fentity1 as Cell);
			}
			if (cell != null)
			{
				text = cell.GetPurposeType();
			}
			container.CommonAttribute.LayerID = 0u;
			container.CommonAttribute.PurposeID = 0u;
			// The loop does not stop at the first match. The last matching purpose sets PurposeID,
			// while LayerID and PartsSubSetID come from the last match whose layer has a nonzero
			// ID and subset.
			foreach (Purpose value in dbEntities.Values)
			{
				if (value.PurposeType == text)
				{
					container.CommonAttribute.PurposeID = value.ID;
					ValleLia.Drawing.Layer layerFromPurposeID = GetLayerFromPurposeID(container.CommonAttribute.PurposeID);
					if (layerFromPurposeID != null)
					{
						uint iD = layerFromPurposeID.ID;
						if (iD != 0 && layerFromPurposeID.PartsSubSetID != 0)
						{
							container.CommonAttribute.LayerID = iD;
							container.CommonAttribute.PartsSubSetID = layerFromPurposeID.PartsSubSetID;
						}
					}
				}
			}
			// LayerID 0 means no usable layer was found. The message says whether the purpose
			// itself was missing or only its layer.
			if (container.CommonAttribute.LayerID == 0)
			{
				CancelUpdateEntities();
				if (container.CommonAttribute.PurposeID == 0)
				{
					Message.Stock.Error("用途が見つからないため、結合できませんでした");
				}
				else
				{
					Message.Stock.Error("レイヤーが見つからないため、結合できませんでした");
				}
				Message.Stock.Flush();
				GC.KeepAlive(this);
				return null;
			}
			container.CommonAttribute.PenColor = fentity0.PenColor;
			container.CommonAttribute.PenPattern = fentity0.PenPattern;
			container.CommonAttribute.PenWidth = fentity0.PenWidth;
			container.CommonAttribute.Paint = fentity0.Paint;
			container.CommonAttribute.Single = fentity0.IsSingle(CurrentViewportID);
			// Insulation thickness is copied only when fentity0's InsulationFlag is false.
			if (!fentity0.InsulationFlag)
			{
				container.CommonAttribute.InsulationThickness = fentity0.InsulationThickness;
			}
			container.CommonAttribute.BaseFloorName = fentity0.BaseFloorName;
			GC.KeepAlive(this);
			return container;
		}

		/// <summary>
		/// A route target returns its own container and nothing is created. Otherwise the chained
		/// item must be a connect end, and the target's container must list the target or be newly
		/// created. A short run is built from the item's center to its end, and on success
		/// targetEntity is replaced by the created entity.
		/// </summary>
		private Container GetContainer(ref FacilityEntity targetEntity, short chainedItemNo, FacilityEntity subEntity)
		{
			Container container = null;
			if (targetEntity == null || subEntity == null)
			{
				return null;
			}
			if (targetEntity.IsRoute())
			{
				Container routeContainer = FindEntity(targetEntity.ContainerID) as Container;
				GC.KeepAlive(this);
				return routeContainer;
			}
			ChainedItem chainedItem = targetEntity.GetChainedItem(chainedItemNo);
			if (chainedItem == null || !chainedItem.ConnectEnd)
			{
				GC.KeepAlive(this);
				return null;
			}
			if (chainedItem.IsSizeSwap())
			{
				// The swapped rectangular duct size is written back onto the chained item itself,
				// before the run is built from it.
				chainedItem.Size = chainedItem.SwapRectDuctSize();
			}
			container = FindEntity(targetEntity.ContainerID) as Container;
			if (container == null)
			{
				ValleLia.Entities.Drawing.Layer layer = null;
				Purpose purpose = null;
				PartsSubSet partsSubSet = null;
				if (!GetLayerPurposeSubset(targetEntity, chainedItemNo, ref layer, ref purpose, ref partsSubSet))
				{
					return null;
				}
				// A new container needs a subset variant for the target's parts language. If the
				// sub entity's subset has the same size category, that subset is used instead.
				uint partsSubSetID = FindPartsSubSetByLanguage(targetEntity.PartsID.GetPartsLanguage(), partsSubSet.ID);
				if (partsSubSetID == 0)
				{
					GC.KeepAlive(this);
					return null;
				}
				container = (Container)CreateEntity(typeof(Container));
				if (container.CommonAttribute == null)
				{
					container.CommonAttribute = new FacilityCommonAttribute();
				}
				container.CommonAttribute.LayerID = layer.ID;
				container.CommonAttribute.PurposeID = purpose.ID;
				container.CommonAttribute.PartsSubSetID = partsSubSetID;
				PartsSubSet subPartsSubSet = subEntity.GetPartsSubSet();
				if (subPartsSubSet != null && subPartsSubSet.GetSizeCategory() == partsSubSet.GetSizeCategory())
				{
					container.CommonAttribute.PartsSubSetID = subPartsSubSet.ID;
				}
			}
			else
			{
				// For an existing container, purpose and subset come from the target's node. For
				// ducts, a subset whose rectangular-or-not shape differs from the item's size is
				// replaced, first by the sub entity's subset when categories match, else by the
				// default subset for the item's duct category.
				ContainerNode node = container.Nodes.Find(targetEntity.ID);
				if (node == null)
				{
					GC.KeepAlive(this);
					return null;
				}
				if (container.CommonAttribute == null)
				{
					container.CommonAttribute = new FacilityCommonAttribute();
				}
				container.CommonAttribute.PurposeID = node.PurposeID;
				container.CommonAttribute.PartsSubSetID = node.PartsSubSetID;
				container.CommonAttribute.LayerID = targetEntity.LayerID;
				if (chainedItem.Size.IsDuctCategory())
				{
					PartsSubSet currentSubSet = FindEntity(container.CommonAttribute.PartsSubSetID) as PartsSubSet;
					if (currentSubSet != null && Size.IsRectDuctType(Size.GetSizeType(currentSubSet.GetSizeCategory())) != chainedItem.Size.IsRectDuctType())
					{
						PartsSubSet subPartsSubSet = subEntity.GetPartsSubSet();
						if (subPartsSubSet != null && subPartsSubSet.GetSizeCategory() == chainedItem.Size.Category)
						{
							container.CommonAttribute.PartsSubSetID = subPartsSubSet.ID;
						}
						else
						{
							PartsSubSet ductSubSet = null;
							if (chainedItem.Size.IsRectMetalDuctCategory())
							{
								ductSubSet = FindEntity(GetRectanglePartsSubsetID()) as PartsSubSet;
							}
							else if (chainedItem.Size.IsRectCardboardDuctCategory())
							{
								ductSubSet = FindEntity(GetCardboardRectanglePartsSubsetID()) as PartsSubSet;
							}
							else if (chainedItem.Size.IsSpiralDuctCategory())
							{
								ductSubSet = FindEntity(GetSpiralPartsSubsetID()) as PartsSubSet;
							}
							else if (chainedItem.Size.IsCircleDuctCategory())
							{
								ductSubSet = FindEntity(GetCircleDuctPartsSubsetID()) as PartsSubSet;
							}
							else if (chainedItem.Size.IsVinylDuctCategory())
							{
								ductSubSet = FindEntity(GetVinylDuctPartsSubsetID()) as PartsSubSet;
							}
							if (ductSubSet != null)
							{
								container.CommonAttribute.PartsSubSetID = ductSubSet.ID;
							}
						}
					}
				}
			}
			// The run goes from the item's center point to its end point. For a zero-length item,
			// offset is -(Vector*50), so the end point is Point + Vector*50, which gives the run a
			// length to build on.
			Point offset = Point.Empty;
			PointArray points = new PointArray();
			points.Add(chainedItem.CenterPoint);
			if (Calc.IsNearZero(chainedItem.Length))
			{
				offset = -(chainedItem.Vector * 50.0);
				points.Add(chainedItem.Point - offset);
			}
			else
			{
				points.Add(chainedItem.Point);
			}
			FacilityEntity attributeEntity = targetEntity;
			FacilityEntity paintEntity = null;
			// A route sub entity supplies the attributes when the target is not a route.
			if (subEntity.IsRoute() && !targetEntity.IsRoute())
			{
				attributeEntity = subEntity;
			}
			// Between two non-routes, the sub entity's paint wins when it is Paint or the target's
			// is None. Otherwise it wins only if the target is not Paint, the sub is not None, and
			// the sub is Hatch or the target is not. For example, target Paint with sub Hatch
			// keeps the target's paint.
			if (!subEntity.IsRoute() && !targetEntity.IsRoute())
			{
				if (subEntity.Paint != PaintFlags.Paint && targetEntity.Paint != PaintFlags.None)
				{
					if (targetEntity.Paint != PaintFlags.Paint && subEntity.Paint != PaintFlags.None && (subEntity.Paint == PaintFlags.Hatch || targetEntity.Paint != PaintFlags.Hatch))
					{
						paintEntity = subEntity;
					}
				}
				else
				{
					paintEntity = subEntity;
				}
			}
			// The viewport comes from the second selected entity.
			uint viewportID = selectEntity[1].Viewport.ID;
			SetEntityDataToCommonAttribute(container.CommonAttribute, attributeEntity, viewportID);
			container.CommonAttribute.Single = attributeEntity.IsSingle(selectEntity[1].Viewport.ID);
			if (paintEntity != null)
			{
				container.CommonAttribute.Paint = paintEntity.Paint;
			}
			CreateContainerArg createContainerArg = new CreateContainerArg
			{
				Size = chainedItem.Size,
				UseSaddle = false,
				TopUseSaddle = false,
				AlignmentV = 0,
				AlignmentH = 0,
				ConnectHeight = true,
				Direction = true,
				ShapePath = ""
			};
			uint entityID = targetEntity.ID;
			List<uint> list = new List<uint>();
			ContainerNode createdNode = null;
			bool createdFlag = false;
			List<uint> list2 = new List<uint>();
			// On success entityID holds the ID of the entity created for the run.
			if (container.CreateContainer(createContainerArg, points, ref entityID, ref chainedItemNo, 0u, 0, list, ref createdNode, ref createdFlag, list2))
			{
				FacilityEntity createdEntity = FindEntity(entityID) as FacilityEntity;
				if (createdEntity != null)
				{
					// When a zero-length item was extended, any unassigned edge nodes (ID 0) on
					// either main side are moved by offset through MoveContainer.
					if (!offset.IsNear())
					{
						ContainerNode containerNode = createdEntity.GetContainerNode(ref container);
						if (containerNode != null)
						{
							if (containerNode.GetMainNodeOfParentSide() != null && containerNode.GetMainNodeOfParentSide().IsEdgeNode() && containerNode.GetMainNodeOfParentSide().ID == 0)
							{
								container.MoveContainer(containerNode.GetMainNodeOfParentSide(), offset);
							}
							if (containerNode.GetMainNodeOfBranchSide() != null && containerNode.GetMainNodeOfBranchSide().IsEdgeNode() && containerNode.GetMainNodeOfBranchSide().ID == 0)
							{
								container.MoveContainer(containerNode.GetMainNodeOfBranchSide(), offset);
							}
						}
					}
					targetEntity = createdEntity;
					GC.KeepAlive(this);
					return container;
				}
			}
			return null;
		}

		/// <summary>
		/// no0 and no1 are chained item numbers, and a negative value means none. For a box joined
		/// to a plain entity, or two non-routes with one number missing, the pair is swapped so
		/// fentity0 has a number. Otherwise fentity0's container is preferred, then fentity1's with
		/// a swap. A route whose container ID resolves to nothing fails. A new container puts the
		/// entity whose direction chained item is 1 first, and SetContainerAttribute finishes.
		/// </summary>
		private Container GetContainer(ref FacilityEntity fentity0, ref FacilityEntity fentity1, ref short no0, ref short no1)
		{
			Container container = null;
			if (no0 < 0 && no1 < 0)
			{
				return null;
			}
			bool boxConnect = (no0 < 0 && IsBox(fentity0) && !fentity1.IsRoute() && !IsBox(fentity1))
				|| (no1 < 0 && IsBox(fentity1) && !fentity0.IsRoute() && !IsBox(fentity0));
			if (boxConnect || ((no0 < 0 || no1 < 0) && !fentity0.IsRoute() && !fentity1.IsRoute()))
			{
				if (no0 < 0)
				{
					FacilityEntity tempEntity = fentity1;
					fentity1 = fentity0;
					fentity0 = tempEntity;
					short tempNo = no1;
					no1 = no0;
					no0 = tempNo;
				}
				// This branch fails only when the container exists but lacks fentity0. A null
				// container here leads to a new one below.
				if (fentity0.ContainerID != 0 && (container = (FindEntity(fentity0.ContainerID) as Container)) != null && container.Nodes.Find(fentity0.ID) == null)
				{
					GC.KeepAlive(this);
					return null;
				}
			}
			else
			{
				if (fentity0.ContainerID != 0)
				{
					if ((container = (FindEntity(fentity0.ContainerID) as Container)) != null)
					{
						if (container.Nodes.Find(fentity0.ID) == null)
						{
							GC.KeepAlive(this);
							return null;
						}
					}
					else if (fentity0.IsRoute())
					{
						GC.KeepAlive(this);
						return null;
					}
				}
				if (container == null && fentity1.ContainerID != 0)
				{
					if ((container = (FindEntity(fentity1.ContainerID) as Container)) != null)
					{
						if (container.Nodes.Find(fentity1.ID) == null)
						{
							GC.KeepAlive(this);
							return null;
						}
						FacilityEntity tempEntity2 = fentity1;
						fentity1 = fentity0;
						fentity0 = tempEntity2;
						short tempNo2 = no1;
						no1 = no0;
						no0 = tempNo2;
					}
					else if (fentity1.IsRoute())
					{
						GC.KeepAlive(this);
						return null;
					}
				}
			}
			if (container == null)
			{
				if (fentity1.GetDirectionChainedItemNo(CurrentViewport) == 1 && fentity0.GetDirectionChainedItemNo(CurrentViewport) != 1)
				{
					FacilityEntity tempEntity3 = fentity1;
					fentity1 = fentity0;
					fentity0 = tempEntity3;
					short tempNo3 = no1;
					no1 = no0;
					no0 = tempNo3;
				}
				container = (Container)CreateEntity(typeof(Container));
			}
			if (!SetContainerAttribute(container, ref fentity0, ref fentity1, ref no0, ref no1))
			{
				return null;
			}
			return container;
		}

		/// <summary>
		/// Defaults used for every run: AlignmentH -1, no height connection, direction false, and
		/// the duct warning dialog as error mode.
		/// </summary>
		private CreateContainerArg GetCreateContainerArg(Size size)
		{
			CreateContainerArg obj = new CreateContainerArg
			{
				Size = size,
				UseSaddle = false,
				TopUseSaddle = false,
				AlignmentV = 0,
				AlignmentH = -1,
				ConnectHeight = false,
				Direction = false,
				AutoRemoveHeightDuct = 0.0,
				Error = ErrorChakeMode.DUCT_WARNING_DIALOG
			};
			return obj;
		}

		private CreateContainerArg GetCreateContainerArg(ChainedItem item)
		{
			// Applies only to a rectangular duct whose vector is not near the XY plane. When the
			// normal's Z component is smaller in magnitude than the Y vector's, width and height
			// are swapped on a copy, leaving item.Size unchanged.
			if (item.Size.IsRectDuctType() && !item.Vector.IsNearXY())
			{
				Point normal = item.Normal;
				Point zVector = Point.ZVector;
				Point zVector2 = Point.ZVector;
				Point yVector = item.YVector;
				if (System.Math.Abs(normal.ComponentsOfVector(zVector)) < System.Math.Abs(yVector.ComponentsOfVector(zVector2)))
				{
					Size size = new Size();
					size.Copy(item.Size);
					size.SwapWHSize();
					GC.KeepAlive(this);
					return GetCreateContainerArg(size);
				}
			}
			return GetCreateContainerArg(item.Size);
		}

		/// <summary>
		/// Picks the pipe chained item on facilityEntity that faces item. A candidate at the same
		/// XY position is taken at once when the vectors are not parallel, or when they are
		/// opposite and the points coincide or item lies ahead along that candidate's vector. Other
		/// candidates are scored by the component of the XY direction toward item on the
		/// candidate's vector; the highest score wins, and near ties go to the shorter distance.
		/// </summary>
		private bool GetSprinklerChainNo(ChainedItem item, ref FacilityEntity facilityEntity, ref short no, ref short no2)
		{
			if (item != null && item.ConnectEnd)
			{
				uint entityID = 0u;
				short replaceRouteChainNo = 0;
				short chainNo = 0;
				// Starting values before any candidate is scored; a candidate replaces the stored
				// one when its score is greater.
				double bestComponent = -2.0;
				double bestDistance = -1.0;
				foreach (ChainedItem value in facilityEntity.ChainedItems.Dictionary.Values)
				{
					if (!value.Size.IsPipeCategory())
					{
						continue;
					}
					uint contaierID = facilityEntity.ID;
					short routeChainNo = value.No;
					Point replaceRouteInputPoint = default(Point);
					// An item that is not a connect end is kept only on a non-route entity whose
					// GetReplaceRouteEntity finds a route. That call redirects contaierID and
					// routeChainNo to the route.
					if (!value.ConnectEnd && (facilityEntity.IsRoute() || !facilityEntity.GetReplaceRouteEntity(value.No, ref contaierID, ref routeChainNo, ref replaceRouteInputPoint)))
					{
						continue;
					}
					if (item.Point.IsNearXY(value.Point))
					{
						bool reverse = false;
						if (!value.Vector.IsParallel(item.Vector, ref reverse) || (reverse && (item.Point.IsNear(value.Point) || (value.Vector.IsParallel(item.Point - value.Point, ref reverse) && !reverse))))
						{
							entityID = contaierID;
							replaceRouteChainNo = routeChainNo;
							chainNo = value.No;
							break;
						}
					}
					else
					{
						Point unitVectorXY = (item.Point - value.Point).UnitVectorXY();
						double component = unitVectorXY.ComponentsOfVector(value.Vector);
						if (Calc.IsNearValue(component, bestComponent))
						{
							double distance = item.Point.Distance(value.Point);
							if (distance < bestDistance)
							{
								bestComponent = component;
								entityID = contaierID;
								replaceRouteChainNo = routeChainNo;
								chainNo = value.No;
								bestDistance = distance;
							}
						}
						else if (component > bestComponent)
						{
							bestComponent = component;
							entityID = contaierID;
							replaceRouteChainNo = routeChainNo;
							chainNo = value.No;
							bestDistance = item.Point.Distance(value.Point);
						}
					}
				}
				// On success facilityEntity may become the replacing route entity, no receives the
				// route's chain number and no2 the number on the original entity.
				if (entityID != 0)
				{
					if (facilityEntity.ID != entityID)
					{
						facilityEntity = (FindEntity(entityID) as FacilityEntity);
					}
					no = replaceRouteChainNo;
					no2 = chainNo;
					return true;
				}
				GC.KeepAlive(this);
				return false;
			}
			return false;
		}
	}
}
